/*
 * Turns delimited text into a DataTable, and converts delimiter list labels to delimiter strings
 * and back, for data-source controls that derive from this class. A subclass sets RowsToSkip,
 * FieldDelimiter and FirstRowIsHeaders before it calls ProcessTextDataRows, which reads all three
 * on each run. The two mapping methods are inverses for the five known delimiters, and both fall
 * back to comma for anything else.
 */
using CsvHelper;
using CsvHelper.Configuration;
using DevExpress.XtraEditors;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using RenveFen.Logic.Global;

namespace RenveFen.Client.Forms.Integration.DataSources
{
    public class TextBasedDataSourceUserControlBase : DataSourceUserControlBase
    {
        private int rowsToSkip;
        private char fieldDelimiter;
        private bool firstRowIsHeaders;

        protected int RowsToSkip
        {
            get
            {
                return rowsToSkip;
            }

            set
            {
                rowsToSkip = value;
            }
        }

        protected char FieldDelimiter
        {
            get
            {
                return fieldDelimiter;
            }

            set
            {
                fieldDelimiter = value;
            }
        }

        protected bool FirstRowIsHeaders
        {
            get
            {
                return firstRowIsHeaders;
            }

            set
            {
                firstRowIsHeaders = value;
            }
        }

        /// <summary>
        /// With headers on, the first record read names the columns, and RowsToSkip counts only the
        /// records after it. With headers off, the first kept record sets the column count and the
        /// columns get default names. For example, with no headers and RowsToSkip 2, records 1 and
        /// 2 are dropped, and record 3 sizes the columns and becomes the first row. Empty input
        /// returns a table with no columns and no rows.
        /// </summary>
        protected DataTable ProcessTextDataRows(string data)
        {
            // Parsing uses the current UI culture, and blank lines are not counted as records.
            CsvConfiguration csvConfiguration = new CsvConfiguration(CultureInfo.CurrentUICulture) { Delimiter = FieldDelimiter.ToString(), DetectColumnCountChanges = true, HasHeaderRecord = FirstRowIsHeaders, IgnoreBlankLines = true };
            CsvConfiguration configuration = csvConfiguration;
            DataTable table = new DataTable();

            using (StringReader stringReader = new StringReader(data))
            using (CsvReader csvReader = new CsvReader(stringReader, configuration))
            {
                if (FirstRowIsHeaders)
                {
                    if (csvReader.Read())
                    {
                        table.Columns.AddRange(csvReader.GetRecord<string[]>().Select(x => new DataColumn(x)).ToArray());
                    }
                }

                int rowNumber = 0;

                while (csvReader.Read())
                {
                    // rowNumber counts only records after any header, so skipping never removes
                    // the header row.
                    rowNumber++;

                    if (rowNumber > RowsToSkip)
                    {
                        if (table.Columns.Count == 0)
                        {
                            table.Columns.AddRange(csvReader.GetRecord<string[]>().Select(x => new DataColumn()).ToArray());
                        }

                        table.Rows.Add(csvReader.GetRecord<string[]>());
                    }
                }
            }

            return table;
        }

        /// <summary>
        /// Unknown labels, including null, return a comma.
        /// </summary>
        public string GetDelimiterFromListText(string theText)
        {
            switch (theText)
            {
                case "TAB":
                    return "\t";

                case "SPACE":
                    return " ";

                case "; (Semi Colon)":
                    return ";";

                case ", (Comma)":
                    return ",";

                case "| (Bar)":
                    return "|";

                default:
                    return ",";
            }
        }

        /// <summary>
        /// A tab gives "TAB", and GetDelimiterFromListText maps "TAB" back to a tab; any delimiter
        /// not listed gives the comma label.
        /// </summary>
        public string GetListTextFromDelimiter(string theText)
        {
            switch (theText)
            {
                case "\t":
                    return "TAB";

                case " ":
                    return "SPACE";

                case ";":
                    return "; (Semi Colon)";

                case ",":
                    return ", (Comma)";

                case "|":
                    return "| (Bar)";

                default:
                    return ", (Comma)";
            }
        }
    }
}
