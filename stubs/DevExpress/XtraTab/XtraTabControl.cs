// Stand-in for the DevExpress WinForms library (DevExpress.XtraTab over a TabControl), written from the project's callers.
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraTab
{
    public enum TabHeaderLocation { Top, Bottom, Left, Right }
    public enum TabOrientation { Default, Horizontal, Vertical }
    public enum ClosePageButtonShowMode { Default, InActiveTabPageHeader, InAllTabPageHeaders, InTabControlHeader, InActiveTabPageHeaderAndOnMouseHover, InAllTabPagesAndTabControlHeader }

    public class TabPageChangedEventArgs : EventArgs
    {
        public TabPageChangedEventArgs(XtraTabPage prevPage, XtraTabPage page) { PrevPage = prevPage; Page = page; }
        public XtraTabPage PrevPage { get; }
        public XtraTabPage Page { get; }
    }
    public delegate void TabPageChangedEventHandler(object sender, TabPageChangedEventArgs e);

    public class TabPageChangingEventArgs : TabPageChangedEventArgs
    {
        public TabPageChangingEventArgs(XtraTabPage prevPage, XtraTabPage page) : base(prevPage, page) { }
        public bool Cancel { get; set; }
    }
    public delegate void TabPageChangingEventHandler(object sender, TabPageChangingEventArgs e);

    /// <summary>A tab page; PageVisible removes its tab without losing the page.</summary>
    public class XtraTabPage : TabPage
    {
        private bool pageVisible = true;
        public XtraTabPage() { }
        public XtraTabPage(string text) : base(text) { }
        public bool PageVisible { get => pageVisible; set { pageVisible = value; (Owner ?? Parent as XtraTabControl)?.PageVisibilityChanged(this); } }
        public bool PageEnabled { get => Enabled; set => Enabled = value; }
        public string Tooltip { get => ToolTipText; set => ToolTipText = value; }
        /// <summary>Whether the page's header shows a close button (Default: as the tab control says).</summary>
        public DefaultBoolean ShowCloseButton { get; set; }
        internal XtraTabControl Owner { get; set; }
    }

    /// <summary>A tab control with the DevExpress page events and header options.</summary>
    public class XtraTabControl : TabControl, ISupportInitialize
    {
        private XtraTabPage previous;
        public XtraTabControl() { TabPages = new XtraTabPageCollection(this); }
        public new XtraTabPageCollection TabPages { get; }
        public TabHeaderLocation HeaderLocation { get => Alignment == TabAlignment.Bottom ? TabHeaderLocation.Bottom : Alignment == TabAlignment.Left ? TabHeaderLocation.Left : TabHeaderLocation.Right; set => Alignment = value == TabHeaderLocation.Bottom ? TabAlignment.Bottom : value == TabHeaderLocation.Left ? TabAlignment.Left : value == TabHeaderLocation.Right ? TabAlignment.Right : TabAlignment.Top; }
        /// <summary>
        /// HeaderOrientation, ClosePageButtonShowMode and ShowTabHeader are only stored in this
        /// stub and change nothing on screen, unlike DevExpress, which applies them to the tab
        /// headers; the same holds for a page's ShowCloseButton.
        /// </summary>
        public TabOrientation HeaderOrientation { get; set; }
        public ClosePageButtonShowMode ClosePageButtonShowMode { get; set; }
        public DefaultBoolean ShowTabHeader { get; set; }
        /// <summary>Whether the headers wrap onto several rows.</summary>
        public DefaultBoolean MultiLine { get => Multiline ? DefaultBoolean.True : DefaultBoolean.False; set => Multiline = value == DefaultBoolean.True; }
        public new XtraTabPage SelectedTabPage { get => base.SelectedTab as XtraTabPage; set => base.SelectedTab = value; }
        public int SelectedTabPageIndex { get => SelectedIndex; set => SelectedIndex = value; }
        public event TabPageChangedEventHandler SelectedPageChanged;
        public event TabPageChangingEventHandler SelectedPageChanging;
        /// <summary>
        /// This stub never raises CloseButtonClick, unlike DevExpress, which raises it when a close
        /// button in a page header is clicked.
        /// </summary>
        public event EventHandler CloseButtonClick;

        protected override void OnSelecting(TabControlCancelEventArgs e)
        {
            base.OnSelecting(e);
            var args = new TabPageChangingEventArgs(SelectedTabPage, e.TabPage as XtraTabPage);
            SelectedPageChanging?.Invoke(this, args);
            if (args.Cancel) e.Cancel = true;
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            var page = SelectedTabPage;
            SelectedPageChanged?.Invoke(this, new TabPageChangedEventArgs(previous, page));
            previous = page;
        }

        internal void PageVisibilityChanged(XtraTabPage page)
        {
            if (page.PageVisible && !base.TabPages.Contains(page)) base.TabPages.Insert(Math.Min(TabPages.IndexOf(page), base.TabPages.Count), page);
            else if (!page.PageVisible && base.TabPages.Contains(page)) base.TabPages.Remove(page);
        }

        public void BeginInit() { }
        public void EndInit() { }

        public class XtraTabPageCollection : System.Collections.Generic.List<XtraTabPage>
        {
            private readonly XtraTabControl owner;
            internal XtraTabPageCollection(XtraTabControl owner) { this.owner = owner; }
            public new void Add(XtraTabPage page) { base.Add(page); page.Owner = owner; if (page.PageVisible) owner.Controls.Add(page); }
            public XtraTabPage Add(string text) { var p = new XtraTabPage(text); Add(p); return p; }
            public void AddRange(XtraTabPage[] pages) { foreach (var p in pages) Add(p); }
            public new void Remove(XtraTabPage page) { base.Remove(page); owner.Controls.Remove(page); }
            public new void Clear() { foreach (var p in ToArray()) Remove(p); }
        }
    }
}
