using System;
using System.Diagnostics;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;

namespace RenveFen.Data;

/// <summary>
/// Represents a review comment associated with a specific calculation group and, optionally, a calculation item. Inherits XML serialization capabilities from XmlObject.
/// </summary>
public class ReviewComment : XmlObject {
	public long ID;
	public int CalculationGroupID;
	/// <summary>
	/// Null means the comment belongs to the whole calculation group rather than to one item.
	/// </summary>
	public long? CalculationItemID;
	public bool IsClosed;

	private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(ReviewComment));

	/// <summary>
			/// Initializes a new instance of the ReviewComment class.
			/// </summary>
	public ReviewComment()
		: base("revCmt") {
		
		// The empty try block only records entry and exit of construction at level 5.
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
}
