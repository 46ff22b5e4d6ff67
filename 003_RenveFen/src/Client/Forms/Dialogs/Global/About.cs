/*
 * Shows a fixed-size about box with the product name and the version of the running client
 * assembly; its single button closes it.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace RenveFen.Client.Forms.Dialogs.Global
{
    /// <summary>
    /// The Help > About dialog: product name and client version.
    /// </summary>
    public class About : XtraForm
    {
        public About()
        {
            Text = "About RenveFen";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(360, 130);

            Version version = Assembly.GetExecutingAssembly().GetName().Version;
            var lblInfo = new Label
            {
                AutoSize = false,
                Location = new Point(12, 12),
                Size = new Size(336, 70),
                Text = "RenveFen" + Environment.NewLine + Environment.NewLine +
                       "Version " + version.ToString(3)
            };
            var btnOk = new SimpleButton { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(273, 92), Size = new Size(75, 26) };
            Controls.Add(lblInfo);
            Controls.Add(btnOk);
            AcceptButton = btnOk;
            // One button serves as both accept and cancel, so Enter and Esc both close the box
            // with the OK result it carries.
            CancelButton = btnOk;
        }
    }
}
