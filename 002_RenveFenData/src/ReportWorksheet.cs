/*
 * Pairs a worksheet name with a report name under an integer ID, as an XmlObject with no behaviour
 * of its own.
 */
using System.ComponentModel.Design;
using RenveFen.Utilities;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data
{
   public class ReportWorksheet : XmlObject
   {
        public int ID;
        public string Sheet;
        public string ReportName;

        static readonly LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(ReportWorksheet));
        public ReportWorksheet() : base("rptWks")
        {
        }
   }
}
