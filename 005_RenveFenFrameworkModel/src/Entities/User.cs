/*
 * Stores an application user's profile and related collections, and links it by user name to the
 * ASP.NET Membership and Roles providers. Membership data is never cached; every access to
 * MembershipUser asks the provider again. The static helpers check whether a user name is already
 * taken across the stored users, and save a user together with its membership account and role
 * set, removing an account they created if saving fails.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Web.Security;
using RenveFen.Data.Enumerations;
using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;

namespace RenveFen.Framework.Model.Entities
{
    public class User : ModifiedFieldsBaseObject
    {
        public User()
        {
            // New users start with no allowed authentication providers, and every navigation
            // collection is an empty list so it can be filled before saving.
            DateCreated = System.DateTime.Now;
            DateModified = System.DateTime.Now;
            AllowedAuthentication = AuthenticationProviderFlags.None;
            CalculationStateHistory = new List<CalculationStateHistory>();
            LoginRef_UserID = new List<LoginRef>();
            TaskArchive_UserID = new List<TaskArchive>();
            TaskHeader_RecipientID = new List<TaskHeader>();
            TaskHeader_SenderID = new List<TaskHeader>();
            TaskMessage_RecipientID = new List<TaskMessage>();
            UserSetting_UserID = new List<UserSetting>();
            UserUserGroup_UserID = new List<UserUserGroup>();
            UserExternalAuthentication = new List<UserExternalAuthentication>();
        }
        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "User ID")]
        public int UserID { get; set; }
        [MaxLength(256), StringLength(256), Required(AllowEmptyStrings = true)]
        [Display(Name = "User name")]
        public string UserName { get; set; }
        [MaxLength(100), StringLength(100), Required(AllowEmptyStrings = true)]
        [Display(Name = "First name")]
        public string FirstName { get; set; }
        [MaxLength(100), StringLength(100), Required(AllowEmptyStrings = true)]
        [Display(Name = "Last name")]
        public string LastName { get; set; }
        [MaxLength(1000), StringLength(1000)]
        [Display(Name = "Proxy settings")]
        public string ProxySettings { get; set; }
        [Display(Name = "Additional data")]
        public string AdditionalData { get; set; }
        [Display(Name = "One code 1 ID")]
        public int? OneCode1ID { get; set; }
        [Required]
        [Display(Name = "Allowed authentication")]
        public AuthenticationProviderFlags AllowedAuthentication { get; set; }

        public ICollection<CalculationStateHistory> CalculationStateHistory { get; set; }
        public ICollection<LoginRef> LoginRef_UserID { get; set; }
        public ICollection<TaskArchive> TaskArchive_UserID { get; set; }
        public ICollection<TaskHeader> TaskHeader_RecipientID { get; set; }
        public ICollection<TaskHeader> TaskHeader_SenderID { get; set; }
        public ICollection<TaskMessage> TaskMessage_RecipientID { get; set; }
        public ICollection<UserExternalAuthentication> UserExternalAuthentication { get; set; }
        public ICollection<UserSetting> UserSetting_UserID { get; set; }
        public ICollection<UserUserGroup> UserUserGroup_UserID { get; set; }

        /// <summary>
        /// A null UserName is sent as an empty string, and the result is null when the provider has
        /// no matching account, which ChangeUserPassword does not check for.
        /// </summary>
        public MembershipUser MembershipUser { get { return Membership.GetUser(UserName ?? string.Empty); } }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}: {1} {2}", UserName, FirstName, LastName);
        }

        public string FirstAndLastName()
        {
            return new StringBuilder()
                .Append(FirstName).AppendWhen(() => !string.IsNullOrEmpty(LastName), sb2 => sb2.AppendFormat(" {0}", LastName)).ToString();
        }

        public bool UserInRole(string role)
        {
            return Roles.IsUserInRole(UserName, role);
        }

        public bool ChangeUserPassword(string oldPassword, string newPassword)
        {
            return MembershipUser.ChangePassword(oldPassword, newPassword);
        }

        public static async Task<bool> DoesUserExists(IRenveFenDbContext db, string userName)
        {
            // Every user is loaded and scanned in memory. The loop returns on the first name that
            // matches either way. An exact ordinal match reports whether a membership account
            // exists. A match that differs only in case counts as taken at once, so with "Ann"
            // listed before "ann", a query for "ann" returns true without a membership check. A
            // null userName matches nothing and gives false.
            IEnumerable<User> users = await DatabaseSelector.SelectAllUsers(db);

            foreach (User user in users)
            {
                if (user.UserName.Equals(userName))
                {
                    return user.MembershipUser != null;
                }
                else if (user.UserName.Equals(userName, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        public static void SaveUserAndMembership(IRenveFenDbContext db, User user, string password, IEnumerable<string> roles, MembershipUser membershipUser)
        {
            // A UserID of 0 means the entity has not been stored yet, and this choice decides both
            // the Add and whether the catch block may delete the account.
            bool isAdd = user.UserID == 0;
            bool membershipCreated = false;
            try
            {
                if (membershipUser == null)
                {
                    // The user name is also passed as the email argument. The flag records that
                    // this call created the account, which the cleanup needs.
                    membershipUser = Membership.CreateUser(user.UserName, password, user.UserName);
                    membershipCreated = true;
                }

                if (isAdd)
                {
                    // The entity is only added to the context; saving it is left to the caller.
                    db.User.Add(user);
                }

                // Taking out every current role and then adding the given ones replaces the role
                // set. With roles {"A"} on a user in {"A","B"}, the user is first removed from
                // both, then added to "A".
                string[] allRoles = Roles.GetAllRoles();

                foreach (string r in allRoles)
                {
                    if (Roles.IsUserInRole(membershipUser.UserName, r))
                    {
                        Roles.RemoveUserFromRole(membershipUser.UserName, r);
                    }
                }

                foreach (string r in roles)
                {
                    Roles.AddUserToRole(membershipUser.UserName, r);
                }
            }
            catch
            {
                // Cleanup runs only when both the entity and the membership account are new in
                // this call; an account created for an existing user is kept.
                if (isAdd && membershipCreated)
                {
                    if (Membership.GetUser(user.UserName) != null)
                    {
                        Membership.DeleteUser(user.UserName);
                    }
                }

                // A bare throw passes the original exception on with its stack trace after the
                // cleanup.
                throw;
            }
        }
    }
}
