/*
 * Grid event handlers for a classification grid, plus the wizard's captions and form disposal. In
 * the grid, each account row is assigned a classifier in one of two ways: by typing or choosing it
 * in the "Classify" column, or by ticking one of the per-first-branch checkbox columns. Each
 * branch column is paired with a "<branch>-Total" flag that decides which branch total the row's
 * Amount counts towards. After every edit, CellValueChanged keeps "Classify", "ClassifierID", the
 * checkboxes and the flags consistent, then rebuilds the totals row, which is marked by
 * ClassifierID "-1". RowStyle and RowCellStyle colour the grid from the same flags. The two
 * repository-item handlers close the active editor so edits reach the row at once.
 */
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Card;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraLayout.Utils;
using DevExpress.XtraSpreadsheet.Commands;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Framework;

namespace RenveFen.Forms.Base
{
    public partial class MergedReportWizardBaseForm : AutoCloseBaseForm
    {
        /// <summary>
        /// Decides whether a cell may be edited. It refuses the totals row entirely and, on every
        /// other row, the Account Number, ClassifierID and Amount columns; every other column,
        /// including the branch checkboxes and "Classify", stays editable.
        /// </summary>
        private void gridClassifyView_ShowingEditor(object sender, CancelEventArgs e)
        {
            try
            {
                var view = sender as GridView;

                var currentRowIndex = view.FocusedRowHandle;
                var currentRow = view.GetDataRow(currentRowIndex);

                // The totals row is recognised only by the sentinel ClassifierID "-1", the same
                // test the other handlers use.
                if (currentRow["ClassifierID"].ToString() == "-1")
                {
                    e.Cancel = true;
                    return;
                }

                var currentColumn = view.FocusedColumn.FieldName;

                if (currentColumn == "Account Number" || currentColumn == "ClassifierID" ||
                    currentColumn == "Amount")
                {
                    e.Cancel = true; return;
                }

                e.Cancel = false;
            }
            catch (Exception ex)
            {
                // Errors go to the shared handler, and e.Cancel keeps whatever value it had when
                // the exception was thrown.
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Reacts to an edit in the "Classify" column or in a branch checkbox column. It rewrites
        /// the row's classification and flags, then recomputes every branch total into the totals
        /// row.
        /// </summary>
        private void gridClassifyView_CellValueChanged(object sender, DevExpress.XtraGrid.Views.Base.CellValueChangedEventArgs e)
        {
            try
            {
                var column = e.Column.FieldName;
                if (column == "Account Number" || column == "ClassifierID") return;

                // Edits to "-Total" flag columns are not processed; only the branch checkbox and
                // "Classify" columns drive the logic.
                if (_firstBranches.Any(pi => column == pi.Classifier + "-Total")) return;

                var view = sender as GridView;
                var row = view.GetDataRow(e.RowHandle);

                var currentValue = row[column].ToString();
                if (column == "Classify")
                {
                    // Choosing the root classifier means the row is unclassified: "Classify" and
                    // "ClassifierID" are emptied and every checkbox and flag is cleared, so the
                    // row drops out of all totals.
                    if (currentValue == _root.Classifier)
                    {
                        row[e.Column.FieldName] = string.Empty;
                        row["ClassifierID"] = string.Empty;
                        foreach (var firstBranch in _firstBranches)
                        {
                            row[firstBranch.Classifier] = false;
                            row[firstBranch.Classifier + "-Total"] = false;
                        }
                    }
                    else
                    {
                        var isFirstBranch = false;
                        foreach (var firstBranch in _firstBranches)
                        {
                            if (firstBranch.Classifier != currentValue) continue;
                            isFirstBranch = true;
                            break;
                        }

                        // The name is resolved against all classifiers, and the matching ID is
                        // stored so the totals pass can tell classified rows from empty ones.
                        var classifier = _allClassifiers.FilterByName(currentValue);
                        row["ClassifierID"] = classifier.ID;

                        // For a deeper classifier, the branch whose descendant set holds its ID
                        // gets its "-Total" flag set while its checkbox stays unticked. The amount
                        // then counts towards that branch without showing as directly assigned to
                        // it.
                        if (!isFirstBranch)
                        {
                            var found = false;
                            foreach (var firstBranch in _firstBranches)
                            {
                                if (!_descendantClassifiers[firstBranch.ClassifierID].Contains(classifier.ID)) continue;
                                found = true;
                                break;
                            }
                            // A classifier under no first branch leaves all checkboxes and flags
                            // false, so its amount is not added to any branch total.
                            if (!found)
                            {
                                foreach (var firstBranch in _firstBranches)
                                {
                                    row[firstBranch.Classifier] = false;
                                    row[firstBranch.Classifier + "-Total"] = false;
                                }
                            }
                            else
                            {
                                foreach (var firstBranch in _firstBranches)
                                {
                                    if (_descendantClassifiers[firstBranch.ClassifierID].Contains(classifier.ID))
                                    {
                                        row[firstBranch.Classifier] = false;
                                        row[firstBranch.Classifier + "-Total"] = true;
                                    }
                                    else
                                    {
                                        row[firstBranch.Classifier] = false;
                                        row[firstBranch.Classifier + "-Total"] = false;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Choosing a first branch by name ticks that branch's checkbox and
                            // flag and clears all others, matching what ticking the checkbox
                            // directly would do.
                            foreach (var firstBranch in _firstBranches)
                            {
                                if (firstBranch.Classifier == currentValue)
                                {
                                    row[firstBranch.Classifier] = true;
                                    row[firstBranch.Classifier + "-Total"] = true;
                                }
                                else
                                {
                                    row[firstBranch.Classifier] = false;
                                    row[firstBranch.Classifier + "-Total"] = false;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // The edited column is a branch checkbox here; its value converts to the
                    // string "True" or "False", which bool.Parse reads back.
                    var userCheck = bool.Parse(currentValue);

                    // Checkboxes are mutually exclusive: every other branch is cleared before the
                    // edited one is set.
                    foreach (var firstBranch in _firstBranches)
                    {
                        if (firstBranch.Classifier == column) continue;
                        row[firstBranch.Classifier] = false;
                        row[firstBranch.Classifier + "-Total"] = false;
                    }

                    // Unticking leaves the row unclassified; ticking writes the branch's own name
                    // and ID, keeping "Classify" in step with the checkbox.
                    if (!userCheck)
                    {
                        row["Classify"] = string.Empty;
                        row["ClassifierID"] = string.Empty;
                    }
                    else
                    {
                        var classifier = _allClassifiers.FilterByName(column);
                        row["Classify"] = classifier.Name;
                        row["ClassifierID"] = classifier.ID;
                    }

                    row[column] = userCheck;
                    row[column + "-Total"] = userCheck;
                }

                // Resizes the "Classify" column so a newly written classifier name is fully
                // visible.
                view.Columns["Classify"].BestFit();

                // Totals are rebuilt from zero over the whole DataView on each edit, not adjusted
                // incrementally. Example: rows of 100 flagged for branch A and 50 flagged for
                // branch B give A = 100 and B = 50, and the totals row Amount becomes 150.
                var runningTotals = new Dictionary<string, decimal>();
                foreach (var firstBranch in _firstBranches)
                {
                    runningTotals[firstBranch.Classifier] = 0M;
                }

                DataRowView totalsRow = null;
                var dataView = (DataView)view.DataSource;
                foreach (DataRowView dataRow in dataView)
                {
                    var classifierID = dataRow["ClassifierID"].ToString();
                    // Rows with an empty ClassifierID are unclassified and contribute nothing.
                    if (string.IsNullOrEmpty(classifierID)) continue;

                    if (classifierID == "-1")
                    {
                        totalsRow = dataRow;
                        continue;
                    }

                    // An Amount that fails to parse leaves amount at 0, so that row adds nothing
                    // rather than throwing.
                    decimal.TryParse(dataRow["Amount"].ToString(), out var amount);

                    foreach (var firstBranch in _firstBranches)
                    {
                        var column1 = firstBranch.Classifier + "-Total";
                        // A row's amount is added to every branch whose "-Total" flag it has set.
                        if (!bool.Parse(dataRow[column1].ToString())) continue;
                        runningTotals[firstBranch.Classifier] += amount;
                    }
                }

                // If the view holds no row with ClassifierID "-1", the computed totals are
                // discarded.
                if (totalsRow == null) return;

                foreach (var firstBranch in _firstBranches)
                {
                    // Totals are stored as strings formatted with the calculation type's number
                    // format in the invariant culture.
                    totalsRow[firstBranch.Classifier] = runningTotals[firstBranch.Classifier].ToString(_calcType.NumberFormat, System.Globalization.CultureInfo.InvariantCulture);
                }
                totalsRow["Amount"] = runningTotals.Values.Sum().ToString(_calcType.NumberFormat, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Shows the totals row (ClassifierID "-1") in bold Arial 9; all other rows keep their
        /// default font.
        /// </summary>
        private void gridClassifyView_RowStyle(object sender, RowStyleEventArgs e)
        {
            try
            {
                var view = sender as GridView;

                // Handles with a negative visible index are skipped before GetDataRow is called on
                // them.
                if (view.GetVisibleIndex(e.RowHandle) < 0) return;

                if (view.GetDataRow(e.RowHandle)["ClassifierID"].ToString() != "-1") return;

                e.Appearance.Font = new System.Drawing.Font("Arial", 9, System.Drawing.FontStyle.Bold);
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Colours data cells. Branch cells are BlanchedAlmond when their "-Total" flag is set, so
        /// rows classified under a descendant still show which branch they count towards. The
        /// totals row is LightSeaGreen, and every other styled cell is white.
        /// </summary>
        private void gridClassifyView_RowCellStyle(object sender, RowCellStyleEventArgs e)
        {
            try
            {
                var column = e.Column.FieldName;
                if (column == "Account Number" || column == "Classify" || column == "ClassifierID") return;
                
                if (_firstBranches.Any(pi => column == pi.Classifier + "-Total")) return;

                // White is applied first so that unclassified rows and Amount cells fall back to
                // it when the checks below return early.
                e.Appearance.BackColor = System.Drawing.Color.White;

                var view = sender as GridView;
                var row = view.GetDataRow(e.RowHandle);
                var classifierID = row["ClassifierID"].ToString();
                if (string.IsNullOrEmpty(classifierID)) return;

                if (classifierID == "-1")
                {
                    e.Appearance.BackColor = System.Drawing.Color.LightSeaGreen;
                    return;
                }

                if (column == "Amount") return;
                
                // Every column that reaches this point is expected to have a matching "-Total"
                // column. A missing one throws inside the DataRow indexer and is routed to
                // Program.HandleError.
                var checkTotalColumn = column + "-Total";
                if (bool.Parse(row[checkTotalColumn].ToString()))
                {
                    e.Appearance.BackColor = System.Drawing.Color.BlanchedAlmond;
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Closing the editor posts the checkbox value to the row, so the flag and totals logic in
        /// CellValueChanged runs without waiting for focus to leave the cell.
        /// </summary>
        private void repositoryItemClassifierSelect_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // This closes the currently 'edited' cell. If we don't do this, the select treelistlookupedit control will not update.
                ((DevExpress.XtraGrid.GridControl)((CheckEdit)sender).Parent).DefaultView.CloseEditor();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// The same commit for the classifier lookup editor; the sender's Parent is cast to
        /// GridControl to reach its default view.
        /// </summary>
        private void repositoryItemClassifierLookup_EditValueChanged(object sender, EventArgs e)
        {
            try
            {
                // This closes the currently 'edited' cell. If we don't do this, the select treelistlookupedit control will not update.
                ((DevExpress.XtraGrid.GridControl)((TreeListLookUpEdit)sender).Parent).DefaultView.CloseEditor();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Sets up the import report wizard with UI control text
        /// </summary>
        public void SetReportUILayout()
        {
            // Sets only captions on the form and its step groups; no layout, visibility or data is
            // touched.
            Text = @"Import Report:";
            grpStep1.Text = @"Step 1 of 3 - Columns, column types, and designators";
            grpStep2.Text = @"Step 2 of 3 - List of rows not appearing in new Report";
            grpStep3.Text = @"Step 3 of 4 - Final list of rows in new Report";
            grpStep4.Text = @"Step 3 of 3 - Confirm Report";
            lblDeleted.Text = @"Row not appearing";
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // When disposing is false, only the base class runs, so the designer components
            // container is released only on an explicit dispose.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
