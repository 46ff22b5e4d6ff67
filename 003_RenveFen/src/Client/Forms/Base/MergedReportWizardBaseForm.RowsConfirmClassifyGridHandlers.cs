/*
 * Handles grid events for three wizard steps. In the row-selection grid, the Include cell is
 * shaded by the row's Deleted flag. The confirm grid is made read-only, numbers its rows and
 * colours them by Tag. In the classify grid, the handlers choose editors, block edits on the
 * filter row (ClassifierID "-1") and the fixed columns, and keep Classify, ClassifierID and each
 * first branch's pair of boolean columns consistent when one changes. After each change they
 * recompute per-branch totals into the filter row. The classify handlers share _firstBranches,
 * _root, _allClassifiers, _descendantClassifiers and _calcType with the rest of the class, and
 * every handler reports exceptions through Program.HandleError.
 */
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using RenveFen.Data;
using RenveFen.Utilities.Extensions;

namespace RenveFen.Client.Forms.Base
{
    public partial class MergedReportWizardBaseForm : AutoCloseBaseForm
    {
        #region VerifyAccounts Step

        /// <summary>
        /// Only the Include column is styled: light gray when Deleted parses as true, white
        /// otherwise. Any Deleted text other than empty, "true" or "false" makes bool.Parse throw,
        /// and the cell keeps its default colour.
        /// </summary>
        private void gridSelectRowsView_RowCellStyle(object sender, RowCellStyleEventArgs e)
        {
            try
            {
                if (e.Column.FieldName == "Include")
                {
                    var row = (sender as GridView).GetDataRow(e.RowHandle);
                    var deleted = false;

                    // DBNull.ToString() returns an empty string, so a row with no Deleted value is
                    // treated as not deleted instead of reaching bool.Parse.
                    if(string.IsNullOrEmpty(row["Deleted"].ToString())==false)
                    {
                        deleted = bool.Parse(row["Deleted"].ToString());
                    }

                    if (deleted)
                    {
                        e.Appearance.BackColor = Color.LightGray;
                    }
                    else
                    {
                        e.Appearance.BackColor = Color.White;
                    }
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        #endregion

        #region Configure Step

        /// <summary>
        /// Cancelling unconditionally keeps every cell of the confirm grid read-only, whatever
        /// column or row is focused.
        /// </summary>
        private void gridConfirmView_ShowingEditor(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                e.Cancel = true;
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Shows a 1-based position in the row indicator; for example, visible index 0 is drawn as
        /// "1". Handles that give a negative visible index keep the default indicator text.
        /// </summary>
        private void gridConfirmView_CustomDrawRowIndicator(object sender, DevExpress.XtraGrid.Views.Grid.RowIndicatorCustomDrawEventArgs e)
        {
            try
            {
                var view = sender as GridView;

                var index = view.GetVisibleIndex(e.RowHandle);

                if (index >= 0)
                {
                    e.Info.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
                    e.Info.DisplayText = string.Format("{0}", index + 1);
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// The Tag column must hold integer text. It is turned into a highlight by
        /// GetPreviewRowHighlight and applied by ApplyPreviewRowHighlight. A non-integer Tag throws
        /// in int.Parse, so that row keeps its default style.
        /// </summary>
        private void gridConfirmView_RowStyle(object sender, RowStyleEventArgs e)
        {
            try
            {
                var view = sender as GridView;
                var index = view.GetVisibleIndex(e.RowHandle);

                if (index >= 0)
                {
                    var tag = int.Parse(view.GetDataRow(e.RowHandle)["Tag"].ToString());

                    ApplyPreviewRowHighlight(e, GetPreviewRowHighlight(tag));
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }
        #endregion

        #region GenerateClassify step
        /// <summary>
        /// Chooses an editor per cell. The filter row and the Account Number, ClassifierID and
        /// Amount columns keep the column's own editor. Classify gets the lookup repository item,
        /// and every other column gets the select item.
        /// </summary>
        private void gridClassifyView_CustomRowCellEdit(object sender, CustomRowCellEditEventArgs e)
        {
            try
            {
                var view = sender as GridView;
                var fieldName = e.Column.FieldName;

                // The filter-row check comes first, so that row keeps default editors in every
                // column, including Classify.
                var classifierID = view.GetDataRow(e.RowHandle)["ClassifierID"].ToString();
                if (classifierID == "-1")
                {
                    return;
                }
                if (fieldName == "Account Number" || fieldName == "ClassifierID" || fieldName == "Amount")
                {
                    return;
                }

                if (fieldName == "Classify")
                {
                    e.RepositoryItem = view.GridControl.RepositoryItems["repositoryItemClassifierLookup"];
                }
                else
                {
                    e.RepositoryItem = view.GridControl.RepositoryItems["repositoryItemClassifierSelect"];
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }
        /// <summary>
        /// Applies the same rules as CustomRowCellEdit, but reads the focused row and column, since
        /// the cancel args carry no cell. Any other cell is explicitly allowed to open an editor.
        /// </summary>
        private void gridClassifyView_ShowingEditor(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                var view = sender as GridView;

                var rowHandle = view.FocusedRowHandle;
                var rowClassifierID = view.GetDataRow(rowHandle)["ClassifierID"].ToString();
                if (rowClassifierID == "-1")
                {
                    e.Cancel = true;
                    return;
                }

                var fieldName = view.FocusedColumn.FieldName;

                if (fieldName == "Account Number" || fieldName == "ClassifierID" || fieldName == "Amount")
                {
                    e.Cancel = true;
                    return;
                }
                e.Cancel = false;
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Keeps a row's classification fields consistent after a user edit, then recalculates the
        /// per-branch totals shown in the filter row. The row is changed in place, so the totals
        /// pass sees the new values.
        /// </summary>
        private void gridClassifyView_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            var fieldName = "";
            try
            {
                fieldName = e.Column.FieldName;
                if (fieldName == "Account Number" || fieldName == "ClassifierID")
                {
                    return;
                }

                // Edits to a branch's "-Total" column are ignored here. Those columns are written
                // below as a side effect of Classify or branch edits.
                foreach (var firstBranch in _firstBranches)
                {
                    var totalFieldName = firstBranch.Classifier + "-Total";
                    if (fieldName == totalFieldName)
                    {
                        return;
                    }
                }

                var view = sender as GridView;

                //取出row data
                var row = view.GetDataRow(e.RowHandle);
                // The value is read back from the DataRow, so it is the newly committed value, not
                // the old one.
                var cellValue = row[fieldName].ToString();

                if (fieldName == "Classify")
                {
                    if (cellValue == _root.Classifier) //若classify欄位設為根分類，就清除分類結果
                    {
                        row[e.Column.FieldName] = string.Empty;
                        row["ClassifierID"] = string.Empty; //classifierid欄位也要清除
                        foreach (var firstBranch in _firstBranches)
                        {
                            row[firstBranch.Classifier] = false; //所有一級分類都要設為false
                            row[firstBranch.Classifier + "-Total"] = false;
                        }
                    }
                    else
                    {
                        //找出是哪個一級分類
                        var isFirstBranch = false;
                        foreach (var firstBranch in _firstBranches)
                        {
                            if (firstBranch.Classifier == cellValue)
                            {
                                isFirstBranch = true;
                                break;
                            }
                        }

                        //找出classifier id
                        var targetClassifier = _allClassifiers.FilterByName(cellValue);
                        row["ClassifierID"] = targetClassifier.ID;

                        // For example, with first branches A and B, picking C, a descendant of B,
                        // sets A and A-Total false, B false and B-Total true. A Total without the
                        // direct flag marks a row classified through a descendant.
                        if (isFirstBranch == false)//如果不是一級分類，就找出他的1級上層分類
                        {
                            var match = false;
                            foreach (var firstBranch in _firstBranches)
                            {
                                if (_descendantClassifiers[firstBranch.ClassifierID].Contains(targetClassifier.ID))
                                {
                                    match = true;
                                    break;
                                }
                            }

                            if (match == false)//沒比對到的話，所有一級分類都設為false
                            {
                                foreach (var firstBranch in _firstBranches)
                                {
                                    row[firstBranch.Classifier] = false; //所有一級分類都要設為false
                                    row[firstBranch.Classifier + "-Total"] = false;
                                }
                            }
                            else
                            {
                                foreach (var firstBranch in _firstBranches)
                                {
                                    if (_descendantClassifiers[firstBranch.ClassifierID].Contains(targetClassifier.ID))
                                    {
                                        row[firstBranch.Classifier] = false; //被分類到的一級分類只有Total設為true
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
                            // Picking a first branch itself sets both of its columns true and
                            // clears every other branch.
                            foreach (var firstBranch in _firstBranches)
                            {
                                if (firstBranch.Classifier == cellValue)
                                {
                                    row[firstBranch.Classifier] = true; //被分類到的一級分類要設為true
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
                    // Here the field is a first-branch column, since -Total edits returned
                    // earlier. Unparsable text throws before any column is touched.
                    var newValue = bool.Parse(cellValue);

                    // Clearing all other branches keeps at most one branch selected per row.
                    foreach (var firstBranch in _firstBranches)
                    {
                        if (firstBranch.Classifier != fieldName)
                        {
                            row[firstBranch.Classifier] = false; //所有一級分類都要設為false
                            row[firstBranch.Classifier + "-Total"] = false;
                        }
                    }

                    // Unchecking leaves the row unclassified. Checking classifies the row as that
                    // branch, using the classifier found by the column's name.
                    if (newValue == false)
                    {
                        row["Classify"] = string.Empty;
                        row["ClassifierID"] = string.Empty;
                    }
                    else
                    {
                        var targetClassifier = _allClassifiers.FilterByName(fieldName);
                        row["Classify"] = targetClassifier.Name;
                        row["ClassifierID"] = targetClassifier.ID;
                    }
                    // The edited branch's direct and Total columns always end up equal, unlike the
                    // descendant case above.
                    row[fieldName] = newValue;
                    row[fieldName + "-Total"] = newValue;
                }

                //更新classify欄位寬度
                view.Columns["Classify"].BestFit();

                //更新classifier欄位
                var totals = new Dictionary<string, decimal>();
                // Every branch starts at zero, so a branch with no classified rows still gets
                // written to the filter row as a formatted zero.
                foreach (var firstBranch in _firstBranches)
                {
                    totals[firstBranch.Classifier] = 0.00M;
                }

                // If several rows carry ClassifierID "-1", the last one met is the one that
                // receives the totals.
                DataRowView filterRow = null;
                var rowView = ((DataView)view.DataSource);
                foreach (DataRowView prop in rowView)
                {
                    //只有指定有效會計科目才會做統計
                    var classifierID = prop["ClassifierID"].ToString();
                    // Rows with an empty ClassifierID are unclassified and add nothing to any
                    // total.
                    if (string.IsNullOrEmpty(classifierID) == false)
                    {
                        if (classifierID == "-1")
                        {
                            //filter直接記錄下來
                            filterRow = prop;
                            continue;
                        }

                        decimal amount = 0.00M;

                        var amountStr = prop["Amount"].ToString();
                        // An Amount that cannot be parsed is reported to the user with its raw
                        // text. The method then returns before the filter row is written, so the
                        // old totals stay on screen.
                        if (StringExtensions.CompleteTryParse(amountStr, out decimal? decimalNullable))
                        {
                            amount = decimalNullable.Value;
                        }
                        else
                        {
                            feedbackMessages.FeedbackToUser(amountStr);
                            return;
                        }

                        // A row's amount is added to every branch whose -Total is true. For
                        // example, rows of 100 under B-Total and 50 under A-Total give A = 50 and
                        // B = 100. An empty -Total value makes bool.Parse throw, and the filter
                        // row is not updated.
                        foreach (var firstBranch in _firstBranches)
                        {
                            var targetFieldName = firstBranch.Classifier + "-Total";
                            var isTarget = bool.Parse(prop[targetFieldName].ToString());
                            if (isTarget)
                            {
                                totals[firstBranch.Classifier] = totals[firstBranch.Classifier] + amount;
                            }
                        }
                    }
                }

                //同步到第一個欄位
                if (filterRow != null)
                {

                    foreach (var firstBranch in _firstBranches)
                    {
                        // Invariant culture keeps "." as the decimal separator whatever the
                        // machine's locale. The pattern comes from _calcType.NumberFormat.
                        filterRow[firstBranch.Classifier] = totals[firstBranch.Classifier].ToString(_calcType.NumberFormat, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    // The filter row's Amount is the sum of the branch totals; in the example
                    // above, 50 + 100 = 150. Rows whose classifier lies under no first branch
                    // therefore add nothing to it.
                    filterRow["Amount"] = totals.Values.Sum().ToString(_calcType.NumberFormat, System.Globalization.CultureInfo.InvariantCulture);

                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Only the filter row is changed: it gets a bold 9-point Arial font, built anew on each
        /// call. Other rows keep the view's default appearance, and rows with a negative visible
        /// index are skipped.
        /// </summary>
        private void gridClassifyView_RowStyle(object sender, RowStyleEventArgs e)
        {
            try
            {
                var gridView = sender as GridView;
                var index = gridView.GetVisibleIndex(e.RowHandle);
                if (index < 0)
                {
                    return;
                }

                var classifierID = gridView.GetDataRow(e.RowHandle)["ClassifierID"].ToString();
                if (classifierID == "-1")//filter row要改成粗體
                {
                    e.Appearance.Font = new Font("Arial", 9, FontStyle.Bold);
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        #endregion GenerateClassify step
    }
}
