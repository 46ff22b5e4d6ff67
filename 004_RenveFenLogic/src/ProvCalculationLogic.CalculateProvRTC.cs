/*
 * Recomputes the royalty (RTC) rows of one provisional calculation header and persists the
 * results. CalculateProvRTC loads the header, tax year, company, income categories and the CTC and
 * RTC item lists, then buckets the items by estimation type and by RTCIncomeType. For each bucket
 * it works through the RTC groups in a fixed order, because later groups combine the rows of
 * earlier ones or of CTC groups: A to I, then the J royalty figures from RoyaltyCalculation, then
 * the K balancing rows. Two CalculationLogic.CalculateCapex passes then fill the L, M and K capex
 * rows. One SaveChangesAsync stores everything, and a change to any royalty figure reruns
 * CalculateProvisional.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using RenveFen.Utilities;
using RenveFen.Utilities.Exceptions;
using static RenveFen.Logic.CalculationLogic;
using static RenveFen.Logic.RTCLogic;

namespace RenveFen.Logic
{
    public static partial class ProvCalculationLogic
    {
        /// <summary>
        /// Returns with nothing changed when the header is approved, its tax year does not use the
        /// current year, the company does not use royalties, or no income category has IsRefined
        /// set. Otherwise every write goes through SetRTCItem or LogLogic.LogChange and is saved
        /// once at the end. The save flag is set only by the J royalty rows and the stored net
        /// royalty totals, so the provisional recalculation runs only when one of those reports a
        /// change.
        /// </summary>
        public static async Task CalculateProvRTC(IRenveFenDbContext db, int provHeaderID, LockInfo lockInfo, bool skipDesignatedEntityCalc = false)
        {
            // The header supplies the calculation state, the tax period and the optional GroupID
            // used below. Each following lookup depends on an ID read from the previous entity.
            var provHeader = await DatabaseSelector.SelectProvHeader(db, provHeaderID);

            // Approved calculations are frozen. Returning here skips every write, the save and the
            // follow-on calculations.
            if (DatabaseSelector.SelectCalculationState(db, provHeader.CalculationStateID).StateName == "Approved")
            {
                return;
            }

            ProvTaxPeriod provTaxPeriod = DatabaseSelector.SelectProvTaxPeriod(db, provHeader.ProvTaxPeriodID);
            ProvTaxYear provTaxYear = DatabaseSelector.SelectProvTaxYear(db, provTaxPeriod.ProvTaxYearID);

            // Without UseCurrentYear there is nothing to calculate, and the method leaves without
            // loading items or touching the context.
            if (!provTaxYear.UseCurrentYear)
            {
                return;
            }

            Company company = await DatabaseSelector.SelectCompany(db, provTaxYear.CompanyID);

            // Companies that do not use royalties have no RTC rows to fill, so the whole
            // calculation is skipped.
            if (!company.UseRoyalty)
            {
                return;
            }

            // coList decides which companies get a CapexCalcData slot further down. Every company
            // that owns a category in cicList must appear here, or the FirstOrDefault lookup that
            // builds capex inputs returns null.
            List<Company> coList = new List<Company>();

            // A division that belongs to a group takes all companies of that header and group. A
            // division without a group, or any other company, is calculated on its own.
            if (company.IsCompanyDivision(provTaxYear))
            {
                if (provHeader.GroupID != null)
                    coList = FetchHelper.SelectCompaniesByProvHeaderAndGroup(db, provHeaderID, provHeader.GroupID.Value);
                else
                    coList.Add(company);
            }
            else
                coList.Add(company);

            // All income categories of the header. They are used both to split items by refined or
            // unrefined type and to check HasMiningIncome and MineNumber per category.
            List<CompanyIncomeCategory> cicList = FetchHelper.SelectIncomeCategoriesByProvHeader(db, provHeaderID);

            // If no category has IsRefined set, no category can be classed as refined or
            // unrefined, so the method returns before any work.
            if (!cicList.Any(cic => cic.IsRefined != null))
                return;

            // decimalPlaceLimit is the precision for nearly every Math.Round below. Changing it
            // changes each stored row and total.
            int decimalPlaceLimit = await GlobalLogic.GetDecimalPlaces(db);
            await GlobalLogic.GetPercentageDecimalPlaces(db);
            // A null limit becomes 0 when it is passed to RoyaltyCalculation through
            // GetValueOrDefault.
            int? royaltyPercentageDecimalPlaceLimit = await GlobalLogic.GetPercentageDecimalPlaceLimitForRoyalties(db);
            // Decides whether CalculateCapex receives 180 or null in both capex passes, based on
            // whether this header was created after the version the helper checks for.
            bool wasProvCalcCreatedAfterSpecifiedVersion = VersionHelper.WasProvCalcCreatedAfterSpecifiedVersion(db, provHeader, 180);

            List<ProvEstimationType> estimationTypeList = DatabaseSelector.SelectAllProvEstimationTypes(db);
            // The global value rows are tracked because the royalty percentages and net royalty
            // totals are written back to them through LogLogic.LogChange.
            List<ProvRTCGlobalValue> provRoyaltyGlobalValueList = DatabaseSelector.TrackProvRTCGlobalValuesForProvHeader(db, provHeaderID);
            List<ProvCTCItem> provCTCItemList = DatabaseSelector.SelectProvCTCItemsForProvHeader(db, provHeaderID);
            List<CalculationGroup> ctcGroupList = FetchHelper.SelectCalculationGroupsProvCTCByHeader(db, provHeaderID);
            List<CalculationItem> ctcItemList = FetchHelper.SelectCalculationItemsProvCTCByHeader(db, provHeaderID);
            // RTC items are loaded as tracked entities, so the values SetRTCItem writes are
            // persisted by the single SaveChangesAsync at the end.
            List<ProvRTCItem> provRTCItemList = DatabaseSelector.TrackProvRTCItemsForProvHeader(db, provHeaderID);
            List<CalculationGroup> rtcGroupList = FetchHelper.SelectCalculationGroupsProvRTCByProvHeader(db, provHeaderID);
            List<CalculationItem> rtcItemList = FetchHelper.SelectCalculationItemsProvRTCByProvHeader(db, provHeaderID);

            // Three lookups built here drive the loops below: category IDs per income type, and
            // RTC or CTC items per estimation type and income type.
            Dictionary<RTCIncomeType, List<int>> coRtcSplit = new Dictionary<RTCIncomeType, List<int>>();
            Dictionary<ProvEstimationType, Dictionary<RTCIncomeType, List<ProvRTCItem>>> rtcItemSplit = new Dictionary<ProvEstimationType, Dictionary<RTCIncomeType, List<ProvRTCItem>>>();
            Dictionary<ProvEstimationType, Dictionary<RTCIncomeType, List<ProvCTCItem>>> ctcItemSplit = new Dictionary<ProvEstimationType, Dictionary<RTCIncomeType, List<ProvCTCItem>>>();

            foreach (RTCIncomeType incomeType in MiscUtils.GetEnumEnumerable<RTCIncomeType>())
            {
                coRtcSplit[incomeType] = new List<int>();
            }

            // Every estimation type gets a list for every income type before the bucketing loop,
            // so the AddRange calls there never hit a missing key, even for combinations that end
            // up empty.
            foreach (ProvEstimationType estimationType in estimationTypeList)
            {
                rtcItemSplit[estimationType] = new Dictionary<RTCIncomeType, List<ProvRTCItem>>();
                ctcItemSplit[estimationType] = new Dictionary<RTCIncomeType, List<ProvCTCItem>>();

                foreach (RTCIncomeType incomeType in MiscUtils.GetEnumEnumerable<RTCIncomeType>())
                {
                    ctcItemSplit[estimationType][incomeType] = new List<ProvCTCItem>();
                    rtcItemSplit[estimationType][incomeType] = new List<ProvRTCItem>();
                }
            }

            // The helper's result replaces the dictionary filled just above. Each later loop
            // indexes it by every RTCIncomeType value, so the result must contain a key for each
            // enum member, even one with an empty list.
            coRtcSplit = RTCLogic.GetRoyaltyCICIDSplit(cicList);

            // Items grouped by estimation type only. The split lists are built from these, and the
            // capex inputs read them directly by company, group and category.
            var filteredRTCItemDict = new Dictionary<ProvEstimationType, List<ProvRTCItem>>();
            var filteredCTCItemDict = new Dictionary<ProvEstimationType, List<ProvCTCItem>>();

            foreach (ProvEstimationType estimationType in estimationTypeList)
            {
                filteredCTCItemDict[estimationType] = EnumerableFilter.FilterItemsByEstimationType(provCTCItemList, estimationType.ProvEstimationTypeID);
                filteredRTCItemDict[estimationType] = EnumerableFilter.FilterItemsByEstimationType(provRTCItemList, estimationType.ProvEstimationTypeID);
            }

            // Buckets items by income type through category membership. If the refined list holds
            // category 12, every item of category 12 for that estimation type lands in the refined
            // bucket. Items whose category is in no list are left out of every bucket.
            foreach (ProvEstimationType estimationType in estimationTypeList)
            {
                foreach (RTCIncomeType incomeType in MiscUtils.GetEnumEnumerable<RTCIncomeType>())
                {
                    foreach (int companyCategoryID in coRtcSplit[incomeType])
                    {
                        var ctcDetailItems = filteredCTCItemDict[estimationType].Where(x => x.CompanyIncomeCategoryID == companyCategoryID);
                        ctcItemSplit[estimationType][incomeType].AddRange(ctcDetailItems);

                        var rtcDetailItems = filteredRTCItemDict[estimationType].Where(x => x.CompanyIncomeCategoryID == companyCategoryID);
                        rtcItemSplit[estimationType][incomeType].AddRange(rtcDetailItems);
                    }
                }
            }

            // capexCalcData is reused by both capex passes: the second pass adds
            // ProvCalculationValue amounts onto the same objects the first pass filled with
            // CalculationValue amounts.
            var capexCalcData = new Dictionary<ProvEstimationType, Dictionary<RTCIncomeType, List<CapexCalcData>>>();

            var capexData = new Dictionary<ProvEstimationType, Dictionary<RTCIncomeType, CapexData>>();
            var fcCapexData = new Dictionary<ProvEstimationType, Dictionary<RTCIncomeType, CapexData>>();

            // Becomes true only when SetRTCItem reports a change on a J royalty row or when a
            // stored net royalty total differs from the new one. It decides whether
            // CalculateProvisional runs at the end.
            bool save = false;

            // Groups are found by their code. The CTC groups B, C and T feed RTC E items 2 and 3,
            // and item sequence 1 of CTC_T is the source of E item 2.
            var ctcGroupB = EnumerableFilter.FilterByCode(ctcGroupList, "CTC_B");
            var ctcGroupC = EnumerableFilter.FilterByCode(ctcGroupList, "CTC_C");
            var ctcGroupT = EnumerableFilter.FilterByCode(ctcGroupList, "CTC_T");
            var ctcTItemOne = EnumerableFilter.FilterBySequence(EnumerableFilter.FilterByGroup(ctcItemList, ctcGroupT.CalculationGroupID), 1);

            // Group E has four fixed items at sequences 1 to 4. The items with higher sequences
            // are detail lines whose totals become E item 4.
            var rtcGroupE = EnumerableFilter.FilterByCode(rtcGroupList, "RTC_E");
            var rtcGroupEItems = EnumerableFilter.FilterByGroup(rtcItemList, rtcGroupE.CalculationGroupID);
            var rtcGroupEItemOne = EnumerableFilter.FilterBySequence(rtcGroupEItems, 1);
            var rtcGroupEItemTwo = EnumerableFilter.FilterBySequence(rtcGroupEItems, 2);
            var rtcGroupEItemThree = EnumerableFilter.FilterBySequence(rtcGroupEItems, 3);
            var rtcGroupEItemFour = EnumerableFilter.FilterBySequence(rtcGroupEItems, 4);
            // Any E item with Sequence above 4 counts, so an added detail line is included in the
            // item-4 total automatically.
            var rtcGroupEItemsRest = rtcGroupEItems.Where(ci => ci.Sequence > 4).ToList();

            var rtcGroupF = EnumerableFilter.FilterByCode(rtcGroupList, "RTC_F");
            var rtcGroupG = EnumerableFilter.FilterByCode(rtcGroupList, "RTC_G");
            var rtcGroupJ = EnumerableFilter.FilterByCode(rtcGroupList, "RTC_J");
            var rtcItemList_J = EnumerableFilter.FilterByGroup(rtcItemList, rtcGroupJ.CalculationGroupID);

            // J items are found by their exact display text. If an item's text is changed, the
            // lookup no longer finds that item.
            var rtcGroupJItemPercentageExcludingMin = EnumerableFilter.FilterByDisplayText(rtcItemList_J, "Royalty percentage excluding minimum");
            var rtcGroupJItemPercentage = EnumerableFilter.FilterByDisplayText(rtcItemList_J, "Royalty percentage");
            var rtcGroupJItemGrossROGRWithoutCompanyAdj = EnumerableFilter.FilterByDisplayText(rtcItemList_J, "Gross sales @ royalty percentage");
            var rtcGroupJItemRO = EnumerableFilter.FilterByDisplayText(rtcItemList_J, "Royalty expense");
            var rtcGroupJItemROR = EnumerableFilter.FilterByDisplayText(rtcItemList_J, "Less royalty expense recouped");
            var rtcGroupJItemRNE = EnumerableFilter.FilterByDisplayText(rtcItemList_J, "Royalty net expense");
            var rtcGroupJItemCA = EnumerableFilter.FilterByDisplayText(rtcItemList_J, "Add company royalty adjustment");
            var rtcGroupK = EnumerableFilter.FilterByCode(rtcGroupList, "RTC_K");
            var rtcGroupL = EnumerableFilter.FilterByCode(rtcGroupList, "RTC_L");
            var rtcGroupM = EnumerableFilter.FilterByCode(rtcGroupList, "RTC_M");

            db.ProvRTCItem.Where(x => x.CalculationGroupID == rtcGroupK.CalculationGroupID).ToList();
            db.CalculationItem.Where(x => x.CalculationGroupID == rtcGroupK.CalculationGroupID).ToList();

            // SingleOrDefault gives null when no K item has that sequence and throws when two do.
            // Sequences 5, 6 and 7 receive the current-year balancing copy, capex utilised and
            // closing capex.
            var rtcGroupKItemCurrentFY = EnumerableFilter.FilterByGroup(rtcItemList, rtcGroupK.CalculationGroupID).SingleOrDefault(ci => ci.Sequence == 5);
            var rtcGroupKItemPreviousFY = EnumerableFilter.FilterByGroup(rtcItemList, rtcGroupK.CalculationGroupID).SingleOrDefault(ci => ci.Sequence == 6);
            var rtcGroupKItemCarriedForwardCurrent = EnumerableFilter.FilterByGroup(rtcItemList, rtcGroupK.CalculationGroupID).SingleOrDefault(ci => ci.Sequence == 7);
            // Sequence 1 of groups L and M is the detail item that receives the capex item values.
            var rtcGroupLItemIncome = EnumerableFilter.FilterByGroup(rtcItemList, rtcGroupL.CalculationGroupID).SingleOrDefault(ci => ci.Sequence == 1);
            var rtcGroupMItemIncome = EnumerableFilter.FilterByGroup(rtcItemList, rtcGroupM.CalculationGroupID).SingleOrDefault(ci => ci.Sequence == 1);

            // Each pair holds a CalculationValue total and a ProvCalculationValue total, per
            // estimation type and income type. The keys are created inside the main loop before
            // each total is written.
            var royaltyExpenseTotal = new Dictionary<ProvEstimationType, Dictionary<RTCIncomeType, decimal>>();
            var provRoyaltyExpenseTotal = new Dictionary<ProvEstimationType, Dictionary<RTCIncomeType, decimal>>();

            var rtcItemTotalIncome = new Dictionary<ProvEstimationType, Dictionary<RTCIncomeType, decimal>>();
            var provRTCItemTotalIncome = new Dictionary<ProvEstimationType, Dictionary<RTCIncomeType, decimal>>();

            var grossRO = new Dictionary<ProvEstimationType, Dictionary<RTCIncomeType, decimal>>();
            var provGrossRO = new Dictionary<ProvEstimationType, Dictionary<RTCIncomeType, decimal>>();

            var rtcGroupCTotal = new Dictionary<ProvEstimationType, Dictionary<RTCIncomeType, decimal>>();
            var provRTCGroupCTotalIncome = new Dictionary<ProvEstimationType, Dictionary<RTCIncomeType, decimal>>();

            var totalRTCGroupAIncome = new Dictionary<ProvEstimationType, Dictionary<RTCIncomeType, decimal>>();
            var provTotalRTCGroupAIncome = new Dictionary<ProvEstimationType, Dictionary<RTCIncomeType, decimal>>();

            var rtcItemTotalIncomeLessRTCItem1 = new Dictionary<ProvEstimationType, Dictionary<RTCIncomeType, decimal>>();
            var provRTCItemTotalIncomeLessRTCItem1 = new Dictionary<ProvEstimationType, Dictionary<RTCIncomeType, decimal>>();

            var rtcItemTotalIncomeLessRTCItem2 = new Dictionary<ProvEstimationType, Dictionary<RTCIncomeType, decimal>>();
            var provRTCItemTotalIncomeLessRTCItem2 = new Dictionary<ProvEstimationType, Dictionary<RTCIncomeType, decimal>>();

            var rtcItemTotalIncomeLessRTCItem3 = new Dictionary<ProvEstimationType, Dictionary<RTCIncomeType, decimal>>();
            var provRTCItemTotalIncomeLessRTCItem3 = new Dictionary<ProvEstimationType, Dictionary<RTCIncomeType, decimal>>();

            var rtcItemTotalIncomeLessRTCItem4 = new Dictionary<ProvEstimationType, Dictionary<RTCIncomeType, decimal>>();
            var provRTCItemTotalIncomeLessRTCItem4 = new Dictionary<ProvEstimationType, Dictionary<RTCIncomeType, decimal>>();

            var provBalancingRecordExpenditure = new Dictionary<ProvEstimationType, Dictionary<RTCIncomeType, decimal>>();
            var provBalancingRecordExpenditurePy = new Dictionary<ProvEstimationType, Dictionary<RTCIncomeType, decimal>>();

            var rtcGroupGTotal = new Dictionary<ProvEstimationType, Dictionary<RTCIncomeType, decimal>>();
            var provRTCGroupGTotalIncome = new Dictionary<ProvEstimationType, Dictionary<RTCIncomeType, decimal>>();

            var rtcGroupHTotal = new Dictionary<ProvEstimationType, Dictionary<RTCIncomeType, decimal>>();
            var provRTCGroupHTotalIncome = new Dictionary<ProvEstimationType, Dictionary<RTCIncomeType, decimal>>();

            var usedBalancingAmountAdjustments = new Dictionary<ProvEstimationType, Dictionary<RTCIncomeType, decimal>>();
            var usedBalancingAmounts = new Dictionary<ProvEstimationType, Dictionary<RTCIncomeType, decimal>>();

            // Main loop, run once per estimation type. The inner per-income-type loop fills groups
            // A to K, and the three loops after it run the capex passes and write groups L, M and
            // K.
            foreach (var estimationType in estimationTypeList)
            {
                royaltyExpenseTotal[estimationType] = new Dictionary<RTCIncomeType, decimal>();
                provRoyaltyExpenseTotal[estimationType] = new Dictionary<RTCIncomeType, decimal>();

                rtcItemTotalIncome[estimationType] = new Dictionary<RTCIncomeType, decimal>();
                provRTCItemTotalIncome[estimationType] = new Dictionary<RTCIncomeType, decimal>();
                grossRO[estimationType] = new Dictionary<RTCIncomeType, decimal>();
                provGrossRO[estimationType] = new Dictionary<RTCIncomeType, decimal>();

                rtcGroupCTotal[estimationType] = new Dictionary<RTCIncomeType, decimal>();
                provRTCGroupCTotalIncome[estimationType] = new Dictionary<RTCIncomeType, decimal>();

                totalRTCGroupAIncome[estimationType] = new Dictionary<RTCIncomeType, decimal>();
                provTotalRTCGroupAIncome[estimationType] = new Dictionary<RTCIncomeType, decimal>();

                rtcItemTotalIncomeLessRTCItem1[estimationType] = new Dictionary<RTCIncomeType, decimal>();
                provRTCItemTotalIncomeLessRTCItem1[estimationType] = new Dictionary<RTCIncomeType, decimal>();

                rtcItemTotalIncomeLessRTCItem2[estimationType] = new Dictionary<RTCIncomeType, decimal>();
                provRTCItemTotalIncomeLessRTCItem2[estimationType] = new Dictionary<RTCIncomeType, decimal>();

                rtcItemTotalIncomeLessRTCItem3[estimationType] = new Dictionary<RTCIncomeType, decimal>();
                provRTCItemTotalIncomeLessRTCItem3[estimationType] = new Dictionary<RTCIncomeType, decimal>();

                rtcItemTotalIncomeLessRTCItem4[estimationType] = new Dictionary<RTCIncomeType, decimal>();
                provRTCItemTotalIncomeLessRTCItem4[estimationType] = new Dictionary<RTCIncomeType, decimal>();

                provBalancingRecordExpenditure[estimationType] = new Dictionary<RTCIncomeType, decimal>();
                provBalancingRecordExpenditurePy[estimationType] = new Dictionary<RTCIncomeType, decimal>();

                rtcGroupGTotal[estimationType] = new Dictionary<RTCIncomeType, decimal>();
                provRTCGroupGTotalIncome[estimationType] = new Dictionary<RTCIncomeType, decimal>();

                rtcGroupHTotal[estimationType] = new Dictionary<RTCIncomeType, decimal>();
                provRTCGroupHTotalIncome[estimationType] = new Dictionary<RTCIncomeType, decimal>();

                usedBalancingAmountAdjustments[estimationType] = new Dictionary<RTCIncomeType, decimal>();
                usedBalancingAmounts[estimationType] = new Dictionary<RTCIncomeType, decimal>();

                capexData[estimationType] = new Dictionary<RTCIncomeType, CapexData>();
                fcCapexData[estimationType] = new Dictionary<RTCIncomeType, CapexData>();
                // Everything inside reads only this estimation type's and income type's bucket,
                // except the K group item list, which is the full calculation item list.
                foreach (RTCIncomeType incomeType in MiscUtils.GetEnumEnumerable<RTCIncomeType>())
                {
                    decimal temp;
                    decimal temp1;
                    var rtcGroupA = EnumerableFilter.FilterByCode(rtcGroupList, "RTC_A");

                    royaltyExpenseTotal[estimationType][incomeType] = decimal.Zero;
                    provRoyaltyExpenseTotal[estimationType][incomeType] = decimal.Zero;

                    decimal currYearTemp = decimal.Zero;
                    decimal prevYearTemp = decimal.Zero;

                    // Group A is only totalled, never written. Each item is rounded before it is
                    // added. With 2 places, 1.005 and 2.004 round to 1.00 and 2.00 under the
                    // default to-even midpoint rule, giving 3.00, while rounding the raw sum 3.009
                    // would give 3.01.
                    var rtcItemListFilteredRTCGroupA = EnumerableFilter.FilterGroupLevelIncomeCategoryRowItemsAllCompanies(rtcItemSplit[estimationType][incomeType], rtcGroupA.CalculationGroupID);
                    foreach (var item in rtcItemListFilteredRTCGroupA)
                    {
                        temp = Math.Round(item.CalculationValue, decimalPlaceLimit);
                        temp1 = Math.Round(item.ProvCalculationValue, decimalPlaceLimit);

                        currYearTemp += temp;
                        prevYearTemp += temp1;
                    }

                    royaltyExpenseTotal[estimationType][incomeType] = Math.Round(currYearTemp, decimalPlaceLimit);
                    provRoyaltyExpenseTotal[estimationType][incomeType] = Math.Round(prevYearTemp, decimalPlaceLimit);

                    currYearTemp = default(decimal);
                    prevYearTemp = default(decimal);

                    // Despite its name, this variable holds the RTC_B group. Group B rows, and the
                    // E item 1 rows that copy them, are looked up through it.
                    var rtcItemGroupFItem = EnumerableFilter.FilterByCode(rtcGroupList, "RTC_B");
                    rtcItemTotalIncome[estimationType][incomeType] = decimal.Zero;
                    provRTCItemTotalIncome[estimationType][incomeType] = decimal.Zero;

                    var currYearTemp1 = decimal.Zero;
                    var prevYearTemp1 = decimal.Zero;

                    // Each B row's value is the sum of that company's and category's B column
                    // items. The income totals add the unrounded column values and are rounded
                    // only once after the loop.
                    var rtcItemListFilteredRTCGroupB = EnumerableFilter.FilterGroupLevelIncomeCategoryRowItemsAllCompanies(rtcItemSplit[estimationType][incomeType], rtcItemGroupFItem.CalculationGroupID);
                    foreach (var item in rtcItemListFilteredRTCGroupB)
                    {
                        var itemTempCurr = decimal.Zero;
                        var itemTempPrev = decimal.Zero;

                        // Only columns of the same company, group and category as the row are
                        // summed, so rows of other categories in the bucket do not mix in.
                        var rtcItemListFilteredRTCGroupBColumnItems = EnumerableFilter.FilterGroupLevelIncomeCategoryColumnItems(rtcItemSplit[estimationType][incomeType], item.CompanyID.Value, rtcItemGroupFItem.CalculationGroupID, item.CompanyIncomeCategoryID);
                        foreach (var item1 in rtcItemListFilteredRTCGroupBColumnItems)
                        {
                            temp = item1.CalculationValue;
                            temp1 = item1.ProvCalculationValue;

                            itemTempCurr += temp;
                            itemTempPrev += temp1;

                            currYearTemp1 += temp;
                            prevYearTemp1 += temp1;
                        }

                        // MiscUtils.Round is called by reference on the CalculationValue sum
                        // before it is passed to SetRTCItem.
                        MiscUtils.Round(ref itemTempCurr, decimalPlaceLimit);

                        SetRTCItem(item, estimationType, itemTempCurr, itemTempPrev);
                    }

                    rtcItemTotalIncome[estimationType][incomeType] = Math.Round(currYearTemp1, decimalPlaceLimit);
                    provRTCItemTotalIncome[estimationType][incomeType] = Math.Round(prevYearTemp1, decimalPlaceLimit);

                    var rtcGroupCFilterGroup = EnumerableFilter.FilterByCode(rtcGroupList, "RTC_C");
                    grossRO[estimationType][incomeType] = decimal.Zero;
                    provGrossRO[estimationType][incomeType] = decimal.Zero;

                    currYearTemp1 = default(decimal);
                    prevYearTemp1 = default(decimal);

                    // Group C row = group A row + group B row for the same company and category,
                    // rounded. With 2 places, A = 100.004 and B = 50.003 give 150.007, stored as
                    // 150.01.
                    var rtcItemListFilteredRTCGroupC = EnumerableFilter.FilterGroupLevelIncomeCategoryRowItemsAllCompanies(rtcItemSplit[estimationType][incomeType], rtcGroupCFilterGroup.CalculationGroupID);
                    foreach (var item in rtcItemListFilteredRTCGroupC)
                    {
                        // FilterGroupLevelIncomeCategoryItem picks the single group-level row for
                        // a company, group and category. Both lookups must find a row, because
                        // their values are read directly.
                        var rtcGroupAFilteredRtcItemListCompanyIncomeCategory = EnumerableFilter.FilterGroupLevelIncomeCategoryItem(rtcItemSplit[estimationType][incomeType], item.CompanyID.Value, rtcGroupA.CalculationGroupID, item.CompanyIncomeCategoryID);
                        var rtcGroupBFilteredRtcItemListCompanyIncomeCategory = EnumerableFilter.FilterGroupLevelIncomeCategoryItem(rtcItemSplit[estimationType][incomeType], item.CompanyID.Value, rtcItemGroupFItem.CalculationGroupID, item.CompanyIncomeCategoryID);

                        temp = Math.Round((rtcGroupAFilteredRtcItemListCompanyIncomeCategory.CalculationValue + rtcGroupBFilteredRtcItemListCompanyIncomeCategory.CalculationValue), decimalPlaceLimit);
                        temp1 = Math.Round((rtcGroupAFilteredRtcItemListCompanyIncomeCategory.ProvCalculationValue + rtcGroupBFilteredRtcItemListCompanyIncomeCategory.ProvCalculationValue), decimalPlaceLimit);

                        currYearTemp1 += temp;
                        prevYearTemp1 += temp1;

                        SetRTCItem(item, estimationType, temp, temp1);
                    }

                    grossRO[estimationType][incomeType] = Math.Round(currYearTemp1, decimalPlaceLimit);
                    provGrossRO[estimationType][incomeType] = Math.Round(prevYearTemp1, decimalPlaceLimit);

                    var rtcGroupDFilterGroup = EnumerableFilter.FilterByCode(rtcGroupList, "RTC_D");
                    var ctcGroupAItemCae = EnumerableFilter.FilterByCode(ctcGroupList, "CTC_A");
                    rtcGroupCTotal[estimationType][incomeType] = decimal.Zero;
                    provRTCGroupCTotalIncome[estimationType][incomeType] = decimal.Zero;

                    currYearTemp1 = default(decimal);
                    prevYearTemp1 = default(decimal);

                    // Group D rows copy the CTC group A row of the same company and category,
                    // rounded. This is where the CTC calculation enters the royalty figures.
                    var rtcItemListFilteredRTCGroupD = EnumerableFilter.FilterGroupLevelIncomeCategoryRowItemsAllCompanies(rtcItemSplit[estimationType][incomeType], rtcGroupDFilterGroup.CalculationGroupID);
                    foreach (var item in rtcItemListFilteredRTCGroupD)
                    {
                        var ctcGroupAFilteredCTCItemGroupCompanyIncomeCategory = EnumerableFilter.FilterGroupLevelIncomeCategoryItem(ctcItemSplit[estimationType][incomeType], item.CompanyID.Value, ctcGroupAItemCae.CalculationGroupID, item.CompanyIncomeCategoryID);

                        temp = Math.Round(ctcGroupAFilteredCTCItemGroupCompanyIncomeCategory.CalculationValue, decimalPlaceLimit);
                        temp1 = Math.Round(ctcGroupAFilteredCTCItemGroupCompanyIncomeCategory.ProvCalculationValue, decimalPlaceLimit);

                        currYearTemp1 += temp;
                        prevYearTemp1 += temp1;

                        SetRTCItem(item, estimationType, temp, temp1);
                    }

                    rtcGroupCTotal[estimationType][incomeType] = Math.Round(currYearTemp1, decimalPlaceLimit);
                    provRTCGroupCTotalIncome[estimationType][incomeType] = Math.Round(prevYearTemp1, decimalPlaceLimit);

                    // Per-category running sums of E items 1 to 4, later added to the D row to
                    // give group F. Item 1 creates each key by assignment. Items 2 to 4 add with
                    // +=, so any category that has an item 2, 3 or 4 row must also have an item 1
                    // row.
                    Dictionary<int, decimal> reducedRTCEItemTotals = new Dictionary<int, decimal>();
                    Dictionary<int, decimal> provURTCEItemTotals = new Dictionary<int, decimal>();

                    rtcItemTotalIncomeLessRTCItem1[estimationType][incomeType] = decimal.Zero;
                    provRTCItemTotalIncomeLessRTCItem1[estimationType][incomeType] = decimal.Zero;

                    currYearTemp = default(decimal);
                    prevYearTemp = default(decimal);

                    // E item 1 copies the group B row of the same company and category without
                    // rounding.
                    var rtcItemListFilteredRTCGroupEItemRows = EnumerableFilter.FilterItemLevelIncomeCategoryRowItemsAllCompanies(rtcItemSplit[estimationType][incomeType], rtcGroupE.CalculationGroupID, rtcGroupEItemOne.CalculationItemID);
                    foreach (var item in rtcItemListFilteredRTCGroupEItemRows)
                    {
                        var rtcItemListFilteredRTCGroupEItemOneFilteredRTCGroupB = EnumerableFilter.FilterGroupLevelIncomeCategoryItem(rtcItemSplit[estimationType][incomeType], item.CompanyID.Value, rtcItemGroupFItem.CalculationGroupID, item.CompanyIncomeCategoryID);

                        currYearTemp1 = rtcItemListFilteredRTCGroupEItemOneFilteredRTCGroupB.CalculationValue;
                        prevYearTemp1 = rtcItemListFilteredRTCGroupEItemOneFilteredRTCGroupB.ProvCalculationValue;

                        reducedRTCEItemTotals[item.CompanyIncomeCategoryID.Value] = currYearTemp1;
                        provURTCEItemTotals[item.CompanyIncomeCategoryID.Value] = prevYearTemp1;

                        currYearTemp += currYearTemp1;
                        prevYearTemp += prevYearTemp1;

                        SetRTCItem(item, estimationType, currYearTemp1, prevYearTemp1);
                    }

                    rtcItemTotalIncomeLessRTCItem1[estimationType][incomeType] = Math.Round(currYearTemp, decimalPlaceLimit);
                    provRTCItemTotalIncomeLessRTCItem1[estimationType][incomeType] = Math.Round(prevYearTemp, decimalPlaceLimit);

                    rtcItemTotalIncomeLessRTCItem2[estimationType][incomeType] = decimal.Zero;
                    provRTCItemTotalIncomeLessRTCItem2[estimationType][incomeType] = decimal.Zero;

                    currYearTemp = default(decimal);
                    prevYearTemp = default(decimal);

                    var rtcItemListFilteredRTCGroupEItemRows1 = EnumerableFilter.FilterItemLevelIncomeCategoryRowItemsAllCompanies(rtcItemSplit[estimationType][incomeType], rtcGroupE.CalculationGroupID, rtcGroupEItemTwo.CalculationItemID);
                    foreach (var item in rtcItemListFilteredRTCGroupEItemRows1)
                    {
                        // E item 2 takes the CTC_T item-1 detail value of the same company and
                        // category.
                        var ctcItemListFilteredCTCGroupCItemDetails = EnumerableFilter.FilterDetailItem(ctcItemSplit[estimationType][incomeType], item.CompanyID.Value, ctcGroupT.CalculationGroupID, ctcTItemOne.CalculationItemID, item.CompanyIncomeCategoryID);

                        currYearTemp1 = ctcItemListFilteredCTCGroupCItemDetails.CalculationValue;
                        prevYearTemp1 = ctcItemListFilteredCTCGroupCItemDetails.ProvCalculationValue;

                        reducedRTCEItemTotals[item.CompanyIncomeCategoryID.Value] += currYearTemp1;
                        provURTCEItemTotals[item.CompanyIncomeCategoryID.Value] += prevYearTemp1;

                        currYearTemp += currYearTemp1;
                        prevYearTemp += prevYearTemp1;

                        SetRTCItem(item, estimationType, currYearTemp1, prevYearTemp1);
                    }

                    rtcItemTotalIncomeLessRTCItem2[estimationType][incomeType] = Math.Round(currYearTemp, decimalPlaceLimit);
                    provRTCItemTotalIncomeLessRTCItem2[estimationType][incomeType] = Math.Round(prevYearTemp, decimalPlaceLimit);

                    rtcItemTotalIncomeLessRTCItem3[estimationType][incomeType] = decimal.Zero;
                    provRTCItemTotalIncomeLessRTCItem3[estimationType][incomeType] = decimal.Zero;

                    currYearTemp = default(decimal);
                    prevYearTemp = default(decimal);

                    // E item 3 is the rounded sum of the CTC_B and CTC_C rows. With 2 places,
                    // 40.006 and 9.001 give 49.007, stored as 49.01.
                    var rtcItemListFilteredRTCGroupEItemRows2 = EnumerableFilter.FilterItemLevelIncomeCategoryRowItemsAllCompanies(rtcItemSplit[estimationType][incomeType], rtcGroupE.CalculationGroupID, rtcGroupEItemThree.CalculationItemID);
                    foreach (var item in rtcItemListFilteredRTCGroupEItemRows2)
                    {
                        var ctcItemListFilteredCTCGroupCItemDetail1 = EnumerableFilter.FilterGroupLevelIncomeCategoryItem(ctcItemSplit[estimationType][incomeType], item.CompanyID.Value, ctcGroupB.CalculationGroupID, item.CompanyIncomeCategoryID);
                        var ctcItemListFilteredCTCGroupCItemDetail2 = EnumerableFilter.FilterGroupLevelIncomeCategoryItem(ctcItemSplit[estimationType][incomeType], item.CompanyID.Value, ctcGroupC.CalculationGroupID, item.CompanyIncomeCategoryID);

                        currYearTemp1 = Math.Round(ctcItemListFilteredCTCGroupCItemDetail1.CalculationValue + ctcItemListFilteredCTCGroupCItemDetail2.CalculationValue, decimalPlaceLimit);
                        prevYearTemp1 = Math.Round(ctcItemListFilteredCTCGroupCItemDetail1.ProvCalculationValue + ctcItemListFilteredCTCGroupCItemDetail2.ProvCalculationValue, decimalPlaceLimit);

                        reducedRTCEItemTotals[item.CompanyIncomeCategoryID.Value] += currYearTemp1;
                        provURTCEItemTotals[item.CompanyIncomeCategoryID.Value] += prevYearTemp1;

                        currYearTemp += currYearTemp1;
                        prevYearTemp += prevYearTemp1;

                        SetRTCItem(item, estimationType, currYearTemp1, prevYearTemp1);
                    }

                    rtcItemTotalIncomeLessRTCItem3[estimationType][incomeType] = Math.Round(currYearTemp, decimalPlaceLimit);
                    provRTCItemTotalIncomeLessRTCItem3[estimationType][incomeType] = Math.Round(prevYearTemp, decimalPlaceLimit);

                    // ebitTotals sums all E detail items with Sequence above 4 for each category,
                    // and that sum becomes the E item 4 row.
                    Dictionary<int, decimal> ebitTotals = new Dictionary<int, decimal>();
                    Dictionary<int, decimal> provEBITTotals = new Dictionary<int, decimal>();

                    rtcItemTotalIncomeLessRTCItem4[estimationType][incomeType] = decimal.Zero;
                    provRTCItemTotalIncomeLessRTCItem4[estimationType][incomeType] = decimal.Zero;

                    currYearTemp = default(decimal);
                    prevYearTemp = default(decimal);

                    var rtcItemListFilteredRTCGroupEItemRows3 = EnumerableFilter.FilterItemLevelIncomeCategoryRowItemsAllCompanies(rtcItemSplit[estimationType][incomeType], rtcGroupE.CalculationGroupID, rtcGroupEItemFour.CalculationItemID);
                    // Zeroing the keys first lets the loops below use += for every category that
                    // has an item 4 row.
                    rtcItemListFilteredRTCGroupEItemRows3.ForEach(row => ebitTotals[row.CompanyIncomeCategoryID.Value] = decimal.Zero);
                    rtcItemListFilteredRTCGroupEItemRows3.ForEach(row => provEBITTotals[row.CompanyIncomeCategoryID.Value] = decimal.Zero);

                    // Outer loop over the detail items and inner loop over categories. Each detail
                    // item's sum across categories is rounded and then added to the item-4 income
                    // total, while ebitTotals collects the unrounded per-category values.
                    foreach (var temp2 in rtcGroupEItemsRest)
                    {
                        currYearTemp1 = default(decimal);
                        prevYearTemp1 = default(decimal);

                        foreach (var item in rtcItemListFilteredRTCGroupEItemRows3)
                        {
                            var rtcItemListFilteredRTCGroupEItemDetails = EnumerableFilter.FilterDetailItem(rtcItemSplit[estimationType][incomeType], item.CompanyID.Value, rtcGroupE.CalculationGroupID, temp2.CalculationItemID, item.CompanyIncomeCategoryID);

                            temp = rtcItemListFilteredRTCGroupEItemDetails.CalculationValue;
                            temp1 = rtcItemListFilteredRTCGroupEItemDetails.ProvCalculationValue;

                            currYearTemp1 += temp;
                            prevYearTemp1 += temp1;

                            ebitTotals[item.CompanyIncomeCategoryID.Value] += temp;
                            provEBITTotals[item.CompanyIncomeCategoryID.Value] += temp1;
                        }

                        // The income total is built from per-detail-item rounded sums. For
                        // example, detail sums 10.004 and 5.003 become 10.00 + 5.00 = 15.00.
                        MiscUtils.Round(ref currYearTemp1, decimalPlaceLimit);
                        MiscUtils.Round(ref prevYearTemp1, decimalPlaceLimit);

                        currYearTemp += currYearTemp1;
                        prevYearTemp += prevYearTemp1;
                    }

                    foreach (var item in rtcItemListFilteredRTCGroupEItemRows3)
                    {
                        // Each category's detail sum is rounded once here. In the same example,
                        // 10.004 + 5.003 = 15.007 becomes 15.01, so the row and the income total
                        // can differ.
                        var nci = Math.Round(ebitTotals[item.CompanyIncomeCategoryID.Value], decimalPlaceLimit);
                        var ncv = Math.Round(provEBITTotals[item.CompanyIncomeCategoryID.Value], decimalPlaceLimit);

                        reducedRTCEItemTotals[item.CompanyIncomeCategoryID.Value] += nci;
                        provURTCEItemTotals[item.CompanyIncomeCategoryID.Value] += ncv;

                        SetRTCItem(item, estimationType, nci, ncv);
                    }

                    rtcItemTotalIncomeLessRTCItem4[estimationType][incomeType] = Math.Round(currYearTemp, decimalPlaceLimit);
                    provRTCItemTotalIncomeLessRTCItem4[estimationType][incomeType] = Math.Round(prevYearTemp, decimalPlaceLimit);

                    totalRTCGroupAIncome[estimationType][incomeType] = decimal.Zero;
                    provTotalRTCGroupAIncome[estimationType][incomeType] = decimal.Zero;

                    currYearTemp = default(decimal);
                    prevYearTemp = default(decimal);

                    // Group F row = the category's E items 1 to 4 total + its D row. Neither is
                    // rounded at this step, and the F total is rounded only after the loop.
                    var rtcItemListFilteredRTCGroupF = EnumerableFilter.FilterGroupLevelIncomeCategoryRowItemsAllCompanies(rtcItemSplit[estimationType][incomeType], rtcGroupF.CalculationGroupID);
                    foreach (var item in rtcItemListFilteredRTCGroupF)
                    {
                        var rtcItemListFilteredRTCGroupDItem = EnumerableFilter.FilterGroupLevelIncomeCategoryItem(rtcItemSplit[estimationType][incomeType], item.CompanyID.Value, rtcGroupDFilterGroup.CalculationGroupID, item.CompanyIncomeCategoryID);

                        // Looking up reducedRTCEItemTotals throws if a category has an F row but
                        // no E item 1 row.
                        temp = reducedRTCEItemTotals[item.CompanyIncomeCategoryID.Value] + rtcItemListFilteredRTCGroupDItem.CalculationValue;
                        temp1 = provURTCEItemTotals[item.CompanyIncomeCategoryID.Value] + rtcItemListFilteredRTCGroupDItem.ProvCalculationValue;

                        currYearTemp += temp;
                        prevYearTemp += temp1;

                        SetRTCItem(item, estimationType, temp, temp1);
                    }

                    totalRTCGroupAIncome[estimationType][incomeType] = Math.Round(currYearTemp, decimalPlaceLimit);
                    provTotalRTCGroupAIncome[estimationType][incomeType] = Math.Round(prevYearTemp, decimalPlaceLimit);

                    rtcGroupGTotal[estimationType][incomeType] = decimal.Zero;
                    provRTCGroupGTotalIncome[estimationType][incomeType] = decimal.Zero;

                    currYearTemp = default(decimal);
                    prevYearTemp = default(decimal);

                    var rtcItemListFilteredRTCGroupG = EnumerableFilter.FilterGroupLevelIncomeCategoryRowItemsAllCompanies(rtcItemSplit[estimationType][incomeType], rtcGroupG.CalculationGroupID);
                    foreach (var item in rtcItemListFilteredRTCGroupG)
                    {
                        temp = Math.Round(item.CalculationValue, decimalPlaceLimit);
                        temp1 = Math.Round(item.ProvCalculationValue, decimalPlaceLimit);

                        currYearTemp += temp;
                        prevYearTemp += temp1;
                    }

                    rtcGroupGTotal[estimationType][incomeType] = Math.Round(currYearTemp, decimalPlaceLimit);
                    provRTCGroupGTotalIncome[estimationType][incomeType] = Math.Round(prevYearTemp, decimalPlaceLimit);

                    var rtcGroupHFilterGroup = EnumerableFilter.FilterByCode(rtcGroupList, "RTC_H");
                    rtcGroupHTotal[estimationType][incomeType] = decimal.Zero;
                    provRTCGroupHTotalIncome[estimationType][incomeType] = decimal.Zero;

                    currYearTemp = default(decimal);
                    prevYearTemp = default(decimal);

                    // Only categories marked HasMiningIncome add their H value to the total.
                    // Others count as zero, although their rows are left as they are.
                    var rtcItemListFilteredRTCGroupH = EnumerableFilter.FilterGroupLevelIncomeCategoryRowItemsAllCompanies(rtcItemSplit[estimationType][incomeType], rtcGroupHFilterGroup.CalculationGroupID);
                    foreach (var item in rtcItemListFilteredRTCGroupH)
                    {
                        temp = EnumerableFilter.FilterItem(cicList, item.CompanyIncomeCategoryID).HasMiningIncome ? Math.Round(item.CalculationValue, decimalPlaceLimit) : decimal.Zero;
                        temp1 = EnumerableFilter.FilterItem(cicList, item.CompanyIncomeCategoryID).HasMiningIncome ? Math.Round(item.ProvCalculationValue, decimalPlaceLimit) : decimal.Zero;

                        currYearTemp += temp;
                        prevYearTemp += temp1;
                    }

                    rtcGroupHTotal[estimationType][incomeType] = Math.Round(currYearTemp, decimalPlaceLimit);
                    provRTCGroupHTotalIncome[estimationType][incomeType] = Math.Round(prevYearTemp, decimalPlaceLimit);

                    var rtcGroupCAFilterGroup = EnumerableFilter.FilterByCode(rtcGroupList, "RTC_Group_Capex_Adjustment");
                    var rtcGroupAFilterGroup = EnumerableFilter.FilterByCode(rtcGroupList, "RTC_I");

                    provBalancingRecordExpenditure[estimationType][incomeType] = decimal.Zero;
                    provBalancingRecordExpenditurePy[estimationType][incomeType] = decimal.Zero;

                    currYearTemp = default(decimal);
                    prevYearTemp = default(decimal);

                    var rtcItemListFilteredRTCGroupCA = EnumerableFilter.FilterGroupLevelIncomeCategoryRowItemsAllCompanies(rtcItemSplit[estimationType][incomeType], rtcGroupAFilterGroup.CalculationGroupID);
                    foreach (var item in rtcItemListFilteredRTCGroupCA)
                    {
                        var rtcGroupFRowItem = EnumerableFilter.FilterGroupLevelIncomeCategoryItem(rtcItemSplit[estimationType][incomeType], item.CompanyID.Value, rtcGroupF.CalculationGroupID, item.CompanyIncomeCategoryID);
                        var rtcGroupGRowItem = EnumerableFilter.FilterGroupLevelIncomeCategoryItem(rtcItemSplit[estimationType][incomeType], item.CompanyID.Value, rtcGroupG.CalculationGroupID, item.CompanyIncomeCategoryID);
                        var rtcGroupHRowItem = EnumerableFilter.FilterGroupLevelIncomeCategoryItem(rtcItemSplit[estimationType][incomeType], item.CompanyID.Value, rtcGroupHFilterGroup.CalculationGroupID, item.CompanyIncomeCategoryID);
                        var rtcGroupCARowItem = EnumerableFilter.FilterGroupLevelIncomeCategoryItem(rtcItemSplit[estimationType][incomeType], item.CompanyID.Value, rtcGroupCAFilterGroup.CalculationGroupID, item.CompanyIncomeCategoryID);

                        temp = Math.Round(rtcGroupFRowItem.CalculationValue + rtcGroupGRowItem.CalculationValue + rtcGroupHRowItem.CalculationValue + rtcGroupCARowItem.CalculationValue, decimalPlaceLimit);
                        temp1 = Math.Round(rtcGroupFRowItem.ProvCalculationValue + rtcGroupGRowItem.ProvCalculationValue + rtcGroupHRowItem.ProvCalculationValue + rtcGroupCARowItem.ProvCalculationValue, decimalPlaceLimit);

                        currYearTemp += temp;
                        prevYearTemp += temp1;

                        SetRTCItem(item, estimationType, temp, temp1);
                    }

                    // The totals are kept unrounded until the sign check below.
                    provBalancingRecordExpenditure[estimationType][incomeType] = currYearTemp;
                    provBalancingRecordExpenditurePy[estimationType][incomeType] = prevYearTemp;

                    // A negative total is floored at zero, and a non-negative total is rounded.
                    // For example, -25.40 becomes 0 and 812.345 becomes 812.34 with 2 places,
                    // under the to-even midpoint rule.
                    if (provBalancingRecordExpenditure[estimationType][incomeType] < decimal.Zero)
                    {
                        provBalancingRecordExpenditure[estimationType][incomeType] = decimal.Zero;
                    }
                    else
                    {
                        provBalancingRecordExpenditure[estimationType][incomeType] = Math.Round(provBalancingRecordExpenditure[estimationType][incomeType], decimalPlaceLimit);
                    }

                    if (provBalancingRecordExpenditurePy[estimationType][incomeType] < decimal.Zero)
                    {
                        provBalancingRecordExpenditurePy[estimationType][incomeType] = decimal.Zero;
                    }
                    else
                    {
                        provBalancingRecordExpenditurePy[estimationType][incomeType] = Math.Round(provBalancingRecordExpenditurePy[estimationType][incomeType], decimalPlaceLimit);
                    }

                    // The global value row of this estimation type supplies the transitional
                    // credit and receives the computed percentages and net royalty totals.
                    var provRoyaltyGlobalValues = EnumerableFilter.FilterByProvEstimationType(provRoyaltyGlobalValueList, estimationType.ProvEstimationTypeID);
                    // One RoyaltyCalculation per estimation type and income type, seeded with the
                    // refined or unrefined transitional credit and the percentage precision. A
                    // null precision becomes 0.
                    var royaltyCalculation = new RoyaltyCalculation<string>(incomeType == RTCIncomeType.Refined ? provRoyaltyGlobalValues.TransitionalCreditRefined : provRoyaltyGlobalValues.TransitionalCreditUnrefined, royaltyPercentageDecimalPlaceLimit.GetValueOrDefault());

                    // Each category is added twice: under "Acc::" with CalculationValue inputs and
                    // under "Prov::" with ProvCalculationValue inputs. For category 37 the keys
                    // are "Acc::37" and "Prov::37". The GetItem lookups below rebuild the same
                    // keys.
                    foreach (var companyCategoryID in coRtcSplit[incomeType])
                    {
                        // Keys are built from the non-nullable category ID here. Later loops
                        // format the nullable item.CompanyIncomeCategoryID, which gives the same
                        // text whenever it has a value.
                        var accKey = String.Format("Acc::{0}", companyCategoryID);
                        var provKey = String.Format("Prov::{0}", companyCategoryID);

                        var incomeCategory = EnumerableFilter.FilterItem(cicList, companyCategoryID);

                        var rtcGroupCFilteredRtcItemList = EnumerableFilter.FilterGroupLevelIncomeCategoryItem(rtcItemSplit[estimationType][incomeType], incomeCategory.CompanyID, rtcGroupCFilterGroup.CalculationGroupID, companyCategoryID);
                        var rtcGroupIFilteredRtcItemList = EnumerableFilter.FilterGroupLevelIncomeCategoryItem(rtcItemSplit[estimationType][incomeType], incomeCategory.CompanyID, rtcGroupAFilterGroup.CalculationGroupID, companyCategoryID);
                        var rtcGroupJItemROFilteredRtcItemList = EnumerableFilter.FilterDetailItem(rtcItemSplit[estimationType][incomeType], incomeCategory.CompanyID, rtcGroupJ.CalculationGroupID, rtcGroupJItemROR.CalculationItemID, companyCategoryID);
                        var rtcGroupJItemCAFilteredRtcItemList = EnumerableFilter.FilterDetailItem(rtcItemSplit[estimationType][incomeType], incomeCategory.CompanyID, rtcGroupJ.CalculationGroupID, rtcGroupJItemCA.CalculationItemID, companyCategoryID);

                        royaltyCalculation.AddItem(accKey, rtcGroupCFilteredRtcItemList.CalculationValue, rtcGroupIFilteredRtcItemList.CalculationValue, rtcGroupJItemCAFilteredRtcItemList.CalculationValue, rtcGroupJItemROFilteredRtcItemList.CalculationValue, incomeType);
                        royaltyCalculation.AddItem(provKey, rtcGroupCFilteredRtcItemList.ProvCalculationValue, rtcGroupIFilteredRtcItemList.ProvCalculationValue, rtcGroupJItemCAFilteredRtcItemList.ProvCalculationValue, rtcGroupJItemROFilteredRtcItemList.ProvCalculationValue, incomeType);
                    }

                    // A negative net royalty for the income type aborts the calculation with
                    // ValidationException. This happens before SaveChangesAsync, so nothing from
                    // this call is saved.
                    if (royaltyCalculation.NetRoyaltyExpenseByIncomeType(incomeType) < decimal.Zero)
                    {
                        throw new ValidationException("Royalty expense cannot be less than zero");
                    }

                    // Each J "percentage excluding minimum" row receives the per-key percentage
                    // from RoyaltyCalculation. The row's category must have been added above,
                    // under both keys.
                    var rtcItemListFilteredRTCGroupJPercentageExcludingMin = EnumerableFilter.FilterItemLevelIncomeCategoryRowItemsAllCompanies(rtcItemSplit[estimationType][incomeType], rtcGroupJ.CalculationGroupID, rtcGroupJItemPercentageExcludingMin.CalculationItemID);
                    foreach (var item in rtcItemListFilteredRTCGroupJPercentageExcludingMin)
                    {
                        var accKey = String.Format("Acc::{0}", item.CompanyIncomeCategoryID);
                        var provKey = String.Format("Prov::{0}", item.CompanyIncomeCategoryID);

                        currYearTemp = royaltyCalculation.GetItem(incomeType, accKey).RoyaltyPercentageExcludingMinimum;
                        prevYearTemp = royaltyCalculation.GetItem(incomeType, provKey).RoyaltyPercentageExcludingMinimum;

                        SetRTCItem(item, estimationType, currYearTemp, prevYearTemp);
                    }

                    // The standard refined or unrefined percentage on the global value row is set
                    // through LogLogic.LogChange, which receives the transaction ID and the user
                    // from lockInfo along with the entity.
                    if (incomeType == RTCIncomeType.Refined)
                    {
                        LogLogic.LogChange(db.TransactionID, provRoyaltyGlobalValues.ProvRTCGlobalValueID, lockInfo.UserID, provRoyaltyGlobalValues, existing =>
                        {
                            existing.RoyaltyPercentageRefinedStandard = royaltyCalculation.RoyaltyPercentage();
                        });
                    }
                    else
                    {
                        LogLogic.LogChange(db.TransactionID, provRoyaltyGlobalValues.ProvRTCGlobalValueID, lockInfo.UserID, provRoyaltyGlobalValues, existing =>
                        {
                            existing.RoyaltyPercentageUnrefinedStandard = royaltyCalculation.RoyaltyPercentage();
                        });
                    }

                    // The J "Royalty percentage" rows get each key's RoyaltyPercentage, and the
                    // global refined or unrefined percentage is then set again from
                    // RoyaltyPercentage().
                    var rtcItemListFilteredRTCGroupJPercentage = EnumerableFilter.FilterItemLevelIncomeCategoryRowItemsAllCompanies(rtcItemSplit[estimationType][incomeType], rtcGroupJ.CalculationGroupID, rtcGroupJItemPercentage.CalculationItemID);
                    foreach (var item in rtcItemListFilteredRTCGroupJPercentage)
                    {
                        var accKey = String.Format("Acc::{0}", item.CompanyIncomeCategoryID);
                        var provKey = String.Format("Prov::{0}", item.CompanyIncomeCategoryID);

                        currYearTemp = royaltyCalculation.GetItem(incomeType, accKey).RoyaltyPercentage;
                        prevYearTemp = royaltyCalculation.GetItem(incomeType, provKey).RoyaltyPercentage;

                        SetRTCItem(item, estimationType, currYearTemp, prevYearTemp);
                    }

                    if (incomeType == RTCIncomeType.Refined)
                    {
                        LogLogic.LogChange(db.TransactionID, provRoyaltyGlobalValues.ProvRTCGlobalValueID, lockInfo.UserID, provRoyaltyGlobalValues, existing =>
                        {
                            existing.RoyaltyPercentageRefined = royaltyCalculation.RoyaltyPercentage();
                        });
                    }
                    else
                    {
                        LogLogic.LogChange(db.TransactionID, provRoyaltyGlobalValues.ProvRTCGlobalValueID, lockInfo.UserID, provRoyaltyGlobalValues, existing =>
                        {
                            existing.RoyaltyPercentageUnrefined = royaltyCalculation.RoyaltyPercentage();
                        });
                    }

                    // Writing these J rows can set save. Together with the two J loops below,
                    // these are the only rows whose change triggers CalculateProvisional.
                    var rtcItemListFilteredRTCGroupJGrossRO = EnumerableFilter.FilterItemLevelIncomeCategoryRowItemsAllCompanies(rtcItemSplit[estimationType][incomeType], rtcGroupJ.CalculationGroupID, rtcGroupJItemGrossROGRWithoutCompanyAdj.CalculationItemID);
                    foreach (var item in rtcItemListFilteredRTCGroupJGrossRO)
                    {
                        var accKey = String.Format("Acc::{0}", item.CompanyIncomeCategoryID);
                        var provKey = String.Format("Prov::{0}", item.CompanyIncomeCategoryID);

                        currYearTemp = royaltyCalculation.GetItem(incomeType, accKey).GrossRoyaltyExpenseWithAdjustment;
                        prevYearTemp = royaltyCalculation.GetItem(incomeType, provKey).GrossRoyaltyExpenseWithAdjustment;

                        if (SetRTCItem(item, estimationType, currYearTemp, prevYearTemp)) save = true;
                    }

                    // The J "Royalty expense" row takes the gross royalty after transitional
                    // credit, with the company adjustment applied, for each key.
                    var rtcItemListFilteredRTCGroupJGrossROAfterTransitionPlusCAdj = EnumerableFilter.FilterItemLevelIncomeCategoryRowItemsAllCompanies(rtcItemSplit[estimationType][incomeType], rtcGroupJ.CalculationGroupID, rtcGroupJItemRO.CalculationItemID);
                    foreach (var item in rtcItemListFilteredRTCGroupJGrossROAfterTransitionPlusCAdj)
                    {
                        var accKey = String.Format("Acc::{0}", item.CompanyIncomeCategoryID);
                        var provKey = String.Format("Prov::{0}", item.CompanyIncomeCategoryID);

                        currYearTemp = royaltyCalculation.GetItem(incomeType, accKey).GrossRoyaltyExpenseWithAdjustmentAllocatedAfterTransitionalCreditWithCompanyAdjustment;
                        prevYearTemp = royaltyCalculation.GetItem(incomeType, provKey).GrossRoyaltyExpenseWithAdjustmentAllocatedAfterTransitionalCreditWithCompanyAdjustment;

                        if (SetRTCItem(item, estimationType, currYearTemp, prevYearTemp)) save = true;
                    }

                    // The J "Royalty net expense" row takes each key's NetRoyaltyExpense.
                    var rtcItemListFilteredRTCGroupJPostTransitionalCredit = EnumerableFilter.FilterItemLevelIncomeCategoryRowItemsAllCompanies(rtcItemSplit[estimationType][incomeType], rtcGroupJ.CalculationGroupID, rtcGroupJItemRNE.CalculationItemID);
                    foreach (var item in rtcItemListFilteredRTCGroupJPostTransitionalCredit)
                    {
                        var accKey = String.Format("Acc::{0}", item.CompanyIncomeCategoryID);
                        var provKey = String.Format("Prov::{0}", item.CompanyIncomeCategoryID);

                        currYearTemp = royaltyCalculation.GetItem(incomeType, accKey).NetRoyaltyExpense;
                        prevYearTemp = royaltyCalculation.GetItem(incomeType, provKey).NetRoyaltyExpense;

                        if (SetRTCItem(item, estimationType, currYearTemp, prevYearTemp)) save = true;
                    }

                    // The stored refined or unrefined net royalty is written, and save is set,
                    // only when the new total differs from the value already held. An unchanged
                    // total leaves the global row untouched.
                    if (incomeType == RTCIncomeType.Refined)
                    {
                        var royaltyRefined = royaltyCalculation.NetRoyaltyExpenseByIncomeType(incomeType);

                        if (royaltyRefined != provRoyaltyGlobalValues.RoyaltyRefined)
                        {
                            save = true;

                            LogLogic.LogChange(db.TransactionID, provRoyaltyGlobalValues.ProvRTCGlobalValueID, lockInfo.UserID, provRoyaltyGlobalValues, existing =>
                            {
                                existing.RoyaltyRefined = royaltyRefined;
                            });
                        }
                    }
                    else
                    {
                        var royaltyUnrefined = royaltyCalculation.NetRoyaltyExpenseByIncomeType(incomeType);

                        if (royaltyUnrefined != provRoyaltyGlobalValues.RoyaltyUnrefined)
                        {
                            save = true;

                            LogLogic.LogChange(db.TransactionID, provRoyaltyGlobalValues.ProvRTCGlobalValueID, lockInfo.UserID, provRoyaltyGlobalValues, existing =>
                            {
                                existing.RoyaltyUnrefined = royaltyUnrefined;
                            });
                        }
                    }

                    // The K item list comes from the full calculation item list, not from the
                    // split items. It is used to check each column's CreatedByUserID and Sequence.
                    var rtcItemListFilteredRTCGroupKItems = EnumerableFilter.FilterByGroup(rtcItemList, rtcGroupK.CalculationGroupID);
                    usedBalancingAmountAdjustments[estimationType][incomeType] = decimal.Zero;
                    usedBalancingAmounts[estimationType][incomeType] = decimal.Zero;

                    currYearTemp = default(decimal);
                    prevYearTemp = default(decimal);

                    // Each K row sums its own K column items for the same company and category.
                    // Only columns whose calculation item has CreatedByUserID 0 or Sequence 4 or
                    // lower count, and only for categories with HasMiningIncome. Any other
                    // category's row is set to zero.
                    var rtcItemListFilteredRTCGroupCAUsedTAAdjustmentRows = EnumerableFilter.FilterGroupLevelIncomeCategoryRowItemsAllCompanies(rtcItemSplit[estimationType][incomeType], rtcGroupK.CalculationGroupID);
                    foreach (var item in rtcItemListFilteredRTCGroupCAUsedTAAdjustmentRows)
                    {
                        var incomeCategory = EnumerableFilter.FilterItem(cicList, item.CompanyIncomeCategoryID);

                        currYearTemp1 = prevYearTemp1 = default(decimal);

                        var rtcItemListFilteredRTCGroupCAUsedTAAdjustmentcompanyIncomeCategoryColumnFilter = EnumerableFilter.FilterGroupLevelIncomeCategoryColumnItems(rtcItemSplit[estimationType][incomeType], item.CompanyID.Value, rtcGroupK.CalculationGroupID, item.CompanyIncomeCategoryID);
                        foreach (var item1 in rtcItemListFilteredRTCGroupCAUsedTAAdjustmentcompanyIncomeCategoryColumnFilter)
                        {
                            // FilterItem looks up the calculation item definition that matches the
                            // column by CalculationItemID. That definition is what decides whether
                            // the column is included.
                            var itemToCheck = EnumerableFilter.FilterItem(rtcItemListFilteredRTCGroupKItems, item1.CalculationItemID);

                            if (itemToCheck.CreatedByUserID == 0 || itemToCheck.Sequence <= 4)
                            {
                                temp = incomeCategory.HasMiningIncome ? item1.CalculationValue : decimal.Zero;
                                temp1 = incomeCategory.HasMiningIncome ? item1.ProvCalculationValue : decimal.Zero;

                                currYearTemp1 += temp;
                                prevYearTemp1 += temp1;

                                currYearTemp += temp;
                                prevYearTemp += temp1;
                            }
                        }

                        // The row sums are not rounded here. The income-type totals are rounded
                        // after the loop.
                        SetRTCItem(item, estimationType, currYearTemp1, prevYearTemp1);
                    }

                    usedBalancingAmountAdjustments[estimationType][incomeType] = Math.Round(currYearTemp, decimalPlaceLimit);
                    usedBalancingAmounts[estimationType][incomeType] = Math.Round(prevYearTemp, decimalPlaceLimit);

                    // Runs after every K row has been passed to SetRTCItem above. It copies each
                    // row's rounded values into the K detail item at sequence 5 of the same
                    // company and category.
                    foreach (var item in rtcItemListFilteredRTCGroupCAUsedTAAdjustmentRows)
                    {
                        var rtcItemListFilteredRTCGroupKCurrentFYDetail = EnumerableFilter.FilterDetailItem(rtcItemSplit[estimationType][incomeType], item.CompanyID.Value, rtcGroupK.CalculationGroupID, rtcGroupKItemCurrentFY.CalculationItemID, item.CompanyIncomeCategoryID);

                        temp = Math.Round(item.CalculationValue, decimalPlaceLimit);
                        temp1 = Math.Round(item.ProvCalculationValue, decimalPlaceLimit);

                        SetRTCItem(rtcItemListFilteredRTCGroupKCurrentFYDetail, estimationType, temp, temp1);
                    }
                }

                // One CapexCalcData per company in coList, for each income type. Categories are
                // attached to their company's entry in the loop below.
                capexCalcData[estimationType] = new Dictionary<RTCIncomeType, List<CapexCalcData>>();

                EnumerableEx.ForEach(MiscUtils.GetEnumEnumerable<RTCIncomeType>(), incomeType =>
                {
                    capexCalcData[estimationType][incomeType] = coList.Select(co => new CapexCalcData { CompanyID = co.CompanyID }).ToList();
                });

                // First capex pass: inputs come from CalculationValue only, and the results in
                // capexData are the current-year figures.
                foreach (RTCIncomeType incomeType in MiscUtils.GetEnumEnumerable<RTCIncomeType>())
                {
                    foreach (var companyCategoryID in coRtcSplit[incomeType])
                    {
                        var cic = EnumerableFilter.FilterItem(cicList, companyCategoryID);
                        // A fresh category object is built, so the tracked cic entity is left as
                        // it is. Under AllMinesInHoldCo every copy gets MineNumber 1, which puts
                        // all of the company's mines into one ring-fenced pool for the capex
                        // calculation.
                        var cicNew = new CompanyIncomeCategory
                        {
                            Company = cic.Company,
                            Active = cic.Active,
                            CategoryCode = cic.CategoryCode,
                            Sequence = cic.Sequence,
                            CategoryDescription = cic.CategoryDescription,
                            CompanyID = cic.CompanyID,
                            DateModified = cic.DateModified,
                            DateCreated = cic.DateCreated,
                            IsIsolated = cic.IsIsolated,
                            IsRefined = cic.IsRefined,
                            ModifiedByUserID = cic.ModifiedByUserID,
                            MineNumber = company.RoyaltyCapexRingFencingMethod == RoyaltyCapexRingFencingMethod.AllMinesInHoldCo ? 1 : cic.MineNumber,
                            CompanyIncomeCategoryID = cic.CompanyIncomeCategoryID,
                            IsNewMine = cic.IsNewMine,
                            CreatedByUserID = cic.CreatedByUserID,
                            MineTypeID = cic.MineTypeID
                        };

                        // FirstOrDefault returns null if the category's company is not in coList,
                        // and the Add on the next line would then fail.
                        var capexCalcItem = capexCalcData[estimationType][incomeType].FirstOrDefault(x => x.CompanyID == cicNew.CompanyID);
                        capexCalcItem.IncomeCategories.Add(cicNew);

                        var reconRTCItem = EnumerableFilter.FilterGroupLevelIncomeCategoryItem(filteredRTCItemDict[estimationType], cicNew.CompanyID, rtcGroupF.CalculationGroupID, cicNew.CompanyIncomeCategoryID);
                        var reconRTCItemCocs = EnumerableFilter.FilterGroupLevelIncomeCategoryItem(filteredRTCItemDict[estimationType], cicNew.CompanyID, rtcGroupG.CalculationGroupID, cicNew.CompanyIncomeCategoryID);

                        // Mining income is the F row plus the G row from the estimation type's
                        // unsplit items. For example, F = 1,000 and G = 250 give 1,250. The FC
                        // copy starts with the same value.
                        capexCalcItem.MiningIncome[cicNew.CompanyIncomeCategoryID] = reconRTCItem.CalculationValue + reconRTCItemCocs.CalculationValue;
                        capexCalcItem.FCMiningIncome[cicNew.CompanyIncomeCategoryID] = capexCalcItem.MiningIncome[cicNew.CompanyIncomeCategoryID];

                        // Available capex is the K group row of the same company and category.
                        var rtcItem = EnumerableFilter.FilterGroupLevelIncomeCategoryItem(filteredRTCItemDict[estimationType], cicNew.CompanyID, rtcGroupK.CalculationGroupID, cicNew.CompanyIncomeCategoryID);
                        capexCalcItem.AvailableCapex[cicNew.CompanyIncomeCategoryID] = rtcItem.CalculationValue;
                        capexCalcItem.FCAvailableCapex[cicNew.CompanyIncomeCategoryID] = capexCalcItem.AvailableCapex[cicNew.CompanyIncomeCategoryID];
                    }

                    // The 180-or-null argument follows the version check made at the start.
                    capexData[estimationType][incomeType] = CalculationLogic.CalculateCapex(capexCalcData[estimationType][incomeType], wasProvCalcCreatedAfterSpecifiedVersion ? 180 : (int?)null);
                }

                // Second pass on the same CapexCalcData objects: ProvCalculationValue amounts are
                // added onto the first-pass inputs without adding the categories again.
                // fcCapexData therefore reflects the combined inputs.
                foreach (RTCIncomeType incomeType in MiscUtils.GetEnumEnumerable<RTCIncomeType>())
                {
                    foreach (var companyCategoryID in coRtcSplit[incomeType])
                    {
                        var cic = EnumerableFilter.FilterItem(cicList, companyCategoryID);
                        var cicNew = new CompanyIncomeCategory
                        {
                            Company = cic.Company,
                            Active = cic.Active,
                            CategoryCode = cic.CategoryCode,
                            Sequence = cic.Sequence,
                            CategoryDescription = cic.CategoryDescription,
                            CompanyID = cic.CompanyID,
                            DateModified = cic.DateModified,
                            DateCreated = cic.DateCreated,
                            IsIsolated = cic.IsIsolated,
                            IsRefined = cic.IsRefined,
                            ModifiedByUserID = cic.ModifiedByUserID,
                            MineNumber = company.RoyaltyCapexRingFencingMethod == RoyaltyCapexRingFencingMethod.AllMinesInHoldCo ? 1 : cic.MineNumber,
                            CompanyIncomeCategoryID = cic.CompanyIncomeCategoryID,
                            IsNewMine = cic.IsNewMine,
                            CreatedByUserID = cic.CreatedByUserID,
                            MineTypeID = cic.MineTypeID
                        };

                        var capexCalcItem = capexCalcData[estimationType][incomeType].FirstOrDefault(x => x.CompanyID == cicNew.CompanyID);
                        var reconRTCItem = EnumerableFilter.FilterGroupLevelIncomeCategoryItem(filteredRTCItemDict[estimationType], cicNew.CompanyID, rtcGroupF.CalculationGroupID, cicNew.CompanyIncomeCategoryID);
                        var reconRTCItemCocs = EnumerableFilter.FilterGroupLevelIncomeCategoryItem(filteredRTCItemDict[estimationType], cicNew.CompanyID, rtcGroupG.CalculationGroupID, cicNew.CompanyIncomeCategoryID);
                        // For example, a first-pass mining income of 1,250 plus provisional F =
                        // 100 and G = 20 gives 1,370.
                        capexCalcItem.MiningIncome[cicNew.CompanyIncomeCategoryID] += (reconRTCItem.ProvCalculationValue + reconRTCItemCocs.ProvCalculationValue);
                        capexCalcItem.FCMiningIncome[cicNew.CompanyIncomeCategoryID] += capexCalcItem.MiningIncome[cicNew.CompanyIncomeCategoryID];

                        var rtcItem = EnumerableFilter.FilterGroupLevelIncomeCategoryItem(filteredRTCItemDict[estimationType], cicNew.CompanyID, rtcGroupK.CalculationGroupID, cicNew.CompanyIncomeCategoryID);
                        capexCalcItem.AvailableCapex[cicNew.CompanyIncomeCategoryID] += rtcItem.ProvCalculationValue;
                        capexCalcItem.FCAvailableCapex[cicNew.CompanyIncomeCategoryID] += capexCalcItem.AvailableCapex[cicNew.CompanyIncomeCategoryID];
                    }

                    // fcCapexData is compared with capexData below. The difference is what goes
                    // into the ProvCalculationValue side of the L, M and K rows.
                    fcCapexData[estimationType][incomeType] = CalculationLogic.CalculateCapex(capexCalcData[estimationType][incomeType], wasProvCalcCreatedAfterSpecifiedVersion ? 180 : (int?)null);
                }

                // Writes the capex results to the L and M rows, group level and item 1, for each
                // category of this estimation type and income type.
                foreach (RTCIncomeType incomeType in MiscUtils.GetEnumEnumerable<RTCIncomeType>())
                {
                    foreach (var companyIncomeCategoryID in coRtcSplit[incomeType])
                    {
                        var incomeCategory = EnumerableFilter.FilterItem(cicList, companyIncomeCategoryID);
                        var companyName = EnumerableFilter.FilterItem(coList, incomeCategory.CompanyID).CompanyName;

                        // Only categories with mining income and a positive MineNumber take capex
                        // results. Every other category gets zero on both values of the same four
                        // rows.
                        if (incomeCategory.HasMiningIncome && incomeCategory.MineNumber > 0)
                        {
                            // The key is the company name and category description joined by a
                            // newline. It must match a key in the capex result dictionaries, or
                            // the indexer throws.
                            var mineName = String.Format("{0}\n{1}", companyName, incomeCategory.CategoryDescription);

                            var rtcItemListFilteredCompanyIncomeCategoryRTCGroupO = EnumerableFilter.FilterGroupLevelIncomeCategoryItem(rtcItemSplit[estimationType][incomeType], incomeCategory.CompanyID, rtcGroupL.CalculationGroupID, incomeCategory.CompanyIncomeCategoryID);
                            // The CalculationValue side is the first-pass result. The
                            // ProvCalculationValue side is the second-pass result minus the
                            // first-pass result. For example, 420 and 300 give 300 and 120.
                            var currYearTemp = Math.Round(capexData[estimationType][incomeType].Section367EGroupValue[mineName], decimalPlaceLimit);
                            var prevYearTemp = Math.Round(fcCapexData[estimationType][incomeType].Section367EGroupValue[mineName] - capexData[estimationType][incomeType].Section367EGroupValue[mineName], decimalPlaceLimit);
                            SetRTCItem(rtcItemListFilteredCompanyIncomeCategoryRTCGroupO, estimationType, currYearTemp, prevYearTemp);

                            // The L item-1 detail row takes the Section367EItemValue result in the
                            // same way as the group row.
                            var rtcItemListFilteredCompanyIncomeCategoryRTCGroupOItem1 = EnumerableFilter.FilterDetailItem(rtcItemSplit[estimationType][incomeType], incomeCategory.CompanyID, rtcGroupL.CalculationGroupID, rtcGroupLItemIncome.CalculationItemID, incomeCategory.CompanyIncomeCategoryID);
                            currYearTemp = Math.Round(capexData[estimationType][incomeType].Section367EItemValue[mineName], decimalPlaceLimit);
                            prevYearTemp = Math.Round(fcCapexData[estimationType][incomeType].Section367EItemValue[mineName] - capexData[estimationType][incomeType].Section367EItemValue[mineName], decimalPlaceLimit);
                            SetRTCItem(rtcItemListFilteredCompanyIncomeCategoryRTCGroupOItem1, estimationType, currYearTemp, prevYearTemp);

                            // The M group row and its item-1 detail row take the Section367F
                            // results with the same first-pass and difference split.
                            var rtcItemListFilteredCompanyIncomeCategoryRTCGroupM = EnumerableFilter.FilterGroupLevelIncomeCategoryItem(rtcItemSplit[estimationType][incomeType], incomeCategory.CompanyID, rtcGroupM.CalculationGroupID, incomeCategory.CompanyIncomeCategoryID);
                            currYearTemp = Math.Round(capexData[estimationType][incomeType].Section367FGroupValue[mineName], decimalPlaceLimit);
                            prevYearTemp = Math.Round(fcCapexData[estimationType][incomeType].Section367FGroupValue[mineName] - capexData[estimationType][incomeType].Section367FGroupValue[mineName], decimalPlaceLimit);
                            SetRTCItem(rtcItemListFilteredCompanyIncomeCategoryRTCGroupM, estimationType, currYearTemp, prevYearTemp);

                            var rtcItemListFilteredCompanyIncomeCategoryRTCGroupMItem1 = EnumerableFilter.FilterDetailItem(rtcItemSplit[estimationType][incomeType], incomeCategory.CompanyID, rtcGroupM.CalculationGroupID, rtcGroupMItemIncome.CalculationItemID, incomeCategory.CompanyIncomeCategoryID);
                            currYearTemp = Math.Round(capexData[estimationType][incomeType].Section367FItemValue[mineName], decimalPlaceLimit);
                            prevYearTemp = Math.Round(fcCapexData[estimationType][incomeType].Section367FItemValue[mineName] - capexData[estimationType][incomeType].Section367FItemValue[mineName], decimalPlaceLimit);
                            SetRTCItem(rtcItemListFilteredCompanyIncomeCategoryRTCGroupMItem1, estimationType, currYearTemp, prevYearTemp);
                        }
                        else
                        {
                            // The variables named for groups O and K here actually point to rows
                            // of groups L and M, which are zeroed for categories without capex.
                            var rtcItemListFilteredCompanyIncomeCategoryRTCGroupO = EnumerableFilter.FilterGroupLevelIncomeCategoryItem(rtcItemSplit[estimationType][incomeType], incomeCategory.CompanyID, rtcGroupL.CalculationGroupID, incomeCategory.CompanyIncomeCategoryID);
                            SetRTCItem(rtcItemListFilteredCompanyIncomeCategoryRTCGroupO, estimationType, decimal.Zero, decimal.Zero);

                            var rtcItemListFilteredCompanyIncomeCategoryRTCGroupOItem1 = EnumerableFilter.FilterDetailItem(rtcItemSplit[estimationType][incomeType], incomeCategory.CompanyID, rtcGroupL.CalculationGroupID, rtcGroupLItemIncome.CalculationItemID, incomeCategory.CompanyIncomeCategoryID);
                            SetRTCItem(rtcItemListFilteredCompanyIncomeCategoryRTCGroupOItem1, estimationType, decimal.Zero, decimal.Zero);

                            var rtcItemListFilteredCompanyIncomeCategoryRTCGroupK = EnumerableFilter.FilterGroupLevelIncomeCategoryItem(rtcItemSplit[estimationType][incomeType], incomeCategory.CompanyID, rtcGroupM.CalculationGroupID, incomeCategory.CompanyIncomeCategoryID);
                            SetRTCItem(rtcItemListFilteredCompanyIncomeCategoryRTCGroupK, estimationType, decimal.Zero, decimal.Zero);

                            var rtcItemListFilteredCompanyIncomeCategoryRTCGroupKItem1 = EnumerableFilter.FilterDetailItem(rtcItemSplit[estimationType][incomeType], incomeCategory.CompanyID, rtcGroupM.CalculationGroupID, rtcGroupMItemIncome.CalculationItemID, incomeCategory.CompanyIncomeCategoryID);
                            SetRTCItem(rtcItemListFilteredCompanyIncomeCategoryRTCGroupKItem1, estimationType, decimal.Zero, decimal.Zero);
                        }
                    }

                    // Writes capex utilised to K item sequence 6 and closing capex to K item
                    // sequence 7, with the same current-value and difference split and the same
                    // zeroing rule.
                    foreach (var companyIncomeCategoryID in coRtcSplit[incomeType])
                    {
                        var incomeCategory = EnumerableFilter.FilterItem(cicList, companyIncomeCategoryID);
                        var companyName = EnumerableFilter.FilterItem(coList, incomeCategory.CompanyID).CompanyName;

                        if (incomeCategory.HasMiningIncome && incomeCategory.MineNumber > 0)
                        {
                            var mineName = String.Format("{0}\n{1}", companyName, incomeCategory.CategoryDescription);

                            // With utilised capex of 80 in the first pass and 95 in the second,
                            // the row gets 80 and 15.
                            var rtcItemListFilteredCompanyIncomeCategoryRTCGroupQRowItem = EnumerableFilter.FilterDetailItem(rtcItemSplit[estimationType][incomeType], incomeCategory.CompanyID, rtcGroupK.CalculationGroupID, rtcGroupKItemPreviousFY.CalculationItemID, incomeCategory.CompanyIncomeCategoryID);
                            var currYearTemp = Math.Round(capexData[estimationType][incomeType].CapexUtilised[mineName], decimalPlaceLimit);
                            var prevYearTemp = Math.Round(fcCapexData[estimationType][incomeType].CapexUtilised[mineName] - capexData[estimationType][incomeType].CapexUtilised[mineName], decimalPlaceLimit);
                            SetRTCItem(rtcItemListFilteredCompanyIncomeCategoryRTCGroupQRowItem, estimationType, currYearTemp, prevYearTemp);

                            var rtcItemListFilteredCompanyIncomeCategoryRTCGroupQRowItem1 = EnumerableFilter.FilterDetailItem(rtcItemSplit[estimationType][incomeType], incomeCategory.CompanyID, rtcGroupK.CalculationGroupID, rtcGroupKItemCarriedForwardCurrent.CalculationItemID, incomeCategory.CompanyIncomeCategoryID);
                            currYearTemp = Math.Round(capexData[estimationType][incomeType].ClosingCapex[mineName], decimalPlaceLimit);
                            prevYearTemp = Math.Round(fcCapexData[estimationType][incomeType].ClosingCapex[mineName] - capexData[estimationType][incomeType].ClosingCapex[mineName], decimalPlaceLimit);
                            SetRTCItem(rtcItemListFilteredCompanyIncomeCategoryRTCGroupQRowItem1, estimationType, currYearTemp, prevYearTemp);
                        }
                        else
                        {
                            var rtcItemListFilteredCompanyIncomeCategoryRTCGroupQRowItem = EnumerableFilter.FilterDetailItem(rtcItemSplit[estimationType][incomeType], incomeCategory.CompanyID, rtcGroupK.CalculationGroupID, rtcGroupKItemPreviousFY.CalculationItemID, incomeCategory.CompanyIncomeCategoryID);
                            SetRTCItem(rtcItemListFilteredCompanyIncomeCategoryRTCGroupQRowItem, estimationType, decimal.Zero, decimal.Zero);

                            var rtcItemListFilteredCompanyIncomeCategoryRTCGroupQRowItem1 = EnumerableFilter.FilterDetailItem(rtcItemSplit[estimationType][incomeType], incomeCategory.CompanyID, rtcGroupK.CalculationGroupID, rtcGroupKItemCarriedForwardCurrent.CalculationItemID, incomeCategory.CompanyIncomeCategoryID);
                            SetRTCItem(rtcItemListFilteredCompanyIncomeCategoryRTCGroupQRowItem1, estimationType, decimal.Zero, decimal.Zero);
                        }
                    }
                }
            }

            // Saves every SetRTCItem write and every global value change, for all estimation
            // types, in one call. An exception thrown earlier means none of them are saved.
            await db.SaveChangesAsync();

            // The designated entity calculation runs after the save, so it works with the stored
            // values. Callers that run it themselves can skip it through skipDesignatedEntityCalc.
            if (!skipDesignatedEntityCalc)
                await CalculationLogic.CalculateProvRtcDesignatedEntity(db, provHeaderID, lockInfo);

            // The provisional calculation reruns only when a J row or a net royalty total changed.
            // skipDesignatedEntityCalc is passed on unchanged.
            if (save)
            {
                await ProvCalculationLogic.CalculateProvisional(db, provHeaderID, lockInfo, skipDesignatedEntityCalc);
            }
        }
    }
}
