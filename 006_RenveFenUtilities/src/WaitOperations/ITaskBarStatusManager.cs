namespace RenveFen.Utilities.WaitOperations
{
    /// <summary>
    /// Shows wait-operation progress on the taskbar button.
    /// </summary>
    public interface ITaskBarStatusManager
    {
        void SetProgressState(TaskBarProgressState state);

        void SetProgressValue(long currentValue, long maximumValue);
    }
}
