/*
 * Event handlers for three wizard grids. The row-selection grid lets the user tick an "Include"
 * cell, blocks editing on rows whose "Deleted" value is true, and colours rows by a blank key, an
 * inserted tag or a deleted tag. The confirm grid is read-only and colours rows from its own
 * "Deleted" and "Inserted" columns. The classify grid picks an editor for each cell. The handlers
 * only read the shared fields _selectedColumnList, WorkingKeyColumn, _insertedRows, _deletedRows
 * and _deletedRowTags, and send any exception caught in their try blocks to Program.HandleError.
 */
namespace RenveFen.Forms.Base
{
    using System;
    using System.ComponentModel;
    using System.Collections.Generic;
    using System.Data;
    using System.Drawing;
    using System.Windows.Forms;

    using DevExpress.Data;
    using DevExpress.XtraBars.Ribbon;
    using DevExpress.XtraEditors;
    using DevExpress.XtraEditors.Repository;
    using DevExpress.XtraGrid.Columns;
    using DevExpress.XtraGrid.Views.Base;
    using DevExpress.XtraGrid.Views.Grid;
    using DevExpress.XtraGrid.Views.Grid.ViewInfo;
    using DevExpress.XtraGrid.Views.Layout.ViewInfo;
    using DevExpress.XtraSpreadsheet.Commands;
    using DevExpress.XtraTreeList.Nodes;

    public partial class MergedReportWizardBaseForm : AutoCloseBaseForm
    {
        #region Select Columns Grid Events

        private void gridSelectInsDelRowsView_RowCellStyle(object sender, RowCellStyleEventArgs e)
        {
            if (e.Column.FieldName != "Include")
            {
                return;
            }

            try
            {
                GridView view = sender as GridView;

                // The row's visible position, not its handle, indexes _deletedRowTags, so entry 0
                // describes the first row shown.
                int rowHandle = view.GetVisibleIndex(e.RowHandle);
                // Heading rows get a grey Include cell and every other row a white one.
                if (_deletedRowTags[rowHandle].RowType == RowTag.RowTypeConst.AHeading)
                {
                    e.Appearance.BackColor = Color.LightGray;
                }
                else
                {
                    e.Appearance.BackColor = Color.White;
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Picks the editor for the Include cell only; other columns keep whatever editor the grid
        /// gives them.
        /// </summary>
        private void gridSelectRowsView_CustomRowCellEdit(object sender, CustomRowCellEditEventArgs e)
        {
            if (e.Column.FieldName != "Include")
            {
                return;
            }

            try
            {
                GridView view = sender as GridView;
                DataRow row = view.GetDataRow(e.RowHandle);

                bool deleted = false;
                // An empty "Deleted" value counts as not deleted; any text other than "True" or
                // "False" (any case) makes bool.Parse throw, which reaches HandleError.
                if (!string.IsNullOrEmpty(row["Deleted"].ToString()))
                {
                    deleted = bool.Parse(row["Deleted"].ToString());
                }

                if (deleted)
                {
                    // Deleted rows do not get the "repositoryItemSelectRows" editor.
                    e.RepositoryItem = null;
                }
                else
                {
                    e.RepositoryItem = view.GridControl.RepositoryItems["repositoryItemSelectRows"];
                }
            }

            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Editing is allowed only in the Include cell of a row that is not deleted; this matches
        /// the editor choice in CustomRowCellEdit and the grey shading in RowCellStyle.
        /// </summary>
        private void gridSelectRowsView_ShowingEditor(object sender, CancelEventArgs e)
        {
            try
            {
                GridView view = sender as GridView;
                if (view.FocusedColumn.FieldName != "Include")
                {
                    e.Cancel = true;
                    return;
                }

                DataRow row = view.GetDataRow(view.FocusedRowHandle);

                bool deleted = false;
                if (!string.IsNullOrEmpty(row["Deleted"].ToString()))
                {
                    deleted = bool.Parse(row["Deleted"].ToString());
                }

                if (deleted)
                {
                    e.Cancel = true;
                }
                else
                {
                    e.Cancel = false;
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void gridSelectRowsView_CustomDrawRowIndicator(object sender, RowIndicatorCustomDrawEventArgs e)
        {
            try
            {
                GridView view = sender as GridView;
                // Negative visible indexes are skipped and keep the grid's default indicator.
                int rowHandle = view.GetVisibleIndex(e.RowHandle);
                if (rowHandle < 0) { return; }
                e.Info.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
                // The indicator shows the 1-based visible position, so visible index 0 shows "1"
                // and numbers follow the current order rather than the data order.
                e.Info.DisplayText = string.Format("{0}", (rowHandle + 1));
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void gridSelectRowsView_RowStyle(object sender, RowStyleEventArgs e)
        {
            try
            {
                GridView view = sender as GridView;

                // Rows with no visible index are left unstyled before any data row is read.
                if (view.GetVisibleIndex(e.RowHandle) < 0)
                {
                    return;
                }

                DataRow row = view.GetDataRow(e.RowHandle);
                // The key column sits one position after its place in _selectedColumnList; if
                // WorkingKeyColumn is the third entry (index 2), column 3 is read. The confirm
                // grid reads the same key without this offset.
                int accountNumberCellIndex = _selectedColumnList.IndexOf(WorkingKeyColumn) + 1;
                string weKey = row[accountNumberCellIndex].ToString();
                // A blank key marks the row Coral and returns before "Tag" is parsed, so such rows
                // never get the inserted or deleted colours.
                if (string.IsNullOrWhiteSpace(weKey))
                {
                    e.Appearance.BackColor = Color.Coral;
                    return;
                }

                // "Tag" must hold an integer; it is matched against the keys of _insertedRows and
                // _deletedRows.
                int rowTagIndex = int.Parse(row["Tag"].ToString());
                foreach (KeyValuePair<int, string[]> inserted in _insertedRows)
                {
                    int insertedRowIndex = inserted.Key;
                    if (rowTagIndex == insertedRowIndex)
                    {
                        e.Appearance.BackColor = Color.Gold;
                    }
                }

                // The deleted loop runs after the inserted loop, so a tag found in both
                // dictionaries ends up BurlyWood.
                foreach (KeyValuePair<int, string[]> deleted in _deletedRows)
                {
                    int deletedRowIndex = deleted.Key;
                    if (rowTagIndex == deletedRowIndex)
                    {
                        e.Appearance.BackColor = Color.BurlyWood;
                    }
                }

            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Shades the Include cell grey for deleted rows, the same rows whose editor is withheld,
        /// and white for the rest.
        /// </summary>
        private void gridSelectRowsView_RowCellStyle(object sender, RowCellStyleEventArgs e)
        {
            if (e.Column.FieldName != "Include")
            {
                return;
            }

            try
            {
                GridView view = sender as GridView;
                DataRow row = view.GetDataRow(e.RowHandle);

                bool deleted = false;
                // The same parsing rule as in CustomRowCellEdit: empty means not deleted.
                if (!string.IsNullOrEmpty(row["Deleted"].ToString()))
                {
                    deleted = bool.Parse(row["Deleted"].ToString());
                }

                if (deleted)
                {
                    e.Appearance.BackColor = Color.LightGray;
                    return;
                }

                e.Appearance.BackColor = Color.White;
            }

            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        #endregion

        #region Confirm Columns Grid Events

        private void gridConfirmView_ShowingEditor(object sender, CancelEventArgs e)
        {
            // Every edit is cancelled, so the confirm grid is read-only.
            e.Cancel = true;
        }

        private void gridConfirmView_CustomDrawRowIndicator(object sender, RowIndicatorCustomDrawEventArgs e)
        {
            try
            {
                GridView view = sender as GridView;
                int rowHandle = view.GetVisibleIndex(e.RowHandle);
                if (rowHandle < 0)
                {
                    return;
                }

                e.Info.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
                // Same 1-based visible numbering as the selection grid's indicator.
                e.Info.DisplayText = string.Format("{0}", (rowHandle + 1));
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void gridConfirmView_RowStyle(object sender, RowStyleEventArgs e)
        {
            try
            {
                GridView view = sender as GridView;
                if (view.GetVisibleIndex(e.RowHandle) < 0)
                {
                    return;
                }

                DataRow row = view.GetDataRow(e.RowHandle);
                // No offset here: the key is read at the same position WorkingKeyColumn has in
                // _selectedColumnList.
                int accountNumberCellIndex = _selectedColumnList.IndexOf(WorkingKeyColumn);
                string weKey = row[accountNumberCellIndex].ToString();
                // A blank key outranks both flags and leaves the row Coral.
                if (string.IsNullOrWhiteSpace(weKey))
                {
                    e.Appearance.BackColor = Color.Coral;
                }
                else
                {
                    bool deleted = false;
                    if (!string.IsNullOrEmpty(row["Deleted"].ToString()))
                    {
                        deleted = bool.Parse(row["Deleted"].ToString());
                    }

                    bool inserted = false;
                    // "Inserted" follows the same rule as "Deleted": empty means false.
                    if (!string.IsNullOrEmpty(row["Inserted"].ToString()))
                    {
                        inserted = bool.Parse(row["Inserted"].ToString());
                    }

                    if (deleted == true)
                    {
                        e.Appearance.BackColor = Color.BurlyWood;
                    }

                    // Checked after the deleted flag, so a row flagged both inserted and deleted
                    // is shown Gold.
                    if (inserted == true)
                    {
                        e.Appearance.BackColor = Color.Gold;
                    }
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        #endregion

        #region Classify Columns Grid Events

        /// <summary>
        /// Chooses an editor per cell of the classify grid.
        /// </summary>
        private void gridClassifyView_CustomRowCellEdit(object sender, CustomRowCellEditEventArgs e)
        {
            try
            {
                GridView view = sender as GridView;
                DataRow row = view.GetDataRow(e.RowHandle);
                string rowClassifier = row["ClassifierID"].ToString();
                // Rows whose ClassifierID is "-1" keep the default editor in every column.
                if (rowClassifier == "-1")
                {
                    return;
                }

                // The account number, classifier id and amount columns keep their default editors.
                if (e.Column.FieldName == "Account Number" ||
                    e.Column.FieldName == "ClassifierID" ||
                    e.Column.FieldName == "Amount")
                {
                    return;
                }
                else if (e.Column.FieldName == "Classify")
                {
                    // The "Classify" column gets the "repositoryItemClassifierLookup" editor.
                    e.RepositoryItem = view.GridControl.RepositoryItems["repositoryItemClassifierLookup"];
                }
                else
                {
                    // Every remaining column gets the "repositoryItemClassifierSelect" editor.
                    e.RepositoryItem = view.GridControl.RepositoryItems["repositoryItemClassifierSelect"];
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        #endregion
    }
}
