/*
 * Builds the data for an editor view of one DTC journal item and returns it as a GridResult. It
 * reads the calculation header and the records linked to it: company, tax period and year, related
 * headers, journal items and currencies. It tries to take a lock, and the view becomes editable
 * only when the lock is acquired and IsCalculationEditable accepts the caller's roles. The
 * entities are copied by InitHelper.CopyFrom into data objects inside an XmlList named "d". The
 * journal items become grid rows, in blocks of debit, credit and description, under a title row
 * and a column-heading row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using RenveFen.Framework;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Data.Helpers;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using RenveFen.Tracer;
using RenveFen.Utilities;
using Lock = RenveFen.Framework.Model.Entities.Lock;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;
using TaxYear = RenveFen.Framework.Model.Entities.TaxYear;
using Company = RenveFen.Framework.Model.Entities.Company;
using Group = RenveFen.Framework.Model.Entities.Group;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using Currency = RenveFen.Framework.Model.Entities.Currency;
using CompanyCurrency = RenveFen.Framework.Model.Entities.CompanyCurrency;
using CompanyJournal = RenveFen.Framework.Model.Entities.CompanyJournal;
using User = RenveFen.Framework.Model.Entities.User;


namespace RenveFen.Logic
{
    
    public static partial class JournalLogic
    {
        /// <summary>
        /// Every lookup below is used without a null check, so calcHeaderID and itemID must resolve
        /// to existing records with a tax period, a journal header and currencies. The roles only
        /// matter once the lock has been acquired.
        /// </summary>
        public static async Task<GridResult> CreateDTCEditorXML(IRenveFenDbContext db, int calcHeaderID, long itemID, LockInfo lockInfo, params string[] roles)
        {
            TPTracer.Source.TraceEnter(2);

            // The decimal places are used only to decide whether a journal item counts as all zero
            // once rounded.
            int decimalPlaces = await GlobalLogic.GetDecimalPlaces(db);

            CalcHeader calcHeader = await DatabaseSelector.SelectCalcHeader(db, calcHeaderID);
            Company company = await DatabaseSelector.SelectCompany(db, calcHeader.CompanyId);
            TaxPeriod taxPeriod = await DatabaseSelector.SelectTaxPeriod(db, calcHeader.TaxPeriodId);
            TaxYear taxYear = DatabaseSelector.SelectTaxYear(db, taxPeriod.TaxYearID);
            CTLHeader ctlHeader = DatabaseSelector.SelectCTLHeaderByTaxPeriod(db, taxPeriod.TaxPeriodID);
            CTLOBHeader ctlobHeader = DatabaseSelector.SelectCTLOBHeaderByCompany(db, calcHeader.CompanyId);
            TaxJournalHeader taxJournalHeader = DatabaseSelector.SelectTaxJournalHeaderByCalculation(db, calcHeaderID);
            DDTHeader ddtHeader = DatabaseSelector.SelectDDTHeaderByCompanyTaxPeriod(db, company.CompanyID, taxPeriod.TaxPeriodID);
            DISBSHeader disbsHeader = DatabaseSelector.SelectDISBSHeaderByCompanyTaxPeriod(db, company.CompanyID, taxPeriod.TaxPeriodID);
            GLRHeader glrHeader = DatabaseSelector.SelectGLRHeaderByCompanyTaxPeriod(db, company.CompanyID, taxPeriod.TaxPeriodID);
            CalculationState calcState = DatabaseSelector.SelectCalculationState(db, calcHeader.CalculationStateId);
            List<Group> groups = await FetchHelper.SelectGroupsByCompany(db, calcHeader.CompanyId);
            // Periods attached to the journal are fetched once here, so each item's "Passed In"
            // month can be found in this list rather than by a separate query.
            List<TaxPeriod> periodList = await FetchHelper.SelectTaxPeriodsByJournal(db, taxJournalHeader.TaxJournalHeaderID);

            // The DTC item only leads to its calculation item. Journal items and company journals
            // are then filtered by both the journal header and that calculation item.
            DTCItem dtcItem = DatabaseSelector.SelectDTCItem(db, itemID);
            CalculationItem calcItem = DatabaseSelector.SelectCalculationItem(db, dtcItem.CalculationItemID);

            List<CompanyJournal> companyJournalList = FetchHelper.SelectCompanyJournalsByJournalAndCalculationItem(db, taxJournalHeader.TaxJournalHeaderID, calcItem.CalculationItemID);
            List<TaxJournalItem> taxJournalItemList = DatabaseSelector.SelectTaxJournalItemsByJournalAndCalculationItem(db, taxJournalHeader.TaxJournalHeaderID,calcItem.CalculationItemID);

            // Local and functional currencies are resolved as of the tax period's end date, so the
            // currency in force at period end is reported.
            CompanyCurrency lc = FetchHelper.SelectLC(db, company.CompanyID, taxPeriod.EndDate);
            Currency lcCurrency = DatabaseSelector.SelectCurrency(db, lc.CurrencyID);

            CompanyCurrency fc = FetchHelper.SelectFC(db, company.CompanyID, taxPeriod.EndDate);
            Currency fcCurrency = DatabaseSelector.SelectCurrency(db, fc.CurrencyID);

            // Editability stays false unless the lock is acquired and the role check then passes.
            bool editable = false;

            var result = await AccessLogic.TryGetLock(db, lockInfo);
            bool lockAcquired = result.Item1;
            Lock neededLock = result.Item2;

            // The lock's creator is loaded whether or not this caller got the lock, so the
            // holder's name is always available for display.
            User createdUser = await DatabaseSelector.SelectUser(db, neededLock.CreatedByUserID);

            if (lockAcquired)
            {
                editable = JournalLogic.IsCalculationEditable(db, calcHeaderID, roles);
            }

            CalcType calcType = new CalcType()
            {
                Value = "Journal_DTC_Item",
                NumberFormat = await GlobalLogic.CreateNumberFormat(db),
                PercentageFormat = await GlobalLogic.CreatePercentageFormat(db),
                ExchangeRateFormat = await GlobalLogic.CreateExchangeRateFormat(db)
            };

            RenveFen.Data.Lock currentLock = new RenveFen.Data.Lock()
            {
                UserName = createdUser.FirstName + ' ' + createdUser.LastName,
                LockInfo = (lockAcquired) ? string.Empty : await RenveFen.Logic.Global.LockLogic.GetLockInfo(db, neededLock),
                LockExpiry = LockLogic.GetLockExpiry(neededLock)
            };

            // Fields from the lock entity are copied onto the display lock that already holds the
            // user name, lock text and expiry.
            RenveFen.Data.Lock lockValue = InitHelper.CopyFrom(currentLock, neededLock);

            CurrentCalculation currentCalc = new CurrentCalculation
            {
                StateName = calcState.StateName,
                Editable = editable,
            };

            CurrentCalculation currentCalculation = InitHelper.CopyFrom(currentCalc, calcHeader);
            RenveFen.Data.TaxPeriod tp = InitHelper.CopyFrom(new RenveFen.Data.TaxPeriod(), taxPeriod);
            RenveFen.Data.TaxYear ty = InitHelper.CopyFrom(new RenveFen.Data.TaxYear(), taxYear);
            RenveFen.Data.Company c = InitHelper.CopyFrom(new RenveFen.Data.Company(), company);
            RenveFen.Data.Journal journal = InitHelper.CopyFrom(new RenveFen.Data.Journal(), taxJournalHeader);

            XmlList glList = new XmlList("gl");
            foreach (Group group in groups)
            {
                RenveFen.Data.Group g = InitHelper.CopyFrom(new RenveFen.Data.Group(), group);
                glList.Add(g);
            }

            RenveFen.Data.CTL ctl = InitHelper.CopyFrom(new RenveFen.Data.CTL(), ctlHeader, ctlobHeader);
            RenveFen.Data.DDT ddt = InitHelper.CopyFrom(new RenveFen.Data.DDT(), ddtHeader);
            RenveFen.Data.DISBS disbs = InitHelper.CopyFrom(new RenveFen.Data.DISBS(), disbsHeader);
            RenveFen.Data.GLR glr = InitHelper.CopyFrom(new RenveFen.Data.GLR(), glrHeader);
            RenveFen.Data.Currency lcir = InitHelper.CopyFrom(new RenveFen.Data.LocalCurrency(), lcCurrency);
            RenveFen.Data.Currency fcir = InitHelper.CopyFrom(new RenveFen.Data.FunctionalCurrency(), fcCurrency);
            RenveFen.Data.CalculationItem ci = InitHelper.CopyFrom(new RenveFen.Data.CalculationItem(), calcItem);
            // A single value group named "DTC" holds the contra-journal choices. The credit-line
            // dropdown cells refer to it through valueGroup "DTC".
            CellValueGroupList contraJournalList = new CellValueGroupList()
            {
                new CellValueGroup()
                {
                    Name = "DTC"
                }
            };

            IList<string> content = CompanyJournal.GetContraJournalValues();
            // Each choice gets its list position as its Index, so with three values the indices
            // are 0, 1 and 2.
            for (int i = 0; i < content.Count; i++)
            {
                CellValue contraJournal = new CellValue()
                {
                    Index = i,
                    DisplayValue = content[i]
                };
                contraJournalList[0].Children.Add(contraJournal);
            }

            // Four columns get indices 0 to 3 in this order: Item, DR, CR, PassedIn. Later cells
            // find them by name through ColumnIndex, so the order here decides placement.
            ColumnList cols = new ColumnList();
            int j = 0;
            cols = cols.AddColumn<string>(j++, "Item", 500, Column.ColumnTypes.Standard, baseWidth: 50, readOnly: true, frozen: true, sortMode: DataGridViewColumnSortMode.NotSortable);
            cols = cols.AddColumn<decimal>(j++, "DR", 100, Column.ColumnTypes.Standard, baseWidth: 50, readOnly: true, sortMode: DataGridViewColumnSortMode.NotSortable);
            cols = cols.AddColumn<decimal>(j++, "CR", 100, Column.ColumnTypes.Standard, baseWidth: 50, readOnly: true, sortMode: DataGridViewColumnSortMode.NotSortable);
            cols = cols.AddColumn<string>(j++, "PassedIn", 100, Column.ColumnTypes.Standard, baseWidth: 50, readOnly: true, sortMode: DataGridViewColumnSortMode.NotSortable);

            RowList rows = new RowList();
            int i2 = 0;

            CellList cl = new CellList();
            // The title cell spans cols.Count columns, which is four, so it stretches across the
            // whole grid.
            cl = cl.AddCell<string>(cols.ColumnIndex("Item"), $"Journal Details - [{company.CompanyName} - {taxPeriod.Description}]  ({calcItem.DisplayText})", StyleName.FormTitle, cols.Count);

            rows = rows.AddRow(i2++, frozen: true, readOnly: true, autoResize: true, cells:cl);

            cl = new CellList();
            // Heading cells carry negative tag values from -200 to -202, which are distinct from
            // the positive journal item IDs used as tags on item rows.
            cl = cl.AddCell<string>(cols.ColumnIndex("DR"), "Dr", StyleName.ColumnHeading, tagType: CellType.ColumnHeader, tagValue: -200);
            cl = cl.AddCell<string>(cols.ColumnIndex("CR"), "Cr", StyleName.ColumnHeading, tagType: CellType.ColumnHeader, tagValue: -201);
            cl = cl.AddCell<string>(cols.ColumnIndex("PassedIn"), "Passed In", StyleName.ColumnHeading, tagType: CellType.ColumnHeader, tagValue: -202);
            rows = rows.AddRow(i2++, frozen: true, readOnly: true, autoResize: true, cells: cl);

            foreach (TaxJournalItem item in taxJournalItemList)
            {
                // Each journal item is matched to its company journal, which supplies its code,
                // display texts and description.
                CompanyJournal itemCJ = EnumerableFilter.FilterItem(companyJournalList, item.CompanyJournalID);
                // Year-to-date values are shown by default. For company journal codes that match
                // REGEX_NEWJN, the period values are used instead.
                decimal tdDR = item.YearToDateDRValue;
                decimal tdCR = item.YearToDateCRValue;

                if (CalculationLogic.REGEX_NEWJN.IsMatch(itemCJ.Code))
                {
                    tdDR = item.DRValue;
                    tdCR = item.CRValue;
                }

                // Items whose period and shown values all round to zero are skipped. For example,
                // with 2 decimal places, a DR of 0.004 becomes 0.00.
                if (Math.Round(item.DRValue, decimalPlaces) == 0 && Math.Round(item.CRValue, decimalPlaces) == 0 && Math.Round(tdDR, decimalPlaces) == 0 && Math.Round(tdCR, decimalPlaces) == 0)
                {
                    continue;
                }

                // Each kept item takes four row indices: a frozen row with no cells, then the
                // debit, credit and description rows.
                rows = rows.AddRow(i2++, frozen: true);

                cl = new CellList();
                cl = cl.AddCell(cols.ColumnIndex("Item"), itemCJ.DRDisplayText, tagType: CellType.MultiLineText, tagValue: item.TaxJournalItemID);
                // A negative debit is shown as a positive amount in the CR column, so a tdDR of
                // -150 appears as 150 under CR. A zero debit gets the complete style, and a
                // positive one gets the locked style.
                if (tdDR >= 0)
                {
                    StyleName drCellType = (tdDR == 0) ? StyleName.FormComponentComplete : StyleName.FormComponentLocked;
                    cl = cl.AddCell(cols.ColumnIndex("DR"), tdDR, drCellType);
                }
                else
                {
                    StyleName crCellType = (tdDR == 0) ? StyleName.FormComponentComplete : StyleName.FormComponent;
                    cl = cl.AddCell(cols.ColumnIndex("CR"), Math.Abs(tdDR), crCellType);
                }

                // Items linked to a tax period show that period's end month by name, formatted in
                // the current culture. For example, an end date in March gives "March".
                if (item.TaxPeriodID != null)
                {
                    TaxPeriod period = EnumerableFilter.FilterItem(periodList, item.TaxPeriodID.Value);
                    cl = cl.AddCell(cols.ColumnIndex("PassedIn"), period.EndDate.ToString("MMMM"), StyleName.ColumnHeading);
                }

                rows = rows.AddRow(i2++, autoResize: true, cells: cl);

                cl = new CellList();
                // The credit line's Item cell is a multi-line dropdown bound to the "DTC"
                // contra-journal group. It becomes read-only when the view is not editable.
                cl = cl.AddCell(cols.ColumnIndex("Item"), itemCJ.CRDisplayText, tagType: CellType.MultiLineDropDown, tagValue: item.TaxJournalItemID, readOnly: !editable, valueGroup: "DTC");
                // This mirrors the debit rule: a negative credit is shown as its absolute value in
                // the DR column.
                if (tdCR >= 0)
                {
                    cl = cl.AddCell(cols.ColumnIndex("CR"), tdCR, StyleName.FormComponentComplete);
                }
                else
                {
                    cl = cl.AddCell(cols.ColumnIndex("DR"), Math.Abs(tdCR), StyleName.FormComponentComplete);
                }

                rows = rows.AddRow(i2++, autoResize: true, cells: cl);

                cl = new CellList();
                // The description is a text cell that can be edited only when the view is
                // editable.
                cl = cl.AddCell(cols.ColumnIndex("Item"), itemCJ.Description, StyleName.FormComponentLabel, tagType: CellType.Text, tagValue: item.TaxJournalItemID, readOnly: !editable);
                rows = rows.AddRow(i2++, autoResize: true, cells: cl);
            }

            cols.Sort();
            rows.Sort();

            // One heading column and two heading rows match the frozen Item column and the frozen
            // title and column-heading rows built above.
            PrintData printData = new PrintData() { HeadingColumns = 1, HeadingRows = 2 };

            RenveFenStyleList styles = await GlobalLogic.GetGlobalStyleList(db);

            // The "d" list carries the context records, such as the lock, the calculation state
            // and currencies, that go alongside the grid.
            XmlList xmlList = new XmlList("d");
            xmlList.Add(calcType);
            xmlList.Add(lockValue);
            xmlList.Add(currentCalculation);
            xmlList.Add(tp);
            xmlList.Add(ty);
            xmlList.Add(c);
            xmlList.Add(journal);
            xmlList.Add(glList);
            xmlList.Add(ctl);
            xmlList.Add(ddt);
            xmlList.Add(disbs);
            xmlList.Add(ci);
            xmlList.Add(glr);
            xmlList.Add(lcir);
            xmlList.Add(fcir);


            // The contra-journal groups go into the grid so the "DTC" dropdown cells can resolve
            // their choices.
            Grid grid = new Grid
            {
                PrintData = printData,
                Styles = styles,
                CellValueGroups = contraJournalList,
                Columns = cols,
                Rows = rows
            };

            return new GridResult(xmlList, grid);
        }
    }
}
