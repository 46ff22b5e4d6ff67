/*
 * Builds the CbCR grid and its companion data list for one tax period of one company. It loads the
 * calculation header and company, then stops with NoDataException when CbCR does not apply.
 * Otherwise it gathers related headers, currencies, the rendered "TP" workbook and its worksheet
 * mappings. The lock obtained from TryGetLock decides `editable`, and that flag drives the style
 * and read-only state of every input cell. The method then lays out fixed columns and seven rows:
 * a title, headings, one row of CBC figures for the company's tax jurisdiction, and a note. It
 * returns a GridResult pairing an XmlList "d" of copied data objects with the grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Data.Helpers;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using RenveFen.Utilities;
using RenveFen.Utilities.Exceptions;
using CellRange = DevExpress.Spreadsheet.CellRange;
using CountryCode = RenveFen.Framework.Model.Entities.CountryCode;
using CompanyCurrency = RenveFen.Framework.Model.Entities.CompanyCurrency;
using MergedReport = RenveFen.Framework.Model.Entities.MergedReport;
using User = RenveFen.Framework.Model.Entities.User;

namespace RenveFen.Logic;

public static partial class CBCLogic {

    /// <summary>
    /// Creates the CBC ccxml object
    /// </summary>
    public static async Task<GridResult> CreateCBCXML(IRenveFenDbContext db, int companyID, int taxPeriodID,
        LockInfo lockInfo, params string[] roles) {
        // The header found by tax period supplies DateCreated for the CbCR and royalty validity
        // checks, and Id for the journal, income categories and the editability check.
        CalcHeader header = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, taxPeriodID);

        //This is the most recent info for the Company
        var company = await DatabaseSelector.SelectCompany(db, companyID);

        //Check if there are Cbc for this company
        if (await ManagerLogic.IsCBCValid(db, header.DateCreated) == false || company.UseCBC == false) {
            // Thrown before any further loading when CbCR is not valid for the header's creation
            // date, or when the company has UseCBC turned off.
            throw new NoDataException("There is no CbCR for this calculation.");
        }

        // Requires the company to have a tax jurisdiction, because `.Value` on a null nullable ID
        // throws InvalidOperationException; the country name fills the TaxJurisdiction cell of the
        // data row.
        CountryCode countryCode = DatabaseSelector.SelectCountryCode(db, company.TaxJurisdictionID.Value);
        int decimalPlaces = await GlobalLogic.GetDecimalPlaces(db);
        // The percentage format `pf` is passed to every GetMappingDisplayInfo call below.
        string pf = await GlobalLogic.CreatePercentageFormat(db);

        //From here we can get the TaxPeriod and the TaxYear
        var taxPeriod = await DatabaseSelector.SelectTaxPeriod(db, taxPeriodID);
        // The tax year description appears in the title row, and the year itself is copied into
        // the data list.
        var taxYear = DatabaseSelector.SelectTaxYear(db, taxPeriod.TaxYearID);

        //Get all the other bits of and bobs required from the header child tables
        CTLOBHeader ctlob = DatabaseSelector.SelectCTLOBHeaderByCompany(db, companyID);
        var ctl = DatabaseSelector.SelectCTLHeaderByTaxPeriod(db, taxPeriodID);
        var journal = DatabaseSelector.SelectTaxJournalHeaderByCalculation(db, header.Id);
        var ddt = DatabaseSelector.SelectDDTHeaderByCompanyTaxPeriod(db, companyID, taxPeriodID);
        var disbs = DatabaseSelector.SelectDISBSHeaderByCompanyTaxPeriod(db, companyID, taxPeriodID);
        var glr = DatabaseSelector.SelectGLRHeaderByCompanyTaxPeriod(db, company.CompanyID, taxPeriod.TaxPeriodID);
        RenveFen.Framework.Model.Entities.CBC cbc = DatabaseSelector.SelectCBCByTaxPeriod(db, taxPeriod.TaxPeriodID);
        var note = DatabaseSelector.SelectCBCNoteByTaxYear(db, taxPeriod.TaxYearID);
        RenveFen.Framework.Model.Entities.Group group = DatabaseSelector.SelectGroupForCBC(db);
        List<RenveFen.Framework.Model.Entities.Group> groups = await FetchHelper.SelectGroupsByCompany(db, companyID);
        List<CalculationState> calcStates = DatabaseSelector.SelectAllCalculationStates(db);
        // FilterItem picks, from the full state list, the state whose id matches the header's
        // CalculationStateId; its StateName becomes options.State.
        CalculationState calcState = calcStates.FilterItem(header.CalculationStateId);
        // The next tax period's calculation header is loaded only for its state; if that state is
        // named "Locked", the grid is flagged as RolledBack.
        var taxPeriodNext = FetchHelper.SelectTaxPeriodNextByTaxPeriod(db, taxPeriod);
        CalcHeader calcHeaderNext = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, taxPeriodNext.TaxPeriodID);
        CalculationState calcStateNext = calcStates.FilterItem(calcHeaderNext.CalculationStateId);
        // Local and functional currencies are both resolved as at the period end date; FC is
        // allowed only when their currency IDs differ and the new FC feature is valid for the
        // period start. For example, local ID 1 and functional ID 2 with newFCValid true gives
        // AllowFC true.
        CompanyCurrency localCurrency = FetchHelper.SelectLC(db, companyID, taxPeriod.EndDate);
        var currencyLocal = DatabaseSelector.SelectCurrency(db, localCurrency.CurrencyID);
        CompanyCurrency fc = FetchHelper.SelectFC(db, companyID, taxPeriod.EndDate);
        var currencyFunctional = DatabaseSelector.SelectCurrency(db, fc.CurrencyID);
        bool newFCValid = await ManagerLogic.IsFCValid(db, taxPeriod.StartDate);
        // The rendered workbook is fetched per calculation type "TP", tax period and user; only
        // its id and hidden mapping sheet are used here.
        var renderedWorkbook = await WorkbookCacheHelper.GetRenderedWorkbookByCalculationTypeAndIdAsync(db, "TP", taxPeriod.TaxPeriodID, lockInfo.UserID);
        var hiddenMappingsCellRanges = new List<CellRange>();
        var hiddenMappingsSheet = WorkbookUtils.GetHiddenMappingWorksheet(renderedWorkbook.RenderedWorkbook);
        // The used rows of the hidden mapping sheet serve two purposes: each non-empty row becomes
        // a worksheet cell entry, and the whole list is handed to every GetMappingDisplayInfo
        // call.
        hiddenMappingsCellRanges = WorkbookUtils.GetUsedRows(hiddenMappingsSheet);

        // All worksheet mappings for this period are loaded once; each CBC field later narrows
        // them with FilterDetail and its own code.
        var worksheetMappings = DatabaseSelector.SelectWorksheetMappingsByCalculationTypeAndID(db, "TP", taxPeriod.TaxPeriodID);

        List<RenveFen.Framework.Model.Entities.CompanyIncomeCategory> allIncomeCategories = FetchHelper.SelectIncomeCategoriesByCalculation(db, header.Id);
        // A category counts as soon as IsRefined has any value, true or false; only categories
        // with a null IsRefined are ignored.
        bool hasIncomeCategories = allIncomeCategories.Any(cic => cic.IsRefined.HasValue);

        bool allowRoyalty = await ManagerLogic.IsRoyaltyValid(db, header.DateCreated) && company.UseRoyalty;
        // RoyaltyAvailable needs royalty to be allowed (valid for the header date and enabled on
        // the company) and at least one income category with IsRefined set.
        bool royaltyAvailable = allowRoyalty && hasIncomeCategories;

        // Get the latest merged report (From TrialBalance)
        MergedReport mergedReport = await DatabaseSelector.SelectLatestTrialBalanceByCalculationTypeAndID(db, "TP", header.TaxPeriodId);

        // Stays false unless the lock check below succeeds, so without a valid lock every input
        // cell is read-only.
        bool editable = false;

        // Compares the next period's state by its exact name "Locked".
        bool rolledBack = calcStateNext.StateName == "Locked";
        // This needs to be checked for the selected mapping otherwise we might cause update issues.
        var (IsLockValid, Lock) = await AccessLogic.TryGetLock(db, lockInfo);

        // Get the lock info
        User lockUser = await DatabaseSelector.SelectUser(db, Lock.CreatedByUserID);

        // Calculation's Company must be the same as the selected Company anyway.
        // Also the mapping has another layer of permissions afforded.
        if (IsLockValid) {
            // With a valid lock, editability still depends on the calculation and the caller's
            // roles.
            editable = CTCLogic.IsCalculationEditable(db, header.Id, roles);
        }

        // The formats are fetched again here for the client; `pf` above is used only for the
        // mapping display.
        RenveFen.Data.CalcType calcType = new() {
            Value = "CbCR", NumberFormat = await GlobalLogic.CreateNumberFormat(db),
            PercentageFormat = await GlobalLogic.CreatePercentageFormat(db),
            ExchangeRateFormat = await GlobalLogic.CreateExchangeRateFormat(db)
        };

        // The lock's creator name is always shown. LockInfo is empty when this caller holds a
        // valid lock; otherwise it holds the text from GetLockInfo. The remaining lock fields come
        // from copying `Lock` onto the new object.
        var lockData = InitHelper.CopyFrom(new RenveFen.Data.Lock {
            UserName = $"{lockUser.FirstName} {lockUser.LastName}",
            LockInfo = IsLockValid ? string.Empty : await RenveFen.Logic.Global.LockLogic.GetLockInfo(db, Lock),
            LockExpiry = LockLogic.GetLockExpiry(Lock)
        }, Lock);

        // In this view CBCAvailable is always true and AllowReviewComments always false. The other
        // flags derive from the data loaded above, with GLR and group availability signalled by a
        // non-zero id.
        RenveFen.Data.CalcOptions.GeneralCalcOptions options = new() {
            Editable = editable, Title = $"CbCR - [{company.CompanyName} - {taxPeriod.Description}]",
            State = calcState.StateName,
            RolledBack = rolledBack, NewFCValid = newFCValid, AllowFC = currencyLocal.CurrencyID != currencyFunctional.CurrencyID && newFCValid, AllowReviewComments = false,
            GLRAvailable = glr.GLRHeaderID != 0, CBCAvailable = true,
            TBAvailable = mergedReport.CreatedByUserID != 0, AllowRoyalty = allowRoyalty, RoyaltyAvailable = royaltyAvailable, GroupsAvailable = groups.Count > 0,
            GroupCBCAvailable = group.GroupID != 0, IncludeReviewStage = company.IncludeReviewStage
        };

        // Each entity is copied into a Data-namespace object so it can be placed in the XML data
        // list "d".
        RenveFen.Data.CurrentCalculation currentCalculation = InitHelper.CopyFrom(new RenveFen.Data.CurrentCalculation(), header);
        RenveFen.Data.TaxPeriod period = InitHelper.CopyFrom(new RenveFen.Data.TaxPeriod(), taxPeriod);
        RenveFen.Data.TaxYear year = InitHelper.CopyFrom(new RenveFen.Data.TaxYear(), taxYear);
        RenveFen.Data.Company comp = InitHelper.CopyFrom(new RenveFen.Data.Company(), company);
        RenveFen.Data.Journal currentTax = InitHelper.CopyFrom(new RenveFen.Data.Journal(), journal);
        // The "gl" list holds one copied Group per group of the company and stays empty when the
        // company has none.
        XmlList glPeriodGroups = new("gl");

        foreach (var grp in groups) {
            RenveFen.Data.Group g = InitHelper.CopyFrom(new RenveFen.Data.Group(), grp);
            glPeriodGroups.Add(g);
        }

        // The CTL data object is filled from both the period's CTL header and the company's CTLOB
        // header.
        RenveFen.Data.CTL currentCTL = InitHelper.CopyFrom(new RenveFen.Data.CTL(), ctl, ctlob);
        RenveFen.Data.DDT header_551 = InitHelper.CopyFrom(new RenveFen.Data.DDT(), ddt);
        RenveFen.Data.DISBS header_552 = InitHelper.CopyFrom(new RenveFen.Data.DISBS(), disbs);
        RenveFen.Data.GLR header_500 = InitHelper.CopyFrom(new RenveFen.Data.GLR(), glr);
        RenveFen.Data.Currency localCy = InitHelper.CopyFrom(new RenveFen.Data.LocalCurrency(), currencyLocal);
        RenveFen.Data.Currency funcCy = InitHelper.CopyFrom(new RenveFen.Data.FunctionalCurrency(), currencyFunctional);
        // Only the workbook id is passed on, not the workbook itself.
        RenveFen.Data.Workbook workbookId = new() { ID = renderedWorkbook.WorkbookId };
        // Builds the "wcl" list: one WorksheetCell for each used hidden-mapping row that is not
        // flagged empty.
        XmlList rowMappings = new("wcl");
        foreach (var row in hiddenMappingsCellRanges) {
            // Empty rows are skipped before their cells are read.
            if (WorkbookUtils.IsSpecialRowEmpty(row))
                continue;
            // The row's top index becomes the cell ID.
            var rowIndex = row.TopRowIndex;
            // Drops the first character of column 0's formula, so a formula such as "=Sheet1!B5"
            // becomes the location "Sheet1!B5".
            string locationRef = Convert.ToString(((CellRange)row[0,0]).Formula).Remove(0,1);
            // Column 1's value is used as the location's display name.
            string locationName = Convert.ToString(((CellRange)row[0,1]).Value);
            var rm = new RenveFen.Data.WorksheetCell() { ID = rowIndex, SheetLocation = locationRef, LocationName = locationName };
            rowMappings.Add(rm);
        }

        // Builds the "wml" list by copying every worksheet mapping of the period.
        XmlList detailMappings = new("wml");
        foreach (var worksheetMapping in worksheetMappings) {
            RenveFen.Data.WorksheetMapping wm = InitHelper.CopyFrom(new RenveFen.Data.WorksheetMapping(), worksheetMapping);
            detailMappings.Add(wm);
        }

        RenveFen.Data.CBC cbcHeader = InitHelper.CopyFrom(new RenveFen.Data.CBC(), cbc);
        RenveFen.Data.Group cbcGroup = InitHelper.CopyFrom(new RenveFen.Data.Group(), group);
        // The CBC group is nested as a child of the CBC header, not placed at the top level of
        // "d".
        cbcHeader.Children.Add(cbcGroup);

        RenveFen.Data.CBCNote cbcNote = InitHelper.CopyFrom(new RenveFen.Data.CBCNote(), note);

        // Thirteen columns are declared in display order, with ids 0 to 12 from `colID++`. Cells
        // below find their column by name through ColumnIndex, so renaming a column means changing
        // its lookups too.
        ColumnList columns = new();
        int colID = 0;
        columns.AddColumn<string>(colID++, "Spacer", 15, Column.ColumnTypes.None, 15, 15, null, null, null, null, true, true);
        columns.AddColumn<string>(colID++, "TaxJurisdiction", 75, Column.ColumnTypes.None, 75, 75, null, null, null, null, true, true);
        columns.AddColumn<decimal>(colID++, "UnrelatedParty", 75, Column.ColumnTypes.None, 75, 10, readOnly: true);
        columns.AddColumn<decimal>(colID++, "RelatedParty", 75, Column.ColumnTypes.None, 75, 10, readOnly: true);
        columns.AddColumn<decimal>(colID++, "Total", 75, Column.ColumnTypes.None, 75, 10, readOnly: true);
        columns.AddColumn<decimal>(colID++, "ProfitBeforeTax", 75, Column.ColumnTypes.None, 75, 10, readOnly: true);
        columns.AddColumn<decimal>(colID++, "IncomeTaxPaid", 75, Column.ColumnTypes.None, 75, 10, readOnly: true);
        columns.AddColumn<decimal>(colID++, "IncomeTaxAccrued", 75, Column.ColumnTypes.None, 75, 10, readOnly: true);
        columns.AddColumn<decimal>(colID++, "StatedCapital", 75, Column.ColumnTypes.None, 75, 10, readOnly: true);
        columns.AddColumn<decimal>(colID++, "AccumulatedEarnings", 75, Column.ColumnTypes.None, 75, 10, readOnly: true);
        columns.AddColumn<int>(colID++, "NumberOfEmployees", 75, Column.ColumnTypes.None, 75, 10, readOnly: true);
        columns.AddColumn<decimal>(colID++, "TangibleAssets", 75, Column.ColumnTypes.None, 75, 10, readOnly: true);
        columns.AddColumn<string>(colID++, "EndSpacer", 15, Column.ColumnTypes.None, 15, 15, readOnly: true);

        RowList rows = new();
        var cells = new CellList();
        // `currentRow` advances once per AddRow, giving rows 0 to 6 in the order they are built.
        int currentRow = 0;

        cells = new CellList();
        // The title row is a single cell spanning all columns, with the company name on the first
        // line and the tax year followed by the period in brackets, e.g. "Co A \nYear X (Period
        // Y)".
        cells.AddCell<string>(columns.ColumnIndex("Spacer"),
            string.Format("{0} \n{1} ({2})", company.CompanyName, taxYear.Description, taxPeriod.Description), style: StyleName.CustomHeading, spanColumns: columns.Count, readOnly: true);
        rows.AddRow(currentRow++, null, readOnly: true, allowSelect: true, allowFocus: true, cells: cells);

        cells = new CellList();
        // "Revenues" spans the three columns UnrelatedParty, RelatedParty and Total.
        cells.AddCell<string>(columns.ColumnIndex("UnrelatedParty"), "Revenues", style: StyleName.CustomSubHeading2, spanColumns: 3, readOnly: true);

        // Above each of the three line-mode fields, this row holds a selector cell showing its
        // line mode character. The selector can be edited only when the grid is editable and the
        // mode is "C". It carries the same tag type as the value cell below it.
        string lineModeChar = MiscUtils.GetLineModeCharacter(cbc.ProfitBeforeTaxLineMode);
        bool ro = !editable || cbc.ProfitBeforeTaxLineMode != "C";
        cells.AddCell<string>(columns.ColumnIndex("ProfitBeforeTax"), lineModeChar, style: StyleName.LineMode, spanColumns: 1, readOnly: ro, tagType: CellType.CBCProfitBeforeTax, tagValue: cbc.CBCID);

        string lineModeChar2 = MiscUtils.GetLineModeCharacter(cbc.IncomeTaxPaidLineMode);
        bool ro2 = !editable || cbc.IncomeTaxPaidLineMode != "C";
        cells.AddCell<string>(columns.ColumnIndex("IncomeTaxPaid"), lineModeChar2, style: StyleName.LineMode, spanColumns: 1, readOnly: ro2, tagType: CellType.CBCIncomeTaxPaid, tagValue: cbc.CBCID);

        string lineModeChar3 = MiscUtils.GetLineModeCharacter(cbc.IncomeTaxAccruedLineMode);
        bool ro3 = !editable || cbc.IncomeTaxAccruedLineMode != "C";
        cells.AddCell<string>(columns.ColumnIndex("IncomeTaxAccrued"), lineModeChar3, style: StyleName.LineMode, spanColumns: 1, readOnly: ro3, tagType: CellType.CBCIncomeTaxAccrued, tagValue: cbc.CBCID);
        rows.AddRow(currentRow++, null, readOnly: true, allowSelect: true, allowFocus: true, cells: cells);

        cells = new CellList();
        // The caption row labels each data column; embedded "\n" splits a caption over several
        // lines.
        cells.AddCell<string>(columns.ColumnIndex("TaxJurisdiction"), "Tax\nJurisdiction", style: StyleName.CustomSubHeading2, readOnly: true);
        cells.AddCell<string>(columns.ColumnIndex("UnrelatedParty"), "Unrelated\nParty", style: StyleName.CustomSubHeading2, readOnly: true);
        cells.AddCell<string>(columns.ColumnIndex("RelatedParty"), "Related\nParty", style: StyleName.CustomSubHeading2, readOnly: true);
        cells.AddCell<string>(columns.ColumnIndex("Total"), "Total", style: StyleName.CustomSubHeading2, readOnly: true);
        cells.AddCell<string>(columns.ColumnIndex("ProfitBeforeTax"), "Profit (Loss)\nBefore\nIncome Tax", style: StyleName.CustomSubHeading2, readOnly: true);
        cells.AddCell<string>(columns.ColumnIndex("IncomeTaxPaid"), "Income Tax\nPaid (on\ncash basis)", style: StyleName.CustomSubHeading2, readOnly: true);
        cells.AddCell<string>(columns.ColumnIndex("IncomeTaxAccrued"), "Income Tax Accrued\nCurrent Year", style: StyleName.CustomSubHeading2, readOnly: true);
        cells.AddCell<string>(columns.ColumnIndex("StatedCapital"), "Stated\nCapital", style: StyleName.CustomSubHeading2, readOnly: true);
        cells.AddCell<string>(columns.ColumnIndex("AccumulatedEarnings"), "Accumulated\nEarnings", style: StyleName.CustomSubHeading2, readOnly: true);
        cells.AddCell<string>(columns.ColumnIndex("NumberOfEmployees"), "Number of\nEmployees", style: StyleName.CustomSubHeading2, readOnly: true);
        cells.AddCell<string>(columns.ColumnIndex("TangibleAssets"), "Tangible Assets\nother than Cash and\nCash Equivalents", style: StyleName.CustomSubHeading2, readOnly: true);
        rows.AddRow(currentRow++, null, readOnly: true, allowSelect: true, allowFocus: true, cells: cells);

        cells = new CellList();
        // Starts the single data row for the company's tax jurisdiction.
        cells.AddCell<string>(columns.ColumnIndex("TaxJurisdiction"), countryCode.Country, readOnly: true);
        // Running sum of the two revenue parts; e.g. UnrelatedParty 100 and RelatedParty 50 show a
        // read-only Total of 150.
        decimal total = 0;
        // The pattern below repeats for each figure. A mapping is filtered by section "CBC", a
        // field code and CBCID. GetMappingDisplayInfo then decides from the mapping and hidden
        // rows whether the cell is mapped. A mapped cell takes its style, protection, formula
        // indicator and location tooltip from that result; otherwise it is a plain cell editable
        // only when the grid is.
        var map = worksheetMappings.FilterDetail("CBC", "URP", cbc.CBCID);
        StyleName style = editable ? StyleName.Edit : StyleName.ResultEdit;
        (bool MappingAvailable, bool MappingProtect, StyleName MappingStyle, string MappingFormula, string MappingLocation) = GlobalLogic.GetMappingDisplayInfo(editable, style, null, map, hiddenMappingsCellRanges, pf);
        if (MappingAvailable) {
            cells.AddCell(columns.ColumnIndex("UnrelatedParty"), cbc.UnrelatedParty, style: MappingStyle,
                readOnly: MappingProtect, tagType: CellType.CBCUnrelatedParty, tagValue: cbc.CBCID, indicatorText: MappingFormula, toolTip: MappingLocation);

        } else {
            cells.AddCell(columns.ColumnIndex("UnrelatedParty"), cbc.UnrelatedParty, style: style, readOnly: !editable,
            tagType: CellType.CBCUnrelatedParty, tagValue: cbc.CBCID);
        }
        // Adds the stored value whether or not the cell is mapped.
        total += cbc.UnrelatedParty;
        map = worksheetMappings.FilterDetail("CBC", "RP", cbc.CBCID);
        style = editable ? StyleName.Edit : StyleName.ResultEdit;
        (MappingAvailable, MappingProtect, MappingStyle, MappingFormula, MappingLocation) = GlobalLogic.GetMappingDisplayInfo(editable, style, null, map, hiddenMappingsCellRanges, pf);
        if (MappingAvailable) {
            cells.AddCell(columns.ColumnIndex("RelatedParty"), cbc.RelatedParty, style: MappingStyle,
                readOnly: MappingProtect, tagType: CellType.CBCRelatedParty, tagValue: cbc.CBCID, indicatorText: MappingFormula, toolTip: MappingLocation);

        } else {
            cells.AddCell(columns.ColumnIndex("RelatedParty"), cbc.RelatedParty, style: style, readOnly: !editable,
                tagType: CellType.CBCRelatedParty, tagValue: cbc.CBCID);
        }
        total += cbc.RelatedParty;
        // The total is computed here, not stored on the CBC entity, and is always read-only.
        cells.AddCell(columns.ColumnIndex("Total"), total, style: StyleName.TotalResult, readOnly: true);

        // For the three line-mode figures (PBT, ITP, ITA), the mapping check uses `editable &&
        // cbc.AllowEdit` rather than `editable` alone.
        map = worksheetMappings.FilterDetail("CBC", "PBT", cbc.CBCID);
        style = editable ? StyleName.Edit : StyleName.ResultEdit;
        (MappingAvailable, MappingProtect, MappingStyle, MappingFormula, MappingLocation) = GlobalLogic.GetMappingDisplayInfo(editable && cbc.AllowEdit, style, null, map, hiddenMappingsCellRanges, pf);
        if (MappingAvailable) {
            cells.AddCell(columns.ColumnIndex("ProfitBeforeTax"), cbc.ProfitBeforeTax, style: MappingStyle,
                readOnly: MappingProtect, tagType: CellType.CBCProfitBeforeTax, tagValue: cbc.CBCID, indicatorText: MappingFormula, toolTip: MappingLocation);
        } else {
            // Without a mapping, the value can be typed only in mode "M", the counterpart of the
            // selector's "C". For example, editable with mode "C" gives an editable selector but a
            // read-only value in ResultEdit style.
            bool ro4 = !editable || cbc.ProfitBeforeTaxLineMode != "M";
            if (ro4) style = StyleName.ResultEdit;
            cells.AddCell(columns.ColumnIndex("ProfitBeforeTax"), cbc.ProfitBeforeTax, style: style, readOnly: ro4,
            tagType: CellType.CBCProfitBeforeTax, tagValue: cbc.CBCID);
        }

        map = worksheetMappings.FilterDetail("CBC", "ITP", cbc.CBCID);
        style = editable ? StyleName.Edit : StyleName.ResultEdit;
        (MappingAvailable, MappingProtect, MappingStyle, MappingFormula, MappingLocation) = GlobalLogic.GetMappingDisplayInfo(editable && cbc.AllowEdit, style, null, map, hiddenMappingsCellRanges, pf);
        if (MappingAvailable) {
            cells.AddCell(columns.ColumnIndex("IncomeTaxPaid"), cbc.IncomeTaxPaid, style: MappingStyle,
                readOnly: MappingProtect, tagType: CellType.CBCIncomeTaxPaid, tagValue: cbc.CBCID, indicatorText: MappingFormula, toolTip: MappingLocation);
        } else {
            // Same rule as Profit Before Tax: editable only when the grid is editable and the line
            // mode is "M"; otherwise read-only with ResultEdit style.
            bool ro5 = !editable || cbc.IncomeTaxPaidLineMode != "M";
            if (ro5) style = StyleName.ResultEdit;
            cells.AddCell(columns.ColumnIndex("IncomeTaxPaid"), cbc.IncomeTaxPaid, style: style, readOnly: ro5,
            tagType: CellType.CBCIncomeTaxPaid, tagValue: cbc.CBCID);
        }

        map = worksheetMappings.FilterDetail("CBC", "ITA", cbc.CBCID);
        style = editable ? StyleName.Edit : StyleName.ResultEdit;
        (MappingAvailable, MappingProtect, MappingStyle, MappingFormula, MappingLocation) = GlobalLogic.GetMappingDisplayInfo(editable && cbc.AllowEdit, style, null, map, hiddenMappingsCellRanges, pf);
        if (MappingAvailable) {
            cells.AddCell(columns.ColumnIndex("IncomeTaxAccrued"), cbc.IncomeTaxAccrued, style: MappingStyle,
                readOnly: MappingProtect, tagType: CellType.CBCIncomeTaxAccrued, tagValue: cbc.CBCID, indicatorText: MappingFormula, toolTip: MappingLocation);
        } else {
            // Same "M" rule applied to Income Tax Accrued.
            bool ro6 = !editable || cbc.IncomeTaxAccruedLineMode != "M";
            if (ro6) style = StyleName.ResultEdit;
            cells.AddCell(columns.ColumnIndex("IncomeTaxAccrued"), cbc.IncomeTaxAccrued, style: style, readOnly: ro6,
            tagType: CellType.CBCIncomeTaxAccrued, tagValue: cbc.CBCID);
        }

        // Stated capital, accumulated earnings, employees and tangible assets have no line mode,
        // so plain `editable` governs both the mapping check and the fallback cell.
        map = worksheetMappings.FilterDetail("CBC", "SC", cbc.CBCID);
        style = editable ? StyleName.Edit : StyleName.ResultEdit;
        (MappingAvailable, MappingProtect, MappingStyle, MappingFormula, MappingLocation) = GlobalLogic.GetMappingDisplayInfo(editable, style, null, map, hiddenMappingsCellRanges, pf);
        if (MappingAvailable) {
            cells.AddCell(columns.ColumnIndex("StatedCapital"), cbc.StatedCapital, style: MappingStyle,
                readOnly: MappingProtect, tagType: CellType.CBCStatedCapital, tagValue: cbc.CBCID, indicatorText: MappingFormula, toolTip: MappingLocation);
        } else {

            cells.AddCell(columns.ColumnIndex("StatedCapital"), cbc.StatedCapital, style: style, readOnly: !editable,
            tagType: CellType.CBCStatedCapital, tagValue: cbc.CBCID);
        }
        map = worksheetMappings.FilterDetail("CBC", "AE", cbc.CBCID);
        style = editable ? StyleName.Edit : StyleName.ResultEdit;
        (MappingAvailable, MappingProtect, MappingStyle, MappingFormula, MappingLocation) = GlobalLogic.GetMappingDisplayInfo(editable, style, null, map, hiddenMappingsCellRanges, pf);
        if (MappingAvailable) {
            cells.AddCell(columns.ColumnIndex("AccumulatedEarnings"), cbc.AccumulatedEarnings, style: MappingStyle,
                readOnly: MappingProtect, tagType: CellType.CBCAccumulatedEarnings, tagValue: cbc.CBCID, indicatorText: MappingFormula, toolTip: MappingLocation);
        } else {

            cells.AddCell(columns.ColumnIndex("AccumulatedEarnings"), cbc.AccumulatedEarnings, style: style, readOnly: !editable,
            tagType: CellType.CBCAccumulatedEarnings, tagValue: cbc.CBCID);
        }

        map = worksheetMappings.FilterDetail("CBC", "NOE", cbc.CBCID);
        // The employee count uses the integer edit styles instead of the decimal ones.
        style = editable ? StyleName.IntEdit : StyleName.IntResultEdit;
        (MappingAvailable, MappingProtect, MappingStyle, MappingFormula, MappingLocation) = GlobalLogic.GetMappingDisplayInfo(editable, style, null, map, hiddenMappingsCellRanges, pf);
        if (MappingAvailable) {
            // A mapped count is passed as decimal, while the unmapped branch passes the stored
            // integer.
            cells.AddCell(columns.ColumnIndex("NumberOfEmployees"), (decimal)cbc.NumberOfEmployees, style: MappingStyle,
                readOnly: MappingProtect, tagType: CellType.CBCNumberOfEmployees, tagValue: cbc.CBCID, indicatorText: MappingFormula, toolTip: MappingLocation);
        } else {

            cells.AddCell(columns.ColumnIndex("NumberOfEmployees"), cbc.NumberOfEmployees, style: style, readOnly: !editable,
            tagType: CellType.CBCNumberOfEmployees, tagValue: cbc.CBCID);
        }

        map = worksheetMappings.FilterDetail("CBC", "TA", cbc.CBCID);
        style = editable ? StyleName.Edit : StyleName.ResultEdit;
        (MappingAvailable, MappingProtect, MappingStyle, MappingFormula, MappingLocation) = GlobalLogic.GetMappingDisplayInfo(editable, style, null, map, hiddenMappingsCellRanges, pf);
        if (MappingAvailable) {
            cells.AddCell(columns.ColumnIndex("TangibleAssets"), cbc.TangibleAssets, style: MappingStyle,
                readOnly: MappingProtect, tagType: CellType.CBCTangibleAssets, tagValue: cbc.CBCID, indicatorText: MappingFormula, toolTip: MappingLocation);
        } else {

            cells.AddCell(columns.ColumnIndex("TangibleAssets"), cbc.TangibleAssets, style: style, readOnly: !editable,
            tagType: CellType.CBCTangibleAssets, tagValue: cbc.CBCID);
        }
        // Unlike the heading rows above, the data row does not pass allowSelect: true.
        rows.AddRow(currentRow++, null, readOnly: true, allowFocus: true, cells: cells);

        cells = new CellList();
        // Spans `columns.Count - 2` columns starting at TaxJurisdiction, which leaves out the
        // leading and trailing spacer columns.
        cells.AddCell<string>(columns.ColumnIndex("TaxJurisdiction"), "Additional Information (table 3 on the report)", style: StyleName.CustomHeading, spanColumns: columns.Count - 2, readOnly: true);
        rows.AddRow(currentRow++, null, readOnly: true, allowFocus: true, cells: cells);

        cells = new CellList();
        style = editable ? StyleName.CellMultiline : StyleName.CellMultilineDisabled;
        // The note is one multiline cell, editable only when the grid is, and tagged with the
        // note's own id rather than CBCID.
        cells.AddCell(columns.ColumnIndex("TaxJurisdiction"), note.Note, style: style, spanColumns: columns.Count - 2, readOnly: !editable, tagType: CellType.CBCNoteMultiline, tagValue: note.CBCNoteID);
        rows.AddRow(currentRow++, null, readOnly: true, allowFocus: true, cells: cells);

        cells = new CellList();
        // Adds an empty read-only trailing row with the same span.
        cells.AddCell(columns.ColumnIndex("TaxJurisdiction"), null, spanColumns: columns.Count - 2, readOnly: true);
        rows.AddRow(currentRow++, null, readOnly: true, allowFocus: true, cells: cells);

        // Both lists are sorted before use.
        columns.Sort();
        rows.Sort();

        // Printing repeats one heading column and two heading rows.
        PrintData data = new() { HeadingColumns = 1, HeadingRows = 2 };

        RenveFenStyleList styles = await GlobalLogic.GetGlobalStyleList(db);

        // Builds the data list "d" in a fixed order, holding the singletons and the "gl", "wcl"
        // and "wml" sub-lists.
        XmlList glDataInfo = new("d") {
                calcType, lockData, options, currentCalculation, period, year, comp, currentTax, glPeriodGroups, currentCTL,
                header_551, header_552, header_500, localCy, funcCy, workbookId, rowMappings, detailMappings, cbcHeader, cbcNote
            };
        RenveFen.Data.Grid.Grid grid = new() { PrintData = data, Styles = styles, Columns = columns, Rows = rows };
        // Returns the data list together with a grid made of the print settings, global styles,
        // columns and rows.
        return new GridResult(glDataInfo, grid);
    }
}
