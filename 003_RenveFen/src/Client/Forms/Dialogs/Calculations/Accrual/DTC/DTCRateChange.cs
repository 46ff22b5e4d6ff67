/*
 * Shows and applies a tax rate change for one deferred tax calculation item, either during or
 * after the current year. The caller sets the public properties, then Load fills LockInfo and
 * calls LoadLists, which posts the current inputs to the server and reads back the item list, lock
 * and permissions; PopulateGrid then draws the grid. Each rate edit in the grid stores the value
 * in newRate and repeats that server round trip, so the server returns recalculated figures.
 * Accept gathers journal names, through dialogs when no default journal is set, and posts them
 * with the new rate to the server, then closes the form with an OK result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml.XPath;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Client.Properties;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities.Xml;

namespace RenveFen.Client.Forms.Dialogs.Calculations.Accrual.DTC
{
    public class DTCRateChange : RenveFen.Client.Forms.Base.StatusBaseForm
    {
        /// <summary>
        /// Shared by all instances; most methods log through it and rethrow, while the event
        /// handlers report errors with Program.HandleError instead.
        /// </summary>
        private static LoggerAdapter _logger = LogManagerAdapter.GetLogger(typeof(DTCRateChange));

        private Guid _CurrentLockID;
        private int _CurrentCompanyID;
        private int _CurrentCalculationID;
        private long _CurrentItemID;
        private bool _AfterCurrentYear;

        /// <summary>
        /// These five properties must be set before the form is shown: Load copies the lock and
        /// company into LockInfo, and every LoadLists call sends the calculation, item and
        /// after-current-year flag to the server.
        /// </summary>
        public Guid CurrentLockID { get { return _CurrentLockID; } set { _CurrentLockID = value; } }
        public int CurrentCompanyID { get { return _CurrentCompanyID; } set { _CurrentCompanyID = value; } }
        public int CurrentCalculationID { get { return _CurrentCalculationID; } set { _CurrentCalculationID = value; } }
        public long CurrentItemID { get { return _CurrentItemID; } set { _CurrentItemID = value; } }
        public bool AfterCurrentYear { get { return _AfterCurrentYear; } set { _AfterCurrentYear = value; } }

        /// <summary>
        /// ThisDTI is the main item and ThisLinkedDTI the linked one, both chosen in LoadLists;
        /// newRate is the rate sent with each reload and starts at zero until Load copies the main
        /// item's closing rate into it.
        /// </summary>
        private DTCInfo ThisDTI = null;
        private DTCInfo ThisLinkedDTI = null;
        private decimal newRate = 0.0m;
        private bool Editable = false;

        /// <summary>
        /// Errors from building the controls go to Program.HandleError, so they do not escape the
        /// constructor.
        /// </summary>
        public DTCRateChange()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception err)
            {
                Program.HandleError(err, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// LockInfo is filled before the first LoadLists because that call sends it to the server.
        /// The first call goes out with newRate still zero; only afterwards is newRate set to the
        /// loaded closing rate, and DoRefresh then loads again with that rate before the grid is
        /// drawn.
        /// </summary>
        private void DTCRateChange_Load(object sender, EventArgs e)
        {
            try
            {
                LockInfo.LockID = CurrentLockID;
                LockInfo.CalculationType = "Company";
                LockInfo.ItemID = CurrentCompanyID;
                LockInfo.Screen = "DTRate";

                LoadLists();

                newRate = ThisDTI.ClosingRate;

                DoRefresh();
            }
            catch (Exception err)
            {
                Program.HandleError(err, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Reloads from the server with the current newRate, then redraws the grid.
        /// </summary>
        public override void DoRefresh()
        {
            try
            {
                LoadLists();
                PopulateGrid(true);
            }
            catch (Exception err)
            {
                _logger.Error(err);
                throw;
            }
        }

        /// <summary>
        /// Turns each "dtil" node of the server reply into a DTCInfo and stores the list under
        /// "DTInfos", which LoadLists reads. When data is null, the dictionary from the base class
        /// is returned unchanged.
        /// </summary>
        protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
        {
            Dictionary<string, object> LocalData;

            try
            {
                LocalData = base.ProcessUpdateLocalData(data);

                if (data != null)
                {
                    LocalData["DTInfos"] = XmlHelpers.ParseAndCreateListFromXML<DTCInfo>(data, "dtil");
                }

                return LocalData;
            }
            catch (Exception err)
            {
                _logger.Error(err);
                throw;
            }
        }

        /// <summary>
        /// Parses each row node twice, once as a DTCInfo and once as a Validate, into one
        /// dictionary. btnAccept_Click looks for the "DTInfo" entry to find the edited rate.
        /// </summary>
        protected override Dictionary<string, object> ProcessRowLocalData(int rowIndex, XPathNavigator data)
        {
            Dictionary<string, object> LocalData;

            try
            {
                LocalData = base.ProcessRowLocalData(rowIndex, data);

                if (data != null)
                {
                    LocalData["DTInfo"] = XmlHelpers.ParseAndCreateFromXML<DTCInfo>(data);
                    LocalData["Validate"] = XmlHelpers.ParseAndCreateFromXML<Validate>(data);
                }
                return LocalData;
            }
            catch (Exception err)
            {
                _logger.Error(err);
                throw;
            }
        }

        /// <summary>
        /// Posts the inputs together with the role list and handles the reply. The lock ID from the
        /// reply is written back into LockInfo so that later reloads and the final DoRateChange
        /// post send that lock.
        /// </summary>
        private void LoadLists()
        {
            List<DTCInfo> DTCInfos;

            try
            {
                ParseReceivedXML(Utils.ServerPostCall<string>("DTC/GetRateChangeXML", new Dictionary<string, object>
                {
                    {"CalcHeaderID", CurrentCalculationID},
                    {"DTCalculationItemID", CurrentItemID},
                    {"AfterCurrentYear", AfterCurrentYear},
                    {"Rate", newRate},
                    {"LockInfo", LockInfo},
                    {"Roles", Program.Roles}
                }));
                LockInfo.LockID = ThisLock.ID;

                // With exactly one item, that item is the main one whatever its LinkedID. With
                // more than one, items with no LinkedID become ThisDTI and the rest become
                // ThisLinkedDTI, and the last match of each kind wins. On an empty list neither
                // field is reassigned, so both keep their values from an earlier load.
                DTCInfos = (List<DTCInfo>)LocalData["DTInfos"];
                if (DTCInfos.Count == 1) ThisDTI = DTCInfos[0];
                else
                {
                    foreach (DTCInfo dti in DTCInfos)
                    {
                        if (dti.LinkedID == null) ThisDTI = dti;
                        else ThisLinkedDTI = dti;
                    }
                }

                Workflow();
            }
            catch (Exception err)
            {
                _logger.Error(err);
                throw;
            }
        }

        /// <summary>
        /// Runs after each reload, so Accept shows only while the loaded calculation is editable
        /// and the user holds the Preparer or Approver role. With any other role the button stays
        /// hidden.
        /// </summary>
        private void Workflow()
        {
            try
            {
                tsMain.SuspendLayout();

                btnAccept.Visible = false;
                Editable = false;
                Editable = ThisCalculation.Editable;

                if (Program.Roles.Contains("Preparer") && Editable) btnAccept.Visible = true;
                if (Program.Roles.Contains("Approver") && Editable) btnAccept.Visible = true;
            }
            catch (Exception err)
            {
                _logger.Error(err);
                throw;
            }
            finally
            {
                tsMain.ResumeLayout();
            }
        }

        /// <summary>
        /// The title shows whether the change is during or after the current year, followed by
        /// company and tax period names, and is rebuilt on each redraw.
        /// </summary>
        private void PopulateGrid(bool doRedraw)
        {
            try
            {
                this.Text = AfterCurrentYear ? "DTC - Tax Rate Change - After current year - [" + ThisCompany.Name + " - " + ThisTaxPeriod.Description + "]" : 
                                               "DTC - Tax Rate Change - During current year - [" + ThisCompany.Name + " - " + ThisTaxPeriod.Description + "]";
                DrawGrid(dgvRate, doRedraw);
            }
            catch (Exception err)
            {
                _logger.Error(err);
                throw;
            }
        }

        /// <summary>
        /// Uses the first grid row whose Tag is a Row with non-empty LocalData. If the loop finds
        /// none, row keeps the last Row tag it saw, and the "DTInfo" check below then returns
        /// without doing anything.
        /// </summary>
        private void btnAccept_Click(object sender, EventArgs e)
        {
            try
            {
                Row row = null;
                foreach (DataGridViewRow dgvRow in dgvRate.Rows)
                {
                    if (dgvRow.Tag == null) continue;

                    row = dgvRow.Tag as Row;
                    if (row != null && row.LocalData.Count > 0) break;
                }
                if (row == null) return;

                DTCInfo dti = null;
                if (row.LocalData.ContainsKey("DTInfo")) dti = row.LocalData["DTInfo"] as DTCInfo;
                if (dti == null || !dti.IsPopulated) return;

                // Under this branch the user only picks credit journals. The tax-rate one is
                // always asked for, and the deferred tax one only when the row has no default
                // journal. The same dialog instance is reused for the second prompt, and the
                // journal names and debit sides are posted empty.
                if (ThisCalculation.NewJNMethodValid)
                {
                    DTCNewJournalDetails form = new DTCNewJournalDetails();

                    if (AfterCurrentYear) form.SetName("Change in tax rate - After current year");
                    else form.SetName("Change in tax rate - During current year");
                    form.SetDebitJournal("Deferred tax balance sheet");
                    form.SetCreditJournal("Deferred tax income statement");

                    // Cancelling any journal dialog reloads and redraws with the current newRate
                    // and leaves this form open without posting.
                    if (form.ShowDialog(this) != DialogResult.OK)
                    {
                        LoadLists();
                        PopulateGrid(true);
                        return;
                    }
                    string tRateJN = form.CRDisplayText;

                    string dtJN = dti.DefaultJournal;
                    if (string.IsNullOrEmpty(dtJN))
                    {
                        form.SetName("Deferred tax - standing journal");
                        form.SetDebitJournal("Deferred tax balance sheet");
                        form.SetCreditJournal("Deferred tax income statement");

                        if (form.ShowDialog(this) != DialogResult.OK)
                        {
                            LoadLists();
                            PopulateGrid(true);
                            return;
                        }
                        dtJN = form.CRDisplayText;
                    }

                    Utils.ServerPostCall<string>("DTC/DoRateChange", new Dictionary<string, object>()
                    {
                        {"CalcHeaderID", CurrentCalculationID },
                        {"DTCalculationItemID", ThisDTI.ID },
                        {"Rate", dti.ClosingRate },
                        {"TRJournal", string.Empty },
                        {"TRDRJournal", string.Empty },
                        {"TRCRJournal", tRateJN },
                        {"DTJournal", string.Empty },
                        {"DTDRJournal", string.Empty },
                        {"DTCRJournal", dtJN },
                        {"AfterCurrentYear", AfterCurrentYear },
                        {"LockInfo", LockInfo }
                    });
                }
                else
                {
                    //old method of provision calculation

                    decimal newDT = DTCInfo.GetDT(ThisDTI.ClosingCA, ThisDTI.ClosingTB, ThisDTI.ClosingRate);
                    // Movements are worked out twice. First with ThisDTI's loaded rates, then
                    // after copying the edited rates from the grid row into it. The opening rate
                    // is copied only for a change during the current year, so after the year the
                    // opening side stays at the old rate.
                    decimal oldDT = DTCInfo.GetDT(ThisDTI.OpeningCA, ThisDTI.OpeningTB, ThisDTI.OpeningRate);
                    decimal DTMovementDeferred = newDT - oldDT;

                    ThisDTI.ClosingRate = dti.ClosingRate;
                    if (!AfterCurrentYear) ThisDTI.OpeningRate = dti.OpeningRate;
                    decimal newCurPCDT = DTCInfo.GetDT(ThisDTI.ClosingCA, ThisDTI.ClosingTB, ThisDTI.ClosingRate);
                    decimal oldCurPCDT = DTCInfo.GetDT(ThisDTI.OpeningCA, ThisDTI.OpeningTB, ThisDTI.OpeningRate);
                    decimal DTMovementCurPC = newCurPCDT - oldCurPCDT;

                    //Set up DT for linked
                    decimal newDTLinked = 0.0m;
                    decimal oldDTLinked = 0.0m;
                    decimal DTMovementDeferredLinked = 0.0m;
                    decimal newCurPCDTLinked = 0.0m;
                    decimal oldCurPCDTLinked = 0.0m;
                    decimal DTMovementCurPCLinked = 0.0m;

                    // A linked item counts only when it is loaded and populated; it takes the main
                    // item's rates, so both move together. Otherwise every linked figure stays
                    // zero and adds nothing below.
                    if (ThisLinkedDTI != null && ThisLinkedDTI.IsPopulated)
                    {
                        newDTLinked = DTCInfo.GetDT(ThisLinkedDTI.ClosingCA, ThisLinkedDTI.ClosingTB, ThisLinkedDTI.ClosingRate);
                        oldDTLinked = DTCInfo.GetDT(ThisLinkedDTI.OpeningCA, ThisLinkedDTI.OpeningTB, ThisLinkedDTI.OpeningRate);
                        DTMovementDeferredLinked = newDTLinked - oldDTLinked;

                        ThisLinkedDTI.ClosingRate = ThisDTI.ClosingRate;
                        if (!AfterCurrentYear) ThisLinkedDTI.OpeningRate = ThisDTI.OpeningRate;
                        newCurPCDTLinked = DTCInfo.GetDT(ThisLinkedDTI.ClosingCA, ThisLinkedDTI.ClosingTB, ThisLinkedDTI.ClosingRate);
                        oldCurPCDTLinked = DTCInfo.GetDT(ThisLinkedDTI.OpeningCA, ThisLinkedDTI.OpeningTB, ThisLinkedDTI.OpeningRate);
                        DTMovementCurPCLinked = newCurPCDTLinked - oldCurPCDTLinked;
                    }
                    //End DT for linked

                    decimal DTOpenBalMovement = 0.0m;

                    // Example with no linked item: newDT 120, oldDT 100, newCurPCDT 108,
                    // oldCurPCDT 90 gives closingBalMovement 90 - 100 = -10 and openingBalMovement
                    // (108 - 90) - (120 - 100) = -2. So the tax-rate journal dialog shows -10
                    // during the year and -2 after it.
                    decimal closingBalMovement = oldCurPCDT - oldDT + (oldCurPCDTLinked - oldDTLinked);
                    decimal openingBalMovement = DTMovementCurPC - DTMovementDeferred + (DTMovementCurPCLinked - DTMovementDeferredLinked);

                    DTOpenBalMovement = closingBalMovement;
                    if (AfterCurrentYear) DTOpenBalMovement = openingBalMovement;

                    string TRJournal = string.Empty;
                    if (AfterCurrentYear) TRJournal = "Change in tax rate - After current year";
                    else TRJournal = "Change in tax rate - During current year";

                    string TRDRJournal = "Deferred tax balance sheet";
                    // The grid row's default journal, when set, becomes the tax-rate credit
                    // journal and skips the dialog. Its name and debit side then keep the preset
                    // values above.
                    string TRCRJournal = dti.DefaultJournal;

                    if (string.IsNullOrEmpty(TRCRJournal))
                    {
                        DTCJournalDetails form = new DTCJournalDetails();
                        form.SetName(TRJournal);
                        form.SetDebitJournal("Deferred tax balance sheet");
                        form.SetCreditJournal("Deferred tax income statement");
                        form.SetAmount(DTOpenBalMovement);
                        if (form.ShowDialog(this) != DialogResult.OK)
                        {
                            LoadLists();
                            PopulateGrid(true);
                            return;
                        }

                        TRJournal = form.JournalName;
                        TRDRJournal = form.DRDisplayText;
                        TRCRJournal = form.CRDisplayText;
                    }

                    string DTJournal = string.Empty;
                    string DTDRJournal = string.Empty;
                    string DTCRJournal = string.Empty;

                    // A standing deferred tax journal is built only for a change during the
                    // current year. After the year all three DT fields are posted empty. Its
                    // credit side comes from ThisDTI's default journal, not the grid row's, and
                    // its dialog shows openingBalMovement.
                    if (!AfterCurrentYear)
                    {
                        DTJournal = "Deferred tax - standing journal";
                        DTDRJournal = "Deferred tax balance sheet";
                        DTCRJournal = "Deferred tax income statement";

                        if (!string.IsNullOrEmpty(ThisDTI.DefaultJournal)) DTCRJournal = ThisDTI.DefaultJournal;
                        else
                        {
                            DTCJournalDetails form = new DTCJournalDetails();
                            form.SetName(DTJournal);
                            form.SetDebitJournal(DTDRJournal);
                            form.SetCreditJournal(DTCRJournal);
                            form.SetAmount(openingBalMovement);
                            if (form.ShowDialog(this) != DialogResult.OK)
                            {
                                LoadLists();
                                PopulateGrid(true);
                                return;
                            }

                            DTJournal = form.JournalName;
                            DTDRJournal = form.DRDisplayText;
                            DTCRJournal = form.CRDisplayText;
                        }
                    }

                    // This branch posts ThisDTI's closing rate, which by now holds the rate copied
                    // from the grid row.
                    Utils.ServerPostCall<string>("DTC/DoRateChange", new Dictionary<string, object>()
                    {
                        {"CalcHeaderID", CurrentCalculationID },
                        {"DTCalculationItemID", ThisDTI.ID },
                        {"Rate", ThisDTI.ClosingRate },
                        {"TRJournal", TRJournal },
                        {"TRDRJournal", TRDRJournal },
                        {"TRCRJournal", TRCRJournal },
                        {"DTJournal", DTJournal },
                        {"DTDRJournal", DTDRJournal },
                        {"DTCRJournal", DTCRJournal },
                        {"AfterCurrentYear", AfterCurrentYear },
                        {"LockInfo", LockInfo }
                    });
                }

                // The OK result is set only after the server post returns; if anything above
                // throws, the error is reported and the form stays open.
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception err)
            {
                Program.HandleError(err, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Closes without setting DialogResult.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            try
            {
                Close();
            }
            catch (Exception err)
            {
                _logger.Error(err);
                throw;
            }
        }

        /// <summary>
        /// Accept is disabled while a cell is in edit mode and enabled again in CellEndEdit, so
        /// Accept cannot run while an edit is still open.
        /// </summary>
        private void dgvRate_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            try
            {
                btnAccept.Enabled = false;
            }
            catch (Exception err)
            {
                _logger.Error(err);
                throw;
            }
        }

        private void dgvRate_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                btnAccept.Enabled = true;
            }
            catch (Exception err)
            {
                _logger.Error(err);
                throw;
            }
        }

        /// <summary>
        /// Changes made while the grid is redrawing are ignored, so the grid's own redraw does not
        /// start another reload. A decimal value in ClosingRate or OpeningRate becomes newRate,
        /// since both columns feed the one rate. Any other change still reloads, with newRate
        /// unchanged.
        /// </summary>
        private void dgvRate_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                if (!dgvRate.Redrawing)
                {
                    DataGridViewCell cell = dgvRate.Rows[e.RowIndex].Cells[e.ColumnIndex];

                    if (((RenveFen.Data.CellTag)cell.Tag).CellType == RenveFen.Data.CellType.Decimal)
                    {
                        string ColumnName = dgvRate.Columns[cell.ColumnIndex].Name;

                        if (ColumnName == "ClosingRate" || ColumnName == "OpeningRate") 
                            newRate = (decimal)cell.Value;
                    }
                    LoadLists();
                    PopulateGrid(true);
                }
            }
            catch (Exception err)
            {
                // After reporting the error the grid is reloaded from the server so it matches the
                // server again. An error during that reload is only logged, so it does not start
                // another round of error handling.
                Program.HandleError(err, Program.Severity.Medium);
                try
                {
                    LoadLists();
                    PopulateGrid(true);
                }
                catch (Exception reloadErr)
                {
                    _logger.Error(reloadErr);
                }
            }
        }

        /// <summary>
        /// Runs on every selection change of the grid and hands the grid to the base class's
        /// SetNumOp.
        /// </summary>
        private void dgvRate_SelectionChanged(object sender, EventArgs e)
        {
            try
            {
                SetNumOp(dgvRate);
            }
            catch (Exception err)
            {
                _logger.Error(err);
                throw;
            }
        }

        /// <summary>
        /// Disposes the designer component container when disposing from code, then defers to the
        /// base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && (components != null))
                {
                    components.Dispose();
                }
                base.Dispose(disposing);
            }
            catch (Exception err)
            {
                _logger.Error(err);
                throw;
            }
        }

        /// <summary>
        /// Builds the toolbar with Accept and Cancel above a grid that fills the form, and wires
        /// the Load, button and grid event handlers used above. Any error is logged and rethrown to
        /// the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            try
            {
                components = new System.ComponentModel.Container();
                System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
                this.tsMain = new System.Windows.Forms.ToolStrip();
                this.btnAccept = new System.Windows.Forms.ToolStripButton();
                this.btnCancel = new System.Windows.Forms.ToolStripButton();
                this.dgvRate = new RenveFen.Client.Helpers.GridView.OneClickEditSpanningDataGridView();
                this.tsMain.SuspendLayout();
                ((System.ComponentModel.ISupportInitialize)(this.dgvRate)).BeginInit();
                this.SuspendLayout();
                // 
                // tsMain
                // 
                this.tsMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnAccept,
            this.btnCancel});
                this.tsMain.Location = new System.Drawing.Point(0, 0);
                this.tsMain.Name = "tsMain";
                this.tsMain.Size = new System.Drawing.Size(892, 25);
                this.tsMain.TabIndex = 0;
                this.tsMain.Text = "Main Menu";
                // 
                // btnAccept
                // 
                this.btnAccept.Image = global::RenveFen.Client.Properties.Resources.tick;
                this.btnAccept.ImageTransparentColor = System.Drawing.Color.Transparent;
                this.btnAccept.Name = "btnAccept";
                this.btnAccept.Size = new System.Drawing.Size(60, 22);
                this.btnAccept.Text = "Accept";
                this.btnAccept.Click += new System.EventHandler(this.btnAccept_Click);
                // 
                // btnCancel
                // 
                this.btnCancel.Image = global::RenveFen.Client.Properties.Resources.cross;
                this.btnCancel.ImageTransparentColor = System.Drawing.Color.Transparent;
                this.btnCancel.Name = "btnCancel";
                this.btnCancel.Size = new System.Drawing.Size(59, 22);
                this.btnCancel.Text = "Cancel";
                this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
                // 
                // dgvRate
                // 
                this.dgvRate.AllowUserToAddRows = false;
                this.dgvRate.AllowUserToDeleteRows = false;
                this.dgvRate.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
                dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
                dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Window;
                dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
                dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.ControlText;
                dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
                dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
                dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
                this.dgvRate.DefaultCellStyle = dataGridViewCellStyle1;
                this.dgvRate.Dock = System.Windows.Forms.DockStyle.Fill;
                this.dgvRate.Location = new System.Drawing.Point(0, 25);
                this.dgvRate.Name = "dgvRate";
                this.dgvRate.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
                this.dgvRate.Size = new System.Drawing.Size(892, 226);
                this.dgvRate.TabIndex = 1;
                this.dgvRate.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.dgvRate_CellBeginEdit);
                this.dgvRate.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvRate_CellEndEdit);
                this.dgvRate.CellValueChanged += new EventHandler<CellValueChangedEventArgs>(this.dgvRate_CellValueChanged);
                this.dgvRate.SelectionChanged += new EventHandler(this.dgvRate_SelectionChanged);
                // 
                // DTCRateChange
                // 
                this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
                this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
                this.ClientSize = new System.Drawing.Size(892, 273);
                this.Controls.Add(this.dgvRate);
                this.Controls.Add(this.tsMain);
                this.Name = "DTCRateChange";
                this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
                this.Text = "Deferred Tax Calculation - Tax Rate Change";
                this.Load += new System.EventHandler(this.DTCRateChange_Load);
                this.Controls.SetChildIndex(this.tsMain, 0);
                this.Controls.SetChildIndex(this.dgvRate, 0);
                this.tsMain.ResumeLayout(false);
                this.tsMain.PerformLayout();
                ((System.ComponentModel.ISupportInitialize)(this.dgvRate)).EndInit();
                this.ResumeLayout(false);
                this.PerformLayout();
            }
            catch (Exception err)
            {
                _logger.Error(err);
                throw;
            }
        }

        /// <summary>
        /// Designer-created controls; dgvRate is a OneClickEditSpanningDataGridView, whose
        /// Redrawing flag the value-changed handler checks.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolStrip tsMain;
        private OneClickEditSpanningDataGridView dgvRate;
        private ToolStripButton btnAccept;
        private ToolStripButton btnCancel;
    }
}
