/*
 * Draws a dependency map for one spreadsheet cell on a DevExpress diagram and links shape
 * selection back to the workbook. StartMapFrom clears the diagram, adds the root shape, then calls
 * MapDependents and MapPrecidents, which call each other recursively. Each new shape is built by
 * BuildCellShape and joined by Connect so arrows run from a precedent to its dependent, and it is
 * then walked in both directions. The Map dictionary is shared by both walks: it records visited
 * cells so each is expanded once, and its size caps the walk. After the walk a Sugiyama layout
 * places the shapes, CustomDrawItem paints cell markers over them, and selecting a shape selects
 * its cell or range in the linked workbook.
 */
using DevExpress.Data.Linq;
using DevExpress.Spreadsheet;
using DevExpress.XtraDiagram;
using DevExpress.XtraGrid;
using RenveFen.Utilities;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using RenveFen.Client.Helpers;
using RenveFen.Client.UserControls.Base;
using RenveFen.Utilities.RenveFenCells;

namespace RenveFen.Client.Forms.WorkbookPathFinder
{
    public partial class wbCalcPathFinder : Form
    {
        /// <summary>
        /// Keyed by each visited cell or range, with the shape the walk arrived from as the value.
        /// Both walks check it before expanding, and its Count is the figure tested against
        /// MAX_TREE_DEPTH.
        /// </summary>
        public Dictionary<CellRange, DevExpress.XtraDiagram.DiagramShape> Map = new Dictionary<CellRange, DevExpress.XtraDiagram.DiagramShape>();
        public wbCalcPathFinder(WorkbookControl linkedWorkbook)
        {
            // Kept so that selecting a shape can change the active sheet and the selection of this
            // workbook control.
            workbookControl = linkedWorkbook;
            InitializeComponent();
            // The handlers are attached after InitializeComponent because diagramControl is
            // created there and would be null before it.
            diagramControl.CustomDrawItem += DiagramControl_CustomDrawItem;
            diagramControl.SelectionChanged += diagramControl_SelectionChanged;
        }

        /// <summary>
        /// Only cell shapes whose first cell carries a RenveFenCellAnchor tag are custom-painted.
        /// Any other item, or drawing outside the normal on-screen context, returns without setting
        /// Handled and so is drawn the default way.
        /// </summary>
        private void DiagramControl_CustomDrawItem(object sender, DevExpress.XtraDiagram.CustomDrawItemEventArgs e)
        {
            if (e.Context != DevExpress.XtraDiagram.DiagramDrawingContext.Normal) return;
            if (!(e.Item is DevExpress.XtraDiagram.DiagramShape)) return;
                DevExpress.XtraDiagram.DiagramItem diagramItem = e.Item as DevExpress.XtraDiagram.DiagramItem; 
            if (!(diagramItem is DevExpress.XtraDiagram.DiagramShape)) return;
            // Shapes built from hidden system sheets get no Tag, except the root, so they leave
            // here and draw normally.
            DevExpress.Spreadsheet.CellRange aCell = ((DevExpress.XtraDiagram.DiagramShape)e.Item).Tag as DevExpress.Spreadsheet.CellRange;
            if (aCell == null) return;
            // Only the first cell of the range is checked, so an aggregated range shape shows the
            // markers of that cell alone.
            DevExpress.Spreadsheet.Cell xCell = aCell[0];
            if (xCell == null) return;
            if (xCell.Tag == null) return;
            if (!(xCell.Tag is RenveFen.Utilities.RenveFenCells.RenveFenCellAnchor)) return;
            RenveFen.Utilities.RenveFenCells.RenveFenCellAnchor cellAnchor =  xCell.Tag as RenveFen.Utilities.RenveFenCells.RenveFenCellAnchor;
            if (cellAnchor == null) return;
            // The normal shape is drawn first and the markers go on top; Handled below keeps the
            // control from drawing the default shape again over them.
            e.DefaultDraw(DevExpress.XtraDiagram.CustomDrawItemMode.All);
            for (int offset = 0; offset < cellAnchor.RenveFenCells.Count; offset++)
            {
                // Each anchored item is painted in the shape's own coordinates, from 0,0 to its
                // width and height, and its list index is passed along with it.
                RenveFen.Client.Helpers.WBHighlights.RenveFenCellGFX.PaintDEVXCellByCellType(cellAnchor.RenveFenCells[offset], offset, e.Graphics, new Rectangle(0, 0, (int)diagramItem.Width, (int)diagramItem.Height));
            }
            e.Handled = true;
        }
        /// <summary>
        /// This is compared with Map.Count, not with recursion depth: once more than 20 cells are
        /// recorded, both walks stop expanding.
        /// </summary>
        public int MAX_TREE_DEPTH = 20;
        private RenveFen.Client.UserControls.Base.WorkbookControl workbookControl;
        public int cx, cy;
        /// <summary>
        /// The start shape. Both walks skip the Map check for it, so the first call always expands,
        /// and the root cell does not start out as a Map key.
        /// </summary>
        private DevExpress.XtraDiagram.DiagramShape root;
        /// <summary>
        /// Removes all items from the diagram and clears the map.
        /// </summary>
        private void ClearMap()
        {
            // Items holds connectors as well as shapes, so both are removed here.
            this.diagramControl.Items.Clear();
            this.Map.Clear();
        }
        /// <summary>
        /// Generates a graph starting from the given cell. parent cells are along the left and child cells are along the right
        /// </summary>
        /// <param name="cell"></param>
        public void StartMapFrom(DevExpress.Spreadsheet.Cell cell)
        {
            

            this.Text = "Dependancy Map:" + RenveFen.Utilities.WorkbookUtils.AbsoluteAddressWithSheetDevX(cell);
            // Clearing first keeps shapes and Map entries from an earlier cell out of this map.
            this.ClearMap();

            this.root = this.BuildCellShape(cell, MapCellTypes.root);
            // The Tag is set again because BuildCellShape leaves it unset for cells on hidden
            // system sheets, and the selection and draw handlers read it on the root.
            this.root.Tag = cell;
            this.diagramControl.Items.Add(this.root);
            // cx and cy are moved by the walks, but the final positions come from the Sugiyama
            // layout applied at the end.
            this.cx = 100;
            this.cy = 100;
            // Dependents are walked before precedents, so a cell reachable both ways gets its Map
            // entry from the dependents walk.
            this.MapDependents(this.root, cell);
            cx = -100;
            cy = 100;
            this.MapPrecidents(this.root, cell);
            // Places every item in layers that follow the connector directions, so parents end up
            // before the root and children after it.
            this.diagramControl.ApplySugiyamaLayout(null);
        }

        /// <summary>
        /// Adds a shape for each direct dependent of cell, connects fromShape to it, and recurses
        /// both ways from the new shape. In this way the walk spreads to any cell linked through
        /// formulas until cells repeat or the Map limit is passed.
        /// </summary>
        public void MapDependents(DevExpress.XtraDiagram.DiagramShape fromShape, CellRange cell)
        {
            //move further to the right
            cx += 100;
            cy -= 100;

            // A cell with no value ends the branch, but its shape has already been added and
            // connected by the caller.
            if ((cell.Value == null) || cell.Value.IsEmpty) return;
            //safety for depth level
            if (this.Map.Count > this.MAX_TREE_DEPTH) return;
            if (!(fromShape == this.root))
            {
                // A cell already recorded ends the branch, so cycles and shared cells are not
                // expanded twice.
                if (this.Map.ContainsKey(cell))
                {
                    return;
                }
                // The value stored is the shape the walk came from, not a shape for this cell;
                // ClearMap clears every diagram item, so shapes for cells never added here do not
                // stay on the diagram between runs.
                this.Map.Add(cell, fromShape);
            }
            foreach (DevExpress.Spreadsheet.CellRange dependent in cell.DirectDependents)
            {
                // Dependents that were already expanded are skipped; new ones are recorded when
                // the recursive call below adds them.
                if (!this.Map.ContainsKey(dependent))
                {
                    // ExistingCells is counted. For example, a dependent range with 3 existing
                    // cells gives three shapes, one per cell, while one with 12 gives a single
                    // shape labelled as 12 cells.
                    if (dependent.ExistingCells.Count() < 5)
                    {
                        //cells within a range of fewer than 5 cells will each have a child
                        foreach (DevExpress.Spreadsheet.Cell me in dependent.ExistingCells)
                        {
                            DevExpress.XtraDiagram.DiagramShape ethier = null;
                            ethier = this.BuildCellShape(me, MapCellTypes.child);
                            cx += 100;
                            cy -= 100;
                            this.diagramControl.Items.Add(ethier);
                            // The arrow runs from the current cell to the cell that uses it.
                            this.Connect(fromShape, ethier, 6, 2);
                            // Walking both ways from the new shape brings in the dependent's own
                            // dependents and also its other inputs.
                            this.MapDependents((DevExpress.XtraDiagram.DiagramShape)ethier, me);
                            this.MapPrecidents((DevExpress.XtraDiagram.DiagramShape)ethier, me);
                        }
                    }
                    else
                    {
                        //ranges of 5 or more cells will be agrigated into a single child only.
                        DevExpress.XtraDiagram.DiagramShape shape = null;
                        shape = this.BuildCellShape(dependent, MapCellTypes.child);
                        cx += 100;
                        cy -= 100;
                        this.diagramControl.Items.Add(shape);
                        this.Connect(fromShape, shape, 6, 2);
                        this.MapDependents((DevExpress.XtraDiagram.DiagramShape)shape, dependent);
                        this.MapPrecidents((DevExpress.XtraDiagram.DiagramShape)shape, dependent);
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors MapDependents for the cells that cell reads from: each precedent gets a shape
        /// connected into fromShape and is then walked both ways.
        /// </summary>
        public void MapPrecidents(DevExpress.XtraDiagram.DiagramShape fromShape, CellRange cell)
        {
            //move further to the left
            if (cell.Value == null) return;
            if (cell.Value.IsEmpty) return;
            cx -= 100;
            cy -= 100;
            //safety for depth level
            if (this.Map.Count > this.MAX_TREE_DEPTH) return;
            if (!(fromShape == this.root))
            {
                if (this.Map.ContainsKey(cell))
                {
                    return;
                }
                this.Map.Add(cell, fromShape);
            }
            // Each entry can be a single cell or a whole range referenced by the formula, which
            // decides whether it is split or aggregated below.
            foreach (DevExpress.Spreadsheet.CellRange precedent in cell.DirectPrecedents)
            {
                if (!this.Map.ContainsKey(precedent))
                {
                    if (precedent.ExistingCells.Count() < 5)
                    {
                        //cells within a range of fewer than 5 cells will each have a parent
                        foreach (DevExpress.Spreadsheet.Cell me in precedent.ExistingCells)
                        {
                            DevExpress.XtraDiagram.DiagramShape ethier = null;
                            ethier = this.BuildCellShape(me, MapCellTypes.parent);
                            cx -= 100;
                            cy -= 100;
                            this.diagramControl.Items.Add(ethier);
                            // The connector starts at the precedent, so arrows keep pointing the
                            // way values flow, into fromShape.
                            this.Connect(ethier, (DevExpress.XtraDiagram.DiagramShape)fromShape, 6, 2);
                            this.MapPrecidents((DevExpress.XtraDiagram.DiagramShape)ethier, me);
                            this.MapDependents((DevExpress.XtraDiagram.DiagramShape)ethier, me);
                        }
                    }
                    else
                    {
                        //ranges of 5 or more cells will be agrigated into a single parent only.
                        DevExpress.XtraDiagram.DiagramShape shape = null;
                        shape = this.BuildCellShape(precedent, MapCellTypes.parent);
                        cx -= 100;
                        cy -= 100;
                        this.diagramControl.Items.Add(shape);
                        this.Connect(shape, (DevExpress.XtraDiagram.DiagramShape)fromShape, 6, 2);
                        this.MapPrecidents((DevExpress.XtraDiagram.DiagramShape)shape, precedent);
                        this.MapDependents((DevExpress.XtraDiagram.DiagramShape)shape, precedent);
                    }
                }
            }
        }
        /// <summary>
        /// Connecting two shapes with a curved connector.
        /// </summary>
        /// <param name="fromShape"></param>
        /// <param name="toShape"></param>
        /// <param name="portBegin"></param>
        /// <param name="portEnd"></param>
        /// <returns></returns>
        private DevExpress.XtraDiagram.DiagramConnector Connect(DevExpress.XtraDiagram.DiagramShape fromShape, DevExpress.XtraDiagram.DiagramShape toShape, int portBegin, int portEnd)
        {
            // Builds a curved black connector from fromShape to toShape, adds it to the diagram
            // and returns it.
            DevExpress.XtraDiagram.DiagramConnector result;
            DevExpress.XtraDiagram.DiagramConnector connector = new DevExpress.XtraDiagram.DiagramConnector();
            connector.EndItem = (DevExpress.Diagram.Core.IDiagramItem)toShape;
            connector.BeginItem = (DevExpress.Diagram.Core.IDiagramItem)fromShape;
            // Index -1 leaves both ends free of a fixed connection point on their shapes.
            connector.BeginItemPointIndex = -1;
            connector.EndItemPointIndex = -1;
            // The connector joins the diagram before styling is set; it is not added to Map, but
            // ClearMap still removes it with the other diagram items.
            this.diagramControl.Items.Add(connector);
            connector.Appearance.BorderColor = Color.Black;
            connector.Appearance.BorderSize = 2;
            connector.Type = DevExpress.Diagram.Core.ConnectorType.Curved;
            result = connector;
            return result;
        }
        /// <summary>
        /// Builds a single cell shape and sets the metadata of the shape to be that of the cell.
        /// sets :width and height propertise to be a little larger than standard.
        /// </summary>
        /// <param name="cell"></param>
        /// <param name="mapCellType"></param>
        /// <returns></returns>
        private DevExpress.XtraDiagram.DiagramShape BuildCellShape(CellRange cell, MapCellTypes mapCellType)
        {
            DevExpress.XtraDiagram.DiagramShape result;
            DevExpress.XtraDiagram.DiagramShape diagramShape = new DevExpress.XtraDiagram.DiagramShape();
            string sheetName = RenveFen.Utilities.WorkbookUtils.SheetName(cell);
            // Cells on hidden system sheets get a fixed label instead of cell details and no Tag,
            // so they are neither custom-drawn nor selectable.
            if (RenveFen.Utilities.WorkbookUtils.isNameAHiddenRenveFenSheet(sheetName, true))
            {
                bool specialCase = false;

                if (sheetName.Contains("MAPPINGS")) 
                {
                    diagramShape.Shape = DevExpress.Diagram.Core.BasicShapes.Rectangle;
                    diagramShape.Appearance.BackColor = Color.Blue;
                    diagramShape.Appearance.ForeColor = Color.White;
                    diagramShape.Width = 250;
                    diagramShape.Height = 50;
                    diagramShape.Content = "Maps to Calculation";
                    specialCase = true;
                }

                // This is checked after MAPPINGS, so a sheet name containing both words ends up
                // styled as a grouping.
                if (sheetName.Contains("GROUPINGS"))
                {
                    diagramShape.Shape = DevExpress.Diagram.Core.BasicShapes.Rectangle;
                    diagramShape.Appearance.BackColor = Color.MediumPurple;
                    diagramShape.Appearance.ForeColor = Color.White;
                    diagramShape.Width = 250;
                    diagramShape.Height = 50;
                    diagramShape.Content = "Part of Balance Grouping";
                    specialCase = true;
                }


                // Any other hidden sheet falls back to the generic system label.
                if (!specialCase)
                {
                    diagramShape.Shape = DevExpress.Diagram.Core.BasicShapes.Rectangle;
                    diagramShape.Appearance.BackColor = Color.DarkGreen;
                    diagramShape.Appearance.ForeColor = Color.White;
                    diagramShape.Width = 250;
                    diagramShape.Height = 50;
                    diagramShape.Content = "Used by System";
                    specialCase = true;
                }

            }
            else
            {
                try
                {
                    // The Tag is set first, so a failure later in this block still leaves the
                    // shape linked to its cell.
                    diagramShape.Tag = cell;
                    switch (mapCellType)
                    {
                        case MapCellTypes.parent:
                            diagramShape.Shape = DevExpress.Diagram.Core.BasicShapes.RoundCornerRectangle;
                            break;
                        case MapCellTypes.child:
                            diagramShape.Shape = DevExpress.Diagram.Core.BasicShapes.SingleSnipCornerRectangle;
                            break;
                        case MapCellTypes.root:
                            diagramShape.Shape = DevExpress.Diagram.Core.BasicShapes.Rectangle;
                            break;
                    }
                    diagramShape.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
                    diagramShape.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
                    diagramShape.Width = 250;
                    Color fillColor = cell.FillColor;
                    // The components are never negative, so the sum is 0 only when all four are 0
                    // (for example Color.Empty); such a fill is shown as white instead of
                    // transparent black.
                    if (fillColor.A + fillColor.R + fillColor.G + fillColor.B == 0)
                    {
                        fillColor = System.Drawing.Color.White;
                    }
                    diagramShape.Appearance.BackColor = fillColor;
                    diagramShape.Appearance.ForeColor = Color.Black;
                    // For example, a plain value cell is 48.54 high, and a formula cell is 48.54 +
                    // 66 = 114.54, which leaves room for the formula text.
                    float height = 48.54f;
                    if (cell.HasFormula) height += 66;
                    diagramShape.Height = height;
                    diagramShape.Content = "[" + sheetName + "]" + Environment.NewLine;
                    // mapCellType.ToString() writes the enum name, such as child, into the label.
                    diagramShape.Content = diagramShape.Content + "[" + RenveFen.Utilities.WorkbookUtils.RelativeAddressDevX(cell) + "] " + mapCellType.ToString() + Environment.NewLine;
                    // Exactly one existing cell shows its display text; any other count, zero
                    // included, shows the count instead.
                    if (cell.ExistingCells.Count() == 1)
                    {
                        diagramShape.Content = diagramShape.Content + "Value: " + cell[0].DisplayText + Environment.NewLine;
                    }
                    else
                    {
                        diagramShape.Content = diagramShape.Content + "Lookup / Agrigate (" + cell.ExistingCells.Count() + " cells)" + Environment.NewLine;
                    }
                    if (cell.HasFormula)
                    {

                        if (cell.Formula != null)
                        {
                            diagramShape.Content += cell.Formula.ToString();
                        }
                        else
                        {
                            diagramShape.Content += "Contains Formula";
                        }
                    }
                }
                catch
                {
                    // On failure the partly filled shape is still returned, and the caller adds it
                    // to the diagram.
                    Console.WriteLine("Could not find cell:wbCalcPathFinder");
                }
            }
            result = diagramShape;
            return result;
        }
        /// <summary>
        /// Selects the cell or range of the selected shape in the linked workbook.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void diagramControl_SelectionChanged(object sender, DevExpress.XtraDiagram.DiagramSelectionChangedEventArgs e)
        {
            // When several items are selected, only the first one is used.
            if (this.diagramControl.SelectedItems.Count != 0)
            {
                DevExpress.XtraDiagram.DiagramItem diagramItem = this.diagramControl.SelectedItems[0];
                if (diagramItem is DevExpress.XtraDiagram.DiagramShape)
                {
                    // Hidden-sheet shapes other than the root carry no Tag, so selecting them
                    // leaves the workbook unchanged.
                    if (!(diagramItem.Tag == null))
                    {
                        if (diagramItem.Tag is DevExpress.Spreadsheet.Cell)
                        {
                            DevExpress.Spreadsheet.Cell cell = diagramItem.Tag as DevExpress.Spreadsheet.Cell;
                            if (cell != null)
                            {
                                string sheetName = RenveFen.Utilities.WorkbookUtils.SheetName(cell);
                                // The sheet is looked up by name and made active first, because
                                // the A1 reference used next carries no sheet.
                                this.workbookControl.wbMain.ActiveWorksheet = this.workbookControl.wbMain.ActiveWorkbook.Worksheets[sheetName];
                                this.workbookControl.wbMain.ActiveWorksheet.Cells[cell.GetReferenceA1()].Select();
                                this.workbookControl.EnsureSelectedCellIsVisible(true);
                            }
                        }

                        // Range tags set by BuildCellShape are handled here, so an aggregated
                        // shape selects its whole range.
                        if (diagramItem.Tag is DevExpress.Spreadsheet.CellRange)
                        {
                            DevExpress.Spreadsheet.CellRange range = diagramItem.Tag as DevExpress.Spreadsheet.CellRange;
                            string sheetName = RenveFen.Utilities.WorkbookUtils.SheetName(range);
                            this.workbookControl.wbMain.ActiveWorksheet = this.workbookControl.wbMain.ActiveWorkbook.Worksheets[sheetName];
                            this.workbookControl.wbMain.ActiveWorksheet.Cells[range.GetReferenceA1()].Select();
                            this.workbookControl.EnsureSelectedCellIsVisible(true);

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Wired up in InitializeComponent rather than in the constructor.
        /// </summary>
        private void diagramControl_CustomDrawBackground(object sender, DevExpress.XtraDiagram.CustomDrawBackgroundEventArgs e)
        {
            //blank out the background only
            e.Graphics.FillRectangle(Brushes.LightGray, e.TotalBounds);
        }

        /// <summary>
        /// The names are written into shape labels by BuildCellShape, and the value picks the
        /// outline: root is plain, parent is rounded, child has a snipped corner.
        /// </summary>
        private enum MapCellTypes
        {
            root = 0,
            parent = 1,
            child = 2,
        }
    }



}
