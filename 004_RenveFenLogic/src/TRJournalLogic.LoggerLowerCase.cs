/*
 * Holds one static logger for TRJournalLogic, obtained for that type when the class initializes.
 */
namespace RenveFen.Logic
{
    public static partial class TRJournalLogic
    {
        private static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter logger = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(TRJournalLogic));
    }
}
