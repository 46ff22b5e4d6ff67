/*
 * Builds a combined RTC report across several companies and returns it wrapped in a CombinedRTC,
 * with the figures split into Refined and Unrefined income types. First it zeroes royalty figures
 * on income categories that do not qualify. When any category has mining income with a mine
 * number, it then works out capex per division group or per single company through
 * CombinedIncomeTaxDesignatedLogic. Next it builds one column group per company and income type
 * plus a Total column, and walks the template groups in order to open sections, add rows and fill
 * inclusion-weighted cells. Finally it merges the per-type sections into the CRTC alternative and
 * reruns the royalty calculation over the merged Royalty Expense rows, writing the results back
 * into the cells.
 */
using EnumsNET;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Diagnostics.Tracing;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Management;
using System.Web.UI.WebControls;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Reporting;
using RenveFen.Utilities.Exceptions;
using RenveFen.Utilities.Extensions;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;
using TemplateGroup = RenveFen.Framework.Model.Entities.TemplateGroup;
using Company = RenveFen.Framework.Model.Entities.Company;
using CompanyIncomeCategory = RenveFen.Framework.Model.Entities.CompanyIncomeCategory;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;


namespace RenveFen.Logic
{
    public static partial class GroupLogic
    {
        /// <summary>
        /// companyData must carry, for each company, its RTC calculation groups, group-level and
        /// detail RTC items and income categories. The CICs list of every entry is rebuilt and its
        /// category objects are changed in place, so callers see the zeroed values afterwards.
        /// consolidateCapex is passed to the capex calculations and also swaps the RTC_K row
        /// captions for fixed names.
        /// </summary>
        internal async static Task<CombinedRTC> CreateCombinedRTCTable(IRenveFenDbContext db, TaxPeriod taxPeriod, List<CompanyGroupRTCData> companyData, List<TemplateGroup> templateGroupList, int currentUserID, bool consolidateCapex)
        {
            // The report and its single alternative exist before any check, so even the early
            // return below hands back a report object.
            var report = new Reporting.Report("Combined RTC", taxPeriod);
            var alt = report.AddAlternative("CRTC", "Combined RTC", taxPeriod);
            var showCapex = new Dictionary<RTCLogic.RTCIncomeType, Dictionary<int, bool>>();

            // incomeTypes drives every per-type dictionary below, and its first entry is the base
            // list that the other types' sections are merged into at the end.
            var incomeTypes = GetUsedIncomeTypes(companyData);
            // With no income types there is nothing to lay out, and the merge step later indexes
            // incomeTypes[0], so the method stops here.
            if (incomeTypes.Count == 0)
                return new CombinedRTC(report, showCapex);

            // This flag decides two things later: whether capex is calculated at all, and whether
            // the link rows RTC_H, RTC_K, RTC_L and RTC_M get a row group in the report.
            var hasMineRows = companyData.Any(cd => cd.CICs.Any(cic => cic.HasMiningIncome && cic.MineNumber > 0));
 
            // Collects the distinct designated-entity company IDs named by any group of any
            // company, with null IDs dropped.
            var designatedEntityIds = companyData.SelectMany(y => y.Groups.Select(z => z.DesignatedEntityCompanyID)).Where(x => x.HasValue).Select(x => x.Value).Distinct().ToList();
            // When no group names a designated entity, the two adjustment breakdown groups lose
            // their place as section starters further down.
            var anyDesignatedEntityIds = designatedEntityIds.Any();

            // The ring-fencing method defaults to Group. It is taken from the designated entity
            // only when exactly one is named and that company is in companyData, so with two or
            // more designated entities the default stays. The chosen method feeds both capex
            // calculations and the RTC_K section title.
            var royaltyCapexRingFencingMethod = RoyaltyCapexRingFencingMethod.Group;
            if (designatedEntityIds.Count == 1)
            {
                // SingleOrDefault throws if companyData holds two entries with this CompanyID, and
                // it returns null when the designated company is not part of the report.
                var designatedEntityCompanyData = companyData.SingleOrDefault(x => x.Company.CompanyID == designatedEntityIds[0]);
                if (designatedEntityCompanyData != null)
                {
                    royaltyCapexRingFencingMethod = designatedEntityCompanyData.Company.RoyaltyCapexRingFencingMethod;
                }
            }

            foreach (var data in companyData)
            {
                // The company credit is summed before the categories are reset, over the
                // profile-selected categories only, and every qualifying category later receives
                // this company total rather than its own share. Example: selected categories with
                // credits 100 and 50 give 150, and each qualifying category is then set to 150.
                var companyTransitionalCredit = (decimal)data.CICs.Where(x => x.SelectedInProfile).Sum(x => x.TransitionalCredit);
                // The company-level refined and unrefined credits are kept only when
                // CalcCreatedAfterVersion180 is set, the company is selected for submission and at
                // least one of its categories is selected in the profile.
                var companyCreditKept = data.CalcCreatedAfterVersion180 && data.SelectedForSubmission && data.CICs.Any(x => x.SelectedInProfile);
                // Every category starts from zero on all royalty figures, and they are copied back
                // only when the category qualifies. Unselected categories, or companies whose
                // calculation is older, therefore add nothing to the royalty figures.
                data.CICs = data.CICs.Select(cic =>
                {
                    decimal transitionalCredit = 0;
                    decimal royalty = 0;
                    decimal royaltyWithoutMinimum = 0;
                    decimal royaltyExpenseUnrecouped = 0;
                    decimal transitionalCreditRefined = companyCreditKept ? data.RTC.TransitionalCreditRefined : 0;
                    decimal transitionalCreditUnrefined = companyCreditKept ? data.RTC.TransitionalCreditUnrefined : 0;
                    decimal adjustment = 0;
                    decimal grossRoyaltyExpenseWithAdjustment = 0;
                    decimal grossRoyaltyExpenseWithAdjustmentAllocatedAfterTransitionalCredit = 0;
                    decimal grossRoyaltyExpenseWithAdjustmentAllocatedAfterTransitionalCreditWithCompanyAdjustment = 0;
                    decimal netRoyaltyExpense = 0;

                    // A category qualifies only when all three conditions hold, and a null
                    // unrecouped royalty expense is read as zero.
                    if (data.CalcCreatedAfterVersion180 && cic.SelectedInProfile && data.SelectedForSubmission)
                    {
                        transitionalCredit = companyTransitionalCredit;
                        royalty = cic.Royalty;
                        royaltyWithoutMinimum = cic.RoyaltyWithoutMinimum;
                        royaltyExpenseUnrecouped = cic.RoyaltyExpenseUnrecouped ?? 0.0M;
                        adjustment = cic.Adjustment;
                        grossRoyaltyExpenseWithAdjustment = cic.GrossRoyaltyExpenseWithAdjustment;
                        grossRoyaltyExpenseWithAdjustmentAllocatedAfterTransitionalCredit = cic.GrossRoyaltyExpenseWithAdjustmentAllocatedAfterTransitionalCredit;
                        grossRoyaltyExpenseWithAdjustmentAllocatedAfterTransitionalCreditWithCompanyAdjustment = cic.GrossRoyaltyExpenseWithAdjustmentAllocatedAfterTransitionalCreditWithCompanyAdjustment;
                        netRoyaltyExpense = cic.NetRoyaltyExpense;
                    }

                    cic.TransitionalCredit = transitionalCredit;
                    cic.Royalty = royalty;
                    cic.RoyaltyWithoutMinimum = royaltyWithoutMinimum;
                    cic.RoyaltyExpenseUnrecouped = royaltyExpenseUnrecouped;
                    // These two are company-level values, yet they are written once per category.
                    // They are kept whenever the company qualifies and any category is selected.
                    data.RTC.TransitionalCreditRefined = transitionalCreditRefined;
                    data.RTC.TransitionalCreditUnrefined = transitionalCreditUnrefined;
                    cic.Adjustment = adjustment;
                    cic.GrossRoyaltyExpenseWithAdjustment = grossRoyaltyExpenseWithAdjustment;
                    cic.GrossRoyaltyExpenseWithAdjustmentAllocatedAfterTransitionalCredit = grossRoyaltyExpenseWithAdjustmentAllocatedAfterTransitionalCredit;
                    cic.GrossRoyaltyExpenseWithAdjustmentAllocatedAfterTransitionalCreditWithCompanyAdjustment = grossRoyaltyExpenseWithAdjustmentAllocatedAfterTransitionalCreditWithCompanyAdjustment;
                    cic.NetRoyaltyExpense = netRoyaltyExpense;

                    return cic;
                }).ToList();
            }

            // Holds one capex result per income type. The entries are replaced as groups and
            // companies are processed, and the RTC_K, RTC_L and RTC_M rows read them back by a
            // "CompanyName\nCategoryDescription" key.
            var capexData = new Dictionary<RTCLogic.RTCIncomeType, CalculationLogic.CapexData>();

            incomeTypes.ForEach(incomeType =>
            {
                capexData[incomeType] = new CalculationLogic.CapexData();
            });

            // Capex is worked out only when a mine row exists. Otherwise capexData keeps its empty
            // results, and the link rows that would read it are not created.
            if (hasMineRows)
            {
                CombinedIncomeTaxDesignatedLogic designatedLogic = new CombinedIncomeTaxDesignatedLogic();

                // Unions the group lists of all companies and keeps the IDs of taxpayer groups.
                // Distinct on the IDs covers a group that arrives as separate objects through
                // several companies. Aggregate needs at least one company in companyData.
                var divisionGroupIDs = companyData.Select(cd => cd.Groups).Aggregate((curr, next) => next.Union(curr).ToList()).Where(dg => dg.IsTaxPayer == true).Select(dg => dg.GroupID).Distinct().ToList();
                var regularGroupIDs = new List<int>();
                // A division group stays only when its mismatch check reports no mismatch or an
                // accepted one, and each check awaits its own database call.
                foreach (var divisionGroupID in divisionGroupIDs)
                {
                    var divisionMismatchType = await CalculationLogic.CheckDivisionMismatch(db, divisionGroupID, taxPeriod.TaxPeriodID, currentUserID);
                    if (divisionMismatchType == DivisionMismatchType.NoMismatch || divisionMismatchType == DivisionMismatchType.MismatchAccepted)
                        regularGroupIDs.Add(divisionGroupID);
                }
                // The IDs that failed the mismatch check are removed in place, so the access check
                // below runs only on the remaining groups.
                divisionGroupIDs.RemoveAll(x => !regularGroupIDs.Contains(x));

                var allCompanyIDs = companyData.Select(cd => cd.Company.CompanyID).ToList();
                var groupIDsToRemove = new List<int>();
                // A group is also dropped unless every company the current user can reach in it is
                // present in companyData. Group capex is therefore pooled only when the whole
                // group is inside this report.
                foreach (var divisionGroupID in divisionGroupIDs)
                {
                    var allCompaniesOwnedBy100Percent = (await db.SelectCompaniesAccessibleByGroupAndUser(divisionGroupID, currentUserID)).Select(dgc => dgc.CompanyID).Distinct().All(x => allCompanyIDs.Contains(x));
                    if (!allCompaniesOwnedBy100Percent)
                        groupIDsToRemove.Add(divisionGroupID);
                }
                divisionGroupIDs.RemoveAll(x => groupIDsToRemove.Contains(x));

                // Companies already pooled into a division group. They are skipped by later groups
                // and by the per-company pass below, so each company's capex enters exactly one
                // calculation.
                var checkedCompanyIDs = new List<Company>();
  
                foreach (var divisionGroupID in divisionGroupIDs)
                {
                    // Per group, each income type gets a list that receives one CapexCalcData per
                    // pooled company.
                    var capexCalcData = new Dictionary<RTCLogic.RTCIncomeType, List<CalculationLogic.CapexCalcData>>();
                    incomeTypes.ForEach(i => { capexCalcData[i] = new List<CalculationLogic.CapexCalcData>(); });
                    bool calcsCreatedAfterVersion180 = true;
                    foreach (var data in companyData)
                    {
                        // A company is skipped when none of its categories is refined or
                        // unrefined, when it is outside this group, or when an earlier group
                        // already took it.
                        if (data.CICs.All(cic => cic.IsRefined == null))
                            continue;
                        if (!data.Groups.Any(dg => dg.GroupID == divisionGroupID))
                            continue;
                        if (checkedCompanyIDs.Contains(data.Company))
                            continue;
                        else
                            checkedCompanyIDs.Add(data.Company);

                        calcsCreatedAfterVersion180 &= data.CalcCreatedAfterVersion180;
                        incomeTypes.ForEach(incomeType => { capexData[incomeType] = new CalculationLogic.CapexData(); });
                        // calcData splits this company's categories by income type. Mining income
                        // per category is the RTC_F value plus the RTC_G value, available capex is
                        // the RTC_K value, and the FC copies equal the local values.
                        var calcData = new Dictionary<RTCLogic.RTCIncomeType, CalculationLogic.CapexCalcData>();
                        incomeTypes.ForEach(i => calcData[i] = new CalculationLogic.CapexCalcData());
                        foreach (var cic in data.CICs)
                        {
                            // Only get the correct Mining Income and Available Capex. 
                            var rtcGroupGroupF = data.RTCCalcGroups.FilterByCode("RTC_F");
                            // F and G are read at group level for this category. Example: F 1,000
                            // and G 200 give a mining income of 1,200 under the category's ID.
                            var rtcItemGroupF = data.RTCItems.FilterGroupLevelIncomeCategoryItem(rtcGroupGroupF.CalculationGroupID, cic.CompanyIncomeCategoryID);
                            var rtcGroupGroupG = data.RTCCalcGroups.FilterByCode("RTC_G");
                            var rtcItemGroupG = data.RTCItems.FilterGroupLevelIncomeCategoryItem(rtcGroupGroupG.CalculationGroupID, cic.CompanyIncomeCategoryID);
                            // A refined category goes to the Refined entry and an unrefined one to
                            // the Unrefined entry, while a null IsRefined adds nothing to either.
                            if (cic.IsRefined == true)
                            {
                                calcData[RTCLogic.RTCIncomeType.Refined].IncomeCategories.Add(cic);
                                calcData[RTCLogic.RTCIncomeType.Refined].MiningIncome[cic.CompanyIncomeCategoryID] = rtcItemGroupF.CalculationValue + rtcItemGroupG.CalculationValue;
                                //If there is a consolidation point of view is the same as local currency
                                calcData[RTCLogic.RTCIncomeType.Refined].FCMiningIncome[cic.CompanyIncomeCategoryID] = calcData[RTCLogic.RTCIncomeType.Refined].MiningIncome[cic.CompanyIncomeCategoryID];

                            }
                            else if (cic.IsRefined == false)
                            {
                                calcData[RTCLogic.RTCIncomeType.Unrefined].IncomeCategories.Add(cic);
                                calcData[RTCLogic.RTCIncomeType.Unrefined].MiningIncome[cic.CompanyIncomeCategoryID] = rtcItemGroupF.CalculationValue + rtcItemGroupG.CalculationValue;
                                //If there is a consolidation point of view is the same as local currency
                                calcData[RTCLogic.RTCIncomeType.Unrefined].FCMiningIncome[cic.CompanyIncomeCategoryID] = calcData[RTCLogic.RTCIncomeType.Unrefined].MiningIncome[cic.CompanyIncomeCategoryID];
                            }

                            var rtcGroupGroupK = data.RTCCalcGroups.FilterByCode("RTC_K");
                            var rtcItemGroupK = data.RTCItems.FilterGroupLevelIncomeCategoryItem(rtcGroupGroupK.CalculationGroupID, cic.CompanyIncomeCategoryID);
                            if (cic.IsRefined == true)
                            {
                                // Available capex is keyed by CompanyIncomeCategoryID, like mining
                                // income, so both dictionaries describe the same categories.
                                calcData[RTCLogic.RTCIncomeType.Refined].AvailableCapex[cic.CompanyIncomeCategoryID] = rtcItemGroupK.CalculationValue;
                                //If there is a consolidation point of view is the same as local currency
                                calcData[RTCLogic.RTCIncomeType.Refined].FCAvailableCapex[cic.CompanyIncomeCategoryID] = calcData[RTCLogic.RTCIncomeType.Refined].AvailableCapex[cic.CompanyIncomeCategoryID];
                            }
                            else if (cic.IsRefined == false)
                            {
                                calcData[RTCLogic.RTCIncomeType.Unrefined].AvailableCapex[cic.CompanyIncomeCategoryID] = rtcItemGroupK.CalculationValue;
                                //If there is a consolidation point of view is the same as local currency
                                calcData[RTCLogic.RTCIncomeType.Unrefined].FCAvailableCapex[cic.CompanyIncomeCategoryID] = calcData[RTCLogic.RTCIncomeType.Unrefined].AvailableCapex[cic.CompanyIncomeCategoryID];
                            }
                            
                        }

                        // Each pooled company adds one entry per income type, even when it has no
                        // category of that type.
                        incomeTypes.ForEach(incomeType =>
                        {
                            capexCalcData[incomeType].Add(calcData[incomeType]);
                        });
                    }
                    // Runs the group calculation per income type. The last argument is the sum of
                    // available capex currently held in capexData across all income types, rounded
                    // to two decimals. GetCapexData is read right after its Calculate call, so the
                    // two calls must stay paired and in this order.
                    incomeTypes.ForEach(incomeType =>
                    {
                        designatedLogic.Calculate(capexCalcData[incomeType], consolidateCapex, royaltyCapexRingFencingMethod, Math.Round(incomeTypes.Select(x => capexData[x].AvailableCapex.Sum(y => y.Value)).Sum(), 2));
                        capexData[incomeType] = designatedLogic.GetCapexData();
                    });
                }

                //Do capex for non-regular
                foreach (var data in companyData)
                {
                    // Companies not pooled into any kept division group get their capex worked out
                    // alone, from the same F plus G and K inputs as above.
                    if (checkedCompanyIDs.Contains(data.Company))
                        continue;
                    // Companies with no refined or unrefined category have nothing to calculate
                    // and are passed over.
                    if (data.CICs.All(cic => cic.IsRefined == null))
                        continue;
                    
                    incomeTypes.ForEach(incomeType => { capexData[incomeType] = new CalculationLogic.CapexData(); });
                    var calcData = new Dictionary<RTCLogic.RTCIncomeType, CalculationLogic.CapexCalcData>();
                    incomeTypes.ForEach(incomeType => calcData[incomeType] = new CalculationLogic.CapexCalcData());
                    foreach (var cic in data.CICs)
                    {
                        // Only get the correct Mining Income and Available Capex. 
                        var rtcGroupGroupF = data.RTCCalcGroups.FilterByCode("RTC_F");
                        var rtcItemGroupF = data.RTCItems.FilterGroupLevelIncomeCategoryItem(rtcGroupGroupF.CalculationGroupID, cic.CompanyIncomeCategoryID);
                        var rtcGroupGroupG = data.RTCCalcGroups.FilterByCode("RTC_G");
                        var rtcItemGroupG = data.RTCItems.FilterGroupLevelIncomeCategoryItem(rtcGroupGroupG.CalculationGroupID, cic.CompanyIncomeCategoryID);
                        if (cic.IsRefined == true)
                        {
                            calcData[RTCLogic.RTCIncomeType.Refined].IncomeCategories.Add(cic);
                            calcData[RTCLogic.RTCIncomeType.Refined].MiningIncome[cic.CompanyIncomeCategoryID] = rtcItemGroupF.CalculationValue + rtcItemGroupG.CalculationValue;
                            //If there is a consolidation point of view is the same as local currency
                            calcData[RTCLogic.RTCIncomeType.Refined].FCMiningIncome[cic.CompanyIncomeCategoryID] = calcData[RTCLogic.RTCIncomeType.Refined].MiningIncome[cic.CompanyIncomeCategoryID];

                        }
                        else if (cic.IsRefined == false)
                        {
                            calcData[RTCLogic.RTCIncomeType.Unrefined].IncomeCategories.Add(cic);
                            calcData[RTCLogic.RTCIncomeType.Unrefined].MiningIncome[cic.CompanyIncomeCategoryID] = rtcItemGroupF.CalculationValue + rtcItemGroupG.CalculationValue;
                            //If there is a consolidation point of view is the same as local currency
                            calcData[RTCLogic.RTCIncomeType.Unrefined].FCMiningIncome[cic.CompanyIncomeCategoryID] = calcData[RTCLogic.RTCIncomeType.Unrefined].MiningIncome[cic.CompanyIncomeCategoryID];
                        }

                        var rtcGroupGroupK = data.RTCCalcGroups.FilterByCode("RTC_K");
                        var rtcItemGroupK = data.RTCItems.FilterGroupLevelIncomeCategoryItem(rtcGroupGroupK.CalculationGroupID, cic.CompanyIncomeCategoryID);
                        if (cic.IsRefined == true)
                        {
                            calcData[RTCLogic.RTCIncomeType.Refined].AvailableCapex[cic.CompanyIncomeCategoryID] = rtcItemGroupK.CalculationValue;
                            //If there is a consolidation point of view is the same as local currency
                            calcData[RTCLogic.RTCIncomeType.Refined].FCAvailableCapex[cic.CompanyIncomeCategoryID] = calcData[RTCLogic.RTCIncomeType.Refined].AvailableCapex[cic.CompanyIncomeCategoryID];
                        }
                        else if (cic.IsRefined == false)
                        {
                            calcData[RTCLogic.RTCIncomeType.Unrefined].AvailableCapex[cic.CompanyIncomeCategoryID] = rtcItemGroupK.CalculationValue;
                            //If there is a consolidation point of view is the same as local currency
                            calcData[RTCLogic.RTCIncomeType.Unrefined].FCAvailableCapex[cic.CompanyIncomeCategoryID] = calcData[RTCLogic.RTCIncomeType.Unrefined].AvailableCapex[cic.CompanyIncomeCategoryID];
                        }

                    }

                    incomeTypes.ForEach(incomeType =>
                    {
                        // In this pass GetCapexData takes the single company's data directly, with
                        // the same consolidation flag, ring-fencing method and rounded capex
                        // total.
                        capexData[incomeType] = designatedLogic.GetCapexData(calcData[incomeType], consolidateCapex, royaltyCapexRingFencingMethod, Math.Round(incomeTypes.Select(x => capexData[x].AvailableCapex.Sum(y => y.Value)).Sum(), 2));
                    });
                }
            }

            #region Create report
            // A section is opened only for these template group codes. Every other visible
            // template group becomes a row group inside the section opened most recently.
            var reportCodes = new List<string>() {    
                "RTC_A",
                "RTC_D",
                "RTC_J",
                "RTC_K",
                "RTC_Group_Capex_Adjustment_Breakdown",
                "RTC_Group_Royalty_Adjustment_Breakdown"
            };

            // For link codes, the group row itself is filled from group-level figures or capex
            // results: RTC_H, RTC_L and RTC_M set values for mine categories, RTC_K sets none
            // there, and non-mine categories get a cleared cell.
            var linkCodes = new string[]
            {
                //Manual Lines
                "RTC_H",
                "RTC_K",
                "RTC_L",
                "RTC_M",
            };

            // Without a designated entity, the breakdown groups stop opening their own sections
            // and are treated like any other template group.
            if (anyDesignatedEntityIds == false)
            {
                reportCodes.Remove("RTC_Group_Capex_Adjustment_Breakdown");
                reportCodes.Remove("RTC_Group_Royalty_Adjustment_Breakdown");
            }
            var reportCodesAsArray = reportCodes.ToArray();

            // Each income type gets its own section list and column group list, built in parallel
            // and merged only at the end.
            var incomeTypeSectionLists = new Dictionary<RTCLogic.RTCIncomeType, Reporting.SectionList>();
            var incomeTypeColumnGroupLists = new Dictionary<RTCLogic.RTCIncomeType, Reporting.ColumnGroupList>();
            foreach (var it in incomeTypes)
            {
                incomeTypeSectionLists[it] = new Reporting.SectionList();
                incomeTypeColumnGroupLists[it] = new Reporting.ColumnGroupList(null, it.ToString(), string.Empty);

                // The empty branch lets Refined through only when a refined category exists, and
                // Unrefined only when an unrefined one exists; every other case skips the Total
                // column. Example: if all companies have only unrefined categories, Unrefined gets
                // a Total column and Refined gets none.
                if (it == RTCLogic.RTCIncomeType.Refined && companyData.Any(d => d.CICs.Any(cic => cic.IsRefined == true)))
                { }
                else if (it != RTCLogic.RTCIncomeType.Unrefined || !companyData.Any(d => d.CICs.Any(cic => cic.IsRefined == false)))
                    continue;

                // The Total column is given -1, and the royalty step at the end picks Total
                // columns by MetaData.Find<int>() == -1. Category columns pass cic.Sequence in
                // that place instead.
                incomeTypeColumnGroupLists[it].Add($"{it}::Total", "Total", it, -1).AddColumn($"{it}::Total", "Total", typeof(decimal), -1);
            }



            //Create columns from the calculated data
            for (int x = 0; x < companyData.Count; x++)
            {
                // x, the company's position in companyData, is stored on its column groups. The
                // group key is "Refined::{CompanyID}" or "Unrefined::{CompanyID}" and the column
                // key is "{CompanyID}::{CompanyIncomeCategoryID}", and later lookups rebuild
                // exactly these strings.
                var data = companyData[x];

                // A company with no categories gets no column group, and the row-filling loop
                // below skips it for the same reason.
                if (data.CICs.Count == 0)
                    continue;

                if (data.CICs.Any(cic => cic.IsRefined != null))
                {
                    // A company gets a Refined group only if it has a refined category and an
                    // Unrefined group only if it has an unrefined one, captioned with (R) or (U)
                    // after the company name.
                    var columnGroupRefined = data.CICs.Any(cic => cic.IsRefined == true) ? incomeTypeColumnGroupLists[RTCLogic.RTCIncomeType.Refined].Add($"{RTCLogic.RTCIncomeType.Refined}::{data.Company.CompanyID}", $"{data.Company.CompanyName}(R)", RTCLogic.RTCIncomeType.Refined, x, data.Company, data.TaxPeriod) : null;
                    var columnGroupUnrefined = data.CICs.Any(cic => cic.IsRefined == false) ? incomeTypeColumnGroupLists[RTCLogic.RTCIncomeType.Unrefined].Add($"{RTCLogic.RTCIncomeType.Unrefined}::{data.Company.CompanyID}", $"{data.Company.CompanyName}(U)", RTCLogic.RTCIncomeType.Unrefined, x, data.Company, data.TaxPeriod) : null;
                    for (int y = 0; y < data.CICs.Count; y++)
                    {
                        var cic = data.CICs[y];

                        if (cic.IsRefined == null)
                            continue;

                        // .Value throws if GetIncomeType returns null, so this relies on the null
                        // IsRefined check just above.
                        var incomeType = GlobalLogic.GetIncomeType(cic).Value;
                        var columnGroup = incomeTypeColumnGroupLists[incomeType][$"{incomeType}::{data.Company.CompanyID}"];

                        String columnName = $"{data.Company.CompanyID}::{cic.CompanyIncomeCategoryID}";

                        // Only include the Mine Number in the description if there's an Income Category with that Mine Number
                        String colDescription = data.Company.CompanyName + "\n" + cic.CategoryDescription + "\nDr / (Cr)";
                        // Example: mine 3 marked new gives a third caption line "Mine 3 (New)". A
                        // mine number of 0, or no mining income, keeps the plain three-line
                        // caption.
                        if (cic.HasMiningIncome && cic.MineNumber > 0)
                        {
                            if (cic.IsNewMine)
                            {
                                colDescription = $"{data.Company.CompanyName}\n{cic.CategoryDescription}\nMine {cic.MineNumber} (New)\nDr / (Cr)";
                            }
                            else
                            {
                                colDescription = $"{data.Company.CompanyName}\n{cic.CategoryDescription}\nMine {cic.MineNumber}\nDr / (Cr)";
                            }
                        }

                        // Columns inside a group are ordered by cic.Sequence. The company and
                        // category are stored as metadata, which the royalty step reads back to
                        // feed its items.
                        columnGroup.AddColumn(columnName, colDescription, typeof(decimal), cic.Sequence, data.Company, cic);
                    }
                }
            }

            var sectionsByIncomeType = new Dictionary<RTCLogic.RTCIncomeType, Reporting.Section>();

            // Template groups are processed in list order, and that order fixes the report layout;
            // a hidden group is skipped together with all its rows.
            foreach (var cgd in templateGroupList)
            {
                if (cgd.Hidden == true)
                    continue;

                //Add in correct section and columns
                if (reportCodesAsArray.Contains(cgd.GroupCode))
                {
                    // Section titles are fixed text for A, D, J and K, and the two breakdown
                    // groups use the template's own display text.
                    var sectionDescription = string.Empty;


                    if (cgd.GroupCode == "RTC_A")
                    {
                        sectionDescription = "Gross Sales Calculation";
                    }
                    else if (cgd.GroupCode == "RTC_D")
                    {
                        sectionDescription = "EBIT Calculation";
                    }
                    else if (cgd.GroupCode == "RTC_J")
                    {
                        sectionDescription = "Royalty Expense";
                    }
                    else if (cgd.GroupCode == "RTC_K")
                    {
                        // The RTC_K title gets the ring-fencing method's Description appended when
                        // the method is anything other than Group.
                        sectionDescription = "Royalty Capex Calculation" + (royaltyCapexRingFencingMethod != RoyaltyCapexRingFencingMethod.Group ? " - " + royaltyCapexRingFencingMethod.AsString(EnumFormat.Description) : string.Empty);
                    }
                    else if (cgd.GroupCode == "RTC_Group_Capex_Adjustment_Breakdown")
                    {
                        sectionDescription = cgd.DisplayText;
                    }
                    else if (cgd.GroupCode == "RTC_Group_Royalty_Adjustment_Breakdown")
                    {
                        sectionDescription = cgd.DisplayText;
                    }

                    // A new section per income type is added and becomes the current one in
                    // sectionsByIncomeType, so the following non-starter groups attach to it.
                    foreach (var incomeType in incomeTypes)
                    {
                        var section = new Reporting.Section(null, cgd.GroupCode, sectionDescription, cgd);
                        section.ChangeColumnGroupList(incomeTypeColumnGroupLists[incomeType]);
                        incomeTypeSectionLists[incomeType].Add(section);
                        sectionsByIncomeType[incomeType] = section;
                    }
                }

                // Without mine rows, link-code groups get no row group. RTC_K still keeps its
                // section because the section is opened before this check.
                if (!hasMineRows && linkCodes.Contains(cgd.GroupCode))
                    continue;

                // The row group is fetched or added by group code in each income type's current
                // section. A visible group placed before any section starter in templateGroupList
                // finds no current section, and the dictionary lookup throws.
                var linkGroupsByIncomeType = new Dictionary<RTCLogic.RTCIncomeType, Reporting.Group>();
                foreach (var incomeType in incomeTypes)
                {
                    linkGroupsByIncomeType[incomeType] = GetOrAddTRRTCChild<Reporting.Group>(sectionsByIncomeType[incomeType], cgd.GroupCode, cgd.DisplayText, new object[] { cgd });
                }

                foreach (var data in companyData)
                {
                    var company = data.Company;

                    // The company's own calculation group with this code provides the calculated
                    // items, ordered by Sequence, and the ID used for every RTC item lookup below.
                    var calculationGroup = data.RTCCalcGroups.FilterByCode(cgd.GroupCode);
                    var calculatedItems = data.RTCCalcItems.FilterByGroup(calculationGroup.CalculationGroupID).OrderBy(ci => ci.Sequence);

                    if (data.CICs.Count == 0)
                        continue;
                    if (data.CICs.All(cic => cic.IsRefined == null))
                        continue;

                    // Link-code rows take per-category values only for categories with mining
                    // income and a mine number, and the rest get a cleared cell.
                    if (linkCodes.Contains(calculationGroup.GroupCode))
                    {
                        foreach (var cic in data.CICs)
                        {                          
                            if (cic.IsRefined == null)
                                continue;

                            var incomeType = GlobalLogic.GetIncomeType(cic).Value;
                            // The column key matches the one built when the columns were laid out,
                            // and each value is also passed with the income type's Total cell.
                            var columnName = $"{cic.CompanyID}::{cic.CompanyIncomeCategoryID}";
                            var column = incomeTypeColumnGroupLists[incomeType].GetColumn(columnName);
                            var pivotData = linkGroupsByIncomeType[incomeType][column];

                            var columnNameTotal = $"{incomeType}::Total";
                            var columnTotal = incomeTypeColumnGroupLists[incomeType].GetColumn(columnNameTotal);
                            var pivotDataTotal = linkGroupsByIncomeType[incomeType][columnTotal];

                            var companyAndCICDesc = $"{company.CompanyName}\n{cic.CategoryDescription}";

                            if (cic.HasMiningIncome && cic.MineNumber > 0)
                            {
                                if (calculationGroup.GroupCode == "RTC_H")
                                {
                                    var rtcItem = data.RTCItems.FilterGroupLevelIncomeCategoryItem(calculationGroup.CalculationGroupID, cic.CompanyIncomeCategoryID);
                                    // The value goes in together with the company's
                                    // InclusionPercentage, the category cell and the Total cell.
                                    AddTRRTCInclusionValue(pivotData, rtcItem.CalculationValue, company.InclusionPercentage, pivotDataTotal);
                                }
                                else if (calculationGroup.GroupCode == "RTC_L")
                                {
                                    // RTC_L and RTC_M read their group-level figures from the
                                    // capex results under the
                                    // company-name-and-category-description key.
                                    var value = capexData[incomeType].Section367EGroupValue[companyAndCICDesc];
                                    AddTRRTCInclusionValue(pivotData, value, company.InclusionPercentage, pivotDataTotal);
                                }
                                else if (calculationGroup.GroupCode == "RTC_M")
                                {
                                    var value = capexData[incomeType].Section367FGroupValue[companyAndCICDesc];
                                    AddTRRTCInclusionValue(pivotData, value, company.InclusionPercentage, pivotDataTotal);
                                }
                            }
                            else
                            {
                                pivotData.ClearValue();
                            }
                        }
                    }
                    else
                    {
                        // All other groups take this category's group-level RTC item as the row
                        // value.
                        foreach (var cic in data.CICs)
                        {
                            if (cic.IsRefined == null)
                                continue;

                            var incomeType = GlobalLogic.GetIncomeType(cic).Value;
                            var columnName = $"{cic.CompanyID}::{cic.CompanyIncomeCategoryID}";
                            var column = incomeTypeColumnGroupLists[incomeType].GetColumn(columnName);
                            var pivotData = linkGroupsByIncomeType[incomeType][column];

                            var columnNameTotal = $"{incomeType}::Total";
                            var columnTotal = incomeTypeColumnGroupLists[incomeType].GetColumn(columnNameTotal);
                            var pivotDataTotal = linkGroupsByIncomeType[incomeType][columnTotal];

                            var rtcItem = data.RTCItems.FilterGroupLevelIncomeCategoryItem(calculationGroup.CalculationGroupID, cic.CompanyIncomeCategoryID);
                            AddTRRTCInclusionValue(pivotData, rtcItem.CalculationValue, company.InclusionPercentage, pivotDataTotal);
                        }
                    }


                    // sequenceOffset numbers the calculated items in the group and also counts the
                    // extra rows inserted into RTC_J, so item codes stay distinct and in order.
                    var sequenceOffset = 0;

                    var calculatedItemsList = new List<CalculationItem>();
                    var rtcItemsList = new List<RTCItem>();

                    if (calculatedItems.Any())
                    {
                        sequenceOffset = 0;

                        var minimumPercentageLinkGroupsByIncomeType = new Dictionary<RTCLogic.RTCIncomeType, Reporting.Item>();
                        var transitionalCreditLinkGroupsByIncomeType = new Dictionary<RTCLogic.RTCIncomeType, Reporting.Item>();
                        var itemsByIncomeType = new Dictionary<RTCLogic.RTCIncomeType, Reporting.Item>();

                        foreach (var calculatedItem in calculatedItems)
                        {
                            sequenceOffset++;

                            // RTC_J gets two extra rows. Trace: item 1 takes offset 1. Item 2
                            // reaches 2, which inserts Minimum percentage at 2 and moves itself to
                            // 3. Item 3 takes 4. Item 4 reaches 5, which inserts Less transitional
                            // credit at 5 and moves itself to 6. Item 5 takes 7.
                            if (calculationGroup.GroupCode == "RTC_J")
                            {
                                if (sequenceOffset == 2)
                                {
                                    foreach (var incomeType in incomeTypes)
                                    {
                                        var columnPreNameTotal = "Minimum percentage";
                                        var columnPreNameCodeTotal = FormatTRRTCItemName(calculationGroup.GroupCode, columnPreNameTotal, sequenceOffset);
                                        minimumPercentageLinkGroupsByIncomeType[incomeType] = GetOrAddTRRTCChild<Reporting.Item>(linkGroupsByIncomeType[incomeType], columnPreNameCodeTotal, columnPreNameTotal, new object[] { columnPreNameTotal });
                                    }

                                    foreach (var incomeType in incomeTypes)
                                    {
                                        var columnNameTotal = $"{incomeType}::Total";
                                        var columnTotal = incomeTypeColumnGroupLists[incomeType].GetColumn(columnNameTotal);
                                        // Only the Total cell of this row gets the value 0.005;
                                        // the category cells are not set here.
                                        minimumPercentageLinkGroupsByIncomeType[incomeType][columnTotal].SetValue(0.005M);
                                    }

                                    sequenceOffset++;
                                }
                                else if (sequenceOffset == 5)
                                {
                                    foreach (var incomeType in incomeTypes)
                                    {
                                        var columnPreNameTotal = "Less transitional credit";
                                        var columnPreNameCodeTotal = FormatTRRTCItemName(calculationGroup.GroupCode, columnPreNameTotal, sequenceOffset);
                                        transitionalCreditLinkGroupsByIncomeType[incomeType] = GetOrAddTRRTCChild<Reporting.Item>(linkGroupsByIncomeType[incomeType], columnPreNameCodeTotal, columnPreNameTotal, new object[] { columnPreNameTotal });
                                    }
                                    foreach (var incomeType in incomeTypes)
                                    {
                                        var columnNameTotal = $"{incomeType}::Total";
                                        var columnTotal = incomeTypeColumnGroupLists[incomeType].GetColumn(columnNameTotal);
                                        // The Total cell adds this company's refined or unrefined
                                        // credit to whatever it already holds, with no
                                        // InclusionPercentage applied. The royalty step later
                                        // reads this cell as its opening value.
                                        var pivotDataTotal = transitionalCreditLinkGroupsByIncomeType[incomeType][columnTotal];
                                        if (incomeType == RTCLogic.RTCIncomeType.Refined)
                                            pivotDataTotal.SetValue(pivotDataTotal.GetValue<decimal>() + data.RTC.TransitionalCreditRefined);
                                        else if (incomeType == RTCLogic.RTCIncomeType.Unrefined)
                                            pivotDataTotal.SetValue(pivotDataTotal.GetValue<decimal>() + data.RTC.TransitionalCreditUnrefined);
                                    }

                                    sequenceOffset++;
                                }
                            }

                            foreach (var incomeType in incomeTypes)
                            {
                                // The item code combines the group code, the display text and the
                                // offset. Under consolidateCapex the RTC_K caption is replaced by
                                // a fixed name chosen by item Sequence 1 to 7, and any other
                                // sequence keeps its own text.
                                var sequenceCode = FormatTRRTCItemName(calculationGroup.GroupCode, calculatedItem.DisplayText, sequenceOffset);

                                var displayText = calculatedItem.DisplayText;
                                if (consolidateCapex && calculationGroup.GroupCode == "RTC_K")
                                {
                                    calculatedItemsList.Add(calculatedItem);
                                    if (calculatedItem.Sequence == 1)
                                        displayText = "Opening capex";
                                    if (calculatedItem.Sequence == 2)
                                        displayText = "Additions";
                                    if (calculatedItem.Sequence == 3)
                                        displayText = "Other adjustments";
                                    if (calculatedItem.Sequence == 4)
                                        displayText = "Proceeds on capex disposals";
                                    if (calculatedItem.Sequence == 5)
                                        displayText = "Available capex";
                                    if (calculatedItem.Sequence == 6)
                                        displayText = "Capex utilised";
                                    if (calculatedItem.Sequence == 7)
                                        displayText = "Closing capex";
                                }

                                // The same item code and caption are used for every income type,
                                // so the merge at the end can line the rows up across types.
                                itemsByIncomeType[incomeType] = GetOrAddTRRTCChild<Reporting.Item>(linkGroupsByIncomeType[incomeType], sequenceCode, displayText, new object[] { calculatedItem, displayText });

                            }


                            foreach (var cic in data.CICs)
                            {
                                if (cic.IsRefined == null)
                                    continue;

                                var incomeType = GlobalLogic.GetIncomeType(cic).Value;
                                var columnName = $"{cic.CompanyID}::{cic.CompanyIncomeCategoryID}";
                                var column = incomeTypeColumnGroupLists[incomeType].GetColumn(columnName);
                                var pivotData = itemsByIncomeType[incomeType][column];

                                var columnNameTotal = $"{incomeType}::Total";
                                var columnTotal = incomeTypeColumnGroupLists[incomeType].GetColumn(columnNameTotal);
                                var pivotDataTotal = itemsByIncomeType[incomeType][columnTotal];

                                var companyAndCICDesc = $"{company.CompanyName}\n{cic.CategoryDescription}";

                                // RTC_K for mine categories: items with Sequence below 6 come from
                                // the detail RTC item, 6 from capex utilised and 7 from closing
                                // capex, and higher sequences set nothing. Non-mine categories get
                                // a cleared cell.
                                if (calculatedItem != null && calculationGroup.GroupCode == "RTC_K")
                                {
                                    if (cic.HasMiningIncome && cic.MineNumber > 0)
                                    {
                                        if (calculatedItem.Sequence < 6)
                                        {
                                            var value = data.RTCItems.FilterDetailItem(calculationGroup.CalculationGroupID, calculatedItem.CalculationItemID, cic.CompanyIncomeCategoryID);
                                            AddTRRTCInclusionValue(pivotData, value.CalculationValue, company.InclusionPercentage, pivotDataTotal);
                                        }
                                        else if (calculatedItem.Sequence == 6)
                                        {
                                            var value = capexData[incomeType].CapexUtilised[companyAndCICDesc];
                                            AddTRRTCInclusionValue(pivotData, value, company.InclusionPercentage, pivotDataTotal);
                                        }
                                        else if (calculatedItem.Sequence == 7)
                                        {
                                            var value = capexData[incomeType].ClosingCapex[companyAndCICDesc];
                                            AddTRRTCInclusionValue(pivotData, value, company.InclusionPercentage, pivotDataTotal);
                                        }
                                    }
                                    else
                                    {
                                        pivotData.ClearValue();
                                    }
                                }
                                else if (calculationGroup.GroupCode == "RTC_L")
                                {
                                    // RTC_L takes its item value from the capex results'
                                    // Section367E item figures, and non-mine categories are
                                    // cleared.
                                    if (cic.HasMiningIncome && cic.MineNumber > 0)
                                    {
                                        var value = capexData[incomeType].Section367EItemValue[companyAndCICDesc];
                                        AddTRRTCInclusionValue(pivotData, value, company.InclusionPercentage, pivotDataTotal);
                                    }
                                    else
                                    {
                                        pivotData.ClearValue();
                                    }
                                }
                                else if (calculationGroup.GroupCode == "RTC_M")
                                {
                                    // RTC_M takes its item value from the capex results'
                                    // Section367F item figures, and non-mine categories are
                                    // cleared.
                                    if (cic.HasMiningIncome && cic.MineNumber > 0)
                                    {
                                        var value = capexData[incomeType].Section367FItemValue[companyAndCICDesc];
                                        AddTRRTCInclusionValue(pivotData, value, company.InclusionPercentage, pivotDataTotal);
                                    }
                                    else
                                    {
                                        pivotData.ClearValue();
                                    }
                                }
                                else
                                {
                                    // Every other group reads the detail RTC item for this
                                    // calculated item and category.
                                    var rtcItem2 = data.RTCItems.FilterDetailItem(calculationGroup.CalculationGroupID, calculatedItem.CalculationItemID, cic.CompanyIncomeCategoryID);
                                    AddTRRTCInclusionValue(pivotData, rtcItem2.CalculationValue, company.InclusionPercentage, pivotDataTotal);
                                }
                            }
                        }
                    }
                }
            }
            #endregion

            #region Create combined
            //Combine all the generated data together
            IEnumerable<Reporting.Section> combinedSection = incomeTypeSectionLists[incomeTypes[0]];
            // Sections are zipped pairwise by position across income types, so each list must hold
            // the same sections in the same order. This holds because every section starter adds
            // one section to each type. Zip is lazy, so the merges run when ToList is called.
            foreach (var incomeType in incomeTypes.Skip(1))
            {
                combinedSection = combinedSection.Zip(incomeTypeSectionLists[incomeType], (left, right) => ReportingHelper.Merge(left, right, CompareRTCColumnGroups, CompareRTCColumns, CompareRTCGroups, CompareRTCItems));
            }
            
            // The merged sections are added to the CRTC alternative in their zipped order.
            combinedSection.ToList().ForEach(alt.AddSection);

            // The royalty step finds rows by these codes and by display names. Renaming a template
            // group, or the inserted Less transitional credit row, breaks these lookups.
            string rk1 = "RTC_A";
            string rk2 = "RTC_C";
            string rk3 = "RTC_D";
            string rk4 = "RTC_I";
            string rk5 = "RTC_J";
            string rk6 = "Less transitional credit";

            // Gross sales come from the RTC_C group inside the RTC_A section, and net sales from
            // the RTC_I group inside the RTC_D section.
            var GrossSalesCalculationRTCSection = alt.GetSection(rk1);
            var ebitGrossSalesRTCGrooup = GrossSalesCalculationRTCSection.GetChild(rk2);
            var EBITCalculationRTCSection = alt.GetSection(rk3);
            var EBITNetSalesGroup = EBITCalculationRTCSection.GetChild(rk4);

            // The Royalty Expense group is the RTC_J group inside the RTC_J section, and its
            // column groups cover all the merged income types.
            var RoyaltyExpenseSectionGroup = alt.GetSection(rk5).GetChild(rk5);
            var royaltyExpensePreColumnGroup = RoyaltyExpenseSectionGroup.ColumnGroups;
            var royaltyExpensePreOpeningBalance = RoyaltyExpenseSectionGroup.GetChildByName(rk6);
            var grossRoyaltyExpenseLessTransitionalCreditGroup = RoyaltyExpenseSectionGroup.GetChildByName("Less royalty expense recouped");

            var decimalPlacesForPercentage = await GlobalLogic.GetDecimalPlaces(db);
            var toalledPercentageDecimalPlaces = await GlobalLogic.GetPercentageDecimalPlaceLimitForRoyalties(db);

            // The first column marked -1 is a Total column. Its Less transitional credit cell,
            // which holds the accumulated company credits, seeds the royalty calculation, and a
            // missing percentage precision setting becomes 0.
            var columnGroupBase = royaltyExpensePreColumnGroup.Columns.First(x => x.MetaData.Find<int>() == -1);
            var royaltyCalculation = new CalculationLogic.RoyaltyCalculation<int>(royaltyExpensePreOpeningBalance[columnGroupBase].GetValue<decimal>(), toalledPercentageDecimalPlaces.GetValueOrDefault());

            // Only category columns carry a CompanyIncomeCategory and are fed in; Total columns
            // are skipped. Each item gets gross sales, net sales, zero for the third figure and
            // the recouped royalty expense, tagged with the income type found two metadata levels
            // above the column.
            foreach (var column in royaltyExpensePreColumnGroup.Columns)
            {
                var incomeType = column.Parent.Parent.MetaData.Find<RTCLogic.RTCIncomeType>();
                var rtcIncomeCategory = column.MetaData.Find<CompanyIncomeCategory>();
                if (rtcIncomeCategory != null)
                {
                    var ebitSalesValue = ebitGrossSalesRTCGrooup[column];
                    var netSales45A = EBITNetSalesGroup[column];
                    var royaltyExpense = grossRoyaltyExpenseLessTransitionalCreditGroup[column];

                    royaltyCalculation.AddItem(rtcIncomeCategory.CompanyIncomeCategoryID,
                        ebitSalesValue.GetValue<decimal>(),
                        netSales45A.GetValue<decimal>(),
                        0M,
                        royaltyExpense.GetValue<decimal>(),
                        incomeType
                    );
                }
            }

            // A negative net royalty expense for any income type aborts the whole report before
            // any result is written.
            foreach (var incomeType in incomeTypes)
            {
                if (royaltyCalculation.NetRoyaltyExpenseByIncomeType(incomeType) < 0)
                    throw new ValidationException("Royalty expense cannot be less than zero");
            }

            // Rows 0, 2 and 3 of the Royalty Expense group are picked by position, so their place
            // in the template matters; the other two rows are found by name.
            var ebitSuppliedByEntityGroup = RoyaltyExpenseSectionGroup.GetChild(0);
            var entityEBITSalesRoyaltyGroup = RoyaltyExpenseSectionGroup.GetChild(2);
            var entityRoyaltyGroup = RoyaltyExpenseSectionGroup.GetChild(3);
            var grossRoyaltyTransitionCreditGroup = RoyaltyExpenseSectionGroup.GetChildByName("Royalty expense");
            var entityNetRoyaltyExpenseGroup = RoyaltyExpenseSectionGroup.GetChildByName("Royalty net expense");

            foreach (var column in royaltyExpensePreColumnGroup.Columns)
            {
                var incomeType = column.Parent.Parent.MetaData.Find<RTCLogic.RTCIncomeType>();

                // Total columns receive the type's percentages, the totalled gross expense, the
                // gross after transitional credit and the net expense. Category columns receive
                // their own item's gross, allocated gross and net values.
                if (column.MetaData.Find<int>() == -1)
                {
                    ebitSuppliedByEntityGroup[column].SetValue(royaltyCalculation.EntityRoyaltyPercentageExcludingMinimumByIncomeType(incomeType));
                    entityEBITSalesRoyaltyGroup[column].SetValue(royaltyCalculation.EntityRoyaltyPercentageByIncomeType(incomeType));
                    entityRoyaltyGroup[column].SetValue(royaltyCalculation.TotaledGrossRoyaltyExpenseWithAdjustmentByIncomeType(incomeType));
                    grossRoyaltyTransitionCreditGroup[column].SetValue(royaltyCalculation.EntityGrossRoyaltyExpenseWithTransitionalCreditByIncomeType(incomeType));
                    entityNetRoyaltyExpenseGroup[column].SetValue(royaltyCalculation.NetRoyaltyExpenseByIncomeType(incomeType));
                }
                else
                {
                    var cic = column.MetaData.Find<CompanyIncomeCategory>();
                    entityRoyaltyGroup[column].SetValue(royaltyCalculation.GetItem(incomeType, cic.CompanyIncomeCategoryID).GrossRoyaltyExpenseWithAdjustment);
                    grossRoyaltyTransitionCreditGroup[column].SetValue(royaltyCalculation.GetItem(incomeType, cic.CompanyIncomeCategoryID).GrossRoyaltyExpenseWithAdjustmentAllocatedAfterTransitionalCreditWithCompanyAdjustment);
                    entityNetRoyaltyExpenseGroup[column].SetValue(royaltyCalculation.GetItem(incomeType, cic.CompanyIncomeCategoryID).NetRoyaltyExpense);
                }

            }
            #endregion

            // The report now holds the merged sections with the recalculated royalty figures.
            return new CombinedRTC(report, showCapex);
        }
    }
}
