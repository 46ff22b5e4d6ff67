/*
 * Holds a pair of start and end text strings and gives them value equality, a matching hash code
 * and a combined display form. Every property, the constructor and every method and operator
 * follow the same tracing pattern: build a traceLevel "4" tag, ask the shared logger through
 * ShouldTrace whether to trace, call TraceEnter and take a Stopwatch timestamp, run the real work
 * in a try, and call TraceLeave with either the caught exception or the result. Equality compares
 * StartText and then EndText. GetHashCode mixes the same two values. Both operators go through
 * object.Equals, which reaches the Equals overrides below.
 */
using System;
using RenveFen.Helpers.Integration;
using RenveFen.Tracer.Serilog.Adapters;
namespace RenveFen.Helpers.Integration
{
	/// <summary>
	/// Both backing fields are readonly and set only in the constructor, so an instance never
	/// changes after creation. Its hash code therefore stays fixed while it sits in a dictionary or
	/// set. The class is not sealed, so Equals(object) uses an exact type check.
	/// </summary>
	public class ParameterDelimiter : IEquatable<ParameterDelimiter>
	{
		/// <summary>
		/// A single static logger, obtained once for this type from the adapter's log manager, is
		/// shared by every instance and every traced member below.
		/// </summary>
		private static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter _logger = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(ParameterDelimiter));
		/// <summary>
		/// The constructor does not validate either value, so either field may be null. GetHashCode
		/// and the equality checks handle a null value as an ordinary value.
		/// </summary>
		private readonly string _startText;
		private readonly string _endText;
		public string StartText
		{
			get
			{
				// This tag array is rebuilt before each ShouldTrace call in every member, always
				// with the traceLevel key and the value "4".
				System.Tuple<string, string>[] obj = new System.Tuple<string, string>[1]
				{
					System.Tuple.Create("traceLevel", "4")
				};
				// If the entry check declines to trace, timestamp keeps the value 0, and that 0 is
				// what any later TraceLeave call in this getter receives as its start time.
				long timestamp = default(long);
				if (ParameterDelimiter._logger.ShouldTrace("get_StartText()", obj))
				{
					ParameterDelimiter._logger.TraceEnter("get_StartText()", obj);
					timestamp = System.Diagnostics.Stopwatch.GetTimestamp();
				}
				string result;
				try
				{
					result = _startText;
				}
				catch (System.Exception ex)
				{
					// The catch block reports the exception under the name "$exception", so the
					// trace output can tell a failure apart from a normal return.
					System.Exception exception = ex;
					string[] names = new string[1]
					{
						"$exception"
					};
					object[] values = new object[1]
					{
						exception
					};
					obj = new System.Tuple<string, string>[1]
					{
						System.Tuple.Create("traceLevel", "4")
					};
					if (ParameterDelimiter._logger.ShouldTrace("get_StartText()", obj, names, values))
					{
						ParameterDelimiter._logger.TraceLeave("get_StartText()", obj, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), names, values);
					}
					// A bare throw rethrows the same exception with its original stack trace after
					// tracing, so callers see the failure unchanged.
					throw;
				}
				// The return value is logged without a name. The single null entry in names2 pairs
				// by index with the result held in values2.
				string[] names2 = new string[1];
				object[] values2 = new object[1]
				{
					result
				};
				obj = new System.Tuple<string, string>[1]
				{
					System.Tuple.Create("traceLevel", "4")
				};
				if (ParameterDelimiter._logger.ShouldTrace("get_StartText()", obj, names2, values2))
				{
					ParameterDelimiter._logger.TraceLeave("get_StartText()", obj, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), names2, values2);
				}
				return result;
			}
		}
		public string EndText
		{
			get
			{
				System.Tuple<string, string>[] obj = new System.Tuple<string, string>[1]
				{
					System.Tuple.Create("traceLevel", "4")
				};
				long timestamp = default(long);
				if (ParameterDelimiter._logger.ShouldTrace("get_EndText()", obj))
				{
					ParameterDelimiter._logger.TraceEnter("get_EndText()", obj);
					timestamp = System.Diagnostics.Stopwatch.GetTimestamp();
				}
				string result;
				try
				{
					// The same get-with-tracing pattern as StartText, applied to the end text.
					result = _endText;
				}
				catch (System.Exception ex)
				{
					System.Exception exception = ex;
					string[] names = new string[1]
					{
						"$exception"
					};
					object[] values = new object[1]
					{
						exception
					};
					obj = new System.Tuple<string, string>[1]
					{
						System.Tuple.Create("traceLevel", "4")
					};
					if (ParameterDelimiter._logger.ShouldTrace("get_EndText()", obj, names, values))
					{
						ParameterDelimiter._logger.TraceLeave("get_EndText()", obj, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), names, values);
					}
					throw;
				}
				string[] names2 = new string[1];
				object[] values2 = new object[1]
				{
					result
				};
				obj = new System.Tuple<string, string>[1]
				{
					System.Tuple.Create("traceLevel", "4")
				};
				if (ParameterDelimiter._logger.ShouldTrace("get_EndText()", obj, names2, values2))
				{
					ParameterDelimiter._logger.TraceLeave("get_EndText()", obj, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), names2, values2);
				}
				return result;
			}
		}
		public string DisplayValue
		{
			get
			{
				System.Tuple<string, string>[] obj = new System.Tuple<string, string>[1]
				{
					System.Tuple.Create("traceLevel", "4")
				};
				long timestamp = default(long);
				if (ParameterDelimiter._logger.ShouldTrace("get_DisplayValue()", obj))
				{
					ParameterDelimiter._logger.TraceEnter("get_DisplayValue()", obj);
					timestamp = System.Diagnostics.Stopwatch.GetTimestamp();
				}
				string result;
				try
				{
					// Reads both values through the traced getters, so a single read of
					// DisplayValue can emit trace entries for itself and for both getters. For
					// example, "{" and "}" give "{...}". Concatenation treats null as empty, so
					// ("{", null) gives "{...".
					result = StartText + "..." + EndText;
				}
				catch (System.Exception ex)
				{
					System.Exception exception = ex;
					string[] names = new string[1]
					{
						"$exception"
					};
					object[] values = new object[1]
					{
						exception
					};
					obj = new System.Tuple<string, string>[1]
					{
						System.Tuple.Create("traceLevel", "4")
					};
					if (ParameterDelimiter._logger.ShouldTrace("get_DisplayValue()", obj, names, values))
					{
						ParameterDelimiter._logger.TraceLeave("get_DisplayValue()", obj, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), names, values);
					}
					throw;
				}
				string[] names2 = new string[1];
				object[] values2 = new object[1]
				{
					result
				};
				obj = new System.Tuple<string, string>[1]
				{
					System.Tuple.Create("traceLevel", "4")
				};
				if (ParameterDelimiter._logger.ShouldTrace("get_DisplayValue()", obj, names2, values2))
				{
					ParameterDelimiter._logger.TraceLeave("get_DisplayValue()", obj, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), names2, values2);
				}
				return result;
			}
		}
		/// <summary>
		/// Stores both strings exactly as given, with no null or empty checks. The argument names
		/// and values are passed to both ShouldTrace and TraceEnter, so the inputs appear in the
		/// trace.
		/// </summary>
		public ParameterDelimiter(string startText, string endText)
		{
			string[] names = new string[2]
			{
				"startText",
				"endText"
			};
			object[] values = new object[2]
			{
				startText,
				endText
			};
			System.Tuple<string, string>[] obj = new System.Tuple<string, string>[1]
			{
				System.Tuple.Create("traceLevel", "4")
			};
			long timestamp = default(long);
			if (ParameterDelimiter._logger.ShouldTrace(".ctor(String, String)", obj, names, values))
			{
				ParameterDelimiter._logger.TraceEnter(".ctor(String, String)", obj, names, values);
				timestamp = System.Diagnostics.Stopwatch.GetTimestamp();
			}
			try
			{
				// Both assignments are plain field stores. The catch block mirrors the other
				// members, tracing the exception and then rethrowing it.
				_startText = startText;
				_endText = endText;
			}
			catch (System.Exception ex)
			{
				System.Exception exception = ex;
				string[] names2 = new string[1]
				{
					"$exception"
				};
				object[] values2 = new object[1]
				{
					exception
				};
				obj = new System.Tuple<string, string>[1]
				{
					System.Tuple.Create("traceLevel", "4")
				};
				if (ParameterDelimiter._logger.ShouldTrace(".ctor(String, String)", obj, names2, values2))
				{
					ParameterDelimiter._logger.TraceLeave(".ctor(String, String)", obj, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), names2, values2);
				}
				throw;
			}
			obj = new System.Tuple<string, string>[1]
			{
				System.Tuple.Create("traceLevel", "4")
			};
			// The success path traces without names or values, because a constructor returns
			// nothing.
			if (ParameterDelimiter._logger.ShouldTrace(".ctor(String, String)", obj))
			{
				ParameterDelimiter._logger.TraceLeave(".ctor(String, String)", obj, timestamp, System.Diagnostics.Stopwatch.GetTimestamp());
			}
		}
		/// <summary>
		/// Checks run in this order: a null argument gives false, the same reference gives true,
		/// and otherwise both StartText and EndText must match. String == compares by value using
		/// ordinal comparison, and two nulls count as equal. Example: ("[", "]") against ("[", ")")
		/// matches on StartText, then fails on EndText, so the result is false.
		/// </summary>
		public bool Equals(ParameterDelimiter other)
		{
			System.Tuple<string, string>[] obj = new System.Tuple<string, string>[1]
			{
				System.Tuple.Create("traceLevel", "4")
			};
			string[] names = new string[1]
			{
				"other"
			};
			object[] values = new object[1]
			{
				other
			};
			long timestamp = default(long);
			if (ParameterDelimiter._logger.ShouldTrace("Equals(ParameterDelimiter)", obj, names, values))
			{
				ParameterDelimiter._logger.TraceEnter("Equals(ParameterDelimiter)", obj, names, values);
				timestamp = System.Diagnostics.Stopwatch.GetTimestamp();
			}
			bool result;
			try
			{
				// The cast to object makes this a reference check. Using the overloaded == here
				// would call object.Equals, which calls Equals(object) and then this method again,
				// recursing without end.
				if ((object)other == null)
				{
					result = false;
					string[] names2 = new string[1]
					{
						null
					};
					object[] values2 = new object[1]
					{
						result
					};
					obj = new System.Tuple<string, string>[1]
					{
						System.Tuple.Create("traceLevel", "4")
					};
					if (ParameterDelimiter._logger.ShouldTrace("Equals(ParameterDelimiter)", obj, names2, values2))
					{
						ParameterDelimiter._logger.TraceLeave("Equals(ParameterDelimiter)", obj, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), names2, values2);
					}
					return result;
				}
				// A reference shortcut that skips the string comparisons when both sides are the
				// same instance.
				if ((object)this == (object)other)
				{
					result = true;
					string[] names3 = new string[1]
					{
						null
					};
					object[] values3 = new object[1]
					{
						result
					};
					obj = new System.Tuple<string, string>[1]
					{
						System.Tuple.Create("traceLevel", "4")
					};
					if (ParameterDelimiter._logger.ShouldTrace("Equals(ParameterDelimiter)", obj, names3, values3))
					{
						ParameterDelimiter._logger.TraceLeave("Equals(ParameterDelimiter)", obj, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), names3, values3);
					}
					return result;
				}
				// Each early return traces its own TraceLeave before returning. A return inside
				// the try skips the shared leave block at the end of the method.
				if (StartText == other.StartText)
				{
					result = EndText == other.EndText;
					string[] names4 = new string[1]
					{
						null
					};
					object[] values4 = new object[1]
					{
						result
					};
					obj = new System.Tuple<string, string>[1]
					{
						System.Tuple.Create("traceLevel", "4")
					};
					if (ParameterDelimiter._logger.ShouldTrace("Equals(ParameterDelimiter)", obj, names4, values4))
					{
						ParameterDelimiter._logger.TraceLeave("Equals(ParameterDelimiter)", obj, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), names4, values4);
					}
					return result;
				}
				// This line is reached only when the StartText values differ. The result then
				// flows to the shared success trace after the try.
				result = false;
			}
			catch (System.Exception ex)
			{
				System.Exception exception = ex;
				string[] names5 = new string[1]
				{
					"$exception"
				};
				object[] values5 = new object[1]
				{
					exception
				};
				obj = new System.Tuple<string, string>[1]
				{
					System.Tuple.Create("traceLevel", "4")
				};
				if (ParameterDelimiter._logger.ShouldTrace("Equals(ParameterDelimiter)", obj, names5, values5))
				{
					ParameterDelimiter._logger.TraceLeave("Equals(ParameterDelimiter)", obj, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), names5, values5);
				}
				throw;
			}
			string[] names6 = new string[1]
			{
				null
			};
			object[] values6 = new object[1]
			{
				result
			};
			obj = new System.Tuple<string, string>[1]
			{
				System.Tuple.Create("traceLevel", "4")
			};
			if (ParameterDelimiter._logger.ShouldTrace("Equals(ParameterDelimiter)", obj, names6, values6))
			{
				ParameterDelimiter._logger.TraceLeave("Equals(ParameterDelimiter)", obj, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), names6, values6);
			}
			return result;
		}
		/// <summary>
		/// Null gives false and the same reference gives true. After that, the runtime types must
		/// match exactly before the comparison is handed to the typed Equals.
		/// </summary>
		public override bool Equals(object obj)
		{
			System.Tuple<string, string>[] obj2 = new System.Tuple<string, string>[1]
			{
				System.Tuple.Create("traceLevel", "4")
			};
			string[] names = new string[1]
			{
				"obj"
			};
			object[] values = new object[1]
			{
				obj
			};
			long timestamp = default(long);
			if (ParameterDelimiter._logger.ShouldTrace("Equals(Object)", obj2, names, values))
			{
				ParameterDelimiter._logger.TraceEnter("Equals(Object)", obj2, names, values);
				timestamp = System.Diagnostics.Stopwatch.GetTimestamp();
			}
			bool result;
			try
			{
				if (obj == null)
				{
					result = false;
					string[] names2 = new string[1]
					{
						null
					};
					object[] values2 = new object[1]
					{
						result
					};
					obj2 = new System.Tuple<string, string>[1]
					{
						System.Tuple.Create("traceLevel", "4")
					};
					if (ParameterDelimiter._logger.ShouldTrace("Equals(Object)", obj2, names2, values2))
					{
						ParameterDelimiter._logger.TraceLeave("Equals(Object)", obj2, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), names2, values2);
					}
					return result;
				}
				if ((object)this == obj)
				{
					result = true;
					string[] names3 = new string[1]
					{
						null
					};
					object[] values3 = new object[1]
					{
						result
					};
					obj2 = new System.Tuple<string, string>[1]
					{
						System.Tuple.Create("traceLevel", "4")
					};
					if (ParameterDelimiter._logger.ShouldTrace("Equals(Object)", obj2, names3, values3))
					{
						ParameterDelimiter._logger.TraceLeave("Equals(Object)", obj2, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), names3, values3);
					}
					return result;
				}
				// An exact GetType comparison, so an instance of a derived type never equals a
				// ParameterDelimiter with the same texts, in either direction. This keeps the
				// comparison symmetric.
				if (obj.GetType() != GetType())
				{
					result = false;
					string[] names4 = new string[1]
					{
						null
					};
					object[] values4 = new object[1]
					{
						result
					};
					obj2 = new System.Tuple<string, string>[1]
					{
						System.Tuple.Create("traceLevel", "4")
					};
					if (ParameterDelimiter._logger.ShouldTrace("Equals(Object)", obj2, names4, values4))
					{
						ParameterDelimiter._logger.TraceLeave("Equals(Object)", obj2, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), names4, values4);
					}
					return result;
				}
				// The cast cannot fail here because the type check above has already guaranteed
				// the runtime type. The typed Equals brings its own tracing, so this call also
				// produces a nested trace entry.
				result = Equals((ParameterDelimiter)obj);
			}
			catch (System.Exception ex)
			{
				System.Exception exception = ex;
				string[] names5 = new string[1]
				{
					"$exception"
				};
				object[] values5 = new object[1]
				{
					exception
				};
				obj2 = new System.Tuple<string, string>[1]
				{
					System.Tuple.Create("traceLevel", "4")
				};
				if (ParameterDelimiter._logger.ShouldTrace("Equals(Object)", obj2, names5, values5))
				{
					ParameterDelimiter._logger.TraceLeave("Equals(Object)", obj2, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), names5, values5);
				}
				throw;
			}
			string[] names6 = new string[1]
			{
				null
			};
			object[] values6 = new object[1]
			{
				result
			};
			obj2 = new System.Tuple<string, string>[1]
			{
				System.Tuple.Create("traceLevel", "4")
			};
			if (ParameterDelimiter._logger.ShouldTrace("Equals(Object)", obj2, names6, values6))
			{
				ParameterDelimiter._logger.TraceLeave("Equals(Object)", obj2, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), names6, values6);
			}
			return result;
		}
		/// <summary>
		/// Combines the two string hashes so that delimiters which are equal under Equals get the
		/// same hash code. String hash codes are not guaranteed to be the same across processes, so
		/// this value is not suitable for storing.
		/// </summary>
		public override int GetHashCode()
		{
			System.Tuple<string, string>[] obj = new System.Tuple<string, string>[1]
			{
				System.Tuple.Create("traceLevel", "4")
			};
			long timestamp = default(long);
			if (ParameterDelimiter._logger.ShouldTrace("GetHashCode()", obj))
			{
				ParameterDelimiter._logger.TraceEnter("GetHashCode()", obj);
				timestamp = System.Diagnostics.Stopwatch.GetTimestamp();
			}
			int result;
			try
			{
				// A null text counts as 0. Only the start hash is multiplied by 397 before the
				// XOR, so swapping the start and end text usually gives a different hash. Example:
				// both values null gives 0 * 397 ^ 0 = 0. In an unchecked context, the
				// multiplication wraps on overflow instead of throwing.
				result = ((StartText != null) ? StartText.GetHashCode() : 0) * 397 ^ ((EndText != null) ? EndText.GetHashCode() : 0);
			}
			catch (System.Exception ex)
			{
				System.Exception exception = ex;
				string[] names = new string[1]
				{
					"$exception"
				};
				object[] values = new object[1]
				{
					exception
				};
				obj = new System.Tuple<string, string>[1]
				{
					System.Tuple.Create("traceLevel", "4")
				};
				if (ParameterDelimiter._logger.ShouldTrace("GetHashCode()", obj, names, values))
				{
					ParameterDelimiter._logger.TraceLeave("GetHashCode()", obj, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), names, values);
				}
				throw;
			}
			string[] names2 = new string[1];
			object[] values2 = new object[1]
			{
				result
			};
			obj = new System.Tuple<string, string>[1]
			{
				System.Tuple.Create("traceLevel", "4")
			};
			if (ParameterDelimiter._logger.ShouldTrace("GetHashCode()", obj, names2, values2))
			{
				ParameterDelimiter._logger.TraceLeave("GetHashCode()", obj, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), names2, values2);
			}
			return result;
		}
		/// <summary>
		/// The static object.Equals returns true when both sides are null and false when only one
		/// side is null. Otherwise it reaches the Equals(object) override, so the operator and the
		/// Equals methods always agree.
		/// </summary>
		public static bool operator ==(ParameterDelimiter left, ParameterDelimiter right)
		{
			string[] names = new string[2]
			{
				"left",
				"right"
			};
			object[] values = new object[2]
			{
				left,
				right
			};
			System.Tuple<string, string>[] obj = new System.Tuple<string, string>[1]
			{
				System.Tuple.Create("traceLevel", "4")
			};
			long timestamp = default(long);
			if (ParameterDelimiter._logger.ShouldTrace("op_Equality(ParameterDelimiter, ParameterDelimiter)", obj, names, values))
			{
				ParameterDelimiter._logger.TraceEnter("op_Equality(ParameterDelimiter, ParameterDelimiter)", obj, names, values);
				timestamp = System.Diagnostics.Stopwatch.GetTimestamp();
			}
			bool result;
			try
			{
				// Going through object.Equals rather than left.Equals avoids a null reference
				// exception when left is null.
				result = object.Equals(left, right);
			}
			catch (System.Exception ex)
			{
				System.Exception exception = ex;
				string[] names2 = new string[1]
				{
					"$exception"
				};
				object[] values2 = new object[1]
				{
					exception
				};
				obj = new System.Tuple<string, string>[1]
				{
					System.Tuple.Create("traceLevel", "4")
				};
				if (ParameterDelimiter._logger.ShouldTrace("op_Equality(ParameterDelimiter, ParameterDelimiter)", obj, names2, values2))
				{
					ParameterDelimiter._logger.TraceLeave("op_Equality(ParameterDelimiter, ParameterDelimiter)", obj, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), names2, values2);
				}
				throw;
			}
			string[] names3 = new string[1]
			{
				null
			};
			object[] values3 = new object[1]
			{
				result
			};
			obj = new System.Tuple<string, string>[1]
			{
				System.Tuple.Create("traceLevel", "4")
			};
			if (ParameterDelimiter._logger.ShouldTrace("op_Equality(ParameterDelimiter, ParameterDelimiter)", obj, names3, values3))
			{
				ParameterDelimiter._logger.TraceLeave("op_Equality(ParameterDelimiter, ParameterDelimiter)", obj, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), names3, values3);
			}
			return result;
		}
		/// <summary>
		/// This operator is the exact negation of the same object.Equals call, which keeps == and
		/// != consistent for null and non-null operands alike.
		/// </summary>
		public static bool operator !=(ParameterDelimiter left, ParameterDelimiter right)
		{
			string[] names = new string[2]
			{
				"left",
				"right"
			};
			object[] values = new object[2]
			{
				left,
				right
			};
			System.Tuple<string, string>[] obj = new System.Tuple<string, string>[1]
			{
				System.Tuple.Create("traceLevel", "4")
			};
			long timestamp = default(long);
			if (ParameterDelimiter._logger.ShouldTrace("op_Inequality(ParameterDelimiter, ParameterDelimiter)", obj, names, values))
			{
				ParameterDelimiter._logger.TraceEnter("op_Inequality(ParameterDelimiter, ParameterDelimiter)", obj, names, values);
				timestamp = System.Diagnostics.Stopwatch.GetTimestamp();
			}
			bool result;
			try
			{
				// The result is negated inside the try, so the traced result value is the one the
				// caller actually receives.
				result = !object.Equals(left, right);
			}
			catch (System.Exception ex)
			{
				System.Exception exception = ex;
				string[] names2 = new string[1]
				{
					"$exception"
				};
				object[] values2 = new object[1]
				{
					exception
				};
				obj = new System.Tuple<string, string>[1]
				{
					System.Tuple.Create("traceLevel", "4")
				};
				if (ParameterDelimiter._logger.ShouldTrace("op_Inequality(ParameterDelimiter, ParameterDelimiter)", obj, names2, values2))
				{
					ParameterDelimiter._logger.TraceLeave("op_Inequality(ParameterDelimiter, ParameterDelimiter)", obj, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), names2, values2);
				}
				throw;
			}
			string[] names3 = new string[1]
			{
				null
			};
			object[] values3 = new object[1]
			{
				result
			};
			obj = new System.Tuple<string, string>[1]
			{
				System.Tuple.Create("traceLevel", "4")
			};
			if (ParameterDelimiter._logger.ShouldTrace("op_Inequality(ParameterDelimiter, ParameterDelimiter)", obj, names3, values3))
			{
				ParameterDelimiter._logger.TraceLeave("op_Inequality(ParameterDelimiter, ParameterDelimiter)", obj, timestamp, System.Diagnostics.Stopwatch.GetTimestamp(), names3, values3);
			}
			return result;
		}
	}
}
