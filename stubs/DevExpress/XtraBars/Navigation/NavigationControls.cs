// Stand-in for the DevExpress WinForms library (DevExpress.XtraBars.Navigation: TabPane, NavigationFrame, NavigationPane), written from the project's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace DevExpress.XtraBars.Navigation
{
    public enum NavigationPaneState { Default, Collapsed, Expanded, Regular }

    public class TransitionAnimationProperties { public int FrameInterval { get; set; } = 1000; public int FrameCount { get; set; } }

    public class SelectedPageChangedEventArgs : EventArgs
    {
        public SelectedPageChangedEventArgs(NavigationPageBase oldPage, NavigationPageBase page) { OldPage = oldPage; Page = page; }
        public NavigationPageBase OldPage { get; }
        public NavigationPageBase Page { get; }
    }
    public delegate void SelectedPageChangedEventHandler(object sender, SelectedPageChangedEventArgs e);

    public class SelectedPageChangingEventArgs : CancelEventArgs
    {
        public SelectedPageChangingEventArgs(NavigationPageBase oldPage, NavigationPageBase page) { OldPage = oldPage; Page = page; }
        public NavigationPageBase OldPage { get; }
        public NavigationPageBase Page { get; }
    }
    public delegate void SelectedPageChangingEventHandler(object sender, SelectedPageChangingEventArgs e);

    public class StateChangingEventArgs : CancelEventArgs
    {
        public StateChangingEventArgs(NavigationPaneState oldState, NavigationPaneState state) { OldState = oldState; State = state; }
        public NavigationPaneState OldState { get; }
        public NavigationPaneState State { get; }
    }
    public delegate void StateChangingEventHandler(object sender, StateChangingEventArgs e);

    public class NavigationPageEventArgs : EventArgs { public NavigationPageEventArgs(NavigationPageBase page) { Page = page; } public NavigationPageBase Page { get; } }
    public delegate void NavigationPageEventHandler(object sender, NavigationPageEventArgs e);

    /// <summary>A page of a navigation container; PageVisible hides its tab.</summary>
    public class NavigationPageBase : Panel
    {
        private bool pageVisible = true;
        private string caption;
        public string Caption { get => caption ?? Text; set { caption = value; Owner?.PagesChanged(); } }
        public bool PageVisible { get => pageVisible; set { pageVisible = value; Owner?.PagesChanged(); } }
        public string PageText { get => Caption; set => Caption = value; }
        public Image Image { get; set; }
        public object ImageOptions { get; set; }
        internal NavigationContainer Owner { get; set; }
    }

    public class NavigationPage : NavigationPageBase { }
    public class TabNavigationPage : NavigationPageBase { }

    public class NavigationPageCollection : IEnumerable<NavigationPageBase>, IEnumerable
    {
        private readonly List<NavigationPageBase> pages = new List<NavigationPageBase>();
        private readonly NavigationContainer owner;
        internal NavigationPageCollection(NavigationContainer owner) { this.owner = owner; }
        public int Count => pages.Count;
        public NavigationPageBase this[int index] => pages[index];
        public void Add(NavigationPageBase page) { if (page == null || pages.Contains(page)) return; pages.Add(page); page.Owner = owner; owner.PagesChanged(); owner.RaisePageAdded(page); }
        public void AddRange(NavigationPageBase[] range) { var added = new List<NavigationPageBase>(); foreach (var p in range) if (!pages.Contains(p)) { pages.Add(p); p.Owner = owner; added.Add(p); } owner.PagesChanged(); foreach (var p in added) owner.RaisePageAdded(p); }
        public void Remove(NavigationPageBase page) { if (pages.Remove(page)) { page.Owner = null; owner.PagesChanged(); owner.RaisePageRemoved(page); } }
        public void Clear() { foreach (var p in pages) p.Owner = null; pages.Clear(); owner.PagesChanged(); }
        public int IndexOf(NavigationPageBase page) => pages.IndexOf(page);
        public bool Contains(NavigationPageBase page) => pages.Contains(page);
        public IEnumerator<NavigationPageBase> GetEnumerator() => pages.ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>Shows one of its pages at a time; derived containers add a tab strip or side buttons to switch.</summary>
    public abstract class NavigationContainer : Panel, ISupportInitialize
    {
        private NavigationPageBase selected;
        protected readonly Panel Body = new Panel { Dock = DockStyle.Fill };

        protected NavigationContainer() { Pages = new NavigationPageCollection(this); Controls.Add(Body); }

        public NavigationPageCollection Pages { get; }
        /// <summary>
        /// TransitionType and TransitionAnimationProperties are only stored, so pages switch at
        /// once with no animation. DevExpress plays the chosen transition when the selected page
        /// changes.
        /// </summary>
        public DevExpress.Utils.Animation.Transitions TransitionType { get; set; }
        public TransitionAnimationProperties TransitionAnimationProperties { get; } = new TransitionAnimationProperties();
        public event SelectedPageChangedEventHandler SelectedPageChanged;
        public event SelectedPageChangingEventHandler SelectedPageChanging;
        public event NavigationPageEventHandler PageAdded;
        public event NavigationPageEventHandler PageRemoved;
        internal void RaisePageAdded(NavigationPageBase page) => PageAdded?.Invoke(this, new NavigationPageEventArgs(page));
        internal void RaisePageRemoved(NavigationPageBase page) => PageRemoved?.Invoke(this, new NavigationPageEventArgs(page));

        public NavigationPageBase SelectedPage
        {
            get => selected;
            set
            {
                if (value == selected || (value != null && !Pages.Contains(value))) return;
                var changing = new SelectedPageChangingEventArgs(selected, value);
                SelectedPageChanging?.Invoke(this, changing);
                if (changing.Cancel) return;
                var old = selected;
                selected = value;
                ShowSelected();
                SelectedPageChanged?.Invoke(this, new SelectedPageChangedEventArgs(old, value));
            }
        }

        public int SelectedPageIndex { get => selected == null ? -1 : Pages.IndexOf(selected); set => SelectedPage = value >= 0 && value < Pages.Count ? Pages[value] : null; }
        public void SelectNextPage() => SelectedPageIndex = Math.Min(Pages.Count - 1, SelectedPageIndex + 1);
        public void SelectPrevPage() => SelectedPageIndex = Math.Max(0, SelectedPageIndex - 1);
        public NavigationPageBase AddPage(string caption) { var p = CreatePage(); p.Caption = caption; Pages.Add(p); return p; }
        /// <summary>Adds a page hosting the control (filling it) and returns the page.</summary>
        public NavigationPageBase AddPage(Control content) { var p = CreatePage(); p.Caption = content?.Text ?? string.Empty; if (content != null) { content.Dock = DockStyle.Fill; p.Controls.Add(content); } Pages.Add(p); return p; }
        protected abstract NavigationPageBase CreatePage();

        /// <summary>Pages live inside the container's body; only the selected one is shown.</summary>
        internal virtual void PagesChanged()
        {
            foreach (var page in Pages)
            {
                if (page.Parent != Body) Body.Controls.Add(page);
                page.Dock = DockStyle.Fill;
            }
            if (selected == null || !Pages.Contains(selected) || !selected.PageVisible) selected = Pages.FirstOrDefault(p => p.PageVisible);
            ShowSelected();
        }

        protected virtual void ShowSelected()
        {
            foreach (var page in Pages) page.Visible = page == selected;
            selected?.BringToFront();
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            // Designer code adds pages to Controls; they belong in the body.
            if (e.Control is NavigationPageBase page) { BeginInvokeOrNow(() => { if (!Pages.Contains(page)) Pages.Add(page); else PagesChanged(); }); }
        }

        private void BeginInvokeOrNow(Action action) => action();
        public void BeginInit() { }
        public void EndInit() => PagesChanged();
    }

    /// <summary>Pages switched by a tab strip across the top.</summary>
    public class TabPane : NavigationContainer
    {
        private readonly FlowLayoutPanel tabs = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 28, WrapContents = false, Padding = new Padding(2, 2, 2, 0) };
        public TabPane() { Controls.Add(tabs); tabs.BringToFront(); Body.BringToFront(); }
        public Size RegularSize { get; set; }
        public DevExpress.Utils.DefaultBoolean AllowCollapse { get; set; }
        protected override NavigationPageBase CreatePage() => new TabNavigationPage();
        internal override void PagesChanged() { base.PagesChanged(); BuildTabs(); }
        protected override void ShowSelected() { base.ShowSelected(); BuildTabs(); }

        private void BuildTabs()
        {
            tabs.SuspendLayout();
            foreach (Control c in tabs.Controls.Cast<Control>().ToList()) c.Dispose();
            foreach (var page in Pages.Where(p => p.PageVisible))
            {
                var p = page;
                var b = new RadioButton { Appearance = Appearance.Button, AutoSize = true, Text = p.Caption, Checked = p == SelectedPage, FlatStyle = FlatStyle.Flat, Margin = new Padding(0, 0, 2, 0) };
                b.Click += (s, e) => SelectedPage = p;
                tabs.Controls.Add(b);
            }
            tabs.ResumeLayout();
        }
    }

    /// <summary>Pages switched by code only (no tabs), as a wizard frame.</summary>
    public class NavigationFrame : NavigationContainer
    {
        /// <summary>The page shown (the frame holds NavigationPage pages).</summary>
        public new NavigationPage SelectedPage { get => base.SelectedPage as NavigationPage; set => base.SelectedPage = value; }
        protected override NavigationPageBase CreatePage() => new NavigationPage();
    }

    public class NavigationPanePageProperties
    {
        public DevExpress.Utils.AppearanceObject AppearanceCaption { get; } = new DevExpress.Utils.AppearanceObject();
        public bool ShowCollapseButton { get; set; } = true;
        public bool ShowExpandButton { get; set; } = true;
    }

    /// <summary>Pages switched by buttons down the left side; the pane can collapse to its buttons.</summary>
    public class NavigationPane : NavigationContainer
    {
        private readonly FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Left, Width = 120, FlowDirection = FlowDirection.TopDown, WrapContents = false };
        private NavigationPaneState state = NavigationPaneState.Default;
        public NavigationPane() { Controls.Add(buttons); buttons.BringToFront(); Body.BringToFront(); }
        public event StateChangingEventHandler StateChanging;
        public event EventHandler StateChanged;
        public NavigationPanePageProperties PageProperties { get; } = new NavigationPanePageProperties();
        /// <summary>Whether the user may resize the pane's page area.</summary>
        public bool AllowResize { get; set; } = true;
        public DevExpress.LookAndFeel.UserLookAndFeel LookAndFeel { get; } = new DevExpress.LookAndFeel.UserLookAndFeel();
        /// <summary>
        /// Only stored; this stub never animates the pane, while DevExpress can play transition
        /// animations when the pane's page changes.
        /// </summary>
        public DevExpress.Utils.DefaultBoolean AllowTransitionAnimation { get; set; }
        public Size RegularSize { get; set; }
        public bool ShowToolTips { get; set; }
        public NavigationPaneState State
        {
            get => state;
            set
            {
                if (state == value) return;
                var e = new StateChangingEventArgs(state, value);
                StateChanging?.Invoke(this, e);
                if (e.Cancel) return;
                state = value;
                // When collapsed, this stub only hides the page area and the pane keeps its size.
                // DevExpress narrows a collapsed pane down to its strip of page buttons.
                Body.Visible = value != NavigationPaneState.Collapsed;
                StateChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        protected override NavigationPageBase CreatePage() => new NavigationPage();
        internal override void PagesChanged() { base.PagesChanged(); BuildButtons(); }
        private void BuildButtons()
        {
            foreach (Control c in buttons.Controls.Cast<Control>().ToList()) c.Dispose();
            foreach (var page in Pages.Where(p => p.PageVisible))
            {
                var p = page;
                var b = new Button { Text = p.Caption, Width = buttons.Width - 6, FlatStyle = FlatStyle.Flat };
                b.Click += (s, e) => { if (SelectedPage == p) State = State == NavigationPaneState.Collapsed ? NavigationPaneState.Regular : NavigationPaneState.Collapsed; else { SelectedPage = p; State = NavigationPaneState.Regular; } };
                buttons.Controls.Add(b);
            }
        }
    }

    public class AccordionControlElement : Component
    {
        public string Text { get; set; }
        public string Name { get; set; }
        public object Tag { get; set; }
        public bool Expanded { get; set; }
        public bool Visible { get; set; } = true;
        /// <summary>Whether a group shows its header (hidden: its elements show without the header).</summary>
        public bool HeaderVisible { get; set; } = true;
        public List<AccordionControlElement> Elements { get; } = new List<AccordionControlElement>();
    }
}
