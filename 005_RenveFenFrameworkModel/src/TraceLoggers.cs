using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Framework.Model
{
    // The per-class trace loggers that the DatabaseSelector, ModifyHelper and EnumerableFilter
    // pieces use by these names; each is the class's logger, as the other pieces declare theirs.

    public static partial class DatabaseSelector
    {
        private static readonly LoggerAdapter DatabaseSelectorTracer = LogManagerAdapter.GetLogger(typeof(DatabaseSelector));
    }

    public static partial class ModifyHelper
    {
        private static readonly LoggerAdapter ModifyHelperTracer = LogManagerAdapter.GetLogger(typeof(ModifyHelper));
    }

    public static partial class EnumerableFilter
    {
        private static readonly LoggerAdapter EnumerableFilterTracer = LogManagerAdapter.GetLogger(typeof(EnumerableFilter));

        private static readonly LoggerAdapter _loggerAdapter = LogManagerAdapter.GetLogger(typeof(EnumerableFilter));
    }
}
