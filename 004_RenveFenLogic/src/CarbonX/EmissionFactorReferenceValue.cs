/*
 * Holds one emission factor quantity together with its tier, gas type, id and fuel description,
 * and checks the enums and the quantity when it is built. The constructor also sets two flags from
 * the calculation year and label. For year 2024 or later under RetainedCapital, a tier other than
 * NotAvailable sets RequiresTierTextOverride, and NotAvailable sets IsProblematic; in every other
 * case both are false. After construction only the two flags and the fuel description can change.
 */
using System;
using System.ComponentModel;

using RenveFen.Data.DTO.CarbonX;

namespace RenveFen.Logic.CarbonX
{
    public class EmissionFactorReferenceValue
    {
        #region Fields

        private readonly int id;

        private string fuelDescription;
        private bool requiresTierTextOverride;
        private bool isProblematic;

        private readonly ICompoundQuantity emissionFactor;

        private readonly EmissionFactorTier tier;

        private readonly GasType gasType;

        #endregion

        #region Constructors

        public EmissionFactorReferenceValue(ICompoundQuantity emissionFactor, EmissionFactorTier tier, GasType gasType, int id, string fuelDescription, int year, CalculationLabel calcLabel)
        {
            // Enum.IsDefined rejects values cast from integers outside the declared members, so an
            // undefined tier or gas type throws before any field is set.
            if (!System.Enum.IsDefined(typeof(EmissionFactorTier), tier))
            {
                throw new InvalidEnumArgumentException(nameof(tier), (int)tier, typeof(EmissionFactorTier));
            }

            if (!System.Enum.IsDefined(typeof(GasType), gasType))
            {
                throw new InvalidEnumArgumentException(nameof(gasType), (int)gasType, typeof(GasType));
            }

            this.emissionFactor = emissionFactor ?? throw new ArgumentNullException(nameof(emissionFactor));
            this.tier = tier;
            this.gasType = gasType;

            this.id = id;
            this.FuelDescription = fuelDescription;

            // The two flags never both start true, and both stay false unless the year is 2024 or
            // later under RetainedCapital; for example, year 2024 with RetainedCapital and tier
            // NotAvailable gives IsProblematic true, while year 2023 with any tier leaves both
            // false.
            bool is2024PlusRC = year >= 2024 && calcLabel == CalculationLabel.RetainedCapital;
            this.RequiresTierTextOverride = is2024PlusRC && tier != EmissionFactorTier.NotAvailable;
            this.IsProblematic = is2024PlusRC && tier == EmissionFactorTier.NotAvailable;
        }

        #endregion

        #region Properties

        public bool RequiresTierTextOverride
        {
            get
            {
                return this.requiresTierTextOverride;
            }
            set
            {
                this.requiresTierTextOverride = value;
            }
        }

        public bool IsProblematic
        {
            get
            {
                return this.isProblematic;
            }

            set
            {
                this.isProblematic = value;
            }
        }

        public int Id
        {
            get
            {
                return this.id;
            }
        }

        public string FuelDescription
        {
            get
            {
                return this.fuelDescription;
            }
            set
            {
                this.fuelDescription = value;
            }
        }

        public ICompoundQuantity ReferenceValue
        {
            get
            {
                return this.emissionFactor;
            }
        }

        public EmissionFactorTier Tier
        {
            get
            {
                return this.tier;
            }
        }

        public GasType GasType
        {
            get
            {
                return this.gasType;
            }
        }

        #endregion
    }
}
