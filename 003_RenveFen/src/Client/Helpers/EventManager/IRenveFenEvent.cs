namespace RenveFen.Client.Helpers.EventManager
{
    /// <summary>
    /// Marks the classes that can be published through RenveFenEventManager (see RenveFenEvents).
    /// </summary>
    public interface IRenveFenEvent
    {
    }
}
