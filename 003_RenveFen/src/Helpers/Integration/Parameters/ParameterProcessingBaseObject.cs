/*
 * Base for parameter processing objects, which declare the input and output types they handle and
 * supply their display information on demand. DisplayInfo builds that information through the
 * derived class's InitialiseDisplayInfo on first read and caches it in a field, so later reads
 * return the same instance. Both the getter and the constructor run inside Log.ShouldTrace-gated
 * enter and leave tracing.
 */
using System;
using RenveFen.Tracer.Serilog.Adapters;
namespace RenveFen.Helpers.Integration.Parameters
{
	public abstract class ParameterProcessingBaseObject
	{
		/// <summary>
		/// Cache filled by the first DisplayInfo read; null until then.
		/// </summary>
		private ParameterDisplayInfo _parameterDisplayInfo;
		private static LoggerAdapter Log = LogManagerAdapter.GetLogger(typeof(ParameterProcessingBaseObject));
		public abstract Type InputType { get; }
		public abstract Type OutputType { get; }
		public ParameterDisplayInfo DisplayInfo
		{
			get
			{
				Tuple<string, string>[] array = new Tuple<string, string>[1] { Tuple.Create("traceLevel", "4") };
				long logEnterTicks = default(long);
				if (Log.ShouldTrace("get_DisplayInfo()", array, null, null))
				{
					Log.TraceEnter("get_DisplayInfo()", array, null, null);
					logEnterTicks = System.Diagnostics.Stopwatch.GetTimestamp();
				}
				ParameterDisplayInfo result;
				string[] paramNames;
				object[] paramValues;
				try
				{
					ParameterDisplayInfo parameterDisplayInfo;
					// A null result is stored as null, so this check fails again and
					// InitialiseDisplayInfo is called on every later read until it returns an
					// instance.
					if ((parameterDisplayInfo = _parameterDisplayInfo) == null)
					{
						_parameterDisplayInfo = InitialiseDisplayInfo();
						parameterDisplayInfo = _parameterDisplayInfo;
					}
					result = parameterDisplayInfo;
				}
				catch (Exception ex)
				{
					paramNames = new string[1] { "$exception" };
					paramValues = new object[1] { ex };
					array = new Tuple<string, string>[1] { Tuple.Create("traceLevel", "4") };
					if (Log.ShouldTrace("get_DisplayInfo()", array, paramNames, paramValues))
					{
						Log.TraceLeave("get_DisplayInfo()", array, logEnterTicks, System.Diagnostics.Stopwatch.GetTimestamp(), paramNames, paramValues);
					}
					throw;
				}
				paramNames = new string[1] { null };
				paramValues = new object[1] { result };
				array = new Tuple<string, string>[1] { Tuple.Create("traceLevel", "4") };
				if (Log.ShouldTrace("get_DisplayInfo()", array, paramNames, paramValues))
				{
					Log.TraceLeave("get_DisplayInfo()", array, logEnterTicks, System.Diagnostics.Stopwatch.GetTimestamp(), paramNames, paramValues);
				}
				return result;
			}
		}
		/// <summary>
		/// Invoked lazily from the DisplayInfo getter rather than from this constructor, so it does
		/// not run before derived constructors unless they read DisplayInfo themselves.
		/// </summary>
		protected abstract ParameterDisplayInfo InitialiseDisplayInfo();
		protected ParameterProcessingBaseObject()
		{
			Tuple<string, string>[] array = new Tuple<string, string>[1] { Tuple.Create("traceLevel", "4") };
			long logEnterTicks = default(long);
			if (Log.ShouldTrace(".ctor()", array, null, null))
			{
				Log.TraceEnter(".ctor()", array, null, null);
				logEnterTicks = System.Diagnostics.Stopwatch.GetTimestamp();
			}
			// The constructor does no work of its own; the empty try only brackets the enter and
			// leave traces.
			try
			{
			}
			catch (Exception ex)
			{
				string[] args = new string[1] { "$exception" };
				object[] values = new object[1] { ex };
				array = new Tuple<string, string>[1] { Tuple.Create("traceLevel", "4") };
				if (Log.ShouldTrace(".ctor()", array, args, values))
				{
					Log.TraceLeave(".ctor()", array, logEnterTicks, System.Diagnostics.Stopwatch.GetTimestamp(), args, values);
				}
				throw;
			}
			array = new Tuple<string, string>[1] { Tuple.Create("traceLevel", "4") };
			if (Log.ShouldTrace(".ctor()", array, null, null))
			{
				Log.TraceLeave(".ctor()", array, logEnterTicks, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
			}
		}
	}
}
