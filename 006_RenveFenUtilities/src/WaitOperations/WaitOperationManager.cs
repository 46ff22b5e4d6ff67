/*
 * Runs caller-supplied work while a shared DevExpress wait form and a per-call overlay cover a
 * parent form, tracking each running blocking operation by a fresh Guid key in a concurrent bag. A
 * start call optionally joins a SignalR hub, builds a controller through a factory delegate that
 * the nested type's static constructor sets, subscribes hub messages for that key, shows the
 * forms, registers the wrapper, runs the work and always ends the operation. Controller updates
 * and hub messages become commands sent to the wait form, which closes once the bag empties.
 * SetWaitFormType must precede the first Instance access.
 */
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraLayout;
using DevExpress.XtraLayout.Utils;
using DevExpress.XtraSplashScreen;
using Microsoft.AspNet.SignalR.Client;
using MoreLinq;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting.Messaging;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using RenveFen.Tracer.Serilog.Adapters;
using static RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter;

namespace RenveFen.Utilities.WaitOperations
{
    public partial class WaitOperationManager
    {
        /// <summary>
        /// Logical call context slot that holds the running operation's key; it is set when a
        /// blocking operation starts, read by GetLogicalWaitOperationKey and freed by EndOperation.
        /// </summary>
        private const string WaitOperationIdCallContextKey = "WaitOperationId";
        /// <summary>
        /// Builds the single shared manager on first Instance access. Lazy&lt;T&gt; in its default
        /// thread-safe mode caches an exception thrown by the factory, so if the constructor fails
        /// because no wait form type was set yet, later Instance reads rethrow that same exception.
        /// </summary>
        private static readonly Lazy<WaitOperationManager> Lazy = new Lazy<WaitOperationManager>(() => new WaitOperationManager());
        /// <summary>
        /// Form type passed to SplashScreenManager.ShowForm; it is static, so one setting applies
        /// to every manager instance, and it must be non-null before any manager is constructed.
        /// </summary>
        private static Type _waitFormType;
        /// <summary>
        /// Optional taskbar progress sink; every use goes through ?., so leaving it null just skips
        /// taskbar updates.
        /// </summary>
        private static ITaskBarStatusManager _taskBarStatusManager;
        /// <summary>
        /// Read when each operation starts: it decides whether a hub connection is made and whether
        /// hub messages for the operation are subscribed. Defaults to true.
        /// </summary>
        private static bool _useSignalRUpdates = true;
        /// <summary>
        /// Running blocking operations keyed by controller Key. Its Count reaching zero in
        /// EndOperation is what closes the wait form, so several overlapping operations share one
        /// wait form.
        /// </summary>
        private readonly ConcurrentWaitOperationBag<BlockingWaitOperationWrapper, BlockingWaitOperationController> _blockingOperations;
        /// <summary>
        /// Factory for the non-blocking controller type. The nested controller constructors are not
        /// accessible from this outer class, so each nested type's static constructor assigns a
        /// lambda calling its own constructor to a field like this one; EnsureInitialised forces
        /// those static constructors to run.
        /// </summary>
        private static Func<Action<WaitOperationController, WaitOperationTask>, Action<WaitOperationController, bool>, bool, WaitOperationController> _newWaitOperationController;
        /// <summary>
        /// Factory used by both start paths to create each blocking controller bound to this
        /// manager's update and end callbacks.
        /// </summary>
        private static Func<Action<BlockingWaitOperationController, WaitOperationTask>, Action<BlockingWaitOperationController, bool>, bool, BlockingWaitOperationController> _newBlockingWaitOperationController;
        /// <summary>
        /// Builds the payload sent with AddOrUpdateTask and ClearTask commands: operation key,
        /// task, cancellable flag and the cancel callback, which is null when the operation is not
        /// cancellable.
        /// </summary>
        private static Func<Guid, WaitOperationTask, bool, Action, WaitOperationTaskWrapper> _newWaitOperationTaskWrapper;
        /// <summary>
        /// Wraps dialog content for the ShowDialog command so the blocked thread can receive the
        /// chosen result through an event.
        /// </summary>
        private static Func<WaitOperationDialogContent, WaitOperationDialogBridge> _newWaitOperationDialogBridge;
        /// <summary>
        /// Proxy for the WaitOperationHub, created once; its On subscriptions route server messages
        /// for one operation key to that operation.
        /// </summary>
        private IHubProxy _hubProxy;
        /// <summary>
        /// Created lazily by EnsureHubConnection and reused afterwards; it is started again only
        /// when found Disconnected.
        /// </summary>
        private HubConnection _hubConnection;
        /// <summary>
        /// Logger behind the ShouldTrace, TraceEnter and TraceLeave pattern that wraps every member
        /// of this class.
        /// </summary>
        private static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter _logger = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(WaitOperationManager));

        /// <summary>
        /// Returns the shared manager. The first read runs the constructor, which throws
        /// InvalidOperationException until SetWaitFormType has been called.
        /// </summary>
        public static WaitOperationManager Instance
        {
            get
            {
                // Trace pattern repeated in each member: entry is logged only when ShouldTrace
                // allows it, and startTimestamp stays 0 unless it did; the catch logs the
                // exception with TraceLeave and rethrows with a bare throw so the original stack
                // trace is kept, and the normal exit logs the result under a null name.
                Tuple<string, string>[] traceAttributes = { Tuple.Create("traceLevel", "5") };
                long startTimestamp = default;
                if (_logger.ShouldTrace("get_Instance()", traceAttributes))
                {
                    _logger.TraceEnter("get_Instance()", traceAttributes);
                    startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }
                WaitOperationManager retValue;
                try
                {
                    // Reading Value runs the factory on first access only; later reads return the
                    // same instance or rethrow the cached construction failure.
                    retValue = Lazy.Value;
                }
                catch (Exception exception)
                {
                    var exceptionNames = new string[] { "$exception" };
                    var exceptionValues = new object[] { exception };
                    if (_logger.ShouldTrace("get_Instance()", traceAttributes, exceptionNames, exceptionValues))
                    {
                        _logger.TraceLeave("get_Instance()", traceAttributes, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                    }
                    throw;
                }
                var resultNames = new string[] { null };
                var resultValues = new object[] { retValue };
                if (_logger.ShouldTrace("get_Instance()", traceAttributes, resultNames, resultValues))
                {
                    _logger.TraceLeave("get_Instance()", traceAttributes, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), resultNames, resultValues);
                }
                return retValue;
            }
        }

        /// <summary>
        /// Forces the nested types' static constructors to run so the factory delegate fields are
        /// assigned before any start call invokes them; nothing else touches those nested types
        /// first, so without this the fields would still be null. Then requires a wait form type.
        /// </summary>
        private static void EnsureInitialised()
        {
            Tuple<string, string>[] traceAttributes = { Tuple.Create("traceLevel", "5") };
            long startTimestamp = default;
            if (_logger.ShouldTrace("EnsureInitialised()", traceAttributes))
            {
                _logger.TraceEnter("EnsureInitialised()", traceAttributes);
                startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                // Ensure all static constructors are executed
                RuntimeHelpers.RunClassConstructor(typeof(WaitOperationTaskWrapper).TypeHandle);
                RuntimeHelpers.RunClassConstructor(typeof(BlockingWaitOperationController).TypeHandle);
                RuntimeHelpers.RunClassConstructor(typeof(WaitOperationController).TypeHandle);
                RuntimeHelpers.RunClassConstructor(typeof(WaitOperationDialogBridge).TypeHandle);

                // Checked after the class constructors have run, so the factories are set even
                // when this throws; the throw makes construction of any manager, and therefore
                // Instance, fail until SetWaitFormType is called.
                if (_waitFormType == null)
                {
                    throw new InvalidOperationException("WaitFormType must be set.");
                }
            }
            catch (Exception exception)
            {
                var exceptionNames = new string[] { "$exception" };
                var exceptionValues = new object[] { exception };
                if (_logger.ShouldTrace("EnsureInitialised()", traceAttributes, exceptionNames, exceptionValues))
                {
                    _logger.TraceLeave("EnsureInitialised()", traceAttributes, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            if (_logger.ShouldTrace("EnsureInitialised()", traceAttributes))
            {
                _logger.TraceLeave("EnsureInitialised()", traceAttributes, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Public, so managers other than Instance can be built; each gets its own operation bag
        /// but shares the static settings, the factories and the process-wide
        /// SplashScreenManager.Default wait form.
        /// </summary>
        public WaitOperationManager()
        {
            Tuple<string, string>[] traceAttributes = { Tuple.Create("traceLevel", "5") };
            long startTimestamp = default;
            if (_logger.ShouldTrace(".ctor()", traceAttributes))
            {
                _logger.TraceEnter(".ctor()", traceAttributes);
                startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            _blockingOperations = new ConcurrentWaitOperationBag<BlockingWaitOperationWrapper, BlockingWaitOperationController>();
            try
            {
                EnsureInitialised();
            }
            catch (Exception exception)
            {
                var exceptionNames = new string[] { "$exception" };
                var exceptionValues = new object[] { exception };
                if (_logger.ShouldTrace(".ctor()", traceAttributes, exceptionNames, exceptionValues))
                {
                    _logger.TraceLeave(".ctor()", traceAttributes, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            if (_logger.ShouldTrace(".ctor()", traceAttributes))
            {
                _logger.TraceLeave(".ctor()", traceAttributes, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Selects the WaitForm subclass shown by later operations; the value is used the next time
        /// the wait form is opened, not for one already showing.
        /// </summary>
        public static void SetWaitFormType(Type waitFormType)
        {
            Tuple<string, string>[] traceAttributes = { Tuple.Create("traceLevel", "5") };
            long startTimestamp = default;
            if (_logger.ShouldTrace("SetWaitFormType(Type)", traceAttributes, new[] { "waitFormType" }, new object[] { waitFormType }))
            {
                _logger.TraceEnter("SetWaitFormType(Type)", traceAttributes, new[] { "waitFormType" }, new object[] { waitFormType });
                startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                // Type.IsAssignableFrom returns false for null, so a null argument also ends here
                // with ArgumentException; the WaitForm base type itself is accepted.
                if (!typeof(global::DevExpress.XtraWaitForm.WaitForm).IsAssignableFrom(waitFormType))
                {
                    throw new ArgumentException("waitFormType must inherit from WaitForm.");
                }

                // Refused while the shared wait form is visible, that is while any operation in
                // any manager keeps it open.
                if (IsWaitFormVisible)
                {
                    throw new InvalidOperationException("Cannot change wait form type while operations are in progress.");
                }

                _waitFormType = waitFormType;
            }
            catch (Exception exception)
            {
                var exceptionNames = new string[] { "$exception" };
                var exceptionValues = new object[] { exception };
                if (_logger.ShouldTrace("SetWaitFormType(Type)", traceAttributes, exceptionNames, exceptionValues))
                {
                    _logger.TraceLeave("SetWaitFormType(Type)", traceAttributes, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            if (_logger.ShouldTrace("SetWaitFormType(Type)", traceAttributes))
            {
                _logger.TraceLeave("SetWaitFormType(Type)", traceAttributes, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Replaces the taskbar sink; null is allowed and disables taskbar progress. Running
        /// operations use whichever sink is stored at the moment they end.
        /// </summary>
        public static void SetTaskBarStatusManager(ITaskBarStatusManager taskBarStatusManager)
        {
            Tuple<string, string>[] traceAttributes = { Tuple.Create("traceLevel", "5") };
            long startTimestamp = default;
            if (_logger.ShouldTrace("SetTaskBarStatusManager(ITaskBarStatusManager)", traceAttributes, new[] { "taskBarStatusManager" }, new object[] { taskBarStatusManager }))
            {
                _logger.TraceEnter("SetTaskBarStatusManager(ITaskBarStatusManager)", traceAttributes, new[] { "taskBarStatusManager" }, new object[] { taskBarStatusManager });
                startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                _taskBarStatusManager = taskBarStatusManager;
            }
            catch (Exception exception)
            {
                var exceptionNames = new string[] { "$exception" };
                var exceptionValues = new object[] { exception };
                if (_logger.ShouldTrace("SetTaskBarStatusManager(ITaskBarStatusManager)", traceAttributes, exceptionNames, exceptionValues))
                {
                    _logger.TraceLeave("SetTaskBarStatusManager(ITaskBarStatusManager)", traceAttributes, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            if (_logger.ShouldTrace("SetTaskBarStatusManager(ITaskBarStatusManager)", traceAttributes))
            {
                _logger.TraceLeave("SetTaskBarStatusManager(ITaskBarStatusManager)", traceAttributes, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Only affects operations started afterwards: an existing hub connection is neither
        /// stopped nor disposed here, and subscriptions of running operations stay until those
        /// operations end.
        /// </summary>
        public static void UseSignalRUpdates(bool enabled)
        {
            Tuple<string, string>[] traceAttributes = { Tuple.Create("traceLevel", "5") };
            long startTimestamp = default;
            if (_logger.ShouldTrace("UseSignalRUpdates(Boolean)", traceAttributes, new[] { "enabled" }, new object[] { enabled }))
            {
                _logger.TraceEnter("UseSignalRUpdates(Boolean)", traceAttributes, new[] { "enabled" }, new object[] { enabled });
                startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                _useSignalRUpdates = enabled;
            }
            catch (Exception exception)
            {
                var exceptionNames = new string[] { "$exception" };
                var exceptionValues = new object[] { exception };
                if (_logger.ShouldTrace("UseSignalRUpdates(Boolean)", traceAttributes, exceptionNames, exceptionValues))
                {
                    _logger.TraceLeave("UseSignalRUpdates(Boolean)", traceAttributes, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            if (_logger.ShouldTrace("UseSignalRUpdates(Boolean)", traceAttributes))
            {
                _logger.TraceLeave("UseSignalRUpdates(Boolean)", traceAttributes, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Does nothing when SignalR updates are off. The connection targets
        /// ConnectionUtils.CurrentServerUrl as read the first time; because the connection object
        /// is kept, a later URL change is not picked up.
        /// </summary>
        private void EnsureHubConnection()
        {
            long startTimestamp = default;
            Tuple<string, string>[] traceAttributes = { Tuple.Create("traceLevel", "5") };
            if (_logger.ShouldTrace("EnsureHubConnection()", traceAttributes))
            {
                _logger.TraceEnter("EnsureHubConnection()", traceAttributes);
                startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                if (_useSignalRUpdates)
                {
                    if (_hubConnection == null)
                    {
                        _hubConnection = new HubConnection(ConnectionUtils.CurrentServerUrl);
                    }

                    if (_hubProxy == null)
                    {
                        // The proxy is created before Start because the SignalR client subscribes
                        // to hubs only for proxies that exist when the connection starts.
                        _hubProxy = _hubConnection.CreateHubProxy("WaitOperationHub");
                    }

                    // Start returns a Task that is not awaited, so this returns while the
                    // connection may still be negotiating; states such as Connecting or
                    // Reconnecting are left alone.
                    if (_hubConnection.State == ConnectionState.Disconnected)
                    {
                        _hubConnection.Start();
                    }
                }
            }
            catch (Exception exception)
            {
                var exceptionNames = new string[] { "$exception" };
                var exceptionValues = new object[] { exception };
                if (_logger.ShouldTrace("EnsureHubConnection()", traceAttributes, exceptionNames, exceptionValues))
                {
                    _logger.TraceLeave("EnsureHubConnection()", traceAttributes, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            if (_logger.ShouldTrace("EnsureHubConnection()", traceAttributes))
            {
                _logger.TraceLeave("EnsureHubConnection()", traceAttributes, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Returns the key of the blocking operation that set the call context slot on this logical
        /// flow, or null when none is set, e.g. outside any operation or after EndOperation freed
        /// the slot. The logical call context flows into code called from the work, including tasks
        /// it starts, so they can read the key too.
        /// </summary>
        public Guid? GetLogicalWaitOperationKey()
        {
            Tuple<string, string>[] traceAttributes = { Tuple.Create("traceLevel", "5") };
            long startTimestamp = default;
            if (_logger.ShouldTrace("GetLogicalWaitOperationKey()", traceAttributes))
            {
                _logger.TraceEnter("GetLogicalWaitOperationKey()", traceAttributes);
                startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            Guid? retValue;
            try
            {
                // Casting a missing entry (null) to Guid? yields null rather than throwing.
                retValue = (Guid?)CallContext.LogicalGetData(WaitOperationIdCallContextKey);
            }
            catch (Exception exception)
            {
                var exceptionNames = new string[] { "$exception" };
                var exceptionValues = new object[] { exception };
                if (_logger.ShouldTrace("GetLogicalWaitOperationKey()", traceAttributes, exceptionNames, exceptionValues))
                {
                    _logger.TraceLeave("GetLogicalWaitOperationKey()", traceAttributes, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            var resultNames = new string[] { null };
            var resultValues = new object[] { retValue };
            if (_logger.ShouldTrace("GetLogicalWaitOperationKey()", traceAttributes, resultNames, resultValues))
            {
                _logger.TraceLeave("GetLogicalWaitOperationKey()", traceAttributes, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            return retValue;
        }

        /// <summary>
        /// Shows an overlay on parentForm and makes sure the shared wait form is open and attached
        /// to that form; returns the overlay handle that EndOperation later closes for this
        /// operation alone.
        /// </summary>
        private static IOverlaySplashScreenHandle ShowOrUpdateWaitForm(Form parentForm)
        {
            IOverlaySplashScreenHandle overlaySplashScreenHandle = null;
            Tuple<string, string>[] traceAttributes = { Tuple.Create("traceLevel", "5") };
            long startTimestamp = default;
            if (_logger.ShouldTrace("ShowOrUpdateWaitForm(Form)", traceAttributes, new[] { "parentForm" }, new object[] { parentForm }))
            {
                _logger.TraceEnter("ShowOrUpdateWaitForm(Form)", traceAttributes, new[] { "parentForm" }, new object[] { parentForm });
                startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            IOverlaySplashScreenHandle retValue;
            try
            {
                // Invoke runs the delegate on the thread that owns parentForm and waits for it, so
                // overlaySplashScreenHandle is assigned before it is read below. The 1x1 image
                // size keeps the overlay's image tiny while the overlay itself still covers the
                // form.
                parentForm.Invoke(new MethodInvoker(delegate { overlaySplashScreenHandle = SplashScreenManager.ShowOverlayForm(parentForm, new OverlayWindowOptions { ImageSize = new Size(1, 1) }); }));
                // Only the first of overlapping operations opens the wait form; later ones reuse
                // it, and both branches send UpdateParentForm so the form follows the most
                // recently started operation's parent.
                if (!IsWaitFormVisible)
                {
                    SplashScreenManager.ShowForm(parentForm, _waitFormType, false, false);
                    SplashScreenManager.Default.SendCommand(ProgressWaitFormCommand.UpdateParentForm, parentForm);
                }
                else
                {
                    SplashScreenManager.Default.SendCommand(ProgressWaitFormCommand.UpdateParentForm, parentForm);
                }
                retValue = overlaySplashScreenHandle;
            }
            catch (Exception exception)
            {
                var exceptionNames = new string[] { "$exception" };
                var exceptionValues = new object[] { exception };
                if (_logger.ShouldTrace("ShowOrUpdateWaitForm(Form)", traceAttributes, exceptionNames, exceptionValues))
                {
                    _logger.TraceLeave("ShowOrUpdateWaitForm(Form)", traceAttributes, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            var resultNames = new string[] { null };
            var resultValues = new object[] { retValue };
            if (_logger.ShouldTrace("ShowOrUpdateWaitForm(Form)", traceAttributes, resultNames, resultValues))
            {
                _logger.TraceLeave("ShowOrUpdateWaitForm(Form)", traceAttributes, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            return retValue;
        }

        /// <summary>
        /// Closes the shared wait form directly, without touching the bag, overlays or taskbar
        /// state that EndOperation maintains.
        /// </summary>
        private void HideWaitForm()
        {
            Tuple<string, string>[] traceAttributes = { Tuple.Create("traceLevel", "5") };
            long startTimestamp = default;
            if (_logger.ShouldTrace("HideWaitForm()", traceAttributes))
            {
                _logger.TraceEnter("HideWaitForm()", traceAttributes);
                startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                SplashScreenManager.CloseForm();
            }
            catch (Exception exception)
            {
                var exceptionNames = new string[] { "$exception" };
                var exceptionValues = new object[] { exception };
                if (_logger.ShouldTrace("HideWaitForm()", traceAttributes, exceptionNames, exceptionValues))
                {
                    _logger.TraceLeave("HideWaitForm()", traceAttributes, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            if (_logger.ShouldTrace("HideWaitForm()", traceAttributes))
            {
                _logger.TraceLeave("HideWaitForm()", traceAttributes, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }

        private void RestoreWaitForm()
        {
            Tuple<string, string>[] traceAttributes = { Tuple.Create("traceLevel", "5") };
            long startTimestamp = default;
            if (_logger.ShouldTrace("RestoreWaitForm()", traceAttributes))
            {
                _logger.TraceEnter("RestoreWaitForm()", traceAttributes);
                startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
            }
            catch (Exception exception)
            {
                var exceptionNames = new string[] { "$exception" };
                var exceptionValues = new object[] { exception };
                if (_logger.ShouldTrace("RestoreWaitForm()", traceAttributes, exceptionNames, exceptionValues))
                {
                    _logger.TraceLeave("RestoreWaitForm()", traceAttributes, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            if (_logger.ShouldTrace("RestoreWaitForm()", traceAttributes))
            {
                _logger.TraceLeave("RestoreWaitForm()", traceAttributes, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Adapter for work without a result: wraps the action in a function returning null and
        /// discards that object, so all behaviour lives in the generic overload.
        /// </summary>
        public void StartBlockingWaitOperation(Form parentForm, WaitOperationTask initialState, Action<BlockingWaitOperationController> work)
        {
            Tuple<string, string>[] traceAttributes = { Tuple.Create("traceLevel", "5") };
            long startTimestamp = default;
            if (_logger.ShouldTrace("StartBlockingWaitOperation(Form, WaitOperationTask, Action`1)", traceAttributes, new[] { "parentForm", "initialState", "work" }, new object[] { parentForm, initialState, work }))
            {
                _logger.TraceEnter("StartBlockingWaitOperation(Form, WaitOperationTask, Action`1)", traceAttributes, new[] { "parentForm", "initialState", "work" }, new object[] { parentForm, initialState, work });
                startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                StartBlockingWaitOperation<object>(parentForm, initialState, controller =>
                {
                    work(controller);
                    return null;
                });
            }
            catch (Exception exception)
            {
                var exceptionNames = new string[] { "$exception" };
                var exceptionValues = new object[] { exception };
                if (_logger.ShouldTrace("StartBlockingWaitOperation(Form, WaitOperationTask, Action`1)", traceAttributes, exceptionNames, exceptionValues))
                {
                    _logger.TraceLeave("StartBlockingWaitOperation(Form, WaitOperationTask, Action`1)", traceAttributes, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            if (_logger.ShouldTrace("StartBlockingWaitOperation(Form, WaitOperationTask, Action`1)", traceAttributes))
            {
                _logger.TraceLeave("StartBlockingWaitOperation(Form, WaitOperationTask, Action`1)", traceAttributes, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Runs work synchronously on the calling thread while the wait form is shown, then ends
        /// the operation whatever happens and returns the work's result. Cancellation exceptions
        /// are absorbed; any other exception reaches the caller only after cleanup.
        /// </summary>
        public T StartBlockingWaitOperation<T>(Form parentForm, WaitOperationTask initialState, Func<BlockingWaitOperationController, T> work)
        {
            Tuple<string, string>[] traceAttributes = { Tuple.Create("traceLevel", "5") };
            long startTimestamp = default;
            if (_logger.ShouldTrace("StartBlockingWaitOperation(Form, WaitOperationTask, Func`2)", traceAttributes, new[] { "parentForm", "initialState", "work" }, new object[] { parentForm, initialState, work }))
            {
                _logger.TraceEnter("StartBlockingWaitOperation(Form, WaitOperationTask, Func`2)", traceAttributes, new[] { "parentForm", "initialState", "work" }, new object[] { parentForm, initialState, work });
                startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            T result;
            try
            {
                // Holds a failure from work so it is rethrown only after EndOperation has closed
                // the overlay and, if this was the last operation, the wait form.
                Exception ex = null;
                EnsureHubConnection();
                // Controllers from this path are never cancellable: Cancellable stays false, task
                // wrappers get a null cancel action, and CancelOperation throws
                // InvalidOperationException.
                var cancellable = false;
                // The taskbar shows indeterminate progress while any operation runs; the
                // EndOperation that empties the bag resets it to None.
                _taskBarStatusManager?.SetProgressState(TaskBarProgressState.Indeterminate);
                // The callbacks bind the controller to this manager: its UpdateOperation lands in
                // AddOrUpdateOperationTask and its EndOperation lands in this manager's
                // EndOperation.
                var waitOperationController = _newBlockingWaitOperationController(AddOrUpdateOperationTask, EndOperation, cancellable);

                List<IDisposable> signalREventHandles;
                // Server messages named with this controller's key, e.g. WaitOperationUpdate-
                // followed by the Guid, reach only this operation. The returned subscriptions are
                // stored in the wrapper and disposed in EndOperation; with SignalR off, an empty
                // list keeps that disposal step uniform.
                if (_useSignalRUpdates)
                {
                    signalREventHandles = new List<IDisposable>
                {
                    _hubProxy.On<WaitOperationTask>(string.Format("WaitOperationUpdate-{0}", waitOperationController.Key), task => AddOrUpdateOperationTask(waitOperationController, task)),
                    _hubProxy.On<WaitOperationTask>(string.Format("WaitOperationClear-{0}", waitOperationController.Key), task => ClearOperationTask(waitOperationController, task))
                };
                }
                else
                {
                    signalREventHandles = new List<IDisposable>();
                }

                // Shown before the wrapper is built so the overlay handle can be stored in it for
                // EndOperation to close.
                var waitOperationOverlayHandle = ShowOrUpdateWaitForm(parentForm);
                // Published in the logical call context so code running inside work can find this
                // operation through GetLogicalWaitOperationKey.
                CallContext.LogicalSetData(WaitOperationIdCallContextKey, waitOperationController.Key);
                var wrapper = new BlockingWaitOperationWrapper(waitOperationController, signalREventHandles, waitOperationOverlayHandle, parentForm);
                // Registration has to come before the initial update and before any hub message is
                // handled, because AddOrUpdateOperationTask and ClearOperationTask ignore keys not
                // in the bag. Keys are fresh Guids, so a clash is not expected here.
                if (!_blockingOperations.TryAdd(wrapper))
                {
                    throw new Exception("Failed to add wait operation controller.");
                }

                // A null initial state sends nothing; otherwise a copy marked as the initial task
                // is shown until work sends its own updates.
                if (initialState != null)
                {
                    waitOperationController.UpdateOperation(ConvertToInitialTask(initialState));
                }

                // A cancelled run returns this default, e.g. null for a reference type or 0 for
                // int, instead of throwing.
                T retValue = default(T);
                var cancelled = false;
                try
                {
                    retValue = work(waitOperationController);
                }
                catch (TaskCanceledException)
                {
                    cancelled = true;
                }
                catch (OperationCanceledException)
                {
                    cancelled = true;
                }
                catch (Exception e)
                {
                    ex = e;
                }
                finally
                {
                    // Runs on success, cancellation and failure alike, removing the operation and
                    // sending OperationFinished or OperationCancelled for its key.
                    EndOperation(waitOperationController, cancelled);
                }

                if (ex != null)
                {
                    throw ex;
                }

                result = retValue;
            }
            catch (Exception exception)
            {
                var exceptionNames = new string[] { "$exception" };
                var exceptionValues = new object[] { exception };
                if (_logger.ShouldTrace("StartBlockingWaitOperation(Form, WaitOperationTask, Func`2)", traceAttributes, exceptionNames, exceptionValues))
                {
                    _logger.TraceLeave("StartBlockingWaitOperation(Form, WaitOperationTask, Func`2)", traceAttributes, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            var resultNames = new string[] { null };
            var resultValues = new object[] { result };
            if (_logger.ShouldTrace("StartBlockingWaitOperation(Form, WaitOperationTask, Func`2)", traceAttributes, resultNames, resultValues))
            {
                _logger.TraceLeave("StartBlockingWaitOperation(Form, WaitOperationTask, Func`2)", traceAttributes, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            return result;
        }

        /// <summary>
        /// Makes a separate copy of the caller's initial task with the title prefixed and TaskId
        /// set to Guid.Empty, e.g. an indeterminate task titled Loading becomes INITIAL-Loading.
        /// Only the two known subclasses are copied; any other task type falls through the switch
        /// and yields null.
        /// </summary>
        private static WaitOperationTask ConvertToInitialTask(WaitOperationTask task)
        {
            Tuple<string, string>[] traceAttributes = { Tuple.Create("traceLevel", "5") };
            long startTimestamp = default;
            if (_logger.ShouldTrace("ConvertToInitialTask(WaitOperationTask)", traceAttributes, new[] { "task" }, new object[] { task }))
            {
                _logger.TraceEnter("ConvertToInitialTask(WaitOperationTask)", traceAttributes, new[] { "task" }, new object[] { task });
                startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            WaitOperationTask retValue = null;
            try
            {
                switch (task)
                {
                    case IndeterminateWaitOperationTask indeterminate:
                        retValue = new IndeterminateWaitOperationTask("INITIAL-" + indeterminate.Title, indeterminate.Description);
                        break;
                    case MeasuredWaitOperationTask measured:
                        // Measured copies carry over maximum and current progress, so a task
                        // started at 3 of 10 still shows 3 of 10 under the prefixed title.
                        retValue = new MeasuredWaitOperationTask("INITIAL-" + measured.Title, measured.Description, measured.ProgressMaxValue.Value, measured.ProgressCurrentValue);
                        break;
                }
                if (retValue != null)
                {
                    // Every initial copy gets TaskId Guid.Empty, whatever id the caller's task
                    // had.
                    retValue.TaskId = Guid.Empty;
                }
            }
            catch (Exception exception)
            {
                var exceptionNames = new string[] { "$exception" };
                var exceptionValues = new object[] { exception };
                if (_logger.ShouldTrace("ConvertToInitialTask(WaitOperationTask)", traceAttributes, exceptionNames, exceptionValues))
                {
                    _logger.TraceLeave("ConvertToInitialTask(WaitOperationTask)", traceAttributes, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            var resultNames = new string[] { null };
            var resultValues = new object[] { retValue };
            if (_logger.ShouldTrace("ConvertToInitialTask(WaitOperationTask)", traceAttributes, resultNames, resultValues))
            {
                _logger.TraceLeave("ConvertToInitialTask(WaitOperationTask)", traceAttributes, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            return retValue;
        }

        /// <summary>
        /// Async adapter for work without a result: awaits the task and returns null, then exposes
        /// the resulting Task&lt;object&gt; as a plain Task. All behaviour, including tracing of
        /// completion, is in the generic overload.
        /// </summary>
        public Task StartBlockingWaitOperationAsync(Form parentForm, WaitOperationTask initialState, Func<BlockingWaitOperationController, Task> work)
        {
            Tuple<string, string>[] traceAttributes = { Tuple.Create("traceLevel", "5") };
            long startTimestamp = default;
            if (_logger.ShouldTrace("StartBlockingWaitOperationAsync(Form, WaitOperationTask, Func`2)", traceAttributes, new[] { "parentForm", "initialState", "work" }, new object[] { parentForm, initialState, work }))
            {
                _logger.TraceEnter("StartBlockingWaitOperationAsync(Form, WaitOperationTask, Func`2)", traceAttributes, new[] { "parentForm", "initialState", "work" }, new object[] { parentForm, initialState, work });
                startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            Task retValue;
            try
            {
                retValue = StartBlockingWaitOperationAsync<object>(parentForm, initialState, async (controller) =>
                {
                    await work(controller);
                    return null;
                });
            }
            catch (Exception exception)
            {
                var exceptionNames = new string[] { "$exception" };
                var exceptionValues = new object[] { exception };
                if (_logger.ShouldTrace("StartBlockingWaitOperationAsync(Form, WaitOperationTask, Func`2)", traceAttributes, exceptionNames, exceptionValues))
                {
                    _logger.TraceLeave("StartBlockingWaitOperationAsync(Form, WaitOperationTask, Func`2)", traceAttributes, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            var resultNames = new string[] { null };
            var resultValues = new object[] { retValue };
            if (_logger.ShouldTrace("StartBlockingWaitOperationAsync(Form, WaitOperationTask, Func`2)", traceAttributes, resultNames, resultValues))
            {
                _logger.TraceLeave("StartBlockingWaitOperationAsync(Form, WaitOperationTask, Func`2)", traceAttributes, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            return retValue;
        }

        /// <summary>
        /// Async counterpart of the synchronous generic overload with the same order of steps.
        /// Everything up to the first await inside work runs on the caller's thread; EndOperation
        /// runs only after the awaited task completes, so overlay and wait form stay up for its
        /// whole duration. Tracing here is unconditional rather than gated by ShouldTrace.
        /// </summary>
        public async Task<T> StartBlockingWaitOperationAsync<T>(Form parentForm, WaitOperationTask initialState, Func<BlockingWaitOperationController, Task<T>> work)
        {
            Tuple<string, string>[] traceAttributes = { Tuple.Create("traceLevel", "5") };
            long startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            _logger.TraceEnter("StartBlockingWaitOperationAsync(Form, WaitOperationTask, Func`2)", traceAttributes, new[] { "parentForm", "initialState", "work" }, new object[] { parentForm, initialState, work });
            T result;
            try
            {
                Exception ex = null;
                EnsureHubConnection();
                var cancellable = false;
                _taskBarStatusManager?.SetProgressState(TaskBarProgressState.Indeterminate);
                var waitOperationController = _newBlockingWaitOperationController(AddOrUpdateOperationTask, EndOperation, cancellable);

                List<IDisposable> signalREventHandles;
                if (_useSignalRUpdates)
                {
                    signalREventHandles = new List<IDisposable>
                    {
                        _hubProxy.On<WaitOperationTask>(string.Format("WaitOperationUpdate-{0}", waitOperationController.Key), task => AddOrUpdateOperationTask(waitOperationController, task)),
                        _hubProxy.On<WaitOperationTask>(string.Format("WaitOperationClear-{0}", waitOperationController.Key), task => ClearOperationTask(waitOperationController, task))
                    };
                }
                else
                {
                    signalREventHandles = new List<IDisposable>();
                }

                var waitOperationOverlayHandle = ShowOrUpdateWaitForm(parentForm);
                CallContext.LogicalSetData(WaitOperationIdCallContextKey, waitOperationController.Key);
                var wrapper = new BlockingWaitOperationWrapper(waitOperationController, signalREventHandles, waitOperationOverlayHandle, parentForm);
                if (!_blockingOperations.TryAdd(wrapper))
                {
                    throw new Exception("Failed to add wait operation controller.");
                }

                if (initialState != null)
                {
                    waitOperationController.UpdateOperation(ConvertToInitialTask(initialState));
                }

                T retValue = default(T);
                var cancelled = false;

                try
                {
                    // If work's task is cancelled, awaiting it throws TaskCanceledException, which
                    // the next catch turns into the cancelled flag. Without ConfigureAwait, the
                    // code after the await resumes on the caller's synchronization context when
                    // there is one, e.g. the UI thread.
                    retValue = await work(waitOperationController);
                }
                catch (TaskCanceledException)
                {
                    cancelled = true;
                }
                catch (OperationCanceledException)
                {
                    cancelled = true;
                }
                catch (Exception e)
                {
                    ex = e;
                }
                finally
                {
                    EndOperation(waitOperationController, cancelled);
                }

                if (ex != null)
                {
                    throw ex;
                }

                result = retValue;
            }
            catch (Exception exception)
            {
                _logger.TraceLeave("StartBlockingWaitOperationAsync(Form, WaitOperationTask, Func`2)", traceAttributes, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] { "$exception" }, new object[] { exception });
                throw;
            }
            _logger.TraceLeave("StartBlockingWaitOperationAsync(Form, WaitOperationTask, Func`2)", traceAttributes, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), new string[] { null }, new object[] { result });
            return result;
        }

        /// <summary>
        /// Shows dialog content on the shared wait form and blocks the calling thread until a
        /// result arrives. The ShowDialog command hands the bridge to the wait form; when SetResult
        /// is called on the bridge, its event stores the result and sets the event, releasing Wait.
        /// </summary>
        private static DialogResult ShowDialogOnBlockingOperation(WaitOperationDialogContent dialogContent)
        {
            Tuple<string, string>[] traceAttributes = { Tuple.Create("traceLevel", "5") };
            long startTimestamp = default;
            if (_logger.ShouldTrace("ShowDialogOnBlockingOperation(WaitOperationDialogContent)", traceAttributes, new[] { "dialogContent" }, new object[] { dialogContent }))
            {
                _logger.TraceEnter("ShowDialogOnBlockingOperation(WaitOperationDialogContent)", traceAttributes, new[] { "dialogContent" }, new object[] { dialogContent });
                startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            DialogResult retValue;
            try
            {
                var manualResetEventSlim = new ManualResetEventSlim(false);
                // Stays None unless the event delivers a result.
                var returnValue = DialogResult.None;

                var waitOperationDialogBridge = _newWaitOperationDialogBridge(dialogContent);
                // Subscribed before the command is sent, so a result raised while the command is
                // still being handled is not missed.
                waitOperationDialogBridge.DialogResult += (sender, e) =>
                {
                    returnValue = e.Result;
                    manualResetEventSlim.Set();
                };

                SplashScreenManager.Default.SendCommand(ProgressWaitFormCommand.ShowDialog, waitOperationDialogBridge);
                manualResetEventSlim.Wait();
                retValue = returnValue;
            }
            catch (Exception exception)
            {
                var exceptionNames = new string[] { "$exception" };
                var exceptionValues = new object[] { exception };
                if (_logger.ShouldTrace("ShowDialogOnBlockingOperation(WaitOperationDialogContent)", traceAttributes, exceptionNames, exceptionValues))
                {
                    _logger.TraceLeave("ShowDialogOnBlockingOperation(WaitOperationDialogContent)", traceAttributes, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            var resultNames = new string[] { null };
            var resultValues = new object[] { retValue };
            if (_logger.ShouldTrace("ShowDialogOnBlockingOperation(WaitOperationDialogContent)", traceAttributes, resultNames, resultValues))
            {
                _logger.TraceLeave("ShowDialogOnBlockingOperation(WaitOperationDialogContent)", traceAttributes, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            return retValue;
        }

        /// <summary>
        /// Forwards a task update for one operation to the wait form. It is both the controller's
        /// update callback and the handler of WaitOperationUpdate hub messages for that key.
        /// </summary>
        private void AddOrUpdateOperationTask(WaitOperationController waitOperationController, WaitOperationTask task)
        {
            Tuple<string, string>[] traceAttributes = { Tuple.Create("traceLevel", "5") };
            long startTimestamp = default;
            if (_logger.ShouldTrace("AddOrUpdateOperationTask(WaitOperationController, WaitOperationTask)", traceAttributes, new[] { "waitOperationController", "task" }, new object[] { waitOperationController, task }))
            {
                _logger.TraceEnter("AddOrUpdateOperationTask(WaitOperationController, WaitOperationTask)", traceAttributes, new[] { "waitOperationController", "task" }, new object[] { waitOperationController, task });
                startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                // Keys not in the bag are dropped, so updates sent before registration or after
                // EndOperation removed the operation have no effect.
                if (_blockingOperations.ContainsOperation(waitOperationController.Key))
                {
                    // The wrapper carries the controller's CancelOperation only when it is
                    // cancellable, so the wait form can request cancellation through
                    // RequestCancellation; otherwise the action is null.
                    SplashScreenManager.Default.SendCommand(ProgressWaitFormCommand.AddOrUpdateTask, _newWaitOperationTaskWrapper(waitOperationController.Key, task, waitOperationController.Cancellable, waitOperationController.Cancellable ? waitOperationController.CancelOperation : (Action)null));
                }
            }
            catch (Exception exception)
            {
                var exceptionNames = new string[] { "$exception" };
                var exceptionValues = new object[] { exception };
                if (_logger.ShouldTrace("AddOrUpdateOperationTask(WaitOperationController, WaitOperationTask)", traceAttributes, exceptionNames, exceptionValues))
                {
                    _logger.TraceLeave("AddOrUpdateOperationTask(WaitOperationController, WaitOperationTask)", traceAttributes, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            if (_logger.ShouldTrace("AddOrUpdateOperationTask(WaitOperationController, WaitOperationTask)", traceAttributes))
            {
                _logger.TraceLeave("AddOrUpdateOperationTask(WaitOperationController, WaitOperationTask)", traceAttributes, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Asks the wait form to remove a task of one operation; reached from WaitOperationClear
        /// hub messages for that key, with the same registration check and the same wrapper shape
        /// as updates.
        /// </summary>
        private void ClearOperationTask(WaitOperationController waitOperationController, WaitOperationTask task)
        {
            Tuple<string, string>[] traceAttributes = { Tuple.Create("traceLevel", "5") };
            long startTimestamp = default;
            if (_logger.ShouldTrace("ClearOperationTask(WaitOperationController, WaitOperationTask)", traceAttributes, new[] { "waitOperationController", "task" }, new object[] { waitOperationController, task }))
            {
                _logger.TraceEnter("ClearOperationTask(WaitOperationController, WaitOperationTask)", traceAttributes, new[] { "waitOperationController", "task" }, new object[] { waitOperationController, task });
                startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                if (_blockingOperations.ContainsOperation(waitOperationController.Key))
                {
                    SplashScreenManager.Default.SendCommand(ProgressWaitFormCommand.ClearTask, _newWaitOperationTaskWrapper(waitOperationController.Key, task, waitOperationController.Cancellable, waitOperationController.Cancellable ? waitOperationController.CancelOperation : (Action)null));
                }
            }
            catch (Exception exception)
            {
                var exceptionNames = new string[] { "$exception" };
                var exceptionValues = new object[] { exception };
                if (_logger.ShouldTrace("ClearOperationTask(WaitOperationController, WaitOperationTask)", traceAttributes, exceptionNames, exceptionValues))
                {
                    _logger.TraceLeave("ClearOperationTask(WaitOperationController, WaitOperationTask)", traceAttributes, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            if (_logger.ShouldTrace("ClearOperationTask(WaitOperationController, WaitOperationTask)", traceAttributes))
            {
                _logger.TraceLeave("ClearOperationTask(WaitOperationController, WaitOperationTask)", traceAttributes, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Finishes one operation, either from the start method's finally block or from the
        /// controller's own EndOperation, which always passes false for cancellation.
        /// </summary>
        private void EndOperation(WaitOperationController waitOperationController, bool cancellation = false)
        {
            long startTimestamp = default;
            Tuple<string, string>[] traceAttributes = { Tuple.Create("traceLevel", "5") };
            if (_logger.ShouldTrace("EndOperation(WaitOperationController, Boolean)", traceAttributes, new[] { "waitOperationController", "cancellation" }, new object[] { waitOperationController, cancellation }))
            {
                _logger.TraceEnter("EndOperation(WaitOperationController, Boolean)", traceAttributes, new[] { "waitOperationController", "cancellation" }, new object[] { waitOperationController, cancellation });
                startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                // Only blocking controllers are handled; any other controller type throws
                // ArgumentOutOfRangeException.
                if (waitOperationController is BlockingWaitOperationController blockingWaitOperationController)
                {
                    // A second end for the same key finds no wrapper and skips these steps, so
                    // ending from inside work and again in the finally block does not repeat them.
                    if (_blockingOperations.TryGetWrapper(blockingWaitOperationController.Key, out var waitOperationWrapper))
                    {
                        // Steps in order: report finished or cancelled with the key, close this
                        // operation's overlay, drop it from the bag so late updates are ignored,
                        // clear the call context key, and dispose the hub subscriptions.
                        SplashScreenManager.Default.SendCommand(cancellation ? ProgressWaitFormCommand.OperationCancelled : ProgressWaitFormCommand.OperationFinished, waitOperationController.Key);
                        SplashScreenManager.CloseOverlayForm(waitOperationWrapper.OverlaySplashScreenHandle);
                        _blockingOperations.TryRemove(waitOperationWrapper);
                        CallContext.FreeNamedDataSlot(WaitOperationIdCallContextKey);
                        waitOperationWrapper.SignalREventHandles.ForEach(x => x.Dispose());
                    }

                    // Checked even when no wrapper was found. Example: with two overlapping
                    // operations, ending the first leaves Count 1 and the wait form open; ending
                    // the second leaves Count 0, which closes the form and resets taskbar
                    // progress.
                    if (_blockingOperations.Count == 0)
                    {
                        SplashScreenManager.CloseForm();
                        _taskBarStatusManager?.SetProgressState(TaskBarProgressState.None);
                    }
                }
                else
                {
                    throw new ArgumentOutOfRangeException(nameof(waitOperationController));
                }
            }
            catch (Exception exception)
            {
                var exceptionNames = new string[] { "$exception" };
                var exceptionValues = new object[] { exception };
                if (_logger.ShouldTrace("EndOperation(WaitOperationController, Boolean)", traceAttributes, exceptionNames, exceptionValues))
                {
                    _logger.TraceLeave("EndOperation(WaitOperationController, Boolean)", traceAttributes, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            if (_logger.ShouldTrace("EndOperation(WaitOperationController, Boolean)", traceAttributes))
            {
                _logger.TraceLeave("EndOperation(WaitOperationController, Boolean)", traceAttributes, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// True only when SplashScreenManager.Default exists and its splash form is visible; the
        /// null check covers the case with no active splash screen manager.
        /// </summary>
        private static bool IsWaitFormVisible
        {
            get
            {
                long startTimestamp = default;
                Tuple<string, string>[] traceAttributes = { Tuple.Create("traceLevel", "5") };
                if (_logger.ShouldTrace("get_IsWaitFormVisible()", traceAttributes))
                {
                    _logger.TraceEnter("get_IsWaitFormVisible()", traceAttributes);
                    startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }
                bool retValue;
                try
                {
                    retValue = SplashScreenManager.Default != null && SplashScreenManager.Default.IsSplashFormVisible;
                }
                catch (Exception exception)
                {
                    var exceptionNames = new string[] { "$exception" };
                    var exceptionValues = new object[] { exception };
                    if (_logger.ShouldTrace("get_IsWaitFormVisible()", traceAttributes, exceptionNames, exceptionValues))
                    {
                        _logger.TraceLeave("get_IsWaitFormVisible()", traceAttributes, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                    }
                    throw;
                }
                var resultNames = new string[] { null };
                var resultValues = new object[] { retValue };
                if (_logger.ShouldTrace("get_IsWaitFormVisible()", traceAttributes, resultNames, resultValues))
                {
                    _logger.TraceLeave("get_IsWaitFormVisible()", traceAttributes, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), resultNames, resultValues);
                }
                return retValue;
            }
        }

        /// <summary>
        /// Public read-only view of whether the shared wait form is currently open.
        /// </summary>
        public static bool WaitFormIsAleadyOpen
        {
            get
            {
                Tuple<string, string>[] traceAttributes = { Tuple.Create("traceLevel", "5") };
                long startTimestamp = default;
                if (_logger.ShouldTrace("get_WaitFormIsAleadyOpen()", traceAttributes))
                {
                    _logger.TraceEnter("get_WaitFormIsAleadyOpen()", traceAttributes);
                    startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                }
                bool retValue;
                try
                {
                    retValue = IsWaitFormVisible;
                }
                catch (Exception exception)
                {
                    var exceptionNames = new string[] { "$exception" };
                    var exceptionValues = new object[] { exception };
                    if (_logger.ShouldTrace("get_WaitFormIsAleadyOpen()", traceAttributes, exceptionNames, exceptionValues))
                    {
                        _logger.TraceLeave("get_WaitFormIsAleadyOpen()", traceAttributes, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                    }
                    throw;
                }
                var resultNames = new string[] { null };
                var resultValues = new object[] { retValue };
                if (_logger.ShouldTrace("get_WaitFormIsAleadyOpen()", traceAttributes, resultNames, resultValues))
                {
                    _logger.TraceLeave("get_WaitFormIsAleadyOpen()", traceAttributes, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), resultNames, resultValues);
                }
                return retValue;
            }
        }

        /// <summary>
        /// Thread-safe store of operation wrappers keyed by the Guid of each wrapper's controller,
        /// so callers add and remove wrappers without passing keys.
        /// </summary>
        private class ConcurrentWaitOperationBag<T, U> : IEnumerable<T>, IReadOnlyDictionary<Guid, T>
            where T : WaitOperationWrapperBase<U>
            where U : WaitOperationController
        {
            private readonly ConcurrentDictionary<Guid, T> _innerDictionary;

            public ConcurrentWaitOperationBag()
            {
                _innerDictionary = new ConcurrentDictionary<Guid, T>();
            }

            /// <summary>
            /// Arguments go straight to ConcurrentDictionary, which rejects a concurrency level
            /// below 1 or a negative capacity with ArgumentOutOfRangeException.
            /// </summary>
            public ConcurrentWaitOperationBag(int concurrencyLevel, int capacity)
            {
                _innerDictionary = new ConcurrentDictionary<Guid, T>(concurrencyLevel, capacity);
            }

            /// <summary>
            /// Keys come from each item's Controller.Key; ConcurrentDictionary throws
            /// ArgumentException if two items share a key.
            /// </summary>
            public ConcurrentWaitOperationBag(IEnumerable<T> collection)
            {
                _innerDictionary = new ConcurrentDictionary<Guid, T>(collection.Select(x => new KeyValuePair<Guid, T>(x.Controller.Key, x)));
            }

            public ConcurrentWaitOperationBag(int concurrencyLevel, IEnumerable<T> collection)
            {
                _innerDictionary =
                    new ConcurrentDictionary<Guid, T>(concurrencyLevel,
                        collection.Select(x => new KeyValuePair<Guid, T>(x.Controller.Key, x)), EqualityComparer<Guid>.Default);
            }

            /// <summary>
            /// Returns false, leaving the stored wrapper in place, when a wrapper with the same
            /// controller key already exists.
            /// </summary>
            public bool TryAdd(T value)
            {
                return _innerDictionary.TryAdd(value.Controller.Key, value);
            }

            /// <summary>
            /// Matches by controller key, not by wrapper identity, so a different wrapper around
            /// the same controller counts as contained.
            /// </summary>
            public bool Contains(T value)
            {
                return _innerDictionary.ContainsKey(value.Controller.Key);
            }

            public bool TryGetWrapper(Guid key, out T value)
            {
                return _innerDictionary.TryGetValue(key, out value);
            }

            public bool ContainsOperation(Guid key)
            {
                return _innerDictionary.ContainsKey(key);
            }

            /// <summary>
            /// Removes whatever is stored under the value's controller key, even if it is a
            /// different wrapper instance; returns false when the key is absent.
            /// </summary>
            public bool TryRemove(T value)
            {
                return _innerDictionary.TryRemove(value.Controller.Key, out _);
            }

            /// <summary>
            /// A snapshot; other threads may add or remove right after it is read.
            /// </summary>
            public int Count => _innerDictionary.Count;

            /// <summary>
            /// Typed enumeration yields wrappers only, while the IReadOnlyDictionary and
            /// non-generic enumerators yield key-value pairs, so a foreach over the bag seen as
            /// plain IEnumerable gets pairs, not wrappers.
            /// </summary>
            public IEnumerator<T> GetEnumerator()
            {
                return _innerDictionary.Values.GetEnumerator();
            }

            IEnumerator<KeyValuePair<Guid, T>> IEnumerable<KeyValuePair<Guid, T>>.GetEnumerator()
            {
                return _innerDictionary.GetEnumerator();
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return _innerDictionary.GetEnumerator();
            }

            IEnumerable<Guid> IReadOnlyDictionary<Guid, T>.Keys => _innerDictionary.Keys;

            IEnumerable<T> IReadOnlyDictionary<Guid, T>.Values => _innerDictionary.Values;

            bool IReadOnlyDictionary<Guid, T>.TryGetValue(Guid key, out T value)
            {
                return _innerDictionary.TryGetValue(key, out value);
            }

            bool IReadOnlyDictionary<Guid, T>.ContainsKey(Guid key)
            {
                return _innerDictionary.ContainsKey(key);
            }

            /// <summary>
            /// Throws KeyNotFoundException for an unknown key; TryGetWrapper handles absence
            /// without throwing.
            /// </summary>
            public T this[Guid key] => _innerDictionary[key];

            int IReadOnlyCollection<KeyValuePair<Guid, T>>.Count => _innerDictionary.Count;
        }

        /// <summary>
        /// Handle given to work code: a fresh Guid key identifies the operation to the bag, the
        /// call context and hub messages, while the update and end callbacks route back into the
        /// manager that created it.
        /// </summary>
        public class WaitOperationController
        {
            private readonly Action<WaitOperationController, WaitOperationTask> _updateOperationAction;
            private readonly Action<WaitOperationController, bool> _endOperationAction;

            /// <summary>
            /// Assigns the outer factory field, since the protected constructor cannot be called
            /// from the outer class; EnsureInitialised makes this run early.
            /// </summary>
            static WaitOperationController()
            {
                _newWaitOperationController = (updateOperationAction, endOperationAction, cancellable) => new WaitOperationController(updateOperationAction, endOperationAction, cancellable);
            }

            protected WaitOperationController(Action<WaitOperationController, WaitOperationTask> updateOperationAction,
                Action<WaitOperationController, bool> endOperationAction, bool cancellable = false)
            {
                _updateOperationAction = updateOperationAction;
                _endOperationAction = endOperationAction;
                // A token source exists only for cancellable operations; Cancellable and
                // CancellationToken are both derived from whether it exists.
                CancellationTokenSource = cancellable ? new CancellationTokenSource() : null;
                Key = Guid.NewGuid();
            }

            public Guid Key { get; }

            protected CancellationTokenSource CancellationTokenSource { get; }

            /// <summary>
            /// Signals the token; work ends as cancelled only if it observes the token and throws
            /// OperationCanceledException, which the start method catches.
            /// </summary>
            public void CancelOperation()
            {
                if (!Cancellable)
                {
                    throw new InvalidOperationException("This operation does not support cancellation.");
                }

                CancellationTokenSource.Cancel();
            }

            /// <summary>
            /// Sends a task update through the manager's callback; it is ignored once the operation
            /// has been removed from the bag.
            /// </summary>
            public void UpdateOperation(WaitOperationTask waitOperationState)
            {
                _updateOperationAction(this, waitOperationState);
            }

            /// <summary>
            /// Ends the operation as finished, not cancelled; the later end from the start method
            /// then finds no wrapper and only rechecks the count.
            /// </summary>
            public void EndOperation()
            {
                _endOperationAction(this, false);
            }

            /// <summary>
            /// Returns CancellationToken.None when not cancellable, so work can pass the token on
            /// without null checks.
            /// </summary>
            public CancellationToken CancellationToken => CancellationTokenSource?.Token ?? CancellationToken.None;

            /// <summary>
            /// A token taken from a source never equals CancellationToken.None, so this is true
            /// exactly when the controller was created cancellable.
            /// </summary>
            public bool Cancellable => CancellationToken != CancellationToken.None;
        }

        public partial class BlockingWaitOperationController : WaitOperationController
        {
            /// <summary>
            /// Assigns the outer blocking-controller factory, as the private constructor is not
            /// reachable from the outer class.
            /// </summary>
            static BlockingWaitOperationController()
            {
                _newBlockingWaitOperationController = (updateOperationAction, endOperationAction, cancellable) => new BlockingWaitOperationController(updateOperationAction, endOperationAction, cancellable);
            }

            /// <summary>
            /// Adapts the typed callbacks to the base signatures; the casts always succeed because
            /// the base passes only this instance to them.
            /// </summary>
            private BlockingWaitOperationController(Action<BlockingWaitOperationController, WaitOperationTask> updateOperationAction,
                Action<BlockingWaitOperationController, bool> endOperationAction, bool cancellable = false)
                : base((controller, task) => updateOperationAction((BlockingWaitOperationController)controller, task),
                    (controller, cancelled) => endOperationAction((BlockingWaitOperationController)controller, cancelled), cancellable)
            {
            }

            /// <summary>
            /// Blocks the calling thread until the wait form reports a result for the dialog.
            /// </summary>
            public DialogResult ShowDialog(WaitOperationDialogContent dialogContent)
            {
                return ShowDialogOnBlockingOperation(dialogContent);
            }

            /// <summary>
            /// Builds message box content and shows it through the wait form; defaults to an OK
            /// button and no icon.
            /// </summary>
            public DialogResult ShowMessageBox(string message, string caption, MessageBoxButtons buttons = MessageBoxButtons.OK, MessageBoxIcon icon = MessageBoxIcon.None)
            {
                return ShowDialog(new WaitOperationMessageBox(
                    message,
                    caption,
                    buttons,
                    icon));
            }
        }

        /// <summary>
        /// Per-operation record for blocking operations; the overlay handle lets EndOperation close
        /// exactly this operation's overlay.
        /// </summary>
        private class BlockingWaitOperationWrapper : WaitOperationWrapperBase<BlockingWaitOperationController>
        {
            public BlockingWaitOperationWrapper(BlockingWaitOperationController controller, IEnumerable<IDisposable> signalREventHandles, IOverlaySplashScreenHandle overlaySplashScreenHandle, Form parentForm)
                : base(controller, signalREventHandles)
            {
                OverlaySplashScreenHandle = overlaySplashScreenHandle;
                ParentForm = parentForm;
            }

            public IOverlaySplashScreenHandle OverlaySplashScreenHandle { get; }
            public Form ParentForm { get; }
        }

        /// <summary>
        /// Wrapper for non-blocking controllers; it adds nothing to the base.
        /// </summary>
        private class WaitOperationWrapper : WaitOperationWrapperBase<WaitOperationController>
        {
            public WaitOperationWrapper(WaitOperationController controller, IEnumerable<IDisposable> signalREventHandles)
                : base(controller, signalREventHandles)
            {
            }
        }

        /// <summary>
        /// Pairs a controller with the hub subscriptions disposed when its operation ends; the
        /// controller's Key is the bag key.
        /// </summary>
        private class WaitOperationWrapperBase<T> where T : WaitOperationController
        {
            protected WaitOperationWrapperBase(T controller, IEnumerable<IDisposable> signalREventHandles)
            {
                SignalREventHandles = signalREventHandles;
                Controller = controller;
            }

            public T Controller { get; }
            public IEnumerable<IDisposable> SignalREventHandles { get; }
        }

        /// <summary>
        /// Payload sent to the wait form with task commands, identifying the operation by Key and
        /// carrying its cancel callback.
        /// </summary>
        public class WaitOperationTaskWrapper
        {
            private readonly Action requestCancellation;

            /// <summary>
            /// Sets the outer factory field, since the private constructor is not reachable from
            /// the outer class.
            /// </summary>
            static WaitOperationTaskWrapper()
            {
                _newWaitOperationTaskWrapper = (guid, waitOperationState, cancellable, requestCancellation) => new WaitOperationTaskWrapper(guid, waitOperationState, cancellable, requestCancellation);
            }

            private WaitOperationTaskWrapper(Guid key, WaitOperationTask waitOperationtask, bool cancellable, Action requestCancellation)
            {
                Key = key;
                WaitOperationTask = waitOperationtask;
                Cancellable = cancellable;
                this.requestCancellation = requestCancellation;
            }

            public Guid Key { get; }
            public WaitOperationTask WaitOperationTask { get; }
            public bool Cancellable { get; }

            /// <summary>
            /// Precondition: Cancellable is true; for non-cancellable operations the stored
            /// callback is null.
            /// </summary>
            public void RequestCancellation()
            {
                requestCancellation();
            }
        }

        /// <summary>
        /// Carries dialog content to the wait form and carries the chosen result back to the thread
        /// blocked in ShowDialogOnBlockingOperation.
        /// </summary>
        public class WaitOperationDialogBridge
        {
            static WaitOperationDialogBridge()
            {
                // Sets the outer factory field, since the private constructor is not reachable
                // from the outer class.
                _newWaitOperationDialogBridge = waitOperationDialogContent => new WaitOperationDialogBridge(waitOperationDialogContent);
            }

            private WaitOperationDialogBridge(WaitOperationDialogContent dialogContent)
            {
                Dialog = dialogContent;
            }

            public event EventHandler<DialogResultEventArgs> DialogResult;

            /// <summary>
            /// Raises DialogResult with the given result, which releases the thread waiting in
            /// ShowDialogOnBlockingOperation.
            /// </summary>
            public void SetResult(DialogResult dialogResult)
            {
                OnRaiseDialogResult(new DialogResultEventArgs(dialogResult));
            }

            protected virtual void OnRaiseDialogResult(DialogResultEventArgs e)
            {
                // The null-conditional invoke makes a call with no subscriber a no-op.
                DialogResult?.Invoke(this, e);
            }

            public class DialogResultEventArgs : EventArgs
            {
                public DialogResultEventArgs(DialogResult result)
                {
                    Result = result;
                }

                public DialogResult Result { get; }
            }

            public WaitOperationDialogContent Dialog { get; }
        }

        /// <summary>
        /// Dialog to be shown over the wait form; Show receives the owner window and returns the
        /// result to report back.
        /// </summary>
        public abstract class WaitOperationDialogContent
        {
            public abstract DialogResult Show(IWin32Window owner);
        }

        public class WaitOperationMessageBox : WaitOperationDialogContent
        {
            public WaitOperationMessageBox(string message, string caption, MessageBoxButtons buttons = MessageBoxButtons.OK,
                MessageBoxIcon icon = MessageBoxIcon.None)
            {
                Caption = caption;
                Message = message;
                Buttons = buttons;
                Icon = icon;
            }

            public string Caption { get; }
            public string Message { get; }
            public MessageBoxButtons Buttons { get; }
            public MessageBoxIcon Icon { get; }

            /// <summary>
            /// Shows a DevExpress XtraMessageBox owned by the given window and returns the button
            /// the user chose.
            /// </summary>
            public override DialogResult Show(IWin32Window owner)
            {
                return XtraMessageBox.Show(owner, Message, Caption, Buttons, Icon);
            }
        }

        public class WaitOperationCustomDialog : WaitOperationDialogContent
        {
            public WaitOperationCustomDialog(Form dialogForm)
            {
                DialogForm = dialogForm;
            }

            public Form DialogForm { get; }

            /// <summary>
            /// Shows the caller's form modally; the form is neither created nor disposed here, so
            /// the caller keeps ownership and can read its state afterwards.
            /// </summary>
            public override DialogResult Show(IWin32Window owner)
            {
                return DialogForm.ShowDialog(owner);
            }
        }
    }
}
