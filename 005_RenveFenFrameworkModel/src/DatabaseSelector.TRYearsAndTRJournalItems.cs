using System.Collections.Generic;
using System.Linq;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Framework.Model
{
    /// <summary>
    /// Global selection extension methods for the RenveFen Data Context
    /// These do not fit it anywhere else, so should not be on a partial class of the context
    /// </summary>
    public static partial class DatabaseSelector
    {
        #region Select ProvTaxPeriod

        /// <summary>
        /// Track a single ProvTaxPeriod
        /// </summary>
        /// <param name="db"></param>
        /// <param name="taxPeriodID"></param>
        /// <returns></returns>
        public static ProvTaxPeriod TrackProvTaxPeriod(this IRenveFenDbContext db, int taxPeriodID) =>
            db.ProvTaxPeriod.SqlQuery(PROVTAXPERIOD_SELECT, taxPeriodID).SingleOrDefault() ?? new ProvTaxPeriod();

        /// <summary>
        /// Returns an empty list, never null, when the tax year has no periods.
        /// </summary>
        public static List<ProvTaxPeriod> TrackProvTaxPeriodsForTaxYear(this IRenveFenDbContext db, int taxYearID) =>
            db.ProvTaxPeriod.SqlQuery(PROVTAXPERIODS_SELECT_BY_PROVTAXYEAR, taxYearID).ToList();

        #endregion Select ProvTaxPeriod

        #region Select TRYear

        /// <summary>
        /// Same lookup as TrackTRYear; both return an empty TRYear when the id is not found.
        /// </summary>
        public static TRYear SelectTRYear(this IRenveFenDbContext db, int trYearID)
        {
            return db.TRYear.SingleOrDefault(x => x.TRYearID == trYearID) ?? new TRYear();
        }

        public static List<TRYear> SelectAllTRYears(this IRenveFenDbContext db)
        {
            return db.TRYear.ToList();
        }

        /// <summary>
        /// returns the TRYears of an entire company
        /// </summary>
        /// <param name="db"></param>
        /// <param name="companyID"></param>
        /// <returns></returns>
        public static List<TRYear> SelectTRYearsByCompany(this IRenveFenDbContext db, int companyID)
        {
            // Ordered by StartDate ascending, so the earliest year comes first.
            return db.TRYear.Where(x => x.CompanyID == companyID).OrderBy(x => x.StartDate).ToList();
        }

        /// <summary>
        /// Select the year previous based on the ENDPERIOD and company
        /// </summary>
        /// <param name="db"></param>
        /// <param name="trYearID"></param>
        /// <returns></returns>
        public static TRYear SelectTRYearPreviousByTRYear(this IRenveFenDbContext db, int trYearID)
        {
            TRYear thisYear = db.SelectTRYear(trYearID);
            // If trYearID matches no row, thisYear is an empty TRYear, so the filter runs with its
            // default CompanyID and EndDate. An empty TRYear is also returned when no earlier year
            // exists, so callers must check the id rather than null.
            return db.TRYear.Where(x => x.CompanyID == thisYear.CompanyID && x.EndDate < thisYear.EndDate).OrderByDescending(x => x.EndDate).FirstOrDefault() ?? new TRYear();
        }

        /// <summary>
        /// Track a single TRYear
        /// </summary>
        /// <param name="db"></param>
        /// <param name="trYearID"></param>
        /// <returns></returns>
        public static TRYear TrackTRYear(this IRenveFenDbContext db, int trYearID)
        {
            return db.TRYear.SingleOrDefault(x => x.TRYearID == trYearID) ?? new TRYear();
        }

        #endregion Select TRYear

        #region Select TRJournalItem

        /// <summary>
        /// Unlike the other single-item selectors, this returns null when no row matches.
        /// SingleOrDefault throws if the query yields more than one row.
        /// </summary>
        public static TRJournalItem SelectTRJournalItem(this IRenveFenDbContext db, long trJournalItemID) =>
            db.Database.SqlQuery<TRJournalItem>(TRJOURNALITEM_SELECT, trJournalItemID).SingleOrDefault();

        public static List<TRJournalItem> SelectTRJournalItems(this IRenveFenDbContext db, int trTRYearID) =>
            db.Database.SqlQuery<TRJournalItem>(TRJOURNALITEMS_SELECT_BY_TRYEAR, trTRYearID).ToList();

        /// <summary>
        /// Returns a new empty TRJournalItem when nothing matches, so a zero id signals not found.
        /// </summary>
        public static TRJournalItem SelectTRJournalItemByYearAndCompanyJournal(this IRenveFenDbContext db, int trTRYearID, long companyJournalID) =>
            db.Database.SqlQuery<TRJournalItem>(TRJOURNALITEM_SELECT_BY_TRYEAR_COMPANYJOURNAL, trTRYearID, companyJournalID).SingleOrDefault() ?? new TRJournalItem();

        /// <summary>
        /// Only the rows selected by TRJOURNALITEMS_SELECT_NON_FC_BY_TRYEAR are returned; the
        /// result is untracked.
        /// </summary>
        public static List<TRJournalItem> SelectTRJournalItemsNonFC(this IRenveFenDbContext db, int trTRYearID) =>
            db.Database.SqlQuery<TRJournalItem>(TRJOURNALITEMS_SELECT_NON_FC_BY_TRYEAR, trTRYearID).ToList();

        #endregion Select TRJournalItem
    }
}
