/*
 * Applies edits to user groups and membership user names under a lock. Each method first takes a
 * lock through AccessLogic.GetLockOrFail, then hands a tracked record and its edits, as a lambda,
 * to LogLogic.LogChange together with the transaction ID and the acting user's ID. It then saves
 * every edit in one SaveChangesAsync call. Whatever happens, the finally block releases the lock
 * only when it was marked once-off.
 */
using System;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Linq;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;
using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Logic
{
    public static partial class ManagerLogic
    {
        #region User

        #region Update User Group

        public static async System.Threading.Tasks.Task UpdateUserGroup(IRenveFenDbContext db, RenveFen.Data.UserGroup ug, LockInfo lockInfo)
        {
            // The lock is taken before the try, so if taking it fails the finally block never runs
            // and no release is attempted.
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                var currentUserGroup = db.TrackUserGroup(ug.ID);
                // The group is looked up by the incoming ID, while the log entry is keyed by the
                // tracked record's UserGroupID.
                LogLogic.LogChange(db.TransactionID, (long)currentUserGroup.UserGroupID, lockInfo.UserID, currentUserGroup, u =>
                {
                    u.UserGroupName = ug.Name;
                    u.AccessLevel = ug.AccessLevel;
                    u.AdditionalData = ug.AdditionalData;
                });

                // The three copied fields are stored by one save, so either all of them change or
                // none do.
                await db.SaveChangesAsync();
            }
            finally
            {
                // Only once-off locks are released here, even when the save throws; other locks
                // stay with the caller.
                if (lockInfo.OnceOff)
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
        }

        #endregion

        #region Edit AspNetUsers record.

        public static async System.Threading.Tasks.Task UpdateUserName(IRenveFenDbContext db, string oldUserName, string newUserName, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                //Get the user record.
                SqlConnection.ClearAllPools();
                var membershipUserRecord = db.aspnet_Users.FirstOrDefault(au => au.UserName == oldUserName);
                if (membershipUserRecord != null)
                {
                    LogLogic.LogChange(db.TransactionID, membershipUserRecord.UserId.ToString(), lockInfo.UserID, membershipUserRecord, mu =>
                    {
                        mu.UserName = newUserName;
                    });
                    var membershipRecord = db.aspnet_Membership.FirstOrDefault(m => m.UserId == membershipUserRecord.UserId);
                    // The email follows the rename only when it matched the old name, e.g.
                    // renaming "a@x" to "b@x" turns an email "a@x" into "b@x", while an email
                    // "c@x" stays as it is.
                    if (membershipRecord.Email == oldUserName)
                    {
                        LogLogic.LogChange(db.TransactionID, membershipRecord.UserId.ToString(), lockInfo.UserID, membershipRecord, mu =>
                        {
                            mu.Email = newUserName;
                        });
                    }

                    //Save the changes.
                    await db.SaveChangesAsync();
                    SqlConnection.ClearAllPools();

                }
                else
                {
                    // If no user has the old name, nothing changes and no save happens, but the
                    // finally block still releases a once-off lock.
                    return;
                }
            }
            finally
            {
                if (lockInfo.OnceOff)
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
        }

        #endregion


        #endregion

    }
}
