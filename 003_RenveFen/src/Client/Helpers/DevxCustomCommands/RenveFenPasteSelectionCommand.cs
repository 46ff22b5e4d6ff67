using DevExpress.Spreadsheet;
using DevExpress.Utils;
using DevExpress.Utils.Commands;
using DevExpress.XtraSpreadsheet;
using DevExpress.XtraSpreadsheet.Commands;
using DevExpress.XtraSpreadsheet.Services;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Windows.Forms;
using RenveFen.Tracer.Serilog.Adapters;
using static RenveFen.Client.Helpers.GridView.OneClickEditDataGridView;

namespace RenveFen.Client.Helpers.DevxCustomCommands
{
    /// <summary>
    /// RenveFen Paste Selection
    /// Responsibilities:
    /// 1) Paste RenveFen clipboard data (JSON) into spreadsheet using cell [row][col] mapping
    /// 2) Respect worksheet protection (do not overwrite locked cells)
    /// 3) For any other paste source: execute base DevExpress paste, then convert text numerics to numeric
    /// 
    /// Note:
    /// "Preserve number format type" means: the pasted VALUE takes on the target cell's formatting/type.
    /// Example: paste "0.12345" into a Percent cell => displays "12.35%" (typed as percent).
    /// No manual percent/unit logic is needed: Excel-like type coercion happens once, when you set Value into the cell.
    /// </summary>
    public sealed class RenveFenPasteSelectionCommand : PasteSelectionClipboardCommand
    {
        /// <summary>
        /// Logger for this command.
        /// </summary>
        private static readonly LoggerAdapter _trace = LogManagerAdapter.GetLogger(typeof(RenveFenPasteSelectionCommand));

        /// <summary>
        /// Clipboard format name whose presence selects the custom record-based paste over the base
        /// paste.
        /// </summary>
        private readonly string _customFormat;

        private bool _preserveNumberFormat = true;
        public bool PreserveNumberFormat
        {
            get
            {
                return _preserveNumberFormat;
            }
            set
            {
                _preserveNumberFormat = value;
            }
        }

        /// <summary>
        /// Constructor also hardwires custom format paste, otherwise WSPaste events must be turned off and on again
        /// </summary>
        public RenveFenPasteSelectionCommand(SpreadsheetControl control, string customFormat)
            : base(control)
        {
            _customFormat = customFormat;
        }

        public override void ForceExecute(ICommandUIState state)
        {
            // Custom records win over any other clipboard content; the base paste and
            // text-to-number conversion run only when no usable records are found.
            if (TryGetRenveFenClipboardRecords(_customFormat, out var records))
            {
                PasteRenveFenNumbers(records);
                return;
            }

            base.ForceExecute(state);
            ConvertSelectionTextNumbersToNumeric();
        }

        private void PasteRenveFenNumbers(List<RenveFenClipboardFormatRecord> records)
        {
            // Record offsets are relative to the top-left cell of the current selection. Example:
            // selection starting at row 4, column 2 with a record at [1][3] writes to row 5,
            // column 5.
            var worksheet = Control.Document.Worksheets.ActiveWorksheet;
            var selection = worksheet?.Selection;
            if (selection == null)
                return;

            // An empty record list changes nothing and skips BeginUpdate/EndUpdate.
            if (records == null || records.Count == 0)
                return;

            // Batches all cell writes into one update so the control redraws once; EndUpdate sits
            // in finally so a failed write never leaves the control frozen.
            Control.BeginUpdate();
            try
            {
                foreach (var record in records)
                {
                    var absoluteRowIndex = selection.TopRowIndex + record.Row;
                    var absoluteColumnIndex = selection.LeftColumnIndex + record.Column;

                    var destinationCell = worksheet.Cells[absoluteRowIndex, absoluteColumnIndex];

                    // paste into locked protected cells is not allowed
                    if (worksheet.IsProtected && destinationCell.Protection.Locked)
                        continue;

                    // Paste through CellValue to target's typed value
                    // Excel-like coercion happens when you assign the value into a typed cell
                    if (!record.Value.HasValue)
                    {
                        // A record without a numeric value pastes its CellItem instead.
                        destinationCell.Value = record.CellItem;
                    }
                    else
                    {
                        // The numeric value is cast to double because cell values hold doubles;
                        // the cell's existing number format then decides how it displays.
                        destinationCell.Value = (double)record.Value.Value;
                    }
                }
            }
            finally
            {
                Control.EndUpdate();
            }
        }

        /// <summary>
        /// convert text numbers to numerics in the current selection only
        /// </summary>
        private void ConvertSelectionTextNumbersToNumeric()
        {
            // Runs after the base paste, so the selection is the pasted area.
            var worksheet = Control.Document.Worksheets.ActiveWorksheet;
            var selection = worksheet?.Selection;
            if (selection == null)
                return;

            Control.BeginUpdate();
            try
            {
                foreach (var cell in selection)
                {
                    // Locked cells on a protected sheet keep their pasted text rather than being
                    // rewritten.
                    if (worksheet.IsProtected && cell.Protection.Locked)
                        continue;

                    if (!cell.Value.IsText)
                        continue;

                    var value = cell.Value.TextValue;
                    // Blank or whitespace-only text stays as text instead of becoming a number.
                    if (string.IsNullOrWhiteSpace(value))
                        continue;

                    // NumberStyles.Any with the current culture accepts thousands separators,
                    // currency symbols, signs and parentheses. Example: "(1,234.50)" in an en-US
                    // culture becomes -1234.5. Text that fails to parse stays text.
                    if (decimal.TryParse(
                            value,
                            System.Globalization.NumberStyles.Any,
                            System.Globalization.CultureInfo.CurrentCulture,
                            out var parsedValue))
                    {
                        // Only text that parses as a number is replaced, so ordinary words in the
                        // pasted area are left alone.
                        cell.Value = (double)parsedValue;
                    }
                }
            }
            finally
            {
                Control.EndUpdate();
            }
        }

        private static bool TryGetRenveFenClipboardRecords(string customFormat, out List<RenveFenClipboardFormatRecord> records)
        {
            records = null;

            IDataObject dataObject;
            try
            {
                // Clipboard access can throw when another process holds the clipboard; any failure
                // here falls back to the normal paste.
                dataObject = Clipboard.GetDataObject();
            }
            catch
            {
                return false;
            }

            if (dataObject == null || !dataObject.GetDataPresent(customFormat))
                return false;

            object raw;
            try
            {
                // Reading the data can also throw even after GetDataPresent reports the format;
                // this is treated as "no custom data".
                raw = dataObject.GetData(customFormat);
            }
            catch
            {
                return false;
            }

            // Only string payloads are accepted; any other object type falls back to the normal
            // paste.
            var json = raw as string;
            if (string.IsNullOrWhiteSpace(json))
                return false;

            try
            {
                records = JsonConvert.DeserializeObject<List<RenveFenClipboardFormatRecord>>(json);
                // Returns true only for a non-empty list, so a JSON "[]" or "null" falls back to
                // the normal paste.
                return records != null && records.Count > 0;
            }
            catch
            {
                return false;
            }
        }
    }
}
