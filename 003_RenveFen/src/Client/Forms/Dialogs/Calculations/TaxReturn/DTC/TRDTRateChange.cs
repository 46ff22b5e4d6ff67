/*
 * Runs a dialog that changes the deferred tax rate on one tax return deferred tax item, either
 * during or after the current year. LoadLists posts the current rate and lock details to the
 * server, reads the parsed item list and year back from LocalData, picks the working item into
 * ThisDTI and sets Accept visibility through Workflow. DoRefresh and PopulateGrid then redraw the
 * grid from that data. Editing a rate cell stores it in newRate and repeats the round trip, so the
 * grid shows the server's figures for that rate. Accept gathers journal names through
 * DTCNewJournalDetails, posts DoRateChange and closes with OK.
 */
using System.ComponentModel;
using System.Windows.Forms;

#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Xml.XPath;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Client.Forms.Base;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Utilities;
using RenveFen.Utilities.Xml;
using RenveFen.Client.Forms.Dialogs.Calculations.Accrual.DTC;
using RenveFen.Tracer.Serilog;

#endregion

namespace RenveFen.Client.Forms.Dialogs.Calculations.TaxReturn.DTC
{
    /// <summary>
    /// The form is driven by the public Current… properties and AfterCurrentYear, so they must be
    /// set before it loads.
    /// </summary>
    public class TRDTRateChange : StatusBaseForm
    {
        /// <summary>
        /// Needed for locking
        /// </summary>
        public Guid CurrentLockID { get; set; }
        /// <summary>
        /// Needed for loading
        /// </summary>
        public int CurrentCompanyID { get; set; }
        /// <summary>
        /// Needed for loading
        /// </summary>
        public int CurrentCalculationID { get; set; }
        /// <summary>
        /// Needed for loading
        /// </summary>
        public long CurrentItemID { get; set; }
        /// <summary>
        /// Needed for use as flag
        /// </summary>
        public bool AfterCurrentYear { get; set; }

        // these are in this level so they can be shared between Methods
        DTCInfo ThisDTI = null;
        TRYear ThisTRYear = null;
        /// <summary>
        /// Rate sent with every GetRateChangeXML call. Load seeds it from ThisDTI.ClosingRate, and
        /// an edited rate cell overwrites it.
        /// </summary>
        decimal newRate;
        /// <summary>
        /// Set only in Workflow, from the calculation's Editable flag.
        /// </summary>
        bool Editable = false;
        #region Constructor, Init and Load
        
        public TRDTRateChange()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void TRDTRateChange_Load(object sender, EventArgs e)
        {
            try
            {
                // we need to keep our own lock ID and update it when the server returns the true ID!
                // also needs the CalculationType to be true to link the correct record lock
                LockInfo.LockID = CurrentLockID;
                LockInfo.CalculationType = "Company";
                LockInfo.ItemID = CurrentCompanyID;
                LockInfo.Screen = "TRDTRate";

                // This first call goes out before newRate is set, and it is what fills ThisDTI.
                // The next line needs ThisDTI, and DoRefresh then sends the item's closing rate.
                LoadLists();
                // load the default rate list and year
                newRate = ThisDTI.ClosingRate;
                DoRefresh(); // and populate the values ... do this second so the values are already loaded
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }
        
        public override void DoRefresh()
        {
            LoadLists();
            PopulateGrid(true);
        }
        
        protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
        {
            // Keeps whatever the base form parses and adds two keys when XML is present. LoadLists
            // reads "DTInfos" and "TRYear" back from LocalData and casts them directly.
            Dictionary<string, object> result = base.ProcessUpdateLocalData(data);
            if (data != null)
            {
                result["DTInfos"] = data.ParseAndCreateListFromXML<DTCInfo>("dtil");
                result["TRYear"] = data.ParseAndCreateFromXML<TRYear>();
            }
            return result;
        }

        protected override Dictionary<string, object>? ProcessRowLocalData(int rowIndex, XPathNavigator? data)
        {
            // Stores the row's own DTCInfo and Validate. btnAccept_Click later reads "DTInfo" from
            // the row tag's LocalData.
            Dictionary<string, object>? result = base.ProcessRowLocalData(rowIndex, data);
            if (data != null)
            {
                result["DTInfo"] = data.ParseAndCreateFromXML<DTCInfo>();
                result["Validate"] = data.ParseAndCreateFromXML<Validate>();
            }
            return result;
        }
        
        #endregion
        #region Private Methods
        private void LoadLists()
        {
            // get the XML 

            ParseReceivedXML(Utils.ServerPostCall<string>("TRDTC/GetRateChangeXML", new Dictionary<string, object>
            {
                { "TRYearID", CurrentCalculationID},
                { "TRDTCalculationItemID", CurrentItemID},
                { "AfterCurrentYear", AfterCurrentYear},
                { "Rate", newRate },
                { "LockInfo", LockInfo }, // used to determine if Recalc needed to and to link the correct lock record
                { "Roles", Program.Roles }
            }));
            // assign the new lock
            LockInfo.LockID = ThisLock.ID;

            List<DTCInfo> DTIs = (List<DTCInfo>)LocalData["DTInfos"];
            // A single item is taken as is. Otherwise the last item with no LinkedID wins; for
            // example, LinkedIDs {5, null, 7} select the second. If none has a null LinkedID,
            // ThisDTI keeps its previous value.
            if (DTIs.Count == 1)
                ThisDTI = DTIs[0];
            else
                // will return the NULL one
                foreach (DTCInfo dti in DTIs)
                    if (dti.LinkedID == null)
                        ThisDTI = dti;
            ThisTRYear = (TRYear)LocalData["TRYear"];
            Workflow();
        }

        /// <summary>
        /// Accept is hidden first and shown only when the calculation is editable and the user has
        /// the Preparer or Approver role. The layout is suspended so the toolbar lays out once.
        /// </summary>
        private void Workflow()
        {
            try
            {
                tsMain.SuspendLayout();
                btnAccept.Visible = false;
                Editable = false;
                Editable = ThisCalculation.Editable;

                // can perform some functions in process and approve
                if (Program.Roles.Contains("Preparer") && Editable)
                    btnAccept.Visible = true;
                if (Program.Roles.Contains("Approver") && Editable)
                    btnAccept.Visible = true;
            }
            finally
            {
                tsMain.ResumeLayout();
            }
        }
        
        private void PopulateGrid(bool doRedraw)
        {
            // The title names the company and the tax year description and states whether the
            // change applies during or after the current year.
            if (AfterCurrentYear)
                Text = "TR - DTC - Tax Rate Change - After current year - [" + ThisCompany.Name + " - " + ThisTRYear.Description + "]";
            else
                Text = "TR - DTC - Tax Rate Change - During current year - [" + ThisCompany.Name + " - " + ThisTRYear.Description + "]";
            DrawGrid(dgvRate, doRedraw);
        }

        #endregion
        #region Events
        private void btnAccept_Click(object sender, EventArgs e)
        {
            try
            {
                // get our row to get the DTInfo and Validate
                Row? ourRow = null;
                // Takes the first tagged row whose Row has local data. If no tagged row has data,
                // ourRow ends as the last tagged row, and the "DTInfo" check below then returns.
                foreach (DataGridViewRow dgvr in dgvRate.Rows)
                    if (dgvr.Tag != null) // this is the Rate Change row
                    {
                        ourRow = dgvr.Tag as Row;
                        if (ourRow != null && ourRow.LocalData.Count > 0)
                            break;
                    }
                if (ourRow == null)
                    return;

                DTCInfo? dti = null;
                if (ourRow.LocalData.ContainsKey("DTInfo"))
                    dti = ourRow.LocalData["DTInfo"] as DTCInfo;
                // An unpopulated item means there is nothing to post, so the click does nothing.
                if (dti == null || !dti.IsPopulated)
                    return;

                DTCNewJournalDetails frmJournal = new DTCNewJournalDetails();
                if (AfterCurrentYear)
                    frmJournal.SetName("Change in tax rate - After current year");
                else
                    frmJournal.SetName("Change in tax rate - During current year");
                frmJournal.SetDebitJournal("Deferred tax balance sheet");
                frmJournal.SetCreditJournal("Deferred tax income statement");

                // Cancelling the journal dialog reloads and redraws but leaves this form open.
                if (frmJournal.ShowDialog(this) != DialogResult.OK)
                {
                    LoadLists();
                    PopulateGrid(true);
                    return;
                }

                string tr = frmJournal.CRDisplayText;

                // A standing journal is asked for only when the item has no DefaultJournal. The
                // same dialog instance is relabelled and shown again.
                string dt = dti.DefaultJournal;
                if (string.IsNullOrEmpty(dt))
                {
                    frmJournal.SetName("Deferred tax - standing journal");
                    frmJournal.SetDebitJournal("Deferred tax balance sheet");
                    frmJournal.SetCreditJournal("Deferred tax income statement");

                    if (frmJournal.ShowDialog(this) != DialogResult.OK)
                    {
                        LoadLists();
                        PopulateGrid(true);
                        return;
                    }
                    dt = frmJournal.CRDisplayText;
                }

                // The item ID comes from ThisDTI, while the rate comes from the grid row's
                // DTCInfo. Only the two credit journal names carry text; the other journal fields
                // are sent empty.
                Utils.ServerPostCall<string>("TRDTC/DoRateChange", 
                    new Dictionary<string, object>
                    {
                        { "TRYearID", CurrentCalculationID},
                        { "TRDTCalculationItemID", ThisDTI.ID},
                        { "Rate", dti.ClosingRate },
                        { "TRJournal", string.Empty },
                        { "TRDRJournal", string.Empty },
                        { "TRCRJournal", tr },
                        { "DTJournal", string.Empty },
                        { "DTDRJournal", string.Empty },
                        { "DTCRJournal", dt },
                        { "AfterCurrentYear", AfterCurrentYear },
                        { "LockInfo", LockInfo }
                    }
                );

                // Setting OK before Close tells the caller the rate change was posted.
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }
        
        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }
        
        /// <summary>
        /// Accept is disabled while a cell is being edited, so it cannot be pressed mid-edit, and
        /// enabled again in CellEndEdit.
        /// </summary>
        private void dgvRate_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            // not thread safe refreshes might occur because of the information message
            btnAccept.Enabled = false;
        }

        private void dgvRate_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            // not thread safe refreshes might occur because of the information message
            btnAccept.Enabled = true;
        }

        private void dgvRate_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                // PopulateGrid redraws the grid, and that redraw raises this event again. Skipping
                // it while Redrawing prevents an endless reload loop.
                if (!dgvRate.Redrawing)
                {
                    DataGridViewCell cell = dgvRate.Rows[e.RowIndex].Cells[e.ColumnIndex];
                    // Only input cells in the ClosingRate or OpeningRate columns change newRate.
                    // Any other change still triggers a reload with the current rate.
                    if (((CellTag)cell.Tag).CellType == CellType.Input)
                    {
                        string colName = dgvRate.Columns[cell.ColumnIndex].Name; // cell name
                        if (colName == "ClosingRate" || colName == "OpeningRate")
                            newRate = (decimal)cell.Value;
                    }
                    LoadLists();
                    PopulateGrid(true);
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
                // After an error the grid is reloaded to resync with the server. A second failure
                // is reported separately so it cannot escape the event handler.
                try
                {
                    LoadLists();
                    PopulateGrid(true);
                }
                catch (Exception reloadEx)
                {
                    Program.HandleError(reloadEx);
                }
            }
        }
        
        private void dgvRate_SelectionChanged(object sender, EventArgs e)
        {
            SetNumOp(dgvRate);
        }
        #endregion
        #region Windows Form Stuff
        //** Variables **//
        private System.ComponentModel.IContainer components;
        private ToolStrip tsMain;
        private OneClickEditSpanningDataGridView dgvRate;
        private ToolStripButton btnAccept;
        private ToolStripButton btnCancel;
        //** Overrides **//

        /// <summary>
        /// Override of dispose so we can clean up the components we added.
        /// </summary>
        /// <param name="disposing">Whether this is a disposing command.</param>
        protected override void Dispose(bool disposing)
        {
            // Only managed components are released, and only when disposing is true.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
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
            this.dgvRate.CellValueChanged += new System.EventHandler<RenveFen.Client.Helpers.GridView.CellValueChangedEventArgs>(this.dgvRate_CellValueChanged);
            this.dgvRate.SelectionChanged += new System.EventHandler(this.dgvRate_SelectionChanged);
            // 
            // TRDTRateChange
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(892, 273);
            this.Controls.Add(this.dgvRate);
            this.Controls.Add(this.tsMain);
            this.Name = "TRDTRateChange";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Deferred Tax Calculation - Tax Rate Change";
            this.Load += new System.EventHandler(this.TRDTRateChange_Load);
            this.Controls.SetChildIndex(this.tsMain, 0);
            this.Controls.SetChildIndex(this.dgvRate, 0);
            this.tsMain.ResumeLayout(false);
            this.tsMain.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvRate)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        #endregion
    }
}
