/*
 * Lets the user pick an existing company, load its last tax period from the server, and fill a
 * grid of new companies that are then sent in one server post, together with the copied company
 * and its flag checkboxes. Load creates the NewCompanies binding list that the grid shows. The
 * select handler fills SelectedCompany, SelectedCompanyTaxYear and SelectedCompanyTaxPeriod, then
 * enables the grid. Both the new-row handler and the date handlers read that shared state. The
 * grid's layout item starts disabled, so rows are normally added only after a company is selected,
 * when SelectedCompanyTaxPeriod is no longer null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using System.ComponentModel;
using System.Xml.XPath;
using System.IO;
using RenveFen.Utilities;
using RenveFen.Data;
using RenveFen.Helpers.Objects;
using System.ComponentModel.DataAnnotations;

namespace RenveFen.Forms.Dialogs
{
    public partial class BulkCreateCalculations : XtraForm
    {
        /// <summary>
        /// First holds the selector's pick, then is replaced by a Company parsed from the server
        /// XML; the OK handler posts that parsed object with the checkbox values copied onto it.
        /// </summary>
        private Company SelectedCompany = null;
        private TaxYear SelectedCompanyTaxYear = null;
        private TaxPeriod SelectedCompanyTaxPeriod = null;
        private BindingList<CompanyInfo> NewCompanies = null;
        /// <summary>
        /// Defaults to false and changes only through checkEditGenerateITL_CheckStateChanged; it is
        /// posted as GenITLCalcs.
        /// </summary>
        private bool GenITL_RTLCalcs;

        public BulkCreateCalculations()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Checks the rows in grid order and stops at the first rule broken, throwing a
        /// ValidationException that btnOK_Click's handler reports while the dialog stays open. An
        /// empty list passes.
        /// </summary>
        private void ValidateCompanies()
        {
            try
            {
                List<string> CompaniesInGrid = new List<string>();
                foreach (CompanyInfo NCInfo in NewCompanies)
                {
                    if (string.IsNullOrEmpty(NCInfo.Name))
                    {
                        throw new ValidationException("All companies must have a name.");
                    }
                    if (string.IsNullOrEmpty(NCInfo.TaxPeriodDescription))
                    {
                        throw new ValidationException(NCInfo.Name + ": The tax period must have a description.");
                    }
                    // Names are compared in lower case, so "Acme" followed by "ACME" throws
                    // "Duplicate name: ACME". The empty-name check above runs first, so
                    // ToLowerInvariant never sees a null name.
                    if (CompaniesInGrid.Contains(NCInfo.Name.ToLowerInvariant()))
                    {
                        throw new ValidationException("Duplicate name: " + NCInfo.Name);
                    }
                    CompaniesInGrid.Add(NCInfo.Name.ToLowerInvariant());
                }
            }
            catch (Exception E)
            {
                throw;
            }
        }

        private void BulkCreateCalculations_Load(object sender, EventArgs e)
        {
            try
            {
                // Companies
                NewCompanies = new BindingList<CompanyInfo>();
                // Subscribed before binding, so every row the grid's new-item row creates comes
                // from NewCompanies_AddingNew with its defaults already filled in.
                NewCompanies.AddingNew += NewCompanies_AddingNew;
                gcCompanies.DataSource = NewCompanies;
            }
            catch (Exception E)
            {
                Program.HandleError(E);
            }
        }

        /// <summary>
        /// New rows take the header date as their end date, a "MMM yyyy" description built from
        /// that date, and the rate of the selected company's last tax period.
        /// </summary>
        private void NewCompanies_AddingNew(object sender, AddingNewEventArgs e)
        {
            try
            {
                DateTime EOM = dtTaxPeriodEnd.DateTime;
                e.NewObject = new CompanyInfo()
                {
                    TaxPeriodEnd = EOM,
                    TaxPeriodDescription = EOM.ToString("MMM yyyy"),
                    TaxPeriodRate = this.SelectedCompanyTaxPeriod.TaxRate
                };
            }
            catch (Exception E)
            {
                throw;
            }
        }

        private void btnSelectCompany_Click(object sender, EventArgs e)
        {
            try
            {
                // (1) Select a company to copy:
                RenveFen.Forms.Dialogs.General.CompanySelector CS = new General.CompanySelector();
                // On cancel, only the text, the OK button and the grid are reset. The earlier
                // company, tax year and period fields and the enabled layout items stay as they
                // were.
                if (CS.ShowDialog(this) != DialogResult.OK)
                {
                    this.txtCompany.Text = String.Empty;
                    this.btnOK.Enabled = false;
                    this.gcCompanies.Enabled = false;
                    return;
                }
                
                // (2) Get the last used tax period details to be used for the tax rate:
                this.SelectedCompany = CS.SelectedCompany;
                // The server returns XML as a string, which is wrapped in a StringReader so
                // XPathDocument can parse it.
                XPathDocument oXPathDocument = new XPathDocument(new StringReader(Helpers.Utils.ServerPostCall<string>("Company/GetCompanyLastTaxPeriodXML",
                        new Dictionary<string, object> { { "CompanyID", this.SelectedCompany.ID } })));
                XPathNavigator MainNavigator = oXPathDocument.CreateNavigator();

                // The tax year node is searched under the company node, and the tax period is
                // parsed from the tax year node, so the XML must nest in that order.
                this.SelectedCompany = new Company();
                XPathNavigator CompanyNavigator = MainNavigator.SelectSingleNode(this.SelectedCompany.XmlElementName);
                this.SelectedCompany.AssignFromXML(CompanyNavigator);

                this.SelectedCompanyTaxYear = new TaxYear();
                XPathNavigator TaxYearNavigator = CompanyNavigator.SelectSingleNode(this.SelectedCompanyTaxYear.XmlElementName);
                this.SelectedCompanyTaxYear.AssignFromXML(TaxYearNavigator);

                this.SelectedCompanyTaxPeriod = Utilities.Xml.XmlHelpers.ParseAndCreateFromXML<Data.TaxPeriod>(TaxYearNavigator);

                // (3) Show info in controls:
                this.lcTaxPeriodEnd.Enabled = true;
                this.lcConsolidation.Enabled = true;
                this.lcRoyalties.Enabled = true;
                this.lcDivision.Enabled = true;
                this.lcCBC.Enabled = true;
                this.lcForeign.Enabled = true;
                this.lcNewCompanies.Enabled = true;
                this.gcCompanies.Enabled = true;

                this.txtCompany.Text = this.SelectedCompany.Name;

                // (4) Set default tax period end date to the end of the tax year's first month:
                int Year = this.SelectedCompanyTaxYear.StartDate.Year;
                int Month = this.SelectedCompanyTaxYear.StartDate.Month + 1;
                if (Month > 12)
                {
                    Year += 1;
                    Month = 1;
                }
                DateTime NMD = new DateTime(Year, Month, 1);
                DateTime EOM = NMD.AddDays(-1);
                this.dtTaxPeriodEnd.EditValue = EOM;
                // Limits the date to the day after the tax year starts through the year's end. The
                // same bounds go to the grid's date editor so row dates stay in that year as well.
                this.dtTaxPeriodEnd.Properties.MinValue = this.SelectedCompanyTaxYear.StartDate.AddDays(1);
                this.dtTaxPeriodEnd.Properties.MaxValue = this.SelectedCompanyTaxYear.EndDate;

                this.repositoryItemDateEdit.MinValue = this.dtTaxPeriodEnd.Properties.MinValue;
                this.repositoryItemDateEdit.MaxValue = this.dtTaxPeriodEnd.Properties.MaxValue;

                // Preloaded from the server's copy of the company; btnOK_Click writes the checkbox
                // states back onto SelectedCompany before posting.
                this.chkConsolidation.Checked = this.SelectedCompany.IsForConsolidation;
                this.chkDivision.Checked = this.SelectedCompany.IsDivision;
                this.chkForeign.Checked = this.SelectedCompany.IsForeign;
                this.chkRoyalties.Checked = this.SelectedCompany.UseRoyalty;
                this.chkCBC.Checked = this.SelectedCompany.UseCBC;

                this.btnOK.Enabled = true;

                // Rows added before this selection get the new rate and end date, but their
                // descriptions are not rebuilt here.
                foreach (CompanyInfo CI in this.NewCompanies)
                {
                    // Existing rows take the rate from the tax period, as new rows do in the adding
                    // handler.
                    CI.TaxPeriodRate = this.SelectedCompanyTaxPeriod.TaxRate;
                    CI.TaxPeriodEnd = EOM;
                }
            }
            catch (Exception E)
            {
                Program.HandleError(E);
            }
        }

        /// <summary>
        /// Pushes the header date into every row's TaxPeriodEnd and leaves each row's description
        /// unchanged.
        /// </summary>
        private void dtTaxPeriodEnd_EditValueChanged(object sender, EventArgs e)
        {
            try
            {
                foreach (CompanyInfo CI in NewCompanies)
                    CI.TaxPeriodEnd = this.dtTaxPeriodEnd.DateTime;
            }
            catch (Exception E)
            {
                Program.HandleError(E);
            }
        }

        /// <summary>
        /// When a row's end date is edited, it snaps to the last day of that month and the
        /// description is rebuilt to match. A date in month 6 becomes day 1 of month 7 minus one
        /// day, which is day 30 of month 6. A date in month 12 moves through month 1 of the next
        /// year.
        /// </summary>
        private void gvCompanies_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            try
            {
                GridView Sender = (sender as GridView);
                // Matches on the column's Name, so renaming grcTPEndDate in the designer would
                // silently stop this handler from working.
                if (e.Column.Name == "grcTPEndDate")
                {
                    CompanyInfo CI = (Sender.GetRow(e.RowHandle) as CompanyInfo);
                    DateTime EOM = CI.TaxPeriodEnd;
                    int Year = EOM.Year;
                    int Month = EOM.Month + 1;
                    if (Month == 13)
                    {
                        Year += 1;
                        Month = 1;
                    }
                    DateTime NMD = new DateTime(Year, Month, 1);
                    EOM = NMD.AddDays(-1);
                    CI.TaxPeriodEnd = EOM;
                    string Description = CI.TaxPeriodEnd.ToString("MMM yyyy");
                    CI.TaxPeriodDescription = Description;
                }
            }
            catch (Exception E)
            {
                Program.HandleError(E);
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Runs in this order: validate, confirm (No is the default button), then the blocking wait
        /// operation that copies the flags, posts and refreshes. The dialog returns OK only after
        /// StartBlockingWaitOperation returns. A validation failure or a declined confirmation
        /// leaves the dialog open.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                ValidateCompanies();
                if (XtraMessageBox.Show(this, "Are you sure that you want to go ahead with creation of these companies using these options?",
                    "Confirm Company Creation", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                    return;

                Form ParentForm = this;
                WaitOperationManager.Instance.StartBlockingWaitOperation(ParentForm, null, (WaitOperationManager.BlockingWaitOperationController controller) => 
                {
                    SelectedCompany.IsForConsolidation = chkConsolidation.Checked;
                    SelectedCompany.IsDivision = chkDivision.Checked;
                    SelectedCompany.IsForeign = chkForeign.Checked;
                    SelectedCompany.UseRoyalty = chkRoyalties.Checked;
                    SelectedCompany.UseCBC = chkCBC.Checked;

                    LockInfo LI = Helpers.Utils.CreateLockInfo(Guid.Empty, "Companies", 1, "BulkNewCo", true);

                    // Copy selected company into the number of created companies:
                    Helpers.Utils.ServerPostCall<string>("Company/AddCompaniesAndCalculations",
                                                new Dictionary<string, object>
                                                {
                                                    { "Company", SelectedCompany },
                                                    { "NewCompanies", NewCompanies.ToList() },
                                                    { "GenITLCalcs", GenITL_RTLCalcs },
                                                    { "LockInfo", LI },
                                                });

                    // Refresh data:
                    RefreshData RD = new RefreshData("NewCompany-BulkCreate");
                    RD.Add("COMPANY-UPDATED");
                    Program.DoRefresh(RD);
                });
                this.DialogResult = System.Windows.Forms.DialogResult.OK;
                this.Close();
            }
            catch (Exception E)
            {
                Program.HandleError(E);
            }
        }

        /// <summary>
        /// Keeps GenITL_RTLCalcs in step with the checkbox, because the OK handler reads the field
        /// rather than the control.
        /// </summary>
        private void checkEditGenerateITL_CheckStateChanged(object sender, EventArgs e)
        {
            try
            {
                GenITL_RTLCalcs = checkEditGenerateITL.Checked;

            }
            catch (Exception E)
            {
                throw;
            }
        }
    }
}
