using System;
using System.Collections.Generic;
using System.Linq;
using RenveFen.Framework.Model.Entities;


namespace RenveFen.Framework.Model
{
    public static partial class EnumerableFilter
    {
        /// <summary>
        /// Filters out the item based on the provided ExcelMeta ID
        /// </summary>
        /// <param name="items"></param>
        /// <param name="excelMetaID"></param>
        /// <returns></returns>
        public static ExcelMeta FilterItem(this IEnumerable<ExcelMeta> items, Guid excelMetaID)
        {
            // Unlike the CTLOBItem lookups, this returns null when no record has the ID, and
            // throws if the ID appears more than once.
            return items.Where(delegate (ExcelMeta x) { return x.ExcelMetaID == excelMetaID; }).SingleOrDefault();
        }

        /// <summary>
        /// Filters out all the Files that belong to an Item
        /// </summary>
        /// <param name="items"></param>
        /// <param name="itemID"></param>
        /// <returns></returns>
        public static List<ExcelMeta> FilterByItem(this IEnumerable<ExcelMeta> items, long itemID)
        {
            // Materialised with ToList so the result is a snapshot; later changes to the source
            // are not reflected. Empty when the item has no records.
            return items.Where(delegate (ExcelMeta x) { return x.ItemID == itemID; }).ToList();
        }

        /// <summary>
        /// Filters out the item based on the provided itlobItemID
        /// </summary>
        /// <param name="items"></param>
        /// <param name="itlobItemID"></param>
        /// <returns></returns>
        public static CTLOBItem FilterItem(this IEnumerable<CTLOBItem> items, long itlobItemID)
        {
            // Never returns null: no match yields a fresh CTLOBItem with default field values, so
            // callers cannot tell "not found" from a real entry by a null check. SingleOrDefault
            // throws InvalidOperationException if two entries share the ITLOBItemID.
            return items.Where(delegate (CTLOBItem x) { return x.CTLOBItemID == itlobItemID; }).SingleOrDefault() ?? new CTLOBItem();
        }

        /// <summary>
        /// Filters out the items based on the provided groupID and Tax Year
        /// </summary>
        /// <param name="items"></param>
        /// <param name="calculationGroupID"></param>
        /// <param name="taxYearID"></param>
        /// <returns></returns>
        public static CTLOBItem FilterByGroupAndTaxYear(this IEnumerable<CTLOBItem> items, int calculationGroupID, int taxYearID)
        {
            // Group and tax year must identify at most one entry; a second match throws rather
            // than picking one. An empty result becomes a default CTLOBItem, not null.
            return items.Where(delegate (CTLOBItem x) { return x.CalculationGroupID == calculationGroupID && x.TaxYearID == taxYearID; }).SingleOrDefault() ?? new CTLOBItem();

        }

        /// <summary>
        /// Filters out the items based on the provided groupID, Tax Year and CalculationItemID
        /// </summary>
        /// <param name="items"></param>
        /// <param name="calculationGroupID"></param>
        /// <param name="taxYearID"></param>
        /// <param name="calculationItemID"></param>
        /// <returns></returns>
        public static CTLOBItem FilterByGroupTaxYearAndCalculationItem(this IEnumerable<CTLOBItem> items, int calculationGroupID, int taxYearID, long? calculationItemID)
        {
            // The nullable comparison means a null calculationItemID matches only entries whose
            // CalculationItemID is also null, never every entry. Duplicates throw; no match yields
            // a default CTLOBItem.
            return items.Where(delegate (CTLOBItem x) { return x.CalculationGroupID == calculationGroupID && x.TaxYearID == taxYearID && x.CalculationItemID == calculationItemID; }).SingleOrDefault() ?? new CTLOBItem();

        }

        /// <summary>
        /// Filters out the items based on the provided groupID, Tax Year and CalculationItemID
        /// </summary>
        /// <param name="items"></param>
        /// <param name="calculationGroupID"></param>
        /// <param name="taxYearID"></param>
        /// <param name="calculationItemID"></param>
        /// <returns></returns>
        public static List<CTLOBItem> FilterAllByGroupTaxYearAndCalculationItem(this IEnumerable<CTLOBItem> items, int calculationGroupID, int taxYearID, long? calculationItemID)
        {
            // Returns an empty list, not null, when nothing matches; null calculationItemID
            // selects only entries with a null CalculationItemID.
            return items.Where(delegate (CTLOBItem x) { return x.CalculationGroupID == calculationGroupID && x.TaxYearID == taxYearID && x.CalculationItemID == calculationItemID; }).ToList();

        }

        /// <summary>
        /// Filters out the item based on the provided groupID, Tax Year and CalculationItemID
        /// </summary>
        /// <param name="items"></param>
        /// <param name="calculationGroupID"></param>
        /// <param name="taxYearID"></param>
        /// <param name="calculationItemID"></param>
        /// <returns></returns>
        public static CTLOBItem FilterFirstByGroupTaxYearAndCalculationItem(this IEnumerable<CTLOBItem> items, int calculationGroupID, int taxYearID, long? calculationItemID)
        {
            // Same match rule as the single lookup, but duplicates are tolerated: the first in
            // enumeration order wins, so the result depends on the source ordering.
            return items.Where(delegate (CTLOBItem x) { return x.CalculationGroupID == calculationGroupID && x.TaxYearID == taxYearID && x.CalculationItemID == calculationItemID; }).FirstOrDefault() ?? new CTLOBItem();

        }

        /// <summary>
        /// Sums the values of the items matching the provided groupID and CalculationItemID
        /// </summary>
        /// <param name="items"></param>
        /// <param name="calculationGroupID"></param>
        /// <param name="calculationItemID"></param>
        /// <returns></returns>
        public static decimal FilterCTLOBItemTotal(this IEnumerable<CTLOBItem> items, int calculationGroupID, long? calculationItemID)
        {

            // Tax year is not part of the filter, so entries for every year in the group are added
            // together. An empty match sums to 0.
            return items.Where(delegate (CTLOBItem x) { return x.CalculationGroupID == calculationGroupID && x.CalculationItemID == calculationItemID; }).Select(i =>
            {
                return i.Value;
            }).Sum();
        }

        /// <summary>
        /// Sums the foreign currency values of the items matching the provided groupID and CalculationItemID
        /// </summary>
        /// <param name="items"></param>
        /// <param name="calculationGroupID"></param>
        /// <param name="calculationItemID"></param>
        /// <returns></returns>
        public static decimal FilterFCCTLOBItemTotal(this IEnumerable<CTLOBItem> items, int calculationGroupID, long? calculationItemID)
        {

            // Same filter as the local-currency total, including all tax years; the result is 0
            // when nothing matches.
            return items.Where(delegate (CTLOBItem x) { return x.CalculationGroupID == calculationGroupID && x.CalculationItemID == calculationItemID; }).Select(i =>
            {
                return i.FCValue;
            }).Sum();
        }


        /// <summary>
        /// Sums the values of all the provided items
        /// </summary>
        /// <param name="items"></param>
        /// <returns></returns>
        public static decimal FilterClosingBalance(this IEnumerable<CTLOBItem> items)
        {

            // No filtering here: the caller must pass only the entries that make up the balance.
            // An empty sequence gives 0.
            return items.Select(i =>
            {
                return i.Value;
            }).Sum();
        }



        /// <summary>
        /// Sums the foreign currency values of all the provided items
        /// </summary>
        /// <param name="items"></param>
        /// <returns></returns>
        public static decimal FilterFCClosingBalance(this IEnumerable<CTLOBItem> items)
        {

            // Foreign currency counterpart of the closing balance; it sums whatever entries are
            // passed and gives 0 for none.
            return items.Select(i =>
            {
                return i.FCValue;
            }).Sum();
        }


    }
}
