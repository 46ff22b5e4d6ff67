/*
 * Defines one row of a CO2 reference table and its Entity Framework 6 mapping. The entity's data
 * annotations drive validation and display labels. The configuration class fixes the table,
 * schema, column types, decimal precision and key generation. Each row links a Fuel and Unit to a
 * CO2 value, an EffectiveDate, a CalculationLabel, a StationaryOrMobile choice and a Tier, and the
 * three enums are stored as int columns.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using RenveFen.Data.DTO.CarbonX;
using RenveFen.Framework.Model.Custom.CarbonX;
namespace RenveFen.Framework.Model
{
    public class carbonx_ReferenceTableEFCO2 : IReferenceTableItem, IIdItem
    {
        public carbonx_ReferenceTableEFCO2()
        {
            // New instances start as Stationary, so a mobile factor must be set explicitly before
            // saving.
            StationaryOrMobile = StationaryOrMobile.Stationary;
        }

        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Id")]
        public int Id { get; set; }

        /// <summary>
        /// With AllowEmptyStrings, validation accepts "" but still rejects null, which fits the
        /// non-null nvarchar(100) column.
        /// </summary>
        [MaxLength(100), StringLength(100)]
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Fuel")]
        public string Fuel { get; set; }

        [Required]
        [Display(Name = "Co 2")]
        public decimal CO2 { get; set; }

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

    public class carbonx_ReferenceTableEFCO2Configuration : EntityTypeConfiguration<carbonx_ReferenceTableEFCO2>
    {
        /// <summary>
        /// The parameterless form maps into the carbonx schema, and the other overload lets the
        /// same mapping target a different schema.
        /// </summary>
        public carbonx_ReferenceTableEFCO2Configuration()
            : this("carbonx")
        {
        }

        public carbonx_ReferenceTableEFCO2Configuration(string schema)
        {
            ToTable("ReferenceTableEFCO2", schema);
            HasKey(x => x.Id);
            // With Identity, the database assigns Id on insert, so a value set on a new entity is
            // not written.
            Property(x => x.Id).HasColumnName("Id").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.Fuel).HasColumnName("Fuel").HasColumnType("nvarchar").IsRequired().HasMaxLength(100);
            // Precision (30, 15) allows 15 digits on each side of the point, so 2.5 is stored as
            // 2.500000000000000.
            Property(x => x.CO2).HasColumnName("CO2").HasColumnType("decimal").IsRequired().HasPrecision(30, 15);
            Property(x => x.Unit).HasColumnName("Unit").HasColumnType("nvarchar").IsRequired().HasMaxLength(50);
            // A datetime2 column accepts DateTime's default value, which a plain datetime column
            // would reject on save.
            Property(x => x.EffectiveDate).HasColumnName("EffectiveDate").HasColumnType("datetime2").IsRequired();
            Property(x => x.CalculationLabel).HasColumnName("CalculationLabel").HasColumnType("int").IsRequired();
            Property(x => x.StationaryOrMobile).HasColumnName("StationaryOrMobile").HasColumnType("int").IsRequired();
            Property(x => x.Tier).HasColumnName("Tier").HasColumnType("int").IsRequired();
        }
    }

}
