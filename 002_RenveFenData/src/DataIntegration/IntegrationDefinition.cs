/*
 * Describes how one sheet of a workbook is integrated: its columns, its settings, fixed cell
 * addresses for the reconciliation area, and a formula that subtracts the current total from the
 * target total. A row's unique key is built from the columns whose IsPartOfUniqueKey flag is set,
 * which SetUniqueIdColumns rewrites. Each key column's 1-based Sequence gives its zero-based index
 * on the sheet. The same key columns are read from spreadsheet rows, whole worksheets, DataRow
 * objects and grid rows, and the values are joined with no separator. With no flagged column, the
 * key methods yield empty lists or empty keys.
 */
using DevExpress.Spreadsheet;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using RenveFen.Tracer.Serilog.Adapters;
namespace RenveFen.Data.DataIntegration
{
    public class IntegrationDefinition
    {
        private int _id;
        private DateTime _effectiveDate;
        private int _workBookID;
        private string _sheetName;
        private List<IntegrationColumn> _columns;
        private IntegrationColumn _uniqueIdentifierIntegrationColumn;
        private IntegrationColumn _reconColumn;
        /// <summary>
        /// New definitions start active.
        /// </summary>
        private bool _active = true;
        private bool _isReconSheet;
        private IntegrationDefinitionSettings _settings;

        /// <summary>
        /// Until it is set, the current total address is the literal "0", so ReconDifferenceFormula
        /// then subtracts zero from the target total.
        /// </summary>
        private string _reconCurrentTotalLocalAddress = "0";

        public IntegrationDefinition()
        {
            using (_logger.TraceInLower())
            {
                Columns = new List<IntegrationColumn>();
                EffectiveDate = DateTime.UtcNow;
                Settings = new IntegrationDefinitionSettings();
            }
        }
        /// <summary>
        /// Chaining to the parameterless constructor first gives Columns, EffectiveDate and
        /// Settings their defaults, before the workbook ID and sheet name are set.
        /// </summary>
        public IntegrationDefinition(int workbookID) : this()
        {
            using (_logger.TraceIn($"{nameof(workbookID)}:{workbookID}"))
            {
                WorkBookID = workbookID;
                //The default sheet name for new definitions is 'New Datasheet'.
                SheetName = "New Datasheet";
            }
        }

        #region - Properties -
        private static LoggerAdapter _logger = LogManagerAdapter.GetLogger(typeof(IntegrationDefinition));

        public int ID { get => _id; set => _id = value; }

        public DateTime EffectiveDate { get => _effectiveDate; set => _effectiveDate = value; }

        public int WorkBookID { get => _workBookID; set => _workBookID = value; }

        [MaxLength(200)]
        public string SheetName { get => _sheetName; set => _sheetName = value; }

        public List<IntegrationColumn> Columns { get => _columns; set => _columns = value; }

        /// <summary>
        /// Both filters build a new list on each read, so adding to or removing from the result
        /// leaves Columns unchanged.
        /// </summary>
        public List<IntegrationColumn> UserEditableColumns => Columns.Where(c => c.UserEditable).ToList();
        public List<IntegrationColumn> ImportDataColumns => Columns.Where(c => c.DataColumn).ToList();

        public IntegrationColumn UniqueIdentifierIntegrationColumn 
        { 
            get => _uniqueIdentifierIntegrationColumn; 
            set => _uniqueIdentifierIntegrationColumn = value; 
        }
        public IntegrationColumn ReconColumn { get => _reconColumn; set => _reconColumn = value; }

        public bool Active { get => _active; set => _active = value; }
        public bool IsReconSheet
        {
            get => _isReconSheet;
            set => _isReconSheet = value;
        }

        /// <summary>
        /// Built by string concatenation, so a null Settings or a null target address adds nothing:
        /// with Settings null and the default current address, the formula is "=-0".
        /// </summary>
        public string ReconDifferenceFormula => "=" + Settings?.ReconTargetTotalLocalAddress + "-" + ReconCurrentTotalLocalAddress;
        public IntegrationDefinitionSettings Settings { get => _settings; set => _settings = value; }
        public string ReconCurrentTotalLocalAddress { get => _reconCurrentTotalLocalAddress; set => _reconCurrentTotalLocalAddress = value; }
        /// <summary>
        /// These addresses are fixed for every definition and have no setters.
        /// </summary>
        public string ReconTargetLocalAddress => "B2";
        public string ReconDifferenceLocalAddress => "F2";
        public string SheetDetailsLocalAddress => "A3";
        public string SheetDetaulsLocalAddressEnd => "F3";
        /// <summary>
        /// Zero-based column of the imported file that holds the row descriptions; the datasheet
        /// import leaves it out of the CSV columns and gives it the header DescriptionColumnName.
        /// </summary>
        public int DescriptionColumnIndex { get; set; }
        public string DescriptionColumnName { get; set; }
        /// <summary>Zero-based row of the imported file where the rows to retrieve begin.</summary>
        public int FirstRowToRetrieve { get; set; }
        #endregion
        /// <summary>
        /// Each column is matched by UniqueID and every column's flag is rewritten, so columns
        /// absent from the list are cleared and an empty list clears them all; duplicates in the
        /// list change nothing.
        /// </summary>
        public void SetUniqueIdColumns(List<IntegrationColumn> uniqueColumns)
        {
            using (_logger.TraceIn($"{nameof(uniqueColumns)}:{uniqueColumns}"))
            {
                var uniqueIDs = uniqueColumns.Select(x => x.UniqueID).ToList();
                foreach (var column in this.Columns)
                {
                    column.IsPartOfUniqueKey = uniqueIDs.Any(x=>x == column.UniqueID);
                }
            }
        }
        /// <summary>
        /// Returns one A1-style reference per key column, in the order the columns appear in
        /// Columns.
        /// </summary>
        public List<string> GetUniqueKeyDefinition(Worksheet activeWorksheet)
        {
            using (_logger.TraceIn($"{nameof(activeWorksheet)}:{activeWorksheet}"))
            {
                return GetUniqueKeyColumnIndexes()
                    .Select(columnIndex => activeWorksheet.Columns[columnIndex].GetReferenceA1())
                    .ToList();
            }
        }
        /// <summary>
        /// Indexes are taken within the given row, so the row must reach the key columns; each cell
        /// value is turned into text.
        /// </summary>
        public List<string> GetUniqueKeyValues(Row row)
        {
            using (_logger.TraceIn($"{nameof(row)}:{row}"))
            {
                return GetUniqueKeyColumnIndexes()
                    .Select(columnIndex => row[columnIndex].Value.ToString())
                    .ToList();
            }
        }
        public IEnumerable<IntegrationColumn> GetUniqueKeyColumns()
        {
            using (_logger.TraceIn())
            { 
                // The filter is deferred: the flags are read when the result is enumerated, after
                // this method has returned and its trace scope has closed, not when it is called.
                return this.Columns.Where(x => x.IsPartOfUniqueKey);
            }
        }
        public IEnumerable<int> GetUniqueKeyColumnIndexes()
        {
            using (_logger.TraceIn())
            {
                // Sequence is 1-based: a Sequence of 3 gives index 2.
                return GetUniqueKeyColumns().Select(x => x.Sequence - 1);
            }
        }
        public IEnumerable<string> GetUniqueKeyColumnNames()
        {
            using (_logger.TraceIn())
            { 
                return GetUniqueKeyColumns().Select(x => x.Name);
            }
        }

        public List<string> GetSheetUniqueKeys(Worksheet activeWorksheet)
        {
            using (_logger.TraceIn($"{nameof(activeWorksheet)}:{activeWorksheet}"))
            {
                var uniqueKeys = new List<string>();
                // Materialized once so the indexes are not rebuilt for every row.
                var columnIndexes = GetUniqueKeyColumnIndexes().ToList();
                // With no key columns the result is an empty list, not one empty key per row.
                if (columnIndexes.Any())
                {
                    var usedRange = activeWorksheet.GetUsedRange();
                    // DataStartRow is 1-based. For example, a DataStartRow of 5 starts at row
                    // index 4, and rows above it are skipped. The indexes are relative to the
                    // sheet, not to the used range.
                    for (var rowIndex = Settings.DataStartRow-1; rowIndex <= usedRange.BottomRowIndex; rowIndex++)
                    {
                        // Adds one key per sheet row, including blank rows inside the used range;
                        // cell values are joined with no separator, so values 12 and 3 give "123".
                        uniqueKeys.Add(string.Join("", columnIndexes.Select(columnIndex => activeWorksheet.Cells[rowIndex, columnIndex].Value)));
                    }
                }
                return uniqueKeys;
            }
        }

        public string GetUniqueKey(DataRow dataRow)
        {
            using (_logger.TraceIn($"{nameof(dataRow)}:{dataRow}"))
            {
                // Values are looked up in the DataRow by IntegrationColumn.Name, so the table's
                // column names must match; a missing name makes the DataRow indexer throw.
                return string.Join("", GetUniqueKeyColumnNames().Select(x => dataRow[x]));
            }
        }

        public string GetUniqueKey(DataGridViewRow dataGridRow)
        {
            using (_logger.TraceIn($"{nameof(dataGridRow)}:{dataGridRow}"))
            {
                // Grid cells are also found by column name and joined in the same column order as
                // the DataRow overload.
                return string.Join("", GetUniqueKeyColumnNames().Select(x=>dataGridRow.Cells[x].Value.ToString()));
            }
        }
        /// <summary>
        /// Only IsReconSheet and Settings are carried over. Settings is assigned by reference, so
        /// both definitions then share one settings object, and a change made through either one
        /// shows in both.
        /// </summary>
        public void CopyDefinitionPropertiesTo(IntegrationDefinition definition)
        {
            using (_logger.TraceIn($"{nameof(definition)}:{definition}"))
            {
                definition.IsReconSheet = this.IsReconSheet;
                definition.Settings = this.Settings;
            }

        }
    }
}
