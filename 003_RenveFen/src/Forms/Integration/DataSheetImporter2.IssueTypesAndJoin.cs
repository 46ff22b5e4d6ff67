/*
 * Holds the mapping-issue types for a datasheet import and the step that joins previously imported
 * rows with newly loaded ones. isuProcessIncoming refreshes the incoming preview and, only when
 * that succeeds, the outgoing one. createJoinedTable remaps the grid's table through the current
 * import definition and loads the previous version's table from bytes. It then merges the two by
 * unique key, carrying the keys in _deletedKeysToKeep, and writes the merge result into the target
 * worksheet. Progress is reported to the wait controller at 25 and 55, and any exception becomes
 * an error message box with a null result.
 */
using DevExpress.Spreadsheet;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraLayout;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Data.DataIntegration;
using RenveFen.Framework;
using RenveFen.UserControls.Base;
using RenveFen.Utilities;
using Task = System.Threading.Tasks.Task;

namespace RenveFen.Forms.Integration {
    public partial class DataSheetImporter2 : AutoCloseBaseForm, IIntegrationDataObjectProvider {

        private static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter log = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(DataSheetImporter2));


        #region Inner classes...

        /// <summary>
        /// Describes a contiguous run of merged rows by start index and size, with NextBlockStart
        /// derived from them.
        /// </summary>
        public class ThreadBlockInfo
        {
            public int BlockStart;
            public int NextBlockStart;
            public int BlockSize;

            /// <summary>
            /// For start 20 and size 20, NextBlockStart is 41.
            /// </summary>
            public ThreadBlockInfo(int start, int size) {
                BlockStart = start;
                BlockSize = size;
                NextBlockStart = start + size + 1;
            }
        }

        // when trying to remove a row that's still merged, it should ask you if you want to remove the row.
        public class RemovedRowIssue : MappingIssue {
            /// <summary>
            /// Keep becomes the issue's Checked value, so the row's default answer to the keep
            /// question comes from the caller.
            /// </summary>
            public RemovedRowIssue(string keyValue, bool keep) {
                // A null key throws at once, so Message always has a key to show.
                KeyValue = keyValue ?? throw new ArgumentNullException(nameof(keyValue));
                Keep = keep;
            }

            public string KeyValue { get; }

            public bool Keep { get; }

            public override string Message {
                get { return "The row with key " + KeyValue + " will be removed. Keep it?"; }
            }

            public override bool Checked {
                get { return Keep; }
            }
        }

        /// <summary>
        /// Raised for an unmapped unique key column; Checked is fixed at false because there is no
        /// choice to make.
        /// </summary>
        public class UnmappedKeyIssue : MappingIssue {
            public override string Message {
                get { return "The unique key column for the datasheet is not mapped."; }
            }

            public override bool Checked {
                get { return false; }
            }
        }

        public class NotUniqueKeyMappingIssue : MappingIssue {
            /// <summary>
            /// Naming the source column lets Message say which mapped column holds duplicate
            /// values.
            /// </summary>
            public NotUniqueKeyMappingIssue(string sourceColumn) {
                SourceColumn = sourceColumn ?? throw new ArgumentNullException(nameof(sourceColumn));
            }

            public string SourceColumn { get; }

            public override string Message {
                get { return SourceColumn + " is mapped to the unique key column for this datasheet, but it does not contain unique values."; }
            }

            public override bool Checked {
                get { return false; }
            }
        }

        /// <summary>
        /// Unlike the other issues, a null column name is accepted here and appears as empty text
        /// in Message.
        /// </summary>
        public class MappedColumnRemovedIssue : MappingIssue {
            public MappedColumnRemovedIssue(string columnName) {
                ColumnName = columnName;
            }

            public string ColumnName { get; }

            public override string Message {
                get { return "The column that was mapped to '" + ColumnName + "' has been removed"; }
            }

            public override bool Checked {
                get { return false; }
            }
        }

        /// <summary>
        /// Base for every issue above: each subclass supplies the text to show and the Checked
        /// state as read-only properties.
        /// </summary>
        public abstract class MappingIssue {
            protected MappingIssue() { }

            public abstract string Message { get; }
            public abstract bool Checked { get; }

        }
        #endregion



        private void isuProcessIncoming(WaitOperationManager.BlockingWaitOperationController controller)
        {
            var userControl = this.FindSelectedUserControl();
            // The outgoing preview is built from the incoming one, so it is skipped when the
            // incoming update returns false.
            if (UpdateIncomingPreview(userControl, controller))
            {
                UpdateOutgoingPreview(controller);
            }
        }

        private DataTable createJoinedTable(WaitOperationManager.BlockingWaitOperationController controller, MeasuredWaitOperationTask operationTask)
        {
            try
            {
                var incomingTable = dataGridView1.DataSource as DataTable;
                // A grid with no DataTable source gives an empty incoming table; otherwise the
                // table is turned into bytes and rebuilt through the definition's column mapping.
                if (incomingTable == null) incomingTable = new DataTable(); else incomingTable = _currentImportDefinition.GetMappedDataTableFromBytes(incomingTable.GetBytes());
                // A zero-length byte array stands for no previous version and gives an empty
                // table.
                var previousTable = _currentImportDefinition.PreviousVersionDataTableBytes?.Length == 0 ? new DataTable() : _currentImportDefinition.PreviousVersionDataTableBytes.GetTable();
                controller.UpdateOperation(operationTask.UpdateTask(null, 25));
                // Rows are matched by key: the unique identifier column's value when the row's
                // table has that column, otherwise the first column, both as strings.
                OrderedListMergeResult<DataRow> mergeResult = OrderedListMerger.Merge<DataRow, string>(
                    previousTable.Rows.Cast<DataRow>(),
                    incomingTable.Rows.Cast<DataRow>(),
                    _deletedKeysToKeep,
                    (row) => { return row.Table.Columns.Contains(_currentImportDefinition.IntegrationDefinition.UniqueIdentifierIntegrationColumn.Name) ? row[_currentImportDefinition.IntegrationDefinition.UniqueIdentifierIntegrationColumn.Name].ToString() : row[0].ToString(); },
                    (items, getKeyFunc) => {
                        // Each side is sorted with NaturalComparer on that key before merging.
                        return items.OrderBy(getKeyFunc, new NaturalComparer());
                    });
                controller.UpdateOperation(operationTask.UpdateTask(null, 55));
                List<ThreadBlockInfo> blocks = new List<ThreadBlockInfo>();
                int blockSize = 20;
                // With 45 merged rows, the loop makes blocks starting at 0 and 20 of size 20 and
                // one at 40 of size 5, and stops when i reaches 60.
                int numBlocks = mergeResult.FullResult.Count;
                if (numBlocks > blockSize) {
                    for (int i = 0; i <= numBlocks; i += blockSize)
                    {
                        if (i + blockSize > numBlocks)
                        {
                            ThreadBlockInfo b = new ThreadBlockInfo(i, numBlocks - i);
                            blocks.Add(b);
                        }
                        else
                        {
                            ThreadBlockInfo b = new ThreadBlockInfo(i, blockSize);
                            blocks.Add(b);
                        }
                    }
                }
                else {
                    ThreadBlockInfo b = new ThreadBlockInfo(0, numBlocks);
                    blocks.Add(b);
                }

                int rowsImported;
                // The worksheet is hidden while rows are written into it and shown again
                // afterwards.
                _targetWorksheet.Visible = false;
                IntegrationDefinitionUtils.ImportDataIntoDesignedWorksheet2(_currentImportDefinition, _targetWorksheet,
                mergeResult, out rowsImported, Int32.MaxValue, false);
                _targetWorksheet.Visible = true;

                // The caller gets the remapped incoming table, not the merged rows, which live
                // only in the worksheet.
                return incomingTable;
            }
            catch (Exception e) {
                // Any failure during remapping, merging or writing ends up here, and the
                // exception's message is appended to the dialog text.
                controller.ShowMessageBox(
                    "An error occurred trying to import the data to the worksheet in the workbook.  Please check the selected options and try again." +
                    Environment.NewLine + Environment.NewLine + " The error was: " + e.Message,
                    "Error importing data to workbook", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return null;
            }
        }
    }
}
