/*
 * Plain record that pairs a company ID with a group ID and is handled by XmlObject under the
 * element name "cmpGrps".
 */
using RenveFen.Utilities;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data
{
    public class CompanyGroups : XmlObject
    {
        public int ID = 0;
        public int CompanyID = 0;
        public int GroupID = 0;
        public CompanyGroups() : base("cmpGrps") { }
        private static readonly LoggerAdapter Logger = LogManagerAdapter.GetLogger(typeof(CompanyGroups));

    }
}
