/*
 * Turns the column and row choices made in the merged-report wizard into working state and into
 * the grids of the next pages. AfterStep1 checks the chosen columns and their designations, fixes
 * the key and amount columns and lists the inserted and deleted rows. AfterStep2 reads which
 * deleted rows to keep, builds the row selection, remaps a saved selection once and calls
 * AfterStep3. AfterStep3 collects the selected lines, may re-merge the two files and fills the
 * confirmation grid. The steps share _selectedColumnList, _designatorList, _insertedRows,
 * _deletedRows and _deletedRowsToKeep, so they must run in this order. GetClassificationXML asks
 * the server for a classifier tree.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using RenveFen.Data;
using RenveFen.Helpers;
using RenveFen.Utilities;
#nullable enable
namespace RenveFen.Forms.Base
{
    public partial class MergedReportWizardBaseForm : AutoCloseBaseForm
    {
        /// <summary>
        /// Validates the step 1 column choices and builds the step 2 grid of inserted and deleted
        /// rows. When a check fails it shows a warning and returns, leaving every panel as it was,
        /// so the wizard stays on step 1; the finally block still closes the trace for that early
        /// return.
        /// </summary>
        private void AfterStep1()
        {
            // The same tracing pattern wraps each step. Entry is traced only when drv.ShouldTrace
            // agrees, so otherwise traceStart stays 0. The catch block records the exception and
            // sets traceFailed, which stops the finally block from logging a second leave for the
            // same call.
            var traceConfig = new[] { Tuple.Create("traceLevel", "2") };
            long traceStart = 0;
            var traceFailed = false;
            if (drv.ShouldTrace("AfterStep1()", traceConfig, null, null))
            {
                drv.TraceEnter("AfterStep1()", traceConfig, null, null);
                traceStart = Stopwatch.GetTimestamp();
            }
            try
            {
                var colCount = this.gridSelectColumnsView.Columns.Count;
                // _columnSelectData keeps one column per source column. Row 0 holds the selection
                // flag as text, row 1 the column type and row 2 the designation. bool.Parse throws
                // on any flag text other than True or False.
                var selectedArrs = this._columnSelectData.Rows[0];
                var designations = this._columnSelectData.Rows[1];
                _selectedColumnList = new List<int>();
                for (var i = 0; i < colCount; i++)
                {
                    if (bool.Parse(selectedArrs[i].ToString()!))
                    {
                        _selectedColumnList.Add(i);
                    }
                }


                // The loop already adds indexes in rising order. After Distinct and Sort the list
                // is strictly ascending, and every later mapping from a table position to a source
                // column relies on that order.
                _selectedColumnList = _selectedColumnList.Distinct().ToList();

                _selectedColumnList.Sort();

                WorkingSelectedColumns = MiscUtils.GenerateIntSequenceString(_selectedColumnList);


                var columnTypes = this._columnSelectData.Rows[1];
                var columnTypeList = new List<string>();

                var columnDesignations = this._columnSelectData.Rows[2];
                _designatorList = new List<string>();
                // Builds columnTypeList and _designatorList in step with _selectedColumnList, so
                // position k in all three lists describes the same source column. "Unspecified"
                // may appear any number of times. Any other designation used twice stops the step
                // with a warning.
                for (var i = 0; i < _selectedColumnList.Count; i++)
                {
                    var selectedColumn = _selectedColumnList[i];

                    var columnType = (string)columnTypes[selectedColumn];
                    columnTypeList.Add(columnType);

                    var columnDesignation = (string)columnDesignations[selectedColumn];
                    if (columnDesignation != "Unspecified" && _designatorList.Contains(columnDesignation))
                    {
                        XtraMessageBox.Show(this, "Except for the 'Unspecified' columns, all columns must have a unique designation.", "Invalid Designations", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }

                    _designatorList.Add(columnDesignation);
                }

                if (_selectedColumnList.Count == 1 && _designatorList.Count == 0)
                {
                    _designatorList.Add("Account Number");
                }

                // The account number designation is required because the position it holds becomes
                // WorkingKeyColumn below, and the re-merge in AfterStep3 matches rows by that
                // column.
                if (!_designatorList.Contains("Account Number"))
                {
                    XtraMessageBox.Show(this, "You must designate a column as the account number field.", "Missing Account Number", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                // Both lists are stored as comma-joined text, for example types Text and Number
                // give "Text,Number". Both lists were created above, so the null guards always
                // pass.
                WorkingColumnTypes =
                StringBuilderMethods
                .AppendWhen(
                    new StringBuilder()
                    , () => columnTypeList != null
                    , (appendTo) => appendTo.AppendString(string.Join(",", columnTypeList)))
                .ToString();

                WorkingDesignators =
                StringBuilderMethods
                .AppendWhen(
                    new StringBuilder()
                    , () => _designatorList != null
                    , (appendTo) => appendTo.AppendString(string.Join(",", _designatorList)))
                .ToString();

                // Maps a designation's position back to its source column. Example: selected
                // columns [0,2,5] with designations [Unspecified, Account Number, Amount] give
                // WorkingKeyColumn 2 and WorkingAmountColumn 5. With no Amount designation the
                // amount column is -1.
                WorkingKeyColumn = _selectedColumnList[_designatorList.IndexOf("Account Number")];

                var amountIndex = _designatorList.IndexOf("Amount");
                if (amountIndex >= 0)
                {
                    WorkingAmountColumn = _selectedColumnList[amountIndex];
                }
                else
                {
                    WorkingAmountColumn = -1;
                }

                // Table layout for step 2: column 0 is Include, then one column per selected
                // column. _deletedRowTags gets one RowTag for each table row, in the same order:
                // all inserted rows first, then all deleted rows. AfterStep2 relies on that order
                // to pair tags with rows by position.
                _deletedRowTags = new List<RowTag>();
                _deletedSelectData = new DataTable();
                _deletedSelectData.Columns.Add("Include");
                var deletedColCount = _selectedColumnList.Count;
                for (var i = 0; i < deletedColCount; i++)
                {
                    _deletedSelectData.Columns.Add();
                }
                // BeginLoadData and EndLoadData suspend notifications and index upkeep while the
                // rows are added in bulk.
                _deletedSelectData.BeginLoadData();

                foreach (var inserted in _insertedRows!)
                {
                    var dataRow = _deletedSelectData.NewRow();

                    var rowIndex = inserted.Key;
                    _deletedRowTags.Add(new RowTag() { RowType = RowType.Insert, RowIndex = rowIndex });
                    var line = inserted.Value;
                    // Inserted rows get no Include value. Deleted rows start ticked, so by default
                    // every deleted row is kept.
                    dataRow[0] = null;
                    // Copies only the selected source columns and packs them together. Source
                    // column i goes to table column (position of i in _selectedColumnList) + 1.
                    // Example: with [0,2,5], source column 5 lands in table column 3, and source
                    // columns 1, 3 and 4 are dropped.
                    for (var i = 0; i < line.Length; i++)
                    {
                        if (_selectedColumnList.Contains(i))
                        {
                            var j = _selectedColumnList.IndexOf(i);
                            dataRow[j + 1] = line[i];
                        }
                    }
                    _deletedSelectData.Rows.Add(dataRow);
                }

                foreach (var deleted in _deletedRows!)
                {
                    var dataRow = _deletedSelectData.NewRow();

                    var rowIndex = deleted.Key;
                    _deletedRowTags.Add(new RowTag() { RowType = RowType.Delete, RowIndex = rowIndex });
                    var line = deleted.Value;
                    dataRow[0] = true;
                    for (var i = 0; i < line.Length; i++)
                    {
                        if (_selectedColumnList.Contains(i))
                        {
                            var j = _selectedColumnList.IndexOf(i);
                            dataRow[j + 1] = line[i];
                        }
                    }
                    _deletedSelectData.Rows.Add(dataRow);
                }

                _deletedSelectData.EndLoadData();

                this.gridSelectInsDelRows.DataSource = _deletedSelectData;

                // Column 0 is Include, so AbsoluteIndex - 1 gives the designation for each data
                // column. An empty designation gets a single-space caption.
                foreach (GridColumn col in this.gridSelectInsDelRowsView.Columns)
                {
                    col.AppearanceHeader.Font = new Font("Arial", 9, FontStyle.Bold);
                    col.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
                    col.AppearanceHeader.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
                    if (col.AbsoluteIndex >= 1)
                    {
                        var fullDesignator = _designatorList[col.AbsoluteIndex - 1];
                        if (!string.IsNullOrEmpty(fullDesignator))
                        {
                            col.Caption = fullDesignator;
                        }
                        else
                        {
                            col.Caption = " ";
                        }
                        col.BestFit();
                    }

                }

                // Moves to step 2. It shows only grpStep2, enables Back and shows the Untick
                // button, which AfterStep3 hides again.
                _currentStep = WizardStep.Step2;
                this.btnBack.Enabled = true;
                this.btnFinish.Text = "&Next";
                this.grpStep1.Visible = false;
                this.grpStep2.Visible = true;
                this.grpStep3.Visible = false;
                this.grpStep4.Visible = false;
                this.btnUntick.Visible = true;
            }
            catch (Exception exception)
            {
                traceFailed = true;
                var traceNames = new[] { "$exception" };
                var traceValues = new object[] { exception };
                if (drv.ShouldTrace("AfterStep1()", traceConfig, traceNames, traceValues))
                {
                    drv.TraceLeave("AfterStep1()", traceConfig, traceStart, Stopwatch.GetTimestamp(), traceNames, traceValues);
                }
                throw;
            }
            finally
            {
                if (!traceFailed && drv.ShouldTrace("AfterStep1()", traceConfig, null, null))
                {
                    drv.TraceLeave("AfterStep1()", traceConfig, traceStart, Stopwatch.GetTimestamp(), null, null);
                }
            }
        }

        /// <summary>
        /// Reads which deleted rows the user kept, then builds the row selection table over
        /// _newRightFileLines. It maps a saved row selection onto the new line numbering once, then
        /// passes straight on to AfterStep3.
        /// </summary>
        private void AfterStep2()
        {
            var traceConfig = new[] { Tuple.Create("traceLevel", "2") };
            long traceStart = 0;
            var traceFailed = false;
            if (drv.ShouldTrace("AfterStep2()", traceConfig, null, null))
            {
                drv.TraceEnter("AfterStep2()", traceConfig, null, null);
                traceStart = Stopwatch.GetTimestamp();
            }

            try
            {
                var selectedInsertRowCount = this.gridSelectInsDelRowsView.RowCount;
                _deletedRowsToKeep = new List<int>();
                // Reads rows by position from _deletedSelectData and _deletedRowTags, which
                // AfterStep1 filled in the same order. The row type is checked before bool.Parse
                // because inserted rows hold no True or False text in Include.
                for (var i = 0; i < selectedInsertRowCount; i++)
                {
                    var dataRow = _deletedSelectData!.Rows[i];
                    var rowTag = _deletedRowTags![i];

                    if (rowTag.RowType == RowType.Delete)
                    {
                        if (bool.Parse(dataRow[0].ToString()!))
                        {
                            _deletedRowsToKeep.Add(rowTag.RowIndex);
                        }
                    }
                }

                // Row table layout: Include, one column per selected column, then Tag and Deleted.
                // Tag holds the line's index in _newRightFileLines. Tag and Deleted are hidden in
                // the grid further down.
                _rowSelectData = new DataTable();
                _rowSelectData.Columns.Add("Include");
                var rowColCount = _selectedColumnList!.Count;
                for (var i = 0; i < rowColCount; i++)
                {
                    _rowSelectData.Columns.Add();
                }
                _rowSelectData.Columns.Add("Tag");
                _rowSelectData.Columns.Add("Deleted");

                var removedRows = new List<int>();

                _rowSelectData.BeginLoadData();
                var rowCount = _newRightFileLines!.Count;
                // Each deleted line is added to removedRows in ascending order and is left out of
                // the table unless the user kept it. Kept deleted lines get Deleted = true and an
                // empty Include, so they are not a tick choice. Every other line starts ticked.
                for (var i = 0; i < rowCount; i++)
                {
                    if (_deletedRows!.ContainsKey(i))
                    {
                        removedRows.Add(i);
                        if (!_deletedRowsToKeep.Contains(i))
                        {
                            continue;
                        }
                    }

                    var line = _newRightFileLines![i];
                    var dataRow = _rowSelectData.NewRow();

                    dataRow["Tag"] = i;

                    if (_deletedRowsToKeep.Contains(i))
                    {
                        dataRow["Deleted"] = true;
                        dataRow[0] = string.Empty;
                    }
                    else
                    {
                        dataRow[0] = true;
                    }

                    for (var j = 0; j < line.Length; j++)
                    {
                        if (_selectedColumnList.Contains(j))
                        {
                            var delta = _selectedColumnList.IndexOf(j);
                            dataRow[delta + 1] = line[j];
                        }
                    }

                    _rowSelectData.Rows.Add(dataRow);

                }
                _rowSelectData.EndLoadData();

                // A saved selection is reapplied only when no rows are selected yet,
                // WorkingSelectedRows has content and firstPass is still set. firstPass is then
                // cleared, so coming back to this step does not shift the saved indexes a second
                // time.
                if (_selectedRowList!.Count == 0 && !string.IsNullOrEmpty(WorkingSelectedRows))
                {
                    var savedSelection = MiscUtils.ParseIntSequenceString(WorkingSelectedRows);
                    var ascendingOrder = _insertedRows!.Keys.OrderBy(k => k).ToList();
                    if (firstPass)
                    {
                        firstPass = false;
                        // Each insert, taken in ascending order, moves every saved index at or
                        // above it up by one. Example: saved [2,6] with inserts at 3 and 7 becomes
                        // [2,7] after 3 and [2,8] after 7. Adding the inserts then gives
                        // [2,3,7,8], so new rows start selected.
                        for (var i = 0; i < _insertedRows.Count; i++)
                        {
                            var nextInsert = ascendingOrder[i];
                            for (var j = savedSelection.Count - 1; j >= 0; j--)
                            {
                                if (savedSelection[j] >= nextInsert)
                                {
                                    savedSelection[j]++;
                                }
                            }
                            savedSelection.Sort();
                        }
                        savedSelection.AddRange(ascendingOrder);
                        savedSelection.Sort();

                        // Removes deleted lines that were not kept. removedRows is read by
                        // position up to _deletedRows.Count, which gives one entry per deleted key
                        // when every key lies inside _newRightFileLines.
                        for (var i = _deletedRows!.Count - 1; i >= 0; i--)
                        {
                            if (!_deletedRowsToKeep.Contains(removedRows[i]))
                            {
                                var rowDel = removedRows[i];
                                savedSelection.Remove(rowDel);
                            }

                        }

                        WorkingSelectedRows = MiscUtils.GenerateIntSequenceString(savedSelection);

                        // Applies the remapped selection to each Include cell by the row's Tag.
                        // Kept deleted rows keep an empty Include so AfterStep3 treats them by
                        // their Deleted flag instead.
                        foreach (DataRow dataRow in _rowSelectData.Rows)
                        {
                            var tag = int.Parse(dataRow["Tag"].ToString()!);
                            var include = savedSelection.Contains(tag);
                            var wasDeleted = false;
                            if (!string.IsNullOrEmpty(dataRow["Deleted"].ToString()))
                            {
                                wasDeleted = bool.Parse(dataRow["Deleted"].ToString()!);
                            }
                            if (wasDeleted)
                            {
                                dataRow["Include"] = string.Empty;
                            }
                            else
                            {
                                dataRow["Include"] = include;
                            }
                        }
                    }
                }

                this.gridSelectRows.DataSource = _rowSelectData;

                // Hides the Tag and Deleted helper columns. Data captions use AbsoluteIndex - 1
                // because column 0 is Include.
                foreach (GridColumn col in this.gridSelectRowsView.Columns)
                {
                    if (col.FieldName == "Tag" || col.FieldName == "Deleted")
                    {
                        col.Visible = false;
                    }

                    col.AppearanceHeader.Font = new Font("Arial", 9, FontStyle.Bold);
                    col.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
                    col.AppearanceHeader.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
                    if (col.AbsoluteIndex >= 1)
                    {
                        if (col.FieldName != "Tag" && col.FieldName != "Deleted")
                        {
                            var fullDesignator = _designatorList[col.AbsoluteIndex - 1];
                            if (!string.IsNullOrEmpty(fullDesignator))
                            {
                                col.Caption = fullDesignator;
                            }
                            else
                            {
                                col.Caption = " ";
                            }
                        }
                        col.BestFit();
                    }

                }

                // Every group box is hidden and AfterStep3 runs at once, so the selection built
                // above goes straight into the confirmation step. AfterStep3 then decides which
                // panel to show.
                _currentStep = WizardStep.Step3;
                this.btnBack.Enabled = true;
                this.btnFinish.Text = "&Next";
                this.grpStep1.Visible = false;
                this.grpStep2.Visible = false;
                this.grpStep3.Visible = false;
                this.grpStep4.Visible = false;
                this.grpStep5.Visible = false;

                AfterStep3();
            }
            catch (Exception exception)
            {
                traceFailed = true;
                var traceNames = new[] { "$exception" };
                var traceValues = new object[] { exception };
                if (drv.ShouldTrace("AfterStep2()", traceConfig, traceNames, traceValues))
                {
                    drv.TraceLeave("AfterStep2()", traceConfig, traceStart, Stopwatch.GetTimestamp(), traceNames, traceValues);
                }
                throw;
            }
            finally
            {
                if (!traceFailed && drv.ShouldTrace("AfterStep2()", traceConfig, null, null))
                {
                    drv.TraceLeave("AfterStep2()", traceConfig, traceStart, Stopwatch.GetTimestamp(), null, null);
                }
            }
        }

        /// <summary>
        /// Collects the selected lines and, for two distinct report files, re-merges them keeping
        /// only the retained deleted rows. It then builds the confirmation table with hidden
        /// Inserted and Deleted flags and picks step 4 or 5.
        /// </summary>
        private void AfterStep3()
        {
            var traceConfig = new[] { Tuple.Create("traceLevel", "2") };
            long traceStart = 0;
            var traceFailed = false;
            if (drv.ShouldTrace("AfterStep3()", traceConfig, null, null))
            {
                drv.TraceEnter("AfterStep3()", traceConfig, null, null);
                traceStart = Stopwatch.GetTimestamp();
            }
            try
            {
                this.btnUntick.Visible = false;
                var selectedRowCount = this.gridSelectRowsView.RowCount;
                _selectedRowList = new List<int>();
                for (var i = 0; i < selectedRowCount; i++)
                {
                    var dataRow = _rowSelectData!.Rows[i];
                    var tag = int.Parse(dataRow["Tag"].ToString()!);
                    var wasDeleted = false;
                    if (!string.IsNullOrEmpty(dataRow["Deleted"].ToString()))
                    {
                        wasDeleted = bool.Parse(dataRow["Deleted"].ToString()!);
                    }


                    if (wasDeleted)
                    {
                        _selectedRowList.Add(tag);
                    }
                    else
                    {
                        if (bool.Parse(dataRow["Include"].ToString()!))
                        {
                            _selectedRowList.Add(i);
                        }
                    }
                }

                _selectedRowList.Sort();
                WorkingSelectedRows = MiscUtils.GenerateIntSequenceString(_selectedRowList);

                // Confirmation layout: one column per selected column, with no Include column, so
                // designations map without an offset. The Deleted and Inserted flag columns
                // follow.
                _confirmData = new DataTable();
                var colCount = _selectedColumnList!.Count;
                for (var i = 0; i < colCount; i++)
                {
                    _confirmData.Columns.Add();
                }
                _confirmData.Columns.Add("Deleted");
                _confirmData.Columns.Add("Inserted");

                // Runs only with two distinct report files. It first trims _deletedRows to the
                // kept rows, then passes their key-column values to _merger.MergeData. The
                // callback blanks every field except the key column in the array it receives and
                // returns that array. The three results replace the lines, inserted rows and
                // deleted rows read below.
                if (LeftReportFile != null && RightReportFile != null && LeftReportFile != RightReportFile)
                {

                    var removed = _deletedRows!.Keys.ToList();
                    removed.RemoveAll(x => _deletedRowsToKeep!.Contains(x));
                    removed.ForEach(x =>
                    {
                        if (_deletedRows!.ContainsKey(x))
                        {
                            _deletedRows!.Remove(x);
                        }
                    });

                    var removedKeys = _deletedRows!.Select(x => x.Value[WorkingKeyColumn]).ToList();
                    var data = _merger!.MergeData(removedKeys, x =>
                    {
                        for (var i = 0; i < x.Length; i++)
                        {
                            if (i != WorkingKeyColumn)
                            {
                                x[i] = string.Empty;
                            }
                        }

                        return x;
                    });

                    _newRightFileLines = data.Item1;
                    _insertedRows = data.Item2;
                    _deletedRows = data.Item3;
                }

                // Each inserted row the user did not select lowers the index of every later
                // kept-deleted row by one. Inserts are taken from the highest key down so each
                // shift compares against unshifted indexes. For example, with inserts at 3 and 7
                // and only 7 selected, dropping 3 moves a kept-deleted row at 8 to 7.
                var count = _selectedRowList.Count;
                // Works on a copy, so _deletedRowsToKeep keeps the indexes that AfterStep2 used.
                var recalcedDeletedRowsToKeep = _deletedRowsToKeep!.ToList();
                foreach (var pair in _insertedRows!.OrderByDescending(p => p.Key))
                {
                    if (!_selectedRowList!.Contains(pair.Key))
                    {
                        for (var i = 0; i < recalcedDeletedRowsToKeep.Count; i++)
                        {
                            if (recalcedDeletedRowsToKeep[i] > pair.Key)
                            {
                                recalcedDeletedRowsToKeep[i]--;
                            }
                        }
                    }
                }

                // Adds one confirmation row per selected line, in ascending order. A line with
                // fewer fields than a selected column index gives an empty value. Example:
                // selected columns [0,2,5] on a four-field line leave the third value empty.
                for (var i = 0; i < count; i++)
                {
                    var dataRow = _confirmData.NewRow();
                    var selected = _selectedRowList[i];
                    var data = _newRightFileLines![selected];
                    for (var j = 0; j < colCount; j++)
                    {
                        var origColumn = _selectedColumnList![j];
                        var myValue = string.Empty;
                        if (origColumn < data.Length)
                        {
                            myValue = data[origColumn];
                        }
                        dataRow[j] = myValue;
                    }
                    _confirmData.Rows.Add(dataRow);
                }

                foreach (var insertKey in _insertedRows.Keys.Where(k => _selectedRowList.Contains(k)))
                {
                    // Insert keys share the numbering of _selectedRowList, so each selected insert
                    // is found there directly.
                    var selected = _selectedRowList.IndexOf(insertKey);
                    _confirmData.Rows[selected]["Inserted"] = true;
                }

                // A kept deleted row whose shifted index is not in _selectedRowList gives -1 and
                // stays unflagged.
                for (var i = 0; i < recalcedDeletedRowsToKeep.Count; i++)
                {
                    var selected = _selectedRowList.IndexOf(recalcedDeletedRowsToKeep[i]);
                    if (selected != -1)
                    {
                        _confirmData.Rows[selected]["Deleted"] = true;
                    }
                }

                this.gridConfirm.DataSource = _confirmData;

                // The flag columns come after the data columns and are skipped, so
                // _designatorList[AbsoluteIndex] is read only for data columns, with no offset.
                foreach (GridColumn col in this.gridConfirmView.Columns)
                {
                    if (col.FieldName == "Inserted" || col.FieldName == "Deleted")
                    {
                        col.Visible = false;
                    }

                    col.AppearanceHeader.Font = new Font("Arial", 9, FontStyle.Bold);
                    col.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
                    col.AppearanceHeader.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
                    col.BestFit();
                    if (col.FieldName != "Inserted" && col.FieldName != "Deleted")
                    {
                        var fullDesignator = _designatorList![col.AbsoluteIndex];
                        if (!string.IsNullOrEmpty(fullDesignator))
                        {
                            col.Caption = fullDesignator;
                        }
                        else
                        {
                            col.Caption = " ";
                        }
                    }
                }

                // With a classifier template the next step is 4 and the button reads Next. Without
                // one the wizard goes to step 5 and the button reads Finish. grpStep4 is shown in
                // both cases.
                if (CurrentCompany.ClassifierTemplateID != null)
                {
                    _currentStep = WizardStep.Step4;
                    this.btnFinish.Text = "&Next";
                }
                else
                {
                    _currentStep = WizardStep.Step5;
                    this.btnFinish.Text = "&Finish";
                }
                this.btnBack.Enabled = true;
                this.grpStep1.Visible = false;
                this.grpStep2.Visible = false;
                this.grpStep3.Visible = false;
                this.grpStep4.Visible = true;
                this.grpStep5.Visible = false;
            }
            catch (Exception exception)
            {
                traceFailed = true;
                var traceNames = new[] { "$exception" };
                var traceValues = new object[] { exception };
                if (drv.ShouldTrace("AfterStep3()", traceConfig, traceNames, traceValues))
                {
                    drv.TraceLeave("AfterStep3()", traceConfig, traceStart, Stopwatch.GetTimestamp(), traceNames, traceValues);
                }
                throw;
            }
            finally
            {
                if (!traceFailed && drv.ShouldTrace("AfterStep3()", traceConfig, null, null))
                {
                    drv.TraceLeave("AfterStep3()", traceConfig, traceStart, Stopwatch.GetTimestamp(), null, null);
                }
            }
        }

        /// <summary>
        /// Posts the company and report IDs to the server and returns the string reply as is.
        /// Tracing records both arguments on entry and the result, under a null name, on leave. A
        /// failed call is traced with its exception and rethrown. There is no finally block, so the
        /// success leave is logged after the try.
        /// </summary>
        private string GetClassificationXML(Company company, MergedReport report)
        {
            var traceConfig = new[] { Tuple.Create("traceLevel", "2") };
            var traceNames = new[] { nameof(company), nameof(report) };
            var traceValues = new object[] { company, report };
            long traceStart = 0;
            if (drv.ShouldTrace("GetClassificationXML(Company, MergedReport)", traceConfig, traceNames, traceValues))
            {
                drv.TraceEnter("GetClassificationXML(Company, MergedReport)", traceConfig, traceNames, traceValues);
                traceStart = Stopwatch.GetTimestamp();
            }
            string result;
            try
            {
                result = Utils.ServerPostCall<string>("Template/GetMergedReportClassifierTreeXML", new Dictionary<string, object?>
                {
                    { "CompanyID", company.ID },
                    { "MergedReportID", report.ID }
                });
            }
            catch (Exception exception)
            {
                var errorNames = new[] { "$exception" };
                var errorValues = new object[] { exception };
                if (drv.ShouldTrace("GetClassificationXML(Company, MergedReport)", traceConfig, errorNames, errorValues))
                {
                    drv.TraceLeave("GetClassificationXML(Company, MergedReport)", traceConfig, traceStart, Stopwatch.GetTimestamp(), errorNames, errorValues);
                }
                throw;
            }
            var resultNames = new string?[] { null };
            var resultValues = new object?[] { result };
            if (drv.ShouldTrace("GetClassificationXML(Company, MergedReport)", traceConfig, resultNames, resultValues))
            {
                drv.TraceLeave("GetClassificationXML(Company, MergedReport)", traceConfig, traceStart, Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            return result;
        }
    }
}
