// Stand-in for the DevExpress WinForms library (XtraForm, XtraUserControl), written from the project's callers.
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;

namespace DevExpress.XtraEditors
{
    public class BaseFormIconOptions
    {
        private readonly Form form;
        internal BaseFormIconOptions(Form form) { this.form = form; }
        public Icon Icon { get => form.Icon; set => form.Icon = value; }
        public Image Image { get; set; }
        public DevExpress.Utils.Svg.SvgImage SvgImage { get; set; }
        public bool ShowIcon { get => form.ShowIcon; set => form.ShowIcon = value; }
    }

    /// <summary>The DevExpress form: a WinForms Form with look-and-feel and appearance settings.</summary>
    public class XtraForm : Form
    {
        public XtraForm() { IconOptions = new BaseFormIconOptions(this); }
        public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public BaseFormIconOptions IconOptions { get; }
        public bool AllowFormSkin { get; set; } = true;
        public bool AllowMdiBar { get; set; }
        public bool ShowMdiChildCaptionInParentTitle { get; set; }
        public FormBorderEffect FormBorderEffect { get; set; }
        public bool IsMdiChildManagerEnabled { get; set; }

        private string htmlText;
        /// <summary>A caption with HTML tags; the title bar shows its text without the tags.</summary>
        public string HtmlText
        {
            get => htmlText;
            set { htmlText = value; Text = System.Text.RegularExpressions.Regex.Replace(value ?? string.Empty, "<[^>]*>", string.Empty); }
        }
    }

    /// <summary>The DevExpress user control: a WinForms UserControl with look-and-feel and appearance settings.</summary>
    public class XtraUserControl : UserControl
    {
        public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();
        public AppearanceObject Appearance { get; } = new AppearanceObject();
    }
}
