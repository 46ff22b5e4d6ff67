/*
 * Plain data record for a controlled foreign company, holding its own ID, a name, and the IDs of a
 * linked company and a parent company.
 */
using RenveFen.Utilities;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data
{
    public class ControlledForeignCompany : XmlObject
    {
        public int ID = 0;
        public int LinkedForeignCompanyId = 0;
        public string Name;
        public int ParentCompanyId = 0;

        public ControlledForeignCompany() : base("cfc") { }

        public override string ToString()
        {
            // Only the ID is shown, not the Name.
            return $"{ID}";
        }
        private static readonly LoggerAdapter Logger = LogManagerAdapter.GetLogger(typeof(ControlledForeignCompany));

    }
}
