/*
 * Provides a bottom status bar for derived data controls: a free-text status caption, a workbook
 * save-state label, a refresh button, hidden log and issues buttons, and a dropdown that
 * summarises selected numbers. Selected cells from a WinForms grid, a SpreadsheetGear range or a
 * DevExpress spreadsheet range are reduced to a List<object> of decimals or doubles. That list
 * goes to SetNumOp(List<object>), which computes a sum, difference, product and quotient and
 * stores each result in the Tag of one of four buttons. Clicking one of those buttons copies its
 * Tag to the clipboard through CopyNumericValue. The lock text from ThisLock becomes the status
 * caption after every base ProcessUpdateLocalData, and the save-state label is recomputed on Enter
 * and on each RefreshForm.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml.XPath;
using DevExpress.Spreadsheet;
using DevExpress.XtraBars;
using DevExpress.XtraEditors.Repository;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Events;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Client.Helpers.Objects;
using RenveFen.Data;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using static RenveFen.Utilities.Extensions.StringExtensions;

namespace RenveFen.Client.UserControls.Base
{
    /// <summary>
    /// Adds a status bar on top of XmlDataControl. Derived controls drive it through the protected
    /// SetStatus, SetNumOp and Toggle* methods rather than touching the bar items directly.
    /// </summary>
    public class StatusControl : XmlDataControl
    {
        /// <summary>
        /// One logger shared by every instance. Each method writes a trace entry on entry, and most
        /// log and rethrow any exception they catch.
        /// </summary>
        private static readonly LoggerAdapter _logger = LogManagerAdapter.GetLogger(typeof(StatusControl));

        /// <summary>
        /// Container that owns bmStatus and the other designer components. Dispose releases it, so
        /// anything created with this container is disposed along with the control.
        /// </summary>
        private IContainer components;
        private BarManager bmStatus;
        private BarDockControl barDockControlTop;
        private BarDockControl barDockControlBottom;
        private BarDockControl barDockControlLeft;
        private BarDockControl barDockControlRight;
        private RepositoryItemProgressBar repositoryItemProgressBar1;
        private RepositoryItemComboBox repositoryItemComboBox1;
        /// <summary>
        /// Dropdown on the right of the bar whose caption shows the "Sum" and "Diff" summary. Its
        /// four child buttons hold the individual results.
        /// </summary>
        private BarSubItem btnNumOp;
        private Bar barStatus;
        /// <summary>
        /// Progress editor item that starts hidden. Nothing here makes it visible.
        /// </summary>
        private BarEditItem barProgress;
        private BarButtonItem btnRefresh;
        private BarButtonItem btnAdd;
        private BarButtonItem btnSubtract;
        private BarButtonItem btnMultiply;
        private BarButtonItem btnDivide;
        /// <summary>
        /// Spring-sized caption that fills the free width of the bar. It is written only through
        /// SetStatus and read through GetStatus.
        /// </summary>
        private BarStaticItem bsStatus;
        /// <summary>
        /// Coloured label for the workbook save state. It starts hidden and is shown or restyled
        /// only by UpdateWorkbookSaveStatus and ShowStatusWorkbookNotModified.
        /// </summary>
        private BarStaticItem WorkbookStatusLabel;
        private BarButtonItem ShowEventLogButton;
        private BarButtonItem ShowIssuesButton;

        public StatusControl()
        {
            // Builds the bar and wires the click, Load and Enter handlers. Every bar field is null
            // until this runs.
            InitializeComponent();
        }

        /// <summary>
        /// Shows or hides the Log and Issues buttons together; there is no way here to show only
        /// one of them. Both start hidden, so a caller must pass true before they appear.
        /// </summary>
        public void ShowWorkbookLogButton(bool showWorkbookLogButton)
        {
            _logger.Trace();
            try
            {
                if (showWorkbookLogButton)
                {
                    ShowEventLogButton.Visibility = BarItemVisibility.Always;
                    ShowIssuesButton.Visibility = BarItemVisibility.Always;
                }
                else
                {
                    ShowEventLogButton.Visibility = BarItemVisibility.Never;
                    ShowIssuesButton.Visibility = BarItemVisibility.Never;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                throw;
            }
        }

        // This is still needed for other inheriting forms
        public void OpenEventLog()
        {
            _logger.Trace();
            try
            {
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                throw;
            }
        }

        // This is still needed for other inheriting forms
        public void HideEventLog()
        {
            _logger.Trace();
            try
            {
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                throw;
            }
        }

        /// <summary>
        /// Announces a change of selected calculation so other windows can follow it. It builds a
        /// RefreshData tagged "WindowFocusChanged" that carries the calculation type and the
        /// calculation ID as a string, and passes it to Program.DoRefresh.
        /// </summary>
        private void StatusControl_GotFocus(object sender, EventArgs e)
        {
            _logger.Trace("{$sender}{$e}", new { sender }, new { e }).Debug();
            try
            {
                var refreshData = new RefreshData("WindowFocusChanged") { "SELECTED-CALCID-CHANGED", { "CalculationType", CalculationType } };
                refreshData.Add("CalculationID", CalculationID.ToString());
                Program.DoRefresh(refreshData);
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                throw;
            }
        }

        /// <summary>
        /// Lets the base class process the XML first, then rewrites the status caption from the
        /// lock state. The returned dictionary always comes from the base call.
        /// </summary>
        protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
        {
            _logger.Trace("{$data}", new { data }).Debug();
            try
            {
                var output = base.ProcessUpdateLocalData(data);

                // Status formatting has its own try block. A bad lock string is reported through
                // Program.HandleError at medium severity and the base result is still returned,
                // instead of the whole update failing.
                try
                {
                    // If there is no lock object or no lock text, the caption is cleared.
                    // Otherwise an old lock message would stay on screen.
                    if (ThisLock is null || string.IsNullOrEmpty(ThisLock.LockInfo))
                    {
                        SetStatus(string.Empty);
                    }
                    else
                    {
                        string s = ThisLock.LockInfo;
                        // An ItemID of -1 selects one of the two read-only captions, and isReviwer
                        // picks which one. Only a lock with a real item ID reaches the expiry
                        // formatting below.
                        if (ThisLock.ItemID == -1L && ThisLock.isReviwer == true)
                        {
                            SetStatus("Approve or Reject — View Only Permissions");
                        }
                        else if (ThisLock.ItemID == -1L)
                        {
                            SetStatus("View Only");
                        }
                        else
                        {
                            // Keeps LockInfo up to and including "Expires: ", which is nine
                            // characters, hence the + 9. The server's expiry text is then replaced
                            // by LockExpiry converted to local time, as in "Locked ... Expires: "
                            // + "5-Mar-2024 14:30" + ")". The closing bracket is added back
                            // because the substring drops it.
                            string trimmedStatus = ThisLock.LockInfo.Substring(0, ThisLock.LockInfo.IndexOf("Expires: ") + 9);
                            var ExpiryDateTime = ThisLock.LockExpiry.ToLocalTime();
                            SetStatus(trimmedStatus + ExpiryDateTime.ToString("d-MMM-yyyy HH:mm") + ")");
                        }
                    }
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex, Program.Severity.Medium);
                }

                return output;
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                throw;
            }
        }

        /// <summary>
        /// Click handlers report errors through Program.HandleError instead of rethrowing. A
        /// failure in a bar button therefore doesn't escape into the DevExpress event loop.
        /// </summary>
        private void btnRefresh_ItemClick(object sender, ItemClickEventArgs e)
        {
            _logger.Trace("{$sender}{$e}", new { sender }, new { e }).Debug();
            try
            {
                DoRefresh();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void btnAdd_ItemClick(object sender, ItemClickEventArgs e)
        {
            _logger.Trace("{$sender}{$e}", new { sender }, new { e }).Debug();
            try
            {
                // btnAdd's Tag holds the last computed sum, or null when none is available.
                CopyNumericValue(btnAdd);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void btnSubtract_ItemClick(object sender, ItemClickEventArgs e)
        {
            _logger.Trace("{$sender}{$e}", new { sender }, new { e }).Debug();
            try
            {
                CopyNumericValue(btnSubtract);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void btnMultiply_ItemClick(object sender, ItemClickEventArgs e)
        {
            _logger.Trace("{$sender}{$e}", new { sender }, new { e }).Debug();
            try
            {
                CopyNumericValue(btnMultiply);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        private void btnDivide_ItemClick(object sender, ItemClickEventArgs e)
        {
            _logger.Trace("{$sender}{$e}", new { sender }, new { e }).Debug();
            try
            {
                CopyNumericValue(btnDivide);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Copies the value behind a result button to the clipboard. A null Tag copies nothing. A
        /// decimal or double Tag is formatted with NumberFormat in the invariant culture, so the
        /// copied text doesn't depend on the user's locale. A Tag of any other type copies "0".
        /// Boxing a non-null decimal? gives a boxed decimal, so the nullable results stored by
        /// SetNumOp pass the decimal test.
        /// </summary>
        private void CopyNumericValue(BarItem item)
        {
            _logger.Trace("{$item}", new { item }).Debug();
            try
            {
                if (item.Tag is object)
                {
                    string s = "0";
                    if (item.Tag is decimal)
                    {
                        var d = (decimal) item.Tag;
                        s = d.ToString(NumberFormat, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    else if (item.Tag is double)
                    {
                        var d = (double) item.Tag;
                        s = d.ToString(NumberFormat, System.Globalization.CultureInfo.InvariantCulture);
                    }

                    Clipboard.SetText(s);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                throw;
            }
        }

        /// <summary>
        /// Collects the selected cells of a WinForms grid whose value is a decimal. Other values
        /// are skipped, so a selection with no decimals gives an empty list and the summary is
        /// hidden.
        /// </summary>
        private static List<object> GetCellValues(DataGridView grid)
        {
            _logger.Trace("{$grid}", new { grid }).Debug();
            try
            {
                var output = new List<object>();

                // Go through each selected cell.
                foreach (DataGridViewCell cell in grid.SelectedCells)
                {
                    object value = cell.Value;

                    // If the cell has a value of type decimal, add it to the output list.
                    if (value is decimal)
                    {
                        decimal tmp = (decimal) value;
                        output.Add(tmp);
                    }
                }

                return output;
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                throw;
            }
        }

        /// <summary>
        /// Collects the numeric values of a DevExpress range as doubles taken from NumericValue. An
        /// empty range, or one with more than 10000 existing cells, gives an empty list so that
        /// large selections are never iterated.
        /// </summary>
        private static List<object> GetCellValuesDevX(DevExpress.Spreadsheet.CellRange range)
        {
            _logger.Trace("{$range}", new { range }).Debug();
            try
            {
                // Any failure while reading cells returns a one-item list holding an error string.
                // SetNumOp(List<object>) recognises a single string and shows it as the dropdown
                // caption instead of numbers.
                try
                {
                    var output = new List<object>();

                    // Skip processing if there are no existing cells or too many existing cells.
                    if (!range.ExistingCells.Any() || range.ExistingCells.Count() > 10000)
                    {
                        return output;
                    }

                    // Go through each existing cell.
                    foreach (Cell cell in range.ExistingCells)
                    {
                        // Ignore cells that contain a non-numeric value.
                        if (cell.Value != null && cell.Value.IsNumeric == true)
                        {
                            output.Add(cell.Value.NumericValue);
                        }
                    }

                    return output;
                }
                catch (Exception)
                {
                    return new List<object>() {"Error getting values"};
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                throw;
            }
        }

        /// <summary>
        /// Returns whatever the status caption currently shows, including text set by
        /// ProcessUpdateLocalData from the lock.
        /// </summary>
        protected string GetStatus()
        {
            _logger.Trace().Debug();
            try
            {
                return bsStatus.Caption;
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                throw;
            }
        }

        protected void SetStatus(string status)
        {
            _logger.Trace("{$status}", new { status }).Debug();
            try
            {
                bsStatus.Caption = status;
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                throw;
            }
        }

        /// <summary>
        /// Passing true hides the refresh button. Any other value shows it.
        /// </summary>
        protected void ToggleRefreshVisibility(bool hide)
        {
            _logger.Trace("{$hide}", new { hide }).Debug();
            try
            {
                btnRefresh.Visibility = hide is true ? BarItemVisibility.Never : BarItemVisibility.Always;
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                throw;
            }
        }

        /// <summary>
        /// Passing true hides the whole summary dropdown. The next SetNumOp(List&lt;object&gt;)
        /// call sets its visibility again, so this only lasts until the selection summary is
        /// recomputed.
        /// </summary>
        protected void ToggleNumOpVisibility(bool hide)
        {
            _logger.Trace("{$hide}", new { hide }).Debug();
            try
            {
                btnNumOp.Visibility = hide is true ? BarItemVisibility.Never : BarItemVisibility.Always;
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                throw;
            }
        }

        /// <summary>
        /// Shows plain text in the summary dropdown and hides all four result buttons. An empty or
        /// null text also hides the dropdown. Enabled and Tag are left untouched here; the list
        /// overload clears them before it calls this.
        /// </summary>
        protected void SetNumOp(string sum)
        {
            _logger.Trace("{$sum}", new { sum }).Debug();
            try
            {
                btnNumOp.Caption = sum;
                if (string.IsNullOrEmpty(sum))
                {
                    btnNumOp.Visibility = BarItemVisibility.Never;
                }

                btnAdd.Visibility = BarItemVisibility.Never;
                btnSubtract.Visibility = BarItemVisibility.Never;
                btnMultiply.Visibility = BarItemVisibility.Never;
                btnDivide.Visibility = BarItemVisibility.Never;
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                throw;
            }
        }

        /// <summary>
        /// Summarises a selection of numbers. Every value is treated as the type of the first one,
        /// decimal or double. Sum runs from the first value forwards. Difference, product and
        /// quotient run from the last value backwards, each starting from that last value. For [10,
        /// 3, 2]: sum 15, difference 2 - 3 - 10 = -11, product 60, quotient 2 / 3 / 10 ≈ 0.0667.
        /// The results become button captions and Tags, and the dropdown caption shows "Sum: 15
        /// Diff: -11".
        /// </summary>
        protected void SetNumOp(List<object> values)
        {
            _logger.Trace("{$values}", new { values }).Debug();
            try
            {
                try
                {
                    // All items are reset first. Any early return below then leaves no stale
                    // result, caption or copyable Tag from the previous selection.
                    btnNumOp.Visibility = BarItemVisibility.Never;

                    // Add
                    btnAdd.Visibility = BarItemVisibility.Never;
                    btnAdd.Enabled = false;
                    btnAdd.Caption = string.Empty;
                    btnAdd.Tag = null;

                    // Subtract
                    btnSubtract.Visibility = BarItemVisibility.Never;
                    btnSubtract.Enabled = false;
                    btnSubtract.Caption = string.Empty;
                    btnSubtract.Tag = null;

                    // Multiply
                    btnMultiply.Visibility = BarItemVisibility.Never;
                    btnMultiply.Enabled = false;
                    btnMultiply.Caption = string.Empty;
                    btnMultiply.Tag = null;

                    // Divide
                    btnDivide.Visibility = BarItemVisibility.Never;
                    btnDivide.Enabled = false;
                    btnDivide.Caption = string.Empty;
                    btnDivide.Tag = null;

                    // An empty list hides the dropdown. A single string, such as the error text
                    // from GetCellValuesDevX, is shown as the caption with no buttons.
                    if (values.Count == 0)
                    {
                        SetNumOp(string.Empty);
                        return;
                    }
                    else if (values.Count == 1 && values[0] is string stringValue)
                    {
                        SetNumOp(stringValue);
                        return;
                    }

                    // The first value fixes the arithmetic type. A later value of the other type
                    // fails its cast, which is not an OverflowException, so it falls to the outer
                    // catch and Program.HandleError.
                    bool isDecimal = values[0] is decimal;
                    bool sumOverflow = false;

                    // Sum Calcs
                    decimal decSumTotal = 0;
                    double dblSumTotal = 0;

                    // Only decimal arithmetic throws OverflowException. Double sums run to
                    // infinity instead of throwing, so for doubles the overflow flags stay false
                    // and an infinite result can be shown.
                    foreach (var value in values)
                    {
                        try
                        {
                            if (isDecimal)
                            {
                                decSumTotal += (decimal) value;
                            }
                            else
                            {
                                dblSumTotal += (double) value;
                            }
                        }
                        catch (OverflowException)
                        {
                            sumOverflow = true;
                            // After an overflow the partial sum is meaningless, so the loop stops.
                            // The add button then shows the overflow message instead of a number.
                            break;
                        }
                    }

                    // Subtract Calcs
                    bool subtractOverflow = false;
                    // The nullable totals mark "no operand yet". The first value seen, which is
                    // the last in the list, becomes the starting operand instead of being combined
                    // with zero or one.
                    decimal? decSubtractTotal = null;
                    double? dblSubtractTotal = null;

                    // Multiply Calcs
                    bool multiplyOverflow = false;
                    decimal? decMultiplyTotal = null;
                    double? dblMultiplyTotal = null;

                    // Divide Calcs
                    bool divideOverflow = false;
                    decimal? decDivideTotal = null;
                    double? dblDivideTotal = null;
                    bool divideByZero = false;

                    // Go in reverse.
                    for (int i = values.Count - 1; i >= 0; i--)
                    {
                        object value = values[i];

                        // Subtract
                        if (subtractOverflow is false)
                        {
                            try
                            {
                                if (isDecimal)
                                {
                                    if (decSubtractTotal == null)
                                    {
                                        decSubtractTotal = (decimal) value;
                                    }
                                    else
                                    {
                                        decSubtractTotal -= (decimal) value;
                                    }
                                }
                                else
                                {
                                    if (dblSubtractTotal == null)
                                    {
                                        dblSubtractTotal = (double) value;
                                    }
                                    else
                                    {
                                        dblSubtractTotal -= (double) value;
                                    }
                                }
                            }
                            catch (OverflowException)
                            {
                                subtractOverflow = true;
                            }
                        }

                        // Multiply
                        if (multiplyOverflow is false)
                        {
                            try
                            {
                                if (isDecimal)
                                {
                                    // The decimal product parses each value's text with
                                    // CompleteTryParse instead of casting it. If a value can't be
                                    // parsed, the user is told through feedbackMessages and the
                                    // method returns with every item still reset and hidden.
                                    if (decMultiplyTotal == null && RenveFen.Utilities.Extensions.StringExtensions.CompleteTryParse(value.ToString(), out decimal? tmp))
                                    {
                                        decMultiplyTotal = tmp.Value;
                                    }
                                    else if (RenveFen.Utilities.Extensions.StringExtensions.CompleteTryParse(value.ToString(), out decimal? tmp2))
                                    {
                                        decMultiplyTotal *= tmp2.Value;
                                    }
                                    else
                                    {
                                        feedbackMessages.FeedbackToUser(value.ToString());
                                        return;
                                    }
                                }
                                else
                                {
                                    if (dblMultiplyTotal == null)
                                    {
                                        dblMultiplyTotal = (double) value;
                                    }
                                    else
                                    {
                                        dblMultiplyTotal *= (double) value;
                                    }
                                }
                            }
                            catch (OverflowException)
                            {
                                multiplyOverflow = true;
                            }
                        }

                        // Divide
                        if (divideOverflow is false)
                        {
                            try
                            {
                                if (isDecimal)
                                {
                                    if (decDivideTotal == null)
                                    {
                                        decDivideTotal = (decimal) value;
                                    }
                                    else if (divideByZero is false)
                                    {
                                        // Decimal division by zero throws DivideByZeroException,
                                        // which the OverflowException catch would not handle. That
                                        // is why zero is tested explicitly before dividing.
                                        if ((decimal) value == 0)
                                        {
                                            divideByZero = true;
                                        }
                                        else
                                        {
                                            decDivideTotal /= (decimal) value;
                                        }
                                    }
                                }
                                else
                                {
                                    if (dblDivideTotal == null)
                                    {
                                        dblDivideTotal = (double) value;
                                    }
                                    else if (divideByZero is false)
                                    {
                                        // For doubles, any divisor within 1e-15 of zero counts as
                                        // zero. This avoids showing the huge or infinite quotients
                                        // that dividing by a tiny number would give.
                                        if (Math.Abs((double) value) < 1e-15)
                                        {
                                            divideByZero = true;
                                        }
                                        else
                                        {
                                            dblDivideTotal /= (double) value;
                                        }
                                    }
                                }
                            }
                            catch (OverflowException)
                            {
                                divideOverflow = true;
                            }
                        }
                    }

                    if (values.Count == 0)
                    {
                        SetNumOp(string.Empty);
                        return;
                    }

                    // Sum
                    if (sumOverflow is false)
                    {
                        if (isDecimal)
                        {
                            btnAdd.Caption = decSumTotal.ToString(NumberFormat, System.Globalization.CultureInfo.InvariantCulture);
                            btnAdd.Tag = decSumTotal;
                        }
                        else
                        {
                            btnAdd.Caption = dblSumTotal.ToString(NumberFormat, System.Globalization.CultureInfo.InvariantCulture);
                            btnAdd.Tag = dblSumTotal;
                        }

                        btnAdd.Enabled = true;
                    }
                    else
                    {
                        btnAdd.Caption = "Value too large/small";
                    }

                    btnNumOp.Visibility = BarItemVisibility.Always;
                    btnAdd.Visibility = BarItemVisibility.Always;

                    // Make sure there are at least 2 values, or there would not be anything to do with more than 1 value.
                    if (values.Count >= 2)
                    {
                        // Subtract Stuff
                        if (subtractOverflow is false)
                        {
                            if (isDecimal)
                            {
                                btnSubtract.Caption = decSubtractTotal.Value.ToString(NumberFormat, System.Globalization.CultureInfo.InvariantCulture);
                                btnSubtract.Tag = decSubtractTotal;
                            }
                            else
                            {
                                btnSubtract.Caption = dblSubtractTotal.Value.ToString(NumberFormat, System.Globalization.CultureInfo.InvariantCulture);
                                btnSubtract.Tag = dblSubtractTotal;
                            }

                            btnSubtract.Enabled = true;
                        }
                        else
                        {
                            btnSubtract.Caption = "Value too large/small";
                        }

                        btnSubtract.Visibility = BarItemVisibility.Always;

                        // Multiply Stuff
                        if (multiplyOverflow is false)
                        {
                            if (isDecimal)
                            {
                                btnMultiply.Caption = decMultiplyTotal.Value.ToString(NumberFormat, System.Globalization.CultureInfo.InvariantCulture);
                                btnMultiply.Tag = decMultiplyTotal;
                            }
                            else
                            {
                                btnMultiply.Caption = dblMultiplyTotal.Value.ToString(NumberFormat, System.Globalization.CultureInfo.InvariantCulture);
                                btnMultiply.Tag = dblMultiplyTotal;
                            }

                            btnMultiply.Enabled = true;
                        }
                        else
                        {
                            btnMultiply.Caption = "Value too large/small";
                        }

                        btnMultiply.Visibility = BarItemVisibility.Always;

                        // Divide Stuff
                        if (divideOverflow is false)
                        {
                            // Can only divide by non-zero values.
                            if (divideByZero is true)
                            {
                                btnDivide.Caption = "Divide by zero";
                            }
                            else if (decDivideTotal != null || dblDivideTotal != null)
                            {
                                if (isDecimal)
                                {
                                    btnDivide.Caption = decDivideTotal.Value.ToString(NumberFormat, System.Globalization.CultureInfo.InvariantCulture);
                                    btnDivide.Tag = decDivideTotal;
                                }
                                else
                                {
                                    btnDivide.Caption = dblDivideTotal.Value.ToString(NumberFormat, System.Globalization.CultureInfo.InvariantCulture);
                                    btnDivide.Tag = dblDivideTotal;
                                }

                                btnDivide.Enabled = true;
                            }
                        }
                        else
                        {
                            btnDivide.Caption = "Value too large/small";
                        }

                        btnDivide.Visibility = BarItemVisibility.Always;
                    }

                    // Builds the dropdown caption: "Sum: Err" or the formatted sum, then "   Diff:
                    // Err" or the formatted difference only when there are two or more values.
                    // Product and quotient appear only in the dropdown's buttons.
                    var sb = new System.Text.StringBuilder()
                            .AppendIfElse(() => sumOverflow is true,
                                          (sb2) => sb2.AppendFormat("Sum: Err"),
                                          (sb2) => isDecimal is true ? sb2.AppendFormat("Sum: {0}", decSumTotal.ToString(NumberFormat, System.Globalization.CultureInfo.InvariantCulture))
                                                                     : sb2.AppendFormat("Sum: {0}", dblSumTotal.ToString(NumberFormat, System.Globalization.CultureInfo.InvariantCulture))
                            )
                            .AppendWhen(() => values.Count >= 2,
                                        (sb2) => sb2.AppendIfElse(() => subtractOverflow is true,
                                                                  (sb3) => sb3.AppendFormat("   Diff: Err"),
                                                                  (sb3) => isDecimal is true ? sb3.AppendFormat("   Diff: {0}", decSubtractTotal.Value.ToString(NumberFormat, System.Globalization.CultureInfo.InvariantCulture))
                                                                                             : sb3.AppendFormat("   Diff: {0}", dblSubtractTotal.Value.ToString(NumberFormat, System.Globalization.CultureInfo.InvariantCulture))
                                        )
                            );
                    btnNumOp.Caption = sb.ToString();
                }
                catch (Exception ex)
                {
                    // Errors from the summary are reported through Program.HandleError and not
                    // rethrown. Selection-change callers keep running, but the items may be left
                    // in their reset, hidden state.
                    Program.HandleError(ex, Program.Severity.Medium);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                throw;
            }
        }

        /// <summary>
        /// Summarises only the decimal-valued selected cells of a WinForms grid.
        /// </summary>
        protected void SetNumOp(DataGridView grid)
        {
            _logger.Trace("{$grid}", new { grid }).Debug();
            try
            {
                SetNumOp(GetCellValues(grid));
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                throw;
            }
        }

        /// <summary>Shows the sum of the numeric cells of a SpreadsheetGear selection (the base workbook control's view).</summary>
        protected void SetNumOp(SpreadsheetGear.IRange cells)
        {
            _logger.Trace("{$cells}", new { cells }).Debug();
            try
            {
                var values = new List<object>();
                // Ranges of zero cells or more than 10000 cells give an empty list, which hides
                // the dropdown. Within that limit only cells holding a double are used, so text
                // and blanks are skipped.
                if (cells.CellCount > 0 && cells.CellCount <= 10000)
                {
                    foreach (SpreadsheetGear.IRange cell in cells)
                    {
                        if (cell.Value is double number)
                            values.Add(number);
                    }
                }
                SetNumOp(values);
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                throw;
            }
        }

        /// <summary>
        /// Summarises a DevExpress spreadsheet range. The cell limit and the error-string case are
        /// handled inside GetCellValuesDevX.
        /// </summary>
        protected void SetNumOp(CellRange cells)
        {
            _logger.Trace("{$cells}", new { cells }).Debug();
            try
            {
                SetNumOp(GetCellValuesDevX(cells));
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                throw;
            }
        }

        /// <summary>
        /// Recomputes the workbook save-state label for this control's calculation. Nothing happens
        /// without a calculation. If no workbook control is registered for the calculation ID, the
        /// label is styled as up to date. For a registered workbook the label depends on whether
        /// the workbook is editable, on this control's lock state and on IsModified. The map
        /// selector's message flag is set to true only when there are unsaved changes.
        /// </summary>
        public void UpdateWorkbookSaveStatus()
        {
            _logger.Trace().Debug();
            try
            {
                if (ThisCalculation is object)
                {
                    if (WorkbookManager.HasCalcRegistered(CalculationID))
                    {
                        var w = WorkbookManager.GetWorkbookControl(CalculationID);
                        if (w.ThisCalculation.Editable == true)
                        {
                            WorkbookStatusLabel.Visibility = BarItemVisibility.Always;
                            // Unsaved changes get red-on-yellow bold text and the next auto-save
                            // time from WorkbookManager. This case runs only while the registered
                            // workbook's calculation is editable.
                            if (w.wbMain.ActiveWorkbook.IsModified == true)
                            {
                                Font normalFont = new Font(SystemFonts.CaptionFont, FontStyle.Bold);
                                string labelString = $"Workbook has unsaved data. (Auto save @ {WorkbookManager.NextAutoSaveTimeString(CalculationID)})";

                                WorkbookStatusLabel.Caption = labelString;
                                WorkbookStatusLabel.ItemAppearance.Normal.BackColor = Color.Red;
                                WorkbookStatusLabel.ItemAppearance.Normal.ForeColor = Color.Yellow;
                                WorkbookStatusLabel.PaintStyle = BarItemPaintStyle.CaptionGlyph;
                                WorkbookStatusLabel.ItemAppearance.Normal.Font = normalFont;
                                CalculationMappingManager.SetMapSelectorStatusMessage(true);
                            }
                            else
                            {
                                ShowStatusWorkbookNotModified();
                                CalculationMappingManager.SetMapSelectorStatusMessage(false);
                            }
                        }
                        else if (ThisCalculation.StateID == (int) CalculationStateEnum.Locked)
                        {
                            WorkbookStatusLabel.Visibility = BarItemVisibility.Always;
                            Font normalFont = new Font(SystemFonts.CaptionFont, FontStyle.Bold);
                            WorkbookStatusLabel.Caption = "Calculation is locked";
                            WorkbookStatusLabel.ItemAppearance.Normal.BackColor = Color.LightGray;
                            WorkbookStatusLabel.ItemAppearance.Normal.ForeColor = Color.Black;
                            WorkbookStatusLabel.PaintStyle = BarItemPaintStyle.Caption;
                            WorkbookStatusLabel.ItemAppearance.Normal.Font = normalFont;
                        }
                        else
                        {
                            WorkbookStatusLabel.Visibility = BarItemVisibility.Never;
                            CalculationMappingManager.SetMapSelectorStatusMessage(false);
                        }
                    }
                    else
                    {
                        // The up-to-date styling here doesn't change Visibility. Since the label
                        // starts hidden, it appears only if an earlier call made it visible.
                        ShowStatusWorkbookNotModified();
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                throw;
            }
        }

        /// <summary>
        /// Applies the green "up to date" look with regular caption text. It leaves Visibility
        /// unchanged, so callers decide whether the label is shown.
        /// </summary>
        private void ShowStatusWorkbookNotModified()
        {
            _logger.Trace().Debug();
            try
            {
                Font normalFont = new Font(SystemFonts.CaptionFont, FontStyle.Regular);
                WorkbookStatusLabel.Caption = "Workbook is up to date.";

                WorkbookStatusLabel.ItemAppearance.Normal.BackColor = Color.Green;
                WorkbookStatusLabel.ItemAppearance.Normal.ForeColor = Color.White;
                WorkbookStatusLabel.PaintStyle = BarItemPaintStyle.Caption;
                WorkbookStatusLabel.ItemAppearance.Normal.Font = normalFont;
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                throw;
            }
        }

        /// <summary>
        /// Entering the control updates the save-state label, so switching between workbook windows
        /// shows the current save state.
        /// </summary>
        private void StatusControl_Enter(object sender, EventArgs e)
        {
            _logger.Trace("{$sender}{$e}", new { sender }, new { e }).Debug();
            try
            {
                UpdateWorkbookSaveStatus();
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                throw;
            }
        }

        /// <summary>
        /// The label is updated before the base refresh runs. An exception from the label update
        /// rethrows and skips the base refresh.
        /// </summary>
        protected override void RefreshForm(object sender, RefreshWindowEventArgs e)
        {
            _logger.Trace("{$sender}{$e}", new { sender }, new { e }).Debug();
            try
            {
                UpdateWorkbookSaveStatus();
                base.RefreshForm(sender, e);
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                throw;
            }
        }

        /// <summary>
        /// Moves the grid's current cell to the first cell in the row whose Tag is exactly a
        /// CellTag. If there is none, the current cell stays where it was.
        /// </summary>
        private void SetFirstSelectedCell(OneClickEditSpanningDataGridView sourcegrid, int RowIndex)
        {
            _logger.Trace("{$sourcegrid}{$RowIndex}", new { sourcegrid }, new { RowIndex }).Debug();
            try
            {
                foreach (DataGridViewCell c in sourcegrid.Rows[RowIndex].Cells)
                {
                    if (c.Tag.GetType() == typeof(CellTag))
                    {
                        sourcegrid.CurrentCell = c;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                throw;
            }
        }

        /// <summary>
        /// Handles a click on a button cell in a spanning grid. The current cell's string Tag is
        /// compared with the names of SpanningType.Add and Delete and eUpDownType.Up and Down.
        /// Returns false when the Tag is null or not a string, and true for any string Tag, even an
        /// empty or unmatched one that runs no action.
        /// </summary>
        public bool CheckGridButtons(OneClickEditSpanningDataGridView sourcegrid, int RowIndex, Action AddAction, Action DeleteAction, Action UpAction, Action DownAction)
        {
            _logger.Trace("{$sourcegrid}{$RowIndex}{$AddAction}{$DeleteAction}{$UpAction}{$DownAction}", new { sourcegrid }, new { RowIndex }, new { AddAction }, new { DeleteAction }, new { UpAction }, new { DownAction }).Debug();
            try
            {
                if (sourcegrid.CurrentCell.Tag is null)
                {
                    return false;
                }

                if (sourcegrid.CurrentCell.Tag.GetType() == typeof(string))
                {
                    string strTag = (string) sourcegrid.CurrentCell.Tag;
                    if (strTag is null || strTag.Length == 0)
                    {
                        ;
                    }
                    else if (strTag == SpanningType.Add.ToString())
                    {
                        // The current cell is moved off the button cell before the action runs, so
                        // the action works with a data cell of the same row as the current cell.
                        SetFirstSelectedCell(sourcegrid, RowIndex);
                        AddAction();
                    }
                    else if (strTag == SpanningType.Delete.ToString())
                    {
                        SetFirstSelectedCell(sourcegrid, RowIndex);
                        DeleteAction();
                    }
                    else if (strTag == eUpDownType.Up.ToString())
                    {
                        SetFirstSelectedCell(sourcegrid, RowIndex);
                        UpAction();
                    }
                    else if (strTag == eUpDownType.Down.ToString())
                    {
                        SetFirstSelectedCell(sourcegrid, RowIndex);
                        DownAction();
                    }

                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                throw;
            }
        }

        private void StatusControl_Load(object sender, EventArgs e)
        {
            _logger.Trace("{$sender}{$e}", new { sender }, new { e }).Debug();
            try
            {
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                throw;
            }
        }

        private void ShowEventLogButton_ItemClick(object sender, ItemClickEventArgs e)
        {
            _logger.Trace("{$sender}{$e}", new { sender }, new { e }).Debug();
            try
            {
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                throw;
            }
        }

        /// <summary>
        /// Returns the bar item itself, so a caller can attach handlers or change its caption and
        /// visibility directly on the live status bar.
        /// </summary>
        public BarButtonItem GetEventLogButtonReference()
        {
            _logger.Trace().Debug();
            try
            {
                return ShowEventLogButton;
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                throw;
            }
        }

        /// <summary>
        /// Returns the Issues bar item itself. No click handler is wired to it here, so any
        /// behaviour comes from the caller.
        /// </summary>
        public BarButtonItem GetWorkbookIssuesButtonReference()
        {
            _logger.Trace().Debug();
            try
            {
                return ShowIssuesButton;
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                throw;
            }
        }

        /// <summary>
        /// bmStatus was created with components as its container, so disposing components also
        /// releases the bar manager and its items before the base control is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            _logger.Trace("{$disposing}", new { disposing }).Debug();
            try
            {
                if (disposing && components != null)
                {
                    components.Dispose();
                }

                base.Dispose(disposing);
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                throw;
            }
        }

        /// <summary>
        /// Builds the bar from top to bottom: refresh, workbook label, spring status caption,
        /// progress, summary dropdown, Log and Issues. The dropdown holds the four result buttons,
        /// each with "Click to copy" as its hint. The progress bar, workbook label, Log and Issues
        /// start hidden. MaxItemId 12 stays above the highest item Id of 11, so new items get
        /// unused Ids. Click, Load and Enter handlers are wired here, between BeginInit and
        /// EndInit.
        /// </summary>
        private void InitializeComponent()
        {
            _logger.Trace().Debug();
            try
            {
                components = new Container();
                var resources = new System.ComponentModel.ComponentResourceManager(typeof(StatusControl));
                bmStatus = new DevExpress.XtraBars.BarManager(components);
                barStatus = new DevExpress.XtraBars.Bar();
                btnRefresh = new DevExpress.XtraBars.BarButtonItem();
                WorkbookStatusLabel = new DevExpress.XtraBars.BarStaticItem();
                bsStatus = new DevExpress.XtraBars.BarStaticItem();
                barProgress = new DevExpress.XtraBars.BarEditItem();
                repositoryItemProgressBar1 = new DevExpress.XtraEditors.Repository.RepositoryItemProgressBar();
                btnNumOp = new DevExpress.XtraBars.BarSubItem();
                btnAdd = new DevExpress.XtraBars.BarButtonItem();
                btnSubtract = new DevExpress.XtraBars.BarButtonItem();
                btnMultiply = new DevExpress.XtraBars.BarButtonItem();
                btnDivide = new DevExpress.XtraBars.BarButtonItem();
                ShowEventLogButton = new DevExpress.XtraBars.BarButtonItem();
                ShowIssuesButton = new DevExpress.XtraBars.BarButtonItem();
                barDockControlTop = new DevExpress.XtraBars.BarDockControl();
                barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
                barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
                barDockControlRight = new DevExpress.XtraBars.BarDockControl();
                repositoryItemComboBox1 = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
                ((ISupportInitialize) (bmStatus)).BeginInit();
                ((ISupportInitialize) (repositoryItemProgressBar1)).BeginInit();
                ((ISupportInitialize) (repositoryItemComboBox1)).BeginInit();
                SuspendLayout();
                // 
                // bmStatus
                // 
                bmStatus.AllowCustomization = false;
                bmStatus.AllowMoveBarOnToolbar = false;
                bmStatus.AllowQuickCustomization = false;
                bmStatus.AllowShowToolbarsPopup = false;
                bmStatus.Bars.AddRange(new DevExpress.XtraBars.Bar[] { barStatus });
                bmStatus.DockControls.Add(barDockControlTop);
                bmStatus.DockControls.Add(barDockControlBottom);
                bmStatus.DockControls.Add(barDockControlLeft);
                bmStatus.DockControls.Add(barDockControlRight);
                bmStatus.Form = this;
                bmStatus.Items.AddRange(new DevExpress.XtraBars.BarItem[] { btnRefresh, WorkbookStatusLabel, barProgress, btnNumOp, btnAdd, btnSubtract, btnMultiply, btnDivide, bsStatus, ShowEventLogButton, ShowIssuesButton });
                bmStatus.MaxItemId = 12;
                bmStatus.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] { repositoryItemProgressBar1, repositoryItemComboBox1 });
                bmStatus.StatusBar = barStatus;
                // 
                // barStatus
                // 
                barStatus.BarName = "Status bar";
                barStatus.CanDockStyle = BarCanDockStyle.Bottom;
                barStatus.DockCol = 0;
                barStatus.DockRow = 0;
                barStatus.DockStyle = BarDockStyle.Bottom;
                barStatus.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] { new DevExpress.XtraBars.LinkPersistInfo(btnRefresh), new DevExpress.XtraBars.LinkPersistInfo(WorkbookStatusLabel), new DevExpress.XtraBars.LinkPersistInfo(bsStatus), new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.None, false, barProgress, false), new DevExpress.XtraBars.LinkPersistInfo(btnNumOp), new DevExpress.XtraBars.LinkPersistInfo(ShowEventLogButton), new DevExpress.XtraBars.LinkPersistInfo(ShowIssuesButton) });
                barStatus.OptionsBar.AllowQuickCustomization = false;
                barStatus.OptionsBar.DrawDragBorder = false;
                barStatus.OptionsBar.UseWholeRow = true;
                barStatus.Text = "Status bar";
                // 
                // btnRefresh
                // 
                btnRefresh.Caption = "Refresh (F5)";
                btnRefresh.Id = 0;
                btnRefresh.ImageOptions.Image = Properties.Resources.arrow_refresh;
                btnRefresh.Name = "btnRefresh";
                btnRefresh.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
                btnRefresh.ItemClick += btnRefresh_ItemClick;
                // 
                // WorkbookStatusLabel
                // 
                WorkbookStatusLabel.Id = 9;
                WorkbookStatusLabel.ImageOptions.Image = ((System.Drawing.Image) (resources.GetObject("WorkbookStatusLabel.ImageOptions.Image")));
                WorkbookStatusLabel.ItemAppearance.Normal.Options.UseImage = true;
                WorkbookStatusLabel.MaxWidth = 0;
                WorkbookStatusLabel.MinWidth = 0;
                WorkbookStatusLabel.Name = "WorkbookStatusLabel";
                WorkbookStatusLabel.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
                WorkbookStatusLabel.Size = new Size(0, 20);
                WorkbookStatusLabel.Visibility = BarItemVisibility.Never;
                // 
                // bsStatus
                // 
                bsStatus.AutoSize = BarStaticItemSize.Spring;
                bsStatus.Id = 8;
                bsStatus.Name = "bsStatus";
                // 
                // barProgress
                // 
                barProgress.AutoFillWidth = true;
                barProgress.Edit = repositoryItemProgressBar1;
                barProgress.Id = 1;
                barProgress.Name = "barProgress";
                barProgress.Visibility = BarItemVisibility.Never;
                // 
                // repositoryItemProgressBar1
                // 
                repositoryItemProgressBar1.Name = "repositoryItemProgressBar1";
                // 
                // btnNumOp
                // 
                btnNumOp.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Right;
                btnNumOp.Caption = "Difference :";
                btnNumOp.Id = 3;
                btnNumOp.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] { new DevExpress.XtraBars.LinkPersistInfo(btnAdd), new DevExpress.XtraBars.LinkPersistInfo(btnSubtract), new DevExpress.XtraBars.LinkPersistInfo(btnMultiply), new DevExpress.XtraBars.LinkPersistInfo(btnDivide) });
                btnNumOp.Name = "btnNumOp";
                // 
                // btnAdd
                // 
                btnAdd.Hint = "Click to copy";
                btnAdd.Id = 4;
                btnAdd.ImageOptions.Image = Properties.Resources.plus;
                btnAdd.Name = "btnAdd";
                btnAdd.ItemClick += btnAdd_ItemClick;
                // 
                // btnSubtract
                // 
                btnSubtract.Hint = "Click to copy";
                btnSubtract.Id = 5;
                btnSubtract.ImageOptions.Image = Properties.Resources.minus;
                btnSubtract.Name = "btnSubtract";
                btnSubtract.ItemClick += btnSubtract_ItemClick;
                // 
                // btnMultiply
                // 
                btnMultiply.Hint = "Click to copy";
                btnMultiply.Id = 6;
                btnMultiply.ImageOptions.Image = Properties.Resources.times;
                btnMultiply.Name = "btnMultiply";
                btnMultiply.ItemClick += btnMultiply_ItemClick;
                // 
                // btnDivide
                // 
                btnDivide.Hint = "Click to copy";
                btnDivide.Id = 7;
                btnDivide.ImageOptions.Image = Properties.Resources.divide;
                btnDivide.Name = "btnDivide";
                btnDivide.ItemClick += btnDivide_ItemClick;
                // 
                // ShowEventLogButton
                // 
                ShowEventLogButton.Caption = "Log";
                ShowEventLogButton.Id = 10;
                ShowEventLogButton.Name = "ShowEventLogButton";
                ShowEventLogButton.Visibility = BarItemVisibility.Never;
                ShowEventLogButton.ItemClick += ShowEventLogButton_ItemClick;
                // 
                // ShowIssuesButton
                // 
                ShowIssuesButton.Caption = "Issues";
                ShowIssuesButton.Id = 11;
                ShowIssuesButton.Name = "ShowIssuesButton";
                ShowIssuesButton.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
                ShowIssuesButton.Visibility = BarItemVisibility.Never;
                // 
                // barDockControlTop
                // 
                barDockControlTop.CausesValidation = false;
                barDockControlTop.Dock = DockStyle.Top;
                barDockControlTop.Location = new Point(0, 0);
                barDockControlTop.Manager = bmStatus;
                barDockControlTop.Margin = new Padding(4, 5, 4, 5);
                barDockControlTop.Size = new Size(1688, 0);
                // 
                // barDockControlBottom
                // 
                barDockControlBottom.CausesValidation = false;
                barDockControlBottom.Dock = DockStyle.Bottom;
                barDockControlBottom.Location = new Point(0, 1214);
                barDockControlBottom.Manager = bmStatus;
                barDockControlBottom.Margin = new Padding(4, 5, 4, 5);
                barDockControlBottom.Size = new Size(1688, 38);
                // 
                // barDockControlLeft
                // 
                barDockControlLeft.CausesValidation = false;
                barDockControlLeft.Dock = DockStyle.Left;
                barDockControlLeft.Location = new Point(0, 0);
                barDockControlLeft.Manager = bmStatus;
                barDockControlLeft.Margin = new Padding(4, 5, 4, 5);
                barDockControlLeft.Size = new Size(0, 1214);
                // 
                // barDockControlRight
                // 
                barDockControlRight.CausesValidation = false;
                barDockControlRight.Dock = DockStyle.Right;
                barDockControlRight.Location = new Point(1688, 0);
                barDockControlRight.Manager = bmStatus;
                barDockControlRight.Margin = new Padding(4, 5, 4, 5);
                barDockControlRight.Size = new Size(0, 1214);
                // 
                // repositoryItemComboBox1
                // 
                repositoryItemComboBox1.AutoHeight = false;
                repositoryItemComboBox1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
                repositoryItemComboBox1.Name = "repositoryItemComboBox1";
                // 
                // StatusControl
                // 
                AutoScaleDimensions = new SizeF(9.0f, 21.0f);
                AutoScaleMode = AutoScaleMode.Font;
                Controls.Add(this.barDockControlLeft);
                Controls.Add(this.barDockControlRight);
                Controls.Add(this.barDockControlBottom);
                Controls.Add(this.barDockControlTop);
                Margin = new Padding(14, 21, 14, 21);
                Name = "StatusControl";
                Size = new Size(1688, 1252);
                Load += StatusControl_Load;
                Enter += StatusControl_Enter;
                ((ISupportInitialize) (bmStatus)).EndInit();
                ((ISupportInitialize) (repositoryItemProgressBar1)).EndInit();
                ((ISupportInitialize) (repositoryItemComboBox1)).EndInit();
                ResumeLayout(false);
                PerformLayout();
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                throw;
            }
        }
    }
}
