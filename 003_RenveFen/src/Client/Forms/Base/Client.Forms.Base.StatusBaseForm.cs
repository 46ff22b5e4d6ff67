/*
 * Adds a status strip to the grid-based form, made up of a refresh button tied to F5, a status
 * label fed from the record lock, a hidden progress bar, and a drop-down readout that totals the
 * numeric values in the current grid or spreadsheet selection. SetNumOp(DataGridView) and
 * SetSum(CellRange) reset the four operation items, fold the selected values into a sum,
 * difference, product and quotient, and store each valid result in its item's Tag. Clicking an
 * item copies that Tag to the clipboard through CopyNumericValue. ProcessUpdateLocalData lets the
 * base class apply incoming data first and then shows the lock information through SetStatus. The
 * traced methods log entry and exit through the shared static logger and re-throw after tracing,
 * while the refresh button, the status update and the selection readouts hand their own failures
 * to Program.HandleError instead.
 */
using DevExpress.Spreadsheet;
using RenveFen.Utilities;
using RenveFen.Utilities.Extensions;

namespace RenveFen.Client.Forms.Base {
    
    
    /// <summary>
    /// Represents the StatusBaseForm.
    /// </summary>
    public class StatusBaseForm : GridBaseForm {
        
        /// <summary>
        /// Represents the logger for this class.
        /// </summary>
        private static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter logger = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(StatusBaseForm));
        
        /// <summary>
        /// Represents the components for this form.
        /// </summary>
        private System.ComponentModel.IContainer components;
        
        /// <summary>
        /// Represents the tsslStatus for this form.
        /// </summary>
        private System.Windows.Forms.ToolStripStatusLabel tsslStatus;
        
        /// <summary>
        /// Represents the tsmiDivide for this form.
        /// </summary>
        private System.Windows.Forms.ToolStripMenuItem tsmiDivide;
        
        /// <summary>
        /// Represents the tsmiMultiply for this form.
        /// </summary>
        private System.Windows.Forms.ToolStripMenuItem tsmiMultiply;
        
        /// <summary>
        /// Represents the tsmiSubtract for this form.
        /// </summary>
        private System.Windows.Forms.ToolStripMenuItem tsmiSubtract;
        
        /// <summary>
        /// Represents the tsmiSum for this form.
        /// </summary>
        private System.Windows.Forms.ToolStripMenuItem tsmiSum;
        
        /// <summary>
        /// Represents the statusBar for this form.
        /// </summary>
        protected System.Windows.Forms.StatusStrip statusBar;
        
        /// <summary>
        /// Represents the tsddbRefresh for this form.
        /// </summary>
        protected System.Windows.Forms.ToolStripDropDownButton tsddbRefresh;
        
        /// <summary>
        /// Represents the tspProgress for this form.
        /// </summary>
        protected System.Windows.Forms.ToolStripProgressBar tspProgress;
        
        /// <summary>
        /// Represents the tsslNumOp for this form.
        /// </summary>
        protected System.Windows.Forms.ToolStripDropDownButton tsslNumOp;
        
        /// <summary>
        /// Represents the tsslSpacer for this form.
        /// </summary>
        protected System.Windows.Forms.ToolStripStatusLabel tsslSpacer;
        
        /// <summary>
        /// Represents the constructor for the StatusBaseForm.
        /// </summary>
        /// <summary>
        /// Called by the opener after the dialog's ID properties are set and before it is shown, as RefreshControl.Initialise
        /// is for screens; a dialog that must prepare itself from those IDs before loading overrides it. Its data is loaded
        /// on Load.
        /// </summary>
        public virtual void Initialise() {
        }

        /// <summary>
        /// Creates and arranges the status strip items first, because the statement below and the
        /// other members of the form all read or write those items.
        /// </summary>
        public StatusBaseForm() {
            this.InitializeComponent();
            // Sets the style on the WinForms ProgressBar hosted by tspProgress, which exists only
            // after InitializeComponent has created the tool strip item, so this line has to stay
            // after that call.
            this.tspProgress.ProgressBar.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
        }
        
        /// <summary>
        /// Processes the command key.
        /// </summary>
        protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg, System.Windows.Forms.Keys keyData) {
            // top keeps the Stopwatch timestamp of entry. It is taken only when entry tracing is
            // approved; otherwise it stays 0 and is still handed to TraceLeave, which receives
            // both this value and the timestamp at exit.
            long top = 0;
            // names and values are parallel arrays, so the value at each index belongs to the
            // parameter name at the same index, and both are passed to the logger together.
            string[] names = new string[] {
                    "msg",
                    "keyData"};
            object[] values = new object[] {
                    msg,
                    keyData};
            // Each trace call carries the method signature as text and a traceLevel setting of
            // "2". ShouldTrace is asked again before the leave trace, so entry and exit tracing
            // are decided separately.
            System.Tuple<string, string>[] settings = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "2")};
            if (logger.ShouldTrace("ProcessCmdKey(Message&, Keys)", settings, names, values)) {
                logger.TraceEnter("ProcessCmdKey(Message&, Keys)", settings, names, values);
                top = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            // returnValue is assigned on both branches inside the try, so it is definitely set
            // when the leave trace reads it.
            bool returnValue;
            try {
                // F5 is caught at form level, so it triggers DoRefresh while a child control has
                // focus, unless that control consumes the key first. This is the same action as
                // the Refresh button.
                if ((keyData == System.Windows.Forms.Keys.F5)) {
                    this.DoRefresh();
                    // Returning true marks the key as processed, so F5 is not handled any further
                    // after the refresh.
                    returnValue = true;
                }
                else {
                    // Every other key goes to the base implementation, so command keys handled by
                    // the base classes keep working.
                    returnValue = base.ProcessCmdKey(ref msg, keyData);
                }
            }
            catch (System.Exception caughtException) {
                // On failure the exception itself is traced under the name "$exception", with the
                // entry timestamp, before it is re-thrown. Exceptions from DoRefresh are not
                // passed to Program.HandleError here, unlike in the Refresh button's handler.
                names = new string[] {
                        "$exception"};
                values = new object[] {
                        caughtException};
                settings = new System.Tuple<string, string>[] {
                        System.Tuple.Create<string, string>("traceLevel", "2")};
                if (logger.ShouldTrace("ProcessCmdKey(Message&, Keys)", settings, names, values)) {
                    logger.TraceLeave("ProcessCmdKey(Message&, Keys)", settings, top, System.Diagnostics.Stopwatch.GetTimestamp(), names, values);
                }
                // throw without an operand re-throws the caught exception with its original stack
                // trace.
                throw;
            }
            // The leave trace names the return value with null and lists msg again, because msg is
            // passed by reference and the base call may have changed it.
            names = new string[] {
                    null,
                    "msg"};
            values = new object[] {
                    returnValue,
                    msg};
            settings = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "2")};
            if (logger.ShouldTrace("ProcessCmdKey(Message&, Keys)", settings, names, values)) {
                logger.TraceLeave("ProcessCmdKey(Message&, Keys)", settings, top, System.Diagnostics.Stopwatch.GetTimestamp(), names, values);
            }
            return returnValue;
        }
        
        /// <summary>
        /// Processes the update local data using the specified data.
        /// </summary>
        /// <returns>
        /// A Dictionary&lt;string,object&gt; containing the result.
        /// </returns>
        protected override System.Collections.Generic.Dictionary<string, object> ProcessUpdateLocalData(System.Xml.XPath.XPathNavigator data) {
            // Lets the base form apply the incoming XML data first, then mirrors the current lock
            // information in the status label. The dictionary from the base call is returned
            // unchanged.
            System.Collections.Generic.Dictionary<string, object> returnValue;
            string[] names = new string[] {
                    "data"};
            object[] values = new object[] {
                    data};
            System.Tuple<string, string>[] settings = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "2")};
            long top = 0;
            if (logger.ShouldTrace("ProcessUpdateLocalData(XPathNavigator)", settings, names, values)) {
                logger.TraceEnter("ProcessUpdateLocalData(XPathNavigator)", settings, names, values);
                top = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try {
                // The base call runs first; if it throws, no status update happens and the outer
                // catch traces and re-throws the exception.
                returnValue = base.ProcessUpdateLocalData(data);
                try {
                    // A missing lock or an empty LockInfo clears the label, so text from an
                    // earlier lock does not remain on screen once there is none.
                    if (((this.ThisLock == null) 
                                || string.IsNullOrEmpty(this.ThisLock.LockInfo))) {
                        this.SetStatus(string.Empty);
                    }
                    else {
                        string lockInfo = this.ThisLock.LockInfo;
                        this.SetStatus(lockInfo);
                    }
                }
                catch (System.Exception exception) {
                    // A failure while updating the status is reported with medium severity and
                    // swallowed, so the caller still receives the result of the base call.
                    RenveFen.Client.Program.HandleError(exception, RenveFen.Client.Program.Severity.Medium, null);
                }
            }
            catch (System.Exception caughtException) {
                names = new string[] {
                        "$exception"};
                values = new object[] {
                        caughtException};
                settings = new System.Tuple<string, string>[] {
                        System.Tuple.Create<string, string>("traceLevel", "2")};
                if (logger.ShouldTrace("ProcessUpdateLocalData(XPathNavigator)", settings, names, values)) {
                    logger.TraceLeave("ProcessUpdateLocalData(XPathNavigator)", settings, top, System.Diagnostics.Stopwatch.GetTimestamp(), names, values);
                }
                throw;
            }
            // On success the leave trace records only the returned dictionary, under a null name.
            names = new string[] {
                    null};
            values = new object[] {
                    returnValue};
            settings = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "2")};
            if (logger.ShouldTrace("ProcessUpdateLocalData(XPathNavigator)", settings, names, values)) {
                logger.TraceLeave("ProcessUpdateLocalData(XPathNavigator)", settings, top, System.Diagnostics.Stopwatch.GetTimestamp(), names, values);
            }
            return returnValue;
        }
        
        /// <summary>
        /// Handles the tsddbRefresh click event using the specified sender.
        /// </summary>
        /// <param name="sender">
        /// The event sender.
        /// </param>
        /// <param name="e">
        /// The event arguments.
        /// </param>
        private void tsddbRefresh_Click(object sender, System.EventArgs e) {
            // Runs the same refresh as F5, but failures from DoRefresh are handed to
            // Program.HandleError instead of escaping from the click event.
            string[] names = new string[] {
                    "sender",
                    "e"};
            object[] values = new object[] {
                    sender,
                    e};
            System.Tuple<string, string>[] settings = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "2")};
            long top = 0;
            if (logger.ShouldTrace("tsddbRefresh_Click(Object, EventArgs)", settings, names, values)) {
                logger.TraceEnter("tsddbRefresh_Click(Object, EventArgs)", settings, names, values);
                top = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try {
                try {
                    this.DoRefresh();
                }
                catch (System.Exception exception) {
                    // The exception is not re-thrown, so the outer catch only sees an exception
                    // raised by HandleError itself.
                    RenveFen.Client.Program.HandleError(exception, RenveFen.Client.Program.Severity.Medium, null);
                }
            }
            catch (System.Exception caughtException) {
                names = new string[] {
                        "$exception"};
                values = new object[] {
                        caughtException};
                settings = new System.Tuple<string, string>[] {
                        System.Tuple.Create<string, string>("traceLevel", "2")};
                if (logger.ShouldTrace("tsddbRefresh_Click(Object, EventArgs)", settings, names, values)) {
                    logger.TraceLeave("tsddbRefresh_Click(Object, EventArgs)", settings, top, System.Diagnostics.Stopwatch.GetTimestamp(), names, values);
                }
                throw;
            }
            // The leave trace of a void method passes null names and values, so only the timings
            // are logged.
            settings = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "2")};
            if (logger.ShouldTrace("tsddbRefresh_Click(Object, EventArgs)", settings, null, null)) {
                logger.TraceLeave("tsddbRefresh_Click(Object, EventArgs)", settings, top, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }
        
        /// <summary>
        /// Sets the status using the specified status.
        /// </summary>
        /// <param name="status">
        /// The status.
        /// </param>
        protected void SetStatus(string status) {
            // Writes status straight into the status label. Any exception is traced and re-thrown
            // rather than reported, so the caller decides how to handle it, as
            // ProcessUpdateLocalData does with HandleError.
            string[] names = new string[] {
                    "status"};
            object[] values = new object[] {
                    status};
            System.Tuple<string, string>[] settings = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "2")};
            long top = 0;
            if (logger.ShouldTrace("SetStatus(String)", settings, names, values)) {
                logger.TraceEnter("SetStatus(String)", settings, names, values);
                top = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try {
                this.tsslStatus.Text = status;
            }
            catch (System.Exception caughtException) {
                names = new string[] {
                        "$exception"};
                values = new object[] {
                        caughtException};
                settings = new System.Tuple<string, string>[] {
                        System.Tuple.Create<string, string>("traceLevel", "2")};
                if (logger.ShouldTrace("SetStatus(String)", settings, names, values)) {
                    logger.TraceLeave("SetStatus(String)", settings, top, System.Diagnostics.Stopwatch.GetTimestamp(), names, values);
                }
                throw;
            }
            settings = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "2")};
            if (logger.ShouldTrace("SetStatus(String)", settings, null, null)) {
                logger.TraceLeave("SetStatus(String)", settings, top, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }
        
        /// <summary>
        /// Sets the num op using the specified sum.
        /// </summary>
        /// <param name="sum">
        /// The sum.
        /// </param>
        protected void SetNumOp(string sum) {
            // Sets the readout label to sum and hides all four drop-down items without touching
            // their Text, Enabled or Tag. The grid and spreadsheet readouts call it with an empty
            // string to clear the readout after they have reset those items themselves.
            string[] names = new string[] {
                    "sum"};
            object[] values = new object[] {
                    sum};
            System.Tuple<string, string>[] settings = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "2")};
            long top = 0;
            if (logger.ShouldTrace("SetNumOp(String)", settings, names, values)) {
                logger.TraceEnter("SetNumOp(String)", settings, names, values);
                top = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try {
                this.tsslNumOp.Text = sum;
                // Null or empty text hides the readout. Non-empty text leaves its visibility as it
                // was, so a caller that wants it shown must set Visible itself.
                if (string.IsNullOrEmpty(sum)) {
                    this.tsslNumOp.Visible = false;
                }
                // The items are hidden on every call, whatever sum holds.
                this.tsmiSum.Visible = false;
                this.tsmiSubtract.Visible = false;
                this.tsmiMultiply.Visible = false;
                this.tsmiDivide.Visible = false;
            }
            catch (System.Exception caughtException) {
                names = new string[] {
                        "$exception"};
                values = new object[] {
                        caughtException};
                settings = new System.Tuple<string, string>[] {
                        System.Tuple.Create<string, string>("traceLevel", "2")};
                if (logger.ShouldTrace("SetNumOp(String)", settings, names, values)) {
                    logger.TraceLeave("SetNumOp(String)", settings, top, System.Diagnostics.Stopwatch.GetTimestamp(), names, values);
                }
                throw;
            }
            settings = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "2")};
            if (logger.ShouldTrace("SetNumOp(String)", settings, null, null)) {
                logger.TraceLeave("SetNumOp(String)", settings, top, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }
        
        /// <summary>
        /// Sets the num op using the specified grid.
        /// </summary>
        /// <param name="grid">
        /// The grid.
        /// </param>
        protected void SetNumOp(System.Windows.Forms.DataGridView grid) {
            // Recomputes the numeric readout for the selected cells of grid. It first clears all
            // four items, then sums the selected decimal values in one pass. A second pass folds
            // the same values in reverse into a difference, product and quotient, each with its
            // own overflow flag. One decimal value shows only the sum; two or more show all four
            // results. Each result that could be computed is written as text and kept in its
            // item's Tag as a decimal for copying.
            string[] names = new string[] {
                    "grid"};
            object[] values = new object[] {
                    grid};
            System.Tuple<string, string>[] settings = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "2")};
            long top = 0;
            if (logger.ShouldTrace("SetNumOp(DataGridView)", settings, names, values)) {
                logger.TraceEnter("SetNumOp(DataGridView)", settings, names, values);
                top = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try {
                try {
                    // All four items are hidden, disabled and emptied first, so no value or Tag
                    // from an earlier selection can be shown or copied when the new selection
                    // yields fewer results or an error.
                    this.tsslNumOp.Visible = false;
                    this.tsmiSum.Visible = false;
                    this.tsmiSum.Enabled = false;
                    this.tsmiSum.Text = string.Empty;
                    this.tsmiSum.Tag = null;
                    this.tsmiSubtract.Visible = false;
                    this.tsmiSubtract.Enabled = false;
                    this.tsmiSubtract.Text = string.Empty;
                    this.tsmiSubtract.Tag = null;
                    this.tsmiMultiply.Visible = false;
                    this.tsmiMultiply.Enabled = false;
                    this.tsmiMultiply.Text = string.Empty;
                    this.tsmiMultiply.Tag = null;
                    this.tsmiDivide.Visible = false;
                    this.tsmiDivide.Enabled = false;
                    this.tsmiDivide.Text = string.Empty;
                    this.tsmiDivide.Tag = null;
                    // With nothing selected, the readout is cleared through SetNumOp(string) and
                    // no arithmetic runs. A null grid fails at this access, and the error goes to
                    // HandleError below.
                    if ((grid.SelectedCells.Count == 0)) {
                        this.SetNumOp(string.Empty);
                    }
                    else {
                        // First pass: every selected cell holding a decimal is collected in
                        // decimalCells and added to sumTotal, in the order SelectedCells
                        // enumerates them.
                        bool sumOverflow = false;
                        decimal sumTotal = 0M;
                        System.Collections.Generic.List<System.Windows.Forms.DataGridViewCell> decimalCells = new System.Collections.Generic.List<System.Windows.Forms.DataGridViewCell>();
                        foreach (System.Windows.Forms.DataGridViewCell cell in grid.SelectedCells) {
                            // Only values boxed as decimal count. Cells holding integers, doubles,
                            // strings or nothing are skipped and take no part in any of the four
                            // results.
                            if (((cell.Value != null) 
                                        && (cell.Value is decimal))) {
                                decimalCells.Add(cell);
                                try {
                                    // decimal addition throws OverflowException when the total
                                    // leaves the decimal range, roughly ±7.9e28.
                                    sumTotal = (sumTotal + ((decimal)(cell.Value)));
                                }
                                catch (System.OverflowException ) {
                                    // Breaking here stops collection, so decimalCells holds only
                                    // the cells up to and including the one that overflowed the
                                    // sum. The second pass and the two-value test then work on
                                    // that shorter list.
                                    sumOverflow = true;
                                    break;
                                }
                            }
                        }
                        // The fold results start at zero, but each is replaced by the last
                        // collected value before any other value is applied, so the starting value
                        // never enters a calculation.
                        bool subtractOverflow = false;
                        decimal subtractTotal = 0M;
                        bool multiplyOverflow = false;
                        decimal multiplyTotal = default(decimal);
                        bool divideOverflow = false;
                        decimal divideTotal = default(decimal);
                        // alreadyDividedByZero records that a zero divisor was met. Once it is
                        // set, no further division is attempted and the quotient is reported as a
                        // divide-by-zero text.
                        bool alreadyDividedByZero = false;
                        // Second pass, from the last collected value back to the first. The last
                        // value seeds each fold, and every earlier value is then subtracted,
                        // multiplied or divided in. For values 2, 3 and 10 in collection order,
                        // the seed is 10, the difference is 10 − 3 − 2 = 5, the product is 10 × 3
                        // × 2 = 60 and the quotient is 10 / 3 / 2 ≈ 1.6667.
                        for (int i = (decimalCells.Count - 1); (0 <= i); i--) {
                            System.Windows.Forms.DataGridViewCell cell = decimalCells[i];
                            // Each fold has its own overflow flag, so an overflowing product does
                            // not stop the difference or quotient from being computed. Once its
                            // flag is set, a fold skips the remaining values.
                            if (!subtractOverflow) {
                                try {
                                    // The seed is the value with the highest index in
                                    // decimalCells, so the order in which cells were selected
                                    // determines the difference and quotient.
                                    if ((i == (decimalCells.Count - 1))) {
                                        subtractTotal = ((decimal)(cell.Value));
                                    }
                                    else {
                                        subtractTotal = (subtractTotal - ((decimal)(cell.Value)));
                                    }
                                }
                                catch (System.OverflowException ) {
                                    subtractOverflow = true;
                                }
                            }
                            if (!multiplyOverflow) {
                                try {
                                    if ((i == (decimalCells.Count - 1))) {
                                        multiplyTotal = ((decimal)(cell.Value));
                                    }
                                    else {
                                        // decimal multiplication throws OverflowException when the
                                        // product exceeds the decimal range, which the catch below
                                        // turns into the multiply flag.
                                        multiplyTotal = (multiplyTotal * ((decimal)(cell.Value)));
                                    }
                                }
                                catch (System.OverflowException ) {
                                    multiplyOverflow = true;
                                }
                            }
                            if (!divideOverflow) {
                                try {
                                    if ((i == (decimalCells.Count - 1))) {
                                        // The seed is the dividend, so a zero there is allowed.
                                        // For example, values 5 then 0 in collection order give 0
                                        // / 5 = 0.
                                        divideTotal = ((decimal)(cell.Value));
                                    }
                                    else if (!alreadyDividedByZero) {
                                        // A zero divisor is checked before dividing because
                                        // decimal division by zero throws DivideByZeroException,
                                        // which the OverflowException catch below would not
                                        // handle.
                                        if ((((decimal)(cell.Value)) == decimal.Zero)) {
                                            alreadyDividedByZero = true;
                                        }
                                        else {
                                            // Division can still overflow when the divisor is very
                                            // small, for example decimal.MaxValue / 0.5. The catch
                                            // below records that in divideOverflow.
                                            divideTotal = (divideTotal / ((decimal)(cell.Value)));
                                        }
                                    }
                                }
                                catch (System.OverflowException ) {
                                    divideOverflow = true;
                                }
                            }
                        }
                        // If the selection held no decimal values, the readout is cleared just as
                        // for an empty selection.
                        if ((decimalCells.Count == 0)) {
                            this.SetNumOp(string.Empty);
                        }
                        else {
                            // Only a sum that did not overflow gets a Tag and is enabled. The text
                            // uses the form's NumberFormat with the invariant culture, so it does
                            // not follow the user's regional settings.
                            if (!sumOverflow) {
                                this.tsmiSum.Text = sumTotal.ToString(this.NumberFormat, System.Globalization.CultureInfo.InvariantCulture);
                                this.tsmiSum.Tag = sumTotal;
                                this.tsmiSum.Enabled = true;
                            }
                            else {
                                // On overflow the item shows a message but stays disabled with a
                                // null Tag, so it cannot be clicked and nothing can be copied from
                                // it.
                                this.tsmiSum.Text = "Value too large/small";
                            }
                            // The readout and the sum item are shown for any selection with at
                            // least one decimal value, even when the sum overflowed.
                            this.tsslNumOp.Visible = true;
                            this.tsmiSum.Visible = true;
                            // Difference, product and quotient are shown only for two or more
                            // values, because with a single value each would just equal that
                            // value.
                            if ((decimalCells.Count >= 2)) {
                                if (!subtractOverflow) {
                                    this.tsmiSubtract.Text = subtractTotal.ToString(this.NumberFormat, System.Globalization.CultureInfo.InvariantCulture);
                                    this.tsmiSubtract.Tag = subtractTotal;
                                    this.tsmiSubtract.Enabled = true;
                                }
                                else {
                                    this.tsmiSubtract.Text = "Value too large/small";
                                }
                                this.tsmiSubtract.Visible = true;
                                if (!multiplyOverflow) {
                                    this.tsmiMultiply.Text = multiplyTotal.ToString(this.NumberFormat, System.Globalization.CultureInfo.InvariantCulture);
                                    this.tsmiMultiply.Tag = multiplyTotal;
                                    this.tsmiMultiply.Enabled = true;
                                }
                                else {
                                    this.tsmiMultiply.Text = "Value too large/small";
                                }
                                this.tsmiMultiply.Visible = true;
                                if (!divideOverflow) {
                                    // A zero divisor puts a text in place of the quotient, and the
                                    // item stays disabled with no Tag.
                                    if (alreadyDividedByZero) {
                                        this.tsmiDivide.Text = "Divide by zero";
                                    }
                                    else {
                                        this.tsmiDivide.Text = divideTotal.ToString(this.NumberFormat, System.Globalization.CultureInfo.InvariantCulture);
                                        this.tsmiDivide.Tag = divideTotal;
                                        this.tsmiDivide.Enabled = true;
                                    }
                                }
                                else {
                                    // An overflow during division stopped the quotient fold, so
                                    // the item shows the overflow text and stays disabled.
                                    this.tsmiDivide.Text = "Value too large/small";
                                }
                                this.tsmiDivide.Visible = true;
                            }
                            // The lambdas choose between "Sum: Err" and the formatted sum. When at
                            // least two values were collected, they add "Diff: Err" or the
                            // formatted difference. The product and quotient appear only in the
                            // drop-down items.
                            this.tsslNumOp.Text = new System.Text.StringBuilder().AppendIfElse((() => sumOverflow), (sb2 => sb2.AppendFormat("Sum: Err")), (sb2 => sb2.AppendFormat("Sum: {0}", sumTotal.ToString(this.NumberFormat, System.Globalization.CultureInfo.InvariantCulture)))).AppendWhen((() => (2 <= decimalCells.Count)), (sb2 => sb2.AppendIfElse((() => subtractOverflow), (sb3 => sb3.AppendFormat("   Diff: Err")), (sb3 => sb3.AppendFormat("   Diff: {0}", subtractTotal.ToString(this.NumberFormat, System.Globalization.CultureInfo.InvariantCulture)))))).ToString();
                        }
                    }
                }
                catch (System.Exception exception) {
                    // Any failure in the readout, a null grid included, is reported with medium
                    // severity and swallowed. Because the reset above runs first, a later failure
                    // leaves the items hidden.
                    RenveFen.Client.Program.HandleError(exception, RenveFen.Client.Program.Severity.Medium, null);
                }
            }
            catch (System.Exception caughtException) {
                names = new string[] {
                        "$exception"};
                values = new object[] {
                        caughtException};
                settings = new System.Tuple<string, string>[] {
                        System.Tuple.Create<string, string>("traceLevel", "2")};
                if (logger.ShouldTrace("SetNumOp(DataGridView)", settings, names, values)) {
                    logger.TraceLeave("SetNumOp(DataGridView)", settings, top, System.Diagnostics.Stopwatch.GetTimestamp(), names, values);
                }
                throw;
            }
            settings = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "2")};
            if (logger.ShouldTrace("SetNumOp(DataGridView)", settings, null, null)) {
                logger.TraceLeave("SetNumOp(DataGridView)", settings, top, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }
        
        /// <summary>
        /// Sets the sum using the specified cells.
        /// </summary>
        /// <param name="cells">
        /// The cells.
        /// </param>
        protected void SetSum(DevExpress.Spreadsheet.CellRange cells) {
            // Spreadsheet counterpart of SetNumOp(DataGridView). It uses the same two passes, item
            // states and label text, but reads the numeric cells of cells as double and only
            // processes ranges within the size limit below. Results are stored in the Tags as
            // double, which CopyNumericValue formats the same way as decimals.
            string[] names = new string[] {
                    "cells"};
            object[] values = new object[] {
                    cells};
            System.Tuple<string, string>[] settings = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "2")};
            long top = 0;
            if (logger.ShouldTrace("SetSum(CellRange)", settings, names, values)) {
                logger.TraceEnter("SetSum(CellRange)", settings, names, values);
                top = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try {
                try {
                    // Same reset as for the grid, so results of an earlier selection cannot be
                    // shown or copied.
                    this.tsslNumOp.Visible = false;
                    this.tsmiSum.Visible = false;
                    this.tsmiSum.Enabled = false;
                    this.tsmiSum.Text = string.Empty;
                    this.tsmiSum.Tag = null;
                    this.tsmiSubtract.Visible = false;
                    this.tsmiSubtract.Enabled = false;
                    this.tsmiSubtract.Text = string.Empty;
                    this.tsmiSubtract.Tag = null;
                    this.tsmiMultiply.Visible = false;
                    this.tsmiMultiply.Enabled = false;
                    this.tsmiMultiply.Text = string.Empty;
                    this.tsmiMultiply.Tag = null;
                    this.tsmiDivide.Visible = false;
                    this.tsmiDivide.Enabled = false;
                    this.tsmiDivide.Text = string.Empty;
                    this.tsmiDivide.Tag = null;
                    // An empty range, or one whose count is above 10000, clears the readout
                    // instead of being iterated.
                    if (((cells.Count(true, true) == 0) 
                                || (cells.Count(true, true) > 10000))) {
                        this.SetNumOp(string.Empty);
                    }
                    else {
                        bool sumOverflow = false;
                        // Values are read through NumericValue as double. Only cells whose Value
                        // is non-null and IsNumeric are collected, so text, empty and other
                        // non-numeric cells are skipped.
                        double sumTotal = 0;
                        System.Collections.Generic.List<DevExpress.Spreadsheet.CellRange> doubleCells = new System.Collections.Generic.List<DevExpress.Spreadsheet.CellRange>();
                        foreach (DevExpress.Spreadsheet.Cell cell in cells) {
                            if (((cell.Value != null) 
                                        && cell.Value.IsNumeric)) {
                                doubleCells.Add(cell);
                                try {
                                    sumTotal = (sumTotal + cell.Value.NumericValue);
                                }
                                catch (System.OverflowException ) {
                                    sumOverflow = true;
                                    break;
                                }
                            }
                        }
                        bool subtractOverflow = false;
                        double subtractTotal = 0;
                        bool multiplyOverflow = false;
                        double multiplyTotal = default(double);
                        bool divideOverflow = false;
                        double divideTotal = default(double);
                        bool alreadyDividedByZero = false;
                        // Same reverse fold as the grid version: the last numeric cell seeds the
                        // difference, product and quotient, and the earlier ones are applied from
                        // last to first.
                        for (int i = (doubleCells.Count - 1); (0 <= i); i--) {
                            DevExpress.Spreadsheet.CellRange cell = doubleCells[i];
                            if (!subtractOverflow) {
                                try {
                                    if ((i == (doubleCells.Count - 1))) {
                                        // As with decimals, the seed replaces the zero start
                                        // value, so the start value never enters the result.
                                        subtractTotal = cell.Value.NumericValue;
                                    }
                                    else {
                                        subtractTotal = (subtractTotal - cell.Value.NumericValue);
                                    }
                                }
                                catch (System.OverflowException ) {
                                    subtractOverflow = true;
                                }
                            }
                            if (!multiplyOverflow) {
                                try {
                                    if ((i == (doubleCells.Count - 1))) {
                                        multiplyTotal = cell.Value.NumericValue;
                                    }
                                    else {
                                        multiplyTotal = (multiplyTotal * cell.Value.NumericValue);
                                    }
                                }
                                catch (System.OverflowException ) {
                                    multiplyOverflow = true;
                                }
                            }
                            if (!divideOverflow) {
                                try {
                                    if ((i == (doubleCells.Count - 1))) {
                                        divideTotal = cell.Value.NumericValue;
                                    }
                                    else if (!alreadyDividedByZero) {
                                        // Only an exact zero counts as a zero divisor here. Once
                                        // it is found, the quotient stops changing and is reported
                                        // with the divide-by-zero text.
                                        if ((cell.Value.NumericValue == 0)) {
                                            alreadyDividedByZero = true;
                                        }
                                        else {
                                            divideTotal = (divideTotal / cell.Value.NumericValue);
                                        }
                                    }
                                }
                                catch (System.OverflowException ) {
                                    divideOverflow = true;
                                }
                            }
                        }
                        // A range with no numeric cell clears the readout, just as an empty range
                        // does.
                        if ((doubleCells.Count == 0)) {
                            this.SetNumOp(string.Empty);
                        }
                        else {
                            // The Tag holds a double here, which sends CopyNumericValue down its
                            // double branch.
                            if (!sumOverflow) {
                                this.tsmiSum.Text = sumTotal.ToString(this.NumberFormat, System.Globalization.CultureInfo.InvariantCulture);
                                this.tsmiSum.Tag = sumTotal;
                                this.tsmiSum.Enabled = true;
                            }
                            else {
                                this.tsmiSum.Text = "Value too large/small";
                            }
                            this.tsslNumOp.Visible = true;
                            this.tsmiSum.Visible = true;
                            // As for the grid, the difference, product and quotient need at least
                            // two numeric cells.
                            if ((doubleCells.Count >= 2)) {
                                if (!subtractOverflow) {
                                    this.tsmiSubtract.Text = subtractTotal.ToString(this.NumberFormat, System.Globalization.CultureInfo.InvariantCulture);
                                    this.tsmiSubtract.Tag = subtractTotal;
                                    this.tsmiSubtract.Enabled = true;
                                }
                                else {
                                    this.tsmiSubtract.Text = "Value too large/small";
                                }
                                this.tsmiSubtract.Visible = true;
                                if (!multiplyOverflow) {
                                    this.tsmiMultiply.Text = multiplyTotal.ToString(this.NumberFormat, System.Globalization.CultureInfo.InvariantCulture);
                                    this.tsmiMultiply.Tag = multiplyTotal;
                                    this.tsmiMultiply.Enabled = true;
                                }
                                else {
                                    this.tsmiMultiply.Text = "Value too large/small";
                                }
                                this.tsmiMultiply.Visible = true;
                                if (!divideOverflow) {
                                    if (alreadyDividedByZero) {
                                        this.tsmiDivide.Text = "Divide by zero";
                                    }
                                    else {
                                        this.tsmiDivide.Text = divideTotal.ToString(this.NumberFormat, System.Globalization.CultureInfo.InvariantCulture);
                                        this.tsmiDivide.Tag = divideTotal;
                                        this.tsmiDivide.Enabled = true;
                                    }
                                }
                                else {
                                    this.tsmiDivide.Text = "Value too large/small";
                                }
                                this.tsmiDivide.Visible = true;
                            }
                            // The label text is built the same way as in the grid version, from
                            // the double results.
                            this.tsslNumOp.Text = new System.Text.StringBuilder().AppendIfElse((() => sumOverflow), (sb2 => sb2.AppendFormat("Sum: Err")), (sb2 => sb2.AppendFormat("Sum: {0}", sumTotal.ToString(this.NumberFormat, System.Globalization.CultureInfo.InvariantCulture)))).AppendWhen((() => (2 <= doubleCells.Count)), (sb2 => sb2.AppendIfElse((() => subtractOverflow), (sb3 => sb3.AppendFormat("   Diff: Err")), (sb3 => sb3.AppendFormat("   Diff: {0}", subtractTotal.ToString(this.NumberFormat, System.Globalization.CultureInfo.InvariantCulture)))))).ToString();
                        }
                    }
                }
                catch (System.Exception exception) {
                    // Errors are reported with medium severity and swallowed, so a failing
                    // spreadsheet selection does not reach the caller.
                    RenveFen.Client.Program.HandleError(exception, RenveFen.Client.Program.Severity.Medium, null);
                }
            }
            catch (System.Exception caughtException) {
                names = new string[] {
                        "$exception"};
                values = new object[] {
                        caughtException};
                settings = new System.Tuple<string, string>[] {
                        System.Tuple.Create<string, string>("traceLevel", "2")};
                if (logger.ShouldTrace("SetSum(CellRange)", settings, names, values)) {
                    logger.TraceLeave("SetSum(CellRange)", settings, top, System.Diagnostics.Stopwatch.GetTimestamp(), names, values);
                }
                throw;
            }
            settings = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "2")};
            if (logger.ShouldTrace("SetSum(CellRange)", settings, null, null)) {
                logger.TraceLeave("SetSum(CellRange)", settings, top, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }
        
        /// <summary>
        /// Copies the numeric value using the specified item.
        /// </summary>
        /// <param name="item">
        /// The item.
        /// </param>
        private void CopyNumericValue(System.Windows.Forms.ToolStripMenuItem item) {
            // Copies the number kept in an item's Tag to the clipboard as text, formatted with
            // NumberFormat under the invariant culture like the item's own text. A null Tag, which
            // the readouts leave on items without a valid result, copies nothing. A Tag of any
            // type other than decimal or double copies "0".
            string[] names = new string[] {
                    "item"};
            object[] values = new object[] {
                    item};
            System.Tuple<string, string>[] settings = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "2")};
            long top = 0;
            if (logger.ShouldTrace("CopyNumericValue(ToolStripMenuItem)", settings, names, values)) {
                logger.TraceEnter("CopyNumericValue(ToolStripMenuItem)", settings, names, values);
                top = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try {
                if ((item.Tag != null)) {
                    // text keeps its default of "0" unless the Tag is a decimal or a double.
                    string text = "0";
                    if ((item.Tag is decimal)) {
                        decimal number = ((decimal)(item.Tag));
                        // The stored number is formatted again rather than taken from the item
                        // text, so the copy matches what is shown because both use the same format
                        // and culture.
                        text = number.ToString(this.NumberFormat, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    else if ((item.Tag is double)) {
                        double number = ((double)(item.Tag));
                        text = number.ToString(this.NumberFormat, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    // Replaces the clipboard contents with the text. An exception here is traced
                    // and re-thrown, and it also leaves the click handler, since the handlers do
                    // not catch it.
                    System.Windows.Forms.Clipboard.SetText(text);
                }
            }
            catch (System.Exception caughtException) {
                names = new string[] {
                        "$exception"};
                values = new object[] {
                        caughtException};
                settings = new System.Tuple<string, string>[] {
                        System.Tuple.Create<string, string>("traceLevel", "2")};
                if (logger.ShouldTrace("CopyNumericValue(ToolStripMenuItem)", settings, names, values)) {
                    logger.TraceLeave("CopyNumericValue(ToolStripMenuItem)", settings, top, System.Diagnostics.Stopwatch.GetTimestamp(), names, values);
                }
                throw;
            }
            settings = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "2")};
            if (logger.ShouldTrace("CopyNumericValue(ToolStripMenuItem)", settings, null, null)) {
                logger.TraceLeave("CopyNumericValue(ToolStripMenuItem)", settings, top, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }
        
        /// <summary>
        /// Handles the tsmiDivide click event using the specified sender.
        /// </summary>
        /// <param name="sender">
        /// The event sender.
        /// </param>
        /// <param name="e">
        /// The event arguments.
        /// </param>
        private void tsmiDivide_Click(object sender, System.EventArgs e) {
            // The four item click handlers differ only in the item they pass to CopyNumericValue.
            // Each copies the value of its own item rather than looking at sender.
            string[] names = new string[] {
                    "sender",
                    "e"};
            object[] values = new object[] {
                    sender,
                    e};
            System.Tuple<string, string>[] settings = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "2")};
            long top = 0;
            if (logger.ShouldTrace("tsmiDivide_Click(Object, EventArgs)", settings, names, values)) {
                logger.TraceEnter("tsmiDivide_Click(Object, EventArgs)", settings, names, values);
                top = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try {
                // Copies the quotient held in tsmiDivide's Tag, if there is one.
                this.CopyNumericValue(this.tsmiDivide);
            }
            catch (System.Exception caughtException) {
                names = new string[] {
                        "$exception"};
                values = new object[] {
                        caughtException};
                settings = new System.Tuple<string, string>[] {
                        System.Tuple.Create<string, string>("traceLevel", "2")};
                if (logger.ShouldTrace("tsmiDivide_Click(Object, EventArgs)", settings, names, values)) {
                    logger.TraceLeave("tsmiDivide_Click(Object, EventArgs)", settings, top, System.Diagnostics.Stopwatch.GetTimestamp(), names, values);
                }
                throw;
            }
            settings = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "2")};
            if (logger.ShouldTrace("tsmiDivide_Click(Object, EventArgs)", settings, null, null)) {
                logger.TraceLeave("tsmiDivide_Click(Object, EventArgs)", settings, top, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }
        
        /// <summary>
        /// Handles the tsmiMultiply click event using the specified sender.
        /// </summary>
        /// <param name="sender">
        /// The event sender.
        /// </param>
        /// <param name="e">
        /// The event arguments.
        /// </param>
        private void tsmiMultiply_Click(object sender, System.EventArgs e) {
            // Copies the product held in tsmiMultiply's Tag, if there is one.
            string[] names = new string[] {
                    "sender",
                    "e"};
            object[] values = new object[] {
                    sender,
                    e};
            System.Tuple<string, string>[] settings = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "2")};
            long top = 0;
            if (logger.ShouldTrace("tsmiMultiply_Click(Object, EventArgs)", settings, names, values)) {
                logger.TraceEnter("tsmiMultiply_Click(Object, EventArgs)", settings, names, values);
                top = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try {
                this.CopyNumericValue(this.tsmiMultiply);
            }
            catch (System.Exception caughtException) {
                names = new string[] {
                        "$exception"};
                values = new object[] {
                        caughtException};
                settings = new System.Tuple<string, string>[] {
                        System.Tuple.Create<string, string>("traceLevel", "2")};
                if (logger.ShouldTrace("tsmiMultiply_Click(Object, EventArgs)", settings, names, values)) {
                    logger.TraceLeave("tsmiMultiply_Click(Object, EventArgs)", settings, top, System.Diagnostics.Stopwatch.GetTimestamp(), names, values);
                }
                throw;
            }
            settings = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "2")};
            if (logger.ShouldTrace("tsmiMultiply_Click(Object, EventArgs)", settings, null, null)) {
                logger.TraceLeave("tsmiMultiply_Click(Object, EventArgs)", settings, top, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }
        
        /// <summary>
        /// Handles the tsmiSubtract click event using the specified sender.
        /// </summary>
        /// <param name="sender">
        /// The event sender.
        /// </param>
        /// <param name="e">
        /// The event arguments.
        /// </param>
        private void tsmiSubtract_Click(object sender, System.EventArgs e) {
            // Copies the difference held in tsmiSubtract's Tag, if there is one.
            string[] names = new string[] {
                    "sender",
                    "e"};
            object[] values = new object[] {
                    sender,
                    e};
            System.Tuple<string, string>[] settings = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "2")};
            long top = 0;
            if (logger.ShouldTrace("tsmiSubtract_Click(Object, EventArgs)", settings, names, values)) {
                logger.TraceEnter("tsmiSubtract_Click(Object, EventArgs)", settings, names, values);
                top = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try {
                this.CopyNumericValue(this.tsmiSubtract);
            }
            catch (System.Exception caughtException) {
                names = new string[] {
                        "$exception"};
                values = new object[] {
                        caughtException};
                settings = new System.Tuple<string, string>[] {
                        System.Tuple.Create<string, string>("traceLevel", "2")};
                if (logger.ShouldTrace("tsmiSubtract_Click(Object, EventArgs)", settings, names, values)) {
                    logger.TraceLeave("tsmiSubtract_Click(Object, EventArgs)", settings, top, System.Diagnostics.Stopwatch.GetTimestamp(), names, values);
                }
                throw;
            }
            settings = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "2")};
            if (logger.ShouldTrace("tsmiSubtract_Click(Object, EventArgs)", settings, null, null)) {
                logger.TraceLeave("tsmiSubtract_Click(Object, EventArgs)", settings, top, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }
        
        /// <summary>
        /// Handles the tsmiSum click event using the specified sender.
        /// </summary>
        /// <param name="sender">
        /// The event sender.
        /// </param>
        /// <param name="e">
        /// The event arguments.
        /// </param>
        private void tsmiSum_Click(object sender, System.EventArgs e) {
            // Copies the sum held in tsmiSum's Tag, if there is one.
            string[] names = new string[] {
                    "sender",
                    "e"};
            object[] values = new object[] {
                    sender,
                    e};
            System.Tuple<string, string>[] settings = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "2")};
            long top = 0;
            if (logger.ShouldTrace("tsmiSum_Click(Object, EventArgs)", settings, names, values)) {
                logger.TraceEnter("tsmiSum_Click(Object, EventArgs)", settings, names, values);
                top = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try {
                this.CopyNumericValue(this.tsmiSum);
            }
            catch (System.Exception caughtException) {
                names = new string[] {
                        "$exception"};
                values = new object[] {
                        caughtException};
                settings = new System.Tuple<string, string>[] {
                        System.Tuple.Create<string, string>("traceLevel", "2")};
                if (logger.ShouldTrace("tsmiSum_Click(Object, EventArgs)", settings, names, values)) {
                    logger.TraceLeave("tsmiSum_Click(Object, EventArgs)", settings, top, System.Diagnostics.Stopwatch.GetTimestamp(), names, values);
                }
                throw;
            }
            settings = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "2")};
            if (logger.ShouldTrace("tsmiSum_Click(Object, EventArgs)", settings, null, null)) {
                logger.TraceLeave("tsmiSum_Click(Object, EventArgs)", settings, top, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }
        
        /// <summary>
        /// Releases the unmanaged resources used by the component and optionally releases the managed resources.
        /// </summary>
        protected override void Dispose(bool disposing) {
            // Disposes the form's component container when called through Dispose rather than from
            // a finalizer, then lets the base form release its own resources.
            string[] names = new string[] {
                    "disposing"};
            object[] values = new object[] {
                    disposing};
            System.Tuple<string, string>[] settings = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "2")};
            long top = 0;
            if (logger.ShouldTrace("Dispose(Boolean)", settings, names, values)) {
                logger.TraceEnter("Dispose(Boolean)", settings, names, values);
                top = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try {
                // components is only touched when disposing is true, since managed objects are not
                // to be used during finalization. A null container is skipped.
                if ((disposing && (this.components != null))) {
                    this.components.Dispose();
                }
                // The base call runs on both paths, including when disposing is false.
                base.Dispose(disposing);
            }
            catch (System.Exception caughtException) {
                names = new string[] {
                        "$exception"};
                values = new object[] {
                        caughtException};
                settings = new System.Tuple<string, string>[] {
                        System.Tuple.Create<string, string>("traceLevel", "2")};
                if (logger.ShouldTrace("Dispose(Boolean)", settings, names, values)) {
                    logger.TraceLeave("Dispose(Boolean)", settings, top, System.Diagnostics.Stopwatch.GetTimestamp(), names, values);
                }
                throw;
            }
            settings = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "2")};
            if (logger.ShouldTrace("Dispose(Boolean)", settings, null, null)) {
                logger.TraceLeave("Dispose(Boolean)", settings, top, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }
        
        #region Windows Form Designer generated code
        
        /// <summary>
        /// Initializes the components of this form.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StatusBaseForm));
            string[] names;
            object[] values;
            System.Tuple<string, string>[] settings = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "2")};
            long top = 0;
            if (logger.ShouldTrace("InitializeComponent()", settings, null, null)) {
                logger.TraceEnter("InitializeComponent()", settings, null, null);
                top = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try {
                this.statusBar = new System.Windows.Forms.StatusStrip();
                this.tsddbRefresh = new System.Windows.Forms.ToolStripDropDownButton();
                this.tsslStatus = new System.Windows.Forms.ToolStripStatusLabel();
                this.tsslSpacer = new System.Windows.Forms.ToolStripStatusLabel();
                this.tspProgress = new System.Windows.Forms.ToolStripProgressBar();
                this.tsslNumOp = new System.Windows.Forms.ToolStripDropDownButton();
                this.tsmiDivide = new System.Windows.Forms.ToolStripMenuItem();
                this.tsmiMultiply = new System.Windows.Forms.ToolStripMenuItem();
                this.tsmiSubtract = new System.Windows.Forms.ToolStripMenuItem();
                this.tsmiSum = new System.Windows.Forms.ToolStripMenuItem();
                this.statusBar.SuspendLayout();
                this.SuspendLayout();
                this.statusBar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                            this.tsddbRefresh,
                            this.tsslStatus,
                            this.tsslSpacer,
                            this.tspProgress,
                            this.tsslNumOp});
                this.statusBar.Location = new System.Drawing.Point(0, 186);
                this.statusBar.Name = "statusBar";
                this.statusBar.ShowItemToolTips = true;
                this.statusBar.Size = new System.Drawing.Size(355, 22);
                this.statusBar.SizingGrip = false;
                this.statusBar.TabIndex = 4;
                this.tsddbRefresh.AutoToolTip = false;
                this.tsddbRefresh.Image = global::RenveFen.Client.Properties.Resources.arrow_refresh;
                this.tsddbRefresh.ImageTransparentColor = System.Drawing.Color.Magenta;
                this.tsddbRefresh.Name = "tsddbRefresh";
                this.tsddbRefresh.ShowDropDownArrow = false;
                this.tsddbRefresh.Size = new System.Drawing.Size(89, 20);
                this.tsddbRefresh.Text = "Refresh (F5)";
                this.tsddbRefresh.Click += new System.EventHandler(this.tsddbRefresh_Click);
                this.tsslStatus.Name = "tsslStatus";
                this.tsslStatus.Size = new System.Drawing.Size(0, 17);
                this.tsslSpacer.Name = "tsslSpacer";
                this.tsslSpacer.Size = new System.Drawing.Size(38, 17);
                this.tsslSpacer.Spring = true;
                this.tspProgress.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
                this.tspProgress.Name = "tspProgress";
                this.tspProgress.Size = new System.Drawing.Size(100, 16);
                this.tspProgress.Step = 0;
                this.tspProgress.Visible = false;
                this.tsslNumOp.AutoToolTip = false;
                this.tsslNumOp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
                this.tsslNumOp.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
                            this.tsmiSum,
                            this.tsmiSubtract,
                            this.tsmiMultiply,
                            this.tsmiDivide});
                this.tsslNumOp.Name = "tsslNumOp";
                this.tsslNumOp.Size = new System.Drawing.Size(80, 20);
                this.tsslNumOp.Text = "Difference: ";
                this.tsmiDivide.Image = global::RenveFen.Client.Properties.Resources.divide;
                this.tsmiDivide.Name = "tsmiDivide";
                this.tsmiDivide.Size = new System.Drawing.Size(180, 22);
                this.tsmiDivide.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
                this.tsmiDivide.ToolTipText = "Click to copy";
                this.tsmiDivide.Click += new System.EventHandler(this.tsmiDivide_Click);
                this.tsmiMultiply.Image = global::RenveFen.Client.Properties.Resources.times;
                this.tsmiMultiply.Name = "tsmiMultiply";
                this.tsmiMultiply.Size = new System.Drawing.Size(180, 22);
                this.tsmiMultiply.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
                this.tsmiMultiply.ToolTipText = "Click to copy";
                this.tsmiMultiply.Click += new System.EventHandler(this.tsmiMultiply_Click);
                this.tsmiSubtract.Image = global::RenveFen.Client.Properties.Resources.minus;
                this.tsmiSubtract.Name = "tsmiSubtract";
                this.tsmiSubtract.Size = new System.Drawing.Size(180, 22);
                this.tsmiSubtract.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
                this.tsmiSubtract.ToolTipText = "Click to copy";
                this.tsmiSubtract.Click += new System.EventHandler(this.tsmiSubtract_Click);
                this.tsmiSum.Image = global::RenveFen.Client.Properties.Resources.plus;
                this.tsmiSum.Name = "tsmiSum";
                this.tsmiSum.Size = new System.Drawing.Size(180, 22);
                this.tsmiSum.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
                this.tsmiSum.ToolTipText = "Click to copy";
                this.tsmiSum.Click += new System.EventHandler(this.tsmiSum_Click);
                this.Appearance.Options.UseFont = true;
                this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
                this.ClientSize = new System.Drawing.Size(355, 208);
                this.Controls.Add(this.statusBar);
                ((DevExpress.XtraEditors.BaseFormIconOptions)(this.IconOptions)).Icon = ((System.Drawing.Icon)(resources.GetObject("StatusBaseForm.IconOptions.Icon")));
                this.Name = "StatusBaseForm";
                this.Text = "StatusBaseForm";
                this.statusBar.ResumeLayout(false);
                this.statusBar.PerformLayout();
                this.ResumeLayout(false);
                this.PerformLayout();
            }
            catch (System.Exception caughtException) {
                names = new string[] {
                        "$exception"};
                values = new object[] {
                        caughtException};
                settings = new System.Tuple<string, string>[] {
                        System.Tuple.Create<string, string>("traceLevel", "2")};
                if (logger.ShouldTrace("InitializeComponent()", settings, names, values)) {
                    logger.TraceLeave("InitializeComponent()", settings, top, System.Diagnostics.Stopwatch.GetTimestamp(), names, values);
                }
                throw;
            }
            settings = new System.Tuple<string, string>[] {
                    System.Tuple.Create<string, string>("traceLevel", "2")};
            if (logger.ShouldTrace("InitializeComponent()", settings, null, null)) {
                logger.TraceLeave("InitializeComponent()", settings, top, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }
        #endregion
    }
}
