using System.Collections.Generic;
using System.Linq;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model
{
    /// <summary>
    /// This static EnumerableFilter class contains a C# extension methods that filter and an <see cref="IEnumerable{T}" /> of <see cref="RTLOBItem" />, <see cref="IEnumerable{T}" />, <see cref="TaxYear" />
    /// records for <see cref="FilterHistoryByGroupAndItem"/>, <see cref="FilterHistoryByGroup"/>. The class also contains a
    /// C# extension method <see cref="FilterItem(IEnumerable{RTLOBHeader}, int)" /> method that filters an <see cref="IEnumerable{T}"/>
    /// of <see cref="RTLOBHeader"/> by the RTLOBHeader's CompanyID. The class also contains a C# extension <see cref="FilterItem(IEnumerable{TRRTCHeader}, int)" />
    /// that filters an <see cref="IEnumerable{T}" /> of <see cref="TRRTCHeader" /> by the TRRTCHeader's trRTCHeaderID.
    /// Another C# extension <see cref="FilterByTRYear(IEnumerable{TRRTCHeader}, int)" />
    /// that filters an <see cref="IEnumerable{T}" /> of <see cref="TRRTCHeader" />
    /// by the <see cref="RenveFen.Data.Entities.trYear.trYearID" />. The class also contains an C# extension method
    /// <see cref="FilterItem(IEnumerable{RTCHeader}, int)"/>  that filters an IEnumerable of <see cref="RTCHeader" /> by the RTCHeader
    /// trRTCHeaderID.
    /// </summary>
    public static partial class EnumerableFilter
    {
        #region EnumberableFilter Methods
        /// <summary>
        /// The FilterHistoryRange filters the <see cref="IEnumerable{T}"/> of <see cref="RTLOBItem"/> 
        /// by the parameters for use in a the view form <see cref="RTLOBItem"/>.
        /// </summary>
        /// <param name="items">An IEnumberable of <see cref="RTLOBItem"/>.</param>
        /// <returns>A list of the View RTLOBItem's TaxYearID.</returns>
        public static List<int> FilterHistoryRange(this IEnumerable<RTLOBItem> items)
        {
            // Years come back in order of first appearance, not sorted. For example, items with
            // years 7, 5, 7 give [7, 5]. An empty source gives an empty list.
            return items.Select(i => i.TaxYearID).Distinct().ToList();
        }
        
        /// <summary>
        /// The FilterHistoryByGroup filters the <see cref="IEnumerable{T}"/> of <see cref="RTLOBItem"/> and of <see cref="TaxYear"/>
        /// by the parameters for use in a the view form <see cref="RTLOBItem"/>.
        /// </summary>
        /// <param name="items">An IEnumberable of <see cref="RTLOBItem"/> to filter from.</param>
        /// <param name="itlTaxYears">An IEnumerable of <see cref="TaxYear"/> to filter from.</param>
        /// <param name="calculationGroupID">the integer value <see cref="CalcGroup.CalcGroupID"/>.</param>
        /// <returns>An ordered filtered list of RTLOBItem.</returns>
        public static List<RTLOBItem> FilterHistoryByGroup(this IEnumerable<RTLOBItem> items ,
                                                           IEnumerable<TaxYear> itlTaxYears,
                                                           int calculationGroupID)
        {
            // Join is an inner join, so an item whose TaxYearID has no matching TaxYear is
            // silently dropped from the history. A TaxYear listed twice yields the item twice,
            // which the Distinct call is then relied on to collapse. The sort runs on the joined
            // row because EndDate lives only on TaxYear, so newest years come first.
            // OrderByDescending is stable, so items sharing an EndDate keep their input order.
            // Distinct runs after the sort and keeps the first occurrence of each item, so the
            // newest-first order survives.
            return items.Join(itlTaxYears, i => i.TaxYearID, y => y.TaxYearID, (i, y) => new { i, y })
                        .Where(a => a.i.CalculationGroupID == calculationGroupID)
                        .OrderByDescending(a => a.y.EndDate)
                        .Select(a => a.i)
                        .Distinct().ToList() ;
        }

        /// <summary>
        /// The FilterHistoryByGroupAndItem filters the <see cref="IEnumerable{T}"/> of <see cref="RTLOBItem"/> and of <see cref="TaxYear"/>
        /// by the parameters for use in a the view form <see cref="RTLOBItem"/>.
        /// </summary>
        /// <param name="items">An IEnumberable of <see cref="RTLOBItem"/> to filter from.</param>
        /// <param name="itlTaxYears">An IEnumerable of <see cref="TaxYear"/> to filter from.</param>
        /// <param name="calculationGroupID">the integer value <see cref="CalcGroup.CalcGroupID"/>.</param>
        /// <param name="calculationItemID">the long value <see cref="RTLOBItem.CalculationItemID"/>.</param>
        /// <returns>An ordered filtered list of RTLOBItem.</returns>
        public static List<RTLOBItem> FilterHistoryByGroupAndItem(this IEnumerable<RTLOBItem> items ,
                                                                  IEnumerable<TaxYear> itlTaxYears,
                                                                  int calculationGroupID,
                                                                  long calculationItemID )
        {
            // Works like the group-only history, with the added CalculationItemID test. The test
            // sits after the join, so it still needs a matching TaxYear for every item kept.
            // Distinct again follows the sort, so the newest-first order is kept.
            return items.Join(itlTaxYears, i => i.TaxYearID, y => y.TaxYearID, (i, y) => new { i, y })
                        .Where(a => a.i.CalculationGroupID == calculationGroupID && a.i.CalculationItemID == calculationItemID)
                        .OrderByDescending(a => a.y.EndDate)
                        .Select(a => a.i)
                        .Distinct().ToList();
        }

        /// <summary>
        /// The FilterItem filters the <see cref="IEnumerable{T}"/> of <see cref="RTLOBHeader"/>
        /// by the parameters for use in a the view form <see cref="RTLOBHeader"/>.
        /// </summary>
        /// <param name="items">An IEnumberable of <see cref="RTLOBHeader"/> for filtering.</param>
        /// <param name="companyID">An interger value of <see cref="RTLOBHeader.CompanyID"/>.</param>
        /// <returns>A single filtered RTLOBHeader if the select is not null or an empty RTLOBHeader</returns>
        public static RTLOBHeader FilterItem(this IEnumerable<RTLOBHeader> items , int companyID)
        {
            // SingleOrDefault throws InvalidOperationException when two headers share the
            // CompanyID, so callers must hold at most one per company. When none match, a new
            // blank RTLOBHeader comes back instead of null, so a caller cannot tell "not found"
            // from an empty header without checking its fields.
            return items.Where(i => i.CompanyID == companyID).SingleOrDefault() ?? new RTLOBHeader();
        }
        
        /// <summary>
        /// The FilterItem filters the <see cref="IEnumerable{T}"/> of<see cref="TRRTCHeader"/>
        /// by the parameters for use in a the view form <see cref="TRRTCHeader"/>.
        /// </summary>
        /// <param name="items">An IEnumberable of{TRRTCHeader} for filtering.</param>
        /// <param name="trRTCHeaderID">An integer value of <see cref="TRRTCHeader.trRTCHeaderID"/>.</param>
        /// <returns>A single filtered TRRTCHeader if the select is not null or an empty TRRTCHeader.</returns>
        public static TRRTCHeader FilterItem(this IEnumerable<TRRTCHeader> items , int trRTCHeaderID)
        {
            // Distinct removes repeats only as TRRTCHeader equality defines them. Two unequal
            // headers with the same id make SingleOrDefault throw. When nothing matches, the
            // result is a fresh empty TRRTCHeader, never null.
            return items.Where(i => i.TRRTCHeaderID == trRTCHeaderID).Distinct().SingleOrDefault() ?? new TRRTCHeader();
        }

        /// <summary>
        /// The FilterByTRYear filters the IEnumerable of<see cref="TRRTCHeader"/>
        /// by the parameters for use in a the view form <see cref="TRRTCHeader"/>.
        /// </summary>
        /// <param name="items">An IEnumberable of <see cref="TRRTCHeader"/> to filter from.</param>
        /// <param name="trYearID">An integer value of <see cref="Data.Entities.trYear.trYearID"/>.</param>
        /// <returns>A single filtered TRRTCHeader if the select is not null or an empty TRRTCHeader.</returns>
        public static TRRTCHeader FilterByTRYear(this IEnumerable<TRRTCHeader> items , int trYearID)
        {
            // Reads i.trYear on every element, so a header whose trYear is null throws
            // NullReferenceException during the scan, even when another header matches. Distinct
            // only prevents the SingleOrDefault exception for repeats that compare equal under the
            // type's Equals. Two distinct headers for one year still throw.
            return items.Where(i => i.TRYear.TRYearID == trYearID).Distinct().SingleOrDefault() ?? new TRRTCHeader();
        }
        
        /// <summary>
        /// The FilterItem filters the <see cref="IEnumerable{T}"/> of <see cref="RTCHeader"/>
        /// by the <see cref="RTCHeader"/>'s rtcHeaderID
        /// </summary>
        /// <param name="items">An IEnumberable of <see cref="RTCHeader"/>.</param>
        /// <param name="rtcHeaderID">The integer value <see cref="RTCHeader.rtcHeaderID"/></param>
        /// <returns>A single filtered <see cref="RTCHeader"/> if the select is not null or an empty <see cref="RTCHeader"/>.</returns>
        public static RTCHeader FilterItem(this IEnumerable<RTCHeader> items , int rtcHeaderID)
        {
            // Same rule as the other single-header lookups: more than one unequal match throws,
            // and no match returns a new empty RTCHeader.
            return items.Where(i => i.RTCHeaderID == rtcHeaderID).Distinct().SingleOrDefault() ?? new RTCHeader();
        }
        /// <summary>
        /// The FilterByCalcHeader filters the IEnumerable of <see cref="RTCHeader"/>
        /// by the <see cref="CalcHeader"/>'s calcHeaderID
        /// </summary>
        /// <param name="items">An IEnumberable of <see cref="RTCHeader"/>.</param>
        /// <param name="calcHeaderID">The integer value <see cref="CalcHeader.calcHeaderID"/></param>
        /// <returns>A single filtered <see cref="RTCHeader"/> if the select is not null or an empty <see cref="RTCHeader"/>.</returns>
        public static RTCHeader FilterByCalcHeader(this IEnumerable<RTCHeader> items , int calcHeaderID)
        {
            // Many RTCHeaders may point at one calcHeaderID in principle, but this lookup throws
            // if more than one unequal match exists. No match returns a new empty RTCHeader.
            return items.Where(i => i.CalcHeaderID == calcHeaderID).Distinct().SingleOrDefault() ?? new RTCHeader();
        }

        /// <summary>
        /// The FilterByCalcReviewComment filters the IEnumerable of <see cref="CalcReviewCommentItem"/> 
        /// by the <see cref="CalcReviewComment"/>'s calcReviewCommentID
        /// </summary>
        /// <param name="items">An IEnumberable of <see cref="CalcReviewCommentItem"/>.</param>
        /// <param name="calcReviewCommentID">The long value<see cref="CalcReviewComment.calcReviewCommentID"/></param>
        /// <returns>A filtered Ordered list of <see cref="CalcReviewCommentItem"/>.</returns>
        public static List<CalcReviewCommentItem> FilterByCalcReviewComment(this IEnumerable<CalcReviewCommentItem> items , long calcReviewCommentID)
        {
            // Lines come back ascending by Sequence. OrderBy is stable, so lines with equal
            // Sequence keep their input order. No match gives an empty list, not null.
            return items.Where(i => i.CalcReviewCommentId == calcReviewCommentID).Distinct().OrderBy(c => c.Sequence).ToList();
        }
        #endregion
    }
}
