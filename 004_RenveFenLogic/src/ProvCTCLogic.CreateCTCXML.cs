using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using RenveFen.Utilities;
using LogManager = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter;
using LoggerAdapter = RenveFen.Tracer.Serilog.Adapters.LoggerAdapter;

namespace RenveFen.Logic
{
    public static partial class ProvCTCLogic
    {
        private static readonly LoggerAdapter Logger = LogManager.GetLogger(typeof(ProvCTCLogic));

        #region CTC XML

        /// <summary>
        /// Create the CTC xml.
        /// </summary>
        /// <param name="db">The database context</param>
        /// <param name="provHeaderID">The provisional header id of the xml in the database</param>
        /// <param name="displayType">The ctc display type</param>
        /// <param name="lockInfo">The lock info</param>
        /// <param name="roles">The employee roles</param>
        internal static async Task<GridResult> CreateCTCXML(IRenveFenDbContext db, int provHeaderID, PCTCDisplay displayType, LockInfo lockInfo, string[] roles)
        {
            var json = await GetCTCXML(db, provHeaderID, displayType, lockInfo, roles).ConfigureAwait(false);
            var gridResult = JsonConvert.DeserializeObject<GridResult>(json);
            return gridResult;
        }

#if OTHER_VERSION // the copy chosen is ProvCTCLogic.GetXMLAndUpdateCells.cs (listed out: waits on CreateCTCXML and ProvCalculationLogic.CalculateProvisional)
        /// <summary>
        /// Gets the CTC XML from the database in string format.
        /// </summary>
        /// <param name="db">The database context</param>
        /// <param name="provHeaderID">The provisional header id of the xml in the database</param>
        /// <param name="displayType">The ctc display type</param>
        /// <param name="lockInfo">The lock info</param>
        /// <param name="roles">The employee roles</param>
        public static async Task<string> GetCTCXML(IRenveFenDbContext db, int provHeaderID, PCTCDisplay displayType, LockInfo lockInfo, string[] roles)
        {
            var provFirstHeader = await db.ProvHeader
                .FirstAsync(ph => ph.ProvHeaderID == provHeaderID).ConfigureAwait(false);

            var provEstimations = new Dictionary<string, bool>();
            //For each display type add it to the list
            var allEstimationTypes = await ManagerLogic.GetActiveProvEstTypes(db).ConfigureAwait(false);
            allEstimationTypes.ForEach(et =>
            {
                var code = MiscUtils.ParseAsEnum<PCTCDisplay>(et.Code);
                // A type applies when every bit of its code is set in the requested flags, so one
                // displayType can switch on several estimation types at once.
                provEstimations[et.Code] = (displayType & code) == code;
            });

            var provTaxYear = provFirstHeader.ProvTaxYear;
            var thisGroup = await db.Group
                .FirstOrDefaultAsync(g => g.TaxYear.TaxYearID == provTaxYear.TaxYearID);

            var thisCompanyGroups = thisGroup == null
                ? new List<RenveFen.Framework.Model.Entities.Group>()
                : await db.Group.Where(g => g.ParentGroupID == thisGroup.GroupID).ToListAsync();

            // Divisions and companies without isolated income categories are left out once their calculation was created after 14.2.
            // Only companies whose calculation date has a valid CIC rate are kept.
            var companiesByGroup = (displayType == PCTCDisplay.Es1)
                ? await (await HierarchyUtil.GetAllCompanyGroups(db, provTaxYear).ConfigureAwait(false))
                    .Where(x => !((x.Company.IsCompanyDivision(provTaxYear) ||
                        !x.CICs.Any(cic => cic.IsIsolated)) &&
                        x.CalcCreatedAfter142))
                    .ToAsyncEnumerable()
                    .WhereAwait(async cd => await ManagerLogic.IsCICRateValid(db, cd.CalcHeader.DateCreated))
                    .ToListAsync().ConfigureAwait(false)
                : new List<GroupLogic.CompanyGroupCTCData> { await HierarchyUtil.GetOnlyCompanyGroup(db, provTaxYear, lockInfo.CompanyID, provEstimations[PCTCDisplay.Es1.ToString()] ? int.MaxValue : 42).ConfigureAwait(false) };

            //This is to fix a set of companies not being added to their groups.
            //Adding companies to their groups is only done on the Unit Details Screen, so sometimes this doesn't happen.
            //So as a last minute fix - we're going to use company and division to manually decide the group.
            //Real fix would be to add companies to their groups, but then that's adding data from us to client databases.
            companiesByGroup.ForEach(cg =>
            {
                var company = cg.Company;
                var divName = provTaxYear.TaxYear + " " + company.CompanyDivision.DivisionCode.ToString();
                var group = thisCompanyGroups.FirstOrDefault(x => x.GroupName == divName);
                if (group != null)
                {
                    cg.Group = group;
                }
            });

            if (thisGroup != null && provEstimations[PCTCDisplay.Es1.ToString()])
            {
                var goldMiningIncomeCategory = await db.IncomeCategory
                    .FirstOrDefaultAsync(ic => ic.Code == IncCat.Mining.GetDescription()).ConfigureAwait(false);
                // This throws when no income category has the mining code, because the lookup
                // result is not checked for null.
                var goldMiningIncomeCategoryId = goldMiningIncomeCategory.IncomeCategoryID;

                // For gold miners, add the isolated income category groups
                var goldMiningCompanies = await db.CompaniesForDesignatedEntity
                    .FirstOrDefaultAsync(x => x.IsGoldMiningDifference).ConfigureAwait(false);

                var wrappers = new List<GroupLogic.CompanyGroupCTCData>();

                if (goldMiningCompanies != null)
                {
                    foreach (var cc in goldMiningCompanies.Companies)
                    {
                        // Es1 being on passes int.MaxValue to the lookup; otherwise 42 is passed,
                        // as in the other single-company lookups here.
                        var cd = await HierarchyUtil.GetOnlyCompanyGroup(db,
                                provTaxYear, cc.CompanyID, provEstimations[PCTCDisplay.Es1.ToString()] ? int.MaxValue : 42)
                                .ConfigureAwait(false);

                        wrappers.Add(cd);
                    }
                }

                // Gold mining companies are appended after the filtered Es1 list, so they are not
                // put through the division, isolated-income or CIC rate checks.
                companiesByGroup.AddRange(wrappers);

                var cicyCompanies = await db.CompaniesForDesignatedEntity
                    .FirstOrDefaultAsync(x => x.IsCIC).ConfigureAwait(false);

                // The CIC designated entity's companies are added only when an entity has IsCIC
                // set.
                if (cicyCompanies != null)
                foreach (var x in cicyCompanies.Companies)
                {
                    companiesByGroup.Add(await HierarchyUtil.GetOnlyCompanyGroup(db,
                        provTaxYear, x.CompanyID, provEstimations[PCTCDisplay.Es1.ToString()] == true ? int.MaxValue : 42)
                        .ConfigureAwait(false));
                }
            }

            foreach (var cd in companiesByGroup)
            {
                // For every mining income category
                var cicsByMine = cd.CICs.Where(ic => ic.HasMiningIncome && ic.MineNumber > 0);
                foreach (var ic in cicsByMine)
                {
                    // Find the proper calculated value-holder for this year
                    var historyItem = ic.ProvCICHistories.FirstOrDefault(ph => ph.ProvHeir.ProvHeaderID == provHeaderID);
                    if (historyItem == null)
                    {
                        if (ic.ProvCICHistories.Any())
                        {
                            var mostRecent = ic.ProvCICHistories.OrderByDescending(ph => ph.DateTimeCreated).First();
                            if (mostRecent != null)
                            {
                                // The copy starts from a new ProvCTC history and takes the most
                                // recent history's values, then is pointed at this header and
                                // saved, so later calls find it by ProvHeaderID instead of copying
                                // again.
                                var copy = InitHelper.CopyAll(new ProvCICHistory { HistoryType = HistoryType.ProvCTC }, mostRecent);

                                copy.ProvHeaderID = provHeaderID;
                                db.ProvCICHistories.Add(copy);
                                await db.SaveChangesAsync().ConfigureAwait(false);
                                historyItem = copy;
                            }
                        }
                        //If we still haven't found one - we'll save changes to run default logic to create the ProvCICHistories
                        historyItem = ic.ProvCICHistories.Count == 0
                            ? (await db.SaveChangesAsync().ConfigureAwait(false) > 0
                                ? ic.ProvCICHistories.FirstOrDefault(ph => ph.ProvHeir.ProvHeaderID == provHeaderID)
                                : await db.ProvCICHistories
                                    .FirstOrDefaultAsync(ph => ph.CompanyIncomeCategoryID == ic.CompanyIncomeCategoryID &&
                                    ph.ProvHeir.ProvHeaderID == provHeaderID)
                                    .ConfigureAwait(false))
                            : historyItem;
                    }

                    var isRefined = ic.IsRefined ?? false;
                    // Any mine type other than NonMining qualifies; a NonMining category qualifies
                    // only when it is refined and has mining income, with a null IsRefined read as
                    // not refined.
                    var shouldAddLoss = ic.MineTypeID != MineTypeEnum.NonMining || (isRefined && ic.HasMiningIncome);

                    //Add the loss if it qualified
                    if (shouldAddLoss)
                    {
                        var assessableLossId = await db.CalculationItem
                            .Where(ci => ci.CalculationGroup.GroupCode == GroupCode.CTC_I.GetDescription() && ci.CalculationItemCode == ItemCode.CC_20.GetDescription())
                            .Select(ci => ci.CalculationItemID).FirstAsync().ConfigureAwait(false);

                        //add al the tax losses and taxable income calculations for this income category
                        await ChargeLogic.GetAllChargeTaxLosses(db, lockInfo.UserID, lockInfo.CompanyID, assessableLossId, ic.CompanyIncomeCategoryID, provFirstHeader.MainProvCalculationID
                            ).ConfigureAwait(false);

                        if (historyItem != null)
                        {
                            // The group passed is the current year's group, else the year's
                            // top-level group with no parent, else 0 when neither exists.
                            await CalcProcessor.GetAssessableLossProc(
                                db, lockInfo.UserID, lockInfo.CompanyID, historyItem.ProvCICHistoryID,
                                thisGroup?.GroupID ?? (await db.Group.FirstOrDefaultAsync(g => g.TaxYear.TaxYearID == provTaxYear.TaxYearID &&
                                    g.ParentGroupID == null).ConfigureAwait(false))?.GroupID ?? 0, provHeaderID).ConfigureAwait(false);

                            // The totalling calculation is taken from the first CIC calculation
                            // history, so First throws if the history's CIC has none.
                            var totallingCalculationID = historyItem.ProvCIC.CICCalculationHistories
                                .First().ProvCalculationID;

                            await CalcProcessor.MinimumTaxableIncomeCalcProc(
                                db, lockInfo.UserID, lockInfo.CompanyID, totallingCalculationID).ConfigureAwait(false);
                        }
                    }
                }
            }

            // Saves what the loss and minimum taxable income steps left tracked before the
            // workbook cells are read and initialised.
            await db.SaveChangesAsync().ConfigureAwait(false);
            var wbStaticDataRows = await StaticDataCache.GetStaticDataByTypeAsync(db, StaticDataCache.GetStaticDataTypeId(db, StaticType.WorkbookRows.GetDescription()), lockInfo.UserID).ConfigureAwait(false);
            var wbm = WorkbookLogic.GetWorkbookModel(db, CalculationType.ProvEstimation, provHeaderID);
            var cells = await wbm.GetAllCellsAsync(lockInfo);

            var decimalPlaces = await GlobalLogic.GetDecimalPlaces(db).ConfigureAwait(false);

            await CellInitialiser.InitCellsAsync(db, CalculationType.ProvEstimation, provHeaderID, cells, lockInfo, decimalPlaces).ConfigureAwait(false);

            var displayBool = RightsLogic.FormatRights(roles);

            var ctc = XeXml.GetCTCXML(displayType, displayBool, provHeaderID, lockInfo, cells, wbStaticDataRows);

            var previousProvHeaderId = await ProvLogic.GetPreviousProvHeaderID(db, provHeaderID).ConfigureAwait(false);
            // When an earlier header exists, only its workbook cache is cleared; the cache for
            // this header is cleared only when there is no earlier one.
            if (previousProvHeaderId > 0)
            {
                WorkbookCache.CleanCache(CalculationType.ProvEstimation, previousProvHeaderId, lockInfo.UserID);
            }
            else
            {
                WorkbookCache.CleanCache(CalculationType.ProvEstimation, provHeaderID, lockInfo.UserID);
            }

            // The result is JSON in client format, which CreateCTCXML turns back into a
            // GridResult.
            return (string)ctc.ToJsonString().ToClientFormat();
        }
#endif
        #endregion //CTC XML
    }
}
