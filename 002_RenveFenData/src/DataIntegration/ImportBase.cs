/*
 * Holds one data import's stored table bytes and mapping metadata, and turns those bytes into
 * tables shaped by the integration definition. GetMappedDataTableFromBytes decodes the bytes,
 * builds a column for each definition import column, copies source values through MappedColumns,
 * and keeps only rows with some key text. GetDiffToLastImportDataTable runs both the current and
 * previous-version bytes through that method and compares their first columns with Merger.
 * IntegrationDefinition and MappedColumns must be set before either method is called.
 */
using Newtonsoft.Json;
using NJsonSchema;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using RenveFen.Utilities;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data.DataIntegration
{
    public abstract class ImportBase
    {
        private static LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(ImportBase));
        int _ID;
        public int ID
        {
            get { return _ID; }
            set { _ID = value; }
        }
        string _TaxPeriod;
        public string TaxPeriod
        {
            get { return _TaxPeriod; }
            set { _TaxPeriod = value; }
        }
        int _MapVersion;
        public int MapVersion
        {
            get { return _MapVersion; }
            set { _MapVersion = value; }
        }
        int _IntegrationDefinitionID;
        public int IntegrationDefinitionID
        {
            get { return _IntegrationDefinitionID; }
            set { _IntegrationDefinitionID = value; }
        }
        IntegrationDefinition _IntegrationDefinition;
        public IntegrationDefinition IntegrationDefinition
        {
            get { return _IntegrationDefinition; }
            set { _IntegrationDefinition = value; }
        }
        List<DataImportMappedColumn> _MappedColumns;
        public List<DataImportMappedColumn> MappedColumns
        {
            get { return _MappedColumns; }
            set { _MappedColumns = value; }
        }
        string _Name;
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        string _DataSourceType;
        public string DataSourceType
        {
            get { return _DataSourceType; }
            set { _DataSourceType = value; }
        }
        byte[] _DataTableBytes;
        public byte[] DataTableBytes
        {
            get { return _DataTableBytes; }
            set { _DataTableBytes = value; }
        }
        /// <summary>
        /// Decoded and mapped the same way as DataTableBytes, so both sides of the diff share the
        /// definition's column layout.
        /// </summary>
        byte[] _PreviousVersionDataTableBytes;
        public byte[] PreviousVersionDataTableBytes
        {
            get { return _PreviousVersionDataTableBytes; }
            set { _PreviousVersionDataTableBytes = value; }
        }
        string _Settings;
        public string Settings
        {
            get { return _Settings; }
            set { _Settings = value; }
        }
        string _CreateBy;
        public string CreateBy
        {
            get { return _CreateBy; }
            set { _CreateBy = value; }
        }
        DateTime _LastImportDate;
        public DateTime LastImportDate
        {
            get { return _LastImportDate; }
            set { _LastImportDate = value; }
        }
        string _LastImportRunBy;
        public string LastImportRunBy
        {
            get { return _LastImportRunBy; }
            set { _LastImportRunBy = value; }
        }

        /// <summary>
        /// Gets a mapped datatable from a given datatable as bytes
        /// </summary>
        /// <param name="dataTableBytes">The datatable as bytes.</param>
        /// <returns></returns>
        public DataTable GetMappedDataTableFromBytes(byte[] dataTableBytes)
        {
            // First, create a blank datatable that is made up of our integration definition, not the source data
            var output = new DataTable();
            // GetTable may give null, which the check below handles by returning a table with
            // columns but no rows.
            var datatable = dataTableBytes.GetTable();

            // Create our output with a column for each import data column in our data integration instance
            foreach (var column in IntegrationDefinition.ImportDataColumns)
            {
                // Without this check, a name repeated in ImportDataColumns would make Columns.Add
                // throw; with it, the first occurrence wins. Columns added by name alone are
                // string-typed.
                if (!output.Columns.Contains(column.Name))
                    output.Columns.Add(column.Name);
            }


            if (datatable != null)
            {
                // Materialised once so the key columns are not enumerated again for every source
                // row.
                var keyColumns = IntegrationDefinition.GetUniqueKeyColumns().ToList();
                foreach (DataRow row in datatable.Rows)
                {
                    var outputRow = output.NewRow();
                    foreach (DataColumn importedColumn in datatable.Columns)
                    {
                        // The first mapping whose ColumnName matches exactly is used; source
                        // columns with no mapping are left out of the output.
                        var mappedColumn = MappedColumns.FirstOrDefault(c => c.ColumnName == importedColumn.ColumnName);
                        // The name indexer returns null for a missing column, so mappings that
                        // point outside the definition are skipped. If two source columns map to
                        // one target, the later column's value wins.
                        if (mappedColumn != null && !string.IsNullOrEmpty(mappedColumn.MapsToSpreadSheetColumn)
                            && output.Columns[mappedColumn.MapsToSpreadSheetColumn] != null)
                        {
                            outputRow[output.Columns[mappedColumn.MapsToSpreadSheetColumn]] = row[mappedColumn.ColumnName];
                        }
                    }

                    // Check to see if the row has a key, if it does, add it, if not it is a blank row and should not be added
                    var keyString = "";
                    // Unset cells are DBNull and render as empty text, so key cells "" and "42"
                    // give "42" and the row is kept. With no key columns the string stays empty
                    // and every row is dropped. Each key name must be an output column, or the row
                    // indexer throws.
                    foreach (var col in keyColumns)
                        keyString += outputRow[col.Name].ToString();

                    if (!string.IsNullOrWhiteSpace(keyString))
                        output.Rows.Add(outputRow);
                }
            }

            return output;
        }

        /// <summary>
        /// Gets the difference between a data import's raw data and the last succesful import.
        /// </summary>
        public Merger<string, string>.MergerResults GetDiffToLastImportDataTable()
        {
            // This uses the first column as the key for the diff
            var oldData = GetMappedDataTableFromBytes(DataTableBytes).AsEnumerable().Select(x => x[0].ToString()).ToList();
            var newData = GetMappedDataTableFromBytes(PreviousVersionDataTableBytes).AsEnumerable().Select(x => x[0].ToString()).ToList();

            // The previous-version list goes in first and the current list second, with each
            // string serving as its own key.
            var output = new Merger<string, string>(newData, oldData, x => x, String.IsNullOrEmpty).GetResults();

            return output;
        }

        public override string ToString()
        {
            // Formats only identifying fields, with no byte data, for use in log and trace text.
            return string.Format("ID:{0} Name:{1} Source Type: {2} IntegrationDefinitionID:{3}", ID, Name, DataSourceType, IntegrationDefinitionID);
        }
    }
}
