/*
 * Edits the journal templates (debit and credit journals plus a heading per item) either as the
 * shared default set, when CurrentCompanyID is 0, or as one company's own set. DoRefresh fetches
 * the editor XML for the current company from the server, reads the company list and the row
 * objects out of it, sets which buttons show, redraws the grid and rebuilds the company drop-down.
 * Each cell edit, row delete or full delete is sent at once as its own server call with a lock on
 * the company, or on the template when editing defaults. After each change the control reloads
 * from the server.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.XPath;
using DevExpress.XtraEditors;
using RenveFen.Client.Forms.Dialogs.General;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Client.Helpers.Objects;
using RenveFen.Client.Properties;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Utilities;
using RenveFen.Utilities.Xml;
using Row = RenveFen.Data.Grid.Row;
using RenveFen.Client.Helpers;

namespace RenveFen.Client.UserControls.Managers
{
    public class CompanyJournalControl : StatusControl
    {
        /// <summary>
        /// Zero selects the default templates; any other value is the ID of the company whose own
        /// journals are shown and edited.
        /// </summary>
        private int CurrentCompanyID;
        private List<Company> ThisCompanies;
        /// <summary>
        /// Copied from ThisCalculation.Editable in Workflow and read again in PopulateGrid, so
        /// LoadLists must run before PopulateGrid.
        /// </summary>
        private bool Editable;

        private System.ComponentModel.IContainer components;
        private ToolStrip tsMain;
        private ToolStripButton btnDelete;
        private GroupBox groupBox3;
        private Button btnDeleteTemplates;
        private ComboBox ddlCompany;
        private Label label4;
        private OneClickEditSpanningDataGridView dgvMain;

        public override string Title { get
        {
            const string methodTitle = "Journal Templates";
            return methodTitle;
        }}

        public CompanyJournalControl()
        {
            InitializeComponent();
            ToggleNumOpVisibility(true);
        }
        
        #region Loading Section

        protected override void OnLoad(EventArgs e)
        {
            try
            {
                base.OnLoad(e);
                DoRefresh();
            }
            catch (Exception ex)
            { Program.HandleError(ex, Program.Severity.Medium); }
        } // End void OnLoad

        /// <summary>
        /// The order matters: LoadLists fills ThisCompanies and Editable, and PopulateGrid needs
        /// both to rebuild the drop-down and set the visibility of the Delete... button.
        /// </summary>
        public override void DoRefresh()
        {
            Changes = false;
            LoadLists();
            PopulateGrid(true);
            base.DoRefresh();
        } // End void DoRefresh

        /// <summary>
        /// Adds one case to the base rule: a request naming the "CompanyJournalManager" window type
        /// may reuse this control even when the base check says no.
        /// </summary>
        public override bool CanBringToFront(Dictionary<String, String> matchList)
        {
            bool result;
            result = base.CanBringToFront(matchList);
            try
            {
                if (result == false && matchList != null && matchList.ContainsKey("RequestedWindowType") && matchList["RequestedWindowType"] == "CompanyJournalManager") result = true;
            }
            catch (Exception e)
            { Program.HandleError(e); }
            return result;
        } // End bool CanBringToFront

        /// <summary>
        /// Adds the company list, read from the "col" elements, under the key "Companies", which
        /// LoadLists reads back after parsing.
        /// </summary>
        protected override Dictionary<String, Object> ProcessUpdateLocalData(XPathNavigator data)
        {
            var result = base.ProcessUpdateLocalData(data);
            if (data == null) return result;
            result["Companies"] = data.ParseAndCreateListFromXML<Company>("col");
            return result;
        } // End Dictionary<String, Object> ProcessUpdateLocalData

        /// <summary>
        /// Stores three parsed objects on each row. Which of them is populated tells the handlers
        /// how to treat the row: the journal template for defaults, the company journal for a
        /// company, and the add/delete flags for the row delete button.
        /// </summary>
        protected override Dictionary<string, object> ProcessRowLocalData(int rowIndex, XPathNavigator data)
        {
            var result = base.ProcessRowLocalData(rowIndex, data);
            if (data == null) return result;
            result["AddDelete"] = data.ParseAndCreateFromXML<AddDelete>();
            result["JournalTemplate"] = data.ParseAndCreateFromXML<JournalTemplate>();
            result["CompanyJournal"] = data.ParseAndCreateFromXML<CompanyJournal>();
            return result;
        } // End Dictionary<string, object> ProcessRowLocalData
        
        #endregion

        #region Other Methods

        private void LoadLists()
        {
            // Passing CurrentCompanyID makes the server return default templates for 0 or that
            // company's journals otherwise.
            ParseReceivedXML(Helpers.Utils.ServerPostCall<string>("Template/GetJournalTemplateEditorXML",
                                new Dictionary<string, object>
                                {
                                    { "CompanyID", CurrentCompanyID },
                                    { "Roles", Program.Roles }
                                }));

            ThisCompanies = (List<Company>)LocalData["Companies"];
            Workflow();
        } // End void LoadLists

        /// <summary>
        /// Both delete buttons start hidden and show only when the calculation is editable.
        /// PopulateGrid later narrows Delete... further.
        /// </summary>
        private void Workflow()
        {
            tsMain.SuspendLayout();
            try
            {
                btnDelete.Visible = false;
                btnDeleteTemplates.Visible = false;
                Editable = ThisCalculation.Editable;
                if (Editable)
                {
                    btnDelete.Visible = true;
                    btnDeleteTemplates.Visible = true;
                }
            }
            finally
            { tsMain.ResumeLayout(); }
        } // End void Workflow

        private void PopulateGrid(bool doRedraw)
        {
            DrawGrid(dgvMain, doRedraw, false);

            // The handler is detached while the list is rebuilt and the selection is restored.
            // Otherwise setting SelectedIndex would fire it, and it could call DoRefresh again
            // from inside DoRefresh.
            ddlCompany.SelectedIndexChanged -= ddlCompany_SelectedIndexChanged;
            try
            {
                ddlCompany.Items.Clear();
                // The first entry is a Company with no ID set, standing for the default templates.
                // Choosing it moves CurrentCompanyID to its ID, and the rest of the code treats 0
                // as the default set.
                var defaultItem = new Company {
                    Name = "Default",
                };
                ddlCompany.Items.Add(defaultItem);

                foreach (var company in ThisCompanies)
                    ddlCompany.Items.Add(company);

                // If no entry matches CurrentCompanyID, the drop-down is left with no selection.
                for (var i = 0; i < ddlCompany.Items.Count; i++)
                    if (((Company)ddlCompany.Items[i]).ID == CurrentCompanyID)
                    {
                        ddlCompany.SelectedIndex = i;
                        break;
                    }
            }
            finally
            { ddlCompany.SelectedIndexChanged += ddlCompany_SelectedIndexChanged; }

            // Deleting all journals needs an editable calculation, a real company, and at least
            // one row. Editable, company 7 with 3 rows: shown. Default selected, or company 7 with
            // no rows: hidden.
            btnDeleteTemplates.Visible = Editable && (CurrentCompanyID != 0) && (dgvMain.Rows.Count > 0);
        } // End void PopulateGrid

        #endregion

        #region Event Handling

        /// <summary>
        /// Runs only on a user choice, since PopulateGrid detaches it during rebuilds. A new
        /// company triggers a reload. A selected company that still has no journals is then offered
        /// a copy from another company or a set of default templates.
        /// </summary>
        private void ddlCompany_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                var cmp = (Company)ddlCompany.SelectedItem;
                if (CurrentCompanyID != cmp.ID)
                {
                    CurrentCompanyID = cmp.ID;
                    DoRefresh();
                    // Cleared after the reload because the current cell, and with it any enabled
                    // delete, belonged to the previous grid.
                    btnDelete.Enabled = false;
                }

                if ((CurrentCompanyID != 0) && (dgvMain.Rows.Count == 0))
                {
                    // A new Company has no ID, so unless the selector dialog replaces it, the
                    // branch below imports defaults instead of copying.
                    var copyCmp = new Company();
                    if (DevExpress.XtraEditors.XtraMessageBox.Show("Journal templates have not been created.\nWould you like to copy them from another company?",
                                                                   "Copy Templates?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        // Cancelling the selector abandons the whole offer and does not fall
                        // through to the default-templates question.
                        var dialog = new CompanySelector(0);
                        if (dialog.ShowDialog(this) == DialogResult.OK)
                            copyCmp = dialog.SelectedCompany;
                        else
                            return;
                    }
                    else if (DevExpress.XtraEditors.XtraMessageBox.Show("Would you like to create default journal templates for this company?",
                                                                        "Create Default Templates?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) return;

                    // The lock is on the target company, not on the company copied from.
                    var lockInfo = Helpers.Utils.CreateLockInfo(Guid.Empty, "Company", cmp.ID, "CmpJnMan", true);
                    if (copyCmp.ID == 0)
                        Helpers.Utils.ServerPostCall<string>("Template/ImportJournalTemplates", new Dictionary<string, object>
                        {
                            { "CompanyID", cmp.ID },
                            { "LockInfo", lockInfo }
                        });
                    else
                        Helpers.Utils.ServerPostCall<string>("Template/CopyJournalTemplates", new Dictionary<string, object>
                        {
                            { "CompanyID", cmp.ID },
                            { "CopyCompanyID", copyCmp.ID },
                            { "LockInfo", lockInfo }
                        });

                    DoRefresh();
                }
            }
            catch (Exception ex)
            { Program.HandleError(ex); }
        } // End void ddlCompany_SelectedIndexChanged

        private void btnDelete_Click(object sender, EventArgs e)
        {
            try
            {
                // Only rows with a populated CompanyJournal can be deleted here. Default template
                // rows carry none and are ignored.
                var dgvRow = dgvMain.CurrentRow.Tag as Row;
                if (dgvRow == null) return;

                CompanyJournal compJnl = null;
                if (dgvRow.LocalData.ContainsKey("CompanyJournal")) compJnl = dgvRow.LocalData["CompanyJournal"] as CompanyJournal;
                if ((compJnl == null) || !compJnl.IsPopulated) return;

                if (DevExpress.XtraEditors.XtraMessageBox.Show("Delete selected item?", "Delete Item?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No) return;

                var lockInfo = Helpers.Utils.CreateLockInfo(Guid.Empty, "Company", CurrentCompanyID, "CmpJnMan", true);
                Helpers.Utils.ServerPostCall<string>("Template/DeleteCompanyJournal", new Dictionary<string, object>
                {
                    { "CompanyJournalID", compJnl.ID },
                    { "LockInfo", lockInfo }
                });

                DoRefresh();
            }
            catch (Exception ex)
            { Program.HandleError(ex); }
        } // End void btnDelete_Click

        private void btnDeleteTemplates_Click(object sender, EventArgs e)
        {
            try
            {
                // The second button, No, is the default because the whole set for the company is
                // removed.
                if (DevExpress.XtraEditors.XtraMessageBox.Show($"Are you sure that you want to delete the journal template for {(ddlCompany.SelectedItem as Company)?.Name}?",
                                                               "Delete Template?", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No) return;

                var lockInfo = Helpers.Utils.CreateLockInfo(Guid.Empty, "Company", CurrentCompanyID, "CmpJnMan", true);
                Helpers.Utils.ServerPostCall<string>("Template/DeleteAllCompanyJournals", new Dictionary<string, object>
                {
                    { "CompanyID", CurrentCompanyID },
                    { "LockInfo", lockInfo }
                });

                DoRefresh();
                // Hidden after the reload, whatever PopulateGrid decided from the new row count.
                btnDeleteTemplates.Visible = false;
            }
            catch (Exception ex)
            { Program.HandleError(ex); }
        } // End void btnDeleteTemplates_Click


        /// <summary>
        /// Keeps the row delete button in step with the selection. It is disabled first, then
        /// enabled only for a cell carrying an item ID on a row whose AddDelete flags are populated
        /// and allow deletion. Changes made during a redraw are ignored.
        /// </summary>
        private void dgvMain_CurrentCellChanged(object sender, EventArgs e)
        {
            try
            {
                if (dgvMain.Redrawing) return;

                btnDelete.Enabled = false;
                if (dgvMain.CurrentCell == null) return;

                var cellTag = (CellTag)dgvMain.CurrentCell.Tag;
                if (cellTag?.ItemID != null)
                {
                    var dgvRow = dgvMain.CurrentRow.Tag as Row;
                    AddDelete addDelete = null;
                    if (dgvRow.LocalData.ContainsKey("AddDelete")) addDelete = dgvRow.LocalData["AddDelete"] as AddDelete;

                    if (addDelete?.IsPopulated == true && addDelete.Delete) btnDelete.Enabled = true;
                }
            }
            catch (Exception ex)
            { Program.HandleError(ex); }
        } // End void dgvMain_CurrentCellChanged
        /// <summary>
        /// Saves each edit straight away. Events raised while the grid redraws are ignored, and an
        /// empty value is not sent. Which object is updated depends on the mode. Defaults update
        /// the row's JournalTemplate under a lock on that template. A company updates its
        /// CompanyJournal under a lock on the company.
        /// </summary>
        private void dgvMain_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                if (dgvMain.Redrawing) return;

                var curValue = dgvMain.CurrentCell?.Value?.ToString();
                if (string.IsNullOrEmpty(curValue)) return;

                var tag = (CellTag)dgvMain.CurrentCell.Tag;
                var dgvRow = dgvMain.CurrentRow.Tag as Row;
                if (dgvRow == null) return;

                if (CurrentCompanyID == 0)
                {
                    JournalTemplate jrnlTmplt = null;
                    if (dgvRow.LocalData.ContainsKey("JournalTemplate")) jrnlTmplt = dgvRow.LocalData["JournalTemplate"] as JournalTemplate;
                    if ((jrnlTmplt == null) || !jrnlTmplt.IsPopulated) return;

                    // Only the edited field is changed. The server call still sends all three
                    // fields, so the other two keep their loaded values. A cell type outside these
                    // cases posts the values unchanged.
                    switch (tag.CellType)
                    {
                        case CellType.JournalTemplateEditorItemHeading:
                            jrnlTmplt.Description = curValue;
                            break;
                        case CellType.JournalTemplateEditorAccountDR:
                            jrnlTmplt.DRJournal = curValue;
                            break;
                        case CellType.JournalTemplateEditorAccountCR:
                            jrnlTmplt.CRJournal = curValue;
                            break;
                    }

                    var lockInfo = Helpers.Utils.CreateLockInfo(Guid.Empty, "Template", jrnlTmplt.ID, "CmpJnMan", true);
                    Helpers.Utils.ServerPostCall<string>("Template/UpdateJournalTemplate", new Dictionary<string, object>
                    {
                        { "JournalTemplateID", jrnlTmplt.ID },
                        { "Description", jrnlTmplt.Description },
                        { "DRJournal", jrnlTmplt.DRJournal },
                        { "CRJournal", jrnlTmplt.CRJournal },
                        { "LockInfo", lockInfo }
                    });
                }
                else
                {
                    CompanyJournal cJrnl = null;
                    if (dgvRow.LocalData.ContainsKey("CompanyJournal")) cJrnl = dgvRow.LocalData["CompanyJournal"] as CompanyJournal;
                    if ((cJrnl == null) || !cJrnl.IsPopulated) return;

                    switch (tag.CellType)
                    {
                        case CellType.JournalTemplateEditorItemHeading:
                            cJrnl.Description = curValue;
                            break;
                        case CellType.JournalTemplateEditorAccountDR:
                            cJrnl.DRJournal = curValue;
                            break;
                        case CellType.JournalTemplateEditorAccountCR:
                            cJrnl.CRJournal = curValue;
                            break;
                    }

                    var lockInfo = Helpers.Utils.CreateLockInfo(Guid.Empty, "Company", CurrentCompanyID, "CmpJnMan", true);
                    Helpers.Utils.ServerPostCall<string>("Template/UpdateCompanyJournal", new Dictionary<string, object>
                    {
                        { "CompanyJournalID", cJrnl.ID },
                        { "Description", cJrnl.Description },
                        { "DRJournal", cJrnl.DRJournal },
                        { "CRJournal", cJrnl.CRJournal },
                        { "LockInfo", lockInfo }
                    });
                }

                // Tells other open windows that company journals changed. This control's own grid
                // is not reloaded on success.
                Program.DoRefresh(new RefreshData("CompanyJournals-Update") { "REFRESH" });
            }
            catch (Exception ex)
            {
                // After a failed save the grid may show a value the server never stored, so the
                // data is reloaded and redrawn. A failure while reloading is reported on its own,
                // so the handler does not throw.
                Program.HandleError(ex);
                try
                {
                    LoadLists();
                    PopulateGrid(true);
                }
                catch (Exception reloadEx)
                { Program.HandleError(reloadEx); }
            }
        } // End void dgvMain_CellValueChanged

        #endregion

        #region Component Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The delete button starts disabled and Delete... starts hidden. Workflow, PopulateGrid
        /// and the current-cell handler decide when they appear or become active.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CompanyJournalControl));
            this.tsMain = new System.Windows.Forms.ToolStrip();
            this.btnDelete = new System.Windows.Forms.ToolStripButton();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.btnDeleteTemplates = new System.Windows.Forms.Button();
            this.ddlCompany = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.dgvMain = new RenveFen.Client.Helpers.GridView.OneClickEditSpanningDataGridView();
            this.tsMain.SuspendLayout();
            this.groupBox3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvMain)).BeginInit();
            this.SuspendLayout();
            // 
            // tsMain
            // 
            this.tsMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnDelete});
            this.tsMain.Location = new System.Drawing.Point(0, 0);
            this.tsMain.Name = "tsMain";
            this.tsMain.Size = new System.Drawing.Size(1002, 25);
            this.tsMain.TabIndex = 0;
            this.tsMain.Text = "toolStrip1";
            // 
            // btnDelete
            // 
            this.btnDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnDelete.Enabled = false;
            this.btnDelete.Image = global::RenveFen.Client.Properties.Resources.delete;
            this.btnDelete.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(23, 22);
            this.btnDelete.Text = "Delete";
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.btnDeleteTemplates);
            this.groupBox3.Controls.Add(this.ddlCompany);
            this.groupBox3.Controls.Add(this.label4);
            this.groupBox3.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupBox3.Location = new System.Drawing.Point(0, 25);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(1002, 64);
            this.groupBox3.TabIndex = 1;
            this.groupBox3.TabStop = false;
            // 
            // btnDeleteTemplates
            // 
            this.btnDeleteTemplates.Location = new System.Drawing.Point(162, 33);
            this.btnDeleteTemplates.Name = "btnDeleteTemplates";
            this.btnDeleteTemplates.Size = new System.Drawing.Size(75, 21);
            this.btnDeleteTemplates.TabIndex = 2;
            this.btnDeleteTemplates.Text = "Delete...";
            this.btnDeleteTemplates.UseVisualStyleBackColor = true;
            this.btnDeleteTemplates.Visible = false;
            this.btnDeleteTemplates.Click += new System.EventHandler(this.btnDeleteTemplates_Click);
            // 
            // ddlCompany
            // 
            this.ddlCompany.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlCompany.FormattingEnabled = true;
            this.ddlCompany.Location = new System.Drawing.Point(6, 33);
            this.ddlCompany.Name = "ddlCompany";
            this.ddlCompany.Size = new System.Drawing.Size(150, 21);
            this.ddlCompany.TabIndex = 1;
            this.ddlCompany.SelectedIndexChanged += new System.EventHandler(this.ddlCompany_SelectedIndexChanged);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(6, 17);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(56, 13);
            this.label4.TabIndex = 0;
            this.label4.Text = "Company:";
            // 
            // dgvMain
            // 
            this.dgvMain.AllowUserToAddRows = false;
            this.dgvMain.AllowUserToDeleteRows = false;
            this.dgvMain.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvMain.Location = new System.Drawing.Point(0, 89);
            this.dgvMain.MultiSelect = false;
            this.dgvMain.Name = "dgvMain";
            this.dgvMain.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dgvMain.Size = new System.Drawing.Size(1002, 524);
            this.dgvMain.TabIndex = 2;
            this.dgvMain.CellValueChanged += new System.EventHandler<RenveFen.Client.Helpers.GridView.CellValueChangedEventArgs>(this.dgvMain_CellValueChanged);
            this.dgvMain.CurrentCellChanged += new System.EventHandler(this.dgvMain_CurrentCellChanged);
            // 
            // CompanyJournalControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.dgvMain);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.tsMain);
            this.Name = "CompanyJournalControl";
            this.Size = new System.Drawing.Size(1002, 613);
            this.Controls.SetChildIndex(this.tsMain, 0);
            this.Controls.SetChildIndex(this.groupBox3, 0);
            this.Controls.SetChildIndex(this.dgvMain, 0);
            this.tsMain.ResumeLayout(false);
            this.tsMain.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvMain)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
