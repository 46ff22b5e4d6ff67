/*
 * Recalculates a tax period's RTC lines from its income categories, its own input lines and the
 * company's CTC lines, then records the results and starts the follow-on recalculations.
 * CalculateRTC exits early when the header has no creating user, when no category has IsRefined
 * set, or when the company does not use royalties. For each RTCIncomeType it walks the RTC groups
 * in a fixed order, because later groups read rows written by earlier ones. It then feeds
 * per-category figures into a RoyaltyCalculation and writes rates and royalty expense to both the
 * lines and the header. Two further passes per income type build capex inputs, run CalculateCapex
 * and write the Section367E/Section367F, capex-utilised and closing-capex lines back. Every write
 * goes through LogLogic.LogChange with one of the private setter extensions at the end; changes
 * are saved once, CTC is rerun only when a royalty figure changed, and RTL is recalculated last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;
using System.Threading.Tasks;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Data;
using RenveFen.Logic.Calculations;
using RenveFen.Utilities;
using RenveFen.Utilities.Exceptions;
using RenveFen.Logic.Comments;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using RTCIncomeType = RenveFen.Logic.RTCLogic.RTCIncomeType;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using Company = RenveFen.Framework.Model.Entities.Company;
using CompanyIncomeCategory = RenveFen.Framework.Model.Entities.CompanyIncomeCategory;
using Group = RenveFen.Framework.Model.Entities.Group;
using RTCHeader = RenveFen.Framework.Model.Entities.RTCHeader;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;

namespace RenveFen.Logic
{
    public static partial class CalculationLogic
    {
        /// <summary>
        /// Results are written by mutating the header and RTC items loaded through the Track
        /// selectors, and one SaveChangesAsync near the end persists them, so db must be the
        /// context that tracks them. lockInfo supplies only the UserID recorded with each
        /// LogChange. A ValidationException from the royalty check ends the method before that
        /// save.
        /// </summary>
        public static async Task CalculateRTC(IRenveFenDbContext db, int taxPeriodID, LockInfo lockInfo)
        {
            // Set when a gross, allocated or net royalty expense line, or a header royalty total,
            // changes; only then is CalculateCTC rerun after saving.
            bool addReConCorrection = false;

            RTCHeader rtc = DatabaseSelector.TrackRTCHeaderByTaxPeriod(db, taxPeriodID);
            // A header with CreatedByUserID 0 is left untouched: nothing is computed or saved, and
            // nothing is cascaded to CTC or RTL.
            if (rtc.CreatedByUserID == 0)
            {
                return;
            }

            List<CompanyIncomeCategory> thisCompanyIncomeCategories = FetchHelper.SelectIncomeCategoriesByCalculation(db, rtc.CalcHeaderID);

            // All returns true for an empty list, so a calculation with no income categories also
            // exits here, as does one where no category has IsRefined set.
            if (thisCompanyIncomeCategories.All(cic => !cic.IsRefined.HasValue))
            {
                return;
            }

            CalcHeader thisCalculation = await DatabaseSelector.SelectCalcHeader(db, rtc.CalcHeaderID);
            // Decides whether CalculateCapex is later called with 180 or with null; the same
            // number is the version threshold passed here.
            bool isAfterTransitionCreditReform = VersionHelper.WasCTCCalcCreatedAfterSpecifiedVersion(db, thisCalculation, 180);

            Company thisCompany = await DatabaseSelector.SelectCompany(db, thisCalculation.CompanyId);

            if (!thisCompany.UseRoyalty)
            {
                return;
            }

            // SingleOrDefault yields null when the company belongs to no tax-payer group, and
            // throws InvalidOperationException if it belongs to more than one.
            Group designatedEntityGroup = db.CompanyGroup.Where(x => x.CompanyID == thisCompany.CompanyID && x.Group.IsTaxPayer).Select(x => x.Group).SingleOrDefault();
            // Only the designated entity of its tax-payer group may end up with a negative net
            // royalty expense for an income type; every other company fails the check that follows
            // the RoyaltyCalculation.
            bool isDesignated = designatedEntityGroup != null && designatedEntityGroup.DesignatedEntityCompanyID == thisCompany.CompanyID;

            int thisValueDecimalPlaces = await GlobalLogic.GetDecimalPlaces(db);
            int thisPercentageDecimalPlaces = await GlobalLogic.GetPercentageDecimalPlaces(db);
            // Nullable; when no limit is configured, RoyaltyCalculation receives 0.
            int? thisPercentageDecimalPlaceLimitForRoyalties = await GlobalLogic.GetPercentageDecimalPlaceLimitForRoyalties(db);

            TaxPeriod thisTaxPeriod = await DatabaseSelector.SelectTaxPeriod(db, thisCalculation.TaxPeriodId);
            // The RTC header and RTC items come from the Track selectors and are the entities this
            // method rewrites; the CTC items and the group and item definition lists are only
            // read.
            List<CTCItem> cTCItems = DatabaseSelector.SelectCTCItems(db, thisCalculation.Id);
            List<RTCItem> rtcItems = DatabaseSelector.TrackRTCItems(db, rtc.RTCHeaderID);
            List<CalculationGroup> ctcCalculationGroups = FetchHelper.SelectCalculationGroupsCTCByHeader(db, thisCalculation.Id);
            List<CalculationGroup> rtcCalculationGroups = FetchHelper.SelectCalculationGroupsRTCByHeader(db, rtc.RTCHeaderID);
            List<CalculationItem> ctcCalculationItems = FetchHelper.SelectCalculationItemsCTCByHeader(db, thisCalculation.Id);
            List<CalculationItem> rtcCalculationItems = FetchHelper.SelectCalculationItemsRTCByHeader(db, rtc.RTCHeaderID);
            Dictionary<RTCIncomeType, CapexData> fullCapexLookup = new Dictionary<RTCIncomeType, CapexData>();
            Dictionary<RTCIncomeType, List<int>> royaltyCICIDSplitByIncomeType = new Dictionary<RTCIncomeType, List<int>>();
            Dictionary<RTCIncomeType, List<RTCItem>> royaltySplitIncomeCategoryRTCItems = new Dictionary<RTCIncomeType, List<RTCItem>>();
            // Every income type gets an empty RTC item list first, so the AddRange below finds a
            // list even for a type that has no categories.
            foreach (RTCIncomeType incomeType in MiscUtils.GetEnumEnumerable<RTCIncomeType>())
            {
                royaltyCICIDSplitByIncomeType[incomeType] = new List<int>();
                royaltySplitIncomeCategoryRTCItems[incomeType] = new List<RTCItem>();
            }

            // Later loops index this split with every RTCIncomeType value, so the returned
            // dictionary needs an entry, possibly empty, for each of them.
            royaltyCICIDSplitByIncomeType = RTCLogic.GetRoyaltyCICIDSplit(thisCompanyIncomeCategories);

            // Partitions the RTC items by income type: each type's list holds every item of every
            // category ID assigned to it, and all per-type steps below filter only that list. A
            // category ID listed under two types contributes its items to both.
            foreach (RTCIncomeType incomeType in MiscUtils.GetEnumEnumerable<RTCIncomeType>())
            {
                foreach (int cicID in royaltyCICIDSplitByIncomeType[incomeType])
                {
                    IEnumerable<RTCItem> rtcItemsToUse = rtcItems.Where(rtcItem => rtcItem.CompanyIncomeCategoryID == cicID);

                    royaltySplitIncomeCategoryRTCItems[incomeType].AddRange(rtcItemsToUse);
                }
            }

            // A single variable reused by every step below. Each LogChange lambda captures the
            // variable itself rather than its value at that moment, and the header rate updates
            // further down read whatever the preceding loop left in it.
            decimal value = 0.0M;

            // F, G and K are looked up outside the per-type loop because the capex passes after it
            // also need them.
            CalculationGroup rtcF = EnumerableFilter.FilterByCode(rtcCalculationGroups, "RTC_F");
            CalculationGroup rtcG = EnumerableFilter.FilterByCode(rtcCalculationGroups, "RTC_G");
            CalculationGroup rtcK = EnumerableFilter.FilterByCode(rtcCalculationGroups, "RTC_K");
            foreach (RTCIncomeType incomeType in MiscUtils.GetEnumEnumerable<RTCIncomeType>())
            {
                CalculationGroup rtcA1 = EnumerableFilter.FilterByCode(rtcCalculationGroups, "RTC_A");
                // Group A rows are inputs: they are summed here but never rewritten.
                decimal sumRTCA = 0.0M;
                List<RTCItem> rtcFiltered = EnumerableFilter.FilterGroupLevelIncomeCategoryRowItems(royaltySplitIncomeCategoryRTCItems[incomeType], rtcA1.CalculationGroupID);
                foreach (RTCItem itemA in rtcFiltered)
                {
                    // Math.Round without a MidpointRounding argument rounds half to even, so with
                    // two places 2.345 becomes 2.34 and 2.355 becomes 2.36. Every rounding in this
                    // method behaves this way.
                    value = Math.Round(itemA.CalculationValue, thisValueDecimalPlaces);
                    sumRTCA += value;
                }
                sumRTCA = Math.Round(sumRTCA, thisValueDecimalPlaces);

                CalculationGroup rtcB = EnumerableFilter.FilterByCode(rtcCalculationGroups, "RTC_B");
                decimal sumRTCB = 0.0M;
                rtcFiltered = EnumerableFilter.FilterGroupLevelIncomeCategoryRowItems(royaltySplitIncomeCategoryRTCItems[incomeType], rtcB.CalculationGroupID);
                // Each B row becomes the rounded sum of its category's detail items in group B.
                // For example, details 10.004 and 2.003 give 12.007, stored as 12.01 with two
                // decimal places. sumRTCB adds the unrounded details and is rounded once after the
                // loop.
                foreach (RTCItem itemB in rtcFiltered)
                {
                    decimal incSubTotal = 0.0M;
                    IEnumerable<RTCItem> rtcDetailItems = EnumerableFilter.FilterIncomeCategoryColumnItems(royaltySplitIncomeCategoryRTCItems[incomeType], rtcB.CalculationGroupID, itemB.CompanyIncomeCategoryID);
                    foreach (RTCItem rtcDetailItem in rtcDetailItems)
                    {
                        value = rtcDetailItem.CalculationValue;
                        incSubTotal += value;
                        sumRTCB += value;
                    }
                    incSubTotal = Math.Round(incSubTotal, thisValueDecimalPlaces);
                    // rtcItemChange decides whether the new figure differs from the stored one;
                    // only then is the change logged and applied, so unchanged rows produce no log
                    // entry here or in the steps below.
                    if (rtcItemChange(itemB, incSubTotal))
                    {
                        LogLogic.LogChange(db.TransactionID, itemB.RTCItemID, lockInfo.UserID, itemB, (proxy) => proxy.UpdateRTCItem(incSubTotal));
                    }
                }
                sumRTCB = Math.Round(sumRTCB, thisValueDecimalPlaces);

                CalculationGroup rtcC = EnumerableFilter.FilterByCode(rtcCalculationGroups, "RTC_C");
                decimal sumRTCC = 0.0M;
                rtcFiltered = EnumerableFilter.FilterGroupLevelIncomeCategoryRowItems(royaltySplitIncomeCategoryRTCItems[incomeType], rtcC.CalculationGroupID);
                // Each C row is the category's A row plus the B row just rewritten, rounded once.
                // For example, A 100.005 and B 25.55 give 125.555, stored as 125.56.
                foreach (RTCItem itemC in rtcFiltered)
                {
                    RTCItem itemCRTCA = EnumerableFilter.FilterGroupLevelIncomeCategoryItem(royaltySplitIncomeCategoryRTCItems[incomeType], rtcA1.CalculationGroupID, itemC.CompanyIncomeCategoryID);
                    RTCItem itemCRTCB = EnumerableFilter.FilterGroupLevelIncomeCategoryItem(royaltySplitIncomeCategoryRTCItems[incomeType], rtcB.CalculationGroupID, itemC.CompanyIncomeCategoryID);
                    value = Math.Round(itemCRTCA.CalculationValue + itemCRTCB.CalculationValue, thisValueDecimalPlaces);
                    sumRTCC += value;
                    if (rtcItemChange(itemC, value))
                    {
                        LogLogic.LogChange(db.TransactionID, itemC.RTCItemID, lockInfo.UserID, itemC, (proxy) => proxy.UpdateRTCItem(value));
                    }
                }
                sumRTCC = Math.Round(sumRTCC, thisValueDecimalPlaces);

                CalculationGroup rtcD = EnumerableFilter.FilterByCode(rtcCalculationGroups, "RTC_D");
                CalculationGroup ctcA = EnumerableFilter.FilterByCode(ctcCalculationGroups, "CTC_A");
                decimal sumRTCD = 0.0M;
                rtcFiltered = EnumerableFilter.FilterGroupLevelIncomeCategoryRowItems(royaltySplitIncomeCategoryRTCItems[incomeType], rtcD.CalculationGroupID);
                // Each D row copies the category's group-level CTC_A value, rounded to the value
                // decimal places.
                foreach (RTCItem itemD in rtcFiltered)
                {
                    CTCItem itemCTCA = EnumerableFilter.FilterGroupLevelIncomeCategoryItem(cTCItems, ctcA.CalculationGroupID, itemD.CompanyIncomeCategoryID);
                    value = Math.Round(itemCTCA.CalculationValue, thisValueDecimalPlaces);
                    sumRTCD += value;
                    if (rtcItemChange(itemD, value))
                    {
                        LogLogic.LogChange(db.TransactionID, itemD.RTCItemID, lockInfo.UserID, itemD, (proxy) => proxy.UpdateRTCItem(value));
                    }
                }
                sumRTCD = Math.Round(sumRTCD, thisValueDecimalPlaces);

                // A per-category running total across the four top-level E lines; the RTC_F step
                // later adds the D row to it.
                Dictionary<int, decimal> rtcEValue = new Dictionary<int, decimal>();

                CalculationGroup rtcE = EnumerableFilter.FilterByCode(rtcCalculationGroups, "RTC_E");
                List<CalculationItem> rtcEItems = EnumerableFilter.FilterByGroup(rtcCalculationItems, rtcE.CalculationGroupID);
                CalculationItem ciATopLevel = EnumerableFilter.FilterBySequence(rtcEItems, 1);
                decimal sumRTCE = 0.0M;
                rtcFiltered = EnumerableFilter.FilterItemLevelIncomeCategoryRowItems(royaltySplitIncomeCategoryRTCItems[incomeType], rtcE.CalculationGroupID, ciATopLevel.CalculationItemID);
                foreach (RTCItem itemE in rtcFiltered)
                {
                    RTCItem itemCRTCB = EnumerableFilter.FilterGroupLevelIncomeCategoryItem(royaltySplitIncomeCategoryRTCItems[incomeType], rtcB.CalculationGroupID, itemE.CompanyIncomeCategoryID);
                    value = itemCRTCB.CalculationValue;
                    rtcEValue[(int)itemE.CompanyIncomeCategoryID] = value;
                    sumRTCE += value;
                    if (rtcItemChange(itemE, value))
                    {
                        LogLogic.LogChange(db.TransactionID, itemE.RTCItemID, lockInfo.UserID, itemE, (proxy) => proxy.UpdateRTCItem(value));
                    }
                }
                sumRTCE = Math.Round(sumRTCE, thisValueDecimalPlaces);

                CalculationGroup ctcT = EnumerableFilter.FilterByCode(ctcCalculationGroups, "CTC_T");
                CalculationGroup ctcB = EnumerableFilter.FilterByCode(ctcCalculationGroups, "CTC_B");
                CalculationGroup ctcC = EnumerableFilter.FilterByCode(ctcCalculationGroups, "CTC_C");
                CalculationItem ciBTopLevel = EnumerableFilter.FilterBySequence(rtcEItems, 2);
                decimal sumRTCF = 0.0M;
                rtcFiltered = EnumerableFilter.FilterItemLevelIncomeCategoryRowItems(royaltySplitIncomeCategoryRTCItems[incomeType], rtcE.CalculationGroupID, ciBTopLevel.CalculationItemID);
                foreach (RTCItem itemF in rtcFiltered)
                {
                    CalculationItem ciTTopLevel = EnumerableFilter.FilterBySequence(EnumerableFilter.FilterByGroup(ctcCalculationItems, ctcT.CalculationGroupID), 1);
                    CTCItem itemCTCT = EnumerableFilter.FilterDetailItem(cTCItems, ctcT.CalculationGroupID, ciTTopLevel.CalculationItemID, itemF.CompanyIncomeCategoryID);

                    value = itemCTCT.CalculationValue;
                    rtcEValue[itemF.CompanyIncomeCategoryID.Value] += value;
                    sumRTCF += value;
                    if (rtcItemChange(itemF, value))
                    {
                        LogLogic.LogChange(db.TransactionID, itemF.RTCItemID, lockInfo.UserID, itemF, (proxy) => proxy.UpdateRTCItem(value));
                    }
                }
                sumRTCF = Math.Round(sumRTCF, thisValueDecimalPlaces);

                CalculationItem ciCTopLevel = EnumerableFilter.FilterBySequence(rtcEItems, 3);
                decimal sumRTCG = 0.0M;
                rtcFiltered = EnumerableFilter.FilterItemLevelIncomeCategoryRowItems(royaltySplitIncomeCategoryRTCItems[incomeType], rtcE.CalculationGroupID, ciCTopLevel.CalculationItemID);
                foreach (RTCItem itemG in rtcFiltered)
                {
                    CTCItem itemCTCB = EnumerableFilter.FilterGroupLevelIncomeCategoryItem(cTCItems, ctcB.CalculationGroupID, itemG.CompanyIncomeCategoryID);
                    CTCItem itemCTCC = EnumerableFilter.FilterGroupLevelIncomeCategoryItem(cTCItems, ctcC.CalculationGroupID, itemG.CompanyIncomeCategoryID);

                    value = Math.Round(itemCTCB.CalculationValue + itemCTCC.CalculationValue, thisValueDecimalPlaces);

                    rtcEValue[itemG.CompanyIncomeCategoryID.Value] += value;
                    sumRTCG += value;
                    if (rtcItemChange(itemG, value))
                    {
                        LogLogic.LogChange(db.TransactionID, itemG.RTCItemID, lockInfo.UserID, itemG, (proxy) => proxy.UpdateRTCItem(value));
                    }
                }
                sumRTCG = Math.Round(sumRTCG, thisValueDecimalPlaces);

                // ebitTotals holds, per category, the sum of that category's details across every
                // E line with Sequence above 4. Each line's total is rounded before it joins
                // sumRTCH, while the category totals are rounded only when written.
                Dictionary<int, decimal> ebitTotals = new Dictionary<int, decimal>();
                List<CalculationItem> rtcHItems = rtcEItems.Where(ci => ci.Sequence > 4).ToList();
                CalculationItem ciDTopLevel = EnumerableFilter.FilterBySequence(rtcEItems, 4);
                decimal sumRTCH = 0.0M;
                List<RTCItem> rtcItemsToSum = EnumerableFilter.FilterItemLevelIncomeCategoryRowItems(royaltySplitIncomeCategoryRTCItems[incomeType], rtcE.CalculationGroupID, ciDTopLevel.CalculationItemID);
                rtcItemsToSum.ForEach(rtcItem => ebitTotals[rtcItem.CompanyIncomeCategoryID.Value] = 0.0M);
                foreach (CalculationItem rtcHItem in rtcHItems)
                {
                    decimal sumLine = 0.0M;
                    foreach (RTCItem rtcItemToSum in rtcItemsToSum)
                    {
                        RTCItem rtcHDItem = EnumerableFilter.FilterDetailItem(royaltySplitIncomeCategoryRTCItems[incomeType], rtcE.CalculationGroupID, rtcHItem.CalculationItemID, rtcItemToSum.CompanyIncomeCategoryID);
                        value = rtcHDItem.CalculationValue;
                        sumLine += value;
                        ebitTotals[rtcItemToSum.CompanyIncomeCategoryID.Value] += value;
                    }
                    sumLine = Math.Round(sumLine, thisValueDecimalPlaces);
                    sumRTCH += sumLine;
                }

                foreach (RTCItem itemH in rtcItemsToSum)
                {
                    decimal ebitValue = Math.Round(ebitTotals[itemH.CompanyIncomeCategoryID.Value], thisValueDecimalPlaces);
                    rtcEValue[itemH.CompanyIncomeCategoryID.Value] += ebitValue;
                    if (rtcItemChange(itemH, ebitValue))
                    {
                        LogLogic.LogChange(db.TransactionID, itemH.RTCItemID, lockInfo.UserID, itemH, (proxy) => proxy.UpdateRTCItem(ebitValue));
                    }
                }
                sumRTCH = Math.Round(sumRTCH, thisValueDecimalPlaces);

                decimal sumRTCI = 0.0M;
                rtcFiltered = EnumerableFilter.FilterGroupLevelIncomeCategoryRowItems(royaltySplitIncomeCategoryRTCItems[incomeType], rtcF.CalculationGroupID);
                foreach (RTCItem itemI in rtcFiltered)
                {
                    RTCItem itemDRTC = EnumerableFilter.FilterGroupLevelIncomeCategoryItem(royaltySplitIncomeCategoryRTCItems[incomeType], rtcD.CalculationGroupID, itemI.CompanyIncomeCategoryID);
                    value = (rtcEValue[itemI.CompanyIncomeCategoryID.Value] + itemDRTC.CalculationValue);
                    sumRTCI += value;
                    if (rtcItemChange(itemI, value))
                    {
                        LogLogic.LogChange(db.TransactionID, itemI.RTCItemID, lockInfo.UserID, itemI, (proxy) => proxy.UpdateRTCItem(value));
                    }
                }
                sumRTCI = Math.Round(sumRTCI, thisValueDecimalPlaces);

                // RTC_G rows are inputs here and are only summed; their stored values feed the
                // RTC_I rows and the capex mining income.
                decimal sumRTCGroupG = 0.0M;
                rtcFiltered = EnumerableFilter.FilterGroupLevelIncomeCategoryRowItems(royaltySplitIncomeCategoryRTCItems[incomeType], rtcG.CalculationGroupID);
                foreach (RTCItem itemGroupG in rtcFiltered)
                {
                    value = Math.Round(itemGroupG.CalculationValue, thisValueDecimalPlaces);
                    sumRTCGroupG += value;
                }
                sumRTCGroupG = Math.Round(sumRTCGroupG, thisValueDecimalPlaces);

                CalculationGroup rtcH = EnumerableFilter.FilterByCode(rtcCalculationGroups, "RTC_H");
                decimal sumRTCJ = 0.0M;
                rtcFiltered = EnumerableFilter.FilterGroupLevelIncomeCategoryRowItems(royaltySplitIncomeCategoryRTCItems[incomeType], rtcH.CalculationGroupID);
                // RTC_H rows count only for categories with mining income; for other categories
                // the sum takes zero, but the stored row is not changed.
                foreach (RTCItem itemJ in rtcFiltered)
                {
                    if (EnumerableFilter.FilterItem(thisCompanyIncomeCategories, itemJ.CompanyIncomeCategoryID.Value).HasMiningIncome)
                    {
                        value = Math.Round(itemJ.CalculationValue, thisValueDecimalPlaces);
                    }
                    else
                    {
                        value = 0.0M;
                    }
                    sumRTCJ += value;
                }
                sumRTCJ = Math.Round(sumRTCJ, thisValueDecimalPlaces);

                CalculationGroup rtcGroupCapexAdjustment = EnumerableFilter.FilterByCode(rtcCalculationGroups, "RTC_Group_Capex_Adjustment");
                CalculationGroup rtcI = EnumerableFilter.FilterByCode(rtcCalculationGroups, "RTC_I");
                decimal sumRTCK = 0.0M;
                rtcFiltered = EnumerableFilter.FilterGroupLevelIncomeCategoryRowItems(royaltySplitIncomeCategoryRTCItems[incomeType], rtcI.CalculationGroupID);
                // Each RTC_I row is the category's F, G, H and capex-adjustment rows added and
                // then rounded once. That row is the capex figure later handed to
                // RoyaltyCalculation.
                foreach (RTCItem itemK in rtcFiltered)
                {
                    RTCItem itemKRTCF = EnumerableFilter.FilterGroupLevelIncomeCategoryItem(royaltySplitIncomeCategoryRTCItems[incomeType], rtcF.CalculationGroupID, itemK.CompanyIncomeCategoryID);
                    RTCItem itemKRTCG = EnumerableFilter.FilterGroupLevelIncomeCategoryItem(royaltySplitIncomeCategoryRTCItems[incomeType], rtcG.CalculationGroupID, itemK.CompanyIncomeCategoryID);
                    RTCItem itemKRTCH = EnumerableFilter.FilterGroupLevelIncomeCategoryItem(royaltySplitIncomeCategoryRTCItems[incomeType], rtcH.CalculationGroupID, itemK.CompanyIncomeCategoryID);
                    RTCItem itemCRTCAdj = EnumerableFilter.FilterGroupLevelIncomeCategoryItem(royaltySplitIncomeCategoryRTCItems[incomeType], rtcGroupCapexAdjustment.CalculationGroupID, itemK.CompanyIncomeCategoryID);

                    value = Math.Round(itemKRTCF.CalculationValue + itemKRTCG.CalculationValue + itemKRTCH.CalculationValue + itemCRTCAdj.CalculationValue, thisValueDecimalPlaces);

                    sumRTCK += value;
                    if (rtcItemChange(itemK, value))
                    {
                        LogLogic.LogChange(db.TransactionID, itemK.RTCItemID, lockInfo.UserID, itemK, (proxy) => proxy.UpdateRTCItem(value));
                    }
                }

                if (sumRTCK < 0M)
                {
                    sumRTCK = 0M;
                }
                else
                {
                    sumRTCK = Math.Round(sumRTCK, thisValueDecimalPlaces);
                }

                CalculationGroup rtcJ = EnumerableFilter.FilterByCode(rtcCalculationGroups, "RTC_J");
                List<CalculationItem> rtcJItems = EnumerableFilter.FilterByGroup(rtcCalculationItems, rtcJ.CalculationGroupID);
                // These two J lines are found by their display text, so the texts must match the
                // stored items exactly; the other J lines are found by Sequence 1 to 3 or by
                // display text further down.
                CalculationItem rtcJ1 = EnumerableFilter.FilterByDisplayText(rtcJItems, "Less royalty expense recouped");
                CalculationItem rtcJ4 = EnumerableFilter.FilterByDisplayText(rtcJItems, "Add company royalty adjustment");

                // One calculator per income type, seeded with the header's refined or unrefined
                // transitional credit to match the type, and with the royalty percentage decimal
                // limit, 0 when none is configured.
                RoyaltyCalculation<int> royaltyCalc = new RoyaltyCalculation<int>((RTCIncomeType.Refined == incomeType) ? rtc.TransitionalCreditRefined : rtc.TransitionalCreditUnrefined, thisPercentageDecimalPlaceLimitForRoyalties ?? 0);

                // Each category of this type is added with its C row, its RTC_I row, its detail on
                // the "Add company royalty adjustment" line and its detail on the "Less royalty
                // expense recouped" line, in that argument order.
                foreach (int cicID in royaltyCICIDSplitByIncomeType[incomeType])
                {
                    RTCItem capexItem = EnumerableFilter.FilterGroupLevelIncomeCategoryItem(royaltySplitIncomeCategoryRTCItems[incomeType], rtcI.CalculationGroupID, cicID);
                    decimal j1Value = EnumerableFilter.FilterDetailItem(royaltySplitIncomeCategoryRTCItems[incomeType], rtcJ.CalculationGroupID, rtcJ4.CalculationItemID, cicID).CalculationValue;
                    RTCItem rtcAValue = EnumerableFilter.FilterGroupLevelIncomeCategoryItem(royaltySplitIncomeCategoryRTCItems[incomeType], rtcC.CalculationGroupID, cicID);
                    RTCItem j1Detail = EnumerableFilter.FilterDetailItem(royaltySplitIncomeCategoryRTCItems[incomeType], rtcJ.CalculationGroupID, rtcJ1.CalculationItemID, cicID);

                    royaltyCalc.AddItem(cicID, rtcAValue.CalculationValue, capexItem.CalculationValue, j1Value, j1Detail.CalculationValue, incomeType);
                }

                // Thrown before SaveChangesAsync, so this method saves none of the changes made in
                // this run; a designated entity is exempt and may carry a negative net expense.
                if (royaltyCalc.NetRoyaltyExpenseByIncomeType(incomeType) < 0M && !isDesignated)
                {
                    throw new ValidationException("Royalty expense cannot be less than zero");
                }

                CalculationItem itemJ1 = EnumerableFilter.FilterBySequence(rtcJItems, 1);
                rtcFiltered = EnumerableFilter.FilterItemLevelIncomeCategoryRowItems(royaltySplitIncomeCategoryRTCItems[incomeType], rtcJ.CalculationGroupID, itemJ1.CalculationItemID);
                foreach (RTCItem rtcJ1Item in rtcFiltered)
                {
                    value = royaltyCalc.GetItem(incomeType, (int)rtcJ1Item.CompanyIncomeCategoryID).RoyaltyPercentageExcludingMinimum;
                    if (rtcItemChange(rtcJ1Item, value))
                    {
                        LogLogic.LogChange(db.TransactionID, rtcJ1Item.RTCItemID, lockInfo.UserID, rtcJ1Item, (proxy) => proxy.UpdateRTCItem(value));
                    }
                }

                // value still holds the percentage written for the last row of the loop above, so
                // the header rate records that row's figure. The header update is logged without
                // an rtcItemChange check.
                if (RTCIncomeType.Refined == incomeType)
                {
                    LogLogic.LogChange(db.TransactionID, (long)rtc.RTCHeaderID, lockInfo.UserID, rtc, (proxy) => proxy.UpdateRateRefined(value));
                }
                else
                {
                    LogLogic.LogChange(db.TransactionID, (long)rtc.RTCHeaderID, lockInfo.UserID, rtc, (proxy) => proxy.UpdateRateUnrefined(value));
                }

                CalculationItem itemJ2 = EnumerableFilter.FilterBySequence(rtcJItems, 2);
                rtcFiltered = EnumerableFilter.FilterItemLevelIncomeCategoryRowItems(royaltySplitIncomeCategoryRTCItems[incomeType], rtcJ.CalculationGroupID, itemJ2.CalculationItemID);
                foreach (RTCItem rtcJ2Item in rtcFiltered)
                {
                    value = royaltyCalc.GetItem(incomeType, (int)rtcJ2Item.CompanyIncomeCategoryID).RoyaltyPercentage;

                    if (rtcItemChange(rtcJ2Item, value))
                    {
                        LogLogic.LogChange(db.TransactionID, rtcJ2Item.RTCItemID, lockInfo.UserID, rtcJ2Item, (proxy) => proxy.UpdateRTCItem(value));
                    }
                }

                if (RTCIncomeType.Refined == incomeType)
                {
                    LogLogic.LogChange(db.TransactionID, (long)rtc.RTCHeaderID, lockInfo.UserID, rtc, (proxy) => proxy.UpdateRateRefinedCapped(value));
                }
                else
                {
                    LogLogic.LogChange(db.TransactionID, (long)rtc.RTCHeaderID, lockInfo.UserID, rtc, (proxy) => proxy.UpdateRateUnrefinedCapped(value));
                }

                CalculationItem itemJ3 = EnumerableFilter.FilterBySequence(rtcJItems, 3);
                rtcFiltered = EnumerableFilter.FilterItemLevelIncomeCategoryRowItems(royaltySplitIncomeCategoryRTCItems[incomeType], rtcJ.CalculationGroupID, itemJ3.CalculationItemID);
                foreach (RTCItem rtcJ3Item in rtcFiltered)
                {
                    value = royaltyCalc.GetItem(incomeType, (int)rtcJ3Item.CompanyIncomeCategoryID).GrossRoyaltyExpenseWithAdjustment;
                    if (rtcItemChange(rtcJ3Item, value))
                    {
                        addReConCorrection = true;
                        LogLogic.LogChange(db.TransactionID, rtcJ3Item.RTCItemID, lockInfo.UserID, rtcJ3Item, (proxy) => proxy.UpdateRTCItem(value));
                    }
                }

                // Located by display text like the two lines above; its figure is the calculator's
                // per-category amount after allocating the transitional credit and applying the
                // company adjustment.
                CalculationItem rtcJ5 = EnumerableFilter.FilterByDisplayText(rtcJItems, "Royalty expense");
                rtcFiltered = EnumerableFilter.FilterItemLevelIncomeCategoryRowItems(royaltySplitIncomeCategoryRTCItems[incomeType], rtcJ.CalculationGroupID, rtcJ5.CalculationItemID);
                foreach (RTCItem rtcJ5Item in rtcFiltered)
                {
                    value = royaltyCalc.GetItem(incomeType, (int)rtcJ5Item.CompanyIncomeCategoryID).GrossRoyaltyExpenseWithAdjustmentAllocatedAfterTransitionalCreditWithCompanyAdjustment;
                    if (rtcItemChange(rtcJ5Item, value))
                    {
                        addReConCorrection = true;
                        LogLogic.LogChange(db.TransactionID, rtcJ5Item.RTCItemID, lockInfo.UserID, rtcJ5Item, (proxy) => proxy.UpdateRTCItem(value));
                    }
                }

                CalculationItem rtcJ6 = EnumerableFilter.FilterByDisplayText(rtcJItems, "Royalty net expense");
                rtcFiltered = EnumerableFilter.FilterItemLevelIncomeCategoryRowItems(royaltySplitIncomeCategoryRTCItems[incomeType], rtcJ.CalculationGroupID, rtcJ6.CalculationItemID);
                foreach (RTCItem rtcJ6Item in rtcFiltered)
                {
                    // The net expense line uses the per-category NetRoyaltyExpense, while the
                    // header total below uses the per-type total from the same calculator, the
                    // figure the negative check tested.
                    value = royaltyCalc.GetItem(incomeType, (int)rtcJ6Item.CompanyIncomeCategoryID).NetRoyaltyExpense;
                    if (rtcItemChange(rtcJ6Item, value))
                    {
                        addReConCorrection = true;
                        LogLogic.LogChange(db.TransactionID, rtcJ6Item.RTCItemID, lockInfo.UserID, rtcJ6Item, (proxy) => proxy.UpdateRTCItem(value));
                    }
                }

                // Header totals are compared directly rather than through rtcItemChange, and a
                // difference also sets addReConCorrection.
                if (RTCIncomeType.Refined == incomeType)
                {
                    decimal royaltyRefined = royaltyCalc.NetRoyaltyExpenseByIncomeType(incomeType);
                    if (royaltyRefined != rtc.RoyaltyRefined)
                    {
                        addReConCorrection = true;
                        LogLogic.LogChange(db.TransactionID, (long)rtc.RTCHeaderID, lockInfo.UserID, rtc, (proxy) => proxy.UpdateRoyaltyRefined(royaltyRefined));
                    }
                }
                else
                {
                    decimal royaltyUnrefined = royaltyCalc.NetRoyaltyExpenseByIncomeType(incomeType);
                    if (royaltyUnrefined != rtc.RoyaltyUnrefined)
                    {
                        addReConCorrection = true;
                        LogLogic.LogChange(db.TransactionID, (long)rtc.RTCHeaderID, lockInfo.UserID, rtc, (proxy) => proxy.UpdateRoyaltyUnrefined(royaltyUnrefined));
                    }
                }

                // Each RTC_K row is the sum of its category's K detail items whose calculation
                // item has CreatedByUserID 0 or Sequence 4 or lower; a user-created item at
                // Sequence 5 or above is skipped. Categories without mining income get 0. For
                // example, details 100 (Sequence 2) and 40 (user-created, Sequence 6) give 100,
                // written unrounded.
                List<CalculationItem> rtcKItems = EnumerableFilter.FilterByGroup(rtcCalculationItems, rtcK.CalculationGroupID);
                decimal sumRTCL = 0M;
                rtcFiltered = EnumerableFilter.FilterGroupLevelIncomeCategoryRowItems(royaltySplitIncomeCategoryRTCItems[incomeType], rtcK.CalculationGroupID);
                foreach (RTCItem rtcKItem in rtcFiltered)
                {
                    CompanyIncomeCategory thisCompanyIncomeCategory = EnumerableFilter.FilterItem(thisCompanyIncomeCategories, (int)rtcKItem.CompanyIncomeCategoryID);

                    var incSubTotal = 0.0M;
                    IEnumerable<RTCItem> rtcDetailItems = EnumerableFilter.FilterIncomeCategoryColumnItems(royaltySplitIncomeCategoryRTCItems[incomeType], rtcK.CalculationGroupID, rtcKItem.CompanyIncomeCategoryID);
                    foreach (RTCItem capexItem in rtcDetailItems)
                    {
                        CalculationItem capexItemCalcItem = EnumerableFilter.FilterItem(rtcKItems, capexItem.CalculationItemID);
                        if (capexItemCalcItem.CreatedByUserID == 0 || capexItemCalcItem.Sequence <= 4)
                        {
                            if (thisCompanyIncomeCategory.HasMiningIncome)
                            {
                                value = capexItem.CalculationValue;
                            }
                            else
                            {
                                value = 0.0M;
                            }
                            incSubTotal += value;
                            sumRTCL += value;
                        }
                    }

                    if (rtcItemChange(rtcKItem, incSubTotal))
                    {
                        LogLogic.LogChange(db.TransactionID, rtcKItem.RTCItemID, lockInfo.UserID, rtcKItem, (proxy) => proxy.UpdateRTCItem(incSubTotal));
                    }
                }
                sumRTCL = Math.Round(sumRTCL, thisValueDecimalPlaces);

                // Copies each refreshed K row, rounded, into the category's detail on K line
                // Sequence 5. It reuses rtcFiltered from the loop above, so it covers the same
                // rows and reads the values just written.
                CalculationItem totalR = rtcKItems.Where(ci => ci.Sequence == 5).SingleOrDefault();
                foreach (RTCItem rtcKItem in rtcFiltered)
                {
                    RTCItem itemC = EnumerableFilter.FilterDetailItem(royaltySplitIncomeCategoryRTCItems[incomeType], rtcK.CalculationGroupID, totalR.CalculationItemID, rtcKItem.CompanyIncomeCategoryID);
                    value = Math.Round(rtcKItem.CalculationValue, thisValueDecimalPlaces);

                    if (rtcItemChange(itemC, value))
                    {
                        LogLogic.LogChange(db.TransactionID, itemC.RTCItemID, lockInfo.UserID, itemC, (proxy) => proxy.UpdateRTCItem(value));
                    }
                }
            }

            // Second pass: one CapexCalcData per income type, holding only that type's categories,
            // is run through CalculateCapex, and the result is kept in fullCapexLookup for the
            // write-back pass.
            foreach (RTCIncomeType incomeType in MiscUtils.GetEnumEnumerable<RTCIncomeType>())
            {
                CapexCalcData calculationData = new CapexCalcData() { Company = thisCompany, CalculationID = thisCalculation.Id };
                foreach (int cicID in royaltyCICIDSplitByIncomeType[incomeType])
                {
                    var cic = EnumerableFilter.FilterItem(thisCompanyIncomeCategories, cicID);
                    // Built as a new CompanyIncomeCategory rather than using the loaded one, so
                    // the MineNumber override does not touch the category used elsewhere. With
                    // ring fencing by company, every category gets MineNumber 1, so mines 2 and 3
                    // are pooled as one; otherwise each category keeps its own number.
                    CompanyIncomeCategory mapCIC = new CompanyIncomeCategory()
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
                        MineNumber = thisCompany.RoyaltyCapexRingFencingMethod == RoyaltyCapexRingFencingMethod.ByCompany ? 1 : cic.MineNumber,
                        CompanyIncomeCategoryID = cic.CompanyIncomeCategoryID,
                        IsNewMine = cic.IsNewMine,
                        CreatedByUserID = cic.CreatedByUserID,
                        MineTypeID = cic.MineTypeID
                    };
                    calculationData.IncomeCategories.Add(mapCIC);

                    // Mining income is the category's RTC_F plus RTC_G rows, and available capex
                    // is its RTC_K row, all read after the per-type updates above; the FC
                    // dictionaries start equal to these.
                    var rtcA4 = EnumerableFilter.FilterGroupLevelIncomeCategoryItem(rtcItems, rtcF.CalculationGroupID, mapCIC.CompanyIncomeCategoryID);
                    var rtcA5 = EnumerableFilter.FilterGroupLevelIncomeCategoryItem(rtcItems, rtcG.CalculationGroupID, mapCIC.CompanyIncomeCategoryID);
                    calculationData.MiningIncome[mapCIC.CompanyIncomeCategoryID] = rtcA4.CalculationValue + rtcA5.CalculationValue;
                    calculationData.FCMiningIncome[mapCIC.CompanyIncomeCategoryID] = calculationData.MiningIncome[mapCIC.CompanyIncomeCategoryID];

                    var rtcK2 = EnumerableFilter.FilterGroupLevelIncomeCategoryItem(rtcItems, rtcK.CalculationGroupID, mapCIC.CompanyIncomeCategoryID);
                    calculationData.AvailableCapex[mapCIC.CompanyIncomeCategoryID] = rtcK2.CalculationValue;
                    calculationData.FCAvailableCapex[mapCIC.CompanyIncomeCategoryID] = calculationData.AvailableCapex[mapCIC.CompanyIncomeCategoryID];
                }

                // Each call gets a single-element list, so capex is computed for this company and
                // income type alone.
                fullCapexLookup[incomeType] = CalculateCapex(new List<CapexCalcData>() { calculationData }, isAfterTransitionCreditReform ? (int?)180 : null);
            }

            // Third pass: writes the CalculateCapex results back. It must follow the second pass
            // because fullCapexLookup is filled there.
            foreach (RTCIncomeType incomeType in MiscUtils.GetEnumEnumerable<RTCIncomeType>())
            {
                CalculationGroup rtcL = EnumerableFilter.FilterByCode(rtcCalculationGroups, "RTC_L");
                CalculationGroup rtcM = EnumerableFilter.FilterByCode(rtcCalculationGroups, "RTC_M");

                foreach (int cicID in royaltyCICIDSplitByIncomeType[incomeType])
                {
                    var cic = EnumerableFilter.FilterItem(thisCompanyIncomeCategories, cicID);
                    // Only categories with mining income and a positive MineNumber on the loaded
                    // category are written; the check uses the category's own number, not the
                    // ring-fenced copy.
                    if (cic.HasMiningIncome && cic.MineNumber > 0)
                    {
                        // Capex results are keyed by the company name, a line feed, then the
                        // category description, and each result dictionary must hold an entry
                        // under this key.
                        string mapKey = string.Format("{0}\n{1}", thisCompany.CompanyName, cic.CategoryDescription);

                        // The RTC_L row gets the Section367E group value and its Sequence 1 detail
                        // gets the Section367E item value; RTC_M gets the Section367F pair the
                        // same way. Each figure is rounded before the change check.
                        var rtcL1 = EnumerableFilter.FilterGroupLevelIncomeCategoryItem(royaltySplitIncomeCategoryRTCItems[incomeType], rtcL.CalculationGroupID, cic.CompanyIncomeCategoryID);
                        decimal capexVal = fullCapexLookup[incomeType].Section367EGroupValue[mapKey];
                        capexVal = Math.Round(capexVal, thisValueDecimalPlaces);

                        if (rtcItemChange(rtcL1, capexVal))
                        {
                            LogLogic.LogChange(db.TransactionID, rtcL1.RTCItemID, lockInfo.UserID, rtcL1, (proxy) => proxy.UpdateRTCItem(capexVal));
                        }

                        CalculationItem rowItem367E = EnumerableFilter.FilterByGroup(rtcCalculationItems, rtcL.CalculationGroupID).Where(ci => ci.Sequence == 1).SingleOrDefault();
                        var rtcItem367EDetail = EnumerableFilter.FilterDetailItem(royaltySplitIncomeCategoryRTCItems[incomeType], rtcL.CalculationGroupID, rowItem367E.CalculationItemID, cic.CompanyIncomeCategoryID);

                        capexVal = Math.Round(fullCapexLookup[incomeType].Section367EItemValue[mapKey], thisValueDecimalPlaces);
                        if (rtcItemChange(rtcItem367EDetail, capexVal))
                        {
                            LogLogic.LogChange(db.TransactionID, rtcItem367EDetail.RTCItemID, lockInfo.UserID, rtcItem367EDetail, (proxy) => proxy.UpdateRTCItem(capexVal));
                        }

                        var rtcM1 = EnumerableFilter.FilterGroupLevelIncomeCategoryItem(royaltySplitIncomeCategoryRTCItems[incomeType], rtcM.CalculationGroupID, cic.CompanyIncomeCategoryID);
                        capexVal = Math.Round(fullCapexLookup[incomeType].Section367FGroupValue[mapKey], thisValueDecimalPlaces);
                        if (rtcItemChange(rtcM1, capexVal))
                        {
                            LogLogic.LogChange(db.TransactionID, rtcM1.RTCItemID, lockInfo.UserID, rtcM1, (proxy) => proxy.UpdateRTCItem(capexVal));
                        }

                        CalculationItem rowItem367F = EnumerableFilter.FilterByGroup(rtcCalculationItems, rtcM.CalculationGroupID).Where(ci => ci.Sequence == 1).SingleOrDefault();
                        var rtcItem367FDetail = EnumerableFilter.FilterDetailItem(royaltySplitIncomeCategoryRTCItems[incomeType], rtcM.CalculationGroupID, rowItem367F.CalculationItemID, cic.CompanyIncomeCategoryID);

                        capexVal = Math.Round(fullCapexLookup[incomeType].Section367FItemValue[mapKey], thisValueDecimalPlaces);
                        if (rtcItemChange(rtcItem367FDetail, capexVal))
                        {
                            LogLogic.LogChange(db.TransactionID, rtcItem367FDetail.RTCItemID, lockInfo.UserID, rtcItem367FDetail, (proxy) => proxy.UpdateRTCItem(capexVal));
                        }
                    }
                }

                CalculationItem rowItemCapexUtilised = EnumerableFilter.FilterByGroup(rtcCalculationItems, rtcK.CalculationGroupID).Where(ci => ci.Sequence == 6).SingleOrDefault();
                CalculationItem rowItemClosingCapex = EnumerableFilter.FilterByGroup(rtcCalculationItems, rtcK.CalculationGroupID).Where(ci => ci.Sequence == 7).SingleOrDefault();
                foreach (int cicID in royaltyCICIDSplitByIncomeType[incomeType])
                {
                    var cic = EnumerableFilter.FilterItem(thisCompanyIncomeCategories, cicID);
                    if (cic.HasMiningIncome && cic.MineNumber > 0)
                    {
                        string mapKey = string.Format("{0}\n{1}", thisCompany.CompanyName, cic.CategoryDescription);
                        var rtcItemCapexUtilised = EnumerableFilter.FilterDetailItem(royaltySplitIncomeCategoryRTCItems[incomeType], rtcK.CalculationGroupID, rowItemCapexUtilised.CalculationItemID, cic.CompanyIncomeCategoryID);
                        value = Math.Round(fullCapexLookup[incomeType].CapexUtilised[mapKey], thisValueDecimalPlaces);
                        if (rtcItemChange(rtcItemCapexUtilised, value))
                        {
                            LogLogic.LogChange(db.TransactionID, rtcItemCapexUtilised.RTCItemID, lockInfo.UserID, rtcItemCapexUtilised, (proxy) => proxy.UpdateRTCItem(value));
                        }

                        var rtcItemClosingCapex = EnumerableFilter.FilterDetailItem(royaltySplitIncomeCategoryRTCItems[incomeType], rtcK.CalculationGroupID, rowItemClosingCapex.CalculationItemID, cic.CompanyIncomeCategoryID);
                        value = Math.Round(fullCapexLookup[incomeType].ClosingCapex[mapKey], thisValueDecimalPlaces);
                        if (rtcItemChange(rtcItemClosingCapex, value))
                        {
                            LogLogic.LogChange(db.TransactionID, rtcItemClosingCapex.RTCItemID, lockInfo.UserID, rtcItemClosingCapex, (proxy) => proxy.UpdateRTCItem(value));
                        }
                    }
                }
            }

            // A single save persists every item and header change made above;
            // CommentsLogic.CheckValueChange then runs for the tax period with the "RTC" key.
            await db.SaveChangesAsync();
            await CommentsLogic.CheckValueChange(db, thisTaxPeriod.TaxPeriodID, "RTC");

            if (addReConCorrection)
            {
                // Reruns CTC on the saved RTC figures when a royalty expense line or a header
                // royalty total changed.
                await CalculateCTC(db, thisCalculation.Id, lockInfo);
            }

            // Runs on every call that gets past the early returns and the royalty check, whether
            // or not CTC was rerun.
            await CalculateRTL(db, thisTaxPeriod.TaxPeriodID, lockInfo);
        }

        // The setters the LogChange calls above apply: an RTC line's value, and on the header the
        // royalty rate excluding the minimum (Rate), the rate with the minimum applied (RateCapped)
        // and the net royalty expense (Royalty), per income type.
        private static void UpdateRTCItem(this RTCItem rtcItem, decimal value) => rtcItem.CalculationValue = value;
        private static void UpdateRateRefined(this RTCHeader rtcHeader, decimal value) => rtcHeader.RoyaltyPctExclMinRefined = value;
        private static void UpdateRateUnrefined(this RTCHeader rtcHeader, decimal value) => rtcHeader.RoyaltyPctExclMinUnrefined = value;
        private static void UpdateRateRefinedCapped(this RTCHeader rtcHeader, decimal value) => rtcHeader.RoyaltyPctRefined = value;
        private static void UpdateRateUnrefinedCapped(this RTCHeader rtcHeader, decimal value) => rtcHeader.RoyaltyPctUnrefined = value;
        private static void UpdateRoyaltyRefined(this RTCHeader rtcHeader, decimal value) => rtcHeader.RoyaltyRefined = value;
        private static void UpdateRoyaltyUnrefined(this RTCHeader rtcHeader, decimal value) => rtcHeader.RoyaltyUnrefined = value;
    }
}
