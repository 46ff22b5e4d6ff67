/*
 * Holds one debug flag in a plain boolean field that callers read and write through a property,
 * with no locking or checks; it starts false.
 */
using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Attributes;
using TraceAttribute = RenveFen.Tracer.Serilog.Attributes.TraceAttribute;
using TraceLevel = RenveFen.Tracer.Serilog.Adapters.TraceLevel;

namespace RenveFen.Logic.Services
{
    [Trace(TraceLevel = TraceLevel.All)]
    public class DebugFlagProvider : IDebugFlagProvider
    {
        private bool _isRequestDebugFlagEnabled;

        public bool IsRequestDebugFlagEnabled
        {
            get => _isRequestDebugFlagEnabled;
            // Each set simply overwrites the stored value.
            set => _isRequestDebugFlagEnabled = value;
        }
    }
}
