/*
 * A grid cell that holds DateTime values, displays them as day, abbreviated month and four-digit
 * year, and edits them through a calendar editing control. The constructor and each override wrap
 * their work in TraceEnter and TraceLeave. These ask the shared logger whether to trace and time
 * the call with Stopwatch timestamps. When an exception is thrown, it is recorded under the name
 * "$exception" and rethrown. InitializeEditingControl keeps the cell value at or above the
 * control's minimum date and falls back to the current time for empty cells.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Helpers.GridView
{
    public class DataGridViewCalendarCell : DataGridViewTextBoxCell
    {
        /// <summary>
        /// One static logger shared by every cell instance; it is the only state TraceEnter and
        /// TraceLeave use.
        /// </summary>
        private static LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(DataGridViewCalendarCell));

        public DataGridViewCalendarCell()
            : base()
        {
            const string methodName = ".ctor()";
            var startTicks = TraceEnter(methodName, null, null);
            try
            {
                // The format applies only to how the value is displayed, so any time-of-day part
                // of the DateTime is hidden but kept.
                base.Style.Format = "dd MMM yyyy";
            }
            catch (Exception ex)
            {
                TraceLeave(methodName, startTicks, new[] { "$exception" }, new object[] { ex });
                // A bare throw keeps the original stack trace after the exception has been traced.
                throw;
            }
            TraceLeave(methodName, startTicks, null, null);
        }

        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            const string methodName = "InitializeEditingControl(Int32, Object, DataGridViewCellStyle)";
            var startTicks = TraceEnter(methodName, new string[] { "rowIndex", "initialFormattedValue", "dataGridViewCellStyle" },
                new object[] { rowIndex, initialFormattedValue, dataGridViewCellStyle });

            try
            {
                // The base call runs first so the grid's editing control is set up before it is
                // cast and given a value below.
                base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);

                DataGridViewCalendarEditingControl ctl = DataGridView.EditingControl as DataGridViewCalendarEditingControl;

                // A stored date earlier than the control's MinDate is raised to MinDate and
                // written back into the cell. This keeps the control from being handed a date
                // below its minimum.
                if (Value != null)
                {
                    object dynVal = Value;

                    if (dynVal is DateTime)
                    {
                        DateTime dt = (DateTime)dynVal;

                        if (dt < ctl.MinDate)
                        {
                            Value = ctl.MinDate;
                        }
                    }
                }

                // An empty cell, such as one in the new row, starts editing at DefaultNewRowValue.
                // Convert.ToDateTime turns a non-DateTime value, such as a string, into a date
                // before it reaches the control.
                if (Value == null)
                {
                    ctl.Value = Convert.ToDateTime(DefaultNewRowValue);
                }
                else
                {
                    ctl.Value = Convert.ToDateTime(Value);
                }
            }
            catch (Exception ex)
            {
                TraceLeave(methodName, startTicks, new[] { "$exception" }, new object[] { ex });
                throw;
            }
            TraceLeave(methodName, startTicks, null, null);
        }

        /// <summary>
        /// The grid creates an editing control of this type when editing starts, which is the type
        /// InitializeEditingControl casts to.
        /// </summary>
        public override Type EditType
        {
            get
            {
                const string methodName = "get_EditType()";
                var startTicks = TraceEnter(methodName, null, null);
                Type retVal;
                try
                {
                    retVal = typeof(DataGridViewCalendarEditingControl);
                }
                catch (Exception ex)
                {
                    TraceLeave(methodName, startTicks, new[] { "$exception" }, new object[] { ex });
                    throw;
                }
                // A single null name marks the traced value as the return value rather than a
                // parameter.
                TraceLeave(methodName, startTicks, new string[] { null }, new object[] { retVal });
                return retVal;
            }
        }

        public override Type ValueType
        {
            get
            {
                const string methodName = "get_ValueType()";
                var startTicks = TraceEnter(methodName, null, null);
                Type returnVal;

                try
                {
                    returnVal = typeof(DateTime);
                }
                catch (Exception ex)
                {
                    TraceLeave(methodName, startTicks, new[] { "$exception" }, new object[] { ex });
                    throw;
                }
                TraceLeave(methodName, startTicks, new string[] { null }, new object[] { returnVal });
                return returnVal;
            }
        }

        public override object DefaultNewRowValue
        {
            get
            {
                const string methodName = "get_DefaultNewRowValue()";
                var startTicks = TraceEnter(methodName, null, null);
                object returnVal;

                try
                {
                    // DateTime.Now is read on each get, so a new row gets the moment it is asked
                    // for, including a time of day that the display format hides.
                    returnVal = DateTime.Now;
                }
                catch (Exception ex)
                {
                    TraceLeave(methodName, startTicks, new[] { "$exception" }, new object[] { ex });
                    throw;
                }
                TraceLeave(methodName, startTicks, new string[] { null }, new object[] { returnVal });
                return returnVal;
            }
        }

        private static Tuple<string, string>[] TraceConfiguration()
        {
            // A single setting, trace level "5", is built fresh on every call and passed to both
            // ShouldTrace and the trace call.
            return new[] { Tuple.Create("traceLevel", "5") };
        }

        private static long TraceEnter(string methodName, string[] paramNames, object[] paramValues)
        {
            var configuration = TraceConfiguration();
            if (log.ShouldTrace(methodName, configuration, paramNames, paramValues))
            {
                log.TraceEnter(methodName, configuration, paramNames, paramValues);
                // A timestamp is returned only when tracing is on; otherwise the result is 0, and
                // that 0 becomes the start value passed to TraceLeave.
                return Stopwatch.GetTimestamp();
            }
            return 0;
        }

        private static void TraceLeave(string methodName, long startTicks, string[] paramNames, object[] paramValues)
        {
            var configuration = TraceConfiguration();
            // The decision to trace is asked again with the leave-time names and values, so it can
            // differ from the decision made on entry.
            if (log.ShouldTrace(methodName, configuration, paramNames, paramValues))
            {
                log.TraceLeave(methodName, configuration, startTicks, Stopwatch.GetTimestamp(), paramNames, paramValues);
            }
        }
    }
}
