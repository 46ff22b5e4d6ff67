/*
 * Async read operations over IRenveFenDbContext: they fetch update information, system-default
 * reference codes, the date span of all tax years, a new tax-calculation wizard, and a per-company
 * overview tree that is serialised to an XML string. Each public method follows the same shape. It
 * logs entry, does its work, logs the result on leave, or logs the exception on leave and rethrows
 * it. GetOverviewXml is the only caller shown for CreateOverviewXml. The decimal-place methods and
 * GetMaintenanceMode all read the "System Defaults" reference-code type and differ only in the
 * code looked up and how its Value is parsed.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;

namespace RenveFen.Logic.Calculations.Global
{
    public static partial class GlobalLogic
    {
        /// <summary>
        /// One logger is shared by every method of this partial class. Each method pairs TraceEnter
        /// with exactly one TraceLeave, on either the success path or the failure path.
        /// </summary>
        private static readonly LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(GlobalLogic));
        public static async Task<UpdateInfo> GetLatestVersion(IRenveFenDbContext db)
        {
            logger.TraceEnter(traceLevel: "1");
            try
            {
                // Only the three columns needed are projected. FirstOrDefaultAsync takes the first
                // row the database returns and yields null when the Update table is empty.
                var latestUpdate = await (from x in db.Update
                    select new
                    {
                        x.Version,
                        x.Description,
                        x.FileName
                    }).FirstOrDefaultAsync();
                // An empty Update table gives callers a default UpdateInfo rather than null, so
                // they can read its properties without a null check.
                if (latestUpdate == null)
                {
                    var result1 = new UpdateInfo();
                    logger.TraceLeave(traceLevel: "1", result: result1);
                    return result1;
                }

                var result = new UpdateInfo
                {
                    VersionNumber = latestUpdate.Version,
                    Description = latestUpdate.Description,
                    FileName = latestUpdate.FileName
                };
                logger.TraceLeave(traceLevel: "1", result: result);
                return result;
            }
            catch (Exception exception)
            {
                // The exception is logged as the leave event and rethrown with "throw;", which
                // keeps its original stack trace. Every catch block below does the same.
                logger.TraceLeave(traceLevel: "1", exception: exception);
                throw;
            }
        }

        public static async Task<bool> GetMaintenanceMode(IRenveFenDbContext db)
        {
            logger.TraceEnter(traceLevel: "1");
            try
            {
                // The comparison is exact and case-sensitive. Only the string "Yes" turns
                // maintenance mode on, and values such as "yes" or "True" give false.
                var result = (await FetchHelper.SelectReferenceCodeByTypeAndCode(db, "System Defaults", "Maintenance Mode")).Value == "Yes";
                logger.TraceLeave(traceLevel: "1", result: result);
                return result;
            }
            catch (Exception exception)
            {
                logger.TraceLeave(traceLevel: "1", exception: exception);
                throw;
            }
        }

        public static async Task<TaxCalcWizardDto> GetNewTaxCalcWizard(IRenveFenDbContext db, int currentUserId)
        {
            logger.TraceEnter(traceLevel: "1");
            try
            {
                // All the work happens in CreateNewCalcWizzard; this wrapper only adds the trace
                // logging.
                var result = await CreateNewCalcWizzard(db, currentUserId);
                logger.TraceLeave(traceLevel: "1", result: result);
                return result;
            }
            catch (Exception exception)
            {
                logger.TraceLeave(traceLevel: "1", exception: exception);
                throw;
            }
        }

        /// <summary>
        ///     Get the overall start date and end date over all tax years: the earliest
        ///     start date and the latest end date. If no tax years have been set up yet,
        ///     an empty list is returned. Return the start and end dates in that order  
        /// </summary>
        public static async Task<List<DateTime>> GetOverviewBookendDates(IRenveFenDbContext db)
        {
            logger.TraceEnter(traceLevel: "1");
            try
            {
                // Every tax year row is loaded, and Min and Max are then evaluated on the
                // resulting list.
                var taxYears = await (db.TaxYear).ToListAsync();
                // Without this check, Min and Max on an empty list would throw
                // InvalidOperationException instead of returning an empty result.
                if (!taxYears.Any())
                {
                    var result1 = new List<DateTime>();
                    logger.TraceLeave(traceLevel: "1", result: result1);
                    return result1;
                }

                // The two bounds can come from different years. If one year has the earliest start
                // and another has the latest end, the result spans from the first year's start to
                // the second year's end.
                var firstPossibleStartDate = taxYears.Min(t => t.StartDate);
                var lastPossibleEndDate = taxYears.Max(t => t.EndDate);
                var result = new List<DateTime>{
                    firstPossibleStartDate,
                    lastPossibleEndDate
                };
                logger.TraceLeave(traceLevel: "1", result: result);
                return result;
            }
            catch (Exception exception)
            {
                logger.TraceLeave(traceLevel: "1", exception: exception);
                throw;
            }
        }

        /// <summary>
        /// Builds the overview document the client's OverviewControl reads: under "ov" the user's
        /// setting, the groups ("gl") and the accessible companies ("col"). Each company carries
        /// its groups, its tax years ("tyl") that overlap the filter range with their periods
        /// ("tpl") and each period's calculation, its provisional tax years ("ptyl") with their
        /// periods ("ptpl") and each period's latest provisional header, and its tax return years
        /// ("tryl").
        /// </summary>
        internal static async Task<XmlList> CreateOverviewXml(IRenveFenDbContext db, int currentUserId, DateTime startDateFilter, DateTime endDateFilter)
        {
            logger.TraceEnter(traceLevel: "1");
            try
            {
                // All the source data is fetched here, once, before the company loop. The loop
                // then narrows these collections per company, per year and per period through the
                // Filter helpers.
                var companies = await db.SelectCompaniesAccessibleByUser(currentUserId);
                var calculationStates = db.SelectAllCalculationStates();
                var taxYears = db.SelectAllTaxYears().ToList();
                var taxPeriods = db.SelectAllTaxPeriods();
                var calcHeaders = await db.SelectAllCTCCalcHeaders();
                var provTaxYears = db.SelectAllProvTaxYears();
                var provTaxPeriods = db.SelectAllProvTaxPeriods();
                var provHeaders = db.SelectAllProvHeaders();
                var trYears = db.SelectAllTRYears();
                // All groups sorted by name, and each company's group ids from the links: a
                // company's groups are the sorted groups it is linked to, each once.
                var allGroups = db.SelectAllGroups();
                // Indexing the lookup with a company that has no links yields an empty sequence,
                // not an exception, so such a company gets an empty group list.
                var groupIdsByCompany = db.SelectAllGroupsRelated().ToLookup(cg => cg.CompanyID, cg => cg.GroupID);

                // A year is listed when it overlaps the filter range.
                Func<DateTime, DateTime, bool> inRange = (start, end) => start <= endDateFilter && end >= startDateFilter;

                // The client looks every group listed under a company up in the top-level list,
                // so that list holds each group of the listed companies once.
                var groupList = new XmlList("gl");
                var listedGroupIds = new HashSet<int>();
                var companyList = new XmlList("col");
                foreach (var company in companies)
                {
                    var companyGroups = new XmlList("gl");
                    // Duplicate links for one company collapse in this set. The company's groups
                    // follow the order of allGroups, not the order of the links.
                    var companyGroupIds = new HashSet<int>(groupIdsByCompany[company.CompanyID]);
                    foreach (var group in allGroups.Where(g => companyGroupIds.Contains(g.GroupID)))
                    {
                        // A separate copy is made for each list the group appears in, so the
                        // company list and the top-level list never share an instance.
                        var groupData = new RenveFen.Data.Group().CopyFrom(group);
                        companyGroups.Add(groupData);
                        // HashSet.Add returns false for an id already seen. A group shared by
                        // several companies is therefore added to the top-level list only for the
                        // first of them.
                        if (listedGroupIds.Add(group.GroupID))
                            groupList.Add(new RenveFen.Data.Group().CopyFrom(group));
                    }

                    var taxYearList = new XmlList("tyl");
                    // The overlap test in inRange is inclusive at both ends. A year that ends
                    // exactly on the filter start, or starts exactly on the filter end, is still
                    // listed. Listed years are sorted by start date.
                    foreach (var taxYear in taxYears.FilterByCompany(company.CompanyID).Where(ty => inRange(ty.StartDate, ty.EndDate)).OrderBy(ty => ty.StartDate))
                    {
                        var taxPeriodList = new XmlList("tpl");
                        // Periods are not tested against the filter range. Every period of a
                        // listed year is included, in the order FilterByTaxPeriod's counterpart
                        // FilterByTaxYear returns them.
                        foreach (var taxPeriod in taxPeriods.FilterByTaxYear(taxYear.TaxYearID))
                        {
                            var taxPeriodData = new RenveFen.Data.TaxPeriod().CopyFrom(taxPeriod);
                            var calcHeader = calcHeaders.FilterByTaxPeriod(taxPeriod.TaxPeriodID);
                            // A header with Id 0 means the period has no calculation. The period
                            // node is still added, just without a calculation child.
                            if (calcHeader.Id != 0)
                            {
                                // The state name is looked up from the calculation states by the
                                // header's state id and set in the initializer before the header's
                                // fields are copied in.
                                var calculation = new CurrentCalculation { StateName = calculationStates.FilterItem(calcHeader.CalculationStateId).StateName }.CopyFrom(calcHeader);
                                taxPeriodData.Children.Add(calculation);
                            }
                            taxPeriodList.Add(taxPeriodData);
                        }
                        // The year node is created after its period list is complete and holds
                        // exactly one child, the "tpl" list.
                        var taxYearData = new RenveFen.Data.TaxYear().CopyFrom(taxYear);
                        taxYearData.Children.Add(taxPeriodList);
                        taxYearList.Add(taxYearData);
                    }

                    var provTaxYearList = new XmlList("ptyl");
                    foreach (var provTaxYear in provTaxYears.FilterByCompany(company.CompanyID).Where(pty => inRange(pty.StartDate, pty.EndDate)).OrderBy(pty => pty.StartDate))
                    {
                        var provTaxPeriodList = new XmlList("ptpl");
                        foreach (var provTaxPeriod in provTaxPeriods.FilterByProvTaxYear(provTaxYear.ProvTaxYearID))
                        {
                            var provTaxPeriodData = new RenveFen.Data.ProvTaxPeriod().CopyFrom(provTaxPeriod);
                            // At most one provisional header is attached per period. A
                            // ProvHeaderID of 0 stands for none, and the period is then listed
                            // without a header child.
                            var provHeader = provHeaders.FilterLatestByProvTaxPeriod(provTaxPeriod.ProvTaxPeriodID);
                            if (provHeader.ProvHeaderID != 0)
                            {
                                var provHeaderData = new RenveFen.Data.ProvHeader().CopyFrom(provHeader);
                                // StateName is assigned after CopyFrom, so the looked-up name is
                                // the value that ends up on the node.
                                provHeaderData.StateName = calculationStates.FilterItem(provHeader.CalculationStateID).StateName;
                                provTaxPeriodData.Children.Add(provHeaderData);
                            }
                            provTaxPeriodList.Add(provTaxPeriodData);
                        }
                        var provTaxYearData = new RenveFen.Data.ProvTaxYear().CopyFrom(provTaxYear);
                        provTaxYearData.Children.Add(provTaxPeriodList);
                        provTaxYearList.Add(provTaxYearData);
                    }

                    // Tax return years carry no period list. Each carries only its copied fields
                    // and the state name resolved from its CalculationStateID.
                    var trYearList = new XmlList("tryl");
                    foreach (var trYear in trYears.FilterByCompany(company.CompanyID).Where(tr => inRange(tr.StartDate, tr.EndDate)).OrderBy(tr => tr.StartDate))
                    {
                        var trYearData = new RenveFen.Data.TRYear().CopyFrom(trYear);
                        trYearData.StateName = calculationStates.FilterItem(trYear.CalculationStateID).StateName;
                        trYearList.Add(trYearData);
                    }

                    // Every accessible company is listed, even when none of its years overlap the
                    // range; it then carries empty lists. Its children are always added in the
                    // order gl, tyl, ptyl, tryl.
                    var companyData = new RenveFen.Data.Company().CopyFrom(company);
                    companyData.Children.Add(companyGroups);
                    companyData.Children.Add(taxYearList);
                    companyData.Children.Add(provTaxYearList);
                    companyData.Children.Add(trYearList);
                    companyList.Add(companyData);
                }

                // The root holds three children in a fixed order: the current user's setting, the
                // top-level group list, then the company list.
                var result = new XmlList("ov")
                {
                    new RenveFen.Data.UserSetting().CopyFrom(db.SelectUserSettingByUser(currentUserId)),
                    groupList,
                    companyList
                };
                logger.TraceLeave(traceLevel: "1", result: result);
                return result;
            }
            catch (Exception exception)
            {
                logger.TraceLeave(traceLevel: "1", exception: exception);
                throw;
            }
        }

        public static async Task<string> GetOverviewXml(IRenveFenDbContext db, int currentUserId, DateTime startDateFilter, DateTime endDateFilter)
        {
            logger.TraceEnter(traceLevel: "1");
            try
            {
                var xmlList = await CreateOverviewXml(db, currentUserId, startDateFilter, endDateFilter);
                // DisableFormatting produces the XML as a single line with no indentation
                // whitespace added between elements.
                var result = xmlList.ToXML().ToString(SaveOptions.DisableFormatting);
                logger.TraceLeave(traceLevel: "1", result: result);
                return result;
            }
            catch (Exception exception)
            {
                logger.TraceLeave(traceLevel: "1", exception: exception);
                throw;
            }
        }

        public static async Task<int?> GetPercentageDecimalPlaceLimitForRoyalties(IRenveFenDbContext db)
        {
            logger.TraceEnter(traceLevel: "1");
            try
            {
                // bool.Parse accepts "True" or "False" in any letter case and throws
                // FormatException on any other text; that exception is logged and rethrown. A true
                // setting yields 7, and a false setting yields null.
                var result = bool.Parse((await FetchHelper.SelectReferenceCodeByTypeAndCode(db, "System Defaults", "FiveDecimalPlaceLimitRoyaltyPercentageCalculations")).Value.ToString()) ? (int?)7 : null;
                logger.TraceLeave(traceLevel: "1", result: result);
                return result;
            }
            catch (Exception exception)
            {
                logger.TraceLeave(traceLevel: "1", exception: exception);
                throw;
            }
        }

        public static async Task<int> GetPercentageDecimalPlaces(IRenveFenDbContext db)
        {
            logger.TraceEnter(traceLevel: "1");
            try
            {
                // The reference value must be an integer string; for example, "4" gives 4.
                // Non-numeric text throws FormatException, which is logged and rethrown.
                var result = int.Parse((await FetchHelper.SelectReferenceCodeByTypeAndCode(db, "System Defaults", "Decimal Places for Percentages")).Value);
                logger.TraceLeave(traceLevel: "1", result: result);
                return result;
            }
            catch (Exception exception)
            {
                logger.TraceLeave(traceLevel: "1", exception: exception);
                throw;
            }
        }
    }
}
