namespace RenveFen.Utilities.WaitOperations
{
    /// <summary>
    /// Progress shown on the application's taskbar button.
    /// </summary>
    public enum TaskBarProgressState
    {
        None,
        Measured,
        Paused,
        Indeterminate,
        Error
    }
}
