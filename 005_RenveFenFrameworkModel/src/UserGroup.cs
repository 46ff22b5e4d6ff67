/*
 * Defines an entity record for a named user group with audit fields and three child collections.
 * The constructor stamps local creation and modification times, marks the group active and gives
 * each collection an empty list, leaving UserGroupID at int's default of 0. ToString returns just
 * the group name and is traced on entry and exit through the class's static logger.
 */
namespace RenveFen.Framework.Model {
	using System;
	using System.Collections.Generic;
	using System.ComponentModel.DataAnnotations;
	using System.ComponentModel.DataAnnotations.Schema;
	using System.Diagnostics;
	using System.Globalization;
	using RenveFen.Tracer.Serilog.Adapters;

	public class UserGroup {

		// Fields.

		private static LoggerAdapter s_logger = LogManagerAdapter.GetLogger(typeof(UserGroup));


		// Constructors.

		public UserGroup() {
			this.DateCreated = DateTime.Now;
			this.DateModified = DateTime.Now;
			this.Active = true;
			// Empty lists let callers add related rows without first checking for null.
			this.CompanyUserGroup = new List<CompanyUserGroup>();
			this.UserSetting = new List<UserSetting>();
			this.UserUserGroup = new List<UserUserGroup>();
		}


		// Methods.

		public override string ToString() {
			LoggerAdapter logger = UserGroup.s_logger;
			Tuple<string, string>[] logKeyValueList = new Tuple<string, string>[] { Tuple.Create<string, string>("traceLevel", "1") };
			long logTime = 0;
			string returnString;

			if (logger.ShouldTrace("ToString()", logKeyValueList, null, null)) {
				logger.TraceEnter("ToString()", logKeyValueList, null, null);
				logTime = Stopwatch.GetTimestamp();
			}

			try {
				// string.Format treats a null argument as empty, so a group with no name yields ""
				// rather than throwing; a group named Admins yields "Admins".
				returnString = string.Format(provider: CultureInfo.InvariantCulture, format: "{0}", args: new object[ ] { this.UserGroupName });
			} catch (Exception exception) {
				string[] logNames = new string[] { "$exception" };
				object[] logValues = new object[] { exception };
				logKeyValueList = new Tuple<string, string>[] { Tuple.Create<string, string>("traceLevel", "1") };
				if (logger.ShouldTrace("ToString()", logKeyValueList, logNames, logValues)) {
					logger.TraceLeave("ToString()", logKeyValueList, logTime, Stopwatch.GetTimestamp(), logNames, logValues);
				}
				// throw; rethrows the same exception with its stack trace intact after the failure
				// is traced.
				throw;
			}

			// The returned name is traced under a null name, unlike the "$exception" entry on the
			// failure path.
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
		[Display(Name = "User group ID")]
		public int UserGroupID { get; set; }

		/// <summary>
		/// Group names may be up to 300 characters and may be empty, but not null.
		/// </summary>
		[MaxLength(300)]
		[StringLength(300)]
		[Required(AllowEmptyStrings = true)]
		[Display(Name = "User group name")]
		public string UserGroupName { get; set; }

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

		/// <summary>
		/// The setters accept any ICollection, which replaces the lists the constructor created.
		/// </summary>
		public ICollection<CompanyUserGroup> CompanyUserGroup { get; set; }
		public ICollection<UserSetting> UserSetting { get; set; }
		public ICollection<UserUserGroup> UserUserGroup { get; set; }
		public User CreatedByUser { get; set; }
		public User ModifiedByUser { get; set; }
	}
}
