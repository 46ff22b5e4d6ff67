/*
 * Extension methods on IRenveFenDbContext that read data for a provincial tax year and its headers
 * and values, the income categories linked to a provincial header, and CTL item history with the
 * newest tax year first. Each method runs its query immediately through ToList and returns a list.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model {
    public static partial class FetchHelper {

        public static List<CompanyIncomeCategory> SelectIncomeCategoriesByProvHeader(this IRenveFenDbContext db, int provHeaderID)
        {
            // A category linked by several ProvCTCItem rows would appear once per row, so Distinct
            // collapses duplicates before sorting by CategoryCode, then Sequence.
            return (from cic in db.CompanyIncomeCategory
                    join pcti in db.ProvCTCItem on cic.CompanyIncomeCategoryID equals pcti.CompanyIncomeCategoryID
                    where pcti.ProvHeaderID == provHeaderID
                    select cic).Distinct().OrderBy(cic => cic.CategoryCode).ThenBy(cic => cic.Sequence).ToList();
        }

        public static List<CTLItem> SelectCTLItemsHistoryByCTLHeaderAndGroup(this IRenveFenDbContext db, int itlHeaderID, int calculationGroupID) {
            // A null CalculationItemID restricts results to group-level rows, excluding per-item
            // rows for the same header and group.
            return (from ii in db.CTLItem
                    where ii.CalculationItemID == null
                        && ii.CTLHeaderID == itlHeaderID
                        && ii.CalculationGroupID == calculationGroupID
                    orderby ii.TaxYear.EndDate descending
                    select ii).ToList();
        }

        public static List<CTLItem> SelectCTLItemsHistoryByCTLHeaderGroupAndItem(this IRenveFenDbContext db, int itlHeaderID, int calculationGroupID, long? calculationItemID) {
            // A missing item ID returns an empty list without querying the database.
            if (!calculationItemID.HasValue) return new List<CTLItem>();

            return (from ii in db.CTLItem
                    where ii.CTLHeaderID == itlHeaderID
                        && ii.CalculationGroupID == calculationGroupID
                        && ii.CalculationItemID == calculationItemID
                    orderby ii.TaxYear.EndDate descending
                    select ii).ToList();
        }

        public static List<ProvHeader> SelectProvHeadersForProvTaxYear(this IRenveFenDbContext db, int provTaxYearID) {
            // AsNoTracking means the returned headers are not tracked by the context, so changes
            // to them are not saved by SaveChanges.
            return (from ph in db.ProvHeader.AsNoTracking()
                    join ptp in db.ProvTaxPeriod.AsNoTracking() on ph.ProvTaxPeriodID equals ptp.ProvTaxPeriodID
                    where ptp.ProvTaxYearID == provTaxYearID
                    orderby ptp.StartDate
                    select ph).ToList();
        }

        public static List<ProvHeaderValue> SelectProvHeaderValuesForProvTaxYear(this IRenveFenDbContext db, int provTaxYearID) {
            // provTaxYearID is the single positional parameter of the SQL text; Database.SqlQuery
            // results are not tracked by the context.
            return db.Database.SqlQuery<ProvHeaderValue>(PROVHEADERVALUES_SELECT_BY_PROVTAXYEAR, provTaxYearID).ToList();
        }

        public static List<ProvRTCGlobalValue> SelectProvRTCGlobalValuesForProvTaxYear(this IRenveFenDbContext db, int provTaxYearID) {
            return db.Database.SqlQuery<ProvRTCGlobalValue>(PROVRTCGLOBALVALUES_SELECT_BY_PROVTAXYEAR, provTaxYearID).ToList();
        }
    }
}
