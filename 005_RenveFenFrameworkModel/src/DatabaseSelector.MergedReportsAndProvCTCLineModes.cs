/*
 * Extension methods on IRenveFenDbContext that read TRDocumentItem, MergedReport and
 * ProvCTCLineMode rows through LINQ filters. Methods named Track query without AsNoTracking, so
 * the entities they return stay tracked by the context and later changes can be saved through it.
 * Methods named Select use AsNoTracking and return detached, read-only copies. Single-row lookups
 * return a new, empty entity rather than null when nothing matches, and each list is materialized
 * with ToList, so the query runs at the call.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model
{
    public static partial class DatabaseSelector
    {
        public static List<TRDocumentItem> TrackTRDocumentItemsByTRYearAndCalculationGroupItem(
            this IRenveFenDbContext db,
            int trYearID,
            int calculationGroupID,
            long? calculationItemID)
        {
            // A row is returned only when year, group and item all match; no match yields an empty
            // list, never null.
            return db.TRDocumentItem
                .Where(x =>
                    x.TRYearID == trYearID
                    && x.CalculationGroupID == calculationGroupID
                    && x.CalculationItemID == calculationItemID)
                .ToList();
        }

        public static List<TRDocumentItem> TrackTRDocumentItems(
            this IRenveFenDbContext db,
            int trYearID)
        {
            // Loads every document item for the year into the tracker, which can be large for a
            // busy year.
            return db.TRDocumentItem
                .Where(x =>
                    x.TRYearID == trYearID)
                .ToList();
        }

        public static MergedReport SelectMergedReport(this IRenveFenDbContext db, long mergedReportID)
        {
            // SingleOrDefault throws if more than one row shares the ID, and a miss falls back to
            // a fresh MergedReport instead of null.
            return db.MergedReport
                .AsNoTracking()
                .SingleOrDefault(x =>
                    x.MergedReportID == mergedReportID) ?? new MergedReport();
        }

        public static MergedReport TrackMergedReport(this IRenveFenDbContext db, long mergedReportID)
        {
            // The fallback object is not attached to the context, so saving it needs an explicit
            // add.
            return db.MergedReport
                .SingleOrDefault(x =>
                    x.MergedReportID == mergedReportID) ?? new MergedReport();
        }

        public static List<MergedReport> TrackAllMergedReportsByCalculationTypeAndID(
            this IRenveFenDbContext db,
            string calculationType,
            int calculationID)
        {
            return db.MergedReport
                .Where(x =>
                    x.CalculationType == calculationType
                    && x.CalculationID == calculationID)
                .ToList();
        }

        public static List<ProvCTCLineMode> SelectAllProvCTCLineModes(
            this IRenveFenDbContext db)
        {
            // No filter is applied, so the whole table is read.
            return db.ProvCTCLineMode
                .AsNoTracking()
                .ToList();
        }

        public static ProvCTCLineMode SelectProvCTCLineMode(
            this IRenveFenDbContext db,
            long provCTCLineModeID)
        {
            return db.ProvCTCLineMode
                .AsNoTracking()
                .SingleOrDefault(x =>
                    x.ProvCTCLineModeID == provCTCLineModeID) ?? new ProvCTCLineMode();
        }

        public static List<ProvCTCLineMode> SelectProvCTCLineModesForProvHeader(
            this IRenveFenDbContext db,
            int provHeaderID)
        {
            return db.ProvCTCLineMode
                .AsNoTracking()
                .Where(x =>
                    x.ProvHeaderID == provHeaderID)
                .ToList();
        }

        public static List<ProvCTCLineMode> SelectProvCTCLineModesForProvHeaderByEstimationType(
            this IRenveFenDbContext db,
            int provHeaderID,
            int provEstimationTypeID)
        {
            // Both the header and the estimation type must match for a row to be returned.
            return db.ProvCTCLineMode
                .AsNoTracking()
                .Where(x =>
                    x.ProvHeaderID == provHeaderID
                    && x.ProvEstimationTypeID == provEstimationTypeID)
                .ToList();
        }

        public static List<ProvCTCLineMode> SelectProvCTCLineModesByCalculationGroup(
            this IRenveFenDbContext db,
            int calculationGroupID)
        {
            return db.ProvCTCLineMode
                .AsNoTracking()
                .Where(x =>
                    x.CalculationGroupID == calculationGroupID)
                .ToList();
        }
    }
}
