/*
 * Extension methods on IRenveFenDbContext that read groups, their company orders, tax years and
 * tax periods by ID. Single-record lookups return a new default entity instead of null when
 * nothing matches, so callers must not treat a non-null result as proof the row exists. List
 * lookups materialize with ToList and give an empty list on no match.
 */
using System.Collections.Generic;
using System.Linq;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model
{
    public static partial class DatabaseSelector
    {
        public static Group TrackGroup(this IRenveFenDbContext db, int groupID)
        {
            // SingleOrDefault throws if more than one Group shares the ID; zero matches yields a
            // fresh Group.
            return db.Group.SingleOrDefault(x => x.GroupID == groupID) ?? new Group();
        }

        public static List<GroupCompanyOrder> SelectGroupCompanyOrdersByGroup(this IRenveFenDbContext db, int
         groupID)
        {
            // Sorted by Sequence so callers receive the group's companies in their stored order.
            return db.GroupCompanyOrder.Where(x => x.GroupID == groupID).
            OrderBy(x => x.Sequence).
            ToList();
        }

        public static List<GroupCompanyOrder> TrackGroupCompanyOrdersByGroup(this IRenveFenDbContext db,
         int groupID)
        {
            return db.GroupCompanyOrder.Where(x => x.GroupID == groupID).
            OrderBy(x => x.Sequence).
            ToList();
        }

        public static List<TaxPeriod> SelectAllTaxPeriods(this IRenveFenDbContext db)
        {
            // Returns every tax period with no filter or ordering.
            return db.
            TaxPeriod.ToList();
        }

        public static TaxYear SelectLastValidTaxPeriod(this IRenveFenDbContext db, int companyID)
        {
            // Tax years with no tax periods are skipped, and the one with the latest EndDate wins.
            return db.TaxYear.Where(ty => ty.CompanyID == companyID && ty.TaxPeriod.Any()).
            OrderByDescending(ty => ty.EndDate).
            FirstOrDefault() ?? new TaxYear();
        }

        public static TaxPeriod SelectTaxPeriodFirstForTaxYear(this IRenveFenDbContext db, int taxYearID)
        {
            // "First" means the earliest StartDate.
            return db.TaxPeriod.Where(tp => tp.TaxYearID == taxYearID).
            OrderBy(tp => tp.StartDate).
            FirstOrDefault() ?? new TaxPeriod();
        }

        public static TaxPeriod SelectTaxPeriodLastForTaxYear(this IRenveFenDbContext db, int taxYearID)
        {
            // "Last" means the latest EndDate, a different column from the one the first-period
            // lookup sorts by.
            return db.TaxPeriod.Where(tp => tp.TaxYearID == taxYearID).
            OrderByDescending(tp => tp.EndDate).
            FirstOrDefault() ?? new TaxPeriod();
        }

        public static List<TaxPeriod> SelectTaxPeriodsForTaxYear(this IRenveFenDbContext db, int taxYearID)
        {
            return db.
            TaxPeriod.Where(tp => tp.TaxYearID == taxYearID).
            ToList();
        }

        public static TaxPeriod TrackTaxPeriod(this IRenveFenDbContext db, int taxPeriodID)
        {
            return db.TaxPeriod.SingleOrDefault(x => x.TaxPeriodID == taxPeriodID) ?? new TaxPeriod();
        }

        public static TaxYear SelectTaxYear(this IRenveFenDbContext db, int taxYearID)
        {
            return db.TaxYear.SingleOrDefault(x => x.TaxYearID == taxYearID) ?? new TaxYear();
        }
    }
}
