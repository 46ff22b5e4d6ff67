using System;

namespace RenveFen.Client.Helpers
{
    /// <summary>
    /// Client-wide constants.
    /// </summary>
    public static class RenveFenConstants
    {
        /// <summary>
        /// How long a download from the server (the update installer) may take before it is given up; the same
        /// ten minutes ConnectionUtils gives the server's HttpClients.
        /// </summary>
        public static readonly TimeSpan TimeoutConnection = TimeSpan.FromMinutes(10);
    }
}
