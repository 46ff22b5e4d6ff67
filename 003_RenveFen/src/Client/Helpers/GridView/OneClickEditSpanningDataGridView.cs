/*
 * A grid that keeps spanning cells in view, accepts numbers typed with bracket negatives and
 * percent signs, and builds DevExpress super tooltips for comment cells. When a decimal or int
 * cell starts editing, OnEditingControlShowing turns brackets into a minus sign and hooks the key
 * filters. tbCell_KeyDown sets _numericChar for each keystroke, and tbCell_KeyPress then reads it
 * to swallow characters. When an edit is committed, WinForms raises CellValidating before
 * CellParsing. OnCellValidating may set _swapSign after asking the user, and OnCellParsing applies
 * that flag and clears it. The other overrides repaint rows or the whole grid so that spanned
 * drawing stays current.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using RenveFen.Client.Helpers.Comments;
using RenveFen.Client.Helpers.WBHighlights;
using RenveFen.Data;
using RenveFen.Utilities.Comments;
using RenveFen.Utilities.Extensions;
using DevExpress.Utils;
using DevExpress.XtraEditors;

namespace RenveFen.Client.Helpers.GridView
{
    public class OneClickEditSpanningDataGridView : OneClickEditDataGridView, IToolTipControlClient
    {
        /// <summary>
        /// Row index of the current cell at the last current-cell change, so that row can be
        /// repainted once the cell leaves it; CurrentCellAddress.Y gives -1 when there is no
        /// current cell.
        /// </summary>
        private int _previousRow;

        /// <summary>
        /// Returns the set itself, not a copy, so internal callers add and remove row indices
        /// directly, and OnScroll reads them.
        /// </summary>
        internal HashSet<int> SpanningRows
        {
            get
            {
                return _spanningRows;
            }
        }

        /// <summary>
        /// Small marker placed over the editing control's parent while a cell that has comments is
        /// edited; its Tag holds that cell's comment list.
        /// </summary>
        private PictureBox editGlyf = new PictureBox();

        public OneClickEditSpanningDataGridView()
        {
            editGlyf.Visible = false;
            editGlyf.BorderStyle = System.Windows.Forms.BorderStyle.None;
            editGlyf.Padding = new System.Windows.Forms.Padding(0);
            editGlyf.Paint += new PaintEventHandler(EditingControl_PaintTx);

        }

        /// <summary>
        /// Raises CellValueChangeds with this grid as sender, and does nothing when no handler is
        /// attached.
        /// </summary>
        protected virtual void OnCellValuePasteChanged(CellValueChangedEventArgs e)
        {
            if (CellValueChangeds == null) return;
            CellValueChangeds(this, e);
        }

        public event EventHandler<CellValueChangedEventArgs> CellValueChangeds;
        /// <summary>
        /// Written by tbCell_KeyDown and read by tbCell_KeyPress for the same keystroke; it starts
        /// true, so characters pass before any KeyDown has run.
        /// </summary>
        private bool _numericChar = true;
        private readonly HashSet<int> _spanningRows = new HashSet<int>();
        /// <summary>
        /// Set by OnCellValidating when the user agrees to flip the sign, then applied and reset by
        /// OnCellParsing; each validation also clears it first.
        /// </summary>
        private bool _swapSign = false;
        #region Grid Methods
        protected override void OnScroll(ScrollEventArgs e)
        {
            base.OnScroll(e);
            // Each spanning row that still exists and is visible is repainted whole so its spans
            // are redrawn; the Count check skips indices left in the set for rows that are gone.
            foreach (int spanningRow in this.SpanningRows)
            {
                if (spanningRow < Rows.Count && Rows[spanningRow].Visible)
                    InvalidateRow(spanningRow);
            }

        }

        protected override void OnColumnWidthChanged(DataGridViewColumnEventArgs e)
        {
            base.OnColumnWidthChanged(e);
            // The area a spanning cell covers depends on several columns, so the whole grid is
            // repainted rather than one column.
            Invalidate();
        }

        protected override void OnRowHeightChanged(DataGridViewRowEventArgs e)
        {
            base.OnRowHeightChanged(e);
            Invalidate();
        }

        protected override void OnCurrentCellChanged(EventArgs e)
        {
            base.OnCurrentCellChanged(e);
            if (this.CurrentCell != null)
            {
                // Scans leftwards for the nearest spanning cell whose span covers the new column.
                // For example, a cell in column 2 with SpanColumns 3 covers columns 2 to 4, and
                // landing on column 4 meets 2+3-1 >= 4, so the current cell moves back to column
                // 2.
                for (int i = this.CurrentCell.ColumnIndex - 1; i >= 0; --i)
                {
                    var prevCell = this.CurrentCell.OwningRow.Cells[i];
                    if (prevCell is ISpanningCell spanningCell)
                    {
                        int spanColumns = spanningCell.SpanColumns;
                        if (spanColumns > 1 && i + spanColumns - 1 >= this.CurrentCell.ColumnIndex)
                        {
                            // Setting CurrentCell while the grid is still changing it would
                            // re-enter that change, so the move is posted to run after this
                            // handler returns.
                            this.BeginInvoke(new MethodInvoker(() =>
                            {
                                // Move the active cell to the previous cell to keep
                                // the visibility for the cell with span.
                                this.CurrentCell = prevCell;
                                this.InvalidateCell(prevCell);
                            }));
                            // Stops at the first covering span; spanning cells that don't reach
                            // the current column let the scan go on.
                            break;
                        }
                    }
                }
            }

            // The old row and the new row are both repainted so that row-level drawing follows the
            // current cell; the Count check guards against rows removed since.
            if (_previousRow != -1 && _previousRow < Rows.Count)
                InvalidateRow(_previousRow);

            if (CurrentCellAddress.Y >= 0)
                InvalidateRow(CurrentCellAddress.Y);

            this._previousRow = this.CurrentCellAddress.Y;
        }


        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            Invalidate();
        }

        #endregion

        #region EventHandling
        protected override void OnEditingControlShowing(DataGridViewEditingControlShowingEventArgs e)
        {
            base.OnEditingControlShowing(e);

            #region nonNumericSupport
            // Shows the glyph only when the current cell has comments. It is set 3 px above and 2
            // px left of the editor, at 10x10, with the cell's back colour; otherwise it is hidden
            // again.
            if (e.Control is DataGridViewCustomTextBoxEditingControl CustomNumeric)
            {

                if (CustomNumeric != null)
                {
                    var comments = CommentsController.GetCommentsForDataGridViewCell(this.CurrentCell);
                    if (comments.Count > 0)
                    {

                        editGlyf.Parent = e.Control.Parent;
                        editGlyf.Top = CustomNumeric.Top - 3;
                        editGlyf.Left = CustomNumeric.Left - 2;
                        editGlyf.Width = 10;
                        editGlyf.Height = 10;
                        editGlyf.BackColor = this.CurrentCell.Style.BackColor;
                        editGlyf.Tag = comments;
                        editGlyf.BringToFront();
                        editGlyf.Visible = true;
                    }
                    else
                    {
                        editGlyf.Visible = false;
                    }

                }
            }
            #endregion
            if (e.Control is DataGridViewTextBoxEditingControl tbCell)
            {
                if (tbCell != null)
                {
                    // The grid reuses the editing control across cells, so handlers are removed
                    // first. This stops duplicate subscriptions, and cells of other types don't
                    // keep the numeric filter.
                    tbCell.KeyDown -= tbCell_KeyDown;
                    tbCell.KeyPress -= tbCell_KeyPress;
                    switch (tbCell.EditingControlDataGridView.CurrentCell.ValueType)
                    {
                        case Type valueType when valueType == typeof(decimal) || valueType == typeof(int):
                            {
                                // Text shown as "(12.50)" becomes "-12.50" in the editor, so the
                                // user edits the minus form.
                                tbCell.Text = tbCell.Text.Replace("(", "-").Replace(")", string.Empty);
                                tbCell.KeyDown += tbCell_KeyDown;
                                tbCell.KeyPress += tbCell_KeyPress;
                                break;
                            }

                    }
                }

            }
        }

        private void EditingControl_PaintTx(object sender, PaintEventArgs e)
        {
        }

        #region Cell Handling
        protected override void OnCellParsing(DataGridViewCellParsingEventArgs e)
        {
            base.OnCellParsing(e);
            // Parsing is skipped while Redrawing is set, for read-only cells and for types other
            // than decimal and int, so the grid's own conversion handles those cases.
            if (Redrawing == true)
                return;
            if (e.Value == null)
                return;

            if (Rows[e.RowIndex].Cells[e.ColumnIndex].ReadOnly)
                return;

            if (e.DesiredType != typeof(decimal) && e.DesiredType != typeof(int))
                return;

            // Converts brackets again because a value can reach parsing without passing through
            // the editor. An empty entry or a lone "-" is stored as 0. A percent sign means the
            // text shows the value times 100, as the "0.00%" cell format does, so "12.5%" is
            // stored as 0.125.
            bool percent = e.Value.ToString().Contains("%");
            string ParseValue = e.Value.ToString().Replace("(", "-").Replace(")", string.Empty).Replace("%", string.Empty);
            if (string.IsNullOrEmpty(ParseValue) || ParseValue == "-")
                ParseValue = "0";

            try
            {
                decimal newNumber;
                // On a failed parse the user gets feedback and ParsingApplied stays false, so the
                // grid falls back to its default conversion of the text.
                if (ParseValue.CompleteTryParse(out var parsedValue))
                {
                    newNumber = parsedValue.Value;
                }
                else
                {
                    feedbackMessages.FeedbackToUser(ParseValue);
                    return;
                }
                // Example: "(12.5%)" has a percent sign and becomes "-12.5", then -12.5 / 100
                // gives -0.125; if _swapSign was set by validation, the stored value is 0.125.
                if (percent)
                    newNumber /= 100;
                if (_swapSign)
                {
                    newNumber = newNumber * -1;
                    _swapSign = false;
                }
                e.Value = newNumber;
                e.ParsingApplied = true;
            }
            catch (FormatException)
            {
                XtraMessageBox.Show("The number format is incorrect.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            catch (Exception ex)
            {
                XtraMessageBox.Show("An error has occurred:\n\n" + ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

        }

        protected override void OnCellValidating(DataGridViewCellValidatingEventArgs e)
        {
            base.OnCellValidating(e);
            // Clearing here stops a flag left by an earlier validation that never reached parsing
            // from flipping this value.
            _swapSign = false;
            if (Redrawing == true)
                return;

            var currCell = Rows[e.RowIndex].Cells[e.ColumnIndex];

            if (currCell.ValueType != typeof(decimal) && currCell.ValueType != typeof(int))
                return;

            if (currCell.ReadOnly)
                return;

            string WorkValue = e.FormattedValue.ToString();

            // Empty text and a lone "-" pass without checks; OnCellParsing stores both as 0.
            if (string.IsNullOrEmpty(WorkValue) || WorkValue == "-")
                return;


            string WorkString = WorkValue;
            // Brackets must wrap the whole value and must not hold a minus: "(5)" becomes "-5",
            // while "(5", "(-5)" and "5)" are rejected and e.Cancel keeps the editor open.
            if (WorkString.StartsWith("(", System.StringComparison.InvariantCulture))
            {
                if (!WorkString.EndsWith(")", System.StringComparison.InvariantCulture))
                {
                    XtraMessageBox.Show("The number format is incorrect.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    e.Cancel = true;
                    return;
                }

                WorkString = WorkString.Remove(0, 1);
                WorkString = WorkString.Remove(WorkString.Length - 1, 1);

                if (WorkString.StartsWith("-", System.StringComparison.InvariantCulture))
                {
                    XtraMessageBox.Show("The number format is incorrect.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    e.Cancel = true;
                    return;
                }
                WorkValue = "-" + WorkString;
            }
            else if (WorkString.EndsWith(")", System.StringComparison.InvariantCulture))
            {
                XtraMessageBox.Show("The number format is incorrect.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                e.Cancel = true;
                return;
            }
            try
            {
                WorkValue = WorkValue.Replace("%", "");
                decimal newNumber;
                // Unparsable text gives feedback but does not cancel, so the commit goes on to
                // OnCellParsing, which reports it again.
                if (WorkValue.CompleteTryParse(out var parsedValue))
                {
                    newNumber = parsedValue.Value;
                }
                else
                {
                    feedbackMessages.FeedbackToUser(WorkValue);
                    return;
                }

                // A sign check needs a Grid.Row in the row Tag with a populated Validate entry in
                // LocalData; a missing row, entry or population ends validation without prompting.
                if (Rows[e.RowIndex].Tag == null)
                    return;

                RenveFen.Data.Grid.Row row = Rows[e.RowIndex].Tag as RenveFen.Data.Grid.Row;
                if (row == null)
                    return;

                RenveFen.Data.Validate v = null;

                if (row.LocalData.ContainsKey(nameof(RenveFen.Data.Validate)))
                    v = row.LocalData[nameof(RenveFen.Data.Validate)] as RenveFen.Data.Validate;
                if (v == null || !v.IsPopulated)
                    return;

                // A null Skip counts as skip, so only an explicit false enables the sign check.
                if (v.Skip.GetValueOrDefault(true))
                    return;

                // IsCurrentCellDirty limits the prompt to values the user has just edited, not
                // cells that are only being left.
                if (v.EnforceSign && IsCurrentCellDirty)
                {

                    // Only a strictly positive or strictly negative value can prompt; zero never
                    // does. Answering No leaves the swap cleared on entry.
                    if (newNumber > decimal.Zero && v.NegativeNumbers)
                    {
                        if (XtraMessageBox.Show("The value entered is not a negetive number. Would you like to convert your value to a negetive number?", "Change sign?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
                        {
                            _swapSign = true;
                        }
                    }
                    else if (newNumber < decimal.Zero && !v.NegativeNumbers)
                    {
                        if (XtraMessageBox.Show("The value entered is not a positive number. Would you like to convert your value to a positive number?", "Change sign?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
                        {
                            _swapSign = true;
                        }
                    }
                }

            }

            catch (FormatException)
            {
                // Any exception during these checks shows a warning and cancels, which keeps the
                // cell in edit mode.
                XtraMessageBox.Show("The number format is incorrect.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                e.Cancel = true;
                return;
            }
            catch (Exception ex)
            {
                XtraMessageBox.Show("An error has occurred:\r\n" + ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                e.Cancel = true;
                return;
            }

        }

        #endregion
        #region editControl_KeyEvents

        private void tbCell_KeyPress(object sender, KeyPressEventArgs e)
        {
            // The KeyDown for this keystroke flagged a key that is not allowed, so the character
            // is swallowed whatever it is.
            if (!_numericChar)
            {
                e.Handled = true;
                return;
            }

            // Otherwise digits, comma, period, minus, both brackets and backspace (char 8) pass,
            // and every other character is dropped.
            if (e.KeyChar >= '0' && e.KeyChar <= '9')
            {
                // Valid
            }

            else if (e.KeyChar == ',' || e.KeyChar == '.' || e.KeyChar == '-' || e.KeyChar == '(' || e.KeyChar == ')' || e.KeyChar == 8)
            {
                // Valid
            }
            else
                e.Handled = true;

        }

        private void tbCell_KeyDown(object sender, KeyEventArgs e)
        {
            // Reset on every key, so one rejected key does not block the next. Keys outside the
            // listed set clear the flag, and tbCell_KeyPress then drops the character they
            // produce.
            _numericChar = true;

            if (e.KeyCode >= Keys.D0 && e.KeyCode <= Keys.D9)
            {
                // Valid
            }
            else if (e.KeyCode >= Keys.NumPad0 && e.KeyCode <= Keys.NumPad9)
            {
                // Valid
            }
            else if (e.KeyCode == Keys.Back || e.KeyCode == Keys.Decimal || e.KeyCode == Keys.OemPeriod || e.KeyCode == Keys.Subtract || e.KeyCode == Keys.OemMinus || e.KeyCode == Keys.Oemcomma)
            {
                // Valid
            }
            else
                _numericChar = false;

        }
        #endregion
        #endregion

        #region ToolTip
        /// <summary>
        /// Returns null, and so shows no tooltip, for hits that are not on a cell and for cells
        /// whose Tag is not a CellTag of type Comment or DropDownComment. Otherwise items go in a
        /// fixed order: the full value, then a "Mapped Cell" line when the cell has tooltip text,
        /// then one item per comment.
        /// </summary>
        public ToolTipControlInfo GetObjectInfo(Point point)
        {
            SuperToolTip superToolTip;
            var hitTest = HitTest(point.X, point.Y);
            if (hitTest.Type != DataGridViewHitTestType.Cell)
                return null;

            var cell = Rows[hitTest.RowIndex].Cells[hitTest.ColumnIndex];
            if (!(cell.Tag is CellTag cellTag) || (cellTag.CellType != CellType.Comment && cellTag.CellType != CellType.DropDownComment))
                return null;

            var info = new ToolTipControlInfo { Object = cell, ToolTipType = ToolTipType.SuperTip };
            superToolTip = new SuperToolTip();
            superToolTip.Setup(new SuperToolTipSetupArgs());
            var spTooltip = new ToolTipItem
            {
                Text = "Full value: " + (cell.Value == null ? "0,00" :  cell.Value.ToString()),
                Icon = RenveFenCellGFX.BlankIcon
            };
            superToolTip.Items.Add(spTooltip);


            if (!string.IsNullOrWhiteSpace(cellTag.Cell.ToolTipText))
            {
                var infoMapping = new ToolTipItem
                {
                    Icon = RenveFenCellGFX.MappedCellIcon,
                    Text = "Mapped Cell"
                };
                infoMapping.Text += Environment.NewLine + cellTag.Cell.ToolTipText;
                superToolTip.Items.Add(infoMapping);
            }

            var listComments = new List<ToolTipItem>();

            var comments = CommentsController.GetCommentsForDataGridViewCell(cell);
            foreach (var comment in comments)
            {
                var tooltip = new ToolTipItem();
                tooltip.Text = comment.GetToolTipText();
                // Comments with a validation checklist get a valid or invalid icon based on
                // whether the checklist is done; the rest get the no-validation icon.
                if (comment.HasValidationChecklist())
                {
                    tooltip.Icon = comment.isCheckListDone() ? RenveFenCellGFX.CommentValidCellIcon : RenveFenCellGFX.CommentInValidCellIcon;
                }
                else
                {
                    tooltip.Icon = RenveFenCellGFX.CommentWithNoValidionRequiredCellIcon;
                }
                listComments.Add(tooltip);
            }

            listComments.ForEach(x => superToolTip.Items.Add(x));
            info.SuperTip = superToolTip;

            // The tooltip stays active over the cell's content bounds.
            info.ObjectBounds = cell.ContentBounds;

            return info;
        }
        /// <summary>
        /// Constant true, so DevExpress always asks this grid for tooltip info through
        /// GetObjectInfo.
        /// </summary>
        public bool ShowToolTips
        {
            get
            {
                return true; 
            }
        }
        #endregion
    }
}
