/*
 * Describes one journal template as an XmlObject with an ID, a description, and debit and credit
 * element strings; construction only traces.
 */
using System;
using RenveFen.Utilities;
using RenveFen.Tracer.Serilog.Adapters;
using System.Diagnostics;

namespace RenveFen.Data {
	public class JournalTemplate : XmlObject {
		private static LoggerAdapter _log = LogManagerAdapter.GetLogger(typeof(JournalTemplate));

		public int ID;		// Template Identifier
		public string Description;		// Template Description
		/// <summary>
		/// Both element strings start null after construction, since the constructor sets no
		/// fields.
		/// </summary>
		public string DRJournal;			// Template Debit Element
		public string CRJournal;			// Template Credit Element

		#region Tracer
		public JournalTemplate() : base("jnlTem") {
			Tuple<string, string>[] traceInfo = { Tuple.Create("traceLevel", "5") };
			long enterTimestamp = 0L;
			if (_log.ShouldTrace(".ctor()", traceInfo, null, null)) {
				_log.TraceEnter(".ctor()", traceInfo, null, null);
				// Taken only after TraceEnter, so the timestamp pair passed to TraceLeave brackets
				// the constructor body.
				enterTimestamp = Stopwatch.GetTimestamp();
			}
			if (_log.ShouldTrace(".ctor()", traceInfo, null, null)) {
				_log.TraceLeave(".ctor()", traceInfo, enterTimestamp, Stopwatch.GetTimestamp(), null, null);
			}
		}
		#endregion Tracer
	}
}
