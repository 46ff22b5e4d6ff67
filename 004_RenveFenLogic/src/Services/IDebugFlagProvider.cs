namespace RenveFen.Logic.Services
{
    /// <summary>
    /// Whether debug output was asked for on the current request. Implemented by
    /// <see cref="DebugFlagProvider"/>.
    /// </summary>
    public interface IDebugFlagProvider
    {
        bool IsRequestDebugFlagEnabled { get; set; }
    }
}
