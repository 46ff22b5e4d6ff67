/*
 * Defines one row of an NCV reference table and its Entity Framework 6 mapping. A row ties a Fuel
 * and Unit to a required NCV value, an optional Density with its own DensityUnit, an
 * EffectiveDate, a CalculationLabel, a StationaryOrMobile flag and a Tier. Tier is typed as
 * NCVTier rather than the emission-factor tier enum. The configuration class sets the carbonx
 * table, column types, nullability and decimal precision, with enums stored as ints.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using RenveFen.Data.DTO.CarbonX;
using RenveFen.Framework.Model.Custom.CarbonX;
namespace RenveFen.Framework.Model
{
    public class carbonx_ReferenceTableNCV : IReferenceTableItem, IIdItem
    {
        /// <summary>
        /// Unlike the CO2 and N2O tables, no default is set here, so StationaryOrMobile begins at
        /// its enum's zero value.
        /// </summary>
        public carbonx_ReferenceTableNCV()
        {
        }

        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Id")]
        public int Id { get; set; }

        [MaxLength(100), StringLength(100)]
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Fuel")]
        public string Fuel { get; set; }

        [Required]
        [Display(Name = "Ncv")]
        public decimal NCV { get; set; }

        [MaxLength(50), StringLength(50)]
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Unit")]
        public string Unit { get; set; }

        /// <summary>
        /// Density is optional, and null means no density is recorded, which is different from a
        /// density of 0.
        /// </summary>
        [Display(Name = "Density")]
        public decimal? Density { get; set; }

        /// <summary>
        /// DensityUnit is optional on its own, so this code does not force it to be present
        /// whenever Density is set.
        /// </summary>
        [MaxLength(50), StringLength(50)]
        [Display(Name = "Density unit")]
        public string DensityUnit { get; set; }

        [Required]
        [Display(Name = "Effective date")]
        public DateTime EffectiveDate { get; set; }

        [Required]
        [Display(Name = "Calculation label")]
        public CalculationLabel CalculationLabel { get; set; }

        [Required]
        [Display(Name = "Stationary or mobile")]
        public StationaryOrMobile StationaryOrMobile { get; set; }

        /// <summary>
        /// Stored as an int column, so reordering NCVTier values would alter the meaning of
        /// existing rows.
        /// </summary>
        [Required]
        [Display(Name = "Tier")]
        public NCVTier Tier { get; set; }

    }

    public class carbonx_ReferenceTableNCVConfiguration : EntityTypeConfiguration<carbonx_ReferenceTableNCV>
    {
        public carbonx_ReferenceTableNCVConfiguration()
            : this("carbonx")
        {
        }

        public carbonx_ReferenceTableNCVConfiguration(string schema)
        {
            ToTable("ReferenceTableNCV", schema);
            HasKey(x => x.Id);
            Property(x => x.Id).HasColumnName("Id").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.Fuel).HasColumnName("Fuel").HasColumnType("nvarchar").IsRequired().HasMaxLength(100);
            // NCV is non-null with precision (30, 15), giving 15 integer and 15 fractional digits.
            Property(x => x.NCV).HasColumnName("NCV").HasColumnType("decimal").IsRequired().HasPrecision(30, 15);
            Property(x => x.Unit).HasColumnName("Unit").HasColumnType("nvarchar").IsRequired().HasMaxLength(50);
            // The nullable Density maps to an optional decimal column with the same precision as
            // NCV.
            Property(x => x.Density).HasColumnName("Density").HasColumnType("decimal").IsOptional().HasPrecision(30, 15);
            Property(x => x.DensityUnit).HasColumnName("DensityUnit").HasColumnType("nvarchar").IsOptional().HasMaxLength(50);
            // datetime2 lets any DateTime, including the type's default, be saved without a range
            // error.
            Property(x => x.EffectiveDate).HasColumnName("EffectiveDate").HasColumnType("datetime2").IsRequired();
            Property(x => x.CalculationLabel).HasColumnName("CalculationLabel").HasColumnType("int").IsRequired();
            Property(x => x.StationaryOrMobile).HasColumnName("StationaryOrMobile").HasColumnType("int").IsRequired();
            Property(x => x.Tier).HasColumnName("Tier").HasColumnType("int").IsRequired();
        }
    }

}
