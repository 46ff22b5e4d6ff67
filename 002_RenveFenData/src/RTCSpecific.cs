/*
 * Extends XmlDataGridMultiplePaste with one integer, ProvEstimationTypeID, kept in a private
 * field; it stays zero until set.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RenveFen.Data.Reporting;
using System.Xml.Serialization;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data
{
    public class RTCSpecific : XmlDataGridMultiplePaste
    {
        private static LoggerAdapter s_log = LogManagerAdapter.GetLogger(typeof(RTCSpecific));
        private int _provEstimationTypeID;
        /// <summary>
        /// The getter and setter pass the value straight through, so any int, negatives included,
        /// is stored as given.
        /// </summary>
        public int ProvEstimationTypeID
        {
            get { return _provEstimationTypeID; }
            set { _provEstimationTypeID = value; }
        }
    }
}
