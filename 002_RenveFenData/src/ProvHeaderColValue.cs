/*
 * Data record holding an ID and one decimal value, handled by XmlObject under the element name
 * "provHdrColVal".
 */
namespace RenveFen.Data
{
    public class ProvHeaderColValue : RenveFen.Utilities.XmlObject
    {
        public int ID = 0;
        public decimal Value = 0;

        public ProvHeaderColValue() : base("provHdrColVal") { }

        public override string ToString()
        {
            // With no format provider this uses the current culture, so the decimal separator can
            // differ from machine to machine.
            return string.Format("{0}", Value);
        }
        private static readonly RenveFen.Tracer.Serilog.Adapters.LoggerAdapter Logger = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(ProvHeaderColValue));
    }
}
