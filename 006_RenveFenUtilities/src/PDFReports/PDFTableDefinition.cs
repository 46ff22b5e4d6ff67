/*
 * Describes a table placed in a rectangle on a PDF page: its bounds, its row and column counts,
 * and settings for each column. Each column stores its right edge as an offset from the table's
 * left side. Cell bounds come from the difference between neighbouring edges. Changing ColumnCount
 * does not rebuild the column list; only ResetColumnWidths does.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

namespace RenveFen.Utilities.PDFReports
{
	public class PDFTableDefinition
	{
		private string _name;

		private Rectangle _bounds;

		private int _columnCount;

		private int _rowCount;

		private List<PDFTableColumnDefinition> _columns;

		private string _id;

		private string _annexurePageName;

		private int _pageNumber;

		public string Name
		{
			get
			{
				return _name;
			}
			set
			{
				_name = value;
				this.DefinitionUpdated?.Invoke(this, EventArgs.Empty);
			}
		}

		public Rectangle Bounds
		{
			get
			{
				return _bounds;
			}
			set
			{
				_bounds = value;
				this.DefinitionUpdated?.Invoke(this, EventArgs.Empty);
			}
		}

		public List<PDFTableColumnDefinition> Columns
		{
			get
			{
				return _columns;
			}
			set
			{
				_columns = value;
			}
		}

		public int ColumnCount
		{
			get
			{
				return _columnCount;
			}
			set
			{
				_columnCount = value;
				this.DefinitionUpdated?.Invoke(this, EventArgs.Empty);
			}
		}

		public int RowsCount
		{
			get
			{
				return _rowCount;
			}
			set
			{
				_rowCount = value;
				this.DefinitionUpdated?.Invoke(this, EventArgs.Empty);
			}
		}

		[Browsable(false)]
		public string ID
		{
			get
			{
				return _id;
			}
			set
			{
				_id = value;
			}
		}

		public string AnnexurePageName
		{
			get
			{
				return _annexurePageName;
			}
			set
			{
				_annexurePageName = value;
			}
		}

		/// <summary>
		/// Raised only by the Name, Bounds, ColumnCount and RowsCount setters.
		/// </summary>
		public event EventHandler DefinitionUpdated;

		public int PageNumber
		{
			get
			{
				return _pageNumber;
			}
			set
			{
				_pageNumber = value;
			}
		}

		public int RowHeight
		{
			get
			{
				// Integer division: 100 high with 3 rows gives 33, and a zero row count throws.
				return _bounds.Height / _rowCount;
			}
		}

		public void ResetColumnWidths()
		{
			Columns.Clear();
			// Even split with the remainder dropped, stored as cumulative right edges: width 300
			// with 3 columns gives 100, 200, 300.
			int num = _bounds.Width / _columnCount;
			int num2 = num;
			for (int i = 0; i < _columnCount; i++)
			{
				PDFTableColumnDefinition pDFTableColumnDefinition = new PDFTableColumnDefinition
				{
					Name = "Column" + i.ToString("00"),
					RelativePosition = num2,
					ColumnAlignment = PDFReportDefinition.OutputAlignments.Left
				};
				Columns.Add(pDFTableColumnDefinition);
				num2 += num;
			}
		}

		public void SetColumnWidth(int columnIndex, int width)
		{
			// Sets the column's right edge, not its width, so later columns keep their edges.
			Columns[columnIndex].RelativePosition = width;
		}

		public Rectangle GetPDFCellBounds(int col, int row)
		{
			int num = 0;
			if (col > 0)
			{
				// x is relative to the table, not to Bounds.X: edges 100 and 250 give column 1 an
				// x of 100 and a width of 150, and row 2 with RowHeight 20 starts at y 40.
				num = Columns[col - 1].RelativePosition;
			}
			int width = Columns[col].RelativePosition - num;
			int y = RowHeight * row;
			return new Rectangle(num, y, width, RowHeight);
		}

		public PDFTableDefinition()
		{
			_name = "";
			_columnCount = 2;
			_rowCount = 2;
			_columns = new List<PDFTableColumnDefinition>();
			Guid guid = Guid.NewGuid();
			_id = guid.ToString();
			_annexurePageName = "";
		}

		public class PDFTableColumnDefinition
		{
			[Browsable(false)]
			public int RelativePosition { get; set; }

			public PDFReportDefinition.OutputAlignments ColumnAlignment { get; set; }

			public string Name { get; set; } = "column";

			public string FormatString { get; set; } = "";
		}
	}
}
