using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Framework.Model
{
    public static partial class FetchHelper
    {
        /// <summary>
        /// Returns a list of username strings that are associated with a company.
        /// </summary>
        /// <param name="db">The database context to use for the query.</param>
        /// <param name="companyId">The ID of the company to find associated users for.</param>
        /// <returns>A list of strings containing username.</returns>
        public static List<string> SelectUsernamesWithAccessToCompany(this IRenveFenDbContext db, int companyId)
        {
            const string methodSignature = "SelectUsernamesWithAccessToCompany(IRenveFenDbContext, Int32)";
            var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
            var parameterNames = new[] { "db", "companyId" };
            var parameterValues = new object[] { db, companyId };
            // Stays zero unless entry tracing runs, so a leave trace can receive zero as its start
            // when ShouldTrace differs between entry and exit.
            long startTimestamp = 0;

            if (FetchHelperTracer.ShouldTrace(methodSignature, traceConfig, parameterNames, parameterValues))
            {
                FetchHelperTracer.TraceEnter(methodSignature, traceConfig, parameterNames, parameterValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }

            List<string> result;

            try
            {
                // Four inner joins: a user appears only if linked through a user group that is
                // itself assigned to the company; users with no group, or groups with no company
                // link, drop out.
                result =
                    db.User.Join(
                        db.UserUserGroup,
                        u => u.UserID,
                        ug => ug.UserID,
                        (u, ug) => new { user = u, group = ug })
                        .Join(
                        db.UserGroup,
                        arg => arg.group.UserGroupID,
                        ug => ug.UserGroupID,
                        (arg, ug) => new { user = arg.user, userGroup = ug })
                        .Join(
                        db.CompanyUserGroup,
                        arg => arg.userGroup.UserGroupID,
                        cug => cug.UserGroupID,
                        (arg, cug) => new { user = arg.user, companyGroup = cug })
                        .Join(
                        db.Company,
                        arg => arg.companyGroup.CompanyID,
                        company => company.CompanyID,
                        (arg, company) => new { user = arg.user, company })
                        .Where(x => x.company.CompanyID == companyId)
                        .Select(x => x.user.UserName)
                        .Distinct()
                        .ToList();
            }
            catch (Exception exception)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { exception };

                if (FetchHelperTracer.ShouldTrace(methodSignature, traceConfig, exceptionNames, exceptionValues))
                {
                    FetchHelperTracer.TraceLeave(methodSignature, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }

                // Rethrow keeps the original stack trace; tracing here only records the failure
                // and never swallows it.
                throw;
            }

            // The result is traced under a single null name, distinct from the named parameters
            // traced on entry and the "$exception" name used on failure.
            var resultNames = new string[] { null };
            var resultValues = new object[] { result };

            if (FetchHelperTracer.ShouldTrace(methodSignature, traceConfig, resultNames, resultValues))
            {
                FetchHelperTracer.TraceLeave(methodSignature, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), resultNames, resultValues);
            }

            return result;
        }



#if OTHER_VERSION // other version of SelectUsersWithAccessToCompany (its body is written for the other entity set); the copy built is the one in FetchHelper.SelectUsersWithAccessToCompany.cs
        /// <summary>
        /// Returns a list of users associated with a specific company.
        /// </summary>
        /// <param name="db">The database context used to query the data.</param>
        /// <param name="companyId">The unique identifier of the company.</param>
        /// <returns>A list of User objects associated with the company.</returns>
        public static async Task<List<User>> SelectUsersWithAccessToCompany(this IRenveFenDbContext db, int companyId)
        {
            const string methodSignature = "SelectUsersWithAccessToCompany(IRenveFenDbContext, Int32)";
            var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
            var parameterNames = new[] { "db", "companyId" };
            var parameterValues = new object[] { db, companyId };
            // Unlike the synchronous helper, the start time is always taken, so the leave trace
            // gets a real duration even if entry tracing was skipped.
            long startTimestamp = Stopwatch.GetTimestamp();

            if (FetchHelperTracer.ShouldTrace(methodSignature, traceConfig, parameterNames, parameterValues))
            {
                FetchHelperTracer.TraceEnter(methodSignature, traceConfig, parameterNames, parameterValues);
            }

            List<User> result;

            try
            {
                // Include loads company groups, their groups, user groups and users in one round
                // trip, so the in-memory SelectMany below triggers no further queries.
                var company =
                    await db.Company
                        .Include(x => x.CompanyGroup.Select(y => y.Group.UserGroup.Select(z => z.User)))
                        .Where(x => x.CompanyID == companyId)
                        .FirstOrDefaultAsync();

                // An unknown company yields an empty list rather than null, matching the
                // synchronous helper's empty result.
                result = company == null
                    ? new List<User>()
                    : company.CompanyGroup
                        .SelectMany(y => y.Group.UserGroup.Select(z => z.User))
                        .Distinct()
                        .ToList();
            }
            catch (Exception exception)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { exception };

                if (FetchHelperTracer.ShouldTrace(methodSignature, traceConfig, exceptionNames, exceptionValues))
                {
                    FetchHelperTracer.TraceLeave(methodSignature, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }

                throw;
            }

            var resultNames = new string[] { null };
            var resultValues = new object[] { result };

            if (FetchHelperTracer.ShouldTrace(methodSignature, traceConfig, resultNames, resultValues))
            {
                FetchHelperTracer.TraceLeave(methodSignature, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), resultNames, resultValues);
            }

            return result;
        }
#endif
    }
}
