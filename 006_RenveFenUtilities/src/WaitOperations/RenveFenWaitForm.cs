/*
 * Shows a progress wait window that builds one panel per task: a title, a wrapping description, a
 * progress bar and, for cancellable work, a Cancel button. Commands arrive through ProcessCommand,
 * which holds a lock while it sends each one to a handler that adds, updates, clears or ends work.
 * All handlers share _operationsAndTasks, which maps each operation key to its tasks and each task
 * to the layout group drawn for it. The window is centred on the parent form when the first task
 * appears or a new parent is given. On resize it is centred again only if it no longer fits the
 * parent's screen working area. Dialogs are shown with this window passed to them, and their
 * result goes back through a bridge.
 */
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraLayout;
using DevExpress.XtraWaitForm;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using WaitOperationManager = RenveFen.Utilities.WaitOperations.WaitOperationManager;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Utilities.WaitOperations
{
    /// <summary>
    /// The window's contents are created in InitializeComponent, and its task panels are built at
    /// runtime by AddOrUpdateTask.
    /// </summary>
    public class RenveFenWaitForm : WaitForm
    {
        /// <summary>
        /// The outer key is the wrapper's Key, one per operation. The inner key is the task's
        /// TaskId, and its value is the layout group showing that task. A TaskId of Guid.Empty
        /// marks a placeholder, which is dropped when its operation is updated while it is the only
        /// task.
        /// </summary>
        private readonly Dictionary<Guid, Dictionary<Guid, LayoutControlGroup>> _operationsAndTasks = new Dictionary<Guid, Dictionary<Guid, LayoutControlGroup>>();
        /// <summary>
        /// Set only by the UpdateParentForm command. While it is null, UpdatePositionFromParentForm
        /// does nothing.
        /// </summary>
        private Form _parentForm;
        /// <summary>
        /// Makes sure commands are handled one at a time, so the dictionary and layout never see
        /// two commands at once.
        /// </summary>
        private readonly object _processCommandLock = new object();
        public bool UserHasCanceled;
        private IContainer components;
        private LayoutControl layoutControl1;
        private ProgressPanel progressPanel2;
        private LayoutControlGroup Root;
        private LayoutControlItem lciProgressPanel;
        private EmptySpaceItem emptySpaceItem1;
        /// <summary>
        /// Every method wraps its body in a trace scope. On an exception it logs the exception with
        /// LeavingScope and rethrows it, so the scope is closed on both the normal and the failing
        /// path.
        /// </summary>
        private static readonly LoggerAdapter Tracer = LogManagerAdapter.GetLogger(typeof(RenveFenWaitForm));

        public RenveFenWaitForm()
        {
            using (Tracer.EnteringNewScope())
            {
                try
                {
                    InitializeComponent();
                }
                catch (Exception exception)
                {
                    Tracer.LeavingScope(exception: exception);
                    throw;
                }

                Tracer.LeavingScope();
            }
        }

        /// <summary>
        /// Finds or creates the task's group and then refreshes its title, description, Cancel
        /// button and progress bar from the wrapper. The group is stored under wrapper.Key and
        /// TaskId, so a second call with the same pair updates the existing panel instead of adding
        /// another.
        /// </summary>
        private void AddOrUpdateTask(WaitOperationManager.WaitOperationTaskWrapper wrapper)
        {
            using (Tracer.EnteringNewScope(
                arguments: new
                                {
                                    wrapper
                                }
            ))
            {
                try
                {
                    try
                    {
                        // Paired with ResumeLayout in the finally block, so layout restarts even
                        // if building the panel throws partway through.
                        SuspendLayout();

                        // Worked out before anything is added, so it is true only when no
                        // operation entry exists at all. ClearTask leaves an emptied operation
                        // entry in place, so after clearing tasks this stays false until
                        // EndOperation removes the key.
                        var isFirst = !_operationsAndTasks.Any();

                        if (!_operationsAndTasks.ContainsKey(wrapper.Key))
                            _operationsAndTasks[wrapper.Key] = new Dictionary<Guid, LayoutControlGroup>();

                        else if (_operationsAndTasks[wrapper.Key].Count == 1)
                        {
                            // For example, if operation A holds only {Guid.Empty: group}, an
                            // update for task X first removes the placeholder group and then
                            // builds X. If the incoming TaskId is itself Guid.Empty, the
                            // placeholder is removed and then built again.
                            var firstOperationTask = _operationsAndTasks[wrapper.Key].First();

                            // Clear the dummy.
                            if (firstOperationTask.Key == Guid.Empty) ClearTask(wrapper.Key, Guid.Empty);
                        }

                        // Read only after the placeholder may have been removed, so it reflects
                        // the current set of tasks.
                        var operationTasks = _operationsAndTasks[wrapper.Key];

                        var waitOperationTask = wrapper.WaitOperationTask;

                        LayoutControlItem layoutControlItem;
                        LayoutControlItem newItem;

                        // Create a new group when it doesn't exist.
                        if (!operationTasks.TryGetValue(waitOperationTask.TaskId, out var taskLayoutControlGroup))
                        {
                            // A new group always gets the description item at Items[0] and the
                            // progress slot at Items[1], and the Cancel item, if any, comes later.
                            // The else branch depends on this order when it reads the items back
                            // by index.
                            taskLayoutControlGroup = layoutControl1.AddGroup();

                            taskLayoutControlGroup.AppearanceGroup.BackColor = Color.White;
                            taskLayoutControlGroup.AppearanceGroup.BackColor2 = Color.White;
                            taskLayoutControlGroup.AppearanceGroup.Options.UseBackColor = true;
                            taskLayoutControlGroup.AppearanceGroup.Font = new Font("Segoe UI", 8.25f);
                            taskLayoutControlGroup.Spacing = new DevExpress.XtraLayout.Utils.Padding(10, 10, 20, 10);

                            // Add the description label.
                            layoutControlItem = taskLayoutControlGroup.AddItem();

                            // With wrapping on and vertical autosize, a long description makes the
                            // label taller. The form autosizes up to its 5000-pixel maximum
                            // height.
                            var descriptionLabelControl = new LabelControl();
                            descriptionLabelControl.Appearance.TextOptions.WordWrap = WordWrap.Wrap;
                            descriptionLabelControl.AutoSizeMode = LabelAutoSizeMode.Vertical;

                            layoutControlItem.Control = descriptionLabelControl;
                            layoutControlItem.TextVisible = false;

                            // Add the dummy controls.
                            newItem = taskLayoutControlGroup.AddItem();
                            // Starts with no control. The progress switch below puts one in. If
                            // the task's bar type is neither Indeterminate nor Measured, this slot
                            // stays empty.
                            newItem.TextVisible = false;
                            newItem.Text = string.Empty;
                        }
                        else
                        {
                            // Reuses the items created the first time this task was seen, relying
                            // on the index order set up above.
                            layoutControlItem = taskLayoutControlGroup.Items[0] as LayoutControlItem;
                            newItem = taskLayoutControlGroup.Items[1] as LayoutControlItem;
                        }

                        #region Title and description

                        taskLayoutControlGroup.GroupStyle = GroupStyle.Title;

                        // A null title keeps the previous one. Replace removes every "INITIAL-",
                        // not just a leading one, so "INITIAL-Loading" becomes "Loading".
                        if (waitOperationTask.Title != null)
                            taskLayoutControlGroup.Text = waitOperationTask.Title.Replace("INITIAL-", string.Empty);

                        // A null description keeps the label's current text.
                        if (waitOperationTask.Description != null)
                            (layoutControlItem.Control as LabelControl).Text = waitOperationTask.Description;

                        #endregion

                        #region Cancel button

                        // The button is added at most once per group, found by its item name. Its
                        // Tag keeps the wrapper from the call that created it. If a later update
                        // sets Cancellable to false, the button is not removed.
                        if (wrapper.Cancellable && !(taskLayoutControlGroup.Items.FindByName("CancelButton") is LayoutControlItem))
                        {
                            var cancelControl = new Button
                                                {
                                                    Text = "Cancel",
                                                    Tag = wrapper
                                                };

                            // The click handler reads the wrapper back from Tag to request
                            // cancellation.
                            cancelControl.Click += CancelButton_Click;

                            var cancelButton = taskLayoutControlGroup.AddItem();
                            cancelButton.Name = "CancelButton";
                            cancelButton.Control = cancelControl;
                            cancelButton.TextVisible = false;
                        }

                        #endregion

                        #region Progress bar

                        MarqueeProgressBarControl attentionProgressBarControl;
                        ProgressBarControl progressBarControl;

                        // The slot's control is replaced only when its exact type differs from the
                        // one requested. Repeated updates with the same type therefore keep the
                        // same bar and only change its values.
                        switch (waitOperationTask.ProgressBarType)
                        {
                            case WaitFormProgressBarType.Indeterminate:
                                // GetType gives an exact type match. A new, empty slot yields
                                // null, which never matches, so the first update always creates a
                                // bar.
                                if (newItem.Control?.GetType() != typeof(MarqueeProgressBarControl))
                                {
                                    attentionProgressBarControl = new MarqueeProgressBarControl { MinimumSize = new Size(200, 20) };

                                    attentionProgressBarControl.Properties.ShowTitle = false;

                                    newItem.Control = attentionProgressBarControl;
                                }
                                else
                                    attentionProgressBarControl = newItem.Control as MarqueeProgressBarControl;

                                break;
                            case WaitFormProgressBarType.Measured:
                                // Switching to a measured bar is done between BeginUpdate and
                                // EndUpdate, so the swap is laid out once. The old control is then
                                // detached from its parent so it is no longer shown.
                                if (newItem.Control?.GetType() != typeof(ProgressBarControl))
                                {
                                    progressBarControl = new ProgressBarControl { MinimumSize = new Size(200, 20) };

                                    progressBarControl.Properties.ShowTitle = true;
                                    progressBarControl.Properties.FlowAnimationEnabled = true;

                                    layoutControl1.BeginUpdate();

                                    var control = newItem.Control;
                                    newItem.Control = progressBarControl;
                                    if (control != null) control.Parent = null;

                                    layoutControl1.EndUpdate();
                                }
                                else
                                    progressBarControl = newItem.Control as ProgressBarControl;

                                // The maximum changes only when a value is given, but the position
                                // is set on every update. For example, a max of 200 with a current
                                // value of 50 fills the bar a quarter of the way, assuming the
                                // minimum is 0.
                                if (waitOperationTask.ProgressMaxValue != null)
                                    progressBarControl.Properties.Maximum = waitOperationTask.ProgressMaxValue.Value;

                                progressBarControl.Position = waitOperationTask.ProgressCurrentValue;

                                break;
                        }

                        #endregion

                        // The item text is hidden and cleared again on every update, whichever
                        // path created the item.
                        newItem.TextVisible = false;
                        newItem.Text = string.Empty;

                        // Storing the group again for an existing task writes back the same group.
                        // For a new task it registers the group under its TaskId.
                        operationTasks[waitOperationTask.TaskId] = taskLayoutControlGroup;

                        // Centres the window only when this call added the first operation, so
                        // later task updates do not move it.
                        if (isFirst)
                            UpdatePositionFromParentForm(true);
                    }
                    finally
                    {
                        ResumeLayout();
                    }

                    Tracer.LeavingScope();
                }
                catch (Exception exception)
                {
                    Tracer.LeavingScope(exception: exception);
                    throw;
                }
            }
        }

        /// <summary>
        /// Disables the button first so repeated clicks cannot send more requests. It then shows
        /// the pending text and asks the wrapper stored in Tag to cancel.
        /// </summary>
        private void CancelButton_Click(object sender, EventArgs e)
        {
            using (Tracer.EnteringNewScope(
                arguments: new
                                {
                                    sender,
                                    e
                                }
            ))
            {
                try
                {
                    (sender as Button).Enabled = false;
                    (sender as Button).Text = "Cancelling operation...";
                    ((sender as Button).Tag as WaitOperationManager.WaitOperationTaskWrapper).RequestCancellation();
                }
                catch (Exception exception)
                {
                    Tracer.LeavingScope(exception: exception);
                    throw;
                }

                Tracer.LeavingScope();
            }
        }

        /// <summary>
        /// Changes only the display: it disables and relabels the first Cancel button found in the
        /// operation's groups. The break stops after that one button, and nothing is done if the
        /// key or button is missing.
        /// </summary>
        private void CancelOperation(Guid operationKey)
        {
            using (Tracer.EnteringNewScope(
                arguments: new
                                {
                                    operationKey
                                }
            ))
            {
                try
                {
                    if (_operationsAndTasks.TryGetValue(operationKey, out var operationTasks))
                        foreach (var taskLayoutControlGroup in operationTasks.Select(operationTask => operationTask.Value))
                            if (taskLayoutControlGroup.Items.FindByName("CancelButton") is LayoutControlItem cancelButton)
                            {
                                (cancelButton.Control as Button).Enabled = false;
                                (cancelButton.Control as Button).Text = "Cancelling operation...";

                                break;
                            }
                }
                catch (Exception exception)
                {
                    Tracer.LeavingScope(exception: exception);
                    throw;
                }

                Tracer.LeavingScope();
            }
        }

        /// <summary>
        /// Forwards to the key-and-id overload using the wrapper's operation key and its task's
        /// TaskId.
        /// </summary>
        private void ClearTask(WaitOperationManager.WaitOperationTaskWrapper wrapper)
        {
            using (Tracer.EnteringNewScope(
                arguments: new
                                {
                                    wrapper
                                }
            ))
            {
                try
                {
                    ClearTask(wrapper.Key, wrapper.WaitOperationTask.TaskId);
                }
                catch (Exception exception)
                {
                    Tracer.LeavingScope(exception: exception);
                    throw;
                }

                Tracer.LeavingScope();
            }
        }

        /// <summary>
        /// Removes one task's group from the layout and from the inner map. A missing key or task
        /// is silently ignored. The operation's own entry stays, even once it has no tasks left.
        /// </summary>
        private void ClearTask(Guid operationKey, Guid taskId)
        {
            using (Tracer.EnteringNewScope(
                arguments: new
                                {
                                    operationKey,
                                    taskId
                                }
            ))
            {
                try
                {
                    if (_operationsAndTasks.TryGetValue(operationKey, out var operationTasks))
                        if (operationTasks.TryGetValue(taskId, out var taskLayoutControlGroup))
                        {
                            layoutControl1.Remove(taskLayoutControlGroup, true);

                            operationTasks.Remove(taskId);
                        }
                }
                catch (Exception exception)
                {
                    Tracer.LeavingScope(exception: exception);
                    throw;
                }

                Tracer.LeavingScope();
            }
        }

        /// <summary>
        /// Shows the bridge's dialog with this window passed in, then hands the result back through
        /// SetResult for whoever is waiting on the bridge.
        /// </summary>
        private void ShowDialog(WaitOperationManager.WaitOperationDialogBridge bridge)
        {
            using (Tracer.EnteringNewScope(
                arguments: new
                                {
                                    bridge
                                }
            ))
            {
                try
                {
                    var result = bridge.Dialog.Show(this);
                    bridge.SetResult(result);
                }
                catch (Exception exception)
                {
                    Tracer.LeavingScope(exception: exception);
                    throw;
                }

                Tracer.LeavingScope();
            }
        }

        /// <summary>
        /// Holds the lock across the base call and the handler, so commands from any thread run in
        /// order. cmd must be a boxed ProgressWaitFormCommand, or the cast throws. Values not
        /// listed below throw ArgumentOutOfRangeException, and every exception is logged and
        /// rethrown.
        /// </summary>
        public override void ProcessCommand(Enum cmd, object arg)
        {
            using (Tracer.EnteringNewScope(
                arguments: new
                                {
                                    cmd,
                                    arg
                                }
            ))
            {
                try
                {
                    lock (_processCommandLock)
                    {
                        base.ProcessCommand(cmd, arg);

                        switch ((ProgressWaitFormCommand)cmd)
                        {
                            case ProgressWaitFormCommand.AddOrUpdateTask:
                                // The "as" cast turns a missing or wrong-typed arg into null,
                                // which fails at the handler's first member access.
                                AddOrUpdateTask(arg as WaitOperationManager.WaitOperationTaskWrapper);
                                break;

                            case ProgressWaitFormCommand.CancelOperation:
                                // The arg must be a boxed Guid holding the operation key. Any
                                // other type makes the unboxing throw.
                                CancelOperation((Guid)arg);
                                break;

                            case ProgressWaitFormCommand.ClearTask:
                                ClearTask(arg as WaitOperationManager.WaitOperationTaskWrapper);
                                break;

                            // Finishing, cancelling and ending an operation all remove its groups
                            // in the same way.
                            case ProgressWaitFormCommand.EndOperation:
                            case ProgressWaitFormCommand.OperationFinished:
                            case ProgressWaitFormCommand.OperationCancelled:
                                EndOperation((Guid)arg);
                                break;

                            case ProgressWaitFormCommand.UpdateParentForm:
                                // An arg that is not a Form clears the parent, which turns off
                                // repositioning. A real form causes a forced recentre on it.
                                _parentForm = arg as Form;
                                UpdatePositionFromParentForm(true);
                                break;

                            case ProgressWaitFormCommand.ShowDialog:
                                ShowDialog(arg as WaitOperationManager.WaitOperationDialogBridge);
                                break;

                            default:
                                throw new ArgumentOutOfRangeException();
                        }
                    }
                }
                catch (Exception exception)
                {
                    Tracer.LeavingScope(exception: exception);
                    throw;
                }

                Tracer.LeavingScope();
            }
        }

        /// <summary>
        /// Removes every group of the operation and then the operation's entry. If that was the
        /// last entry, the next AddOrUpdateTask counts as first and centres the window again.
        /// </summary>
        private void EndOperation(Guid operationKey)
        {
            using (Tracer.EnteringNewScope(
                arguments: new
                                {
                                    operationKey
                                }
            ))
            {
                try
                {
                    if (_operationsAndTasks.TryGetValue(operationKey, out var operationTasks))
                    {
                        var controlGroups = operationTasks.Select(task => task.Value).ToList();

                        // Reverse the order to dispose the controls properly.
                        for (var index = controlGroups.Count - 1; index >= 0; index--)
                        {
                            var controlGroup = controlGroups[index];
                            // Groups already being disposed are skipped, so they are not removed a
                            // second time.
                            if (!controlGroup.IsDisposing)
                                layoutControl1.Remove(controlGroup, true);
                        }

                        // Removing the key lets a later command with the same key start fresh with
                        // an empty task map.
                        _operationsAndTasks.Remove(operationKey);
                    }
                }
                catch (Exception exception)
                {
                    Tracer.LeavingScope(exception: exception);
                    throw;
                }

                Tracer.LeavingScope();
            }
        }

        /// <summary>
        /// The handler has an empty body, so loading the form only opens and closes a trace scope.
        /// </summary>
        private void RenveFenWaitForm_Load(object sender, EventArgs e)
        {
            using (Tracer.EnteringNewScope(
                arguments: new
                                {
                                    sender,
                                    e
                                }
            ))
            {
                try
                {
                }
                catch (Exception exception)
                {
                    Tracer.LeavingScope(exception: exception);
                    throw;
                }

                Tracer.LeavingScope();
            }
        }

        /// <summary>
        /// Repositions without forcing, so resizing moves the window only when it has grown out of
        /// the parent screen's working area.
        /// </summary>
        private void RenveFenWaitForm_Resize(object sender, EventArgs e)
        {
            using (Tracer.EnteringNewScope(
                arguments: new
                                {
                                    sender,
                                    e
                                }
            ))
            {
                try
                {
                    UpdatePositionFromParentForm();
                }
                catch (Exception exception)
                {
                    Tracer.LeavingScope(exception: exception);
                    throw;
                }

                Tracer.LeavingScope();
            }
        }

        /// <summary>
        /// Works on the UI thread through Invoke and does nothing without a parent form. With force
        /// false, it moves only when the window's bounds are not fully inside the working area of
        /// the screen holding the parent.
        /// </summary>
        private void UpdatePositionFromParentForm(bool force = false)
        {
            using (Tracer.EnteringNewScope(arguments: new { force }))
            {
                try
                {
                    if (_parentForm != null)
                        Invoke(new Action(() =>
                                          {
                                              if (force ||
                                                  !Screen.GetWorkingArea(_parentForm).Contains(new Rectangle(Location, Size)))
                                              {
                                                  // For example, with a parent at Left 100 and Width
                                                  // 800, centerX is 500. A client width of 348 then
                                                  // gives Left = 500 - 174 = 326. The top is found the
                                                  // same way from the heights.
                                                  var centerX = _parentForm.Left + _parentForm.Width / 2;
                                                  var centerY = _parentForm.Top + _parentForm.Height / 2;
                                                  Left = centerX - ClientRectangle.Width / 2;
                                                  Top = centerY - ClientRectangle.Height / 2;
                                              }
                                          }));
                }
                catch (Exception exception)
                {
                    Tracer.LeavingScope(exception: exception);
                    throw;
                }

                Tracer.LeavingScope();
            }
        }

        /// <summary>
        /// Disposes the designer component container, if there is one, before the base form's own
        /// disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            using (Tracer.EnteringNewScope(arguments: new { disposing }))
            {
                try
                {
                    if (disposing && components != null)
                        components.Dispose();

                    base.Dispose(disposing);
                }
                catch (Exception exception)
                {
                    Tracer.LeavingScope(exception: exception);
                    throw;
                }

                Tracer.LeavingScope();
            }
        }

        /// <summary>
        /// Builds the fixed part of the window: a white layout control filling the form and 348
        /// pixels wide, and a borderless root group laid out top-down. The root holds the "working"
        /// progress panel and an empty spacer. The form grows and shrinks with its content between
        /// 350x100 and 350x5000 and stays above all windows.
        /// </summary>
        private void InitializeComponent()
        {
            using (Tracer.EnteringNewScope())
            {
                try
                {
                    layoutControl1 = new LayoutControl();
                    progressPanel2 = new ProgressPanel();
                    Root = new LayoutControlGroup();
                    lciProgressPanel = new LayoutControlItem();
                    emptySpaceItem1 = new EmptySpaceItem();
                    (layoutControl1 as ISupportInitialize).BeginInit();
                    layoutControl1.SuspendLayout();
                    (Root as ISupportInitialize).BeginInit();
                    (lciProgressPanel as ISupportInitialize).BeginInit();
                    (emptySpaceItem1 as ISupportInitialize).BeginInit();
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
                    progressPanel2.LineAnimationElementType = DevExpress.Utils.Animation.LineAnimationElementType.Both;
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
                    Root.EnableIndentsWithoutBorders = DefaultBoolean.True;
                    Root.FlowDirection = FlowDirection.TopDown;
                    Root.GroupBordersVisible = false;
                    Root.Items.AddRange(new BaseLayoutItem[] { lciProgressPanel, emptySpaceItem1 });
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
                    emptySpaceItem1.SizeConstraintsType = SizeConstraintsType.Custom;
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
                    Name = nameof(RenveFenWaitForm);
                    ShowOnTopMode = ShowFormOnTopMode.AboveAll;
                    StartPosition = FormStartPosition.CenterParent;
                    Load += RenveFenWaitForm_Load;
                    Resize += RenveFenWaitForm_Resize;
                    (layoutControl1 as ISupportInitialize).EndInit();
                    layoutControl1.ResumeLayout(false);
                    (Root as ISupportInitialize).EndInit();
                    (lciProgressPanel as ISupportInitialize).EndInit();
                    (emptySpaceItem1 as ISupportInitialize).EndInit();
                    ResumeLayout(false);
                    PerformLayout();
                }
                catch (Exception exception)
                {
                    Tracer.LeavingScope(exception: exception);
                    throw;
                }

                Tracer.LeavingScope();
            }
        }
    }
}
