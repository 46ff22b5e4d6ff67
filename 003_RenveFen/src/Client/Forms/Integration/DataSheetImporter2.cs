/*
 * Loads a saved import mapping from the server, reconciles it with the current integration
 * definition, and shows it as a row of drop-down mapping cells in the preview workbook.
 * LoadImportDefinitionData fills _currentMappingDefinition inside a blocking wait operation. It
 * also restores the chosen data source page and its settings. AddMappingOptionsToSheet,
 * UpdateMappingIssues and SaveImportDefinition all read or write that field, so they depend on it
 * having been loaded. Problems found while building the mapping row are collected in
 * _mappingIssues, which both AddMappingOptionsToSheet and UpdateMappingIssues read and change.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data.Filtering;
using DevExpress.Spreadsheet;
using DevExpress.Utils;
using DevExpress.XtraBars.Navigation;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraSpreadsheet;
using DevExpress.XtraSpreadsheet.Services;
using RenveFen.Client.Forms.Base;
using RenveFen.Client.Forms.Integration.DataSources;
using RenveFen.Data.DataIntegration;
using RenveFen.Utilities;
using RenveFen.Client.Helpers;
using RenveFen.Data;
using RenveFen.Utilities.Extensions;
using RenveFen.Utilities.WaitOperations;
using CellRange = DevExpress.Spreadsheet.CellRange;

namespace RenveFen.Client.Forms.Integration
{
    public partial class DataSheetImporter2 : AutoCloseBaseForm, IIntegrationDataObjectProvider
    {
        /// <summary>
        /// Keeps a single unmapped-key issue in step with the mapping. When every unique key column
        /// name matches some mapped column's MapsToSpreadSheetColumn, the first UnmappedKeyIssue is
        /// removed. Otherwise one is added only if none is present, so this method never adds a
        /// duplicate. An empty key list makes All true, which takes the removal branch.
        /// </summary>
        [TracedDIAttribute("Framework")]
        private void UpdateMappingIssues()
        {
            // Remove any unmapped keys if found.
            if (_currentMappingDefinition.IntegrationDefinition.
                GetUniqueKeyColumnNames().
                ToList().
                All(x => _currentMappingDefinition.MappedColumns.Any(c => c.MapsToSpreadSheetColumn == x)))
            {
                var unmappedKeysFound = _mappingIssues.OfType<UnmappedKeyIssue>().FirstOrDefault();
                this._mappingIssues.Remove(unmappedKeysFound);
            }
            else
            {
                if (!_mappingIssues.Any(x => x is UnmappedKeyIssue))
                {
                    _mappingIssues.Add(new UnmappedKeyIssue());
                }
            }
        }
        [TracedDIAttribute("Framework")]
        private void AddMappingOptionsToSheet()
        {
            // The mapping row is built only when the grid is bound to a DataTable; for any other
            // data source the method does nothing.
            if (dataGridView1.DataSource is DataTable)
            {
                // The used range of the "ColumnSourceValidation" sheet supplies the drop-down's
                // allowed values and is also the list that IsColumnMappable checks against. That
                // sheet must exist, or GetUsedRange is called on null.
                var importHelperSheet = DataSheetPreviewBook.Document.Worksheets.SingleOrDefault(x => x.Name == "ColumnSourceValidation").GetUsedRange();
                var dataSetHelper = ValueObject.FromRange(importHelperSheet);

                // Inserting at row index 4 shifts the existing preview content down, so the
                // mapping cells written at row 4 below form their own row.
                DataSheetPreviewBook.ActiveWorksheet.Rows.Insert(4);

                // Serves as the worksheet column index, so sheet columns line up with integration
                // column positions. For example, columns [type A, X, Y] put X's drop-down in
                // column 1 and Y's in column 2.
                int numberOfColumnsBeforeMapOptions = 0;
                ricbCultures.Items.AddRange(CultureInfo.GetCultures(CultureTypes.AllCultures));
                ricbSourceColumns.Items.Clear();
                foreach (var integrationColumn in this._currentMappingDefinition.IntegrationDefinition.Columns)
                {
                    if (integrationColumn.Type == IntegrationColumnType.A || integrationColumn.Type == IntegrationColumnType.B
                        || integrationColumn.Type == IntegrationColumnType.C || integrationColumn.Type == IntegrationColumnType.D
                        || integrationColumn.Type == IntegrationColumnType.E)
                    {
                        // Columns of types A to E still take up a sheet column, but they get no
                        // drop-down and no entry in ricbSourceColumns.
                        numberOfColumnsBeforeMapOptions++;
                        continue;
                    }

                    ricbSourceColumns.Items.Add(integrationColumn.Name);
                    DataSheetPreviewBook.ActiveWorksheet.DataValidations.Add(DataSheetPreviewBook.ActiveWorksheet[4, numberOfColumnsBeforeMapOptions], DataValidationType.List, dataSetHelper);

                    (DataSheetPreviewBook.ActiveWorksheet[4, numberOfColumnsBeforeMapOptions]).FillColor = ColorUtils.FlatBarBackColor;
                    DataSheetPreviewBook.ActiveWorksheet[4, numberOfColumnsBeforeMapOptions].Borders.SetOutsideBorders(Color.Black, BorderLineStyle.Thin);
                    // SingleOrDefault throws if two mapped columns target the same integration
                    // column name.
                    var mappedColumn = this._currentMappingDefinition.MappedColumns.SingleOrDefault(m => m.MapsToSpreadSheetColumn == integrationColumn.Name);
                    if (mappedColumn != null && !string.IsNullOrWhiteSpace(mappedColumn.ColumnName))
                    {
                        // When a saved mapping names a source column that is not in the helper
                        // list, the cell stays empty and is tinted salmon. An issue is recorded at
                        // most once per column name.
                        if (!IsColumnMappable(mappedColumn, importHelperSheet))
                        {
                            // Add an UnmappableColumn issue if there isn't already one for this column.
                            if (!_mappingIssues.Any(x => x is MappedColumnRemovedIssue && ((MappedColumnRemovedIssue)x).ColumnName == mappedColumn.MapsToSpreadSheetColumn))
                            {
                                _mappingIssues.Add(new MappedColumnRemovedIssue(mappedColumn.MapsToSpreadSheetColumn));
                            }
                            DataSheetPreviewBook.ActiveWorksheet[4, numberOfColumnsBeforeMapOptions].FillColor = Color.LightSalmon;
                        }
                        else
                        {
                            ((CellRange)DataSheetPreviewBook.ActiveWorksheet[4, numberOfColumnsBeforeMapOptions]).Value = mappedColumn.ColumnName;
                        }

                        // While any unmapped-key issue exists, every cell with a saved mapping is
                        // tinted salmon, not only the cells for key columns.
                        if (_mappingIssues.Any(x => x is UnmappedKeyIssue))
                        {
                            ((CellRange)DataSheetPreviewBook.ActiveWorksheet[4, numberOfColumnsBeforeMapOptions]).FillColor = Color.LightSalmon;
                        }
                    }

                    // Column width is clamped to the range 500 to 5000, so a width of 300 becomes
                    // 500 and a width of 6000 becomes 5000.
                    if (DataSheetPreviewBook.ActiveWorksheet.Columns[numberOfColumnsBeforeMapOptions].Width < 500)
                    {
                        DataSheetPreviewBook.ActiveWorksheet.Columns[numberOfColumnsBeforeMapOptions].Width = 500;
                    }

                    if (DataSheetPreviewBook.ActiveWorksheet.Columns[numberOfColumnsBeforeMapOptions].Width > 5000)
                    {
                        DataSheetPreviewBook.ActiveWorksheet.Columns[numberOfColumnsBeforeMapOptions].Width = 5000;
                    }

                    numberOfColumnsBeforeMapOptions++;
                }
            }
        }

        /// <summary>
        /// Returns true when some helper cell has the value type that CellValueForEquals gives for
        /// the mapped column's Type, and its text matches ColumnName ignoring case. A match on text
        /// alone is not enough.
        /// </summary>
        [TracedDIAttribute("Framework")]
        private bool IsColumnMappable(DataImportMappedColumn mappedColumn, CellRange validMappableColumns)
        {
            var isColumnMappable = validMappableColumns.ToList().Any(c => c.Value.Type == ImportHelpersConfiguration.CellValueForEquals[mappedColumn.Type] && c.Value.ToString().Equals(mappedColumn.ColumnName, StringComparison.OrdinalIgnoreCase));
            return isColumnMappable;
        }

        /// <summary>
        /// Only stamps the in-memory definition with the UTC time and the current user's name; this
        /// method sends nothing anywhere.
        /// </summary>
        [TracedDIAttribute("Framework")]
        private void SaveImportDefinition()
        {
            this._currentMappingDefinition.LastImportDate = DateTime.UtcNow;
            this._currentMappingDefinition.LastImportRunBy = Program.CurrentUser.FullName;
        }

        /// <summary>
        /// Returns the reference held in _currentMappingDefinition, so callers see, and can change,
        /// the same object this form uses.
        /// </summary>
        [TracedDI("Framework")]
        public DataImportMapDefinition GetThisImportsRunMappingDefinition()
        {
            var mappingDefinition = (_currentMappingDefinition);

            return mappingDefinition;
        }
        [TracedDIAttribute("Framework")]
        private void LoadImportDefinitionData()
        {
            // Everything inside the lambda runs under the blocking wait operation. Warnings go
            // through the supplied controller rather than directly to a message box.
            WaitOperationManager.Instance.StartBlockingWaitOperation(this, new IndeterminateWaitOperationTask("Saving DataSheet information...", string.Empty), (controller) =>
            {
                _currentMappingDefinition = Utils.ServerPostCall<DataImportMapDefinition>("DataImportMapping/GetImportDataMapping", _integrationDefinitionId);

                // A MapVersion of 0 marks a mapping that has never been saved, so the current user
                // is recorded as its creator.
                if (_currentMappingDefinition.MapVersion == 0)
                {
                    _currentMappingDefinition.CreateBy = Program.CurrentUser.FullName;
                }

                if (_currentMappingDefinition.IntegrationDefinition != null)
                {
                    // This handles a case where we changed integration definitions.
                    var missingColumns = new List<string>();
                    // Matches each saved column to the current definition by name. Names with no
                    // match are collected. Matched columns inherit the saved SourceColumn, which
                    // carries the earlier source choice forward.
                    foreach (var integrationColumn in _currentMappingDefinition.IntegrationDefinition.Columns)
                    {
                        var currentColumn = this._currentIntegrationDefinition.Columns.
                            FirstOrDefault(c => c.Name == integrationColumn.Name);

                        if (currentColumn == null)
                        {
                            missingColumns.Add(integrationColumn.Name);
                            continue;
                        }

                        var mappedToColumn = this._currentMappingDefinition.MappedColumns.FirstOrDefault(m => m.MapsToSpreadSheetColumn == integrationColumn.Name);
                        if (mappedToColumn != null)
                        {
                            mappedToColumn.MapsToSpreadSheetColumn = currentColumn.Name;
                        }

                        currentColumn.SourceColumn = integrationColumn.SourceColumn;
                    }

                    if (missingColumns.Count > 0)
                    {
                        // Missing columns are only written to the console; the user is not told,
                        // and loading carries on.
                        Console.WriteLine("Missing Integration Definition Columns From Previous Import!");
                    }
                }

                // Somehow the mapping definition munged the integration columns order. Have to set this here.
                this._currentMappingDefinition.IntegrationDefinition = this._currentIntegrationDefinition;

                // Computed after the current integration definition has been assigned, so the
                // cached key names come from the current definition and not from the saved one.
                this._uniqueColumnNames = _currentMappingDefinition.IntegrationDefinition.GetUniqueKeyColumnNames().ToList();

                // Removes duplicate columns by UniqueID and keeps the first occurrence in its
                // original order. For example, ids 1, 2, 1 become 1, 2.
                var fixedColumns = this._currentMappingDefinition.IntegrationDefinition.Columns.
                    GroupBy(p => p.UniqueID).
                    Select(x => x.FirstOrDefault()).ToList();
                _currentMappingDefinition.IntegrationDefinition.Columns
                    = fixedColumns;

                Text = $"Import Data Into Data sheet: {_currentMappingDefinition.Name}";

                lblVersion.Text = $"v{_currentMappingDefinition.MapVersion}";

                if (!string.IsNullOrWhiteSpace(_currentMappingDefinition.DataSourceType))
                {
                    // Single throws unless exactly one page has a Tag whose text equals the stored
                    // DataSourceType.
                    navigationPaneSource.SelectedPage = navigationPaneSource.Pages.Single(x => x.Tag.ToString() == _currentMappingDefinition.DataSourceType) as NavigationPage;

                    var dataSourceUC = GetCurrentDataSourceUserControl();
                    // If the settings cannot be loaded, a warning is shown and loading continues
                    // with whatever the control already holds.
                    try
                    {
                        dataSourceUC.LoadSettings(_currentMappingDefinition.Settings);
                    }
                    catch
                    {
                        controller.ShowMessageBox("The data source settings could not be loaded correctly.  Please check in case any options have changed.", "Load data source Settings...", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }

                // The active preview sheet takes the sheet name from the integration definition.
                this.DataSheetPreviewBook.ActiveWorksheet.Name = this._currentMappingDefinition.IntegrationDefinition.SheetName;
            });
        }

        /// <summary>
        /// Shows the data from the import selected in the lookup in a modal dialog. The stored
        /// DataTableBytes are turned back into a table first. Nothing happens when no row is
        /// selected or the row is not a DataImportMapDefinition.
        /// </summary>
        [TracedDIAttribute("Framework")]
        private void ViewDataImported_Click(object sender, EventArgs e)
        {
            var mappingDefinition = luePreviousImports.GetSelectedDataRow() as DataImportMapDefinition;

            if (mappingDefinition != null)
            {
                var dataImportedTableViewForm = new PreviousDataImportTable();
                dataImportedTableViewForm.SourceData = mappingDefinition.DataTableBytes.GetTable();
                dataImportedTableViewForm.ShowDialog();
            }
        }
    }
}
