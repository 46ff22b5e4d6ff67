/*
 * Builds the data for the deferred-tax rate-change screen for one schedule item of a tax return
 * and returns it as a metadata list paired with a display grid. The method first loads the display
 * precisions, the return, its company, its state, the company's groups, the return's DTC
 * calculation groups and items, and all of its schedule items. It then takes the lock and decides
 * whether the return can be edited. Next it builds the metadata list and a 13-column layout with
 * three header rows. It then adds rows only for the schedule item whose ID matches itemID, with
 * the new rate applied. Both the lock result and the currentYear flag decide which rate column is
 * an input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Data.Helpers;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using RenveFen.Utilities;
using Company = RenveFen.Framework.Model.Entities.Company;
using Group = RenveFen.Framework.Model.Entities.Group;
using Lock = RenveFen.Framework.Model.Entities.Lock;
using TRYear = RenveFen.Framework.Model.Entities.TRYear;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using User = RenveFen.Framework.Model.Entities.User;

namespace RenveFen.Logic
{
    public static partial class TRDTCLogic
    {
        /// <summary>
        /// The rate argument is the proposed tax rate. It is rounded to the percentage precision,
        /// always placed in the closing rate, and also placed in the opening rate when currentYear
        /// is false. The roles are passed only to the editability check, and itemID must name a
        /// schedule item of this return.
        /// </summary>
        public static async Task<GridResult> CreateRateChangeXML(IRenveFenDbContext db, int trYearID, long itemID, bool currentYear, decimal rate, LockInfo lockInfo, params string[] roles)
        {
            // Both precisions are nullable, but later code reads .Value without a check. A null
            // precision therefore throws InvalidOperationException once a matching line is
            // rendered.
            int? dp = await GlobalLogic.GetDecimalPlaces(db);
            int? pdp = await GlobalLogic.GetPercentageDecimalPlaces(db);

            TRYear taxReturn = DatabaseSelector.SelectTRYear(db, trYearID);
            Company company = await DatabaseSelector.SelectCompany(db, taxReturn.CompanyID);
            List<CalculationState> states = DatabaseSelector.SelectAllCalculationStates(db);
            CalculationState taxReturnState = EnumerableFilter.FilterItem(states, taxReturn.CalculationStateID);

            List<Group> allGroups = await FetchHelper.SelectGroupsByCompany(db, company.CompanyID);
            List<CalculationGroup> dtcCalculationGroups = FetchHelper.SelectCalculationGroupsDTCByTaxReturn(db, trYearID);
            List<CalculationItem> dtcCalculationItems = FetchHelper.SelectCalculationItemsDTCByTaxReturn(db, trYearID);
            List<TRDTCItem> scheduleItems = await DatabaseSelector.SelectTRDTCItems(db, trYearID);
            bool editable = false;

            // The first item decides the path taken. When it is true, the editability check runs
            // and the lock details stay empty. When it is false, editable stays false and the
            // existing lock's details are reported. The lock's creator is looked up in both cases,
            // so the returned Lock must never be null.
            Tuple<bool, Lock> lockResult = await AccessLogic.TryGetLock(db, lockInfo);
            bool returnLocked = lockResult.Item1;
            Lock returnLock = lockResult.Item2;
            User user = await DatabaseSelector.SelectUser(db, returnLock.CreatedByUserID);

            if (returnLocked)
            {
                editable = TRCTCLogic.IsTaxReturnEditable(db, trYearID, roles);
            }

            #region Build XML

            // Tags the payload with its calculation type and carries the number, percentage and
            // exchange-rate formats read from the global settings.
            CalcType dtcRateType = new()
            {
                Value = "TR_DTC_Rate",
                NumberFormat = await GlobalLogic.CreateNumberFormat(db),
                PercentageFormat = await GlobalLogic.CreatePercentageFormat(db),
                ExchangeRateFormat = await GlobalLogic.CreateExchangeRateFormat(db)
            };

            // The user name joins the lock creator's first and last names with one space, for
            // example "Ann Lee".
            RenveFen.Data.Lock returnLockReduced = new()
            {
                UserName = string.Format("{0} {1}", user.FirstName, user.LastName),
                LockInfo = returnLocked ? string.Empty : await RenveFen.Logic.Global.LockLogic.GetLockInfo(db, returnLock),
                LockExpiry = LockLogic.GetLockExpiry(returnLock)
            };

            // Copy these because we can't re-parent!
            RenveFen.Data.Lock dtcReturnLock = InitHelper.CopyFrom(returnLockReduced, returnLock);
            // Gives the client the display name of the return's calculation state and the editable
            // flag decided above.
            CurrentCalculation dtcCurrentCalculation = new CurrentCalculation()
            {
                StateName = taxReturnState.StateName,
                Editable = editable
            };

            // The framework entities are copied into the data-layer types that go into the
            // payload.
            RenveFen.Data.TRYear dtcTaxReturn = InitHelper.CopyFrom(new RenveFen.Data.TRYear(), taxReturn);
            RenveFen.Data.Company dtcCompany = InitHelper.CopyFrom(new RenveFen.Data.Company(), company);

            // The "gl" list holds every group of the company, not only the groups used by the DTC
            // schedule.
            XmlList dtcGroups = new("gl");

            foreach (Group grp in allGroups)
            {
                RenveFen.Data.Group dtcGroup = InitHelper.CopyFrom(new RenveFen.Data.Group(), grp);
                dtcGroups.Add(dtcGroup);
            }

            // The "dtil" list holds the selected schedule item and, when there is one, the item
            // linked to it.
            XmlList scheduleItemCollection = new("dtil");

            TRDTCItem scheduleItem = EnumerableFilter.FilterItem(scheduleItems, itemID);
            bool scheduleItemLinked = scheduleItem.LinkedTRDTCItemID.HasValue;
            TRDTCItem scheduleItemLinkItem = EnumerableFilter.FilterLinkedItem(scheduleItems, itemID);
            // The linked-item lookup is used without a null check. A CreatedByUserID of zero is
            // what marks "no linked item", and in that case only the selected item is added.
            bool scheduleItemLinkItemLinked = scheduleItemLinkItem.CreatedByUserID != 0;

            DTCInfo scheduleItemDTCXML = InitHelper.CopyFrom(new DTCInfo(), scheduleItem);
            scheduleItemCollection.Add(scheduleItemDTCXML);

            if (scheduleItemLinkItemLinked)
            {
                DTCInfo scheduleItemLinkedItemDTCXML = InitHelper.CopyFrom(new DTCInfo(), scheduleItemLinkItem);
                scheduleItemCollection.Add(scheduleItemLinkedItemDTCXML);
            }

            // Columns get indexes 0 to 12 in the order added, and later code finds them by name
            // through ColumnIndex. Spacer columns at indexes 1 and 7 divide the frozen Item
            // column, the closing block (CA, TB, TD, Rate, DT) and the opening block, which has
            // the same five columns.
            ColumnList columnList = new();
            int index = 0;
            columnList.AddColumn<string>(index++, "Item", 300, Column.ColumnTypes.Standard, baseWidth: 50, minWidth: 10, frozen: true);
            columnList.AddColumn<string>(index++, "SpacerClosingBalances", 25, Column.ColumnTypes.Spacer, baseWidth: 25, minWidth: 10, headerText: "blank", visible: true);
            columnList.AddColumn<decimal>(index++, "ClosingCA", 70, Column.ColumnTypes.Standard, baseWidth: 50, minWidth: 10);
            columnList.AddColumn<decimal>(index++, "ClosingTB", 70, Column.ColumnTypes.Standard, baseWidth: 50, minWidth: 10);
            columnList.AddColumn<decimal>(index++, "ClosingTD", 70, Column.ColumnTypes.Standard, baseWidth: 50, minWidth: 10);
            columnList.AddColumn<decimal>(index++, "ClosingRate", 55, Column.ColumnTypes.Standard, baseWidth: 50, minWidth: 10);
            columnList.AddColumn<decimal>(index++, "ClosingDT", 70, Column.ColumnTypes.Standard, baseWidth: 50, minWidth: 10);
            columnList.AddColumn<string>(index++, "SpacerOpeningBalances", 25, Column.ColumnTypes.Spacer, baseWidth: 25, minWidth: 10, headerText: "blank", visible: true);
            columnList.AddColumn<decimal>(index++, "OpeningCA", 70, Column.ColumnTypes.Standard, baseWidth: 50, minWidth: 10);
            columnList.AddColumn<decimal>(index++, "OpeningTB", 70, Column.ColumnTypes.Standard, baseWidth: 50, minWidth: 10);
            columnList.AddColumn<decimal>(index++, "OpeningTD", 70, Column.ColumnTypes.Standard, baseWidth: 50, minWidth: 10);
            columnList.AddColumn<decimal>(index++, "OpeningRate", 55, Column.ColumnTypes.Standard, baseWidth: 50, minWidth: 10);
            columnList.AddColumn<decimal>(index++, "OpeningDT", 70, Column.ColumnTypes.Standard, baseWidth: 50, minWidth: 10);

            RowList rowList = new();
            CellList cellList = new();
            int rowIndex = 0;

            cellList = new CellList();

            // A currentYear of true selects the "After Current Year" title, and false selects the
            // "During Current Year" title.
            string yearText = string.Empty;
            if (currentYear)
            {
                yearText = "Deferred Tax Calculation - Tax Rate Change After Current Year";
            }
            else
            {
                yearText = "Deferred Tax Calculation - Tax Rate Change During Current Year";
            }

            // The title spans columnList.Count columns, which here is all 13.
            RenveFen.Data.Helpers.CreateHelper.AddCell<string>(cellList, columnList.ColumnIndex("Item"), yearText, spanColumns: columnList.Count, style: StyleName.DTCTitleCenter);
            RenveFen.Data.Helpers.CreateHelper.AddRow(rowList, rowIndex++, null, true, true, cells: cellList);

            cellList = new CellList();
            // The second header row has two cells that each span 5 columns. One starts at
            // ClosingCA and the other at OpeningCA, so each covers its own CA-to-DT block. The
            // return's description prefixes both labels.
            RenveFen.Data.Helpers.CreateHelper.AddCell<string>(cellList, columnList.ColumnIndex("ClosingCA"), spanColumns: 5, style: StyleName.RateChangeItemChCloNorm, value: string.Format("{0} Closing Balances", taxReturn.Description));
            RenveFen.Data.Helpers.CreateHelper.AddCell<string>(cellList, columnList.ColumnIndex("OpeningCA"), spanColumns: 5, style: StyleName.RateChangeItemChCloNorm, value: string.Format("{0} Opening Balances", taxReturn.Description));
            RenveFen.Data.Helpers.CreateHelper.AddRow(rowList, rowIndex++, null, true, true, cells: cellList);

            cellList = new CellList();
            // The third header row holds the column captions. The "\n" puts the sign convention on
            // a second line under CA, TB and DT, with debits plain and credits in brackets.
            RenveFen.Data.Helpers.CreateHelper.AddCell<string>(cellList, columnList.ColumnIndex("ClosingCA"), value: "CA\nDr / (Cr)", style: StyleName.RateChangeItemChCloNorm)
                .AddCell<string>(columnList.ColumnIndex("ClosingTB"), value: "TB\nDr / (Cr)", style: StyleName.RateChangeItemChCloNorm)
                .AddCell<string>(columnList.ColumnIndex("ClosingTD"), value: "TD", style: StyleName.RateChangeItemChCloNorm)
                .AddCell<string>(columnList.ColumnIndex("ClosingRate"), value: "Rate (%)", style: StyleName.RateChangeItemChCloNorm)
                .AddCell<string>(columnList.ColumnIndex("ClosingDT"), value: "DT\nDr / (Cr)", style: StyleName.RateChangeItemChCloNorm)
                .AddCell<string>(columnList.ColumnIndex("OpeningCA"), value: "CA\nDr / (Cr)", style: StyleName.RateChangeItemChCloNorm)
                .AddCell<string>(columnList.ColumnIndex("OpeningTB"), value: "TB\nDr / (Cr)", style: StyleName.RateChangeItemChCloNorm)
                .AddCell<string>(columnList.ColumnIndex("OpeningTD"), value: "TD", style: StyleName.RateChangeItemChCloNorm)
                .AddCell<string>(columnList.ColumnIndex("OpeningRate"), value: "Rate (%)", style: StyleName.RateChangeItemChCloNorm)
                .AddCell<string>(columnList.ColumnIndex("OpeningDT"), value: "DT\nDr / (Cr)", style: StyleName.RateChangeItemChCloNorm);
            RenveFen.Data.Helpers.CreateHelper.AddRow(rowList, rowIndex++, null, true, true, cells: cellList);

            #endregion Build XML

            #region Build Group And Item Rows

            // For each group, only the schedule item whose ID equals itemID and which has a
            // CalculationItemID is rendered. Groups without such an item add no rows.
            // SingleOrDefault throws if one group holds more than one match.
            foreach (var group in EnumerableFilter.FilterAllGroups(scheduleItems))
            {
                List<TRDTCItem> scheduleItemsInGroup = EnumerableFilter.FilterAllItemsInGroup(scheduleItems, group.CalculationGroupID);

                #region Schedule / Line

                TRDTCItem? line = scheduleItemsInGroup
                    .Where(x => x.TRDTCItemID == itemID && x.CalculationItemID.HasValue)
                    .SingleOrDefault();

                if (line != null)
                {
                    CalculationGroup calGroup = EnumerableFilter.FilterItem(dtcCalculationGroups, group.CalculationGroupID);
                    // This adds an empty row as a gap before the group heading.
                    RenveFen.Data.Helpers.CreateHelper.AddRow(rowList, rowIndex++);

                    #region Line Header

                    cellList = new CellList();
                    // The heading cell is tagged with the group entry's own schedule item ID and
                    // shows the calculation group's display text.
                    RenveFen.Data.Helpers.CreateHelper.AddCell(cellList, columnList.ColumnIndex("Item"), tagType: CellType.Heading, tagValue: group.TRDTCItemID, value: calGroup.DisplayText, style: StyleName.DTCScheduleHeadingLeftBold);

                    RenveFen.Data.Helpers.CreateHelper.AddRow(rowList, rowIndex++, calculationGroupID: group.CalculationGroupID, cells: cellList);

                    #endregion Line Header

                    #region Line Item

                    // This lookup cannot receive a null ID, because the query above keeps only
                    // items whose CalculationItemID has a value.
                    CalculationItem calItem = EnumerableFilter.FilterItem(dtcCalculationItems, line.CalculationItemID);

                    cellList = new CellList();
                    RenveFen.Data.Helpers.CreateHelper.AddCell(cellList, columnList.ColumnIndex("Item"), tagType: CellType.Description, value: calItem.DisplayText, tagValue: line.TRDTCItemID);

                    // Math.Round rounds midpoints to even by default. With pdp = 2, a rate of
                    // 25.456 becomes 25.46, and 12.345 becomes 12.34. The rounded value replaces
                    // the parameter, so every later use of rate sees it.
                    rate = Math.Round(rate, pdp.Value);

                    DTCInfo lineItemDTC = InitHelper.CopyFrom(new DTCInfo(), line);
                    // The closing rate always takes the new rate. The opening rate takes it only
                    // when currentYear is false. In the current-year case the stored opening rate
                    // stays and only the closing side changes.
                    lineItemDTC.ClosingRate = rate;

                    if (!currentYear)
                    {
                        lineItemDTC.OpeningRate = rate;
                    }

                    RenveFen.Data.Helpers.CreateHelper.AddCell(cellList, columnList.ColumnIndex("ClosingCA"), style: StyleName.HeadingParticularsMaintain, tagType: CellType.Value, tagValue: line.TRDTCItemID, readOnly: true, value: lineItemDTC.ClosingCA);
                    RenveFen.Data.Helpers.CreateHelper.AddCell(cellList, columnList.ColumnIndex("ClosingTB"), style: StyleName.HeadingParticularsMaintain, tagType: CellType.Value, tagValue: line.TRDTCItemID, readOnly: true, value: lineItemDTC.ClosingTB);
                    // GetTD works on the unrounded CA and TB. The result is rounded to dp only for
                    // the cell, and the unrounded figure is not kept.
                    decimal lineItemClosingTD = DTCLogic.GetTD(lineItemDTC.ClosingCA, lineItemDTC.ClosingTB);
                    RenveFen.Data.Helpers.CreateHelper.AddCell(cellList, columnList.ColumnIndex("ClosingTD"), style: StyleName.HeadingParticularsMaintain, tagType: CellType.Value, tagValue: line.TRDTCItemID, readOnly: true, value: Math.Round(lineItemClosingTD, dp.Value));

                    // In the current-year case the closing rate is an input cell, writable only
                    // when editable is true and shown in the locked style otherwise. In the other
                    // case it is a read-only calculated value.
                    if (currentYear)
                    {
                        if (editable)
                        {
                            RenveFen.Data.Helpers.CreateHelper.AddCell(cellList, columnList.ColumnIndex("ClosingRate"), style: StyleName.StdItemInputCenterNorm, tagType: CellType.Input, readOnly: false, tagValue: line.TRDTCItemID, value: Math.Round(lineItemDTC.ClosingRate, pdp.Value));
                        }
                        else
                        {
                            RenveFen.Data.Helpers.CreateHelper.AddCell(cellList, columnList.ColumnIndex("ClosingRate"), style: StyleName.StdItemLockedCenterNorm, tagType: CellType.Input, tagValue: line.TRDTCItemID, readOnly: true, value: Math.Round(lineItemDTC.ClosingRate, pdp.Value));
                        }
                    }
                    else
                    {
                        RenveFen.Data.Helpers.CreateHelper.AddCell(cellList, columnList.ColumnIndex("ClosingRate"), style: StyleName.HeadingParticularsCalculate, tagType: CellType.Value, tagValue: line.TRDTCItemID, readOnly: true, value: Math.Round(lineItemDTC.ClosingRate, pdp.Value));
                    }

                    // The closing DT comes from the stored CA and TB and the new rounded rate.
                    // With the rate change applied here, this cell shows the effect of the change.
                    decimal lineItemClosingDT = DTCLogic.GetDT(lineItemDTC.ClosingCA, lineItemDTC.ClosingTB, lineItemDTC.ClosingRate);
                    RenveFen.Data.Helpers.CreateHelper.AddCell(cellList, columnList.ColumnIndex("ClosingDT"), style: StyleName.HeadingParticularsMaintain, tagType: CellType.Value, tagValue: line.TRDTCItemID, readOnly: true, value: Math.Round(lineItemClosingDT, dp.Value));

                    RenveFen.Data.Helpers.CreateHelper.AddCell(cellList, columnList.ColumnIndex("OpeningCA"), style: StyleName.HeadingParticularsMaintain, tagType: CellType.Value, tagValue: line.TRDTCItemID, readOnly: true, value: lineItemDTC.OpeningCA);
                    RenveFen.Data.Helpers.CreateHelper.AddCell(cellList, columnList.ColumnIndex("OpeningTB"), style: StyleName.HeadingParticularsMaintain, tagType: CellType.Value, tagValue: line.TRDTCItemID, readOnly: true, value: lineItemDTC.OpeningTB);
                    decimal lineItemOpenTD = DTCLogic.GetTD(lineItemDTC.OpeningCA, lineItemDTC.OpeningTB);
                    RenveFen.Data.Helpers.CreateHelper.AddCell(cellList, columnList.ColumnIndex("OpeningTD"), style: StyleName.HeadingParticularsMaintain, tagType: CellType.Value, tagValue: line.TRDTCItemID, readOnly: true, value: Math.Round(lineItemOpenTD, dp.Value));

                    // This mirrors the closing-rate choice. In the current-year case the opening
                    // rate is read-only. Otherwise the opening rate becomes the input cell, so
                    // exactly one of the two rate cells is an input in each case.
                    if (currentYear)
                    {
                        RenveFen.Data.Helpers.CreateHelper.AddCell(cellList, columnList.ColumnIndex("OpeningRate"), style: StyleName.HeadingParticularsCalculate, tagType: CellType.Value, tagValue: line.TRDTCItemID, readOnly: true, value: Math.Round(lineItemDTC.OpeningRate, pdp.Value));
                    }
                    else
                    {
                        // A read-only flag is the inverse of editable, so a return that cannot be
                        // edited gets a locked, read-only input.
                        bool editableOpeningRate = !editable;
                        RenveFen.Data.Helpers.CreateHelper.AddCell(cellList, columnList.ColumnIndex("OpeningRate"), style: editable ? StyleName.StdItemInputCenterNorm : StyleName.StdItemLockedCenterNorm, tagType: CellType.Input, tagValue: line.TRDTCItemID, readOnly: editableOpeningRate, value: Math.Round(lineItemDTC.OpeningRate, pdp.Value));
                    }

                    // The opening DT uses the opening rate. When currentYear is false, that is the
                    // new rate set above.
                    decimal lineItemOpenDT = DTCLogic.GetDT(lineItemDTC.OpeningCA, lineItemDTC.OpeningTB, lineItemDTC.OpeningRate);
                    RenveFen.Data.Helpers.CreateHelper.AddCell(cellList, columnList.ColumnIndex("OpeningDT"), style: StyleName.HeadingParticularsMaintain, tagType: CellType.Value, tagValue: line.TRDTCItemID, readOnly: true, value: Math.Round(lineItemOpenDT, dp.Value));

                    // A null default journal becomes an empty string before the info is attached
                    // to the row.
                    if (lineItemDTC.DefaultJournal == null)
                    {
                        lineItemDTC.DefaultJournal = string.Empty;
                    }
                    // The row's child data carries the schedule item ID, the same value used as
                    // the tagValue on every cell in the row.
                    lineItemDTC.ID = line.TRDTCItemID;
                    var dtcInfo = lineItemDTC;

                    // The group's sign rules travel with the item data in the row's child list.
                    Validate validate = new()
                    {
                        EnforceSign = calGroup.EnforceSign,
                        NegativeNumbers = calGroup.NegativeNumbers,
                    };

                    XmlList list = new XmlList("d")
                    {
                        dtcInfo,
                        validate
                    };

                    // CalculationItemID.Value always has a value here because of the HasValue
                    // filter in the line query.
                    RenveFen.Data.Helpers.CreateHelper.AddRow(rowList, rowIndex++, calculationGroupID: line.CalculationGroupID, calculationItemID: line.CalculationItemID.Value, cells: cellList, children: list);

                    #endregion Line Item
                }

                #endregion Schedule / Line
            }

            #endregion Build Group And Item Rows

            // Both lists are sorted once, after every row and column has been added.
            columnList.Sort();
            rowList.Sort();

            // The one heading column and three heading rows match the frozen Item column and the
            // three header rows built above.
            PrintData printData = new()
            {
                Landscape = true,
                HeadingColumns = 1,
                HeadingRows = 3,
            };

            // The styles come from the global style list, so every style name used in the cells
            // must exist there.
            var dtcStyles = await GlobalLogic.GetGlobalStyleList(db);

            // The metadata list "d" holds the type and formats, the lock, the calculation state,
            // the return, the company, the group list and the schedule item list.
            XmlList xmlResult = new XmlList("d")
            {
                dtcRateType,
                dtcReturnLock,
                dtcCurrentCalculation,
                dtcTaxReturn,
                dtcCompany,
                dtcGroups,
                scheduleItemCollection,
            };

            Grid dtcGrid = new()
            {
                PrintData = printData,
                Styles = dtcStyles,
                Columns = columnList,
                Rows = rowList
            };

            // The result pairs the metadata list with the grid, and no database changes are made
            // anywhere in this method.
            GridResult result = new(xmlResult, dtcGrid);
            return result;
        }
    }
}
