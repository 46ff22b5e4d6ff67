/*
 * Carries three movement flags, Up, Down and Swap, as an XmlObject; all start false because the
 * constructor only traces.
 */
using System;
using RenveFen.Utilities;
using RenveFen.Tracer.Serilog.Adapters;
using System.Diagnostics;

namespace RenveFen.Data {
	public class Move : XmlObject {
		private static LoggerAdapter _log = LogManagerAdapter.GetLogger(typeof(Move));

		/// <summary>
		/// Up and Down are separate booleans, so nothing here stops both from being true at once.
		/// </summary>
		public bool Up;
		public bool Down;
		public bool Swap;	// for changing the debit flag

		#region Tracer
		public Move() : base("mov") {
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
