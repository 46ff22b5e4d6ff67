// Stand-in for the DevExpress WinForms library (BarManager, Bar, BarDockControl, PopupMenu), written from the project's callers.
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
    public class BarItems : List<BarItem>
    {
        private readonly BarManager manager;
        internal BarItems(BarManager manager) { this.manager = manager; }
        public new void Add(BarItem item) { if (item == null || Contains(item)) return; base.Add(item); if (item.Manager != manager) item.Manager = manager; }
        public void AddRange(BarItem[] items) { foreach (var i in items) Add(i); }
        public BarItem this[string name] => Find(i => i.Name == name);
        public BarItem FindById(int id) => Find(i => i.Id == id);
    }

    public class Bars : List<Bar>
    {
        private readonly BarManager manager;
        internal Bars(BarManager manager) { this.manager = manager; }
        public new void Add(Bar bar) { if (bar == null || Contains(bar)) return; base.Add(bar); bar.Manager = manager; manager.ArrangeBars(); }
        public void AddRange(Bar[] bars) { foreach (var b in bars) { if (!Contains(b)) { base.Add(b); b.Manager = manager; } } manager.ArrangeBars(); }
        public Bar this[string name] => Find(b => b.BarName == name);
    }

    public class BarDockControls : List<BarDockControl>
    {
        private readonly BarManager manager;
        internal BarDockControls(BarManager manager) { this.manager = manager; }
        public new void Add(BarDockControl control) { if (control == null || Contains(control)) return; base.Add(control); control.Manager = manager; }
        public BarDockControl this[BarDockStyle style] => Find(c => c.DockStyle == style);
    }

    /// <summary>
    /// Owns the bars and items of a form. Each bar is a ToolStrip (MenuStrip for the main menu, StatusStrip for the status
    /// bar) placed in the bar dock control matching its dock style, or on the form when there is none.
    /// </summary>
    public class BarManager : Component, ISupportInitialize, DevExpress.Utils.Menu.IDXMenuManager
    {
        private Control form;
        private int initCount;
        private Bar mainMenu, statusBar;

        public BarManager() { Items = new BarItems(this); Bars = new Bars(this); DockControls = new BarDockControls(this); }
        public BarManager(IContainer container) : this() { container?.Add(this); }

        public BarItems Items { get; }
        public Bars Bars { get; }
        public BarDockControls DockControls { get; }
        public RepositoryItemCollection RepositoryItems { get; } = new RepositoryItemCollection();
        public object Images { get; set; }
        public object LargeImages { get; set; }
        public int MaxItemId { get; set; }
        /// <summary>Whether the manager disposes its items when it is disposed.</summary>
        public bool AllowDisposeItems { get; set; } = true;
        /// <summary>The component the manager serves: the form (or a ribbon's control).</summary>
        public virtual Component Component => form;
        public bool AllowCustomization { get; set; } = true;
        public bool AllowQuickCustomization { get; set; } = true;
        public bool AllowMoveBarOnToolbar { get; set; } = true;
        public bool AllowShowToolbarsPopup { get; set; } = true;
        public bool ShowScreenTipsInToolbars { get; set; } = true;
        public bool ShowScreenTipsInMenus { get; set; }
        public bool ShowFullMenus { get; set; }
        public bool TransparentEditors { get; set; }
        public DevExpress.XtraBars.Docking.DockManager DockManager { get; set; }
        public DevExpress.LookAndFeel.UserLookAndFeel LookAndFeel { get; } = new DevExpress.LookAndFeel.UserLookAndFeel();
        public BarAndDockingController Controller { get; set; }
        public bool IsLoading => initCount > 0;
        /// <summary>
        /// Fixed at false in this stub. In DevExpress it is true while the manager runs in the
        /// designer.
        /// </summary>
        public bool IsDesignMode => false;

        public Bar MainMenu { get => mainMenu; set { mainMenu = value; if (value != null) { value.IsMainMenu = true; Bars.Add(value); } } }
        public Bar StatusBar { get => statusBar; set { statusBar = value; if (value != null) { value.IsStatusBar = true; Bars.Add(value); } } }

        public Control Form { get => form; set { form = value; ArrangeBars(); } }

        public event ItemClickEventHandler ItemClick;
        public event ItemClickEventHandler ItemPress;
        public event EventHandler HighlightedLinkChanged;

        internal void RaiseItemClick(BarItem item, ItemClickEventArgs e) { ItemPress?.Invoke(item, e); ItemClick?.Invoke(item, e); }

        public int GetNewItemId() => ++MaxItemId;
        public void BeginInit() => initCount++;
        public void EndInit() { if (initCount > 0) initCount--; ArrangeBars(); }
        public void BeginUpdate() => initCount++;
        public void EndUpdate() => EndInit();
        public void ForceInitialize() => ArrangeBars();
        public void ForceLinkCreate() => ArrangeBars();

        /// <summary>Places every bar's strip in its dock control (or on the form).</summary>
        internal void ArrangeBars()
        {
            if (initCount > 0) return;
            foreach (var bar in Bars.ToList()) bar.Place();
        }

        internal Control HostFor(Bar bar)
        {
            if (bar.StandaloneBarDockControl != null) return bar.StandaloneBarDockControl;
            // A bar with dock style None is docked at the top here, and FloatLocation and
            // FloatSize are never read. In DevExpress, None makes the bar float in its own window.
            var style = bar.DockStyle == BarDockStyle.None ? BarDockStyle.Top : bar.DockStyle;
            var dock = DockControls.FirstOrDefault(d => d.DockStyle == style);
            return (Control)dock ?? form;
        }

        public void ShowPopupMenu(PopupMenu menu, Point screenPoint) => menu?.ShowPopup(this, screenPoint);
        /// <summary>
        /// Always gives null in this stub, even for a control that was given a menu through
        /// SetPopupContextMenu. DevExpress returns the menu assigned to that control.
        /// </summary>
        public PopupMenu GetPopupContextMenu(Control control) => null;
        public void SetPopupContextMenu(Control control, PopupMenu menu)
        {
            if (control == null) return;
            control.MouseUp -= ContextMouseUp;
            if (menu == null) { contextMenus.Remove(control); return; }
            contextMenus[control] = menu;
            control.MouseUp += ContextMouseUp;
        }

        private readonly Dictionary<Control, PopupMenu> contextMenus = new Dictionary<Control, PopupMenu>();
        private void ContextMouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right && contextMenus.TryGetValue((Control)sender, out var menu)) menu.ShowPopup(((Control)sender).PointToScreen(e.Location));
        }

        protected override void Dispose(bool disposing)
        {
            // Only the bars are disposed here, and AllowDisposeItems is never read, so the items
            // are not disposed. DevExpress disposes the items too when that flag is true.
            if (disposing) foreach (var bar in Bars) bar.Dispose();
            base.Dispose(disposing);
        }
    }

    public class BarAndDockingController : Component
    {
        public BarAndDockingController() { }
        public BarAndDockingController(IContainer container) { container?.Add(this); }
        public DevExpress.LookAndFeel.UserLookAndFeel LookAndFeel { get; } = new DevExpress.LookAndFeel.UserLookAndFeel();
    }

    public class OptionsBar
    {
        public bool AllowQuickCustomization { get; set; } = true;
        public bool DrawDragBorder { get; set; } = true;
        public bool UseWholeRow { get; set; }
        public bool DisableClose { get; set; }
        public bool DisableCustomization { get; set; }
        public bool DrawBorder { get; set; } = true;
        public bool MultiLine { get; set; }
        public bool AllowRename { get; set; }
        public bool DrawSizeGrip { get; set; }
        public bool AutoPopupMode { get; set; }
        public int MinHeight { get; set; }
    }

    /// <summary>A toolbar, main menu or status bar shown as a ToolStrip of its item links.</summary>
    public class Bar : Component, IBarLinksHolder
    {
        private ToolStrip strip;
        private bool isMainMenu, isStatusBar, visible = true;
        private BarDockStyle dockStyle = BarDockStyle.Top;
        private BarDockControl standalone;

        public Bar() { ItemLinks = new BarItemLinkCollection(this); LinksPersistInfo = new LinksInfo(ItemLinks); }
        public Bar(BarManager manager) : this() { manager?.Bars.Add(this); }
        public Bar(BarManager manager, string name) : this() { BarName = name; Text = name; manager?.Bars.Add(this); }

        public BarManager Manager { get; internal set; }
        private int updateCount;
        /// <summary>Holds back the bar's redraw while its links are changed; EndUpdate shows them.</summary>
        public void BeginUpdate() => updateCount++;
        public void EndUpdate() { if (updateCount == 0) return; updateCount--; if (updateCount == 0) Fill(); }
        public string BarName { get; set; }
        public string Text { get; set; }
        /// <summary>
        /// DockCol and DockRow are stored but play no part in placing the bar in this stub.
        /// DevExpress positions docked bars by their row and column.
        /// </summary>
        public int DockCol { get; set; }
        public int DockRow { get; set; }
        public BarDockStyle DockStyle { get => dockStyle; set { dockStyle = value; Manager?.ArrangeBars(); } }
        public BarCanDockStyle CanDockStyle { get; set; } = BarCanDockStyle.All;
        public Point FloatLocation { get; set; }
        public int BarItemHorzIndent { get; set; }
        public Size FloatSize { get; set; }
        public bool IsMainMenu { get => isMainMenu; set { isMainMenu = value; if (value && Manager != null && Manager.MainMenu != this) Manager.MainMenu = this; Manager?.ArrangeBars(); } }
        public bool IsStatusBar { get => isStatusBar; set { isStatusBar = value; Manager?.ArrangeBars(); } }
        public OptionsBar OptionsBar { get; } = new OptionsBar();
        public BarDockControl StandaloneBarDockControl { get => standalone; set { standalone = value; Manager?.ArrangeBars(); } }
        public BarItemLinkCollection ItemLinks { get; }
        public LinksInfo LinksPersistInfo { get; }
        public BarItemAppearance Appearance { get; } = new BarItemAppearance();
        public bool Visible { get => visible; set { visible = value; if (strip != null) strip.Visible = value; } }
        public Rectangle Bounds => strip?.Bounds ?? Rectangle.Empty;

        public BarItemLink AddItem(BarItem item) => ItemLinks.Add(item);
        public void AddItems(BarItem[] items) => ItemLinks.AddRange(items);
        public BarItemLink InsertItem(BarItemLink before, BarItem item) => ItemLinks.Insert(before, item);
        public void ClearLinks() => ItemLinks.Clear();

        /// <summary>Removes all links, leaving an empty bar.</summary>
        public void Reset() => ItemLinks.Clear();

        internal ToolStrip Strip => strip;

        internal void Place()
        {
            if (Manager == null) return;
            var host = Manager.HostFor(this);
            // Each bar becomes a WinForms MenuStrip, StatusStrip or ToolStrip here. DevExpress
            // paints its bars itself inside its dock controls instead.
            var wantType = isMainMenu ? typeof(MenuStrip) : isStatusBar ? typeof(StatusStrip) : typeof(ToolStrip);
            if (strip == null || strip.GetType() != wantType)
            {
                strip?.Dispose();
                strip = isMainMenu ? new MenuStrip() : isStatusBar ? new StatusStrip() : new ToolStrip();
                strip.GripStyle = ToolStripGripStyle.Hidden;
                strip.Name = BarName;
                strip.Text = Text;
                strip.CanOverflow = !OptionsBar.MultiLine;
                if (OptionsBar.MultiLine) strip.LayoutStyle = ToolStripLayoutStyle.Flow;
                if (isMainMenu && host is Form f && f.MainMenuStrip == null) f.MainMenuStrip = (MenuStrip)strip;
                Fill();
            }
            strip.Visible = visible;
            var dock = dockStyle == BarDockStyle.Bottom ? System.Windows.Forms.DockStyle.Bottom : dockStyle == BarDockStyle.Left ? System.Windows.Forms.DockStyle.Left : dockStyle == BarDockStyle.Right ? System.Windows.Forms.DockStyle.Right : System.Windows.Forms.DockStyle.Top;
            if (isStatusBar && host is Form) dock = System.Windows.Forms.DockStyle.Bottom;
            strip.Dock = dock;
            if (dock == System.Windows.Forms.DockStyle.Left || dock == System.Windows.Forms.DockStyle.Right) strip.LayoutStyle = ToolStripLayoutStyle.VerticalStackWithOverflow;
            if (host != null && strip.Parent != host)
            {
                host.Controls.Add(strip);
                if (host is Form) strip.SendToBack();
            }
            (host as BarDockControl)?.FitToBars();
        }

        private void Fill()
        {
            if (strip == null || updateCount > 0) return;
            strip.SuspendLayout();
            BarLinkPresenter.Fill(ItemLinks, strip.Items, false);
            strip.ResumeLayout();
            (strip.Parent as BarDockControl)?.FitToBars();
        }

        void IBarLinksHolder.LinksChanged() => Fill();
        BarManager IBarLinksHolder.Manager => Manager;

        protected override void Dispose(bool disposing)
        {
            if (disposing) strip?.Dispose();
            base.Dispose(disposing);
        }
    }

    /// <summary>The edge area of a form holding bars; it sizes itself to the bars it holds.</summary>
    public class BarDockControl : Panel
    {
        public BarDockControl() { }
        public BarDockControl(BarManager manager, BarDockStyle dockStyle) { Manager = manager; Dock = dockStyle == DevExpress.XtraBars.BarDockStyle.Bottom ? System.Windows.Forms.DockStyle.Bottom : dockStyle == DevExpress.XtraBars.BarDockStyle.Left ? System.Windows.Forms.DockStyle.Left : dockStyle == DevExpress.XtraBars.BarDockStyle.Right ? System.Windows.Forms.DockStyle.Right : System.Windows.Forms.DockStyle.Top; }
        public BarManager Manager { get; set; }
        public Guid Guid { get; set; }
        public BarDockStyle DockStyle => Dock == System.Windows.Forms.DockStyle.Bottom ? BarDockStyle.Bottom : Dock == System.Windows.Forms.DockStyle.Left ? BarDockStyle.Left : Dock == System.Windows.Forms.DockStyle.Right ? BarDockStyle.Right : Dock == System.Windows.Forms.DockStyle.Top ? BarDockStyle.Top : BarDockStyle.Standalone;

        internal void FitToBars()
        {
            var strips = Controls.OfType<ToolStrip>().Where(s => s.Visible).ToList();
            if (Dock == System.Windows.Forms.DockStyle.Top || Dock == System.Windows.Forms.DockStyle.Bottom || Dock == System.Windows.Forms.DockStyle.None)
                Height = strips.Sum(s => s.PreferredSize.Height);
            else Width = strips.Sum(s => s.PreferredSize.Width);
        }

        protected override void OnControlAdded(ControlEventArgs e) { base.OnControlAdded(e); e.Control.VisibleChanged += (s, a) => FitToBars(); e.Control.SizeChanged += (s, a) => FitToBars(); }
        protected override void OnControlRemoved(ControlEventArgs e) { base.OnControlRemoved(e); FitToBars(); }
    }

    public class StandaloneBarDockControl : BarDockControl
    {
    }

    /// <summary>A context menu of item links, shown at a screen point.</summary>
    public class PopupMenu : Component, IBarLinksHolder, DevExpress.Utils.Menu.IDXDropDownControl, ISupportInitialize
    {
        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
        private ContextMenuStrip strip;
        public PopupMenu() { ItemLinks = new BarItemLinkCollection(this); LinksPersistInfo = new LinksInfo(ItemLinks); }
        public PopupMenu(IContainer container) : this() { container?.Add(this); }
        public PopupMenu(BarManager manager) : this() { Manager = manager; }

        public BarManager Manager { get; set; }
        public string Name { get; set; }
        public BarItemLinkCollection ItemLinks { get; }
        public LinksInfo LinksPersistInfo { get; }
        public bool ShowCaption { get; set; }
        public string MenuCaption { get; set; }
        public DevExpress.Utils.DefaultBoolean DrawMenuSideStrip { get; set; }
        public MenuDrawMode MenuDrawMode { get; set; }
        public bool Visible => strip != null && strip.Visible;
        public event CancelEventHandler BeforePopup;
        public event EventHandler Popup;
        public event EventHandler CloseUp;

        public BarItemLink AddItem(BarItem item) => ItemLinks.Add(item);
        public void AddItems(BarItem[] items) => ItemLinks.AddRange(items);
        public void ClearLinks() => ItemLinks.Clear();

        public void ShowPopup(Point screenPoint) => ShowPopup(Manager, screenPoint);

        /// <summary>
        /// The manager argument is ignored in this stub, and only the strip is filled and shown. In
        /// DevExpress the menu is shown through the given manager.
        /// </summary>
        public void ShowPopup(BarManager manager, Point screenPoint)
        {
            var e = new CancelEventArgs();
            BeforePopup?.Invoke(this, e);
            if (e.Cancel) return;
            if (strip == null)
            {
                strip = new ContextMenuStrip();
                strip.Closed += (s, a) => CloseUp?.Invoke(this, EventArgs.Empty);
            }
            BarLinkPresenter.Fill(ItemLinks, strip.Items, true);
            if (ShowCaption && !string.IsNullOrEmpty(MenuCaption)) strip.Items.Insert(0, new ToolStripLabel(MenuCaption) { Font = new Font(Control.DefaultFont, FontStyle.Bold) });
            strip.Show(screenPoint);
            Popup?.Invoke(this, EventArgs.Empty);
        }

        void DevExpress.Utils.Menu.IDXDropDownControl.Show(DevExpress.Utils.Menu.IDXMenuManager manager, Control control, Point pos) => ShowPopup(control.PointToScreen(pos));
        void DevExpress.Utils.Menu.IDXDropDownControl.Hide() => HidePopup();

        public void HidePopup() => strip?.Close();
        void IBarLinksHolder.LinksChanged() { if (strip != null && strip.Visible) BarLinkPresenter.Fill(ItemLinks, strip.Items, true); }
        BarManager IBarLinksHolder.Manager => Manager;

        protected override void Dispose(bool disposing) { if (disposing) strip?.Dispose(); base.Dispose(disposing); }
    }

    public class PopupControlContainer : Panel, ISupportInitialize
    {
        void System.ComponentModel.ISupportInitialize.BeginInit() => SuspendLayout();
        void System.ComponentModel.ISupportInitialize.EndInit() => ResumeLayout();
        public PopupControlContainer() { }
        public PopupControlContainer(IContainer container) : this() { container?.Add(this); }
        public BarManager Manager { get; set; }
        /// <summary>The ribbon whose manager shows the popup.</summary>
        public DevExpress.XtraBars.Ribbon.RibbonControl Ribbon { get => ribbon; set { ribbon = value; if (value != null) Manager = value.Manager; } }
        private DevExpress.XtraBars.Ribbon.RibbonControl ribbon;
        /// <summary>The border of the popup (NoBorder: none).</summary>
        public new DevExpress.XtraEditors.Controls.BorderStyles BorderStyle { get => borderStyle; set { borderStyle = value; base.BorderStyle = value == DevExpress.XtraEditors.Controls.BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.FixedSingle; } }
        private DevExpress.XtraEditors.Controls.BorderStyles borderStyle;
        public bool ShowCloseButton { get; set; }
        public bool ShowSizeGrip { get; set; }
        private ToolStripDropDown dropDown;
        public void ShowPopup(Point screenPoint)
        {
            HidePopup();
            dropDown = new ToolStripDropDown { Padding = Padding.Empty };
            dropDown.Items.Add(new ToolStripControlHost(this) { Padding = Padding.Empty, AutoSize = false, Size = Size });
            dropDown.Show(screenPoint);
        }
        /// <summary>
        /// The manager argument is dropped here. In DevExpress the container is shown through the
        /// given manager.
        /// </summary>
        public void ShowPopup(BarManager manager, Point screenPoint) => ShowPopup(screenPoint);
        public void HidePopup() { dropDown?.Close(); dropDown = null; }
    }
}
