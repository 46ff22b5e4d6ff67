/*
 * Defines an entity record that ties a user and an instance to a session and a machine, with a
 * last-active time and audit fields. The constructor fills the key with a new GUID, sets the
 * session and machine text to empty strings, and stamps creation and modification with local time.
 * ToString returns the instance ID and last-active time, wrapped in the same trace-enter and
 * trace-leave pattern keyed on the class's static logger.
 */
namespace RenveFen.Framework.Model {
	using System;
	using System.ComponentModel.DataAnnotations;
	using System.ComponentModel.DataAnnotations.Schema;
	using System.Diagnostics;
	using System.Globalization;
	using RenveFen.Tracer.Serilog.Adapters;

	public class LoginRef {

		// Fields.

		private static LoggerAdapter s_logger = LogManagerAdapter.GetLogger(typeof(LoginRef));


		// Constructors.

		public LoginRef() {
			this.LoginRefID = Guid.NewGuid();
			// Starting these at empty rather than null lets both strings satisfy
			// Required(AllowEmptyStrings = true) before a caller assigns real values.
			this.SessionID = "";
			this.MachineName = "";
			this.DateCreated = DateTime.Now;
			// The creation and modification stamps come from separate DateTime.Now reads in local
			// time, so they may differ by a few ticks.
			this.DateModified = DateTime.Now;
			this.Active = true;
		}


		// Methods.

		public override string ToString() {
			LoggerAdapter logger = LoginRef.s_logger;
			Tuple<string, string>[] logKeyValueList = new Tuple<string, string>[] { Tuple.Create<string, string>("traceLevel", "1") };
			long logTime = 0;
			string returnString;

			// TraceEnter and the start timestamp happen only if ShouldTrace agrees; that timestamp
			// is the first time value later passed to TraceLeave.
			if (logger.ShouldTrace("ToString()", logKeyValueList, null, null)) {
				logger.TraceEnter("ToString()", logKeyValueList, null, null);
				logTime = Stopwatch.GetTimestamp();
			}

			try {
				// The two values are passed as separate params arguments; if LastActiveTime was
				// never set, its DateTime.MinValue is still formatted in invariant culture rather
				// than rejected.
				returnString = string.Format(
						provider: CultureInfo.InvariantCulture,
						format: "{0}, LastActive: {1}",
						this.InstanceID.ToString().ToUpperInvariant(),
						this.LastActiveTime);
			} catch (Exception exception) {
				string[] logNames = new string[] { "$exception" };
				object[] logValues = new object[] { exception };
				logKeyValueList = new Tuple<string, string>[] { Tuple.Create<string, string>("traceLevel", "1") };
				if (logger.ShouldTrace("ToString()", logKeyValueList, logNames, logValues)) {
					logger.TraceLeave("ToString()", logKeyValueList, logTime, Stopwatch.GetTimestamp(), logNames, logValues);
				}
				// throw; keeps the original stack trace once the failure has been logged under the
				// "$exception" name.
				throw;
			}

			string[] returnNames = new string[] { null };
			object[] returnValues = new object[] { returnString };
			// The same traceLevel pair is rebuilt here so the return trace carries the same key as
			// the entry trace.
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
		[Display(Name = "Login ref ID")]
		public Guid LoginRefID { get; set; }

		[Required]
		[Display(Name = "User ID")]
		public int UserID { get; set; }

		[Required]
		[Display(Name = "Instance ID")]
		public Guid InstanceID { get; set; }

		/// <summary>
		/// Session ID and machine name share a 200-character cap from both MaxLength and
		/// StringLength, and both accept "" but not null.
		/// </summary>
		[MaxLength(200)]
		[StringLength(200)]
		[Required(AllowEmptyStrings = true)]
		[Display(Name = "Session ID")]
		public string SessionID { get; set; }

		[MaxLength(200)]
		[StringLength(200)]
		[Required(AllowEmptyStrings = true)]
		[Display(Name = "Machine name")]
		public string MachineName { get; set; }

		/// <summary>
		/// The constructor does not set this, so it keeps DateTime's default value until it is
		/// assigned.
		/// </summary>
		[Required]
		[Display(Name = "Last active time")]
		public DateTime LastActiveTime { get; set; }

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
		public User User_UserID { get; set; }
	}
}
