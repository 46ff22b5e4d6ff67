namespace RenveFen.Utilities
{
    /// <summary>
    /// The sinks SerilogUtilities.SetupLogger can write to; each SerilogSinkConfiguration names one.
    /// </summary>
    public enum SerilogSink
    {
        File,
        Console,
        SignalR,
        Debug
    }
}
