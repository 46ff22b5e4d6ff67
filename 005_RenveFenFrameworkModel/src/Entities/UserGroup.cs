/*
 * Defines a user group entity whose constructor stamps both timestamps from local time, marks the
 * group active and starts its three child collections empty. ToString returns the group name and
 * wraps that work in calls to a per-type trace logger, which records entry, then the result or any
 * exception, with Stopwatch timestamps for elapsed time.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RenveFen.Tracer.Serilog.Adapters;
using System.Diagnostics;

namespace RenveFen.Framework.Model.Entities
{
		public class UserGroup : ModifiedFieldsWithActiveBaseObject
		{
			public UserGroup()
			{
				DateCreated = System.DateTime.Now;
				DateModified = System.DateTime.Now;
				Active = true;

				// Empty lists let callers add related rows to a new group without a null check.
				this.CompanyUserGroup = new List<CompanyUserGroup>();
				this.UserSetting = new List<UserSetting>();
				this.UserUserGroup = new List<UserUserGroup>();
			}

			[Key]
			[Column(Order = 1)]
			[Required]
			[Display(Name="User group ID")]
			public int UserGroupID { get; set; }

			[MaxLength(300)]
			[StringLength(300)]
			[Required(AllowEmptyStrings=true)]
			[Display(Name="User group name")]
			public string UserGroupName { get; set; }

			[Required]
			[Display(Name="Access level")]
			public int AccessLevel { get; set; }

			[Display(Name="Additional data")]
			public string AdditionalData { get; set; }





			public ICollection<CompanyUserGroup> CompanyUserGroup { get; set; }
			public ICollection<UserSetting> UserSetting { get; set; }
			public ICollection<UserUserGroup> UserUserGroup { get; set; }

			/// <summary>
			/// One logger for the type, shared by all instances.
			/// </summary>
			private static readonly LoggerAdapter MethodLogger = LogManagerAdapter.GetLogger(typeof(UserGroup));
			public override string ToString()
			{
				var traceConfiguration = new[] { Tuple.Create("traceLevel", "1") };
				long startTimestamp = 0;
				// The start timestamp is taken only when entry tracing is on; otherwise it stays 0
				// and is still passed to TraceLeave.
				if (MethodLogger.ShouldTrace("ToString()", traceConfiguration, null, null))
				{
					MethodLogger.TraceEnter("ToString()", traceConfiguration, null, null);
					startTimestamp = Stopwatch.GetTimestamp();
				}
				string result;
				try
				{
					// InvariantCulture keeps the output independent of the thread's culture; a
					// null UserGroupName yields an empty string.
					result = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}", UserGroupName);
				}
				catch (Exception exception)
				{
					var exceptionNames = new[] { "$exception" };
					var exceptionValues = new object[] { exception };
					if (MethodLogger.ShouldTrace("ToString()", traceConfiguration, exceptionNames, exceptionValues)) MethodLogger.TraceLeave("ToString()", traceConfiguration, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
					// A bare throw rethrows the same exception with its original stack trace after
					// it has been traced.
					throw;
				}
				var resultNames = new string[] { null };
				var resultValues = new object[] { result };
				if (MethodLogger.ShouldTrace("ToString()", traceConfiguration, resultNames, resultValues)) MethodLogger.TraceLeave("ToString()", traceConfiguration, startTimestamp, Stopwatch.GetTimestamp(), resultNames, resultValues);
				return result;
			}
		}
}
