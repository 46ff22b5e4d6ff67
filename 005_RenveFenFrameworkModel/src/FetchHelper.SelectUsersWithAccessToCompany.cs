/*
 * Finds the users who can reach a given company through group membership by joining users to
 * user-group links, groups, company-group links and companies, then filtering on the company id.
 */
#nullable enable

#region Imports

using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;

#endregion Imports

namespace RenveFen.Framework.Model
{
    public static partial class FetchHelper
    {
        #region Functions

        public static async Task<List<User>> SelectUsersWithAccessToCompany(this IRenveFenDbContext db, int companyId)
        {
            // Inner joins drop users without a group chain to a company; Distinct collapses
            // repeats, so a user in two groups both linked to the company appears once rather than
            // twice.
            var users = await db.User
                .Join(db.UserUserGroup, user => user.UserID, group => group.UserID, (user, group) => new { user, group })
                .Join(db.UserGroup, arg => arg.group.UserGroupID, group => group.UserGroupID, (arg, userGroup) => new { arg.user, userGroup })
                .Join(db.CompanyUserGroup, arg => arg.userGroup.UserGroupID, group => group.UserGroupID, (arg, companyGroup) => new { arg.user, companyGroup })
                .Join(db.Company, arg => arg.companyGroup.CompanyID, company => company.CompanyID, (arg, company) => new { arg.user, company })
                .Where(x => x.company.CompanyID == companyId).Select(x => x.user)
                .Distinct()
                .ToListAsync();

            // An unknown company id or no matching users yields an empty list, not null.
            return users;
        }

        #endregion Functions
    }
}
