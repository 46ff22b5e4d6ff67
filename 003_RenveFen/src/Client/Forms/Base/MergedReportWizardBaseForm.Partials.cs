/*
 * Event handlers for two DevExpress grids where the user ticks an Include checkbox per row, plus
 * two combo box editors that commit their choice as soon as it changes. The insert/delete grid
 * takes each row's type and index from the shared _deletedRowTags list, looked up by the row's
 * visible position. The other grid reads Deleted and Tag from the row's DataRow. In each grid the
 * editor, edit-permission and styling handlers apply the same per-row test, so a locked row has no
 * checkbox and cannot open one. Each handler passes exceptions to Program.HandleError so none
 * escape the UI event.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using RenveFen.Logic;
using RenveFen.Tracer.Serilog.Adapters;


namespace RenveFen.Client.Forms.Base
{
    public partial class MergedReportWizardBaseForm : AutoCloseBaseForm
    {
        /// <summary>
        /// CloseEditor saves the value into the grid's default view right away rather than when
        /// focus leaves the cell; the in-place editor's Parent is taken to be the GridControl.
        /// </summary>
        private void repositoryItemComboBoxTypes_EditValueChanged(object sender, EventArgs e)
        {
            try
            {
                ((GridControl)((ComboBoxEdit)sender).Parent).DefaultView.CloseEditor();
            }
            catch (Exception x)
            {
                Program.HandleError(x);
            }
        }

        /// <summary>
        /// Same immediate commit as the types combo box, for the designators column.
        /// </summary>
        private void repositoryItemComboBoxDesignators_EditValueChanged(object sender, EventArgs e)
        {
            try
            {
                ((GridControl)((ComboBoxEdit)sender).Parent).DefaultView.CloseEditor();
            }
            catch (Exception x)
            {
                Program.HandleError(x);
            }
        }

        /// <summary>
        /// Runs per cell as it is drawn; only the Include column gets a custom editor.
        /// </summary>
        private void gridSelectInsDelRowsView_CustomRowCellEdit(object sender, CustomRowCellEditEventArgs e)
        {
            try
            {
                if (e.Column.FieldName != "Include")
                    return;

                var view = sender as GridView;
                // _deletedRowTags is indexed by visible position, so entry N describes the Nth
                // displayed row.
                var rowHandle = view.GetVisibleIndex(e.RowHandle);

                // Rows flagged Insert get no editor, so their Include checkbox is not drawn; every
                // other row shares the "repositoryItemSelectRow" item, as AfterStep2 reads the
                // Include of Delete rows.
                if (_deletedRowTags[rowHandle].RowType == MergedReportWizardBaseForm.RowType.Insert)
                    e.RepositoryItem = null;
                else
                    e.RepositoryItem = view.GridControl.RepositoryItems["repositoryItemSelectRow"];
            }
            catch (Exception x)
            {
                Program.HandleError(x);
            }
        }

        /// <summary>
        /// Every column except Include is read-only, because any other focused column cancels the
        /// editor.
        /// </summary>
        private void gridSelectInsDelRowsView_ShowingEditor(object sender, CancelEventArgs e)
        {
            try
            {
                var view = sender as GridView;

                if (view.FocusedColumn.FieldName != "Include")
                {
                    e.Cancel = true;
                    return;
                }

                var rowHandle = view.GetVisibleIndex(view.FocusedRowHandle);
                var dr = _deletedRowTags[rowHandle];
                // Only Insert rows are locked, matching their cell having no repository item;
                // Delete rows keep an editable Include checkbox.
                e.Cancel = dr.RowType == MergedReportWizardBaseForm.RowType.Insert;
            }
            catch (Exception x)
            {
                Program.HandleError(x);
            }
        }

        /// <summary>
        /// Both grids share the preview highlight helpers; here the colour is chosen from the tag's
        /// RowIndex.
        /// </summary>
        private void gridSelectInsDelRowsView_RowStyle(object sender, RowStyleEventArgs e)
        {
            try
            {
                var view = sender as GridView;
                var rowHandle = view.GetVisibleIndex(e.RowHandle);
                // A negative visible index means the handle has no displayed row, so there is no
                // tag to look up.
                if (rowHandle < 0)
                    return;

                var dr = _deletedRowTags[rowHandle];

                ApplyPreviewRowHighlight(e, GetPreviewRowHighlight(dr.RowIndex));
            }
            catch (Exception x)
            {
                Program.HandleError(x);
            }
        }

        private void gridSelectInsDelRowsView_RowCellStyle(object sender, RowCellStyleEventArgs e)
        {
            try
            {
                if (e.Column.FieldName != "Include")
                    return;

                var view = sender as GridView;
                var rowHandle = view.GetVisibleIndex(e.RowHandle);
                var dr = _deletedRowTags[rowHandle];
                // Insert rows show a grey Include cell to match their missing checkbox; all others
                // are reset to white so no colour is left over.
                if (dr.RowType == MergedReportWizardBaseForm.RowType.Insert)
                    e.Appearance.BackColor = Color.LightGray;
                else
                    e.Appearance.BackColor = Color.White;
            }
            catch (Exception x)
            {
                Program.HandleError(x);
            }
        }

        /// <summary>
        /// A row whose Deleted flag is true gets no checkbox; all others share the
        /// "repositoryItemSelectRows" item.
        /// </summary>
        private void gridSelectRowsView_CustomRowCellEdit(object sender, CustomRowCellEditEventArgs e)
        {
            try
            {
                if (e.Column.FieldName != "Include")
                    return;

                var view = sender as GridView;
                var row = view.GetDataRow(e.RowHandle);
                var deleted = false;
                // A DBNull or empty Deleted cell turns into "" and counts as not deleted. Text
                // such as "True" parses to true, while text bool.Parse rejects throws, and the
                // handler then leaves the default editor in place.
                if (!string.IsNullOrEmpty(row["Deleted"].ToString()))
                {
                    deleted = bool.Parse(row["Deleted"].ToString());
                }
                if (deleted)
                    e.RepositoryItem = null;
                else
                    e.RepositoryItem = view.GridControl.RepositoryItems["repositoryItemSelectRows"];
            }
            catch (Exception x)
            {
                Program.HandleError(x);
            }
        }

        /// <summary>
        /// Mirrors the Deleted check in CustomRowCellEdit, so a deleted row can neither show nor
        /// open an Include editor.
        /// </summary>
        private void gridSelectRowsView_ShowingEditor(object sender, CancelEventArgs e)
        {
            try
            {
                var view = sender as GridView;

                if (view.FocusedColumn.FieldName != "Include")
                {
                    e.Cancel = true;
                    return;
                }

                var row = view.GetDataRow(view.FocusedRowHandle);
                var deleted = false;
                if (!string.IsNullOrEmpty(row["Deleted"].ToString()))
                {
                    deleted = bool.Parse(row["Deleted"].ToString());
                }

                // For example, Deleted "True" cancels editing, while an empty Deleted lets the
                // checkbox open.
                e.Cancel = deleted;
            }
            catch (Exception x)
            {
                Program.HandleError(x);
            }
        }

        /// <summary>
        /// Numbers rows from 1 by displayed position rather than by data handle, so the numbers
        /// stay in sequence after sorting or filtering. For example, visible index 0 shows "1".
        /// </summary>
        private void gridSelectRowsView_CustomDrawRowIndicator(object sender, RowIndicatorCustomDrawEventArgs e)
        {
            try
            {
                var view = sender as GridView;
                var rowHandle = view.GetVisibleIndex(e.RowHandle);
                if (rowHandle < 0)
                    return;

                // Left-aligns the number inside the indicator cell.
                e.Info.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
                e.Info.DisplayText = string.Format("{0}", rowHandle + 1);
            }
            catch (Exception x)
            {
                Program.HandleError(x);
            }
        }

        /// <summary>
        /// The visible index serves only as a guard; the DataRow is still fetched with the data
        /// handle e.RowHandle.
        /// </summary>
        private void gridSelectRowsView_RowStyle(object sender, RowStyleEventArgs e)
        {
            try
            {
                var view = sender as GridView;
                var rowHandle = view.GetVisibleIndex(e.RowHandle);
                if (rowHandle < 0)
                    return;

                var row = view.GetDataRow(e.RowHandle);
                // Tag must hold integer text; anything else throws in int.Parse, and the row keeps
                // its default style.
                var tag = int.Parse(row["Tag"].ToString());

                ApplyPreviewRowHighlight(e, GetPreviewRowHighlight(tag));
            }
            catch (Exception x)
            {
                Program.HandleError(x);
            }
        }
    }
}
