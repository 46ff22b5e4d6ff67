/*
 * A DataGridView that keeps cells spanning several rows or columns repainted and filters and
 * interprets numeric input in decimal and int cells. Scroll, resize, size and current-cell events
 * invalidate spanning rows, columns, the old and new current rows or the whole grid, and a current
 * cell inside a column span is moved back to the spanning cell. Numeric edits run through the
 * hooked key filters, then OnCellValidating, which checks parentheses and may ask to flip the
 * sign, then OnCellParsing, which applies percent and the flip, then OnCellEndEdit. Sign rules
 * come from a Validate object stored under "Validate" in the row Tag's LocalData.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

using DevExpress.XtraEditors;

using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Framework;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;

namespace RenveFen.Helpers.GridView
{
	public class OneClickEditSpanningDataGridView : OneClickEditDataGridView
	{

		private static LoggerAdapter                      logger = LogManagerAdapter.GetLogger(typeof(OneClickEditSpanningDataGridView));

		/// <summary>
		/// Row of the previous current cell, repainted on the next change. It is -1 when there was
		/// no current cell.
		/// </summary>
		private int              _previousRow;
		private int              _previousColumn;
		/// <summary>
		/// Set by tbCell_KeyDown and read by tbCell_KeyPress. WinForms raises KeyDown before
		/// KeyPress, so a rejected key code also drops its character.
		/// </summary>
		private bool             _numericChar;
		/// <summary>
		/// Set when the user agrees to flip the sign in OnCellValidating. OnCellParsing applies it
		/// and clears it.
		/// </summary>
		private bool             _swapSign;
		/// <summary>
		/// Indices of rows OnScroll repaints whole. Entries are not removed when rows go away, so
		/// readers skip indices past Rows.Count.
		/// </summary>
		private HashSet<int>     _spanningRows;
		private HashSet<int>     _spanningColumns;

		/// <summary>
		/// These properties expose the live sets the constructor creates, so callers can add
		/// indices in place. Assigning replaces the set OnScroll reads.
		/// </summary>
		internal HashSet<int>    SpanningRows      { get { using(new MethodLogger(logger, "get_SpanningRows()")) { { return _spanningRows; } } } set { using(new MethodLogger(logger, "set_SpanningRows(HashSet`1)", value)) { _spanningRows = value; } } }
		internal HashSet<int>    SpanningColumns   { get { using(new MethodLogger(logger, "get_SpanningColumns()")) { { return _spanningColumns; } } } set { using(new MethodLogger(logger, "set_SpanningColumns(HashSet`1)", value)) { _spanningColumns = value; } } }



		#region "Constructor"

		public OneClickEditSpanningDataGridView()
		{

			using(new MethodLogger(logger))
			{
				_numericChar     = true;

				_spanningRows    = new HashSet<int>();
				_spanningColumns = new HashSet<int>();

				// Most handlers below invalidate rows or the whole grid, and double buffering lets
				// those repaints draw off-screen first.
				DoubleBuffered   = true;
			}

			return;

		}

		#endregion

		#region "Grid View Events"

		protected override void OnScroll(ScrollEventArgs e)
		{
			using(new MethodLogger(logger, new object[] { e }))
			{
				// Spanning cells cover more area than one cell, so each listed row and column that
				// is still in range and visible is repainted whole after the base scroll.
				base.OnScroll(e);
				// Redraw the visible spanning rows and columns
				foreach(int _row in SpanningRows)
				{
					if (_row >= Rows.Count) continue;
					if (Rows[_row].Visible) InvalidateRow(_row);
				}
				foreach (int _col in SpanningColumns)
				{
					if (_col >= Columns.Count) continue;
					if (Columns[_col].Visible) InvalidateColumn(_col);
				}
			}

			return;

		}

		protected override void OnColumnWidthChanged(DataGridViewColumnEventArgs e)
		{
			using (new MethodLogger(logger, new { e }))
			{
				base.OnColumnWidthChanged(e);
				// Changing a width moves where spans end, so the whole grid is repainted, not just
				// the column.
				Invalidate();
			}

			return;

		}

		protected override void OnRowHeightChanged(DataGridViewRowEventArgs e)
		{
			using (new MethodLogger(logger, new { e }))
			{
				base.OnRowHeightChanged(e);
				Invalidate();
			}

			return;

		}

		protected override void OnCurrentCellChanged(EventArgs e)
		{
			using (new MethodLogger(logger, new { e }))
			{
				base.OnCurrentCellChanged(e);

				if (CurrentCell != null)
				{
					// Walks left from the current column and checks whether an earlier spanning
					// cell covers it. With SpanColumns 3 at column 2, clicking column 4 gives 2 +
					// 3 - 1 = 4 >= 4, so the current cell moves back to column 2. A spanning cell
					// that does not reach stops nothing, and the first one that does ends the
					// loop.
					for (int i = CurrentCell.ColumnIndex - 1; i >= 0; i--)
					{
						// If the column is a cell that span, and the current cell is to the right of this cell span, then
						// fix Datagridview issue
						DataGridViewCell prevCell = CurrentCell.OwningRow.Cells[i];
						var cell = prevCell as ISpanningCell;
						if (cell != null)
						{
							int columnSpan = cell.SpanColumns;
							if (columnSpan > 1 && i + columnSpan - 1 >= CurrentCell.ColumnIndex)
							{
								// The move is queued with BeginInvoke so it runs after this change
								// has finished instead of setting CurrentCell from inside its own
								// change handler.
								BeginInvoke((MethodInvoker)delegate
								{
									CurrentCell = prevCell;
									InvalidateCell(prevCell);
								});
								break;
							}
						}
					}
				}

				// Invalidate old and new selected rows
				if (_previousRow    != -1 && _previousRow < Rows.Count) InvalidateRow(_previousRow);
				// The previous and new current rows are both repainted so row-level drawing of the
				// current row is redrawn. The Rows.Count check covers a previous row that was
				// removed.
				if (CurrentCellAddress.Y >= 0)                  InvalidateRow(CurrentCellAddress.Y);
				_previousRow = CurrentCellAddress.Y;
			}

			return;

		}

		protected override void OnResize(EventArgs e)
		{
			using (new MethodLogger(logger, new { e }))
			{
				base.OnResize(e);
				Invalidate();
			}

			return;

		}



		protected override void OnEditingControlShowing(DataGridViewEditingControlShowingEventArgs e)
		{
			using (new MethodLogger(logger, new { e }))
			{
				base.OnEditingControlShowing(e);

				// The grid can reuse one editing text box for many cells, so handlers are removed
				// first. This stops them being added twice and keeps non-numeric cells unfiltered.
				var tb = e.Control as DataGridViewTextBoxEditingControl;
				if (tb != null)
				{
					// Detach KeyDown and KeyPress Events
					tb.KeyDown  -= new KeyEventHandler     (tbCell_KeyDown);
					tb.KeyPress -= new KeyPressEventHandler(tbCell_KeyPress);

					var valueType = tb.EditingControlDataGridView.CurrentCell.ValueType;
					if (valueType == typeof(decimal) || valueType == typeof(int))
					{
						// Shows a parenthesised amount as a minus sign while editing, e.g. "(150)"
						// becomes "-150".
						tb.Text = tb.Text.Replace("(", "-").Replace(")", string.Empty);

						// Assign KeyDown and KeyPress Events
						tb.KeyDown  += new KeyEventHandler     (tbCell_KeyDown);
						tb.KeyPress += new KeyPressEventHandler(tbCell_KeyPress);
					}
				}
			}

			return;

		}

		protected override void OnCellEndEdit(DataGridViewCellEventArgs e)
		{

			using (new MethodLogger(logger, new { e }))
			{
				base.OnCellEndEdit(e);

				if (Redrawing) return;

				var cell = Rows[e.RowIndex].Cells[e.ColumnIndex];
				var valueType = cell.ValueType;
				// Runs only for rows whose Validate is populated, has Skip explicitly false and
				// does not enforce the sign. It asks, but never blocks. With NegativeNumbers set
				// and 25 entered, Yes stores -25 and No stores 25 unchanged.
				if (valueType == typeof(decimal) || valueType == typeof(int))
				{
					var row = Rows[e.RowIndex].Tag as Row;
					if (row == null) return;

					Validate validate = null;
					if (row.LocalData.ContainsKey("Validate")) validate = row.LocalData["Validate"] as Validate;

					if (validate == null || !validate.IsPopulated) return;
					var skip = validate.Skip;
					if (!skip.HasValue || skip.Value) return;
					if (validate.EnforceSign) return;

					var dValue = (decimal)Convert.ChangeType(cell.Value, typeof(decimal));

					if (dValue > 0 && validate.NegativeNumbers)
					{
						var msg     = "The value entered is not a negative number. Would you like to convert your value to a negative number?";
						if (XtraMessageBox.Show(msg, Text, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes) dValue *= -1;
						cell.Value = dValue;
						return;
					}

					if (dValue < 0 && !validate.NegativeNumbers)
					{
						var msg     = "The value entered is not a positive number. Would you like to convert your value to a positive number?";
						if (XtraMessageBox.Show(msg, Text, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes) dValue *= -1;
						cell.Value = dValue;
						return;
					}

				}
			}

			return;

		}

		protected override void OnCellParsing(DataGridViewCellParsingEventArgs e)
		{

			using (new MethodLogger(logger, new { e }))
			{
				base.OnCellParsing(e);

				if (Redrawing) return;
				if (e.Value == null) return;
				if (Rows[e.RowIndex].Cells[e.ColumnIndex].ReadOnly) return;

				var desiredType = e.DesiredType;
				if (desiredType == typeof(decimal) || desiredType == typeof(int))
				{

					// Parentheses mean a negative amount, e.g. "(150)" becomes "-150" before
					// parsing. A percent sign means the text shows the value times 100, as the
					// "0.00%" cell format does, so "12.5%" is stored as 0.125.
					var percent = e.Value.ToString().Contains("%");
					var strValue = e.Value.ToString().Replace("(", "-").Replace(")", string.Empty).Replace("%", string.Empty);

					// An empty entry or a lone "-" is stored as zero.
					if (string.IsNullOrEmpty(strValue) || strValue == "-") strValue = "0";

					try
					{
						// Under the invariant culture "." is the decimal point and "," a group
						// separator, so "1,250.5" parses as 1250.5. For "(12.5%)", the text
						// becomes "-12.5", the percent step gives -0.125, and a pending sign flip
						// gives 0.125.
						var value = decimal.Parse(strValue, CultureInfo.InvariantCulture);
						if (percent) value /= 100;
						if (_swapSign)
						{
							value *= -1;
							_swapSign = false;
						}
						e.Value = value;
						e.ParsingApplied = true;
					}
					catch (FormatException)
					{
						// ParsingApplied stays false, leaving the value to the grid's own parsing.
						XtraMessageBox.Show("The number format is incorrect.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					}
					catch (Exception ex)
					{
						var message = "An error has occurred:\n\n" + ex.Message;
						XtraMessageBox.Show(message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					}

				}
			}

			return;

		}

		protected override void OnCellValidating(DataGridViewCellValidatingEventArgs e)
		{
			using (new MethodLogger(logger, new { e }))
			{
				base.OnCellValidating(e);
				// Cleared at the start of each validation so a flip agreed for an earlier value
				// never applies to this one.
				_swapSign = false;

				if (Redrawing) return;
				var cell = Rows[e.RowIndex].Cells[e.ColumnIndex];
				if (cell.ValueType != typeof(decimal) && cell.ValueType != typeof(int)) return;
				if (cell.ReadOnly) return;

				var strValue = e.FormattedValue.ToString();
				if (string.IsNullOrEmpty(strValue) || strValue == "-") return;

				var temp = strValue;
				// Parentheses must be paired and may not contain a minus sign. "(5)" is checked as
				// "-5", while "(-5)" and "5)" are rejected and the editor stays open.
				if (temp.StartsWith("(", StringComparison.InvariantCulture))
				{
					if (!temp.EndsWith(")", StringComparison.InvariantCulture))
					{
						XtraMessageBox.Show("The number format is incorrect.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
						e.Cancel = true;
						return;
					}

					temp = temp.Remove(0, 1);
					temp = temp.Remove(temp.Length - 1, 1);
					if (temp.StartsWith("-", StringComparison.InvariantCulture))
					{
						XtraMessageBox.Show("The number format is incorrect.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
						e.Cancel = true;
						return;
					}
					strValue = "-" + temp;
				}
				else if (temp.EndsWith(")", StringComparison.InvariantCulture))
				{
					XtraMessageBox.Show("The number format is incorrect.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					e.Cancel = true;
					return;
				}

				try
				{
					// The percent sign is only dropped here. Scaling by 100 cannot change the
					// sign, so it is left to OnCellParsing.
					strValue = strValue.Replace("%", "");
					decimal value = decimal.Parse(strValue, CultureInfo.InvariantCulture);

					// Once the number parses, a row with no Row tag or no usable Validate is
					// accepted without any sign check.
					if (Rows[e.RowIndex].Tag == null) return;
					var row = Rows[e.RowIndex].Tag as Row;
					if (row == null) return;

					Validate validate = null;
					if (row.LocalData.ContainsKey("Validate")) validate = row.LocalData["Validate"] as Validate;

					if (validate == null || !validate.IsPopulated) return;
					var skip = validate.Skip;
					if (!skip.HasValue || skip.Value) return;
					// This path handles rows that enforce the sign by forcing a choice before the
					// value is accepted. Rows that do not enforce it are handled after the edit in
					// OnCellEndEdit, which asks but never blocks. An unedited cell is not parsed, so
					// it is not asked either.
					if (!validate.EnforceSign || !IsCurrentCellDirty) return;

					// Yes sets _swapSign, which the grid applies when it parses the value after
					// validation succeeds. No and Cancel both cancel the validation, keeping the
					// editor open.
					if (value > 0 && validate.NegativeNumbers)
					{
						var msg     = "Negative numbers are required in this field. Would you like to convert your value to a negative number?";
						var caption = "Change sign?";
						const MessageBoxIcon icn = MessageBoxIcon.Question;
						const MessageBoxDefaultButton but = MessageBoxDefaultButton.Button1;
						const MessageBoxButtons buttons = MessageBoxButtons.YesNoCancel;
						if (XtraMessageBox.Show(msg, caption, buttons, icn, but) == DialogResult.Yes) _swapSign = true; else e.Cancel = true;
					}
					else if (value < 0 && !validate.NegativeNumbers)
					{
						var msg     = "Positive numbers are required in this field. Would you like to convert your value to a positive number?";
						var caption = "Change sign?";
						const MessageBoxIcon icn = MessageBoxIcon.Question;
						const MessageBoxDefaultButton but = MessageBoxDefaultButton.Button1;
						const MessageBoxButtons buttons = MessageBoxButtons.YesNoCancel;
						if (XtraMessageBox.Show(msg, caption, buttons, icn, but) == DialogResult.Yes) _swapSign = true; else e.Cancel = true;
					}
				}
				catch (FormatException)
				{
					XtraMessageBox.Show("The number format is incorrect.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					e.Cancel = true;
				}
				catch (Exception ex)
				{
					XtraMessageBox.Show("An error has occurred:\r\n" + ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					e.Cancel = true;
				}
			}

			return;

		}



		#endregion

		#region "KeyDown and KeyPress"

		private void tbCell_KeyPress(object sender, KeyPressEventArgs e)
		{
			using (new MethodLogger(logger, new { sender, e }))
			{
				// A key code that tbCell_KeyDown rejected suppresses its character, whatever it
				// is.
				if (!_numericChar) { e.Handled = true; return; }
				// Only digits, comma, period, minus, parentheses and Backspace get through. A "%"
				// is dropped even when its key code passed KeyDown.
				if (e.KeyChar >= '0' && e.KeyChar <= '9') return;

				if (e.KeyChar == ',' || e.KeyChar == '.') return;
				if (e.KeyChar == '-')                     return;
				if (e.KeyChar == '(' || e.KeyChar == ')') return;
				if (e.KeyChar == (char)Keys.Back)         return;

				e.Handled = true;
			}

			return;

		}

		private void tbCell_KeyDown(object sender, KeyEventArgs e)
		{
			using (new MethodLogger(logger, new { sender, e }))
			{
				_numericChar = true;
				// Modifiers are not checked, so on a layout where "(" is Shift+9 its key code D9
				// passes here and KeyPress then judges the character itself.
				if (e.KeyCode >= Keys.D0       && e.KeyCode <= Keys.D9    ) return;
				if (e.KeyCode >= Keys.NumPad0  && e.KeyCode <= Keys.NumPad9 ) return;

				if (e.KeyCode == Keys.Back)         return;

				if (e.KeyCode == Keys.Decimal    )  return;
				if (e.KeyCode == Keys.OemPeriod  )  return;

				if (e.KeyCode == Keys.Subtract   )  return;
				if (e.KeyCode == Keys.OemMinus   )  return;

				if (e.KeyCode == Keys.Oemcomma   )  return;

				// Any other key, including letters and Delete, marks the next character as
				// non-numeric.
				_numericChar = false;
			}

			return;

		}

		#endregion
	}

}
