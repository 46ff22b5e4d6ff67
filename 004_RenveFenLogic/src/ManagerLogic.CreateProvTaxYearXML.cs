/*
 * Builds the grid that shows and edits a company's provisional tax year: its date range, number of
 * payments, current-year toggle and one row per payment period. It first enforces that only one
 * division per tax-paying group may have provisional tax years. It then settles the year's dates
 * and its period list: for a saved year, the periods come from the caller or the database; for an
 * unsaved year, they are derived from the requested payment count. Payment and display dates are
 * normalised next. Columns, rows and cell styles are assembled last, with several styles chosen by
 * whether any provisional headers exist for the year. The passed year and period objects are
 * changed in place.
 */
using AutoMapper;
using DevExpress.XtraEditors;
using Microsoft.IdentityModel.Tokens;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.DirectoryServices.ActiveDirectory;
using System.Linq;
using System.Security.Cryptography;
using System.ServiceModel;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Data.Helpers;
using RenveFen.Framework;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Utilities;
using RenveFen.Utilities.Exceptions;
using ProvTaxPeriod = RenveFen.Data.ProvTaxPeriod;
using ProvTaxYear = RenveFen.Data.ProvTaxYear;
using ProvHeader = RenveFen.Framework.Model.Entities.ProvHeader;

namespace RenveFen.Logic {
    public static partial class ManagerLogic {
        /// <summary>
        /// pTaxPeriods may be empty. For a saved year, an empty list means the periods are loaded
        /// from the database. For an unsaved year, it is the starting list that gets trimmed or
        /// padded to NumberOfPayments.
        /// </summary>
        public static async Task<GridResult> CreateProvTaxYearXML(IRenveFenDbContext db, int companyID, ProvTaxYear pTaxYear, params ProvTaxPeriod[] pTaxPeriods) {
            // The one-per-group rule applies only when the company counts as a division for this
            // year; other companies go straight to date handling.
            if (RenveFenServerSettingsExtensions.IsCompanyDivision(await DatabaseSelector.SelectCompany(db, companyID), pTaxYear)) {
                var groups = await FetchHelper.SelectGroupsWithOnlyDivisionsByCompany(db, companyID, InitHelper.ToProvTaxYearFrameworkModel(pTaxYear));
                // With no qualifying group there is nothing to check the rule against, so creation
                // is refused outright.
                if (groups.Count == 0)
                    throw new ValidationException($"There must be at least one group which this company belongs to that is marked as a tax payer, before you can create provisional tax years for it.");
                foreach (var group in groups) {
                    foreach (var company in FetchHelper.SelectCompaniesByGroup(db, group.GroupID)) {
                        // The company itself is skipped, so a division that already has
                        // provisional years can still rebuild its grid. Any other company in the
                        // same group with even one provisional year blocks it.
                        if (company.CompanyID != companyID) {
                            if (DatabaseSelector.SelectProvTaxYearsByCompany(db, company.CompanyID).Count > 0)
                                throw new ValidationException(new StringBuilder()
                                    .Append($"Only one division per group may have provisional tax years created for it.")
                                    .AppendFormat(" There is already a provisional tax year created for:\n\n{0}", company.CompanyName)
                                    .ToString()
                                );
                        }
                    }
                }
            }

            // A non-zero CreatedByUserID marks the year as already saved. Its dates and payment
            // count are then left as stored, and only an empty period list is filled in.
            if (DatabaseSelector.SelectProvTaxYear(db, pTaxYear.ID).CreatedByUserID != 0) {
                if (pTaxPeriods.Length == 0) {
                    var ptps = DatabaseSelector.SelectProvTaxPeriodsForTaxYear(db, pTaxYear.ID);
                    // Ordering by start date makes payment numbering in the grid follow the
                    // calendar.
                    var ptps1 = ptps.OrderBy(ptp => ptp.StartDate).ToList();
                    pTaxPeriods = ptps1.Select(ptp => InitHelper.CopyFrom(new ProvTaxPeriod(), ptp)).ToArray();
                }
            } else {
                // Unsaved year: a StartDate of DateTime.MaxValue means no dates were chosen yet,
                // so the regular tax year with the latest end date supplies them.
                var taxYears = DatabaseSelector.SelectTaxYearsByCompany(db, companyID);
                var taxYear = taxYears.OrderByDescending(ty => ty.EndDate).FirstOrDefault();
                if (taxYear != null && (pTaxYear.StartDate == DateTime.MaxValue)) {
                    pTaxYear.StartDate = taxYear.StartDate;
                    pTaxYear.EndDate = taxYear.EndDate;
                }
                // Only saved provisional years are considered, so a new year continues from the
                // end of the last one actually created.
                var provTaxYear = DatabaseSelector.SelectProvTaxYearsByCompany(db, companyID).OrderByDescending(py => py.EndDate).Where(_ => _.CreatedByUserID != 0).FirstOrDefault();

                var calcDates = false;
                // When dates are unmodified (IsDateModified null) and a previous year exists, the
                // new year starts the day after it ends and lasts one year. For example, a
                // previous end of 30 Jun 2024 gives 1 Jul 2024 to 30 Jun 2025. Modified dates are
                // kept as given.
                if (provTaxYear != null || pTaxYear.IsDateModified != null) {
                    if (pTaxYear.IsDateModified == null) {
                        pTaxYear.StartDate = provTaxYear.EndDate.AddDays(1);
                        pTaxYear.EndDate = pTaxYear.StartDate.AddYears(1).AddDays(-1);
                    }
                }
                // An empty or reversed range, including a start equal to the end, falls back to 1
                // Jan to 31 Dec of the current year.
                if (pTaxYear.StartDate >= pTaxYear.EndDate) {
                    pTaxYear.StartDate = new DateTime(DateTime.Now.Year, 1, 1);
                    pTaxYear.EndDate = new DateTime(pTaxYear.StartDate.Year, 12, 31);
                }
                // Negative counts become zero, and zero payments means no period rows at all.
                if (pTaxYear.NumberOfPayments < 0) pTaxYear.NumberOfPayments = 0;
                if (pTaxYear.NumberOfPayments == 0) {
                    pTaxPeriods = new ProvTaxPeriod[0];
                } else {
                    // The list is brought to exactly NumberOfPayments entries. Extra trailing
                    // periods are dropped, and missing ones are appended with both dates at the
                    // year end. Any change in count triggers recalculating every period's dates.
                    var ptpList = new List<ProvTaxPeriod>(pTaxPeriods);
                    if (pTaxYear.NumberOfPayments < pTaxPeriods.Length) {
                        ptpList.RemoveRange(pTaxYear.NumberOfPayments, pTaxPeriods.Length - pTaxYear.NumberOfPayments);
                        calcDates = true;
                    } else if (pTaxYear.NumberOfPayments > pTaxPeriods.Length) {
                        calcDates = true;
                        for (var n = pTaxPeriods.Length; n < pTaxYear.NumberOfPayments; n++)
                            ptpList.Add(new ProvTaxPeriod() { PaymentDate = pTaxYear.EndDate, DisplayDate = pTaxYear.EndDate });
                    }
                    pTaxPeriods = ptpList.ToArray();
                }

                if (calcDates) {
                    // Months per period is the month span from MiscUtils.MonthDiff divided by the
                    // period count, using integer division.
                    var monthDiff = MiscUtils.MonthDiff(pTaxYear.StartDate, pTaxYear.EndDate);
                    if (pTaxPeriods.Length > 0) {
                        var monthsPerPT = monthDiff / pTaxPeriods.Length;
                        // Truncation gives zero when there are more periods than months, so the
                        // step is forced to one month; later periods then collect at the year end.
                        if (monthsPerPT == 0) monthsPerPT = 1;
                        var current = pTaxYear.StartDate;
                        // Each period starts the day after the previous payment date. If MonthDiff
                        // gives 12 for 1 Jul 2024 to 30 Jun 2025 with 2 periods, the periods run 1
                        // Jul to 31 Dec 2024 and 1 Jan to 30 Jun 2025.
                        foreach (var pTaxPeriod in pTaxPeriods) {
                            var eom = current.AddMonths(monthsPerPT);
                            var PaymentDate = eom.AddDays(-1);
                            // Payment dates never pass the year end. Once one reaches it, current
                            // stays on the end date, so any remaining periods start and pay on
                            // that day.
                            if (PaymentDate > pTaxYear.EndDate)
                                PaymentDate = pTaxYear.EndDate;
                            pTaxPeriod.StartDate = current;
                            pTaxPeriod.PaymentDate = PaymentDate;
                            pTaxPeriod.DisplayDate = PaymentDate;
                            if (PaymentDate < pTaxYear.EndDate) {
                                current = PaymentDate.AddDays(1);
                            } else {
                                current = PaymentDate;
                            }
                        }
                    }
                }
            }

            // This runs on every path, including caller-supplied and loaded periods. Payment dates
            // are clamped to the year end, and the display date moves to the last day of the
            // payment month (15 Aug 2024 becomes 31 Aug 2024), replacing display dates set above.
            foreach (var ptp in pTaxPeriods) {
                // Correct if the period goes over the tax yearend
                if (ptp.PaymentDate > pTaxYear.EndDate)
                    ptp.PaymentDate = pTaxYear.EndDate;
                ptp.DisplayDate = new DateTime(ptp.PaymentDate.Year, ptp.PaymentDate.Month, 1).AddMonths(1).AddDays(-1);
            }

            // The headers decide several cell styles below; calculation states are looked up by
            // each header's CalculationStateID.
            var headers = FetchHelper.SelectProvHeadersForProvTaxYear(db, pTaxYear.ID);
            var calculationStates = DatabaseSelector.SelectAllCalculationStates(db);

            // i is the running column index. The percentage, penalty and range columns exist only
            // when payments use the current year estimate and there is at least one period. Spacer
            // is always the final column.
            var columnList = new ColumnList();
            var i = 0;

            columnList.AddColumn<string>(i++, "Item", 300, Column.ColumnTypes.String, 50, 10, null, null, null, null, true, true, sortMode: DataGridViewColumnSortMode.NotSortable);
            columnList.AddColumn<decimal>(i++, "Start", 120, Column.ColumnTypes.String, 150, 120, sortMode: DataGridViewColumnSortMode.NotSortable);
            columnList.AddColumn<decimal>(i++, "End", 120, Column.ColumnTypes.String, 150, 120, sortMode: DataGridViewColumnSortMode.NotSortable);
            if (pTaxYear.UseCurrentYear && pTaxPeriods.Length > 0) {
                columnList.AddColumn<decimal>(i++, "PercentageToPay", 25, Column.ColumnTypes.String, 50, 10, sortMode: DataGridViewColumnSortMode.NotSortable);
                columnList.AddColumn<decimal>(i++, "Penalty", 25, Column.ColumnTypes.String, 50, 10, sortMode: DataGridViewColumnSortMode.NotSortable);
                columnList.AddColumn<decimal>(i++, "Range", 25, Column.ColumnTypes.String, 50, 10, sortMode: DataGridViewColumnSortMode.NotSortable);
            }
            columnList.AddColumn<string>(i++, "Spacer", 25, Column.ColumnTypes.String, 50, 10, sortMode: DataGridViewColumnSortMode.NotSortable);

            // The first row is blank and the second holds the Start and End headings.
            var rowList = new RowList();
            var rNo = 0;
            var cells = new CellList();

            // headings
            rowList.AddRow(rNo++);
            cells = new CellList();
            cells.AddCell<string>(columnList.ColumnIndex("Start"), "Start", StyleName.ControlBackGround_InputControl);
            cells.AddCell<string>(columnList.ColumnIndex("End"), "End", StyleName.ControlBackGround_InputControl);
            rowList.AddRow(rNo++, null, true, true, true, cells: cells);

            // With no periods, a new ProvTaxPeriod is used so the header lookup still receives an
            // ID.
            ProvTaxPeriod firstPtp = pTaxPeriods.FirstOrDefault() ?? new ProvTaxPeriod();
            ProvHeader first = headers.FilterLatestByProvTaxPeriod(firstPtp.ID);
            CalculationState firstCalculationState = calculationStates.FilterItem(first.CalculationStateID);
            // firstIsApproved is false only when the year has no headers at all; it does not
            // depend on any calculation state.
            var firstIsApproved = true;
            if (headers.Count <= 0)
                firstIsApproved = false;

            ProvTaxPeriod lastPtp = pTaxPeriods.LastOrDefault() ?? new ProvTaxPeriod();
            ProvHeader last = headers.FilterLatestByProvTaxPeriod(lastPtp.ID);
            CalculationState lastCalculationState = calculationStates.FilterItem(last.CalculationStateID);

            {
                // year range
                cells = new CellList();
                cells.AddCell(columnList.ColumnIndex("Item"), "Provisional tax year", null);
                // With headers present the dates use YearRange, otherwise YearRangeApproved. Both
                // date cells carry the year's ID as their tag value.
                cells.AddCell<DateTime>(columnList.ColumnIndex("Start"), pTaxYear.StartDate.ToString("dd MMM yyyy"), (firstIsApproved ? StyleName.YearRange : StyleName.YearRangeApproved), tagType: CellType.DateTimeStamp, tagValue: pTaxYear.ID);
                cells.AddCell<DateTime>(columnList.ColumnIndex("End"), pTaxYear.EndDate.ToString("dd MMM yyyy"), (firstIsApproved ? StyleName.YearRange : StyleName.YearRangeApproved), tagType: CellType.DateTimeStamp, tagValue: pTaxYear.ID);
                rowList.AddRow(rNo++, cells: cells);

                // number of payments
                cells = new CellList();
                cells.AddCell(columnList.ColumnIndex("Item"), "Number of payments", null);
                // The style of the payment-count cell also depends on whether any header exists.
                cells.AddCell<int>(columnList.ColumnIndex("Start"), pTaxYear.NumberOfPayments, (headers.Count > 0 ? StyleName.YearRange_Numeric : StyleName.YearRange_Numeric_US02), tagType: CellType.ProvTaxPeriodNumberOfPeriods, tagValue: pTaxYear.ID);
                rowList.AddRow(rNo++, cells: cells);

                // Use Current Year
                cells = new CellList();
                cells.AddCell(columnList.ColumnIndex("Item"), $"Payments based on current\nyear estimate", null);
                cells.AddCell<bool>(columnList.ColumnIndex("Start"), pTaxYear.UseCurrentYear, StyleName.ToggleSwitch, tagType: CellType.ProvTaxPeriodUseCurrentYear, tagValue: pTaxYear.ID);
                rowList.AddRow(rNo++, cells: cells);

                // Payment rows appear only when there are periods: a blank row, then a heading row
                // whose extra headings match the optional columns, then one row per period.
                if (pTaxPeriods.Length > 0) {
                    // Payment Dates
                    rowList.AddRow(rNo++);
                    cells = new CellList();
                    cells.AddCell<string>(columnList.ColumnIndex("Start"), "Display Date", StyleName.ControlBackGround_InputControl);
                    cells.AddCell<string>(columnList.ColumnIndex("End"), "Payment Date", StyleName.ControlBackGround_InputControl);
                    if (pTaxYear.UseCurrentYear)
                        cells.AddCell<string>(columnList.ColumnIndex("PercentageToPay"), $"Percentage\nto be paid", StyleName.ControlBackGround_InputControl);
                    if (pTaxYear.UseCurrentYear)
                        cells.AddCell<string>(columnList.ColumnIndex("Penalty"), $"Underestimate\nPenalty", StyleName.ControlBackGround_InputControl);
                    if (pTaxYear.UseCurrentYear)
                        cells.AddCell<string>(columnList.ColumnIndex("Range"), $"Within (%)", StyleName.ControlBackGround_InputControl);
                    rowList.AddRow(rNo++, cells: cells);

                    // i is reused as the payment counter, so payment names are numbered from 1 in
                    // period order.
                    i = 0;
                    foreach (var pTaxPeriod in pTaxPeriods) {
                        var provHeader = headers.FilterLatestByProvTaxPeriod(pTaxPeriod.ID);
                        var calculationState = calculationStates.FilterItem(provHeader.CalculationStateID);
                        var isApproved = calculationState.StateName == "Accepted" || calculationState.StateName == "Locked";

                        // hasPenalty is true only when the year has no headers and this period
                        // carries an underestimate penalty; it chooses the style of the Range
                        // cell.
                        bool hasPenalty = (!firstIsApproved && pTaxPeriod.HasUnderestimatePenalty);
                        cells = new CellList();
                        cells.AddCell(columnList.ColumnIndex("Item"), GetProvisionalPaymentName(++i), null);
                        // Every period cell is tagged with CellType.ProvTaxPeriod and the period's
                        // ID.
                        cells.AddCell<DateTime>(columnList.ColumnIndex("Start"), $"{pTaxPeriod.DisplayDate.ToString("dd MMM yyyy")}", StyleName.YearRange, tagType: CellType.ProvTaxPeriod, tagValue: pTaxPeriod.ID);
                        cells.AddCell<DateTime>(columnList.ColumnIndex("End"), pTaxPeriod.PaymentDate.ToString("dd MMM yyyy"), (firstIsApproved ? StyleName.YearRange : StyleName.YearRangeApproved), tagType: CellType.ProvTaxPeriod, tagValue: pTaxPeriod.ID);
                        if (pTaxYear.UseCurrentYear)
                            cells.AddCell<decimal>(columnList.ColumnIndex("PercentageToPay"), pTaxPeriod.Percentage, (firstIsApproved ? StyleName.YearRange_Percentage : StyleName.YearRangeApproved_Percentage), tagType: CellType.ProvTaxPeriod, tagValue: pTaxPeriod.ID);
                        if (pTaxYear.UseCurrentYear)
                            cells.AddCell<bool>(columnList.ColumnIndex("Penalty"), pTaxPeriod.HasUnderestimatePenalty, StyleName.ToggleSwitch, tagType: CellType.ProvTaxPeriod, tagValue: pTaxPeriod.ID);
                        // A missing PenaltyRange is shown as 0.
                        if (pTaxYear.UseCurrentYear)
                            cells.AddCell<decimal>(columnList.ColumnIndex("Range"), pTaxPeriod.PenaltyRange.GetValueOrDefault(), (!hasPenalty ? StyleName.YearRange_Percentage : StyleName.YearRangeApproved_Percentage), tagType: CellType.ProvTaxPeriod, tagValue: pTaxPeriod.ID);
                        rowList.AddRow(rNo++, cells: cells);
                    }
                }
                // A trailing blank row closes the grid.
                rowList.AddRow(rNo++);
            }

            var printData = new PrintData();
            // Styles come from the global style list read from the database.
            var grid = new Grid() { PrintData = printData, Styles = await GlobalLogic.GetGlobalStyleList(db), Columns = columnList, Rows = rowList };

            // The grid is returned together with a new XmlList named "d".
            return new GridResult(new XmlList("d"), grid);
        }
    }
}
