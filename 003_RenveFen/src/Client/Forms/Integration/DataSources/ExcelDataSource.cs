/*
 * Lets the user pick an Excel or CSV file and a range within it, and exposes the table chosen in
 * the range dialog as this data source's data. Choosing a file creates a new
 * DataSourceMapperWorkbookImportUtil and opens it at once through SelectRange; the reselect button
 * reopens that same dialog. The chosen DataTable is cached in _lastSelectedResult, which both
 * GetData and IsValidConfiguration read, so the configuration is valid only after a range dialog
 * closes with OK. Settings round-trip as JSON of ExcelDataSourceSettings.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Newtonsoft.Json;
using RenveFen.Framework;
using RenveFen.Utilities.WaitOperations;

namespace RenveFen.Client.Forms.Integration.DataSources
{
    public partial class ExcelDataSource : DataSourceUserControlBase
    {
        public override string DataSourceSummaryTitle
        {
            get
            {
                // The fallback text appears only when the label is blank or whitespace; otherwise
                // the label's current text, prompt or path, is shown.
                var displayText = $"[EXCEL] - {(String.IsNullOrWhiteSpace(excelFilePath.Text) ? "No file or range selected" : excelFilePath.Text)}.";
                return displayText;
            }
        }

        public override string Title => "Excel/CSV File";
        public override Image Icon => Properties.Resources.excel;

        /// <summary>
        /// Null until a range dialog closes with OK, and reset to null whenever a new file is
        /// picked.
        /// </summary>
        DataTable _lastSelectedResult = null;

        public override DataTable GetData(WaitOperationManager.BlockingWaitOperationController waitOperationController)
        {
            // Returns the cached table without re-reading the file; null if no range has been
            // confirmed.
            return _lastSelectedResult;
        }

        public override bool IsValidConfiguration()
        {
            return _lastSelectedResult != null;
        }

        public class ExcelDataSourceSettings
        {
            public String Filename { get; set; }
            public String SelectedRange { get; set; }
        }
        
        DataSourceMapperWorkbookImportUtil _selectionDialog;
        /// <summary>
        /// Raw JSON from LoadSettings, handed back unchanged by SaveSettings while no file has been
        /// picked in this session.
        /// </summary>
        string _loadedSettings;

        public ExcelDataSource()
        {
            InitializeComponent();
        }

        private void sbSelectExcelFile_Click(object sender, EventArgs e)
        {
            openFileDialogExcel.FileName = "";
            // Label texts beginning with "Select" or "Click" are prompts, not paths, so the dialog
            // opens in the Personal folder instead.
            if (!String.IsNullOrWhiteSpace(excelFilePath.Text)
                && !excelFilePath.Text.StartsWith("Select")
                && !excelFilePath.Text.StartsWith("Click"))
                openFileDialogExcel.InitialDirectory = Path.GetDirectoryName(excelFilePath.Text);
            else
                openFileDialogExcel.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

            openFileDialogExcel.Filter =
                "Excel files (*.xls, *.xlsx, *.xlsm)|*.xls;*.xlsx;*.xlsm|CSV files (*.csv)|*.csv|All files (*.*)|*.*";

            if (openFileDialogExcel.ShowDialog(this) == DialogResult.OK)
            {
                excelFilePath.Text = openFileDialogExcel.FileName;
                _selectionDialog = new DataSourceMapperWorkbookImportUtil(openFileDialogExcel.FileName, null, null);
                _lastSelectedResult = null;
                // Reselect is enabled only once a util exists, since SelectRange dereferences
                // _selectionDialog.
                sbReselectRange.Enabled = true;
                SelectRange();
            }
        }

        private void sbReselectRange_Click(object sender, EventArgs e)
        {
            SelectRange();
        }

        private void SelectRange()
        {
            // If the dialog is cancelled, the cached table and range label keep their previous
            // values, which are null and unchanged right after a new file is chosen.
            _selectionDialog.ResetSelection();

            if (_selectionDialog.ShowDialog(this) == DialogResult.OK)
            {
                _lastSelectedResult = _selectionDialog.Result;
                lcSelectedRange.Text = _selectionDialog.SelectedRangeDescription;
                OnRaiseParametersUpdated(new DataSourceParametersUpdatedEventArgs());
            }
        }


        public override void LoadSettings(string settings)
        {
            _loadedSettings = settings;
            // File.Exists returns false for a null Filename, so the label is left as it is.
            // _selectionDialog stays null here, so GetData returns null until a file is picked
            // again.
            var deserializeObject = JsonConvert.DeserializeObject<ExcelDataSourceSettings>(settings);
            if(File.Exists(deserializeObject.Filename))
            {
                excelFilePath.Text = deserializeObject.Filename;
            }
        }

        public override string SaveSettings()
        {
            // Reads from the selection dialog when a file has been selected in this session;
            // otherwise the previously loaded settings are kept.
            if (_selectionDialog == null)
                return _loadedSettings ?? JsonConvert.SerializeObject(new ExcelDataSourceSettings());
            var excelDataSourceSettings = JsonConvert.SerializeObject(new ExcelDataSourceSettings
            {
                Filename = _selectionDialog.WorkbookPath,
                SelectedRange = _selectionDialog.SelectedRangeAbsoluteReference
            });
            return excelDataSourceSettings;
        }
    }
}
