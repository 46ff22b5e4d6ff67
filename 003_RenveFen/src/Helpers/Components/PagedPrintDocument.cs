/*
 * Extends PrintDocument with four nullable values, PageCount, FitToAcross, FitToDown and
 * Landscape, each held in a plain field behind a property. Within this class the values are only
 * stored and returned: nothing here feeds them into printing, page events or the base class's page
 * settings. Each field starts as null and changes only through its setter, so a null read means
 * nothing was set since construction or null was set explicitly. Every accessor and the
 * constructor use the same trace pattern: ask ShouldTrace, log entry with a Stopwatch timestamp,
 * then log leave with the value or the caught exception and rethrow.
 */
using System;
using System.Diagnostics;
using System.Drawing.Printing;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Helpers.Components
{
	/// <summary>
	/// Because the base is System.Drawing.Printing.PrintDocument, an instance can be passed
	/// wherever a PrintDocument is expected while also carrying the four extra values.
	/// </summary>
	public class PagedPrintDocument : PrintDocument
	{
		private static LoggerAdapter Logger = LogManagerAdapter.GetLogger(typeof(PagedPrintDocument));
		/// <summary>
		/// Backing field for PageCount. It starts null and is written only by the PageCount setter.
		/// </summary>
		private int? _PageCount;
		/// <summary>
		/// Nullable, so a reader can tell an unset count (null) from any number, including 0. No
		/// range is enforced, and a negative value is stored as given.
		/// </summary>
		public int? PageCount
		{
			get
			{
				Tuple<string, string>[] traceArgs = new Tuple<string, string>[] {Tuple.Create<string, string>("traceLevel", "4")};
				long start = 0;
				// The key get_PageCount() matches the CLR accessor name, so property reads show up
				// in the trace like method calls.
				if (Logger.ShouldTrace("get_PageCount()", traceArgs, null, null))
				{
					Logger.TraceEnter("get_PageCount()", traceArgs, null, null);
					start = Stopwatch.GetTimestamp();
				}
				int? getReturn;
				try
				{
					// A plain field read. The catch below still logs and rethrows if an exception
					// does arise, like every other member.
					getReturn = _PageCount;
				}

				catch (Exception exception)
				{
					string[] traceExceptionNames = new string[] {"$exception"};
					object[] traceExceptionValues = new object[] {exception};
					traceArgs = new Tuple<string, string>[] {Tuple.Create<string, string>("traceLevel", "4")};
					if (Logger.ShouldTrace("get_PageCount()", traceArgs, traceExceptionNames, traceExceptionValues)) Logger.TraceLeave("get_PageCount()", traceArgs, start, Stopwatch.GetTimestamp(), traceExceptionNames, traceExceptionValues);

					throw;
				}

				// The result goes under a null name to mark it as the return value. An unset
				// PageCount is logged as a null value, not skipped.
				string[] traceNames = new string[] {null};
				object[] traceValues = new object[] {getReturn};
				traceArgs = new Tuple<string, string>[] {Tuple.Create<string, string>("traceLevel", "4")};
				if (Logger.ShouldTrace("get_PageCount()", traceArgs, traceNames, traceValues)) Logger.TraceLeave("get_PageCount()", traceArgs, start, Stopwatch.GetTimestamp(), traceNames, traceValues);

				// Returns the stored value unchanged. There is no default or computed count, so an
				// unset count stays null here.
				return getReturn;
			}
			set
			{
				// The incoming value is recorded under "value", the implicit setter parameter, so
				// the trace shows what was about to be stored.
				string[] traceNames = new string[] {"value"};
				object[] traceValues = new object[] {value};
				Tuple<string, string>[] traceArgs = new Tuple<string, string>[] {Tuple.Create<string, string>("traceLevel", "4")};
				long start = 0;
				// Nullable`1 is the CLR name of int?. This key is shared by the enter call and
				// both leave calls of the setter.
				if (Logger.ShouldTrace("set_PageCount(Nullable`1)", traceArgs, traceNames, traceValues))
				{
					Logger.TraceEnter("set_PageCount(Nullable`1)", traceArgs, traceNames, traceValues);
					start = Stopwatch.GetTimestamp();
				}
				try
				{
					// Overwrites unconditionally. Setting the same value twice, or setting null,
					// is accepted with no check and no change notification.
					_PageCount = value;
				}

				catch (Exception exception)
				{
					string[] traceExceptionNames = new string[] {"$exception"};
					object[] traceExceptionValues = new object[] {exception};
					traceArgs = new Tuple<string, string>[] {Tuple.Create<string, string>("traceLevel", "4")};
					if (Logger.ShouldTrace("set_PageCount(Nullable`1)", traceArgs, traceExceptionNames, traceExceptionValues)) Logger.TraceLeave("set_PageCount(Nullable`1)", traceArgs, start, Stopwatch.GetTimestamp(), traceExceptionNames, traceExceptionValues);

					throw;
				}

				traceArgs = new Tuple<string, string>[] {Tuple.Create<string, string>("traceLevel", "4")};
				// A setter has no result, so the normal exit logs null names and values.
				if (Logger.ShouldTrace("set_PageCount(Nullable`1)", traceArgs, null, null)) Logger.TraceLeave("set_PageCount(Nullable`1)", traceArgs, start, Stopwatch.GetTimestamp(), null, null);
			}
		}

		/// <summary>
		/// Independent of _FitToDown and _PageCount. Nothing in this class keeps them consistent;
		/// for example PageCount 6 with FitToAcross 2 and FitToDown 2 is stored exactly as given.
		/// </summary>
		private int? _FitToAcross;
		/// <summary>
		/// Same traced get/set pair as PageCount, with its own method keys get_FitToAcross() and
		/// set_FitToAcross(Nullable`1).
		/// </summary>
		public int? FitToAcross
		{
			get
			{
				Tuple<string, string>[] traceArgs = new Tuple<string, string>[] {Tuple.Create<string, string>("traceLevel", "4")};
				long start = 0;
				if (Logger.ShouldTrace("get_FitToAcross()", traceArgs, null, null))
				{
					Logger.TraceEnter("get_FitToAcross()", traceArgs, null, null);
					start = Stopwatch.GetTimestamp();
				}
				int? getReturn;
				try
				{
					// Returns whatever the setter last stored, or null if it was never called.
					getReturn = _FitToAcross;
				}

				catch (Exception exception)
				{
					string[] traceExceptionNames = new string[] {"$exception"};
					object[] traceExceptionValues = new object[] {exception};
					traceArgs = new Tuple<string, string>[] {Tuple.Create<string, string>("traceLevel", "4")};
					if (Logger.ShouldTrace("get_FitToAcross()", traceArgs, traceExceptionNames, traceExceptionValues)) Logger.TraceLeave("get_FitToAcross()", traceArgs, start, Stopwatch.GetTimestamp(), traceExceptionNames, traceExceptionValues);

					throw;
				}

				string[] traceNames = new string[] {null};
				object[] traceValues = new object[] {getReturn};
				traceArgs = new Tuple<string, string>[] {Tuple.Create<string, string>("traceLevel", "4")};
				if (Logger.ShouldTrace("get_FitToAcross()", traceArgs, traceNames, traceValues)) Logger.TraceLeave("get_FitToAcross()", traceArgs, start, Stopwatch.GetTimestamp(), traceNames, traceValues);

				return getReturn;
			}
			set
			{
				string[] traceNames = new string[] {"value"};
				object[] traceValues = new object[] {value};
				Tuple<string, string>[] traceArgs = new Tuple<string, string>[] {Tuple.Create<string, string>("traceLevel", "4")};
				long start = 0;
				if (Logger.ShouldTrace("set_FitToAcross(Nullable`1)", traceArgs, traceNames, traceValues))
				{
					Logger.TraceEnter("set_FitToAcross(Nullable`1)", traceArgs, traceNames, traceValues);
					start = Stopwatch.GetTimestamp();
				}
				try
				{
					// Stored as given. No other property is updated or checked when this one
					// changes.
					_FitToAcross = value;
				}

				catch (Exception exception)
				{
					string[] traceExceptionNames = new string[] {"$exception"};
					object[] traceExceptionValues = new object[] {exception};
					traceArgs = new Tuple<string, string>[] {Tuple.Create<string, string>("traceLevel", "4")};
					if (Logger.ShouldTrace("set_FitToAcross(Nullable`1)", traceArgs, traceExceptionNames, traceExceptionValues)) Logger.TraceLeave("set_FitToAcross(Nullable`1)", traceArgs, start, Stopwatch.GetTimestamp(), traceExceptionNames, traceExceptionValues);

					throw;
				}

				traceArgs = new Tuple<string, string>[] {Tuple.Create<string, string>("traceLevel", "4")};
				if (Logger.ShouldTrace("set_FitToAcross(Nullable`1)", traceArgs, null, null)) Logger.TraceLeave("set_FitToAcross(Nullable`1)", traceArgs, start, Stopwatch.GetTimestamp(), null, null);
			}
		}

		/// <summary>
		/// Backing field for FitToDown, written only by its setter and null until then.
		/// </summary>
		private int? _FitToDown;
		/// <summary>
		/// Mirrors FitToAcross for the second dimension. The two are stored separately, so setting
		/// one leaves the other null unless it is also set.
		/// </summary>
		public int? FitToDown
		{
			get
			{
				Tuple<string, string>[] traceArgs = new Tuple<string, string>[] {Tuple.Create<string, string>("traceLevel", "4")};
				long start = 0;
				if (Logger.ShouldTrace("get_FitToDown()", traceArgs, null, null))
				{
					Logger.TraceEnter("get_FitToDown()", traceArgs, null, null);
					start = Stopwatch.GetTimestamp();
				}
				int? getReturn;
				try
				{
					// Read with the same wrapper. A null result is logged and returned as is.
					getReturn = _FitToDown;
				}

				catch (Exception exception)
				{
					string[] traceExceptionNames = new string[] {"$exception"};
					object[] traceExceptionValues = new object[] {exception};
					traceArgs = new Tuple<string, string>[] {Tuple.Create<string, string>("traceLevel", "4")};
					if (Logger.ShouldTrace("get_FitToDown()", traceArgs, traceExceptionNames, traceExceptionValues)) Logger.TraceLeave("get_FitToDown()", traceArgs, start, Stopwatch.GetTimestamp(), traceExceptionNames, traceExceptionValues);

					throw;
				}

				string[] traceNames = new string[] {null};
				object[] traceValues = new object[] {getReturn};
				traceArgs = new Tuple<string, string>[] {Tuple.Create<string, string>("traceLevel", "4")};
				if (Logger.ShouldTrace("get_FitToDown()", traceArgs, traceNames, traceValues)) Logger.TraceLeave("get_FitToDown()", traceArgs, start, Stopwatch.GetTimestamp(), traceNames, traceValues);

				return getReturn;
			}
			set
			{
				string[] traceNames = new string[] {"value"};
				object[] traceValues = new object[] {value};
				Tuple<string, string>[] traceArgs = new Tuple<string, string>[] {Tuple.Create<string, string>("traceLevel", "4")};
				long start = 0;
				if (Logger.ShouldTrace("set_FitToDown(Nullable`1)", traceArgs, traceNames, traceValues))
				{
					Logger.TraceEnter("set_FitToDown(Nullable`1)", traceArgs, traceNames, traceValues);
					start = Stopwatch.GetTimestamp();
				}
				try
				{
					// Like the other setters, this accepts any int? including 0 and negatives,
					// since no validation is applied.
					_FitToDown = value;
				}

				catch (Exception exception)
				{
					string[] traceExceptionNames = new string[] {"$exception"};
					object[] traceExceptionValues = new object[] {exception};
					traceArgs = new Tuple<string, string>[] {Tuple.Create<string, string>("traceLevel", "4")};
					if (Logger.ShouldTrace("set_FitToDown(Nullable`1)", traceArgs, traceExceptionNames, traceExceptionValues)) Logger.TraceLeave("set_FitToDown(Nullable`1)", traceArgs, start, Stopwatch.GetTimestamp(), traceExceptionNames, traceExceptionValues);

					throw;
				}

				traceArgs = new Tuple<string, string>[] {Tuple.Create<string, string>("traceLevel", "4")};
				if (Logger.ShouldTrace("set_FitToDown(Nullable`1)", traceArgs, null, null)) Logger.TraceLeave("set_FitToDown(Nullable`1)", traceArgs, start, Stopwatch.GetTimestamp(), null, null);
			}
		}

		/// <summary>
		/// A nullable bool gives three states: null when unset, true and false.
		/// </summary>
		private bool? _Landscape;
		/// <summary>
		/// Nothing in this class copies this value into the PrintDocument base's own page settings.
		/// Reading or writing it touches only _Landscape.
		/// </summary>
		public bool? Landscape
		{
			get
			{
				Tuple<string, string>[] traceArgs = new Tuple<string, string>[] {Tuple.Create<string, string>("traceLevel", "4")};
				long start = 0;
				if (Logger.ShouldTrace("get_Landscape()", traceArgs, null, null))
				{
					Logger.TraceEnter("get_Landscape()", traceArgs, null, null);
					start = Stopwatch.GetTimestamp();
				}
				bool? getReturn;
				try
				{
					// Returns the stored tri-state value directly. null is not converted to false.
					getReturn = _Landscape;
				}

				catch (Exception exception)
				{
					string[] traceExceptionNames = new string[] {"$exception"};
					object[] traceExceptionValues = new object[] {exception};
					traceArgs = new Tuple<string, string>[] {Tuple.Create<string, string>("traceLevel", "4")};
					if (Logger.ShouldTrace("get_Landscape()", traceArgs, traceExceptionNames, traceExceptionValues)) Logger.TraceLeave("get_Landscape()", traceArgs, start, Stopwatch.GetTimestamp(), traceExceptionNames, traceExceptionValues);

					throw;
				}

				string[] traceNames = new string[] {null};
				object[] traceValues = new object[] {getReturn};
				traceArgs = new Tuple<string, string>[] {Tuple.Create<string, string>("traceLevel", "4")};
				if (Logger.ShouldTrace("get_Landscape()", traceArgs, traceNames, traceValues)) Logger.TraceLeave("get_Landscape()", traceArgs, start, Stopwatch.GetTimestamp(), traceNames, traceValues);

				return getReturn;
			}
			set
			{
				string[] traceNames = new string[] {"value"};
				object[] traceValues = new object[] {value};
				Tuple<string, string>[] traceArgs = new Tuple<string, string>[] {Tuple.Create<string, string>("traceLevel", "4")};
				long start = 0;
				if (Logger.ShouldTrace("set_Landscape(Nullable`1)", traceArgs, traceNames, traceValues))
				{
					Logger.TraceEnter("set_Landscape(Nullable`1)", traceArgs, traceNames, traceValues);
					start = Stopwatch.GetTimestamp();
				}
				try
				{
					// Stores true, false or null as given, with no effect on any other property.
					_Landscape = value;
				}

				catch (Exception exception)
				{
					string[] traceExceptionNames = new string[] {"$exception"};
					object[] traceExceptionValues = new object[] {exception};
					traceArgs = new Tuple<string, string>[] {Tuple.Create<string, string>("traceLevel", "4")};
					if (Logger.ShouldTrace("set_Landscape(Nullable`1)", traceArgs, traceExceptionNames, traceExceptionValues)) Logger.TraceLeave("set_Landscape(Nullable`1)", traceArgs, start, Stopwatch.GetTimestamp(), traceExceptionNames, traceExceptionValues);

					throw;
				}

				traceArgs = new Tuple<string, string>[] {Tuple.Create<string, string>("traceLevel", "4")};
				if (Logger.ShouldTrace("set_Landscape(Nullable`1)", traceArgs, null, null)) Logger.TraceLeave("set_Landscape(Nullable`1)", traceArgs, start, Stopwatch.GetTimestamp(), null, null);
			}
		}

		/// <summary>
		/// The constructor body is empty, so a new instance has all four values null plus whatever
		/// state the PrintDocument base constructor sets up.
		/// </summary>
		public PagedPrintDocument()
		{
			Tuple<string, string>[] traceArgs = new Tuple<string, string>[] {Tuple.Create<string, string>("traceLevel", "4")};
			long start = 0;
			if (Logger.ShouldTrace(".ctor()", traceArgs, null, null))
			{
				Logger.TraceEnter(".ctor()", traceArgs, null, null);
				start = Stopwatch.GetTimestamp();
			}
			// Nothing runs inside this try, so construction only logs an entry and a normal leave
			// when tracing is on.
			try
			{
			}

			catch (Exception exception)
			{
				string[] traceExceptionNames = new string[] {"$exception"};
				object[] traceExceptionValues = new object[] {exception};
				traceArgs = new Tuple<string, string>[] {Tuple.Create<string, string>("traceLevel", "4")};
				if (Logger.ShouldTrace(".ctor()", traceArgs, traceExceptionNames, traceExceptionValues)) Logger.TraceLeave(".ctor()", traceArgs, start, Stopwatch.GetTimestamp(), traceExceptionNames, traceExceptionValues);

				throw;
			}

			traceArgs = new Tuple<string, string>[] {Tuple.Create<string, string>("traceLevel", "4")};
			// The constructor exit logs null names and values, just as the setters do.
			if (Logger.ShouldTrace(".ctor()", traceArgs, null, null)) Logger.TraceLeave(".ctor()", traceArgs, start, Stopwatch.GetTimestamp(), null, null);
		}
	}
}
