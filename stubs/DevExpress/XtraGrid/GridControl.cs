// Stand-in for the DevExpress WinForms library (DevExpress.XtraGrid.GridControl), written from the project's callers.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Base;

namespace DevExpress.XtraGrid
{
    public class GridLevelNode
    {
        public GridLevelNode() { Nodes = new GridLevelNodeCollection(); }
        public string RelationName { get; set; }
        public BaseView LevelTemplate { get; set; }
        public GridLevelNodeCollection Nodes { get; }
    }

    public class GridLevelNodeCollection : List<GridLevelNode>
    {
        public void AddRange(GridLevelNode[] nodes) => base.AddRange(nodes);
        public GridLevelNode Add(string relationName, BaseView template) { var n = new GridLevelNode { RelationName = relationName, LevelTemplate = template }; Add(n); return n; }
    }

    public class GridLevelTree : GridLevelNode { }
}

namespace DevExpress.XtraGrid.Registrator
{
    using DevExpress.XtraGrid.Views.Base;

    /// <summary>Creates views of one kind, by name.</summary>
    public abstract class BaseInfoRegistrator
    {
        public abstract string ViewName { get; }
        public abstract BaseView CreateView(GridControl grid);
    }

    public class GridInfoRegistrator : BaseInfoRegistrator
    {
        public override string ViewName => "GridView";
        public override BaseView CreateView(GridControl grid) => new DevExpress.XtraGrid.Views.Grid.GridView(grid);
    }

    public class InfoCollection : System.Collections.Generic.List<BaseInfoRegistrator>
    {
        public BaseInfoRegistrator this[string viewName] => Find(r => r.ViewName == viewName);
    }
}

namespace DevExpress.XtraGrid
{
    using DevExpress.XtraGrid.Registrator;

    public class ViewRepositoryCollection : List<BaseView>
    {
        private readonly GridControl owner;
        internal ViewRepositoryCollection(GridControl owner) { this.owner = owner; }
        public void AddRange(BaseView[] views) { foreach (var v in views) if (!Contains(v)) { Add(v); v.GridControl = owner; } }
    }

    public class EmbeddedNavigatorSettings
    {
        public Padding Margin { get; set; }
        public bool Visible { get; set; } = true;
    }

    /// <summary>
    /// The grid: a DataGridView whose MainView (a GridView) decides columns, editors and behaviour. DataSource is any list,
    /// IListSource or DataTable; RefreshDataSource rereads it.
    /// </summary>
    public class GridControl : DataGridView, ISupportInitialize
    {
        private BaseView mainView;
        private object dataSource;
        private int initCount;

        /// <summary>
        /// DevExpress's GridControl is not a DataGridView, but this stub derives from DataGridView,
        /// so DataGridView members such as Columns, Rows and IsCurrentCellInEditMode are reachable
        /// on it, and this constructor only sets DataGridView looks.
        /// </summary>
        public GridControl()
        {
            ViewCollection = new ViewRepositoryCollection(this);
            BackgroundColor = SystemColors.Window;
            BorderStyle = BorderStyle.FixedSingle;
            AllowUserToResizeRows = false;
            RowHeadersWidth = 24;
            ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
        }

        public ViewRepositoryCollection ViewCollection { get; }
        public ViewRepositoryCollection Views => ViewCollection;
        /// <summary>Raised when the grid's main (default) view is replaced.</summary>
        public event EventHandler DefaultViewChanged;
        public GridLevelTree LevelTree { get; } = new GridLevelTree();
        public RepositoryItemCollection RepositoryItems { get; } = new RepositoryItemCollection();
        public PersistentRepository ExternalRepository { get; set; }
        public bool UseEmbeddedNavigator { get; set; }
        public EmbeddedNavigatorSettings EmbeddedNavigator { get; } = new EmbeddedNavigatorSettings();
        public DevExpress.LookAndFeel.UserLookAndFeel LookAndFeel { get; } = new DevExpress.LookAndFeel.UserLookAndFeel();
        public DevExpress.Utils.Menu.IDXMenuManager MenuManager { get; set; }
        public DevExpress.Utils.ToolTipController ToolTipController { get; set; }
        /// <summary>
        /// The setter ignores its value and the getter always gives the main view, unlike
        /// DevExpress, where assigning FocusedView moves focus to that view, a detail view
        /// included.
        /// </summary>
        public BaseView FocusedView { get => mainView; set { } }
        public BaseView DefaultView => mainView;

        public BaseView MainView
        {
            get => mainView ?? (mainView = CreateDefaultViewAttached());
            set => SetMainView(value);
        }

        private InfoCollection availableViews;
        private bool creatingDefault;
        private BaseView CreateDefaultViewAttached()
        {
            if (creatingDefault) return null;
            creatingDefault = true;
            try { var v = CreateDefaultView(); SetMainView(v); return v; } finally { creatingDefault = false; }
        }

        /// <summary>The view made when none was assigned.</summary>
        protected virtual BaseView CreateDefaultView() => CreateView("GridView");

        /// <summary>Makes a view of a registered kind.</summary>
        public BaseView CreateView(string viewName)
        {
            if (availableViews == null) { availableViews = new InfoCollection(); RegisterAvailableViewsCore(availableViews); }
            var registrator = availableViews[viewName] ?? availableViews["GridView"];
            var view = registrator?.CreateView(this) ?? new DevExpress.XtraGrid.Views.Grid.GridView();
            if (!ViewCollection.Contains(view)) ViewCollection.Add(view);
            view.GridControl = this;
            return view;
        }

        protected virtual void RegisterAvailableViewsCore(InfoCollection collection) => collection.Add(new GridInfoRegistrator());

        internal void SetMainView(BaseView view)
        {
            if (mainView == view) return;
            mainView?.Detach();
            mainView = view;
            if (view == null) return;
            if (!ViewCollection.Contains(view)) ViewCollection.Add(view);
            view.Attach(this);
            if (dataSource != null && initCount == 0) view.DataSourceSet();
            DefaultViewChanged?.Invoke(this, EventArgs.Empty);
        }

        public new object DataSource
        {
            get => dataSource;
            set
            {
                if (dataSource is IBindingList oldList) oldList.ListChanged -= List_ListChanged;
                dataSource = value;
                var list = (mainView as Views.Grid.GridView)?.DataList() ?? value as IBindingList;
                if (list is IBindingList bl) bl.ListChanged += List_ListChanged;
                if (initCount == 0) mainView?.DataSourceSet();
            }
        }

        private void List_ListChanged(object sender, ListChangedEventArgs e)
        {
            if (e.ListChangedType == ListChangedType.PropertyDescriptorAdded || e.ListChangedType == ListChangedType.PropertyDescriptorDeleted || e.ListChangedType == ListChangedType.PropertyDescriptorChanged) mainView?.DataSourceSet();
            else mainView?.RefreshData();
        }

        public void RefreshDataSource() => mainView?.RefreshData();
        public void ForceInitialize() { if (mainView != null && dataSource != null) mainView.DataSourceSet(); }
        /// <summary>
        /// Only suspends layout here, while DevExpress's BeginUpdate stops the grid from repainting
        /// until the matching EndUpdate.
        /// </summary>
        public void BeginUpdate() => SuspendLayout();
        public void EndUpdate() { ResumeLayout(); Invalidate(); }
        public void BeginInit() => initCount++;
        public void EndInit() { if (initCount > 0) initCount--; if (initCount == 0 && dataSource != null) mainView?.DataSourceSet(); }
        /// <summary>
        /// Gives the main view wherever the point lies, unlike DevExpress, which returns the view
        /// under that point and so may return a detail view.
        /// </summary>
        public BaseView GetViewAt(Point point) => mainView;
        /// <summary>Shows the grid's shown columns and rows in a print preview, page by page.</summary>
        public void ShowPrintPreview()
        {
            using (var document = new GridPrintDocument(this))
            using (var dialog = new PrintPreviewDialog { Document = document, Width = 900, Height = 700, ShowIcon = false })
                dialog.ShowDialog(FindForm());
        }

        /// <summary>The print preview shown from a ribbon form (the same preview here).</summary>
        public void ShowRibbonPrintPreview() => ShowPrintPreview();

        /// <summary>Writes the shown columns and rows (header row first, values as shown) to an .xlsx workbook.</summary>
        public void ExportToXlsx(string path)
        {
            var workbook = new DevExpress.Spreadsheet.Workbook();
            var sheet = workbook.Worksheets[0];
            var columns = Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).OrderBy(c => c.DisplayIndex).ToList();
            for (int c = 0; c < columns.Count; c++) sheet.Cells[0, c].Value = columns[c].HeaderText;
            int row = 1;
            foreach (DataGridViewRow r in Rows)
            {
                if (r.IsNewRow) continue;
                for (int c = 0; c < columns.Count; c++) sheet.Cells[row, c].Value = Convert.ToString(r.Cells[columns[c].Index].FormattedValue);
                row++;
            }
            workbook.SaveDocument(path, DevExpress.Spreadsheet.DocumentFormat.Xlsx);
        }
        /// <summary>
        /// Writes every column in collection order, hidden ones included, unlike ExportToXlsx here
        /// and unlike DevExpress, whose export keeps to the view's shown columns.
        /// </summary>
        public void ExportToCsv(string path) => ExportToCsvLike(path, ",");

        private void ExportToCsvLike(string path, string separator)
        {
            using (var w = new System.IO.StreamWriter(path))
            {
                w.WriteLine(string.Join(separator, Columns.Cast<DataGridViewColumn>().Select(c => Quote(c.HeaderText))));
                foreach (DataGridViewRow r in Rows)
                    if (!r.IsNewRow) w.WriteLine(string.Join(separator, r.Cells.Cast<DataGridViewCell>().Select(c => Quote(Convert.ToString(c.FormattedValue)))));
            }
        }

        private static string Quote(string s) => "\"" + (s ?? string.Empty).Replace("\"", "\"\"") + "\"";

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Control && e.KeyCode == Keys.V && mainView is Views.Grid.GridView gv && !IsCurrentCellInEditMode) { gv.PasteFromClipboard(); e.Handled = true; }
            base.OnKeyDown(e);
            mainView?.RaiseKeyDown(e);
        }
        protected override void OnKeyUp(KeyEventArgs e) { base.OnKeyUp(e); mainView?.RaiseKeyUp(e); }
        protected override void OnKeyPress(KeyPressEventArgs e) { base.OnKeyPress(e); mainView?.RaiseKeyPress(e); }
        protected override void OnMouseDown(MouseEventArgs e) { base.OnMouseDown(e); mainView?.RaiseMouseDown(e); }
        protected override void OnMouseUp(MouseEventArgs e) { base.OnMouseUp(e); mainView?.RaiseMouseUp(e); }
        protected override void OnMouseMove(MouseEventArgs e) { base.OnMouseMove(e); mainView?.RaiseMouseMove(e); }
        protected override void OnClick(EventArgs e) { base.OnClick(e); mainView?.RaiseClick(e); }
        protected override void OnDoubleClick(EventArgs e) { base.OnDoubleClick(e); mainView?.RaiseDoubleClick(e); }
        protected override void OnGotFocus(EventArgs e) { base.OnGotFocus(e); mainView?.RaiseGotFocus(); }
        protected override void OnLostFocus(EventArgs e) { base.OnLostFocus(e); mainView?.RaiseLostFocus(); }
    }
}

namespace DevExpress.XtraGrid
{
    using System.Drawing.Printing;

    /// <summary>Prints a grid's shown columns (scaled to the page width) and rows, header repeated on each page.</summary>
    internal class GridPrintDocument : PrintDocument
    {
        private readonly DataGridView grid;
        private int nextRow;

        public GridPrintDocument(DataGridView grid) { this.grid = grid; DocumentName = grid.Name; }

        protected override void OnBeginPrint(PrintEventArgs e) { base.OnBeginPrint(e); nextRow = 0; }

        protected override void OnPrintPage(PrintPageEventArgs e)
        {
            base.OnPrintPage(e);
            var columns = grid.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).OrderBy(c => c.DisplayIndex).ToList();
            var area = e.MarginBounds;
            var total = Math.Max(1, columns.Sum(c => c.Width));
            var scale = Math.Min(1f, area.Width / (float)total);
            var font = grid.Font;
            var rowHeight = font.GetHeight(e.Graphics) + 6;
            float y = area.Top;
            using (var header = new Font(font, FontStyle.Bold))
            using (var format = new StringFormat { Trimming = StringTrimming.EllipsisCharacter, FormatFlags = StringFormatFlags.NoWrap, LineAlignment = StringAlignment.Center })
            {
                DrawRow(e.Graphics, columns, scale, area.Left, y, rowHeight, c => c.HeaderText, header, format, SystemBrushes.Control);
                y += rowHeight;
                while (nextRow < grid.Rows.Count && y + rowHeight <= area.Bottom)
                {
                    var row = grid.Rows[nextRow++];
                    if (row.IsNewRow || !row.Visible) continue;
                    DrawRow(e.Graphics, columns, scale, area.Left, y, rowHeight, c => Convert.ToString(row.Cells[c.Index].FormattedValue), font, format, null);
                    y += rowHeight;
                }
            }
            e.HasMorePages = nextRow < grid.Rows.Count;
        }

        private static void DrawRow(Graphics g, List<DataGridViewColumn> columns, float scale, float x, float y, float height, Func<DataGridViewColumn, string> text, Font font, StringFormat format, Brush back)
        {
            foreach (var column in columns)
            {
                var cell = new RectangleF(x, y, column.Width * scale, height);
                if (back != null) g.FillRectangle(back, cell);
                g.DrawRectangle(Pens.Gray, cell.X, cell.Y, cell.Width, cell.Height);
                g.DrawString(text(column) ?? string.Empty, font, Brushes.Black, new RectangleF(cell.X + 2, cell.Y, cell.Width - 4, cell.Height), format);
                x += cell.Width;
            }
        }
    }
}
