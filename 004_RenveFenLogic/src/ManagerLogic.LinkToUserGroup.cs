namespace RenveFen.Logic
{
    #region Using

    using Data;
    using Framework.Model;
    using Framework.Model.Entities;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Global;
    using RenveFen.Tracer.Serilog.Adapters;
    using System.Diagnostics;
    using User = RenveFen.Data.User;
    using Company = RenveFen.Framework.Model.Entities.Company;
    using CompanyUserGroup = RenveFen.Framework.Model.Entities.CompanyUserGroup;
    using UserUserGroup = RenveFen.Framework.Model.Entities.UserUserGroup;

    #endregion

    public static partial class ManagerLogic
    {
        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(ManagerLogic));

        public static async Task LinkCompaniesToUserGroup(IRenveFenDbContext db, int userGroupID, List<Company> companies, LockInfo lockInfo)
        {
            const string methodInfo = "LinkCompaniesToUserGroup(IRenveFenDbContext, Int32, List`1, LockInfo)";
            // The start timestamp is paired with an end timestamp in TraceLeave so the elapsed
            // time can be reported on both the success and failure paths.
            long startTicks = Stopwatch.GetTimestamp();
            logger.TraceEnter(methodInfo, new[] { Tuple.Create("traceLevel", "1") }, new string[] { "db", "userGroupID", "companies", "lockInfo" }, new object[] { db, userGroupID, companies, lockInfo });
            Exception traceError = null;
            try
            {
                await AccessLogic.GetLockOrFail(db, lockInfo);

                // This inner try starts only after the lock is obtained. If GetLockOrFail throws,
                // nothing here runs and no release is attempted.
                try
                {
                    // Each link is logged as it is created, but everything is written by the
                    // single save below. An empty list reaches the save with no new links.
                    foreach (var company in companies)
                    {
                        var newCompanyUserGroup = db.CompanyUserGroup.Create();
                        db.CompanyUserGroup.Add(newCompanyUserGroup);
                        LogLogic.LogChange<CompanyUserGroup>(db.TransactionID, newCompanyUserGroup.CompanyUserGroupID, lockInfo.UserID, newCompanyUserGroup, id => { id.CompanyID = company.CompanyID; id.UserGroupID = userGroupID; });
                    }

                    await db.SaveChangesAsync();
                }
                finally
                {
                    // A one-off lock is released even when a change or the save throws. After such
                    // a throw, the exception still goes on to the outer catch.
                    if (lockInfo.OnceOff)
                    {
                        await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                    }
                }
            }
            catch (Exception ex__log4c)
            {
                // Recording the error here stops the outer finally from writing a second leave
                // entry for the same call.
                traceError = ex__log4c;
                logger.TraceLeave(methodInfo, new[] { Tuple.Create("traceLevel", "1") }, startTicks, Stopwatch.GetTimestamp(), new string[] { "$exception" }, new object[] { ex__log4c });
                throw;
            }
            finally
            {
                // This runs on every exit, including an early return, so it writes the single
                // normal leave entry only when no exception was caught.
                if (traceError == null)
                {
                    logger.TraceLeave(methodInfo, new[] { Tuple.Create("traceLevel", "1") }, startTicks, Stopwatch.GetTimestamp(), null, null);
                }
            }
        }

        public static async Task LinkUsersToUserGroup(IRenveFenDbContext db, int userGroupID, List<User> users, LockInfo lockInfo)
        {
            const string methodInfo = "LinkUsersToUserGroup(IRenveFenDbContext, Int32, List`1, LockInfo)";
            long startTicks = Stopwatch.GetTimestamp();
            logger.TraceEnter(methodInfo, new[] { Tuple.Create("traceLevel", "1") }, new string[] { "db", "userGroupID", "users", "lockInfo" }, new object[] { db, userGroupID, users, lockInfo });
            Exception traceError = null;
            try
            {
                await AccessLogic.GetLockOrFail(db, lockInfo);

                // This has the same lock scope as the company version: release is attempted only
                // after the lock is obtained, and always for a one-off lock.
                try
                {
                    foreach (var user in users)
                    {
                        var newUserUserGroup = db.UserUserGroup.Create();
                        db.UserUserGroup.Add(newUserUserGroup);
                        LogLogic.LogChange<UserUserGroup>(db.TransactionID, newUserUserGroup.UserUserGroupID, lockInfo.UserID, newUserUserGroup, id => { id.UserID = user.ID; id.UserGroupID = userGroupID; });
                    }

                    // A single save writes all links from the loop together.
                    await db.SaveChangesAsync();
                }
                finally
                {
                    if (lockInfo.OnceOff)
                    {
                        await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                    }
                }
            }
            catch (Exception ex__log4c)
            {
                traceError = ex__log4c;
                logger.TraceLeave(methodInfo, new[] { Tuple.Create("traceLevel", "1") }, startTicks, Stopwatch.GetTimestamp(), new string[] { "$exception" }, new object[] { ex__log4c });
                throw;
            }
            finally
            {
                if (traceError == null)
                {
                    logger.TraceLeave(methodInfo, new[] { Tuple.Create("traceLevel", "1") }, startTicks, Stopwatch.GetTimestamp(), null, null);
                }
            }
        }

#if OTHER_VERSION // another copy of this member is built from ManagerLogic.IncomeCategoryPassthroughs.cs
        public static async Task MoveCompanyIncomeCategoryDown(IRenveFenDbContext db, int companyIncomeCategoryID, LockInfo lockInfo)
        {
            const string methodInfo = "MoveCompanyIncomeCategoryDown(IRenveFenDbContext, Int32, LockInfo)";
            long startTicks = Stopwatch.GetTimestamp();
            logger.TraceEnter(methodInfo, new[] { Tuple.Create("traceLevel", "1") }, new string[] { "db", "companyIncomeCategoryID", "lockInfo" }, new object[] { db, companyIncomeCategoryID, lockInfo });
            Exception traceError = null;
            try
            {
                await AccessLogic.GetLockOrFail(db, lockInfo);

                try
                {
                    CompanyIncomeCategory incomeCategory = DatabaseSelector.SelectCompanyIncomeCategory(db, companyIncomeCategoryID);
                    List<CompanyIncomeCategory> allCompanyIncomeCategories = DatabaseSelector.TrackCompanyIncomeCategoriesByCompany(db, incomeCategory.CompanyID);
                    int index = allCompanyIncomeCategories.FindIndex((x) => x.CompanyIncomeCategoryID == companyIncomeCategoryID);
                    // There is nothing to do when the item is missing or already last. The return
                    // still runs the inner finally, so a one-off lock is released and a normal
                    // leave entry is traced.
                    if (index == -1 || index == allCompanyIncomeCategories.Count - 1)
                    {
                        return;
                    }
                    // Taking the instance from the tracked list means the object that is moved and
                    // renumbered is the one the list holds.
                    incomeCategory = allCompanyIncomeCategories[index];
                    allCompanyIncomeCategories.Remove(incomeCategory);
                    // The insert index counts after the removal. For [A,B,C] with A at 0, the
                    // removal gives [B,C] and inserting at 1 gives [B,A,C].
                    allCompanyIncomeCategories.Insert(index + 1, incomeCategory);
                    // Positions are reassigned from the new list order before saving, so the swap
                    // and the renumbering are persisted by one SaveChanges.
                    RenumberCompanyIncomeCategoriesPassthrough(db, allCompanyIncomeCategories, lockInfo.UserID);
                    await db.SaveChangesAsync();
                }
                finally
                {
                    if (lockInfo.OnceOff)
                    {
                        await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                    }
                }
            }
            catch (Exception ex__log4c)
            {
                traceError = ex__log4c;
                logger.TraceLeave(methodInfo, new[] { Tuple.Create("traceLevel", "1") }, startTicks, Stopwatch.GetTimestamp(), new string[] { "$exception" }, new object[] { ex__log4c });
                throw;
            }
            finally
            {
                if (traceError == null)
                {
                    logger.TraceLeave(methodInfo, new[] { Tuple.Create("traceLevel", "1") }, startTicks, Stopwatch.GetTimestamp(), null, null);
                }
            }
        }
#endif

#if OTHER_VERSION // another copy of this member is built from ManagerLogic.IncomeCategoryPassthroughs.cs
        public static async Task MoveCompanyIncomeCategoryToBottom(IRenveFenDbContext db, int companyIncomeCategoryID, LockInfo lockInfo)
        {
            const string methodInfo = "MoveCompanyIncomeCategoryToBottom(IRenveFenDbContext, Int32, LockInfo)";
            long startTicks = Stopwatch.GetTimestamp();
            logger.TraceEnter(methodInfo, new[] { Tuple.Create("traceLevel", "1") }, new string[] { "db", "companyIncomeCategoryID", "lockInfo" }, new object[] { db, companyIncomeCategoryID, lockInfo });
            Exception traceError = null;
            try
            {
                await AccessLogic.GetLockOrFail(db, lockInfo);

                try
                {
                    CompanyIncomeCategory incomeCategory = DatabaseSelector.SelectCompanyIncomeCategory(db, companyIncomeCategoryID);
                    List<CompanyIncomeCategory> allCompanyIncomeCategories = DatabaseSelector.TrackCompanyIncomeCategoriesByCompany(db, incomeCategory.CompanyID);
                    int index = allCompanyIncomeCategories.FindIndex((x) => x.CompanyIncomeCategoryID == companyIncomeCategoryID);
                    // Only a missing item leaves early. An item that is already last is removed
                    // and appended to the same place, and the list is still renumbered and saved.
                    if (index == -1)
                    {
                        return;
                    }
                    incomeCategory = allCompanyIncomeCategories[index];
                    allCompanyIncomeCategories.Remove(incomeCategory);
                    // Appending puts the item last and shifts the ones after it up by one. For
                    // [A,B,C,D] with B moved, the order becomes [A,C,D,B].
                    allCompanyIncomeCategories.Add(incomeCategory);
                    // Renumbering runs over the whole reordered list, so gaps or duplicates in the
                    // stored positions are replaced by the new order.
                    RenumberCompanyIncomeCategoriesPassthrough(db, allCompanyIncomeCategories, lockInfo.UserID);
                    await db.SaveChangesAsync();
                }
                finally
                {
                    if (lockInfo.OnceOff)
                    {
                        await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                    }
                }
            }
            catch (Exception ex__log4c)
            {
                traceError = ex__log4c;
                logger.TraceLeave(methodInfo, new[] { Tuple.Create("traceLevel", "1") }, startTicks, Stopwatch.GetTimestamp(), new string[] { "$exception" }, new object[] { ex__log4c });
                throw;
            }
            finally
            {
                if (traceError == null)
                {
                    logger.TraceLeave(methodInfo, new[] { Tuple.Create("traceLevel", "1") }, startTicks, Stopwatch.GetTimestamp(), null, null);
                }
            }
        }
#endif
    }
}
