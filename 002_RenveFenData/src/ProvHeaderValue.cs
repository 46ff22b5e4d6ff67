/*
 * Data record that holds accrual, rebate and provision amounts and a flag for whether the value is
 * in the estimate, under the XML element "provHdr".
 */
namespace RenveFen.Data
{
    public class ProvHeaderValue : RenveFen.Utilities.XmlObject
    {
        public int ID = 0;
        public decimal AccValue = 0;
        public decimal RebateValue = 0;
        public decimal ProvValue = 0;
        public bool InEstimate = false;

        public ProvHeaderValue() : base("provHdr") { }


        public override string ToString()
        {
            // The output order is accrual / provision / rebate, which is not the field order;
            // AccValue 10, ProvValue 5, RebateValue 2 with InEstimate true gives "10 / 5 / 2 (E)".
            return string.Format("{0} / {1} / {2}{3}", this.AccValue, this.ProvValue, this.RebateValue, this.InEstimate ? " (E)" : string.Empty);
        }
        private static readonly RenveFen.Tracer.Serilog.Adapters.LoggerAdapter Logger = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(ProvHeaderValue));

    }
}
