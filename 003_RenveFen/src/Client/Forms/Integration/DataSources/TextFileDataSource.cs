/*
 * Lets the user pick a delimited text file on disk and turns its contents into a DataTable through
 * the shared text parsing of the base class. Each option control's event handler copies its value
 * into the matching base property and raises the parameters-updated event, so the base always
 * parses with what the controls show. SaveSettings serialises those base properties to JSON, and
 * LoadSettings sets the controls back from JSON, which lets their change handlers refill the base
 * properties.
 */
using DevExpress.XtraEditors;
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Newtonsoft.Json;
using RenveFen.Client.Properties;
using RenveFen.Utilities.WaitOperations;

namespace RenveFen.Client.Forms.Integration.DataSources
{
    public partial class TextFileDataSource : TextBasedDataSourceUserControlBase
    {
        public TextFileDataSource()
        {
            InitializeComponent();
        }

        public override string DataSourceSummaryTitle
        {
            get
            {
                const string noFileMessage = "No file selected";
                // Only an empty or whitespace label counts as no file; any other label text is
                // shown as the path.
                string message = "[CSV File] - " + (string.IsNullOrWhiteSpace(this.csvFilePath.Text) ? noFileMessage : this.csvFilePath.Text) + ".";
                return message;
            }
        }

        public override Image Icon
        {
            get { return Resources.textfile; }
        }

        public override string Title
        {
            get { return "Text File (CSV)"; }
        }

        public override DataTable GetData(WaitOperationManager.BlockingWaitOperationController waitOperationController)
        {
            if (string.IsNullOrWhiteSpace(this.csvFilePath.Text))
                return null;

            // The whole file is read into memory in one go, and all delimiter, skip-row and header
            // handling happens inside ProcessTextDataRows.
            string csvContent = File.ReadAllText(this.csvFilePath.Text);

            return this.ProcessTextDataRows(csvContent);            
        }

        private void btnSourceTextFileSelectFile_Click(object sender, EventArgs e)
        {
            try
            {
                openFileDialog1.FileName = "";

                // The label's placeholder text starts with "(", so this test tells a real earlier
                // path, whose folder is reused, apart from the first selection, which opens in the
                // user's Personal folder.
                if (csvFilePath.Text != null && !csvFilePath.Text.StartsWith("("))
                {
                    openFileDialog1.InitialDirectory = Path.GetDirectoryName(csvFilePath.Text);
                }
                else
                {
                    openFileDialog1.InitialDirectory =  Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                }

                openFileDialog1.Filter = "CSV files (*.csv)|*.csv|All files (*.*)|*.*";

                // Show the dialog
                if (openFileDialog1.ShowDialog() == DialogResult.OK)
                {
                    // Update the UI with the selected file path
                    csvFilePath.Text = openFileDialog1.FileName;
                    // The delimiter is refreshed here as well, so a newly chosen file uses
                    // whatever the drop-down shows even if its selection never changed. Only the
                    // first character of the mapped text is kept.
                    this.FieldDelimiter = GetDelimiterFromListText(this.FileDelimiterDropDown.Text)[0];

                    this.OnRaiseParametersUpdated(new DataSourceParametersUpdatedEventArgs());
                }
            }
            catch (Exception error)
            {
                // Launch the error helper
                Program.HandleError(error, Program.Severity.Medium, null);
            }
        }

        private void FileDelimiterDropDown_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.FieldDelimiter = GetDelimiterFromListText(this.FileDelimiterDropDown.Text)[0];
            this.OnRaiseParametersUpdated(new DataSourceParametersUpdatedEventArgs());
        }

        public override void LoadSettings(string settings)
        {
            // Null settings text or a JSON null gives a null object, which is swapped for
            // defaults: no filename, zero rows skipped and no header row.
            FileDataSourceSettings settingsObject = JsonConvert.DeserializeObject<FileDataSourceSettings>(settings);

            if ((settingsObject == null)) settingsObject = new FileDataSourceSettings();

            if (!string.IsNullOrEmpty(settingsObject.Filename))
            {
                this.csvFilePath.Text = settingsObject.Filename;
            }
            if (!string.IsNullOrEmpty(settingsObject.Filename))
            {
                // Assigning SelectedItem fires SelectedIndexChanged when the selection moves, and
                // that handler is what sets FieldDelimiter; the drop-down is left as it was when
                // no filename was saved.
                this.FileDelimiterDropDown.SelectedItem = GetListTextFromDelimiter(settingsObject.Delimiter.ToString());
            }

            // These assignments fire the change handlers only when the value really changes, and
            // those handlers update RowsToSkip and FirstRowIsHeaders.
            this.spinEditSkipXFirstRows.Value = settingsObject.SkipRows;
            this.chkFileHasHeadersOption.Checked = settingsObject.FirstRowIsHeaders;
        }

        public override string SaveSettings()
        {
            // Values come from the base properties, not from the controls, so they match what
            // GetData parses with.
            string settings = JsonConvert.SerializeObject(new FileDataSourceSettings
                {
                    Filename = this.csvFilePath.Text,
                    Delimiter = this.FieldDelimiter,
                    SkipRows = this.RowsToSkip,
                    FirstRowIsHeaders = this.FirstRowIsHeaders
                });

            return settings;
        }

        public class FileDataSourceSettings
        {
            public string Filename { get; set; }
            public char Delimiter { get; set; }
            public int SkipRows { get; set; }
            public bool FirstRowIsHeaders { get; set; }
        }

        private void spinEditSkipXFirstRows_EditValueChanged(object sender, EventArgs e)
        {
            // The spin editor holds a decimal, so it is cast to the int row count the base class
            // uses.
            this.RowsToSkip = (int)this.spinEditSkipXFirstRows.Value;
            this.OnRaiseParametersUpdated(new DataSourceParametersUpdatedEventArgs());
        }

        private void chkFileHasHeadersOption_CheckedChanged(object sender, EventArgs e)
        {
            this.FirstRowIsHeaders = chkFileHasHeadersOption.Checked;
            this.OnRaiseParametersUpdated(new DataSourceParametersUpdatedEventArgs());
        }
    }
}
