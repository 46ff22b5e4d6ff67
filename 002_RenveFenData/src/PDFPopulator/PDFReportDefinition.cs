using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using RenveFen.Tracer.Serilog.Adapters;

namespace PDFPopulator
{
    /// <summary>
    /// Class <c>PDFReportDefinition</c> represents the mapping between a PDF source file 
    /// and all boundaries of the fields we want to parse out of it via text extraction in 
    /// order to populate the required data.
    /// </summary>
    public class PDFReportDefinition
    {
        private string reportName = "New Report";
        /// <summary>
        /// Each new instance gets a fresh GUID. Deserialized reports overwrite it through the
        /// public setter, which keeps the stored identity for matching imported data.
        /// </summary>
        private string reportGUID = System.Guid.NewGuid().ToString();
        private string reportSourceFileName = "";
        /// <summary>
        /// This is not serialized because of JsonIgnore, so after loading from JSON it stays null
        /// until SetRawPDFSourceBytesFromStream is called.
        /// </summary>
        private MemoryStream rawPDFData;
        private List<PDFFieldDefinition> pdfFields = new List<PDFFieldDefinition>();
        private List<PDFTableDefinition> pdfTables = new List<PDFTableDefinition>();
        /// <summary>
        /// The logger is static, so one instance is shared by every report definition.
        /// </summary>
        private static LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(PDFReportDefinition));  // Gets a Logger specifically for this class

        /// <summary>
        /// Output alignments of paragraphs of text
        /// </summary>
        public enum OutputAlignments { left, center, right};

        /// <summary>
        /// Descriptive NAme of the report.. should be unique in application data table
        /// </summary>
        public string ReportName
        {
            get
            {
                return reportName;
            }
            set
            {
                reportName = value;
            }
        }
        /// <summary>
        /// GUID of the source report for checking compatibility and matching with imported data files.
        /// </summary>
        public string ReportGUID
        {
            get
            {
                return reportGUID;
            }
            set
            {
                reportGUID = value;
            }
        }
        /// <summary>
        /// Full path and Filename of the Source PDF.. Note this path should be set on import.
        /// </summary>
        public string ReportSourceFileName 
        {
            get
            {
                return reportSourceFileName;
            }
            set
            {
                reportSourceFileName = value;
            }
        }

        /// <summary>
        /// Stores the raw bytes of the PDFDoc as a memory stream array for cloning designs.
        /// </summary>
        [JsonIgnore]
        public MemoryStream RawPDFData
        {
            get
            {
                return rawPDFData;
            }
            private set
            {
                rawPDFData = value;
            }
        }
        /// <summary>
        /// Collection of all fields represented in the PDF
        /// </summary>
        public List<PDFFieldDefinition> PDFFields
        {
            get
            {
                return pdfFields;
            }
            set
            {
                pdfFields = value;
            }
        }
        /// <summary>
        /// Collection of tables represented in the PDF source file
        /// </summary>
        public List<PDFTableDefinition> PDFTables
        {
            get
            {
                return pdfTables;
            }
            set
            {
                pdfTables = value;
            }
        }
        /// <summary>
        /// Event Fires when An Existing FieldDefintion Changes.
        /// </summary>
        public event EventHandler FieldDefinitionUpdated;
        /// <summary>
        /// Event fires when a new field is added.
        /// </summary>
        public event EventHandler FieldDefinitionAdded;
        /// <summary>
        /// Event fires when an existing table definition changes.
        /// </summary>
        public event EventHandler TableDefinitionUpdated;

        /// <summary>
        /// Event fires when a new table definition is added.
        /// </summary>
        public event EventHandler TableDefinitionAdded;

        /// <summary>
        /// Method to add a field to the defintion. 
        /// </summary>
        /// <param name="newName">Name of new field</param>
        /// <param name="bounds">Rectangle that represents the pixel boundaries of the field on the PDF Safe Exclusive of 0,0.</param>
        /// <param name="pageNumber">1-Based page number the field lives on.</param>
        /// <returns>Newly constructed and initialized field definition</returns>
        public PDFFieldDefinition AddField(string newName, Rectangle bounds, int pageNumber)
        {
            var Field = new PDFFieldDefinition()
            {
                Name = newName,
                Bounds = bounds,
                PageNumber = pageNumber
            };
            // Subscribing before the field is added and announced means a change made by any
            // FieldDefinitionAdded handler still bubbles up through FieldDefinitionUpdated.
            Field.DefinitionUpdated += Field_DefinitionUpdated;
            PDFFields.Add(Field);
            // This is raised only after the field is in PDFFields, so handlers already see it in
            // the collection. The sender is the field itself, not this report.
            FieldDefinitionAdded?.Invoke(Field, EventArgs.Empty); ;
            return Field;
        }

        /// <summary>
        /// Method to Add a new field definition instance to this report definition.
        /// </summary>
        /// <param name="fieldDefinition">The new field definition to add.</param>
        public void AddField(PDFFieldDefinition fieldDefinition)
        {
            string n = fieldDefinition.Name;
            fieldDefinition.Name = n;
            // This is the same hook-up as the other overload. A definition passed here twice would
            // be subscribed twice and listed twice, so each of its updates would then be raised
            // twice.
            fieldDefinition.DefinitionUpdated += Field_DefinitionUpdated;
            PDFFields.Add(fieldDefinition);
            FieldDefinitionAdded?.Invoke(fieldDefinition, EventArgs.Empty);
        }
        /// <summary>
        /// An event handler for when a fields definition values have been updated. It just bubbles the event up to its owner
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Field_DefinitionUpdated(object sender, EventArgs e)
        {
            // The original sender, the changed field, is passed on so listeners know which field
            // changed. Any EventArgs from the field are replaced with EventArgs.Empty.
            FieldDefinitionUpdated?.Invoke(sender, EventArgs.Empty);
        }
        /// <summary>
        /// Method to find a field by its name.
        /// </summary>
        /// <param name="name">Case sensitive name to search for.</param>
        /// <returns>The found field definition, or null if not found.</returns>
        public PDFFieldDefinition GetFieldDefinitionByName(string name)
        {
            // When several fields share a name, only the first one in list order is returned. A
            // null name matches only fields whose Name is null.
            return PDFFields.FirstOrDefault(x => x.Name == name);
        }
        /// <summary>
        /// Method to find a table definition by its name.
        /// </summary>
        /// <param name="name">Case sensitive name to search for.</param>
        /// <returns>The found table definition, or null if not found.</returns>
        public PDFTableDefinition GetTableDefinitionByName(string name)
        {
            // Like the field lookup, this returns the first table in list order when names repeat,
            // and null when none match.
            return PDFTables.FirstOrDefault(x => x.Name == name);
        }
        /// <summary>
        /// Mehtod to add a new table definition to the report.
        /// </summary>
        /// <param name="newName">Name of new table</param>
        /// <param name="bounds">Rectangle that represents the pixel boundaries of the table on the PDF Safe Exclusive of 0,0.</param>
        /// <param name="pageNumber">1-Based page number the table lives on.</param>
        /// <returns>Newly constructed and initialized table definition</returns>
        public PDFTableDefinition AddNewTable(string newName, Rectangle bounds, int pageNumber)
        {
            var Table = new PDFTableDefinition()
            {
                Name = newName,
                Bounds = bounds,
                PageNumber = pageNumber
            };
            // The table is subscribed before it is added and announced, so an update made by a
            // TableDefinitionAdded handler is still bubbled up.
            Table.DefinitionUpdated += Table_DefinitionUpdated;
            PDFTables.Add(Table);
            TableDefinitionAdded?.Invoke(Table, EventArgs.Empty); ;
            return Table;
        }
        /// <summary>
        /// An event handler for when a Tablees definition values have been updated. It just bubbles the event up to its owner
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Table_DefinitionUpdated(object sender, EventArgs e)
        {
            // The sender stays the changed table, so listeners can tell which table was updated.
            TableDefinitionUpdated?.Invoke(sender, EventArgs.Empty);
        }
        /// <summary>
        /// Method to Delete Either a Field or a table from this report definition.
        /// </summary>
        /// <param name="Item">Item to delete, should be PDFFieldDefinition or PDFTableDefinition</param>
        public void DeleteItem(Object Item)
        {
            // The two type checks are independent. Anything that is neither a field nor a table
            // definition falls through and is ignored. No event is raised on delete.
            if (Item is PDFFieldDefinition)
            {
                var pitem = Item as PDFFieldDefinition;
                // Unsubscribing stops a removed field from raising FieldDefinitionUpdated on this
                // report. List.Remove returns false and changes nothing if the item is not in the
                // list.
                pitem.DefinitionUpdated -= Field_DefinitionUpdated;
                PDFFields.Remove(pitem);
            }
            if (Item is PDFTableDefinition)
            {
                var titem = Item as PDFTableDefinition;
                // Removing the handler detaches the table so its later changes no longer reach
                // TableDefinitionUpdated.
                titem.DefinitionUpdated -= Table_DefinitionUpdated;
                PDFTables.Remove(titem);
            }
        }
        /// <summary>
        /// Method to Query the field definitions and return the collection object
        /// </summary>
        /// <returns>Collection Of Field Definitions</returns>
        public List<PDFFieldDefinition> GetAllFields()
        {
            // This returns the live list rather than a copy. Items added or removed through it
            // skip the event hook-up done by AddField and DeleteItem.
            return PDFFields;
        }
        /// <summary>
        /// Method to Query the table definitions and return the collection object
        /// </summary>
        /// <returns>Collection Of Table Definitions</returns>
        public List<PDFTableDefinition> GetAllTables()
        {
            // This also returns the live list, so direct changes bypass the subscription made by
            // AddNewTable and the cleanup in DeleteItem.
            return PDFTables;
        }
        /// <summary>
        /// Method meant to load the underlying PDF file from disk for cloning designs; it currently does nothing.
        /// </summary>
        public void GetRawPDFSourceBytesFromPhysicalFile()
        {
        }

        /// <summary>
        /// Method to set the underlying PDF in memory stream for cloning designs
        /// </summary>
        /// <param name="stream">Memory stream of PDF data</param>
        public void SetRawPDFSourceBytesFromStream(MemoryStream stream)
        {
            // The caller's stream is kept by reference. Disposing it or moving its position
            // elsewhere affects what this report later reads for cloning.
            RawPDFData = stream;
        }
    }
}
