namespace RenveFen.Utilities
{
    /// <summary>
    /// Severity of a GenericLogStyleProgressUpdate; each maps to one Serilog level.
    /// </summary>
    public enum GenericEventType
    {
        Info,
        Warning,
        Error,
        Debug,
        Trace
    }
}
