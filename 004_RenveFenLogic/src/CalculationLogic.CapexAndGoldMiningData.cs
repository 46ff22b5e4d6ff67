using System.Linq;
using RenveFen.Framework;
using RenveFen.Framework.Model.Entities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq.Expressions;
using RenveFen.Data;
using System.Runtime.CompilerServices;
using Company = RenveFen.Framework.Model.Entities.Company;
using CompanyIncomeCategory = RenveFen.Framework.Model.Entities.CompanyIncomeCategory;

namespace RenveFen.Logic
{
    /// <summary>
    /// Contains all Calculation logic
    /// </summary>
    public static partial class CalculationLogic
    {
        /// <summary>
        /// Gets the value at the intersection of the financial data column of the income category specified by `sourceIncomeCategoryId`
        /// and the rows belonging to the group id specified by `groupCode`. If `displayText` is given and is not empty or white space,
        /// the row is matched on column 3 with this value. Otherwise, the first row with group id specified by `groupCode` is matched.
        /// </summary>
        /// <param name="ctcData">Dictionary of tax year import id as key on values as list of data rows</param>
        /// <param name="groupCode">Financial data group code of the rows</param>
        /// <param name="displayText">Text of the row to match, or empty to take the first row</param>
        /// <param name="sourceIncomeCategoryId">Income category id of the column</param>
        /// <returns>The amount, or null when the cell is empty</returns>
        /// <exception cref="Exception">Thrown when the cell holds a value that is not an amount</exception>
        internal static decimal? GetFinancialDataValue(
            SortedDictionary<
            string, // tax year import id
            List<DataRow> // data rows
            >
            ctcData,
            string groupCode,
            string displayText,
            int sourceIncomeCategoryId
            )
        {
            // Skip(3) passes over the first three columns, so only columns after them are
            // searched. A matching column's name starts with the income category id followed by
            // "_" (or is the id alone). Single throws when no column, or more than one, has that
            // id. For example, with sourceIncomeCategoryId 12, "12_..." matches but "120_..." does
            // not. The columns come from the first row of the first entry, so every list must
            // share that table schema, and an empty dictionary or empty first list throws.
            var majorCol = ctcData.First().Value.First().Table.Columns.Cast<DataColumn>().Skip(3).Single(c =>
                int.TryParse(c.ColumnName.Split('_').First(), out int incomeCategoryId) &&
                incomeCategoryId == sourceIncomeCategoryId
                );
            // The group is found by the FIN_DATA_GROUP_CODE of the first row in each list. Exactly
            // one list must have that code: Single throws on none or on several, and an empty list
            // throws when First reads it.
            var rows = ctcData.Single(row => (row.Value.First()["FIN_DATA_GROUP_CODE"] as string) == groupCode).Value;
            // Column index 2 is the third column, the row text. Single throws when no row, or more
            // than one row, has exactly that text. When the text is blank, rows[0] is used, and an
            // empty list throws.
            var row = string.IsNullOrWhiteSpace(displayText) ? rows[0] : rows.Single(r => (r[2] as string) == displayText);
            // Only DBNull and decimal are accepted below. A cell of any other type, such as double
            // or int, throws even if it holds a number.
            var value = row[majorCol];
            return value switch
            {
                DBNull => null,
                decimal amount => amount,
                _ => throw new Exception("Don't know?")
            };
        }

        /// <summary>
        /// Per-calculation inputs for the capex deduction. The int-keyed dictionaries hold one
        /// value per income category id. Each FC-prefixed member is the foreign currency
        /// counterpart of the member with the same name.
        /// </summary>
        internal class CapexCalcData
        {
            public Company Company { get; set; }
            public int CalculationID { get; set; }
            public List<CompanyIncomeCategory> IncomeCategories { get; set; }
            public Dictionary<int, decimal> MiningIncome { get; set; }
            public Dictionary<int, decimal> FCMiningIncome { get; set; }
            public Dictionary<int, decimal> AvailableCapex { get; set; }
            public Dictionary<int, decimal> FCAvailableCapex { get; set; }

            /// <summary>
            /// Every collection and the company start non-null, so callers can index and add
            /// without checks.
            /// </summary>
            public CapexCalcData()
            {
                Company = new Company();
                IncomeCategories = new List<CompanyIncomeCategory>();
                MiningIncome = new Dictionary<int, decimal>();
                FCMiningIncome = new Dictionary<int, decimal>();
                AvailableCapex = new Dictionary<int, decimal>();
                FCAvailableCapex = new Dictionary<int, decimal>();
            }
        }


        /// <summary>
        /// Capex results for the section 367E and 367F groups and items, capex utilised and closing
        /// capex, plus a workbook breakdown. The string keys are shared across the dictionaries,
        /// and each FC-prefixed dictionary mirrors its base.
        /// </summary>
        internal class CapexData
        {
            public Dictionary<string, decimal> Section367EGroupValue { get; set; }
            public Dictionary<string, decimal> FCSection367EGroupValue { get; set; }
            public Dictionary<string, decimal> Section367EItemValue { get; set; }
            public Dictionary<string, decimal> FCSection367EItemValue { get; set; }

            public Dictionary<string, decimal> Section367FGroupValue { get; set; }
            public Dictionary<string, decimal> FCSection367FGroupValue { get; set; }
            public Dictionary<string, decimal> Section367FItemValue { get; set; }
            public Dictionary<string, decimal> FCSection367FItemValue { get; set; }

            public Dictionary<string, decimal> CapexUtilised { get; set; }
            public Dictionary<string, decimal> FCCapexUtilised { get; set; }


            public Dictionary<string, decimal> ClosingCapex { get; set; }
            public Dictionary<string, decimal> FCClosingCapex { get; set; }
            /// <summary>
            /// The constructor leaves this null, and AddData does not merge it.
            /// </summary>
            public DevExpress.Spreadsheet.Workbook CalculationBreakdown { get; set; }

            /// <summary>
            /// All dictionaries start empty and non-null, so AddData can read another instance
            /// without null checks. CalculationBreakdown is not set here.
            /// </summary>
            public CapexData()
            {
                Section367EGroupValue = new Dictionary<string, decimal>();
                FCSection367EGroupValue = new Dictionary<string, decimal>();
                Section367EItemValue = new Dictionary<string, decimal>();
                FCSection367EItemValue = new Dictionary<string, decimal>();

                Section367FGroupValue = new Dictionary<string, decimal>();
                FCSection367FGroupValue = new Dictionary<string, decimal>();
                Section367FItemValue = new Dictionary<string, decimal>();
                FCSection367FItemValue = new Dictionary<string, decimal>();

                CapexUtilised = new Dictionary<string, decimal>();
                FCCapexUtilised = new Dictionary<string, decimal>();


                ClosingCapex = new Dictionary<string, decimal>();
                FCClosingCapex = new Dictionary<string, decimal>();
            }

            /// <summary>
            /// Merges newData into this instance, dictionary by dictionary. A key that is already
            /// present keeps its current value and the incoming one is dropped, so the first value
            /// added for a key wins and amounts are never summed. For example, if ClosingCapex
            /// holds "A"=100 and newData holds "A"=40 and "B"=5, the result is "A"=100 and "B"=5. A
            /// null newData, or a null dictionary inside it, throws.
            /// </summary>
            public void AddData(CapexData newData)
            {
                // The same add-if-absent rule is used for every dictionary below. Any new
                // dictionary property must also get a loop here, or its values will not be merged.
                foreach (var data in newData.Section367EGroupValue)
                {
                    if (!Section367EGroupValue.ContainsKey(data.Key))
                        Section367EGroupValue[data.Key] = data.Value;
                }
                foreach (var data in newData.FCSection367EGroupValue)
                {
                    if (!FCSection367EGroupValue.ContainsKey(data.Key))
                        FCSection367EGroupValue[data.Key] = data.Value;
                }
                foreach (var data in newData.Section367EItemValue)
                {
                    if (!Section367EItemValue.ContainsKey(data.Key))
                        Section367EItemValue[data.Key] = data.Value;
                }
                foreach (var data in newData.FCSection367EItemValue)
                {
                    if (!FCSection367EItemValue.ContainsKey(data.Key))
                        FCSection367EItemValue[data.Key] = data.Value;
                }

                foreach (var data in newData.Section367FGroupValue)
                {
                    if (!Section367FGroupValue.ContainsKey(data.Key))
                        Section367FGroupValue[data.Key] = data.Value;
                }
                foreach (var data in newData.FCSection367FGroupValue)
                {
                    if (!FCSection367FGroupValue.ContainsKey(data.Key))
                        FCSection367FGroupValue[data.Key] = data.Value;
                }
                foreach (var data in newData.Section367FItemValue)
                {
                    if (!Section367FItemValue.ContainsKey(data.Key))
                        Section367FItemValue[data.Key] = data.Value;
                }
                foreach (var data in newData.FCSection367FItemValue)
                {
                    if (!FCSection367FItemValue.ContainsKey(data.Key))
                        FCSection367FItemValue[data.Key] = data.Value;
                }


                foreach (var data in newData.CapexUtilised)
                {
                    if (!CapexUtilised.ContainsKey(data.Key))
                        CapexUtilised[data.Key] = data.Value;
                }
                foreach (var data in newData.FCCapexUtilised)
                {
                    if (!FCCapexUtilised.ContainsKey(data.Key))
                        FCCapexUtilised[data.Key] = data.Value;
                }


                foreach (var data in newData.ClosingCapex)
                {
                    if (!ClosingCapex.ContainsKey(data.Key))
                        ClosingCapex[data.Key] = data.Value;
                }
                foreach (var data in newData.FCClosingCapex)
                {
                    if (!FCClosingCapex.ContainsKey(data.Key))
                        FCClosingCapex[data.Key] = data.Value;
                }
            }
        }

        /// <summary>
        /// Holds all intermediary calculation data for capex calc
        /// </summary>
        private class InternalCapexData
        {
            //Fist deductable calculation
            ///MINING INCOME ADJUSTED BEFORE CAPEX INTEREST AND PPESA
            public Dictionary<string, decimal> miningIncomeBeforeCapexPerTB = new Dictionary<string, decimal>();
            ///MINING INCOME ADJUSTED BEFORE CAPEX INTEREST AND PPESA
            public Dictionary<string, decimal> fcMiningIncomeBeforeCapexPerTB = new Dictionary<string, decimal>();

            /// <summary>
            /// Values per income category id. The TB-keyed dictionaries beside them hold the same
            /// quantities per tax booklet key.
            /// </summary>
            public Dictionary<int, decimal> miningIncomeBeforeCapexPerMine = new Dictionary<int, decimal>();
            public Dictionary<int, decimal> fcMiningIncomeBeforeCapexPerMine = new Dictionary<int, decimal>();


            /// <summary>
            /// These "positive" dictionaries hold the values at the TB or mine level that enter the
            /// first deduction.
            /// </summary>
            public Dictionary<string, decimal> positiveMiningIncomeBeforeCapexPerTB = new Dictionary<string, decimal>();
            public Dictionary<string, decimal> fcPositiveMiningIncomeBeforeCapexPerTB = new Dictionary<string, decimal>();

            /// <summary>
            /// The 7F suffix marks the values used in the second calculation pool, described from
            /// miningIncomePerMine7F onward.
            /// </summary>
            public Dictionary<int, decimal> positiveMiningIncomeBeforeCapexPerMine7F = new Dictionary<int, decimal>();
            public Dictionary<int, decimal> fcPositiveMiningIncomeBeforeCapexPerMine7F = new Dictionary<int, decimal>();


            /// <summary>
            /// Mines are split into those with mining losses and those with taxable income. The
            /// totals below are the sums of each group.
            /// </summary>
            public Dictionary<int, decimal> minesWithMiningLosses = new Dictionary<int, decimal>();
            public Dictionary<int, decimal> fcMinesWithMiningLosses = new Dictionary<int, decimal>();

            /// <summary>
            /// Sum of mining losses
            /// </summary>
            public decimal totalMiningLosses;

            /// <summary>
            /// Sum of FC mining losses
            /// </summary>
            public decimal fcTotalMiningLosses;

            public Dictionary<int, decimal> minesWithTaxableIncome = new Dictionary<int, decimal>();
            public Dictionary<int, decimal> fcMinesWithTaxableIncome = new Dictionary<int, decimal>();

            /// <summary>
            /// This total pairs with minesWithTaxableIncome in the same way that totalMiningLosses
            /// pairs with minesWithMiningLosses.
            /// </summary>
            public decimal totalTaxableMiningIncome;
            public decimal fcTotalTaxableMiningIncome;

            /// <summary>
            /// Net of the taxable income and the losses across mines, held per mine and per tax
            /// booklet.
            /// </summary>
            public Dictionary<int, decimal> netMiningIncomeOfMines = new Dictionary<int, decimal>();
            public Dictionary<int, decimal> fcNetMiningIncomeOfMines = new Dictionary<int, decimal>();

            public Dictionary<string, decimal> netMiningIncomeOfMinesPerTB = new Dictionary<string, decimal>();
            public Dictionary<string, decimal> fcNetMiningIncomeOfMinesPerTB = new Dictionary<string, decimal>();


            /// <summary>
            /// Steps of the first allocation, in order: capex available, claimed, remaining after
            /// the first claim, then an additional claim and the part used by other TBs.
            /// </summary>
            public Dictionary<string, decimal> availableCapexPerTB = new Dictionary<string, decimal>();
            public Dictionary<string, decimal> fcAvailableCapexPerTB = new Dictionary<string, decimal>();

            public Dictionary<string, decimal> capexClaimedPerTB = new Dictionary<string, decimal>();
            public Dictionary<string, decimal> fcCapexClaimedPerTB = new Dictionary<string, decimal>();

            public Dictionary<int, decimal> capexClaimedPerMine = new Dictionary<int, decimal>();
            public Dictionary<int, decimal> fcCapexClaimedPerMine = new Dictionary<int, decimal>();

            public Dictionary<string, decimal> firstRemainingCapexPerTB = new Dictionary<string, decimal>();
            public Dictionary<string, decimal> fcFirstRemainingCapexPerTB = new Dictionary<string, decimal>();

            public Dictionary<int, decimal> firstRemainingCapexPerMine = new Dictionary<int, decimal>();
            public Dictionary<int, decimal> fcFirstRemainingCapexPerMine = new Dictionary<int, decimal>();

            public Dictionary<string, decimal> firstRemainingMiningIncomePerTB = new Dictionary<string, decimal>();
            public Dictionary<string, decimal> fcFirstRemainingMiningIncomePerTB = new Dictionary<string, decimal>();

            public Dictionary<int, decimal> firstRemainingMiningIncomePerMine = new Dictionary<int, decimal>();
            public Dictionary<int, decimal> fcFirstRemainingMiningIncomePerMine = new Dictionary<int, decimal>();

            public Dictionary<int, decimal> capexClaimablePerMine = new Dictionary<int, decimal>();
            public Dictionary<int, decimal> fcCapexClaimablePerMine = new Dictionary<int, decimal>();

            public Dictionary<string, decimal> additionalCapexClaimablePerTB = new Dictionary<string, decimal>();
            public Dictionary<string, decimal> fcAdditionalCapexClaimablePerTB = new Dictionary<string, decimal>();

            public Dictionary<string, decimal> allocationOfAdditionalCapexUtilisedByOtherTB = new Dictionary<string, decimal>();
            public Dictionary<string, decimal> fcAllocationOfAdditionalCapexUtilisedByOtherTB = new Dictionary<string, decimal>();


            /// <summary>
            /// State after the second allocation. The totals below sum these per-TB values, and
            /// they are the base for allocationOfCapexPerTB.
            /// </summary>
            public Dictionary<string, decimal> secondRemainingCapexPerTB = new Dictionary<string, decimal>();
            public Dictionary<string, decimal> fcSecondRemainingCapexPerTB = new Dictionary<string, decimal>();

            public Dictionary<string, decimal> secondRemainingMiningIncomePerTB = new Dictionary<string, decimal>();
            public Dictionary<string, decimal> fcSecondRemainingMiningIncomePerTB = new Dictionary<string, decimal>();


            public Dictionary<string, decimal> deductionOfCapexPerTB = new Dictionary<string, decimal>();
            public Dictionary<string, decimal> fcDeductionOfCapexPerTB = new Dictionary<string, decimal>();

            public decimal totalSecondRemainingCapex;
            public decimal fcTotalSecondRemainingCapex;

            public decimal totalSecondRemainingMiningIncome;
            public decimal fcTotalSecondRemainingMiningIncome;


            /// <summary>
            /// Final step of the first pool: allocation, the remainder, and the claimable capex per
            /// TB.
            /// </summary>
            public Dictionary<string, decimal> allocationOfCapexPerTB = new Dictionary<string, decimal>();
            public Dictionary<string, decimal> fcAllocationOfCapexPerTB = new Dictionary<string, decimal>();

            public Dictionary<string, decimal> capexReminingPerTB = new Dictionary<string, decimal>();
            public Dictionary<string, decimal> fcCapexReminingPerTB = new Dictionary<string, decimal>();

            public Dictionary<string, decimal> finalCapexClaimablePerTB = new Dictionary<string, decimal>();
            public Dictionary<string, decimal> fcFinalCapexClaimablePerTB = new Dictionary<string, decimal>();

            /// <summary>
            /// Per-year totals, the deductible capex, and the 367E total produced by the first
            /// pool.
            /// </summary>
            public decimal remainingCapexPerTaxYear;
            public decimal fcRemainingCapexPerTaxYear;

            public decimal remainingMiningIncomePerTaxYear;
            public decimal fcRemainingMiningIncomePerTaxYear;

            public decimal deductibleCapex;
            public decimal fcDeductibleCapex;

            public decimal total367E;
            public decimal fcTotal367E;

            /// <summary>
            /// Second calculation pool income
            /// </summary>
            public Dictionary<int, decimal> miningIncomePerMine7F = new Dictionary<int, decimal>();
            /// <summary>
            /// Second calculation pool income
            /// </summary>
            public Dictionary<int, decimal> fcMiningIncomePerMine7F = new Dictionary<int, decimal>();
            /// <summary>
            /// Second calculation pool Capex
            /// </summary>
            public Dictionary<int, decimal> availableCapexPerMine7F = new Dictionary<int, decimal>();
            /// <summary>
            /// Second calculation pool Capex
            /// </summary>
            public Dictionary<int, decimal> fcAvailableCapexPerMine7F = new Dictionary<int, decimal>();
            /// <summary>
            /// Income per mine - 60% allocated per tb
            /// </summary>
            public Dictionary<string, decimal> miningIncomePerMineAllocatedPerTB7F = new Dictionary<string, decimal>();
            /// <summary>
            /// Income per mine - 60% allocated per tb
            /// </summary>
            public Dictionary<string, decimal> fcMiningIncomePerMineAllocatedPerTB7F = new Dictionary<string, decimal>();
            /// <summary>
            /// Capex 20% claimable per mine
            /// </summary>
            public Dictionary<int, decimal> capexClaimablePerMine7F = new Dictionary<int, decimal>();
            /// <summary>
            /// Capex 20% claimable per mine
            /// </summary>
            public Dictionary<int, decimal> fcCapexClaimablePerMine7F = new Dictionary<int, decimal>();
            /// <summary>
            /// Capex remaining per TB
            /// </summary>
            public Dictionary<string, decimal> availableCapexPerTB7F = new Dictionary<string, decimal>();
            /// <summary>
            /// Capex remaining per TB
            /// </summary>
            public Dictionary<string, decimal> fcAvailableCapexPerTB7F = new Dictionary<string, decimal>();
            /// <summary>
            /// capex claimed per TB
            /// </summary>
            public Dictionary<string, decimal> capexClaimedPerTB7F = new Dictionary<string, decimal>();
            /// <summary>
            /// capex claimed per TB
            /// </summary>
            public Dictionary<string, decimal> fcCapexClaimedPerTB7F = new Dictionary<string, decimal>();
            /// <summary>
            /// capex claimed per mine
            /// </summary>
            public Dictionary<int, decimal> capexClaimedPerMine7F = new Dictionary<int, decimal>();
            /// <summary>
            /// capex claimed per mine
            /// </summary>
            public Dictionary<int, decimal> fcCapexClaimedPerMine7F = new Dictionary<int, decimal>();
            /// <summary>
            /// Total of the firsts claimable capex allocations
            /// </summary>
            public Dictionary<string, decimal> firstCapexClaimableAllocatedPerTB7F = new Dictionary<string, decimal>();
            /// <summary>
            /// Total of the firsts claimable capex allocations
            /// </summary>
            public Dictionary<string, decimal> fcFirstCapexClaimableAllocatedPerTB7F = new Dictionary<string, decimal>();
            /// <summary>
            /// Difference between the 20% available capex and the 20% claimed
            /// </summary>
            public Dictionary<int, decimal> capexRemainingAfterClaimablePerMine7F = new Dictionary<int, decimal>();
            /// <summary>
            /// Difference between the 20% available capex and the 20% claimed
            /// </summary>
            public Dictionary<int, decimal> fcCapexRemainingAfterClaimablePerMine7F = new Dictionary<int, decimal>();

            /// <summary>
            ///  80% POOL per mine difference of the Income per mine and income per mine claimed for the 20% (3b)
            /// </summary>
            public Dictionary<int, decimal> miningIncomeRemainingPerMineAfterFirstAllocation7F = new Dictionary<int, decimal>();
            /// <summary>
            ///  80% POOL per mine difference of the Income per mine and income per mine claimed for the 20% (3b)
            /// </summary>
            public Dictionary<int, decimal> fcMiningIncomeRemainingPerMineAfterFirstAllocation7F = new Dictionary<int, decimal>();


            /// <summary>
            /// Income remaining per TB
            /// </summary>
            public Dictionary<string, decimal> miningIncomeRemainingPerTBAfterFirstAllocation7F = new Dictionary<string, decimal>();
            /// <summary>
            /// Income remaining per TB including FC
            /// </summary>
            public Dictionary<string, decimal> fcMiningIncomeRemainingPerTBAfterFirstAllocation7F = new Dictionary<string, decimal>();

            /// <summary>
            /// Second allocation to be claimed per TB
            /// </summary>
            public Dictionary<string, decimal> secondCapexClaimableAllocatedPerTB7F = new Dictionary<string, decimal>();
            /// <summary>
            /// Second allocation to be claimed per TB
            /// </summary>
            public Dictionary<string, decimal> fcSecondCapexClaimableAllocatedPerTB7F = new Dictionary<string, decimal>();

            /// <summary>
            /// Second allocation to be claimed per mine
            /// </summary>
            public Dictionary<int, decimal> perMineSecondCapexClaimableAllocatedPerTB7F = new Dictionary<int, decimal>();
            /// <summary>
            /// Second allocation to be claimed per mine
            /// </summary>
            public Dictionary<int, decimal> fcPerMineSecondCapexClaimableAllocatedPerTB7F = new Dictionary<int, decimal>();
            /// <summary>
            /// Amount of capex utilised by other TBS
            /// </summary>
            public Dictionary<string, decimal> allocationOfAdditionalCapexUtilisedByOtherTB7F = new Dictionary<string, decimal>();
            /// <summary>
            /// Amount of capex utilised by other TBS
            /// </summary>
            public Dictionary<string, decimal> fcAllocationOfAdditionalCapexUtilisedByOtherTB7F = new Dictionary<string, decimal>();
            /// <summary>
            /// Income remaining per tax calc
            /// </summary>
            public Dictionary<int, decimal> miningIncomeRemainingPerMine7F = new Dictionary<int, decimal>();
            /// <summary>
            /// Income remaining per tax calc
            /// </summary>
            public Dictionary<int, decimal> fcMiningIncomeRemainingPerMine7F = new Dictionary<int, decimal>();
            /// <summary>
            /// Income claimed per TB second calc
            /// </summary>
            public Dictionary<string, decimal> miningIncomeAllocatedPerTB7F = new Dictionary<string, decimal>();
            /// <summary>
            /// Income claimed per TB second calc
            /// </summary>
            public Dictionary<string, decimal> fcMiningIncomeAllocatedPerTB7F = new Dictionary<string, decimal>();
            /// <summary>
            /// Income claimed per mine second calc
            /// </summary>
            public Dictionary<int, decimal> perMineMiningIncomeAllocatedPerTB7F = new Dictionary<int, decimal>();
            /// <summary>
            /// Income claimed per mine second calc
            /// </summary>
            public Dictionary<int, decimal> fcPerMineMiningIncomeAllocatedPerTB7F = new Dictionary<int, decimal>();
            /// <summary>
            /// Mining losses per company per year per tax booklet recognized
            /// </summary>
            public Dictionary<int, decimal> perMineMiningLossRecognised7F = new Dictionary<int, decimal>();
            /// <summary>
            /// Mining losses per company per year per tax booklet recognized
            /// </summary>
            public Dictionary<int, decimal> fcPerMineMiningLossRecognised7F = new Dictionary<int, decimal>();
            /// <summary>
            ///Income remaining per quarter
            /// </summary>
            public Dictionary<int, decimal> quarterMiningIncomeRemainingPerMine7F = new Dictionary<int, decimal>();
            /// <summary>
            ///Income remaining per quarter also shown in FC
            /// </summary>
            public Dictionary<int, decimal> fcQuarterMiningIncomeRemainingPerMine7F = new Dictionary<int, decimal>();
            /// <summary>
            /// Capex remaining per mine
            /// </summary>
            public Dictionary<int, decimal> capexRemainingPerMine7F = new Dictionary<int, decimal>();
            /// <summary>
            /// Capex remaining per mine
            /// </summary>
            public Dictionary<int, decimal> fcCapexRemainingPerMine7F = new Dictionary<int, decimal>();
            /// <summary>
            /// New mine 80% claimable capex
            /// </summary>
            public Dictionary<int, decimal> capexRemainingPerMineNewMines7F = new Dictionary<int, decimal>();
            /// <summary>
            /// New mine 80% claimable capex
            /// </summary>
            public Dictionary<int, decimal> fcCapexRemainingPerMineNewMines7F = new Dictionary<int, decimal>();
            /// <summary>
            /// Capex remaining per TB
            /// </summary>
            public Dictionary<string, decimal> capexRemainingPerTB7F = new Dictionary<string, decimal>();
            /// <summary>
            /// Capex remaining per TB
            /// </summary>
            public Dictionary<string, decimal> fcCapexRemainingPerTB7F = new Dictionary<string, decimal>();
            /// <summary>
            /// Claimed 80% capex per new mine
            /// </summary>
            public Dictionary<int, decimal> additionalCapexClaimablePerMineNewMines7F = new Dictionary<int, decimal>();
            /// <summary>
            /// Claimed 80% capex per new mine
            /// </summary>
            public Dictionary<int, decimal> fcAdditionalCapexClaimablePerMineNewMines7F = new Dictionary<int, decimal>();
            /// <summary>
            /// Claimed 80% capex per TB, used in income calc to reduce income
            /// </summary>
            public Dictionary<string, decimal> additionalCapexClaimablePerTBNewMines7F = new Dictionary<string, decimal>();
            /// <summary>
            /// Claimed 80% capex per TB including FC
            /// </summary>
            public Dictionary<string, decimal> fcAdditionalCapexClaimablePerTBNewMines7F = new Dictionary<string, decimal>();
            /// <summary>
            /// Claimed 80% capex per new mine, used for closing capex calc
            /// </summary>
            public Dictionary<int, decimal> allocationAdditionalCapexDeductionPerMine7F = new Dictionary<int, decimal>();
            /// <summary>
            /// Claimed 80% capex per new mine including FC, used for closing capex calc
            /// </summary>
            public Dictionary<int, decimal> fcAllocationAdditionalCapexDeductionPerMine7F = new Dictionary<int, decimal>();
            /// <summary>
            /// Claimed 80% capex per TB, used for closing capex calc
            /// </summary>
            public Dictionary<string, decimal> allocationAdditionalCapexDeductionPerTB7F = new Dictionary<string, decimal>();
            /// <summary>
            /// Claimed 80% capex per TB including FC, used for closing capex calc
            /// </summary>
            public Dictionary<string, decimal> fcAllocationAdditionalCapexDeductionPerTB7F = new Dictionary<string, decimal>();
            /// <summary>
            /// Remaining Capex per TB used for closing capex calc
            /// </summary>
            public Dictionary<string, decimal> finalRemainingCapexPerTB7F = new Dictionary<string, decimal>();
            /// <summary>
            /// Remaining Capex per TB used for closing capex calc including FC
            /// </summary>
            public Dictionary<string, decimal> fcFinalRemainingCapexPerTB7F = new Dictionary<string, decimal>();
            /// <summary>
            /// Claimed capex per TB used for closing capex calc
            /// </summary>
            public Dictionary<string, decimal> finalCapexClaimablePerMinePerTB7F = new Dictionary<string, decimal>();
            /// <summary>
            /// Claimed capex per TB used for closing capex calc including FC
            /// </summary>
            public Dictionary<string, decimal> fcFinalCapexClaimablePerMinePerTB7F = new Dictionary<string, decimal>();

            /// <summary>
            /// Total mining income remaining
            /// </summary>
            public decimal totalMiningIncomeRemainingPerMine7F;
            /// <summary>
            /// Total mining income remaining
            /// </summary>
            public decimal fcTotalMiningIncomeRemainingPerMine7F;
            /// <summary>
            /// Total quarter mining income remaining
            /// </summary>
            public decimal totalQuarterMiningIncomeRemaining7F;
            /// <summary>
            /// Total quarter mining income remaining
            /// </summary>
            public decimal fcTotalQuarterMiningIncomeRemaining7F;

            /// <summary>
            /// Totals for the new mines part of the second pool, and the resulting 367F total. Each
            /// FC field mirrors the field above it.
            /// </summary>
            public decimal totalCapexRemainingPerMineNewMines7F;
            public decimal fcTotalCapexRemainingPerMineNewMines7F;
            public decimal additionalCapexClaimableNewMines7F;
            public decimal fcAdditionalCapexClaimableNewMines7F;
            public decimal totalAdditionalCapexClaimablePerTBNewMines7F;
            public decimal fcTotalAdditionalCapexClaimablePerTBNewMines7F;
            public decimal total367F;
            public decimal fcTotal367F;
        }

        /// <summary>
        /// Holds the earlier CTL items, and a flag for whether CTL is to be calculated. Both are
        /// fixed at construction.
        /// </summary>
        public class CreateCTLCalculationResult
        {
            /// <summary>
            /// The list is stored as given, not copied, so later changes to the caller's list show
            /// here.
            /// </summary>
            public CreateCTLCalculationResult(List<CTLItem> previousCtlItems, bool calculateCtl)
            {
                PreviousCTLItems = previousCtlItems;
                CalculateCTL = calculateCtl;
            }

            public List<CTLItem> PreviousCTLItems { get;}
            public bool CalculateCTL { get; }
        }

        /// <summary>
        /// The RTL counterpart of CreateCTLCalculationResult. Its constructor argument is named
        /// calculateCtl, but it sets CalculateRTL.
        /// </summary>
        public class CreateRTLCalculationResult
        {
            /// <summary>
            /// The list is stored as given, not copied.
            /// </summary>
            public CreateRTLCalculationResult(List<RTLItem> previousRtlItems, bool calculateCtl)
            {
                PreviousRTLItems = previousRtlItems;
                CalculateRTL = calculateCtl;
            }

            public List<RTLItem> PreviousRTLItems { get; }
            public bool CalculateRTL { get; }

            /// <summary>
            /// A finished creation with no previous RTL items to carry and no RTL recalculation asked for.
            /// </summary>
            public static CreateRTLCalculationResult Success() => new CreateRTLCalculationResult(new List<RTLItem>(), false);
        }

        /// <summary>
        /// Profit, revenue and gold mining tax rate inputs, keyed by income category id.
        /// </summary>
        internal class GoldMiningCalcData
        {
            /// <summary>
            /// IncomeCategories stays null until SetIncomeCategories is called, because the
            /// constructor does not set it.
            /// </summary>
            public List<CompanyIncomeCategory> IncomeCategories { get; private set; }
            public Dictionary<int, decimal> Profit { get; set; }
            public Dictionary<int, decimal> Revenue { get; set; }

            public GoldMiningCalcData()
            {
                Profit = new Dictionary<int, decimal>();
                Revenue = new Dictionary<int, decimal>();
                GoldMiningTaxrate = new Dictionary<int, decimal>();
            }

            /// <summary>
            /// This is filled outside this class. Neither the constructor nor SetIncomeCategories
            /// adds keys here.
            /// </summary>
            public Dictionary<int, decimal> GoldMiningTaxrate { get; set; }

            /// <summary>
            /// Replaces the category list with a copy, and sets profit and revenue to zero for each
            /// category id. Existing entries for those ids are overwritten, and entries for other
            /// ids remain. Repeated ids just set zero again. A null argument throws.
            /// </summary>
            public void SetIncomeCategories(IEnumerable<CompanyIncomeCategory> incomeCategories)
            {
                IncomeCategories = new List<CompanyIncomeCategory>(incomeCategories);
                // This iterates the argument a second time, so a one-shot sequence would yield
                // nothing here and leave Profit and Revenue without the new keys.
                foreach (var incomeCategory in incomeCategories)
                {
                    Profit[incomeCategory.CompanyIncomeCategoryID] = decimal.Zero;
                    Revenue[incomeCategory.CompanyIncomeCategoryID] = decimal.Zero;
                }
            }
        }

        /// <summary>
        /// Gold mining tax results: totals, with a ratio and a tax rate per income category and per
        /// mine.
        /// </summary>
        internal class GoldMiningResultInfo
        {
            public decimal TotalProfit { get; set; }
            public decimal TotalRevenue { get; set; }
            public Dictionary<int, decimal> RatioPerIncomeCategory { get; set; }
            public Dictionary<int, decimal> TaxRatePerIncomeCategory { get; set; }
            public Dictionary<int, decimal> RatioPerMine { get; set; }
            public Dictionary<int, decimal> TaxRatePerMine { get; set; }
            public decimal TotalRatio { get; set; }
            public decimal TotalGoldMiningTaxRate { get; set; }
            public decimal GoldMiningTaxRate { get; set; }

            /// <summary>
            /// Only the dictionaries are created here. The decimal totals start at zero.
            /// </summary>
            public GoldMiningResultInfo()
            {
                RatioPerIncomeCategory = new Dictionary<int, decimal>();
                TaxRatePerIncomeCategory = new Dictionary<int, decimal>();
                RatioPerMine = new Dictionary<int, decimal>();
                TaxRatePerMine = new Dictionary<int, decimal>();
            }
        }

        internal partial class GoldMiningLossAllocationData<T>
        {
            /// <summary>
            /// Loss allocation data for any column key type. Columns has only a private setter, so
            /// it can be set only inside this class. Neither member is set to a value in this part
            /// of the class.
            /// </summary>
            public List<T> Columns { get; private set; }
            public Dictionary<T, decimal> AssessableLoss { get; set; }
        }
    }
}
