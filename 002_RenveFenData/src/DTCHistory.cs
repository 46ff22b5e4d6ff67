/*
 * Describes one history step for an item, with an operation string, a journal and optional from
 * and to values and rates, on an XmlObject subclass. Seven string constants are offered for use as
 * Operation values.
 */
using EnumsNET;
using System;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;

namespace RenveFen.Data
{
    public class DTCHistory : XmlObject
    {
        #region Fields

        /// <summary>
        /// Each constant's value equals its name. Operation is a plain string, so the caller
        /// decides whether one of these is assigned.
        /// </summary>
        public const String PYA = "PYA";
        public const String REV = "REV";
        public const String FPYA = "FPYA";
        public const String CTD = "CTD";
        public const String CTA = "CTA";
        public const String CTS = "CTS";
        public const String ICO = "ICO";

        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(DTCHistory));

        #endregion Fields

        #region Properties

        public long ID;
        public long ItemID;
        public int Sequence;
        public string Operation;
        public string Journal;
        /// <summary>
        /// The from and to values and rates are nullable, so a step can leave the value or the rate
        /// unset.
        /// </summary>
        public decimal? FromTD;
        public decimal? ToTD;
        public decimal? FromRate;
        public decimal? ToRate;

        #endregion Properties

        #region Constructors

        public DTCHistory() : base("dtcHis")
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
