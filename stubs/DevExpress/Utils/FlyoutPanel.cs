// Stand-in for the DevExpress WinForms library (DevExpress.Utils.FlyoutPanel, DefaultToolTipController), written from the project's callers.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils
{
    public enum FlyoutDirection { Default, DropDown, Left, Right, Top, Bottom }
    public enum FlyoutPanelButtonPanelVisibility { Default, Visible, Hidden }

    public class FlyoutPanelButtonOptions
    {
        public FlyoutPanelButtonPanelVisibility ButtonPanelVisibility { get; set; }
        public bool ShowExpandButton { get; set; } = true;
        public bool ShowCloseButton { get; set; }
        public int ButtonPanelHeight { get; set; } = 30;
    }

    public class FlyoutPanelOptions
    {
        public Control OwnerControl { get; set; }
        public FlyoutAnchorType AnchorType { get; set; }
        public bool CloseOnOuterClick { get; set; }
    }

    public enum FlyoutAnchorType { Default, Top, Bottom, Left, Right, Manual }

    /// <summary>A panel that can pop out over its owner control (ShowPopup) and hide again (HidePopup).</summary>
    public class FlyoutPanel : Panel
    {
        /// <summary>
        /// The panel is visible from construction in this stub, so IsPopupOpen is true before any
        /// ShowPopup. The library keeps a flyout panel hidden until ShowPopup.
        /// </summary>
        public FlyoutPanel() { Visible = true; }
        public FlyoutDirection FlyoutDirection { get; set; }
        public FlyoutPanelButtonOptions OptionsButtonPanel { get; } = new FlyoutPanelButtonOptions();
        public FlyoutPanelOptions Options { get; } = new FlyoutPanelOptions();
        public Control OwnerControl { get => Options.OwnerControl; set => Options.OwnerControl = value; }
        public bool IsPopupOpen => Visible;
        public event EventHandler Shown;
        public event EventHandler Hidden;
        /// <summary>
        /// Only shows the panel and raises Shown, without placing it beside OwnerControl by
        /// AnchorType as the library does.
        /// </summary>
        public void ShowPopup() { Visible = true; BringToFront(); Shown?.Invoke(this, EventArgs.Empty); }
        public void HidePopup() { Visible = false; Hidden?.Invoke(this, EventArgs.Empty); }
        public void HideBeakForm() => HidePopup();
    }

    public class FlyoutPanelControl : Panel, ISupportInitialize
    {
        public FlyoutPanel FlyoutPanel { get; set; }
        public void BeginInit() { }
        public void EndInit() { }
    }

    /// <summary>A tooltip controller used as the default for the controls of a form.</summary>
    public class DefaultToolTipController : Component
    {
        public DefaultToolTipController() { }
        public DefaultToolTipController(IContainer container) { container?.Add(this); }
        public ToolTipController DefaultController { get; } = new ToolTipController();
        public void SetToolTip(Control control, string text) => DefaultController.SetToolTip(control, text);
        public void SetTitle(Control control, string title) => DefaultController.SetTitle(control, title);
        public void SetSuperTip(Control control, SuperToolTip superTip) => DefaultController.SetSuperTip(control, superTip);
        public void SetToolTipIconType(Control control, ToolTipIconType type) { }
        public void SetAllowHtmlText(Control control, DefaultBoolean allow) { }
    }
}
