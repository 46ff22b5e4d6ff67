/*
 * Describes a supporting file stored as bytes against a tax period and a calculation type,
 * optionally under a calc header, with its own item list and creation and change tracking. Its
 * ToString yields the file name, wrapped in the same conditional entry, result and exception
 * tracing that CalcComment uses.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Diagnostics;
using System.Globalization;
using RenveFen.Tracer.Serilog.Adapters;
namespace RenveFen.Framework.Model
{
  public class CalcDocument
  {
		/// <summary>
		/// A static logger shared by all CalcDocument instances.
		/// </summary>
		private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(CalcDocument));

		public CalcDocument()
		{
			DateCreated = DateTime.Now;
			DateModified = DateTime.Now;
			Active = true;
			// Starting with an empty list lets callers add items before the entity is saved.
			this.CalcDocumentItem = new List<CalcDocumentItem>();
		}

		[Key]
		[Column(Order = 1)]
		[Required]
		[Display(Name = "Calc document ID")]
		public long CalcDocumentID { get; set; }
		
		[Required]
		[Display(Name = "Tax period ID")]
		public int TaxPeriodID { get; set; }
		
		[Required]
		[Display(Name = "Calculation type ID")]
		public int CalculationTypeID { get; set; }
		
		[MaxLength(300)]
		[StringLength(300)]
		[Required(AllowEmptyStrings = true)]
		[Display(Name = "File name")]
		public string FileName { get; set; }
		
		/// <summary>
		/// Required rejects a null array, but an empty array passes validation.
		/// </summary>
		[Required]
		[Display(Name = "Supporting document")]
		public byte[] SupportingDocument { get; set; }
		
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
		/// Null when the document belongs to no calc header.
		/// </summary>
		[Display(Name = "Calc header ID")]
		public int? CalcHeaderId { get; set; }
		
		public ICollection<CalcDocumentItem> CalcDocumentItem { get; set; }
		public CalcHeader CalcHeader { get; set; }
		public CalculationType CalculationType { get; set; }
		public User CreatedByUser { get; set; }
		public User ModifiedByUser { get; set; }
		
		/// <summary>
		/// When tracing is off, startTimestamp stays 0 and only the formatting runs. The
		/// ShouldTrace checks on exit are evaluated anew, with the result or the exception
		/// attached.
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
				// A null FileName yields an empty string rather than a null result.
				result = string.Format(CultureInfo.InvariantCulture, "{0}", FileName);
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
				// The bare throw keeps the original exception and stack trace for the caller.
				throw;
			}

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
