/*
 * Extension methods that find rows of TRRTCItem by three keys: calculation group, calculation item
 * and company income category. A null item or category marks a total row or total column.
 * Single-row lookups end in SingleOrDefault, so no match yields a new TRRTCItem and more than one
 * match throws InvalidOperationException. List lookups apply Distinct and copy the result into a
 * new List. The methods share no state, and each one enumerates its input again.
 */
using RenveFen.Framework.Model.Entities;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using RenveFen.Utilities;
using RenveFen.Tracer.Serilog.Attributes;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Framework.Model
{
    public static partial class EnumerableFilter
    {
        public static TRRTCItem FilterItem(this IEnumerable<TRRTCItem> items, long rtcItemID)
        {
            // Matches only on CalculationItemID and ignores group and category, so the ID must be
            // unique across the whole sequence or SingleOrDefault throws.
            var result = items.Where(d =>
                               d.CalculationItemID == rtcItemID)
                          .SingleOrDefault() ?? new TRRTCItem();



            return result;
        }

        public static TRRTCItem FilterGroupLevelTotalItem(this IEnumerable<TRRTCItem> items, int calculationGroupID)
        {
            // The group's grand total is the row where both the item and the category are null.
            var result = items.Where(d =>
                                d.CalculationGroupID == calculationGroupID
                                && d.CalculationItemID == null
                                && d.CompanyIncomeCategoryID == null)
                        .SingleOrDefault() ?? new TRRTCItem();


            return result;

        }


        public static TRRTCItem FilterItemLevelTotalItem(this IEnumerable<TRRTCItem> items, int calculationGroupID, long? calculationItemID)
        {
            // The nullable comparison lets a null calculationItemID match rows whose item is null,
            // so passing null returns the same row as FilterGroupLevelTotalItem.
            var result = items.Where(d =>
                                d.CalculationGroupID == calculationGroupID
                                && d.CalculationItemID == calculationItemID
                                && d.CompanyIncomeCategoryID == null)
                        .SingleOrDefault() ?? new TRRTCItem();

            return result;
        }


        public static TRRTCItem FilterDetailItem(this IEnumerable<TRRTCItem> items, int calculationGroupID, long? calculationItemID, int? companyIncomeCategoryID)
        {
            // Every key is compared as given, so null arguments select total rows. For example,
            // (3, null, null) finds group 3's grand total.
            var result = items.Where(d =>
                                d.CalculationGroupID == calculationGroupID
                                && d.CalculationItemID == calculationItemID
                                && d.CompanyIncomeCategoryID == companyIncomeCategoryID)
                        .SingleOrDefault() ?? new TRRTCItem();

            return result;

        }


        public static List<TRRTCItem> FilterGroupLevelIncomeCategoryRowItems(this IEnumerable<TRRTCItem> items, int calculationGroupID)
        {
            // Returns the per-category cells of the group-level row, leaving out its total cell.
            // Distinct depends on TRRTCItem's equality.
            return items.Where(d =>
                        d.CalculationGroupID == calculationGroupID
                        && d.CalculationItemID == null
                        && d.CompanyIncomeCategoryID != null)
            .Distinct()
            .ToList();
        }

        public static TRRTCItem FilterGroupLevelIncomeCategoryItem(this IEnumerable<TRRTCItem> items, int calculationGroupID, int? companyIncomeCategoryID)
        {
            // A null companyIncomeCategoryID matches the group's grand-total row here.
            var result = items.Where(d =>
                                    d.CalculationGroupID == calculationGroupID
                                    && d.CalculationItemID == null
                                    && d.CompanyIncomeCategoryID == companyIncomeCategoryID)
                       .SingleOrDefault() ?? new TRRTCItem();

            return result;

        }

        public static List<TRRTCItem> FilterItemLevelIncomeCategoryRowItems(this IEnumerable<TRRTCItem> items, int calculationGroupID, long calculationItemID)
        {

            return
                items.Where(d =>
                            d.CalculationGroupID == calculationGroupID
                            && d.CalculationItemID == calculationItemID
                            && d.CompanyIncomeCategoryID != null)
                .Distinct()
                .ToList();
        }

        /// <summary>
        /// Keeps the item's total cell together with its category cells, because the category is
        /// not filtered.
        /// </summary>
        public static List<TRRTCItem> FilterItemLevelRow(this IEnumerable<TRRTCItem> items, int calculationGroupID, long? calculationItemID)
        {

            return
                items.Where(d =>
                            d.CalculationGroupID == calculationGroupID
                            && d.CalculationItemID == calculationItemID)
                .Distinct()
                .ToList();
        }



        public static List<TRRTCItem> FilterTotalColumnItems(this IEnumerable<TRRTCItem> items, int calculationGroupID)
        {
            // Collects the total column of every row in the group, group-level and item-level
            // alike.
            return items.Where(d =>
                        d.CalculationGroupID == calculationGroupID
                        && d.CompanyIncomeCategoryID == null)
            .Distinct()
            .ToList();

        }

        public static List<TRRTCItem> FilterIncomeCategoryColumnItems(this IEnumerable<TRRTCItem> items, int calculationGroupID, int? companyIncomeCategoryID)
        {
            return items.Where(d =>
                        d.CalculationGroupID == calculationGroupID
                        && (companyIncomeCategoryID == null || (companyIncomeCategoryID != null && d.CompanyIncomeCategoryID == companyIncomeCategoryID)))
            .Distinct()
            .ToList();
        }





        public static decimal FilterGroupLevelTotal(this IEnumerable<TRRTCItem> items, int calculationGroupID)
        {

            // Adds NewCalculationValue over every null-category row in the group, at group level
            // and at item level. Rows valued 10 and 5 give 15, and an empty match gives 0.
            var result = items.Where(d =>
                                d.CalculationGroupID == calculationGroupID
                                && d.CompanyIncomeCategoryID == null)
                        .Select(c => c.NewCalculationValue)
                        .Sum();

            return result;
        }






    }
}
