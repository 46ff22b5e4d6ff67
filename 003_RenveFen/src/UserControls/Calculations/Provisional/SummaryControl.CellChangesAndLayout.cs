/*
 * Turns edits in the provisional header grid into server updates, then reloads and redraws the
 * grid so it shows the server's result. A checkbox edit in the Chooser or InEstimateChooser column
 * toggles an estimation type for the header. Any other editable cell is read as a decimal and
 * posted either as the estimated tax payable or as a header column value. The rest of the class
 * builds the toolbar and grid layout and releases the designer's components when the control is
 * disposed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using AutoMapper;
using NJsonSchema;
using SpreadsheetGear;
using RenveFen.Data;
using RenveFen.Helpers;
using RenveFen.UserControls.Base;
using DevExpress.Utils;
using DevExpress.XtraTab.Buttons;
using RenveFen.Forms.Dialogs;

namespace RenveFen.UserControls.Calculations.Provisional
{
    public partial class SummaryControl : MappableControl
    {
        private void dgvProvHeader_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                // Redrawing is checked so that values written while the grid is being filled are
                // not posted back as user edits.
                if (!dgvProvHeader.Redrawing)
                {
                    DataGridViewCell dgvCell = dgvProvHeader.Rows[e.RowIndex].Cells[e.ColumnIndex];
                    if (dgvCell.ReadOnly) return;

                    // The cell tag carries the server ID that each update call sends, whether that
                    // is a header ID or a header column ID.
                    CellTag tag = (CellTag)dgvCell.Tag;

                    RenveFen.Data.Grid.Row row = dgvProvHeader.Rows[e.RowIndex].Tag as RenveFen.Data.Grid.Row;
                    RenveFen.Data.ProvEstimationType provEstimationType = null;
                    // The row's estimation type is only present in LocalData for estimation-type
                    // rows, so it stays null on other rows.
                    if (row.LocalData.ContainsKey("ProvEstimationType"))
                        provEstimationType = row.LocalData["ProvEstimationType"] as RenveFen.Data.ProvEstimationType;

                    string gridCol = dgvProvHeader.Columns[e.ColumnIndex].Name;
                    if (gridCol == "Chooser" ||
                        gridCol == "InEstimateChooser")
                    {
                        bool useEstimationType = (bool)dgvCell.Value;
                        // Only unticking Chooser asks for confirmation, because losing related CTC
                        // / RTC changes only happens there; unticking InEstimateChooser goes
                        // straight through.
                        if (!useEstimationType && gridCol == "Chooser" &&
                            System.Windows.Forms.MessageBox.Show("By deselecting this item, any changes related to the estimate type in the CTC / RTC calculations will be lost.\n\nDo you want to continue?", "Please Confirm:",
                                    MessageBoxButtons.YesNo) == DialogResult.No)
                        {
                            // Assigning Value raises this event again, so the restored true
                            // re-enters this handler unless Redrawing is set.
                            dgvCell.Value = true;
                            return;
                        }

                        int? selGroupID = null;
                        // A group is only needed when ticking a type on a division whose header
                        // has no group yet. In every other case the header's existing GroupID,
                        // possibly null, is sent.
                        if (useEstimationType && !ThisProvHeader.GroupID.HasValue && ThisCompany.IsDivision)
                        {

                            // With exactly one company group, that group is taken without asking.
                            // For example, if ThisCompanyGroups holds just ID 7, selGroupID
                            // becomes 7.
                            if (ThisCompanyGroups.Count == 1)
                                selGroupID = ThisCompanyGroups[0].ID;
                            else
                            {
                                GroupSelector frmGroupSelect = new GroupSelector(false);
                                frmGroupSelect.CurrentCompanyID = CurrentCompanyID;
                                // This branch only runs when IsDivision is true, so the selector
                                // is always set to legal entities here.
                                frmGroupSelect.SelectionType = ThisCompany.IsDivision == true ? GroupSelector.GroupSelectionType.LegalEntities : GroupSelector.GroupSelectionType.Divisions;
                                if (frmGroupSelect.ShowDialog(this) == DialogResult.OK)
                                    selGroupID = frmGroupSelect.SelectedGroup.ID;
                            }
                            // Closing the selector without a group stops the update, and nothing
                            // is posted.
                            if (!selGroupID.HasValue) return;
                        }
                        else
                            selGroupID = ThisProvHeader.GroupID;

                        switch (gridCol)
                        {
                            case "Chooser":
                                Utils.ServerPostCall<string>("ProvHeader/UpdateEstimationType", new Dictionary<string, object>
                                {
                                    { "ProvHeaderID", tag.ItemID.Value },
                                    { "GroupID", selGroupID },
                                    { "ProvEstimationTypeID", provEstimationType.ID },
                                    { "Selected", useEstimationType },
                                    { "LockInfo", LockInfo }
                                });
                                break;
                            case "InEstimateChooser":
                                Utils.ServerPostCall<string>("ProvHeader/UpdateUseInEstimate", new Dictionary<string, object>
                                {
                                    { "ProvHeaderID", tag.ItemID.Value },
                                    { "ProvEstimationTypeID", provEstimationType.ID },
                                    { "Selected", useEstimationType },
                                    { "LockInfo", LockInfo }
                                });
                                break;
                        }
                    }
                    else
                    {
                        // Any column other than the two checkbox columns is expected to hold a
                        // decimal value.
                        decimal value = (decimal)dgvCell.Value;
                        if (tag.CellType == RenveFen.Data.CellType.EstimatedTaxPayable)
                        {
                            Utils.ServerPostCall<string>("ProvHeader/UpdateEstimatedTaxPayable", new Dictionary<string, object>
                            {
                                { "ProvHeaderID", tag.ItemID.Value },
                                { "EstimatedTaxPayable", value },
                                { "LockInfo", LockInfo }
                            });
                        }
                        else
                        {
                            string Section = "";
                            // Rows from index 16 onward are posted with the "Royalty Tax" section.
                            // For example, an edit at row 15 sends an empty Section, and an edit
                            // at row 16 sends "Royalty Tax".
                            if (e.RowIndex > 15) Section = "Royalty Tax";
                            Utils.ServerPostCall<string>("ProvHeader/UpdateProvHeaderColValue", new Dictionary<string, object>
                            {
                                { "ProvHeaderColID", tag.ItemID.Value },
                                { "Value", value},
                                { "Section", Section },
                                { "LockInfo", LockInfo }
                            });
                        }
                    }

                    // Reloading and repopulating after each post replaces the edited cell with the
                    // server's recalculated values. DoRefresh then notifies other views tied to
                    // this control's Identity.
                    LoadData();
                    PopulateGrid();
                    Program.DoRefresh(this.Identity);
                }
            }
            catch (Exception exc)
            {
                Program.HandleError(exc, Program.Severity.Medium);
                // After a failure the grid is reloaded from the server, which drops the edit that
                // could not be saved.
                LoadData();
                PopulateGrid();
            }
        }

        private void dgvProvHeader_SelectionChanged(object sender, EventArgs e)
        {
            // Each selection change passes the grid to SetNumOp.
            SetNumOp(dgvProvHeader);
        }

        #region Windows Form Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only the designer's component container is disposed here; the base class handles the
            // rest.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SummaryControl));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.tsMain = new System.Windows.Forms.ToolStrip();
            this.btnGo = new System.Windows.Forms.ToolStripDropDownButton();
            this.royaltiesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.rtcToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.trialBalanceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.workbookToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tssGo = new System.Windows.Forms.ToolStripSeparator();
            this.btnAddNew = new System.Windows.Forms.ToolStripButton();
            this.btnDelete = new System.Windows.Forms.ToolStripButton();
            this.btnPrint = new System.Windows.Forms.ToolStripSplitButton();
            this.selectPrintCalculationsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.btnExport = new System.Windows.Forms.ToolStripSplitButton();
            this.selectCalculationsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tssPrepare = new System.Windows.Forms.ToolStripSeparator();
            this.btnSubmitReview = new System.Windows.Forms.ToolStripButton();
            this.btnSubmitApproval = new System.Windows.Forms.ToolStripButton();
            this.tssApprove = new System.Windows.Forms.ToolStripSeparator();
            this.btnReviewed = new System.Windows.Forms.ToolStripButton();
            this.btnApprove = new System.Windows.Forms.ToolStripButton();
            this.btnReject = new System.Windows.Forms.ToolStripButton();
            this.tssState = new System.Windows.Forms.ToolStripSeparator();
            this.tslState = new System.Windows.Forms.ToolStripLabel();
            this.txtState = new System.Windows.Forms.ToolStripTextBox();
            this.tssFC = new System.Windows.Forms.ToolStripSeparator();
            this.btnFC = new RenveFen.Helpers.Components.CheckedToolstripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.btnShowMappings = new System.Windows.Forms.ToolStripButton();
            this.dgvProvHeader = new RenveFen.Helpers.GridView.OneClickEditSpanningDataGridView();
            this.tsMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvProvHeader)).BeginInit();
            this.SuspendLayout();
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.barDockControlTop.Location = new System.Drawing.Point(0, 25);
            this.barDockControlTop.Manager = null;
            this.barDockControlTop.Size = new System.Drawing.Size(1114, 0);
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barDockControlBottom.Location = new System.Drawing.Point(0, 694);
            this.barDockControlBottom.Manager = null;
            this.barDockControlBottom.Size = new System.Drawing.Size(1114, 0);
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.barDockControlLeft.Location = new System.Drawing.Point(0, 25);
            this.barDockControlLeft.Manager = null;
            this.barDockControlLeft.Size = new System.Drawing.Size(0, 669);
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.barDockControlRight.Location = new System.Drawing.Point(1114, 25);
            this.barDockControlRight.Manager = null;
            this.barDockControlRight.Size = new System.Drawing.Size(0, 669);
            // 
            // tsMain
            // 
            this.tsMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
        this.btnGo,
        this.tssGo,
        this.btnAddNew,
        this.btnDelete,
        this.btnPrint,
        this.btnExport,
        this.tssPrepare,
        this.btnSubmitReview,
        this.btnSubmitApproval,
        this.tssApprove,
        this.btnReviewed,
        this.btnApprove,
        this.btnReject,
        this.tssState,
        this.tslState,
        this.txtState,
        this.tssFC,
        this.btnFC,
        this.toolStripSeparator1,
        this.btnShowMappings});
            this.tsMain.Location = new System.Drawing.Point(0, 0);
            this.tsMain.Name = "tsMain";
            this.tsMain.Size = new System.Drawing.Size(1114, 25);
            this.tsMain.TabIndex = 0;
            this.tsMain.Text = "Main Menu";
            // 
            // btnGo
            // 
            this.btnGo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnGo.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
        this.royaltiesToolStripMenuItem,
        this.trialBalanceToolStripMenuItem,
        this.workbookToolStripMenuItem});
            this.btnGo.Image = ((System.Drawing.Image)(resources.GetObject("btnGo.Image")));
            this.btnGo.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnGo.Name = "btnGo";
            this.btnGo.Size = new System.Drawing.Size(44, 22);
            this.btnGo.Text = "&Go...";
            this.btnGo.ToolTipText = "Navigate to related calculations";
            // 
            // royaltiesToolStripMenuItem
            // 
            this.royaltiesToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
        this.rtcToolStripMenuItem});
            this.royaltiesToolStripMenuItem.Name = "royaltiesToolStripMenuItem";
            this.royaltiesToolStripMenuItem.Size = new System.Drawing.Size(139, 22);
            this.royaltiesToolStripMenuItem.Text = "&Royalties";
            // 
            // rtcToolStripMenuItem
            // 
            this.rtcToolStripMenuItem.Name = "rtcToolStripMenuItem";
            this.rtcToolStripMenuItem.Size = new System.Drawing.Size(93, 22);
            this.rtcToolStripMenuItem.Text = "&RTC";
            this.rtcToolStripMenuItem.Click += new System.EventHandler(this.rtcToolStripMenuItem_Click);
            // 
            // trialBalanceToolStripMenuItem
            // 
            this.trialBalanceToolStripMenuItem.Name = "trialBalanceToolStripMenuItem";
            this.trialBalanceToolStripMenuItem.Size = new System.Drawing.Size(139, 22);
            this.trialBalanceToolStripMenuItem.Text = "&Trial Balance";
            this.trialBalanceToolStripMenuItem.Click += new System.EventHandler(this.trialBalanceToolStripMenuItem_Click);
            // 
            // workbookToolStripMenuItem
            // 
            this.workbookToolStripMenuItem.Name = "workbookToolStripMenuItem";
            this.workbookToolStripMenuItem.Size = new System.Drawing.Size(139, 22);
            this.workbookToolStripMenuItem.Text = "&Workbook";
            this.workbookToolStripMenuItem.Click += new System.EventHandler(this.workbookToolStripMenuItem_Click);
            // 
            // tssGo
            // 
            this.tssGo.Name = "tssGo";
            this.tssGo.Size = new System.Drawing.Size(6, 25);
            // 
            // btnAddNew
            // 
            this.btnAddNew.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnAddNew.Image = global::RenveFen.Properties.Resources.add;
            this.btnAddNew.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnAddNew.Name = "btnAddNew";
            this.btnAddNew.Size = new System.Drawing.Size(23, 22);
            this.btnAddNew.Text = "Add New";
            this.btnAddNew.Visible = false;
            this.btnAddNew.Click += new System.EventHandler(this.btnAddNew_Click);
            // 
            // btnDelete
            // 
            this.btnDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnDelete.Enabled = false;
            this.btnDelete.Image = global::RenveFen.Properties.Resources.delete;
            this.btnDelete.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(23, 22);
            this.btnDelete.Text = "Delete";
            this.btnDelete.Visible = false;
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // btnPrint
            // 
            this.btnPrint.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnPrint.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
        this.selectPrintCalculationsToolStripMenuItem});
            this.btnPrint.Image = ((System.Drawing.Image)(resources.GetObject("btnPrint.Image")));
            this.btnPrint.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnPrint.Name = "btnPrint";
            this.btnPrint.Size = new System.Drawing.Size(57, 22);
            this.btnPrint.Text = "&Print...";
            this.btnPrint.ButtonClick += new System.EventHandler(this.btnPrint_ButtonClick);
            // 
            // selectPrintCalculationsToolStripMenuItem
            // 
            this.selectPrintCalculationsToolStripMenuItem.Name = "selectPrintCalculationsToolStripMenuItem";
            this.selectPrintCalculationsToolStripMenuItem.Size = new System.Drawing.Size(182, 22);
            this.selectPrintCalculationsToolStripMenuItem.Text = "&Select Calculations...";
            this.selectPrintCalculationsToolStripMenuItem.Click += new System.EventHandler(this.selectPrintCalculationsToolStripMenuItem_Click);
            // 
            // btnExport
            // 
            this.btnExport.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnExport.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
        this.selectCalculationsToolStripMenuItem});
            this.btnExport.Image = ((System.Drawing.Image)(resources.GetObject("btnExport.Image")));
            this.btnExport.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnExport.Name = "btnExport";
            this.btnExport.Size = new System.Drawing.Size(66, 22);
            this.btnExport.Text = "Export...";
            this.btnExport.ToolTipText = "Export...";
            this.btnExport.ButtonClick += new System.EventHandler(this.btnExport_ButtonClick);
            // 
            // selectCalculationsToolStripMenuItem
            // 
            this.selectCalculationsToolStripMenuItem.Name = "selectCalculationsToolStripMenuItem";
            this.selectCalculationsToolStripMenuItem.Size = new System.Drawing.Size(182, 22);
            this.selectCalculationsToolStripMenuItem.Text = "&Select Calculations...";
            this.selectCalculationsToolStripMenuItem.Click += new System.EventHandler(this.selectCalculationsToolStripMenuItem_Click);
            // 
            // tssPrepare
            // 
            this.tssPrepare.Name = "tssPrepare";
            this.tssPrepare.Size = new System.Drawing.Size(6, 25);
            this.tssPrepare.Visible = false;
            // 
            // btnSubmitReview
            // 
            this.btnSubmitReview.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnSubmitReview.Image = ((System.Drawing.Image)(resources.GetObject("btnSubmitReview.Image")));
            this.btnSubmitReview.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnSubmitReview.Name = "btnSubmitReview";
            this.btnSubmitReview.Size = new System.Drawing.Size(107, 22);
            this.btnSubmitReview.Text = "Submit for Review";
            this.btnSubmitReview.Visible = false;
            this.btnSubmitReview.Click += new System.EventHandler(this.btnSubmitReview_Click);
            // 
            // btnSubmitApproval
            // 
            this.btnSubmitApproval.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnSubmitApproval.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnSubmitApproval.Name = "btnSubmitApproval";
            this.btnSubmitApproval.Size = new System.Drawing.Size(118, 22);
            this.btnSubmitApproval.Text = "Submit for Approval";
            this.btnSubmitApproval.Visible = false;
            this.btnSubmitApproval.Click += new System.EventHandler(this.btnSubmitApproval_Click);
            // 
            // tssApprove
            // 
            this.tssApprove.Name = "tssApprove";
            this.tssApprove.Size = new System.Drawing.Size(6, 25);
            this.tssApprove.Visible = false;
            // 
            // btnReviewed
            // 
            this.btnReviewed.Image = global::RenveFen.Properties.Resources.tick_blue;
            this.btnReviewed.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.btnReviewed.Name = "btnReviewed";
            this.btnReviewed.Size = new System.Drawing.Size(77, 22);
            this.btnReviewed.Text = "Reviewed";
            this.btnReviewed.Visible = false;
            this.btnReviewed.Click += new System.EventHandler(this.btnReviewed_Click);
            // 
            // btnApprove
            // 
            this.btnApprove.Image = global::RenveFen.Properties.Resources.tick;
            this.btnApprove.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.btnApprove.Name = "btnApprove";
            this.btnApprove.Size = new System.Drawing.Size(72, 22);
            this.btnApprove.Text = "Approve";
            this.btnApprove.Visible = false;
            this.btnApprove.Click += new System.EventHandler(this.btnApprove_Click);
            // 
            // btnReject
            // 
            this.btnReject.Image = global::RenveFen.Properties.Resources.cross;
            this.btnReject.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.btnReject.Name = "btnReject";
            this.btnReject.Size = new System.Drawing.Size(59, 22);
            this.btnReject.Text = "Reject";
            this.btnReject.Visible = false;
            this.btnReject.Click += new System.EventHandler(this.btnReject_Click);
            // 
            // tssState
            // 
            this.tssState.Name = "tssState";
            this.tssState.Size = new System.Drawing.Size(6, 25);
            // 
            // tslState
            // 
            this.tslState.Name = "tslState";
            this.tslState.Size = new System.Drawing.Size(39, 22);
            this.tslState.Text = "State :";
            // 
            // txtState
            // 
            this.txtState.Name = "txtState";
            this.txtState.ReadOnly = true;
            this.txtState.Size = new System.Drawing.Size(100, 25);
            this.txtState.ToolTipText = "Calculation State";
            // 
            // tssFC
            // 
            this.tssFC.Name = "tssFC";
            this.tssFC.Size = new System.Drawing.Size(6, 25);
            // 
            // btnFC
            // 
            this.btnFC.Image = ((System.Drawing.Image)(resources.GetObject("btnFC.Image")));
            this.btnFC.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnFC.Name = "btnFC";
            this.btnFC.Size = new System.Drawing.Size(134, 22);
            this.btnFC.Text = "Functional Currency";
            this.btnFC.Click += new System.EventHandler(this.btnFC_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // btnShowMappings
            // 
            this.btnShowMappings.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnShowMappings.Image = ((System.Drawing.Image)(resources.GetObject("btnShowMappings.Image")));
            this.btnShowMappings.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnShowMappings.Name = "btnShowMappings";
            this.btnShowMappings.Size = new System.Drawing.Size(131, 19);
            this.btnShowMappings.Text = "Workbook Mappings...";
            this.btnShowMappings.Click += new System.EventHandler(this.btnShowMappings_Click);
            // 
            // dgvProvHeader
            // 
            this.dgvProvHeader.AddEditContextMenu = false;
            this.dgvProvHeader.AllowUserToAddRows = false;
            this.dgvProvHeader.AllowUserToDeleteRows = false;
            this.dgvProvHeader.ColumnHeadersHeight = 15;
            this.dgvProvHeader.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            dataGridViewCellStyle3.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(80)))), ((int)(((byte)(80)))), ((int)(((byte)(80)))));
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dgvProvHeader.DefaultCellStyle = dataGridViewCellStyle3;
            this.dgvProvHeader.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvProvHeader.Location = new System.Drawing.Point(0, 25);
            this.dgvProvHeader.Margin = new System.Windows.Forms.Padding(4);
            this.dgvProvHeader.Name = "dgvProvHeader";
            this.dgvProvHeader.RowHeadersWidth = 21;
            this.dgvProvHeader.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dgvProvHeader.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dgvProvHeader.Size = new System.Drawing.Size(1114, 669);
            this.dgvProvHeader.TabIndex = 1;
            this.dgvProvHeader.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvProvHeader_CellDoubleClick);
            this.dgvProvHeader.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvProvHeader_CellValueChanged);
            this.dgvProvHeader.CurrentCellChanged += new System.EventHandler(this.dgvProvHeader_CurrentCellChanged);
            this.dgvProvHeader.CurrentCellDirtyStateChanged += new System.EventHandler(this.dgvProvHeader_CurrentCellDirtyStateChanged);
            this.dgvProvHeader.SelectionChanged += new System.EventHandler(this.dgvProvHeader_SelectionChanged);
            // 
            // SummaryControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.dgvProvHeader);
            this.Controls.Add(this.tsMain);
            this.Name = "SummaryControl";
            this.Size = new System.Drawing.Size(1114, 694);
            this.Controls.SetChildIndex(this.tsMain, 0);
            this.Controls.SetChildIndex(this.dgvProvHeader, 0);
            this.tsMain.ResumeLayout(false);
            this.tsMain.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvProvHeader)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        #endregion
    }
}
