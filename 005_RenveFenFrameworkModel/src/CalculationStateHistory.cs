/*
 * Records one change of a calculation's state as a row of tbl_CalculationStateHistory and tells
 * Entity Framework 6 how that row maps to columns and parent tables. CalculationStateHistory holds
 * scalar foreign-key IDs next to navigation properties for the same parents, and
 * CalculationStateHistoryConfiguration pairs each ID with its navigation property so that either
 * one links the same parent row. Only NewStateID and ChangedUserID are required links;
 * CalcHeaderID, TRYearID, ProvHeaderID, PreviousStateID and CarbonTaxPeriodId are nullable, so a
 * row can stand without them.
 */
namespace RenveFen.Framework.Model
{
    // tbl_CalculationStateHistory
    public class CalculationStateHistory
    {
	    /// <summary>
	    /// Database-generated identity key (see the Identity option in the configuration): a new
	    /// instance holds 0 until saved, after which Entity Framework reads the generated bigint
	    /// back into this property.
	    /// </summary>
	    [System.ComponentModel.DataAnnotations.Key]
	    [System.ComponentModel.DataAnnotations.Schema.Column(Order=1)]
	    [System.ComponentModel.DataAnnotations.Required]
	    [System.ComponentModel.DataAnnotations.Display(Name="Calculation state history ID")]
        public long CalculationStateHistoryID { get; set; } // CalculationStateHistoryID (Primary key)

	    [System.ComponentModel.DataAnnotations.Display(Name="Calc header ID")]
        public int? CalcHeaderID { get; set; } // CalcHeaderID

	    [System.ComponentModel.DataAnnotations.Display(Name="Try ear ID")]
        public int? TRYearID { get; set; } // TRYearID

	    [System.ComponentModel.DataAnnotations.Display(Name="Prov header ID")]
        public int? ProvHeaderID { get; set; } // ProvHeaderID

	    /// <summary>
	    /// Null for a row with no previous state; PreviousStateID and NewStateID both point at
	    /// CalculationState but through separate relationships, so each maps to its own inverse
	    /// collection.
	    /// </summary>
	    [System.ComponentModel.DataAnnotations.Display(Name="Previous state ID")]
        public int? PreviousStateID { get; set; } // PreviousStateID

	    [System.ComponentModel.DataAnnotations.Required]
	    [System.ComponentModel.DataAnnotations.Display(Name="New state ID")]
        public int NewStateID { get; set; } // NewStateID

	    /// <summary>
	    /// Non-nullable int, so a new instance starts at 0 and must be set to an existing User ID
	    /// before saving, because the required User relationship uses it as its foreign key.
	    /// </summary>
	    [System.ComponentModel.DataAnnotations.Required]
	    [System.ComponentModel.DataAnnotations.Display(Name="Changed user ID")]
        public int ChangedUserID { get; set; } // ChangedUserID

	    [System.ComponentModel.DataAnnotations.Required]
	    [System.ComponentModel.DataAnnotations.Display(Name="Change date time")]
        public System.DateTime ChangeDateTime { get; set; } // ChangeDateTime

        /// <summary>
        /// Stamps the change time in UTC at construction, so ChangeDateTime is never left at
        /// default(DateTime), which the datetime column cannot store; callers may overwrite it.
        /// </summary>
        public CalculationStateHistory()
        {
            ChangeDateTime = System.DateTime.UtcNow;
        }

        // Optional properties
	    [System.ComponentModel.DataAnnotations.Display(Name="Carbon tax period ID")]
        public int? CarbonTaxPeriodId { get; set; } // CarbonTaxPeriodId

        // Foreign keys

        /// <summary>
        /// Parent CalcHeader pointed by [CS_REF_649_448_02] (FK_CS_REF_649_448_02)
        /// </summary>
        public CalcHeader CalcHeader { get; set; } // FK_CS_REF_649_448_02

        /// <summary>
        /// Parent CalculationState pointed by [CS_REF_649_448_00] (FK_CS_REF_649_448_00)
        /// </summary>
        public CalculationState NewState { get; set; } // FK_CS_REF_649_448_00

        /// <summary>
        /// Parent CalculationState pointed by [CS_REF_649_448_03] (FK_CS_REF_649_448_03)
        /// </summary>
        public CalculationState PreviousState { get; set; } // FK_CS_REF_649_448_03

        /// <summary>
        /// Parent ProvHeader pointed by [CS_REF_649_448_04] (FK_CS_REF_649_448_04)
        /// </summary>
        public ProvHeader ProvHeader { get; set; } // FK_CS_REF_649_448_04

        /// <summary>
        /// Parent TRYear pointed by [CS_REF_649_448_01] (FK_CS_REF_649_448_01)
        /// </summary>
        public TRYear TRYear { get; set; } // FK_CS_REF_649_448_01

        /// <summary>
        /// Parent User pointed by [CS_REF_649_448_05] (FK_CS_REF_649_448_05)
        /// </summary>
        public User User { get; set; } // FK_CS_REF_649_448_05
    }

    // tbl_CalculationStateHistory
    public class CalculationStateHistoryConfiguration : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<CalculationStateHistory>
    {
        public CalculationStateHistoryConfiguration() : this("dbo")
        {
        }

        /// <summary>
        /// Applies the mapping under the given schema; the parameterless overload passes "dbo".
        /// </summary>
        public CalculationStateHistoryConfiguration(string schema)
        {
            ToTable("tbl_CalculationStateHistory", schema);
            HasKey(x => x.CalculationStateHistoryID);
            Property(x => x.CalculationStateHistoryID).HasColumnName("CalculationStateHistoryID").HasColumnType("bigint").IsRequired().HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);
            Property(x => x.CalcHeaderID).HasColumnName("CalcHeaderID").HasColumnType("int").IsOptional();
            Property(x => x.TRYearID).HasColumnName("TRYearID").HasColumnType("int").IsOptional();
            Property(x => x.ProvHeaderID).HasColumnName("ProvHeaderID").HasColumnType("int").IsOptional();
            Property(x => x.PreviousStateID).HasColumnName("PreviousStateID").HasColumnType("int").IsOptional();
            Property(x => x.NewStateID).HasColumnName("NewStateID").HasColumnType("int").IsRequired();
            Property(x => x.ChangedUserID).HasColumnName("ChangedUserID").HasColumnType("int").IsRequired();
            // The datetime column type rounds fractional seconds to increments of .000, .003 or
            // .007, so a value read back may differ slightly from the UtcNow value held in memory.
            Property(x => x.ChangeDateTime).HasColumnName("ChangeDateTime").HasColumnType("datetime").IsRequired();
            // Mapped as a plain nullable column; no relationship is configured for it here, so it
            // has no navigation property.
            Property(x => x.CarbonTaxPeriodId).HasColumnName("CarbonTaxPeriodId").HasColumnType("int").IsOptional();

            // Foreign keys
            HasOptional(a => a.CalcHeader).WithMany(b => b.CalculationStateHistory).HasForeignKey(c => c.CalcHeaderID).WillCascadeOnDelete(false); // tbl_CalculationStateHistory.FK_CS_REF_649_448_02
            // Two relationships target CalculationState, so each names its own inverse collection;
            // without this explicit WithMany pairing Entity Framework could not tell which
            // collection belongs to PreviousStateID and which to NewStateID.
            HasOptional(a => a.PreviousState).WithMany(b => b.CalculationStateHistory_PreviousStateID).HasForeignKey(c => c.PreviousStateID).WillCascadeOnDelete(false); // tbl_CalculationStateHistory.FK_CS_REF_649_448_03
            HasOptional(a => a.ProvHeader).WithMany(b => b.CalculationStateHistory).HasForeignKey(c => c.ProvHeaderID).WillCascadeOnDelete(false); // tbl_CalculationStateHistory.FK_CS_REF_649_448_04
            HasOptional(a => a.TRYear).WithMany(b => b.CalculationStateHistory).HasForeignKey(c => c.TRYearID).WillCascadeOnDelete(false); // tbl_CalculationStateHistory.FK_CS_REF_649_448_01
            // HasRequired matches the non-nullable NewStateID; with cascade delete off, deleting a
            // CalculationState does not remove history rows that reference it.
            HasRequired(a => a.NewState).WithMany(b => b.CalculationStateHistory_NewStateID).HasForeignKey(c => c.NewStateID).WillCascadeOnDelete(false); // tbl_CalculationStateHistory.FK_CS_REF_649_448_00
            // The foreign key is ChangedUserID rather than a column named after the User
            // navigation property, hence the explicit HasForeignKey.
            HasRequired(a => a.User).WithMany(b => b.CalculationStateHistory).HasForeignKey(c => c.ChangedUserID).WillCascadeOnDelete(false); // tbl_CalculationStateHistory.FK_CS_REF_649_448_05
        }
    }
}
