using RenveFen.Tracer.Serilog.Adapters;
using Serilog;
using Xunit;

namespace RenveFen.Tests.Tracer
{
    public class TracingLevelTests
    {
        // Methods are traced only when tagged with a level at or below the configured one; no level configured means no tracing.
        [Fact]
        public void ShouldTraceHonoursTheConfiguredTracingLevel()
        {
            var saved = LoggerAdapter.ConfiguredTracingLevel;
            var adapter = new LoggerAdapter(new LoggerConfiguration().MinimumLevel.Verbose().CreateLogger());
            try
            {
                LoggerAdapter.ConfiguredTracingLevel = 3;
                Assert.True(adapter.ShouldTrace(("traceLevel", "3")));
                Assert.False(adapter.ShouldTrace(("traceLevel", "4")));
                Assert.True(adapter.ShouldTrace());

                LoggerAdapter.ConfiguredTracingLevel = null;
                Assert.False(adapter.ShouldTrace(("traceLevel", "1")));
            }
            finally
            {
                LoggerAdapter.ConfiguredTracingLevel = saved;
            }
        }
    }
}
