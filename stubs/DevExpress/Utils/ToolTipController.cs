// Stand-in for the DevExpress WinForms library (DevExpress.Utils.ToolTipController), written from the project's callers.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils
{
    public class ToolTipControlInfo
    {
        public ToolTipControlInfo() { }
        public ToolTipControlInfo(object obj, string text) { Object = obj; Text = text; }
        public ToolTipControlInfo(object obj, string text, string title) : this(obj, text) { Title = title; }
        public ToolTipControlInfo(object obj, string text, string title, ToolTipIconType iconType) : this(obj, text, title) { IconType = iconType; }
        /// <summary>The area (in the control) the tooltip belongs to.</summary>
        public Rectangle ObjectBounds { get; set; }
        public object Object { get; set; }
        public string Text { get; set; }
        public string Title { get; set; }
        public SuperToolTip SuperTip { get; set; }
        public ToolTipIconType IconType { get; set; }
        public ToolTipType ToolTipType { get; set; }
    }

    /// <summary>A control that tells the tooltip controller what is under the mouse.</summary>
    public interface IToolTipControlClient
    {
        ToolTipControlInfo GetObjectInfo(Point point);
        bool ShowToolTips { get; }
    }

    public class ToolTipControllerGetActiveObjectInfoEventArgs : EventArgs
    {
        public ToolTipControllerGetActiveObjectInfoEventArgs(Control control, object selectedObject, ToolTipControlInfo info, Point controlMousePosition)
        { SelectedControl = control; SelectedObject = selectedObject; Info = info; ControlMousePosition = controlMousePosition; }
        public Control SelectedControl { get; }
        public object SelectedObject { get; }
        public ToolTipControlInfo Info { get; set; }
        public Point ControlMousePosition { get; }
    }

    public delegate void ToolTipControllerGetActiveObjectInfoEventHandler(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e);

    public class ToolTipControllerShowEventArgs : EventArgs
    {
        public ToolTipControllerShowEventArgs() { }
        public string ToolTip { get; set; }
        public string Title { get; set; }
        public SuperToolTip SuperTip { get; set; }
        public bool Rounded { get; set; }
        public bool ShowBeak { get; set; }
        public ToolTipIconType IconType { get; set; }
        public ToolTipLocation ToolTipLocation { get; set; }
        public ToolTipType ToolTipType { get; set; }
        public object SelectedObject { get; set; }
        public Control SelectedControl { get; set; }
        public bool AllowHtmlText { get; set; }
        internal string FullText => SuperTip != null && SuperTip.Items.Count > 0 ? SuperTip.ToString() : (string.IsNullOrEmpty(Title) ? ToolTip : Title + Environment.NewLine + ToolTip);
    }

    public class ToolTipControllerBeforeShowEventArgs : ToolTipControllerShowEventArgs { }
    public delegate void ToolTipControllerBeforeShowEventHandler(object sender, ToolTipControllerBeforeShowEventArgs e);

    /// <summary>
    /// Shows tooltips for the controls it serves. For client controls, GetActiveObjectInfo is asked on mouse move which
    /// object is under the mouse and what to show; ShowHint shows text at a screen point. Backed by a WinForms ToolTip.
    /// </summary>
    public class ToolTipController : Component
    {
        private readonly ToolTip toolTip = new ToolTip();
        private readonly HashSet<Control> clients = new HashSet<Control>();
        private object lastObject;
        private Control hintOwner;

        public ToolTipController() { }
        public ToolTipController(IContainer container) : this() { container?.Add(this); }

        public static ToolTipController DefaultController { get; } = new ToolTipController();

        public int AutoPopDelay { get => toolTip.AutoPopDelay; set => toolTip.AutoPopDelay = value; }
        public int InitialDelay { get => toolTip.InitialDelay; set => toolTip.InitialDelay = value; }
        public int ReshowDelay { get => toolTip.ReshowDelay; set => toolTip.ReshowDelay = value; }
        public bool Active { get => toolTip.Active; set => toolTip.Active = value; }
        /// <summary>
        /// Rounded, ShowBeak, ToolTipType, ToolTipLocation, IconType, KeepWhileHovered and
        /// Appearance are only stored in this stub. Its tooltips are plain WinForms tooltips offset
        /// below and right of the mouse, whereas DevExpress uses these settings to place and draw
        /// them.
        /// </summary>
        public bool Rounded { get; set; }
        public bool ShowBeak { get; set; }
        public bool AllowHtmlText { get; set; }
        public ToolTipType ToolTipType { get; set; }
        public ToolTipLocation ToolTipLocation { get; set; }
        public ToolTipIconType IconType { get; set; }
        public bool KeepWhileHovered { get; set; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public object ImageList { get; set; }

        public event ToolTipControllerGetActiveObjectInfoEventHandler GetActiveObjectInfo;
        public event ToolTipControllerBeforeShowEventHandler BeforeShow;

        public void SetToolTip(Control control, string text) => toolTip.SetToolTip(control, text);
        public string GetToolTip(Control control) => toolTip.GetToolTip(control);
        /// <summary>
        /// SetTitle has an empty body in this stub, so a title set for a control is dropped.
        /// DevExpress shows it above that control's tooltip text.
        /// </summary>
        public void SetTitle(Control control, string title) { }
        public void SetSuperTip(Control control, SuperToolTip superTip) => toolTip.SetToolTip(control, superTip?.ToString());

        public void AddClientControl(Control control)
        {
            if (control == null || !clients.Add(control)) return;
            control.MouseMove += Client_MouseMove;
            control.MouseLeave += Client_MouseLeave;
        }

        public void RemoveClientControl(Control control)
        {
            if (control == null || !clients.Remove(control)) return;
            control.MouseMove -= Client_MouseMove;
            control.MouseLeave -= Client_MouseLeave;
        }

        private void Client_MouseMove(object sender, MouseEventArgs e)
        {
            var control = (Control)sender;
            var args = new ToolTipControllerGetActiveObjectInfoEventArgs(control, null, control is IToolTipControlClient client && client.ShowToolTips ? client.GetObjectInfo(e.Location) : null, e.Location);
            GetActiveObjectInfo?.Invoke(this, args);
            var info = args.Info;
            if (info == null) { if (lastObject != null) { toolTip.Hide(control); lastObject = null; } return; }
            if (Equals(info.Object, lastObject)) return;
            lastObject = info.Object;
            // Only the text, title and SuperTip of these args are read after BeforeShow. Location,
            // icon or type changes made by a handler have no effect in this stub, unlike
            // DevExpress.
            var show = new ToolTipControllerBeforeShowEventArgs { ToolTip = info.Text, Title = info.Title, SuperTip = info.SuperTip, SelectedControl = control, SelectedObject = info.Object };
            BeforeShow?.Invoke(this, show);
            var text = show.FullText;
            if (string.IsNullOrEmpty(text)) return;
            toolTip.Show(text, control, e.Location.X + 12, e.Location.Y + 18, AutoPopDelay > 0 ? AutoPopDelay : 5000);
        }

        private void Client_MouseLeave(object sender, EventArgs e)
        {
            lastObject = null;
            toolTip.Hide((Control)sender);
        }

        /// <summary>Shows the hint at a screen point, over the active form.</summary>
        public void ShowHint(ToolTipControllerShowEventArgs args, Point screenPoint)
        {
            var text = args?.FullText;
            if (string.IsNullOrEmpty(text)) return;
            var owner = args.SelectedControl ?? Form.ActiveForm;
            if (owner == null) return;
            HideHint();
            hintOwner = owner;
            var p = owner.PointToClient(screenPoint);
            toolTip.Show(text, owner, p.X, p.Y, AutoPopDelay > 0 ? AutoPopDelay : 5000);
        }

        public void ShowHint(ToolTipControllerShowEventArgs args) => ShowHint(args, Cursor.Position);
        public void ShowHint(string text, Point screenPoint) => ShowHint(new ToolTipControllerShowEventArgs { ToolTip = text }, screenPoint);
        public void ShowHint(string text) => ShowHint(text, Cursor.Position);
        public void ShowHint(string text, string title) => ShowHint(new ToolTipControllerShowEventArgs { ToolTip = text, Title = title }, Cursor.Position);
        public ToolTipControllerShowEventArgs CreateShowArgs() => new ToolTipControllerShowEventArgs();

        public void HideHint()
        {
            if (hintOwner != null && !hintOwner.IsDisposed) toolTip.Hide(hintOwner);
            hintOwner = null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) { foreach (var c in new List<Control>(clients)) RemoveClientControl(c); toolTip.Dispose(); }
            base.Dispose(disposing);
        }
    }
}
