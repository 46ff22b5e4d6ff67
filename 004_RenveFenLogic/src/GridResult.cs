/*
 * Holds an XmlList of local data and a Grid as one result, putting empty instances in place of
 * nulls so both getters return non-null values. Each member opens a trace span only when trace
 * logging is enabled, and closes it with the result or with the exception before rethrowing.
 * MergeWithGridSideBySide appends another grid's columns and rows into this grid, and Deconstruct
 * unpacks the pair.
 */
using RenveFen.Utilities;

namespace RenveFen.Logic;

using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Data.Grid;
using RenveFen.Utilities.Exceptions;
using System;

public class GridResult
{
	private static LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(GridResult));
	
	private readonly XmlList localData;
	private readonly Grid grid;

	public XmlList LocalData {
		get
		{
			LoggerAdapter.Span span = log.IsTraceEnabled() ? log.EnterWithTag("traceLevel", "3") : null;
			try
			{
				var t = localData;
				span?.TraceLeave(null, t);
				return t;
			}
			catch (Exception __ex)
			{
				span?.TraceLeave(__ex);
				throw;
			}
		}
	}

	public Grid Grid {
		get
		{
			LoggerAdapter.Span span = log.IsTraceEnabled() ? log.EnterWithTag("traceLevel", "3") : null;
			try
			{
				var t = grid;
				span?.TraceLeave(null, t);
				return t;
			}
			catch (Exception __ex)
			{
				span?.TraceLeave(__ex);
				throw;
			}
		}
	}

	public GridResult(XmlList localData, Grid grid)
	{
		LoggerAdapter.Span span = log.IsTraceEnabled() ? log.EnterWithTag("traceLevel", "3", "localData", localData, "grid", grid) : null;
		try
		{
			// A null argument becomes a new XmlList named "d" or an empty Grid, so
			// MergeWithGridSideBySide can use Grid.Columns and Grid.Rows without null checks.
			this.localData = localData ?? new XmlList("d");
			this.grid = grid ?? new Grid();
			span?.TraceLeave();
		}
		catch (Exception __ex)
		{
			span?.TraceLeave(__ex);
			throw;
		}
	}

    public void MergeWithGridSideBySide(Grid MergeWith)
    {
	    LoggerAdapter.Span span = log.IsTraceEnabled() ? log.EnterWithTag("traceLevel", "1", "MergeWith", MergeWith) : null;
	    try
	    {
		    var curGridRows = Grid.Rows.Count;
		    
		    // Column separator
		    Column sepCol = new Column();
		    // Index 6 is where the merged columns begin, because every incoming index is shifted
		    // by the same 6; for example, an incoming column "x" at index 2 becomes "htex" at
		    // index 8.
		    sepCol.ColumnIndex = 6;
		    sepCol.ColumnName = "b_sep";
		    sepCol.ColumnType = Column.ColumnTypes.Text;
		    Grid.Columns.Add(sepCol);
		    
		    foreach (var c in MergeWith.Columns)
		    {
			    // The incoming Column objects themselves are renamed, re-indexed and added, so
			    // MergeWith's columns change as well.
			    c.ColumnName = "hte" + c.ColumnName;
			    c.ColumnIndex += 6;
			    Grid.Columns.Add(c);
		    }

		    // Incoming rows go after the existing rows, with their cells moved right by 6 to match
		    // the shifted columns; a row whose Cells is null is still added.
		    foreach (var r in MergeWith.Rows)
		    {
			    if (r.Cells != null)
			    {
				    foreach (var c in r.Cells)
				    {
					    c.ColumnIndex += 6;
				    }
			    }
			    
			    Grid.Rows.Add(r);
			    curGridRows++;
		    }
		    span?.TraceLeave();
	    }
	    catch (Exception __ex)
	    {
		    span?.TraceLeave(__ex);
		    throw;
	    }
    }

    public void Deconstruct(out XmlList localData, out Grid grid)
    {
	    LoggerAdapter.Span span = log.IsTraceEnabled() ? log.EnterWithTag("traceLevel", "1") : null;
	    try
	    {
		    localData = LocalData;
		    grid = Grid;
		    span?.TraceLeave(null, "localData", localData, "grid", grid);
	    }
	    catch (Exception __ex)
	    {
		    span?.TraceLeave(__ex);
		    throw;
	    }
    }
}
