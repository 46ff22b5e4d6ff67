/*
 * Builds the data for a dialog that splits one deferred tax calculation item, and the item linked
 * to it, into several user-entered split items. It returns an XML payload together with a grid of
 * columns, rows and styles. CreateSplitXML loads the tax return year, company, groups, calculation
 * groups and items, and the stored items. It then checks the caller's lock and editing rights, and
 * compares the totals of the supplied split items with the stored items to choose styles and
 * decide whether the split may be accepted. Rows follow a fixed order: three heading rows, the
 * source group and item with its split rows, then the linked group and item with its split rows
 * when a linked item exists.
 */
using Serilog;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Data.Helpers;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using RenveFen.Utilities;
using static RenveFen.Logic.Calculations.Global.GlobalLogic;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using Company = RenveFen.Framework.Model.Entities.Company;
using Group = RenveFen.Framework.Model.Entities.Group;
using Lock = RenveFen.Framework.Model.Entities.Lock;
using TRYear = RenveFen.Framework.Model.Entities.TRYear;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using User = RenveFen.Framework.Model.Entities.User;

namespace RenveFen.Logic
{
    public static partial class TRDTCLogic
    {
        #region Split Opening Balance
        /// <summary>
        /// Extension method on the database context. trYearID selects the tax return year and
        /// itemID the stored item being split. items and linkedItems are the split rows as
        /// currently entered, and roles go to the editability check. The result pairs an XmlList of
        /// context records with the Grid to display.
        /// </summary>
        public static async Task<GridResult> CreateSplitXML(this IRenveFenDbContext db, int trYearID, long itemID, DTCInfo[] items, DTCInfo[] linkedItems, LockInfo lockInfo, params string[] roles)
        {
            #region Setup
            // dp is the number of decimal places for amounts and pdp for percentages. They are
            // used only to round the TD, DT and rate cells; CA and TB values are shown unrounded.
            int dp = await GlobalLogic.GetDecimalPlaces(db);
            int pdp = await GlobalLogic.GetPercentageDecimalPlaces(db);
            // The company, calculation state and groups are all reached through the tax return
            // year, so trYear must resolve before the lookups that follow.
            TRYear trYear = DatabaseSelector.SelectTRYear(db, trYearID);
            Company company = await db.SelectCompany(trYear.CompanyID);
            // All calculation states are loaded, and FilterItem picks the year's state by
            // CalculationStateID. Only its StateName is used, in CurrentCalculation.
            List<CalculationState> states = DatabaseSelector.SelectAllCalculationStates(db);
            CalculationState state = states.FilterItem(trYear.CalculationStateID);
            List<Group> groups = await db.SelectGroupsByCompany(company.CompanyID);

            // Both lists cover the whole tax return and are narrowed below to the groups and items
            // that the source and linked stored items reference.
            List<CalculationGroup> calcGroups = FetchHelper.SelectCalculationGroupsDTCByTaxReturn(db, trYearID);
            List<CalculationItem> calcItems = FetchHelper.SelectCalculationItemsDTCByTaxReturn(db, trYearID);

            List<TRDTCItem> dtcItems = await db.SelectTRDTCItems(trYearID);

            // The source item is found by itemID, and the linked item through FilterLinkedItem
            // with the same id. Each then resolves its own calculation group and item through its
            // CalculationGroupID and CalculationItemID.
            TRDTCItem dtcItem = dtcItems.FilterItem(itemID);
            CalculationGroup calcGroup = calcGroups.FilterItem(dtcItem.CalculationGroupID);
            CalculationItem calcItem = calcItems.FilterItem(dtcItem.CalculationItemID);
            TRDTCItem linkedItem = dtcItems.FilterLinkedItem(itemID);
            CalculationGroup linkedCalcGroup = calcGroups.FilterItem(linkedItem.CalculationGroupID);
            CalculationItem linkedCalcItem = calcItems.FilterItem(linkedItem.CalculationItemID);

            // isLocked starts false and changes only when the lock is held. It carries the result
            // of IsTaxReturnEditable, feeds CurrentCalculation.Editable and selects the cell style
            // of every split row.
            bool isLocked = false;
            (bool hasLock, Lock temp) = await AccessLogic.TryGetLock(db, lockInfo);

            // The user is read from the lock record's CreatedByUserID whether or not the lock was
            // obtained, and that user's name goes into the lock data below.
            User user = await db.SelectUser(temp.CreatedByUserID);
            #endregion Setup

            // Editability is checked only when TryGetLock reports the lock as held; otherwise
            // isLocked stays false.
            if (hasLock)
            {
                isLocked = TRCTCLogic.IsTaxReturnEditable(db, trYearID, roles);
            }

            #region IsAnyItemCalculated
            // Compares the totals of the split items with the source item and the totals of the
            // linked split items with the linked item
            bool isAnyItemCalculated;
            // An empty split list counts as not calculated. Otherwise all four totals must equal
            // the stored item's values exactly. For example, a source OpeningCA of 100 split as 60
            // and 40 matches, but 60 and 30 sums to 90, so the flag becomes true. The test is
            // exact decimal equality with no rounding tolerance.
            if (items.Length == 0)
            {
                isAnyItemCalculated = false;
            }
            else
            {
                // sumCA and sumTB total the closing balances of the split items, and tempSumCA and
                // tempSumTB total their opening balances.
                decimal sumCA = 0, sumTB = 0, tempSumCA = 0, tempSumTB = 0;

                foreach (DTCInfo info in items)
                {
                    sumCA += info.ClosingCA;
                    sumTB += info.ClosingTB;
                    tempSumCA += info.OpeningCA;
                    tempSumTB += info.OpeningTB;
                }

                // All four totals must match together; a difference in any one closing or opening
                // CA or TB total marks the split as calculated.
                if (tempSumCA == dtcItem.OpeningCA && tempSumTB == dtcItem.OpeningTB && sumCA == dtcItem.ClosingCA && sumTB == dtcItem.ClosingTB)
                {
                    isAnyItemCalculated = false;
                }
                else
                {
                    isAnyItemCalculated = true;
                }
            }

            // The linked split items get the same test against the linked item. With no linked
            // split items the flag stays false, so it cannot block acceptance.
            bool isAnyLinkedItemCalculated;
            if (linkedItems.Length == 0)
            {
                isAnyLinkedItemCalculated = false;
            }
            else
            {
                decimal sumCA = 0, sumTB = 0, tempSumCA = 0, tempSumTB = 0;

                foreach (DTCInfo info in linkedItems)
                {
                    sumCA += info.ClosingCA;
                    sumTB += info.ClosingTB;
                    tempSumCA += info.OpeningCA;
                    tempSumTB += info.OpeningTB;
                }

                if (tempSumCA == linkedItem.OpeningCA && tempSumTB == linkedItem.OpeningTB && sumCA == linkedItem.ClosingCA && sumTB == linkedItem.ClosingTB)
                {
                    isAnyLinkedItemCalculated = false;
                }
                else
                {
                    isAnyLinkedItemCalculated = true;
                }
            }
            #endregion IsAnyItemCalculated

            // The split can be accepted when there is more than one split item and
            // the split totals agree with the source and linked items
            bool allowAccept = false;

            // Acceptance needs at least two split items, so a single split item leaves allowAccept
            // false even when it matches the source exactly. The number of linked split items is
            // not checked, only whether their totals agree.
            if (items.Length > 1)
            {
                allowAccept = !isAnyItemCalculated && !isAnyLinkedItemCalculated;
            }

            ColumnList columns = new ColumnList();

            #region Define Columns
            // The number, percentage and exchange-rate formats are read from the database settings
            // and go into the payload under the TR_DTC_Split calc type.
            CalcType calcType = new CalcType
            {
                Value = "TR_DTC_Split",
                NumberFormat = await CreateNumberFormat(db),
                PercentageFormat = await CreatePercentageFormat(db),
                ExchangeRateFormat = await CreateExchangeRateFormat(db)
            };

            // The lock record carries the lock creator's full name and the expiry from
            // GetLockExpiry. LockInfo is left empty when the caller holds the lock and is filled
            // from GetLockInfo only when TryGetLock reported no lock held. The initialised object
            // is then passed to InitHelper.CopyFrom together with temp.
            RenveFen.Data.Lock lockData = InitHelper.CopyFrom(new RenveFen.Data.Lock
            {
                UserName = $"{user.FirstName} {user.LastName}",
                LockInfo = hasLock ? string.Empty : await RenveFen.Logic.Global.LockLogic.GetLockInfo(db, temp),
                LockExpiry = LockLogic.GetLockExpiry(temp)
            }, temp);

            // Editable mirrors isLocked and AllowAccept carries the result computed above.
            CurrentCalculation currentCalculation = new CurrentCalculation
            {
                StateName = state.StateName,
                Editable = isLocked,
                AllowAccept = allowAccept
            };

            RenveFen.Data.TRYear trYearData = InitHelper.CopyFrom(new RenveFen.Data.TRYear(), trYear);
            RenveFen.Data.Company companyData = InitHelper.CopyFrom(new RenveFen.Data.Company(), company);

            // Every group of the company is copied into the group list for the payload.
            XmlList groupList = new XmlList("gl");
            foreach (Group group in groups)
            {
                groupList.Add(InitHelper.CopyFrom(new RenveFen.Data.Group(), group));
            }

            // The source item goes first, followed by each split item as passed in. The linked
            // item and its split items are appended only when a linked item exists, so the list
            // holds either 1 + items.Length or 2 + items.Length + linkedItems.Length entries.
            XmlList dtcInfoList = new XmlList("dtil");
            dtcInfoList.Add(InitHelper.CopyFrom(new DTCInfo(), dtcItem));
            foreach (DTCInfo info in items)
            {
                dtcInfoList.Add(info);
            }

            // A linked item counts as present when its CreatedByUserID is nonzero. The same test
            // guards the linked heading and item rows and the linked split rows further down.
            if (linkedItem.CreatedByUserID != 0)
            {
                dtcInfoList.Add(InitHelper.CopyFrom(new DTCInfo(), linkedItem));
                foreach (DTCInfo info in linkedItems)
                {
                    dtcInfoList.Add(info);
                }
            }

            // The source calculation group goes first; the linked group is added second only when
            // its own CreatedByUserID is nonzero.
            XmlList calcGroupList = new XmlList("cgl");
            calcGroupList.Add(InitHelper.CopyFrom(new RenveFen.Data.CalculationGroup(), calcGroup));
            if (linkedCalcGroup.CreatedByUserID != 0)
            {
                calcGroupList.Add(InitHelper.CopyFrom(new RenveFen.Data.CalculationGroup(), linkedCalcGroup));
            }


            // c numbers the columns in the order they are added. Item is 0, closing CA, TB, TD,
            // Rate and DT are 1 to 5, the spacer is 6, and opening CA to DT are 7 to 11, giving 12
            // columns in all. Every column is set NotSortable.
            int c = 0;
            columns.AddColumn<string>(c++, "Item", 300, Column.ColumnTypes.Normal, 50, 10, sortMode: DataGridViewColumnSortMode.NotSortable);

            columns.AddColumn<decimal>(c++, "ClosingCA", 70, Column.ColumnTypes.Normal, 50, 10, visible: true, sortMode: DataGridViewColumnSortMode.NotSortable);
            columns.AddColumn<decimal>(c++, "ClosingTB", 70, Column.ColumnTypes.Normal, 50, 10, visible: true, sortMode: DataGridViewColumnSortMode.NotSortable);
            columns.AddColumn<decimal>(c++, "ClosingTD", 70, Column.ColumnTypes.Normal, 50, 10, visible: true, sortMode: DataGridViewColumnSortMode.NotSortable);
            columns.AddColumn<decimal>(c++, "ClosingRate", 55, Column.ColumnTypes.Normal, 50, 10, visible: true, sortMode: DataGridViewColumnSortMode.NotSortable);
            columns.AddColumn<decimal>(c++, "ClosingDT", 70, Column.ColumnTypes.Normal, 50, 10, visible: true, sortMode: DataGridViewColumnSortMode.NotSortable);
            // The spacer sits between the closing and opening blocks, with the Spacer column type
            // and a width of 25.
            columns.AddColumn<string>(c++, "SpacerOpeningBalances", 25, Column.ColumnTypes.Spacer, 25, 10, null, "blank", visible: true, sortMode: DataGridViewColumnSortMode.NotSortable);
            columns.AddColumn<decimal>(c++, "OpeningCA", 70, Column.ColumnTypes.Normal, 50, 10, visible: true, sortMode: DataGridViewColumnSortMode.NotSortable);
            columns.AddColumn<decimal>(c++, "OpeningTB", 70, Column.ColumnTypes.Normal, 50, 10, visible: true, sortMode: DataGridViewColumnSortMode.NotSortable);
            columns.AddColumn<decimal>(c++, "OpeningTD", 70, Column.ColumnTypes.Normal, 50, 10, visible: true, sortMode: DataGridViewColumnSortMode.NotSortable);
            columns.AddColumn<decimal>(c++, "OpeningRate", 55, Column.ColumnTypes.Normal, 50, 10, visible: true, sortMode: DataGridViewColumnSortMode.NotSortable);
            columns.AddColumn<decimal>(c++, "OpeningDT", 70, Column.ColumnTypes.Normal, 50, 10, visible: true, sortMode: DataGridViewColumnSortMode.NotSortable);
            #endregion Define Columns

            // rowIndex gives each row its position. It advances as rows are added, and the row
            // list is sorted at the end.
            int rowIndex = 0;

            #region Fill Rows
            RowList rows = new RowList();


            #region Add Group Heading
            CellList cells = new CellList();
            // The title cell starts in the Item column and is passed columns.Count, which is 12,
            // the full column count.
            cells.AddCell<string>(columns.ColumnIndex("Item"), "Deferred Tax Calculation - Split Opening Balance", StyleName.d_DTCSplitDialogHeading, columns.Count);

            rows.AddRow(rowIndex++, null, true, true, true, cells: cells);
            #endregion Add Group Heading

            #region Add Closing and Opening Heading
            cells = new CellList();
            // Each block heading is passed 5, matching the five closing columns starting at
            // ClosingCA and the five opening columns starting at OpeningCA.
            cells.AddCell<string>(columns.ColumnIndex("ClosingCA"), $"{trYear.Description} Closing Balances", StyleName.Collapse, 5);
            cells.AddCell<string>(columns.ColumnIndex("OpeningCA"), $"{trYear.Description} Opening Balances", StyleName.Collapse, 5);

            rows.AddRow(rowIndex++, null, true, true, cells: cells);
            #endregion Add Closing and Opening Heading

            #region Add Closing and Opening Entry Headings
            cells = new CellList();
            // Captions for each amount column. The \n puts the Dr / (Cr) sign note on a second
            // line under the CA, TB and DT labels.
            cells.AddCell<string>(columns.ColumnIndex("ClosingCA"), $"CA\nDr / (Cr)", StyleName.Collapse);
            cells.AddCell<string>(columns.ColumnIndex("ClosingTB"), $"TB\nDr / (Cr)", StyleName.Collapse);
            cells.AddCell<string>(columns.ColumnIndex("ClosingTD"), $"TD", StyleName.Collapse);
            cells.AddCell<string>(columns.ColumnIndex("ClosingRate"), $"Rate (%)", StyleName.Collapse);
            cells.AddCell<string>(columns.ColumnIndex("ClosingDT"), $"DT\nDr / (Cr)", StyleName.Collapse);
            cells.AddCell<string>(columns.ColumnIndex("OpeningCA"), $"CA\nDr / (Cr)", StyleName.Collapse);
            cells.AddCell<string>(columns.ColumnIndex("OpeningTB"), $"TB\nDr / (Cr)", StyleName.Collapse);
            cells.AddCell<string>(columns.ColumnIndex("OpeningTD"), $"TD", StyleName.Collapse);
            cells.AddCell<string>(columns.ColumnIndex("OpeningRate"), $"Rate (%)", StyleName.Collapse);
            cells.AddCell<string>(columns.ColumnIndex("OpeningDT"), $"DT\nDr / (Cr)", StyleName.Collapse);

            rows.AddRow(rowIndex++, null, true, true, true, cells: cells);
            #endregion Add Closing and Opening Entry Headings

            #region Add Calculation Group
            cells = new CellList();
            // The group row carries the calculation group's id, and the same id is passed for the
            // source row and every split row below.
            cells.AddCell(columns.ColumnIndex("Item"), calcGroup.DisplayText, StyleName.d_DTCSplitDialogGrouping, tagType: CellType.Desc);

            rows.AddRow(rowIndex++, null, true, null, true, calcGroup.CalculationGroupID, cells: cells);
            #endregion Add Calculation Group

            #region Add Source Item
            cells = new CellList();
            // Every cell of the source row is read-only and tagged with the stored item's
            // TRDTCItemID. When the split totals differ from the source, amounts use d_ReadOnly
            // and rates use r_ReadOnlyRateClosingKnown. When they match, or there are no split
            // items, the grey and Unknown styles are used instead.
            cells.AddCell(columns.ColumnIndex("Item"), calcItem.DisplayText, StyleName.d_DTCSplitItemDescription, tagType: CellType.IndentedDesc, tagValue: dtcItem.TRDTCItemID);
            cells.AddCell(columns.ColumnIndex("ClosingCA"), dtcItem.ClosingCA, isAnyItemCalculated ? StyleName.d_ReadOnly : StyleName.d_ReadOnlyGrey, tagType: CellType.CADecimal, tagValue: dtcItem.TRDTCItemID);
            cells.AddCell(columns.ColumnIndex("ClosingTB"), dtcItem.ClosingTB, isAnyItemCalculated ? StyleName.d_ReadOnly : StyleName.d_ReadOnlyGrey, tagType: CellType.CADecimal, tagValue: dtcItem.TRDTCItemID);

            // TD comes from DTCLogic.GetTD on CA and TB, and DT from GetDT on CA, TB and the rate.
            // Both are rounded to dp and the rate to pdp.
            decimal tempTD = DTCLogic.GetTD(dtcItem.ClosingCA, dtcItem.ClosingTB);
            cells.AddCell(columns.ColumnIndex("ClosingTD"), Math.Round(tempTD, dp), isAnyItemCalculated ? StyleName.d_ReadOnly : StyleName.d_ReadOnlyGrey, tagType: CellType.CADecimal, tagValue: dtcItem.TRDTCItemID);

            cells.AddCell(columns.ColumnIndex("ClosingRate"), Math.Round(dtcItem.ClosingRate, pdp), isAnyItemCalculated ? StyleName.r_ReadOnlyRateClosingKnown : StyleName.r_ReadOnlyRateClosingUnknown, tagType: CellType.CADecimal, tagValue: dtcItem.TRDTCItemID);

            decimal tempDT = DTCLogic.GetDT(dtcItem.ClosingCA, dtcItem.ClosingTB, dtcItem.ClosingRate);
            cells.AddCell(columns.ColumnIndex("ClosingDT"), Math.Round(tempDT, dp), isAnyItemCalculated ? StyleName.d_ReadOnly : StyleName.d_ReadOnlyGrey, tagType: CellType.CADecimal, tagValue: dtcItem.TRDTCItemID);


            cells.AddCell(columns.ColumnIndex("OpeningCA"), dtcItem.OpeningCA, isAnyItemCalculated ? StyleName.d_ReadOnly : StyleName.d_ReadOnlyGrey, tagType: CellType.CADecimal, tagValue: dtcItem.TRDTCItemID);
            cells.AddCell(columns.ColumnIndex("OpeningTB"), dtcItem.OpeningTB, isAnyItemCalculated ? StyleName.d_ReadOnly : StyleName.d_ReadOnlyGrey, tagType: CellType.CADecimal, tagValue: dtcItem.TRDTCItemID);

            // The opening block repeats the closing calculation with the opening CA, TB and rate.
            // The opening rate uses the same ClosingKnown and ClosingUnknown style names.
            tempTD = DTCLogic.GetTD(dtcItem.OpeningCA, dtcItem.OpeningTB);
            cells.AddCell(columns.ColumnIndex("OpeningTD"), Math.Round(tempTD, dp), isAnyItemCalculated ? StyleName.d_ReadOnly : StyleName.d_ReadOnlyGrey, tagType: CellType.CADecimal, tagValue: dtcItem.TRDTCItemID);

            cells.AddCell(columns.ColumnIndex("OpeningRate"), Math.Round(dtcItem.OpeningRate, pdp), isAnyItemCalculated ? StyleName.r_ReadOnlyRateClosingKnown : StyleName.r_ReadOnlyRateClosingUnknown, tagType: CellType.CADecimal, tagValue: dtcItem.TRDTCItemID);

            tempDT = DTCLogic.GetDT(dtcItem.OpeningCA, dtcItem.OpeningTB, dtcItem.OpeningRate);
            cells.AddCell(columns.ColumnIndex("OpeningDT"), Math.Round(tempDT, dp), isAnyItemCalculated ? StyleName.d_ReadOnly : StyleName.d_ReadOnlyGrey, tagType: CellType.CADecimal, tagValue: dtcItem.TRDTCItemID);


            // The source row's cell data sets only Add, whereas each split row also sets Delete.
            AddDelete sourceCellData = new AddDelete
            {
                Add = true
            };

            XmlList cellData = new XmlList("d");
            cellData.Add(sourceCellData);

            // Positional arguments carry the calculation group id, the cell list and the cell data
            // list, with null in the other slots.
            rows.AddRow(rowIndex++, null, true, null, true, calcGroup.CalculationGroupID, null, null, null, null, cells, null, cellData);
            #endregion Add Source Item

            #region Add Split Items
            // Split rows follow the source row. rowIndex is incremented once before the row and
            // again inside AddRow, so each split item uses two indexes. With the source row at 4,
            // the first split row gets 6 and the second gets 8, while 5 and 7 hold no row.
            if (items.Length > 0)
            {
                foreach (DTCInfo info in items)
                {
                    string name = info.Name;
                    rowIndex++;

                    cells = new CellList();

                    // The name cell has no explicit style. It is tagged with the split item's ID,
                    // as is every cell in the row.
                    cells.AddCell(columns.ColumnIndex("Item"), name, tagType: CellType.IndentedDesc, tagValue: info.ID);

                    // Only the four CA and TB cells are CADecimalEditable: c_DTCSplitLocked when
                    // isLocked is true, otherwise c_DTC. TD, rate and DT are derived and always
                    // styled grey, with the rate shown in the Unknown style.
                    cells.AddCell(columns.ColumnIndex("ClosingCA"), info.ClosingCA, isLocked ? StyleName.c_DTCSplitLocked : StyleName.c_DTC, tagType: CellType.CADecimalEditable, tagValue: info.ID);
                    cells.AddCell(columns.ColumnIndex("ClosingTB"), info.ClosingTB, isLocked ? StyleName.c_DTCSplitLocked : StyleName.c_DTC, tagType: CellType.CADecimalEditable, tagValue: info.ID);

                    tempTD = DTCLogic.GetTD(info.ClosingCA, info.ClosingTB);
                    cells.AddCell(columns.ColumnIndex("ClosingTD"), Math.Round(tempTD, dp), StyleName.d_ReadOnlyGrey, tagValue: info.ID, tagType: CellType.CADecimal);
                    cells.AddCell(columns.ColumnIndex("ClosingRate"), Math.Round(info.ClosingRate, pdp), StyleName.r_ReadOnlyRateClosingUnknown, tagValue: info.ID, tagType: CellType.CADecimal);

                    tempDT = DTCLogic.GetDT(info.ClosingCA, info.ClosingTB, info.ClosingRate);
                    cells.AddCell(columns.ColumnIndex("ClosingDT"), Math.Round(tempDT, dp), StyleName.d_ReadOnlyGrey, tagValue: info.ID, tagType: CellType.CADecimal);

                    cells.AddCell(columns.ColumnIndex("OpeningCA"), info.OpeningCA, isLocked ? StyleName.c_DTCSplitLocked : StyleName.c_DTC, tagType: CellType.CADecimalEditable, tagValue: info.ID);
                    cells.AddCell(columns.ColumnIndex("OpeningTB"), info.OpeningTB, isLocked ? StyleName.c_DTCSplitLocked : StyleName.c_DTC, tagType: CellType.CADecimalEditable, tagValue: info.ID);

                    tempTD = DTCLogic.GetTD(info.OpeningCA, info.OpeningTB);
                    cells.AddCell(columns.ColumnIndex("OpeningTD"), Math.Round(tempTD, dp), StyleName.d_ReadOnlyGrey, tagValue: info.ID, tagType: CellType.CADecimal);
                    cells.AddCell(columns.ColumnIndex("OpeningRate"), Math.Round(info.OpeningRate, pdp), StyleName.r_ReadOnlyRateClosingUnknown, tagValue: info.ID, tagType: CellType.CADecimal);

                    tempDT = DTCLogic.GetDT(info.OpeningCA, info.OpeningTB, info.OpeningRate);
                    cells.AddCell(columns.ColumnIndex("OpeningDT"), Math.Round(tempDT, dp), StyleName.d_ReadOnlyGrey, tagValue: info.ID, tagType: CellType.CADecimal);

                    // Each split row's cell data holds the Add and Delete flags followed by the
                    // DTCInfo instance as passed in.
                    AddDelete cellData1 = new AddDelete
                    {
                        Add = true,
                        Delete = true
                    };

                    DTCInfo tempInfo = info;

                    XmlList cellData2 = new XmlList("d");
                    cellData2.Add(cellData1);
                    cellData2.Add(tempInfo);

                    rows.AddRow(rowIndex++, null, true, null, true, calcGroup.CalculationGroupID, null, null, null, null, cells, null, cellData2);
                }
            }
            #endregion Add Split Items

            #region Add Time Difference
            // The linked block opens with a blank row at the current index, then the linked group
            // and item rows. After two split items rowIndex is 9, so the blank row is 9, the group
            // row 10, the linked item 11, and the linked split rows start at 12.
            if (linkedItem.CreatedByUserID != 0)
            {
                rows.AddRow(rowIndex, null, true);

                rowIndex++;
                cells = new CellList();
                cells.AddCell(columns.ColumnIndex("Item"), linkedCalcGroup.DisplayText, StyleName.d_DTCSplitDialogGrouping, tagType: CellType.Desc);

                rows.AddRow(rowIndex++, null, true, null, true, linkedCalcGroup.CalculationGroupID, cells: cells);

                cells = new CellList();
                cells.AddCell(columns.ColumnIndex("Item"), linkedCalcItem.DisplayText, StyleName.d_DTCSplitItemDescription, tagType: CellType.IndentedDesc, tagValue: linkedItem.TRDTCItemID);
                // Linked item cells follow the same rules as the source row. Their style depends
                // on isAnyLinkedItemCalculated, and they are tagged with the linked item's
                // TRDTCItemID.
                cells.AddCell(columns.ColumnIndex("ClosingCA"), linkedItem.ClosingCA, isAnyLinkedItemCalculated ? StyleName.d_ReadOnly : StyleName.d_ReadOnlyGrey, tagType: CellType.CADecimal, tagValue: linkedItem.TRDTCItemID);
                cells.AddCell(columns.ColumnIndex("ClosingTB"), linkedItem.ClosingTB, isAnyLinkedItemCalculated ? StyleName.d_ReadOnly : StyleName.d_ReadOnlyGrey, tagType: CellType.CADecimal, tagValue: linkedItem.TRDTCItemID);

                tempTD = DTCLogic.GetTD(linkedItem.ClosingCA, linkedItem.ClosingTB);
                cells.AddCell(columns.ColumnIndex("ClosingTD"), Math.Round(tempTD, dp), isAnyLinkedItemCalculated ? StyleName.d_ReadOnly : StyleName.d_ReadOnlyGrey, tagType: CellType.CADecimal, tagValue: linkedItem.TRDTCItemID);

                cells.AddCell(columns.ColumnIndex("ClosingRate"), Math.Round(linkedItem.ClosingRate, pdp), isAnyLinkedItemCalculated ? StyleName.r_ReadOnlyRateClosingKnown : StyleName.r_ReadOnlyRateClosingUnknown, tagType: CellType.CADecimal, tagValue: linkedItem.TRDTCItemID);

                tempDT = DTCLogic.GetDT(linkedItem.ClosingCA, linkedItem.ClosingTB, linkedItem.ClosingRate);
                cells.AddCell(columns.ColumnIndex("ClosingDT"), Math.Round(tempDT, dp), isAnyLinkedItemCalculated ? StyleName.d_ReadOnly : StyleName.d_ReadOnlyGrey, tagType: CellType.CADecimal, tagValue: linkedItem.TRDTCItemID);


                cells.AddCell(columns.ColumnIndex("OpeningCA"), linkedItem.OpeningCA, isAnyLinkedItemCalculated ? StyleName.d_ReadOnly : StyleName.d_ReadOnlyGrey, tagType: CellType.CADecimal, tagValue: linkedItem.TRDTCItemID);
                cells.AddCell(columns.ColumnIndex("OpeningTB"), linkedItem.OpeningTB, isAnyLinkedItemCalculated ? StyleName.d_ReadOnly : StyleName.d_ReadOnlyGrey, tagType: CellType.CADecimal, tagValue: linkedItem.TRDTCItemID);

                tempTD = DTCLogic.GetTD(linkedItem.OpeningCA, linkedItem.OpeningTB);
                cells.AddCell(columns.ColumnIndex("OpeningTD"), Math.Round(tempTD, dp), isAnyLinkedItemCalculated ? StyleName.d_ReadOnly : StyleName.d_ReadOnlyGrey, tagType: CellType.CADecimal, tagValue: linkedItem.TRDTCItemID);
                cells.AddCell(columns.ColumnIndex("OpeningRate"), Math.Round(linkedItem.OpeningRate, pdp), isAnyLinkedItemCalculated ? StyleName.r_ReadOnlyRateClosingKnown : StyleName.r_ReadOnlyRateClosingUnknown, tagType: CellType.CADecimal, tagValue: linkedItem.TRDTCItemID);

                tempDT = DTCLogic.GetDT(linkedItem.OpeningCA, linkedItem.OpeningTB, linkedItem.OpeningRate);
                cells.AddCell(columns.ColumnIndex("OpeningDT"), Math.Round(tempDT, dp), isAnyLinkedItemCalculated ? StyleName.d_ReadOnly : StyleName.d_ReadOnlyGrey, tagType: CellType.CADecimal, tagValue: linkedItem.TRDTCItemID);

                // Like the source row, the linked item row's cell data sets only Add.
                AddDelete linkedSourceCellData = new AddDelete
                {
                    Add = true
                };

                XmlList linkedCellData = new XmlList("d");
                linkedCellData.Add(linkedSourceCellData);

                // The linked item row and its split rows carry the linked calculation group's id
                // rather than the source group's.
                rows.AddRow(rowIndex++, null, true, null, true, linkedCalcGroup.CalculationGroupID, null, null, null, null, cells, null, linkedCellData);
            }
            #endregion Add Time Difference

            #region Add Linked Items
            // Linked split rows are added only when a linked item exists. Unlike the main split
            // rows, each takes a single index.
            if (linkedItem.CreatedByUserID != 0)
            {
                if (linkedItems.Length > 0)
                {
                    foreach (DTCInfo info in linkedItems)
                    {
                        string name = info.Name;

                        cells = new CellList();

                        cells.AddCell(columns.ColumnIndex("Item"), name, tagType: CellType.IndentedDesc, tagValue: info.ID);

                        // Editing and styling match the main split rows and depend on the same
                        // isLocked value.
                        cells.AddCell(columns.ColumnIndex("ClosingCA"), info.ClosingCA, isLocked ? StyleName.c_DTCSplitLocked : StyleName.c_DTC, tagType: CellType.CADecimalEditable, tagValue: info.ID);
                        cells.AddCell(columns.ColumnIndex("ClosingTB"), info.ClosingTB, isLocked ? StyleName.c_DTCSplitLocked : StyleName.c_DTC, tagType: CellType.CADecimalEditable, tagValue: info.ID);

                        tempTD = DTCLogic.GetTD(info.ClosingCA, info.ClosingTB);
                        cells.AddCell(columns.ColumnIndex("ClosingTD"), Math.Round(tempTD, dp), StyleName.d_ReadOnlyGrey, tagValue: info.ID, tagType: CellType.CADecimal);
                        cells.AddCell(columns.ColumnIndex("ClosingRate"), Math.Round(info.ClosingRate, pdp), StyleName.r_ReadOnlyRateClosingUnknown, tagValue: info.ID, tagType: CellType.CADecimal);

                        tempDT = DTCLogic.GetDT(info.ClosingCA, info.ClosingTB, info.ClosingRate);
                        cells.AddCell(columns.ColumnIndex("ClosingDT"), Math.Round(tempDT, dp), StyleName.d_ReadOnlyGrey, tagValue: info.ID, tagType: CellType.CADecimal);

                        cells.AddCell(columns.ColumnIndex("OpeningCA"), info.OpeningCA, isLocked ? StyleName.c_DTCSplitLocked : StyleName.c_DTC, tagType: CellType.CADecimalEditable, tagValue: info.ID);
                        cells.AddCell(columns.ColumnIndex("OpeningTB"), info.OpeningTB, isLocked ? StyleName.c_DTCSplitLocked : StyleName.c_DTC, tagType: CellType.CADecimalEditable, tagValue: info.ID);

                        tempTD = DTCLogic.GetTD(info.OpeningCA, info.OpeningTB);
                        cells.AddCell(columns.ColumnIndex("OpeningTD"), Math.Round(tempTD, dp), StyleName.d_ReadOnlyGrey, tagValue: info.ID, tagType: CellType.CADecimal);
                        cells.AddCell(columns.ColumnIndex("OpeningRate"), Math.Round(info.OpeningRate, pdp), StyleName.r_ReadOnlyRateClosingUnknown, tagValue: info.ID, tagType: CellType.CADecimal);

                        tempDT = DTCLogic.GetDT(info.OpeningCA, info.OpeningTB, info.OpeningRate);
                        cells.AddCell(columns.ColumnIndex("OpeningDT"), Math.Round(tempDT, dp), StyleName.d_ReadOnlyGrey, tagValue: info.ID, tagType: CellType.CADecimal);

                        AddDelete cellData1 = new AddDelete
                        {
                            Add = true,
                            Delete = true
                        };

                        DTCInfo tempInfo = info;

                        XmlList cellData2 = new XmlList("d");
                        cellData2.Add(cellData1);
                        cellData2.Add(tempInfo);

                        rows.AddRow(rowIndex++, null, true, null, true, linkedCalcGroup.CalculationGroupID, null, null, null, null, cells, null, cellData2);
                    }
                }
            }
            #endregion Add Linked Items

            // Columns and rows are sorted only after all of them have been added.
            columns.Sort();
            rows.Sort();
            #endregion Fill Rows

            // The print settings are landscape, with one heading column matching the Item column
            // and three heading rows matching the title, block heading and caption rows at indexes
            // 0 to 2.
            PrintData printData = new PrintData
            {
                Landscape = true,
                HeadingColumns = 1,
                HeadingRows = 3
            };

            // Styles come from the global style list read from the database.
            RenveFenStyleList styles = await GlobalLogic.GetGlobalStyleList(db);

            // The payload holds, in order, the calc type, lock, current calculation, tax return
            // year, company, group list, item info list and calculation group list.
            XmlList parent = new XmlList("d");

            parent.Add(calcType);
            parent.Add(lockData);
            parent.Add(currentCalculation);
            parent.Add(trYearData);
            parent.Add(companyData);
            parent.Add(groupList);
            parent.Add(dtcInfoList);
            parent.Add(calcGroupList);

            // The grid combines the print settings, styles and the sorted columns and rows, and
            // GridResult pairs it with the payload.
            Grid grid = new Grid
            {
                PrintData = printData,
                Styles = styles,
                Columns = columns,
                Rows = rows
            };

            return new GridResult(parent, grid);
        }
        #endregion Split Opening Balance
    }
}
