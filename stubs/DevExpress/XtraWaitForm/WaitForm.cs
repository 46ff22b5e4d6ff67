// Stand-in for the DevExpress WinForms library (DevExpress.XtraWaitForm), written from the project's callers.
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Animation;
using DevExpress.XtraEditors;

namespace DevExpress.XtraWaitForm
{
    public enum ShowFormOnTopMode { Default, ObsoleteAboveParent, AboveParent, AboveAll }

    /// <summary>A panel showing an animated wait indicator with a caption and a description.</summary>
    public class ProgressPanel : Control
    {
        private readonly Timer timer = new Timer { Interval = 80 };
        private int frame;
        private string caption = "Please Wait", description = "Loading ...";

        public ProgressPanel()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.SupportsTransparentBackColor, true);
            timer.Tick += (s, e) => { frame = (frame + 1) % 12; Invalidate(); };
            Size = new Size(246, 66);
        }

        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public AppearanceObject AppearanceCaption { get; } = new AppearanceObject();
        public AppearanceObject AppearanceDescription { get; } = new AppearanceObject();
        public IStyleController StyleController { get; set; }
        /// <summary>
        /// ContentAlignment and LineAnimationElementType are stored but OnPaint ignores them,
        /// always drawing the indicator at the left with the text beside it, whereas DevExpress
        /// uses ContentAlignment to place the content.
        /// </summary>
        public ContentAlignment ContentAlignment { get; set; } = ContentAlignment.MiddleLeft;
        public LineAnimationElementType LineAnimationElementType { get; set; }
        public bool ShowCaption { get; set; } = true;
        public bool ShowDescription { get; set; } = true;
        public string Caption { get => caption; set { caption = value; Invalidate(); } }
        public string Description { get => description; set { description = value; Invalidate(); } }
        public int AnimationToTextDistance { get; set; } = 8;

        protected override void OnVisibleChanged(EventArgs e) { base.OnVisibleChanged(e); timer.Enabled = Visible; }
        protected override void OnHandleCreated(EventArgs e) { base.OnHandleCreated(e); timer.Enabled = Visible; }
        protected override void Dispose(bool disposing) { if (disposing) timer.Dispose(); base.Dispose(disposing); }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var g = e.Graphics;
            if (!Appearance.BackColor.IsEmpty && Appearance.BackColor != Color.Transparent) using (var b = new SolidBrush(Appearance.BackColor)) g.FillRectangle(b, ClientRectangle);
            var fore = Appearance.ForeColor.IsEmpty ? ForeColor : Appearance.ForeColor;
            // Spinner: twelve dots, the current one darkest.
            var d = Math.Min(32, Height - 8);
            var cx = 4 + d / 2; var cy = Height / 2;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            for (int i = 0; i < 12; i++)
            {
                var angle = i * Math.PI / 6;
                var alpha = 40 + ((i - frame + 12) % 12) * 18;
                using (var b = new SolidBrush(Color.FromArgb(Math.Min(255, alpha), fore)))
                    g.FillEllipse(b, (float)(cx + Math.Cos(angle) * d / 2.6 - 2.5), (float)(cy + Math.Sin(angle) * d / 2.6 - 2.5), 5, 5);
            }
            var textRect = new Rectangle(cx + d / 2 + AnimationToTextDistance, 0, Math.Max(0, Width - (cx + d / 2 + AnimationToTextDistance)), Height);
            var flags = TextFormatFlags.WordBreak | TextFormatFlags.Left;
            var captionFont = AppearanceCaption.Font ?? new Font(Font.FontFamily, Font.Size + 2);
            var descFont = AppearanceDescription.Font ?? Font;
            var ch = ShowCaption ? TextRenderer.MeasureText(caption ?? "", captionFont, textRect.Size, flags).Height : 0;
            var dh = ShowDescription ? TextRenderer.MeasureText(description ?? "", descFont, textRect.Size, flags).Height : 0;
            var y = textRect.Y + (textRect.Height - ch - dh) / 2;
            if (ShowCaption) TextRenderer.DrawText(g, caption ?? "", captionFont, new Rectangle(textRect.X, y, textRect.Width, ch), AppearanceCaption.ForeColor.IsEmpty ? fore : AppearanceCaption.ForeColor, flags);
            if (ShowDescription) TextRenderer.DrawText(g, description ?? "", descFont, new Rectangle(textRect.X, y + ch, textRect.Width, dh), AppearanceDescription.ForeColor.IsEmpty ? fore : AppearanceDescription.ForeColor, flags);
        }
    }

    /// <summary>The base of wait forms shown by SplashScreenManager. Commands sent to the manager reach ProcessCommand on the form's thread.</summary>
    public class WaitForm : XtraForm
    {
        public WaitForm()
        {
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
        }

        public ShowFormOnTopMode ShowOnTopMode { get; set; }

        public virtual void SetCaption(string caption) { foreach (var panel in Panels()) panel.Caption = caption; }
        public virtual void SetDescription(string description) { foreach (var panel in Panels()) panel.Description = description; }
        public virtual void ProcessCommand(Enum cmd, object arg) { }

        protected override bool ShowWithoutActivation => true;

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // This stub makes AboveParent topmost over every window, the same as AboveAll, whereas
            // in DevExpress AboveParent keeps the form above its parent only.
            TopMost = ShowOnTopMode == ShowFormOnTopMode.AboveAll || ShowOnTopMode == ShowFormOnTopMode.AboveParent;
        }

        private System.Collections.Generic.IEnumerable<ProgressPanel> Panels()
        {
            var stack = new System.Collections.Generic.Stack<Control>();
            stack.Push(this);
            while (stack.Count > 0)
            {
                var c = stack.Pop();
                if (c is ProgressPanel p) yield return p;
                foreach (Control child in c.Controls) stack.Push(child);
            }
        }
    }
}
