/*
 * Names a template by ID, Name and a Hidden flag on an XmlObject subclass. Its constructor passes
 * "tem" to the base, and its ToString returns Name; both are wrapped in optional tracing.
 */
using System;
using System.Diagnostics;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;

namespace RenveFen.Data;

public class Template : XmlObject {
	/// <summary>
	/// Public fields with no validation: ID is 0, Name is null and Hidden is false until assigned.
	/// </summary>
	public int ID;
	public string Name;
	public bool Hidden;

	/// <summary>
	/// One logger for the type, shared by all instances.
	/// </summary>
	private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(Template));

	/// <summary>
			/// Initializes a new instance of the Template class.
			/// </summary>
	public Template() : base("tem") {
		
		// Enter and leave records use traceLevel "5". Because the try block is empty, only the
		// timestamps between the two records are captured.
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
				// Name is returned unchanged, so templates with duplicate names print identically,
				// and a null Name yields null.
				toStringResult = Name;
			} catch (Exception ex) {
				if (logger.ShouldTrace("ToString()", [Tuple.Create("traceLevel", "4")], new[] { "$exception" }, new object[] { ex })) {
					logger.TraceLeave("ToString()", [Tuple.Create("traceLevel", "4")], startTimestamp, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { ex });
				}
				throw;
			}
			// The leave check is repeated with the result under a null name.
			if (logger.ShouldTrace("ToString()", [Tuple.Create("traceLevel", "4")], new string[] { null }, new object[] { toStringResult })) {
				logger.TraceLeave("ToString()", [Tuple.Create("traceLevel", "4")], startTimestamp, Stopwatch.GetTimestamp(), new string[] { null }, new object[] { toStringResult });
			}
			return toStringResult;
		}
		else {
			// Fallback path used when tracing is off.
			return Name;
		}
	}
}
