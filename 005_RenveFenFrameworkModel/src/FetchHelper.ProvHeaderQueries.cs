using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using System.Data.Entity;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Framework.Model
{
    public static partial class FetchHelper
    {
        #region Public Extention Methods

        [LoggerAdapter.Trace(LoggerAdapter.TraceLevel.Trace, "traceLevel", "1")]
        public static List<CICRate> SelectCICRatesByProvHeader(this IRenveFenDbContext db, int provHeaderID)
        { 
            // Returns rates whose income category appears on any CTC item of the provision; a
            // category used by several items still yields each rate only once.
            List<CICRate>  lst = db.CICRate.Where(cicr => db.ProvCTCItem.Any(p => p.ProvHeaderID == provHeaderID && p.CompanyIncomeCategoryID == cicr.CompanyIncomeCategoryID)).ToList();
            return lst;  
        }

        [LoggerAdapter.Trace(LoggerAdapter.TraceLevel.Trace, "traceLevel", "1")]
        public static List<ProvEstimationType> SelectProvEstimationTypesForProvHeader(this IRenveFenDbContext db, int provHeaderID)
        {
            // provHeaderID is passed as a positional parameter to the SQL text, not concatenated
            // into it.
            List<ProvEstimationType> lst = db.Database.SqlQuery<ProvEstimationType>(PROVESTIMATIONTYPE_SELECT_BY_PROVHEADER, provHeaderID).ToList();  
            return lst;  
        }

        [LoggerAdapter.Trace(LoggerAdapter.TraceLevel.Trace, "traceLevel", "1")]
        public static List<ProvHeaderColValue> SelectProvHeaderColValuesForProvHeader(this IRenveFenDbContext db, int provHeaderID)
        {
            // Values come back ordered by their column's Sequence; values whose column is not in
            // ProvHeaderCol are dropped by the inner join.
            List<ProvHeaderColValue> lst = db.ProvHeaderColValue.AsNoTracking()
                                                                .Join(
                                                                        db.ProvHeaderCol.AsNoTracking(),
                                                                        phcv => phcv.ProvHeaderColID,
                                                                        phc => phc.ProvHeaderColID,
                                                                        (phcv, phc) => new { phcv, phc })
                                                                .Where(x => x.phc.ProvHeaderID == provHeaderID)
                                                                .OrderBy(x => x.phc.Sequence)
                                                                .Select(x => x.phcv)
                                                                .ToList(); 
            return lst;
        }

        [LoggerAdapter.Trace(LoggerAdapter.TraceLevel.Trace, "traceLevel", "1")]
        public static List<ProvHeaderColValue> TrackProvHeaderColValuesForProvHeader(this IRenveFenDbContext db, int provHeaderID)
        {
            // Without AsNoTracking the returned values are attached to the context, so edits to
            // them are saved by SaveChanges; the Select variant above is for display only.
            List<ProvHeaderColValue> lst = db.ProvHeaderColValue
                                            .Join(
                                                    db.ProvHeaderCol,
                                                    phcv => phcv.ProvHeaderColID,
                                                    phc => phc.ProvHeaderColID,
                                                    (phcv, phc) => new { phcv, phc })
                                            .Where(x => x.phc.ProvHeaderID == provHeaderID)
                                            .OrderBy(x => x.phc.Sequence)
                                            .Select(x => x.phcv)
                                            .ToList(); 

            return lst;
        }

        [LoggerAdapter.Trace(LoggerAdapter.TraceLevel.Trace, "traceLevel", "1")]
        public static List<BusinessActivity> SelectBusinessActivitiesByCompany(this IRenveFenDbContext db, int companyID)
        {
            // Result is an unbounded list; an unknown companyID yields an empty list, not null.
            List<BusinessActivity> lst = db.Database.SqlQuery<BusinessActivity>(BUSINESSACTIVITIES_SELECT_BY_COMPANY, companyID).ToList(); 
            return lst;
        }

#if OTHER_VERSION // other version of IsFirstCalculation (its body is written for the other entity set); the copy built is the one in FetchHelper.TaxPeriodAndYearFetches.cs
        public async static Task<Boolean> IsFirstCalculation(this IRenveFenDbContext db, CalcHeader calculation)
        {
            Boolean isFirstCalc = false;
            // Any existing before gets the other calculations (if catch-up) or any existing that became a first estimation

            /// Gets the version 
            int versionID = await 
                        db.ProvHeader
                            .Where(ph => ph.ProvHeaderID == calculation.ProvHeaderID)
                            .Select(ph => ph.ProvVersionID)
                            .FirstOrDefaultAsync();

            // Gets the previous calculation 

            // THis gets the any of the same Taxyear BUT INNACTIVE and a number of other conditions.
            Boolean previousExists = false;

            // previousExists is never set after its declaration, so this method always returns
            // true; the version lookup above does not affect the result.
            isFirstCalc = !previousExists;

            return isFirstCalc; 
        }
#endif

#if OTHER_VERSION // other version of SelectCalcHeaderLastByTaxYear (its body is written for the other entity set); the copy built is the one in FetchHelper.LastAndPreviousCalcHeaders.cs
        public async static Task<CalcHeader> SelectCalcHeaderLastByTaxYear(this IRenveFenDbContext db, int taxYearId)
        {
            // Both the calculation and its provision version must be out of DRAFT; a final
            // calculation under a draft version is excluded.
            var query = from c in db.CalcHeader
                        join pv in db.ProvHeader on c.ProvHeaderID equals pv.ProvHeaderID
                        join v in db.ProvVersion on pv.ProvVersionID equals v.ProvVersionID
                        where 
                            c.Active
                            && v.TaxYearID == taxYearId
                            && c.CalcStatus != "DRAFT"
                            && v.Status != "DRAFT" 
                        orderby c.CalcHeaderID descending
                        select c;
            // The whole filtered set is loaded and the first row taken in memory, so the row with
            // the highest CalcHeaderID wins; returns null when no active, non-draft calculation
            // exists for the tax year.
            CalcHeader calc = (await query.ToListAsync()).FirstOrDefault(); 
            return calc;
        }
#endif

#if OTHER_VERSION // other version of SelectCalcHeaderPreviousByCalculation (its body is written for the other entity set); the copy built is the one in FetchHelper.LastAndPreviousCalcHeaders.cs
        public async static Task<CalcHeader> SelectCalcHeaderPreviousByCalculation(this IRenveFenDbContext db, int calcHeaderId)
        {
            // Earlier means a lower CalcHeaderID, not a date, and it is not restricted to the same
            // provision or tax year.
            var query = from c in db.CalcHeader
                    where 
                        c.Active
                        && c.CalcHeaderID < calcHeaderId
                        && (c.CalcStatus == "COMPLETE" || c.CalcStatus == "ERROR-COMPLETETAKEN")  // until now
                    orderby c.CalcHeaderID descending
                    select c;
            // Returns the nearest lower-ID active calculation that is COMPLETE or
            // ERROR-COMPLETETAKEN, or null if there is none; the list is materialised before
            // FirstOrDefault, so every earlier match is read.
            return (await query.ToListAsync()).FirstOrDefault();
        }
#endif

        #endregion

    }
}
