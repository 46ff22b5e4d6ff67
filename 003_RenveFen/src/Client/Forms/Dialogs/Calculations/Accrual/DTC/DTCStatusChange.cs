/*
 * Shows a dialog for changing the tax status or intention of one deferred tax calculation item. On
 * load the form fetches XML from DTC/GetStatusChangeXML, splits the returned DTCInfo list into a
 * main entry and an optional linked entry, decides whether Accept is shown, and draws the grid.
 * Each committed edit to an opening value or rate is stored in a pending field, and the form then
 * fetches and redraws again using it. Accept takes the DTInfo of a grid row and gathers journal
 * names through one or two dialogs, depending on ThisCalculation.NewJNMethodValid. It then posts
 * DTC/DoStatusChange and closes with OK; a cancelled dialog reloads instead and keeps the form
 * open.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml.XPath;
using RenveFen.Client.Forms.Base;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Utilities.Xml;
using RenveFen.Tracer.Serilog;

namespace RenveFen.Client.Forms.Dialogs.Calculations.Accrual.DTC
{
    /// <summary>
    /// Holds the pending opening values and rate between server round trips; the four ID properties
    /// must be set before the form loads, since Load and the server calls read them.
    /// </summary>
    public class DTCStatusChange : StatusBaseForm
    {
        private Guid currentLockID;                     //! The current lock ID
        /// <summary>
        /// Copied into LockInfo.LockID on load; after each fetch LoadLists overwrites
        /// LockInfo.LockID with ThisLock.ID, so this value only seeds the first request.
        /// </summary>
        public Guid CurrentLockID
        {
            get
            {
                return currentLockID;
            }
            set
            {
                currentLockID = value;
            }
        }

        private int currentCompanyID = 0;               //! The Company ID to work with
        /// <summary>
        /// Sent to the server only as LockInfo.ItemID, alongside CalculationType "Company"; neither
        /// server call passes it directly.
        /// </summary>
        public int CurrentCompanyID
        {
            get
            {
                return currentCompanyID;
            }
            set
            {
                currentCompanyID = value;
            }
        }

        private int currentCalculationID;               //! The calculation ID to work with
        /// <summary>
        /// Sent as CalcHeaderID with both the fetch and the status change post.
        /// </summary>
        public int CurrentCalculationID
        {
            get
            {
                return currentCalculationID;
            }
            set
            {
                currentCalculationID = value;
            }
        }

        private long currentItemID;                     //! The ID of the item to apply the change to
        /// <summary>
        /// Passed as DTCalculationItemID only when fetching; the status change post sends
        /// ThisDTI.ID instead, the id of the main entry picked in LoadLists.
        /// </summary>
        public long CurrentItemID
        {
            get
            {
                return currentItemID;
            }
            set
            {
                currentItemID = value;
            }
        }

        /// <summary>
        /// The sole DTCInfo returned, or the one whose LinkedID is null; its opening values and
        /// rate seed the pending fields on load.
        /// </summary>
        private DTCInfo ThisDTI;                //! The primary DTC info to update
        /// <summary>
        /// Set only when the reply holds more than one entry; when NewJNMethodValid is false its
        /// closing rate is made to match the main entry's, and its closing DT change joins the
        /// journal amount.
        /// </summary>
        private DTCInfo ThisLinkedDTI;          //! Data Transfer object for an associated DTC Info
        /// <summary>
        /// Pending values sent with every fetch; they start at zero, are seeded from ThisDTI on
        /// load and are replaced by grid edits.
        /// </summary>
        private decimal newOpeningCA;           //! The new opening CA to apply
        private decimal newOpeningTB;           //! The new opening TB to apply
        /// <summary>
        /// Follows OpeningRate when NewJNMethodValid holds, otherwise ClosingRate, both when seeded
        /// and when edited.
        /// </summary>
        private decimal newRate;                //! The new current rate to apply
        /// <summary>
        /// Set from ThisCalculation.Editable in Workflow and read only there.
        /// </summary>
        private bool Editable;                  //! Whether the current revision is editable

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolStrip tsMain;
        private RenveFen.Client.Helpers.GridView.OneClickEditSpanningDataGridView dgvStatus;
        private System.Windows.Forms.ToolStripButton btnAccept;
        private System.Windows.Forms.ToolStripButton btnCancel;

        /// <summary>
        /// Shared by all instances; each method wraps its body in a DebugCall or TraceCall scope on
        /// it.
        /// </summary>
        private static Tracer.Serilog.Adapters.LoggerAdapter log = Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(DTCStatusChange));

        /**
         * Basic constructor
         * 
         * @return N/A
         */
        public DTCStatusChange()
        {
            // A failure while building the controls goes to the global handler, so the constructor
            // still returns a form.
            try
            {
                //Initialise the cs class
                InitializeComponent();
            }
            catch (Exception ex)
            {
                //Send to the global error handler
                RenveFen.Client.Program.HandleError(ex);
            }
        }

        /**
         * Called when the form initially loads
         * 
         * @param sender The object sending the event
         * @param e The event args
         * 
         * @return N/A
         */
        private void DTCStatusChange_Load(object sender, EventArgs e)
        {
            using (log.DebugCall())
            {
                try
                {
                    // The lock details must be in place before LoadLists, since the fetch sends
                    // LockInfo; the lock id set here is the caller's and is replaced after the
                    // reply.
                    LockInfo.LockID = CurrentLockID;
                    LockInfo.CalculationType = "Company";
                    LockInfo.ItemID = CurrentCompanyID;
                    LockInfo.Screen = "DTStat";

                    //Load the lists
                    LoadLists();

                    //Grab the open and rate values to use by default
                    newOpeningCA = ThisDTI.OpeningCA;
                    // The LoadLists above runs while the pending fields are still zero, so the
                    // first fetch sends 0 for OCA, OTB and Rate; the defaults here come from that
                    // reply, and DoRefresh then fetches again using them.
                    newOpeningTB = ThisDTI.OpeningTB;
                    // The grid edits OpeningRate under the new journal method and ClosingRate
                    // otherwise, so the default rate follows the same column.
                    if (ThisCalculation.NewJNMethodValid)
                    {
                        newRate = ThisDTI.OpeningRate;
                    }
                    else
                    {
                        newRate = ThisDTI.ClosingRate;
                    }

                    //Refresh
                    DoRefresh();
                }
                catch (Exception ex)
                {
                    //Send to the global error handler
                    RenveFen.Client.Program.HandleError(ex);
                }
            }
        }

        /// <summary>
        /// Fetches again with the current pending values, then redraws all rows; the Load handler
        /// calls it once the defaults are seeded.
        /// </summary>
        public override void DoRefresh()
        {
            using (log.DebugCall())
            {
                LoadLists();
                //Populate the grid
                PopulateGrid(true);
            }
        }

        protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
        {
            using (log.DebugCall())
            {
                Dictionary<string, object> local = base.ProcessUpdateLocalData(data);

                // LoadLists casts this entry to List<DTCInfo>, so the key and type must stay as
                // they are; the entries are parsed from the "dtil" part of the reply.
                local["DTInfos"] = XmlHelpers.ParseAndCreateListFromXML<DTCInfo>(data, "dtil");

                return local;
            }
        }

        protected override Dictionary<string, object> ProcessRowLocalData(int rowIndex, XPathNavigator data)
        {
            using (log.DebugCall("rowIndex", rowIndex, "data", data))
            {
                Dictionary<string, object> local = base.ProcessRowLocalData(rowIndex, data);

                // Rows without XML get only the base entries; btnAccept reads the DTInfo entry
                // from the row it picks, and a row lacking it leads to no post.
                if (data != null)
                {
                    local["DTInfo"] = XmlHelpers.ParseAndCreateFromXML<DTCInfo>(data);
                    local["Validate"] = XmlHelpers.ParseAndCreateFromXML<Validate>(data);
                }

                return local;
            }
        }

        /**
         * Loads our various combo boxes
         * 
         * @return N/A
         */
        private void LoadLists()
        {
            using (log.DebugCall())
            {
                // Every fetch carries the pending OCA, OTB and rate together with the lock and the
                // user's roles, so each reload sends the latest grid edits to the server.
                ParseReceivedXML(Utils.ServerPostCall<string>("DTC/GetStatusChangeXML", new Dictionary<string, object>{
                    { "CalcHeaderID", CurrentCalculationID }
                    , { "DTCalculationItemID", CurrentItemID }
                    , { "OCA", newOpeningCA }
                    , { "OTB", newOpeningTB }
                    , { "Rate", newRate }
                    , { "LockInfo", LockInfo }
                    , { "Roles", Program.Roles }
                }));

                // From here on, later calls, including DoStatusChange, send the lock id from this
                // reply rather than CurrentLockID.
                LockInfo.LockID = ThisLock.ID;

                //Grab the DTInfos
                List<DTCInfo> DTInfos = (List<DTCInfo>)LocalData["DTInfos"];

                //If just one
                if (DTInfos.Count == 1)
                {
                    // With one entry it is the main one whatever its LinkedID; otherwise entries
                    // with a null LinkedID go to ThisDTI and the rest to ThisLinkedDTI, the last
                    // of each kind winning, e.g. [A null, B 7] gives ThisDTI A and ThisLinkedDTI
                    // B. Neither field is cleared first, so a value from an earlier load stays
                    // when a later reply lacks that kind.
                    ThisDTI = DTInfos[0];
                }
                else
                {
                    //Iterate
                    foreach (DTCInfo infl in DTInfos)
                    {
                        //If not linked
                        if (infl.LinkedID == null)
                        {
                            //This is the main
                            ThisDTI = infl;
                        }
                        else
                        {
                            //Linked
                            ThisLinkedDTI = infl;
                        }
                    }
                }

                // Run after every fetch so that Accept's visibility follows the calculation's
                // current Editable flag.
                Workflow();
            }
        }

        /**
         * Determines what can be done by the current user under the current revision
         * 
         * @return N/A
         */
        private void Workflow()
        {
            using (log.DebugCall())
            {
                try
                {
                    // Layout is resumed in the finally block, so the toolbar recovers even if a
                    // check throws.
                    tsMain.SuspendLayout();

                    //Nothing by default
                    btnAccept.Visible = false;

                    //Check if we can edit the current revision
                    Editable = false;
                    // Accept is shown only for an editable revision when the user holds the
                    // Preparer or Approver role; every other case leaves it hidden.
                    Editable = ThisCalculation.Editable;

                    if (Program.Roles.Contains("Preparer") && Editable)
                    {
                        //Can initiate approval
                        btnAccept.Visible = true;
                    }

                    // Either role alone is enough; holding both gives the same result.
                    if (Program.Roles.Contains("Approver") && Editable)
                    {
                        //Can seek revision
                        btnAccept.Visible = true;
                    }
                }
                finally
                {
                    tsMain.ResumeLayout();
                }
            }
        }

        /**
         * Fills our grid with data
         * 
         * @param doRedraw Whether to redraw rows
         * 
         * @return N/A
         */
        private void PopulateGrid(bool doRedraw)
        {
            using (log.DebugCall("doRedraw", doRedraw))
            {
                //Update title
                this.Text = "DTC - Tax Status/Intention Change - [" + ThisCompany.Name + " - " + ThisTaxPeriod.Description + "]";

                // Every call in this form passes true, so all rows are redrawn each time.
                DrawGrid(dgvStatus, doRedraw);
            }
        }

        /**
         * Starts the change in status
         * 
         * @param sender The sender invoking the event
         * @param e Event arguments
         * 
         * @return N/A
         */
        private void btnAccept_Click(object sender, EventArgs e)
        {
            using (log.TraceCall("sender", sender, "e", e))
            {
                try
                {
                    // Takes the first row whose Row tag has entries; if none has, GridRow is left
                    // as whatever the last tagged row yielded, which may be a Row without entries
                    // or null.
                    Row GridRow = null;
                    foreach (DataGridViewRow row in dgvStatus.Rows)
                    {
                        if (row.Tag != null)
                        {
                            GridRow = row.Tag as Row;
                            if (GridRow != null)
                            {
                                if (GridRow.LocalData.Count > 0)
                                {
                                    break;
                                }
                            }
                        }
                    }

                    if (GridRow != null)
                    {
                        //Grab the DT
                        DTCInfo GridDTI = null;
                        // GridDTI only gates the change and supplies DefaultJournal; the id and
                        // values posted come from ThisDTI and the pending fields.
                        if (GridRow.LocalData.ContainsKey("DTInfo"))
                        {
                            GridDTI = GridRow.LocalData["DTInfo"] as DTCInfo;
                        }

                        //If not NULL
                        if (GridDTI != null && GridDTI.IsPopulated)
                        {
                            //Details for journal
                            string jName;
                            string drDispText;
                            string crDispText;

                            // The new journal method posts the pending opening values and collects
                            // journal names through DTCNewJournalDetails; the other path
                            // recomputes closing DT and asks for at most one journal with an
                            // amount.
                            if (ThisCalculation.NewJNMethodValid)
                            {
                                //Display those details
                                DTCNewJournalDetails dtcjd = new DTCNewJournalDetails();
                                dtcjd.SetName("Change in tax status");
                                dtcjd.SetDebitJournal("Deferred tax balance sheet");
                                dtcjd.SetCreditJournal("Deferred tax income statement");

                                // Cancelling any dialog fetches and redraws, then returns with the
                                // form still open, so the user can try again.
                                if (dtcjd.ShowDialog(this) != DialogResult.OK)
                                {
                                    LoadLists();
                                    PopulateGrid(true);

                                    return;
                                }

                                //Grab the cr
                                crDispText = dtcjd.CRDisplayText;

                                //Grab the dr
                                drDispText = GridDTI.DefaultJournal;

                                //Check for an existing journal
                                if (String.IsNullOrEmpty(drDispText))
                                {
                                    // With no default journal on the row, the same dialog is shown
                                    // again for a standing journal, and its CR text is what goes
                                    // out as DTCRJournal; when a default exists, that default is
                                    // sent instead.
                                    dtcjd.SetName("Deferred tax - standing journal");
                                    dtcjd.SetDebitJournal("Deferred tax balance sheet");
                                    dtcjd.SetCreditJournal("Deferred tax income statement");

                                    if (dtcjd.ShowDialog(this) != DialogResult.OK)
                                    {
                                        LoadLists();
                                        PopulateGrid(true);

                                        return;
                                    }

                                    //Grab the DR
                                    drDispText = dtcjd.CRDisplayText;
                                }

                                //Do the change
                                Utils.ServerPostCall<string>("DTC/DoStatusChange", new Dictionary<string, object>{
                                    { "CalcHeaderID", CurrentCalculationID }
                                    , { "DTCalculationItemID", ThisDTI.ID }
                                    , { "OCA", newOpeningCA }
                                    , { "OTB", newOpeningTB }
                                    , { "Rate", newRate }
                                    , { "SCJournal", String.Empty }
                                    , { "SCDRJournal", String.Empty }
                                    , { "SCCRJournal", crDispText }
                                    , { "DTCRJournal", drDispText }
                                    , { "LockInfo", LockInfo }
                                });
                            }
                            else
                            {
                                //Recalc the closing DT
                                decimal iClosingDT = DTCInfo.GetDT(ThisDTI.ClosingCA, ThisDTI.ClosingTB, ThisDTI.ClosingRate);

                                // iClosingDT above used the old closing rate; newRate is then
                                // written onto the ThisDTI object itself before the closing DT is
                                // computed again.
                                ThisDTI.ClosingRate = newRate;
                                decimal iNewClosingDT = DTCInfo.GetDT(ThisDTI.ClosingCA, ThisDTI.ClosingTB, ThisDTI.ClosingRate);

                                // Both stay zero when there is no populated linked entry, so the
                                // linked term adds nothing to the amount.
                                decimal iLinkedClosingDT = 0;
                                decimal iNewLinkedClosingDT = 0;

                                if ((ThisLinkedDTI != null) && (ThisLinkedDTI.IsPopulated))
                                {
                                    iLinkedClosingDT = DTCInfo.GetDT(ThisLinkedDTI.ClosingCA, ThisLinkedDTI.ClosingTB, ThisLinkedDTI.ClosingRate);

                                    // The linked entry takes the main entry's new closing rate,
                                    // not its own.
                                    ThisLinkedDTI.ClosingRate = ThisDTI.ClosingRate;
                                    iNewLinkedClosingDT = DTCInfo.GetDT(ThisLinkedDTI.ClosingCA, ThisLinkedDTI.ClosingTB, ThisLinkedDTI.ClosingRate);
                                }

                                // The amount is the total change in closing DT. Example: main 100
                                // becoming 120 and linked 40 becoming 50 gives (120-100)+(50-40) =
                                // 30; with no linked entry it is 20.
                                decimal iAmount = (iNewClosingDT - iClosingDT) + (iNewLinkedClosingDT - iLinkedClosingDT);

                                //Default the data from the row as we may not need to do anything
                                jName = "Change in tax status";
                                // These defaults are posted unchanged when the row already has a
                                // default journal; only without one is the user asked through
                                // DTCJournalDetails, whose name, DR and CR text then replace them.
                                drDispText = "Deferred tax balance sheet";
                                crDispText = GridDTI.DefaultJournal;

                                //Check for an existing journal
                                if (String.IsNullOrEmpty(crDispText))
                                {
                                    //If so prompt
                                    DTCJournalDetails dtcjd = new DTCJournalDetails();
                                    dtcjd.SetName(jName);
                                    dtcjd.SetDebitJournal(drDispText);
                                    dtcjd.SetCreditJournal(crDispText);
                                    // The amount is only shown in the dialog; it is not part of
                                    // the posted data.
                                    dtcjd.SetAmount(iAmount);

                                    if (dtcjd.ShowDialog(this) != DialogResult.OK)
                                    {
                                        LoadLists();
                                        PopulateGrid(true);

                                        return;
                                    }

                                    //Adjust params
                                    jName = dtcjd.JournalName;
                                    drDispText = dtcjd.DRDisplayText;
                                    crDispText = dtcjd.CRDisplayText;
                                }

                                //Do the change
                                Utils.ServerPostCall<string>("DTC/DoStatusChange", new Dictionary<string, object>{
                                    { "CalcHeaderID", CurrentCalculationID }
                                    , { "DTCalculationItemID", ThisDTI.ID }
                                    , { "OCA", 0 }
                                    , { "OTB", 0 }
                                    , { "Rate", newRate }
                                    , { "SCJournal", jName }
                                    , { "SCDRJournal", drDispText }
                                    , { "SCCRJournal", crDispText }
                                    , { "DTCRJournal", String.Empty }
                                    , { "LockInfo", LockInfo }
                                });
                            }

                            //Close up
                            DialogResult = DialogResult.OK;
                            // Success is reported to the caller as OK; an exception from either
                            // post skips this and goes to the global handler, leaving the form
                            // open.
                            Close();
                        }
                    }
                }
                catch (Exception ex)
                {
                    //Send to the global error handler
                    RenveFen.Client.Program.HandleError(ex);
                }
            }
        }

        /**
         * Called when user cancels attempts the change
         * 
         * @param sender The sender invoking the event
         * @param e Event arguments
         * 
         * @return N/A
         */
        private void btnCancel_Click(object sender, EventArgs e)
        {
            using (log.TraceCall("sender", sender, "e", e))
            {
                //Get out
                Close();
            }
        }

        /**
         * Called when user begins edit in cell
         * 
         * @param sender The sender invoking the event
         * @param e Event arguments
         * 
         * @return N/A
         */
        private void dgvStatus_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            using (log.TraceCall("sender", sender, "e", e))
            {
                // Accept stays disabled until edit mode ends, so a change can't be posted while a
                // cell edit is still open.
                btnAccept.Enabled = false;
            }
        }

        /**
         * Called when user ends the edit in cell
         * 
         * @param sender The sender invoking the event
         * @param e Event arguments
         * 
         * @return N/A
         */
        private void dgvStatus_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            using (log.TraceCall("sender", sender, "e", e))
            {
                // Re-enabled as soon as edit mode ends.
                btnAccept.Enabled = true;
            }
        }

        /**
         * Called when value is changed in cell
         * 
         * @param sender The sender invoking the event
         * @param e Event arguments
         * 
         * @return N/A
         */
        private void dgvStatus_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            using (log.TraceCall("sender", sender, "e", e))
            {
                try
                {
                    // Skips changes raised while the grid is redrawing, so a redraw doesn't set
                    // off another fetch and redraw.
                    if (!dgvStatus.Redrawing)
                    {
                        DataGridViewCell dgvcCell = dgvStatus.Rows[e.RowIndex].Cells[e.ColumnIndex];

                        //Check for spanning datagridview
                        if (((CellTag)dgvcCell.Tag).CellType == CellType.Edit)
                        {
                            // Under the new journal method any of the three opening columns is
                            // kept; otherwise only ClosingRate is. Each cast unboxes, so a cell
                            // value not held as a decimal throws into the catch below.
                            if (ThisCalculation.NewJNMethodValid)
                            {
                                switch (dgvStatus.Columns[dgvcCell.ColumnIndex].Name)
                                {
                                    case "OpeningCA":
                                        newOpeningCA = (decimal)dgvcCell.Value;
                                        break;
                                    case "OpeningTB":
                                        newOpeningTB = (decimal)dgvcCell.Value;
                                        break;
                                    case "OpeningRate":
                                        newRate = (decimal)dgvcCell.Value;
                                        break;
                                }
                            }
                            else
                            {
                                //Check for current rate change
                                if (dgvStatus.Columns[dgvcCell.ColumnIndex].Name == "ClosingRate")
                                {
                                    //Set the value
                                    newRate = (decimal)dgvcCell.Value;
                                }
                            }
                        }
                        
                        //Reload and redraw in one step
                        LoadLists();
                        // Every committed change to an edit cell, kept or not, leads to a full
                        // fetch with the pending values, and the grid is redrawn from that fresh
                        // reply.
                        PopulateGrid(true);
                    }
                }
                catch (Exception ex)
                {
                    //Send to the global error handler
                    RenveFen.Client.Program.HandleError(ex);

                    //Recalc
                    try
                    {
                        // After an error the grid is fetched and drawn again from the pending
                        // values rather than the failed edit; a failure here is only logged, so
                        // the handler doesn't raise a second error.
                        LoadLists();
                        PopulateGrid(true);
                    }
                    catch (Exception reloadEx)
                    {
                        log.Error(reloadEx);
                    }
                }
            }
        }

        /**
         * Called when the selection changes on the grid
         * 
         * @param sender The sender invoking the event
         * @param e Event arguments
         * 
         * @return N/A
         */
        private void dgvStatus_SelectionChanged(object sender, EventArgs e)
        {
            using (log.TraceCall("sender", sender, "e", e))
            {
                SetNumOp(dgvStatus);
            }
        }

        /**
         * Disposes of all resources managed by the form
         *
         * @param disposing Whether we are currently disposing
         *
         * @return N/A
         */
        protected override void Dispose(bool disposing)
        {
            using (log.DebugCall("disposing", disposing))
            {
                // Only the container's components are released here; base.Dispose handles the rest
                // of the form.
                if (disposing && (components != null))
                {
                    components.Dispose();
                }
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Builds the toolbar with Accept and Cancel above a grid docked to fill the form, and
        /// wires the Load, button and grid handlers; the constructor runs it, so all seven handlers
        /// are attached before the form is shown.
        /// </summary>
        private void InitializeComponent()
        {
            using (log.DebugCall())
            {
                components = new System.ComponentModel.Container();
                DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
                this.tsMain = new System.Windows.Forms.ToolStrip();
                this.btnAccept = new System.Windows.Forms.ToolStripButton();
                this.btnCancel = new System.Windows.Forms.ToolStripButton();
                this.dgvStatus = new RenveFen.Client.Helpers.GridView.OneClickEditSpanningDataGridView();
                this.tsMain.SuspendLayout();
                ((System.ComponentModel.ISupportInitialize)(this.dgvStatus)).BeginInit();
                this.SuspendLayout();
                // 
                // tsMain
                // 
                this.tsMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnAccept,
            this.btnCancel});
                this.tsMain.Location = new System.Drawing.Point(0, 0);
                this.tsMain.Name = "tsMain";
                this.tsMain.Size = new System.Drawing.Size(1016, 25);
                this.tsMain.TabIndex = 0;
                this.tsMain.Text = "Main Menu";
                // 
                // btnAccept
                // 
                this.btnAccept.Image = RenveFen.Client.Properties.Resources.tick;
                this.btnAccept.ImageTransparentColor = System.Drawing.Color.Transparent;
                this.btnAccept.Name = "btnAccept";
                this.btnAccept.Size = new System.Drawing.Size(60, 22);
                this.btnAccept.Text = "Accept";
                this.btnAccept.Click += new System.EventHandler(this.btnAccept_Click);
                // 
                // btnCancel
                // 
                this.btnCancel.Image = RenveFen.Client.Properties.Resources.cross;
                this.btnCancel.ImageTransparentColor = System.Drawing.Color.Transparent;
                this.btnCancel.Name = "btnCancel";
                this.btnCancel.Size = new System.Drawing.Size(59, 22);
                this.btnCancel.Text = "Cancel";
                this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
                // 
                // dgvStatus
                // 
                this.dgvStatus.AllowUserToAddRows = false;
                this.dgvStatus.AllowUserToDeleteRows = false;
                this.dgvStatus.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
                dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
                dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Window;
                dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
                dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.ControlText;
                dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
                dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
                dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
                this.dgvStatus.DefaultCellStyle = dataGridViewCellStyle1;
                this.dgvStatus.Dock = System.Windows.Forms.DockStyle.Fill;
                this.dgvStatus.Location = new System.Drawing.Point(0, 25);
                this.dgvStatus.Name = "dgvStatus";
                this.dgvStatus.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
                this.dgvStatus.Size = new System.Drawing.Size(1016, 226);
                this.dgvStatus.TabIndex = 1;
                this.dgvStatus.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.dgvStatus_CellBeginEdit);
                this.dgvStatus.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvStatus_CellEndEdit);
                this.dgvStatus.CellValueChanged += new System.EventHandler<RenveFen.Client.Helpers.GridView.CellValueChangedEventArgs>(this.dgvStatus_CellValueChanged);
                this.dgvStatus.SelectionChanged += new System.EventHandler(this.dgvStatus_SelectionChanged);
                // 
                // DTCStatusChange
                // 
                this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
                this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
                this.ClientSize = new System.Drawing.Size(1016, 273);
                this.Controls.Add(this.dgvStatus);
                this.Controls.Add(this.tsMain);
                this.Name = "DTCStatusChange";
                this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
                this.Text = "Deferred Tax Calculation - Tax Status / Intention Change";
                this.Load += new System.EventHandler(this.DTCStatusChange_Load);
                this.Controls.SetChildIndex(this.tsMain, 0);
                this.Controls.SetChildIndex(this.dgvStatus, 0);
                this.tsMain.ResumeLayout(false);
                this.tsMain.PerformLayout();
                ((System.ComponentModel.ISupportInitialize)(this.dgvStatus)).EndInit();
                this.ResumeLayout(false);
                this.PerformLayout();
            }
        }
    }
}
