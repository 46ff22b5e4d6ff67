// Stand-in for the DevExpress WinForms library (CheckEdit, ToggleSwitch, RadioGroup), written from the project's callers.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors.Repository
{
    public class CheckBoxOptions
    {
        public CheckBoxStyle Style { get; set; }
        public Size SvgImageSize { get; set; }
    }

    public class RepositoryItemCheckEdit : RepositoryItem
    {
        private string caption = string.Empty;
        private bool allowGrayed;
        private int radioGroupIndex = -1;
        public string Caption { get => caption; set { caption = value ?? string.Empty; OnPropertiesChanged(); } }
        public CheckBoxOptions CheckBoxOptions { get; } = new CheckBoxOptions();
        public CheckStyles CheckStyle { get => CheckBoxOptions.Style == CheckBoxStyle.Radio || CheckBoxOptions.Style == CheckBoxStyle.SvgRadio1 ? CheckStyles.Radio : CheckStyles.Standard; set { if (value == CheckStyles.Radio) CheckBoxOptions.Style = CheckBoxStyle.Radio; } }
        public int RadioGroupIndex { get => radioGroupIndex; set { radioGroupIndex = value; OnPropertiesChanged(); } }
        public HorzAlignment GlyphAlignment { get; set; }
        public bool AllowGrayed { get => allowGrayed; set { allowGrayed = value; OnPropertiesChanged(); } }
        public object ValueChecked { get; set; } = true;
        public object ValueUnchecked { get; set; } = false;
        public object ValueGrayed { get; set; }
        public StyleIndeterminate NullStyle { get; set; }
        public bool FullFocusRect { get; set; }
        public event EventHandler CheckedChanged;
        public event EventHandler CheckStateChanged;
        internal void RaiseCheckedChanged(object sender, EventArgs e) => CheckedChanged?.Invoke(sender, e);
        internal void RaiseCheckStateChanged(object sender, EventArgs e) => CheckStateChanged?.Invoke(sender, e);
        public override Control CreateEditor() { var e = new CheckEdit(); e.Properties.Assign(this); return e; }
        public override void Assign(RepositoryItem item)
        {
            base.Assign(item);
            // Only these settings are copied in this stub, and RadioGroupIndex, GlyphAlignment and
            // NullStyle are not, unlike DevExpress, where Assign copies all of the item's
            // settings.
            if (item is RepositoryItemCheckEdit c) { Caption = c.Caption; AllowGrayed = c.AllowGrayed; ValueChecked = c.ValueChecked; ValueUnchecked = c.ValueUnchecked; ValueGrayed = c.ValueGrayed; CheckBoxOptions.Style = c.CheckBoxOptions.Style; }
        }
        public override string GetDisplayText(FormatInfo format, object editValue)
        {
            if (Equals(editValue, ValueChecked)) return "Checked";
            if (Equals(editValue, ValueUnchecked)) return "Unchecked";
            return base.GetDisplayText(format, editValue);
        }
    }

    public class RepositoryItemToggleSwitch : RepositoryItemCheckEdit
    {
        public string OnText { get; set; } = "On";
        public string OffText { get; set; } = "Off";
        public bool ShowText { get; set; } = true;
        public override Control CreateEditor() { var e = new ToggleSwitch(); e.Properties.Assign(this); return e; }
    }

    public class RepositoryItemRadioGroup : RepositoryItem
    {
        public RepositoryItemRadioGroup() { Items.Changed += (s, e) => OnPropertiesChanged(); }
        public RadioGroupItemCollection Items { get; } = new RadioGroupItemCollection();
        public int Columns { get; set; }
        public bool EnableFocusRect { get; set; }
        public HorzAlignment GlyphAlignment { get; set; }
        public RadioGroupItemsLayout ItemsLayout { get; set; }
        /// <summary>
        /// The new editor gets only each item's value and description in this stub, and Columns,
        /// each item's Enabled state and the other settings are not copied, unlike DevExpress,
        /// which gives the editor all of this item's settings.
        /// </summary>
        public override Control CreateEditor() { var e = new RadioGroup(); foreach (RadioGroupItem i in Items) e.Properties.Items.Add(new RadioGroupItem(i.Value, i.Description)); return e; }
        public override string GetDisplayText(FormatInfo format, object editValue)
        {
            var i = Items.GetItemIndexByValue(editValue);
            return i >= 0 ? Items[i].Description : base.GetDisplayText(format, editValue);
        }
    }

    public enum RadioGroupItemsLayout { Default, Column, Flow }
}

namespace DevExpress.XtraEditors.Controls
{
    public enum CheckStyles { Standard, Radio, UserDefined, Style1, Style2 }
    public enum StyleIndeterminate { Unchecked, Grayed, Inactive, InactiveChecked }
}

namespace DevExpress.XtraEditors
{
    /// <summary>
    /// A check box. Properties.Caption is its text; edit values map to ValueChecked/ValueUnchecked. Check edits sharing a
    /// RadioGroupIndex within one parent behave as radio buttons: checking one unchecks the others.
    /// </summary>
    [DefaultEvent("CheckedChanged")]
    public class CheckEdit : CheckBox
    {
        private bool syncing;

        public CheckEdit() : this(new RepositoryItemCheckEdit()) { }

        protected CheckEdit(RepositoryItemCheckEdit properties)
        {
            Properties = properties;
            Properties.OwnerEdit = this;
            Properties.PropertiesChanged += (s, e) => ApplyProperties();
            Properties.Appearance.Changed += (s, e) => Properties.Appearance.ApplyTo(this);
            AutoSize = false;
            Size = new Size(75, 20);
        }

        public RepositoryItemCheckEdit Properties { get; }
        public IStyleController StyleController { get; set; }
        public DevExpress.Utils.Menu.IDXMenuManager MenuManager { get; set; }
        public bool AutoSizeInLayoutControl { get; set; }
        public bool ReadOnly { get => Properties.ReadOnly; set => Properties.ReadOnly = value; }
        public string ErrorText { get; set; }
        public DevExpress.LookAndFeel.UserLookAndFeel LookAndFeel => Properties.LookAndFeel;

        public event EventHandler EditValueChanged;
        public event ChangingEventHandler EditValueChanging;

        public override string Text
        {
            get => Properties?.Caption ?? base.Text;
            set { if (Properties != null) Properties.Caption = value; else base.Text = value; }
        }

        [Bindable(true)]
        public object EditValue
        {
            get
            {
                switch (CheckState)
                {
                    case CheckState.Checked: return Properties.ValueChecked;
                    case CheckState.Unchecked: return Properties.ValueUnchecked;
                    default: return Properties.ValueGrayed;
                }
            }
            set
            {
                CheckState state;
                if (Equals(value, Properties.ValueChecked) || (value is bool b && b && Properties.ValueChecked is bool)) state = CheckState.Checked;
                else if (Equals(value, Properties.ValueUnchecked) || (value is bool nb && !nb && Properties.ValueUnchecked is bool)) state = CheckState.Unchecked;
                else state = Properties.AllowGrayed ? CheckState.Indeterminate : CheckState.Unchecked;
                CheckState = state;
            }
        }

        private void ApplyProperties()
        {
            base.Text = Properties.Caption;
            ThreeState = Properties.AllowGrayed;
            AutoCheck = !Properties.ReadOnly;
            if (Properties.GlyphAlignment == HorzAlignment.Far) { CheckAlign = ContentAlignment.MiddleRight; TextAlign = ContentAlignment.MiddleRight; }
            else if (Properties.GlyphAlignment == HorzAlignment.Center) CheckAlign = ContentAlignment.MiddleCenter;
            else CheckAlign = ContentAlignment.MiddleLeft;
            Properties.Appearance.ApplyTo(this);
        }

        private CheckState lastState;

        protected override void OnCheckStateChanged(EventArgs e)
        {
            if (syncing) return;
            var changing = new ChangingEventArgs(ValueFor(lastState), EditValue);
            Properties.RaiseEditValueChanging(this, changing);
            EditValueChanging?.Invoke(this, changing);
            if (changing.Cancel)
            {
                syncing = true;
                try { CheckState = lastState; } finally { syncing = false; }
                return;
            }
            lastState = CheckState;
            base.OnCheckStateChanged(e);
            Properties.RaiseCheckStateChanged(this, e);
            if (Checked && Properties.RadioGroupIndex >= 0 && Parent != null)
                foreach (Control sibling in Parent.Controls)
                    if (sibling != this && sibling is CheckEdit other && other.Properties.RadioGroupIndex == Properties.RadioGroupIndex && other.Checked) other.Checked = false;
            Properties.RaiseEditValueChanged(this, e);
            EditValueChanged?.Invoke(this, e);
        }

        protected override void OnCheckedChanged(EventArgs e)
        {
            if (syncing) return;
            base.OnCheckedChanged(e);
            Properties.RaiseCheckedChanged(this, e);
        }

        protected override void OnClick(EventArgs e)
        {
            // A radio-style check edit cannot be unchecked by clicking it again.
            if (Properties.RadioGroupIndex >= 0 && Checked && AutoCheck) { AutoCheck = false; base.OnClick(e); AutoCheck = !Properties.ReadOnly; return; }
            base.OnClick(e);
        }

        private object ValueFor(CheckState state) => state == CheckState.Checked ? Properties.ValueChecked : state == CheckState.Unchecked ? Properties.ValueUnchecked : Properties.ValueGrayed;

        public bool DoValidate() { var e = new CancelEventArgs(); OnValidating(e); return !e.Cancel; }
    }

    /// <summary>An on/off switch shown as a check box whose caption reads the on or off text.</summary>
    public class ToggleSwitch : CheckEdit
    {
        public ToggleSwitch() : base(new RepositoryItemToggleSwitch()) { Appearance = System.Windows.Forms.Appearance.Button; UpdateCaption(); }
        public new RepositoryItemToggleSwitch Properties => (RepositoryItemToggleSwitch)base.Properties;
        public bool IsOn { get => Checked; set => Checked = value; }
        public event EventHandler Toggled;
        protected override void OnCheckedChanged(EventArgs e) { base.OnCheckedChanged(e); UpdateCaption(); Toggled?.Invoke(this, e); }
        private void UpdateCaption() { if (Properties.ShowText) base.Text = Checked ? Properties.OnText : Properties.OffText; }
    }

    /// <summary>A set of radio buttons built from Properties.Items; EditValue is the value of the checked item.</summary>
    public class RadioGroup : BaseEdit
    {
        private readonly TableLayoutPanel panel = new TableLayoutPanel { AutoSize = false };

        public RadioGroup()
        {
            InitProperties(new RepositoryItemRadioGroup());
            SetInner(panel);
            Rebuild();
        }

        public new RepositoryItemRadioGroup Properties => (RepositoryItemRadioGroup)base.Properties;
        public event EventHandler SelectedIndexChanged;

        public int SelectedIndex
        {
            get => Properties.Items.GetItemIndexByValue(EditValue);
            set => EditValue = value >= 0 && value < Properties.Items.Count ? Properties.Items[value].Value : null;
        }

        protected override void OnPropertiesChanged() { base.OnPropertiesChanged(); Rebuild(); }

        private void Rebuild()
        {
            panel.SuspendLayout();
            panel.Controls.Clear();
            var count = Properties.Items.Count;
            var columns = Properties.Columns > 0 ? Properties.Columns : Math.Max(1, count);
            panel.ColumnCount = columns;
            panel.RowCount = Math.Max(1, (count + columns - 1) / columns);
            panel.ColumnStyles.Clear();
            for (int c = 0; c < columns; c++) panel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f / columns));
            for (int i = 0; i < count; i++)
            {
                var item = Properties.Items[i];
                var radio = new RadioButton { Text = item.Description, Tag = item, Enabled = item.Enabled && !Properties.ReadOnly, AutoSize = true, Checked = Equals(item.Value, EditValue) };
                radio.CheckedChanged += (s, e) => { if (radio.Checked && !UpdatingInner) UserChanged(item.Value); };
                panel.Controls.Add(radio, i % columns, i / columns);
            }
            panel.ResumeLayout();
        }

        protected override void ShowValue(object value)
        {
            foreach (Control c in panel.Controls) if (c is RadioButton r) r.Checked = Equals(((RadioGroupItem)r.Tag).Value, value);
        }

        protected override void OnEditValueChanged()
        {
            base.OnEditValueChanged();
            SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
