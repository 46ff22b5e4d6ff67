/*
 * Shows the old and new versions of rows that conflict over a duplicate key side by side, lets the
 * user untick old rows, and passes the unticked old-row indexes to an overridable delete hook. The
 * caller calls MaybeShow first, which pulls data from the virtual GetDuplicateCheckData into the
 * fields and reports whether there is anything to show. Load then builds the grid table from those
 * fields, and OK collects the unticked rows through DoMerge. Every grid handler reads the hidden
 * Tag column: -1 marks the heading row, -9999 a separator between issues, and any value from zero
 * up is an old-file row index.
 */
using RenveFen.Tracer.Serilog.Traceable;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;

using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

using RenveFen.Data;

namespace RenveFen.Client.Forms.Base.Dialogs
{

    [Traceable(TraceLevel.Entry)]
    public class MergeReportDuplicates : AutoCloseBaseForm
    {

        #region Fields

        private static readonly Tracer.Serilog.Adapters.LoggerAdapter LOG = Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(MergeReportDuplicates));

        #region Protected Fields

        #region Containers
        protected System.Windows.Forms.Button btnOK;
        protected System.Windows.Forms.Button btnCancel;
        #endregion

        #region Labels
        protected System.Windows.Forms.Label lblDups;
        #endregion

        #endregion

        #region Private Fields

        /// <summary>
        /// Both {0} placeholders receive the same lowercased report type name, for example "file".
        /// </summary>
        private string DUPS_MSG = "Duplicate rows are appearing on the old {0} that do not appear on the new one. Please select the rows that you would like to keep from the old {0}.";

        /// <summary>
        /// Each tuple holds a key, the old-file row indexes (Item2) and the new-file row indexes
        /// (Item3). Item2[j] and Item3[j] are paired positionally in one grid row.
        /// </summary>
        private System.Collections.Generic.List<System.Tuple<string, System.Collections.Generic.List<int>, System.Collections.Generic.List<int>>> _mergeIssues = new System.Collections.Generic.List<System.Tuple<string, System.Collections.Generic.List<int>, System.Collections.Generic.List<int>>>();

        /// <summary>
        /// One string array per line, indexed by the row numbers stored in _mergeIssues.
        /// </summary>
        private System.Collections.Generic.List<string[]> _originalLines = new System.Collections.Generic.List<string[]>();
        private System.Collections.Generic.List<string[]> _newLines = new System.Collections.Generic.List<string[]>();
        /// <summary>
        /// Used only to check that the new file has enough columns.
        /// </summary>
        private int _keyColumn;

        #region UI Elements
        DevExpress.XtraGrid.GridControl gridSelectRows;
        DevExpress.XtraGrid.Views.Grid.GridView gridSelectRowsView;
        DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit repositoryItemSelectRows;

        /// <summary>
        /// Column layout is Include, one column per old value, Sep, one column per new value, then
        /// the integer Tag.
        /// </summary>
        private System.Data.DataTable _rowSelectData;
        /// <summary>
        /// Has only its Tag set to -1, so it shows as an empty non-editable row above the data.
        /// </summary>
        private System.Data.DataRow _headingLine;
        #endregion



        #endregion

        #endregion

        /// <summary>
        /// Parameterless form used by the designer; the data constructor chains to it so the
        /// controls exist before the properties are set.
        /// </summary>
        public MergeReportDuplicates()
        {
            InitializeComponent();
        }

        #region Properties
        #region Private Properties
        private System.ComponentModel.IContainer components = null;

        #region Data Value Properties
        public int CurrentCompanyID { get; private set; }
        public string CalculationType { get; private set; }
        public int CalculationID { get; private set; }
        public byte[] NewFile { get; private set; }
        #endregion
        #endregion
        #endregion

        #region Construction, Destruction, and Disposition

        public MergeReportDuplicates(int companyID, string calculationType, int calculationID, byte[] newFile) : this()
        {
            CurrentCompanyID = companyID;
            CalculationType = calculationType;
            CalculationID = calculationID;
            NewFile = newFile;
        }

        /// <summary>
        /// Feeds both the label text and the window title; subclasses can override it to rename the
        /// report kind.
        /// </summary>
        protected virtual string GetReportTypeName()
        {
            return "File";
        }

        #endregion

        #region Event Handlers

        #region Form
        /// <summary>
        /// Skipped in design mode, where the lists hold no rows and PopulateGrid would fail at
        /// index 0. Any exception is reported through the program's error handler instead of
        /// escaping the form.
        /// </summary>
        private void MergeReportDuplicates_Load(object sender, EventArgs e)
        {
            if (!this.DesignMode)
            {
                try
                {
                    lblDups.Text = string.Format(DUPS_MSG, GetReportTypeName().ToLowerInvariant());
                    this.Text = GetReportTypeName() + " Merge Issues";

                    PopulateGrid();
                }
                catch (Exception ex)
                {
                    Program.HandleError(ex, Program.Severity.Medium);
                }
            }
        }
        #endregion

        /// <summary>
        /// Returns null here, so MaybeShow on this base class always returns false.
        /// </summary>
        protected virtual MergedReportDuplicateCheckData GetDuplicateCheckData()
        {
            return null;
        }

        /// <summary>
        /// Returns true only when data exists, at least one issue is present and the key column
        /// fits the new file. Null inner lists are replaced with empty ones, so PopulateGrid's
        /// loops need no null checks.
        /// </summary>
        public bool MaybeShow()
        {
            var mergeData = GetDuplicateCheckData();
            if (mergeData == null || mergeData.MergeIssues == null)
                return false;

            _keyColumn = mergeData.KeyColumn;
            _originalLines = mergeData.OriginalLines ?? new List<string[]>();
            _newLines = mergeData.NewLines ?? new List<string[]>();
            _mergeIssues = mergeData.MergeIssues
                .Select(x => Tuple.Create(
                    x.Key,
                    x.OriginalRows ?? new List<int>(),
                    x.NewRows ?? new List<int>()))
                .ToList();

            // Only the first new line is checked: with a key column of 3 and new lines of 3
            // values, 3 >= 3 gives the warning and false. When there are no new lines, the check
            // is skipped.
            if (_newLines.Count > 0 && _keyColumn >= _newLines[0].Length)
            {
                DevExpress.XtraEditors.XtraMessageBox.Show(this, "There are not enough columns in the new file to do a merge.", "Too Few Columns",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            return _mergeIssues.Count > 0;
        }

        #region Default File Generation

        public void PopulateGrid()
        {
            int origColumns = _originalLines[0].Length;
            int newColumns = _newLines[0].Length;

            _rowSelectData = new System.Data.DataTable("RowSelection");
            _rowSelectData.Columns.Add("Include");

            for (int i=0; i<origColumns; i++)
                _rowSelectData.Columns.Add(string.Format("Column{0}", i));

            _rowSelectData.Columns.Add("Sep");

            for (int i = 0; i < newColumns; i++)
                _rowSelectData.Columns.Add(string.Format("Column{0}", (i + origColumns)));

            _rowSelectData.Columns.Add("Tag", typeof(int));

            // get the data into the new rows
            _rowSelectData.BeginLoadData();

            // The heading and separator rows get negative tags, so the handlers give them no
            // editor, no row number and no part in DoMerge.
            _headingLine = _rowSelectData.NewRow();
            _headingLine["Tag"] = -1;
            _rowSelectData.Rows.Add(_headingLine);

            for (int i = 0; i < _mergeIssues.Count; ++i)
            {
                // Separators go between issue groups only, never before the first one.
                if (i > 0)
                {
                    var b = _rowSelectData.NewRow();
                    b["Tag"] = -9999;
                    _rowSelectData.Rows.Add(b);
                }

                Tuple<string, List<int>, List<int>> mergeIssue = _mergeIssues[i];
                // Builds one grid row per old row. When an issue has fewer new rows than old ones,
                // newRowNo stays -1 and the new-value cells stay empty. New rows beyond Item2's
                // count are not shown.
                for (int j = 0; j < mergeIssue.Item2.Count; ++j)
                {
                    int origRowNo = mergeIssue.Item2[j];
                    int newRowNo = -1;
                    if (j < mergeIssue.Item3.Count)
                        newRowNo = mergeIssue.Item3[j];

                    string[] origLine = _originalLines[origRowNo];
                    string[] newLine = null;
                    if (newRowNo >= 0)
                        newLine = _newLines[newRowNo];

                    var r = _rowSelectData.NewRow();

                    int idx = 0;
                    int jdx;
                    // Every old row starts as kept. The Include column was added without a type,
                    // so it stores the string "True", which is why DoMerge parses ToString and the
                    // check editor uses the string values.
                    r[idx] = true;
                    // Trace with 2 old values: cells 1 and 2 are filled and idx ends at 3, the Sep
                    // column. The ++idx below skips Sep, so new values start at cell 4.
                    int endFor1 = origLine.Length + 1;
                    for (idx = 1; idx < endFor1; ++idx)
                        r[idx] = origLine[idx - 1];

                    if (newLine != null)
                    {
                        ++idx;
                        jdx = idx;
                        int endFor2 = idx + newLine.Length;
                        for (; idx < endFor2; ++idx)
                            r[idx] = newLine[idx - jdx];    // values should be offset by where the new line columns start
                    }

                    // Carries the old-file row index, later shown as the row number and passed to
                    // DoDeleteRows.
                    r["Tag"] = mergeIssue.Item2[j];
                    _rowSelectData.Rows.Add(r);
                }
            }

            _rowSelectData.EndLoadData();

            // Bound after EndLoadData so the grid sees the completed table. Every caption is
            // blanked except Include, and Tag is hidden.
            gridSelectRows.DataSource = _rowSelectData;
            foreach (GridColumn col in gridSelectRowsView.Columns)
            {
                if (col.FieldName == "Tag")
                    col.Visible = false;

                col.Caption = " ";

                if (col.FieldName == "Include")
                {
                    col.AppearanceHeader.Font = new System.Drawing.Font("Arial", 9, System.Drawing.FontStyle.Bold);
                    col.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
                    col.AppearanceHeader.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;

                    col.Caption = "Include";
                    col.BestFit();
                }
                else if (col.FieldName == "Sep")
                {
                    // Narrow grey column that visually splits the old values from the new ones.
                    col.MinWidth = 5;
                    col.Width = 5;

                    col.AppearanceCell.BackColor = System.Drawing.Color.LightGray;
                    col.AppearanceCell.BorderColor = System.Drawing.Color.LightGray;
                }
                else
                    col.BestFit();
            }
        }
        #endregion

        /// <summary>
        /// Receives the old-file indexes of the unticked rows in grid order. The base class does
        /// nothing with them.
        /// </summary>
        protected virtual void DoDeleteRows(List<int> rowsToDelete)
        {
        }

        /// <summary>
        /// The tag test comes first, so the empty Include cell of heading and separator rows is
        /// never parsed. Returns false when every row is still ticked, and then no delete is
        /// requested.
        /// </summary>
        private bool DoMerge()
        {
            var rowsToDelete = new List<int>();
            for (var i = 0; i < _rowSelectData.Rows.Count; ++i)
            {
                var dr = _rowSelectData.Rows[i];

                var relRow = int.Parse(dr["Tag"].ToString());
                if (relRow >= 0 && !bool.Parse(dr["Include"].ToString()))
                    rowsToDelete .Add(relRow);
            }

            if (rowsToDelete.Count == 0)
                return false;

            // delete the rows
            DoDeleteRows(rowsToDelete);
            return true;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                // DoMerge returns false when no old row was unticked, in which case DoDeleteRows
                // is not called.
                if (!DoMerge())
                    Close();

                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// The button also carries DialogResult.Cancel, so a modal caller sees Cancel.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            try
            {
                this.Close();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Maps the row handle to its visible index and then to the table row. This holds because
        /// sorting, filtering and grouping are disabled, so the visible order equals the table
        /// order. Only data rows get the check editor.
        /// </summary>
        private void gridSelectRowsView_CustomRowCellEdit(object sender, CustomRowCellEditEventArgs e)
        {
            try
            {
                    if (e.Column.FieldName == "Include")
                    {
                        var row = gridSelectRowsView.GetVisibleIndex(e.RowHandle);
                        var tag = int.Parse(_rowSelectData.Rows[row]["Tag"].ToString());

                        if (tag < 0)
                            return;

                        e.RepositoryItem = ((sender as GridView).GridControl).RepositoryItems["repositoryItemSelectRows"];
                    }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Allows editing only in the Include column, and only on rows with a non-negative tag.
        /// </summary>
        private void gridSelectRowsView_ShowingEditor(object sender, CancelEventArgs e)
        {
            try
            {
                if (gridSelectRowsView.FocusedColumn.FieldName != "Include")
                {
                    e.Cancel = true;
                    return;
                }

                var row = gridSelectRowsView.GetVisibleIndex(gridSelectRowsView.FocusedRowHandle);
                var tag = int.Parse(_rowSelectData.Rows[row]["Tag"].ToString());

                e.Cancel = tag < 0;
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Shows the one-based old-file row number, so tag 4 shows "5". Heading and separator rows
        /// get blank indicators with no image.
        /// </summary>
        private void gridSelectRowsView_CustomDrawRowIndicator(object sender, RowIndicatorCustomDrawEventArgs e)
        {
            try
            {
                var row = gridSelectRowsView.GetVisibleIndex(e.RowHandle);
                if (row >= 0)
                {
                    var tag = int.Parse(_rowSelectData.Rows[row]["Tag"].ToString());
                    if (tag >= 0)
                    {
                        e.Info.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
                        e.Info.DisplayText = string.Format("{0}", tag + 1);
                    }
                    else
                    {
                        e.Info.DisplayText = string.Empty;
                        e.Info.ImageIndex = -1;
                    }
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Separator rows are drawn 3 pixels high, and all other rows 35.
        /// </summary>
        private void gridSelectRowsView_CalcRowHeight(object sender, RowHeightEventArgs e)
        {
            try
            {
                var row = gridSelectRowsView.GetVisibleIndex(e.RowHandle);
                if (row >= 0)
                {
                    var tag = int.Parse(_rowSelectData.Rows[row]["Tag"].ToString());
                    if (tag == -9999)
                        e.RowHeight = 3;
                    else
                        e.RowHeight = 35;
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Gives separator rows a solid gray band between issue groups.
        /// </summary>
        private void gridSelectRowsView_RowStyle(object sender, RowStyleEventArgs e)
        {
            try
            {
                var row = gridSelectRowsView.GetVisibleIndex(e.RowHandle);
                if (row >= 0)
                {
                    var tag = int.Parse(_rowSelectData.Rows[row]["Tag"].ToString());
                    if (tag == -9999)
                    {
                        e.Appearance.BackColor = System.Drawing.Color.Gray;
                        e.Appearance.BorderColor = System.Drawing.Color.Gray;
                    }
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium);
            }
        }

        #endregion

        #region Overridden Methods
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }
        #endregion

        #region Component Designer generated code
        /// <summary>
        /// The check editor's "True"/"False" values match the strings held in the untyped Include
        /// column. The view disables sorting, filtering, grouping and column moving, which the
        /// handlers' index mapping needs.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MergeReportDuplicates));
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.lblDups = new System.Windows.Forms.Label();
            this.gridSelectRows = new DevExpress.XtraGrid.GridControl();
            this.gridSelectRowsView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.repositoryItemSelectRows = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this.gridSelectRows)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridSelectRowsView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemSelectRows)).BeginInit();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.Location = new System.Drawing.Point(697, 386);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 3;
            this.btnOK.Text = "&OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(616, 386);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // lblDups
            // 
            this.lblDups.AutoSize = true;
            this.lblDups.Location = new System.Drawing.Point(12, 9);
            this.lblDups.Name = "lblDups";
            this.lblDups.Size = new System.Drawing.Size(692, 13);
            this.lblDups.TabIndex = 0;
            this.lblDups.Text = "Duplicate rows are appearing on the old file that do not appear on the new file. P" +
    "lease select the rows that you would like to keep from the old file.";
            // 
            // gridSelectRows
            // 
            this.gridSelectRows.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gridSelectRows.Location = new System.Drawing.Point(12, 29);
            this.gridSelectRows.MainView = this.gridSelectRowsView;
            this.gridSelectRows.Name = "gridSelectRows";
            this.gridSelectRows.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemSelectRows});
            this.gridSelectRows.Size = new System.Drawing.Size(760, 351);
            this.gridSelectRows.TabIndex = 4;
            this.gridSelectRows.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridSelectRowsView});
            // 
            // gridSelectRowsView
            // 
            this.gridSelectRowsView.Appearance.Row.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.gridSelectRowsView.Appearance.Row.Options.UseFont = true;
            this.gridSelectRowsView.Appearance.Row.Options.UseTextOptions = true;
            this.gridSelectRowsView.Appearance.Row.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            this.gridSelectRowsView.Appearance.Row.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            this.gridSelectRowsView.Appearance.Row.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
            this.gridSelectRowsView.GridControl = this.gridSelectRows;
            this.gridSelectRowsView.IndicatorWidth = 80;
            this.gridSelectRowsView.Name = "gridSelectRowsView";
            this.gridSelectRowsView.OptionsBehavior.AllowAddRows = DevExpress.Utils.DefaultBoolean.False;
            this.gridSelectRowsView.OptionsBehavior.AllowDeleteRows = DevExpress.Utils.DefaultBoolean.False;
            this.gridSelectRowsView.OptionsCustomization.AllowColumnMoving = false;
            this.gridSelectRowsView.OptionsCustomization.AllowFilter = false;
            this.gridSelectRowsView.OptionsCustomization.AllowGroup = false;
            this.gridSelectRowsView.OptionsCustomization.AllowQuickHideColumns = false;
            this.gridSelectRowsView.OptionsCustomization.AllowRowSizing = true;
            this.gridSelectRowsView.OptionsCustomization.AllowSort = false;
            this.gridSelectRowsView.OptionsMenu.EnableColumnMenu = false;
            this.gridSelectRowsView.OptionsSelection.EnableAppearanceFocusedRow = false;
            this.gridSelectRowsView.OptionsView.ColumnAutoWidth = false;
            this.gridSelectRowsView.OptionsView.ShowDetailButtons = false;
            this.gridSelectRowsView.OptionsView.ShowGroupPanel = false;
            this.gridSelectRowsView.OptionsView.ShowVerticalLines = DevExpress.Utils.DefaultBoolean.False;
            this.gridSelectRowsView.CustomDrawRowIndicator += new DevExpress.XtraGrid.Views.Grid.RowIndicatorCustomDrawEventHandler(this.gridSelectRowsView_CustomDrawRowIndicator);
            this.gridSelectRowsView.RowStyle += new DevExpress.XtraGrid.Views.Grid.RowStyleEventHandler(this.gridSelectRowsView_RowStyle);
            this.gridSelectRowsView.CustomRowCellEdit += new DevExpress.XtraGrid.Views.Grid.CustomRowCellEditEventHandler(this.gridSelectRowsView_CustomRowCellEdit);
            this.gridSelectRowsView.CalcRowHeight += new DevExpress.XtraGrid.Views.Grid.RowHeightEventHandler(this.gridSelectRowsView_CalcRowHeight);
            this.gridSelectRowsView.ShowingEditor += new System.ComponentModel.CancelEventHandler(this.gridSelectRowsView_ShowingEditor);
            // 
            // repositoryItemSelectRows
            // 
            this.repositoryItemSelectRows.AutoHeight = false;
            this.repositoryItemSelectRows.Name = "repositoryItemSelectRows";
            this.repositoryItemSelectRows.ValueChecked = "True";
            this.repositoryItemSelectRows.ValueUnchecked = "False";
            // 
            // MergeReportDuplicates
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(784, 421);
            this.Controls.Add(this.gridSelectRows);
            this.Controls.Add(this.lblDups);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(800, 460);
            this.Name = "MergeReportDuplicates";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Merge Issues";
            this.Load += new System.EventHandler(this.MergeReportDuplicates_Load);
            ((System.ComponentModel.ISupportInitialize)(this.gridSelectRows)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridSelectRowsView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemSelectRows)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
