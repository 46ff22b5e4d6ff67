// Stand-in for the DevExpress WinForms library (XtraDialog, XtraInputBox, XtraOpenFileDialog and friends), written from the project's callers.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace DevExpress.XtraEditors
{
    public class XtraDialogForm : XtraForm { }

    public class XtraDialogShowingEventArgs : EventArgs
    {
        internal XtraDialogShowingEventArgs(XtraDialogForm form, Dictionary<DialogResult, SimpleButton> buttons) { Form = form; Buttons = buttons; }
        public XtraDialogForm Form { get; }
        public Dictionary<DialogResult, SimpleButton> Buttons { get; }
    }

    public class XtraDialogArgs
    {
        public XtraDialogArgs() { }
        public XtraDialogArgs(IWin32Window owner, Control content, string caption) { Owner = owner; Content = content; Caption = caption; }
        public XtraDialogArgs(IWin32Window owner, Control content, string caption, DialogResult[] buttons) : this(owner, content, caption) { Buttons = buttons; }
        public XtraDialogArgs(IWin32Window owner, Control content, string caption, DialogResult[] buttons, int defaultButtonIndex) : this(owner, content, caption, buttons) { DefaultButtonIndex = defaultButtonIndex; }
        public IWin32Window Owner { get; set; }
        public Control Content { get; set; }
        public string Caption { get; set; }
        public DialogResult[] Buttons { get; set; } = { DialogResult.OK, DialogResult.Cancel };
        public int DefaultButtonIndex { get; set; }
        public event EventHandler<XtraDialogShowingEventArgs> Showing;
        internal void RaiseShowing(XtraDialogShowingEventArgs e) => Showing?.Invoke(this, e);
    }

    /// <summary>Shows a control in a modal dialog with a row of buttons.</summary>
    public static class XtraDialog
    {
        public static DialogResult Show(Control content, string caption) => Show(new XtraDialogArgs(null, content, caption));
        public static DialogResult Show(Control content, string caption, MessageBoxButtons buttons) => Show(new XtraDialogArgs(null, content, caption, ResultsFor(buttons)));
        public static DialogResult Show(IWin32Window owner, Control content, string caption) => Show(new XtraDialogArgs(owner, content, caption));
        public static DialogResult Show(IWin32Window owner, Control content, string caption, MessageBoxButtons buttons) => Show(new XtraDialogArgs(owner, content, caption, ResultsFor(buttons)));
        public static Task<DialogResult> ShowAsync(XtraDialogArgs args) => Task.FromResult(Show(args));

        public static DialogResult Show(XtraDialogArgs args)
        {
            using (var form = new XtraDialogForm { Text = args.Caption ?? string.Empty, StartPosition = args.Owner != null ? FormStartPosition.CenterParent : FormStartPosition.CenterScreen, ShowInTaskbar = false, MinimizeBox = false, MaximizeBox = false })
            {
                var content = args.Content;
                var bar = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true, Padding = new Padding(6) };
                var buttons = new Dictionary<DialogResult, SimpleButton>();
                var results = args.Buttons ?? new DialogResult[0];
                for (int i = 0; i < results.Length; i++)
                {
                    var b = new SimpleButton { Text = results[i].ToString(), DialogResult = results[i], AutoSize = true };
                    buttons[results[i]] = b;
                    bar.Controls.Add(b);
                    if (i == args.DefaultButtonIndex) form.AcceptButton = b;
                    if (results[i] == DialogResult.Cancel) form.CancelButton = b;
                }
                if (form.AcceptButton == null && buttons.TryGetValue(DialogResult.OK, out var ok)) form.AcceptButton = ok;
                if (content != null)
                {
                    form.ClientSize = new Size(Math.Max(content.Width, 200) + 12, content.Height + 12 + bar.GetPreferredSize(Size.Empty).Height);
                    content.Dock = DockStyle.Fill;
                    form.Controls.Add(content);
                }
                form.Controls.Add(bar);
                args.RaiseShowing(new XtraDialogShowingEventArgs(form, buttons));
                var result = args.Owner != null ? form.ShowDialog(args.Owner) : form.ShowDialog();
                form.Controls.Remove(content);
                return result;
            }
        }

        private static DialogResult[] ResultsFor(MessageBoxButtons buttons)
        {
            switch (buttons)
            {
                case MessageBoxButtons.OKCancel: return new[] { DialogResult.OK, DialogResult.Cancel };
                case MessageBoxButtons.YesNo: return new[] { DialogResult.Yes, DialogResult.No };
                case MessageBoxButtons.YesNoCancel: return new[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel };
                case MessageBoxButtons.RetryCancel: return new[] { DialogResult.Retry, DialogResult.Cancel };
                case MessageBoxButtons.AbortRetryIgnore: return new[] { DialogResult.Abort, DialogResult.Retry, DialogResult.Ignore };
                default: return new[] { DialogResult.OK };
            }
        }
    }

    public class XtraInputBoxArgs
    {
        public XtraInputBoxArgs() { }
        /// <summary>Prompt and caption for an owner's input box; the editor is a text box the caller may fill in.</summary>
        public XtraInputBoxArgs(IWin32Window owner, string prompt, string caption, object defaultResponse) { Owner = owner; Prompt = prompt; Caption = caption; DefaultResponse = defaultResponse; Editor = new TextEdit(); }
        public IWin32Window Owner { get; set; }
        public string Caption { get; set; }
        public string Prompt { get; set; }
        public object DefaultResponse { get; set; }
        public BaseEdit Editor { get; set; }
        public DialogResult[] DefaultButtons { get; set; } = { DialogResult.OK, DialogResult.Cancel };
    }

    /// <summary>Asks for one value: a prompt above an editor (a text box unless Editor is given), with OK and Cancel.</summary>
    public static class XtraInputBox
    {
        public static string Show(string prompt, string title, string defaultResponse) => Show(null, prompt, title, defaultResponse);

        public static string Show(IWin32Window owner, string prompt, string title, string defaultResponse)
        {
            var result = Show(new XtraInputBoxArgs { Owner = owner, Prompt = prompt, Caption = title, DefaultResponse = defaultResponse });
            return result == null ? string.Empty : Convert.ToString(result);
        }

        /// <summary>Returns the editor's value after OK, or null after Cancel.</summary>
        public static object Show(XtraInputBoxArgs args)
        {
            var editor = args.Editor ?? new TextEdit();
            if (args.DefaultResponse != null || args.Editor == null) editor.EditValue = args.DefaultResponse;
            using (var form = new XtraForm { Text = args.Caption ?? string.Empty, FormBorderStyle = FormBorderStyle.FixedDialog, MinimizeBox = false, MaximizeBox = false, ShowInTaskbar = false, StartPosition = args.Owner != null ? FormStartPosition.CenterParent : FormStartPosition.CenterScreen, ClientSize = new Size(380, 120) })
            {
                var label = new Label { Text = args.Prompt ?? string.Empty, Location = new Point(12, 10), AutoSize = true, MaximumSize = new Size(356, 0) };
                form.Controls.Add(label);
                editor.Location = new Point(12, label.Bottom + 8);
                editor.Width = 356;
                form.Controls.Add(editor);
                var ok = new SimpleButton { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(212, editor.Bottom + 12) };
                var cancel = new SimpleButton { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(293, editor.Bottom + 12) };
                form.Controls.Add(ok);
                form.Controls.Add(cancel);
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                form.ClientSize = new Size(380, ok.Bottom + 12);
                form.Shown += (s, e) => editor.Focus();
                var result = args.Owner != null ? form.ShowDialog(args.Owner) : form.ShowDialog();
                form.Controls.Remove(editor);
                return result == DialogResult.OK ? editor.EditValue : null;
            }
        }
    }

    /// <summary>File and folder dialogs with the DevExpress names, shown through the WinForms common dialogs.</summary>
    public class XtraOpenFileDialog : System.ComponentModel.Component { private readonly OpenFileDialog dialog = new OpenFileDialog(); public XtraOpenFileDialog() { } public XtraOpenFileDialog(System.ComponentModel.IContainer container) { container?.Add(this); }
        public string Title { get => dialog.Title; set => dialog.Title = value; }
        /// <summary>
        /// Stored only: nothing in this stub reads it. DevExpress uses it to give its dialog the
        /// owner form's icon.
        /// </summary>
        public bool UseParentFormIcon { get; set; }
        public string Filter { get => dialog.Filter; set => dialog.Filter = value; }
        public int FilterIndex { get => dialog.FilterIndex; set => dialog.FilterIndex = value; }
        public string FileName { get => dialog.FileName; set => dialog.FileName = value; }
        public string[] FileNames => dialog.FileNames;
        public string InitialDirectory { get => dialog.InitialDirectory; set => dialog.InitialDirectory = value; }
        public bool Multiselect { get => dialog.Multiselect; set => dialog.Multiselect = value; }
        public bool CheckFileExists { get => dialog.CheckFileExists; set => dialog.CheckFileExists = value; }
        public bool RestoreDirectory { get => dialog.RestoreDirectory; set => dialog.RestoreDirectory = value; }
        public string DefaultExt { get => dialog.DefaultExt; set => dialog.DefaultExt = value; }
        /// <summary>
        /// Opens the Windows common open-file dialog through OpenFileDialog, not the skinned dialog
        /// that DevExpress draws itself. The save and folder dialogs below do the same with their
        /// WinForms counterparts.
        /// </summary>
        public DialogResult ShowDialog() => dialog.ShowDialog();
        public DialogResult ShowDialog(IWin32Window owner) => dialog.ShowDialog(owner);
        protected override void Dispose(bool disposing) { if (disposing) dialog.Dispose(); base.Dispose(disposing); }
    }

    public class XtraSaveFileDialog : System.ComponentModel.Component { private readonly SaveFileDialog dialog = new SaveFileDialog(); public XtraSaveFileDialog() { } public XtraSaveFileDialog(System.ComponentModel.IContainer container) { container?.Add(this); }
        public string Title { get => dialog.Title; set => dialog.Title = value; }
        public string Filter { get => dialog.Filter; set => dialog.Filter = value; }
        public int FilterIndex { get => dialog.FilterIndex; set => dialog.FilterIndex = value; }
        public string FileName { get => dialog.FileName; set => dialog.FileName = value; }
        public string InitialDirectory { get => dialog.InitialDirectory; set => dialog.InitialDirectory = value; }
        public bool OverwritePrompt { get => dialog.OverwritePrompt; set => dialog.OverwritePrompt = value; }
        public bool RestoreDirectory { get => dialog.RestoreDirectory; set => dialog.RestoreDirectory = value; }
        public string DefaultExt { get => dialog.DefaultExt; set => dialog.DefaultExt = value; }
        public DialogResult ShowDialog() => dialog.ShowDialog();
        public DialogResult ShowDialog(IWin32Window owner) => dialog.ShowDialog(owner);
        protected override void Dispose(bool disposing) { if (disposing) dialog.Dispose(); base.Dispose(disposing); }
    }

    public class XtraFolderBrowserDialog : System.ComponentModel.Component { private readonly FolderBrowserDialog dialog = new FolderBrowserDialog(); public XtraFolderBrowserDialog() { } public XtraFolderBrowserDialog(System.ComponentModel.IContainer container) { container?.Add(this); }
        /// <summary>
        /// Title and Description both read and write the single Description of the WinForms dialog,
        /// so setting one replaces the other. DevExpress keeps them as separate texts.
        /// </summary>
        public string Title { get => dialog.Description; set => dialog.Description = value; }
        public string Description { get => dialog.Description; set => dialog.Description = value; }
        public string SelectedPath { get => dialog.SelectedPath; set => dialog.SelectedPath = value; }
        public bool ShowNewFolderButton { get => dialog.ShowNewFolderButton; set => dialog.ShowNewFolderButton = value; }
        public DialogResult ShowDialog() => dialog.ShowDialog();
        public DialogResult ShowDialog(IWin32Window owner) => dialog.ShowDialog(owner);
        protected override void Dispose(bool disposing) { if (disposing) dialog.Dispose(); base.Dispose(disposing); }
    }

}

namespace DevExpress.XtraDialogs { internal static class XtraDialogsNamespace { } }
namespace DevExpress.XtraDialogs.Native { internal static class XtraDialogsNativeNamespace { } }
