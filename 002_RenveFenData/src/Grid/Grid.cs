/*
 * Groups a grid's default style names, print settings, styles, cell value groups, columns, rows
 * and address matrix under an XML element name. The element name is "g" by default, and subclasses
 * supply their own through the protected constructor. RebuildAddressMatrix replaces the matrix
 * with a new one bound to this grid and window, then builds its table.
 */
using System;
using RenveFen.Utilities;
using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data.Grid
{
	public class Grid : XmlObject
	{
		public String DefaultCellStyle;
		public String DefaultRowStyle;
		public String DefaultAlternatingRowStyle;
		public PrintData PrintData;
		public RenveFenStyleList Styles;
		public CellValueGroupList CellValueGroups;
		public ColumnList Columns;
		public RowList Rows;
		public GridAddressMatrix AddressMatrix;
		public Object IncomeCategories;

		public Grid()
			: this("g")
		{
			log.TraceEnter();
			log.TraceLeave();
		}

		protected Grid(String xmlElementName)
			: base(xmlElementName)
		{
			log.TraceEnter(xmlElementName);
			log.TraceLeave();
		}

		public void RebuildAddressMatrix(String windowName)
		{
			log.TraceEnter(windowName);
			AddressMatrix = new GridAddressMatrix();
			AddressMatrix.RenveFenGrid = this;
			AddressMatrix.WindowName = windowName;
			AddressMatrix.BuildAddressTableTP();
			log.TraceLeave();
		}
		static LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(Grid));
	}
}
