using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Data.Entity;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model
{
    public static partial class FetchHelper
    {
        private static readonly RenveFen.Tracer.Serilog.Adapters.LoggerAdapter LOG = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(FetchHelper));
#if OTHER_VERSION // other version of SelectTaxYearsForGroupByCompanyAndDateRange; the copy built is the extension method in FetchHelper.TaxPeriodQueries.cs
        public static async Task<List<TaxYear>> SelectTaxYearsForGroupByCompanyAndDateRange(IRenveFenDbContext db, int companyID, DateTime startDate, DateTime endDate)
        {
            using (LOG.RecordTrace(new Tuple<string, string>("traceLevel", "1")))
            {
                // Periods are fetched first because the join below runs against this materialized
                // list.
                var taxPeriodsInRange = await SelectTaxPeriodsForGroupByCompanyAndDateRange(db, companyID, startDate, endDate);
                // The join yields one row per matching tax period, so a year with several periods
                // in range appears more than once until Distinct collapses it; ordering comes
                // after Distinct so the result is sorted by start date. An empty period list gives
                // an empty result.
                return DatabaseSelector.SelectTaxYearsByCompany(db, companyID).Join(taxPeriodsInRange, ty => ty.TaxYearID, tp => tp.TaxYearID, (ty, tp) => ty).Distinct().OrderBy(y => y.StartDate).ToList();
            }
        }
#endif

#if OTHER_VERSION // other version of SelectUserGroupsAccessibleByUser; the copy built is the extension method in FetchHelper.RTCItemsAndUserAccess.cs
        /// <summary>
        /// Distinct returns each group once even when the user has more than one link row to it.
        /// </summary>
        public static async Task<List<UserGroup>> SelectUserGroupsAccessibleByUser(IRenveFenDbContext db, int userID)
        {
            using (LOG.RecordTrace(new Tuple<string, string>("traceLevel", "1")))
            {
                return await db.UserGroup
                   .Join(
                       db.UserUserGroup,
                       ug => ug.UserGroupID,
                       uug => uug.UserGroupID,
                       (ug, uug) => new { ug, uug }
                   )
                   .Where(x => x.uug.UserID == userID)
                   .Select(x => x.ug)
                   .Distinct()
                   .ToListAsync(); ;
            }
        }
#endif

        /// <summary>
        /// A user reaches a company through any of their groups, so one user can match through
        /// several groups; Distinct returns each user once.
        /// </summary>
        public static async Task<List<User>> SelectUsersByCompany(IRenveFenDbContext db, int companyId)
        {
            using (LOG.RecordTrace(new Tuple<string, string>("traceLevel", "1")))
            {
                return await db.User
                .Join(
                    db.UserUserGroup,
                    u => u.UserID,
                    uug => uug.UserID,
                    (u, uug) => new { u, uug }
                )
                .Join(
                    db.CompanyUserGroup,
                    x => x.uug.UserGroupID,
                    ugc => ugc.UserGroupID,
                    (x, ugc) => new { x.u, ugc }
                )
                .Where(x => x.ugc.CompanyID == companyId)
                .Select(x => x.u)
                .Distinct().ToListAsync();
            }
        }
    }
}
