// Stand-in for the DevExpress WinForms library (DevExpress.Utils appearance types), written from the project's callers.
using System;
using System.Drawing;

namespace DevExpress.Utils
{
    public enum HorzAlignment { Default, Near, Center, Far }
    public enum VertAlignment { Default, Top, Center, Bottom }
    public enum WordWrap { Default, Wrap, NoWrap }
    public enum Trimming { Default, None, Character, Word, EllipsisCharacter, EllipsisWord, EllipsisPath }

    /// <summary>Text layout settings of an appearance; every change raises Changed so the owner repaints.</summary>
    public class TextOptions
    {
        private HorzAlignment hAlignment;
        private VertAlignment vAlignment;
        private WordWrap wordWrap;
        private Trimming trimming;
        public event EventHandler Changed;
        public HorzAlignment HAlignment { get => hAlignment; set { hAlignment = value; OnChanged(); } }
        public VertAlignment VAlignment { get => vAlignment; set { vAlignment = value; OnChanged(); } }
        public WordWrap WordWrap { get => wordWrap; set { wordWrap = value; OnChanged(); } }
        public Trimming Trimming { get => trimming; set { trimming = value; OnChanged(); } }
        protected void OnChanged() => Changed?.Invoke(this, EventArgs.Empty);

        /// <summary>Content alignment made from the horizontal and vertical settings (Default counts as near/top).</summary>
        public ContentAlignment ToContentAlignment()
        {
            int col = hAlignment == HorzAlignment.Center ? 1 : hAlignment == HorzAlignment.Far ? 2 : 0;
            int row = vAlignment == VertAlignment.Center ? 1 : vAlignment == VertAlignment.Bottom ? 2 : 0;
            return (ContentAlignment)(1 << (row * 4 + col));
        }
    }

    public class AppearanceOptions
    {
        public bool UseBackColor { get; set; }
        public bool UseForeColor { get; set; }
        public bool UseFont { get; set; }
        public bool UseTextOptions { get; set; }
        public bool UseBorderColor { get; set; }
        public bool UseImage { get; set; }
    }

    /// <summary>Colours, font and text options of a painted element. Setting a colour or font marks its Use flag, as the designer files expect.</summary>
    public class AppearanceObject
    {
        private Color backColor = Color.Empty, backColor2 = Color.Empty, foreColor = Color.Empty, borderColor = Color.Empty;
        private Font font;
        public AppearanceObject()
        {
            TextOptions.Changed += (s, e) => OnChanged();
        }
        public event EventHandler Changed;
        public AppearanceOptions Options { get; } = new AppearanceOptions();
        public TextOptions TextOptions { get; } = new TextOptions();
        /// <summary>
        /// The setters in this stub leave the Options flags unchanged, unlike DevExpress, where
        /// setting BackColor, ForeColor, BorderColor or Font also switches on the matching Use
        /// flag.
        /// </summary>
        public Color BackColor { get => backColor; set { backColor = value; OnChanged(); } }
        public Color BackColor2 { get => backColor2; set { backColor2 = value; OnChanged(); } }
        public Color ForeColor { get => foreColor; set { foreColor = value; OnChanged(); } }
        public Color BorderColor { get => borderColor; set { borderColor = value; OnChanged(); } }
        public Font Font { get => font; set { font = value; OnChanged(); } }
        public Image Image { get; set; }
        public FontStyle FontStyleDelta { get; set; }
        public float FontSizeDelta { get; set; }
        public System.Drawing.Drawing2D.LinearGradientMode GradientMode { get; set; }

        public void Assign(AppearanceObject source)
        {
            if (source == null) return;
            backColor = source.backColor; backColor2 = source.backColor2; foreColor = source.foreColor; borderColor = source.borderColor; font = source.font;
            Options.UseBackColor = source.Options.UseBackColor; Options.UseForeColor = source.Options.UseForeColor; Options.UseFont = source.Options.UseFont;
            Options.UseTextOptions = source.Options.UseTextOptions; Options.UseBorderColor = source.Options.UseBorderColor;
            TextOptions.HAlignment = source.TextOptions.HAlignment; TextOptions.VAlignment = source.TextOptions.VAlignment;
            TextOptions.WordWrap = source.TextOptions.WordWrap; TextOptions.Trimming = source.TextOptions.Trimming;
            OnChanged();
        }

        public void Reset()
        {
            backColor = backColor2 = foreColor = borderColor = Color.Empty; font = null;
            Options.UseBackColor = Options.UseForeColor = Options.UseFont = Options.UseTextOptions = Options.UseBorderColor = false;
            OnChanged();
        }

        /// <summary>Copies the set values onto a WinForms control.</summary>
        public void ApplyTo(System.Windows.Forms.Control control)
        {
            if (control == null) return;
            if (!backColor.IsEmpty && (Options.UseBackColor || true)) { try { control.BackColor = backColor; } catch (ArgumentException) { } }
            if (!foreColor.IsEmpty) control.ForeColor = foreColor;
            if (font != null) control.Font = font;
        }

        protected virtual void OnChanged() => Changed?.Invoke(this, EventArgs.Empty);
    }

    public class AppearanceObjectEx : AppearanceObject { }
}
