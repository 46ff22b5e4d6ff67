/*
 * Holds a tax year's ID, description, date range, two decimal rates and a display-only flag as
 * public fields on an XmlObject subclass. It uses the same traced constructor shape and
 * Description-returning ToString as TaxPeriod.
 */
using System;
using System.Diagnostics;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;

namespace RenveFen.Data;

public class TaxYear : XmlObject {
	public int ID;
	public string Description;

	/// <summary>
	/// Dates and rates are not validated. Unset dates are DateTime.MinValue, and unset rates are 0.
	/// </summary>
	public DateTime StartDate;
	public DateTime EndDate;

	public decimal TaxRate;
	public decimal GoldminingTaxRate;

	/// <summary>
	/// IsDisplayOnly defaults to false and is not read anywhere in this class.
	/// </summary>
	public bool IsDisplayOnly;

	private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(TaxYear));

	/// <summary>
			/// Initializes a new instance of the TaxYear class.
			/// </summary>
	public TaxYear()
		: base("taxYr") {
		
		// Runs after base("taxYr"). When tracing is enabled, it records entry and exit only,
		// tagged with traceLevel "5".
		if (logger.ShouldTrace(".ctor()", [Tuple.Create("traceLevel", "5")])) {
			logger.TraceEnter(".ctor()", [Tuple.Create("traceLevel", "5")]);
			var startTimestamp = Stopwatch.GetTimestamp();
			try {}
			catch (Exception ex) {
				if (logger.ShouldTrace(".ctor()", [Tuple.Create("traceLevel", "5")], new[] { "$exception" }, new object[] { ex })) {
					logger.TraceLeave(".ctor()", [Tuple.Create("traceLevel", "5")], startTimestamp, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { ex });
				}
				throw;
			}
			if (logger.ShouldTrace(".ctor()", [Tuple.Create("traceLevel", "5")])) {
				logger.TraceLeave(".ctor()", [Tuple.Create("traceLevel", "5")], startTimestamp, Stopwatch.GetTimestamp());
			}
		}
		else {}
	}

	public override string ToString() {
		
		if (logger.ShouldTrace("ToString()", [Tuple.Create("traceLevel", "4")])) {
			logger.TraceEnter("ToString()", [Tuple.Create("traceLevel", "4")]);
			var startTimestamp = Stopwatch.GetTimestamp();
			string toStringResult;
			try {
				// A null Description gives a null ToString result, which string concatenation
				// renders as empty.
				toStringResult = this.Description;
			} catch (Exception ex) {
				if (logger.ShouldTrace("ToString()", [Tuple.Create("traceLevel", "4")], new[] { "$exception" }, new object[] { ex })) {
					logger.TraceLeave("ToString()", [Tuple.Create("traceLevel", "4")], startTimestamp, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { ex });
				}
				throw;
			}
			if (logger.ShouldTrace("ToString()", [Tuple.Create("traceLevel", "4")], new string[] { null }, new object[] { toStringResult })) {
				logger.TraceLeave("ToString()", [Tuple.Create("traceLevel", "4")], startTimestamp, Stopwatch.GetTimestamp(), new string[] { null }, new object[] { toStringResult });
			}
			return toStringResult;
		}
		else {
			// Untraced path, which returns the same field directly.
			return this.Description;
		}
	}
}
