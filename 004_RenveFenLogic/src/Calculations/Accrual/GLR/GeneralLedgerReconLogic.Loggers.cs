namespace RenveFen.Logic.Calculations.Accrual.GLR
{
    /// <summary>
    /// The class's logger, under the field name its pieces trace through (the pieces use it but no
    /// piece declares it).
    /// </summary>
    static partial class GeneralLedgerReconLogic
    {
        private static readonly RenveFen.Tracer.Serilog.Adapters.LoggerAdapter GeneralLedgerReconLogicTracer = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(GeneralLedgerReconLogic));
    }
}
