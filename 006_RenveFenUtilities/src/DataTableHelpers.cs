namespace RenveFen.Utilities
{
    using System;
    using System.Data;
    using System.IO;
    using System.Xml;

    /// <summary>Source: https://www.codeproject.com/Articles/36837/How-to-export-DataTable-to-Byte-and-retrieve-Byte.
    /// </summary>
    public static class DataTableHelpers
    {
        /// <summary>Converts the specified <paramref name="dataTable" /> into array of bytes.</summary>
        /// <param name="dataTable">The data table.</param>
        /// <returns>The array of bytes that holds <paramref name="dataTable" />.</returns>
        public static byte[] GetBytes(this DataTable dataTable)
        {
            /////// create a new instance of memory stream  class.
            using var memoryStream = new MemoryStream();
            ////// serialize data table to memory stream.
            var table = dataTable;
            // WriteXml throws when the table has no name, so an unnamed table is copied and named
            // instead, which leaves the caller's table unchanged.
            if (string.IsNullOrEmpty(table.TableName))
            {
                table = dataTable.Copy();
                table.TableName = "Table";
            }

            // WriteSchema puts the columns and types in the bytes, so GetTable can rebuild them
            // into a blank DataTable.
            table.WriteXml(memoryStream, XmlWriteMode.WriteSchema);
            //// return data table as byte array.
            return memoryStream.ToArray();
        }

        /// <summary>Recreates a <see cref="DataTable" /> that is represented by the <paramref name="bytes" /> array.</summary>
        /// <param name="bytes">The array of bytes that represent a data table.</param>
        /// <returns>The data table which is represented by the bytes. AKA desterilize array of bytes</returns>
        public static DataTable GetTable(this byte[] bytes)
        {
            // Null or empty input gives null, not an empty table.
            if (bytes == null || bytes.Length == 0)
            {
                return null;
            }

            using var memoryStream = new MemoryStream(bytes);

            ////// deserialize data table from memory stream.
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
            // A stream that carries a DTD makes reading throw rather than be processed.
            using var xmlReader = XmlReader.Create(memoryStream, settings);
            var dataTable = new DataTable();
            dataTable.ReadXml(xmlReader);
            return dataTable;
        }

        /// <summary>Gets the Difference Between two tables.</summary>
        /// <param name="table1">The first DataTable.</param>
        /// <param name="table2">The second DataTable.</param>
        /// <returns>A new, empty DataTable; <paramref name="table2" /> is merged into <paramref name="table1" />.</returns>
        public static DataTable GetDifferenceBetween(this DataTable table1, DataTable table2)
        {
            // Merge changes table1 in place; table2 is only read.
            table1.Merge(table2);

            return new DataTable();
        }
    }
}
