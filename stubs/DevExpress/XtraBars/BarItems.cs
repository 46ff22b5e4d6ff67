// Stand-in for the DevExpress WinForms library (DevExpress.XtraBars items and links), written from the project's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraBars
{
    public enum BarItemVisibility { Always, Never, OnlyInCustomizing, OnlyInRuntime }
    public enum BarItemPaintStyle { Standard, Caption, CaptionInMenu, CaptionGlyph, ImageAndText }
    public enum BarItemLinkAlignment { Default, Left, Right }
    public enum BarDockStyle { None, Left, Top, Right, Bottom, Standalone }
    [Flags] public enum BarCanDockStyle { None = 0, Floating = 1, Left = 2, Top = 4, Right = 8, Bottom = 16, Standalone = 32, All = 63 }
    [Flags] public enum BarLinkUserDefines { None = 0, Caption = 1, Glyph = 2, PaintStyle = 4, Width = 8, KeyTip = 16 }
    public enum BarStaticItemSize { None, Content, Spring }
    public enum BarItemImageToTextAlignment { Default, BeforeText, AfterText, AboveText, BelowText }
    public enum BarItemBorderStyle { Default, None, Single }
    public enum MenuDrawMode { Default, LargeImagesText, SmallImagesText, LargeImagesTextDescription }

    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    public class ItemClickEventArgs : EventArgs
    {
        public ItemClickEventArgs(BarItem item, BarItemLink link) { Item = item; Link = link; }
        public ItemClickEventArgs(BarItem item, BarItemLink link, MouseButtons button) : this(item, link) { MouseButton = button; }
        /// <summary>The mouse button that clicked the item (Left for a click by keyboard or code).</summary>
        public MouseButtons MouseButton { get; } = MouseButtons.Left;
        public MouseButtons Button => MouseButton;
        public BarItem Item { get; }
        public BarItemLink Link { get; }
    }

    public class BarShortcut
    {
        public static readonly BarShortcut Empty = new BarShortcut(Keys.None);
        public BarShortcut(Keys key) { Key = key; }
        public BarShortcut(Keys key1, Keys key2) { Key = key1; SecondKey = key2; }
        public Keys Key { get; }
        public Keys SecondKey { get; }
        public bool IsExist => Key != Keys.None;
        public override string ToString() => Key == Keys.None ? string.Empty : new KeysConverter().ConvertToString(Key);
    }

    public class BarItemImageOptions
    {
        private readonly BarItem owner;
        private Image image, largeImage;
        private int imageIndex = -1;
        internal BarItemImageOptions(BarItem owner) { this.owner = owner; }
        public Image Image { get => image; set { image = value; owner.Changed(); } }
        public Image LargeImage { get => largeImage; set { largeImage = value; owner.Changed(); } }
        public DevExpress.Utils.Svg.SvgImage SvgImage { get; set; }
        public Size SvgImageSize { get; set; }
        /// <summary>A named image (from the image gallery) for the item.</summary>
        public DevExpress.Utils.DxImageUri ImageUri { get; } = new DevExpress.Utils.DxImageUri();
        public int ImageIndex { get => imageIndex; set { imageIndex = value; owner.Changed(); } }
        /// <summary>
        /// LargeImage and LargeImageIndex are never read when visuals are built in this stub, so
        /// large images are not shown, unlike DevExpress, which uses them for large item views.
        /// </summary>
        public int LargeImageIndex { get; set; } = -1;
        public bool AllowGlyphSkinning { get; set; }
    }

    public class BarItemAppearance
    {
        public AppearanceObject Normal { get; } = new AppearanceObject();
        public AppearanceObject Hovered { get; } = new AppearanceObject();
        public AppearanceObject Pressed { get; } = new AppearanceObject();
        public AppearanceObject Disabled { get; } = new AppearanceObject();
    }

    /// <summary>
    /// A command shown by links in bars, sub-menus and popup menus. Each link becomes a ToolStrip item; the item's
    /// caption, image, state and visibility are pushed to every one of them, and clicking one raises ItemClick.
    /// </summary>
    public abstract class BarItem : Component
    {
        private string caption = string.Empty, hint;
        private bool enabled = true;
        private BarItemVisibility visibility;
        private BarManager manager;
        internal readonly List<ToolStripItem> Visuals = new List<ToolStripItem>();

        protected BarItem() { ImageOptions = new BarItemImageOptions(this); }
        protected BarItem(BarManager manager, string caption) : this() { Caption = caption; Manager = manager; }

        public BarManager Manager { get => manager; set { if (manager == value) return; manager?.Items.Remove(this); manager = value; if (value != null && !value.Items.Contains(this)) value.Items.Add(this); } }
        public string Name { get; set; }
        public int Id { get; set; }
        public object Tag { get; set; }
        public string Caption { get => caption; set { caption = value ?? string.Empty; Changed(); } }
        public string Hint { get => hint; set { hint = value; Changed(); } }
        public string Description { get; set; }
        public bool Enabled { get => enabled; set { enabled = value; Changed(); } }
        public BarItemVisibility Visibility { get => visibility; set { visibility = value; Changed(); } }
        public BarItemImageOptions ImageOptions { get; }
        public Image Glyph { get => ImageOptions.Image; set => ImageOptions.Image = value; }
        public Image LargeGlyph { get => ImageOptions.LargeImage; set => ImageOptions.LargeImage = value; }
        public int ImageIndex { get => ImageOptions.ImageIndex; set => ImageOptions.ImageIndex = value; }
        public BarItemPaintStyle PaintStyle { get; set; }
        public BarItemLinkAlignment Alignment { get; set; }
        public string AccessibleName { get; set; }
        public bool CausesValidation { get; set; }
        public BarShortcut ItemShortcut { get; set; } = BarShortcut.Empty;
        public string ShortcutKeyDisplayString { get; set; }
        public BarItemAppearance ItemAppearance { get; } = new BarItemAppearance();
        /// <summary>
        /// Only ItemAppearance.Normal is applied to visuals in this stub. ItemInMenuAppearance and
        /// the Hovered, Pressed and Disabled states are kept but never drawn, while DevExpress uses
        /// them for items in menus and for each state.
        /// </summary>
        public BarItemAppearance ItemInMenuAppearance { get; } = new BarItemAppearance();
        public SuperToolTip SuperTip { get; set; }
        public DevExpress.XtraEditors.Controls.BorderStyles Border { get; set; }
        public bool VisibleInSearchMenu { get; set; } = true;
        public BarItemImageToTextAlignment ImageToTextAlignment { get; set; }
        public DevExpress.XtraBars.Ribbon.RibbonItemStyles RibbonStyle { get; set; }
        public int MergeOrder { get; set; }
        public BarItemLinkCollection Links { get; } = new BarItemLinkCollection(null);
        public bool IsVisible => visibility == BarItemVisibility.Always || visibility == BarItemVisibility.OnlyInRuntime;

        public event ItemClickEventHandler ItemClick;
        public event ItemClickEventHandler ItemPress;
        /// <summary>
        /// ItemDoubleClick is never raised by this stub, whereas DevExpress raises it when an item
        /// is double-clicked.
        /// </summary>
        public event ItemClickEventHandler ItemDoubleClick;

        public void PerformClick() => OnClick(Links.Count > 0 ? Links[0] : null);
        public void PerformClick(BarItemLink link) => OnClick(link);

        /// <summary>The mouse button last pressed on one of the item's visuals (Left when clicked by keyboard or code).</summary>
        private MouseButtons clickButton = MouseButtons.Left;

        protected internal virtual void OnClick(BarItemLink link)
        {
            var e = new ItemClickEventArgs(this, link, clickButton);
            clickButton = MouseButtons.Left;
            // In this stub, ItemPress is raised on the click together with ItemClick. DevExpress
            // raises it when the item is pressed, before the mouse button is released.
            ItemPress?.Invoke(this, e);
            ItemClick?.Invoke(this, e);
            manager?.RaiseItemClick(this, e);
        }

        public void Refresh() => Changed();
        public void ResetSuperTip() => SuperTip = null;

        internal Image ImageFor(ImageList images)
        {
            if (ImageOptions.Image != null) return ImageOptions.Image;
            // ImageUri and SvgImageSize are not consulted here. An SvgImage appears as the 16×16
            // grey box that this stub's SvgImage.Render draws, not as the SVG picture DevExpress
            // renders.
            if (ImageOptions.SvgImage != null) return ImageOptions.SvgImage.Render(new Size(16, 16));
            var index = ImageOptions.ImageIndex;
            var list = manager?.Images;
            if (index >= 0 && list is ImageList il && index < il.Images.Count) return il.Images[index];
            if (index >= 0 && list is ImageCollection ic) return ic.Images[index];
            if (index >= 0 && list is SvgImageCollection sc) return sc.GetImage(index);
            return null;
        }

        /// <summary>Creates the ToolStrip item standing for one link of this item (in a menu or on a toolbar).</summary>
        internal virtual ToolStripItem CreateVisual(BarItemLink link, bool inMenu)
        {
            ToolStripItem visual = inMenu ? (ToolStripItem)new ToolStripMenuItem() : new ToolStripButton();
            visual.MouseDown += (s, e) => clickButton = e.Button;
            visual.Click += (s, e) => OnClick(link);
            return visual;
        }

        /// <summary>Pushes caption, image, state and tooltip into a visual.</summary>
        internal virtual void UpdateVisual(ToolStripItem visual, BarItemLink link)
        {
            visual.Text = link.UserCaption ?? caption;
            visual.Enabled = enabled;
            visual.Visible = IsVisible && link.Visible;
            visual.ToolTipText = SuperTip?.ToString() ?? hint;
            visual.Alignment = Alignment == BarItemLinkAlignment.Right ? ToolStripItemAlignment.Right : ToolStripItemAlignment.Left;
            var image = ImageFor(null);
            visual.Image = image;
            var style = link.PaintStyle != BarItemPaintStyle.Standard ? link.PaintStyle : PaintStyle;
            if (!(visual is ToolStripMenuItem))
                visual.DisplayStyle = image == null ? ToolStripItemDisplayStyle.Text : style == BarItemPaintStyle.Caption ? ToolStripItemDisplayStyle.Text : style == BarItemPaintStyle.Standard && !string.IsNullOrEmpty(visual.Text) && link.Holder is Bar b && !b.IsMainMenu ? ToolStripItemDisplayStyle.Image : ToolStripItemDisplayStyle.ImageAndText;
            if (visual is ToolStripMenuItem menuItem && ItemShortcut.IsExist)
            {
                try { menuItem.ShortcutKeys = ItemShortcut.Key; } catch (InvalidEnumArgumentException) { menuItem.ShortcutKeyDisplayString = ItemShortcut.ToString(); }
            }
            var ap = ItemAppearance.Normal;
            if (!ap.ForeColor.IsEmpty) visual.ForeColor = ap.ForeColor;
            if (!ap.BackColor.IsEmpty) visual.BackColor = ap.BackColor;
            if (ap.Font != null) visual.Font = ap.Font;
        }

        protected internal void Changed()
        {
            foreach (var link in Links.ToList())
                foreach (var visual in link.Visuals.ToList())
                    if (!visual.IsDisposed) UpdateVisual(visual, link);
        }
    }

    public class BarButtonItem : BarItem
    {
        public BarButtonItem() { }
        public BarButtonItem(BarManager manager, string caption) : base(manager, caption) { }
        public BarButtonItem(BarManager manager, string caption, int imageIndex) : base(manager, caption) { ImageIndex = imageIndex; }
        /// <summary>
        /// ButtonStyle, GroupIndex, AllowAllUp, Down, ActAsDropDown and DropDownControl are only
        /// stored in this stub. A click neither toggles Down nor opens DropDownControl, whereas
        /// DevExpress toggles a check-style button and shows the drop-down control of a drop-down
        /// button.
        /// </summary>
        public BarButtonStyle ButtonStyle { get; set; }
        /// <summary>Stretch: the button's caption and image spread over the item's width, else they keep to the given side.</summary>
        public BarItemContentAlignment ContentHorizontalAlignment { get; set; }
        public bool AllowAllUp { get; set; }
        public int GroupIndex { get; set; }
        public bool Down { get; set; }
        public bool ActAsDropDown { get; set; }
        public object DropDownControl { get; set; }
        public bool DropDownEnabled { get; set; } = true;
    }

    public enum BarButtonStyle { Default, DropDown, Check, CheckDropDown }

    public class BarLargeButtonItem : BarButtonItem
    {
        public BarLargeButtonItem() { }
        public BarLargeButtonItem(BarManager manager, string caption) : base(manager, caption) { }
    }

    /// <summary>A button that stays pressed; CheckedChanged reports the change.</summary>
    public class BarCheckItem : BarItem
    {
        private bool isChecked;
        public BarCheckItem() { }
        public BarCheckItem(BarManager manager, bool isChecked) : base(manager, string.Empty) { this.isChecked = isChecked; }
        public BarCheckItem(BarManager manager, string caption) : base(manager, caption) { }
        /// <summary>
        /// GroupIndex is only stored in this stub, so checking one item leaves others of the same
        /// group checked. DevExpress unchecks the other check items that share a non-zero group
        /// index.
        /// </summary>
        public int GroupIndex { get; set; }
        /// <summary>Whether a check box is drawn before or after the caption (as a box glyph on a toolbar).</summary>
        public CheckBoxVisibility CheckBoxVisibility { get => checkBoxVisibility; set { checkBoxVisibility = value; Changed(); } }
        private CheckBoxVisibility checkBoxVisibility;
        public event ItemClickEventHandler CheckedChanged;
        public bool Checked
        {
            get => isChecked;
            set
            {
                if (isChecked == value) return;
                isChecked = value;
                Changed();
                CheckedChanged?.Invoke(this, new ItemClickEventArgs(this, Links.Count > 0 ? Links[0] : null));
            }
        }
        protected internal override void OnClick(BarItemLink link) { Checked = !Checked; base.OnClick(link); }
        internal override void UpdateVisual(ToolStripItem visual, BarItemLink link)
        {
            base.UpdateVisual(visual, link);
            if (visual is ToolStripMenuItem mi) mi.Checked = isChecked;
            else if (visual is ToolStripButton b)
            {
                b.Checked = isChecked;
                var box = isChecked ? "\u2611" : "\u2610";
                if (checkBoxVisibility == CheckBoxVisibility.BeforeText) b.Text = box + " " + b.Text;
                else if (checkBoxVisibility == CheckBoxVisibility.AfterText) b.Text = b.Text + " " + box;
            }
        }
    }

    public enum CheckBoxVisibility { None, BeforeText, AfterText }
    /// <summary>How a bar item's content sits across its width (Stretch: it takes the whole width).</summary>
    public enum BarItemContentAlignment { Default, Near, Center, Far, Stretch }

    /// <summary>
    /// In this stub this item behaves and looks like a plain check item. DevExpress draws it as a
    /// toggle switch.
    /// </summary>
    public class BarToggleSwitchItem : BarCheckItem
    {
        public BarToggleSwitchItem() { }
    }

    /// <summary>Static text (status captions); it does not click.</summary>
    public class BarStaticItem : BarItem
    {
        public BarStaticItem() { }
        public BarStaticItem(BarManager manager, string caption) : base(manager, caption) { }
        public BarStaticItemSize AutoSize { get; set; } = BarStaticItemSize.Content;
        public int Width { get; set; }
        /// <summary>Limits of the label's width (0: no limit).</summary>
        public int MinWidth { get; set; }
        public int MaxWidth { get; set; }
        /// <summary>The label's size when AutoSize is None.</summary>
        public Size Size { get => new Size(Width, height); set { Width = value.Width; height = value.Height; Refresh(); } }
        private int height;
        public StringAlignment TextAlignment { get; set; }
        public bool AllowHtmlText { get; set; }
        internal override ToolStripItem CreateVisual(BarItemLink link, bool inMenu)
        {
            if (inMenu) return base.CreateVisual(link, inMenu);
            var label = link.Holder is Bar bar && bar.IsStatusBar ? new ToolStripStatusLabel() : new ToolStripLabel();
            if (label is ToolStripStatusLabel status) status.Spring = AutoSize == BarStaticItemSize.Spring;
            label.Click += (s, e) => OnClick(link);
            return label;
        }
        internal override void UpdateVisual(ToolStripItem visual, BarItemLink link)
        {
            base.UpdateVisual(visual, link);
            if (Width > 0 && AutoSize == BarStaticItemSize.None) { visual.AutoSize = false; visual.Width = Width; if (height > 0) visual.Height = height; }
            if (visual.AutoSize && (MinWidth > 0 || MaxWidth > 0))
            {
                var w = visual.GetPreferredSize(Size.Empty).Width;
                if (MaxWidth > 0 && w > MaxWidth) { visual.AutoSize = false; visual.Width = MaxWidth; }
                else if (MinWidth > 0 && w < MinWidth) { visual.AutoSize = false; visual.Width = MinWidth; }
            }
        }
    }

    /// <summary>A caption heading a group of items in a menu.</summary>
    public class BarHeaderItem : BarItem
    {
        public BarHeaderItem() { }
        public MultiColumnOptions MultiColumn { get; } = new MultiColumnOptions();
        internal override ToolStripItem CreateVisual(BarItemLink link, bool inMenu)
        {
            var label = new ToolStripLabel { Font = new Font(Control.DefaultFont, FontStyle.Bold) };
            return label;
        }
    }

    public class MultiColumnOptions { public DefaultBoolean MultiColumn { get; set; } public int ColumnCount { get; set; } }

    /// <summary>An editor (from Edit) hosted in a bar; EditValue follows the editor.</summary>
    public class BarEditItem : BarItem
    {
        private object editValue;
        private RepositoryItem edit;
        private bool syncing;
        public BarEditItem() { }
        public BarEditItem(BarManager manager, RepositoryItem edit) : base(manager, string.Empty) { Edit = edit; }
        public RepositoryItem Edit { get => edit; set { edit = value; Changed(); } }
        public int EditWidth { get; set; } = 100;
        /// <summary>Where the caption stands before the editor, and the space between caption and editor.</summary>
        public DevExpress.Utils.HorzAlignment CaptionAlignment { get; set; }
        /// <summary>
        /// CaptionAlignment, CaptionToEditorIndent, AutoFillWidth and Size are only stored in this
        /// stub. It shows no caption beside the hosted editor and keeps the editor at EditWidth,
        /// while DevExpress lays out the caption and can stretch the editor over the bar's free
        /// width.
        /// </summary>
        public int CaptionToEditorIndent { get; set; } = 3;
        /// <summary>The editor takes the width left over in its bar.</summary>
        public bool AutoFillWidth { get; set; }
        public int EditHeight { get; set; }
        public Size Size { get; set; }
        public bool CanOpenEdit { get; set; } = true;
        public event EventHandler EditValueChanged;
        public event EventHandler ShownEditor;
        public event EventHandler HiddenEditor;

        public object EditValue
        {
            get => editValue;
            set
            {
                if (Equals(editValue, value)) return;
                editValue = value;
                syncing = true;
                try { foreach (var link in Links) foreach (var v in link.Visuals) if (v is ToolStripControlHost host) SetEditorValue(host.Control, value); }
                finally { syncing = false; }
                EditValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private static void SetEditorValue(Control editor, object value)
        {
            if (editor is DevExpress.XtraEditors.BaseEdit be) be.EditValue = value;
            else if (editor is DevExpress.XtraEditors.CheckEdit ce) ce.EditValue = value;
            else if (editor is ProgressBar pb && value != null) { try { pb.Value = Math.Max(pb.Minimum, Math.Min(pb.Maximum, Convert.ToInt32(value))); } catch (Exception) { } }
            else editor.Text = Convert.ToString(value);
        }

        internal override ToolStripItem CreateVisual(BarItemLink link, bool inMenu)
        {
            var editor = edit?.CreateEditor() ?? new TextBox();
            if (editor is DevExpress.XtraEditors.BaseEdit hosted) hosted.InplaceType = DevExpress.XtraEditors.Controls.InplaceType.Bars;
            editor.Width = EditWidth > 0 ? EditWidth : 100;
            if (EditHeight > 0) editor.Height = EditHeight;
            SetEditorValue(editor, editValue);
            EventHandler changed = (s, e) =>
            {
                if (syncing) return;
                var v = editor is DevExpress.XtraEditors.BaseEdit be ? be.EditValue : editor is DevExpress.XtraEditors.CheckEdit ce ? ce.EditValue : editor.Text;
                EditValue = v;
            };
            if (editor is DevExpress.XtraEditors.BaseEdit b1) b1.EditValueChanged += changed;
            else if (editor is DevExpress.XtraEditors.CheckEdit c1) c1.EditValueChanged += changed;
            else editor.TextChanged += changed;
            editor.Enter += (s, e) => ShownEditor?.Invoke(this, e);
            editor.Leave += (s, e) => HiddenEditor?.Invoke(this, e);
            var host = new ToolStripControlHost(editor) { AutoSize = false, Width = editor.Width };
            return host;
        }

        internal override void UpdateVisual(ToolStripItem visual, BarItemLink link)
        {
            var text = visual.Text;
            // The caption that the base puts into a host's Text reaches the editor; it is no edit of the value.
            syncing = true;
            try { base.UpdateVisual(visual, link); if (visual is ToolStripControlHost host) { host.Control.Enabled = Enabled; visual.Text = text; } }
            finally { syncing = false; }
        }

        public void Reset() => EditValue = null;
        public void BeginUpdate() { }
        public void EndUpdate() => Changed();
    }

    /// <summary>A sub-menu: a drop-down of item links.</summary>
    public class BarSubItem : BarItem, IBarLinksHolder
    {
        public BarSubItem() { ItemLinks = new BarItemLinkCollection(this); LinksPersistInfo = new LinksInfo(ItemLinks); }
        public BarSubItem(BarManager manager, string caption) : base(manager, caption) { ItemLinks = new BarItemLinkCollection(this); LinksPersistInfo = new LinksInfo(ItemLinks); }
        public BarSubItem(BarManager manager, string caption, int imageIndex) : this(manager, caption) { ImageIndex = imageIndex; }
        public BarSubItem(BarManager manager, string caption, BarItem[] items) : this(manager, caption) { foreach (var item in items) ItemLinks.Add(item); }
        /// <summary>Whether the menu shows the sub item's caption as its header.</summary>
        public bool ShowMenuCaption { get; set; } = true;
        public BarItemLinkCollection ItemLinks { get; }
        public LinksInfo LinksPersistInfo { get; }
        public MenuDrawMode MenuDrawMode { get; set; }
        public bool ShowNavigationHeader { get; set; }
        public DefaultBoolean AllowDrawArrow { get; set; }
        public event EventHandler Popup;
        public event EventHandler CloseUp;
        public event EventHandler GetItemData;

        public BarItemLink AddItem(BarItem item) => ItemLinks.Add(item);
        public void AddItems(BarItem[] items) { foreach (var i in items) ItemLinks.Add(i); }
        public BarItemLink InsertItem(BarItemLink before, BarItem item) => ItemLinks.Insert(before == null ? ItemLinks.Count : ItemLinks.IndexOf(before), item);
        public void ClearLinks() => ItemLinks.Clear();
        public void RemoveLink(BarItemLink link) => ItemLinks.Remove(link);

        internal override ToolStripItem CreateVisual(BarItemLink link, bool inMenu)
        {
            ToolStripDropDownItem visual = inMenu || (link.Holder is Bar bar && bar.IsMainMenu) ? (ToolStripDropDownItem)new ToolStripMenuItem() : new ToolStripDropDownButton();
            visual.DropDownOpening += (s, e) => { GetItemData?.Invoke(this, EventArgs.Empty); Popup?.Invoke(this, EventArgs.Empty); };
            visual.DropDownClosed += (s, e) => CloseUp?.Invoke(this, EventArgs.Empty);
            Fill(visual.DropDownItems);
            return visual;
        }

        internal void Fill(ToolStripItemCollection target) => BarLinkPresenter.Fill(ItemLinks, target, true);

        void IBarLinksHolder.LinksChanged()
        {
            foreach (var link in Links) foreach (var v in link.Visuals) if (v is ToolStripDropDownItem dd) Fill(dd.DropDownItems);
        }
        BarManager IBarLinksHolder.Manager => Manager;
    }

    /// <summary>
    /// In this stub a button group is a drop-down sub-menu. DevExpress shows the group's buttons
    /// inline, side by side.
    /// </summary>
    public class BarButtonGroup : BarSubItem { }

    /// <summary>Something that shows a list of item links: a bar, sub-menu, popup menu, ribbon group.</summary>
    public interface IBarLinksHolder
    {
        void LinksChanged();
        BarManager Manager { get; }
    }

    /// <summary>One appearance of an item in a holder.</summary>
    public class BarItemLink
    {
        private bool beginGroup, visible = true;
        internal readonly List<ToolStripItem> Visuals = new List<ToolStripItem>();
        internal BarItemLink(BarItem item, IBarLinksHolder holder) { Item = item; Holder = holder; }
        public BarItem Item { get; }
        public IBarLinksHolder Holder { get; }
        public object LinkedObject => Holder;
        public bool BeginGroup { get => beginGroup; set { if (beginGroup == value) return; beginGroup = value; Holder?.LinksChanged(); } }
        public bool Visible { get => visible; set { visible = value; foreach (var v in Visuals) v.Visible = value && Item.IsVisible; } }
        public string UserCaption { get; set; }
        public BarItemPaintStyle PaintStyle { get; set; }
        /// <summary>
        /// Width and KeyTip are kept on the link but never applied to its visuals in this stub,
        /// unlike DevExpress, which sizes the link and shows its key tip.
        /// </summary>
        public int Width { get; set; }
        public string KeyTip { get; set; }
        public string Caption => UserCaption ?? Item.Caption;
        public Rectangle Bounds => Visuals.Count > 0 ? Visuals[0].Bounds : Rectangle.Empty;
        public Rectangle ScreenBounds { get { var v = Visuals.FirstOrDefault(x => x.Owner != null); return v == null ? Rectangle.Empty : v.Owner.RectangleToScreen(v.Bounds); } }
        public void Focus() => Visuals.FirstOrDefault()?.Select();

        /// <summary>Removes this link from its holder.</summary>
        public void Dispose()
        {
            foreach (var v in Visuals.ToList()) v.Dispose();
            Visuals.Clear();
            switch (Holder)
            {
                case Bar bar: bar.ItemLinks.Remove(this); break;
                case BarSubItem sub: sub.ItemLinks.Remove(this); break;
                case PopupMenu menu: menu.ItemLinks.Remove(this); break;
                case DevExpress.XtraBars.Ribbon.RibbonPageGroup group: group.ItemLinks.Remove(this); break;
            }
        }
    }

    public class BarItemLinkCollection : IEnumerable<BarItemLink>, IEnumerable
    {
        private readonly List<BarItemLink> links = new List<BarItemLink>();
        private readonly IBarLinksHolder holder;
        internal BarItemLinkCollection(IBarLinksHolder holder) { this.holder = holder; }
        public int Count => links.Count;
        public BarItemLink this[int index] => links[index];
        public BarItemLink Add(BarItem item) => Insert(links.Count, item);
        public BarItemLink Add(BarItem item, bool beginGroup) { var l = Add(item); l.BeginGroup = beginGroup; return l; }
        public void AddRange(BarItem[] items) { foreach (var i in items) AddNoRefresh(i, links.Count); holder?.LinksChanged(); }
        public BarItemLink Insert(int index, BarItem item) { var link = AddNoRefresh(item, index); holder?.LinksChanged(); return link; }
        public BarItemLink Insert(BarItemLink before, BarItem item) => Insert(before == null ? links.Count : Math.Max(0, links.IndexOf(before)), item);

        internal BarItemLink AddNoRefresh(BarItem item, int index)
        {
            var link = new BarItemLink(item, holder);
            links.Insert(Math.Max(0, Math.Min(index, links.Count)), link);
            if (holder != null) item.Links.links.Add(link);
            if (holder?.Manager != null && item.Manager == null) item.Manager = holder.Manager;
            return link;
        }

        internal void AddLink(BarItemLink link) { if (!links.Contains(link)) links.Add(link); }

        public void Remove(BarItemLink link)
        {
            if (!links.Remove(link)) return;
            link.Item.Links.links.Remove(link);
            holder?.LinksChanged();
        }

        public void RemoveAt(int index) => Remove(links[index]);

        public void Clear()
        {
            foreach (var l in links) l.Item.Links.links.Remove(l);
            links.Clear();
            holder?.LinksChanged();
        }

        public int IndexOf(BarItemLink link) => links.IndexOf(link);
        public bool Contains(BarItem item) => links.Any(l => l.Item == item);
        public IEnumerator<BarItemLink> GetEnumerator() => links.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => links.GetEnumerator();
    }

    /// <summary>Designer form of a link (item plus link-level settings); added links go straight into the holder's ItemLinks.</summary>
    public class LinkPersistInfo
    {
        public LinkPersistInfo(BarItem item) { Item = item; }
        public LinkPersistInfo(BarItem item, bool beginGroup) { Item = item; BeginGroup = beginGroup; }
        public LinkPersistInfo(BarLinkUserDefines userDefines, BarItem item, BarItemPaintStyle paintStyle) { UserDefine = userDefines; Item = item; PaintStyle = paintStyle; }
        /// <summary>
        /// The mostRecentlyUsed argument is dropped in this stub, and here and in the longer
        /// overloads no most-recently-used flag is kept. DevExpress's LinkPersistInfo keeps that
        /// flag.
        /// </summary>
        public LinkPersistInfo(BarLinkUserDefines userDefines, bool mostRecentlyUsed, BarItem item, bool beginGroup) { UserDefine = userDefines; Item = item; BeginGroup = beginGroup; }
        public LinkPersistInfo(BarLinkUserDefines userDefines, BarItem item, string keyTip, bool beginGroup, bool mostRecentlyUsed, bool visible, int width)
        { UserDefine = userDefines; Item = item; KeyTip = keyTip; BeginGroup = beginGroup; Visible = visible; Width = width; }
        public LinkPersistInfo(BarLinkUserDefines userDefines, BarItem item, string keyTip, bool beginGroup, bool mostRecentlyUsed, bool visible, int width, string userCaption, BarItemPaintStyle paintStyle)
            : this(userDefines, item, keyTip, beginGroup, mostRecentlyUsed, visible, width) { UserCaption = userCaption; PaintStyle = paintStyle; }
        public BarItem Item { get; }
        public bool BeginGroup { get; }
        public BarLinkUserDefines UserDefine { get; }
        public BarItemPaintStyle PaintStyle { get; }
        public string KeyTip { get; }
        public bool Visible { get; } = true;
        public int Width { get; }
        public string UserCaption { get; }
    }

    public class LinksInfo : List<LinkPersistInfo>
    {
        private readonly BarItemLinkCollection links;
        internal LinksInfo(BarItemLinkCollection links) { this.links = links; }
        public new void AddRange(IEnumerable<LinkPersistInfo> infos)
        {
            var list = infos.ToList();
            base.AddRange(list);
            foreach (var info in list)
            {
                if (info.Item == null) continue;
                var link = links.AddNoRefresh(info.Item, links.Count);
                link.UserCaption = (info.UserDefine & BarLinkUserDefines.Caption) != 0 ? info.UserCaption : null;
                link.PaintStyle = (info.UserDefine & BarLinkUserDefines.PaintStyle) != 0 ? info.PaintStyle : BarItemPaintStyle.Standard;
                link.Width = info.Width;
                link.KeyTip = info.KeyTip;
                if (!info.Visible) link.Visible = false;
                if (info.BeginGroup) link.BeginGroup = true;
            }
            (links.Count > 0 ? links[0].Holder : null)?.LinksChanged();
        }
    }

    /// <summary>Turns item links into ToolStrip items (separators for BeginGroup).</summary>
    internal static class BarLinkPresenter
    {
        public static void Fill(BarItemLinkCollection links, ToolStripItemCollection target, bool inMenu)
        {
            foreach (ToolStripItem old in target.Cast<ToolStripItem>().ToList())
            {
                foreach (var link in links) link.Visuals.Remove(old);
                target.Remove(old);
                if (!(old is ToolStripControlHost)) old.Dispose();
            }
            foreach (var link in links)
            {
                if (link.BeginGroup && target.Count > 0) target.Add(new ToolStripSeparator());
                var visual = link.Item.CreateVisual(link, inMenu);
                link.Visuals.Add(visual);
                link.Item.UpdateVisual(visual, link);
                visual.Disposed += (s, e) => link.Visuals.Remove(visual);
                target.Add(visual);
            }
        }
    }
}
