/*
 * Builds the middle screens of the merge wizard. AfterStep2 reads which deleted rows the user
 * chose to keep and fills the row-selection table from the merged right-file lines, restoring a
 * saved selection on the first pass. It then calls AfterStep3 directly, which turns the ticked
 * rows into the confirm table with inserted and deleted flags. When the company has a classifier
 * template, AfterStep4 then builds a classification table with per-branch totals from XML fetched
 * from the server. The steps pass state through shared fields such as _deletedRowsToKeep,
 * _rowSelectData, _selectedRowList, WorkingSelectedRows, _newRightFileLines and _insertedRows, so
 * AfterStep4 depends on the list AfterStep3 leaves behind.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Xml.XPath;

using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.TextEditController.Win32;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraTreeList;
using Exceptionless.DateTimeExtensions;
using FluentDateTime;
using RenveFen.Data;
using RenveFen.Data.Extensions;
using RenveFen.Client.Helpers;
using RenveFen.Utilities.Extensions;

using RenveFen.Utilities;
using System.Net.Http;
using Microsoft.Identity.Client;
using RenveFen.Utilities.Xml;

#endregion Using Directives

namespace RenveFen.Client.Forms.Base
{
    public partial class MergedReportWizardBaseForm : AutoCloseBaseForm
    {
        /// <summary>
        /// Runs when leaving the insert/delete screen. It records the kept deletes, builds and
        /// binds the row-selection grid, and then runs AfterStep3 at once, so within this path the
        /// step 3 group is never shown by itself.
        /// </summary>
        private void AfterStep2()
        {
            // Rebuilt on every call, so a choice made on an earlier visit does not linger.
            _deletedRowsToKeep = new List<int>();

            // Rows of _deletedSelectData and entries of _deletedRowTags are read by the same
            // position as the grid rows, so all three must stay parallel.
            int rowRowcount = gridSelectInsDelRowsView.RowCount;

            for (int i = 0; i < rowRowcount; i++)
            {
                var row = _deletedSelectData.Rows[i];
                var rowTag = _deletedRowTags[i];

                // Only Delete rows whose column 0 holds the text "True" are kept. bool.Parse
                // accepts only "True" or "False" text.
                if (rowTag.RowType == RowType.Delete && bool.Parse(row[0].ToString()))
                {
                    _deletedRowsToKeep.Add(rowTag.RowIndex);
                }
            }

            // Layout is Include, then one column per selected source column in _selectedColumnList
            // order, then the hidden Tag and Deleted columns.
            _rowSelectData = new DataTable();
            _rowSelectData.Columns.Add("Include");
            for (int i = 0; i < _selectedColumnList.Count; i++)
            {
                // Unnamed columns get DataTable's default names (Column1, Column2, ...); their
                // captions are set later from _designatorList.
                _rowSelectData.Columns.Add();
            }
            _rowSelectData.Columns.Add("Tag");
            _rowSelectData.Columns.Add("Deleted");

            var deletedRows = GetCurrentPreviewDeletedRowIndexes().ToHashSet();

            _rowSelectData.BeginLoadData();
            var lineCount = _newRightFileLines.Count;
            for (int n = 0; n < lineCount; n++)
            {
                var row = _newRightFileLines[n];
                var newRow = _rowSelectData.NewRow();
                // Tag keeps the position in _newRightFileLines, which AfterStep3 reads back for
                // deleted rows.
                newRow["Tag"] = n;
                if (deletedRows.Contains(n))
                {
                    newRow["Deleted"] = true;
                    // A deleted row gets an empty Include value instead of a boolean, and Deleted
                    // marks it for the later steps.
                    newRow[0] = string.Empty;
                }
                else
                {
                    newRow[0] = true;
                }

                for (int j = 0; j < row.Length; j++)
                {
                    // Maps each source column to its position in the selection. For example, with
                    // _selectedColumnList {4,1}, source column 4 fills grid column 1 and source
                    // column 1 fills grid column 2. Unselected columns are dropped.
                    if (_selectedColumnList.Contains(j))
                    {
                        var index = _selectedColumnList.IndexOf(j);

                        newRow[index + 1] = row[j];
                    }
                }
                _rowSelectData.Rows.Add(newRow);
            }
            _rowSelectData.EndLoadData();

            // A saved selection string is used only while no rows have been picked in this
            // session.
            if (_selectedRowList.Count == 0 && !string.IsNullOrEmpty(WorkingSelectedRows))
            {
                var selectedRows = MiscUtils.ParseIntSequenceString(WorkingSelectedRows);
                var deletedRow = GetOriginalDeletedRowsForSelection().Keys.OrderBy(k => k).ToList();
                var insertedRow = _insertedRows.Keys.OrderBy(k => k).ToList();

                //Because inserts are not calculated, but might be part of the old selects, we need to correct rows
                if (firstPass)
                {
                    // The correction runs once, so indexes already shifted are not shifted again
                    // on a later call.
                    firstPass = false;

                    // For each insert key in ascending order, every saved index at or above it
                    // moves down one line. For example, saved {1,3,4} with insert key 2 becomes
                    // {1,4,5}, and after adding the insert it is {1,2,4,5}.
                    for (int i = 0; i < _insertedRows.Count; i++)
                    {
                        var insertIndex = insertedRow[i];

                        for (int j = selectedRows.Count - 1; j >= 0 ; j--)
                        {
                            if (selectedRows[j] >= insertIndex)
                            {
                                selectedRows[j] = selectedRows[j] + 1;

                            }
                        }

                        selectedRows.Sort();
                    }

                    // Inserted rows are always added to the restored selection.
                    selectedRows.AddRange(insertedRow);
                    selectedRows.Sort();


                    //Need to remove any deleted rows that were not marked to keep
                    for (int i = deletedRow.Count -1; i >= 0; i--)
                    {
                        // A deleted index is dropped from the selection unless the user kept it on
                        // the previous screen.
                        if (!_deletedRowsToKeep.Contains(deletedRow[i]))
                        {
                            var rowIndexToRemove = deletedRow[i];

                            selectedRows.Remove(rowIndexToRemove);
                        }
                    }

                    // Writes the corrected selection back, so the saved string now uses the
                    // preview's numbering.
                    WorkingSelectedRows = MiscUtils.GenerateIntSequenceString(selectedRows);

                    foreach (var row in _rowSelectData.Rows.Cast<DataRow>())
                    {
                        var rowIndex = int.Parse(row["Tag"].ToString());
                        var isChecked = selectedRows.Contains(rowIndex);

                        var isDeleted = false;
                        // Rows that are not deleted have no Deleted value, so an empty string
                        // means not deleted.
                        if (!string.IsNullOrEmpty(row["Deleted"].ToString()))
                        {
                            isDeleted = bool.Parse(row["Deleted"].ToString());
                        }

                        if (isDeleted)
                        {
                            // Deleted rows keep the blank Include value whatever the saved
                            // selection says.
                            row["Include"] = string.Empty;
                        }
                        else
                        {
                            row["Include"] = isChecked;
                        }
                    }
                }
            }

            gridSelectRows.DataSource = _rowSelectData;

            foreach (GridColumn column in gridSelectRowsView.Columns)
            {
                if (column.FieldName == "Tag" || column.FieldName == "Deleted")
                {
                    column.Visible = false;
                }

                // Header styling is applied to every column, hidden ones included.
                column.AppearanceHeader.Font = new Font("Arial", 9, FontStyle.Bold);
                column.AppearanceHeader.TextOptions.HAlignment = HorzAlignment.Center;
                column.AppearanceHeader.TextOptions.VAlignment = VertAlignment.Center;
                //Skip the checkbox column
                if (column.AbsoluteIndex >= 1)
                {
                    if (column.FieldName != "Tag" && column.FieldName != "Deleted")
                    {
                        var caption = _designatorList[column.AbsoluteIndex - 1];
                        if (!string.IsNullOrEmpty(caption))
                        {
                            column.Caption = caption;
                        }
                        else
                        {
                            // A designator that is empty or null gives a caption of a single
                            // space.
                            column.Caption = " ";
                        }
                    }

                    column.BestFit();

                }
            }

            // The step is set to Step3 and every group is hidden, but AfterStep3 below moves on to
            // Step4 or Step5 and shows the confirm group.
            _currentStep = WizardStep.Step3;
            btnBack.Enabled = true;
            btnFinish.Text = "&Next";
            grpStep1.Visible = false;
            grpStep2.Visible = false;
            grpStep3.Visible = false;
            grpStep4.Visible = false;
            grpStep5.Visible = false;

            AfterStep3();
        }

        /// <summary>
        /// Collects the ticked and deleted rows into _selectedRowList, saves them to
        /// WorkingSelectedRows, and builds the confirm grid from them.
        /// </summary>
        private void AfterStep3()
        {
            btnUntick.Visible = false;
            var rowcount = gridSelectRowsView.RowCount;
            _confirmData = new DataTable();

            _selectedRowList = new List<int>();

            // For rows that are not deleted, the grid position i is used as the line index. This
            // matches Tag only because rows were added in line order.
            for (int i = 0; i < rowcount; i++)
            {
                var row = _rowSelectData.Rows[i];
                var rowRef = int.Parse(row["Tag"].ToString());
                var isDeleted = false;
                if (!string.IsNullOrEmpty(row["Deleted"].ToString()))
                {
                    isDeleted = bool.Parse(row["Deleted"].ToString());
                }

                if (isDeleted)
                {
                    // Deleted rows always go into the selection so they can be shown and flagged
                    // as deleted on the confirm screen.
                    _selectedRowList.Add(rowRef);
                }
                else if (bool.Parse(row["Include"].ToString()))
                {
                    _selectedRowList.Add(i);
                }
            }

            // Sorted so the confirm rows follow line order and the saved string is stable.
            _selectedRowList.Sort();
            WorkingSelectedRows = MiscUtils.GenerateIntSequenceString(_selectedRowList);
            var colCount = _selectedColumnList.Count;

            for (int i = 0; i < colCount; i++)
            {
                _confirmData.Columns.Add();
            }

            _confirmData.Columns.Add("Tag");
            _confirmData.Columns.Add("Deleted");
            _confirmData.Columns.Add("Inserted");

            //Remove the inserted rows that are not marked in the earlier screen
            if (LeftReportFile != null
                && RightReportFile != null
                && LeftReportFile != RightReportFile)
            {
                // With two different report files, the merge preview is rebuilt and applied using
                // the deletes chosen to keep, before the confirm rows are read from the preview
                // lines.
                var deletedKeysToKeepList = GetDeletedKeysToKeepFromSelection();

                var preview = GetMergePreview(BuildCurrentMergeReport(), _rightFileLines, deletedKeysToKeepList, true);
                ApplyMergePreview(preview);
            }

            var selectedRowCount = _selectedRowList.Count;
            // These are the deleted indexes in preview numbering. The loop below shifts them to
            // match the merged output.
            var currentDeletedRows = GetCurrentPreviewDeletedRowIndexes();

            // For each unticked insert, every later deleted index is moved up one, because that
            // line no longer exists in the merged output. Inserts are taken from the highest key
            // down so each shift compares against unshifted indexes. For example, deletes {6}
            // with inserts {2,5} both dropped leave {4}.
            foreach (var insertedRow in _insertedRows.OrderByDescending(r => r.Key))
            {
                if (!_selectedRowList.Contains(insertedRow.Key))
                {
                    for (int i = 0; i < currentDeletedRows.Count; i++)
                    {
                        if (currentDeletedRows[i] > insertedRow.Key)
                        {
                            currentDeletedRows[i] = currentDeletedRows[i] - 1;
                        }
                    }
                }
            }

            // Confirm rows are added in _selectedRowList order, so confirm row k always stands for
            // _selectedRowList[k].
            for (int i = 0; i < selectedRowCount; i++)
            {
                var row = _confirmData.NewRow();
                var selectedRowIndex = _selectedRowList[i];
                var newRow = _newRightFileLines[selectedRowIndex];
                row["Tag"] = selectedRowIndex;
                for (int j = 0; j < colCount; j++)
                {
                    var colIndex = _selectedColumnList[j];
                    var value = string.Empty;

                    // A line shorter than a selected column index gives an empty string in that
                    // cell.
                    if (colIndex < newRow.Length)
                    {
                        value = newRow[colIndex];
                    }
                    row[j] = value;
                }

                _confirmData.Rows.Add(row);
            }

            // Insert keys share the numbering of _selectedRowList, so each selected insert is
            // found there directly.
            foreach (var insertKey in _insertedRows.Keys)
            {
                // IndexOf returns -1 for inserts the user left unticked, and those get no row to
                // flag.
                var confirmRowIndex = _selectedRowList.IndexOf(insertKey);

                if (confirmRowIndex != -1)
                {
                    _confirmData.Rows[confirmRowIndex]["Inserted"] = true;
                }
            }

            for (var i = 0; i < currentDeletedRows.Count; i++)
            {
                // The shifted deleted index is looked up the same way. A deleted index with no
                // matching selected row is skipped.
                var confirmRowIndex = _selectedRowList.IndexOf(currentDeletedRows[i]);

                if (confirmRowIndex != -1)
                {
                    _confirmData.Rows[confirmRowIndex]["Deleted"] = true;
                }
            }

            gridConfirm.DataSource = _confirmData;

            foreach (GridColumn column in gridConfirmView.Columns)
            {
                // The flag columns stay in the data for use by the grid, but are not shown.
                if (column.FieldName == "Inserted" || column.FieldName == "Deleted")
                {
                    column.Visible = false;
                }

                if (column.FieldName == "Tag")
                {
                    column.Visible = false;
                }

                column.AppearanceHeader.Font = new Font("Arial", 9, FontStyle.Bold);
                column.AppearanceHeader.TextOptions.HAlignment = HorzAlignment.Center;
                column.AppearanceHeader.TextOptions.VAlignment = VertAlignment.Center;
                // BestFit runs before the caption is set, so the width is measured from the
                // previous caption.
                column.BestFit();


                if (column.FieldName != "Inserted" && column.FieldName != "Deleted" && column.FieldName != "Tag")
                {
                    // There is no Include column here, so data column k uses _designatorList[k]
                    // with no offset.
                    var caption = _designatorList[column.AbsoluteIndex];
                    if (!string.IsNullOrEmpty(caption))
                    {
                        column.Caption = caption;
                    }
                    else
                    {
                        column.Caption = " ";
                    }
                }
            }

            // Without a classifier template the classification step is left out. The confirm group
            // stays on screen, but the step is recorded as Step5 and the button reads Finish.
            if (CurrentCompany.ClassifierTemplateID.HasValue)
            {
                _currentStep = WizardStep.Step4;
                btnFinish.Text = "&Next";
            }
            else
            {
                _currentStep = WizardStep.Step5;
                btnFinish.Text = "&Finish";
            }
            btnBack.Enabled = true;

            grpStep1.Visible = false;
            grpStep2.Visible = false;
            grpStep3.Visible = false;
            // The confirm table is shown in grpStep4 on both branches above.
            grpStep4.Visible = true;
            grpStep5.Visible = false;
        }

        /// <summary>
        /// Posts the company ID and merged report ID to the server and returns the classifier tree
        /// XML that AfterStep4 parses.
        /// </summary>
        private string GetClassificationXML(Company company, MergedReport report)
        {
            return Utils.ServerPostCall<string>("Template/GetMergedReportClassifierTreeXML",
                    new Dictionary<string, object>
                {
                { "CompanyID", company.ID },
                { "MergedReportID", report.ID }
                });
        }

        /// <summary>
        /// Fetches the classifier XML for OriginalReport and builds the classification table for
        /// the selected rows. Each row is flagged against the top-level classifier branches,
        /// per-branch amount totals are added up, and the grid is bound before moving to Step5.
        /// </summary>
        private void AfterStep4()
        {
            var navigator = new XPathDocument(new StringReader(GetClassificationXML(CurrentCompany, OriginalReport))).CreateNavigator();
            // The root element r holds the calculation settings, including the number format used
            // for the total row. Child elements hold the tree nodes (ctrl), all classifiers (clsl)
            // and the per-key assignments (mrcl).
            _calcType = XmlHelpers.ParseAndCreateFromXML<CalcType>(navigator, "r");
            var classifierTreeList = XmlHelpers.ParseAndCreateListFromXML<ClassifierTree>(navigator, "r/ctrl");
            _allClassifiers = XmlHelpers.ParseAndCreateListFromXML<Data.Classifier>(navigator, "r/clsl");

            var classificationList = XmlHelpers.ParseAndCreateListFromXML<MCInfo>(navigator, "r/mrcl");

            // This flat ID and ParentID table feeds the tree lookup editor.
            _classifierTreeData = new DataTable();
            _classifierTreeData.Columns.Add("ID");
            _classifierTreeData.Columns.Add("ParentID");
            _classifierTreeData.Columns.Add("Name");

            foreach (var row in classifierTreeList)
            {
                var newRow = _classifierTreeData.NewRow();
                newRow["ID"] = row.ID;
                newRow["ParentID"] = row.ParentClassifierTreeID;
                newRow["Name"] = row.Classifier;

                _classifierTreeData.Rows.Add(newRow);
            }

            repositoryItemClassifierLookup.DataSource = _classifierTreeData;
            repositoryItemClassifierLookup.DisplayMember = "Name";
            // Both the display and the value member are Name, so the lookup editor stores the
            // classifier name, not its ID.
            repositoryItemClassifierLookup.ValueMember = "Name";

            // Column, footer and filter menus, headers, grid lines and tree lines are all switched
            // off, so the dropdown shows only a bare list of names.
            repositoryItemClassifierLookup.TreeList.OptionsMenu.EnableColumnMenu = false;
            repositoryItemClassifierLookup.TreeList.OptionsMenu.EnableFooterMenu = false;
            repositoryItemClassifierLookup.TreeList.OptionsMenu.ShowAutoFilterRowItem = false;
            repositoryItemClassifierLookup.TreeList.OptionsView.ShowCaption = false;
            repositoryItemClassifierLookup.TreeList.OptionsView.ShowColumns = false;
            repositoryItemClassifierLookup.TreeList.OptionsView.ShowHorzLines = false;
            repositoryItemClassifierLookup.TreeList.OptionsView.ShowVertLines = false;
            repositoryItemClassifierLookup.TreeList.OptionsView.ShowIndicator = false;
            repositoryItemClassifierLookup.TreeList.TreeLineStyle = LineStyle.None;

            // Load the first items under the root
            _root = SelectHelper.FilterByParent(classifierTreeList, null).FirstOrDefault();

            // The first branches are the direct children of the first node with no parent. Each
            // one becomes a column of the table.
            _firstBranches = SelectHelper.FilterByParent(classifierTreeList, _root.ID);

            _descendantClassifiers = new Dictionary<int, List<int>>();

            foreach (var fb in _firstBranches)
            {
                var descendantClassifiers = SelectHelper.FilterDescendantClassifiers(classifierTreeList, fb.ID);
                // The descendant list is built from the tree node ID but stored under the branch's
                // ClassifierID, and it is later checked against classifier IDs.
                _descendantClassifiers[fb.ClassifierID] = descendantClassifiers;
            }

            _classifyData = new DataTable();
            _classifyData.Columns.Add("Account Number");
            _classifyData.Columns.Add("Amount");

            foreach (var fb in _firstBranches)
            {
                // Branch names become column names, so they must be distinct. DataTable rejects
                // duplicate column names.
                _classifyData.Columns.Add(fb.Classifier);
            }

            _classifyData.Columns.Add("Classify");
            _classifyData.Columns.Add("ClassifierID");

            //We will add columns for subcategories calculation per level of categories
            foreach (var fb in _firstBranches)
            {
                _classifyData.Columns.Add(fb.Classifier + "-Total");
            }

            // Each branch total starts at zero and grows by the amount of every row that falls at
            // or below that branch.
            var totals = new Dictionary<string, decimal>();
            foreach (var fb in _firstBranches)
            {
                totals[fb.Classifier] = 0;
            }

            // Works through the rows chosen in AfterStep3, in order, reading each from the current
            // preview lines.
            for (int i = 0; i < _selectedRowList.Count; i++)
            {
                var row = _classifyData.NewRow();

                var selectedRowIndex = _selectedRowList[i];

                var lines = _newRightFileLines[selectedRowIndex];
                var key = lines[WorkingKeyColumn];
                row["Account Number"] = key;
                // A negative WorkingAmountColumn means there is no amount column, so every row
                // gets an amount of 0.
                if (WorkingAmountColumn >= 0)
                {
                    row["Amount"] = lines[WorkingAmountColumn];
                }
                else
                {
                    row["Amount"] = 0;
                }

                // The account key is matched exactly against the assignments, and the first match
                // wins.
                var clarificationItem = classificationList.Find(x => x.KeyValue == key);
                if (clarificationItem != null)
                {
                    var clarificationBranch = RenveFen.Data.SelectHelper.FilterItem(_allClassifiers, clarificationItem.ClassifierID);

                    foreach (var fb in _firstBranches)
                    {
                        // A branch column is true only when the row is assigned directly to that
                        // top-level classifier.
                        if (clarificationBranch.ID == fb.ClassifierID)
                        {
                            row[fb.Classifier] = true;
                            row[fb.Classifier + "-Total"] = true;
                        }
                        else
                        {
                            row[fb.Classifier] = false;
                            row[fb.Classifier + "-Total"] = false;
                        }
                    }

                    row["Classify"] = clarificationBranch.Name;
                    row["ClassifierID"] = clarificationBranch.ID;

                    // The -Total flag is also set when the assigned classifier lies under the
                    // branch. For example, a row assigned to child A1 of branch A has A false and
                    // A-Total true.
                    foreach (var fb in _firstBranches)
                    {
                        if (_descendantClassifiers[fb.ClassifierID].Contains(clarificationBranch.ID))
                        {
                            row[fb.Classifier + "-Total"] = true;
                        }
                    }
                }
                else
                {
                    // Unclassified rows are false everywhere and leave ClassifierID empty, so they
                    // add to no total.
                    foreach (var fb in _firstBranches)
                    {
                        row[fb.Classifier] = false;
                        row[fb.Classifier + "-Total"] = false;
                    }
                    row["Classify"] = string.Empty;
                }

                var amount = row["Amount"].ToString();

                var currentAmount = decimal.Zero;

                // The first amount that fails to parse is shown to the user and the method
                // returns. The grid is not rebound and the step does not advance.
                if (amount.ToString().CompleteTryParse(out decimal? result))
                {
                    currentAmount = result.Value;
                }
                else
                {
                    feedbackMessages.FeedbackToUser(amount.ToString());
                    return;
                }

                foreach (var fb in _firstBranches)
                {
                    var controlField = fb.Classifier + "-Total";
                    // Adds this row's amount to every branch it falls under. For example, 100 on a
                    // row under branch A adds 100 to totals[A].
                    if (bool.Parse(row[controlField].ToString()))
                    {
                        totals[fb.Classifier] += currentAmount;
                    }
                }

                _classifyData.Rows.Add(row);
            }


            //Add the columns total
            if (WorkingAmountColumn >= 0)
            {
                // A total row is added only when there is an amount column.
                var totalRow = _classifyData.NewRow();

                totalRow["Account Number"] = "Total";
                // ClassifierID -1 sets the total row apart from real rows, which hold a classifier
                // ID or nothing.
                totalRow["ClassifierID"] = -1;
                foreach (var fb in _firstBranches)
                {
                    totalRow[fb.Classifier] = totals[fb.Classifier].ToString(_calcType.NumberFormat, System.Globalization.CultureInfo.InvariantCulture);
                }

                // Amount here is the sum of the branch totals. Unclassified rows are not included,
                // so it can be less than the sum of the Amount column.
                totalRow["Amount"] = totals.Values.Sum().ToString(_calcType.NumberFormat, System.Globalization.CultureInfo.InvariantCulture);

                _classifyData.Rows.Add(totalRow);
            }

            gridClassify.DataSource = _classifyData;
            var hideClassifierID = false;
            foreach (GridColumn column in gridClassifyView.Columns)
            {
                if (column.FieldName == "ClassifierID")
                {
                    hideClassifierID = true;
                }

                // Once ClassifierID is reached the flag stays set, so that column and every later
                // one, including the -Total helpers, are hidden.
                column.Visible = !hideClassifierID;

                column.AppearanceHeader.Font = new Font("Arial", 9, FontStyle.Bold);
                column.AppearanceHeader.TextOptions.HAlignment = HorzAlignment.Center;
                column.AppearanceHeader.TextOptions.VAlignment = VertAlignment.Center;
                column.BestFit();
            }

            // Moves to the final step and shows grpStep5 with the Finish button.
            _currentStep = WizardStep.Step5;
            btnBack.Enabled = true;
            btnFinish.Text = "&Finish";
            grpStep1.Visible = false;
            grpStep2.Visible = false;
            grpStep3.Visible = false;
            grpStep4.Visible = false;
            grpStep5.Visible = true;
        }

        #region Merge Together Mode Related

        /// <summary>
        /// A hook for derived forms to adjust the report before merging. The base version returns
        /// the report unchanged.
        /// </summary>
        protected virtual MergedReport SetupReportForMerge(MergedReport report)
        {
            return report;
        }

        /// <summary>
        /// A hook for derived forms that perform the merge from the chosen sheets, rows, lines,
        /// kept deletes and classifier allocation. The base version does nothing.
        /// </summary>
        protected virtual void DoMerge(string rowFilterSheetName, string columnFilterSheetName, MergedReport mergedReport, string selectedRows, List<string[]> leftFileLines, List<string[]> rightFileLines, List<string> deletedKeysToKeep, Dictionary<string, int> classifierAllocation)
        {
        }

        #endregion Merge Together Mode Related
    }
}
