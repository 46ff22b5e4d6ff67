/*
 * Event handlers for two wizard grids. The column-selection grid uses its first three visible rows
 * as per-column settings: visible row 0 is Include, row 1 is Type and row 2 is Designation. Rows
 * from visible index 3 onward hold data. These handlers pick editors, lock the data rows, keep an
 * Account Number column typed as Text, and label and colour rows from the form's _insertedRows and
 * _deletedRows dictionaries. The inserted/deleted-rows grid reads _deletedRowTags by visible index
 * to tell insert rows from delete rows. Each handler passes any exception to Program.HandleError
 * at Medium severity, so the exception never reaches the grid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace RenveFen.Forms.Base
{
    /// <summary>
    /// The Base Class for the  Form
    /// </summary>
    public partial class MergedReportWizardBaseForm : AutoCloseBaseForm
    {
        #region Custom Methods

        //Grid for selecting the columns
        
        private void gridSelectColumnsView_CustomRowCellEdit(object sender, CustomRowCellEditEventArgs e)
        {
            try
            {
                GridView v = sender as GridView;
                // The editor is chosen by visible position, not by column, so every cell in a row
                // shares one editor. Visible indexes 3 and above match no case and keep the
                // column's default editor.
                switch (v.GetVisibleIndex(e.RowHandle))
                {
                    case 0: e.RepositoryItem = v.GridControl.RepositoryItems["repositoryItemCheckEdit"];
                        break;
                    case 1: e.RepositoryItem = v.GridControl.RepositoryItems["repositoryItemComboBoxTypes"];
                        break;
                    case 2: e.RepositoryItem = v.GridControl.RepositoryItems["repositoryItemComboBoxDesignators"];
                        break;
                }
            }
            catch (Exception el)
            {
                Program.HandleError(el, Program.Severity.Medium);
            }
        }

        //Only the first three rows (Include, Type, Designation) can be edited
        private void gridSelectColumnsView_ShowingEditor(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                var activeView = (sender as DevExpress.XtraGrid.Views.Grid.GridView);
                int FocusedRowHandle = activeView.GetVisibleIndex(activeView.FocusedRowHandle);
                // Data rows start at visible index 3, so only the three settings rows can open an
                // editor. For example, a focused visible index of 4 sets Cancel to true.
                e.Cancel = FocusedRowHandle > 2;
            }
            catch (Exception el)
            {
                Program.HandleError(el, Program.Severity.Medium);
            }
        }

        //A column designated as Account Number gets the type Text
        private void gridSelectColumnsView_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            try
            {
                var activeView = (sender as DevExpress.XtraGrid.Views.Grid.GridView);
                int FocusedRowHandle = activeView.GetVisibleIndex(e.RowHandle);

                // Visible row 1 is Type, so here the Type cell itself was edited.
                if (FocusedRowHandle == 1)
                {
                    var dv = (DataView)activeView.DataSource;
                    var dataRow = dv[1];

                    // DataView positions 1 and 2 are taken to be the Type and Designation rows, so
                    // the view must stay in that order. If this column is designated Account
                    // Number and the new type is anything other than Text, the type is set back to
                    // Text.
                    if ((dv[2][e.Column.FieldName] as string) == "Account Number" && e.Value as string != "Text")
                    {
                        dataRow[e.Column.FieldName] = "Text";
                    }
                }
                else if (FocusedRowHandle == 2)
                {
                    // Designating a column as Account Number forces that column's Type cell in row
                    // 1 to Text, whatever type it had before.
                    if ((e.Value as string) == "Account Number")
                    {
                        var dv = (DataView)activeView.DataSource;
                        var dataRow = dv[1];

                        dataRow[e.Column.FieldName] = "Text";
                    }
                }
            }
            catch (Exception el)
            {
                Program.HandleError(el, Program.Severity.Medium);
            }
        }

        //Headers to reflect to the Row Name
        private void gridSelectColumnsView_CustomDrawRowIndicator(object sender, RowIndicatorCustomDrawEventArgs e)
        {
            try
            {
                var activeView = (sender as DevExpress.XtraGrid.Views.Grid.GridView);
                int FocusedRowHandle = activeView.GetVisibleIndex(e.RowHandle);

                // The settings rows get bold captions instead of numbers, and ImageIndex -1
                // removes the indicator glyph from them.
                if (FocusedRowHandle == 0)
                {
                    e.Info.Appearance.Font = new System.Drawing.Font("Arial", 9, FontStyle.Bold);
                    e.Info.ImageIndex = -1;
                    e.Info.DisplayText = "Include";
                }
                else if (FocusedRowHandle == 1)
                {
                    e.Info.Appearance.Font = new System.Drawing.Font("Arial", 9, FontStyle.Bold);
                    e.Info.ImageIndex = -1;
                    e.Info.DisplayText = "Type";
                }
                else if (FocusedRowHandle == 2)
                {
                    e.Info.Appearance.Font = new System.Drawing.Font("Arial", 9, FontStyle.Bold);
                    e.Info.ImageIndex = -1;
                    e.Info.DisplayText = "Designation";
                }
                else if (FocusedRowHandle > 2)
                {
                    e.Info.Appearance.TextOptions.HAlignment = HorzAlignment.Near;
                    // Data rows are numbered from 1. Visible index 3 shows "1" and index 7 shows
                    // "5".
                    e.Info.DisplayText = string.Format("{0}", FocusedRowHandle - 2);
                }

            }
            catch (Exception el)
            {
                Program.HandleError(el, Program.Severity.Medium);
            }
        }

        //Assigning colors to the grid cells
        private void gridSelectColumnsView_RowStyle(object sender, RowStyleEventArgs e)
        {
            try
            {
                var activeView = (sender as DevExpress.XtraGrid.Views.Grid.GridView);
                int FocusedRowHandle = activeView.GetVisibleIndex(e.RowHandle);
                if (FocusedRowHandle >= 0)
                {
                    // The Designation row is searched for the first field whose text is Account
                    // Number. That field's position is then used to read the same field from the
                    // row being styled.
                    int anIndex = Array.FindIndex(((DataView)activeView.DataSource)[2].Row.ItemArray, x => x.ToString() == "Account Number");
                    var dataRow = activeView.GetDataRow(e.RowHandle);

                    // With no Account Number column, field 0 is checked for blanks instead.
                    if (anIndex < 0) anIndex = 0;

                    // A row whose Account Number cell is empty or whitespace is shown in Coral.
                    // That colour takes the place of the insert and delete colours.
                    if (string.IsNullOrWhiteSpace(dataRow[anIndex].ToString()))
                        e.Appearance.BackColor = System.Drawing.Color.Coral;
                    else
                    {
                        //Inserted rows
                        foreach (KeyValuePair<int, string[]> kvpInsert in _insertedRows)
                        {
                            // Keys of _insertedRows count data rows from 0, so 3 is added to skip
                            // the settings rows. Key 2 maps to visible index 5, which is labelled
                            // "3".
                            int theInsert = kvpInsert.Key + 3;

                            if (FocusedRowHandle == theInsert)
                            {
                                e.Appearance.BackColor = System.Drawing.Color.Gold;
                            }
                        }

                        //Deleted rows
                        foreach (KeyValuePair<int, string[]> kvpDelete in _deletedRows)
                        {
                            // The same offset of 3 is used for deleted rows. If a row is in both
                            // dictionaries, BurlyWood is applied last and wins.
                            int theDelete = kvpDelete.Key + 3;

                            if (FocusedRowHandle == theDelete)
                            {
                                e.Appearance.BackColor = System.Drawing.Color.BurlyWood;
                            }
                        }

                    }
                }
            }
            catch (Exception el)
            {
                Program.HandleError(el, Program.Severity.Medium);
            }
        }

        //The combo edit is embedded within the DevExpress's GridControl
        private void repositoryItemComboBoxTypes_EditValueChanged(object sender, EventArgs e)
        {
            // CloseEditor commits the chosen item at once, so CellValueChanged runs the Account
            // Number rule as soon as a type is picked, not only when the cell loses focus. The
            // cast assumes the combo's parent is the GridControl.
            try
            {
                ((DevExpress.XtraGrid.GridControl)((DevExpress.XtraEditors.ComboBoxEdit)sender).Parent).DefaultView.CloseEditor();
            }
            catch (Exception el)
            {
                Program.HandleError(el, Program.Severity.Medium);
            }
        }

        /// <summary>
        /// Designation picks are committed the same way, so choosing Account Number sets the
        /// column's Type to Text right away.
        /// </summary>
        private void repositoryItemComboBoxDesignators_EditValueChanged(object sender, EventArgs e)
        {
            try
            {
                ((DevExpress.XtraGrid.GridControl)((DevExpress.XtraEditors.ComboBoxEdit)sender).Parent).DefaultView.CloseEditor();
            }
            catch (Exception el)
            {
                Program.HandleError(el, Program.Severity.Medium);
            }
        }

        //Grid for Inserted and Deleted Rows Detail Process 
        
        private void gridSelectInsDelRowsView_CustomRowCellEdit(object sender, CustomRowCellEditEventArgs e)
        {
            try
            {
                string colName = e.Column.FieldName;

                if (colName == "Include")
                {
                    GridView v = sender as GridView;
                    int rowIndex = v.GetVisibleIndex(e.RowHandle);

                    // _deletedRowTags is read by visible index, so its order must match the grid's
                    // visible order. Insert rows get no select-row check editor.
                    if (_deletedRowTags[rowIndex].RowType == RowType.Insert)
                        e.RepositoryItem = null;
                    else e.RepositoryItem = v.GridControl.RepositoryItems["repositoryItemSelectRow"];
                }
            }
            catch (Exception el)
            {
                Program.HandleError(el, Program.Severity.Medium);
            }
        }

        private void gridSelectInsDelRowsView_ShowingEditor(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                GridView v = sender as GridView;

                // In this grid only the Include column can ever open an editor.
                if (v.FocusedColumn.FieldName != "Include")
                    e.Cancel = true;
                else
                {
                    int rowIndex = v.GetVisibleIndex(v.FocusedRowHandle);
                    RowTag tag = _deletedRowTags[rowIndex];

                    // Insert rows stay read-only even in Include, so only rows tagged as deletions
                    // can be ticked.
                    e.Cancel = tag.RowType == RowType.Insert;
                }
            }
            catch (Exception el)
            {
                Program.HandleError(el, Program.Severity.Medium);
            }
        }

        //Assigning colors to the grid cells
        private void gridSelectInsDelRowsView_RowStyle(object sender, RowStyleEventArgs e)
        {
            try
            {
                var activeView = (sender as DevExpress.XtraGrid.Views.Grid.GridView);
                int FocusedRowHandle = activeView.GetVisibleIndex(e.RowHandle);

                if (FocusedRowHandle >= 0)
                {
                    // Row tags are looked up by visible index, as the editor handlers above do. A
                    // negative index, such as a group or new-item row, is skipped.
                    var rowTag = _deletedRowTags[FocusedRowHandle];

                    // These colours match the column grid: Gold for inserted rows and BurlyWood
                    // for all other rows.
                    if (rowTag.RowType == RowType.Insert) e.Appearance.BackColor = System.Drawing.Color.Gold;
                    else e.Appearance.BackColor = System.Drawing.Color.BurlyWood;
                }
            }
            catch (Exception el)
            {
                Program.HandleError(el, Program.Severity.Medium);
            }
        }

        #endregion

    }
}
