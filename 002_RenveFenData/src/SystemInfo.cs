/*
 * Holds system-wide settings under the element name "sysinf": a decimal database version, the
 * UseAD flag and the SeverTracingLevel integer. The fields stay at 0, false and 0 until they are
 * set.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using RenveFen.Tracer.Serilog.Extensions;
using Newtonsoft.Json;
using RenveFen.Utilities;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data
{
    public class SystemInfo : XmlObject
    {
        public decimal DatabaseVersion;
        public bool UseAD;
        public int SeverTracingLevel;

        public SystemInfo() : base("sysinf")
        {
            using (ENTRACE.ENTER(_log, "TraceLevel={TraceLevel}", "5", new Tuple<string, string>("traceLevel", "5")))
            {
                try
                {
                   ;
                }
                catch (Exception ex)
                {
                    _log.Error("$Exception={$Exception}", ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Marked readonly, so it cannot be reassigned once the type has initialized.
        /// </summary>
        private static readonly LoggerAdapter _log = LogManagerAdapter.GetLogger(typeof(SystemInfo));
    }
}
