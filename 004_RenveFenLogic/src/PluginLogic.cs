/*
 * Connects the tax calculations to a worksheet plugin in three ways. It lists, per accessible
 * company, the first tax period still open for work. It renders one period's four grids as a
 * single XSLT-transformed XML string. It writes values edited on the worksheet back into the CTC,
 * DTC and CTL calculations. The write path walks each sheet's rows with one shared cursor, checks
 * that each row's label is the group or item expected at that position, and rejects the whole
 * update with a ValidationException as soon as they differ. Written cells are recorded as
 * ExcelMeta rows tied to calculation type "TP" and the tax period, and items with a user-created
 * worksheet mapping are left unchanged. Both GetSheetXML and UpdateRenveFen take a lock before any
 * work, remove a once-off lock whether or not the work failed, and only then rethrow any captured
 * exception.
 */
#pragma warning disable CS1591

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Accrual.GLR;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using RenveFen.Logic.Services;
using RenveFen.Utilities;
using RenveFen.Utilities.Exceptions;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;
using Company = RenveFen.Framework.Model.Entities.Company;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using CalculationTemplate = RenveFen.Framework.Model.Entities.CalculationTemplate;
using CompanyIncomeCategory = RenveFen.Framework.Model.Entities.CompanyIncomeCategory;
using CompanyJournal = RenveFen.Framework.Model.Entities.CompanyJournal;
using Lock = RenveFen.Framework.Model.Entities.Lock;
using TaxYear = RenveFen.Framework.Model.Entities.TaxYear;
using WorksheetMapping = RenveFen.Framework.Model.Entities.WorksheetMapping;

namespace RenveFen.Logic
{
    /// <summary>
    /// Static entry points for the plugin with no fields of their own; each method receives the db
    /// context and passes it to every logic class it calls, so all reads and tracked changes go
    /// through that one context.
    /// </summary>
    public static class PluginLogic
    {
        #region Get

        /// <summary>
        /// Builds a "cl" list of companies visible to currentUserID. Each company gets at most one
        /// tax period child: the earliest period, by start date, whose calculation header exists,
        /// has opening balances entered and is in state "New" or "Needs Adjustments". A company is
        /// listed only when its CTLOB header is accepted.
        /// </summary>
        public static async Task<string> GetTaxPeriodXML(IRenveFenDbContext db, int currentUserID)
        {
            // The reference lists are loaded once, before the loop, and filtered in memory for
            // each company; only the tax period list for each company is queried inside the loop.
            List<Company> companies = await db.SelectCompaniesAccessibleByUser(currentUserID);
            List<CalculationState> allCalculationStates = db.SelectAllCalculationStates();
            List<TaxPeriod> allTaxPeriods = db.SelectAllTaxPeriods();
            List<CalcHeader> allCalcHeaders = await db.SelectAllCalcHeaders();
            List<CTLOBHeader> allCTLOBHeaders = db.SelectAllCTLOBHeaders();

            // Companies without a qualifying period are simply left out, so a user with no such
            // companies gets an empty "cl" root rather than an error.
            var xmlList = new XmlList("cl");

            foreach (Company c in companies)
            {
                // Ascending start-date order matters because the loop below stops at its first
                // match; that match is the earliest qualifying period, not the most recent one.
                IOrderedEnumerable<TaxPeriod> taxPeriods = db.SelectTaxPeriodsByCompany(c.CompanyID).OrderBy(p => p.StartDate);
                // Stays null when no period qualifies, which makes the company drop out of the
                // result. Despite its name, it holds the first match in start-date order.
                CalcHeader latestUnfinishedCalcHeader = null;
                foreach (TaxPeriod tp in taxPeriods)
                {
                    CalcHeader calcHeader = allCalcHeaders.FilterByTaxPeriod(tp.TaxPeriodID);
                    // A header with CreatedByUserID of zero is treated as not yet created, and a
                    // created header without opening balances entered is also passed over.
                    if (calcHeader.CreatedByUserID != 0 && calcHeader.OpeningBalancesEntered)
                    {
                        CalculationState calcState = allCalculationStates.FilterItem(calcHeader.CalculationStateId);
                        // State names are compared with ordinal, case-sensitive string equality.
                        // Example: periods starting in January and July are both "New"; the
                        // January period is taken and the loop breaks before July is checked.
                        if (calcState.StateName == "New" || calcState.StateName == "Needs Adjustments")
                        {
                            latestUnfinishedCalcHeader = calcHeader;
                            break;
                        }
                    }
                }
                // Acceptance is looked up through the header's CompanyId, so a company whose CTLOB
                // header is not accepted is omitted even when it has an open period.
                if (latestUnfinishedCalcHeader != null && allCTLOBHeaders.FilterByCompany(latestUnfinishedCalcHeader.CompanyId).IsAccepted)
                {
                    TaxPeriod tp = allTaxPeriods.FilterItem(latestUnfinishedCalcHeader.TaxPeriodId);
                    // The XML is built from the new RenveFen.Data objects created here, so the
                    // missing dates filled in below are set on those objects and not on c or tp.
                    var tp1 = InitHelper.CopyFrom(new RenveFen.Data.TaxPeriod(), tp);
                    var c1 = InitHelper.CopyFrom(new RenveFen.Data.Company(), c);
                    // Open-ended dates become fixed bounds, so every emitted company carries both
                    // dates: a missing acquisition date becomes Company.MIN_DATE and a missing
                    // disposal date becomes DateTime.MaxValue.
                    if (!c1.AcquisitionDate.HasValue)
                        c1.AcquisitionDate = RenveFen.Data.Company.MIN_DATE;
                    if (!c1.DisposalDate.HasValue)
                        c1.DisposalDate = DateTime.MaxValue;
                    // Each emitted company element has exactly one tax period child, the one
                    // chosen above.
                    c1.Children.Add(tp1);
                    xmlList.Add(c1);
                }
            }

            // DisableFormatting yields the XML on a single line with no indentation or extra
            // whitespace.
            return xmlList.ToXML().ToString(System.Xml.Linq.SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// Builds the four grids, wraps each in "u" under its key, and transforms the result with
        /// the PluginTransform stylesheet. The lock is handled as in UpdateRenveFen.
        /// </summary>
        public static async Task<string> GetSheetXML(IRenveFenDbContext db, IServerVersionInfoService serverVersionInfoService, int taxPeriodID, LockInfo lockInfo, string[] roles)
        {
            // The lock is requested before any data is read; this path calls TryGetLock, whereas
            // UpdateRenveFen calls GetLockOrFail.
            Tuple<bool, Lock> res = await AccessLogic.TryGetLock(db, lockInfo);
            // str and exception are both assigned on the success path and on the failure path, so
            // the code after the try block can tell which path ran.
            string str;
            object exception;
            try
            {
                // The company is reached through the chain tax period, then tax year, then
                // company, because only the tax year carries the CompanyID.
                TaxPeriod taxPeriod = await DatabaseSelector.SelectTaxPeriod(db, taxPeriodID);
                TaxYear taxYear = db.SelectTaxYear(taxPeriod.TaxYearID);
                Company company = await db.SelectCompany(taxYear.CompanyID);

                // Each key becomes the name of the XML element that wraps that grid, so the keys
                // must match what the PluginTransform stylesheet expects.
                Dictionary<string, GridResult> resUpdates = new Dictionary<string, GridResult>();

                // The CTC builder is keyed by the calculation header id, while the DTC and CTL
                // builders take the tax period id directly.
                CalcHeader calcHeader = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, taxPeriodID);
                // Each builder returns a GridResult whose LocalData and Grid are wrapped together
                // below; "itl" holds the CTL grid, and the general ledger reconciliation builder
                // also needs the company id.
                resUpdates["ctc"] = await CTCLogic.CreateCTXML(db, serverVersionInfoService, calcHeader.Id, false, lockInfo, roles, false);
                resUpdates["dtc"] = await DTCLogic.CreateDTXML(db, taxPeriodID, false, lockInfo, roles);
                resUpdates["itl"] = await CTLLogic.CreateCTLXML(db, serverVersionInfoService, taxPeriodID, false, lockInfo, roles);
                resUpdates["glr"] = await GeneralLedgerReconLogic.CreateGeneralLedgerReconXml(db, company.CompanyID, taxPeriodID, true, false, lockInfo, roles);

                // Resulting shape before the transform: a "plugin" root holding one element per
                // key, each containing a "u" element with the LocalData followed by the Grid.
                XmlList uXmlList = new XmlList("plugin");
                foreach (KeyValuePair<string, GridResult> fRow in resUpdates)
                {
                    XmlList fuXml = new XmlList("u");
                    fuXml.Add(fRow.Value.LocalData);
                    fuXml.Add(fRow.Value.Grid);
                    XmlList ucXml = new XmlList(fRow.Key);
                    ucXml.Add(fuXml);
                    uXmlList.Add(ucXml);
                }
                // The tree is serialised without formatting and fed to the stylesheet as text; the
                // transformed output is collected in result.
                string xmlStr = uXmlList.ToXML().ToString(System.Xml.Linq.SaveOptions.DisableFormatting);
                var result = new StringBuilder();
                // The using blocks dispose the stylesheet reader and the string reader and writer
                // once the transform has written into the StringBuilder.
                using (TextReader xslTf = XMLLogic.GetXMLResource("PluginTransform"))
                {
                    using var stringReader = new StringReader(xmlStr);
                    using var textWriter = new StringWriter(result);
                    XMLLogic.TransformDocument(stringReader, xslTf, textWriter);
                }
                // Reaching this point means every grid was built and transformed; clearing
                // exception marks success.
                str = result.ToString();
                exception = null;
            }
            catch (Exception ex) { exception = ex; str = null; }
            // A once-off lock is removed on both success and failure, before any captured
            // exception is rethrown, so a failed read does not leave that lock in place.
            if(lockInfo.OnceOff) await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            if (exception != null)
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture((Exception)exception).Throw();
            return str;
        }

        #endregion

        #region Update

        /// <summary>
        /// values maps a sheet name ("Tp_CTC", "Tp_DTC" or "Tp_CTL") to its rows. Each row is a
        /// list of cell strings whose first cell is the row label. Sheets that are missing or not
        /// editable are skipped, and other keys are ignored. Rows must appear in the same order as
        /// the groups and items are walked here.
        /// </summary>
        public static async Task UpdateRenveFen(IRenveFenDbContext db, int companyID, int taxPeriodID, Dictionary<string, List<List<string>>> values, LockInfo lockInfo, string[] roles)
        {
            // This call is outside the try block, so if it throws, the exception goes straight to
            // the caller and the once-off lock removal below does not run.
            await AccessLogic.GetLockOrFail(db, lockInfo);
            object exception = null;
            try
            {
                // The configured number of decimal places rounds every CTC value written here and
                // is also passed to the DTC and CTL update helpers.
                int decimalPlaces = await GlobalLogic.GetDecimalPlaces(db);
                // This format is used only to rebuild CTC group labels containing "[Tax Rate]", so
                // they can be compared with the worksheet's first cell.
                string percentageFormat = await GlobalLogic.CreatePercentageFormat(db);
                Company company = await db.SelectCompany(companyID);
                TaxPeriod taxPeriod = await DatabaseSelector.SelectTaxPeriod(db, taxPeriodID);
                TaxYear taxYear = db.SelectTaxYear(taxPeriod.TaxYearID);
                // All ExcelMeta rows for calculation type "TP" and this period are loaded once;
                // each sheet section below removes the subset for its own item type before writing
                // new ones.
                List<ExcelMeta> allExcelMetas = db.TrackExcelMetasByCalculationTypeAndID("TP", taxPeriodID);
                CalcHeader calcHeader = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, taxPeriodID);
                List<CompanyIncomeCategory> companyIncomeCategories = db.SelectIncomeCategoriesByCalculation(calcHeader.Id);
                // Mining applies when any income category has mining income and a MineNumber above
                // zero; without it, groups CTC_O and CTC_P are expected to be absent from the
                // sheet.
                bool isMiningCalc = companyIncomeCategories.Any(ic => ic.HasMiningIncome && ic.MineNumber > 0);
                List<CTCItem> allCtcItems = db.TrackCTCItems(calcHeader.Id);
                List<CalculationGroup> ctcGroups = db.SelectCalculationGroupsCTCByHeader(calcHeader.Id);
                List<CalculationItem> ctcItems = db.SelectCalculationItemsCTCByHeader(calcHeader.Id);
                List<DTCItem> allDtcItems = db.TrackDTCItems(calcHeader.Id);
                List<CalculationGroup> dtcGroups = db.SelectCalculationGroupsDTCByHeader(calcHeader.Id);
                List<CalculationItem> dtcItems = db.SelectCalculationItemsDTCByHeader(calcHeader.Id);
                CTLHeader ctlHeader = db.SelectCTLHeaderByTaxPeriod(taxPeriodID);
                CTLOBHeader ctlobHeader = db.SelectCTLOBHeaderByCompany(companyID);
                List<CTLItem> allCtlItems = db.TrackCTLItems(ctlHeader.CTLHeaderID);
                List<CalculationGroup> ctlGroups = db.SelectCalculationGroupsCTLByHeader(ctlHeader.CTLHeaderID);
                List<CalculationItem> ctlItems = db.SelectCalculationItemsCTLByCTLHeader(ctlHeader.CTLHeaderID);
                List<TaxYear> taxYears = db.SelectTaxYearsForCTLHistoryByCTLHeader(ctlHeader.CTLHeaderID);
                // The last year in the CTL history list counts as the current one; together with
                // the CTL_A group, it picks the assessable income item that every CTL cell update
                // receives.
                TaxYear currentTaxYear = taxYears.LastOrDefault();
                CalculationGroup assessableIncomeGroup = ctlGroups.FilterByCode("CTL_A");
                CTLItem assessableIncomeItem = allCtlItems.FilterByGroupAndTaxYear(assessableIncomeGroup.CalculationGroupID, currentTaxYear.TaxYearID);
                // Remains an empty TaxYear unless the CTLOB header is accepted; the CTL_C date
                // comparison below reads it only in the accepted case.
                var lastAcceptedTaxYear = new TaxYear();
                CTLOBHeader ctlOBHeader = db.SelectCTLOBHeaderByCompany(companyID);
                if (ctlOBHeader.IsAccepted)
                    lastAcceptedTaxYear = db.SelectTaxYear(ctlOBHeader.LastAcceptedTaxYearID.Value);
                // The first year of the CTL history is passed to every CTL cell update together
                // with the cell's own year.
                TaxYear firstTaxYear = taxYears.FirstOrDefault();
                TaxJournalHeader taxJournalHeader = db.SelectTaxJournalHeaderByCalculation(calcHeader.Id);
                List<TaxJournalItem> taxJournalItems = db.TrackTaxJournalItems(taxJournalHeader.TaxJournalHeaderID);
                List<CompanyJournal> companyJournals = db.SelectCompanyJournalsByCompany(companyID);
                DISBSHeader disclosureHeader = db.SelectDISBSHeaderByCompanyTaxPeriod(company.CompanyID, taxPeriodID);
                // The disclosure template is found by its exact name within the company.
                CalculationTemplate disclosureTemplate = db.SelectCalculationTemplateByCompanyAndName(companyID, "Disclosure on Income Statement and Balance Sheet");
                List<CalculationGroup> disclosureGroups = db.SelectCalculationGroupsByTemplate(disclosureTemplate.CalculationTemplateID);
                GLRHeader glrHeader = db.SelectGLRHeaderByCompanyTaxPeriod(company.CompanyID, taxPeriodID);
                List<GLRItem> glrItems = db.TrackGLRItems(glrHeader.GLRHeaderID);
                // The FC valid date decides, for foreign companies, whether a DTC sheet may omit
                // the foreign currency adjustment row under group DTC_A.
                DateTime fcValidDate = await ManagerLogic.GetFCValidDate(db);
                // This flag depends on the calculation header's creation date and is passed to
                // every DTC item update.
                bool project17Method = await ManagerLogic.IsNewJnlMethodValid(db, calcHeader.DateCreated);

                #region Update mappings

                // Mappings are checked per cell through FilterDetail(type, column, itemID); an
                // item is written only when the returned mapping's CreatedByUserID is zero,
                // meaning no user-created mapping covers it.
                List<WorksheetMapping> allWorksheetMappings = db.SelectWorksheetMappingsByCalculationTypeAndID("TP", taxPeriodID);

                #endregion

                // indx is the single row cursor for the current sheet. It is reset to zero at the
                // start of each sheet and advanced by group rows, item rows and the extra DTC_A
                // row, in exactly the order the loops visit them.
                int indx = 0;
                string sheetName = String.Empty;
                List<List<string>> worksheetRows = null;

                #region Calculation xml

                // The CTC sheet is applied only when the calculation is editable for the caller's
                // roles and the sheet was sent; otherwise its rows are ignored without error.
                if (CTCLogic.IsCalculationEditable(db, calcHeader.Id, roles))
                {
                    sheetName = "Tp_CTC";
                    if (values.ContainsKey(sheetName))
                    {
                        // Earlier CTC ExcelMeta rows are marked for removal first, so after saving
                        // only the cells written in this run are tracked; if no cell qualifies,
                        // the CTC tracking is cleared.
                        List<ExcelMeta> trkToRemove = allExcelMetas.FilterByItemType("CTC");
                        db.ExcelMeta.RemoveRange(trkToRemove);
                        worksheetRows = values[sheetName];
                        indx = 0;
                        // Each income category contributes one value column, in the order of
                        // companyIncomeCategories.
                        int numCol = companyIncomeCategories.Count;
                        // Group CTC_S is expected on the sheet only when at least one income
                        // category is isolated.
                        bool hasSpecialItem = companyIncomeCategories.Any(cic => cic.IsIsolated);
                        foreach (CalculationGroup ctcGroup in ctcGroups)
                        {
                            CTCItem ctcGroupItem = allCtcItems.FilterGroupLevelTotalItem(ctcGroup.CalculationGroupID);
                            // Skipped groups consume no worksheet row, so these conditions must
                            // match exactly the groups the sheet shows; any difference shifts
                            // every later row and triggers an out-of-sync error.
                            if (ctcGroup.Hidden || ctcGroup.GroupCode == "CTC_F" ||
                                ctcGroup.GroupCode == "CTC_J" || ctcGroup.GroupCode == "CTC_N" ||
                                ctcGroup.GroupCode == "CTC_Q" || ctcGroup.GroupCode == "CTC_R" ||
                                (!isMiningCalc && (ctcGroup.GroupCode == "CTC_O" || ctcGroup.GroupCode == "CTC_P")) ||
                                (!hasSpecialItem && ctcGroup.GroupCode == "CTC_S"))
                                continue;
                            // The worksheet shows the label with the formatted rate substituted,
                            // so the label is rebuilt the same way before comparing. Example: a
                            // rate that formats as "28" turns "[Tax Rate]" into "28%".
                            string groupName = ctcGroup.DisplayText.Replace("[Tax Rate]", $"{taxPeriod.TaxRate.ToString(percentageFormat)}%");
                            // The group's own row is read at the current cursor; with no rows left
                            // this indexing throws ArgumentOutOfRangeException rather than a
                            // ValidationException.
                            List<string> worksheetRow = worksheetRows[indx];
                            // Expected width is the label plus one cell per category, or the label
                            // plus one value cell when there are no categories. Example: 3
                            // categories give 4 cells, and 0 categories give 2.
                            int groupCountExpected = numCol == 0 ? 2 : numCol + 1;
                            int worksheetRowCellIndex = 0;
                            // For CTC_P neither the width nor the label is checked, but the row at
                            // the cursor is still read for its cells below.
                            if (ctcGroup.GroupCode != "CTC_P") //special item not shown on sheet
                            {
                                if (worksheetRow.Count != groupCountExpected)
                                    throw new ValidationException($"Worksheet and RenveFen are out of sync. Please synchronise before updating values.\nSheet: {sheetName}\nGroup: {groupName}");
                                if (worksheetRow[worksheetRowCellIndex] != groupName)
                                    throw new ValidationException($"Worksheet and RenveFen are out of sync. Please synchronise before updating values.\nSheet: {sheetName}\nGroup: {groupName}");
                            }
                            // Value cells start at index 1, directly after the label.
                            worksheetRowCellIndex++;
                            // The group total is written from cell 1 when the group allows editing
                            // and either does not take special income or there are no income
                            // categories.
                            if (ctcGroup.AllowEdit && (!ctcGroup.AllowSpecialIncome || numCol == 0))
                            {
                                // An empty cell keeps the stored value; only non-empty cells are
                                // parsed and written.
                                if (!String.IsNullOrEmpty(worksheetRow[worksheetRowCellIndex]))
                                {
                                    // Parsing uses the invariant culture with NumberStyles.Number:
                                    // "1,234.50" becomes 1234.50, while "(100)" or "12%" fails and
                                    // aborts the whole update.
                                    if (!Decimal.TryParse(worksheetRow[worksheetRowCellIndex], System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out decimal value))
                                        throw new ValidationException($"Invalid worksheet value.\nSheet: {sheetName}\nGroup: {groupName}\nValue: {worksheetRow[worksheetRowCellIndex]}");
                                    // Items covered by a worksheet mapping are not overwritten
                                    // from the sheet; the value is parsed and validated but then
                                    // dropped.
                                    if (allWorksheetMappings.FilterDetail("CTC", String.Empty, ctcGroupItem.CTCItemID).CreatedByUserID == 0)
                                    {
                                        // The change is applied through LogLogic.LogChange under
                                        // the context's transaction id, with the item's id and the
                                        // locking user.
                                        LogLogic.LogChange<CTCItem>(db.TransactionID,
                                            ctcGroupItem.CTCItemID,
                                            lockInfo.UserID,
                                            ctcGroupItem,
                                            (x) =>
                                            {
                                                // Math.Round defaults to banker's rounding: with 2
                                                // places, 2.345 becomes 2.34 and 2.355 becomes 2.36.
                                                x.CalculationValue = Math.Round(value, decimalPlaces);
                                                x.ModifiedByUserID = lockInfo.UserID;
                                                x.DateModified = DateTime.Now;
                                            });
                                        // A new ExcelMeta row is filled in and added inside the
                                        // logged lambda, recording that this CTC item was last set
                                        // from the worksheet in this period.
                                        var log3 = db.ExcelMeta.Create();
                                        LogLogic.LogChange<ExcelMeta>(db.TransactionID, log3.ExcelMetaID.GetHashCode(), lockInfo.UserID, log3, (x) =>
                                        {
                                            x.CalculationType = "TP";
                                            x.CalculationID = taxPeriodID;
                                            // The item type is the sheet code and the column
                                            // joined by a colon; CTC cells have no column part,
                                            // whereas DTC uses "CCA" and "CTB".
                                            x.ItemType = "CTC:";
                                            x.ItemID = ctcGroupItem.CTCItemID;
                                            x.CreatedByUserID = lockInfo.UserID;
                                            x.DateCreated = DateTime.Now;
                                            x.ModifiedByUserID = lockInfo.UserID;
                                            x.DateModified = x.DateCreated;
                                            db.ExcelMeta.Add(x);
                                        });
                                    }
                                }
                            }
                            else if (ctcGroup.GroupCode == "CTC_G" || ctcGroup.GroupCode == "CTC_I")
                            {
                                // Once income-category row items exist for the group, the total
                                // cell is ignored and only the per-category cells below can change
                                // values.
                                if (allCtcItems.FilterGroupLevelIncomeCategoryRowItems(ctcGroupItem.CalculationGroupID).Count == 0)
                                {
                                    if (!String.IsNullOrEmpty(worksheetRow[worksheetRowCellIndex]))
                                    {
                                        if (!Decimal.TryParse(worksheetRow[worksheetRowCellIndex], System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out decimal value))
                                            throw new ValidationException($"Invalid worksheet value.\nSheet: {sheetName}\nGroup: {groupName}\nValue: {worksheetRow[worksheetRowCellIndex]}");
                                        if (allWorksheetMappings.FilterDetail("CTC", String.Empty, ctcGroupItem.CTCItemID).CreatedByUserID == 0)
                                        {
                                            LogLogic.LogChange<CTCItem>(db.TransactionID,
                                                ctcGroupItem.CTCItemID,
                                                lockInfo.UserID,
                                                ctcGroupItem,
                                                (x) =>
                                                {
                                                    x.CalculationValue = Math.Round(value, decimalPlaces);
                                                    x.ModifiedByUserID = lockInfo.UserID;
                                                    x.DateModified = DateTime.Now;
                                                });
                                            var log3 = db.ExcelMeta.Create();
                                            LogLogic.LogChange<ExcelMeta>(db.TransactionID, log3.ExcelMetaID.GetHashCode(), lockInfo.UserID, log3, (x) =>
                                            {
                                                x.CalculationType = "TP";
                                                x.CalculationID = taxPeriodID;
                                                x.ItemType = "CTC:";
                                                x.ItemID = ctcGroupItem.CTCItemID;
                                                x.CreatedByUserID = lockInfo.UserID;
                                                x.DateCreated = DateTime.Now;
                                                x.ModifiedByUserID = lockInfo.UserID;
                                                x.DateModified = x.DateCreated;
                                                db.ExcelMeta.Add(x);
                                            });
                                        }
                                    }
                                }
                            }
                            // Category i is read from cell 1 + i. Example: with 2 categories,
                            // cells 1 and 2 belong to the first and second category.
                            for (int i = 0; i < numCol; i++)
                            {
                                // A category item with CreatedByUserID of zero is treated as
                                // absent, so its cell is skipped; the group must also allow
                                // editing.
                                CTCItem icItem = allCtcItems.FilterGroupLevelIncomeCategoryItem(ctcGroupItem.CalculationGroupID, companyIncomeCategories[i].CompanyIncomeCategoryID);
                                if (icItem.CreatedByUserID != 0 && ctcGroup.AllowEdit)
                                {
                                    if (!String.IsNullOrEmpty(worksheetRow[(worksheetRowCellIndex + i)]))
                                    {
                                        if (!Decimal.TryParse(worksheetRow[(worksheetRowCellIndex + i)], System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out decimal value))
                                            throw new ValidationException($"Invalid worksheet value.\nSheet: {sheetName}\nGroup: {groupName}\nValue: {worksheetRow[(worksheetRowCellIndex + i)]}");
                                        if (allWorksheetMappings.FilterDetail("CTC", String.Empty, icItem.CTCItemID).CreatedByUserID == 0)
                                        {
                                            LogLogic.LogChange<CTCItem>(db.TransactionID,
                                                icItem.CTCItemID,
                                                lockInfo.UserID,
                                                icItem,
                                                (x) =>
                                                {
                                                    x.CalculationValue = Math.Round(value, decimalPlaces);
                                                    x.ModifiedByUserID = lockInfo.UserID;
                                                    x.DateModified = DateTime.Now;
                                                });
                                            var log3 = db.ExcelMeta.Create();
                                            LogLogic.LogChange<ExcelMeta>(db.TransactionID, log3.ExcelMetaID.GetHashCode(), lockInfo.UserID, log3, (x) =>
                                            {
                                                x.CalculationType = "TP";
                                                x.CalculationID = taxPeriodID;
                                                x.ItemType = "CTC:";
                                                x.ItemID = icItem.CTCItemID;
                                                x.CreatedByUserID = lockInfo.UserID;
                                                x.DateCreated = DateTime.Now;
                                                x.ModifiedByUserID = lockInfo.UserID;
                                                x.DateModified = x.DateCreated;
                                                db.ExcelMeta.Add(x);
                                            });
                                        }
                                    }
                                }
                            }
                            // Stepping back one row makes the first CTC_P line item read the row
                            // at which the group started. Example: CTC_P starting at row 10 with
                            // two items reads rows 10 and 11, and the next group starts at row 12.
                            if (ctcGroup.GroupCode == "CTC_P")
                                indx--; //special item not displayed on sheet
                            // Line items are ordered by their calculation item's Sequence.
                            // SortedList.Add throws ArgumentException if two items in one group
                            // share a Sequence.
                            var sortedItems = new SortedList<int, CTCItem>();
                            foreach (CTCItem ctcLineItem in allCtcItems.FilterTotalColumnItems(ctcGroupItem.CalculationGroupID))
                            {
                                CalculationItem ci = ctcItems.FilterItem(ctcLineItem.CalculationItemID);
                                sortedItems.Add(ci.Sequence, ctcLineItem);
                            }
                            foreach (KeyValuePair<int, CTCItem> items in sortedItems)
                            {
                                CTCItem ctcLineItem = items.Value;
                                // Each line item takes the next row; running past the last row is
                                // reported as out of sync instead of failing on the index.
                                indx++;
                                if (indx >= worksheetRows.Count)
                                    throw new ValidationException($"Worksheet and RenveFen are out of sync. Please synchronise before updating values.\nSheet: {sheetName}");
                                CalculationItem ci = ctcItems.FilterItem(ctcLineItem.CalculationItemID);
                                worksheetRowCellIndex = 0;
                                worksheetRow = worksheetRows[indx];
                                // The item label must match its DisplayText exactly; unlike group
                                // rows, item rows have no width check.
                                if (worksheetRow[worksheetRowCellIndex] != ci.DisplayText)
                                    throw new ValidationException($"Worksheet and RenveFen are out of sync. Please synchronise before updating values.\nSheet: {sheetName}\nGroup: {groupName}\nValue: {ci.DisplayText}");
                                worksheetRowCellIndex++;
                                // Without income categories the line item's single value is in
                                // cell 1.
                                if (numCol == 0 && !String.IsNullOrEmpty(worksheetRow[worksheetRowCellIndex]))
                                {
                                    if (!Decimal.TryParse(worksheetRow[worksheetRowCellIndex], System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out decimal value))
                                        throw new ValidationException($"Invalid worksheet value.\nSheet: {sheetName}\nGroup: {groupName}\nItem: {ci.DisplayText}\nValue: {worksheetRow[worksheetRowCellIndex]}");
                                    if (allWorksheetMappings.FilterDetail("CTC", String.Empty, ctcLineItem.CTCItemID).CreatedByUserID == 0)
                                    {
                                        LogLogic.LogChange<CTCItem>(db.TransactionID,
                                            ctcLineItem.CTCItemID,
                                            lockInfo.UserID,
                                            ctcLineItem,
                                            (x) =>
                                            {
                                                x.CalculationValue = Math.Round(value, decimalPlaces);
                                                x.ModifiedByUserID = lockInfo.UserID;
                                                x.DateModified = DateTime.Now;
                                            });
                                        var log3 = db.ExcelMeta.Create();
                                        LogLogic.LogChange<ExcelMeta>(db.TransactionID, log3.ExcelMetaID.GetHashCode(), lockInfo.UserID, log3, (x) =>
                                        {
                                            x.CalculationType = "TP";
                                            x.CalculationID = taxPeriodID;
                                            x.ItemType = "CTC:";
                                            x.ItemID = ctcLineItem.CTCItemID;
                                            x.CreatedByUserID = lockInfo.UserID;
                                            x.DateCreated = DateTime.Now;
                                            x.ModifiedByUserID = lockInfo.UserID;
                                            x.DateModified = x.DateCreated;
                                            db.ExcelMeta.Add(x);
                                        });
                                    }
                                }
                                // With categories, each category's detail item is read from cell 1
                                // + i; unlike the group-level cells, no AllowEdit check applies
                                // here, only whether the detail item was created.
                                for (int i = 0; i < numCol; i++)
                                {
                                    // The detail item is found by group, calculation item and
                                    // income category together.
                                    CTCItem icItem = allCtcItems.FilterDetailItem(ctcGroupItem.CalculationGroupID, ctcLineItem.CalculationItemID, companyIncomeCategories[i].CompanyIncomeCategoryID);
                                    if (icItem.CreatedByUserID != 0)
                                    {
                                            if (!String.IsNullOrEmpty(worksheetRow[(worksheetRowCellIndex + i)]))
                                            {
                                                if (!Decimal.TryParse(worksheetRow[(worksheetRowCellIndex + i)], System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out decimal value))
                                                    throw new ValidationException($"Invalid worksheet value.\nSheet: {sheetName}\nGroup: {groupName}\nItem: {ci.DisplayText}\nValue: {worksheetRow[(worksheetRowCellIndex + i)]}");
                                                if (allWorksheetMappings.FilterDetail("CTC", String.Empty, icItem.CTCItemID).CreatedByUserID == 0)
                                                {
                                                    LogLogic.LogChange<CTCItem>(db.TransactionID,
                                                        icItem.CTCItemID,
                                                        lockInfo.UserID,
                                                        icItem,
                                                        (x) =>
                                                        {
                                                            x.CalculationValue = Math.Round(value, decimalPlaces);
                                                            x.ModifiedByUserID = lockInfo.UserID;
                                                            x.DateModified = DateTime.Now;
                                                        });
                                                    var log3 = db.ExcelMeta.Create();
                                                    LogLogic.LogChange<ExcelMeta>(db.TransactionID, log3.ExcelMetaID.GetHashCode(), lockInfo.UserID, log3, (x) =>
                                                    {
                                                        x.CalculationType = "TP";
                                                        x.CalculationID = taxPeriodID;
                                                        x.ItemType = "CTC:";
                                                        x.ItemID = icItem.CTCItemID;
                                                        x.CreatedByUserID = lockInfo.UserID;
                                                        x.DateCreated = DateTime.Now;
                                                        x.ModifiedByUserID = lockInfo.UserID;
                                                        x.DateModified = x.DateCreated;
                                                        db.ExcelMeta.Add(x);
                                                    });
                                                }
                                            }
                                    }
                                }
                            }
                            // Moves the cursor from the group's last row to the next group's first
                            // row. The strict greater-than check lets the cursor equal the row
                            // count after the final group.
                            indx++;
                            if (indx > worksheetRows.Count)
                                throw new ValidationException($"Worksheet and RenveFen are out of sync. Please synchronise before updating values.\nSheet: {sheetName}");
                        }
                        // Rows left over after every group has been walked also mean the sheet is
                        // out of sync. Example: 12 rows sent while the groups consumed 11 fails
                        // here.
                        if (worksheetRows.Count > indx)
                            throw new ValidationException($"Worksheet and RenveFen are out of sync. Please synchronise before updating values.\nSheet: {sheetName}");
                    }
                }

                #endregion

                #region DTC xml

                // The DTC sheet follows the same gate as CTC: an editable calculation for these
                // roles and a "Tp_DTC" entry in values.
                if (DTCLogic.IsCalculationEditable(db, calcHeader.Id, roles))
                {
                    sheetName = "Tp_DTC";
                    if (values.ContainsKey(sheetName))
                    {
                        // Earlier DTC ExcelMeta rows are marked for removal before the sheet is
                        // read again, as in the CTC section.
                        List<ExcelMeta> trkToRemove = allExcelMetas.FilterByItemType("DTC");
                        db.ExcelMeta.RemoveRange(trkToRemove);
                        worksheetRows = values[sheetName];
                        indx = 0;
                        foreach (CalculationGroup dtcGroup in dtcGroups)
                        {
                            // The group's DTC item supplies the CalculationGroupID used to gather
                            // the group's items below.
                            DTCItem dtcItem = allDtcItems.FilterByCalculationGroup(dtcGroup.CalculationGroupID);
                            // Hidden groups and DTC_E take no rows on the sheet.
                            if (dtcGroup.Hidden || dtcGroup.GroupCode == "DTC_E")
                                continue;
                            List<string> worksheetRow = worksheetRows[indx];
                            // Every DTC row is expected to have three cells: the label, the
                            // closing CA value and the closing TB value. On the group row only the
                            // width and label are checked, and its values are not read.
                            if (worksheetRow.Count != 3)
                                throw new ValidationException($"Worksheet and RenveFen are out of sync. Please synchronise before updating values.\nSheet: {sheetName}\nGroup: {dtcGroup.DisplayText}");
                            int worksheetRowCellIndex = 0;
                            if (worksheetRow[worksheetRowCellIndex] != dtcGroup.DisplayText)
                                throw new ValidationException($"Worksheet and RenveFen are out of sync. Please synchronise before updating values.\nSheet: {sheetName}\nGroup: {dtcGroup.DisplayText}");
                            // Items are ordered by Sequence, so the sheet rows must follow that
                            // order; a duplicate Sequence makes SortedList.Add throw.
                            SortedList<int, DTCItem> sortedItems = new SortedList<int, DTCItem>();
                            foreach (DTCItem dtci in allDtcItems.FilterAllItemsInGroup(dtcItem.CalculationGroupID))
                            {
                                CalculationItem ci = dtcItems.FilterItem(dtci.CalculationItemID);
                                sortedItems.Add(ci.Sequence, dtci);
                            }
                            foreach (KeyValuePair<int, DTCItem> items in sortedItems)
                            {
                                indx++;
                                if (indx >= worksheetRows.Count)
                                    throw new ValidationException($"Worksheet and RenveFen are out of sync. Please synchronise before updating values.\nSheet: {sheetName}");
                                DTCItem dtcActiveItem = items.Value;
                                CalculationItem ci = dtcItems.FilterItem(dtcActiveItem.CalculationItemID);
                                worksheetRowCellIndex = 0;
                                worksheetRow = worksheetRows[indx];
                                if (worksheetRow[worksheetRowCellIndex] != ci.DisplayText)
                                    throw new ValidationException($"Worksheet and RenveFen are out of sync. Please synchronise before updating values.\nSheet: {sheetName}\nGroup: {dtcGroup.DisplayText}\nItem: {ci.DisplayText}");
                                // Starting from the stored closing values means an empty or mapped
                                // cell leaves that side unchanged when the other side is updated.
                                decimal closingCA = dtcActiveItem.ClosingCA;
                                decimal closingTB = dtcActiveItem.ClosingTB;
                                worksheetRowCellIndex++;
                                bool updateClosingCA = false;
                                // Cell 1 holds the closing CA value.
                                if (!String.IsNullOrEmpty(worksheetRow[worksheetRowCellIndex]))
                                {
                                    if (!Decimal.TryParse(worksheetRow[worksheetRowCellIndex], System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out decimal value))
                                        throw new ValidationException($"Invalid worksheet value.\nSheet: {sheetName}\nGroup: {dtcGroup.DisplayText}\nItem: {ci.DisplayText}\nValue: {worksheetRow[worksheetRowCellIndex]}");
                                    // CA and TB are gated separately, using mapping columns "CCA"
                                    // and "CTB", so one side of an item can be mapped while the
                                    // other is taken from the sheet.
                                    if (allWorksheetMappings.FilterDetail("DTC", "CCA", dtcActiveItem.DTCItemID).CreatedByUserID == 0)
                                    {
                                        closingCA = value;
                                        updateClosingCA = true;
                                    }
                                }
                                worksheetRowCellIndex++;
                                bool updateClosingTB = false;
                                // Cell 2 holds the closing TB value.
                                if (!String.IsNullOrEmpty(worksheetRow[worksheetRowCellIndex]))
                                {
                                    if (!Decimal.TryParse(worksheetRow[worksheetRowCellIndex], System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out decimal value))
                                        throw new ValidationException($"Invalid worksheet value.\nSheet: {sheetName}\nGroup: {dtcGroup.DisplayText}\nItem: {ci.DisplayText}\nValue: {worksheetRow[worksheetRowCellIndex]}");
                                    if (allWorksheetMappings.FilterDetail("DTC", "CTB", dtcActiveItem.DTCItemID).CreatedByUserID == 0)
                                    {
                                        closingTB = value;
                                        updateClosingTB = true;
                                    }
                                }
                                // The item is updated only when at least one side was accepted;
                                // both values are passed, one of which may be the unchanged stored
                                // value.
                                if (updateClosingCA || updateClosingTB)
                                {
                                    // A blank default journal falls back to the fixed name
                                    // "Deferred tax income statement".
                                    string defaultJournal = dtcActiveItem.DefaultJournal;
                                    if (String.IsNullOrEmpty(defaultJournal))
                                        defaultJournal = "Deferred tax income statement"; //default journal should exist anyway
                                    decimal deferredTax = DTCLogic.GetDT(dtcActiveItem.ClosingCA, dtcActiveItem.ClosingTB, dtcActiveItem.ClosingRate);
                                    // The update passes the new closing CA and TB with the company
                                    // and period from the calculation header, fixed journal names,
                                    // the group, the tax journal header id, the rounding places,
                                    // the journal method flag and the lock info.
                                    DTCLogic.UpdateItemPassthrough(db, calcHeader.CompanyId, calcHeader.TaxPeriodId, dtcActiveItem, null, false, deferredTax, closingCA, closingTB, "Deferred tax - standing journal", "Deferred tax balance sheet", defaultJournal, dtcGroup, taxJournalHeader.TaxJournalHeaderID, decimalPlaces, project17Method, lockInfo);
                                    // One ExcelMeta row is added per side that changed, so an item
                                    // whose CA and TB both changed is tracked twice: once as
                                    // "DTC:CCA" and once as "DTC:CTB".
                                    if (updateClosingCA)
                                    {
                                        var log3 = db.ExcelMeta.Create();
                                        LogLogic.LogChange<ExcelMeta>(db.TransactionID, log3.ExcelMetaID.GetHashCode(), lockInfo.UserID, log3, (x) =>
                                        {
                                            x.CalculationType = "TP";
                                            x.CalculationID = taxPeriodID;
                                            x.ItemType = "DTC:CCA";
                                            x.ItemID = dtcActiveItem.DTCItemID;
                                            x.CreatedByUserID = lockInfo.UserID;
                                            x.DateCreated = DateTime.Now;
                                            x.ModifiedByUserID = lockInfo.UserID;
                                            x.DateModified = x.DateCreated;
                                            db.ExcelMeta.Add(x);
                                        });
                                    }
                                    if (updateClosingTB)
                                    {
                                        var log3 = db.ExcelMeta.Create();
                                        LogLogic.LogChange<ExcelMeta>(db.TransactionID, log3.ExcelMetaID.GetHashCode(), lockInfo.UserID, log3, (x) =>
                                        {
                                            x.CalculationType = "TP";
                                            x.CalculationID = taxPeriodID;
                                            x.ItemType = "DTC:CTB";
                                            x.ItemID = dtcActiveItem.DTCItemID;
                                            x.CreatedByUserID = lockInfo.UserID;
                                            x.DateCreated = DateTime.Now;
                                            x.ModifiedByUserID = lockInfo.UserID;
                                            x.DateModified = x.DateCreated;
                                            db.ExcelMeta.Add(x);
                                        });
                                    }
                                }
                            }
                            // After the items of group DTC_A, the sheet may contain an extra
                            // "Foreign currency adjustment" row, which is checked here.
                            if (dtcGroup.GroupCode == "DTC_A")
                            {
                                indx++;
                                if (indx >= worksheetRows.Count)
                                    throw new ValidationException($"Worksheet and RenveFen are out of sync. Please synchronise before updating values.\nSheet: {sheetName}");
                                worksheetRowCellIndex = 0;
                                worksheetRow = worksheetRows[indx];
                                // When present, the extra row is accepted only for a foreign
                                // company; its cells are not read.
                                if (worksheetRow[worksheetRowCellIndex] == "Foreign currency adjustment")
                                {
                                    if (!company.IsForeign)
                                        throw new ValidationException($"Worksheet and RenveFen are out of sync. Please synchronise before updating values.\nSheet: {sheetName}\nGroup: {dtcGroup.DisplayText}");
                                }
                                else
                                {
                                    // When the extra row is absent, a foreign company whose period
                                    // starts before the FC valid date is out of sync; in every
                                    // other case the row simply is not expected.
                                    if (company.IsForeign && taxPeriod.StartDate < fcValidDate)
                                        throw new ValidationException($"Worksheet and RenveFen are out of sync. Please synchronise before updating values.\nSheet: {sheetName}\nGroup: {dtcGroup.DisplayText}");
                                    // Stepping back means the row just inspected is read again as
                                    // the next group's row after the increment below.
                                    indx--; //A.1a row was not displayed
                                }
                            }
                            // Moves to the next group's row; as in CTC, the cursor may equal the
                            // row count after the final group.
                            indx++;
                            if (indx > worksheetRows.Count)
                                throw new ValidationException($"Worksheet and RenveFen are out of sync. Please synchronise before updating values.\nSheet: {sheetName}");
                        }
                        // Unconsumed rows at the end of the DTC sheet are rejected.
                        if (worksheetRows.Count > indx)
                            throw new ValidationException($"Worksheet and RenveFen are out of sync. Please synchronise before updating values.\nSheet: {sheetName}");
                    }
                }

                #endregion

                #region CTL xml

                // Unlike the other two checks, CTL editability is awaited and keyed by the tax
                // period instead of the calculation header.
                if (await CTLLogic.IsCalculationEditable(db, taxPeriodID, roles))
                {
                    sheetName = "Tp_CTL";
                    if (values.ContainsKey(sheetName))
                    {
                        // Earlier CTL ExcelMeta rows are marked for removal before the sheet is
                        // read again.
                        List<ExcelMeta> trkToRemove = allExcelMetas.FilterByItemType("CTL");
                        db.ExcelMeta.RemoveRange(trkToRemove);
                        worksheetRows = values[sheetName];
                        indx = 0;
                        // Example: a history of 3 tax years gives rows of 4 cells, with the label
                        // in cell 0 and one cell per year after it.
                        int numCol = taxYears.Count + 1; //plus one for description column
                        foreach (CalculationGroup ctlGroup in ctlGroups)
                        {
                            // Groups CTL_A, CTL_B and CTL_K take no rows on the sheet.
                            if (ctlGroup.GroupCode == "CTL_A" ||
                                ctlGroup.GroupCode == "CTL_B" ||
                                ctlGroup.GroupCode == "CTL_K")
                                continue;

                            List<string> worksheetRow = worksheetRows[indx];
                            // Group rows must have exactly the label plus one cell per history
                            // year.
                            if (worksheetRow.Count != numCol)
                                throw new ValidationException($"Worksheet and RenveFen are out of sync. Please synchronise before updating values.\nSheet: {sheetName}\nGroup: {ctlGroup.DisplayText}");
                            int worksheetRowCellIndex = 0;
                            if (worksheetRow[worksheetRowCellIndex] != ctlGroup.DisplayText)
                                throw new ValidationException($"Worksheet and RenveFen are out of sync. Please synchronise before updating values.\nSheet: {sheetName}\nGroup: {ctlGroup.DisplayText}");
                            worksheetRowCellIndex++;
                            // The ordered query is lazy, so it is evaluated again at each Any()
                            // and foreach below.
                            IOrderedEnumerable<CalculationItem> calcItems = ctlItems.FilterByGroup(ctlGroup.CalculationGroupID).OrderBy(ci => ci.Sequence);
                            // A group without items, other than CTL_C, holds its values on the
                            // group row itself, one cell per history item.
                            if (!calcItems.Any() && ctlGroup.GroupCode != "CTL_C")
                            {
                                List<CTLItem> ctlItems2 = allCtlItems.FilterHistoryByGroup(taxYears, ctlGroup.CalculationGroupID);
                                // Cell 1 + i pairs with the i-th history item, so the order
                                // returned by FilterHistoryByGroup decides which year each cell
                                // belongs to.
                                for (int i = 0; i < ctlItems2.Count(); i++)
                                {
                                    CTLItem ctlItem = ctlItems2[i];
                                    string cellValue = worksheetRow[worksheetRowCellIndex + i];
                                    // Blank cells keep the stored value.
                                    if (String.IsNullOrEmpty(cellValue))
                                        continue;
                                    // The year's description is only used to name the column in
                                    // the error message.
                                    string taxYearDescription = taxYears.Where(p => p.TaxYearID == ctlItem.TaxYearID).FirstOrDefault().Description;
                                    if (!Decimal.TryParse(cellValue, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out decimal value))
                                        throw new ValidationException($"Invalid worksheet value.\nSheet: {sheetName}\nGroup: {ctlGroup.DisplayText}\nColumn: {taxYearDescription}\nValue: {cellValue}");
                                    if (allWorksheetMappings.FilterDetail("CTL", String.Empty, ctlItem.CTLItemID).CreatedByUserID == 0)
                                    {
                                        // The cell's own tax year is loaded because the CTL update
                                        // receives it alongside the first year and the last
                                        // accepted year.
                                        TaxYear cellTaxYear = db.SelectTaxYear(ctlItem.TaxYearID);
                                        // In group CTL_I, only the cell for this period's own tax
                                        // year is written, and only for a foreign company; every
                                        // other CTL_I cell is ignored.
                                        if (ctlGroup.GroupCode == "CTL_I")
                                        {
                                            if (company.IsForeign && ctlItem.TaxYearID == taxYear.TaxYearID)
                                            {
                                                // Each CTL cell is passed to
                                                // UpdateCellValuePassthrough and saved at once,
                                                // before its ExcelMeta row is added, rather than
                                                // waiting for the final save.
                                                CTLLogic.UpdateCellValuePassthrough(db, ctlItem, null, taxPeriodID, value, String.Empty, String.Empty, String.Empty, ctlobHeader, assessableIncomeItem, ctlGroup, new CalculationItem(), firstTaxYear, cellTaxYear, lastAcceptedTaxYear, taxJournalHeader, taxJournalItems, companyJournals, decimalPlaces, lockInfo);
                                                await db.SaveChangesAsync();
                                                var log3 = db.ExcelMeta.Create();
                                                LogLogic.LogChange<ExcelMeta>(db.TransactionID, log3.ExcelMetaID.GetHashCode(), lockInfo.UserID, log3, (x) =>
                                                {
                                                    x.CalculationType = "TP";
                                                    x.CalculationID = taxPeriodID;
                                                    x.ItemType = "CTL:";
                                                    x.ItemID = ctlItem.CTLItemID;
                                                    x.CreatedByUserID = lockInfo.UserID;
                                                    x.DateCreated = DateTime.Now;
                                                    x.ModifiedByUserID = lockInfo.UserID;
                                                    x.DateModified = x.DateCreated;
                                                    db.ExcelMeta.Add(x);
                                                });
                                            }
                                        }
                                        else
                                        {
                                            // In the other item-less groups, every non-empty,
                                            // unmapped cell is written.
                                            CTLLogic.UpdateCellValuePassthrough(db, ctlItem, null, taxPeriodID, value, String.Empty, String.Empty, String.Empty, ctlobHeader, assessableIncomeItem, ctlGroup, new CalculationItem(), firstTaxYear, cellTaxYear, lastAcceptedTaxYear, taxJournalHeader, taxJournalItems, companyJournals, decimalPlaces, lockInfo);
                                            await db.SaveChangesAsync();
                                            var log3 = db.ExcelMeta.Create();
                                            LogLogic.LogChange<ExcelMeta>(db.TransactionID, log3.ExcelMetaID.GetHashCode(), lockInfo.UserID, log3, (x) =>
                                            {
                                                x.CalculationType = "TP";
                                                x.CalculationID = taxPeriodID;
                                                x.ItemType = "CTL:";
                                                x.ItemID = ctlItem.CTLItemID;
                                                x.CreatedByUserID = lockInfo.UserID;
                                                x.DateCreated = DateTime.Now;
                                                x.ModifiedByUserID = lockInfo.UserID;
                                                x.DateModified = x.DateCreated;
                                                db.ExcelMeta.Add(x);
                                            });
                                        }
                                    }
                                }
                            }
                            // Groups with items have one row per item after the group row, with
                            // the same cell layout.
                            if (calcItems.Any())
                            {
                                foreach (CalculationItem calcItem in calcItems)
                                {
                                    // In CTL_C, only the item labelled with this period's tax year
                                    // description appears on the sheet; other items consume no
                                    // row.
                                    if (ctlGroup.GroupCode == "CTL_C" && calcItem.DisplayText != taxYear.Description)
                                        continue;
                                    // Each shown item takes the next row; running out of rows is
                                    // reported as out of sync.
                                    indx++;
                                    if (indx >= worksheetRows.Count)
                                        throw new ValidationException($"Worksheet and RenveFen are out of sync. Please synchronise before updating values.\nSheet: {sheetName}");
                                    worksheetRowCellIndex = 0;
                                    worksheetRow = worksheetRows[indx];
                                    if (worksheetRow[worksheetRowCellIndex] != calcItem.DisplayText)
                                        throw new ValidationException($"Worksheet and RenveFen are out of sync. Please synchronise before updating values.\nSheet: {sheetName}\nGroup: {ctlGroup.DisplayText}\nItem: {calcItem.DisplayText}");
                                    worksheetRowCellIndex++;
                                    // The history items for this group and item are read from the
                                    // database, one for each year column, and cell 1 + i pairs
                                    // with the i-th of them.
                                    List<CTLItem> ctlItems2 = db.SelectCTLItemsHistoryByCTLHeaderGroupAndItem(ctlHeader.CTLHeaderID, ctlGroup.CalculationGroupID, calcItem.CalculationItemID);
                                    for (int i = 0; i < ctlItems2.Count; i++)
                                    {
                                            CTLItem ctlItem = ctlItems2[i];
                                            string cellValue = worksheetRow[worksheetRowCellIndex + i];
                                            if (String.IsNullOrEmpty(cellValue))
                                                continue;
                                            string taxYearDescription = taxYears.Where(p => p.TaxYearID == ctlItem.TaxYearID).FirstOrDefault().Description;
                                            if (!Decimal.TryParse(cellValue, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out decimal value))
                                                throw new ValidationException($"Invalid worksheet value.\nSheet: {sheetName}\nGroup: {ctlGroup.DisplayText}\nItem: {calcItem.DisplayText}\nColumn: {taxYearDescription}\n: Value: {cellValue}");
                                            if (allWorksheetMappings.FilterDetail("CTL", String.Empty, ctlItem.CTLItemID).CreatedByUserID == 0)
                                            {
                                                TaxYear cellTaxYear = db.SelectTaxYear(ctlItem.TaxYearID);
                                                // CTL_C cells are written under extra conditions
                                                // when the opening balances are accepted.
                                                if (ctlGroup.GroupCode == "CTL_C")
                                                {
                                                    if (ctlobHeader.IsAccepted)
                                                    {
                                                        // With accepted opening balances, a year qualifies
                                                        // when it ended before the last accepted year
                                                        // started. Example: a year ending the day before
                                                        // that start qualifies, while one ending on or after
                                                        // it does not.
                                                        if (cellTaxYear.EndDate < lastAcceptedTaxYear.StartDate)//tax years in the past
                                                        {
                                                            CTLLogic.UpdateCellValuePassthrough(db, ctlItem, null, taxPeriodID, value, String.Empty, String.Empty, String.Empty, ctlobHeader, assessableIncomeItem, ctlGroup, calcItem, firstTaxYear, cellTaxYear, lastAcceptedTaxYear, taxJournalHeader, taxJournalItems, companyJournals, decimalPlaces, lockInfo);
                                                            await db.SaveChangesAsync();
                                                            var log3 = db.ExcelMeta.Create();
                                                            LogLogic.LogChange<ExcelMeta>(db.TransactionID, log3.ExcelMetaID.GetHashCode(), lockInfo.UserID, log3, (x) =>
                                                            {
                                                                x.CalculationType = "TP";
                                                                x.CalculationID = taxPeriodID;
                                                                x.ItemType = "CTL:";
                                                                x.ItemID = ctlItem.CTLItemID;
                                                                x.CreatedByUserID = lockInfo.UserID;
                                                                x.DateCreated = DateTime.Now;
                                                                x.ModifiedByUserID = lockInfo.UserID;
                                                                x.DateModified = x.DateCreated;
                                                                db.ExcelMeta.Add(x);
                                                            });
                                                        }
                                                        else if (calcItem.DisplayText == taxYear.Description) //current year
                                                        {
                                                            CTLLogic.UpdateCellValuePassthrough(db, ctlItem, null, taxPeriodID, value, String.Empty, String.Empty, String.Empty, ctlobHeader, assessableIncomeItem, ctlGroup, calcItem, firstTaxYear, cellTaxYear, lastAcceptedTaxYear, taxJournalHeader, taxJournalItems, companyJournals, decimalPlaces, lockInfo);
                                                            await db.SaveChangesAsync();
                                                            var log3 = db.ExcelMeta.Create();
                                                            LogLogic.LogChange<ExcelMeta>(db.TransactionID, log3.ExcelMetaID.GetHashCode(), lockInfo.UserID, log3, (x) =>
                                                            {
                                                                x.CalculationType = "TP";
                                                                x.CalculationID = taxPeriodID;
                                                                x.ItemType = "CTL:";
                                                                x.ItemID = ctlItem.CTLItemID;
                                                                x.CreatedByUserID = lockInfo.UserID;
                                                                x.DateCreated = DateTime.Now;
                                                                x.ModifiedByUserID = lockInfo.UserID;
                                                                x.DateModified = x.DateCreated;
                                                                db.ExcelMeta.Add(x);
                                                            });
                                                        }
                                                    }
                                                    else
                                                    {
                                                        CTLLogic.UpdateCellValuePassthrough(db, ctlItem, null, taxPeriodID, value, String.Empty, String.Empty, String.Empty, ctlobHeader, assessableIncomeItem, ctlGroup, calcItem, firstTaxYear, cellTaxYear, lastAcceptedTaxYear, taxJournalHeader, taxJournalItems, companyJournals, decimalPlaces, lockInfo);
                                                        await db.SaveChangesAsync();
                                                        var log3 = db.ExcelMeta.Create();
                                                        LogLogic.LogChange<ExcelMeta>(db.TransactionID, log3.ExcelMetaID.GetHashCode(), lockInfo.UserID, log3, (x) =>
                                                        {
                                                            x.CalculationType = "TP";
                                                            x.CalculationID = taxPeriodID;
                                                            x.ItemType = "CTL:";
                                                            x.ItemID = ctlItem.CTLItemID;
                                                            x.CreatedByUserID = lockInfo.UserID;
                                                            x.DateCreated = DateTime.Now;
                                                            x.ModifiedByUserID = lockInfo.UserID;
                                                            x.DateModified = x.DateCreated;
                                                            db.ExcelMeta.Add(x);
                                                        });
                                                    }
                                                }
                                                else
                                                {
                                                    // Item rows in groups other than CTL_C are written
                                                    // whenever the cell is non-empty and unmapped.
                                                    CTLLogic.UpdateCellValuePassthrough(db, ctlItem, null, taxPeriodID, value, String.Empty, String.Empty, String.Empty, ctlobHeader, assessableIncomeItem, ctlGroup, calcItem, firstTaxYear, cellTaxYear, lastAcceptedTaxYear, taxJournalHeader, taxJournalItems, companyJournals, decimalPlaces, lockInfo);
                                                    await db.SaveChangesAsync();
                                                    var log3 = db.ExcelMeta.Create();
                                                    LogLogic.LogChange<ExcelMeta>(db.TransactionID, log3.ExcelMetaID.GetHashCode(), lockInfo.UserID, log3, (x) =>
                                                    {
                                                        x.CalculationType = "TP";
                                                        x.CalculationID = taxPeriodID;
                                                        x.ItemType = "CTL:";
                                                        x.ItemID = ctlItem.CTLItemID;
                                                        x.CreatedByUserID = lockInfo.UserID;
                                                        x.DateCreated = DateTime.Now;
                                                        x.ModifiedByUserID = lockInfo.UserID;
                                                        x.DateModified = x.DateCreated;
                                                        db.ExcelMeta.Add(x);
                                                    });
                                                }
                                            }
                                    }
                                }
                            }
                            // Moves to the next group's row, allowing the cursor to equal the row
                            // count after the final group.
                            indx++;
                            if (indx > worksheetRows.Count)
                                throw new ValidationException($"Worksheet and RenveFen are out of sync. Please synchronise before updating values.\nSheet: {sheetName}");
                        }
                        // Unconsumed rows at the end of the CTL sheet are rejected.
                        if (worksheetRows.Count > indx)
                            throw new ValidationException($"Worksheet and RenveFen are out of sync. Please synchronise before updating values.\nSheet: {sheetName}");
                    }
                }

                #endregion

                // Pending item changes and ExcelMeta additions and removals are saved before any
                // recalculation runs.
                await db.SaveChangesAsync();

                // The recalculations run in a fixed order: CTC, all DTC journals, DTC, then the
                // journal for the tax period. They run even when no sheet was applied.
                await CalculationLogic.CalculateCTC(db, calcHeader.Id, lockInfo);
                await CalculationLogic.CalculateAllDTCJournals(db, calcHeader.Id, lockInfo);
                await CalculationLogic.CalculateDTC(db, calcHeader.Id, lockInfo);
                await CalculationLogic.CalculateJournal(db, calcHeader.TaxPeriodId, lockInfo);
            }
            catch (Exception ex) { exception = ex; }
            // The once-off lock is removed on both paths, as in GetSheetXML.
            if(lockInfo.OnceOff) await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            if (exception != null)
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture((Exception)exception).Throw();
        }


        #endregion
    }
}
#pragma warning restore CS1591
