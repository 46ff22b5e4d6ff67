using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Security;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using RenveFen.Logic.Licencing;
using RenveFen.Utilities.Exceptions;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;

namespace RenveFen.Logic
{
    public static partial class ManagerLogic
    {
        public static async Task UpdateTaxYear(
          IRenveFenDbContext db,
          RenveFen.Data.TaxYear ty,
          LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);
            try
            {
                int percentageDecimalPlaces = await GlobalLogic.GetPercentageDecimalPlaces(db);
                var taxYear = DatabaseSelector.TrackTaxYear(db, ty.ID);
                List<CalculationItem> calculationItems = new List<CalculationItem>();
                foreach (CTLHeader ctlHeader in DatabaseSelector.SelectCTLHeadersByCompany(db, taxYear.CompanyID))
                {
                    IEnumerable<CalculationGroup> calculationGroups = FetchHelper.SelectCalculationGroupsCTLByHeader(db, ctlHeader.CTLHeaderID);
                    CalculationGroup group = EnumerableFilter.FilterByCode(calculationGroups, "CTL_C");
                    IEnumerable<CalculationItem> source = EnumerableFilter.FilterByGroup(FetchHelper.SelectCalculationItemsCTLByCTLHeader(db, ctlHeader.CTLHeaderID), group.CalculationGroupID);
                    calculationItems.AddRange(EnumerableFilter.FilterByTaxYear(source, taxYear.TaxYearID));
                }
                RenveFen.Logic.LogLogic.LogChange<RenveFen.Framework.Model.Entities.TaxYear>(db.TransactionID, (long)taxYear.TaxYearID, lockInfo.UserID, taxYear, x => ty.MapToEntity(x, percentageDecimalPlaces));
                foreach (CalculationItem calculationItem in calculationItems)
                {
                    Func<CalculationItem, CalculationItem> fetch = x => DatabaseSelector.SelectCalculationItem(db, x.CalculationItemID);
                    Action<CalculationItem> action = x => x.RecalculateForTaxYear(ty);
                    calculationItem.ProxyWithCopyBack<CalculationItem>(fetch, action);
                }
                await db.SaveChangesAsync();
            }
            finally
            {
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }

        public static async Task<RenveFen.Data.User> UpdateUser(
          IRenveFenDbContext db,
          RenveFen.Data.User u,
          LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);
            try
            {
                bool isNew = u.ID == 0;
                RenveFen.Framework.Model.Entities.User currentUser = await DatabaseSelector.SelectUser(db, lockInfo.UserID);
                List<RenveFen.Framework.Model.Entities.User> users = await DatabaseSelector.SelectAllUsers(db);
                string[] currentRoles = ManagerLogic.GetRoleMapping(users)[currentUser.UserID];
                bool isAdministrator = currentRoles.Contains("Super Administrator") || currentRoles.Contains("User Administrator");
                RenveFen.Framework.Model.Entities.User thisUser = DatabaseSelector.TrackUser(db, u.ID);
                string userName = thisUser.UserName;
                if (!isNew && u.ID != currentUser.UserID && isAdministrator && userName != u.UserName)
                    throw new ValidationException("Changing of the user name is not allowed. If you wish to change the user name, first de-activate the old user name and create a new user with the desired user name to replace it.");
                string[] rolesAsArray = u.RolesAsArray;
                if (!currentRoles.Contains("Super Administrator") && rolesAsArray.Contains("Super Administrator"))
                    throw new ValidationException("You cannot add this user to the Super Administrator role. Access is denied.");
                if (currentRoles.Contains("Super Administrator"))
                {
                    if (isNew)
                    {
                        if (rolesAsArray.Length > 1 && rolesAsArray.Contains("Super Administrator"))
                            throw new ValidationException("The Super Administrator cannot belong to any other role except 'Super Administrator'.");
                    }
                    else if (u.ID == currentUser.UserID)
                    {
                        if (!rolesAsArray.Contains("Super Administrator"))
                            throw new ValidationException("You cannot remove the Super Administrator role.");
                        if (rolesAsArray.Length > 1)
                            throw new ValidationException("The Super Administrator cannot belong to any other role except 'Super Administrator'.");
                    }
                }
                if (currentRoles.Contains("System Administrator") && !isNew && u.ID == currentUser.UserID && !rolesAsArray.Contains("System Administrator"))
                    throw new ValidationException("You cannot remove the System Administrator role.");
                if (isNew && await RenveFen.Framework.Model.Entities.User.DoesUserExists(db, u.UserName))
                    throw new ValidationException("This username already exists. Please select a new username.");
                string[] existingRoles = Roles.GetRolesForUser(u.UserName);
                LicenceInfoDto licenceDetails = await AccessLogic.GetLicenceDetails(db, false);
                if (!existingRoles.Contains("CarbonX User") && rolesAsArray.Contains("CarbonX User"))
                {
                    if (licenceDetails.LicenceCounts.Single(x => x.Name == "CarbonX User").AvailableLicenceCount <= 0)
                        throw new ValidationException("There are no CarbonX user licences remaining.");
                }
                if (!existingRoles.Contains("RenveFen User") && rolesAsArray.Contains("RenveFen User"))
                {
                    if (licenceDetails.LicenceCounts.Single(x => x.Name == "RenveFen User").AvailableLicenceCount <= 0)
                        throw new ValidationException("There are no RenveFen user licences remaining.");
                }
                MembershipUser membershipUser = thisUser.MembershipUser;
                string oldPassword = isNew ? u.Password : membershipUser.GetPassword();
                string newPassword = u.Password;
                RenveFen.Logic.LogLogic.LogChange<RenveFen.Framework.Model.Entities.User>(db.TransactionID, (long)thisUser.UserID, lockInfo.UserID, thisUser, x => x.OneCode1ID = u.OneCode1ID);
                await db.SaveChangesAsync();
                RenveFen.Framework.Model.Entities.User.SaveUserAndMembership(db, thisUser, oldPassword, rolesAsArray, membershipUser);
                if (!isNew && !AccessLogic.UseAD() && !string.IsNullOrEmpty(newPassword) && oldPassword != newPassword)
                    thisUser.ChangeUserPassword(oldPassword, newPassword);
                await db.SaveChangesAsync();
                await ManagerLogic.UpdateEmailAddress(db, thisUser.UserName, u.Email, lockInfo);
                return db.User.Single(x => x.UserName == thisUser.UserName).MapToUserDto();
            }
            finally
            {
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }

#if OTHER_VERSION // another copy of this member is built from ManagerLogic.UpdateUserGroupAndName.cs (this one needs DatabaseSelector.SelectUserGroup, UserGroup.UserGroupID on the DTO and ManagerLogic.UpdateUserGroupAccess, declared nowhere)
        public static async Task UpdateUserGroup(
          IRenveFenDbContext db,
          RenveFen.Data.UserGroup ug,
          LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);
            try
            {
                DatabaseSelector.SelectUserGroup(db, ug.UserGroupID);
                ManagerLogic.UpdateUserGroupAccess(db, ug, false, true);
                await db.SaveChangesAsync();
            }
            finally
            {
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }
#endif
    }
}
