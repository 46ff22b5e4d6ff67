/*
 * Holds a grid's print settings under the XML element "pd": landscape orientation, the counts of
 * heading rows and columns, and whether row and column headings are shown. The constructor sets
 * each flag to false and each count to zero.
 */
using System;
using RenveFen.Utilities;
using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data.Grid
{
	public class PrintData : XmlObject
	{
		public Boolean Landscape;
		public Int32 HeadingColumns;
		public Int32 HeadingRows;
		public Boolean RowHeadingsVisible;
		public Boolean ColumnHeadingsVisible;

		public PrintData()
			: base("pd")
		{
			log.TraceEnter();
			Landscape = false;
			HeadingColumns = 0;
			HeadingRows = 0;
			RowHeadingsVisible = false;
			ColumnHeadingsVisible = false;
			log.TraceLeave();
		}
		static LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(PrintData));
	}
}
