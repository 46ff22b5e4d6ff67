/*
 * Defines a version record that declares its own DateCreated, DateModified and Active properties
 * instead of deriving from ModifiedFieldsWithActiveBaseObject, and sets them to local now and true
 * in the constructor. ToString returns VersionNumber formatted with the invariant culture and
 * reports entry, the result or an exception, and timing to a per-type trace logger, in the same
 * shape as UserGroup.ToString.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RenveFen.Tracer.Serilog.Adapters;
using System.Diagnostics;

namespace RenveFen.Framework.Model.Entities
{
		/// <summary>
		/// Inside this namespace the name Version hides System.Version, so code here that needs the
		/// framework type must qualify it.
		/// </summary>
		public class Version
		{
			public Version()
			{
				DateCreated = System.DateTime.Now;
				DateModified = System.DateTime.Now;
				Active = true;
			}

			[Required]
			[Display(Name="Version number")]
			public decimal VersionNumber { get; set; }

			[Required]
			[Display(Name="Date created")]
			public System.DateTime DateCreated { get; set; }

			[Required]
			[Display(Name="Date modified")]
			public System.DateTime DateModified { get; set; }

			[Required]
			[Display(Name="Active")]
			public bool Active { get; set; }

			[Key]
			[Column(Order = 5)]
			[Required]
			[Display(Name="Version ID")]
			public int VersionID { get; set; }
			private static readonly LoggerAdapter MethodLogger = LogManagerAdapter.GetLogger(typeof(Version));
			public override string ToString()
			{
				var traceConfiguration = new[] { Tuple.Create("traceLevel", "1") };
				long startTimestamp = 0;
				if (MethodLogger.ShouldTrace("ToString()", traceConfiguration, null, null))
				{
					MethodLogger.TraceEnter("ToString()", traceConfiguration, null, null);
					startTimestamp = Stopwatch.GetTimestamp();
				}
				string result;
				try
				{
					// Invariant formatting uses a period as the decimal separator, so 1.5m becomes
					// "1.5" even where the thread culture writes "1,5".
					result = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}", VersionNumber);
				}
				catch (Exception exception)
				{
					var exceptionNames = new[] { "$exception" };
					var exceptionValues = new object[] { exception };
					if (MethodLogger.ShouldTrace("ToString()", traceConfiguration, exceptionNames, exceptionValues)) MethodLogger.TraceLeave("ToString()", traceConfiguration, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
					throw;
				}
				var resultNames = new string[] { null };
				var resultValues = new object[] { result };
				if (MethodLogger.ShouldTrace("ToString()", traceConfiguration, resultNames, resultValues)) MethodLogger.TraceLeave("ToString()", traceConfiguration, startTimestamp, Stopwatch.GetTimestamp(), resultNames, resultValues);
				return result;
			}
		}
}
