using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Spreadsheet;
using RenveFen.Client.Forms.Base;
using RenveFen.Client.Forms.Integration.DataSources;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Integration;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Data.DataIntegration;
using RenveFen.Utilities;
using RenveFen.Utilities.WaitOperations;

namespace RenveFen.Client.Forms.Integration
{
    /// <summary>
    /// The importer's state and constructor, which no other piece of this class holds: the sheet to import into,
    /// the integration definition, the tax year/period and user that the integration parameters resolve from, the
    /// latest source data and the preview/import of it through the mapping.
    /// </summary>
    public partial class DataSheetImporter2 : AutoCloseBaseForm, IIntegrationDataObjectProvider
    {
        #region Designer fields

        private System.ComponentModel.IContainer components = null;
        private System.Drawing.SizeF AutoScaleDimensions;
        private System.Drawing.Size ClientSize;
        private DevExpress.XtraSpreadsheet.SpreadsheetControl DataSheetPreviewBook;
        private System.Windows.Forms.Padding Margin;
        private DevExpress.XtraLayout.LayoutControlGroup PreviewPanelDevx;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarManager barManager1;
        private DevExpress.XtraBars.BarCheckItem bciAutomaticallyRefreshData;
        private DevExpress.Utils.Behaviors.BehaviorManager behaviorManager1;
        private System.Windows.Forms.Button btnViewDataImported;
        private DevExpress.XtraVerticalGrid.Rows.PGridOfficeCategoryRow category;
        private DevExpress.XtraVerticalGrid.Rows.PGridOfficeCategoryRow category1;
        private DevExpress.XtraEditors.CheckedListBoxControl clbcIssues;
        private System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private DevExpress.XtraEditors.DropDownButton ddbRefreshData;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem1;
        private System.Windows.Forms.ImageList imageListSmallIcons;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup1;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
        private System.Windows.Forms.Label lblVersion;
        private DevExpress.XtraLayout.LayoutControl lcRoot;
        private DevExpress.XtraLayout.LayoutControlGroup lcgDataSheetPreview;
        private DevExpress.XtraLayout.LayoutControlGroup lcgDataSourcePreview;
        private DevExpress.XtraLayout.LayoutControlGroup lcgImportDetails;
        private DevExpress.XtraLayout.LayoutControlGroup lcgSourceDetails;
        private DevExpress.XtraLayout.LayoutControlItem lciColumnProperties;
        private DevExpress.XtraLayout.LayoutControlItem lciCredentialManager;
        private DevExpress.XtraLayout.LayoutControlItem lciImportButton;
        private DevExpress.XtraLayout.LayoutControlItem lciIssues;
        private DevExpress.XtraLayout.LayoutControlItem lciLastRunValue;
        private DevExpress.XtraLayout.LayoutControlItem lciPreviousImports;
        private DevExpress.XtraLayout.LayoutControlItem lciRefresh;
        private DevExpress.XtraLayout.LayoutControlItem lciResultsLimit;
        private DevExpress.XtraLayout.LayoutControlItem lciSheetPreview;
        private DevExpress.XtraLayout.LayoutControlItem lciSource;
        private DevExpress.XtraLayout.LayoutControlItem lciSourcePreview;
        private DevExpress.XtraLayout.LayoutControlItem lciViewDataImported;
        private DevExpress.XtraEditors.LookUpEdit luePreviousImports;
        private DevExpress.XtraBars.Navigation.NavigationPane navigationPaneSource;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.OpenFileDialog openFileDialogExcel;
        private DevExpress.XtraBars.PopupMenu pmRefreshButton;
        private DevExpress.XtraVerticalGrid.PropertyGridControl propertyGridControl1;
        private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit repositoryItemTextEdit1;
        private DevExpress.XtraEditors.Repository.RepositoryItemComboBox ricbCultures;
        private DevExpress.XtraEditors.Repository.RepositoryItemComboBox ricbSourceColumns;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit riceDefaultBoolean;
        private DevExpress.XtraVerticalGrid.Rows.PGridTextEditorRow row;
        private DevExpress.XtraVerticalGrid.Rows.PGridTextEditorRow row1;
        private DevExpress.XtraVerticalGrid.Rows.PGridTextEditorRow row6;
        private DevExpress.XtraVerticalGrid.Rows.PGridTextEditorRow row7;
        private DevExpress.XtraEditors.SimpleButton sbCancel;
        private DevExpress.XtraEditors.SimpleButton sbCredentialManager;
        private DevExpress.XtraEditors.SimpleButton sbImport;
        private DevExpress.XtraEditors.SpinEdit seResultsLimit;
        private DevExpress.XtraLayout.SimpleLabelItem sliNewRowCount;
        private DevExpress.XtraLayout.SplitterItem splitterItem1;
        private DevExpress.XtraLayout.SplitterItem splitterItem2;

        #endregion

        #region State

        /// <summary>The data sheet of the workbook the import writes into.</summary>
        private readonly Worksheet _targetWorksheet;

        private readonly int _integrationDefinitionId;

        /// <summary>The integration definition as the server holds it now (the sheet's current design).</summary>
        private IntegrationDefinition _currentIntegrationDefinition;

        /// <summary>The mapping of source columns to the definition's columns, as loaded and as edited here.</summary>
        private DataImportMapDefinition _currentMappingDefinition;

        private List<string> _uniqueColumnNames = new List<string>();

        private List<DataSourceUserControlBase> _dataSourceUserControls = new List<DataSourceUserControlBase>();

        private readonly BindingList<MappingIssue> _mappingIssues = new BindingList<MappingIssue>();

        private readonly BindingList<DataImportMapDefinition> _previousImportDefinitions = new BindingList<DataImportMapDefinition>();

        /// <summary>Keys of rows the new data no longer holds that the user chose to keep.</summary>
        private readonly List<string> _deletedKeysToKeep = new List<string>();

        private List<IncomingDataRowParseError> _lastImportParseErrors = new List<IncomingDataRowParseError>();

        /// <summary>The rows the selected data source returned last.</summary>
        private DataTable _latestSourceData;

        private bool _autoUpdateData;

        /// <summary>Set while the form itself rewrites the preview sheet, so its cell changes are not taken as mapping edits.</summary>
        private bool _updatingOutputSheet;

        private int _previewResultsLimit = 100;

        #endregion

        /// <param name="targetWorksheet">The data sheet to import into.</param>
        /// <param name="integrationDefinitionId">The sheet's integration definition.</param>
        public DataSheetImporter2(Worksheet targetWorksheet, int integrationDefinitionId, TaxPeriod taxPeriod,
                                  TaxYearAndPeriodObject taxYearAndPeriod, TaxYear taxYear, User user)
        {
            InitializeComponent();

            _targetWorksheet = targetWorksheet;
            _integrationDefinitionId = integrationDefinitionId;
            DataObjects = new object[] { taxYear, taxPeriod, taxYearAndPeriod, user }.Where(x => x != null).ToArray();

            _currentIntegrationDefinition = Utils.ServerPostCall<DataImportMapDefinition>("DataImportMapping/GetImportDataMapping", integrationDefinitionId)?.IntegrationDefinition;

            // The designer sets the preview limit before its change handler is attached.
            _previewResultsLimit = (int)seResultsLimit.Value;
            clbcIssues.DataSource = _mappingIssues;
            DataSheetPreviewBook.CellValueChanged += UpdateMappingFromSheet;
        }

        /// <summary>
        /// The objects the data sources resolve integration parameters from: the tax year and period, the
        /// combined tax year/period object and the current user.
        /// </summary>
        public object[] DataObjects { get; }

        /// <summary>The table the last import wrote into the data sheet (read by the workbook after OK).</summary>
        public DataTable Table { get; private set; }

        /// <summary>How the last write into the data sheet ended.</summary>
        public WriteToTargetSheetOutcomes LastWriteToSheetOutcome { get; private set; }

        private void DataSourceUserControlParametersUpdated(object sender, DataSourceParametersUpdatedEventArgs e)
        {
            // Without automatic refresh a changed source waits for Refresh data.
            if (_autoUpdateData && sender is DataSourceUserControlBase dataSource)
                UpdateDataSource(dataSource, false);
        }

        /// <summary>
        /// Reads the source's data and remembers the source and its settings on the mapping, then rebuilds the
        /// previews. An incomplete source configuration reads nothing (and says so when asked by the user).
        /// </summary>
        private void UpdateDataSource(DataSourceUserControlBase dataSource, bool userRequested)
        {
            if (!dataSource.IsValidConfiguration())
            {
                if (userRequested)
                    MessageBox.Show(this, "The data source settings are not complete.", "Refresh data...", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            WaitOperationManager.Instance.StartBlockingWaitOperation(this, new IndeterminateWaitOperationTask("Reading source data...", string.Empty), controller =>
            {
                _latestSourceData = dataSource.GetData(controller);
                _currentMappingDefinition.DataSourceType = dataSource.GetType().Name;
                _currentMappingDefinition.Settings = dataSource.SaveSettings();
                dataGridView1.DataSource = _latestSourceData;
                UpdateOutgoingPreview(controller);
            });
        }

        /// <summary>Re-checks the mapping and rebuilds the preview of the data sheet.</summary>
        private void UpdateOutgoingPreview(WaitOperationManager.BlockingWaitOperationController controller)
        {
            UpdateMappingIssues();
            UpdateOutputGrid();
        }

        /// <summary>
        /// Draws the data sheet's design in the preview and writes up to the results limit of the merged rows into
        /// it, with the row of source-column choices above the data; rows the new data drops are listed as issues.
        /// </summary>
        private void UpdateOutputGrid()
        {
            _updatingOutputSheet = true;
            try
            {
                var preview = DataSheetPreviewBook.ActiveWorksheet;
                IntegrationDefinitionUtils.DrawSheetFromIntegrationDefinition(IntegrationDefinitionUtils.DrawingModes.PreviewMode, preview, _currentMappingDefinition.IntegrationDefinition);

                var mergeResult = MergeWithPreviousImport();
                IntegrationDefinitionUtils.ImportDataIntoDesignedWorksheet2(_currentMappingDefinition, preview, mergeResult, out _, _previewResultsLimit, true, IntegrationDefinitionUtils.DrawingModes.PreviewMode);

                // Removed-row issues are rebuilt from this merge, keeping the user's keep/drop choices.
                RemoveMappingIssuesOfType<RemovedRowIssue>();
                foreach (var row in mergeResult.DeletedItems)
                {
                    var key = GetRowKey(row);
                    _mappingIssues.Add(new RemovedRowIssue(key, _deletedKeysToKeep.Contains(key)));
                }

                AddMappingOptionsToSheet();
                lblVersion.Text = $"v{_currentMappingDefinition.MapVersion}";
            }
            finally
            {
                _updatingOutputSheet = false;
            }
        }

        /// <summary>
        /// The source rows through the mapping, merged by unique key with the rows of the previous import: rows
        /// the new data no longer holds are dropped unless their key is kept.
        /// </summary>
        private OrderedListMergeResult<DataRow> MergeWithPreviousImport()
        {
            var incomingTable = _latestSourceData == null ? new DataTable() : _currentMappingDefinition.GetMappedDataTableFromBytes(_latestSourceData.GetBytes());
            var previousBytes = _currentMappingDefinition.PreviousVersionDataTableBytes;
            var previousTable = previousBytes == null || previousBytes.Length == 0 ? new DataTable() : previousBytes.GetTable();

            return OrderedListMerger.Merge<DataRow, string>(
                previousTable.Rows.Cast<DataRow>(),
                incomingTable.Rows.Cast<DataRow>(),
                _deletedKeysToKeep,
                GetRowKey,
                (items, getKey) => items.OrderBy(getKey, new NaturalComparer()));
        }

        private string GetRowKey(DataRow row)
        {
            var keyColumn = _currentMappingDefinition.IntegrationDefinition.UniqueIdentifierIntegrationColumn?.Name;
            return keyColumn != null && row.Table.Columns.Contains(keyColumn) ? row[keyColumn].ToString() : row[0].ToString();
        }

        /// <summary>
        /// Writes the merged rows into the workbook's data sheet and returns the mapped source table (null, with
        /// the outcome Failed_Other, when the write fails; the user has been told why).
        /// </summary>
        private static DataTable WriteToOutgoingSheet(DataSheetImporter2 importer, Worksheet targetWorksheet, DataImportMapDefinition mappingDefinition,
                                                      WaitOperationManager.BlockingWaitOperationController controller,
                                                      ref List<IncomingDataRowParseError> parseErrors, out WriteToTargetSheetOutcomes outcome)
        {
            parseErrors = new List<IncomingDataRowParseError>();
            try
            {
                var mergeResult = importer.MergeWithPreviousImport();
                IntegrationDefinitionUtils.DrawSheetFromIntegrationDefinition(IntegrationDefinitionUtils.DrawingModes.RunMode, targetWorksheet, mappingDefinition.IntegrationDefinition);
                IntegrationDefinitionUtils.ImportDataIntoDesignedWorksheet2(mappingDefinition, targetWorksheet, mergeResult, out _);

                var table = importer._latestSourceData == null ? new DataTable() : mappingDefinition.GetMappedDataTableFromBytes(importer._latestSourceData.GetBytes());
                importer.Table = table;
                outcome = WriteToTargetSheetOutcomes.Success;
                return table;
            }
            catch (Exception e)
            {
                controller.ShowMessageBox(
                    "An error occurred trying to import the data to the worksheet in the workbook.  Please check the selected options and try again." +
                    Environment.NewLine + Environment.NewLine + " The error was: " + e.Message,
                    "Error importing data to workbook", MessageBoxButtons.OK, MessageBoxIcon.Error);
                outcome = WriteToTargetSheetOutcomes.Failed_Other;
                return null;
            }
        }
    }
}
