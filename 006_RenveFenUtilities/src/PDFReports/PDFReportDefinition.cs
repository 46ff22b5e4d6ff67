using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Utilities.PDFReports
{
    /// <summary>
    /// A complete definition of a PDF source file layout.
    /// </summary>
    public class PDFReportDefinition
    {
        // PRIVOMEX Trace logging instance for trace logging.

        private static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter privomexTraceLogManager = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(PDFReportDefinition));

        /// <summary>
        /// Enumeration of horizontal alignments for text fields.
        /// </summary>
        public enum OutputAlignments
        {
            /// <summary>
            /// Left aligned output.
            /// </summary>
            Left,
            /// <summary>
            /// Center horizontal aligned output.
            /// </summary>
            Center,
            /// <summary>
            /// Right aligned output.
            /// </summary>
            Right
        }

        #region Events

        /// <summary>
        /// If we update any field definition, we'll fire this event any listener (if any) can
        /// update their GUI state as needed.
        /// </summary>
        public event EventHandler FieldDefinitionUpdated;

        /// <summary>
        /// If we add a new field definition, we'll fire this event any listener (if any) can
        /// update their GUI state as needed.
        /// </summary>
        public event EventHandler FieldDefinitionAdded;

        /// <summary>
        /// If we update any table definition, we'll fire this event any listener (if any) can
        /// update their GUI state as needed.
        /// </summary>
        public event EventHandler TableDefinitionUpdated;

        /// <summary>
        /// If we add a new table definition, we'll fire this event any listener (if any) can
        /// update their GUI state as needed.
        /// </summary>
        public event EventHandler TableDefinitionAdded;

        #endregion Events

        #region Private Instance Data (Serialized)

        private string reportName;

        private string reportGuid;

        private string reportSourceFileName;

        #endregion Private Instance Data (Serialized)

        #region Public Instance Properties (Serialized)

        /// <summary>
        /// Report Name for user display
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
        /// Report Name for internal tracking.
        /// </summary>
        public string ReportGuid
        {
            get
            {
                return reportGuid;
            }
            set
            {
                reportGuid = value;
            }
        }

        /// <summary>
        /// File name for the source data layout file in our application instance specific directory.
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

        #endregion Public Instance Properties (Serialized)

        #region Public Instance Properties (Non-Serialized)

        /// <summary>
        /// Raw PDF source data that we are defining a layout for.
        /// </summary>
        [JsonIgnore]
        public MemoryStream RawPDFData { get; private set; }

        /// <summary>
        /// List of individual PDF field definitions.
        /// </summary>
        public List<PDFFieldDefinition> PDFFields { get; set; }

        /// <summary>
        /// List of currently defined PDF tables.
        /// </summary>
        public List<PDFTableDefinition> PDFTables { get; set; }

        #endregion Public Instance Properties (Non-Serialized)

        #region Construction And Disposal

        /// <summary>
        /// Initialize a default instance.
        /// </summary>
        public PDFReportDefinition()
        {
            reportName = "New Report";

            // Each new definition gets a fresh GUID string, so reports can be told apart even when
            // they share the default display name.
            Guid guid = Guid.NewGuid();
            reportGuid = guid.ToString();

            // An empty file name stands for a report that has no source file assigned yet.
            reportSourceFileName = "";

            // Both lists start empty rather than null, so the add, lookup and delete methods can
            // be called straight after construction.
            PDFFields = new List<PDFFieldDefinition>();
            PDFTables = new List<PDFTableDefinition>();
        }

        /// <summary>
        /// Set the RawPDFData source from an open memory stream.
        /// </summary>
        /// <param name="stream"></param>
        public void SetRawPDFSourceBytesFromStream(MemoryStream stream)
        {
            try
            {
                // The stream is stored as given rather than copied, so it stays owned by the
                // caller, and disposing it elsewhere leaves RawPDFData unusable.
                RawPDFData = stream;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Reserved for loading the raw PDF source bytes from the physical source file; currently
        /// performs no action.
        /// </summary>
        public void GetRawPDFSourceBytesFromPhysicalFile()
        {
        }

        #endregion Construction And Disposal

        #region Public Instance Methods

        /// <summary>
        /// Add a new PDF field to the report definition.
        /// </summary>
        /// <param name="newName"></param>
        /// <param name="bounds"></param>
        /// <param name="pageNumber"></param>
        /// <returns></returns>
        public PDFFieldDefinition AddField(string newName, System.Drawing.Rectangle bounds, int pageNumber)
        {
            try
            {
                string uniqueName = PDFReportUtils.GetUniqueFieldName(this, newName);

                PDFFieldDefinition added = new PDFFieldDefinition()
                {
                    Name = uniqueName,
                    Bounds = bounds,
                    PageNumber = pageNumber,
                };

                // Subscribing before the add event fires means a listener that edits the new field
                // already gets FieldDefinitionUpdated; DeleteItem removes this handler so a
                // deleted field no longer raises events through this report.
                added.DefinitionUpdated += Field_DefinitionUpdated;

                this.PDFFields.Add(added);

                // The new field is passed as the sender, so a listener reads the added definition
                // from the sender rather than from the event arguments.
                this.FieldDefinitionAdded?.Invoke(added, EventArgs.Empty);

                return added;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Add a field to the report definition.
        /// </summary>
        /// <param name="fieldDefinition"></param>
        public void AddField(PDFFieldDefinition fieldDefinition)
        {
            try
            {
                // The incoming name is replaced by a unique one before the field is stored, so the
                // caller's instance may come back renamed; GetFieldDefinitionByName relies on
                // names being distinct, as it returns only the first match.
                string uniqueName = PDFReportUtils.GetUniqueFieldName(this, fieldDefinition.Name);
                fieldDefinition.Name = uniqueName;

                // The same handler is attached each time this is called, so adding one instance
                // twice subscribes it twice and stores it twice in PDFFields.
                fieldDefinition.DefinitionUpdated += Field_DefinitionUpdated;

                this.PDFFields.Add(fieldDefinition);

                this.FieldDefinitionAdded?.Invoke(fieldDefinition, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Handle changes in field definitions.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Field_DefinitionUpdated(Object sender, EventArgs e)
        {
            try
            {
                // The field that changed is forwarded as the sender, and listeners get no details
                // beyond it in the event arguments.
                this.FieldDefinitionUpdated?.Invoke(sender, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Get a field by name.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public PDFFieldDefinition GetFieldDefinitionByName(string name)
        {
            try
            {
                // Comparison is exact and case-sensitive; an unknown or null name returns null
                // rather than throwing.
                PDFFieldDefinition definition = this.PDFFields.FirstOrDefault(x => x.Name == name);
                return definition;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Get table definition by name.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public PDFTableDefinition GetTableDefinitionByName(string name)
        {
            try
            {
                // Comparison is exact and case-sensitive; an unknown or null name returns null
                // rather than throwing.
                PDFTableDefinition definition = this.PDFTables.FirstOrDefault(x => x.Name == name);
                return definition;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Add a new PDF table to the report definition.
        /// </summary>
        /// <param name="newName"></param>
        /// <param name="bounds"></param>
        /// <param name="pageNumber"></param>
        /// <returns></returns>
        public PDFTableDefinition AddNewTable(string newName, System.Drawing.Rectangle bounds, int pageNumber)
        {
            try
            {
                // Table names are made unique separately from field names, so a field and a table
                // may share the same name.
                string uniqueName = PDFReportUtils.GetUniqueTableName(this, newName);

                PDFTableDefinition added = new PDFTableDefinition()
                {
                    Name = uniqueName,
                    Bounds = bounds,
                    PageNumber = pageNumber,
                };

                // DeleteItem removes this handler again, so deleted tables stop raising
                // TableDefinitionUpdated through this report.
                added.DefinitionUpdated += Table_DefinitionUpdated;

                this.PDFTables.Add(added);

                this.TableDefinitionAdded?.Invoke(added, EventArgs.Empty);

                return added;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Handle changes in table definitions.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Table_DefinitionUpdated(Object sender, EventArgs e)
        {
            try
            {
                // The table that changed is forwarded as the sender so a listener can refresh just
                // that item.
                this.TableDefinitionUpdated?.Invoke(sender, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Delete an item (field or table definition) from our tracking.
        /// </summary>
        /// <param name="item"></param>
        public void DeleteItem(Object item)
        {
            try
            {
                // Any object that is neither a field nor a table definition, including null, is
                // ignored without error, and no event is raised for a deletion.
                if (item is PDFFieldDefinition fieldDef)
                {
                    // Unsubscribing before removal keeps a deleted definition that is still
                    // referenced elsewhere from raising update events through this report.
                    fieldDef.DefinitionUpdated -= Field_DefinitionUpdated;

                    // Remove uses the list's equality for the definition type and removes only the
                    // first match; a missing item is a no-op.
                    this.PDFFields.Remove(fieldDef);
                }
                else if (item is PDFTableDefinition tableDef)
                {
                    tableDef.DefinitionUpdated -= Table_DefinitionUpdated;

                    this.PDFTables.Remove(tableDef);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Get a combined list of all defined fields.
        /// </summary>
        /// <returns></returns>
        public List<PDFFieldDefinition> GetAllFields()
        {
            try
            {
                // This is the live list, not a copy, so changes made through it skip the renaming,
                // subscription and add events that AddField applies.
                return this.PDFFields;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Get a list of all PDF tables defined.
        /// </summary>
        /// <returns></returns>
        public List<PDFTableDefinition> GetAllTables()
        {
            try
            {
                // This is the live list, not a copy, so changes made through it skip the renaming,
                // subscription and add events that AddNewTable applies.
                return this.PDFTables;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        #endregion Public Instance Methods
    }
}
