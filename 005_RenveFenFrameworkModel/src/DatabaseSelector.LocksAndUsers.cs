namespace RenveFen.Framework.Model
{
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Web.Security;
    using Entities;
    using System;

    /// <summary> Class for retrieving Locks from the Database </summary>
    public static partial class DatabaseSelector
    {
        #region Lock Functions

        /// <summary>
        /// Returns the lock with the given calc type and item id.
        /// </summary>
        /// <param name="db">The database to query.</param>
        /// <param name="calculationType">The type of calculation to find.</param>
        /// <param name="itemID">The ID of the item to find.</param>
        /// <returns>The lock found with the given calculation type and item.</returns>
        public static Lock SelectLockByCalculationTypeAndItem(this IRenveFenDbContext db, string calculationType, long itemID)
        {
            // SingleOrDefault returns null when no lock exists for this pair and throws if more
            // than one matches. Callers therefore depend on each calculation type and item having
            // at most one lock.
            return db.Lock.SingleOrDefault(x => x.CalculationType == calculationType && x.ItemID == itemID);
        }

        /// <summary>
        /// Returns a lock with the given lock Id.
        /// </summary>
        /// <param name="db">The database to query.</param>
        /// <param name="lockID">The lock Id to retrieve.</param>
        /// <returns>The lock with the given Id.</returns>
        public static Lock TrackLock(this IRenveFenDbContext db, Guid lockID)
        {
            // Returns null for an unknown id. A duplicate id throws instead of returning one of
            // the rows.
            return db.Lock.SingleOrDefault(x => x.LockID == lockID);
        }

        /// <summary>
        /// Returns the lock with the given calc type and item id.
        /// </summary>
        /// <param name="db">The database to query.</param>
        /// <param name="calculationType">The type of calculation to find.</param>
        /// <param name="itemID">The ID of the item to find.</param>
        /// <returns>The lock found with the given calculation type and item.</returns>
        public static Lock TrackLockByCalculationTypeAndItem(this IRenveFenDbContext db, string calculationType, long itemID)
        {
            // The query is the same as in SelectLockByCalculationTypeAndItem, with the same null
            // and duplicate behaviour. A change to one should be made in both.
            return db.Lock.SingleOrDefault(x => x.CalculationType == calculationType && x.ItemID == itemID);
        }

        /// <summary>
        /// Returns a list of locks created by the given user with the most recent first.
        /// </summary>
        /// <param name="db">The database to query.</param>
        /// <param name="userID">The ID of the user to track.</param>
        /// <returns>A list of locks created by the given user.</returns>
        public static List<Lock> TrackLocksByUser(this IRenveFenDbContext db, int userID)
        {
            // Newest edit first. An empty list, never null, comes back when the user holds no
            // locks.
            return db.Lock
                .Where(x => x.CreatedByUserID == userID)
                .OrderByDescending(x => x.DateModified)
                .ToList();
        }

        #endregion

        #region LoginRef Functions

        /// <summary>
        /// Returns the login reference for the given user ID.
        /// </summary>
        /// <param name="db">The database to query.</param>
        /// <param name="userID">The ID of the user to track.</param>
        /// <returns>A login reference corresponding to the given user ID.</returns>
        public static LoginRef TrackLoginRefByUser(this IRenveFenDbContext db, int userID)
        {
            // Expects at most one login reference per user. Null means none exists, and two or
            // more throw.
            return db.LoginRef.SingleOrDefault(x => x.UserID == userID);
        }

        /// <summary>
        /// Returns a list of login references with the most recent first.
        /// </summary>
        /// <param name="db">The database to query.</param>
        /// <param name="instanceID">The ID of the instance to track.</param>
        /// <returns>A list of login references corresponding to the given instance.</returns>
        public static List<LoginRef> TrackLoginRefsByInstance(this IRenveFenDbContext db, Guid instanceID)
        {
            // Ordered by DateModified with the newest first. No match gives an empty list.
            return db.LoginRef
                .Where(x => x.InstanceID == instanceID)
                .OrderByDescending(x => x.DateModified)
                .ToList();
        }

        #endregion

        #region User Functions

        /// <summary>
        /// Get all users from the database.
        /// </summary>
        /// <param name="db">The database to query.</param>
        /// <returns>A list of users.</returns>
        public static async Task<List<User>> SelectAllUsers(this IRenveFenDbContext db)
        {
            // Loads the whole User table into memory in one query.
            return await db.User.ToListAsync();
        }

        /// <summary>
        /// Get user by user ID.
        /// </summary>
        /// <param name="db">The database to query.</param>
        /// <param name="userID">The ID of the user.</param>
        /// <returns>The user with the given ID.</returns>
        public static async Task<User> SelectUser(this IRenveFenDbContext db, int userID)
        {
            // An empty User when no user has this id (as the DatabaseSelector.AsyncTaxPeriodAndProvHeaderSelects.cs copy gives it), since callers
            // read its names without a null check, e.g. for the recipient 0 of a screen's empty review task.
            return await db.User.SingleOrDefaultAsync(user => user.UserID == userID) ?? new User();
        }

        /// <summary>
        /// Get user by username.
        /// </summary>
        /// <param name="db">The database to query.</param>
        /// <param name="userName">The username to query.</param>
        /// <returns>The user with the given username.</returns>
        public static async Task<User> SelectUserByUserName(this IRenveFenDbContext db, string userName)
        {
            // A duplicate user name throws, and a missing one gives null. Whether the match
            // ignores case depends on the database collation.
            return await db.User.SingleOrDefaultAsync(user => user.UserName == userName);
        }

        /// <summary>
        /// Get user by user ID.
        /// </summary>
        /// <param name="db">The database to query.</param>
        /// <param name="id">The ID of the user.</param>
        /// <returns>The user with the given user ID.</returns>
        public static User SelectUserByUserId(this IRenveFenDbContext db, int id)
        {
            // Synchronous form of SelectUser, with the same null result for an unknown id.
            return db.User.SingleOrDefault(user => user.UserID == id);
        }

        /// <summary>
        /// Get users that are active.
        /// </summary>
        /// <param name="db">The database to query.</param>
        /// <returns>A list of users that are active.</returns>
        public static List<User> SelectUsersActive(this IRenveFenDbContext db)
        {
            // The rows come from raw SQL in USERS_SELECT_ACTIVE rather than a LINQ filter, so its
            // column names must match the User properties for SqlQuery to fill them. Entities
            // loaded this way are not tracked by the context.
            return db.Database.SqlQuery<User>(USERS_SELECT_ACTIVE).ToList();
        }

        /// <summary>
        /// For the given user role, get all associated users
        /// </summary>
        /// <param name="db">The database to query.</param>
        /// <param name="role">The role of the user.</param>
        /// <returns>A list of users with the given role.</returns>
        public static string[] GetUserWithRole(this IRenveFenDbContext db, string role)
        {
            // Roles.FindUsersInRole matches the second argument as a name pattern; "%" is passed
            // so every user in the role matches, not one named user. The db parameter is not used,
            // so results come from the configured role provider rather than this context.
            return Roles.FindUsersInRole(role, "%");
        }

        /// <summary>
        /// Get the roles for the given user, for the active application
        /// </summary>
        /// <param name="db">The database to query.</param>
        /// <param name="username">The user to query.</param>
        /// <returns>A list roles.</returns>
        public static string[] GetUserRoles(this IRenveFenDbContext db, string username)
        {
            // Only the role provider is consulted here, for its configured application, and db
            // plays no part. An unknown user gets whatever that provider returns, not an exception
            // from this method.
            return Roles.GetRolesForUser(username);
        }

        /// <summary>
        /// Gets the count of used licences for entities
        /// </summary>
        /// <param name="db">The database to query.</param>
        /// <returns>Count</returns>
        public static int GetRenvefenUsedlicenceCountForEntities(this IRenveFenDbContext db)
        {
            // The count is taken on whatever GetRenveFenLicencedEntites returns, so what counts as
            // licensed is decided there.
            return GetRenveFenLicencedEntites(db).Count();
        }
        #endregion
    }
}
