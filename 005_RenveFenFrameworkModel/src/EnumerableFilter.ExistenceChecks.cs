/*
 * Extension methods over in-memory sequences of model entities, nearly all answering whether at
 * least one element matches a set of key values. Each method runs a single LINQ predicate over its
 * source. Any stops at the first match and returns false for an empty sequence. A few methods
 * return matches instead: the Where-based ones are deferred until enumerated, and the
 * CompanyCurrency ones build a List at once. Nullable keys use lifted equality, so passing null
 * selects rows whose column is null. In several checks a null CalculationItemID, CompanyID or
 * CompanyIncomeCategoryID splits rows into distinct kinds. No state is shared between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities.Extensions;

namespace RenveFen.Framework.Model
{
    public static partial class EnumerableFilter
    {
        /// <summary>
        /// Returns true once any mapping's TRDTCItemID equals the argument. Enumeration stops at
        /// that first match, and an empty source yields false.
        /// </summary>
        public static bool FilterFullDTCItemID(this IEnumerable<TRDTCMapping> dataSource, long trDTCItemID)
        {
            return dataSource.Any(i => i.TRDTCItemID == trDTCItemID);
        }

        /// <summary>
        /// Same existence test on DTCMapping, keyed on DTCItemID rather than TRDTCItemID.
        /// </summary>
        public static bool FilterFullDTCItemID(this IEnumerable<DTCMapping> dataSource, long dtcItemID)
        {
            return dataSource.Any(i => i.DTCItemID == dtcItemID);
        }

        /// <summary>
        /// History counterpart of the TRDTCMapping check, keyed on TRDTCItemID.
        /// </summary>
        public static bool FilterFullDTCItemID(this IEnumerable<TRDTCHistory> dataSource, long trDTCItemID)
        {
            return dataSource.Any(i => i.TRDTCItemID == trDTCItemID);
        }

        /// <summary>
        /// History counterpart of the DTCMapping check, keyed on DTCItemID.
        /// </summary>
        public static bool FilterFullDTCItemID(this IEnumerable<DTCHistory> dataSource, long dtcItemID)
        {
            return dataSource.Any(i => i.DTCItemID == dtcItemID);
        }

        /// <summary>
        /// calculationItemID is compared with lifted nullable equality. Passing null matches only
        /// rows in the group whose CalculationItemID is null; passing 5 matches only rows holding
        /// 5.
        /// </summary>
        public static bool FilterExLinkedFromFAItemID(this IEnumerable<DTCOpeningBalance> dataSource, int calculationGroupID,
            long? calculationItemID)
        {
            return dataSource.Any(s => s.CalculationGroupID == calculationGroupID &&
                s.CalculationItemID == calculationItemID);
        }

        /// <summary>
        /// Ignores any particular item and asks whether the group has at least one row with a
        /// non-null CalculationItemID. A group holding only null-item rows gives false.
        /// </summary>
        public static bool FilterFullExLinkedFromFAItemID(this IEnumerable<DTCOpeningBalance> dataSource,
            int calculationGroupID)
        {
            return dataSource.Any(i => i.CalculationGroupID == calculationGroupID && i.CalculationItemID != null);
        }

        /// <summary>
        /// Plain key lookup on GLRItemID; true when any item carries the key.
        /// </summary>
        public static bool FilterFullGLRItemID(this IEnumerable<GLRItem> dataSource, long glrItemID)
        {
            return dataSource.Any(i => i.GLRItemID == glrItemID);
        }

        /// <summary>
        /// Only the debit side is examined. A journal whose CRItemID equals the key but whose
        /// DRItemID differs is not counted.
        /// </summary>
        public static bool FilterFullGLRItemIDFromDebit(this IEnumerable<GLRJournal> dataSource, long glrItemID)
        {
            return dataSource.Any(i => i.DRItemID == glrItemID);
        }

        /// <summary>
        /// Either side counts. A journal with DRItemID 7 and CRItemID 9 makes this true for both 7
        /// and 9, while the debit-only check above is true only for 7.
        /// </summary>
        public static bool FilterFullGLRItemIDFromDebitAndCredit(this IEnumerable<GLRJournal> dataSource, long glrItemID)
        {
            return dataSource.Any(i => i.DRItemID == glrItemID || i.CRItemID == glrItemID);
        }

        /// <summary>
        /// Same key test as the GLRItem lookup, applied to mapping rows.
        /// </summary>
        public static bool FilterFullGLRItemIDFromMapping(this IEnumerable<GLRMapping> dataSource, long glrItemID)
        {
            return dataSource.Any(i => i.GLRItemID == glrItemID);
        }

        /// <summary>
        /// Matches only rows of the group whose CalculationItemID is null. Rows with an item id
        /// never satisfy it, even in the right group.
        /// </summary>
        public static bool FilterHeaderCalcDocumentItemsByCalcGroupID(this IEnumerable<CalcDocumentItem> dataSource,
            int calculationGroupID)
        {
            return dataSource.Any(c => c.CalculationGroupID == calculationGroupID && c.CalculationItemID == null);
        }

        /// <summary>
        /// True when any header carries the given TaxPeriodID.
        /// </summary>
        public static bool FilterByTaxPeriodID(this IEnumerable<CTLHeader> dataSource, int taxPeriodID)
        {
            return dataSource.Any(c => c.TaxPeriodID == taxPeriodID);
        }

        /// <summary>
        /// Compares the itlItemID argument directly against each item's CTLItemID.
        /// </summary>
        public static bool FilterExLinkedFromFACTLItemID(this IEnumerable<CTLItem> dataSource, long itlItemID)
        {
            return dataSource.Any(i => i.CTLItemID == itlItemID);
        }

        /// <summary>
        /// All three conditions must hold on the same row. A null-item row for the group in a
        /// different tax year does not count.
        /// </summary>
        public static bool FilterHeaderItemByCalcGroupID(this IEnumerable<CTLItem> dataSource, int calculationGroupID,
            int taxYearID)
        {
            return dataSource.Any(i =>
                i.CalculationGroupID == calculationGroupID && i.TaxYearID == taxYearID &&
                i.CalculationItemID == null);
        }

        /// <summary>
        /// Adds the tax year to the group and item match. Passing null for calculationItemID makes
        /// this equivalent to FilterHeaderItemByCalcGroupID with the same group and year.
        /// </summary>
        public static bool FilterItemByCalculationItemID(this IEnumerable<CTLItem> dataSource, int calculationGroupID,
            int taxYearID,
            long? calculationItemID)
        {
            return dataSource.Any(i =>
                i.CalculationGroupID == calculationGroupID && i.TaxYearID == taxYearID &&
                i.CalculationItemID == calculationItemID);
        }

        /// <summary>
        /// Group and item only, with no tax-year condition, so a matching row in any tax year makes
        /// it true.
        /// </summary>
        public static bool FilterByCalculationItemID(this IEnumerable<CTLItem> dataSource, int calculationGroupID,
            long? calculationItemID)
        {
            return dataSource.Any(i =>
                i.CalculationGroupID == calculationGroupID && i.CalculationItemID == calculationItemID);
        }

        /// <summary>
        /// Applies the same predicate as FilterByCalculationItemID above: group plus nullable item,
        /// regardless of tax year.
        /// </summary>
        public static bool FilterFullCTLItemFromFA(this IEnumerable<CTLItem> dataSource, int calculationGroupID,
            long? calculationItemID)
        {
            return dataSource.Any(i =>
                i.CalculationGroupID == calculationGroupID && i.CalculationItemID == calculationItemID);
        }

        /// <summary>
        /// Works on pairs, and the test reads only the CTLItem half of each pair. It is true when
        /// some pair's item belongs to the group with a null CalculationItemID.
        /// </summary>
        public static bool FilterFullCTLItemFromFA(this IEnumerable<(CTLItem CTLItem, TaxYear TaxYear)> dataSource,
            int calculationGroupID)
        {
            return dataSource.Any(a =>
                a.CTLItem.CalculationGroupID == calculationGroupID && a.CTLItem.CalculationItemID == null);
        }

        /// <summary>
        /// calculationItemID is a non-nullable long here, so a row with a null CalculationItemID
        /// can never equal it. Null-item rows are found only by the two-argument overload.
        /// </summary>
        public static bool FilterFullCTLItemFromFA(this IEnumerable<(CTLItem CTLItem, TaxYear TaxYear)> dataSource,
            int calculationGroupID, long calculationItemID)
        {
            return dataSource.Any(a =>
                a.CTLItem.CalculationGroupID == calculationGroupID && a.CTLItem.CalculationItemID == calculationItemID);
        }

        /// <summary>
        /// Group plus nullable item on calculation document items. A null argument finds the
        /// group's null-item rows, as FilterHeaderCalcDocumentItemsByCalcGroupID does.
        /// </summary>
        public static bool FilterFullCalcDocItemFromFA(this IEnumerable<CalcDocumentItem> dataSource,
            int calculationGroupID,
            long? calculationItemID)
        {
            return dataSource.Any(c =>
                c.CalculationGroupID == calculationGroupID && c.CalculationItemID == calculationItemID);
        }

        /// <summary>
        /// Key lookup on ProvRTCGlobalValueID.
        /// </summary>
        public static bool FilterByProvRTCGlobalValueID(this IEnumerable<ProvRTCGlobalValue> dataSource,
            int provRTCGlobalValueID)
        {
            return dataSource.Any(ph => ph.ProvRTCGlobalValueID == provRTCGlobalValueID);
        }

        /// <summary>
        /// True when any review comment belongs to the given TRYearID.
        /// </summary>
        public static bool FilterByTrYearID(this IEnumerable<TRReviewComment> dataSource, int trYearID)
        {
            return dataSource.Any(c => c.TRYearID == trYearID);
        }

        /// <summary>
        /// Matches on CalculationTypeID alone; group and item are not considered.
        /// </summary>
        public static bool FilterByTaxReviewCalculationTypeID(this IEnumerable<TRReviewComment> dataSource,
            int calculationTypeID)
        {
            return dataSource.Any(c => c.CalculationTypeID == calculationTypeID);
        }

        /// <summary>
        /// Looks for a review comment attached to the group itself, meaning a null
        /// CalculationItemID.
        /// </summary>
        public static bool FilterHeaderCommentByCalcGroupID(this IEnumerable<TRReviewComment> dataSource,
            int calculationGroupID)
        {
            return dataSource.Any(c => c.CalculationGroupID == calculationGroupID && c.CalculationItemID == null);
        }

        /// <summary>
        /// Group plus nullable item. Null finds the same rows as FilterHeaderCommentByCalcGroupID,
        /// and a value finds only that item's comments.
        /// </summary>
        public static bool FilterByAdjustmentCalculationItemID(this IEnumerable<TRReviewComment> dataSource,
            int calculationGroupID, long? calculationItemID)
        {
            return dataSource.Any(c =>
                c.CalculationGroupID == calculationGroupID && c.CalculationItemID == calculationItemID);
        }

        /// <summary>
        /// The TRComment overloads repeat the TRReviewComment predicates field for field. This one
        /// matches on CalculationTypeID only.
        /// </summary>
        public static bool FilterByTaxReviewCalculationTypeID(this IEnumerable<TRComment> dataSource,
            int calculationTypeID)
        {
            return dataSource.Any(c => c.CalculationTypeID == calculationTypeID);
        }

        /// <summary>
        /// Null-item rows of the group, as in the TRReviewComment version.
        /// </summary>
        public static bool FilterHeaderCommentByCalcGroupID(this IEnumerable<TRComment> dataSource,
            int calculationGroupID)
        {
            return dataSource.Any(c => c.CalculationGroupID == calculationGroupID && c.CalculationItemID == null);
        }

        /// <summary>
        /// Group plus nullable item for TRComment, with null behaving like the header check above.
        /// </summary>
        public static bool FilterByAdjustmentCalculationItemID(this IEnumerable<TRComment> dataSource,
            int calculationGroupID,
            long? calculationItemID)
        {
            return dataSource.Any(c =>
                c.CalculationGroupID == calculationGroupID && c.CalculationItemID == calculationItemID);
        }

        /// <summary>
        /// Type-only existence test on documents.
        /// </summary>
        public static bool FilterByTaxReviewCalculationTypeID(this IEnumerable<TRDocument> dataSource,
            int calculationTypeID)
        {
            return dataSource.Any(c => c.CalculationTypeID == calculationTypeID);
        }

        /// <summary>
        /// Key lookup on TRDocumentID.
        /// </summary>
        public static bool FilterByTaxReviewDocumentID(this IEnumerable<TRDocument> dataSource, long trDocumentID)
        {
            return dataSource.Any(c => c.TRDocumentID == trDocumentID);
        }

        /// <summary>
        /// Deferred: nothing is evaluated until the result is enumerated. The prefix match ignores
        /// case using invariant culture rules. Enumeration throws if an element's ItemType is null.
        /// </summary>
        public static IEnumerable<ExcelMeta> FilterByItemTypeStartsWith(this IEnumerable<ExcelMeta> dataSource,
            string searchType)
        {
            return dataSource.Where(s => s.ItemType.StartsWith(searchType, StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// Type-only existence test on document items.
        /// </summary>
        public static bool FilterByTaxReviewCalculationTypeID(this IEnumerable<TRDocumentItem> dataSource,
            int calculationTypeID)
        {
            return dataSource.Any(c => c.CalculationTypeID == calculationTypeID);
        }

        /// <summary>
        /// The calcDocumentID argument is compared against each item's TRDocumentID field.
        /// </summary>
        public static bool FilterByCalcDocumentID(this IEnumerable<TRDocumentItem> dataSource, long calcDocumentID)
        {
            return dataSource.Any(c => c.TRDocumentID == calcDocumentID);
        }

        /// <summary>
        /// Null-item rows of the group among document items.
        /// </summary>
        public static bool FilterHeaderDocItemByCalcGroupID(this IEnumerable<TRDocumentItem> dataSource,
            int calculationGroupID)
        {
            return dataSource.Any(c => c.CalculationGroupID == calculationGroupID && c.CalculationItemID == null);
        }

        /// <summary>
        /// Group plus nullable item for document items. Passing null reduces it to the header check
        /// above.
        /// </summary>
        public static bool FilterByAdjustmentCalculationItemID(this IEnumerable<TRDocumentItem> dataSource,
            int calculationGroupID,
            long? calculationItemID)
        {
            return dataSource.Any(c =>
                c.CalculationGroupID == calculationGroupID && c.CalculationItemID == calculationItemID);
        }

        /// <summary>
        /// Compares the argument with the entity's Id property.
        /// </summary>
        public static bool FilterByHeaderId(this IEnumerable<CalcHeader> dataSource, int calcHeaderID)
        {
            return dataSource.Any(c => c.Id == calcHeaderID);
        }

        /// <summary>
        /// Matches on TaxPeriodId, the differently cased property of CalcHeader.
        /// </summary>
        public static bool FilterByTaxPeriodId(this IEnumerable<CalcHeader> dataSource, int taxPeriodID)
        {
            return dataSource.Any(c => c.TaxPeriodId == taxPeriodID);
        }

        /// <summary>
        /// True when any merged report row sits on the given WorksheetRow.
        /// </summary>
        public static bool FilterByWorksheetRow(this IEnumerable<MergedReport> dataSource, int worksheetRow)
        {
            return dataSource.Any(c => c.WorksheetRow == worksheetRow);
        }

        /// <summary>
        /// Deferred, case-insensitive prefix filter, the WorksheetMapping twin of the ExcelMeta
        /// version. A null ItemType throws during enumeration.
        /// </summary>
        public static IEnumerable<WorksheetMapping> FilterByItemTypeStartsWith(
            this IEnumerable<WorksheetMapping> dataSource,
            string typeTag)
        {
            return dataSource.Where(c =>
                c.ItemType.StartsWith(typeTag, StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// True when any mapping occupies the given WorksheetRow.
        /// </summary>
        public static bool FilterByWorksheetRow(this IEnumerable<WorksheetMapping> dataSource, int row)
        {
            return dataSource.Any(c => c.WorksheetRow == row);
        }

        /// <summary>
        /// Uses string ==, which is an exact, case-sensitive match. A tag that passes the
        /// case-insensitive prefix filter above can still fail here if its casing or length
        /// differs.
        /// </summary>
        public static bool FilterByItemTypeAndItemID(this IEnumerable<WorksheetMapping> dataSource, string searchTag,
            long itemID)
        {
            return dataSource.Any(c => c.ItemType == searchTag && c.ItemID == itemID);
        }

        /// <summary>
        /// Exact, case-sensitive ItemType match with no id condition.
        /// </summary>
        public static bool FilterByExcelMetaItemType(this IEnumerable<ExcelMeta> dataSource, string searchType)
        {
            return dataSource.Any(s => s.ItemType == searchType);
        }

        /// <summary>
        /// Key lookup on CompanyID.
        /// </summary>
        public static bool FilterByCompanyID(this IEnumerable<Company> dataSource, int companyID)
        {
            return dataSource.Any(c => c.CompanyID == companyID);
        }

        /// <summary>
        /// Evaluated eagerly into a new list; an empty list means no match. Rows must belong to the
        /// company and have ChangeLC set. A null StartDate always qualifies. Otherwise only the
        /// date parts are compared, so a StartDate later in the same day than startDate still
        /// qualifies.
        /// </summary>
        public static List<CompanyCurrency> FilterByCompanyChangeLC(this IEnumerable<CompanyCurrency> dataSource,
            int companyID, DateTime startDate)
        {
            return dataSource.Where(c => c.CompanyID == companyID && c.ChangeLC &&
                                         (c.StartDate == null || c.StartDate.Value.Date <= startDate.Date)).ToList();
        }

        /// <summary>
        /// Same rules as FilterByCompanyChangeLC, but it requires the ChangeFC flag instead of
        /// ChangeLC.
        /// </summary>
        public static List<CompanyCurrency> FilterByCompanyChangeFC(this IEnumerable<CompanyCurrency> dataSource,
            int companyID, DateTime startDate)
        {
            return dataSource.Where(c => c.CompanyID == companyID && c.ChangeFC &&
                                         (c.StartDate == null || c.StartDate.Value.Date <= startDate.Date)).ToList();
        }

        /// <summary>
        /// The provCTCItemID argument is compared against each row's ProvCTCLineModeID.
        /// </summary>
        public static bool FilterByProvCTCItemID(this IEnumerable<ProvCTCLineMode> dataSource, long provCTCItemID)
        {
            return dataSource.Any(c => c.ProvCTCLineModeID == provCTCItemID);
        }

        /// <summary>
        /// Matches on estimation type alone, across all groups and items.
        /// </summary>
        public static bool FilterByProvEstimationTypeID(this IEnumerable<ProvCTCLineMode> dataSource,
            int provEstimationTypeID)
        {
            return dataSource.Any(c => c.ProvEstimationTypeID == provEstimationTypeID);
        }

        /// <summary>
        /// Null-item rows of the group, whatever their estimation type.
        /// </summary>
        public static bool FilterHeaderProvCTCLMByCalcGroupID(this IEnumerable<ProvCTCLineMode> dataSource,
            int calculationGroupID)
        {
            return dataSource.Any(c => c.CalculationGroupID == calculationGroupID && c.CalculationItemID == null);
        }

        /// <summary>
        /// Narrows the header check above to one estimation type. All three conditions must hold on
        /// the same row.
        /// </summary>
        public static bool FilterByProvEstimationTypeID(this IEnumerable<ProvCTCLineMode> dataSource,
            int provEstimationTypeID,
            int calculationGroupID)
        {
            return dataSource.Any(c =>
                c.ProvEstimationTypeID == provEstimationTypeID && c.CalculationGroupID == calculationGroupID &&
                c.CalculationItemID == null);
        }

        /// <summary>
        /// Matches the item id in any calculation group.
        /// </summary>
        public static bool FilterFullCTCLMCalcItem(this IEnumerable<ProvCTCLineMode> dataSource, long calculationItemID)
        {
            return dataSource.Any(c => c.CalculationItemID == calculationItemID);
        }

        /// <summary>
        /// Item id plus estimation type, again without a group condition.
        /// </summary>
        public static bool FilterFullCTCLMCalcItem(this IEnumerable<ProvCTCLineMode> dataSource,
            int provEstimationTypeID,
            long calculationItemID)
        {
            return dataSource.Any(c =>
                c.ProvEstimationTypeID == provEstimationTypeID && c.CalculationItemID == calculationItemID);
        }

        /// <summary>
        /// True when the group has any row carrying a non-null CalculationItemID.
        /// </summary>
        public static bool FilterFullProvCTCLMByCalcGroupID(this IEnumerable<ProvCTCLineMode> dataSource,
            int calculationGroupID)
        {
            return dataSource.Any(c => c.CalculationGroupID == calculationGroupID && c.CalculationItemID != null);
        }

        /// <summary>
        /// Exact, case-sensitive type plus item id; the boolean form of FilterByItemTypeAndItemID
        /// for ExcelMeta further down.
        /// </summary>
        public static bool FilterExCalcItem(this IEnumerable<ExcelMeta> dataSource, string searchType, long itemID)
        {
            return dataSource.Any(s => s.ItemType == searchType && s.ItemID == itemID);
        }

        #region Method RC

        /// <summary>
        /// Key lookup on ProvCTCItemID.
        /// </summary>
        public static bool FilterByProvCTCItemID(this IEnumerable<ProvCTCItem> dataSource, long provCTCItemID)
        {
            return dataSource.Any(c => c.ProvCTCItemID == provCTCItemID);
        }

        /// <summary>
        /// Estimation-type-only existence test over ProvCTCItem rows.
        /// </summary>
        public static bool FilterByProvEstimationTypeID(this IEnumerable<ProvCTCItem> dataSource,
            int provEstimationTypeID)
        {
            return dataSource.Any(c => c.ProvEstimationTypeID == provEstimationTypeID);
        }

        /// <summary>
        /// Matches any row for the company, at any level of group, item or category.
        /// </summary>
        public static bool FilterByCompanyID(this IEnumerable<ProvCTCItem> dataSource, int companyID)
        {
            return dataSource.Any(c => c.CompanyID == companyID);
        }

        /// <summary>
        /// Requires CalculationItemID, CompanyID and CompanyIncomeCategoryID all to be null. Rows
        /// tied to any company or category never match.
        /// </summary>
        public static bool FilterHeaderCTCItemByCalcGroupID(this IEnumerable<ProvCTCItem> dataSource,
            int calculationGroupID)
        {
            return dataSource.Any(c => c.CalculationGroupID == calculationGroupID && c.CalculationItemID == null
                                                                                  && c.CompanyID == null &&
                                                                                  c.CompanyIncomeCategoryID == null);
        }

        /// <summary>
        /// companyID is a plain int, so rows whose CompanyID is null cannot equal it. This picks
        /// the company's row for the group with no item and no category.
        /// </summary>
        public static bool FilterHeaderCTCItemByCalcGroupID(this IEnumerable<ProvCTCItem> dataSource,
            int calculationGroupID, int companyID)
        {
            return dataSource.Any(c => c.CalculationGroupID == calculationGroupID && c.CalculationItemID == null
                                                                                  && c.CompanyID == companyID &&
                                                                                  c.CompanyIncomeCategoryID == null);
        }

        /// <summary>
        /// Same as the previous check, except the row must carry some CompanyIncomeCategoryID,
        /// whichever one it is.
        /// </summary>
        public static bool FilterIncomeCheckItemByCalcGroupID(this IEnumerable<ProvCTCItem> dataSource,
            int calculationGroupID, int companyID)
        {
            return dataSource.Any(c => c.CalculationGroupID == calculationGroupID && c.CalculationItemID == null
                                                                                  && c.CompanyID == companyID &&
                                                                                  c.CompanyIncomeCategoryID != null);
        }

        /// <summary>
        /// The category is compared with lifted equality. Passing null gives the same result as
        /// FilterHeaderCTCItemByCalcGroupID with the same group and company, and passing 3 requires
        /// category 3.
        /// </summary>
        public static bool FilterIncomeCheckItemByCalcGroupID(this IEnumerable<ProvCTCItem> dataSource,
            int calculationGroupID, int companyID, int? companyIncomeCategoryID)
        {
            return dataSource.Any(c => c.CalculationGroupID == calculationGroupID && c.CalculationItemID == null
                                                                                  && c.CompanyID == companyID &&
                                                                                  c.CompanyIncomeCategoryID ==
                                                                                  companyIncomeCategoryID);
        }

        /// <summary>
        /// Requires a non-null CalculationItemID, the given company and no category. It is true
        /// when the company has any item-level row in the group.
        /// </summary>
        public static bool FilterCTCItemByCalcGroupID(this IEnumerable<ProvCTCItem> dataSource, int calculationGroupID,
            int companyID)
        {
            return dataSource.Any(c => c.CalculationGroupID == calculationGroupID && c.CalculationItemID != null
                                                                                  && c.CompanyID == companyID &&
                                                                                  c.CompanyIncomeCategoryID == null);
        }

        /// <summary>
        /// Item-level rows for the company with a specific nullable category. A null category makes
        /// it equivalent to FilterCTCItemByCalcGroupID.
        /// </summary>
        public static bool FilterIncomeCheckCTCItemByCalcGroupID(this IEnumerable<ProvCTCItem> dataSource,
            int calculationGroupID, int companyID, int? companyIncomeCategoryID)
        {
            return dataSource.Any(c => c.CalculationGroupID == calculationGroupID && c.CalculationItemID != null
                                                                                  && c.CompanyID == companyID &&
                                                                                  c.CompanyIncomeCategoryID ==
                                                                                  companyIncomeCategoryID);
        }

        /// <summary>
        /// Group plus nullable item, restricted to rows with no company and no category.
        /// </summary>
        public static bool FilterProvCTCItemByCalculationItemID(this IEnumerable<ProvCTCItem> dataSource,
            int calculationGroupID,
            long? calculationItemID)
        {
            return dataSource.Any(c =>
                c.CalculationGroupID == calculationGroupID && c.CalculationItemID == calculationItemID
                                                          && c.CompanyID == null && c.CompanyIncomeCategoryID == null);
        }

        /// <summary>
        /// Same as the previous check, but for one company's rows, still with no category.
        /// </summary>
        public static bool FilterProvCTCItemByCalculationItemID(this IEnumerable<ProvCTCItem> dataSource,
            int calculationGroupID,
            long? calculationItemID, int companyID)
        {
            return dataSource.Any(c => c.CalculationGroupID == calculationGroupID &&
                                      c.CalculationItemID == calculationItemID && c.CompanyID == companyID &&
                                      c.CompanyIncomeCategoryID == null);
        }

        /// <summary>
        /// Requires some non-null category, making it the category-bearing counterpart of the
        /// previous overload.
        /// </summary>
        public static bool FilterProvCTCICheckItemByCalcItem(this IEnumerable<ProvCTCItem> dataSource,
            int calculationGroupID, long? calculationItemID, int companyID)
        {
            return dataSource.Any(c => c.CalculationGroupID == calculationGroupID &&
                                      c.CalculationItemID == calculationItemID && c.CompanyID == companyID &&
                                      c.CompanyIncomeCategoryID != null);
        }

        /// <summary>
        /// All four keys are matched. Null for calculationItemID or companyIncomeCategoryID selects
        /// rows where that column is null.
        /// </summary>
        public static bool FilterProvCTCItemByCalculationItemID(this IEnumerable<ProvCTCItem> dataSource,
            int calculationGroupID,
            long? calculationItemID, int companyID, int? companyIncomeCategoryID)
        {
            return dataSource.Any(c => c.CalculationGroupID == calculationGroupID &&
                                      c.CalculationItemID == calculationItemID && c.CompanyID == companyID &&
                                      c.CompanyIncomeCategoryID == companyIncomeCategoryID);
        }

        // full
        public static bool FilterFullCTCItemByCalcGroupID(this IEnumerable<ProvCTCItem> dataSource,
            int calculationGroupID)
        {
            // Ignores company and category, so any null-item row in the group matches, including
            // company- and category-level ones.
            return dataSource.Any(c => c.CalculationGroupID == calculationGroupID && c.CalculationItemID == null);
        }

        /// <summary>
        /// Group plus nullable item with company and category ignored.
        /// </summary>
        public static bool FilterFullCTCItemByCalcGroupID(this IEnumerable<ProvCTCItem> dataSource, int calculationGroupID,
            long? calculationItemID)
        {
            return dataSource.Any(c =>
                c.CalculationGroupID == calculationGroupID && c.CalculationItemID == calculationItemID);
        }

        /// <summary>
        ///     Filter CTC Item by Company
        /// </summary>
        /// <param name="dataSource"></param>
        /// <param name="calculationGroupID"></param>
        /// <returns></returns>
        public static bool FilterCTCCompanyByCalcGroupID(this IEnumerable<ProvCTCItem> dataSource,
            int calculationGroupID)
        {
            // Any company qualifies as long as one is set, with no item and no category.
            return dataSource.Any(c => c.CalculationGroupID == calculationGroupID && c.CalculationItemID == null &&
                                      c.CompanyID != null && c.CompanyIncomeCategoryID == null);
        }

        /// <summary>
        ///     Filter CTC Item by Income Category
        /// </summary>
        /// <param name="dataSource"></param>
        /// <param name="calculationGroupID"></param>
        /// <returns></returns>
        public static bool FilterCTCByIncomeCatByCalcGroupID(this IEnumerable<ProvCTCItem> dataSource,
            int calculationGroupID)
        {
            // Needs both a company and a category set on a null-item row of the group.
            return dataSource.Any(c => c.CalculationGroupID == calculationGroupID && c.CalculationItemID == null &&
                                      c.CompanyID != null && c.CompanyIncomeCategoryID != null);
        }

        /// <summary>
        /// Pins the company. A row for another company in the same group does not count.
        /// </summary>
        public static bool FilterCTCCompanyByCalcGroupID(this IEnumerable<ProvCTCItem> dataSource, int calculationGroupID,
            int companyID)
        {
            return dataSource.Any(c => c.CalculationGroupID == calculationGroupID && c.CalculationItemID == null &&
                                      c.CompanyID == companyID && c.CompanyIncomeCategoryID == null);
        }

        /// <summary>
        ///     Filter CTC Item by Income Category
        /// </summary>
        /// <param name="dataSource"></param>
        /// <param name="calculationGroupID"></param>
        /// <returns></returns>
        public static bool FilterCTCByIncomeCatByCalcGroupID(this IEnumerable<ProvCTCItem> dataSource,
            int calculationGroupID,
            int companyID)
        {
            // Pins the company and requires some category on a null-item row.
            return dataSource.Any(c => c.CalculationGroupID == calculationGroupID && c.CalculationItemID == null &&
                                      c.CompanyID == companyID && c.CompanyIncomeCategoryID != null);
        }

        /// <summary>
        /// The predicate is identical to the three-key FilterProvCTCItemByCalculationItemID
        /// overload.
        /// </summary>
        public static bool FilterFullCTCItemByCalculationItemID(this IEnumerable<ProvCTCItem> dataSource,
            int calculationGroupID,
            long? calculationItemID, int companyID)
        {
            return dataSource.Any(c =>
                c.CalculationGroupID == calculationGroupID && c.CalculationItemID == calculationItemID
                                                          && c.CompanyID == companyID &&
                                                          c.CompanyIncomeCategoryID == null);
        }

        /// <summary>
        /// The predicate is identical to the four-key FilterProvCTCItemByCalculationItemID
        /// overload.
        /// </summary>
        public static bool FilterFullCTCItemByCalculationItemID(this IEnumerable<ProvCTCItem> dataSource,
            int calculationGroupID,
            long? calculationItemID, int companyID, int? companyIncomeCategoryID)
        {
            return dataSource.Any(c =>
                c.CalculationGroupID == calculationGroupID && c.CalculationItemID == calculationItemID
                                                          && c.CompanyID == companyID &&
                                                          c.CompanyIncomeCategoryID == companyIncomeCategoryID);
        }

        /// <summary>
        /// The predicate is identical to the two-key FilterFullCTCItemByCalcGroupID overload.
        /// </summary>
        public static bool FilterFullCTCItemByCalculationItemID(this IEnumerable<ProvCTCItem> dataSource,
            int calculationGroupID,
            long? calculationItemID)
        {
            return dataSource.Any(c =>
                c.CalculationGroupID == calculationGroupID && c.CalculationItemID == calculationItemID);
        }

        /// <summary>
        /// Returns the matching rows lazily rather than a boolean. The exact type and id test is
        /// the one FilterExCalcItem applies.
        /// </summary>
        public static IEnumerable<ExcelMeta> FilterByItemTypeAndItemID(this IEnumerable<ExcelMeta> dataSource,
            string searchType, long itemID)
        {
            return dataSource.Where(s => s.ItemType == searchType && s.ItemID == itemID);
        }

        /// <summary>
        /// Key lookup on the Guid ExcelMetaID.
        /// </summary>
        public static bool FilterExcelMetaByID(this IEnumerable<ExcelMeta> dataSource, Guid excelMetaID)
        {
            return dataSource.Any(s => s.ExcelMetaID == excelMetaID);
        }

        /// <summary>
        /// Unlike the overloads taking an int companyID, companyID here is nullable. Passing null
        /// matches rows with no company, so one method covers both company-less and company rows,
        /// always with a null category.
        /// </summary>
        public static bool CheckFullCTCItemByCalculationItem(this IEnumerable<ProvCTCItem> dataSource,
            int calculationGroupID, long? calculationItemID, int? companyID)
        {
            return dataSource.Any(c =>
                c.CalculationGroupID == calculationGroupID && c.CalculationItemID == calculationItemID &&
                c.CompanyID == companyID && c.CompanyIncomeCategoryID == null);
        }

        #endregion
    }
}
