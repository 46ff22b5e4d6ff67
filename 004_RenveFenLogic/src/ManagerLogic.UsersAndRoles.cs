using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Transactions;
using System.Linq;
using System.Data.Entity;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Data;
using RenveFen.Logic.Licencing;
using System.Transactions;
using System.Web.Security;
using System.Collections.Specialized;
using System.Transactions;
using RenveFen.Tracer.Serilog.Adapters;
using Z.EntityFramework.Extensions;
using Microsoft.AspNet.SignalR;
using System.Collections.Concurrent;
using RenveFen.Utilities;
using Microsoft.SqlServer.Server;
using User = RenveFen.Data.User;
using Company = RenveFen.Framework.Model.Entities.Company;
using Group = RenveFen.Framework.Model.Entities.Group;
using ReferenceCode = RenveFen.Framework.Model.Entities.ReferenceCode;
using TaxYear = RenveFen.Framework.Model.Entities.TaxYear;
/// <summary>
/// The Manager Logic contains all methods relating to User, Group, Role and Reference
/// Code administration
/// </summary>
namespace RenveFen.Logic
{
    public static partial class ManagerLogic
    {
        #region "Companies"

#if OTHER_VERSION // another copy of this member is built from ManagerLogic.LinkToUserGroup.cs
        public static async Task LinkCompaniesToUserGroup(IRenveFenDbContext db, int userGroupID, List<Company> companies, LockInfo lockInfo)
        {
            List<ClientRequest> cls = null;
            CompanyAssignedToUserGroup curCompanyAssigned;

            // RequiresNew keeps these link inserts out of any ambient transaction, so the caller's
            // rollback does not undo them once Complete has run.
            using (var ts = new TransactionScope(TransactionScopeOption.RequiresNew,
                                                    new TransactionOptions()
                                                    {
                                                        IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted
                                                    },
                                                    TransactionScopeAsyncFlowOption.Enabled))
            {
                foreach (Company c in companies)
                {
                    curCompanyAssigned = await db.CompanyAssignedToUserGroups.FirstOrDefaultAsync(uga => uga.UserGroupID == userGroupID &&
                                                                                                    uga.CompanyID == c.CompanyID);
                    if (curCompanyAssigned == null)
                    {
                        // Only the first client request by ClientRequestID is read for each
                        // company. A company that has any client request is never linked here; the
                        // link is added only when none exists.
                        cls = await db.Database.SqlQuery<ClientRequest>("SELECT TOP 1 * FROM [ClientRequest] WHERE [CompanyID] = {0} ORDER BY [ClientRequestID]",
                                                                            c.CompanyID).ToListAsync();

                        if (cls == null || cls.Count == 0)
                        {
                            curCompanyAssigned = new CompanyAssignedToUserGroup()
                            {
                                UserGroupID = userGroupID,
                                CompanyID = c.CompanyID,
                                LastUpdatedBy = lockInfo.LockUserID,
                                DateAdded = DateTime.UtcNow,
                                DateUpdated = DateTime.UtcNow,
                                Locker = lockInfo.LockGUID.ToString()
                            };

                            await db.AddAsync<CompanyAssignedToUserGroup>(curCompanyAssigned, lockInfo, false);
                        }
                    }
                }

                // All new links are saved in a single call inside the scope. If that call throws,
                // Complete is skipped and no link from this batch is committed.
                await db.SaveChangesAsync();

                ts.Complete();

                // cls holds the result for the last company that needed a lookup, so only that
                // company's request is fetched after the commit. Because it runs after Complete,
                // it does not take part in the link transaction.
                if (cls != null)
                {
                    foreach (ClientRequest cr in cls)
                        await db.GetClientRequest(cr.ClientRequestID);
                }
            }
        }
#endif
        #endregion

        #region "Users"

#if OTHER_VERSION // another copy of this member is built from ManagerLogic.LinkToUserGroup.cs
        public static async Task LinkUsersToUserGroup(IRenveFenDbContext db, int userGroupID, List<User> users, LockInfo lockInfo)
        {
            UserGroupAssignedToUser curUserGroupAssigned;

            // Serializable isolation holds range locks on the existence checks until commit, so
            // two concurrent calls cannot both find a link missing and both insert it.
            var ts = new TransactionScope(TransactionScopeOption.RequiresNew,
                                                    new TransactionOptions()
                                                    {
                                                        IsolationLevel = System.Transactions.IsolationLevel.Serializable
                                                    },
                                                    TransactionScopeAsyncFlowOption.Enabled);

            using (ts)
            {
                foreach (User u in users)
                {
                    // An existing link is left unchanged, so passing a user who is already linked,
                    // or the same user twice in one list, adds nothing.
                    curUserGroupAssigned = await db.UserGroupAssignedToUsers.FirstOrDefaultAsync(uga => uga.UserGroupID == userGroupID &&
                                                                                                            uga.UserID == u.UserID);
                    if (curUserGroupAssigned == null)
                    {
                        curUserGroupAssigned = new UserGroupAssignedToUser()
                        {
                            UserGroupID = userGroupID,
                            UserID = u.UserID,
                            LastUpdatedBy = lockInfo.LockUserID,
                            DateAdded = DateTime.UtcNow,
                            DateUpdated = DateTime.UtcNow,
                            Locker = lockInfo.LockGUID.ToString()
                        };

                        await db.AddAsync<UserGroupAssignedToUser>(curUserGroupAssigned, lockInfo, false);
                    }
                }

                await db.SaveChangesAsync();

                ts.Complete();
            }
        }
#endif

        /// <summary>
        /// Membership roles are gathered per user name into a NameValueCollection, so a user in
        /// several roles ends up as one key with several values. Names that FilterItem cannot match
        /// to one of the given users are dropped.
        /// </summary>
        private static Dictionary<int, string[]> GetRoleMapping(IEnumerable<RenveFen.Framework.Model.Entities.User> users)
        {
            var retVal = new Dictionary<int, string[]>();
            var allRoles = Roles.GetAllRoles();
            var allRoleUsers = new NameValueCollection();
            
            foreach (var curRole in allRoles)
            {
                string[] usersInRole = Roles.GetUsersInRole(curRole);

                foreach (string s in usersInRole)
                    allRoleUsers.Add(s, curRole);
            }

            // A user with no roles has no key here and therefore gets no entry in the returned
            // map.
            foreach (string key in allRoleUsers.AllKeys)
            {
                var fu = users.FilterItem(key);

                if (fu != null)
                    retVal[fu.UserID] = allRoleUsers.GetValues(key);
            }

            return retVal;
        }

        
#if OTHER_VERSION // another copy of this member is built from ManagerLogic.UpdateUserGroupAndName.cs
        private static async Task UpdateUserName(IRenveFenDbContext db, string oldUserName, string newUserName, LockInfo lockInfo)
        {
            var lockInfoWithNoRoles = LockInfo.CloneLockInfo(lockInfo);
            lockInfoWithNoRoles.LockUserRoles = UserRoles.NoRole;

            var getUser = new Func<IRenveFenDbContext, ILockInfo, int, Task<User>>(async (serverDC, prevLockInfo, userID) =>
            {
                return await serverDC.User.FindAsync(prevLockInfo, userID);
            });

            // When the old name has no membership account, mu stays null, yet the ManageUsers
            // branch below still reads mu.UserName.
            MembershipUser mu = Membership.GetUser(oldUserName);

            // Does user currently exists as web user?
            if (mu != null)
            {
                // Assumes username is first part of email address
                mu.Email = mu.Email.Replace(oldUserName, newUserName);
                Membership.UpdateUser(mu);
                // Both role checks and the external-login flag use the lock user's ID, not the ID
                // of the account being renamed.
                var eligibleForExternalLogin = IsUserInRole(UserRoles.WebUser, lockInfoWithNoRoles.LockUserID) ||
                                                IsUserInRole(UserRoles.WebAdministrator, lockInfoWithNoRoles.LockUserID);
                var allowExternalLogin = GetUserExternalLoginFlag(lockInfoWithNoRoles.LockUserID);
                if (allowExternalLogin && eligibleForExternalLogin)
                    EmailUsername(lockInfo, newUserName);

                if (GetUsersOnlyRoles(lockInfo.LockUserID).Contains(UserRoles.CarbonXUser))
                    EmailUsername(lockInfo, newUserName);
            }

            // User exists as Laser user, update only if Manage User (don't want to update admin)
            if (lockInfo.LockUserRoles.Has(UserRoles.ManageUsers))
            {
                // The record is looked up by LockTaxObjectID, so that field must carry the target
                // user's ID.
                User u = await getUser(db, lockInfo, lockInfo.LockTaxObjectID);
                u.UserName = mu.UserName;
                u.EmailAddress = mu.Email;
                await db.UpdateAsync(u, lockInfo, false);

                EmailUsername(lockInfo, u.EmailAddress);

                await db.SaveChangesAsync();
            }
        }
#endif
        
#if OTHER_VERSION // another copy of this member is built from ManagerLogic.UpdateCurrencyCategoryEmail.cs
        private static async Task UpdateEmailAddress(IRenveFenDbContext db, string userName, string emailAddress, LockInfo lockInfo)
        {
            var lockInfoWithNoRoles = LockInfo.CloneLockInfo(lockInfo);
            lockInfoWithNoRoles.LockUserRoles = UserRoles.NoRole;

            var getUser = new Func<IRenveFenDbContext, ILockInfo, int, Task<User>>(async (serverDC, prevLockInfo, userID) =>
            {
                var r = await serverDC.User.Where(prevLockInfo, (u) => u.UserID == userID);
                var singleR = r.Single();
                return singleR;
            });

            MembershipUser mu = Membership.GetUser(userName);

            // Does user currently exists as web user?
            if (mu != null)
            {
                mu.Email = emailAddress;
                Membership.UpdateUser(mu);
            }

            // User exists as Laser user, update only if Manage User (don't want to update admin)
            if (lockInfo.LockUserRoles.Has(UserRoles.ManageUsers))
            {
                // Single throws unless exactly one user matches LockTaxObjectID.
                User u = await getUser(db, lockInfo, lockInfo.LockTaxObjectID);
                u.EmailAddress = emailAddress;
                await db.UpdateAsync(u, lockInfo, false);

                await db.SaveChangesAsync();
            }
        }
#endif
        
#if OTHER_VERSION // another copy of this member is built from ManagerLogic.DeleteUsersAndGroups.cs
        /// <summary>
        /// Returns true, if the user has the Carbon Calculation role
        /// </summary>
        /// <param name="userID"></param>
        /// <returns></returns>
        public static async Task<bool> DoesUserHaveCarbonXRole(IRenveFenDbContext db, int userID)
        {
            bool retVal = false;

            List<Group> groups = await db.Group.Where(g => g.GroupName == UserRoles.CarbonXUser).ToListAsync();

            Group group = groups.FirstOrDefault();
            if(group != null)
            {
                var res = await group.LinkedUsers.ToListAsync();

                retVal = res.Any(u => u.UserID == userID);
            }

            return retVal;
        }
#endif

#if OTHER_VERSION // another copy of this member is built from ManagerLogic.UpdateTaxYearAndUser.cs
        public static async Task<User> UpdateUser(IRenveFenDbContext db, User u, LockInfo lockInfo)
        {
            // Selects the one licensed role this user consumes; CarbonPA and CarbonX are counted
            // separately.
            string roleToCheck = u.CarbonPAUser ? UserRoles.CarbonPAUser : UserRoles.CarbonXUser;

            GetAttention ga = new GetAttention(db);
            User retVal = null;

            // Check if we still have enough licences to apply the
            // Caron role
            if (u.ConfirmedOn != null && u.IsCarbonRegistrationComplete)
            {
                string[] currentRoles;
                if (u.UserID > 0)
                    currentRoles = Roles.GetRolesForUser(u.UserName);
                else
                    currentRoles = new string[] { };

                // Check if user had role already prior to check
                // if licence count permit
                var licenceInfo = await Licencer.GetLicenceCounts();
                // The licence check runs only when the role would be newly granted. A new user
                // (UserID <= 0) always reaches the count check, since DoesTheUserHAveTheRole
                // returns false for new users.
                if (!DoesTheUserHAveTheRole(u.UserID <= 0, currentRoles,
                                                roleToCheck, licenceInfo))
                {
                    // First throws if the licence data has no entry named after the role.
                    var curCarbonXLicenceCount = licenceInfo.LicenceCounts.First(o => o.Name == roleToCheck);

                    if (curCarbonXLicenceCount.AvailableLicenceCount > 0)
                    {
                        // First throws when no subscription covers today. Both bounds are
                        // inclusive and use local DateTime.Today.
                        var newSub = licenceInfo.Subscriptions.First(o => o.StartDate <= DateTime.Today && o.EndDate >= DateTime.Today);

                        // Update subscription hosted user count
                        newSub.HostedUserCount = Math.Min(newSub.LicenceCount, newSub.HostedUserCount + 1);
                        await Licencer.Update(newSub);
                    }
                    else
                    {
                        // When licences run out, the user is saved unconfirmed instead of being
                        // rejected, and a warning is raised.
                        u.IsCarbonRegistrationComplete = false;
                        u.ConfirmedOn = null;
                        ga.TriggerUserWarning(UserWarningState.LicenceCountExceeded, null, true);
                    }
                }
            }

            if (u.UserID > 0)
            {
                // Only update role if account is unconfirmed or carbon registration is complete
                if (u.ConfirmedOn == null
                    || (u.ConfirmedOn != null && u.IsCarbonRegistrationComplete))
                    LinkUserToUserRole((User)u, roleToCheck);

                if (u.ConfirmedOn == null)
                    await GetAttention.TriggerPasswordReset(u, lockInfo);

                
                // The old name is read from the database before ManagerManager.UpdateUser writes
                // the new one. Reversing these two steps would pass the new name as the old one.
                await UpdateUserName(db, (await db.User.FindAsync(lockInfo, u.UserID)).UserName, u.UserName, lockInfo);

                retVal = await ManagerManager.UpdateUser(db, u, lockInfo);

                // Performed after user update because this process requires the
                // user's email address to exists in the email database.
                if (!u.IsConfirmed && u.EventID == 1)
                    EmailUsername(lockInfo, u.EmailAddress);

                return retVal;
            }
            else
            {
                // The account gets a random 16-character password with at least 2 non-alphanumeric
                // characters. The password reset below is how the user actually sets one.
                Membership.CreateUser(u.UserName, Membership.GeneratePassword(16, 2), u.EmailAddress, null, null, true, out _);

                LinkUserToUserRole(u, roleToCheck);

                retVal = await ManagerManager.UpdateUser(db, u, lockInfo);

                // Runs after the save, so the reset works from the stored user.
                await GetAttention.TriggerPasswordReset(u, lockInfo);

                return retVal;
            }
        }
#endif

        /// <summary>
        /// Method that checks if the old list of roles for a user match
        /// the users role (and that there are enough licences available)
        /// </summary>
        /// <param name="newUser">Boolean indicating a new user has been created</param>
        /// <param name="roles">An array of all the roles of the user</param>
        /// <param name="role">The role that the user will be assigned</param>
        /// <param name="licenceInfo"></param>
        /// <returns></returns>
        public static bool DoesTheUserHAveTheRole(bool newUser, string[] roles, string role, LicenceInfoDto licenceInfo)
        {
            var retVal = false;

            if (newUser)
                return false;

            // Returns true only for an existing user who lacks the role while its licence count is
            // exactly zero. A count below zero does not match.
            if (!roles.Any(o => o == role))
            {
                foreach (var curLicenceCountDetail in licenceInfo.LicenceCounts)
                {
                    if (curLicenceCountDetail.Name == role && curLicenceCountDetail.AvailableLicenceCount == 0)
                        retVal |= true;
                }
            }

            return retVal;
        }

#if OTHER_VERSION // another copy of this member is built from ManagerLogic.DeleteUsersAndGroups.cs
        public static async Task DeleteUser(IRenveFenDbContext db, int userID, LockInfo lockInfo)
        {
            // Links and the UserDTO row are removed before the user record, so no rows are left
            // pointing at a deleted user. These raw commands run straight away and are not undone
            // if the later save fails.
            await db.Database.ExecuteSqlCommandAsync("Delete UserGroupAssignedToUser WHERE UserID = {0}", userID);
            await db.Database.ExecuteSqlCommandAsync("Delete UserDTO WHERE UserID = {0}", userID);

            if (MembershipManager.IsRenveFen)
                await db.Database.ExecuteSqlCommandAsync("Update dbo.ClientRequest SET LastUpdatedBy = 1, AssignedTo = NULL WHERE AssignedTo = {0}", userID);

            await db.DeleteAsync((User)(await db.AnyEntity(lockInfo, typeof(User), userID)), lockInfo, false);

            await db.SaveChangesAsync();
        }
#endif

#if OTHER_VERSION // another copy of this member is built from ManagerLogic.AuditSearchAndCurrencySwap.cs
        public static async Task SetOverviewDisplayMode(IRenveFenDbContext db, int userId, string displayMode, LockInfo lockInfo)
        {
            var user = await db.User.FindAsync(lockInfo, userId);

            user.OverviewMode = displayMode;

            await db.UpdateAsync(user, lockInfo);
        }
#endif
        #endregion

        #region "Groups"

#if OTHER_VERSION // another copy of this member is built from ManagerLogic.TaxYearAndUserQueries.cs
        /// <summary>
        /// Gets all the groups that the current group belongs to.
        /// A group can be a member of another group
        /// </summary>
        /// <param name="db"></param>
        /// <param name="UserID"></param>
        /// <returns></returns>
        public static async Task<List<Group>> GetUsersGroupMemberships(IRenveFenDbContext db, int UserID)
        {
            List<Group> retVal = new List<Group>();
            User curUser;

            // The user is loaded with a lock built from their own ID. A missing user makes curUser
            // null and throws inside the loop.
            curUser = (User)(await db.User.FindAsync(new LockInfo(UserID), UserID));

            var groups = await db.Group.ToListAsync();
            // Loads every group and then each group's linked users, so this costs one query per
            // group.
            foreach (Group curGroup in groups)
            {
                var curLinkedUsers = await curGroup.LinkedUsers.ToListAsync();

                if (curLinkedUsers != null && curLinkedUsers.Any(o => o.UserID == curUser.UserID))
                    retVal.Add(curGroup);
            }

            return retVal;
        }
#endif

        #endregion

        #region "Role Rights"

#if OTHER_VERSION // another copy of this member is built from ManagerLogic.UserAndProvTaxYearQueries.cs
        public static async Task<List<string>> GetGroupsAccessByUser(IRenveFenDbContext db, int UserID)
        {
            // Get User
            User curUser = new User();
            curUser = await db.User.FindAsync(new LockInfo(UserID), UserID);

            // Loop through groups
            List<string> retVal = new List<string>();
            var groups = await db.Group.ToListAsync();
            foreach (Group curGroup in groups)
            {
                var linkedUsers = await curGroup.LinkedUsers.ToListAsync();

                foreach (User curLinkedUser in linkedUsers)
                {
                    if (curLinkedUser.UserID == UserID)
                    {
                        // Loop through controls
                        Group curGroupToRetrieve = (Group)(await db.Group.FindAsync(new LockInfo(UserID), curGroup.GroupID));

                        var linkedControls = await curGroupToRetrieve.LinkedControls.ToListAsync();

                        foreach (SecurityControl curLinkedControl in linkedControls)
                        {
                            bool hasControl = false;

                            // check if control already exists, as some controls
                            // can exist in multiple groups
                            foreach (string curControlID in retVal)
                            {
                                if (curControlID == curLinkedControl.FunctionName)
                                    hasControl = true;
                            }

                            if (!hasControl)
                                retVal.Add(curLinkedControl.FunctionName);
                        }
                    }
                }
            }

            return retVal;
        }
#endif

        #endregion

        #region "Tax Years"

#if OTHER_VERSION // another copy of this member is built from ManagerLogic.AddTaxYearAndUserGroup.cs
        public static async Task<TaxYearFeedback> AddTaxYear(IRenveFenDbContext db, int companyID, TaxYear ty, LockInfo lockInfo)
        {
            var retVal = new TaxYearFeedback();
            var getUser = new Func<IRenveFenDbContext, int, Task<User>>(async (serverDC, userID) =>
            {
                return await serverDC.User.FindAsync(lockInfo, userID);
            });
            var linkTaxYearFunct = new Func<IRenveFenDbContext, int, int, LockInfo, Task>(async (serverDC, curCompanyID, taxYearID, curLockInfo) =>
            {
                if (curCompanyID > 0)
                {
                    // ReadUncommitted lets the count see rows other transactions have not yet
                    // committed. The semaphore around ManagerManager.AddTaxYear keeps callers from
                    // running this check at the same moment.
                    using (var ts = new TransactionScope(TransactionScopeOption.RequiresNew,
                                                         new TransactionOptions {
                                                             IsolationLevel = IsolationLevel.ReadUncommitted },
                                                         TransactionScopeAsyncFlowOption.Enabled))
                    {
                        // The lambda uses the outer db, not serverDC. The COUNT query always
                        // returns one row, so [0] is safe.
                        int count = (int)(await db.Database.SqlQuery<int>("SELECT COUNT(TaxYearID) FROM CompanyYearAssignment WHERE CompanyID = {0} AND TaxYearID = {1}",
                                                                       curCompanyID, taxYearID).ToListAsync())[0];

                        if (count == 0)
                        {
                            CompanyYearAssignment cya = new CompanyYearAssignment
                            {
                                CompanyID = curCompanyID,
                                TaxYearID = taxYearID,
                                LastUpdatedBy = curLockInfo.LockUserID,
                                DateAdded = DateTime.UtcNow,
                                DateUpdated = DateTime.UtcNow,
                                Locker = curLockInfo.LockGUID.ToString()
                            };

                            await db.AddAsync(cya, curLockInfo);
                        }

                        ts.Complete();
                    }
                }
            });

            // The lock is released between adding the tax year and updating the cache, so another
            // caller may run in that gap.
            using(await RenveFenTaxYearHelper.Semaphore.BlockAsync())
                retVal = await ManagerManager.AddTaxYear(db, companyID, ty, lockInfo, getUser, linkTaxYearFunct);

            using(await RenveFenTaxYearHelper.Semaphore.BlockAsync())
                RenveFenTaxYearHelper.Instance.AddTaxYear(retVal.TaxYear.TaxYearID, companyID);

            return retVal;
        }
#endif

#if OTHER_VERSION // the copy built is ManagerLogic.UpdateTaxYearAndUser.cs (this one needs db.UpdateAsync and the RenveFen*Helper caches, declared nowhere)
        public static async Task UpdateTaxYear(IRenveFenDbContext db, TaxYear ty, LockInfo lockInfo)
        {
            await db.UpdateAsync(ty, lockInfo, false);

            await db.SaveChangesAsync();

            using (await RenveFenTaxYearHelper.Semaphore.BlockAsync())
                RenveFenTaxYearHelper.Instance.UpdateTaxYear(ty.TaxYearID, ty.CompanyID);
        }
#endif
        #endregion

        #region "Reference Codes"

#if OTHER_VERSION // another copy of this member is built from ManagerLogic.AddReferenceCodesAndTypes.cs
        public static async Task AddReferenceCode(IRenveFenDbContext db, ReferenceCode rc, LockInfo lockInfo)
        {
            // The add runs with a new, empty LockInfo, not the caller's lockInfo.
            await db.AddAsync(rc, new LockInfo());

            using (await RenveFenReferenceCodeHelper.Semaphore.BlockAsync())
                RenveFenReferenceCodeHelper.Instance.AddReferenceCode(rc.ReferenceCode1);
        }
#endif

#if OTHER_VERSION // another copy of this member is built from ManagerLogic.UpdateRatesAndReferenceType.cs (this one needs db.UpdateAsync and the RenveFen*Helper caches, declared nowhere)
        public static async Task UpdateReferenceCode(IRenveFenDbContext db, ReferenceCode rc, LockInfo lockInfo)
        {
            await db.UpdateAsync(rc, lockInfo);

            using (await RenveFenReferenceCodeHelper.Semaphore.BlockAsync())
                RenveFenReferenceCodeHelper.Instance.UpdateReferenceCode(rc.ReferenceCode1);
        }
#endif

#if OTHER_VERSION // another copy of this member is built from ManagerLogic.AddReferenceCodesAndTypes.cs
        public static async Task AddOrUpdateHiddenReferenceCodeValue(IRenveFenDbContext db, string referenceCode, string newValue)
        {
            switch(referenceCode)
            {
                case "Carbon.SPP.EmailBodyKey":
                case "Carbon.SPP.EmailDisclaimerKey":
                case "Carbon.LAR.EmailKey":
                case "Carbon.LAR.Admin.EmailKey":
                case "Carbon.FUELSUPPLIERS.EmailKey":
                    {
                        var curLookup = await db.ReferenceCode.Where(new LockInfo(), r => r.ReferenceCode1 == referenceCode);
                        // Count and FirstOrDefault each go over the result, so curRC should not be
                        // null in the else branch. The check only raises a coded error if it is.
                        if(curLookup.Count() == 0)
                        {
                            ReferenceCode rc = new ReferenceCode
                            {
                                ReferenceCode1 = referenceCode,
                                Text = newValue,
                                ReferenceTypeID = 1,
                                ReferenceGroupID = 1
                            };

                            await AddReferenceCode(db, rc, new LockInfo());
                        }
                        else
                        {
                            var curRC = curLookup.FirstOrDefault();
                            if (curRC == null)
                                throw new Exception($"Reference code {referenceCode} does not exist. Code: 20ty72gjfgfbe");

                            curRC.Text = newValue;

                            await UpdateReferenceCode(db, curRC, new LockInfo());
                        }
                            
                        break;
                    }
                default:
                    // Only the five email keys listed above can be written by this method; any
                    // other code throws.
                    throw new Exception($"Code not set up to overwrite this reference code, {referenceCode}. Code: c8ejgndfj");
            }
        }
#endif

#if OTHER_VERSION // another copy of this member is built from ManagerLogic.ReferenceAndTRYearXml.cs
        public static async Task<string> GetReferenceCodeValue(IRenveFenDbContext db, string referenceCode)
        {
            // A missing code returns an empty string instead of null.
            string retVal = "";

            var rcs = await db.ReferenceCode.Where(new LockInfo(), o => o.ReferenceCode1 == referenceCode);
            var rc = rcs.FirstOrDefault();

            if (rc != null)
                retVal = rc.Text;

            return retVal;
        }
#endif

#if OTHER_VERSION // another copy of this member is built from ManagerLogic.DeleteReferenceCodeAndType.cs
        public static async Task DeleteReferenceCode(IRenveFenDbContext db, int referenceCodeID, LockInfo lockInfo)
        {
            var getReferenceCodeByReferenceCodeID = new Func<IRenveFenDbContext, int, Task<ReferenceCode>>(async (serverDC, searchID) =>
            {
                var result = await serverDC.ReferenceCode.FindAsync(lockInfo, searchID);
                return result as ReferenceCode;
            });

            // A missing ID gives null from the lookup, and that null is passed on to DeleteAsync.
            await db.DeleteAsync((ReferenceCode)(await getReferenceCodeByReferenceCodeID(db, referenceCodeID)), lockInfo);

            // The cache is updated only after the delete call, so if the delete throws, the cache
            // still holds the code.
            using (await RenveFenReferenceCodeHelper.Semaphore.BlockAsync())
                RenveFenReferenceCodeHelper.Instance.DeleteReferenceCode(referenceCodeID);
        }
#endif

        #endregion

        #region "Fuel Calculation date methods"

#if OTHER_VERSION // another copy of this member is built from ManagerLogic.CurrencyAndExchangeRateXml.cs
        private static async Task<DateTime> GetDateForSystemRefCode(IRenveFenDbContext db, string code)
        {
            // Text1 must hold a day/month/year string split on '/': "01/07/2021" gives day 1,
            // month 7, year 2021. Fewer than three parts throws IndexOutOfRangeException, a
            // non-numeric part throws FormatException, and a null Text1 throws the message below
            // whichever code was asked for.
            var curComparisonDate = (await db.GetReferenceCodeByReferenceCode1(code)).Text1;
            if (curComparisonDate == null)
                throw new Exception("Fuel calculations must have NZ Effective Date for Benchmark Allocation reference");

            string[] splitComparisonDate = curComparisonDate.Split('/');

            return new DateTime(Convert.ToInt32(splitComparisonDate[2]), Convert.ToInt32(splitComparisonDate[1]), Convert.ToInt32(splitComparisonDate[0]));
        }
#endif

#if OTHER_VERSION // another copy of this member is built from ManagerLogic.SystemRefCodeChecks.cs
        private static async Task<bool> IsDateForSystemRefCodeValid(IRenveFenDbContext db, DateTime date, string code)
        {
            // If selected date is on or after the first tade date - use new calculation
            // methodology
            DateTime maxValidIssuanceDate = await GetDateForSystemRefCode(db, code);

            // The comparison is inclusive, so a date equal to the stored switch-over date already
            // counts as valid. Any time of day on date is compared against midnight of the stored
            // day.
            return date >= maxValidIssuanceDate;
        }
#endif

#if OTHER_VERSION // another copy of this member is built from ManagerLogic.UserAndProvTaxYearQueries.cs
        internal static async Task<DateTime> GetFCValidDate(IRenveFenDbContext db)
        {
            const string FC_IMPLEMENTED_DATE_CODE = "FC.DATIMP";

            return await GetDateForSystemRefCode(db, FC_IMPLEMENTED_DATE_CODE);
        }
#endif

#if OTHER_VERSION // another copy of this member is built from ManagerLogic.SystemRefCodeChecks.cs
        internal static async Task<bool> IsFCValid(IRenveFenDbContext db, DateTime date)
        {
            const string FC_IMPLEMENTED_DATE_CODE = "FC.DATIMP";

            return await IsDateForSystemRefCodeValid(db, date, FC_IMPLEMENTED_DATE_CODE);
        }
#endif

#if OTHER_VERSION // another copy of this member is built from ManagerLogic.UserAndProvTaxYearQueries.cs
        internal static async Task<DateTime> GetNewJnlMethodDate(IRenveFenDbContext db)
        {
            const string NEW_JNL_CODE = "JNLEV.DATIMP";

            return await GetDateForSystemRefCode(db, NEW_JNL_CODE);
        }
#endif

#if OTHER_VERSION // another copy of this member is built from ManagerLogic.SystemRefCodeChecks.cs
        internal static async Task<bool> IsNewJnlMethodValid(IRenveFenDbContext db, DateTime date)
        {
            const string NEW_JNL_CODE = "JNLEV.DATIMP";

            return await IsDateForSystemRefCodeValid(db, date, NEW_JNL_CODE);
        }
#endif

#if OTHER_VERSION // another copy of this member is built from ManagerLogic.SystemRefCodeChecks.cs
        internal static async Task<bool> IsCICRateValid(IRenveFenDbContext db, DateTime date)
        {
            const string NEW_CIC_CODE = "BA.DATIMP";

            return await IsDateForSystemRefCodeValid(db, date, NEW_CIC_CODE);
        }
#endif

#if OTHER_VERSION // another copy of this member is built from ManagerLogic.TaxYearAndUserQueries.cs
        internal static async Task<bool> IsCBCValid(IRenveFenDbContext db, DateTime date)
        {
            const string NEW_CBC_CODE = "CB.DATIMP";

            return await IsDateForSystemRefCodeValid(db, date, NEW_CBC_CODE);
        }
#endif

#if OTHER_VERSION // another copy of this member is built from ManagerLogic.TaxYearAndUserQueries.cs
        public static async Task<bool> IsCBCCurrentlyAvailable(IRenveFenDbContext db)
        {
            // Compares the current UTC time with a date built from the reference text, so near
            // midnight the answer can differ from a comparison using local time.
            return await IsDateForSystemRefCodeValid(db, DateTime.UtcNow, "CB.DATIMP");
        }
#endif

        #endregion
    }
}
