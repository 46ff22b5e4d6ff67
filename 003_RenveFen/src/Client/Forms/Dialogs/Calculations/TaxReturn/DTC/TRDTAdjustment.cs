/*
 * Edits a deferred tax opening-balance adjustment (revaluation, prior year adjustment or
 * intercompany) and posts it as journals. Each load or edit calls LoadLists, which posts the
 * current ids, adjustment type and opening CA/TB values to TRDTC/GetAdjustmentXML. It then picks
 * the main and linked DTCInfo from the reply and sets the Accept button through Workflow, after
 * which PopulateGrid sets the caption and draws the grid. Editing an opening CA or TB cell stores
 * the figure and repeats that round trip so the grid shows the server's recalculation. Accept
 * collects journal names through DTCNewJournalDetails, posts TRDTC/DoAdjustment and closes with
 * OK.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Dynamic;
using System.Linq;
using System.Windows.Forms;
using System.Xml.XPath;
using RenveFen.Client.Forms.Dialogs.Calculations.Accrual.DTC;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Utilities.Xml;
using RenveFen.Client.Forms.Base;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Utilities;

#endregion

namespace RenveFen.Client.Forms.Dialogs.Calculations.TaxReturn.DTC
{
    public class TRDTAdjustment : StatusBaseForm
    {
        /// <summary>
        /// Drives the caption, the server requests and which journal labels Accept offers.
        /// </summary>
        private DTCOBAdjustType _adjustmentType;

        /// <summary>
        /// Copied from ThisCalculation.Editable in Workflow; together with the user's role it
        /// decides whether Accept is shown.
        /// </summary>
        private bool Editable;

        private IContainer components;
        private ToolStrip tsMain;
        private OneClickEditSpanningDataGridView dgvAdjustment;
        private ToolStripButton btnAccept;
        private ToolStripButton btnCancel;

        /// <summary>
        /// Copied into LockInfo.LockID on load, then replaced by the lock id returned from each
        /// LoadLists call.
        /// </summary>
        public Guid CurrentLockID { get; set; }

        public int CurrentCompanyID { get; set; }

        /// <summary>
        /// Sent to the server as TRYearID.
        /// </summary>
        public int CurrentCalculationID { get; set; }

        /// <summary>
        /// Sent as TRDTCalculationItemID when loading; the adjustment post sends ThisDTI.ID
        /// instead.
        /// </summary>
        public long CurrentItemID { get; set; }

        /// <summary>
        /// When true, the FC opening fields of DTCInfo are read instead of the base ones, and the
        /// flag is sent with each request.
        /// </summary>
        public bool InFC { get; set; }

        #region Properties

        public DTCOBAdjustType AdjustmentType
        {
            get
            {
                return _adjustmentType;
            }

            set
            {
                // Only sets the initial caption; other enum values leave Text as it was, and
                // PopulateGrid later replaces it with one naming the company and year.
                _adjustmentType = value;
                switch (_adjustmentType)
                {
                    case DTCOBAdjustType.Revaluation:
                        Text = @"Deferred Tax Calculation - Revaluation";

                        break;
                    case DTCOBAdjustType.PriorYearAdjustment:
                        Text = @"Deferred Tax Calculation - Prior Year Adjustment";

                        break;
                    case DTCOBAdjustType.IC:
                        Text = @"Deferred Tax Calculation - Intercompany";

                        break;
                }
            }
        }

        #endregion

        #region Constructors andDestructors

        public TRDTAdjustment()
        {
            // Exceptions are passed to Program.HandleError rather than thrown to the caller.
            try
            {
                InitializeComponent();

            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        #endregion

        #region Methods

        private void TRDTAdjustment_Load(object sender, EventArgs e)
        {
            try
            {
                // LockInfo is posted with every request, so it must be filled in before the first
                // LoadLists.
                LockInfo.LockID = CurrentLockID;
                LockInfo.CalculationType = "Company";
                LockInfo.ItemID = CurrentCompanyID;
                LockInfo.Screen = "TRDTAdj";

                LoadLists();

                // The first LoadLists posted OCA and OTB as 0; copying the returned opening values
                // here means the DoRefresh call below sends the real figures.
                if (InFC)
                {
                    newOpeningCA = ThisDTI.FCOpeningCA;
                    newOpeningTB = ThisDTI.FCOpeningTB;
                }
                else
                {
                    newOpeningCA = ThisDTI.OpeningCA;
                    newOpeningTB = ThisDTI.OpeningTB;
                }

                DoRefresh();
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        /// <summary>
        /// Used only for the year description in the caption.
        /// </summary>
        private TRYear ThisTRYear;

        private DTCInfo ThisDTI;
        /// <summary>
        /// Holds the reply entry that has a LinkedID when the server returns more than one.
        /// </summary>
        private DTCInfo ThisLinkedDTI;

        public override void DoRefresh()
        {
            LoadLists();
            PopulateGrid(true);
        }

        protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
        {
            // Adds the year's DTCInfo list (from "dtil" nodes) and its TRYear under the keys that
            // LoadLists reads from LocalData; with null data only the base entries are returned.
            var retval = base.ProcessUpdateLocalData(data);

            if (data == null)
            {
                return retval;
            }
            retval["DTInfos"] = XmlHelpers.ParseAndCreateListFromXML<DTCInfo>(data, "dtil");
            retval["TRYear"] = XmlHelpers.ParseAndCreateFromXML<TRYear>(data, null);

            return retval;
        }

        protected override Dictionary<string, object> ProcessRowLocalData(int rowIndex, XPathNavigator data)
        {
            // Per-row data; btnAccept_Click reads the "DTInfo" entry from a row's Tag and requires
            // it to be populated.
            var retval = base.ProcessRowLocalData(rowIndex, data);

            if (data == null)
            {
                return retval;
            }
            retval["DTInfo"] = XmlHelpers.ParseAndCreateFromXML<DTCInfo>(data, null);
            retval["Validate"] = XmlHelpers.ParseAndCreateFromXML<Validate>(data, null);

            return retval;
        }

        /// <summary>
        /// Values posted as OCA and OTB by LoadLists; they start at 0, are set from ThisDTI on load
        /// and are changed by decimal cell edits.
        /// </summary>
        private decimal newOpeningCA = 0, newOpeningTB = 0;

        private void LoadLists()
        {
            ParseReceivedXML(
                Utils.ServerPostCall<string>("TRDTC/GetAdjustmentXML",
                    new Dictionary<string, dynamic>
                    {
                        { "TRYearID", CurrentCalculationID },
                        { "TRDTCalculationItemID", CurrentItemID },
                        { "InFC", InFC },
                        { "AdjustmentType", _adjustmentType },
                        { "OCA", newOpeningCA },
                        { "OTB", newOpeningTB },
                        { "LockInfo", LockInfo },
                        { "Roles", Program.Roles },

                    }));

            // Keeps the lock id the server returned so later requests carry it.
            LockInfo.LockID = ThisLock.ID;
            List<DTCInfo> DTIs = (List<DTCInfo>)LocalData["DTInfos"];
            // With exactly one entry it becomes ThisDTI. Otherwise, entries without LinkedID go to
            // ThisDTI and those with one go to ThisLinkedDTI, the last of each winning. With zero
            // entries ThisDTI keeps its previous value.
            if (DTIs.Count == 1)
            {
                ThisDTI = DTIs[0];
            }
            else
            {
                foreach (var dti in DTIs)
                {
                    if (!dti.LinkedID.HasValue)
                    {
                        ThisDTI = dti;
                    }
                    else
                    {
                        ThisLinkedDTI = dti;
                    }
                }
            }
            ThisTRYear = (TRYear)LocalData["TRYear"];

            Workflow();
        }

        private void Workflow()
        {
            try
            {
                tsMain.SuspendLayout();

                #region Buttons

                // Accept starts hidden and is shown only when the calculation is editable and the
                // user holds Preparer or Approver.
                btnAccept.Visible = false;

                #endregion

                Editable = false;
                Editable = ThisCalculation.Editable;

                if (Program.Roles.Contains("Preparer") && Editable)
                {
                    btnAccept.Visible = true;
                }
                if (Program.Roles.Contains("Approver") && Editable)
                {
                    btnAccept.Visible = true;
                }
            }
            finally
            {
                // Runs in finally so the toolstrip layout is resumed even if reading
                // ThisCalculation throws.
                tsMain.ResumeLayout();
            }
        }

        private void PopulateGrid(bool doRedraw)
        {
            // Caption format is "TR - DTC - <type> - [<company> - <year>]"; other types keep the
            // current caption.
            if (_adjustmentType == DTCOBAdjustType.Revaluation)
            {
                Text = @"TR - DTC - Revaluation" + @" - [" + ThisCompany.Name + @" - " + ThisTRYear.Description + @"]";
            }
            else if (_adjustmentType == DTCOBAdjustType.PriorYearAdjustment)
            {
                Text = @"TR - DTC - PYA" + @" - [" + ThisCompany.Name + @" - " + ThisTRYear.Description + @"]";
            }
            else if (_adjustmentType == DTCOBAdjustType.IC)
            {
                Text = @"TR - DTC - IC" + @" - [" + ThisCompany.Name + @" - " + ThisTRYear.Description + @"]";
            }

            DrawGrid(dgvAdjustment, doRedraw);
        }

        #endregion

        #region Events

        private void btnAccept_Click(object sender, EventArgs e)
        {
            try
            {
                // Uses the first row whose Tag is a Row with local data. If none breaks the loop,
                // data holds the last row's Tag cast, which the checks below reject if it is null
                // or lacks "DTInfo".
                Row data = null;
                foreach (DataGridViewRow row in dgvAdjustment.Rows)
                {
                    if (row.Tag != null)
                    {
                        data = row.Tag as Row;
                        if (data != null && data.LocalData.Count > 0)
                        {
                            break;
                        }
                    }
                }

                if (data == null)
                {
                    return;
                }
                DTCInfo thisDTCInfo = null;
                if (data.LocalData.ContainsKey("DTInfo"))
                {
                    thisDTCInfo = data.LocalData["DTInfo"] as DTCInfo;
                }

                // Nothing is posted unless the row's DTCInfo exists and is populated.
                if (thisDTCInfo == null || !thisDTCInfo.IsPopulated)
                {
                    return;
                }
                // Name and credit journal depend on the adjustment type; the debit journal is
                // always the deferred tax balance sheet.
                DTCNewJournalDetails DTCJournal = new DTCNewJournalDetails { AdjustmentType = _adjustmentType };
                if (_adjustmentType == DTCOBAdjustType.Revaluation)
                {
                    DTCJournal.SetName("Revaluation");
                    DTCJournal.SetCreditJournal("Deferred tax income statement");
                }
                else if (_adjustmentType == DTCOBAdjustType.PriorYearAdjustment)
                {
                    DTCJournal.SetName("Prior year adjustment");
                    DTCJournal.SetCreditJournal("Deferred tax income statement");
                }
                else if (_adjustmentType == DTCOBAdjustType.IC)
                {
                    DTCJournal.SetName("Intercompany transfer of deferred tax");
                    DTCJournal.SetCreditJournal("Intercompany");
                }
                DTCJournal.SetDebitJournal("Deferred tax balance sheet");

                // On cancel the dialog stays open and is reloaded from the server and redrawn.
                if (DTCJournal.ShowDialog(this) != DialogResult.OK)
                {
                    LoadLists();
                    PopulateGrid(true);
                    return;
                }

                // Credit journal picked for the adjustment itself; the deferred tax credit journal
                // comes from the row's default.
                var adjCRJournal = DTCJournal.CRDisplayText;
                var dtCRJournal = thisDTCInfo.DefaultJournal;

                //prompt if no standing journal existing as they will not be able to process without one.
                if (string.IsNullOrEmpty(dtCRJournal))
                {
                    // The same dialog instance is relabelled and shown again; its CRDisplayText
                    // then replaces the empty default.
                    DTCJournal.SetName("Deferred tax - standing journal");
                    DTCJournal.SetDebitJournal("Deferred tax balance sheet");
                    DTCJournal.SetCreditJournal("Deferred tax income statement");

                    if (DTCJournal.ShowDialog(this) != DialogResult.OK)
                    {
                        LoadLists();
                        PopulateGrid(true);
                        return;
                    }

                    dtCRJournal = DTCJournal.CRDisplayText;
                }

                // Posts the opening figures from the row's DTCInfo, FC or base by InFC, rather
                // than newOpeningCA and newOpeningTB.
                var currentOCA = InFC ? thisDTCInfo.FCOpeningCA : thisDTCInfo.OpeningCA;
                var currentOTB = InFC ? thisDTCInfo.FCOpeningTB : thisDTCInfo.OpeningTB;
                Utils.ServerPostCall<string>("TRDTC/DoAdjustment",
                    new Dictionary<string, dynamic>
                    {
                        { "TRYearID", CurrentCalculationID },
                        { "TRDTCalculationItemID", ThisDTI.ID },
                        { "IsFC", InFC },
                        { "OCA", currentOCA },
                        { "OTB", currentOTB },
                        { "AdjCRJournal", adjCRJournal },
                        { "DTCRJournal", dtCRJournal },
                        { "AdjustmentType", _adjustmentType },
                        { "LockInfo", LockInfo },
                    });

                // OK is set only after the post returns; if it throws, HandleError reports it and
                // the dialog stays open.
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception exception)
            {
                Program.HandleError(exception);
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void dgvAdjustment_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            // Accept cannot be clicked while a cell is in edit mode and is re-enabled when editing
            // ends.
            btnAccept.Enabled = false;
        }

        private void dgvAdjustment_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            btnAccept.Enabled = true;
        }

        /// <summary>
        /// Handles the CellValueChanged event of the dgvAdjustment control.
        /// </summary>
        /// <param name="sender">
        /// The source of the
        /// event.
        /// </param>
        /// <param name="e">
        /// The
        /// <see cref="DataGridViewCellEventArgs" />
        /// instance containing the event data.
        /// </param>
        private void dgvAdjustment_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                // Skipped while the grid redraws, since values written by DrawGrid would otherwise
                // each trigger another server reload.
                if (!dgvAdjustment.Redrawing)
                {
                    var cel = dgvAdjustment.Rows[e.RowIndex].Cells[e.ColumnIndex];
                    // Only decimal cells in the OpeningCA or OpeningTB columns change the stored
                    // figures, but any value change reloads. For example, typing 1500 in OpeningCA
                    // sets newOpeningCA to 1500, LoadLists posts OCA=1500, and the grid is redrawn
                    // with the server's figures.
                    if (((CellTag)cel.Tag).CellType == CellType.Decimal)
                    {
                        switch (dgvAdjustment.Columns[cel.ColumnIndex].Name)
                        {
                            case "OpeningCA":
                                newOpeningCA = (decimal)cel.Value;

                                break;
                            case "OpeningTB":
                                newOpeningTB = (decimal)cel.Value;

                                break;
                        }
                    }

                    LoadLists();
                    PopulateGrid(true);
                }
            }
            catch (Exception exception)
            {
                // After an error the grid is reloaded to match the server again, and a failure of
                // that reload is reported separately.
                Program.HandleError(exception);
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

        private void dgvAdjustment_SelectionChanged(object sender, EventArgs e)
        {
            // Passes the grid to the base form's SetNumOp on every selection change.
            SetNumOp(dgvAdjustment);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing
                && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the toolbar and the grid and attaches the Load, button and grid handlers that
        /// drive the flow above.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        private void InitializeComponent()
        {
            components = new Container();
            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
            tsMain = new ToolStrip();
            btnAccept = new ToolStripButton();
            btnCancel = new ToolStripButton();
            dgvAdjustment = new OneClickEditSpanningDataGridView();
            tsMain.SuspendLayout();
            ((ISupportInitialize)dgvAdjustment).BeginInit();
            SuspendLayout();
            // 
            // tsMain
            // 
            tsMain.Items.AddRange(new ToolStripItem[] { btnAccept, btnCancel });
            tsMain.Location = new System.Drawing.Point(0, 0);
            tsMain.Name = "tsMain";
            tsMain.Size = new System.Drawing.Size(892, 25);
            tsMain.TabIndex = 0;
            tsMain.Text = "Main Menu";
            // 
            // btnAccept
            // 
            btnAccept.Image = Properties.Resources.tick;
            btnAccept.ImageTransparentColor = System.Drawing.Color.Transparent;
            btnAccept.Name = "btnAccept";
            btnAccept.Size = new System.Drawing.Size(60, 22);
            btnAccept.Text = "Accept";
            btnAccept.Click += btnAccept_Click;
            // 
            // btnCancel
            // 
            btnCancel.Image = Properties.Resources.cross;
            btnCancel.ImageTransparentColor = System.Drawing.Color.Transparent;
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(59, 22);
            btnCancel.Text = "Cancel";
            btnCancel.Click += btnCancel_Click;
            // 
            // dgvAdjustment
            // 
            dgvAdjustment.AllowUserToAddRows = false;
            dgvAdjustment.AllowUserToDeleteRows = false;
            dgvAdjustment.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewCellStyle1.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = DataGridViewTriState.True;
            dgvAdjustment.DefaultCellStyle = dataGridViewCellStyle1;
            dgvAdjustment.Dock = DockStyle.Fill;
            dgvAdjustment.Location = new System.Drawing.Point(0, 25);
            dgvAdjustment.Name = "dgvAdjustment";
            dgvAdjustment.SelectionMode = DataGridViewSelectionMode.CellSelect;
            dgvAdjustment.Size = new System.Drawing.Size(892, 226);
            dgvAdjustment.TabIndex = 1;
            dgvAdjustment.CellBeginEdit += dgvAdjustment_CellBeginEdit;
            dgvAdjustment.CellEndEdit += dgvAdjustment_CellEndEdit;
            dgvAdjustment.CellValueChanged += dgvAdjustment_CellValueChanged;
            dgvAdjustment.SelectionChanged += dgvAdjustment_SelectionChanged;
            // 
            // TRDTAdjustment
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(892, 273);
            Controls.Add(dgvAdjustment);
            Controls.Add(tsMain);
            Name = @"TRDTAdjustment";
            StartPosition = FormStartPosition.CenterParent;
            Text = @"Deferred Tax Calculation - Prior Year Adjustment / Revaluation";
            Load += TRDTAdjustment_Load;
            Controls.SetChildIndex(tsMain, 0);
            Controls.SetChildIndex(dgvAdjustment, 0);
            tsMain.ResumeLayout(false);
            tsMain.PerformLayout();
            ((ISupportInitialize)dgvAdjustment).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

    }
}
