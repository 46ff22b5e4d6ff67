using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace RenveFen.Client.Forms
{
    /// <summary>
    /// Shows the raw body of a server reply the client could not read (UnknownRequestException), so the user can see
    /// what the server actually sent. Opened modally by Program.HandleError before the normal error message.
    /// </summary>
    public class frmServerResponsePreview : XtraForm
    {
        private readonly MemoEdit meContent;
        private readonly SimpleButton btnClose;

        public frmServerResponsePreview()
        {
            meContent = new MemoEdit { Dock = DockStyle.Fill };
            meContent.Properties.ReadOnly = true;
            meContent.Properties.ScrollBars = ScrollBars.Both;
            meContent.Properties.WordWrap = false;
            meContent.Font = new Font(FontFamily.GenericMonospace, 9F);

            btnClose = new SimpleButton { Text = "Close", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };

            Controls.Add(meContent);
            Controls.Add(btnClose);
            AcceptButton = btnClose;
            CancelButton = btnClose;
            ClientSize = new Size(800, 500);
            StartPosition = FormStartPosition.CenterParent;
            Text = "Server Response";
            IconOptions.Icon = Program.ApplicationIcon;
        }

        /// <summary>
        /// Puts the server's reply into the viewer as received.
        /// </summary>
        public void ShowContent(string content)
        {
            meContent.Text = content ?? string.Empty;
        }
    }
}
