/*
 * Defines a reference row keyed by an IPCCCode, together with its Entity Framework 6 mapping. Each
 * row holds text for Category, Activity and the optional Industry fields, a threshold, seven
 * optional allowance amounts and a maximum allowance. It also carries an EffectiveDate, a
 * CarbonCalculationType and a CalculationLabel. The configuration class fixes the carbonx table
 * layout and sets which columns are nullable, so the annotations and the fluent mapping must be
 * kept in step when fields change.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using RenveFen.Data.DTO.CarbonX;
using RenveFen.Framework.Model.Custom.CarbonX;
namespace RenveFen.Framework.Model
{
    public class carbonx_ReferenceTableIPCCCodes : IReferenceTableItem, IIdItem
    {
        /// <summary>
        /// The constructor sets nothing, so CalculationType and CalculationLabel start at their
        /// enum's zero value until assigned.
        /// </summary>
        public carbonx_ReferenceTableIPCCCodes()
        {
        }

        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Id")]
        public int Id { get; set; }

        /// <summary>
        /// Only Id is the key, and no index is configured here, so this mapping does not stop two
        /// rows from sharing an IPCCCode.
        /// </summary>
        [MaxLength(100), StringLength(100)]
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Ipccc ode")]
        public string IPCCCode { get; set; }

        [MaxLength(100), StringLength(100)]
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Category")]
        public string Category { get; set; }

        [MaxLength(200), StringLength(200)]
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Activity")]
        public string Activity { get; set; }

        /// <summary>
        /// Industry has no Required attribute, so null passes validation, which matches IsOptional
        /// in the mapping.
        /// </summary>
        [MaxLength(200), StringLength(200)]
        [Display(Name = "Industry")]
        public string Industry { get; set; }

        [MaxLength(200), StringLength(200)]
        [Display(Name = "Industry activity")]
        public string IndustryActivity { get; set; }

        /// <summary>
        /// ThresholdDescription is required even when no numeric threshold exists, but it may be an
        /// empty string.
        /// </summary>
        [MaxLength(100), StringLength(100)]
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Threshold description")]
        public string ThresholdDescription { get; set; }

        /// <summary>
        /// A nullable decimal maps to a nullable column, so null means no threshold and is distinct
        /// from a threshold of 0.
        /// </summary>
        [Display(Name = "Threshold numeric amount")]
        public decimal? ThresholdNumericAmount { get; set; }

        /// <summary>
        /// ThresholdUnit is a plain nullable int rather than an enum, so this code attaches no
        /// meaning or range check to its values.
        /// </summary>
        [Display(Name = "Threshold unit")]
        public int? ThresholdUnit { get; set; }

        /// <summary>
        /// Sections 7 through 13 each have their own nullable column; any of them may be absent
        /// independently of the others.
        /// </summary>
        [Display(Name = "Allowance section 7")]
        public decimal? AllowanceSection7 { get; set; }

        [Display(Name = "Allowance section 8")]
        public decimal? AllowanceSection8 { get; set; }

        [Display(Name = "Allowance section 9")]
        public decimal? AllowanceSection9 { get; set; }

        [Display(Name = "Allowance section 10")]
        public decimal? AllowanceSection10 { get; set; }

        [Display(Name = "Allowance section 11")]
        public decimal? AllowanceSection11 { get; set; }

        [Display(Name = "Allowance section 12")]
        public decimal? AllowanceSection12 { get; set; }

        [Display(Name = "Allowance section 13")]
        public decimal? AllowanceSection13 { get; set; }

        /// <summary>
        /// MaximumAllowance is stored on its own and is not computed from the section values here.
        /// </summary>
        [Display(Name = "Maximum allowance")]
        public decimal? MaximumAllowance { get; set; }

        [Required]
        [Display(Name = "Effective date")]
        public DateTime EffectiveDate { get; set; }

        /// <summary>
        /// Enums are persisted as their int values, so renumbering CarbonCalculationType or
        /// CalculationLabel would change the meaning of rows already stored.
        /// </summary>
        [Required]
        [Display(Name = "Calculation type")]
        public CarbonCalculationType CalculationType { get; set; }

        [Required]
        [Display(Name = "Calculation label")]
        public CalculationLabel CalculationLabel { get; set; }

    }

    public class carbonx_ReferenceTableIPCCCodesConfiguration : EntityTypeConfiguration<carbonx_ReferenceTableIPCCCodes>
    {
        public carbonx_ReferenceTableIPCCCodesConfiguration()
            : this("carbonx")
        {
        }

        /// <summary>
        /// Each Property call mirrors an entity annotation. Required fields map to IsRequired and
        /// nullable or unannotated ones to IsOptional, and text lengths match the MaxLength values.
        /// </summary>
        public carbonx_ReferenceTableIPCCCodesConfiguration(string schema)
        {
            ToTable("ReferenceTableIPCCCodes", schema);
            HasKey(x => x.Id);
            Property(x => x.Id).HasColumnName("Id").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.IPCCCode).HasColumnName("IPCCCode").HasColumnType("nvarchar").IsRequired().HasMaxLength(100);
            Property(x => x.Category).HasColumnName("Category").HasColumnType("nvarchar").IsRequired().HasMaxLength(100);
            Property(x => x.Activity).HasColumnName("Activity").HasColumnType("nvarchar").IsRequired().HasMaxLength(200);
            Property(x => x.Industry).HasColumnName("Industry").HasColumnType("nvarchar").IsOptional().HasMaxLength(200);
            Property(x => x.IndustryActivity).HasColumnName("IndustryActivity").HasColumnType("nvarchar").IsOptional().HasMaxLength(200);
            Property(x => x.ThresholdDescription).HasColumnName("ThresholdDescription").HasColumnType("nvarchar").IsRequired().HasMaxLength(100);
            // All decimal fields here use precision (30, 15), for example 0.125 is held as
            // 0.125000000000000.
            Property(x => x.ThresholdNumericAmount).HasColumnName("ThresholdNumericAmount").HasColumnType("decimal").IsOptional().HasPrecision(30, 15);
            Property(x => x.ThresholdUnit).HasColumnName("ThresholdUnit").HasColumnType("int").IsOptional();
            Property(x => x.AllowanceSection7).HasColumnName("AllowanceSection7").HasColumnType("decimal").IsOptional().HasPrecision(30, 15);
            Property(x => x.AllowanceSection8).HasColumnName("AllowanceSection8").HasColumnType("decimal").IsOptional().HasPrecision(30, 15);
            Property(x => x.AllowanceSection9).HasColumnName("AllowanceSection9").HasColumnType("decimal").IsOptional().HasPrecision(30, 15);
            Property(x => x.AllowanceSection10).HasColumnName("AllowanceSection10").HasColumnType("decimal").IsOptional().HasPrecision(30, 15);
            Property(x => x.AllowanceSection11).HasColumnName("AllowanceSection11").HasColumnType("decimal").IsOptional().HasPrecision(30, 15);
            Property(x => x.AllowanceSection12).HasColumnName("AllowanceSection12").HasColumnType("decimal").IsOptional().HasPrecision(30, 15);
            Property(x => x.AllowanceSection13).HasColumnName("AllowanceSection13").HasColumnType("decimal").IsOptional().HasPrecision(30, 15);
            Property(x => x.MaximumAllowance).HasColumnName("MaximumAllowance").HasColumnType("decimal").IsOptional().HasPrecision(30, 15);
            Property(x => x.EffectiveDate).HasColumnName("EffectiveDate").HasColumnType("datetime2").IsRequired();
            // CalculationType and CalculationLabel are int columns holding the enum values.
            Property(x => x.CalculationType).HasColumnName("CalculationType").HasColumnType("int").IsRequired();
            Property(x => x.CalculationLabel).HasColumnName("CalculationLabel").HasColumnType("int").IsRequired();
        }
    }

}
