/*
 * Sealed NetworkCredential subtype adding no members, with one static DefaultCredential instance
 * built by the parameterless constructor.
 */
using System.Net;

namespace RenveFen.Client.Credentials
{
    internal sealed class SystemNetworkCredential : NetworkCredential
    {
        private static readonly RenveFen.Tracer.Serilog.Adapters.LoggerAdapter tracer = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(SystemNetworkCredential));
        internal static readonly SystemNetworkCredential DefaultCredential = new SystemNetworkCredential();

    }
}
