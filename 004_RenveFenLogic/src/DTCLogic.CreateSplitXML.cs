/*
 * Builds the screen data for splitting one deferred tax calculation item into several lines. It
 * loads the calculation together with its company, period, year, lock and related headers. It then
 * checks whether the split lines the caller supplies still add up to the item they replace, and
 * lays out a twelve-column grid of closing and opening balances. The split lines for the item and
 * for its linked item come in as arguments, not from the database. The result pairs a list of the
 * loaded records and split lines with the grid, whose item rows carry Add and Delete flags.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;

using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Framework;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Utilities;
using RenveFen.Logic.Global;
using RenveFen.Data.Helpers;

using MoreLinq.Extensions;

using DataDictionary = RenveFen.Data;

namespace RenveFen.Logic
{
    #region RenveFen v3.8

    public static partial class DTCLogic
    {
        /// <summary>
        /// itemID selects the item being split, and items and linkedItems are the proposed split
        /// lines for it and for its linked item. Both arrays may be empty but are read through
        /// Length, so they must not be null. roles feed the editability check, and lockInfo is
        /// passed to the lock attempt.
        /// </summary>
        public static async Task<GridResult> CreateSplitXML(IRenveFenDbContext db, int calcHeaderID, long itemID, DataDictionary.DTCInfo[] items, DataDictionary.DTCInfo[] linkedItems, LockInfo lockInfo, params string[] roles)
        {
            // Decimal places for money values and for percentages are read once here. They round
            // every TD, DT and rate value placed in a cell below.
            var decPlaces = await GlobalLogic.GetDecimalPlaces(db);
            var percentagePlaces = await GlobalLogic.GetPercentageDecimalPlaces(db);

            // The calculation header drives the lookups that follow: its company, tax period and
            // calculation state IDs select the related records, and the tax period in turn yields
            // the tax year and the CTL header.
            var calcHeader = await DatabaseSelector.SelectCalcHeader(db, calcHeaderID);
            var company = await DatabaseSelector.SelectCompany(db, calcHeader.CompanyId);
            var tp = await DatabaseSelector.SelectTaxPeriod(db, calcHeader.TaxPeriodId);
            var ty = DatabaseSelector.SelectTaxYear(db, tp.TaxYearID);
            var ctl = DatabaseSelector.SelectCTLHeaderByTaxPeriod(db, tp.TaxPeriodID);
            var ctlob = DatabaseSelector.SelectCTLOBHeaderByCompany(db, calcHeader.CompanyId);
            var journal = DatabaseSelector.SelectTaxJournalHeaderByCalculation(db, calcHeaderID);
            // The DDT, DISBS and GLR headers are selected by company and tax period and are only
            // copied into the result list; the grid does not use them.
            var ddt = DatabaseSelector.SelectDDTHeaderByCompanyTaxPeriod(db, company.CompanyID, tp.TaxPeriodID);
            var disbs = DatabaseSelector.SelectDISBSHeaderByCompanyTaxPeriod(db, company.CompanyID, tp.TaxPeriodID);
            var glr = DatabaseSelector.SelectGLRHeaderByCompanyTaxPeriod(db, company.CompanyID, tp.TaxPeriodID);
            var state = DatabaseSelector.SelectCalculationState(db, calcHeader.CalculationStateId);
            var groups = await FetchHelper.SelectGroupsByCompany(db, company.CompanyID);
            var calcGroups = FetchHelper.SelectCalculationGroupsDTCByHeader(db, calcHeaderID);
            var calcItems = FetchHelper.SelectCalculationItemsDTCByHeader(db, calcHeaderID);
            var dtcItems = await DatabaseSelector.SelectDTCItems(db, calcHeaderID);
            // The original item and its linked item are both found by itemID in the same loaded
            // list. The calculation group and calculation item for each are then looked up by
            // their own IDs, so the grid can show their display text.
            var dtcOrig = dtcItems.FilterItem(itemID);
            var dtcCGRegular = calcGroups.FilterItem(dtcOrig.CalculationGroupID);
            var dtcAIRegular = calcItems.FilterItem(dtcOrig.CalculationItemID);
            var dtcLinked = dtcItems.FilterLinkedItem(itemID);
            var dtcCGLinked = calcGroups.FilterItem(dtcLinked.CalculationGroupID);
            var dtcAILinked = calcItems.FilterItem(dtcLinked.CalculationItemID);
            // Checked against the calculation's creation date; the result is only passed on in the
            // calculation section of the result.
            bool methodValid = await ManagerLogic.IsNewJnlMethodValid(db, calcHeader.DateCreated);

            bool newCal = false;
            // TryGetLock returns a pair: whether this request obtained the lock, and the lock
            // record itself. The record is used in both cases, because its creator and expiry are
            // reported even when the lock belongs to someone else.
            var editableStatus = await AccessLogic.TryGetLock(db, lockInfo);

            bool lockStatus = editableStatus.Item1;

            var l = editableStatus.Item2;
            // u is the user who created the lock record, who may not be the current user; that
            // user's first and last names appear in the lock section.
            var u = await DatabaseSelector.SelectUser(db, l.CreatedByUserID);

            // Editability is only evaluated when the lock was obtained, so a calculation whose
            // lock was not obtained always renders as not editable, whatever the roles.
            if (lockStatus)
                newCal = IsCalculationEditable(db, calcHeaderID, roles);

            bool dtcOrigTotalChanged;
            // An empty split list counts as unchanged, so an item that has not yet been split is
            // not flagged.
            if (items.Length == 0)
                dtcOrigTotalChanged = false;
            else
            {
                decimal dtcOrigTotalOpeningCA = 0, dtcOrigTotalOpeningTB = 0;
                decimal dtcOrigTotalClosingCA = 0, dtcOrigTotalClosingTB = 0;

                // Sums all four balances over the proposed split lines. For example, an original
                // OpeningCA of 100 split into lines of 60 and 40 totals 100 and matches. Lines of
                // 60 and 30 total 90, which marks the original as changed.
                foreach (var item in items)
                {
                    dtcOrigTotalClosingCA += item.ClosingCA;
                    dtcOrigTotalClosingTB += item.ClosingTB;
                    dtcOrigTotalOpeningCA += item.OpeningCA;
                    dtcOrigTotalOpeningTB += item.OpeningTB;
                }

                // The comparison is exact decimal equality on unrounded values, and a difference
                // in any one of the four balances is enough to mark the split as changed.
                if (dtcOrigTotalOpeningCA == dtcOrig.OpeningCA && dtcOrigTotalOpeningTB == dtcOrig.OpeningTB &&
                    dtcOrigTotalClosingCA == dtcOrig.ClosingCA && dtcOrigTotalClosingTB == dtcOrig.ClosingTB)
                    dtcOrigTotalChanged = false;
                else
                    dtcOrigTotalChanged = true;
            }

            bool dtcLinkedTotalChanged;
            // The linked item's split lines go through the same check, against the linked item's
            // own four balances.
            if (linkedItems.Length == 0)
                dtcLinkedTotalChanged = false;
            else
            {
                decimal dtcLinkedTotalOpeningCA = 0, dtcLinkedTotalOpeningTB = 0;
                decimal dtcLinkedTotalClosingCA = 0, dtcLinkedTotalClosingTB = 0;

                foreach (var item in linkedItems)
                {
                    dtcLinkedTotalClosingCA += item.ClosingCA;
                    dtcLinkedTotalClosingTB += item.ClosingTB;
                    dtcLinkedTotalOpeningCA += item.OpeningCA;
                    dtcLinkedTotalOpeningTB += item.OpeningTB;
                }

                if (dtcLinkedTotalOpeningCA == dtcLinked.OpeningCA && dtcLinkedTotalOpeningTB == dtcLinked.OpeningTB &&
                    dtcLinkedTotalClosingCA == dtcLinked.ClosingCA && dtcLinkedTotalClosingTB == dtcLinked.ClosingTB)
                    dtcLinkedTotalChanged = false;
                else
                    dtcLinkedTotalChanged = true;
            }

            // Accepting needs at least two split lines: with one line or none, allowAccept stays
            // false even when the totals match. For example, two lines that sum exactly to the
            // original, with no linked lines, give true. The same two lines with a mismatched
            // linked split give false.
            bool allowAccept = false;

            if (items.Length > 1)
                allowAccept = !dtcOrigTotalChanged && !dtcLinkedTotalChanged;

            // The type value marks this payload as the split view. The number, percentage and
            // exchange-rate formats come from the global settings.
            DataDictionary.CalcType typeInfo = new DataDictionary.CalcType { Value = "DTC_Split", NumberFormat = await GlobalLogic.CreateNumberFormat(db), PercentageFormat = await GlobalLogic.CreatePercentageFormat(db), ExchangeRateFormat = await GlobalLogic.CreateExchangeRateFormat(db) };

            // The lock details text is filled only when this request did not get the lock and is
            // empty otherwise. The expiry comes from the lock record, which is also passed to
            // CopyFrom as its source.
            DataDictionary.Lock lockControls = InitHelper.CopyFrom(new DataDictionary.Lock
            {
                UserName = $"{u.FirstName} {u.LastName}",
                LockInfo = (lockStatus ? string.Empty : await RenveFen.Logic.Global.LockLogic.GetLockInfo(db, l)),
                LockExpiry = LockLogic.GetLockExpiry(l)
            }, l);

            // Editable and AllowAccept carry the two decisions made above. CopyFrom combines them
            // with the calculation header.
            DataDictionary.CurrentCalculation calcInfo = InitHelper.CopyFrom(new DataDictionary.CurrentCalculation
                {
                    StateName = state.StateName,
                    Editable = newCal,
                    AllowAccept = allowAccept,
                    NewJNMethodValid = methodValid
                },
                calcHeader
            );
            // The period, year, company and journal records are each copied into a data-dictionary
            // object for the result list.
            DataDictionary.TaxPeriod taxPeriodInfo = InitHelper.CopyFrom(new DataDictionary.TaxPeriod(), tp);
            DataDictionary.TaxYear taxYearInfo = InitHelper.CopyFrom(new DataDictionary.TaxYear(), ty);
            DataDictionary.Company companyInfo = InitHelper.CopyFrom(new DataDictionary.Company(), company);
            DataDictionary.Journal journalInfo = InitHelper.CopyFrom(new DataDictionary.Journal(), journal);

            XmlList glList = new XmlList("gl");
            // Every group of the company goes into the gl list, not only the groups used by this
            // item.
            foreach (var group in groups)
            {
                var grp = InitHelper.CopyFrom(new DataDictionary.Group(), group);
                glList.Add(grp);
            }

            // The CTL section takes both the tax-period CTL header and the company-level CTLOB
            // header as sources.
            var ctlInfo = InitHelper.CopyFrom(new DataDictionary.CTL(), ctl, ctlob);
            var ddtInfo = InitHelper.CopyFrom(new DataDictionary.DDT(), ddt);
            var disbsInfo = InitHelper.CopyFrom(new DataDictionary.DISBS(), disbs);
            var glrInfo = InitHelper.CopyFrom(new DataDictionary.GLR(), glr);
            XmlList dtilList = new XmlList("dtil");

            DataDictionary.DTCInfo origDTCInfo;
            var dtcOrig_ = dtcItems.FilterItem(itemID);
            var dtcLinked_ = dtcItems.FilterLinkedItem(itemID);
            // newDTC is true when the linked item record has a non-zero CreatedByUserID. This
            // method treats that as the sign that a linked item exists, and the same test gates
            // the linked group and the linked grid section below.
            var newDTC = dtcLinked_.CreatedByUserID != 0;


            // The dtil list keeps a fixed order: the stored original item, then its proposed split
            // lines, then, only with a linked item, the stored linked item followed by its split
            // lines.
            origDTCInfo = InitHelper.CopyFrom(new DataDictionary.DTCInfo(), dtcOrig_);
            dtilList.Add(origDTCInfo);

            for (int i = 0; i < items.Length; i++)
                dtilList.Add(items[i]);

            if (newDTC)
            {
                var linkedDTCInfo = InitHelper.CopyFrom(new DataDictionary.DTCInfo(), dtcLinked_);
                dtilList.Add(linkedDTCInfo);

                for (int i = 0; i < linkedItems.Length; i++)
                    dtilList.Add(linkedItems[i]);
            }

            // The cgl list holds the regular calculation group, plus the linked group only when
            // the linked group record has a non-zero CreatedByUserID.
            XmlList cglList = new XmlList("cgl");

            DataDictionary.CalculationGroup calcGroupInfo;

            calcGroupInfo = InitHelper.CopyFrom(new DataDictionary.CalculationGroup(), dtcCGRegular);
            cglList.Add(calcGroupInfo);

            if (dtcCGLinked.CreatedByUserID != 0)
            {
                calcGroupInfo = InitHelper.CopyFrom(new DataDictionary.CalculationGroup(), dtcCGLinked);
                cglList.Add(calcGroupInfo);
            }

            // Column indexes come from colCount in declaration order: Item is 0, the closing block
            // is 1 to 5, the spacer is 6 and the opening block is 7 to 11, giving twelve columns.
            // Cells find their columns by name through ColumnIndex, so renaming a column here
            // means renaming every lookup of it.
            ColumnList cl = new ColumnList();

            int colCount = 0;

            DataDictionary.Helpers.CreateHelper.AddColumn<string>(cl, colCount++, "Item", 300, DataDictionary.Grid.Column.ColumnTypes.Normal, 50, 10, null, null, null, null, true, true, System.Windows.Forms.DataGridViewColumnSortMode.NotSortable);
            DataDictionary.Helpers.CreateHelper.AddColumn<decimal>(cl, colCount++, "ClosingCA", 70, DataDictionary.Grid.Column.ColumnTypes.Normal, 50, 10, null, null, null, null, true, null, System.Windows.Forms.DataGridViewColumnSortMode.NotSortable);
            DataDictionary.Helpers.CreateHelper.AddColumn<decimal>(cl, colCount++, "ClosingTB", 70, DataDictionary.Grid.Column.ColumnTypes.Normal, 50, 10, null, null, null, null, true, null, System.Windows.Forms.DataGridViewColumnSortMode.NotSortable);
            DataDictionary.Helpers.CreateHelper.AddColumn<decimal>(cl, colCount++, "ClosingTD", 70, DataDictionary.Grid.Column.ColumnTypes.Normal, 50, 10, null, null, null, null, true, null, System.Windows.Forms.DataGridViewColumnSortMode.NotSortable);
            DataDictionary.Helpers.CreateHelper.AddColumn<decimal>(cl, colCount++, "ClosingRate", 55, DataDictionary.Grid.Column.ColumnTypes.Normal, 50, 10, null, null, null, null, true, null, System.Windows.Forms.DataGridViewColumnSortMode.NotSortable);
            DataDictionary.Helpers.CreateHelper.AddColumn<decimal>(cl, colCount++, "ClosingDT", 70, DataDictionary.Grid.Column.ColumnTypes.Normal, 50, 10, null, null, null, null, true, null, System.Windows.Forms.DataGridViewColumnSortMode.NotSortable);
            // The spacer column divides the closing block from the opening block, with the Spacer
            // column type and a narrower width than the balance columns.
            DataDictionary.Helpers.CreateHelper.AddColumn<string>(cl, colCount++, "SpacerOpeningBalances", 25, DataDictionary.Grid.Column.ColumnTypes.Spacer, 25, 10, null, "blank", null, null, true, null, System.Windows.Forms.DataGridViewColumnSortMode.NotSortable);
            DataDictionary.Helpers.CreateHelper.AddColumn<decimal>(cl, colCount++, "OpeningCA", 70, DataDictionary.Grid.Column.ColumnTypes.Normal, 50, 10, null, null, null, null, true, null, System.Windows.Forms.DataGridViewColumnSortMode.NotSortable);
            DataDictionary.Helpers.CreateHelper.AddColumn<decimal>(cl, colCount++, "OpeningTB", 70, DataDictionary.Grid.Column.ColumnTypes.Normal, 50, 10, null, null, null, null, true, null, System.Windows.Forms.DataGridViewColumnSortMode.NotSortable);
            DataDictionary.Helpers.CreateHelper.AddColumn<decimal>(cl, colCount++, "OpeningTD", 70, DataDictionary.Grid.Column.ColumnTypes.Normal, 50, 10, null, null, null, null, true, null, System.Windows.Forms.DataGridViewColumnSortMode.NotSortable);
            DataDictionary.Helpers.CreateHelper.AddColumn<decimal>(cl, colCount++, "OpeningRate", 55, DataDictionary.Grid.Column.ColumnTypes.Normal, 50, 10, null, null, null, null, true, null, System.Windows.Forms.DataGridViewColumnSortMode.NotSortable);
            DataDictionary.Helpers.CreateHelper.AddColumn<decimal>(cl, colCount++, "OpeningDT", 70, DataDictionary.Grid.Column.ColumnTypes.Normal, 50, 10, null, null, null, null, true, null, System.Windows.Forms.DataGridViewColumnSortMode.NotSortable);

            // rowCount gives each row its index in the order rows are added. The first three rows
            // are headings, matching HeadingRows in the print settings.
            RowList rl = new RowList();

            int rowCount = 0;
            CellList cells;

            //Heading of grid
            {
                cells = new CellList();
                // The title cell starts in the Item column and is given cl.Count, twelve here, so
                // it spans the whole grid.
                DataDictionary.Helpers.CreateHelper.AddCell<string>(cells, cl.ColumnIndex("Item"), "Deferred Tax Calculation - Split Opening Balance", DataDictionary.Grid.StyleName.Heading5, cl.Count);
                DataDictionary.Helpers.CreateHelper.AddRow(rl, rowCount++, null, true, true, true, null, null, null, null, null, cells);

                cells = new CellList();
                // Each block heading starts at the first column of its block and spans five
                // columns, CA through DT, so the spacer column between the blocks stays out of
                // both.
                DataDictionary.Helpers.CreateHelper.AddCell<string>(cells, cl.ColumnIndex("ClosingCA"), $"{ty.Description} Closing Balances", DataDictionary.Grid.StyleName.HeadingMid, 5);
                DataDictionary.Helpers.CreateHelper.AddCell<string>(cells, cl.ColumnIndex("OpeningCA"), $"{ty.Description} Opening Balances", DataDictionary.Grid.StyleName.HeadingMid, 5);
                DataDictionary.Helpers.CreateHelper.AddRow(rl, rowCount++, null, true, true, null, null, null, null, null, null, cells);

                //CA TB TD Rate DT Headings
                cells = new CellList();
                // Each short heading is paired with its full term as the last argument. The two
                // rate headings are the exception and carry no full term.
                DataDictionary.Helpers.CreateHelper.AddCell<string>(cells, cl.ColumnIndex("ClosingCA"), "CA\nDr / (Cr)", DataDictionary.Grid.StyleName.HeadingMid, null, null, null, null, true, "Carrying Amount");
                DataDictionary.Helpers.CreateHelper.AddCell<string>(cells, cl.ColumnIndex("ClosingTB"), "TB\nDr / (Cr)", DataDictionary.Grid.StyleName.HeadingMid, null, null, null, null, true, "Tax Base");
                DataDictionary.Helpers.CreateHelper.AddCell<string>(cells, cl.ColumnIndex("ClosingTD"), "TD", DataDictionary.Grid.StyleName.HeadingMid, null, null, null, null, true, "Temporary Difference");
                DataDictionary.Helpers.CreateHelper.AddCell<string>(cells, cl.ColumnIndex("ClosingRate"), "Rate (%)", DataDictionary.Grid.StyleName.HeadingMid);
                DataDictionary.Helpers.CreateHelper.AddCell<string>(cells, cl.ColumnIndex("ClosingDT"), "DT\nDr / (Cr)", DataDictionary.Grid.StyleName.HeadingMid, null, null, null, null, true, "Deferred Tax");
                DataDictionary.Helpers.CreateHelper.AddCell<string>(cells, cl.ColumnIndex("OpeningCA"), "CA\nDr / (Cr)", DataDictionary.Grid.StyleName.HeadingMid, null, null, null, null, true, "Carrying Amount");
                DataDictionary.Helpers.CreateHelper.AddCell<string>(cells, cl.ColumnIndex("OpeningTB"), "TB\nDr / (Cr)", DataDictionary.Grid.StyleName.HeadingMid, null, null, null, null, true, "Tax Base");
                DataDictionary.Helpers.CreateHelper.AddCell<string>(cells, cl.ColumnIndex("OpeningTD"), "TD", DataDictionary.Grid.StyleName.HeadingMid, null, null, null, null, true, "Temporary Difference");
                DataDictionary.Helpers.CreateHelper.AddCell<string>(cells, cl.ColumnIndex("OpeningRate"), "Rate (%)", DataDictionary.Grid.StyleName.HeadingMid);
                DataDictionary.Helpers.CreateHelper.AddCell<string>(cells, cl.ColumnIndex("OpeningDT"), "DT\nDr / (Cr)", DataDictionary.Grid.StyleName.HeadingMid, null, null, null, null, true, "Deferred Tax");
                DataDictionary.Helpers.CreateHelper.AddRow(rl, rowCount++, null, true, true, true, null, null, null, null, null, cells);

                //Calculation Group Rows
                cells = new CellList();
                // The group row shows only the group's display text. Like every item row beneath
                // it, it carries the group ID.
                DataDictionary.Helpers.CreateHelper.AddCell(cells, cl.ColumnIndex("Item"), dtcCGRegular.DisplayText, DataDictionary.Grid.StyleName.Heading4Alt, null, null, DataDictionary.CellType.String);
                DataDictionary.Helpers.CreateHelper.AddRow(rl, rowCount++, null, true, null, true, dtcCGRegular.CalculationGroupID, null, null, null, null, cells);

                cells = new CellList();
                DataDictionary.Helpers.CreateHelper.AddCell(cells, cl.ColumnIndex("Item"), dtcAIRegular.DisplayText, DataDictionary.Grid.StyleName.Heading3, null, null, DataDictionary.CellType.EditAdd, dtcOrig.DTCItemID);
                // When the split totals do not match the original, the original's cells switch
                // from PrintCell12 to PrintCell18, and the rate cells from PrintCell15 to
                // PrintCell19, so the mismatch shows on every balance and computed column.
                DataDictionary.Helpers.CreateHelper.AddCell(cells, cl.ColumnIndex("ClosingCA"), dtcOrig.ClosingCA, dtcOrigTotalChanged ? DataDictionary.Grid.StyleName.PrintCell18 : DataDictionary.Grid.StyleName.PrintCell12, null, null, DataDictionary.CellType.EditAddNumeric, dtcOrig.DTCItemID);
                DataDictionary.Helpers.CreateHelper.AddCell(cells, cl.ColumnIndex("ClosingTB"), dtcOrig.ClosingTB, dtcOrigTotalChanged ? DataDictionary.Grid.StyleName.PrintCell18 : DataDictionary.Grid.StyleName.PrintCell12, null, null, DataDictionary.CellType.EditAddNumeric, dtcOrig.DTCItemID);
                // TD and DT are computed from the stored unrounded balances and rate, and only the
                // result placed in the cell is rounded to decPlaces. Rate cells are rounded to
                // percentagePlaces instead.
                DataDictionary.Helpers.CreateHelper.AddCell(cells, cl.ColumnIndex("ClosingTD"), Math.Round(GetTD(dtcOrig.ClosingCA, dtcOrig.ClosingTB), decPlaces), dtcOrigTotalChanged ? DataDictionary.Grid.StyleName.PrintCell18 : DataDictionary.Grid.StyleName.PrintCell12, null, null, DataDictionary.CellType.EditAddNumeric, dtcOrig.DTCItemID);
                DataDictionary.Helpers.CreateHelper.AddCell(cells, cl.ColumnIndex("ClosingRate"), Math.Round(dtcOrig.ClosingRate, percentagePlaces), dtcOrigTotalChanged ? DataDictionary.Grid.StyleName.PrintCell19 : DataDictionary.Grid.StyleName.PrintCell15, null, null, DataDictionary.CellType.EditAddNumeric, dtcOrig.DTCItemID);
                DataDictionary.Helpers.CreateHelper.AddCell(cells, cl.ColumnIndex("ClosingDT"), Math.Round(GetDT(dtcOrig.ClosingCA, dtcOrig.ClosingTB, dtcOrig.ClosingRate), decPlaces), dtcOrigTotalChanged ? DataDictionary.Grid.StyleName.PrintCell18 : DataDictionary.Grid.StyleName.PrintCell12, null, null, DataDictionary.CellType.EditAddNumeric, dtcOrig.DTCItemID);
                DataDictionary.Helpers.CreateHelper.AddCell(cells, cl.ColumnIndex("OpeningCA"), dtcOrig.OpeningCA, dtcOrigTotalChanged ? DataDictionary.Grid.StyleName.PrintCell18 : DataDictionary.Grid.StyleName.PrintCell12, null, null, DataDictionary.CellType.EditAddNumeric, dtcOrig.DTCItemID);
                DataDictionary.Helpers.CreateHelper.AddCell(cells, cl.ColumnIndex("OpeningTB"), dtcOrig.OpeningTB, dtcOrigTotalChanged ? DataDictionary.Grid.StyleName.PrintCell18 : DataDictionary.Grid.StyleName.PrintCell12, null, null, DataDictionary.CellType.EditAddNumeric, dtcOrig.DTCItemID);
                DataDictionary.Helpers.CreateHelper.AddCell(cells, cl.ColumnIndex("OpeningTD"), Math.Round(GetTD(dtcOrig.OpeningCA, dtcOrig.OpeningTB), decPlaces), dtcOrigTotalChanged ? DataDictionary.Grid.StyleName.PrintCell18 : DataDictionary.Grid.StyleName.PrintCell12, null, null, DataDictionary.CellType.EditAddNumeric, dtcOrig.DTCItemID);
                DataDictionary.Helpers.CreateHelper.AddCell(cells, cl.ColumnIndex("OpeningRate"), Math.Round(dtcOrig.OpeningRate, percentagePlaces), dtcOrigTotalChanged ? DataDictionary.Grid.StyleName.PrintCell19 : DataDictionary.Grid.StyleName.PrintCell15, null, null, DataDictionary.CellType.EditAddNumeric, dtcOrig.DTCItemID);
                DataDictionary.Helpers.CreateHelper.AddCell(cells, cl.ColumnIndex("OpeningDT"), Math.Round(GetDT(dtcOrig.OpeningCA, dtcOrig.OpeningTB, dtcOrig.OpeningRate), decPlaces), dtcOrigTotalChanged ? DataDictionary.Grid.StyleName.PrintCell18 : DataDictionary.Grid.StyleName.PrintCell12, null, null, DataDictionary.CellType.EditAddNumeric, dtcOrig.DTCItemID);

                // The original row's attached data allows adding but not deleting. Split-line rows
                // allow both, and they also carry the line object itself.
                var origAddDelete = new DataDictionary.AddDelete { Add = true };
                var origXmlRow = new XmlList("d");
                origXmlRow.Add(origAddDelete);

                DataDictionary.Helpers.CreateHelper.AddRow(rl, rowCount++, null, true, null, true, dtcCGRegular.CalculationGroupID, null, null, null, null, cells, null, origXmlRow);

                // Each proposed split line becomes one row under the regular group, in the order
                // the array gives.
                if (items.Length != 0)
                {
                    foreach (var item in items)
                    {
                        string name = item.Name;

                        cells = new CellList();
                        // Entered balance cells use PrintCell40 when the calculation is editable
                        // and PrintCell32 otherwise, and receive !newCal as a trailing argument.
                        // The computed TD, rate and DT cells keep fixed styles whatever the
                        // editability.
                        DataDictionary.Helpers.CreateHelper.AddCell(cells, cl.ColumnIndex("Item"), name, null, null, null, DataDictionary.CellType.EditAdd, item.ID, !newCal);
                        DataDictionary.Helpers.CreateHelper.AddCell(cells, cl.ColumnIndex("ClosingCA"), item.ClosingCA, newCal ? DataDictionary.Grid.StyleName.PrintCell40 : DataDictionary.Grid.StyleName.PrintCell32, null, null, DataDictionary.CellType.EditNumeric, item.ID, !newCal);
                        DataDictionary.Helpers.CreateHelper.AddCell(cells, cl.ColumnIndex("ClosingTB"), item.ClosingTB, newCal ? DataDictionary.Grid.StyleName.PrintCell40 : DataDictionary.Grid.StyleName.PrintCell32, null, null, DataDictionary.CellType.EditNumeric, item.ID, !newCal);
                        DataDictionary.Helpers.CreateHelper.AddCell(cells, cl.ColumnIndex("ClosingTD"), Math.Round(GetTD(item.ClosingCA, item.ClosingTB), decPlaces), DataDictionary.Grid.StyleName.PrintCell12, null, null, DataDictionary.CellType.EditAddNumeric, item.ID);
                        DataDictionary.Helpers.CreateHelper.AddCell(cells, cl.ColumnIndex("ClosingRate"), Math.Round(item.ClosingRate, percentagePlaces), DataDictionary.Grid.StyleName.PrintCell15, null, null, DataDictionary.CellType.EditAddNumeric, item.ID);
                        DataDictionary.Helpers.CreateHelper.AddCell(cells, cl.ColumnIndex("ClosingDT"), Math.Round(GetDT(item.ClosingCA, item.ClosingTB, item.ClosingRate), decPlaces), DataDictionary.Grid.StyleName.PrintCell12, null, null, DataDictionary.CellType.EditAddNumeric, item.ID);
                        DataDictionary.Helpers.CreateHelper.AddCell(cells, cl.ColumnIndex("OpeningCA"), item.OpeningCA, newCal ? DataDictionary.Grid.StyleName.PrintCell40 : DataDictionary.Grid.StyleName.PrintCell32, null, null, DataDictionary.CellType.EditNumeric, item.ID, !newCal);
                        DataDictionary.Helpers.CreateHelper.AddCell(cells, cl.ColumnIndex("OpeningTB"), item.OpeningTB, newCal ? DataDictionary.Grid.StyleName.PrintCell40 : DataDictionary.Grid.StyleName.PrintCell32, null, null, DataDictionary.CellType.EditNumeric, item.ID, !newCal);
                        DataDictionary.Helpers.CreateHelper.AddCell(cells, cl.ColumnIndex("OpeningTD"), Math.Round(GetTD(item.OpeningCA, item.OpeningTB), decPlaces), DataDictionary.Grid.StyleName.PrintCell12, null, null, DataDictionary.CellType.EditAddNumeric, item.ID);
                        DataDictionary.Helpers.CreateHelper.AddCell(cells, cl.ColumnIndex("OpeningRate"), Math.Round(item.OpeningRate, percentagePlaces), DataDictionary.Grid.StyleName.PrintCell15, null, null, DataDictionary.CellType.EditAddNumeric, item.ID);
                        DataDictionary.Helpers.CreateHelper.AddCell(cells, cl.ColumnIndex("OpeningDT"), Math.Round(GetDT(item.OpeningCA, item.OpeningTB, item.OpeningRate), decPlaces), DataDictionary.Grid.StyleName.PrintCell12, null, null, DataDictionary.CellType.EditAddNumeric, item.ID);

                        // The row data attaches the split line object itself, alongside flags that
                        // allow both adding and deleting.
                        var addDelete = new DataDictionary.AddDelete { Delete = true, Add = true };
                        var xmlRow = new XmlList("d");

                        xmlRow.Add(addDelete);
                        xmlRow.Add(item);

                        DataDictionary.Helpers.CreateHelper.AddRow(rl, rowCount++, null, true, null, true, dtcCGRegular.CalculationGroupID, null, null, null, null, cells, null, xmlRow);
                    }
                }

                // The linked section is drawn only when the linked item has a non-zero
                // CreatedByUserID, the same test that set newDTC.
                if (dtcLinked.CreatedByUserID != 0)
                {
                    // A row with no cells separates the regular section from the linked one and
                    // still takes a row index.
                    DataDictionary.Helpers.CreateHelper.AddRow(rl, rowCount++, null, true, null, null, null, null, null, null, null, null);

                    cells = new CellList();
                    DataDictionary.Helpers.CreateHelper.AddCell(cells, cl.ColumnIndex("Item"), dtcCGLinked.DisplayText, DataDictionary.Grid.StyleName.Heading4Alt, null, null, DataDictionary.CellType.String);
                    DataDictionary.Helpers.CreateHelper.AddRow(rl, rowCount++, null, true, null, true, dtcCGLinked.CalculationGroupID, null, null, null, null, cells);

                    cells = new CellList();
                    DataDictionary.Helpers.CreateHelper.AddCell(cells, cl.ColumnIndex("Item"), dtcAILinked.DisplayText, DataDictionary.Grid.StyleName.Heading3, null, null, DataDictionary.CellType.EditAdd, dtcLinked.DTCItemID);
                    // These styles follow dtcLinkedTotalChanged, so a mismatch in the linked split
                    // does not change the regular item's styling, and the reverse holds too.
                    DataDictionary.Helpers.CreateHelper.AddCell(cells, cl.ColumnIndex("ClosingCA"), dtcLinked.ClosingCA, dtcLinkedTotalChanged ? DataDictionary.Grid.StyleName.PrintCell18 : DataDictionary.Grid.StyleName.PrintCell12, null, null, DataDictionary.CellType.EditAddNumeric, dtcLinked.DTCItemID);
                    DataDictionary.Helpers.CreateHelper.AddCell(cells, cl.ColumnIndex("ClosingTB"), dtcLinked.ClosingTB, dtcLinkedTotalChanged ? DataDictionary.Grid.StyleName.PrintCell18 : DataDictionary.Grid.StyleName.PrintCell12, null, null, DataDictionary.CellType.EditAddNumeric, dtcLinked.DTCItemID);
                    DataDictionary.Helpers.CreateHelper.AddCell(cells, cl.ColumnIndex("ClosingTD"), Math.Round(GetTD(dtcLinked.ClosingCA, dtcLinked.ClosingTB), decPlaces), dtcLinkedTotalChanged ? DataDictionary.Grid.StyleName.PrintCell18 : DataDictionary.Grid.StyleName.PrintCell12, null, null, DataDictionary.CellType.EditAddNumeric, dtcLinked.DTCItemID);
                    DataDictionary.Helpers.CreateHelper.AddCell(cells, cl.ColumnIndex("ClosingRate"), Math.Round(dtcLinked.ClosingRate, percentagePlaces), dtcLinkedTotalChanged ? DataDictionary.Grid.StyleName.PrintCell19 : DataDictionary.Grid.StyleName.PrintCell15, null, null, DataDictionary.CellType.EditAddNumeric, dtcLinked.DTCItemID);
                    DataDictionary.Helpers.CreateHelper.AddCell(cells, cl.ColumnIndex("ClosingDT"), Math.Round(GetDT(dtcLinked.ClosingCA, dtcLinked.ClosingTB, dtcLinked.ClosingRate), decPlaces), dtcLinkedTotalChanged ? DataDictionary.Grid.StyleName.PrintCell18 : DataDictionary.Grid.StyleName.PrintCell12, null, null, DataDictionary.CellType.EditAddNumeric, dtcLinked.DTCItemID);
                    DataDictionary.Helpers.CreateHelper.AddCell(cells, cl.ColumnIndex("OpeningCA"), dtcLinked.OpeningCA, dtcLinkedTotalChanged ? DataDictionary.Grid.StyleName.PrintCell18 : DataDictionary.Grid.StyleName.PrintCell12, null, null, DataDictionary.CellType.EditAddNumeric, dtcLinked.DTCItemID);
                    DataDictionary.Helpers.CreateHelper.AddCell(cells, cl.ColumnIndex("OpeningTB"), dtcLinked.OpeningTB, dtcLinkedTotalChanged ? DataDictionary.Grid.StyleName.PrintCell18 : DataDictionary.Grid.StyleName.PrintCell12, null, null, DataDictionary.CellType.EditAddNumeric, dtcLinked.DTCItemID);
                    DataDictionary.Helpers.CreateHelper.AddCell(cells, cl.ColumnIndex("OpeningTD"), Math.Round(GetTD(dtcLinked.OpeningCA, dtcLinked.OpeningTB), decPlaces), dtcLinkedTotalChanged ? DataDictionary.Grid.StyleName.PrintCell18 : DataDictionary.Grid.StyleName.PrintCell12, null, null, DataDictionary.CellType.EditAddNumeric, dtcLinked.DTCItemID);
                    DataDictionary.Helpers.CreateHelper.AddCell(cells, cl.ColumnIndex("OpeningRate"), Math.Round(dtcLinked.OpeningRate, percentagePlaces), dtcLinkedTotalChanged ? DataDictionary.Grid.StyleName.PrintCell19 : DataDictionary.Grid.StyleName.PrintCell15, null, null, DataDictionary.CellType.EditAddNumeric, dtcLinked.DTCItemID);
                    DataDictionary.Helpers.CreateHelper.AddCell(cells, cl.ColumnIndex("OpeningDT"), Math.Round(GetDT(dtcLinked.OpeningCA, dtcLinked.OpeningTB, dtcLinked.OpeningRate), decPlaces), dtcLinkedTotalChanged ? DataDictionary.Grid.StyleName.PrintCell18 : DataDictionary.Grid.StyleName.PrintCell12, null, null, DataDictionary.CellType.EditAddNumeric, dtcLinked.DTCItemID);

                    // As with the original item, the linked item row allows adding but not
                    // deleting.
                    var linkedAddDelete = new DataDictionary.AddDelete { Add = true };
                    var linkedXmlRow = new XmlList("d");
                    linkedXmlRow.Add(linkedAddDelete);

                    DataDictionary.Helpers.CreateHelper.AddRow(rl, rowCount++, null, true, null, true, dtcCGLinked.CalculationGroupID, null, null, null, null, cells, null, linkedXmlRow);

                    // Linked split rows are built much like the regular ones, but they are tied to
                    // the linked calculation group ID.
                    if (linkedItems.Length != 0)
                    {
                        foreach (var item in linkedItems)
                        {
                            string name = item.Name;

                            cells = new CellList();
                            DataDictionary.Helpers.CreateHelper.AddCell(cells, cl.ColumnIndex("Item"), name, null, null, null, DataDictionary.CellType.EditAdd, item.ID);
                            DataDictionary.Helpers.CreateHelper.AddCell(cells, cl.ColumnIndex("ClosingCA"), item.ClosingCA, newCal ? DataDictionary.Grid.StyleName.PrintCell40 : DataDictionary.Grid.StyleName.PrintCell32, null, null, DataDictionary.CellType.EditNumeric, item.ID, !newCal);
                            DataDictionary.Helpers.CreateHelper.AddCell(cells, cl.ColumnIndex("ClosingTB"), item.ClosingTB, newCal ? DataDictionary.Grid.StyleName.PrintCell40 : DataDictionary.Grid.StyleName.PrintCell32, null, null, DataDictionary.CellType.EditNumeric, item.ID, !newCal);
                            DataDictionary.Helpers.CreateHelper.AddCell(cells, cl.ColumnIndex("ClosingTD"), Math.Round(GetTD(item.ClosingCA, item.ClosingTB), decPlaces), DataDictionary.Grid.StyleName.PrintCell12, null, null, DataDictionary.CellType.EditAddNumeric, item.ID);
                            DataDictionary.Helpers.CreateHelper.AddCell(cells, cl.ColumnIndex("ClosingRate"), Math.Round(item.ClosingRate, percentagePlaces), DataDictionary.Grid.StyleName.PrintCell15, null, null, DataDictionary.CellType.EditAddNumeric, item.ID);
                            DataDictionary.Helpers.CreateHelper.AddCell(cells, cl.ColumnIndex("ClosingDT"), Math.Round(GetDT(item.ClosingCA, item.ClosingTB, item.ClosingRate), decPlaces), DataDictionary.Grid.StyleName.PrintCell12, null, null, DataDictionary.CellType.EditAddNumeric, item.ID);
                            DataDictionary.Helpers.CreateHelper.AddCell(cells, cl.ColumnIndex("OpeningCA"), item.OpeningCA, newCal ? DataDictionary.Grid.StyleName.PrintCell40 : DataDictionary.Grid.StyleName.PrintCell32, null, null, DataDictionary.CellType.EditNumeric, item.ID, !newCal);
                            DataDictionary.Helpers.CreateHelper.AddCell(cells, cl.ColumnIndex("OpeningTB"), item.OpeningTB, newCal ? DataDictionary.Grid.StyleName.PrintCell40 : DataDictionary.Grid.StyleName.PrintCell32, null, null, DataDictionary.CellType.EditNumeric, item.ID, !newCal);
                            DataDictionary.Helpers.CreateHelper.AddCell(cells, cl.ColumnIndex("OpeningTD"), Math.Round(GetTD(item.OpeningCA, item.OpeningTB), decPlaces), DataDictionary.Grid.StyleName.PrintCell12, null, null, DataDictionary.CellType.EditAddNumeric, item.ID);
                            DataDictionary.Helpers.CreateHelper.AddCell(cells, cl.ColumnIndex("OpeningRate"), Math.Round(item.OpeningRate, percentagePlaces), DataDictionary.Grid.StyleName.PrintCell15, null, null, DataDictionary.CellType.EditAddNumeric, item.ID);
                            DataDictionary.Helpers.CreateHelper.AddCell(cells, cl.ColumnIndex("OpeningDT"), Math.Round(GetDT(item.OpeningCA, item.OpeningTB, item.OpeningRate), decPlaces), DataDictionary.Grid.StyleName.PrintCell12, null, null, DataDictionary.CellType.EditAddNumeric, item.ID);

                            var addDelete = new DataDictionary.AddDelete { Delete = true, Add = true };
                            var xmlRow = new XmlList("d");

                            xmlRow.Add(addDelete);
                            xmlRow.Add(item);

                            DataDictionary.Helpers.CreateHelper.AddRow(rl, rowCount++, null, true, null, true, dtcCGLinked.CalculationGroupID, null, null, null, null, cells, null, xmlRow);
                        }
                    }
                }
            }

            // Columns and rows are sorted after all additions and before the grid is assembled.
            cl.Sort();
            rl.Sort();

            // One heading column and three heading rows match the Item column and the three
            // heading rows added first.
            DataDictionary.Grid.PrintData mainGridPrintInfo = new DataDictionary.Grid.PrintData
            {
                Landscape = true,
                HeadingColumns = 1,
                HeadingRows = 3
            };

            // The grid's styles come from the global style list, which must define every style
            // name used by the cells above.
            DataDictionary.Grid.RenveFenStyleList styleList = await GlobalLogic.GetGlobalStyleList(db);
            DataDictionary.Grid.Grid mainGrid = new DataDictionary.Grid.Grid
            {
                PrintData = mainGridPrintInfo,
                Styles = styleList,
                Columns = cl,
                Rows = rl,
            };

            // The result sections follow a fixed order: type, lock, calculation, period, year,
            // company, journal, groups, CTL, DDT, DISBS, split items, calculation groups, and GLR
            // last.
            XmlList xmlList = new XmlList("d");
            xmlList.Add(typeInfo);
            xmlList.Add(lockControls);
            xmlList.Add(calcInfo);
            xmlList.Add(taxPeriodInfo);
            xmlList.Add(taxYearInfo);
            xmlList.Add(companyInfo);
            xmlList.Add(journalInfo);
            xmlList.Add(glList);
            xmlList.Add(ctlInfo);
            xmlList.Add(ddtInfo);
            xmlList.Add(disbsInfo);
            xmlList.Add(dtilList);
            xmlList.Add(cglList);
            xmlList.Add(glrInfo);

            // The caller receives the data list and the grid together.
            return new GridResult(xmlList, mainGrid);
        }
    }

    #endregion
}
