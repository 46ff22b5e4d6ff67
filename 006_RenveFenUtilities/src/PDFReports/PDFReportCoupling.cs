/*
 * Holds a replaceable list of PDF field couplings, which the constructor creates empty so callers
 * can add to it straight away.
 */
using System.Collections.Generic;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Utilities.PDFReports
{
    public class PDFReportCoupling
    {
        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(PDFReportCoupling));

        /// <summary>
        /// list of PDF field to Data table cell couplings
        /// </summary>
        public List<PDFFieldCoupling> FieldCouplings
        {
            get
            {
                return fieldCouplings;
            }
            set
            {
                fieldCouplings = value;
            }
        }
        private List<PDFFieldCoupling> fieldCouplings;

        /// <summary>
        /// ctor
        /// </summary>
        public PDFReportCoupling()
        {
            // The setter stores whatever list it is given as is, so this empty list only lasts
            // until a caller assigns another.
            fieldCouplings = new List<PDFFieldCoupling>();
        }
    }
}
