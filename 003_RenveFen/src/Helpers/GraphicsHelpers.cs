/*
 * Keeps a skin identifier in a static field that is loaded from the user settings and written back
 * to them, and provides WinForms painting helpers for a RedrawingDataGridView. Init must run
 * before GetSkinID reports the stored value, and SetSkinID writes the field and persists it at
 * once through SaveUserSettings. DrawRoundRecRidged builds its outline with RoundedRect,
 * AddFunctionsCells adds action button columns driven by each row's Row tag, and SkinCalulation
 * colours the grid cells that a CellHistoryRegister reports as gaps. Every static method wraps its
 * body in the same pattern: an optional entry trace, then a leave trace carrying either the result
 * or the exception, which is rethrown.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Utilities;
using RenveFen.Helpers.GridView;

using RenveFen.Tracer.Serilog.Adapters;
namespace RenveFen.Helpers
{
    /// <summary>
    /// Various helpers for drawing to the graphics context
    /// </summary>
    public static class GraphicsHelpers
    {
        /// <summary>
        /// Shared tracer for the methods below. Each call first asks ShouldTrace with the method
        /// signature, a trace level and the argument, result or exception names and values, and
        /// only then writes entry or leave records.
        /// </summary>
        private static LoggerAdapter GraphicsHelpersTracer = ((LoggerAdapter)(LogManagerAdapter.GetLogger(typeof(GraphicsHelpers))));

        /// <summary>
        /// Background for gap cells in SkinCalulation when the row has no registered cell, or when
        /// its Row tag holds no populated Annotation.
        /// </summary>
        private static Color InactiveCellColor = SystemColors.MenuBar;
        /// <summary>
        /// Background for gap cells whose row has a registered cell and a populated Annotation in
        /// its Row tag.
        /// </summary>
        private static Color ActiveCellColor = SystemColors.ControlLightLight;

        /// <summary>
        /// Cached skin identifier. It stays 0 until Init copies it from the user settings, and it
        /// is the value SaveUserSettings writes back.
        /// </summary>
        private static int SkinID = 0;

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public static void Init()
        {
            // Trace level 5 is used on every ShouldTrace call in this class. The array is rebuilt
            // before each later check rather than reused.
            System.Tuple<string, string>[] traceParams = { System.Tuple.Create("traceLevel", "5") };
            // Stays 0 when the entry is not traced, so the leave trace then receives 0 as its
            // start.
            long startTimestamp = 0;
            if (GraphicsHelpersTracer.ShouldTrace("Init()", traceParams, (string[])null, (object[])null))
            {
                GraphicsHelpersTracer.TraceEnter("Init()", traceParams, (string[])null, (object[])null);
                startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                // Reads the setting once. Later changes to CurrentSettings.SkinId are not seen by
                // GetSkinID until Init runs again.
                SkinID = RenveFenUserSettings.CurrentSettings.SkinId;
            }
            catch (System.Exception exception)
            {
                // The exception is handed to the tracer under the name $exception, and the leave
                // record is written before rethrowing.
                string[] exceptionNames = { "$exception" };
                object[] exceptionValues = { exception };
                traceParams = new[] { System.Tuple.Create("traceLevel", "5") };
                if (GraphicsHelpersTracer.ShouldTrace("Init()", traceParams, exceptionNames, exceptionValues))
                {
                    GraphicsHelpersTracer.TraceLeave("Init()", traceParams, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }

                // A bare throw keeps the original stack trace, so callers see the settings failure
                // itself.
                throw;
            }
            traceParams = new[] { System.Tuple.Create("traceLevel", "5") };
            if (GraphicsHelpersTracer.ShouldTrace("Init()", traceParams, (string[])null, (object[])null))
                GraphicsHelpersTracer.TraceLeave("Init()", traceParams, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), (string[])null, (object[])null);
        }

        /// <summary>
        /// Saves the user settings.
        /// </summary>
        public static void SaveUserSettings()
        {
            System.Tuple<string, string>[] traceParams = { System.Tuple.Create("traceLevel", "5") };
            long startTimestamp = 0;
            if (GraphicsHelpersTracer.ShouldTrace("SaveUserSettings()", traceParams, (string[])null, (object[])null))
            {
                GraphicsHelpersTracer.TraceEnter("SaveUserSettings()", traceParams, (string[])null, (object[])null);
                startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                // The field is copied into the settings object before SaveSettings, so the
                // persisted data contains the current skin.
                RenveFenUserSettings.CurrentSettings.SkinId = SkinID;
                RenveFenUserSettings.SaveSettings();
            }
            catch (System.Exception exception)
            {
                string[] exceptionNames = { "$exception" };
                object[] exceptionValues = { exception };
                traceParams = new[] { System.Tuple.Create("traceLevel", "5") };
                if (GraphicsHelpersTracer.ShouldTrace("SaveUserSettings()", traceParams, exceptionNames, exceptionValues))
                {
                    GraphicsHelpersTracer.TraceLeave("SaveUserSettings()", traceParams, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }

                throw;
            }
            traceParams = new[] { System.Tuple.Create("traceLevel", "5") };
            if (GraphicsHelpersTracer.ShouldTrace("SaveUserSettings()", traceParams, (string[])null, (object[])null))
                GraphicsHelpersTracer.TraceLeave("SaveUserSettings()", traceParams, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), (string[])null, (object[])null);
        }

        /// <summary>
        /// Gets the skin ID.
        /// </summary>
        /// <returns>System.Int32.</returns>
        public static int GetSkinID()
        {
            System.Tuple<string, string>[] traceParams = { System.Tuple.Create("traceLevel", "5") };
            long startTimestamp = 0;
            if (GraphicsHelpersTracer.ShouldTrace("GetSkinID()", traceParams, (string[])null, (object[])null))
            {
                GraphicsHelpersTracer.TraceEnter("GetSkinID()", traceParams, (string[])null, (object[])null);
                startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            int result;
            try
            {
                // Returns the cached field only and does not consult the settings.
                result = SkinID;
            }
            catch (System.Exception exception)
            {
                string[] exceptionNames = { "$exception" };
                object[] exceptionValues = { exception };
                traceParams = new[] { System.Tuple.Create("traceLevel", "5") };
                if (GraphicsHelpersTracer.ShouldTrace("GetSkinID()", traceParams, exceptionNames, exceptionValues))
                {
                    GraphicsHelpersTracer.TraceLeave("GetSkinID()", traceParams, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }

                throw;
            }
            // The result is passed to the tracer with a null name, whereas arguments carry their
            // parameter names.
            string[] returnNames = { null };
            object[] returnValues = { result };
            traceParams = new[] { System.Tuple.Create("traceLevel", "5") };
            if (GraphicsHelpersTracer.ShouldTrace("GetSkinID()", traceParams, returnNames, returnValues))
                GraphicsHelpersTracer.TraceLeave("GetSkinID()", traceParams, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), returnNames, returnValues);
            return result;
        }

        /// <summary>
        /// Sets the skin ID.
        /// </summary>
        /// <param name="ID">The skin ID.</param>
        public static void SetSkinID(int ID)
        {
            string[] argNames = { "ID" };
            object[] argValues = { ID };
            System.Tuple<string, string>[] traceParams = { System.Tuple.Create("traceLevel", "5") };
            long startTimestamp = 0;
            if (GraphicsHelpersTracer.ShouldTrace("SetSkinID(Int32)", traceParams, argNames, argValues))
            {
                GraphicsHelpersTracer.TraceEnter("SetSkinID(Int32)", traceParams, argNames, argValues);
                startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                // The field is assigned before saving. If SaveUserSettings throws, the in-memory
                // skin has already changed while the stored one may not have.
                SkinID = ID;
                SaveUserSettings();
            }
            catch (System.Exception exception)
            {
                string[] exceptionNames = { "$exception" };
                object[] exceptionValues = { exception };
                traceParams = new[] { System.Tuple.Create("traceLevel", "5") };
                if (GraphicsHelpersTracer.ShouldTrace("SetSkinID(Int32)", traceParams, exceptionNames, exceptionValues))
                {
                    GraphicsHelpersTracer.TraceLeave("SetSkinID(Int32)", traceParams, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }

                throw;
            }
            traceParams = new[] { System.Tuple.Create("traceLevel", "5") };
            if (GraphicsHelpersTracer.ShouldTrace("SetSkinID(Int32)", traceParams, (string[])null, (object[])null))
                GraphicsHelpersTracer.TraceLeave("SetSkinID(Int32)", traceParams, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), (string[])null, (object[])null);
        }

        /// <summary>
        /// Draws the round recridge.
        /// </summary>
        /// <param name="graphics">The graphics.</param>
        /// <param name="cellBounds">The cell bounds.</param>
        /// <param name="ThickColour">Color of the thick.</param>
        /// <param name="ThinColour">Color of the thin.</param>
        public static void DrawRoundRecRidged(Graphics graphics, Rectangle cellBounds, System.Drawing.Color ThickColour, System.Drawing.Color ThinColour)
        {
            string[] argNames = { "graphics", "cellBounds", "ThickColour", "ThinColour" };
            object[] argValues = { graphics, cellBounds, ThickColour, ThinColour };
            System.Tuple<string, string>[] traceParams = { System.Tuple.Create("traceLevel", "5") };
            long startTimestamp = 0;
            if (GraphicsHelpersTracer.ShouldTrace("DrawRoundRecRidged(Graphics, Rectangle, Color, Color)", traceParams, argNames, argValues))
            {
                GraphicsHelpersTracer.TraceEnter("DrawRoundRecRidged(Graphics, Rectangle, Color, Color)", traceParams, argNames, argValues);
                startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                Rectangle recBounds;

                // Antialiasing is set on the caller's Graphics and stays in effect after this
                // method returns.
                graphics.SmoothingMode = SmoothingMode.AntiAlias;

                // Rectangle is a struct, so recBounds is a copy and cellBounds is left unchanged.
                recBounds = cellBounds;
                recBounds.X = recBounds.X;
                recBounds.Y = recBounds.Y;
                // Shrinks the outline within the cell. For example, a 100×20 cell at (0,0) gives a
                // 98×19 rectangle, which ends 2 pixels short of the right edge and 1 pixel short
                // of the bottom.
                recBounds.Width -= 2;
                recBounds.Height -= 1;

                // The 4-pixel pen draws first and the 1-pixel pen then draws the same path, so the
                // thin line lies along the centre of the thick band. Reversing the order would
                // cover the thin line. With a height of 19, the radius of 5 is below the Height/2
                // limit of 9, so the corners use 10×10 arcs.
                graphics.DrawPath(new Pen(ThickColour, 4f), RoundedRect(recBounds, radius: 5));
                graphics.DrawPath(new Pen(ThinColour, 1f), RoundedRect(recBounds, radius: 5));
            }
            catch (System.Exception exception)
            {
                string[] exceptionNames = { "$exception" };
                object[] exceptionValues = { exception };
                traceParams = new[] { System.Tuple.Create("traceLevel", "5") };
                if (GraphicsHelpersTracer.ShouldTrace("DrawRoundRecRidged(Graphics, Rectangle, Color, Color)", traceParams, exceptionNames, exceptionValues))
                {
                    GraphicsHelpersTracer.TraceLeave("DrawRoundRecRidged(Graphics, Rectangle, Color, Color)", traceParams, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }

                throw;
            }
            traceParams = new[] { System.Tuple.Create("traceLevel", "5") };
            if (GraphicsHelpersTracer.ShouldTrace("DrawRoundRecRidged(Graphics, Rectangle, Color, Color)", traceParams, (string[])null, (object[])null))
                GraphicsHelpersTracer.TraceLeave("DrawRoundRecRidged(Graphics, Rectangle, Color, Color)", traceParams, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), (string[])null, (object[])null);
        }

        /// <summary>
        /// Adds the functions cells.
        /// </summary>
        /// <param name="gridView">The grid view.</param>
        public static void AddFunctionsCells(RedrawingDataGridView gridView)
        {
            string[] argNames = { "gridView" };
            object[] argValues = { gridView };
            System.Tuple<string, string>[] traceParams = { System.Tuple.Create("traceLevel", "5") };
            long startTimestamp = 0;
            if (GraphicsHelpersTracer.ShouldTrace("AddFunctionsCells(RedrawingDataGridView)", traceParams, argNames, argValues))
            {
                GraphicsHelpersTracer.TraceEnter("AddFunctionsCells(RedrawingDataGridView)", traceParams, argNames, argValues);
                startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                // The three columns are created and added before the row loop because the loop
                // looks cells up by these names. Left and top padding of 100 on a 20-pixel column
                // pushes the button area out of the cell, which serves as the hidden state; rows
                // that offer the action reset the padding to 0. Wherever a row sets no colour of
                // its own, the column's BackColor applies.
                DataGridViewButtonColumn _Add = new()
                {
                    Name = "_Add",
                    Text = "",
                    Frozen = true,
                    ValueType = typeof(string),
                    DisplayIndex = 0,
                    Width = 20,
                    DefaultCellStyle = new DataGridViewCellStyle
                    {
                        Padding = new Padding(100, 100, 0, 0),
                        BackColor = System.Drawing.Color.Black
                    },
                    HeaderText = ""
                };

                // Same hidden default as _Add, 15 pixels wide, with the Control back colour.
                DataGridViewButtonColumn _Up = new()
                {
                    Name = "_Up",
                    Text = "",
                    Frozen = true,
                    ValueType = typeof(string),
                    DisplayIndex = 1,
                    Width = 15,
                    DefaultCellStyle = new DataGridViewCellStyle
                    {
                        Padding = new Padding(100, 100, 0, 0),
                        BackColor = System.Drawing.SystemColors.Control
                    },
                    HeaderText = ""
                };

                // Same hidden default, 15 pixels wide, with ControlDark as its back colour.
                DataGridViewButtonColumn _Down = new()
                {
                    Name = "_Down",
                    Text = "",
                    Frozen = true,
                    ValueType = typeof(string),
                    DisplayIndex = 2,
                    Width = 15,
                    DefaultCellStyle = new DataGridViewCellStyle
                    {
                        Padding = new Padding(100, 100, 0, 0),
                        BackColor = System.Drawing.SystemColors.ControlDark
                    },
                    HeaderText = ""
                };

                gridView.Columns.Add(_Add);
                gridView.Columns.Add(_Up);
                gridView.Columns.Add(_Down);
                // Each flag turns true once any row shows the matching button. After the loop, the
                // flag decides whether that column is kept.
                bool flgAdd = false;
                bool flgUp = false;
                bool flgDown = false;
                foreach (DataGridViewRow row in gridView.Rows)
                {
                    // Rows without a tag get all three buttons hidden and a Control background.
                    if (row.Tag is null)
                    {
                        (row.Cells["_Add"] as DataGridViewButtonCell).Style.Padding = new Padding(100, 100, 0, 0);
                        (row.Cells["_Up"] as DataGridViewButtonCell).Style.Padding = new Padding(100, 100, 0, 0);
                        (row.Cells["_Down"] as DataGridViewButtonCell).Style.Padding = new Padding(100, 100, 0, 0);

                        (row.Cells["_Add"] as DataGridViewButtonCell).Style.BackColor = System.Drawing.SystemColors.Control;
                        (row.Cells["_Up"] as DataGridViewButtonCell).Style.BackColor = System.Drawing.SystemColors.Control;
                        (row.Cells["_Down"] as DataGridViewButtonCell).Style.BackColor = System.Drawing.SystemColors.Control;
                    }
                    else
                    {
                        // A non-null Tag must be a Row. Any other type makes this cast throw, and
                        // the exception is traced and rethrown.
                        Row rowTag = (Row)row.Tag;
                        // When a Row has no AddDelete entry, its _Add cell keeps the column
                        // defaults: hidden padding and no cell Tag.
                        if (rowTag.LocalData.ContainsKey("AddDelete"))
                        {
                            AddDelete ad = rowTag.LocalData["AddDelete"] as AddDelete;
                            // Delete takes precedence, because Add together with Delete falls to
                            // the next branch and the cell is tagged Delete. Both visible cases
                            // clear the padding to show the button, and the Tag string records
                            // which action the cell stands for.
                            if (ad.Add && !ad.Delete)
                            {
                                flgAdd = true;
                                (row.Cells["_Add"] as DataGridViewButtonCell).Tag = "Add";
                                (row.Cells["_Add"] as DataGridViewButtonCell).Style.Padding = new System.Windows.Forms.Padding(0, 0, 0, 0);
                            }
                            else if (ad.Delete)
                            {
                                flgAdd = true;
                                (row.Cells["_Add"] as DataGridViewButtonCell).Tag = "Delete";
                                (row.Cells["_Add"] as DataGridViewButtonCell).Style.Padding = new System.Windows.Forms.Padding(0, 0, 0, 0);
                            }
                            else
                            {
                                (row.Cells["_Add"] as DataGridViewButtonCell).Tag = "";
                                (row.Cells["_Add"] as DataGridViewButtonCell).Style.Padding = new Padding(100, 100, 0, 0);

                                (row.Cells["_Add"] as DataGridViewButtonCell).Style.BackColor = System.Drawing.SystemColors.Control;
                            }
                        }

                        // Up and Down are checked independently, so a row can show either button,
                        // both or neither.
                        if (rowTag.LocalData.ContainsKey("Move"))
                        {
                            Move move = rowTag.LocalData["Move"] as Move;
                            if (move.Up)
                            {
                                flgUp = true;

                                (row.Cells["_Up"] as DataGridViewButtonCell).Tag = "Up";
                                (row.Cells["_Up"] as DataGridViewButtonCell).Style.Padding = new Padding(0, 0, 0, 0);
                            }
                            else
                            {
                                (row.Cells["_Up"] as DataGridViewButtonCell).Tag = "";
                                (row.Cells["_Up"] as DataGridViewButtonCell).Style.Padding = new Padding(100, 100, 0, 0);

                                (row.Cells["_Up"] as DataGridViewButtonCell).Style.BackColor = System.Drawing.SystemColors.Control;
                            }
                            if (move.Down)
                            {
                                flgDown = true;

                                (row.Cells["_Down"] as DataGridViewButtonCell).Style.Padding = new Padding(0, 0, 0, 0);
                                (row.Cells["_Down"] as DataGridViewButtonCell).Tag = "Down";
                            }
                            else
                            {
                                (row.Cells["_Down"] as DataGridViewButtonCell).Style.Padding = new Padding(100, 100, 0, 0);
                                (row.Cells["_Down"] as DataGridViewButtonCell).Style.BackColor = System.Drawing.SystemColors.Control;
                                (row.Cells["_Down"] as DataGridViewButtonCell).Tag = "";
                            }
                        }
                    }
                }
                // Columns that no row uses are removed again. For example, if only one row has
                // Move.Up true and no row has AddDelete or Move.Down, only _Up remains.
                if (flgAdd == false)
                {
                    gridView.Columns.Remove(_Add);
                }
                if (flgUp == false)
                {
                    gridView.Columns.Remove(_Up);
                }
                if (flgDown == false)
                {
                    gridView.Columns.Remove(_Down);
                }
            }
            catch (System.Exception exception)
            {
                string[] exceptionNames = { "$exception" };
                object[] exceptionValues = { exception };
                traceParams = new[] { System.Tuple.Create("traceLevel", "5") };
                if (GraphicsHelpersTracer.ShouldTrace("AddFunctionsCells(RedrawingDataGridView)", traceParams, exceptionNames, exceptionValues))
                {
                    GraphicsHelpersTracer.TraceLeave("AddFunctionsCells(RedrawingDataGridView)", traceParams, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }

                throw;
            }
            traceParams = new[] { System.Tuple.Create("traceLevel", "5") };
            if (GraphicsHelpersTracer.ShouldTrace("AddFunctionsCells(RedrawingDataGridView)", traceParams, (string[])null, (object[])null))
                GraphicsHelpersTracer.TraceLeave("AddFunctionsCells(RedrawingDataGridView)", traceParams, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), (string[])null, (object[])null);
        }
        /// <summary>
        /// Remembers which grid coordinates have been filled with a data cell, and reports the
        /// unfilled positions of the enclosing rectangle as gaps.
        /// </summary>
        public class CellHistoryRegister
        {
            /// <summary>
            /// One record per coordinate. DataCell is -1 in the gap records made by GetGapCells.
            /// </summary>
            public class CellHistoryRegisterRecord
            {
                public int CellRow = -1;
                public int CellCol = -1;
                public int DataCell = -1;

                public CellHistoryRegisterRecord(int Row, int Col, int CellID)
                {
                    CellRow = Row;
                    CellCol = Col;
                    DataCell = CellID;
                }
            }
            /// <summary>
            /// Keyed by the (row, column) pair. KeyValuePair is a struct, so keys compare by value
            /// and a repeated coordinate finds the same entry.
            /// </summary>
            private Dictionary<KeyValuePair<int, int>, CellHistoryRegisterRecord> Cells = new Dictionary<KeyValuePair<int, int>, CellHistoryRegisterRecord>();

            /// <summary>
            /// Highest row and column passed to AddCell. They start at -1 so that an empty register
            /// yields no gaps.
            /// </summary>
            private int TopRow = -1;
            private int TopCol = -1;

            /// <summary>
            /// A second call with the same coordinate replaces the earlier record. Negative
            /// coordinates are stored but never raise TopRow or TopCol.
            /// </summary>
            public void AddCell(int Row, int Col, int cellID)
            {
                if (Row > this.TopRow) TopRow = Row;
                if (Col > this.TopCol) TopCol = Col;
                CellHistoryRegisterRecord chrr = new CellHistoryRegisterRecord(Row, Col, cellID);
                Cells[new KeyValuePair<int, int>(Row, Col)] = chrr;
            }
            private bool ContainsCell(int Row, int Col)
            {
                return Cells.ContainsKey(new KeyValuePair<int, int>(Row, Col));
            }

            /// <summary>
            /// Scans every stored entry, so the cost grows with the number of registered cells.
            /// </summary>
            public bool HasCellInRow(int Row)
            {
                foreach (KeyValuePair<KeyValuePair<int, int>, CellHistoryRegisterRecord> kvp in Cells)
                {
                    if (kvp.Key.Key == Row)
                    {
                        return true;
                    }
                }
                return false;
            }
            /// <summary>
            /// Walks every coordinate from (0,0) to (TopRow, TopCol), row by row, and returns those
            /// not registered. For example, after AddCell(0,0,…) and AddCell(1,2,…) the area is
            /// 2×3, so the gaps are (0,1), (0,2), (1,0) and (1,1).
            /// </summary>
            public List<GraphicsHelpers.CellHistoryRegister.CellHistoryRegisterRecord> GetGapCells()
            {
                List<GraphicsHelpers.CellHistoryRegister.CellHistoryRegisterRecord> list = new List<GraphicsHelpers.CellHistoryRegister.CellHistoryRegisterRecord>();
                for (int i = 0; i <= this.TopRow; i++)
                {
                    for (int j = 0; j <= this.TopCol; j++)
                    {
                        if (!ContainsCell(i, j))
                        {
                            GraphicsHelpers.CellHistoryRegister.CellHistoryRegisterRecord chrr = new CellHistoryRegisterRecord(i, j, -1);
                            list.Add(chrr);
                        }
                    }
                }
                return list;
            }

            /// <summary>
            /// Copies the stored records in the dictionary's enumeration order, which is not sorted
            /// by coordinate.
            /// </summary>
            public List<GraphicsHelpers.CellHistoryRegister.CellHistoryRegisterRecord> GetCells()
            {
                List<GraphicsHelpers.CellHistoryRegister.CellHistoryRegisterRecord> list = new List<GraphicsHelpers.CellHistoryRegister.CellHistoryRegisterRecord>();
                foreach (KeyValuePair<KeyValuePair<int, int>, GraphicsHelpers.CellHistoryRegister.CellHistoryRegisterRecord> kvp in this.Cells)
                {
                    list.Add(kvp.Value);
                }
                return list;
            }
        }
        /// <summary>
        /// Sets the background of every gap cell the register reports. Registered cells are not
        /// touched.
        /// </summary>
        public static void SkinCalulation(GraphicsHelpers.CellHistoryRegister historyRegister, RedrawingDataGridView gridView)
        {
            string[] argNames = { "historyRegister", "gridView" };
            object[] argValues = { historyRegister, gridView };
            System.Tuple<string, string>[] traceParams = { System.Tuple.Create("traceLevel", "5") };
            long startTimestamp = 0;
            if (GraphicsHelpersTracer.ShouldTrace("SkinCalulation(CellHistoryRegister, RedrawingDataGridView)", traceParams, argNames, argValues))
            {
                GraphicsHelpersTracer.TraceEnter("SkinCalulation(CellHistoryRegister, RedrawingDataGridView)", traceParams, argNames, argValues);
                startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                foreach (GraphicsHelpers.CellHistoryRegister.CellHistoryRegisterRecord chrr in historyRegister.GetGapCells())
                {
                    // A gap in a row with no registered cell at all is dimmed without looking at
                    // the row's tag.
                    if (!historyRegister.HasCellInRow(chrr.CellRow))
                    {
                        // Coordinates come from the register, so a row or column beyond the grid's
                        // size throws here.
                        gridView.Rows[chrr.CellRow].Cells[chrr.CellCol].Style.BackColor = InactiveCellColor;
                        continue;
                    }
                    // Untagged rows keep whatever background the gap cell already has.
                    if (gridView.Rows[chrr.CellRow].Tag is null) continue;
                    Row rowTag = (Row)gridView.Rows[chrr.CellRow].Tag;
                    if (rowTag.LocalData.ContainsKey("Annotation"))
                    {
                        Annotation annotation = rowTag.LocalData["Annotation"] as Annotation;
                        // The null check also covers an Annotation entry of another type, which
                        // the as cast turns into null.
                        if (annotation is not null && annotation.IsPopulated)
                        {
                            gridView.Rows[chrr.CellRow].Cells[chrr.CellCol].Style.BackColor = ActiveCellColor;
                        }
                        else
                        {
                            gridView.Rows[chrr.CellRow].Cells[chrr.CellCol].Style.BackColor = InactiveCellColor;
                        }
                    }
                    else
                    {
                        gridView.Rows[chrr.CellRow].Cells[chrr.CellCol].Style.BackColor = InactiveCellColor;
                    }
                }
            }
            catch (System.Exception exception)
            {
                string[] exceptionNames = { "$exception" };
                object[] exceptionValues = { exception };
                traceParams = new[] { System.Tuple.Create("traceLevel", "5") };
                if (GraphicsHelpersTracer.ShouldTrace("SkinCalulation(CellHistoryRegister, RedrawingDataGridView)", traceParams, exceptionNames, exceptionValues))
                {
                    GraphicsHelpersTracer.TraceLeave("SkinCalulation(CellHistoryRegister, RedrawingDataGridView)", traceParams, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }

                throw;
            }
            traceParams = new[] { System.Tuple.Create("traceLevel", "5") };
            if (GraphicsHelpersTracer.ShouldTrace("SkinCalulation(CellHistoryRegister, RedrawingDataGridView)", traceParams, (string[])null, (object[])null))
                GraphicsHelpersTracer.TraceLeave("SkinCalulation(CellHistoryRegister, RedrawingDataGridView)", traceParams, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), (string[])null, (object[])null);
        }
        /// <summary>
        /// Builds a closed outline with quarter-circle corners. The caller owns the returned
        /// GraphicsPath.
        /// </summary>
        public static GraphicsPath RoundedRect(Rectangle bounds, int radius)
        {
            string[] argNames = { "bounds", "radius" };
            object[] argValues = { bounds, radius };
            System.Tuple<string, string>[] traceParams = { System.Tuple.Create("traceLevel", "5") };
            long startTimestamp = 0;
            if (GraphicsHelpersTracer.ShouldTrace("RoundedRect(Rectangle, Int32)", traceParams, argNames, argValues))
            {
                GraphicsHelpersTracer.TraceEnter("RoundedRect(Rectangle, Int32)", traceParams, argNames, argValues);
                startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            GraphicsPath result;
            try
            {
                // Despite its name, this holds the corner radius, clamped to half the height, and
                // diameter2 is the side of the arc square. For example, radius 12 on a rectangle
                // 19 pixels high clamps to 9 and gives 18×18 arcs. Only the height is used for
                // clamping, not the width.
                var diameter = radius;
                if (diameter > bounds.Height / 2)
                {
                    diameter = bounds.Height / 2;
                }
                var diameter2 = diameter * 2;
                var size = new Size(diameter2, diameter2);
                var arc = new Rectangle(bounds.Location, size);
                var path = new GraphicsPath();
                // A radius of 0 gives a plain rectangle. The test uses the unclamped radius.
                if (radius == 0)
                {
                    path.AddRectangle(bounds);
                    result = path;
                }
                else
                {
                    // top left arc
                    path.AddArc(arc, 180, 90);

                    // top right arc
                    arc.X = bounds.Right - diameter2;
                    // Only X has moved, so the arc square now sits in the top-right corner. AddArc
                    // joins each arc to the previous one with a straight line, which draws the
                    // edges between the corners.
                    path.AddArc(arc, 270, 90);

                    // bottom right arc
                    arc.Y = bounds.Bottom - diameter2;
                    // Moving Y while X stays at the right places the square in the bottom-right
                    // corner.
                    path.AddArc(arc, 0, 90);

                    // bottom left arc 
                    arc.X = bounds.Left;
                    // GDI+ angles run clockwise from the positive x-axis, so start angles of 180,
                    // 270, 0 and 90 trace the corners in order around the rectangle.
                    path.AddArc(arc, 90, 90);

                    // Adds the left edge as a line from the end of the bottom-left arc back to the
                    // start of the top-left arc.
                    path.CloseFigure();

                    result = path;
                }
            }
            catch (System.Exception exception)
            {
                string[] exceptionNames = { "$exception" };
                object[] exceptionValues = { exception };
                traceParams = new[] { System.Tuple.Create("traceLevel", "5") };
                if (GraphicsHelpersTracer.ShouldTrace("RoundedRect(Rectangle, Int32)", traceParams, exceptionNames, exceptionValues))
                {
                    GraphicsHelpersTracer.TraceLeave("RoundedRect(Rectangle, Int32)", traceParams, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }

                throw;
            }
            string[] returnNames = { null };
            object[] returnValues = { result };
            traceParams = new[] { System.Tuple.Create("traceLevel", "5") };
            if (GraphicsHelpersTracer.ShouldTrace("RoundedRect(Rectangle, Int32)", traceParams, returnNames, returnValues))
                GraphicsHelpersTracer.TraceLeave("RoundedRect(Rectangle, Int32)", traceParams, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), returnNames, returnValues);
            return result;
        }
    }
}
