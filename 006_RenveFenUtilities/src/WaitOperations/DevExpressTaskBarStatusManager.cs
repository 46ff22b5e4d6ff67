namespace RenveFen.Utilities.WaitOperations
{
  using DevExpress.Utils.Taskbar;
  using DevExpress.Utils.Taskbar.Core;
  using System;
  using System.Windows.Forms;
  using RenveFen.Utilities.Extensions;

  /// <summary>
  /// Task Bar Status Manager from DevExpress.
  /// </summary>
  /// <seealso cref="ITaskBarStatusManager" />
  public class DevExpressTaskBarStatusManager : ITaskBarStatusManager
  {
    private static readonly Tracer.Serilog.Adapters.LoggerAdapter _logger = Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(DevExpressTaskBarStatusManager));
    /// <summary>
    /// Must have a ParentControl, since every update is marshalled through it.
    /// </summary>
    private readonly TaskbarAssistant _taskbarAssistant;

    /// <summary>
    /// Initializes a new instance of the <see cref="DevExpressTaskBarStatusManager" /> class.
    /// </summary>
    /// <param name="taskbarAssistant">
    /// The task bar component that helps
    /// to manage the different states of the taskbar.
    /// </param>
    public DevExpressTaskBarStatusManager(TaskbarAssistant taskbarAssistant)
    {
      using (_logger.TraceMethod(taskbarAssistant))
      {
        this._taskbarAssistant = taskbarAssistant;
      }
    }

    /// <summary>
    /// Sets the state of the progress.
    /// </summary>
    /// <param name="state">The state.</param>
    /// <exception cref="ArgumentOutOfRangeException">state - null</exception>
    public virtual void SetProgressState(TaskBarProgressState state)
    {
      using (_logger.TraceMethod(state))
      {
        TaskbarButtonProgressMode newState;
        // Maps the app's state onto the DevExpress mode: Measured becomes Normal, None becomes
        // NoProgress. Any value outside the five cases throws before the taskbar is touched.
        switch (state)
        {
          case TaskBarProgressState.None:
            newState = TaskbarButtonProgressMode.NoProgress;
            break;
          case TaskBarProgressState.Measured:
            newState = TaskbarButtonProgressMode.Normal;
            break;
          case TaskBarProgressState.Paused:
            newState = TaskbarButtonProgressMode.Paused;
            break;
          case TaskBarProgressState.Indeterminate:
            newState = TaskbarButtonProgressMode.Indeterminate;
            break;
          case TaskBarProgressState.Error:
            newState = TaskbarButtonProgressMode.Error;
            break;
          default:
            throw new ArgumentOutOfRangeException(nameof(state), state, null);
        }

        // The taskbar is a UI component, so the assignment runs on the thread that owns
        // ParentControl when the call comes from another thread.
        _taskbarAssistant.ParentControl.InvokeIfRequired(() => { this._taskbarAssistant.ProgressMode = newState; });
      }
    }

    /// <summary>
    /// Sets the progress value.
    /// </summary>
    /// <param name="currentValue">The current value.</param>
    /// <param name="maximumValue">The maximum value.</param>
    public virtual void SetProgressValue(long currentValue, long maximumValue)
    {
      using (_logger.TraceMethod(currentValue, maximumValue))
      {
        // Both values are read and written on the UI thread together, so the maximum is set before
        // the current value within one call.
        this._taskbarAssistant.ParentControl.InvokeIfRequired(() =>
        {
          // Writes only when the value differs, so repeated calls with the same numbers leave the
          // taskbar as it is. For example, calling with 40 of 100 twice sets both values once.
          if (this._taskbarAssistant.ProgressMaximumValue != maximumValue)
          {
            this._taskbarAssistant.ProgressMaximumValue = maximumValue;
          }

          if (this._taskbarAssistant.ProgressCurrentValue != currentValue)
          {
            this._taskbarAssistant.ProgressCurrentValue = currentValue;
          }
        });
      }
    }
  }
}
