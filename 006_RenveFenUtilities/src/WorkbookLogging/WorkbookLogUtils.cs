using System;
using DevExpress.Spreadsheet;
using Newtonsoft.Json;

namespace RenveFen.Utilities.WorkbookLogging
{
    public class WorkbookLogUtils
    {
        /// <summary>
        /// Kinds of workbook change recorded in the log for auditing and undo.
        /// </summary>
        public enum WorkbookEvents
        {
            CellContentChanged,
            ColumnsDeleted,
            ColumnsInserted,
            RowsDeleted,
            RowsInserted,
            MapCellEnabled,
            MapCellDisabled,
            BalanceGroupingCreated,
            BalanceGroupingDeleted,
            ReconCellCreated,
            ReconCellDeleted,
            CommentAdded,
            CommentDeleted,
            DatasheetCreated,
            SheetAdded,
            SheetDeleted,
            SheetRenamed,
            WorkbookOpenedOk,
            WorkbookSavedOk,
            DataImportedToDatasheet,
            CommentInvalidatedByValueChanged,
            ConvertSSGLegacyReconToDXLegacyRecon,
            LegacyTrialBalanceImported,
            MappingCellMarkedForDelete,
            GroupingCellMarkedForDelete,
            Recon_SourceCell_Deleted,
            OutputCellValue,
            InputCellValue,
            CellMappingCreated
        }

        /// <summary>
        /// One logged workbook change, serialised with Newtonsoft.Json; members marked JsonIgnore
        /// are not written.
        /// </summary>
        public class WorkbookEventLogEntry
        {
            /// <summary>
            /// Every entry gets a fresh GUID and local-time stamp on construction; deserialisation
            /// overwrites them with the stored values.
            /// </summary>
            public string ID { get; set; } = Guid.NewGuid().ToString();
            public string EntryName { get; set; } = "";
            public string Description { get; set; } = "";
            public DateTime EventTimeStamp { get; set; } = DateTime.Now;
            public WorkbookEvents WorkbookEvent { get; set; }
            public string UserName { get; set; }
            /// <summary>
            /// A live spreadsheet Cell is excluded from JSON, so after loading it is null and the
            /// cell must be located again, for example through originalWorksheetName and
            /// originalCellAddress.
            /// </summary>
            [JsonIgnore]
            public Cell cell = null;
            public bool CanUndo { get; set; }
            /// <summary>
            /// This flag is excluded from JSON, so an entry read back from storage starts with it
            /// false.
            /// </summary>
            [JsonIgnore]
            public bool saved = false;

            /// <summary>
            /// Populated only for cell events where this event
            /// is the start of one or more events that have built up
            /// the cell's current value.  This means undoing a series of
            /// events for a single cell will
            /// result in the cell's content being restored to its
            /// original value.
            /// 
            /// For non cell events, and cells where this event is not the
            /// start of a series of build the value edits,this value
            /// is null
            /// </summary>
            public string originalCellAddress { get; set; }
            /// <summary>
            /// Populated only for cell events where this event
            /// is the start of one or more events that have built up
            /// the cell's current value.  This means undoing a series of
            /// events for a single cell will
            /// result in the cell's content being restored to its
            /// original value.
            /// 
            /// For non cell events, and cells where this event is not the
            /// start of a series of build the value edits,this value
            /// is null
            /// </summary>
            public string originalWorksheetName { get; set; }
        }

        public WorkbookLogUtils()
        {
        }
    }
}
