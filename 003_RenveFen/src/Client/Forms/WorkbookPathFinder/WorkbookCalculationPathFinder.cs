/*
 * Draws a spreadsheet cell's calculation path as a diagram in a ribbon form tied to a workbook
 * control. StartMapFrom clears the diagram and adds a root shape for the picked cell.
 * MapPrecidents and MapDependents then recurse through DirectPrecedents and DirectDependents,
 * adding one shape per range plus a connector to the shape it was reached from, and an org-chart
 * layout arranges the result. These recursive walks share the Map field, the root field and the
 * cx/cy counters, so StartMapFrom resets them before each run. Each shape keeps its range in Tag:
 * the custom-draw handler uses it to paint anchor markers, and the selection handler uses it to
 * jump to that range in the workbook.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using DevExpress.Diagram.Core;
using DevExpress.Spreadsheet;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraDiagram;
using RenveFen.Client.Helpers.WBHighlights;
using RenveFen.Client.UserControls.Base;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using RenveFen.Utilities.RenveFenCells;
using DevExpress.Utils;

#endregion

namespace RenveFen.Client.Forms.WorkbookPathFinder {

	public partial class WorkbookCalculationPathFinder:RibbonForm
    {

        #region Fields

        /// <summary>
        /// Ranges already expanded, each keyed to the shape built for it. The walks check it before
        /// building a shape, so a recorded range is not given a second shape. The root's range is
        /// never added.
        /// </summary>
        public Dictionary<CellRange, DiagramShape> Map = new Dictionary<CellRange, DiagramShape>();

        /// <summary>
        /// Checked only in MapPrecidents, before each precedent. A value of zero or less stops that
        /// loop; with 20 the check passes.
        /// </summary>
        public int MAX_TREE_DEPTH = 20;

        #endregion

        #region Logger Adapter

        /// <summary>
        /// One tracer shared by all instances, named after this class through reflection. Each
        /// method opens a scope from it: level 1 for the mapping entry points, level 2 for helpers
        /// and handlers.
        /// </summary>
        [NonSerialized]
        static LoggerAdapter WorkbookCalculationPathFinderTracer = new LoggerAdapter
            (
                System.Reflection.MethodBase.GetCurrentMethod().DeclaringType
            );

        #endregion

        /// <summary>
        /// Keeps the workbook control whose worksheets the selection handler switches and selects
        /// in.
        /// </summary>
        public WorkbookCalculationPathFinder(WorkbookControl linkedWorkbook)
        {
            this.workbookControl = linkedWorkbook;
            InitializeComponent();

            //https://supportcenter.devexpress.com/ticket/details/t484776
            this.diagramControl.CustomDrawItem += DiagramControl_CustomDrawItem;

        }

        /// <summary>
        /// Paints marker icons on shapes whose range's first cell carries a RenveFenCellAnchor in
        /// its Tag. Any other item, or any context other than the canvas, keeps the control's
        /// default drawing because Handled stays false.
        /// </summary>
        void DiagramControl_CustomDrawItem(object sender, CustomDrawItemEventArgs e)
        {
            //https://supportcenter.devexpress.com/ticket/details/t484776
            const int MARGIN = 30;


            using (LoggerAdapter methodScope = WorkbookCalculationPathFinderTracer.TraceMethod ( tracingLevel: "2" ).Params ( sender, e ))
	            try {

                    // Only the on-screen canvas gets the markers; other drawing contexts fall back
                    // to default drawing.
                    if (e.Context != DiagramDrawingContext.Canvas)
                        return;

                    DiagramShape shape = e.Item as DiagramShape;
                    if (shape != null)
                    {
                        // Shapes built by BuildCellShape hold their range in Tag; shapes without a
                        // range skip the custom painting.
                        CellRange cellRange = shape.Tag as CellRange;
                        if (cellRange != null)
                        {
                            // Only the range's first cell is checked for an anchor, so anchors on
                            // later cells of a multi-cell range are not drawn.
                            Cell cell = cellRange[0];

                            if (cell != null)
                            {

                                if (
                                        (cell.Tag != null)
                                        &&
                                        (cell.Tag is RenveFenCellAnchor)
                                    )
                                {

                                    var renveFenCellAnchor = cell.Tag as RenveFenCellAnchor;

                                    // DefaultDraw draws the normal shape first so the markers are
                                    // painted on top of it.
                                    if (renveFenCellAnchor != null)
                                    {
                                        //Repaint shape
                                        e.DefaultDraw();


                                        // One paint call per anchored item, passing its index i;
                                        // every call gets the same 30 by 30 rectangle at (0,0).
                                        for (int i = 0; i < renveFenCellAnchor.RenveFenCells.Count; i++)
                                        {

                                            RenveFenCellGFX.PaintDEVXCellByCellType(renveFenCellAnchor.RenveFenCells[i],
                                                    i, e.Graphics, new Rectangle(0, 0, MARGIN, MARGIN));

                                        }

                                        // Marks the item as drawn so the control does not paint
                                        // the default shape again over the markers.
                                        e.Handled = true;
                                    }

                                }


                            }





                        }



                    }


                }
		            catch ( Exception exception )
		            {
		                // The exception is logged in the method's trace scope, then rethrown with
		                // throw; so the caller keeps the original stack trace.
		                methodScope.Exception ( exception );
		                throw;
		            };
            
        }


        /// <summary>
        /// Removes every item from the diagram, including the root and the connectors, which are not
        /// in Map.
        /// </summary>
        private void ClearMap()
        {

            using (LoggerAdapter methodScope = WorkbookCalculationPathFinderTracer.TraceMethod ( tracingLevel: "2" ).Params (  ))
	            try {

                    diagramControl.Items.Clear();
                    // Map must be emptied together with the items; stale keys would make the walks
                    // skip ranges whose shapes no longer exist.
                    Map.Clear();


                }
		            catch ( Exception exception )
		            {
		                methodScope.Exception ( exception );
		                throw;
		            };
            
        }

        /// <summary>
        /// Role of a shape relative to the cell it was reached from. Its name is written into the
        /// shape text, e.g. "(parent)".
        /// </summary>
        enum MapCellTypes
        {
            root,
            /// <summary>
            /// A precedent: a range that the formula reads.
            /// </summary>
            parent,
            /// <summary>
            /// A dependent: a range whose formula reads this one.
            /// </summary>
            child

        }

        /// <summary>
        /// Entry point that rebuilds the whole diagram around cell. The precedent walk runs first,
        /// then the dependent walk, both starting from the same root shape.
        /// </summary>
        public void StartMapFrom(Cell cell)
        {

            using (LoggerAdapter methodScope = WorkbookCalculationPathFinderTracer.TraceMethod ( tracingLevel: "1" ).Params ( cell ))
	            try {

                    ClearMap();
                    root = BuildCellShape(cell, MapCellTypes.root);
                    // Tag is set again to the same cell object, here typed as Cell, which the
                    // selection handler tests for.
                    root.Tag = cell;
                    diagramControl.Items.Add(root);
                    // cx and cy are reset before each walk; the walks shift them by 100 per call
                    // and per added shape.
                    cx = -100;
                    cy = 100;
                    MapPrecidents(root, cell);
                    cx = 100;
                    cy = 100;
                    MapDependents(root, cell);
                    // Final positions come from the org-chart layout, applied after all shapes and
                    // connectors exist.
                    diagramControl.ApplyOrgChartLayout();

                }
		            catch ( Exception exception )
		            {
		                methodScope.Exception ( exception );
		                throw;
		            };
            
        }



        /// <summary>
        /// Adds a child shape for each direct dependent of cell not yet in Map, connects it to
        /// fromShape, then calls both walks on the new shape. A null or empty cell value ends the
        /// call before anything is recorded, so such a range is drawn by its caller but never added
        /// to Map.
        /// </summary>
        public void MapDependents(DiagramShape fromShape, CellRange cell)

        {



            using (LoggerAdapter methodScope = WorkbookCalculationPathFinderTracer.TraceMethod ( tracingLevel: "1" ).Params ( fromShape, cell ))
	            try {

                    cx += 100;
                    cy -= 100;

                    if (cell.Value != null)
                    {
                        if (cell.Value.IsEmpty == false)
                        {

                            // The root is not recorded, so StartMapFrom can call both walks on it.
                            // For any other shape, a range already in Map means it has been
                            // expanded and this call stops.
                            if (fromShape != root)
                            {
                                if (Map.ContainsKey(cell))
                                {
                                    return;
                                }
                                Map.Add(cell, fromShape);
                            }

                            // Dependents already in Map are skipped before any shape is built.
                            foreach (var item in cell.DirectDependents)
                            {

                                if (Map.ContainsKey(item) == false)
                                {

                                    //Format/Create each Node
                                    DiagramShape shape = null;
                                    // Built as a child, so it is labelled as a dependent.
                                    shape = BuildCellShape(item, MapCellTypes.child);


                                    cx += 100;
                                    cy -= 100;

                                    // Connect then makes the dependent the begin item and
                                    // fromShape the arrow end, so arrows point from a formula to a
                                    // cell it reads. Ports 0 and 4 are the connection point
                                    // indexes used at each end.
                                    diagramControl.Items.Add(shape);

                                    //Follow This Trail Down
                                    Connect(shape, fromShape, 0, 4);
                                    MapDependents(shape, item);
                                    MapPrecidents(shape, item);
                                }
                            }



                        }
                    }

                }
		            catch ( Exception exception )
		            {
		                methodScope.Exception ( exception );
		                throw;
		            };
            
        }




        /// <summary>
        /// Counterpart of MapDependents for DirectPrecedents: each unrecorded precedent gets a
        /// parent shape and a connector, then both walks are called on it. Unlike MapDependents, cx
        /// and cy move only after the value check passes, and the loop also stops when
        /// MAX_TREE_DEPTH is zero or less.
        /// </summary>
        public void MapPrecidents(DiagramShape fromShape, CellRange cell)

        {



            using (LoggerAdapter methodScope = WorkbookCalculationPathFinderTracer.TraceMethod ( tracingLevel: "1" ).Params ( fromShape, cell ))
	            try {

                    if (cell.Value != null)
                    {
                        if (cell.Value.IsEmpty == false)
                        {

                            //Add the Items to the Canvas
                            cx -= 100;
                            cy -= 100;




                            if (fromShape != root)
                            {
                                if (Map.ContainsKey(cell))
                                {
                                    return;
                                }
                                Map.Add(cell, fromShape);
                            }

                            foreach (var item in cell.DirectPrecedents)
                            {

                                // Checked before every precedent, so a limit of zero or less
                                // leaves the remaining precedents of this cell undrawn.
                                if (MAX_TREE_DEPTH <= 0)
                                {
                                    break;
                                }

                                if (Map.ContainsKey(item) == false)
                                {



                                    //Format/Create each Node
                                    DiagramShape shape = null;
                                    // Built as a parent, so it is labelled as a precedent.
                                    shape = BuildCellShape(item, MapCellTypes.parent);

                                    cx -= 100;
                                    cy -= 100;

                                    // Here fromShape is the begin item and the precedent is the
                                    // arrow end, matching the dependent walk: arrows run from the
                                    // reading cell to the cell it reads.
                                    diagramControl.Items.Add(shape);

                                    //Follow This Trail Down
                                    Connect(fromShape, shape, 0, 4);
                                    MapPrecidents(shape, item);
                                    MapDependents(shape, item);
                                }

                            }
                        }
                    }

                }
		            catch ( Exception exception )
		            {
		                methodScope.Exception ( exception );
		                throw;
		            };
            
        }

        /// <summary>
        /// Adds a connector between two shapes already in the diagram and returns it; the walks
        /// ignore the returned value.
        /// </summary>
        DiagramConnector Connect(DiagramShape fromShape, DiagramShape toShape, int portBegin, int portEnd)

        {



            using (LoggerAdapter methodScope = WorkbookCalculationPathFinderTracer.TraceMethod ( tracingLevel: "2" ).Params ( fromShape, toShape, portBegin, portEnd ))
	            try {

                    DiagramConnector connector = new DiagramConnector();
                    connector.EndItem = toShape;   //End item is the arrow head
                    connector.BeginItem = fromShape;
                    //If contect points are ignored, they will not show up.
                    //To use them, These values are needed
                    connector.BeginItemPointIndex = portBegin;
                    connector.EndItemPointIndex = portEnd;

                    // The connector is added to the diagram here, so callers only add the shapes.
                    diagramControl.Items.Add(connector);

                    return connector;


                }
		            catch ( Exception exception )
		            {
		                methodScope.Exception ( exception );
		                throw;
		            };
            
        }

        /// <summary>
        /// Creates an unattached shape for a range. It is 250 wide, uses the cell's fill and font
        /// colours, and shows the sheet address, the role, then the display value or "Range Of
        /// Cells", followed by any formula. An exception while filling it is swallowed by the inner
        /// catch, so the caller still gets a shape, possibly with only some properties set.
        /// </summary>
        private DiagramShape BuildCellShape(CellRange cell, MapCellTypes mapCellType)

        {
            // Formula shapes grow by MARGIN + MARGIN / 10; integer division makes that 30 + 3 =
            // 33, so heights are 40.45 or 73.45.
            const int MARGIN = 30;

            using (LoggerAdapter methodScope = WorkbookCalculationPathFinderTracer.TraceMethod ( tracingLevel: "2" ).Params ( cell, mapCellType ))
	            try {

                    DiagramShape shape = new DiagramShape();
                    try
                    {

                        // Tag is set first, so a shape whose later properties fail still links
                        // back to its range for drawing and selection.
                        shape.Tag = cell;



                        shape.Shape = BasicShapes.Rectangle;

                        shape.Width = 250;

                        Color col = cell.FillColor;
                        // Only a colour with all four ARGB components zero sums to zero, such as
                        // Color.Empty. It is replaced by white so the shape has a visible fill;
                        // Color.Transparent, with RGB of 255, keeps its value.
                        if ((col.A + col.R + col.G + col.B) == 0)
                        {

                            col = Color.White;
                        }
                        shape.Appearance.BackColor = col;
                        shape.Appearance.ForeColor = cell.Font.Color;


                        float height = 40.45F;
                        if (cell.HasFormula)
                        {
                            height += MARGIN + (MARGIN / 10);
                        }

                        shape.Height = height;


                        // A single existing cell shows its display text. Any other count of
                        // existing cells, including none, shows the fixed text.
                        if (cell.ExistingCells.Count() == 1)
                        {
                            shape.Content = WorkbookUtils.AbsoluteAddressWithSheetDevX(cell) + ":(" + mapCellType.ToString() + ")" + Environment.NewLine +
                                            cell[0].DisplayText;
                        }
                        else
                        {
                            shape.Content = WorkbookUtils.AbsoluteAddressWithSheetDevX(cell) + ":(" + mapCellType.ToString() + ")" + Environment.NewLine +
                                            "Range Of Cells";
                        }

                        if (cell.HasFormula)
                        {
                            if (cell.Formula != null)
                            {
                                // The formula is appended straight after the display text, with no
                                // separator or line break.
                                shape.Content += cell.Formula.ToString();
                            }
                            else
                            {
                                shape.Content += "Contains Formula";
                            }
                        }
                    }
                    catch
                    {
                        // Only a console line is written; the exception is not logged or rethrown.
                        System.Console.WriteLine("Could not find cell:wbCalcPathFinder");
                    }




                    return shape;
                }
		            catch ( Exception exception )
		            {
		                methodScope.Exception ( exception );
		                throw;
		            };
            

        }

        /// <summary>
        /// Jumps the linked workbook to the selected shape's range: it activates that range's sheet
        /// by name, selects the range and scrolls it into view. Connectors and shapes without a Tag
        /// are ignored.
        /// </summary>
        private void diagramControl_SelectionChanged(object sender, DiagramSelectionChangedEventArgs e)
        {



            using (LoggerAdapter methodScope = WorkbookCalculationPathFinderTracer.TraceMethod ( tracingLevel: "2" ).Params ( sender, e ))
	            try {

                    // When several items are selected, only the first is used.
                    if (diagramControl.SelectedItems.Count != 0)
                    {
                        DiagramItem item = diagramControl.SelectedItems[0];
                        {

                            if (item is DiagramShape && item.Tag != null)
                            {
                                if (item.Tag is Cell)
                                {
                                    var newCell = item.Tag as Cell;
                                    if (newCell != null)
                                    {

                                        // The sheet is switched before SelectedCell is set, so the
                                        // selection is made on the sheet that holds the range.
                                        string sheetName = WorkbookUtils.SheetName(newCell);

                                        //Change worksheet if needed...
                                        workbookControl.wbMain.Document.Worksheets.ActiveWorksheet = workbookControl.wbMain.Document.Worksheets[sheetName];

                                        //Highlight the Sheet
                                        workbookControl.wbMain.SelectedCell = newCell;
                                        workbookControl.EnsureSelectedCellIsVisible(true);
                                    }
                                }
                                // Shapes from BuildCellShape hold a CellRange, so this branch
                                // handles them with the same sheet switch, select and scroll
                                // steps.
                                if (item.Tag is CellRange)
                                {
                                    CellRange newCell = item.Tag as CellRange;
                                    string sheetName = WorkbookUtils.SheetName(newCell);

                                    //Change worksheet if needed...
                                    workbookControl.wbMain.Document.Worksheets.ActiveWorksheet = workbookControl.wbMain.Document.Worksheets[sheetName];

                                    //Highlight the Sheet
                                    workbookControl.wbMain.SelectedCell = newCell;
                                    workbookControl.EnsureSelectedCellIsVisible(true);
                                }
                            }
                        }
                    }


                }
		            catch ( Exception exception )
		            {
		                methodScope.Exception ( exception );
		                throw;
		            };
            
        }

        /// <summary>
        /// Designer dispose wrapped in a trace scope; components are disposed only when disposing
        /// is true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {

            using (LoggerAdapter methodScope = WorkbookCalculationPathFinderTracer.TraceMethod ( tracingLevel: "2" ).Params ( disposing ))
	            try {

                    if (disposing && (components != null))
                    {
                        components.Dispose();
                    }
                    base.Dispose(disposing);

                }
		            catch ( Exception exception )
		            {
		                methodScope.Exception ( exception );
		                throw;
		            };
            
        }
    }



}
