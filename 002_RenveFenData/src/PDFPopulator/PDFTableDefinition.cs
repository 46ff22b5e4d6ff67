using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using RenveFen.Tracer.Serilog.Adapters;

namespace PDFPopulator
{
    public class PDFTableDefinition
    {
        private static LoggerAdapter logger { get; set; } = LogManagerAdapter.GetLogger(typeof(PDFTableDefinition));
        #region Classes

        /// <summary>
        /// Provides a means to identify a column in the table.
        /// If just the column position is provided, its index is assumed.
        /// If just the name is provided, it will be found if it exists in the table.
        /// </summary>
        public class PDFTableColumnDefinition
        {
            [Browsable(false)]
            public int RelativePosition { get; set; }
            public string Name { get; set; } = "column";
            public PDFReportDefinition.OutputAlignments ColumnAlignment { get; set; }
        }

        #endregion

        #region Properties
        private string _name = "";
        public string Name 
        { 
            get 
            {
                return _name;
            }
            set 
            {
                _name = value;
                // This allows the parent to do anything that needs to be done when the name changes
                DefinitionUpdated?.Invoke(this, EventArgs.Empty);
            }
        }
        private Rectangle _bounds;
        public Rectangle Bounds 
        { 
            get 
            {
                return _bounds;
            } 
            set
            {
                // Listeners are raised on every assignment, even when the value is unchanged.
                _bounds = value;
                DefinitionUpdated?.Invoke(this, EventArgs.Empty);
            }
        }
        public List<PDFTableColumnDefinition> Columns { get; set; } = new List<PDFTableColumnDefinition>();
        /// <summary>
        /// Changing ColumnCount does not rebuild Columns; ResetColumnWidths must be called, or
        /// GetPDFCellBounds may index past the list's end.
        /// </summary>
        public int _columnCount = 2;
        public int ColumnCount
        {
            get
            {
                return _columnCount;
            }
            set
            {
                _columnCount = value;
                DefinitionUpdated?.Invoke(this, EventArgs.Empty);
            }
        }
        public int _rowCount = 2;
        public int RowsCount 
        {
            get
            {
                return _rowCount;
            }
            set
            {
                _rowCount = value;
                DefinitionUpdated?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// A new identifier is made for each instance; the setter lets a stored identifier replace
        /// it.
        /// </summary>
        private string _id = Guid.NewGuid().ToString();
        [Browsable(false)]
        public string ID
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// When annexures are turned on, this is a current row overflow for the table.
        /// </summary>
        string _annexurePageName = "";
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
        #endregion

        #region Events
        public event EventHandler DefinitionUpdated;
        #endregion

        #region properties set by designer
        
        private int _pageNumber = 0;
        public int PageNumber { get => _pageNumber; set => _pageNumber = value; }
        #endregion set on the PDF form
        
        #region Calculated Properties
        // How tall are the cells in this table?
        public int RowHeight
        {
            get
            {
                // Integer division: a 100-high table with 3 rows gives 33, so the last row leaves
                // 1 unit spare. Throws DivideByZeroException when RowsCount is 0.
                return _bounds.Height / _rowCount;
            }
        }

        #endregion

        #region Helper Methods
        // Resets the relative widths of the columns to be of equal size
        public void ResetColumnWidths()
        {
            // get rid of old columns if any
            Columns.Clear();

            // what is the relative width of a column if all columns are the same width
            int ColumnWidth = _bounds.Width / _columnCount;
            // Edges are stored cumulatively: with a width of 100 and 3 columns each column is 33
            // wide, giving edges 33, 66 and 99, and the last 1 unit is left unused.
            int colRelPosition = ColumnWidth;
            // The relative positions are usually calculated at design time so the designer can tell the user
            // where the numbers will go in the finished PDF file.
            for (int i = 0; i < _columnCount; i++)
            {
                // Columns are rebuilt from ColumnCount alone, so any names, alignments or moved
                // edges set earlier are lost.
                PDFTableDefinition.PDFTableColumnDefinition newTableCol = new PDFTableDefinition.PDFTableColumnDefinition();
                newTableCol.Name = "Column" + i.ToString("00");
                newTableCol.RelativePosition = colRelPosition;
                newTableCol.ColumnAlignment = PDFReportDefinition.OutputAlignments.left;
                Columns.Add(newTableCol);
                colRelPosition += ColumnWidth; // get ready for the width of the next column
            }
        }

        /// <summary>
        /// Sets the width of a column in the relative table, usually only made visible in the designers.
        /// At run time that the pdf is generated, the relative points are turned into real XPoints as 
        /// the PDF comes alive.
        /// </summary>
        /// <param name="ColumnIndex"></param>
        /// <param name="width"></param>
        public void SetColumnWidth(int ColumnIndex, int width)
        {
            // this adjusts only the position of the end of the column.  All other columns are affected relative to it.
            Columns[ColumnIndex].RelativePosition = width;
        }

        /// <summary>
        /// This calculates the bounds of the requested cell.
        /// </summary>
        /// <param name="col"></param>
        /// <param name="row"></param>
        /// <returns></returns>
        public Rectangle GetPDFCellBounds(int col, int row)
        {
            int xpos, width,ypos;
            Rectangle reply = new Rectangle();
            xpos = 0;
            if (col > 0)
            {
                // Column 0 starts at the table's left edge; every other column starts where the
                // previous one ends.
                xpos = Columns[col - 1].RelativePosition;
            }
            // RelativePosition is the right edge of a column measured from the table's left side,
            // so a width is this edge minus the previous column's edge. Moving one edge therefore
            // changes the widths of both neighbouring columns.
            width = Columns[col].RelativePosition - xpos;
            // Rows have no stored positions and are always equal height, so the row's top comes
            // from the row index alone.
            ypos = RowHeight * row;

            // The rectangle is relative to the table, not the page; Bounds.X and Bounds.Y are not
            // added here.
            reply = new Rectangle(xpos, ypos, width, RowHeight);
            return reply;
        }
        #endregion

    }  
}
