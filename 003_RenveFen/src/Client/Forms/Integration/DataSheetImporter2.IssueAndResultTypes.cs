/*
 * Defines the nested types that a data-sheet importer form uses to report on its work. These
 * include a shared logger, an enum of outcomes for writing to the target sheet, a record of a row
 * parse error, and a descriptor for a block of rows handed to a thread. A family of mapping issues
 * derives from abstract MappingIssue, and each supplies a message and a Checked flag. Only
 * RemovedRowIssue takes Checked from its input; the others return false.
 */
using System;
using RenveFen.Client.Forms.Base;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Forms.Integration
{
    public partial class DataSheetImporter2 : AutoCloseBaseForm, IIntegrationDataObjectProvider
    {
        private static LoggerAdapter _log = LogManagerAdapter.GetLogger(typeof(DataSheetImporter2));
        
        /// <summary>
        /// Splits failures into invalid data and any other cause, so callers can react to bad input
        /// separately.
        /// </summary>
        public enum WriteToTargetSheetOutcomes
        {
            Success,
            Failed_Invalid_Data,
            Failed_Other
        }

        /// <summary>
        /// Ties one parse failure to a row number and a column name.
        /// </summary>
        public class IncomingDataRowParseError
        {
            public int rowID;
            public string columnName;
            public string errorDescription; // Do not use for UI purposes

            public IncomingDataRowParseError(int RowID, string ColumnName, string ErrorDescription)
            {
                rowID = RowID;
                columnName = ColumnName;
                errorDescription = ErrorDescription;
            }
        }

        #region ThreadsBlockInfo class and support methods
        /// <summary>
        /// NextBlockStart is start + size + 1, so start 0 with size 100 gives 101.
        /// </summary>
        public class ThreadBlockInfo
        {
            public int BlockStart;
            public int NextBlockStart;
            public int BlockSize;
            public ThreadBlockInfo(int start, int size)
            {
                BlockStart = start;
                BlockSize = size;
                NextBlockStart = start + size + 1;
            }
        }
        #endregion

        public class RemovedRowIssue : MappingIssue
        {
            public RemovedRowIssue(string keyValue, bool keep)
            {
                // A null key throws ArgumentNullException, so Message always contains a key.
                KeyValue = keyValue ?? throw new ArgumentNullException(nameof(keyValue));
                Keep = keep;
            }

            public string KeyValue { get; }
            public bool Keep { get; }

            public override string Message =>
                "The row with key " + KeyValue + " will be removed.";

            /// <summary>
            /// Checked reflects the Keep value given at construction.
            /// </summary>
            public override bool Checked =>
                Keep;
        }

        public class UnmappedKeyIssue : MappingIssue 
        {
            public override string Message =>
                "The unique key column for the datasheet is not mapped.";

            public override bool Checked =>
                false;
        }
        

        public class NotUniqueKeyMappingIssue : MappingIssue
        {
            public NotUniqueKeyMappingIssue(string sourceColumn)
            {
                SourceColumn = sourceColumn ?? throw new ArgumentNullException(nameof(sourceColumn));
            }

            public string SourceColumn { get; }
            
            public override string Message =>
                SourceColumn + " is mapped to the unique key column for this datasheet, but it does not contain unique values.";
            
            public override bool Checked =>
                false;
        }

        public class MappedColumnRemovedIssue : MappingIssue
        {
            public MappedColumnRemovedIssue(string columnName)
            {
                // There is no null check here; a null name concatenates as empty text, which
                // leaves empty quotes in Message.
                ColumnName = columnName;
            }

            public string ColumnName { get; }

            public override string Message =>
                "The column that was mapped to '" + ColumnName + "' has been removed";
            
            public override bool Checked =>
                false;
        }

        /// <summary>
        /// Each subclass must supply its own message text and Checked value.
        /// </summary>
        public abstract class MappingIssue
        {
            public abstract string Message { get; }
            public abstract bool Checked { get; }
        }
    }
}
