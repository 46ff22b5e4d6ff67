/*
 * Builds the CTL grid and its data package for one tax period. The OB header's IsAccepted flag
 * chooses the rows' source: template groups with CTL/OB items during capture, otherwise the
 * period's CTL groups and items plus the previous period's values. Lock and role state decide
 * editability. Fixed columns come first, then one column per history year. Rows hold a title, year
 * headers, each group with its items, and a grand total; shown values feed per-year totals as
 * cells are made. Group headings go in after their items at reserved indexes, so rows are sorted
 * before the ordered XmlList package and grid are returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.Grid;
using RenveFen.Data.Helpers;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using RenveFen.Logic.Services;
using RenveFen.Utilities;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using CalculationTemplate = RenveFen.Framework.Model.Entities.CalculationTemplate;
using CalculationType = RenveFen.Framework.Model.Entities.CalculationType;
using CellRange = DevExpress.Spreadsheet.CellRange;
using Company = RenveFen.Framework.Model.Entities.Company;
using CompanyCurrency = RenveFen.Framework.Model.Entities.CompanyCurrency;
using CompanyJournal = RenveFen.Framework.Model.Entities.CompanyJournal;
using Currency = RenveFen.Framework.Model.Entities.Currency;
using Group = RenveFen.Framework.Model.Entities.Group;
using Lock = RenveFen.Framework.Model.Entities.Lock;
using MergedReport = RenveFen.Framework.Model.Entities.MergedReport;
using StyleName = RenveFen.Data.Grid.StyleName;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;
using TaxYear = RenveFen.Framework.Model.Entities.TaxYear;
using User = RenveFen.Framework.Model.Entities.User;
using Worksheet = DevExpress.Spreadsheet.Worksheet;
using WorksheetMapping = RenveFen.Framework.Model.Entities.WorksheetMapping;

namespace RenveFen.Logic
{
    public static partial class CTLLogic
    {
        /// <summary>
        /// Builds the current tax liability grid and its data package for one tax period, on the
        /// model of the RTL builders (RTLLogic.CreateRTLXML.cs, RTLLogic.CreateRTLOBXML.cs): fixed Item, review-comment
        /// spacer and Totals columns, then one column per history tax year; one row per
        /// calculation group and per item in Sequence order; a grand Total row. Until the opening
        /// balances are accepted the rows hold the CTL/OB items, afterwards the CTL items of the
        /// period, which is what CTLLogic.UpdateCellValue stores the posted cells in.
        /// </summary>
        public static async Task<GridResult> CreateCTLXML(IRenveFenDbContext db, IServerVersionInfoService serverVersionInfoService, int taxPeriodId, bool showFC, LockInfo lockInfo, params string[] roles)
        {
            // The profile scope wraps the whole build, so its trace covers every database read and
            // the grid construction.
            using (log.TraceProfile(traceLevel: 1))
            {
                bool isLocked = false;
                Lock lockInformation = null;
                User user = null;
                // The calculation header anchors the reads: its CompanyId selects the CTL/OB
                // header and the company, and its Id the journal header, income categories and
                // editable state.
                CalcHeader calcHeader = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, taxPeriodId);
                CalculationType calculationType = DatabaseSelector.SelectCalculationTypeByCode(db, "CTL");
                CTLOBHeader ctlOBHeader = DatabaseSelector.SelectCTLOBHeaderByCompany(db, calcHeader.CompanyId);
                CTLHeader ctlHeader = DatabaseSelector.SelectCTLHeaderByTaxPeriod(db, taxPeriodId);
                // The capture state is read from the OB header, as GetCTLXML and UpdateCellValue
                // do; CreateCTLOBXML's true is the FC flag, shown only where AllowFC holds (never in
                // capture, as in the other CTL/OB copy and the RTL/OB builder).
                bool openingBalance = !ctlOBHeader.IsAccepted;
                Company company = await DatabaseSelector.SelectCompany(db, calcHeader.CompanyId);
                TaxPeriod taxPeriod = await DatabaseSelector.SelectTaxPeriod(db, taxPeriodId);
                TaxYear taxYear = DatabaseSelector.SelectTaxYear(db, taxPeriod.TaxYearID);
                List<CompanyJournal> companyJournals = DatabaseSelector.SelectCompanyJournalsByCompany(db, company.CompanyID);
                TaxJournalHeader taxJournalHeader = DatabaseSelector.SelectTaxJournalHeaderByCalculation(db, calcHeader.Id);
                DDTHeader ddtHeader = DatabaseSelector.SelectDDTHeaderByCompanyTaxPeriod(db, company.CompanyID, taxPeriodId);
                DISBSHeader disbsHeader = DatabaseSelector.SelectDISBSHeaderByCompanyTaxPeriod(db, company.CompanyID, taxPeriodId);
                GLRHeader glrHeader = DatabaseSelector.SelectGLRHeaderByCompanyTaxPeriod(db, company.CompanyID, taxPeriod.TaxPeriodID);
                List<Group> listOfGroups = await FetchHelper.SelectGroupsByCompany(db, company.CompanyID);
                List<CalculationState> allCalculationStates = DatabaseSelector.SelectAllCalculationStates(db);
                CalculationState calculationState = EnumerableFilter.FilterItem(allCalculationStates, calcHeader.CalculationStateId);
                // Review comments are read for the whole period and CTL type; group and item
                // comments are picked from this list per row.
                List<CalcReviewComment> reviewComments = DatabaseSelector.SelectCalcReviewCommentsByTaxPeriodAndCalcType(db, taxPeriodId, calculationType.CalculationTypeID);

                // Each stored value as (CTLInfo, group, item): CTLInfo.ID is the CTLOBItemID in
                // capture and the CTLItemID otherwise (InitHelper.GroupGlrAndCtlCopies.cs).
                List<CalculationGroup> calculationGroups;
                List<CalculationItem> calculationItems;
                List<TaxYear> historyTaxYears;
                // Both sources are reduced to one tuple shape so the rest of the method treats OB
                // and CTL items alike; group-level values are looked up with a null
                // CalculationItemID.
                List<(CTLInfo Info, int CalculationGroupID, long? CalculationItemID)> storedValues;
                // Initialised empty so the capture branch and a first period need no null checks;
                // only the non-capture branch can fill them.
                List<(CTLInfo Info, int CalculationGroupID, long? CalculationItemID)> previousValues = new List<(CTLInfo, int, long?)>();
                List<CalculationGroup> previousCalculationGroups = new List<CalculationGroup>();
                if (openingBalance)
                {
                    // The OB rows use the company template's groups, as AddTaxYear and AddItem do.
                    CalculationTemplate calculationTemplate = DatabaseSelector.SelectCalculationTemplateByCompanyAndName(db, company.CompanyID, "Current Tax Liability");
                    calculationGroups = DatabaseSelector.SelectCalculationGroupsByTemplate(db, calculationTemplate.CalculationTemplateID);
                    // Items and history years come from the OB header here and from the CTL header
                    // in the other branch.
                    calculationItems = FetchHelper.SelectCalculationItemsCTLOBByCTLOBHeader(db, ctlOBHeader.CTLOBHeaderID);
                    historyTaxYears = FetchHelper.SelectTaxYearsForCTLOBHistoryByCTLOBHeader(db, ctlOBHeader.CTLOBHeaderID);
                    // A CTLInfo is copied per stored row; its ID becomes the value cell's ID and
                    // is posted back with the cell.
                    storedValues = DatabaseSelector.SelectCTLOBItems(db, ctlOBHeader.CTLOBHeaderID)
                        .Select(i => (new CTLInfo().CopyFrom(i), i.CalculationGroupID, i.CalculationItemID)).ToList();
                }
                else
                {
                    calculationGroups = FetchHelper.SelectCalculationGroupsCTLByHeader(db, ctlHeader.CTLHeaderID);
                    calculationItems = FetchHelper.SelectCalculationItemsCTLByCTLHeader(db, ctlHeader.CTLHeaderID);
                    historyTaxYears = FetchHelper.SelectTaxYearsForCTLHistoryByCTLHeader(db, ctlHeader.CTLHeaderID);
                    storedValues = DatabaseSelector.SelectCTLItems(db, ctlHeader.CTLHeaderID)
                        .Select(i => (new CTLInfo().CopyFrom(i), i.CalculationGroupID, i.CalculationItemID)).ToList();
                    // The previous period's values feed only the change highlighting of editable
                    // value cells.
                    TaxPeriod previousTaxPeriod = FetchHelper.SelectTaxPeriodPreviousByTaxPeriod(db, taxPeriod);
                    CTLHeader previousCTLHeader = DatabaseSelector.SelectCTLHeaderByTaxPeriod(db, previousTaxPeriod.TaxPeriodID);
                    // Without an earlier period the previous header is the current one; the
                    // previous lists then stay empty, as in the RTL builder.
                    if (previousCTLHeader.CTLHeaderID != ctlHeader.CTLHeaderID)
                    {
                        previousValues = DatabaseSelector.SelectCTLItems(db, previousCTLHeader.CTLHeaderID)
                            .Select(i => (new CTLInfo().CopyFrom(i), i.CalculationGroupID, i.CalculationItemID)).ToList();
                        previousCalculationGroups = FetchHelper.SelectCalculationGroupsCTLByHeader(db, previousCTLHeader.CTLHeaderID);
                    }
                }

                // The next period's calculation state decides isLockedInformation, which makes
                // labels read-only and turns off add and delete.
                TaxPeriod nextTaxPeriod = FetchHelper.SelectTaxPeriodNextByTaxPeriod(db, taxPeriod);
                CalcHeader nextCalcHeader = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, nextTaxPeriod.TaxPeriodID);
                CalculationState nextCalculationState = EnumerableFilter.FilterItem(allCalculationStates, nextCalcHeader.CalculationStateId);
                // The company's first calculation header marks the only period in which year
                // columns can be added.
                CalcHeader firstCalcHeader = await DatabaseSelector.SelectCalcHeaderFirstByCompany(db, company.CompanyID);
                // The last history year is the opening-balance year: CTL_A shows only its column.
                TaxYear lastTaxYear = historyTaxYears.LastOrDefault();
                // lastTaxYear?.TaxYearID is null when there are no history years; no stored
                // TaxYearID then matches, so both opening balances below are zero.
                CalculationGroup openingGroup = EnumerableFilter.FilterByCode(calculationGroups, "CTL_A");
                var openingValues = storedValues.Where(v => v.CalculationGroupID == openingGroup.CalculationGroupID && v.Info.TaxYearID == lastTaxYear?.TaxYearID).ToList();
                // Opening balances sum only CTL_A values of the last history year: CTL_A values of
                // 100 there and 40 in an earlier year give 100.
                decimal openingBalanceValue = openingValues.Sum(v => v.Info.Value);
                decimal openingBalanceFCValue = openingValues.Sum(v => v.Info.FCValue);

                // Local and functional currencies are those in force at the period's end date.
                CompanyCurrency localCompanyCurrency = FetchHelper.SelectLC(db, company.CompanyID, taxPeriod.EndDate);
                Currency localCurrency = DatabaseSelector.SelectCurrency(db, localCompanyCurrency.CurrencyID);
                CompanyCurrency functionalCompanyCurrency = FetchHelper.SelectFC(db, company.CompanyID, taxPeriod.EndDate);
                Currency functionalCurrency = DatabaseSelector.SelectCurrency(db, functionalCompanyCurrency.CurrencyID);
                // FC counts as valid when the period starts on or after the configured FC valid
                // date.
                bool newFCValid = taxPeriod.StartDate >= await ManagerLogic.GetFCValidDate(db);
                // FC is allowed only outside capture, for a valid period, and when LC and FC
                // differ, so a company with one currency for both never gets the FC option.
                bool allowFC = !openingBalance && newFCValid && localCurrency.CurrencyID != functionalCurrency.CurrencyID;
                // FC values are shown read-only: the CTL update routes store only the LC Value.
                bool fc = showFC && allowFC;

                // The rendered workbook is cached per tax period and user; its ID goes into the
                // package even in capture, where its mapping rows are not read.
                RenderedWorkbookContainer renderedWorkbookContainer = await WorkbookCacheHelper.GetRenderedWorkbookByCalculationTypeAndIdAsync(db, "TP", taxPeriod.TaxPeriodID, lockInfo.UserID);
                List<CellRange> usedRows = new List<CellRange>();
                List<WorksheetMapping> worksheetMappings = new List<WorksheetMapping>();
                // Workbook cells and mappings are CTL item cells, so the OB capture has none (as
                // in the RTL/OB builder).
                if (!openingBalance)
                {
                    // The hidden sheet's used rows become both the worksheet cell list and the
                    // context for mapping display on value cells.
                    Worksheet hiddenMappingWorksheet = WorkbookUtils.GetHiddenMappingWorksheet(renderedWorkbookContainer.RenderedWorkbook);
                    usedRows = WorkbookUtils.GetUsedRows(hiddenMappingWorksheet);
                    worksheetMappings = DatabaseSelector.SelectWorksheetMappingsByCalculationTypeAndID(db, "TP", taxPeriodId);
                }
                // CBC and royalty need to be valid for the calculation's creation date and
                // switched on for the company; RoyaltyAvailable also needs a refined income
                // category.
                bool cbcAvailable = await ManagerLogic.IsCBCValid(db, calcHeader.DateCreated) && company.UseCBC;
                Group groupCBC = DatabaseSelector.SelectGroupForCBC(db);
                bool hasRefinedIncomeCategory = FetchHelper.SelectIncomeCategoriesByCalculation(db, calcHeader.Id).Any(cic => cic.IsRefined != null);
                bool allowRoyalty = await ManagerLogic.IsRoyaltyValid(db, calcHeader.DateCreated) && company.UseRoyalty;
                MergedReport trialBalance = await DatabaseSelector.SelectLatestTrialBalanceByCalculationTypeAndID(db, "TP", taxPeriodId);

                bool calculationDataEditableState = false;
                // Set when the next period's calculation is locked; it is passed as RolledBack and
                // blocks label editing, add and delete.
                bool isLockedInformation = nextCalculationState.StateName == "Locked";
                CalculationEditableState calculationEditableState = await CTCLogic.GetCalculationEditableState(db, calcHeader.Id, roles);
                // Lock details are requested with whether calculation data is unlocked; without
                // details the lock values keep their defaults and the grid stays read-only.
                AccessLogic.LockInfoDetails lockInfoDetails = await AccessLogic.GetLockInformation(db, !calculationEditableState.CalculationDataLocked, lockInfo);
                if (lockInfoDetails != null)
                {
                    isLocked = lockInfoDetails.LockedByMe;
                    lockInformation = lockInfoDetails.LockInformation;
                    user = lockInfoDetails.User;
                    calculationDataEditableState = isLocked;
                }
                // Data is editable only when this user holds the lock and the calculation is
                // editable for these roles; a lock held by another user leaves it read-only.
                if (isLocked)
                {
                    calculationDataEditableState = await CTLLogic.IsCalculationEditable(db, taxPeriodId, roles);
                }
                // Review comments need a non-capture grid and are decided from roles, calculation
                // state and the existing comment count.
                bool allowReviewComments = !openingBalance && CalculationLogic.AreReviewCommentsAllowed(roles, calcHeader.CalculationStateId, allCalculationStates, reviewComments.Count);
                // Capture-only applies only when that is the user's sole role; combined with any
                // other role it does not.
                bool captureOnly = roles.Length == 1 && roles.Contains("Preparer (Capture Only)");
                string percentageFormat = await GlobalLogic.CreatePercentageFormat(db);
                CalcType calcType = new CalcType
                {
                    Value = "CTL",
                    NumberFormat = await GlobalLogic.CreateNumberFormat(db),
                    PercentageFormat = percentageFormat,
                    ExchangeRateFormat = await GlobalLogic.CreateExchangeRateFormat(db)
                };
                // The lock info text is empty when this user holds the lock and otherwise comes
                // from GetLockInfo for the lock record.
                RenveFen.Data.Lock lockData = new RenveFen.Data.Lock
                {
                    UserName = $"{user.FirstName} {user.LastName}",
                    LockInfo = (isLocked ? string.Empty : (await RenveFen.Logic.Global.LockLogic.GetLockInfo(db, lockInformation))),
                    LockExpiry = LockLogic.GetLockExpiry(lockInformation)
                }.CopyFrom(lockInformation);
                // The OCI equity change picks CTL or ITL wording; capture appends to both, giving
                // "CTL - Capture O/B" and "Current Tax Liability - Opening Balance".
                bool ociEquityChange = serverVersionInfoService.IsOCIEquityChangeApplicableToAccrualCalculation(taxPeriod);
                string title = ociEquityChange ? "CTL" : "ITL";
                string heading = ociEquityChange ? "Current Tax Liability" : "Income Tax Liability";
                if (openingBalance)
                {
                    title += " - Capture O/B";
                    heading += " - Opening Balance";
                }
                // Availability flags compare a record's ID or creator with 0: the GLR view is
                // offered when the GLR header's ID is not 0, the trial balance when its creator is
                // not 0.
                GeneralCalcOptions calcOptions = new GeneralCalcOptions
                {
                    Editable = calculationDataEditableState,
                    Title = $"{title} - [{company.CompanyName} - {taxPeriod.Description}]",
                    State = calculationState.StateName,
                    RolledBack = isLockedInformation,
                    NewFCValid = newFCValid,
                    AllowFC = allowFC,
                    AllowReviewComments = allowReviewComments,
                    GLRAvailable = (glrHeader.GLRHeaderID != 0),
                    CBCAvailable = cbcAvailable,
                    TBAvailable = (trialBalance.CreatedByUserID != 0),
                    AllowRoyalty = allowRoyalty,
                    RoyaltyAvailable = allowRoyalty && hasRefinedIncomeCategory,
                    GroupsAvailable = (listOfGroups.Count > 0),
                    GroupCBCAvailable = (groupCBC.GroupID != 0),
                    IncludeReviewStage = company.IncludeReviewStage
                };
                RenveFen.Data.CurrentCalculation currentCalculation = new RenveFen.Data.CurrentCalculation().CopyFrom(calcHeader);
                // The next calculation is held as a CurrentCalculation but built as a
                // NextCalculation carrying the next period's state name.
                RenveFen.Data.CurrentCalculation nextCalculation = new RenveFen.Data.NextCalculation
                {
                    StateName = nextCalculationState.StateName
                }.CopyFrom(nextCalcHeader);
                RenveFen.Data.TaxPeriod taxPeriodData = new RenveFen.Data.TaxPeriod().CopyFrom(taxPeriod);
                RenveFen.Data.TaxYear taxYearData = new RenveFen.Data.TaxYear().CopyFrom(taxYear);
                RenveFen.Data.Company companyData = new RenveFen.Data.Company().CopyFrom(company);
                RenveFen.Data.Journal journalData = new RenveFen.Data.Journal().CopyFrom(taxJournalHeader);
                XmlList groupList = new XmlList("gl");
                foreach (Group group in listOfGroups)
                {
                    groupList.Add(new RenveFen.Data.Group().CopyFrom(group));
                }
                // Closing balances sum every stored value across all groups and years, while
                // opening balances are the CTL_A sums above; the remaining fields come from both
                // headers.
                RenveFen.Data.CTL ctlData = new RenveFen.Data.CTL
                {
                    OpeningBalance = openingBalanceValue,
                    ClosingBalance = storedValues.Sum(v => v.Info.Value),
                    FCOpeningBalance = openingBalanceFCValue,
                    FCClosingBalance = storedValues.Sum(v => v.Info.FCValue)
                }.CopyFrom(ctlHeader, ctlOBHeader);
                // Without a last accepted year an empty TaxYear is used, both in the package and
                // in the CTL_C date comparison of value cells.
                TaxYear lastAcceptedTaxYear = new TaxYear();
                if (ctlOBHeader.LastAcceptedTaxYearID.HasValue)
                {
                    lastAcceptedTaxYear = EnumerableFilter.FilterItem(historyTaxYears, ctlOBHeader.LastAcceptedTaxYearID.Value);
                }
                RenveFen.Data.TaxYear lastAcceptedTaxYearData = new RenveFen.Data.TaxYear().CopyFrom(lastAcceptedTaxYear);
                RenveFen.Data.DDT ddtData = new RenveFen.Data.DDT().CopyFrom(ddtHeader);
                RenveFen.Data.DISBS disbsData = new RenveFen.Data.DISBS().CopyFrom(disbsHeader);
                RenveFen.Data.GLR glrData = new RenveFen.Data.GLR().CopyFrom(glrHeader);
                RenveFen.Data.Currency localCurrencyData = InitHelper.CopyFrom((RenveFen.Data.Currency)new RenveFen.Data.LocalCurrency(), localCurrency);
                RenveFen.Data.Currency functionalCurrencyData = InitHelper.CopyFrom((RenveFen.Data.Currency)new RenveFen.Data.FunctionalCurrency(), functionalCurrency);
                RenveFen.Data.Workbook workbookData = new RenveFen.Data.Workbook
                {
                    ID = renderedWorkbookContainer.WorkbookId
                };
                // Only non-empty special rows become cells. Each keeps its row index as ID, its
                // formula without the first character as sheet location and its second cell's
                // value as name.
                XmlList worksheetCellList = new XmlList("wcl");
                foreach (CellRange usedRow in usedRows)
                {
                    if (!WorkbookUtils.IsSpecialRowEmpty(usedRow))
                    {
                        worksheetCellList.Add(new RenveFen.Data.WorksheetCell
                        {
                            ID = usedRow.TopRowIndex,
                            SheetLocation = Convert.ToString(usedRow[0, 0].Formula).Remove(0, 1),
                            LocationName = Convert.ToString(usedRow[0, 1].Value)
                        });
                    }
                }
                XmlList worksheetMappingList = new XmlList("wml");
                foreach (WorksheetMapping worksheetMapping in worksheetMappings)
                {
                    worksheetMappingList.Add(new RenveFen.Data.WorksheetMapping().CopyFrom(worksheetMapping));
                }

                // Add and delete of CTL_H rows require one of these three roles.
                bool canAddDelete = roles.Contains("Preparer") || roles.Contains("Reviewer") || roles.Contains("Approver");
                // Tax years are added or removed only on the company's first period while the CTL
                // header was never saved by a user (the AddTaxYear / DeleteLastYear guards), in
                // capture, and only at the last (earliest) year column.
                bool allowAddColumn = openingBalance && taxPeriodId == firstCalcHeader.TaxPeriodId && ctlHeader.CreatedByUserID == 0 && !isLockedInformation;
                // Deleting also needs more than one year and the Approver or Reviewer role, so the
                // last remaining year column can never be deleted.
                bool allowDeleteColumn = allowAddColumn && historyTaxYears.Count > 1 && (roles.Contains("Approver") || roles.Contains("Reviewer"));
                ColumnList columns = new ColumnList();
                int columnIndex = 0;
                // Item, the review-comment spacer and Totals take indexes 0 to 2; year columns
                // follow in historyTaxYears order and are later found by description.
                columns.AddColumn<string>(columnIndex++, "Item", 200, default(Column.ColumnTypes), 50, 10, null, null, null, null, true, true, DataGridViewColumnSortMode.NotSortable);
                columns.AddColumn<string>(columnIndex++, "SpacerReviewComment", 25, Column.ColumnTypes.HeaderBlank, 25, 25, null, "blank", null, null, true, null, DataGridViewColumnSortMode.NotSortable);
                columns.AddColumn<decimal>(columnIndex++, "Totals", 70, default(Column.ColumnTypes), 50, 10, null, null, null, null, true, null, DataGridViewColumnSortMode.NotSortable);
                for (int yearIndex = 0; yearIndex < historyTaxYears.Count; yearIndex++)
                {
                    // Every year column gets the same Add flag, but only the last can carry
                    // Delete: with three years only the third column is deletable.
                    AddDeleteColumn addDeleteColumn = new AddDeleteColumn
                    {
                        Add = allowAddColumn,
                        Delete = yearIndex == historyTaxYears.Count - 1 && allowDeleteColumn
                    };
                    RenveFen.Data.TaxYear historyTaxYearData = new RenveFen.Data.TaxYear().CopyFrom(historyTaxYears[yearIndex]);
                    columns.AddColumn<decimal>(columnIndex++, historyTaxYears[yearIndex].Description, 70, default(Column.ColumnTypes), 50, 10, null, null, null, null, true, null, DataGridViewColumnSortMode.NotSortable, new RenveFen.Data.Grid.LocalData(addDeleteColumn, historyTaxYearData));
                }

                // Keyed by the shown years, so yearTotals also filters which stored values reach
                // the grid; historyTotals collects only CTL_H values.
                Dictionary<int, decimal> yearTotals = historyTaxYears.ToDictionary(y => y.TaxYearID, y => 0m);
                Dictionary<int, decimal> historyTotals = historyTaxYears.ToDictionary(y => y.TaxYearID, y => 0m);
                // Cells and totals show the FC value when FC is requested and allowed, otherwise
                // the LC Value.
                Func<(CTLInfo Info, int CalculationGroupID, long? CalculationItemID), decimal> shown = v => fc ? v.Info.FCValue : v.Info.Value;
                // The shown years' stored values by row (group, item), and the previous period's by
                // row and year (the first of each), each built once for all cells.
                var valuesByRow = storedValues.Where(v => yearTotals.ContainsKey(v.Info.TaxYearID)).ToLookup(v => (v.CalculationGroupID, v.CalculationItemID));
                var previousByCell = previousValues.GroupBy(p => (p.CalculationGroupID, p.CalculationItemID, p.Info.TaxYearID)).ToDictionary(g => g.Key, g => g.First());

                // One value cell: tagged Locked with the stored row's ID and its CTLInfo, which is
                // what CTLControl posts (CellValue -> Value of that row); CTL_A/CTL_B are captured
                // while the opening balances are not accepted and read-only afterwards, as in the
                // RTL builders (RTLLogic.CreateRTLOBXML.cs/RTLLogic.CreateRTLXML.cs).
                void AddValueCell(CellList cells, CalculationGroup group, (CTLInfo Info, int CalculationGroupID, long? CalculationItemID) value, CalculationItem item = null)
                {
                    // The value's tax year is one of the shown years, since valuesByRow holds only
                    // those, so its column exists.
                    TaxYear valueTaxYear = EnumerableFilter.FilterItem(historyTaxYears, value.Info.TaxYearID);
                    int column = columns.ColumnIndex(valueTaxYear.Description);
                    RenveFen.Data.Grid.LocalData localData = new RenveFen.Data.Grid.LocalData(value.Info);
                    // Accepted CTL_C cells as RTL_C in RTLLogic.CreateRTLXML.cs: years ending before the last
                    // accepted year begins are data cells; on the item of this period's year every
                    // year but this one is, this one is read-only; the others are read-only, their
                    // mapping shown read-only.
                    bool adjustment = !openingBalance && group.GroupCode == "CTL_C" && !(valueTaxYear.EndDate < lastAcceptedTaxYear.StartDate) && !(item.TaxYearID == taxYear.TaxYearID && value.Info.TaxYearID != taxYear.TaxYearID);
                    // Derived cells are read-only and plainly styled: every FC cell, CTL_C
                    // adjustments, and CTL_A/CTL_B once the opening balances are accepted.
                    bool derived = fc || adjustment || (!openingBalance && (group.GroupCode == "CTL_A" || group.GroupCode == "CTL_B"));
                    // Non-derived cells are input-styled when editable and filled-in otherwise;
                    // only editable non-derived cells outside capture can be highlighted below.
                    StyleName cellStyle = derived ? StyleName.InputDecimalNumber : (calculationDataEditableState ? StyleName.DataInput : StyleName.DataFilledIn);
                    if (calculationDataEditableState && !derived && !openingBalance)
                    {
                        // Highlighted where the value differs from the previous period's (found by
                        // group and item, then by the previous group of the same code).
                        previousByCell.TryGetValue((value.CalculationGroupID, value.CalculationItemID, value.Info.TaxYearID), out var previous);
                        if (previous.Info == null)
                        {
                            CalculationGroup previousGroup = EnumerableFilter.FilterByCode(previousCalculationGroups, group.GroupCode);
                            previousByCell.TryGetValue((previousGroup.CalculationGroupID, value.CalculationItemID, value.Info.TaxYearID), out previous);
                        }
                        // No previous value and 0 now gives no highlight, while no previous value
                        // and 50 now highlights. A previous 100 and 100 now does not highlight, a
                        // previous 100 and 120 now does.
                        if ((previous.Info == null && value.Info.Value != 0m) || (previous.Info != null && previous.Info.Value != value.Info.Value))
                        {
                            cellStyle = StyleName.DataHighlight;
                        }
                    }
                    // Mappings apply outside capture to non-derived cells and to LC CTL_C
                    // adjustments whose item year is not this period's. item is null only for
                    // group-row values, which CTL_C never produces because it always counts as
                    // having items.
                    if ((!derived || (adjustment && !fc && item.TaxYearID != taxYear.TaxYearID)) && !openingBalance)
                    {
                        // The mapping is found by the CTL type and the stored row's ID, the same
                        // ID the cell carries.
                        WorksheetMapping worksheetMapping = EnumerableFilter.FilterDetail(worksheetMappings, "CTL", string.Empty, value.Info.ID);
                        (bool, bool, StyleName, string, string) mappingDisplayInfo = GlobalLogic.GetMappingDisplayInfo(calculationDataEditableState && !derived, cellStyle, null, worksheetMapping, usedRows, percentageFormat);
                        // When the display info says the mapping applies, the cell takes its style
                        // and read-only flag from it and the fallback cell below is skipped.
                        if (mappingDisplayInfo.Item1)
                        {
                            RenveFen.Data.Helpers.CreateHelper.AddCell(cells, column, shown(value), mappingDisplayInfo.Item3, null, null, CellType.Locked, value.Info.ID, mappingDisplayInfo.Item2, mappingDisplayInfo.Item5, null, mappingDisplayInfo.Item4, null, default(IndicatorAlignment), null, localData);
                            return;
                        }
                    }
                    // Otherwise the cell is read-only when derived or when calculation data is not
                    // editable.
                    RenveFen.Data.Helpers.CreateHelper.AddCell(cells, column, shown(value), cellStyle, null, null, CellType.Locked, value.Info.ID, derived || !calculationDataEditableState, null, null, null, null, default(IndicatorAlignment), null, localData);
                }

                // Review comment icon and the row's Annotation, as the RTL builder sets them.
                bool isReviewer = roles.Contains("Reviewer") || roles.Contains("Approver") || roles.Contains("External Reviewer");
                bool isPreparer = roles.Contains("Preparer (Capture Only)") || roles.Contains("Preparer");
                // A comment exists when its creator ID is not 0, and the icon shows it as closed
                // or open. Outside capture reviewers can always add comments; preparers can add
                // only where one exists.
                Annotation AddReviewComment(CellList cells, CalcReviewComment reviewComment, long id)
                {
                    bool hasReviewComment = reviewComment.CreatedByUserID != 0;
                    if (hasReviewComment)
                    {
                        RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("SpacerReviewComment"), reviewComment.IsClosed ? "comments_closed" : "comments", null, null, null, CellType.RenveFenComments, id, true, null, null, null, null, default(IndicatorAlignment), null);
                    }
                    bool addReviewComments = !openingBalance && (isReviewer || (isPreparer && hasReviewComment));
                    return new Annotation
                    {
                        ReviewComments = hasReviewComment,
                        AddReviewComments = addReviewComments
                    };
                }

                // Groups other than CTL_K carry no journal.
                RenveFen.Data.CompanyJournal JournalOf(CalculationGroup group)
                {
                    // CTL_K rows carry the JN_14 company journal, the one CTLControl offers when a
                    // CTL_K change posts a new journal (as CTLLogic.WriteCalculationItemsWithGroup.cs, another program, sets it).
                    return group.GroupCode == "CTL_K" ? new RenveFen.Data.CompanyJournal().CopyFrom(companyJournals.FilterItem("JN_14")) : null;
                }

                // Validation skips the indicator for CTL_A, CTL_B, CTL_C and CTL_I and otherwise
                // keeps the group's sign rules.
                Validate ValidateOf(CalculationGroup group)
                {
                    return new Validate
                    {
                        Skip = group.GroupCode == "CTL_A" || group.GroupCode == "CTL_B" || group.GroupCode == "CTL_C" || group.GroupCode == "CTL_I",
                        EnforceSign = group.EnforceSign,
                        NegativeNumbers = group.NegativeNumbers
                    };
                }

                // Labels are read-only when data is not editable, the next period is locked or the
                // user is capture-only.
                bool labelReadOnly = !calculationDataEditableState || isLockedInformation || captureOnly;
                RowList rows = new RowList();
                CellList cells = new CellList();
                int rowIndex = 0;
                // The title row at index 0 and the year header row at index 1 are the two heading
                // rows named in the print data.
                RenveFen.Data.Helpers.CreateHelper.AddCell<string>(cells, columns.ColumnIndex("Item"), $"{heading} - [{company.CompanyName} - {taxPeriod.Description}]", StyleName.Empty, columns.Count, null, null, null, true, null, null, null, null, default(IndicatorAlignment));
                RenveFen.Data.Helpers.CreateHelper.AddRow(rows, rowIndex++, null, true, true, true, null, null, null, null, null, cells, null);
                cells = new CellList();
                // Header cells carry negative IDs: -999 for Totals and TaxYearID * -3 for each
                // year, so year 12 gives -36.
                RenveFen.Data.Helpers.CreateHelper.AddCell<string>(cells, columns.ColumnIndex("Totals"), "Totals", StyleName.Column, null, null, CellType.DecimalBold, -999L, true, null, null, null, null, default(IndicatorAlignment));
                foreach (TaxYear historyTaxYear in historyTaxYears)
                {
                    RenveFen.Data.Helpers.CreateHelper.AddCell<string>(cells, columns.ColumnIndex(historyTaxYear.Description), $"{historyTaxYear.Description}\nDr / (Cr)", StyleName.Column, null, null, CellType.DecimalBold, historyTaxYear.TaxYearID * -3, true, null, null, null, null, default(IndicatorAlignment));
                }
                RenveFen.Data.Helpers.CreateHelper.AddRow(rows, rowIndex++, null, true, true, true, null, null, null, null, null, cells, null);

                foreach (CalculationGroup calculationGroup in calculationGroups)
                {
                    // A blank spacer row precedes each group.
                    RenveFen.Data.Helpers.CreateHelper.AddRow(rows, rowIndex++, null, true, null, null, null, null, null, null, null, null, null);
                    RenveFen.Data.CalculationGroup calculationGroupData = new RenveFen.Data.CalculationGroup().CopyFrom(calculationGroup);
                    List<CalculationItem> groupItems = EnumerableFilter.FilterByGroup(calculationItems, calculationGroup.CalculationGroupID).OrderBy(ci => ci.Sequence).ToList();
                    // CTL_C counts as having items even with none, so its heading never holds
                    // group-level values.
                    bool hasItems = groupItems.Any() || calculationGroup.GroupCode == "CTL_C";
                    // The group row is added after its items at the index reserved here (rows are
                    // sorted at the end): CTL_H's heading carries the sums of its items.
                    int headingRowIndex = rowIndex++;
                    CellList groupCells = new CellList();
                    RenveFen.Data.Helpers.CreateHelper.AddCell(groupCells, columns.ColumnIndex("Item"), calculationGroup.DisplayText, StyleName.NonBlankHeading, null, null, CellType.GroupComments, calculationGroup.CalculationGroupID, labelReadOnly, null, null, null, null, default(IndicatorAlignment), null);
                    Annotation groupAnnotation = AddReviewComment(groupCells, EnumerableFilter.FilterByGroup(reviewComments, calculationGroup.CalculationGroupID), calculationGroup.CalculationGroupID);
                    if (!hasItems)
                    {
                        // Groups without items hold one value per year on the group row.
                        List<(CTLInfo Info, int CalculationGroupID, long? CalculationItemID)> groupValues = valuesByRow[(calculationGroup.CalculationGroupID, (long?)null)].ToList();
                        if (calculationGroup.GroupCode == "CTL_A")
                        {
                            // CTL_A keeps only the last history year, so its other years neither
                            // show nor count in any total.
                            groupValues = groupValues.Where(v => v.Info.TaxYearID == lastTaxYear?.TaxYearID).ToList();
                        }
                        // The row's Totals is the sum of its shown values, taken before the cells
                        // are added.
                        RenveFen.Data.Helpers.CreateHelper.AddCell(groupCells, columns.ColumnIndex("Totals"), groupValues.Sum(shown), StyleName.InputDecimalNumberTotal, null, null, CellType.Decimal, null, true, null, null, null, null, default(IndicatorAlignment), "CrossTotal");
                        foreach (var value in groupValues)
                        {
                            AddValueCell(groupCells, calculationGroup, value);
                            yearTotals[value.Info.TaxYearID] += shown(value);
                        }
                    }
                    // Only CTL_H headings offer Add, and only when editable, the next period is
                    // unlocked and the role allows it.
                    AddDelete groupAddDelete = new AddDelete
                    {
                        Add = calculationGroup.GroupCode == "CTL_H" && calculationDataEditableState && !isLockedInformation && canAddDelete
                    };
                    var groupJournal = JournalOf(calculationGroup);
                    var groupValidate = ValidateOf(calculationGroup);
                    RenveFen.Data.Grid.LocalData groupLocalData = new RenveFen.Data.Grid.LocalData(groupAnnotation, calculationGroupData, groupJournal, groupValidate, groupAddDelete);
                    // Counts items in Sequence order; CTL_H items become deletable from the fifth
                    // on.
                    int itemCount = 0;
                    foreach (CalculationItem calcItem in groupItems)
                    {
                        itemCount++;
                        cells = new CellList();
                        // CTL_C labels are always read-only since they name tax years.
                        RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("Item"), calcItem.DisplayText, null, null, null, CellType.Comments, calcItem.CalculationItemID, labelReadOnly || calculationGroup.GroupCode == "CTL_C", null, null, null, null, default(IndicatorAlignment), null);
                        Annotation itemAnnotation = AddReviewComment(cells, EnumerableFilter.FilterByItem(reviewComments, calculationGroup.CalculationGroupID, calcItem.CalculationItemID), calcItem.CalculationItemID);
                        List<(CTLInfo Info, int CalculationGroupID, long? CalculationItemID)> itemValues = valuesByRow[(calculationGroup.CalculationGroupID, (long?)calcItem.CalculationItemID)].ToList();
                        // The Totals cell sums every value of the row, including CTL_C years that
                        // are hidden below.
                        RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("Totals"), itemValues.Sum(shown), StyleName.InputDecimalNumberTotal, null, null, CellType.Decimal, null, true, null, null, null, null, default(IndicatorAlignment), "CrossTotal");
                        foreach (var value in itemValues)
                        {
                            // CTL_C items are named by year and show only the years before their
                            // own (item "2020": 2019, not 2020), as RTL_C in RTLLogic.CreateRTLOBXML.cs/RTLLogic.CreateRTLXML.cs; the
                            // hidden years count in the capture totals only (RTLLogic.CreateRTLOBXML.cs).
                            if (calculationGroup.GroupCode == "CTL_C" && int.Parse(calcItem.DisplayText) - 1 < int.Parse(EnumerableFilter.FilterItem(historyTaxYears, value.Info.TaxYearID).Description))
                            {
                                if (openingBalance)
                                {
                                    yearTotals[value.Info.TaxYearID] += shown(value);
                                }
                                continue;
                            }
                            // Each shown value adds to its year's grand total, and CTL_H values
                            // also to the heading's per-year sums.
                            AddValueCell(cells, calculationGroup, value, calcItem);
                            yearTotals[value.Info.TaxYearID] += shown(value);
                            if (calculationGroup.GroupCode == "CTL_H")
                            {
                                historyTotals[value.Info.TaxYearID] += shown(value);
                            }
                        }
                        RenveFen.Data.CalculationItem calculationItemData = new RenveFen.Data.CalculationItem().CopyFrom(calcItem);
                        // CTL_H items (the ones AddItem adds) can be added, and deleted from the
                        // fifth on, as the RTL_H items of the RTL builders.
                        AddDelete itemAddDelete = new AddDelete();
                        if (calculationGroup.GroupCode == "CTL_H")
                        {
                            itemAddDelete = new AddDelete
                            {
                                Add = calculationDataEditableState && !isLockedInformation && canAddDelete,
                                Delete = itemCount > 4 && calculationDataEditableState && !isLockedInformation && canAddDelete
                            };
                        }
                        // Item rows share the group's data, journal and validation, and add their
                        // own annotation, item and add/delete rights.
                        RenveFen.Data.Grid.LocalData itemLocalData = new RenveFen.Data.Grid.LocalData(itemAnnotation, calculationGroupData, calculationItemData, groupJournal, groupValidate, itemAddDelete);
                        RenveFen.Data.Helpers.CreateHelper.AddRow(rows, rowIndex++, null, true, null, true, calculationGroup.CalculationGroupID, calculationGroup.GroupCode, calcItem.CalculationItemID, calcItem.Sequence, null, cells, null, itemLocalData);
                    }
                    if (calculationGroup.GroupCode == "CTL_H")
                    {
                        // The CTL_H heading shows the sum of its items per year and in Totals.
                        RenveFen.Data.Helpers.CreateHelper.AddCell(groupCells, columns.ColumnIndex("Totals"), historyTotals.Values.Sum(), StyleName.InputDecimalNumberTotal, null, null, CellType.Decimal, null, true, null, null, null, null, default(IndicatorAlignment), "CrossTotal");
                        // historyTotals holds every shown year, so the heading gets one cell per
                        // year even where the sum is 0.
                        foreach (KeyValuePair<int, decimal> historyTotal in historyTotals)
                        {
                            RenveFen.Data.Helpers.CreateHelper.AddCell(groupCells, columns.ColumnIndex(EnumerableFilter.FilterItem(historyTaxYears, historyTotal.Key).Description), historyTotal.Value, StyleName.InputDecimalNumberTotal, null, null, CellType.Decimal, null, true, null, null, null, null, default(IndicatorAlignment), "PPTotal|" + historyTotal.Key);
                        }
                    }
                    // The heading row goes in at the index reserved before its items.
                    RenveFen.Data.Helpers.CreateHelper.AddRow(rows, headingRowIndex, null, hasItems, null, true, calculationGroup.CalculationGroupID, calculationGroup.GroupCode, null, null, null, groupCells, null, groupLocalData);
                }
                // A blank row separates the groups from the grand Total row.
                RenveFen.Data.Helpers.CreateHelper.AddRow(rows, rowIndex++, null, true, null, null, null, null, null, null, null, null, null);
                cells = new CellList();
                RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("Item"), "Total", StyleName.NonBlankHeading, null, null, CellType.String, null, true, null, null, null, null, default(IndicatorAlignment), null);
                foreach (TaxYear historyTaxYear in historyTaxYears)
                {
                    // Each year's grand total holds every value added above, including the CTL_C
                    // years hidden during capture.
                    RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex(historyTaxYear.Description), yearTotals[historyTaxYear.TaxYearID], StyleName.DataTotal, null, null, CellType.Decimal, null, true, null, null, null, null, default(IndicatorAlignment), "GrandColTotal|" + historyTaxYear.TaxYearID);
                }
                // The grand cross total is the sum of the year totals: year totals of 100 and -40
                // give 60.
                RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("Totals"), yearTotals.Values.Sum(), StyleName.DataTotal, null, null, CellType.Decimal, null, true, null, null, null, null, default(IndicatorAlignment), "GrandCrossTotal");
                RenveFen.Data.Helpers.CreateHelper.AddRow(rows, rowIndex++, null, true, null, true, null, null, null, null, null, cells, null);
                // Sorting moves the heading rows, added after their items, back to their reserved
                // indexes; columns are sorted the same way.
                columns.Sort();
                rows.Sort();

                // Printing repeats the Item column and the title and year header rows.
                PrintData printData = new PrintData
                {
                    HeadingColumns = 1,
                    HeadingRows = 2,
                    Landscape = true
                };
                RenveFenStyleList globalStyleList = await GlobalLogic.GetGlobalStyleList(db);
                // The data package in the order of the CTL copies (CTLLogic.CreateCTLXMLOtherVersion.cs/CTLLogic.CreateCTLOBXMLOtherVersion.cs): the RTL
                // package plus the local and functional currencies CTLControl reads.
                XmlList data = new XmlList("d");
                data.Add(calcType);
                data.Add(lockData);
                data.Add(calcOptions);
                data.Add(currentCalculation);
                data.Add(nextCalculation);
                data.Add(taxPeriodData);
                data.Add(taxYearData);
                data.Add(companyData);
                data.Add(journalData);
                data.Add(groupList);
                data.Add(ctlData);
                data.Add(lastAcceptedTaxYearData);
                data.Add(ddtData);
                data.Add(disbsData);
                data.Add(glrData);
                data.Add(localCurrencyData);
                data.Add(functionalCurrencyData);
                data.Add(workbookData);
                data.Add(worksheetCellList);
                data.Add(worksheetMappingList);
                // The grid pairs the global styles with the built columns and rows.
                RenveFen.Data.Grid.Grid grid = new RenveFen.Data.Grid.Grid
                {
                    PrintData = printData,
                    Styles = globalStyleList,
                    Columns = columns,
                    Rows = rows
                };
                return new GridResult(data, grid);
            }
        }
    }
}
