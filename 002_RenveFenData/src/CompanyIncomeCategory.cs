using System;
using RenveFen.Utilities;
using RenveFen.Tracer.Serilog.Adapters;
using System.Diagnostics;

namespace RenveFen.Data {
	/// <summary>
	/// Income category for one company, serialized under the tag "cmpIncCat". Every value field
	/// starts at zero or false, and IsRefined starts as null.
	/// </summary>
	public class CompanyIncomeCategory : XmlObject {
		private static LoggerAdapter _log = LogManagerAdapter.GetLogger(typeof(CompanyIncomeCategory));

		public int ID;					// Auto number for CompanyIncomeCategory
		public int CompanyID;				// CompanyIncomeCategory Company identification number.
		public string Code;			// Mining Rental Income Category's code
		public string Description;			// Mining Rental Income/Industry Name
		public int Sequence;
		public MineTypeEnum MineType;			// Mining Rental Income type.
		public int MineNumber;			// Mine number assigned.
		public bool IsNewMine;				// Mining Rental Income New Mine.
		public bool IsIsolated;			// Mining Rental Income Isolated Mine.
		/// <summary>
		/// Three states: null means the refinement has not been stated, which is different from
		/// false.
		/// </summary>
		public bool? IsRefined;			// To indicate the mineral is refined or non refined

		#region Tracer
		public CompanyIncomeCategory() : base("cmpIncCat") {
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

		/// <summary>
		/// Returns Code alone, so the autocomplete text is the category code and not the
		/// Description. A null Code shows as blank.
		/// </summary>
		public override string ToString() {
			// for use in AutoCompleteStringCollection
			Tuple<string, string>[] traceInfo = { Tuple.Create("traceLevel", "4") };
			long enterTimestamp = 0L;
			if (_log.ShouldTrace("ToString()", traceInfo, null, null)) {
				_log.TraceEnter("ToString()", traceInfo, null, null);
				enterTimestamp = Stopwatch.GetTimestamp();
			}
			// Categories with the same Code produce the same string, so a lookup by text cannot
			// tell them apart.
			string result = Code;
			string[] names = { null };
			object[] values = { result };
			if (_log.ShouldTrace("ToString()", traceInfo, names, values)) {
				_log.TraceLeave("ToString()", traceInfo, enterTimestamp, Stopwatch.GetTimestamp(), names, values);
			}
			return result;
		}
		#endregion Tracer
	}
}
