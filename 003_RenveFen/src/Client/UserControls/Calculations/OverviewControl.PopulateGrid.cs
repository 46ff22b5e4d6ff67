/*
 * Builds the group overview grid: a month header row, then for each company in the selected group
 * up to four rows for accrual tax years, provisional tax, tax returns and carbon tax. Each period
 * becomes a cell spanning its months, with colour, icon and tooltip taken from its workflow state.
 * A first pass over the companies counts rows so the grid can be sized once, and a second pass
 * fills it using the same per-company flags. The fill also rebuilds the shared month/column maps,
 * TaxYearInformation and CompanyRowHeaderCells. Afterward it normalises borders and sizes, focuses
 * a cell, and reapplies any company search text.
 */
using DevAge.Drawing;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraBars.Docking2010;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;
using SourceGrid;
using SourceGrid.Cells.Controllers;
using SourceGrid.Cells.Views;
using System;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Data.DTO.CarbonX;
using RenveFen.Logic;
using RenveFen.Utilities;
using RenveFen.Utilities.Extensions;

namespace RenveFen.Client.UserControls.Calculations;

public partial class OverviewControl : RefreshControl, IMessageFilter
{
    /// <summary>
    /// Rebuilds gOverview completely from the cached dictionaries. Every accrual, provisional and
    /// tax-return date it places must fall inside the month range that starts at _startDate and
    /// runs for _numberOfMonths months, because those lookups use the dateToColumn indexer, which
    /// throws KeyNotFoundException for a missing month. Only carbon tax periods use TryGetValue and
    /// are skipped when out of range.
    /// </summary>
    private void PopulateGrid()
    {
        // Cleared first so that both early returns below leave no stale year blocks from an
        // earlier group.
        TaxYearInformation = [];
        // -1 means no period cell has been placed yet; the focus step at the end then falls back
        // to the last grid column.
        var furthestRightColumn = -1;

        // Paired with ResumeLayout in the outer finally, so the early returns for "no group" and
        // "no companies" still resume layout.
        gOverview.SuspendLayout();
        try
        {
            // Re-enabled on every call because the early-return paths below disable the grid, and
            // a later call with a valid group has to undo that.
            gOverview.Enabled = true;

            // With no group selected the grid collapses to 0x0 and is disabled; the finally block
            // still runs and reapplies the search filter.
            if (FilterGroupDropDown.EditValue is not Group group)
            {
                gOverview.Redim(0, 0);
                gOverview.Enabled = false;
                return;
            }

            // The indexer requires an entry for the selected group's ID; an empty list is handled
            // the same way as having no group.
            var companies = _companiesPerGroup[group.ID];
            if (companies.Count == 0)
            {
                gOverview.Redim(0, 0);
                gOverview.Enabled = false;
                return;
            }

            //do this so expanding from cache doesn't take too long
            gOverview.Rows.Clear();
            gOverview.Columns.Clear();

            // First pass: count data rows so Redim sizes the grid exactly. The count must match
            // the rows the second pass advances through. For example, a company with tax years and
            // tax returns only adds 2 rows, and a company with nothing at all still adds 1.
            var totalRows = 0;
            foreach (var company in companies)
            {
                // A company counts as having a section only when its dictionary has a key for it
                // and that list is non-empty.
                var hasTaxYears = _taxYears.ContainsKey(company.ID) && _taxYears[company.ID].Count > 0;
                var hasProvTaxYears = _provTaxYears.ContainsKey(company.ID) && _provTaxYears[company.ID].Count > 0;
                var hasTaxReturns = _trYears.ContainsKey(company.ID) && _trYears[company.ID].Count > 0;
                // Flattens the companies of every data-provider entry and looks for the one linked
                // to this company by AssociatedDataBaseName equal to DbName, with both association
                // fields set. The flag is true only if some year of that company has at least one
                // period. A null _dataProviderData, or no match, yields false via ??. More than
                // one match makes SingleOrDefault throw InvalidOperationException.
                var hasCarbonTax = _dataProviderData?.SelectMany(x => x.Companies).SingleOrDefault(carbonCompany => carbonCompany is { AssociatedCompanyId: not null, AssociatedDataBaseName: not null } && carbonCompany.AssociatedDataBaseName == company.DbName)?.CompanyYears.Any(x => x.Periods.Any()) ?? false;

                if (hasTaxYears)
                    totalRows++;
                if (hasProvTaxYears)
                    totalRows++;
                if (hasTaxReturns)
                    totalRows++;
                if (hasCarbonTax)
                    totalRows++;

                //if there's no periods at all
                if (!hasTaxYears && !hasProvTaxYears && !hasTaxReturns && !hasCarbonTax)
                    totalRows++;
            }

            // Example: with _numberOfMonths = 24 there are 27 columns. Column 0 is later hidden at
            // width 0, column 1 holds the company name, column 2 the last period's month, and
            // columns 3 to 26 one month each.
            var totalColumns = _numberOfMonths + 2 + 1; //fixed period + company column + selection indicator column    
            // Row 0 is later hidden at height 0, row 1 holds the month headings, and company rows
            // start at row 2. Five data rows give 7 rows in total.
            var totalFixedRows = totalRows + 1 + 1; //  extra empty row + one for heading   

            gOverview.Redim(totalFixedRows, totalColumns);

            #region Define Views
            // Month heading view used in row 1 for columns 3 and up.
            Cell headerView = new()
            {
                WordWrap = true,
                TextAlignment = DevAge.Drawing.ContentAlignment.MiddleCenter,
                Font = CreateFont(8, FontStyle.Bold),
                BackColor = _gridHeaderColor,
                Border = _defaultBorder
            };

            // View for the company name cell in column 1. The 10-unit left padding indents the
            // name, and the text colour is computed for contrast against the row colour.
            Cell headerRowView = new()
            {
                Font = CreateFont(10, FontStyle.Bold),
                TextAlignment = DevAge.Drawing.ContentAlignment.MiddleLeft,
                BackColor = _gridHeaderRowColor,
                ForeColor = GetMaxContrastTextColor(_gridHeaderRowColor),
                Padding = new DevAge.Drawing.Padding(10f, 0f, 0f, 0f),
                Border = _defaultBorder
            };

            // Used instead of headerRowView when GroupOverviewDisplayText differs from Name, so
            // such companies stand out in the needs-adjustment colour.
            Cell needsAdjustmentHeaderView = new(headerRowView)
            {
                BackColor = _needsAdjustmentColor,
            };

            // View for the column 2 cell that shows the end month of the company's last tax
            // period.
            Cell defaultTextView = new(headerView)
            {
                WordWrap = true,
                Font = CreateFont(8, FontStyle.Bold),
                BackColor = _gridHeaderRowColor,
                ForeColor = GetMaxContrastTextColor(_gridHeaderRowColor),
                TextAlignment = DevAge.Drawing.ContentAlignment.MiddleCenter,
                Border = _defaultBorder
            };

            // Background for empty cells. This view and the next are chosen by whether currentRow
            // is even or odd. Both have no border, so the normalising loop near the end leaves
            // them alone.
            Cell nonCompanyRowBackground = new(defaultTextView)
            {
                WordWrap = true,
                Font = CreateFont(8, FontStyle.Regular),
                BackColor = _gridBackrgoundColor,
                ForeColor = GetMaxContrastTextColor(_gridBackrgoundColor),
                TextAlignment = DevAge.Drawing.ContentAlignment.MiddleCenter,
                Border = _noBorder
            };

            Cell defaultNonCompanyRowBackground = new(nonCompanyRowBackground)
            {
                WordWrap = true,
                Font = CreateFont(8, FontStyle.Regular),
                BackColor = _gridBackrgoundColor,
                ForeColor = GetMaxContrastTextColor(_gridBackrgoundColor),
                TextAlignment = DevAge.Drawing.ContentAlignment.MiddleCenter,
                Border = _noBorder
            };

            // Colour for Reviewed, Approved and Audited accrual periods, and for
            // acquisition/disposal periods whatever their state. Each "RightBound"/"RightSide"
            // variant below adds _financialYearEndBorder and is used for the cell that ends in the
            // year's final month.
            Cell approvedTaxYearView = new()
            {
                BackColor = _approvedAccrualColor,
                ForeColor = GetMaxContrastTextColor(_approvedAccrualColor),
                ImageAlignment = DevAge.Drawing.ContentAlignment.MiddleRight,
                ImageStretch = false,
                TextAlignment = DevAge.Drawing.ContentAlignment.MiddleCenter,
            };

            Cell approvedTaxYearViewRightBound = new(approvedTaxYearView)
            {
                Border = _financialYearEndBorder
            };

            // Used for Needs Adjustments, Locked and any state name not listed in the switch
            // statements, in all three calculated sections.
            Cell needsAdjustmentTaxYearView = new()
            {
                BackColor = _needsAdjustmentColor,
                ForeColor = GetMaxContrastTextColor(_needsAdjustmentColor),
                ImageAlignment = DevAge.Drawing.ContentAlignment.MiddleCenter,
                ImageStretch = false,
                TextAlignment = DevAge.Drawing.ContentAlignment.MiddleCenter,
            };

            Cell needsAdjustmentTaxYearViewRightBound = new(needsAdjustmentTaxYearView)
            {
                Border = _financialYearEndBorder
            };

            // Colour for New, Review Requested and Approval Requested accrual periods.
            Cell newTaxYearView = new()
            {
                BackColor = _newAccrualColor,
                ForeColor = GetMaxContrastTextColor(_newAccrualColor),
                ImageAlignment = DevAge.Drawing.ContentAlignment.MiddleRight,
                ImageStretch = false,
                TextAlignment = DevAge.Drawing.ContentAlignment.MiddleCenter,
            };

            Cell newTaxYearViewRightBound = new(newTaxYearView)
            {
                Border = _financialYearEndBorder
            };

            // Placeholder for a month that lies inside an accrual tax year but has no period
            // ending in it.
            Cell missingTaxYearView = new()
            {
                WordWrap = true,
                Font = CreateFont(8, FontStyle.Regular),
                BackColor = _placeholderColor,
                ForeColor = GetMaxContrastTextColor(_placeholderColor),
                TextAlignment = DevAge.Drawing.ContentAlignment.MiddleCenter,
            };

            Cell missingTaxYearViewRightBound = new(missingTaxYearView)
            {
                Border = _financialYearEndBorder
            };

            // Provisional views left-align text, unlike the accrual views; the approved variant
            // below inherits image settings from this one.
            Cell newProvTaxYearView = new()
            {
                BackColor = _newProvisionalColor,
                ForeColor = GetMaxContrastTextColor(_newProvisionalColor),
                ImageAlignment = DevAge.Drawing.ContentAlignment.MiddleCenter,
                ImageStretch = false,
                TextAlignment = DevAge.Drawing.ContentAlignment.MiddleLeft,
            };

            Cell newProvTaxYearViewRightBound = new(newProvTaxYearView)
            {
                Border = _financialYearEndBorder
            };

            Cell approvedProvTaxYearView = new(newProvTaxYearView)
            {
                BackColor = _approvedProvisionalColor,
                ForeColor = GetMaxContrastTextColor(_approvedProvisionalColor),
                TextAlignment = DevAge.Drawing.ContentAlignment.MiddleCenter,
            };

            Cell approvedProvTaxYearViewRightSide = new(approvedProvTaxYearView)
            {
                Border = _financialYearEndBorder
            };

            // Tax return views. A return cell always spans its whole year, so the switch below
            // only ever assigns the right-side variants.
            Cell newTaxReturnView = new()
            {
                BackColor = _newTaxReturnColor,
                ImageAlignment = DevAge.Drawing.ContentAlignment.MiddleCenter,
                ImageStretch = false,
                TextAlignment = DevAge.Drawing.ContentAlignment.MiddleLeft,
                ForeColor = GetMaxContrastTextColor(_newTaxReturnColor),
            };

            Cell newTaxReturnViewRightSide = new(newTaxReturnView)
            {
                Border = _financialYearEndBorder
            };

            Cell approvedTaxReturnView = new(newTaxReturnView)
            {
                BackColor = _approvedTaxReturnColor,
                ForeColor = GetMaxContrastTextColor(_approvedTaxReturnColor),
                TextAlignment = DevAge.Drawing.ContentAlignment.MiddleCenter,
            };

            Cell approvedTaxReturnViewRightSide = new(approvedTaxReturnView)
            {
                Border = _financialYearEndBorder
            };

            // Carbon tax views build on the tax-return view; only colour and text alignment
            // differ.
            Cell newCarbonXView = new(newTaxReturnView)
            {
                BackColor = _newCarbonTaxColor,
                ForeColor = GetMaxContrastTextColor(_newCarbonTaxColor),
                TextAlignment = DevAge.Drawing.ContentAlignment.MiddleCenter,
            };

            Cell newCarbonXViewRightSide = new(newCarbonXView)
            {
                Border = _financialYearEndBorder
            };

            // Grey view for the two empty corner cells above the company and last-period columns.
            Cell blankGrayCell = new(nonCompanyRowBackground)
            {
                BackColor = _gridHeaderColor,
                ForeColor = GetMaxContrastTextColor(_gridHeaderColor),
                Border = _defaultBorder
            };
            #endregion

            #region Basic Layout
            // Corner cells sit in row 1 over columns 1 and 2, next to the month headings that
            // start at column 3.
            SourceGrid.Cells.Cell firstHeaderCell1 = new("");
            firstHeaderCell1.View = blankGrayCell;

            SourceGrid.Cells.Cell firstHeaderCell2 = new("");
            firstHeaderCell2.View = blankGrayCell;

            gOverview[1, 1] = firstHeaderCell1;
            gOverview[1, 2] = firstHeaderCell2;

            //set up the dates
            var startingDate = new DateTime(_startDate.Year, _startDate.Month, 1);

            // Columns 0 to 2 are fixed, non-month columns, so month columns and every placeholder
            // loop start at index 3.
            const int minimumColumnIndex = 3;
            // Both maps are rebuilt on each call. dateToColumn is keyed by the "MMM yyyy" text of
            // a month and is how every period finds its columns. ColumnTodate maps back from
            // column to month for the accrual placeholder check. Keys are built and looked up with
            // the same format string.
            dateToColumn.Clear();
            ColumnTodate.Clear();
            for (var blankColumn = minimumColumnIndex; blankColumn < totalColumns; ++blankColumn)
            {
                // startingDate is always the first of a month, so each key is one distinct month.
                // For example, a _startDate of 15 Mar 2024 starts the columns at "Mar 2024".
                dateToColumn[startingDate.ToString("MMM yyyy")] = blankColumn;
                ColumnTodate[blankColumn] = startingDate;

                // The heading shows the year on the first line and the month abbreviation on the
                // second; headerView word-wraps.
                SourceGrid.Cells.Cell blankHeaderCell = new(string.Format("{0:yyyy}\n{1:MMM}", startingDate, startingDate))
                {
                    View = headerView
                };

                gOverview[1, blankColumn] = blankHeaderCell;
                // Steps to the first of the next month, rolling 13 over to January of the next
                // year. For example, Dec 2024 is followed by Jan 2025.
                var nextMonth = startingDate.Month + 1;
                var year = startingDate.Year;
                if (nextMonth == 13)
                {
                    nextMonth = 1;
                    year++;
                }
                startingDate = new DateTime(year, nextMonth, 1);
            }

            // Maps each company header cell to the grid rows that company occupies. Each section
            // appends its row below as it finishes.
            CompanyRowHeaderCells = [];
            // Second pass: fills rows starting after the hidden row 0 and the month heading row 1.
            var currentRow = 0 + 2; //We completed the top 'headers' and 'empty column indicator' above

            foreach (var company in companies)
            {
                // Flags are recomputed exactly as in the counting pass. The rows advanced here
                // must equal totalRows or later cells would fall outside the Redim size.
                var hasTaxYears = _taxYears.ContainsKey(company.ID) && _taxYears[company.ID].Count > 0;
                var hasProvTaxYears = _provTaxYears.ContainsKey(company.ID) && _provTaxYears[company.ID].Count > 0;
                var hasTaxReturns = _trYears.ContainsKey(company.ID) && _trYears[company.ID].Count > 0;
                var hasCarbonTax = _dataProviderData?.SelectMany(x => x.Companies).SingleOrDefault(carbonCompany => carbonCompany is { AssociatedCompanyId: not null, AssociatedDataBaseName: not null } && carbonCompany.AssociatedDataBaseName == company.DbName)?.CompanyYears.Any(x => x.Periods.Any()) ?? false;
                // The earlier selection is found by name match, so if names repeat, the last
                // matching company wins. The stored row is the company's first row.
                if (_lastSelectedEntity == company.Name)
                    _lastRowSelected = currentRow;
                // RowSpan equals the number of sections present, with a minimum of 1. For example,
                // tax years plus carbon tax span 2 rows, and a company with no data spans 1 row.
                SourceGrid.Cells.Cell companyHeader = new(company.GroupOverviewDisplayText)
                {
                    View = company.GroupOverviewDisplayText != company.Name ? needsAdjustmentHeaderView : headerRowView,
                    RowSpan = Math.Max((hasTaxYears ? 1 : 0) + (hasProvTaxYears ? 1 : 0) + (hasTaxReturns ? 1 : 0) + (hasCarbonTax ? 1 : 0), 1)
                };
                gOverview[currentRow, 1] = companyHeader;
                CompanyRowHeaderCells.Add(companyHeader, []);
                // Header cells use OnMouseEnterCompanyCells on enter but share the MouseLeave
                // handler with period cells.
                var customEvents = new CustomEvents();
                customEvents.MouseEnter += OnMouseEnterCompanyCells;
                customEvents.MouseLeave += MyCustomEventsOnMouseLeave;
                companyHeader.AddController(customEvents);
                // Column 2 shows the end month of the company's last tax period, tagged with that
                // period and its calculation. _calculations must contain the period's ID or the
                // indexer throws.
                if (_lastTaxPeriods.ContainsKey(company.ID) && _lastTaxPeriods[company.ID] != null)
                {
                    var lastPeriod = _lastTaxPeriods[company.ID];
                    SourceGrid.Cells.Cell result = new(lastPeriod.EndDate.ToString("MMM yyyy"));

                    var calculation = _calculations[lastPeriod.ID];
                    result.Tag = new CalcTag
                    {
                        Company = company,
                        Calculation = calculation,
                        ProvTaxYear = null,
                        ProvHeader = null,
                        TaxPeriod = lastPeriod
                    };
                    result.AddController(_doubleClickController);
                    result.AddController(_invalidateHeaderController);

                    result.View = defaultTextView;
                    gOverview[currentRow, 2] = result;
                }
                else
                {
                    // Without a last period, column 2 shows "N/A" with the background view picked
                    // by row parity, matching the placeholders on the same row.
                    if (currentRow % 2 == 0)
                    {
                        SourceGrid.Cells.Cell resultCell = new("N/A");
                        resultCell.View = nonCompanyRowBackground;
                        gOverview[currentRow, 2] = resultCell;
                    }
                    else
                    {
                        SourceGrid.Cells.Cell resultCell = new("N/A");
                        resultCell.View = defaultNonCompanyRowBackground;
                        gOverview[currentRow, 2] = resultCell;
                    }
                }

                // Applied to whichever cell was placed in column 2 so that it spans the same rows
                // as the company header.
                gOverview[currentRow, 2].RowSpan =
                    Math.Max((hasTaxYears ? 1 : 0) + (hasProvTaxYears ? 1 : 0) + (hasTaxReturns ? 1 : 0) + (hasCarbonTax ? 1 : 0), 1);
                if (hasTaxYears)
                {
                    // lastYear is the tax year with the latest EndDate and lastPeriod its
                    // latest-ending period. Both feed the declutter rule further down, and both
                    // stay null only when lastYear is null.
                    var taxYears = _taxYears[company.ID];
                    var lastYear = taxYears.OrderBy(x => x.EndDate).LastOrDefault();
                    TaxPeriod lastPeriod = null;
                    if (lastYear != null)
                    {
                        // Requires _taxPeriods to hold an entry for the last year's ID.
                        lastPeriod = _taxPeriods[lastYear.ID].OrderBy(x => x.EndDate).LastOrDefault();
                    }
                    foreach (var taxYear in taxYears)
                    {
                        var periods = _taxPeriods[taxYear.ID];
                        // Records this year's row and its first and last month columns. Both the
                        // start and end month must exist in dateToColumn.
                        var viewBar = new TaxYearBlockDefinition(taxYear, currentRow, dateToColumn[taxYear.StartDate.ToString("MMM yyyy")], dateToColumn[taxYear.EndDate.ToString("MMM yyyy")], periods, company);
                        TaxYearInformation.Add(viewBar);
                        foreach (var taxPeriod in periods)
                        {
                            var calculation = _calculations[taxPeriod.ID];
                            // A period covers columns from its start month to its end month
                            // inclusive. For example, Mar to May 2024 with Mar at column 5 gives
                            // end column 7 and a span of 3.
                            var startColumn = dateToColumn[taxPeriod.StartDate.ToString("MMM yyyy")];
                            var endColumn = dateToColumn[taxPeriod.EndDate.ToString("MMM yyyy")];
                            // Tracks the rightmost filled column across all sections; it becomes
                            // the column of the cell focused at the end.
                            if (endColumn > furthestRightColumn)
                                furthestRightColumn = endColumn;
                            var columnSpan = endColumn - startColumn + 1;
                            Bitmap displayBitmap = null;
                            IView inBoundsView = null;
                            IView onEdgeView = null;

                            SourceGrid.Cells.Cell periodCell = new();

                            // Build the tooltip content
                            var toolTip = new StringBuilder()
                                .AppendFormat("{0}: {1} - {2}", taxPeriod.Description,
                                    taxPeriod.StartDate.ToString("dd MMM yyyy"),
                                    taxPeriod.EndDate.ToString("dd MMM yyyy"));

                            // Add a mouse-over event to the cell to add the highlighting
                            var customEvents1 = new CustomEvents();
                            customEvents1.MouseEnter += MyCustomEventsOnMouseEnter;
                            customEvents1.MouseLeave += MyCustomEventsOnMouseLeave;
                            periodCell.AddController(customEvents1);
                            // The state name selects the icon and the pair of views. Requested
                            // states keep the "new" colours, Reviewed, Approved and Audited use
                            // the approved colours, and Locked or any other name falls to the
                            // needs-adjustment colours.
                            switch (calculation.StateName)
                            {
                                case "New":
                                    {
                                        displayBitmap = _newBitmap;
                                        onEdgeView = newTaxYearViewRightBound;
                                        inBoundsView = newTaxYearView;
                                        break;
                                    }
                                case "Review Requested":
                                    {
                                        displayBitmap = _reviewRequestedBitmap;
                                        onEdgeView = newTaxYearViewRightBound;
                                        inBoundsView = newTaxYearView;
                                        break;
                                    }
                                case "Approval Requested":
                                    {
                                        displayBitmap = _approvalRequestedBitmap;
                                        onEdgeView = newTaxYearViewRightBound;
                                        inBoundsView = newTaxYearView;
                                        break;
                                    }
                                case "Needs Adjustments":
                                    {
                                        displayBitmap = NeedsAdjustmentsBitmap;
                                        onEdgeView = needsAdjustmentTaxYearViewRightBound;
                                        inBoundsView = needsAdjustmentTaxYearView;
                                        break;
                                    }
                                case "Reviewed":
                                    {
                                        displayBitmap = _reviewedBitmap;
                                        onEdgeView = approvedTaxYearViewRightBound;
                                        inBoundsView = approvedTaxYearView;
                                        break;
                                    }
                                case "Approved":
                                    {
                                        displayBitmap = _approvedBitmap;
                                        onEdgeView = approvedTaxYearViewRightBound;
                                        inBoundsView = approvedTaxYearView;
                                        break;
                                    }
                                case "Audited":
                                    {
                                        displayBitmap = _approvedBitmap;
                                        onEdgeView = approvedTaxYearViewRightBound;
                                        inBoundsView = approvedTaxYearView;
                                        break;
                                    }
                                case "Locked":
                                    {
                                        displayBitmap = _lockedBitmap;
                                        onEdgeView = needsAdjustmentTaxYearViewRightBound;
                                        inBoundsView = needsAdjustmentTaxYearView;
                                        break;
                                    }
                                default:
                                    displayBitmap = NeedsAdjustmentsBitmap;
                                    onEdgeView = needsAdjustmentTaxYearViewRightBound;
                                    inBoundsView = needsAdjustmentTaxYearView;
                                    break;
                            }

                            periodCell.ColumnSpan = columnSpan;
                            // For companies without acquisition or disposal dates, the right-bound
                            // view goes on the period ending in the same month and year as its tax
                            // year.
                            if (company.AcquisitionDate == null && company.DisposalDate == null)
                            {
                                if (taxPeriod.EndDate.Year == taxYear.EndDate.Year && taxPeriod.EndDate.Month == taxYear.EndDate.Month)
                                    periodCell.View = onEdgeView;
                                else
                                    periodCell.View = inBoundsView;
                            }
                            else
                            {
                                // A period starting exactly on the acquisition date or ending
                                // exactly on the disposal date gets the acquired/disposed icon and
                                // the approved colours whatever its state. These are full DateTime
                                // equality checks, so time parts must match too.
                                if ((company.AcquisitionDate != null && (taxPeriod.StartDate == company.AcquisitionDate.Value)) ||
                                    (company.DisposalDate != null && taxPeriod.EndDate == company.DisposalDate.Value))
                                {
                                    displayBitmap = _acquiredDisposedBitmap;
                                    if (taxPeriod.EndDate.Year == taxYear.EndDate.Year && taxPeriod.EndDate.Month == taxYear.EndDate.Month)
                                        periodCell.View = approvedTaxYearViewRightBound;
                                    else
                                        periodCell.View = approvedTaxYearView;

                                    // Each line is paired with a condition, so only the date that
                                    // matched this period is added to the tooltip.
                                    toolTip.AppendWhen(() => company.AcquisitionDate == taxPeriod.StartDate, t => t.Append("\nAcquired: " + company.AcquisitionDate.Value.Date.ToString("dd MMM yyyy")));
                                    toolTip.AppendWhen(() => company.DisposalDate == taxPeriod.EndDate, t => t.Append("\nDisposed: " + company.DisposalDate.Value.Date.ToString("dd MMM yyyy")));
                                }
                                else
                                {
                                    if (taxPeriod.EndDate.Year == taxYear.EndDate.Year && taxPeriod.EndDate.Month == taxYear.EndDate.Month)
                                        periodCell.View = onEdgeView;
                                    else
                                        periodCell.View = inBoundsView;
                                }
                            }

                            // Append the calculation info
                            toolTip.AppendWhen(() => calculation.DelayReasonID > 0, t => t.AppendFormat("\nDelay Reason: {0}", calculation.DelayReason.Description))
                                   .AppendWhen(() => calculation.ExpectedPaymentDate is not null, t => t.AppendFormat("\nExpected Payment Date: {0:dd MMM yyyy}", calculation.ExpectedPaymentDate.Value))
                                   .AppendWhen(() => calculation.ApprovedPaymentDate is not null, t => t.AppendFormat("\nApproved Payment Date: {0:dd MMM yyyy}", calculation.ApprovedPaymentDate.Value))
                                   .AppendFormat("\nState: {0}\nCreated by: {1}", calculation.StateName, calculation.CreatingUser)
                                   .AppendWhen(() => calculation.ReviewedUser != null, t => t.AppendFormat("\nReviewed by: {0}", calculation.ReviewedUser))
                                   .AppendWhen(() => calculation.ApprovalUser != null, t => t.AppendFormat("\nApproved by: {0}", calculation.ApprovalUser))
                                   .AppendWhen(() => calculation.StateName == "Needs Adjustments" && calculation.OpenReviewComments == 0, t => t.AppendFormat("\nAll comments resolved by: {0}", calculation.StateRollbackByName));

                            periodCell.ToolTipText = toolTip.ToString();

                            // Decluttering hides the icon of an Approved calculation when it has
                            // no misstatement flag and no open comments, and it is not the
                            // company's most recent period. For example, with periods Jan to Jun
                            // and Jul to Dec of the latest year, only Jul to Dec keeps its icon.
                            if (calculation.StateName == "Approved" && _declutter)
                            {
                                //  If both of these conditions true, then we don't want to have the declutter setting shown
                                if (!calculation.WriteOnMisstatement
                                    && calculation.OpenReviewComments == 0
                                    && lastPeriod != null
                                    && (taxPeriod.EndDate.Year != lastYear.EndDate.Year || taxPeriod != lastPeriod))
                                {
                                    displayBitmap = null;
                                }
                            }

                            // Open comment counts are shown either as the cell text when no icon
                            // remains, or drawn onto the icon in red. For example, with 3 comments
                            // on a Reviewed period, the reviewed icon is redrawn with "3" in red.
                            if (calculation.OpenReviewComments > 0)
                            {
                                string value = calculation.OpenReviewComments.ToString();
                                if (displayBitmap == null)
                                {
                                    periodCell.Value = value;
                                }
                                else
                                {
                                    displayBitmap = CreateTextAndImageV2(value, displayBitmap, Brushes.Red);
                                }
                            }

                            periodCell.Image = displayBitmap;
                            // The tag carries company, period, calculation and tax year, so
                            // handlers reading Tag know which calculation the cell stands for.
                            periodCell.Tag = new CalcTag
                            {
                                Company = company,
                                TaxPeriod = taxPeriod,
                                Calculation = calculation,
                                ProvTaxYear = null,
                                ProvHeader = null,
                                TaxYear = taxYear
                            };
                            periodCell.AddController(_doubleClickController);
                            periodCell.AddController(_invalidateHeaderController);
                            // Placed at the start month only; ColumnSpan extends the cell over the
                            // remaining months of the period.
                            gOverview[currentRow, startColumn] = periodCell;
                        }
                        // Runs once per tax year, so a company with three tax years adds this same
                        // row three times to its header's list.
                        CompanyRowHeaderCells[companyHeader].Add(currentRow);
                    }

                    //add a placeholder for any calc periods that don't yet exist
                    for (var column = minimumColumnIndex; column < totalColumns; ++column)
                    {
                        // Skips positions already holding a cell, so placeholders never overwrite
                        // a placed period cell.
                        if (gOverview[currentRow, column] != null)
                            continue;

                        var hasData = false;
                        if (ColumnTodate.TryGetValue(column, out var dateValue))
                        {
                            // An empty month that falls inside one of the company's tax years,
                            // where no period of that year ends in that month, gets the
                            // missing-period view. It gets the right-bound variant in the year's
                            // last month.
                            var taxYear = taxYears.FirstOrDefault(x => x.StartDate <= dateValue && dateValue <= x.EndDate);
                            if (taxYear != null && _taxPeriods.TryGetValue(taxYear.ID, out var periods))
                            {
                                var firstPeriod = periods.FirstOrDefault(x => x.EndDate.Year == dateValue.Year && x.EndDate.Month == dateValue.Month);
                                if (firstPeriod == null)
                                {
                                    SourceGrid.Cells.Cell firstPlaceHolderCell = new();
                                    firstPlaceHolderCell.View = missingTaxYearView;

                                    if (dateValue.Year == taxYear.EndDate.Year && dateValue.Month == taxYear.EndDate.Month)
                                        firstPlaceHolderCell.View = missingTaxYearViewRightBound;

                                    firstPlaceHolderCell.AddController(_invalidateHeaderController);
                                    gOverview[currentRow, column] = firstPlaceHolderCell;
                                    hasData = true;
                                }
                            }
                        }
                        // Months outside every tax year, or with a period ending there, fall
                        // through to the plain background.
                        if (hasData)
                            continue;

                        // The background view is chosen by currentRow parity, as for the "N/A"
                        // cell.
                        if (currentRow % 2 == 0)
                        {
                            SourceGrid.Cells.Cell placeholderCell = new();
                            placeholderCell.View = nonCompanyRowBackground;
                            placeholderCell.AddController(_invalidateHeaderController);
                            gOverview[currentRow, column] = placeholderCell;
                        }
                        else
                        {
                            SourceGrid.Cells.Cell placeholderCell = new();
                            placeholderCell.View = defaultNonCompanyRowBackground;
                            placeholderCell.AddController(_invalidateHeaderController);
                            gOverview[currentRow, column] = placeholderCell;
                        }
                    }
                    // All of a company's tax years share this one row; the row advances once per
                    // section.
                    ++currentRow;
                }

                //Provisional tax section
                if (hasProvTaxYears)
                {
                    //To catch the 'goodbye' indicator, need to pluck last month of the last
                    //tax year of the last tax period in the list of provisional tax years
                    var provYears = _provTaxYears[company.ID];
                    // The latest-ending provisional year is used only by the declutter check
                    // below.
                    var lastYear = provYears.OrderBy(x => x.EndDate).LastOrDefault();
                    foreach (var provTaxYear in provYears)
                    {
                        var provPeriods = _provTaxPeriods[provTaxYear.ID];
                        // Per provisional year, the period with the latest DisplayDate.
                        // Provisional cells use DisplayDate, not EndDate, as their last month.
                        var lastPeriod = provPeriods.OrderBy(x => x.DisplayDate).LastOrDefault();
                        foreach (var taxPeriod in provPeriods)
                        {
                            // Each provisional period needs a header entry keyed by its ID; the
                            // header supplies state, users and open comments.
                            var provHeader = _provHeaders[taxPeriod.ID];
                            var startColumn = dateToColumn[taxPeriod.StartDate.ToString("MMM yyyy")];
                            // The end column comes from DisplayDate, so the span runs from the
                            // start month to the display month. DisplayDate must lie inside the
                            // visible range.
                            var endColumn = dateToColumn[taxPeriod.DisplayDate.ToString("MMM yyyy")];
                            if (endColumn > furthestRightColumn)
                                furthestRightColumn = endColumn;
                            var columnSpan = endColumn - startColumn + 1;
                            Bitmap displayBitmap = null;
                            IView inBoundsView = null;
                            IView onEdgeView = null;

                            SourceGrid.Cells.Cell taxPeriodCell = new();
                            var toolTip = new StringBuilder().AppendFormat("{0}: {1} - {2}", taxPeriod.Description, taxPeriod.StartDate.ToString("dd MMM yyyy"), taxPeriod.DisplayDate.ToString("dd MMM yyyy"));
                            var customEvents1 = new CustomEvents();
                            customEvents1.MouseEnter += MyCustomEventsOnMouseEnter;
                            customEvents1.MouseLeave += MyCustomEventsOnMouseLeave;
                            taxPeriodCell.AddController(customEvents1);
                            // Same state mapping as the accrual section, but requested and
                            // approved states use the provisional colours; needs-adjustment and
                            // Locked share the accrual needs-adjustment views.
                            switch (provHeader.StateName)
                            {
                                case "New":
                                    {
                                        displayBitmap = _newBitmap;
                                        inBoundsView = newProvTaxYearView;
                                        onEdgeView = newProvTaxYearViewRightBound;
                                        break;
                                    }
                                case "Review Requested":
                                    {
                                        displayBitmap = _reviewRequestedBitmap;
                                        inBoundsView = newProvTaxYearView;
                                        onEdgeView = newProvTaxYearViewRightBound;
                                        break;
                                    }
                                case "Approval Requested":
                                    {
                                        displayBitmap = _approvalRequestedBitmap;
                                        inBoundsView = newProvTaxYearView;
                                        onEdgeView = newProvTaxYearViewRightBound;
                                        break;
                                    }
                                case "Needs Adjustments":
                                    {
                                        displayBitmap = NeedsAdjustmentsBitmap;
                                        inBoundsView = needsAdjustmentTaxYearView;
                                        onEdgeView = needsAdjustmentTaxYearViewRightBound;
                                        break;
                                    }
                                case "Reviewed":
                                    {
                                        displayBitmap = _reviewedBitmap;
                                        inBoundsView = approvedProvTaxYearView;
                                        onEdgeView = approvedProvTaxYearViewRightSide;
                                        break;
                                    }
                                case "Approved":
                                    {
                                        displayBitmap = _approvedBitmap;
                                        inBoundsView = approvedProvTaxYearView;
                                        onEdgeView = approvedProvTaxYearViewRightSide;
                                        break;
                                    }
                                case "Audited":
                                    {
                                        displayBitmap = _approvedBitmap;
                                        inBoundsView = approvedProvTaxYearView;
                                        onEdgeView = approvedProvTaxYearViewRightSide;
                                        break;
                                    }
                                case "Locked":
                                    {
                                        displayBitmap = _lockedBitmap;
                                        inBoundsView = needsAdjustmentTaxYearView;
                                        onEdgeView = needsAdjustmentTaxYearViewRightBound;
                                        break;
                                    }
                                default:
                                    displayBitmap = NeedsAdjustmentsBitmap;
                                    inBoundsView = needsAdjustmentTaxYearView;
                                    onEdgeView = needsAdjustmentTaxYearViewRightBound;
                                    break;
                            }

                            // Cell text is the first space-separated word of the description. For
                            // example, "Second Period" shows "Second", and an empty description
                            // gives an empty string.
                            var sectionDescription = taxPeriod.Description.Split(' ')[0];
                            // Icons are only hidden here when that first word is empty, the header
                            // is Approved and declutter is on.
                            if (sectionDescription.Length == 0 && provHeader.StateName == "Approved" && _declutter)
                            {
                                // The icon stays only on the last period of its own provisional
                                // year when that year's DisplayDate year matches the latest
                                // provisional year's end year.
                                if (taxPeriod.DisplayDate.Year != lastYear?.EndDate.Year || taxPeriod != lastPeriod)
                                {
                                    displayBitmap = null;
                                }
                            }

                            // The right-side border goes on the period whose DisplayDate is in the
                            // provisional year's end month.
                            if (taxPeriod.DisplayDate.Year == provTaxYear.EndDate.Year && taxPeriod.DisplayDate.Month == provTaxYear.EndDate.Month)
                                taxPeriodCell.View = onEdgeView;
                            else
                                taxPeriodCell.View = inBoundsView;
                            // With no icon the word is shown as plain text; otherwise it is drawn
                            // into the image in a colour contrasting with the chosen view's
                            // background.
                            if (displayBitmap == null)
                            {
                                taxPeriodCell.Value = sectionDescription;
                            }
                            else
                            {
                                var textColor = new SolidBrush(GetMaxContrastTextColor(taxPeriodCell.View.BackColor));
                                taxPeriodCell.Image = CreateTextAndImageV2(sectionDescription, displayBitmap, textColor);
                            }

                            taxPeriodCell.ColumnSpan = columnSpan;
                            // The tooltip always ends with the payment due date of the period.
                            toolTip.AppendFormat("\nState: {0}\nCreated by: {1}", provHeader.StateName, provHeader.CreatingUser)
                                   .AppendWhen(() => provHeader.ReviewedUser != null, t => t.AppendFormat("\nReviewed by: {0}", provHeader.ReviewedUser))
                                   .AppendWhen(() => provHeader.ApprovalUser != null, t => t.AppendFormat("\nApproved by: {0}", provHeader.ApprovalUser))
                                   .AppendWhen(() => provHeader.StateName == "Needs Adjustments" && provHeader.OpenReviewComments == 0, t => t.AppendFormat("\nAll comments resolved by: {0}", provHeader.StateRollbackByName))
                                   .AppendFormat("\nPayment Due By: {0}", taxPeriod.PaymentDate.ToString("dd MMM yyyy"));
                            taxPeriodCell.ToolTipText = toolTip.ToString();
                            // Provisional tags carry the year and header but no TaxPeriod,
                            // Calculation or TaxYear.
                            taxPeriodCell.Tag = new CalcTag
                            {
                                Company = company,
                                Calculation = null,
                                ProvTaxYear = provTaxYear,
                                ProvHeader = provHeader
                            };
                            taxPeriodCell.AddController(_doubleClickController);
                            taxPeriodCell.AddController(_invalidateHeaderController);
                            // As with accrual cells, only the start column is assigned and the
                            // span covers the rest.
                            gOverview[currentRow, startColumn] = taxPeriodCell;
                        }
                    }

                    //add a placeholder for any periods that don't yet exist
                    for (var column = minimumColumnIndex; column < totalColumns; ++column)
                    {
                        if (gOverview[currentRow, column] != null)
                            continue;

                        if (currentRow % 2 == 0)
                        {
                            SourceGrid.Cells.Cell placeholderCell = new();
                            placeholderCell.View = nonCompanyRowBackground;
                            placeholderCell.AddController(_invalidateHeaderController);
                            gOverview[currentRow, column] = placeholderCell;
                        }
                        else
                        {
                            SourceGrid.Cells.Cell placeholderCell = new();
                            placeholderCell.View = defaultNonCompanyRowBackground;
                            placeholderCell.AddController(_invalidateHeaderController);
                            gOverview[currentRow, column] = placeholderCell;
                        }
                    }
                    // Added once for the provisional row, after all provisional years are placed.
                    CompanyRowHeaderCells[companyHeader].Add(currentRow);
                    ++currentRow;
                }

                if (hasTaxReturns)
                {
                    var trYears = _trYears[company.ID];
                    // The latest-ending tax return year, used only by the declutter check.
                    var lastYear = trYears.OrderBy(x => x.EndDate).LastOrDefault();

                    foreach (var taxReturnYear in trYears)
                    {
                        // Each return is one cell spanning its whole year, from start month to end
                        // month.
                        var startColumn = dateToColumn[taxReturnYear.StartDate.ToString("MMM yyyy")];
                        var endColumn = dateToColumn[taxReturnYear.EndDate.ToString("MMM yyyy")];
                        if (endColumn > furthestRightColumn)
                            furthestRightColumn = endColumn;
                        var columnSpan = endColumn - startColumn + 1;
                        Bitmap displayBitmap = null;
                        IView innerView = null;

                        SourceGrid.Cells.Cell trCell = new();

                        // Build the tooltip content
                        var toolTip = new StringBuilder()
                            .AppendFormat("{0}: {1} - {2}", taxReturnYear.Description,
                                taxReturnYear.StartDate.ToString("dd MMM yyyy"),
                                taxReturnYear.EndDate.ToString("dd MMM yyyy"));

                        // Add a mouse-over event to the cell to add the highlighting
                        var customEvents1 = new CustomEvents();
                        customEvents1.MouseEnter += MyCustomEventsOnMouseEnter;
                        customEvents1.MouseLeave += MyCustomEventsOnMouseLeave;
                        trCell.AddController(customEvents1);
                        // States map to icons as listed; every view assigned is a right-side
                        // variant since each cell ends at its year end.
                        switch (taxReturnYear.StateName)
                        {
                            case "New":
                                {
                                    displayBitmap = _newBitmap;
                                    innerView = newTaxReturnViewRightSide;
                                    break;
                                }
                            case "Review Requested":
                                {
                                    displayBitmap = _reviewRequestedBitmap;
                                    innerView = newTaxReturnViewRightSide;
                                    break;
                                }
                            case "Approval Requested":
                                {
                                    displayBitmap = _approvalRequestedBitmap;
                                    innerView = newTaxReturnViewRightSide;
                                    break;
                                }
                            case "Needs Adjustments":
                                {
                                    displayBitmap = NeedsAdjustmentsBitmap;
                                    innerView = needsAdjustmentTaxYearViewRightBound;
                                    break;
                                }
                            case "Reviewed":
                                {
                                    displayBitmap = _reviewedBitmap;
                                    innerView = approvedTaxReturnViewRightSide;
                                    break;
                                }
                            case "Approved":
                                {
                                    displayBitmap = _approvedBitmap;
                                    innerView = approvedTaxReturnViewRightSide;
                                    break;
                                }
                            case "Audited":
                                {
                                    displayBitmap = _approvalRequestedBitmap;
                                    innerView = approvedTaxReturnViewRightSide;
                                    break;
                                }
                            case "Locked":
                                {
                                    displayBitmap = _lockedBitmap;
                                    innerView = needsAdjustmentTaxYearViewRightBound;
                                    break;
                                }
                            default:
                                displayBitmap = NeedsAdjustmentsBitmap;
                                innerView = needsAdjustmentTaxYearViewRightBound;
                                break;
                        }

                        var sectionDescription = taxReturnYear.Description;
                        // Open comment counts are appended in parentheses. For example, "2024"
                        // with 2 open comments becomes "2024 (2)".
                        if (taxReturnYear.OpenReviewComments > 0)
                        {
                            sectionDescription = string.Format("{0} ({1})", sectionDescription, taxReturnYear.OpenReviewComments);
                        }

                        // The icon is removed only when the text is empty, the return is Approved,
                        // declutter is on, and this is not the latest return year.
                        if (sectionDescription.Length == 0 && taxReturnYear.StateName == "Approved" && _declutter && lastYear != null && taxReturnYear != lastYear)
                        {
                            displayBitmap = null;
                        }

                        // The view is set before the image is built because the text colour is
                        // derived from the view's BackColor.
                        trCell.View = innerView;
                        if (displayBitmap == null)
                        {
                            trCell.Value = sectionDescription;
                        }
                        else
                        {
                            var textColor = new SolidBrush(GetMaxContrastTextColor(trCell.View.BackColor));
                            trCell.Image = CreateTextAndImageV2(sectionDescription, displayBitmap, textColor);
                        }

                        trCell.ColumnSpan = columnSpan;
                        // Most tooltip lines are shown only while the return is InProgress; the
                        // state, creator and resolved-comments lines are not gated that way.
                        var taxReturnData = taxReturnYear;
                        toolTip.AppendFormat("\nState: {0}\nCreated by: {1}",
                                    taxReturnYear.StateName, taxReturnYear.CreatingUser)
                            .AppendWhen(() => taxReturnYear.DelayReasonID > 0 && taxReturnData.InProgress, t => t.AppendFormat("\nDelay Reason: {0}", taxReturnYear.DelayReason.Description))
                            .AppendWhen(() => taxReturnYear.ExpectedPaymentDate is not null && taxReturnData.InProgress, t => t.AppendFormat("\nExpected Payment Date: {0:dd MMM yyyy}", taxReturnYear.ExpectedPaymentDate.Value))
                            .AppendWhen(() => taxReturnYear.ApprovedPaymentDate is not null && taxReturnData.InProgress, t => t.AppendFormat("\nApproved Payment Date: {0:dd MMM yyyy}", taxReturnYear.ApprovedPaymentDate.Value))
                            .AppendWhen(() => taxReturnYear.ReviewedUser != null && taxReturnData.InProgress, t => t.AppendFormat("\nReviewed by: {0}", taxReturnYear.ReviewedUser))
                            .AppendWhen(() => taxReturnYear.ApprovalUser != null && taxReturnData.InProgress, t => t.AppendFormat("\nApproved by: {0}", taxReturnYear.ApprovalUser))
                            .AppendWhen(() => taxReturnYear.StateName == "Needs Adjustments" && taxReturnYear.OpenReviewComments == 0, t => t.AppendFormat("\nReview comments resolved by: {0}", taxReturnYear.StateRollbackByName));

                        trCell.ToolTipText = toolTip.ToString();
                        // Tax return tags carry only the company and the return year.
                        trCell.Tag = new CalcTag
                        {
                            Company = company,
                            Calculation = null,
                            ProvTaxYear = null,
                            ProvHeader = null,
                            TaxReturnYear = taxReturnYear
                        };
                        trCell.AddController(_doubleClickController);
                        trCell.AddController(_invalidateHeaderController);

                        gOverview[currentRow, startColumn] = trCell;
                    }

                    //add a placeholder for any periods that don't yet exist
                    for (var column = minimumColumnIndex; column < totalColumns; ++column)
                    {
                        if (gOverview[currentRow, column] != null)
                            continue;

                        if (currentRow % 2 == 0)
                        {
                            SourceGrid.Cells.Cell placeholderCell = new();
                            placeholderCell.View = nonCompanyRowBackground;
                            placeholderCell.AddController(_invalidateHeaderController);
                            gOverview[currentRow, column] = placeholderCell;
                        }
                        else
                        {
                            SourceGrid.Cells.Cell placeholderCell = new();
                            placeholderCell.View = defaultNonCompanyRowBackground;
                            placeholderCell.AddController(_invalidateHeaderController);
                            gOverview[currentRow, column] = placeholderCell;
                        }
                    }
                    // One row per company for all its return years.
                    CompanyRowHeaderCells[companyHeader].Add(currentRow);
                    ++currentRow;
                }

                if (hasCarbonTax)
                {
                    // Repeats the lookup used for hasCarbonTax and flattens the periods of all
                    // linked company years.
                    var carbonTaxPeriods = _dataProviderData
                        .SelectMany(x => x.Companies)
                        .SingleOrDefault(carbonCompany => carbonCompany is { AssociatedCompanyId: not null, AssociatedDataBaseName: not null } && carbonCompany.AssociatedDataBaseName == company.DbName)
                        ?.CompanyYears
                        .SelectMany(year => year.Periods);

                    if (carbonTaxPeriods != null)
                    {
                        foreach (var taxPeriod in carbonTaxPeriods)
                        {
                            // Periods whose start or end month is outside the visible range are
                            // skipped rather than throwing.
                            if (!dateToColumn.TryGetValue(taxPeriod.StartDate.ToString("MMM yyyy"), out var startColumn))
                                continue;
                            if (!dateToColumn.TryGetValue(taxPeriod.EndDate.ToString("MMM yyyy"), out var endColumn))
                                continue;
                            SourceGrid.Cells.Cell taxPeriodCell = new();
                            var columnSpan = endColumn - startColumn + 1;
                            // The right-side border marks periods ending in December, not a
                            // tax-year end as in the other sections.
                            taxPeriodCell.View = taxPeriod.EndDate.Month == 12 ? newCarbonXViewRightSide : newCarbonXView;
                            taxPeriodCell.Tag = new CalcTag { Company = company, CarbonTaxPeriod = taxPeriod };
                            var toolTip = new StringBuilder();
                            toolTip.AppendFormat("{0}: {1} - {2}", $"CarbonTaX - {taxPeriod.Description}", taxPeriod.StartDate.ToString("dd MMM yyyy"), taxPeriod.EndDate.ToString("dd MMM yyyy"));
                            taxPeriodCell.ToolTipText = toolTip.ToString();
                            taxPeriodCell.ColumnSpan = columnSpan;
                            gOverview[currentRow, startColumn] = taxPeriodCell;
                            
                            // The cell image holds only the "Carbon Tax" text, drawn in a colour
                            // that contrasts with the carbon colour; no state icon is used.
                            taxPeriodCell.Image = CreateTextAndImageV2("Carbon Tax", null, new SolidBrush(GetMaxContrastTextColor(_newCarbonTaxColor)));
                            
                            // Carbon cells get only the double-click controller, with no hover
                            // events or header-invalidation controller.
                            taxPeriodCell.AddController(_doubleClickController);
                        }

                    }
                    //add a placeholder for any periods that don't yet exist
                    for (var column = minimumColumnIndex; column < totalColumns; ++column)
                    {
                        if (gOverview[currentRow, column] != null)
                            continue;

                        if (currentRow % 2 == 0)
                        {
                            SourceGrid.Cells.Cell placeholderCell = new();
                            placeholderCell.View = nonCompanyRowBackground;
                            placeholderCell.AddController(_invalidateHeaderController);
                            gOverview[currentRow, column] = placeholderCell;
                        }
                        else
                        {
                            SourceGrid.Cells.Cell placeholderCell = new();
                            placeholderCell.View = defaultNonCompanyRowBackground;
                            placeholderCell.AddController(_invalidateHeaderController);
                            gOverview[currentRow, column] = placeholderCell;
                        }
                    }
                    CompanyRowHeaderCells[companyHeader].Add(currentRow);
                    ++currentRow;
                }
                
                //if there's no periods at all
                if (!hasTaxYears && !hasCarbonTax && !hasProvTaxYears && !hasTaxReturns)
                {
                    // A company with no sections still gets one background row, matching the
                    // minimum RowSpan of 1 on its header.
                    for (var column = minimumColumnIndex; column < totalColumns; ++column)
                    {
                        if (gOverview[currentRow, column] != null)
                            continue;

                        if (currentRow % 2 == 0)
                        {
                            SourceGrid.Cells.Cell placeholderCell = new();
                            placeholderCell.View = nonCompanyRowBackground;
                            placeholderCell.AddController(_invalidateHeaderController);
                            gOverview[currentRow, column] = placeholderCell;
                        }
                        else
                        {
                            SourceGrid.Cells.Cell placeholderCell = new();
                            placeholderCell.View = defaultNonCompanyRowBackground;
                            placeholderCell.AddController(_invalidateHeaderController);
                            gOverview[currentRow, column] = placeholderCell;
                        }
                    }
                    CompanyRowHeaderCells[companyHeader].Add(currentRow);
                    ++currentRow;
                }
            }

            // Row 0 and the month header row stay fixed while scrolling, as do the hidden column,
            // the company column and the last-period column.
            gOverview.FixedRows = 2;
            gOverview.FixedColumns = 3;

            //We don't want everything to look like headers
            for (var row = 2; row < gOverview.Rows.Count; ++row)
            {
                for (var column = 3; column < gOverview.Columns.Count; ++column)
                {
                    // Views are shared objects, so setting View.Border here changes every cell
                    // using that view. Only views whose border is neither the year-end border nor
                    // "no border" are reset to the default border.
                    var currentBorder = (RectangleBorder)gOverview[row, column].View.Border;
                    if (currentBorder != _financialYearEndBorder && currentBorder != _noBorder)
                    {
                        gOverview[row, column].View.Border = _defaultBorder;
                    }

                    // Month column widths and data row heights come from the overview settings and
                    // are reapplied on each rebuild.
                    gOverview.Columns[column].MinimalWidth = _overviewSettings.ColumnWidth;
                }
                gOverview.Rows[row].Height = _overviewSettings.RowHeight;
            }
            // Row 0 and column 0 exist but are hidden by giving them zero size.
            gOverview.Rows[0].Height = 0;
            gOverview.Columns[0].Width = 0;
            // The last-period column can be hidden by a setting; its cells are still built.
            gOverview.Columns[2].Visible = !_overviewSettings.HideMonthColumn;

            #endregion

            #region Period Descriptions
            // Runs after every company name is placed so the width fits the final header texts.
            ResizeCompanyColumn();
            #endregion                

            #region Forced newest tab focus
            // The main window's active document is captured here and re-activated after focusing
            // the grid, so focusing a cell does not leave a different document active.
            var activeDocument = Program.MainTCForm.tvMain.ActiveDocument;

            Program.MainTCForm.tvMain.BeginUpdate();
            try
            {
                // With no remembered company, focus goes to row 2, the first company row.
                if (_lastRowSelected == -1)
                    _lastRowSelected = 2;
                if (furthestRightColumn == -1)
                    furthestRightColumn = gOverview.ColumnsCount - 1;
                // The focused cell is the remembered company's first row at the rightmost filled
                // column. For example, if the latest period ends in column 20, the view lands
                // there.
                var autoFocusPosition = new Position(_lastRowSelected, furthestRightColumn);
                gOverview.Selection.Focus(autoFocusPosition, true);
                gOverview.Selection.SelectCell(autoFocusPosition, true);
                gOverview.Invalidate();
            }
            finally
            {
                Program.MainTCForm.tvMain.EndUpdate();
            }

            Program.MainTCForm.tvMain.Controller.Activate(activeDocument);
            #endregion
        }
        finally
        {
            // Runs on every exit, including the early returns. Any non-empty search text is
            // reapplied so a rebuilt grid keeps the current company filter.
            gOverview.ResumeLayout();
            if (SearchCompanyTextEdit.EditValue != null && SearchCompanyTextEdit.EditValue.ToString()!.Length > 0)
            {
                UpdateFilterResult(SearchCompanyTextEdit.EditValue.ToString());
            }
        }
    }
}
