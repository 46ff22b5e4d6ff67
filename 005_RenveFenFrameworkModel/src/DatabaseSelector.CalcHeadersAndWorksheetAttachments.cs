using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Data.Entity;
using System.Data;
using RenveFen.Tracer.Serilog;
using RenveFen.Framework.Model.Entities;
using MoreLinq;




namespace RenveFen.Framework.Model
{
    public static partial class DatabaseSelector
    {
        public static CTLHeader SelectFirstCTLHeaderByCompany(this IRenveFenDbContext db, int companyID)
        {
            // Rows are read untracked, so edits to the returned header are not saved by
            // SaveChanges. The inner join drops headers whose TaxPeriodID has no TaxPeriod row,
            // and the earliest period start date wins.
            return db.CTLHeader.
                AsNoTracking().
                Join(db.TaxPeriod.AsNoTracking(), ih => ih.TaxPeriodID, tp => tp.TaxPeriodID, (ih, tp) => new { ih, tp }).
                Where(h => h.ih.CompanyID == companyID).
                OrderBy(h => h.tp.StartDate).
                Select(h => h.ih).
                FirstOrDefault() ?? new CTLHeader();
        }

        public static List<CTLHeader> SelectCTLHeadersByCompany(this IRenveFenDbContext db, int companyID)
        {
            return db.CTLHeader
                .AsNoTracking()
                .Where(x => x.CompanyID == companyID)
                .ToList();
        }

        public static CTLHeader TrackCTLHeader(this IRenveFenDbContext db, int itlHeaderID)
        {
            // Unlike the selectors, this loads a tracked entity so callers can change it and save.
            // SingleOrDefault throws if more than one header shares the ID; a miss gives a new
            // header, not null.
            return db.CTLHeader.SingleOrDefault(x => x.CTLHeaderID == itlHeaderID) ?? new CTLHeader();
        }

        public static CTLHeader TrackCTLHeaderByTaxPeriod(this IRenveFenDbContext db, int taxPeriodID)
        {
            // Assumes at most one header per tax period; a second match makes SingleOrDefault
            // throw.
            return db.CTLHeader.SingleOrDefault(x => x.TaxPeriodID == taxPeriodID) ?? new CTLHeader();
        }

        public static async Task<List<CalcHeader>> SelectAllCalcHeaders(this IRenveFenDbContext db)
        {
            return await db.CalcHeader.ToListAsync();
        }

#if OTHER_VERSION // other version of SelectAllCTCCalcHeaders (its body is written for the other entity set); the copy built is the one in DatabaseSelector.AsyncSelectAllClassifiersAndCalcHeaders.cs
        public static async Task<List<CalcHeader>> SelectAllCTCCalcHeaders(this IRenveFenDbContext db)
        {
            return await db.CalcHeader.Where(x => x.IncludeOnCTC == true).ToListAsync();
        }
#endif


#if OTHER_VERSION // other version of SelectCalcHeader (its body is written for the other entity set); the copy built is the one in DatabaseSelector.AsyncCalcHeaderSelects.cs
        public static async Task<CalcHeader> SelectCalcHeader(this IRenveFenDbContext db, int calcHeaderId)
        {
            // A miss returns a new CalcHeader, so callers must check its ID rather than test for
            // null.
            return await db.CalcHeader.SingleOrDefaultAsync(ch => ch.CalcHeaderID == calcHeaderId) ?? new CalcHeader();
        }
#endif

        public static async Task<CalcHeader> SelectCalcHeaderByTaxPeriod(this IRenveFenDbContext db, int taxPeriodID)
        {
            // The period's CTC calculation (a CFC calculation header can stand on the same tax period, as the
            // DatabaseSelector.AsyncCalcHeaderSelects.cs copy filters it out); none gives an empty new CalcHeader.
            return await db.CalcHeader.SingleOrDefaultAsync(ch => ch.TaxPeriodId == taxPeriodID && ch.CalculationTypeId == (int)CalculationTypes.CTC) ?? new CalcHeader();
        }

#if OTHER_VERSION // other version of GetCFCCalcIDsByCTCHeaderID (its body is written for the other entity set); the copy built is the one in DatabaseSelector.CFCCalcIDsAndBusinessActivities.cs
        /// <summary>
        /// Gets CalcIDs for a CTC, specifically for the reports
        /// </summary>
        public static async Task<List<int>> GetCFCCalcIDsByCTCHeaderID(this IRenveFenDbContext db, int CTCHeaderID)
        {
            return await db.CalcHeader
            .Where(x => x.CTCHeaderID == CTCHeaderID)
            .Select(x => x.CalcHeaderID)
            .ToListAsync();
        }
#endif

#if OTHER_VERSION // other version of SelectCtcCalcHeadersByTaxPeriods (its body is written for the other entity set); the copy built is the one in DatabaseSelector.AsyncCompanyAndCalcHeaderSelects.cs
        /// <summary>
        /// Used to get CalcHeaders based on TaxPeriodIDs to get CTCs related to these TaxPeriods
        /// </summary>
        public static async Task<List<CalcHeader>> SelectCtcCalcHeadersByTaxPeriods(this IRenveFenDbContext db, List<int> taxPeriodIDs)
        {
            // The ID list is turned into an IN clause; an empty list gives an empty result, and a
            // null list fails when the query runs.
            return await db.CalcHeader
                .Where(x => taxPeriodIDs.Contains(x.TaxPeriodID) && x.IncludeOnCTC)
                .ToListAsync();
        }
#endif

#if OTHER_VERSION // other version of SelectCalcHeaderByRTCHeader (its body is written for the other entity set); the copy built is the one in DatabaseSelector.AsyncCalcHeaderSelects.cs
        /// <summary>
        /// Used by CTC4 BA tiles
        /// </summary>
        public static async Task<CalcHeader> SelectCalcHeaderByRTCHeader(this IRenveFenDbContext db, int rtcHeaderID)
        {
            // More than one calc header for the same RTC header makes this throw instead of
            // picking one.
            return await db.CalcHeader.Where(x => x.RTCHeaderID == rtcHeaderID).SingleOrDefaultAsync() ?? new CalcHeader();
        }
#endif

#if OTHER_VERSION // other version of SelectCalcHeaderFirstByCompany (its body is written for the other entity set); the copy built is the one in DatabaseSelector.AsyncCompanyAndCalcHeaderSelects.cs
        /// <summary>
        /// Used by CTC4 BA tiles, but now, with MGL stuff... sort of obsolete, because of compare to previous year, etc
        /// </summary>
        public static async Task<CalcHeader> SelectCalcHeaderFirstByCompany(this IRenveFenDbContext db, int companyID)
        {
            // Ordering goes through the TaxPeriod navigation, so the earliest start date is
            // returned; ties have no set order.
            return await db.CalcHeader.
                Where(x => x.CompanyID == companyID).
                OrderBy(o => o.TaxPeriod.StartDate).
                FirstOrDefaultAsync() ?? new CalcHeader();
        }
#endif

#if OTHER_VERSION // other version of SelectCalcHeaderLastByCompany (its body is written for the other entity set); the copy built is the one in DatabaseSelector.AsyncCompanyAndCalcHeaderSelects.cs
        /// <summary>
        /// Used by CTC4 BA tiles, but now, with MGL stuff... sort of obsolete, because of compare to previous year, etc
        /// </summary>
        public static async Task<CalcHeader> SelectCalcHeaderLastByCompany(this IRenveFenDbContext db, int companyID)
        {
            // Same as the first-by-company query but descending, giving the latest period.
            return await db.CalcHeader.
                Where(x => x.CompanyID == companyID).
                OrderByDescending(o => o.TaxPeriod.StartDate).
                FirstOrDefaultAsync() ?? new CalcHeader();
        }
#endif

        /// <summary>
        /// Used by Workpaper attachments functionality
        /// </summary>
        public static async Task<WorksheetAttachment> SelectWorksheetAttachment(this IRenveFenDbContext db, long worksheetAttachmentID)
        {
            return await db.WorksheetAttachment
                .Where(x => x.WorksheetAttachmentID == worksheetAttachmentID)
                .SingleOrDefaultAsync() ?? new WorksheetAttachment();
        }

        /// <summary>
        /// Used by Workpaper attachments functionality
        /// </summary>
        public static List<WorksheetAttachment> SelectWorksheetAttachmentsByCalculationTypeAndID(this IRenveFenDbContext db, string calculationType, int calculationID)
        {
            // Untracked and ordered by Sequence so attachments come back in display order; the
            // calculation type must match exactly as stored.
            return db.WorksheetAttachment.AsNoTracking()
                .Where(x => x.CalculationType == calculationType && x.CalculationID == calculationID)
                .OrderBy(x => x.Sequence)
                .ToList();
        }

        /// <summary>
        /// Used to get all workpaper attachment descriptions / KB descriptions
        /// </summary>
        public static async Task<List<WorksheetAttachment>> SelectWorksheetAttachmentsByCalculationID(this IRenveFenDbContext db, int calculationID)
        {
            // Matches on CalculationID alone, so attachments of every calculation type sharing
            // that ID are included.
            return await db.WorksheetAttachment.AsNoTracking()
                .Where(x => x.CalculationID == calculationID)
                .ToListAsync();
        }
    }
}
