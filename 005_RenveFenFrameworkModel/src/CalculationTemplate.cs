/*
 * Defines the CalculationTemplate entity for tbl_CalculationTemplate and its Entity Framework 6
 * mapping. A template belongs to a required Company and optionally a ControlledForeignCompany,
 * records the users who created and last modified it, and owns a collection of CalculationGroup
 * children. Its ToString builds a short label and, when the shared static logger allows it, wraps
 * that work in entry and exit trace calls timed with Stopwatch ticks. The configuration class
 * names the table, column types and lengths and pairs each foreign-key ID with its navigation
 * property.
 */
namespace RenveFen.Framework.Model
{
    // tbl_CalculationTemplate
    public class CalculationTemplate
    {
	    [System.ComponentModel.DataAnnotations.Key]
	    [System.ComponentModel.DataAnnotations.Schema.Column(Order=1)]
	    [System.ComponentModel.DataAnnotations.Required]
	    [System.ComponentModel.DataAnnotations.Display(Name="Calculation template ID")]
        public int CalculationTemplateID { get; set; } // CalculationTemplateID (Primary key)

	    [System.ComponentModel.DataAnnotations.Required]
	    [System.ComponentModel.DataAnnotations.Display(Name="Company ID")]
        public int CompanyID { get; set; } // CompanyID

	    /// <summary>
	    /// Required(AllowEmptyStrings = true) rejects null but accepts an empty name; the 300 limit
	    /// matches the nvarchar(300) column in the configuration.
	    /// </summary>
	    [System.ComponentModel.DataAnnotations.MaxLength(300)]
	    [System.ComponentModel.DataAnnotations.StringLength(300)]
	    [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
	    [System.ComponentModel.DataAnnotations.Display(Name="Template name")]
        public string TemplateName { get; set; } // TemplateName (length: 300)

	    [System.ComponentModel.DataAnnotations.Required]
	    [System.ComponentModel.DataAnnotations.Display(Name="Hidden")]
        public bool Hidden { get; set; } // Hidden

	    [System.ComponentModel.DataAnnotations.Required]
	    [System.ComponentModel.DataAnnotations.Display(Name="Created by user ID")]
        public int CreatedByUserID { get; set; } // CreatedByUserID

	    [System.ComponentModel.DataAnnotations.Required]
	    [System.ComponentModel.DataAnnotations.Display(Name="Date created")]
        public System.DateTime DateCreated { get; set; } // DateCreated

	    [System.ComponentModel.DataAnnotations.Required]
	    [System.ComponentModel.DataAnnotations.Display(Name="Modified by user ID")]
        public int ModifiedByUserID { get; set; } // ModifiedByUserID

	    [System.ComponentModel.DataAnnotations.Required]
	    [System.ComponentModel.DataAnnotations.Display(Name="Date modified")]
        public System.DateTime DateModified { get; set; } // DateModified

	    [System.ComponentModel.DataAnnotations.Required]
	    [System.ComponentModel.DataAnnotations.Display(Name="Active")]
        public bool Active { get; set; } // Active

        /// <summary>
        /// New templates default to visible and active. DateCreated and DateModified come from two
        /// separate DateTime.Now reads in local time, so they can differ by a few ticks; the empty
        /// CalculationGroup list lets callers add children before the entity is saved.
        /// </summary>
        public CalculationTemplate()
        {
            Hidden = false;
            DateCreated = System.DateTime.Now;
            DateModified = System.DateTime.Now;
            Active = true;
            CalculationGroup = new System.Collections.Generic.List<RenveFen.Framework.Model.CalculationGroup>();
        }

        /// <summary>
        /// Provide a summarized description of this instance.
        /// </summary>

        public override string ToString()
        {
            // The same single-entry trace setting is rebuilt before each ShouldTrace call;
            // startTimestamp stays 0 when tracing is off at entry.
            var traceConfig = new[] { System.Tuple.Create("traceLevel", "1") };
            long startTimestamp = 0;
            // Entry trace and timing run only when the logger accepts this method at trace level
            // 1; the null name and value arrays mean no arguments are reported.
            if (logger.ShouldTrace("ToString()", traceConfig, (string[])null, (object[])null))
            {
                logger.TraceEnter("ToString()", traceConfig, (string[])null, (object[])null);
                startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            string result;
            string[] names;
            object[] values;
            try
            {
                // Invariant culture keeps the output independent of the current culture; for
                // TemplateName "Standard" and Hidden false the result is "Standard, Hidden:
                // False", and a null name yields ", Hidden: False".
                result = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}, Hidden: {1}", this.TemplateName, this.Hidden);
            }
            catch (System.Exception exception)
            {
                // The exception is traced under the name "$exception" before being rethrown with a
                // bare throw, which keeps the original stack trace.
                names = new[] { "$exception" };
                values = new object[] { exception };
                traceConfig = new[] { System.Tuple.Create("traceLevel", "1") };
                if (logger.ShouldTrace("ToString()", traceConfig, names, values))
                {
                    logger.TraceLeave("ToString()", traceConfig, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), names, values);
                }
                throw;
            }

            // On success the result is traced as an unnamed value and passed along with both the
            // start and end Stopwatch timestamps.
            names = new string[] { null };
            values = new object[] { result };
            traceConfig = new[] { System.Tuple.Create("traceLevel", "1") };
            if (logger.ShouldTrace("ToString()", traceConfig, names, values))
            {
                logger.TraceLeave("ToString()", traceConfig, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), names, values);
            }
            return result;
        }

        // Optional properties
	    [System.ComponentModel.DataAnnotations.Display(Name="Controlled foreign company ID")]
        public int? ControlledForeignCompanyId { get; set; } // ControlledForeignCompanyId

        // Reverse navigation

        /// <summary>
        /// Child tbl_CalculationGroup where [tbl_CalculationGroup].[CalculationTemplateID] point to this entity (FK_tbl_CalculationGroup_tbl_CalculationTemplate)
        /// </summary>
        public System.Collections.Generic.ICollection<RenveFen.Framework.Model.CalculationGroup> CalculationGroup { get; set; } // tbl_CalculationGroup.FK_tbl_CalculationGroup_tbl_CalculationTemplate

        // Foreign keys

        /// <summary>
        /// Parent Company pointed by [CS_REF_649_452_00] (FK_CS_REF_649_452_00)
        /// </summary>
        public RenveFen.Framework.Model.Company Company { get; set; } // FK_CS_REF_649_452_00

        /// <summary>
        /// Parent ControlledForeignCompany pointed by [CS_REF_649_452_02] (FK_CS_REF_649_452_02)
        /// </summary>
        public RenveFen.Framework.Model.ControlledForeignCompany ControlledForeignCompany { get; set; } // FK_CS_REF_649_452_02

        /// <summary>
        /// Parent User pointed by [CS_REF_649_452_01] (FK_CS_REF_649_452_01)
        /// </summary>
        public RenveFen.Framework.Model.User CreatedByUser { get; set; } // FK_CS_REF_649_452_01

        /// <summary>
        /// Parent User pointed by [CS_REF_649_452_03] (FK_CS_REF_649_452_03)
        /// </summary>
        public RenveFen.Framework.Model.User ModifiedByUser { get; set; } // FK_CS_REF_649_452_03

        /// <summary>
        /// One logger per type, created once at class initialization and shared by every instance;
        /// ToString calls it on every invocation.
        /// </summary>
        private readonly static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter logger = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(CalculationTemplate));
    }

    // tbl_CalculationTemplate
    public class CalculationTemplateConfiguration : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<CalculationTemplate>
    {
        public CalculationTemplateConfiguration() : this("dbo")
        {
        }

        /// <summary>
        /// Maps the entity into the given schema; the parameterless overload uses "dbo".
        /// </summary>
        public CalculationTemplateConfiguration(string schema)
        {
            ToTable("tbl_CalculationTemplate", schema);
            HasKey(x => x.CalculationTemplateID);
            Property(x => x.CalculationTemplateID).HasColumnName("CalculationTemplateID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);
            Property(x => x.CompanyID).HasColumnName("CompanyID").HasColumnType("int").IsRequired();
            // IsRequired makes the column NOT NULL, so saving a null TemplateName fails while an
            // empty string is stored.
            Property(x => x.TemplateName).HasColumnName("TemplateName").HasColumnType("nvarchar").IsRequired().HasMaxLength(300);
            Property(x => x.Hidden).HasColumnName("Hidden").HasColumnType("bit").IsRequired();
            Property(x => x.CreatedByUserID).HasColumnName("CreatedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateCreated).HasColumnName("DateCreated").HasColumnType("datetime").IsRequired();
            Property(x => x.ModifiedByUserID).HasColumnName("ModifiedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateModified).HasColumnName("DateModified").HasColumnType("datetime").IsRequired();
            Property(x => x.Active).HasColumnName("Active").HasColumnType("bit").IsRequired();
            // Nullable, matching the optional ControlledForeignCompany relationship configured
            // below.
            Property(x => x.ControlledForeignCompanyId).HasColumnName("ControlledForeignCompanyId").HasColumnType("int").IsOptional();

            // Foreign keys
            HasOptional(a => a.ControlledForeignCompany).WithMany(b => b.CalculationTemplate).HasForeignKey(c => c.ControlledForeignCompanyId).WillCascadeOnDelete(false); // tbl_CalculationTemplate.FK_CS_REF_649_452_02
            // Company, CreatedByUser and ModifiedByUser are required; cascade delete is off, so
            // deleting a parent row does not remove templates that point at it.
            HasRequired(a => a.Company).WithMany(b => b.CalculationTemplate).HasForeignKey(c => c.CompanyID).WillCascadeOnDelete(false); // tbl_CalculationTemplate.FK_CS_REF_649_452_00
            // Two relationships target User, so each names its own inverse collection on User to
            // keep the creator and modifier links apart.
            HasRequired(a => a.CreatedByUser).WithMany(b => b.CalculationTemplate_CreatedByUserID).HasForeignKey(c => c.CreatedByUserID).WillCascadeOnDelete(false); // tbl_CalculationTemplate.FK_CS_REF_649_452_01
            HasRequired(a => a.ModifiedByUser).WithMany(b => b.CalculationTemplate_ModifiedByUserID).HasForeignKey(c => c.ModifiedByUserID).WillCascadeOnDelete(false); // tbl_CalculationTemplate.FK_CS_REF_649_452_03
        }
    }
}
