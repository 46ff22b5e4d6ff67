/*
 * Deletes users, user groups and user-group memberships, and reads a few lookup lists. Each delete
 * first checks the caller's screen lock and, in a finally block, releases that lock when it is
 * once-off. User deletion removes the user's setting (when its CreatedByUserID is nonzero) and the
 * user row, saves, and only then deletes the membership account by name. The read methods check
 * for the "CarbonX User" role, list distinct audit entity types, and serialize all business
 * activities to unformatted XML under a "bal" root.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;
using RenveFen.Data;
using System.Web.Security;

namespace RenveFen.Logic
{
    public static partial class ManagerLogic
    {
        public static async Task DeleteUser(IRenveFenDbContext db, int userID, LockInfo lockInfo)
        {
            // Check for valid lock
            await AccessLogic.GetLockOrFail(db, lockInfo);
            // The outer finally releases a once-off lock even when the ApplicationExceptions below
            // are thrown.
            try
            {
                try
                {
                    var ust = DatabaseSelector.TrackUserSettingByUser(db, userID);
                    // A setting whose CreatedByUserID is 0 is not removed.
                    if (ust.CreatedByUserID != 0)
                    {
                        db.UserSetting.Remove(ust);
                    }

                    var user = DatabaseSelector.TrackUser(db, userID);
                    // The name is read before Remove so the membership account can still be
                    // deleted after the save.
                    var userName = user.UserName;
                    db.User.Remove(user);
                    await db.SaveChangesAsync();
                    // This runs only after SaveChangesAsync succeeds, so a false result throws
                    // while the database rows are already deleted.
                    if (!Membership.DeleteUser(userName))
                        throw new ApplicationException("Unable to delete user. Please see your system administrator for assistance.");
                }
                catch (System.Data.Entity.Infrastructure.DbUpdateException ex)
                {
                    //If there is an error we need to remove the orphaned child objects or EF will try and recreate these on the DB on next save.
                    db.RemoveDeletedObjectStates();
                    // An UpdateException inside the DbUpdateException is reported as the user
                    // being referenced by other rows; any other cause is reported with its inner
                    // message.
                    if (ex.InnerException is System.Data.Entity.Core.UpdateException)
                    {
                        throw new ApplicationException("Unable to delete the user as they are referenced within calculations and other objects.  If you wish to prevent the user accessing RenveFen, please remove all licences assigned to the user.");
                    }
                    else
                    {
                        throw new ApplicationException("Unable to delete the user as an unexpected error occurred in the database.  The message was:" + Environment.NewLine + ex.InnerException.Message);
                    }
                }
            }
            finally
            {
                // Only once-off locks are released here; other locks stay held for the caller.
                if (lockInfo.OnceOff)
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
        }

        public static async Task DeleteUserGroup(IRenveFenDbContext db, int userGroupID, LockInfo lockInfo)
        {
            // Check for valid lock
            await AccessLogic.GetLockOrFail(db, lockInfo);
            try
            {
                // Unlike DeleteUser, a failed save is not caught here; the exception propagates
                // after the lock is released.
                var it = DatabaseSelector.TrackUserGroup(db, userGroupID);
                db.UserGroup.Remove(it);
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

        public static async Task DeleteUserUserGroup(IRenveFenDbContext db, int userUserGroupID, LockInfo lockInfo)
        {
            // Check for valid lock
            await AccessLogic.GetLockOrFail(db, lockInfo);
            try
            {
                var it = DatabaseSelector.TrackUserUserGroup(db, userUserGroupID);
                db.UserUserGroup.Remove(it);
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

        public static async Task<bool> DoesUserHaveCarbonXRole(IRenveFenDbContext db, int userID)
        {
            var user = await DatabaseSelector.SelectUser(db, userID);
            // The role name must match this exact string.
            return user.UserInRole("CarbonX User");
        }

        public static async Task<IEnumerable<string>> GetAuditEntityList(IRenveFenDbContext db)
        {
            // Distinct runs in the database query, so each entity type appears once.
            return await db.AuditLog.Select(x => x.EntityType).Distinct().ToListAsync();
        }

        public static async Task<string> GetBusinessActivityListXML(IRenveFenDbContext db)
        {
            var list = await DatabaseSelector.SelectAllBusinessActivities(db);

            var result = new RenveFen.Utilities.XmlList("bal");
            foreach (var t in list)
            {
                var child = new RenveFen.Data.BusinessActivity().CopyFrom(t);
                result.Add(child);
            }

            // DisableFormatting writes the XML without indentation or line breaks.
            return result.ToXML().ToString(System.Xml.Linq.SaveOptions.DisableFormatting);
        }
    }
}
