/*
 * Defines the CalculationType entity for tbl_CalculationType, a coded row with a description,
 * audit user IDs and dates and an Active flag, together with its Entity Framework 6 mapping. Nine
 * child collections hold the rows of the tables that refer to a type, and the constructor starts
 * each one empty. ToString formats Code and Description inside the same trace-enter and
 * trace-leave pattern used by CalculationTemplate, gated by a static logger shared across
 * instances. The configuration maps only the scalar columns and the two User relationships.
 */
namespace RenveFen.Framework.Model
{
    // tbl_CalculationType
    public class CalculationType
    {
	    /// <summary>
	    /// Identity key: a new instance holds 0 until the database assigns a value on insert.
	    /// </summary>
	    [System.ComponentModel.DataAnnotations.Key]
	    [System.ComponentModel.DataAnnotations.Schema.Column(Order=1)]
	    [System.ComponentModel.DataAnnotations.Required]
	    [System.ComponentModel.DataAnnotations.Display(Name="Calculation type ID")]
        public int CalculationTypeID { get; set; } // CalculationTypeID (Primary key)

	    /// <summary>
	    /// Short code of at most 50 characters; empty is accepted but null is not, and it forms the
	    /// part of ToString before the colon.
	    /// </summary>
	    [System.ComponentModel.DataAnnotations.MaxLength(50)]
	    [System.ComponentModel.DataAnnotations.StringLength(50)]
	    [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
	    [System.ComponentModel.DataAnnotations.Display(Name="Code")]
        public string Code { get; set; } // Code (length: 50)

	    /// <summary>
	    /// Up to 300 characters, empty allowed, null rejected; forms the part of ToString after the
	    /// colon.
	    /// </summary>
	    [System.ComponentModel.DataAnnotations.MaxLength(300)]
	    [System.ComponentModel.DataAnnotations.StringLength(300)]
	    [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
	    [System.ComponentModel.DataAnnotations.Display(Name="Description")]
        public string Description { get; set; } // Description (length: 300)

	    /// <summary>
	    /// Non-nullable, so it starts at 0 and must be set to an existing User ID; the required
	    /// CreatedByUser relationship uses it as its foreign key.
	    /// </summary>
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
        /// A new type starts active, with both dates read separately from DateTime.Now in local
        /// time. Every child collection gets an empty List so code can enumerate or add to it
        /// without a null check before anything is loaded.
        /// </summary>
        public CalculationType()
        {
            DateCreated = System.DateTime.Now;
            DateModified = System.DateTime.Now;
            Active = true;
            CalcComment = new System.Collections.Generic.List<RenveFen.Framework.Model.CalcComment>();
            CalcDocument = new System.Collections.Generic.List<RenveFen.Framework.Model.CalcDocument>();
            CalcDocumentItem = new System.Collections.Generic.List<RenveFen.Framework.Model.CalcDocumentItem>();
            CalcHeader = new System.Collections.Generic.List<RenveFen.Framework.Model.CalcHeader>();
            CalcReviewComment = new System.Collections.Generic.List<RenveFen.Framework.Model.CalcReviewComment>();
            TRComment = new System.Collections.Generic.List<RenveFen.Framework.Model.TRComment>();
            TRDocument = new System.Collections.Generic.List<RenveFen.Framework.Model.TRDocument>();
            TRDocumentItem = new System.Collections.Generic.List<RenveFen.Framework.Model.TRDocumentItem>();
            TRReviewComment = new System.Collections.Generic.List<RenveFen.Framework.Model.TRReviewComment>();
        }

        /// <summary>
        /// Provide a summarized description of this instance.
        /// </summary>

        public override string ToString()
        {
            // Trace level 1 setting passed to each logger call; it is rebuilt before each check
            // rather than shared.
            var traceConfig = new[] { System.Tuple.Create("traceLevel", "1") };
            long startTimestamp = 0;
            // When tracing is off at entry, no entry record is written and startTimestamp remains
            // 0.
            if (logger.ShouldTrace("ToString()", traceConfig, (string[])null, (object[])null))
            {
                logger.TraceEnter("ToString()", traceConfig, (string[])null, (object[])null);
                // Stopwatch ticks rather than DateTime, so the timestamps handed to TraceLeave
                // come from the high-resolution timer.
                startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            string result;
            string[] names;
            object[] values;
            try
            {
                // With Code "STD" and Description "Standard rate" this yields "STD: Standard
                // rate"; a null part becomes an empty string, so both null give ": ".
                result = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}: {1}", Code, Description);
            }
            catch (System.Exception exception)
            {
                // Records the failure as a value named "$exception" so the trace shows what was
                // thrown.
                names = new[] { "$exception" };
                values = new object[] { exception };
                traceConfig = new[] { System.Tuple.Create("traceLevel", "1") };
                if (logger.ShouldTrace("ToString()", traceConfig, names, values))
                {
                    logger.TraceLeave("ToString()", traceConfig, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), names, values);
                }
                // Bare throw rethrows the same exception with its original stack trace after the
                // leave record.
                throw;
            }

            // The return value is traced under a null name, unlike the "$exception" name used on
            // failure.
            names = new string[] { null };
            values = new object[] { result };
            traceConfig = new[] { System.Tuple.Create("traceLevel", "1") };
            if (logger.ShouldTrace("ToString()", traceConfig, names, values))
            {
                logger.TraceLeave("ToString()", traceConfig, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), names, values);
            }
            // The string is returned whether or not the leave record was written.
            return result;
        }

        // Reverse navigation

        /// <summary>
        /// Child tbl_CalcComment where [tbl_CalcComment].[CalculationTypeID] point to this entity (FK_CS_REF_649_462_01)
        /// </summary>
        public System.Collections.Generic.ICollection<RenveFen.Framework.Model.CalcComment> CalcComment { get; set; } // tbl_CalcComment.FK_CS_REF_649_462_01

        /// <summary>
        /// Child tbl_CalcDocument where [tbl_CalcDocument].[CalculationTypeID] point to this entity (FK_CS_REF_649_462_03)
        /// </summary>
        public System.Collections.Generic.ICollection<RenveFen.Framework.Model.CalcDocument> CalcDocument { get; set; } // tbl_CalcDocument.FK_CS_REF_649_462_03

        /// <summary>
        /// Child tbl_CalcDocumentItem where [tbl_CalcDocumentItem].[CalculationTypeID] point to this entity (FK_CS_REF_649_462_04)
        /// </summary>
        public System.Collections.Generic.ICollection<RenveFen.Framework.Model.CalcDocumentItem> CalcDocumentItem { get; set; } // tbl_CalcDocumentItem.FK_CS_REF_649_462_04

        /// <summary>
        /// Child tbl_CalcHeader where [tbl_CalcHeader].[CalculationTypeID] point to this entity (FK_CS_REF_649_462_02)
        /// </summary>
        public System.Collections.Generic.ICollection<RenveFen.Framework.Model.CalcHeader> CalcHeader { get; set; } // tbl_CalcHeader.FK_CS_REF_649_462_02

        /// <summary>
        /// Child tbl_CalcReviewComment where [tbl_CalcReviewComment].[CalculationTypeID] point to this entity (FK_CS_REF_649_462_07)
        /// </summary>
        public System.Collections.Generic.ICollection<RenveFen.Framework.Model.CalcReviewComment> CalcReviewComment { get; set; } // tbl_CalcReviewComment.FK_CS_REF_649_462_07

        /// <summary>
        /// Child tbl_TRComment where [tbl_TRComment].[CalculationTypeID] point to this entity (FK_CS_REF_649_462_08)
        /// </summary>
        public System.Collections.Generic.ICollection<RenveFen.Framework.Model.TRComment> TRComment { get; set; } // tbl_TRComment.FK_CS_REF_649_462_08

        /// <summary>
        /// Child tbl_TRDocument where [tbl_TRDocument].[CalculationTypeID] point to this entity (FK_CS_REF_649_462_09)
        /// </summary>
        public System.Collections.Generic.ICollection<RenveFen.Framework.Model.TRDocument> TRDocument { get; set; } // tbl_TRDocument.FK_CS_REF_649_462_09

        /// <summary>
        /// Child tbl_TRDocumentItem where [tbl_TRDocumentItem].[CalculationTypeID] point to this entity (FK_CS_REF_649_462_10)
        /// </summary>
        public System.Collections.Generic.ICollection<RenveFen.Framework.Model.TRDocumentItem> TRDocumentItem { get; set; } // tbl_TRDocumentItem.FK_CS_REF_649_462_10

        /// <summary>
        /// Child tbl_TRReviewComment where [tbl_TRReviewComment].[CalculationTypeID] point to this entity (FK_CS_REF_649_462_11)
        /// </summary>
        public System.Collections.Generic.ICollection<RenveFen.Framework.Model.TRReviewComment> TRReviewComment { get; set; } // tbl_TRReviewComment.FK_CS_REF_649_462_11

        // Foreign keys

        /// <summary>
        /// Parent User pointed by [CS_REF_649_460_00] (FK_CS_REF_649_460_00)
        /// </summary>
        public RenveFen.Framework.Model.User CreatedByUser { get; set; } // FK_CS_REF_649_460_00

        /// <summary>
        /// Parent User pointed by [CS_REF_649_460_02] (FK_CS_REF_649_460_02)
        /// </summary>
        public RenveFen.Framework.Model.User ModifiedByUser { get; set; } // FK_CS_REF_649_460_02

        /// <summary>
        /// Static and readonly: created once when the type initializes and shared by every
        /// instance's ToString.
        /// </summary>
        private readonly static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter logger = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(CalculationType));
    }

    // tbl_CalculationType
    public class CalculationTypeConfiguration : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<CalculationType>
    {
        public CalculationTypeConfiguration() : this("dbo")
        {
        }

        /// <summary>
        /// Maps the entity into the given schema; the parameterless overload passes "dbo".
        /// </summary>
        public CalculationTypeConfiguration(string schema)
        {
            ToTable("tbl_CalculationType", schema);
            HasKey(x => x.CalculationTypeID);
            Property(x => x.CalculationTypeID).HasColumnName("CalculationTypeID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);
            // NOT NULL nvarchar(50), matching the 50-character attributes on Code.
            Property(x => x.Code).HasColumnName("Code").HasColumnType("nvarchar").IsRequired().HasMaxLength(50);
            Property(x => x.Description).HasColumnName("Description").HasColumnType("nvarchar").IsRequired().HasMaxLength(300);
            Property(x => x.CreatedByUserID).HasColumnName("CreatedByUserID").HasColumnType("int").IsRequired();
            // The datetime column stores the local DateTime.Now values as given and rounds them to
            // about 3 ms.
            Property(x => x.DateCreated).HasColumnName("DateCreated").HasColumnType("datetime").IsRequired();
            Property(x => x.ModifiedByUserID).HasColumnName("ModifiedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateModified).HasColumnName("DateModified").HasColumnType("datetime").IsRequired();
            // bit column; the constructor defaults it to true.
            Property(x => x.Active).HasColumnName("Active").HasColumnType("bit").IsRequired();

            // Foreign keys
            HasRequired(a => a.CreatedByUser).WithMany(b => b.CalculationType_CreatedByUserID).HasForeignKey(c => c.CreatedByUserID).WillCascadeOnDelete(false); // tbl_CalculationType.FK_CS_REF_649_460_00
            // Both audit links point at User, so each is paired with its own inverse collection;
            // cascade delete is off, so deleting a user does not remove types referencing it.
            HasRequired(a => a.ModifiedByUser).WithMany(b => b.CalculationType_ModifiedByUserID).HasForeignKey(c => c.ModifiedByUserID).WillCascadeOnDelete(false); // tbl_CalculationType.FK_CS_REF_649_460_02
        }
    }
}
