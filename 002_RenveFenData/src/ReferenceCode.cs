/*
 * Describes a single code entry as public fields (IDs, code, value, description, type text, hidden
 * flag) on an XmlObject subclass. It has a traced parameterless constructor and a ToString that
 * formats type, code and value into one line. Both members check the shared logger first and fall
 * back to untraced work when it declines.
 */
using System;
using System.Diagnostics;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;

namespace RenveFen.Data;

/// <summary>
/// Represents a code entry with an associated type, value, and description for classification or annotation purposes.
/// </summary>
/// <remarks>Serialization is supported through the XmlObject base class.</remarks>
public class ReferenceCode : XmlObject {
	/// <summary>
	/// Plain public fields with no validation. The ints default to 0, the strings to null, and
	/// IsHidden to false until set.
	/// </summary>
	public int ID;
	public string Code;
	public string Description;
	public string Value;
	
	/// <summary>
	/// ReferenceTypeID and the ReferenceType text are stored independently, and ToString uses only
	/// the text.
	/// </summary>
	public int ReferenceTypeID;
	public string ReferenceType;

	public bool IsHidden;

	private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(ReferenceCode));

	/// <summary>
			/// Initializes a new instance of the ReferenceCode class.
			/// </summary>
	public ReferenceCode()
		: base("refCod") {
		
		// The base constructor with "refCod" runs before this body. The try block is empty, so
		// with tracing on only enter and leave records at traceLevel "5" are written.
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
				// Example: ReferenceType "CUR", Code "EUR", Value "Euro" and IsHidden true give
				// "CUR/EUR: Euro (H)". string.Format renders null fields as empty text, so a fresh
				// instance gives "/: ".
				toStringResult = string.Format("{0}/{1}: {2}{3}", ReferenceType, Code, Value, IsHidden ? " (H)" : string.Empty);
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
			// The untraced path builds the same string, so any change to the format must be made
			// both here and above to keep the two paths alike.
			return string.Format("{0}/{1}: {2}{3}", ReferenceType, Code, Value, IsHidden ? " (H)" : string.Empty);
		}
	}
}
