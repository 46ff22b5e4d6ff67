/*
 * Supplies one shared indeterminate wait task with no title or description, created on the first
 * call to Instance and returned again on every later call.
 */
namespace RenveFen.Utilities.WaitOperations
{
  /// <summary>
  /// Class DefaultWaitOperationTask.
  /// </summary>
  public partial class DefaultWaitOperationTask : WaitOperationTask
  {
    private static readonly Tracer.Serilog.Adapters.LoggerAdapter _logger = Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(DefaultWaitOperationTask));

    /// <summary>
    /// Private, so Instance is the only way to obtain an object.
    /// </summary>
    private DefaultWaitOperationTask(string title, string description)
      : base(title, description, WaitFormProgressBarType.Indeterminate)
    {
    }

    private static DefaultWaitOperationTask _instance = null;
    private static readonly object Lock = new object();

    /// <summary>
    /// Instances this instance.
    /// </summary>
    /// <returns>The <see cref="DefaultWaitOperationTask" />.</returns>
    public static DefaultWaitOperationTask Instance()
    {
      using (_logger.TraceMethod())
      {
        // Skips the lock once the instance exists.
        if (_instance == null)
        {
          lock (Lock)
          {
            // Rechecks inside the lock so threads that both passed the first check create only one
            // instance.
            if (_instance == null)
            {
              _instance = new DefaultWaitOperationTask(null, null);
            }
          }
        }
        return _instance;
      }
    }
  }
}
