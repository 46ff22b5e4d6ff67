/*
 * Lists companies from the server in a modal form, sorted by name, and returns the chosen one. The
 * list is fetched in the Load handler, so nothing is requested until the form is shown. OK, Enter
 * and double-click all go through one handler, which requires a selection before setting
 * SelectedCompany and closing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using RenveFen.Client.Helpers;
using RenveFen.Data;

namespace RenveFen.Client.Forms.Dialogs.General
{
    /// <summary>
    /// Lets the user pick one company from the server's company list (Company/GetCompanyListWithOutXML). A positive
    /// company id leaves that company out of the list (a company is not picked for itself). After OK the callers
    /// read SelectedCompany.
    /// </summary>
    public class CompanySelector : XtraForm
    {
        private readonly int _excludedCompanyId;
        private readonly ListBoxControl lbCompanies;

        /// <summary>
        /// Passes 0, so the filter drops only a company whose ID is 0.
        /// </summary>
        public CompanySelector() : this(0)
        {
        }

        public CompanySelector(int excludedCompanyId)
        {
            _excludedCompanyId = excludedCompanyId;
            Text = "Select Company";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(360, 380);

            lbCompanies = new ListBoxControl { Location = new Point(12, 12), Size = new Size(336, 316) };
            // A double-click on an empty spot, with nothing selected, shows the same warning as
            // OK.
            lbCompanies.DoubleClick += btnOk_Click;
            var btnOk = new SimpleButton { Text = "OK", Location = new Point(192, 342), Size = new Size(75, 26) };
            btnOk.Click += btnOk_Click;
            var btnCancel = new SimpleButton { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(273, 342), Size = new Size(75, 26) };
            Controls.AddRange(new Control[] { lbCompanies, btnOk, btnCancel });
            AcceptButton = btnOk;
            CancelButton = btnCancel;
            Load += CompanySelector_Load;
        }

        public Company SelectedCompany { get; private set; }

        private void CompanySelector_Load(object sender, EventArgs e)
        {
            try
            {
                // A null reply is treated as an empty list, so the filter and sort always have a
                // list to work on.
                var companies = Utils.ServerPostCall<List<Company>>("Company/GetCompanyListWithOutXML", null) ?? new List<Company>();
                lbCompanies.DataSource = companies.Where(c => c.ID != _excludedCompanyId).OrderBy(c => c.Name).ToList();
            }
            catch (Exception ex)
            {
                // When the call fails, the error is reported and the form stays open with an empty
                // list; OK then only warns.
                Program.HandleError(ex);
            }
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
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
