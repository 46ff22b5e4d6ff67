// Stand-in for the DevExpress WinForms library (DevExpress.XtraBars.Ribbon), written from the project's callers.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraBars.Ribbon
{
    public enum RibbonControlStyle { Default, Office2007, Office2010, Office2013, Office2016, MacOffice2016, Office2019, OfficeUniversal, TabletOffice, Office365 }
    public enum RibbonQuickAccessToolbarLocation { Default, Above, Below, Hidden }
    public enum RibbonPageGroupAlignment { Default, Near, Far }
    public enum RibbonMdiMergeStyle { Default, Always, OnlyWhenMaximized, Never }
    [Flags] public enum RibbonItemStyles { Default = 0, Large = 1, SmallWithText = 2, SmallWithoutText = 4, All = 7 }
    public enum ShowPageHeadersMode { Default, Show, Hide, ShowOnMultiplePages }

    public class RibbonMergeEventArgs : EventArgs
    {
        public RibbonMergeEventArgs(RibbonControl mergedChild) { MergedChild = mergedChild; }
        public RibbonControl MergedChild { get; }
    }
    public delegate void RibbonMergeEventHandler(object sender, RibbonMergeEventArgs e);

    public class RibbonEmptyAreaImageOptions
    {
        public Image Image { get; set; }
        public Padding ImagePadding { get; set; }
    }

    /// <summary>The bar manager that owns a ribbon's items.</summary>
    public class RibbonBarManager : BarManager
    {
        public RibbonBarManager(RibbonControl ribbon) { Ribbon = ribbon; }
        public RibbonControl Ribbon { get; }
        public override Component Component => Ribbon;
    }

    /// <summary>How the ribbon draws the stand-in glyph of an item that has no image (from its caption's letters).</summary>
    public class RibbonOptionsStubGlyphs
    {
        public DefaultBoolean AllowStubGlyphs { get; set; }
        public DevExpress.Utils.Drawing.GlyphTextCaseMode CaseMode { get; set; }
    }

    /// <summary>The quick access toolbar of a ribbon.</summary>
    public class RibbonQuickAccessToolbar
    {
        public bool ShowCustomizeItem { get; set; } = true;
    }

    /// <summary>A group of item links on a ribbon page, shown as one toolbar.</summary>
    public class RibbonPageGroup : Component, IBarLinksHolder
    {
        private readonly ToolStrip strip = new ToolStrip { GripStyle = ToolStripGripStyle.Hidden, Dock = DockStyle.None, AutoSize = true };
        private string text = string.Empty;
        public RibbonPageGroup() { ItemLinks = new BarItemLinkCollection(this); }
        public RibbonPageGroup(string text) : this() { Text = text; }
        public string Name { get; set; }
        public string Text { get => text; set { text = value ?? string.Empty; strip.Text = text; } }
        public BarItemLinkCollection ItemLinks { get; }
        public bool AllowTextClipping { get; set; } = true;
        public DefaultBoolean CaptionButtonVisible { get; set; }
        public DefaultBoolean ShowCaptionButton { get => CaptionButtonVisible; set => CaptionButtonVisible = value; }
        public RibbonPageGroupAlignment Alignment { get; set; }
        public bool Visible { get => strip.Visible; set => strip.Visible = value; }
        public object Tag { get; set; }
        public RibbonPage Page { get; internal set; }
        internal ToolStrip Strip => strip;
        void IBarLinksHolder.LinksChanged() => BarLinkPresenter.Fill(ItemLinks, strip.Items, false);
        BarManager IBarLinksHolder.Manager => Page?.Ribbon?.Manager;
    }

    public class RibbonPageGroupCollection : List<RibbonPageGroup>
    {
        private readonly RibbonPage page;
        internal RibbonPageGroupCollection(RibbonPage page) { this.page = page; }
        public new void Add(RibbonPageGroup group) { base.Add(group); group.Page = page; page.Rebuild(); }
        public void AddRange(RibbonPageGroup[] groups) { foreach (var g in groups) { base.Add(g); g.Page = page; } page.Rebuild(); }
        public RibbonPageGroup this[string name] => Find(g => g.Name == name || g.Text == name);
    }

    /// <summary>A ribbon tab holding its groups side by side.</summary>
    public class RibbonPage : Component
    {
        internal readonly TabPage Tab = new TabPage();
        private readonly FlowLayoutPanel panel = new FlowLayoutPanel { Dock = DockStyle.Fill, WrapContents = false, AutoScroll = true };
        public RibbonPage() { Groups = new RibbonPageGroupCollection(this); Tab.Controls.Add(panel); }
        public RibbonPage(string text) : this() { Text = text; }
        public string Name { get; set; }
        public string Text { get => Tab.Text; set => Tab.Text = value; }
        public RibbonPageGroupCollection Groups { get; }
        public int MergeOrder { get; set; }
        public bool Visible { get; set; } = true;
        public object Tag { get; set; }
        public RibbonControl Ribbon { get; internal set; }
        internal void Rebuild()
        {
            panel.Controls.Clear();
            foreach (var g in Groups.Where(g => g.Alignment != RibbonPageGroupAlignment.Far)) panel.Controls.Add(g.Strip);
            foreach (var g in Groups.Where(g => g.Alignment == RibbonPageGroupAlignment.Far)) panel.Controls.Add(g.Strip);
        }
    }

    public class RibbonPageCollection : List<RibbonPage>
    {
        private readonly RibbonControl ribbon;
        internal RibbonPageCollection(RibbonControl ribbon) { this.ribbon = ribbon; }
        public new void Add(RibbonPage page) { base.Add(page); ribbon.PageAdded(page); }
        public void AddRange(RibbonPage[] pages) { foreach (var p in pages) Add(p); }
        public RibbonPage this[string text] => Find(p => p.Text == text || p.Name == text);
    }

    /// <summary>A ribbon shown as tabs (pages) of toolbars (groups); it owns a BarManager for its items.</summary>
    public class RibbonControl : Control, ISupportInitialize, DevExpress.Utils.Menu.IDXMenuManager
    {
        private readonly TabControl tabs = new TabControl { Dock = DockStyle.Fill };
        private RibbonStatusBar statusBar;

        public RibbonControl()
        {
            Manager = new RibbonBarManager(this);
            Pages = new RibbonPageCollection(this);
            Controls.Add(tabs);
            Dock = DockStyle.Top;
            Height = 110;
            tabs.SelectedIndexChanged += (s, e) => SelectedPageChanged?.Invoke(this, EventArgs.Empty);
        }

        public RibbonBarManager Manager { get; }
        public BarItems Items => Manager.Items;
        public RibbonPageCollection Pages { get; }
        public int MaxItemId { get => Manager.MaxItemId; set => Manager.MaxItemId = value; }
        public BarButtonItem ExpandCollapseItem { get; } = new BarButtonItem();
        public BarEditItem SearchEditItem { get; } = new BarEditItem();
        /// <summary>
        /// RibbonStyle is only stored in this stub, which always shows plain tabs. The DevExpress
        /// ribbon changes its layout and look by this value.
        /// </summary>
        public RibbonControlStyle RibbonStyle { get; set; }
        public DefaultBoolean ShowApplicationButton { get; set; }
        /// <summary>
        /// This stub shows no quick access toolbar, so ToolbarLocation has no effect. The
        /// DevExpress ribbon places that toolbar above or below by it.
        /// </summary>
        public RibbonQuickAccessToolbarLocation ToolbarLocation { get; set; }
        public RibbonEmptyAreaImageOptions EmptyAreaImageOptions { get; } = new RibbonEmptyAreaImageOptions();
        public int OptionsMenuMinWidth { get; set; }
        /// <summary>
        /// MdiMergeStyle is only stored in this stub, where merging happens only through
        /// MergeRibbon. The DevExpress ribbon merges MDI child ribbons automatically by this
        /// setting.
        /// </summary>
        public RibbonMdiMergeStyle MdiMergeStyle { get; set; }
        public ShowPageHeadersMode ShowPageHeadersMode { get; set; }
        public bool ShowToolbarCustomizeItem { get; set; } = true;
        public DefaultBoolean ShowExpandCollapseButton { get; set; }
        public bool ShowQatLocationSelector { get; set; } = true;
        public RibbonOptionsStubGlyphs OptionsStubGlyphs { get; } = new RibbonOptionsStubGlyphs();
        public RibbonQuickAccessToolbar Toolbar { get; } = new RibbonQuickAccessToolbar();
        public DefaultBoolean ShowDisplayOptionsMenuButton { get; set; }
        /// <summary>
        /// Minimized is only stored in this stub, and the ribbon keeps its full height. The
        /// DevExpress ribbon collapses to its page headers when this is set.
        /// </summary>
        public bool Minimized { get; set; }
        public bool AllowMinimizeRibbon { get; set; } = true;
        public object Images { get => Manager.Images; set => Manager.Images = value; }
        public object LargeImages { get; set; }
        public DevExpress.XtraEditors.Repository.RepositoryItemCollection RepositoryItems { get; } = new DevExpress.XtraEditors.Repository.RepositoryItemCollection();
        public event RibbonMergeEventHandler Merge;
        public event RibbonMergeEventHandler UnMerge;
        public event EventHandler SelectedPageChanged;

        public RibbonStatusBar StatusBar { get => statusBar; set { statusBar = value; if (value != null) value.Ribbon = this; } }

        public RibbonPage SelectedPage
        {
            get => Pages.Concat(MergedPages).FirstOrDefault(p => p.Tab == tabs.SelectedTab);
            set { if (value != null) tabs.SelectedTab = value.Tab; }
        }

        internal void PageAdded(RibbonPage page)
        {
            page.Ribbon = this;
            if (page.Visible && !tabs.TabPages.Contains(page.Tab)) tabs.TabPages.Add(page.Tab);
            page.Rebuild();
        }

        /// <summary>The child ribbon merged into this one (null when none).</summary>
        public RibbonControl MergedRibbon { get; private set; }
        /// <summary>The pages of the merged child, shown as tabs of this ribbon while merged.</summary>
        public IEnumerable<RibbonPage> MergedPages => MergedRibbon == null ? Enumerable.Empty<RibbonPage>() : MergedRibbon.Pages.Where(p => p.Visible);

        /// <summary>Shows the child's pages in this ribbon (the child's tabs move here until UnMergeRibbon).</summary>
        public void MergeRibbon(RibbonControl child)
        {
            if (MergedRibbon != null) UnMergeRibbon();
            MergedRibbon = child;
            if (child != null) foreach (var page in MergedPages.ToList()) { child.tabs.TabPages.Remove(page.Tab); tabs.TabPages.Add(page.Tab); }
            Merge?.Invoke(this, new RibbonMergeEventArgs(child));
        }

        /// <summary>Gives the merged child its pages back.</summary>
        public void UnMergeRibbon()
        {
            var child = MergedRibbon;
            if (child != null) foreach (var page in MergedPages.ToList()) { tabs.TabPages.Remove(page.Tab); child.tabs.TabPages.Add(page.Tab); }
            MergedRibbon = null;
            UnMerge?.Invoke(this, new RibbonMergeEventArgs(child));
        }
        public void BeginInit() { }
        public void EndInit() { foreach (var p in Pages) p.Rebuild(); }
        public void ForceInitialize() => EndInit();
    }


    /// <summary>A status bar of item links under a ribbon.</summary>
    public class RibbonStatusBar : StatusStrip, IBarLinksHolder
    {
        public RibbonStatusBar() { ItemLinks = new BarItemLinkCollection(this); SizingGrip = false; }
        public RibbonControl Ribbon { get; set; }
        public BarItemLinkCollection ItemLinks { get; }
        void IBarLinksHolder.LinksChanged() { BarLinkPresenter.Fill(ItemLinks, Items, false); if (merged != null) foreach (var link in merged.ItemLinks) AddMergedLink(link); }
        BarManager IBarLinksHolder.Manager => Ribbon?.Manager;

        private RibbonStatusBar merged;
        /// <summary>Shows the child status bar's items after this bar's own, until UnMergeStatusBar.</summary>
        public void MergeStatusBar(RibbonStatusBar child) { merged = child; ((IBarLinksHolder)this).LinksChanged(); }
        public void UnMergeStatusBar() { merged = null; ((IBarLinksHolder)this).LinksChanged(); }
        private void AddMergedLink(BarItemLink link)
        {
            var visual = link.Item.CreateVisual(link, false);
            link.Item.UpdateVisual(visual, link);
            Items.Add(visual);
        }
    }

    public class RibbonForm : DevExpress.XtraEditors.XtraForm
    {
        public RibbonControl Ribbon { get; set; }
        public RibbonStatusBar StatusBar { get; set; }
    }
}
