/*
 * Lets a date picker edit a grid cell. The grid reads and writes the value as short date text,
 * styles the picker from the cell style, and asks it which keys it keeps. Each date change is
 * flagged and reported to the grid so the edit is committed.
 */
using System;
using System.Windows.Forms;

namespace RenveFen.Client.Helpers.GridView
{
    /// <summary>
    /// The date picker a DataGridViewCalendarCell is edited with: the picked date is the cell's value, and each change
    /// marks the cell dirty so the grid commits it.
    /// </summary>
    public class DataGridViewCalendarEditingControl : DateTimePicker, IDataGridViewEditingControl
    {
        private bool valueChanged;

        public DataGridViewCalendarEditingControl()
        {
            // The Short format matches the ToShortDateString text that
            // EditingControlFormattedValue returns.
            Format = DateTimePickerFormat.Short;
        }

        public object EditingControlFormattedValue
        {
            get => Value.ToShortDateString();
            set
            {
                // Values that are not strings or do not parse as dates are ignored, so the picker
                // keeps its current date.
                if (value is string text && DateTime.TryParse(text, out var date))
                    Value = date;
            }
        }

        public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context) => EditingControlFormattedValue;

        public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
        {
            Font = dataGridViewCellStyle.Font;
            CalendarForeColor = dataGridViewCellStyle.ForeColor;
            CalendarMonthBackground = dataGridViewCellStyle.BackColor;
        }

        public int EditingControlRowIndex { get; set; }

        /// <summary>The arrow, paging and date keys stay with the picker; the others go to the grid.</summary>
        public bool EditingControlWantsInputKey(Keys keyData, bool dataGridViewWantsInputKey)
        {
            // Masking with KeyCode drops the modifier bits, so Shift+Left still matches Left.
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Left:
                case Keys.Up:
                case Keys.Down:
                case Keys.Right:
                case Keys.Home:
                case Keys.End:
                case Keys.PageDown:
                case Keys.PageUp:
                    return true;
                default:
                    // Any other key stays with the picker only when the grid does not want it.
                    return !dataGridViewWantsInputKey;
            }
        }

        public void PrepareEditingControlForEdit(bool selectAll)
        {
        }

        public bool RepositionEditingControlOnValueChange => false;

        public DataGridView EditingControlDataGridView { get; set; }

        public bool EditingControlValueChanged
        {
            get => valueChanged;
            set => valueChanged = value;
        }

        public Cursor EditingPanelCursor => base.Cursor;

        protected override void OnValueChanged(EventArgs eventargs)
        {
            // The changed flag is set before the grid is told the cell is dirty. When no grid
            // hosts the picker, the null check skips that notice.
            valueChanged = true;
            EditingControlDataGridView?.NotifyCurrentCellDirty(true);
            base.OnValueChanged(eventargs);
        }
    }
}
