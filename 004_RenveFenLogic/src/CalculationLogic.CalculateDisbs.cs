/*
 * Recomputes the DISBS line values of a tax period from its CTC, DTC, CTL, RTL and RTC results and
 * its tax journals, then reports whether the income-statement total and the tax total agree.
 * CalculateDisbs first loads this year's and the previous year's calculation data, then handles
 * each DISBS view of the period in turn. For each view it repairs the DISBS_E template lines and
 * fills the groups in a fixed order: DISBS_A, then DISBS_B and its sibling groups, then DISBS_C,
 * G, H, D and finally E. This order matters because later DISBS_E lines read lines kept from
 * DISBS_A and DISBS_B, and a value stored while handling sequence 2. Journal and rebate amounts
 * that no template line covers are appended to DISBS_E after the template lines. Each view is
 * saved, then GLR is recalculated and the two rounded totals are compared within 0.07.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Spatial;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web.UI.WebControls;
using RenveFen.Data;
using RenveFen.Data.DTO;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Comments;
using RenveFen.Logic.Global;
using Z.EntityFramework.Plus;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;
using CompanyIncomeCategory = RenveFen.Framework.Model.Entities.CompanyIncomeCategory;
using Company = RenveFen.Framework.Model.Entities.Company;

namespace RenveFen.Logic
{
    public static partial class CalculationLogic
    {
        /// <summary>
        /// Returns true when the rounded income-statement total and the rounded tax total differ by
        /// at most 0.07. Both totals are declared outside the view loop, so with several views they
        /// add up across all of them. SaveChangesAsync has already run for each view, and GLR has
        /// been recalculated, before the result is known.
        /// </summary>
        public static async Task<bool> CalculateDisbs(IRenveFenDbContext db, int taxPeriodId, LockInfo lockInfo)
        {
            // Used only to round the two totals at the end; the individual line values are not
            // rounded here.
            int disbsCurrentYearDecimalPlaces = await GlobalLogic.GetDecimalPlaces(db);
            // Used only in the older sequence 7 path, to round DTC opening and closing rates and
            // the rate change. For example, a stored rate of 27.999 rounded to two places becomes
            // 28.00 and then equals a corporate rate of 28.
            int percentageDecimalPlaces = await GlobalLogic.GetPercentageDecimalPlaces(db);
            // Receives the DISBS_A lines, DISBS_B sequences 1 to 3 and the DISBS_C current values,
            // and is compared with totalDtc at the end.
            decimal totalIncomeStatement = 0;
            // Receives the DISBS_C current values, every DISBS_F line, the computed DISBS_E lines
            // and every DISBS_E line appended from journals or rebates.
            decimal totalDtc = 0;
            // The period's calculation header supplies the company id and the header id used by
            // almost all lookups below.
            CalcHeader thisCalcHeader =
                await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, taxPeriodId);

            // True when this header's CTC calculation was created after the version passed as 142.
            // It is read only in DISBS_E sequence 9, where a division company then gets 0.
            bool createdAfterProvisionCTCChange =
                VersionHelper.WasCTCCalcCreatedAfterSpecifiedVersion(db, thisCalcHeader.Id, 142);

            // This company's DISBS header for the period; its views are loaded from DISBSView by
            // DISBSHeaderID further down.
            var thisDisbs =
                DatabaseSelector.SelectDISBSHeaderByCompanyTaxPeriod(db, thisCalcHeader.CompanyId, taxPeriodId);

            // Supplies the start date for the FC switch, the end date for currency lookups, the
            // corporate tax rate and the division tests.
            TaxPeriod thisTaxPeriod =
                await DatabaseSelector.SelectTaxPeriod(db, taxPeriodId);

            // Holds the tax year before this period's tax year, because the selector works on tax
            // years. Its TaxYearID and EndDate drive the previous-year lookups.
            var previousYearTaxPeriod = DatabaseSelector.SelectTaxYearPreviousByTaxYear(db, thisTaxPeriod.TaxYearID);

            // When the previous year has no last period, an empty TaxPeriod is used instead. Its
            // default TaxPeriodID of 0 then goes to the previous-year DISBS, calc header and
            // exchange-rate lookups.
            var previousYearLastTaxPeriod =
                DatabaseSelector.SelectTaxPeriodLastForTaxYear(db, previousYearTaxPeriod.TaxYearID) ?? new TaxPeriod();

            // The previous-year DISBS header comes from the last period of the previous tax year.
            var previousYearLastDisbs = DatabaseSelector.SelectDISBSHeaderByCompanyTaxPeriod(db, thisCalcHeader.CompanyId, previousYearLastTaxPeriod.TaxPeriodID);

            // A CreatedByUserID of 0 marks a header that was not found in the database. Last
            // year's DISBS view is loaded only when this value is non-zero.
            bool previousYearLastDisbsExist = previousYearLastDisbs.CreatedByUserID != 0;

            // The company's flags (IsForeign, IsForConsolidation, UseRoyalty) and its division
            // tests steer several branches below.
            Company thisCompany =
                await DatabaseSelector.SelectCompany(db, thisCalcHeader.CompanyId);

            // Groups and items for the whole company. Journal items are resolved to their
            // calculation item and group through these by id, and the items supply display texts
            // for the appended DISBS_E lines.
            List<CalculationGroup> groups =
                FetchHelper.SelectCalculationGroupsByCompany(db, thisCalcHeader.CompanyId);

            List<CalculationItem> items =
                FetchHelper.SelectCalculationItemsByCompany(db, thisCalcHeader.CompanyId);

            // A date test on the header's creation date. When it is false, per-category rates fall
            // back to the corporate rate in sequences 2, 7 and 9, and the isolated and mining
            // flags below are false.
            var isIncomeCateogryFCC = await ManagerLogic.IsCICRateValid(db, thisCalcHeader.DateCreated);

            List<CalculationGroup> ctcGroups =
                FetchHelper.SelectCalculationGroupsCTCByHeader(db, thisCalcHeader.Id);

            List<CalculationItem> ctcItems =
                FetchHelper.SelectCalculationItemsCTCByHeader(db, thisCalcHeader.Id);

            List<CTCItem> allCtcItems =
                DatabaseSelector.SelectCTCItems(db, thisCalcHeader.Id);

            List<CompanyIncomeCategory> allCompanyIncomeCategories =
                FetchHelper.SelectIncomeCategoriesByCalculation(db, thisCalcHeader.Id);

            // Selects the isolated-category formula in the per-category CTC_L part of sequence 7.
            bool thisYearHasIsolatedIncomeCategories =
                isIncomeCateogryFCC && allCompanyIncomeCategories.Any(ic => ic.IsIsolated);

            // Mining categories with stamp duty access rights turn sequence 4 on. They also change
            // how sequences 7 and 9 are built for designated entities.
            bool thisYearHasMiningIncomeCategories =
                isIncomeCateogryFCC && allCompanyIncomeCategories.Any(x => x.MineTypeID == MineTypeEnum.YesStampDutyAccessRights);

            // The CTC_S group. Its category items feed the isolated CTC_L formula in sequence 7,
            // and its first line is added per category in the default path of sequence 9.
            var ctcTotalGroup =
                EnumerableFilter.FilterByCode(ctcGroups, "CTC_S");

            var closingBalanceCalculationItems =
                EnumerableFilter.FilterByGroup(ctcItems, ctcTotalGroup.CalculationGroupID);

            // FilterBySequence with 1 picks the first line of CTC_S, held as pretaxIncome.
            var pretaxIncome =
                EnumerableFilter.FilterBySequence(closingBalanceCalculationItems, 1);

            // The CTC_V group-level income-category rows hold one rate per company income
            // category. They are looked up by category id wherever a category rate is needed; for
            // example, a row of 27 turns 1,000 into 270.
            var groupLevelIncomeCategoryRowGroup =
                EnumerableFilter.FilterByCode(ctcGroups, "CTC_V");

            var allCtcIncomeCategoryItems =
                EnumerableFilter.FilterGroupLevelIncomeCategoryRowItems(allCtcItems, groupLevelIncomeCategoryRowGroup.CalculationGroupID);

            // The calc header of the previous year's last period. Its CTC groups, items,
            // categories, DTC data and tax journals are loaded next, the same way as this year's.
            CalcHeader previousYearCalcHeader =
                await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, previousYearLastTaxPeriod.TaxPeriodID);

            List<CalculationGroup> previousYearCtcGroups =
                FetchHelper.SelectCalculationGroupsCTCByHeader(db, previousYearCalcHeader.Id);

            List<CTCItem> previousYearCtcItems =
                DatabaseSelector.SelectCTCItems(db, previousYearCalcHeader.Id);

            // The previous-year category rates, used with previousYearCtcItems when the DISBS_F
            // previous-year values are recomputed.
            var previousYearGroupLevelIncomeCategoryItems =
                EnumerableFilter.FilterGroupLevelIncomeCategoryRowItems(previousYearCtcItems, EnumerableFilter.FilterByCode(previousYearCtcGroups, "CTC_V").CalculationGroupID);

            List<CompanyIncomeCategory> previousYearCalcIncomeCategories =
                FetchHelper.SelectIncomeCategoriesByCalculation(db, previousYearCalcHeader.Id);

            // DTC groups and items for this year and the previous one. DTC_C and DTC_D items are
            // matched to journals below, and DTC_A items give opening and closing values in
            // sequence 7.
            List<CalculationGroup> dtcGroups =
                FetchHelper.SelectCalculationGroupsDTCByHeader(db, thisCalcHeader.Id);

            List<DTCItem> dtcItems =
                await DatabaseSelector.SelectDTCItems(db, thisCalcHeader.Id);

            List<CalculationGroup> previousYearLastCalcDtcGroups =
                FetchHelper.SelectCalculationGroupsDTCByHeader(db, previousYearCalcHeader.Id);

            List<DTCItem> previousYearLastCalcDtcItems =
                await DatabaseSelector.SelectDTCItems(db, previousYearCalcHeader.Id);

            // Its VAValue is added to sequence 8 for foreign companies under the older FC
            // calculation.
            var allThisDtfcas =
                DatabaseSelector.SelectDTFCAByCalculation(db, thisCalcHeader.Id);

            // DTC mappings, trimmed by the two checks below. Only the older sequence 7 path reads
            // them, through CTCLogic.GetMappedTotal.
            List<DTCMapping> allDtcMappings =
                DatabaseSelector.SelectDTCMappings(db, thisCalcHeader.Id);

            // Journal items are resolved to their company journal by CompanyJournalID, to read its
            // code and its DR and CR display texts.
            var allCompanyJournals =
                DatabaseSelector.SelectCompanyJournalsByCompany(db, thisCalcHeader.CompanyId);

            // The tax journal header and items of this calculation. The items are split by journal
            // type into the movement lists that DISBS_B, its sibling groups and DISBS_E use.
            TaxJournalHeader taxComJournalHeader =
                DatabaseSelector.SelectTaxJournalHeaderByCalculation(db, thisCalcHeader.Id);

            List<TaxJournalItem> taxComJournals =
                DatabaseSelector.SelectTaxJournalItems(db, taxComJournalHeader.TaxJournalHeaderID);

            // Previous-year tax journals feed the previous-year movement list and the
            // previous-year column of the appended DISBS_E lines.
            TaxJournalHeader previousTaxComJournalHeader = DatabaseSelector.SelectTaxJournalHeaderByCalculation(db, previousYearCalcHeader.Id);

            List<TaxJournalItem> previousTaxComJournals = DatabaseSelector.SelectTaxJournalItems(db, previousTaxComJournalHeader.TaxJournalHeaderID);

            // Runs as a database query. It is true when the company belongs to any group whose
            // DesignatedEntityCompanyID is set.
            var hasConsolidatedCompanies =
                db.CompanyGroup.Join(db.Group, companyGroup => companyGroup.GroupID, group => group.GroupID, (cg, g) => new { CompanyGroup = cg, Group = g })
                    .Any(x => x.CompanyGroup.CompanyID == thisCompany.CompanyID && x.Group.DesignatedEntityCompanyID != null);

            // && binds tighter than ||, so this reads: (division and no consolidated companies) or
            // IsForConsolidation. In that case the mappings of the CTC_L items are dropped, so
            // they add nothing to GetMappedTotal.
            if (thisCompany.IsCompanyDivision(thisTaxPeriod) && !hasConsolidatedCompanies || thisCompany.IsForConsolidation)
            {
                var thisCTC_L_Group =
                    EnumerableFilter.FilterByCode(ctcGroups, "CTC_L");

                // The Select is deferred, so each Contains call inside RemoveAll enumerates it
                // again over the unchanged allCtcItems.
                var assessableLossItems =
                    allCtcItems.Where(x => x.CalculationGroupID == thisCTC_L_Group.CalculationGroupID).Select(x => x.CTCItemID);

                allDtcMappings.RemoveAll(x => assessableLossItems.Contains(x.CTCItemID));
            }

            // When there is no mining income category, the CTC_O item shown as Redemption
            // allowance loses its DTC mappings.
            if (!allCompanyIncomeCategories.Any(cic => cic.HasMiningIncome))
            {
                var thisCTC_O_Group = EnumerableFilter.FilterByCode(ctcGroups, "CTC_O");

                // SingleOrDefault returns null when the item is absent and throws when two items
                // match.
                var redemptionAllowance = allCtcItems.SingleOrDefault(x => x.CalculationGroupID == thisCTC_O_Group.CalculationGroupID && x.CalculationItem.DisplayText == "Redemption allowance");
                // When no item was found, -1 is compared instead, so no mapping is removed as long
                // as no CTCItemID is -1.
                allDtcMappings.RemoveAll(x => x.CTCItemID == (redemptionAllowance != null ? redemptionAllowance.CTCItemID : -1));
            }

            // new closing balance caclucations

            var latestClosingBalance =
                DatabaseSelector.SelectCTLHeaderByTaxPeriod(db, taxPeriodId);

            // CTL items of this period's header; DISBS_A sequence 2 reads their CTL_C total.
            List<CTLItem> latestClosingBalanceItems =
                DatabaseSelector.SelectCTLItems(db, latestClosingBalance.CTLHeaderID);

            // The CTL_C group and its calculation items; the item flagged IsTotal marks the
            // closing-balance column.
            CalculationGroup ctlcGroup =
                FetchHelper.SelectCalculationGroupCTLCByCTLHeader(db, latestClosingBalance.CTLHeaderID);

            List<CalculationItem> ctlItems =
                FetchHelper.SelectCalculationItemsCTLByCTLHeaderAndGroup(db, latestClosingBalance.CTLHeaderID, ctlcGroup.CalculationGroupID);

            // A date test on the period start date. When it is false and the company is foreign,
            // the older FC additions are included: JN_15_I values, unmapped rate changes and the
            // DTFCA VAValue.
            bool useNewFCCalc = await ManagerLogic.IsFCValid(db, thisTaxPeriod.StartDate);

            // A date test on the header creation date. It chooses between the two sequence 7
            // formulas and turns sequence 6 on.
            bool useNewJnlMethod = await ManagerLogic.IsNewJnlMethodValid(db, thisCalcHeader.DateCreated);

            // Stays 0 when the period has no CTL header (CTLHeaderID 0). The value becomes the
            // current value of DISBS_D's first line.
            decimal previousYearLatestClosingBalance = 0;

            if (latestClosingBalance.CTLHeaderID != 0)
            {
                previousYearLatestClosingBalance =
                    DatabaseSelector.SelectCTLClosingBalance(db, latestClosingBalance.CTLHeaderID);
            }


            // Designated-entity status picks the first formula of sequence 7 and the mining
            // formula of sequence 9.
            var companyDesignatedEntity =
                CompanyLogic.IsADesignatedEntity(db, thisCompany.CompanyID);

            // LC and FC are read at this period's end and at the previous year's end, so each
            // year's values convert with their own currency pair.
            var functionalCurrency =
                FetchHelper.SelectLC(db, thisCalcHeader.CompanyId, thisTaxPeriod.EndDate);

            var previousFunctionalCurrency =
                FetchHelper.SelectLC(db, thisCalcHeader.CompanyId, previousYearTaxPeriod.EndDate);

            var presentationalCurrency =
                FetchHelper.SelectFC(db, thisCalcHeader.CompanyId, thisTaxPeriod.EndDate);

            var previousPresentationalCurrency =
                FetchHelper.SelectFC(db, thisCalcHeader.CompanyId, previousYearTaxPeriod.EndDate);

            // exchangeRate converts current-year values and prevExchangeRate converts
            // previous-year ones. Most lines use AtAverageRate; DISBS_D's first line uses
            // AtClosingRate.
            var exchangeRate =
                await GlobalLogic.FetchExchangeRate(db, taxPeriodId, functionalCurrency.CurrencyID, presentationalCurrency.CurrencyID);

            var prevExchangeRate =
                await GlobalLogic.FetchExchangeRate(db, previousYearLastTaxPeriod.TaxPeriodID, previousFunctionalCurrency.CurrencyID, previousPresentationalCurrency.CurrencyID);

            // Royalty needs both the date test and the company's UseRoyalty flag. It makes DISBS_E
            // sequences 1, 2 and 9 read CTC_U instead of CTC_A.
            var hasRoyalty = await ManagerLogic.IsRoyaltyValid(db, thisCalcHeader.DateCreated) && thisCompany.UseRoyalty;

            // Total-column items of CTC_M; each of them receives a share of the rebate
            // apportionment among the unmapable lines.
            var CTC_M_Group = EnumerableFilter.FilterByCode(ctcGroups, "CTC_M");
            var ctcTotalIncomeStatementItems = EnumerableFilter.FilterTotalColumnItems(allCtcItems, CTC_M_Group.CalculationGroupID);

            // The DTC_C and DTC_D groups limit which DTC items count as movements.
            var dtcCGroup = EnumerableFilter.FilterByCode(dtcGroups, "DTC_C");
            var dtcDGroup = EnumerableFilter.FilterByCode(dtcGroups, "DTC_D");

            // Movements for the mapable DISBS_E lines: DTC_C or DTC_D items whose calculation item
            // is posted in a JN_02 journal whose DR or CR text is Deferred tax income statement.
            List<DTCItem> dtcMovements =
                new List<DTCItem>();

            foreach (var item in taxComJournals)
            {
                // A journal item without a calculation item cannot be matched to a DTC item, so it
                // is skipped.
                if (item.CalculationItemID != null)
                {
                    var companyJournal =
                        EnumerableFilter.FilterItem(allCompanyJournals, item.CompanyJournalID);

                    // An ordinal prefix test, so it is case-sensitive and covers every journal
                    // code that begins with JN_02.
                    if (companyJournal.Code.StartsWith("JN_02", StringComparison.Ordinal))
                    {
                        if (companyJournal.DRDisplayText == "Deferred tax income statement" ||
                            companyJournal.CRDisplayText == "Deferred tax income statement")
                        {
                            // A DTC item matched by several journal lines is added once per line;
                            // Distinct below removes the repeats.
                            foreach (DTCItem dtcItem in dtcItems)
                            {
                                if (dtcItem.CalculationGroupID == dtcCGroup.CalculationGroupID
                                    || dtcItem.CalculationGroupID == dtcDGroup.CalculationGroupID)
                                {
                                    if (dtcItem.CalculationItemID == item.CalculationItemID)
                                    {
                                        dtcMovements.Add(dtcItem);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Duplicates are removed and the list is ordered with the newest DTC items first.
            dtcMovements = dtcMovements.Distinct().OrderByDescending(dti => dti.DateCreated).ToList();

            var previousDtcCGroup = EnumerableFilter.FilterByCode(previousYearLastCalcDtcGroups, "DTC_C");
            var previousDtcDGroup = EnumerableFilter.FilterByCode(previousYearLastCalcDtcGroups, "DTC_D");

            // Previous-year CTC_M total-column items, used for the previous-year column of the
            // unmapable lines.
            var previousCtcTotalGroup = EnumerableFilter.FilterByCode(previousYearCtcGroups, "CTC_M");
            var previousCtcTotalCovilionItems = EnumerableFilter.FilterTotalColumnItems(previousYearCtcItems, previousCtcTotalGroup.CalculationGroupID);

            // Zero previous-year values are dropped, so they create no DISBS_E line of their own.
            previousCtcTotalCovilionItems.RemoveAll(item => item.CalculationValue == decimal.Zero);

            List<DTCItem> previousYearDtcMovements =
                new List<DTCItem>();

            // The same selection as above, made from last year's journals and last year's DTC_C
            // and DTC_D items.
            foreach (var item in previousTaxComJournals)
            {
                if (item.CalculationItemID != null)
                {
                    var companyJournal =
                        EnumerableFilter.FilterItem(allCompanyJournals, item.CompanyJournalID);

                    if (companyJournal.Code.StartsWith("JN_02", StringComparison.Ordinal))
                    {
                        if (companyJournal.DRDisplayText == "Deferred tax income statement" ||
                            companyJournal.CRDisplayText == "Deferred tax income statement")
                        {
                            foreach (DTCItem dtcItem in previousYearLastCalcDtcItems)
                            {
                                if (dtcItem.CalculationGroupID == previousDtcCGroup.CalculationGroupID
                                    || dtcItem.CalculationGroupID == previousDtcDGroup.CalculationGroupID)
                                {
                                    if (dtcItem.CalculationItemID == item.CalculationItemID)
                                    {
                                        previousYearDtcMovements.Add(dtcItem);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            previousYearDtcMovements = previousYearDtcMovements.Distinct().OrderByDescending(dti => dti.DateCreated).ToList();

            // Trims last year's movements: for DTC_B or DTC_D journal items posted to the income
            // statement, only one movement per calculation item is kept. Reval_, JN_04 and Adj_
            // journals take no part in this trimming.
            foreach (var item in previousTaxComJournals)
            {
                if (item.CalculationItemID != null)
                {
                    var calcItem =
                        EnumerableFilter.FilterItem(items, item.CalculationItemID);

                    var calcGroup =
                        EnumerableFilter.FilterItem(groups, calcItem.CalculationGroupID);

                    var companyJournal =
                      EnumerableFilter.FilterItem(allCompanyJournals, item.CompanyJournalID);

                    if (calcGroup.GroupCode == "DTC_B" || calcGroup.GroupCode == "DTC_D")
                    {
                        if (!companyJournal.Code.StartsWith("Reval_", StringComparison.Ordinal)
                             && !companyJournal.Code.StartsWith("JN_04", StringComparison.Ordinal)
                             && !companyJournal.Code.StartsWith("Adj_", StringComparison.Ordinal))
                        {
                            if (companyJournal.DRDisplayText == "Deferred tax income statement" ||
                                companyJournal.CRDisplayText == "Deferred tax income statement")
                            {
                                foreach
                                  (DTCItem dtcItem in previousYearLastCalcDtcItems)
                                {
                                    if (dtcItem.CalculationItemID == calcItem.CalculationItemID && previousYearDtcMovements.Contains(dtcItem))
                                    {
                                        // Other movements with the same calculation item but a
                                        // different DTC item id are removed, leaving the one being
                                        // examined.
                                        var dupes = previousYearDtcMovements.Where(x => x.CalculationItemID == dtcItem.CalculationItemID && x.DTCItemID != dtcItem.DTCItemID).ToList();

                                        if (dupes.Count > 0)
                                        {
                                            foreach
                                               (DTCItem yearDtcMovement in dupes)
                                            {
                                                previousYearDtcMovements.Remove(yearDtcMovement);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Keys take the form zero-padded item id, the separator =_-_=, then the display text,
            // for example 00042=_-_=Rebate. The SortedDictionary keeps the appended lines ordered
            // by key. It is filled once before the view loop and appended to every view.
            SortedDictionary<String, DISBSItem> disbsEItemUnmapableLines =
                new SortedDictionary<String, DISBSItem>();

            // The placeholder income category is set up only for the two reads that follow. It is
            // removed again before anything else uses the items.
            SetupFakeIncomeCategoryIfRequired(allCompanyIncomeCategories, allCtcItems);
            // The rebate apportionment of the profit-or-loss line. A null result or a missing line
            // gives 0, and SingleOrDefault throws if two lines match.
            decimal rebateApportionment = IncomeRecognisedCalculations(false, ctcGroups, ctcItems, allCtcItems,
                allCompanyIncomeCategories)?.Lines.SingleOrDefault(x => x.IncomeStatementDestination == IncomeStatementDestination.ProfitOrLoss)?.RebateApportionment ?? 0;
            // Read while the placeholder category is in place; the predicate accepts it as the
            // total column. Single throws unless exactly one such CTC_M item exists.
            decimal disbsEClosingBalance = allCtcItems.Single(IsClosingBalanceAndTotalColumn).CalculationValue;
            CleanupFakeIncomeCategory(allCompanyIncomeCategories, allCtcItems);

            // Each current-year CTC_M line gets a share of the rebate apportionment in proportion
            // to its own value.
            foreach (var item in ctcTotalIncomeStatementItems)
            {
                var calcItem =
                    EnumerableFilter.FilterItem(items, (long?)item.CalculationItemID);

                var contender =
                    $"{item.CalculationItemID:D5}=_-_={calcItem.DisplayText}";

                // Matches any key with the same display text, whatever its id, so lines with equal
                // texts merge into the first key found. Regex.Escape keeps special characters in
                // the text literal.
                var matchRegex = $"^[0-9]+?=_-_={Regex.Escape(calcItem.DisplayText)}$";

                var dupe =
                    disbsEItemUnmapableLines.Keys.FirstOrDefault(contenderfirst => Regex.IsMatch(contenderfirst, matchRegex));

                decimal portion = default(decimal);

                // Worked example: an apportionment of 500, a line value of 200 and a closing
                // balance of 1,000 give a portion of 100. If the closing balance or the
                // apportionment is zero, the portion stays 0 and no division happens.
                if (disbsEClosingBalance != 0 && rebateApportionment != 0)
                {
                    portion = (rebateApportionment * (item.CalculationValue / disbsEClosingBalance));
                }

                if (dupe != null)
                {
                    // The same portion goes into both the current value and the FC current value,
                    // with no currency conversion.
                    disbsEItemUnmapableLines[dupe].CurrentYearValue += portion;
                    disbsEItemUnmapableLines[dupe].FCCurrentYearValue += portion;
                }
                else
                {
                    disbsEItemUnmapableLines[contender] = new DISBSItem()
                    {
                        CurrentYearValue = portion,
                        FCCurrentYearValue = portion
                    };
                }
            }

            // Previous-year CTC_M lines fill only the previous-year columns, merging by display
            // text in the same way.
            foreach (var item in previousCtcTotalCovilionItems)
            {
                var calcItem =
                    EnumerableFilter.FilterItem(items, (long?)item.CalculationItemID);

                var contender =
                    $"{item.CalculationItemID:D5}=_-_={calcItem.DisplayText}";

                var matchRegex =
                    $"^[0-9]+?=_-_={Regex.Escape(calcItem.DisplayText)}$";

                var dupe =
                    disbsEItemUnmapableLines.Keys.FirstOrDefault(contenderfirst => Regex.IsMatch(contenderfirst, matchRegex));

                if (dupe != null)
                {
                    // Adding to a null decimal? gives null, so the first previous value is
                    // assigned rather than added.
                    if (disbsEItemUnmapableLines[dupe].PreviousYearValue is null)
                    {
                        disbsEItemUnmapableLines[dupe].PreviousYearValue = item.CalculationValue;
                        disbsEItemUnmapableLines[dupe].FCPreviousYearValue = item.FCCalculationValue;
                    }
                    else
                    {
                        disbsEItemUnmapableLines[dupe].PreviousYearValue += item.CalculationValue;
                        disbsEItemUnmapableLines[dupe].FCPreviousYearValue += item.FCCalculationValue;
                    }

                }
                else
                {
                    disbsEItemUnmapableLines[contender] = new DISBSItem()
                    {
                        PreviousYearValue = item.CalculationValue,
                        FCPreviousYearValue = item.FCCalculationValue
                    };
                }
            }

            // Loads every view of this DISBS header with its items and their groups; everything up
            // to the final save is done per view.
            var thisDisbsView = db.DISBSView
                .Include(x => x.DISBSItem.Select(y => y.CalculationGroup))
                .Include(x => x.DISBSItem.Select(y => y.CalculationItem.CalculationGroup))
                .Include(x => x.DISBSItem)
                .Where(x => x.DISBSHeaderID == thisDisbs.DISBSHeaderID).ToList();

            foreach (var disbsView in thisDisbsView)
            {
                // The DISBS_E group is taken from the view's first DISBS_E item; First throws if
                // the view has none.
                var DISBS_E = disbsView.DISBSItem.First(x => x.CalculationGroup.GroupCode == "DISBS_E").CalculationGroup;

                // DISBS_E template items missing from this view are recreated before the
                // recalculation, with a zero current value and a null previous value.
                var regenTemplateItems = DatabaseSelector.GetRegenerateMissingDISBSETemplateItemsInCalc(db, disbsView.DISBSViewID);

                foreach (var regenTemplateItem in regenTemplateItems)
                {
                    var newCalcItem = new CalculationItem()
                    {
                        DisplayText = regenTemplateItem.DisplayText,
                        DateCreated = DateTime.Now,
                        DateModified = DateTime.Now,
                        CreatedByUserID = lockInfo.UserID,
                        ModifiedByUserID = lockInfo.UserID,
                        CalculationGroupID = DISBS_E.CalculationGroupID,
                        Sequence = regenTemplateItem.Sequence
                    };

                    var dbItem = db.DISBSItem.Create();

                    dbItem.DISBSView = disbsView;
                    dbItem.CalculationGroup = DISBS_E;
                    dbItem.CalculationItem = newCalcItem;
                    dbItem.CurrentYearValue = 0;
                    dbItem.PreviousYearValue = null;

                    dbItem.CreatedByUserID = lockInfo.UserID;
                    dbItem.DateCreated = DateTime.Now;
                    dbItem.ModifiedByUserID = lockInfo.UserID;
                    dbItem.DateModified = DateTime.Now;

                    db.DISBSItem.Add(dbItem);
                    db.CalculationItem.Add(newCalcItem);
                    db.DISBSItem.Add(dbItem);

                    // Saved after each regenerated item.
                    await db.SaveChangesAsync();
                }

                // Loaded only when last year's DISBS header exists. The first view of that header
                // is then used for every current view.
                var prevLastYearDisbsView = previousYearLastDisbsExist ? db.DISBSView
                    .Include(x => x.DISBSItem.Select(y => y.CalculationGroup))
                    .Include(x => x.DISBSItem.Select(y => y.CalculationItem))
                    .Include(x => x.DISBSItem)
                    .FirstOrDefault(x => x.DISBSHeaderID == previousYearLastDisbs.DISBSHeaderID) : null;

                // When this is false, most lines keep their stored previous-year values instead of
                // taking last year's current value.
                var hasPreviousLastYearDisbsView = prevLastYearDisbsView != null;

                // The DISBS_E template items in use. A DISBS_E line whose sequence is not among
                // them is removed below, and lines after the last template sequence are skipped
                // later on.
                var disbsEItems = DatabaseSelector.SelectDISBSETemplateItemsUsedInCalc(db, disbsView.DISBSViewID);

                foreach (var disbsEItem in disbsView.DISBSItem
                             .Select(x => x.CalculationItem)
                             .Where(x => x.CalculationGroup.GroupCode == "DISBS_E").OrderBy(x => x.Sequence).ToList())
                {
                    // Lines whose sequence is not in the template are deleted. These include lines
                    // appended after the template by an earlier call, which are rebuilt at the
                    // end.
                    if (!disbsEItems.Any(x => x.Sequence == disbsEItem.Sequence))
                    {
                        var disbs_e_item = disbsView.DISBSItem.SingleOrDefault(x =>
                            x.CalculationItem.CalculationItemID == disbsEItem.CalculationItemID);

                        if (disbs_e_item != null)
                        {
                            var rowToDelete = disbsView.DISBSItem.Single(x => x.DISBSItemID == disbs_e_item.DISBSItemID);

                            db.DISBSItem.Remove(rowToDelete);


                            // A count of 1 means this row is the only DISBS item using the
                            // calculation item, so the item is removed together with the row.
                            if (FetchHelper.SelectCalculationItemsCountOverAllDISBS(db, disbsEItem.CalculationItemID) == 1)
                            {
                                var itemToRemove = DatabaseSelector.TrackCalculationItem(db, disbsEItem.CalculationItemID);

                                db.CalculationItem.Remove(itemToRemove);
                            }
                        }
                    }
                }

                // The removals are saved before the reload, so the view's item list below no
                // longer contains them.
                await db.SaveChangesAsync();

                // Reloads the view's items with their groups and calculation items, picking up the
                // regenerated rows and dropping the removed ones.
                disbsView.DISBSItem = db.DISBSItem
                    .Include(x => x.CalculationGroup)
                    .Include(x => x.CalculationItem)
                    .Where(x => x.DISBSViewID == disbsView.DISBSViewID).ToList();

                // CTC_Income_Recognised may be absent. In that case its lines stay null, DISBS_A
                // sequence 1 reads CTC_N instead, and the current-tax OCI and equity groups are
                // left as they are.
                var ctcIncomeRecognisedGroup = ctcGroups.SingleOrDefault(x => x.GroupCode == "CTC_Income_Recognised");
                var ctcIncomeRecognisedItems = ctcIncomeRecognisedGroup != null ? ctcItems.Where(x => x.CalculationGroupID == ctcIncomeRecognisedGroup.CalculationGroupID).ToList() : null;
                // Single throws when the group exists but does not have exactly one line with each
                // of these display texts.
                var ctcIncomeRecognisedProfitOrLossLine = ctcIncomeRecognisedGroup != null ? ctcIncomeRecognisedItems.Single(x => x.DisplayText == "Profit or (loss)") : null;
                var ctcIncomeRecognisedEquityLine = ctcIncomeRecognisedGroup != null ? ctcIncomeRecognisedItems.Single(x => x.DisplayText == "Equity") : null;
                var ctcIncomeRecognisedOciLine = ctcIncomeRecognisedGroup != null ? ctcIncomeRecognisedItems.Single(x => x.DisplayText == "Other comprehensive income") : null;

                // Kept for DISBS_E: the assessable-loss line and the DISBS_B sequence 2 line feed
                // sequence 3, and the DISBS_B sequence 3 line feeds sequence 5.
                DISBSItem disbsAAssessableLoss = null;
                DISBSItem dtcPriorAdjustment = null;
                DISBSItem dtcTaxRate = null;

                // A shared counter. Each group loop, and SetGroupJournalValues, resets it, so it
                // only holds a position within the group currently being filled.
                int count = 0;

                // DISBS_A is filled by sequence: sequence 1 takes profit or loss, sequence 2 the
                // negated CTL closing balance. Other sequences are counted but not changed.
                foreach (var disbsAItem in disbsView.DISBSItem.Select(x => x.CalculationItem)
                             .Where(x => x.CalculationGroup.GroupCode == "DISBS_A")
                             .OrderBy(x => x.Sequence)
                             .ToList())
                {
                    count++;
                    var thisDisbsAItem = disbsView.DISBSItem.Single(x => x.CalculationItemID == disbsAItem.CalculationItemID);

                    var prevDisbsAItem = prevLastYearDisbsView == null ? null : EnumerableFilter.FilterByCalculationGroupAndItem(prevLastYearDisbsView.DISBSItem, thisDisbsAItem.CalculationGroupID, thisDisbsAItem.CalculationItemID);

                    // Starts from the stored previous values; they are replaced only when last
                    // year's view exists.
                    var newPrevValue = thisDisbsAItem.PreviousYearValue;
                    var fcNewPrevValue = thisDisbsAItem.FCPreviousYearValue;

                    switch (disbsAItem.Sequence)
                    {
                        case 1:
                            // When the income-recognised group is present, its profit-or-loss CTC
                            // item is used; otherwise the CTC_N group total.
                            var ctcIncomeRecognisedProfitOrLoss = ctcIncomeRecognisedGroup != null ? allCtcItems.Single(x => x.CalculationItemID == ctcIncomeRecognisedProfitOrLossLine.CalculationItemID) : null;

                            var ctcIncomeRecognisedAfterIncomeTax = EnumerableFilter.FilterGroupLevelTotalItem(allCtcItems, EnumerableFilter.FilterByCode(ctcGroups, "CTC_N").Id);

                            var newDisbsAItem = ctcIncomeRecognisedGroup != null ? ctcIncomeRecognisedProfitOrLoss.CalculationValue : ctcIncomeRecognisedAfterIncomeTax.CalculationValue;

                            var fcNewDisbsAItem = exchangeRate.AtAverageRate(newDisbsAItem);

                            if (hasPreviousLastYearDisbsView)
                            {
                                newPrevValue = prevDisbsAItem.CurrentYearValue;
                                fcNewPrevValue = prevExchangeRate.AtAverageRate(newPrevValue.GetValueOrDefault());
                            }

                            // The fields are set directly, and only when something differs, so an
                            // unchanged rerun leaves the audit fields alone.
                            if (DisbsItemChange(thisDisbsAItem, newDisbsAItem, newPrevValue, fcNewDisbsAItem, fcNewPrevValue))
                            {
                                thisDisbsAItem.CurrentYearValue = newDisbsAItem;
                                thisDisbsAItem.PreviousYearValue = newPrevValue;
                                thisDisbsAItem.FCCurrentYearValue = fcNewDisbsAItem;
                                thisDisbsAItem.FCPreviousYearValue = fcNewPrevValue;
                                thisDisbsAItem.ModifiedByUserID = lockInfo.UserID;
                                thisDisbsAItem.DateModified = DateTime.Now;
                            }

                            // Added to the income-statement total whether or not the line changed.
                            totalIncomeStatement += newDisbsAItem;

                            break;
                        case 2:

                            // The IsTotal CTL_C item; if there is none, a new CalculationItem with
                            // id 0 is passed on.
                            var assessableLossTotalCalcItem = ctlItems.Find(IsClosingBalanceAndTotalColumn) ?? new CalculationItem();

                            var closingBalanceTotalCtlcItem = EnumerableFilter.FilterCTLItemTotal(latestClosingBalanceItems, ctlcGroup.CalculationGroupID, assessableLossTotalCalcItem.CalculationItemID);

                            // The sign is flipped: a CTL closing balance of 5,000 gives -5,000.
                            decimal newDisbsAItem2 = -1 * closingBalanceTotalCtlcItem;

                            var fcNewDisbsAItem2 = exchangeRate.AtAverageRate(newDisbsAItem2);

                            fcNewPrevValue = thisDisbsAItem.FCPreviousYearValue;

                            if (hasPreviousLastYearDisbsView)
                            {
                                newPrevValue = prevDisbsAItem.CurrentYearValue;
                                fcNewPrevValue = prevExchangeRate.AtAverageRate(newPrevValue.GetValueOrDefault());
                            }

                            if (DisbsItemChange(thisDisbsAItem, newDisbsAItem2, newPrevValue, fcNewDisbsAItem2, fcNewPrevValue))
                            {
                                // Only CurrentYearValue is written through the change log. The
                                // previous and FC figures computed here are used only in the
                                // change test.
                                LogLogic.LogChange(db.TransactionID, thisDisbsAItem.DISBSItemID, lockInfo.UserID, thisDisbsAItem, x => x.CurrentYearValue = newDisbsAItem2);
                            }

                            totalIncomeStatement += newDisbsAItem2;

                            // Kept for DISBS_E sequence 3.
                            disbsAAssessableLoss = thisDisbsAItem;

                            break;
                    }
                }


                // The current-tax OCI and equity groups put their CTC value on their sequence-1
                // line.
                if (ctcIncomeRecognisedGroup != null)
                {
                    var ctcOci = allCtcItems.Single(x => x.CalculationItemID == ctcIncomeRecognisedOciLine.CalculationItemID);
                    SetGroupValues("DISBS_OtherComprehensiveIncome_CurrentTax", ctcOci);

                    var ctcEquity = allCtcItems.Single(x => x.CalculationItemID == ctcIncomeRecognisedEquityLine.CalculationItemID);
                    SetGroupValues("DISBS_Equity_CurrentTax", ctcEquity);
                }

                // Journal items grouped by journal type. deferredTaxMovements combines JN_02_,
                // JN_11_ and Reval_ items for sequence 1 of the journal groups; dtLateMovements
                // alone also drives DISBS_E sequences 6 and 7.
                List<TaxJournalItem> dtLateMovements =
                    EnumerableFilter.FilterByCompanyJournals(taxComJournals,
                        EnumerableFilter.FilterByType(allCompanyJournals, "JN_11_"));

                var deferredTaxMovements =
                    EnumerableFilter.FilterByCompanyJournals(taxComJournals,
                        EnumerableFilter.FilterByType(allCompanyJournals, "JN_02_"));

                deferredTaxMovements.AddRange(dtLateMovements);

                deferredTaxMovements.AddRange
                (
                    EnumerableFilter.FilterByCompanyJournals(taxComJournals,
                       EnumerableFilter.FilterByType(allCompanyJournals, "Reval_"))
                );

                // JN_04 items feed sequence 3 of the journal groups and the -ACY part of sequence
                // 7.
                List<TaxJournalItem> dtRate =
                    EnumerableFilter.FilterByCompanyJournals(taxComJournals,
                        EnumerableFilter.FilterByType(allCompanyJournals, "JN_04"));

                // Adj_ items feed sequence 2 of the journal groups.
                List<TaxJournalItem> dtLateProvision =
                    EnumerableFilter.FilterByCompanyJournals(taxComJournals,
                        EnumerableFilter.FilterByType(allCompanyJournals, "Adj_"));

                // JN_16 items. Their FC values are added to the FC current value of sequence 2 in
                // the journal groups and of DISBS_E sequence 3.
                List<TaxJournalItem> functionalCurrencyDeferredTaxProvision =
                    EnumerableFilter.FilterByCompanyJournals(taxComJournals,
                        EnumerableFilter.FilterByType(allCompanyJournals, "JN_16"));

                // JN_15_I items, added to sequence 1 of the journal groups under the older FC
                // calculation for foreign companies.
                List<TaxJournalItem> dtFCA_I =
                    EnumerableFilter.FilterByCompanyJournals(taxComJournals,
                        EnumerableFilter.FilterByType(allCompanyJournals, "JN_15_I"));

                // The JN_19 company journal and its item in this header. The item's FC
                // year-to-date DR value, negated, becomes the FC current value of sequence 4
                // lines.
                var dtLateProvision2 =
                    EnumerableFilter.FilterItem(allCompanyJournals, "JN_19");

                TaxJournalItem JN_19 =
                    EnumerableFilter.FilterByHeaderAndCompanyJournal(taxComJournals,
                        taxComJournalHeader.TaxJournalHeaderID, dtLateProvision2.CompanyJournalID);

                // A percentage, so each tax below is value × rate / 100; for example, 10,000 at 28
                // gives 2,800.
                decimal corporateTaxRate = thisTaxPeriod.TaxRate;

                // SetGroupValues/SetGroupJournalValues and their helpers are the local functions moved here from
                // ProcessDisBSE (CalculationLogic.ProcessDisBSE.cs, another model's copy), on this method's lists.
            // The caller's view must not be null here, because of the null-forgiving operator.
            // Only the sequence 1 line of a group takes the current tax value. Every other line in
            // the group is set to zero.
            void SetGroupValues(string groupCode, CTCItem currentTaxCalculationValue)
            {
                // Declared inside the view loop, so it reads the current view and last year's
                // view. ToList copies the lines before they are changed.
                foreach (var disbsEItem in disbsView!.DISBSItem.Where(x => x.CalculationGroup.GroupCode == groupCode).OrderBy(x => x.CalculationItem.Sequence).ToList())
                {
                    // Previous values default to 0, not to the stored ones, when last year's
                    // matching line is missing.
                    decimal? newPrevValue = 0m;
                    decimal? fcNewPrevValue = 0m;
                    // The null-conditional gives null when no previous view was loaded.
                    var prevYearDISBSEItem = prevLastYearDisbsView?.DISBSItem.FilterByCalculationGroupAndItem(disbsEItem.CalculationGroupID, disbsEItem.CalculationItemID);
                    if (prevYearDISBSEItem != null && hasPreviousLastYearDisbsView)
                    {
                        newPrevValue = prevYearDISBSEItem.CurrentYearValue;
                        fcNewPrevValue = prevExchangeRate.AtAverageRate(newPrevValue.GetValueOrDefault());
                    }
                    var newCurrentValue = disbsEItem.CalculationItem.Sequence == 1 ? currentTaxCalculationValue.CalculationValue : 0;
                    var fcNewCurrentValue = exchangeRate.AtAverageRate(newCurrentValue);
                    if (DisbsItemChange(disbsEItem, newCurrentValue, newPrevValue, fcNewCurrentValue, fcNewPrevValue))
                    {
                        disbsEItem.CurrentYearValue = newCurrentValue;
                        disbsEItem.PreviousYearValue = newPrevValue;
                        disbsEItem.FCCurrentYearValue = fcNewCurrentValue;
                        disbsEItem.FCPreviousYearValue = fcNewPrevValue;
                        disbsEItem.ModifiedByUserID = lockInfo.UserID;
                        disbsEItem.DateModified = DateTime.Now;
                    }
                }
            }

            // Adds up journal items whose journal names the account on the DR or CR side. Codes
            // matching REGEX_NEWJN take newJournalValue and others take otherJournalValue; callers
            // pass the period value and the year-to-date value.
            decimal SumMatchingJournals(IEnumerable<TaxJournalItem> journalItems, Func<string, bool> journalAccountMatch, Func<TaxJournalItem, decimal> newJournalValue, Func<TaxJournalItem, decimal> otherJournalValue)
            {
                var total = 0m;
                foreach (var journalItem in journalItems)
                {
                    var journalMatch = allCompanyJournals.FilterItem(journalItem.CompanyJournalID);
                    if (journalAccountMatch(journalMatch.DRDisplayText) || journalAccountMatch(journalMatch.CRDisplayText))
                    {
                        if (REGEX_NEWJN.IsMatch(journalMatch.Code))
                        {
                            total += newJournalValue(journalItem);
                        }
                        else
                        {
                            total += otherJournalValue(journalItem);
                        }
                    }
                }
                return total;
            }

            // Writes the values only when DisbsItemChange reports a difference. With
            // updateFCPrevValue false, the stored FC previous value is kept even when a different
            // one was computed.
            void ApplyDisbsItemChange(DISBSItem disbsItem, decimal newCurrentValue, decimal? newPrevValue, decimal fcNewCurrentValue, decimal? fcNewPrevValue, bool updateFCPrevValue)
            {
                if (DisbsItemChange(disbsItem, newCurrentValue, newPrevValue, fcNewCurrentValue, fcNewPrevValue))
                {
                    disbsItem.CurrentYearValue = newCurrentValue;
                    disbsItem.PreviousYearValue = newPrevValue;
                    disbsItem.FCCurrentYearValue = fcNewCurrentValue;
                    if (updateFCPrevValue)
                    {
                        disbsItem.FCPreviousYearValue = fcNewPrevValue;
                    }
                    disbsItem.ModifiedByUserID = lockInfo.UserID;
                    disbsItem.DateModified = DateTime.Now;
                }
            }

            // Fills a journal-driven group (DISBS_B and the deferred-tax OCI and equity groups) by
            // sequence, from journals whose DR or CR text passes journalAccountMatch. With
            // includeInTotal set, sequences 1 to 3 are added to the income-statement total.
            void SetGroupJournalValues(string groupCode, Func<string, bool> journalAccountMatch, bool includeInTotal = false)
            {
                var calculationItems = disbsView!.DISBSItem.Select(x => x.CalculationItem).Where(x => x.CalculationGroup.GroupCode == groupCode).OrderBy(x => x.Sequence).ToList();
                // Resets the counter shared with the enclosing method's group loops.
                count = 0;
                foreach (var calculationGroupItem in calculationItems)
                {
                    count++;
                    var disbsItem = disbsView.DISBSItem.Single(x => x.CalculationGroupID == calculationGroupItem.CalculationGroupID && x.CalculationItemID == calculationGroupItem.CalculationItemID);
                    var newPrevValue = disbsItem.PreviousYearValue;
                    var fcNewPrevValue = disbsItem.FCPreviousYearValue;
                    // A missing previous line becomes an empty DISBSItem, so its current value
                    // reads as 0.
                    var prevYearItem = prevLastYearDisbsView?.DISBSItem.SingleOrDefault(x => x.CalculationGroupID == disbsItem.CalculationGroupID && x.CalculationItemID == disbsItem.CalculationItemID) ?? new DISBSItem();

                    switch (calculationGroupItem.Sequence)
                    {
                        case 1:
                            {
                                // Sequence 1 is the movements, negated. For example, DR values of
                                // 400 and -100 sum to 300, which gives -300.
                                var total = SumMatchingJournals(deferredTaxMovements, journalAccountMatch, x => x.DRValue, x => x.YearToDateDRValue);
                                // Under the older FC calculation, foreign companies also add the
                                // JN_15_I DR values before the negation.
                                if (!useNewFCCalc && thisCompany.IsForeign)
                                {
                                    foreach (var journalItem in dtFCA_I)
                                    {
                                        total += journalItem.DRValue;
                                    }
                                }
                                var newCurrentValue = decimal.MinusOne * total;
                                var fcNewCurrentValue = exchangeRate.AtAverageRate(newCurrentValue);
                                if (hasPreviousLastYearDisbsView)
                                {
                                    newPrevValue = prevYearItem.CurrentYearValue;
                                    fcNewPrevValue = prevExchangeRate.AtAverageRate(newPrevValue.GetValueOrDefault());
                                }
                                // The FC previous value is updated only when last year's view
                                // exists.
                                ApplyDisbsItemChange(disbsItem, newCurrentValue, newPrevValue, fcNewCurrentValue, fcNewPrevValue, hasPreviousLastYearDisbsView);
                                if (includeInTotal)
                                {
                                    totalIncomeStatement += newCurrentValue;
                                }
                                break;
                            }
                        // Sequence 2 uses Adj_ items. The JN_16 FC sum is added after the
                        // conversion, so it is not converted itself.
                        case 2:
                            {
                                var total = SumMatchingJournals(dtLateProvision, journalAccountMatch, x => x.DRValue, x => x.YearToDateDRValue);
                                var newCurrentValue = decimal.MinusOne * total;
                                var fcNewCurrentValue = exchangeRate.AtAverageRate(newCurrentValue);
                                if (hasPreviousLastYearDisbsView)
                                {
                                    newPrevValue = prevYearItem.CurrentYearValue;
                                    fcNewPrevValue = prevExchangeRate.AtAverageRate(newPrevValue.GetValueOrDefault());
                                }
                                fcNewCurrentValue += SumMatchingJournals(functionalCurrencyDeferredTaxProvision, journalAccountMatch, x => x.FCDRValue, x => x.FCYearToDateDRValue);
                                ApplyDisbsItemChange(disbsItem, newCurrentValue, newPrevValue, fcNewCurrentValue, fcNewPrevValue, hasPreviousLastYearDisbsView);
                                if (includeInTotal)
                                {
                                    totalIncomeStatement += newCurrentValue;
                                }
                                if (groupCode == "DISBS_B")
                                {
                                    dtcPriorAdjustment = disbsItem;
                                }
                                break;
                            }
                        // Sequence 3 uses the JN_04 rate journals; in DISBS_B this line is kept
                        // for DISBS_E sequence 5.
                        case 3:
                            {
                                var total = SumMatchingJournals(dtRate, journalAccountMatch, x => x.DRValue, x => x.YearToDateDRValue);
                                var newCurrentValue = decimal.MinusOne * total;
                                var fcNewCurrentValue = exchangeRate.AtAverageRate(newCurrentValue);
                                if (hasPreviousLastYearDisbsView)
                                {
                                    newPrevValue = prevYearItem.CurrentYearValue;
                                    fcNewPrevValue = prevExchangeRate.AtAverageRate(newPrevValue.GetValueOrDefault());
                                }
                                ApplyDisbsItemChange(disbsItem, newCurrentValue, newPrevValue, fcNewCurrentValue, fcNewPrevValue, hasPreviousLastYearDisbsView);
                                if (includeInTotal)
                                {
                                    totalIncomeStatement += newCurrentValue;
                                }
                                if (groupCode == "DISBS_B")
                                {
                                    dtcTaxRate = disbsItem;
                                }
                                break;
                            }
                        // Sequence 4 keeps its current and previous values and only replaces the
                        // FC current value with the negated JN_19 FC year-to-date DR value. The FC
                        // previous value is last year's current value, taken without conversion,
                        // and the line is not added to the income-statement total.
                        case 4:
                            {
                                var newCurrentValue = disbsItem.CurrentYearValue;
                                var fcNewCurrentValue = decimal.MinusOne * JN_19.FCYearToDateDRValue;
                                newPrevValue = disbsItem.PreviousYearValue;
                                if (hasPreviousLastYearDisbsView)
                                {
                                    fcNewPrevValue = prevYearItem.CurrentYearValue;
                                }
                                ApplyDisbsItemChange(disbsItem, newCurrentValue, newPrevValue, fcNewCurrentValue, fcNewPrevValue, true);
                                break;
                            }
                    }
                }
            }

                // DISBS_B matches the exact text Deferred tax income statement and counts towards
                // the income-statement total. The OCI and equity groups match any text containing
                // OCI or Equity and do not count.
                SetGroupJournalValues("DISBS_B", s => s == "Deferred tax income statement", true);
                SetGroupJournalValues("DISBS_OtherComprehensiveIncome_DeferredTax",
                    s => s.Contains("OCI"));
                SetGroupJournalValues("DISBS_Equity_DeferredTax", s => s.Contains("Equity"));

                // DISBS_C keeps its stored current values; only the previous-year values are
                // refreshed. Each current value counts on both sides of the final comparison.
                List<CalculationItem> disbsCItems = disbsView.DISBSItem.Select(x => x.CalculationItem)
                     .Where(x => x.CalculationGroup.GroupCode == "DISBS_C").OrderBy(x => x.Sequence).ToList();

                count = 0;

                foreach (var disbsCItem in disbsCItems)
                {
                    count++;

                    var thisDisbsCItem = disbsView.DISBSItem.Single(x => x.CalculationItemID == disbsCItem.CalculationItemID);

                    // An empty DISBSItem is used when no previous line exists.
                    var prevDisbsCItem = (prevLastYearDisbsView == null ? null : EnumerableFilter.FilterByCalculationGroupAndItem(prevLastYearDisbsView.DISBSItem, thisDisbsCItem.CalculationGroupID, thisDisbsCItem.CalculationItemID)) ?? new DISBSItem();

                    decimal newDisbsCItem = thisDisbsCItem.CurrentYearValue;
                    var fcNewDisbsCItem = exchangeRate.AtAverageRate(thisDisbsCItem.CurrentYearValue);
                    var newPrevValue = thisDisbsCItem.PreviousYearValue;
                    var fcNewPrevValue = thisDisbsCItem.FCPreviousYearValue;

                    if (hasPreviousLastYearDisbsView)
                    {
                        newPrevValue = prevDisbsCItem.CurrentYearValue;
                        fcNewPrevValue = prevExchangeRate.AtAverageRate(newPrevValue.GetValueOrDefault());
                    }

                    if (DisbsItemChange(thisDisbsCItem, newDisbsCItem, newPrevValue, fcNewDisbsCItem, fcNewPrevValue))
                    {
                        LogLogic.LogChange(db.TransactionID, thisDisbsCItem.DISBSItemID, lockInfo.UserID, thisDisbsCItem, x => x.CurrentYearValue = newDisbsCItem);
                    }

                    totalIncomeStatement += newDisbsCItem;

                    totalDtc += thisDisbsCItem.CurrentYearValue;
                }

                // The period's RTL header and items. Its RTL_C closing total feeds DISBS_G and its
                // closing balance feeds DISBS_H.
                var rtl =
                    DatabaseSelector.SelectRTLHeaderByTaxPeriod(db, taxPeriodId);

                var rtlItems =
                    DatabaseSelector.SelectRTLItems(db, rtl.RTLHeaderID);

                var rtlcGroup = FetchHelper.SelectCalculationGroupRTLCByHeader(db, rtl.RTLHeaderID);

                List<CalculationItem> rtlCalculationItems = FetchHelper.SelectCalculationItemsRTLByRTLHeaderAndGroup(db, rtl.RTLHeaderID, rtlcGroup.CalculationGroupID);

                // The IsTotal item of RTL_C, or an empty item with id 0 when there is none.
                var rtlClosingBalanceCalcItem = rtlCalculationItems.Find(IsClosingBalanceAndTotalColumn) ?? new CalculationItem();

                var rtc =
                    DatabaseSelector.SelectRTCHeaderByTaxPeriod(db, taxPeriodId);

                var rtcJ5Items = FetchHelper.SelectRTCItemsByHeaderGroupAndSequence(db, rtc.RTCHeaderID, "RTC_J", 5);
                var rtcJ6Items = FetchHelper.SelectRTCItemsByHeaderGroupAndSequence(db, rtc.RTCHeaderID, "RTC_J", 6);

                // DISBS_G is filled by position, not by sequence. The first line sums RTC_J
                // sequence 5, the second is the negated RTL_C total and the third sums RTC_J
                // sequence 6; any further lines are left as they are.
                List<CalculationItem> disbsGItems = disbsView.DISBSItem.Select(x => x.CalculationItem)
                    .Where(x => x.CalculationGroup.GroupCode == "DISBS_G").OrderBy(x => x.Sequence).ToList();

                count = 0;

                foreach (var disbsGItem in disbsGItems)
                {
                    count++;
                    var thisDisbsGItem = disbsView.DISBSItem.Single(x => x.CalculationItemID == disbsGItem.CalculationItemID);

                    var newPrevValue = thisDisbsGItem.PreviousYearValue;
                    var fcNewPrevValue = thisDisbsGItem.FCPreviousYearValue;

                    var prevDisbsGItem = (prevLastYearDisbsView == null ? null : EnumerableFilter.FilterByCalculationGroupAndItem(prevLastYearDisbsView.DISBSItem, thisDisbsGItem.CalculationGroupID, thisDisbsGItem.CalculationItemID)) ?? new DISBSItem();

                    decimal newCurrentValue;
                    decimal fcNewCurrentValue;

                    switch (count)
                    {
                        case 1:
                            newCurrentValue = rtcJ5Items.Sum(rtci => rtci.CalculationValue);
                            fcNewCurrentValue = exchangeRate.AtAverageRate(newCurrentValue);

                            if (hasPreviousLastYearDisbsView)
                            {
                                newPrevValue = prevDisbsGItem.CurrentYearValue;
                                fcNewPrevValue = prevExchangeRate.AtAverageRate(newPrevValue.GetValueOrDefault());
                            }

                            if (DisbsItemChange(thisDisbsGItem, newCurrentValue, newPrevValue, fcNewCurrentValue, fcNewPrevValue))
                            {
                                LogLogic.LogChange(db.TransactionID, thisDisbsGItem.DISBSItemID, lockInfo.UserID, thisDisbsGItem, x => x.CurrentYearValue = newCurrentValue);
                            }

                            break;
                        case 2:
                            // Example: an RTL_C closing total of 1,200 gives -1,200.
                            newCurrentValue = -1 * EnumerableFilter.FilterRTLItemTotal(rtlItems, rtlcGroup.CalculationGroupID, rtlClosingBalanceCalcItem.CalculationItemID);
                            fcNewCurrentValue = exchangeRate.AtAverageRate(newCurrentValue);

                            if (hasPreviousLastYearDisbsView)
                            {
                                newPrevValue = prevDisbsGItem.CurrentYearValue;
                                fcNewPrevValue = prevExchangeRate.AtAverageRate(newPrevValue.GetValueOrDefault());
                            }

                            if (DisbsItemChange(thisDisbsGItem, newCurrentValue, newPrevValue, fcNewCurrentValue, fcNewPrevValue))
                            {
                                LogLogic.LogChange(db.TransactionID, thisDisbsGItem.DISBSItemID, lockInfo.UserID, thisDisbsGItem, x => x.CurrentYearValue = newCurrentValue);
                            }

                            break;
                        case 3:
                            newCurrentValue = rtcJ6Items.Sum(rtci => rtci.CalculationValue);
                            fcNewCurrentValue = exchangeRate.AtAverageRate(newCurrentValue);

                            if (hasPreviousLastYearDisbsView)
                            {
                                newPrevValue = prevDisbsGItem.CurrentYearValue;
                                fcNewPrevValue = prevExchangeRate.AtAverageRate(newPrevValue.GetValueOrDefault());
                            }

                            if (DisbsItemChange(thisDisbsGItem, newCurrentValue, newPrevValue, fcNewCurrentValue, fcNewPrevValue))
                            {
                                LogLogic.LogChange(db.TransactionID, thisDisbsGItem.DISBSItemID, lockInfo.UserID, thisDisbsGItem, x => x.CurrentYearValue = newCurrentValue);
                            }

                            break;
                    }
                }

                // Only the first DISBS_H line is calculated, from the RTL closing balance; the
                // other lines are only counted.
                List<CalculationItem> disbsHItems = disbsView.DISBSItem.Select(x => x.CalculationItem)
                    .Where(x => x.CalculationGroup.GroupCode == "DISBS_H").OrderBy(x => x.Sequence).ToList();

                count = 0;

                foreach (var disbsHItem in disbsHItems)
                {
                    count++;
                    var thisDisbsHItem = disbsView.DISBSItem.Single(x => x.CalculationItemID == disbsHItem.CalculationItemID);

                    var newPrevValue = thisDisbsHItem.PreviousYearValue;
                    var fcNewPrevValue = thisDisbsHItem.FCPreviousYearValue;

                    var prevDisbsHItem = prevLastYearDisbsView == null ? null : EnumerableFilter.FilterByCalculationGroupAndItem(prevLastYearDisbsView.DISBSItem, thisDisbsHItem.CalculationGroupID, thisDisbsHItem.CalculationItemID);

                    if (count == 1)
                    {
                        decimal newCurrentValue = EnumerableFilter.FilterClosingBalance(rtlItems);
                        decimal fcNewCurrentValue = exchangeRate.AtAverageRate(newCurrentValue);

                        if (hasPreviousLastYearDisbsView)
                        {
                            newPrevValue = prevDisbsHItem.CurrentYearValue;
                            fcNewPrevValue = prevExchangeRate.AtAverageRate(newPrevValue.GetValueOrDefault());
                        }

                        if (DisbsItemChange(thisDisbsHItem, newCurrentValue, newPrevValue, fcNewCurrentValue, fcNewPrevValue))
                        {
                            LogLogic.LogChange(db.TransactionID, thisDisbsHItem.DISBSItemID, lockInfo.UserID, thisDisbsHItem, x => x.CurrentYearValue = newCurrentValue);
                        }
                    }
                }

                // DISBS_D is filled by position. The first line takes the CTL closing balance at
                // the closing rate; the second takes the sum of DTCLogic.GetDT over every DTC
                // item.
                List<CalculationItem> disbsDItems = disbsView.DISBSItem.Select(x => x.CalculationItem)
                    .Where(x => x.CalculationGroup.GroupCode == "DISBS_D").OrderBy(x => x.Sequence).ToList();

                count = 0;

                foreach (var disbsDItem in disbsDItems)
                {
                    count++;
                    var thisDisbsDItem = disbsView.DISBSItem.Single(x => x.CalculationItemID == disbsDItem.CalculationItemID);

                    var newCurrentValue = decimal.Zero;
                    var newPrevValue = thisDisbsDItem.PreviousYearValue;

                    var fcNewCurrentValue = decimal.Zero;
                    var fcNewPrevValue = thisDisbsDItem.FCPreviousYearValue;

                    var prevDisbsDItem = prevLastYearDisbsView == null ? null : EnumerableFilter.FilterByCalculationGroupAndItem(prevLastYearDisbsView.DISBSItem, thisDisbsDItem.CalculationGroupID, thisDisbsDItem.CalculationItemID);

                    // Last year's line is found again by sequence among last year's DISBS_D items.
                    // When that sequence is missing, an empty item is used and its default ids are
                    // passed to the filter.
                    if (prevDisbsDItem != null)
                    {
                        var prevPrevDisbsDItem = prevLastYearDisbsView.DISBSItem
                            .Where(x => x.CalculationGroup.GroupCode == "DISBS_D")
                            .Select(x => x.CalculationItem)
                            .Distinct()
                            .SingleOrDefault(x => x.Sequence == disbsDItem.Sequence) ?? new CalculationItem();

                        prevDisbsDItem = EnumerableFilter.FilterByCalculationGroupAndItem(prevLastYearDisbsView.DISBSItem, prevPrevDisbsDItem.CalculationGroupID, prevPrevDisbsDItem.CalculationItemID);
                    }

                    switch (count)
                    {
                        case 1:
                            newCurrentValue = previousYearLatestClosingBalance;
                            // Converted at the closing rate, unlike most lines.
                            fcNewCurrentValue = exchangeRate.AtClosingRate(newCurrentValue);

                            if (hasPreviousLastYearDisbsView)
                            {
                                newPrevValue = prevDisbsDItem.CurrentYearValue;
                                fcNewPrevValue = prevExchangeRate.AtClosingRate(newPrevValue.GetValueOrDefault());
                            }

                            if (DisbsItemChange(thisDisbsDItem, newCurrentValue, newPrevValue, fcNewCurrentValue, fcNewPrevValue))
                            {
                                LogLogic.LogChange(db.TransactionID, thisDisbsDItem.DISBSItemID, lockInfo.UserID, thisDisbsDItem, x => x.CurrentYearValue = newCurrentValue);
                            }

                            break;
                        case 2:

                            decimal DtCurrent = 0;
                            decimal DtfCurrent = 0;

                            // Sums over all DTC items of this calculation, whatever their group,
                            // using the closing CA, TB and rate. The FC total uses the FC CA and
                            // TB with the same rate.
                            foreach (var item in dtcItems)
                            {
                                DtCurrent += DTCLogic.GetDT(item.ClosingCA, item.ClosingTB, item.ClosingRate);
                                DtfCurrent += DTCLogic.GetDT(item.FCClosingCA, item.FCClosingTB, item.ClosingRate);
                            }

                            newCurrentValue = DtCurrent;
                            fcNewCurrentValue = DtfCurrent;

                            if (hasPreviousLastYearDisbsView)
                            {
                                newPrevValue = prevDisbsDItem.CurrentYearValue;
                                // The previous FC value is last year's stored FC value, taken
                                // without conversion.
                                fcNewPrevValue = prevDisbsDItem.FCCurrentYearValue;
                            }

                            if (DisbsItemChange(thisDisbsDItem, newCurrentValue, newPrevValue, fcNewCurrentValue, fcNewPrevValue))
                            {
                                LogLogic.LogChange(db.TransactionID, thisDisbsDItem.DISBSItemID, lockInfo.UserID, thisDisbsDItem, x => x.CurrentYearValue = newCurrentValue);
                            }

                            break;
                    }
                }

                List<CalculationItem> disbsECalcItems = disbsView.DISBSItem.Select(x => x.CalculationItem)
                    .Where(x => x.CalculationGroup.GroupCode == "DISBS_E").OrderBy(x => x.Sequence).ToList();

                // Holds the sequence 2 value for sequence 9, which runs later because lines are
                // processed in sequence order. It stays 0 when sequence 2 is skipped.
                decimal disbsE2Value = default(decimal);
                count = 0;
                // The sequence of the last template line processed; the appended lines are
                // numbered on from it.
                int last_disbs_e_sequence = 0;

                foreach (var disbsECalcItem in disbsECalcItems)
                {
                    // Lines after the last template item's sequence are skipped. Last throws if
                    // the template list is empty.
                    if (disbsECalcItem.Sequence > disbsEItems.Last().Sequence)
                    {
                        continue;
                    }

                    last_disbs_e_sequence = disbsECalcItem.Sequence;
                    // count counts processed template lines only, so count 3 means the third such
                    // line, which need not have sequence 3.
                    count++;

                    decimal newCurrentValue = decimal.Zero;
                    decimal? newPrevValue = null;
                    decimal fcNewCurrentValue = decimal.Zero;
                    decimal? fcNewPrevValue = null;
                    DISBSItem prevDisbsEItem = null;

                    // DISBS_F is recalculated once, when the third DISBS_E line is reached. Each
                    // DISBS_F line is its mapped CTC total; with last year's view, the previous
                    // value is recomputed from last year's CTC data and categories. Every DISBS_F
                    // current value is added to totalDtc.
                    if (count == 3)
                    {
                        List<CalculationItem> disbsFItems = disbsView.DISBSItem.Select(x => x.CalculationItem)
                            .Where(x => x.CalculationGroup.GroupCode == "DISBS_F").OrderBy(x => x.Sequence).ToList();

                        foreach (var disbsFItem in disbsFItems)
                        {
                            var thisDisbsFItem = disbsView.DISBSItem.Single(x => x.CalculationItemID == disbsFItem.CalculationItemID);

                            newCurrentValue = GetDisbsMappedTotal(thisDisbsFItem.DISBSItemID, disbsView.DISBSMapping, allCtcItems, x => x.CalculationValue, allCompanyIncomeCategories, allCtcIncomeCategoryItems, false, corporateTaxRate);
                            fcNewCurrentValue = exchangeRate.AtAverageRate(newCurrentValue);
                            newPrevValue = thisDisbsFItem.PreviousYearValue;
                            fcNewPrevValue = thisDisbsFItem.FCPreviousYearValue;

                            if (hasPreviousLastYearDisbsView)
                            {
                                // The true argument marks the previous-year recomputation; the
                                // corporate rate passed is still this period's rate.
                                newPrevValue = GetDisbsMappedTotal(thisDisbsFItem.DISBSItemID, disbsView.DISBSMapping, previousYearCtcItems, x => x.CalculationValue, previousYearCalcIncomeCategories, previousYearGroupLevelIncomeCategoryItems, true, corporateTaxRate);
                                fcNewPrevValue = prevExchangeRate.AtAverageRate(newPrevValue.GetValueOrDefault());
                            }

                            if (DisbsItemChange(thisDisbsFItem, newCurrentValue, newPrevValue, fcNewCurrentValue, fcNewPrevValue))
                            {
                                LogLogic.LogChange(db.TransactionID, thisDisbsFItem.DISBSItemID, lockInfo.UserID, thisDisbsFItem, x => x.CurrentYearValue = newCurrentValue);
                            }

                            totalDtc += newCurrentValue;
                        }
                    }

                    // A CreatedByUserID of 0 is taken to mean the row is not yet stored. A new
                    // DISBS item is then created for the line, and the view's items are reloaded.
                    var disbsItemE = disbsView.DISBSItem.FirstOrDefault(x => x.CalculationItemID == disbsECalcItem.CalculationItemID);

                    if (disbsItemE.CreatedByUserID == 0)
                    {
                        disbsItemE = db.DISBSItem.Create();
                        db.DISBSItem.Add(disbsItemE);
                        LogLogic.LogChange(db.TransactionID, disbsItemE.DISBSItemID, lockInfo.UserID, disbsItemE, x =>
                        {
                            x.CalculationItem = disbsECalcItem;
                            x.CalculationGroup = DISBS_E;
                            x.DISBSView = disbsView;
                        });

                        disbsView.DISBSItem = db.DISBSItem
                            .Include(x => x.CalculationItem)
                            .Include(x => x.CalculationGroup)
                            .Where(x => x.DISBSViewID == disbsView.DISBSViewID).ToList();
                    }

                    // Reset after the DISBS_F block, so its values do not carry into this line.
                    newCurrentValue = decimal.Zero;
                    fcNewCurrentValue = decimal.Zero;
                    newPrevValue = disbsItemE.PreviousYearValue;
                    fcNewPrevValue = disbsItemE.FCPreviousYearValue;

                    // From sequence 3 on, last year's line is matched by group and item id.
                    // Sequences 1 and 2 are matched by sequence among last year's DISBS_E lines,
                    // with an empty item when none is found.
                    if (disbsItemE.CalculationItem.Sequence > 2)
                    {
                        prevDisbsEItem = prevLastYearDisbsView == null ? null : EnumerableFilter.FilterByCalculationGroupAndItem(prevLastYearDisbsView.DISBSItem, disbsItemE.CalculationGroupID, disbsItemE.CalculationItemID);
                    }
                    else
                    {
                        prevDisbsEItem = prevLastYearDisbsView?.DISBSItem.SingleOrDefault(x => x.CalculationGroup.GroupCode == "DISBS_E" && x.CalculationItem.Sequence == disbsItemE.CalculationItem.Sequence) ?? new DISBSItem();
                    }

                    // Royalty companies take taxable income from CTC_U, others from CTC_A.
                    CalculationGroup ctcTaxableIncomeGroup = hasRoyalty
                        ? EnumerableFilter.FilterByCode(ctcGroups, "CTC_U")
                        : EnumerableFilter.FilterByCode(ctcGroups, "CTC_A");

                    CalculationGroup ctcRateGroup = EnumerableFilter.FilterByCode(ctcGroups, "CTC_V");

                    // Switches on the template sequence. Sequence 4 without mining, and sequence 6
                    // under the older journal method, leave the line untouched and outside
                    // totalDtc.
                    switch (disbsECalcItem.Sequence)
                    {
                        case 1:
                            CTCItem ctcTaxableIncomeLine = EnumerableFilter.FilterGroupLevelTotalItem(allCtcItems, ctcTaxableIncomeGroup.CalculationGroupID);

                            // Sequence 1 is the taxable income itself and is not added to
                            // totalDtc.
                            newCurrentValue = ctcTaxableIncomeLine.CalculationValue;
                            fcNewCurrentValue = exchangeRate.AtAverageRate(newCurrentValue);

                            if (hasPreviousLastYearDisbsView)
                            {
                                newPrevValue = prevDisbsEItem.CurrentYearValue;
                                fcNewPrevValue = prevExchangeRate.AtAverageRate(newPrevValue.Value);
                            }

                            if (DisbsItemChange(disbsItemE, newCurrentValue, newPrevValue, fcNewCurrentValue, fcNewPrevValue))
                            {
                                LogLogic.LogChange(db.TransactionID, disbsItemE.DISBSItemID, lockInfo.UserID, disbsItemE, x => x.CurrentYearValue = newCurrentValue);
                            }

                            break;
                        case 2:
                            // Sequence 2 is tax on taxable income. Without categories it is total
                            // × corporate rate / 100. With categories, each category uses its
                            // CTC_V rate when category rates are enabled: 6,000 at 28 plus 4,000
                            // at 27 gives 1,680 + 1,080 = 2,760.
                            if (allCompanyIncomeCategories.Count == 0)
                            {
                                CTCItem ctcTaxableIncomeTotal = EnumerableFilter.FilterGroupLevelTotalItem(allCtcItems, ctcTaxableIncomeGroup.CalculationGroupID);
                                newCurrentValue = ctcTaxableIncomeTotal.CalculationValue * corporateTaxRate / 100;
                            }
                            else
                            {
                                newCurrentValue = decimal.Zero;

                                foreach (var category in allCompanyIncomeCategories)
                                {
                                    decimal categoryTaxRate = corporateTaxRate;

                                    if (isIncomeCateogryFCC)
                                    {
                                        categoryTaxRate = EnumerableFilter.FilterGroupLevelIncomeCategoryItem(allCtcItems, ctcRateGroup.CalculationGroupID, category.CompanyIncomeCategoryID).CalculationValue;
                                    }

                                    CTCItem ctcTaxableIncomeItem = EnumerableFilter.FilterGroupLevelIncomeCategoryItem(allCtcItems, ctcTaxableIncomeGroup.CalculationGroupID, category.CompanyIncomeCategoryID);

                                    newCurrentValue += ctcTaxableIncomeItem.CalculationValue * categoryTaxRate / 100;
                                }
                            }

                            // Kept for sequence 9.
                            disbsE2Value = newCurrentValue;
                            fcNewCurrentValue = exchangeRate.AtAverageRate(newCurrentValue);

                            if (hasPreviousLastYearDisbsView)
                            {
                                newPrevValue = prevDisbsEItem.CurrentYearValue;
                                fcNewPrevValue = prevExchangeRate.AtAverageRate(newPrevValue.Value);
                            }

                            if (DisbsItemChange(disbsItemE, newCurrentValue, newPrevValue, fcNewCurrentValue, fcNewPrevValue))
                            {
                                LogLogic.LogChange(db.TransactionID, disbsItemE.DISBSItemID, lockInfo.UserID, disbsItemE, x => x.CurrentYearValue = newCurrentValue);
                            }

                            totalDtc += newCurrentValue;

                            break;
                        case 3:

                            // dtcPriorAdjustment is the DISBS_B sequence-2 line kept by
                            // SetGroupJournalValues; it stays null when the view has no DISBS_B.
                            decimal newCurrentValueT1 = default(decimal);
                            decimal newPrevValueT1 = default(decimal);

                            // Sequence 3 adds the stored values of the DISBS_A assessable-loss
                            // line and the DISBS_B prior-adjustment line; for example, -5,000 and
                            // 200 give -4,800. A missing line adds nothing. The previous value is
                            // the sum of their previous values, not last year's DISBS_E line.
                            if (disbsAAssessableLoss != null)
                            {
                                newCurrentValueT1 += disbsAAssessableLoss.CurrentYearValue;
                                newPrevValueT1 += disbsAAssessableLoss.PreviousYearValue ?? 0;
                            }

                            if (dtcPriorAdjustment != null)
                            {
                                newCurrentValueT1 += dtcPriorAdjustment.CurrentYearValue;
                                newPrevValueT1 += dtcPriorAdjustment.PreviousYearValue ?? 0;
                            }

                            newCurrentValue = newCurrentValueT1;
                            fcNewCurrentValue = exchangeRate.AtAverageRate(newCurrentValue);

                            newPrevValue = newPrevValueT1;
                            fcNewPrevValue = prevExchangeRate.AtAverageRate(newPrevValue.GetValueOrDefault());

                            // JN_16 FC values of income-statement journals go only into the FC
                            // value, after the conversion.
                            foreach (var item in functionalCurrencyDeferredTaxProvision)
                            {
                                var companyJournal =
                                    EnumerableFilter.FilterItem(allCompanyJournals, item.CompanyJournalID);

                                if (companyJournal.DRDisplayText == "Deferred tax income statement" ||
                                    companyJournal.CRDisplayText == "Deferred tax income statement")
                                {
                                    if (REGEX_NEWJN.IsMatch(companyJournal.Code))
                                    {
                                        fcNewCurrentValue += item.FCDRValue;
                                    }
                                    else
                                    {
                                        fcNewCurrentValue += item.FCYearToDateDRValue;
                                    }
                                }
                            }

                            if (DisbsItemChange(disbsItemE, newCurrentValue, newPrevValue, fcNewCurrentValue, fcNewPrevValue))
                            {
                                LogLogic.LogChange(db.TransactionID, disbsItemE.DISBSItemID, lockInfo.UserID, disbsItemE, x => x.CurrentYearValue = newCurrentValue);
                            }
                            totalDtc += newCurrentValue;

                            break;
                        case 5:

                            // Sequence 5 mirrors the DISBS_B sequence 3 line, for both the current
                            // and the previous value.
                            decimal ctcD = default(decimal);
                            decimal ctcDPrev = default(decimal);

                            // dtcTaxRate is the DISBS_B sequence-3 line kept by
                            // SetGroupJournalValues; without it this case yields 0.
                            if (dtcTaxRate != null)
                            {
                                ctcD += dtcTaxRate.CurrentYearValue;
                                ctcDPrev += dtcTaxRate.PreviousYearValue ?? 0;
                            }

                            newCurrentValue = ctcD;
                            fcNewCurrentValue = exchangeRate.AtAverageRate(newCurrentValue);

                            newPrevValue = ctcDPrev;
                            fcNewPrevValue = prevExchangeRate.AtAverageRate(newPrevValue.GetValueOrDefault());

                            if (DisbsItemChange(disbsItemE, newCurrentValue, newPrevValue, fcNewCurrentValue, fcNewPrevValue))
                            {
                                LogLogic.LogChange(db.TransactionID, disbsItemE.DISBSItemID, lockInfo.UserID, disbsItemE, x => x.CurrentYearValue = newCurrentValue);
                            }
                            totalDtc += newCurrentValue;

                            break;

                        case 6:
                            // Under the older journal method, sequence 6 is skipped entirely.
                            if (!useNewJnlMethod)
                            {
                                break;
                            }

                            decimal ditTotal = default(decimal);

                            // Late movements posted to Deferred tax income statement, negated: DR
                            // values totalling 150 give -150.
                            foreach (var item in dtLateMovements)
                            {
                                var companyJournal =
                                    EnumerableFilter.FilterItem(allCompanyJournals, item.CompanyJournalID);

                                if (companyJournal.DRDisplayText == "Deferred tax income statement" ||
                                    companyJournal.CRDisplayText == "Deferred tax income statement")
                                {
                                    if (REGEX_NEWJN.IsMatch(companyJournal.Code))
                                    {
                                        ditTotal += item.DRValue;
                                    }
                                    else
                                    {
                                        ditTotal += item.YearToDateDRValue;
                                    }
                                }
                            }

                            newCurrentValue = -1 * ditTotal;
                            fcNewCurrentValue = exchangeRate.AtAverageRate(newCurrentValue);

                            if (hasPreviousLastYearDisbsView)
                            {
                                newPrevValue = prevDisbsEItem.CurrentYearValue;
                                fcNewPrevValue = prevExchangeRate.AtAverageRate(newPrevValue.GetValueOrDefault());
                            }

                            if (DisbsItemChange(disbsItemE, newCurrentValue, newPrevValue, fcNewCurrentValue, fcNewPrevValue))
                            {
                                LogLogic.LogChange(db.TransactionID, disbsItemE.DISBSItemID, lockInfo.UserID, disbsItemE, x => x.CurrentYearValue = newCurrentValue);
                            }

                            totalDtc += newCurrentValue;

                            break;
                        case 7:
                            // Sequence 7. The newer journal method takes tax on adjustments minus
                            // the deferred tax movement. The older one starts from late movements
                            // and rate-change effects, then negates the result.
                            decimal ctc_Adjustment = default(decimal);

                            if (useNewJnlMethod)
                            {
                                decimal taxOnAdjustments = default(decimal);

                                // For designated entities without mining, the capex adjustment,
                                // assessable loss recognised and CTC_I totals are each taxed at
                                // the corporate rate.
                                if (companyDesignatedEntity && !thisYearHasMiningIncomeCategories)
                                {
                                    decimal oCTCAdjustmentItem = decimal.Zero;
                                    decimal oCTCAssessableLossRecognisedItem = decimal.Zero;
                                    decimal oCTCIncomeTaxExpenseItem = decimal.Zero;
                                    CalculationGroup ocTCGroupCapexAdjustmentGroup = EnumerableFilter.FilterByCode(ctcGroups, "CTC_GroupCapexAdjustment");
                                    CTCItem ocTCGroupCapexAdjustmentItem = EnumerableFilter.FilterGroupLevelTotalItem(allCtcItems, ocTCGroupCapexAdjustmentGroup.CalculationGroupID);
                                    oCTCAdjustmentItem += (ocTCGroupCapexAdjustmentItem.CalculationValue * corporateTaxRate / 100);

                                    CalculationGroup ocTCAssessableLossRecognisedGroup = EnumerableFilter.FilterByCode(ctcGroups, "CTC_AssessableLossRecognised");
                                    CTCItem ocTCAssessableLossRecognisedItem = EnumerableFilter.FilterGroupLevelTotalItem(allCtcItems, ocTCAssessableLossRecognisedGroup.CalculationGroupID);
                                    oCTCAssessableLossRecognisedItem += (ocTCAssessableLossRecognisedItem.CalculationValue * corporateTaxRate / 100);

                                    CalculationGroup ocTCIncomeTaxExpenseGroup = EnumerableFilter.FilterByCode(ctcGroups, "CTC_I");
                                    CTCItem ocTCIncomeTaxExpenseItem = EnumerableFilter.FilterGroupLevelTotalItem(allCtcItems, ocTCIncomeTaxExpenseGroup.CalculationGroupID);
                                    oCTCIncomeTaxExpenseItem += (ocTCIncomeTaxExpenseItem.CalculationValue * corporateTaxRate / 100);

                                    taxOnAdjustments = oCTCAdjustmentItem + oCTCAssessableLossRecognisedItem + oCTCIncomeTaxExpenseItem;
                                }
                                else
                                {
                                    // Otherwise, tax on CTC_C and then on CTC_O, per category when
                                    // categories exist. The category rate is used only when
                                    // category rates are enabled.
                                    CalculationGroup ctcCCalcGroup = EnumerableFilter.FilterByCode(ctcGroups, "CTC_C");

                                    if (allCompanyIncomeCategories.Count == 0)
                                    {
                                        taxOnAdjustments = EnumerableFilter.FilterGroupLevelTotalItem(allCtcItems, ctcCCalcGroup.CalculationGroupID).CalculationValue * corporateTaxRate / 100;
                                    }
                                    else
                                    {
                                        foreach (var category in allCompanyIncomeCategories)
                                        {
                                            decimal ictc_Adjustment = corporateTaxRate;

                                            if (isIncomeCateogryFCC)
                                            {
                                                ictc_Adjustment = EnumerableFilter.FilterByCompanyIncomeCategory(allCtcIncomeCategoryItems, category.CompanyIncomeCategoryID).CalculationValue;
                                            }

                                            CTCItem ctcCAdjustment = EnumerableFilter.FilterGroupLevelIncomeCategoryItem(allCtcItems, ctcCCalcGroup.CalculationGroupID, category.CompanyIncomeCategoryID);

                                            taxOnAdjustments += (ctcCAdjustment.CalculationValue * ictc_Adjustment / 100);
                                        }
                                    }

                                    CalculationGroup ctcOCalcGroup = EnumerableFilter.FilterByCode(ctcGroups, "CTC_O");

                                    if (allCompanyIncomeCategories.Count == 0)
                                    {
                                        CTCItem ctcOTotalAdjustment = EnumerableFilter.FilterGroupLevelTotalItem(allCtcItems, ctcOCalcGroup.CalculationGroupID);

                                        taxOnAdjustments += (ctcOTotalAdjustment.CalculationValue * corporateTaxRate / 100);
                                    }
                                    else
                                    {
                                        foreach (var category in allCompanyIncomeCategories)
                                        {
                                            decimal ictc_Adjustment = corporateTaxRate;

                                            if (isIncomeCateogryFCC)
                                            {
                                                ictc_Adjustment = EnumerableFilter.FilterByCompanyIncomeCategory(allCtcIncomeCategoryItems, category.CompanyIncomeCategoryID).CalculationValue;
                                            }

                                            CTCItem ctcOAdjustment = EnumerableFilter.FilterGroupLevelIncomeCategoryItem(allCtcItems,
                                                ctcOCalcGroup.CalculationGroupID, category.CompanyIncomeCategoryID);

                                            taxOnAdjustments += (ctcOAdjustment.CalculationValue * ictc_Adjustment / 100);
                                        }
                                    }

                                    // CTC_L is added only for companies not marked for
                                    // consolidation, and for divisions only when they have
                                    // consolidated companies.
                                    if (!thisCompany.IsForConsolidation)
                                    {
                                        if (!thisCompany.IsCompanyDivision(thisTaxPeriod) || hasConsolidatedCompanies)
                                        {
                                            // Without categories, or without category rates, the
                                            // CTC_L total is taxed at the corporate rate.
                                            if (allCompanyIncomeCategories.Count == 0 || !isIncomeCateogryFCC)
                                            {
                                                CalculationGroup ctcLCalcGroup =
                                                    EnumerableFilter.FilterByCode(ctcGroups, "CTC_L");

                                                CTCItem ctcLAdjustment =
                                                    EnumerableFilter.FilterGroupLevelTotalItem(allCtcItems, ctcLCalcGroup.CalculationGroupID);

                                                taxOnAdjustments += (ctcLAdjustment.CalculationValue * corporateTaxRate / 100);
                                            }
                                            else
                                            {
                                                // Per category, CTC_L is rebuilt from CTC_I.
                                                // ctcGroupCapexAdjustment holds the CTC_J group
                                                // total, which picks the branch when no category is
                                                // isolated.
                                                CalculationGroup ctcICalcGroup = EnumerableFilter.FilterByCode(ctcGroups, "CTC_I");
                                                CalculationGroup ctcJCalcGroup = EnumerableFilter.FilterByCode(ctcGroups, "CTC_J");
                                                CalculationGroup ctcGroupCapexAdjustmentGroup = EnumerableFilter.FilterByCode(ctcGroups, "CTC_GroupCapexAdjustment");
                                                decimal ctcGroupCapexAdjustment = EnumerableFilter.FilterGroupLevelTotalItem(allCtcItems, ctcJCalcGroup.CalculationGroupID).CalculationValue;

                                                foreach (var category in allCompanyIncomeCategories)
                                                {
                                                    decimal ctcL_Adjustment = 0;

                                                    decimal semiItem = EnumerableFilter.FilterGroupLevelIncomeCategoryItem(allCtcItems, ctcICalcGroup.CalculationGroupID, category.CompanyIncomeCategoryID).CalculationValue;
                                                    decimal sS = EnumerableFilter.FilterGroupLevelIncomeCategoryItem(allCtcItems, ctcTotalGroup.CalculationGroupID, category.CompanyIncomeCategoryID).CalculationValue;
                                                    decimal sJ = EnumerableFilter.FilterGroupLevelIncomeCategoryItem(allCtcItems, ctcJCalcGroup.CalculationGroupID, category.CompanyIncomeCategoryID).CalculationValue;
                                                    decimal sGroupCapexAdjusment = EnumerableFilter.FilterGroupLevelIncomeCategoryItem(allCtcItems, ctcGroupCapexAdjustmentGroup.CalculationGroupID, category.CompanyIncomeCategoryID).CalculationValue;
                                                    decimal ictc_Adjustment = EnumerableFilter.FilterByCompanyIncomeCategory(allCtcIncomeCategoryItems, category.CompanyIncomeCategoryID).CalculationValue;

                                                    // Isolated categories: CTC_I + capex adjustment −
                                                    // CTC_S. Otherwise, when the CTC_J total is
                                                    // negative: CTC_I for divisions and CTC_I − CTC_J
                                                    // for the rest; if not negative, CTC_I. Example:
                                                    // CTC_I 1,000 and CTC_J -300 for a non-division give
                                                    // 1,300, which adds 364 at 28.
                                                    if (thisYearHasIsolatedIncomeCategories)
                                                    {
                                                        ctcL_Adjustment = semiItem + sGroupCapexAdjusment - sS;
                                                    }
                                                    else if (ctcGroupCapexAdjustment < 0)
                                                    {
                                                        if (thisCompany.IsCompanyDivision(thisTaxPeriod))
                                                        {
                                                            ctcL_Adjustment = semiItem;
                                                        }
                                                        else
                                                        {
                                                            ctcL_Adjustment =
                                                                semiItem - sJ;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        ctcL_Adjustment = semiItem;
                                                    }

                                                    taxOnAdjustments += (ctcL_Adjustment * ictc_Adjustment / 100);
                                                }
                                            }
                                        }
                                    }
                                }

                                decimal closingDeferredTax = default(decimal);
                                decimal openingDeferredTax = default(decimal);

                                // Opening and closing values from DTCLogic.GetDT over DTC_A items
                                // that have a calculation item.
                                foreach (var dtcAItem in dtcItems)
                                {
                                    if (EnumerableFilter.FilterItem(groups, dtcAItem.CalculationGroupID).GroupCode == "DTC_A"
                                        && dtcAItem.CalculationItemID != null)
                                    {
                                        closingDeferredTax += DTCLogic.GetDT(dtcAItem.ClosingCA, dtcAItem.ClosingTB, dtcAItem.ClosingRate);
                                        openingDeferredTax += DTCLogic.GetDT(dtcAItem.OpeningCA, dtcAItem.OpeningTB, dtcAItem.OpeningRate);
                                    }
                                }

                                // Example: tax on adjustments of 1,000, closing 600 and opening
                                // 400 give 1,000 − 200 = 800.
                                ctc_Adjustment = taxOnAdjustments - (closingDeferredTax - openingDeferredTax);

                                // Collects JN_04 journals to the income statement whose codes end
                                // in -ACY, for items outside DTC_B, DTC_C and DTC_D. The sum is
                                // negated and then subtracted, so it is effectively added: with
                                // 50, the 800 above becomes 850.
                                decimal uow = default(decimal);

                                foreach (var item in dtRate)
                                {
                                    var companyJournal =
                                        EnumerableFilter.FilterItem(allCompanyJournals, item.CompanyJournalID);

                                    if (companyJournal.DRDisplayText == "Deferred tax income statement" ||
                                        companyJournal.CRDisplayText == "Deferred tax income statement")
                                    {
                                        if (companyJournal.Code.EndsWith("-ACY", StringComparison.OrdinalIgnoreCase))
                                        {
                                            List<string> groupCodes = new List<string>()
                                                {
                                                    "DTC_B",
                                                    "DTC_C",
                                                    "DTC_D"
                                                };

                                            // Reads item.CalculationItem.CalculationGroup, so each
                                            // such journal item needs its calculation item and
                                            // group loaded.
                                            if (!groupCodes.Contains(item.CalculationItem.CalculationGroup.GroupCode))
                                            {
                                                if (REGEX_NEWJN.IsMatch(companyJournal.Code))
                                                {
                                                    uow += item.DRValue;
                                                }
                                                else
                                                {
                                                    uow += item.YearToDateDRValue;
                                                }
                                            }
                                        }
                                    }
                                }

                                uow = -1 * uow;

                                ctc_Adjustment -= uow;

                                // In this branch the value is not negated, unlike in the older
                                // one.
                                newCurrentValue = ctc_Adjustment;
                            }
                            else
                            {
                                // Older method: late movements to the income statement, using the
                                // same rule for new and old journal codes.
                                foreach (var item in dtLateMovements)
                                {
                                    var companyJournal =
                                        EnumerableFilter.FilterItem(allCompanyJournals, item.CompanyJournalID);

                                    if (companyJournal.DRDisplayText == "Deferred tax income statement" ||
                                        companyJournal.CRDisplayText == "Deferred tax income statement")
                                    {
                                        if (REGEX_NEWJN.IsMatch(companyJournal.Code))
                                        {
                                            ctc_Adjustment += item.DRValue;
                                        }
                                        else
                                        {
                                            ctc_Adjustment += item.YearToDateDRValue;
                                        }
                                    }
                                }

                                List<decimal> unmappedRateChanges = new List<decimal>();

                                // For DTC_A items whose rounded closing or opening rate differs
                                // from the corporate rate, the temporary-difference movement ×
                                // (corporate − opening rate) / 100 is subtracted. Example: a
                                // movement of 1,000, corporate 28 and opening 27 give an effect of
                                // 10.
                                foreach (var dtcAItem in dtcItems)
                                {
                                    if (EnumerableFilter.FilterItem(groups, dtcAItem.CalculationGroupID).GroupCode == "DTC_A"
                                        && dtcAItem.CalculationItemID != null)
                                    {
                                        decimal closingRate = Math.Round(dtcAItem.ClosingRate, percentageDecimalPlaces);
                                        decimal openingRate = Math.Round(dtcAItem.OpeningRate, percentageDecimalPlaces);

                                        if (corporateTaxRate != closingRate || corporateTaxRate != openingRate)
                                        {
                                            decimal temporaryDifferenceMovement = DTCLogic.GetTD(dtcAItem.ClosingCA, dtcAItem.ClosingTB) - DTCLogic.GetTD(dtcAItem.OpeningCA, dtcAItem.OpeningTB);
                                            decimal rateChange = Math.Round(corporateTaxRate - openingRate, percentageDecimalPlaces);
                                            decimal rateChangeEffect = temporaryDifferenceMovement * rateChange / 100;

                                            ctc_Adjustment += -1 * rateChangeEffect;

                                            // The part of the movement not covered by mappings
                                            // gives an unmapped effect; for example, a mapped 400
                                            // leaves 600, which is 6 at a one-point change.
                                            decimal mappedTotal = CTCLogic.GetMappedTotal(allDtcMappings, allCtcItems, allCompanyIncomeCategories.Count, dtcAItem.DTCItemID);
                                            decimal unmappedMovement = temporaryDifferenceMovement - mappedTotal;

                                            unmappedRateChanges.Add(unmappedMovement * rateChange / 100);
                                        }
                                    }
                                }

                                // Unmapped effects are added back only under the older FC
                                // calculation for foreign companies.
                                if (!useNewFCCalc && thisCompany.IsForeign)
                                {
                                    decimal unmappedTotal = default(decimal);

                                    for (int index = 0; index < unmappedRateChanges.Count; index++)
                                    {
                                        unmappedTotal += unmappedRateChanges[index];
                                    }

                                    ctc_Adjustment += unmappedTotal;
                                }

                                // Negated at the end, so an adjustment of 120 becomes -120.
                                newCurrentValue = -1 * ctc_Adjustment;
                            }

                            fcNewCurrentValue = exchangeRate.AtAverageRate(newCurrentValue);

                            if (hasPreviousLastYearDisbsView)
                            {
                                newPrevValue = prevDisbsEItem.CurrentYearValue;
                                fcNewPrevValue = prevExchangeRate.AtAverageRate(newPrevValue.GetValueOrDefault());
                            }

                            if (DisbsItemChange(disbsItemE, newCurrentValue, newPrevValue, fcNewCurrentValue, fcNewPrevValue))
                            {
                                LogLogic.LogChange(db.TransactionID, disbsItemE.DISBSItemID, lockInfo.UserID, disbsItemE, x => x.CurrentYearValue = newCurrentValue);
                            }

                            totalDtc += newCurrentValue;

                            break;
                        case 8:
                            // Sequence 8 sums DTC_B and DTC_D journal items posted to the income
                            // statement, leaving out Reval_, JN_04 and Adj_ journals, then
                            // negates. For foreign companies under the older FC calculation, the
                            // DTFCA VAValue is added first.
                            decimal diffrences = default(decimal);

                            foreach (var item in taxComJournals)
                            {
                                if (item.CalculationItemID != null)
                                {
                                    var calcItem =
                                        EnumerableFilter.FilterItem(items, item.CalculationItemID);

                                    var calcGroup =
                                        EnumerableFilter.FilterItem(groups, calcItem.CalculationGroupID);

                                    var companyJournal =
                                      EnumerableFilter.FilterItem(allCompanyJournals, item.CompanyJournalID);

                                    if (calcGroup.GroupCode == "DTC_B" || calcGroup.GroupCode == "DTC_D")
                                    {
                                        if (!companyJournal.Code.StartsWith("Reval_", StringComparison.Ordinal)
                                             && !companyJournal.Code.StartsWith("JN_04", StringComparison.Ordinal)
                                             && !companyJournal.Code.StartsWith("Adj_", StringComparison.Ordinal))
                                        {
                                            if (companyJournal.DRDisplayText == "Deferred tax income statement" ||
                                                companyJournal.CRDisplayText == "Deferred tax income statement")
                                            {
                                                if (REGEX_NEWJN.IsMatch(companyJournal.Code))
                                                {
                                                    diffrences += item.DRValue;
                                                }
                                                else
                                                {
                                                    diffrences += item.YearToDateDRValue;
                                                }

                                                // Also removes other dtcMovements entries with the
                                                // same calculation item, before the mapable lines
                                                // are built from that list below.
                                                foreach
                                                    (DTCItem dtcItem in dtcItems)
                                                {
                                                    if (dtcItem.CalculationItemID == calcItem.CalculationItemID)
                                                    {
                                                        var dupes = dtcMovements.Where(x => x.CalculationItemID == dtcItem.CalculationItemID && x.DTCItemID != dtcItem.DTCItemID).ToList();

                                                        if (dupes.Count > 0)
                                                        {
                                                            foreach
                                                                (DTCItem yearDtcMovement in dupes)
                                                            {
                                                                dtcMovements.Remove(yearDtcMovement);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            if (!useNewFCCalc && thisCompany.IsForeign)
                            {
                                diffrences += allThisDtfcas.VAValue;
                            }

                            newCurrentValue = -1 * diffrences;
                            fcNewCurrentValue = exchangeRate.AtAverageRate(newCurrentValue);

                            if (hasPreviousLastYearDisbsView)
                            {
                                newPrevValue = prevDisbsEItem.CurrentYearValue;
                                fcNewPrevValue = prevExchangeRate.AtAverageRate(newPrevValue.GetValueOrDefault());
                            }

                            if (DisbsItemChange(disbsItemE, newCurrentValue, newPrevValue, fcNewCurrentValue, fcNewPrevValue))
                            {
                                LogLogic.LogChange(db.TransactionID, disbsItemE.DISBSItemID, lockInfo.UserID, disbsItemE, x => x.CurrentYearValue = newCurrentValue);
                            }

                            totalDtc += newCurrentValue;

                            break;
                        case 9:
                            // Sequence 9; & on two bools gives the same result as &&, without
                            // short-circuiting. Designated entities with mining take
                            // CTC_AssessableLossReallocated per category at its CTC_V rate.
                            // Divisions whose CTC calculation is after the version threshold get
                            // 0; every other case takes tax on taxable income minus the sequence 2
                            // value.
                            if (companyDesignatedEntity & thisYearHasMiningIncomeCategories)
                            {

                                CalculationGroup ctcAssessableLossReallocatedGroup = EnumerableFilter.FilterByCode(ctcGroups, "CTC_AssessableLossReallocated");

                                foreach (var category in allCompanyIncomeCategories)
                                {
                                    decimal ictc_Adjustment2 = EnumerableFilter.FilterByCompanyIncomeCategory(allCtcIncomeCategoryItems, category.CompanyIncomeCategoryID).CalculationValue;
                                    decimal s_GroupCapexAdjustment2 = EnumerableFilter.FilterGroupLevelIncomeCategoryItem(allCtcItems, ctcAssessableLossReallocatedGroup.CalculationGroupID, category.CompanyIncomeCategoryID).CalculationValue;

                                    newCurrentValue += (s_GroupCapexAdjustment2 * ictc_Adjustment2 / 100);
                                }
                            }
                            else if (thisCompany.IsCompanyDivision(thisTaxPeriod) & createdAfterProvisionCTCChange)
                            {
                                newCurrentValue = 0;
                            }
                            else
                            {

                                // Without categories this matches sequence 2's formula, so the
                                // result is 0 unless sequence 2 was skipped. Example with
                                // categories: taxable income of 10,000 and a pretax detail of
                                // -2,000 at 28 give 2,240, and minus 2,800 from sequence 2 that is
                                // -560.
                                decimal adjustmentForAssessableLosses = default(decimal);
                                if (allCompanyIncomeCategories.Count == 0)
                                {
                                    CTCItem ctcTaxableIncomeTotal = EnumerableFilter.FilterGroupLevelTotalItem(allCtcItems, ctcTaxableIncomeGroup.CalculationGroupID);
                                    adjustmentForAssessableLosses = ((ctcTaxableIncomeTotal.CalculationValue * (corporateTaxRate)) / 100);
                                }
                                else
                                {
                                    foreach (var category in allCompanyIncomeCategories)
                                    {
                                        decimal ictcNItem = corporateTaxRate;

                                        if (isIncomeCateogryFCC)
                                        {
                                            ictcNItem = EnumerableFilter.FilterGroupLevelIncomeCategoryItem(allCtcItems, ctcRateGroup.CalculationGroupID, category.CompanyIncomeCategoryID).CalculationValue;
                                        }

                                        CTCItem ctc_NItemyy = EnumerableFilter.FilterGroupLevelIncomeCategoryItem(allCtcItems, ctcTaxableIncomeGroup.CalculationGroupID, category.CompanyIncomeCategoryID);
                                        CTCItem ctc_NItemNN = EnumerableFilter.FilterDetailItem(allCtcItems, ctcTotalGroup.CalculationGroupID, pretaxIncome.CalculationItemID,
                                            category.CompanyIncomeCategoryID);

                                        adjustmentForAssessableLosses += ((ctc_NItemyy.CalculationValue + ctc_NItemNN.CalculationValue) * ictcNItem / 100);
                                    }
                                }

                                newCurrentValue = adjustmentForAssessableLosses - disbsE2Value;
                            }

                            fcNewCurrentValue = exchangeRate.AtAverageRate(newCurrentValue);

                            if (hasPreviousLastYearDisbsView)
                            {
                                newPrevValue = prevDisbsEItem.CurrentYearValue;
                                fcNewPrevValue = prevExchangeRate.AtAverageRate(newPrevValue.Value);
                            }

                            if (DisbsItemChange(disbsItemE, newCurrentValue, newPrevValue, fcNewCurrentValue, fcNewPrevValue))
                            {
                                LogLogic.LogChange(db.TransactionID, disbsItemE.DISBSItemID, lockInfo.UserID, disbsItemE, x => x.CurrentYearValue = newCurrentValue);
                            }

                            totalDtc += newCurrentValue;

                            break;

                        case 10:

                            // Sequence 10: CTC_H taxed at the corporate rate, or per category at
                            // the CTC_V rate whether or not category rates are enabled.
                            CalculationGroup ctcHGroup = EnumerableFilter.FilterByCode(ctcGroups, "CTC_H");

                            if (allCompanyIncomeCategories.Count == 0)
                            {
                                CTCItem ctcHItem2 = EnumerableFilter.FilterGroupLevelTotalItem(allCtcItems, ctcHGroup.CalculationGroupID);
                                newCurrentValue = (ctcHItem2.CalculationValue * corporateTaxRate / 100);
                            }
                            else
                            {
                                newCurrentValue = decimal.Zero;

                                foreach (var category in allCompanyIncomeCategories)
                                {
                                    CTCItem ictcHRate = EnumerableFilter.FilterByCompanyIncomeCategory(allCtcIncomeCategoryItems, category.CompanyIncomeCategoryID);
                                    CTCItem ctc_HItem = EnumerableFilter.FilterGroupLevelIncomeCategoryItem(allCtcItems, ctcHGroup.CalculationGroupID, category.CompanyIncomeCategoryID);

                                    newCurrentValue += (ctc_HItem.CalculationValue * ictcHRate.CalculationValue / 100);
                                }
                            }

                            fcNewCurrentValue = exchangeRate.AtAverageRate(newCurrentValue);

                            if (hasPreviousLastYearDisbsView)
                            {
                                newPrevValue = prevDisbsEItem.CurrentYearValue;
                                fcNewPrevValue = prevExchangeRate.AtAverageRate(newPrevValue.GetValueOrDefault());
                            }

                            if (DisbsItemChange(disbsItemE, newCurrentValue, newPrevValue, fcNewCurrentValue, fcNewPrevValue))
                            {
                                LogLogic.LogChange(db.TransactionID, disbsItemE.DISBSItemID, lockInfo.UserID, disbsItemE, x => x.CurrentYearValue = newCurrentValue);
                            }

                            totalDtc += newCurrentValue;

                            break;
                        case 11:

                            // Sequence 11: the same calculation as sequence 10, applied to CTC_G.
                            CalculationGroup ctcGGroup2 = EnumerableFilter.FilterByCode(ctcGroups, "CTC_G");

                            if (allCompanyIncomeCategories.Count == 0)
                            {
                                CTCItem ctcGItem2 = EnumerableFilter.FilterGroupLevelTotalItem(allCtcItems, ctcGGroup2.CalculationGroupID);
                                newCurrentValue = (ctcGItem2.CalculationValue * corporateTaxRate / 100);
                            }
                            else
                            {
                                newCurrentValue = decimal.Zero;

                                foreach (var category in allCompanyIncomeCategories)
                                {
                                    CTCItem ictcGRate = EnumerableFilter.FilterByCompanyIncomeCategory(allCtcIncomeCategoryItems, category.CompanyIncomeCategoryID);
                                    CTCItem ctc_GItem = EnumerableFilter.FilterGroupLevelIncomeCategoryItem(allCtcItems, ctcGGroup2.CalculationGroupID, category.CompanyIncomeCategoryID);

                                    newCurrentValue += (ctc_GItem.CalculationValue * ictcGRate.CalculationValue / 100);
                                }
                            }

                            fcNewCurrentValue = exchangeRate.AtAverageRate(newCurrentValue);

                            if (hasPreviousLastYearDisbsView)
                            {
                                newPrevValue = prevDisbsEItem.CurrentYearValue;
                                fcNewPrevValue = prevExchangeRate.AtAverageRate(newPrevValue.GetValueOrDefault());
                            }

                            if (DisbsItemChange(disbsItemE, newCurrentValue, newPrevValue, fcNewCurrentValue, fcNewPrevValue))
                            {
                                LogLogic.LogChange(db.TransactionID, disbsItemE.DISBSItemID, lockInfo.UserID, disbsItemE, x => x.CurrentYearValue = newCurrentValue);
                            }

                            totalDtc += newCurrentValue;

                            break;
                        case 4:
                            // Sequence 4 applies only with mining categories: the
                            // CTC_IncomeTaxAdjustment total taken as it is, with no rate applied.
                            if (thisYearHasMiningIncomeCategories)
                            {
                                CalculationGroup ctcIncomeTaxAdjustmentGroup = EnumerableFilter.FilterByCode(ctcGroups, "CTC_IncomeTaxAdjustment");

                                CTCItem ctcIncomeTaxAdjustmentItem = EnumerableFilter.FilterGroupLevelTotalItem(allCtcItems, ctcIncomeTaxAdjustmentGroup.CalculationGroupID);

                                newCurrentValue = ctcIncomeTaxAdjustmentItem.CalculationValue;
                                fcNewCurrentValue = exchangeRate.AtAverageRate(newCurrentValue);

                                if (hasPreviousLastYearDisbsView)
                                {
                                    newPrevValue = prevDisbsEItem.CurrentYearValue;
                                    fcNewPrevValue = prevExchangeRate.AtAverageRate(newPrevValue.Value);
                                }

                                if (DisbsItemChange(disbsItemE, newCurrentValue, newPrevValue, fcNewCurrentValue, fcNewPrevValue))
                                {
                                    LogLogic.LogChange(db.TransactionID, disbsItemE.DISBSItemID, lockInfo.UserID, disbsItemE, x => x.CurrentYearValue = newCurrentValue);
                                }

                                totalDtc += newCurrentValue;
                            }
                            break;
                    }
                }

                // Mapable lines are built anew for each view: per calculation item, the negated
                // JN_02 income-statement journal values of items in dtcMovements, merged by
                // display text.
                SortedDictionary<String, DISBSItem> disbsEItemMapableLines =
                    new SortedDictionary<String, DISBSItem>();

                foreach (var item in taxComJournals)
                {
                    if (item.CalculationItemID != null)
                    {
                        var companyJournal =
                           EnumerableFilter.FilterItem(allCompanyJournals, item.CompanyJournalID);

                        if (companyJournal.Code.StartsWith("JN_02", StringComparison.Ordinal))
                        {
                            if (companyJournal.DRDisplayText == "Deferred tax income statement" ||
                                companyJournal.CRDisplayText == "Deferred tax income statement")
                            {
                                if (dtcMovements.FirstOrDefault(dtcItem => dtcItem.CalculationItemID == item.CalculationItemID) != null)
                                {
                                    // Uses the year-to-date DR value by default, or the period DR
                                    // value for codes matching REGEX_NEWJN; for example, a DR of
                                    // 250 gives -250.
                                    decimal rowCurrentValue = -1 * item.YearToDateDRValue;

                                    if (REGEX_NEWJN.IsMatch(companyJournal.Code))
                                    {
                                        rowCurrentValue = -1 * item.DRValue;
                                    }

                                    decimal rowFcCurrentValue = exchangeRate.AtAverageRate(rowCurrentValue);

                                    CalculationItem calcItem = EnumerableFilter.FilterItem(items, item.CalculationItemID);

                                    string contender =
                                    $"{item.CalculationItemID:D5}=_-_={calcItem.DisplayText}";

                                    var matchRegex =
                                    $"^[0-9]+?=_-_={Regex.Escape(calcItem.DisplayText)}$";

                                    var dupe =
                                      disbsEItemMapableLines.Keys.FirstOrDefault(contenderFirstLine => Regex.IsMatch(contenderFirstLine, matchRegex));

                                    if (dupe != null)
                                    {
                                        disbsEItemMapableLines[dupe].CurrentYearValue += rowCurrentValue;
                                        disbsEItemMapableLines[dupe].FCCurrentYearValue += rowFcCurrentValue;
                                    }
                                    else
                                    {
                                        disbsEItemMapableLines[contender] = new DISBSItem()
                                        {
                                            CurrentYearValue = rowCurrentValue,
                                            FCCurrentYearValue = rowFcCurrentValue
                                        };
                                    }
                                }
                            }
                        }
                    }
                }

                foreach (var item in previousTaxComJournals)
                {
                    if (item.CalculationItemID != null)
                    {
                        var companyJournal =
                            EnumerableFilter.FilterItem(allCompanyJournals, item.CompanyJournalID);

                        if (companyJournal.Code.StartsWith("JN_02", StringComparison.Ordinal))
                        {
                            if (companyJournal.DRDisplayText == "Deferred tax income statement" || companyJournal.CRDisplayText == "Deferred tax income statement")
                            {
                                // Last year's journals fill only the previous-year columns, for
                                // items found in last year's trimmed movements.
                                if (previousYearDtcMovements.FirstOrDefault(dtcItem => dtcItem.CalculationItemID == item.CalculationItemID) != null)
                                {
                                    decimal rowCurrentValue = -1 * item.YearToDateDRValue;

                                    if (REGEX_NEWJN.IsMatch(companyJournal.Code))
                                    {
                                        rowCurrentValue = -1 * item.DRValue;
                                    }

                                    // Uses this period's exchangeRate, not prevExchangeRate.
                                    decimal rowFcCurrentValue = exchangeRate.AtAverageRate(rowCurrentValue);

                                    CalculationItem calcItem = EnumerableFilter.FilterItem(items, item.CalculationItemID);

                                    string contender =
                                    $"{item.CalculationItemID:D5}=_-_={calcItem.DisplayText}";

                                    var matchRegex =
                                    $"^[0-9]+?=_-_={Regex.Escape(calcItem.DisplayText)}$";

                                    var dupe = disbsEItemMapableLines.Keys.FirstOrDefault(contenderFirstLine => Regex.IsMatch(contenderFirstLine, matchRegex));

                                    if (dupe != null)
                                    {
                                        if (disbsEItemMapableLines[dupe].PreviousYearValue is null)
                                        {
                                            disbsEItemMapableLines[dupe].PreviousYearValue = rowCurrentValue;
                                            disbsEItemMapableLines[dupe].FCPreviousYearValue = rowFcCurrentValue;
                                        }
                                        else
                                        {
                                            disbsEItemMapableLines[dupe].PreviousYearValue += rowCurrentValue;
                                            disbsEItemMapableLines[dupe].FCPreviousYearValue += rowFcCurrentValue;
                                        }
                                    }
                                    else
                                    {
                                        disbsEItemMapableLines[contender] = new DISBSItem()
                                        {
                                            PreviousYearValue = rowCurrentValue,
                                            FCPreviousYearValue = rowFcCurrentValue
                                        };
                                    }
                                }
                            }
                        }
                    }
                }

                // Unmapable (rebate) lines are appended after the template lines. Each becomes a
                // new DISBS_E calculation item and DISBS item with only the current value written,
                // and every one counts in totalDtc, zero or not.
                foreach (var item in disbsEItemUnmapableLines)
                {
                    last_disbs_e_sequence++;

                    // The part after the separator is the display text used for the new line.
                    string[] description =
                      item.Key.Split(new[] { "=_-_=" }, StringSplitOptions.None);

                    CalculationItem disbs_e_calc_item = db.CalculationItem.Create();
                    LogLogic.LogChange(db.TransactionID, disbs_e_calc_item.CalculationItemID, lockInfo.UserID, disbs_e_calc_item, x =>
                    {
                        x.CalculationGroupID = DISBS_E.CalculationGroupID;
                        x.DisplayText = description[1];
                        x.Sequence = last_disbs_e_sequence;
                        x.DateCreated = DateTime.Now;
                        x.DateModified = DateTime.Now;
                        x.CreatedByUserID = lockInfo.UserID;
                        x.ModifiedByUserID = lockInfo.UserID;
                    });

                    DISBSItem disbs_e_item = db.DISBSItem.Create();
                    db.DISBSItem.Add(disbs_e_item);
                    LogLogic.LogChange(db.TransactionID, disbs_e_item.DISBSItemID, lockInfo.UserID, disbs_e_item, x =>
                    {
                        x.CalculationItem = disbs_e_calc_item;
                        x.CalculationGroup = DISBS_E;
                        x.CurrentYearValue = item.Value.CurrentYearValue;
                    });

                    totalDtc += item.Value.CurrentYearValue;
                }

                foreach (var item in disbsEItemMapableLines)
                {
                    // A mapable line with no previous value and a zero current value is not
                    // appended.
                    if (item.Value.PreviousYearValue is null && item.Value.CurrentYearValue == 0) continue;

                    last_disbs_e_sequence++;

                    string[] description = item.Key.Split(new[] { "=_-_=" }, StringSplitOptions.None);

                    CalculationItem disbs_e_calc_item = db.CalculationItem.Create();
                    LogLogic.LogChange(db.TransactionID, disbs_e_calc_item.CalculationItemID, lockInfo.UserID, disbs_e_calc_item, x =>
                    {
                        x.CalculationGroup = DISBS_E;
                        x.DisplayText = description[1];
                        x.Sequence = last_disbs_e_sequence;
                        x.DateCreated = DateTime.Now;
                        x.DateModified = DateTime.Now;
                        x.CreatedByUserID = lockInfo.UserID;
                        x.ModifiedByUserID = lockInfo.UserID;
                    });

                    var disbs_e_item = db.DISBSItem.Create();
                    db.DISBSItem.Add(disbs_e_item);

                    LogLogic.LogChange(db.TransactionID, disbs_e_item.DISBSItemID, lockInfo.UserID, disbs_e_item, x =>
                    {
                        x.CalculationItem = disbs_e_calc_item;
                        x.CalculationGroup = DISBS_E;
                        x.CurrentYearValue = item.Value.CurrentYearValue;
                    });

                    totalDtc += item.Value.CurrentYearValue;
                }

                // A single save covers the view's line changes and its appended rows.
                await db.SaveChangesAsync();
            }

            // Runs once, after all views have been saved.
            await CommentsLogic.CheckValueChange(db, thisTaxPeriod.TaxPeriodID, "DISBS");

            // GLR is recalculated after the DISBS changes are saved.
            GLRHeader thisGLR =
                DatabaseSelector.SelectGLRHeaderByCompanyTaxPeriod(db, thisCalcHeader.CompanyId, taxPeriodId);

            await CalculateGLR(db, thisGLR.GLRHeaderID, lockInfo);

            // Example: totals of 1,234.56 and 1,234.50 differ by 0.06, within 0.07, so the result
            // is true; a difference of 0.08 would give false.
            decimal calculatedTotalIncomeStatement = Math.Round(totalIncomeStatement, disbsCurrentYearDecimalPlaces);
            decimal calculatedTotalDtc = Math.Round(totalDtc, disbsCurrentYearDecimalPlaces);
            var closingBalance = Math.Abs(calculatedTotalIncomeStatement - calculatedTotalDtc) <= 0.07m;

            return closingBalance;
        }

        /// <summary>
        /// The closing-balance line of a liability schedule (CTL_C, RTL_C) in its total column: the
        /// calculation item flagged as the total.
        /// </summary>
        private static bool IsClosingBalanceAndTotalColumn(CalculationItem calculationItem) => calculationItem.IsTotal;

        /// <summary>
        /// The closing balance of the rebates group (CTC_M): its group-level line (no calculation item)
        /// in the total column (no income category, or the placeholder category -1000 that
        /// SetupFakeIncomeCategoryIfRequired gives every item).
        /// </summary>
        private static bool IsClosingBalanceAndTotalColumn(CTCItem ctcItem) => ctcItem.CalculationGroup?.GroupCode == "CTC_M"
            && ctcItem.CalculationItemID == null && (ctcItem.CompanyIncomeCategoryID == null || ctcItem.CompanyIncomeCategoryID == -1000);
    }
}
