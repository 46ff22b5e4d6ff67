/*
 * Gathers everything needed to show one CTC calculation as a grid, then hands it all to
 * HydrateCTCCalcDetailsGridResult in a single call. The lock supplies the user, company, tax
 * period and journal. The calculation header must match the lock's calculation type. The CTL,
 * coversheet, DDT, DISBS and GLR records for the calculation are then loaded, along with item
 * lists, comments, prior tax periods and company results. Per-company variant flags are read here
 * and passed on as named options. Only DataException is wrapped in a LogicException; any other
 * failure reaches the caller as it was thrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using DevExpress.Spreadsheet;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.Extensions;
using RenveFen.Data.Grid;
using RenveFen.Data.Objects;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Services;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;

namespace RenveFen.Logic
{
    public static partial class CTCLogic
    {
        private static LoggerAdapter Logger = LogManagerAdapter.GetLogger(typeof(CTCLogic));

        /// <summary>
        /// Works on calcHeaderID but takes the user, company, tax period and journal from lockInfo,
        /// so both must describe the same calculation. returnCapexBreakdown is passed to the
        /// hydrator twice, once in the flag group and once among the options.
        /// </summary>
        public static async Task<GridResult> GetCTCCalculationDetailsAsGridResult(LockInfo lockInfo, IRenveFenDbContext db, int calcHeaderID, IServerVersionInfoService serverVersionInfoService, string[] roles, bool showFC = false, bool returnCapexBreakdown = false)
        {
            try
            {
                // The lock's entity type text is parsed as a CalculationType name, ignoring case.
                // Enum.Parse throws ArgumentException for text that names no member, and the catch
                // below does not wrap that.
                var calcType = (CalculationType)Enum.Parse(typeof(CalculationType), lockInfo.Lock.EntityTypeShortDescription, true);

                var calcHeader = await db.CalcHeader.GetAsync(f => f.CalcID == calcHeaderID).ConfigureAwait(false);

                // A header whose type differs from the lock's type stops the load with a plain
                // Exception, so the grid is never built for the wrong kind of calculation.
                if (calcHeader.CalculationType != calcType)
                    throw new Exception("Calculation type does not match: " + calcHeader.CalculationType + " / " + calcType);

                // A header that already holds a merged report counts as saved; this skips loading
                // the Excel metadata further down.
                var hasSavedReport = calcHeader.MergedReport != null;

                var groups = await db.Group.ListAsync().ConfigureAwait(false);

                // Comments start disabled for administrators and viewers. The two checks below can
                // re-enable them: a lock opened for editing, or extra access granted through the
                // passed roles.
                var disableComments = HROperations.HasRoleAdministrator(lockInfo.Lock.User.Role) || HROperations.HasRoleViewer(lockInfo.Lock.User.Role);

                if (disableComments && lockInfo.Lock.AccessType == Access.Edit)
                    disableComments = false;

                if (AccessLogic.UserConfigRoleHelper.HasAdditionalAccess(roles))
                    disableComments = false;

                // The lock object is updated here as a side effect, so it carries the header's TC
                // and LossM settings from now on.
                lockInfo.Lock.UseTC = calcHeader.UseTC;
                lockInfo.Lock.UseLossM = calcHeader.UseLossM;

                // History applies when the company has its own history or belongs to a tax group.
                // Only then is the journal's source examined.
                var hasHistory = lockInfo.Lock.Company.HasHistory || lockInfo.Lock.Company.IsPartOfTaxGroup;

                // Check if the calculation is providing financial data for a designated entity
                var designatesCompany = db.CBC.List().Any(f => f.DesignatingCalc == calcHeaderID);

                var calc = lockInfo.CurrentCalculation;
                var taxPeriod = lockInfo.Lock.TaxPeriod;
                var taxYear = lockInfo.Lock.TaxYear;
                var company = lockInfo.Lock.Company;
                var jnl = lockInfo.Lock.Journal;
                var sourceID = 0;

                CTLHeader sourceLetter = null;
                var sourceXmlList = new XmlList();

                // Only a CTL journal source loads a letter and its XML list. For any other source
                // type, sourceID is set but the letter stays null and the list stays empty.
                if (hasHistory)
                {
                    sourceID = jnl.SourceID;
                    switch (jnl.SourceType)
                    {
                        case SourceType.CTL:
                            sourceLetter = await db.CTL.GetAsync(f => f.CTLID == sourceID).ConfigureAwait(false);
                            // A CTL source that is named by the journal but missing from the
                            // database is a hard error.
                            if (sourceLetter == null)
                                throw new Exception("No source for CTL.");
                            sourceXmlList = sourceLetter.DataXmlList;
                            break;
                    }
                }

                // SingleOrDefault allows at most one CTL per calculation and throws when there are
                // several. None at all is rejected just below.
                var ctl = await db.CTL.Where(f => f.CalcID == calcHeaderID)
                    .SingleOrDefaultAsync();

                if (ctl == null)
                    throw new Exception("No CTL found.");
                // The coversheet header is matched on the CTL's ID together with the CTL detail
                // type, so coversheets belonging to other record types are not picked up.
                var coverHeader = await db.CTLOBHeader.GetAsync(f =>
                    f.RefID == ctl.CTLID && f.CalculationTypeDetail == CalculationTypeDetail.CTL).ConfigureAwait(false);

                var ddt = await db.DDT.Where(f => f.CalcID == calcHeaderID)
                    .SingleOrDefaultAsync();
                NullCheckExtension.NullCheck(ddt, $"No DDT found.");

                // As with the coversheet, the disbursement header is keyed by the DDT's ID plus
                // the DDT detail type.
                var disbHeader = await db.DISBSHeader.GetAsync(f =>
                    f.RefID == ddt.DDTID && f.CalculationTypeDetail == CalculationTypeDetail.DDT).ConfigureAwait(false);


                var disbs = await db.DISBS.GetAsync(f => f.CalcID == calcHeaderID).ConfigureAwait(false);

                NullCheckExtension.NullCheck(disbs, $"No Designated benefit statement found.");

                var gauthRecord = await db.GLR.GetAsync(f => f.CalcID == calcHeaderID).ConfigureAwait(false);

                // Fetch and order states
                var states = (await db.CalculationState.ListAsync().ConfigureAwait(false)).ToList();

                // States are sorted by their sort order before use. An empty state table throws
                // straight afterwards, so the hydrator never receives an empty list.
                states.Sort(CalculationState.CompareBySortOrder);

                if (states.Count == 0)
                    throw new Exception();

                var companyIncomeCategoryCollection = await company.FetchCompanyIncomeCategoriesByTaxPeriodAsync(
                    calc.TaxPeriodID).ConfigureAwait(false);


                // Both lists go to the hydrator empty; nothing in this method adds to them.
                var allXmlLists = new List<XmlList>();
                var allCoversheets = new List<CTLOBHeader>();

                // These are the CBC rows for which this calculation is the designating one, the
                // same set that designatesCompany tests for, but loaded as a list.
                var availableCBCs1 = await db.CBC.Where(f => f.DesignatingCalc == calcHeaderID)
                    .ToListAsync()
                    .ConfigureAwait(false);

                var companyForDesignatedEntities = new List<CompanyForDesignatedEntity>();

                // Each CBC can yield up to two entries. A company entry needs a nonzero CompanyID
                // and an existing calculation for that company in this tax period. A group entry
                // needs only a nonzero GroupID. For example, a CBC with both IDs set whose company
                // has no calculation gives one group entry with a null CalcReturnedFrom.
                foreach (var companies in availableCBCs1)
                {
                    CalcHeader targetCalc = null;  // Initialize to null

                    if (companies.CompanyID != 0)
                    {
                        // Attempt to fetch the target calculation only if the company is applicable
                        targetCalc = await CalcHeaderLogic.FetchCalcByCompanyAndTaxPeriodAsync(
                            companies.Company, taxPeriod, false).ConfigureAwait(false);

                        if (targetCalc != null)
                        {
                            companyForDesignatedEntities.Add(new CompanyForDesignatedEntity
                            {
                                Company = companies.Company,
                                Group = null,
                                CBC = companies,
                                CalcReturnedFrom = targetCalc
                            });
                        }
                    }

                    if (companies.GroupID != 0)
                    {
                        companyForDesignatedEntities.Add(new CompanyForDesignatedEntity
                        {
                            Company = null,
                            Group = groups.Find(f => companies.GroupID == f.GroupID),
                            CBC = companies,
                            CalcReturnedFrom = targetCalc  // This remains null if no company entry was added
                        });
                    }
                }


                // These three flags reach the hydrator only combined, as hasAlwaysAllocation,
                // which is true if any one of them is set.
                var alwaysAllocateToFirst = VariantFetchService.IsVariantForAssigment(company, 42);
                var alwaysAllocateSecond = VariantFetchService.IsVariantForAssigment(company, 43);
                var alwaysAllocateTertiary = VariantFetchService.IsVariantForAssigment(company, 64);

                var preFilterAllocatable = VariantFetchService.IsVariantForAssigment(company, 170);

                var showProportionCalc = VariantFetchService.IsVariantForAssigment(company, 66);

                var allocateExternalPenalty = VariantFetchService.IsVariantForAssigment(company, 67);

                var applyUnpaidAT = VariantFetchService.IsVariantForAssigment(company, 75);

                var allocateUPRLTRNotAsPT = VariantFetchService.IsVariantForAssigment(company, 163);

                // Expects the user to enter the figures for the other entities
                var manuallyEnterAmounts = VariantFetchService.IsVariantForAssigment(company, 83);

                var showTransferPricing = VariantFetchService.IsVariantForAssigment(company, 106);

                // Show additional special columns for half global entity assignment
                var showHalfGlobalValues = VariantFetchService.IsVariantForAssigment(company, 124);

                var onlyUpstream = VariantFetchService.IsVariantForAssigment(company, 164);

                var excludeUnderlying = VariantFetchService.IsVariantForAssigment(company, 167);

                var calcItems = await db.CalculationItem.GetForCalcAsCategoryCompanyList(calcHeaderID)
                    .ConfigureAwait(false);

                List<CTCItem> ctcItems;

                var meta = MetaFetchService.Get(db);



                // For a migrated CTL, the CTC items are read from the migrated CTL's calculation
                // instead of this one. A migration ID that points to no CTL is an error.
                if (ctl.MigratedCalcID > 0)
                {
                    var mgrCtl = await db.CTL.GetOrNullAsync(f => f.CTLID == ctl.MigratedCalcID).ConfigureAwait(false);

                    if (mgrCtl == null)
                        throw new Exception("Migrated CTL Cannot be found");

                    ctcItems = await db.CTCItem.Where(f => f.CalcID == mgrCtl.CalcID).ToListAsync().ConfigureAwait(false);
                }
                else
                    ctcItems = await db.CTCItem.Where(f => f.CalcID == calcHeaderID)
                        .ToListAsync()
                        .ConfigureAwait(false);


                // The container pairs the fetched meta with this calculation's ID.
                var metaMessageContainer = new MetaMessageContainer(meta, calcHeaderID);

                var excelMetas = new List<ExcelMeta>();

                // When a merged report is saved, excelMetas stays an empty list rather than null.
                if (!hasSavedReport)
                    excelMetas = await db.ExcelMeta.Where(f => f.CalcHeaderID == calcHeaderID)
                        .ToListAsync()
                        .ConfigureAwait(false);

                // Comments, review comments and document items are all filtered by this
                // calculation's ID only.
                var calcComments = await db.CalcComment.Where(f => f.CalcID == calcHeaderID).ToListAsync().ConfigureAwait(false);

                var calcReviewComments = await db.CalcReviewComment.Where(f => f.CalcID == calcHeaderID).ToListAsync().ConfigureAwait(false);

                var calcDocumentItems = await db.CalcDocumentItem.Where(f => f.CalcID == calcHeaderID).ToListAsync().ConfigureAwait(false);

                // The current period is included in this list.
                var taxPeriods = await taxPeriod.GetTaxPeriodsUptoAndIncluding(company).ConfigureAwait(false);

                // This is the earliest period up to and including the current one whose type is
                // not NDA. It is null when every period is NDA, and the next few lines then find
                // no matching items.
                var firstPeriodWithData = taxPeriods.FirstOrDefault(f => f.TaxPeriodTypeID != TaxPeriodTypes.NDA);

                // ctcHasData is true only when some CTC item has a nonzero value and a CalcID
                // equal to the first data period's TaxPeriodID.
                var ctcHasData = firstPeriodWithData != null && ctcItems.Any(f => f.ItemValue != 0 && f.CalcID == firstPeriodWithData.TaxPeriodID);

                // Only the count of these copied items is passed on, not the items themselves.
                var calcItemForNdaCalc = calcItems.Where(f =>
                    f.CopiedFromCalc > 0 && firstPeriodWithData != null && f.CopiedFromTaxPeriod == firstPeriodWithData.TaxPeriodID).ToList();

                // Items qualify if they were copied from another calculation, or if their line
                // number has a nonzero CTC value in the first data period. The result is true when
                // any qualifying item is in the acceptable-differences category.
                var hasRecordedInPriorYearsAfterItemsValue = calcItems
                   .Where(p => p.CopiedFromCalc > 0 || (firstPeriodWithData != null && ctcItems.Any(p2 => p2.LineNumber == p.LineNumber && p2.CalcID == firstPeriodWithData.TaxPeriodID && p2.ItemValue != 0)))
                    .Any(f => f.CategoryID == CategoryList.CTCDifferencesAcceptableToHMRCShortDescription);

                var calcHeaderLockState = lockInfo.Lock.State;

                const bool ignoreState = false;

                // Null when no item on the schedule line sits in the disallowable-expenses
                // category; otherwise its value is converted to int.
                var schedule1VersionLineNo = (int?)calcItems
                    .FirstOrDefault(f => f.LineNumber == Lines.CTCLines.CTC03SchedulebLineno && f.CategoryID == CategoryList.CTCDisallowableExpensesShortDescription)?.ItemValue;

                // Like the earlier flags, each variant is looked up by number for this company and
                // passed through unchanged.
                var includeAPChanges = VariantFetchService.IsVariantForAssigment(company, 101);

                var includeBGCompanies = VariantFetchService.IsVariantForAssigment(company, 50);

                // Fetch all company data for this CTL (data about the opposite company)
                var companyResults = await db.CTCCompanyResult.Where(f =>
                    (f.CTLID == ctl.CTLID ||
                     (f.CoversheetHeaderID == coverHeader.CoversheetHeaderID &&
                      (f.DDTID == ddt.DDTID || f.DDTID == null)) ||
                     (f.DISBSID == disbs.DISBSID &&
                      (f.CoversheetHeaderID == coverHeader.CoversheetHeaderID || f.CoversheetHeaderID == null) &&
                      (f.DDTID == ddt.DDTID || f.DDTID == null)) ||
                     (f.GLRID == gauthRecord.GLRID &&
                      (f.DISBSID == disbs.DISBSID || f.DISBSID == null) &&
                      (f.CoversheetHeaderID == coverHeader.CoversheetHeaderID || f.CoversheetHeaderID == null) &&
                      (f.DDTID == ddt.DDTID || f.DDTID == null)))).ToListAsync().ConfigureAwait(false);


                // companyResults holds rows linked directly to the CTL, or to the coversheet,
                // DISBS or GLR. For the last three links, any DDT, DISBS or coversheet ID the row
                // holds must be null or match this calculation's records. The hydrator receives
                // the paging values as 0 for both offset and size.
                var results = await HydrateCTCCalcDetailsGridResult(
                db,
                lockInfo,
                showFC,
                returnCapexBreakdown,
                hasHistory,
                disableComments,
                hasSavedReport,

                // calc context
                calcHeader,
                calc,
                taxPeriod,
                taxYear,
                company,
                jnl,
                sourceID,
                sourceLetter,
                sourceXmlList,

                ctl,
                coverHeader,
                ddt,
                disbHeader,
                disbs,
                gauthRecord,

                // reference data
                availableCBCs1,
                excelMetas,
                states,
                groups,
                allXmlLists,
                allCoversheets,

                // calc state
                calcItems,
                ctcItems,
                calcComments,
                calcReviewComments,
                calcDocumentItems,

                // prior data
                taxPeriods,
                firstPeriodWithData,
                calcItemForNdaCalc.Count,
                ctcHasData,
                hasRecordedInPriorYearsAfterItemsValue,
                
                calcHeaderLockState,
                companyIncomeCategoryCollection,

                schedule1VersionLineNo,

                // options
                returnCapexBreakdown,
                includeAPChanges,
                includeBGCompanies,

                designatesCompany,
                ignoreState,

                roles,

                companyResults,
                metaMessageContainer,
                preFilterAllocatable: preFilterAllocatable,
                hasAlwaysAllocation: alwaysAllocateToFirst ||
                alwaysAllocateSecond ||
                alwaysAllocateTertiary,

                showProportionCalc: showProportionCalc,
                allocateExternalPenalty: allocateExternalPenalty,
                applyUnpaidAT: applyUnpaidAT,
                allocateUPRLTRNotAsPT: allocateUPRLTRNotAsPT,
                manuallyEnterAmounts: manuallyEnterAmounts,
                showTransferPricing: showTransferPricing,
                showHalfGlobalValues: showHalfGlobalValues,
                onlyUpstream: onlyUpstream,
                excludeUnderlying: excludeUnderlying,

                pagingOffset: 0,
                pageSize: 0)
                .ConfigureAwait(false);

                // The hydrator's result is returned unchanged.
                return results;
            }
            catch (DataException e)
            {
                // Only DataException is translated here, with the original kept as the inner
                // exception.
                throw new LogicException("Failed to get ctc details", e);
            }
        }
    }
}
