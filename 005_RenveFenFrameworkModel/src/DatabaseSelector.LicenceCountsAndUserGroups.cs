/*
 * Reads company names, users, user groups and user-to-group links through an Entity Framework
 * context. Company lists come from LINQ filters and are materialised at once; the rest run SQL
 * text constants. Select methods use Database.SqlQuery, whose rows the context does not track,
 * while Track methods query the entity set so the returned row is tracked.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model
{
    public static partial class DatabaseSelector
    {
        /// <summary>
        /// A company counts only if at least one tax year has at least one tax period.
        /// </summary>
        public static IEnumerable<string> GetRenveFenLicencedEntites(this IRenveFenDbContext db) =>  db.Company
            .Where(x => x.TaxYear.Any(y => y.TaxPeriod.Any())).Select(x => x.CompanyName)
            .ToList();

        /// <summary>
        /// The name list is loaded in full, then counted in memory.
        /// </summary>
        public static int GetCarbonXUsedlicenceCountForEntities(this IRenveFenDbContext db) => 
            db.GetCarbonXLicencedEntities().Count();


        public static IEnumerable<string> GetCarbonXLicencedEntities(this IRenveFenDbContext db) => db.Company.Where(x => x.DataProviderId!= null).Select(x => x.CompanyName).ToList();
    

        public static Dictionary<int, string> SelectAllUserNames(this IRenveFenDbContext db)
        {
            var users = db.Database.SqlQuery<User>(USERS_SELECT_ALL).ToList();

            var userNames = new Dictionary<int, string>();
            foreach (User user in users)
            {
                // A repeated UserID keeps the last row's name; a null name part concatenates as
                // empty.
                userNames[user.UserID] = user.FirstName + " " + user.LastName;
            }
            return userNames;
        }

        /// <summary>
        /// SingleOrDefault throws on several matches; no match gives a new, untracked User with
        /// default values.
        /// </summary>
        public static User TrackUser(this IRenveFenDbContext db, int userID) => db.User.SqlQuery(USER_SELECT, userID).SingleOrDefault()
                        ?? new User();

        public static List<UserGroup> SelectAllUserGroups(this IRenveFenDbContext db) => db.Database.SqlQuery<UserGroup>(USERGROUPS_SELECT_ALL).ToList();

        public static UserGroup TrackUserGroup(this IRenveFenDbContext db, int userGroupID) => db.UserGroup.SqlQuery(USERGROUP_SELECT, userGroupID).SingleOrDefault()
                        ?? new UserGroup();

        public static List<UserUserGroup> SelectAllUserUserGroups(this IRenveFenDbContext db) => db.Database.SqlQuery<UserUserGroup>(USERUSERGROUPS_SELECT_ALL).ToList();

        public static List<UserUserGroup> SelectUserUserGroupsByUserGroup(this IRenveFenDbContext db, int userGroupID) => db.Database.SqlQuery<UserUserGroup>(USERUSERGROUPS_SELECT_BY_USERGROUP, userGroupID).ToList();

        public static UserUserGroup TrackUserUserGroup(this IRenveFenDbContext db, int userUserGroupID) => db.UserUserGroup.SqlQuery(USERUSERGROUP_SELECT, userUserGroupID).SingleOrDefault() ?? new UserUserGroup();
    }
}
