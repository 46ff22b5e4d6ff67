/*
 * Builds the provisional summary screen for one provisional header and returns it as a GridResult
 * that holds a metadata list and a grid. It first loads the header, its period and year, the
 * company, the currencies, the lock, the hidden workbook mapping and the latest review task, then
 * lays out the grid from top to bottom. When the tax year uses the current year, an income tax
 * block shows one row per estimation type, followed by an averaged estimated-tax-payable row;
 * otherwise that row carries only the current payment. A royalty block follows when it is allowed,
 * and it reuses the income block's cumulative percentage and its count of methods used in the
 * estimate.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.Grid;
using RenveFen.Data.Helpers;
using RenveFen.Data.Objects;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using RenveFen.Utilities;
using CellType = RenveFen.Data.CellType;
using LockInfo = RenveFen.Data.LockInfo;

namespace RenveFen.Logic
{
    public static partial class ProvHeaderLogic
    {
        #region Private Sub-routine
        /// <summary>
        /// Create the provisional summary grid for the <see cref="ProvHeader"/> given by <paramref name="provHeaderID"/>.
        /// </summary>
        /// <param name="db">RenveFen database context</param>
        /// <param name="provHeaderID"><see cref="ProvHeader"/> ID</param>
        /// <param name="lockInfo"><see cref="LockInfo"/> instance of the current user</param>
        /// <param name="roles">Role names which will be used to determine whether the summary is editable</param>
        /// <returns>The summary grid together with its metadata</returns>
        internal static async Task<GridResult> CreateProvSummaryXML(IRenveFenDbContext db, int provHeaderID, LockInfo lockInfo, params string[] roles)
        {
            // These decimal places drive every Math.Round below: taxDPs for money amounts, and
            // percentageDPs only for the cumulative percentage cells.
            int taxDPs = await GlobalLogic.GetDecimalPlaces(db);
            int percentageDPs = await GlobalLogic.GetPercentageDecimalPlaces(db);
            // The header drives everything that follows. Its period gives the tax year, and the
            // year's ID is used to fetch values, headers, periods and royalty values for the whole
            // year.
            ProvHeader provHeader = await DatabaseSelector.SelectProvHeader(db, provHeaderID);
            ProvTaxPeriod provTaxPeriod = DatabaseSelector.SelectProvTaxPeriod(db, provHeader.ProvTaxPeriodID);
            // Values for every header in the tax year are fetched once. The subset for this header
            // feeds the income rows, while the full list supplies each exported header's value
            // list and the royalty period loop.
            List<ProvHeaderValue> taxYearProvHeaderValues = FetchHelper.SelectProvHeaderValuesForProvTaxYear(db, provTaxPeriod.ProvTaxYearID);
            List<ProvHeaderValue> provHeaderValues = EnumerableFilter.FilterByProvHeader(taxYearProvHeaderValues, provHeaderID);
            // Custom columns are ordered by Sequence so they appear left to right in that order.
            // Sequence, as a string, names the grid column and keys totalCustom and
            // totalCustomRoyalty, so it must be unique within the header, because Dictionary.Add
            // throws on a duplicate key.
            List<ProvHeaderCol> provHeaderCols = DatabaseSelector.SelectProvHeaderColsForProvHeader(db, provHeaderID).OrderBy(phc => phc.Sequence).ToList();
            List<ProvHeaderColValue> provHeaderColValues = FetchHelper.SelectProvHeaderColValuesForProvHeader(db, provHeaderID);
            // All estimation types give the rows of each block. The header's own types only decide
            // which rows count as selected, by matching on Code.
            List<ProvEstimationType> provEstimationTypes = DatabaseSelector.SelectAllProvEstimationTypes(db);
            List<ProvEstimationType> provHeaderProvEstimationTypes = FetchHelper.SelectProvEstimationTypesForProvHeader(db, provHeaderID);
            // The year-wide headers are used to pick one header for each period up to the selected
            // one. The period's own headers are exported in the "phl" list.
            List<ProvHeader> provHeaderTaxYearProvHeaders = FetchHelper.SelectProvHeadersForProvTaxYear(db, provTaxPeriod.ProvTaxYearID);
            List<ProvHeader> provHeaderTaxPeriodProvHeaders = DatabaseSelector.SelectProvHeadersForProvTaxPeriod(db, provTaxPeriod.ProvTaxPeriodID);
            List<ProvTaxPeriod> provTaxPeriods = DatabaseSelector.SelectProvTaxPeriodsForTaxYear(db, provTaxPeriod.ProvTaxYearID);

            ProvTaxYear provTaxYear = DatabaseSelector.SelectProvTaxYear(db, provTaxPeriod.ProvTaxYearID);
            Company worksheetCompany = await DatabaseSelector.SelectCompany(db, provTaxYear.CompanyID);
            List<Group> ccCompanyGroups = await FetchHelper.SelectGroupsByCompany(db, worksheetCompany.CompanyID);

            List<CalculationState> allCalculationStates = DatabaseSelector.SelectAllCalculationStates(db);
            // The header's state name goes into the options. States for the other exported headers
            // are looked up from the same preloaded list.
            CalculationState worksheetCalculationState = EnumerableFilter.FilterItem(allCalculationStates, provHeader.CalculationStateID);
            CalculationState approvedCalculationState = EnumerableFilter.FilterByName(allCalculationStates, "Approved");

            // The calc header selected for this provisional header gives the tax period. That
            // period's end date picks the local and functional currencies, and the creation date
            // of its calc header decides whether royalty applies.
            CalcHeader latestApprovedCalcHeader = FetchHelper.SelectCalcHeaderEarliestPreviousApprovedByProvHeader(db, provHeaderID);
            TaxPeriod latestApprovedTaxPeriod = await DatabaseSelector.SelectTaxPeriod(db, latestApprovedCalcHeader.TaxPeriodId);
            CalcHeader latestCalcHeader = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, latestApprovedTaxPeriod.TaxPeriodID);

            // Local and functional currencies are taken as at the end of that tax period. AllowFC
            // in the options is true only when the two currency IDs differ.
            CompanyCurrency localCurrencyInfo = FetchHelper.SelectLC(db, worksheetCompany.CompanyID, latestApprovedTaxPeriod.EndDate);
            Currency localCurrency = DatabaseSelector.SelectCurrency(db, localCurrencyInfo.CurrencyID);
            CompanyCurrency functionalCurrencyInfo = FetchHelper.SelectFC(db, worksheetCompany.CompanyID, latestApprovedTaxPeriod.EndDate);
            Currency functionalCurrency = DatabaseSelector.SelectCurrency(db, functionalCurrencyInfo.CurrencyID);

            await GlobalLogic.FetchExchangeRate(db, latestApprovedTaxPeriod.TaxPeriodID, localCurrencyInfo.CurrencyID, functionalCurrencyInfo.CurrencyID);
            await CompanyLogic.IsFunctionalCurrencyHyperInflationary(db, worksheetCompany.CompanyID, latestApprovedTaxPeriod.StartDate);

            // The rendered workbook is fetched for calculation type "PH" and this header, for the
            // current user. The used rows of its hidden mapping worksheet are sent as "wcl" and
            // are also passed to GetMappingDisplayInfo for the estimated-tax-payable cell.
            RenderedWorkbookContainer rwc = await WorkbookCacheHelper.GetRenderedWorkbookByCalculationTypeAndIdAsync(db, "PH", provHeaderID, lockInfo.UserID);
            DevExpress.Spreadsheet.Worksheet headerMappingWorksheet = WorkbookUtils.GetHiddenMappingWorksheet(rwc.RenderedWorkbook);

            List<DevExpress.Spreadsheet.CellRange> mappingRows = WorkbookUtils.GetUsedRows(headerMappingWorksheet);
            List<WorksheetMapping> mappingList = DatabaseSelector.SelectWorksheetMappingsByCalculationTypeAndID(db, "PH", provHeaderID);

            List<CompanyIncomeCategory> companyIncomeCategories = FetchHelper.SelectIncomeCategoriesByProvHeader(db, provHeaderID);
            // IsRefined is nullable here. A category counts once it holds any value, true or
            // false.
            bool hasRefinedIncomeCategories = companyIncomeCategories.Any(cic => cic.IsRefined != null);
            // Royalty is allowed only when the manager check passes for the calc header's creation
            // date and the company has UseRoyalty set.
            bool allowRoyalty = await ManagerLogic.IsRoyaltyValid(db, latestCalcHeader.DateCreated) && worksheetCompany.UseRoyalty;

            List<ProvRTCGlobalValue> provRTCGlobalValues = FetchHelper.SelectProvRTCGlobalValuesForProvTaxYear(db, provTaxPeriod.ProvTaxYearID);
            List<ProvRTCGlobalValue> provRTCGlobalValuesForCurrentHeader = EnumerableFilter.FilterByProvHeader(provRTCGlobalValues, provHeaderID);

            // The royalty block needs all three conditions: royalty is allowed, at least one
            // income category has IsRefined set, and this header has royalty values. It also needs
            // UseCurrentYear, which is checked where the block is built.
            bool proceedWithRoyalty = allowRoyalty && hasRefinedIncomeCategories && provRTCGlobalValuesForCurrentHeader.Count > 0;

            // TBAvailable in the options is false when the latest trial balance has
            // CreatedByUserID 0, and true otherwise.
            MergedReport latestTrialBalance = await DatabaseSelector.SelectLatestTrialBalanceByCalculationTypeAndID(db, "PH", provHeaderID);

            // Walking from the end lets RemoveAt drop items without shifting the ones not yet
            // visited. Mappings whose item type starts with PH:PH_AA, PH:PH_BF or PH:PH_APB are
            // left out of both the exported "wml" list and the PH_ETP lookup further down.
            for (int row = mappingList.Count - 1; row >= 0; row--)
            {
                WorksheetMapping wm = mappingList[row];
                if (wm.ItemType.StartsWith("PH:PH_AA")
                    || wm.ItemType.StartsWith("PH:PH_BF")
                    || wm.ItemType.StartsWith("PH:PH_APB"))
                {
                    mappingList.RemoveAt(row);
                }
            }

            bool editable = false;
            // The role check sets editable. That flag then controls the lock query, the read-only
            // flag and style of every input cell, and the Editable flag of the shown header.
            editable = IsProvisionalEditable(db, provHeaderID, roles);
            bool lockedByMe = false;
            Lock lockInformation = null;
            User lockedByUser = null;
            // When details come back, the lock owner, the lock record and whether the current user
            // holds the lock are taken from them for the client lock object.
            AccessLogic.LockInfoDetails lockInfoDetails = await AccessLogic.GetLockInformation(db, editable, lockInfo);
            if (lockInfoDetails != null)
            {
                lockedByMe = lockInfoDetails.LockedByMe;
                lockInformation = lockInfoDetails.LockInformation;
                lockedByUser = lockInfoDetails.User;
            }

            // The default message is sent as the last item of the metadata list.
            MetaMessage metaMessage = new MetaMessage
            {
                Message = MetaMessage.Messages.Default
            };

            // percentageFormat is kept in its own variable because it is also passed to
            // GetMappingDisplayInfo for the payment cell.
            string percentageFormat = await GlobalLogic.CreatePercentageFormat(db);
            RenveFen.Data.CalcType calcType = new RenveFen.Data.CalcType
            {
                Value = "Provisional_Summary",
                NumberFormat = await GlobalLogic.CreateNumberFormat(db),
                PercentageFormat = percentageFormat,
                ExchangeRateFormat = await GlobalLogic.CreateExchangeRateFormat(db)
            };
            // The LockInfo text is looked up only when someone else holds the lock; for the
            // current user it stays empty. CopyFrom then fills the remaining fields from the lock
            // record.
            RenveFen.Data.Lock lockToClient = InitHelper.CopyFrom(new RenveFen.Data.Lock
            {
                UserName = string.Concat(lockedByUser.FirstName, " ", lockedByUser.LastName),
                LockInfo = lockedByMe ? string.Empty : await RenveFen.Logic.Global.LockLogic.GetLockInfo(db, lockInformation),
                LockExpiry = LockLogic.GetLockExpiry(lockInformation),
                LockedByMe = lockedByMe
            }, lockInformation);

            // For the title, a header with Sequence 1 gives "Prov - Summary - [CompanyName -
            // PeriodDescription]", and Sequence 3 gives "Prov - Summary (v3) - [CompanyName -
            // PeriodDescription]".
            GeneralCalcOptions options = new GeneralCalcOptions
            {
                Editable = editable,
                State = worksheetCalculationState.StateName,
                Title = string.Format("Prov - Summary{0} - [{1} - {2}]",
                    provHeader.Sequence == 1 ? string.Empty : string.Format(" (v{0})", provHeader.Sequence),
                    worksheetCompany.CompanyName,
                    provTaxPeriod.Description),
                TBAvailable = latestTrialBalance.CreatedByUserID == 0 ? false : true,

                NewFCValid = true,
                AllowFC = localCurrency.CurrencyID != functionalCurrency.CurrencyID,
                AllowRoyalty = allowRoyalty,
                RoyaltyAvailable = proceedWithRoyalty,
                IncludeReviewStage = worksheetCompany.IncludeReviewStage
            };

            // The exported tax period is the one from the selected calc header. The provisional
            // period is sent separately as exportProvTaxPeriod.
            RenveFen.Data.TaxPeriod exportTaxPeriod = InitHelper.CopyFrom(new RenveFen.Data.TaxPeriod(), latestApprovedTaxPeriod);
            RenveFen.Data.Company exportCompany = InitHelper.CopyFrom(new RenveFen.Data.Company(), worksheetCompany);
            // Every group of the worksheet company is copied into the "gl" list.
            XmlList ccg = F.Let(() => new XmlList("gl"), l =>
            {
                l.AddRange(ccCompanyGroups.Select(group => InitHelper.CopyFrom(new RenveFen.Data.Group(), group)));
            });
            RenveFen.Data.Currency localExportCurrency = InitHelper.CopyFrom(new RenveFen.Data.LocalCurrency(), localCurrency);
            RenveFen.Data.Currency functionalExportCurrency = InitHelper.CopyFrom(new RenveFen.Data.FunctionalCurrency(), functionalCurrency);
            RenveFen.Data.Workbook exportWorkbook = new RenveFen.Data.Workbook
            {
                ID = rwc.WorkbookId
            };
            // The client reads "wcl" as the used rows of the hidden mapping sheet, sent as WorkbookLogic.CreateWorkbookXML sends them.
            XmlList wcl = F.Let(() => new XmlList("wcl"), l => l.AddRange(mappingRows.Where(r => !WorkbookUtils.IsSpecialRowEmpty(r)).Select(r => new RenveFen.Data.WorksheetCell().CopyFrom(r))));
            // The mapping list sent as "wml" is the one already stripped of the PH_AA, PH_BF and
            // PH_APB items.
            XmlList exportWorkbookMappingList = F.Let(() => new XmlList("wml"), l => l.AddRange(mappingList.Select(wm => InitHelper.CopyFrom(new RenveFen.Data.WorksheetMapping(), wm))));
            // Each header of the period carries its own "phvl" value list, as WorkbookLogic.CreateWorkbookXML sends its header; the client reads both.
            // Editable is this screen's flag and is set on the header shown only (given nowhere for the period's other headers).
            XmlList exportProvHeaderList = F.Let(() => new XmlList("phl"), l => l.AddRange(provHeaderTaxPeriodProvHeaders.Select(ph =>
            {
                // Each header's state name comes from the preloaded states rather than a query per
                // header.
                RenveFen.Data.ProvHeader exportProvHeader = new RenveFen.Data.ProvHeader
                {
                    StateName = EnumerableFilter.FilterItem(allCalculationStates, ph.CalculationStateID).StateName,
                    Editable = ph.ProvHeaderID == provHeaderID && editable
                }.CopyFrom(ph);
                // The nested "phvl" list is filtered from the year-wide values by this exported
                // header's ID, so each header carries only its own values.
                exportProvHeader.Children.Add(F.Let(() => new XmlList("phvl"), phvl => EnumerableFilter.FilterByProvHeader(taxYearProvHeaderValues, ph.ProvHeaderID).ForEach(phv => phvl.Add(new RenveFen.Data.ProvHeaderValue().CopyFrom(phv)))));
                return exportProvHeader;
            })));

            // The header's latest open review request (the selector the built ProvHeader routes use) and that task's newest message (which message is given nowhere for the provisional), with sender/recipient names as TRRTCLogic's summary fills them; empty ones when there is none.
            TaskHeader lastReviewRequest = DatabaseSelector.SelectTaskHeadersProvSubmittedForReviewByProvHeader(db, provHeaderID).OrderByDescending(th => th.DateCreated).FirstOrDefault() ?? new TaskHeader();
            // With no review request, the empty TaskHeader's ID is used for the message lookup,
            // and an empty TaskMessage stands in when no message is found.
            TaskMessage lastTaskMessage = DatabaseSelector.SelectTaskMessagesByTaskHeader(db, lastReviewRequest.TaskHeaderID).OrderByDescending(tm => tm.DateCreated).FirstOrDefault() ?? new TaskMessage();
            RenveFen.Data.TaskHeader exportTaskHeader = InitHelper.CopyFrom(new RenveFen.Data.TaskHeader(), lastReviewRequest);
            // A review request without a sender is shown as sent by "RenveFen".
            if (lastReviewRequest.SenderID == null)
            {
                exportTaskHeader.SenderName = "RenveFen";
            }
            else
            {
                User sender = await DatabaseSelector.SelectUser(db, (int)lastReviewRequest.SenderID);
                exportTaskHeader.SenderName = $"{sender.FirstName} {sender.LastName}";
            }
            // Recipients are looked up by ID for both the request and its message. Full names are
            // built as first name, a space, then last name.
            User recipient = await DatabaseSelector.SelectUser(db, lastReviewRequest.RecipientID);
            exportTaskHeader.RecipientName = $"{recipient.FirstName} {recipient.LastName}";
            // The associated company is the tax year's company.
            exportTaskHeader.AssociatedCompanyID = provTaxYear.CompanyID;
            RenveFen.Data.TaskMessage exportTaskMessage = InitHelper.CopyFrom(new RenveFen.Data.TaskMessage(), lastTaskMessage);
            User messageRecipient = await DatabaseSelector.SelectUser(db, lastTaskMessage.RecipientID);
            exportTaskMessage.RecipientName = $"{messageRecipient.FirstName} {messageRecipient.LastName}";
            RenveFen.Data.ProvTaxPeriod exportProvTaxPeriod = InitHelper.CopyFrom(new RenveFen.Data.ProvTaxPeriod(), provTaxPeriod);
            RenveFen.Data.ProvTaxYear exportProvTaxYear = InitHelper.CopyFrom(new RenveFen.Data.ProvTaxYear(), provTaxYear);

            // Column order is Chooser and Item first. In current-year mode, five fixed amount
            // columns and one column per custom column (by Sequence) follow. Then comes
            // CurrentPayment, and last InEstimateChooser in current-year mode. Cells are placed by
            // name through ColumnIndex, and cells for the current-year columns are added only
            // inside UseCurrentYear branches.
            ColumnList columns = new ColumnList();
            int columnIndex = 0;
            columns.AddColumn<decimal>(columnIndex++, "Chooser", 25, Column.ColumnTypes.Normal, 25, 10);
            columns.AddColumn<string>(columnIndex++, "Item", 300, Column.ColumnTypes.Normal, 100, 100);
            if (provTaxYear.UseCurrentYear)
            {
                columns
                    .AddColumn<decimal>(columnIndex++, "TaxPayable", 100, Column.ColumnTypes.Normal, 100, 100)
                    .AddColumn<decimal>(columnIndex++, "CumulativePercentage", 100, Column.ColumnTypes.Normal, 100, 100)
                    .AddColumn<decimal>(columnIndex++, "EstimatedProvisional", 100, Column.ColumnTypes.Normal, 100, 100)
                    .AddColumn<decimal>(columnIndex++, "LessPaymentsMade", 100, Column.ColumnTypes.Normal, 100, 100)
                    .AddColumn<decimal>(columnIndex++, "LessRebates", 100, Column.ColumnTypes.Normal, 100, 100);

                foreach (ProvHeaderCol phc in provHeaderCols)
                {
                    // Each custom column carries a copy of its ProvHeaderCol as child data "d".
                    XmlList colData = new XmlList("d")
                    {
                        InitHelper.CopyFrom(new RenveFen.Data.ProvHeaderCol(), phc)
                    };
                    columns.AddColumn<decimal>(columnIndex++, phc.Sequence.ToString(), 100, Column.ColumnTypes.Normal, minWidth: 100, children: colData);
                }
            }
            columns.AddColumn<decimal>(columnIndex++, "CurrentPayment", 130, Column.ColumnTypes.Normal, 130, 130);
            if (provTaxYear.UseCurrentYear)
            {
                columns.AddColumn<decimal>(columnIndex++, "InEstimateChooser", 25, Column.ColumnTypes.Normal, 25, 10);
            }

            RowList rows = new RowList();
            CellList cells = new CellList();
            int rowIndex = 0;
            cells = new CellList();
            // The title row spans all columns (columns.Count) and ends with the payment due date,
            // formatted as a two-digit day, an abbreviated month and a four-digit year.
            cells.AddCell<string>(0, $"Provisional - Summary - [{worksheetCompany.CompanyName} - {provTaxPeriod.Description} - Payment Due By: {provTaxPeriod.PaymentDate.ToString("dd MMM yyyy")}]", StyleName.FooterHeading, columns.Count, readOnly: true);
            rows.AddRow(rowIndex++, readOnly: false, allowSelect: true, cells: cells);

            // This is a blank spacer row; every spacer below uses the same AddRow call with only
            // an index.
            rows.AddRow(rowIndex++);

            cells = new CellList();
            // The "Income Tax" section header spans all columns and has no cell type.
            cells.AddCell<string>(0, "Income Tax", StyleName.RowHeader, columns.Count, tagType: CellType.None);
            rows.AddRow(rowIndex++, allowSelect: true, cells: cells);

            // This is the column header row. Fixed headers carry negative tag values, and custom
            // column headers use the negated ProvHeaderColID. A header tag therefore stays
            // negative, while the value cells of the same column carry the positive ID.
            cells = new CellList();
            cells.AddCell<string>(columns.ColumnIndex("Chooser"), "Select", StyleName.ColumnHeader);
            cells.AddCell<string>(columns.ColumnIndex("Item"), "Estimated\nMethods", StyleName.ColumnHeader);
            if (provTaxYear.UseCurrentYear)
            {
                cells.AddCell<string>(columns.ColumnIndex("TaxPayable"), "Income tax\npayable", StyleName.ColumnHeader, tagType: CellType.TextWrapped, tagValue: -100);
                cells.AddCell<string>(columns.ColumnIndex("CumulativePercentage"), "Cumulative\npercentage\npayable", StyleName.ColumnHeader, tagType: CellType.TextWrapped, tagValue: -101);
                cells.AddCell<string>(columns.ColumnIndex("EstimatedProvisional"), "Estimated\nprovisional", StyleName.ColumnHeader, tagType: CellType.TextWrapped, tagValue: -102);
                cells.AddCell<string>(columns.ColumnIndex("LessPaymentsMade"), "Less provisional\npayments made", StyleName.ColumnHeader, tagType: CellType.TextWrapped, tagValue: -103);
                cells.AddCell<string>(columns.ColumnIndex("LessRebates"), "Less rebates", StyleName.ColumnHeader, tagType: CellType.TextWrapped, tagValue: -104);

                for (int index = 0; index < provHeaderCols.Count; index++)
                {
                    ProvHeaderCol phc = provHeaderCols[index];
                    cells.AddCell<string>(columns.ColumnIndex(phc.Sequence.ToString()), phc.Description, StyleName.ColumnHeader, tagType: CellType.TextWrapped, tagValue: phc.ProvHeaderColID * -1);
                }
            }
            cells.AddCell<string>(columns.ColumnIndex("CurrentPayment"), "Current provisional\npayment", StyleName.ColumnHeader, tagType: CellType.TextWrapped, tagValue: -401);
            if (provTaxYear.UseCurrentYear)
            {
                cells.AddCell<string>(columns.ColumnIndex("InEstimateChooser"), "Use in\nestimate", StyleName.ColumnHeader);
            }
            rows.AddRow(rowIndex++, allowSelect: true, cells: cells);

            // These are running totals over the estimation types. All of them except the maximum
            // take only rows whose UseInEstimate is set; the maximum takes every selected row.
            decimal estimatedMethodsCumulativeProvisional = 0, estimatedMethodsMaxTaxPayable = 0, estimatedMethodsEstimatedProvisionalTotal = 0, estimatedMethodsLessRebatesTotal = 0, estimatedMethodsLessPaymentsMadeTotal = 0;

            // There is one running total per custom column, keyed by the Sequence string and
            // summed over the rows used in the estimate.
            Dictionary<string, decimal> totalCustom = new Dictionary<string, decimal>();
            provHeaderCols.ForEach(phc => totalCustom.Add(phc.Sequence.ToString(), 0.0m));

            // included counts rows whose UseInEstimate is set, whether or not the type is selected
            // on the header. It is the divisor for every average in both blocks.
            int included = 0;
            decimal cumulativePercentage = 0.0m;

            List<ProvTaxPeriod> taxPeriods = new List<ProvTaxPeriod>();
            List<ProvHeader> provHeaders = new List<ProvHeader>();
            List<ProvRTCGlobalValue> rtcgvRows = new List<ProvRTCGlobalValue>();
            List<ProvHeaderValue> phvRows = new List<ProvHeaderValue>();
            List<CustColumnValueHelper> custColumnValues = new List<CustColumnValueHelper>();

            // This collapses the custom column values to one per column. The first value seen
            // fixes the section, and a later value replaces the stored value only when it is
            // larger: values 10, 40 and 25 for one column leave 40. That one value is then shown
            // on every estimation-type row for the column.
            foreach (ProvHeaderColValue colValue in provHeaderColValues)
            {
                CustColumnValueHelper cCustColumnValueHelper = custColumnValues.FirstOrDefault(pcv => pcv.columnID == colValue.ProvHeaderColID);
                if (cCustColumnValueHelper == null)
                {
                    cCustColumnValueHelper = new CustColumnValueHelper
                    {
                        columnID = colValue.ProvHeaderColID,
                        section = colValue.Section,
                        value = colValue.Value
                    };
                    custColumnValues.Add(cCustColumnValueHelper);
                }
                else
                {
                    if (cCustColumnValueHelper.value < colValue.Value)
                    {
                        cCustColumnValueHelper.value = colValue.Value;
                    }
                }
            }

            if (provTaxYear.UseCurrentYear)
            {
                // These are the periods up to and including the selected one, by DisplayDate,
                // newest first. The royalty block re-sorts them oldest first.
                taxPeriods = provTaxPeriods.OrderByDescending(pptp => pptp.DisplayDate).Where(pptp => pptp.DisplayDate <= provTaxPeriod.DisplayDate).ToList();
                // The sum already holds the selected period: earlier periods of 25 and 25 plus a
                // selected period of 50 give 100.
                cumulativePercentage = taxPeriods.Sum(pptp => pptp.Percentage);

                foreach (ProvTaxPeriod pptp in taxPeriods)
                {
                    // For each of these periods, the header FilterLatestByProvTaxPeriod returns is
                    // kept, and its royalty values and header values are gathered for the royalty
                    // period loop.
                    ProvHeader ph = EnumerableFilter.FilterLatestByProvTaxPeriod(provHeaderTaxYearProvHeaders, pptp.ProvTaxPeriodID);
                    provHeaders.Add(ph);
                    rtcgvRows.AddRange(EnumerableFilter.FilterByProvHeader(provRTCGlobalValues, ph.ProvHeaderID));
                    phvRows.AddRange(EnumerableFilter.FilterByProvHeader(taxYearProvHeaderValues, ph.ProvHeaderID));
                }

                // Each estimation type gets one spacer row and one data row, whether or not it is
                // selected on the header.
                foreach (ProvEstimationType pet in provEstimationTypes)
                {
                    // isIncluded means the type is selected on this header, matched by Code. It
                    // drives the selection tick, the row style, whether the custom cells are
                    // editable and whether the accrual can set the maximum.
                    bool isIncluded = provHeaderProvEstimationTypes.Any(phpet => phpet.Code == pet.Code);
                    string petCode = $"PH_{pet.Code}";
                    // The row's cell type is parsed from "PH_" plus the type's code, so it follows
                    // the type's code.
                    CellType petType = MiscUtils.ParseAsEnum<CellType>(petCode);
                    // This header's value for the type supplies the accrual, the rebate, the
                    // provisional value and the use-in-estimate flag.
                    ProvHeaderValue phvRow = EnumerableFilter.FilterByProvEstimationType(provHeaderValues, pet.ProvEstimationTypeID);
                    bool _UseInEstimate = phvRow.UseInEstimate;
                    if (_UseInEstimate)
                    {
                        included++;
                    }
                    rows.AddRow(rowIndex++);

                    cells = new CellList();
                    // The selection tick carries the header ID as its tag value and is read-only
                    // when the screen is not editable.
                    cells.AddCell<bool>(columns.ColumnIndex("Chooser"), isIncluded, isIncluded ? StyleName.Selected : StyleName.Empty, tagType: petType, tagValue: provHeader.ProvHeaderID, readOnly: !editable);
                    cells.AddCell<string>(columns.ColumnIndex("Item"), pet.Description, isIncluded ? StyleName.AltRow1 : StyleName.Row1);
                    cells.AddCell<decimal>(columns.ColumnIndex("TaxPayable"), Math.Round(phvRow.AccrualValue, taxDPs), StyleName.TableBackground, tagType: CellType.Number, readOnly: true);
                    if (isIncluded)
                    {
                        if (_UseInEstimate)
                        {
                            // Only rows that are both selected and used add to the accrual total,
                            // while the maximum ignores the use flag. With two selected rows of
                            // 1000 and 2000 where only the first is used, the total is 1000 and
                            // the maximum is 2000.
                            estimatedMethodsCumulativeProvisional += phvRow.AccrualValue;
                        }
                        if (phvRow.AccrualValue > estimatedMethodsMaxTaxPayable)
                        {
                            estimatedMethodsMaxTaxPayable = phvRow.AccrualValue;
                        }
                    }
                    cells.AddCell<decimal>(columns.ColumnIndex("CumulativePercentage"), Math.Round(cumulativePercentage, percentageDPs), StyleName.TableBackground, tagType: CellType.Number, readOnly: true);
                    // This is the estimate for the period so far: an accrual of 2000 at a
                    // cumulative 50 gives 2000 * 50 / 100 = 1000. It is rounded only for display;
                    // the unrounded value goes into the total.
                    decimal estimatedProvisional = phvRow.AccrualValue * cumulativePercentage / 100;
                    cells.AddCell<decimal>(columns.ColumnIndex("EstimatedProvisional"), Math.Round(estimatedProvisional, taxDPs), StyleName.TableBackground, tagType: CellType.Number, readOnly: true);
                    if (_UseInEstimate)
                    {
                        estimatedMethodsEstimatedProvisionalTotal += estimatedProvisional;
                    }
                    // Payments made is the sum of EstimatedTaxPayable over the headers gathered
                    // above, one per period up to the selected one, so the same figure appears on
                    // every row. It is shown negated and added to the total unnegated.
                    decimal lastApprovedTaxPayable = provHeaders.Sum(pph => pph.EstimatedTaxPayable);
                    cells.AddCell<decimal>(columns.ColumnIndex("LessPaymentsMade"), Math.Round(-1 * lastApprovedTaxPayable, taxDPs), StyleName.TableBackground, tagType: CellType.Number, readOnly: true);
                    if (_UseInEstimate)
                    {
                        estimatedMethodsLessPaymentsMadeTotal += lastApprovedTaxPayable;
                    }
                    cells.AddCell<decimal>(columns.ColumnIndex("LessRebates"), Math.Round(phvRow.RebateValue, taxDPs), StyleName.TableBackground, tagType: CellType.Number, readOnly: true);
                    if (_UseInEstimate)
                    {
                        estimatedMethodsLessRebatesTotal += phvRow.RebateValue;
                    }

                    // Custom column cells show the column's largest stored value and are editable
                    // only when the screen is editable and the type is selected. Their tag type
                    // and tag value, the row's cell type and the column ID, identify the cell when
                    // an edit is posted.
                    for (int index = 0; index < provHeaderCols.Count; index++)
                    {
                        ProvHeaderCol phc = provHeaderCols[index];
                        decimal colValue = 0.0m;
                        CustColumnValueHelper cCustColumnValueHelper = custColumnValues.FirstOrDefault(pcv => pcv.columnID == phc.ProvHeaderColID);
                        if (cCustColumnValueHelper != null)
                        {
                            colValue = cCustColumnValueHelper.value;
                        }
                        bool fields = !isIncluded;
                        StyleName customColumnStyleName = editable == true && !fields ? StyleName.InputBackground : StyleName.TableBackground;
                        cells.AddCell<decimal>(columns.ColumnIndex(phc.Sequence.ToString()), Math.Round(colValue, taxDPs), customColumnStyleName, readOnly: !editable || fields, tagType: petType, tagValue: phc.ProvHeaderColID);
                        if (_UseInEstimate)
                        {
                            totalCustom[phc.Sequence.ToString()] += colValue;
                        }
                    }

                    // The current payment is the stored provisional value, shown unrounded and
                    // highlighted when the row is used in the estimate.
                    cells.AddCell<decimal>(columns.ColumnIndex("CurrentPayment"), phvRow.ProvisionalValue, _UseInEstimate ? StyleName.InfoBackground : StyleName.TableBackground, tagType: CellType.Number, readOnly: true);
                    // The use-in-estimate tick can change only on selected types of an editable
                    // screen; like the selection tick, it carries the header ID.
                    cells.AddCell<bool>(columns.ColumnIndex("InEstimateChooser"), _UseInEstimate, _UseInEstimate ? StyleName.Selected : StyleName.Empty, tagType: petType, tagValue: provHeader.ProvHeaderID, readOnly: !(editable && isIncluded));

                    // The row carries a copy of its estimation type as local data, next to its
                    // "PH_"-plus-code tag.
                    LocalData _LocalData = new LocalData
                    (
                        InitHelper.CopyFrom(new RenveFen.Data.ProvEstimationType(), pet)
                    );

                    rows.AddRow(rowIndex++, allowSelect: true, tag: petCode, cells: cells, children: new IXmlGenerator[] { _LocalData });
                }
            }

            rows.AddRow(rowIndex++);
            decimal estimatedMethodsCumulativeProvisionalAvg = 0.0m, estimatedMethodsEstimatedProvisionalAvg = 0.0m, estimatedMethodsLessRebatesAvg = 0.0m, estimatedMethodsLessPaymentsMadeAvg = 0.0m;
            // The averages divide by included. With no row used, every average is zero, since
            // decimal division by zero throws.
            if (included == 0)
            {
                estimatedMethodsCumulativeProvisionalAvg = 0.0m;
                estimatedMethodsEstimatedProvisionalAvg = 0.0m;
                estimatedMethodsLessRebatesAvg = 0.0m;
                estimatedMethodsLessPaymentsMadeAvg = 0.0m;
            }
            else
            {
                // For example, two used rows with estimates of 500 and 1000 give an estimated
                // provisional average of 750.
                estimatedMethodsCumulativeProvisionalAvg = estimatedMethodsCumulativeProvisional / included;
                estimatedMethodsEstimatedProvisionalAvg = estimatedMethodsEstimatedProvisionalTotal / included;
                estimatedMethodsLessRebatesAvg = estimatedMethodsLessRebatesTotal / included;
                estimatedMethodsLessPaymentsMadeAvg = estimatedMethodsLessPaymentsMadeTotal / included;
            }

            cells = new CellList();
            // The estimated-tax-payable row is always added. Outside current-year mode it holds
            // only the label and the current payment.
            cells.AddCell<string>(columns.ColumnIndex("Item"), "Estimated tax payable", StyleName.Row1, tagType: CellType.PH_ETP);
            if (provTaxYear.UseCurrentYear)
            {
                cells.AddCell<decimal>(columns.ColumnIndex("TaxPayable"), Math.Round(estimatedMethodsCumulativeProvisionalAvg, taxDPs), StyleName.HighlightBackground, tagType: CellType.Number, readOnly: true);
                cells.AddCell<decimal>(columns.ColumnIndex("EstimatedProvisional"), Math.Round(estimatedMethodsEstimatedProvisionalAvg, taxDPs), StyleName.HighlightBackground, tagType: CellType.Number, readOnly: true);
                cells.AddCell<decimal>(columns.ColumnIndex("LessPaymentsMade"), Math.Round(-1 * estimatedMethodsLessPaymentsMadeAvg, taxDPs), StyleName.HighlightBackground, tagType: CellType.Number, readOnly: true);
                cells.AddCell<decimal>(columns.ColumnIndex("LessRebates"), Math.Round(estimatedMethodsLessRebatesAvg, taxDPs), StyleName.HighlightBackground, tagType: CellType.Number, readOnly: true);

                // Custom column averages use the same divisor: a total of 90 over 3 used rows
                // shows 30.
                for (int index = 0; index < provHeaderCols.Count; index++)
                {
                    ProvHeaderCol phc = provHeaderCols[index];
                    decimal colValue = totalCustom[phc.Sequence.ToString()];
                    if (included == 0)
                    {
                        colValue = 0.0m;
                    }
                    else
                    {
                        colValue = colValue / included;
                    }
                    cells.AddCell<decimal>(columns.ColumnIndex(phc.Sequence.ToString()), Math.Round(colValue, taxDPs), StyleName.HighlightBackground, tagType: CellType.Number, readOnly: true);
                }
            }

            // Current-year mode starts the payment cell on the warning style and the other mode on
            // the input style; a penalty overrides both.
            StyleName currentPaymentStyleName = provTaxYear.UseCurrentYear ? StyleName.WarnBackground : StyleName.InputBackground;
            bool hasUnderestimatePenalty = false;
            if (provTaxPeriod.HasUnderestimatePenalty)
            {
                // The penalty applies when the average accrual of used rows falls below the
                // maximum accrual less the penalty range percentage. A maximum of 2000 with a
                // range of 20 gives 2000 * 80 / 100 = 1600, so an average of 1500 turns the cell
                // to ErrorBackground. If the threshold is null, the lifted comparison is false and
                // no penalty is set.
                decimal? penaltyThreshold = estimatedMethodsMaxTaxPayable * (100 - provTaxPeriod.PenaltyRange) / 100;
                if (estimatedMethodsCumulativeProvisionalAvg < penaltyThreshold)
                {
                    hasUnderestimatePenalty = true;
                }
            }
            if (hasUnderestimatePenalty)
            {
                currentPaymentStyleName = StyleName.ErrorBackground;
            }
            // The PH_ETP mapping for this header decides whether the payment cell shows a workbook
            // formula. The editable flag passed in is true only outside current-year mode on an
            // editable screen.
            WorksheetMapping wmapping = EnumerableFilter.FilterDetail(mappingList, "PH", "PH_ETP", provHeaderID);
            (bool isFormula, bool cellReadOnly, StyleName cellStyleName, string cellFormula, string cellToolTip) mappingDisplayInfo = GlobalLogic.GetMappingDisplayInfo(!provTaxYear.UseCurrentYear && editable, currentPaymentStyleName, null, wmapping, mappingRows, percentageFormat);
            // The value cell is tagged EstimatedTaxPayable: the client posts an edit of a cell so tagged to ProvHeader/UpdateEstimatedTaxPayable (any other tag goes to UpdateProvHeaderColValue).
            if (mappingDisplayInfo.isFormula)
            {
                // With a formula, the read-only flag and style come from the mapping, and the
                // formula text and tooltip are attached to the cell.
                cells.AddCell<decimal>(columns.ColumnIndex("CurrentPayment"), provHeader.EstimatedTaxPayable, mappingDisplayInfo.cellStyleName, tagType: CellType.EstimatedTaxPayable, tagValue: provHeaderID, readOnly: mappingDisplayInfo.cellReadOnly, toolTip: mappingDisplayInfo.cellToolTip, indicatorText: mappingDisplayInfo.cellFormula);
            }
            else
            {
                // Without a formula, the cell is editable only outside current-year mode on an
                // editable screen. It shows the header's stored EstimatedTaxPayable, not the
                // computed averages.
                cells.AddCell<decimal>(columns.ColumnIndex("CurrentPayment"), provHeader.EstimatedTaxPayable, currentPaymentStyleName, readOnly: provTaxYear.UseCurrentYear || !editable, tagType: CellType.EstimatedTaxPayable, tagValue: provHeaderID);
            }
            rows.AddRow(rowIndex++, allowSelect: true, cells: cells, tag: "PH_ETP");
            List<decimal> estimatedMethodsRoyalties = new List<decimal>();
            // The royalty block reuses the income block's columns. It has no selection ticks,
            // leaves the rebates column as a blank header and puts no data in it.
            if (proceedWithRoyalty && provTaxYear.UseCurrentYear)
            {
                rows.AddRow(rowIndex++);

                cells = new CellList();
                cells.AddCell<string>(0, "Royalty Tax", StyleName.RowHeader, columns.Count, tagType: CellType.None);
                rows.AddRow(rowIndex++, allowSelect: true, cells: cells);

                cells = new CellList();
                cells.AddCell<string>(columns.ColumnIndex("Item"), "Estimated\nMethods", StyleName.ColumnHeader);
                cells.AddCell<string>(columns.ColumnIndex("TaxPayable"), "Royalty tax\npayable", StyleName.ColumnHeader, tagType: CellType.TextWrapped, tagValue: -700);
                cells.AddCell<string>(columns.ColumnIndex("CumulativePercentage"), "Cumulative\npercentage\npayable", StyleName.ColumnHeader, tagType: CellType.TextWrapped, tagValue: -701);
                cells.AddCell<string>(columns.ColumnIndex("EstimatedProvisional"), "Estimated\nprovisional", StyleName.ColumnHeader, tagType: CellType.TextWrapped, tagValue: -702);
                cells.AddCell<string>(columns.ColumnIndex("LessPaymentsMade"), "Less royalty\nprovisional\npayments made", StyleName.ColumnHeader, tagType: CellType.TextWrapped, tagValue: -703);
                cells.AddCell<string>(columns.ColumnIndex("LessRebates"), "", StyleName.ColumnHeader);

                for (int index = 0; index < provHeaderCols.Count; index++)
                {
                    ProvHeaderCol phc = provHeaderCols[index];
                    cells.AddCell<string>(columns.ColumnIndex(phc.Sequence.ToString()), phc.Description, StyleName.ColumnHeader, tagType: CellType.TextWrapped, tagValue: phc.ProvHeaderColID * -1);
                }
                cells.AddCell<string>(columns.ColumnIndex("CurrentPayment"), "Current royalty\npayment", StyleName.ColumnHeader, tagType: CellType.TextWrapped, tagValue: -1001);
                rows.AddRow(rowIndex++, allowSelect: true, cells: cells);

                // totalPayableValue sums the royalty payable of selected, used rows.
                // feePayableValue sums the estimates of used rows. The payments-made total sums,
                // over used rows, the royalty due for earlier periods.
                decimal totalPayableValue = 0, feePayableValue = 0, estimatedMethodsLessRoyaltyPaymentsMadeTotal = 0;
                Dictionary<string, decimal> totalCustomRoyalty = new Dictionary<string, decimal>();
                provHeaderCols.ForEach(phc => totalCustomRoyalty.Add(phc.Sequence.ToString(), 0.0m));

                decimal periodRoyaltyTaxPayable = 0.0m, lastApprovedRoyaltyTaxPayable = 0.0m;

                // Cumulative percentage
                decimal cumulativePercentageRoyalty = 0.0m;
                // Loop through all tax periods
                taxPeriods = taxPeriods.OrderBy(pptp => pptp.DisplayDate).ToList();
                // This walks the periods oldest first to rebuild the royalty already due. Each
                // pass first banks the previous period's amount, then adds this period's
                // percentage to the cumulative one, then computes this period's amount.
                foreach (ProvTaxPeriod pptp in taxPeriods)
                {
                    lastApprovedRoyaltyTaxPayable += periodRoyaltyTaxPayable;
                    cumulativePercentageRoyalty += pptp.Percentage;

                    ProvHeader ph = EnumerableFilter.FilterLatestByProvTaxPeriod(provHeaders, pptp.ProvTaxPeriodID);
                    decimal royaltyPercentage = 0.0m;
                    List<ProvHeaderValue> estimateMethodsAfterCurrent = EnumerableFilter.FilterByProvHeader(phvRows, ph.ProvHeaderID);
                    int phCount = estimateMethodsAfterCurrent.Count(phv => phv.UseInEstimate);
                    foreach (ProvRTCGlobalValue rtcgv in EnumerableFilter.FilterByProvHeader(rtcgvRows, ph.ProvHeaderID))
                    {
                        if (EnumerableFilter.FilterByProvEstimationType(estimateMethodsAfterCurrent, rtcgv.ProvEstimationTypeID).UseInEstimate)
                        {
                            // For each royalty value whose type is used on that period's header,
                            // refined plus unrefined royalty is scaled by the cumulative
                            // percentage. The sum is averaged over that header's used values,
                            // rounded, floored at zero and then reduced by the banked amount.
                            royaltyPercentage += (rtcgv.RoyaltyRefined + rtcgv.RoyaltyUnrefined) * cumulativePercentageRoyalty / 100;
                        }
                    }
                    if (phCount != 0)
                    {
                        royaltyPercentage = Math.Round(royaltyPercentage / phCount, taxDPs);
                    }
                    if (royaltyPercentage < decimal.Zero)
                    {
                        royaltyPercentage = decimal.Zero;
                    }

                    // With two periods of 50 and one used method of 1000, the first period gives
                    // 500 - 0 = 500. The second banks 500 and gives 1000 - 500 = 500.
                    royaltyPercentage -= lastApprovedRoyaltyTaxPayable;
                    periodRoyaltyTaxPayable = royaltyPercentage;
                }
                // This banks the selected period's amount as well, so the figure covers every
                // period up to and including it; in the example it becomes 1000. It is the
                // payments-made figure on each royalty row.
                lastApprovedRoyaltyTaxPayable += periodRoyaltyTaxPayable;

                decimal estimatedMethodsLessRoyaltyRebatesTotal = 0.0m, maxRoyaltyTaxPayable = 0.0m, currentRoyaltyPaymentTotal = 0.0m;
                Dictionary<string, decimal> maxRTCValues = new Dictionary<string, decimal>();
                foreach (ProvEstimationType pet in provEstimationTypes)
                {
                    bool isIncluded = provHeaderProvEstimationTypes.Any(phpet => phpet.Code == pet.Code);
                    string petCode = string.Concat("PH_", pet.Code, "_R");
                    CellType petType = MiscUtils.ParseAsEnum<CellType>(petCode);
                    // Royalty rows read this header's royalty value and this header's
                    // use-in-estimate flag for each type.
                    ProvRTCGlobalValue rtcgv = EnumerableFilter.FilterByProvEstimationType(provRTCGlobalValuesForCurrentHeader, pet.ProvEstimationTypeID);
                    bool _UseInEstimate = EnumerableFilter.FilterByProvEstimationType(provHeaderValues, pet.ProvEstimationTypeID).UseInEstimate;

                    rows.AddRow(rowIndex++);

                    cells = new CellList();
                    cells.AddCell<string>(columns.ColumnIndex("Item"), pet.Description, isIncluded ? StyleName.AltRow1 : StyleName.Row1, tagType: petType);
                    // Royalty payable for a type is refined plus unrefined royalty. Selected rows
                    // can set the maximum for the penalty check, and rows that are both selected
                    // and used add to the total.
                    decimal roycntax = rtcgv.RoyaltyRefined + rtcgv.RoyaltyUnrefined;

                    cells.AddCell<decimal>(columns.ColumnIndex("TaxPayable"), Math.Round(roycntax, taxDPs), StyleName.TableBackground, tagType: CellType.Number, readOnly: true);
                    if (isIncluded)
                    {
                        if (_UseInEstimate)
                        {
                            totalPayableValue += roycntax;
                        }
                        if (roycntax > maxRoyaltyTaxPayable)
                        {
                            maxRoyaltyTaxPayable = roycntax;
                        }
                    }
                    // The cumulative percentage comes from the income block, so royalty estimates
                    // use the same share: 1000 at 100 gives 1000.
                    cells.AddCell<decimal>(columns.ColumnIndex("CumulativePercentage"), Math.Round(cumulativePercentage, percentageDPs), StyleName.TableBackground, tagType: CellType.Number, readOnly: true);
                    decimal estimatedProvisional = roycntax * cumulativePercentage / 100;

                    cells.AddCell<decimal>(columns.ColumnIndex("EstimatedProvisional"), Math.Round(estimatedProvisional, taxDPs), StyleName.TableBackground, tagType: CellType.Number, readOnly: true);
                    if (_UseInEstimate)
                    {
                        feePayableValue += estimatedProvisional;
                    }
                    cells.AddCell<decimal>(columns.ColumnIndex("LessPaymentsMade"), Math.Round(-1 * lastApprovedRoyaltyTaxPayable, taxDPs), StyleName.TableBackground, tagType: CellType.Number, readOnly: true);
                    if (_UseInEstimate)
                    {
                        estimatedMethodsLessRoyaltyPaymentsMadeTotal += lastApprovedRoyaltyTaxPayable;
                    }

                    // The type's current royalty payment starts as its estimate less the royalty
                    // already due, floored at zero: 1000 less 1000 gives 0. Custom column values
                    // of selected types are then added, so a custom 50 gives a payment of 50.
                    maxRTCValues[pet.Code] = estimatedProvisional - lastApprovedRoyaltyTaxPayable;
                    if (maxRTCValues[pet.Code] < decimal.Zero)
                    {
                        maxRTCValues[pet.Code] = decimal.Zero;
                    }
                    if (_UseInEstimate)
                    {
                        estimatedMethodsLessRoyaltyRebatesTotal += maxRTCValues[pet.Code];
                    }

                    for (int index = 0; index < provHeaderCols.Count; index++)
                    {
                        ProvHeaderCol phc = provHeaderCols[index];
                        // estimatedMethodsRoyalties gets one entry per custom column per type, and
                        // selected types overwrite the entry at the column's index with the column
                        // value.
                        estimatedMethodsRoyalties.Add(0.0m);
                        decimal colValue = 0.0m;
                        CustColumnValueHelper cCustColumnValueHelper = custColumnValues.FirstOrDefault(pcv => pcv.columnID == phc.ProvHeaderColID);
                        if (cCustColumnValueHelper != null)
                        {
                            colValue = cCustColumnValueHelper.value;
                        }

                        bool fields = !isIncluded;
                        StyleName customColumnStyleName = editable == true && !fields ? StyleName.InputBackground : StyleName.TableBackground;
                        cells.AddCell<decimal>(columns.ColumnIndex(phc.Sequence.ToString()), Math.Round(colValue, taxDPs), customColumnStyleName, readOnly: !editable || fields, tagType: petType, tagValue: phc.ProvHeaderColID);
                        // Royalty custom totals take selected rows, not used ones, while the
                        // average below still divides by included.
                        if (isIncluded)
                        {
                            totalCustomRoyalty[phc.Sequence.ToString()] += colValue;
                            estimatedMethodsRoyalties[index] = colValue;
                        }
                        if (isIncluded)
                        {
                            maxRTCValues[pet.Code] += colValue;
                        }
                    }

                    // The payment is rounded to taxDPs and floored at zero. For used rows it is
                    // added to the total that gives the block's average payment.
                    decimal estimatedProvisionalRoyalty = Math.Round(maxRTCValues[pet.Code], taxDPs); // rounded
                    if (estimatedProvisionalRoyalty < decimal.Zero)
                    {
                        estimatedProvisionalRoyalty = decimal.Zero;
                    }
                    if (_UseInEstimate)
                    {
                        currentRoyaltyPaymentTotal += estimatedProvisionalRoyalty;
                    }
                    cells.AddCell<decimal>(columns.ColumnIndex("CurrentPayment"), estimatedProvisionalRoyalty, _UseInEstimate ? StyleName.InfoBackground : StyleName.TableBackground, tagType: CellType.Number, readOnly: true);
                    // Royalty rows are tagged "PH_" plus the code plus "_R" and placed in the
                    // "Royalties" section.
                    rows.AddRow(rowIndex++, allowSelect: true, cells: cells, tag: petCode, section: "Royalties");
                }
                rows.AddRow(rowIndex++);
                decimal feesEstCumulativeProvisionalAvg = 0.0m, feesMaxEstCumulativeProvisionalAvg = 0.0m, feesMaxEstLessPaymentsMadeAvg = 0.0m;
                // The royalty averages share the income block's divisor, the number of this
                // header's types used in the estimate.
                if (included == 0)
                {
                    feesEstCumulativeProvisionalAvg = 0.0m;
                    feesMaxEstCumulativeProvisionalAvg = 0.0m;
                    feesMaxEstLessPaymentsMadeAvg = 0.0m;
                    estimatedMethodsLessRoyaltyRebatesTotal = 0.0m;
                }
                else
                {
                    feesEstCumulativeProvisionalAvg = totalPayableValue / included;
                    feesMaxEstCumulativeProvisionalAvg = feePayableValue / included;
                    feesMaxEstLessPaymentsMadeAvg = estimatedMethodsLessRoyaltyPaymentsMadeTotal / included;
                    estimatedMethodsLessRoyaltyRebatesTotal = estimatedMethodsLessRoyaltyRebatesTotal / included;
                }

                cells = new CellList();
                cells.AddCell<string>(columns.ColumnIndex("Item"), "Estimated tax payable", StyleName.Row1, tagType: CellType.PH_ETP);
                cells.AddCell<decimal>(columns.ColumnIndex("TaxPayable"), Math.Round(feesEstCumulativeProvisionalAvg, taxDPs), StyleName.HighlightBackground, tagType: CellType.Number, readOnly: true);
                cells.AddCell<decimal>(columns.ColumnIndex("EstimatedProvisional"), Math.Round(feesMaxEstCumulativeProvisionalAvg, taxDPs), StyleName.HighlightBackground, tagType: CellType.Number, readOnly: true);
                cells.AddCell<decimal>(columns.ColumnIndex("LessPaymentsMade"), Math.Round(-1 * feesMaxEstLessPaymentsMadeAvg, taxDPs), StyleName.HighlightBackground, tagType: CellType.Number, readOnly: true);

                for (int index = 0; index < provHeaderCols.Count; index++)
                {
                    ProvHeaderCol phc = provHeaderCols[index];
                    decimal colValue = totalCustomRoyalty[phc.Sequence.ToString()];
                    if (included == 0)
                    {
                        colValue = 0.0m;
                    }
                    else
                    {
                        colValue = colValue / included;
                    }
                    cells.AddCell<decimal>(columns.ColumnIndex(phc.Sequence.ToString()), Math.Round(colValue, taxDPs), StyleName.HighlightBackground, tagType: CellType.Number, readOnly: true);
                }
                if (estimatedMethodsLessRoyaltyRebatesTotal < decimal.Zero)
                {
                    estimatedMethodsLessRoyaltyRebatesTotal = decimal.Zero;
                }

                // The summary row's royalty payment is the average of the used rows' rounded
                // payments. It is read-only and carries no EstimatedTaxPayable tag.
                decimal maxAvg = 0.0m;
                if (included > 0)
                {
                    maxAvg = currentRoyaltyPaymentTotal / included;
                }

                currentPaymentStyleName = provTaxYear.UseCurrentYear ? StyleName.WarnBackground : StyleName.InputBackground;
                hasUnderestimatePenalty = false;
                // This is the same penalty rule as the income block, applied to the maximum
                // royalty payable and the average royalty payable.
                if (provTaxPeriod.HasUnderestimatePenalty)
                {
                    decimal? royaltyPenaltyThreshold = maxRoyaltyTaxPayable * (100 - provTaxPeriod.PenaltyRange) / 100;
                    if (feesEstCumulativeProvisionalAvg < royaltyPenaltyThreshold)
                    {
                        hasUnderestimatePenalty = true;
                    }
                }
                if (hasUnderestimatePenalty)
                {
                    currentPaymentStyleName = StyleName.ErrorBackground;
                }
                cells.AddCell<decimal>(columns.ColumnIndex("CurrentPayment"), maxAvg, currentPaymentStyleName, tagType: CellType.Number, readOnly: true);
                rows.AddRow(rowIndex++, allowSelect: true, cells: cells, tag: "PH_ETP", section: "Royalties");
            }

            // Rows and columns are sorted before packaging; their indices came from the running
            // counters in the order they were added.
            columns.Sort();
            rows.Sort();

            // Print headings cover the first two columns, Chooser and Item, and the first row, the
            // title.
            PrintData printData = new PrintData
            {
                HeadingColumns = 2,
                HeadingRows = 1
            };

            RenveFenStyleList styleList = await GlobalLogic.GetGlobalStyleList(db);
            // The metadata list "d" goes with the grid in this order. calcType gives the screen
            // name "Provisional_Summary" and the number, percentage and exchange-rate formats.
            XmlList d = new XmlList("d")
            {
                calcType,
                lockToClient,

                options,
                exportTaxPeriod,
                exportCompany,
                ccg,
                localExportCurrency,
                functionalExportCurrency,
                exportWorkbook,
                wcl,
                exportWorkbookMappingList,
                exportProvHeaderList,
                exportProvTaxPeriod,
                exportProvTaxYear,
                exportTaskHeader,
                exportTaskMessage,
                metaMessage
            };

            Grid grid = new Grid
            {
                PrintData = printData,
                Styles = styleList,
                Columns = columns,
                Rows = rows,
            };
            return new GridResult(d, grid);
        }

        /// <summary>
        /// One custom column's value as CreateProvSummaryXML keeps it: the column, the section of
        /// the first value seen and the largest value.
        /// </summary>
        private class CustColumnValueHelper
        {
            /// <summary>
            /// This is the custom column ID that matches values to grid columns.
            /// </summary>
            public int columnID;
            /// <summary>
            /// This is the section of the first value seen for the column; it is not updated later.
            /// </summary>
            public string section;
            /// <summary>
            /// This is the largest value seen for the column.
            /// </summary>
            public decimal value;
        }
        #endregion
    }
}
