namespace RenveFen.Utilities.WaitOperations
{
    /// <summary>
    /// Commands the WaitOperationManager sends to the shared wait form through
    /// SplashScreenManager.SendCommand.
    /// </summary>
    public enum ProgressWaitFormCommand
    {
        UpdateParentForm,
        AddOrUpdateTask,
        ClearTask,
        EndOperation,
        ShowDialog,
        CancelOperation,
        OperationCancelled,
        OperationFinished
    }
}
