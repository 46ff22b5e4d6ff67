// Stand-in for the DevExpress WinForms library (DevExpress.Utils.Menu), written from the project's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace DevExpress.Utils.Menu
{
    public interface IDXMenuManager { }

    public interface IDXDropDownControl
    {
        void Show(IDXMenuManager manager, Control control, Point pos);
        void Hide();
    }

    public enum DXMenuItemPriority { Low, Normal, High }

    public class DXMenuItemImageOptions
    {
        public Image Image { get; set; }
        public DevExpress.Utils.Svg.SvgImage SvgImage { get; set; }
        public Size SvgImageSize { get; set; }
    }

    /// <summary>A command of a DevExpress context menu; shown as a ToolStripMenuItem when the menu opens.</summary>
    public class DXMenuItem
    {
        public DXMenuItem() : this(string.Empty) { }
        public DXMenuItem(string caption) { Caption = caption; }
        public DXMenuItem(string caption, EventHandler click) : this(caption) { if (click != null) Click += click; }
        public DXMenuItem(string caption, EventHandler click, Image image) : this(caption, click) { Image = image; }
        public DXMenuItem(string caption, EventHandler click, Image image, DevExpress.Utils.Svg.SvgImage svgImage) : this(caption, click, image) { ImageOptions.SvgImage = svgImage; }
        public string Caption { get; set; }
        public object Tag { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Visible { get; set; } = true;
        public bool BeginGroup { get; set; }
        public Image Image { get => ImageOptions.Image; set => ImageOptions.Image = value; }
        public DXMenuItemImageOptions ImageOptions { get; } = new DXMenuItemImageOptions();
        public Keys Shortcut { get; set; }
        public DXMenuItemPriority MenuItemPriority { get; set; }
        /// <summary>The items of the menu holding this item (with this item among them).</summary>
        public DXMenuItemCollection Collection => Parent?.Items;
        public DXSubMenuItem Parent { get; internal set; }
        public event EventHandler Click;
        public void GenerateClickEvent() => OnClick();
        protected internal virtual void OnClick() => Click?.Invoke(this, EventArgs.Empty);

        internal virtual ToolStripItem CreateVisual()
        {
            // Only the plain Image is shown in this stub. An SvgImage set through ImageOptions is
            // not drawn, while DevExpress displays it on the menu item.
            var item = new ToolStripMenuItem(Caption, Image) { Enabled = Enabled, Visible = Visible, Tag = this };
            if (Shortcut != Keys.None) { try { item.ShortcutKeys = Shortcut; } catch (System.ComponentModel.InvalidEnumArgumentException) { } }
            item.Click += (s, e) => OnClick();
            return item;
        }
    }

    public class DXMenuCheckItem : DXMenuItem
    {
        private bool isChecked;
        public DXMenuCheckItem() { }
        public DXMenuCheckItem(string caption) : base(caption) { }
        public DXMenuCheckItem(string caption, bool isChecked) : base(caption) { this.isChecked = isChecked; }
        public DXMenuCheckItem(string caption, bool isChecked, Image image, EventHandler checkedChanged) : base(caption) { this.isChecked = isChecked; Image = image; if (checkedChanged != null) CheckedChanged += checkedChanged; }
        public event EventHandler CheckedChanged;
        public bool Checked { get => isChecked; set { if (isChecked == value) return; isChecked = value; CheckedChanged?.Invoke(this, EventArgs.Empty); } }
        protected internal override void OnClick() { Checked = !Checked; base.OnClick(); }
        internal override ToolStripItem CreateVisual() { var v = (ToolStripMenuItem)base.CreateVisual(); v.Checked = isChecked; return v; }
    }

    public class DXMenuItemCollection : IEnumerable<DXMenuItem>, IEnumerable
    {
        private readonly List<DXMenuItem> items = new List<DXMenuItem>();
        private readonly DXSubMenuItem owner;
        private int updateCount;
        internal DXMenuItemCollection(DXSubMenuItem owner) { this.owner = owner; }
        public int Count => items.Count;
        public DXMenuItem this[int index] => items[index];
        public DXMenuItem this[string caption] => items.FirstOrDefault(i => i.Caption == caption);
        public int Add(DXMenuItem item) { item.Parent = owner; items.Add(item); return items.Count - 1; }
        public void Insert(int index, DXMenuItem item) { item.Parent = owner; items.Insert(Math.Max(0, Math.Min(index, items.Count)), item); }
        public void AddRange(IEnumerable<DXMenuItem> range) { foreach (var i in range) Add(i); }
        public void Remove(DXMenuItem item) => items.Remove(item);
        public void RemoveAt(int index) => items.RemoveAt(index);
        public void Clear() => items.Clear();
        public bool Contains(DXMenuItem item) => items.Contains(item);
        public int IndexOf(DXMenuItem item) => items.IndexOf(item);
        public void BeginUpdate() => updateCount++;
        public void EndUpdate() { if (updateCount > 0) updateCount--; }
        public IEnumerator<DXMenuItem> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    /// <summary>A menu item with child items.</summary>
    public class DXSubMenuItem : DXMenuItem
    {
        public DXSubMenuItem() { Items = new DXMenuItemCollection(this); }
        public DXSubMenuItem(string caption) : base(caption) { Items = new DXMenuItemCollection(this); }
        public DXSubMenuItem(string caption, EventHandler click) : base(caption, click) { Items = new DXMenuItemCollection(this); }
        public DXMenuItemCollection Items { get; }
        public event EventHandler BeforePopup;
        public event EventHandler CloseUp;
        internal void RaiseBeforePopup() => BeforePopup?.Invoke(this, EventArgs.Empty);
        internal void RaiseCloseUp() => CloseUp?.Invoke(this, EventArgs.Empty);

        internal override ToolStripItem CreateVisual()
        {
            var visual = new ToolStripMenuItem(Caption, Image) { Enabled = Enabled, Visible = Visible, Tag = this };
            visual.DropDownItems.Add(new ToolStripSeparator());
            visual.DropDownOpening += (s, e) => { RaiseBeforePopup(); Fill(visual.DropDownItems, Items); };
            visual.DropDownClosed += (s, e) => RaiseCloseUp();
            return visual;
        }

        internal static void Fill(ToolStripItemCollection target, IEnumerable<DXMenuItem> items)
        {
            target.Clear();
            foreach (var item in items)
            {
                if (item.BeginGroup && target.Count > 0) target.Add(new ToolStripSeparator());
                target.Add(item.CreateVisual());
            }
        }
    }

    /// <summary>A popup menu whose items stand for commands: an item is found by its command to disable or remove it.</summary>
    public class CommandPopupMenu<T> : DXPopupMenu
    {
        private readonly Dictionary<T, DXMenuItem> commandItems = new Dictionary<T, DXMenuItem>();
        /// <summary>Adds an item that runs the command.</summary>
        public void AddCommandItem(T command, DXMenuItem item) { commandItems[command] = item; Items.Add(item); }
        public DXMenuItem GetMenuItemById(T command) => commandItems.TryGetValue(command, out var item) ? item : null;
        /// <summary>Leaves the command's item in the menu, greyed out.</summary>
        public void DisableMenuItem(T command) { var item = GetMenuItemById(command); if (item != null) item.Enabled = false; }
        /// <summary>Takes the command's item out of the menu.</summary>
        public void RemoveMenuItem(T command) { var item = GetMenuItemById(command); if (item != null) { Items.Remove(item); commandItems.Remove(command); } }
    }

    /// <summary>A context menu shown at a point of a control.</summary>
    public class DXPopupMenu : DXSubMenuItem, IDXDropDownControl
    {
        private ContextMenuStrip strip;
        public DXPopupMenu() { }
        public DXPopupMenu(EventHandler beforePopup) { if (beforePopup != null) BeforePopup += beforePopup; }
        /// <summary>
        /// MenuViewType and IsRightToLeft are only stored in this stub, which always shows a plain
        /// ContextMenuStrip. DevExpress can show the menu as a toolbar or right-to-left by these
        /// settings.
        /// </summary>
        public MenuViewType MenuViewType { get; set; }
        public bool IsRightToLeft { get; set; }

        public void ShowAt(Control control, Point pos)
        {
            RaiseBeforePopup();
            strip?.Dispose();
            strip = new ContextMenuStrip();
            Fill(strip.Items, Items);
            strip.Closed += (s, e) => RaiseCloseUp();
            strip.Show(control, pos);
        }

        /// <summary>
        /// The manager argument is ignored in this stub and the menu is shown by ShowAt. DevExpress
        /// shows the menu through the given manager and uses its look.
        /// </summary>
        public void Show(IDXMenuManager manager, Control control, Point pos) => ShowAt(control, pos);
        public void Hide() => strip?.Close();
    }

    public enum MenuViewType { Menu, Toolbar, RibbonMiniToolbar }

    public static class MenuManagerHelper
    {
        public static IDXMenuManager GetMenuManager(DevExpress.LookAndFeel.UserLookAndFeel lookAndFeel, Control control) => null;
        /// <summary>
        /// The lookAndFeel and manager arguments are ignored in this stub, so the menu opens as a
        /// plain WinForms context menu. DevExpress paints it with the given look and feel.
        /// </summary>
        public static void ShowMenu(DXPopupMenu menu, DevExpress.LookAndFeel.UserLookAndFeel lookAndFeel, IDXMenuManager manager, Control control, Point pos) => menu?.ShowAt(control, pos);
    }

    /// <summary>The close button of a document header.</summary>
    public class CloseButton : DevExpress.Utils.ButtonPanel.IBaseButton
    {
        public DevExpress.XtraEditors.ButtonPanel.IButtonProperties Properties { get; } = new DevExpress.XtraEditors.ButtonsPanelControl.ButtonProperties { Caption = "Close" };
    }
}

namespace DevExpress.Utils.ButtonPanel
{
    public interface IBaseButton : DevExpress.XtraEditors.ButtonPanel.IBaseButton { }
}
