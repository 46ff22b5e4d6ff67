namespace RenveFen.Framework.Model
{
    using RenveFen.Framework.Model.Entities;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Shared helper methods for filtering IEnumerable<T> values.
    /// </summary>
    public static partial class EnumerableFilter
    {
#if NOT_YET_COMPILING // FilterByCompany: 'RTCItem' has no 'GetCompanyID' (declared nowhere); nothing calls this overload
        /// <summary>
        /// A null or zero companyId returns the input unchanged. GetCompanyID receives the whole
        /// input sequence as well as the item, so the company of one item may depend on the other
        /// items. The predicate runs again every time the result is enumerated.
        /// </summary>
        public static IEnumerable<RTCItem> FilterByCompany(this IEnumerable<RTCItem> items, int? companyId)
        {
            if (companyId is null || companyId == 0) return items;
            return items.Where(i => i.GetCompanyID(items) == companyId);
        }
#endif

#if NOT_YET_COMPILING // FilterByCompany: 'ProvHeaderValue' has no 'CompanyID' (nor has its ProvHeader); nothing calls this overload
        /// <summary>
        /// A null or zero companyId returns the input unchanged, the same rule as the RTCItem
        /// overload.
        /// </summary>
        public static IEnumerable<ProvHeaderValue> FilterByCompany(this IEnumerable<ProvHeaderValue> items,
            int? companyId)
        {
            if (companyId is null || companyId == 0) return items;
            return items.Where(i => i.CompanyID == companyId);
        }
#endif

        // ------------------------------------------------------------------
        // RTLItem
        // ------------------------------------------------------------------

        public static IEnumerable<RTLItem> FilterByCalculationGroup(this IEnumerable<RTLItem> items,
            int? calculationGroupId) =>
            calculationGroupId.HasValue
                ? items.Where(i => i.CalculationGroupID == calculationGroupId.Value)
                : items;

        /// <summary>
        /// Only null skips the filter here. A zero id is compared as usual and normally matches
        /// nothing, unlike FilterByCompany, where zero also means no filter.
        /// </summary>
        public static IEnumerable<RTLItem> FilterByCalculationItem(this IEnumerable<RTLItem> items,
            long? calculationItemId) =>
            calculationItemId.HasValue
                ? items.Where(i => i.CalculationItemID == calculationItemId.Value)
                : items;

        /// <summary>
        /// This keeps only group-level rows, whose CalculationItemID is null. A null group id
        /// returns every row, item-level rows included.
        /// </summary>
        public static IEnumerable<RTLItem> FilterByCalculationGroupWithItemNull(this IEnumerable<RTLItem> items,
            int? calculationGroupId)
        {
            return calculationGroupId != null
                ? items.Where(i => i.CalculationGroupID == calculationGroupId && i.CalculationItemID is null)
                : items;
        }

        /// <summary>
        /// A null taxYearId returns the input unchanged.
        /// </summary>
        public static IEnumerable<RTLItem> FilterByTaxYear(this IEnumerable<RTLItem> items,
            int? taxYearId) =>
            taxYearId.HasValue
                ? items.Where(c => c.TaxYearID == taxYearId)
                : items;

        // ------------------------------------------------------------------
        // RTLOBItem
        // ------------------------------------------------------------------

#if NOT_YET_COMPILING // JoinTaxYear: 'mContext' is declared nowhere (an extension with no context parameter), and RTLOBItem.TaxYearIDA and TaxYear.Deleted exist nowhere; nothing calls it
        public static IEnumerable<RTLOBItem> JoinTaxYear(this IEnumerable<RTLOBItem> items)
        {
            // The inner join drops every item whose TaxYearIDA has no tax year with a null
            // Deleted. The pairs are projected back to the item, so the element type stays the
            // same. The mContext used here comes from the static import of Filter, so this
            // extension reads shared context state and is not a pure in-memory filter.
            return items.Join(mContext.TaxYears.Where(i => i.Deleted == null),
                c => c.TaxYearIDA, ty => ty.TaxYearID, (c, ty) => new {c, ty})
                .Select(a => a.c);
        }
#endif

#if NOT_YET_COMPILING // FilterByCalculationGroup: 'mContext' is declared nowhere (an extension with no context parameter), and RTLOBItem.TaxYearIDA and TaxYear.Deleted exist nowhere; nothing calls it
        /// <summary>
        /// The tax-year join happens only when an id is given. A null id returns the input without
        /// the join, so items tied to deleted or missing tax years stay in that branch but are
        /// dropped in the other.
        /// </summary>
        public static IEnumerable<RTLOBItem> FilterByCalculationGroup(this IEnumerable<RTLOBItem> items,
            int? calculationGroupId) =>
            calculationGroupId.HasValue
                ? items.Join(mContext.TaxYears.Where(i => i.Deleted == null),
                                c => c.TaxYearIDA,
                                ty => ty.TaxYearID,
                                (c, ty) => new {c, ty})
                            .Where(a => (a.c.CalculationGroupID == calculationGroupId.Value))
                            .Select(a => a.c)
                : items;
#endif

#if NOT_YET_COMPILING // FilterByCalculationItem: 'mContext' is declared nowhere (an extension with no context parameter), and RTLOBItem.TaxYearIDA and TaxYear.Deleted exist nowhere; nothing calls it
        /// <summary>
        /// The branches differ in the same way as FilterByCalculationGroup. With an id, the result
        /// also requires a tax year with a null Deleted. With null, it is the raw input.
        /// </summary>
        public static IEnumerable<RTLOBItem> FilterByCalculationItem(this IEnumerable<RTLOBItem> items,
            long? calculationItemId) =>
            calculationItemId.HasValue
                ? items.Join(mContext.TaxYears.Where(i => i.Deleted == null),
                                c => c.TaxYearIDA, ty => ty.TaxYearID,
                                (c, ty) => new {c, ty})
                            .Where(a => a.c.CalculationItemID == calculationItemId.Value)
                            .Select(a => a.c)
                : items;
#endif

#if NOT_YET_COMPILING // FilterByCount: 'mContext' is declared nowhere (an extension with no context parameter), and RTLOBItem.TaxYearIDA and TaxYear.Deleted exist nowhere; nothing calls it
        /// <summary>
        /// The join runs before Take, so count is applied only to items with a tax year whose
        /// Deleted is null. The sort puts the most recently modified items first. For example, with
        /// five such items and count = 3, the three newest by ModifiedWhen are returned. A count of
        /// zero or less yields an empty sequence.
        /// </summary>
        public static IEnumerable<RTLOBItem> FilterByCount(this IEnumerable<RTLOBItem> items, int count) =>
            items.Join(mContext.TaxYears.Where(i => i.Deleted == null),
                c => c.TaxYearIDA, ty => ty.TaxYearID,
                (c, ty) => new {c, ty})
                .OrderByDescending(a => a.c.ModifiedWhen)
                .Take(count)
                .Select(a => a.c);
#endif

        /// <summary>
        /// This is an exact match on a non-nullable id, and zero is not treated as "all".
        /// </summary>
        public static IEnumerable<RTLOBHeader> FilterByCompanyID(this IEnumerable<RTLOBHeader> items, int companyID)
        {
            return items.Where(c => c.CompanyID == companyID);
        }

        // ------------------------------------------------------------------
        // TRRTCHeader
        // ------------------------------------------------------------------

        public static IEnumerable<TRRTCHeader> FilterByTrRtcHeaderID(this IEnumerable<TRRTCHeader> items,
            int trRTCHeaderID) =>
            items.Where(c => c.TRRTCHeaderID == trRTCHeaderID);

        // ------------------------------------------------------------------
        // TRYear
        // ------------------------------------------------------------------

        public static IEnumerable<TRRTCHeader> FilterByTRYearID(this IEnumerable<TRRTCHeader> items, int trYearID) =>
            items.Where(c => c.TRYearID == trYearID);

        // ------------------------------------------------------------------
        // RTC Header
        // ------------------------------------------------------------------

        public static IEnumerable<RTCHeader> FilterByRtcHeaderID(this IEnumerable<RTCHeader> items,
            int rtcHeaderID) =>
            items.Where(c => c.RTCHeaderID == rtcHeaderID);

        // ------------------------------------------------------------------
        // Provision Header Column Value
        // ------------------------------------------------------------------

        public static IEnumerable<ProvHeaderColValue> FilterByProvHeaderColValByProvHeaderID(
            this IEnumerable<ProvHeaderColValue> items, int provHeaderColValueID) =>
            items.Where(ph => ph.ProvHeaderColValueID == provHeaderColValueID);


        // ------------------------------------------------------------------
        // RTC Header
        // ------------------------------------------------------------------

        public static IEnumerable<RTCHeader> FilterByCalcHeaderID(this IEnumerable<RTCHeader> items,
            int calcHeaderID) =>
            items.Where(c => c.CalcHeaderID == calcHeaderID);

        // ------------------------------------------------------------------
        // CalcReviewCommentItem
        // ------------------------------------------------------------------

        public static IEnumerable<CalcReviewCommentItem> FilterByCalcReviewCommentID(
            this IEnumerable<CalcReviewCommentItem> items, long calcReviewCommentID) =>
            items.Where(c => c.CalcReviewCommentId == calcReviewCommentID);

        // ------------------------------------------------------------------
        // CalcReviewComment
        // ------------------------------------------------------------------

        public static IEnumerable<CalcReviewComment> FilterByTaxPeriodID(this IEnumerable<CalcReviewComment> items,
            int taxPeriodID) =>
            items.Where(c => c.TaxPeriodId == taxPeriodID);

        /// <summary>
        /// The method name shortens CalculationType, but the filter compares CalculationTypeId.
        /// </summary>
        public static IEnumerable<CalcReviewComment> FilterByCalTypeID(this IEnumerable<CalcReviewComment> items,
            int calculationTypeID) =>
            items.Where(c => c.CalculationTypeId == calculationTypeID);

        /// <summary>
        /// Only group-level comments match, because rows with any CalculationItemID are excluded.
        /// Use FilterByCalculationGroupAndItem for item-level comments.
        /// </summary>
        public static IEnumerable<CalcReviewComment> FilterByCalculationGroupID(this IEnumerable<CalcReviewComment> items,
            int calculationGroupID) =>
            items.Where(c => c.CalculationGroupID == calculationGroupID && c.CalculationItemID == null);

        /// <summary>
        /// The comparison on CalculationItemID is a lifted nullable comparison. A null
        /// calculationItemID matches only comments whose item is null, which gives the same rows as
        /// FilterByCalculationGroupID.
        /// </summary>
        public static IEnumerable<CalcReviewComment> FilterByCalculationGroupAndItem(this IEnumerable<CalcReviewComment> items,
            int calculationGroupID, long? calculationItemID) =>
            items.Where(c => c.CalculationGroupID == calculationGroupID && c.CalculationItemID == calculationItemID);


        // ------------------------------------------------------------------
        // CICRate
        // ------------------------------------------------------------------

        public static IEnumerable<CICRate> FilterByCICRateID(this IEnumerable<CICRate> items, long cicRateID) =>
            items.Where(s => s.CICRateID == cicRateID);

        /// <summary>
        /// A null id means no filtering and returns every rate. This differs from the RTCItem
        /// filters below, where a null category selects rows whose category is null.
        /// </summary>
        public static IEnumerable<CICRate> FilterByCompanyIncomeCategoryID(this IEnumerable<CICRate> items, int? companyIncomeCategoryID) => companyIncomeCategoryID is not null ? items.Where(s => s.CompanyIncomeCategoryID == companyIncomeCategoryID) : items;

        // ------------------------------------------------------------------
        // CompanyIncomeCategory
        // ------------------------------------------------------------------

        public static IEnumerable<CompanyIncomeCategory> FilterByCompanyIncomeCategoryID(
            this IEnumerable<CompanyIncomeCategory> items, int? companyIncomeCategoryID) =>
            companyIncomeCategoryID is not null ? items.Where(s => s.CompanyIncomeCategoryID == companyIncomeCategoryID) : items;

        /// <summary>
        /// This is an exact match on CompanyID, with no special case for zero.
        /// </summary>
        public static IEnumerable<CompanyIncomeCategory> FilterByCompanyID(
            this IEnumerable<CompanyIncomeCategory> items, int companyID) =>
            items.Where(s => s.CompanyID == companyID);


        // ------------------------------------------------------------------
        // ProvHeaderValue
        // ------------------------------------------------------------------

        public static IEnumerable<ProvHeaderValue> FilterByProvHeaderValueID(
            this IEnumerable<ProvHeaderValue> items, int provHeaderValueID)
            => items.Where(ph => ph.ProvHeaderValueID == provHeaderValueID);

        /// <summary>
        /// This filters by the column id, not by the ProvHeaderColValueID key.
        /// </summary>
        public static IEnumerable<ProvHeaderColValue> FilterByProvHeaderColID(this IEnumerable<ProvHeaderColValue> items,
            int provHeaderColID)
            => items.Where(ph => ph.ProvHeaderColID == provHeaderColID);

        /// <summary>
        /// There is no Section restriction on this overload, unlike the ProvHeaderColValue
        /// overloads of the same name.
        /// </summary>
        public static IEnumerable<ProvHeaderValue> FilterByProvEstimationTypeID(this IEnumerable<ProvHeaderValue> items,
            int provEstimationTypeID)
        => items.Where(ph => ph.ProvEstimationTypeID == provEstimationTypeID);


        // ------------------------------------------------------------------
        // ProvHeaderColValue
        // ------------------------------------------------------------------

        public static IEnumerable<ProvHeaderColValue> FilterByProvEstimationTypeID(this IEnumerable<ProvHeaderColValue> items,
            int provEstimationTypeID)
        => items.Where(ph => ph.ProvEstimationTypeID == provEstimationTypeID && ph.Section == null);

        /// <summary>
        /// The Section comparison is an exact, case-sensitive string match against "Royalty Tax".
        /// Rows with any other spelling, or with a null Section, are excluded.
        /// </summary>
        public static IEnumerable<ProvHeaderColValue> FilterByProvEstimationTypeIDWithRoyalty(this IEnumerable<ProvHeaderColValue> items,
            int provEstimationTypeID)
        => items.Where(ph => ph.ProvEstimationTypeID == provEstimationTypeID && ph.Section == "Royalty Tax");


        // ------------------------------------------------------------------
        // ProvRTCLineMode
        // ------------------------------------------------------------------

        public static IEnumerable<ProvRTCLineMode> FilterByProvRTCLineModeID(this IEnumerable<ProvRTCLineMode> items,
        long provRTCItemID) =>
        items.Where(c => c.ProvRTCLineModeID == provRTCItemID);

        /// <summary>
        /// This matches on estimation type only. Group-level and item-level rows are both kept.
        /// </summary>
        public static IEnumerable<ProvRTCLineMode> FilterByProvEstimationTypeID(this IEnumerable<ProvRTCLineMode> items,
            int provEstimationTypeID) =>
            items.Where(c => c.ProvEstimationTypeID == provEstimationTypeID);

        /// <summary>
        /// Only group-level line modes with a null CalculationItemID are kept.
        /// </summary>
        public static IEnumerable<ProvRTCLineMode> FilterByCalculationGroupIDWithItemNull(
            this IEnumerable<ProvRTCLineMode> items,
            int calculationGroupID) =>
        items.Where(c => c.CalculationGroupID == calculationGroupID && c.CalculationItemID is null);

        /// <summary>
        /// Note the parameter order: estimation type comes first and group second. Only group-level
        /// rows with a null item are kept.
        /// </summary>
        public static IEnumerable<ProvRTCLineMode> FilterByCalculationGroupAndProvEstimationTypeID(
            this IEnumerable<ProvRTCLineMode> items,
            int provEstimationTypeID,
            int calculationGroupID) =>
            items.Where(c => c.ProvEstimationTypeID == provEstimationTypeID && c.CalculationGroupID == calculationGroupID && c.CalculationItemID is null);

        /// <summary>
        /// A calculationItemID that is never null can only match rows that have an item.
        /// </summary>
        public static IEnumerable<ProvRTCLineMode> FilterByCalculationItemID(this IEnumerable<ProvRTCLineMode> items,
            long calculationItemID) =>
            items.Where(c => c.CalculationItemID == calculationItemID);

        /// <summary>
        /// This keeps item-level rows for one estimation type and one calculation item.
        /// </summary>
        public static IEnumerable<ProvRTCLineMode> FilterByProvEstimationTypeIDAndCalculationItemID(
            this IEnumerable<ProvRTCLineMode> items,
            int provEstimationTypeID, long calculationItemID) =>
            items.Where(c => c.ProvEstimationTypeID == provEstimationTypeID && c.CalculationItemID == calculationItemID);

        /// <summary>
        /// This is the complement of FilterByCalculationGroupIDWithItemNull within one group.
        /// Together the two cover every row of the group exactly once.
        /// </summary>
        public static IEnumerable<ProvRTCLineMode> FilterByCalculationGroupIDWithItemNotNull(this IEnumerable<ProvRTCLineMode> items,
            int calculationGroupID) =>
        items.Where(c => c.CalculationGroupID == calculationGroupID && c.CalculationItemID != null);




        // ------------------------------------------------------------------
        // ProvRTCItem
        // ------------------------------------------------------------------

        public static IEnumerable<ProvRTCItem> FilterByProvRTCItemID(this IEnumerable<ProvRTCItem> items,
            long provRTCItemID) =>
            items.Where(c => c.ProvRTCItemID == provRTCItemID);

        /// <summary>
        /// This matches on estimation type only, with no group, item or company restriction.
        /// </summary>
        public static IEnumerable<ProvRTCItem> FilterByProvEstimationTypeID(this IEnumerable<ProvRTCItem> items,
            int provEstimationTypeID) =>
            items.Where(c => c.ProvEstimationTypeID == provEstimationTypeID);

        /// <summary>
        /// Both nullable ids use lifted equality. A null calculationItemID or
        /// companyIncomeCategoryID selects rows where that column is null, not rows with any value.
        /// </summary>
        public static IEnumerable<ProvRTCItem> FilterByCalculationGroupIDAndCalculationItemIDAndCompanyIDAndCompanyIncomeCategoryID(
            this IEnumerable<ProvRTCItem> items,
            int calculationGroupID, long? calculationItemID, int companyID, int? companyIncomeCategoryID) =>
            items.Where(c => c.CalculationGroupID == calculationGroupID && c.CalculationItemID == calculationItemID &&
                             c.CompanyID == companyID && c.CompanyIncomeCategoryID == companyIncomeCategoryID);

        /// <summary>
        /// This keeps group-level rows for one company that carry some income category, whatever
        /// its value.
        /// </summary>
        public static IEnumerable<ProvRTCItem> FilterByCalculationGroupIDWithItemNullWithCompanyID(
            this IEnumerable<ProvRTCItem> items,
            int calculationGroupID, int companyID) =>
            items.Where(c => c.CalculationGroupID == calculationGroupID && c.CalculationItemID is null && c.CompanyID == companyID && c.CompanyIncomeCategoryID is not null);

        /// <summary>
        /// This is the same as the method above, but without the company restriction.
        /// </summary>
        public static IEnumerable<ProvRTCItem> FilterByCalculationGroupIDWithItemNullAndCompanyIncomeCategory(
            this IEnumerable<ProvRTCItem> items,
            int calculationGroupID) =>
            items.Where(c => c.CalculationGroupID == calculationGroupID && c.CalculationItemID is null && c.CompanyIncomeCategoryID is not null);

        /// <summary>
        /// This keeps group-level rows for one company whose income category is null. It is the
        /// counterpart of FilterByCalculationGroupIDWithItemNullWithCompanyID.
        /// </summary>
        public static IEnumerable<ProvRTCItem> FilterByCalculationGroupIDWithItemNullAndCompanyIncomeCategoryIDAndCorporateCompany(
            this IEnumerable<ProvRTCItem> items,
            int calculationGroupID, int companyID) =>
            items.Where(c => c.CalculationGroupID == calculationGroupID && c.CalculationItemID is null && c.CompanyID == companyID && c.CompanyIncomeCategoryID is null);

        /// <summary>
        /// The category uses lifted equality, so passing null returns the same rows as the
        /// corporate variant above.
        /// </summary>
        public static IEnumerable<ProvRTCItem> FilterByCalculationGroupIDWithItemNullAndCompanyIncomeCategoryByIndividual(
            this IEnumerable<ProvRTCItem> items,
            int calculationGroupID, int companyID, int? companyIncomeCategoryID) =>
            items.Where(c => c.CalculationGroupID == calculationGroupID && c.CalculationItemID is null && c.CompanyID == companyID && c.CompanyIncomeCategoryID == companyIncomeCategoryID);

        /// <summary>
        /// This keeps item-level rows with any non-null CalculationItemID for one company and one
        /// category. A null category selects rows with a null category.
        /// </summary>
        public static IEnumerable<ProvRTCItem> FilterByCalculationGroupIDWithItemNotNullAndCompanyIncomeCategoryByIndividual(
            this IEnumerable<ProvRTCItem> items,
            int calculationGroupID, int companyID, int? companyIncomeCategoryID) =>
            items.Where(c => c.CalculationGroupID == calculationGroupID && c.CalculationItemID is not null && c.CompanyID == companyID && c.CompanyIncomeCategoryID == companyIncomeCategoryID);


        /// <summary>
        /// A null calculationItemID selects group-level rows. Rows must still carry some income
        /// category.
        /// </summary>
        public static IEnumerable<ProvRTCItem> FilterByCalculationGroupIDAndCalculationItemIDWithItemNullAndCompanyIncomeCategory(
            this IEnumerable<ProvRTCItem> items,
            int calculationGroupID, long? calculationItemID) =>
            items.Where(c => c.CalculationGroupID == calculationGroupID && c.CalculationItemID == calculationItemID && c.CompanyIncomeCategoryID is not null);

        /// <summary>
        /// The category only needs to be present here; its value is not compared.
        /// </summary>
        public static IEnumerable<ProvRTCItem> FilterByCalculationGroupIDAndCalculationItemIDAndCompanyIncomeCategory(
            this IEnumerable<ProvRTCItem> items,
            int calculationGroupID, long? calculationItemID) =>
            items.Where(c => c.CalculationGroupID == calculationGroupID && c.CalculationItemID == calculationItemID && c.CompanyIncomeCategoryID is not null);


        /// <summary>
        /// Only group-level rows with a null CalculationItemID are kept, whatever their company or
        /// category.
        /// </summary>
        public static IEnumerable<ProvRTCItem> FilterByCalculationGroupIDAndItemNull(this IEnumerable<ProvRTCItem> items,
            int calculationGroupID) =>
            items.Where(c => c.CalculationGroupID == calculationGroupID && c.CalculationItemID is null);

        /// <summary>
        /// The rows must have some income category. A non-null companyIncomeCategoryID keeps only
        /// rows with that exact category.
        /// </summary>
        public static IEnumerable<ProvRTCItem> FilterByCalculationGroupIDAndCalculationItemIDAndCompanyIncomeCategoryID(this IEnumerable<ProvRTCItem> items,
            int calculationGroupID, long? calculationItemID, int? companyIncomeCategoryID) =>
            items.Where(c => c.CalculationGroupID == calculationGroupID && c.CalculationItemID == calculationItemID && c.CompanyIncomeCategoryID is not null
                             && (companyIncomeCategoryID is null || c.CompanyIncomeCategoryID == companyIncomeCategoryID));

        // ------------------------------------------------------------------
        // RTLItem
        // ------------------------------------------------------------------

        public static IEnumerable<RTLItem> FilterByRtlItemID(this IEnumerable<RTLItem> items,
            long rtlItemID) =>
            items.Where(i => i.RTLItemID == rtlItemID);

        /// <summary>
        /// Only group-level rows for the given tax year are kept.
        /// </summary>
        public static IEnumerable<RTLItem> FilterByCalculationGroupAndTaxYearID(this IEnumerable<RTLItem> items,
            int calculationGroupID, int taxYearID)
            => items.Where(i => i.CalculationGroupID == calculationGroupID && i.TaxYearID == taxYearID
                                                                           && i.CalculationItemID == null);

        /// <summary>
        /// A null calculationItemID gives the same rows as FilterByCalculationGroupAndTaxYearID. A
        /// value selects that item's rows for the tax year.
        /// </summary>
        public static IEnumerable<RTLItem> FilterByCalculationGroupAndTaxYearWithCalculationItemID(this IEnumerable<RTLItem> items,
            int calculationGroupID, int taxYearID, long? calculationItemID)
            => items.Where(i => i.CalculationGroupID == calculationGroupID && i.TaxYearID == taxYearID
                                                                           && i.CalculationItemID ==
                                                                           calculationItemID);

        // ------------------------------------------------------------------
        // RTLOBItem
        // ------------------------------------------------------------------

#if NOT_YET_COMPILING // FilterByLatestYear: 'mContext' is declared nowhere (an extension with no context parameter), and RTLOBItem.TaxYearIDA and TaxYear.Deleted exist nowhere; nothing calls it
        public static IEnumerable<RTLOBItem> FilterByLatestYear(this IEnumerable<RTLOBItem> items, int year)
            => items.Join(mContext.TaxYears.Where(i => i.Deleted == null),
                    c => c.TaxYearIDA, ty => ty.TaxYearID,
                    (c, ty) => new {c, ty})
                .Where(a => a.ty.TaxYearID <= year)
                .Select(a => a.c).OrderByDescending(a => a.TaxYearIDA);
#endif

        // ------------------------------------------------------------------
        // RTCItem
        // ------------------------------------------------------------------

        public static IEnumerable<RTCItem> FilterByRtcItemID(this IEnumerable<RTCItem> items,
            long rtcItemID) =>
            items.Where(c => c.RTCItemID == rtcItemID);

        /// <summary>
        /// Both the category and the item must be null, so only group-level rows with no category
        /// remain.
        /// </summary>
        public static IEnumerable<RTCItem> FilterByCalculationGroupWithCompanyIncomeCategoryIDNull(
            this IEnumerable<RTCItem> items,
            int calculationGroupID) =>
            items.Where(c => c.CalculationGroupID == calculationGroupID && c.CompanyIncomeCategoryID is null && c.CalculationItemID is null);

        /// <summary>
        /// The item comparison is lifted, and rows with any income category are always excluded.
        /// </summary>
        public static IEnumerable<RTCItem> FilterByCalculationGroupIDAndCalculationItemID(this IEnumerable<RTCItem> items,
            int calculationGroupID, long? calculationItemID) =>
            items.Where(c => c.CalculationGroupID == calculationGroupID && c.CalculationItemID == calculationItemID &&
                             c.CompanyIncomeCategoryID is null);

        /// <summary>
        /// Both nullable arguments use lifted equality. For example, passing (7, null, null) keeps
        /// only group 7 rows with no item and no category.
        /// </summary>
        public static IEnumerable<RTCItem>
            FilterByCalculationGroupAndCalculationItemIDAndCompanyIncomeCategoryID(
                this IEnumerable<RTCItem> items,
                int calculationGroupID, long? calculationItemID, int? companyIncomeCategoryID)
            => items.Where(c => c.CalculationGroupID == calculationGroupID && c.CalculationItemID == calculationItemID &&
                        c.CompanyIncomeCategoryID == companyIncomeCategoryID);

        /// <summary>
        /// Use this overload when you need to override company income category filtering
        /// </summary>
        public static IEnumerable<RTCItem> FilterByCalculationGroupIDAndCalculationItemIDWithIndividualCategoryOverride(
            this IEnumerable<RTCItem> items,
            int calculationGroupID, 
            long? calculationItemID,
            bool overrideCompanyIncomeCategoryFilter = false)
        {
            // The query is deferred, so nothing runs until the caller enumerates the result.
            var query = items.Where(c => 
                c.CalculationGroupID == calculationGroupID && 
                c.CalculationItemID == calculationItemID);
        
            // Only filter by null if not overriding
            if (!overrideCompanyIncomeCategoryFilter)
            {
                // When the override is set, this step is skipped and rows of every category, null
                // or not, are returned.
                query = query.Where(c => c.CompanyIncomeCategoryID is null);
            }
        
            return query;
        }

        /// <summary>
        /// Use this overload for the common case of filtering by company income category ID
        /// </summary>
        public static IEnumerable<RTCItem> FilterByCalculationGroupIDAndCalculationItemIDWithIndividualCategoryID(
            this IEnumerable<RTCItem> items,
            int calculationGroupID, 
            long? calculationItemID,
            int? companyIncomeCategoryID)
        {
            // The group and item are matched first, and the category rule is added on top.
            var query = items.Where(c => 
                c.CalculationGroupID == calculationGroupID && 
                c.CalculationItemID == calculationItemID);
        
            // Filter by specific category ID if provided, otherwise filter by null
            if (companyIncomeCategoryID.HasValue)
            {
                // A given category keeps only rows with that exact category.
                query = query.Where(c => c.CompanyIncomeCategoryID == companyIncomeCategoryID);
            }
            else
            {
                // A null argument keeps only rows with a null category, not all rows. This gives
                // the same result as FilterByCalculationGroupIDAndCalculationItemID.
                query = query.Where(c => c.CompanyIncomeCategoryID is null);
            }
        
            return query;
        }

        /// <summary>
        /// Both the item and the category must be null.
        /// </summary>
        public static IEnumerable<RTCItem> FilterByCalculationGroupIDAndCalculationItemIDWithItemNull(this IEnumerable<RTCItem> items,
            int calculationGroupID) =>
            items.Where(c => c.CalculationGroupID == calculationGroupID && c.CalculationItemID is null && c.CompanyIncomeCategoryID is null);

        /// <summary>
        /// This keeps the group-level rows, those with a null CalculationItemID, excluding
        /// categorised rows.
        /// </summary>
        public static IEnumerable<RTCItem> FilterByCalculationGroupIDAndItemNull(this IEnumerable<RTCItem> items,
            int calculationGroupID) =>
            items.Where(c => c.CalculationGroupID == calculationGroupID && c.CalculationItemID is null && c.CompanyIncomeCategoryID is null);

        /// <summary>
        /// A null calculationItemID selects group-level rows, and only rows with a category are
        /// kept.
        /// </summary>
        public static IEnumerable<RTCItem> FilterByCalculationGroupIDAndCalculationItemIDWithCompanyIncomeCategoryIDNotNull(this IEnumerable<RTCItem> items,
            int calculationGroupID, long? calculationItemID) =>
            items.Where(c => c.CalculationGroupID == calculationGroupID && c.CalculationItemID == calculationItemID && c.CompanyIncomeCategoryID is not null);


    }
}
