/*
 * Defines one row of an N2O reference table and its Entity Framework 6 mapping. Annotations on the
 * entity serve validation and labels. The configuration pins table, schema, column types,
 * precision and identity key. A row pairs a Fuel and Unit with an N2O value, an EffectiveDate, a
 * CalculationLabel, a StationaryOrMobile flag and a Tier, and each enum is persisted as an int.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using RenveFen.Data.DTO.CarbonX;
using RenveFen.Framework.Model.Custom.CarbonX;
namespace RenveFen.Framework.Model
{
    public class carbonx_ReferenceTableEFN2O : IReferenceTableItem, IIdItem
    {
        public carbonx_ReferenceTableEFN2O()
        {
            // Rows default to Stationary, and callers must overwrite this for mobile factors.
            StationaryOrMobile = StationaryOrMobile.Stationary;
        }

        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Id")]
        public int Id { get; set; }

        /// <summary>
        /// Empty text passes validation but null does not, which matches the required nvarchar(100)
        /// column.
        /// </summary>
        [MaxLength(100), StringLength(100)]
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Fuel")]
        public string Fuel { get; set; }

        [Required]
        [Display(Name = "N 2 o")]
        public decimal N2O { get; set; }

        [MaxLength(50), StringLength(50)]
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Unit")]
        public string Unit { get; set; }

        [Required]
        [Display(Name = "Effective date")]
        public DateTime EffectiveDate { get; set; }

        [Required]
        [Display(Name = "Calculation label")]
        public CalculationLabel CalculationLabel { get; set; }

        [Required]
        [Display(Name = "Stationary or mobile")]
        public StationaryOrMobile StationaryOrMobile { get; set; }

        [Required]
        [Display(Name = "Tier")]
        public EmissionFactorTier Tier { get; set; }

    }

    public class carbonx_ReferenceTableEFN2OConfiguration : EntityTypeConfiguration<carbonx_ReferenceTableEFN2O>
    {
        /// <summary>
        /// Delegates to the schema overload with carbonx, so both constructors produce an identical
        /// mapping apart from the schema.
        /// </summary>
        public carbonx_ReferenceTableEFN2OConfiguration()
            : this("carbonx")
        {
        }

        public carbonx_ReferenceTableEFN2OConfiguration(string schema)
        {
            ToTable("ReferenceTableEFN2O", schema);
            HasKey(x => x.Id);
            // Id is generated by the database on insert, and any value assigned beforehand is
            // ignored.
            Property(x => x.Id).HasColumnName("Id").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.Fuel).HasColumnName("Fuel").HasColumnType("nvarchar").IsRequired().HasMaxLength(100);
            // With decimal(30, 15), at most 15 integer digits are kept, so a value of 10^15 or
            // more cannot be stored.
            Property(x => x.N2O).HasColumnName("N2O").HasColumnType("decimal").IsRequired().HasPrecision(30, 15);
            Property(x => x.Unit).HasColumnName("Unit").HasColumnType("nvarchar").IsRequired().HasMaxLength(50);
            // datetime2 covers the full DateTime range, including an unset EffectiveDate.
            Property(x => x.EffectiveDate).HasColumnName("EffectiveDate").HasColumnType("datetime2").IsRequired();
            Property(x => x.CalculationLabel).HasColumnName("CalculationLabel").HasColumnType("int").IsRequired();
            Property(x => x.StationaryOrMobile).HasColumnName("StationaryOrMobile").HasColumnType("int").IsRequired();
            Property(x => x.Tier).HasColumnName("Tier").HasColumnType("int").IsRequired();
        }
    }

}
