namespace RenveFen.Utilities
{
    /// <summary>
    /// Base of the progress updates reported through IProgress&lt;T&gt; (measured, with message, log style).
    /// </summary>
    public abstract class GenericProgressUpdate
    {
    }
}
