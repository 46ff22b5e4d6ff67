/*
 * Builds the read-only journal viewer for one tax period and returns it as an XML metadata list
 * plus a grid. It first loads the calculation, company, period, currency, exchange-rate and lock
 * records, then picks one of four journal-item queries, keyed by journal grouping, from the showFC
 * flag and the royalty checks. Each grouping with a non-zero rounded debit total becomes a debit
 * row, a credit row and a bold type row, placed under a title row, a caption row and one
 * currency-code heading row. With showFC the grid gains functional-currency columns, and three
 * exchange-rate lines are attached in turn to the first rows written for groupings. All lookups
 * finish before the row loop, which reads the currencies, rates, decimal places and journal list
 * loaded earlier.
 */
namespace RenveFen.Logic
{
    #region Import .Net Namespaces

    using System;
    using System.Collections.Generic;
    using System.Data.Common;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Forms;

    using RenveFen.Data;
    using RenveFen.Data.CalcOptions;
    using RenveFen.Data.Grid;
    using RenveFen.Data.Helpers;
    using RenveFen.Framework;
    using RenveFen.Framework.Cache;
    using RenveFen.Framework.Model;
    using RenveFen.Framework.Model.Entities;
    using RenveFen.Logic.Global;
    using RenveFen.Utilities;
    using RenveFen.Logic.Calculations.Global;
    using RenveFen.Logic.Services;
    using RenveFen.Tracer.Serilog.Attributes;
    using User = RenveFen.Framework.Model.Entities.User;
    using Lock = RenveFen.Framework.Model.Entities.Lock;
    using ERItem = RenveFen.Framework.Model.Entities.ERItem;

    #endregion Import .Net Namespaces

    /// <summary>
    /// <para>Class JournalLogic - contains the logic for the Journal module</para>
    /// </summary>
    public static partial class JournalLogic
    {
        #region RETRIEVE METHODS - RESULTS

        /// <summary>
        /// Create Grid result.
        /// </summary>
        /// <param name="db">Database connection.</param>
        /// <param name="serverVersionInfoService">Server version info service.</param>
        /// <param name="taxPeriodID">Tax period identifier.</param>
        /// <param name="showFC">if set to <c>true</c> [show FC].</param>
        /// <param name="lockInfo">Calculation lock info.</param>
        /// <param name="roles">User roles.</param>
        /// <returns>Grid result.</returns>
        [LogAspect]
        public static async Task<GridResult> CreateViewerXML(
            IRenveFenDbContext db,
            IServerVersionInfoService serverVersionInfoService,
            int taxPeriodID,
            bool showFC,
            LockInfo lockInfo,
            params string[] roles)
        {
            // localDecimalPlaces is used only to round totals for the zero tests in the row loop,
            // so displayed amounts keep full precision; the exchange-rate places round the three
            // rates shown in FC mode.
            var localDecimalPlaces = await GlobalLogic.GetDecimalPlaces(db);
            var exchangeRateDecimalPlaces = await GlobalLogic.GetExchangeRateDecimalPlaces(db);

            // The calc header is the root lookup: its CompanyId, Id, DateCreated and
            // CalculationStateId feed most later queries, so it must be loaded before the company,
            // journal header and state.
            var calcHeader = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, taxPeriodID);
            var company = await DatabaseSelector.SelectCompany(db, calcHeader.CompanyId);
            var taxPeriod = await DatabaseSelector.SelectTaxPeriod(db, taxPeriodID);
            // SelectTaxYear keys on the period's TaxYearID, so it depends on the period loaded on
            // the line above.
            var taxYear = DatabaseSelector.SelectTaxYear(db, taxPeriod.TaxYearID);

            // The CTL header is found by tax period while the CTLOB header is found by company;
            // both are later passed together into one CTL object for the XML list.
            var ctlHeader = DatabaseSelector.SelectCTLHeaderByTaxPeriod(db, taxPeriodID);
            var ctlobHeader = DatabaseSelector.SelectCTLOBHeaderByCompany(db, calcHeader.CompanyId);

            // The journal header is keyed by the calculation Id rather than the tax period, and
            // its TaxJournalHeaderID selects every item query below.
            var journalHeader = DatabaseSelector.SelectTaxJournalHeaderByCalculation(db, calcHeader.Id);
            // DDT, DISBS and GLR headers are keyed by company and period; only the GLR header's id
            // is tested later, where a non-zero GLRHeaderID sets GLRAvailable.
            var ddtHeader = DatabaseSelector.SelectDDTHeaderByCompanyTaxPeriod(db, company.CompanyID, taxPeriodID);
            var disbsHeader = DatabaseSelector.SelectDISBSHeaderByCompanyTaxPeriod(db, company.CompanyID, taxPeriodID);
            var glrHeader = DatabaseSelector.SelectGLRHeaderByCompanyTaxPeriod(db, company.CompanyID, taxPeriodID);
            var calcState = DatabaseSelector.SelectCalculationState(db, calcHeader.CalculationStateId);

            // These groups serve twice: their count sets GroupsAvailable, and each one is copied
            // into the "gl" XML list.
            var royalties = await FetchHelper.SelectGroupsByCompany(db, calcHeader.CompanyId);
            var icList = FetchHelper.SelectIncomeCategoriesByCalculation(db, calcHeader.Id);
            // A category counts as refined when IsRefined has any value, true or false; an empty
            // category list gives false.
            var hasRefinedCategories = icList.Any(cic => cic.IsRefined.HasValue);

            // Royalty use needs both the manager check against the calculation's creation date and
            // the company flag, and royalty items are shown only when refined categories also
            // exist. Example: UseRoyalty true with no category having IsRefined set gives
            // useRoyalty true but allowRoyalties false, so a non-royalty query runs below while
            // AllowRoyalty is still true in the options.
            var useRoyalty = (await ManagerLogic.IsRoyaltyValid(db, calcHeader.DateCreated)) && company.UseRoyalty;
            var allowRoyalties = useRoyalty && hasRefinedCategories;
            // The empty dictionary is replaced in both branches; the four queries cover showFC
            // true or false crossed with allowRoyalties true or false.
            var data = new Dictionary<JournalGrouping, System.Collections.Generic.List<TaxJournalItem>>();
            if (showFC)
            {
                // FC mode uses the SelectAll item queries, taking the royalty-inclusive one only
                // when allowRoyalties is true.
                data =
                    allowRoyalties
                        ? FetchHelper.SelectAllTaxJournalItemsGroupedByHeader(
                            db,
                            journalHeader.TaxJournalHeaderID)
                        : FetchHelper.SelectAllNonRoyaltyTaxJournalItemsGroupedByHeader(
                            db,
                            journalHeader.TaxJournalHeaderID);
            }
            else
            {
                // Without FC the plain item queries are used, again taking the royalty-inclusive
                // one only when allowRoyalties is true.
                data =
                    allowRoyalties
                        ? FetchHelper.SelectTaxJournalItemsGroupedByHeader(
                            db,
                            journalHeader.TaxJournalHeaderID)
                        : FetchHelper.SelectNonRoyaltyTaxJournalItemsGroupedByHeader(
                            db,
                            journalHeader.TaxJournalHeaderID);
            }

            // allJournals is the lookup list that the row loop searches by each item's
            // CompanyJournalID to read its Code, so any journal whose items are added to data must
            // also be added here.
            var allJournals =
                DatabaseSelector.SelectCompanyJournalsByCompany(
                    db,
                    company.CompanyID);
            
            // This step runs only when the version service reports it applies to this tax period;
            // it remaps the loaded groupings and may add two more.
            if (serverVersionInfoService.IsOCIEquityChangeApplicableToAccrualCalculation(taxPeriod))
            {
                // Remapping works on data before the two new groupings are added, so the items
                // added below are not passed through this call.
                JournalAccounts.RemapJournalAccountsAndTypes(data);

                // The returned pair is deconstructed into one debit item and one credit item, each
                // carrying its own CompanyJournal.
                var fullOCIEquityJournals = await JournalLogic.CalculateFullEquityOciJournals(db, calcHeader.Id); 
                var (debitItem, creditItem) = fullOCIEquityJournals;

                // A calculation without the "CTC_Income_Recognised" group gives a null pair, which adds no journals.
                if (debitItem != null && creditItem != null)
                {
                    // These names are aliases for the same item objects; nothing is copied.
                    var debitItemRemappedJournal = debitItem;
                    var creditItemRemappedJournal = creditItem;

                    // Each added item gets its own grouping built from its company journal's
                    // description and DR and CR display text, holding a one-item list.
                    // Dictionary.Add throws ArgumentException if data already has a key equal to
                    // the new grouping.
                    data.Add(new JournalGrouping { JournalType = debitItemRemappedJournal.CompanyJournal.Description, DRJournal = debitItemRemappedJournal.CompanyJournal.DRDisplayText, CRJournal = debitItemRemappedJournal.CompanyJournal.CRDisplayText }, new System.Collections.Generic.List<TaxJournalItem> { debitItemRemappedJournal });
                    data.Add(new JournalGrouping { JournalType = creditItemRemappedJournal.CompanyJournal.Description, DRJournal = creditItemRemappedJournal.CompanyJournal.DRDisplayText, CRJournal = creditItemRemappedJournal.CompanyJournal.CRDisplayText }, new System.Collections.Generic.List<TaxJournalItem> { creditItemRemappedJournal });

                    // Adding both company journals here lets the totals loops find these items by
                    // CompanyJournalID and test their Code.
                    allJournals.Add(debitItemRemappedJournal.CompanyJournal);
                    allJournals.Add(creditItemRemappedJournal.CompanyJournal);
                }

            }

            // Local and functional currencies are resolved as at the period end date, then looked
            // up as currency records to get codes and ids.
            var lc = FetchHelper.SelectLC(db, company.CompanyID, taxPeriod.EndDate);
            var lcUsed = DatabaseSelector.SelectCurrency(db, lc.CurrencyID);

            var fc = FetchHelper.SelectFC(db, company.CompanyID, taxPeriod.EndDate);
            var fcUsed = DatabaseSelector.SelectCurrency(db, fc.CurrencyID);
            var noExchangeRate = false;
            // noExchangeRate is set by the fetch for this period and currency pair; in this method
            // it only decides which way round the pair labels are built.
            ERItem exchange = FetchHelper.FetchExchangeRate(db, taxPeriodID, lc.CurrencyID, fc.CurrencyID, out noExchangeRate);
            
            var localToFunctional = string.Empty;
            var functionalToLocal = string.Empty;

            // Example: local GBP and functional USD with a rate found give localToFunctional "GBP
            // / USD" and functionalToLocal "USD / GBP"; with noExchangeRate set the two strings
            // are swapped.
            if (!noExchangeRate)
            {
                localToFunctional = $"{lcUsed.CurrencyCode} / {fcUsed.CurrencyCode}";
                functionalToLocal = $"{fcUsed.CurrencyCode} / {lcUsed.CurrencyCode}";
            }
            else
            {
                localToFunctional = $"{fcUsed.CurrencyCode} / {lcUsed.CurrencyCode}";
                functionalToLocal = $"{lcUsed.CurrencyCode} / {fcUsed.CurrencyCode}";
            }

            // The functional-currency check uses the period start date; it sets NewFCValid and,
            // together with the currency comparison, AllowFC.
            var newFXAvailable = ((await ManagerLogic.IsFCValid(db, taxPeriod.StartDate)));

            // The cached rendered workbook is looked up by the "TP" type, the period id and the
            // requesting user's id, and only its WorkbookId is passed on.
            var workbookContainer =
                await WorkbookCacheHelper.GetRenderedWorkbookByCalculationTypeAndIdAsync(
                    db,
                    "TP",
                    taxPeriodID,
                    lockInfo.UserID);

            // CBC is available only when the manager check against the calculation creation date
            // passes and the company uses CBC.
            var cbcAvailable =
                (await ManagerLogic.IsCBCValid(db, calcHeader.DateCreated)) && company.UseCBC;

            // A non-zero GroupID on this record sets GroupCBCAvailable in the options.
            var grouping = DatabaseSelector.SelectGroupForCBC(db);

            // The latest trial balance matters only through CreatedByUserID: a non-zero value sets
            // TBAvailable.
            var lastTB =
                await DatabaseSelector.SelectLatestTrialBalanceByCalculationTypeAndID(
                    db,
                    "TP",
                    taxPeriodID);

            // The editable state for the caller's roles supplies CalculationDataLocked, used for
            // the lock lookup, and Reviewer, copied into the lock details.
            var cViewState =
                await CTCLogic.GetCalculationEditableState(
                    db,
                    calcHeader.Id,
                    roles);

            // lockVal is the inverse of the data-locked flag and is passed with the caller's lock
            // info to fetch the current lock holder.
            var lockVal = !cViewState.CalculationDataLocked;
            var ltDets =
                await AccessLogic.GetLockInformation(
                    db,
                    lockVal,
                    lockInfo);

            // These defaults stand when GetLockInformation returns null: not locked by the caller,
            // with no lock record and no owner.
            var isLocked = false;
            Lock calculationLock =
            null;
            User calculationLockOwner =
                null;

            // When lock details are returned, the caller-held flag, the lock record and the owning
            // user are taken from them.
            if (ltDets != null)
            {
                isLocked = ltDets.LockedByMe;
                calculationLock = ltDets.LockInformation;
                calculationLockOwner = ltDets.User;
            }

            // The calc type names this view "Journal" and carries number, percentage and
            // exchange-rate formats, each read by its own awaited call.
            var calcType =
                new CalcType
                {
                    Value = "Journal",
                    NumberFormat =
                        await GlobalLogic.CreateNumberFormat(db),
                    PercentageFormat =
                        await GlobalLogic.CreatePercentageFormat(db),
                    ExchangeRateFormat =
                        await GlobalLogic.CreateExchangeRateFormat(db)
                };

            // The owner's name is written as first and last name separated by a space. LockInfo
            // stays empty when the caller holds the lock and otherwise comes from
            // LockLogic.GetLockInfo for that lock.
            var lockDets =
                new RenveFen.Data.Lock
                {
                    UserName =
                        string.Format(
                            "{0} {1}",
                            calculationLockOwner.FirstName,
                            calculationLockOwner.LastName),
                    LockInfo =
                        isLocked ? string.Empty : await RenveFen.Logic.Global.LockLogic.GetLockInfo(db, calculationLock),
                    LockExpiry =
                        LockLogic.GetLockExpiry(calculationLock),
                    isReviwer =
                        cViewState.Reviewer
                };

            // calcLock, built from lockDets and the lock record, is the lock element placed second
            // in the XML list.
            var calcLock =
                InitHelper.CopyFrom(lockDets, calculationLock);

            // The viewer is never editable and never allows review comments. AllowFC needs
            // different currency ids and a passing FC check: local and functional sharing one id
            // gives false even when newFXAvailable is true. The availability flags come from
            // non-zero ids or counts read in the lookups above.
            var options =
                new GeneralCalcOptions
                {
                    Editable =
                        false,
                    Title =
                        $"Journal - [{company.CompanyName} - {taxPeriod.Description}]",
                    State =
                        calcState.StateName,
                    NewFCValid =
                        newFXAvailable,
                    AllowFC =
                        ((lcUsed.CurrencyID != fcUsed.CurrencyID) && newFXAvailable),
                    AllowReviewComments =
                        false,
                    GLRAvailable =
                        glrHeader.GLRHeaderID != 0,
                    CBCAvailable =
                        cbcAvailable,
                    TBAvailable =
                        lastTB.CreatedByUserID != 0,
                    AllowRoyalty =
                        useRoyalty,
                    RoyaltyAvailable =
                        allowRoyalties,
                    GroupsAvailable =
                        royalties.Count > 0,
                    GroupCBCAvailable =
                        grouping.GroupID != 0,
                    IncludeReviewStage =
                        company.IncludeReviewStage
                };
            
            // Each loaded record is paired with a fresh data object through InitHelper.CopyFrom;
            // these objects become children of the "d" XML list in the order they are added at the
            // end.
            var ccalc =
                InitHelper.CopyFrom(
                    new CurrentCalculation(),
                    calcHeader);

            var tp =
                InitHelper.CopyFrom(
                    new RenveFen.Data.TaxPeriod(),
                    taxPeriod);

            var ty =
                InitHelper.CopyFrom(
                    new RenveFen.Data.TaxYear(),
                    taxYear);

            var cmp =
                InitHelper.CopyFrom(
                    new RenveFen.Data.Company(),
                    company);

            var jhead =
                InitHelper.CopyFrom(
                    new Journal(),
                    journalHeader);

            // One entry per company group is collected under the "gl" list name; with no groups
            // the list stays empty but is still added to the XML.
            var groups =
                new XmlList("gl");

            foreach (var g in royalties)
            {
                var group =
                    InitHelper.CopyFrom(
                        new RenveFen.Data.Group(),
                        g);

                groups.Add(group);
            }

            // The CTL object receives both the period-based CTL header and the company-based CTLOB
            // header.
            var peroid =
                InitHelper.CopyFrom(
                    new CTL(),
                    ctlHeader,
                    ctlobHeader);

            var ddt =
                InitHelper.CopyFrom(
                    new DDT(),
                    ddtHeader);

            var disbs =
                InitHelper.CopyFrom(
                    new DISBS(),
                    disbsHeader);

            var glr =
                InitHelper.CopyFrom(
                    new GLR(),
                    glrHeader);

            var lcdata =
                InitHelper.CopyFrom(
                    new LocalCurrency(),
                    lcUsed);

            var fcdata =
                InitHelper.CopyFrom(
                    new FunctionalCurrency(),
                    fcUsed);

            // Only the workbook id is set on this object.
            RenveFen.Data.Workbook wk =
                new RenveFen.Data.Workbook
                {
                    ID = workbookContainer.WorkbookId
                };

            // columnIndex numbers columns in insertion order: the five local columns get 0 to 4
            // and, in FC mode, the nine FC columns get 5 to 13. Cells find columns by name through
            // ColumnIndex, so each name used below must match one added here.
            var generatedColumns = new ColumnList();
            int columnIndex = 0;

            // The Item column is 500 wide and the four local amount columns 100 each; every column
            // uses the Label type and cannot be sorted.
            generatedColumns
                .AddColumn<string>(columnIndex++, "Item", 500, Column.ColumnTypes.Label, 50, 10, null, null, null, null, true, true, DataGridViewColumnSortMode.NotSortable)
                .AddColumn<decimal>(columnIndex++, "YTDDR", 100, Column.ColumnTypes.Label, 50, 10, null, null, null, null, true, null, DataGridViewColumnSortMode.NotSortable)
                .AddColumn<decimal>(columnIndex++, "YTDCR", 100, Column.ColumnTypes.Label, 50, 10, null, null, null, null, true, null, DataGridViewColumnSortMode.NotSortable)
                .AddColumn<decimal>(columnIndex++, "DR", 100, Column.ColumnTypes.Label, 50, 10, null, null, null, null, true, null, DataGridViewColumnSortMode.NotSortable)
                .AddColumn<decimal>(columnIndex++, "CR", 100, Column.ColumnTypes.Label, 50, 10, null, null, null, null, true, null, DataGridViewColumnSortMode.NotSortable);

            if (showFC)
            {
                // FC mode adds a spacer, four functional amount columns, a second spacer, then
                // label, currency-pair and rate columns that carry the exchange-rate lines.
                generatedColumns
                    .AddColumn<string>(columnIndex++, "FCSpacer", 40, Column.ColumnTypes.Label, 40, 40, null, null, null, null, true, null, DataGridViewColumnSortMode.NotSortable)
                    .AddColumn<decimal>(columnIndex++, "FCYTDDR", 100, Column.ColumnTypes.Label, 50, 10, null, null, null, null, true, null, DataGridViewColumnSortMode.NotSortable)
                    .AddColumn<decimal>(columnIndex++, "FCYTDCR", 100, Column.ColumnTypes.Label, 50, 10, null, null, null, null, true, null, DataGridViewColumnSortMode.NotSortable)
                    .AddColumn<decimal>(columnIndex++, "FCDR", 100, Column.ColumnTypes.Label, 50, 10, null, null, null, null, true, null, DataGridViewColumnSortMode.NotSortable)
                    .AddColumn<decimal>(columnIndex++, "FCCR", 100, Column.ColumnTypes.Label, 50, 10, null, null, null, null, true, null, DataGridViewColumnSortMode.NotSortable)
                    .AddColumn<string>(columnIndex++, "FCSpacerRates", 40, Column.ColumnTypes.Label, 40, 40, null, null, null, null, true, null, DataGridViewColumnSortMode.NotSortable)
                    .AddColumn<string>(columnIndex++, "FCRateLabel", 50, Column.ColumnTypes.Label, 50, 50, null, null, null, null, true, null, DataGridViewColumnSortMode.NotSortable)
                    .AddColumn<string>(columnIndex++, "FCCurLabel", 70, Column.ColumnTypes.Label, 70, 70, null, null, null, null, true, null, DataGridViewColumnSortMode.NotSortable)
                    .AddColumn<decimal>(columnIndex++, "FCRate", 80, Column.ColumnTypes.Label, 80, 80, null, null, null, null, true, null, DataGridViewColumnSortMode.NotSortable);
            }

            // Rows take their index from rowIndex, which is increased on each AddRow, so rows are
            // numbered in the order they are added.
            var generatedRows =
                new RowList();

            var generatedItems =
                new CellList();

            var rowIndex = 0;

            // The title row repeats the options title in the Item column and passes
            // generatedColumns.Count, 5 or 14 here, as its fourth argument.
            generatedItems.AddCell<string>(
                generatedColumns.ColumnIndex("Item"),
                $"Journal - [{company.CompanyName} - {taxPeriod.Description}]",
                StyleName.REVIEW_GROUP,
                generatedColumns.Count);
            
            // The title row gets index 0.
            generatedRows.AddRow(rowIndex++, null, true, true, true, null, null, null, null, null, generatedItems);

            generatedItems = new CellList();

            // The caption row labels the year-to-date columns "YTD" and the period columns with
            // the period description, each followed by Dr or Cr on a new line.
            generatedItems.AddCell<string>(
                generatedColumns.ColumnIndex("YTDDR"),
                "YTD\nDr",
                StyleName.JNL_CP,
                null,
                null,
                CellType.TIME,
                -100);

            generatedItems.AddCell<string>(
                generatedColumns.ColumnIndex("YTDCR"),
                "YTD\nCr",
                StyleName.JNL_CP,
                null,
                null,
                CellType.TIME,
                -101);

            generatedItems.AddCell<string>(
                generatedColumns.ColumnIndex("DR"),
                $"{taxPeriod.Description}\nDr",
                StyleName.JNL_CP,
                null,
                null,
                CellType.TIME,
                -102);

            generatedItems.AddCell<string>(
                generatedColumns.ColumnIndex("CR"),
                $"{taxPeriod.Description}\nCr",
                StyleName.JNL_CP,
                null,
                null,
                CellType.TIME,
                -103);

            // The FC captions repeat the same texts over the functional columns but use the
            // three-argument AddCell, without the time type and numbers given to the local
            // captions.
            if (showFC)
            {
                generatedItems.AddCell<string>(
                    generatedColumns.ColumnIndex("FCYTDDR"),
                    "YTD\nDr",
                    StyleName.JNL_CP);

                generatedItems.AddCell<string>(
                    generatedColumns.ColumnIndex("FCYTDCR"),
                    "YTD\nCr",
                    StyleName.JNL_CP);

                generatedItems.AddCell<string>(
                    generatedColumns.ColumnIndex("FCDR"),
                    $"{taxPeriod.Description}\nDr",
                    StyleName.JNL_CP);

                generatedItems.AddCell<string>(
                    generatedColumns.ColumnIndex("FCCR"),
                    $"{taxPeriod.Description}\nCr",
                    StyleName.JNL_CP);
            }

            // The caption row gets index 1; together with the title row it forms the two heading
            // rows declared in the print options.
            generatedRows.AddRow(rowIndex++, null, true, true, true, null, null, null, null, null, generatedItems);

            // journalRowAdded makes the currency-code heading row appear once, before the first
            // grouping that is shown; later groupings get a spacer row instead.
            var journalRowAdded =
                false;

            // cellsToAdd queues the exchange-rate lines, and currentCell points at the next one to
            // attach to a grouping row; both stay empty and zero without FC.
            var cellsToAdd =
                new List<CellList>();

            var currentCell =
                0;

            // Three rate lines are queued in order, labelled OER, AER and CER, each with a
            // currency-pair label and a rounded rate.
            if (showFC)
            {
                generatedItems =
                    new CellList();

                generatedItems.AddCell(
                    generatedColumns.ColumnIndex("FCRateLabel"),
                    "OER",
                    StyleName.IMMUTABLE);

                // The pair label follows the rate's swap flag: SwapOpening true shows
                // functionalToLocal, otherwise localToFunctional; the average and closing lines
                // use their own flags.
                generatedItems.AddCell(
                    generatedColumns.ColumnIndex("FCCurLabel"),
                    exchange.SwapOpening ? functionalToLocal : localToFunctional);

                // Math.Round on a decimal rounds halves to even by default. Example: a rate of
                // 1.23465 with four places shows 1.2346, and 1.23475 shows 1.2348.
                generatedItems.AddCell(
                    generatedColumns.ColumnIndex("FCRate"),
                    Math.Round(exchange.OpeningRate, exchangeRateDecimalPlaces),
                    StyleName.EXRATE);

                cellsToAdd.Add(generatedItems);

                generatedItems =
                    new CellList();

                generatedItems.AddCell(
                    generatedColumns.ColumnIndex("FCRateLabel"),
                    "AER",
                    StyleName.IMMUTABLE);

                generatedItems.AddCell(
                    generatedColumns.ColumnIndex("FCCurLabel"),
                    exchange.SwapAverage ? functionalToLocal : localToFunctional);

                generatedItems.AddCell(
                    generatedColumns.ColumnIndex("FCRate"),
                    Math.Round(exchange.AverageRate, exchangeRateDecimalPlaces),
                    StyleName.EXRATE);

                cellsToAdd.Add(generatedItems);

                generatedItems =
                    new CellList();

                generatedItems.AddCell(
                    generatedColumns.ColumnIndex("FCRateLabel"),
                    "CER",
                    StyleName.IMMUTABLE);

                generatedItems.AddCell(
                    generatedColumns.ColumnIndex("FCCurLabel"),
                    exchange.SwapClosing ? functionalToLocal : localToFunctional);

                generatedItems.AddCell(
                    generatedColumns.ColumnIndex("FCRate"),
                    Math.Round(exchange.ClosingRate, exchangeRateDecimalPlaces),
                    StyleName.EXRATE);

                cellsToAdd.Add(generatedItems);
            }

            // Groupings are written in the dictionary's enumeration order; a grouping whose
            // rounded debit totals are all zero adds no rows at all.
            foreach (var journal in data)
            {                
                if (showFC)
                {
                    var tDR = 0.00m;
                    var tCR = 0.00m;
                    var tFC_DR = 0.00m;
                    var tFC_CR = 0.00m;

                    // Period totals: items whose journal code matches REGEX_NEWJN count only when
                    // their TaxPeriodID equals the requested period, while items with any other
                    // code always count.
                    foreach (var item in journal.Value)
                    {
                        var ji = EnumerableFilter.FilterItem(allJournals, item.CompanyJournalID);
                        if (CalculationLogic.REGEX_NEWJN.IsMatch(ji.Code))
                        {
                            var taxPeriodID2 = item.TaxPeriodID;
                            var calcHeaderTaxPeriodID = taxPeriodID;
                            // Checking HasValue as well as GetValueOrDefault keeps items with a
                            // null TaxPeriodID out even when taxPeriodID is 0.
                            if ((taxPeriodID2.GetValueOrDefault() == calcHeaderTaxPeriodID) && taxPeriodID2.HasValue)
                            {
                                tDR += item.DRValue;
                                tCR += item.CRValue;
                                tFC_DR += item.FCDRValue;
                                tFC_CR += item.FCCRValue;
                            }
                        }
                        else
                        {
                            tDR += item.DRValue;
                            tCR += item.CRValue;
                            tFC_DR += item.FCDRValue;
                            tFC_CR += item.FCCRValue;
                        }
                    }

                    var tYTDDr = 0.00m;
                    var tYTDCr = 0.00m;
                    var tFC_YTDDr = 0.00m;
                    var tFC_YTDCr = 0.00m;

                    // Year-to-date totals: items with a matching code add their period DR and CR
                    // values with no period filter, while other items add their year-to-date
                    // fields. Example: a matching item from an earlier period adds to the
                    // year-to-date totals but not to the period totals.
                    foreach (var item in journal.Value)
                    {
                        var ji = EnumerableFilter.FilterItem(allJournals, item.CompanyJournalID);

                        if (CalculationLogic.REGEX_NEWJN.IsMatch(ji.Code))
                        {
                            tYTDDr += item.DRValue;
                            tYTDCr += item.CRValue;
                            tFC_YTDDr += item.FCDRValue;
                            tFC_YTDCr += item.FCCRValue;
                        }
                        else
                        {
                            tYTDDr += item.YearToDateDRValue;
                            tYTDCr += item.YearToDateCRValue;
                            tFC_YTDDr += item.FCYearToDateDRValue;
                            tFC_YTDCr += item.FCYearToDateCRValue;
                        }
                    }

                    // A grouping is shown when any of the four debit totals is non-zero after
                    // rounding to the local places; credit totals are not tested. Example with two
                    // places: a lone debit of 0.004 rounds to 0.00, so the grouping is skipped.
                    if ((Math.Round(tYTDDr, localDecimalPlaces) != 0)
                    || (Math.Round(tDR, localDecimalPlaces) != 0)
                    || (Math.Round(tFC_YTDDr, localDecimalPlaces) != 0)
                    || (Math.Round(tFC_DR, localDecimalPlaces) != 0))
                    {
                        // The first grouping shown writes the currency heading row: the local code
                        // over the four local columns and the functional code over the four FC
                        // columns.
                        if (!journalRowAdded)
                        {
                            generatedItems =
                                new CellList();

                            generatedItems.AddCell<string>(
                                generatedColumns.ColumnIndex("YTDDR"),
                                lcUsed.CurrencyCode,
                                StyleName.HEADING);

                            generatedItems.AddCell<string>(
                                generatedColumns.ColumnIndex("YTDCR"),
                                lcUsed.CurrencyCode,
                                StyleName.HEADING);

                            generatedItems.AddCell<string>(
                                generatedColumns.ColumnIndex("DR"),
                                lcUsed.CurrencyCode,
                                StyleName.HEADING);

                            generatedItems.AddCell<string>(
                                generatedColumns.ColumnIndex("CR"),
                                lcUsed.CurrencyCode,
                                StyleName.HEADING);

                            generatedItems.AddCell<string>(
                                generatedColumns.ColumnIndex("FCYTDDR"),
                                fcUsed.CurrencyCode,
                                StyleName.HEADING);

                            generatedItems.AddCell<string>(
                                generatedColumns.ColumnIndex("FCYTDCR"),
                                fcUsed.CurrencyCode,
                                StyleName.HEADING);

                            generatedItems.AddCell<string>(
                                generatedColumns.ColumnIndex("FCDR"),
                                fcUsed.CurrencyCode,
                                StyleName.HEADING);

                            generatedItems.AddCell<string>(
                                generatedColumns.ColumnIndex("FCCR"),
                                fcUsed.CurrencyCode,
                                StyleName.HEADING);

                            generatedRows.AddRow(rowIndex++, null, true, true, true, null, null, null, null, null, generatedItems);

                            journalRowAdded = true;
                        }
                        else
                        {
                            // Each later grouping gets a blank spacer row in place of the heading.
                            generatedRows.AddRow(rowIndex++, null, true);
                        }

                        // showNotApplicable holds when both local debit totals round to zero,
                        // which here means a functional total alone made the grouping visible; the
                        // local cells then show N/A.
                        var showNotApplicable =
                            ((Math.Round(tYTDDr, localDecimalPlaces) == 0)
                            && (Math.Round(tDR, localDecimalPlaces) == 0));

                        generatedItems =
                            new CellList();
                        
                        generatedItems.AddCell(
                            generatedColumns.ColumnIndex("Item"),
                            journal.Key.DRJournal);

                        if (showNotApplicable)
                        {
                            generatedItems.AddCell<string>(
                                generatedColumns.ColumnIndex("YTDDR"),
                                "N/A",
                                StyleName.NORMAL_IMMUTABLE);

                            generatedItems.AddCell<string>(
                                generatedColumns.ColumnIndex("DR"),
                                "N/A",
                                StyleName.NORMAL_IMMUTABLE);
                        }
                        else
                        {
                            // A debit total is placed by its sign: zero or above goes in the debit
                            // column, and below zero moves to the credit column as its absolute
                            // value. Example: tYTDDr of -250.00 shows 250.00 under YTD Cr with
                            // PRIOR_CR style, and exactly 0 shows under YTD Dr with ZERO style.
                            if (tYTDDr >= 0)
                            {
                                var styleTimeDrYTD =
                                    StyleName.PRIOR_DR;

                                if (tYTDDr == 0)
                                {
                                    styleTimeDrYTD =
                                        StyleName.ZERO;
                                }


                                generatedItems.AddCell<decimal>(
                                    generatedColumns.ColumnIndex("YTDDR"),
                                    tYTDDr,
                                    styleTimeDrYTD);
                            }
                            else
                            {
                                var styleTimeCrYTD =
                                    StyleName.PRIOR_CR;

                                if (tYTDDr == 0)
                                {
                                    styleTimeCrYTD =
                                        StyleName.ZERO;
                                }

                                generatedItems.AddCell<decimal>(
                                    generatedColumns.ColumnIndex("YTDCR"),
                                    Math.Abs(tYTDDr),
                                    styleTimeCrYTD);
                            }

                            // The period debit total follows the same sign rule between the DR and
                            // CR columns.
                            if (tDR >= 0)
                            {
                                var styleTimeDrDr =
                                    StyleName.PRIOR_DR;

                                if (tDR == 0)
                                {
                                    styleTimeDrDr =
                                        StyleName.ZERO;
                                }

                                generatedItems.AddCell<decimal>(
                                    generatedColumns.ColumnIndex("DR"),
                                    tDR,
                                    styleTimeDrDr);
                            }
                            else
                            {
                                var styleTimeCrDr =
                                    StyleName.PRIOR_CR;

                                if (tDR == 0)
                                {
                                    styleTimeCrDr =
                                        StyleName.ZERO;
                                }

                                generatedItems.AddCell<decimal>(
                                    generatedColumns.ColumnIndex("CR"),
                                    Math.Abs(tDR),
                                    styleTimeCrDr);
                            }
                        }

                        // Functional debit cells are always written, even when the local cells
                        // show N/A, using the same sign rule as the local totals.
                        if (tFC_YTDDr >= 0)
                        {
                            var styleTimeFcDr =
                                StyleName.PRIOR_DR;

                            if (tFC_YTDDr == 0)
                            {
                                styleTimeFcDr =
                                    StyleName.ZERO;
                            }

                            generatedItems.AddCell<decimal>(
                                generatedColumns.ColumnIndex("FCYTDDR"),
                                tFC_YTDDr,
                                styleTimeFcDr);
                        }
                        else
                        {
                            var styleTimeFcCr =
                                StyleName.PRIOR_CR;

                            if (tFC_YTDDr == 0)
                            {
                                styleTimeFcCr =
                                    StyleName.ZERO;
                            }

                            generatedItems.AddCell<decimal>(
                                generatedColumns.ColumnIndex("FCYTDCR"),
                                Math.Abs(tFC_YTDDr),
                                styleTimeFcCr);
                        }

                        if (tFC_DR >= 0)
                        {
                            var styleTimeFcDrDr =
                                StyleName.PRIOR_DR;

                            if (tFC_DR == 0)
                            {
                                styleTimeFcDrDr =
                                    StyleName.ZERO;
                            }

                            generatedItems.AddCell<decimal>(
                                generatedColumns.ColumnIndex("FCDR"),
                                tFC_DR,
                                styleTimeFcDrDr);
                        }
                        else
                        {
                            var styleTimeFcCrDr =
                                StyleName.PRIOR_CR;

                            if (tFC_DR == 0)
                            {
                                styleTimeFcCrDr =
                                    StyleName.ZERO;
                            }

                            generatedItems.AddCell<decimal>(
                                generatedColumns.ColumnIndex("FCCR"),
                                Math.Abs(tFC_DR),
                                styleTimeFcCrDr);
                        }

                        // The next queued rate line is added to the debit row. Because the debit,
                        // credit and type rows each take one line, the first grouping shown
                        // carries OER, AER and CER across its three rows and later groupings
                        // receive none.
                        if (currentCell < cellsToAdd.Count)
                        {
                            generatedItems.AddRange(cellsToAdd[currentCell++]);
                        }

                        // The debit row passes the grouping's JournalType as its seventh argument;
                        // the credit and type rows below pass null there.
                        generatedRows.AddRow(rowIndex++, null, true, null, true, null, journal.Key.JournalType, null, null, null, generatedItems);

                        generatedItems =
                            new CellList();

                        // The credit row mirrors the debit row: a credit total of zero or above
                        // goes in the credit column, and below zero moves to the debit column as
                        // its absolute value, always in ZERO style.
                        generatedItems.AddCell(
                            generatedColumns.ColumnIndex("Item"),
                            journal.Key.CRJournal);

                        if (showNotApplicable)
                        {
                            generatedItems.AddCell<string>(
                                generatedColumns.ColumnIndex("YTDCR"),
                                "N/A",
                                StyleName.NORMAL_IMMUTABLE);

                            generatedItems.AddCell<string>(
                                generatedColumns.ColumnIndex("CR"),
                                "N/A",
                                StyleName.NORMAL_IMMUTABLE);
                        }
                        else
                        {
                            // Example: tYTDCr of -80.00 writes 80.00 into the YTD Dr column of the
                            // credit row.
                            if (tYTDCr >= 0)
                            {
                                generatedItems.AddCell<decimal>(
                                    generatedColumns.ColumnIndex("YTDCR"),
                                    tYTDCr,
                                    StyleName.ZERO);
                            }
                            else
                            {
                                generatedItems.AddCell<decimal>(
                                    generatedColumns.ColumnIndex("YTDDR"),
                                    Math.Abs(tYTDCr),
                                    StyleName.ZERO);
                            }

                            if (tCR >= 0)
                            {
                                generatedItems.AddCell<decimal>(
                                    generatedColumns.ColumnIndex("CR"),
                                    tCR,
                                    StyleName.ZERO);
                            }
                            else
                            {
                                generatedItems.AddCell<decimal>(
                                    generatedColumns.ColumnIndex("DR"),
                                    Math.Abs(tCR),
                                    StyleName.ZERO);
                            }
                        }

                        // Functional credit totals are written whether or not the local cells show
                        // N/A, with the same sign rule.
                        if (tFC_YTDCr >= 0)
                        {
                            generatedItems.AddCell<decimal>(
                                    generatedColumns.ColumnIndex("FCYTDCR"),
                                    tFC_YTDCr,
                                    StyleName.ZERO);
                        }
                        else
                        {
                            generatedItems.AddCell<decimal>(
                                generatedColumns.ColumnIndex("FCYTDDR"),
                                Math.Abs(tFC_YTDCr),
                                StyleName.ZERO);
                        }

                        if (tFC_CR >= 0)
                        {
                            generatedItems.AddCell<decimal>(
                                generatedColumns.ColumnIndex("FCCR"),
                                tFC_CR,
                                StyleName.ZERO);
                        }
                        else
                        {
                            generatedItems.AddCell<decimal>(
                                generatedColumns.ColumnIndex("FCDR"),
                                Math.Abs(tFC_CR),
                                StyleName.ZERO);
                        }

                        if (currentCell < cellsToAdd.Count)
                        {
                            generatedItems.AddRange(cellsToAdd[currentCell++]);
                        }

                        generatedRows.AddRow(rowIndex++, null, true, null, true, null, null, null, null, null, generatedItems);

                        // The third row shows the journal type in bold in the Item column and
                        // takes the last queued rate line, if one is left.
                        generatedItems = new CellList();

                        generatedItems.AddCell(
                                generatedColumns.ColumnIndex("Item"),
                                journal.Key.JournalType,
                                StyleName.BOLD);

                        if (currentCell < cellsToAdd.Count)
                        {
                            generatedItems.AddRange(cellsToAdd[currentCell++]);
                        }

                        generatedRows.AddRow(rowIndex++, null, true, null, true, null, null, null, null, null, generatedItems);
                    }
                }
                else
                {
                    // The non-FC path keeps the same REGEX_NEWJN rules for period and year-to-date
                    // totals but sums only local values.
                    var tDR = 0.00m;
                    var tCR = 0.00m;

                    foreach (var item in journal.Value)
                    {
                        var ji = allJournals.FilterItem(item.CompanyJournalID);
                        if (CalculationLogic.REGEX_NEWJN.IsMatch(ji.Code))
                        {
                            var taxPeriodID2 = item.TaxPeriodID;
                            var calcHeaderTaxPeriodID = taxPeriodID;
                            if ((taxPeriodID2.GetValueOrDefault() == calcHeaderTaxPeriodID) && taxPeriodID2.HasValue)
                            {
                                tDR += item.DRValue;
                                tCR += item.CRValue;
                            }
                        }
                        else
                        {
                            tDR += item.DRValue;
                            tCR += item.CRValue;
                        }

                    }

                    var tYTDDr = 0.00m;
                    var tYTDCr = 0.00m;

                    foreach (var item in journal.Value)
                    {
                        var ji = EnumerableFilter.FilterItem(allJournals, item.CompanyJournalID);
                        if (CalculationLogic.REGEX_NEWJN.IsMatch(ji.Code))
                        {
                            tYTDDr += item.DRValue;
                            tYTDCr += item.CRValue;
                        }
                        else
                        {
                            tYTDDr += item.YearToDateDRValue;
                            tYTDCr += item.YearToDateCRValue;
                        }
                    }

                    // Visibility here depends only on the two local debit totals, rounded to the
                    // local decimal places.
                    if ((Math.Round(tYTDDr, localDecimalPlaces) != 0) 
                    || (Math.Round(tDR, localDecimalPlaces) != 0))
                    {
                        // The heading row for this path carries the local currency code over the
                        // four local columns only.
                        if (!journalRowAdded)
                        {
                            generatedItems = new CellList();

                            generatedItems.AddCell<string>(
                                generatedColumns.ColumnIndex("YTDDR"),
                                lcUsed.CurrencyCode,
                                StyleName.HEADING);

                            generatedItems.AddCell<string>(
                                generatedColumns.ColumnIndex("YTDCR"),
                                lcUsed.CurrencyCode,
                                StyleName.HEADING);

                            generatedItems.AddCell<string>(
                                generatedColumns.ColumnIndex("DR"),
                                lcUsed.CurrencyCode,
                                StyleName.HEADING);

                            generatedItems.AddCell<string>(
                                generatedColumns.ColumnIndex("CR"),
                                lcUsed.CurrencyCode,
                                StyleName.HEADING);

                            generatedRows.AddRow(rowIndex++, null, true, true, true, null, null, null, null, null, generatedItems);

                            journalRowAdded = true;
                        }
                        else
                        {
                            // Unlike the FC path, this spacer row passes the grouping's journal
                            // type as its seventh argument.
                            generatedRows.AddRow(rowIndex++, null, true, null, null, null, journal.Key.JournalType);
                        }

                        generatedItems = new CellList();

                        // The Item cell is the first cell added, so index 0 below refers to it
                        // when its OverrideGroup is set to the journal type.
                        generatedItems.AddCell(
                            generatedColumns.ColumnIndex("Item"),
                            journal.Key.DRJournal,
                            null,
                            null,
                            null,
                            CellType.STRING);

                        generatedItems[0].OverrideGroup = journal.Key.JournalType;

                        // Debit totals are placed by sign as in the FC path, but cells here are
                        // typed CellType.AMOUNT.
                        if (tYTDDr >= 0)
                        {
                            var styleTimeDrYTD =
                                StyleName.PRIOR_DR;

                            if (tYTDDr == 0.00m)
                            {
                                styleTimeDrYTD =
                                    StyleName.ZERO;
                            }

                            generatedItems.AddCell<decimal>(
                                generatedColumns.ColumnIndex("YTDDR"),
                                tYTDDr,
                                styleTimeDrYTD,
                                null,
                                null,
                                CellType.AMOUNT);
                        }
                        else
                        {
                            var styleTimeDrCR =
                                StyleName.PRIOR_CR;

                            if (tYTDDr == 0)
                            {
                                styleTimeDrCR =
                                    StyleName.ZERO;
                            }

                            generatedItems.AddCell<decimal>(
                                generatedColumns.ColumnIndex("YTDCR"),
                                Math.Abs(tYTDDr),
                                styleTimeDrCR,
                                null,
                                null,
                                CellType.AMOUNT);
                        }

                        if (tDR >= 0)
                        {
                            var styleTimeDr =
                                StyleName.PRIOR_DR;

                            if (tDR == 0)
                            {
                                styleTimeDr =
                                    StyleName.ZERO;
                            }

                            generatedItems.AddCell<decimal>(
                                generatedColumns.ColumnIndex("DR"),
                                tDR,
                                styleTimeDr,
                                null,
                                null,
                                CellType.AMOUNT);
                        }
                        else
                        {
                            var styleTimeCr =
                                StyleName.PRIOR_CR;

                            if (tDR == 0)
                            {
                                styleTimeCr =
                                     StyleName.ZERO;
                            }

                            generatedItems.AddCell<decimal>(
                                generatedColumns.ColumnIndex("CR"),
                                Math.Abs(tDR),
                                styleTimeCr,
                                null,
                                null,
                                CellType.AMOUNT);
                        }

                        // The debit row passes the journal type and 1 as its ninth argument; the
                        // matching credit row passes 2.
                        generatedRows.AddRow(rowIndex++, null, true, null, true, null, journal.Key.JournalType, null, 1, null, generatedItems);

                        generatedItems = new CellList();

                        generatedItems.AddCell(
                            generatedColumns.ColumnIndex("Item"),
                            journal.Key.CRJournal,
                            null,
                            null,
                            null,
                            CellType.STRING);

                        generatedItems[0].OverrideGroup = journal.Key.JournalType;

                        // Credit totals follow the same sign rule as the FC path, always in ZERO
                        // style and typed as amounts.
                        if (tYTDCr >= 0)
                        {
                            generatedItems.AddCell<decimal>(
                                generatedColumns.ColumnIndex("YTDCR"),
                                tYTDCr,
                                StyleName.ZERO,
                                null,
                                null,
                                CellType.AMOUNT);
                        }
                        else
                        {
                            generatedItems.AddCell<decimal>(
                                generatedColumns.ColumnIndex("YTDDR"),
                                Math.Abs(tYTDCr),
                                StyleName.ZERO,
                                null,
                                null,
                                CellType.AMOUNT);
                        }

                        if (tCR >= 0)
                        {
                            generatedItems.AddCell<decimal>(
                                generatedColumns.ColumnIndex("CR"),
                                tCR,
                                StyleName.ZERO,
                                null,
                                null,
                                CellType.AMOUNT);
                        }
                        else
                        {
                            generatedItems.AddCell<decimal>(
                                generatedColumns.ColumnIndex("DR"),
                                Math.Abs(tCR),
                                StyleName.ZERO,
                                null,
                                null,
                                CellType.AMOUNT);
                        }

                        // The credit row carries the journal type as well as its own Item cell
                        // override.
                        generatedRows.AddRow(rowIndex++, null, true, null, true, null, journal.Key.JournalType, null, 2, null, generatedItems);

                        generatedItems = new CellList();

                        generatedItems.AddCell(
                                generatedColumns.ColumnIndex("Item"),
                                journal.Key.JournalType,
                                StyleName.BOLD,
                                null,
                                null,
                                CellType.STRING);

                        // The bold type row closes the grouping; no rate lines exist in this path.
                        generatedRows.AddRow(rowIndex++, null, true, null, true, null, null, null, null, null, generatedItems);
                    }
                }
            }
            
            // Both lists are sorted only after every column and row has been added.
            generatedColumns.Sort();
            generatedRows.Sort();

            // Two heading rows match the title and caption rows, and one heading column matches
            // the Item column.
            var printingOptions =
                new PrintData
                {
                    HeadingColumns = 1,
                    HeadingRows = 2
                };

            var styles =
                await GlobalLogic.GetGlobalStyleList(db);

            // The "d" list receives the metadata objects in a fixed order, from calc type and lock
            // through to the workbook.
            var xml =
                new XmlList("d");
            
            xml.Add(calcType);
            xml.Add(calcLock);
            xml.Add(options);
            xml.Add(ccalc);
            xml.Add(tp);
            xml.Add(ty);
            xml.Add(cmp);
            xml.Add(jhead);
            xml.Add(groups);
            xml.Add(peroid);
            xml.Add(ddt);
            xml.Add(disbs);
            xml.Add(glr);
            xml.Add(lcdata);
            xml.Add(fcdata);
            xml.Add(wk);
            
            // The grid combines the print settings, the global style list and the sorted columns
            // and rows.
            var grid =
                new RenveFen.Data.Grid.Grid
                {
                    PrintData = printingOptions,
                    Styles = styles,
                    Columns = generatedColumns,
                    Rows = generatedRows
                };
            
            // The result pairs the XML metadata list with the grid.
            var result =
                new GridResult(xml, grid);

            return result;
        }

        #endregion RETRIEVE METHODS - RESULTS
    }
}
