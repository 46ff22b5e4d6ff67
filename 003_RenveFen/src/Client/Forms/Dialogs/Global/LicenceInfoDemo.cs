using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using RenveFen.Logic.Licencing;

namespace RenveFen.Client.Forms.Dialogs.Global
{
    /// <summary>
    /// Read-only view of the licence the main form last fetched from the server (Access/GetLicence): who it is
    /// licenced to, when it expires, any warning, and the used/total count of each counted feature.
    /// </summary>
    public class LicenceInfoDemo : XtraForm
    {
        public LicenceInfoDemo()
        {
            var licence = Program.MainTCForm?._licence;

            var meInfo = new MemoEdit { Dock = DockStyle.Fill };
            meInfo.Properties.ReadOnly = true;
            meInfo.Text = Describe(licence);
            var btnClose = new SimpleButton { Text = "Close", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };

            Controls.Add(meInfo);
            Controls.Add(btnClose);
            AcceptButton = btnClose;
            CancelButton = btnClose;
            ClientSize = new Size(460, 320);
            StartPosition = FormStartPosition.CenterParent;
            Text = "Licence Information";
            IconOptions.Icon = Program.ApplicationIcon;
        }

        private static string Describe(LicenceInfoDto licence)
        {
            if (licence == null)
                return "No licence key has been entered, or the licence key is invalid.";

            var lines = new System.Collections.Generic.List<string>
            {
                $"Licenced to: {licence.LicencedTo}",
                $"Expiry date: {licence.ExpiryDate:dd MMMM yyyy}",
                $"Grace expiry date: {licence.GraceExpiryDate:dd MMMM yyyy}"
            };
            if (!string.IsNullOrWhiteSpace(licence.LicenceErrorMessage))
                lines.Add(licence.LicenceErrorMessage);
            else if (!string.IsNullOrWhiteSpace(licence.LicenceWarningMessage))
                lines.Add(licence.LicenceWarningMessage);
            if (licence.LicenceCounts != null)
            {
                lines.Add(string.Empty);
                lines.AddRange(licence.LicenceCounts.Select(count => $"{count.Name}: {count.UsedLicenceCount} of {count.TotalLicenceCount} used ({count.AvailableLicenceCount} available)"));
            }
            return string.Join(Environment.NewLine, lines);
        }
    }
}
