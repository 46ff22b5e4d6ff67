/*
 * Works out emissions for burning a fuel by chaining unit conversions: the activity input is
 * turned into kilograms, the kilograms into kilojoules through the NCV, and the kilojoules into
 * kilograms of gas through the emission factor. Each step is a property whose getter wraps its
 * work in CheckIssuesOrCreateResult. CalculationPredecessor attributes name the earlier steps each
 * one reads. Density is read whenever a volume appears, either in the activity input's unit or in
 * the NCV's denominator.
 */
using System;
using RenveFen.Data;
using RenveFen.Data.DTO.CarbonX;
using RenveFen.Logic.CarbonX.Units;
using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;
using UnitsNet;
using UnitsNet.Units;
using DtoPeriod = RenveFen.Data.DTO.CarbonX.PeriodDto;

namespace RenveFen.Logic.CarbonX
{
	public class CombustionCalcResult : InputBasedCarbonCalcResult<DtoPeriod>
	{
        #region Variables
        public const string PETROL_OR_DIESEL_ALLOWANCE_NAME = "Petrol or Diesel reduction";
        private readonly EmissionFactorReferenceValue _emissionFactor;
        private readonly NCVReferenceValue _nonCorporateNCVAverage;
        private readonly ICompoundQuantity _nonCompanyDensity;
        private readonly string _fuelDescription;
        #endregion Variables

        /// <summary>
        /// The gas is the one of the emission factor; the NCV and density turn the activity input into kilograms and
        /// kilojoules.
        /// </summary>
        public CombustionCalcResult(DtoPeriod identityObject, CalculationLabel calculationLabel, IQuantity activityInput,
            EmissionFactorReferenceValue emissionFactor, NCVReferenceValue ncv, double randPerTonOfCO2,
            System.Collections.Generic.IEnumerable<AllowanceItem> allowances, string fuelDescription, ICompoundQuantity density)
            : base(identityObject, calculationLabel, activityInput, emissionFactor.GasType, randPerTonOfCO2, allowances)
        {
            // A null emissionFactor has already thrown by this point, because the base constructor
            // call reads its GasType first; the other arguments are stored without checks.
            _emissionFactor = emissionFactor;
            _nonCorporateNCVAverage = ncv;
            _fuelDescription = fuelDescription;
            _nonCompanyDensity = density;
        }

        #region Prerequisites
        [CalculationPredecessor("EmissionFactor")]
        public CalculationResult<double?> EmissionFactorAsKilogramPerKilojoule
		{
            get
            {
                // Expressing the factor in kilograms per kilojoule lets EmissionsAsKg multiply it
                // straight by EnergyAsKj with no further unit handling.
                return CheckIssuesOrCreateResult<double?>(null, () => EmissionFactor.ReferenceValue.As(MassUnit.Kilogram, EnergyUnit.Kilojoule));
			}
		}

        [CalculationPredecessor(nameof(ActivityInput))]
        [CalculationPredecessor(nameof(NCV))]
        public CalculationResult<CompoundQuantity<EnergyUnit, MassUnit>> NCVAsKjPerKg
        {
            get
            {
                return CheckIssuesOrCreateResult(null, () =>
                {
                    // A mass-based NCV converts directly. A volume-based NCV is divided by
                    // density, e.g. 36 000 kJ/L ÷ 0.8 kg/L = 45 000 kJ/kg. An energy denominator
                    // throws, and so does any other unit.
                    return NCV.ReferenceValue.DenominatorUnit switch
                    {
                        MassUnit _ => new CompoundQuantity<EnergyUnit, MassUnit>(EnergyUnit.Kilojoule, MassUnit.Kilogram, NCV.ReferenceValue.As(EnergyUnit.Kilojoule, MassUnit.Kilogram)),
                        VolumeUnit _ or ExtraVolumeUnit => new CompoundQuantity<EnergyUnit, MassUnit>(EnergyUnit.Kilojoule, MassUnit.Kilogram, NCV.ReferenceValue.As(EnergyUnit.Kilojoule, VolumeUnit.Liter) / Density.As(MassUnit.Kilogram, VolumeUnit.Liter)),
                        EnergyUnit _ => throw new Exception("NCV Denominator should not be energy based."),
                        _ => throw new Exception("Unknown NCV Denominator unit"),
                    };
                });
            }
        }
		#endregion Prerequisites

		#region Calculations
		[CalculationPredecessor(nameof(NCVAsKjPerKg))]
		[CalculationPredecessor(nameof(Density))]
		[CalculationPredecessor(nameof(ActivityInput))]
		public override CalculationResult<Mass?> ActivityInputAsKg
		{
            get
            {
                return CheckIssuesOrCreateResult<Mass?>(null, () =>
				{
					var activityInputUnit = ActivityInput.Result.Unit;

					// A mass input is converted to kilograms. A volume input is multiplied by
					// density, e.g. 100 L × 0.8 kg/L = 80 kg. An energy input is divided by
					// NCVAsKjPerKg, e.g. 3 600 000 kJ ÷ 45 000 kJ/kg = 80 kg. Any other unit
					// throws.
					return activityInputUnit switch
					{
						MassUnit _ => new Mass((double)ActivityInput.Result.ToUnit(MassUnit.Kilogram).Value, MassUnit.Kilogram),
						VolumeUnit _ or ExtraVolumeUnit => new Mass(ActivityInput.Result.As(VolumeUnit.Liter) * Density.As(MassUnit.Kilogram, VolumeUnit.Liter), MassUnit.Kilogram),
						EnergyUnit _ or ExtraEnergyUnit => new Mass(ActivityInput.Result.AsAnyUnit(EnergyUnit.Kilojoule) / NCVAsKjPerKg.Result.Value, MassUnit.Kilogram),
						_ => throw new Exception("Unknown activity input unit"),
					};
				});
			}
        }

		[CalculationPredecessor(nameof(NCVAsKjPerKg))]
		[CalculationPredecessor(nameof(ActivityInputAsKg))]
        public CalculationResult<Energy?> EnergyAsKj
		{
            get
            {
                return CheckIssuesOrCreateResult<Energy?>(null, () =>
				{
					// Kilograms times kilojoules per kilogram give kilojoules, e.g. 80 kg × 45 000
					// = 3 600 000 kJ. An energy-based input therefore goes to kilograms and back
					// to the same energy.
					return new Energy(ActivityInputAsKg.Result.Value.Value * NCVAsKjPerKg.Result.Value, EnergyUnit.Kilojoule);
				});
			}
		}

		[CalculationPredecessor(nameof(EmissionFactorAsKilogramPerKilojoule))]
        [CalculationPredecessor(nameof(EnergyAsKj))]
        public override CalculationResult<Mass?> EmissionsAsKg
		{
            get
            {
                return CheckIssuesOrCreateResult<Mass?>(null, () =>
				{
					// Kilojoules times kilograms per kilojoule give the kilograms of the emission
					// factor's gas, which becomes this class's EmissionsAsKg override.
					return new Mass(EnergyAsKj.Result.Value.Value * EmissionFactorAsKilogramPerKilojoule.Result.Value, MassUnit.Kilogram);
				});
			}
		}


		#endregion Calculations

		#region Properties
		public EmissionFactorReferenceValue EmissionFactor
		{
            get
            {
                return _emissionFactor;
			}
		}

		public NCVReferenceValue NCV
		{
            get
            {
                return _nonCorporateNCVAverage;
			}
		}

		public ICompoundQuantity Density
		{
            get
            {
                return _nonCompanyDensity;
			}
		}

		public string FuelDescription
		{
            get
            {
                return _fuelDescription;
			}
		}

		public bool IsPetrolOrDiesel
		{
            get
            {
                // The result is true only when the description starts with "Petrol" or "Diesel",
                // ignoring case. For example, "diesel (retail)" matches but "Biodiesel" does not,
                // and a null or blank description gives false.
                return !string.IsNullOrWhiteSpace(FuelDescription) && (FuelDescription.StartsWith("Petrol", StringComparison.OrdinalIgnoreCase) || FuelDescription.StartsWith("Diesel", StringComparison.OrdinalIgnoreCase));
			}
		}
		#endregion Properties


		/// <summary>
		/// One logger is shared by every instance of the class.
		/// </summary>
		private static LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(CombustionCalcResult));

	}
}
