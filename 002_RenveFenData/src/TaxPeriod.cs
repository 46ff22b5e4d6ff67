/*
 * Holds one tax period's ID, a TaxYearID value, a description, a date range and two decimal rates
 * as public fields on an XmlObject subclass. ToString returns Description. Both the constructor
 * and ToString follow the same optional enter/leave tracing used by the other data classes here.
 */
using System;
using System.Diagnostics;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;

namespace RenveFen.Data;

public class TaxPeriod : XmlObject {
	public int ID;
	/// <summary>
	/// TaxYearID is a plain int, and no lookup or check against any TaxYear happens in this class.
	/// </summary>
	public int TaxYearID;

	public string Description;

	/// <summary>
	/// StartDate and EndDate are stored as given, and their order is not checked. When unset, both
	/// hold DateTime.MinValue.
	/// </summary>
	public DateTime StartDate;
	public DateTime EndDate;

	/// <summary>
	/// Both rates are decimals that default to 0 when never assigned.
	/// </summary>
	public decimal TaxRate;
	public decimal GoldminingTaxRate;

	private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(TaxPeriod));

	/// <summary>
			/// Initializes a new instance of the TaxPeriod class.
			/// </summary>
	public TaxPeriod()
		: base("taxPer") {
		
		// The base receives "taxPer" before this body runs. With tracing off, the constructor does
		// nothing further.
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
				// Description is returned directly, so null stays null.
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
			return this.Description;
		}
	}
}
