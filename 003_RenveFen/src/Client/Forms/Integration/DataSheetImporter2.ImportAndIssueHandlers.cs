/*
 * Handles the import dialog's user actions: the preview row limit, the mapping-issue checklist,
 * and the Import and Cancel buttons. On Import, sbImport_Click checks the mapping and source data,
 * then calls WriteToTargetSheet. That method runs WriteToOutgoingSheet inside a blocking wait
 * operation and leaves its outcome in LastWriteToSheetOutcome and its row errors in
 * _lastImportParseErrors. The click handler reads both to decide whether to save and close or to
 * report errors. The checklist items line up by index with _mappingIssues. Checking a removed-row
 * issue adds its key to _deletedKeysToKeep, and each check change rebuilds the preview under a
 * wait operation.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DevExpress.Spreadsheet;
using DevExpress.XtraEditors;
using RenveFen.Client.Forms.Base;
using RenveFen.Client.Helpers;
using RenveFen.Data.DataIntegration;
using RenveFen.Utilities;
using RenveFen.Utilities.WaitOperations;
using DevExpress.XtraDiagram.Designer.Native;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraRichEdit.Model;
using EnumsNET;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Forms.Integration
{
    public partial class DataSheetImporter2 : AutoCloseBaseForm, IIntegrationDataObjectProvider
    {
        private void seResultsLimit_EditValueChanged(object sender, EventArgs e)
        {
            WaitOperationManager.Instance.StartBlockingWaitOperation(
                this,
                new IndeterminateWaitOperationTask("Updating DataSheet preview...", string.Empty), controller =>
                {
                    // The spin edit's value is truncated to an int and stored before the rebuild,
                    // so UpdateOutgoingPreview reads the new row limit.
                    _previewResultsLimit = (int)seResultsLimit.Value;
                    UpdateOutgoingPreview(controller);
                });
        }

        private void clbcIssues_ItemChecking(object sender, ItemCheckingEventArgs e)
        {
            // With no issues listed, no check change is cancelled.
            if (_mappingIssues.Count <= 0)
            {
            }
            else
            {
                // e.Index is used directly as an index into _mappingIssues, so the list items must
                // be in the same order as that list.
                var issue = _mappingIssues[e.Index];
                // Unmapped and non-unique key issues cannot be toggled. Only other issue types,
                // such as removed rows, react to checking.
                if (issue is UnmappedKeyIssue || issue is NotUniqueKeyMappingIssue)
                    e.Cancel = true;
            }
        }

        private DataTable WriteToTargetSheet()
        {
            var operationTask = new MeasuredWaitOperationTask("Preparing data...",string.Empty,100,10);
            var dt = WaitOperationManager.Instance.StartBlockingWaitOperation(this, operationTask, op => 
            {
                // The parse errors are passed by ref so that sbImport_Click can list this run's
                // failures after the wait operation ends.
                var result = WriteToOutgoingSheet(this, _targetWorksheet, _currentMappingDefinition, op,
                    ref _lastImportParseErrors, out var writeOutcome);
                // The lambda can return only the table, so the outcome is kept in
                // LastWriteToSheetOutcome for the caller to inspect.
                LastWriteToSheetOutcome = writeOutcome;
                return result;
            });
            return dt;
        }

        /// <summary>
        /// Writes the import details 
        /// </summary>
        private void UpdateSheetDetailsCell_OLD()
        {
            // Fetches the map definition from the server by the integration definition's ID
            // instead of taking it from the caller.
            var importMapDefinition = RenveFen.Client.Helpers.Utils.ServerPostCall<DataImportMapDefinition>("DataImportMapping/GetImportDataMapping", _currentMappingDefinition.IntegrationDefinition.ID);


            // Merges the cells from the start address to the end address so the details text spans
            // that block.
            _targetWorksheet
                .Range[string.Concat(_currentMappingDefinition.IntegrationDefinition.SheetDetailsLocalAddress, ":",
                    _currentMappingDefinition.IntegrationDefinition.SheetDetaulsLocalAddressEnd)].Merge();
            var cell = _targetWorksheet.Cells[_currentMappingDefinition.IntegrationDefinition.SheetDetailsLocalAddress];

            // When the fetched definition is null, each null-conditional argument is null and
            // string.Format renders it as empty text.
            cell.Value = string.Format("Data last imported on {0:dddd, d MMMM yyyy HH:mm:ssz} via {1} by {2}",
                importMapDefinition?.LastImportDate.ToLocalTime(),
                importMapDefinition?.DataSourceType,
                importMapDefinition?.LastImportRunBy);

            IntegrationDefinitionUtils.ItalicCell(cell);
        }

        /// <summary>
        /// Writes the same merged, italic details cell as UpdateSheetDetailsCell_OLD, but from a
        /// definition supplied by the caller, with no server call.
        /// </summary>
        private void UpdateSheetDetailsCell(DataImportMapDefinition importMapDefinition)
        {
            _targetWorksheet
                .Range[string.Concat(_currentMappingDefinition.IntegrationDefinition.SheetDetailsLocalAddress, ":",
                    _currentMappingDefinition.IntegrationDefinition.SheetDetaulsLocalAddressEnd)].Merge();
            var cell = _targetWorksheet.Cells[_currentMappingDefinition.IntegrationDefinition.SheetDetailsLocalAddress];

            cell.Value = string.Format("Data last imported on {0:dddd, d MMMM yyyy HH:mm:ssz} via {1} by {2}",
                importMapDefinition?.LastImportDate.ToLocalTime(),
                importMapDefinition?.DataSourceType,
                importMapDefinition?.LastImportRunBy);

            IntegrationDefinitionUtils.ItalicCell(cell);
        }

        private void sbCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void sbImport_Click(object sender, EventArgs e)
        {

            // Without at least one mapped column, the import stops at a warning and nothing is
            // written.
            if (_currentMappingDefinition.MappedColumns.Count == 0)
            {
                MessageBox.Show("You must select your column mapping first.", "Save Failed",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else
            {
                // A null or empty source table still goes through the write, which clears the
                // sheet's existing rows, so the user must confirm first.
                if (_latestSourceData == null || _latestSourceData.Rows.Count == 0)
                {
                    if (XtraMessageBox.Show(
                            "There is no data to import.  If you continue, all the existing rows in your data sheet will be removed.  Are you sure you want to do this?",
                            "Import and save...", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
                    {
                        return;
                    }
                }

                var importedDataTable = WriteToTargetSheet();

                // The outcome decides the path. Success with a table commits and closes. Success
                // with a null table shows a generic error. Failed_Invalid_Data lists the bad rows.
                // Any other outcome leaves the dialog open with no message.
                if (LastWriteToSheetOutcome is WriteToTargetSheetOutcomes.Success && importedDataTable != null)
                {
                    // The imported table is serialised onto the definition before
                    // SaveImportDefinition is called, and the same definition then feeds the
                    // details cell.
                    _currentMappingDefinition.DataTableBytes =
                        DataTableHelpers.GetBytes(importedDataTable);
                    this.DialogResult = DialogResult.OK;
                    SaveImportDefinition();
                    UpdateSheetDetailsCell(_currentMappingDefinition);
                    this.Close();
                }
                else if (LastWriteToSheetOutcome is WriteToTargetSheetOutcomes.Success)
                {
                    MessageBox.Show("There was an unknown error importing the data. No data was returned. Please check your source data.");
                }
                else if (LastWriteToSheetOutcome is WriteToTargetSheetOutcomes.Failed_Invalid_Data)
                {

                    string failedImportMessage = "The following source data could not be imported.\n\n";
                    failedImportMessage = 
                        failedImportMessage + 
                        "A total of " + 
                        _lastImportParseErrors.Count +
                        " rows have invalid data:\n";

                    // Caps the listed errors at ten. After the tenth row is appended, errorsShown
                    // is 10, which is greater than 9, so "(more)" is added and the loop stops. The
                    // header still reports the full error count.
                    var errorsShown = 0;

                    foreach(var errorRow in _lastImportParseErrors)
                    {
                        failedImportMessage = 
                            failedImportMessage + 
                            "Row [" + errorRow.rowID + "] " +
                            errorRow.columnName + " " +
                            errorRow.errorDescription + "\n";

                        errorsShown = errorsShown + 1;

                        if (errorsShown > 9)
                        {
                            failedImportMessage = failedImportMessage + "(more) \n";
                            break;
                        }
                    }

                    MessageBox.Show(failedImportMessage,"Failed to import data:", MessageBoxButtons.OK,MessageBoxIcon.Warning);
                }
            }
        }

        /// <summary>
        /// Matches the exact runtime type, so issues of types derived from T are kept. ToList takes
        /// a snapshot so that removing items does not alter the sequence being enumerated.
        /// </summary>
        private void RemoveMappingIssuesOfType<T>() where T : MappingIssue
        {
            foreach (var item in _mappingIssues.Where(x => x.GetType() == typeof(T)).ToList())
            {
                _mappingIssues.Remove(item);
            }
        }
		
        private void clbcIssues_ItemCheck(object sender, DevExpress.XtraEditors.Controls.ItemCheckEventArgs e)
        {
            if (_mappingIssues.Count <= 0) return;
            // Only removed-row issues change _deletedKeysToKeep. A checked issue keeps its key, an
            // unchecked one drops it, and an indeterminate state changes nothing.
            if (_mappingIssues[e.Index] is RemovedRowIssue issue)
            {
                switch (e.State)
                {
                    case CheckState.Checked:
                        _deletedKeysToKeep.Add(issue.KeyValue);
                        break;
                    case CheckState.Unchecked:
                        _deletedKeysToKeep.Remove(issue.KeyValue);
                        break;
                    case CheckState.Indeterminate:
                    default:
                        break;
                }
            }

            // The preview is rebuilt after every check change, whatever the issue type, so it
            // reflects the current set of kept keys.
            WaitOperationManager.Instance.StartBlockingWaitOperation(
                this,
                new IndeterminateWaitOperationTask("Updating DataSheet preview...", string.Empty),
                UpdateOutgoingPreview);
        }

        private void clbcIssues_CustomItemTemplate(object sender, CustomItemTemplateEventArgs e)
        {
            // Picks the list item template by issue type. Single throws if the named template is
            // missing or appears more than once. Other issue types keep the default template.
            switch (_mappingIssues[e.Index])
            {
                case RemovedRowIssue:
                    e.Template = e.Templates.Single(x => x.Name == "DeletedRow");
                    break;
                case UnmappedKeyIssue:
                    e.Template = e.Templates.Single(x => x.Name == "UnmappedKey");
                    break;
                case NotUniqueKeyMappingIssue:
                    e.Template = e.Templates.Single(x => x.Name == "NotUniqueKey");
                    break;
                default:
                    break;
            }
        }

        private void luePreviousImports_EditValueChanged(object sender, EventArgs e)
        {

        }
    }
}
