using DevAge.Drawing;
using DevExpress.XtraBars.Docking2010.Views;
using Enums.NET;
using FluentDateTime;
using Newtonsoft.Json;
using Serilog;
using SourceGrid;
using SourceGrid.Cells;
using SourceGrid.Cells.Controllers;
using SourceGrid.Selection;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Logic;
using RenveFen.Data.DTO.CarbonX;
using RenveFen.Properties;
using RenveFen.UserControls.Base;
using RenveFen.Utilities;
using ContentAlignment = DevAge.Drawing.ContentAlignment;

namespace RenveFen.UserControls.Calculations;

public partial class OverviewControl : RefreshControl, IMessageFilter
{
    /// <summary>
    /// Clears and refills the whole grid on every call rather than updating cells in place. Every
    /// period date it places must fall inside the month range built from _startDate and
    /// _numberOfMonths, because column lookups go through hdrMatrix and a missing key throws
    /// KeyNotFoundException. The same applies to the IDs looked up in _calculations, _taxPeriods,
    /// _provTaxPeriods and _provHeaders.
    /// </summary>
    private void PopulateGrid()
    {
        // Holds the right-most end column of any calculation, provisional or tax return cell
        // placed so far, and becomes the column focused at the end; -1 means nothing was placed
        // and is swapped for the last grid column.
        int? largestColumn = -1;
        // Maps a month key in "MMM yyyy" form to its grid column, starting at 3; every period
        // start and end date is turned into a column through this map.
        Dictionary<string, int> hdrMatrix = new Dictionary<string, int>();
        // Layout is suspended while hundreds of cells are replaced, and the outer finally resumes
        // it even on the early returns below.
        gOverview.SuspendLayout();
        try
        {
            gOverview.Enabled = true;
            var group = tscGroup.SelectedItem as Group;

            // With no group selected the grid is emptied and disabled instead of being left
            // showing the previous group.
            if (group == null)
            {
                gOverview.Redim(0, 0);
                gOverview.Enabled = false;

                return;
            }

            // The indexer throws if the group ID has no entry, so _companiesPerGroup must hold
            // every group offered by tscGroup, even as an empty list.
            var companyList = _companiesPerGroup[group.ID];

            // If 0 companies in group then disable the grid
            if (companyList.Count == 0)
            {
                gOverview.Redim(0, 0);
                gOverview.Enabled = false;

                return;
            }

            // Clear current grid data
            gOverview.Rows.Clear();
            gOverview.Columns.Clear();

            // The row count worked out here must use the same conditions as the filling loop
            // further down (hasProvItems, hasTrYears, hasTaxTotal); if they differ, rows are
            // written past the redimensioned grid or left unused.
            var numberOfRows = 0;

            // Count the rows needed for each company
            foreach (var company in companyList)
            {
                // One row for the company's tax periods
                numberOfRows++;

                // If current company has any provisional tax years then add another row for them
                if (_provTaxYears.ContainsKey(company.ID) && _provTaxYears[company.ID].Count > 0)
                {
                    numberOfRows++;
                }

                // If company has any Tax Returns then add rows for them
                if (_trYears.ContainsKey(company.ID) && _trYears[company.ID].Count > 0)
                {
                    numberOfRows++;
                }

                // A company gets a data-provider row only when exactly one data-provider company
                // has a CxID equal to its IrdNumber and at least one of its years has periods. A
                // null _dataProviderData makes the whole expression null, and "is true" then
                // counts no row. Two matching companies make SingleOrDefault throw
                // InvalidOperationException.
                if (_dataProviderData?
                      .SelectMany(x => x.Companies)
                      .SingleOrDefault(x => x.CxID == company.IrdNumber)?.CompanyYears.Any(x => x.Periods.Any()) is true)
                {
                    numberOfRows++;
                }
            }

            // Add 2 extra rows/columns for ruler row/column and margin
            var numberOfColumns = _numberOfMonths + 2 + 1;
            // Rows 0 and 1 hold the column headers and the month labels. Columns are laid out as 0
            // row header, 1 company name, 2 latest period, then one per month, so _numberOfMonths
            // of 12 gives 15 columns with months in 3 to 14. For rows, three companies where one
            // also has provisional years give 3 + 1 + 2 = 6.
            numberOfRows += 2;

            // Actually redims the list
            gOverview.Redim(numberOfRows, numberOfColumns);

            // One background object is shared by every column header created in the loop below.
            var columnHeaderStyle = new DevAge.Drawing.VisualElements.ColumnHeader()
            {
                BackColor = SystemColors.Control,
                BackgroundColorStyle = BackgroundColorStyle.Solid
            };

            // Create column headers for each month from the start month
            for (var k = 1; k < numberOfColumns; k++)
            {
                // Column 0 is skipped here because the top-left corner receives its own Header
                // cell further down.
                var columnHeader = new SourceGrid.Cells.ColumnHeader();

                // Requires a custom ColumnHeader class to keep track of which rows have been expanded.
                var headerView = new ColumnTrackingHeader(k)
                {
                    Background = columnHeaderStyle
                };

                columnHeader.View = headerView;
                // ColumnTrackingHeader takes the column index, so each header view knows the
                // column it draws for.
                gOverview[0, k] = columnHeader;
            }

            var rowHeaderStyle = new DevAge.Drawing.VisualElements.RowHeader()
            {
                BackColor = SystemColors.Control,
                Style = ControlDrawStyle.Pressed
            };

            // Create row headers for each row
            for (var j = 1; j < numberOfRows; j++)
            {
                var rowHeader = new SourceGrid.Cells.RowHeader();
                // As with the column headers, each row header view is given its own row index; row
                // 0 is left for the corner cell.
                var headerView = new RowTrackingHeader(j)
                {
                    Background = rowHeaderStyle
                };

                rowHeader.View = headerView;
                gOverview[j, 0] = rowHeader;
            }

            var cellHeaderBackground = new DevAge.Drawing.VisualElements.Header()
            {
                BackColor = SystemColors.Control,
                BackgroundColorStyle = BackgroundColorStyle.Solid
            };

            var cellHeaderStyle = new SourceGrid.Cells.Views.Header()
            {
                Background = cellHeaderBackground
            };

            var headerCell = new SourceGrid.Cells.Header() { View = cellHeaderStyle };

            // The corner cell at row 0, column 0 is the only plain Header cell; it sits where the
            // row header column meets the column header row.
            gOverview[0, 0] = headerCell;

            // Keeps the row header column from shrinking below 41 pixels when AutoSizeCells runs
            // later.
            gOverview.Columns[0].MinimalWidth = 41;

            var toolTip = new ToolTipText();
            toolTip.ToolTipTitle = "Calculation Details";
            toolTip.ToolTipIcon = ToolTipIcon.Info;
            toolTip.IsBalloon = true;

            // The views below are shared by many cells. Styles named "empty…" carry no border, and
            // each has a bordered twin made through the copying constructor, which adds a 2-pixel
            // black line and a transparent 1-pixel line. The bordered twin marks the period that
            // closes its year.
            var yearStyle = new SourceGrid.Cells.Views.Cell
            {
                WordWrap = true,
                Font = new Font("Arial", 8f, FontStyle.Bold),
                BackColor = Color.LightBlue
            };

            var monthStyle = new SourceGrid.Cells.Views.Cell
            {
                WordWrap = true,
                Font = new Font("Arial", 8f, FontStyle.Bold),
                TextAlignment = ContentAlignment.MiddleLeft
            };

            var monthStatsStyle = new SourceGrid.Cells.Views.Cell
            {
                WordWrap = true,
                Font = new Font("Arial", 9f),
                TextAlignment = ContentAlignment.MiddleCenter
            };

            // This and the next view use nearly equal gradients at 90 and 270 degrees; they
            // alternate by row parity so neighbouring rows of blank month cells can be told apart.
            var emptyMonthNullCountStyle = new SourceGrid.Cells.Views.Cell
            {
                WordWrap = true,
                Font = new Font("Arial", 8f),
                BackColor = Color.AntiqueWhite,
                Background = new DevAge.Drawing.VisualElements.BackgroundLinearGradient(Color.FromArgb(235, 235, 240), Color.FromArgb(225, 225, 235), 90f),
                TextAlignment = ContentAlignment.MiddleCenter
            };

            var emptyMonthMismatchStyle = new SourceGrid.Cells.Views.Cell
            {
                WordWrap = true,
                Font = new Font("Arial", 8f),
                BackColor = Color.AntiqueWhite,
                Background = new DevAge.Drawing.VisualElements.BackgroundLinearGradient(Color.FromArgb(230, 230, 237), Color.FromArgb(220, 220, 230), 270f),
                TextAlignment = ContentAlignment.MiddleCenter
            };

            // Views for calculation cells. The unbordered/bordered pairs are the review pair
            // (light green), the false pair (pink) and the true pair (green gradient), chosen by
            // state in the switch below.
            var emptyTaxPeriodTrueStyle = new SourceGrid.Cells.Views.Cell
            {
                Background = new DevAge.Drawing.VisualElements.BackgroundLinearGradient(Color.PaleGreen, Color.LightGreen, 270f),
                ImageAlignment = ContentAlignment.MiddleRight,
                ImageStretch = false
            };

            var taxPeriodStyle1 = new SourceGrid.Cells.Views.Cell(emptyTaxPeriodTrueStyle)
            {
                Border = new RectangleBorder(new BorderLine(Color.Black, 2.0f), new BorderLine(Color.Transparent, 1f))
            };

            var emptyTaxPeriodFalseStyle = new SourceGrid.Cells.Views.Cell
            {
                BackColor = Color.LightPink,
                ImageAlignment = ContentAlignment.MiddleRight,
                ImageStretch = false
            };

            var taxPeriodStyle2 = new SourceGrid.Cells.Views.Cell(emptyTaxPeriodFalseStyle)
            {
                Border = new RectangleBorder(new BorderLine(Color.Black, 2.0f), new BorderLine(Color.Transparent, 1f))
            };

            var emptyTaxPeriodReviewStyle = new SourceGrid.Cells.Views.Cell
            {
                BackColor = Color.LightGreen,
                ImageAlignment = ContentAlignment.MiddleRight,
                ImageStretch = false
            };

            var taxPeriodReviewStyle = new SourceGrid.Cells.Views.Cell(emptyTaxPeriodReviewStyle)
            {
                Border = new RectangleBorder(new BorderLine(Color.Black, 2.0f), new BorderLine(Color.Transparent, 1f))
            };

            // Views for provisional cells, built by copying emptyCompanyStyle: the pale base pair,
            // a PaleGreen pair (companyStyle2/3) and a pink pair (emptyProvStyle/provStyle).
            var emptyCompanyStyle = new SourceGrid.Cells.Views.Cell
            {
                BackColor = Color.FromArgb(245, 255, 245),
                ImageAlignment = ContentAlignment.MiddleCenter,
                ImageStretch = false,
                TextAlignment = ContentAlignment.MiddleLeft,
            };

            var companyStyle1 = new SourceGrid.Cells.Views.Cell(emptyCompanyStyle)
            {
                Border = new RectangleBorder(new BorderLine(Color.Black, 2.0f), new BorderLine(Color.Transparent, 1f))
            };

            var companyStyle2 = new SourceGrid.Cells.Views.Cell(emptyCompanyStyle)
            {
                BackColor = Color.PaleGreen
            };

            var companyStyle3 = new SourceGrid.Cells.Views.Cell(companyStyle2)
            {
                Border = new RectangleBorder(new BorderLine(Color.Black, 2.0f), new BorderLine(Color.Transparent, 1f))
            };

            var emptyProvStyle = new SourceGrid.Cells.Views.Cell(emptyCompanyStyle)
            {
                BackColor = Color.LightPink
            };

            var provStyle = new SourceGrid.Cells.Views.Cell(emptyProvStyle)
            {
                Border = new RectangleBorder(new BorderLine(Color.Black, 2.0f), new BorderLine(Color.Transparent, 1f))
            };

            // Views for tax return cells, with white text so it reads on the blue, sea-green and
            // salmon backgrounds. All three bordered variants are used directly, since tax return
            // cells have no unbordered case.
            var emptyTrStyle = new SourceGrid.Cells.Views.Cell
            {
                BackColor = Color.FromArgb(79, 138, 201),
                ImageAlignment = ContentAlignment.MiddleCenter,
                ImageStretch = false,
                TextAlignment = ContentAlignment.MiddleLeft,
                ForeColor = Color.White
            };

            var trStyle1 = new SourceGrid.Cells.Views.Cell(emptyTrStyle)
            {
                Border = new RectangleBorder(new BorderLine(Color.Black, 2.0f), new BorderLine(Color.Transparent, 1f))
            };

            var emptyTrStyle2 = new SourceGrid.Cells.Views.Cell(emptyTrStyle)
            {
                BackColor = Color.SeaGreen,
                ForeColor = Color.White
            };

            var trStyle2 = new SourceGrid.Cells.Views.Cell(emptyTrStyle2)
            {
                Border = new RectangleBorder(new BorderLine(Color.Black, 2.0f), new BorderLine(Color.Transparent, 1f))
            };

            var emptyTrStyle3 = new SourceGrid.Cells.Views.Cell(emptyTrStyle)
            {
                BackColor = Color.Salmon,
                Background = new DevAge.Drawing.VisualElements.BackgroundLinearGradient(Color.Gainsboro, Color.FromArgb(199, Color.Salmon), 0f)
            };

            var trStyle3 = new SourceGrid.Cells.Views.Cell(emptyTrStyle3)
            {
                Border = new RectangleBorder(new BorderLine(Color.Black, 2.0f), new BorderLine(Color.Transparent, 1f))
            };

            // Single view for data-provider cells, taking the white text and alignment of
            // emptyTrStyle on a dark olive background.
            var cpStyle = new SourceGrid.Cells.Views.Cell(emptyTrStyle)
            {
                BackColor = Color.DarkOliveGreen
            };

            // Initialize the month row lables
            gOverview[1, 1] = new Cell(string.Empty);
            // Columns 1 and 2 of the month label row stay blank because they sit above the company
            // names and latest-period cells.
            gOverview[1, 2] = new Cell(string.Empty);

            // Create column headers for each month from the start month
            var tempStartDate = new DateTime(_startDate.Year, _startDate.Month, 1);

            // The loop starts on the first day of _startDate's month so each key and label stand
            // for a whole month, and it covers columns 3 to numberOfColumns - 1.
            for (var j = 3; j < numberOfColumns; j++)
            {
                // The key uses the same "MMM yyyy" format as every later lookup, so the two must
                // stay in step; a format change on one side only makes every lookup fail.
                hdrMatrix[tempStartDate.ToString("MMM yyyy")] = j;

                // The label is split on a newline into year above month; WordWrap on yearStyle
                // lets both lines show once AutoSizeCells runs.
                var monthRowLable = new Cell($"{tempStartDate:yyyy}\n{tempStartDate:MMM}") { View = yearStyle };

                gOverview[1, j] = monthRowLable;

                // Steps to the first day of the next month by hand, carrying into the next year
                // when Month + 1 reaches 13, so month 12 of year Y becomes month 1 of Y + 1.
                tempStartDate = new DateTime(tempStartDate.Month + 1 == 13 ? tempStartDate.Year + 1 : tempStartDate.Year, tempStartDate.Month + 1 == 13 ? 1 : tempStartDate.Month + 1, 1);
            }

            // Fill calculation rows
            var rowNum = 1;

            // rowNum starts at 1 and is raised before the first company, so the first company
            // lands on row 2, just under the month labels. Each company then adds one row for
            // every extra kind it has.
            foreach (var company in companyList)
            {
                rowNum++;
                // These three flags repeat the counting conditions exactly; they size the spanning
                // name cells and decide which extra rows are written.
                var hasProvItems = _provTaxYears.ContainsKey(company.ID) && _provTaxYears[company.ID].Count > 0;
                var hasTrYears = _trYears.ContainsKey(company.ID) && _trYears[company.ID].Count > 0;
                var hasTaxTotal = _dataProviderData?
                    .SelectMany(x => x.Companies)
                    .SingleOrDefault(x => x.CxID == company.IrdNumber)?.CompanyYears.Any(x => x.Periods.Any()) is true;

                // Stores the first row of the company matching _lastSelectedEntity so the focus
                // step below returns to it. With no match, _lastRowSelected keeps the value it
                // already had.
                if (_lastSelectedEntity == company.Name)
                {
                    _lastRowSelected = rowNum;
                }

                var nameCell = new Cell(company.Name) {View = monthStyle };
                // The name cell spans every row of this company; for example a company with
                // provisional years and tax returns but no data-provider periods spans 1 + 1 + 1 +
                // 0 = 3 rows.
                nameCell.RowSpan = 1 + (hasProvItems ? 1 : 0) + (hasTrYears ? 1 : 0) + (hasTaxTotal ? 1 : 0);

                nameCell.AddController(StandardBehavior.Default);
                gOverview[rowNum, 1] = nameCell;

                // Hdr for Tax Periods
                if (_lastTaxPeriods.ContainsKey(company.ID) && _lastTaxPeriods[company.ID] != null)
                {
                    // The latest period is shown in column 2 by its end date and tagged like a
                    // calculation cell, so it reacts to double-click the same way as the period
                    // cells. _calculations must hold its ID.
                    var latestPeriod = _lastTaxPeriods[company.ID];
                    var tpHeader = new Cell($"{latestPeriod.EndDate:dd MMM yyyy}");
                    var calculationViewModel = _calculations[latestPeriod.ID];

                    tpHeader.Tag = new CalcTag()
                    {
                        Company = company,
                        Calculation = calculationViewModel,
                        ProvTaxYear = null,
                        ProvHeader = null,
                        TaxPeriod = latestPeriod
                    };

                    tpHeader.AddController(_doubleClickController);
                    tpHeader.AddController(_invalidateHeaderController);

                    tpHeader.View = monthStatsStyle;
                    gOverview[rowNum, 2] = tpHeader;
                }
                else if (rowNum % 2 == 0)
                {
                    // Without a latest period the cell shows "N/A" on one of the two alternating
                    // gradients, picked by row parity so it matches the blank month cells of the
                    // same row.
                    var unknownStatusHeader = new Cell("N/A") { View = emptyMonthNullCountStyle };
                    gOverview[rowNum, 2] = unknownStatusHeader;
                }
                else
                {
                    var unknownStatusHeader = new Cell("N/A") { View = emptyMonthMismatchStyle };
                    gOverview[rowNum, 2] = unknownStatusHeader;
                }

                // Set after either branch so that both the tagged header and the "N/A" cell span
                // all rows of the company, just like the name cell.
                gOverview[rowNum, 2].RowSpan = 1 + (hasProvItems ? 1 : 0) + (hasTrYears ? 1 : 0) + (hasTaxTotal ? 1 : 0);

                // Processing all Tax Years
                foreach (var ty in _taxYears[company.ID])
                {
                    // _taxYears must hold every company ID and _taxPeriods every year ID in it;
                    // both indexers throw on a missing key.
                    foreach (var tp in _taxPeriods[ty.ID])
                    {
                        var calculationViewModel = _calculations[tp.ID];

                        // A period whose start or end month falls outside the displayed range has
                        // no key in hdrMatrix, and the lookup throws.
                        var startOrdinal = hdrMatrix[tp.StartDate.ToString("MMM yyyy")];
                        var endOrdinal = hdrMatrix[tp.EndDate.ToString("MMM yyyy")];

                        // Only the end column counts for largestColumn, so the final focus goes to
                        // the latest month any period reaches.
                        if (endOrdinal > largestColumn) { largestColumn = endOrdinal; }

                        // Start and end months are both included: a period that starts in column 5
                        // and ends in column 7 spans 3 columns.
                        var columnSpan = endOrdinal - startOrdinal + 1;

                        Bitmap optionalIcon = null;
                        SourceGrid.Cells.Views.IView chosenView = null;
                        SourceGrid.Cells.Views.IView untouchedPrevious = null;

                        var calcCell = new Cell();
                        var calcToolTips = new System.Text.StringBuilder($"{tp.Description}: {tp.StartDate:dd MMM yyyy} - {tp.EndDate:dd MMM yyyy}");

                        // A fresh CustomEvents controller is created for each cell, and the three
                        // hover and mouse-down handlers of this control are attached to it.
                        var customMouseEvent = new CustomEvents();
                        customMouseEvent.MouseEnter += MyCustomEventsOnMouseEnter;
                        customMouseEvent.MouseLeave += MyCustomEventsOnMouseLeave;
                        customMouseEvent.MouseDown += MyCustomEventOnMouseDown;

                        calcCell.AddController(customMouseEvent);

                        // The state name sets the icon and a view pair: chosenView for periods
                        // inside a year and untouchedPrevious, the bordered twin, for the period
                        // that closes its year. Names not listed, including a misspelt state, fall
                        // to the cross icon and pink views.
                        switch (calculationViewModel.StateName)
                        {
                            case "New":
                                optionalIcon = new Bitmap(Resources.new_star, 16, 16);
                                chosenView = emptyTaxPeriodReviewStyle;
                                untouchedPrevious = taxPeriodReviewStyle;
                                break;
                            case "Review Requested":
                                optionalIcon = new Bitmap(Resources.clock, 16, 16);
                                chosenView = emptyTaxPeriodReviewStyle;
                                untouchedPrevious = taxPeriodReviewStyle;
                                break;
                            case "Approval Requested":
                                optionalIcon = new Bitmap(Resources.clock_blue, 16, 16);
                                chosenView = emptyTaxPeriodReviewStyle;
                                untouchedPrevious = taxPeriodReviewStyle;
                                break;
                            case "Needs Adjustments":
                                optionalIcon = new Bitmap(Resources.cross, 16, 16);
                                chosenView = emptyTaxPeriodFalseStyle;
                                untouchedPrevious = taxPeriodStyle2;
                                break;
                            case "Reviewed":
                                optionalIcon = new Bitmap(Resources.tick_blue, 16, 16);
                                chosenView = emptyTaxPeriodTrueStyle;
                                untouchedPrevious = taxPeriodStyle1;
                                break;
                            case "Approved":
                                optionalIcon = new Bitmap(Resources.tick, 16, 16);
                                chosenView = emptyTaxPeriodTrueStyle;
                                untouchedPrevious = taxPeriodStyle1;
                                break;
                            case "Audited":
                                optionalIcon = new Bitmap(Resources.tick, 16, 16);
                                chosenView = emptyTaxPeriodTrueStyle;
                                untouchedPrevious = taxPeriodStyle1;
                                break;
                            case "Locked":
                                optionalIcon = new Bitmap(Resources.locked, 16, 16);
                                chosenView = emptyTaxPeriodFalseStyle;
                                untouchedPrevious = taxPeriodStyle2;
                                break;
                            default:
                                optionalIcon = new Bitmap(Resources.cross, 16, 16);
                                chosenView = emptyTaxPeriodFalseStyle;
                                untouchedPrevious = taxPeriodStyle2;
                                break;
                        }

                        // The span is set before the cell is put into the grid at the period's
                        // start column.
                        calcCell.ColumnSpan = columnSpan;

                        // Without acquisition or disposal dates, only the period whose end month
                        // and year equal the year's end gets the bordered view. A period ending in
                        // the same month as its year, for example, is drawn bordered even if it
                        // started mid-year.
                        if (company.AcquisitionDate == null && company.DisposalDate == null)
                        {
                            if (tp.EndDate.Year == ty.EndDate.Year && tp.EndDate.Month == ty.EndDate.Month)
                            {
                                calcCell.View = untouchedPrevious;
                            }
                            else
                            {
                                calcCell.View = chosenView;
                            }
                        }
                        else if (company.AcquisitionDate.HasValue && tp.StartDate == company.AcquisitionDate.Value
                          || company.DisposalDate.HasValue && tp.EndDate == company.DisposalDate.Value)
                        {
                            // A period starting on the acquisition date or ending on the disposal
                            // date overrides the state: the icon becomes tick_yellow and the green
                            // pair is used whatever the state name is. The comparison is on the
                            // full DateTime, so time parts must match too.
                            optionalIcon = new Bitmap(Resources.tick_yellow, 16, 16);

                            if (tp.EndDate.Year == ty.EndDate.Year && tp.EndDate.Month == ty.EndDate.Month)
                            {
                                calcCell.View = taxPeriodStyle1;
                            }
                            else
                            {
                                calcCell.View = emptyTaxPeriodTrueStyle;
                            }

                            // Each AppendWhen call pairs a condition with the text to add. The
                            // builder already holds the period line, so the separator chosen here
                            // is a newline.
                            calcToolTips.AppendWhen(() => company.AcquisitionDate.HasValue, t => t.AppendFormat("{0}Company Acquired: {1}", t.Length > 0 ? "\n" : string.Empty, company.AcquisitionDate.Value.ToString("dd MMM yyyy")));
                            calcToolTips.AppendWhen(() => company.DisposalDate.HasValue, d => d.AppendFormat("{0}Company Disposed: {1}", d.Length > 0 ? "\n" : string.Empty, company.DisposalDate.Value.ToString("dd MMM yyyy")));
                        }
                        else if (tp.EndDate.Year == ty.EndDate.Year && tp.EndDate.Month == ty.EndDate.Month)
                        {
                            calcCell.View = untouchedPrevious;
                        }
                        else
                        {
                            calcCell.View = chosenView;
                        }

                        // The state and creating user are added for every calculation cell; null
                        // counts and mismatch months are added only when their dictionaries are
                        // loaded and hold this calculation's ID.
                        calcToolTips
                          .AppendFormat("\nState: {0}\nCreated by: {1}", calculationViewModel.StateName, calculationViewModel.CreatingUser)
                          .AppendWhen(() => _nullCounts != null && _nullCounts.ContainsKey(calculationViewModel.ID),
                            t => t.AppendFormat("\n\nNull Counts:\n{0}", string.Join("\n", _nullCounts[calculationViewModel.ID].Select(x => $"{x.Key.TaxDescription}: {x.Value}"))))
                          .AppendWhen(() => _mismatchMonths != null && _mismatchMonths.ContainsKey(calculationViewModel.ID),
                            t => t.AppendFormat("\n\nMismatch Months:\n{0}", string.Join("\n", _mismatchMonths[calculationViewModel.ID].Select(x => $"{x.TaxDescription}: {x.Date.ToString("MMM yy")}"))));

                        calcCell.ToolTipText = calcToolTips.ToString();

                        // Add number of reviewcomments
                        if (calculationViewModel.OpenReviewComments > 0)
                        {
                            // With open review comments, the state icon is redrawn onto a wider
                            // 50x17 bitmap with the count in red to its left, and that bitmap
                            // replaces the icon.
                            var number = calculationViewModel.OpenReviewComments.ToString();
                            var bitmap = new Bitmap(50, 17);
                            using (var graphics = Graphics.FromImage(bitmap))
                            {
                                graphics.SmoothingMode = SmoothingMode.AntiAlias;
                                var font = new Font("Tahoma", 9f, FontStyle.Regular);
                                var t = graphics.MeasureString(number, font);

                                // The text is placed so that it ends 2 pixels before the icon,
                                // which sits at the right edge. With a 16-pixel icon and a count 7
                                // pixels wide, the text starts at 50 - (7 + 2 + 16) = 25 and the
                                // icon at 34; the vertical offset centres the text in the 17-pixel
                                // height.
                                graphics.DrawString(number, font, Brushes.Red, bitmap.Width - (t.Width + 2f + optionalIcon.Width), ((17f - t.Height) / 2f), StringFormat.GenericDefault);
                                graphics.DrawImage(optionalIcon, bitmap.Width - optionalIcon.Width, 1);
                            }

                            optionalIcon = bitmap;
                        }

                        // The image is either the plain 16x16 state icon or the composite badge
                        // built above; views set ImageAlignment to MiddleRight so it sits at the
                        // right end of the spanned cell.
                        calcCell.Image = optionalIcon;

                        // The tag records the company, the calculation and the period; calculation
                        // cells fill Calculation and TaxPeriod, while the other row kinds fill
                        // different members.
                        calcCell.Tag = new CalcTag()
                        {
                            Company = company,
                            Calculation = calculationViewModel,
                            ProvTaxYear = null,
                            ProvHeader = null,
                            TaxPeriod = tp
                        };

                        calcCell.AddController(_doubleClickController);
                        calcCell.AddController(_invalidateHeaderController);
                        // Only the start position holds the cell; the columns after it are covered
                        // through ColumnSpan.
                        gOverview[rowNum, startOrdinal] = calcCell;
                    }
                }

                // Filling custom Null months at the end
                for (var m = 3; m < numberOfColumns; m++)
                {
                    // Filling runs after all periods of the row are placed, so only positions
                    // still empty get a blank cell; the same pattern repeats for every row kind
                    // below.
                    if (gOverview[rowNum, m] != null)
                    {
                        continue;
                    }

                    // Even rows get the 90-degree gradient and odd rows the 270-degree one, the
                    // same parity rule as the "N/A" cell in column 2.
                    if (rowNum % 2 == 0)
                    {
                        var nullCountCell = new Cell() { View = emptyMonthNullCountStyle };
                        nullCountCell.AddController(_invalidateHeaderController);
                        gOverview[rowNum, m] = nullCountCell;
                    }
                    else
                    {
                        var mismatchMonthsCell = new Cell() { View = emptyMonthMismatchStyle };
                        mismatchMonthsCell.AddController(_invalidateHeaderController);
                        gOverview[rowNum, m] = mismatchMonthsCell;
                    }
                }

                // ProvTaxYear cells
                if (hasProvItems)
                {
                    // The provisional row sits directly below the calculation row, so rowNum moves
                    // down one before its cells are written.
                    rowNum++;

                    foreach (var pty in _provTaxYears[company.ID])
                    {
                        // And Provisional Tax Periods
                        foreach (var ptp in _provTaxPeriods[pty.ID])
                        {
                            // _provHeaders and _provTaxPeriods must hold every ID reached here;
                            // the header supplies the state, users and dates shown on the cell.
                            var provHeader = _provHeaders[ptp.ID];

                            var startOrdinal = hdrMatrix[ptp.StartDate.ToString("MMM yyyy")];
                            // Provisional periods end their span at DisplayDate, not at an end
                            // date, so DisplayDate must also fall inside the displayed months.
                            var endOrdinal = hdrMatrix[ptp.DisplayDate.ToString("MMM yyyy")];

                            if (endOrdinal > largestColumn) { largestColumn = endOrdinal; }

                            var columnSpan = endOrdinal - startOrdinal + 1;

                            Bitmap optionalIcon = null;
                            SourceGrid.Cells.Views.IView chosenView = null;
                            SourceGrid.Cells.Views.IView untouchedPrevious = null;

                            var calcCell = new Cell();
                            var calcToolTips = new System.Text.StringBuilder($"{ptp.Description}: {ptp.StartDate:dd MMM yyyy} - {ptp.DisplayDate:dd MMM yyyy}");
                            var customMouseEvent = new CustomEvents();
                            customMouseEvent.MouseEnter += MyCustomEventsOnMouseEnter;
                            customMouseEvent.MouseLeave += MyCustomEventsOnMouseLeave;
                            customMouseEvent.MouseDown += MyCustomEventOnMouseDown;

                            calcCell.AddController(customMouseEvent);

                            // Same state mapping as for calculations but with 12-pixel icons and
                            // the provisional views: the base pair for pending states, the
                            // PaleGreen pair for Reviewed, Approved and Audited, and the pink pair
                            // for the rest.
                            switch (provHeader.StateName)
                            {
                                case "New":
                                    optionalIcon = new Bitmap(Resources.new_star, 12, 12);
                                    chosenView = emptyCompanyStyle;
                                    untouchedPrevious = companyStyle1;
                                    break;
                                case "Review Requested":
                                    optionalIcon = new Bitmap(Resources.clock, 12, 12);
                                    chosenView = emptyCompanyStyle;
                                    untouchedPrevious = companyStyle1;
                                    break;
                                case "Approval Requested":
                                    optionalIcon = new Bitmap(Resources.clock_blue, 12, 12);
                                    chosenView = emptyCompanyStyle;
                                    untouchedPrevious = companyStyle1;
                                    break;
                                case "Needs Adjustments":
                                    optionalIcon = new Bitmap(Resources.cross, 12, 12);
                                    chosenView = emptyProvStyle;
                                    untouchedPrevious = provStyle;
                                    break;
                                case "Reviewed":
                                    optionalIcon = new Bitmap(Resources.tick_blue, 12, 12);
                                    chosenView = companyStyle2;
                                    untouchedPrevious = companyStyle3;
                                    break;
                                case "Approved":
                                    optionalIcon = new Bitmap(Resources.tick, 12, 12);
                                    chosenView = companyStyle2;
                                    untouchedPrevious = companyStyle3;
                                    break;
                                case "Audited":
                                    optionalIcon = new Bitmap(Resources.tick, 12, 12);
                                    chosenView = companyStyle2;
                                    untouchedPrevious = companyStyle3;
                                    break;
                                case "Locked":
                                    optionalIcon = new Bitmap(Resources.locked, 12, 12);
                                    chosenView = emptyProvStyle;
                                    untouchedPrevious = provStyle;
                                    break;
                                default:
                                    optionalIcon = new Bitmap(Resources.cross, 12, 12);
                                    chosenView = emptyProvStyle;
                                    untouchedPrevious = provStyle;
                                    break;
                            }

                            // Only the text before the first space of the description is drawn on
                            // the cell; a description with no space is used whole.
                            var tempDescription = ptp.Description.Split(' ')[0];

                            // The short text and the state icon are drawn together onto a 50x14
                            // bitmap, which then becomes the cell image in place of the bare icon.
                            var bitmap = new Bitmap(50, 14);
                            using (var graphics = Graphics.FromImage(bitmap))
                            {
                                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                                graphics.SmoothingMode = SmoothingMode.AntiAlias;
                                var font = new Font("Arial", 8f, FontStyle.Regular);
                                var textSize = graphics.MeasureString(tempDescription, font);

                                // The pair is centred on a 40-pixel width, counting 14 pixels for
                                // the icon. Text 20 pixels wide starts at (40 - (14 + 20)) / 2 = 3
                                // and the icon at 3 + 20 + 1 = 24.
                                var centroid = (40f - (14f + textSize.Width)) / 2.0f;
                                graphics.DrawString(tempDescription, font, Brushes.Black, centroid, (14f - textSize.Height) / 2.0f, StringFormat.GenericTypographic);
                                graphics.DrawImage(optionalIcon, centroid + textSize.Width + 1.0f, 1.0f);
                            }

                            optionalIcon = bitmap;

                            calcCell.Image = optionalIcon;
                            calcCell.ColumnSpan = columnSpan;

                            // The bordered view marks the provisional period whose DisplayDate
                            // month and year equal the provisional year's end.
                            if (ptp.DisplayDate.Year == pty.EndDate.Year && ptp.DisplayDate.Month == pty.EndDate.Month)
                            {
                                calcCell.View = untouchedPrevious;
                            }
                            else
                            {
                                calcCell.View = chosenView;
                            }

                            // Approving and submitting lines are added only when UIApproved or
                            // UISubmitted is set, and show "Pending" while the user name is blank.
                            // The payment due date is added to every provisional tooltip.
                            calcToolTips
                              .AppendFormat("\nState: {0}\nCreated by: {1}", $"{provHeader.StateName}", provHeader.CreatingUser)
                              .AppendWhen(() => provHeader.UIApproved, g => g.AppendFormat("{0}Approving User: {1}", g.Length > 0 ? "\n" : string.Empty, string.IsNullOrWhiteSpace(provHeader.ApprovingUser) ? "Pending" : $"{provHeader.ApprovingUser} [{TextHelpers.PrettyDateTime(provHeader.ApprovalDate)},{provHeader.ApprovalDate:dd MMM yyyy}]"))
                              .AppendWhen(() => provHeader.UISubmitted, g => g.AppendFormat("{0}Submitting User: {1}", g.Length > 0 ? "\n" : string.Empty, string.IsNullOrWhiteSpace(provHeader.SubmittingUser) ? "Pending" : $"{provHeader.SubmittingUser} [{TextHelpers.PrettyDateTime(provHeader.SubmissionDate)},{provHeader.SubmissionDate:dd MMM yyyy}]"))
                              .AppendFormat("\nPayment Due By: {0}", ptp.PaymentDate.ToString("dd MMM yyyy"));

                            calcCell.ToolTipText = calcToolTips.ToString();

                            // Provisional cells leave Calculation null and carry the provisional
                            // year and header instead.
                            calcCell.Tag = new CalcTag
                            {
                                Company = company,
                                Calculation = null,
                                ProvTaxYear = pty,
                                ProvHeader = provHeader,
                            };

                            calcCell.AddController(_doubleClickController);
                            calcCell.AddController(_invalidateHeaderController);
                            // As with calculation cells, only the start column holds the cell and
                            // the span covers the rest.
                            gOverview[rowNum, startOrdinal] = calcCell;
                        }
                    }

                    // Filling custom Null months at the end
                    for (var m = 3; m < numberOfColumns; m++)
                    {
                        // Same blank filling as the calculation row, applied to the provisional
                        // row.
                        if (gOverview[rowNum, m] != null)
                        {
                            continue;
                        }

                        if (rowNum % 2 == 0)
                        {
                            var nullCountCell = new Cell() { View = emptyMonthNullCountStyle };
                            nullCountCell.AddController(_invalidateHeaderController);
                            gOverview[rowNum, m] = nullCountCell;
                        }
                        else
                        {
                            var mismatchMonthsCell = new Cell() { View = emptyMonthMismatchStyle };
                            mismatchMonthsCell.AddController(_invalidateHeaderController);
                            gOverview[rowNum, m] = mismatchMonthsCell;
                        }
                    }
                }

                if (hasTrYears)
                {
                    // The tax return row follows the provisional row when that exists, otherwise
                    // the calculation row.
                    rowNum++;

                    // Load tax return years into the grid
                    foreach (var trYear in _trYears[company.ID])
                    {
                        // Display start of the return year
                        var startOrdinal = hdrMatrix[trYear.StartDate.ToString("MMM yyyy")];
                        // Tax return years span from their start month to their end month; both
                        // must fall inside the displayed range.
                        var endOrdinal = hdrMatrix[trYear.EndDate.ToString("MMM yyyy")];

                        if (endOrdinal > largestColumn) { largestColumn = endOrdinal; }

                        var columnSpan = endOrdinal - startOrdinal + 1;

                        Bitmap optionalIcon = null;
                        SourceGrid.Cells.Views.IView chosenView = null;

                        var calcCell = new Cell();
                        var calcToolTips = new System.Text.StringBuilder($"{trYear.Description}: {trYear.StartDate:dd MMM yyyy} - {trYear.EndDate:dd MMM yyyy}");
                        var customMouseEvent = new CustomEvents();
                        customMouseEvent.MouseEnter += MyCustomEventsOnMouseEnter;
                        customMouseEvent.MouseLeave += MyCustomEventsOnMouseLeave;
                        customMouseEvent.MouseDown += MyCustomEventOnMouseDown;

                        calcCell.AddController(customMouseEvent);

                        // Tax return cells have a single view per state: trStyle1 for pending
                        // states, trStyle2 for Reviewed, Approved and Audited, and trStyle3 for
                        // everything else. Each is already bordered.
                        switch (trYear.StateName)
                        {
                            case "New":
                                optionalIcon = new Bitmap(Resources.new_star, 12, 12);
                                chosenView = trStyle1;
                                break;
                            case "Review Requested":
                                optionalIcon = new Bitmap(Resources.clock, 12, 12);
                                chosenView = trStyle1;
                                break;
                            case "Approval Requested":
                                optionalIcon = new Bitmap(Resources.clock_blue, 12, 12);
                                chosenView = trStyle1;
                                break;
                            case "Needs Adjustments":
                                optionalIcon = new Bitmap(Resources.cross, 12, 12);
                                chosenView = trStyle3;
                                break;
                            case "Reviewed":
                                optionalIcon = new Bitmap(Resources.tick_blue, 12, 12);
                                chosenView = trStyle2;
                                break;
                            case "Approved":
                                optionalIcon = new Bitmap(Resources.tick, 12, 12);
                                chosenView = trStyle2;
                                break;
                            case "Audited":
                                optionalIcon = new Bitmap(Resources.tick, 12, 12);
                                chosenView = trStyle2;
                                break;
                            case "Locked":
                                optionalIcon = new Bitmap(Resources.locked, 12, 12);
                                chosenView = trStyle3;
                                break;
                            default:
                                optionalIcon = new Bitmap(Resources.cross, 12, 12);
                                chosenView = trStyle3;
                                break;
                        }

                        // The full description and the icon are drawn onto a 155x14 bitmap in
                        // white, matching the white ForeColor of the tax return views.
                        var bitmap = new Bitmap(155, 14);
                        using (var graphics = Graphics.FromImage(bitmap))
                        {
                            graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                            graphics.SmoothingMode = SmoothingMode.AntiAlias;
                            var tempDescription = trYear.Description;

                            if (trYear.OpenReviewComments > 0)
                            {
                                // The count of open review comments is put in brackets after the
                                // description instead of a red badge.
                                tempDescription += $" ({trYear.OpenReviewComments})";
                            }
                            var font = new Font("Tahoma", _overviewFontSize, FontStyle.Bold);
                            var textSize = graphics.MeasureString(tempDescription, font);

                            // Centres text and icon on a 150-pixel width. A 100-pixel text starts
                            // at (150 - (14 + 100)) / 2 = 18 with the icon at 119; text wider than
                            // 136 pixels gives a negative start and begins left of the bitmap
                            // edge.
                            var centroid = (150f - (14f + textSize.Width)) / 2.0f;
                            graphics.DrawString(tempDescription, font, Brushes.White, centroid, (14f - textSize.Height) / 2.0f, StringFormat.GenericDefault);
                            graphics.DrawImage(optionalIcon, centroid + textSize.Width + 1.0f, 1.0f);

                            optionalIcon = bitmap;
                        }

                        calcCell.Image = optionalIcon;
                        calcCell.ColumnSpan = columnSpan;
                        // The view chosen by state is used for every tax return year, with no
                        // separate year-end case.
                        calcCell.View = chosenView;

                        // Same approving and submitting lines as the provisional tooltip, without
                        // a payment date.
                        calcToolTips
                          .AppendFormat("\nState: {0}\nCreated by: {1}", $"{trYear.StateName}", trYear.CreatingUser)
                          .AppendWhen(() => trYear.UIApproved, g => g.AppendFormat("{0}Approving User: {1}", g.Length > 0 ? "\n" : string.Empty, string.IsNullOrWhiteSpace(trYear.ApprovingUser) ? "Pending" : $"{trYear.ApprovingUser} [{TextHelpers.PrettyDateTime(trYear.ApprovalDate)},{trYear.ApprovalDate:dd MMM yyyy}]"))
                          .AppendWhen(() => trYear.UISubmitted, g => g.AppendFormat("{0}Submitting User: {1}", g.Length > 0 ? "\n" : string.Empty, string.IsNullOrWhiteSpace(trYear.SubmittingUser) ? "Pending" : $"{trYear.SubmittingUser} [{TextHelpers.PrettyDateTime(trYear.SubmissionDate)},{trYear.SubmissionDate:dd MMM yyyy}]"));

                        calcCell.ToolTipText = calcToolTips.ToString();

                        // Tax return cells carry only the company and TaxReturnYear in their tag.
                        calcCell.Tag = new CalcTag()
                        {
                            Company = company,
                            Calculation = null,
                            ProvTaxYear = null,
                            ProvHeader = null,
                            TaxReturnYear = trYear
                        };

                        calcCell.AddController(_doubleClickController);
                        calcCell.AddController(_invalidateHeaderController);
                        // Placed at the start column with the span covering the rest of the year.
                        gOverview[rowNum, startOrdinal] = calcCell;
                    }

                    // Filling custom Null months at the end
                    for (var m = 3; m < numberOfColumns; m++)
                    {
                        // Same blank filling as the rows above, applied to the tax return row.
                        if (gOverview[rowNum, m] != null)
                        {
                            continue;
                        }

                        if (rowNum % 2 == 0)
                        {
                            var nullCountCell = new Cell() { View = emptyMonthNullCountStyle };
                            nullCountCell.AddController(_invalidateHeaderController);
                            gOverview[rowNum, m] = nullCountCell;
                        }
                        else
                        {
                            var mismatchMonthsCell = new Cell() { View = emptyMonthMismatchStyle };
                            mismatchMonthsCell.AddController(_invalidateHeaderController);
                            gOverview[rowNum, m] = mismatchMonthsCell;
                        }
                    }
                }

                if (hasTaxTotal)
                {
                    // The data-provider row is the last row of the company, after whichever other
                    // rows it has.
                    rowNum++;

                    // The same single match found when hasTaxTotal was worked out; hasTaxTotal
                    // being true means _dataProviderData is not null and the match exists.
                    var dataProviderCompany = _dataProviderData
                        .SelectMany(x => x.Companies)
                        .SingleOrDefault(x => x.CxID == company.IrdNumber);

                    foreach (var year in dataProviderCompany.CompanyYears)
                    {
                        foreach (var period in year.Periods)
                        {
                            // These cells do not update largestColumn, so they never move the
                            // final focus column.
                            var startOrdinal = hdrMatrix[period.StartDate.ToString("MMM yyyy")];
                            var endOrdinal = hdrMatrix[period.EndDate.ToString("MMM yyyy")];

                            var calcCell = new Cell();
                            var columnSpan = endOrdinal - startOrdinal + 1;

                            // Every data-provider cell uses cpStyle whatever its data, with no
                            // state icon or border.
                            calcCell.View = cpStyle;
                            calcCell.Tag = new CalcTag()
                            {
                                Company = company,
                                CarbonTaxPeriod = period,
                            };

                            var calcToolTips = new System.Text.StringBuilder($"CarbonTaX - {period.Description}: {period.StartDate:dd MMM yyyy} - {period.EndDate:dd MMM yyyy}");

                            calcCell.ToolTipText = calcToolTips.ToString();
                            calcCell.ColumnSpan = columnSpan;
                            gOverview[rowNum, startOrdinal] = calcCell;

                            // The text is set after the cell is put into the grid, so the cell
                            // shows the fixed "CarbonTax" label rather than any period detail.
                            calcCell.Value = "CarbonTax";

                            // Only the double-click controller is attached: these cells get no
                            // hover handlers and no _invalidateHeaderController.
                            calcCell.AddController(_doubleClickController);
                        }
                    }
                }

                // Filling custom Null months at the end
                for (var m = 3; m < numberOfColumns; m++)
                {
                    // Runs for every company on its last row. When that row is the data-provider
                    // row its gaps are filled here; when it is a row already filled above, every
                    // position is already set and the loop adds nothing.
                    if (gOverview[rowNum, m] != null)
                    {
                        continue;
                    }

                    if (rowNum % 2 == 0)
                    {
                        var nullCountCell = new Cell() { View = emptyMonthNullCountStyle };
                        nullCountCell.AddController(_invalidateHeaderController);
                        gOverview[rowNum, m] = nullCountCell;
                    }
                    else
                    {
                        var mismatchMonthsCell = new Cell() { View = emptyMonthMismatchStyle };
                        mismatchMonthsCell.AddController(_invalidateHeaderController);
                        gOverview[rowNum, m] = mismatchMonthsCell;
                    }
                }
            }

            // Two fixed rows keep the headers and month labels in view, and three fixed columns
            // keep the row headers, names and latest-period cells in view while the month columns
            // scroll.
            gOverview.FixedRows = 2;
            gOverview.FixedColumns = 3;

            // Autosizing comes first so the forced 17-pixel height of the header row is not
            // overwritten by it.
            gOverview.AutoSizeCells();
            gOverview.Rows[0].Height = 17;

            // The active document is read before the grid takes focus and activated again
            // afterwards, so the same document is active after this method as before it.
            var activeDocument = Program.MainTCForm.tvMain.ActiveDocument;
            Program.MainTCForm.tvMain.BeginUpdate();
            try
            {
                // With no remembered row, focus goes to row 1, the month label row.
                if (_lastRowSelected == -1)
                {
                    _lastRowSelected = 1;
                }

                // When no period was placed at all, the last grid column is used.
                if (largestColumn == -1)
                {
                    largestColumn = gOverview.ColumnsCount - 1;
                }

                // Focusing and selecting the cell at this row and column scrolls the grid to the
                // remembered company at its latest period.
                var position = new Position(_lastRowSelected, largestColumn.Value);
                gOverview.Selection.Focus(position, true);
                gOverview.Selection.SelectCell(position, true);

                gOverview.Invalidate();
            }
            finally
            {
                Program.MainTCForm.tvMain.EndUpdate();
            }

            // Reactivation happens after EndUpdate so the change is applied outside the batched
            // update.
            Program.MainTCForm.tvMain.Controller.Activate(activeDocument);
        }
        finally
        {
            // Reached on every path, including both early returns, so the layout is never left
            // suspended.
            gOverview.ResumeLayout();
        }
    }
}
