/*
 * Keeps a registry of open workbook controls, tracks which ones have unsaved changes, and saves
 * them on a timer and on request, alongside a per-workbook event log that can be shown in a list
 * view. A Windows Forms timer ticks every ten seconds, moves modified workbooks whose AutoSaveTime
 * has passed into a shared save queue, and then drains that queue inside a blocking wait dialog.
 * Manual saves put a reference in the same queue and drain it at once. A guard flag stops the
 * queue from being drained twice at the same time. InitaliseManager must run before workbooks are
 * registered or saved, because it sets the interval and creates the timer.
 */
using DevExpress.Spreadsheet;
using Newtonsoft.Json;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using RenveFen.Client.UserControls.Base;
using RenveFen.Utilities;
using RenveFen.Utilities.WaitOperations;
using RenveFen.Utilities.WorkbookLogging;
using static RenveFen.Utilities.WorkbookLogging.WorkbookLogUtils;

namespace RenveFen.Client.Helpers
{
    /// <summary>
    /// Static, so every workbook control in the process shares one registry, one save queue and one
    /// timer.
    /// </summary>
    public static class WorkbookManager
    {
        #region Class Variables

        private static bool _syncWorkbookSaves;
        private static readonly DateTime _nextAutoSaveSync;
        /// <summary>
        /// Set while ProcessQueue drains the queue; a second call that arrives meanwhile returns at
        /// once and leaves its items for the running loop.
        /// </summary>
        private static bool _isProcessingWorkbooks = false;
        /// <summary>
        /// Created by InitaliseManager; until then, QueryApplicationClosing fails when it reaches
        /// the Stop call and the timer-driven saves never run.
        /// </summary>
        private static System.Windows.Forms.Timer _timer;
        private static readonly List<WorkbookControlReference> _workbookReferences = new List<WorkbookControlReference>();
        /// <summary>
        /// Auto-save interval in minutes, as used by AddMinutes throughout. It stays 0 until
        /// InitaliseManager sets it.
        /// </summary>
        private static int autoSaveInterval = 0;
        /// <summary>
        /// Shared by QueueOverdueWorkbooks, SaveSingleWorkbook and ProcessQueue; it holds
        /// references, so the same workbook's state is changed in place while it is saved.
        /// </summary>
        private static readonly Queue<WorkbookControlReference> _currentSaveQueue = new Queue<WorkbookControlReference>();

        #endregion

        #region Old Car Crash Prevention Varables Set

        public static bool SyncWorkbookSaves
        {
            get { return _syncWorkbookSaves; }
            private set { _syncWorkbookSaves = value; }
        }

        public static DateTime NextAutoSaveSync
        {
            get { return _nextAutoSaveSync; }
        }

        #endregion

        #region New Workbook Manager

        public static bool IsProcessingWorkbooks
        {
            get { return _isProcessingWorkbooks; }
            private set { _isProcessingWorkbooks = value; }
        }

        /// <summary>
        /// Rejects zero and negatives, so once set the interval is at least one minute.
        /// </summary>
        public static int AutoSaveInterval
        {
            get { return autoSaveInterval; }
            set
            {
                if (value <= 0)
                {
                    throw new ArgumentException();
                }
                autoSaveInterval = value;
            }
        }

        #endregion

        #region WorkbookController

        /// <summary>
        /// Per-workbook state held by the manager: the control and view, dirty flag, next due save
        /// time, a pending full-mapping update, and an in-memory event log.
        /// </summary>
        public class WorkbookControlReference
        {
            /// <summary>
            /// Optional list view that mirrors new log entries as they are added; it is cleared
            /// when that control is disposed.
            /// </summary>
            private System.Windows.Forms.ListView RealTimeOutputList;

            public WorkbookControlReference(WorkbookControl workbookControl, SpreadsheetGear.Windows.Forms.WorkbookView workbookView)
            {
                this.workbookControl = workbookControl;
                this.WorkbookView = workbookView;
            }

            public bool IsModified { get; set; }
            /// <summary>
            /// When true, the next queued save passes true to SaveWorkbookAndUpdateCalculation, and
            /// ProcessQueue resets it to false after that save returns.
            /// </summary>
            public bool UpdateAllMappings { get; set; }
            public WorkbookControl workbookControl { get; }
            public SpreadsheetGear.Windows.Forms.WorkbookView WorkbookView { get; }
            /// <summary>
            /// Time at or after which a modified workbook qualifies for queueing.
            /// QueueOverdueWorkbooks compares it with DateTime.Now.
            /// </summary>
            public DateTime AutoSaveTime { get; set; }
            public List<WorkbookLogUtils.WorkbookEventLogEntry> EventLog = new List<WorkbookLogUtils.WorkbookEventLogEntry>();

            /// <summary>
            /// Builds a log entry from the event and the optional cell, stores it, and pushes it to
            /// a bound list view. Example: "Value set" with InputCellValue gives the description
            /// "Value set (Requires Save)". Other events get just a trailing space.
            /// </summary>
            public void AddEventLogEntry(Cell affectedCell, WorkbookEvents @event, string description)
            {
                string htmlType = "";
                switch (@event)
                {
                    case WorkbookEvents.OutputCellValue:
                    case WorkbookEvents.InputCellValue:
                    case WorkbookEvents.CellMappingCreated:
                        htmlType += "(Requires Save)";
                        break;
                }

                WorkbookLogUtils.WorkbookEventLogEntry ev = new WorkbookLogUtils.WorkbookEventLogEntry();
                ev.WorkbookEvent = @event;
                ev.Description = description + " " + htmlType;
                // The cell's address and sheet name are copied at log time so that an entry can
                // still be shown and navigated if the live cell no longer resolves. Without a
                // cell, both are empty strings.
                if (affectedCell != null)
                {
                    ev.cell = affectedCell;
                    ev.originalCellAddress = affectedCell.AbsoluteAddressWithSheetDevX();
                    ev.originalWorksheetName = affectedCell.Worksheet.Name;
                }
                else
                {
                    ev.originalCellAddress = "";
                    ev.originalWorksheetName = "";
                }
                // Takes the user name from the current program user on each entry.
                ev.UserName = Program.CurrentUser.FullName;
                ev.EntryName = ev.WorkbookEvent.ToString();
                EventLog.Add(ev);

                // Check if needs to be added to UI:
                if (RealTimeOutputList != null)
                {
                    OutputEntryToListView(RealTimeOutputList, ev);
                    RealTimeOutputList.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
                }
            }

            /// <summary>
            /// Swaps in a new list rather than clearing the old one, so any list obtained from
            /// EventLog earlier keeps its entries.
            /// </summary>
            public void ClearEventLog()
            {
                this.EventLog = new List<WorkbookEventLogEntry>();
            }

            /// <summary>
            /// Binding resets the view's columns and hooks Disposed and DoubleClick. Later entries
            /// are appended by AddEventLogEntry, and double-clicking a row navigates to its cell.
            /// </summary>
            public void BindRealtimeListView(System.Windows.Forms.ListView listView)
            {
                RealTimeOutputList = listView;
                RealTimeOutputList.Disposed += RealTimeOutputList_Disposed;
                listView.DoubleClick += RealTimeListView_DoubleClick;

                PrepListViewForOutput(listView);
            }

            private void RealTimeListView_DoubleClick(object sender, EventArgs e)
            {
                TryNavigateToCell(workbookControl, RealTimeOutputList);
            }

            private void RealTimeOutputList_Disposed(object sender, EventArgs e)
            {
                // Dropping the reference stops AddEventLogEntry from writing to a disposed
                // control.
                RealTimeOutputList = null;
            }

            /// <summary>
            /// Clears items and columns, then adds the five columns in the order that
            /// OutputEntryToListView fills the subitems.
            /// </summary>
            private void PrepListViewForOutput(System.Windows.Forms.ListView listView)
            {
                listView.Clear();
                listView.View = System.Windows.Forms.View.Details;
                listView.Columns.Add("Time");
                listView.Columns.Add("Event");
                listView.Columns.Add("Cell");
                listView.Columns.Add("Description");
                listView.Columns.Add("User");
            }

            /// <summary>
            /// One row per entry, with the entry kept in Tag so that TryNavigateToCell can recover
            /// it from the selected row.
            /// </summary>
            private void OutputEntryToListView(System.Windows.Forms.ListView listView, WorkbookLogUtils.WorkbookEventLogEntry logEntry)
            {
                System.Windows.Forms.ListViewItem item = new System.Windows.Forms.ListViewItem();
                item.Text = logEntry.EventTimeStamp.ToString();
                item.SubItems.Add(logEntry.WorkbookEvent.ToString());

                // Prefers the cell's current address. If reading it throws for any reason,
                // including a null cell, the address recorded when the entry was logged is shown
                // instead.
                try
                {
                    item.SubItems.Add(logEntry.cell.AbsoluteAddressWithSheetDevX());
                }
                catch
                {
                    item.SubItems.Add(logEntry.originalCellAddress);
                }

                item.SubItems.Add(logEntry.Description);
                item.SubItems.Add(logEntry.UserName);

                item.Tag = logEntry;

                listView.Items.Add(item);
            }

            /// <summary>
            /// Rebuilds the view from the whole stored log. Unlike BindRealtimeListView, it does
            /// not attach handlers, so new entries are not added afterwards.
            /// </summary>
            public void DumpToListView(System.Windows.Forms.ListView listView)
            {
                PrepListViewForOutput(listView);

                foreach (WorkbookLogUtils.WorkbookEventLogEntry logEntry in EventLog)
                {
                    OutputEntryToListView(listView, logEntry);
                    // Columns are resized after each row, so the cost grows with log length.
                    listView.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
                }
            }

            /// <summary>
            /// Returns the first entry's cell with that ID, or null when no entry matches. The cell
            /// itself may also be null for entries logged without one.
            /// </summary>
            public Cell GetWorksheetCellFromLogEntryID(string logID)
            {
                var entry = EventLog.FirstOrDefault(x => x.ID == logID);
                if (entry == null)
                {
                    return null;
                }
                else
                {
                    return entry.cell;
                }
            }
            /// <summary>
            /// Same lookup as above, but returns the whole entry, or null when the ID is not found.
            /// </summary>
            public WorkbookLogUtils.WorkbookEventLogEntry GetLogEntryFromEntryID(string logID)
            {
                var entry = EventLog.FirstOrDefault(x => x.ID == logID);
                if (entry == null)
                {
                    return null;
                }
                else
                {
                    return entry;
                }
            }
        }


        #endregion

        #region Prevent Old Excel CTC from crashing


        /// <summary>
        /// Must be called with a positive value. Zero or less makes the AutoSaveInterval setter
        /// throw before the timer is created. Saves are checked every ten seconds, whatever the
        /// auto-save interval.
        /// </summary>
        public static void InitaliseManager(int autosaveInterval)
        {
            AutoSaveInterval = autosaveInterval;
            WorkbookManager.SyncWorkbookSaves = false;
            WorkbookManager.IsProcessingWorkbooks = false;

            _timer = new System.Windows.Forms.Timer();
            _timer.Interval = (int)TimeSpan.FromSeconds(10).TotalMilliseconds;
            _timer.Tick += _timer_Elapsed;
            _timer.Start();
        }

        #endregion

        #region Internal Events

        /// <summary>
        /// Tick handler: queues what is due and drains the queue. It stops the timer so that no
        /// tick can begin another pass while this one is saving.
        /// </summary>
        private static void _timer_Elapsed(object sender, EventArgs e)
        {
            // Stop the Timer till we're done.
            _timer.Stop();

            try
            {
                // Get any workbooks that are overdue to save.
                QueueOverdueWorkbooks();

                // Process the workbook queue!
                ProcessQueue();
            }
            finally
            {
                // Restart the timer, no matter what.
                _timer.Start();
            }
        }

        /// <summary>
        /// Saves every modified workbook before shutdown and returns false if any save threw. The
        /// first exception ends the loop, so later workbooks stay unsaved. It returns true straight
        /// away when nothing is modified.
        /// </summary>
        public static bool QueryApplicationClosing()
        {
            bool result = true;
            int changedCount = _workbookReferences.Count(x => x.IsModified);
            if (changedCount > 0)
            {
                // Pausing the timer keeps a tick from starting ProcessQueue against the same
                // workbooks during the shutdown saves.
                _timer.Stop();
                
                WaitOperationManager.Instance.StartBlockingWaitOperation(
                    Program.MainTCForm,
                    new IndeterminateWaitOperationTask("Saving (" + changedCount + ") workbook(s)...", string.Empty),
                    controller =>
                    {
                        try
                        {
                            foreach (var workbook in _workbookReferences)
                            {
                                if (workbook != null && workbook.IsModified)
                                {
                                    // Calls the control directly and bypasses the queue, so the
                                    // reference's IsModified and AutoSaveTime are not changed
                                    // here.
                                    workbook.workbookControl.SaveWorkbookAndUpdateCalculation(false);
                                }
                            }
                        }
                        catch
                        {
                            result = false;
                        }
                    }
                );

                _timer.Start();
            }

            return result;
        }

        #endregion

        #region External Save Methods

        /// <summary>
        /// Backdates every reference's due time by one second so that all of them pass the overdue
        /// test. Only modified workbooks that are not suspended are then queued. Saving happens on
        /// the next tick or the next ProcessQueue call, not here.
        /// </summary>
        public static void SaveAllRegisteredWorkbooks()
        {
            // Queue all overdue workbooks.

            foreach (var workbookReference in _workbookReferences)
            {
                workbookReference.AutoSaveTime = DateTime.Now.AddSeconds(-1);
            }

            // Do the queueing:
            QueueOverdueWorkbooks();
        }

        /// <summary>
        /// Drains the whole save queue in one blocking wait operation. The loop re-checks the queue
        /// on each pass, so items added while it runs are saved in the same operation.
        /// </summary>
        private static void ProcessQueue()
        {
            // Already running here? Stop!
            if (IsProcessingWorkbooks)
            {
                return;
            }

            // This stops us from processing this queue again if the user is messing around. Manual Saves will still work.
            IsProcessingWorkbooks = true;

            try
            {
                // Have a work to do? Lets get busy...
                if (_currentSaveQueue.Any())
                {
                    WaitOperationManager.Instance.StartBlockingWaitOperation(
                        Program.MainTCForm,
                        new IndeterminateWaitOperationTask("Saving workbook(s)...", string.Empty),
                        controller =>
                        {
                            while (_currentSaveQueue.Any())
                            {
                                var workbhookControlReference = _currentSaveQueue.Dequeue();

                                // Read-only calculations are dropped from the queue without
                                // saving, unless the control is in admin debug mode. Their
                                // AutoSaveTime is moved forward one interval, so they are not
                                // queued again until that time if still modified.
                                if (!workbhookControlReference.workbookControl.ThisCalculation.Editable && !workbhookControlReference.workbookControl.AdminDebugMode)
                                {
                                    workbhookControlReference.AutoSaveTime = DateTime.Now.AddMinutes(WorkbookManager.AutoSaveInterval);
                                    continue;
                                }

                                // While suspended, QueueOverdueWorkbooks skips this workbook, so
                                // it cannot be re-queued partway through its own save.
                                workbhookControlReference.workbookControl.SuspendAutoSave = true;
                                string calculationTitle = workbhookControlReference.workbookControl.Title;
                                // The count is taken after the dequeue: with three queued, the
                                // first save shows "2 remaining...", and the last shows "Only this
                                // workbook".
                                controller.UpdateOperation(
                                    new IndeterminateWaitOperationTask(
                                        calculationTitle,
                                        "Saving Workbook " +
                                        GetWorkBookDescription(workbhookControlReference.workbookControl) + "\n\n(" +
                                        (_currentSaveQueue.Count == 0 ? "Only this workbook" : _currentSaveQueue.Count.ToString()) +
                                        " remaining...)"
                                    )
                                );

                                try
                                {
                                    // Invoke runs the save on the main form's thread and waits for
                                    // it to finish before the loop continues.
                                    Program.MainTCForm.Invoke((MethodInvoker)delegate
                                    {
                                        workbhookControlReference.workbookControl.SaveWorkbookAndUpdateCalculation(workbhookControlReference.UpdateAllMappings);
                                        if (workbhookControlReference.UpdateAllMappings)
                                        {
                                            workbhookControlReference.UpdateAllMappings = false;
                                        }
                                    });
                                }
                                finally
                                {
                                    // Auto-save is re-enabled even when the save throws. In that
                                    // case, the due-time update below is skipped and
                                    // UpdateAllMappings stays set.
                                    workbhookControlReference.workbookControl.SuspendAutoSave = false;
                                }

                                // Update the next save interval for next time!
                                workbhookControlReference.AutoSaveTime = DateTime.Now.AddMinutes(WorkbookManager.AutoSaveInterval);
                            }
                        }
                    );
                }
            }
            finally
            {
                // Cleared in finally, so a failed save does not leave the manager refusing all
                // later queue runs.
                IsProcessingWorkbooks = false;
            }
        }

        /// <summary>
        /// Only fills the queue: workbooks that are modified, not suspended and due at or before
        /// the current time. Example: due 10:05:00 and checked at 10:05:07 qualifies; checked at
        /// 10:04:59 does not.
        /// </summary>
        public static void QueueOverdueWorkbooks()
        {
            // Get a list of all workbooks which are modified, due for a save and not currently being edited!
            var time = DateTime.Now;

            // For overdue workbooks, queue them for saving!
            foreach (var workbookReference in
                _workbookReferences.Where(x =>
                    x.workbookControl.SuspendAutoSave == false &&
                    x.AutoSaveTime <= time && x.IsModified
                )
                    .ToList())
            {
                // A reference already waiting is not added a second time.
                if (!_currentSaveQueue.Contains(workbookReference))
                {
                    _currentSaveQueue.Enqueue(workbookReference);
                }
            }
        }

        #endregion

        #region External Save Methods

        /// <summary>
        /// Matches on ThisCalculation.ID, where the other calc-ID lookups use CalculationID.
        /// Returns false when nothing is registered for the ID; SingleOrDefault throws if more than
        /// one matches.
        /// </summary>
        public static bool IsWorkbookModifiedReview(int calcID)
        {
            return _workbookReferences.SingleOrDefault(x => x.workbookControl.ThisCalculation.ID == calcID)?.IsModified ?? false;
        }
        /// <summary>
        /// The lookup result is dereferenced directly, so an ID with no registered workbook raises
        /// a NullReferenceException.
        /// </summary>
        public static void SaveWorkbookFromCTCControl(int calcID)
        {
            SaveSingleWorkbook(_workbookReferences.SingleOrDefault(x => x.workbookControl.ThisCalculation.ID == calcID).workbookControl);
        }

        /// <summary>
        /// Marks the workbook as due at once and drains the queue immediately. If a drain is
        /// already running, this call returns, and the running loop saves the workbook. The
        /// reference is dereferenced without a null check, so the control must be registered.
        /// </summary>
        public static void SaveSingleWorkbook(WorkbookControl control, bool updateAllMappings = false)
        {
            var workbookReference = _workbookReferences.SingleOrDefault(x => x.workbookControl == control);
            workbookReference.UpdateAllMappings = updateAllMappings;
            workbookReference.AutoSaveTime = DateTime.Now.AddSeconds(-1);

            _currentSaveQueue.Enqueue(workbookReference);

            ProcessQueue();
        }

        /// <summary>
        /// Produces "CompanyName : TaxYearDescription " for the wait-dialog text.
        /// </summary>
        private static string GetWorkBookDescription(WorkbookControl workbookControl)
        {
            return workbookControl.ThisCompany.Name + " : " + workbookControl.ThisTaxYear.Description + " ";
        }

        #endregion

        #region External Methods

        /// <summary>
        /// The first due time is one interval after registration. IsModified starts false, so
        /// nothing is queued until SetWorkbookModified marks a change.
        /// </summary>
        public static void RegisterWorkbook(WorkbookControl control, SpreadsheetGear.Windows.Forms.WorkbookView view)
        {
            WorkbookControlReference newReference = new WorkbookControlReference(control, view);
            newReference.AutoSaveTime = DateTime.Now.AddMinutes(AutoSaveInterval);

            _workbookReferences.Add(newReference);
        }

        /// <summary>
        /// Removes every reference to the control from the registry, so later lookups for it return
        /// defaults.
        /// </summary>
        public static void UnregisterWorkbook(WorkbookControl control)
        {
            _workbookReferences.RemoveAll(x => x.workbookControl == control);
        }

        /// <summary>
        /// False for an unregistered control. SingleOrDefault throws if the control was registered
        /// more than once.
        /// </summary>
        public static bool IsWorkbookModified(WorkbookControl control)
        {
            return _workbookReferences.SingleOrDefault(x => x.workbookControl == control)?.IsModified ?? false;
        }

        public static bool IsWorkbookModified(int calcID)
        {
            return _workbookReferences.SingleOrDefault(x => x.workbookControl.CalculationID == calcID)?.IsModified ?? false;
        }

        /// <summary>
        /// Returns null when nothing is registered or no reference has that calculation ID;
        /// otherwise it returns the referenced control.
        /// </summary>
        public static WorkbookControl GetWorkbookControl(int calcID)
        {
            if (_workbookReferences.Count == 0) { return null; }

            var workbookReference = _workbookReferences.SingleOrDefault(x => x.workbookControl.CalculationID == calcID);
            if (workbookReference == null) { return null; }

            var result = workbookReference.workbookControl;
            if (result == null) { return null; }

            return result;
        }

        /// <summary>
        /// Returns an empty string for an unknown ID. The zero check matches only before
        /// InitaliseManager, since the setter rejects zero. Otherwise it gives the due time in
        /// 24-hour form, for example "14:05:00".
        /// </summary>
        public static string NextAutoSaveTimeString(int calcID)
        {
            var workbookReference = _workbookReferences.SingleOrDefault(x => x.workbookControl.CalculationID == calcID);
            if (workbookReference == null) { return string.Empty; }

            if (AutoSaveInterval == 0)
            {
                return "Autosave dsiabled";
            }

            DateTime nextSave = workbookReference.AutoSaveTime;
            return nextSave.ToString("HH:mm:ss");
        }

        public static bool HasCalcRegistered(int calcID)
        {
            return WorkbookManager._workbookReferences.Any(x => x.workbookControl.CalculationID == calcID);
        }

        /// <summary>
        /// Uses FirstOrDefault, so duplicate IDs return the first reference instead of throwing as
        /// the SingleOrDefault lookups do.
        /// </summary>
        public static WorkbookControlReference GetManagerReference(int calcID)
        {
            return WorkbookManager._workbookReferences.FirstOrDefault(x => x.workbookControl.CalculationID == calcID);
        }

        /// <summary>
        /// Only the change from clean to modified restarts the countdown. Example: with a 5-minute
        /// interval, a first edit at 10:02 makes the save due at 10:07, and a further edit at 10:06
        /// leaves it at 10:07. Unregistered controls are ignored.
        /// </summary>
        public static void SetWorkbookModified(WorkbookControl control, bool flag)
        {
            var workbookReference = _workbookReferences.SingleOrDefault(x => x.workbookControl == control);

            if (workbookReference != null)
            {
                if (!workbookReference.IsModified & flag)
                {
                    workbookReference.AutoSaveTime = DateTime.Now.AddMinutes(AutoSaveInterval);
                }
                workbookReference.IsModified = flag;
            }
        }

        #endregion

        #region Logging related

        /// <summary>
        /// Extension entry point for logging; events for controls that are not registered are
        /// silently dropped.
        /// </summary>
        public static void LogRenveFenRelevantEvent(this WorkbookControl control, Cell affectedCell, WorkbookLogUtils.WorkbookEvents eventType, string description)
        {
            var workbookReference = _workbookReferences.SingleOrDefault(x => x.workbookControl == control);
            if (workbookReference != null)
            {
                workbookReference.AddEventLogEntry(affectedCell, eventType, description);
            }
        }

        /// <summary>
        /// A null list view or unregistered control does nothing; otherwise new log entries for
        /// this control also appear in the view.
        /// </summary>
        public static void SetRealtimeTacBravelinCellEventLogListView(this WorkbookControl control, System.Windows.Forms.ListView listView)
        {
            if (listView != null)
            {
                var workbookReference = _workbookReferences.SingleOrDefault(x => x.workbookControl == control);
                if (workbookReference != null)
                {
                    workbookReference.BindRealtimeListView(listView);
                }
            }
        }

        /// <summary>
        /// One-off snapshot of the control's log into the given view; null views and unregistered
        /// controls are ignored.
        /// </summary>
        public static void DumpEventLogToListView(this WorkbookControl control, System.Windows.Forms.ListView listView)
        {
            if (listView != null)
            {
                var workbookReference = _workbookReferences.SingleOrDefault(x => x.workbookControl == control);
                if (workbookReference != null)
                {
                    workbookReference.DumpToListView(listView);
                }
            }
        }

        /// <summary>
        /// Returns entries whose saved flag is false. They remain unsaved until
        /// MarkCurrentLogAsSaved runs, so repeated calls return the same entries. The control must
        /// be registered, since the reference is not null-checked.
        /// </summary>
        public static List<WorkbookEventLogEntry> GetUnsavedLogEntries(this WorkbookControl control)
        {
            var workbookReference = _workbookReferences.SingleOrDefault(x => x.workbookControl == control);
            return workbookReference.EventLog.Where(x => !x.saved).ToList();
        }

        /// <summary>
        /// Serializes the unsaved entries with Json.NET; it does not mark them as saved.
        /// </summary>
        public static string GetUnsavedLogEntriesAsJSONBlock(this WorkbookControl control)
        {
            return JsonConvert.SerializeObject(control.GetUnsavedLogEntries());
        }

        /// <summary>
        /// Sets the saved flag on every currently unsaved entry. The next GetUnsavedLogEntries call
        /// returns only entries logged after this point.
        /// </summary>
        public static void MarkCurrentLogAsSaved(this WorkbookControl control)
        {
            var workbookReference = _workbookReferences.SingleOrDefault(x => x.workbookControl == control);
            foreach (var entry in workbookReference.EventLog.Where(x => !x.saved).ToList())
            {
                entry.saved = true;
            }
        }

        /// <summary>
        /// Uses the log entry stored in the selected row's Tag. It prefers the live cell's
        /// worksheet and relative address, and otherwise uses the names recorded at log time. Any
        /// failure while switching sheet or selecting the cell shows a message box instead of
        /// throwing.
        /// </summary>
        public static void TryNavigateToCell(WorkbookControl workbookcontrol, System.Windows.Forms.ListView RealTimeOutputList)
        {
            if (RealTimeOutputList.SelectedItems.Count > 0 && RealTimeOutputList.SelectedItems[0].Tag != null)
            {
                WorkbookLogUtils.WorkbookEventLogEntry item = RealTimeOutputList.SelectedItems[0].Tag as WorkbookLogUtils.WorkbookEventLogEntry;
                if (item != null)
                {
                    try
                    {
                        if (item.cell != null)
                        {
                            string sheetName = item.cell.Worksheet.Name;
                            // Worksheets are looked up by name, so a renamed or deleted sheet
                            // throws here and ends in the message box.
                            workbookcontrol.wbMain.ActiveWorksheet = workbookcontrol.wbMain.ActiveWorkbook.Worksheets[sheetName];
                            workbookcontrol.wbMain.ActiveWorksheet.Cells[RenveFen.Utilities.WorkbookUtils.RelativeAddressDevX(item.cell)].Select();
                            workbookcontrol.EnsureSelectedCellIsVisible(true);
                        }
                        else
                        {
                            workbookcontrol.wbMain.ActiveWorksheet = workbookcontrol.wbMain.ActiveWorkbook.Worksheets[item.originalWorksheetName];
                            workbookcontrol.wbMain.ActiveWorksheet.Cells[item.originalCellAddress].Select();
                            workbookcontrol.EnsureSelectedCellIsVisible(true);
                        }
                    }
                    catch
                    {
                        MessageBox.Show("The cell you are trying to navigate to [" + item.originalCellAddress + "] no longer exists. The sheet might have been deleted or the workbook was re-initialized", "Can Not Find Selected Cell:");
                    }
                }
            }
        }

        #endregion
    }
}
