/*
 * Holds the inputs and results of one carbon emission calculation: who is liable and for which
 * period, how the gas and activity are classed, the emission factors and allowances used, and the
 * amounts derived. Problems found along the way are collected as text in Issues, and HasErrors
 * reports whether any were recorded. Clone gives a shallow copy of the whole record.
 */
using System.Collections.Generic;
using System.Linq;

namespace RenveFen.Data.DTO.CarbonX
{
    public class CarbonCalculation
    {
        /// <summary>
        /// The three gas emission factors start at -1 rather than the default 0, and Issues starts
        /// as an empty list, so a new record reports no errors.
        /// </summary>
        public CarbonCalculation()
        {
            CO2EmissionFactor = -1;
            CH4EmissionFactor = -1;
            N2OEmissionFactor = -1;
            // HasErrors calls Any on this list, which throws if Issues is later set to null
            // through its public setter.
            Issues = new List<string>();
        }

        public string Licensee { get; set; }
        public string WarehouseNumber { get; set; }
        public string ExciseClientCode { get; set; }
        public string TradingAs { get; set; }
        public string AccountingPeriodFrom { get; set; }
        public string AccountingPeriodTo { get; set; }

        public string CompanyName { get; set; }

        public GasType Gas { get; set; }
        public string IPCCCode { get; set; }
        public bool IsIndustrialProcess { get; set; }
        public bool IsPetrolOrDiesel { get; set; }
        public bool IsDA180_01A_1 { get; set; }
        public bool IsDA180_01A_2 { get; set; }
        public bool IsDA180_01B_1 { get; set; }
        public bool IsDA180_01B_2 { get; set; }
        public bool IsDA180_01C { get; set; }
        public bool IsSequestrated { get; set; }

        public double NetEmissionEquivalent { get; set; }
        public double EnvironmentalLevyRate { get; set; }
        public double RenewableEnergyPremium { get; set; }
        public double OverPaid { get; set; }
        public double UnderPaid { get; set; }
        public double DA176Amount { get; set; }

        public string FuelType { get; set; }
        public double CO2EmissionFactor { get; set; }
        public double CH4EmissionFactor { get; set; }
        public double N2OEmissionFactor { get; set; }
        public double NCV { get; set; }
        public double EmissionsAsKg { get; set; }

        public double FugitiveEmissionFactor { get; set; }
        public double FugitiveConversionFactor { get; set; }

        public double ActivityInTonnes { get; set; }

        public double Allowance7 { get; set; }
        public double Allowance8 { get; set; }
        public double Allowance9 { get; set; }
        public double Allowance10 { get; set; }
        public double Allowance11 { get; set; }
        public double Allowance12 { get; set; }
        public double Allowance13 { get; set; }
        public double MaxAllowance { get; set; }
        public double Benchmark { get; set; }
        public double EmissionIntensity { get; set; }

        public string Activity { get; set; }

        public string IndustryActivity { get; set; }

        public List<string> Issues { get; set; }

        /// <summary>
        /// Any entry makes this true, whatever its text. For example, a record with one issue
        /// string has errors, and one with none has no errors.
        /// </summary>
        public bool HasErrors => Issues.Any();

        /// <summary>
        /// MemberwiseClone copies each field as it is. The clone therefore shares the same Issues
        /// list object, so an issue added to either record shows up in both.
        /// </summary>
        public CarbonCalculation Clone()
        {
            return (CarbonCalculation) MemberwiseClone();
        }
    }
}
