/*
 * Builds the data-source side of the DataSheet importer form and keeps the column mapping in sync
 * with edits on the preview sheet. It finds every concrete data-source control in the assembly and
 * adds each one to the navigation pane. It also loads earlier import mappings from the server with
 * a retry prompt. On Shown, one blocking wait operation runs LoadDataSources,
 * LoadImportDefinitionData and TakeCareOfUnmappedColumns in that order, and LoadPreviousImports
 * runs afterwards. The handlers share form state: _dataSourceUserControls,
 * _currentMappingDefinition, _mappingIssues, _previousImportDefinitions, _autoUpdateData and
 * _updatingOutputSheet.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Text;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;

using DevExpress.Spreadsheet;

using DevExpress.XtraBars;
using DevExpress.XtraBars.Navigation;

using DevExpress.XtraEditors;

using DevExpress.XtraSpreadsheet;

using RenveFen.Client.Helpers;
using RenveFen.Client.Forms.Integration.DataSources;

using RenveFen.Data.DataIntegration;

using RenveFen.Tracer.Serilog;

using RenveFen.Utilities.WaitOperations;

namespace RenveFen.Client.Forms.Integration
{
    public partial class DataSheetImporter2 : RenveFen.Client.Forms.Base.AutoCloseBaseForm, IIntegrationDataObjectProvider
    {
        /// <summary>
        /// One static logger serves every instance; each method below traces entry, logs any
        /// exception and then rethrows it unchanged.
        /// </summary>
        private static readonly RenveFen.Tracer.Serilog.Adapters.LoggerAdapter DataSheetImporter2Tracer = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(DataSheetImporter2));

        #region Private Methods

        private void LoadDataSources()
        {
            DataSheetImporter2Tracer.TraceEnter();

            try
            {
                // Layout is suspended while pages are added and resumed with a forced layout at
                // the end, so the pane is arranged once rather than per page.
                navigationPaneSource.SuspendLayout();

                // Reflection picks every non-abstract type in the executing assembly that derives
                // from DataSourceUserControlBase; each one needs a public parameterless
                // constructor for Activator.CreateInstance below.
                var allSources = System.Reflection.Assembly.GetExecutingAssembly()
                                                            .GetTypes()
                                                            .Where(t => typeof(DataSourceUserControlBase).IsAssignableFrom(t) && !t.IsAbstract)
                                                            .ToList();

                foreach (var source in allSources)
                {
                    switch (source.Name)
                    {
                        // These two types are skipped by their short Name, so any type with the
                        // same short name in another namespace is skipped too.
                        case nameof(TextBasedDataSourceUserControlBase):
                        case nameof(TextFileDataSource):
                            continue;

                        default:
                            var sourceControl = Activator.CreateInstance(source) as DataSourceUserControlBase;

                            // A failed cast gives null, and null, empty or whitespace titles are
                            // treated alike, so such controls never get a page.
                            if (string.IsNullOrWhiteSpace(sourceControl?.Title)) continue;

                            // The list is appended to rather than replaced, so it keeps whatever
                            // entries it already held.
                            _dataSourceUserControls.Add(sourceControl);
                            break;
                    }
                }

                // Sorting by Title fixes the page order in the pane; for example, titles "Web" and
                // "Excel" show as Excel, then Web.
                _dataSourceUserControls = _dataSourceUserControls.OrderBy(x => x.Title).ToList();

                foreach (var dataSource in _dataSourceUserControls)
                {
                    NavigationPage page = new NavigationPage
                    {
                        Caption = dataSource.Title,
                        Image = dataSource.Icon
                    };

                    dataSource.Dock = DockStyle.Fill;
                    // Every hosted control reports parameter changes through this handler.
                    dataSource.ParametersUpdated += DataSourceUserControlParametersUpdated;

                    page.Controls.Add(dataSource);
                    // The page Tag holds the control's short type name, so a page can be matched
                    // to its source type without looking at its child control.
                    page.Tag = dataSource.GetType().Name;

                    navigationPaneSource.Pages.Add(page);
                }

                navigationPaneSource.ResumeLayout(true);
            }
            catch (Exception ex)
            {
                DataSheetImporter2Tracer.TraceException(ex, "$exception");

                throw;
            }
        }

        private void UpdateMappingFromSheet(object sender, SpreadsheetCellEventArgs e)
        {
            DataSheetImporter2Tracer.TraceEnter(new { sender, e });

            try
            {
                // The output sheet is rewritten by code while this flag is set, and those cell
                // changes must not feed back into the mapping.
                if (_updatingOutputSheet == true) return;

                // Only the zero-based row index 4, which is the fifth sheet row, is read as the
                // mapping row; edits to any other row leave the mapping alone.
                if (e.Cell.RowIndex != 4) return;

                // The issues are copied with ToList before removal, because removing from a
                // collection while enumerating it throws. Stale not-unique-key issues are cleared
                // even when the column check below returns early.
                _mappingIssues.ToList()
                            .Where(x => x is NotUniqueKeyMappingIssue)
                            .ToList()
                            .ForEach(x => _mappingIssues.Remove(x));

                // Columns to the right of the last definition column have no destination and are
                // ignored.
                if (e.Cell.ColumnIndex >= _currentMappingDefinition.IntegrationDefinition.Columns.Count) return;

                string columnName = e.Cell.Value.ToString();
                string destinationColumnName = _currentMappingDefinition.IntegrationDefinition.Columns[e.Cell.ColumnIndex].Name;

                // SingleOrDefault throws if two mappings target the same destination column, so
                // the mapping must hold at most one entry per destination.
                var mappedColumn = _currentMappingDefinition.MappedColumns.SingleOrDefault(x => x.MapsToSpreadSheetColumn.Equals(destinationColumnName));

                if (mappedColumn == null)
                {
                    // A destination column without a mapping gets a new entry that is marked for
                    // import and named after the value typed in the cell.
                    mappedColumn = new DataImportMappedColumn
                    {
                        DefinitionID = _currentMappingDefinition.IntegrationDefinitionID,
                        DoImport = true,
                        ColumnName = columnName,
                        MapsToSpreadSheetColumn = destinationColumnName
                    };

                    _currentMappingDefinition.MappedColumns.Add(mappedColumn);
                }
                else
                {
                    // An existing entry is pointed at the value now typed in the cell.
                    mappedColumn.MapsToSpreadSheetColumn = destinationColumnName;
                    mappedColumn.ColumnName = columnName;
                }

                // The preview grid is rebuilt after every accepted mapping edit, inside a blocking
                // wait operation.
                WaitOperationManager.Instance.StartBlockingWaitOperation(this, new IndeterminateWaitOperationTask("Updating DataSheet preview...", string.Empty),
                                                controller => UpdateOutputGrid());
            }
            catch (Exception ex)
            {
                DataSheetImporter2Tracer.TraceException(ex, "$exception");

                throw;
            }
        }

        private void navigationPaneSource_StateChanging(object sender, StateChangingEventArgs e)
        {
            DataSheetImporter2Tracer.TraceEnter(new { sender, e });

            try
            {
                // Every state change of the source pane is cancelled, so the pane stays in
                // whatever state it already has.
                e.Cancel = true;
            }
            catch (Exception ex)
            {
                DataSheetImporter2Tracer.TraceException(ex, "$exception");

                throw;
            }
        }

        private void PaintSourceHeader(string captionStr, Image imageRef)
        {
            DataSheetImporter2Tracer.TraceEnter(new { captionStr, imageRef });

            try
            {
            }
            catch (Exception ex)
            {
                DataSheetImporter2Tracer.TraceException(ex, "$exception");

                throw;
            }
        }

        private void bciAutomaticallyRefreshData_CheckedChanged(object sender, ItemClickEventArgs e)
        {
            DataSheetImporter2Tracer.TraceEnter(new { sender, e });

            try
            {
                // The flag is flipped instead of read from the item, and the check mark and button
                // caption are then set from it; for example, false becomes true and the caption
                // reads "Auto refreshing data...".
                _autoUpdateData = !_autoUpdateData;
                bciAutomaticallyRefreshData.Checked = _autoUpdateData;
                ddbRefreshData.Text = _autoUpdateData ? "Auto refreshing data..." : "Refresh data...";

            }
            catch (Exception ex)
            {
                DataSheetImporter2Tracer.TraceException(ex, "$exception");

                throw;
            }
        }

        private void DataSheetImporter_Shown(object sender, EventArgs e)
        {
            DataSheetImporter2Tracer.TraceEnter(new { sender, e });

            try
            {
                // The three loading steps share one blocking wait operation, and
                // TakeCareOfUnmappedColumns runs last so that it prunes the mapping after the
                // definition data is loaded.
                WaitOperationManager.Instance.StartBlockingWaitOperation(this, new IndeterminateWaitOperationTask("Initialising DataSheet import sources...", string.Empty),
                                controller =>
                                {
                                    LoadDataSources();
                                    LoadImportDefinitionData();
                                    TakeCareOfUnmappedColumns();

                                    bciAutomaticallyRefreshData.Checked = true;
                                });

                // Previous imports are loaded outside the wait operation, so a retry prompt from
                // that method is shown on its own.
                LoadPreviousImports();
            }
            catch (Exception ex)
            {
                DataSheetImporter2Tracer.TraceException(ex, "$exception");

                throw;
            }
        }

        private void TakeCareOfUnmappedColumns()
        {
            DataSheetImporter2Tracer.TraceEnter();

            try
            {
                // A mapped column is removed when its target name matches no column Name in the
                // integration definition; for example, with definition columns A and B, mappings
                // to A and C leave only A. The copy taken with ToList makes the removal safe
                // during iteration.
                _currentMappingDefinition.MappedColumns.Where(mppedColumn => !_currentMappingDefinition.IntegrationDefinition.Columns.Select(c => c.Name).Contains(mppedColumn.MapsToSpreadSheetColumn))
                    .ToList().ForEach(deleteMappedColumn => _currentMappingDefinition.MappedColumns.Remove(deleteMappedColumn));
            }
            catch (Exception ex)
            {
                DataSheetImporter2Tracer.TraceException(ex, "$exception");

                throw;
            }
        }

        private void LoadPreviousImports()
        {
            DataSheetImporter2Tracer.TraceEnter();

            try
            {
                // The list is cleared on every call, including each retry, so results never pile
                // up.
                _previousImportDefinitions.Clear();
                bool loadFailed = false;

                // Wait() blocks the calling thread until the server call finishes, and the inner
                // catch turns any failure, including a null result, into the loadFailed flag
                // instead of an AggregateException.
                Task.Factory.StartNew(() =>
                                          {
                                              try
                                              {
                                                  Utils.ServerPostCall<List<DataImportMapDefinition>>("DataImportMapping/GetAllImportDataMapping",
                                                                                                      _integrationDefinitionId).ForEach(import => _previousImportDefinitions.Add(import));
                                              }
                                              catch (Exception)
                                              {
                                                  loadFailed = true;
                                              }
                                          }).Wait();

                // OK retries the load by calling this method again; Cancel falls through and binds
                // the list as it stands, which is empty after a failure.
                if (loadFailed && XtraMessageBox.Show(
                                        "The previous imports could not load correctly. Click OK if you would like to try to load these again.",
                                        "Load Previous imports...",
                                        MessageBoxButtons.OKCancel,
                                        MessageBoxIcon.Warning) ==
                    DialogResult.OK)
                {
                    // Returning here skips the binding below, because the retry call has already
                    // bound the list.
                    LoadPreviousImports();
                    return;
                }

                luePreviousImports.Properties.DataSource = _previousImportDefinitions;
            }
            catch (Exception ex)
            {
                DataSheetImporter2Tracer.TraceException(ex, "$exception");

                throw;
            }
        }

        private void ddbRefreshData_Click(object sender, EventArgs e)
        {
            DataSheetImporter2Tracer.TraceEnter(new { sender, e });

            try
            {
                DataSourceUserControlBase currentDataSource = GetCurrentDataSourceUserControl();

                // The helper returns null when the selected page's first control is not a data
                // source; in that case the click does nothing.
                if (currentDataSource != null)
                {
                    UpdateDataSource(currentDataSource, true);
                }
            }
            catch (Exception ex)
            {
                DataSheetImporter2Tracer.TraceException(ex, "$exception");

                throw;
            }
        }

        private DataSourceUserControlBase GetCurrentDataSourceUserControl()
        {
            DataSheetImporter2Tracer.TraceEnter();

            DataSourceUserControlBase retVal;

            try
            {
                // A missing selected page or a page with no controls throws here, and the
                // exception is traced and rethrown to the caller.
                retVal = navigationPaneSource.SelectedPage.Controls[0] as DataSourceUserControlBase;
            }
            catch (Exception ex)
            {
                DataSheetImporter2Tracer.TraceException(ex, "$exception");

                throw;
            }
            DataSheetImporter2Tracer.TraceReturnValue(new { retVal });

            return retVal;
        }

        private void clbcIssues_MeasureItem(object sender, MeasureItemEventArgs e)
        {
            DataSheetImporter2Tracer.TraceEnter(new { sender, e });

            try
            {
                // Without issues the default item height is kept; otherwise e.Index is used
                // directly on _mappingIssues, so list items must match that list by position.
                if (_mappingIssues.Count == 0) return;

                var issueObject = _mappingIssues[e.Index];

                // Each of the three known issue types gets triple height, for example 16 becomes
                // 48, and any other type keeps the default height.
                switch (issueObject)
                {
                    case NotUniqueKeyMappingIssue notUniqueIssue:
                        e.ItemHeight *= 3;
                        break;

                    case UnmappedKeyIssue unmappedIssue:
                        e.ItemHeight *= 3;
                        break;

                    case RemovedRowIssue removedRowIssue:
                        e.ItemHeight *= 3;
                        break;
                }
            }
            catch (Exception ex)
            {
                DataSheetImporter2Tracer.TraceException(ex, "$exception");

                throw;
            }
        }

        #endregion //Private Methods
    }
}
