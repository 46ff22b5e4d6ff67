#region

using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;
using LogManager = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter;

#endregion

// ReSharper disable InconsistentNaming

namespace RenveFen.Framework.Model
{
    public static partial class FetchHelper
    {
        private static readonly LoggerAdapter TraceLogger = LogManager.GetLogger(typeof(FetchHelper));

#if OTHER_VERSION // other version of TraceConfiguration; the copy built is the one in FetchHelper.DISBSGLRItemsToMap.cs
        private static Tuple<string, string>[] TraceConfiguration()
        {
            // A new array is built on each call, so a caller cannot change the shared trace
            // settings.
            return new[] {Tuple.Create("traceLevel", "1")};
        }
#endif

        public static async Task<List<Group>> SelectGroupsByCompany(this IRenveFenDbContext db, int companyId)
        {
            const string methodInfo = "SelectGroupsByCompany(IRenveFenDbContext, Int32)";
            TraceLogger.TraceEnter(methodInfo, TraceConfiguration(), new[] {"db", "companyId"}, new object[] {db, companyId});
            // Raw Stopwatch ticks. TraceLeave receives both the start and end stamps to compute
            // the elapsed time.
            var startTicks = Stopwatch.GetTimestamp();

            List<Group> groups;
            try
            {
                // Distinct runs before OrderBy because it does not keep a prior ordering. A group
                // linked to the same company through several CompanyGroup rows still appears once,
                // sorted by GroupName.
                groups = await db.Group
                                 .Join(db.CompanyGroup,
                                       g => g.GroupID,
                                       cg => cg.GroupID,
                                       (g, cg) => new
                                       {
                                           g, cg
                                       })
                                 .Where(h => h.cg.CompanyID == companyId)
                                 .Select(h => h.g)
                                 .Distinct()
                                 .OrderBy(g => g.GroupName)
                                 .ToListAsync();
            }
            catch (Exception ex)
            {
                // The exception is traced as the leave value and then rethrown with "throw;",
                // which keeps the original stack trace.
                TraceLogger.TraceLeave(methodInfo, TraceConfiguration(), startTicks, Stopwatch.GetTimestamp(), new[] {"$exception"}, new object[] {ex});
                throw;
            }

            // A null parameter name marks the traced object as the return value, not as an
            // argument.
            TraceLogger.TraceLeave(methodInfo, TraceConfiguration(), startTicks, Stopwatch.GetTimestamp(), new string[] {null}, new object[] {groups});
            return groups;
        }

        public static async Task<List<string>> SelectGroupsByUserInUserGroup(this IRenveFenDbContext db, int userID)
        {
            const string methodInfo = "SelectGroupsByUserInUserGroup(IRenveFenDbContext, Int32)";
            TraceLogger.TraceEnter(methodInfo, TraceConfiguration(), new[] {"db", "userID"}, new object[] {db, userID});
            var startTicks = Stopwatch.GetTimestamp();

            // Starts empty so a user who reaches nothing gets an empty list. Names follow the
            // order in which groups were read, not sorted.
            var groupNames = new List<string>();
            try
            {
                var userGroupIds = await db.UserGroup
                                           .Join(db.UserUserGroup,
                                                 x => x.UserGroupID,
                                                 x => x.UserGroupID,
                                                 (userGroup, userUserGroup) => new
                                                 {
                                                     userGroup, userUserGroup
                                                 })
                                           .Where(x => x.userUserGroup.UserID == userID)
                                           .Select(x => x.userGroup.UserGroupID)
                                           .ToListAsync();

                // The in-memory userGroupIds list is sent to the query as a Contains filter. If
                // the user belongs to no user group, companyIds comes back empty, and only groups
                // without companies pass the later test.
                var companyIds = db.CompanyUserGroup
                                   .Join(db.Company,
                                         x => x.CompanyID,
                                         x => x.CompanyID,
                                         (companyUserGroup, company) => new
                                         {
                                             companyUserGroup, company
                                         })
                                   .Where(x => userGroupIds.Contains(x.companyUserGroup.UserGroupID))
                                   .Select(x => x.company.CompanyID)
                                   .Distinct()
                                   .ToList();

                // GroupJoin keeps groups that have no CompanyGroup rows, with an empty CompanyIds.
                // Every group is loaded into memory, and the subset test runs client-side.
                var groups = db.Group
                               .GroupJoin(db.CompanyGroup,
                                          x => x.GroupID,
                                          x => x.GroupID,
                                          (group, companyGroup) => new
                                          {
                                              group.GroupName,
                                              CompanyIds = companyGroup.Select(x => x.CompanyID)
                                          })
                               .ToList();

                foreach (var group in groups)
                {
                    // A group qualifies only when every company linked to it is in the user's
                    // reachable set. A group with no linked companies yields an empty Except, so
                    // it is always included.
                    if (!group.CompanyIds.Except(companyIds).Any())
                    {
                        groupNames.Add(group.GroupName);
                    }
                }
            }
            catch (Exception ex)
            {
                TraceLogger.TraceLeave(methodInfo, TraceConfiguration(), startTicks, Stopwatch.GetTimestamp(), new[] {"$exception"}, new object[] {ex});
                throw;
            }

            TraceLogger.TraceLeave(methodInfo, TraceConfiguration(), startTicks, Stopwatch.GetTimestamp(), new string[] {null}, new object[] {groupNames});
            return groupNames;
        }
    }
}
