/*
 * Builds its layout in code and, when constructed, shows the licence the main form already holds.
 * A click posts the trimmed key to the server and shows whatever comes back, whether or not it is
 * accepted. Only an accepted result replaces the main form's licence, and that happens before
 * Licenced fires. Any exception during the update goes to Program.HandleError, so the page stays
 * open.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using RenveFen.Client.Helpers;
using RenveFen.Client.UserControls.Base;
using RenveFen.Logic.Licencing;

namespace RenveFen.Client.UserControls
{
    /// <summary>
    /// Licencing page: shows the state of the server's licence and lets an administrator enter a new licence key.
    /// The key is checked and stored by the server (Access/UpdateLicence); only a licence the server accepts as valid
    /// and not past its grace period raises Licenced.
    /// </summary>
    public class LicencingControl : RefreshControl
    {
        private readonly LabelControl lblStatus;
        private readonly MemoEdit meLicenceKey;
        private readonly SimpleButton btnUpdateLicence;

        /// <summary>
        /// Raised after the server accepted a new licence.
        /// </summary>
        public event Action<EventArgs> Licenced;

        public override string Title => "Licencing";

        public LicencingControl()
        {
            lblStatus = new LabelControl
            {
                Dock = DockStyle.Top,
                AutoSizeMode = LabelAutoSizeMode.Vertical,
                Padding = new Padding(8)
            };
            var lblKey = new LabelControl { Dock = DockStyle.Top, Text = "Licence key:", Padding = new Padding(8, 8, 8, 2) };
            meLicenceKey = new MemoEdit { Dock = DockStyle.Fill };
            btnUpdateLicence = new SimpleButton { Dock = DockStyle.Bottom, Text = "Update Licence", Height = 30 };
            btnUpdateLicence.Click += btnUpdateLicence_Click;

            // Docking is laid out from the last-added control back to the first. The button
            // therefore takes the bottom edge, the status label and key label stack at the top,
            // and the memo, added first, fills what is left; changing this order changes the
            // layout.
            Controls.Add(meLicenceKey);
            Controls.Add(lblKey);
            Controls.Add(lblStatus);
            Controls.Add(btnUpdateLicence);

            // With no main form the null-conditional passes null, so the page shows the no-licence
            // text rather than failing.
            ShowLicence(Program.MainTCForm?._licence);
        }

        public override bool CanBringToFront(Dictionary<string, string> matchList)
        {
            // Also accepts a request whose RequestedWindowType is "Licencing", so such a request
            // can reuse this page; a null match list counts only when the base accepts it.
            return base.CanBringToFront(matchList) ||
                   (matchList != null && matchList.TryGetValue("RequestedWindowType", out var windowType) && windowType == "Licencing");
        }

        private void ShowLicence(LicenceInfoDto licence)
        {
            if (licence == null)
            {
                lblStatus.Text = "No licence key has been entered, or the licence key is invalid.";
                return;
            }
            // The expiry date is written as day, full month name and four-digit year in the
            // current culture. At most one extra line is added: an error message hides any
            // warning.
            var text = $"Licenced to: {licence.LicencedTo}{Environment.NewLine}Expiry date: {licence.ExpiryDate:dd MMMM yyyy}";
            if (!string.IsNullOrWhiteSpace(licence.LicenceErrorMessage))
                text += Environment.NewLine + licence.LicenceErrorMessage;
            else if (!string.IsNullOrWhiteSpace(licence.LicenceWarningMessage))
                text += Environment.NewLine + licence.LicenceWarningMessage;
            lblStatus.Text = text;
        }

        private void btnUpdateLicence_Click(object sender, EventArgs e)
        {
            try
            {
                var licenceKey = meLicenceKey.Text.Trim();
                // Because the text was trimmed, a key of only spaces or line breaks is treated as
                // empty and nothing is sent.
                if (licenceKey.Length == 0)
                {
                    XtraMessageBox.Show(this, "Enter the licence key.", "Licencing", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                var licence = Utils.ServerPostCall<LicenceInfoDto>("Access/UpdateLicence", new Dictionary<string, object> { { "LicenceKey", licenceKey } });
                // The status is updated before the acceptance check, so a rejected licence still
                // shows its details and error text.
                ShowLicence(licence);
                // There are three ways to be rejected: no result, an error message, or an expired
                // grace period. In each case the main form keeps its previous licence.
                if (licence == null || !string.IsNullOrWhiteSpace(licence.LicenceErrorMessage) || licence.IsGraceExpired)
                {
                    XtraMessageBox.Show(this, licence?.LicenceErrorMessage ?? "The licence key was not accepted.", "Licencing", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                // The licence is stored before Licenced is raised, so handlers already see the new
                // licence on the main form.
                Program.MainTCForm._licence = licence;
                Licenced?.Invoke(EventArgs.Empty);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }
    }
}
