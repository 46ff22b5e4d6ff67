/*
 * Pairs a layout XML string with a DataProviderDto and builds both in a single constructor call.
 * The constructor assigns both values through the public setters. As a result, each assignment is
 * traced at level 4 inside the constructor's own level-5 trace. The getters and setters use the
 * same ShouldTrace, TraceEnter and TraceLeave wrapping as CarbonTaxYearDto. Neither value is
 * checked or parsed: null and any string are stored as given.
 */
namespace RenveFen.Data.DTO.CarbonX
{
    using System;
    using System.ComponentModel.DataAnnotations;

    /// <summary>
    /// Unlike CarbonTaxYearDto, it has no base class, no Clone and no data annotations, and its
    /// only constructor needs both values, so it has no parameterless form.
    /// </summary>
    public class CarbonXControlDto
    {
        #region LoggerStaticFields

        /// <summary>
        /// One logger for the type, created at type initialisation and shared by all instances.
        /// </summary>
        private static readonly RenveFen.Tracer.Serilog.Adapters.LoggerAdapter logger = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(CarbonXControlDto));

        #endregion LoggerStaticFields

        #region PropertyPrivateFields

        /// <summary>
        /// Both fields hold what the constructor set until a caller replaces them through the
        /// public setters.
        /// </summary>
        private string layoutXml_;
        private DataProviderDto dataProvider_;

        #endregion PropertyPrivateFields

        /// <summary>
        /// Both parameters are traced together by name before either is assigned, so the entry
        /// record shows the full input even if a setter then fails.
        /// </summary>
        public CarbonXControlDto(string layoutXml, DataProviderDto dataProvider)
        {
            string[] paramNames = new[] { "layoutXml", "dataProvider" };
            object[] paramValues = new object[] { layoutXml, dataProvider };
            long timestamp = 0;
            // The constructor traces at level 5, one level above the setters it calls.
            if (logger.ShouldTrace(".ctor(String, DataProviderDto)", new[] { System.Tuple.Create("traceLevel", "5") }, paramNames, paramValues))
            {
                logger.TraceEnter(".ctor(String, DataProviderDto)", new[] { System.Tuple.Create("traceLevel", "5") }, paramNames, paramValues);
                timestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            try
            {
                // LayoutXml is set first, so if its setter throws, DataProvider is never assigned
                // and the exception moves on to the catch below.
                this.LayoutXml = layoutXml;
                this.DataProvider = dataProvider;
            }
            catch (Exception exception)
            {
                // A failure from either setter is traced first by that setter and then again here
                // at constructor level, before being rethrown unchanged.
                string[] exceptionNames = new[] { "$exception" };
                object[] exceptionValues = new object[] { exception };
                if (logger.ShouldTrace(".ctor(String, DataProviderDto)", new[] { System.Tuple.Create("traceLevel", "5") }, exceptionNames, exceptionValues))
                {
                    logger.TraceLeave(".ctor(String, DataProviderDto)", new[] { System.Tuple.Create("traceLevel", "5") }, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }

                throw;
            }

            // Reached only after both setters succeed; the leave record carries no values, since a
            // constructor returns none.
            if (logger.ShouldTrace(".ctor(String, DataProviderDto)", new[] { System.Tuple.Create("traceLevel", "5") }, null, null))
            {
                logger.TraceLeave(".ctor(String, DataProviderDto)", new[] { System.Tuple.Create("traceLevel", "5") }, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Holds the XML as plain text; nothing here parses or validates it, so malformed XML is
        /// stored without complaint.
        /// </summary>
        public string LayoutXml
        {
            get
            {
                long timestamp = 0;
                if (logger.ShouldTrace("get_LayoutXml()", new[] { System.Tuple.Create("traceLevel", "4") }, null, null))
                {
                    logger.TraceEnter("get_LayoutXml()", new[] { System.Tuple.Create("traceLevel", "4") }, null, null);
                    timestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                string return_;
                try
                {
                    // Returns the stored string, which may be null if the constructor received
                    // null.
                    return_ = this.layoutXml_;
                }
                catch (Exception exception)
                {
                    string[] exceptionNames = new[] { "$exception" };
                    object[] exceptionValues = new object[] { exception };
                    if (logger.ShouldTrace("get_LayoutXml()", new[] { System.Tuple.Create("traceLevel", "4") }, exceptionNames, exceptionValues))
                    {
                        logger.TraceLeave("get_LayoutXml()", new[] { System.Tuple.Create("traceLevel", "4") }, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                    }

                    throw;
                }

                string[] returnNames = new string[] { null };
                object[] returnValues = new object[] { return_ };
                if (logger.ShouldTrace("get_LayoutXml()", new[] { System.Tuple.Create("traceLevel", "4") }, returnNames, returnValues))
                {
                    logger.TraceLeave("get_LayoutXml()", new[] { System.Tuple.Create("traceLevel", "4") }, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), returnNames, returnValues);
                }

                return return_;
            }

            set
            {
                string[] paramNames = new[] { "value" };
                object[] paramValues = new object[] { value };
                long timestamp = 0;
                if (logger.ShouldTrace("set_LayoutXml(String)", new[] { System.Tuple.Create("traceLevel", "4") }, paramNames, paramValues))
                {
                    logger.TraceEnter("set_LayoutXml(String)", new[] { System.Tuple.Create("traceLevel", "4") }, paramNames, paramValues);
                    timestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                try
                {
                    // Stores the string as passed, null and empty text included.
                    this.layoutXml_ = value;
                }
                catch (Exception exception)
                {
                    string[] exceptionNames = new[] { "$exception" };
                    object[] exceptionValues = new object[] { exception };
                    if (logger.ShouldTrace("set_LayoutXml(String)", new[] { System.Tuple.Create("traceLevel", "4") }, exceptionNames, exceptionValues))
                    {
                        logger.TraceLeave("set_LayoutXml(String)", new[] { System.Tuple.Create("traceLevel", "4") }, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                    }

                    throw;
                }

                if (logger.ShouldTrace("set_LayoutXml(String)", new[] { System.Tuple.Create("traceLevel", "4") }, null, null))
                {
                    logger.TraceLeave("set_LayoutXml(String)", new[] { System.Tuple.Create("traceLevel", "4") }, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
                }
            }
        }

        /// <summary>
        /// Nothing here checks the provider for null, so getters can return null when the
        /// constructor or setter was given null.
        /// </summary>
        public DataProviderDto DataProvider
        {
            get
            {
                long timestamp = 0;
                if (logger.ShouldTrace("get_DataProvider()", new[] { System.Tuple.Create("traceLevel", "4") }, null, null))
                {
                    logger.TraceEnter("get_DataProvider()", new[] { System.Tuple.Create("traceLevel", "4") }, null, null);
                    timestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                DataProviderDto return_;
                try
                {
                    // Returns whatever the constructor or the setter last stored in dataProvider_.
                    return_ = this.dataProvider_;
                }
                catch (Exception exception)
                {
                    string[] exceptionNames = new[] { "$exception" };
                    object[] exceptionValues = new object[] { exception };
                    if (logger.ShouldTrace("get_DataProvider()", new[] { System.Tuple.Create("traceLevel", "4") }, exceptionNames, exceptionValues))
                    {
                        logger.TraceLeave("get_DataProvider()", new[] { System.Tuple.Create("traceLevel", "4") }, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                    }

                    throw;
                }

                string[] returnNames = new string[] { null };
                object[] returnValues = new object[] { return_ };
                if (logger.ShouldTrace("get_DataProvider()", new[] { System.Tuple.Create("traceLevel", "4") }, returnNames, returnValues))
                {
                    logger.TraceLeave("get_DataProvider()", new[] { System.Tuple.Create("traceLevel", "4") }, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), returnNames, returnValues);
                }

                return return_;
            }

            set
            {
                string[] paramNames = new[] { "value" };
                object[] paramValues = new object[] { value };
                long timestamp = 0;
                if (logger.ShouldTrace("set_DataProvider(DataProviderDto)", new[] { System.Tuple.Create("traceLevel", "4") }, paramNames, paramValues))
                {
                    logger.TraceEnter("set_DataProvider(DataProviderDto)", new[] { System.Tuple.Create("traceLevel", "4") }, paramNames, paramValues);
                    timestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }

                try
                {
                    // Accepts any value, null included; no link between this provider and the
                    // layout XML is checked.
                    this.dataProvider_ = value;
                }
                catch (Exception exception)
                {
                    string[] exceptionNames = new[] { "$exception" };
                    object[] exceptionValues = new object[] { exception };
                    if (logger.ShouldTrace("set_DataProvider(DataProviderDto)", new[] { System.Tuple.Create("traceLevel", "4") }, exceptionNames, exceptionValues))
                    {
                        logger.TraceLeave("set_DataProvider(DataProviderDto)", new[] { System.Tuple.Create("traceLevel", "4") }, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                    }

                    throw;
                }

                // Success leaves with null names and values, matching the other setters.
                if (logger.ShouldTrace("set_DataProvider(DataProviderDto)", new[] { System.Tuple.Create("traceLevel", "4") }, null, null))
                {
                    logger.TraceLeave("set_DataProvider(DataProviderDto)", new[] { System.Tuple.Create("traceLevel", "4") }, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
                }
            }
        }
    }
}
