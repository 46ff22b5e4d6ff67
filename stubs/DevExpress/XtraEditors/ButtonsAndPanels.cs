// Stand-in for the DevExpress WinForms library (SimpleButton, DropDownButton, CheckButton, panels, splitters), written from the project's callers.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors
{
    public class SimpleButtonImageOptions
    {
        private readonly Button owner;
        internal SimpleButtonImageOptions(Button owner) { this.owner = owner; }
        public Image Image { get => owner.Image; set { owner.Image = value; if (value != null && owner.TextImageRelation == TextImageRelation.Overlay) owner.TextImageRelation = TextImageRelation.ImageBeforeText; } }
        public DevExpress.Utils.Svg.SvgImage SvgImage { get; set; }
        public Size SvgImageSize { get; set; }
        public ImageLocation Location { get; set; }
        public int ImageIndex { get => owner.ImageIndex; set => owner.ImageIndex = value; }
        public object ImageList { get; set; }
        public ImageAlignToText ImageToTextAlignment { get; set; }
    }

    /// <summary>A push button whose Appearance sets its colours and font.</summary>
    public class SimpleButton : Button
    {
        public SimpleButton()
        {
            ImageOptions = new SimpleButtonImageOptions(this);
            Appearance.Changed += (s, e) => { Appearance.ApplyTo(this); if (Appearance.Image != null) Image = Appearance.Image; };
            UseVisualStyleBackColor = true;
        }
        public new AppearanceObject Appearance { get; } = new AppearanceObject();
        /// <summary>
        /// AppearanceHovered, AppearancePressed and AppearanceDisabled are stored but never applied
        /// in this stub, unlike DevExpress, which switches to them when the button is hovered,
        /// pressed or disabled.
        /// </summary>
        public AppearanceObject AppearanceHovered { get; } = new AppearanceObject();
        public AppearanceObject AppearancePressed { get; } = new AppearanceObject();
        public AppearanceObject AppearanceDisabled { get; } = new AppearanceObject();
        public SimpleButtonImageOptions ImageOptions { get; }
        public IStyleController StyleController { get; set; }
        public DevExpress.LookAndFeel.UserLookAndFeel LookAndFeel { get; } = new DevExpress.LookAndFeel.UserLookAndFeel();
        public ToolTipIconType ToolTipIconType { get; set; }
        /// <summary>
        /// ToolTip and ToolTipTitle are only stored in this stub, whereas DevExpress shows them as
        /// a tooltip when the pointer rests on the button.
        /// </summary>
        public string ToolTip { get; set; }
        public string ToolTipTitle { get; set; }
        public bool AutoWidthInLayoutControl { get; set; }
        public bool AllowFocus { get => GetStyle(ControlStyles.Selectable); set => SetStyle(ControlStyles.Selectable, value); }
        public bool AllowHtmlDraw { get; set; }
        public DevExpress.XtraEditors.Controls.BorderStyles ButtonStyle { get; set; }
        public PaintStyles PaintStyle { get; set; }
    }

    public enum PaintStyles { Default, Light }
    public enum DropDownArrowStyle { Default, SplitButton, Show, Hide }

    /// <summary>A button with a drop-down arrow; the arrow (or the whole button with ActAsDropDown) shows DropDownControl.</summary>
    public class DropDownButton : SimpleButton
    {
        private const int ArrowWidth = 16;
        public DropDownButton() { TextImageRelation = TextImageRelation.Overlay; Padding = new Padding(0, 0, ArrowWidth, 0); }
        public object DropDownControl { get; set; }
        public DropDownArrowStyle DropDownArrowStyle { get; set; }
        public bool ActAsDropDown { get; set; }
        public event EventHandler ArrowButtonClick;
        public event EventHandler ShowDropDownControl;

        protected override void OnPaint(PaintEventArgs pevent)
        {
            base.OnPaint(pevent);
            if (DropDownArrowStyle == DropDownArrowStyle.Hide) return;
            var x = Width - ArrowWidth;
            pevent.Graphics.DrawLine(SystemPens.ControlDark, x, 4, x, Height - 4);
            var cx = x + ArrowWidth / 2; var cy = Height / 2;
            pevent.Graphics.FillPolygon(Enabled ? SystemBrushes.ControlText : SystemBrushes.GrayText, new[] { new Point(cx - 4, cy - 2), new Point(cx + 4, cy - 2), new Point(cx, cy + 3) });
        }

        protected override void OnMouseUp(MouseEventArgs mevent)
        {
            if (mevent.Button == MouseButtons.Left && (ActAsDropDown || mevent.X >= Width - ArrowWidth) && DropDownArrowStyle != DropDownArrowStyle.Hide)
            {
                ArrowButtonClick?.Invoke(this, EventArgs.Empty);
                ShowDropDown();
                return;
            }
            base.OnMouseUp(mevent);
        }

        protected override void OnClick(EventArgs e)
        {
            var p = PointToClient(Cursor.Position);
            if ((ActAsDropDown || p.X >= Width - ArrowWidth) && DropDownArrowStyle != DropDownArrowStyle.Hide && ClientRectangle.Contains(p)) return;
            base.OnClick(e);
        }

        public void ShowDropDown()
        {
            ShowDropDownControl?.Invoke(this, EventArgs.Empty);
            var at = PointToScreen(new Point(0, Height));
            switch (DropDownControl)
            {
                case DevExpress.XtraBars.PopupMenu popup: popup.ShowPopup(at); break;
                case ContextMenuStrip strip: strip.Show(at); break;
                case DevExpress.Utils.Menu.DXPopupMenu dx: dx.ShowAt(this, new Point(0, Height)); break;
            }
        }

        public void HideDropDown()
        {
            if (DropDownControl is DevExpress.XtraBars.PopupMenu popup) popup.HidePopup();
            else if (DropDownControl is ContextMenuStrip strip) strip.Close();
        }
    }

    /// <summary>A button that stays pressed; buttons sharing a GroupIndex (other than -1) in one parent are mutually exclusive.</summary>
    public class CheckButton : SimpleButton
    {
        private bool isChecked;
        public int GroupIndex { get; set; } = -1;
        public bool AllowAllUnchecked { get; set; }
        public event EventHandler CheckedChanged;
        public bool Checked
        {
            get => isChecked;
            set
            {
                if (isChecked == value) return;
                isChecked = value;
                FlatStyle = isChecked ? FlatStyle.Flat : FlatStyle.Standard;
                BackColor = isChecked ? SystemColors.ControlDark : SystemColors.Control;
                if (isChecked && GroupIndex >= 0 && Parent != null)
                    foreach (Control c in Parent.Controls) if (c != this && c is CheckButton b && b.GroupIndex == GroupIndex) b.Checked = false;
                CheckedChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        protected override void OnClick(EventArgs e)
        {
            if (!(isChecked && GroupIndex >= 0 && !AllowAllUnchecked)) Checked = !Checked;
            base.OnClick(e);
        }
    }

    /// <summary>A bordered panel.</summary>
    public class PanelControl : Panel, ISupportInitialize
    {
        private BorderStyles borderStyle = BorderStyles.Default;
        public PanelControl() { base.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle; Appearance.Changed += (s, e) => Appearance.ApplyTo(this); }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public DevExpress.LookAndFeel.UserLookAndFeel LookAndFeel { get; } = new DevExpress.LookAndFeel.UserLookAndFeel();
        public new BorderStyles BorderStyle
        {
            get => borderStyle;
            set { borderStyle = value; base.BorderStyle = value == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : value == BorderStyles.Style3D ? System.Windows.Forms.BorderStyle.Fixed3D : System.Windows.Forms.BorderStyle.FixedSingle; }
        }
        public IStyleController StyleController { get; set; }
        public void BeginInit() { }
        public void EndInit() { }
    }

    /// <summary>A panel with a caption bar (like a group box).</summary>
    public class GroupControl : GroupBox, ISupportInitialize
    {
        public GroupControl() { Appearance.Changed += (s, e) => Appearance.ApplyTo(this); }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public AppearanceObject AppearanceCaption { get; } = new AppearanceObject();
        /// <summary>
        /// These header buttons are never drawn and CustomButtonClick is never raised in this stub,
        /// unlike DevExpress, which shows the buttons in the caption and raises CustomButtonClick
        /// when one is clicked.
        /// </summary>
        public DevExpress.XtraEditors.ButtonPanel.BaseButtonCollection CustomHeaderButtons { get; } = new DevExpress.XtraEditors.ButtonPanel.BaseButtonCollection();
        public bool ShowCaption { get; set; } = true;
        public Locations CaptionLocation { get; set; }
        public GroupStyle GroupStyle { get; set; }
        public DevExpress.LookAndFeel.UserLookAndFeel LookAndFeel { get; } = new DevExpress.LookAndFeel.UserLookAndFeel();
        public event DevExpress.XtraBars.Docking2010.BaseButtonEventHandler CustomButtonClick;
        public void BeginInit() { }
        public void EndInit() { }
    }

    /// <summary>A scrolling panel.</summary>
    public class XtraScrollableControl : ScrollableControl
    {
        public XtraScrollableControl() { AutoScroll = true; Appearance.Changed += (s, e) => Appearance.ApplyTo(this); }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public bool AllowTouchScroll { get; set; }
        public bool FireScrollEventOnMouseWheel { get; set; }
        public DevExpress.LookAndFeel.UserLookAndFeel LookAndFeel { get; } = new DevExpress.LookAndFeel.UserLookAndFeel();
    }

    public enum SplitPanelVisibility { Both, Panel1, Panel2 }
    public enum SplitFixedPanel { None, Panel1, Panel2 }

    /// <summary>One side of a SplitContainerControl.</summary>
    public class SplitGroupPanel : Panel, ISupportInitialize
    {
        public bool ShowCaption { get; set; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public void BeginInit() { }
        public void EndInit() { }
    }

    /// <summary>
    /// Two panels with a movable splitter between them. Horizontal (the default) places them side by side.
    /// SplitterPosition is the size of the fixed panel (Panel1 unless FixedPanel is Panel2).
    /// </summary>
    public class SplitContainerControl : ContainerControl, ISupportInitialize
    {
        private readonly Splitter splitter = new Splitter { Width = 5, Height = 5 };
        private bool horizontal = true;
        private int splitterPosition = 100;
        private SplitPanelVisibility panelVisibility;
        private SplitFixedPanel fixedPanel = SplitFixedPanel.Panel1;

        public SplitContainerControl()
        {
            Panel1 = new SplitGroupPanel { Name = "Panel1" };
            Panel2 = new SplitGroupPanel { Name = "Panel2" };
            Controls.Add(Panel2);
            Controls.Add(splitter);
            Controls.Add(Panel1);
            splitter.SplitterMoved += (s, e) => { splitterPosition = fixedPanel == SplitFixedPanel.Panel2 ? (horizontal ? Panel2.Width : Panel2.Height) : (horizontal ? Panel1.Width : Panel1.Height); SplitterPositionChanged?.Invoke(this, EventArgs.Empty); SplitterMoved?.Invoke(this, EventArgs.Empty); };
            Size = new Size(400, 200);
            Arrange();
        }

        public SplitGroupPanel Panel1 { get; }
        public SplitGroupPanel Panel2 { get; }
        public event EventHandler SplitterPositionChanged;
        public event EventHandler SplitterMoved;
        /// <summary>
        /// Collapsed hides whichever panel is not fixed and ignores CollapsePanel in this stub,
        /// whereas DevExpress collapses the panel that CollapsePanel names.
        /// </summary>
        public bool Collapsed { get => panelVisibility != SplitPanelVisibility.Both; set => PanelVisibility = value ? (fixedPanel == SplitFixedPanel.Panel2 ? SplitPanelVisibility.Panel1 : SplitPanelVisibility.Panel2) : SplitPanelVisibility.Both; }
        public SplitFixedPanel CollapsePanel { get; set; }
        public bool IsSplitterFixed { get => !splitter.Enabled; set => splitter.Enabled = !value; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public DevExpress.LookAndFeel.UserLookAndFeel LookAndFeel { get; } = new DevExpress.LookAndFeel.UserLookAndFeel();
        public bool ShowSplitGlyph { get; set; }
        public int SplitterWidth { get => horizontal ? splitter.Width : splitter.Height; set { splitter.Width = value; splitter.Height = value; } }

        public bool Horizontal { get => horizontal; set { horizontal = value; Arrange(); } }
        public int SplitterPosition { get => splitterPosition; set { splitterPosition = value; Arrange(); SplitterPositionChanged?.Invoke(this, EventArgs.Empty); } }
        public SplitPanelVisibility PanelVisibility { get => panelVisibility; set { panelVisibility = value; Arrange(); } }
        public SplitFixedPanel FixedPanel { get => fixedPanel; set { fixedPanel = value; Arrange(); } }

        private void Arrange()
        {
            SuspendLayout();
            var fixedSide = fixedPanel == SplitFixedPanel.Panel2 ? Panel2 : Panel1;
            var fillSide = fixedSide == Panel1 ? Panel2 : Panel1;
            fixedSide.Dock = horizontal ? (fixedSide == Panel1 ? DockStyle.Left : DockStyle.Right) : (fixedSide == Panel1 ? DockStyle.Top : DockStyle.Bottom);
            fillSide.Dock = DockStyle.Fill;
            splitter.Dock = fixedSide.Dock;
            if (horizontal) fixedSide.Width = Math.Max(0, splitterPosition); else fixedSide.Height = Math.Max(0, splitterPosition);
            Panel1.Visible = panelVisibility != SplitPanelVisibility.Panel2;
            Panel2.Visible = panelVisibility != SplitPanelVisibility.Panel1;
            splitter.Visible = panelVisibility == SplitPanelVisibility.Both;
            // Docking order: the fill panel first in z-order, then splitter, then the fixed panel.
            Controls.SetChildIndex(fillSide, 0);
            Controls.SetChildIndex(splitter, 1);
            Controls.SetChildIndex(fixedSide, 2);
            ResumeLayout(true);
        }

        public void SetPanelCollapsed(bool collapsed) => Collapsed = collapsed;
        /// <summary>
        /// SwapPanels does nothing in this stub, unlike DevExpress, which exchanges the places of
        /// the two panels.
        /// </summary>
        public void SwapPanels() { }
        public void BeginInit() { SuspendLayout(); }
        public void EndInit() { Arrange(); ResumeLayout(true); }
    }

    /// <summary>A splitter resizing the docked control before it.</summary>
    public class SplitterControl : Splitter
    {
        public DevExpress.LookAndFeel.UserLookAndFeel LookAndFeel { get; } = new DevExpress.LookAndFeel.UserLookAndFeel();
        public bool ShowSplitGlyph { get; set; }
    }

    /// <summary>A thin horizontal or vertical line.</summary>
    public class SeparatorControl : Control, ISupportInitialize
    {
        void ISupportInitialize.BeginInit() => SuspendLayout();
        void ISupportInitialize.EndInit() => ResumeLayout();
        public SeparatorControl() { Size = new Size(100, 20); }
        public Orientation LineOrientation { get; set; }
        public Alignment LineAlignment { get; set; }
        public int LineThickness { get; set; } = 1;
        public Color LineColor { get; set; } = SystemColors.ControlDark;
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            using (var pen = new Pen(LineColor, LineThickness))
                if (LineOrientation == Orientation.Horizontal) e.Graphics.DrawLine(pen, Padding.Left, Height / 2, Width - Padding.Right, Height / 2);
                else e.Graphics.DrawLine(pen, Width / 2, Padding.Top, Width / 2, Height - Padding.Bottom);
        }
    }
}
