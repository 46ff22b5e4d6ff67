/*
 * Holds one carbon dioxide emission-factor row: a decimal CO2 value and a tier, with fuel and unit
 * from the base class. Each getter and setter is traced through a debug scope on the class's
 * static logger. DisplayValue and Clone behave as in the CH4 row.
 */
using System.ComponentModel.DataAnnotations;
using RenveFen.Data;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data.DTO.CarbonX {
    [DisplayColumns("ReferenceTableEFCO2Dto", new string[] {"CO2", "Fuel", "Unit", "StationaryOrMobile", "Tier", "EffectiveDate"})]
    public class ReferenceTableEFCO2Dto : ReferenceTableIntermediateDto, IEmissionFactorReferenceTableDto
	{
        private static readonly LoggerAdapter _log = LogManagerAdapter.GetLogger(typeof(ReferenceTableEFCO2Dto));

        private decimal CO2_;
        private EmissionFactorTier Tier_;

        [Display(Order = 0)]
        public override string DisplayValue
		{
			get
			{
				using (_log.DebugCall())
				{
					// The label is Fuel, a dash, then the tier name. When the base cutoff flag is
					// set and the tier is anything but Tier3, the base class text constant
					// replaces the tier name.
					return $"{Fuel} - {(!TierNameChangeCutoffMet || Tier == EmissionFactorTier.Tier3 ? Tier.ToString() : CARBON_TAX_TIER_TEXT)}";
				}
			}
		}

        [Display(Order = 20)]
        public decimal CO2
        {
            get { using (_log.DebugCall()) { return CO2_; } }
            set { using (_log.DebugCall()) { CO2_ = value; } }
        }

        [Required]
        [DisableColumn]
        [Display(Order = 40)]
        public override string Unit
        {
            get { using (_log.DebugCall()) { return base.Unit; } }
            set { using (_log.DebugCall()) { base.Unit = value; } }
        }

        [Required]
        [DisableColumn]
        [Display(Order = 60)]
        public EmissionFactorTier Tier
        {
            get { using (_log.DebugCall()) { return Tier_; } }
            set { using (_log.DebugCall()) { Tier_ = value; } }
        }

        public override object Clone()
		{
			using (_log.DebugCall())
			{
				// The copy is field by field. CO2_ and Tier_ are copied as values, so the clone
				// can be edited without touching this row's factor or tier.
				return this.MemberwiseClone();
			}
		}

		public ReferenceTableEFCO2Dto()
		{
            using (_log.InfoCall())
		    {
		    }
		}
	}
}
