/*
 * Holds one mapping tag as an XmlObject with its ID, name and decimal amount; the constructor
 * performs only tracing.
 */
using System;
using RenveFen.Utilities;
using RenveFen.Tracer.Serilog.Adapters;
using System.Diagnostics;

namespace RenveFen.Data {
	public class MapInfo : XmlObject {
		private static LoggerAdapter _log = LogManagerAdapter.GetLogger(typeof(MapInfo));

		public long ID;			// Tag ID -- equals Journal ID -- FK to GLRAccount ID
		public string Name;			// Mapping Tag Name
		/// <summary>
		/// Decimal, like the other amount fields in these types, so base-10 values such as 0.10 are
		/// stored exactly.
		/// </summary>
		public decimal Amount;

		#region Tracer
		public MapInfo() : base("mapInf") {
			Tuple<string, string>[] traceInfo = { Tuple.Create("traceLevel", "5") };
			long enterTimestamp = 0L;
			if (_log.ShouldTrace(".ctor()", traceInfo, null, null)) {
				_log.TraceEnter(".ctor()", traceInfo, null, null);
				enterTimestamp = Stopwatch.GetTimestamp();
			}
			if (_log.ShouldTrace(".ctor()", traceInfo, null, null)) {
				_log.TraceLeave(".ctor()", traceInfo, enterTimestamp, Stopwatch.GetTimestamp(), null, null);
			}
		}
		#endregion Tracer
	}
}
