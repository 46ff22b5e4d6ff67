/*
 * Authenticates users and controls record locking and licence data for the logic layer. Password
 * logins are checked against the local membership store, or against Active Directory when
 * configured. Token logins resolve an external provider key to a user and validate the token. Both
 * login paths then check licence roles and call AssertLogin, which compares the database version
 * and records the login or overrides an existing one. Both return a RenveFen.Data.User copy with
 * comma-joined roles and the session id. Lock methods wrap LockLogic.LockRecord, and the licence
 * methods read counts from LicenceManager.
 */
using AutoMapper;
using Microsoft.AspNet.SignalR.Hubs;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Security;
using RenveFen.Data;
using RenveFen.Data.Enumerations;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Exceptions;
using RenveFen.Logic.Global;
using RenveFen.Logic.Licencing;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using RenveFen.Utilities.Exceptions;
using User = RenveFen.Framework.Model.Entities.User;
using Roles = System.Web.Security.Roles;
using Lock = RenveFen.Framework.Model.Entities.Lock;
using PasswordException = RenveFen.Utilities.Exceptions.PasswordException;

namespace RenveFen.Logic
{
    public static class AccessLogic
    {
        /// <summary>
        /// Both services are taken once from their singleton instances when the class is first
        /// used, and every call shares them.
        /// </summary>
        private static readonly IOpenIdAuthenticationService _openIdAuthenticationService = OpenIdAuthenticationService.Instance;
        private static readonly IAuthenticationService _authenticationService = AuthenticationService.Instance;

        /// <summary>
        /// The logger is keyed to the declaring type, which resolves to AccessLogic.
        /// </summary>
        private static LoggerAdapter _log = LogManagerAdapter.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Loads licence data in summary form (fullDetails false); GetLicence and GetClientCount go
        /// through here.
        /// </summary>
        private static async Task<LicenceInfoDto> GetLicenceManager(IRenveFenDbContext db)
        {
            return await LicenceManager.LoadLicenceManagerFromDbLicence(db, fullDetails: false);
        }

        /// <summary>
        /// Reads the "UseAD" app setting. A missing setting, an empty one, or exactly "false" turns
        /// AD off. Any other value turns it on, because the comparison is case-sensitive: "False"
        /// or "no" both return true.
        /// </summary>
        internal static Boolean UseAD()
        {
            try
            {
                var sUseAD = System.Configuration.ConfigurationManager.AppSettings.Get("UseAD");
                if (String.IsNullOrEmpty(sUseAD) || sUseAD == "false")
                    return false;
                return true;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// The tracing level falls back to 0 when no level is configured.
        /// </summary>
        public static async Task<SystemInfo> GetSystemInfo(IRenveFenDbContext db)
        {
            SystemInfo returnValue;
            var info = new SystemInfo();
            returnValue = info;
            info.DatabaseVersion = await DbLogic.GetDatabaseVersion(db);
            info.UseAD = UseAD();
            info.SeverTracingLevel = LoggerAdapter.ConfiguredTracingLevel ?? 0;
            return returnValue;
        }

        /// <summary>
        /// The database version must equal dbVersion or a ServerException stops the login before
        /// any lock work. LoginUser is tried first, and OverrideLock only runs when it fails.
        /// Logout means neither succeeded, and both authenticate methods turn that into a
        /// LoginException.
        /// </summary>
        public static async Task<LoginOverrideState> AssertLogin(IRenveFenDbContext db, LockInfo lockInfo, decimal dbVersion)
        {
            var dbVer = await DbLogic.GetDatabaseVersion(db);
            if (dbVer != dbVersion)
            {
                var sMessage = new System.Text.StringBuilder()
                    .AppendFormattedLine("This application requires a database version of {0}.", dbVersion.ToString())
                    .AppendLine()
                    .AppendLine("Please check with your systems administrator, and ensure that you have the correct version (by clicking Help -> Check For Updates), and that the database has been updated to the correct version.");
                throw new ServerException(sMessage.ToString());
            }
            if (LoginLogic.LoginUser(db, lockInfo.UserID, lockInfo.InstanceID, lockInfo.SessionID, lockInfo.MachineName))
            {
                return LoginOverrideState.LoggedIn;
            }
            if (LoginLogic.OverrideLock(db, lockInfo.UserID, lockInfo.InstanceID, lockInfo.SessionID, lockInfo.MachineName))
            {
                return LoginOverrideState.Override;
            }
            return LoginOverrideState.Logout;
        }

        /// <summary>
        /// When IsEditable is true, a real lock is attempted and its outcome is reported. Otherwise
        /// no lock is taken, and callers get LockedByMe false with a placeholder Lock (ids -1,
        /// fresh Guids, current times). LockInformation is therefore filled in both branches, and
        /// the user is looked up either way.
        /// </summary>
        public static async Task<LockInfoDetails> GetLockInformation(IRenveFenDbContext db, bool IsEditable, LockInfo lockInfo)
        {
            LockInfoDetails returnValue;
            if (IsEditable)
            {
                var result = await TryGetLock(db, lockInfo);
                var lockUser = await DatabaseSelector.SelectUser(db, lockInfo.UserID);
                returnValue = new LockInfoDetails(result.Item1, result.Item2, lockUser);
            }
            else
            {
                returnValue = new LockInfoDetails(false, new Lock()
                {
                    Active = true,
                    CalculationType = "Company",
                    CreatedByUser = null,
                    CreatedByUserID = -1,
                    DateCreated = DateTime.Now,
                    DateModified = DateTime.Now,
                    InstanceID = Guid.NewGuid(),
                    ItemID = -1,
                    LockID = Guid.NewGuid(),
                    LockTime = DateTime.Now,
                    ModifiedByUser = null,
                    ModifiedByUserID = -1,
                    ScreenReferences = "DummyScreen"
                }, await DatabaseSelector.SelectUser(db, lockInfo.UserID));
            }
            return returnValue;
        }

        /// <summary>
        /// Immutable result pairing the lock outcome, the Lock record and the requesting user.
        /// </summary>
        public class LockInfoDetails
        {

            public LockInfoDetails(bool lockedByMe, Lock lockInformation, User user)
            {
                LockedByMe = lockedByMe;
                LockInformation = lockInformation;
                User = user;
            }

            public bool LockedByMe { get; }

            public Lock LockInformation { get; }

            public User User { get; }
        }

        /// <summary>
        /// Item1 tells whether LockRecord obtained the lock. Item2 is the Lock it returned, which
        /// GetLockOrFail passes to LockFailException when Item1 is false.
        /// </summary>
        public static async Task<Tuple<bool, Lock>> TryGetLock(IRenveFenDbContext db, LockInfo lockInfo)
        {
            return await Global.LockLogic.LockRecord(db, lockInfo);
        }

        /// <summary>
        /// Turns a failed lock attempt into a LockFailException; success returns nothing.
        /// </summary>
        public static async Task GetLockOrFail(IRenveFenDbContext db, LockInfo lockInfo)
        {
            var lockInfoDetails = await TryGetLock(db, lockInfo);
            if (!lockInfoDetails.Item1)
            {
                throw new LockFailException(lockInfoDetails.Item2);
            }
        }

        /// <summary>
        /// Same as the other overload, but puts the caller's message on the exception.
        /// </summary>
        public static async Task GetLockOrFail(IRenveFenDbContext db, string message, LockInfo lockInfo)
        {
            var lockInfoDetails = await TryGetLock(db, lockInfo);
            if (!lockInfoDetails.Item1)
            {
                throw new LockFailException(message, lockInfoDetails.Item2);
            }
        }

        /// <summary>
        /// Removes one occurrence of each of the four admin and user role names; true means nothing
        /// else is left, which includes an empty array. Example: ["RenveFen User","Super
        /// Administrator"] gives true, adding "Reporter" gives false. A duplicated role such as
        /// "RenveFen User" twice leaves one copy and gives false.
        /// </summary>
        internal static bool IsOnlyAdmin(string[] roles)
        {
            var r = roles.ToList();
            r.Remove("RenveFen User");
            r.Remove("Super Administrator");
            r.Remove("System Administrator");
            r.Remove("User Administrator");

            return r.Count <= 0;
        }

        /// <summary>
        /// Checks run in a fixed order. First the membership user, with an automatic unlock, then
        /// the application user and licence role. Credentials come next, and the TraditionalLogin
        /// flag last. So an account without password login still gets "Unauthorized" only after
        /// correct credentials.
        /// </summary>
        private static async Task<Tuple<MembershipUser, User>> ValidateUser(IRenveFenDbContext db, string userName, string password)
        {
            var user = Membership.GetUser(userName);
            if (user == null)
            {
                throw new LoginException("Invalid user name or password.");
            }

            // Lockout is lifted once PasswordAttemptWindow minutes have passed: locked at 10:00
            // with a window of 10, it unlocks at 10:10 or later.
            if (user.IsLockedOut && user.LastLockoutDate.AddMinutes(Membership.PasswordAttemptWindow) <= DateTime.Now)
                user.UnlockUser();

            User userData = await DatabaseSelector.SelectUserByUserName(db, userName);
            if (userData == null)
            {
                throw new LoginException("Invalid user.");
            }
            // A user needs either licence role to log in; holding only admin roles is not enough.
            if (!userData.UserInRole("RenveFen User") && !userData.UserInRole("CarbonX User"))
            {
                throw new LoginException("This account has no licences assigned.");
            }

            var isValid = false;

            // "superadmin" in any letter case always uses the local membership store, even when AD
            // is on.
            if ((!UseAD()) || (userName.ToLower() == "superadmin"))
            {
                //local
                isValid = Membership.ValidateUser(userName, password);
            }
            else
            {
                //active directory
                if (userName.IndexOf('\\') == -1)
                {
                    throw new LoginException("Please specify a user name inclusive of a domain.");
                }

                var userNameStrings = userName.Split('\\');
                var user1 = userNameStrings[1];
                var userDomain = userNameStrings[0];
                isValid = ADLogic.CheckUserLogon(user1, password, userDomain);
            }

            if (!isValid)
            {
                throw new LoginException("Invalid user name or password.");
            }
            if (!userData.AllowedAuthentication.HasFlag(AuthenticationProviderFlags.TraditionalLogin))
            {
                throw new NotAuthorizedException("Unauthorized");
            }
            return Tuple.Create(user, userData);
        }

        /// <summary>
        /// instanceID must be Guid text, or new Guid throws before any login is recorded.
        /// </summary>
        public static async Task<RenveFen.Data.User> AuthenticateUser(IRenveFenDbContext db, string userName, string password, string instanceID, string sessionID, string machineName, decimal dbVersion)
        {
            var validateUser = await ValidateUser(db, userName, password);
            var user = validateUser.Item1;
            // Roles come from the configured role provider, keyed by the membership user name.
            var roles = Roles.GetRolesForUser(user.UserName);
            var userData = validateUser.Item2;

            var loginOverrideState = await AssertLogin(
                db,
                new LockInfo()
                {
                    UserID = userData.UserID,
                    InstanceID = new Guid(instanceID),
                    SessionID = sessionID,
                    MachineName = machineName
                },
                dbVersion);
            if (loginOverrideState == LoginOverrideState.Logout)
            {
                throw new LoginException("This user is currently logged into the system. Please try to login again later.");
            }

            // The returned user is a new data object filled from the entity by
            // InitHelper.CopyFrom. Roles are joined with commas, so ["A","B"] becomes "A,B".
            var retval = InitHelper.CopyFrom(new RenveFen.Data.User(), userData);
            retval.Roles = roles.Aggregate(
                (group, next) => group + "," + next);
            retval.SessionID = sessionID;
            return retval;
        }

        /// <summary>
        /// External login flow. The provider key is mapped to a user id, and -1 means no linked
        /// account. The user must allow this provider, and then the token must validate. After that
        /// come the same licence role and AssertLogin checks as the password path.
        /// </summary>
        public static async Task<RenveFen.Data.User> AuthenticateUserNew(IRenveFenDbContext db, RenveFenRequestHeaders renvefenRequestHeaders)
        {
            var userId = await _authenticationService.GetUserIdByExternalAuthentication(db, renvefenRequestHeaders.AuthenticationProvider, renvefenRequestHeaders.AuthenticationKey, renvefenRequestHeaders.AlternativeAuthenticationKey);
            if (userId == -1)
                throw new NoLinkedAccountException();

            // The query only matches users with the provider flag, so a null result covers both an
            // unknown id and a disallowed provider.
            User foundUser = db.User.SingleOrDefault(x => x.UserID == userId && x.AllowedAuthentication.HasFlag(renvefenRequestHeaders.AuthenticationProviderFlag));
            if (foundUser == null || foundUser != null && !foundUser.AllowedAuthentication.HasFlag(renvefenRequestHeaders.AuthenticationProviderFlag))
            {
                throw new NotAuthorizedException("Unauthorized");
            }
            // The resolved id is written onto the request headers before token validation, so it
            // stays set even if validation then throws.
            renvefenRequestHeaders.UserId = userId;
            if (!await _openIdAuthenticationService.ValidateToken(db, renvefenRequestHeaders.Token, renvefenRequestHeaders.AuthenticationProvider))
            {
                throw new System.UnauthorizedAccessException();
            }
            // The user is loaded again by id for the licence role checks and the copied result.
            User user = DatabaseSelector.SelectUserByUserId(db, userId);
            if (user == null)
            {
                throw new LoginException("Invalid user.");
            }
            if (!user.UserInRole("RenveFen User") && !user.UserInRole("CarbonX User"))
            {
                throw new LoginException("This account has no licences assigned.");
            }

            var roles = Roles.GetRolesForUser(user.UserName);

            IsOnlyAdmin(roles);

            var loginOverrideState = await AssertLogin(
                db,
                new LockInfo()
                {
                    UserID = user.UserID,
                    InstanceID = new Guid(renvefenRequestHeaders.InstanceID),
                    SessionID = renvefenRequestHeaders.SessionId,
                    MachineName = renvefenRequestHeaders.MachineName
                },
                renvefenRequestHeaders.DBVersion);
            if (loginOverrideState == LoginOverrideState.Logout)
            {
                throw new LoginException("This user is currently logged into the system. Please try to login again later.");
            }

            var retval = InitHelper.CopyFrom(new RenveFen.Data.User(), user);
            retval.Roles = roles.Aggregate(
                (group, next) => group + "," + next);
            retval.SessionID = renvefenRequestHeaders.SessionId;

            _authenticationService.GetUserAuthenticationStatuses(db, userId);
            return retval;
        }

        /// <summary>
        /// Reads the stored password so it can be supplied to ChangePassword. An empty new
        /// password, or one equal to the current one, does nothing without raising an error.
        /// </summary>
        public static void ChangePassword(string userName, string newPassword)
        {
            var user = System.Web.Security.Membership.GetUser(userName);
            if (user == null)
            {
                throw new PasswordException("Invalid user name or password.");
            }
            var oldPassword = user.GetPassword();
            if (!string.IsNullOrEmpty(newPassword) && oldPassword != newPassword)
            {
                if (!user.ChangePassword(oldPassword, newPassword))
                {
                    throw new PasswordException("Could not change password. Please try again.");
                }
            }
        }

        public static async Task<LicenceInfoDto> GetLicence(IRenveFenDbContext db)
        {
            return await GetLicenceManager(db);
        }

        public static async Task<LicenceInfoDto> UpdateLicence(IRenveFenDbContext db, string licenceKey)
        {
            return await LicenceManager.UpdateNewLicence(db, licenceKey);
        }

        /// <summary>
        /// Scans every licence entry; if several are named "RenveFen User" the last one wins, and 0
        /// is returned when none match.
        /// </summary>
        public static async Task<int> GetClientCount(IRenveFenDbContext db)
        {
            var licenceManager = await GetLicenceManager(db);

            int temp = 0;
            foreach (LicenceCountDetail lcd in licenceManager.LicenceCounts)
            {
                if (lcd.Name == "RenveFen User")
                    temp = lcd.TotalLicenceCount;
            }

            return temp;
        }

        /// <summary>
        /// Same scan as GetClientCount but returns the available rather than total count, loading
        /// the licence data directly with the same summary setting.
        /// </summary>
        public static async Task<int> GetAvailableClientCount(IRenveFenDbContext db)
        {
            var licenceManager = await LicenceManager.LoadLicenceManagerFromDbLicence(db, fullDetails: false);

            int temp = 0;
            foreach (LicenceCountDetail lcd in licenceManager.LicenceCounts)
            {
                if (lcd.Name == "RenveFen User")
                    temp = lcd.AvailableLicenceCount;
            }

            return temp;
        }

        /// <summary>
        /// Callers get summary data unless they ask for fullDetails.
        /// </summary>
        public static async Task<LicenceInfoDto> GetLicenceDetails(IRenveFenDbContext db, bool fullDetails = false)
        {
            return await LicenceManager.LoadLicenceManagerFromDbLicence(db, fullDetails);
        }


        /// <summary>
        /// Maps the id to a user name through the database, then asks the role provider for that
        /// name's roles.
        /// </summary>
        public static async Task<string[]> GetRolesForUser(IRenveFenDbContext db, int userID)
        {
            return Roles.GetRolesForUser((await DatabaseSelector.SelectUser(db, userID)).UserName);
        }
    }
}
