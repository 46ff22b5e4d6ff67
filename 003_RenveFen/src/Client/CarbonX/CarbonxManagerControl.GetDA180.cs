/*
 * Builds DA180 tax-return PDFs as byte arrays from carbon calculation rows. GetDA180 passes the
 * rows through RemoveAtivityFromFugitiveIPCCCodes, groups them by IPCC code, turns kilogram sums
 * into tonnes, applies each group's percentage allowances and adds up a net emission total, which
 * it prices at one levy rate. GetDA180_01A1 groups rows by fuel type and IPCC code and works out
 * CO2-equivalent factors for groups flagged 01A_1. Both methods add to the caller's fieldData
 * list, build named DataTables and hand everything to PolulateSpecificPdf with a fixed template
 * identifier.
 */
#region Using Directives
using System;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;

using DevExpress.XtraEditors;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Data.DTO.CarbonX;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraRichEdit.Commands;
using DevExpress.XtraRichEdit.API.Native;
using System.Net.Http;
using Newtonsoft.Json;
using RenveFen.Utilities;
using System.Linq;
using DevExpress.XtraEditors.Filtering.Templates;
using DevExpress.XtraVerticalGrid.Rows;
using DevExpress.XtraSpreadsheet.Model;
using static DevExpress.Docs.ShapeNames;
using MoreLinq;
using DevExpress.XtraSpreadsheet.Export;
using System.Windows.Input;
using DevExpress.Export.Xl;
using System.Data;
#endregion


namespace RenveFen.Client.CarbonX
{
    /// <summary>
    /// XtraUserControl class CarbonxManager
    /// </summary>
    public partial class CarbonxManagerControl : XtraUserControl, IDocumentControl
    {
        #region PrintDPDFolder
        /// <summary>
        /// Throws InvalidOperationException if the filtered list or carbonCalculations is empty,
        /// because First() is called on both; it appends its entries to fieldData after any the
        /// caller already added.
        /// </summary>
        private byte[] GetDA180(List<CarbonCalculation> carbonCalculations, List<Tuple<string, string>> fieldData, CalculationLabel calculationLabel)
        {
            try
            {
                List<CarbonCalculation> result1 = RemoveAtivityFromFugitiveIPCCCodes(carbonCalculations);
                List<Tuple<string, DataTable>> tables = new List<Tuple<string, DataTable>>();
                DataTable econTable1 = CreateDataTableWithColumns(4);
                DataTable econTable2 = CreateDataTableWithColumns(6);
                DataTable econTable3 = CreateDataTableWithColumns(11);
                DataTable econTable4 = CreateDataTableWithColumns(1);
                DataTable econTable5 = CreateDataTableWithColumns(4);
                DataTable econTable6 = CreateDataTableWithColumns(8);
                var groupedData = result1.GroupBy(x => x.IPCCCode);
                double SumOfTotalNetEmissionEquivalent = 0;
                double TotalDA176Amount = 0;
                // The levy rate comes only from the first row of the first group; rates on other
                // rows are ignored.
                double CO2RatePerTonne = groupedData.First().First().EnvironmentalLevyRate;
                bool IsFormA = calculationLabel == CalculationLabel.DA_180_TAX_RETURN_A;
                // Form A marks section 4_1 and fills Table_B_1; any other label marks 4_2 and
                // fills Table_B_2.
                string groupName = IsFormA ? "B_Section4_1" : "B_Section4_2";

                foreach (var data in groupedData)
                {
                    // Each sum divides kilograms by 1000 to give tonnes, e.g. rows of 2500 kg and
                    // 500 kg give 3.
                    double SumOfGrossEmission = data.Where(x => x.IsDA180_01A_1 || x.IsDA180_01A_2).Sum(x => x.EmissionsAsKg) / 1000;
                    double SumOfLessNetEmission = data.Where(x => x.IsSequestrated).Sum(x => x.EmissionsAsKg) / 1000;
                    double SumOfLessApproveEmission = data.Where(x => x.IsPetrolOrDiesel).Sum(x => x.EmissionsAsKg) / 1000;
                    double SumOfLessOffSetEmission = data.Where(x => x.IsDA180_01B_1 || x.IsDA180_01B_2).Sum(x => x.EmissionsAsKg) / 1000;
                    double SumOfNetEmission = data.Where(x => x.IsIndustrialProcess).Sum(x => x.EmissionsAsKg) / 1000;
                    // Allowances are read from the group's first row only and treated as
                    // percentages, e.g. 2+3+0+0+1 gives 0.06.
                    double TransmissionDistributionAllowance = data.First().Allowance7 + data.First().Allowance10 + data.First().Allowance11 + data.First().Allowance12 + data.First().Allowance13;
                    TransmissionDistributionAllowance = TransmissionDistributionAllowance / 100;
                    double TransmissionAllowanceForGrossEmissionsFactor = data.First().Allowance7 + data.First().Allowance12 + data.First().Allowance13;
                    TransmissionAllowanceForGrossEmissionsFactor = TransmissionAllowanceForGrossEmissionsFactor / 100;
                    double NetTransmissionAllowance = data.First().Allowance7 + data.First().Allowance8 + data.First().Allowance10 + data.First().Allowance11 + data.First().Allowance12 + data.First().Allowance13;
                    NetTransmissionAllowance = NetTransmissionAllowance / 100;
                    double TransmissionDistributionAllowancelOffSet = data.First().Allowance7 + data.First().Allowance9 + data.First().Allowance10 + data.First().Allowance11 + data.First().Allowance12 + data.First().Allowance13;
                    TransmissionDistributionAllowancelOffSet = TransmissionDistributionAllowancelOffSet / 100;


                    // Rescales approved emissions by (1 - T&D)/(1 - gross factor); a gross factor
                    // of 100 percent divides by zero and gives Infinity or NaN.
                    SumOfLessApproveEmission = (SumOfLessApproveEmission  * (1 - TransmissionDistributionAllowance) / (1 - TransmissionAllowanceForGrossEmissionsFactor));
                    // Multiplying back by (1 - gross factor) leaves approved × (1 - T&D)
                    // subtracted. Example: gross 10, sequestered 2, T&D 0.06, approved 1, gross
                    // factor 0.04, industrial 3 at 0.08, offset 0: 7.52 - 0.94 + 2.76 = 9.34
                    // tonnes.
                    var TransmissionAndDistribution = (SumOfGrossEmission - SumOfLessNetEmission) * (1 - TransmissionDistributionAllowance) - (SumOfLessApproveEmission * (1 - TransmissionAllowanceForGrossEmissionsFactor)) + (SumOfNetEmission * ((1 - NetTransmissionAllowance))) + (SumOfLessOffSetEmission * ((1 - TransmissionDistributionAllowancelOffSet)));
                    SumOfTotalNetEmissionEquivalent += TransmissionAndDistribution;
                    // DA176 amounts are summed over every row of the group, not just the first.
                    TotalDA176Amount += data.Sum(x => x.DA176Amount);
                    string IPCCCode = data.Key;

                    // For offset groups, as judged by the first row's flags, only the first part
                    // of the split key is shown.
                    if (data.First().IsDA180_01B_1 ||  data.First().IsDA180_01B_2)
                    {
                        IPCCCode = SplitIPCCCodeAndSourceCategoryActivity(data.Key).Item1;
                    }

                    if (IsFormA)
                    {
                        econTable1.Rows.Add(IPCCCode, SumOfGrossEmission, SumOfLessOffSetEmission, SumOfNetEmission);
                    }
                    else
                    {
                        econTable2.Rows.Add(IPCCCode, ChangeBoolToFormMarking(data.First().IsDA180_01A_1), ChangeBoolToFormMarking(data.First().IsDA180_01A_2), ChangeBoolToFormMarking(data.First().IsDA180_01B_1), ChangeBoolToFormMarking(data.First().IsDA180_01B_2), ChangeBoolToFormMarking(data.First().IsDA180_01C));
                    }

                    // Table_B_3 gets one row per group on both forms, and it holds the rescaled
                    // approved value from above.
                    econTable3.Rows.Add(IPCCCode, SumOfGrossEmission, SumOfLessNetEmission, TransmissionDistributionAllowance, SumOfLessApproveEmission,  TransmissionAllowanceForGrossEmissionsFactor, SumOfNetEmission, NetTransmissionAllowance, SumOfLessOffSetEmission, TransmissionDistributionAllowancelOffSet, TransmissionAndDistribution);
                }

                // Example: 9.34 tonnes at a rate of 190 gives a gross levy of 1774.6.
                double GrossLevy = SumOfTotalNetEmissionEquivalent * CO2RatePerTonne;
                // Premium, overpaid and underpaid come from the first row of the unfiltered list,
                // not from the filtered groups.
                double RenewableEnergyPremium = carbonCalculations.First().RenewableEnergyPremium;
                // TotalLevy appears only in Table_C_2; the C_3 fields below start from GrossLevy
                // instead.
                double TotalLevy = GrossLevy - RenewableEnergyPremium - TotalDA176Amount;
                double OverPaid = carbonCalculations.First().OverPaid;
                double UnderPaid = carbonCalculations.First().UnderPaid;
                econTable5.Rows.Add(GrossLevy, RenewableEnergyPremium, TotalDA176Amount, TotalLevy);
                fieldData.Add(new Tuple<string, string>(groupName ?? "", ChangeBoolToFormMarking(true)));
                // These numbers use the current culture's ToString, so the decimal separator can
                // vary, unlike the invariant date below.
                fieldData.Add(new Tuple<string, string>("B_3_Total", SumOfTotalNetEmissionEquivalent.ToString()));
                fieldData.Add(new Tuple<string, string>("C_1_Total Net Emission Equivalent", SumOfTotalNetEmissionEquivalent.ToString()));
                fieldData.Add(new Tuple<string, string>("C_1_Multiply Rate", CO2RatePerTonne.ToString()));
                fieldData.Add(new Tuple<string, string>("C_1_Gross Levy", GrossLevy.ToString() ));
                fieldData.Add(new Tuple<string, string>("C_3_Net Levy", GrossLevy.ToString() ));
                fieldData.Add(new Tuple<string, string>("C_3_Less Overpaid", OverPaid.ToString() ));
                fieldData.Add(new Tuple<string, string>("C_3_Plus Underpaid", UnderPaid.ToString() ));
                // Example: 1774.6 - 100 overpaid + 0 underpaid gives 1674.6.
                fieldData.Add(new Tuple<string, string>("C_3_Total Amount", (GrossLevy - OverPaid + UnderPaid).ToString() ));
                DateTime now = DateTime.Now;
                // Dropping the time part keeps only the calendar date for the declaration.
                now = now.Date;
                // The date's eight digits, day, month and year, go one per column whatever the
                // current culture, e.g. 25 March 2024 yields 2,5,0,3,2,0,2,4.
                var dateSlpit = now.ToString("ddMMyyyy", System.Globalization.CultureInfo.InvariantCulture).AsSpan();
                // Each column receives a single character of the date string.
                econTable6.Rows.Add(dateSlpit[0], dateSlpit[1], dateSlpit[2], dateSlpit[3], dateSlpit[4], dateSlpit[5], dateSlpit[6], dateSlpit[7]);
                // Each table is paired with the name that PolulateSpecificPdf receives with it.
                tables.Add(new Tuple<string, DataTable>("Table_B_1", econTable1));
                tables.Add(new Tuple<string, DataTable>("Table_B_2", econTable2));
                tables.Add(new Tuple<string, DataTable>("Table_B_3", econTable3));
                tables.Add(new Tuple<string, DataTable>("Table_C_2", econTable5));
                tables.Add(new Tuple<string, DataTable>("Table_DeclarationDate", econTable6));
                // The fixed identifier picks which PDF template gets filled.
                return PolulateSpecificPdf("3c3b6015-1b19-4e54-acd8-560e82e4ac27", fieldData, tables);
            }
            catch (Exception ex)
            {
                // A bare throw rethrows with the original stack trace kept.
                throw;
            }
        }
        #endregion
        #region CreateDA180_01A1
        /// <summary>
        /// Adds rows only for groups whose first row is flagged 01A_1; groups with other flags
        /// produce nothing.
        /// </summary>
        private byte[] GetDA180_01A1(List<CarbonCalculation> carbonCalculations, List<Tuple<string, string>> fieldData, CalculationLabel calculationLabel)
        {

            try
            {
                List<Tuple<string, DataTable>> tables = new List<Tuple<string, DataTable>>();
                DataTable econTable1 = CreateDataTableWithColumns(10);
                // The key is a tuple, so one IPCC code used with two fuels gives two separate
                // rows.
                var combinedGroup = carbonCalculations.GroupBy(x => (x.FuelType, x.IPCCCode));
                foreach (var data in combinedGroup)
                {
                    if (data.First().IsDA180_01A_1)
                    {
                        // Each factor comes from the first row in the group where that factor is
                        // zero or greater.
                        double EmissionFactorByCO2 = data.FirstOrDefault(x => x.CO2EmissionFactor >= 0).CO2EmissionFactor;
                        double EmissionFactorByCH4 = data.FirstOrDefault(x => x.CH4EmissionFactor >= 0).CH4EmissionFactor;
                        double EmissionFactorByN2O = data.FirstOrDefault(x => x.N2OEmissionFactor >= 0).N2OEmissionFactor;
                        // Only carbon dioxide rows flagged 01A_1 or 01A_2 add to the activity in
                        // tonnes.
                        double ActivitySum = data.Where(x => (x.IsDA180_01A_1 || x.IsDA180_01A_2) && x.Gas == GasType.CARBON_DI_OXIDE).Sum(x => x.ActivityInTonnes);
                        // CH4 is weighted by 23 and N2O by 296, then multiplied by the first row's
                        // NCV and divided by 1000. Example: (74.1 + 0.003×23 + 0.0006×296) × 43 /
                        // 1000 ≈ 3.1969.
                        double CarbonEmissionEquivalentInt = (EmissionFactorByCO2 + EmissionFactorByCH4 * 23 + EmissionFactorByN2O * 296 )* data.First().NCV / 1000;
                        // Example: 10 tonnes × 3.1969 ≈ 31.969.
                        double CarbonEmissionEquivalentCO = ActivitySum * CarbonEmissionEquivalentInt;
                        string carbonEmissionEquivalentCOText = CarbonEmissionEquivalentCO.ToString();
                        // The literal 1000 fills the divisor column, and the last column is given
                        // as text.
                        econTable1.Rows.Add(data.Key.IPCCCode, data.Key.FuelType, EmissionFactorByCO2, EmissionFactorByCH4, EmissionFactorByN2O, data.First().NCV, 1000, CarbonEmissionEquivalentInt, ActivitySum, carbonEmissionEquivalentCOText);
                    }
                }
                // The table goes in under the name "New Table".
                tables.Add(new Tuple<string, DataTable>("New Table", econTable1));
                return PolulateSpecificPdf("80c9f719-617d-4f2a-be72-300fd7aaa394", fieldData, tables);
            }
            catch (Exception ex)
            {
                // A bare throw rethrows with the original stack trace kept.
                throw;
            }
        }
        #endregion
    }
}
