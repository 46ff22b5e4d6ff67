/*
 * Builds the EF6 `DB` context through a factory type, wrapping the construction in entry and exit
 * tracing. `Create` checks `ShouldTrace` before each trace call. The constructor's result or
 * exception is reported to `TraceLeave` with the start and end timestamps. A failure is logged and
 * then rethrown unchanged.
 */
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.CodeDom.Compiler;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Infrastructure.Annotations;
using System;
using System.Diagnostics;
using System.Data.Entity.Migrations;
using System.Data.SqlTypes;
using System.Data.SqlClient;
using System.Security.Principal;
using System.Runtime.CompilerServices;
using System.Security.AccessControl;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Framework.Model
{
	//they needed this for EF6 migration command line tools to work
	//this way if no configuration is specified it will default to using the default connection string
	public class DBFactory : IDbContextFactory<DB>
	{
		static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter logger = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(DBFactory));
		public DB Create()
		{
            var traceOptions = new[] { Tuple.Create("traceLevel", "1") };
            string[] noNames = null;
            object[] noValues = null;
            long startTime = 0;
            // Tracing runs only when the logger allows it. The timestamp is taken after
            // `TraceEnter`, so the time spent writing the entry record is left out of the measured
            // span.
            if (logger.ShouldTrace("Create()", traceOptions, noNames, noValues))
            {
                logger.TraceEnter("Create()", traceOptions, noNames, noValues);
                startTime = Stopwatch.GetTimestamp();
            }
            DB result;
            try
            {
				result = new DB();
            }
            catch (Exception exception)
            {
                var exceptionNames = new string[] { "$exception" };
                var exceptionValues = new object[] { exception };
                if (logger.ShouldTrace("Create()", traceOptions, exceptionNames, exceptionValues))
                {
                    logger.TraceLeave("Create()", traceOptions, startTime, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                // A bare `throw` keeps the original stack trace, so the caller sees the
                // constructor's own failure.
                throw;
            }
            // A single null name pairs with the returned context, marking it as the return value.
            var resultNames = new string[] { null };
            var resultValues = new object[] { result };
            if (logger.ShouldTrace("Create()", traceOptions, resultNames, resultValues))
            {
                logger.TraceLeave("Create()", traceOptions, startTime, Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            return result;
		}
		
	}
}
