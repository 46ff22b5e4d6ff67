/*
 * A dialog for comments that still point at sheets that no longer exist. For each such sheet, the
 * user either moves its comments to an existing sheet or deletes them. CoupleData must run after
 * construction and before the form is shown: it stores the period, builds one redirect row per
 * broken sheet name, fills the lookup with the existing sheets minus reserved internal names, and
 * wires the grid events. Focusing a row filters AllBrokenComments into the right-hand grid. OK
 * asks for confirmation and applies each chosen action through CommentsController;
 * ProcessCompletedOK tells the caller whether that finished.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Popup;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.BandedGrid;
using DevExpress.XtraGrid.Views.Grid;
using RenveFen.Client.Helpers.Comments;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Forms.Comments
{
    public class RedirectCommentReferences : XtraForm
    {
        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(RedirectCommentReferences));
        /// <summary>
        /// Set to true only after ProcessChoices has handled every record; Cancel, a declined
        /// confirmation or an exception all leave it false for the caller to read after closing.
        /// </summary>
        public bool ProcessCompletedOK;
        public List<brokenCommentDef> AllBrokenComments = new List<brokenCommentDef>();
        /// <summary>
        /// Stays -1 until CoupleData runs, and is passed unchanged to every CommentsController
        /// call.
        /// </summary>
        private int taxPeriodID = -1;
        /// <summary>
        /// This same list is the gridControl data source, so picking a value in the lookup column
        /// writes RedirectTo back into these records, which ProcessChoices then reads.
        /// </summary>
        public List<sheetRedirectRecord> sheetRedirects = new List<sheetRedirectRecord>();

        private System.ComponentModel.IContainer components = null;
        private GridControl gridControl;
        private GridView gridView;
        private LabelControl labelControlInfo;
        private GridColumn gridColumn1;
        private GridColumn gridColumn2;
        private RepositoryItemLookUpEdit repositoryItemLookUpEditColumn;
        private GridControl gridControlComments;
        private GridView gridViewComments;
        private SimpleButton simpleButtonOK;
        private SimpleButton simpleButtonCancel;

        public RedirectCommentReferences()
        {
            InitializeComponent();
        }


        public void CoupleData(int periodID, List<string> ExistingSheetNames, List<string> BrokenSheetNames, List<brokenCommentDef> BrokenCommentsList)
        {
            if (logger.IsDebugEnabled) logger.DebugMethodEnter(new object[] { periodID, ExistingSheetNames, BrokenSheetNames, BrokenCommentsList });
            try
            {
                taxPeriodID = periodID;
                // The caller's list is kept by reference and is the source the right-hand grid is
                // filtered from.
                AllBrokenComments = BrokenCommentsList;

                // RedirectTo starts null, so the cell shows the lookup's null text, and
                // ProcessChoices skips rows the user never sets. Calling CoupleData twice appends
                // duplicate rows and attaches the event handlers a second time.
                foreach (string s in BrokenSheetNames)
                {
                    sheetRedirectRecord r = new sheetRedirectRecord();
                    r.OriginalName = s;
                    sheetRedirects.Add(r);

                }
                List<string> sheetChoices = new List<string>();
                // The delete sentinel is compared by exact text in GridView_CustomDrawCell,
                // RepositoryItemLookUpEditColumn_CustomDrawRow and ProcessChoices, so any change
                // to this string must be made in all four places.
                sheetChoices.Add("DELETE COMMENTS");
                foreach (string s in ExistingSheetNames)
                {
                    // Reserved workbook sheets are left out of the choices, so comments can't be
                    // redirected onto them.
                    if (("#####ATTACHMENTS#####" != s) &&
                        ("#####COMMENTS#####" != s) &&
                        ("_Index_" != s) &&
                        ("#####RECON#####" != s) &&
                        ("#####REPORTS#####" != s) &&
                        ("RenveFen_TB_ColumnFilter" != s) &&
                        ("RenveFen_TB" != s) &&
                        ("#####MAPPINGS#####" != s) &&
                        ("#####GROUPINGS#####" != s))
                        sheetChoices.Add(s);
                }

                gridView.FocusedRowChanged += GridView_FocusedRowChanged;

                repositoryItemLookUpEditColumn.DataSource = sheetChoices;
                gridControl.DataSource = sheetRedirects;

                repositoryItemLookUpEditColumn.CustomDrawRow += RepositoryItemLookUpEditColumn_CustomDrawRow;
                gridView.CustomDrawCell += GridView_CustomDrawCell;
            }
            catch (Exception e)
            {
                if (logger.IsDebugEnabled) logger.DebugMethodException(e);
                throw;
            }
            if (logger.IsDebugEnabled) logger.DebugMethodExit();
        }

        private void GridView_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            if (logger.IsDebugEnabled) logger.DebugMethodEnter(new object[] { sender, e });
            try
            {
                // GetDataSourceRowIndex converts the grid's row handle into an index in
                // sheetRedirects, so the right record is found even if the grid is sorted.
                string selectedSheetName = sheetRedirects[gridView.GetDataSourceRowIndex(e.FocusedRowHandle)].OriginalName;

                // Exact, case-sensitive match: focusing the row for "Sheet2" shows only comments
                // whose sheetName is "Sheet2".
                List<brokenCommentDef> BrokenComments = AllBrokenComments.Where(x => x.sheetName == selectedSheetName).ToList();
                gridControlComments.DataSource = BrokenComments;
            }
            catch (Exception exception)
            {
                if (logger.IsDebugEnabled) logger.DebugMethodException(exception);
                throw;
            }
            if (logger.IsDebugEnabled) logger.DebugMethodExit();
        }

        private void GridView_CustomDrawCell(object sender, RowCellCustomDrawEventArgs e)
        {
            if (logger.IsDebugEnabled) logger.DebugMethodEnter(new object[] { sender, e });
            try
            {
                // The lookup's data source is a plain list of strings, so the cell's display text
                // is the chosen sheet name or the sentinel itself. DefaultDraw paints with the
                // changed colours, and Handled stops the grid from painting the cell again.
                if ((e.Column == gridColumn2) && (e.DisplayText == "DELETE COMMENTS"))
                {
                    e.Appearance.BackColor = Color.Red;
                    e.Appearance.ForeColor = Color.White;
                    e.DefaultDraw();
                    e.Handled = true;
                }
            }
            catch (Exception exception)
            {
                if (logger.IsDebugEnabled) logger.DebugMethodException(exception);
                throw;
            }
            if (logger.IsDebugEnabled) logger.DebugMethodExit();
        }

        private void RepositoryItemLookUpEditColumn_CustomDrawRow(object sender, LookUpCustomDrawRowArgs e)
        {
            if (logger.IsDebugEnabled) logger.DebugMethodEnter(new object[] { sender, e });
            try
            {
                // Each dropdown row holds one string, so cell 0 is the choice itself; the sentinel
                // row gets a red background.
                if ((string)e.GetCellValue(0) == "DELETE COMMENTS")
                {
                    e.Graphics.FillRectangle(Brushes.Red, e.Bounds);
                }
            }
            catch (Exception exception)
            {
                if (logger.IsDebugEnabled) logger.DebugMethodException(exception);
                throw;
            }
            if (logger.IsDebugEnabled) logger.DebugMethodExit();
        }

        private void simpleButtonCancel_Click(object sender, EventArgs e)
        {
            if (logger.IsDebugEnabled) logger.DebugMethodEnter(new object[] { sender, e });
            try
            {
                // Closes without calling CommentsController, so no comment is changed.
                ProcessCompletedOK = false;
                Close();
            }
            catch (Exception exception)
            {
                if (logger.IsDebugEnabled) logger.DebugMethodException(exception);
                throw;
            }
            if (logger.IsDebugEnabled) logger.DebugMethodExit();
        }

        private void simpleButtonOK_Click(object sender, EventArgs e)
        {
            if (logger.IsDebugEnabled) logger.DebugMethodEnter(new object[] { sender, e });
            try
            {
                // Reset before processing, so if the user declines the confirmation the flag stays
                // false and the form stays open for more edits.
                ProcessCompletedOK = false;
                ProcessChoices();
            }
            catch (Exception exception)
            {
                if (logger.IsDebugEnabled) logger.DebugMethodException(exception);
                throw;
            }
            if (logger.IsDebugEnabled) logger.DebugMethodExit();
        }

        public void ProcessChoices()
        {
            if (logger.IsDebugEnabled) logger.DebugMethodEnter();
            try
            {
                // Choosing Cancel returns with nothing applied and leaves the dialog open.
                if (
                    MessageBox.Show("Confirm your action",
                        "Are you sure?, this operation can not be undone.",
                        MessageBoxButtons.OKCancel) == DialogResult.Cancel)
                {
                    // cancel operation
                    return;
                }

                // Records are applied one by one in list order. If a controller call throws, the
                // records before it have already been applied, the exception is rethrown, the flag
                // stays false and the form stays open.
                foreach (sheetRedirectRecord record in sheetRedirects)
                {
                    // Rows whose RedirectTo is null or empty match neither branch, so comments on
                    // that sheet are left untouched.
                    if (record.RedirectTo == "DELETE COMMENTS")
                    {
                        // Delete comments associated with Deleted Sheet
                        CommentsController.DeleteCommentsFromWorksheet(taxPeriodID, record.OriginalName);   
                    }
                    else if (!string.IsNullOrEmpty(record.RedirectTo))
                    {
                        // Redirect comments from deleted sheet to a new sheet name.
                        CommentsController.RelinkWorksheetComments(
                            taxPeriodID, record.OriginalName,
                            record.RedirectTo);
                    }
                }

                // Set only after the loop finishes without an exception.
                ProcessCompletedOK = true;
                Close();

            }
            catch (Exception e)
            {
                if (logger.IsDebugEnabled) logger.DebugMethodException(e);
                throw;
            }
            if (logger.IsDebugEnabled) logger.DebugMethodExit();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout: the editable redirect grid on the left, the read-only comments grid
        /// on the right, and the OK and Cancel buttons. The second column's lookup editor shows its
        /// null text until a choice is made.
        /// </summary>
        private void InitializeComponent()
        {
            this.gridControl = new GridControl();
            this.gridView = new GridView();
            this.gridColumn1 = new GridColumn();
            this.gridColumn2 = new GridColumn();
            this.repositoryItemLookUpEditColumn = new RepositoryItemLookUpEdit();
            this.labelControlInfo = new LabelControl();
            this.gridControlComments = new GridControl();
            this.gridViewComments = new GridView();
            this.simpleButtonOK = new SimpleButton();
            this.simpleButtonCancel = new SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemLookUpEditColumn)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridControlComments)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewComments)).BeginInit();
            this.SuspendLayout();
            // 
            // gridControl
            // 
            this.gridControl.Location = new Point(12, 79);
            this.gridControl.MainView = this.gridView;
            this.gridControl.Name = "gridControl";
            this.gridControl.RepositoryItems.AddRange(new RepositoryItem[] {
            this.repositoryItemLookUpEditColumn});
            this.gridControl.Size = new Size(356, 292);
            this.gridControl.TabIndex = 0;
            this.gridControl.ViewCollection.AddRange(new BaseView[] {
            this.gridView});
            // 
            // gridView
            // 
            this.gridView.Columns.AddRange(new GridColumn[] {
            this.gridColumn1,
            this.gridColumn2});
            this.gridView.GridControl = this.gridControl;
            this.gridView.Name = "gridView";
            this.gridView.OptionsBehavior.AllowAddRows = DefaultBoolean.False;
            this.gridView.OptionsBehavior.AllowDeleteRows = DefaultBoolean.False;
            this.gridView.OptionsCustomization.AllowGroup = false;
            this.gridView.OptionsView.ShowGroupPanel = false;
            // 
            // gridColumn1
            // 
            this.gridColumn1.Caption = "Missing Sheet";
            this.gridColumn1.FieldName = "OriginalName";
            this.gridColumn1.Name = "gridColumn1";
            this.gridColumn1.OptionsColumn.ReadOnly = true;
            this.gridColumn1.Visible = true;
            this.gridColumn1.VisibleIndex = 0;
            // 
            // gridColumn2
            // 
            this.gridColumn2.Caption = "Redirect To or Delete";
            this.gridColumn2.ColumnEdit = this.repositoryItemLookUpEditColumn;
            this.gridColumn2.FieldName = "RedirectTo";
            this.gridColumn2.Name = "gridColumn2";
            this.gridColumn2.Visible = true;
            this.gridColumn2.VisibleIndex = 1;
            // 
            // repositoryItemLookUpEditColumn
            // 
            this.repositoryItemLookUpEditColumn.AutoHeight = false;
            this.repositoryItemLookUpEditColumn.Buttons.AddRange(new EditorButton[] {
            new EditorButton(ButtonPredefines.Combo)});
            this.repositoryItemLookUpEditColumn.Name = "repositoryItemLookUpEditColumn";
            this.repositoryItemLookUpEditColumn.NullText = "select from list...";
            // 
            // labelControlInfo
            // 
            this.labelControlInfo.Appearance.Options.UseTextOptions = true;
            this.labelControlInfo.Appearance.TextOptions.WordWrap = WordWrap.Wrap;
            this.labelControlInfo.AutoSizeMode = LabelAutoSizeMode.None;
            this.labelControlInfo.Location = new Point(12, 12);
            this.labelControlInfo.Name = "labelControlInfo";
            this.labelControlInfo.Size = new Size(336, 61);
            this.labelControlInfo.TabIndex = 1;
            this.labelControlInfo.Text = "User comments are referencing a sheet that no longer exists, Please redirect the comments to an existing sheet or mark them for deletion:";
            // 
            // gridControlComments
            // 
            this.gridControlComments.Location = new Point(400, 79);
            this.gridControlComments.MainView = this.gridViewComments;
            this.gridControlComments.Name = "gridControlComments";
            this.gridControlComments.Size = new Size(470, 292);
            this.gridControlComments.TabIndex = 2;
            this.gridControlComments.ViewCollection.AddRange(new BaseView[] {
            this.gridViewComments});
            // 
            // gridViewComments
            // 
            this.gridViewComments.GridControl = this.gridControlComments;
            this.gridViewComments.Name = "gridViewComments";
            this.gridViewComments.OptionsBehavior.AllowAddRows = DefaultBoolean.False;
            this.gridViewComments.OptionsBehavior.AllowDeleteRows = DefaultBoolean.False;
            this.gridViewComments.OptionsBehavior.ReadOnly = true;
            this.gridViewComments.OptionsCustomization.AllowGroup = false;
            this.gridViewComments.OptionsView.ShowGroupPanel = false;
            // 
            // simpleButtonOK
            // 
            this.simpleButtonOK.Location = new Point(747, 401);
            this.simpleButtonOK.Name = "simpleButtonOK";
            this.simpleButtonOK.Size = new Size(123, 26);
            this.simpleButtonOK.TabIndex = 3;
            this.simpleButtonOK.Text = "OK";
            this.simpleButtonOK.Click += new EventHandler(this.simpleButtonOK_Click);
            // 
            // simpleButtonCancel
            // 
            this.simpleButtonCancel.Location = new Point(12, 401);
            this.simpleButtonCancel.Name = "simpleButtonCancel";
            this.simpleButtonCancel.Size = new Size(123, 26);
            this.simpleButtonCancel.TabIndex = 3;
            this.simpleButtonCancel.Text = "Cancel";
            this.simpleButtonCancel.Click += new EventHandler(this.simpleButtonCancel_Click);
            // 
            // RedirectCommentReferences
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(882, 449);
            this.Controls.Add(this.simpleButtonCancel);
            this.Controls.Add(this.simpleButtonOK);
            this.Controls.Add(this.gridControlComments);
            this.Controls.Add(this.labelControlInfo);
            this.Controls.Add(this.gridControl);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Name = "RedirectCommentReferences";
            this.Text = "Redirect Workbook Comment References:";
            ((System.ComponentModel.ISupportInitialize)(this.gridControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemLookUpEditColumn)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridControlComments)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewComments)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Row model for the redirect grid; the property names must match the FieldName values of
        /// gridColumn1 and gridColumn2, or the binding breaks.
        /// </summary>
        public class sheetRedirectRecord
        {
            public string OriginalName { get; set; }
            public string RedirectTo { get; set; }
        }

        /// <summary>
        /// gridViewComments declares no columns, so the comments grid takes its columns from these
        /// properties; sheetName is the key GridView_FocusedRowChanged filters on.
        /// </summary>
        public class brokenCommentDef
        {
            public string sheetName { get; set; }
            public string LastAddress { get; set; }
            public string Comment { get; set; }
        }
    }
}
