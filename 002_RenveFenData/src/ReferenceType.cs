/*
 * Describes a category of reference codes as three public fields on an XmlObject subclass: an int
 * ID, a code and a description. The parameterless constructor passes "refTyp" to the base and,
 * when tracing is on, records only entry and exit. ToString returns Code, traced at level "4" when
 * the logger allows.
 */
using System;
using System.Diagnostics;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;

namespace RenveFen.Data;

/// <summary>
/// Represents a reference type entity used within the RenveFen data model. Inherits XML serialization and deserialization capabilities from the XmlObject base class.
/// </summary>
/// <remarks>
/// ReferenceType is used to categorize reference codes.
/// </remarks>
public class ReferenceType : XmlObject {
	/// <summary>
	/// The fields are not validated. ID defaults to 0 and both strings to null.
	/// </summary>
	public int ID;
	public string Code;
	public string Description;

	/// <summary>
	/// Static logger shared by all instances and created once at type initialization.
	/// </summary>
	private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(ReferenceType));

	/// <summary>
			/// Initializes a new instance of the ReferenceType class.
			/// </summary>
	public ReferenceType()
		: base("refTyp") {
		
		// The base constructor runs before this check. Constructor tracing uses "5" as traceLevel,
		// unlike the "4" used by ToString.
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
				// Code is returned as is, so an instance whose Code was never set yields null
				// rather than an empty string.
				toStringResult = this.Code;
			} catch (Exception ex) {
				if (logger.ShouldTrace("ToString()", [Tuple.Create("traceLevel", "4")], new[] { "$exception" }, new object[] { ex })) {
					logger.TraceLeave("ToString()", [Tuple.Create("traceLevel", "4")], startTimestamp, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { ex });
				}
				throw;
			}
			// The leave check receives the result under a null name, so it is decided separately
			// from the enter check.
			if (logger.ShouldTrace("ToString()", [Tuple.Create("traceLevel", "4")], new string[] { null }, new object[] { toStringResult })) {
				logger.TraceLeave("ToString()", [Tuple.Create("traceLevel", "4")], startTimestamp, Stopwatch.GetTimestamp(), new string[] { null }, new object[] { toStringResult });
			}
			return toStringResult;
		}
		else {
			// Untraced path, which must return the same value as the traced one.
			return this.Code;
		}
	}
}
