/*
 * Draws connector lines on a separate overlay window and manages DevExpress adorner badges. Each
 * line joins a cell in a WinForms DataGridView, or a workbook cell given as a screen point and
 * rectangle, to a row of a DevExpress grid. InitPainter must run first to create the hidden
 * overlay canvas, and the caller must assign adornerUI before ClearAll or any badge method runs.
 * AddCalcLink and AddWorkbookLink find both ends in screen coordinates, fill a MapLinkConnector,
 * let it compute its geometry and hand it to the canvas; Paint instead redraws the connectors held
 * in the shared mapLinks list straight onto the canvas surface. Every static method wraps its body
 * in the same trace-enter and trace-leave pattern and rethrows any exception that reaches its
 * outer handler.
 */
using DevExpress.Utils.VisualEffects;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows;
using Point = System.Drawing.Point;
using RenveFen.Client;
using RenveFen.Client.Forms;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Helpers
{
    public static class MappingUIPainter
    {
        /// <summary>
        /// Logger shared by the trace calls in every static method of this class.
        /// </summary>
        private static LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(MappingUIPainter));

        /// <summary>
        /// Connectors that Paint redraws in one pass; AddCalcLink and AddWorkbookLink empty it each
        /// time they build a link.
        /// </summary>
        private static List<MapLinkConnector> mapLinks = new List<MapLinkConnector>();
        /// <summary>
        /// Adorner manager assigned from outside; ClearAll, AddAdornerBadge, ClearAdorner and
        /// AdornerRender dereference it, so it must be set before any of them runs.
        /// </summary>
        public static AdornerUIManager adornerUI;
        /// <summary>
        /// Overlay window the connectors are drawn on; it stays null until InitPainter runs, and
        /// ClearAll, AddCalcLink, AddWorkbookLink and Paint use it without a null check.
        /// </summary>
        private static OverlayCanvas canvas;


        /// <summary>
        /// Badges added by AddAdornerBadge, kept so that ClearAdorner removes and disposes exactly
        /// these from the adorner manager and leaves its other elements alone.
        /// </summary>
        private static List<AdornerElement> LiveBadges = new List<AdornerElement>();

        /// <summary>
        /// Removes the tracked badges first and then refreshes the overlay; the refresh throws a
        /// NullReferenceException if InitPainter has not run yet.
        /// </summary>
        public static void ClearAll()
        {
            // Trace level "1" marks public entry points and private helpers use "2". The timestamp
            // is taken only when tracing is on, so otherwise entTimeTicks stays 0.
            var traceAttributes = new[] { System.Tuple.Create("traceLevel", "1") };
            long entTimeTicks = 0;
            if (log.ShouldTrace("ClearAll()", traceAttributes, null, null))
            {
                log.TraceEnter("ClearAll()", traceAttributes, null, null);
                entTimeTicks = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            try
            {
                ClearAdorner();


                canvas.Refresh();
            }
            catch (System.Exception ex)
            {
                // On failure the exception itself is traced as a named value under "$exception"
                // and the leave record is written; the bare throw then rethrows it with its
                // original stack trace.
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { ex };
                if (log.ShouldTrace("ClearAll()", traceAttributes, exceptionNames, exceptionValues))
                {
                    log.TraceLeave("ClearAll()", traceAttributes, entTimeTicks, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }

                throw;
            }

            // Reached only on success; the leave record carries no values because the method
            // returns nothing.
            if (log.ShouldTrace("ClearAll()", traceAttributes, null, null))
            {
                log.TraceLeave("ClearAll()", traceAttributes, entTimeTicks, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Creates a new overlay canvas and stores it in the shared field, replacing any reference
        /// held before.
        /// </summary>
        public static void InitPainter()
        {
            var traceAttributes = new[] { System.Tuple.Create("traceLevel", "1") };
            long entTimeTicks = 0;
            if (log.ShouldTrace("InitPainter()", traceAttributes, null, null))
            {
                log.TraceEnter("InitPainter()", traceAttributes, null, null);
                entTimeTicks = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            try
            {
                canvas = new OverlayCanvas();
                // The canvas stays hidden until Paint shows it.
                canvas.Visible = false;
            }
            catch (System.Exception ex)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { ex };
                if (log.ShouldTrace("InitPainter()", traceAttributes, exceptionNames, exceptionValues))
                {
                    log.TraceLeave("InitPainter()", traceAttributes, entTimeTicks, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }

                throw;
            }

            if (log.ShouldTrace("InitPainter()", traceAttributes, null, null))
            {
                log.TraceLeave("InitPainter()", traceAttributes, entTimeTicks, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Links the given calculation cell to whichever row is focused in the map selector
        /// window's main grid and requests a light blue line.
        /// </summary>
        public static void AddCalcLinkFromCalc(System.Windows.Forms.DataGridViewCell dataGridViewCell)
        {
            var traceAttributes = new[] { System.Tuple.Create("traceLevel", "1") };
            var traceNames = new[] { "dataGridViewCell" };
            var traceValues = new object[] { dataGridViewCell };
            long entTimeTicks = 0;
            if (log.ShouldTrace("AddCalcLinkFromCalc(DataGridViewCell)", traceAttributes, traceNames, traceValues))
            {
                log.TraceEnter("AddCalcLinkFromCalc(DataGridViewCell)", traceAttributes, traceNames, traceValues);
                entTimeTicks = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            try
            {
                var view = CalculationMappingManager.GetMapSelectorWindow().GetMainGrid();
                // FocusedRowHandle is a DevExpress row handle; AddCalcLink matches it against the
                // RowHandle of the rows laid out in the grid's view info.
                var devxRowIndex = view.FocusedRowHandle;

                AddCalcLink(dataGridViewCell, devxRowIndex, view.GridControl, Color.LightBlue, 2);
            }
            catch (System.Exception ex)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { ex };
                if (log.ShouldTrace("AddCalcLinkFromCalc(DataGridViewCell)", traceAttributes, exceptionNames, exceptionValues))
                {
                    log.TraceLeave("AddCalcLinkFromCalc(DataGridViewCell)", traceAttributes, entTimeTicks, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }

                throw;
            }

            if (log.ShouldTrace("AddCalcLinkFromCalc(DataGridViewCell)", traceAttributes, null, null))
            {
                log.TraceLeave("AddCalcLinkFromCalc(DataGridViewCell)", traceAttributes, entTimeTicks, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Moves the top-left corner up and left by size and adds size to the width and height, so
        /// only the top and left edges move outward. For (10, 20, 100, 30) and size 3 the result is
        /// (7, 17, 103, 33): the right edge stays at 110 and the bottom at 50. Rectangle is a
        /// struct passed by value, so the caller's rectangle is unchanged.
        /// </summary>
        private static Rectangle ExpandRect(Rectangle rectangle, int size)
        {
            var traceAttributes = new[] { System.Tuple.Create("traceLevel", "2") };
            var traceNames = new[] { "rectangle", "size" };
            var traceValues = new object[] { rectangle, size };
            long entTimeTicks = 0;
            if (log.ShouldTrace("ExpandRect(Rectangle, Int32)", traceAttributes, traceNames, traceValues))
            {
                log.TraceEnter("ExpandRect(Rectangle, Int32)", traceAttributes, traceNames, traceValues);
                entTimeTicks = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            Rectangle expanded;

            try
            {
                rectangle.Offset(0 - size, 0 - size);
                rectangle.Width = rectangle.Width + size;
                rectangle.Height = rectangle.Height + size;

                expanded = rectangle;
            }
            catch (System.Exception ex)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { ex };
                if (log.ShouldTrace("ExpandRect(Rectangle, Int32)", traceAttributes, exceptionNames, exceptionValues))
                {
                    log.TraceLeave("ExpandRect(Rectangle, Int32)", traceAttributes, entTimeTicks, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }

                throw;
            }

            var returnNames = new string[] { null };
            var returnValues = new object[] { expanded };
            if (log.ShouldTrace("ExpandRect(Rectangle, Int32)", traceAttributes, returnNames, returnValues))
            {
                log.TraceLeave("ExpandRect(Rectangle, Int32)", traceAttributes, entTimeTicks, System.Diagnostics.Stopwatch.GetTimestamp(), returnNames, returnValues);
            }

            return expanded;
        }

        /// <summary>
        /// Builds a connector from a calculation cell to a DevExpress row and sends it to the
        /// canvas, but only when CalculationMappingManager reports both isFlyoutOpen and
        /// drawConnectors as true.
        /// </summary>
        public static void AddCalcLink(System.Windows.Forms.DataGridViewCell dataGridViewCell, int devxRowIndex, DevExpress.XtraGrid.GridControl devxGrid, System.Drawing.Color LineForeColor, int LineThickness = 1)
        {
            var traceAttributes = new[] { System.Tuple.Create("traceLevel", "1") };
            var traceNames = new[] { "dataGridViewCell", "devxRowIndex", "devxGrid", "LineForeColor", "LineThickness" };
            var traceValues = new object[] { dataGridViewCell, devxRowIndex, devxGrid, LineForeColor, LineThickness };
            long entTimeTicks = 0;
            if (log.ShouldTrace("AddCalcLink(DataGridViewCell, Int32, GridControl, Color, Int32)", traceAttributes, traceNames, traceValues))
            {
                log.TraceEnter("AddCalcLink(DataGridViewCell, Int32, GridControl, Color, Int32)", traceAttributes, traceNames, traceValues);
                entTimeTicks = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            try
            {
                if (CalculationMappingManager.isFlyoutOpen() == true && CalculationMappingManager.drawConnectors())
                {

                    // Any exception in this block is swallowed, so nothing is drawn and the method
                    // returns normally. That includes the InvalidOperationException that First
                    // throws when the row handle is not among the grid's laid-out rows.
                    try
                    {
                        var gridView = (DevExpress.XtraGrid.Views.Grid.ViewInfo.GridViewInfo)devxGrid.FocusedView.GetViewInfo();
                        // Both highlight boxes are grown by 3 pixels at the top and left before
                        // they are converted to screen coordinates; with false,
                        // GetCellDisplayRectangle returns the whole cell rectangle rather than
                        // only its visible part.
                        Rectangle devxRowRectangle = ExpandRect(gridView.RowsInfo.First(x => x.RowHandle == devxRowIndex).Bounds, 3);
                        Rectangle calcRowRectangle = ExpandRect(dataGridViewCell.DataGridView.GetCellDisplayRectangle(dataGridViewCell.ColumnIndex, dataGridViewCell.RowIndex, false), 3);
                        // Empties the shared list; the new link is handed straight to the canvas
                        // rather than stored in it.
                        mapLinks.Clear();

                        // StartPoint and EndPoint are the screen positions of the top-left corners
                        // of the cell and the row; the two rectangles are the grown boxes in
                        // screen coordinates, which Paint outlines.
                        var mapLink = new MapLinkConnector()
                        {
                            devxGrid = devxGrid,
                            CalculationCell = dataGridViewCell,
                            devxGridViewRow = devxRowIndex,
                            StartPoint = dataGridViewCell.DataGridView.PointToScreen(dataGridViewCell.DataGridView.GetCellDisplayRectangle(dataGridViewCell.ColumnIndex, dataGridViewCell.RowIndex, false).Location),
                            EndPoint = devxGrid.PointToScreen(gridView.RowsInfo.First(x => x.RowHandle == devxRowIndex).Bounds.Location),
                            left_rectangle = dataGridViewCell.DataGridView.RectangleToScreen(calcRowRectangle),
                            right_rectangle = devxGrid.RectangleToScreen(devxRowRectangle)
                        };

                        // Calculate fills in the line ends, the midpoints and the pens on the
                        // connector, so it must run before the connector reaches the canvas.
                        mapLink.Calculate(LineForeColor, 2);



                        canvas.DrawSpline(mapLink);
                    }
                    catch
                    {
                    }
                }
            }
            catch (System.Exception ex)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { ex };
                if (log.ShouldTrace("AddCalcLink(DataGridViewCell, Int32, GridControl, Color, Int32)", traceAttributes, exceptionNames, exceptionValues))
                {
                    log.TraceLeave("AddCalcLink(DataGridViewCell, Int32, GridControl, Color, Int32)", traceAttributes, entTimeTicks, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }

                throw;
            }

            if (log.ShouldTrace("AddCalcLink(DataGridViewCell, Int32, GridControl, Color, Int32)", traceAttributes, null, null))
            {
                log.TraceLeave("AddCalcLink(DataGridViewCell, Int32, GridControl, Color, Int32)", traceAttributes, entTimeTicks, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Works like AddCalcLink, except that the left end is a workbook cell given directly as
        /// startPoint and cellRect. Those two are used as given, while the grid side is converted
        /// with PointToScreen and RectangleToScreen, so callers must supply screen coordinates.
        /// Unlike AddCalcLink, an exception here, such as First finding no row with the handle,
        /// reaches the outer handler and is rethrown.
        /// </summary>
        public static void AddWorkbookLink(System.Drawing.Point startPoint, System.Drawing.Rectangle cellRect, int devxRowIndex, DevExpress.XtraGrid.GridControl devxGrid, System.Drawing.Color LineForeColor, int LineThickness = 2)
        {
            var traceAttributes = new[] { System.Tuple.Create("traceLevel", "1") };
            var traceNames = new[] { "startPoint", "cellRect", "devxRowIndex", "devxGrid", "LineForeColor", "LineThickness" };
            var traceValues = new object[] { startPoint, cellRect, devxRowIndex, devxGrid, LineForeColor, LineThickness };
            long entTimeTicks = 0;
            if (log.ShouldTrace("AddWorkbookLink(Point, Rectangle, Int32, GridControl, Color, Int32)", traceAttributes, traceNames, traceValues))
            {
                log.TraceEnter("AddWorkbookLink(Point, Rectangle, Int32, GridControl, Color, Int32)", traceAttributes, traceNames, traceValues);
                entTimeTicks = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            try
            {
                if (CalculationMappingManager.isFlyoutOpen() == true && CalculationMappingManager.drawConnectors())
                {
                    // The colour argument is replaced, so every workbook link is requested in
                    // BlanchedAlmond.
                    LineForeColor = Color.BlanchedAlmond;

                    // Row layout is read from the grid's first view here, whereas Calculate later
                    // reads row bounds again through FocusedView.
                    var gridView = (DevExpress.XtraGrid.Views.Grid.ViewInfo.GridViewInfo)devxGrid.Views[0].GetViewInfo();

                    mapLinks.Clear();

                    // IsWorkbookCell makes Calculate take StartPoint as the left end and swap the
                    // caps, which puts the arrow at the grid row. CalculationCell stays null
                    // because Calculate never reads it while IsWorkbookCell is true.
                    var mapLink = new MapLinkConnector()
                    {
                        devxGrid = devxGrid,
                        CalculationCell = null,
                        devxGridViewRow = devxRowIndex,
                        StartPoint = startPoint,
                        EndPoint = devxGrid.PointToScreen(gridView.RowsInfo.First(x => x.RowHandle == devxRowIndex).Bounds.Location),
                        IsWorkbookCell = true,
                        left_rectangle = ExpandRect(cellRect, 3),
                        right_rectangle = devxGrid.RectangleToScreen(ExpandRect(gridView.RowsInfo.First(x => x.RowHandle == devxRowIndex).Bounds, 3))
                    };

                    // Thickness 1 is passed here, so these pens are 1 and 2 pixels wide, against 2
                    // and 3 for calculation links.
                    mapLink.Calculate(LineForeColor, 1);



                    canvas.DrawSpline(mapLink);
                }
            }
            catch (System.Exception ex)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { ex };
                if (log.ShouldTrace("AddWorkbookLink(Point, Rectangle, Int32, GridControl, Color, Int32)", traceAttributes, exceptionNames, exceptionValues))
                {
                    log.TraceLeave("AddWorkbookLink(Point, Rectangle, Int32, GridControl, Color, Int32)", traceAttributes, entTimeTicks, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }

                throw;
            }

            if (log.ShouldTrace("AddWorkbookLink(Point, Rectangle, Int32, GridControl, Color, Int32)", traceAttributes, null, null))
            {
                log.TraceLeave("AddWorkbookLink(Point, Rectangle, Int32, GridControl, Color, Int32)", traceAttributes, entTimeTicks, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Places two badges on the main form's bar, with offsets set to the link's StartPoint and
        /// EndPoint screen points, and records both in LiveBadges so that ClearAdorner can remove
        /// them later.
        /// </summary>
        private static void AddAdornerBadge(MapLinkConnector mapLink)
        {
            var traceAttributes = new[] { System.Tuple.Create("traceLevel", "2") };
            var traceNames = new[] { "mapLink" };
            var traceValues = new object[] { mapLink };
            long entTimeTicks = 0;
            if (log.ShouldTrace("AddAdornerBadge(MapLinkConnector)", traceAttributes, traceNames, traceValues))
            {
                log.TraceEnter("AddAdornerBadge(MapLinkConnector)", traceAttributes, traceNames, traceValues);
                entTimeTicks = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            try
            {
                var startBaseBadge = new Badge();
                var endBaseBadge = new Badge();

                adornerUI.Elements.Add(startBaseBadge);
                adornerUI.Elements.Add(endBaseBadge);

                startBaseBadge.TargetElement = Program.MainTCForm.barMain;
                endBaseBadge.TargetElement = Program.MainTCForm.barMain;

                startBaseBadge.Properties.Offset = mapLink.StartPoint;
                endBaseBadge.Properties.Offset = mapLink.EndPoint;

                LiveBadges.Add(startBaseBadge);
                LiveBadges.Add(endBaseBadge);
            }
            catch (System.Exception ex)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { ex };
                if (log.ShouldTrace("AddAdornerBadge(MapLinkConnector)", traceAttributes, exceptionNames, exceptionValues))
                {
                    log.TraceLeave("AddAdornerBadge(MapLinkConnector)", traceAttributes, entTimeTicks, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }

                throw;
            }

            if (log.ShouldTrace("AddAdornerBadge(MapLinkConnector)", traceAttributes, null, null))
            {
                log.TraceLeave("AddAdornerBadge(MapLinkConnector)", traceAttributes, entTimeTicks, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Holds one connector's endpoints, highlight rectangles and pens. Calculate derives the
        /// line geometry and creates the pens, which the connector owns until FreeMemory disposes
        /// them.
        /// </summary>
        public class MapLinkConnector
        {
            /// <summary>
            /// Screen point at the left end: the top-left corner of the calculation cell, or the
            /// workbook start point. Each Calculate call moves it 2 pixels up.
            /// </summary>
            public System.Drawing.Point StartPoint;


            /// <summary>
            /// Screen point of the top-left corner of the DevExpress row.
            /// </summary>
            public System.Drawing.Point EndPoint;


            /// <summary>
            /// Set by Calculate: the X of the start-to-end midpoint at the height of the start's
            /// control point, shifted 2 pixels up.
            /// </summary>
            public System.Drawing.Point StartToEndMidpoint;


            /// <summary>
            /// Set by Calculate: the same midpoint X at the height of the end's control point,
            /// shifted 2 pixels up.
            /// </summary>
            public System.Drawing.Point EndToStartMidpoint;


            /// <summary>
            /// Grown screen rectangle around the left cell; Paint outlines it and tints it with the
            /// faint yellow brush.
            /// </summary>
            public System.Drawing.Rectangle left_rectangle;


            /// <summary>
            /// Grown screen rectangle around the grid row; Paint outlines it.
            /// </summary>
            public System.Drawing.Rectangle right_rectangle;


            /// <summary>
            /// Source cell for calculation links; null for workbook links, where IsWorkbookCell is
            /// true.
            /// </summary>
            public System.Windows.Forms.DataGridViewCell CalculationCell;


            public DevExpress.XtraGrid.Views.Grid.ViewInfo.GridViewInfo MapSelectorRowInfo;


            /// <summary>
            /// Row handle that Calculate and Paint pass to GetGridRowInfo, so the row's position is
            /// read again each time.
            /// </summary>
            public int devxGridViewRow;


            public DevExpress.XtraGrid.GridControl devxGrid;


            /// <summary>
            /// Chooses where the left end comes from and which end gets the arrow: false puts the
            /// arrow at the calculation cell and a circle at the row, and true does the reverse.
            /// </summary>
            public bool IsWorkbookCell = false;


            /// <summary>
            /// Main line start as set by Calculate: the unshifted left end.
            /// </summary>
            public System.Drawing.Point MainLineStart;


            /// <summary>
            /// Main line end as set by Calculate: the right end moved 2 pixels up.
            /// </summary>
            public System.Drawing.Point MainLineEnd;


            /// <summary>
            /// Shadow line ends, taken before the upward shift and then moved 2 left and 2 down.
            /// </summary>
            public System.Drawing.Point ShadowLineStart;


            public System.Drawing.Point ShadowLineEnd;


            /// <summary>
            /// Pens created by Calculate and released by FreeMemory.
            /// </summary>
            public System.Drawing.Pen ForeLinePen;


            public System.Drawing.Pen ShadowLinePen;

            /// <summary>
            /// Stroke path of the circle end cap; each Calculate call appends another arc to it,
            /// and FreeMemory disposes it.
            /// </summary>
            private GraphicsPath circlepath = new GraphicsPath();

            public MapLinkConnector()
            {
            }



            /// <summary>
            /// Builds the caps and pens and derives the main and shadow line ends from the live
            /// positions of the cell and the row, reading both layouts again rather than relying on
            /// the stored points. The main pen is LightGray with the given thickness; the shadow
            /// pen is Gray and one pixel wider.
            /// </summary>
            public void Calculate(System.Drawing.Color LineForeColor, int LineThickness)
            {
                // The arrow cap is 1 by 1 and unfilled; the circle cap uses a null fill path and a
                // stroke arc of diameter 2 centred on the line end.
                System.Drawing.Drawing2D.AdjustableArrowCap bigArrow = new System.Drawing.Drawing2D.AdjustableArrowCap(1f, 1f, false);
                circlepath.AddArc(-1, -1, 2, 2, 0, 360);
                System.Drawing.Drawing2D.CustomLineCap circle = new System.Drawing.Drawing2D.CustomLineCap(null, circlepath);
                circle.BaseCap = System.Drawing.Drawing2D.LineCap.Round;
                this.ForeLinePen = new System.Drawing.Pen(Color.LightGray, LineThickness);
                this.ShadowLinePen = new System.Drawing.Pen(Color.Gray, LineThickness + 1);
                SolidBrush transparentBlueBrush = new SolidBrush(Color.FromArgb(2, Color.Yellow));


                if (this.IsWorkbookCell == false)
                {
                    this.ForeLinePen.CustomStartCap = bigArrow;
                    this.ForeLinePen.CustomEndCap = circle;

                    this.ShadowLinePen.CustomStartCap = bigArrow;
                    this.ShadowLinePen.CustomEndCap = circle;

                }
                else
                {
                    this.ForeLinePen.CustomStartCap = circle;
                    this.ForeLinePen.CustomEndCap = bigArrow;

                    this.ShadowLinePen.CustomStartCap = circle;
                    this.ShadowLinePen.CustomEndCap = bigArrow;
                }


                // Bounds are in grid client coordinates and are converted to the screen below.
                Rectangle devxRowRectangle = ((DevExpress.XtraGrid.Views.Grid.ViewInfo.GridViewInfo)devxGrid.FocusedView.GetViewInfo()).GetGridRowInfo(devxGridViewRow).Bounds;


                Point left_start;
                Point left_end;

                if (this.IsWorkbookCell == false)
                {
                    // The left end is the midpoint of the cell's right edge: a cell rectangle of
                    // (50, 40, 80, 20) gives (130, 50) in grid client coordinates, which is then
                    // converted to the screen.
                    Rectangle calculationCellRectangle = CalculationCell.DataGridView.GetCellDisplayRectangle(CalculationCell.ColumnIndex, CalculationCell.RowIndex, false);
                    left_start = CalculationCell.DataGridView.PointToScreen(new System.Drawing.Point(calculationCellRectangle.Right, calculationCellRectangle.Top + (calculationCellRectangle.Height / 2)));
                }
                else
                {
                    left_start = this.StartPoint;
                }


                // The right end is the midpoint of the row's left edge, converted to screen
                // coordinates.
                left_end = devxGrid.PointToScreen(new Point(devxRowRectangle.Left, devxRowRectangle.Top + (devxRowRectangle.Height / 2)));


                // The start sits 3 pixels right of the cell and the end 5 pixels left of the row,
                // which is 2 pixels outside the row box that ExpandRect pushed 3 pixels out on
                // that side.
                left_start.Offset(3, 0);
                left_end.Offset(-5, 0);

                // Control points 500 pixels right of StartPoint and 500 pixels left of the end
                // make the curve leave and arrive horizontally; they are taken from StartPoint,
                // the cell's top-left corner, not from left_start.
                Point left_start_control_1 = new System.Drawing.Point(this.StartPoint.X + 500, this.StartPoint.Y);
                Point right_start_control_1 = new System.Drawing.Point(left_end.X - 500, left_end.Y);


                // Integer midpoint of StartPoint and the shifted end. For example, StartPoint
                // (250, 140) and end (605, 170) give (427, 155), because the odd sum 855 is
                // truncated when halved.
                Point midPoint = new System.Drawing.Point((this.StartPoint.X + left_end.X) / 2, (this.StartPoint.Y + left_end.Y) / 2);

                Point left_start_to_end_midPoint = new Point(midPoint.X, left_start_control_1.Y);
                Point left_end_to_start_midPoint = new Point(midPoint.X, right_start_control_1.Y);


                // Only Y changes: 2 pixels up.
                Point shadow_offset = new System.Drawing.Point(0, -2);


                // Captured before the shift below, so the shadow ends keep the unshifted positions
                // until they get their own (-2, 2) move.
                this.ShadowLineStart = left_start;
                this.ShadowLineEnd = left_end;


                // StartPoint is a field, so this changes the stored start, and every later
                // Calculate call moves it another 2 pixels up.
                StartPoint.Offset(shadow_offset);
                left_start_control_1.Offset(shadow_offset);
                right_start_control_1.Offset(shadow_offset);
                left_end.Offset(shadow_offset);

                left_start_to_end_midPoint.Offset(shadow_offset);
                left_end_to_start_midPoint.Offset(shadow_offset);



                // left_start never gets the upward shift, so MainLineStart matches the shadow
                // start before that start's (-2, 2) move. MainLineEnd is 2 pixels above the
                // unshifted end: with an end of (605, 170), MainLineEnd is (605, 168) and
                // ShadowLineEnd becomes (603, 172).
                this.MainLineStart = left_start;
                this.MainLineEnd = left_end;

                this.StartToEndMidpoint = left_start_to_end_midPoint;
                this.EndToStartMidpoint = left_end_to_start_midPoint;



                var shadow_left_rectangle = left_rectangle;
                var shadow_right_rectangle = right_rectangle;
                shadow_left_rectangle.Offset(-2, 2);
                shadow_right_rectangle.Offset(-2, 2);

                // The shadow ends move 2 left and 2 down while the main ends stay where they are.
                this.ShadowLineStart.Offset(-2, 2);
                this.ShadowLineEnd.Offset(-2, 2);

                transparentBlueBrush.Dispose();

            }



            /// <summary>
            /// Releases the path and the pens; call it only after Calculate, because before that
            /// both pens are null and disposing them throws a NullReferenceException.
            /// </summary>
            public void FreeMemory()
            {
                this.circlepath.Dispose();
                this.ShadowLinePen.Dispose();
                this.ForeLinePen.Dispose();
            }

        }


        /// <summary>
        /// Redraws every stored connector directly onto the canvas, but only when the flyout is
        /// open, connector drawing is enabled and mapLinks is not empty. Points and pens are
        /// computed here from the live layouts rather than taken from Calculate's results.
        /// </summary>
        public static void Paint(Color LineForeColor, int LineThickness)
        {
            var traceAttributes = new[] { System.Tuple.Create("traceLevel", "1") };
            var traceNames = new[] { "LineForeColor", "LineThickness" };
            var traceValues = new object[] { LineForeColor, LineThickness };
            long entTimeTicks = 0;
            if (log.ShouldTrace("Paint(Color, Int32)", traceAttributes, traceNames, traceValues))
            {
                log.TraceEnter("Paint(Color, Int32)", traceAttributes, traceNames, traceValues);
                entTimeTicks = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            try
            {
                if (CalculationMappingManager.isFlyoutOpen() == true && CalculationMappingManager.drawConnectors() == true)
                {
                    if (mapLinks.Count != 0)
                    {
                        // Both canvas timers are stopped and the canvas is made fully transparent
                        // before it is resized and shown. Focus then goes back to the main form,
                        // and opacity returns to 0.8 only after drawing finishes.
                        canvas.GetFadeTimer().Stop();
                        canvas.GetTimer().Stop();
                        canvas.Opacity = 0;
                        canvas.ResizeMe();
                        canvas.Show();



                        ((System.Windows.Forms.Control)Program.MainTCForm).Focus();

                        // Drawing done through CreateGraphics is not kept by the window's own
                        // painting; this Graphics is flushed and disposed at the end of the block.
                        System.Drawing.Graphics g = canvas.CreateGraphics();
                        g.Clear(Color.White);


                        g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                        g.CompositingQuality = CompositingQuality.HighQuality;



                        // These caps are larger than Calculate's: an arrow of 4 by 4 and a circle
                        // of diameter 4. One pen pair serves every connector, and its caps are
                        // reassigned for each link.
                        System.Drawing.Drawing2D.AdjustableArrowCap bigArrow = new System.Drawing.Drawing2D.AdjustableArrowCap(4, 4, false);
                        System.Drawing.Drawing2D.GraphicsPath circlepath = new GraphicsPath();
                        circlepath.AddArc(-2, -2, 4, 4, 0, 360);
                        System.Drawing.Drawing2D.CustomLineCap circle = new System.Drawing.Drawing2D.CustomLineCap(null, circlepath);
                        circle.BaseCap = System.Drawing.Drawing2D.LineCap.Round;


                        // Colour and thickness come from the arguments; the shadow pen has the
                        // same thickness and is black.
                        System.Drawing.Pen pen = new System.Drawing.Pen(LineForeColor, LineThickness);
                        System.Drawing.Pen shadowPen = new System.Drawing.Pen(Color.Black, LineThickness);

                        SolidBrush transparentBlueBrush = new SolidBrush(Color.FromArgb(2, Color.Yellow));


                        foreach (MapLinkConnector mapLink in mapLinks)
                        {
                            if (mapLink.IsWorkbookCell == false)
                            {
                                pen.CustomStartCap = bigArrow;
                                pen.CustomEndCap = circle;

                                shadowPen.CustomStartCap = bigArrow;
                                shadowPen.CustomEndCap = circle;
                            }
                            else
                            {
                                pen.CustomStartCap = circle;
                                pen.CustomEndCap = bigArrow;

                                shadowPen.CustomStartCap = circle;
                                shadowPen.CustomEndCap = bigArrow;
                            }



                            // Both ends are computed again from the live layouts rather than read
                            // from MainLineStart and MainLineEnd, so a scrolled grid or cell moves
                            // the line.
                            Rectangle devxRowRectangle = ((DevExpress.XtraGrid.Views.Grid.ViewInfo.GridViewInfo)mapLink.devxGrid.FocusedView.GetViewInfo()).GetGridRowInfo(mapLink.devxGridViewRow).Bounds;

                            Point left_start;
                            Point left_end;

                            if (mapLink.IsWorkbookCell == false)
                            {
                                Rectangle calculationCellRectangle = mapLink.CalculationCell.DataGridView.GetCellDisplayRectangle(mapLink.CalculationCell.ColumnIndex, mapLink.CalculationCell.RowIndex, false);
                                left_start = mapLink.CalculationCell.DataGridView.PointToScreen(new System.Drawing.Point(calculationCellRectangle.Right, calculationCellRectangle.Top + (calculationCellRectangle.Height / 2)));
                            }
                            else
                            {
                                left_start = mapLink.StartPoint;
                            }


                            left_end = mapLink.devxGrid.PointToScreen(new Point(devxRowRectangle.Left, devxRowRectangle.Top + (devxRowRectangle.Height / 2)));


                            // A link is skipped if either end is (0, 0) or lies outside the canvas
                            // clip bounds; the ends are screen coordinates and are drawn onto the
                            // canvas surface as they are.
                            if (left_start != Point.Empty && left_end != Point.Empty)
                            {
                                if (g.ClipBounds.Contains(left_start) == true)
                                {
                                    if (g.ClipBounds.Contains(left_end) == true)
                                    {
                                        // For ends (400, 150) and (900, 300) the shifted ends are
                                        // (403, 150) and (895, 300), and the control points are
                                        // (903, 150) and (395, 300).
                                        left_start.Offset(3, 0);
                                        left_end.Offset(-5, 0);
                                        Point left_start_control_1 = new System.Drawing.Point(left_start.X + 500, left_start.Y);
                                        Point right_start_control_1 = new System.Drawing.Point(left_end.X - 500, left_end.Y);

                                        Point left_start_to_end_midPoint = new Point(left_end.X - 100, left_start_control_1.Y);
                                        Point left_end_to_start_midPoint = new Point(left_end.X - 100, right_start_control_1.Y);


                                        Point shadow_offset = new System.Drawing.Point(2, -2);


                                        // The shadow is drawn first along the unshifted curve;
                                        // every point then moves 2 right and 2 up, so in the
                                        // example the main curve runs from (405, 148) to (897,
                                        // 298).
                                        g.DrawBezier(shadowPen, left_start, left_start_control_1, right_start_control_1, left_end);
                                        left_start.Offset(shadow_offset);
                                        left_start_control_1.Offset(shadow_offset);
                                        right_start_control_1.Offset(shadow_offset);
                                        left_end.Offset(shadow_offset);
                                        left_start_to_end_midPoint.Offset(shadow_offset);
                                        left_end_to_start_midPoint.Offset(shadow_offset);



                                        g.DrawBezier(pen, left_start, left_start_control_1, right_start_control_1, left_end);
                                        // Each highlight box first gets a black outline shifted 2
                                        // left and 2 down, then an outline in the link colour. The
                                        // left box is also filled with yellow at alpha 2 out of
                                        // 255, which barely tints it.
                                        var shadow_left_rectangle = mapLink.left_rectangle;
                                        var shadow_right_rectangle = mapLink.right_rectangle;
                                        shadow_left_rectangle.Offset(-2, 2);
                                        shadow_right_rectangle.Offset(-2, 2);

                                        g.DrawRectangles(shadowPen, new Rectangle[] { shadow_left_rectangle, shadow_right_rectangle });

                                        g.DrawRectangles(pen, new Rectangle[] { mapLink.left_rectangle, mapLink.right_rectangle });

                                        g.FillRectangle(transparentBlueBrush, mapLink.left_rectangle);

                                    }
                                }
                            }
                        }

                        // The brush, pens and path are released only after the loop because every
                        // link shares them.
                        transparentBlueBrush.Dispose();

                        shadowPen.Dispose();
                        pen.Dispose();
                        circlepath.Dispose();

                        // Flush sends any pending drawing before the Graphics is released.
                        g.Flush();
                        g.Dispose();

                        // Opacity 0.8 makes the drawn lines visible, and the canvas's
                        // InitWaitTrigger flag is raised once drawing is complete.
                        canvas.Opacity = 0.8;
                        canvas.InitWaitTrigger = true;
                    }
                }
            }
            catch (System.Exception ex)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { ex };
                if (log.ShouldTrace("Paint(Color, Int32)", traceAttributes, exceptionNames, exceptionValues))
                {
                    log.TraceLeave("Paint(Color, Int32)", traceAttributes, entTimeTicks, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }

                throw;
            }

            if (log.ShouldTrace("Paint(Color, Int32)", traceAttributes, null, null))
            {
                log.TraceLeave("Paint(Color, Int32)", traceAttributes, entTimeTicks, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Removes and disposes each badge recorded by AddAdornerBadge between BeginUpdate and
        /// EndUpdate, so the manager applies the removals as one update. The list is emptied after
        /// the loop, because changing a list during foreach throws.
        /// </summary>
        private static void ClearAdorner()
        {
            var traceAttributes = new[] { System.Tuple.Create("traceLevel", "2") };
            long entTimeTicks = 0;
            if (log.ShouldTrace("ClearAdorner()", traceAttributes, null, null))
            {
                log.TraceEnter("ClearAdorner()", traceAttributes, null, null);
                entTimeTicks = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            try
            {
                adornerUI.BeginUpdate();
                foreach (var badge in LiveBadges)
                {
                    adornerUI.Elements.Remove(badge);
                    badge.Dispose();
                }

                LiveBadges.Clear();
                adornerUI.EndUpdate();
            }
            catch (System.Exception ex)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { ex };
                if (log.ShouldTrace("ClearAdorner()", traceAttributes, exceptionNames, exceptionValues))
                {
                    log.TraceLeave("ClearAdorner()", traceAttributes, entTimeTicks, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }

                throw;
            }

            if (log.ShouldTrace("ClearAdorner()", traceAttributes, null, null))
            {
                log.TraceLeave("ClearAdorner()", traceAttributes, entTimeTicks, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Clears every element from the adorner manager, including elements not tracked in
        /// LiveBadges. LiveBadges is left unchanged and still holds references to badges that are
        /// no longer in the manager.
        /// </summary>
        public static void AdornerRender()
        {
            var traceAttributes = new[] { System.Tuple.Create("traceLevel", "1") };
            long entTimeTicks = 0;
            if (log.ShouldTrace("AdornerRender()", traceAttributes, null, null))
            {
                log.TraceEnter("AdornerRender()", traceAttributes, null, null);
                entTimeTicks = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            try
            {
                adornerUI.Elements.Clear();

                foreach (var mapLink in mapLinks)
                {
                    var startBadge = new Badge();
                }
            }
            catch (System.Exception ex)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { ex };
                if (log.ShouldTrace("AdornerRender()", traceAttributes, exceptionNames, exceptionValues))
                {
                    log.TraceLeave("AdornerRender()", traceAttributes, entTimeTicks, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }

                throw;
            }

            if (log.ShouldTrace("AdornerRender()", traceAttributes, null, null))
            {
                log.TraceLeave("AdornerRender()", traceAttributes, entTimeTicks, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }
    }
}
