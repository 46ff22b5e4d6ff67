/*
 * Lists OLE DB data sources: EnumerateProviders reads the root enumerator and returns one line per
 * source, while GetProvider returns an empty string for any key. The constructor holds no state
 * and only writes trace records. Each method traces at level 4 with an optional entry record, then
 * a leave record carrying the result or the exception, which is rethrown.
 */
using System;
using System.Data.OleDb;

using RenveFen.Tracer.Serilog.Adapters;
namespace RenveFen.Helpers
{
	/// <summary>
	/// Class OLEDBConnectionHelper.
	/// </summary>
	internal class OLEDBConnectionHelper
	{
		/// <summary>
		/// The CBR
		/// </summary>
		private static LoggerAdapter OLEDBConnectionHelperTracer = ((LoggerAdapter)(LogManagerAdapter.GetLogger(typeof(OLEDBConnectionHelper))));

		/// <summary>
		/// Initializes a new instance of the <see cref="OLEDBConnectionHelper"/> class.
		/// </summary>
		public OLEDBConnectionHelper()
		{
			// Level 4 is used for every trace check in this class. The try block is empty, so only
			// the entry and leave records are produced.
			System.Tuple<string, string>[] traceParams = { System.Tuple.Create("traceLevel", "4") };
			long startTimestamp = 0;
			if (OLEDBConnectionHelperTracer.ShouldTrace(".ctor()", traceParams, (string[])null, (object[])null))
			{
				OLEDBConnectionHelperTracer.TraceEnter(".ctor()", traceParams, (string[])null, (object[])null);
				startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
			}
			try
			{
			}
			catch (System.Exception exception)
			{
				string[] exceptionNames = { "$exception" };
				object[] exceptionValues = { exception };
				traceParams = new[] { System.Tuple.Create("traceLevel", "4") };
				if (OLEDBConnectionHelperTracer.ShouldTrace(".ctor()", traceParams, exceptionNames, exceptionValues))
				{
					OLEDBConnectionHelperTracer.TraceLeave(".ctor()", traceParams, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
				}

				throw;
			}
			traceParams = new[] { System.Tuple.Create("traceLevel", "4") };
			if (OLEDBConnectionHelperTracer.ShouldTrace(".ctor()", traceParams, (string[])null, (object[])null))
				OLEDBConnectionHelperTracer.TraceLeave(".ctor()", traceParams, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), (string[])null, (object[])null);
		}

		/// <summary>
		/// Enumerates the providers.
		/// </summary>
		/// <returns>System.String.</returns>
		public string EnumerateProviders()
		{
			System.Tuple<string, string>[] traceParams = { System.Tuple.Create("traceLevel", "4") };
			long startTimestamp = 0;
			if (OLEDBConnectionHelperTracer.ShouldTrace("EnumerateProviders()", traceParams, (string[])null, (object[])null))
			{
				OLEDBConnectionHelperTracer.TraceEnter("EnumerateProviders()", traceParams, (string[])null, (object[])null);
				startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
			}
			string result;
			try
			{
				string results = "";
				// The root enumerator lists the OLE DB sources registered on the machine.
				// System.Data.OleDb works only on Windows.
				OleDbDataReader rowsReturned = OleDbEnumerator.GetRootEnumerator();

				// Read advances one row at a time and returns false after the last one, so a
				// machine with no registered sources yields an empty string.
				while (rowsReturned.Read())
				{
					// Column 0 holds the source name and column 2 its description, giving lines
					// such as Name,Description followed by a newline. A null or empty value leaves
					// just the comma.
					results +=
						  rowsReturned[0]?.ToString()
						+ "," + rowsReturned[2]?.ToString()
						+ "\n";
				}
				result = results;
			}
			catch (System.Exception exception)
			{
				string[] exceptionNames = { "$exception" };
				object[] exceptionValues = { exception };
				traceParams = new[] { System.Tuple.Create("traceLevel", "4") };
				if (OLEDBConnectionHelperTracer.ShouldTrace("EnumerateProviders()", traceParams, exceptionNames, exceptionValues))
				{
					OLEDBConnectionHelperTracer.TraceLeave("EnumerateProviders()", traceParams, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
				}

				throw;
			}
			string[] returnNames = { null };
			object[] returnValues = { result };
			traceParams = new[] { System.Tuple.Create("traceLevel", "4") };
			if (OLEDBConnectionHelperTracer.ShouldTrace("EnumerateProviders()", traceParams, returnNames, returnValues))
				OLEDBConnectionHelperTracer.TraceLeave("EnumerateProviders()", traceParams, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), returnNames, returnValues);
			return result;
		}

		/// <summary>
		/// Gets the provider.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <returns>System.String.</returns>
		public string GetProvider(string key)
		{
			string[] argNames = { "key" };
			object[] argValues = { key };
			System.Tuple<string, string>[] traceParams = { System.Tuple.Create("traceLevel", "4") };
			long startTimestamp = 0;
			if (OLEDBConnectionHelperTracer.ShouldTrace("GetProvider(String)", traceParams, argNames, argValues))
			{
				OLEDBConnectionHelperTracer.TraceEnter("GetProvider(String)", traceParams, argNames, argValues);
				startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
			}
			string result;
			try
			{
				// The key is not used, and every call returns an empty string.
				result = "";
			}
			catch (System.Exception exception)
			{
				string[] exceptionNames = { "$exception" };
				object[] exceptionValues = { exception };
				traceParams = new[] { System.Tuple.Create("traceLevel", "4") };
				if (OLEDBConnectionHelperTracer.ShouldTrace("GetProvider(String)", traceParams, exceptionNames, exceptionValues))
				{
					OLEDBConnectionHelperTracer.TraceLeave("GetProvider(String)", traceParams, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
				}

				throw;
			}
			string[] returnNames = { null };
			object[] returnValues = { result };
			traceParams = new[] { System.Tuple.Create("traceLevel", "4") };
			if (OLEDBConnectionHelperTracer.ShouldTrace("GetProvider(String)", traceParams, returnNames, returnValues))
				OLEDBConnectionHelperTracer.TraceLeave("GetProvider(String)", traceParams, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), returnNames, returnValues);
			return result;
		}
	}
}
