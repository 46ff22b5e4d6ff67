// Stand-in for the DevExpress WinForms library (GridLookUpEdit, SearchLookUpEdit, TreeListLookUpEdit, StepProgressBar), written from the project's callers.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors.Repository
{
    /// <summary>A lookup whose drop-down is described by a grid view (its columns name the shown fields).</summary>
    public class RepositoryItemGridLookUpEdit : RepositoryItemLookUpEditBase
    {
        /// <summary>
        /// The PopupView and its columns are never shown. GridLookUpEdit's drop-down here is
        /// LookUpEditBase's plain list of display texts, not the grid of the library's
        /// GridLookUpEdit, and AutoComplete is only stored.
        /// </summary>
        private DevExpress.XtraGrid.Views.Grid.GridView popupView = new DevExpress.XtraGrid.Views.Grid.GridView();
        public DevExpress.XtraGrid.Views.Grid.GridView PopupView { get => popupView; set => popupView = value ?? new DevExpress.XtraGrid.Views.Grid.GridView(); }
        public DevExpress.XtraGrid.Views.Grid.GridView View => popupView;
        public bool AutoComplete { get; set; } = true;
        public override Control CreateEditor() { var e = new GridLookUpEdit(); e.Properties.Assign(this); return e; }
    }

    public class RepositoryItemSearchLookUpEdit : RepositoryItemGridLookUpEdit
    {
        /// <summary>Makes a column in the drop-down view for each property of the DataSource's rows.</summary>
        public void PopulateViewColumns() => View.PopulateColumns(DataSource);
        public override Control CreateEditor() { var e = new SearchLookUpEdit(); e.Properties.Assign(this); return e; }
    }

    /// <summary>A lookup whose drop-down is a tree list; the rows come from DataSource.</summary>
    public class RepositoryItemTreeListLookUpEdit : RepositoryItemLookUpEditBase
    {
        /// <summary>
        /// The TreeList is never filled or shown; the drop-down lists the rows flat, unlike the
        /// library's tree popup.
        /// </summary>
        public DevExpress.XtraTreeList.TreeList TreeList { get; } = new DevExpress.XtraTreeList.TreeList();
        public override Control CreateEditor() { var e = new TreeListLookUpEdit(); e.Properties.Assign(this); return e; }
    }
}

namespace DevExpress.XtraEditors
{
    public class GridLookUpEdit : LookUpEditBase
    {
        public GridLookUpEdit() : this(new RepositoryItemGridLookUpEdit()) { }
        protected GridLookUpEdit(RepositoryItemGridLookUpEdit properties) : base(properties) { }
        public new RepositoryItemGridLookUpEdit Properties => (RepositoryItemGridLookUpEdit)base.Properties;
    }

    /// <summary>
    /// The stub has no search box, unlike the library's SearchLookUpEdit, which shows a find panel
    /// above its grid.
    /// </summary>
    public class SearchLookUpEdit : GridLookUpEdit
    {
        public SearchLookUpEdit() : base(new RepositoryItemSearchLookUpEdit()) { }
        public new RepositoryItemSearchLookUpEdit Properties => (RepositoryItemSearchLookUpEdit)base.Properties;
    }

    public class TreeListLookUpEdit : LookUpEditBase
    {
        public TreeListLookUpEdit() : base(new RepositoryItemTreeListLookUpEdit()) { }
        public new RepositoryItemTreeListLookUpEdit Properties => (RepositoryItemTreeListLookUpEdit)base.Properties;
    }

    // ---- StepProgressBar --------------------------------------------------------------------------

    public class StepProgressBarImageOptions
    {
        public Image Image { get; set; }
        public DevExpress.Utils.Svg.SvgImage SvgImage { get; set; }
        public Size SvgImageSize { get; set; }
    }

    public class StepProgressBarIndicatorOptions
    {
        public StepProgressBarImageOptions ActiveStateImageOptions { get; } = new StepProgressBarImageOptions();
        public StepProgressBarImageOptions InactiveStateImageOptions { get; } = new StepProgressBarImageOptions();
        public int Width { get; set; }
    }

    public class StepProgressBarItemOptions { public StepProgressBarIndicatorOptions Indicator { get; } = new StepProgressBarIndicatorOptions(); }

    public class StepProgressBarItemContentBlock
    {
        private readonly StepProgressBarItem owner;
        private string caption, description;
        internal StepProgressBarItemContentBlock(StepProgressBarItem owner) { this.owner = owner; }
        public string Caption { get => caption; set { caption = value; owner.Changed(); } }
        public string Description { get => description; set { description = value; owner.Changed(); } }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
    }

    /// <summary>One step of a step progress bar, with captions above (ContentBlock1) and below (ContentBlock2) its indicator.</summary>
    public class StepProgressBarItem : Component
    {
        public StepProgressBarItem() { ContentBlock1 = new StepProgressBarItemContentBlock(this); ContentBlock2 = new StepProgressBarItemContentBlock(this); }
        public StepProgressBarItem(string caption) : this() { ContentBlock2.Caption = caption; }
        public string Name { get; set; }
        public object Tag { get; set; }
        public StepProgressBarItemContentBlock ContentBlock1 { get; }
        public StepProgressBarItemContentBlock ContentBlock2 { get; }
        public StepProgressBarItemOptions Options { get; } = new StepProgressBarItemOptions();
        public StepProgressBarItemState State { get; internal set; }
        internal StepProgressBar Owner { get; set; }
        internal void Changed() => Owner?.Invalidate();
    }

    public enum StepProgressBarItemState { Inactive, Active }

    public class StepProgressBarSelectedItemChangedEventArgs : EventArgs
    {
        public StepProgressBarSelectedItemChangedEventArgs(StepProgressBarItem oldItem, StepProgressBarItem newItem) { OldItem = oldItem; NewItem = newItem; }
        public StepProgressBarItem OldItem { get; }
        public StepProgressBarItem NewItem { get; }
    }
    public delegate void StepProgressBarSelectedItemChangedEventHandler(object sender, StepProgressBarSelectedItemChangedEventArgs e);

    public class StepProgressBarItemCollection : List<StepProgressBarItem>
    {
        private readonly StepProgressBar owner;
        internal StepProgressBarItemCollection(StepProgressBar owner) { this.owner = owner; }
        /// <summary>
        /// Only Add and AddRange set the item's owner and refresh the bar. Remove, Insert, Clear
        /// and indexer writes are inherited from List&lt;T&gt; and do neither, whereas the
        /// library's item collection reacts to every change.
        /// </summary>
        public new void Add(StepProgressBarItem item) { base.Add(item); item.Owner = owner; owner.ItemsChanged(); }
        public void AddRange(StepProgressBarItem[] items) { foreach (var i in items) { base.Add(i); i.Owner = owner; } owner.ItemsChanged(); }
    }

    public class StepProgressBarContentBlockAppearance { public AppearanceObject Caption { get; } = new AppearanceObject(); public AppearanceObject Description { get; } = new AppearanceObject(); }
    public class StepProgressBarItemAppearance : AppearanceObject { public StepProgressBarContentBlockAppearance ContentBlockAppearance { get; } = new StepProgressBarContentBlockAppearance(); }
    public class StepProgressBarAppearances { public StepProgressBarItemAppearance ItemAppearance { get; } = new StepProgressBarItemAppearance(); }

    /// <summary>A row of steps; the steps up to the selected one are active. SelectNext/SelectPrevious move the selection.</summary>
    public class StepProgressBar : Control, ISupportInitialize
    {
        private int selectedIndex = -1;
        public StepProgressBar() { Items = new StepProgressBarItemCollection(this); SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true); Height = 70; }
        public StepProgressBarItemCollection Items { get; }
        public IStyleController StyleController { get; set; }
        public StepProgressBarAppearances Appearances { get; } = new StepProgressBarAppearances();
        public StepProgressBarItemOptions ItemOptions { get; } = new StepProgressBarItemOptions();
        public event StepProgressBarSelectedItemChangedEventHandler SelectedItemChanged;

        public int SelectedItemIndex
        {
            get => selectedIndex;
            set
            {
                var v = Math.Max(-1, Math.Min(Items.Count - 1, value));
                if (v == selectedIndex) return;
                var old = SelectedItem;
                selectedIndex = v;
                for (int i = 0; i < Items.Count; i++) Items[i].State = i <= v ? StepProgressBarItemState.Active : StepProgressBarItemState.Inactive;
                Invalidate();
                SelectedItemChanged?.Invoke(this, new StepProgressBarSelectedItemChangedEventArgs(old, SelectedItem));
            }
        }

        public StepProgressBarItem SelectedItem { get => selectedIndex >= 0 && selectedIndex < Items.Count ? Items[selectedIndex] : null; set => SelectedItemIndex = Items.IndexOf(value); }
        public void SelectNext() => SelectedItemIndex = selectedIndex + 1;
        public void SelectPrevious() => SelectedItemIndex = selectedIndex - 1;
        internal void ItemsChanged() { if (selectedIndex < 0 && Items.Count > 0) SelectedItemIndex = 0; Invalidate(); }
        public void BeginInit() { }
        public void EndInit() => ItemsChanged();

        /// <summary>
        /// Painting uses only ContentBlock2.Caption, system colors and fixed 16-pixel circles.
        /// ContentBlock1, descriptions, appearances, indicator images and StyleController are
        /// ignored, whereas the library draws them.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (Items.Count == 0) return;
            var g = e.Graphics;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            var step = Width / (float)Items.Count;
            var cy = Height / 3;
            using (var line = new Pen(SystemColors.ControlDark, 3)) g.DrawLine(line, step / 2, cy, Width - step / 2, cy);
            for (int i = 0; i < Items.Count; i++)
            {
                var cx = step * i + step / 2;
                var active = i <= selectedIndex;
                using (var b = new SolidBrush(active ? SystemColors.Highlight : SystemColors.ControlDark)) g.FillEllipse(b, cx - 8, cy - 8, 16, 16);
                var caption = Items[i].ContentBlock2.Caption ?? string.Empty;
                TextRenderer.DrawText(g, caption, i == selectedIndex ? new Font(Font, FontStyle.Bold) : Font, new Rectangle((int)(cx - step / 2), cy + 12, (int)step, Height - cy - 12), ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.Top | TextFormatFlags.WordBreak);
            }
        }
    }
}

namespace DevExpress.XtraBars.Alerter { internal static class AlerterNamespace { } }
namespace DevExpress.XtraBars.ToolbarForm { internal static class ToolbarFormNamespace { } }
namespace DevExpress.XtraBars.Localization { internal static class LocalizationNamespace { } }
namespace DevExpress.XtraBars.Helpers { internal static class HelpersNamespace { } }
namespace DevExpress.XtraBars.Behaviors { internal static class BehaviorsNamespace { } }
