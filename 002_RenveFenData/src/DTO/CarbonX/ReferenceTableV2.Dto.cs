/*
 * Describes one fuel's net calorific value (NCV) reference row, extending the intermediate
 * reference-table DTO with NCV, limit, density and tier values. The Display orders set how columns
 * are arranged, and DisplayValue combines fuel and tier into a row label.
 */
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using EnumsNET;

namespace RenveFen.Data.DTO.CarbonX
{
    [DisplayColumns(nameof(ReferenceTableNCVDto), nameof(NCV), nameof(Density), nameof(Fuel), nameof(Unit), nameof(StationaryOrMobile), nameof(Tier), nameof(EffectiveDate), nameof(LowerLimit), nameof(UpperLimit))]
    public class ReferenceTableNCVDto : ReferenceTableIntermediateDto
    {
        #region Properties

        /// <summary>
        /// The fuel-mix reference table the row belongs to.
        /// </summary>
        public ReferenceTable ReferenceTable1 { get; set; }

        [Display(Order = 0)]
        public override string DisplayValue
        {
            get
            {
                // Once the base class's cutoff flag is set, every tier except SupplierProvided is
                // labelled with the shared carbon-tax text. Otherwise the label uses the tier's
                // abbreviation, so a SupplierProvided row always reads "Fuel - " plus its
                // abbreviation.
                var displayValue = $"{Fuel} - "+(TierNameChangeCutoffMet && Tier != NCVTier.SupplierProvided ? CARBON_TAX_TIER_TEXT : Tier.AsString(AbbreviationAttribute.AbbreviationEnumFormat));

                return displayValue;
            }
        }

        [Required]
        [Display(Order = 20)]
        public decimal NCV { get; set; }

        [Display(Order = 21)]
        public decimal LowerLimit { get; set; }

        [Display(Order = 22)]
        public decimal UpperLimit { get; set; }

        [Required]
        [Display(Name="NCV Unit", Order = 20)]
        public override string Unit { get; set; }
        
        [Display(Order = 40)]
        public decimal? Density { get; set; }

        [Display(Name = "Density Unit", Order = 40)]
        public string DensityUnit { get; set; }

        [Display(Order = 60)]
        [DisableColumn]
        public NCVTier Tier { get; set; }
        #endregion
        #region Methods


        /// <summary>
        /// A shallow clone (e.g. no deep cloning).
        /// </summary>
        public override object Clone()
        {
            // MemberwiseClone copies reference fields by reference, so the clone and the original
            // share one ReferenceTable1 instance.
            var result = MemberwiseClone();

            return result;
        }
        #endregion
    }
}
