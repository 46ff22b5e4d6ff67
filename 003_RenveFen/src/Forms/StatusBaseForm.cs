/*
 * Adds a status strip to grid-based forms, with a refresh button and an F5 shortcut that both call
 * DoRefresh, a text slot that shows lock information after each local-data update, a hidden
 * progress bar, and a drop-down that summarises numeric selections. SetNumOp(DataGridView) and
 * SetSum(IRange) compute the sum, difference, product and quotient of the selected decimal or
 * double cells. They write each result into one of four menu items and build the drop-down caption
 * from the sum and difference. Each valid result is kept in its item's Tag, and clicking the item
 * copies it to the clipboard, formatted with NumberFormat. Exceptions in the handlers and
 * calculations go to Program.HandleError instead of propagating.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using System.Xml.XPath;
using RenveFen.Data;
using global::RenveFen.Utilities;
using SpreadsheetGear;
using global::RenveFen.Tracer.Serilog.Adapters;
namespace RenveFen.Forms
{
    /// <summary>
    /// Base form for grid screens that need a refresh control, a lock status line and selection
    /// arithmetic; derived forms call SetStatus, SetNumOp or SetSum when their data or selection
    /// changes.
    /// </summary>
    public class StatusBaseForm : GridBaseForm
    {
        /// <summary>
        /// One logger shared by every instance of the form.
        /// </summary>
        private static LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(StatusBaseForm));

        public StatusBaseForm()
        {
            InitializeComponent();
            // The ToolStripProgressBar and its inner ProgressBar only exist after
            // InitializeComponent, so the style can only be set here.
            tspProgress.ProgressBar.Style = ProgressBarStyle.Continuous;
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Always respond to F5
            if (keyData == Keys.F5)
            {
                DoRefresh();
                return true;
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
        {
            // The base update runs first and its dictionary is returned unchanged, so this
            // override only adds the status side effect.
            var ret = base.ProcessUpdateLocalData(data);

            // Check object status and set.  We do this here as it's
            // a common event to most objects, as most objects rely on
            // server-synchronized data.
            try
            {
                // No lock established, clear status
                if ((ThisLock == null) || String.IsNullOrEmpty(ThisLock.LockInfo))
                    SetStatus(String.Empty);
                else
                {
                    // A non-empty LockInfo is shown as is; a null lock or empty LockInfo clears
                    // the label instead.
                    string status = ThisLock.LockInfo;
                    SetStatus(status);
                }
            }
            catch (Exception error)
            {
                // A failure while setting the status is reported but does not stop the base result
                // from being returned.
                Program.HandleError(error);
            }
            return ret;
        }

        private void tsddbRefresh_Click(object sender, EventArgs e)
        {
            try
            {
                DoRefresh();
            }
            catch (Exception error)
            {
                Program.HandleError(error);
            }
        }

        protected void SetStatus(string status)
        {
            // Plain text slot on the left of the strip, sized to its content.
            tsslStatus.Text = status;
        }
        protected void SetNumOp(string sum)
        {
            // An empty or null value hides the drop-down, while a non-empty value leaves its
            // visibility unchanged. All four menu items are hidden either way, so this overload
            // shows text with no per-operation results.
            tsslNumOp.Text = sum;

            if (String.IsNullOrEmpty(sum))
                tsslNumOp.Visible = false;

            tsmiSum.Visible = false;
            tsmiSubtract.Visible = false;
            tsmiMultiply.Visible = false;
            tsmiDivide.Visible = false;
        }

        protected void SetNumOp(DataGridView grid)
        {
            try
            {
                // Every item is reset to hidden, disabled, blank and untagged first, so nothing
                // from the previous selection survives any exit path below.
                tsslNumOp.Visible = false;

                tsmiSum.Visible = false;
                tsmiSum.Enabled = false;
                tsmiSum.Text = String.Empty;
                tsmiSum.Tag = null;

                tsmiSubtract.Visible = false;
                tsmiSubtract.Enabled = false;
                tsmiSubtract.Text = String.Empty;
                tsmiSubtract.Tag = null;

                tsmiMultiply.Visible = false;
                tsmiMultiply.Enabled = false;
                tsmiMultiply.Text = String.Empty;
                tsmiMultiply.Tag = null;

                tsmiDivide.Visible = false;
                tsmiDivide.Enabled = false;
                tsmiDivide.Text = String.Empty;
                tsmiDivide.Tag = null;

                // nothing...
                if (grid.SelectedCells.Count == 0)
                    SetNumOp(String.Empty);

                // numbers...
                else
                {
                    // Each operation has its own overflow flag, so one operation that fails still
                    // lets the others show their results.
                    bool sumOverflow = false, subtractOverflow = false, timesOverflow = false, divideOverflow = false;

                    decimal sumTotal = 0;
                    List<DataGridViewCell> decimalCells = new List<DataGridViewCell>();
                    // Only cells whose Value is a boxed decimal are collected; nulls, text and
                    // other numeric types are skipped. On a sum overflow the loop breaks, so
                    // decimalCells then holds only the cells up to that point and the later
                    // operations run over that shorter list.
                    foreach (DataGridViewCell cell in grid.SelectedCells)
                        if ((cell.Value != null) && (cell.Value is decimal))
                        {
                            decimalCells.Add(cell);

                            // Only catch exceptions for calculations
                            try { sumTotal += (decimal)cell.Value; }
                            catch (OverflowException) { sumOverflow = true; break; }
                        }

                    decimal? subtractTotal = null, multiplyTotal = null, divideTotal = null;
                    bool divideByZero = false;
                    // subtract, multiply, divide available only for 2+ cell selections
                    for (int i = decimalCells.Count - 1; i >= 0; i--)
                    {
                        DataGridViewCell cell = decimalCells[i];

                        if (!subtractOverflow)
                            // Only catch exceptions for calculations
                            try
                            {
                                if (subtractTotal == null)
                                    subtractTotal = (decimal)cell.Value;
                                else
                                    subtractTotal = subtractTotal - (decimal)cell.Value;
                            }
                            catch (OverflowException) { subtractOverflow = true; }

                        if (!timesOverflow)
                            // Only catch exceptions for calculations
                            try
                            {
                                if (multiplyTotal == null)
                                    multiplyTotal = (decimal)cell.Value;
                                else
                                    multiplyTotal = multiplyTotal * (decimal)cell.Value;
                            }
                            catch (OverflowException) { timesOverflow = true; }

                        if (!divideOverflow)
                            // Only catch exceptions for calculations
                            try
                            {
                                // The seed may be zero without error. A later zero divisor sets
                                // divideByZero, and every divisor after it is skipped.
                                if (divideTotal == null)
                                    divideTotal = (decimal)cell.Value;
                                else
                                    if (!divideByZero)
                                    if ((decimal)cell.Value == 0)
                                        divideByZero = true;
                                    else
                                        divideTotal = divideTotal / (decimal)cell.Value;
                            }
                            catch (OverflowException) { divideOverflow = true; }
                    }

                    // A selection with no decimal cells, such as text only, is treated the same as
                    // an empty selection.
                    if (decimalCells.Count == 0)
                        SetNumOp(String.Empty);
                    else
                    {
                        // SUM always visible
                        if (!sumOverflow)
                        {
                            // The Tag keeps the unformatted total, and CopyNumericValue formats it
                            // again when the item is clicked.
                            tsmiSum.Text = sumTotal.ToString(NumberFormat, CultureInfo.InvariantCulture);
                            tsmiSum.Tag = sumTotal;
                            tsmiSum.Enabled = true;
                        }
                        else
                            tsmiSum.Text = "Value too large/small";
                        tsslNumOp.Visible = true;
                        tsmiSum.Visible = true;

                        // subtract, multiply, divide optionally visible
                        if (decimalCells.Count >= 2)
                        {
                            if (!subtractOverflow)
                            {
                                tsmiSubtract.Text = subtractTotal.Value.ToString(NumberFormat, CultureInfo.InvariantCulture);
                                tsmiSubtract.Tag = subtractTotal;
                                tsmiSubtract.Enabled = true;
                            }
                            else
                                tsmiSubtract.Text = "Value too large/small";
                            tsmiSubtract.Visible = true;

                            if (!timesOverflow)
                            {
                                tsmiMultiply.Text = multiplyTotal.Value.ToString(NumberFormat, CultureInfo.InvariantCulture);
                                tsmiMultiply.Tag = multiplyTotal;
                                tsmiMultiply.Enabled = true;
                            }
                            else
                                tsmiMultiply.Text = "Value too large/small";
                            tsmiMultiply.Visible = true;

                            if (!divideOverflow)
                            {
                                // After a zero divisor the item stays visible with its message but
                                // is left disabled and untagged, so it has nothing to copy.
                                if (divideByZero)
                                    tsmiDivide.Text = "Divide by zero";
                                else if (divideTotal != null)
                                {
                                    tsmiDivide.Text = divideTotal.Value.ToString(NumberFormat, CultureInfo.InvariantCulture);
                                    tsmiDivide.Tag = divideTotal;
                                    tsmiDivide.Enabled = true;
                                }
                            }
                            else
                                tsmiDivide.Text = "Value too large/small";
                            tsmiDivide.Visible = true;
                        }

                        // create label built of everything successfully calculated
                        var sb = new StringBuilder()
                            .AppendIfElse(() => sumOverflow, sb2 => sb2.AppendFormat("{0}", "Sum: Err"), sb2 => sb2.AppendFormat("{0}", "Sum: " + sumTotal.ToString(NumberFormat, CultureInfo.InvariantCulture)))
                            .AppendWhen(() => decimalCells.Count >= 2, sb2 => sb2.AppendIfElse(() => subtractOverflow, sb3 => sb3.AppendFormat("{0}", "   Diff: Err"), sb3 => sb3.AppendFormat("{0}", "   Diff: " + subtractTotal.Value.ToString(NumberFormat, CultureInfo.InvariantCulture))));
                        // For the [2, 5, 9] example the caption reads "Sum: 16   Diff: 2". The
                        // product and quotient appear only in the drop-down, and a failed part
                        // shows "Err" in its place.
                        tsslNumOp.Text = sb.ToString();
                    }
                }
            }
            catch (Exception error)
            {
                Program.HandleError(error);
            }
        }

        /// <summary>
        /// Works like SetNumOp(DataGridView) on a SpreadsheetGear range of double values. Ranges
        /// with more than 10000 cells are treated as empty, which bounds the per-cell loop.
        /// </summary>
        protected void SetSum(IRange cells)
        {
            try
            {
                tsslNumOp.Visible = false;

                tsmiSum.Visible = false;
                tsmiSum.Enabled = false;
                tsmiSum.Text = String.Empty;
                tsmiSum.Tag = null;

                tsmiSubtract.Visible = false;
                tsmiSubtract.Enabled = false;
                tsmiSubtract.Text = String.Empty;
                tsmiSubtract.Tag = null;

                tsmiMultiply.Visible = false;
                tsmiMultiply.Enabled = false;
                tsmiMultiply.Text = String.Empty;
                tsmiMultiply.Tag = null;

                tsmiDivide.Visible = false;
                tsmiDivide.Enabled = false;
                tsmiDivide.Text = String.Empty;
                tsmiDivide.Tag = null;

                // nothing... or too many cells ...
                if ((cells.CellCount == 0) || (cells.CellCount > 10000))
                    SetNumOp(String.Empty);

                // numbers...
                else
                {
                    bool sumOverflow = false, subtractOverflow = false, timesOverflow = false, divideOverflow = false;

                    double sumTotal = 0;
                    List<global::SpreadsheetGear.IRange> doubleCells = new List<global::SpreadsheetGear.IRange>();
                    // Enumerating the range yields each cell as its own IRange. Only values boxed
                    // as double are counted, and every other value is skipped.
                    foreach (global::SpreadsheetGear.IRange cell in cells)
                        if ((cell.Value != null) && (cell.Value is double))
                        {
                            doubleCells.Add(cell);

                            // Only catch exceptions for calculations
                            try { sumTotal += (double)cell.Value; }
                            catch (OverflowException) { sumOverflow = true; break; }
                        }

                    double? subtractTotal = null, multiplyTotal = null, divideTotal = null;
                    bool divideByZero = false;
                    // subtract, multiply, divide available only for 2+ cell selections
                    for (int i = doubleCells.Count - 1; i >= 0; i--)
                    {
                        global::SpreadsheetGear.IRange cell = doubleCells[i];

                        if (!subtractOverflow)
                            // Only catch exceptions for calculations
                            try
                            {
                                if (subtractTotal == null)
                                    subtractTotal = (double)cell.Value;
                                else
                                    subtractTotal = subtractTotal - (double)cell.Value;
                            }
                            catch (OverflowException) { subtractOverflow = true; }

                        if (!timesOverflow)
                            // Only catch exceptions for calculations
                            try
                            {
                                if (multiplyTotal == null)
                                    multiplyTotal = (double)cell.Value;
                                else
                                    multiplyTotal = multiplyTotal * (double)cell.Value;
                            }
                            catch (OverflowException) { timesOverflow = true; }

                        if (!divideOverflow)
                            // Only catch exceptions for calculations
                            try
                            {
                                // Same zero-divisor rule as the grid version: the first zero
                                // divisor flags the quotient, and any divisors after it are
                                // ignored.
                                if (divideTotal == null)
                                    divideTotal = (double)cell.Value;
                                else 
                                    if (!divideByZero)
                                    if ((double)cell.Value == 0)
                                        divideByZero = true;
                                    else
                                        divideTotal = divideTotal / (double)cell.Value;
                            }
                            catch (OverflowException) { divideOverflow = true; }
                    }

                    // No numeric cell in the range clears the drop-down, the same as an empty
                    // range.
                    if (doubleCells.Count == 0)
                        SetNumOp(String.Empty);
                    else
                    {
                        // SUM always visible
                        if (!sumOverflow)
                        {
                            tsmiSum.Text = sumTotal.ToString(NumberFormat, CultureInfo.InvariantCulture);
                            // The Tag holds a double here; CopyNumericValue tells it apart from
                            // the grid's decimal by its type.
                            tsmiSum.Tag = sumTotal;
                            tsmiSum.Enabled = true;
                        }
                        else
                            tsmiSum.Text = "Value too large/small";
                        tsslNumOp.Visible = true;
                        tsmiSum.Visible = true;

                        // subtract, multiply, divide optionally visible
                        if (doubleCells.Count >= 2)
                        {
                            if (!subtractOverflow)
                            {
                                tsmiSubtract.Text = subtractTotal.Value.ToString(NumberFormat, CultureInfo.InvariantCulture);
                                tsmiSubtract.Tag = subtractTotal;
                                tsmiSubtract.Enabled = true;
                            }
                            else
                                tsmiSubtract.Text = "Value too large/small";
                            tsmiSubtract.Visible = true;

                            if (!timesOverflow)
                            {
                                tsmiMultiply.Text = multiplyTotal.Value.ToString(NumberFormat, CultureInfo.InvariantCulture);
                                tsmiMultiply.Tag = multiplyTotal;
                                tsmiMultiply.Enabled = true;
                            }
                            else
                                tsmiMultiply.Text = "Value too large/small";
                            tsmiMultiply.Visible = true;

                            if (!divideOverflow)
                            {
                                if (divideByZero)
                                    tsmiDivide.Text = "Divide by zero";
                                else
                                    if (divideTotal != null)
                                {
                                    tsmiDivide.Text = divideTotal.Value.ToString(NumberFormat, CultureInfo.InvariantCulture);
                                    tsmiDivide.Tag = divideTotal;
                                    tsmiDivide.Enabled = true;
                                }
                            }
                            else
                                tsmiDivide.Text = "Value too large/small";
                            tsmiDivide.Visible = true;
                        }

                        // create label built of everything successfully calculated
                        var sb = new StringBuilder()
                            .AppendIfElse(() => sumOverflow, sb2 => sb2.AppendFormat("{0}", "Sum: Err"), sb2 => sb2.AppendFormat("{0}", "Sum: " + sumTotal.ToString(NumberFormat, CultureInfo.InvariantCulture)))
                            .AppendWhen(() => doubleCells.Count >= 2, sb2 => sb2.AppendIfElse(() => subtractOverflow, sb3 => sb3.AppendFormat("{0}", "   Diff: Err"), sb3 => sb3.AppendFormat("{0}", "   Diff: " + subtractTotal.Value.ToString(NumberFormat, CultureInfo.InvariantCulture))));
                        // The caption is built the same way as in the grid version, from the sum
                        // and, for two or more cells, the difference.
                        tsslNumOp.Text = sb.ToString();
                    }
                }
            }
            catch (Exception error)
            {
                Program.HandleError(error);
            }
        }

        /// <summary>
        /// Items without a valid result have a null Tag, so clicking them copies nothing. A
        /// nullable total stored in Tag is boxed as a plain decimal or double, so the type checks
        /// match it. Any other Tag type copies "0".
        /// </summary>
        private void CopyNumericValue(ToolStripMenuItem item)
        {
            if (item.Tag != null)
            {
                String text = "0";
                if (item.Tag is decimal)
                {
                    decimal total = (decimal)item.Tag;
                    text = total.ToString(NumberFormat, CultureInfo.InvariantCulture);
                }
                else if (item.Tag is double)
                {
                    double total = (double)item.Tag;
                    text = total.ToString(NumberFormat, CultureInfo.InvariantCulture);
                }
                // The clipboard receives the same invariant-culture text that the item displays.
                Clipboard.SetText(text);
            }
        }

        private void tsmiDivide_Click(object sender, EventArgs e)
        {
            // The four click handlers differ only in which item's Tag they copy.
            CopyNumericValue(tsmiDivide);
        }
        private void tsmiMultiply_Click(object sender, EventArgs e)
        {
            CopyNumericValue(tsmiMultiply);
        }
        private void tsmiSubtract_Click(object sender, EventArgs e)
        {
            CopyNumericValue(tsmiSubtract);
        }

        private void tsmiSum_Click(object sender, EventArgs e)
        {
            CopyNumericValue(tsmiSum);
        }

        /// <summary>
        /// Standard designer disposal: the container is released only on an explicit Dispose, and
        /// the base form then frees its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The order of statusBar.Items sets the layout from left to right: refresh, status, the
        /// spring spacer that absorbs spare width, then the right-aligned progress bar and numeric
        /// drop-down. The progress bar starts hidden, and the "Difference: " caption is replaced as
        /// soon as SetNumOp or SetSum runs.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StatusBaseForm));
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
            // 
            // statusBar
            // 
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
            // 
            // tsddbRefresh
            // 
            this.tsddbRefresh.AutoToolTip = false;
            this.tsddbRefresh.Image = global::RenveFen.Properties.Resources.arrow_refresh;
            this.tsddbRefresh.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsddbRefresh.Name = "tsddbRefresh";
            this.tsddbRefresh.ShowDropDownArrow = false;
            this.tsddbRefresh.Size = new System.Drawing.Size(89, 20);
            this.tsddbRefresh.Text = "Refresh (F5)";
            this.tsddbRefresh.Click += new System.EventHandler(this.tsddbRefresh_Click);
            // 
            // tsslStatus
            // 
            this.tsslStatus.Name = "tsslStatus";
            this.tsslStatus.Size = new System.Drawing.Size(0, 17);
            // 
            // tsslSpacer
            // 
            this.tsslSpacer.Name = "tsslSpacer";
            this.tsslSpacer.Size = new System.Drawing.Size(38, 17);
            this.tsslSpacer.Spring = true;
            // 
            // tspProgress
            // 
            this.tspProgress.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tspProgress.Name = "tspProgress";
            this.tspProgress.Size = new System.Drawing.Size(100, 16);
            this.tspProgress.Step = 0;
            this.tspProgress.Visible = false;
            // 
            // tsslNumOp
            // 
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
            // 
            // tsmiDivide
            // 
            this.tsmiDivide.Image = global::RenveFen.Properties.Resources.divide;
            this.tsmiDivide.Name = "tsmiDivide";
            this.tsmiDivide.Size = new System.Drawing.Size(180, 22);
            this.tsmiDivide.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.tsmiDivide.ToolTipText = "Click to copy";
            this.tsmiDivide.Click += new System.EventHandler(this.tsmiDivide_Click);
            // 
            // tsmiMultiply
            // 
            this.tsmiMultiply.Image = global::RenveFen.Properties.Resources.times;
            this.tsmiMultiply.Name = "tsmiMultiply";
            this.tsmiMultiply.Size = new System.Drawing.Size(180, 22);
            this.tsmiMultiply.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.tsmiMultiply.ToolTipText = "Click to copy";
            this.tsmiMultiply.Click += new System.EventHandler(this.tsmiMultiply_Click);
            // 
            // tsmiSubtract
            // 
            this.tsmiSubtract.Image = global::RenveFen.Properties.Resources.minus;
            this.tsmiSubtract.Name = "tsmiSubtract";
            this.tsmiSubtract.Size = new System.Drawing.Size(180, 22);
            this.tsmiSubtract.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.tsmiSubtract.ToolTipText = "Click to copy";
            this.tsmiSubtract.Click += new System.EventHandler(this.tsmiSubtract_Click);
            // 
            // tsmiSum
            // 
            this.tsmiSum.Image = global::RenveFen.Properties.Resources.plus;
            this.tsmiSum.Name = "tsmiSum";
            this.tsmiSum.Size = new System.Drawing.Size(180, 22);
            this.tsmiSum.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.tsmiSum.ToolTipText = "Click to copy";
            this.tsmiSum.Click += new System.EventHandler(this.tsmiSum_Click);
            // 
            // StatusBaseForm
            // 
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ClientSize = new System.Drawing.Size(355, 208);
            this.Controls.Add(this.statusBar);
            this.IconOptions.Icon = ((System.Drawing.Icon)(resources.GetObject("StatusBaseForm.IconOptions.Icon")));
            this.Name = "StatusBaseForm";
            this.Text = "StatusBaseForm";
            this.statusBar.ResumeLayout(false);
            this.statusBar.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Released in Dispose; InitializeComponent does not assign it, so it stays null unless
        /// something else sets it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Written only through SetStatus.
        /// </summary>
        private System.Windows.Forms.ToolStripStatusLabel tsslStatus;
        /// <summary>
        /// The four operation items are private, so only the calculation methods and
        /// CopyNumericValue change their text, Tag and state.
        /// </summary>
        private System.Windows.Forms.ToolStripMenuItem tsmiDivide;
        private System.Windows.Forms.ToolStripMenuItem tsmiMultiply;
        private System.Windows.Forms.ToolStripMenuItem tsmiSubtract;
        private System.Windows.Forms.ToolStripMenuItem tsmiSum;
        /// <summary>
        /// The strip and these items are protected, so derived forms can add to them, reposition
        /// them or toggle them directly.
        /// </summary>
        protected System.Windows.Forms.StatusStrip statusBar;
        protected System.Windows.Forms.ToolStripDropDownButton tsddbRefresh;
        protected System.Windows.Forms.ToolStripProgressBar tspProgress;
        protected System.Windows.Forms.ToolStripDropDownButton tsslNumOp;
        protected System.Windows.Forms.ToolStripStatusLabel tsslSpacer;
    }
}
