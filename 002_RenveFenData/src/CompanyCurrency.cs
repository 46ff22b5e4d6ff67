/*
 * Records one currency row for a company, with a sequence number, three change flags, an optional
 * date range and an optional spot rate, on an XmlObject subclass.
 */
using EnumsNET;
using System;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;

namespace RenveFen.Data
{
    public class CompanyCurrency : XmlObject
    {
        #region Fields

        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(CompanyCurrency));

        #endregion Fields

        #region Properties

        public int ID;
        public int CompanyID;
        public int Sequence;
        public bool ChangeLC;
        public bool ChangeFC;
        public bool ChangeHI;
        public int CurrencyID;
        /// <summary>
        /// Both dates and SpotRate are nullable, so they start as null rather than as a default
        /// date or zero; nothing here checks that StartDate precedes EndDate.
        /// </summary>
        public DateTime? StartDate;
        public DateTime? EndDate;
        public decimal? SpotRate;

        #endregion Properties

        #region Constructors

        public CompanyCurrency() : base("cmpCur")
        {
            using (MethodTracer methodTracer = new MethodTracer(logger))
            {
                using (new ClockedBlockTracer("Constructors", methodTracer))
                { }
            }
        }

        #endregion Constructors
    }
}
