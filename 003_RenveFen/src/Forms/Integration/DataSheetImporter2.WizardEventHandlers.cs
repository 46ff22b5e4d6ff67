/*
 * Handles the importer window's events. Picking a previous import reloads the grid preview, and
 * the View button hands that import's row to the import service. The issues list holds
 * UnmappedKeyIssue items, and checking one spreads its state to related items. The Import button
 * runs ImportAndSaveData and then sets an OK result, while Cancel sets a Cancel result and closes.
 * After the credential manager closes, the API controls are rebuilt from the shared import map and
 * both previews are reloaded.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Data;
using System.Linq;
using System.Windows.Forms;

using DevExpress.XtraBars.Navigation;
using DevExpress.XtraEditors;
using DevExpress.XtraSpreadsheet;
using RenveFen.Core;
using RenveFen.Core.TraceProvider;
using RenveFen.Forms.Reports;
using RenveFen.Logic;
using RenveFen.Logic.DataSource;
using RenveFen.UtilityServices;
using DevExpress.XtraBars;
using DevExpress.XtraGrid.Views.Grid;
using Syroot.Windows.IO;
using static DBSchedulingReports.DBSchedulingReports;
using Framework.Logic.ApplicationServices;
using RenveFen.Data;
using Framework.Model.DataImport;
using RenveFen.Framework.Model;
using Framework.Logic;
using RenveFen.Properties;
using System.Data.Common;
using DevExpress.XtraPivotGrid.Localization;
using DevExpress.XtraSpreadsheet.Forms;
using DevExpress.XtraSpreadsheet.Services;
using DevExpress.XtraSpreadsheet.Commands;
using DevExpress.XtraGrid.Columns;
using static RenveFen.Forms.Integration.DataSheetImporter2;

namespace RenveFen.Forms.Integration
{
    public partial class DataSheetImporter2 : AutoCloseBaseForm, IIntegrationDataObjectProvider
    {

		#region Static Methods:

		#endregion

		#region Public Events:
		#endregion

		#region EventHandlers:
		private void DataSheetImporter_Shown(object sender, EventArgs e)
        {
        }
        #endregion

        #region Main (Private) Methods:

		private void ViewDataImported_Click(object sender, EventArgs e)
		{
			// GetSelectedDataRow returns null while no import is picked, and that case leads to
			// the message instead of a call to the service.
			DataRowView rowVw = (DataRowView)luePreviousImports.GetSelectedDataRow();
			if (rowVw != null)
			{
				this._dataImportService.ViewImportedResult(rowVw.Row);
			}
			else
				MessageBox.Show("You must select a previous import!");
		}

		#endregion	

		private void bciAutomaticallyRefreshData_CheckedChanged(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
        }


   
        private void seResultsLimit_EditValueChanged(object sender, EventArgs e)
        {
            // A null result, from an empty or non-numeric value, takes the else branch and clears
            // the warning. For example, 100 sets both texts, while 50 or an empty box clears them;
            // the value itself is never capped.
            int? limitVal = ConvertUtility.ToInt32(seResultsLimit.EditValue);
            //we do not want more than 50 rows as the preview becomes slows once you resize the panels.
            if (limitVal.HasValue && limitVal.Value > 50)
            {
                seResultsLimit.ErrorText = "It is recommended to set result limit to less than 50 rows.";
                seResultsLimit.ToolTip = "Loading more than 50 rows can negatively impact the performance of the preview.\nThe import will process all records.";
            }
            else
            {
                seResultsLimit.ErrorText = "";
                seResultsLimit.ToolTip = "";                
            }
        }

        #region Navigation Events

		private void navigationPaneSource_StateChanging(object sender, StateChangingEventArgs e)
		{
		}

		#endregion

		#region SOURCE Grid Control/Events

		#endregion

        public RenveFenEntity EntityObject{ get; set; }

        /// <summary>
        /// If the box clicked belongs to the selected item, every other item takes the new state;
        /// otherwise only items sharing the same UnmappedItem do. For example, with items A1, A2
        /// and B1, checking A1 while it is not selected also sets A2; with A1 selected it sets A2
        /// and B1.
        /// </summary>
        private void clbcIssues_ItemChecking(object sender, DevExpress.XtraEditors.Controls.ItemCheckingEventArgs e)
        {
            bool checkSingle = clbcIssues.SelectedIndex == e.Index;
            for (int i = 0; i < clbcIssues.ItemCount; i++)
            {
                if (i != e.Index && (checkSingle || ((DataSheetImporter2.UnmappedKeyIssue)clbcIssues.GetItem(i)).UnmappedItem == ((DataSheetImporter2.UnmappedKeyIssue)clbcIssues.GetItem(e.Index)).UnmappedItem))
                {
                    clbcIssues.SetItemChecked(i, e.NewValue == CheckState.Checked);
                }
            }
        }

        private void sbDeletedKeysKeepAll_Click(object sender, EventArgs e)
        {
            // Distinct passes each UnmappedItem once, and ToArray fixes the set before any items
            // are removed below.
            IEnumerable<UnmappedItem> allItems = clbcIssues.Items.Cast<UnmappedKeyIssue>().Select(y => y.UnmappedItem).Distinct().ToArray();
            ConvertDeletedRecordsToNewOrUpdated(allItems);
            foreach ( UnmappedItem asset in allItems)
            {
                var deletedMatchingItems = clbcIssues.Items.Cast<DataSheetImporter2.UnmappedKeyIssue>().Where(x => x.UnmappedItem == asset);                
                foreach(var deletedItems in deletedMatchingItems)
                {
                   clbcIssues.RemoveControl(deletedItems);
                }
            }
        }

        private void sbDeletedKeysKeepNone_Click(object sender, EventArgs e)
        {
            clbcIssues.UnselectAll();
        }

        private void sbImport_Click(object sender, EventArgs e)
        {
            // Disabling the button and pumping messages lets the disabled state paint before the
            // import blocks the UI thread. The finally block re-enables it even if the import
            // throws.
            sbImport.Enabled = false;
            Application.DoEvents();
            try
            {
                ImportAndSaveData();
              
            }
            finally
            {
                sbImport.Enabled = true;
            }
            // This is reached only when ImportAndSaveData returns without throwing, so a failed
            // import does not report OK.
            this.DialogResult = DialogResult.OK;
            
        }
        private void sbCancel_Click(object sender, EventArgs e)
        {
            Application.DoEvents();
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void luePreviousImports_EditValueChanged(object sender, EventArgs e)
        {
            LoadGridPreviewData();
        }

        private void wizardControl_CancelClick(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            Close();
        }

        private void ddbRefreshData_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Each issue chooses its own row template. Swapping e.Item to the UnmappedItem makes the
        /// template's fields read from that item rather than from the issue wrapper.
        /// </summary>
        private void clbcIssues_CustomItemTemplate(object sender, DevExpress.XtraEditors.CustomItemTemplateEventArgs e)
        {
            UnmappedKeyIssue issues = (UnmappedKeyIssue)e.Item;
            e.Template = issues.ListBoxViewTemplate;
            e.Item = issues.UnmappedItem;
        }

        private void clbcIssues_MeasureItem(object sender, MeasureItemEventArgs e)
        {
            // A fixed 45-pixel height replaces the designer's item height of 19 for every row.
            e.ItemHeight = 45;
        }

        private void clbcIssues_ItemCheck(object sender, DevExpress.XtraEditors.Controls.ItemCheckEventArgs e)
        {

        }

        private void sbCredentialManager_Click(object sender, EventArgs e)
        {
            // Holds the map that is current before the credential form opens, so that its
            // CredentialsId and APIEndPointId can be written onto the map that is current after
            // InitializeApiControls.
            DataImportMapDefinition removeAll = this.DataSheetImportData.importMap;
            CredentialManagerForm.ShowForm();
            InitializeApiControls(this.DataSheetImportData.importMap);

            //Makes sure that the import map will not use any deleted properties
            this.DataSheetImportData.importMap.CredentialsId = removeAll.CredentialsId;
            this.DataSheetImportData.importMap.APIEndPointId = removeAll.APIEndPointId;
            // Both reloads run after the ids are restored, so they read the restored credential
            // and endpoint.
            LoadDataSourceTypeImports();
            LoadDataSourcePreview();
        }
    }
}
