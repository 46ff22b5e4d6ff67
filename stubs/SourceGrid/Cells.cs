// Stand-in for SourceGrid (not served by any registry here): cells, views and controllers, written from the RenveFen
// client's callers.
using System;
using System.Collections.Generic;
using System.Drawing;
using DevAge.Drawing;

namespace SourceGrid.Cells.Views
{
    /// <summary>How a cell is drawn. One view object may be shared by many cells.</summary>
    public interface IView
    {
        Color BackColor { get; set; }
        Color ForeColor { get; set; }
        Font Font { get; set; }
        IBorder Border { get; set; }
        void DrawCell(Graphics graphics, RectangleF area, ICellVirtual cell, bool selected);
    }

    /// <summary>Base view: background, border, then the cell's content.</summary>
    public class View : IView
    {
        public View() { }

        public View(View source)
        {
            if (source == null)
                return;
            BackColor = source.BackColor;
            ForeColor = source.ForeColor;
            Font = source.Font;
            Border = source.Border;
            Padding = source.Padding;
            TextAlignment = source.TextAlignment;
            ImageAlignment = source.ImageAlignment;
            ImageStretch = source.ImageStretch;
            WordWrap = source.WordWrap;
        }

        public Color BackColor { get; set; } = Color.Empty;
        public Color ForeColor { get; set; } = Color.Black;
        public Font Font { get; set; }
        public IBorder Border { get; set; } = new RectangleBorder(new BorderLine(Color.LightGray, 1), new BorderLine(Color.LightGray, 1));
        public DevAge.Drawing.Padding Padding { get; set; } = new DevAge.Drawing.Padding(2, 2, 2, 2);
        public DevAge.Drawing.ContentAlignment TextAlignment { get; set; } = DevAge.Drawing.ContentAlignment.MiddleLeft;
        public DevAge.Drawing.ContentAlignment ImageAlignment { get; set; } = DevAge.Drawing.ContentAlignment.MiddleLeft;
        public bool WordWrap { get; set; }
        /// <summary>True: the image fills the cell; false: it keeps its size (clipped to the cell) at ImageAlignment.</summary>
        public bool ImageStretch { get; set; }

        public virtual void DrawCell(Graphics graphics, RectangleF area, ICellVirtual cell, bool selected)
        {
            if (BackColor.A != 0)
                using (var brush = new SolidBrush(BackColor))
                    graphics.FillRectangle(brush, area);
            if (selected)
                using (var brush = new SolidBrush(Color.FromArgb(60, SystemColors.Highlight)))
                    graphics.FillRectangle(brush, area);
            DrawContent(graphics, Padding.Apply(area), cell);
            Border?.Draw(graphics, area);
        }

        protected virtual void DrawContent(Graphics graphics, RectangleF area, ICellVirtual cell)
        {
            var image = cell?.Image;
            if (image != null)
            {
                var size = ImageStretch ? area.Size : new SizeF(Math.Min(image.Width, area.Width), Math.Min(image.Height, area.Height));
                var location = AlignmentUtils.Place(ImageAlignment, area, size);
                graphics.DrawImage(image, new RectangleF(location, size));
            }
            var text = cell?.DisplayText;
            if (!string.IsNullOrEmpty(text))
            {
                using (var brush = new SolidBrush(ForeColor))
                using (var format = AlignmentUtils.ToStringFormat(TextAlignment, WordWrap))
                    graphics.DrawString(text, Font ?? SystemFonts.DefaultFont, brush, area, format);
            }
        }
    }

    /// <summary>The ordinary text (and image) cell view.</summary>
    public class Cell : View
    {
        public Cell() { }

        public Cell(Cell source) : base(source) { }

        public static readonly Cell Default = new Cell();
    }
}

namespace SourceGrid.Cells.Controllers
{
    /// <summary>Receives the user actions on the cells it is added to.</summary>
    public interface IController
    {
        void OnClick(CellContext sender, EventArgs e);
        void OnDoubleClick(CellContext sender, EventArgs e);
        void OnMouseEnter(CellContext sender, EventArgs e);
        void OnMouseLeave(CellContext sender, EventArgs e);
        void OnFocusEntered(CellContext sender, EventArgs e);
        void OnFocusLeft(CellContext sender, EventArgs e);
    }

    public class ControllerBase : IController
    {
        public virtual void OnClick(CellContext sender, EventArgs e) { }
        public virtual void OnDoubleClick(CellContext sender, EventArgs e) { }
        public virtual void OnMouseEnter(CellContext sender, EventArgs e) { }
        public virtual void OnMouseLeave(CellContext sender, EventArgs e) { }
        public virtual void OnFocusEntered(CellContext sender, EventArgs e) { }
        public virtual void OnFocusLeft(CellContext sender, EventArgs e) { }
    }

    /// <summary>Turns the cell actions into events; the sender of each event is the CellContext.</summary>
    public class CustomEvents : ControllerBase
    {
        public event EventHandler Click;
        public event EventHandler DoubleClick;
        public event EventHandler MouseEnter;
        public event EventHandler MouseLeave;
        public event EventHandler FocusEntered;
        public event EventHandler FocusLeft;

        public override void OnClick(CellContext sender, EventArgs e) => Click?.Invoke(sender, e);
        public override void OnDoubleClick(CellContext sender, EventArgs e) => DoubleClick?.Invoke(sender, e);
        public override void OnMouseEnter(CellContext sender, EventArgs e) => MouseEnter?.Invoke(sender, e);
        public override void OnMouseLeave(CellContext sender, EventArgs e) => MouseLeave?.Invoke(sender, e);
        public override void OnFocusEntered(CellContext sender, EventArgs e) => FocusEntered?.Invoke(sender, e);
        public override void OnFocusLeft(CellContext sender, EventArgs e) => FocusLeft?.Invoke(sender, e);
    }
}

namespace SourceGrid.Cells
{
    using SourceGrid.Cells.Controllers;
    using SourceGrid.Cells.Views;

    /// <summary>What the grid needs from a cell to draw it and route user actions to it.</summary>
    public interface ICellVirtual
    {
        IView View { get; set; }
        string DisplayText { get; }
        Image Image { get; }
        IList<IController> Controllers { get; }
    }

    /// <summary>A cell placed at one position of a Grid.</summary>
    public interface ICell : ICellVirtual
    {
        object Value { get; set; }
        object Tag { get; set; }
        string ToolTipText { get; set; }
        int RowSpan { get; set; }
        int ColumnSpan { get; set; }
        Grid Grid { get; }
        RowInfo Row { get; }
        ColumnInfo Column { get; }
        void AddController(IController controller);
        void BindToGrid(Grid grid, Position position);
        void UnBindToGrid();
    }

    public class Cell : ICell
    {
        private IView _view;
        private int _rowSpan = 1;
        private int _columnSpan = 1;

        public Cell() { }

        public Cell(object value)
        {
            Value = value;
        }

        public object Value { get; set; }
        public object Tag { get; set; }
        public string ToolTipText { get; set; }
        public Image Image { get; set; }

        public IView View
        {
            get => _view ?? Views.Cell.Default;
            set { _view = value; Grid?.InvalidateCell(this); }
        }

        public virtual string DisplayText => Value?.ToString() ?? string.Empty;

        public IList<IController> Controllers { get; } = new List<IController>();

        public int RowSpan
        {
            get => _rowSpan;
            set { _rowSpan = Math.Max(1, value); Grid?.SpansChanged(); }
        }

        public int ColumnSpan
        {
            get => _columnSpan;
            set { _columnSpan = Math.Max(1, value); Grid?.SpansChanged(); }
        }

        public Grid Grid { get; private set; }
        internal Position Position { get; private set; } = Position.Empty;
        public RowInfo Row => Grid?.Rows[Position.Row];
        public ColumnInfo Column => Grid?.Columns[Position.Column];
        /// <summary>The cells this cell covers: from its position over its row and column spans.</summary>
        public Range Range => new Range(Position, new Position(Position.Row + RowSpan - 1, Position.Column + ColumnSpan - 1));

        public void AddController(IController controller)
        {
            if (controller != null && !Controllers.Contains(controller))
                Controllers.Add(controller);
        }

        public void BindToGrid(Grid grid, Position position)
        {
            Grid = grid;
            Position = position;
        }

        public void UnBindToGrid()
        {
            Grid = null;
            Position = Position.Empty;
        }

        public override string ToString() => DisplayText;
    }
}
