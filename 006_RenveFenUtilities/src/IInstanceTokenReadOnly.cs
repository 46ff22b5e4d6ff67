using System;

namespace RenveFen.Utilities
{
    /// <summary>
    /// Read-only view of a client session's identity, sent as request headers.
    /// </summary>
    public interface IInstanceTokenReadOnly
    {
        Guid InstanceId { get; }
        int CurrentUserId { get; }
        string SessionId { get; }
        string MachineName { get; }
        decimal DbVersion { get; }
    }
}
