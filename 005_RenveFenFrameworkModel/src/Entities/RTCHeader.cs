/*
 * Holds one set of royalty results for a calculation header, split into refined and unrefined
 * figures, and owns the RTCItem rows that belong to it. The constructor stamps both dates with the
 * local time, marks the row active and starts an empty item list, so callers can add rows without
 * a null check. ToString builds a one-line summary of the credit and royalty amounts and wraps
 * that work in enter and leave tracing through the type's shared logger.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Diagnostics;
using RenveFen.Framework.Model.Infrastructure;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Framework.Model.Entities
{
    public class RTCHeader : ModifiedFieldsWithActiveBaseObject
    {
        /// <summary>
        /// One logger for the type, shared by every instance and created when the type is first
        /// used.
        /// </summary>
        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(RTCHeader));

        #region Constructor
        /// <summary>
        /// DateTime.Now is read twice, so DateCreated and DateModified can differ by a few ticks;
        /// both are local time, not UTC.
        /// </summary>
        public RTCHeader()
        {
            DateCreated = DateTime.Now;
            DateModified = DateTime.Now;
            Active = true;
            RTCItem = new List<RTCItem>();
        }

        #endregion

        #region Assigned from DB

        /// <summary>
        /// Key supplied by the database; a newly constructed instance holds 0 here.
        /// </summary>
        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Rtch eader ID")]
        public int RTCHeaderID { get; set; }

        #endregion

        #region Fields

        [Required]
        [Display(Name = "Calc header ID")]
        public int CalcHeaderID { get; set; }

        /// <summary>
        /// The four percentage fields are exact base-10 decimals; nothing in this class checks
        /// their range or relates them to the royalty amounts.
        /// </summary>
        [Required]
        [Display(Name = "Royalty pct excl min refined")]
        public decimal RoyaltyPctExclMinRefined { get; set; }

        [Required]
        [Display(Name = "Royalty pct excl min unrefined")]
        public decimal RoyaltyPctExclMinUnrefined { get; set; }

        [Required]
        [Display(Name = "Royalty pct refined")]
        public decimal RoyaltyPctRefined { get; set; }

        [Required]
        [Display(Name = "Royalty pct unrefined")]
        public decimal RoyaltyPctUnrefined { get; set; }

        [Required]
        [Display(Name = "Transitional credit refined")]
        public decimal TransitionalCreditRefined { get; set; }

        [Required]
        [Display(Name = "Transitional credit unrefined")]
        public decimal TransitionalCreditUnrefined { get; set; }

        [Required]
        [Display(Name = "Royalty refined")]
        public decimal RoyaltyRefined { get; set; }

        [Required]
        [Display(Name = "Royalty unrefined")]
        public decimal RoyaltyUnrefined { get; set; }

        #endregion

        #region Navigation Properties

        /// <summary>
        /// The constructor sets this to an empty List; if it is replaced with null, later Add calls
        /// will throw.
        /// </summary>
        public ICollection<RTCItem> RTCItem { get; set; }
        public CalcHeader CalcHeader { get; set; }

        #endregion

        #region ToString

        public override string ToString()
        {
            // The same single-pair trace setting is passed to every ShouldTrace, TraceEnter and
            // TraceLeave call in this method.
            var traceLevel = new[] { Tuple.Create("traceLevel", "1") };
            long startTimestamp = 0;

            // Entry tracing and the start timestamp happen only when the logger allows tracing for
            // this call.
            if (logger.ShouldTrace("ToString()", traceLevel, null, null))
            {
                logger.TraceEnter("ToString()", traceLevel, null, null);
                startTimestamp = Stopwatch.GetTimestamp();
            }

            string result;

            try
            {
                // InvariantCulture fixes '.' as the decimal mark, and a decimal keeps its scale:
                // RoyaltyRefined 1250.50m with the other three at 0m gives "TC (R): 0 | TC (U): 0
                // | Royalty (R): 1250.50 | Royalty (U): 0".
                result = String.Format(System.Globalization.CultureInfo.InvariantCulture
                                        , "TC (R): {0} | TC (U): {1} | Royalty (R): {2} | Royalty (U): {3}"
                                        , TransitionalCreditRefined, TransitionalCreditUnrefined, RoyaltyRefined, RoyaltyUnrefined);
            }
            catch (Exception ex)
            {
                // On failure the exception is traced under "$exception", and the bare throw then
                // rethrows it with its stack trace intact.
                var errorNames = new[] { "$exception" };
                var errorValues = new object[] { ex };

                if (logger.ShouldTrace("ToString()", traceLevel, errorNames, errorValues))
                {
                    logger.TraceLeave("ToString()", traceLevel, startTimestamp, Stopwatch.GetTimestamp(), errorNames, errorValues);
                }

                throw;
            }

            // The success path passes the result under a null name, unlike the "$exception" name
            // used on the error path.
            var resultNames = new string[] { null };
            var resultValues = new object[] { result };

            if (logger.ShouldTrace("ToString()", traceLevel, resultNames, resultValues))
            {
                logger.TraceLeave("ToString()", traceLevel, startTimestamp, Stopwatch.GetTimestamp(), resultNames, resultValues);
            }

            return result;
        }

        #endregion
    }
}
