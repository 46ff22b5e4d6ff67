using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model
{
    public static partial class DatabaseSelector
    {
        /// <summary>
        /// Track a specific CICRate record by its unique identifier.
        /// </summary>
        public static CICRate TrackCICRate(
            this IRenveFenDbContext db,
            long cicRateID)
        {
            // SingleOrDefault throws if more than one row shares the id; a missing row yields a
            // new, unsaved CICRate with default values, so callers never get null and must check
            // the id to tell "not found" apart.
            return db.CICRate.SingleOrDefault(x => x.CICRateID == cicRateID)
                ?? new CICRate();
        }

        /// <summary>
        /// Track all CIC Rates for a specific TaxPeriod.
        /// </summary>
        public static List<CICRate> TrackCICRatesByTaxPeriod(
            this IRenveFenDbContext db,
            int taxPeriodID)
        {
            // These rows are tracked, so changes to them are written by the next SaveChanges on
            // the same context. No match gives an empty list, never null.
            return db.CICRate.Where(x => x.TaxPeriodID == taxPeriodID).ToList();
        }

        /// <summary>
        /// Track all CIC Rates for a specific IncomeCategory.
        /// </summary>
        public static List<CICRate> TrackCICRatesByIncomeCategory(
            this IRenveFenDbContext db,
            int companyIncomeCategoryID)
        {
            return db.CICRate.Where(x => x.CompanyIncomeCategoryID == companyIncomeCategoryID).ToList();
        }

        /// <summary>
        /// Select all CIC Rates for a specific IncomeCategory (no context tracking).
        /// </summary>
        public static List<CICRate> SelectCICRatesByIncomeCategory(
            this IRenveFenDbContext db,
            int companyIncomeCategoryID)
        {
            // AsNoTracking keeps these rows out of the change tracker, so changes to them are
            // ignored on save; use TrackCICRatesByIncomeCategory when edits must persist.
            return db.CICRate.AsNoTracking()
                .Where(x => x.CompanyIncomeCategoryID == companyIncomeCategoryID).ToList();
        }

        /// <summary>
        /// List of ProvRTC Line Mode records.
        /// </summary>
        public static List<ProvRTCLineMode> SelectAllProvRTCLineModes(this IRenveFenDbContext db)
        {
            // Loads every row in the table at once.
            return db.ProvRTCLineMode.AsNoTracking().ToList();
        }

        /// <summary>
        /// Get a specific ProvRTCLineMode record by its unique identifier.
        /// </summary>
        public static ProvRTCLineMode SelectProvRTCLineMode(
            this IRenveFenDbContext db, 
            long provRTCLineModeID)
        {
            // A missing id returns a blank ProvRTCLineMode instead of null. Because AsNoTracking
            // is used, edits to the result are not saved by SaveChanges unless it is attached.
            return db.ProvRTCLineMode.AsNoTracking()
                .SingleOrDefault(x => x.ProvRTCLineModeID == provRTCLineModeID)
                ?? new ProvRTCLineMode();
        }

        /// <summary>
        /// Get a list of ProvRTCLineMode records for a specific Provision Header.
        /// </summary>
        public static List<ProvRTCLineMode> SelectProvRTCLineModesForProvHeader(
            this IRenveFenDbContext db, int provHeaderID)
        {
            return db.ProvRTCLineMode.AsNoTracking().Where(x => x.ProvHeaderID == provHeaderID).ToList();
        }

        /// <summary>
        /// Get a list of ProvRTCLineMode records for a specific Provision Header with a specific EstimationType.
        /// </summary>
        public static List<ProvRTCLineMode> SelectProvRTCLineModesForHeaderByEstimationType(
            this IRenveFenDbContext db, int provHeaderID, int provEstimationTypeID)
        {
            return db.ProvRTCLineMode.AsNoTracking()
                .Where(x => x.ProvHeaderID == provHeaderID && x.ProvEstimationTypeID == provEstimationTypeID).ToList();
        }

        /// <summary>
        /// Get a list of ProvRTCLineMode records by a specific Calculation Group identifier.
        /// </summary>
        public static List<ProvRTCLineMode> SelectProvRTCLineModesByCalculationGroup(
            this IRenveFenDbContext db, int calculationGroupID)
        {
            return db.ProvRTCLineMode.AsNoTracking()
                .Where(x => x.CalculationGroupID == calculationGroupID).ToList();
        }

        /// <summary>
        /// Get a list of ProvRTCLineMode records by a specific Calculation Item identifier.
        /// </summary>
        public static List<ProvRTCLineMode> SelectProvRTCLineModesByCalculationItem(
            this IRenveFenDbContext db, long calculationItemID)
        {
            // The HasValue test excludes rows whose CalculationItemID is null; a null never equals
            // the given id, so this changes no result, it only states the rule in the query.
            return db.ProvRTCLineMode.AsNoTracking()
                .Where(x => x.CalculationItemID.HasValue 
                    && x.CalculationItemID == calculationItemID).ToList();
        }
    }
}
