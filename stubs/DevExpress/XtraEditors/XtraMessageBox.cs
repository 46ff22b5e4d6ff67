// Stand-in for the DevExpress WinForms library (DevExpress.XtraEditors.XtraMessageBox), written from the project's callers.
using System.Windows.Forms;

namespace DevExpress.XtraEditors
{
    /// <summary>Message box with the DevExpress call shapes; shown through the WinForms MessageBox.</summary>
    public static class XtraMessageBox
    {
        /// <summary>
        /// Stored only: no Show overload here reads AllowHtmlText or SmartTextWrap, so text is
        /// never HTML-formatted or re-wrapped. DevExpress uses both to format the text of its
        /// message box.
        /// </summary>
        public static bool AllowHtmlText { get; set; }
        public static bool SmartTextWrap { get; set; }

        /// <summary>
        /// Each of these overloads shows the Windows system MessageBox, where DevExpress shows its
        /// own skinned form.
        /// </summary>
        public static DialogResult Show(string text) => MessageBox.Show(text);
        public static DialogResult Show(string text, string caption) => MessageBox.Show(text, caption);
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons) => MessageBox.Show(text, caption, buttons);
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon) => MessageBox.Show(text, caption, buttons, icon);
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton) => MessageBox.Show(text, caption, buttons, icon, defaultButton);
        public static DialogResult Show(IWin32Window owner, string text) => MessageBox.Show(owner, text);
        public static DialogResult Show(IWin32Window owner, string text, string caption) => MessageBox.Show(owner, text, caption);
        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons) => MessageBox.Show(owner, text, caption, buttons);
        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon) => MessageBox.Show(owner, text, caption, buttons, icon);
        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton) => MessageBox.Show(owner, text, caption, buttons, icon, defaultButton);
        /// <summary>
        /// The lookAndFeel argument is dropped here, while DevExpress skins the box with it.
        /// </summary>
        public static DialogResult Show(DevExpress.LookAndFeel.UserLookAndFeel lookAndFeel, IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon) => MessageBox.Show(owner, text, caption, buttons, icon);
        public static DialogResult Show(XtraMessageBoxArgs args) => args == null ? DialogResult.None : new XtraMessageBoxForm(args).ShowMessageBoxDialog();

        public static System.Threading.Tasks.Task<DialogResult> ShowAsync(string text) => System.Threading.Tasks.Task.FromResult(Show(text));
        public static System.Threading.Tasks.Task<DialogResult> ShowAsync(IWin32Window owner, string text) => System.Threading.Tasks.Task.FromResult(Show(owner, text));
        public static System.Threading.Tasks.Task<DialogResult> ShowAsync(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon) => System.Threading.Tasks.Task.FromResult(Show(owner, text, caption, buttons, icon));
    }

    public enum MessageBeepSound { None, Default, Information, Warning, Error, Question }

    public class AutoCloseOptions
    {
        /// <summary>Milliseconds until the box closes with its default button; 0 means never.</summary>
        public int Delay { get; set; }
        public bool ShowTimerOnDefaultButton { get; set; }
    }

    public class MessageImageOptions
    {
        public MessageBoxIcon MessageBoxIcon { get; set; }
        public System.Drawing.Image Image { get; set; }
    }

    public class XtraMessageBoxArgs
    {
        public XtraMessageBoxArgs() { }
        public XtraMessageBoxArgs(IWin32Window owner, string text, string caption) { Owner = owner; Text = text; Caption = caption; }
        public XtraMessageBoxArgs(DevExpress.LookAndFeel.UserLookAndFeel lookAndFeel, IWin32Window owner, string text, string caption, DialogResult[] buttons, System.Drawing.Icon icon, int defaultButtonIndex, DevExpress.Utils.DefaultBoolean allowHtmlText, MessageBeepSound messageBeepSound)
        {
            // lookAndFeel, allowHtmlText and messageBeepSound are ignored in this stub. DevExpress
            // applies them, including playing the chosen beep.
            Owner = owner; Text = text; Caption = caption; Buttons = buttons ?? new DialogResult[0]; Icon = icon; DefaultButtonIndex = defaultButtonIndex;
        }
        public IWin32Window Owner { get; set; }
        public string Text { get; set; }
        public string Caption { get; set; }
        public DialogResult[] Buttons { get; set; } = new DialogResult[0];
        public System.Drawing.Icon Icon { get; set; }
        public int DefaultButtonIndex { get; set; }
        public object ImageOptions { get; } = new MessageImageOptions();
        public AutoCloseOptions AutoCloseOptions { get; set; } = new AutoCloseOptions();
    }

    /// <summary>The dialog behind XtraMessageBox.Show(args): one button per result, default button and optional auto-close countdown.</summary>
    internal class XtraMessageBoxForm : Form
    {
        private readonly XtraMessageBoxArgs args;
        private Button defaultButton;
        private string defaultCaption;
        private int remaining;
        private Timer timer;

        public XtraMessageBoxForm(XtraMessageBoxArgs args)
        {
            this.args = args;
            Text = args.Caption ?? string.Empty;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = args.Owner != null ? FormStartPosition.CenterParent : FormStartPosition.CenterScreen;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            var layout = new TableLayoutPanel { AutoSize = true, ColumnCount = 2, Dock = DockStyle.Fill, Padding = new Padding(12) };
            var icon = (args.ImageOptions as MessageImageOptions)?.MessageBoxIcon ?? MessageBoxIcon.None;
            var systemIcon = IconFor(icon) ?? args.Icon;
            if (systemIcon != null) layout.Controls.Add(new PictureBox { Image = systemIcon.ToBitmap(), SizeMode = PictureBoxSizeMode.AutoSize, Margin = new Padding(0, 0, 12, 0) }, 0, 0);
            layout.Controls.Add(new Label { Text = args.Text ?? string.Empty, AutoSize = true, MaximumSize = new System.Drawing.Size(500, 0) }, 1, 0);
            var buttons = new FlowLayoutPanel { AutoSize = true, FlowDirection = FlowDirection.RightToLeft, Dock = DockStyle.Fill };
            var results = args.Buttons != null && args.Buttons.Length > 0 ? args.Buttons : new[] { DialogResult.OK };
            for (int i = results.Length - 1; i >= 0; i--)
            {
                var button = new Button { Text = results[i].ToString(), DialogResult = results[i], AutoSize = true };
                buttons.Controls.Add(button);
                if (i == args.DefaultButtonIndex) defaultButton = button;
                if (results[i] == DialogResult.Cancel || results[i] == DialogResult.No) CancelButton = button;
            }
            layout.Controls.Add(buttons, 0, 1);
            layout.SetColumnSpan(buttons, 2);
            Controls.Add(layout);
            if (defaultButton != null) { AcceptButton = defaultButton; ActiveControl = defaultButton; }
        }

        private static System.Drawing.Icon IconFor(MessageBoxIcon icon)
        {
            switch (icon)
            {
                case MessageBoxIcon.Asterisk: return System.Drawing.SystemIcons.Information;
                case MessageBoxIcon.Error: return System.Drawing.SystemIcons.Error;
                case MessageBoxIcon.Exclamation: return System.Drawing.SystemIcons.Warning;
                case MessageBoxIcon.Question: return System.Drawing.SystemIcons.Question;
                default: return null;
            }
        }

        public DialogResult ShowMessageBoxDialog()
        {
            var delay = args.AutoCloseOptions?.Delay ?? 0;
            if (delay > 0 && defaultButton != null)
            {
                // The countdown runs in whole seconds, rounded up, while DevExpress times Delay in
                // milliseconds. For example, a Delay of 1500 gives (1500 + 999) / 1000 = 2 ticks,
                // so the box closes after about 2000 ms rather than 1500.
                remaining = (delay + 999) / 1000;
                defaultCaption = defaultButton.Text;
                UpdateCountdown();
                timer = new Timer { Interval = 1000 };
                timer.Tick += (s, e) =>
                {
                    remaining--;
                    if (remaining <= 0) { timer.Stop(); DialogResult = defaultButton.DialogResult; Close(); }
                    else UpdateCountdown();
                };
                timer.Start();
            }
            try { return args.Owner != null ? ShowDialog(args.Owner) : ShowDialog(); }
            finally { timer?.Dispose(); Dispose(); }
        }

        private void UpdateCountdown()
        {
            if (args.AutoCloseOptions.ShowTimerOnDefaultButton) defaultButton.Text = $"{defaultCaption} ({remaining})";
        }
    }
}
