/*
 * Defines an image column for a Windows Forms grid that holds a non-negative base width and copies
 * it onto its template cell, so cells the grid later clones from the template start with the same
 * width. Every constructor installs a spanning image cell as the template, and the width setter
 * checks the value before pushing it to that template. Each member body runs inside one tracing
 * pattern: ask the shared logger whether to trace, record entry and a start timestamp, do the
 * work, then record leave with either the result or the caught exception before rethrowing it.
 */
using System;
using System.Windows.Forms;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Helpers.GridView;

public class DataGridViewSpanningImageColumn : DataGridViewImageColumn, ISpanningColumn
{
	/// <summary>
	/// One logger for the type, shared by every instance and used by all members below.
	/// </summary>
	private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(DataGridViewSpanningImageColumn));

	/// <summary>
	/// Width source for the getter; stays 0 unless the setter or the Int32 constructor writes it.
	/// </summary>
	protected int _baseWidth;

	public int BaseWidth
	{
		get
		{
			Tuple<string, string>[] obj = new Tuple<string, string>[1] { Tuple.Create("traceLevel", "5") };
			// Stays 0 when the entry check declines, so a later leave record then carries 0 as its
			// start timestamp.
			long ticks = 0L;
			if (logger.ShouldTrace("get_BaseWidth()", obj))
			{
				logger.TraceEnter("get_BaseWidth()", obj);
				ticks = System.Diagnostics.Stopwatch.GetTimestamp();
			}
			int baseWidth;
			try
			{
				baseWidth = _baseWidth;
			}
			catch (Exception ex)
			{
				// Records the failure under the name "$exception" and rethrows with a bare throw,
				// which keeps the original stack trace for the caller.
				object exception = ex;
				string[] exceptionParamNames = new string[1] { "$exception" };
				object[] exceptionResults = new object[1] { exception };
				obj = new Tuple<string, string>[1] { Tuple.Create("traceLevel", "5") };
				if (logger.ShouldTrace("get_BaseWidth()", obj, exceptionParamNames, exceptionResults))
				{
					logger.TraceLeave("get_BaseWidth()", obj, ticks, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionParamNames, exceptionResults);
				}
				throw;
			}
			// The result is reported in one slot whose name entry is left null.
			string[] resultNames = new string[1];
			object[] results = new object[1];
			results[0] = baseWidth;
			obj = new Tuple<string, string>[1] { Tuple.Create("traceLevel", "5") };
			if (logger.ShouldTrace("get_BaseWidth()", obj, resultNames, results))
			{
				logger.TraceLeave("get_BaseWidth()", obj, ticks, System.Diagnostics.Stopwatch.GetTimestamp(), resultNames, results);
			}
			return baseWidth;
		}
		set
		{
			long ticks = 0L;
			// The entry record carries the incoming value, so a rejected width still appears in
			// the trace.
			string[] paramNames = new string[1] { "value" };
			object[] results = new object[1] { value };
			Tuple<string, string>[] obj = new Tuple<string, string>[1] { Tuple.Create("traceLevel", "5") };
			if (logger.ShouldTrace("set_BaseWidth(Int32)", obj, paramNames, results))
			{
				logger.TraceEnter("set_BaseWidth(Int32)", obj, paramNames, results);
				ticks = System.Diagnostics.Stopwatch.GetTimestamp();
			}
			try
			{
				// Zero is allowed; for example -1 throws here, is logged as the exception leave
				// below, and leaves both the field and the template unchanged.
				if (value < 0)
				{
					throw new ArgumentException("Base width must be greater than or equal to zero.");
				}
				_baseWidth = value;
				// Only a template that is a spanning cell receives the width; with any other
				// template only the field changes, for example setting 40 gives the field 40 and
				// the template cell 40.
				if (CellTemplate is ISpanningCell spanningCell)
				{
					spanningCell.BaseWidth = _baseWidth;
				}
			}
			catch (Exception ex)
			{
				object exception = ex;
				string[] exceptionParamNames = new string[1] { "$exception" };
				object[] exceptionResults = new object[1] { exception };
				obj = new Tuple<string, string>[1] { Tuple.Create("traceLevel", "5") };
				if (logger.ShouldTrace("set_BaseWidth(Int32)", obj, exceptionParamNames, exceptionResults))
				{
					logger.TraceLeave("set_BaseWidth(Int32)", obj, ticks, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionParamNames, exceptionResults);
				}
				throw;
			}
			// Reached only when no exception escaped, so this leave record has no result or
			// exception values.
			obj = new Tuple<string, string>[1] { Tuple.Create("traceLevel", "5") };
			if (logger.ShouldTrace("set_BaseWidth(Int32)", obj))
			{
				logger.TraceLeave("set_BaseWidth(Int32)", obj, ticks, System.Diagnostics.Stopwatch.GetTimestamp());
			}
		}
	}

	public DataGridViewSpanningImageColumn()
	{
		Tuple<string, string>[] obj = new Tuple<string, string>[1] { Tuple.Create("traceLevel", "5") };
		long ticks = 0L;
		if (logger.ShouldTrace(".ctor()", obj))
		{
			logger.TraceEnter(".ctor()", obj);
			ticks = System.Diagnostics.Stopwatch.GetTimestamp();
		}
		try
		{
			// The base width stays 0 here and the new cell keeps whatever width it starts with.
			CellTemplate = new DataGridViewSpanningImageCell();
		}
		catch (Exception ex)
		{
			object exception = ex;
			string[] exceptionParamNames = new string[1] { "$exception" };
			object[] exceptionResults = new object[1] { exception };
			obj = new Tuple<string, string>[1] { Tuple.Create("traceLevel", "5") };
			if (logger.ShouldTrace(".ctor()", obj, exceptionParamNames, exceptionResults))
			{
				logger.TraceLeave(".ctor()", obj, ticks, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionParamNames, exceptionResults);
			}
			throw;
		}
		obj = new Tuple<string, string>[1] { Tuple.Create("traceLevel", "5") };
		if (logger.ShouldTrace(".ctor()", obj))
		{
			logger.TraceLeave(".ctor()", obj, ticks, System.Diagnostics.Stopwatch.GetTimestamp());
		}
	}

	public DataGridViewSpanningImageColumn(bool valuesAreIcons)
		: base(valuesAreIcons)
	{
		string[] paramNames = new string[1] { "valuesAreIcons" };
		object[] results = new object[1] { valuesAreIcons };
		Tuple<string, string>[] obj = new Tuple<string, string>[1] { Tuple.Create("traceLevel", "5") };
		long ticks = 0L;
		if (logger.ShouldTrace(".ctor(Boolean)", obj, paramNames, results))
		{
			logger.TraceEnter(".ctor(Boolean)", obj, paramNames, results);
			ticks = System.Diagnostics.Stopwatch.GetTimestamp();
		}
		try
		{
			// Runs after the base constructor and replaces whatever template it set, so this
			// column still uses a spanning cell.
			CellTemplate = new DataGridViewSpanningImageCell();
		}
		catch (Exception ex)
		{
			object exception = ex;
			string[] exceptionParamNames = new string[1] { "$exception" };
			object[] exceptionResults = new object[1] { exception };
			obj = new Tuple<string, string>[1] { Tuple.Create("traceLevel", "5") };
			if (logger.ShouldTrace(".ctor(Boolean)", obj, exceptionParamNames, exceptionResults))
			{
				logger.TraceLeave(".ctor(Boolean)", obj, ticks, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionParamNames, exceptionResults);
			}
			throw;
		}
		obj = new Tuple<string, string>[1] { Tuple.Create("traceLevel", "5") };
		if (logger.ShouldTrace(".ctor(Boolean)", obj))
		{
			logger.TraceLeave(".ctor(Boolean)", obj, ticks, System.Diagnostics.Stopwatch.GetTimestamp());
		}
	}

	public DataGridViewSpanningImageColumn(int baseWidth)
	{
		string[] paramNames = new string[1] { "baseWidth" };
		object[] results = new object[1] { baseWidth };
		Tuple<string, string>[] obj = new Tuple<string, string>[1] { Tuple.Create("traceLevel", "5") };
		long ticks = 0L;
		if (logger.ShouldTrace(".ctor(Int32)", obj, paramNames, results))
		{
			logger.TraceEnter(".ctor(Int32)", obj, paramNames, results);
			ticks = System.Diagnostics.Stopwatch.GetTimestamp();
		}
		try
		{
			// Writes the field and the cell directly instead of going through the BaseWidth
			// setter, so the non-negative check there is not applied here.
			_baseWidth = baseWidth;
			// The cell gets the same width before it becomes the template, keeping column and
			// template in step from the start.
			DataGridViewSpanningImageCell obj2 = new DataGridViewSpanningImageCell
			{
				BaseWidth = baseWidth
			};
			CellTemplate = obj2;
		}
		catch (Exception ex)
		{
			object exception = ex;
			string[] exceptionParamNames = new string[1] { "$exception" };
			object[] exceptionResults = new object[1] { exception };
			obj = new Tuple<string, string>[1] { Tuple.Create("traceLevel", "5") };
			if (logger.ShouldTrace(".ctor(Int32)", obj, exceptionParamNames, exceptionResults))
			{
				logger.TraceLeave(".ctor(Int32)", obj, ticks, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionParamNames, exceptionResults);
			}
			throw;
		}
		obj = new Tuple<string, string>[1] { Tuple.Create("traceLevel", "5") };
		if (logger.ShouldTrace(".ctor(Int32)", obj))
		{
			logger.TraceLeave(".ctor(Int32)", obj, ticks, System.Diagnostics.Stopwatch.GetTimestamp());
		}
	}
}
