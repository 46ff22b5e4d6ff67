/*
 * Gives the code in every part of the partial CTLLogic class one shared static logger.
 */
namespace RenveFen.Logic
{
    public static partial class CTLLogic
    {
        /// <summary>
        /// Initialized once, before the field is first used.
        /// </summary>
        private static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter logger = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(CTLLogic));
    }
}
