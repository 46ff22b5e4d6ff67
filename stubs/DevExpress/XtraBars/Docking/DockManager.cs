// Stand-in for the DevExpress WinForms library (DevExpress.XtraBars.Docking), written from the project's callers.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace DevExpress.XtraBars.Docking
{
    public enum DockingStyle { Float, Top, Bottom, Left, Right, Fill }
    public enum DockVisibility { Visible, Hidden, AutoHide }

    public class DockPanelEventArgs : EventArgs
    {
        public DockPanelEventArgs(DockPanel panel) { Panel = panel; }
        public DockPanel Panel { get; }
    }

    public class DockPanelCancelEventArgs : DockPanelEventArgs
    {
        public DockPanelCancelEventArgs(DockPanel panel) : base(panel) { }
        public bool Cancel { get; set; }
    }

    public delegate void DockPanelEventHandler(object sender, DockPanelEventArgs e);
    public delegate void DockPanelCancelEventHandler(object sender, DockPanelCancelEventArgs e);

    public class DockingOptions
    {
        public bool ShowCloseButton { get; set; } = true;
        public bool ShowMaximizeButton { get; set; } = true;
        public bool ShowMinimizeButton { get; set; } = true;
        public bool ShowPinButton { get; set; } = true;
        public bool ShowAutoHideButton { get; set; } = true;
        public bool FloatOnDblClick { get; set; } = true;
        public bool HideImmediatelyOnAutoHide { get; set; }
    }

    public class DockPanelOptions
    {
        private readonly DockPanel owner;
        private bool showCloseButton = true;
        internal DockPanelOptions(DockPanel owner) { this.owner = owner; }
        public bool ShowCloseButton { get => showCloseButton; set { showCloseButton = value; owner.UpdateHeader(); } }
        public bool ShowMaximizeButton { get; set; } = true;
        public bool ShowAutoHideButton { get; set; } = true;
        public bool AllowFloating { get; set; } = true;
        public bool AllowDockFill { get; set; } = true;
        public bool FloatOnDblClick { get; set; } = true;
    }

    public class DockPanelImageOptions
    {
        private readonly DockPanel owner;
        private Image image;
        internal DockPanelImageOptions(DockPanel owner) { this.owner = owner; }
        public Image Image { get => image; set { image = value; owner.UpdateHeader(); } }
        public DevExpress.Utils.Svg.SvgImage SvgImage { get; set; }
    }

    /// <summary>The client area of a dock panel; user content goes here.</summary>
    public class ControlContainer : Panel { }

    /// <summary>
    /// A tool window docked at a form edge. It has a caption header with a close button; in AutoHide mode it collapses
    /// into its side's auto-hide strip and slides out (Expanding/Expanded) when its tab is clicked.
    /// </summary>
    public class DockPanel : Panel
    {
        private readonly Panel header = new Panel { Dock = System.Windows.Forms.DockStyle.Top, Height = 22 };
        private readonly Label caption = new Label { Dock = System.Windows.Forms.DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft, AutoEllipsis = true };
        private readonly Button closeButton = new Button { Dock = System.Windows.Forms.DockStyle.Right, Width = 22, Text = "✕", FlatStyle = FlatStyle.Flat, TabStop = false };
        private DockVisibility visibility = DockVisibility.Visible;
        private DockingStyle dock = DockingStyle.Left;
        private string tabText;

        public DockPanel()
        {
            Options = new DockPanelOptions(this);
            ImageOptions = new DockPanelImageOptions(this);
            closeButton.FlatAppearance.BorderSize = 0;
            closeButton.Click += (s, e) => Close();
            header.Controls.Add(caption);
            header.Controls.Add(closeButton);
            ControlContainer = new ControlContainer { Dock = System.Windows.Forms.DockStyle.Fill };
            base.Controls.Add(ControlContainer);
            base.Controls.Add(header);
            Size = new Size(200, 200);
        }

        /// <summary>A ControlContainer the designer adds to the panel takes the place of the one the panel made.</summary>
        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            if (!(e.Control is ControlContainer added) || added == ControlContainer) return;
            ControlContainer.Dispose();
            ControlContainer = added;
            added.Dock = System.Windows.Forms.DockStyle.Fill;
            added.BringToFront();
        }

        public DockManager DockManager { get; internal set; }
        public ControlContainer ControlContainer { get; private set; }
        public DockPanelOptions Options { get; }
        public DockPanelImageOptions ImageOptions { get; }
        public Guid ID { get; set; } = Guid.NewGuid();
        public Size OriginalSize { get; set; }
        public Size FloatSize { get; set; }
        public Point FloatLocation { get; set; }
        public DockingStyle SavedDock { get; set; }
        public int SavedIndex { get; set; }
        public Control SavedParent { get; set; }
        public string Header { get => caption.Text; set => caption.Text = value; }
        public string TabText { get => tabText ?? Text; set { tabText = value; AutoHideOwner?.Rebuild(); } }
        public string Hint { get; set; }
        public bool IsActive => ContainsFocus;
        internal AutoHideContainer AutoHideOwner { get; set; }

        public event DockPanelCancelEventHandler ClosingPanel;
        public event DockPanelEventHandler ClosedPanel;
        public event DockPanelCancelEventHandler Expanding;
        public event DockPanelEventHandler Expanded;
        public event DockPanelEventHandler Collapsed;

        public override string Text { get => base.Text; set { base.Text = value; caption.Text = value; AutoHideOwner?.Rebuild(); } }

        /// <summary>The side of the form the panel is docked to.</summary>
        public new DockingStyle Dock
        {
            get => dock;
            set
            {
                dock = value;
                base.Dock = value == DockingStyle.Top ? System.Windows.Forms.DockStyle.Top : value == DockingStyle.Bottom ? System.Windows.Forms.DockStyle.Bottom : value == DockingStyle.Right ? System.Windows.Forms.DockStyle.Right : value == DockingStyle.Fill ? System.Windows.Forms.DockStyle.Fill : value == DockingStyle.Left ? System.Windows.Forms.DockStyle.Left : System.Windows.Forms.DockStyle.None;
            }
        }

        public DockVisibility Visibility
        {
            get => visibility;
            set
            {
                if (visibility == value) return;
                visibility = value;
                switch (value)
                {
                    case DockVisibility.Visible:
                        AutoHideOwner?.Release(this);
                        EnsureOnForm();
                        Visible = true;
                        BringToFront();
                        break;
                    case DockVisibility.Hidden:
                        Visible = false;
                        break;
                    case DockVisibility.AutoHide:
                        DockManager?.AutoHideContainerFor(dock)?.Take(this);
                        Visible = false;
                        break;
                }
            }
        }

        internal void MarkAutoHidden() => visibility = DockVisibility.AutoHide;

        internal void EnsureOnForm()
        {
            var form = DockManager?.Form;
            if (form != null && Parent == null) { form.Controls.Add(this); }
        }

        internal void UpdateHeader()
        {
            closeButton.Visible = Options.ShowCloseButton;
            caption.Image = ImageOptions.Image;
            caption.ImageAlign = ContentAlignment.MiddleLeft;
            caption.Padding = new Padding(ImageOptions.Image != null ? 18 : 2, 0, 0, 0);
        }

        /// <summary>Slides an auto-hidden panel out over the form; returns false when an Expanding handler cancelled.</summary>
        internal bool Expand()
        {
            var e = new DockPanelCancelEventArgs(this);
            Expanding?.Invoke(this, e);
            if (e.Cancel) return false;
            EnsureOnForm();
            Visible = true;
            BringToFront();
            Expanded?.Invoke(this, new DockPanelEventArgs(this));
            return true;
        }

        internal void Collapse()
        {
            if (!Visible) return;
            Visible = false;
            Collapsed?.Invoke(this, new DockPanelEventArgs(this));
        }

        public void Show() { if (visibility == DockVisibility.AutoHide) Expand(); else Visibility = DockVisibility.Visible; }
        /// <summary>
        /// ShowSliding only calls Show in this stub, so an auto-hidden panel appears at once with
        /// no slide animation. In DevExpress, it slides the panel out.
        /// </summary>
        public void ShowSliding() => Show();
        public void HideImmediately() { if (visibility == DockVisibility.AutoHide) Collapse(); else Visible = false; }
        /// <summary>
        /// HideSliding only calls HideImmediately in this stub, so there is no slide-in animation.
        /// </summary>
        public void HideSliding() => HideImmediately();

        /// <summary>Closes the panel unless ClosingPanel cancels; it is then hidden (kept for reuse).</summary>
        public void Close()
        {
            var e = new DockPanelCancelEventArgs(this);
            ClosingPanel?.Invoke(this, e);
            DockManager?.RaiseClosingPanel(this, e);
            if (e.Cancel) return;
            Visible = false;
            visibility = DockVisibility.Hidden;
            AutoHideOwner?.Release(this);
            ClosedPanel?.Invoke(this, new DockPanelEventArgs(this));
            DockManager?.RaiseClosedPanel(this, new DockPanelEventArgs(this));
        }

        public void Restore() => Visibility = DockVisibility.Visible;
    }

    /// <summary>The strip at a form edge listing auto-hidden panels as buttons; a click slides the panel out or back.</summary>
    public class AutoHideContainer : Panel, System.ComponentModel.ISupportInitialize
    {
        void System.ComponentModel.ISupportInitialize.BeginInit() => SuspendLayout();
        void System.ComponentModel.ISupportInitialize.EndInit() => ResumeLayout();
        private readonly FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = System.Windows.Forms.DockStyle.Fill, FlowDirection = FlowDirection.TopDown, WrapContents = false };
        public AutoHideContainer()
        {
            AutoHidePanels = new AutoHidePanelCollection(this);
            Controls.Add(buttons);
            Width = 20;
        }
        public AutoHidePanelCollection AutoHidePanels { get; }
        public DockManager DockManager { get; internal set; }

        internal DockingStyle Side => Dock == System.Windows.Forms.DockStyle.Left ? DockingStyle.Left : Dock == System.Windows.Forms.DockStyle.Top ? DockingStyle.Top : Dock == System.Windows.Forms.DockStyle.Bottom ? DockingStyle.Bottom : DockingStyle.Right;

        internal void Take(DockPanel panel)
        {
            if (!AutoHidePanels.Contains(panel)) AutoHidePanels.Add(panel);
        }

        internal void Release(DockPanel panel)
        {
            AutoHidePanels.Remove(panel);
        }

        internal void Rebuild()
        {
            buttons.FlowDirection = Dock == System.Windows.Forms.DockStyle.Top || Dock == System.Windows.Forms.DockStyle.Bottom ? FlowDirection.LeftToRight : FlowDirection.TopDown;
            foreach (Control c in buttons.Controls.Cast<Control>().ToList()) c.Dispose();
            foreach (var panel in AutoHidePanels)
            {
                var p = panel;
                var b = new Button { Text = VerticalText(p.TabText), AutoSize = true, FlatStyle = FlatStyle.Flat, Margin = new Padding(0, 2, 0, 2), Font = new Font(Control.DefaultFont.FontFamily, 7.5f), TabStop = false };
                b.Click += (s, e) => { if (p.Visible) p.Collapse(); else p.Expand(); };
                buttons.Controls.Add(b);
            }
            Visible = AutoHidePanels.Count > 0;
        }

        private string VerticalText(string text)
        {
            text = text ?? string.Empty;
            if (Dock == System.Windows.Forms.DockStyle.Top || Dock == System.Windows.Forms.DockStyle.Bottom) return text;
            return string.Join("\n", text.ToCharArray());
        }
    }

    public class AutoHidePanelCollection : List<DockPanel>
    {
        private readonly AutoHideContainer owner;
        internal AutoHidePanelCollection(AutoHideContainer owner) { this.owner = owner; }
        public new void Add(DockPanel panel)
        {
            if (panel == null || Contains(panel)) return;
            base.Add(panel);
            panel.AutoHideOwner = owner;
            panel.MarkAutoHidden();
            panel.Visible = false;
            owner.Rebuild();
        }
        public void AddRange(DockPanel[] panels) { foreach (var p in panels) Add(p); }
        public new bool Remove(DockPanel panel)
        {
            if (!base.Remove(panel)) return false;
            if (panel.AutoHideOwner == owner) panel.AutoHideOwner = null;
            owner.Rebuild();
            return true;
        }
    }

    public class AutoHideContainerCollection : List<AutoHideContainer>
    {
        private readonly DockManager owner;
        internal AutoHideContainerCollection(DockManager owner) { this.owner = owner; }
        public void AddRange(AutoHideContainer[] containers) { foreach (var c in containers) { if (Contains(c)) continue; Add(c); c.DockManager = owner; foreach (var p in c.AutoHidePanels) { p.DockManager = owner; } } }
    }

    public class DockPanelCollection : List<DockPanel>
    {
        public DockPanel this[string name] => Find(p => p.Name == name);
    }

    /// <summary>Manages the dock panels of a form: AddPanel docks a new panel at a side.</summary>
    public class DockManager : Component, ISupportInitialize
    {
        private ContainerControl form;
        public DockManager() { AutoHideContainers = new AutoHideContainerCollection(this); }
        public DockManager(IContainer container) : this() { container?.Add(this); }

        public AutoHideContainerCollection AutoHideContainers { get; }
        public DockPanelCollection Panels { get; } = new DockPanelCollection();
        /// <summary>
        /// RootPanels returns the same collection as Panels in this stub. In DevExpress, RootPanels
        /// holds only top-level panels, not panels nested inside a tab or split container.
        /// </summary>
        public DockPanelCollection RootPanels => Panels;
        public DockingOptions DockingOptions { get; } = new DockingOptions();
        public bool FloatOnMouseDrag { get; set; }
        public DevExpress.Utils.Menu.IDXMenuManager MenuManager { get; set; }
        public DockPanel ActivePanel { get; set; }
        public string[] TopZIndexControls { get; set; }
        public BarAndDockingController Controller { get; set; }

        public ContainerControl Form
        {
            get => form;
            set { form = value; foreach (var c in AutoHideContainers) foreach (var p in c.AutoHidePanels) p.DockManager = this; }
        }

        public event DockPanelCancelEventHandler ClosingPanel;
        public event DockPanelEventHandler ClosedPanel;
        internal void RaiseClosingPanel(DockPanel p, DockPanelCancelEventArgs e) => ClosingPanel?.Invoke(this, e);
        internal void RaiseClosedPanel(DockPanel p, DockPanelEventArgs e) => ClosedPanel?.Invoke(this, e);

        public DockPanel AddPanel(DockingStyle dock)
        {
            var panel = new DockPanel { DockManager = this, Name = "dockPanel" + (Panels.Count + 1) };
            panel.Dock = dock;
            Panels.Add(panel);
            if (form != null)
            {
                form.Controls.Add(panel);
                panel.BringToFront();
            }
            return panel;
        }

        public void RemovePanel(DockPanel panel)
        {
            if (panel == null) return;
            Panels.Remove(panel);
            panel.AutoHideOwner?.Release(panel);
            panel.Parent?.Controls.Remove(panel);
            panel.Dispose();
        }

        /// <summary>The auto-hide strip for a side; made and added to the form when there is none yet.</summary>
        internal AutoHideContainer AutoHideContainerFor(DockingStyle side)
        {
            var existing = AutoHideContainers.FirstOrDefault(c => c.Side == side);
            if (existing != null) return existing;
            if (form == null) return null;
            var container = new AutoHideContainer
            {
                Dock = side == DockingStyle.Left ? System.Windows.Forms.DockStyle.Left : side == DockingStyle.Top ? System.Windows.Forms.DockStyle.Top : side == DockingStyle.Bottom ? System.Windows.Forms.DockStyle.Bottom : System.Windows.Forms.DockStyle.Right
            };
            AutoHideContainers.AddRange(new[] { container });
            form.Controls.Add(container);
            return container;
        }

        public void ForceInitialize()
        {
            foreach (var c in AutoHideContainers) { c.DockManager = this; foreach (var p in c.AutoHidePanels) p.DockManager = this; c.Rebuild(); }
        }

        public void BeginInit() { }
        public void EndInit() => ForceInitialize();
        /// <summary>
        /// BeginUpdate and EndUpdate are empty in this stub, so changes made between them take
        /// effect immediately. In DevExpress, the pair locks visual updates of the manager and its
        /// panels until EndUpdate.
        /// </summary>
        public void BeginUpdate() { }
        public void EndUpdate() { }
    }
}
namespace DevExpress.XtraBars.Docking.ViewInfo { internal static class ViewInfoNamespace { } }
namespace DevExpress.XtraBars.Docking.Helpers { internal static class HelpersNamespace { } }
