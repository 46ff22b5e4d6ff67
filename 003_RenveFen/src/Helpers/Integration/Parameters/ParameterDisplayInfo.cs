/*
 * Holds four strings that describe how a parameter is shown and inserted: a category, a name, an
 * optional tooltip and the text to insert. All are fixed in the constructor, where a missing
 * insert text falls back to the name, and each getter only returns its field. Each getter does so
 * inside Log.ShouldTrace-gated enter and leave tracing, passing any exception to the trace before
 * rethrowing it.
 */
using System;
using RenveFen.Tracer.Serilog.Adapters;
namespace RenveFen.Helpers.Integration.Parameters
{
	public class ParameterDisplayInfo
	{
		/// <summary>
		/// All four fields are readonly, so an instance never changes after construction; none of
		/// the values is checked for null or empty.
		/// </summary>
		private readonly string _category;
		private readonly string _name;
		private readonly string _textToInsert;
		private readonly string _tooltip;
		private static LoggerAdapter Log = LogManagerAdapter.GetLogger(typeof(ParameterDisplayInfo));
		/// <summary>
		/// category and name come first but may still be null; tooltip and textToInsert default to
		/// null. Example: new ParameterDisplayInfo("Dates", "Today") gives TextToInsert "Today" and
		/// Tooltip null, while an empty textToInsert stays empty because only null triggers the
		/// fallback.
		/// </summary>
		public ParameterDisplayInfo(string category, string name, string tooltip = null, string textToInsert = null)
		{
			// Argument names and values are passed to the enter trace in matching positions, four
			// of each.
			string[] array = new string[4] { "category", "name", "tooltip", "textToInsert" };
			object[] array2 = new object[4] { category, name, tooltip, textToInsert };
			Tuple<string, string>[] array3 = new Tuple<string, string>[1] { Tuple.Create("traceLevel", "4") };
			long logEnterTicks = default(long);
			if (Log.ShouldTrace(".ctor(String, String, String, String)", array3, array, array2))
			{
				Log.TraceEnter(".ctor(String, String, String, String)", array3, array, array2);
				logEnterTicks = System.Diagnostics.Stopwatch.GetTimestamp();
			}
			// The assignments cannot throw, so the catch below is reached only if the traced Name
			// getter read on the last line throws.
			try
			{
				_category = category;
				_name = name;
				_tooltip = tooltip;
				// Reads the Name property, not the parameter, so _name must already be set above;
				// moving this line earlier would make the fallback null. The read runs through
				// Name's own traced getter, so it can emit a nested get_Name trace during
				// construction.
				_textToInsert = textToInsert ?? Name;
			}
			catch (Exception ex)
			{
				string[] args = new string[1] { "$exception" };
				object[] values = new object[1] { ex };
				array3 = new Tuple<string, string>[1] { Tuple.Create("traceLevel", "4") };
				if (Log.ShouldTrace(".ctor(String, String, String, String)", array3, args, values))
				{
					Log.TraceLeave(".ctor(String, String, String, String)", array3, logEnterTicks, System.Diagnostics.Stopwatch.GetTimestamp(), args, values);
				}
				throw;
			}
			array3 = new Tuple<string, string>[1] { Tuple.Create("traceLevel", "4") };
			if (Log.ShouldTrace(".ctor(String, String, String, String)", array3, null, null))
			{
				// The success leave trace carries no names or values because a constructor returns
				// nothing.
				Log.TraceLeave(".ctor(String, String, String, String)", array3, logEnterTicks, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
			}
		}
		/// <summary>
		/// Returned exactly as passed, with no trimming or case change applied.
		/// </summary>
		public string Category
		{
			get
			{
				Tuple<string, string>[] array = new Tuple<string, string>[1] { Tuple.Create("traceLevel", "4") };
				long logEnterTicks = default(long);
				if (Log.ShouldTrace("get_Category()", array, null, null))
				{
					Log.TraceEnter("get_Category()", array, null, null);
					logEnterTicks = System.Diagnostics.Stopwatch.GetTimestamp();
				}
				string result;
				string[] paramNames;
				object[] paramValues;
				try
				{
					result = _category;
				}
				catch (Exception ex)
				{
					paramNames = new string[1] { "$exception" };
					paramValues = new object[1] { ex };
					array = new Tuple<string, string>[1] { Tuple.Create("traceLevel", "4") };
					if (Log.ShouldTrace("get_Category()", array, paramNames, paramValues))
					{
						Log.TraceLeave("get_Category()", array, logEnterTicks, System.Diagnostics.Stopwatch.GetTimestamp(), paramNames, paramValues);
					}
					throw;
				}
				// The field value goes to TraceLeave under a null name, the slot that holds
				// $exception on the failure path.
				paramNames = new string[1] { null };
				paramValues = new object[1] { result };
				array = new Tuple<string, string>[1] { Tuple.Create("traceLevel", "4") };
				if (Log.ShouldTrace("get_Category()", array, paramNames, paramValues))
				{
					Log.TraceLeave("get_Category()", array, logEnterTicks, System.Diagnostics.Stopwatch.GetTimestamp(), paramNames, paramValues);
				}
				return result;
			}
		}
		/// <summary>
		/// Also the source of TextToInsert when none was given, so in that case both return the
		/// same string.
		/// </summary>
		public string Name
		{
			get
			{
				Tuple<string, string>[] array = new Tuple<string, string>[1] { Tuple.Create("traceLevel", "4") };
				long logEnterTicks = default(long);
				if (Log.ShouldTrace("get_Name()", array, null, null))
				{
					Log.TraceEnter("get_Name()", array, null, null);
					logEnterTicks = System.Diagnostics.Stopwatch.GetTimestamp();
				}
				string result;
				string[] paramNames;
				object[] paramValues;
				try
				{
					result = _name;
				}
				catch (Exception ex)
				{
					paramNames = new string[1] { "$exception" };
					paramValues = new object[1] { ex };
					array = new Tuple<string, string>[1] { Tuple.Create("traceLevel", "4") };
					if (Log.ShouldTrace("get_Name()", array, paramNames, paramValues))
					{
						Log.TraceLeave("get_Name()", array, logEnterTicks, System.Diagnostics.Stopwatch.GetTimestamp(), paramNames, paramValues);
					}
					throw;
				}
				paramNames = new string[1] { null };
				paramValues = new object[1] { result };
				array = new Tuple<string, string>[1] { Tuple.Create("traceLevel", "4") };
				if (Log.ShouldTrace("get_Name()", array, paramNames, paramValues))
				{
					Log.TraceLeave("get_Name()", array, logEnterTicks, System.Diagnostics.Stopwatch.GetTimestamp(), paramNames, paramValues);
				}
				return result;
			}
		}
		/// <summary>
		/// Null only when both textToInsert and name were passed as null, because of the fallback
		/// in the constructor.
		/// </summary>
		public string TextToInsert
		{
			get
			{
				Tuple<string, string>[] array = new Tuple<string, string>[1] { Tuple.Create("traceLevel", "4") };
				long logEnterTicks = default(long);
				if (Log.ShouldTrace("get_TextToInsert()", array, null, null))
				{
					Log.TraceEnter("get_TextToInsert()", array, null, null);
					logEnterTicks = System.Diagnostics.Stopwatch.GetTimestamp();
				}
				string result;
				string[] paramNames;
				object[] paramValues;
				try
				{
					result = _textToInsert;
				}
				catch (Exception ex)
				{
					paramNames = new string[1] { "$exception" };
					paramValues = new object[1] { ex };
					array = new Tuple<string, string>[1] { Tuple.Create("traceLevel", "4") };
					if (Log.ShouldTrace("get_TextToInsert()", array, paramNames, paramValues))
					{
						Log.TraceLeave("get_TextToInsert()", array, logEnterTicks, System.Diagnostics.Stopwatch.GetTimestamp(), paramNames, paramValues);
					}
					throw;
				}
				paramNames = new string[1] { null };
				paramValues = new object[1] { result };
				array = new Tuple<string, string>[1] { Tuple.Create("traceLevel", "4") };
				if (Log.ShouldTrace("get_TextToInsert()", array, paramNames, paramValues))
				{
					Log.TraceLeave("get_TextToInsert()", array, logEnterTicks, System.Diagnostics.Stopwatch.GetTimestamp(), paramNames, paramValues);
				}
				return result;
			}
		}
		/// <summary>
		/// The only value with no fallback: null whenever no tooltip was passed.
		/// </summary>
		public string Tooltip
		{
			get
			{
				Tuple<string, string>[] array = new Tuple<string, string>[1] { Tuple.Create("traceLevel", "4") };
				long logEnterTicks = default(long);
				if (Log.ShouldTrace("get_Tooltip()", array, null, null))
				{
					Log.TraceEnter("get_Tooltip()", array, null, null);
					logEnterTicks = System.Diagnostics.Stopwatch.GetTimestamp();
				}
				string result;
				string[] paramNames;
				object[] paramValues;
				try
				{
					result = _tooltip;
				}
				catch (Exception ex)
				{
					paramNames = new string[1] { "$exception" };
					paramValues = new object[1] { ex };
					array = new Tuple<string, string>[1] { Tuple.Create("traceLevel", "4") };
					if (Log.ShouldTrace("get_Tooltip()", array, paramNames, paramValues))
					{
						Log.TraceLeave("get_Tooltip()", array, logEnterTicks, System.Diagnostics.Stopwatch.GetTimestamp(), paramNames, paramValues);
					}
					throw;
				}
				paramNames = new string[1] { null };
				paramValues = new object[1] { result };
				array = new Tuple<string, string>[1] { Tuple.Create("traceLevel", "4") };
				if (Log.ShouldTrace("get_Tooltip()", array, paramNames, paramValues))
				{
					Log.TraceLeave("get_Tooltip()", array, logEnterTicks, System.Diagnostics.Stopwatch.GetTimestamp(), paramNames, paramValues);
				}
				return result;
			}
		}
	}
}
