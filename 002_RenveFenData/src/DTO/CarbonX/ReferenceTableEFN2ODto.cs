/*
 * Holds one N2O emission factor reference row, adding a decimal factor and an emission factor tier
 * to the fields it inherits from its intermediate reference table base. The attributes set each
 * column's display order and mark Unit and Tier as required. DisplayValue builds the row's label
 * from Fuel and the tier. Clone returns a shallow copy of the row.
 */
using System.ComponentModel.DataAnnotations;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data.DTO.CarbonX
{
    [DisplayColumns(nameof(ReferenceTableEFN2ODto), nameof(N2O), nameof(Fuel), nameof(Unit), nameof(StationaryOrMobile),
        nameof(Tier), nameof(EffectiveDate))]
    public class ReferenceTableEFN2ODto : ReferenceTableIntermediateDto, IEmissionFactorReferenceTableDto
    {
        private static readonly LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(ReferenceTableEFN2ODto));

        private decimal n2O;
        private EmissionFactorTier tier;

        [Display(Order = 0)]
        public override string DisplayValue
        {
            get
            {
                // The inherited carbon-tax tier text replaces the tier name only when the cutoff
                // flag is set and the tier is not Tier3. For example, Fuel "Diesel" at Tier1 with
                // the flag set gives "Diesel - " plus that text, while Tier3 gives "Diesel -
                // Tier3".
                string displayValue = Fuel + " - " + (TierNameChangeCutoffMet && Tier != EmissionFactorTier.Tier3
                    ? CARBON_TAX_TIER_TEXT
                    : Tier.ToString());

                return displayValue;
            }
        }

        [Display(Order = 20)]
        public decimal N2O
        {
            get { return n2O; }
            set { n2O = value; }
        }

        [Display(Order = 40), Required]
        [DisableColumn]
        public override string Unit
        {
            get { return base.Unit; }
            set { base.Unit = value; }
        }

        [Display(Order = 60), Required]
        [DisableColumn]
        public EmissionFactorTier Tier
        {
            get { return tier; }
            set { tier = value; }
        }

        public override object Clone()
        {
            // MemberwiseClone copies every field value, so any reference-typed fields still point
            // to the same objects as the original.
            object clonedObj = MemberwiseClone();

            return clonedObj;
        }
    }
}
