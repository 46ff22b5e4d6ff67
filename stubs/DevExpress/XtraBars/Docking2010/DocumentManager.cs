// Stand-in for the DevExpress WinForms library (DevExpress.XtraBars.Docking2010 document manager, tabbed view), written from the project's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraBars.Docking2010.Base;
using DevExpress.XtraBars.Docking2010.Views;
using DevExpress.XtraBars.Docking2010.Views.Tabbed;

namespace DevExpress.XtraBars.Docking2010.Base
{
    public enum CollectionChangedType { ElementAdded, ElementRemoved, ElementDisposed }

    public class CollectionChangedEventArgs<T> : EventArgs
    {
        public CollectionChangedEventArgs(T element, CollectionChangedType changedType) { Element = element; ChangedType = changedType; }
        public T Element { get; }
        public CollectionChangedType ChangedType { get; }
    }

    public delegate void CollectionChangedHandler<T>(CollectionChangedEventArgs<T> ea);

    /// <summary>A list that reports additions and removals through CollectionChanged (and Changed).</summary>
    public class BaseMutableListEx<T> : IEnumerable<T>, IEnumerable where T : class
    {
        private readonly List<T> items = new List<T>();
        public event CollectionChangedHandler<T> CollectionChanged;
        public event EventHandler Changed;
        public int Count => items.Count;
        public T this[int index] => items[index];
        public bool Contains(T item) => items.Contains(item);
        public int IndexOf(T item) => items.IndexOf(item);
        public virtual bool Add(T item)
        {
            if (item == null || items.Contains(item)) return false;
            items.Add(item);
            OnAdded(item);
            CollectionChanged?.Invoke(new CollectionChangedEventArgs<T>(item, CollectionChangedType.ElementAdded));
            Changed?.Invoke(this, EventArgs.Empty);
            return true;
        }
        public void AddRange(IEnumerable<T> range) { foreach (var i in range) Add(i); }
        public virtual bool Remove(T item)
        {
            if (!items.Remove(item)) return false;
            OnRemoved(item);
            CollectionChanged?.Invoke(new CollectionChangedEventArgs<T>(item, CollectionChangedType.ElementRemoved));
            Changed?.Invoke(this, EventArgs.Empty);
            return true;
        }
        protected virtual void OnAdded(T item) { }
        protected virtual void OnRemoved(T item) { }
        public T[] ToArray() => items.ToArray();
        public IEnumerator<T> GetEnumerator() => items.ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace DevExpress.XtraBars.Docking2010
{
    /// <summary>The control a document's control sits in (a tab page of the view).</summary>
    public class DocumentContainer : TabPage
    {
        internal DocumentContainer(BaseDocument document) { Document = document; }
        public BaseDocument Document { get; }
    }

    public class ViewCollection : List<BaseView>
    {
        public void AddRange(BaseView[] views) => base.AddRange(views);
    }

    /// <summary>Shows a view of documents (tabbed) in its form's client area.</summary>
    public class DocumentManager : Component, ISupportInitialize
    {
        private ContainerControl form;
        private BaseView view;
        public DocumentManager() { }
        public DocumentManager(IContainer container) : this() { container?.Add(this); }

        public ViewCollection ViewCollection { get; } = new ViewCollection();
        public DevExpress.Utils.Menu.IDXMenuManager MenuManager { get; set; }
        public Control ClientControl { get; set; }
        /// <summary>
        /// Only stored in this stub and never read. In DevExpress, setting MdiParent makes the
        /// manager show that form's MDI child forms as documents.
        /// </summary>
        public Form MdiParent { get; set; }
        public DefaultBoolean ShowThumbnailsInTaskBar { get; set; }
        public bool ShowToolTips { get; set; } = true;
        public BarAndDockingController BarAndDockingController { get; set; }
        public event DocumentEventHandler DocumentActivate;
        public event Views.Tabbed.CustomDrawGroupCaptionEventHandler CustomDrawGroupCaption;

        public ContainerControl Form { get => form; set { form = value; Attach(); } }
        public BaseView View { get => view; set { view = value; if (value != null && !ViewCollection.Contains(value)) ViewCollection.Add(value); Attach(); } }

        internal void RaiseDocumentActivate(BaseDocument document) => DocumentActivate?.Invoke(this, new DocumentEventArgs(document));

        private void Attach()
        {
            if (view == null) return;
            view.Manager = this;
            var host = ClientControl ?? form;
            if (host != null) view.AttachTo(host);
        }

        public void BeginInit() { }
        public void EndInit() => Attach();
        public void BeginUpdate() => view?.BeginUpdate();
        public void EndUpdate() => view?.EndUpdate();
        /// <summary>Marks the documents' area for redraw; Update redraws what is marked now.</summary>
        public void Invalidate() => (ClientControl ?? form)?.Invalidate(true);
        public void Update() => (ClientControl ?? form)?.Update();
        public BaseDocument GetDocument(Control control) => view?.Documents.FirstOrDefault(d => d.Control == control);
    }
}

namespace DevExpress.XtraBars.Docking2010.Views
{
    public class DocumentEventArgs : EventArgs
    {
        public DocumentEventArgs(BaseDocument document) { Document = document; }
        public BaseDocument Document { get; }
    }
    public delegate void DocumentEventHandler(object sender, DocumentEventArgs e);

    public class DocumentCancelEventArgs : DocumentEventArgs
    {
        public DocumentCancelEventArgs(BaseDocument document) : base(document) { }
        public bool Cancel { get; set; }
    }
    public delegate void DocumentCancelEventHandler(object sender, DocumentCancelEventArgs e);

    public class QueryControlEventArgs : DocumentEventArgs
    {
        public QueryControlEventArgs(BaseDocument document) : base(document) { }
        public Control Control { get; set; }
    }
    public delegate void QueryControlEventHandler(object sender, QueryControlEventArgs e);

    public interface IBaseDocumentProperties
    {
        DefaultBoolean AllowClose { get; set; }
        DefaultBoolean AllowFloat { get; set; }
        DefaultBoolean ShowPinButton { get; set; }
    }

    public class BaseDocumentProperties : IBaseDocumentProperties
    {
        public DefaultBoolean AllowClose { get; set; }
        public DefaultBoolean AllowFloat { get; set; }
        public DefaultBoolean ShowPinButton { get; set; }
        public DefaultBoolean AllowPin { get; set; }
        public bool ShowCaptionImage { get; set; }
        public DevExpress.XtraEditors.ButtonPanel.BaseButtonCollectionHolder Buttons { get; } = new DevExpress.XtraEditors.ButtonPanel.BaseButtonCollectionHolder();
    }

    /// <summary>One document: a control shown as a tab of the view.</summary>
    public class BaseDocument
    {
        private string caption;
        internal readonly DocumentContainer Page;
        public BaseDocument() { Page = new DocumentContainer(this); }
        public Control Control { get; internal set; }
        public Form Form => Control as Form ?? Control?.FindForm();
        public DocumentManager Manager { get; internal set; }
        public string Caption { get => caption ?? Control?.Text ?? string.Empty; set { caption = value; Page.Text = Caption; } }
        public string Header { get => Caption; set => Caption = value; }
        public object Tag { get; set; }
        public Image Image { get; set; }
        public BaseDocumentImageOptions ImageOptions { get; } = new BaseDocumentImageOptions();
        /// <summary>
        /// This stub never floats a document, so IsFloating is always false, while DevExpress
        /// reports true for a document the user has dragged out into its own floating window.
        /// </summary>
        public bool IsFloating => false;
        public bool IsVisible => Page.Parent != null && Page.Visible;
        public bool IsActive => Manager?.View?.ActiveDocument == this;
        public string Hint { get; set; }
        public SuperToolTip SuperTip { get; set; }
        public virtual IBaseDocumentProperties Properties { get; } = new BaseDocumentProperties();
        public override string ToString() => Caption;
    }

    public class BaseDocumentImageOptions
    {
        public Image Image { get; set; }
        public DevExpress.Utils.Svg.SvgImage SvgImage { get; set; }
    }

    public class BaseDocumentCollection : IEnumerable<BaseDocument>, IEnumerable
    {
        protected readonly List<BaseDocument> Items = new List<BaseDocument>();
        public int Count => Items.Count;
        public BaseDocument this[int index] => Items[index];
        internal void Add(BaseDocument d) { if (!Items.Contains(d)) Items.Add(d); }
        internal bool Remove(BaseDocument d) => Items.Remove(d);
        public bool Contains(BaseDocument d) => Items.Contains(d);
        public BaseDocument[] ToArray() => Items.ToArray();
        public IEnumerator<BaseDocument> GetEnumerator() => Items.ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public interface IBaseViewController
    {
        bool Activate(BaseDocument document);
        bool Close(BaseDocument document);
        bool Select(BaseDocument document);
        void CloseAll();
        DocumentManager Manager { get; }
        BaseView View { get; }
    }

    /// <summary>The base of document views: the documents, the active one, and the events about them.</summary>
    public abstract class BaseView : Component, ISupportInitialize
    {
        private int updateCount;
        public DocumentManager Manager { get; internal set; }
        public BaseDocumentCollection Documents { get; } = new BaseDocumentCollection();
        public BaseDocumentCollection FloatDocuments { get; } = new BaseDocumentCollection();
        public BaseDocument ActiveDocument { get; protected set; }
        /// <summary>
        /// Always null here because the stub has no floating documents, while DevExpress returns
        /// the active document among the floating ones.
        /// </summary>
        public BaseDocument ActiveFloatDocument => null;
        public bool IsUpdateLocked => updateCount > 0;
        public DevExpress.XtraEditors.ButtonPanel.BaseButtonCollection CustomHeaderButtons { get; } = new DevExpress.XtraEditors.ButtonPanel.BaseButtonCollection();

        public event DocumentEventHandler DocumentActivated;
        public event DocumentEventHandler DocumentDeactivated;
        public event DocumentCancelEventHandler DocumentClosing;
        public event DocumentEventHandler DocumentClosed;
        public event DocumentEventHandler DocumentAdded;
        public event DocumentEventHandler DocumentRemoved;
        /// <summary>
        /// This stub never raises QueryControl, so a document gets its control only through
        /// AddDocument. DevExpress raises it to supply the control of a deferred-load document when
        /// that control is first needed.
        /// </summary>
        public event QueryControlEventHandler QueryControl;
        public event EventHandler Layout;
        public event EventHandler Paint;

        public void BeginUpdate() => updateCount++;
        public void EndUpdate() { if (updateCount > 0) updateCount--; if (updateCount == 0) OnLayoutChanged(); }
        public void BeginInit() { }
        public void EndInit() { }

        protected virtual void OnLayoutChanged() => Layout?.Invoke(this, EventArgs.Empty);
        internal abstract void AttachTo(Control host);

        public BaseDocument AddDocument(Control control) => AddDocument(control, null);
        public abstract BaseDocument AddDocument(Control control, string caption);
        public void ActivateDocument(Control control) { var d = Documents.FirstOrDefault(x => x.Control == control); if (d != null) ActivateDocumentCore(d); }
        public void RemoveDocument(Control control) { var d = Documents.FirstOrDefault(x => x.Control == control); if (d != null) CloseDocumentCore(d, false); }

        protected internal abstract void ActivateDocumentCore(BaseDocument document);
        protected internal abstract bool CloseDocumentCore(BaseDocument document, bool ask);

        protected void RaiseActivated(BaseDocument d) { DocumentActivated?.Invoke(this, new DocumentEventArgs(d)); Manager?.RaiseDocumentActivate(d); }
        protected void RaiseDeactivated(BaseDocument d) => DocumentDeactivated?.Invoke(this, new DocumentEventArgs(d));
        protected bool RaiseClosing(BaseDocument d) { var e = new DocumentCancelEventArgs(d); DocumentClosing?.Invoke(this, e); return !e.Cancel; }
        protected void RaiseClosed(BaseDocument d) { DocumentClosed?.Invoke(this, new DocumentEventArgs(d)); DocumentRemoved?.Invoke(this, new DocumentEventArgs(d)); }
        protected void RaiseAdded(BaseDocument d) => DocumentAdded?.Invoke(this, new DocumentEventArgs(d));
    }
}

namespace DevExpress.XtraEditors.ButtonPanel
{
    public class BaseButtonCollectionHolder
    {
        public IBaseButton[] Buttons { get; set; } = new IBaseButton[0];
    }
}

namespace DevExpress.XtraBars.Docking2010.Views.Tabbed
{
    public enum DockingStyle { Float, Top, Bottom, Left, Right, Fill }

    public class CustomDrawGroupCaptionEventArgs : EventArgs
    {
        public Graphics Graphics { get; set; }
        public bool Handled { get; set; }
    }
    public delegate void CustomDrawGroupCaptionEventHandler(object sender, CustomDrawGroupCaptionEventArgs e);

    public interface IDocumentProperties : IBaseDocumentProperties
    {
        bool ShowCaptionImage { get; set; }
    }

    public class DocumentProperties : BaseDocumentProperties, IDocumentProperties { }

    public class DocumentGroupProperties
    {
        public bool ShowCaptionImage { get; set; }
        /// <summary>
        /// ShowTabHeader and HeaderOrientation are never read here, so every group always shows its
        /// tab strip along the top. In DevExpress, a DefaultBoolean.False ShowTabHeader hides a
        /// group's tab header.
        /// </summary>
        public DefaultBoolean ShowTabHeader { get; set; }
        public DevExpress.XtraTab.TabOrientation HeaderOrientation { get; set; }
    }

    public class TabbedViewAppearancePage
    {
        public AppearanceObject PageCaptionNormal { get; } = new AppearanceObject();
        public AppearanceObject PageCaptionSelected { get; } = new AppearanceObject();
        /// <summary>
        /// Never used by this stub's tab drawing, which only switches between the normal and
        /// selected appearances. DevExpress applies the hot appearance to a tab under the mouse
        /// pointer.
        /// </summary>
        public AppearanceObject PageCaptionHot { get; } = new AppearanceObject();
    }

    public class DockingContainer
    {
        public DockingStyle Dock { get; set; } = DockingStyle.Fill;
    }

    /// <summary>A document of the tabbed view.</summary>
    public class Document : BaseDocument
    {
        private bool pinned;
        public DocumentGroup Parent { get; internal set; }
        public DocumentGroup Group => Parent;
        public new IDocumentProperties Properties { get; } = new DocumentProperties();
        /// <summary>
        /// In this stub, pinning only puts a pushpin mark before the tab text and leaves the tab
        /// where it is. In DevExpress, pinned tabs are kept at the start of the group's header.
        /// </summary>
        public bool Pinned { get => pinned; set { pinned = value; Page.Text = (pinned ? "📌 " : string.Empty) + Caption; } }
        public bool IsSelected => Parent?.SelectedDocument == this;
    }

    /// <summary>A group of documents shown as one TabControl; the close glyph on a tab closes its document.</summary>
    public class DocumentGroup : Component
    {
        internal readonly TabControl Tabs = new TabControl { Dock = System.Windows.Forms.DockStyle.Fill, DrawMode = TabDrawMode.OwnerDrawFixed, Padding = new Point(18, 4) };
        public DocumentGroup() { Items = new DocumentGroupItems(this); Tabs.SelectedIndexChanged += (s, e) => OnSelectedChanged(); }
        public TabbedView View { get; internal set; }
        public DocumentGroupItems Items { get; }
        public DocumentGroupProperties Properties { get; } = new DocumentGroupProperties();
        public Orientation Orientation { get; set; }
        public event DocumentEventHandler SelectionChanged;
        public int SelectedIndex => Tabs.SelectedIndex;
        public Document SelectedDocument => Items.FirstOrDefault(d => d.Page == Tabs.SelectedTab);
        public Document ActiveDocument { get => SelectedDocument; set { if (value != null && Items.Contains(value)) View?.ActivateDocumentCore(value); } }
        public bool Contains(Control control) => Items.Any(d => d.Control == control);
        public bool IsFilledUp => false;
        public float Length { get; set; } = 1;

        private void OnSelectedChanged()
        {
            var d = SelectedDocument;
            if (d == null) return;
            SelectionChanged?.Invoke(this, new DocumentEventArgs(d));
            View?.OnGroupSelected(this, d);
        }
    }

    public class DocumentGroupItems : IEnumerable<Document>, IEnumerable
    {
        private readonly List<Document> items = new List<Document>();
        private readonly DocumentGroup group;
        internal DocumentGroupItems(DocumentGroup group) { this.group = group; }
        public int Count => items.Count;
        public Document this[int index] => items[index];
        public bool Contains(Document d) => items.Contains(d);
        public int IndexOf(Document d) => items.IndexOf(d);
        internal void Add(Document d) { if (!items.Contains(d)) { items.Add(d); d.Parent = group; group.Tabs.TabPages.Add(d.Page); } }
        internal void Remove(Document d) { if (items.Remove(d)) { if (d.Page.ContainsFocus) group.Tabs.Focus(); group.Tabs.TabPages.Remove(d.Page); if (d.Parent == group) d.Parent = null; } }
        public IEnumerator<Document> GetEnumerator() => items.ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class DocumentGroupCollection : BaseMutableListEx<DocumentGroup>
    {
        private readonly TabbedView view;
        internal DocumentGroupCollection(TabbedView view) { this.view = view; }
        protected override void OnAdded(DocumentGroup item) { item.View = view; view.Relayout(); }
        protected override void OnRemoved(DocumentGroup item) => view.Relayout();
    }

    public interface ITabbedViewController : IBaseViewController
    {
        bool Dock(Document document, DocumentGroup group);
        bool CreateNewDocumentGroup(Document document, Orientation orientation);
        void CloseAllDocumentsAndHosts();
    }

    /// <summary>The operations on a tabbed view.</summary>
    public class TabbedViewController : ITabbedViewController
    {
        private readonly TabbedView view;
        internal TabbedViewController(TabbedView view) { this.view = view; }
        public DocumentManager Manager => view.Manager;
        public BaseView View => view;
        public bool Activate(BaseDocument document) { if (document == null) return false; view.ActivateDocumentCore(document); return true; }
        public bool Select(BaseDocument document) => Activate(document);
        public bool Close(BaseDocument document) => document != null && view.CloseDocumentCore(document, true);
        public void CloseAll() { foreach (var d in view.Documents.ToArray()) if (!view.CloseDocumentCore(d, true)) return; }
        public void CloseAllDocumentsAndHosts() => CloseAll();
        public bool Dock(Document document, DocumentGroup group) => view.MoveToGroup(document, group);
        public bool CreateNewDocumentGroup(Document document, Orientation orientation)
        {
            var group = new DocumentGroup { Orientation = orientation };
            view.Orientation = orientation;
            view.DocumentGroups.Add(group);
            return view.MoveToGroup(document, group);
        }
    }

    /// <summary>
    /// Documents as tabs. Each document group is a TabControl; several groups share the client area side by side
    /// (Orientation.Vertical) or stacked. A group left empty is removed.
    /// </summary>
    public class TabbedView : BaseView
    {
        private readonly TableLayoutPanel root = new TableLayoutPanel { Dock = System.Windows.Forms.DockStyle.Fill, Margin = Padding.Empty, Padding = Padding.Empty };
        private bool syncing;

        public TabbedView() { DocumentGroups = new DocumentGroupCollection(this); Controller = new TabbedViewController(this); }
        public TabbedView(IContainer container) : this() { container?.Add(this); }

        public DocumentGroupCollection DocumentGroups { get; }
        public ITabbedViewController Controller { get; }
        public DocumentProperties DocumentProperties { get; } = new DocumentProperties();
        public DocumentGroupProperties DocumentGroupProperties { get; } = new DocumentGroupProperties();
        public TabbedViewAppearancePage AppearancePage { get; } = new TabbedViewAppearancePage();
        public DockingContainer RootContainer { get; } = new DockingContainer();
        public Orientation Orientation { get; set; } = Orientation.Horizontal;
        public DocumentGroup ActiveDocumentGroup => (ActiveDocument as Document)?.Parent;

        internal override void AttachTo(Control host)
        {
            if (root.Parent == host) return;
            host.Controls.Add(root);
            root.BringToFront();
            Relayout();
        }

        private DocumentGroup EnsureGroup()
        {
            if (DocumentGroups.Count == 0) DocumentGroups.Add(new DocumentGroup());
            return (ActiveDocument as Document)?.Parent ?? DocumentGroups[0];
        }

        public override BaseDocument AddDocument(Control control, string caption)
        {
            var existing = Documents.FirstOrDefault(d => d.Control == control);
            if (existing != null) return existing;
            var document = new Document { Control = control, Manager = Manager };
            if (control is Form form) { form.TopLevel = false; form.FormBorderStyle = FormBorderStyle.None; form.Visible = true; }
            control.Dock = System.Windows.Forms.DockStyle.Fill;
            document.Page.Controls.Add(control);
            document.Caption = caption ?? control.Text;
            control.TextChanged += (s, e) => { if (caption == null) document.Page.Text = control.Text; };
            Documents.Add(document);
            syncing = true;
            try { EnsureGroup().Items.Add(document); document.Parent.Tabs.SelectedTab = document.Page; } finally { syncing = false; }
            Hook(document.Parent);
            RaiseAdded(document);
            return document;
        }

        private readonly HashSet<DocumentGroup> hooked = new HashSet<DocumentGroup>();
        private void Hook(DocumentGroup group)
        {
            if (group == null || !hooked.Add(group)) return;
            var tabs = group.Tabs;
            tabs.DrawItem += (s, e) =>
            {
                var page = tabs.TabPages[e.Index];
                var doc = group.Items.FirstOrDefault(d => d.Page == page);
                var selected = e.Index == tabs.SelectedIndex;
                var ap = selected ? AppearancePage.PageCaptionSelected : AppearancePage.PageCaptionNormal;
                var font = ap.Font ?? (ap.FontStyleDelta != FontStyle.Regular ? new Font(tabs.Font, tabs.Font.Style | ap.FontStyleDelta) : tabs.Font);
                var r = e.Bounds;
                TextRenderer.DrawText(e.Graphics, page.Text, font, new Rectangle(r.X + 2, r.Y, r.Width - 18, r.Height), SystemColors.ControlText, TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
                // The close glyph is drawn on every tab whatever the document's
                // Properties.AllowClose holds. DevExpress hides the close button of a document
                // whose closing is not allowed.
                TextRenderer.DrawText(e.Graphics, "✕", tabs.Font, CloseGlyph(r), SystemColors.ControlDarkDark, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            };
            tabs.MouseUp += (s, e) =>
            {
                for (int i = 0; i < tabs.TabPages.Count; i++)
                {
                    var r = tabs.GetTabRect(i);
                    var doc = group.Items.FirstOrDefault(d => d.Page == tabs.TabPages[i]);
                    if (doc == null) continue;
                    if ((e.Button == MouseButtons.Left && CloseGlyph(r).Contains(e.Location)) || (e.Button == MouseButtons.Middle && r.Contains(e.Location)))
                    {
                        CloseDocumentCore(doc, true);
                        return;
                    }
                }
            };
        }

        private static Rectangle CloseGlyph(Rectangle tab) => new Rectangle(tab.Right - 17, tab.Y + (tab.Height - 14) / 2, 14, 14);

        internal void OnGroupSelected(DocumentGroup group, Document document)
        {
            if (syncing) return;
            SetActive(document);
        }

        private void SetActive(BaseDocument document)
        {
            if (ActiveDocument == document) return;
            var old = ActiveDocument;
            ActiveDocument = document;
            if (old != null) RaiseDeactivated(old);
            if (document != null) RaiseActivated(document);
        }

        protected internal override void ActivateDocumentCore(BaseDocument document)
        {
            if (!(document is Document d) || d.Parent == null) return;
            d.Parent.Tabs.SelectedTab = d.Page;
            SetActive(d);
            d.Control?.Focus();
        }

        /// <summary>Closes a document unless DocumentClosing cancels; its control is disposed, as a closed document's is.</summary>
        protected internal override bool CloseDocumentCore(BaseDocument document, bool ask)
        {
            if (ask && !RaiseClosing(document)) return false;
            var d = document as Document;
            var group = d?.Parent;
            group?.Items.Remove(d);
            Documents.Remove(document);
            if (ActiveDocument == document)
            {
                var next = group?.SelectedDocument ?? Documents.FirstOrDefault();
                ActiveDocument = null;
                RaiseDeactivated(document);
                if (next != null) ActivateDocumentCore(next);
            }
            RaiseClosed(document);
            if (group != null && group.Items.Count == 0 && DocumentGroups.Count > 1) DocumentGroups.Remove(group);
            document.Control?.Dispose();
            document.Page.Dispose();
            return true;
        }

        internal bool MoveToGroup(Document document, DocumentGroup group)
        {
            if (document == null || group == null) return false;
            if (!DocumentGroups.Contains(group)) DocumentGroups.Add(group);
            Hook(group);
            var old = document.Parent;
            syncing = true;
            try
            {
                old?.Items.Remove(document);
                group.Items.Add(document);
                group.Tabs.SelectedTab = document.Page;
            }
            finally { syncing = false; }
            if (old != null && old != group && old.Items.Count == 0) DocumentGroups.Remove(old);
            SetActive(document);
            return true;
        }

        internal void Relayout()
        {
            root.SuspendLayout();
            root.Controls.Clear();
            root.ColumnStyles.Clear();
            root.RowStyles.Clear();
            var count = Math.Max(1, DocumentGroups.Count);
            var sideBySide = Orientation == Orientation.Vertical;
            root.ColumnCount = sideBySide ? count : 1;
            root.RowCount = sideBySide ? 1 : count;
            for (int i = 0; i < count; i++)
            {
                if (sideBySide) root.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f / count));
                else root.RowStyles.Add(new RowStyle(SizeType.Percent, 100f / count));
            }
            for (int i = 0; i < DocumentGroups.Count; i++)
            {
                Hook(DocumentGroups[i]);
                root.Controls.Add(DocumentGroups[i].Tabs, sideBySide ? i : 0, sideBySide ? 0 : i);
            }
            root.ResumeLayout(true);
            OnLayoutChanged();
        }
    }
}

namespace DevExpress.XtraBars.Docking2010.Views.Widget { internal static class WidgetNamespace { } }
namespace DevExpress.XtraBars.Docking2010.Windows { internal static class WindowsNamespace { } }
namespace DevExpress.XtraBars.Docking2010.Command { internal static class CommandNamespace { } }
