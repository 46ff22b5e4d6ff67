/*
 * Shows the worksheet reports stored for one calculation, identified by CalculationType and
 * CalculationID, and lets the user add, delete, import into or re-filter them. On load the form
 * sets its lock info, then LoadXML fetches the report list from the server and PopulateReports
 * fills the list view. Each list row keeps its ReportWorksheet in Tag, which the delete, import
 * and re-filter handlers read back from the single selected row. Add and delete reload the list in
 * a finally block, so the view is rebuilt even when the wizard or server call fails; import and
 * re-filter do not reload it. CalculationType, CalculationID and CurrentCompany must be set before
 * the form loads, because Load reads CurrentCompany.ID and every server call sends the calculation
 * pair.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Xml.XPath;

using RenveFen.Data;
using RenveFen.Utilities.Xml;

using RenveFen.Helpers;
using RenveFen.Forms.Wizards;
using static RenveFen.Helpers.Utils;
using System.IO;

namespace RenveFen.Forms.Dialogs
{
    /// <summary>
    /// Dialog form that manages the report worksheets of one calculation; it derives from
    /// AutoCloseBaseForm, which provides the LockInfo used here.
    /// </summary>
    public class WorkbookManageReports : AutoCloseBaseForm
    {
        private static readonly RenveFen.Tracer.Serilog.Adapters.LoggerAdapter ILog = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(WorkbookManageReports));

        /// <summary>
        /// Backing fields for the write-only public properties below; the handlers read them
        /// through the private getters.
        /// </summary>
        private string CalctType;
        private int CalctID;
        private Company ThisCompany;
        /// <summary>
        /// Report list last loaded by LoadXML; it is replaced on each reload and is the source both
        /// for the list rows and for the duplicate-name check in btnAddNew_Click.
        /// </summary>
        private List<ReportWorksheet> ThisReportWorksheets;

        /// <summary>
        /// Settable from outside but readable only inside the form; each access is traced.
        /// </summary>
        public string CalculationType
        {
            private get { using(ILog.TraceTraceLevel3Method()) return CalctType; }
            set { using(ILog.TraceTraceLevel3Method("value", value)) CalctType = value; }
        }

        public int CalculationID
        {
            private get { using(ILog.TraceTraceLevel3Method()) return CalctID; }
            set { using(ILog.TraceTraceLevel3Method("value", value)) CalctID = value; }
        }

        public Company CurrentCompany
        {
            private get { using(ILog.TraceTraceLevel3Method()) return ThisCompany; }
            set { using(ILog.TraceTraceLevel3Method("value", value)) ThisCompany = value; }
        }

        /// <summary>
        /// If InitializeComponent throws, the error goes to Program.HandleError instead of
        /// propagating, so construction still returns a form with whatever controls were built.
        /// </summary>
        public WorkbookManageReports()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Runs once when the form first loads: it fills LockInfo, loads the report list and shows
        /// it.
        /// </summary>
        private void WorkbookManageReports_Load(object sender, EventArgs e)
        {
            using var m = ILog.TraceTraceLevel2Method("sender", sender, "e", e);

            try
            {
                // LockInfo is keyed by the company, not the calculation; btnDelete_Click later
                // sends this same object to the server with the delete request.
                this.LockInfo.CalculationType = "Company";
                this.LockInfo.ItemID = CurrentCompany.ID;
                this.LockInfo.Screen = "WbkRpt";
                LoadXML();
                PopulateReports();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
                // Any failure while loading is reported and the dialog closes instead of showing
                // an empty or partial list.
                this.Close();
            }
        }

        /// <summary>
        /// Posts the calculation type and ID to the server, parses the returned string as XML, and
        /// builds one ReportWorksheet for each node matched by the "rl/rwl" path. Errors are logged
        /// and rethrown so that callers such as Load and the finally blocks decide how to report
        /// them.
        /// </summary>
        private void LoadXML()
        {
            using var m = ILog.TraceTraceLevel2Method();

            try
            {
                XPathDocument xdoc = new XPathDocument(new StringReader(ServerPostCall<string>("Workbook/GetWorksheetReportListXML",
                                                                                                 new Dictionary<string, object>
                                                                                                 {
                                                                                                     { "CalculationType", CalculationType },
                                                                                                     { "CalculationID"  , CalculationID   }
                                                                                                 })));

                XPathNavigator nav = xdoc.CreateNavigator();
                this.ThisReportWorksheets = XmlHelpers.ParseAndCreateListFromXML<ReportWorksheet>(nav, "rl/rwl");
            }
            catch (Exception ex)
            {
                ILog.Error(ex.Message, ex);
                throw;
            }
        }

        /// <summary>
        /// Rebuilds the list view from ThisReportWorksheets, so it must run after LoadXML. Each row
        /// shows the report name with the sheet name as its second column.
        /// </summary>
        private void PopulateReports()
        {
            using var m = ILog.TraceTraceLevel2Method();

            try
            {
                lvReports.Items.Clear();
                ListViewItem li;

                foreach (var report in ThisReportWorksheets)
                {
                    li = new ListViewItem { Text = report.ReportName };
                    li.SubItems.Add(report.Sheet);
                    // The handlers get the selected report back from this Tag by casting it to
                    // ReportWorksheet.
                    li.Tag = report;
                    lvReports.Items.Add(li);
                }

                // Clearing the items leaves nothing selected, so the buttons that need a selection
                // are turned off until SelectedIndexChanged turns them back on.
                btnDelete.Enabled = false;
                btnImport.Enabled = false;
                btnRefilter.Enabled = false;
            }
            catch (Exception ex)
            {
                ILog.Error(ex.Message, ex);
                throw;
            }
        }

        /// <summary>
        /// Adds a report in order: ask for a name, reject a clash, get a unique sheet name from the
        /// server, pick a workbook file and one of its sheets, then run the wizard for a new
        /// report. Cancelling any prompt ends the handler silently.
        /// </summary>
        private void btnAddNew_Click(object sender, EventArgs e)
        {
            using var m = ILog.TraceTraceLevel2Method("sender", sender, "e", e);

            try
            {
                var reportName = DevExpress.XtraEditors.XtraInputBox.Show(this,
                                                                          "Please enter a name for the report:",
                                                                          "Add report",
                                                                          string.Empty);

                // A cancelled or empty input box ends the add with no message.
                if (string.IsNullOrEmpty(reportName))
                    return;

                // The entered name is compared only against existing Sheet names, not ReportName,
                // using exact case-sensitive equality.
                foreach (var prevworksheetreport in ThisReportWorksheets)
                    if (prevworksheetreport.Sheet == reportName)
                    {
                        DevExpress.XtraEditors.XtraMessageBox.Show(this,
                                                                   "There is already an existing report or sheet with this name.",
                                                                   "Duplicate Report",
                                                                   MessageBoxButtons.OK,
                                                                   MessageBoxIcon.Warning);
                        return;
                    }

                // The server derives the sheet name from the proposed name; the wizard gets this
                // as the sheet and the user's text as the report name.
                var sheetname = ServerPostCall<string>("Workbook/GetUniqueWorkbookSheetName",
                                                       new Dictionary<string, object>
                                                       {
                                                           { "CalculationType", CalculationType },
                                                           { "CalculationID"  , CalculationID   },
                                                           { "ProposedName"   , reportName      }
                                                       });

                if (ofdTB.ShowDialog(this) != DialogResult.OK)
                    return;

                var w = SpreadsheetGear.Factory.GetWorkbook(ofdTB.FileName);

                // A workbook with no sheets ends the add silently.
                if (w.Sheets.Count == 0)
                    return;

                var worksheetnames = w.Sheets.Cast<SpreadsheetGear.ISheet>().Select(s => s.Name).ToList();

                // With more than one sheet the user picks one and all others are deleted from the
                // in-memory workbook. Example: sheets A, B, C with B chosen leaves A and C in the
                // list, both are deleted, and only B remains.
                if (worksheetnames.Count > 1)
                {
                    var lsel = new ListSelector { Text = "Select Worksheet", Items = worksheetnames };

                    if (lsel.ShowDialog(this) != DialogResult.OK)
                        return;

                    // Removing the chosen name first keeps it out of the delete loop that follows.
                    worksheetnames.Remove(lsel.SelectedItems[0]);

                    foreach (var nm in worksheetnames)
                        w.Sheets[nm].Delete();
                }

                // The trimmed workbook is serialized to xlsx bytes in memory; the file on disk is
                // not rewritten.
                var b = w.SaveToMemory(SpreadsheetGear.FileFormat.Xlsx);

                try
                {
                    // Passes -1 where the other handlers pass the selected report's ID, together
                    // with the new sheet name and the workbook bytes.
                    var reportWizard = new WorksheetReportWizard(CurrentCompany,
                                                        CalculationType,
                                                        CalculationID,
                                                        -1,
                                                        sheetname,
                                                        reportName,
                                                        b);

                    if (reportWizard.ShowDialog(this) != DialogResult.OK)
                        return;

                    // The calculation is refreshed only when the wizard returns OK.
                    Program.DoCalculationRefresh(CalculationType, CalculationID);
                }
                finally
                {
                    // Runs even when the wizard is cancelled or throws, so the list matches the
                    // server after any partial change.
                    LoadXML();
                    PopulateReports();
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Deletes the selected report and its mappings on the server after confirmation, then
        /// refreshes the calculation and reloads the list.
        /// </summary>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            using var m = ILog.TraceTraceLevel2Method("sender", sender, "e", e);

            try
            {
                // Only an explicit Yes proceeds; the default button is the third one, Cancel, so
                // pressing Enter does not delete.
                if (DevExpress.XtraEditors.XtraMessageBox.Show("Delete selected report and mappings?",
                                                               "Delete Report and Mappings?",
                                                               MessageBoxButtons.YesNoCancel,
                                                               MessageBoxIcon.Question,
                                                               MessageBoxDefaultButton.Button3) != DialogResult.Yes)
                    return;

                // Index 0 is the only selected row, because MultiSelect is off and this button is
                // enabled only while a row is selected.
                var r = lvReports.SelectedItems[0].Tag as ReportWorksheet;

                try
                {
                    ServerPostCall<string>("Workbook/DeleteReportSheet",
                                           new Dictionary<string, object>
                                           {
                                               { "CalculationType", CalculationType },
                                               { "CalculationID"  , CalculationID   },
                                               { "Sheet"          , r.Sheet         },
                                               { "LockInfo"       , LockInfo        }
                                           });

                    Program.DoCalculationRefresh(CalculationType, CalculationID);
                }
                finally
                {
                    LoadXML();
                    PopulateReports();
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Loads a new workbook into the selected existing report. The sheet is narrowed the same
        /// way as in btnAddNew_Click, duplicates are handled, and the wizard then runs for the
        /// selected report's ID, sheet and name.
        /// </summary>
        private void btnImport_Click(object sender, EventArgs e)
        {
            using var m = ILog.TraceTraceLevel2Method("sender", sender, "e", e);

            try
            {
                if (ofdTB.ShowDialog(this) != DialogResult.OK)
                    return;

                var w = SpreadsheetGear.Factory.GetWorkbook(ofdTB.FileName);

                if (w.Sheets.Count == 0)
                    return;

                var worksheetnames = w.Sheets.Cast<SpreadsheetGear.ISheet>().Select(s => s.Name).ToList();

                if (worksheetnames.Count > 1)
                {
                    var lsel = new ListSelector { Text = "Select Worksheet", Items = worksheetnames };

                    if (lsel.ShowDialog(this) != DialogResult.OK)
                        return;

                    worksheetnames.Remove(lsel.SelectedItems[0]);

                    foreach (var nm in worksheetnames)
                        w.Sheets[nm].Delete();
                }

                var b = w.SaveToMemory(SpreadsheetGear.FileFormat.Xlsx);
                var r = lvReports.SelectedItems[0].Tag as ReportWorksheet;

                bool duplicateSheetsSkipped = false;

                // Given the company, calculation, report ID and workbook bytes, MaybeShow reports
                // whether the duplicates dialog needs to be shown at all.
                var dwd = new WorksheetReportDuplicates(CurrentCompany.ID, CalculationType, CalculationID, r.ID, b);

                if (dwd.MaybeShow())
                {
                    // Cancelling the duplicates dialog ends the import; accepting it marks that a
                    // change was already made.
                    if (dwd.ShowDialog(this) != DialogResult.OK)
                        return;
                    else
                        duplicateSheetsSkipped = true;
                }

                var reportWizard = new WorksheetReportWizard(CurrentCompany,
                                                    CalculationType,
                                                    CalculationID,
                                                    r.ID,
                                                    r.Sheet,
                                                    r.ReportName,
                                                    b);

                // The refresh is skipped only when the wizard is cancelled and no duplicates
                // dialog was accepted. Example: duplicates accepted and wizard cancelled still
                // refreshes, because duplicateSheetsSkipped is true.
                if (reportWizard.ShowDialog(this) != DialogResult.OK &&
                    duplicateSheetsSkipped == false)
                    return;

                Program.DoCalculationRefresh(CalculationType, CalculationID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Reopens the wizard for the selected report with null workbook bytes, so the existing
        /// sheet is filtered again without importing a file. The list is not reloaded afterwards.
        /// </summary>
        private void btnRefilter_Click(object sender, EventArgs e)
        {
            using var m = ILog.TraceTraceLevel2Method("sender", sender, "e", e);

            try
            {
                var r = lvReports.SelectedItems[0].Tag as ReportWorksheet;

                var reportWizard = new WorksheetReportWizard(CurrentCompany,
                                                    CalculationType,
                                                    CalculationID,
                                                    r.ID,
                                                    r.Sheet,
                                                    r.ReportName,
                                                    null);

                if (reportWizard.ShowDialog(this) != DialogResult.OK)
                    return;

                Program.DoCalculationRefresh(CalculationType, CalculationID);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// The Close button also has DialogResult Cancel and is the form's CancelButton, so Esc
        /// reaches the same result.
        /// </summary>
        private void btnClose_Click(object sender, EventArgs e)
        {
            using var m = ILog.TraceTraceLevel2Method("sender", sender, "e", e);

            try
            {
                this.Close();
            }
            catch (Exception ex)
            {
                ILog.Error(ex.Message, ex);
                throw;
            }
        }

        /// <summary>
        /// Keeps delete, import and re-filter enabled only while a row is selected; those handlers
        /// rely on this when they read SelectedItems[0].
        /// </summary>
        private void lvReports_SelectedIndexChanged(object sender, EventArgs e)
        {
            using var m = ILog.TraceTraceLevel2Method("sender", sender, "e", e);

            try
            {
                if (lvReports.SelectedItems.Count > 0)
                {
                    btnDelete.Enabled = true;
                    btnImport.Enabled = true;
                    btnRefilter.Enabled = true;
                }
                else
                {
                    btnDelete.Enabled = false;
                    btnImport.Enabled = false;
                    btnRefilter.Enabled = false;
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Disposes the designer component container when disposing from code, then lets the base
        /// form release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            using var m = ILog.TraceTraceLevel2Method("disposing", disposing);

            try
            {
                if (disposing && (components != null))
                {
                    components.Dispose();
                }
                base.Dispose(disposing);
            }
            catch (Exception ex)
            {
                ILog.Error(ex.Message, ex);
                throw;
            }
        }

        #region Designer generated code

        /// <summary>
        /// Builds the layout: a panel holding the toolbar and a two-column details list with single
        /// full-row selection, plus a Close button and the file dialog. Delete, import and
        /// re-filter start disabled, which matches the state PopulateReports leaves them in.
        /// </summary>
        private void InitializeComponent()
        {
            using var m = ILog.TraceTraceLevel2Method();

            try
            {
                var resources = new ComponentResourceManager(typeof(WorkbookManageReports));
                this.lvReports = new System.Windows.Forms.ListView();
                this.Description = new System.Windows.Forms.ColumnHeader();
                this.Sheet = new System.Windows.Forms.ColumnHeader();
                this.panel1 = new System.Windows.Forms.Panel();
                this.tsMain = new System.Windows.Forms.ToolStrip();
                this.btnAddNew = new System.Windows.Forms.ToolStripButton();
                this.btnDelete = new System.Windows.Forms.ToolStripButton();
                this.btnImport = new System.Windows.Forms.ToolStripButton();
                this.btnRefilter = new System.Windows.Forms.ToolStripButton();
                this.btnClose = new System.Windows.Forms.Button();
                this.ofdTB = new System.Windows.Forms.OpenFileDialog();
                this.panel1.SuspendLayout();
                this.tsMain.SuspendLayout();
                this.SuspendLayout();
                // 
                // lvReports
                // 
                this.lvReports.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                this.Description,
                this.Sheet});
                this.lvReports.Dock = System.Windows.Forms.DockStyle.Fill;
                this.lvReports.FullRowSelect = true;
                this.lvReports.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
                this.lvReports.HideSelection = false;
                this.lvReports.Location = new System.Drawing.Point(0, 31);
                this.lvReports.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
                this.lvReports.MultiSelect = false;
                this.lvReports.Name = "lvReports";
                this.lvReports.ShowGroups = false;
                this.lvReports.Size = new System.Drawing.Size(436, 347);
                this.lvReports.TabIndex = 1;
                this.lvReports.UseCompatibleStateImageBehavior = false;
                this.lvReports.View = System.Windows.Forms.View.Details;
                this.lvReports.SelectedIndexChanged += new System.EventHandler(this.lvReports_SelectedIndexChanged);
                // 
                // Description
                // 
                this.Description.Text = "Description";
                this.Description.Width = 200;
                // 
                // Sheet
                // 
                this.Sheet.Text = "Sheet";
                this.Sheet.Width = 150;
                // 
                // panel1
                // 
                this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                | System.Windows.Forms.AnchorStyles.Left)
                | System.Windows.Forms.AnchorStyles.Right)));
                this.panel1.Controls.Add(this.lvReports);
                this.panel1.Controls.Add(this.tsMain);
                this.panel1.Location = new System.Drawing.Point(14, 16);
                this.panel1.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
                this.panel1.Name = "panel1";
                this.panel1.Size = new System.Drawing.Size(436, 378);
                this.panel1.TabIndex = 4;
                // 
                // tsMain
                // 
                this.tsMain.ImageScalingSize = new System.Drawing.Size(20, 20);
                this.tsMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.btnAddNew,
                this.btnDelete,
                this.btnImport,
                this.btnRefilter});
                this.tsMain.Location = new System.Drawing.Point(0, 0);
                this.tsMain.Name = "tsMain";
                this.tsMain.Size = new System.Drawing.Size(436, 31);
                this.tsMain.TabIndex = 2;
                this.tsMain.Text = "toolStrip1";
                // 
                // btnAddNew
                // 
                this.btnAddNew.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
                this.btnAddNew.Image = global::RenveFen.Properties.Resources.add;
                this.btnAddNew.ImageTransparentColor = System.Drawing.Color.Magenta;
                this.btnAddNew.Name = "btnAddNew";
                this.btnAddNew.Size = new System.Drawing.Size(29, 28);
                this.btnAddNew.Text = "Add New";
                this.btnAddNew.Click += new System.EventHandler(this.btnAddNew_Click);
                // 
                // btnDelete
                // 
                this.btnDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
                this.btnDelete.Enabled = false;
                this.btnDelete.Image = global::RenveFen.Properties.Resources.delete;
                this.btnDelete.ImageTransparentColor = System.Drawing.Color.Magenta;
                this.btnDelete.Name = "btnDelete";
                this.btnDelete.Size = new System.Drawing.Size(29, 28);
                this.btnDelete.Text = "Delete";
                this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
                // 
                // btnImport
                // 
                this.btnImport.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
                this.btnImport.Enabled = false;
                this.btnImport.Image = global::RenveFen.Properties.Resources.report_import;
                this.btnImport.ImageTransparentColor = System.Drawing.Color.Magenta;
                this.btnImport.Name = "btnImport";
                this.btnImport.Size = new System.Drawing.Size(29, 28);
                this.btnImport.Text = "Import...";
                this.btnImport.Click += new System.EventHandler(this.btnImport_Click);
                // 
                // btnRefilter
                // 
                this.btnRefilter.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
                this.btnRefilter.Enabled = false;
                this.btnRefilter.Image = global::RenveFen.Properties.Resources.report_refilter;
                this.btnRefilter.ImageTransparentColor = System.Drawing.Color.Magenta;
                this.btnRefilter.Name = "btnRefilter";
                this.btnRefilter.Size = new System.Drawing.Size(29, 28);
                this.btnRefilter.Text = "Re-Filter...";
                this.btnRefilter.Click += new System.EventHandler(this.btnRefilter_Click);
                // 
                // btnClose
                // 
                this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
                this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
                this.btnClose.Location = new System.Drawing.Point(363, 401);
                this.btnClose.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
                this.btnClose.Name = "btnClose";
                this.btnClose.Size = new System.Drawing.Size(87, 30);
                this.btnClose.TabIndex = 3;
                this.btnClose.Text = "Close";
                this.btnClose.UseVisualStyleBackColor = true;
                this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
                // 
                // ofdTB
                // 
                this.ofdTB.DefaultExt = "csv";
                this.ofdTB.Filter = "Excel Files (*.xls,*.xlsx,*.xlsm,*.csv)|*.xls;*.xlsx;*.xlsm;*.csv|Text Files (*.t" +
                    "xt)|*.txt|All Files|*.*";
                this.ofdTB.SupportMultiDottedExtensions = true;
                this.ofdTB.Title = "Open CSV File...";
                // 
                // WorkbookManageReports
                // 
                this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
                this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
                this.CancelButton = this.btnClose;
                this.ClientSize = new System.Drawing.Size(464, 447);
                this.Controls.Add(this.panel1);
                this.Controls.Add(this.btnClose);
                this.IconOptions.Icon = ((System.Drawing.Icon)(resources.GetObject("WorkbookManageReports.IconOptions.Icon")));
                this.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
                this.MaximizeBox = false;
                this.Name = "WorkbookManageReports";
                this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
                this.Text = "Reports";
                this.Load += new System.EventHandler(this.WorkbookManageReports_Load);
                this.panel1.ResumeLayout(false);
                this.panel1.PerformLayout();
                this.tsMain.ResumeLayout(false);
                this.tsMain.PerformLayout();
                this.ResumeLayout(false);

            }
            catch (Exception ex)
            {
                ILog.Error(ex.Message, ex);
                throw;
            }
        }

        #endregion

        /// <summary>
        /// Designer container released by Dispose; it stays null unless the designer adds
        /// components to it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ListView lvReports;
        private System.Windows.Forms.ColumnHeader Description;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.ToolStrip tsMain;
        private System.Windows.Forms.ToolStripButton btnAddNew;
        private System.Windows.Forms.ToolStripButton btnDelete;
        private System.Windows.Forms.ColumnHeader Sheet;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.ToolStripButton btnImport;
        private System.Windows.Forms.ToolStripButton btnRefilter;
        /// <summary>
        /// One open-file dialog is shared by the add and import handlers, so it starts in whatever
        /// folder was last used in either.
        /// </summary>
        private System.Windows.Forms.OpenFileDialog ofdTB;
    }
}
