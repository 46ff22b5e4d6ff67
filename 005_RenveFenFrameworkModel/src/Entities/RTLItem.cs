/*
 * Holds one value row of an RTLHeader, keyed by a calculation group, an optional calculation item
 * and a tax year. The constructor stamps local creation and modification times and marks the row
 * active. ToString formats a short value summary and routes it through the type's logger: it
 * traces entry, then either the exit with the result or the exit with the exception before
 * rethrowing it.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Diagnostics;
using RenveFen.Framework.Model.Infrastructure;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Framework.Model.Entities
{
    public class RTLItem : ModifiedFieldsWithActiveBaseObject
    {
        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(RTLItem));

        #region Constructor
        public RTLItem()
        {
            DateCreated = DateTime.Now;
            DateModified = DateTime.Now;
            Active = true;
        }

        #endregion

        #region Assigned from DB

        /// <summary>
        /// The database supplies this key as a long, while the header this row points to uses an
        /// int key.
        /// </summary>
        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Rtli tem ID")]
        public long RTLItemID { get; set; }

        #endregion

        #region Fields

        [Required]
        [Display(Name = "Rtlh eader ID")]
        public int RTLHeaderID { get; set; }

        [Required]
        [Display(Name = "Calculation group ID")]
        public int CalculationGroupID { get; set; }

        /// <summary>
        /// Nullable, so a row can carry a group without an item.
        /// </summary>
        [Display(Name = "Calculation item ID")]
        public Int64? CalculationItemID { get; set; }

        /// <summary>
        /// Each row names its own tax year, separate from the header's TaxPeriodID.
        /// </summary>
        [Required]
        [Display(Name = "Tax year ID")]
        public int TaxYearID { get; set; }

        [Required]
        [Display(Name = "Value")]
        public decimal Value { get; set; }

        #endregion

        #region Navigation Properties

        public CalculationGroup CalculationGroup { get; set; }
        public CalculationItem CalculationItem { get; set; }
        public RTLHeader RTLHeader { get; set; }
        public TaxYear TaxYear { get; set; }

        #endregion

        #region ToString

        public override string ToString()
        {
            var traceLevel = new[] { Tuple.Create("traceLevel", "1") };
            long startTimestamp = 0;

            // Entry is traced and the start time recorded only when ShouldTrace allows it for this
            // call.
            if (logger.ShouldTrace("ToString()", traceLevel, null, null))
            {
                logger.TraceEnter("ToString()", traceLevel, null, null);
                startTimestamp = Stopwatch.GetTimestamp();
            }

            string result;

            try
            {
                // InvariantCulture fixes '.' as the decimal mark, so Value 1500.75m gives "Value:
                // 1500.75".
                result = String.Format(System.Globalization.CultureInfo.InvariantCulture
                                        , "Value: {0}", Value);
            }
            catch (Exception ex)
            {
                var errorNames = new[] { "$exception" };
                var errorValues = new object[] { ex };

                // The exception is logged under "$exception" and then rethrown as is.
                if (logger.ShouldTrace("ToString()", traceLevel, errorNames, errorValues))
                {
                    logger.TraceLeave("ToString()", traceLevel, startTimestamp, Stopwatch.GetTimestamp(), errorNames, errorValues);
                }

                throw;
            }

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
