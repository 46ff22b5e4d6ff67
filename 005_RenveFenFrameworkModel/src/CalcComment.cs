/*
 * Describes a comment attached to a tax period, a calculation type and a calculation group, and
 * optionally to one calculation item and one calc header, with creation and change tracking. Its
 * ToString returns the comment text. When the tracer allows, it also logs entry, result or
 * exception with timestamps.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Diagnostics;
using System.Globalization;
using RenveFen.Tracer.Serilog.Adapters;
namespace RenveFen.Framework.Model
{
  public class CalcComment
  {
		/// <summary>
		/// One logger shared by all instances, named after this type.
		/// </summary>
		private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(CalcComment));

		public CalcComment()
		{
			DateCreated = DateTime.Now;
			DateModified = DateTime.Now;
			Active = true;
		}

		[Key]
		[Column(Order = 1)]
		[Required]
		[Display(Name = "Calc comment ID")]
		public long CalcCommentID { get; set; }
		
		[Required]
		[Display(Name = "Tax period ID")]
		public int TaxPeriodID { get; set; }
		
		[Required]
		[Display(Name = "Calculation type ID")]
		public int CalculationTypeID { get; set; }
		
		[Required]
		[Display(Name = "Calculation group ID")]
		public int CalculationGroupID { get; set; }
		
		/// <summary>
		/// Nullable because a comment need not target a single item; the configuration maps it as
		/// an optional bigint key.
		/// </summary>
		[Display(Name = "Calculation item ID")]
		public long? CalculationItemID { get; set; }
		
		[Required(AllowEmptyStrings = true)]
		[Display(Name = "Comment")]
		public string Comment { get; set; }
		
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
		
		[Display(Name = "Calc header ID")]
		public int? CalcHeaderId { get; set; }
		
		public CalcHeader CalcHeader { get; set; }
		public CalculationGroup CalculationGroup { get; set; }
		public CalculationItem CalculationItem { get; set; }
		public CalculationType CalculationType { get; set; }
		public TaxPeriod TaxPeriod { get; set; }
		public User CreatedByUser { get; set; }
		public User ModifiedByUser { get; set; }
		
		/// <summary>
		/// Each trace call is gated by its own ShouldTrace check. A leave record can therefore be
		/// written with a start timestamp of 0 when the entry check returned false.
		/// </summary>
		public override string ToString()
		{
			Tuple<string, string>[] traceAttributes = { Tuple.Create("traceLevel", "1") };
			long startTimestamp = 0;
			if (logger.ShouldTrace("ToString()", traceAttributes, (string[])null, (object[])null))
			{
				logger.TraceEnter("ToString()", traceAttributes, (string[])null, (object[])null);
				startTimestamp = Stopwatch.GetTimestamp();
			}

			string result;
			try
			{
				// A null Comment formats to an empty string, so the result is never null.
				result = string.Format(CultureInfo.InvariantCulture, "{0}", Comment);
			}
			catch (System.Exception exception)
			{
				string[] errorNames = { "$exception" };
				object[] errorValues = { exception };
				traceAttributes = new[] { Tuple.Create("traceLevel", "1") };
				if (logger.ShouldTrace("ToString()", traceAttributes, errorNames, errorValues))
				{
					logger.TraceLeave("ToString()", traceAttributes, startTimestamp, Stopwatch.GetTimestamp(), errorNames, errorValues);
				}
				// Rethrows the same exception, with its stack intact, after the leave trace.
				throw;
			}

			// The result is handed to the tracer as one unnamed value.
			string[] resultNames = { null };
			object[] resultValues = { result };
			traceAttributes = new[] { Tuple.Create("traceLevel", "1") };
			if (logger.ShouldTrace("ToString()", traceAttributes, resultNames, resultValues))
			{
				logger.TraceLeave("ToString()", traceAttributes, startTimestamp, Stopwatch.GetTimestamp(), resultNames, resultValues);
			}
			return result;
		}
  }
}
