/*
 * Wraps a single journal identifier in an XmlObject; the constructor adds only tracing.
 */
using System;
using RenveFen.Utilities;
using RenveFen.Tracer.Serilog.Adapters;
using System.Diagnostics;

namespace RenveFen.Data {
	public class Journal : XmlObject {
		private static LoggerAdapter _log = LogManagerAdapter.GetLogger(typeof(Journal));

		public int ID;		// tbJournal

		#region Tracer
		/// <summary>
		/// Nothing sets ID here, so a new Journal holds 0 until a caller assigns it.
		/// </summary>
		public Journal() : base("jnl") {
			Tuple<string, string>[] traceInfo = { Tuple.Create("traceLevel", "5") };
			long enterTimestamp = 0L;
			if (_log.ShouldTrace(".ctor()", traceInfo, null, null)) {
				_log.TraceEnter(".ctor()", traceInfo, null, null);
				enterTimestamp = Stopwatch.GetTimestamp();
			}
			// The leave entry is checked separately from the enter entry, each through its own
			// ShouldTrace call.
			if (_log.ShouldTrace(".ctor()", traceInfo, null, null)) {
				_log.TraceLeave(".ctor()", traceInfo, enterTimestamp, Stopwatch.GetTimestamp(), null, null);
			}
		}
		#endregion Tracer
	}
}
