// Stand-in for the DevExpress WinForms library (PopupBaseEdit, ComboBoxEdit, ImageComboBoxEdit), written from the project's callers.
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItemPopupBase : RepositoryItemButtonEdit
    {
        /// <summary>The border style of the editor's buttons.</summary>
        public DevExpress.XtraEditors.Controls.BorderStyles ButtonsStyle { get; set; }
        public bool PopupSizeable { get; set; } = true;
        public bool ShowPopupShadow { get; set; } = true;
        public bool ImmediatePopup { get; set; }
        public System.Drawing.Size PopupFormSize { get; set; }
        public System.Drawing.Size PopupFormMinSize { get; set; }
        public bool ShowDropDown { get; set; } = true;
        public event CancelEventHandler QueryPopUp;
        public event EventHandler Popup;
        public event CloseUpEventHandler CloseUp;
        public event ClosedEventHandler Closed;
        internal void RaiseQueryPopUp(object s, CancelEventArgs e) => QueryPopUp?.Invoke(s, e);
        internal void RaisePopup(object s, EventArgs e) => Popup?.Invoke(s, e);
        internal void RaiseCloseUp(object s, CloseUpEventArgs e) => CloseUp?.Invoke(s, e);
        internal void RaiseClosed(object s, ClosedEventArgs e) => Closed?.Invoke(s, e);
    }

    public class RepositoryItemComboBox : RepositoryItemPopupBase
    {
        private bool sorted;
        public RepositoryItemComboBox() { Items.CollectionChanged += (s, e) => OnPropertiesChanged(); }
        public virtual ComboBoxItemCollection Items { get; } = new ComboBoxItemCollection();
        public bool Sorted { get => sorted; set { sorted = value; OnPropertiesChanged(); } }
        public int DropDownRows { get; set; } = 7;
        public bool CycleOnDblClick { get; set; } = true;
        public bool AutoComplete { get; set; } = true;
        public bool CaseSensitiveSearch { get; set; }
        public bool UseCtrlScroll { get; set; }
        public event EventHandler SelectedIndexChanged;
        public event EventHandler SelectedValueChanged;
        internal void RaiseSelectedIndexChanged(object s, EventArgs e) { SelectedIndexChanged?.Invoke(s, e); SelectedValueChanged?.Invoke(s, e); }
        public override Control CreateEditor() { var e = new ComboBoxEdit(); e.Properties.Assign(this); return e; }
        public override void Assign(RepositoryItem item)
        {
            base.Assign(item);
            if (item is RepositoryItemComboBox c && Items.Count == 0) { foreach (var i in c.Items) Items.Add(i); Sorted = c.Sorted; }
        }
    }

    public class RepositoryItemImageComboBox : RepositoryItemComboBox
    {
        public RepositoryItemImageComboBox() { ImageItems.CollectionChanged += (s, e) => OnPropertiesChanged(); }
        public override ComboBoxItemCollection Items => ImageItems;
        private ImageComboBoxItemCollection ImageItems { get; } = new ImageComboBoxItemCollection();
        /// <summary>
        /// SmallImages, LargeImages and GlyphAlignment are only stored, and the hosted WinForms
        /// ComboBox shows items as text alone, whereas the library's image combo box draws each
        /// item's image from its ImageIndex.
        /// </summary>
        public object SmallImages { get; set; }
        public object LargeImages { get; set; }
        public HorzAlignment GlyphAlignment { get; set; }
        public override Control CreateEditor() { var e = new ImageComboBoxEdit(); e.Properties.Assign(this); return e; }
        public override string GetDisplayText(FormatInfo format, object editValue)
        {
            var item = ImageItems.GetItem(editValue);
            return item != null ? item.Description : base.GetDisplayText(format, editValue);
        }
    }
}

namespace DevExpress.XtraEditors
{
    /// <summary>The base of editors with a drop-down part.</summary>
    public abstract class PopupBaseEdit : ButtonEdit
    {
        protected PopupBaseEdit(RepositoryItemPopupBase properties) : base(properties) { }
        protected override ButtonPredefines DefaultButtonKind => ButtonPredefines.Combo;
        public new RepositoryItemPopupBase Properties => (RepositoryItemPopupBase)base.Properties;
        public event CancelEventHandler QueryPopUp;
        public event EventHandler Popup;
        public event CloseUpEventHandler CloseUp;
        public event ClosedEventHandler Closed;
        public abstract bool IsPopupOpen { get; }
        public abstract void ShowPopup();
        public abstract void ClosePopup();
        /// <summary>
        /// CancelPopup only does what ClosePopup does, and DropDownClosed always reports
        /// PopupCloseMode.Normal, so CloseUp arrives with AcceptValue true; the library's
        /// CancelPopup closes with the Cancel mode and AcceptValue false.
        /// </summary>
        public void CancelPopup() => ClosePopup();

        protected bool OnQueryPopUp()
        {
            var e = new CancelEventArgs();
            Properties.RaiseQueryPopUp(this, e);
            QueryPopUp?.Invoke(this, e);
            return !e.Cancel;
        }

        protected void OnPopupShown() { Properties.RaisePopup(this, EventArgs.Empty); Popup?.Invoke(this, EventArgs.Empty); }

        protected void OnPopupClosed(PopupCloseMode mode)
        {
            var up = new CloseUpEventArgs(EditValue, mode != PopupCloseMode.Cancel, mode);
            Properties.RaiseCloseUp(this, up);
            CloseUp?.Invoke(this, up);
            var closed = new ClosedEventArgs(mode);
            Properties.RaiseClosed(this, closed);
            Closed?.Invoke(this, closed);
        }

        protected override void OnButtonClick(EditorButton button)
        {
            base.OnButtonClick(button);
            if (button.Kind == ButtonPredefines.Combo || button.Kind == ButtonPredefines.DropDown) { if (IsPopupOpen) ClosePopup(); else ShowPopup(); }
        }
    }

    /// <summary>
    /// The editors over a WinForms ComboBox: the items are the choices, EditValue the chosen item (or typed
    /// text when the text editor is enabled). DisableTextEditor/HideTextEditor make it a drop-down list.
    /// </summary>
    [DefaultEvent("SelectedIndexChanged")]
    public abstract class ComboBoxHostEdit : PopupBaseEdit
    {
        protected ComboBoxHostEdit(RepositoryItemPopupBase properties) : base(properties)
        {
            SyncItems();
        }

        /// <summary>
        /// No editor button is added here because the hosted ComboBox's own arrow opens the list;
        /// in the library, the drop-down arrow is a Combo-kind button in Properties.Buttons.
        /// </summary>
        protected override bool AddDefaultButton => false;

        protected ComboBox ComboBox => Inner as ComboBox;

        public event EventHandler SelectedIndexChanged;
        public event EventHandler SelectedValueChanged;

        protected override Control CreateInnerControl()
        {
            var combo = new ComboBox { FormattingEnabled = true, IntegralHeight = false };
            combo.Format += (s, e) => e.Value = ItemText(e.ListItem);
            combo.SelectedIndexChanged += (s, e) =>
            {
                if (UpdatingInner) return;
                var i = combo.SelectedIndex;
                if (i >= 0 && i < ItemCount) UserChanged(ItemAt(i));
            };
            combo.TextChanged += (s, e) =>
            {
                if (UpdatingInner || combo.DropDownStyle == ComboBoxStyle.DropDownList || combo.SelectedIndex >= 0) return;
                UserChanged(string.IsNullOrEmpty(combo.Text) ? null : ParseFromText(combo.Text));
            };
            // Only ShowPopup asks QueryPopUp first, so a list opened with the hosted ComboBox's
            // arrow or keyboard goes straight to Popup and cannot be cancelled; the library raises
            // QueryPopUp before every opening.
            combo.DropDown += (s, e) => OnPopupShown();
            combo.DropDownClosed += (s, e) => OnPopupClosed(PopupCloseMode.Normal);
            return combo;
        }

        protected abstract int ItemCount { get; }
        protected abstract object ItemAt(int index);
        protected virtual int IndexOfValue(object value) { for (int i = 0; i < ItemCount; i++) if (Equals(ItemAt(i), value)) return i; return -1; }
        protected virtual bool SortedItems => false;
        protected virtual int DropDownRowCount => 7;
        protected virtual void RaiseSelectionChanged() { }
        protected virtual string ItemText(object item) => Properties.HasCustomDisplayText || !Properties.DisplayFormat.IsEmpty ? Properties.GetDisplayText(item) : Convert.ToString(item);

        /// <summary>Refills the shown list from the items.</summary>
        protected void SyncItems()
        {
            var combo = ComboBox;
            if (combo == null) return;
            var wasUpdating = UpdatingInner;
            combo.BeginUpdate();
            try
            {
                combo.Items.Clear();
                for (int i = 0; i < ItemCount; i++) combo.Items.Add(ItemAt(i) ?? string.Empty);
                combo.Sorted = SortedItems;
            }
            finally { combo.EndUpdate(); }
            UpdateInner();
        }

        protected override void OnPropertiesChanged()
        {
            base.OnPropertiesChanged();
            var combo = ComboBox;
            if (combo == null) return;
            combo.DropDownStyle = Properties.TextEditStyle == TextEditStyles.Standard && !Properties.ReadOnly ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList;
            combo.MaxDropDownItems = Math.Max(1, DropDownRowCount);
            combo.Enabled = Enabled && !(Properties.ReadOnly && Properties.TextEditStyle != TextEditStyles.Standard);
            if (combo.Items.Count != ItemCount) SyncItems();
            else for (int i = 0; i < ItemCount; i++) if (!Equals(combo.Items[i], ItemAt(i) ?? string.Empty)) { SyncItems(); break; }
        }

        protected override void ShowValue(object value)
        {
            var combo = ComboBox;
            if (combo == null) return;
            var index = value == null ? -1 : IndexOfValue(value);
            if (index >= 0 && combo.Sorted) index = combo.Items.IndexOf(ItemAt(index));
            if (combo.SelectedIndex != index) combo.SelectedIndex = index;
            if (index < 0)
            {
                var text = value == null ? Properties.NullText : ItemText(value);
                if (combo.DropDownStyle != ComboBoxStyle.DropDownList) { if (combo.Text != text) combo.Text = text; }
            }
        }

        protected override void OnEditValueChanged()
        {
            base.OnEditValueChanged();
            RaiseSelectionChanged();
            SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
            SelectedValueChanged?.Invoke(this, EventArgs.Empty);
        }

        public int SelectedIndex
        {
            get => EditValue == null ? -1 : IndexOfValue(EditValue);
            set => EditValue = value >= 0 && value < ItemCount ? ItemAt(value) : null;
        }

        public object SelectedItem
        {
            get => SelectedIndex >= 0 ? ItemAt(SelectedIndex) : null;
            set => EditValue = value;
        }

        public override bool IsPopupOpen => ComboBox?.DroppedDown ?? false;
        public override void ShowPopup() { if (ComboBox != null && OnQueryPopUp()) ComboBox.DroppedDown = true; }
        public override void ClosePopup() { if (ComboBox != null) ComboBox.DroppedDown = false; }
    }

    /// <summary>A combo box editor: Properties.Items are the choices.</summary>
    public class ComboBoxEdit : ComboBoxHostEdit
    {
        public ComboBoxEdit() : this(new RepositoryItemComboBox()) { }
        protected ComboBoxEdit(RepositoryItemComboBox properties) : base(properties) { }
        public new RepositoryItemComboBox Properties => (RepositoryItemComboBox)base.Properties;
        protected override int ItemCount => Properties.Items.Count;
        protected override object ItemAt(int index) => Properties.Items[index];
        protected override bool SortedItems => Properties.Sorted;
        protected override int DropDownRowCount => Properties.DropDownRows;
        protected override void RaiseSelectionChanged() => Properties.RaiseSelectedIndexChanged(this, EventArgs.Empty);
    }

    /// <summary>A combo box whose items pair a shown description with a value; EditValue is the value.</summary>
    public class ImageComboBoxEdit : ComboBoxEdit
    {
        public ImageComboBoxEdit() : base(new RepositoryItemImageComboBox()) { }
        public new RepositoryItemImageComboBox Properties => (RepositoryItemImageComboBox)base.Properties;
        protected override object ItemAt(int index) => ((ImageComboBoxItem)Properties.Items[index]).Value;
        protected override int IndexOfValue(object value) { for (int i = 0; i < Properties.Items.Count; i++) if (Equals(((ImageComboBoxItem)Properties.Items[i]).Value, value)) return i; return -1; }
        protected override string ItemText(object item) => Properties.GetDisplayText(item);
        public new ImageComboBoxItem SelectedItem { get => SelectedIndex >= 0 ? (ImageComboBoxItem)Properties.Items[SelectedIndex] : null; set => EditValue = value?.Value; }
    }
}
