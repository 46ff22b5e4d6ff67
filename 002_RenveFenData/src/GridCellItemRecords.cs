/*
 * Builds a record for one grid cell, and flips a value's sign when it contradicts the sign the
 * caller expects, flagging which way it was flipped. The class is a plain property bag whose
 * constructor and accessors each wrap their work in a trace scope from the shared logger.
 * GetGridCellItemRecords reads none of the instance's own state. It always returns a new record,
 * filled only when a flip happens. The caller reads CellValue together with the Negetive or
 * Positive flag.
 */
using System;
using System.Reflection;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Tracer.Serilog;
using System.Runtime.CompilerServices;

namespace RenveFen.Data
{
    public class GridCellItemRecords
    {
        #region LoggerAdapter Members

        /// <summary>
        /// Shared by every instance and resolved once, using reflection to find the declaring type.
        /// </summary>
        private static LoggerAdapter s_logger = LogManagerAdapter.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #endregion

        int m_columnIndex;
        private int m_rowIndex;
        private decimal m_cellValue;
        private string m_itemDecription;
        private bool m_isNegetive;
        private bool m_isPositive;

        /// <summary>
        /// Apart from the Trace5 scope, nothing is set here, so fields keep their defaults: 0, null
        /// and false.
        /// </summary>
        public GridCellItemRecords()
        {
            using (s_logger.TraceMethodInformation(traceLevel: TracerSelector.Trace5))
            {
            }
        }

        /// <summary>
        /// Each accessor opens a Trace4 scope that is disposed once the read or write finishes;
        /// none of them validates or converts the value.
        /// </summary>
        public int columnIndex
        {
            get
            {
                using (s_logger.TraceMethodInformation(traceLevel: TracerSelector.Trace4))
                {
                    return this.m_columnIndex;
                }
            }
            set
            {
                using (s_logger.TraceMethodInformation(traceLevel: TracerSelector.Trace4))
                {
                    this.m_columnIndex = value;
                }
            }
        }
        public int RowIndex
        {
            get
            {
                using (s_logger.TraceMethodInformation(traceLevel: TracerSelector.Trace4))
                {
                    return this.m_rowIndex;
                }
            }
            set
            {
                using (s_logger.TraceMethodInformation(traceLevel: TracerSelector.Trace4))
                {
                    this.m_rowIndex = value;
                }
            }
        }
        public decimal CellValue
        {
            get
            {
                using (s_logger.TraceMethodInformation(traceLevel: TracerSelector.Trace4))
                {
                    return this.m_cellValue;
                }
            }
            set
            {
                using (s_logger.TraceMethodInformation(traceLevel: TracerSelector.Trace4))
                {
                    this.m_cellValue = value;
                }
            }
        }
        public string ItemDecription
        {
            get
            {
                using (s_logger.TraceMethodInformation(traceLevel: TracerSelector.Trace4))
                {
                    return this.m_itemDecription;
                }
            }
            set
            {
                using (s_logger.TraceMethodInformation(traceLevel: TracerSelector.Trace4))
                {
                    this.m_itemDecription = value;
                }
            }
        }
        /// <summary>
        /// On a record from GetGridCellItemRecords, true means a positive input was turned
        /// negative; on such a record at most one of Negetive and Positive is true.
        /// </summary>
        public bool Negetive
        {
            get
            {
                using (s_logger.TraceMethodInformation(traceLevel: TracerSelector.Trace4))
                {
                    return this.m_isNegetive;
                }
            }
            set
            {
                using (s_logger.TraceMethodInformation(traceLevel: TracerSelector.Trace4))
                {
                    this.m_isNegetive = value;
                }
            }
        }
        /// <summary>
        /// On a record from GetGridCellItemRecords, true means a negative input was turned
        /// positive.
        /// </summary>
        public bool Positive
        {
            get
            {
                using (s_logger.TraceMethodInformation(traceLevel: TracerSelector.Trace4))
                {
                    return this.m_isPositive;
                }
            }
            set
            {
                using (s_logger.TraceMethodInformation(traceLevel: TracerSelector.Trace4))
                {
                    this.m_isPositive = value;
                }
            }
        }

        /// <summary>
        /// Comparisons on the nullable result are lifted, so a null result fails both tests and
        /// falls through to the empty record. A zero result or one whose sign already matches does
        /// the same. Only a mismatch fills in value, indexes and description.
        /// </summary>
        public GridCellItemRecords GetGridCellItemRecords(int ColumnIndex, int rowIndex, string ItemDecripton, Nullable<decimal> result, bool validateNegetive)
        {

            using (s_logger.TraceMethodInformation(ColumnIndex, rowIndex, ItemDecripton, result, validateNegetive, traceLevel: TracerSelector.Trace4))
            {
                // The same multiplier negates the value in both branches.
                int cellValueDevider = -1;
                // When neither branch matches, this default record is returned: zero value, null
                // description, both flags false, and the row and column are not copied.
                GridCellItemRecords retObject = new GridCellItemRecords();
                // check if the result is bigger than zero & validateType is opposite to negetive number, Return the value with negetive sign.
                if (result > 0 && validateNegetive)
                {
                    retObject = new GridCellItemRecords()
                    {
                        Negetive = true
                    };
                    // For example, 25.5 with validateNegetive true becomes -25.5.
                    result = result * cellValueDevider;

                    // Value cannot throw here, because passing the > 0 test means result was not
                    // null.
                    retObject.CellValue = result.Value;

                    retObject.RowIndex = rowIndex;

                    retObject.columnIndex = ColumnIndex;

                    retObject.ItemDecription = ItemDecripton;
                }

                // check if the result is less than zero & validateType is a positive number, Return the value with positive sign.
                else if (result < 0 && !validateNegetive)
                {
                    retObject = new GridCellItemRecords()
                    {
                        Positive = true
                    };
                    // For example, -10 with validateNegetive false becomes 10.
                    result = result * cellValueDevider;

                    retObject.CellValue = result.Value;

                    retObject.RowIndex = rowIndex;

                    retObject.columnIndex = ColumnIndex;

                    retObject.ItemDecription = ItemDecripton;
                }

                return retObject;
            }
        }

    }
}
