/*
 * Defines an entity record for a lock held on an item by an instance, with annotations that cap
 * text lengths and mark fields as required. A new Lock gets a fresh GUID key, local-time creation
 * and modification stamps, and an active flag, and the caller sets the remaining values. ToString
 * builds a one-line summary and wraps that work in the class's tracing pattern: it asks the static
 * logger whether to trace, records entry and a start timestamp, and on leaving logs either the
 * result or the exception.
 */
namespace RenveFen.Framework.Model {
	using System;
	using System.ComponentModel.DataAnnotations;
	using System.ComponentModel.DataAnnotations.Schema;
	using System.Diagnostics;
	using System.Globalization;
	using RenveFen.Tracer.Serilog.Adapters;

	public class Lock {

		// Fields.

		private static LoggerAdapter s_logger = LogManagerAdapter.GetLogger(typeof(Lock));


		// Constructors.

		public Lock() {
			// Each new Lock draws its own random GUID as its key when it is constructed.
			this.LockID = Guid.NewGuid();
			this.DateCreated = DateTime.Now;
			// DateTime.Now is read twice, so DateModified can be a few ticks later than
			// DateCreated; both are local time, not UTC.
			this.DateModified = DateTime.Now;
			this.Active = true;
		}


		// Methods.

		public override string ToString() {
			LoggerAdapter logger = Lock.s_logger;
			// This one traceLevel pair is used at entry, and each exit path builds an identical
			// new array rather than reusing this one.
			Tuple<string, string>[] logKeyValueList = new Tuple<string, string>[] { Tuple.Create<string, string>("traceLevel", "1") };
			long logTime = 0;
			string returnString;

			// logTime is set only when entry tracing is on; otherwise it stays 0 when it is handed
			// to TraceLeave.
			if (logger.ShouldTrace("ToString()", logKeyValueList, null, null)) {
				logger.TraceEnter("ToString()", logKeyValueList, null, null);
				logTime = Stopwatch.GetTimestamp();
			}

			try {
				// Invariant culture keeps LockTime's text the same whatever the thread culture is;
				// InstanceID appears as an upper-case hyphenated GUID, and a null CalculationType
				// shows as Type: "".
				returnString = string.Format(
						provider: CultureInfo.InvariantCulture,
						format: "{0}, Type: \"{1}\", LockedOn: {2}, Screens: {3}",
						args: new object[ ] { this.InstanceID.ToString().ToUpperInvariant(), this.CalculationType, LockTime, ScreenReferences });
			} catch (Exception exception) {
				string[] logNames = new string[] { "$exception" };
				object[] logValues = new object[] { exception };
				logKeyValueList = new Tuple<string, string>[] { Tuple.Create<string, string>("traceLevel", "1") };
				if (logger.ShouldTrace("ToString()", logKeyValueList, logNames, logValues)) {
					logger.TraceLeave("ToString()", logKeyValueList, logTime, Stopwatch.GetTimestamp(), logNames, logValues);
				}
				// throw; rethrows the original exception with its stack trace after the failure
				// has been traced.
				throw;
			}

			// A single null name pairs with the returned string, in contrast to the "$exception"
			// name used on the failure path.
			string[] returnNames = new string[] { null };
			object[] returnValues = new object[] { returnString };
			logKeyValueList = new Tuple<string, string>[] { Tuple.Create<string, string>("traceLevel", "1") };
			if (logger.ShouldTrace("ToString()", logKeyValueList, returnNames, returnValues)) {
				logger.TraceLeave("ToString()", logKeyValueList, logTime, Stopwatch.GetTimestamp(), returnNames, returnValues);
			}
			return returnString;
		}


		// Properties.

		[Key]
		[Column(Order = 1)]
		[Required]
		[Display(Name = "Lock ID")]
		public Guid LockID { get; set; }

		/// <summary>
		/// MaxLength and StringLength both cap the text at 50 characters; AllowEmptyStrings lets ""
		/// pass Required while null still fails it.
		/// </summary>
		[MaxLength(50)]
		[StringLength(50)]
		[Required(AllowEmptyStrings = true)]
		[Display(Name = "Calculation type")]
		public string CalculationType { get; set; }

		[Required]
		[Display(Name = "Item ID")]
		public long ItemID { get; set; }

		[Required]
		[Display(Name = "Instance ID")]
		public Guid InstanceID { get; set; }

		[Required]
		[Display(Name = "Lock time")]
		public DateTime LockTime { get; set; }

		/// <summary>
		/// Holds up to 3000 characters, far more than the 50 allowed for CalculationType.
		/// </summary>
		[MaxLength(3000)]
		[StringLength(3000)]
		[Required(AllowEmptyStrings = true)]
		[Display(Name = "Screen references")]
		public string ScreenReferences { get; set; }

		[Required]
		[Display(Name = "Created by user ID")]
		public int CreatedByUserID { get; set; }

		[Required]
		[Display(Name = "Date created")]
		public DateTime DateCreated { get; set; }

		[Required]
		[Display(Name = "Modified by user ID")]
		public int ModifiedByUserID { get; set; }

		[Required]
		[Display(Name = "Date modified")]
		public DateTime DateModified { get; set; }

		[Required]
		[Display(Name = "Active")]
		public bool Active { get; set; }

		public User CreatedByUser { get; set; }
		public User ModifiedByUser { get; set; }
	}
}
