/*
 * Builds the grid result for a tax period's journal view. It first resolves the company and tax
 * period, checking firm ownership when the lock has a domain, and loads the calculation headers
 * and currencies. It then gets an AISLI3 rendered workbook, either by running a new calculation or
 * from the report cache, and collects validation results. Next it sets the editable state from the
 * workbook's reporting colour schemes, or rebuilds the workbook, recolours it and marks any
 * balance-sheet and income-statement variances above tolerance on the journal items. Finally it
 * caches the workbook under the period's lock and returns the validation results with an optional
 * pledge message.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Web.UI;
using MoreLinq;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.Grid;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Services;
using RenveFen.Logic.Properties;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using Workbook = RenveFen.Data.Workbook;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;
using TaxYear = RenveFen.Framework.Model.Entities.TaxYear;
using Company = RenveFen.Framework.Model.Entities.Company;
using Currency = RenveFen.Framework.Model.Entities.Currency;
using Lock = RenveFen.Framework.Model.Entities.Lock;
using ERItem = RenveFen.Framework.Model.Entities.ERItem;
using Group = RenveFen.Framework.Model.Entities.Group;
using User = RenveFen.Framework.Model.Entities.User;



namespace RenveFen.Logic
{
    public static partial class JournalLogic
    {
        /// <summary>
        /// Shared by all calls; the method logs its end time through it and pops the logical
        /// context before returning.
        /// </summary>
        private static readonly LoggerAdapter Logger = LogManagerAdapter.GetLogger(typeof (JournalLogic));

        /// <summary>
        /// Every call on db is awaited before the next one starts, so the calls never overlap on
        /// the context. lockInfo supplies the firm domain, user name, user and DataCenter flag used
        /// throughout.
        /// </summary>
        public static async Task<GridResult> GetJournalGridResultAsync(IRenveFenDbContext db, int taxPeriodID, bool showFC, IServerVersionInfoService serverVersionInfoService, LockInfo lockInfo, params string[] roles)
        {
            // The latest calc header before any calculation runs. The control, opening-balance and
            // exchange-rate lookups below use this header even if the header is replaced after
            // ExecuteCalcAsync.
            CalcHeader calcHdr = await CTLHeaderLogic.GetMaxCalcHdrAsync(db, taxPeriodID);

            // For DataCenter, also check firm ownership
            Company company;
            TaxPeriod taxPeriod;

            // A non-empty domain selects the DataCenter path. A null or empty domain falls back to
            // the plain ID lookups.
            if (!string.IsNullOrEmpty(lockInfo.Domain))
            {
                // For DataCenter, join with CompanyFirms to ensure firm ownership
                var query = from tp in db.Set<TaxPeriod>()
                           join ty in db.Set<TaxYear>() on tp.TaxYearID equals ty.TaxYearID
                           join c in db.Set<Company>() on ty.CompanyID equals c.Id
                           join cf in db.Set<CompanyFirm>() on c.Id equals cf.CompanyID
                           where tp.ID == taxPeriodID && cf.Firm == lockInfo.Domain
                           select new { TaxPeriod = tp, Company = c };

                var result = await query.FirstOrDefaultAsync();
                // No row means either the period does not exist or its company has no CompanyFirm
                // row for this domain. Both cases throw the same ArgumentException.
                if (result == null)
                {
                    throw new ArgumentException($"Tax period with ID {taxPeriodID} and firm {lockInfo.Domain} not found.");
                }

                company = result.Company;
                taxPeriod = result.TaxPeriod;
            }
            else
            {
                // Normal case - use existing ID-based lookup
                company = await CompanyLogic.GetCompanyByTaxPeriodIdAsync(db, taxPeriodID);
                taxPeriod = await TaxPeriodLogic.GetTaxPeriodAsync(db, taxPeriodID);
            }

            // The tax year is found through the company's TaxYearID. Together with taxPeriod, it
            // decides whether the period belongs to a prior tax year.
            TaxYear taxYear = await TaxYearLogic.GetTaxYearAsync(db, company.TaxYearID);
            CTLHeader ctlHeader = await CTLHeaderLogic.GetCTLHeaderAsync(db, calcHdr);
            CTLOBHeader ctlOBHeader = await CTLOBHeaderLogic.GetCTLOBHeaderAsync(db, calcHdr);
            TaxJournalHeader tjHeader = await TaxJournalHeaderLogic.GetTJHeaderAsync(db, taxPeriodID);
            DDTHeader ddtHeader = await DDTHeaderLogic.GetDDTHeaderAsync(db, taxPeriodID);
            DISBSHeader disbsHeader = await DISBSHeaderLogic.GetDISBSHeaderAsync(db, taxPeriodID);
            GLRHeader glrHeader = await GLRHeaderLogic.GetGLRHeaderAsync(db, taxPeriodID);
            const CalculationState state = CalculationState.Active;
            // ReSharper disable once InconsistentlySynchronizedField
            List<Group> groups = await GroupLogic.GetGroupsByCompanyAsync(db, company, showFC, state);
            bool useGatewayBestPractices = company.UseGatewayBestPractices;
            // These three flags feed only the invocation log. Any() throws on a null collection,
            // so each header must come back with a non-null ID list.
            bool hasCTLOBs = ctlOBHeader.CTLOBItemIDs.Any();
            bool hasGLRCOAItems = glrHeader.GLRCOAItemIDs.Any();
            bool hasTaxCOAItems = tjHeader.TaxCOAItemIDs.Any();
            var journals = new Dictionary<JournalGrouping, List<TaxJournalItem>>();
            var companyJournals = await CompanyJournalLogic.GetCompanyJournalsAsync(db, company);
            Currency taxCurrency = await CurrencyLogic.GetCurrencyByTypeAsync(db, CurrencyType.Taxing);
            Currency reportingCurrency = await CurrencyLogic.GetCurrencyByTypeAsync(db, CurrencyType.Reporting);
            ERItem usdErItem = await ERItemLogic.GetUsdErItemAsync(db, calcHdr);
            string currentTaxCurrencyCode, currentReportingCurrencyCode;
            bool isFinal = calcHdr.IsFinal;

            // A final calculation reports the currency codes stored on its header. An open
            // calculation takes the codes of the current Taxing and Reporting currencies.
            if (isFinal)
            {
                currentTaxCurrencyCode = calcHdr.TaxCurrencyCOACode;
                currentReportingCurrencyCode = calcHdr.ReportingCurrencyCOACode;
            }
            else
            {
                currentTaxCurrencyCode = taxCurrency.Code;
                currentReportingCurrencyCode = reportingCurrency.Code;
            }

            // If either code is missing, the method stops before any calculation or cache work is
            // done.
            if (string.IsNullOrEmpty(currentTaxCurrencyCode) || string.IsNullOrEmpty(currentReportingCurrencyCode))
            {
                throw new Exception("Either the CurrentTaxCurrencyCode or the CurrentReportingCurrencyCode is null or empty.");
            }

            bool isCTLHeaderGenerated = false, isCTLOBHeaderGenerated = false;   // flags to tell logic whether the CTLHeader or CTLOBHeader were generated or not            
            RenderedWorkbookContainer rwc;
            bool isTaxCOAGenerated = false;                                      // flag to tell logic whether the CompanyTaxCOA was generated or not
            bool isTaxYearEnd = taxPeriod.TaxPeriodType == TaxPeriodType.TaxYearEnd;
            // Feeds CompanyCalcIncome in the calc options built further down.
            bool isPriorTaxYear = TaxPeriodLogic.IsPriorTaxYear(taxPeriod, taxYear);
            string serverProductVersion = serverVersionInfoService.GetServerProductVersion();
            if (string.IsNullOrEmpty(serverProductVersion))
            {
                throw new Exception("ServerProductVersion not found.");
            }

            // Check for and use merged report data if available            
            var mergedReport = await MergedReportLogic.GetMergedReportAsync(db, taxPeriod.TaxPeriodID, MergedReportType.Calculation, MergedReportFormat.AISLI3);
            bool isReportMerged = mergedReport != null;
            // For a final calculation, the header's IsReportMerged flag must match whether a
            // merged AISLI3 report exists. If they differ, the method throws.
            if (isFinal && calcHdr.IsReportMerged != isReportMerged)
            {
                throw new InvalidOperationException($"Calculation '{calcHdr.Id}' is final and IsReportMerged ({calcHdr.IsReportMerged}) does not match the state of the report ({isReportMerged}).");
            }

            // Only an open calculation with no merged report is recalculated. A final calculation
            // or a merged report reads the cached workbook instead.
            if (isFinal == false && isReportMerged == false)
            {
                // Get the AISLI 3 data after a calculation.
                (CalcHeader calcHdr1, bool bIsCTLHeaderGenerated, bool bIsCTLOBHeaderGenerated, bool bIsTaxCOAGenerated, RenderedWorkbookContainer rwc1) =
                    await CalculationLogic.ExecuteCalcAsync(db, taxPeriod.TaxPeriodID);
                // From here on, calcHdr is the header returned by the calculation. Validation,
                // recolouring, calculation state, tolerances and lock lookup all use it.
                calcHdr = calcHdr1;
                isCTLHeaderGenerated = bIsCTLHeaderGenerated;
                isCTLOBHeaderGenerated = bIsCTLOBHeaderGenerated;
                rwc = rwc1;
                isTaxCOAGenerated = bIsTaxCOAGenerated;
            }
            else
            {
                // With no merged report, version 0 is requested. This happens, for example, for a
                // final calculation whose header says it is not merged.
                int versionNumber = 0;
                if (mergedReport != null)
                {
                    versionNumber = mergedReport.ReportVersionNumber;
                }
                rwc = await RenderReportCacheLogic.GetWorkbookCacheAsync(db, taxPeriod.TaxPeriodID, MergedReportType.Calculation, MergedReportFormat.AISLI3, null, versionNumber);
            }

            // now log the rest of the invocation parameters
            LogInvocationInfo(isFinal, calcHdr, hasCTLOBs, hasGLRCOAItems, hasTaxCOAItems, isPriorTaxYear, isCTLHeaderGenerated, isCTLOBHeaderGenerated, company,
                  useGatewayBestPractices, serverProductVersion, taxPeriod, isTaxCOAGenerated, reportingCurrency, reportingCurrency, isTaxYearEnd, isReportMerged, mergedReport,
                  ctlHeader, ctlOBHeader, tjHeader, ddtHeader, disbsHeader, glrHeader, calcHdr.BalanceSheetVarianceLevel, calcHdr.IncomeStatementVarianceLevel);

            // The stored validation results. These are kept unless the journal indicator below
            // calls for a fresh validation run.
            var errorsWarningsRules = await ValidationLogic.GetErrorAndWarningResultsAsync(db, taxPeriod.TaxPeriodID);
            // Even if there are MessagesAndChecks items, those may be for COM checks, which don't matter here.  So first get potentialErrorsAndWarnings.
            int potentialErrorsAndWarnings = await CompanyJournalLogic.GetHighestJournalIndicatorAsync(db, taxPeriod);
            TaxJournalItem balanceSheetVarianceSummaryItem = null, incomeStatementVarianceSummaryItem = null;
            bool isZeroBalanceAdjustmentApplied = false;

            // Only an indicator above 3 re-runs server validation, and its results replace the
            // stored list. At 3 or below the stored results stand.
            if (potentialErrorsAndWarnings > 3)
            {
                // We need to find out if there really are validation errors/warnings, not just rule-execution errors,
                // so run the ValidationData to get MessageAndChecks.
                // util = true for ExecuteValidation, just like we have for GridResult.
                errorsWarningsRules = await ValidationLogic.ExecuteValidation(db, calcHdr.TaxPeriodId, true, false, false, ValidationType.Server, false);
            }

            // Lock validation results are added after either branch, so they are always part of
            // the returned list.
            errorsWarningsRules.AddRange(await ValidationLogic.GetLockValidationResultsAsync(lockInfo));
            string warningsAndErrorsMessage = @"<p>There were warnings and/or errors encountered during this calculation<p>";
            warningsAndErrorsMessage += @"<p> Please review the Validation results and then click on 'RenveFen 9' purple bar to return to RenveFen</p>";
            CalculationEditableState    calculationEditableState = null;
            bool                        useAlternateColors = false;

            // If the rendered workbook already carries reporting colour schemes, the editable
            // state is taken from the first worksheet, code or comments node that has a sheet.
            // If no such node exists, the workbook is rebuilt as in the case without colour schemes.
            if (rwc.Nodes != null && rwc.Nodes.Any(r => r != null && (r.WorksheetType == WorksheetType.Worksheet || r.WorksheetType == WorksheetType.Code || r.WorksheetType == WorksheetType.Comments)
                                && r.ColorSchemaReporting != null && r.ColorSchemaReporting.Sheet != null))
            {
                // This uses the same predicate as the Any() test above, so First() below always
                // finds a node.
                var colorSchemes = rwc.Nodes.Where(r => r != null && (r.WorksheetType == WorksheetType.Worksheet || r.WorksheetType == WorksheetType.Code || r.WorksheetType == WorksheetType.Comments)
                                && r.ColorSchemaReporting != null && r.ColorSchemaReporting.Sheet != null);

                calculationEditableState = await EditableStates.GetViaColorCodesAsync(lockInfo.UserName, taxPeriod, colorSchemes.First().ColorSchemaReporting.Sheet, lockInfo.IsDataCenter);
                // Here the alternate-colour choice comes from the cached container. In the rebuild
                // branch it comes from the calc header.
                useAlternateColors = rwc.UseAlternateColorSchemeReporting;
            }
            else
            {
                // If we got to this point, the CompanyTaxDataByCOA worksheet either exists or was created this pass.                
                calculationEditableState = CalcColorsLogic.GetCalculationEditableState(lockInfo.UserName, taxPeriod.TaxPeriodID);
                useAlternateColors = calcHdr.UseAlternateColorScheme;

                // This needs OriginalFile from the editable state just created, so it must follow
                // GetCalculationEditableState.
                calculationEditableState.TaxCOARowIndexes = await EditableStates.GetTaxCOARowStyleResultsAsync(db, taxPeriod.TaxPeriodID, lockInfo.User.ID, calculationEditableState.OriginalFile);
                AISLIX aisli = new AISLIX();

                WorksheetNameItemList tpReportCacheNames = await TaxPeriodLogic.GetResultReportSheetNamesAsync(db, taxPeriod.TaxPeriodID);
                WorksheetNameItemList baseNames = await TaxPeriodLogic.GetBaseWorksheetGroupNamesAsync(db);
                WorkbookReader wbr = new WorkbookReader(baseNames);

                // An empty workbook with zero rows and columns and start index 0. The reader fills
                // it from the AISLIX XML.
                Data.Workbook workbook = new Workbook();
                workbook.Rows = 0;
                workbook.Columns = 0;
                int i = 0;

                // The XML is built with the editable state's first data row and row count, so the
                // rebuilt sheets line up with that state.
                workbook.WorkBookXML = aisli.GetCalcEngineReportAISLIXForWorkbookReader(db, taxPeriod, calcHdr, calculationEditableState, await DISBSHeaderLogic.GetDISBSHeaderAsync(db, taxPeriod.TaxPeriodID),
                                            await DDTHeaderLogic.GetDDTHeaderAsync(db, taxPeriod.TaxPeriodID), await GLRHeaderLogic.GetGLRHeaderAsync(db, taxPeriod.TaxPeriodID), calculationEditableState.FirstDataRowIndex, calculationEditableState.TotalDataRows).ToString();
                // The rebuilt container replaces rwc, so the recolouring and caching below work on
                // it.
                rwc = await wbr.LoadWorksheetsIntoContainerAsync(lockInfo.UserName, calcHdr.TaxPeriod, tpReportCacheNames, false, db, workbook, calcHdr.UseAlternateColorScheme, i, true);
            }

            // The temporary container is disposed straight after recolouring. Only rwc is carried
            // forward and cached.
            using (RenderedWorkbookContainer tempContainer = new RenderedWorkbookContainer())
            {
                ColorCodingLogic.RecolorNodes(rwc, tempContainer, calcHdr, useAlternateColors, calculationEditableState, lockInfo.IsDataCenter);
            }

            // Can't run these two system reports until after ExecuteCalcAsync has been called because of clearing CalcResultXXX.
            // Using rwc may not be perfect, but this is the way we need to get it to exist when the counts are the correct values.
            // calculationEditableState ensures current CalcType and calcOptions are taken into account
            CalcType calcType = calculationEditableState.CalcType;
            // The options follow the editable state: the prior-year flag turns on
            // CompanyCalcIncome, and TreatAsImportSheet is copied from the state.
            var generalCalcOptions = new GeneralCalcOptions()
            {
                CompanyCalcIncome = isPriorTaxYear,
                UpdateDirtyReports = false,
                UpdateMergeInfoPerInstance = false,
                CompanyCalcIncomeStatement = true,
                TreatAsImportSheet = calculationEditableState.TreatCompanyTaxDataAsImport
            };

            // pass the caller info into the _super_ routine!
            CurrentCalculation calculationState = await CalculationLogic.GetCalculationStateAsync(calcHdr, calcType, generalCalcOptions, CallerHelper.GetCurrentMethodCallerInfo());

            // Get balance sheet variances above the configured variance level.
            decimal balanceSheetTolerance = calcHdr.BalanceSheetVarianceLevel / 100.0M;
            decimal incomeStatementTolerance = 0.05M; // Skip varience as below highest journal indicator value tolerance for Income Statement   

            bool applyZeroBalanceAdjustment = company.ZeroBalanceSheetAdjustment;
            bool hasAdjustmentsApplied = false;
            applyZeroBalanceAdjustment = false;
            if (applyZeroBalanceAdjustment == false)
            {
                // Get the JournalItem for the balance sheet variance sum line. Sum line for the balance sheet is negative.
                balanceSheetVarianceSummaryItem = (from c in tjHeader.Items where c.ID == calculationState.BalanceSheetVarianceID & Math.Abs(c.Amount2) > balanceSheetTolerance select c).OrderByDescending(p => p.Order).FirstOrDefault();
                if (balanceSheetVarianceSummaryItem != null)
                {
                    hasAdjustmentsApplied = true;
                    balanceSheetVarianceSummaryItem.Message += $" Variance {balanceSheetVarianceSummaryItem.Amount2} is above-tolerance {balanceSheetTolerance} between Total Assets and Total Liabilities";
                }

                // Get the JournalItem for the income statement variance sum line
                incomeStatementVarianceSummaryItem = (from c in tjHeader.Items where c.ID == calculationState.IncomeStatementVarianceID & Math.Abs(c.Amount2) > incomeStatementTolerance select c).OrderByDescending(p=>p.Order).FirstOrDefault();
                if (incomeStatementVarianceSummaryItem != null)
                {
                    hasAdjustmentsApplied = true;
                    incomeStatementVarianceSummaryItem.Message += $" Variance {incomeStatementVarianceSummaryItem.Amount2} is above-tolerance {incomeStatementTolerance} between calculated Net Income and the Income Statement";
                }
            }

            bool discrepanciesInAISLIX = false;
            // Tolerance state is adjusted only when the calculation state reports that the
            // calculation executed.
            if (calculationState.CalcExecuted)
            {
                // The State needs to reflect that hasAdjustmentsApplied is true
                if (hasAdjustmentsApplied)
                {
                    // A flagged variance sets ZeroToleranceForBoth when applyZeroBalanceAdjustment
                    // is true. Otherwise it sets DiscrepanciesInAISLIX, which then resets
                    // hasAdjustmentsApplied.
                    calculationState.ZeroTolerancesApplied = applyZeroBalanceAdjustment ? ZeroToleranceType.ZeroToleranceForBoth : ZeroToleranceType.DiscrepanciesInAISLIX;
                    discrepanciesInAISLIX = calculationState.ZeroTolerancesApplied == ZeroToleranceType.DiscrepanciesInAISLIX;
                    if (discrepanciesInAISLIX)
                    {
                        hasAdjustmentsApplied = false;      // cancelling the DiscrepanciesInAISLIX trigger requires the AdjustmentsApplied to be false
                    }

                    isZeroBalanceAdjustmentApplied = calculationState.ZeroTolerancesApplied == ZeroToleranceType.ZeroToleranceForBoth;
                }
                else if (calculationState.ZeroTolerancesApplied == (ZeroToleranceType.BalanceSheetToleranceApplied | ZeroToleranceType.IncomeStatementToleranceApplied) ||
                        calculationState.ZeroTolerancesApplied == (ZeroToleranceType.BalanceSheetToleranceApplied) ||
                        calculationState.ZeroTolerancesApplied == (ZeroToleranceType.IncomeStatementToleranceApplied))
                {
                    discrepanciesInAISLIX = true;
                    hasAdjustmentsApplied = true;
                }
                else
                {
                    hasAdjustmentsApplied = applyZeroBalanceAdjustment;
                }
            }

            // The workbook is cached for this period and report type under the current lock and
            // user. The cache logic is disposed once caching finishes.
            using (RenderedWorkbookCacheLogic wcl = new RenderedWorkbookCacheLogic())
            {
                LockLogic lockLogic = new LockLogic();
                // The lock and the user are both looked up in DataCenter or normal mode according
                // to lockInfo.
                Lock @lock = await lockLogic.GetLockDataAsync(db, calcHdr.TaxPeriod, lockInfo.IsDataCenter);
                User user = await UserLogic.FindUserAsync(db, lockInfo.UserName, lockInfo.IsDataCenter);

                await wcl.CacheItAsync(db, taxPeriod, rwc, MergedReportType.Calculation, MergedReportFormat.AISLI3, user, @lock);
            }

            Logger.Info($"End JournalLogic.GetJournalAsync - {DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss.fff tt")}");
            Logger.PopLogicalContext();

            string pledge = null;
            // A mismatched or missing beginning tax COA starts the pledge text.
            if (ctlHeader.PledgeReason.HasFlag(PledgeReasonType.BeginningTaxCOAMismatch) || ctlHeader.PledgeReason.HasFlag(PledgeReasonType.BeginningTaxCOAMissing))
            {
                pledge = Resources.BeginningCOADifferentMessage;
            }
            // Appending to a null string gives an empty start. So with only current-COA flags the
            // pledge begins with two newlines, with both kinds the two messages are separated by a
            // blank line, and with neither flag set the pledge stays null.
            if (ctlHeader.PledgeReason.HasFlag(PledgeReasonType.CurrentTaxCOAMismatch) || ctlHeader.PledgeReason.HasFlag(PledgeReasonType.CurrentTaxCOAMissing))
            {
                pledge += "\n\n" + Resources.CurrentCOADifferentMessage;
            }

            // The second argument is passed as null, so only the validation results and the pledge
            // reach the grid result.
            return new GridResult(errorsWarningsRules, null, pledge);
        }
    }
}
