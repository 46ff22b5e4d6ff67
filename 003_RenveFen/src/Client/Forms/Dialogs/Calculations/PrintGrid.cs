/*
 * Renders one or more grids described in XML into page-sized images and prints them through a
 * preview dialog. SetPrintData stores each grid's XML and must run before the form loads; Load
 * then calls Print, which opens PrintPreview over pdocScreen and closes the form afterwards. On
 * each print run, BeginPrint resets the page lists. The first PrintPage call renders every grid
 * through dgvMain, slices each into tiles that repeat the heading columns and rows, and records a
 * scale and orientation per tile; later calls draw one stored tile each. QueryPageSettings reads
 * the per-tile orientation, and the fit and orientation overrides on pdocScreen change the
 * pagination.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.XPath;

// ReSharper disable IdentifierTypo

namespace RenveFen.Client.Forms.Dialogs.Calculations { 
    public class PrintGrid : Base.GridBaseForm {

        # region Member Variables

        /// <summary>
        /// One OuterXml string per /renvefen/u element, kept so each grid can be parsed again into
        /// dgvMain during printing.
        /// </summary>
        private List<string> _XMLGrids = new List<string>();
        /// <summary>
        /// One rectangle per printed page across all grids, in the order the tiles were built; its
        /// count becomes PageCount and ends printing.
        /// </summary>
        private List<Rectangle> _pageSections = new List<Rectangle>();
        /// <summary>
        /// Pagination counters: one entry per page column or page row, holding how many grid
        /// columns or rows that page takes. They start as { 0 } so the first page's entry exists
        /// before the loops increment it.
        /// </summary>
        private List<int> _columnsPerPage = new List<int>();
        private List<int> _rowsPerPage = new List<int>();
        /// <summary>
        /// Unscaled pixel width and height of each page column and page row, including the repeated
        /// heading area.
        /// </summary>
        private List<int> _widthPerPage = new List<int>();
        private List<int> _heightPerPage = new List<int>();
        /// <summary>
        /// Orientation per printed page, indexed by _currentSection in QueryPageSettings.
        /// </summary>
        private List<Boolean> _landscape = new List<bool>();
        /// <summary>
        /// Page tiles, indexed in step with _pageSections, _scaleFactors and _landscape.
        /// </summary>
        private List<Bitmap> _memoryImages = new List<Bitmap>();
        private List<float> _scaleFactors = new List<float>();

        /// <summary>
        /// Zero-based index of the next page to print; zero makes PrintPage rebuild every tile.
        /// </summary>
        private Int32 _currentSection;
        
        #endregion


        # region Constructor

        /// <summary>
        /// Initialisation errors go to Program.HandleError instead of propagating, so a failed
        /// construction still returns a form.
        /// </summary>
        public PrintGrid() {
            try {
                InitializeComponent();
            }
            catch (Exception ex) {
                Program.HandleError(ex);
            }
        }

        # endregion

        # region Public Methods

        /// <summary>
        /// Each /renvefen/u element is a separate grid. At least one is required, because the first
        /// is parsed straight away.
        /// </summary>
        public void SetPrintData( string xml ) {
            _XMLGrids = new List<string>();
            var doc = new XPathDocument(new StringReader(xml));
            var nav = doc.CreateNavigator();
            var iter = nav.Select("/renvefen/u");
            // OuterXml includes the element's own tag, so each stored string can be parsed on its
            // own later.
            foreach (XPathNavigator nav2 in iter) _XMLGrids.Add(nav2.OuterXml);
            ParseReceivedXML(_XMLGrids[0]);
        }

        public void Print() {
            // Moves the grid to the form origin before the print document renders it to bitmaps.
            dgvMain.Location = new Point(0, 0);

            // Focus and DoEvents let pending window messages run before the preview starts
            // printing.
            Focus();
            Application.DoEvents();

            // PageSettings margins are in hundredths of an inch, so each margin is a fifth of an
            // inch.
            pdocScreen.DefaultPageSettings.Margins.Top = 20;
            pdocScreen.DefaultPageSettings.Margins.Bottom = 20;
            pdocScreen.DefaultPageSettings.Margins.Left = 20;
            pdocScreen.DefaultPageSettings.Margins.Right = 20;
            // Uses the orientation of the first grid, which SetPrintData already parsed.
            pdocScreen.DefaultPageSettings.Landscape = Grid.PrintData.Landscape;

            var frm = new PrintPreview(pdocScreen);
            // The preview's fit-to-pages boxes can be edited only when there is a single grid.
            if (_XMLGrids.Count > 1) {
                frm.txtFitAcross.Enabled = false;
                frm.txtFitDown.Enabled = false;
            }
            else {
                frm.txtFitAcross.Enabled = true;
                frm.txtFitDown.Enabled = true;
            }
            // Modal, so Close runs only after the preview dialog is dismissed; the form exists
            // just to host the preview.
            frm.ShowDialog((IWin32Window)Parent);
            Close();
        }

        # endregion

        # region Events

        /// <summary>
        /// Enlarges the form before printing, then prints straight away; the user never interacts
        /// with this form directly.
        /// </summary>
        private void PrintGrid_Load( object sender, EventArgs e ) {
            try {
                Size = new Size(10000, 10000);
                Print();
            }
            catch (Exception ex) {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Runs at the start of every print run, such as each preview refresh or a real print, so
        /// tiles are rebuilt from scratch each time.
        /// </summary>
        private void pdocScreen_BeginPrint( object sender, CancelEventArgs e ) {
            try {
                _pageSections = new List<Rectangle>();
                _currentSection = 0;
                _columnsPerPage = new List<int> { 0 };
                _rowsPerPage = new List<int> { 0 };
                _widthPerPage = new List<int> { 0 };
                _heightPerPage = new List<int> { 0 };
                _landscape = new List<bool>();
            }
            catch (Exception ex) {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Raised before each page. On the first page no tiles exist yet, so orientation comes from
        /// the preview override (single grid only) or from the first grid's own data.
        /// </summary>
        private void pdocScreen_QueryPageSettings( object sender, QueryPageSettingsEventArgs e ) {
            if (_XMLGrids.Count <= 0)
                return;

            if (_currentSection == 0) {
                if (_XMLGrids.Count <= 1 && pdocScreen.Landscape != null)
                    e.PageSettings.Landscape = pdocScreen.Landscape.Value;
                else {
                    // Parsing grid 0 here refreshes Grid.PrintData so its Landscape value belongs
                    // to the first grid.
                    ParseReceivedXML(_XMLGrids[0]);
                    e.PageSettings.Landscape = Grid.PrintData.Landscape;
                }
            }
            else
                e.PageSettings.Landscape = _landscape[_currentSection];
        }

        /// <summary>
        /// Builds all tiles on the first call of a run, then draws one tile per call, advancing
        /// _currentSection.
        /// </summary>
        private void pdocScreen_PrintPage( object sender, PrintPageEventArgs e ) {
            try {
                if (_currentSection == 0) {
                    // Releases the previous run's tiles before building new ones.
                    foreach (Bitmap img in _memoryImages) {
                        if (img != null)
                            img.Dispose();
                    }
                    _memoryImages.Clear();
                    _scaleFactors.Clear();

                    // Convert each of the XML grids into an on-screen grid and draw each grid into memory
                    for (var i = 0; i<_XMLGrids.Count; i++) {
                        
                        // Parsing refills dgvMain and Grid.PrintData, so every setting read below
                        // belongs to grid i.
                        ParseReceivedXML(_XMLGrids[i]);
                        dgvMain.RowHeadersVisible = Grid.PrintData.RowHeadingsVisible;
                        dgvMain.ColumnHeadersVisible = Grid.PrintData.ColumnHeadingsVisible;
                        var headColumns = Grid.PrintData.HeadingColumns;
                        var headRows = Grid.PrintData.HeadingRows;

                        var landscape = Grid.PrintData.Landscape;
                        // The preview's orientation override applies only when a single grid is
                        // printed.
                        if (_XMLGrids.Count == 1 && pdocScreen.Landscape != null) {
                            landscape = (bool)pdocScreen.Landscape;
                        }

                        DrawGrid(dgvMain, true);

                        // Clears row selection so selection colours are not rendered into the
                        // bitmaps.
                        foreach (DataGridViewRow row in dgvMain.Rows)
                            row.Selected = false;

                        // Full rendered width is the visible columns plus row headers plus 3
                        // pixels of slack; for example, columns of 100, 80 and 120 give 303.
                        int totalWidth = 3;
                        foreach (DataGridViewColumn col in dgvMain.Columns) {
                            if (col.Visible)
                                totalWidth += col.Width;
                        }

                        if (dgvMain.RowHeadersVisible)
                            totalWidth += dgvMain.RowHeadersWidth;

                        // Width of the leading heading columns plus 1 pixel. For example, heading
                        // columns of 100 and 80 give 181. This is the strip repeated at the left
                        // of every page.
                        int compareWidth = 1;
                        for (var j = 0; j<headColumns; j++)
                            compareWidth += dgvMain.Columns[j].Width;

                        int totalHeight = 3;
                        foreach (DataGridViewRow row in dgvMain.Rows)
                            totalHeight += row.Height;

                        if (dgvMain.ColumnHeadersVisible)
                            totalHeight += dgvMain.ColumnHeadersHeight;

                        // Height of the leading heading rows plus 1 pixel; this is the strip
                        // repeated at the top of every page.
                        int compareHeight = 1;
                        for (var j = 0; j<headRows; j++)
                            compareHeight += dgvMain.Rows[j].Height;

                        // Sizes the control to its full content so DrawToBitmap captures every row
                        // and column.
                        dgvMain.Size = new Size(totalWidth, totalHeight);
                        var gridBitmap = new Bitmap(totalWidth, totalHeight);
                        dgvMain.DrawToBitmap(gridBitmap, new Rectangle(0, 0, totalWidth, totalHeight));

                        // Create compare row to determine how much the header rows take up
                        var compareGridBitmap = new Bitmap(totalWidth, compareHeight);
                        dgvMain.DrawToBitmap(compareGridBitmap, new Rectangle(0, 0, totalWidth, compareHeight));

                        // Create compare column to determine how much the header columns take up
                        var memImage = new Bitmap(compareWidth, totalHeight);
                        dgvMain.DrawToBitmap(memImage, new Rectangle(0, 0, compareWidth, totalHeight));

                        // Draw left header column
                        var recSrc = new Rectangle(0, compareHeight, compareWidth, totalHeight);
                        var recDest = new Rectangle(0, compareHeight, compareWidth, totalHeight);
                        var compareColumnBitmap = new Bitmap(compareWidth, totalHeight);
                        var g = Graphics.FromImage(compareColumnBitmap);
                        g.DrawImage(memImage, recSrc, recDest, GraphicsUnit.Pixel);
                        g.Dispose();
                        memImage.Dispose();

                        // If landscape is wanted but the margin bounds are still portrait-shaped,
                        // the sides are swapped so pagination measures against landscape
                        // dimensions.
                        var margRect1 = e.MarginBounds;
                        var marginWidth = margRect1.Width;
                        var margRect2 = e.MarginBounds;
                        var marginHeight = margRect2.Height;
                        if (landscape && marginHeight > marginWidth) {
                            var margRect3 = e.MarginBounds;
                            marginWidth = margRect3.Height;
                            var margRect4 = e.MarginBounds;
                            marginHeight = margRect4.Width;
                        }

                        // Determine how many pages are needed to print the grid
                        float gridWidthScaleFactor = 1;
                        float gridHeightScaleFactor = 1;
                        float smallestScale = 1;
                        int theoreticalGridWidth;
                        int theoreticalGridHeight;

                        // Fit scale equals the space on the requested pages divided by the body
                        // width plus one heading strip per page. For example, marginWidth 780,
                        // FitToAcross 2, totalWidth 2000 and compareWidth 181 give 1560 / (1819 +
                        // 362) ≈ 0.715.
                        if (pdocScreen.FitToAcross != null) {
                            var pagesWidth = marginWidth*(int)pdocScreen.FitToAcross;
                            theoreticalGridWidth = (totalWidth-compareWidth)+((int)pdocScreen.FitToAcross*compareWidth);
                            gridWidthScaleFactor = (float)pagesWidth/(float)theoreticalGridWidth;
                        }

                        if (pdocScreen.FitToDown != null) {
                            var pagesHeight = marginHeight*(int)pdocScreen.FitToDown;
                            theoreticalGridHeight = (totalHeight-compareHeight)+((int)pdocScreen.FitToDown*compareHeight);
                            gridHeightScaleFactor = (float)pagesHeight/(float)theoreticalGridHeight;
                        }

                        // The smaller factor makes both directions fit; it stays 1 when neither
                        // fit is set, and it can exceed 1, enlarging a small grid.
                        smallestScale = Math.Min(gridWidthScaleFactor, gridHeightScaleFactor);
                        
                        int pagesWide = 1;
                        int pagesDown = 1;
                        
                        // Paginates at the current scale. If the result needs more pages than a
                        // fit limit allows, the counters are reset and the scale shrinks by 0.0001
                        // per pass until the grid fits.
                        do {
                            
                            if (pdocScreen.FitToAcross != null && pagesWide > pdocScreen.FitToAcross ||
                                pdocScreen.FitToDown != null && pagesDown > pdocScreen.FitToDown) {
                                
                                pagesWide = 1;
                                pagesDown = 1;
                                _columnsPerPage.Clear();
                                _columnsPerPage.Add(0);
                                _widthPerPage.Clear();
                                _widthPerPage.Add(0);
                                _rowsPerPage.Clear();
                                _rowsPerPage.Add(0);
                                _heightPerPage.Clear();
                                _heightPerPage.Add(0);
                                
                                smallestScale -= 0.0001f;    // make the new smaller scale factor slightly smaller to compensate for rounding errors later
                            }
                            
                            // Determine how many columns to put on each page   
                            var currWidth = 0;
                            if (dgvMain.RowHeadersVisible)
                                currWidth += dgvMain.RowHeadersWidth;
                            currWidth += compareWidth;
                            for (var colIndex = headColumns; colIndex<dgvMain.Columns.Count; colIndex++) {
                                if ((int)(  (currWidth + dgvMain.Columns[colIndex].Width + 1) * smallestScale  ) > marginWidth) {
                                    pagesWide++;
                                    currWidth = 0;
                                    if (dgvMain.RowHeadersVisible)
                                        currWidth += dgvMain.RowHeadersWidth;
                                    currWidth += compareWidth;
                                    _columnsPerPage.Add(0);
                                    _widthPerPage.Add(0);
                                }
                                currWidth += dgvMain.Columns[colIndex].Width;
                                _columnsPerPage[pagesWide-1]++;
                                _widthPerPage[pagesWide-1] = currWidth;
                            }

                            // Determine how many rows to put on each page
                            var currHeight = 0;
                            if (dgvMain.ColumnHeadersVisible)
                                currHeight += dgvMain.ColumnHeadersHeight;
                            currHeight += compareHeight;
                            for (var rowIndex = headRows; rowIndex<dgvMain.Rows.Count; rowIndex++) {
                                if ((int)(  (currHeight + dgvMain.Rows[rowIndex].Height + 1) * smallestScale  ) > marginHeight) {
                                    pagesDown++;
                                    currHeight = 0;
                                    if (dgvMain.ColumnHeadersVisible)
                                        currHeight += dgvMain.ColumnHeadersHeight;
                                    currHeight += compareHeight;
                                    _rowsPerPage.Add(0);
                                    _heightPerPage.Add(0);
                                }
                                currHeight += dgvMain.Rows[rowIndex].Height;
                                _rowsPerPage[pagesDown-1]++;
                                _heightPerPage[pagesDown-1] = currHeight;
                            }
                        } while (pdocScreen.FitToAcross != null && pagesWide > pdocScreen.FitToAcross ||
                            pdocScreen.FitToDown != null && pagesDown > pdocScreen.FitToDown);

                        // Create bitmaps to be drawn on the pages
                        var images = new Bitmap[pagesWide * pagesDown];
                        for (var j = 0; j<pagesDown; j++) {
                            for (var k = 0; k<pagesWide; k++) {
                                var index = (j * pagesWide) + k;
                                _landscape.Add(landscape);
                                // Each tile takes its page's unscaled width and height plus 1
                                // pixel.
                                images[index] = new Bitmap(_widthPerPage[k] + 1, _heightPerPage[j] + 1);
                                _scaleFactors.Add(smallestScale);

                                var graph = Graphics.FromImage(images[index]);
                                
                                // Body cells go right of and below the heading area. Each earlier
                                // page column adds only its body width to the source offset; for
                                // example, earlier widths of 481 with compareWidth 181 put the
                                // second page's source at x 481.
                                var destinationRect = new Rectangle(compareWidth, compareHeight, _widthPerPage[k] - compareWidth + 1, _heightPerPage[j] - compareHeight + 1);
                                var sourceX = compareWidth;
                                for (var x = 0; x < k; x++)
                                    sourceX += _widthPerPage[x] - compareWidth;
                                var sourceY = compareHeight;
                                for (var x = 0; x < j; x++)
                                    sourceY += _heightPerPage[x] - compareHeight;
                                var sourceRect = new Rectangle(sourceX, sourceY, _widthPerPage[k] - compareWidth + 1, _heightPerPage[j] - compareHeight + 1);
                                graph.DrawImage(gridBitmap, destinationRect, sourceRect, GraphicsUnit.Pixel);
                                
                                // Copies the left heading strip for this page row, aligned to the
                                // same vertical offset as the body.
                                destinationRect = new Rectangle(0, compareHeight, compareWidth, _heightPerPage[j] + 1);    // Compare widths always = compareWidth unlike totalWidth which depends on size and which page
                                sourceY = compareHeight;
                                for (var x = 0; x < j; x++)
                                    sourceY += _heightPerPage[x] - compareHeight;
                                sourceRect = new Rectangle(0, sourceY, compareWidth, _heightPerPage[j] + 1);
                                graph.DrawImage(compareColumnBitmap, destinationRect, sourceRect, GraphicsUnit.Pixel);
                                
                                // Draw header cells onto image
                                if (k == 0) {
                                    destinationRect = new Rectangle(0, 0, _widthPerPage[k] + 1, compareHeight);
                                    sourceX = 0;
                                }
                                else {
                                    destinationRect = new Rectangle(compareWidth, 0, _widthPerPage[k] + 1, compareHeight);
                                    sourceX = compareWidth;
                                }
                                for (var x = 0; x < k; x++)
                                    sourceX += _widthPerPage[x] - compareWidth;
                                sourceRect = new Rectangle(sourceX, 0, _widthPerPage[k] + 1, compareHeight);
                                graph.DrawImage(compareGridBitmap, destinationRect, sourceRect, GraphicsUnit.Pixel);
                                graph.Dispose();
                            }
                        }

                        // Appending keeps tile indexes in step with _scaleFactors, _landscape and
                        // the _pageSections entries added below.
                        _memoryImages.AddRange(images);
                        gridBitmap.Dispose();
                        compareGridBitmap.Dispose();
                        compareColumnBitmap.Dispose();

                        // Create a rectangle for each page
                        for (var y = 0; y < pagesDown; y++) {
                            for (var x = 0; x < pagesWide; x++) {
                                // Each page rectangle sits at the origin and matches its tile's
                                // size.
                                _pageSections.Add(new Rectangle(0, 0, _widthPerPage[x] + 1, _heightPerPage[y] + 1));
                            }
                        }

                    }
                    
                    // Total pages across all grids, known only after every grid is paginated.
                    pdocScreen.PageCount = _pageSections.Count;
                }

                
                var draw = false;
                var stop = false;
                // For a page range, the first call jumps _currentSection to FromPage - 1. Any
                // section past ToPage sets stop, ending the job without drawing.
                if (pdocScreen.PrinterSettings.PrintRange == PrintRange.SomePages) {
                    if (pdocScreen.PrinterSettings.FromPage > _pageSections.Count+1)
                        draw = true;
                    
                    if (_currentSection+1 < pdocScreen.PrinterSettings.FromPage)
                        _currentSection = pdocScreen.PrinterSettings.FromPage - 1;
                    
                    var theCurrSect = _currentSection + 1;
                    if (theCurrSect >= pdocScreen.PrinterSettings.FromPage && theCurrSect <= pdocScreen.PrinterSettings.ToPage)
                        draw = true;
                    else
                        stop = true;
                }
                else
                    draw = true;
                
                if (draw) {
                    // Draws the tile at the top-left of the margin bounds, stretched by its scale
                    // factor, so a 481-pixel tile at 0.715 prints 343 units wide.
                    var recSrc = new Rectangle(_pageSections[_currentSection].X, _pageSections[_currentSection].Y, _pageSections[_currentSection].Width, _pageSections[_currentSection].Height);
                    var recDest = e.MarginBounds;
                    recDest.Width = (int)(recSrc.Width*_scaleFactors[_currentSection]);
                    recDest.Height = (int)(recSrc.Height*_scaleFactors[_currentSection]);
                    e.Graphics.DrawImage(_memoryImages[_currentSection], recDest);
                }
                
                // The next call draws the following tile; printing stops at the last tile or when
                // the range has ended.
                _currentSection++;
                if (stop)
                    e.HasMorePages = false;
                else
                    e.HasMorePages = (_currentSection < _pageSections.Count);
            }
            catch (Exception ex) {
                Program.HandleError(ex);
            }
        }

        # endregion

        # region Dispose

        /// <summary>
        /// Releases the designer-created components before the base form disposes.
        /// </summary>
        protected override void Dispose( bool disposing ) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        # endregion

        # region Designer generated code

        /// <summary>
        /// Wires the print document events and sets every fit and orientation override on
        /// pdocScreen to null, meaning no override until the preview sets one.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle10 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PrintGrid));
            this.pdocScreen = new RenveFen.Client.Helpers.Components.PagedPrintDocument();
            this.dgvMain = new RenveFen.Client.Helpers.GridView.OneClickEditSpanningDataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.dgvMain)).BeginInit();
            this.SuspendLayout();
            // 
            // pdocScreen
            // 
            this.pdocScreen.DocumentName = "";
            this.pdocScreen.FitToAcross = null;
            this.pdocScreen.FitToDown = null;
            this.pdocScreen.Landscape = null;
            this.pdocScreen.PageCount = null;
            this.pdocScreen.BeginPrint += new System.Drawing.Printing.PrintEventHandler(this.pdocScreen_BeginPrint);
            this.pdocScreen.QueryPageSettings += new System.Drawing.Printing.QueryPageSettingsEventHandler(this.pdocScreen_QueryPageSettings);
            this.pdocScreen.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(this.pdocScreen_PrintPage);
            // 
            // dgvMain
            // 
            this.dgvMain.AllowUserToAddRows = false;
            this.dgvMain.AllowUserToDeleteRows = false;
            this.dgvMain.AllowUserToResizeColumns = false;
            this.dgvMain.AllowUserToResizeRows = false;
            this.dgvMain.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewCellStyle10.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle10.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle10.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle10.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle10.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle10.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle10.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dgvMain.DefaultCellStyle = dataGridViewCellStyle10;
            this.dgvMain.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.dgvMain.Location = new System.Drawing.Point(12, 12);
            this.dgvMain.MultiSelect = false;
            this.dgvMain.Name = "dgvMain";
            this.dgvMain.ReadOnly = true;
            this.dgvMain.RowHeadersVisible = false;
            this.dgvMain.RowHeadersWidth = 21;
            this.dgvMain.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dgvMain.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvMain.ShowCellErrors = false;
            this.dgvMain.ShowCellToolTips = false;
            this.dgvMain.ShowEditingIcon = false;
            this.dgvMain.ShowRowErrors = false;
            this.dgvMain.Size = new System.Drawing.Size(187, 161);
            this.dgvMain.TabIndex = 0;
            this.dgvMain.TabStop = false;
            // 
            // PrintGrid
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(211, 185);
            this.Controls.Add(this.dgvMain);
            this.Name = "PrintGrid";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Print";
            this.Load += new System.EventHandler(this.PrintGrid_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dgvMain)).EndInit();
            this.ResumeLayout(false);
        }

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Carries the preview's FitToAcross, FitToDown and Landscape overrides, which the
        /// pagination reads.
        /// </summary>
        internal RenveFen.Client.Helpers.Components.PagedPrintDocument pdocScreen;
        /// <summary>
        /// Reused for every grid: it is refilled by ParseReceivedXML and resized to its full
        /// content before it is rendered.
        /// </summary>
        internal RenveFen.Client.Helpers.GridView.OneClickEditSpanningDataGridView dgvMain;

        # endregion

    }
}
