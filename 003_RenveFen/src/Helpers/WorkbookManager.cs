/*
 * Tracks open workbooks and saves modified ones to the server, either on a timer or on request.
 * Each registration pairs a WorkbookControl with its WorkbookView and carries a modified flag and
 * a next auto-save time. A WinForms timer ticks every ten seconds. Each tick moves overdue,
 * modified, unsuspended registrations into a save queue and then drains that queue under a
 * blocking wait dialog. Callers must call InitaliseManager first, then RegisterWorkbook for each
 * workbook and SetWorkbookModified as edits happen.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using RenveFen.Forms;
using RenveFen.Logic.Constants;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.UI;
using RenveFen.UserControls.Base;
using RenveFen.Utilities;
using System;
using System.Windows.Forms;
using SpreadsheetGear.Windows.Forms;
using Task = System.Threading.Tasks.Task;

namespace RenveFen.Helpers
{
    public static class WorkbookManager
    {
        private static LoggerAdapter _logger = LogManagerAdapter.GetLogger(typeof (WorkbookManager));

        private static System.Windows.Forms.Timer _timer;
        /// <summary>
        /// Lookups find a registration by control reference or calculation ID through
        /// SingleOrDefault, so a control registered twice makes those lookups throw;
        /// RegisterWorkbook does not check for duplicates.
        /// </summary>
        private static readonly List<WorkbookRegistration> _workbookRegistrations = new List<WorkbookRegistration>();
        //Every x min, sync all stale workbooks
        private static int autoSaveInterval;

        /// <summary>
        /// Holds the registrations waiting to be saved, in order. QueueOverdueWorkbooks and
        /// SaveSingleWorkbook fill it, and only ProcessQueue drains it.
        /// </summary>
        private static Queue<WorkbookRegistration> _currentSaveQueue = new Queue<WorkbookRegistration>();

        /// <summary>
        /// No Equals override is shown, so equality is by reference, which is what Contains in
        /// QueueOverdueWorkbooks relies on.
        /// </summary>
        public class WorkbookRegistration
        {
            public WorkbookRegistration(WorkbookControl workbookControl, WorkbookView workbookView)
            {
                WorkbookControl = workbookControl;
                WorkbookView = workbookView;
            }

            public bool IsModified { get; set; }

            public WorkbookControl WorkbookControl { get; }

            public WorkbookView WorkbookView { get; }
            /// <summary>
            /// A registration becomes eligible for queuing once this time is at or before now and
            /// IsModified is true.
            /// </summary>
            public DateTime AutoSaveTime { get; set; }
        }

        public static bool SyncWorkbookSaves { get; private set; }

        public static DateTime NextAutoSaveSync { get; }

        /// <summary>
        /// Used as a re-entry guard for ProcessQueue rather than as a thread lock.
        /// </summary>
        public static bool IsProcessingWorkbooks { get; private set; }

        public static int AutoSaveInterval
        {
            get
            {
                return autoSaveInterval;
            }
            set
            {
                // Zero and negatives are rejected, so the backing field is 0 only before
                // InitaliseManager first sets it.
                if (value <= 0)
                    throw new ArgumentException();
                autoSaveInterval = value;
            }
        }

        public static void InitaliseManager(int autosaveInterval)
        {
            try
            {
                AutoSaveInterval = autosaveInterval;
                SyncWorkbookSaves = false;
                IsProcessingWorkbooks = false;
                // System.Windows.Forms.Timer raises Tick on the UI thread, so the tick handler,
                // the queue and the list are all used from that thread. Each call to this method
                // creates and starts a new timer.
                _timer = new System.Windows.Forms.Timer { Interval = (int)TimeSpan.FromSeconds(10).TotalMilliseconds };
                _timer.Tick += _timer_Elapsed;
                _timer.Start();
            }
            catch (Exception exp)
            {

                throw;
            }
        }

        private static void _timer_Elapsed(object sender, EventArgs e)
        {


            //Timer elapsed, stop, queue some and save others
            try
            {
                // Stopping first keeps ticks from firing while the blocking save dialog runs. The
                // finally restarts the timer even if queuing or saving throws, so the next ten
                // seconds count from the end of this pass.
                _timer.Stop();
                try
                {
                    QueueOverdueWorkbooks();
                    ProcessQueue();
                }
                finally
                {
                    _timer.Start();
                }
            }
            catch (Exception exp)
            {
                throw;
            }
        }

        public static void SaveAllRegisteredWorkbooks()
        {
            try
            {
                foreach (var workbookRegistration in _workbookRegistrations)
                {
                    // Moving every due time one second into the past makes all modified,
                    // unsuspended workbooks overdue. This only queues them; the saves run on the
                    // next tick or the next ProcessQueue call.
                    workbookRegistration.AutoSaveTime = DateTime.Now.AddSeconds(-1);
                }

                QueueOverdueWorkbooks();
            }
            catch (Exception exp)
            {

                throw;
            }
        }

        private static void ProcessQueue()
        {

            //Really simple locking until we can start using locks and semaphores on different threads :)
            if (IsProcessingWorkbooks)
                return;

            // While this is set, a second call returns at once. A workbook enqueued meanwhile is
            // taken by the running loop if that loop has not yet ended, and otherwise by the next
            // tick.
            IsProcessingWorkbooks = true;
            try
            {
                if (_currentSaveQueue.Any())
                {
                    WaitOperationManager.Instance.StartBlockingWaitOperation((Form)Program.MainTCForm, new IndeterminateWaitOperationTask("Saving workbook(s)...", string.Empty), delegate (WaitOperationManager.BlockingWaitOperationController controller)
                    {
                        // A workbook that is neither editable nor in admin debug mode is dequeued
                        // and dropped. Its auto-save time is moved forward one interval, so it is
                        // not queued again until then while it stays modified.
                        while (_currentSaveQueue.Any())
                        {
                            var currentWorkbook = _currentSaveQueue.Dequeue();
                            if (currentWorkbook.WorkbookControl.ThisCalculation.Editable ||
                                currentWorkbook.WorkbookControl.AdminDebugMode)
                            {
                                // While this is set, QueueOverdueWorkbooks skips this workbook, so
                                // it cannot be queued again during its own save.
                                currentWorkbook.WorkbookControl.SuspendAutoSave = true;

                                // The count is read after the dequeue. With three workbooks
                                // queued, the first message says 2 remaining and the last says
                                // Only this workbook.
                                controller.UpdateOperation(new IndeterminateWaitOperationTask(null, "Saving Workbook " +
                                                                                                    GetWorkBookDescription(
                                                                                                        currentWorkbook.WorkbookControl) + "\n\n(" +
                                                                                                    (_currentSaveQueue.Count == 0
                                                                                                        ? "Only this workbook"
                                                                                                        : _currentSaveQueue.Count.ToString()) + " remaining...)"));

                                // The view lock is held across the save. It is released in the
                                // finally along with clearing SuspendAutoSave, so a failed save
                                // leaves neither set.
                                currentWorkbook.WorkbookView.GetLock();
                                try
                                {
                                    // Invoke runs the save synchronously on the thread that owns
                                    // the main form, and the loop waits for it before taking the
                                    // next workbook.
                                    Program.MainTCForm.Invoke(new MethodInvoker(delegate ()
                                    {
                                        currentWorkbook.WorkbookControl.ProcessSaveToServerAndUpdateCalculations(
                                            currentWorkbook.WorkbookView);
                                    }));
                                }
                                finally
                                {
                                   
                                    currentWorkbook.WorkbookView.ReleaseLock();
                                    currentWorkbook.WorkbookControl.SuspendAutoSave = false;
                                    
                                }
                            }

                            // For a saved workbook this is reached only if the save returned
                            // normally. If it throws, the exception leaves the loop and later
                            // queued workbooks stay in the queue.
                            currentWorkbook.AutoSaveTime = DateTime.Now.AddMinutes(AutoSaveInterval);
                        }
                    });
                }
            }
            catch (Exception exp)
            {

                throw;
            }
            finally
            {
                IsProcessingWorkbooks = false;
            }



        }

        public static void QueueOverdueWorkbooks()
        {
            try
            {
                // The current time is captured once, so every registration is compared against the
                // same instant. ToList takes a snapshot before the queue changes.
                var now = DateTime.Now;
                foreach (var workbook in _workbookRegistrations.Where(x =>
                    !x.WorkbookControl.SuspendAutoSave && x.AutoSaveTime <= now && x.IsModified).ToList())
                {
                    // A registration already waiting is skipped, so repeated ticks before its save
                    // do not queue it twice.
                    if (!_currentSaveQueue.Contains(workbook))
                    {
                        _currentSaveQueue.Enqueue(workbook);
                    }
                }
            }
            catch (Exception exp)
            {

                throw;
            }
        }

        public static bool IsWorkbookModifiedReview(int calcID)
        {
            try
            {
                // This overload matches on ThisCalculation.ID, whereas IsWorkbookModified(int)
                // matches on CalculationID. An unknown ID returns false.
                var control =
                    _workbookRegistrations.SingleOrDefault(x => x.WorkbookControl.ThisCalculation.ID == calcID);
                if (control == null)
                    return false;
                return control.IsModified;
            }
            catch (Exception exp)
            {

                throw;
            }
        }

        public static void SaveWorkbookFromCTCControl(int calcID)
        {
            try
            {
                // Requires a registration for calcID to exist. The save goes through
                // SaveSingleWorkbook, which starts processing immediately.
                var workbook = _workbookRegistrations.SingleOrDefault(x => x.WorkbookControl.ThisCalculation.ID == calcID).WorkbookControl;
                SaveSingleWorkbook(workbook);
            }
            catch (Exception exp)
            {

                throw;
            }
        }

        public static void SaveSingleWorkbook(WorkbookControl control)
        {
            try
            {
                //Grab it from the list

                var workbook = _workbookRegistrations.SingleOrDefault(x => x.WorkbookControl == control);
                // Unlike QueueOverdueWorkbooks, this path enqueues without checking IsModified,
                // SuspendAutoSave or whether the workbook is already queued. The control must be
                // registered.
                workbook.AutoSaveTime = DateTime.Now.AddSeconds(-1);
                //Queue it
                _currentSaveQueue.Enqueue(workbook);
                //Process the queue
                ProcessQueue();
            }
            catch (Exception exp)
            {
                throw;
            }
        }

        private static string GetWorkBookDescription(WorkbookControl workbookControl)
        {
            try
            {
                // Builds the dialog text as the company name, a colon, then the tax year
                // description with a trailing space.
                return workbookControl.ThisCompany.Name + " : " + workbookControl.ThisTaxYear.Description + " ";
            }
            catch (Exception exp)
            {
                throw;
            }
        }

        public static void RegisterWorkbook(WorkbookControl control, WorkbookView view)
        {
            try
            {
                var workbookRegistration = new WorkbookRegistration(control, view);
                // The first due time is one interval after registration: registering at 10:00 with
                // a 5-minute interval gives 10:05. Nothing is queued until IsModified is also
                // true.
                workbookRegistration.AutoSaveTime = DateTime.Now.AddMinutes(AutoSaveInterval);
                _workbookRegistrations.Add(workbookRegistration);
            }
            catch (Exception exp)
            {

                throw;
            }
        }

        public static void UnregisterWorkbook(WorkbookControl control)
        {
            try
            {
                // Removes every registration for this control. A registration already sitting in
                // the save queue stays there and is still processed.
                _workbookRegistrations.RemoveAll(x => x.WorkbookControl == control);
            }
            catch (Exception exp)
            {

                throw;
            }
        }



        public static bool IsWorkbookModified(WorkbookControl control)
        {
            try
            {
                // An unregistered control returns false through the null-conditional and the
                // null-coalescing default.
                return _workbookRegistrations.SingleOrDefault(x => x.WorkbookControl == control)?.IsModified ?? false;
            }
            catch (Exception exp)
            {

                throw;
            }
        }

        public static bool IsWorkbookModified(int calcID)
        {
            try
            {


                var control =
                    _workbookRegistrations.SingleOrDefault(x => x.WorkbookControl.CalculationID == calcID);
                if (control == null)
                    return false;
                return control.IsModified;
            }
            catch (Exception exp)
            {

                throw;
            }
        }

        public static string NextAutoSaveTimeString(int calcID)
        {
            try
            {
                var control =
                    _workbookRegistrations.SingleOrDefault(x => x.WorkbookControl.CalculationID == calcID);
                if (control == null)
                    return string.Empty;
                // This is true only before InitaliseManager has set an interval, because the
                // setter rejects 0.
                if (AutoSaveInterval == 0)
                    return "Autosave dsiabled";
                // Returns the 24-hour time of the next due save, for example 14:05:00.
                return control.AutoSaveTime.ToString("HH:mm:ss");
            }
            catch (Exception exp)
            {

                throw;
            }
        }

        public static bool HasCalcRegistered(int calcID)
        {
            try
            {
                return _workbookRegistrations.Any(x => x.WorkbookControl.CalculationID == calcID);
            }
            catch (Exception exp)
            {

                throw;
            }
        }

        public static void SetWorkbookModified(WorkbookControl control, bool flag)
        {
            try
            {
                var registration = _workbookRegistrations.SingleOrDefault(x => x.WorkbookControl == control);
                // An unregistered control is ignored.
                if (registration == null)
                    return;
                // Only a change from clean to modified restarts the countdown. With a 5-minute
                // interval and a first edit at 10:00, the save is due at 10:05, and a later edit
                // at 10:03 does not push it back. Clearing the flag leaves the due time unchanged.
                if (!registration.IsModified && flag)
                {
                    //Modified that was set as clean, set the new auto save
                    registration.AutoSaveTime = DateTime.Now.AddMinutes(AutoSaveInterval);
                }

                registration.IsModified = flag;
            }
            catch (Exception exp)
            {

                throw;
            }
        }
    }
}
