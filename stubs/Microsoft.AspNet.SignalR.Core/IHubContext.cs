// Stand-in for the Microsoft.AspNet.SignalR.Core package: only the members RenveFen calls.
namespace Microsoft.AspNet.SignalR
{
    using Microsoft.AspNet.SignalR.Hubs;

    /// <summary>
    /// A hub reached from outside a hub method; its clients are addressed dynamically, so a call
    /// such as Clients.All.sendLogEvent(x) invokes the client method "sendLogEvent".
    /// </summary>
    public interface IHubContext
    {
        IHubConnectionContext<dynamic> Clients { get; }
    }
}

namespace Microsoft.AspNet.SignalR.Hubs
{
    /// <summary>
    /// The connected clients of a hub.
    /// </summary>
    public interface IHubConnectionContext<T>
    {
        /// <summary>All connected clients.</summary>
        T All { get; }
    }
}
