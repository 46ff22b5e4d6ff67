/*
 * Holds one tax year's record as plain public fields on an XmlObject: its date range, a payment
 * count and two flags, one of them nullable so it can be left unset.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using RenveFen.Utilities;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data
{
    public class ProvTaxYear : XmlObject
    {
        public int ID;
        public string Description;
        public DateTime StartDate;
        public DateTime EndDate;
        public int NumberOfPayments;
        public bool UseCurrentYear;
        public bool? IsDateModified;

        static readonly LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(ProvTaxYear));
        /// <summary>
        /// Passes the fixed key "provTaxYr" to the XmlObject base constructor.
        /// </summary>
        public ProvTaxYear() : base("provTaxYr")
        {     
        }

        public override string ToString()
        {
            

            // Returns Description unchanged, so a year with no description gives null.
            return Description;
        }
    }
}
