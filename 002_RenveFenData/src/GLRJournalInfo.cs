/*
 * Holds one GLRJournalInfo entry as an XmlObject: an amount and its FC counterpart, a debit flag
 * with a Swap option, an optional account number, and separate additional text for the credit and
 * debit sides.
 */
using System;
using System.ComponentModel.DataAnnotations;
using RenveFen.Utilities;
using RenveFen.Tracer.Serilog.Adapters;
using System.Diagnostics;

namespace RenveFen.Data {
	public class GLRJournalInfo : XmlObject {
		private static LoggerAdapter _log = LogManagerAdapter.GetLogger(typeof(GLRJournalInfo));

		public long ID;				// equal to GLRAccount.ID
		public decimal Value;
		public string AccountNumber;		// account number not available for a group account
		public bool Debit;
		public bool Swap;			// for changing the debit flag
		public string AdditionalDataCredit;
		public string AdditionalDataDebit;
		public decimal FCValue;

		#region Tracer
		/// <summary>
		/// The constructor passes "glrJnlInf" to XmlObject and otherwise only writes trace entries,
		/// so every field starts at its default: false, zero or null.
		/// </summary>
		public GLRJournalInfo() : base("glrJnlInf") {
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
