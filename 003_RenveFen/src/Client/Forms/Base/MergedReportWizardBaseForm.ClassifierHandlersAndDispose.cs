/*
 * Colors the classifier grid's cells, closes its check and lookup editors as soon as their values
 * change, sets the wizard's caption texts and disposes the designer components. The style handler
 * leaves key and total columns alone and paints other cells white. It then turns the row's other
 * cells sea green when ClassifierID is "-1", or almond where the row's matching "-Total" column
 * holds true.
 */
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace RenveFen.Client.Forms.Base
{
    public partial class MergedReportWizardBaseForm : AutoCloseBaseForm
    {
        private void gridClassifyView_RowCellStyle(object sender, RowCellStyleEventArgs e)
        {
            try
            {
                string fieldName = e.Column.FieldName;
                if (fieldName == "Account Number" || fieldName == "Classify" || fieldName == "ClassifierID")
                    return;

                // A column named "<Classifier>-Total" for any first branch holds a flag rather
                // than a value, so it keeps its default look.
                bool isTotalColumn = _firstBranches.Any(item => fieldName == $"{item.Classifier}-Total");
                if (isTotalColumn)
                    return;

                e.Appearance.BackColor = Color.White;

                DataRow dr = (sender as GridView).GetDataRow(e.RowHandle);
                string classifierId = dr["ClassifierID"].ToString();
                // Rows with an empty ClassifierID stay white.
                if (string.IsNullOrEmpty(classifierId))
                    return;

                // A "-1" row colors every styled column, Amount included, and returns before any
                // flag lookup.
                if (classifierId == "-1")
                {
                    e.Appearance.BackColor = Color.LightSeaGreen;
                    return;
                }

                // Amount is skipped before the lookup, so it stays white in ordinary rows.
                if (fieldName == "Amount")
                    return;

                // For column "X" the flag comes from "X-Total"; for example, "True" there paints
                // the cell almond, and text that is not a boolean raises an error handled below.
                string totalFieldName = $"{fieldName}-Total";
                if (bool.Parse(dr[totalFieldName].ToString()))
                    e.Appearance.BackColor = Color.BlanchedAlmond;
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void repositoryItemClassifierSelect_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                var editor = sender as DevExpress.XtraEditors.CheckEdit;
                var gridControl = (DevExpress.XtraGrid.GridControl)editor.Parent;

                // Closing the editor on each change writes the new value to the row without
                // waiting for focus to leave the cell.
                gridControl.DefaultView.CloseEditor();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        private void repositoryItemClassifierLookup_EditValueChanged(object sender, EventArgs e)
        {
            try
            {
                var editor = sender as DevExpress.XtraEditors.TreeListLookUpEdit;
                var gridControl = (DevExpress.XtraGrid.GridControl)editor.Parent;

                gridControl.DefaultView.CloseEditor();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        public void SetReportUILayout()
        {
            this.Text = "Import Report:";
            grpStep1.Text = "Step 1 of 3 - Columns, column types, and designators";
            grpStep2.Text = "Step 2 of 3 - List of rows not appearing in new Report";
            grpStep3.Text = "Step 3 of 4 - Final list of rows in new Report";
            grpStep4.Text = "Step 3 of 3 - Confirm Report";
            lblDeleted.Text = "Row not appearing";
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // The components container is disposed only on an explicit Dispose call, not on the
            // finalizer path.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
