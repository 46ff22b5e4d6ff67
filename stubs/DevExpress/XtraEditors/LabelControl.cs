// Stand-in for the DevExpress WinForms library (LabelControl), written from the project's callers.
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraEditors
{
    public enum LabelAutoSizeMode { Default, None, Horizontal, Vertical }
    public enum LabelLineStyle { Default, Solid, Dash, Dot }
    public enum LineLocation { Default, Top, Bottom, Left, Right, Center }
    public enum LabelLineOrientation { Default, Horizontal, Vertical }
    public enum Alignment { Default, Near, Center, Far }
    public enum FormBorderEffect { Default, None, Shadow, Glow }
    public enum ImageAlignToText { None, LeftTop, LeftCenter, LeftBottom, RightTop, RightCenter, RightBottom, TopLeft, TopCenter, TopRight, BottomLeft, BottomCenter, BottomRight }

    public class LabelControlImageOptions
    {
        private readonly LabelControl owner;
        private Image image;
        private int imageIndex = -1;
        private object images;
        internal LabelControlImageOptions(LabelControl owner) { this.owner = owner; }
        public Image Image { get => image; set { image = value; owner.Image = value; } }
        public object Images { get => images; set { images = value; Apply(); } }
        public int ImageIndex { get => imageIndex; set { imageIndex = value; Apply(); } }
        public ContentAlignment Alignment { get => owner.ImageAlign; set => owner.ImageAlign = value; }
        public DevExpress.Utils.Svg.SvgImage SvgImage { get; set; }
        public Size SvgImageSize { get; set; }
        public int PaddingLeft { get; set; }
        private void Apply()
        {
            if (images is ImageList list && imageIndex >= 0 && imageIndex < list.Images.Count) owner.Image = list.Images[imageIndex];
            else if (images is ImageCollection collection && imageIndex >= 0 && imageIndex < collection.Images.Count) owner.Image = collection.Images[imageIndex];
        }
    }

    /// <summary>A label whose Appearance drives colours, font, alignment and wrapping.</summary>
    public class LabelControl : Label
    {
        private LabelAutoSizeMode autoSizeMode = LabelAutoSizeMode.Default;

        public LabelControl()
        {
            base.AutoSize = true;
            ImageOptions = new LabelControlImageOptions(this);
            Appearance.Changed += (s, e) => ApplyAppearance();
        }

        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public AppearanceObject AppearanceDisabled { get; } = new AppearanceObject();
        public AppearanceObject AppearanceHovered { get; } = new AppearanceObject();
        public LabelControlImageOptions ImageOptions { get; }
        public IStyleController StyleController { get; set; }
        public DevExpress.LookAndFeel.UserLookAndFeel LookAndFeel { get; } = new DevExpress.LookAndFeel.UserLookAndFeel();
        /// <summary>
        /// Ignored in this stub. In DevExpress, true makes the label render tags such as &lt;b&gt;
        /// in its text.
        /// </summary>
        public bool AllowHtmlString { get; set; }
        public bool ShowToolTips { get; set; } = true;
        public ToolTipIconType ToolTipIconType { get; set; }
        public string ToolTip { get; set; }
        public System.Drawing.Drawing2D.DashStyle LineStyle { get; set; }
        public LineLocation LineLocation { get; set; }
        public LabelLineOrientation LineOrientation { get; set; }
        /// <summary>
        /// Nothing is drawn in this stub. In DevExpress, LineVisible draws a line along the label.
        /// </summary>
        public bool LineVisible { get; set; }
        public ImageAlignToText ImageAlignToText { get; set; }
        public int IndentBetweenImageAndText { get; set; }

        /// <summary>Vertical keeps the width and grows downward (wrapping), Horizontal grows to the text, None keeps the size.</summary>
        public new LabelAutoSizeMode AutoSizeMode
        {
            get => autoSizeMode;
            set
            {
                autoSizeMode = value;
                base.AutoSize = value == LabelAutoSizeMode.Default || value == LabelAutoSizeMode.Horizontal;
                if (value == LabelAutoSizeMode.Vertical) FitHeight();
            }
        }

        protected override void OnTextChanged(EventArgs e) { base.OnTextChanged(e); if (autoSizeMode == LabelAutoSizeMode.Vertical) FitHeight(); }
        protected override void OnResize(EventArgs e) { base.OnResize(e); if (autoSizeMode == LabelAutoSizeMode.Vertical) FitHeight(); }

        public override Size GetPreferredSize(Size proposedSize)
        {
            if (autoSizeMode != LabelAutoSizeMode.Vertical) return base.GetPreferredSize(proposedSize);
            var width = proposedSize.Width > 0 ? proposedSize.Width : Width;
            var size = TextRenderer.MeasureText(Text ?? string.Empty, Font, new Size(Math.Max(1, width), int.MaxValue), TextFormatFlags.WordBreak);
            return new Size(width, size.Height + Padding.Vertical);
        }

        private bool fitting;
        private void FitHeight()
        {
            if (fitting || Width <= 0) return;
            fitting = true;
            try { Height = GetPreferredSize(new Size(Width, 0)).Height; } finally { fitting = false; }
        }

        private void ApplyAppearance()
        {
            if (!Appearance.BackColor.IsEmpty) BackColor = Appearance.BackColor;
            if (!Appearance.ForeColor.IsEmpty) ForeColor = Appearance.ForeColor;
            if (Appearance.Font != null) Font = Appearance.Font;
            if (Appearance.Image != null) Image = Appearance.Image;
            if (Appearance.TextOptions.HAlignment != HorzAlignment.Default || Appearance.TextOptions.VAlignment != VertAlignment.Default)
                TextAlign = Appearance.TextOptions.ToContentAlignment();
        }
    }
}
