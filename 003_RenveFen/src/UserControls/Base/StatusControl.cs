/*
 * Adds a bottom status bar to an XmlDataControl-derived window. The bar holds a free-text status
 * caption, a workbook save-state label, a refresh button and a numeric-operations drop-down.
 * Derived controls pass a DataGridView selection, a SpreadsheetGear range or a raw value list to
 * SetNumOp. SetNumOp computes a sum, a difference, a product and a quotient, and stores each in
 * the caption and Tag of its button; clicking a button copies that Tag to the clipboard through
 * CopyNumericValue. ProcessUpdateLocalData rewrites the status caption from ThisLock after the
 * base update, and UpdateWorkbookSaveStatus restyles the workbook label from WorkbookManager on
 * Enter and on every RefreshForm. Each method traces its arguments and logs then rethrows
 * unexpected exceptions, while user-triggered actions pass their errors to Program.HandleError at
 * Medium severity.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Xml.XPath;
using RenveFen.Utilities;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Data;
using RenveFen.Helpers;
using RenveFen.Helpers.GridView;
using RenveFen.Helpers.Objects;
using RenveFen.Logic;
using Data = RenveFen.Data;

namespace RenveFen.UserControls.Base
{
    /// <summary>
    /// Base control that owns the status bar items and the logic filling them; derived windows call
    /// the protected SetStatus, SetNumOp and Toggle methods instead of touching the bar items
    /// directly.
    /// </summary>
    public class StatusControl : XmlDataControl
    {
        /// <summary>
        /// One logger shared by all instances, named after the declaring type found by reflection,
        /// so log lines from every StatusControl carry the same category.
        /// </summary>
        private static readonly LoggerAdapter _log = LogManagerAdapter.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Builds the status bar through InitializeComponent; a failure there is logged as fatal
        /// and rethrown, so the control is never left half-built.
        /// </summary>
        public StatusControl()
        {
            _log.Trace();

            try
            {
                InitializeComponent();
            }
            catch (Exception exception)
            {
                _log.FatalFormat("Exception: {0}", exception);
                throw;
            }
        }

        /// <summary>
        /// Announces the window's focus by building a refresh message for the selected calculation
        /// and handing it to Program.DoRefresh.
        /// </summary>
        private void StatusControl_GotFocus(object sender, System.EventArgs e)
        {
            _log.Trace(Parameters.New(nameof(sender), sender, nameof(e), e));

            try
            {
                // The collection initializer calls RefreshData's Add once with the bare key string
                // and once for each key/value pair; CalculationID is sent as its string form.
                RefreshData refreshData = new RefreshData("WindowFocusChanged")
                {
                    "SELECTED-CALCID-CHANGED",
                    { "CalculationType", CalculationType },
                    { "CalculationID", CalculationID.ToString() }
                };
                Program.DoRefresh(refreshData);
            }
            catch (Exception exception)
            {
                _log.FatalFormat("Exception: {0}", exception);
                throw;
            }
        }

        /// <summary>
        /// Runs the base update first so the returned documents and ThisLock reflect the new data,
        /// then derives the status caption from the lock. Errors in the lock text are handled apart
        /// from the outer catch, so the base documents are still returned.
        /// </summary>
        protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
        {
            _log.Trace(Parameters.New(nameof(data), data));

            Dictionary<string, object> documents;

            try
            {
                documents = base.ProcessUpdateLocalData(data);

                try
                {
                    //This needs to be when  PROCESSING updates, before if not two windows opened will never show lock go away in ready window
                    if (ThisLock == null || string.IsNullOrEmpty(ThisLock.LockInfo))
                    {
                        // A missing lock or empty lock text clears the caption, so a lock that has
                        // been released stops showing in this window.
                        SetStatus(string.Empty);
                    }
                    else
                    {
                        string user;
                        DateTime lockExpiry;

                        user = ThisLock.LockInfo;
                        // Keeps LockInfo up to and including the 9-character marker "Expires: "
                        // and drops the rest, for example an IndexOf of 20 gives Substring(0, 29).
                        // Without the marker IndexOf is -1, the length becomes 8, and text shorter
                        // than 8 characters throws into the inner catch.
                        user = user.Substring(0, user.IndexOf("Expires: ") + 9);
                        // The stored expiry is converted to local time and printed in the current
                        // culture, then the closing parenthesis is added after it.
                        lockExpiry = ThisLock.LockExpiry.ToLocalTime();
                        SetStatus(user + lockExpiry.ToString("d-MMM-yyyy HH:mm") + ")");                        
                    }
                }
                catch (Exception exception)
                {
                    // Reported at Medium severity and not rethrown, so a malformed lock string
                    // only leaves the caption unchanged and the update still completes.
                    Program.HandleError(exception, Program.Severity.Medium, null);
                }

                return documents;
            }
            catch (Exception exception)
            {
                _log.FatalFormat("Exception: {0}", exception);
                throw;
            }
        }

        /// <summary>
        /// Refresh button handler: calls the inherited DoRefresh, and any failure is reported
        /// through Program.HandleError rather than escaping the click.
        /// </summary>
        private void btnRefresh_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            _log.Trace(Parameters.New(nameof(sender), sender, nameof(e), e));

            try
            {
                try
                {
                    DoRefresh();
                }
                catch (Exception exception)
                {
                    Program.HandleError(exception, Program.Severity.Medium, null);
                }
            }
            catch (Exception exception)
            {
                _log.FatalFormat("Exception: {0}", exception);
                throw;
            }
        }

        /// <summary>
        /// Copies the sum held in btnAdd.Tag; errors are reported, not rethrown.
        /// </summary>
        private void btnAdd_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            _log.Trace(Parameters.New(nameof(sender), sender, nameof(e), e));

            try
            {
                try
                {
                    CopyNumericValue(btnAdd);
                }
                catch (Exception exception)
                {
                    Program.HandleError(exception, Program.Severity.Medium, null);
                }
            }
            catch (Exception exception)
            {
                _log.FatalFormat("Exception: {0}", exception);
                throw;
            }
        }

        /// <summary>
        /// Copies the difference held in btnSubtract.Tag.
        /// </summary>
        private void btnSubtract_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            _log.Trace(Parameters.New(nameof(sender), sender, nameof(e), e));

            try
            {
                try
                {
                    CopyNumericValue(btnSubtract);
                }
                catch (Exception exception)
                {
                    Program.HandleError(exception, Program.Severity.Medium, null);
                }
            }
            catch (Exception exception)
            {
                _log.FatalFormat("Exception: {0}", exception);
                throw;
            }
        }

        /// <summary>
        /// Copies the product held in btnMultiply.Tag.
        /// </summary>
        private void btnMultiply_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            _log.Trace(Parameters.New(nameof(sender), sender, nameof(e), e));

            try
            {
                try
                {
                    CopyNumericValue(btnMultiply);
                }
                catch (Exception exception)
                {
                    Program.HandleError(exception, Program.Severity.Medium, null);
                }
            }
            catch (Exception exception)
            {
                _log.FatalFormat("Exception: {0}", exception);
                throw;
            }
        }

        /// <summary>
        /// Copies the quotient held in btnDivide.Tag.
        /// </summary>
        private void btnDivide_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            _log.Trace(Parameters.New(nameof(sender), sender, nameof(e), e));

            try
            {
                try
                {
                    CopyNumericValue(btnDivide);
                }
                catch (Exception exception)
                {
                    Program.HandleError(exception, Program.Severity.Medium, null);
                }
            }
            catch (Exception exception)
            {
                _log.FatalFormat("Exception: {0}", exception);
                throw;
            }
        }

        /// <summary>
        /// Puts the result stored in the item's Tag on the clipboard. A null Tag, which SetNumOp
        /// leaves after a reset, overflow or divide by zero, copies nothing. The invariant culture
        /// keeps the decimal separator a period whatever the user's locale.
        /// </summary>
        private void CopyNumericValue(DevExpress.XtraBars.BarItem item)
        {
            _log.Trace(Parameters.New(nameof(item), item));

            try
            {
                if (item.Tag != null)
                {
                    // Any Tag that is neither decimal nor double is copied as the literal "0".
                    string copy = "0";
                    if (item.Tag is decimal)
                    {
                        // SetNumOp stores nullable totals, but boxing a nullable stores the plain
                        // value, so the is-decimal test matches and the cast back to decimal?
                        // succeeds.
                        var decimalValue = (decimal?)item.Tag;
                        copy = decimalValue.Value.ToString(NumberFormat, System.Globalization.CultureInfo.InvariantCulture);
                    }                        
                    else if (item.Tag is double)
                    {
                        var doubleValue = (double?)item.Tag;
                        copy = doubleValue.Value.ToString(NumberFormat, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    // The text is written with NumberFormat, so a value can be copied with fewer
                    // digits than it holds.
                    Clipboard.SetText(copy);
                }


            }
            catch (Exception exception)
            {
                _log.FatalFormat("Exception: {0}", exception);
                throw;
            }
        }

        /// <summary>
        /// Collects the grid's selected cells that hold decimals and skips empty, text and other
        /// numeric cells. The list keeps the enumeration order of SelectedCells, which decides the
        /// result of subtraction and division.
        /// </summary>
        private List<object> GetCellValues(DataGridView grid)
        {
            _log.Trace(Parameters.New(nameof(grid), grid));

            try
            {
                List<object> values = new List<object>();
                foreach (DataGridViewCell cell in grid.SelectedCells)
                {
                    // The cast boxes the value again as an object, so the list passed on holds
                    // decimals only.
                    if (cell.Value != null && (cell.Value is decimal))
                        values.Add((decimal)cell.Value);
                }
                return values;
            }
            catch (Exception exception)
            {
                _log.FatalFormat("Exception: {0}", exception);
                throw;
            }
        }

        /// <summary>
        /// Collects the numeric cells of a SpreadsheetGear range, whose numbers arrive as doubles;
        /// text, empty and error cells are skipped.
        /// </summary>
        private List<object> GetCellValues(SpreadsheetGear.IRange range)
        {
            _log.Trace(Parameters.New(nameof(range), range));

            try
            {
                List<object> values = new List<object>();

                // An empty range or one over 10000 cells gives an empty list, so SetNumOp hides
                // the results and a large selection is never walked.
                if (range.CellCount == 0 || range.CellCount > 10000)
                    return values;

                foreach (SpreadsheetGear.IRange cell in range)
                {
                    if (cell.Value != null && (cell.Value is double))
                        values.Add((double)cell.Value);
                }
                return values;
            }
            catch (Exception exception)
            {
                _log.FatalFormat("Exception: {0}", exception);
                throw;
            }
        }

        /// <summary>
        /// Returns the free-text caption shown in the status bar.
        /// </summary>
        protected string GetStatus()
        {
            _log.Trace();

            try
            {
                return bsStatus.Caption;
            }
            catch (Exception exception)
            {
                _log.FatalFormat("Exception: {0}", exception);
                throw;
            }
        }

        /// <summary>
        /// Sets the free-text caption, which fills the spare width of the bar because bsStatus is
        /// set to spring.
        /// </summary>
        protected void SetStatus(string status)
        {
            _log.Trace(Parameters.New(nameof(status), status));

            try
            {
                bsStatus.Caption = status;
            }
            catch (Exception exception)
            {
                _log.FatalFormat("Exception: {0}", exception);
                throw;
            }
        }

        /// <summary>
        /// true hides the refresh button and false shows it.
        /// </summary>
        protected void ToggleRefreshVisibility(bool hide)
        {
            _log.Trace(Parameters.New(nameof(hide), hide));

            try
            {
                // Never and Always are fixed states here, so the button does not reappear on its
                // own after being hidden.
                btnRefresh.Visibility = hide? DevExpress.XtraBars.BarItemVisibility.Never : DevExpress.XtraBars.BarItemVisibility.Always;
            }
            catch (Exception exception)
            {
                _log.FatalFormat("Exception: {0}", exception);
                throw;
            }
        }

        /// <summary>
        /// true hides the numeric-operations drop-down and false shows it, whatever results it
        /// holds.
        /// </summary>
        protected void ToggleNumOpVisibility(bool hide)
        {
            _log.Trace(Parameters.New(nameof(hide), hide));

            try
            {
                btnNumOp.Visibility = hide ? DevExpress.XtraBars.BarItemVisibility.Never : DevExpress.XtraBars.BarItemVisibility.Always;
            }
            catch (Exception exception)
            {
                _log.FatalFormat("Exception: {0}", exception);
                throw;
            }
        }

        /// <summary>
        /// Sets the drop-down caption and hides the drop-down when that caption is empty. Each call
        /// hides the four operation buttons but leaves their captions and Tags as they were.
        /// </summary>
        protected void SetNumOp(string sum)
        {
            _log.Trace(Parameters.New(nameof(sum), sum));

            try
            {
                btnNumOp.Caption = sum;
                if (string.IsNullOrEmpty(sum))
                    btnNumOp.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;

                btnAdd.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
                btnSubtract.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
                btnMultiply.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
                btnDivide.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
            }
            catch (Exception exception)
            {
                _log.FatalFormat("Exception: {0}", exception);
                throw;
            }
        }

        /// <summary>
        /// Computes the results for the given values and refreshes the drop-down and its four
        /// buttons. Sum, difference, product and quotient each track overflow separately, so one
        /// failure leaves the others usable.
        /// </summary>
        protected void SetNumOp(List<object> values)
        {
            _log.Trace(Parameters.New(nameof(values), values));            

            try
            {
                try
                {
                    // Resets every item first: hidden, disabled, blank caption and null Tag, so no
                    // result from an earlier selection can still be shown or copied.
                    btnNumOp.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
                    btnAdd.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
                    btnAdd.Enabled = false;
                    btnAdd.Caption = string.Empty;
                    btnAdd.Tag = null;
                    btnSubtract.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
                    btnSubtract.Enabled = false;
                    btnSubtract.Caption = string.Empty;
                    btnSubtract.Tag = null;
                    btnMultiply.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
                    btnMultiply.Enabled = false;
                    btnMultiply.Caption = string.Empty;
                    btnMultiply.Tag = null;
                    btnDivide.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
                    btnDivide.Enabled = false;
                    btnDivide.Caption = string.Empty;
                    btnDivide.Tag = null;

                    // An empty selection hides the drop-down and its buttons.
                    if (values.Count == 0)
                        SetNumOp(string.Empty);
                    else
                    {
                        // The first element decides the arithmetic type for the whole list; both
                        // GetCellValues overloads return a single type, and a mixed list would
                        // throw InvalidCastException into the inner catch.
                        bool isDecimal = (values[0] is decimal);
                        // Each flag stops its own operation after an OverflowException; only
                        // decimal arithmetic throws it, since double overflow gives infinity
                        // instead.
                        bool sumOverflow = false;
                        bool subtractOverflow = false;
                        bool multiplyOverflow = false;
                        bool divideOverflow = false;
                        // The sums start at zero, while the other totals start as null until the
                        // first value seeds them.
                        decimal decSumTotal = 0;
                        double dblSumTotal = 0;
                        decimal? decSubtractTotal = null;
                        double? dblSubtractTotal = null;
                        decimal? decMultiplyTotal = null;
                        double? dblMultiplyTotal = null;
                        decimal? decDivideTotal = null;
                        double? dblDivideTotal = null;
                        // Set by the division path alone; once set, no further division is done.
                        bool hasDivZero = false;
                        // Adds the values in list order, stopping at the first overflow; with [10,
                        // 3, 2] the sum is 15.
                        foreach (var value in values)
                        {
                            try
                            {
                                if (isDecimal)
                                    decSumTotal += (decimal)value;
                                else
                                    dblSumTotal += (double)value;
                            }
                            catch (System.OverflowException)
                            {
                                sumOverflow = true;
                                break;
                            }
                        }
                        // Walks the list backwards, so the last value seeds the difference,
                        // product and quotient and the earlier values are folded in after it. With
                        // [10, 3, 2] the difference is 2 - 3 - 10 = -11, the product 60 and the
                        // quotient 2 / 3 / 10.
                        for (int i = values.Count - 1; i >= 0; i--)
                        {
                            var value = values[i];
                            if (!subtractOverflow)
                            {
                                try
                                {
                                    if (isDecimal)
                                    {
                                        // The first value met becomes the total, and each later
                                        // value is subtracted from it.
                                        if (!decSubtractTotal.HasValue)
                                            decSubtractTotal = (decimal)value;
                                        else
                                            decSubtractTotal = decSubtractTotal - ((decimal)value);
                                    }
                                    else
                                    {
                                        if (!dblSubtractTotal.HasValue)
                                            dblSubtractTotal = (double)value;
                                        else
                                            dblSubtractTotal = dblSubtractTotal - ((double)value);
                                    }
                                }
                                catch (System.OverflowException)
                                {
                                    subtractOverflow = true;
                                }
                            }      
                            if (!multiplyOverflow)
                            {
                                try
                                {
                                    if (isDecimal)
                                    {
                                        // Decimal factors are read back through their string form;
                                        // ToString and Parse both use the current culture, so the
                                        // value read back is the same number.
                                        if (!decMultiplyTotal.HasValue)
                                            decMultiplyTotal = decimal.Parse(value.ToString());
                                        else
                                            decMultiplyTotal = decMultiplyTotal * decimal.Parse(value.ToString());
                                    }
                                    else
                                    {
                                        if (!dblMultiplyTotal.HasValue)
                                            dblMultiplyTotal = (double)value;
                                        else
                                            dblMultiplyTotal = dblMultiplyTotal * ((double)value);
                                    }
                                }
                                catch (System.OverflowException)
                                {
                                    multiplyOverflow = true;
                                }
                            }
                            if (!divideOverflow)
                            {
                                try
                                {
                                    if (isDecimal)
                                    {
                                        // The seed may be zero, since dividing zero by the other
                                        // values is allowed; only a zero divisor sets hasDivZero.
                                        if (!decDivideTotal.HasValue)
                                            decDivideTotal = (decimal)value;
                                        else if (!hasDivZero)
                                        {
                                            // A decimal divisor counts as zero only when it is
                                            // exactly zero.
                                            if ((decimal)value == (decimal)0)
                                                hasDivZero = true;
                                            else
                                                decDivideTotal = decDivideTotal / ((decimal)value);
                                        }
                                    }
                                    else
                                    {
                                        if (!dblDivideTotal.HasValue)
                                            dblDivideTotal = (double)value;
                                        else if (!hasDivZero)
                                        {
                                            // A double divisor with magnitude below 1e-15 counts
                                            // as zero: 1e-16 sets the flag while 2e-15 is used as
                                            // a divisor.
                                            if (Math.Abs((double)value) < (double)1.0E-15)
                                                hasDivZero = true;
                                            else
                                                dblDivideTotal = dblDivideTotal / ((double)value);
                                        }
                                    }
                                }
                                catch (System.OverflowException)
                                {
                                    divideOverflow = true;
                                }
                            }
                        }
                        if (values.Count == 0)
                            SetNumOp(string.Empty);
                        else
                        {
                            // The sum is shown even for one value; on overflow the caption
                            // explains it while the button stays disabled with a null Tag, so
                            // clicking it copies nothing.
                            if (!sumOverflow)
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
                                btnAdd.Caption = "Value too large/small";
                            // The drop-down and the sum button are shown for any non-empty list.
                            btnNumOp.Visibility = DevExpress.XtraBars.BarItemVisibility.Always;
                            btnAdd.Visibility = DevExpress.XtraBars.BarItemVisibility.Always;

                            // Difference, product and quotient appear only for two or more values,
                            // since with one value each would equal that value.
                            if (values.Count >= 2)
                            {
                                if (!subtractOverflow)
                                {
                                    if (isDecimal)
                                    {
                                        // Counts of two or more always seed the difference, so
                                        // reading .Value here is safe.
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
                                    btnSubtract.Caption = "Value too large/small";
                                btnSubtract.Visibility = DevExpress.XtraBars.BarItemVisibility.Always;
                                if (!multiplyOverflow)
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
                                    btnMultiply.Caption = "Value too large/small";
                                btnMultiply.Visibility = DevExpress.XtraBars.BarItemVisibility.Always;
                                if (!divideOverflow)
                                {
                                    // A zero divisor gets an explanatory caption and the button
                                    // stays disabled with a null Tag.
                                    if (hasDivZero)
                                        btnDivide.Caption = "Divide by zero";
                                    else if (decDivideTotal.HasValue || dblDivideTotal.HasValue)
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
                                    btnDivide.Caption = "Value too large/small";
                                btnDivide.Visibility = DevExpress.XtraBars.BarItemVisibility.Always;

                            }
                            // Builds the drop-down caption from the sum and, for two or more
                            // values, the difference, writing Err for an overflowed part. With
                            // [10, 3, 2] the parts are Sum 15 and Diff -11, each written with
                            // NumberFormat.
                            var sb = new StringBuilder()
                                .AppendIfElse(() => 
                                sumOverflow, sb2 => sb2.AppendFormat("Sum: Err"), sb2 => isDecimal ? sb2.AppendFormat("Sum: {0}", decSumTotal.ToString(this.NumberFormat, System.Globalization.CultureInfo.InvariantCulture)) : sb2.AppendFormat("Sum: {0}", dblSumTotal.ToString(this.NumberFormat, System.Globalization.CultureInfo.InvariantCulture)))                            
                                .AppendWhen(() => values.Count >= 2, sb3 => 
                                sb3.AppendIfElse(() => subtractOverflow, 
                                sb4 => sb4.AppendFormat("   Diff: Err"), 
                                sb4 => isDecimal ? sb4.AppendFormat("   Diff: {0}", decSubtractTotal.Value.ToString(this.NumberFormat, System.Globalization.CultureInfo.InvariantCulture)) : sb4.AppendFormat("   Diff: {0}", dblSubtractTotal.Value.ToString(this.NumberFormat, System.Globalization.CultureInfo.InvariantCulture)))
                                );
                            btnNumOp.Caption = sb.ToString();
                        }
                    }
                }
                catch (Exception exception)
                {
                    // Any failure is reported at Medium severity; buttons already reset stay
                    // hidden and disabled, so no stale value can be copied.
                    Program.HandleError(exception, Program.Severity.Medium, null);
                }
            }
            catch (Exception exception)
            {
                _log.FatalFormat("Exception: {0}", exception);
                throw;
            }
        }

        /// <summary>
        /// Shows results for the decimal cells selected in a grid.
        /// </summary>
        protected void SetNumOp(DataGridView grid)
        {
            _log.Trace(Parameters.New(nameof(grid), grid));

            try
            {
                SetNumOp(GetCellValues(grid));
            }
            catch (Exception exception)
            {
                _log.FatalFormat("Exception: {0}", exception);
                throw;
            }
        }

        /// <summary>
        /// Shows results for the numeric cells in a spreadsheet range.
        /// </summary>
        protected void SetNumOp(SpreadsheetGear.IRange cells)
        {
            _log.Trace(Parameters.New(nameof(cells), cells));

            try
            {
                SetNumOp(GetCellValues(cells));
            }
            catch (Exception exception)
            {
                _log.FatalFormat("Exception: {0}", exception);
                throw;
            }
        }

        /// <summary>
        /// Styles the workbook label from the current calculation's state in WorkbookManager. It is
        /// called on Enter and before each RefreshForm, and it returns without changes when no
        /// calculation is selected.
        /// </summary>
        public void UpdateWorkbookSaveStatus()
        {
            _log.Trace();

            try
            {
                if (ThisCalculation == null) return; // no status bar if no selected calculation

                // Each check here is keyed by CalculationID, so the label follows the calculation
                // currently selected in this control.
                if (WorkbookManager.HasCalcRegistered(CalculationID))
                {
                    // If editable, show if data has been changed and there are unsaved changes.
                    if (ThisCalculation.Editable)
                    {
                        // An editable calculation always gets a visible label, either as unsaved
                        // in red or as up to date in green.
                        WorkbookStatusLabel.Visibility = DevExpress.XtraBars.BarItemVisibility.Always;

                        if (WorkbookManager.IsWorkbookModified(CalculationID))
                        {
                            // Bold form of the system caption font, matching the emphasis of the
                            // locked state.
                            var statusFont = new System.Drawing.Font(System.Drawing.SystemFonts.CaptionFont, FontStyle.Bold);

                            // The caption includes the next auto-save time given by
                            // WorkbookManager for this calculation.
                            string statusCaption = "Workbook has unsaved data. (Auto save @ " + WorkbookManager.NextAutoSaveTimeString(CalculationID) + ")";
                            this.WorkbookStatusLabel.Caption = statusCaption;
                            this.WorkbookStatusLabel.ItemAppearance.Normal.BackColor = Color.Red;
                            this.WorkbookStatusLabel.ItemAppearance.Normal.ForeColor = Color.Yellow;
                            this.WorkbookStatusLabel.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
                            this.WorkbookStatusLabel.ItemAppearance.Normal.Font = statusFont;
                        }
                        else
                        {
                            ShowStatusWorkbookNotModified();
                        }
                    }
                    // If not Editable, check if locked!
                    else if (ThisCalculation.StateID == (int)Calculation.CalculationState.Locked)
                    {
                        // A calculation that is not editable but is in the Locked state shows a
                        // grey locked notice.
                        this.WorkbookStatusLabel.Visibility = DevExpress.XtraBars.BarItemVisibility.Always;

                        var statusFont = new System.Drawing.Font(System.Drawing.SystemFonts.CaptionFont, FontStyle.Bold);

                        this.WorkbookStatusLabel.Caption = "Calculation is locked";
                        this.WorkbookStatusLabel.ItemAppearance.Normal.BackColor = Color.LightGray;
                        this.WorkbookStatusLabel.ItemAppearance.Normal.ForeColor = Color.Black;
                        this.WorkbookStatusLabel.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.Caption;
                        this.WorkbookStatusLabel.ItemAppearance.Normal.Font = statusFont;
                    }
                    else
                    {
                        // A calculation that is not editable and not locked has no label at all.
                        this.WorkbookStatusLabel.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
                    }
                }
                else
                {
                    // An unregistered calculation gets the up-to-date styling, but the visibility
                    // is not changed here, so the label appears only if an earlier call showed it.
                    ShowStatusWorkbookNotModified(); // no activity
                }
            }
            catch (Exception exception)
            {
                _log.FatalFormat("Exception: {0}", exception);
                throw;
            }
        }

        /// <summary>
        /// Applies the green, regular-weight up-to-date styling; it sets no visibility, so callers
        /// decide whether the label is shown.
        /// </summary>
        private void ShowStatusWorkbookNotModified()
        {
            System.Drawing.Font statusFont;

            _log.Trace();

            try
            {
                statusFont = new System.Drawing.Font(System.Drawing.SystemFonts.CaptionFont, FontStyle.Regular);
                WorkbookStatusLabel.Caption = "Workbook is up to date.";
                WorkbookStatusLabel.ItemAppearance.Normal.BackColor = Color.Green;
                WorkbookStatusLabel.ItemAppearance.Normal.ForeColor = Color.White;
                WorkbookStatusLabel.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.Caption;
                WorkbookStatusLabel.ItemAppearance.Normal.Font = statusFont;
            }
            catch (Exception exception)
            {
                _log.FatalFormat("Exception: {0}", exception);
                throw;
            }
        }

        /// <summary>
        /// Refreshes the workbook label each time the control gains focus, so the state reflects
        /// changes made in other windows.
        /// </summary>
        private void StatusControl_Enter(object sender, System.EventArgs e)
        {
            _log.Trace(Parameters.New(nameof(sender), sender, nameof(e), e));

            try
            {
                UpdateWorkbookSaveStatus();
            }
            catch (Exception exception)
            {
                _log.FatalFormat("Exception: {0}", exception);
                throw;
            }
        }

        /// <summary>
        /// Updates the workbook label before the base refresh runs, then lets the base reload the
        /// window.
        /// </summary>
        protected override void RefreshForm(object sender, RenveFen.Helpers.Events.RefreshWindowEventArgs e)
        {
            _log.Trace(Parameters.New(nameof(sender), sender, nameof(e), e));
            
            try
            {
                UpdateWorkbookSaveStatus();
                base.RefreshForm(sender, e);
            }
            catch (Exception exception)
            {
                _log.FatalFormat("Exception: {0}", exception);
                throw;
            }
        }

        //These are for the PLUG-IN ADD FUNCTION to enable double click to open up nested data or parameter windows.             
        private void SetFirstSelectedCell(OneClickEditSpanningDataGridView sourcegrid, int RowIndex)
        {
            // Traces the grid and row index passed in.
            _log.Trace(Parameters.New(nameof(sourcegrid), sourcegrid, nameof(RowIndex), RowIndex));
            
            try
            {
                // Makes the first cell in the row whose Tag is a CellTag the current cell, so the
                // action invoked next works on that row's data cell instead of the button cell. If
                // no cell matches, the current cell is unchanged; a cell with a null Tag throws
                // here.
                foreach (DataGridViewCell sellct in sourcegrid.Rows[RowIndex].Cells)
                {
                    if (sellct.Tag.GetType() == typeof(Data.CellTag))
                    {
                        sourcegrid.CurrentCell = sellct;
                        break;
                    }
                }
            }
            catch (Exception exception)
            {
                _log.FatalFormat("Exception: {0}", exception);
                throw;
            }
        }

        /// <summary>
        /// Treats the current cell as a grid button when its Tag is a string. Add, Delete, Up and
        /// Down first move to the row's data cell and then run their action. It returns true for
        /// any string Tag, including empty or unknown ones, which run nothing, and false for a null
        /// or non-string Tag.
        /// </summary>
        public bool CheckGridButtons(OneClickEditSpanningDataGridView sourcegrid, int RowIndex, Action AddAction, Action DeleteAction, Action UpAction, Action DownAction)
        {
            _log.Trace(Parameters.New(nameof(sourcegrid), sourcegrid, nameof(RowIndex), RowIndex, nameof(AddAction), AddAction, nameof(DeleteAction), DeleteAction, nameof(UpAction), UpAction, nameof(DownAction), DownAction));            

            try
            {
                // A cell without a Tag is not a button cell.
                if (sourcegrid.CurrentCell.Tag == null)
                    return false;

                if (sourcegrid.CurrentCell.Tag.GetType() == typeof(string))
                {
                    var buttonType = (string)sourcegrid.CurrentCell.Tag;
                    // An empty tag marks a button cell with no action; it still returns true.
                    if (buttonType.Length==0)
                        return true;
                    if (buttonType == "Add")
                    {
                        SetFirstSelectedCell(sourcegrid, RowIndex);
                        AddAction();
                        return true;
                    }
                    else if (buttonType == "Delete")
                    {
                        SetFirstSelectedCell(sourcegrid, RowIndex);
                        DeleteAction();
                        return true;
                    }
                    else if (buttonType == "Up")
                    {
                        SetFirstSelectedCell(sourcegrid, RowIndex);
                        UpAction();
                        return true;
                    }
                    else if (buttonType == "Down")
                    {
                        SetFirstSelectedCell(sourcegrid, RowIndex);
                        DownAction();
                        return true;
                    }
                    // Any other string tag counts as a button cell with no matching action.
                    return true;
                }
                return false;
            }
            catch (Exception exception)
            {
                _log.FatalFormat("Exception: {0}", exception);
                throw;
            }
        }

        /// <summary>
        /// Load handler with an empty body; it only traces the call.
        /// </summary>
        private void StatusControl_Load(object sender, EventArgs e)
        {
            _log.Trace(Parameters.New(nameof(sender), sender, nameof(e), e));
            
            try
            {
            }
            catch (Exception exception)
            {
                _log.FatalFormat("Exception: {0}", exception);
                throw;
            }
        }

        /// <summary>
        /// Disposes the designer container, which owns the bar manager, only when called from
        /// Dispose, not from a finalizer, and then lets the base dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            _log.Trace(Parameters.New(nameof(disposing), disposing));

            try
            {
                if (disposing && (this.components != null))
                {
                    this.components.Dispose();
                }
                base.Dispose(disposing);
            }
            catch (Exception exception)
            {
                _log.FatalFormat("Exception: {0}", exception);
                throw;
            }
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            _log.Trace();

            try
            {
                this.components = new System.ComponentModel.Container();
                System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StatusControl));
                this.bmStatus = new DevExpress.XtraBars.BarManager(this.components);
                this.barStatus = new DevExpress.XtraBars.Bar();
                this.btnRefresh = new DevExpress.XtraBars.BarButtonItem();
                this.WorkbookStatusLabel = new DevExpress.XtraBars.BarStaticItem();
                this.bsStatus = new DevExpress.XtraBars.BarStaticItem();
                this.barProgress = new DevExpress.XtraBars.BarEditItem();
                this.repositoryItemProgressBar1 = new DevExpress.XtraEditors.Repository.RepositoryItemProgressBar();
                this.btnNumOp = new DevExpress.XtraBars.BarSubItem();
                this.btnAdd = new DevExpress.XtraBars.BarButtonItem();
                this.btnSubtract = new DevExpress.XtraBars.BarButtonItem();
                this.btnMultiply = new DevExpress.XtraBars.BarButtonItem();
                this.btnDivide = new DevExpress.XtraBars.BarButtonItem();
                this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
                this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
                this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
                this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
                this.repositoryItemComboBox1 = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
                ((System.ComponentModel.ISupportInitialize)(this.bmStatus)).BeginInit();
                ((System.ComponentModel.ISupportInitialize)(this.repositoryItemProgressBar1)).BeginInit();
                ((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBox1)).BeginInit();
                this.SuspendLayout();
                // 
                // bmStatus
                // 
                this.bmStatus.AllowCustomization = false;
                this.bmStatus.AllowMoveBarOnToolbar = false;
                this.bmStatus.AllowQuickCustomization = false;
                this.bmStatus.AllowShowToolbarsPopup = false;
                this.bmStatus.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
            this.barStatus});
                this.bmStatus.DockControls.Add(this.barDockControlTop);
                this.bmStatus.DockControls.Add(this.barDockControlBottom);
                this.bmStatus.DockControls.Add(this.barDockControlLeft);
                this.bmStatus.DockControls.Add(this.barDockControlRight);
                this.bmStatus.Form = this;
                this.bmStatus.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.btnRefresh,
            this.WorkbookStatusLabel,
            this.barProgress,
            this.btnNumOp,
            this.btnAdd,
            this.btnSubtract,
            this.btnMultiply,
            this.btnDivide,
            this.bsStatus});
                this.bmStatus.MaxItemId = 10;
                this.bmStatus.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemProgressBar1,
            this.repositoryItemComboBox1});
                this.bmStatus.StatusBar = this.barStatus;
                // 
                // barStatus
                // 
                this.barStatus.BarName = "Status bar";
                this.barStatus.CanDockStyle = DevExpress.XtraBars.BarCanDockStyle.Bottom;
                this.barStatus.DockCol = 0;
                this.barStatus.DockRow = 0;
                this.barStatus.DockStyle = DevExpress.XtraBars.BarDockStyle.Bottom;
                this.barStatus.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.btnRefresh),
            new DevExpress.XtraBars.LinkPersistInfo(this.WorkbookStatusLabel),
            new DevExpress.XtraBars.LinkPersistInfo(this.bsStatus),
            new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.None, false, this.barProgress, false),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnNumOp)});
                this.barStatus.OptionsBar.AllowQuickCustomization = false;
                this.barStatus.OptionsBar.DrawDragBorder = false;
                this.barStatus.OptionsBar.UseWholeRow = true;
                this.barStatus.Text = "Status bar";
                // 
                // btnRefresh
                // 
                this.btnRefresh.Caption = "Refresh (F5)";
                this.btnRefresh.Id = 0;
                this.btnRefresh.ImageOptions.Image = RenveFen.Properties.Resources.arrow_refresh;
                this.btnRefresh.Name = "btnRefresh";
                this.btnRefresh.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
                this.btnRefresh.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btnRefresh_ItemClick);
                // 
                // WorkbookStatusLabel
                // 
                this.WorkbookStatusLabel.AutoSize = DevExpress.XtraBars.BarStaticItemSize.None;
                this.WorkbookStatusLabel.Id = 9;
                this.WorkbookStatusLabel.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("WorkbookStatusLabel.ImageOptions.Image")));
                this.WorkbookStatusLabel.ItemAppearance.Normal.Options.UseImage = true;
                this.WorkbookStatusLabel.MaxWidth = 0;
                this.WorkbookStatusLabel.MinWidth = 0;
                this.WorkbookStatusLabel.Name = "WorkbookStatusLabel";
                this.WorkbookStatusLabel.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
                this.WorkbookStatusLabel.Size = new System.Drawing.Size(600, 24);
                this.WorkbookStatusLabel.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
                // 
                // bsStatus
                // 
                this.bsStatus.AutoSize = DevExpress.XtraBars.BarStaticItemSize.Spring;
                this.bsStatus.Id = 8;
                this.bsStatus.Name = "bsStatus";
                // 
                // barProgress
                // 
                this.barProgress.AutoFillWidth = true;
                this.barProgress.Edit = this.repositoryItemProgressBar1;
                this.barProgress.Id = 1;
                this.barProgress.Name = "barProgress";
                this.barProgress.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
                // 
                // repositoryItemProgressBar1
                // 
                this.repositoryItemProgressBar1.Name = "repositoryItemProgressBar1";
                // 
                // btnNumOp
                // 
                this.btnNumOp.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Right;
                this.btnNumOp.Caption = "Difference :";
                this.btnNumOp.Id = 3;
                this.btnNumOp.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.btnAdd),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnSubtract),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnMultiply),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnDivide)});
                this.btnNumOp.Name = "btnNumOp";
                // 
                // btnAdd
                // 
                this.btnAdd.Hint = "Click to copy";
                this.btnAdd.Id = 4;
                this.btnAdd.ImageOptions.Image = RenveFen.Properties.Resources.plus;
                this.btnAdd.Name = "btnAdd";
                this.btnAdd.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btnAdd_ItemClick);
                // 
                // btnSubtract
                // 
                this.btnSubtract.Hint = "Click to copy";
                this.btnSubtract.Id = 5;
                this.btnSubtract.ImageOptions.Image = RenveFen.Properties.Resources.minus;
                this.btnSubtract.Name = "btnSubtract";
                this.btnSubtract.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btnSubtract_ItemClick);
                // 
                // btnMultiply
                // 
                this.btnMultiply.Hint = "Click to copy";
                this.btnMultiply.Id = 6;
                this.btnMultiply.ImageOptions.Image = RenveFen.Properties.Resources.times;
                this.btnMultiply.Name = "btnMultiply";
                this.btnMultiply.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btnMultiply_ItemClick);
                // 
                // btnDivide
                // 
                this.btnDivide.Hint = "Click to copy";
                this.btnDivide.Id = 7;
                this.btnDivide.ImageOptions.Image = RenveFen.Properties.Resources.divide;
                this.btnDivide.Name = "btnDivide";
                this.btnDivide.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btnDivide_ItemClick);
                // 
                // barDockControlTop
                // 
                this.barDockControlTop.CausesValidation = false;
                this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
                this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
                this.barDockControlTop.Manager = this.bmStatus;
                this.barDockControlTop.Size = new System.Drawing.Size(1125, 0);
                // 
                // barDockControlBottom
                // 
                this.barDockControlBottom.CausesValidation = false;
                this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
                this.barDockControlBottom.Location = new System.Drawing.Point(0, 749);
                this.barDockControlBottom.Manager = this.bmStatus;
                this.barDockControlBottom.Size = new System.Drawing.Size(1125, 26);
                // 
                // barDockControlLeft
                // 
                this.barDockControlLeft.CausesValidation = false;
                this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
                this.barDockControlLeft.Location = new System.Drawing.Point(0, 0);
                this.barDockControlLeft.Manager = this.bmStatus;
                this.barDockControlLeft.Size = new System.Drawing.Size(0, 749);
                // 
                // barDockControlRight
                // 
                this.barDockControlRight.CausesValidation = false;
                this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
                this.barDockControlRight.Location = new System.Drawing.Point(1125, 0);
                this.barDockControlRight.Manager = this.bmStatus;
                this.barDockControlRight.Size = new System.Drawing.Size(0, 749);
                // 
                // repositoryItemComboBox1
                // 
                this.repositoryItemComboBox1.AutoHeight = false;
                this.repositoryItemComboBox1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
                this.repositoryItemComboBox1.Name = "repositoryItemComboBox1";
                // 
                // StatusControl
                // 
                this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
                this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
                this.Controls.Add(this.barDockControlLeft);
                this.Controls.Add(this.barDockControlRight);
                this.Controls.Add(this.barDockControlBottom);
                this.Controls.Add(this.barDockControlTop);
                this.Name = "StatusControl";
                this.Size = new System.Drawing.Size(1125, 775);
                this.Load += new System.EventHandler(this.StatusControl_Load);
                this.Enter += new System.EventHandler(this.StatusControl_Enter);
                ((System.ComponentModel.ISupportInitialize)(this.bmStatus)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(this.repositoryItemProgressBar1)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBox1)).EndInit();
                this.ResumeLayout(false);
                this.PerformLayout();
            }
            catch (Exception exception)
            {
                _log.FatalFormat("Exception: {0}", exception);
                throw;
            }
        }

        /// <summary>
        /// Designer container created in InitializeComponent; the bar manager is built with it and
        /// is disposed with it in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Bar manager with customisation turned off; barStatus is registered as its status bar,
        /// docked at the bottom.
        /// </summary>
        private DevExpress.XtraBars.BarManager bmStatus;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.XtraEditors.Repository.RepositoryItemProgressBar repositoryItemProgressBar1;
        private DevExpress.XtraEditors.Repository.RepositoryItemComboBox repositoryItemComboBox1;
        /// <summary>
        /// Right-aligned drop-down holding the four operation buttons; SetNumOp sets its caption to
        /// the summary and hides it when there is nothing to show.
        /// </summary>
        private DevExpress.XtraBars.BarSubItem btnNumOp;
        private DevExpress.XtraBars.Bar barStatus;
        /// <summary>
        /// Progress bar item created hidden; nothing in this control shows it.
        /// </summary>
        private DevExpress.XtraBars.BarEditItem barProgress;
        /// <summary>
        /// Shows the caption "Refresh (F5)"; ToggleRefreshVisibility hides or shows it.
        /// </summary>
        private DevExpress.XtraBars.BarButtonItem btnRefresh;
        /// <summary>
        /// Tag holds the sum, boxed as decimal or double, or null when there is nothing to copy.
        /// </summary>
        private DevExpress.XtraBars.BarButtonItem btnAdd;
        /// <summary>
        /// Tag holds the difference, last value minus the earlier ones, or null.
        /// </summary>
        private DevExpress.XtraBars.BarButtonItem btnSubtract;
        /// <summary>
        /// Tag holds the product, or null after overflow.
        /// </summary>
        private DevExpress.XtraBars.BarButtonItem btnMultiply;
        /// <summary>
        /// Tag holds the quotient, or null after overflow or a zero divisor.
        /// </summary>
        private DevExpress.XtraBars.BarButtonItem btnDivide;
        /// <summary>
        /// Free-text status caption read by GetStatus, written by SetStatus and filled with lock
        /// text.
        /// </summary>
        private DevExpress.XtraBars.BarStaticItem bsStatus;
        /// <summary>
        /// Workbook save-state label with a fixed 600 by 24 size; it starts hidden until
        /// UpdateWorkbookSaveStatus shows it.
        /// </summary>
        private DevExpress.XtraBars.BarStaticItem WorkbookStatusLabel;

        #endregion Designer generated code

    }
}
