/*
 * Shows a wait form that lists one layout group per running task, with the tasks grouped under an
 * operation key, and moves the form to sit over a chosen parent form. Callers send commands
 * through ProcessCommand. It runs them one at a time under a lock and hands each to a helper that
 * adds, updates, clears or ends tasks, disables cancel buttons, shows a dialog, or records the
 * parent form. All of these helpers share the _operationsAndTasks map and the child groups of
 * layoutControl1, and the two must be changed together. A cancel button's click goes back to the
 * task wrapper stored in the button's Tag. Most methods are wrapped in the same trace-enter and
 * trace-leave pattern through the static _log.
 */
using DevExpress.Utils;
using DevExpress.Utils.Animation;
using DevExpress.XtraEditors;
using DevExpress.XtraLayout;
using DevExpress.XtraWaitForm;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;


// ReSharper disable LocalizableElement
// ReSharper disable HeuristicUnreachableCode
namespace RenveFen.Forms
{
    /// <summary>
    /// A WaitForm whose height grows as task groups are added. Its width is held at 350 by the size
    /// limits set in InitializeComponent.
    /// </summary>
    public class RenveFenWaitForm : DevExpress.XtraWaitForm.WaitForm
    {
        /// <summary>
        /// Set only by the UpdateParentForm command. While it is null, UpdatePositionFromParentForm
        /// does nothing, so the form keeps the position given at startup.
        /// </summary>
        private Form _parentForm;
        public bool UserHasCanceled;

        private System.ComponentModel.IContainer components;
        private LayoutControl layoutControl1;
        private ProgressPanel progressPanel2;
        private LayoutControlGroup Root;
        private LayoutControlItem lciProgressPanel;
        private EmptySpaceItem emptySpaceItem1;

        /// <summary>
        /// Outer key is the operation key (wrapper.Key) and inner key is the task's TaskId. Each
        /// value is a group that is also a child of layoutControl1, so ClearTask and EndOperation
        /// remove it from both places. An operation's entry exists from its first AddOrUpdateTask
        /// until EndOperation, even when all its tasks have been cleared.
        /// </summary>
        private readonly Dictionary<Guid, Dictionary<Guid, LayoutControlGroup>> _operationsAndTasks = new Dictionary<Guid, Dictionary<Guid, LayoutControlGroup>>();
        /// <summary>
        /// Taken by ProcessCommand, so that command handling, and with it every change to
        /// _operationsAndTasks and the task groups, runs one command at a time.
        /// </summary>
        private readonly object _processCommandLock = new object();

        public RenveFenWaitForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Finds the task's group by operation key and TaskId, or builds one as a label item
        /// followed by a progress item. It then applies whichever title, description, cancel button
        /// and progress settings the task carries. The group is stored last, so a later call with
        /// the same TaskId updates it in place rather than adding a second group.
        /// </summary>
        private void AddOrUpdateTask(WaitOperationManager.WaitOperationTaskWrapper wrapper)
        {
            // Level tag passed to ShouldTrace. ProcessCommand uses "1" and the helpers it calls
            // use "2", so the logger can trace the entry point without the detail.
            var __traceTags = new[] {Tuple.Create("traceLevel", "2")};
            var __parameterNames = new[] {"wrapper"};
            var __parameterValues = new object[] {wrapper};
            // Filled only when entry tracing is on. TraceLeave gets this value and the end
            // timestamp to measure the call.
            long __startOfMethodTimestamp = 0;
            if (_log.ShouldTrace("AddOrUpdateTask(WaitOperationTaskWrapper)", __traceTags, __parameterNames, __parameterValues))
            {
                _log.TraceEnter("AddOrUpdateTask(WaitOperationTaskWrapper)", __traceTags, __parameterNames, __parameterValues);
                __startOfMethodTimestamp = Stopwatch.GetTimestamp();
            }

            try
            {
                // Worked out before the operation key is inserted, so it is true only when no
                // operation at all is registered. For example, the first task after startup, or
                // after EndOperation has removed every operation, re-centers the form over its
                // parent.
                bool isInitialTask = !_operationsAndTasks.Any();
                // A new operation key gets an empty task map here, so the lookup on the next line
                // cannot fail.
                if (!_operationsAndTasks.ContainsKey(wrapper.Key))
                    _operationsAndTasks[wrapper.Key] = new Dictionary<Guid, LayoutControlGroup>();
                var tasksInOperation = _operationsAndTasks[wrapper.Key];
                var task = wrapper.WaitOperationTask;

                // Holds layout until ResumeLayout below, so adding the items and controls does not
                // re-layout the form after each step.
                SuspendLayout();
                LayoutControlGroup group;
                LayoutControlItem label;
                LayoutControlItem control;
                // A new group always gets its items in the order label then progress. The else
                // branch depends on that order to find them by index.
                if (!tasksInOperation.TryGetValue(task.TaskId, out group))
                {
                    group = layoutControl1.AddGroup();
                    group.AppearanceGroup.BackColor = Color.White;
                    group.AppearanceGroup.BackColor2 = Color.White;
                    group.AppearanceGroup.Options.UseBackColor = true;
                    group.AppearanceGroup.Font = new Font("Segoe UI", 8.25F);
                    // Padding is left, right, top, bottom, so each task group gets 20 pixels of
                    // space above it.
                    group.Spacing = new DevExpress.XtraLayout.Utils.Padding(10, 10, 20, 10);

                    label = group.AddItem();
                    var labelControl = new LabelControl();
                    labelControl.Appearance.TextOptions.WordWrap = WordWrap.Wrap;
                    // Vertical auto-size lets a long, wrapped description make the label taller
                    // instead of being cut off at the fixed form width.
                    labelControl.AutoSizeMode = LabelAutoSizeMode.Vertical;
                    label.Control = labelControl;
                    label.TextVisible = false;

                    // Starts with no control. The switch below puts a marquee or progress bar into
                    // it; any other ProgressBarType leaves it empty.
                    control = group.AddItem();
                    control.TextVisible = false;
                    control.Text = string.Empty;
                }
                else
                {
                    // Index 0 is the label and index 1 is the progress item, as created above. A
                    // cancel item, if there is one, is added later and comes after them.
                    label = group.Items[0] as LayoutControlItem;
                    control = group.Items[1] as LayoutControlItem;
                }

                group.GroupStyle = GroupStyle.Light;
                // A null Title or Description keeps the text already shown, so an update can carry
                // only the fields that changed.
                if (task.Title != null)
                    group.Text = task.Title;

                if (task.Description != null)
                    (label.Control as LabelControl).Text = task.Description;

                // The name lookup makes sure a group gets only one cancel button, however many
                // updates say the task is cancellable. The button's Tag keeps the wrapper from the
                // call that created it, and the click handler uses that wrapper.
                if (wrapper.Cancellable && group.Items.FindByName("CancelButton") == null)
                {
                    var button = new Button
                    {
                        Text = "Cancel",
                        Tag = wrapper,
                    };
                    button.Click += CancelButton_Click;
                    var cancelItem = group.AddItem();
                    cancelItem.Name = "CancelButton";
                    cancelItem.Control = button;
                    cancelItem.TextVisible = false;
                }

                switch (task.ProgressBarType)
                {
                    case WaitFormProgressBarType.Marquee:
                    {
                        // Exact type check: a missing control (null) or a control of another type
                        // is replaced with a new marquee bar, and an existing marquee is kept.
                        if (control.Control?.GetType() != typeof(MarqueeProgressBarControl))
                        {
                            var bar = new MarqueeProgressBarControl {MinimumSize = new Size(200, 20)};
                            bar.Properties.ShowTitle = false;
                            control.Control = bar;
                        }

                        break;
                    }
                    case WaitFormProgressBarType.Progress:
                    {
                        ProgressBarControl bar;
                        // Also true when the item holds a marquee bar, so switching a task from
                        // Marquee to Progress swaps the bar type in the same group.
                        if (control.Control?.GetType() != typeof(ProgressBarControl))
                        {
                            bar = new ProgressBarControl {MinimumSize = new Size(200, 20)};
                            bar.Properties.ShowTitle = true;
                            bar.Properties.FlowAnimationEnabled = true;

                            // The swap runs between BeginUpdate and EndUpdate, so the layout is
                            // recalculated once. The old control's Parent is cleared so it no
                            // longer sits in the layout control's Controls.
                            layoutControl1.BeginUpdate();
                            var oldControl = control.Control;
                            control.Control = bar;
                            if (oldControl != null)
                                oldControl.Parent = null;
                            layoutControl1.EndUpdate();
                        }
                        else
                        {
                            bar = control.Control as ProgressBarControl;
                        }

                        // Maximum changes only when the task supplies one; otherwise the bar keeps
                        // its earlier maximum. Position is set on every call, so with Maximum 200
                        // and ProgressCurrentValue 50 the bar shows one quarter full.
                        if (task.ProgressMaxValue.HasValue)
                            bar.Properties.Maximum = task.ProgressMaxValue.Value;
                        bar.Position = task.ProgressCurrentValue;
                        break;
                    }
                }

                // Runs on both the new and the existing path, so the progress item never shows a
                // caption next to its bar.
                control.TextVisible = false;
                control.Text = string.Empty;
                ResumeLayout();

                // For an existing task this stores the same group again. For a new task it makes
                // later updates, ClearTask and EndOperation able to find the group.
                tasksInOperation[task.TaskId] = group;

                if (isInitialTask)
                    UpdatePositionFromParentForm(true);
            }
            catch (Exception __dbExceptionVariable)
            {
                Exception __dbException = __dbExceptionVariable;
                var __exceptionNames = new[] {"$exception"};
                var __exceptionValues = new object[] {__dbException};
                if (_log.ShouldTrace("AddOrUpdateTask(WaitOperationTaskWrapper)", __traceTags, __exceptionNames, __exceptionValues))
                {
                    _log.TraceLeave("AddOrUpdateTask(WaitOperationTaskWrapper)", __traceTags, __startOfMethodTimestamp, Stopwatch.GetTimestamp(), __exceptionNames, __exceptionValues);
                }
                throw;
            }

            if (_log.ShouldTrace("AddOrUpdateTask(WaitOperationTaskWrapper)", __traceTags, null, null))
            {
                _log.TraceLeave("AddOrUpdateTask(WaitOperationTaskWrapper)", __traceTags, __startOfMethodTimestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Disables the clicked button and changes its caption before calling RequestCancellation
        /// on the wrapper in its Tag, so a second click cannot request cancellation again.
        /// </summary>
        private void CancelButton_Click(object sender, EventArgs e)
        {
            var __traceTags = new[] {Tuple.Create("traceLevel", "2")};
            var __parameterNames = new[] {"sender", "e"};
            var __parameterValues = new object[] {sender, e};
            long __startOfMethodTimestamp = 0;
            if (_log.ShouldTrace("CancelButton_Click(Object, EventArgs)", __traceTags, __parameterNames, __parameterValues))
            {
                _log.TraceEnter("CancelButton_Click(Object, EventArgs)", __traceTags, __parameterNames, __parameterValues);
                __startOfMethodTimestamp = Stopwatch.GetTimestamp();
            }

            try
            {
                (sender as Button).Enabled = false;
                (sender as Button).Text = "Cancelling operation...";
                ((sender as Button).Tag as WaitOperationManager.WaitOperationTaskWrapper).RequestCancellation();
            }
            catch (Exception __dbExceptionVariable)
            {
                Exception __dbException = __dbExceptionVariable;
                var __exceptionNames = new[] {"$exception"};
                var __exceptionValues = new object[] {__dbException};
                if (_log.ShouldTrace("CancelButton_Click(Object, EventArgs)", __traceTags, __exceptionNames, __exceptionValues))
                {
                    _log.TraceLeave("CancelButton_Click(Object, EventArgs)", __traceTags, __startOfMethodTimestamp, Stopwatch.GetTimestamp(), __exceptionNames, __exceptionValues);
                }
                throw;
            }

            if (_log.ShouldTrace("CancelButton_Click(Object, EventArgs)", __traceTags, null, null))
            {
                _log.TraceLeave("CancelButton_Click(Object, EventArgs)", __traceTags, __startOfMethodTimestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Shows the cancelling state for an operation: it walks the operation's groups in
        /// dictionary order and disables each cancel button until it reaches a group that has none.
        /// It does not call RequestCancellation. An unknown key does nothing.
        /// </summary>
        private void CancelOperation(Guid operationKey)
        {
            var __traceTags = new[] {Tuple.Create("traceLevel", "2")};
            var __parameterNames = new[] {"operationKey"};
            var __parameterValues = new object[] {operationKey};
            long __startOfMethodTimestamp = 0;
            if (_log.ShouldTrace("CancelOperation(Guid)", __traceTags, __parameterNames, __parameterValues))
            {
                _log.TraceEnter("CancelOperation(Guid)", __traceTags, __parameterNames, __parameterValues);
                __startOfMethodTimestamp = Stopwatch.GetTimestamp();
            }

            try
            {
                if (_operationsAndTasks.ContainsKey(operationKey))
                {
                    var tasksInOperation = _operationsAndTasks[operationKey];
                    foreach (var task in tasksInOperation)
                    {
                        if (!(task.Value.Items.FindByName("CancelButton") is LayoutControlItem cancelItem))
                            break;
                        (cancelItem.Control as Button).Enabled = false;
                        (cancelItem.Control as Button).Text = "Cancelling operation...";
                    }
                }
            }
            catch (Exception __dbExceptionVariable)
            {
                Exception __dbException = __dbExceptionVariable;
                var __exceptionNames = new[] {"$exception"};
                var __exceptionValues = new object[] {__dbException};
                if (_log.ShouldTrace("CancelOperation(Guid)", __traceTags, __exceptionNames, __exceptionValues))
                {
                    _log.TraceLeave("CancelOperation(Guid)", __traceTags, __startOfMethodTimestamp, Stopwatch.GetTimestamp(), __exceptionNames, __exceptionValues);
                }
                throw;
            }

            if (_log.ShouldTrace("CancelOperation(Guid)", __traceTags, null, null))
            {
                _log.TraceLeave("CancelOperation(Guid)", __traceTags, __startOfMethodTimestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Removes one task's group from the layout and from its operation's map. Both lookups must
        /// succeed, or nothing happens. The operation's entry stays even when it becomes empty, so
        /// the next AddOrUpdateTask does not count as the initial task and does not re-center the
        /// form.
        /// </summary>
        private void ClearTask(WaitOperationManager.WaitOperationTaskWrapper wrapper)
        {
            var __traceTags = new[] {Tuple.Create("traceLevel", "2")};
            var __parameterNames = new[] {"wrapper"};
            var __parameterValues = new object[] {wrapper};
            long __startOfMethodTimestamp = 0;
            if (_log.ShouldTrace("ClearTask(WaitOperationTaskWrapper)", __traceTags, __parameterNames, __parameterValues))
            {
                _log.TraceEnter("ClearTask(WaitOperationTaskWrapper)", __traceTags, __parameterNames, __parameterValues);
                __startOfMethodTimestamp = Stopwatch.GetTimestamp();
            }

            try
            {
                if (_operationsAndTasks.TryGetValue(wrapper.Key, out Dictionary<Guid, LayoutControlGroup> tasksInOperation)
                    && tasksInOperation.TryGetValue(wrapper.WaitOperationTask.TaskId, out LayoutControlGroup existingTask))
                {
                    layoutControl1.Remove(existingTask, true);
                    tasksInOperation.Remove(wrapper.WaitOperationTask.TaskId);
                }
            }
            catch (Exception __dbExceptionVariable)
            {
                Exception __dbException = __dbExceptionVariable;
                var __exceptionNames = new[] {"$exception"};
                var __exceptionValues = new object[] {__dbException};
                if (_log.ShouldTrace("ClearTask(WaitOperationTaskWrapper)", __traceTags, __exceptionNames, __exceptionValues))
                {
                    _log.TraceLeave("ClearTask(WaitOperationTaskWrapper)", __traceTags, __startOfMethodTimestamp, Stopwatch.GetTimestamp(), __exceptionNames, __exceptionValues);
                }
                throw;
            }

            if (_log.ShouldTrace("ClearTask(WaitOperationTaskWrapper)", __traceTags, null, null))
            {
                _log.TraceLeave("ClearTask(WaitOperationTaskWrapper)", __traceTags, __startOfMethodTimestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Shows the bridge's dialog with this form as owner and passes the dialog's result back to
        /// the bridge through SetResult. It runs inside the lock in ProcessCommand, so other
        /// commands wait until Show returns.
        /// </summary>
        private void ShowDialog(WaitOperationManager.WaitOperationDialogBridge bridge)
        {
            var __traceTags = new[] {Tuple.Create("traceLevel", "2")};
            var __parameterNames = new[] {"bridge"};
            var __parameterValues = new object[] {bridge};
            long __startOfMethodTimestamp = 0;
            if (_log.ShouldTrace("ShowDialog(WaitOperationDialogBridge)", __traceTags, __parameterNames, __parameterValues))
            {
                _log.TraceEnter("ShowDialog(WaitOperationDialogBridge)", __traceTags, __parameterNames, __parameterValues);
                __startOfMethodTimestamp = Stopwatch.GetTimestamp();
            }

            try
            {
                var result = bridge.Dialog.Show(this);
                bridge.SetResult(result);
            }
            catch (Exception __dbExceptionVariable)
            {
                Exception __dbException = __dbExceptionVariable;
                var __exceptionNames = new[] {"$exception"};
                var __exceptionValues = new object[] {__dbException};
                if (_log.ShouldTrace("ShowDialog(WaitOperationDialogBridge)", __traceTags, __exceptionNames, __exceptionValues))
                {
                    _log.TraceLeave("ShowDialog(WaitOperationDialogBridge)", __traceTags, __startOfMethodTimestamp, Stopwatch.GetTimestamp(), __exceptionNames, __exceptionValues);
                }
                throw;
            }

            if (_log.ShouldTrace("ShowDialog(WaitOperationDialogBridge)", __traceTags, null, null))
            {
                _log.TraceLeave("ShowDialog(WaitOperationDialogBridge)", __traceTags, __startOfMethodTimestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Single entry point for commands. cmd must be a ProgressWaitFormCommand, and arg depends
        /// on it: a task wrapper for AddOrUpdateTask and ClearTask, a boxed Guid for
        /// CancelOperation and EndOperation, a Form for UpdateParentForm, and a dialog bridge for
        /// ShowDialog. For example, sending EndOperation with an operation's Guid removes all of
        /// that operation's groups.
        /// </summary>
        public override void ProcessCommand(Enum cmd, object arg)
        {
            var __traceTags = new[] {Tuple.Create("traceLevel", "1")};
            var __parameterNames = new[] {"cmd", "arg"};
            var __parameterValues = new object[] {cmd, arg};
            long __startOfMethodTimestamp = 0;
            if (_log.ShouldTrace("ProcessCommand(Enum, Object)", __traceTags, __parameterNames, __parameterValues))
            {
                _log.TraceEnter("ProcessCommand(Enum, Object)", __traceTags, __parameterNames, __parameterValues);
                __startOfMethodTimestamp = Stopwatch.GetTimestamp();
            }

            try
            {
                lock (_processCommandLock)
                {
                    // The base handler sees every command first, before the dispatch below. This
                    // includes commands that the switch then rejects.
                    base.ProcessCommand(cmd, arg);
                    switch ((ProgressWaitFormCommand) cmd)
                    {
                        case (ProgressWaitFormCommand.AddOrUpdateTask):
                            AddOrUpdateTask(arg as WaitOperationManager.WaitOperationTaskWrapper);
                            break;
                        case (ProgressWaitFormCommand.CancelOperation):
                            // The Guid is unboxed from arg, so arg must hold a Guid for this
                            // command and for EndOperation.
                            CancelOperation((Guid) arg);
                            break;
                        case (ProgressWaitFormCommand.ClearTask):
                            ClearTask(arg as WaitOperationManager.WaitOperationTaskWrapper);
                            break;
                        case (ProgressWaitFormCommand.EndOperation):
                            EndOperation((Guid) arg);
                            break;
                        case (ProgressWaitFormCommand.UpdateParentForm):
                            // Passing something that is not a Form stores null, which turns
                            // repositioning off. Passing a Form centers the form over it at once,
                            // with force set to true.
                            _parentForm = arg as Form;
                            UpdatePositionFromParentForm(true);
                            break;
                        case (ProgressWaitFormCommand.ShowDialog):
                            ShowDialog(arg as WaitOperationManager.WaitOperationDialogBridge);
                            break;
                        default:
                            // Values outside the six listed commands throw here, inside the lock.
                            // The trace wrapper records the exception and rethrows it to the
                            // caller.
                            throw new ArgumentOutOfRangeException();
                    }
                }
            }
            catch (Exception __dbExceptionVariable)
            {
                Exception __dbException = __dbExceptionVariable;
                var __exceptionNames = new[] {"$exception"};
                var __exceptionValues = new object[] {__dbException};
                if (_log.ShouldTrace("ProcessCommand(Enum, Object)", __traceTags, __exceptionNames, __exceptionValues))
                {
                    _log.TraceLeave("ProcessCommand(Enum, Object)", __traceTags, __startOfMethodTimestamp, Stopwatch.GetTimestamp(), __exceptionNames, __exceptionValues);
                }
                // Rethrows the original exception with its stack after the leave trace, so tracing
                // records failures without swallowing them.
                throw;
            }

            if (_log.ShouldTrace("ProcessCommand(Enum, Object)", __traceTags, null, null))
            {
                _log.TraceLeave("ProcessCommand(Enum, Object)", __traceTags, __startOfMethodTimestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Removes every group of an operation from the layout, then drops the operation's key. An
        /// unknown key does nothing. When no other operation is left, the next AddOrUpdateTask
        /// counts as initial again and re-centers the form.
        /// </summary>
        private void EndOperation(Guid operationKey)
        {
            var __traceTags = new[] {Tuple.Create("traceLevel", "2")};
            var __parameterNames = new[] {"operationKey"};
            var __parameterValues = new object[] {operationKey};
            long __startOfMethodTimestamp = 0;
            if (_log.ShouldTrace("EndOperation(Guid)", __traceTags, __parameterNames, __parameterValues))
            {
                _log.TraceEnter("EndOperation(Guid)", __traceTags, __parameterNames, __parameterValues);
                __startOfMethodTimestamp = Stopwatch.GetTimestamp();
            }

            try
            {
                if (_operationsAndTasks.ContainsKey(operationKey))
                {
                    var tasksInOperation = _operationsAndTasks[operationKey];
                    // The groups are first copied into a list, so they can be visited by index and
                    // removed in the reverse of the dictionary's enumeration order.
                    var tasks = new List<LayoutControlGroup>();
                    foreach (var task in tasksInOperation)
                        tasks.Add(task.Value);
                    for (int i = tasks.Count - 1; i >= 0; i--)
                    {
                        LayoutControlGroup task = tasks[i];
                        // Skips groups already being disposed, so a group is never removed a
                        // second time while its disposal is in progress.
                        if (!task.IsDisposing)
                            layoutControl1.Remove(task, true);
                    }

                    // Runs only after every group has been visited, so the key is not dropped
                    // while groups remain in the layout.
                    _operationsAndTasks.Remove(operationKey);
                }
            }
            catch (Exception __dbExceptionVariable)
            {
                Exception __dbException = __dbExceptionVariable;
                var __exceptionNames = new[] {"$exception"};
                var __exceptionValues = new object[] {__dbException};
                if (_log.ShouldTrace("EndOperation(Guid)", __traceTags, __exceptionNames, __exceptionValues))
                {
                    _log.TraceLeave("EndOperation(Guid)", __traceTags, __startOfMethodTimestamp, Stopwatch.GetTimestamp(), __exceptionNames, __exceptionValues);
                }
                throw;
            }

            if (_log.ShouldTrace("EndOperation(Guid)", __traceTags, null, null))
            {
                _log.TraceLeave("EndOperation(Guid)", __traceTags, __startOfMethodTimestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Hooked to Load in InitializeComponent. It does no work apart from tracing.
        /// </summary>
        void RenveFenWaitForm_Load(object sender, EventArgs e)
        {
            var __traceTags = new[] {Tuple.Create("traceLevel", "2")};
            var __parameterNames = new[] {"sender", "e"};
            var __parameterValues = new object[] {sender, e};
            long __startOfMethodTimestamp = 0;
            if (_log.ShouldTrace("RenveFenWaitForm_Load(Object, EventArgs)", __traceTags, __parameterNames, __parameterValues))
            {
                _log.TraceEnter("RenveFenWaitForm_Load(Object, EventArgs)", __traceTags, __parameterNames, __parameterValues);
                __startOfMethodTimestamp = Stopwatch.GetTimestamp();
            }

            if (_log.ShouldTrace("RenveFenWaitForm_Load(Object, EventArgs)", __traceTags, null, null))
            {
                _log.TraceLeave("RenveFenWaitForm_Load(Object, EventArgs)", __traceTags, __startOfMethodTimestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Re-centers without force, so a resize moves the form only when its bounds are no longer
        /// fully inside the parent's screen working area. This happens, for example, when new task
        /// groups make the form grow past the bottom of that area.
        /// </summary>
        void RenveFenWaitForm_Resize(object sender, EventArgs e)
        {
            var __traceTags = new[] {Tuple.Create("traceLevel", "2")};
            var __parameterNames = new[] {"sender", "e"};
            var __parameterValues = new object[] {sender, e};
            long __startOfMethodTimestamp = 0;
            if (_log.ShouldTrace("RenveFenWaitForm_Resize(Object, EventArgs)", __traceTags, __parameterNames, __parameterValues))
            {
                _log.TraceEnter("RenveFenWaitForm_Resize(Object, EventArgs)", __traceTags, __parameterNames, __parameterValues);
                __startOfMethodTimestamp = Stopwatch.GetTimestamp();
            }

            try
            {
                UpdatePositionFromParentForm();
            }
            catch (Exception __dbExceptionVariable)
            {
                Exception __dbException = __dbExceptionVariable;
                var __exceptionNames = new[] {"$exception"};
                var __exceptionValues = new object[] {__dbException};
                if (_log.ShouldTrace("RenveFenWaitForm_Resize(Object, EventArgs)", __traceTags, __exceptionNames, __exceptionValues))
                {
                    _log.TraceLeave("RenveFenWaitForm_Resize(Object, EventArgs)", __traceTags, __startOfMethodTimestamp, Stopwatch.GetTimestamp(), __exceptionNames, __exceptionValues);
                }
                throw;
            }

            if (_log.ShouldTrace("RenveFenWaitForm_Resize(Object, EventArgs)", __traceTags, null, null))
            {
                _log.TraceLeave("RenveFenWaitForm_Resize(Object, EventArgs)", __traceTags, __startOfMethodTimestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Centers the form over _parentForm. It does so always when force is true; otherwise only
        /// when the form's rectangle does not fit entirely inside the working area of the parent's
        /// screen. The work runs through Invoke, so it happens on the form's UI thread even when a
        /// command arrives from another thread.
        /// </summary>
        private void UpdatePositionFromParentForm(bool force = false)
        {
            var __traceTags = new[] {Tuple.Create("traceLevel", "2")};
            var __parameterNames = new[] {"force"};
            var __parameterValues = new object[] {force};
            long __startOfMethodTimestamp = 0;
            if (_log.ShouldTrace("UpdatePositionFromParentForm(Boolean)", __traceTags, __parameterNames, __parameterValues))
            {
                _log.TraceEnter("UpdatePositionFromParentForm(Boolean)", __traceTags, __parameterNames, __parameterValues);
                __startOfMethodTimestamp = Stopwatch.GetTimestamp();
            }

            try
            {
                if (_parentForm != null)
                {
                    this.Invoke(new Action(() =>
                    {
                        // Screen.GetWorkingArea uses the screen that holds the parent form and
                        // leaves out areas such as the taskbar. Contains is true only when the
                        // whole form rectangle lies inside that area.
                        if (force || !Screen.GetWorkingArea(_parentForm).Contains(new Rectangle(Location, Size)))
                        {
                            // The offsets use the client size, not the outer size. With parent
                            // Left 100 and Width 800 and a client width of 348, Left = 100 + 400 -
                            // 174 = 326. With parent Top 50 and Height 600 and a client height of
                            // 98, Top = 50 + 300 - 49 = 301.
                            Left = _parentForm.Left + (_parentForm.Width / 2) - (ClientRectangle.Width / 2);
                            Top = _parentForm.Top + (_parentForm.Height / 2) - (ClientRectangle.Height / 2);
                        }
                    }));
                }
            }
            catch (Exception __dbExceptionVariable)
            {
                Exception __dbException = __dbExceptionVariable;
                var __exceptionNames = new[] {"$exception"};
                var __exceptionValues = new object[] {__dbException};
                if (_log.ShouldTrace("UpdatePositionFromParentForm(Boolean)", __traceTags, __exceptionNames, __exceptionValues))
                {
                    _log.TraceLeave("UpdatePositionFromParentForm(Boolean)", __traceTags, __startOfMethodTimestamp, Stopwatch.GetTimestamp(), __exceptionNames, __exceptionValues);
                }
                throw;
            }

            if (_log.ShouldTrace("UpdatePositionFromParentForm(Boolean)", __traceTags, null, null))
            {
                _log.TraceLeave("UpdatePositionFromParentForm(Boolean)", __traceTags, __startOfMethodTimestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// The components container is disposed only during explicit disposal and only when it
        /// exists. base.Dispose always runs after it, which disposes the layout control and the
        /// groups still inside it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            var __traceTags = new[] {Tuple.Create("traceLevel", "2")};
            var __parameterNames = new[] {"disposing"};
            var __parameterValues = new object[] {disposing};
            long __startOfMethodTimestamp = 0;
            if (_log.ShouldTrace("Dispose(Boolean)", __traceTags, __parameterNames, __parameterValues))
            {
                _log.TraceEnter("Dispose(Boolean)", __traceTags, __parameterNames, __parameterValues);
                __startOfMethodTimestamp = Stopwatch.GetTimestamp();
            }

            try
            {
                // The null check skips the container when it was never created.
                if (disposing && (components != null))
                {
                    components.Dispose();
                }

                base.Dispose(disposing);
            }
            catch (Exception __dbExceptionVariable)
            {
                Exception __dbException = __dbExceptionVariable;
                var __exceptionNames = new[] {"$exception"};
                var __exceptionValues = new object[] {__dbException};
                if (_log.ShouldTrace("Dispose(Boolean)", __traceTags, __exceptionNames, __exceptionValues))
                {
                    _log.TraceLeave("Dispose(Boolean)", __traceTags, __startOfMethodTimestamp, Stopwatch.GetTimestamp(), __exceptionNames, __exceptionValues);
                }
                throw;
            }

            if (_log.ShouldTrace("Dispose(Boolean)", __traceTags, null, null))
            {
                _log.TraceLeave("Dispose(Boolean)", __traceTags, __startOfMethodTimestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Builds the starting layout: a root group that flows top-down and holds the animated
        /// progress panel with a 20-pixel spacer below it. The form auto-sizes with GrowAndShrink
        /// and has width limits of 350. Its height can grow from 100 up to 5000 as AddOrUpdateTask
        /// adds groups to layoutControl1. The Load and Resize handlers are attached here.
        /// </summary>
        private void InitializeComponent()
        {
            var __traceTags = new[] {Tuple.Create("traceLevel", "2")};
            long __startOfMethodTimestamp = 0;
            if (_log.ShouldTrace("InitializeComponent()", __traceTags, null, null))
            {
                _log.TraceEnter("InitializeComponent()", __traceTags, null, null);
                __startOfMethodTimestamp = Stopwatch.GetTimestamp();
            }

            try
            {
                layoutControl1 = new LayoutControl();
                progressPanel2 = new ProgressPanel();
                Root = new LayoutControlGroup();
                lciProgressPanel = new LayoutControlItem();
                emptySpaceItem1 = new EmptySpaceItem();
                ((System.ComponentModel.ISupportInitialize)layoutControl1).BeginInit();
                layoutControl1.SuspendLayout();
                ((System.ComponentModel.ISupportInitialize)Root).BeginInit();
                ((System.ComponentModel.ISupportInitialize)lciProgressPanel).BeginInit();
                ((System.ComponentModel.ISupportInitialize)emptySpaceItem1).BeginInit();
                SuspendLayout();
                // 
                // layoutControl1
                // 
                layoutControl1.AllowCustomization = false;
                layoutControl1.AutoScroll = false;
                layoutControl1.AutoSize = true;
                layoutControl1.BackColor = Color.White;
                layoutControl1.Controls.Add(progressPanel2);
                layoutControl1.Dock = DockStyle.Fill;
                layoutControl1.Location = new Point(0, 0);
                layoutControl1.MaximumSize = new Size(348, 5000);
                layoutControl1.MinimumSize = new Size(348, 98);
                layoutControl1.Name = "layoutControl1";
                layoutControl1.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new Rectangle(396, 0, 650, 400);
                layoutControl1.OptionsView.EnableTransparentBackColor = false;
                layoutControl1.Padding = new Padding(15);
                layoutControl1.Root = Root;
                layoutControl1.Size = new Size(348, 98);
                layoutControl1.TabIndex = 2;
                layoutControl1.Text = "layoutControl1";
                // 
                // progressPanel2
                // 
                progressPanel2.Appearance.BackColor = Color.Transparent;
                progressPanel2.Appearance.ForeColor = Color.FromArgb(30, 98, 163);
                progressPanel2.Appearance.Options.UseBackColor = true;
                progressPanel2.Appearance.Options.UseForeColor = true;
                progressPanel2.Appearance.Options.UseTextOptions = true;
                progressPanel2.Appearance.TextOptions.HAlignment = HorzAlignment.Center;
                progressPanel2.Appearance.TextOptions.VAlignment = VertAlignment.Center;
                progressPanel2.Appearance.TextOptions.WordWrap = WordWrap.Wrap;
                progressPanel2.AppearanceCaption.Options.UseTextOptions = true;
                progressPanel2.AppearanceCaption.TextOptions.HAlignment = HorzAlignment.Center;
                progressPanel2.AppearanceCaption.TextOptions.VAlignment = VertAlignment.Center;
                progressPanel2.AppearanceCaption.TextOptions.WordWrap = WordWrap.Wrap;
                progressPanel2.AppearanceDescription.Options.UseTextOptions = true;
                progressPanel2.AppearanceDescription.TextOptions.HAlignment = HorzAlignment.Center;
                progressPanel2.AppearanceDescription.TextOptions.VAlignment = VertAlignment.Center;
                progressPanel2.AppearanceDescription.TextOptions.WordWrap = WordWrap.Wrap;
                progressPanel2.ContentAlignment = ContentAlignment.MiddleCenter;
                progressPanel2.Description = "RenveFen is working...";
                progressPanel2.LineAnimationElementType = LineAnimationElementType.Dots;
                progressPanel2.Location = new Point(4, 4);
                progressPanel2.Margin = new Padding(2);
                progressPanel2.MaximumSize = new Size(340, 66);
                progressPanel2.MinimumSize = new Size(340, 66);
                progressPanel2.Name = "progressPanel2";
                progressPanel2.Size = new Size(340, 66);
                progressPanel2.StyleController = layoutControl1;
                progressPanel2.TabIndex = 5;
                progressPanel2.Text = "progressPanel2";
                // 
                // Root
                // 
                Root.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
                Root.FlowDirection = FlowDirection.TopDown;
                Root.GroupBordersVisible = false;
                Root.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {lciProgressPanel, emptySpaceItem1});
                Root.Name = "Root";
                Root.Size = new Size(348, 98);
                Root.TextVisible = false;
                // 
                // lciProgressPanel
                // 
                lciProgressPanel.ContentHorzAlignment = HorzAlignment.Center;
                lciProgressPanel.ContentVertAlignment = VertAlignment.Center;
                lciProgressPanel.Location = new Point(0, 0);
                lciProgressPanel.Name = "lciProgressPanel";
                lciProgressPanel.Size = new Size(328, 58);
                lciProgressPanel.TextSize = new Size(0, 0);
                lciProgressPanel.TextVisible = false;
                // 
                // emptySpaceItem1
                // 
                emptySpaceItem1.AllowHotTrack = false;
                emptySpaceItem1.Location = new Point(0, 58);
                emptySpaceItem1.MaxSize = new Size(269, 20);
                emptySpaceItem1.MinSize = new Size(269, 20);
                emptySpaceItem1.Name = "emptySpaceItem1";
                emptySpaceItem1.Size = new Size(328, 20);
                emptySpaceItem1.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
                emptySpaceItem1.TextSize = new Size(0, 0);
                // 
                // RenveFenWaitForm
                // 
                AutoScaleDimensions = new SizeF(6F, 13F);
                AutoScaleMode = AutoScaleMode.Font;
                AutoSize = true;
                AutoSizeMode = AutoSizeMode.GrowAndShrink;
                ClientSize = new Size(348, 98);
                Controls.Add(layoutControl1);
                DoubleBuffered = true;
                FormBorderStyle = FormBorderStyle.FixedToolWindow;
                MaximumSize = new Size(350, 5000);
                MinimumSize = new Size(350, 100);
                Name = "RenveFenWaitForm";
                ShowOnTopMode = DevExpress.XtraWaitForm.ShowFormOnTopMode.AboveParent;
                StartPosition = FormStartPosition.CenterParent;
                Load += RenveFenWaitForm_Load;
                Resize += RenveFenWaitForm_Resize;
                ((System.ComponentModel.ISupportInitialize)layoutControl1).EndInit();
                layoutControl1.ResumeLayout(false);
                ((System.ComponentModel.ISupportInitialize)Root).EndInit();
                ((System.ComponentModel.ISupportInitialize)lciProgressPanel).EndInit();
                ((System.ComponentModel.ISupportInitialize)emptySpaceItem1).EndInit();
                ResumeLayout(false);
                PerformLayout();
            }
            catch (Exception __dbExceptionVariable)
            {
                Exception __dbException = __dbExceptionVariable;
                var __exceptionNames = new[] {"$exception"};
                var __exceptionValues = new object[] {__dbException};
                if (_log.ShouldTrace("InitializeComponent()", __traceTags, __exceptionNames, __exceptionValues))
                {
                    _log.TraceLeave("InitializeComponent()", __traceTags, __startOfMethodTimestamp, Stopwatch.GetTimestamp(), __exceptionNames, __exceptionValues);
                }
                throw;
            }

            if (_log.ShouldTrace("InitializeComponent()", __traceTags, null, null))
            {
                _log.TraceLeave("InitializeComponent()", __traceTags, __startOfMethodTimestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }
        /// <summary>
        /// One logger shared by all instances. Every traced method passes its own signature string
        /// to ShouldTrace, TraceEnter and TraceLeave.
        /// </summary>
        private static LoggerAdapter _log = LogManagerAdapter.GetLogger(typeof(RenveFenWaitForm));

        /// <summary>
        /// Commands read by ProcessCommand, each tied to the argument type it expects. A value
        /// outside these six makes ProcessCommand throw ArgumentOutOfRangeException.
        /// </summary>
        public enum ProgressWaitFormCommand
        {
            /// <summary>
            /// arg is the Form to center over. A non-Form argument clears the parent, and
            /// repositioning stops.
            /// </summary>
            UpdateParentForm,
            /// <summary>
            /// arg is a task wrapper. The first task for an empty form also re-centers it.
            /// </summary>
            AddOrUpdateTask,
            /// <summary>
            /// arg is a task wrapper. Only that task's group is removed.
            /// </summary>
            ClearTask,
            /// <summary>
            /// arg is a Guid operation key. All of that operation's groups and the key itself are
            /// removed.
            /// </summary>
            EndOperation,
            /// <summary>
            /// arg is a dialog bridge. The dialog result is passed back through the bridge's
            /// SetResult.
            /// </summary>
            ShowDialog,
            /// <summary>
            /// arg is a Guid operation key. It only changes the buttons on the form and does not
            /// request cancellation.
            /// </summary>
            CancelOperation
        }
    }
}
