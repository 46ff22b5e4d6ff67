using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.XPath;
using DevExpress.XtraEditors;
using RenveFen.Client.Helpers;
using RenveFen.Data;

namespace RenveFen.Client.Forms.Dialogs.Calculations
{
    /// <summary>
    /// Picks the company to clone a workbook and mappings from: the companies of the signed-in user's active groups
    /// (Company/GetApprovedCompanyListXML), each listed once, without SourceCompanyID itself. After OK the caller reads
    /// SelectedCompany.
    /// </summary>
    public class ApprovedCompanySelector : XtraForm
    {
        private readonly ListBoxControl lbCompanies;

        public ApprovedCompanySelector()
        {
            Text = "Select Company";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(360, 380);

            lbCompanies = new ListBoxControl { Location = new Point(12, 12), Size = new Size(336, 316) };
            // Double-clicking runs the same check as OK, so a double-click with nothing selected
            // shows the message.
            lbCompanies.DoubleClick += btnOk_Click;
            var btnOk = new SimpleButton { Text = "OK", Location = new Point(192, 342), Size = new Size(75, 26) };
            btnOk.Click += btnOk_Click;
            var btnCancel = new SimpleButton { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(273, 342), Size = new Size(75, 26) };
            Controls.AddRange(new Control[] { lbCompanies, btnOk, btnCancel });
            AcceptButton = btnOk;
            CancelButton = btnCancel;
            // The list is built on Load, so SourceCompanyID must be set before the dialog is
            // shown.
            Load += ApprovedCompanySelector_Load;
        }

        /// <summary>The company being cloned into; it is not offered.</summary>
        public int SourceCompanyID { get; set; }

        public Company SelectedCompany { get; private set; }

        private void ApprovedCompanySelector_Load(object sender, EventArgs e)
        {
            try
            {
                var xml = Utils.ServerPostCall<string>("Company/GetApprovedCompanyListXML", new Dictionary<string, object> { { "CurrentUserID", Program.CurrentUser.ID } });
                // A null reply is read as an empty document, giving an empty list instead of an
                // exception.
                var navigator = new XPathDocument(new StringReader(xml ?? "<contents/>")).CreateNavigator();
                // A missing or non-numeric ID becomes 0. When an ID repeats, its first entry is
                // kept. The list is ordered by name.
                var companies = navigator.Select("contents/company").Cast<XPathNavigator>()
                                         .Select(row => new Company
                                         {
                                             ID = int.TryParse(row.SelectSingleNode("ID")?.Value, out var id) ? id : 0,
                                             Name = row.SelectSingleNode("Name")?.Value
                                         })
                                         .Where(c => c.ID != SourceCompanyID)
                                         .GroupBy(c => c.ID).Select(g => g.First())
                                         .OrderBy(c => c.Name)
                                         .ToList();
                lbCompanies.Items.Clear();
                foreach (var company in companies)
                    lbCompanies.Items.Add(company);
            }
            catch (Exception ex)
            {
                // On failure the list stays empty, and OK then only shows the selection message.
                Program.HandleError(ex);
            }
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // Rejects both no selection and anything that is not a Company.
            if (!(lbCompanies.SelectedItem is Company company))
            {
                XtraMessageBox.Show(this, "Please select a company.", Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            SelectedCompany = company;
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
