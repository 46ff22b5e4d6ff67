/*
 * Extension queries over the context for TRRTC items and merged report classifiers. Select methods
 * read with AsNoTracking, so results are detached snapshots. Track methods leave found entities
 * attached, so edits to them are picked up when the context saves. Single-row lookups use
 * SingleOrDefault: they return a newly constructed entity instead of null when nothing matches,
 * and throw when more than one row matches. List lookups return an empty list when nothing
 * matches.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model
{
    public static partial class DatabaseSelector
    {
        #region Select

        /// <summary>
        /// When no row has this ID, the result is a new TRRTCItem whose key keeps its default
        /// value, so callers cannot check for null to detect a miss.
        /// </summary>
        public static TRRTCItem SelectTRRTCItem(this IRenveFenDbContext db, long trRTCItemID)
        {
            TRRTCItem result = db.TRRTCItem
                .AsNoTracking()
                .SingleOrDefault(x => x.TRRTCItemID == trRTCItemID)
                ?? new TRRTCItem();

            return result;
        }

        public static List<TRRTCItem> SelectTRRTCItems(this IRenveFenDbContext db, int trRTCHeaderID)
        {
            List<TRRTCItem> result = db.TRRTCItem
                .AsNoTracking()
                .Where(x => x.TRRTCHeaderID == trRTCHeaderID)
                .ToList();

            return result;
        }

        /// <summary>
        /// The group total is the row for this header and group code whose CalculationItemID and
        /// CompanyIncomeCategoryID are both null. The GroupCode test goes through the
        /// CalculationGroup navigation, so the query joins that table. Two such rows make
        /// SingleOrDefault throw.
        /// </summary>
        public static TRRTCItem SelectTRRTCItemGroupTotal(this IRenveFenDbContext db, int trRTCHeaderID, string groupCode)
        {
            TRRTCItem result = db.TRRTCItem
                .AsNoTracking()
                .SingleOrDefault(x => x.TRRTCHeaderID == trRTCHeaderID && x.CalculationGroup.GroupCode == groupCode && x.CalculationItemID == null && x.CompanyIncomeCategoryID == null)
                ?? new TRRTCItem();

            return result;
        }

        public static List<TRRTCItem> SelectTRRTCItemsByCalculationGroup(this IRenveFenDbContext db, int calculationGroupID)
        {
            List<TRRTCItem> result = db.TRRTCItem
                .AsNoTracking()
                .Where(x => x.CalculationGroupID == calculationGroupID)
                .ToList();

            return result;
        }

        public static List<TRRTCItem> SelectTRRTCItemsByCalculationItem(this IRenveFenDbContext db, long calculationItemID)
        {
            List<TRRTCItem> result = db.TRRTCItem
                .AsNoTracking()
                .Where(x => x.CalculationItemID == calculationItemID)
                .ToList();

            return result;
        }

        #endregion

        #region Track

        /// <summary>
        /// Unlike SelectTRRTCItem, a found entity stays attached for updating. The fallback new
        /// TRRTCItem is never attached, so changes to it are not saved.
        /// </summary>
        public static TRRTCItem TrackTRRTCItem(this IRenveFenDbContext db, long trRTCItemID)
        {
            TRRTCItem result = db.TRRTCItem
                .SingleOrDefault(x => x.TRRTCItemID == trRTCItemID)
                ?? new TRRTCItem();

            return result;
        }

        /// <summary>
        /// All returned items are tracked, so edits to the list elements are saved along with the
        /// context.
        /// </summary>
        public static List<TRRTCItem> TrackTRRTCItems(this IRenveFenDbContext db, int trRTCHeaderID)
        {
            List<TRRTCItem> result = db.TRRTCItem
                .Where(x => x.TRRTCHeaderID == trRTCHeaderID)
                .ToList();

            return result;
        }

        #endregion


        #region Select

        public static MergedReportClassifier SelectMergedReportClassifier(this IRenveFenDbContext db, Guid mergedReportClassifierID)
        {
            MergedReportClassifier result = db.MergedReportClassifier
                .AsNoTracking()
                .SingleOrDefault(x => x.MergedReportClassifierID == mergedReportClassifierID)
                ?? new MergedReportClassifier();

            return result;
        }

        /// <summary>
        /// Returns detached classifiers for one merged report, or an empty list if there are none.
        /// </summary>
        public static List<MergedReportClassifier> SelectMergedReportClassifiersByMergedReport(this IRenveFenDbContext db, int mergedReportID)
        {
            List<MergedReportClassifier> result = db.MergedReportClassifier
                .AsNoTracking()
                .Where(x => x.MergedReportID == mergedReportID)
                .ToList();

            return result;
        }

        #endregion

        #region Track

        /// <summary>
        /// Tracked counterpart of SelectMergedReportClassifier. It uses the same unattached empty
        /// fallback when no row has this Guid.
        /// </summary>
        public static MergedReportClassifier TrackMergedReportClassifier(this IRenveFenDbContext db, Guid mergedReportClassifierID)
        {
            MergedReportClassifier result = db.MergedReportClassifier
                .SingleOrDefault(x => x.MergedReportClassifierID == mergedReportClassifierID)
                ?? new MergedReportClassifier();

            return result;
        }

        #endregion
    }
}
