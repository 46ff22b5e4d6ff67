/*
 * Builds step one of a merged-report wizard and colors the rows of its preview. LoadData fetches
 * any earlier merged report and restores its saved column settings. It can merge a newly supplied
 * CSV against the earlier file, then fills a grid whose first three rows hold per-column settings
 * (ticked, column type, designator) above the file's data rows. AfterStep1 reads those three rows
 * back, checks the choices, stores them in the Working* properties, builds the step-two grid of
 * inserted and kept-deleted rows and shows step two. The highlight helpers map a preview row index
 * to a highlight kind and color it from the same palette the legend swatches use.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DevExpress.Data.Filtering;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using MoreLinq.Extensions;
using RenveFen.Data;
using RenveFen.Utilities;

using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;
namespace RenveFen.Client.Forms.Base
{
    /// <summary>
    /// Base class for the Merged Report Wizard screens
    /// </summary>
    public partial class MergedReportWizardBaseForm : AutoCloseBaseForm
    {
        // The tracer of the preview helpers below; declared in none of the parts.
        private static readonly LoggerAdapter MergedReportWizardBaseFormTracer = LogManagerAdapter.GetLogger(typeof(MergedReportWizardBaseForm));

        #region Preview row highlight helpers

        /// <summary>
        /// Looks up the highlight recorded for a preview grid row in _previewRowHighlights; a row
        /// with no entry reads as None, so callers need no presence check before styling.
        /// </summary>
        private RenveFen.Data.MergedReportRowHighlight GetPreviewRowHighlight(int rowIndex)
        {
            const string method = "GetPreviewRowHighlight(Int32)";
            var traceLevel = new[] { Tuple.Create("traceLevel", "2") };
            var enterNames = new[] { "rowIndex" };
            var enterValues = new object[] { rowIndex };
            long ts = 0;
            // Enter tracing and the start timestamp happen only when ShouldTrace approves the
            // call, so ts stays 0 otherwise; the leave check is made on its own in the finally, so
            // a leave record can still be written with that 0 as its start.
            if (MergedReportWizardBaseFormTracer.ShouldTrace(method, traceLevel, enterNames, enterValues))
            {
                MergedReportWizardBaseFormTracer.TraceEnter(method, traceLevel, enterNames, enterValues);
                ts = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            // failure is set only in the catch, which lets the finally tell a normal exit from an
            // exception and log the result or the exception.
            Exception failure = null;
            var res = RenveFen.Data.MergedReportRowHighlight.None;
            try
            {
                res = (_previewRowHighlights.TryGetValue(rowIndex, out var highlight) ? highlight : RenveFen.Data.MergedReportRowHighlight.None);
            }
            catch (Exception exception)
            {
                failure = exception;
                // A bare throw rethrows the same exception with its stack trace intact after it
                // has been noted for the leave record.
                throw;
            }
            finally
            {
                // On success the leave record carries the returned highlight under a null name; on
                // failure it carries the exception under "$exception".
                var leaveNames = failure == null ? new string[] { null } : new[] { "$exception" };
                var leaveValues = failure == null ? new object[] { res } : new object[] { failure };
                if (MergedReportWizardBaseFormTracer.ShouldTrace(method, traceLevel, leaveNames, leaveValues))
                {
                    MergedReportWizardBaseFormTracer.TraceLeave(method, traceLevel, ts, System.Diagnostics.Stopwatch.GetTimestamp(), leaveNames, leaveValues);
                }
            }
            return res;
        }

        /// <summary>
        /// Applies the merge-preview row highlight style (insert / delete / blank key).
        /// No-op for RenveFen.Data.MergedReportRowHighlight.None.
        /// </summary>
        private static void ApplyPreviewRowHighlight(RowStyleEventArgs e, RenveFen.Data.MergedReportRowHighlight highlight)
        {
            const string method = "ApplyPreviewRowHighlight(RowStyleEventArgs, MergedReportRowHighlight)";
            var traceLevel = new[] { Tuple.Create("traceLevel", "2") };
            var enterNames = new[] { "e", "highlight" };
            var enterValues = new object[] { e, highlight };
            long ts = 0;
            if (MergedReportWizardBaseFormTracer.ShouldTrace(method, traceLevel, enterNames, enterValues))
            {
                MergedReportWizardBaseFormTracer.TraceEnter(method, traceLevel, enterNames, enterValues);
                ts = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            Exception failure = null;
            try
            {
                // The color comes from the same palette call that ConfigureHighlightLegend uses
                // for its swatches, so a highlighted row always matches its legend entry.
                e.Appearance.BackColor = RenveFen.Data.MergedReportRowHighlightPalette.GetFillColor(highlight);
            }
            catch (Exception exception)
            {
                failure = exception;
                throw;
            }
            finally
            {
                // A method with no return value logs nothing extra on a normal exit; only an
                // exception is handed to the leave record.
                var leaveNames = failure == null ? null : new[] { "$exception" };
                var leaveValues = failure == null ? null : new object[] { failure };
                if (MergedReportWizardBaseFormTracer.ShouldTrace(method, traceLevel, leaveNames, leaveValues))
                {
                    MergedReportWizardBaseFormTracer.TraceLeave(method, traceLevel, ts, System.Diagnostics.Stopwatch.GetTimestamp(), leaveNames, leaveValues);
                }
            }
        }

        /// <summary>
        /// Colors each of the five legend swatches from the highlight palette and sets the caption
        /// beside it, one swatch per highlight kind.
        /// </summary>
        private void ConfigureHighlightLegend()
        {
            const string method = "ConfigureHighlightLegend()";
            var traceLevel = new[] { Tuple.Create("traceLevel", "2") };
            long ts = 0;
            if (MergedReportWizardBaseFormTracer.ShouldTrace(method, traceLevel, null, null))
            {
                MergedReportWizardBaseFormTracer.TraceEnter(method, traceLevel, null, null);
                ts = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            Exception failure = null;
            try
            {
                pInserted.BackColor = RenveFen.Data.MergedReportRowHighlightPalette.GetFillColor(RenveFen.Data.MergedReportRowHighlight.Insert);
                lblInserted.Text = "New row";
                pDeleted.BackColor = RenveFen.Data.MergedReportRowHighlightPalette.GetFillColor(RenveFen.Data.MergedReportRowHighlight.Delete);
                lblDeleted.Text = "Deleted row kept";
                // panel1 and label1 form the blank-key swatch and its caption.
                panel1.BackColor = RenveFen.Data.MergedReportRowHighlightPalette.GetFillColor(RenveFen.Data.MergedReportRowHighlight.BlankKey);
                label1.Text = "Blank key / unmappable";
                pDuplicate.BackColor = RenveFen.Data.MergedReportRowHighlightPalette.GetFillColor(RenveFen.Data.MergedReportRowHighlight.Duplicate);
                lblDuplicate.Text = "Duplicate";
                pReImported.BackColor = RenveFen.Data.MergedReportRowHighlightPalette.GetFillColor(RenveFen.Data.MergedReportRowHighlight.Imported);
                lblReImported.Text = "Re-imported";
            }
            catch (Exception exception)
            {
                failure = exception;
                throw;
            }
            finally
            {
                var leaveNames = failure == null ? null : new[] { "$exception" };
                var leaveValues = failure == null ? null : new object[] { failure };
                if (MergedReportWizardBaseFormTracer.ShouldTrace(method, traceLevel, leaveNames, leaveValues))
                {
                    MergedReportWizardBaseFormTracer.TraceLeave(method, traceLevel, ts, System.Diagnostics.Stopwatch.GetTimestamp(), leaveNames, leaveValues);
                }
            }
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Loads the earlier merged report and any new file, runs the merge preview and builds
        /// _columnSelectData for step one; a failed check shows a warning, closes the form and
        /// returns before the grid is built.
        /// </summary>
        private void LoadData()
        {
            const string method = "LoadData()";
            var traceLevel = new[] { Tuple.Create("traceLevel", "2") };
            long ts = 0;
            if (MergedReportWizardBaseFormTracer.ShouldTrace(method, traceLevel, null, null))
            {
                MergedReportWizardBaseFormTracer.TraceEnter(method, traceLevel, null, null);
                ts = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            Exception failure = null;
            try
            {
                /* Fetch the previous like-for-like merged report that was saved previously.
                 * Note: The original report that we are going to merge with is the very one that is passed in CurrentLeftReport.
                 */
                OriginalReport = GetMergedReport();
                // An ID above zero marks a saved report; otherwise LeftReportFile and the Working*
                // values keep whatever they held before this call.
                if (OriginalReport.ID > 0)
                {
                    // We have a previous version of the data so we can blitz the original file into it.
                    LeftReportFile = Convert.FromBase64String(OriginalReport.OriginalFile);

                    // Set the working arrays from the original report.
                    WorkingSelectedColumns = OriginalReport.SelectedColumns;
                    WorkingColumnTypes = OriginalReport.ColumnTypes;
                    WorkingDesignators = OriginalReport.Designators;
                    WorkingSelectedRows = OriginalReport.SelectedRows;
                    // The key column is a zero-based file column index, checked further down
                    // against the width of the new file.
                    WorkingKeyColumn = OriginalReport.KeyColumn;
                }

                /* The _insertedRows array starts off empty.
                 * If the code found a previous version of the report, then we are going to run the
                 * file through the Merge routines to mark up inserts/deletes. */
                _insertedRows = new SortedDictionary<int, string[]>();

                /* If we don't have a right file, then there is nothing for us to do, so obtain the report
                 * and move on.*/
                if (RightReportFile == null)
                {
                    // With no new file the preview is built from the current merge report alone.
                    var mergePreview = GetMergePreview(BuildCurrentMergeReport());
                    ApplyMergePreview(mergePreview);
                }
                else if (LeftReportFile == null)
                {
                    /* There is no left file, so we are going to parse the right file, because it is the first and only time
                     * we have been given a file to use as the original report. */
                    _rightFileLines = FileUtils.ParseCsv(RightReportFile);

                    // First import: the parsed right file is the only data, so it goes to the
                    // preview with nothing to compare against.
                    var mergePreview = GetMergePreview(BuildCurrentMergeReport(), _rightFileLines);
                    ApplyMergePreview(mergePreview);
                }
                else
                {
                    /* Parse the new file */
                    _rightFileLines = FileUtils.ParseCsv(RightReportFile);

                    /* If there are no lines, then it must be a dud file */
                    if (_rightFileLines.Count == 0)
                    {
                        // A file that parses to no lines ends the wizard here.
                        XtraMessageBox.Show(this, "There is no data in the file.", "No Data",
                            MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        Close();
                        return;
                    }

                    /* If it has fewer columns than the Key Column, then it can't really contain valid data.
                     * This could happen when a previous merge was executed, and the newly acquired file isn't
                     * in the correct format. */
                    if (_rightFileLines.Count > 0 && WorkingKeyColumn >= _rightFileLines[0].Length)
                    {
                        // The key column index must fall inside the first row of the new file; for
                        // example key column 5 with a five-column file (indexes 0 to 4) is
                        // rejected.
                        XtraMessageBox.Show(this, "There are not enough columns in the new file to do a merge.",
                            "Too Few Columns", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        Close();
                        return;
                    }

                    /* The data we got from the first query was the merged report. However, the left file we need to
                     * check would not be the merged report if we have already run a merge. So we should check the
                     * left file against the right file. */
                    var leftFilelines = FileUtils.ParseCsv(LeftReportFile);
                    // Only the first row of each file is compared, so the widths of later rows
                    // play no part in this check.
                    if (leftFilelines.Count > 0 && _rightFileLines.Count > 0 &&
                        leftFilelines[0].Length != _rightFileLines[0].Length)
                    {
                        var sb = new StringBuilder().AppendLine(
                                "The number of columns being imported has changed. The number of columns must be consistent.")
                            .AppendLine(
                                "Please use the <b>Re-Filter</b> option to check the format of the last imported trial balance.");
                        // AllowHtmlText is a static setting on XtraMessageBox, so it lets the bold
                        // tag render here and stays switched on for later message boxes.
                        XtraMessageBox.AllowHtmlText = true;
                        XtraMessageBox.Show(this, sb.ToString(), "Mismatched Number Of Columns",
                            MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        Close();
                        return;
                    }

                    /* Perform the merge - this will populate the inserted and deleted rows arrays */
                    var mergePreview = GetMergePreview(BuildCurrentMergeReport(), _rightFileLines);
                    // The preview fills the inserted and deleted row collections that the summary
                    // below and AfterStep1 rely on.
                    ApplyMergePreview(mergePreview);

                    /* Keep a local copy of the list of deleted rows */
                    _originalDeletedRows = new SortedDictionary<int, string[]>(_deletedRows);

                    // _originalDeletedRows, copied just above, holds its own entries, so later
                    // changes to _deletedRows don't alter it. The summary lists each count only
                    // when it is above zero; 3 inserts and no deletions give only the inserted
                    // line.
                    var sb1 = new StringBuilder()
                        .AppendLine("There has been a merge performed on the existing file:")
                        .AppendLine()
                        .AppendWhen(() => _insertedRows.Count > 0, nsb =>
                            nsb.AppendFormattedLine("\t{0} row(s) inserted", _insertedRows.Count.ToString()))
                        .AppendWhen(() => _deletedRows.Count > 0,
                            nsb => nsb.AppendFormattedLine("\t{0} row(s) can be deleted", _deletedRows.Count.ToString()))
                        .AppendLine()
                        .AppendLine("Please re-inspect the data to ensure that everything is as required.");

                    XtraMessageBox.Show(this, sb1.ToString(), "Merge Performed",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }

                // The step-one grid is an all-string table: one column per field of the widest
                // line, three settings rows, then one row per line.
                _columnSelectData = new DataTable("ColumnSelection");

                // Max throws on an empty _newRightFileLines, so at least one line must exist by
                // this point; shorter lines leave their extra cells null.
                var maxColumnCount = _newRightFileLines.Max(fl => fl.Length);
                for (var i = 0; i < maxColumnCount; i++)
                {
                    _columnSelectData.Columns.Add($"Column{i}", typeof(string));
                }

                /* First Row: */
                var newRow1 = _columnSelectData.NewRow();
                // Row 0 holds the tick flags, all cleared before the saved selection is applied;
                // AfterStep1 reads them back through bool.Parse of their text.
                for (var i = 0; i < maxColumnCount; i++)
                    newRow1[i] = false;

                var tmpColumnType = new List<string>();  // "Standard|Cumulative|SkipAccount|SkipRow"
                if (!string.IsNullOrEmpty(WorkingColumnTypes))
                {
                    // Column types and designators are stored comma-separated with one entry per
                    // selected column in selection order, not one per file column.
                    tmpColumnType = WorkingColumnTypes.Split(',').ToList();
                }

                /* Second Row: 
                      Insert Column Type information (Standard/Cumulative/Skip Account/Skip Row) */
                var newRow2 = _columnSelectData.NewRow();
                // Row 1 holds the column type of each column, Standard until a saved type replaces
                // it.
                for (var i = 0; i < maxColumnCount; i++)
                    newRow2[i] = "Standard";

                var tmpDesignatorList = new List<string>();
                if (!string.IsNullOrEmpty(WorkingDesignators))
                {
                    tmpDesignatorList = WorkingDesignators.Split(',').ToList();
                }

                /* Third Row: */
                var newRow3 = _columnSelectData.NewRow();
                for (var i = 0; i < maxColumnCount; i++)
                    newRow3[i] = "Unspecified"; // No specification

                // The key column is labelled only when saved column types exist; WorkingKeyColumn
                // must then be below maxColumnCount or the indexer throws.
                if (!string.IsNullOrEmpty(WorkingColumnTypes)) // Don't display key column if no report selected
                    newRow3[WorkingKeyColumn] = "Account Number";

                /* Select Columns */
                var columnSelectedList = new List<int>();
                if (!string.IsNullOrEmpty(WorkingSelectedColumns))
                {
                    // The saved selection string is turned into a list of file column indexes.
                    columnSelectedList = MiscUtils.ParseIntSequenceString(WorkingSelectedColumns);

                }

                // Saved settings are matched by position: the scIndex-th selected column takes the
                // scIndex-th type and designator. With selection 0,3,6 and types
                // "Standard,Cumulative,Standard", column 3 becomes Cumulative.
                if (columnSelectedList.Count > 0)
                {
                    for (var scIndex = 0; scIndex < columnSelectedList.Count; scIndex++)
                    {
                        // e.g. scIndex=2, col = 6, "Standard"
                        var col = columnSelectedList[scIndex];
                        newRow1[col] = true;

                        // (Priority Second) Column Types: Standard/Cumulative/Specify
                        if (tmpColumnType.Count > scIndex)
                        {
                            newRow2[col] = tmpColumnType[scIndex];
                        }

                        // (Priority Third) Column designators: Amount/JournalReference/Narrative
                        if (tmpDesignatorList.Count > scIndex)
                        {
                            newRow3[col] = tmpDesignatorList[scIndex];
                            if (tmpDesignatorList[scIndex] == "Amount")
                            {
                                // Here WorkingAmountColumn takes the position within the
                                // selection, e.g. 2 for the third selected column, not the file
                                // column index.
                                WorkingAmountColumn = scIndex;
                            }
                        }

                        // (Priority Last) Column designators: Amount/JournalReference/Narrative
                        if (_designatorList.Count > 0 && !string.IsNullOrEmpty(WorkingColumnTypes))
                        {
                            // Fewer designators may exist than selected columns.
                            if (_designatorList.Count > scIndex)
                            {
                                // Designators chosen in step two this session win over the saved
                                // ones, since this assignment runs after the saved one for the
                                // same column.
                                newRow3[col] = _designatorList[scIndex];
                                if (_designatorList[scIndex] == "Amount")
                                {
                                    WorkingAmountColumn = scIndex;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // With no saved selection every column starts ticked.
                    for (var i = 0; i < maxColumnCount; i++)
                        newRow1[i] = true;
                }

                // BeginLoadData suspends notifications, index upkeep and constraint checks during
                // the bulk add; EndLoadData restores them.
                _columnSelectData.BeginLoadData();

                // This add order fixes rows 0, 1 and 2 as ticks, types and designators, which
                // AfterStep1 reads by index; file lines start at row 3.
                _columnSelectData.Rows.Add(newRow1);
                _columnSelectData.Rows.Add(newRow2);
                _columnSelectData.Rows.Add(newRow3);

                for (var i = 0; i < _newRightFileLines.Count; i++)
                {
                    var newRow4 = _columnSelectData.NewRow();

                    var tmpRow = _newRightFileLines[i];
                    for (var j = 0; j < tmpRow.Length; j++)
                    {
                        // Cells beyond the length of a shorter line stay null.
                        newRow4[j] = tmpRow[j];
                    }

                    _columnSelectData.Rows.Add(newRow4);
                }

                _columnSelectData.EndLoadData();

                /* Bind Data to Grid */
                var useFullBestFit = _newRightFileLines.Count <= FullPreviewBestFitThreshold;
                // BestFit measures cell content, so it is used only when the line count is within
                // FullPreviewBestFitThreshold; larger files get a fixed width instead. EndUpdate
                // sits in the finally so the grid is unlocked even if column setup throws.
                gridSelectColumns.BeginUpdate();
                try
                {
                    gridSelectColumns.DataSource = _columnSelectData;
                    foreach (GridColumn gc in gridSelectColumnsView.Columns)
                    {
                        ConfigurePreviewColumn(gc, useFullBestFit);
                    }
                }
                finally
                {
                    gridSelectColumns.EndUpdate();
                }
            }
            catch (Exception exception)
            {
                failure = exception;
                throw;
            }
            finally
            {
                var leaveNames = failure == null ? null : new[] { "$exception" };
                var leaveValues = failure == null ? null : new object[] { failure };
                if (MergedReportWizardBaseFormTracer.ShouldTrace(method, traceLevel, leaveNames, leaveValues))
                {
                    MergedReportWizardBaseFormTracer.TraceLeave(method, traceLevel, ts, System.Diagnostics.Stopwatch.GetTimestamp(), leaveNames, leaveValues);
                }
            }
        }

        /// <summary>
        /// Configures one Select Columns preview column. Expensive sizing work is controlled explicitly.
        /// </summary>
        private static void ConfigurePreviewColumn(GridColumn column, bool useFullBestFit)
        {
            const string method = "ConfigurePreviewColumn(GridColumn, Boolean)";
            var traceLevel = new[] { Tuple.Create("traceLevel", "2") };
            var enterNames = new[] { "column", "useFullBestFit" };
            var enterValues = new object[] { column, useFullBestFit };
            long ts = 0;
            if (MergedReportWizardBaseFormTracer.ShouldTrace(method, traceLevel, enterNames, enterValues))
            {
                MergedReportWizardBaseFormTracer.TraceEnter(method, traceLevel, enterNames, enterValues);
                ts = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            Exception failure = null;
            try
            {
                column.AppearanceHeader.Font = new Font("Arial", 9, FontStyle.Bold);
                column.AppearanceHeader.TextOptions.HAlignment = HorzAlignment.Center;
                column.AppearanceHeader.TextOptions.VAlignment = VertAlignment.Center;
                // The header shows the 1-based column position, so AbsoluteIndex 0 is captioned
                // "1".
                column.Caption = string.Format("{0}", column.AbsoluteIndex + 1);
                // ShowAlways displays cell editor buttons in every cell, not only the focused one.
                column.ShowButtonMode = DevExpress.XtraGrid.Views.Base.ShowButtonModeEnum.ShowAlways;
                if (useFullBestFit)
                {
                    column.BestFit();
                }
                else
                {
                    // Large previews get the same fixed width on every column instead of a
                    // content-based fit.
                    column.Width = FastPreviewColumnWidth;
                }
            }
            catch (Exception exception)
            {
                failure = exception;
                throw;
            }
            finally
            {
                var leaveNames = failure == null ? null : new[] { "$exception" };
                var leaveValues = failure == null ? null : new object[] { failure };
                if (MergedReportWizardBaseFormTracer.ShouldTrace(method, traceLevel, leaveNames, leaveValues))
                {
                    MergedReportWizardBaseFormTracer.TraceLeave(method, traceLevel, ts, System.Diagnostics.Stopwatch.GetTimestamp(), leaveNames, leaveValues);
                }
            }
        }

        /// <summary>
        /// Actions to be performed once the user enters step 2.
        /// </summary>
        private void AfterStep1()
        {
            const string method = "AfterStep1()";
            var traceLevel = new[] { Tuple.Create("traceLevel", "2") };
            long ts = 0;
            if (MergedReportWizardBaseFormTracer.ShouldTrace(method, traceLevel, null, null))
            {
                MergedReportWizardBaseFormTracer.TraceEnter(method, traceLevel, null, null);
                ts = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            Exception failure = null;
            try
            {
                /* Check that we only have one key column */
                var columnCount = gridSelectColumnsView.Columns.Count;

                // Row 0 holds the ticks; columnCount comes from the grid view bound to this table
                // in LoadData.
                var firstRow = _columnSelectData.Rows[0];

                var columnTypeRow = _columnSelectData.Rows[1];

                _selectedColumnList = new List<int>();
                for (var i = 0; i < columnCount; i++)
                {
                    var cell = firstRow[i];
                    // bool.Parse throws on any cell whose text is not a boolean, such as an empty
                    // cell.
                    if (bool.Parse(cell.ToString()))
                    {
                        _selectedColumnList.Add(i);
                    }
                }

                // The loop already yields ascending unique indexes; Distinct and Sort keep that
                // ordering, which the position lookups below depend on.
                _selectedColumnList = _selectedColumnList.Distinct().ToList();
                _selectedColumnList.Sort();
                // For example, ticks on columns 0, 1, 2 and 5 are saved as one sequence string
                // through GenerateIntSequenceString.
                WorkingSelectedColumns = MiscUtils.GenerateIntSequenceString(_selectedColumnList);

                // Row 1 holds the column types, so columnTypeList collects types; row 2 holds the
                // designators for _designatorList.
                var designatorRow = _columnSelectData.Rows[1];
                var columnTypeList = new List<string>();

                var specifyRow = _columnSelectData.Rows[2];
                _designatorList = new List<string>();

                foreach (var index in _selectedColumnList)
                {
                    Debug.Assert(designatorRow != null, nameof(designatorRow) + " != null");
                    var cell = (string)designatorRow[index];
                    columnTypeList.Add(cell);

                    Debug.Assert(specifyRow != null, nameof(specifyRow) + " != null");
                    cell = (string)specifyRow[index];
                    // Any designator other than "Unspecified" may appear once. A repeat shows a
                    // warning and returns before the step changes, though _selectedColumnList and
                    // WorkingSelectedColumns are already updated.
                    if (cell != "Unspecified" && _designatorList.Contains(cell))
                    {
                        var sb = cell + " has been specified more than once.";
                        XtraMessageBox.Show(this, sb, "Duplicate Designation",
                            MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                    _designatorList.Add(cell);
                }

                // An Account Number designator is required because the key column is taken from
                // its position.
                if (_designatorList.Contains("Account Number") == false)
                {
                    XtraMessageBox.Show(this, "You must designate a column as the account number field.",
                        "Missing Account Number", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                // Entries are joined with commas after null or empty ones are dropped; a dropped
                // entry shifts every later position, and LoadData matches these entries to
                // selected columns by position.
                WorkingColumnTypes = new StringBuilder().AppendWhen(() => { return columnTypeList.Count >= 0; },
                    nsb =>
                        nsb.Append(
                            string.Join(",",
                                columnTypeList.Where(x => !string.IsNullOrEmpty(x)).Select(x => x).ToList()))
                ).ToString();

                WorkingDesignators = new StringBuilder().AppendWhen(() => { return _designatorList.Count >= 0; },
                    nsb =>
                        nsb.Append(
                            string.Join(",",
                                _designatorList.Where(x => !string.IsNullOrEmpty(x)).Select(x => x).ToList()))
                ).ToString();
                // Designator positions line up with selection positions, so selection 0,2,5 with
                // designators Unspecified, Account Number, Amount gives key column 2 and, below,
                // amount column 5.
                WorkingKeyColumn = _selectedColumnList[_designatorList.IndexOf("Account Number")];

                /* We must have also have Amount designator */
                var _amountIndex = _designatorList.IndexOf("Amount");
                if (_amountIndex >= 0)
                {
                    WorkingAmountColumn = _selectedColumnList[_amountIndex];
                }
                else
                {
                    // -1 marks that no column is designated Amount.
                    WorkingAmountColumn = -1;
                }

                /* Use one list to tag in/delete rows, to keep track of row index vs the original report rows */
                _deletedRowTags = new List<RowTag>();

                /* Prepare the Deleted rows list, if it has rows in it. */
                _deletedSelectData = new DataTable();
                // _deletedRowTags gains one tag for each row added below in the same order, so tag
                // i describes grid row i: inserted rows first, then deleted rows.
                _deletedSelectData.Columns.Add("Include");
                // One grid column follows the Include column for each selected file column.
                var ftLength = _selectedColumnList.Count;
                for (var i = 0; i < ftLength; i++)
                {
                    _deletedSelectData.Columns.Add();
                }

                _deletedSelectData.BeginLoadData();

                foreach (var kvp in _insertedRows)
                {
                    var newRow = _deletedSelectData.NewRow();
                    var rowIndex = kvp.Key;

                    // RowIndex keeps the key the row had in _insertedRows, linking the grid row
                    // back to the merge result.
                    _deletedRowTags.Add(new RowTag { RowType = RowType.Insert, RowIndex = rowIndex });

                    string[] ftLines = kvp.Value;
                    // Inserted rows start with an empty Include cell, while deleted rows below
                    // start ticked.
                    newRow[0] = null;
                    for (var i = 0; i < ftLines.Length; i++)
                    {
                        // Only selected columns are copied, shifted by one for Include; with
                        // selection 1,4 the line A,B,C,D,E puts B in grid column 1 and E in grid
                        // column 2.
                        if (_selectedColumnList.Contains(i))
                        {
                            var skIndex = _selectedColumnList.IndexOf(i);
                            newRow[skIndex + 1] = ftLines[i];  // +1 for include column
                        }
                    }

                    _deletedSelectData.Rows.Add(newRow);
                }

                // The deleted rows offered for keeping come from
                // GetOriginalDeletedRowsForSelection.
                foreach (var kvp in GetOriginalDeletedRowsForSelection())
                {
                    var newRow = _deletedSelectData.NewRow();
                    var rowIndex = kvp.Key;

                    _deletedRowTags.Add(new RowTag { RowType = RowType.Delete, RowIndex = rowIndex });

                    var ftLines = kvp.Value;
                    // Deleted rows start ticked in Include, so they stay kept unless the user
                    // clears them.
                    newRow[0] = true;
                    for (var i = 0; i < ftLines.Length; i++)
                    {
                        if (_selectedColumnList.Contains(i))
                        {
                            var skIndex = _selectedColumnList.IndexOf(i);
                            newRow[skIndex + 1] = ftLines[i];  // +1 for include column
                        }
                    }

                    _deletedSelectData.Rows.Add(newRow);
                }

                _deletedSelectData.EndLoadData();

                // After binding, every header gets the bold centred style, and each data column is
                // captioned and sized.
                gridSelectInsDelRows.DataSource = _deletedSelectData;
                foreach (GridColumn gc in gridSelectInsDelRowsView.Columns)
                {
                    gc.AppearanceHeader.Font = new Font("Arial", 9, FontStyle.Bold);
                    gc.AppearanceHeader.TextOptions.HAlignment = HorzAlignment.Center;
                    gc.AppearanceHeader.TextOptions.VAlignment = VertAlignment.Center;

                    if (gc.AbsoluteIndex >= 1)
                    {
                        // Grid column n shows the designator of the n-th selected column, with a
                        // single space when that designator is empty.
                        var caption = _designatorList[gc.AbsoluteIndex - 1];
                        if (!string.IsNullOrEmpty(caption))
                        {
                            gc.Caption = caption;
                        }
                        else
                        {
                            gc.Caption = " ";
                        }
                        gc.BestFit();
                    }
                }

                // Moves the wizard to step two: only grpStep2 is visible, Back is enabled, the
                // Finish button reads Next and Untick is shown.
                _currentStep = WizardStep.Step2;
                btnBack.Enabled = true;
                btnFinish.Text = "&Next";
                grpStep1.Visible = false;
                grpStep2.Visible = true;
                grpStep3.Visible = false;
                grpStep4.Visible = false;

                btnUntick.Visible = true;
            }
            catch (Exception exception)
            {
                failure = exception;
                throw;
            }
            finally
            {
                var leaveNames = failure == null ? null : new[] { "$exception" };
                var leaveValues = failure == null ? null : new object[] { failure };
                if (MergedReportWizardBaseFormTracer.ShouldTrace(method, traceLevel, leaveNames, leaveValues))
                {
                    MergedReportWizardBaseFormTracer.TraceLeave(method, traceLevel, ts, System.Diagnostics.Stopwatch.GetTimestamp(), leaveNames, leaveValues);
                }
            }
        }
        #endregion
    }
}
