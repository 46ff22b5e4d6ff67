/*
 * A dialog that loads one deferred tax item for a tax return year from the server, shows it in an
 * editable grid, and posts a status change with journal choices when the user accepts. The caller
 * sets the lock, company, calculation and item IDs before showing it. Each load posts the current
 * opening values and rate to the server, which returns XML that fills LocalData. The grid is then
 * redrawn from that data. Editing a value cell stores the new number and reloads straight away, so
 * the grid always shows what the server computed for the latest values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml.XPath;
using RenveFen.Client.Forms.Base;
using RenveFen.Client.Forms.Dialogs.Calculations.Accrual.DTC;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities.Xml;

namespace RenveFen.Client.Forms.Dialogs.Calculations.TaxReturn.DTC
{
    public partial class TRDTStatusChange : StatusBaseForm
    {
        private static LoggerAdapter Tracer = LogManagerAdapter.GetLogger(typeof(TRDTStatusChange));

        private Guid currentLockID;
        public Guid CurrentLockID { get { return currentLockID; } set { currentLockID = value; } }

        private int currentCompanyID;
        public int CurrentCompanyID { get { return currentCompanyID; } set { currentCompanyID = value; } }

        private int currentCalculationID;
        public int CurrentCalculationID { get { return currentCalculationID; } set { currentCalculationID = value; } }

        private long currentItemID;
        public long CurrentItemID { get { return currentItemID; } set { currentItemID = value; } }

        /// <summary>
        /// ThisDTI and ThisTRYear are replaced by every LoadLists call. The three decimals are the
        /// edited values sent to the server as OCA, OTB and Rate on every load and on the final
        /// post.
        /// </summary>
        private DTCInfo ThisDTI;
        private TRYear ThisTRYear;
        private decimal newOpeningCA;
        private decimal newOpeningTB;
        private decimal newRate;
        private bool Editable;

        public TRDTStatusChange()
        {
            try {
                InitializeComponent();
            }
            catch (Exception exception) {
                Program.HandleError(exception, Program.Severity.Medium);
            }
        }

        private void TRDTStatusChange_Load(Object sender, EventArgs e)
        {
            try {
                {
                    // LockInfo must be filled before LoadLists, because LoadLists sends it to the
                    // server with the request.
                    this.LockInfo.LockID = this.CurrentLockID;
                    this.LockInfo.CalculationType = "Company";
                    this.LockInfo.ItemID = this.CurrentCompanyID;
                    this.LockInfo.Screen = "TRDTStat";

                    // This first load runs while the three new values are still at their default
                    // of zero. It is needed to obtain ThisDTI, whose opening values then seed the
                    // fields for the real load in DoRefresh.
                    LoadLists();

                    this.newOpeningCA = this.ThisDTI.OpeningCA;
                    this.newOpeningTB = this.ThisDTI.OpeningTB;

                    this.newRate = this.ThisDTI.OpeningRate;

                    DoRefresh();
                }
            }
            catch (Exception exception) {
                Program.HandleError(exception, Program.Severity.Medium);
            }
        }

        public override void DoRefresh()
        {
            try {
                LoadLists();

                PopulateGrid(true);
            }
            catch (Exception ex) {
                throw;
            }
        }

        /// <summary>
        /// DTInfos and TRYear are the keys LoadLists casts out of LocalData, so renaming either one
        /// here breaks LoadLists.
        /// </summary>
        protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
        {
            var LocalData = base.ProcessUpdateLocalData(data);

            LocalData["DTInfos"] = XmlHelpers.ParseAndCreateListFromXML<DTCInfo>(data, "dtil");
            LocalData["TRYear"] = XmlHelpers.ParseAndCreateFromXML<TRYear>(data);

            return LocalData;
        }

        protected override Dictionary<string, object> ProcessRowLocalData(int rowIndex, XPathNavigator data)
        {
            var LocalData = base.ProcessRowLocalData(rowIndex, data);

            // For a null navigator, only the base entries are kept. btnAccept_Click looks up the
            // DTInfo key on grid rows.
            if (data != null) {
                LocalData["DTInfo"] = XmlHelpers.ParseAndCreateFromXML<DTCInfo>(data);
                LocalData["Validate"] = XmlHelpers.ParseAndCreateFromXML<Validate>(data);
            }

            return LocalData;
        }

        private void LoadLists()
        {
            try {
                this.ParseReceivedXML(Helpers.Utils.ServerPostCall<string>("TRDTC/GetStatusChangeXML",
                    new Dictionary<string, object>() {
                        { "TRYearID", CurrentCalculationID },
                        { "TRDTCalculationItemID", CurrentItemID },
                        { "OCA", newOpeningCA },
                        { "OTB", newOpeningTB },
                        { "Rate", newRate },
                        { "LockInfo", LockInfo },
                        { "Roles", Program.Roles }
                    }
                ));

                // The lock ID the server returns is copied back, so the next request carries the
                // current lock.
                LockInfo.LockID = this.ThisLock.ID;

                List<DTCInfo> DTCInfos = ((List<DTCInfo>)this.LocalData["DTInfos"]);

                // A single item is used as is. With several items, the loop picks the one with no
                // LinkedID, and the last such item wins if there is more than one. If none
                // qualifies, ThisDTI keeps the item from the previous load.
                if (DTCInfos.Count == 1)
                    ThisDTI = DTCInfos[0];
                else {
                    foreach (var ImportDTC in DTCInfos) {
                        if (!ImportDTC.LinkedID.HasValue)
                            ThisDTI = ImportDTC;
                    }
                }

                ThisTRYear = (TRYear)this.LocalData["TRYear"];

                Workflow();
            }
            catch (Exception ex) {
                throw;
            }
        }

        /// <summary>
        /// Accept is hidden by default. It is shown only when the base form's calculation is
        /// editable and the user holds the Preparer or Approver role.
        /// </summary>
        private void Workflow()
        {
            try {
                // The layout is suspended while button visibility changes, and the finally block
                // resumes it even if a role or calculation lookup throws.
                tsMain.SuspendLayout();

                btnAccept.Visible = false;

                Editable = false;

                Editable = ThisCalculation.Editable;

                if (Program.Roles.Contains("Preparer") && Editable is true)
                    btnAccept.Visible = true;

                if (Program.Roles.Contains("Approver") && Editable is true)
                    btnAccept.Visible = true;
            }
            catch (Exception exception) {
                throw;
            }
            finally {
                tsMain.ResumeLayout();
            }
        }

        private void PopulateGrid(Boolean doRedraw)
        {
            try {
                // ThisCompany and ThisTRYear must already be set by LoadLists, so this method is
                // only called after a load.
                this.Text = "TR - DTC - Tax Status/Intention Change - [" + ThisCompany.Name + " - " + ThisTRYear.Description + "]";

                DrawGrid(this.dgvStatus, doRedraw);
            }
            catch (Exception exception) {
                throw;
            }
        }

        private void btnAccept_Click(Object sender, EventArgs e)
        {
            try {
                {
                    RenveFen.Data.Grid.Row Changed = null;

                    // The loop stops at the first row whose Tag is a Row with local data. If no
                    // row has data, Changed is left as the last Row-tagged row seen, or stays null
                    // when no row has a Row tag.
                    foreach (DataGridViewRow dgvRow in dgvStatus.Rows) {
                        if (dgvRow.Tag != null) {
                            Changed = dgvRow.Tag as RenveFen.Data.Grid.Row;

                            if ((Changed != null) && (Changed.LocalData.Count > 0))
                                break;
                        }
                    }

                    if (Changed is null)
                        return;

                    DTCInfo DTI = null;

                    if (Changed.LocalData.ContainsKey("DTInfo"))
                        DTI = Changed.LocalData["DTInfo"] as DTCInfo;

                    // Nothing happens unless the row's DTInfo reports IsPopulated. The journal
                    // form first collects the status-change credit journal.
                    if (DTI?.IsPopulated is true) {
                        DTCNewJournalDetails DTCJDForm = new DTCNewJournalDetails();

                        DTCJDForm.SetName("Change in tax status");
                        DTCJDForm.SetDebitJournal("Deferred tax balance sheet");
                        DTCJDForm.SetCreditJournal("Deferred tax income statement");

                        if (DTCJDForm.ShowDialog(this) == DialogResult.OK) {
                            string SCCRJournal = DTCJDForm.CRDisplayText;
                            string DTCRJournal = DTI.DefaultJournal;

                            // check to see if standing journal is populated
                            if (string.IsNullOrEmpty(DTCRJournal)) {
                                DTCJDForm.SetName("Deferred tax - standing journal");
                                DTCJDForm.SetDebitJournal("Deferred tax balance sheet");
                                DTCJDForm.SetCreditJournal("Deferred tax income statement");

                                if (DTCJDForm.ShowDialog(this) == DialogResult.OK)
                                    DTCRJournal = DTCJDForm.CRDisplayText;
                                else {
                                    LoadLists();
                                    PopulateGrid(true);
                                    return;
                                }
                            }

                            // TRDTCalculationItemID is taken from ThisDTI, chosen in LoadLists,
                            // while the row's DTInfo only supplies IsPopulated and DefaultJournal.
                            Helpers.Utils.ServerPostCall<string>("TRDTC/DoStatusChange",
                                new Dictionary<string, object>() {
                                    { "TRYearID", CurrentCalculationID },
                                    { "TRDTCalculationItemID", ThisDTI.ID },
                                    { "OCA", newOpeningCA },
                                    { "OTB", newOpeningTB },
                                    { "Rate", newRate },
                                    { "SCJournal", string.Empty },
                                    { "SCDRJournal", string.Empty },
                                    { "SCCRJournal", SCCRJournal },
                                    { "DTCRJournal", DTCRJournal },
                                    { "LockInfo", LockInfo }
                                }
                            );

                            // Closing with OK tells the caller the status change was posted.
                            this.DialogResult = DialogResult.OK;
                            this.Close();
                        }
                        else
                        {
                            // Cancelling the first journal dialog reloads the grid from the server
                            // instead of leaving it unchanged.
                            LoadLists();

                            PopulateGrid(true);
                        }
                    }
                }
            }
            catch (Exception exception) {
                Program.HandleError(exception, Program.Severity.Medium);
            }
        }

        private void btnCancel_Click(Object sender, EventArgs e)
        {
            try {
                this.Close();
            }
            catch (Exception ex) {
                throw;
            }
        }

        private void dgvStatus_CellBeginEdit(System.Object sender, DataGridViewCellCancelEventArgs e)
        {
            try {
                // Accept is disabled while a cell is in edit mode so a half-typed value cannot be
                // posted. CellEndEdit enables it again, which does not affect whether Workflow has
                // made it visible.
                this.btnAccept.Enabled = false;
            }
            catch (Exception ex) {
                throw;
            }
        }

        private void dgvStatus_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            try {
                this.btnAccept.Enabled = true;
            }
            catch (Exception ex) {
                throw;
            }
        }

        private void dgvStatus_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            try {
                // Redrawing is checked so that values written by DrawGrid do not trigger this
                // handler and a reload loop.
                if (!this.dgvStatus.Redrawing) {
                    DataGridViewCell Cell;

                    Cell = dgvStatus.Rows[e.RowIndex].Cells[e.ColumnIndex];

                    // Only value-entry cells update a field, chosen by column name. For example,
                    // entering 0.19 in OpeningRate sets newRate to 0.19, and the reload below
                    // posts Rate = 0.19 and redraws with the server's results. Edits in other
                    // cells still cause a reload with the values unchanged.
                    if (((CellTag)Cell.Tag).CellType == CellType.TRCicTextEntryItemValue) {
                        switch (dgvStatus.Columns[Cell.ColumnIndex].Name) {
                            case "OpeningCA":
                                newOpeningCA = (decimal)Cell.Value;

                                break;
                            case "OpeningTB":
                                newOpeningTB = (decimal)Cell.Value;

                                break;
                            case "OpeningRate":
                                newRate = (decimal)Cell.Value;

                                break;
                        }
                    }

                    this.LoadLists();

                    this.PopulateGrid(true);
                }
            }
            catch (Exception exception) {
                Program.HandleError(exception, Program.Severity.Medium);

                // After an error, such as a failed cast or server call, the grid is reloaded with
                // the values stored so far. A failure during that reload is reported on its own,
                // not thrown.
                try {
                    this.LoadLists();

                    this.PopulateGrid(true);
                }
                catch (Exception reloadEx) {
                    Program.HandleError(reloadEx, Program.Severity.Medium);
                }
            }
        }

        private void dgvStatus_SelectionChanged(System.Object sender, EventArgs e)
        {
            try {
                this.SetNumOp(this.dgvStatus);
            }
            catch (Exception ex) {
                throw;
            }
        }

        protected override void Dispose(bool disposing)
        {
            try {
                // components is the designer's container, created in InitializeComponent.
                if (disposing && (components != null))
                    components.Dispose();

                base.Dispose(disposing);
            }
            catch (Exception ex) {
                throw;
            }
        }
    }
}
