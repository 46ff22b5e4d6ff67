/*
 * Builds a printable grid of exchange rates for one exchange-rate header, covering its origin and
 * destination currency pair. The code loads the header, its items and both currencies, then
 * defines eight label columns. It adds a title row, a heading row and one row per item, with a
 * blank row wherever the start date changes. Each item row carries a copy of its item as child
 * XML. The result pairs that grid with XML data holding copies of both currencies.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Data.Helpers;
using RenveFen.Framework.Model;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Utilities;
using static RenveFen.Data.Grid.Column;
using static RenveFen.Data.Helpers.CreateHelper;

namespace RenveFen.Logic
{
    public static partial class ManagerLogic
    {
        public static async Task<GridResult> CreateExchangeRateXML(IRenveFenDbContext db, int erHeaderID)
        {
            var erh = await DatabaseSelector.SelectERHeader(db, erHeaderID);
            // Sorting by start date, then end date, puts items that share a start date next to
            // each other, which the blank-row test in the loop depends on.
            var items = DatabaseSelector.SelectERItems(db, erh.ERHeaderID).OrderBy(eri => eri.StartDate).ThenBy(eri => eri.EndDate);

            var oc = DatabaseSelector.SelectCurrency(db, erh.OriginCurrencyID);
            var dc = DatabaseSelector.SelectCurrency(db, erh.DestinationCurrencyID);

            var columns = new ColumnList();
            var colIdx = 0;
            columns.AddColumn<string>(colIdx++, "StartDate", 100, ColumnTypes.Label);
            columns.AddColumn<string>(colIdx++, "EndDate", 100, ColumnTypes.Label);
            columns.AddColumn<string>(colIdx++, "OERCurrency", 100, ColumnTypes.Label);
            columns.AddColumn<decimal>(colIdx++, "OER", 100, ColumnTypes.Label);
            columns.AddColumn<string>(colIdx++, "AERCurrency", 100, ColumnTypes.Label);
            columns.AddColumn<decimal>(colIdx++, "AER", 100, ColumnTypes.Label);
            columns.AddColumn<string>(colIdx++, "CERCurrency", 100, ColumnTypes.Label);
            columns.AddColumn<decimal>(colIdx++, "CER", 100, ColumnTypes.Label);

            var rows = new RowList();
            var rowIdx = 0;
            var cells = new CellList();
            // The title sits in the StartDate column and spans columns.Count, so it covers all
            // eight columns.
            cells.AddCell<string>(columns.ColumnIndex("StartDate"), $"Exchange Rates - {oc.CurrencyCode} : {dc.CurrencyCode}", style: StyleName.TitleTextLeft, spanColumns: columns.Count);
            rows.AddRow(rowIdx++, cells: cells);

            cells = new CellList();
            // The heading row has cells only for the date and rate columns, so the three
            // currency-pair columns have blank headings.
            cells.AddCell<string>(columns.ColumnIndex("StartDate"), "Start", style: StyleName.ColumnHeaderCenter);
            cells.AddCell<string>(columns.ColumnIndex("EndDate"), "End", style: StyleName.ColumnHeaderCenter);
            cells.AddCell<string>(columns.ColumnIndex("OER"), "OER", style: StyleName.ColumnHeaderCenter);
            cells.AddCell<string>(columns.ColumnIndex("AER"), "AER", style: StyleName.ColumnHeaderCenter);
            cells.AddCell<string>(columns.ColumnIndex("CER"), "CER", style: StyleName.ColumnHeaderCenter);
            rows.AddRow(rowIdx++, cells: cells);

            // Starting from Company.MIN_DATE means the first item never gets a blank row before
            // it.
            var lastDate = Company.MIN_DATE;
            foreach (var item in items) {
                // For start dates A, A, B, the second A row follows directly and one blank row
                // goes in before the B row, so each group of equal start dates is set apart.
                if (lastDate != Company.MIN_DATE && lastDate != item.StartDate) {
                    rows.AddRow(rowIdx++);
                }
                lastDate = item.StartDate;

                cells = new CellList();
                // The date format gives the day without a leading zero, the abbreviated month name
                // and a four-digit year.
                cells.AddCell(columns.ColumnIndex("StartDate"), item.StartDate.ToString("d-MMM-yyyy"));
                cells.AddCell(columns.ColumnIndex("EndDate"), item.EndDate.ToString("d-MMM-yyyy"));
                // The swap flag only reverses the order of the currency codes in the label; the
                // opening rate written next is unchanged.
                if (item.SwapOpening) {
                    cells.AddCell(columns.ColumnIndex("OERCurrency"), $"{dc.CurrencyCode} / {oc.CurrencyCode}");
                } else {
                    cells.AddCell(columns.ColumnIndex("OERCurrency"), $"{oc.CurrencyCode} / {dc.CurrencyCode}");
                }
                // The rate is added as a number-type cell with centred number style, unlike the
                // text cells around it.
                cells.AddCell(columns.ColumnIndex("OER"), item.OpeningRate, StyleName.NumberCenter, null, null, CellType.NumberType, null, false);
                if (item.SwapAverage) {
                    cells.AddCell(columns.ColumnIndex("AERCurrency"), $"{dc.CurrencyCode} / {oc.CurrencyCode}");
                } else {
                    cells.AddCell(columns.ColumnIndex("AERCurrency"), $"{oc.CurrencyCode} / {dc.CurrencyCode}");
                }
                cells.AddCell(columns.ColumnIndex("AER"), item.AverageRate, StyleName.NumberCenter, null, null, CellType.NumberType, null, false);
                if (item.SwapClosing) {
                    cells.AddCell(columns.ColumnIndex("CERCurrency"), $"{dc.CurrencyCode} / {oc.CurrencyCode}");
                } else {
                    cells.AddCell(columns.ColumnIndex("CERCurrency"), $"{oc.CurrencyCode} / {dc.CurrencyCode}");
                }
                cells.AddCell(columns.ColumnIndex("CER"), item.ClosingRate, StyleName.NumberCenter, null, null, CellType.NumberType, null, false);

                // Each item row gets a copy of its item plus an AddDelete entry with both Add and
                // Delete set to true.
                var xml = new XmlList("d") {
                    InitHelper.CopyFrom(new ERItem(), item),
                    new AddDelete { Add = true, Delete = true },
                };

                rows.AddRow(rowIdx++, cells: cells, children: xml);
            }

            var printData = new PrintData();

            var styles = await GlobalLogic.GetGlobalStyleList(db);

            // Both currencies are copied into the returned data, separate from the grid itself.
            var data = new XmlList("d") {
                InitHelper.CopyFrom(new OriginCurrency(), oc),
                InitHelper.CopyFrom(new DestinationCurrency(), dc),
            };
            var grid = new Grid {
                PrintData = printData,
                Styles = styles,
                Columns = columns,
                Rows = rows,
            };

            return new GridResult(data, grid);
        }
    }
}
