// Stand-in for the DevExpress WinForms library (DevExpress.XtraLayout.LayoutControl), written from the project's callers.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.ButtonPanel;

namespace DevExpress.XtraLayout
{
    /// <summary>A list of layout items that can be searched by item name.</summary>
    public class LayoutItemList : List<BaseLayoutItem>
    {
        public LayoutItemList(IEnumerable<BaseLayoutItem> items) : base(items) { }
        public BaseLayoutItem FindByName(string name) => Find(i => i.Name == name);
    }

    /// <summary>
    /// The customization window in this stub reads only DesignTimeCustomizationFormPositionAndSize.
    /// ShowLoadButton, ShowSaveButton and ShowPropertyGrid change nothing there, unlike DevExpress,
    /// whose customization form shows or hides its load and save buttons and its property grid by
    /// these flags.
    /// </summary>
    public class OptionsCustomizationForm
    {
        public Rectangle? DesignTimeCustomizationFormPositionAndSize { get; set; }
        public bool ShowPropertyGrid { get; set; }
        public bool ShowLoadButton { get; set; } = true;
        public bool ShowSaveButton { get; set; } = true;
    }

    /// <summary>
    /// Nothing in this stub reads these flags. For example, painting ignores DrawItemBorders,
    /// unlike DevExpress, where that flag turns borders around layout items on.
    /// </summary>
    public class LayoutControlOptionsView
    {
        public bool EnableTransparentBackColor { get; set; } = true;
        public bool UseDefaultDragAndDropRendering { get; set; } = true;
        public bool AlwaysScrollActiveControlIntoView { get; set; } = true;
        public bool DrawItemBorders { get; set; }
        public bool UseParentAutoScaleFactor { get; set; }
    }

    public class HiddenItemsCollection : List<BaseLayoutItem>
    {
        public void AddRange(BaseLayoutItem[] items) { base.AddRange(items); }
    }

    /// <summary>
    /// A panel that places its controls through a tree of layout items rooted at Root: designer items keep their
    /// positions (stretching with the control at the right and bottom edges), items added at run time are stacked.
    /// It paints item captions and group titles and offers group header buttons as small buttons.
    /// </summary>
    public partial class LayoutControl : ScrollableControl, ISupportInitialize, IStyleController
    {
        private LayoutControlGroup root;
        private int updateCount;
        private bool initializing;
        private readonly Dictionary<IBaseButton, Button> headerButtons = new Dictionary<IBaseButton, Button>();

        public LayoutControl()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint, true);
            Root = new LayoutControlGroup { Name = "Root", GroupBordersVisible = false, TextVisible = false };
        }

        public LayoutControlGroup Root
        {
            get => root;
            set
            {
                if (root != null && root != value) root.DetachControls(this, false);
                root = value ?? new LayoutControlGroup();
                root.SetOwner(this);
                root.AttachControls(this);
                RequestLayout();
            }
        }

        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public OptionsCustomizationForm OptionsCustomizationForm { get; } = new OptionsCustomizationForm();
        public LayoutControlOptionsView OptionsView { get; } = new LayoutControlOptionsView();
        public HiddenItemsCollection HiddenItems { get; } = new HiddenItemsCollection();
        public bool AllowCustomization { get; set; } = true;
        /// <summary>
        /// LookAndFeel is stored, but painting ignores it and draws plain text and lines in system
        /// colours. DevExpress instead paints groups and items with the skin chosen here.
        /// </summary>
        public DevExpress.LookAndFeel.UserLookAndFeel LookAndFeel { get; } = new DevExpress.LookAndFeel.UserLookAndFeel();

        /// <summary>All items of the layout (in every group), a new list each time.</summary>
        public LayoutItemList Items => new LayoutItemList(root.AllItems());

        private readonly List<Type> fixedItemTypes = new List<Type>();
        private readonly Dictionary<Type, Type> propertyGridWrappers = new Dictionary<Type, Type>();
        /// <summary>Item types the customization form offers for adding.</summary>
        public IReadOnlyList<Type> FixedItemTypes => fixedItemTypes;
        public void RegisterFixedItemType(Type itemType) { if (itemType != null && !fixedItemTypes.Contains(itemType)) fixedItemTypes.Add(itemType); }
        public void UnRegisterFixedItemType(Type itemType) => fixedItemTypes.Remove(itemType);
        public void RegisterCustomPropertyGridWrapper(Type itemType, Type wrapperType) { if (itemType != null) propertyGridWrappers[itemType] = wrapperType; }
        public Type GetCustomPropertyGridWrapper(Type itemType) => itemType != null && propertyGridWrappers.TryGetValue(itemType, out var t) ? t : null;
        public event UniqueNameRequestHandler RequestUniqueName;

        /// <summary>Asks RequestUniqueName handlers for a name for an item being added; by default the type name plus a number.</summary>
        public string GetUniqueName(BaseLayoutItem item)
        {
            var existing = new System.Collections.ArrayList(Items.Select(i => i.Name).Where(n => n != null).ToList());
            var e = new UniqueNameRequestArgs(item, existing);
            RequestUniqueName?.Invoke(this, e);
            if (string.IsNullOrEmpty(item.Name) || existing.Contains(item.Name))
            {
                var n = 1;
                while (existing.Contains(item.TypeName + n)) n++;
                item.Name = item.TypeName + n;
            }
            return item.Name;
        }

        public LayoutControlGroup AddGroup() => root.AddGroup();
        public LayoutControlGroup AddGroup(string text) => root.AddGroup(text);
        public LayoutControlItem AddItem() => root.AddItem();
        public LayoutControlItem AddItem(string text, Control control) => root.AddItem(text, control);

        /// <summary>Takes the item out of its group and its controls out of this control; with dispose, they are disposed too.</summary>
        public void Remove(BaseLayoutItem item, bool dispose)
        {
            if (item == null) return;
            item.Parent?.Items.Remove(item);
            item.DetachControls(this, dispose);
            if (item is LayoutControlGroup group) RemoveHeaderButtons(group);
            HiddenItems.Remove(item);
            if (dispose) item.Dispose();
            RequestLayout();
        }

        public void Remove(BaseLayoutItem item) => Remove(item, false);

        /// <summary>Takes the item out of its group into the customization list (HiddenItems); RestoreFromCustomization puts it back.</summary>
        public void HideItem(BaseLayoutItem item)
        {
            if (item == null || item.Parent == null) return;
            item.hiddenFrom = item.Parent;
            item.Parent.Items.Remove(item);
            if (item is LayoutControlItem lci && lci.Control != null) lci.Control.Visible = false;
            if (!HiddenItems.Contains(item)) HiddenItems.Add(item);
            RequestLayout();
        }

        public LayoutControlItem GetItemByControl(Control control)
        {
            foreach (var item in Items) if (item is LayoutControlItem lci && lci.Control == control) return lci;
            return null;
        }

        public new AutoSizeMode AutoSizeMode { get => GetAutoSizeMode(); set => SetAutoSizeMode(value); }

        /// <summary>Saves every item's name, visibility, position and size as XML.</summary>
        public void SaveLayoutToStream(System.IO.Stream stream)
        {
            // Only the name, visibility, position and size of named items are written, and
            // RestoreLayoutFromStream brings back only these values for items that already exist.
            // DevExpress also stores other item and group settings and applies the
            // OptionsSerialization flags on restore; this stub ignores those flags.
            var doc = new System.Xml.Linq.XElement("Layout", Items.Where(i => !string.IsNullOrEmpty(i.Name)).Select(i => new System.Xml.Linq.XElement("Item",
                new System.Xml.Linq.XAttribute("Name", i.Name), new System.Xml.Linq.XAttribute("Visibility", i.Visibility),
                new System.Xml.Linq.XAttribute("X", i.Location.X), new System.Xml.Linq.XAttribute("Y", i.Location.Y),
                new System.Xml.Linq.XAttribute("Width", i.Size.Width), new System.Xml.Linq.XAttribute("Height", i.Size.Height))));
            doc.Save(stream);
        }

        /// <summary>Applies a layout saved by SaveLayoutToStream to the items with the same names.</summary>
        public void RestoreLayoutFromStream(System.IO.Stream stream)
        {
            var doc = System.Xml.Linq.XElement.Load(stream);
            BeginUpdate();
            try
            {
                foreach (var x in doc.Elements("Item"))
                {
                    var item = Items.FirstOrDefault(i => i.Name == (string)x.Attribute("Name"));
                    if (item == null) continue;
                    if (Enum.TryParse((string)x.Attribute("Visibility"), out DevExpress.XtraLayout.Utils.LayoutVisibility v)) item.Visibility = v;
                    item.Location = new Point((int)x.Attribute("X"), (int)x.Attribute("Y"));
                    item.Size = new Size((int)x.Attribute("Width"), (int)x.Attribute("Height"));
                }
            }
            finally { EndUpdate(); }
        }

        public void BeginUpdate() { updateCount++; }
        public void EndUpdate() { if (updateCount > 0) updateCount--; RequestLayout(); }
        /// <summary>
        /// In this stub BestFit only lays the items out again and changes no item size, unlike
        /// DevExpress, which resizes items to fit their contents.
        /// </summary>
        public void BestFit() { RequestLayout(); }
        public void BeginInit() { initializing = true; }
        public void EndInit() { initializing = false; RequestLayout(); }

        internal void RequestLayout()
        {
            if (updateCount > 0 || initializing || IsDisposed) return;
            PerformLayout();
            Invalidate();
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            if (root == null || updateCount > 0 || initializing) return;
            var client = DisplayRectangle;
            var area = new Rectangle(client.X + Padding.Left, client.Y + Padding.Top, Math.Max(0, client.Width - Padding.Horizontal), Math.Max(0, client.Height - Padding.Vertical));
            if (root.Stacked) area.Height = Math.Max(area.Height, root.PreferredHeight(area.Width));
            root.Arrange(area);
            ArrangeHeaderButtons(root);
            if (AutoScroll) AutoScrollMinSize = root.Stacked ? new Size(0, area.Height + Padding.Vertical) : AutoScrollMinSize;
        }

        public override Size GetPreferredSize(Size proposedSize)
        {
            if (root == null) return base.GetPreferredSize(proposedSize);
            var width = Width > 0 ? Width : root.Size.Width + Padding.Horizontal;
            if (MaximumSize.Width > 0) width = Math.Min(width, MaximumSize.Width);
            var inner = Math.Max(0, width - Padding.Horizontal);
            var height = (root.Stacked ? root.PreferredHeight(inner) : Math.Max(root.Size.Height, root.PreferredHeight(inner))) + Padding.Vertical;
            if (MaximumSize.Height > 0) height = Math.Min(height, MaximumSize.Height);
            height = Math.Max(height, MinimumSize.Height);
            return new Size(Math.Max(width, MinimumSize.Width), height);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (root != null) PaintGroup(e.Graphics, root);
        }

        private void PaintGroup(Graphics g, LayoutControlGroup group)
        {
            if (!group.Visible) return;
            var b = group.Bounds;
            if (group != root || group.GroupBordersVisible)
            {
                if (!group.AppearanceGroup.BackColor.IsEmpty)
                    using (var brush = new SolidBrush(group.AppearanceGroup.BackColor)) g.FillRectangle(brush, b);
                if (group.GroupBordersVisible && b.Width > 1 && b.Height > 1)
                    using (var pen = new Pen(group.AppearanceGroup.BorderColor.IsEmpty ? SystemColors.ControlDark : group.AppearanceGroup.BorderColor)) g.DrawRectangle(pen, b.X, b.Y, b.Width - 1, b.Height - 1);
                if (group.HasCaption)
                {
                    var font = group.AppearanceGroup.Font ?? Font;
                    var caption = new Rectangle(b.X + 4, b.Y + 2, b.Width - 8, group.CaptionHeight);
                    TextRenderer.DrawText(g, group.Text, new Font(font, FontStyle.Bold), caption, group.AppearanceGroup.ForeColor.IsEmpty ? ForeColor : group.AppearanceGroup.ForeColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
                }
            }
            foreach (var item in group.Items)
            {
                if (!item.Visible) continue;
                if (item is LayoutControlGroup child) { PaintGroup(g, child); continue; }
                item.RaiseCustomDraw(g);
                var font = item.AppearanceItemCaption.Font ?? Font;
                var color = item.AppearanceItemCaption.ForeColor.IsEmpty ? ForeColor : item.AppearanceItemCaption.ForeColor;
                if (item is LayoutControlItem lci && lci.TextVisible && !string.IsNullOrEmpty(lci.Text))
                    TextRenderer.DrawText(g, lci.Text, font, lci.CaptionBounds(g), lci.Enabled ? color : SystemColors.GrayText, TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
                else if (item is SimpleLabelItem label && label.TextVisible)
                    TextRenderer.DrawText(g, label.Text, font, item.Bounds, color, FlagsFor(label.AppearanceItemCaption.TextOptions));
                else if (item is SimpleSeparator)
                    g.DrawLine(SystemColors.ControlDark == Color.Empty ? Pens.Gray : SystemPens.ControlDark, item.Bounds.Left, item.Bounds.Top + item.Bounds.Height / 2, item.Bounds.Right, item.Bounds.Top + item.Bounds.Height / 2);
            }
        }

        private static TextFormatFlags FlagsFor(TextOptions options)
        {
            var flags = TextFormatFlags.VerticalCenter;
            flags |= options.HAlignment == HorzAlignment.Center ? TextFormatFlags.HorizontalCenter : options.HAlignment == HorzAlignment.Far ? TextFormatFlags.Right : TextFormatFlags.Left;
            if (options.WordWrap == WordWrap.Wrap) flags |= TextFormatFlags.WordBreak;
            return flags;
        }

        private void ArrangeHeaderButtons(LayoutControlGroup group)
        {
            if (group.CustomHeaderButtons.Count > 0)
            {
                int x = group.Bounds.Right - 4;
                for (int i = group.CustomHeaderButtons.Count - 1; i >= 0; i--)
                {
                    var headerButton = group.CustomHeaderButtons[i];
                    var button = HeaderButtonFor(group, headerButton);
                    button.Visible = group.Visible && headerButton.Properties.Visible;
                    button.Enabled = headerButton.Properties.Enabled;
                    if (!button.Visible) continue;
                    var size = button.GetPreferredSize(Size.Empty);
                    var h = Math.Max(18, group.CaptionHeight - 2);
                    x -= size.Width;
                    button.Bounds = new Rectangle(x, group.Bounds.Y + 1, size.Width, h);
                    x -= 2;
                }
            }
            foreach (var item in group.Items) if (item is LayoutControlGroup child) ArrangeHeaderButtons(child);
        }

        private Button HeaderButtonFor(LayoutControlGroup group, IBaseButton headerButton)
        {
            if (headerButtons.TryGetValue(headerButton, out var button)) return button;
            var properties = headerButton.Properties;
            // Each group header button becomes a separate WinForms Button added to this control's
            // Controls, unlike DevExpress, which draws header buttons inside the group caption.
            button = new Button { AutoSize = true, FlatStyle = FlatStyle.Flat, Text = properties.Caption ?? string.Empty, Tag = headerButton };
            button.FlatAppearance.BorderSize = 0;
            if (properties is DevExpress.XtraEditors.ButtonsPanelControl.ButtonProperties bp && bp.ImageOptions?.Image != null)
            {
                button.Image = bp.ImageOptions.Image;
                button.TextImageRelation = TextImageRelation.ImageBeforeText;
                if (!bp.UseCaption) button.Text = string.Empty;
            }
            if (!string.IsNullOrEmpty(properties.ToolTip)) new ToolTip().SetToolTip(button, properties.ToolTip);
            button.Click += (s, e) =>
            {
                if (properties.Style == DevExpress.XtraBars.Docking2010.ButtonStyle.CheckButton)
                {
                    properties.Checked = !properties.Checked;
                    button.FlatAppearance.BorderSize = properties.Checked ? 1 : 0;
                    group.RaiseHeaderButtonChecked(headerButton, properties.Checked);
                }
                else group.RaiseHeaderButtonClick(headerButton);
            };
            headerButtons[headerButton] = button;
            Controls.Add(button);
            button.BringToFront();
            return button;
        }

        private void RemoveHeaderButtons(LayoutControlGroup group)
        {
            foreach (var headerButton in group.CustomHeaderButtons)
                if (headerButtons.TryGetValue(headerButton, out var button)) { Controls.Remove(button); button.Dispose(); headerButtons.Remove(headerButton); }
        }
    }
}
