/*
 * Lets the user pick a calculation type, then a company, then one approved calculation, and after
 * a confirmation dialog asks the server to roll that calculation back or reopen it. Choosing a
 * type runs one of the two load methods, which rebind the company lookup and set the two type
 * flags. Closing the company lookup reads those flags to fill cmbCalcYears with either tax periods
 * or tax returns. Closing that lookup turns the action button on only when a matching row is
 * picked. The button handler reads the same flags, the stored CompanyID and the picked row to
 * build the server request, sends an application-wide refresh and closes the form. Each step
 * resets the button, so the user has to repeat the later steps whenever an earlier choice changes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraLayout;
using RenveFen.Client.Forms.Base;
using RenveFen.Data;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Objects;
using DevExpress.XtraGrid.Columns;

namespace RenveFen.Client.Forms.Dialogs.General
{
    public partial class EditApprovedCalculationForm : AutoCloseBaseForm
    {
        //--- Trace adapter object --- /
        private static readonly LoggerAdapter t =
            LogManagerAdapter.GetLogger(typeof(EditApprovedCalculationForm));

        #region Data

        /// <summary>
        /// Rows built from the tax periods of the chosen company. A new list replaces this one on
        /// each accrual company pick and is bound as the data source of cmbCalcYears.
        /// </summary>
        public List<BoundTaxPeriodDetails> boundTaxPeriods = new List<BoundTaxPeriodDetails>();
        /// <summary>
        /// Rows built from the server's tax return calculations for the chosen company. A new list
        /// replaces this one on each tax return company pick and is bound as the data source of
        /// cmbCalcYears.
        /// </summary>
        public List<BoundTaxReturnDetails> boundTaxReturn = new List<BoundTaxReturnDetails>();
        /// <summary>
        /// Copied from the picked lookup row when a company is chosen. It is public and stays empty
        /// until a row is picked.
        /// </summary>
        public string SelectedCompanyName = string.Empty;

        #endregion

        #region Classes
        /// <summary>
        /// Item placed in cmbCalcTypeSelector. ID 1 selects the accrual path and any other ID
        /// selects the tax return path.
        /// </summary>
        public class CalculationType
        {
            public int ID { get; set; }
            public string Name { get; set; }

            /// <summary>
            /// Returning Name makes the combo box list the readable name of each item instead of
            /// the type name.
            /// </summary>
            public override string ToString()
            {
                return Name;
            }
        }

        /// <summary>
        /// Flat row for the company lookup. Its property names are the strings given as
        /// DisplayMember and ValueMember, so renaming a property breaks the binding without a
        /// compile error.
        /// </summary>
        public class BoundCompany
        {
            public int CompanyID { get; set; }
            public string CompanyName { get; set; }
        }
        /// <summary>
        /// Row for one accrual tax period. taxPeriodId is the lookup's value member, and it is sent
        /// as TaxPeriodID in the rollback request.
        /// </summary>
        public class BoundTaxPeriodDetails
        {
            public int taxPeriodId { get; set; }
            public string Description { get; set; }

            public DateTime StartDate { get; set; }

            public DateTime EndDate { get; set; }
        }

        /// <summary>
        /// Row for one tax return calculation. taxReturnId is the lookup's value member, and it
        /// becomes TaxReturnID in the edit request.
        /// </summary>
        public class BoundTaxReturnDetails
        {
            public int taxReturnId { get; set; }
            public string Description { get; set; }

            public DateTime StartDate { get; set; }

            public DateTime EndDate { get; set; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// A positive toMatchLocalCompanyId narrows the accrual company list on the server. Zero,
        /// the default, or any negative value asks for the list without a parameter.
        /// </summary>
        public EditApprovedCalculationForm(int toMatchLocalCompanyId = 0)
        {
            _toMatchLocalCompanyId = toMatchLocalCompanyId;

            // Errors while building the controls are reported with medium severity instead of
            // thrown, so the caller can still receive a form whose controls are only partly set
            // up.
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                //-- Trace object call, calling error handling utility --//

                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Both the getter and the setter run inside a level-3 trace scope around the
        /// selectedCompany field.
        /// </summary>
        public Company SelectedCompany
        {
            get //--- Trace Get Access ---//
            {
                using (t.TraceMethodL3())
                {
                    return selectedCompany;
                }
            }
            private set
            {
                using (t.TraceMethodL3(value))
                {
                    selectedCompany = value;
                }
            }
        }
        #endregion //-- end - Properties --//

        #region Methods

        private Company selectedCompany;
        List<Company> ThisCompanies;
        /// <summary>
        /// Set once by the constructor and read only when the accrual company list is loaded.
        /// </summary>
        readonly int _toMatchLocalCompanyId;
        /// <summary>
        /// The two load methods always set AccrualCalculationType and TaxReturnCalculationType to
        /// opposite values. Before any type is chosen, both are false, and the company and button
        /// handlers then do nothing type-specific.
        /// </summary>
        private bool AccrualCalculationType;
        private bool TaxReturnCalculationType;
        /// <summary>
        /// Set when a company row is picked. It is used as the company id in the accrual rollback
        /// request and its lock info.
        /// </summary>
        private int CompanyID;

        /// <summary>
        /// Loads the company list for the tax return path and switches the form into tax return
        /// mode. It also disables the action button until a calculation is picked again.
        /// </summary>
        public void LoadTaxReturnApprovalCalculation(int CurrentCompanyID)
        {
            using (t.TraceMethodL1(CurrentCompanyID))
            {
                try
                {
                    // Source, value, columns and members are cleared first, so the previous type's
                    // list and selection are gone before the new list is bound.
                    cmbCompanySelector.Properties.DataSource = null;
                    cmbCompanySelector.EditValue = null;
                    cmbCompanySelector.Properties.View.Columns.Clear();
                    cmbCompanySelector.Properties.DisplayMember = String.Empty;
                    cmbCompanySelector.Properties.ValueMember = String.Empty;

                    TaxReturnCalculationType = true;
                    AccrualCalculationType = false;

                    // Gets the companies for the tax return path from the server. CurrentCompanyID
                    // is sent under the key CompanyID.
                    List<Company> Comps = Utils.ServerPostCall<List<Company>>("Global/GetAllListOfCompanyWithTAxRetrun",
                            new Dictionary<string, object> { { "CompanyID", CurrentCompanyID } });

                    // Each Company is copied into a BoundCompany row, so the lookup works only
                    // with the id and the name.
                    List<BoundCompany> boundCompanys = new List<BoundCompany>();
                    foreach (Company c in Comps)
                    {
                        var foundRow = new BoundCompany()
                        {
                            CompanyID = c.ID,
                            CompanyName = c.Name,
                        };
                        boundCompanys.Add(foundRow);
                    }

                    cmbCompanySelector.Properties.DataSource = boundCompanys;
                    cmbCompanySelector.Properties.DisplayMember = "CompanyName";
                    cmbCompanySelector.Properties.ValueMember = "CompanyID";

                    this.cmbCompanySelector.Properties.View.Columns.Clear();
                    // A single visible name column, shown without headers, makes the popup a plain
                    // list of names.
                    this.cmbCompanySelector.Properties.View.Columns.AddVisible("CompanyName", "Company Name");

                    this.cmbCompanySelector.Properties.TextEditStyle =
                        DevExpress.XtraEditors.Controls.TextEditStyles.Standard;
                    this.cmbCompanySelector.Properties.AutoComplete = false;

                    this.cmbCompanySelector.Properties.View.OptionsView.ShowColumnHeaders = false;

                    // With Contains, the auto filter matches typed text anywhere in a name, not
                    // only at its start.
                    foreach (DevExpress.XtraGrid.Columns.GridColumn c in cmbCompanySelector.Properties.View.Columns)
                    {
                        c.OptionsFilter.AutoFilterCondition = DevExpress.XtraGrid.Columns.AutoFilterCondition.Contains;
                    }
                    // A new company list makes any earlier calculation choice void, so the action
                    // stays off until a new calculation is picked.
                    sbOpenCalculation.Enabled = false;
                }
                catch (Exception)
                {
                    // Rethrows unchanged, so the exception and its stack trace reach the caller
                    // after the trace scope ends.
                    throw;
                }
            }
        }
        /// <summary>
        /// Loads the company list for the accrual path and sets the form to accrual mode. It resets
        /// the lookup the same way as the tax return loader.
        /// </summary>
        public void LoadAccrualApprovedCalcDetails()
        {
            using (t.TraceMethodL1())
            {
                try
                {
                    cmbCompanySelector.Properties.DataSource = null;
                    cmbCompanySelector.EditValue = null;
                    cmbCompanySelector.Properties.View.Columns.Clear();
                    cmbCompanySelector.Properties.DisplayMember = String.Empty;
                    cmbCompanySelector.Properties.ValueMember = String.Empty;

                    TaxReturnCalculationType = false;
                    AccrualCalculationType = true;

                    Dictionary<string, object> p = null;
                    // Only a positive id adds the localCompanyId parameter. Otherwise p stays null
                    // and the server call carries no parameters.
                    if (_toMatchLocalCompanyId > 0)
                    {
                        p = new Dictionary<string, object>
                        {
                            { "localCompanyId", _toMatchLocalCompanyId }
                        };
                    }
                    List<Company> Companies =
                        Utils.ServerPostCall<List<Company>>("Company/GetCompanyListWithOutXML", p);

                    List<BoundCompany> boundCompanys = new List<BoundCompany>();
                    foreach (Company c in Companies)
                    {
                        var foundRow = new BoundCompany()
                        {
                            CompanyID = c.ID,
                            CompanyName = c.Name,
                        };
                        boundCompanys.Add(foundRow);
                    }

                    // The lookup shows CompanyName and stores CompanyID as its value. These
                    // strings must match the BoundCompany property names exactly.
                    cmbCompanySelector.Properties.DataSource = boundCompanys;
                    cmbCompanySelector.Properties.DisplayMember = "CompanyName";
                    cmbCompanySelector.Properties.ValueMember = "CompanyID";

                    this.cmbCompanySelector.Properties.View.Columns.Clear();
                    this.cmbCompanySelector.Properties.View.Columns.AddVisible("CompanyName", "Company Name");

                    this.cmbCompanySelector.Properties.TextEditStyle =
                        DevExpress.XtraEditors.Controls.TextEditStyles.Standard;
                    this.cmbCompanySelector.Properties.AutoComplete = false;

                    this.cmbCompanySelector.Properties.View.OptionsView.ShowColumnHeaders = false;

                    foreach (DevExpress.XtraGrid.Columns.GridColumn c in cmbCompanySelector.Properties.View.Columns)
                    {
                        c.OptionsFilter.AutoFilterCondition = DevExpress.XtraGrid.Columns.AutoFilterCondition.Contains;
                    }
                    // The action button is disabled for the same reason as in the tax return
                    // loader: the old calculation choice no longer applies.
                    sbOpenCalculation.Enabled = false;
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }
        #endregion
        #region Events

        /// <summary>
        /// Fills the type selector with its two fixed choices, ID 1 for accrual and ID 2 for tax
        /// return, and leaves the calculation row disabled until a company is chosen.
        /// </summary>
        private void EditApprovedCalculationForm_Load(object sender, EventArgs e)
        {
            using (t.TraceMethodL2(sender, e))
            {
                try
                {
                    cmbCalcTypeSelector.Properties.Items.Add(new CalculationType() { ID = 1, Name = "Accrual Calculation" });
                    cmbCalcTypeSelector.Properties.Items.Add(new CalculationType() { ID = 2, Name = "Tax Return Calculation" });

                    cmbTaxReturn.Text = "Calculation:";
                    cmbCalcYears.Text = "";

                    // Disabling the layout item keeps cmbCalcYears out of reach until a type and a
                    // company have been chosen.
                    cmbTaxReturn.Enabled = false;
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Reloads the company lookup for the newly chosen type and puts the calculation row and
        /// the action button back to their starting state.
        /// </summary>
        private void cmbCalcTypeSelector_SelectedIndexChanged(object sender, EventArgs e)
        {
            using (t.TraceMethodL2(sender, e))
            {
                try
                {
                    // The pattern test skips the whole body when no CalculationType is selected,
                    // so clearing the selection changes nothing.
                    if (cmbCalcTypeSelector.SelectedItem is CalculationType selected)
                    {
                        int SelectedID = selected.ID;
                        // ID 1 loads the accrual companies. Every other ID, which here can only be
                        // 2, goes to the tax return loader.
                        if (SelectedID == 1)
                        {
                            LoadAccrualApprovedCalcDetails();
                        }
                        else
                        {
                            LoadTaxReturnApprovalCalculation(SelectedID);
                        }

                        // After any type change the calculation row is disabled and relabelled,
                        // and its text is cleared. Its data source is left in place until the next
                        // company pick replaces it.
                        cmbTaxReturn.Enabled = false;
                        cmbTaxReturn.Text = "Calculation:";
                        cmbCalcYears.Text = "";
                        sbOpenCalculation.Enabled = false;
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            using (t.TraceMethodL2(sender, e))
            {
                try
                {
                    // Closes without sending anything to the server.
                    Close();
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        private void cmbCompanySelector_EditValueChanged(object sender, EventArgs e)
        {
            using (t.TraceMethodL2(sender, e))
            {
                try
                {
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Runs when the company popup closes, so the calculation list is fetched once per pick
        /// rather than on every edit value change.
        /// </summary>
        private void cmbCompanySelector_Closed(object sender, DevExpress.XtraEditors.Controls.ClosedEventArgs e)
        {
            using (t.TraceMethodL2(sender, e))
            {
                try
                {
                    // The picked data row is cast to BoundCompany. The result is null if no row is
                    // picked or the row has another type.
                    var selectedRow = (sender as GridLookUpEdit)?.GetSelectedDataRow() as BoundCompany;
                    // The button is disabled first, so a new company choice always requires
                    // picking a calculation again.
                    sbOpenCalculation.Enabled = false;
                    if (selectedRow is BoundCompany foundRow)
                    {
                        int selectedCompanyId = foundRow.CompanyID;
                        CompanyID = foundRow.CompanyID;
                        SelectedCompanyName = foundRow.CompanyName;

                        // Only ids of zero or more load calculations. A negative id leaves
                        // cmbCalcYears unchanged.
                        if (selectedCompanyId >= 0)
                        {
                            // The flags set by the last load method decide which list is fetched.
                            // If neither flag is set, cmbCalcYears keeps its previous source.
                            if (AccrualCalculationType == true)
                            {
                                // Accrual periods come from RollbackPeriodSelector, with its
                                // CurrentCompanyID set to the same id that is passed as the
                                // argument.
                                List<TaxPeriod> taxPeriods =
                                new RollbackPeriodSelector() { CurrentCompanyID = selectedCompanyId }.
                                    GetTaxPeriodDetails(selectedCompanyId);

                                // A new list replaces the old one, so periods from a previously
                                // picked company are not kept.
                                boundTaxPeriods = new List<BoundTaxPeriodDetails>();
                                foreach (TaxPeriod t in taxPeriods)
                                {
                                    var foundRow2 = new BoundTaxPeriodDetails()
                                    {
                                        Description = t.Description,
                                        StartDate = t.StartDate,
                                        EndDate = t.EndDate,
                                        taxPeriodId = t.ID
                                    };
                                    boundTaxPeriods.Add(foundRow2);
                                }

                                cmbCalcYears.Properties.DataSource = boundTaxPeriods;
                                cmbCalcYears.Properties.DisplayMember = "Description";
                                // The value member must match the lowercase property name
                                // taxPeriodId exactly, or the lookup cannot resolve a value.
                                cmbCalcYears.Properties.ValueMember = "taxPeriodId";

                                this.cmbCalcYears.Properties.View.Columns.Clear();
                                this.cmbCalcYears.Properties.View.Columns.AddVisible("Description", "Description");

                                this.cmbCalcYears.Properties.View.OptionsView.ShowColumnHeaders = false;

                                foreach (DevExpress.XtraGrid.Columns.GridColumn col in cmbCompanySelector.Properties.View.Columns)
                                {
                                    col.OptionsFilter.AutoFilterCondition = DevExpress.XtraGrid.Columns.AutoFilterCondition.Contains;
                                }

                                // Enabling and relabelling the layout item shows that the lookup
                                // now lists accrual periods.
                                cmbTaxReturn.Enabled = true;
                                cmbTaxReturn.Text = "Accrual Calculation:";
                            }


                            if (TaxReturnCalculationType == true)
                            {
                                // Gets the company's tax return calculations from the server,
                                // using the picked id as CompanyID.
                                List<TRYear> by =
                                Utils.ServerPostCall<List<TRYear>>("Global/GetAllTaxReturnCalcByCompanyID"
                                , new Dictionary<string, object> { { "CompanyID", selectedCompanyId } });

                                boundTaxReturn = new List<BoundTaxReturnDetails>();
                                foreach (TRYear t in by)
                                {
                                    var foundRow2 = new BoundTaxReturnDetails()
                                    {
                                        Description = t.Description,
                                        StartDate = t.StartDate,
                                        EndDate = t.EndDate,
                                        taxReturnId = t.ID
                                    };
                                    boundTaxReturn.Add(foundRow2);
                                }
                                cmbCalcYears.Properties.DataSource = boundTaxReturn;
                                cmbCalcYears.Properties.DisplayMember = "Description";
                                // The value member must match the property name taxReturnId
                                // exactly.
                                cmbCalcYears.Properties.ValueMember = "taxReturnId";

                                this.cmbCalcYears.Properties.View.Columns.Clear();
                                this.cmbCalcYears.Properties.View.Columns.AddVisible("Description", "Description");

                                this.cmbCalcYears.Properties.View.OptionsView.ShowColumnHeaders = false;

                                foreach (DevExpress.XtraGrid.Columns.GridColumn col in cmbCompanySelector.Properties.View.Columns)
                                {
                                    col.OptionsFilter.AutoFilterCondition = DevExpress.XtraGrid.Columns.AutoFilterCondition.Contains;
                                }

                                // Enabling and relabelling the layout item shows that the lookup
                                // now lists tax returns.
                                cmbTaxReturn.Enabled = true;
                                cmbTaxReturn.Text = "Tax Return:";
                            }

                        }
                    }

                }
                catch (Exception)
                {
                    throw;
                }
            }

        }

        /// <summary>
        /// Turns the action on only when the picked row is one of the two row types. Closing the
        /// popup without a pick, or with a cleared value, turns it off.
        /// </summary>
        private void cmbCalcYears_Closed(object sender, DevExpress.XtraEditors.Controls.ClosedEventArgs e)
        {
            using (t.TraceMethodL2(sender, e))
            {
                try
                {
                    GridLookUpEdit edit = cmbCalcYears;
                    if (edit?.GetSelectedDataRow() is BoundTaxPeriodDetails foundRow)
                    {
                        sbOpenCalculation.Enabled = true;
                    }
                    else if (edit?.GetSelectedDataRow() is BoundTaxReturnDetails foundRow2)
                    {
                        sbOpenCalculation.Enabled = true;
                    }
                    else
                    {
                        sbOpenCalculation.Enabled = false;
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Asks for confirmation, then sends the request that matches the current mode, triggers a
        /// refresh and closes the form. If no matching row is picked, it does nothing.
        /// </summary>
        private void sbOpenCalculation_Click(object sender, EventArgs e)
        {
            using (t.TraceMethodL2(sender, e))
            {
                try
                {
                    GridLookUpEdit edit = cmbCalcYears;

                    // The accrual flag is checked first. The tax return branch runs only when the
                    // accrual flag is false.
                    if (AccrualCalculationType == true)
                    {
                        if (edit?.GetSelectedDataRow() is BoundTaxPeriodDetails foundRow)
                        {


                            // The confirmation dialog is given the operation, the calculation
                            // description and the company text currently shown in the lookup.
                            var eg = new ConfirmTaxPeriodOperation();

                            eg.SelectedOperationType = ConfirmTaxPeriodOperation.OperationType.OpenApproved;
                            eg.SelectedCalculationName = foundRow.Description;
                            eg.SelectedCompanyName = cmbCompanySelector.Text;

                            if (TaxReturnCalculationType == true)
                            {
                                eg.SelectedTaxPeriodType = ConfirmTaxPeriodOperation.TaxPeriodType.TaxReturn;
                            }
                            else
                            {
                                eg.SelectedTaxPeriodType = ConfirmTaxPeriodOperation.TaxPeriodType.Accrual;
                            }


                            // Nothing is sent unless the dialog returns OK. On any other result
                            // the form stays open for another choice.
                            if (eg.ShowDialog(this) == DialogResult.OK)
                            {
                                // The lock info names the company record whose id was stored when
                                // the company was picked.
                                LockInfo lkI = Utils.CreateLockInfo(Guid.Empty, "Company", CompanyID, "Main");

                                // The rollback request sends the company id, the period id, the
                                // lock info and the roles held in Program.
                                Utils.ServerPostCall<string>("Global/RollbackCalculation",
                                    new Dictionary<string, object>
                                    {
                                    { "CompanyID", CompanyID },
                                    { "TaxPeriodID", foundRow.taxPeriodId },
                                    { "LockInfo", lkI },
                                    { "Roles", Program.Roles }
                                    });

                                // The refresh message carries the REFRESH entry plus the
                                // rolled-back period id as a string.
                                RefreshData r = new RefreshData("Rollback") { "REFRESH" };
                                r.Add("TaxPeriodID", foundRow.taxPeriodId.ToString());
                                Program.DoRefresh(r);
                                AccrualCalculationType = false;
                                Close();
                            }
                        }
                    }
                    else
                    {
                        if (TaxReturnCalculationType == true)
                        {
                            if (edit?.GetSelectedDataRow() is BoundTaxReturnDetails foundRow)
                            {
                                var eg = new ConfirmTaxPeriodOperation();

                                eg.SelectedOperationType = ConfirmTaxPeriodOperation.OperationType.OpenApproved;
                                eg.SelectedCalculationName = foundRow.Description;
                                eg.SelectedCompanyName = cmbCompanySelector.Text;

                                if (TaxReturnCalculationType == true)
                                {
                                    eg.SelectedTaxPeriodType = ConfirmTaxPeriodOperation.TaxPeriodType.TaxReturn;
                                }
                                else
                                {
                                    eg.SelectedTaxPeriodType = ConfirmTaxPeriodOperation.TaxPeriodType.Accrual;
                                }


                                if (eg.ShowDialog(this) == DialogResult.OK)
                                {
                                    // This lock info is built from the picked row's taxReturnId
                                    // under the Company entity name.
                                    LockInfo lkI = Utils.CreateLockInfo(Guid.Empty, "Company", foundRow.taxReturnId, "Main");

                                    // The tax return request sends only the return id, the lock
                                    // info and the roles. No CompanyID is included.
                                    Utils.ServerPostCall<string>("Global/EditTRApprovedCalc",
                                        new Dictionary<string, object>
                                        {
                                              { "TaxReturnID", foundRow.taxReturnId },
                                              { "LockInfo", lkI },
                                              { "Roles", Program.Roles }
                                        });
                                    // Unlike the accrual path, this refresh message carries only
                                    // the REFRESH entry and no id.
                                    Program.DoRefresh(new RefreshData("Rollback") { "REFRESH" });
                                    AccrualCalculationType = false;
                                    Close();
                                }
                            }

                        }
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        #endregion

        /// <summary>
        /// Disposes the designer components only on an explicit dispose, when components exists,
        /// and then always lets the base form release the rest. Each call is traced at level 2.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            using (t.TraceMethodL2(disposing))
            {
                try
                {
                    if (disposing && (components != null))
                    {
                        components.Dispose();
                    }
                    base.Dispose(disposing);
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }
    }
}
