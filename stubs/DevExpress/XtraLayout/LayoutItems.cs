// Stand-in for the DevExpress WinForms library (DevExpress.XtraLayout items and groups), written from the project's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraLayout.Utils;

namespace DevExpress.XtraLayout
{
    /// <summary>One cell of a layout: a caption, its place and size constraints. The owning LayoutControl places it.</summary>
    public abstract class BaseLayoutItem : Component, ISupportInitialize
    {
        private Point location;
        private Size size;
        private string text = string.Empty;
        private bool textVisible = true;
        private LayoutVisibility visibility = LayoutVisibility.Always;
        private bool enabled = true;

        internal bool HasLocation;
        internal Rectangle Bounds;

        private string name;
        public string Name { get => name; set { if (name == value) return; name = value; NameChanged(); } }
        public object Tag { get; set; }
        public virtual string CustomizationFormText { get; set; }
        /// <summary>The kind of the item, as shown by the customization form.</summary>
        public virtual string TypeName => GetType().Name;
        protected virtual void NameChanged() { }
        public LayoutControlGroup Parent { get; internal set; }
        public virtual LayoutControl Owner => Parent?.Owner ?? hiddenFrom?.Owner;

        /// <summary>The group a hidden item (LayoutControl.HideItem) came from.</summary>
        internal LayoutControlGroup hiddenFrom;

        /// <summary>Puts an item hidden in the customization list back into the group it came from.</summary>
        public void RestoreFromCustomization()
        {
            var group = hiddenFrom;
            if (group == null) return;
            var owner = group.Owner;
            hiddenFrom = null;
            owner?.HiddenItems.Remove(this);
            if (this is LayoutControlItem lci && lci.Control != null) lci.Control.Visible = true;
            group.Items.Add(this);
            owner?.RequestLayout();
        }
        public bool IsDisposing { get; private set; }
        public bool AllowHotTrack { get; set; }
        public double BestFitWeight { get; set; } = 100;
        public Size MinSize { get; set; }
        public Size MaxSize { get; set; }
        /// <summary>
        /// Nothing in this stub reads SizeConstraintsType. MinSize and MaxSize therefore count only
        /// where a PreferredHeight uses them, and whatever the setting, only their heights count.
        /// In the library, these limits apply only when SizeConstraintsType is Custom.
        /// </summary>
        public SizeConstraintsType SizeConstraintsType { get; set; }
        public Size TextSize { get; set; }
        public Locations TextLocation { get; set; }
        public TextAlignModeItem TextAlignMode { get; set; }
        public int TextToControlDistance { get; set; } = 5;
        public DevExpress.XtraLayout.Utils.Padding Padding { get; set; } = new DevExpress.XtraLayout.Utils.Padding(2);
        public DevExpress.XtraLayout.Utils.Padding Spacing { get; set; }
        public AppearanceObject AppearanceItemCaption { get; } = new AppearanceObject();
        public BaseLayoutItemOptionsToolTip OptionsToolTip { get; } = new BaseLayoutItemOptionsToolTip();
        public LayoutItemImageOptions ImageOptions { get; } = new LayoutItemImageOptions();

        public Point Location { get => location; set { location = value; HasLocation = true; Changed(); } }
        public Size Size { get => size; set { size = value; Changed(); } }
        public int Width { get => size.Width; set => Size = new Size(value, size.Height); }
        public int Height { get => size.Height; set => Size = new Size(size.Width, value); }
        public virtual string Text { get => text; set { text = value ?? string.Empty; Changed(); } }
        public bool TextVisible { get => textVisible; set { textVisible = value; Changed(); } }
        public virtual LayoutVisibility Visibility { get => visibility; set { visibility = value; OnVisibilityChanged(); Changed(); } }
        public virtual bool Enabled { get => enabled; set { enabled = value; OnEnabledChanged(); } }
        public bool Visible => visibility == LayoutVisibility.Always || visibility == LayoutVisibility.OnlyInRuntime;
        public bool IsHidden => !Visible;

        public event EventHandler<ItemCustomDrawEventArgs> CustomDraw;

        /// <summary>
        /// BeginInit is empty in this stub, so every property set before EndInit still calls
        /// Changed and asks the owner for a new layout; the library holds such updates back until
        /// EndInit.
        /// </summary>
        public void BeginInit() { }
        public void EndInit() { Changed(); }
        public void Invalidate() => Owner?.Invalidate(Bounds);

        protected internal virtual void OnVisibilityChanged() { }
        protected internal virtual void OnEnabledChanged() { }
        protected void Changed() => Owner?.RequestLayout();

        internal void RaiseCustomDraw(Graphics graphics)
        {
            CustomDraw?.Invoke(this, new ItemCustomDrawEventArgs(graphics, Bounds));
        }

        /// <summary>Height wanted for the given width when the item is stacked (auto-placed).</summary>
        internal abstract int PreferredHeight(int width);

        /// <summary>Places the item and whatever it holds in the given bounds (LayoutControl client coordinates).</summary>
        internal virtual void Arrange(Rectangle bounds) { Bounds = bounds; }

        internal virtual void AttachControls(LayoutControl owner) { }
        internal virtual void DetachControls(LayoutControl owner, bool dispose) { }

        protected override void Dispose(bool disposing)
        {
            IsDisposing = true;
            base.Dispose(disposing);
        }
    }

    public class UniqueNameRequestArgs : EventArgs
    {
        public UniqueNameRequestArgs(BaseLayoutItem targetItem, System.Collections.ArrayList existingNames) { TargetItem = targetItem; ExistingNames = existingNames; }
        public BaseLayoutItem TargetItem { get; }
        public System.Collections.ArrayList ExistingNames { get; }
    }
    public delegate void UniqueNameRequestHandler(object sender, UniqueNameRequestArgs e);

    /// <summary>An item the customization form offers as a ready-made field: it creates its own control.</summary>
    public interface IFixedLayoutControlItem
    {
        Control OnCreateControl();
        void OnInitialize();
        void OnDestroy();
        string CustomizationName { get; }
        Image CustomizationImage { get; }
        bool AllowClipText { get; }
        bool AllowChangeTextVisibility { get; }
        bool AllowChangeTextLocation { get; }
    }

    /// <summary>What the customization property grid edits in place of an item: the item's properties through a wrapper.</summary>
    public abstract class BasePropertyGridObjectWrapper : ICustomTypeDescriptor
    {
        public object WrappedObject { get; private set; }
        public void SetWrappedObject(object target) { WrappedObject = target; }
        public abstract BasePropertyGridObjectWrapper Clone();

        /// <summary>Writes a property value to the wrapped item.</summary>
        protected virtual void OnSetValue(object target, object value) { }
        internal void SetValue(object target, object value) => OnSetValue(target, value);

        AttributeCollection ICustomTypeDescriptor.GetAttributes() => TypeDescriptor.GetAttributes(this, true);
        string ICustomTypeDescriptor.GetClassName() => TypeDescriptor.GetClassName(this, true);
        string ICustomTypeDescriptor.GetComponentName() => TypeDescriptor.GetComponentName(this, true);
        TypeConverter ICustomTypeDescriptor.GetConverter() => TypeDescriptor.GetConverter(this, true);
        EventDescriptor ICustomTypeDescriptor.GetDefaultEvent() => TypeDescriptor.GetDefaultEvent(this, true);
        PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty() => TypeDescriptor.GetDefaultProperty(this, true);
        object ICustomTypeDescriptor.GetEditor(Type editorBaseType) => TypeDescriptor.GetEditor(this, editorBaseType, true);
        EventDescriptorCollection ICustomTypeDescriptor.GetEvents() => TypeDescriptor.GetEvents(this, true);
        EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes) => TypeDescriptor.GetEvents(this, attributes, true);
        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties() => TypeDescriptor.GetProperties(this, true);
        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attributes) => TypeDescriptor.GetProperties(this, attributes, true);
        object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd) => this;
    }

    /// <summary>The property-grid wrapper of a layout control item.</summary>
    public class LayoutControlItemWrapper : BasePropertyGridObjectWrapper
    {
        public LayoutControlItem Item => WrappedObject as LayoutControlItem;
        public string Text { get => Item?.Text; set { if (Item != null) { Item.Text = value; OnSetValue(Item, value); } } }
        public bool TextVisible { get => Item?.TextVisible ?? false; set { if (Item != null) { Item.TextVisible = value; OnSetValue(Item, value); } } }
        public override BasePropertyGridObjectWrapper Clone() => new LayoutControlItemWrapper();
    }

    public class BaseLayoutItemOptionsToolTip
    {
        public string ToolTip { get; set; }
        public string ToolTipTitle { get; set; }
    }

    public class LayoutItemImageOptions
    {
        public Image Image { get; set; }
        public DevExpress.Utils.Svg.SvgImage SvgImage { get; set; }
        public Size SvgImageSize { get; set; }
    }

    public class ItemCustomDrawEventArgs : EventArgs
    {
        public ItemCustomDrawEventArgs(Graphics graphics, Rectangle bounds) { Graphics = graphics; Bounds = bounds; }
        public Graphics Graphics { get; }
        public Rectangle Bounds { get; }
        public bool Handled { get; set; }
        /// <summary>The layout control paints items itself, so the default drawing has already happened.</summary>
        public void DefaultDraw() { }
    }

    /// <summary>A caption plus one control. The control is parented to the owning LayoutControl and kept within the item's bounds.</summary>
    public class LayoutControlItem : BaseLayoutItem
    {
        private Control control;
        public LayoutControlItem() { }
        public LayoutControlItem(LayoutControl layoutControl, Control control) { Control = control; layoutControl?.Root.AddItem(this); }

        /// <summary>
        /// Arrange never reads ControlAlignment here. Control placement comes only from
        /// ContentHorzAlignment and ContentVertAlignment, whereas the library also uses
        /// ControlAlignment to place a control smaller than its cell.
        /// </summary>
        public ContentAlignment ControlAlignment { get; set; } = ContentAlignment.MiddleCenter;
        public HorzAlignment ContentHorzAlignment { get; set; }
        public VertAlignment ContentVertAlignment { get; set; }
        public bool FillControlToClientArea { get; set; } = true;

        public Control Control
        {
            get => control;
            set
            {
                if (control == value) return;
                var owner = Owner;
                if (control != null && owner != null && control.Parent == owner) owner.Controls.Remove(control);
                control = value;
                if (control != null)
                {
                    if (owner != null && control.Parent != owner) owner.Controls.Add(control);
                    control.Visible = Visible;
                    control.Enabled = Enabled;
                }
                Changed();
            }
        }

        protected internal override void OnVisibilityChanged() { if (control != null) control.Visible = Visible; }
        protected internal override void OnEnabledChanged() { if (control != null) control.Enabled = Enabled; }

        /// <summary>
        /// Each item measures its own caption here. Neither the group's OptionsItemText nor any
        /// width shared with other items is used, so captions of neighbouring items do not line up.
        /// In the library, captions are aligned across the layout control by default.
        /// </summary>
        internal int CaptionWidth(Graphics g)
        {
            if (!TextVisible || TextLocation == Locations.Top || TextLocation == Locations.Bottom) return 0;
            if (TextSize.Width > 0 && TextAlignMode != TextAlignModeItem.AutoSize) return TextSize.Width + TextToControlDistance;
            return (int)Math.Ceiling(g.MeasureString(Text, AppearanceItemCaption.Font ?? Control.DefaultFont).Width) + TextToControlDistance;
        }

        internal int CaptionHeight => TextVisible && (TextLocation == Locations.Top || TextLocation == Locations.Bottom) ? (AppearanceItemCaption.Font ?? Control.DefaultFont).Height + TextToControlDistance : 0;

        internal override int PreferredHeight(int width)
        {
            int h;
            if (control == null) h = Math.Max(MinSize.Height, 20);
            else if (control is Label || control.AutoSize) h = control.GetPreferredSize(new Size(Math.Max(1, width - Padding.Width), 0)).Height;
            else h = Math.Max(control.MinimumSize.Height, control.Height);
            return h + CaptionHeight + Padding.Height;
        }

        internal override void Arrange(Rectangle bounds)
        {
            base.Arrange(bounds);
            if (control == null) return;
            var inner = new Rectangle(bounds.X + Padding.Left, bounds.Y + Padding.Top, Math.Max(0, bounds.Width - Padding.Width), Math.Max(0, bounds.Height - Padding.Height));
            int captionWidth;
            using (var g = control.CreateGraphics()) captionWidth = CaptionWidth(g);
            if (TextLocation == Locations.Right) inner.Width -= captionWidth;
            else { inner.X += captionWidth; inner.Width -= captionWidth; }
            if (TextLocation == Locations.Top) { inner.Y += CaptionHeight; inner.Height -= CaptionHeight; }
            else if (TextLocation == Locations.Bottom) inner.Height -= CaptionHeight;
            var size = inner.Size;
            if (control.MaximumSize.Width > 0) size.Width = Math.Min(size.Width, control.MaximumSize.Width);
            if (control.MaximumSize.Height > 0) size.Height = Math.Min(size.Height, control.MaximumSize.Height);
            if (!(control is TextBoxBase) && !(control is Label) && !control.AutoSize && control.MinimumSize.Height == 0 && control.MaximumSize.Height == 0 && size.Height > control.Height && !(control is ScrollableControl) && !(control is ListControl) && !(control is DataGridView) && !(control is TreeView))
                size.Height = control.Height;
            var x = inner.X;
            var y = inner.Y;
            if (ContentHorzAlignment == HorzAlignment.Center) x += (inner.Width - size.Width) / 2;
            else if (ContentHorzAlignment == HorzAlignment.Far) x += inner.Width - size.Width;
            if (ContentVertAlignment == VertAlignment.Center) y += (inner.Height - size.Height) / 2;
            else if (ContentVertAlignment == VertAlignment.Bottom) y += inner.Height - size.Height;
            control.Bounds = new Rectangle(x, y, Math.Max(0, size.Width), Math.Max(0, size.Height));
        }

        internal Rectangle CaptionBounds(Graphics g)
        {
            var inner = new Rectangle(Bounds.X + Padding.Left, Bounds.Y + Padding.Top, Math.Max(0, Bounds.Width - Padding.Width), Math.Max(0, Bounds.Height - Padding.Height));
            if (TextLocation == Locations.Top) return new Rectangle(inner.X, inner.Y, inner.Width, CaptionHeight);
            if (TextLocation == Locations.Bottom) return new Rectangle(inner.X, inner.Bottom - CaptionHeight, inner.Width, CaptionHeight);
            var w = CaptionWidth(g);
            return TextLocation == Locations.Right ? new Rectangle(inner.Right - w, inner.Y, w, inner.Height) : new Rectangle(inner.X, inner.Y, w, inner.Height);
        }

        internal override void AttachControls(LayoutControl owner)
        {
            if (control != null && control.Parent != owner) owner.Controls.Add(control);
            if (control != null) control.Visible = Visible;
        }

        internal override void DetachControls(LayoutControl owner, bool dispose)
        {
            if (control == null) return;
            if (control.Parent == owner) owner.Controls.Remove(control);
            if (dispose) control.Dispose();
        }
    }

    /// <summary>Blank space used to push other items aside.</summary>
    public class EmptySpaceItem : BaseLayoutItem
    {
        public EmptySpaceItem() { TextVisible = false; }
        public EmptySpaceItem(LayoutControlGroup parent) : this() { parent?.AddItem(this); }
        internal override int PreferredHeight(int width) => Math.Max(MinSize.Height, Size.Height > 0 ? Math.Min(Size.Height, MaxSize.Height > 0 ? MaxSize.Height : Size.Height) : 10);
    }

    /// <summary>An item that only shows its caption text.</summary>
    public class SimpleLabelItem : BaseLayoutItem
    {
        internal override int PreferredHeight(int width) => Math.Max(MinSize.Height, (AppearanceItemCaption.Font ?? Control.DefaultFont).Height + Padding.Height);
    }

    /// <summary>A thin separating line.</summary>
    public class SimpleSeparator : BaseLayoutItem
    {
        public SimpleSeparator() { TextVisible = false; }
        internal override int PreferredHeight(int width) => 2;
    }

    public enum SplitterItemResizeMode { Default, AllSiblings, OnlyLeftRightTopBottom }

    /// <summary>A splitter between items; the stand-in keeps the designer's split and does not drag.</summary>
    public class SplitterItem : BaseLayoutItem
    {
        public SplitterItem() { TextVisible = false; }
        public SplitterItemResizeMode ResizeMode { get; set; }
        public DefaultBoolean IsCollapsible { get; set; }
        /// <summary>Collapsed: the items on the splitter's collapsing side are hidden.</summary>
        public bool IsCollapsed { get; set; }
        /// <summary>The splitter collapses the items after it instead of those before it.</summary>
        public bool Inverted { get; set; }
        public DefaultBoolean ShowSplitGlyph { get; set; }
        internal override int PreferredHeight(int width) => 5;
    }

    /// <summary>The items of a group, in order. Adding or removing items reparents them and relays the layout.</summary>
    public class LayoutGroupItemCollection : IEnumerable<BaseLayoutItem>, IEnumerable
    {
        private readonly List<BaseLayoutItem> items = new List<BaseLayoutItem>();
        private readonly LayoutControlGroup group;
        internal LayoutGroupItemCollection(LayoutControlGroup group) { this.group = group; }
        public int Count => items.Count;
        public BaseLayoutItem this[int index] => items[index];
        public void Add(BaseLayoutItem item) { if (item == null || items.Contains(item)) return; items.Add(item); group.ItemAdded(item); }
        public void AddRange(BaseLayoutItem[] newItems) { foreach (var item in newItems) Add(item); }
        public bool Remove(BaseLayoutItem item) { if (!items.Remove(item)) return false; item.Parent = null; group.ItemsChanged(); return true; }
        public bool Contains(BaseLayoutItem item) => items.Contains(item);
        public int IndexOf(BaseLayoutItem item) => items.IndexOf(item);
        public BaseLayoutItem FindByName(string name) => items.Find(i => i.Name == name);
        public IEnumerator<BaseLayoutItem> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    public class OptionsItemText
    {
        public int TextToControlDistance { get; set; } = 5;
        public TextAlignModeGroup TextAlignMode { get; set; }
    }

    /// <summary>A group of items with an optional caption and border.</summary>
    public class LayoutControlGroup : BaseLayoutItem
    {
        private LayoutControl owner;
        private bool groupBordersVisible = true;
        public LayoutControlGroup() { Items = new LayoutGroupItemCollection(this); }
        public LayoutControlGroup(LayoutControl owner) : this() { this.owner = owner; }

        public LayoutGroupItemCollection Items { get; }
        public AppearanceObject AppearanceGroup { get; } = new AppearanceObject();
        public GroupStyle GroupStyle { get; set; }
        public bool GroupBordersVisible { get => groupBordersVisible; set { groupBordersVisible = value; Changed(); } }
        public DefaultBoolean EnableIndentsWithoutBorders { get; set; }
        public System.Windows.Forms.FlowDirection FlowDirection { get; set; }
        /// <summary>
        /// Neither PreferredHeight nor Arrange here reads LayoutMode. Only Stacked decides the
        /// placement. The library wraps items in Flow mode and places them in rows and columns in
        /// Table mode.
        /// </summary>
        public LayoutMode LayoutMode { get; set; }
        public OptionsItemText OptionsItemText { get; } = new OptionsItemText();
        public GroupElementLocation HeaderButtonsLocation { get; set; }
        public DevExpress.XtraEditors.ButtonPanel.BaseButtonCollection CustomHeaderButtons { get; } = new DevExpress.XtraEditors.ButtonPanel.BaseButtonCollection();
        /// <summary>
        /// Neither PreferredHeight nor Arrange here reads Expanded, so a group set to false keeps
        /// its full height and its items. In the library, a collapsed group shrinks to its header.
        /// </summary>
        public bool Expanded { get; set; } = true;
        public bool ExpandButtonVisible { get; set; }

        public event DevExpress.XtraBars.Docking2010.BaseButtonEventHandler CustomButtonClick;
        public event DevExpress.XtraBars.Docking2010.BaseButtonEventHandler CustomButtonChecked;
        public event DevExpress.XtraBars.Docking2010.BaseButtonEventHandler CustomButtonUnchecked;

        public override LayoutControl Owner => owner ?? Parent?.Owner;
        internal void RaiseHeaderButtonClick(DevExpress.XtraEditors.ButtonPanel.IBaseButton button) => CustomButtonClick?.Invoke(this, new DevExpress.XtraBars.Docking2010.BaseButtonEventArgs(button));
        internal void RaiseHeaderButtonChecked(DevExpress.XtraEditors.ButtonPanel.IBaseButton button, bool isChecked)
        {
            var args = new DevExpress.XtraBars.Docking2010.BaseButtonEventArgs(button);
            if (isChecked) CustomButtonChecked?.Invoke(this, args); else CustomButtonUnchecked?.Invoke(this, args);
        }
        internal void SetOwner(LayoutControl layoutControl) { owner = layoutControl; }

        public LayoutControlItem AddItem() { var item = new LayoutControlItem(); Items.Add(item); return item; }
        public LayoutControlItem AddItem(string text, Control control) { var item = new LayoutControlItem { Text = text ?? string.Empty, Control = control }; Items.Add(item); return item; }
        public BaseLayoutItem AddItem(BaseLayoutItem item) { Items.Add(item); return item; }
        public LayoutControlGroup AddGroup() { var group = new LayoutControlGroup(); Items.Add(group); return group; }
        public LayoutControlGroup AddGroup(string text) { var group = AddGroup(); group.Text = text; return group; }
        public void Remove(BaseLayoutItem item) { Items.Remove(item); }

        internal void ItemAdded(BaseLayoutItem item)
        {
            item.Parent?.Items.Remove(item);
            item.Parent = this;
            var layout = Owner;
            if (layout != null) item.AttachControls(layout);
            ItemsChanged();
        }

        internal void ItemsChanged() => Owner?.RequestLayout();

        internal bool HasCaption => TextVisible && (GroupBordersVisible || GroupStyle == GroupStyle.Title) && !string.IsNullOrEmpty(Text);
        internal int CaptionHeight => HasCaption ? (AppearanceGroup.Font ?? Control.DefaultFont).Height + 6 : 0;
        internal DevExpress.XtraLayout.Utils.Padding Inner
        {
            get
            {
                var border = GroupBordersVisible ? 4 : 0;
                return new DevExpress.XtraLayout.Utils.Padding(Spacing.Left + border, Spacing.Right + border, Spacing.Top + border + CaptionHeight, Spacing.Bottom + border);
            }
        }

        /// <summary>Items are stacked when the group flows top-down or its items carry no designer positions.</summary>
        internal bool Stacked
        {
            get
            {
                if (FlowDirection == System.Windows.Forms.FlowDirection.TopDown) return true;
                int placed = 0;
                foreach (var item in Items) if (item.HasLocation) placed++;
                return placed == 0 || placed < Items.Count;
            }
        }

        internal override int PreferredHeight(int width)
        {
            var inner = Inner;
            if (!Stacked)
            {
                int bottom = 0;
                foreach (var item in Items) if (item.Visible) bottom = Math.Max(bottom, item.Location.Y + item.Size.Height);
                return Math.Max(bottom + inner.Height, Size.Height);
            }
            int h = 0;
            foreach (var item in Items) if (item.Visible) h += item.PreferredHeight(width - inner.Width);
            return h + inner.Height;
        }

        internal override void Arrange(Rectangle bounds)
        {
            base.Arrange(bounds);
            var inner = Inner;
            var area = new Rectangle(bounds.X + inner.Left, bounds.Y + inner.Top, Math.Max(0, bounds.Width - inner.Width), Math.Max(0, bounds.Height - inner.Height));
            if (Stacked)
            {
                int y = area.Y;
                foreach (var item in Items)
                {
                    if (!item.Visible) { HideControls(item); continue; }
                    var h = item.PreferredHeight(area.Width);
                    item.Arrange(new Rectangle(area.X, y, area.Width, h));
                    y += h;
                }
                return;
            }
            // Designer positions: items keep their places; those reaching the group's right or bottom edge stretch with it.
            var designWidth = Math.Max(1, Size.Width - inner.Width);
            var designHeight = Math.Max(1, Size.Height - inner.Height);
            int dw = area.Width - designWidth, dh = area.Height - designHeight;
            // The right edge of the items (short of the design width by the group's indent when that is not drawn).
            int right = 0, bottom = 0;
            foreach (var item in Items) if (item.Visible) { right = Math.Max(right, item.Location.X + item.Size.Width); bottom = Math.Max(bottom, item.Location.Y + item.Size.Height); }
            // When no item reaches the bottom edge (the group's indent is not drawn), the extra height goes to the tallest
            // group or empty space: it grows, items ending with it grow too, and the items below it move down.
            BaseLayoutItem grower = null;
            if (Size.Height > 0 && dh > 0 && bottom < designHeight - 1)
                foreach (var item in Items)
                    if (item.Visible && (item is LayoutControlGroup || item is EmptySpaceItem) && (grower == null || item.Size.Height > grower.Size.Height)) grower = item;
            int growerBottom = grower == null ? int.MaxValue : grower.Location.Y + grower.Size.Height;
            foreach (var item in Items)
            {
                if (!item.Visible) { HideControls(item); continue; }
                var r = new Rectangle(area.X + item.Location.X, area.Y + item.Location.Y, item.Size.Width, item.Size.Height);
                if (Size.Width > 0 && item.Location.X + item.Size.Width >= Math.Min(designWidth, right) - 1) r.Width = Math.Max(0, r.Width + dw);
                if (Size.Height > 0 && item.Location.Y + item.Size.Height >= designHeight - 1) r.Height = Math.Max(0, r.Height + dh);
                if (grower != null)
                {
                    if (item.Location.Y >= growerBottom) r.Y += dh;
                    else if (item.Location.Y + item.Size.Height == growerBottom) r.Height += dh;
                }
                item.Arrange(r);
            }
        }

        private static void HideControls(BaseLayoutItem item)
        {
            if (item is LayoutControlItem lci && lci.Control != null) lci.Control.Visible = false;
        }

        protected internal override void OnVisibilityChanged()
        {
            foreach (var item in Items) if (item is LayoutControlItem lci && lci.Control != null) lci.Control.Visible = Visible && lci.Visible;
        }

        protected internal override void OnEnabledChanged()
        {
            foreach (var item in Items) item.Enabled = Enabled;
        }

        internal override void AttachControls(LayoutControl layout) { foreach (var item in Items) item.AttachControls(layout); }
        internal override void DetachControls(LayoutControl layout, bool dispose) { foreach (var item in Items) item.DetachControls(layout, dispose); }

        internal IEnumerable<BaseLayoutItem> AllItems()
        {
            foreach (var item in Items)
            {
                yield return item;
                if (item is LayoutControlGroup group) foreach (var child in group.AllItems()) yield return child;
            }
        }
    }

    public enum LayoutMode { Regular, Flow, Table }

    /// <summary>A group whose child groups are shown one at a time as tabs.</summary>
    public class TabbedControlGroup : LayoutControlGroup
    {
        public LayoutControlGroup SelectedTabPage { get; set; }
        public int SelectedTabPageIndex { get => SelectedTabPage == null ? -1 : Items.IndexOf(SelectedTabPage); set => SelectedTabPage = value >= 0 && value < Items.Count ? Items[value] as LayoutControlGroup : null; }
        public LayoutGroupItemCollection TabPages => Items;
        /// <summary>Whether the row of tab headers is shown above the selected page (Default shows it).</summary>
        public DefaultBoolean ShowTabHeader { get; set; } = DefaultBoolean.Default;
    }
}
