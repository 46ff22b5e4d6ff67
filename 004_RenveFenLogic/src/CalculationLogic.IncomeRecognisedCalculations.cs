using AutoMapper;
using AutoMapper.QueryableExtensions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using RenveFen.Data;
using RenveFen.Data.DTO;
using RenveFen.Framework;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations;
using RenveFen.Logic.Helpers;
using RenveFen.Tracer;
using RenveFen.Tracer.Serilog;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using CompanyIncomeCategory = RenveFen.Framework.Model.Entities.CompanyIncomeCategory;

namespace RenveFen.Logic
{
    public static partial class CalculationLogic
    {
        #region Separate distributiontype calculations

        #region Income Recognised

        private static IncomeRecognisedSplitInformation IncomeRecognisedCalculations(bool updateCtcCalculations,
            IEnumerable<CalculationGroup> calculationGroups,
            IEnumerable<CalculationItem> calculationItems,
            IEnumerable<CTCItem> ctcItems,
            IEnumerable<CompanyIncomeCategory> companyIncomeCategories)
        {
            #region Code

            var calculationGroupsList = calculationGroups.ToList();
            var ctcItemsList = ctcItems.ToList();
            var companyIncomeCategoriesList = companyIncomeCategories.ToList();

            // A missing Income Recognised group means there is nothing to split, so the caller
            // receives null instead of a result.
            var ctcRecognisedGroup = calculationGroupsList.SingleOrDefault(x => x.GroupCode == "CTC_Income_Recognised");

            if (ctcRecognisedGroup == null)
            {
                return null;
            }

            // These groups and the unassigned CTC_B total are required. Single throws if any is
            // missing or duplicated.
            var ctcBGroup = calculationGroupsList.Single(x => x.GroupCode == "CTC_B");
            var ctcVGroup = calculationGroupsList.Single(x => x.GroupCode == "CTC_V");
            var ctcMGroup = calculationGroupsList.Single(x => x.GroupCode == "CTC_M");
            var ctcAmount = ctcItemsList.Single(x => x.CalculationGroupID == ctcBGroup.CalculationGroupID &&
                                                     !x.CalculationItemID.HasValue &&
                                                     !x.CompanyIncomeCategoryID.HasValue).CalculationValue;
            var ctcKGroup = calculationGroupsList.Single(x => x.GroupCode == "CTC_K");

            var ctcRecognisedItems = ctcItemsList
                .Where(
                    x =>
                        x.CalculationGroupID == ctcRecognisedGroup.CalculationGroupID &&
                        x.CalculationItemID.HasValue &&
                        x.CompanyIncomeCategoryID.HasValue)
                .ToList();

            // Lines are matched by their display text, so renaming any of these three texts breaks
            // the Single lookups below.
            var ctcItemsThatAffectCalcs = calculationItems
                .Where(
                    x =>
                        x.DisplayText == "Profit or (loss)" ||
                        x.DisplayText == "Other comprehensive income" ||
                        x.DisplayText == "Equity").ToList();

            var ctcBSplitsAuditRelevant =
                ctcItemsList.Where(
                    x => x.CalculationGroupID == ctcBGroup.CalculationGroupID && x.CalculationItemID.HasValue).ToList();

            var ctcKItems =
                ctcItemsList.Where(
                    x => x.CalculationGroupID == ctcKGroup.CalculationGroupID).ToList();

            // The remainder is the period-level CTC_B amount. Its sign decides how the general
            // shares below are worked out.
            var remainder = ctcAmount;

            #region Nominated income categories calculations

            var ociLine =
                ctcItemsThatAffectCalcs.Single(
                    y => y.DisplayText == "Other comprehensive income");

            var equityLine =
                ctcItemsThatAffectCalcs.Single(
                    y => y.DisplayText == "Equity");

            var profitAndLossLine =
                ctcItemsThatAffectCalcs.Single(
                    y => y.DisplayText == "Profit or (loss)");

            // Any item other than the three nominated lines is rejected, so this local function
            // fails loudly instead of returning 0.
            decimal CalculateSplit(CalculationItem calcItem) => calcItem == profitAndLossLine
                ? ctcItemsList.FilterItemLevelTotal(ctcRecognisedGroup.CalculationGroupID, profitAndLossLine.CalculationItemID)
                : calcItem == ociLine
                    ? ctcItemsList.FilterItemLevelTotal(ctcRecognisedGroup.CalculationGroupID, ociLine.CalculationItemID)
                    : calcItem == equityLine
                        ? ctcItemsList.FilterItemLevelTotal(ctcRecognisedGroup.CalculationGroupID, equityLine.CalculationItemID)
                        : throw new ArgumentOutOfRangeException(nameof(calcItem), calcItem.CalculationItemID,
                            "Must be OCI, P/L or Equity.");

            var incomeRecognisedItems = new List<IncomeRecognisedItem>();

            // Groups with no category are skipped. Only category-level CTC_B splits that have a
            // calculation item drive the nominated split.
            foreach (var ctcBItemsForIncomeCategory in ctcBSplitsAuditRelevant
                .GroupBy(x => x.CompanyIncomeCategoryID).Where(x => x.Key.HasValue))
            {
                var incomeCategory =
                    companyIncomeCategoriesList.Single(x => x.CompanyIncomeCategoryID == ctcBItemsForIncomeCategory.Key);

                var ctcBSplitLineItemsForIncomeCategory =
                    ctcBItemsForIncomeCategory.Where(x => x.CalculationItemID.HasValue).ToList();

                // Convert percentage to fraction.
                var percentage = ctcKItems.Single(
                    x => x.CompanyIncomeCategoryID == ctcBItemsForIncomeCategory.Key).CalculationValue/100m;

                var ctcLine =
                    ctcItemsList.Single(
                        x => x.CalculationGroupID == ctcBGroup.CalculationGroupID &&
                             x.CalculationItemID == null &&
                             x.CompanyIncomeCategoryID == ctcBItemsForIncomeCategory.Key);

                // Only CTC_B split rows tagged with a destination of OCI or P/L count here. Rows
                // with any other destination fall into equity through the subtraction below.
                var tempOciCalc =
                    ctcBSplitLineItemsForIncomeCategory.Where(x => x.Destination == IncomeStatementDestination.OtherComprehensiveIncome)
                        .Sum(x => x.CalculationValue)*percentage;

                var profitLossCalc =
                    ctcBSplitLineItemsForIncomeCategory.Where(x => x.Destination == IncomeStatementDestination.ProfitOrLoss)
                        .Sum(x => x.CalculationValue)*percentage;

                // Equity takes whatever the OCI and P/L portions leave of the category's CTC_B
                // total, so the three rows for a category always sum to ctcLine.CalculationValue.
                // For example, a total of 1000 with OCI 200 and P/L 500 at 50% gives OCI 100, P/L
                // 250 and equity 650.
                var equityCalc = ctcLine.CalculationValue - tempOciCalc - profitLossCalc;

                incomeRecognisedItems.Add(new IncomeRecognisedItem(IncomeStatementDestination.OtherComprehensiveIncome, incomeCategory, tempOciCalc, 0m));
                incomeRecognisedItems.Add(new IncomeRecognisedItem(IncomeStatementDestination.ProfitOrLoss, incomeCategory, profitLossCalc, 0m));
                incomeRecognisedItems.Add(new IncomeRecognisedItem(IncomeStatementDestination.Equity, incomeCategory, equityCalc, 0m));

                if (updateCtcCalculations)
                {
                    // Each category must already have one recognised row per line plus a header
                    // row. The values are overwritten, not accumulated, so running this again
                    // gives the same result for this step.
                    ctcRecognisedItems.Single(
                        x =>
                            x.CompanyIncomeCategoryID == ctcBItemsForIncomeCategory.Key &&
                            x.CalculationItemID == ociLine.CalculationItemID)
                        .CalculationValue = tempOciCalc;

                    ctcRecognisedItems.Single(
                        x =>
                            x.CompanyIncomeCategoryID == ctcBItemsForIncomeCategory.Key &&
                            x.CalculationItemID == profitAndLossLine.CalculationItemID)
                        .CalculationValue = profitLossCalc;

                    ctcRecognisedItems.Single(
                        x =>
                            x.CompanyIncomeCategoryID == ctcBItemsForIncomeCategory.Key &&
                            x.CalculationItemID == equityLine.CalculationItemID)
                        .CalculationValue = equityCalc;

                    ctcRecognisedItems.Single(
                        x =>
                            x.CompanyIncomeCategoryID == ctcBItemsForIncomeCategory.Key &&
                            x.CalculationItemID == null)
                        .CalculationValue = ctcLine.CalculationValue;
                }
            }

            #endregion

            #region General calculations

            var profitAndLossCalculations = CalculateSplit(profitAndLossLine);
            var otherComprehensiveCalculations = CalculateSplit(ociLine);
            var equityCalculations = CalculateSplit(equityLine);

            // Negative line values are left out of the denominator, so a negative line gets a zero
            // share and never shrinks the other lines' shares.
            var total = (profitAndLossCalculations >= 0 ? profitAndLossCalculations : 0) +
                        (otherComprehensiveCalculations >= 0 ? otherComprehensiveCalculations : 0) +
                        (equityCalculations >= 0 ? equityCalculations : 0);

            var profitAndLossShare = remainder > 0
                ? ctcAmount
                : total == 0
                    ? 0m
                    : profitAndLossCalculations >= 0 ? remainder*profitAndLossCalculations/total : 0;

            // When the total is zero, the shares below are set to 0 rather than dividing by zero.
            var otherComprehensiveIncomeShare = remainder > 0
                ? 0
                : total == 0
                    ? 0m
                    : otherComprehensiveCalculations >= 0 ? remainder*otherComprehensiveCalculations/total : 0;

            var equityShare = remainder > 0
                ? 0
                : total == 0
                    ? 0m
                    : equityCalculations >= 0 ? remainder*equityCalculations/total : 0;

            // The per-category loop runs only when there is a CTC_B amount to distribute. With a
            // zero amount, the items built above keep their values unchanged.
            if (remainder != 0)
            {
                foreach (var companyIncomeCategory in companyIncomeCategoriesList)
                {
                    var ociCalc =
                        ctcRecognisedItems.Single(
                            x =>
                                x.CompanyIncomeCategoryID == companyIncomeCategory.CompanyIncomeCategoryID &&
                                x.CalculationItemID == ociLine.CalculationItemID);

                    var equityCalc =
                        ctcRecognisedItems.Single(
                            x =>
                                x.CompanyIncomeCategoryID == companyIncomeCategory.CompanyIncomeCategoryID &&
                                x.CalculationItemID == equityLine.CalculationItemID);

                    var profitAndLossCalc =
                        ctcRecognisedItems.Single(
                            x =>
                                x.CompanyIncomeCategoryID == companyIncomeCategory.CompanyIncomeCategoryID &&
                                x.CalculationItemID == profitAndLossLine.CalculationItemID);

                    // Each category gets the line's share in proportion to its own recognised
                    // value against the line total. For example, a share of 90 with a category
                    // value of 30 out of 60 gives 45. A zero line total yields 0 and avoids
                    // division by zero.
                    var tempOCIShare = otherComprehensiveCalculations == 0
                        ? 0
                        : otherComprehensiveIncomeShare*ociCalc.CalculationValue/otherComprehensiveCalculations;

                    var tempEquityShare = equityCalculations == 0
                        ? 0
                        : equityShare*equityCalc.CalculationValue/equityCalculations;

                    var tempPLShare = profitAndLossCalculations == 0
                        ? 0
                        : profitAndLossShare*profitAndLossCalc.CalculationValue/profitAndLossCalculations;

                    // ToList takes a snapshot so the loop can remove and re-add items in
                    // incomeRecognisedItems without invalidating the enumerator.
                    foreach (var incomeRecognisedItem in incomeRecognisedItems.Where(x => x.IncomeCategoryId == companyIncomeCategory.CompanyIncomeCategoryID).ToList())
                    {
                        decimal adjustedValue = default(decimal);

                        switch (incomeRecognisedItem.Destination)
                        {
                            case IncomeStatementDestination.ProfitOrLoss:
                                adjustedValue = tempPLShare;
                                break;
                            case IncomeStatementDestination.OtherComprehensiveIncome:
                                adjustedValue = tempOCIShare;
                                break;
                            case IncomeStatementDestination.Equity:
                                adjustedValue = tempEquityShare;
                                break;
                        }

                        // The item is rebuilt rather than changed, keeping its original value and
                        // attaching the adjustment. Removing the old item and adding the new one
                        // moves it to the end of the list, so list order does not follow category
                        // order after this loop.
                        var updatedItem = new IncomeRecognisedItem(incomeRecognisedItem.Destination, companyIncomeCategory,
                            incomeRecognisedItem.Value, adjustedValue);

                        incomeRecognisedItems.Remove(incomeRecognisedItem);
                        incomeRecognisedItems.Add(updatedItem);
                    }

                    if (updateCtcCalculations)
                    {
                        // These lines write through to CTCItem rows held in ctcRecognisedItems.
                        // The category header row is then reset to the sum of its three line rows.
                        ociCalc.CalculationValue = tempOCIShare + ociCalc.CalculationValue;
                        equityCalc.CalculationValue = tempEquityShare + equityCalc.CalculationValue;
                        profitAndLossCalc.CalculationValue = tempPLShare + profitAndLossCalc.CalculationValue;

                        // This expects exactly one header row (no calculation item) per category.
                        // Single throws if a category in companyIncomeCategoriesList has none.
                        ctcRecognisedItems.Single(
                            x =>
                                x.CompanyIncomeCategoryID == companyIncomeCategory.CompanyIncomeCategoryID &&
                                x.CalculationItemID == null)
                            .CalculationValue = ociCalc.CalculationValue + equityCalc.CalculationValue +
                                                profitAndLossCalc.CalculationValue;
                    }
                }
            }
            #endregion

            #region CTC Header Summaries

            // A line's summary row (no income category) at the given item level takes the line's
            // total over its income category rows.
            void CalculateSummaryInformation(CalculationItem line, int itemLevel)
            {
                var summaryItem = ctcItemsList.FirstOrDefault(x => x.CalculationGroupID == ctcRecognisedGroup.CalculationGroupID && x.CalculationItemID == line.CalculationItemID && !x.CompanyIncomeCategoryID.HasValue && x.ItemLevel == itemLevel);
                if (summaryItem != null)
                {
                    summaryItem.CalculationValue = ctcItemsList.FilterItemLevelTotal(ctcRecognisedGroup.CalculationGroupID, line.CalculationItemID);
                }
            }

            if (updateCtcCalculations)
            {
                #region CTC Summaries

               // Summaries for the three lines are recalculated after all category rows have been
               // updated.
               CalculateSummaryInformation(profitAndLossLine, 0);
               CalculateSummaryInformation(ociLine, 0);
               CalculateSummaryInformation(equityLine, 0);

               Func<CTCItem, bool> ctcPredicate = x => !x.CalculationItemID.HasValue;

               // With the placeholder category (see IsFakeIncomeCategoryCalculation), the header
               // row may be the only one with no calculation item. Otherwise the header is the row
               // with neither an item nor a category, which keeps Single from matching
               // per-category rows.
               if (!ctcRecognisedItems.ContainsFakeIncomeCategory())
               {
                   ctcPredicate = x => !x.CalculationItemID.HasValue && !x.CompanyIncomeCategoryID.HasValue;
               }

                // The period-level header is the sum of the per-category header rows and must be
                // written after they are updated above.
                ctcRecognisedItems.Single(ctcPredicate)
                    .CalculationValue = ctcRecognisedItems.Where(x => !x.CalculationItemID.HasValue &&
                                                                      x.CompanyIncomeCategoryID.HasValue)
                    .Sum(x => x.CalculationValue);

                #endregion
            }
            #endregion

            return new IncomeRecognisedSplitInformation(incomeRecognisedItems);
            #endregion
        }

        /// <summary>
        /// A single category with ID -1000 marks a calculation run without real income categories.
        /// </summary>
        private static bool IsFakeIncomeCategoryCalculation(IEnumerable<CompanyIncomeCategory> companyIncomeCategories)
        {
            return companyIncomeCategories.Count() == 1 && companyIncomeCategories.First().CompanyIncomeCategoryID == -1000;
        }

        #endregion

        #region CTC

#if OTHER_VERSION // CalculateCTC: the copy built is CalculationLogic.ReviewCommentsAndCalculateCTC.cs (this one calls a CalculateCTC(db, DataTable, ...) overload that exists nowhere, db.CalculationHeaders, TenantSettingsService)
        public static async Task<bool> CalculateCTC(IRenveFenDbContext db, int calcHeaderID, LockInfo lockInfo)
        {
            // The stored procedure path takes header IDs as a one-column table, so a single ID is
            // wrapped in a one-row DataTable.
            var calcHeaderIdTable = new DataTable();
            calcHeaderIdTable.Columns.Add("CalculationHeaderID");
            calcHeaderIdTable.Rows.Add(calcHeaderID);
            var calcHeaderRow = db.CalculationHeaders.Single(x => x.CalculationHeaderID == calcHeaderID);
            var tenantId = db.TaxPeriods.Where(x => x.TaxPeriodID == calcHeaderRow.TaxPeriodID).Select(x => x.TenantID).Single();
            // The setting falls back to its default when the tenant has not configured it.
            var disregardedIES = new TenantSettingsService(db, tenantId).GetSettings().GetIntOrDefault(
                TenantSettingsKeys.DisregardedTaxConsolidationIncomeExpense,
                TenantSettingsKeys.DisregardedTaxConsolidationIncomeExpenseDefaultValue);
            return await CalculationLogic.CalculateCTC(db, calcHeaderIdTable, lockInfo, true, disregardedIES);
        }
#endif

        #endregion CTC

        #region Review Notes

#if OTHER_VERSION // CreateReviewCommentXML: the copy built is CalculationLogic.CreateReviewCommentXML.cs; this one is written for another model (XPO XPCursor/XpoDefault, CreateRepository, CTCLogicHelper, db.CreateReviewComment)
        internal static async Task<GridResult> CreateReviewCommentXML(IRenveFenDbContext db, int taxPeriodID, string calculationType,
          int calculationGroupID, long? calculationItemID,
          int? calcHeaderId, LockInfo lockInfo, string[] roles)
        {
            string xml = await GetReviewCommentXML(db, taxPeriodID, calculationType, calculationGroupID, calculationItemID,
                calcHeaderId, lockInfo, roles);

            var gridResult = new GridResult(CheckConvertFromXmlStringToDataTable(xml), 0, false);
            return gridResult;
        }
#endif

#if OTHER_VERSION // GetReviewCommentXML: the copy built is CalculationLogic.GetFunctionalCurrencyDisbsIncomeSplit.cs; this one is written for another model (see above)
        public static async Task<string> GetReviewCommentXML(IRenveFenDbContext db, int taxPeriodID, string calculationType,
            int calculationGroupID, long? calculationItemID,
            int? calcHeaderId, LockInfo lockInfo, string[] roles)
        {
            DataTable ctcTbl = null;

            // A value in calculationItemID selects that item's rows. Otherwise only the group
            // header rows, which have no item, are read.
            if (calculationItemID.HasValue)
            {
                ctcTbl = await new CreateRepository<CTCItem>(db).Clone().Entities.Where(x =>
                    x.CalculationHeaderID == calcHeaderId &&
                    x.CalculationGroupID == calculationGroupID &&
                    x.CalculationItemID == calculationItemID.Value).FindDataTableAsync(CTCLogicHelper.CTCItemDataTableMapper);
            }
            else
            {
                ctcTbl = await new CreateRepository<CTCItem>(db).Clone().Entities.Where(x =>
                    x.CalculationHeaderID == calcHeaderId &&
                    x.CalculationGroupID == calculationGroupID &&
                    !x.CalculationItemID.HasValue).FindDataTableAsync(CTCLogicHelper.CTCItemDataTableMapper);
            }

            var checkIfCalculationGroupItem = CheckIfCalculationGroup(calculationGroupID, new XPCursor(db.Session, XpoDefault.ObjectLayer.FindObjectClassInfo(typeof(CalculationGroup)), ""));

            DataTable calcTbl = null;

            // With no item ID, calculation rows are loaded only when the ID is a calculation
            // group. Otherwise calcTbl stays null and only CTC columns appear.
            if (calculationItemID.HasValue)
            {
                calcTbl = new CreateRepository<CalculationItem>(db).Clone().Entities.Where(x =>
                    x.TaxPeriodID == taxPeriodID &&
                    x.CalculationGroupID == calculationGroupID &&
                    x.CalculationItemID == calculationItemID.Value).FindDataTable(CTCLogicHelper.CalculationItemDataTableMapper);
            }
            else if (checkIfCalculationGroupItem)
            {
                calcTbl = new CreateRepository<CalculationItem>(db).Clone().Entities.Where(x =>
                x.TaxPeriodID == taxPeriodID &&
                x.CalculationGroupID == calculationGroupID).FindDataTable(CTCLogicHelper.CalculationItemDataTableMapper);
            }

            // A null header ID is passed on as 0.
            var reviewTbl = db.CreateReviewComment(taxPeriodID, calculationType, calculationGroupID, calculationItemID,
                calcHeaderId ?? 0);

            var columns = new List<string>();
            if (ctcTbl != null)
            {
                columns.AddRange(ctcTbl.Columns.OfType<DataColumn>().Select(x => x.ColumnName));
            }
            if (calcTbl != null)
            {
                columns.AddRange(calcTbl.Columns.OfType<DataColumn>().Select(x => x.ColumnName));
            }
            var result = new DataTable();
            // Result columns are the CTC columns followed by the calculation columns, in that
            // order. The copy loop below depends on this positional layout.
            columns.ToList().ForEach(x => result.Columns.Add(x));

            // With neither source table, an empty result with no columns is still serialised, so
            // callers always receive XML.
            if ((ctcTbl == null) && (calcTbl == null))
            {
                return CheckConvertFromDataTableToXmlString(result, DataSetHeader.CalculationHeader);
            }

            var ctcTblRowEnumerator = ctcTbl?.Rows.GetEnumerator();
            var calcTblRowEnumerator = calcTbl?.Rows.GetEnumerator();
            // Rows are paired by position, and the loop stops at the shorter table. A null table
            // counts as never ending, so with one table present all of its rows are copied.
            while ((ctcTblRowEnumerator?.MoveNext() ?? true) && (calcTblRowEnumerator?.MoveNext() ?? true))
            {
                var col = 0;
                result.Rows.Add(result.NewRow());
                if ((ctcTbl != null) && (ctcTbl.Columns.Count > 0))
                {
                    var ctcTblRow = (DataRow)ctcTblRowEnumerator.Current;
                    for (var ctcTblColumn = 0; ctcTblColumn < ctcTbl.Columns.Count; ctcTblColumn++)
                    {
                        result.Rows[result.Rows.Count - 1][col] = ctcTblRow[ctcTblColumn];
                        col++;
                    }
                }
                // With no calculation table, the row keeps only its CTC values.
                if (calcTbl is null) continue;
                if (calcTbl.Columns.Count <= 0) continue;
                var calcTblRow = (DataRow)calcTblRowEnumerator.Current;
                for (var calcTblColumn = 0; calcTblColumn < calcTbl.Columns.Count; calcTblColumn++)
                {
                    result.Rows[result.Rows.Count - 1][col] = calcTblRow[calcTblColumn];
                    col++;

                }
            }

            return CheckConvertFromDataTableToXmlString(result, DataSetHeader.CalculationHeader);
        }
#endif

        #endregion

        #region Reconciliation
#if OTHER_VERSION // CreateAllReviewCommentXML: the copy built is CalculationLogic.CreateAllReviewCommentXML.cs; this one is written for another model (GridResult(DataTable,int,bool), GetAllReviewCommentXML)
        internal static async Task<GridResult> CreateAllReviewCommentXML(IRenveFenDbContext db, int taxPeriodID, string[] roles)
        {
            var data = await GetAllReviewCommentXML(db, taxPeriodID, roles);
            var gridResult = new GridResult(CheckConvertFromXmlStringToDataTable(data), 0, false);
            return gridResult;
        }
#endif
        #endregion

        #endregion
    }
}
