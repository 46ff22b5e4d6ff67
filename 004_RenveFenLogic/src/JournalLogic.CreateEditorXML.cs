/*
 * Builds the journal editor view for one calculation group or calculation item. It loads the
 * calculation, its company, period, year, related headers and currencies, and tries to take the
 * edit lock. It copies those records into data objects for an XML list and lays out a four-column
 * grid: a title row, a heading row, then four rows for each journal item with a non-zero value.
 * Everything is read through the passed context before the output is built. The lock attempt must
 * come before the editable flag and the lock details are worked out, because both depend on its
 * result.
 */
using MoreLinq;
using EnumsNET;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Data.Helpers;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using RenveFen.Utilities;
using Z.EntityFramework.Plus;
using Z.BulkOperations;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Company = RenveFen.Framework.Model.Entities.Company;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;
using Group = RenveFen.Framework.Model.Entities.Group;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using CompanyJournal = RenveFen.Framework.Model.Entities.CompanyJournal;
using CompanyCurrency = RenveFen.Framework.Model.Entities.CompanyCurrency;
using User = RenveFen.Framework.Model.Entities.User;

namespace RenveFen.Logic
{
    public static partial class JournalLogic
    {
        /// <summary>
        /// Returns the XML data list and the grid together in one GridResult; itemID is cast to int
        /// when itemType is Group.
        /// </summary>
        public static async Task<GridResult> CreateEditorXML(IRenveFenDbContext db, int calcHeaderID, long itemID, JournalItemType itemType, string itemSource, LockInfo lockInfo, string[] roles)
        {
            // Sets the precision used by the zero test that decides which journal items appear in
            // the grid.
            int decimalPlaces = await GlobalLogic.GetDecimalPlaces(db);

            CalcHeader calcHeader = await DatabaseSelector.SelectCalcHeader(db, calcHeaderID);
            Company company = await DatabaseSelector.SelectCompany(db, calcHeader.CompanyId);
            TaxPeriod taxPeriod = await DatabaseSelector.SelectTaxPeriod(db, calcHeader.TaxPeriodId);
            var taxYear = DatabaseSelector.SelectTaxYear(db, taxPeriod.TaxYearID);
            CTLHeader ctlHeader = DatabaseSelector.SelectCTLHeaderByTaxPeriod(db, taxPeriod.TaxPeriodID);
            CTLOBHeader ctlobHeader = DatabaseSelector.SelectCTLOBHeaderByCompany(db, calcHeader.CompanyId);
            TaxJournalHeader taxJournalHeader = DatabaseSelector.SelectTaxJournalHeaderByCalculation(db, calcHeaderID);
            DDTHeader ddtHeader = DatabaseSelector.SelectDDTHeaderByCompanyTaxPeriod(db, company.CompanyID, taxPeriod.TaxPeriodID);
            DISBSHeader disbsHeader = DatabaseSelector.SelectDISBSHeaderByCompanyTaxPeriod(db, company.CompanyID, taxPeriod.TaxPeriodID);
            GLRHeader glrHeader = DatabaseSelector.SelectGLRHeaderByCompanyTaxPeriod(db, company.CompanyID, taxPeriod.TaxPeriodID);
            CalculationState calculationState = DatabaseSelector.SelectCalculationState(db, calcHeader.CalculationStateId);
            List<Group> currentGroups = await FetchHelper.SelectGroupsByCompany(db, calcHeader.CompanyId);
            // These periods are searched later to name the month in the Passed In column.
            List<TaxPeriod> journalTaxPeriods = await FetchHelper.SelectTaxPeriodsByJournal(db, taxJournalHeader.TaxJournalHeaderID);

            // Empty defaults: if itemType is neither Group nor Item, no journal rows are produced
            // and journalString stays empty.
            List<CompanyJournal> companyJournals = new List<CompanyJournal>();
            List<TaxJournalItem> taxJournalItems = new List<TaxJournalItem>();
            CalculationGroup calculationGroup = new CalculationGroup();
            CalculationItem calculationItem = new CalculationItem();
            // The two checks are independent, so only the branch matching itemType loads the
            // entity and its journal items.
            if (itemType == JournalItemType.Group)
            {
                calculationGroup = DatabaseSelector.SelectCalculationGroup(db, (int)itemID);
                companyJournals = FetchHelper.SelectCompanyJournalsByJournalAndCalculationGroup(db, taxJournalHeader.TaxJournalHeaderID, calculationGroup.CalculationGroupID);
                taxJournalItems = DatabaseSelector.SelectTaxJournalItemsByJournalAndCalculationGroup(db, taxJournalHeader.TaxJournalHeaderID, calculationGroup.CalculationGroupID);
            }
            if (itemType == JournalItemType.Item)
            {
                calculationItem = DatabaseSelector.SelectCalculationItem(db, itemID);
                companyJournals = FetchHelper.SelectCompanyJournalsByJournalAndCalculationItem(db, taxJournalHeader.TaxJournalHeaderID, calculationItem.CalculationItemID);
                taxJournalItems = DatabaseSelector.SelectTaxJournalItemsByJournalAndCalculationItem(db, taxJournalHeader.TaxJournalHeaderID, calculationItem.CalculationItemID);
            }

            // Local and functional currencies are taken as in effect on the tax period's end date.
            CompanyCurrency localCurrency = FetchHelper.SelectLC(db, company.CompanyID, taxPeriod.EndDate);
            var lc = DatabaseSelector.SelectCurrency(db, localCurrency.CurrencyID);
            CompanyCurrency functionalCurrency = FetchHelper.SelectFC(db, company.CompanyID, taxPeriod.EndDate);
            var fc = DatabaseSelector.SelectCurrency(db, functionalCurrency.CurrencyID);

            // The calculation becomes editable only when the lock is acquired and
            // IsCalculationEditable also allows it.
            bool editable = false;
            var (acquiredLock, lockObj) = await AccessLogic.TryGetLock(db, lockInfo);
            // The name comes from the lock's creator, so when another user holds the lock, that
            // user's name is shown.
            User user = await DatabaseSelector.SelectUser(db, lockObj.CreatedByUserID);
            if (acquiredLock)
            { 
                editable = IsCalculationEditable(db, calcHeaderID, roles);
            }

            CalcType calcType = new CalcType()
            {
                Value = "Journal_Editor",
                NumberFormat = await GlobalLogic.CreateNumberFormat(db),
                PercentageFormat = await GlobalLogic.CreatePercentageFormat(db),
                ExchangeRateFormat = await GlobalLogic.CreateExchangeRateFormat(db)
            };

            // LockInfo stays empty when this call holds the lock; otherwise LockLogic describes
            // the existing lock.
            RenveFen.Data.Lock l = new RenveFen.Data.Lock()
            {
                UserName = string.Format("{0} {1}", user.FirstName, user.LastName),
                LockInfo = acquiredLock ? string.Empty : await RenveFen.Logic.Global.LockLogic.GetLockInfo(db, lockObj),
                LockExpiry = LockLogic.GetLockExpiry(lockObj)
            };

            var lockData = l.CopyFrom(lockObj);
            var currentCalc = new RenveFen.Data.CurrentCalculation() { StateName = calculationState.StateName, Editable = editable }.CopyFrom(calcHeader);
            var taxPeriodData = new RenveFen.Data.TaxPeriod().CopyFrom(taxPeriod);
            var taxYearData = new RenveFen.Data.TaxYear().CopyFrom(taxYear);
            var companyData = new RenveFen.Data.Company().CopyFrom(company);
            var journal = new RenveFen.Data.Journal().CopyFrom(taxJournalHeader);
            XmlList groups = new XmlList("gl");
            foreach (var group in currentGroups)
            {
                groups.Add(new RenveFen.Data.Group().CopyFrom(group));
            }
            var ctl = new RenveFen.Data.CTL().CopyFrom(ctlHeader, ctlobHeader);
            var ddt = new RenveFen.Data.DDT().CopyFrom(ddtHeader);
            var disbs = new RenveFen.Data.DISBS().CopyFrom(disbsHeader);
            var glr = new RenveFen.Data.GLR().CopyFrom(glrHeader);
            var localCurrencyData = new LocalCurrency().CopyFrom(lc);
            var functionalCurrencyData = new FunctionalCurrency().CopyFrom(fc);
            // A CalculationGroup or CalculationItem whose CreatedByUserID is zero, as with the
            // unloaded placeholder from above, yields null here instead of a data object.
            var calculationGroupData = calculationGroup.CreatedByUserID == 0 ? null : new RenveFen.Data.CalculationGroup().CopyFrom(calculationGroup);
            var calculationItemData = calculationItem.CreatedByUserID == 0 ? null : new RenveFen.Data.CalculationItem().CopyFrom(calculationItem);

            ColumnList columns = new ColumnList();

            // ct hands out column indices in order: Item 0, DR 1, CR 2, PassedIn 3.
            int ct = 0;

            columns
                .AddColumn<string>(ct++, "Item", 500, Column.ColumnTypes.TextBox, 50, 10, null, null, null, null, true, true)
                .AddColumn<decimal>(ct++, "DR", 100, Column.ColumnTypes.TextBox, 50, 10)
                .AddColumn<decimal>(ct++, "CR", 100, Column.ColumnTypes.TextBox, 50, 10)
                .AddColumn<string>(ct++, "PassedIn", 100, Column.ColumnTypes.TextBox, 50, 10);

            RowList rows = new RowList();
            CellList gridCells = new CellList();
            int i = 0;

            string journalString = string.Empty;
            if (itemType == JournalItemType.Group)
            {
                journalString = calculationGroup.DisplayText;
            }
            if (itemType == JournalItemType.Item)
            {
                journalString = calculationItem.DisplayText;
            }

            // The title spans columns.Count (four) columns, e.g. "Src - Journal Details - [Acme -
            // Q1]  (Rent)".
            gridCells.AddCell<string>(columns.ColumnIndex("Item"), string.Format(@"{0} - Journal Details - [{1} - {2}]  ({3})", itemSource, company.CompanyName, taxPeriod.Description, journalString), StyleName.zzzTitle, columns.Count);
            rows.AddRow(i++, null, true, true, true, null, null, null, null, null, gridCells);
            gridCells = new CellList();
            // Heading cells carry fixed negative identifiers, while data cells below carry the
            // item's TaxJournalItemID.
            gridCells.AddCell<string>(columns.ColumnIndex("DR"), "Dr", StyleName.zzzColumnHeading, null, null, CellType.ColumnHeader, -300);
            gridCells.AddCell<string>(columns.ColumnIndex("CR"), "Cr", StyleName.zzzColumnHeading, null, null, CellType.ColumnHeader, -301);
            gridCells.AddCell<string>(columns.ColumnIndex("PassedIn"), "Passed In", StyleName.zzzColumnHeading, null, null, CellType.ColumnHeader, -302);
            rows.AddRow(i++, null, true, true, true, null, null, null, null, null, gridCells);

            // Row indices so far: title 0, heading 1; the first item then uses 2 to 5, the next 6
            // to 9.
            int decPlaces = decimalPlaces;

            foreach (var item in taxJournalItems)
            {
                // An item is shown if any of its four values is non-zero after rounding. With 2
                // places, 0.004 rounds to 0, so an item whose values are all below 0.005 in size
                // is skipped. Current-period DR and CR count toward this test, but only
                // year-to-date values are displayed.
                if (Math.Round(item.DRValue, decPlaces) != 0 || Math.Round(item.CRValue, decPlaces) != 0 || Math.Round(item.YearToDateDRValue, decPlaces) != 0 || Math.Round(item.YearToDateCRValue, decPlaces) != 0)
                {
                    // The matching company journal supplies the DR and CR labels and the memo
                    // text.
                    var cj = EnumerableFilter.FilterItem(companyJournals, item.CompanyJournalID);
                    // Adds an empty spacer row before each item's three content rows, using one
                    // index.
                    rows.AddRow(i++);

                    //YearToDateDRValue
                    gridCells = new CellList();
                    gridCells.AddCell(columns.ColumnIndex("Item"), cj.DRDisplayText, null, null, null, CellType.DR_StyleTextbox, item.TaxJournalItemID);
                    // The sign picks the column: a non-negative year-to-date DR goes under DR,
                    // while e.g. -250 appears as 250 under CR in the negative style.
                    if (item.YearToDateDRValue >= 0)
                    {
                        StyleName sN = StyleName.zzzBalanceSheetNumberRight;
                        // An exact zero keeps the DR column but switches to the zero style.
                        if (item.YearToDateDRValue == 0)
                        {
                            sN = StyleName.zzzBalanceSheetZeroRight;
                        }
                        gridCells.AddCell(columns.ColumnIndex("DR"), item.YearToDateDRValue, sN);
                    }
                    else
                    {
                        StyleName sN = StyleName.zzzBalanceSheetNegative;
                        if (item.YearToDateDRValue == 0)
                        {
                            sN = StyleName.zzzBalanceSheetZeroRight;
                        }
                        gridCells.AddCell(columns.ColumnIndex("CR"), Math.Abs(item.YearToDateDRValue), sN);
                    }
                    // Items without a tax period leave Passed In blank.
                    if (item.TaxPeriodID.HasValue)
                    {
                        var tp = EnumerableFilter.FilterItem(journalTaxPeriods, item.TaxPeriodID.Value);
                        // Shows the month name of that period's end date, e.g. an end date in
                        // March gives "March", using the current culture's month names.
                        gridCells.AddCell(columns.ColumnIndex("PassedIn"), tp.EndDate.ToString("MMMM"), StyleName.zzzColumnHeading);
                    }             
                    rows.AddRow(i++, null, true, null, true, null, null, null, null, null, gridCells);

                    //YearToDateCRValue
                    gridCells = new CellList();
                    // Unlike the DR label cell, the CR label cell gets the negation of editable as
                    // its last argument.
                    gridCells.AddCell(columns.ColumnIndex("Item"), cj.CRDisplayText, null, null, null, CellType.CR_StyleTextbox, item.TaxJournalItemID, !editable);
                    // Mirrors the DR row: a non-negative CR goes under CR and a negative one goes
                    // under DR as its absolute value, with the zero style in both cases.
                    if (item.YearToDateCRValue >= 0)
                    {
                        gridCells.AddCell(columns.ColumnIndex("CR"), item.YearToDateCRValue, StyleName.zzzBalanceSheetZeroRight);
                    }
                    else
                    {
                        gridCells.AddCell(columns.ColumnIndex("DR"), Math.Abs(item.YearToDateCRValue), StyleName.zzzBalanceSheetZeroRight);
                    }
                    rows.AddRow(i++, null, true, null, true, null, null, null, null, null, gridCells);

                    //YearToDateMemo
                    gridCells = new CellList();
                    // The memo cell also gets the negation of editable, matching the CR label
                    // cell.
                    gridCells.AddCell(columns.ColumnIndex("Item"), cj.Description, StyleName.zzzJournalMemo, null, null, CellType.Memo_StyleTextbox, item.TaxJournalItemID, !editable);
                    rows.AddRow(i++, null, true, null, true, null, null, null, null, null, gridCells);
                }
            }

            // Sorting runs only after every column and row has been added.
            columns.Sort();
            rows.Sort();

            // One heading column and two heading rows match the Item column and the title and
            // Dr/Cr/Passed In rows built above.
            PrintData printData = new PrintData() { HeadingColumns = 1, HeadingRows = 2 };

            RenveFenStyleList styles = await GlobalLogic.GetGlobalStyleList(db);

            // The root list "d" gathers all copied records; calculationGroupData or
            // calculationItemData may be null depending on itemType.
            XmlList xml = new XmlList("d")
            {
                calcType,
                lockData,
                currentCalc,
                taxPeriodData,
                taxYearData,
                companyData,
                journal,
                groups,
                ctl,
                ddt,
                disbs,
                calculationGroupData,
                calculationItemData,
                glr,
                localCurrencyData,
                functionalCurrencyData
            };

            // The grid takes the columns and rows built above, together with the global style list
            // and the print settings.
            Grid grid = new Grid() { PrintData = printData, Styles = styles, Columns = columns, Rows = rows };

            return new GridResult(xml, grid);
        }
    }
}
