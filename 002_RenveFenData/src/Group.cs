using System;
using System.Linq;
using RenveFen.Utilities;
using RenveFen.Tracer.Serilog.Adapters;
using System.Diagnostics;

namespace RenveFen.Data {
	/// <summary>
	/// Company group, serialized under the tag "grp". Every field starts at its type default, so
	/// SortMode begins at the enum's zero value and DesignatedEntity begins as null.
	/// </summary>
	public class Group : XmlObject {
		private static LoggerAdapter _log = LogManagerAdapter.GetLogger(typeof(Group));

		public Int32 ID;			// Auto number for Group
		public string Name;			// Text box for Group Name
		public bool MappingRequired;		// Checkbox for Mapping Indicator
		public bool ForeignCompanyTax;		// Checkbox for Foreign Company Check
		public decimal StartingRate;		// Text box for Tax Rate
		public bool ExcludeFromAllCompaniesList;	// Check box for toggling the exclusion of the group from the all companies lists.
		public GroupSortMode SortMode;		// Enum (CS, NP, GP, IP, XP) for toggling the sort of the topsheet
		public bool IsTaxPayer;			// Checkbox for identifying a loss-making group in a taxpayer/pool scenario, could be tax1465
		public bool IsCBCGroup;			// Check box for entities that belong to the CBC Group
		/// <summary>
		/// Object reference, held next to the nullable company id below. Nothing here keeps the two
		/// in step, so code setting one has to set the other.
		/// </summary>
		public Company DesignatedEntity;	// Check box for entities that are designated to submit the CbC notfication Information Reporting
		public int? DesignatedEntityCompanyID;

		#region Tracer
		public Group() : base("grp") {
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
		/// Returns Name as it stands and nothing else. A group with a null or empty Name therefore
		/// shows as blank in an autocomplete list, and two groups with the same Name cannot be told
		/// apart there.
		/// </summary>
		public override string ToString() {
			// for use in AutoCompleteStringCollection
			Tuple<string, string>[] traceInfo = { Tuple.Create("traceLevel", "4") };
			long enterTimestamp = 0L;
			if (_log.ShouldTrace("ToString()", traceInfo, null, null)) {
				_log.TraceEnter("ToString()", traceInfo, null, null);
				enterTimestamp = Stopwatch.GetTimestamp();
			}
			string result = Name;
			string[] names = { null };
			object[] values = { result };
			// The returned value is passed to the leave trace under an unnamed entry, so the
			// result is logged only when tracing at level 4 is on.
			if (_log.ShouldTrace("ToString()", traceInfo, names, values)) {
				_log.TraceLeave("ToString()", traceInfo, enterTimestamp, Stopwatch.GetTimestamp(), names, values);
			}
			return result;
		}
		#endregion Tracer
	}
}
