using System;
using System.Data;
using System.Windows.Forms;
using DevExpress.Spreadsheet;
using DevExpress.XtraSpreadsheet;

namespace RenveFen.Client.Forms.Integration.DataSources
{
    /// <summary>
    /// Opens the workbook at <see cref="WorkbookPath"/> and lets the user select the range to import. On OK the
    /// selection becomes <see cref="Result"/>: its first row gives the column names, the remaining rows the data.
    /// </summary>
    public class DataSourceMapperWorkbookImportUtil : Form
    {
        private readonly SpreadsheetControl _spreadsheet = new SpreadsheetControl();
        private readonly Label _selectionLabel = new Label();
        private readonly Button _okButton = new Button();
        private readonly Button _cancelButton = new Button();
        private readonly string _initialWorksheetName;
        private readonly string _initialRange;
        private bool _loaded;

        /// <param name="workbookPath">The workbook to open.</param>
        /// <param name="worksheetName">The worksheet shown first (null: the workbook's active sheet).</param>
        /// <param name="rangeReference">The range selected first (null: the sheet's current selection).</param>
        public DataSourceMapperWorkbookImportUtil(string workbookPath, string worksheetName, string rangeReference)
        {
            WorkbookPath = workbookPath;
            _initialWorksheetName = worksheetName;
            _initialRange = rangeReference;

            Text = "Select the range to import";
            StartPosition = FormStartPosition.CenterParent;
            Width = 900;
            Height = 600;

            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            _okButton.Text = "OK";
            _okButton.Click += (s, e) => Confirm();
            _cancelButton.Text = "Cancel";
            _cancelButton.DialogResult = DialogResult.Cancel;
            _selectionLabel.AutoSize = true;
            _selectionLabel.Padding = new Padding(0, 8, 0, 0);
            buttons.Controls.Add(_cancelButton);
            buttons.Controls.Add(_okButton);
            buttons.Controls.Add(_selectionLabel);

            _spreadsheet.Dock = DockStyle.Fill;
            _spreadsheet.ReadOnly = true;
            _spreadsheet.SelectionChanged += (s, e) => _selectionLabel.Text = _spreadsheet.Selection?.GetReferenceA1(ReferenceElement.IncludeSheetName);
            Controls.Add(_spreadsheet);
            Controls.Add(buttons);
            AcceptButton = _okButton;
            CancelButton = _cancelButton;
        }

        public string WorkbookPath { get; }

        /// <summary>The selected range as a table; null until a range is confirmed.</summary>
        public DataTable Result { get; private set; }

        /// <summary>The confirmed range for display, e.g. "Sheet1!A1:D20".</summary>
        public string SelectedRangeDescription { get; private set; }

        /// <summary>The confirmed range as an absolute reference with its sheet, e.g. "Sheet1!$A$1:$D$20".</summary>
        public string SelectedRangeAbsoluteReference { get; private set; }

        /// <summary>Forgets the confirmed range, so a cancelled dialog leaves no result of its own.</summary>
        public void ResetSelection()
        {
            Result = null;
            SelectedRangeDescription = null;
            SelectedRangeAbsoluteReference = null;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (_loaded) return;
            _loaded = true;
            _spreadsheet.LoadDocument(WorkbookPath);
            if (!string.IsNullOrEmpty(_initialWorksheetName))
                _spreadsheet.Document.Worksheets.ActiveWorksheet = _spreadsheet.Document.Worksheets[_initialWorksheetName];
            if (!string.IsNullOrEmpty(_initialRange))
                _spreadsheet.ActiveWorksheet.Selection = _spreadsheet.ActiveWorksheet.Range[_initialRange];
        }

        private void Confirm()
        {
            var range = _spreadsheet.Selection;
            if (range == null || range.RowCount < 1)
            {
                MessageBox.Show(this, "Select the range to import, with the column names in its first row.", Text);
                return;
            }

            var table = new DataTable(range.Worksheet.Name);
            for (var column = 0; column < range.ColumnCount; column++)
            {
                var name = range[0, column].Value.ToString();
                if (string.IsNullOrWhiteSpace(name)) name = "Column" + (column + 1);
                var unique = name;
                for (var n = 2; table.Columns.Contains(unique); n++) unique = name + n;
                table.Columns.Add(unique, typeof(object));
            }
            for (var row = 1; row < range.RowCount; row++)
            {
                var values = new object[range.ColumnCount];
                for (var column = 0; column < range.ColumnCount; column++)
                {
                    var value = range[row, column].Value;
                    values[column] = value.IsEmpty ? DBNull.Value : value.ToObject();
                }
                table.Rows.Add(values);
            }

            Result = table;
            SelectedRangeDescription = range.GetReferenceA1(ReferenceElement.IncludeSheetName);
            SelectedRangeAbsoluteReference = range.GetReferenceA1(ReferenceElement.IncludeSheetName | ReferenceElement.RowAbsolute | ReferenceElement.ColumnAbsolute);
            DialogResult = DialogResult.OK;
        }
    }
}
