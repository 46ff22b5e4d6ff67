/*
 * Pairs a tax year with a tax period in one object. The constructor stores both arguments as
 * given, without checks, and the read-only getters return them unchanged.
 */
using RenveFen.Data;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Helpers.Integration {
    public class TaxYearAndPeriodObject {
        public TaxYearAndPeriodObject(TaxYear taxYear, TaxPeriod taxPeriod) {
            this.taxYear = taxYear;
            this.taxPeriod = taxPeriod;
        }

        public TaxYear TaxYear { get => taxYear; }
        public TaxPeriod TaxPeriod { get => taxPeriod; }

        private readonly TaxYear taxYear;
        private readonly TaxPeriod taxPeriod;

        private static readonly LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(TaxYearAndPeriodObject));
    }
}
