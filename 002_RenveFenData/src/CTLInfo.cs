/*
 * Holds a single CTLInfo value pair, Value and FCValue, keyed by a long ID and a tax year. The
 * constructor only traces its own entry and exit.
 */
using System;
using RenveFen.Utilities;
using RenveFen.Tracer.Serilog.Adapters;
using System.Diagnostics;

namespace RenveFen.Data {
	public class CTLInfo : XmlObject {
		private static LoggerAdapter _log = LogManagerAdapter.GetLogger(typeof(CTLInfo));

		/// <summary>
		/// Declared long, unlike the int ID in CTL, so values above 2,147,483,647 fit.
		/// </summary>
		public long ID;
		public Int32 TaxYearID;			// FK for tbGroupTaxYear
		public decimal Value;
		public decimal FCValue;

		#region Tracer
		public CTLInfo() : base("itlInf") {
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
