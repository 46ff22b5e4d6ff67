// Stand-in for the DevExpress WinForms library (DateEdit, TimeEdit, SpinEdit, CalendarControl), written from the project's callers.
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    /// <summary>
    /// Imitates the DevExpress date, time and spin editors and calendar over the WinForms
    /// DateTimePicker, NumericUpDown and MonthCalendar. Each editor keeps its value in EditValue,
    /// copies it into the inner control when shown, and passes user edits back through UserChanged.
    /// The repository items hold the settings, and a change to them reapplies the range to the
    /// editor.
    /// </summary>
    public enum VistaCalendarViewStyle { Default = 0, MonthView = 1, YearView = 2, YearsGroupView = 4, CenturyView = 8, All = 15 }
    public enum VistaCalendarInitialViewStyle { MonthView, YearView, YearsGroupView, CenturyView }
}

namespace DevExpress.XtraEditors
{
    public enum DateEditCalendarViewType { MonthInfo, YearInfo, YearsInfo, YearsGroupInfo, QuarterInfo }

    /// <summary>Says which dates a date editor must not accept.</summary>
    public interface ICalendarDisabledDateProvider
    {
        bool IsDisabledDate(DateTime date, DateEditCalendarViewType view);
    }
}

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItemTimeEdit : RepositoryItemButtonEdit
    {
        public string TimeEditStyleFormat { get; set; }
        public override Control CreateEditor() => new TimeEdit();
    }

    public class RepositoryItemDateEdit : RepositoryItemPopupBase
    {
        private DateTime minValue = DateTime.MinValue, maxValue = DateTime.MinValue;
        public DateTime MinValue { get => minValue; set { minValue = value; OnPropertiesChanged(); } }
        public DateTime MaxValue { get => maxValue; set { maxValue = value; OnPropertiesChanged(); } }
        public RepositoryItemTimeEdit CalendarTimeProperties { get; } = new RepositoryItemTimeEdit();
        /// <summary>
        /// CalendarTimeEditing, ShowToday, ShowClear, the Vista settings apart from the view style,
        /// NullDate and FirstDayOfWeek are stored but never read in this stub, whereas DevExpress
        /// applies them to the editor and its drop-down calendar.
        /// </summary>
        public DefaultBoolean CalendarTimeEditing { get; set; }
        public bool ShowToday { get; set; } = true;
        public DefaultBoolean ShowClear { get; set; }
        public DefaultBoolean VistaDisplayMode { get; set; }
        public DefaultBoolean VistaEditTime { get; set; }
        public VistaCalendarViewStyle VistaCalendarViewStyle { get; set; }
        public VistaCalendarInitialViewStyle VistaCalendarInitialViewStyle { get; set; }
        public DateTime NullDate { get; set; } = DateTime.MinValue;
        public ICalendarDisabledDateProvider DisabledDateProvider { get; set; }
        public DayOfWeek FirstDayOfWeek { get; set; } = CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
        public override Control CreateEditor() { var e = new DateEdit(); e.Properties.Assign(this); return e; }

        /// <summary>The .NET format the editor shows: the display format, else the mask, else the short date pattern.</summary>
        internal string ShownFormat
        {
            get
            {
                if (!string.IsNullOrEmpty(DisplayFormat.FormatString) && !DisplayFormat.FormatString.Contains("{")) return DisplayFormat.FormatString.Length == 1 ? CultureInfo.CurrentCulture.DateTimeFormat.GetAllDateTimePatterns(DisplayFormat.FormatString[0])[0] : DisplayFormat.FormatString;
                if (!string.IsNullOrEmpty(Mask.EditMask)) return Mask.EditMask.Length == 1 ? CultureInfo.CurrentCulture.DateTimeFormat.GetAllDateTimePatterns(Mask.EditMask[0])[0] : Mask.EditMask;
                return CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
            }
        }

        public override string GetDisplayText(FormatInfo format, object editValue)
        {
            if (editValue is DateTime d && (format == null || format.IsEmpty || format == DisplayFormat)) return base.GetDisplayText(new FormatInfo { FormatType = FormatType.DateTime, FormatString = ShownFormat }, d);
            return base.GetDisplayText(format, editValue);
        }

        public override void Assign(RepositoryItem item)
        {
            base.Assign(item);
            if (item is RepositoryItemDateEdit d) { MinValue = d.MinValue; MaxValue = d.MaxValue; Mask.EditMask = d.Mask.EditMask; }
        }
    }

    public class RepositoryItemSpinEdit : RepositoryItemButtonEdit
    {
        private decimal minValue, maxValue, increment = 1;
        private bool isFloatValue = true;
        public decimal MinValue { get => minValue; set { minValue = value; OnPropertiesChanged(); } }
        public decimal MaxValue { get => maxValue; set { maxValue = value; OnPropertiesChanged(); } }
        public decimal Increment { get => increment; set { increment = value; OnPropertiesChanged(); } }
        public bool IsFloatValue { get => isFloatValue; set { isFloatValue = value; OnPropertiesChanged(); } }
        /// <summary>
        /// SpinStyle is stored but ignored, so the arrows are always the vertical ones of
        /// NumericUpDown, unlike DevExpress, which can lay them out horizontally.
        /// </summary>
        public SpinStyles SpinStyle { get; set; }
        public override Control CreateEditor() { var e = new SpinEdit(); e.Properties.Assign(this); return e; }
        public override void Assign(RepositoryItem item)
        {
            base.Assign(item);
            if (item is RepositoryItemSpinEdit s) { MinValue = s.MinValue; MaxValue = s.MaxValue; Increment = s.Increment; IsFloatValue = s.IsFloatValue; }
        }

        /// <summary>Decimal places taken from a numeric mask such as "N2", "n00", "P2" or "c"; whole numbers when not float.</summary>
        internal int DecimalPlaces
        {
            get
            {
                if (!isFloatValue) return 0;
                var mask = Mask.EditMask ?? string.Empty;
                if (mask.Length >= 1 && "NnFfPpCc".IndexOf(mask[0]) >= 0)
                {
                    var digits = mask.Substring(1);
                    // A bare format letter gives a fixed 2 places here, while .NET formatting uses
                    // the culture's digit count for that letter, such as NumberDecimalDigits for N
                    // or CurrencyDecimalDigits for C.
                    if (digits.Length == 0) return 2;
                    if (int.TryParse(digits, out var n)) return Math.Min(n, 10);
                }
                var dot = mask.IndexOf('.');
                if (dot >= 0) { int n = 0; for (int i = dot + 1; i < mask.Length && (mask[i] == '0' || mask[i] == '#'); i++) n++; return Math.Min(n, 10); }
                return 2;
            }
        }
    }

    public enum SpinStyles { Vertical, Horizontal }
}

namespace DevExpress.XtraEditors
{
    /// <summary>A date editor over a DateTimePicker. An empty value (null) shows blank; Delete clears it when null is allowed.</summary>
    public class DateEdit : BaseEdit
    {
        private readonly DateTimePicker picker = new DateTimePicker { Format = DateTimePickerFormat.Custom };

        public DateEdit()
        {
            InitProperties(new RepositoryItemDateEdit());
            SetInner(picker);
            picker.ValueChanged += (s, e) =>
            {
                if (UpdatingInner) return;
                // A date the provider disables is refused; the editor goes back to its value.
                if (Properties.DisabledDateProvider != null && Properties.DisabledDateProvider.IsDisabledDate(picker.Value, DateEditCalendarViewType.MonthInfo)) { UpdateInner(); return; }
                UserChanged(picker.Value);
            };
            picker.KeyDown += (s, e) =>
            {
                if ((e.KeyCode == Keys.Delete || e.KeyCode == Keys.Back) && Properties.AllowNullInput != DefaultBoolean.False && !Properties.ReadOnly) { UserChanged(null); e.Handled = true; }
            };
            picker.DropDown += (s, e) => Popup?.Invoke(this, EventArgs.Empty);
            picker.CloseUp += (s, e) => Closed?.Invoke(this, new ClosedEventArgs(PopupCloseMode.Normal));
            Height = picker.PreferredHeight;
            ApplyRange();
            UpdateInner();
        }

        public new RepositoryItemDateEdit Properties => (RepositoryItemDateEdit)base.Properties;

        public event EventHandler DateTimeChanged;
        public event EventHandler Popup;
        public event ClosedEventHandler Closed;

        /// <summary>The chosen date; DateTime.MinValue when empty.</summary>
        public DateTime DateTime
        {
            get => EditValue is DateTime d ? d : EditValue == null || EditValue is DBNull ? DateTime.MinValue : Convert.ToDateTime(EditValue, CultureInfo.CurrentCulture);
            set => EditValue = value;
        }

        public override object EditValue
        {
            get => base.EditValue;
            set => base.EditValue = value is string s ? (DateTime.TryParse(s, out var d) ? (object)d : null) : value;
        }

        protected override void OnEditValueChanged()
        {
            base.OnEditValueChanged();
            DateTimeChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnPropertiesChanged()
        {
            base.OnPropertiesChanged();
            ApplyRange();
            UpdateInner();
        }

        private void ApplyRange()
        {
            picker.MinDate = Properties.MinValue > DateTimePicker.MinimumDateTime ? Properties.MinValue : DateTimePicker.MinimumDateTime;
            picker.MaxDate = Properties.MaxValue > picker.MinDate && Properties.MaxValue < DateTimePicker.MaximumDateTime ? Properties.MaxValue : DateTimePicker.MaximumDateTime;
            picker.Enabled = Enabled && !Properties.ReadOnly;
            var vistaView = Properties.VistaCalendarViewStyle;
            picker.ShowUpDown = vistaView != VistaCalendarViewStyle.Default && (vistaView & VistaCalendarViewStyle.MonthView) == 0;
        }

        protected override void ShowValue(object value)
        {
            if (value is DateTime d)
            {
                picker.CustomFormat = Properties.ShownFormat;
                if (d < picker.MinDate) d = picker.MinDate;
                if (d > picker.MaxDate) d = picker.MaxDate;
                picker.Value = d;
            }
            else
            {
                picker.CustomFormat = " ";
            }
        }

        /// <summary>
        /// Only focuses the picker, unlike DevExpress, where ShowPopup opens the drop-down
        /// calendar; ClosePopup below does nothing, where DevExpress closes it.
        /// </summary>
        public void ShowPopup() => picker.Focus();
        public void ClosePopup() { }
    }

    /// <summary>A time editor over a DateTimePicker with up/down buttons.</summary>
    public class TimeEdit : BaseEdit
    {
        private readonly DateTimePicker picker = new DateTimePicker { Format = DateTimePickerFormat.Time, ShowUpDown = true };
        public TimeEdit()
        {
            InitProperties(new RepositoryItemTimeEdit());
            SetInner(picker);
            picker.ValueChanged += (s, e) => { if (!UpdatingInner) UserChanged(picker.Value); };
            Height = picker.PreferredHeight;
        }
        public new RepositoryItemTimeEdit Properties => (RepositoryItemTimeEdit)base.Properties;
        public DateTime Time { get => EditValue is DateTime d ? d : DateTime.MinValue; set => EditValue = value; }
        protected override void ShowValue(object value) { if (value is DateTime d && d >= DateTimePicker.MinimumDateTime) picker.Value = d; else if (value is TimeSpan t) picker.Value = DateTime.Today + t; }
    }

    /// <summary>A number editor over a NumericUpDown; Value and EditValue are decimals within MinValue..MaxValue (no bounds when both are 0).</summary>
    public class SpinEdit : BaseEdit
    {
        private readonly NumericUpDown spinner = new NumericUpDown { Minimum = decimal.MinValue, Maximum = decimal.MaxValue, ThousandsSeparator = false };

        public SpinEdit()
        {
            InitProperties(new RepositoryItemSpinEdit());
            SetInner(spinner);
            spinner.ValueChanged += (s, e) => { if (!UpdatingInner) UserChanged(spinner.Value); };
            spinner.TextChanged += (s, e) =>
            {
                if (UpdatingInner || Properties.EditValueChangedFiringMode == EditValueChangedFiringMode.Buffered) return;
                if (decimal.TryParse(spinner.Text, NumberStyles.Any, CultureInfo.CurrentCulture, out var d)) UserChanged(Clamp(d));
            };
            Height = spinner.PreferredHeight;
            Controls.Add(buttonPanel);
            buttonPanel.SendToBack();
            spinner.BringToFront();
            ApplyRange();
            base.EditValue = 0m;
            UpdateInner();
        }

        /// <summary>The editor's own buttons (Properties.Buttons other than the spin arrows), right of the spinner.</summary>
        private readonly FlowLayoutPanel buttonPanel = new FlowLayoutPanel { Dock = DockStyle.Right, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, WrapContents = false, Margin = Padding.Empty, Padding = Padding.Empty };

        /// <summary>Raised when one of the editor's buttons is clicked.</summary>
        public event ButtonPressedEventHandler ButtonClick;

        private void RebuildButtons()
        {
            foreach (Control c in buttonPanel.Controls) c.Dispose();
            buttonPanel.Controls.Clear();
            foreach (EditorButton editorButton in Properties.Buttons)
            {
                if (!editorButton.Visible || editorButton.Kind == ButtonPredefines.Combo || editorButton.Kind == ButtonPredefines.SpinUp || editorButton.Kind == ButtonPredefines.SpinDown) continue;
                var button = editorButton;
                var b = new Button { Text = button.DisplayText, Enabled = button.Enabled && Enabled, Width = button.Width > 0 ? button.Width : 20, Height = Math.Max(18, Height - 2), FlatStyle = FlatStyle.Flat, TabStop = false, Margin = Padding.Empty, Image = button.Image };
                b.FlatAppearance.BorderSize = 0;
                b.Click += (s, e) =>
                {
                    button.RaiseClick();
                    var args = new ButtonPressedEventArgs(button);
                    Properties.RaiseButtonClick(this, args);
                    ButtonClick?.Invoke(this, args);
                };
                buttonPanel.Controls.Add(b);
            }
        }

        public new RepositoryItemSpinEdit Properties => (RepositoryItemSpinEdit)base.Properties;

        public decimal Value
        {
            get => EditValue == null || EditValue is DBNull ? 0m : Convert.ToDecimal(EditValue, CultureInfo.CurrentCulture);
            set => EditValue = value;
        }

        public override object EditValue
        {
            get => base.EditValue;
            set
            {
                if (value == null || value is DBNull) { base.EditValue = value; return; }
                if (value is string s) { base.EditValue = decimal.TryParse(s, NumberStyles.Any, CultureInfo.CurrentCulture, out var parsed) ? Clamp(parsed) : 0m; return; }
                try { base.EditValue = Clamp(Convert.ToDecimal(value, CultureInfo.CurrentCulture)); } catch (Exception) { base.EditValue = value; }
            }
        }

        private decimal Clamp(decimal v)
        {
            if (Properties.MinValue == 0 && Properties.MaxValue == 0) return v;
            return Math.Max(Properties.MinValue, Math.Min(Properties.MaxValue, v));
        }

        protected override void OnPropertiesChanged()
        {
            base.OnPropertiesChanged();
            ApplyRange();
            if (buttonPanel != null) RebuildButtons();
            UpdateInner();
        }

        private void ApplyRange()
        {
            var bounded = !(Properties.MinValue == 0 && Properties.MaxValue == 0);
            spinner.Minimum = bounded ? Properties.MinValue : decimal.MinValue;
            spinner.Maximum = bounded ? Math.Max(Properties.MinValue, Properties.MaxValue) : decimal.MaxValue;
            spinner.Increment = Properties.Increment;
            spinner.DecimalPlaces = Properties.DecimalPlaces;
            spinner.ReadOnly = Properties.ReadOnly;
            spinner.TextAlign = Properties.Appearance.TextOptions.HAlignment == HorzAlignment.Near ? HorizontalAlignment.Left : HorizontalAlignment.Right;
        }

        protected override void ShowValue(object value)
        {
            if (value == null || value is DBNull) { spinner.Text = string.Empty; return; }
            try { spinner.Value = Math.Max(spinner.Minimum, Math.Min(spinner.Maximum, Convert.ToDecimal(value, CultureInfo.CurrentCulture))); } catch (Exception) { }
        }
    }
}

namespace DevExpress.XtraEditors.Controls
{
    /// <summary>A month calendar with the DateTime/EditValue shape of the DevExpress calendar.</summary>
    public class CalendarControl : MonthCalendar
    {
        public CalendarControl() { MaxSelectionCount = 1; }
        /// <summary>
        /// StyleController and the calendar time settings are stored but unused here, while
        /// DevExpress applies them to the calendar.
        /// </summary>
        public IStyleController StyleController { get; set; }
        public RepositoryItemTimeEdit CalendarTimeProperties { get; } = new RepositoryItemTimeEdit();
        public DefaultBoolean CalendarTimeEditing { get; set; }
        public event EventHandler DateTimeChanged;
        public DateTime DateTime { get => SelectionStart; set => SetDate(value); }
        public object EditValue { get => SelectionStart; set { if (value is DateTime d) SetDate(d); } }
        protected override void OnDateChanged(DateRangeEventArgs drevent) { base.OnDateChanged(drevent); DateTimeChanged?.Invoke(this, EventArgs.Empty); }
    }
}
