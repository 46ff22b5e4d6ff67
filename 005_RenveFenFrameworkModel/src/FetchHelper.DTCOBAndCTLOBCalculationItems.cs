/*
 * Three extension methods on the database context, each returning the calculation items referenced
 * by opening-balance rows. Each inner-joins CalculationItem to an opening-balance table on
 * CalculationItemID, filters the joined rows, drops duplicate items and sorts them. The query runs
 * in the database when ToList materializes it. The methods share no state and can be called in any
 * order.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using RenveFen.Framework.Model.Entities;

using RenveFen.Tracer;

namespace RenveFen.Framework.Model
{
    public static partial class FetchHelper
    {
        public static List<CalculationItem> SelectCalculationItemsDTCOBByTaxYear(this IRenveFenDbContext db, int taxYearID)
        {
            DbSet<CalculationItem> calculationItemSet = db.CalculationItem;
            DbSet<DTCOpeningBalance> dtcobSet = db.DTCOpeningBalance;

            // The inner join gives one row per matching opening balance, so an item can appear
            // more than once. For example, two balances for tax year 5 that both point to item 7
            // yield item 7 twice, and Distinct keeps one. Ordering comes after Distinct, giving a
            // result sorted by group and then by Sequence.
            List<CalculationItem> calculationItems = calculationItemSet
                .Join(
                    dtcobSet,
                    ci => ci.CalculationItemID,
                    ob => ob.CalculationItemID,
                    (ci, ob) => new { ci, ob }
                )
                .Where(joined => joined.ob.TaxYearID == taxYearID)
                .Select(joined => joined.ci)
                .Distinct()
                .OrderBy(ci => ci.CalculationGroupID)
                    .ThenBy(ci => ci.Sequence)
                .ToList();
            return calculationItems;

        }

        public static List<CalculationItem> SelectCalculationItemsCTLOBByCTLOBHeader(this IRenveFenDbContext db, int itlobHeaderID)
        {
            DbSet<CalculationItem> calculationItemSet = db.CalculationItem;
            DbSet<CTLOBItem> ctlobItemSet = db.CTLOBItem;

            // Same shape as the tax-year query, but keyed on the CTLOBItem header. Rows whose
            // CalculationItemID is null are filtered out.
            List<CalculationItem> calculationItems = calculationItemSet
                .Join(
                    ctlobItemSet,
                    ci => ci.CalculationItemID,
                    itli => itli.CalculationItemID,
                    (ci, itli) => new { ci, itli }
                )
                .Where(joined => (joined.itli.CTLOBHeaderID == itlobHeaderID) && (joined.itli.CalculationItemID != null))
                .Select(joined => joined.ci)
                .Distinct()
                .OrderBy(ci => ci.CalculationGroupID)
                    .ThenBy(ci => ci.Sequence)
                .ToList();
            return calculationItems;

        }

        public static List<CalculationItem> SelectCalculationItemsCTLOBByCTLOBHeaderAndGroup(this IRenveFenDbContext db, int itlobHeaderID, int calculationGroupID)
        {
            DbSet<CalculationItem> calculationItemSet = db.CalculationItem;
            DbSet<CTLOBItem> ctlobItemSet = db.CTLOBItem;

            // The group filter is applied to the CTLOBItem row, not to the CalculationItem.
            // Sorting is by Sequence alone, with no CalculationGroupID key.
            List<CalculationItem> calculationItems = calculationItemSet
                .Join(
                    ctlobItemSet,
                    ci => ci.CalculationItemID,
                    itli => itli.CalculationItemID,
                    (ci, itli) => new { ci, itli }
                )
                .Where(joined => (joined.itli.CTLOBHeaderID == itlobHeaderID)
                    && (joined.itli.CalculationGroupID == calculationGroupID)
                    && (joined.itli.CalculationItemID != null))
                .Select(joined => joined.ci)
                .Distinct()
                .OrderBy(ci => ci.Sequence)
                .ToList();
            return calculationItems;

        }

    }
}
