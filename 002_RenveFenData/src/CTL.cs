/*
 * Carries one CTL record as public fields on an XmlObject, and its constructor does nothing beyond
 * writing trace-level-5 enter and leave entries.
 */
using System;
using RenveFen.Utilities;
using RenveFen.Tracer.Serilog.Adapters;
using System.Diagnostics;

namespace RenveFen.Data {
	public class CTL : XmlObject {
		private static LoggerAdapter _log = LogManagerAdapter.GetLogger(typeof(CTL));

		public int ID;
		public int TaxPeriodID;			// THIS TABLE IS NEW;
		public bool IsAccepted;
		/// <summary>
		/// Nullable, so it can stay unset (null), while the other numeric fields start at zero.
		/// </summary>
		public int? LastAcceptedTaxYearID;
		public decimal OpeningBalance;
		public decimal ClosingBalance;
		public decimal FCOpeningBalance;
		public decimal FCClosingBalance;

		#region Tracer
		public CTL() : base("itl") {
			Tuple<string, string>[] traceInfo = { Tuple.Create("traceLevel", "5") };
			long enterTimestamp = 0L;
			// TraceEnter and the start timestamp happen only when tracing is on for this call.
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
