/*
 * Builds a grid of a company's currency history, with one row per company-currency record showing
 * a change label, the currency code and a date. Rows follow the order the selector returns the
 * records in. Each row carries a copy of its record plus add/delete flags as child data, and only
 * the last row can be marked deletable. The grid is returned with a data set holding a copy of the
 * company record, and entry and exit, including failures, are traced at level 2.
 */
namespace RenveFen.Logic {
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using RenveFen.Data;
    using RenveFen.Data.Grid;
    using RenveFen.Data.Helpers;
    using RenveFen.Framework.Model;
    using RenveFen.Framework.Model.Entities;
    using RenveFen.Logic.Calculations.Global;
    using RenveFen.Tracer.Serilog.Adapters;
    using RenveFen.Utilities;


    /// <summary>
    /// CompanyLogic class.
    /// </summary>
    public static partial class CompanyLogic {

        /// <summary>
        /// Shared logger for the static class; every trace call in this method passes trace level
        /// 2.
        /// </summary>
        private static LoggerAdapter tracer = LogManagerAdapter.GetLogger(typeof(CompanyLogic));

        /// <summary>
        /// Creates the company currency xml.
        /// </summary>
        /// <param name="db">The database.</param>
        /// <param name="companyID">The company ID.</param>
        /// <returns></returns>
        public static async Task<GridResult> CreateCompanyCurrencyXML(IRenveFenDbContext db, int companyID) {
            tracer.TraceEnter("CreateCompanyCurrencyXML(IRenveFenDbContext, Int32)", traceLevel: "2");

            try {
                // The order of this list sets the row order and decides which record counts as
                // last for the delete flag.
                List<Framework.Model.Entities.CompanyCurrency> companyCurrencyList = await DatabaseSelector.SelectCompanyCurrenciesByCompany(db, companyID);

                ColumnList columns = new();
                // Post-increment gives Change, Currency and Date the indexes 0, 1 and 2, in that
                // order.
                int columnIndex = 0;
                RenveFen.Data.Helpers.CreateHelper.AddColumn<string>(columns, columnIndex++, "Change", 200, default(Column.ColumnTypes), 100, 100, "Change", null, null, null, true, null, DataGridViewColumnSortMode.NotSortable);
                RenveFen.Data.Helpers.CreateHelper.AddColumn<string>(columns, columnIndex++, "Currency", 200, default(Column.ColumnTypes), 100, 100, "Currency", null, null, null, true, null, DataGridViewColumnSortMode.NotSortable);
                RenveFen.Data.Helpers.CreateHelper.AddColumn<string>(columns, columnIndex++, "Date", 100, default(Column.ColumnTypes), 100, 100, "Date", null, null, null, true, null, DataGridViewColumnSortMode.NotSortable);

                RowList rows = [];
                int rowIndex = 0;


                for (var i = 0; i < companyCurrencyList.Count; i++) {
                    var companyCurrency = companyCurrencyList[i];
                    var currency = DatabaseSelector.SelectCurrency(db, companyCurrency.CurrencyID);

                    var cells = new CellList();
                    // A Sequence below 3 marks the initial records. ChangeLC is tested before
                    // ChangeFC, so a record with both flags set gets the local-currency label. A
                    // record with neither flag gets no Change cell.
                    if (companyCurrency.Sequence < 3) {
                        if (companyCurrency.ChangeLC) {
                            RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("Change"), "Initial Local Currency");
                        } else if (companyCurrency.ChangeFC) {
                            RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("Change"), "Initial Functional Currency");
                        }
                    } else {
                        if (companyCurrency.ChangeLC) {
                            RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("Change"), "Change Local Currency");
                        } else if (companyCurrency.ChangeFC) {
                            RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("Change"), "Change Functional Currency");
                        } else if (companyCurrency.ChangeHI) {
                            // For a hyperinflation change, a StartDate means the company enters
                            // hyperinflation, and its absence means it leaves.
                            if (companyCurrency.StartDate != null) {
                                RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("Change"), "Normal => Hyperinflationary");
                            } else {
                                RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("Change"), "Hyperinflationary => Normal");
                            }
                        }
                    }

                    RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("Currency"), currency.CurrencyCode);

                    // StartDate wins over EndDate, and if both are null the row has no Date cell.
                    // The format uses the current culture's abbreviated month name and has no
                    // leading zero on the day.
                    if (companyCurrency.StartDate != null) {
                        RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("Date"), ((DateTime)companyCurrency.StartDate).ToString("d-MMM-yyyy"));
                    } else if (companyCurrency.EndDate != null) {
                        RenveFen.Data.Helpers.CreateHelper.AddCell(cells, columns.ColumnIndex("Date"), ((DateTime)companyCurrency.EndDate).ToString("d-MMM-yyyy"));
                    }

                    var description = InitHelper.CopyFrom(new RenveFen.Data.CompanyCurrency(), companyCurrency);

                    // The Delete allows the row to be individually deleted.
                    var delete = false;
                    // With four records, only index 3 can be deletable, and only if its Sequence
                    // is above 2. Initial records are never deletable, so changes can only be
                    // removed newest-first.
                    if (companyCurrency.Sequence > 2 && (i == companyCurrencyList.Count - 1)) {
                        delete = true;
                    }

                    // Add is true on every row; only Delete varies.
                    AddDelete addDelete = new() { Add = true, Delete = delete };

                    // The record copy and the flags travel together as this row's children under
                    // the name "d".
                    var combined = new XmlList("d") { description, addDelete };

                    RenveFen.Data.Helpers.CreateHelper.AddRow(rows, rowIndex++, cells: cells, children: combined);
                }

                columns.Sort();
                rows.Sort();

                PrintData printData = new();

                var typeStyles = await GlobalLogic.GetGlobalStyleList(db);
             
                var company = await DatabaseSelector.SelectCompany(db, companyID);
                var electronicApprovalTable = InitHelper.CopyFrom(new RenveFen.Data.Company(), company);
                // The company record copy is the only entry in the set returned beside the grid.
                XmlList set = new("d") { electronicApprovalTable };

                Grid grid = new() { PrintData = printData, Styles = typeStyles, Columns = columns, Rows = rows };

        
                var gridResult = new GridResult(set, grid);

                tracer.TraceLeave("CreateCompanyCurrencyXML(IRenveFenDbContext, Int32)", traceLevel: "2");
                return gridResult;
            } catch (Exception exception) {
                // The exit is logged with the exception, and the bare throw rethrows it with its
                // original stack trace.
                tracer.TraceLeave("CreateCompanyCurrencyXML(IRenveFenDbContext, Int32)", exception: exception, traceLevel: "2");
                throw;
            }
        }
    }
}
