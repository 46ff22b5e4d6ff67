// Stand-in for the DevExpress WinForms library (DevExpress.Utils.Behaviors, DevExpress.Utils.DragDrop), written from the project's callers.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace DevExpress.Utils.Behaviors
{
    /// <summary>A behaviour attached to a control or view by a BehaviorManager.</summary>
    public abstract class Behavior
    {
        internal abstract void Attach(object target);
        internal abstract void Detach(object target);
    }

    /// <summary>Attaches behaviours (drag-and-drop, disabled cells) to controls and views.</summary>
    public class BehaviorManager : Component, ISupportInitialize
    {
        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
        private readonly Dictionary<object, Behavior[]> attached = new Dictionary<object, Behavior[]>();
        public BehaviorManager() { }
        public BehaviorManager(IContainer container) { container?.Add(this); }

        public void SetBehaviors(object target, Behavior[] behaviors)
        {
            if (target == null) return;
            if (attached.TryGetValue(target, out var old)) foreach (var b in old) b.Detach(target);
            attached[target] = behaviors ?? new Behavior[0];
            foreach (var b in attached[target]) b.Attach(target);
        }

        public void Attach<T>(object target, Action<T> configure = null) where T : Behavior, new()
        {
            var behavior = new T();
            configure?.Invoke(behavior);
            SetBehaviors(target, (attached.TryGetValue(target, out var old) ? old : new Behavior[0]).Concat(new[] { behavior }).ToArray());
        }

        public T GetBehavior<T>(object target) where T : Behavior => attached.TryGetValue(target, out var list) ? list.OfType<T>().FirstOrDefault() : null;

        protected override void Dispose(bool disposing)
        {
            if (disposing) { foreach (var pair in attached) foreach (var b in pair.Value) b.Detach(pair.Key); attached.Clear(); }
            base.Dispose(disposing);
        }
    }
}

namespace DevExpress.Utils.Behaviors.Common
{
    public class ProcessCellEventArgs : EventArgs
    {
        public ProcessCellEventArgs(object source, int recordId, string fieldName) { Source = source; RecordId = recordId; FieldName = fieldName; }
        public object Source { get; }
        public int RecordId { get; }
        public string FieldName { get; }
        public bool Disabled { get; set; }
    }

    /// <summary>Decides, cell by cell, which cells are disabled (ProcessingCell).</summary>
    public class DisabledCellEvents : Component
    {
        public DisabledCellEvents() { }
        public DisabledCellEvents(IContainer container) { container?.Add(this); }
        public event EventHandler<ProcessCellEventArgs> ProcessingCell;
        internal bool IsDisabled(object source, int recordId, string fieldName)
        {
            var e = new ProcessCellEventArgs(source, recordId, fieldName);
            ProcessingCell?.Invoke(this, e);
            return e.Disabled;
        }
    }

    /// <summary>Greys out disabled cells of a grid view and keeps them from being edited.</summary>
    public class DisabledCellBehavior : Behavior
    {
        private readonly AppearanceObject appearance;
        private readonly DisabledCellEvents events;
        private readonly string criteria;
        private DisabledCellBehavior(string criteria, AppearanceObject appearance, DisabledCellEvents events) { this.criteria = criteria; this.appearance = appearance; this.events = events; }

        /// <summary>
        /// The source type and criteria are not used to decide anything here. A cell counts as
        /// disabled only when a ProcessingCell handler sets Disabled, and with no
        /// DisabledCellEvents no cell is ever disabled. The library also disables cells whose row
        /// matches the criteria expression.
        /// </summary>
        public static DisabledCellBehavior Create(Type sourceType, string criteria, AppearanceObject appearance, DisabledCellEvents events) => new DisabledCellBehavior(criteria, appearance, events);

        internal override void Attach(object target)
        {
            if (!(target is DevExpress.XtraGrid.Views.Grid.GridView view)) return;
            view.RowCellStyle += View_RowCellStyle;
            view.ShowingEditor += View_ShowingEditor;
        }

        internal override void Detach(object target)
        {
            if (!(target is DevExpress.XtraGrid.Views.Grid.GridView view)) return;
            view.RowCellStyle -= View_RowCellStyle;
            view.ShowingEditor -= View_ShowingEditor;
        }

        private bool Disabled(DevExpress.XtraGrid.Views.Grid.GridView view, int rowHandle, string fieldName) => events != null && events.IsDisabled(view, view.GetDataSourceRowIndex(rowHandle), fieldName);

        private void View_RowCellStyle(object sender, DevExpress.XtraGrid.Views.Grid.RowCellStyleEventArgs e)
        {
            var view = (DevExpress.XtraGrid.Views.Grid.GridView)sender;
            if (e.Column != null && Disabled(view, e.RowHandle, e.Column.FieldName))
            {
                if (appearance != null && (!appearance.BackColor.IsEmpty || !appearance.ForeColor.IsEmpty)) e.Appearance.Assign(appearance);
                else { e.Appearance.BackColor = SystemColors.Control; e.Appearance.ForeColor = SystemColors.GrayText; }
            }
        }

        private void View_ShowingEditor(object sender, CancelEventArgs e)
        {
            var view = (DevExpress.XtraGrid.Views.Grid.GridView)sender;
            if (view.FocusedColumn != null && Disabled(view, view.FocusedRowHandle, view.FocusedColumn.FieldName)) e.Cancel = true;
        }
    }
}

namespace DevExpress.XtraGrid.Extensions
{
    public class GridViewDisabledCellSource { }
}

namespace DevExpress.Utils.DragDrop
{
    [Flags] public enum DragDropActions { None = 0, Copy = 1, Move = 2, Link = 4, All = 7 }
    public enum InsertType { None, Before, After, AsChild }

    public class DragDropEventArgsBase : EventArgs
    {
        internal DragDropEventArgsBase(object source, object target, object data, Point location, int keyState) { Source = source; Target = target; Data = data; Location = location; KeyState = keyState; }
        public object Source { get; }
        public object Target { get; }
        public object Data { get; internal set; }
        /// <summary>The mouse position in screen coordinates.</summary>
        public Point Location { get; }
        public int KeyState { get; }
        public DragDropActions Action { get; set; } = DragDropActions.None;
        public bool Handled { get; set; }
        public InsertType InsertType { get; set; }
        public Size InsertIndicatorSize { get; set; }
        public Cursor Cursor { get; set; }
        public T GetData<T>() where T : class => Data as T;
        public void Default() { if (Action == DragDropActions.None) Action = DragDropActions.Move; }
    }

    public class BeginDragDropEventArgs : DragDropEventArgsBase { internal BeginDragDropEventArgs(object source, object data) : base(source, null, data, Cursor.Position, 0) { } public bool Cancel { get; set; } public Image PreviewImage { get; set; } }
    public class DragEnterEventArgs : DragDropEventArgsBase { internal DragEnterEventArgs(object s, object t, object d, Point l, int k) : base(s, t, d, l, k) { } }
    public class DragOverEventArgs : DragDropEventArgsBase { internal DragOverEventArgs(object s, object t, object d, Point l, int k) : base(s, t, d, l, k) { } }
    public class DragDropEventArgs : DragDropEventArgsBase { internal DragDropEventArgs(object s, object t, object d, Point l, int k) : base(s, t, d, l, k) { } }
    public class DragLeaveEventArgs : DragDropEventArgsBase { internal DragLeaveEventArgs(object s, object t, object d) : base(s, t, d, Cursor.Position, 0) { } }
    public class EndDragDropEventArgs : DragDropEventArgsBase { internal EndDragDropEventArgs(object s, object t, object d, DragDropActions action) : base(s, t, d, Cursor.Position, 0) { Action = action; } }

    public delegate void BeginDragDropEventHandler(object sender, BeginDragDropEventArgs e);
    public delegate void DragEnterEventHandler(object sender, DragEnterEventArgs e);
    public delegate void DragOverEventHandler(object sender, DragOverEventArgs e);
    public delegate void DragDropEventHandler(object sender, DragDropEventArgs e);
    public delegate void DragLeaveEventHandler(object sender, DragLeaveEventArgs e);
    public delegate void EndDragDropEventHandler(object sender, EndDragDropEventArgs e);

    /// <summary>The drag-and-drop events of the controls one DragDropBehavior is attached to.</summary>
    public class DragDropEvents : Component
    {
        public DragDropEvents() { }
        public DragDropEvents(IContainer container) { container?.Add(this); }
        public event BeginDragDropEventHandler BeginDragDrop;
        public event DragEnterEventHandler DragEnter;
        public event DragOverEventHandler DragOver;
        public event DragDropEventHandler DragDrop;
        public event DragLeaveEventHandler DragLeave;
        public event EndDragDropEventHandler EndDragDrop;
        internal void RaiseBegin(BeginDragDropEventArgs e) => BeginDragDrop?.Invoke(this, e);
        internal void RaiseEnter(DragEnterEventArgs e) => DragEnter?.Invoke(this, e);
        internal void RaiseOver(DragOverEventArgs e) => DragOver?.Invoke(this, e);
        internal void RaiseDrop(DragDropEventArgs e) => DragDrop?.Invoke(this, e);
        internal void RaiseLeave(DragLeaveEventArgs e) => DragLeave?.Invoke(this, e);
        internal void RaiseEnd(EndDragDropEventArgs e) => EndDragDrop?.Invoke(this, e);
    }

    /// <summary>
    /// Lets the user drag selected items out of a control (tree list nodes) and drop them on controls having the behaviour.
    /// The DragOver handlers choose the action; the drop is raised as DragDrop on the target's events.
    /// </summary>
    public class DragDropBehavior : DevExpress.Utils.Behaviors.Behavior
    {
        private sealed class Payload { public Control Source; public object Data; public DragDropBehavior Behavior; }
        private readonly bool allowDrop, allowDrag;
        private readonly DragDropEvents events;
        private Point downPoint;
        private bool mouseDown;

        private DragDropBehavior(bool allowDrop, bool allowDrag, DragDropEvents events) { this.allowDrop = allowDrop; this.allowDrag = allowDrag; this.events = events; }

        /// <summary>
        /// previewVisible, insertIndicatorVisible and sourceType are ignored. The stub draws no
        /// drag preview and no insert indicator, unlike the library, which shows both when they are
        /// set.
        /// </summary>
        public static DragDropBehavior Create(Type sourceType, bool previewVisible, bool insertIndicatorVisible, bool allowDrop, bool allowDrag, DragDropEvents events) => new DragDropBehavior(allowDrop, allowDrag, events);
        public static DragDropBehavior Create(Type sourceType, bool previewVisible, bool insertIndicatorVisible, bool allowDrop, DragDropEvents events) => new DragDropBehavior(allowDrop, true, events);

        internal override void Attach(object target)
        {
            if (!(target is Control c)) return;
            c.AllowDrop = allowDrop;
            c.MouseDown += Control_MouseDown;
            c.MouseMove += Control_MouseMove;
            c.MouseUp += Control_MouseUp;
            c.DragEnter += Control_DragEnter;
            c.DragOver += Control_DragOver;
            c.DragDrop += Control_DragDrop;
            c.DragLeave += Control_DragLeave;
        }

        internal override void Detach(object target)
        {
            if (!(target is Control c)) return;
            c.MouseDown -= Control_MouseDown;
            c.MouseMove -= Control_MouseMove;
            c.MouseUp -= Control_MouseUp;
            c.DragEnter -= Control_DragEnter;
            c.DragOver -= Control_DragOver;
            c.DragDrop -= Control_DragDrop;
            c.DragLeave -= Control_DragLeave;
        }

        private void Control_MouseDown(object sender, MouseEventArgs e) { if (e.Button == MouseButtons.Left) { mouseDown = true; downPoint = e.Location; } }
        private void Control_MouseUp(object sender, MouseEventArgs e) => mouseDown = false;

        private void Control_MouseMove(object sender, MouseEventArgs e)
        {
            if (!allowDrag || !mouseDown || e.Button != MouseButtons.Left) return;
            var drag = SystemInformation.DragSize;
            if (Math.Abs(e.X - downPoint.X) < drag.Width && Math.Abs(e.Y - downPoint.Y) < drag.Height) return;
            mouseDown = false;
            var control = (Control)sender;
            // Only a TreeList source supplies drag data, which is its selected nodes. Dragging
            // from any other control starts with null data, whereas the library also supplies the
            // dragged rows of a grid view.
            object data = control is DevExpress.XtraTreeList.TreeList tree ? (object)tree.Selection.ToArray() : null;
            var begin = new BeginDragDropEventArgs(control, data);
            events?.RaiseBegin(begin);
            if (begin.Cancel) return;
            var payload = new Payload { Source = control, Data = begin.Data, Behavior = this };
            var effect = control.DoDragDrop(new DataObject(typeof(Payload).FullName, payload), DragDropEffects.Move | DragDropEffects.Copy | DragDropEffects.Link);
            events?.RaiseEnd(new EndDragDropEventArgs(control, null, payload.Data, effect == DragDropEffects.Move ? DragDropActions.Move : effect == DragDropEffects.Copy ? DragDropActions.Copy : DragDropActions.None));
        }

        private static Payload GetPayload(DragEventArgs e) => e.Data.GetDataPresent(typeof(Payload).FullName) ? e.Data.GetData(typeof(Payload).FullName) as Payload : null;

        /// <summary>
        /// Only a WinForms TreeView gets an insert type based on position. For a node 20 pixels
        /// high starting at Top, Y below Top+5 gives Before, Y above Bottom-5 gives After, and
        /// anything between, or off any node, gives AsChild. Every other control gets After,
        /// whereas the library works this out from the row under the mouse.
        /// </summary>
        private static InsertType InsertTypeAt(Control target, Point screen)
        {
            if (target is TreeView tree)
            {
                var p = tree.PointToClient(screen);
                var node = tree.GetNodeAt(p);
                if (node == null) return InsertType.AsChild;
                var b = node.Bounds;
                if (p.Y < b.Top + b.Height / 4) return InsertType.Before;
                if (p.Y > b.Bottom - b.Height / 4) return InsertType.After;
                return InsertType.AsChild;
            }
            return InsertType.After;
        }

        private static DragDropEffects EffectFor(DragDropActions action) => (action & DragDropActions.Move) != 0 ? DragDropEffects.Move : (action & DragDropActions.Copy) != 0 ? DragDropEffects.Copy : (action & DragDropActions.Link) != 0 ? DragDropEffects.Link : DragDropEffects.None;

        private void Control_DragEnter(object sender, DragEventArgs e)
        {
            var payload = GetPayload(e);
            if (payload == null) return;
            var args = new DragEnterEventArgs(payload.Source, sender, payload.Data, new Point(e.X, e.Y), e.KeyState) { Action = DragDropActions.Move };
            events?.RaiseEnter(args);
            e.Effect = EffectFor(args.Action);
        }

        private void Control_DragOver(object sender, DragEventArgs e)
        {
            var payload = GetPayload(e);
            if (payload == null) { e.Effect = DragDropEffects.None; return; }
            var args = new DragOverEventArgs(payload.Source, sender, payload.Data, new Point(e.X, e.Y), e.KeyState) { InsertType = InsertTypeAt((Control)sender, new Point(e.X, e.Y)) };
            events?.RaiseOver(args);
            if (!args.Handled) args.Default();
            e.Effect = EffectFor(args.Action);
        }

        private void Control_DragDrop(object sender, DragEventArgs e)
        {
            var payload = GetPayload(e);
            if (payload == null) return;
            var args = new DragDropEventArgs(payload.Source, sender, payload.Data, new Point(e.X, e.Y), e.KeyState) { Action = EffectToAction(e.Effect), InsertType = InsertTypeAt((Control)sender, new Point(e.X, e.Y)) };
            // The stub only raises the event and never moves or copies the data itself. The
            // library performs its default drop when a handler leaves Handled false.
            events?.RaiseDrop(args);
        }

        private static DragDropActions EffectToAction(DragDropEffects effect) => (effect & DragDropEffects.Move) != 0 ? DragDropActions.Move : (effect & DragDropEffects.Copy) != 0 ? DragDropActions.Copy : DragDropActions.None;

        private void Control_DragLeave(object sender, EventArgs e) => events?.RaiseLeave(new DragLeaveEventArgs(null, sender, null));
    }
}
