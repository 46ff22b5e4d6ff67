/*
 * Holds one value row under an RTCHeader, tagged with a calculation group and, optionally, a
 * calculation item and a company income category. It implements ICalcItem, ICalculationValueItem
 * and ICalcItemWithIncomeCategory, so interface code reads the row key through CalcItemId and the
 * owning header's id through CalculationIdentifierId. The constructor stamps local creation and
 * modification times and marks the row active. ToString reports only the value and uses the same
 * enter and leave tracing as the other entities.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Diagnostics;
using RenveFen.Framework.Model.Infrastructure;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Framework.Model.Entities
{
    public class RTCItem : ModifiedFieldsWithActiveBaseObject, ICalcItemWithIncomeCategory, ICalculationValueItem, ICalcItem
    {
        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(RTCItem));

        #region Constructor
        /// <summary>
        /// DateTime.Now is read separately for each stamp, so the two stamps may differ by a few
        /// ticks.
        /// </summary>
        public RTCItem()
        {
            DateCreated = DateTime.Now;
            DateModified = DateTime.Now;
            Active = true;
        }

        #endregion

        #region Assigned from DB

        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Rtci tem ID")]
        public long RTCItemID { get; set; }

        #endregion

        #region ICalcItem Implementation

        public CalculationGroup CalculationGroup { get; set; }
        public CalculationItem CalculationItem { get; set; }
        public CompanyIncomeCategory CompanyIncomeCategory { get; set; }
        public RTCHeader RTCHeader { get; set; }
        /// <summary>
        /// A read-only view of RTCItemID for the interfaces; it always reflects the current key.
        /// </summary>
        public Int64 CalcItemId => RTCItemID;

        #endregion

        #region Fields

        [Required]
        [Display(Name = "Rtch eader ID")]
        public int RTCHeaderID { get; set; }

        [Required]
        [Display(Name = "Calculation group ID")]
        public int CalculationGroupID { get; set; }

        /// <summary>
        /// Nullable, so a row can carry a calculation group without naming an item.
        /// </summary>
        [Display(Name = "Calculation item ID")]
        public Int64? CalculationItemID { get; set; }

        /// <summary>
        /// This is an explicit implementation, so it is visible only through an ICalcItem reference
        /// and returns the header id, not the row's own id. For example, with RTCHeaderID 12 and
        /// RTCItemID 900 it returns 12, while CalcItemId returns 900.
        /// </summary>
        int ICalcItem.CalculationIdentifierId => RTCHeaderID;

        /// <summary>
        /// Nullable, so a row can exist without an income category.
        /// </summary>
        [Display(Name = "Company income category ID")]
        public int? CompanyIncomeCategoryID { get; set; }

        [Required]
        [Display(Name = "Calculation value")]
        public decimal CalculationValue { get; set; }

        /// <summary>
        /// Stored as the RTCRowType enum; this class does not check which value is set.
        /// </summary>
        [Required]
        [Display(Name = "Row type")]
        public RTCRowType RowType { get; set; }

        /// <summary>
        /// Names the split a generated row belongs to (e.g. "RTCTotalsByCIC" for the totals per company
        /// income category); null on ordinary rows.
        /// </summary>
        [Display(Name = "Split detail")]
        public string SplitDetail { get; set; }

        #endregion

        #region ToString

        public override string ToString()
        {
            var traceLevel = new[] { Tuple.Create("traceLevel", "1") };
            long startTimestamp = 0;

            if (logger.ShouldTrace("ToString()", traceLevel, null, null))
            {
                logger.TraceEnter("ToString()", traceLevel, null, null);
                startTimestamp = Stopwatch.GetTimestamp();
            }

            string result;

            try
            {
                // Formats only CalculationValue with InvariantCulture, so 0.125m becomes "Value:
                // 0.125" whatever the thread culture is.
                result = String.Format(System.Globalization.CultureInfo.InvariantCulture
                                        , "Value: {0}", CalculationValue);
            }
            catch (Exception ex)
            {
                // The exception is traced under "$exception" and rethrown unchanged, so the caller
                // sees the original exception.
                var errorNames = new[] { "$exception" };
                var errorValues = new object[] { ex };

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
