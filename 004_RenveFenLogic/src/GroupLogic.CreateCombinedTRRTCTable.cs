/*
 * Builds the combined TRRTC report for a set of companies. Each income category gets its own
 * column, grouped by company and income type, and each income type gets a total column. Each
 * TRPart gets its own block of sections, and the blocks are merged at the end. When any category
 * has mining income with a mine number, capex is first computed per TRPart through
 * CalculationLogic.CalculateCapex. Companies sharing a kept tax-payer division are pooled, the
 * rest are run alone, and the results later fill RTC_K, RTC_L and RTC_M cells. Sections follow
 * templateGroupList, and the RTC_J royalty rows are recomputed with
 * CalculationLogic.RoyaltyCalculation before the TRPart blocks are merged into one report
 * alternative.
 */
using EnumsNET;
using MoreLinq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Reporting;
using RenveFen.Utilities;
using RenveFen.Utilities.Exceptions;
using CIC = RenveFen.Framework.Model.Entities.CompanyIncomeCategory;
using Company = RenveFen.Framework.Model.Entities.Company;
using TRYear = RenveFen.Framework.Model.Entities.TRYear;
using TemplateGroup = RenveFen.Framework.Model.Entities.TemplateGroup;

namespace RenveFen.Logic
{
    public static partial class GroupLogic
    {
        /// <summary>
        /// Returns a CombinedTRRTC holding the report and the showCapex map. Companies whose CICs
        /// carry no IsRefined flag at all add no columns, rows or capex data. Two exceptions can
        /// end the call. ProgrammingException is thrown when a company taking part in the capex
        /// step lacks a CIC for one of the used income types. ValidationException is thrown when
        /// any income type's net royalty expense comes out below zero in any TRPart.
        /// </summary>
        internal static async Task<CombinedTRRTC> CreateCombinedTRRTCTable(IRenveFenDbContext db, TRYear trYear, List<CompanyGroupTRRTCData> companyData, List<TemplateGroup> templateGroupList, int currentUserID)
        {
            // The report gets one alternative, CTRRTC, and the merged sections are added to it at
            // the end.
            var report = new Report("Combined Tax Return RTC", trYear);
            var combinedRTC = report.AddAlternative("CTRRTC", "Combined TRRTC", trYear);
            // Keyed by income type. Each used type gets an empty inner map below, and the map is
            // returned with the report, on the early empty path as well.
            Dictionary<RTCLogic.RTCIncomeType, Dictionary<int, bool>> showCapex = new Dictionary<RTCLogic.RTCIncomeType, Dictionary<int, bool>>();

            // Decimal place limit for royalty percentages. A null result reaches the royalty
            // calculation as 0 through GetValueOrDefault.
            int? pctlbr = await GlobalLogic.GetPercentageDecimalPlaceLimitForRoyalties(db);

            // The used income types drive every per-type dictionary below. incomeTypes[0] also
            // seeds the per-TRPart section merge.
            List<RTCLogic.RTCIncomeType> incomeTypes = GetUsedIncomeTypes(companyData);

            if (incomeTypes.Count == 0)
            {
                // No data. Therefore, no wrapper container. Just show empty report. Similar to not having data at page load.
                return new CombinedTRRTC(report, showCapex);
            }

            // True when at least one CIC has mining income and a positive mine number. This flag
            // gates the capex runs and the rows of RTC_H, RTC_K, RTC_L and RTC_M.
            bool showRCCalcs = companyData.Any(cd => cd.CICs.Any(cic => cic.HasMiningIncome && cic.MineNumber > 0));
            // Distinct non-null designated entity company IDs, gathered across every group of
            // every company.
            var designatedEntityIds = companyData
                                        .SelectMany(y => y.Groups.Select(z => z.DesignatedEntityCompanyID))
                                        .Where(x => x.HasValue)
                                        .Select(x => x.Value)
                                        .Distinct()
                                        .ToList();

            // Set royalty method.

            RoyaltyCapexRingFencingMethod method = RoyaltyCapexRingFencingMethod.None;
            // A ring-fencing method is taken only when exactly one designated entity exists; zero
            // or several leave it at None. SingleOrDefault throws if two companyData entries share
            // that company ID. It yields null when the designated company is not in companyData,
            // which also keeps None.
            if (designatedEntityIds.Count == 1)
            {
                var companyDataWithDesignatedEntity = companyData.SingleOrDefault(cd => cd.Company.CompanyID == designatedEntityIds.Single());
                if (companyDataWithDesignatedEntity != null)
                {
                    // This method later forces mine number 1 on the CIC copies when it is
                    // Section367E. It also extends the RTC_K section title.
                    method = companyDataWithDesignatedEntity.Company.RoyaltyCapexRingFencingMethod;
                }
            }

            // Accrual, Tax_Return and Difference are the parts handled below. Difference figures
            // are always derived as Tax_Return minus Accrual, never stored or run on their own.
            var trParts = MiscUtils.GetEnumEnumerable<TRPart>().ToList();

            incomeTypes.ForEach(incomeType =>
            {
                showCapex[incomeType] = new Dictionary<int, bool>();
            });

            // Capex results per TRPart, filled only when showRCCalcs is true and never for
            // Difference. RTC_K, RTC_L and RTC_M cells read them by a "company name, newline,
            // category description" key.
            var showRCCalcsItems = new Dictionary<TRPart, CalculationLogic.CapexData>();

            if (showRCCalcs)
            {
                // Unions every company's group list and keeps only tax-payer groups. Union
                // compares group objects, so one group ID may still appear more than once until
                // the Distinct on GroupID below.
                var divisionGroupIDs = companyData
                                        .Select(cd => cd.Groups)
                                        .Aggregate((curr, next) => next.Union(curr).ToList())
                                        .Where(dg => dg.IsTaxPayer);
                var divisionIDs = divisionGroupIDs.Select(dg => dg.GroupID).Distinct().ToList();
                var regularGroupIDs = new List<int>();
                // Only divisions whose mismatch check returns Normal or RefinedMismatch stay for
                // pooling. Companies of any other division fall to the one-by-one pass further
                // down.
                foreach (var dgid in divisionIDs)
                {
                    var divisionType = await CalculationLogic.CheckDivisionMismatch(db, dgid, trYear, currentUserID);
                    if (divisionType == DivisionMismatchType.Normal || divisionType == DivisionMismatchType.RefinedMismatch)
                    {
                        regularGroupIDs.Add(dgid);
                    }
                }
                // RemoveAll keeps the original order of divisionIDs, and that order decides which
                // division pools a company belonging to several.
                divisionIDs.RemoveAll(dgid => !regularGroupIDs.Contains(dgid));

                var allCompanyIDs = companyData.Select(cd => cd.Company.CompanyID).ToList();

                var groupIDsToRemove = new List<int>();
                // A division is pooled only if every company the current user can access in it is
                // present in companyData. Otherwise the division is removed and its companies are
                // run alone.
                foreach (var dgid in divisionIDs)
                {
                    // The accessible companies of the division are fetched from the database for
                    // this user, with repeated IDs removed before the membership check.
                    var companyIds = (await FetchHelper.SelectCompaniesAccessibleByGroupAndUser(db, dgid, currentUserID)).Select(dgc => dgc.CompanyID).Distinct();
                    if (!companyIds.All(cid => allCompanyIDs.Contains(cid)))
                    {
                        groupIDsToRemove.Add(dgid);
                    }
                }
                divisionIDs.RemoveAll(dgid => groupIDsToRemove.Contains(dgid));

                // Difference gets no capex run; its capex figures are computed later as the
                // Tax_Return run minus the Accrual run.
                foreach (var trPart in trParts)
                {
                    if (trPart != TRPart.Difference)
                    {
                        // rcCompanies is reset per TRPart and holds the companies already pooled.
                        // A company in several kept divisions is therefore pooled only in the
                        // first of them, and the one-by-one pass skips it.
                        List<Company> rcCompanies = new List<Company>();
                        showRCCalcsItems[trPart] = new CalculationLogic.CapexData();
                        foreach (var divisionGroupID in divisionIDs)
                        {
                            // Starts true and is ANDed with each pooled company's
                            // CalcCreatedAfterVersion180. CalculateCapex gets 180 only when every
                            // pooled company of the division has the flag set; one company without
                            // it makes the whole division run with null.
                            bool calcsIncludeIs367 = true;
                            List<CalculationLogic.CapexCalcData> listMultiDataSet = new List<CalculationLogic.CapexCalcData>();
                            foreach (var data in companyData)
                            {
                                // Companies with no IsRefined flag on any CIC take no part in
                                // capex, pooled or alone.
                                if (data.CICs.All(cic => !cic.IsRefined.HasValue))
                                {
                                    continue;
                                }
                                // Division membership comes from each company's own Groups list.
                                // rcCompanies.Contains compares Company objects with Equals.
                                if (data.Groups.Any(dg => dg.GroupID == divisionGroupID) && !rcCompanies.Contains(data.Company))
                                {
                                    rcCompanies.Add(data.Company);
                                    calcsIncludeIs367 &= data.CalcCreatedAfterVersion180;

                                    // Each used income type must map from at least one of this
                                    // company's CICs, or the whole report fails with
                                    // ProgrammingException.
                                    incomeTypes.ForEach(ict =>
                                    {
                                        if (!data.CICs.Any(cic => GetRTCIncomeType(cic) == ict))
                                        {
                                            throw new ProgrammingException("Table must contain at least one record for each IncomeType");
                                        }
                                    });

                                    // One CapexCalcData per company. CalculationID holds the TR
                                    // year ID of that company's data.
                                    var capexCalcData = new CalculationLogic.CapexCalcData
                                    {
                                        Company = data.Company,
                                        CalculationID = data.TRYear.TRYearID,
                                    };
                                    foreach (var cic in data.CICs)
                                    {
                                        // A fresh CIC is built so the Section367E override, which
                                        // puts every copy on mine 1, leaves the company's own CIC
                                        // objects unchanged. Later caption text and
                                        // HasMiningIncome and MineNumber checks still read the
                                        // original mine number.
                                        var capexCalcCIC = new CIC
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
                                            MineNumber = method == RoyaltyCapexRingFencingMethod.Section367E ? 1 : cic.MineNumber,
                                            CompanyIncomeCategoryID = cic.CompanyIncomeCategoryID,
                                            IsNewMine = cic.IsNewMine,
                                            CreatedByUserID = cic.CreatedByUserID,
                                            MineTypeID = cic.MineTypeID
                                        };

                                        // IncomeCategories receives the copies, not the original
                                        // CICs.
                                        capexCalcData.IncomeCategories.Add(capexCalcCIC);

                                        // Mining income is the sum of the RTC_F and RTC_G
                                        // group-level items for this category. Accrual uses the
                                        // stored CalculationValue with null read as 0; Tax_Return
                                        // uses NewCalculationValue. For example, F 100 and G 25
                                        // give 125, and FCMiningIncome gets the same 125.
                                        var fGroup = data.TRRTCCalcGroups.FilterByCode("RTC_F");
                                        var fGroupItem = data.TRRTCItems.FilterGroupLevelIncomeCategoryItem(fGroup.CalculationGroupID, capexCalcCIC.CompanyIncomeCategoryID);
                                        var gGroup = data.TRRTCCalcGroups.FilterByCode("RTC_G");
                                        var gGroupItem = data.TRRTCItems.FilterGroupLevelIncomeCategoryItem(gGroup.CalculationGroupID, capexCalcCIC.CompanyIncomeCategoryID);
                                        if (trPart == TRPart.Accrual)
                                        {
                                            capexCalcData.MiningIncome[capexCalcCIC.CompanyIncomeCategoryID] = fGroupItem.CalculationValue.GetValueOrDefault() + gGroupItem.CalculationValue.GetValueOrDefault();
                                            capexCalcData.FCMiningIncome[capexCalcCIC.CompanyIncomeCategoryID] = capexCalcData.MiningIncome[capexCalcCIC.CompanyIncomeCategoryID];
                                        }
                                        else if (trPart == TRPart.Tax_Return)
                                        {
                                            capexCalcData.MiningIncome[capexCalcCIC.CompanyIncomeCategoryID] = fGroupItem.NewCalculationValue + gGroupItem.NewCalculationValue;
                                            capexCalcData.FCMiningIncome[capexCalcCIC.CompanyIncomeCategoryID] = capexCalcData.MiningIncome[capexCalcCIC.CompanyIncomeCategoryID];
                                        }

                                        // Available capex comes from the RTC_K group-level item.
                                        // The else branch here only ever serves Tax_Return,
                                        // because Difference never reaches this loop.
                                        var kGroup = data.TRRTCCalcGroups.FilterByCode("RTC_K");
                                        var kGroupItem = data.TRRTCItems.FilterGroupLevelIncomeCategoryItem(kGroup.CalculationGroupID, capexCalcCIC.CompanyIncomeCategoryID);
                                        if (trPart == TRPart.Accrual)
                                        {
                                            capexCalcData.AvailableCapex[capexCalcCIC.CompanyIncomeCategoryID] = kGroupItem.CalculationValue.GetValueOrDefault();
                                            capexCalcData.FCAvailableCapex[capexCalcCIC.CompanyIncomeCategoryID] = capexCalcData.AvailableCapex[capexCalcCIC.CompanyIncomeCategoryID];
                                        }
                                        else
                                        {
                                            capexCalcData.AvailableCapex[capexCalcCIC.CompanyIncomeCategoryID] = kGroupItem.NewCalculationValue;
                                            capexCalcData.FCAvailableCapex[capexCalcCIC.CompanyIncomeCategoryID] = capexCalcData.AvailableCapex[capexCalcCIC.CompanyIncomeCategoryID];
                                        }
                                    }
                                    // Each pooled company enters the division's data set once.
                                    listMultiDataSet.Add(capexCalcData);
                                }
                            }
                            // One CalculateCapex run per kept division over all its pooled
                            // companies. AddData merges the result into this TRPart's CapexData.
                            var capexResult = CalculationLogic.CalculateCapex(listMultiDataSet, calcsIncludeIs367 ? 180 : (int?)null);
                            showRCCalcsItems[trPart].AddData(capexResult);
                        }

                        // Every flagged company not pooled above is built the same way and run
                        // through CalculateCapex on its own. This covers companies in no kept
                        // division and companies of removed divisions.
                        foreach (var data in companyData)
                        {
                            if (rcCompanies.Contains(data.Company) || data.CICs.All(cic => !cic.IsRefined.HasValue))
                            {
                                continue;
                            }
                            // The same income type guard as in the pooled path applies to
                            // companies run alone.
                            incomeTypes.ForEach(ict =>
                            {
                                if (!data.CICs.Any(cic => GetRTCIncomeType(cic) == ict))
                                {
                                    throw new ProgrammingException("Table must contain at least one record for each IncomeType");
                                }
                            });

                            // IncomeCategories starts empty and holds only the copies added
                            // below, as in the division loop above.
                            var miningIncome = new CalculationLogic.CapexCalcData { Company = data.Company, CalculationID = data.TRYear.TRYearID, IncomeCategories = new List<CIC>() };

                            foreach (var cic in data.CICs)
                            {
                                var capexCalcCIC = new CIC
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
                                    MineNumber = method == RoyaltyCapexRingFencingMethod.Section367E ? 1 : cic.MineNumber,
                                    CompanyIncomeCategoryID = cic.CompanyIncomeCategoryID,
                                    IsNewMine = cic.IsNewMine,
                                    CreatedByUserID = cic.CreatedByUserID,
                                    MineTypeID = cic.MineTypeID
                                };

                                miningIncome.IncomeCategories.Add(capexCalcCIC);

                                var fGroup = data.TRRTCCalcGroups.FilterByCode("RTC_F");
                                var fGroupItem = data.TRRTCItems.FilterGroupLevelIncomeCategoryItem(fGroup.CalculationGroupID, capexCalcCIC.CompanyIncomeCategoryID);
                                var gGroup = data.TRRTCCalcGroups.FilterByCode("RTC_G");
                                var gGroupItem = data.TRRTCItems.FilterGroupLevelIncomeCategoryItem(gGroup.CalculationGroupID, capexCalcCIC.CompanyIncomeCategoryID);
                                // Same F plus G and K rules as the pooled path, applied per
                                // category of this single company.
                                if (trPart == TRPart.Accrual)
                                {
                                    miningIncome.MiningIncome[capexCalcCIC.CompanyIncomeCategoryID] = fGroupItem.CalculationValue.GetValueOrDefault() + gGroupItem.CalculationValue.GetValueOrDefault();
                                    miningIncome.FCMiningIncome[capexCalcCIC.CompanyIncomeCategoryID] = miningIncome.MiningIncome[capexCalcCIC.CompanyIncomeCategoryID];
                                }
                                else if (trPart == TRPart.Tax_Return)
                                {
                                    miningIncome.MiningIncome[capexCalcCIC.CompanyIncomeCategoryID] = fGroupItem.NewCalculationValue + gGroupItem.NewCalculationValue;
                                    miningIncome.FCMiningIncome[capexCalcCIC.CompanyIncomeCategoryID] = miningIncome.MiningIncome[capexCalcCIC.CompanyIncomeCategoryID];
                                }

                                var kGroup = data.TRRTCCalcGroups.FilterByCode("RTC_K");
                                var kGroupItem = data.TRRTCItems.FilterGroupLevelIncomeCategoryItem(kGroup.CalculationGroupID, capexCalcCIC.CompanyIncomeCategoryID);
                                if (trPart == TRPart.Accrual)
                                {
                                    miningIncome.AvailableCapex[capexCalcCIC.CompanyIncomeCategoryID] = kGroupItem.CalculationValue.GetValueOrDefault();
                                    miningIncome.FCAvailableCapex[capexCalcCIC.CompanyIncomeCategoryID] = miningIncome.AvailableCapex[capexCalcCIC.CompanyIncomeCategoryID];
                                }
                                else
                                {
                                    miningIncome.AvailableCapex[capexCalcCIC.CompanyIncomeCategoryID] = kGroupItem.NewCalculationValue;
                                    miningIncome.FCAvailableCapex[capexCalcCIC.CompanyIncomeCategoryID] = miningIncome.AvailableCapex[capexCalcCIC.CompanyIncomeCategoryID];
                                }
                            }

                            var miningIncomeDataSet = new List<CalculationLogic.CapexCalcData>();
                            miningIncomeDataSet.Add(miningIncome);
                            // Unlike the pooled path, the 180 argument here depends only on this
                            // company's own flag.
                            var miningIncomeDataSetCapex = CalculationLogic.CalculateCapex(miningIncomeDataSet, data.CalcCreatedAfterVersion180 ? 180 : (int?)null);
                            showRCCalcsItems[trPart].AddData(miningIncomeDataSetCapex);
                        }
                    }
                }
            }

            // A fixed group code opens a new section per income type, and later template groups
            // become child groups of the most recent one. Final groups get special handling: their
            // rows are skipped when showRCCalcs is false, and their group-level cells are filled
            // only for mining CICs. RTC_K is in both lists, so its section always exists but its
            // rows appear only with mining data.
            string[] fixedGroups = { "RTC_A", "RTC_D", "RTC_J", "RTC_K" };
            string[] finalGroups = { "RTC_H", "RTC_K", "RTC_L", "RTC_M" };

            // Report sections by TR Part

            var reports = new Dictionary<TRPart, Dictionary<string, Section>>();

            // Each TRPart builds its own column lists, sections and rows. It then merges its
            // income types, recomputes the royalty rows, and stores the sections in reports.
            foreach (var trPart in trParts)
            {
                // Create column titles for each TR Part.
                // Affects the highest level columns and the view.

                var sectionListDict = new Dictionary<RTCLogic.RTCIncomeType, SectionList>();
                // One column group list per income type, named after the type.
                var columnGroupListDict = new Dictionary<RTCLogic.RTCIncomeType, ColumnGroupList>();

                // Create a dictionary of template sections for every income type
                foreach (var incomeType in incomeTypes)
                {
                    sectionListDict[incomeType] = new SectionList();

                    columnGroupListDict[incomeType] = new ColumnGroupList(null, incomeType.ToString(), string.Empty);
                    // A Total column group and column are added only for Refined when some CIC has
                    // IsRefined true, or for Unrefined when some CIC has it false. The -1 passed
                    // as index and metadata marks the total; later code finds total columns by
                    // MetaData int == -1.
                    bool hasRefinedTotal = incomeType == RTCLogic.RTCIncomeType.Refined && companyData.Any(d => d.CICs.Any(cic => cic.IsRefined == true));
                    bool hasUnrefinedTotal = incomeType == RTCLogic.RTCIncomeType.Unrefined && companyData.Any(d => d.CICs.Any(cic => cic.IsRefined == false));
                    if (!hasRefinedTotal && !hasUnrefinedTotal)
                    {
                        // Only income types that have data get a total column.
                        continue;
                    }
                    // Keys take the form "{trPart}::{incomeType}::Total", for example
                    // "Accrual::Refined::Total". The same string is rebuilt below to look up each
                    // total cell.
                    columnGroupListDict[incomeType].Add($"{trPart}::{incomeType}::Total", "Total", trPart, incomeType, -1)
                        .AddColumn($"{trPart}::{incomeType}::Total", "Total", typeof(decimal), -1, trPart);
                }

                // For every company, add data columns for each income type into the dictionary
                for (var i = 0; i < companyData.Count; i++)
                {
                    // i is the company's position in companyData and is stored on its column
                    // groups.
                    CompanyGroupTRRTCData data = companyData[i];
                    // These two skips recur in the row loop, so that column lookups there only run
                    // for companies that received columns here.
                    if(data.CICs.Count == 0)
                    {
                        continue;
                    }
                    if (data.CICs.All(cic => !cic.IsRefined.HasValue))
                    {
                        continue;
                    }
                    // A company gets one column group per income type it has CICs for, captioned
                    // with its name plus (R) or (U). A company with both refined and unrefined
                    // categories appears under both types.
                    if (data.CICs.Any(cic => cic.IsRefined == true))
                    {
                        columnGroupListDict[RTCLogic.RTCIncomeType.Refined].Add($"{trPart}::{RTCLogic.RTCIncomeType.Refined}::{data.Company.CompanyID}", $"{data.Company.CompanyName}(R)", trPart, RTCLogic.RTCIncomeType.Refined, i, data.Company, data.TRYear);
                    }
                    if (data.CICs.Any(cic => cic.IsRefined == false))
                    {
                        columnGroupListDict[RTCLogic.RTCIncomeType.Unrefined].Add($"{trPart}::{RTCLogic.RTCIncomeType.Unrefined}::{data.Company.CompanyID}", $"{data.Company.CompanyName}(U)", trPart, RTCLogic.RTCIncomeType.Unrefined, i, data.Company, data.TRYear);
                    }

                    // Each flagged CIC adds one decimal column to its company's group for that
                    // CIC's income type. Unflagged CICs get no column.
                    for (var j = 0; j < data.CICs.Count; j++)
                    {
                        CIC cic = data.CICs[j];
                        if (!cic.IsRefined.HasValue)
                        {
                            continue;
                        }

                        var incomeType = GetRTCIncomeType(cic);
                        string ck = $"{trPart}::{incomeType}::{data.Company.CompanyID}";
                        ColumnGroup cg = columnGroupListDict[incomeType][ck];

                        // The column key "{trPart}::{CompanyID}::{CompanyIncomeCategoryID}" omits
                        // the income type; it stays unique because a CIC has a single IsRefined
                        // value. Later lookups rebuild it from cic.CompanyID, so that ID must
                        // equal the owning company's ID.
                        string key = $"{trPart}::{data.Company.CompanyID}::{cic.CompanyIncomeCategoryID}";
                        // The caption lines are company name, category description, an optional
                        // mine line, and "Dr / (Cr)". For a mining CIC with mine 2 marked new, the
                        // third line reads "Mine 2 (New)".
                        string cp = $"{data.Company.CompanyName}\n{cic.CategoryDescription}\nDr / (Cr)";
                        if (cic.HasMiningIncome && cic.MineNumber > 0)
                        {
                            if (cic.IsNewMine)
                            {
                                cp = $"{data.Company.CompanyName}\n{cic.CategoryDescription}\nMine {cic.MineNumber} (New)\nDr / (Cr)";
                            }
                            else
                            {
                                cp = $"{data.Company.CompanyName}\n{cic.CategoryDescription}\nMine {cic.MineNumber}\nDr / (Cr)";
                            }
                        }
                        // cic.Sequence orders the columns. The company and CIC go into column
                        // metadata, and the royalty step later reads the CIC back to tell company
                        // columns from totals.
                        cg.AddColumn(key, cp, typeof(decimal), cic.Sequence, data.Company, cic);
                    }

                }

                // For each income type, holds the section most recently opened by a fixed group.
                // If the first visible template group is not fixed and its rows are shown, the
                // lookup into this map throws KeyNotFoundException. Visible template groups must
                // therefore start with a fixed code.
                var setAsCombined = new Dictionary<RTCLogic.RTCIncomeType, Section>();

                var templates = templateGroupList;

                foreach (var templateGroup in templates)
                {
                    // Hidden template groups add no section, group or row at all.
                    if (!templateGroup.Hidden)
                    {
                        // Don't add any columns to sections that have been hidden
                        if (fixedGroups.Contains(templateGroup.GroupCode))
                        {
                            string cormText = string.Empty;
                            switch (templateGroup.GroupCode)
                            {
                                case "RTC_A":
                                    cormText = "Gross Sales Calculation";
                                    break;

                                case "RTC_D":
                                    cormText = "EBIT Calculation";
                                    break;

                                case "RTC_J":
                                    cormText = "Royalty Expense";
                                    break;

                                case "RTC_K":
                                    // For RTC_K, the title gains " - " plus the method's
                                    // Description attribute text whenever a ring-fencing method
                                    // was set.
                                    cormText = $"Royalty Capex Calculation{(method != RoyaltyCapexRingFencingMethod.None ? " - "+method.AsString(EnumFormat.Description) : string.Empty)}";
                                    break;
                            }
                            // Add a section for each income type

                            foreach (var incomeType in incomeTypes)
                            {
                                // One section per income type, all with the same code, each bound
                                // to that type's column group list so the lists can be zipped and
                                // merged later.
                                var section = new Section(null, templateGroup.GroupCode, cormText, templateGroup);
                                section.ChangeColumnGroupList(columnGroupListDict[incomeType]);
                                sectionListDict[incomeType].Add(section);
                                setAsCombined[incomeType] = section;
                            }

                        }

                        // Rows of final groups are left out when no mining CIC exists. For RTC_K
                        // the section itself was still created above.
                        bool hideRCAsFixedGroup = !showRCCalcs && finalGroups.Contains(templateGroup.GroupCode);
                        if (!hideRCAsFixedGroup)
                        {
                            Dictionary<RTCLogic.RTCIncomeType, RenveFen.Logic.Reporting.Group> fetch = new Dictionary<RTCLogic.RTCIncomeType, RenveFen.Logic.Reporting.Group>();

                            // Gets or creates the group under the current section once per income
                            // type. Every company then reuses the same group, so their cells share
                            // one group row.
                            foreach (var incomeType in incomeTypes)
                            {
                                // Stores group by incomeType so it's easier to lookup the total collumn
                                fetch[incomeType] = GetOrAddTRRTCChild<RenveFen.Logic.Reporting.Group>(setAsCombined[incomeType], templateGroup.GroupCode, templateGroup.DisplayText, new object[] { templateGroup });

                            }

                            foreach (var data in companyData)
                            {
                                Company company = data.Company;

                                // The company's own calculation group for this template code
                                // supplies the values; its items, ordered by Sequence, supply the
                                // item rows.
                                var calcGroup = data.TRRTCCalcGroups.FilterByCode(templateGroup.GroupCode);

                                // calcItems is lazy, so the ordering runs again on each
                                // enumeration, including the Any check further down.
                                var calcItems = data.TRRTCCalcItems.FilterByGroup(calcGroup.CalculationGroupID).OrderBy(ci => ci.Sequence);

                                if (data.CICs.Count == 0)
                                {
                                    continue;
                                }

                                if (data.CICs.All(cic => !cic.IsRefined.HasValue))
                                {
                                    continue; // Skip company with no refining flag
                                }

                                // Final groups fill group-level cells only for mining CICs, and
                                // other categories have the cell cleared. RTC_H uses the stored
                                // group-level item. RTC_L and RTC_M use group values from the
                                // capex runs. RTC_K gets no group-level value from this branch.
                                if (finalGroups.Contains(calcGroup.GroupCode))
                                {
                                    foreach (var cic in data.CICs)
                                    {
                                        if(!cic.IsRefined.HasValue)
                                        {
                                            continue;
                                        }
                                        var incomeType = GetRTCIncomeType(cic);

                                        string key1 = $"{trPart}::{cic.CompanyID}::{cic.CompanyIncomeCategoryID}";
                                        Column columnPor = columnGroupListDict[incomeType].GetColumn(key1);
                                        // Indexing a group or item with a column yields that row's
                                        // cell for the column.
                                        var dataPor = fetch[incomeType][columnPor];
                                        Column columnTotal = columnGroupListDict[incomeType].GetColumn($"{trPart}::{incomeType}::Total");
                                        var dataTotal = fetch[incomeType][columnTotal];
                                        // The capex result maps are indexed by this two-line
                                        // string of company name and category description.
                                        string key = $"{company.CompanyName}\n{cic.CategoryDescription}";

                                        if (cic.HasMiningIncome && cic.MineNumber > 0)
                                        {
                                            if (calcGroup.GroupCode == "RTC_H")
                                            {
                                                var calcItem = data.TRRTCItems.FilterGroupLevelIncomeCategoryItem(calcGroup.CalculationGroupID, cic.CompanyIncomeCategoryID);
                                                decimal rtcValue = 0m;
                                                if (trPart == TRPart.Accrual)
                                                {
                                                    rtcValue = calcItem.CalculationValue.GetValueOrDefault();
                                                }
                                                else if (trPart == TRPart.Tax_Return)
                                                {
                                                    rtcValue = calcItem.NewCalculationValue;
                                                }
                                                else
                                                {
                                                    // Difference is new minus stored. For example, a
                                                    // stored value of 80 and a new value of 100 give 20,
                                                    // and a null stored value counts as 0.
                                                    rtcValue = calcItem.NewCalculationValue - calcItem.CalculationValue.GetValueOrDefault();
                                                }
                                                AddTRRTCInclusionValue(dataPor, rtcValue, company.InclusionPercentage, dataTotal);
                                            }
                                            else if (calcGroup.GroupCode == "RTC_L")
                                            {
                                                decimal value_367e = 0;
                                                if (trPart == TRPart.Difference)
                                                {
                                                    // There is no capex run for Difference, so the
                                                    // Accrual run's value is subtracted from the
                                                    // Tax_Return run's value.
                                                    value_367e = showRCCalcsItems[TRPart.Tax_Return].Section367EGroupValue[key] - showRCCalcsItems[TRPart.Accrual].Section367EGroupValue[key];
                                                }
                                                else
                                                {
                                                    value_367e = showRCCalcsItems[trPart].Section367EGroupValue[key];
                                                }
                                                AddTRRTCInclusionValue(dataPor, value_367e, company.InclusionPercentage, dataTotal);
                                            }
                                            else if (calcGroup.GroupCode == "RTC_M")
                                            {
                                                decimal value_367f = 0;
                                                if (trPart == TRPart.Difference)
                                                {
                                                    value_367f = showRCCalcsItems[TRPart.Tax_Return].Section367FGroupValue[key] - showRCCalcsItems[TRPart.Accrual].Section367FGroupValue[key];
                                                }
                                                else
                                                {
                                                    value_367f = showRCCalcsItems[trPart].Section367FGroupValue[key];
                                                }
                                                AddTRRTCInclusionValue(dataPor, value_367f, company.InclusionPercentage, dataTotal);
                                            }
                                        }
                                        else
                                        {
                                            dataPor.ClearValue();
                                        }
                                    }
                                }
                                else
                                {
                                    // Non-final groups take each flagged CIC's group-level item
                                    // with the same Accrual, Tax_Return and Difference rule. The
                                    // value goes to AddTRRTCInclusionValue together with the
                                    // company's InclusionPercentage and the total cell.
                                    foreach (var cic in data.CICs)
                                    {
                                        if(!cic.IsRefined.HasValue)
                                        {
                                            continue;
                                        }
                                        RTCLogic.RTCIncomeType incomeType = GetRTCIncomeType(cic);

                                        string key1 = $"{trPart}::{cic.CompanyID}::{cic.CompanyIncomeCategoryID}";
                                        Column columnPor = columnGroupListDict[incomeType].GetColumn(key1);
                                        var dataPor = fetch[incomeType][columnPor];
                                        Column columnTotal = columnGroupListDict[incomeType].GetColumn($"{trPart}::{incomeType}::Total");
                                        var dataTotal = fetch[incomeType][columnTotal];

                                        var calcItem = data.TRRTCItems.FilterGroupLevelIncomeCategoryItem(calcGroup.CalculationGroupID, cic.CompanyIncomeCategoryID);

                                        decimal value = 0m;
                                        if (trPart == TRPart.Accrual)
                                        {
                                            value = calcItem.CalculationValue.GetValueOrDefault();
                                        }
                                        else if (trPart == TRPart.Tax_Return)
                                        {
                                            value = calcItem.NewCalculationValue;
                                        }
                                        else
                                        {
                                            value = calcItem.NewCalculationValue - calcItem.CalculationValue.GetValueOrDefault();
                                        }
                                        AddTRRTCInclusionValue(dataPor, value, company.InclusionPercentage, dataTotal);
                                    }
                                }

                                // Item rows exist only when the company's calculation group has
                                // items. Their keys let every company with the same items write
                                // into the same rows.
                                if(calcItems.Any())
                                {
                                    // In RTC_J, positions 2 and 5 go to inserted rows, so calc
                                    // items are numbered 1, 3, 4, 6, 7 and so on. Trace: the
                                    // second item hits 2, "Minimum percentage" takes that slot and
                                    // the item becomes 3. The fourth item hits 5, "Less
                                    // transitional credit" takes it and the item becomes 6.
                                    var rowNum = 0;

                                    // Holds the current item row per income type for the cell loop
                                    // that follows.
                                    var fetcher = new Dictionary<RTCLogic.RTCIncomeType, RenveFen.Logic.Reporting.Item>();

                                    foreach (var calcItem in calcItems)
                                    {
                                        rowNum++;

                                        if(calcGroup.GroupCode == "RTC_J")
                                        {
                                            if(rowNum == 2)
                                            {
                                                foreach (var incomeType in incomeTypes)
                                                {
                                                    var key = "Minimum percentage";
                                                    var ck = FormatTRRTCItemName(calcGroup.GroupCode, key, rowNum);
                                                    fetcher[incomeType] = GetOrAddTRRTCChild<RenveFen.Logic.Reporting.Item>(fetch[incomeType], ck, key, new object[] { key });
                                                }
                                                // SetValue replaces rather than adds, so every
                                                // company writes the same total instead of
                                                // accumulating it.
                                                foreach (var incomeType in incomeTypes)
                                                {
                                                    Column columnTotal = columnGroupListDict[incomeType].GetColumn($"{trPart}::{incomeType}::Total");
                                                    fetcher[incomeType][columnTotal].SetValue(0.005m); // hard code
                                                }
                                                rowNum++;
                                            }
                                            else if(rowNum == 5)
                                            {
                                                foreach (var incomeType in incomeTypes)
                                                {
                                                    var key = "Less transitional credit";
                                                    var ck = FormatTRRTCItemName(calcGroup.GroupCode, key, rowNum);
                                                    fetcher[incomeType] = GetOrAddTRRTCChild<RenveFen.Logic.Reporting.Item>(fetch[incomeType], ck, key, new object[] { key });
                                                }
                                                foreach (var incomeType in incomeTypes)
                                                {
                                                    Column columnTotal = columnGroupListDict[incomeType].GetColumn($"{trPart}::{incomeType}::Total");
                                                    // The transitional credit is added onto the existing
                                                    // total cell, so it sums across companies sharing
                                                    // this row. Refined and Unrefined totals take their
                                                    // matching TRRTC fields, and Difference uses new
                                                    // minus old.
                                                    var dataTotal = fetcher[incomeType][columnTotal];
                                                    if (incomeType == RTCLogic.RTCIncomeType.Refined)
                                                    {
                                                        if (trPart == TRPart.Accrual)
                                                        {
                                                            dataTotal.SetValue(dataTotal.GetValue<decimal>() + data.TRRTC.TransitionalCreditRefined);
                                                        }
                                                        else if (trPart == TRPart.Tax_Return)
                                                        {
                                                            dataTotal.SetValue(dataTotal.GetValue<decimal>() + data.TRRTC.NewTransitionalCreditRefined);
                                                        }
                                                        else
                                                        {
                                                            dataTotal.SetValue(dataTotal.GetValue<decimal>() + (data.TRRTC.NewTransitionalCreditRefined - data.TRRTC.TransitionalCreditRefined));
                                                        }
                                                    }
                                                    else if (incomeType == RTCLogic.RTCIncomeType.Unrefined)
                                                    {
                                                        if (trPart == TRPart.Accrual)
                                                        {
                                                            dataTotal.SetValue(dataTotal.GetValue<decimal>() + data.TRRTC.TransitionalCreditUnrefined);
                                                        }
                                                        else if (trPart == TRPart.Tax_Return)
                                                        {
                                                            dataTotal.SetValue(dataTotal.GetValue<decimal>() + data.TRRTC.NewTransitionalCreditUnrefined);
                                                        }
                                                        else
                                                        {
                                                            dataTotal.SetValue(dataTotal.GetValue<decimal>() + (data.TRRTC.NewTransitionalCreditUnrefined - data.TRRTC.TransitionalCreditUnrefined));
                                                        }
                                                    }
                                                }
                                                rowNum++;
                                            }

                                        }

                                        foreach (var incomeType in incomeTypes)
                                        {
                                            // Row keys combine the group code, display text and
                                            // rowNum, so the same item of every company maps to
                                            // one shared row.
                                            var key = FormatTRRTCItemName(calcGroup.GroupCode, calcItem.DisplayText, rowNum);
                                            var displayName = calcItem.DisplayText;
                                            // RTC_K rows with Sequence 1 to 7 are renamed and
                                            // re-keyed by the new name. Any other sequence keeps
                                            // its DisplayText.
                                            if(calcGroup.GroupCode == "RTC_K")
                                            {
                                                if(calcItem.Sequence == 1)
                                                {
                                                    displayName = "Opening capex";
                                                }
                                                if (calcItem.Sequence == 2)
                                                {
                                                    displayName = "Additions";
                                                }
                                                if (calcItem.Sequence == 3)
                                                {
                                                    displayName = "Other adjustments";
                                                }
                                                if (calcItem.Sequence == 4)
                                                {
                                                    displayName = "Proceeds on capex disposals";
                                                }
                                                if (calcItem.Sequence == 5)
                                                {
                                                    displayName = "Available capex";
                                                }
                                                if (calcItem.Sequence == 6)
                                                {
                                                    displayName = "Capex utilised";
                                                }
                                                if (calcItem.Sequence == 7)
                                                {
                                                    displayName = "Closing capex";
                                                }
                                                key = FormatTRRTCItemName(calcGroup.GroupCode, displayName, rowNum);
                                            }
                                            fetcher[incomeType] = GetOrAddTRRTCChild<RenveFen.Logic.Reporting.Item>(fetch[incomeType], key, displayName, new object[] { calcItem, displayName });
                                        }

                                        // Each flagged CIC writes its cell in its own income
                                        // type's row; cells of the other type are left as they
                                        // are.
                                        foreach (var cic in data.CICs)
                                        {
                                            if (!cic.IsRefined.HasValue)
                                            {
                                                continue;
                                            }
                                            RTCLogic.RTCIncomeType incomeType = GetRTCIncomeType(cic);

                                            string key1 = $"{trPart}::{cic.CompanyID}::{cic.CompanyIncomeCategoryID}";
                                            Column columnPor = columnGroupListDict[incomeType].GetColumn(key1);
                                            var dataPor = fetcher[incomeType][columnPor];
                                            Column columnTotal = columnGroupListDict[incomeType].GetColumn($"{trPart}::{incomeType}::Total");
                                            var dataTotal = fetcher[incomeType][columnTotal];
                                            // The same company and category key is used for the
                                            // capex result lookups below.
                                            string key = $"{company.CompanyName}\n{cic.CategoryDescription}";

                                            if(calcGroup.GroupCode == "RTC_K")
                                            {
                                                if(cic.HasMiningIncome && cic.MineNumber > 0)
                                                {
                                                    // For mining CICs in RTC_K, sequences 1 to 5 come
                                                    // from stored detail items, 6 from CapexUtilised and
                                                    // 7 from ClosingCapex of the capex runs. Sequences
                                                    // above 7 get no value.
                                                    if(calcItem.Sequence < 6)
                                                    {
                                                        var miningItem = data.TRRTCItems.FilterDetailItem(calcGroup.CalculationGroupID, calcItem.CalculationItemID, cic.CompanyIncomeCategoryID);
                                                        decimal miningValue = 0m;
                                                        if (trPart == TRPart.Accrual)
                                                        {
                                                            miningValue = miningItem.CalculationValue.GetValueOrDefault();
                                                        }
                                                        else if (trPart == TRPart.Tax_Return)
                                                        {
                                                            miningValue = miningItem.NewCalculationValue;
                                                        }
                                                        else
                                                        {
                                                            miningValue = miningItem.NewCalculationValue - miningItem.CalculationValue.GetValueOrDefault();
                                                        }
                                                        AddTRRTCInclusionValue(dataPor, miningValue, company.InclusionPercentage, dataTotal);
                                                    }
                                                    else if(calcItem.Sequence == 6)
                                                    {
                                                        decimal value367E = 0;
                                                        if (trPart == TRPart.Difference)
                                                        {
                                                            value367E = showRCCalcsItems[TRPart.Tax_Return].CapexUtilised[key] - showRCCalcsItems[TRPart.Accrual].CapexUtilised[key];
                                                        }
                                                        else
                                                        {
                                                            value367E = showRCCalcsItems[trPart].CapexUtilised[key];
                                                        }
                                                        AddTRRTCInclusionValue(dataPor, value367E, company.InclusionPercentage, dataTotal);
                                                    }
                                                    else if (calcItem.Sequence == 7)
                                                    {
                                                        decimal val367E = 0;
                                                        if (trPart == TRPart.Difference)
                                                        {
                                                            val367E = showRCCalcsItems[TRPart.Tax_Return].ClosingCapex[key] - showRCCalcsItems[TRPart.Accrual].ClosingCapex[key];
                                                        }
                                                        else
                                                        {
                                                            val367E = showRCCalcsItems[trPart].ClosingCapex[key];
                                                        }
                                                        AddTRRTCInclusionValue(dataPor, val367E, company.InclusionPercentage, dataTotal);
                                                    }
                                                }
                                                else
                                                {
                                                    // Categories without mining income or a mine number
                                                    // have their RTC_K cells cleared.
                                                    dataPor.ClearValue();
                                                }
                                            }
                                            else if (calcGroup.GroupCode == "RTC_L")
                                            {
                                                if (cic.HasMiningIncome && cic.MineNumber > 0)
                                                {
                                                    decimal val367E = 0;
                                                    if (trPart == TRPart.Difference)
                                                    {
                                                        // Item-level 367E values come from the capex runs,
                                                        // with Difference computed as the Tax_Return run
                                                        // minus the Accrual run; RTC_M below follows the
                                                        // same rule with 367F values.
                                                        val367E = showRCCalcsItems[TRPart.Tax_Return].Section367EItemValue[key] - showRCCalcsItems[TRPart.Accrual].Section367EItemValue[key];
                                                    }
                                                    else
                                                    {
                                                        val367E = showRCCalcsItems[trPart].Section367EItemValue[key];
                                                    }
                                                    AddTRRTCInclusionValue(dataPor, val367E, company.InclusionPercentage, dataTotal);
                                                }
                                                else 
                                                {
                                                    dataPor.ClearValue();
                                                }

                                            }
                                            else if (calcGroup.GroupCode == "RTC_M")
                                            {
                                                if (cic.HasMiningIncome && cic.MineNumber > 0)
                                                {
                                                    decimal val367F = 0;
                                                    if (trPart == TRPart.Difference)
                                                    {
                                                        val367F = showRCCalcsItems[TRPart.Tax_Return].Section367FItemValue[key] - showRCCalcsItems[TRPart.Accrual].Section367FItemValue[key];
                                                    }
                                                    else
                                                    {
                                                        val367F = showRCCalcsItems[trPart].Section367FItemValue[key];
                                                    }
                                                    AddTRRTCInclusionValue(dataPor, val367F, company.InclusionPercentage, dataTotal);
                                                }
                                                else
                                                {
                                                    dataPor.ClearValue();
                                                }
                                            }
                                            else
                                            {
                                                // Every other group uses the stored detail item for
                                                // this calculation item and category, under the
                                                // Accrual, Tax_Return and Difference rule.
                                                var calcItemSubGroup = data.TRRTCItems.FilterDetailItem(calcGroup.CalculationGroupID, calcItem.CalculationItemID, cic.CompanyIncomeCategoryID);

                                                decimal value = 0m;
                                                if (trPart == TRPart.Accrual)
                                                {
                                                    value = calcItemSubGroup.CalculationValue.GetValueOrDefault();
                                                }
                                                else if (trPart == TRPart.Tax_Return)
                                                {
                                                    value = calcItemSubGroup.NewCalculationValue;
                                                }
                                                else
                                                {
                                                    value = calcItemSubGroup.NewCalculationValue - calcItemSubGroup.CalculationValue.GetValueOrDefault();
                                                }
                                                AddTRRTCInclusionValue(dataPor, value, company.InclusionPercentage, dataTotal);

                                                // When the stored CalculationValue is null, the
                                                // company cell is blanked after its value was passed
                                                // on, in every TRPart including Tax_Return. This
                                                // step does not touch the total cell.
                                                if (calcItemSubGroup.CalculationValue == null)
                                                {
                                                    dataPor.ClearValue();
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Merges the income types' section lists position by position. Zip stops at the
                // shortest list, but each fixed group gave every type exactly one section, so the
                // lists have equal length.
                IEnumerable<Section> setCombine = sectionListDict[incomeTypes[0]];

                foreach (var incomeType in incomeTypes.Skip(1))
                {
                    // Merge receives the four TRRTC comparers for column groups, columns, groups
                    // and items.
                    setCombine = setCombine.Zip(sectionListDict[incomeType], (left, right) => ReportingHelper.Merge(left, right, CompareTRRTCColumnGroups, CompareTRRTCColumns, CompareTRRTCGroups, CompareTRRTCItems));
                }

                // ToDictionary throws on duplicate codes, so each fixed group code may appear only
                // once among the visible template groups.
                reports[trPart] = setCombine.ToDictionary(s => s.Code);

                // The royalty step reads RTC_C under RTC_A, RTC_I under RTC_D, and the RTC_J group
                // under the RTC_J section from the merged sections.
                var grossSalesGroup = reports[trPart]["RTC_A"].GetChild("RTC_C");
                var ebitGroup = reports[trPart]["RTC_D"].GetChild("RTC_I");
                var royaltyGroup = reports[trPart]["RTC_J"].GetChild("RTC_J");
                var royaltyColumns = royaltyGroup.ColumnGroups;
                var transitionalCreditItem = royaltyGroup.GetChildByName("Less transitional credit");
                var recoupedItem = royaltyGroup.GetChildByName("Less royalty expense recouped");
                // The first column with int metadata -1 is a total column. Its "Less transitional
                // credit" cell gives the credit handed to the royalty calculation along with the
                // percentage limit.
                Column totalColumn = royaltyColumns.Columns.First(x => x.MetaData.Find<int>() == -1);
                decimal transitionalCredit = transitionalCreditItem[totalColumn].GetValue<decimal>();
                var royaltyCalculation = new CalculationLogic.RoyaltyCalculation<int>(transitionalCredit, pctlbr.GetValueOrDefault());

                // Only company columns carry a CIC in metadata; total columns are skipped. Each
                // company column adds an item with its gross sales and EBIT cells, a fixed 0, its
                // recouped cell, and the income type read from the column's grandparent metadata.
                foreach (var column in royaltyColumns.Columns)
                {
                    var columnIncomeType = column.Parent.Parent.MetaData.Find<RTCLogic.RTCIncomeType>();
                    var incomeCategory = column.MetaData.Find<CIC>();
                    if (incomeCategory != null)
                    {
                        royaltyCalculation.AddItem(incomeCategory.CompanyIncomeCategoryID, grossSalesGroup[column].GetValue<decimal>(), ebitGroup[column].GetValue<decimal>(), 0m, recoupedItem[column].GetValue<decimal>(), columnIncomeType);
                    }
                }

                await GlobalLogic.GetDecimalPlaces(db);

                // A negative net royalty expense for any income type aborts the whole report, in
                // every TRPart including Difference.
                foreach (var incomeType in incomeTypes)
                {
                    if (royaltyCalculation.NetRoyaltyExpenseByIncomeType(incomeType) < 0m)
                    {
                        throw new ValidationException("Royalty expense cannot be less than zero");
                    }
                }

                // Rows are picked by child index. With the RTC_J insertions, index 0 is the first
                // calc item, 1 is "Minimum percentage", 2 the second calc item and 3 the third.
                // The Sequence order of the calc items therefore decides which rows receive these
                // values.
                var percentageExcludingMinimumItem = royaltyGroup.GetChild(0);
                var percentageItem = royaltyGroup.GetChild(2);
                var grossExpenseItem = royaltyGroup.GetChild(3);
                var royaltyExpenseItem = royaltyGroup.GetChildByName("Royalty expense");
                var netExpenseItem = royaltyGroup.GetChildByName("Royalty net expense");

                foreach (var column in royaltyColumns.Columns)
                {
                    var columnIncomeType = column.Parent.Parent.MetaData.Find<RTCLogic.RTCIncomeType>();
                    // Total columns get the per-type percentages, gross total, expense after
                    // transitional credit and net expense. Company columns get only their own
                    // item's gross, allocated and net expense.
                    if (column.MetaData.Find<int>() == -1)
                    {
                        percentageExcludingMinimumItem[column].SetValue(royaltyCalculation.EntityRoyaltyPercentageExcludingMinimumByIncomeType(columnIncomeType));
                        percentageItem[column].SetValue(royaltyCalculation.EntityRoyaltyPercentageByIncomeType(columnIncomeType));
                        grossExpenseItem[column].SetValue(royaltyCalculation.TotaledGrossRoyaltyExpenseWithAdjustmentByIncomeType(columnIncomeType));
                        royaltyExpenseItem[column].SetValue(royaltyCalculation.EntityGrossRoyaltyExpenseWithTransitionalCreditByIncomeType(columnIncomeType));
                        netExpenseItem[column].SetValue(royaltyCalculation.NetRoyaltyExpenseByIncomeType(columnIncomeType));
                    }
                    else
                    {
                        var incomeCategory = column.MetaData.Find<CIC>();
                        // Each company column looks up the royalty item added above for its own
                        // income type and category ID.
                        grossExpenseItem[column].SetValue(royaltyCalculation.GetItem(columnIncomeType, incomeCategory.CompanyIncomeCategoryID).GrossRoyaltyExpenseWithAdjustment);
                        royaltyExpenseItem[column].SetValue(royaltyCalculation.GetItem(columnIncomeType, incomeCategory.CompanyIncomeCategoryID).GrossRoyaltyExpenseWithAdjustmentAllocatedAfterTransitionalCreditWithCompanyAdjustment);
                        netExpenseItem[column].SetValue(royaltyCalculation.GetItem(columnIncomeType, incomeCategory.CompanyIncomeCategoryID).NetRoyaltyExpense);
                    }
                }
            }

            // Merges the TRParts starting from trParts[0]. Zip on two dictionaries pairs entries
            // by enumeration order, not by key. This relies on every part building its sections
            // from the same template list in the same order. The result is keyed by section code
            // again.
            var companyStandardDict = reports[trParts[0]];

            foreach (var trPart in trParts.Skip(1))
            {
                var otherReport = reports[trPart];

                companyStandardDict = companyStandardDict.Zip(otherReport, (taxReturn, accrual) => ReportingHelper.Merge(taxReturn.Value, accrual.Value, CompareTRRTCColumnGroups, CompareTRRTCColumns, CompareTRRTCGroups, CompareTRRTCItems)).ToDictionary(s => s.Code);
            }

            // The merged sections are added to the CTRRTC alternative in the dictionary's
            // enumeration order.
            companyStandardDict.ForEach(rptkvp =>
            {
                combinedRTC.AddSection(rptkvp.Value);
            });

            // The report is returned together with the showCapex map created at the start.
            return new CombinedTRRTC(report, showCapex);
        }
    }
}
