/*
 * Holds one methane emission-factor row: a decimal CH4 value and a tier, with fuel and unit from
 * the base class. Every property access runs inside a debug scope on the shared static logger.
 * DisplayValue builds a label from fuel and tier, and Clone copies the row field by field.
 */
using System.ComponentModel.DataAnnotations;
using RenveFen.Data;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data.DTO.CarbonX {
    [DisplayColumns("ReferenceTableEFCH4Dto", new string[] {"CH4", "Fuel", "Unit", "StationaryOrMobile", "Tier", "EffectiveDate"})]
    public class ReferenceTableEFCH4Dto : ReferenceTableIntermediateDto, IEmissionFactorReferenceTableDto
	{
        private static readonly LoggerAdapter _log = LogManagerAdapter.GetLogger(typeof(ReferenceTableEFCH4Dto));

        private decimal CH4_;
        private EmissionFactorTier Tier_;

        [Display(Order = 0)]
        public override string DisplayValue
		{
			get
			{
				using (_log.DebugCall())
				{
					// The tier's enum name is shown when the base cutoff flag is false or the tier
					// is Tier3. Once the cutoff is met, every other tier is shown as the base
					// class text constant instead.
					return $"{Fuel} - {(!TierNameChangeCutoffMet || Tier == EmissionFactorTier.Tier3 ? Tier.ToString() : CARBON_TAX_TIER_TEXT)}";
				}
			}
		}

        [Display(Order = 20)]
        public decimal CH4
        {
            get { using (_log.DebugCall()) { return CH4_; } }
            set { using (_log.DebugCall()) { CH4_ = value; } }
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
				// This is a shallow copy. CH4_ and Tier_ are value types, so changing them on the
				// clone leaves this row unchanged.
				return this.MemberwiseClone();
			}
		}

		public ReferenceTableEFCH4Dto()
		{
            using (_log.InfoCall())
		    {
		    }
		}
	}
}
