/*
 * Defines the exception type for data source failures, with the usual constructors plus one used
 * during deserialization. That constructor brackets its body with tracing through a static logger
 * adapter: it asks whether to trace, logs entry and records a start timestamp, then logs leave on
 * both the normal and exception paths.
 */
using EnumsNET;


using System;
using System.Runtime.Serialization;
using RenveFen.Tracer.Serilog.Adapters;


namespace RenveFen.Client.Forms.Integration
{

	#region Exceptions
	[Serializable]
	public class DataSourceException : Exception
	{
		public DataSourceException() { }
		public DataSourceException(string message) : base(message) { }
		public DataSourceException(string message, Exception inner) : base(message, inner) { }
		protected DataSourceException(
		  SerializationInfo info,
		  StreamingContext context) : base(info, context)
		{
			const string methodName = ".ctor(SerializationInfo, StreamingContext)";
			string[] paramNames = new[] { "info", "context" };
			object[] paramValues = new object[] { info, context };
			Tuple<string, string>[] traceSettings = new[] { Tuple.Create("traceLevel", "2") };
			// Stays 0 when entry is not traced, so a later traced leave gets 0 as its start.
			long startTimestamp = 0;
			if (DataSourceException.logger.ShouldTrace(methodName, traceSettings, paramNames, paramValues))
			{
				DataSourceException.logger.TraceEnter(methodName, traceSettings, paramNames, paramValues);
				startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
			}
			try {
			}
			catch (Exception exception)
			{
				// The caught exception becomes the only traced value; the bare throw below keeps
				// its stack trace.
				paramNames = new[] { "$exception" };
				paramValues = new object[] { exception };
				traceSettings = new[] { Tuple.Create("traceLevel", "2") };
				if (DataSourceException.logger.ShouldTrace(methodName, traceSettings, paramNames, paramValues))
				{
					DataSourceException.logger.TraceLeave(methodName, traceSettings, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), paramNames, paramValues);
				}
				throw;
			}
			traceSettings = new[] { Tuple.Create("traceLevel", "2") };
			if (DataSourceException.logger.ShouldTrace(methodName, traceSettings, null, null))
			{
				DataSourceException.logger.TraceLeave(methodName, traceSettings, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
			}
		}
		/// <summary>
		/// Static initialization runs before any instance is built, so the constructor can use this
		/// logger.
		/// </summary>
		private static readonly LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(DataSourceException));
	}
	#endregion //Exceptions
}
