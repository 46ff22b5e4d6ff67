/*
 * Loads tax-return journal items for one year in two shapes: a flat list from a raw SQL query, or
 * a dictionary keyed by company-journal display grouping. Both grouped methods run the same
 * join-filter-group query in the database, materialize the groups with ToList, and then copy each
 * group into a fresh list in the dictionary through MoreLinq's ForEach.
 */
using MoreLinq;
using System.Collections.Generic;
using System.Linq;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model
{
    /// <summary>
    /// Entity Framework batch fetch class.
    /// </summary>
    public static partial class FetchHelper
    {
        #region TRJournalItem

        /// <summary>
        /// Fetches TRJournalItems for the Total Deferred Tax Payable - Foreign Currency Account summary - Journals screen
        /// </summary>
        public static List<TRJournalItem> SelectTRJournalItemsForDTPYAinFCByTaxReturn(this IRenveFenDbContext db, int trYearID)
        {
            // The year ID is passed as the query's positional parameter, and ToList runs the query
            // at once so that no deferred query escapes the method.
            return db.Database.SqlQuery<TRJournalItem>(
                TRJOURNALITEMS_SELECT_DTC_FCPYA_BY_TRYEAR,
                trYearID).ToList();
        }

        /// <summary>
        /// Fetches the grouping of Journal for the Journals screen
        /// </summary>
        public static Dictionary<JournalGrouping, List<TRJournalItem>> SelectTRJournalItemsGroupedByTaxReturn(this IRenveFenDbContext db, int trYearID)
        {
            #region Parameters
            // Reading the year through a captured member lets Entity Framework send it as a query
            // parameter rather than as an inlined literal.
            var parameters = new
            {
                trYearID = trYearID
            };
            #endregion
            // Filled only as a side effect of the ForEach below. It stays empty when no item
            // matches the year.
            Dictionary<JournalGrouping, List<TRJournalItem>> dict = new Dictionary<JournalGrouping, List<TRJournalItem>>();
            // Items are inner-joined on CompanyJournalID, so an item with no matching company
            // journal is dropped. Example: three local-currency items for the year under one
            // journal Description with the same DR and CR text give one key holding a list of
            // three.
            db.TRJournalItem
                    .AsNoTracking()
                    .Join(
                        db.CompanyJournal.AsNoTracking(),
                        ji => ji.CompanyJournalID,
                        cj => cj.CompanyJournalID,
                        (ji, cj) => new { ji, cj }
                    ).Where(h => h.ji.TRYearID == parameters.trYearID && !h.ji.IsForeignCurrency)
                    .GroupBy(h => new JournalGrouping() { JournalType = h.cj.Description, DRJournal = h.cj.DRDisplayText, CRJournal = h.cj.CRDisplayText }, h => h.ji)
                    .Select(jgroup => jgroup)
                    .ToList()
                    .Distinct()
                    .ForEach(jgroup => { var tempJournals = new List<TRJournalItem>(); tempJournals.AddRange(jgroup); dict.Add(jgroup.Key, tempJournals); });
            // Dictionary.Add throws if two groups' keys compare equal under JournalGrouping's
            // equality.
            return dict;
        }

        /// <summary>
        /// Fetches the grouping of Journal for the Journals screen, This only happens during the Get Last Year Adjusting Journal Process.
        /// </summary>
        public static Dictionary<JournalGrouping, List<TRJournalItem>> SelectAllTRJournalItemsGroupedByTaxReturn(this IRenveFenDbContext db, int trYearID)
        {
            #region Parameters
            var parameters = new
            {
                trYearID = trYearID
            };
            #endregion
            Dictionary<JournalGrouping, List<TRJournalItem>> dict = new Dictionary<JournalGrouping, List<TRJournalItem>>();
            // Same query as the grouped method above, but with no IsForeignCurrency filter, so
            // foreign-currency items are grouped together with local ones.
            db.TRJournalItem
                    .AsNoTracking()
                    .Join(
                        db.CompanyJournal.AsNoTracking(),
                        c => c.CompanyJournalID,
                        cj => cj.CompanyJournalID,
                        (c, cj) => new { c, cj }
                    ).Where(h => h.c.TRYearID == parameters.trYearID)
                    .GroupBy(h => new JournalGrouping() { JournalType = h.cj.Description, DRJournal = h.cj.DRDisplayText, CRJournal = h.cj.CRDisplayText }, h => h.c)
                    .Select(jgroup => jgroup)
                    .ToList()
                    .Distinct()
                    .ForEach(jgroup => { var tempJournals = new List<TRJournalItem>(); tempJournals.AddRange(jgroup); dict.Add(jgroup.Key, tempJournals); });
            // Empty when the year has no items.
            return dict;
        }

        #endregion
    }
}
