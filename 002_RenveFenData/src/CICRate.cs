/*
 * Holds one tax-rate row keyed by an income-category ID on an XmlObject base. Construction and
 * ToString each run inside a trace scope from a shared static tracer, and ToString shows the
 * category ID and TaxRate but not GoldminingTaxRate.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using RenveFen.Utilities;
using RenveFenTracer = RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data
{
    public class CICRate : XmlObject
    {
        private static RenveFenTracer.LoggerAdapter CICRateTracer = RenveFenTracer.LogManagerAdapter.GetLogger(typeof(CICRate));
        public long ID;
        public Int32 CompanyIncomeCategoryID;
        public decimal TaxRate;
        public decimal GoldminingTaxRate;

        /// <summary>
        /// Passes "cicRate" to the base constructor; the body only opens a trace scope and disposes
        /// it at once.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public CICRate() : base("cicRate")
        {
            using (CICRateTracer.VoidEnterExitContext(
                new System.Tuple<string, string>("traceLevel", "5")))
            {
            }
        }
        public override string ToString()
        {
            string _return = default;
            using (CICRateTracer.VoidEnterExitContext(
                new System.Tuple<string, string>("traceLevel", "4")))
            {
                try
                {
                    // TaxRate.ToString() uses the current culture, so ID 3 with 0.28m gives "3:
                    // 0.28", or "3: 0,28" under a comma-decimal culture.
                    _return = string.Format("{0}: {1}", CompanyIncomeCategoryID, TaxRate.ToString());
                }
                catch (Exception ex)
                {
                    _ = CICRateTracer.ErrorStackTrace(ex);
                    // A bare throw rethrows after logging and keeps the original stack trace.
                    throw;
                }
            }
            return _return;
        }

    }
}
