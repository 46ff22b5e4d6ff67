using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.Utils.Taskbar.Core;
using DevExpress.XtraEditors;
using DevExpress.XtraSplashScreen;
using Microsoft.AspNet.SignalR.Client;
using RenveFen.Utilities;

namespace RenveFen.Forms;

/// <summary>
/// Manages wait operation and wait form functionality.
/// Provides functionality for showing/hiding wait forms.
/// Handles SignalR communication for receiving updates from backend calculation tasks.
/// </summary>
public partial class WaitOperationManager
{
   /// <summary>
   /// This key names the logical call-context slot that holds the Guid of the current blocking wait
   /// operation.
   /// </summary>
   private const string                  WaitOperationIdCallContextKey = "WaitOperationId";
   /// <summary>
   /// Lazy creates the singleton once, on first access to Instance.
   /// </summary>
   private static readonly Lazy<WaitOperationManager> Lazy          = new(() => new WaitOperationManager());

   public static WaitOperationManager Instance
   {
      get => Lazy.Value;
   }

   //Delegate functions used to prevent unit testing issues caused by calls to MainTCForm.
   private static Func<WaitOperationDialogContent, WaitOperationDialogBridge> _newWaitOperationDialogBridge;
   private static Func<Action<WaitOperationController, WaitOperationTask>, Action<WaitOperationController, bool>, bool, WaitOperationController>  _newWaitOperationController;
   private static Func<Action<BlockingWaitOperationController, WaitOperationTask>, Action<BlockingWaitOperationController, bool>, bool, BlockingWaitOperationController> _newBlockingWaitOperationController;
   private static Func<Guid, WaitOperationTask, bool, Action, WaitOperationTaskWrapper> _newWaitOperationTaskWrapper;

   private readonly ConcurrentWaitOperationBag<BlockingWaitOperationWrapper, BlockingWaitOperationController> _blockingOperations = new();

   private IHubProxy _hubProxy;
   private HubConnection _hubConnection;

   /// <summary>
   /// The hub connection and proxy are created once and reused. Start is called without waiting, so
   /// subscriptions may be registered before the connection is up.
   /// </summary>
   private void EnsureHubConnection()
   {
      if (_hubConnection == null)
      {
         _hubConnection = new HubConnection(ConnectionUtils.CurrentServerUrl);
      }

      if (_hubProxy == null)
      {
         _hubProxy = _hubConnection.CreateHubProxy("WaitOperationHub");
      }

      // Start is called only from Disconnected, so a connection that is still connecting or
      // reconnecting is not started a second time.
      if (_hubConnection.State == ConnectionState.Disconnected)
      {
         _hubConnection.Start();
      }
   }

   /// <summary>
   /// Get the id that is associated with the current logical context.
   /// </summary>
   /// <returns>The id associated with the current logical context or Nil if no logical id present.</returns>
   public Guid? GetLogicalWaitOperationKey()
   {
      // The cast returns null when no value was stored, which happens outside a blocking operation
      // or after EndOperation frees the slot.
      Guid? result = (Guid?)CallContext.LogicalGetData(WaitOperationIdCallContextKey);
      return result;
   }

   /// <summary>
   /// Shows the wait form and sets the parent form context.
   /// </summary>
   /// <param name="parentForm">The parent form.</param>
   private static IOverlaySplashScreenHandle ShowOrUpdateWaitForm(Form parentForm)
   {
      IOverlaySplashScreenHandle overlaySplashScreenHandle = null;
      // The overlay must be created on the parent form's UI thread; Invoke blocks until it exists
      // so the handle can be returned.
      parentForm.Invoke(new MethodInvoker (() => overlaySplashScreenHandle = SplashScreenManager.ShowOverlayForm(parentForm)));

      //SplashScreenManager.Default = RenveFenWaitForm instance created by SplashScreenManager.ShowForm() call.
      if (!IsWaitFormVisible)
      {
         SplashScreenManager.ShowForm(parentForm, typeof(RenveFenWaitForm), false, false);
         SplashScreenManager.Default.SendCommand(RenveFenWaitForm.ProgressWaitFormCommand.UpdateParentForm, parentForm);
      }
      else
      {
         SplashScreenManager.Default.SendCommand(RenveFenWaitForm.ProgressWaitFormCommand.UpdateParentForm, parentForm);
      }

      return overlaySplashScreenHandle;
   }

   /// <summary>
   /// Closes the wait form.
   /// </summary>
   private void HideWaitForm()
   {
      SplashScreenManager.CloseForm();
   }

   private void RestoreWaitForm()
   {
   }

   public void StartBlockingWaitOperation(Form parentForm, WaitOperationTask initialState, Action<BlockingWaitOperationController> work)
   {
      StartBlockingWaitOperation<object>(parentForm, initialState, controller => { work(controller); return null; });
   }

   /// <summary>
   /// Shows the wait form periodically and handles wait form server response communication.
   /// </summary>
   /// <param name="work">The work.</param>
   public T StartBlockingWaitOperation<T>(Form parentForm, WaitOperationTask initialState, Func<BlockingWaitOperationController, T> work)
   {
      T result = default;

      Exception exceptionToRethrow;
      EnsureHubConnection();

      bool cancellation = false;
      Program.MainTCForm.TaskbarAssistant.ProgressMode = TaskbarButtonProgressMode.Indeterminate;

      // The controller is built with cancellation fixed at false, so Cancellable is false and the
      // wait form gets no cancel callback for this operation.
      BlockingWaitOperationController waitOperationController = _newBlockingWaitOperationController((controller, waitOperationState) => AddOrUpdateOperationTask(controller, waitOperationState),
                                                                                                    (controller, cancel) => EndOperation(controller, cancel),
                                                                                                    cancellation);

      // Both hub subscriptions are scoped to this controller's Key, so server pushes for other
      // operations never reach this one; the handles are disposed in EndOperation to stop further
      // callbacks.
      var waitOperationSignalrEventReceieverHandles = new List<IDisposable>
                                                      {
                                                         _hubProxy.On($"WaitOperationUpdate-{waitOperationController.Key}", (WaitOperationTask task) => { AddOrUpdateOperationTask(waitOperationController, task); }),
                                                         _hubProxy.On($"WaitOperationClear-{waitOperationController.Key}", (WaitOperationTask task) => { ClearOperationTask(waitOperationController, task); })
                                                      };

      IOverlaySplashScreenHandle overlaySplashScreenHandle = ShowOrUpdateWaitForm(parentForm);
      // The Key is stored in the logical call context so code running under this work can read it
      // through GetLogicalWaitOperationKey, for example to tag server requests with the operation
      // id.
      CallContext.LogicalSetData(WaitOperationIdCallContextKey, waitOperationController.Key);

      BlockingWaitOperationWrapper wrapper = new BlockingWaitOperationWrapper(waitOperationController, waitOperationSignalrEventReceieverHandles, overlaySplashScreenHandle, parentForm);
      // Keys are fresh Guids, so a failed add means the bag already holds this key; the wait form
      // and overlay are already shown at this point.
      if (!_blockingOperations.TryAdd(wrapper))
      {
         throw new Exception("Failed to add wait operation controller.");
      }

      // This runs after the wrapper is added because AddOrUpdateOperationTask ignores controllers
      // that are not in the bag.
      if (initialState != null)
      {
         waitOperationController.UpdateOperation(initialState);
      }

      exceptionToRethrow = null;
      bool taskCancellation = false;
      // Cancellation exceptions are not rethrown; the caller gets default(T) and the wait form is
      // told the operation was cancelled.
      try
      {
         result = work(waitOperationController);
      }
      catch (TaskCanceledException)
      {
         taskCancellation = true;
      }
      catch (OperationCanceledException)
      {
         taskCancellation = true;
      }
      catch (Exception exception)
      {
         exceptionToRethrow = exception;
      }
      finally
      {
         // This runs on every path, including cancellation and failure, so the overlay is closed
         // and the hub handlers are removed before any exception propagates.
         EndOperation(waitOperationController, taskCancellation);
      }

      // The exception is captured and rethrown only after EndOperation has run, so a failing work
      // delegate never leaves the screen blocked.
      if (exceptionToRethrow != null)
      {
         throw exceptionToRethrow;
      }

      return result;
   }

   /// <summary>
   /// Shows a dialog (such as a Message Box) centered to the current parent form - e.g. a WaitForm's parent form.
   /// </summary>
   /// <param name="dialogContent"></param>
   /// <returns></returns>
   private static DialogResult ShowDialogOnBlockingOperation(WaitOperationDialogContent dialogContent)
   {
      // The calling thread blocks until the wait form raises DialogResult through the bridge. If
      // it is the thread that services the wait form, or no result is ever set, it waits with no
      // timeout.
      var manualResetEventSlim = new ManualResetEventSlim (false);

      DialogResult returnValue = DialogResult.None;
      var waitOperationDialogBridge = _newWaitOperationDialogBridge (dialogContent);
      waitOperationDialogBridge.DialogResult += (sender, e) =>
                                                {
                                                   returnValue = e.Result;
                                                   manualResetEventSlim.Set();
                                                };

      // The wait form shows the dialog, which lets the dialog sit above the overlay; the result
      // comes back through the bridge's event, not as a return value.
      SplashScreenManager.Default.SendCommand(RenveFenWaitForm.ProgressWaitFormCommand.ShowDialog, waitOperationDialogBridge);

      manualResetEventSlim.Wait();
      return returnValue;
   }

   /// <summary>
   /// Adds a wait operation task to the wait form or alters the state of a task that progress is being shown about.
   /// </summary>
   /// <param name="waitOperationController">The controller of the wait operation the task belongs to.</param>
   /// <param name="task">The task to add or whose state to update.</param>
   private void AddOrUpdateOperationTask(WaitOperationController waitOperationController, WaitOperationTask task)
   {
      // Updates that arrive after the operation has ended, such as a late SignalR push, are
      // dropped here, not shown on a wait form that has been closed.
      if (_blockingOperations.ContainsOperation(waitOperationController.Key))
      {
         SplashScreenManager.Default.SendCommand(RenveFenWaitForm.ProgressWaitFormCommand.AddOrUpdateTask,
                                                 _newWaitOperationTaskWrapper(waitOperationController.Key,
                                                                              task,
                                                                              waitOperationController.Cancellable,
                                                                              waitOperationController.Cancellable ? waitOperationController.CancelOperation : null));
      }
   }

   /// <summary>
   /// Clears a wait operation task from being shown on the wait form.
   /// </summary>
   /// <param name="waitOperationController">The controller of the wait operation the task belongs to.</param>
   /// <param name="task">The task to clear.</param>
   private void ClearOperationTask(WaitOperationController waitOperationController, WaitOperationTask task)
   {
      // Clear requests for an operation that has ended are ignored, just as updates are.
      if (_blockingOperations.ContainsOperation(waitOperationController.Key))
      {
         SplashScreenManager.Default.SendCommand(RenveFenWaitForm.ProgressWaitFormCommand.ClearTask,
                                                 _newWaitOperationTaskWrapper(waitOperationController.Key,
                                                                              task,
                                                                              waitOperationController.Cancellable,
                                                                              waitOperationController.Cancellable ? waitOperationController.CancelOperation : null));
      }
   }

   /// <summary>
   /// Only blocking controllers are supported; a plain WaitOperationController throws even though
   /// its EndOperation routes here.
   /// </summary>
   private void EndOperation(WaitOperationController waitOperationController, bool cancellation = false)
   {
      if (waitOperationController is BlockingWaitOperationController blocking)
      {
         if (_blockingOperations.TryGetWrapper(blocking.Key, out BlockingWaitOperationWrapper wrapper))
         {
            // The completion or cancellation command is sent before the overlay closes, so the
            // wait form can mark the task's final state.
            SplashScreenManager.Default.SendCommand(cancellation
                                                       ? RenveFenWaitForm.ProgressWaitFormCommand.OperationCancelled
                                                       : RenveFenWaitForm.ProgressWaitFormCommand.OperationCompleted,
                                                    waitOperationController.Key);

            SplashScreenManager.CloseOverlayForm(wrapper.OverlaySplashScreenHandle);

            // Removal happens before the call context slot is freed and the handles are disposed;
            // after this, update and clear pushes for the key are ignored.
            _blockingOperations.TryRemove(wrapper);
            // The slot is freed by name, not by key, so with nested operations the logical id of
            // an outer operation is cleared as well.
            CallContext.FreeNamedDataSlot(WaitOperationIdCallContextKey);

            wrapper.SignalREventHandles.ForEach(x => x.Dispose());
         }

         // The shared wait form and the taskbar indeterminate state are reset only when no
         // blocking operation remains, so nested operations share one wait form.
         if (_blockingOperations.Count == 0)
         {
            SplashScreenManager.CloseForm();
            // BeginInvoke marshals the taskbar change onto the UI thread, because EndOperation can
            // run on whatever thread the work finished on.
            Program.MainTCForm.BeginInvoke(new Action(() => Program.MainTCForm.TaskbarAssistant.ProgressMode = TaskbarButtonProgressMode.Normal));
         }
      }
      else
      {
         throw new ArgumentOutOfRangeException(nameof(waitOperationController));
      }
   }

   //Helpers
   private static bool IsWaitFormVisible
   {
      get
      {
         bool result;
         if (SplashScreenManager.Default != null)
         {
            result = SplashScreenManager.Default.IsSplashFormVisible;
         }
         else
         {
            result = false;
         }

         return result;
      }
   }

   /// <summary>
   /// Delegate wrapper for creating of WaitOperationDialogBridge instances.
   /// Supports unit testing by avoiding issues with the WaitForm rendering calls.
   ///
   /// Exposes the equivalent of Winform's Form.ShowDialog(Form owner) result-setting mechanism,
   /// since Winform's scheme is unusable in this case, and inspired by work by DevExpress.
   /// ( https://docs.devexpress.com/WindowsForms/DevExpress.XtraSplashScreen.SplashScreenManager.SendCommand(System.Enum,System.Object-product) )
   /// </summary>
   public class WaitOperationDialogBridge
   {
      public class DialogResultEventArgs : EventArgs
      {
         public DialogResultEventArgs (DialogResult result)
         {
            Result = result;
         }

         public DialogResult Result { get; }
      }

      /// <summary>
      /// The static constructor sets the manager's factory delegate, so the delegate stays null
      /// until this type is first touched.
      /// </summary>
      static WaitOperationDialogBridge()
      {
         _newWaitOperationDialogBridge = (waitOperationDialogContent) => new WaitOperationDialogBridge (waitOperationDialogContent);
      }

      private WaitOperationDialogBridge (WaitOperationDialogContent dialogContent)
      {
         Dialog = dialogContent;
      }

      public event EventHandler<DialogResultEventArgs> DialogResult;

      /// <summary>
      /// Sets the result of the associated dialog results and triggers DialogResult event.
      /// </summary>
      /// <param name="dialogResult"></param>
      public void SetResult(DialogResult dialogResult)
      {
         OnRaiseDialogResult(new DialogResultEventArgs(dialogResult));
      }

      protected virtual void OnRaiseDialogResult(DialogResultEventArgs e)
      {
         DialogResult?.Invoke(this, e);
      }

      public WaitOperationDialogContent Dialog { get; }
   }

   #region WaitOperationController classes
   /// <summary>
   /// Base class providing basic starting & ending functionality along with reporting of progress.
   /// </summary>
   public class WaitOperationController
   {
      /// <summary>
      /// As with the other wrappers, this factory exists only once the type's static constructor
      /// has run.
      /// </summary>
      static WaitOperationController()
      {
         _newWaitOperationController = (updateOperationAction, endOperationAction, cancellable) => new WaitOperationController (updateOperationAction, endOperationAction, cancellable);
      }
      
      protected WaitOperationController (Action<WaitOperationController, WaitOperationTask> updateOperationAction,
                                         Action<WaitOperationController, bool>              endOperationAction,
                                         bool cancellable = false)
      {
         _updateOperationAction = updateOperationAction;
         _endOperationAction = endOperationAction;

         // A null source makes CancellationToken fall back to None, which is how Cancellable
         // reports false.
         CancellationTokenSource = cancellable ? new CancellationTokenSource() : null;
         Key = Guid.NewGuid();
      }

      private readonly Action<WaitOperationController, WaitOperationTask> _updateOperationAction;
      private readonly Action<WaitOperationController, bool>              _endOperationAction;

      public Guid   Key                     { get; }
      public CancellationToken CancellationToken       { get => CancellationTokenSource?.Token ?? CancellationToken.None; }
      /// <summary>
      /// Cancellable is derived from the token, not stored; it is true only when a
      /// CancellationTokenSource was created.
      /// </summary>
      public bool   Cancellable             { get => CancellationToken != CancellationToken.None; }

      protected CancellationTokenSource CancellationTokenSource { get; }

      /// <summary>
      /// Cancels the current wait operation task.  Throws an InvalidOperation if the wait operation task is not
      /// explicitly flagged as cancellable upon start.
      /// </summary>
      public void CancelOperation()
      {
         if (!Cancellable)
         {
            throw new InvalidOperationException("This operation does not support cancellation.");
         }

         // Cancelling only signals the token; work has to observe it and throw
         // OperationCanceledException for the operation to end as cancelled.
         CancellationTokenSource.Cancel();
      }

      /// <summary>
      /// Updates the progress shown in the wait form.
      /// </summary>
      /// <param name="waitOperationState">The task state to show.</param>
      public void UpdateOperation(WaitOperationTask waitOperationState)
      {
         _updateOperationAction(this, waitOperationState);
      }

      /// <summary>
      /// Ends the current wait operation.
      /// </summary>
      public void EndOperation()
      {
         // Ending through the controller always reports completion, never cancellation.
         _endOperationAction(this, false);
      }
   }

   /// <summary>
   /// Indicates a wait operation that is designed to prevent any user interaction until the operation is completed.
   /// </summary>
   public partial class BlockingWaitOperationController : WaitOperationController
   {
      /// <summary>
      /// The manager's static delegate is set here, so BlockingWaitOperationController must be
      /// touched before StartBlockingWaitOperation runs, or the delegate call throws
      /// NullReferenceException.
      /// </summary>
      static BlockingWaitOperationController()
      {
         _newBlockingWaitOperationController = (updateOperationAction, endOperationAction, cancellable) => new BlockingWaitOperationController (updateOperationAction, endOperationAction, cancellable);
      }

      /// <inheritdoc cref="WaitOperationManager.ShowDialogOnBlockingOperation"/>
      public DialogResult ShowDialog(WaitOperationDialogContent dialogContent)
      {
         // The dialog is not tied to this controller; it goes to whichever wait form
         // SplashScreenManager.Default holds.
         return ShowDialogOnBlockingOperation(dialogContent);
      }

      public DialogResult ShowMessageBox(string   message,
                                         string   caption,
                                         MessageBoxButtons buttons = MessageBoxButtons.OK,
                                         MessageBoxIcon    icon    = MessageBoxIcon.None)
      {
         return ShowDialog(new WaitOperationMessageBox (message, caption, buttons, icon));
      }
   }
#endregion

   /// <summary>
   /// Base wrapper class that holds a reference to an object's wait operation instance as well as a collection of this
   /// instance's SignalR event listeners.
   /// </summary>
   /// <typeparam name="T"></typeparam>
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

   private class WaitOperationWrapper : WaitOperationWrapperBase<WaitOperationController>
   {
      public WaitOperationWrapper(WaitOperationController controller, IEnumerable<IDisposable> signalREventHandles) : base(controller, signalREventHandles)
      {
      }
   }

   private class BlockingWaitOperationWrapper : WaitOperationWrapperBase<BlockingWaitOperationController>
   {
      public BlockingWaitOperationWrapper(BlockingWaitOperationController controller,
                                          IEnumerable<IDisposable>       signalREventHandles,
                                          IOverlaySplashScreenHandle     overlaySplashScreenHandle,
                                          Form                           parentForm)
         : base(controller, signalREventHandles)
      {
         OverlaySplashScreenHandle = overlaySplashScreenHandle;
         ParentForm = parentForm;
      }

      public IOverlaySplashScreenHandle OverlaySplashScreenHandle { get; }
      public Form ParentForm { get; }
   }

   /// <summary>
   /// Specialized ConcurrentDictionary instance for collections that do not have a particular natural key.
   /// </summary>
   /// <typeparam name="T"></typeparam>
   private class ConcurrentWaitOperationBag<T, U> : IEnumerable<T>, IReadOnlyDictionary<Guid, T> where T : WaitOperationWrapperBase<U>
                                                                                                 where U : WaitOperationController
   {
      public ConcurrentWaitOperationBag()
      {
         _innerDictionary = new ConcurrentDictionary<Guid, T>();
      }

      public ConcurrentWaitOperationBag(int concurrencyLevel, int capacity)
      {
         _innerDictionary = new ConcurrentDictionary<Guid, T>(concurrencyLevel, capacity);
      }

      public ConcurrentWaitOperationBag(IEnumerable<T> collection)
      {
         _innerDictionary = new ConcurrentDictionary<Guid, T>(collection.Select(x => new KeyValuePair<Guid, T>(x.Controller.Key, x)));
      }

      public ConcurrentWaitOperationBag(int concurrencyLevel, IEnumerable<T> collection)
      {
         _innerDictionary = new ConcurrentDictionary<Guid, T>(concurrencyLevel, collection.Select(x => new KeyValuePair<Guid, T>(x.Controller.Key, x)), EqualityComparer<Guid>.Default);
      }

      public bool TryAdd(T value) => _innerDictionary.TryAdd(value.Controller.Key, value);
      public bool Contains(T value) => _innerDictionary.ContainsKey(value.Controller.Key);
      public bool TryGetWrapper(Guid key, out T value) => _innerDictionary.TryGetValue(key, out value);
      public bool ContainsOperation(Guid key) => _innerDictionary.ContainsKey(key);
      public bool TryRemove(T value) => _innerDictionary.TryRemove(value.Controller.Key, out _);

      public int Count => _innerDictionary.Count;

      public IEnumerator<T> GetEnumerator() => _innerDictionary.Values.GetEnumerator();

      IEnumerator<KeyValuePair<Guid, T>> IEnumerable<KeyValuePair<Guid, T>>.GetEnumerator() => _innerDictionary.GetEnumerator();
      IEnumerator IEnumerable.GetEnumerator() => _innerDictionary.GetEnumerator();

      IEnumerable<Guid> IReadOnlyDictionary<Guid, T>.Keys => _innerDictionary.Keys;
      IEnumerable<T> IReadOnlyDictionary<Guid, T>.Values => _innerDictionary.Values;
      /// <summary>
      /// The cast uses the IDictionary explicit implementation, which behaves the same as
      /// ConcurrentDictionary.TryGetValue.
      /// </summary>
      bool IReadOnlyDictionary<Guid, T>.TryGetValue(Guid key, out T value) => ((IDictionary<Guid, T>)_innerDictionary).TryGetValue(key, out value);
      bool IReadOnlyDictionary<Guid, T>.ContainsKey(Guid key) => _innerDictionary.ContainsKey(key);
      /// <summary>
      /// The indexer throws KeyNotFoundException for unknown keys; use TryGetWrapper when the key
      /// may already have been removed.
      /// </summary>
      public T this[Guid key] => _innerDictionary[key];

      int IReadOnlyCollection<KeyValuePair<Guid,T>>.Count => _innerDictionary.Count;

      private readonly System.Collections.Concurrent.ConcurrentDictionary<Guid, T> _innerDictionary;
   }

   /// <summary>
   /// Delegate wrapper for creating wait operation task wrapper instances.
   /// Supports unit testing by avoiding issues with the WaitForm rendering calls.
   /// </summary>
   public class WaitOperationTaskWrapper
   {
      static WaitOperationTaskWrapper()
      {
         _newWaitOperationTaskWrapper = (guid, waitOperationState, cancellable, requestCancellation) => new WaitOperationTaskWrapper(guid, waitOperationState, cancellable, requestCancellation);
      }

      private WaitOperationTaskWrapper(Guid guid, WaitOperationTask waitOperationtask, bool cancellable, Action requestCancellation)
      {
         Key = guid;
         WaitOperationTask = waitOperationtask;

         Cancellable = cancellable;
         this.requestCancellation = requestCancellation;
      }

      public Guid Key { get; }
      public WaitOperationTask WaitOperationTask { get; }
      public bool Cancellable { get; }

      /// <summary>
      /// This throws NullReferenceException when the wrapper was created without a callback, which
      /// happens whenever Cancellable is false.
      /// </summary>
      public void RequestCancellation()
      {
         requestCancellation();
      }

      private readonly Action requestCancellation;
   }
   
   /// <summary>
   /// Wrapper for a dialog view model object that can hold both buttons and dialog content.
   /// Allows for wait forms to show process dialogs.
   /// </summary>
   public abstract class WaitOperationDialogContent
   {
      public abstract DialogResult Show(IWin32Window owner);
   }
   
   /// <summary>
   /// Wait operation task composition wrapper for MessageBox dialogs.
   /// </summary>
   public class WaitOperationMessageBox : WaitOperationDialogContent
   {
      public WaitOperationMessageBox(string   message,
                                     string   caption,
                                     MessageBoxButtons buttons = MessageBoxButtons.OK,
                                     MessageBoxIcon    icon    = MessageBoxIcon.None)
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

      public override DialogResult Show(IWin32Window owner)
      {
         return XtraMessageBox.Show(owner, Message, Caption, Buttons, Icon);
      }
   }

   /// <summary>
   /// WaitOperation & WaitForm designated with the ability to show an arbitrary form with the ShowDialogOnBlockingOperation method.
   /// Handles user interface blocking and use of the blocking controller instance.
   /// </summary>
   public class WaitOperationCustomDialog : WaitOperationDialogContent
   {
      public WaitOperationCustomDialog (Form dialogForm)
      {
         DialogForm = dialogForm;
      }

      public Form DialogForm { get; }

      public override DialogResult Show (IWin32Window owner)
      {
         // The form is shown modally against the owner and is not disposed here; the caller keeps
         // ownership of DialogForm.
         return DialogForm.ShowDialog (owner);
      }
   }
}
