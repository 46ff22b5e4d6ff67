// Stand-in for the DevExpress WinForms library (ListBoxControl, CheckedListBoxControl, ImageListBoxControl), written from the project's callers.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.TableLayout;

namespace DevExpress.XtraEditors
{
    public delegate void CustomItemDisplayTextEventHandler(object sender, CustomItemDisplayTextEventArgs e);
    public class CustomItemDisplayTextEventArgs : EventArgs
    {
        public CustomItemDisplayTextEventArgs(object value, string displayText, int index) { Value = value; DisplayText = displayText; Index = index; }
        public object Value { get; }
        public object Item => Value;
        public int Index { get; }
        public string DisplayText { get; set; }
    }

    public delegate void CustomItemTemplateEventHandler(object sender, CustomItemTemplateEventArgs e);
    public class CustomItemTemplateEventArgs : EventArgs
    {
        public CustomItemTemplateEventArgs(int index, object item, ItemTemplateBase template, ItemTemplateCollection templates) { Index = index; Item = item; Template = template; Templates = templates; }
        public int Index { get; }
        public object Item { get; }
        public ItemTemplateBase Template { get; set; }
        public ItemTemplateCollection Templates { get; }
    }

    /// <summary>Shared by the list controls: display text through CustomItemDisplayText, and drawing by item templates.</summary>
    internal static class ListTemplating
    {
        public static void Draw(ListBox list, DrawItemEventArgs e, ItemTemplateCollection templates, Func<int, object, ItemTemplateBase> chooseTemplate, Func<object, string> textOf)
        {
            if (e.Index < 0 || e.Index >= list.Items.Count) return;
            e.DrawBackground();
            var item = list.Items[e.Index];
            var template = templates.Count > 0 ? chooseTemplate(e.Index, item) : null;
            var fore = (e.State & DrawItemState.Selected) != 0 ? SystemColors.HighlightText : list.ForeColor;
            if (template != null) template.Draw(e.Graphics, e.Bounds, item, list.Font, fore, (i, field) => DataSourceReaderBridge.Value(i, field));
            else TextRenderer.DrawText(e.Graphics, textOf(item), list.Font, e.Bounds, fore, TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
            e.DrawFocusRectangle();
        }
    }

    internal static class DataSourceReaderBridge
    {
        public static object Value(object row, string member)
        {
            if (row == null || string.IsNullOrEmpty(member)) return row;
            if (row is System.Data.DataRowView view) return view.Row.Table.Columns.Contains(member) ? view[member] : null;
            var property = TypeDescriptor.GetProperties(row).Find(member, true);
            return property?.GetValue(row) ?? row.GetType().GetField(member)?.GetValue(row);
        }
    }

    /// <summary>A list box; items may be drawn by Templates, and their text adjusted through CustomItemDisplayText.</summary>
    public class ListBoxControl : ListBox, ISupportInitialize
    {
        void ISupportInitialize.BeginInit() => BeginUpdate();
        void ISupportInitialize.EndInit() => EndUpdate();
        public ListBoxControl()
        {
            FormattingEnabled = true;
            IntegralHeight = false;
            Appearance.Changed += (s, e) => Appearance.ApplyTo(this);
        }

        public ItemTemplateCollection Templates { get; } = new ItemTemplateCollection();
        public IStyleController StyleController { get; set; }
        /// <summary>A type (the designer's data source) binds an empty list of that type, as DevExpress does.</summary>
        public new object DataSource { get => base.DataSource; set => base.DataSource = value is Type type ? new BindingSource { DataSource = type } : value; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        /// <summary>
        /// HotTrackItems and ItemAutoHeight only hold their values in this stub, and nothing reads
        /// them. In DevExpress, HotTrackItems highlights the item under the mouse.
        /// </summary>
        public bool HotTrackItems { get; set; }
        public bool ItemAutoHeight { get; set; }
        public event CustomItemDisplayTextEventHandler CustomItemDisplayText;
        public event CustomItemTemplateEventHandler CustomItemTemplate;
        public event ListBoxDrawItemEventHandler DrawItemEx;

        protected override void OnFormat(ListControlConvertEventArgs e)
        {
            base.OnFormat(e);
            if (CustomItemDisplayText != null)
            {
                var args = new CustomItemDisplayTextEventArgs(e.ListItem, Convert.ToString(e.Value), Items.IndexOf(e.ListItem));
                CustomItemDisplayText(this, args);
                e.Value = args.DisplayText;
            }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            if (Templates.Count > 0 && DrawMode == DrawMode.Normal)
            {
                DrawMode = DrawMode.OwnerDrawFixed;
                ItemHeight = Math.Max(ItemHeight, Templates[0].Height);
            }
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            base.OnDrawItem(e);
            ListTemplating.Draw(this, e, Templates, ChooseTemplate, GetItemText);
        }

        private ItemTemplateBase ChooseTemplate(int index, object item)
        {
            var args = new CustomItemTemplateEventArgs(index, item, Templates[0], Templates);
            CustomItemTemplate?.Invoke(this, args);
            return args.Template;
        }

        public object GetItem(int index) => index >= 0 && index < Items.Count ? Items[index] : null;
        public object GetItemValue(int index) => string.IsNullOrEmpty(ValueMember) ? GetItem(index) : DataSourceReaderBridge.Value(GetItem(index), ValueMember);
    }

    /// <summary>
    /// A checked list box. ItemCheck is raised after an item's state changed (DevExpress order), ItemChecking before,
    /// and may cancel the change.
    /// </summary>
    public class CheckedListBoxControl : CheckedListBox, ISupportInitialize
    {
        void ISupportInitialize.BeginInit() => BeginUpdate();
        void ISupportInitialize.EndInit() => EndUpdate();
        private bool suppress;
        public CheckedListBoxControl()
        {
            FormattingEnabled = true;
            IntegralHeight = false;
            CheckOnClick = true;
        }

        public ItemTemplateCollection Templates { get; } = new ItemTemplateCollection();
        public IStyleController StyleController { get; set; }
        /// <summary>A type (the designer's data source) binds an empty list of that type, as DevExpress does.</summary>
        public new object DataSource { get => base.DataSource; set => base.DataSource = value is Type type ? new BindingSource { DataSource = type } : value; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        /// <summary>
        /// HotTrackItems only holds its value here and has no effect on drawing. In DevExpress it
        /// highlights the item under the mouse.
        /// </summary>
        public bool HotTrackItems { get; set; }
        /// <summary>The bool property of the data source's items that holds whether an item is checked (read when bound, written when the user checks).</summary>
        public string CheckMember { get => checkMember; set { checkMember = value; ApplyCheckMember(); } }
        private string checkMember;
        public event CustomItemDisplayTextEventHandler CustomItemDisplayText;
        public event CustomItemTemplateEventHandler CustomItemTemplate;
        public new event DevExpress.XtraEditors.Controls.ItemCheckEventHandler ItemCheck;

        protected override void OnDataSourceChanged(EventArgs e) { base.OnDataSourceChanged(e); ApplyCheckMember(); }

        private void ApplyCheckMember()
        {
            if (string.IsNullOrEmpty(checkMember)) return;
            for (int i = 0; i < Items.Count; i++)
                if (DataSourceReaderBridge.Value(Items[i], checkMember) is bool value) SetQuietly(i, value ? CheckState.Checked : CheckState.Unchecked);
        }
        public event ItemCheckingEventHandler ItemChecking;

        protected override void OnItemCheck(System.Windows.Forms.ItemCheckEventArgs ice)
        {
            base.OnItemCheck(ice);
            if (suppress) return;
            var checking = new ItemCheckingEventArgs(ice.Index, ice.NewValue, ice.CurrentValue);
            ItemChecking?.Invoke(this, checking);
            if (checking.Cancel) { ice.NewValue = ice.CurrentValue; return; }
            ice.NewValue = checking.NewValue;
            if (!string.IsNullOrEmpty(checkMember) && ice.Index >= 0 && ice.Index < Items.Count)
            {
                var property = System.ComponentModel.TypeDescriptor.GetProperties(Items[ice.Index]).Find(checkMember, false);
                if (property != null && !property.IsReadOnly && property.PropertyType == typeof(bool)) property.SetValue(Items[ice.Index], ice.NewValue == CheckState.Checked);
            }
            var index = ice.Index;
            var state = ice.NewValue;
            // The WinForms event comes before the state is stored; DevExpress handlers expect the new state in place.
            BeginInvokeIfPossible(() => ItemCheck?.Invoke(this, new DevExpress.XtraEditors.Controls.ItemCheckEventArgs(index, state)));
        }

        private void BeginInvokeIfPossible(Action action)
        {
            if (IsHandleCreated) BeginInvoke(action); else action();
        }

        protected override void OnFormat(ListControlConvertEventArgs e)
        {
            base.OnFormat(e);
            if (e.ListItem is CheckedListBoxItem item) e.Value = item.ToString();
            if (CustomItemDisplayText != null)
            {
                var args = new CustomItemDisplayTextEventArgs(e.ListItem, Convert.ToString(e.Value), Items.IndexOf(e.ListItem));
                CustomItemDisplayText(this, args);
                e.Value = args.DisplayText;
            }
        }

        public void CheckAll() => SetAll(CheckState.Checked);
        public void UnCheckAll() => SetAll(CheckState.Unchecked);

        private void SetAll(CheckState state)
        {
            for (int i = 0; i < Items.Count; i++) SetItemCheckState(i, state);
        }

        public IEnumerable<object> GetCheckedValues() => CheckedItems.Cast<object>().Select(i => i is CheckedListBoxItem c ? c.Value : string.IsNullOrEmpty(ValueMember) ? i : DataSourceReaderBridge.Value(i, ValueMember));
        public object GetItemValue(int index) => index < 0 || index >= Items.Count ? null : Items[index] is CheckedListBoxItem c ? c.Value : string.IsNullOrEmpty(ValueMember) ? Items[index] : DataSourceReaderBridge.Value(Items[index], ValueMember);
        public object GetItem(int index) => index >= 0 && index < Items.Count ? Items[index] : null;
        /// <summary>The selected items (as a list, for LINQ).</summary>
        public new List<object> SelectedItems => base.SelectedItems.Cast<object>().ToList();

        /// <summary>Sets a state without raising the DevExpress check events.</summary>
        internal void SetQuietly(int index, CheckState state) { suppress = true; try { SetItemCheckState(index, state); } finally { suppress = false; } }
    }

    public class ImageListBoxItem : ListBoxItem
    {
        public ImageListBoxItem() { }
        public ImageListBoxItem(object value) : base(value) { }
        public ImageListBoxItem(object value, int imageIndex) : base(value) { ImageIndex = imageIndex; }
        public ImageListBoxItem(object value, string description) : base(value, description) { }
        public ImageListBoxItem(object value, string description, int imageIndex) : base(value, description) { ImageIndex = imageIndex; }
        public int ImageIndex { get; set; } = -1;
    }

    /// <summary>A list box drawing each item's image (from ImageList by ImageIndex) before its text.</summary>
    public class ImageListBoxControl : ListBox, ISupportInitialize
    {
        void ISupportInitialize.BeginInit() => BeginUpdate();
        void ISupportInitialize.EndInit() => EndUpdate();
        public ImageListBoxControl() { DrawMode = DrawMode.OwnerDrawFixed; IntegralHeight = false; ItemHeight = 20; }
        public object ImageList { get; set; }
        public IStyleController StyleController { get; set; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public string ImageIndexMember { get; set; }

        private Image ImageAt(int imageIndex)
        {
            if (imageIndex < 0) return null;
            if (ImageList is ImageList list) return imageIndex < list.Images.Count ? list.Images[imageIndex] : null;
            if (ImageList is ImageCollection collection) return collection.Images[imageIndex];
            if (ImageList is SvgImageCollection svg) return svg.GetImage(imageIndex);
            return null;
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            base.OnDrawItem(e);
            if (e.Index < 0 || e.Index >= Items.Count) return;
            e.DrawBackground();
            var item = Items[e.Index];
            var imageIndex = item is ImageListBoxItem ili ? ili.ImageIndex : !string.IsNullOrEmpty(ImageIndexMember) ? Convert.ToInt32(DataSourceReaderBridge.Value(item, ImageIndexMember) ?? -1) : -1;
            var image = ImageAt(imageIndex);
            var x = e.Bounds.X + 2;
            if (image != null) { e.Graphics.DrawImage(image, new Rectangle(x, e.Bounds.Y + (e.Bounds.Height - Math.Min(image.Height, e.Bounds.Height)) / 2, Math.Min(image.Width, 16), Math.Min(image.Height, e.Bounds.Height))); x += 20; }
            var fore = (e.State & DrawItemState.Selected) != 0 ? SystemColors.HighlightText : ForeColor;
            TextRenderer.DrawText(e.Graphics, GetItemText(item), Font, new Rectangle(x, e.Bounds.Y, e.Bounds.Right - x, e.Bounds.Height), fore, TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
            e.DrawFocusRectangle();
        }
    }
}
