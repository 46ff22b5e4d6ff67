/*
 * Drives the import form from startup to writing results into the target worksheet. When the form
 * is shown, it loads the sources and the import definition under a blocking wait, drops mappings
 * whose target column is no longer in the sheet format, builds the preview, and then fetches
 * previous imports from the server. WriteToTargetSheet re-queries the mapped data, adds any new
 * mapping issues, and writes a header plus data block at the definition's start address. It then
 * formats each column and stamps a details cell. State shared across methods:
 * _currentImportDefinition, _targetWorksheet, _mappingIssues and _previousImportDefinitions.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.Spreadsheet;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking2010;
using DevExpress.XtraBars.Navigation;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.DXErrorProvider;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraSpreadsheet;
using FluentDateTime;
using MoreLinq;
using Syroot.KnownFolders;
using RenveFen.Data.DataIntegration;
using RenveFen.Forms.Integration.DataSources;
using RenveFen.Helpers;
using RenveFen.Tracer.Enums;
using RenveFen.Tracer.LogTracing;
using RenveFen.UserControls.Base;
using RenveFen.Utilities;

namespace RenveFen.Forms.Integration
{
    public partial class DataSheetImporter2 : AutoCloseBaseForm, IIntegrationDataObjectProvider
    {
        private void PaintSourceHeader(string captionStr, Image imageRef)
        {

        }

        private void bciAutomaticallyRefreshData_CheckedChanged(object sender, ItemClickEventArgs e)
        {
            // Flips the flag rather than reading the item's own state, then pushes the flag back
            // to the check item and the button caption so all three agree.
            _autoUpdateData = !_autoUpdateData;
            bciAutomaticallyRefreshData.Checked = _autoUpdateData;
            ddbRefreshData.Text = _autoUpdateData ? "Auto refreshing data..." : "Refresh data...";
        }

        private void DataSheetImporter_Shown(object sender, EventArgs e)
        {
            WaitOperationManager.Instance.StartBlockingWaitOperation(this,
                new IndeterminateWaitOperationTask("Initialising DataSheet import sources...", string.Empty),
                controller =>
                {
                    // Sources and the definition load before pruning, so pruning compares against
                    // the columns of the current format.
                    LoadDataSources();
                    LoadImportDefinitionData();

                    // Pruning runs before the preview, so the preview never uses a mapping whose
                    // sheet column is gone.
                    TakeCareOfUnmappedColumns();

                    UpdateOutgoingPreview(controller);

                    bciAutomaticallyRefreshData.Checked = true;
                });

            // Runs outside the wait operation and may show its own retry prompt.
            LoadPreviousImports();
        }

        private void TakeCareOfUnmappedColumns()
        {
            // If the mappings target A, B and X but the format has only A and B, the mapping to X
            // is removed. ToList copies the matches first, so Remove does not change the
            // collection while it is being enumerated.
            _currentImportDefinition.MappedColumns
                .Where(mppedColumn => !_currentImportDefinition.IntegrationDefinition.Columns
                    .Select(c => c.Name) //the columns laoded in current format
                    .Contains(mppedColumn.MapsToSpreadSheetColumn)) //if it's definite in mapped column but not in worksheet delete it
                .ToList()
                .ForEach(deleteMappedColumn => _currentImportDefinition.MappedColumns.Remove(deleteMappedColumn));
        }

        private void LoadPreviousImports()
        {
            // Clearing first keeps a retry from adding the same definitions twice.
            _previousImportDefinitions.Clear();
            bool loadFailed = false;

            // Wait blocks the calling thread until the server call finishes. Any exception is
            // turned into the loadFailed flag instead of being thrown.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    Utils.ServerPostCall<List<DataImportMapDefinition>>("DataImportMapping/GetAllImportDataMapping",
                            _integrationDefinitionId)
                        .ForEach(import => _previousImportDefinitions.Add(import));
                }
                catch (Exception e)
                {
                    loadFailed = true;
                }
            }).Wait();

            // When the user chooses OK this calls itself again on the UI thread, and the retry
            // binds the lookup.
            if (loadFailed && XtraMessageBox.Show("The previous imports could not load correctly. Click OK if you would like to try to load these again.", "Load Previous imports...",
                    MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) == DialogResult.OK)
            {
                LoadPreviousImports();
                return;
            }

            // Reached after a successful load, or after Cancel, in which case the lookup binds
            // whatever was added, possibly nothing.
            luePreviousImports.Properties.DataSource = _previousImportDefinitions;
        }

        private void ddbRefreshData_Click(object sender, EventArgs e)
        {
           // The as cast yields null when the selected page's first control is not a data source
           // control, and the caller checks for that.
           var currentSource = GetCurrentDataSourceUserControl();

           if (currentSource != null)
            UpdateDataSource(currentSource, true);
        }

         private DataSourceUserControlBase GetCurrentDataSourceUserControl()
        {
            return navigationPaneSource.SelectedPage.Controls[0] as DataSourceUserControlBase;
     
        }

        private void clbcIssues_MeasureItem(object sender, MeasureItemEventArgs e)
        {
            // With no issues, any index would fall outside _mappingIssues, so the default height
            // is kept.
            if (_mappingIssues.Count == 0) return;

            var issue = _mappingIssues[e.Index];

            // These three issue kinds get three times the normal height. Any other kind keeps the
            // default.
            switch (issue)
            {
                case NotUniqueKeyMappingIssue _:
                    e.ItemHeight *= 3;
                    break;
                case UnmappedKeyIssue _:
                    e.ItemHeight *= 3;
                    break;
                case RemovedRowIssue _:
                    e.ItemHeight *= 3;
                    break;
            }
        }

        private void seResultsLimit_EditValueChanged(object sender, EventArgs e)
        {
            WaitOperationManager.Instance.StartBlockingWaitOperation(this,
                new IndeterminateWaitOperationTask("Updating DataSheet preview...", string.Empty),
                controller =>
                {
                    // The limit is stored before the rebuild so the new preview uses it.
                    _previewResultsLimit = (int)seResultsLimit.Value;
                    UpdateOutgoingPreview(controller);
                });
        }

        private void clbcIssues_ItemChecking(object sender, ItemCheckingEventArgs e)
        {
            if (_mappingIssues.Count == 0) return;

            var issue = _mappingIssues[e.Index];

            // Key issues are locked in their current check state. Other kinds, such as removed
            // rows, can still be toggled.
            if (issue is UnmappedKeyIssue || issue is NotUniqueKeyMappingIssue)
                e.Cancel = true;
        }

        private DataTable WriteToTargetSheet()
        {
            var operationTask = new MeasuredWaitOperationTask("Preparing data...", string.Empty, 100, 10);

            // The result is re-queried without the preview limit, so every row is written to the
            // sheet.
            return WaitOperationManager.Instance.StartBlockingWaitOperation(this, operationTask, cntroller =>
            {
                //get results again

                var resultsDt =
                    Converter.ToDataTable(_currentImportDefinition.MappedColumns, operationTask, int.MaxValue,
                        out var uniqueKeyIssues);

                //update mapping issues
                var mappingIssues = _currentImportDefinition.GetMappingIssues(resultsDt);
                // New issues are appended to the existing list, which is not cleared here.
                _mappingIssues.AddRange(mappingIssues);

                operationTask.ReportProgress(40);
                var data = new List<object[]>();
                // Row 0 holds the column names and the data rows follow, so the whole block can be
                // written in one call.
                data.Add(resultsDt.Columns.Cast<DataColumn>().Select(c => (object)c.ColumnName).ToArray());
                data.AddRange(resultsDt.ToRecordsetArray());

                //set up cell range
                operationTask.ReportProgress(41);

                var topLeftCell =
                    _targetWorksheet.Cells[_currentImportDefinition.IntegrationDefinition.DataStartingAddress];
                // The range covers the header row plus every data row, and ends at the last
                // column. With data starting at B2, 3 rows in data and 2 columns, it
                // spans B2:C4.
                var newDataRange = _targetWorksheet.Range[
                    $"{topLeftCell.GetReferenceA1()}:{_targetWorksheet.Cells[topLeftCell.RowIndex + Math.Max(0, data.Count - 1), topLeftCell.ColumnIndex + Math.Max(0, (data.Count > 0 ? data[0].Length : 0) - 1)].GetReferenceA1()}"];

                //clear workheet none destructive - don't clear formulas
                operationTask.ReportProgress(50);
                // The range to keep or clear is passed in, so the clear can take into account
                // where the new block will land.
                ClearDataSheetHelper.SmartWorksheetClear(_targetWorksheet, newDataRange);

                //write formatted data rows
                operationTask.ReportProgress(70);
                // Writes the header and all rows as one block starting at the top-left cell.
                topLeftCell.SetValue(data);
                // When there is at least one column, rowOffset skips the header row so number
                // formats apply only to data cells.
                int rowOffset = data[0].Length == 0 ? 0 : 1, colOffset = 0;
                foreach (var col in resultsDt.Columns.Cast<DataColumn>())
                {
                    // Progress moves from 70 to 90 across the columns. With 4 columns, ordinal 0
                    // reports 75 and ordinal 3 reports 90. Math.Max prevents division by zero when
                    // there are no columns.
                    operationTask.ReportProgress(70 + ((int)col.Ordinal + 1) * 20 / Math.Max(1, resultsDt.Columns.Count));
                    // Matches the mapping by its target sheet column name. With no match, or an
                    // empty format, the column's cells keep their existing number format.
                    var format = _currentImportDefinition.MappedColumns?.FirstOrDefault(c => c.MapsToSpreadSheetColumn == col.ColumnName)
                        ?.GetFormattedString() ?? string.Empty;
                    if (!string.IsNullOrEmpty(format))
                        _targetWorksheet
                            .Range[
                                $"{_targetWorksheet.Cells[topLeftCell.RowIndex + rowOffset, topLeftCell.ColumnIndex + colOffset].GetReferenceA1()}:{_targetWorksheet.Cells[topLeftCell.RowIndex + rowOffset + resultsDt.Rows.Count, topLeftCell.ColumnIndex + colOffset].GetReferenceA1()}"].NumberFormat
                            = format;

                    colOffset++;
                }

                //write data details cell anyway at the end..ignore any errors thrown here
                try
                {
                    // Any failure here is swallowed so the data already written is still returned.
                    UpdateSheetDetailsCell();
                }
                catch (Exception e)
                {
                }

                operationTask.ReportProgress(100);
                return resultsDt;
            });
        }

        private void UpdateSheetDetailsCell()
        {
            // Reads the saved mapping from the server to get the last import date, source type and
            // user.
            var mappedDefinition = Utils.ServerPostCall<DataImportMapDefinition>("DataImportMapping/GetImportDataMapping",
                _currentImportDefinition.IntegrationDefinition.ID);

            // The details area is merged from its start address to its end address, and the text
            // is set on the first cell.
            _targetWorksheet
                .Range[
                    $"{_currentImportDefinition.IntegrationDefinition.SheetDetailsLocalAddress}:{_currentImportDefinition.IntegrationDefinition.SheetDetaulsLocalAddressEnd}"]
                .Merge();

            var detailsCell = _targetWorksheet.Cells[_currentImportDefinition.IntegrationDefinition.SheetDetailsLocalAddress];

            // If mappedDefinition is null, each placeholder formats as empty. The date shows the
            // weekday, the date, 24-hour time and the UTC offset hour.
            detailsCell.Value = string.Format("Data last imported on {0:dddd, d MMMM yyyy HH:mm:ssz} via {1} by {2}"
                , mappedDefinition?.LastImportDate.ToLocalTime(), mappedDefinition?.DataSourceType, mappedDefinition?.LastImportRunBy);

            IntegrationDefinitionUtils.ItalicCell(detailsCell);
        }

        private void sbCancel_Click(object sender, EventArgs e)
        {
            // Sets the Cancel result before closing, so a caller of ShowDialog sees Cancel.
            DialogResult = DialogResult.Cancel;
            Close();
        }
    }
}
