/*
 * Shows one comment in a fixed-size modal memo box, either for reading or for entry. The caller
 * sets Comment and ReadOnly before showing it and reads Comment back after an OK result.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace RenveFen.Client.Forms.Dialogs.Calculations
{
    /// <summary>
    /// Shows or takes the text of one review comment. With ReadOnly the text cannot be changed; otherwise OK needs
    /// some text, and the callers read Comment after OK.
    /// </summary>
    public class ReviewCommentText : XtraForm
    {
        private readonly MemoEdit memoComment;

        public ReviewCommentText()
        {
            Text = "Review Comment";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(460, 260);

            memoComment = new MemoEdit { Location = new Point(12, 12), Size = new Size(436, 196) };
            var btnOk = new SimpleButton { Text = "OK", Location = new Point(292, 222), Size = new Size(75, 26) };
            // OK has no DialogResult of its own, so the dialog closes only when btnOk_Click passes
            // its check.
            btnOk.Click += btnOk_Click;
            var btnCancel = new SimpleButton { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(373, 222), Size = new Size(75, 26) };
            Controls.AddRange(new Control[] { memoComment, btnOk, btnCancel });
            // Only Cancel is tied to a key (Esc); with no AcceptButton, OK is reached only by
            // clicking it.
            CancelButton = btnCancel;
        }

        public string Comment
        {
            get => memoComment.Text;
            set => memoComment.Text = value;
        }

        public bool ReadOnly
        {
            get => memoComment.Properties.ReadOnly;
            set => memoComment.Properties.ReadOnly = value;
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // A read-only view closes with OK even when empty. In edit mode, text of only spaces
            // or line breaks counts as empty, though Comment returns the text untrimmed.
            if (!ReadOnly && string.IsNullOrWhiteSpace(memoComment.Text))
            {
                XtraMessageBox.Show(this, "Please enter a comment.", Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
