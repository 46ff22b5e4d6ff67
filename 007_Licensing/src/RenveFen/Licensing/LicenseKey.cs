/*
 * Holds a license's field list behind a plain get/set property, with no validation on either side.
 */
namespace RenveFen.Licensing
{
    using RenveFen.Tracer.Serilog.Adapters;

    public class LicenseKey
    {
        LicenseFieldList fields;
        public LicenseFieldList Fields
        {
            get
            {
                return fields;
            }
            // The setter stores whatever value it is given, without checks.
            set
            {
                fields = value;
            }
        }
    }
}
