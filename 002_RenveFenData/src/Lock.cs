using System;
using System.Linq;
using RenveFen.Utilities;
using RenveFen.Tracer.Serilog.Adapters;
using System.Diagnostics;

namespace RenveFen.Data {
	/// <summary>
	/// Record lock, serialized under the tag "lck". A new instance has an empty Guid for ID and
	/// InstanceID and the default DateTime for LockTime and LockExpiry until set.
	/// </summary>
	public class Lock : XmlObject {
		private static LoggerAdapter _log = LogManagerAdapter.GetLogger(typeof(Lock));

		/// <summary>
		/// Compile-time constant, so its value is copied into any assembly that uses it. Changing
		/// it needs those assemblies rebuilt.
		/// </summary>
		public const int LOCK_OVERRIDE = 15;	// lock time limit

		public Guid ID;		// local lock identifier (webservice inserted if lock record for this companyid already exists within a day)
		public string CalculationType;	// obsolete calculation type
		public long ItemID;		// lock id - maps to the [dbo].[tbViewTaxXML] table, field is ID column

		public bool isDummyLock;

		public bool isReviwer;
		public bool LockedByMe; // this is used in GetAllLockForView method.


		/// <summary>
		/// Kept apart from UserID so that two openings of the same record by the same user hold
		/// separate locks.
		/// </summary>
		public Guid InstanceID;	// need a instance id as potentially, the same user could open the same record and form multiple times = read locks
		public DateTime LockTime;	// variables in method don't pick up on this in the COM

		/// <summary>
		/// The form names are kept in one comma-separated string. A form name that contains a comma
		/// would split into two names.
		/// </summary>
		public string ScreenReferences; // Form names (comma separated) of all the forms that require an instance for the lock.

		public Int32 UserID;		// from dbo.tbLogin
		public string UserName;

		public string LockInfo;
		/// <summary>
		/// LockTime and LockExpiry are set on their own; nothing here works out one from the other
		/// or from LOCK_OVERRIDE.
		/// </summary>
		public DateTime LockExpiry;

		public bool Editable;

		#region Tracer
		public Lock() : base("lck") {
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
