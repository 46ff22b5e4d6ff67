/*
 * Shows two stored imports of one integration definition side by side and marks where they differ.
 * On load it fetches the definition's imports from the server and lists each one, in the same
 * order, in both source combos. Whenever a combo or display option changes, ResolveSelectedSets
 * rebuilds each chosen import from its stored bytes and adds the rows keyed only in the other
 * import, so both sides hold the same keys. It then sorts both by the key columns, binds them to
 * the two grids, colours missing rows and changed cells, applies the display filter and writes
 * per-column decimal sums and their differences. The colour, filter and sum steps read the row
 * tags and bound tables left by the earlier steps, so they must run in that order.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using DevExpress.XtraEditors;

using RenveFen.Client.Helpers;
using RenveFen.Data.DataIntegration;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;

#endregion

namespace RenveFen.Client.Forms.Integration
{
    public partial class ImportCompare : XtraForm
    {
        private IntegrationDefinition CurrentIntegrationDefinition;
        /// <summary>
        /// Key column names from the definition, joined into the sort expression of both compare
        /// views; the constructor replaces the initial empty list.
        /// </summary>
        private readonly List<string> _keyFieldsNames = new List<string>();
        /// <summary>
        /// Imports as returned by the server; a combo's SelectedIndex is used directly as an index
        /// into this list, so it must keep the order BuildSourceLists used to fill the combos.
        /// </summary>
        private List<DataImportMapDefinition> ImportedDataSetsForDefinition;

        /// <summary>
        /// Last tables built from the selected imports; a side keeps its previous table while its
        /// combo has no selection.
        /// </summary>
        private DataTable LeftSourceData;
        private DataTable RightSourceData;

        /// <summary>
        /// Tables bound to the grids, each holding its own import's rows plus the rows keyed only
        /// in the other import. Filtering deletes rows from them, so they are rebuilt on every
        /// refresh.
        /// </summary>
        private DataTable LeftSourceDataCompare;
        private DataTable RightSourceDataCompare;

        /// <summary>
        /// all shows every row, common drops rows tagged as missing from one side, and difference
        /// keeps only those rows.
        /// </summary>
        private enum DisplayDataOptions
        {
            all,
            common,
            difference,
        }

        public ImportCompare(IntegrationDefinition integrationDefinition) : base()
        {
            this.InitializeComponent();
            this.CurrentIntegrationDefinition = integrationDefinition;
            this._keyFieldsNames = integrationDefinition.GetUniqueKeyColumnNames().ToList();
            this.Text = "Compare Data Imports: " + this.CurrentIntegrationDefinition.SheetName;
        }

        private void ImportCompare_Load(object sender, EventArgs e)
        {
            try
            {
                this.LoadDefinitionImports();
            }
            catch (Exception exception)
            {
                // throw; rethrows the same exception with its stack trace kept, so this block only
                // passes failures on; the other catch blocks that rethrow behave the same way.
                throw;
            }
        }

        private void BuildSourceLists()
        {
            string comboDescription;

            try
            {
                this.LeftSourceCombo.Items.Clear();
                this.RightSourceCombo.Items.Clear();

                // Add all the import definitions...
                foreach (var ImportDefinition in this.ImportedDataSetsForDefinition)
                {
                    // Both combos get identical entries in list order, so an entry's index is its
                    // position in ImportedDataSetsForDefinition. The import date is shown in local
                    // time followed by its hour offset.
                    comboDescription = $" imported on {ImportDefinition?.LastImportDate.ToLocalTime():dddd, d MMMM yyyy HH:mm:ssz} via {ImportDefinition?.DataSourceType} by {ImportDefinition?.LastImportRunBy}";
                    this.LeftSourceCombo.Items.Add("Data Import " + ImportDefinition.MapVersion + comboDescription);
                    this.RightSourceCombo.Items.Add("Data Import " + ImportDefinition.MapVersion + comboDescription);
                }
            }
            catch (Exception exception)
            {
                throw;
            }
        }

        private void ResolveSelectedSets()
        {
            string parts;
            if (this.LeftSourceCombo.SelectedItem != null)
            {
                // Rebuilt from bytes each time, so rows deleted by an earlier filter do not carry
                // over; GetTable returns null for an import with no bytes.
                this.LeftSourceData = this.GetTable(this.ImportedDataSetsForDefinition[this.LeftSourceCombo.SelectedIndex]);
            }

            if (this.RightSourceCombo.SelectedItem != null)
            {
                this.RightSourceData = this.GetTable(this.ImportedDataSetsForDefinition[this.RightSourceCombo.SelectedIndex]);
            }

            // Comparing needs both sides loaded and non-empty; otherwise the grids are left as
            // they were.
            if (this.LeftSourceData != null && this.RightSourceData != null && this.LeftSourceData.Rows.Count > 0 && this.RightSourceData.Rows.Count > 0)
            {
                // Every key column sorts ascending: for keys Region and Code the expression is
                // "Region, Code asc", and a DataView sorts a column ascending when no direction is
                // given.
                parts = string.Join(", ", this._keyFieldsNames);
                parts += " asc";

                // LeftNewKeys are keys present only in the right import and RightNewKeys those
                // only in the left, so both merged tables end up with the same key set.
                this.LeftSourceDataCompare = this.MergeAndTrackNewKeys(this.LeftSourceData, this.RightSourceData, out var LeftNewKeys);
                this.LeftSourceDataCompare.DefaultView.Sort = parts;

                this.RightSourceDataCompare = this.MergeAndTrackNewKeys(this.RightSourceData, this.LeftSourceData, out var RightNewKeys);
                this.RightSourceDataCompare.DefaultView.Sort = parts;

                this.GridLeft.SuspendLayout();
                this.GridRight.SuspendLayout();

                // HighlightChangedValues pairs rows by index, relying on both views, sorted the
                // same way over the same keys, putting a given key on the same row.
                this.GridLeft.DataSource = this.LeftSourceDataCompare;
                this.GridRight.DataSource = this.RightSourceDataCompare;

                // Row tags must be set here before HighlightChangedValues and RemoveGridRows,
                // which both read them.
                this.HighlightMissingKeys(this.GridLeft, LeftNewKeys, RightNewKeys);
                this.HighlightMissingKeys(this.GridRight, RightNewKeys, LeftNewKeys);

                this.HighlightChangedValues();

                // Although the left grid is passed, RemoveGridRows filters both grids.
                this.RemoveGridRows(this.GetUserFilterOption(), this.GridLeft);

                // Sums are taken after filtering, from the tables as filtered.
                this.SumData();

                this.GridLeft.ResumeLayout();
                this.GridRight.ResumeLayout();
            }
        }

        private DisplayDataOptions GetUserFilterOption()
        {
            DisplayDataOptions option;
            option = DisplayDataOptions.all;
            // If both options are checked, difference wins because it is tested last; with neither
            // checked, all rows are shown.
            if (this.dataOptionCommon.Checked)
            {
                option = DisplayDataOptions.common;
            }

            if (this.dataOptionDifference.Checked)
            {
                option = DisplayDataOptions.difference;
            }

            return option;
        }

        private void RemoveRowFromTable(DataGridViewRow row, DataTable table)
        {
            string uniqueValue;
            // Matches by unique key rather than position, because the sorted view's row order
            // differs from the table's. Only the first matching row is deleted.
            uniqueValue = this.CurrentIntegrationDefinition.GetUniqueKey(row);
            for (int i = table.Rows.Count - 1; i >= 0; i--)
            {
                if (this.CurrentIntegrationDefinition.GetUniqueKey(table.Rows[i]) == uniqueValue)
                {
                    table.Rows[i].Delete();

                    break;
                }
            }
        }

        private void RemoveGridRows(DisplayDataOptions option, DataGridView gridView)
        {
            int i, j;
            try
            {
                // Loops run backwards because each deletion drops a row from the bound grid, which
                // would shift the indexes of rows not yet visited.
                if (option != DisplayDataOptions.all)
                {
                    for (i = this.GridLeft.Rows.Count - 1; i >= 0; i--)
                    {
                        // Tag is "missing" for rows whose key is in only one import, as set by
                        // HighlightMissingKeys: common removes those rows, difference removes all
                        // others.
                        if (option == DisplayDataOptions.common && this.GridLeft.Rows[i].Tag != null)
                        {
                            this.RemoveRowFromTable(this.GridLeft.Rows[i], this.GridLeft.DataSource as DataTable);
                        }

                        if (option == DisplayDataOptions.difference && this.GridLeft.Rows[i].Tag == null)
                        {
                            this.RemoveRowFromTable(this.GridLeft.Rows[i], this.GridLeft.DataSource as DataTable);
                        }
                    }

                    for (j = this.GridRight.Rows.Count - 1; j >= 0; j--)
                    {
                        if (option == DisplayDataOptions.common && this.GridRight.Rows[j].Tag != null)
                        {
                            this.RemoveRowFromTable(this.GridRight.Rows[j], this.GridRight.DataSource as DataTable);
                        }

                        if (option == DisplayDataOptions.difference && this.GridRight.Rows[j].Tag == null)
                        {
                            this.RemoveRowFromTable(this.GridRight.Rows[j], this.GridRight.DataSource as DataTable);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                throw;
            }
        }

        /// <summary>
        /// KeysFor holds keys this grid received from the other import and KeysAgainst keys found
        /// only in this grid's own import. On the left, a key only in the right import shows
        /// BurlyWood and a key only in the left import shows Gold.
        /// </summary>
        private void HighlightMissingKeys(DataGridView gridView, List<string> KeysFor, List<string> KeysAgainst)
        {
            bool missingRow;
            Color rowColor;
            string uniqueKey;
            try
            {
                foreach (DataGridViewRow row in gridView.Rows)
                {
                    try
                    {
                        // Each row's colour and tag are reset first, so a row in neither list ends
                        // white with a null tag.
                        missingRow = false;
                        rowColor = Color.White;
                        uniqueKey = this.CurrentIntegrationDefinition.GetUniqueKey(row);
                        if (KeysFor.Contains(uniqueKey))
                        {
                            rowColor = Color.BurlyWood;
                            missingRow = true;
                        }
                        else if (KeysAgainst.Contains(uniqueKey))
                        {
                            rowColor = Color.Gold;
                            missingRow = true;
                        }

                        row.DefaultCellStyle.BackColor = rowColor;
                        row.Tag = missingRow ? "missing" : null;
                    }
                    catch
                    {
                        // row does not support setting the color
                    }
                }
            }
            catch (Exception exception)
            {
                throw;
            }
        }

        private void HighlightChangedValues()
        {
            int y, x;
            string valueLeft, valueRight;
            try
            {
                // Only rows present in both imports (null tag) are compared; the right grid's row
                // at the same index is taken as the partner, and left columns past the right
                // grid's column count are skipped.
                for (y = 0; y < this.GridLeft.Rows.Count; y++)
                {
                    if (this.GridLeft.Rows[y].Tag == null)
                    {
                        for (x = 0; x < this.GridLeft.Columns.Count; x++)
                        {
                            if (x < this.GridRight.Columns.Count)
                            {
                                // Values compare as strings with null taken as empty, so null and
                                // an empty string count as equal; 100 on the left against 120 on
                                // the right colours both cells.
                                valueLeft = string.Empty;
                                valueRight = string.Empty;
                                if (this.GridLeft[x, y].Value != null)
                                {
                                    valueLeft = this.GridLeft[x, y].Value.ToString();
                                }

                                if (this.GridRight[x, y].Value != null)
                                {
                                    valueRight = this.GridRight[x, y].Value.ToString();
                                }

                                if (valueLeft != valueRight)
                                {
                                    this.GridLeft[x, y].Style.BackColor = Color.YellowGreen;
                                    this.GridRight[x, y].Style.BackColor = Color.GreenYellow;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Copies baseTable and appends each comparisonTable row whose key is not in baseTable,
        /// returning the appended keys in newKeys. Base keys {A,B} and comparison keys {B,C} give a
        /// table with A, B, C and newKeys [C]. For a shared key the base row is kept, so each grid
        /// shows its own import's values.
        /// </summary>
        public DataTable MergeAndTrackNewKeys(DataTable baseTable, DataTable comparisonTable, out List<string> newKeys)
        {
            DataTable mergedTable;
            string keyValue;
            DataRow searchedRow;
            try
            {
                newKeys = new List<string>();
                mergedTable = baseTable.Copy();
                foreach (DataRow item in comparisonTable.Rows)
                {
                    if (!this.TryFindKey(item, baseTable, out keyValue, out searchedRow))
                    {
                        mergedTable.ImportRow(item);
                        newKeys.Add(keyValue);
                    }
                }

                return mergedTable;
            }
            catch (Exception exception)
            {
                throw;
            }
        }

        private bool TryFindKey(DataRow baseDataRow, DataTable tableToSearch, out string keyValue, out DataRow resultRow)
        {
            string keyToCompare = this.CurrentIntegrationDefinition.GetUniqueKey(baseDataRow);
            keyValue = keyToCompare;
            // Each lookup scans the whole table. SingleOrDefault throws if the key occurs in more
            // than one row, so an import with duplicate keys stops the comparison.
            DataRow searchedRow = tableToSearch.AsEnumerable().SingleOrDefault(x => this.CurrentIntegrationDefinition.GetUniqueKey(x) == keyToCompare);
            resultRow = searchedRow;
            return (searchedRow != null);
        }

        private void LoadDefinitionImports()
        {
            try
            {
                // Fetches the imports by posting the definition's ID; the combos are then filled
                // from the result.
                this.ImportedDataSetsForDefinition = Utils.ServerPostCall<List<DataImportMapDefinition>>("DataImportMapping/GetAllImportDataMapping", this.CurrentIntegrationDefinition.ID);
                this.BuildSourceLists();
            }
            catch (Exception exception)
            {
                throw;
            }
        }

        private void LeftSourceCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                this.ResolveSelectedSets();
            }
            catch (Exception exception)
            {
                throw;
            }
        }

        private void RightSourceCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                this.ResolveSelectedSets();
            }
            catch (Exception exception)
            {
                throw;
            }
        }

        public DataTable GetTable(DataImportMapDefinition definition)
        {
            DataTable table;
            DataTable cleanTable;
            int i;

            byte[] bytes = definition.DataTableBytes;

            // No stored bytes gives null, which ResolveSelectedSets treats as no data for that
            // side.
            if (bytes == null || bytes.Length == 0)
            {
                return null;
            }
            else
            {
                // The bytes are the XML that DataTableHelpers.GetBytes writes of the importer's
                // mapped table, one column per import data column of the definition.
                table = DataTableHelpers.GetTable(bytes);

                // Create new data table:
                cleanTable = new DataTable();

                // Create columns and change decimal columns changed to DataType to "System.Decimal"
                i = 0;
                // Table columns are paired with ImportDataColumns by position, so the stored table
                // must have its columns in the definition's order. Columns added by name alone are
                // strings; only Decimal columns are retyped.
                foreach (DataColumn column in table.Columns)
                {
                    cleanTable.Columns.Add(column.ColumnName);
                    if (this.CurrentIntegrationDefinition.ImportDataColumns[i].Type == IntegrationColumnType.Decimal)
                    {
                        cleanTable.Columns[i].DataType = System.Type.GetType("System.Decimal");
                    }

                    i++;
                }

                // And finally copy the rows from our Serialized dats into this clean table ... phew...
                foreach (DataRow row in table.Rows)
                {
                    try
                    {
                        // If copying a row into the retyped columns fails, the catch rebuilds it:
                        // with values parsed in the current culture, an Amount of "12.5" is kept
                        // while "n/a" is stored as DBNull.
                        cleanTable.ImportRow(row);
                    }
                    catch
                    {
                        // A decimal cell that holds no number is left empty, so the row is still compared.
                        cleanTable.Rows.Add(row.ItemArray.Select((value, c) => cleanTable.Columns[c].DataType == typeof(decimal) && !decimal.TryParse(value.ToString(), out _) ? DBNull.Value : value).ToArray());
                    }
                }

                return cleanTable;
            }
        }

        /// <summary>
        /// Each label is reset and then gets one "name: value" pair per decimal column, with two
        /// decimals. The left COMPARED label shows left minus right and the right one right minus
        /// left: Amount 150.00 against 120.00 gives 30.00 and -30.00.
        /// </summary>
        private void SumData()
        {
            Dictionary<string, decimal> sumsLeft, sumsRight;
            Label numLabel;
            decimal sumValue, diffValue;
            try
            {
                sumsLeft = this.GetTableSum((DataTable)this.GridLeft.DataSource);
                sumsRight = this.GetTableSum((DataTable)this.GridRight.DataSource);

                this.LeftTotalLabel.Text = "SUM: ";
                this.RightTotalLabel.Text = "SUM: ";
                this.LeftDiffLabel.Text = "COMPARED: ";
                this.RightDiffLabel.Text = "COMPARED: ";

                foreach (var item in sumsLeft.Keys)
                {
                    numLabel = this.LeftTotalLabel;
                    numLabel.Text = numLabel.Text + item + ": " + sumsLeft[item].ToString("0.00") + " ";
                }

                foreach (var item in sumsRight.Keys)
                {
                    numLabel = this.RightTotalLabel;
                    numLabel.Text = numLabel.Text + item + ": " + sumsRight[item].ToString("0.00") + " ";
                }

                foreach (var item in sumsLeft.Keys)
                {
                    // sumsRight is read with the left keys; both dictionaries take their keys from
                    // the same definition columns, which match while both tables have the same
                    // column count.
                    sumValue = sumsLeft[item] - sumsRight[item];
                    numLabel = this.LeftDiffLabel;
                    numLabel.Text = numLabel.Text + item + ": " + sumValue.ToString("0.00") + " ";
                    diffValue = sumsRight[item] - sumsLeft[item];
                    numLabel = this.RightDiffLabel;
                    numLabel.Text = numLabel.Text + item + ": " + diffValue.ToString("0.00") + " ";
                }
            }
            catch (Exception exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns one total per decimal column of the definition, keyed by the definition's column
        /// name, with cells paired to definition columns by position; two decimal columns sharing a
        /// name add into one entry.
        /// </summary>
        public Dictionary<string, decimal> GetTableSum(DataTable table)
        {
            Dictionary<string, decimal> dictonary;
            int i;
            try
            {
                dictonary = new Dictionary<string, decimal>();
                i = 0;
                foreach (DataColumn column in table.Columns)
                {
                    if (this.CurrentIntegrationDefinition.ImportDataColumns[i].Type == IntegrationColumnType.Decimal && !(dictonary.ContainsKey(this.CurrentIntegrationDefinition.ImportDataColumns[i].Name)))
                    {
                        dictonary.Add(this.CurrentIntegrationDefinition.ImportDataColumns[i].Name, 0);
                    }

                    i++;
                }

                foreach (DataRow row in table.Rows)
                {
                    i = 0;
                    foreach (DataColumn column in table.Columns)
                    {
                        if (this.CurrentIntegrationDefinition.ImportDataColumns[i].Type == IntegrationColumnType.Decimal)
                        {
                            try
                            {
                                // DBNull gives an empty string, which Convert.ToDecimal rejects;
                                // the catch then skips the cell, as it does any other non-number.
                                if (row[i] != null)
                                {
                                    dictonary[this.CurrentIntegrationDefinition.ImportDataColumns[i].Name] += Convert.ToDecimal(row[i].ToString());
                                }
                            }
                            catch
                            {
                                // cell has no value
                            }
                        }

                        i++;
                    }
                }

                return dictonary;
            }
            catch (Exception exception)
            {
                throw;
            }
        }

        private void GridLeft_Scroll(object sender, ScrollEventArgs e)
        {
            try
            {
                // Scrolling one grid shows the same row and column first in the other, keeping
                // paired rows side by side; this needs the other grid to have at least that many
                // rows and columns.
                this.GridRight.FirstDisplayedCell = this.GridRight[this.GridLeft.FirstDisplayedCell.ColumnIndex, this.GridLeft.FirstDisplayedCell.RowIndex];
            }
            catch (Exception exception)
            {
                throw;
            }
        }

        private void GridRight_Scroll(object sender, ScrollEventArgs e)
        {
            try
            {
                this.GridLeft.FirstDisplayedCell = this.GridLeft[this.GridRight.FirstDisplayedCell.ColumnIndex, this.GridRight.FirstDisplayedCell.RowIndex];
            }
            catch (Exception exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Each display option reruns the whole comparison from the stored imports, since an
        /// earlier filter has already deleted rows from the bound tables.
        /// </summary>
        private void dataOptionAll_Click(object sender, EventArgs e)
        {
            try
            {
                this.ResolveSelectedSets();
            }
            catch (Exception exception)
            {
                throw;
            }
        }

        private void dataOptionCommon_Click(object sender, EventArgs e)
        {
            try
            {
                this.ResolveSelectedSets();
            }
            catch (Exception exception)
            {
                throw;
            }
        }

        /// <summary>
        /// CheckedChanged fires on both checking and clearing, so leaving this option also reruns
        /// the comparison.
        /// </summary>
        private void dataOptionDifference_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                this.ResolveSelectedSets();
            }
            catch (Exception exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Hands the rows of both tables, the keys to keep and GetUniqueKey as key selector to
        /// OrderedListMerger.Merge, along with an ordering that sorts rows by key using
        /// NaturalComparer; the verbose log follows only when Merge returns without throwing.
        /// </summary>
        private void DoUnifyMergeB(DataTable previousDataTable, DataTable currentDataTable, HashSet<string> _deletedKeysToKeep)
        {
            try
            {
                OrderedListMerger.Merge(
                    previousDataTable.Rows.Cast<DataRow>(),
                    currentDataTable.Rows.Cast<DataRow>(),
                    _deletedKeysToKeep,
                    row => this.CurrentIntegrationDefinition.GetUniqueKey(row),
                    (items, getKeyFunc) => items.OrderBy(getKeyFunc, new NaturalComparer()),
                    100);
                Serilog.Log.Verbose("Done");
            }
            catch (Exception exception)
            {
                throw;
            }
        }
    }
}
