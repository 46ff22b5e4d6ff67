// Stand-in for SourceGrid (not served by any registry here): a scrolling, owner-drawn cell grid with fixed rows and
// columns, cell spans, selection, focus and per-cell controllers, written from the RenveFen client's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SourceGrid.Cells;
using SourceGrid.Cells.Controllers;

namespace SourceGrid
{
    /// <summary>A row/column pair. Empty is (-1, -1).</summary>
    public struct Position : IEquatable<Position>
    {
        public Position(int row, int column)
        {
            Row = row;
            Column = column;
        }

        public int Row { get; }
        public int Column { get; }

        public static readonly Position Empty = new Position(-1, -1);

        public bool IsEmpty() => Row < 0 || Column < 0;

        public bool Equals(Position other) => Row == other.Row && Column == other.Column;
        public override bool Equals(object obj) => obj is Position other && Equals(other);
        public override int GetHashCode() => (Row * 397) ^ Column;
        public static bool operator ==(Position a, Position b) => a.Equals(b);
        public static bool operator !=(Position a, Position b) => !a.Equals(b);
        public override string ToString() => $"({Row}, {Column})";
    }

    /// <summary>A rectangular block of cells, Start and End inclusive.</summary>
    public struct Range
    {
        public Range(Position start, Position end)
        {
            Start = new Position(Math.Min(start.Row, end.Row), Math.Min(start.Column, end.Column));
            End = new Position(Math.Max(start.Row, end.Row), Math.Max(start.Column, end.Column));
        }

        public Range(int startRow, int startColumn, int endRow, int endColumn)
            : this(new Position(startRow, startColumn), new Position(endRow, endColumn)) { }

        public Position Start { get; }
        public Position End { get; }

        public bool Contains(Position position) =>
            position.Row >= Start.Row && position.Row <= End.Row && position.Column >= Start.Column && position.Column <= End.Column;
    }

    /// <summary>A set of ranges (the selection, or the part of it that changed).</summary>
    public class RangeRegion : IEnumerable<Range>
    {
        private readonly List<Range> _ranges = new List<Range>();

        public RangeRegion() { }

        public RangeRegion(Range range)
        {
            _ranges.Add(range);
        }

        public bool IsEmpty() => _ranges.Count == 0;

        public bool Contains(Position position) => _ranges.Any(r => r.Contains(position));

        internal void Add(Range range) => _ranges.Add(range);

        public IEnumerator<Range> GetEnumerator() => _ranges.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class RangeRegionChangedEventArgs : EventArgs
    {
        public RangeRegionChangedEventArgs(RangeRegion addedRange, RangeRegion removedRange)
        {
            AddedRange = addedRange;
            RemovedRange = removedRange;
        }

        public RangeRegion AddedRange { get; }
        public RangeRegion RemovedRange { get; }
    }

    public delegate void RangeRegionChangedEventHandler(object sender, RangeRegionChangedEventArgs e);

    /// <summary>A cell of a grid with its position: the sender of controller calls.</summary>
    public class CellContext
    {
        public CellContext(GridVirtual grid, Position position, ICellVirtual cell)
        {
            Grid = grid;
            Position = position;
            Cell = cell;
        }

        public GridVirtual Grid { get; }
        public Position Position { get; }
        public ICellVirtual Cell { get; }
        public string DisplayText => Cell?.DisplayText ?? string.Empty;
    }

    public enum GridSelectionMode { Cell, Row, Column }

    public enum CellOptimizeMode { None, ForRows, ForColumns, Both }

    public class RangePaintEventArgs : EventArgs
    {
        public RangePaintEventArgs(GridVirtual grid, Graphics graphics, Range drawingRange)
        {
            Grid = grid;
            Graphics = graphics;
            DrawingRange = drawingRange;
        }

        public GridVirtual Grid { get; }
        public Graphics Graphics { get; }
        public Range DrawingRange { get; }
    }

    public delegate void RangePaintEventHandler(GridVirtual sender, RangePaintEventArgs e);

    public class RowInfo
    {
        private int _height = 20;
        internal RowInfo(Grid grid, int index) { Grid = grid; Index = index; }
        public Grid Grid { get; }
        public int Index { get; internal set; }
        public int Height { get => _height; set { _height = Math.Max(0, value); Grid.LayoutChanged(); } }
        public bool Visible { get; set; } = true;
        public object Tag { get; set; }
        internal int DisplayHeight => Visible ? Height : 0;
    }

    public class ColumnInfo
    {
        private int _width = 80;
        private bool _visible = true;
        internal ColumnInfo(Grid grid, int index) { Grid = grid; Index = index; }
        public Grid Grid { get; }
        public int Index { get; internal set; }
        public int MinimalWidth { get; set; }
        public int MaximalWidth { get; set; } = int.MaxValue;
        public int Width
        {
            get => _width;
            set { _width = Math.Max(0, Math.Max(Math.Min(value, MaximalWidth), value == 0 ? 0 : MinimalWidth)); Grid.LayoutChanged(); }
        }
        public bool Visible { get => _visible; set { _visible = value; Grid.LayoutChanged(); } }
        public object Tag { get; set; }
        internal int DisplayWidth => Visible ? Math.Max(Width, Width == 0 ? 0 : MinimalWidth) : 0;
    }

    public class RowInfoCollection : IEnumerable<RowInfo>
    {
        private readonly Grid _grid;
        internal readonly List<RowInfo> Items = new List<RowInfo>();
        internal RowInfoCollection(Grid grid) { _grid = grid; }
        public int Count => Items.Count;
        public RowInfo this[int index] => Items[index];
        public void Clear() => _grid.Redim(0, _grid.ColumnsCount);
        public IEnumerator<RowInfo> GetEnumerator() => Items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ColumnInfoCollection : IEnumerable<ColumnInfo>
    {
        private readonly Grid _grid;
        internal readonly List<ColumnInfo> Items = new List<ColumnInfo>();
        internal ColumnInfoCollection(Grid grid) { _grid = grid; }
        public int Count => Items.Count;
        public ColumnInfo this[int index] => Items[index];
        public void Clear() => _grid.Redim(_grid.RowsCount, 0);
        public IEnumerator<ColumnInfo> GetEnumerator() => Items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>The selected ranges and the focused cell of a grid.</summary>
    public class SelectionBase
    {
        private readonly Grid _grid;
        private RangeRegion _region = new RangeRegion();

        internal SelectionBase(Grid grid) { _grid = grid; }

        public event RangeRegionChangedEventHandler SelectionChanged;

        public Position ActivePosition { get; private set; } = Position.Empty;

        public bool IsEmpty() => _region.IsEmpty();

        public bool IsSelectedCell(Position position) => _region.Contains(position);

        public RangeRegion GetSelectionRegion() => _region;

        /// <summary>Selects (or unselects) the cell at position, as the block its spans cover.</summary>
        public void SelectCell(Position position, bool select)
        {
            if (!_grid.IsValid(position))
                return;
            var range = _grid.RangeOf(position);
            if (select)
            {
                if (_region.Contains(position))
                    return;
                _region.Add(range);
                _grid.Invalidate();
                SelectionChanged?.Invoke(_grid, new RangeRegionChangedEventArgs(new RangeRegion(range), null));
            }
            else if (_region.Contains(position))
            {
                var kept = new RangeRegion();
                foreach (var r in _region.Where(r => !r.Contains(position)))
                    kept.Add(r);
                _region = kept;
                _grid.Invalidate();
                SelectionChanged?.Invoke(_grid, new RangeRegionChangedEventArgs(null, new RangeRegion(range)));
            }
        }

        /// <summary>Clears the selection; mayInvalidate=false still clears, the grid repaints on its next paint.</summary>
        public void ResetSelection(bool mayInvalidate)
        {
            if (_region.IsEmpty())
                return;
            var removed = _region;
            _region = new RangeRegion();
            // mayInvalidate is not read, so the grid is repainted even when it is false;
            // SourceGrid skips the repaint in that case.
            _grid.Invalidate();
            SelectionChanged?.Invoke(_grid, new RangeRegionChangedEventArgs(null, removed));
        }

        /// <summary>Moves the focus to position (focus left/entered go to the cells' controllers).</summary>
        public bool Focus(Position position, bool resetSelection)
        {
            if (resetSelection)
                ResetSelection(false);
            if (ActivePosition == position)
                return true;
            var old = ActivePosition;
            ActivePosition = position;
            if (_grid.IsValid(old))
                _grid.RaiseController(old, (c, ctx) => c.OnFocusLeft(ctx, EventArgs.Empty));
            if (_grid.IsValid(position))
            {
                _grid.RaiseController(position, (c, ctx) => c.OnFocusEntered(ctx, EventArgs.Empty));
                if (!_grid.Focused && _grid.CanFocus)
                    _grid.Focus();
            }
            return true;
        }
    }

    /// <summary>The drawing and scrolling part of the grid.</summary>
    public abstract class GridVirtual : UserControl
    {
        public event RangePaintEventHandler RangePaint;

        public GridVirtual()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
            AutoScroll = true;
        }

        public bool EnableSort { get; set; }
        public CellOptimizeMode OptimizeMode { get; set; }
        /// <summary>
        /// This stub only stores SelectionMode: a click still selects just the clicked cell's
        /// block, while SourceGrid selects the whole row or column in Row or Column mode.
        /// </summary>
        public GridSelectionMode SelectionMode { get; set; }
        public bool AllowOverlappingCells { get; set; }
        public string ToolTipText { get; set; }
        /// <summary>Whether the vertical / horizontal scroll bar is shown (the content is taller / wider than the grid).</summary>
        public bool VScrollBarVisible => VerticalScroll.Visible;
        public bool HScrollBarVisible => HorizontalScroll.Visible;

        protected void OnRangePaint(RangePaintEventArgs e) => RangePaint?.Invoke(this, e);
    }

    public class Grid : GridVirtual
    {
        private ICell[,] _cells = new ICell[0, 0];
        private int _fixedRows;
        private int _fixedColumns;
        private readonly ToolTip _toolTip = new ToolTip();
        private Position _mouseCell = Position.Empty;

        public Grid()
        {
            Rows = new RowInfoCollection(this);
            Columns = new ColumnInfoCollection(this);
            Selection = new SelectionBase(this);
        }

        public RowInfoCollection Rows { get; }
        public ColumnInfoCollection Columns { get; }
        public SelectionBase Selection { get; }

        public int RowsCount => Rows.Count;
        public int ColumnsCount => Columns.Count;

        public int FixedRows { get => _fixedRows; set { _fixedRows = Math.Max(0, value); LayoutChanged(); } }
        public int FixedColumns { get => _fixedColumns; set { _fixedColumns = Math.Max(0, value); LayoutChanged(); } }

        /// <summary>The cell under the mouse, or Position.Empty.</summary>
        public Position MouseCellPosition => _mouseCell;

        /// <summary>Resizes the grid to rows x columns, keeping the cells that still fit.</summary>
        public void Redim(int rows, int columns)
        {
            rows = Math.Max(0, rows);
            columns = Math.Max(0, columns);
            var cells = new ICell[rows, columns];
            for (var r = 0; r < Math.Min(rows, _cells.GetLength(0)); r++)
                for (var c = 0; c < Math.Min(columns, _cells.GetLength(1)); c++)
                    cells[r, c] = _cells[r, c];
            for (var r = 0; r < _cells.GetLength(0); r++)
                for (var c = 0; c < _cells.GetLength(1); c++)
                    if (r >= rows || c >= columns)
                        _cells[r, c]?.UnBindToGrid();
            _cells = cells;
            _spansValid = false;
            while (Rows.Items.Count > rows) Rows.Items.RemoveAt(Rows.Items.Count - 1);
            while (Rows.Items.Count < rows) Rows.Items.Add(new RowInfo(this, Rows.Items.Count));
            while (Columns.Items.Count > columns) Columns.Items.RemoveAt(Columns.Items.Count - 1);
            while (Columns.Items.Count < columns) Columns.Items.Add(new ColumnInfo(this, Columns.Items.Count));
            Selection.ResetSelection(false);
            _mouseCell = Position.Empty;
            LayoutChanged();
        }

        public ICell this[int row, int column]
        {
            get => IsValid(new Position(row, column)) ? _cells[row, column] : null;
            set
            {
                var old = _cells[row, column];
                old?.UnBindToGrid();
                _cells[row, column] = value;
                value?.BindToGrid(this, new Position(row, column));
                SpansChanged();
            }
        }

        public ICell this[Position position] => this[position.Row, position.Column];

        public ICell GetCell(int row, int column) => this[row, column];

        public ICell GetCell(Position position) => this[position];

        internal bool IsValid(Position position) =>
            position.Row >= 0 && position.Column >= 0 && position.Row < RowsCount && position.Column < ColumnsCount;

        /// <summary>The block covered by the cell at (or spanning over) position.</summary>
        internal Range RangeOf(Position position)
        {
            var owner = OwnerOf(position);
            var cell = this[owner];
            var rowSpan = cell?.RowSpan ?? 1;
            var columnSpan = cell?.ColumnSpan ?? 1;
            return new Range(owner, new Position(Math.Min(RowsCount - 1, owner.Row + rowSpan - 1), Math.Min(ColumnsCount - 1, owner.Column + columnSpan - 1)));
        }

        private int _maxRowSpan = 1;
        private int _maxColumnSpan = 1;
        private bool _spansValid;

        /// <summary>A cell was placed or a span changed: the span limits are worked out again on next use.</summary>
        internal void SpansChanged()
        {
            _spansValid = false;
            Invalidate();
        }

        private void EnsureSpans()
        {
            if (_spansValid)
                return;
            _maxRowSpan = 1;
            _maxColumnSpan = 1;
            foreach (var cell in _cells)
            {
                if (cell == null) continue;
                _maxRowSpan = Math.Max(_maxRowSpan, cell.RowSpan);
                _maxColumnSpan = Math.Max(_maxColumnSpan, cell.ColumnSpan);
            }
            _spansValid = true;
        }

        /// <summary>
        /// The position of the cell drawn at position: a cell above or to the left whose span covers it (the top-left
        /// most one wins), else the position itself.
        /// </summary>
        internal Position OwnerOf(Position position)
        {
            if (!IsValid(position))
                return position;
            EnsureSpans();
            for (var r = Math.Max(0, position.Row - _maxRowSpan + 1); r <= position.Row; r++)
                for (var c = Math.Max(0, position.Column - _maxColumnSpan + 1); c <= position.Column; c++)
                {
                    var cell = _cells[r, c];
                    if (cell == null)
                        continue;
                    if (r + cell.RowSpan - 1 >= position.Row && c + cell.ColumnSpan - 1 >= position.Column)
                        return new Position(r, c);
                }
            return position;
        }

        internal void LayoutChanged()
        {
            var width = Columns.Items.Sum(c => c.DisplayWidth);
            var height = Rows.Items.Sum(r => r.DisplayHeight);
            AutoScrollMinSize = new Size(width, height);
            Invalidate();
        }

        private int FixedWidth => Columns.Items.Take(FixedColumns).Sum(c => c.DisplayWidth);
        private int FixedHeight => Rows.Items.Take(FixedRows).Sum(r => r.DisplayHeight);

        private int ColumnLeft(int column)
        {
            var x = Columns.Items.Take(column).Sum(c => c.DisplayWidth);
            return column < FixedColumns ? x : x + AutoScrollPosition.X;
        }

        private int RowTop(int row)
        {
            var y = Rows.Items.Take(row).Sum(r => r.DisplayHeight);
            return row < FixedRows ? y : y + AutoScrollPosition.Y;
        }

        /// <summary>The client rectangle of the cell at position (its whole span).</summary>
        public Rectangle PositionToRectangle(Position position)
        {
            if (!IsValid(position))
                return Rectangle.Empty;
            var range = RangeOf(position);
            var left = ColumnLeft(range.Start.Column);
            var top = RowTop(range.Start.Row);
            var width = 0;
            for (var c = range.Start.Column; c <= range.End.Column; c++) width += Columns[c].DisplayWidth;
            var height = 0;
            for (var r = range.Start.Row; r <= range.End.Row; r++) height += Rows[r].DisplayHeight;
            return new Rectangle(left, top, width, height);
        }

        /// <summary>The cell at a client point, or Position.Empty.</summary>
        public Position PositionAtPoint(Point point)
        {
            int row = -1, column = -1;
            for (var r = 0; r < RowsCount; r++)
            {
                var top = RowTop(r);
                if (r >= FixedRows && top < FixedHeight) continue;
                if (point.Y >= top && point.Y < top + Rows[r].DisplayHeight) { row = r; break; }
            }
            for (var c = 0; c < ColumnsCount; c++)
            {
                var left = ColumnLeft(c);
                if (c >= FixedColumns && left < FixedWidth) continue;
                if (point.X >= left && point.X < left + Columns[c].DisplayWidth) { column = c; break; }
            }
            return row < 0 || column < 0 ? Position.Empty : OwnerOf(new Position(row, column));
        }

        /// <summary>Scrolls so the cell at position is visible (outside the fixed rows and columns).</summary>
        public bool ShowCell(Position position, bool ignorePartial)
        {
            if (!IsValid(position))
                return false;
            var rect = PositionToRectangle(position);
            var scroll = new Point(-AutoScrollPosition.X, -AutoScrollPosition.Y);
            if (position.Column >= FixedColumns)
            {
                if (rect.Left < FixedWidth) scroll.X -= FixedWidth - rect.Left;
                else if (rect.Right > ClientSize.Width) scroll.X += Math.Min(rect.Right - ClientSize.Width, rect.Left - FixedWidth);
            }
            if (position.Row >= FixedRows)
            {
                if (rect.Top < FixedHeight) scroll.Y -= FixedHeight - rect.Top;
                else if (rect.Bottom > ClientSize.Height) scroll.Y += Math.Min(rect.Bottom - ClientSize.Height, rect.Top - FixedHeight);
            }
            AutoScrollPosition = new Point(Math.Max(0, scroll.X), Math.Max(0, scroll.Y));
            Invalidate();
            return true;
        }

        /// <summary>Scrolls one scrollable column to the right.</summary>
        public void CustomScrollLineRight() => ScrollColumns(1);

        /// <summary>Scrolls one scrollable column to the left.</summary>
        public void CustomScrollLineLeft() => ScrollColumns(-1);

        private void ScrollColumns(int step)
        {
            var offset = -AutoScrollPosition.X;
            var x = 0;
            var widths = Columns.Items.Skip(FixedColumns).Select(c => c.DisplayWidth).Where(w => w > 0).ToList();
            var index = 0;
            while (index < widths.Count && x + widths[index] <= offset) { x += widths[index]; index++; }
            index = Math.Max(0, Math.Min(widths.Count - 1, index + step));
            var target = widths.Take(index).Sum();
            AutoScrollPosition = new Point(target, -AutoScrollPosition.Y);
            Invalidate();
        }

        public void InvalidateCell(Position position)
        {
            if (IsValid(position))
                Invalidate(PositionToRectangle(position));
        }

        /// <summary>
        /// The cell argument is ignored and the whole control is repainted, unlike SourceGrid,
        /// which repaints only that cell's area.
        /// </summary>
        internal void InvalidateCell(ICell cell)
        {
            Invalidate();
        }

        internal void RaiseController(Position position, Action<IController, CellContext> action)
        {
            var owner = OwnerOf(position);
            var cell = this[owner];
            if (cell == null)
                return;
            var context = new CellContext(this, owner, cell);
            foreach (var controller in cell.Controllers.ToList())
                action(controller, context);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var g = e.Graphics;
            // Scrollable cells first, then the fixed columns, fixed rows and their corner on top.
            PaintArea(g, FixedRows, RowsCount, FixedColumns, ColumnsCount);
            PaintArea(g, FixedRows, RowsCount, 0, FixedColumns);
            PaintArea(g, 0, FixedRows, FixedColumns, ColumnsCount);
            PaintArea(g, 0, FixedRows, 0, FixedColumns);
            if (RowsCount > 0 && ColumnsCount > 0)
                OnRangePaint(new RangePaintEventArgs(this, g, new Range(0, 0, RowsCount - 1, ColumnsCount - 1)));
        }

        private void PaintArea(Graphics g, int rowFrom, int rowTo, int columnFrom, int columnTo)
        {
            if (rowFrom >= rowTo || columnFrom >= columnTo)
                return;
            var clipLeft = columnFrom >= FixedColumns ? FixedWidth : 0;
            var clipTop = rowFrom >= FixedRows ? FixedHeight : 0;
            var state = g.Save();
            g.SetClip(new Rectangle(clipLeft, clipTop, Math.Max(0, ClientSize.Width - clipLeft), Math.Max(0, ClientSize.Height - clipTop)));
            var painted = new HashSet<Position>();
            for (var r = rowFrom; r < rowTo; r++)
            {
                if (Rows[r].DisplayHeight == 0) continue;
                var top = RowTop(r);
                if (top > ClientSize.Height) break;
                if (top + Rows[r].DisplayHeight < clipTop) continue;
                for (var c = columnFrom; c < columnTo; c++)
                {
                    if (Columns[c].DisplayWidth == 0) continue;
                    var left = ColumnLeft(c);
                    if (left > ClientSize.Width) break;
                    if (left + Columns[c].DisplayWidth < clipLeft) continue;
                    var owner = OwnerOf(new Position(r, c));
                    if (!painted.Add(owner)) continue;
                    var cell = this[owner];
                    if (cell == null) continue;
                    var rect = PositionToRectangle(owner);
                    cell.View.DrawCell(g, rect, cell, Selection.IsSelectedCell(owner));
                    if (Selection.ActivePosition == owner && Focused)
                        ControlPaint.DrawFocusRectangle(g, Rectangle.Inflate(rect, -1, -1));
                }
            }
            g.Restore(state);
        }

        protected override void OnScroll(ScrollEventArgs se)
        {
            base.OnScroll(se);
            Invalidate();
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            Invalidate();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            var position = PositionAtPoint(e.Location);
            if (position == _mouseCell)
                return;
            var old = _mouseCell;
            _mouseCell = position;
            if (IsValid(old))
                RaiseController(old, (c, ctx) => c.OnMouseLeave(ctx, EventArgs.Empty));
            if (IsValid(position))
            {
                RaiseController(position, (c, ctx) => c.OnMouseEnter(ctx, EventArgs.Empty));
                var text = this[position]?.ToolTipText;
                _toolTip.SetToolTip(this, string.IsNullOrEmpty(text) ? ToolTipText : text);
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            if (IsValid(_mouseCell))
                RaiseController(_mouseCell, (c, ctx) => c.OnMouseLeave(ctx, EventArgs.Empty));
            _mouseCell = Position.Empty;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            var position = PositionAtPoint(e.Location);
            _mouseCell = position;
            if (IsValid(position))
            {
                Selection.Focus(position, true);
                Selection.SelectCell(position, true);
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            var position = PositionAtPoint(e.Location);
            if (IsValid(position))
                RaiseController(position, (c, ctx) => c.OnClick(ctx, e));
            base.OnMouseClick(e);
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            var position = PositionAtPoint(e.Location);
            if (IsValid(position))
                RaiseController(position, (c, ctx) => c.OnDoubleClick(ctx, e));
            base.OnMouseDoubleClick(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _toolTip.Dispose();
            base.Dispose(disposing);
        }
    }
}
