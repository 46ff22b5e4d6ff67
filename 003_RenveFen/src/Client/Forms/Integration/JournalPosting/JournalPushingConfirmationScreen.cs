using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace RenveFen.Client.Forms.Integration.JournalPosting
{
    /// <summary>
    /// Shows what is about to be pushed before any request is made: the URL, the number of journals, the request
    /// bodies and, when there are any, the validation problems found. OK pushes; Cancel pushes nothing.
    /// </summary>
    public class JournalPushingConfirmationScreen : XtraForm
    {
        public JournalPushingConfirmationScreen(string postingUrl, string body, IEnumerable<object> journals, List<string> validationErrors)
        {
            Text = "Confirm Journal Push";
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            ClientSize = new Size(720, 520);

            var hasErrors = validationErrors != null && validationErrors.Count > 0;
            var lblSummary = new Label
            {
                Text = $"{journals?.Count() ?? 0} journal(s) will be posted to {postingUrl}." + (hasErrors ? "  Problems were found (see below); you may still push." : string.Empty),
                Location = new Point(12, 12),
                Size = new Size(696, 34),
                ForeColor = hasErrors ? Color.DarkRed : SystemColors.ControlText
            };
            var memo = new MemoEdit
            {
                Location = new Point(12, 50),
                Size = new Size(696, 420),
                Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                Text = (hasErrors ? "Problems:\r\n" + string.Join("\r\n", validationErrors) + "\r\n\r\n" : string.Empty) + "Request bodies:\r\n" + body
            };
            memo.Properties.ReadOnly = true;
            var btnOk = new SimpleButton { Text = "Push", DialogResult = DialogResult.OK, Location = new Point(552, 482), Size = new Size(75, 26), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
            var btnCancel = new SimpleButton { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(633, 482), Size = new Size(75, 26), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
            Controls.AddRange(new Control[] { lblSummary, memo, btnOk, btnCancel });
            AcceptButton = btnOk;
            CancelButton = btnCancel;
        }
    }
}
