/*
 * Defines the user entity, which links a database row to an ASP.NET membership login and its
 * roles. The scalar properties carry validation and schema attributes. A long run of collection
 * properties and two User references link the user to other entity types. The constructor stamps
 * both dates and gives every collection an empty list. Several instance members look up the login
 * or roles by UserName on every call, with no caching. The two static methods combine a database
 * context with the Membership and Roles providers: one checks whether a user name is known, the
 * other creates the login if needed, adds a new row and replaces the role set.
 */
using System.Text;
using RenveFen.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Globalization;
using System.Linq;
using System.Web.Security;
using RenveFen.Framework.Model.Custom;

namespace RenveFen.Framework.Model
{
    /// <summary>
    /// A UserID of 0 marks an instance that has not been stored yet. SaveUserAndMembership reads
    /// exactly that value to decide whether to add the entity to the context.
    /// </summary>
    public class User : IModifiedFieldsObject
    {

        /// <summary>
        /// Formats with the invariant culture as user name, colon, first name, space, last name.
        /// For UserName "admin", FirstName "first" and LastName "last", the result is "admin: first
        /// last".
        /// </summary>
        public override string ToString()
        {
            // string.Format renders a null argument as empty text, so a null LastName leaves a
            // trailing space: "admin: first ". A null UserName gives a string that starts with ":
            // ".
            return string.Format(CultureInfo.InvariantCulture, "{0}: {1} {2}", UserName, FirstName, LastName);
        }

        public string FirstAndLastName()
        {
            // StringBuilder.Append ignores a null string, so a null FirstName adds nothing. The
            // condition lambda is true only for a LastName that is neither null nor empty. The
            // action lambda appends one space and then LastName, so "first" and "last" read "first
            // last". If the action runs after a null FirstName, the result starts with the space:
            // " last".
            return new StringBuilder().Append(FirstName).AppendWhen(() => !string.IsNullOrEmpty(LastName), sb2 => sb2.AppendFormat(" {0}", LastName)).ToString();
        }


        /// <summary>
        /// Every read calls Membership.GetUser again, so each use asks the configured membership
        /// provider anew. GetUser returns null when no login has this name. Callers that need the
        /// login several times can read it once into a local and avoid repeated provider calls.
        /// </summary>
        public MembershipUser MembershipUser
        {
            get
            {
                // A null UserName is passed on as an empty string rather than as null. So the
                // lookup always gets a non-null name.
                return Membership.GetUser(UserName ?? string.Empty);
            }
        }

        /// <summary>
        /// The answer comes from the configured role store for UserName. No property of this entity
        /// is consulted, so the entity's collections play no part in role checks.
        /// </summary>
        public bool UserInRole(string role)
        {
            return Roles.IsUserInRole(UserName, role);
        }

        /// <summary>
        /// The boolean comes from MembershipUser.ChangePassword, which reports whether the provider
        /// changed the stored password.
        /// </summary>
        public bool ChangeUserPassword(string oldPassword, string newPassword)
        {
            // The MembershipUser property is read once here, so there is one provider lookup. If
            // no login exists for UserName, that lookup yields null. The call then throws
            // NullReferenceException instead of returning false.
            return MembershipUser.ChangePassword(oldPassword, newPassword);
        }

        /// <summary>
        /// Walks the user rows in the order DatabaseSelector.SelectAllUsers yields them and stops
        /// at the first row whose name matches, either exactly or ignoring case. An empty sequence
        /// gives false. So does a null userName, because neither Equals overload treats null as
        /// equal to a string.
        /// </summary>
        public static bool DoesUserExists(IRenveFenDbContext db, string userName)
        {
            // At most one membership lookup happens per call, because only an exact match triggers
            // one and that match ends the method. Rows after the first match are never examined.
            foreach (var item in DatabaseSelector.SelectAllUsers(db))
            {
                // string.Equals(string) is an ordinal, case-sensitive comparison. So only a row
                // spelled exactly like userName reaches the login check below.
                if (item.UserName.Equals(userName))
                {
                    // For an exact match, the result depends on the membership store. The
                    // MembershipUser property looks up item.UserName, and a row without a login
                    // counts as not existing. Example: a single row "admin" with no login, queried
                    // with "admin", returns false here without trying any later row.
                    if (item.MembershipUser == null) return false;
                    else return true;
                }

                // A row that differs only in case returns true with no login lookup. Because rows
                // are tested in order, rows "Admin" then "admin" queried with "admin" return true
                // at the first row, and the second row's login is never checked. With the rows
                // reversed, the answer instead depends on whether "admin" has a login.
                if (item.UserName.Equals(userName, StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            // Reached only when no row matched either exactly or ignoring case.
            return false;
        }

        /// <summary>
        /// Creates a login when the caller supplies none, adds a new entity to the context and then
        /// replaces the login's roles. On success, the login holds exactly the roles listed in
        /// roles. password is used only when a login is created here. Nothing in this method
        /// commits db, so persisting the new row is left to the caller.
        /// </summary>
        public static void SaveUserAndMembership(IRenveFenDbContext db, User user, string password, IEnumerable<string> roles, MembershipUser membershipUser)
        {
            // Captured before any change, so the catch block can tell a new entity from a stored
            // one even after the steps below.
            var newUser = user.UserID == 0;
            // Becomes true only after CreateUser returns. The catch therefore deletes a login only
            // when this call made it, never one the caller passed in.
            var createdLogin = false;
            try
            {
                if (membershipUser == null)
                {
                    // In this Membership.CreateUser overload the third argument is the e-mail
                    // field, so the user name is stored there as well. If creation fails,
                    // CreateUser throws a MembershipCreateUserException before any entity is added
                    // or role changed. createdLogin then stays false, and the catch only rethrows.
                    membershipUser = Membership.CreateUser(user.UserName, password, user.UserName);
                    createdLogin = true;
                }
                // Only an entity with UserID 0 is added. An entity with a nonzero UserID is
                // neither added nor attached here.
                if (newUser)
                    db.User.Add(user);
                // Fetches all role names the provider knows and removes the login from every one
                // it holds. This leaves an empty role set before the new roles are added.
                // IsUserInRole is checked first, so RemoveUserFromRole is called only for roles
                // the login actually has.
                var rs = Roles.GetAllRoles();
                foreach (var item in rs)
                {
                    // Role calls use membershipUser.UserName, not user.UserName. When the caller
                    // passes a login, it is that login's name whose roles change.
                    if (Roles.IsUserInRole(membershipUser.UserName, item))
                        Roles.RemoveUserFromRole(membershipUser.UserName, item);
                }

                // Adds the listed roles in order. After the removals above, a roles list of
                // "Admin" and "Editor" leaves the login in exactly those two roles, whatever it
                // held before. A null roles throws NullReferenceException here, after all old
                // roles have already been removed.
                foreach (var item in roles)
                {
                    Roles.AddUserToRole(membershipUser.UserName, item);
                }
            }
            catch
            {
                // On any failure for a new user, the login created here is deleted before the
                // exception is rethrown; a login the caller passed in is kept. Existing users keep
                // their login and whatever role state was reached before the failure.
                if (newUser && createdLogin && Membership.GetUser(user.UserName) != null)
                    Membership.DeleteUser(user.UserName);
                // A bare throw rethrows the original exception with its stack trace. The catch
                // does not undo db.User.Add, so a new entity added above is still in the context
                // after the failure.
                throw;
            }
        }

        /// <summary>
        /// Primary key, with column order 1 placing it first. It is 0 on a freshly constructed
        /// instance, and SaveUserAndMembership reads that as a user not yet stored.
        /// </summary>
        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "User ID")]
        public int UserID { get; set; }

        /// <summary>
        /// The instance members reach the membership and role stores through this value. Required
        /// with AllowEmptyStrings = true rejects null but accepts an empty string. MaxLength and
        /// StringLength cap it at 256 characters.
        /// </summary>
        [MaxLength(256)]
        [StringLength(256)]
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "User name")]
        public string UserName { get; set; }

        /// <summary>
        /// As with UserName, validation rejects only null and allows up to 100 characters. This
        /// value and LastName feed both ToString and FirstAndLastName.
        /// </summary>
        [MaxLength(100)]
        [StringLength(100)]
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "First name")]
        public string FirstName { get; set; }

        /// <summary>
        /// Same rules as FirstName. An empty value passes validation, and the condition lambda in
        /// FirstAndLastName is false for it.
        /// </summary>
        [MaxLength(100)]
        [StringLength(100)]
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Last name")]
        public string LastName { get; set; }

        /// <summary>
        /// Optional text of up to 1000 characters. Without Required, null passes validation. No
        /// member of this class reads it.
        /// </summary>
        [MaxLength(1000)]
        [StringLength(1000)]
        [Display(Name = "Proxy settings")]
        public string ProxySettings { get; set; }

        /// <summary>
        /// Required on a non-nullable int is met by any value, 0 included, because an int is never
        /// null. The constructor leaves it at 0, so the creator's ID must be assigned explicitly if
        /// 0 is not meant.
        /// </summary>
        [Required]
        [Display(Name = "Created by user ID")]
        public int CreatedByUserID { get; set; }

        /// <summary>
        /// The constructor sets it to the local time of construction. Required is always met for a
        /// DateTime, for the same reason as for the int IDs.
        /// </summary>
        [Required]
        [Display(Name = "Date created")]
        public System.DateTime DateCreated { get; set; }

        /// <summary>
        /// Like CreatedByUserID, it stays 0 until assigned and passes Required at any value.
        /// </summary>
        [Required]
        [Display(Name = "Modified by user ID")]
        public int ModifiedByUserID { get; set; }

        /// <summary>
        /// Set together with DateCreated in the constructor. Nothing in this class refreshes it on
        /// later edits, so code that changes a user has to update it itself.
        /// </summary>
        [Required]
        [Display(Name = "Date modified")]
        public System.DateTime DateModified { get; set; }

        /// <summary>
        /// Has neither a length attribute nor Required, so null and text of any length pass
        /// validation.
        /// </summary>
        [Display(Name = "Additional data")]
        public string AdditionalData { get; set; }

        /// <summary>
        /// From here to the two User references, each related entity type gets collection
        /// properties, mostly a pair told apart by the _CreatedByUserID and _ModifiedByUserID
        /// suffixes. The lists of a pair are separate, so one entity may appear in both. No method
        /// above reads any of these collections.
        /// </summary>
        public ICollection<BusinessActivity> BusinessActivity_CreatedByUserID { get; set; }

        public ICollection<BusinessActivity> BusinessActivity_ModifiedByUserID { get; set; }

        public ICollection<CalcComment> CalcComment_CreatedByUserID { get; set; }

        public ICollection<CalcComment> CalcComment_ModifiedByUserID { get; set; }

        public ICollection<CalcDocument> CalcDocument_CreatedByUserID { get; set; }

        public ICollection<CalcDocument> CalcDocument_ModifiedByUserID { get; set; }

        public ICollection<CalcDocumentItem> CalcDocumentItem_CreatedByUserID { get; set; }

        public ICollection<CalcDocumentItem> CalcDocumentItem_ModifiedByUserID { get; set; }

        public ICollection<CalcHeader> CalcHeader_CreatedByUserID { get; set; }

        public ICollection<CalcHeader> CalcHeader_ModifiedByUserID { get; set; }

        public ICollection<CalcReviewComment> CalcReviewComment_CreatedByUserID { get; set; }

        public ICollection<CalcReviewComment> CalcReviewComment_ModifiedByUserID { get; set; }

        public ICollection<CalcReviewCommentItem> CalcReviewCommentItem_CreatedByUserID { get; set; }

        public ICollection<CalcReviewCommentItem> CalcReviewCommentItem_ModifiedByUserID { get; set; }

        public ICollection<CalculationGroup> CalculationGroup_CreatedByUserID { get; set; }

        public ICollection<CalculationGroup> CalculationGroup_ModifiedByUserID { get; set; }

        public ICollection<CalculationItem> CalculationItem_CreatedByUserID { get; set; }

        public ICollection<CalculationItem> CalculationItem_ModifiedByUserID { get; set; }

        public ICollection<CalculationState> CalculationState_CreatedByUserID { get; set; }

        public ICollection<CalculationState> CalculationState_ModifiedByUserID { get; set; }

        /// <summary>
        /// CalculationStateHistory is the one related type with a single, unsuffixed collection
        /// instead of a created/modified pair.
        /// </summary>
        public ICollection<CalculationStateHistory> CalculationStateHistory { get; set; }

        public ICollection<CalculationTemplate> CalculationTemplate_CreatedByUserID { get; set; }

        public ICollection<CalculationTemplate> CalculationTemplate_ModifiedByUserID { get; set; }

        public ICollection<CalculationType> CalculationType_CreatedByUserID { get; set; }

        public ICollection<CalculationType> CalculationType_ModifiedByUserID { get; set; }

        public ICollection<CBC> CBC_CreatedByUserID { get; set; }

        public ICollection<CBC> CBC_ModifiedByUserID { get; set; }

        public ICollection<CBCNote> CBCNote_CreatedByUserID { get; set; }

        public ICollection<CBCNote> CBCNote_ModifiedByUserID { get; set; }

        public ICollection<CICRate> CICRate_CreatedByUserID { get; set; }

        public ICollection<CICRate> CICRate_ModifiedByUserID { get; set; }

        public ICollection<Classifier> Classifier_CreatedByUserID { get; set; }

        public ICollection<Classifier> Classifier_ModifiedByUserID { get; set; }

        public ICollection<ClassifierTemplate> ClassifierTemplate_CreatedByUserID { get; set; }

        public ICollection<ClassifierTemplate> ClassifierTemplate_ModifiedByUserID { get; set; }

        public ICollection<ClassifierTree> ClassifierTree_CreatedByUserID { get; set; }

        public ICollection<ClassifierTree> ClassifierTree_ModifiedByUserID { get; set; }

        public ICollection<Company> Company_CreatedByUserID { get; set; }

        public ICollection<Company> Company_ModifiedByUserID { get; set; }

        public ICollection<CompanyBusinessActivity> CompanyBusinessActivity_CreatedByUserID { get; set; }

        public ICollection<CompanyBusinessActivity> CompanyBusinessActivity_ModifiedByUserID { get; set; }

        public ICollection<CompanyCurrency> CompanyCurrency_CreatedByUserID { get; set; }

        public ICollection<CompanyCurrency> CompanyCurrency_ModifiedByUserID { get; set; }

        public ICollection<CompanyGroup> CompanyGroup_CreatedByUserID { get; set; }

        public ICollection<CompanyGroup> CompanyGroup_ModifiedByUserID { get; set; }

        public ICollection<CompanyIncomeCategory> CompanyIncomeCategory_CreatedByUserID { get; set; }

        public ICollection<CompanyIncomeCategory> CompanyIncomeCategory_ModifiedByUserID { get; set; }

        public ICollection<CompanyJournal> CompanyJournal_CreatedByUserID { get; set; }

        public ICollection<CompanyJournal> CompanyJournal_ModifiedByUserID { get; set; }

        public ICollection<CompanyUserGroup> CompanyUserGroup_CreatedByUserID { get; set; }

        public ICollection<CompanyUserGroup> CompanyUserGroup_ModifiedByUserID { get; set; }

        public ICollection<ControlledForeignCompanyHistory> ControlledForeignCompanyHistory_CreatedByUserID { get; set; }

        public ICollection<ControlledForeignCompanyHistory> ControlledForeignCompanyHistory_ModifiedByUserID { get; set; }

        public ICollection<CountryCode> CountryCode_CreatedByUserID { get; set; }

        public ICollection<CountryCode> CountryCode_ModifiedByUserID { get; set; }

        public ICollection<CTCItem> CTCItem_CreatedByUserID { get; set; }

        public ICollection<CTCItem> CTCItem_ModifiedByUserID { get; set; }

        public ICollection<Currency> Currency_CreatedByUserID { get; set; }

        public ICollection<Currency> Currency_ModifiedByUserID { get; set; }

        public ICollection<DDTHeader> DDTHeader_CreatedByUserID { get; set; }

        public ICollection<DDTHeader> DDTHeader_ModifiedByUserID { get; set; }

        public ICollection<DDTItem> DDTItem_CreatedByUserID { get; set; }

        public ICollection<DDTItem> DDTItem_ModifiedByUserID { get; set; }

        public ICollection<DISBSHeader> DISBSHeader_CreatedByUserID { get; set; }

        public ICollection<DISBSHeader> DISBSHeader_ModifiedByUserID { get; set; }

        public ICollection<DISBSItem> DISBSItem_CreatedByUserID { get; set; }

        public ICollection<DISBSItem> DISBSItem_ModifiedByUserID { get; set; }

        public ICollection<DISBSSplitMapping> DISBSSplitMapping_CreatedByUserID { get; set; }

        public ICollection<DISBSSplitMapping> DISBSSplitMapping_ModifiedByUserID { get; set; }

        public ICollection<DISBSSplitMappingItem> DISBSSplitMappingItem_CreatedByUserID { get; set; }

        public ICollection<DISBSSplitMappingItem> DISBSSplitMappingItem_ModifiedByUserID { get; set; }

        public ICollection<DTCHistory> DTCHistory_CreatedByUserID { get; set; }

        public ICollection<DTCHistory> DTCHistory_ModifiedByUserID { get; set; }

        public ICollection<DTCItem> DTCItem_CreatedByUserID { get; set; }

        public ICollection<DTCItem> DTCItem_ModifiedByUserID { get; set; }

        public ICollection<DTCMapping> DTCMapping_CreatedByUserID { get; set; }

        public ICollection<DTCMapping> DTCMapping_ModifiedByUserID { get; set; }

        public ICollection<DTCOpeningBalance> DTCOpeningBalance_CreatedByUserID { get; set; }

        public ICollection<DTCOpeningBalance> DTCOpeningBalance_ModifiedByUserID { get; set; }

        public ICollection<DTFCA> DTFCA_CreatedByUserID { get; set; }

        public ICollection<DTFCA> DTFCA_ModifiedByUserID { get; set; }

        public ICollection<ERHeader> ERHeader_CreatedByUserID { get; set; }

        public ICollection<ERHeader> ERHeader_ModifiedByUserID { get; set; }

        public ICollection<ERItem> ERItem_CreatedByUserID { get; set; }

        public ICollection<ERItem> ERItem_ModifiedByUserID { get; set; }

        public ICollection<ExcelMeta> ExcelMeta_CreatedByUserID { get; set; }

        public ICollection<ExcelMeta> ExcelMeta_ModifiedByUserID { get; set; }

        public ICollection<FixedRebate> FixedRebate_CreatedByUserID { get; set; }

        public ICollection<FixedRebate> FixedRebate_ModifiedByUserID { get; set; }

        public ICollection<GLRHeader> GLRHeader_CreatedByUserID { get; set; }

        public ICollection<GLRHeader> GLRHeader_ModifiedByUserID { get; set; }

        public ICollection<GLRItem> GLRItem_CreatedByUserID { get; set; }

        public ICollection<GLRItem> GLRItem_ModifiedByUserID { get; set; }

        public ICollection<GLRJournal> GLRJournal_CreatedByUserID { get; set; }

        public ICollection<GLRJournal> GLRJournal_ModifiedByUserID { get; set; }

        public ICollection<GLRMapping> GLRMapping_CreatedByUserID { get; set; }

        public ICollection<GLRMapping> GLRMapping_ModifiedByUserID { get; set; }

        public ICollection<Group> Group_CreatedByUserID { get; set; }

        public ICollection<Group> Group_ModifiedByUserID { get; set; }

        public ICollection<GroupCompanyOrder> GroupCompanyOrder_CreatedByUserID { get; set; }

        public ICollection<GroupCompanyOrder> GroupCompanyOrder_ModifiedByUserID { get; set; }

        public ICollection<IncomeCategory> IncomeCategory_CreatedByUserID { get; set; }

        public ICollection<IncomeCategory> IncomeCategory_ModifiedByUserID { get; set; }

        public ICollection<ITLHeader> ITLHeader_CreatedByUserID { get; set; }

        public ICollection<ITLHeader> ITLHeader_ModifiedByUserID { get; set; }

        public ICollection<ITLItem> ITLItem_CreatedByUserID { get; set; }

        public ICollection<ITLItem> ITLItem_ModifiedByUserID { get; set; }

        public ICollection<ITLOBHeader> ITLOBHeader_CreatedByUserID { get; set; }

        public ICollection<ITLOBHeader> ITLOBHeader_ModifiedByUserID { get; set; }

        public ICollection<ITLOBItem> ITLOBItem_CreatedByUserID { get; set; }

        public ICollection<ITLOBItem> ITLOBItem_ModifiedByUserID { get; set; }

        public ICollection<JournalTemplate> JournalTemplate_CreatedByUserID { get; set; }

        public ICollection<JournalTemplate> JournalTemplate_ModifiedByUserID { get; set; }

        public ICollection<Lock> Lock_CreatedByUserID { get; set; }

        public ICollection<Lock> Lock_ModifiedByUserID { get; set; }

        public ICollection<LoginRef> LoginRef_CreatedByUserID { get; set; }

        public ICollection<LoginRef> LoginRef_ModifiedByUserID { get; set; }

        /// <summary>
        /// LoginRef has three collections here: the created/modified pair plus this _UserID list,
        /// each a separate list.
        /// </summary>
        public ICollection<LoginRef> LoginRef_UserID { get; set; }

        public ICollection<MergedReport> MergedReport_CreatedByUserID { get; set; }

        public ICollection<MergedReport> MergedReport_ModifiedByUserID { get; set; }

        public ICollection<MergedReportClassifier> MergedReportClassifier_CreatedByUserID { get; set; }

        public ICollection<MergedReportClassifier> MergedReportClassifier_ModifiedByUserID { get; set; }

        public ICollection<MineType> MineType_CreatedByUserID { get; set; }

        public ICollection<MineType> MineType_ModifiedByUserID { get; set; }

        public ICollection<Organisation> Organisation_CreatedByUserID { get; set; }

        public ICollection<Organisation> Organisation_ModifiedByUserID { get; set; }

        public ICollection<ProvCTCItem> ProvCTCItem_CreatedByUserID { get; set; }

        public ICollection<ProvCTCItem> ProvCTCItem_ModifiedByUserID { get; set; }

        public ICollection<ProvCTCLineMode> ProvCTCLineMode_CreatedByUserID { get; set; }

        public ICollection<ProvCTCLineMode> ProvCTCLineMode_ModifiedByUserID { get; set; }

        public ICollection<ProvEstimationType> ProvEstimationType_CreatedByUserID { get; set; }

        public ICollection<ProvEstimationType> ProvEstimationType_ModifiedByUserID { get; set; }

        public ICollection<ProvHeader> ProvHeader_CreatedByUserID { get; set; }

        public ICollection<ProvHeader> ProvHeader_ModifiedByUserID { get; set; }

        public ICollection<ProvHeaderCol> ProvHeaderCol_CreatedByUserID { get; set; }

        public ICollection<ProvHeaderCol> ProvHeaderCol_ModifiedByUserID { get; set; }

        public ICollection<ProvHeaderColValue> ProvHeaderColValue_CreatedByUserID { get; set; }

        public ICollection<ProvHeaderColValue> ProvHeaderColValue_ModifiedByUserID { get; set; }

        public ICollection<ProvHeaderValue> ProvHeaderValue_CreatedByUserID { get; set; }

        public ICollection<ProvHeaderValue> ProvHeaderValue_ModifiedByUserID { get; set; }

        public ICollection<ProvRTCGlobalValue> ProvRTCGlobalValue_CreatedByUserID { get; set; }

        public ICollection<ProvRTCGlobalValue> ProvRTCGlobalValue_ModifiedByUserID { get; set; }

        public ICollection<ProvRTCItem> ProvRTCItem_CreatedByUserID { get; set; }

        public ICollection<ProvRTCItem> ProvRTCItem_ModifiedByUserID { get; set; }

        public ICollection<ProvRTCLineMode> ProvRTCLineMode_CreatedByUserID { get; set; }

        public ICollection<ProvRTCLineMode> ProvRTCLineMode_ModifiedByUserID { get; set; }

        public ICollection<ProvTaxPeriod> ProvTaxPeriod_CreatedByUserID { get; set; }

        public ICollection<ProvTaxPeriod> ProvTaxPeriod_ModifiedByUserID { get; set; }

        public ICollection<ProvTaxYear> ProvTaxYear_CreatedByUserID { get; set; }

        public ICollection<ProvTaxYear> ProvTaxYear_ModifiedByUserID { get; set; }

        public ICollection<ReferenceType> ReferenceType_CreatedByUserID { get; set; }

        public ICollection<ReferenceType> ReferenceType_ModifiedByUserID { get; set; }

        public ICollection<RTCHeader> RTCHeader_CreatedByUserID { get; set; }

        public ICollection<RTCHeader> RTCHeader_ModifiedByUserID { get; set; }

        public ICollection<RTCItem> RTCItem_CreatedByUserID { get; set; }

        public ICollection<RTCItem> RTCItem_ModifiedByUserID { get; set; }

        public ICollection<RTLHeader> RTLHeader_CreatedByUserID { get; set; }

        public ICollection<RTLHeader> RTLHeader_ModifiedByUserID { get; set; }

        public ICollection<RTLItem> RTLItem_CreatedByUserID { get; set; }

        public ICollection<RTLItem> RTLItem_ModifiedByUserID { get; set; }

        public ICollection<RTLOBHeader> RTLOBHeader_CreatedByUserID { get; set; }

        public ICollection<RTLOBHeader> RTLOBHeader_ModifiedByUserID { get; set; }

        public ICollection<RTLOBItem> RTLOBItem_CreatedByUserID { get; set; }

        public ICollection<RTLOBItem> RTLOBItem_ModifiedByUserID { get; set; }

        public ICollection<TaskArchive> TaskArchive_CreatedByUserID { get; set; }

        public ICollection<TaskArchive> TaskArchive_ModifiedByUserID { get; set; }

        /// <summary>
        /// TaskArchive likewise adds a _UserID collection to its created/modified pair.
        /// </summary>
        public ICollection<TaskArchive> TaskArchive_UserID { get; set; }

        public ICollection<TaskHeader> TaskHeader_CreatedByUserID { get; set; }

        public ICollection<TaskHeader> TaskHeader_ModifiedByUserID { get; set; }

        /// <summary>
        /// TaskHeader has four collections: the created/modified pair plus _RecipientID and
        /// _SenderID. Each is its own list, so the same header may appear in more than one of them.
        /// </summary>
        public ICollection<TaskHeader> TaskHeader_RecipientID { get; set; }

        public ICollection<TaskHeader> TaskHeader_SenderID { get; set; }

        public ICollection<TaskMessage> TaskMessage_CreatedByUserID { get; set; }

        public ICollection<TaskMessage> TaskMessage_ModifiedByUserID { get; set; }

        /// <summary>
        /// TaskMessage adds a _RecipientID collection to its pair but has no sender collection.
        /// </summary>
        public ICollection<TaskMessage> TaskMessage_RecipientID { get; set; }

        public ICollection<TaskMessageAttachment> TaskMessageAttachment_CreatedByUserID { get; set; }

        public ICollection<TaskMessageAttachment> TaskMessageAttachment_ModifiedByUserID { get; set; }

        public ICollection<TaxJournalHeader> TaxJournalHeader_CreatedByUserID { get; set; }

        public ICollection<TaxJournalHeader> TaxJournalHeader_ModifiedByUserID { get; set; }

        public ICollection<TaxJournalItem> TaxJournalItem_CreatedByUserID { get; set; }

        public ICollection<TaxJournalItem> TaxJournalItem_ModifiedByUserID { get; set; }

        public ICollection<TaxPeriod> TaxPeriod_CreatedByUserID { get; set; }

        public ICollection<TaxPeriod> TaxPeriod_ModifiedByUserID { get; set; }

        public ICollection<TaxPeriodER> TaxPeriodER_CreatedByUserID { get; set; }

        public ICollection<TaxPeriodER> TaxPeriodER_ModifiedByUserID { get; set; }

        public ICollection<TaxYear> TaxYear_CreatedByUserID { get; set; }

        public ICollection<TaxYear> TaxYear_ModifiedByUserID { get; set; }

        public ICollection<Template> Template_CreatedByUserID { get; set; }

        public ICollection<Template> Template_ModifiedByUserID { get; set; }

        public ICollection<TemplateGroup> TemplateGroup_CreatedByUserID { get; set; }

        public ICollection<TemplateGroup> TemplateGroup_ModifiedByUserID { get; set; }

        public ICollection<TemplateItem> TemplateItem_CreatedByUserID { get; set; }

        public ICollection<TemplateItem> TemplateItem_ModifiedByUserID { get; set; }

        public ICollection<TRComment> TRComment_CreatedByUserID { get; set; }

        public ICollection<TRComment> TRComment_ModifiedByUserID { get; set; }

        public ICollection<TRCTCItem> TRCTCItem_CreatedByUserID { get; set; }

        public ICollection<TRCTCItem> TRCTCItem_ModifiedByUserID { get; set; }

        public ICollection<TRDocument> TRDocument_CreatedByUserID { get; set; }

        public ICollection<TRDocument> TRDocument_ModifiedByUserID { get; set; }

        public ICollection<TRDocumentItem> TRDocumentItem_CreatedByUserID { get; set; }

        public ICollection<TRDocumentItem> TRDocumentItem_ModifiedByUserID { get; set; }

        public ICollection<TRDTCHistory> TRDTCHistory_CreatedByUserID { get; set; }

        public ICollection<TRDTCHistory> TRDTCHistory_ModifiedByUserID { get; set; }

        public ICollection<TRDTCItem> TRDTCItem_CreatedByUserID { get; set; }

        public ICollection<TRDTCItem> TRDTCItem_ModifiedByUserID { get; set; }

        public ICollection<TRDTCMapping> TRDTCMapping_CreatedByUserID { get; set; }

        public ICollection<TRDTCMapping> TRDTCMapping_ModifiedByUserID { get; set; }

        public ICollection<TRFixedRebate> TRFixedRebate_CreatedByUserID { get; set; }

        public ICollection<TRFixedRebate> TRFixedRebate_ModifiedByUserID { get; set; }

        public ICollection<TRJournalItem> TRJournalItem_CreatedByUserID { get; set; }

        public ICollection<TRJournalItem> TRJournalItem_ModifiedByUserID { get; set; }

        public ICollection<TRReviewComment> TRReviewComment_CreatedByUserID { get; set; }

        public ICollection<TRReviewComment> TRReviewComment_ModifiedByUserID { get; set; }

        public ICollection<TRReviewCommentItem> TRReviewCommentItem_CreatedByUserID { get; set; }

        public ICollection<TRReviewCommentItem> TRReviewCommentItem_ModifiedByUserID { get; set; }

        public ICollection<TRRTCHeader> TRRTCHeader_CreatedByUserID { get; set; }

        public ICollection<TRRTCHeader> TRRTCHeader_ModifiedByUserID { get; set; }

        public ICollection<TRRTCItem> TRRTCItem_CreatedByUserID { get; set; }

        public ICollection<TRRTCItem> TRRTCItem_ModifiedByUserID { get; set; }

        public ICollection<TRYear> TRYear_CreatedByUserID { get; set; }

        public ICollection<TRYear> TRYear_ModifiedByUserID { get; set; }

        /// <summary>
        /// User1 and User2 are collections of other User entities. Nothing in this class reads or
        /// fills them beyond the empty lists the constructor assigns.
        /// </summary>
        public ICollection<User> User1 { get; set; }

        public ICollection<User> User2 { get; set; }

        public ICollection<UserGroup> UserGroup_CreatedByUserID { get; set; }

        public ICollection<UserGroup> UserGroup_ModifiedByUserID { get; set; }

        public ICollection<UserSetting> UserSetting_CreatedByUserID { get; set; }

        public ICollection<UserSetting> UserSetting_ModifiedByUserID { get; set; }

        /// <summary>
        /// UserSetting, and UserUserGroup below, each add a _UserID collection to their
        /// created/modified pair.
        /// </summary>
        public ICollection<UserSetting> UserSetting_UserID { get; set; }

        public ICollection<UserUserGroup> UserUserGroup_CreatedByUserID { get; set; }

        public ICollection<UserUserGroup> UserUserGroup_ModifiedByUserID { get; set; }

        public ICollection<UserUserGroup> UserUserGroup_UserID { get; set; }

        public ICollection<Workbook> Workbook_CreatedByUserID { get; set; }

        public ICollection<Workbook> Workbook_ModifiedByUserID { get; set; }

        public ICollection<WorksheetAttachment> WorksheetAttachment_CreatedByUserID { get; set; }

        public ICollection<WorksheetAttachment> WorksheetAttachment_ModifiedByUserID { get; set; }

        public ICollection<WorksheetMapping> WorksheetMapping_CreatedByUserID { get; set; }

        public ICollection<WorksheetMapping> WorksheetMapping_ModifiedByUserID { get; set; }

        /// <summary>
        /// Single User references, unlike the collections above. The constructor does not set them,
        /// so both start null while CreatedByUserID and ModifiedByUserID start at 0.
        /// </summary>
        public User User_CreatedByUserID { get; set; }

        public User User_ModifiedByUserID { get; set; }

        /// <summary>
        /// Both timestamps get the current local time, and every ICollection property gets its own
        /// empty List, so related items can be added without null checks. The two User references
        /// and all string properties stay null, and the int IDs stay 0.
        /// </summary>
        public User()
        {
            // DateTime.Now is local time, not UTC, and it is read twice. DateModified can
            // therefore be slightly later than DateCreated, and equality of the two is not
            // guaranteed.
            this.DateCreated = System.DateTime.Now;
            this.DateModified = System.DateTime.Now;
            // Each assignment creates a distinct List, so no two instances share a collection.
            // Adding to one user's list never changes another's.
            this.ControlledForeignCompanyHistory_CreatedByUserID = new List<ControlledForeignCompanyHistory>();
            this.ControlledForeignCompanyHistory_ModifiedByUserID = new List<ControlledForeignCompanyHistory>();
            this.BusinessActivity_CreatedByUserID = new List<BusinessActivity>();
            this.BusinessActivity_ModifiedByUserID = new List<BusinessActivity>();
            this.CalcComment_CreatedByUserID = new List<CalcComment>();
            this.CalcComment_ModifiedByUserID = new List<CalcComment>();
            this.CalcDocument_CreatedByUserID = new List<CalcDocument>();
            this.CalcDocument_ModifiedByUserID = new List<CalcDocument>();
            this.CalcDocumentItem_CreatedByUserID = new List<CalcDocumentItem>();
            this.CalcDocumentItem_ModifiedByUserID = new List<CalcDocumentItem>();
            this.CalcHeader_CreatedByUserID = new List<CalcHeader>();
            this.CalcHeader_ModifiedByUserID = new List<CalcHeader>();
            this.CalcReviewComment_CreatedByUserID = new List<CalcReviewComment>();
            this.CalcReviewComment_ModifiedByUserID = new List<CalcReviewComment>();
            this.CalcReviewCommentItem_CreatedByUserID = new List<CalcReviewCommentItem>();
            this.CalcReviewCommentItem_ModifiedByUserID = new List<CalcReviewCommentItem>();
            this.CalculationGroup_CreatedByUserID = new List<CalculationGroup>();
            this.CalculationGroup_ModifiedByUserID = new List<CalculationGroup>();
            this.CalculationItem_CreatedByUserID = new List<CalculationItem>();
            this.CalculationItem_ModifiedByUserID = new List<CalculationItem>();
            this.CalculationState_CreatedByUserID = new List<CalculationState>();
            this.CalculationState_ModifiedByUserID = new List<CalculationState>();
            this.CalculationStateHistory = new List<CalculationStateHistory>();
            this.CalculationTemplate_CreatedByUserID = new List<CalculationTemplate>();
            this.CalculationTemplate_ModifiedByUserID = new List<CalculationTemplate>();
            this.CalculationType_CreatedByUserID = new List<CalculationType>();
            this.CalculationType_ModifiedByUserID = new List<CalculationType>();
            this.CBC_CreatedByUserID = new List<CBC>();
            this.CBC_ModifiedByUserID = new List<CBC>();
            this.CBCNote_CreatedByUserID = new List<CBCNote>();
            this.CBCNote_ModifiedByUserID = new List<CBCNote>();
            this.CICRate_CreatedByUserID = new List<CICRate>();
            this.CICRate_ModifiedByUserID = new List<CICRate>();
            this.Classifier_CreatedByUserID = new List<Classifier>();
            this.Classifier_ModifiedByUserID = new List<Classifier>();
            this.ClassifierTemplate_CreatedByUserID = new List<ClassifierTemplate>();
            this.ClassifierTemplate_ModifiedByUserID = new List<ClassifierTemplate>();
            this.ClassifierTree_CreatedByUserID = new List<ClassifierTree>();
            this.ClassifierTree_ModifiedByUserID = new List<ClassifierTree>();
            this.Company_CreatedByUserID = new List<Company>();
            this.Company_ModifiedByUserID = new List<Company>();
            this.CompanyBusinessActivity_CreatedByUserID = new List<CompanyBusinessActivity>();
            this.CompanyBusinessActivity_ModifiedByUserID = new List<CompanyBusinessActivity>();
            this.CompanyCurrency_CreatedByUserID = new List<CompanyCurrency>();
            this.CompanyCurrency_ModifiedByUserID = new List<CompanyCurrency>();
            this.CompanyGroup_CreatedByUserID = new List<CompanyGroup>();
            this.CompanyGroup_ModifiedByUserID = new List<CompanyGroup>();
            this.CompanyIncomeCategory_CreatedByUserID = new List<CompanyIncomeCategory>();
            this.CompanyIncomeCategory_ModifiedByUserID = new List<CompanyIncomeCategory>();
            this.CompanyJournal_CreatedByUserID = new List<CompanyJournal>();
            this.CompanyJournal_ModifiedByUserID = new List<CompanyJournal>();
            this.CompanyUserGroup_CreatedByUserID = new List<CompanyUserGroup>();
            this.CompanyUserGroup_ModifiedByUserID = new List<CompanyUserGroup>();
            this.CountryCode_CreatedByUserID = new List<CountryCode>();
            this.CountryCode_ModifiedByUserID = new List<CountryCode>();
            this.CTCItem_CreatedByUserID = new List<CTCItem>();
            this.CTCItem_ModifiedByUserID = new List<CTCItem>();
            this.Currency_CreatedByUserID = new List<Currency>();
            this.Currency_ModifiedByUserID = new List<Currency>();
            this.DDTHeader_CreatedByUserID = new List<DDTHeader>();
            this.DDTHeader_ModifiedByUserID = new List<DDTHeader>();
            this.DDTItem_CreatedByUserID = new List<DDTItem>();
            this.DDTItem_ModifiedByUserID = new List<DDTItem>();
            this.DISBSHeader_CreatedByUserID = new List<DISBSHeader>();
            this.DISBSHeader_ModifiedByUserID = new List<DISBSHeader>();
            this.DISBSItem_CreatedByUserID = new List<DISBSItem>();
            this.DISBSItem_ModifiedByUserID = new List<DISBSItem>();
            this.DISBSSplitMapping_CreatedByUserID = new List<DISBSSplitMapping>();
            this.DISBSSplitMapping_ModifiedByUserID = new List<DISBSSplitMapping>();
            this.DISBSSplitMappingItem_CreatedByUserID = new List<DISBSSplitMappingItem>();
            this.DISBSSplitMappingItem_ModifiedByUserID = new List<DISBSSplitMappingItem>();
            this.DTCHistory_CreatedByUserID = new List<DTCHistory>();
            this.DTCHistory_ModifiedByUserID = new List<DTCHistory>();
            this.DTCItem_CreatedByUserID = new List<DTCItem>();
            this.DTCItem_ModifiedByUserID = new List<DTCItem>();
            this.DTCMapping_CreatedByUserID = new List<DTCMapping>();
            this.DTCMapping_ModifiedByUserID = new List<DTCMapping>();
            this.DTCOpeningBalance_CreatedByUserID = new List<DTCOpeningBalance>();
            this.DTCOpeningBalance_ModifiedByUserID = new List<DTCOpeningBalance>();
            this.DTFCA_CreatedByUserID = new List<DTFCA>();
            this.DTFCA_ModifiedByUserID = new List<DTFCA>();
            this.ERHeader_CreatedByUserID = new List<ERHeader>();
            this.ERHeader_ModifiedByUserID = new List<ERHeader>();
            this.ERItem_CreatedByUserID = new List<ERItem>();
            this.ERItem_ModifiedByUserID = new List<ERItem>();
            this.ExcelMeta_CreatedByUserID = new List<ExcelMeta>();
            this.ExcelMeta_ModifiedByUserID = new List<ExcelMeta>();
            this.FixedRebate_CreatedByUserID = new List<FixedRebate>();
            this.FixedRebate_ModifiedByUserID = new List<FixedRebate>();
            this.GLRHeader_CreatedByUserID = new List<GLRHeader>();
            this.GLRHeader_ModifiedByUserID = new List<GLRHeader>();
            this.GLRItem_CreatedByUserID = new List<GLRItem>();
            this.GLRItem_ModifiedByUserID = new List<GLRItem>();
            this.GLRJournal_CreatedByUserID = new List<GLRJournal>();
            this.GLRJournal_ModifiedByUserID = new List<GLRJournal>();
            this.GLRMapping_CreatedByUserID = new List<GLRMapping>();
            this.GLRMapping_ModifiedByUserID = new List<GLRMapping>();
            this.Group_CreatedByUserID = new List<Group>();
            this.Group_ModifiedByUserID = new List<Group>();
            this.GroupCompanyOrder_CreatedByUserID = new List<GroupCompanyOrder>();
            this.GroupCompanyOrder_ModifiedByUserID = new List<GroupCompanyOrder>();
            this.IncomeCategory_CreatedByUserID = new List<IncomeCategory>();
            this.IncomeCategory_ModifiedByUserID = new List<IncomeCategory>();
            this.ITLHeader_CreatedByUserID = new List<ITLHeader>();
            this.ITLHeader_ModifiedByUserID = new List<ITLHeader>();
            this.ITLItem_CreatedByUserID = new List<ITLItem>();
            this.ITLItem_ModifiedByUserID = new List<ITLItem>();
            this.ITLOBHeader_CreatedByUserID = new List<ITLOBHeader>();
            this.ITLOBHeader_ModifiedByUserID = new List<ITLOBHeader>();
            this.ITLOBItem_CreatedByUserID = new List<ITLOBItem>();
            this.ITLOBItem_ModifiedByUserID = new List<ITLOBItem>();
            this.JournalTemplate_CreatedByUserID = new List<JournalTemplate>();
            this.JournalTemplate_ModifiedByUserID = new List<JournalTemplate>();
            this.Lock_CreatedByUserID = new List<Lock>();
            this.Lock_ModifiedByUserID = new List<Lock>();
            this.LoginRef_CreatedByUserID = new List<LoginRef>();
            this.LoginRef_ModifiedByUserID = new List<LoginRef>();
            this.LoginRef_UserID = new List<LoginRef>();
            this.MergedReport_CreatedByUserID = new List<MergedReport>();
            this.MergedReport_ModifiedByUserID = new List<MergedReport>();
            this.MergedReportClassifier_CreatedByUserID = new List<MergedReportClassifier>();
            this.MergedReportClassifier_ModifiedByUserID = new List<MergedReportClassifier>();
            this.MineType_CreatedByUserID = new List<MineType>();
            this.MineType_ModifiedByUserID = new List<MineType>();
            this.Organisation_CreatedByUserID = new List<Organisation>();
            this.Organisation_ModifiedByUserID = new List<Organisation>();
            this.ProvCTCItem_CreatedByUserID = new List<ProvCTCItem>();
            this.ProvCTCItem_ModifiedByUserID = new List<ProvCTCItem>();
            this.ProvCTCLineMode_CreatedByUserID = new List<ProvCTCLineMode>();
            this.ProvCTCLineMode_ModifiedByUserID = new List<ProvCTCLineMode>();
            this.ProvEstimationType_CreatedByUserID = new List<ProvEstimationType>();
            this.ProvEstimationType_ModifiedByUserID = new List<ProvEstimationType>();
            this.ProvHeader_CreatedByUserID = new List<ProvHeader>();
            this.ProvHeader_ModifiedByUserID = new List<ProvHeader>();
            this.ProvHeaderCol_CreatedByUserID = new List<ProvHeaderCol>();
            this.ProvHeaderCol_ModifiedByUserID = new List<ProvHeaderCol>();
            this.ProvHeaderColValue_CreatedByUserID = new List<ProvHeaderColValue>();
            this.ProvHeaderColValue_ModifiedByUserID = new List<ProvHeaderColValue>();
            this.ProvHeaderValue_CreatedByUserID = new List<ProvHeaderValue>();
            this.ProvHeaderValue_ModifiedByUserID = new List<ProvHeaderValue>();
            this.ProvRTCGlobalValue_CreatedByUserID = new List<ProvRTCGlobalValue>();
            this.ProvRTCGlobalValue_ModifiedByUserID = new List<ProvRTCGlobalValue>();
            this.ProvRTCItem_CreatedByUserID = new List<ProvRTCItem>();
            this.ProvRTCItem_ModifiedByUserID = new List<ProvRTCItem>();
            this.ProvRTCLineMode_CreatedByUserID = new List<ProvRTCLineMode>();
            this.ProvRTCLineMode_ModifiedByUserID = new List<ProvRTCLineMode>();
            this.ProvTaxPeriod_CreatedByUserID = new List<ProvTaxPeriod>();
            this.ProvTaxPeriod_ModifiedByUserID = new List<ProvTaxPeriod>();
            this.ProvTaxYear_CreatedByUserID = new List<ProvTaxYear>();
            this.ProvTaxYear_ModifiedByUserID = new List<ProvTaxYear>();
            this.ReferenceType_CreatedByUserID = new List<ReferenceType>();
            this.ReferenceType_ModifiedByUserID = new List<ReferenceType>();
            this.RTCHeader_CreatedByUserID = new List<RTCHeader>();
            this.RTCHeader_ModifiedByUserID = new List<RTCHeader>();
            this.RTCItem_CreatedByUserID = new List<RTCItem>();
            this.RTCItem_ModifiedByUserID = new List<RTCItem>();
            this.RTLHeader_CreatedByUserID = new List<RTLHeader>();
            this.RTLHeader_ModifiedByUserID = new List<RTLHeader>();
            this.RTLItem_CreatedByUserID = new List<RTLItem>();
            this.RTLItem_ModifiedByUserID = new List<RTLItem>();
            this.RTLOBHeader_CreatedByUserID = new List<RTLOBHeader>();
            this.RTLOBHeader_ModifiedByUserID = new List<RTLOBHeader>();
            this.RTLOBItem_CreatedByUserID = new List<RTLOBItem>();
            this.RTLOBItem_ModifiedByUserID = new List<RTLOBItem>();
            this.TaskArchive_CreatedByUserID = new List<TaskArchive>();
            this.TaskArchive_ModifiedByUserID = new List<TaskArchive>();
            this.TaskArchive_UserID = new List<TaskArchive>();
            this.TaskHeader_CreatedByUserID = new List<TaskHeader>();
            this.TaskHeader_ModifiedByUserID = new List<TaskHeader>();
            this.TaskHeader_RecipientID = new List<TaskHeader>();
            this.TaskHeader_SenderID = new List<TaskHeader>();
            this.TaskMessage_CreatedByUserID = new List<TaskMessage>();
            this.TaskMessage_ModifiedByUserID = new List<TaskMessage>();
            this.TaskMessage_RecipientID = new List<TaskMessage>();
            this.TaskMessageAttachment_CreatedByUserID = new List<TaskMessageAttachment>();
            this.TaskMessageAttachment_ModifiedByUserID = new List<TaskMessageAttachment>();
            this.TaxJournalHeader_CreatedByUserID = new List<TaxJournalHeader>();
            this.TaxJournalHeader_ModifiedByUserID = new List<TaxJournalHeader>();
            this.TaxJournalItem_CreatedByUserID = new List<TaxJournalItem>();
            this.TaxJournalItem_ModifiedByUserID = new List<TaxJournalItem>();
            this.TaxPeriod_CreatedByUserID = new List<TaxPeriod>();
            this.TaxPeriod_ModifiedByUserID = new List<TaxPeriod>();
            this.TaxPeriodER_CreatedByUserID = new List<TaxPeriodER>();
            this.TaxPeriodER_ModifiedByUserID = new List<TaxPeriodER>();
            this.TaxYear_CreatedByUserID = new List<TaxYear>();
            this.TaxYear_ModifiedByUserID = new List<TaxYear>();
            this.Template_CreatedByUserID = new List<Template>();
            this.Template_ModifiedByUserID = new List<Template>();
            this.TemplateGroup_CreatedByUserID = new List<TemplateGroup>();
            this.TemplateGroup_ModifiedByUserID = new List<TemplateGroup>();
            this.TemplateItem_CreatedByUserID = new List<TemplateItem>();
            this.TemplateItem_ModifiedByUserID = new List<TemplateItem>();
            this.TRComment_CreatedByUserID = new List<TRComment>();
            this.TRComment_ModifiedByUserID = new List<TRComment>();
            this.TRCTCItem_CreatedByUserID = new List<TRCTCItem>();
            this.TRCTCItem_ModifiedByUserID = new List<TRCTCItem>();
            this.TRDocument_CreatedByUserID = new List<TRDocument>();
            this.TRDocument_ModifiedByUserID = new List<TRDocument>();
            this.TRDocumentItem_CreatedByUserID = new List<TRDocumentItem>();
            this.TRDocumentItem_ModifiedByUserID = new List<TRDocumentItem>();
            this.TRDTCHistory_CreatedByUserID = new List<TRDTCHistory>();
            this.TRDTCHistory_ModifiedByUserID = new List<TRDTCHistory>();
            this.TRDTCItem_CreatedByUserID = new List<TRDTCItem>();
            this.TRDTCItem_ModifiedByUserID = new List<TRDTCItem>();
            this.TRDTCMapping_CreatedByUserID = new List<TRDTCMapping>();
            this.TRDTCMapping_ModifiedByUserID = new List<TRDTCMapping>();
            this.TRFixedRebate_CreatedByUserID = new List<TRFixedRebate>();
            this.TRFixedRebate_ModifiedByUserID = new List<TRFixedRebate>();
            this.TRJournalItem_CreatedByUserID = new List<TRJournalItem>();
            this.TRJournalItem_ModifiedByUserID = new List<TRJournalItem>();
            this.TRReviewComment_CreatedByUserID = new List<TRReviewComment>();
            this.TRReviewComment_ModifiedByUserID = new List<TRReviewComment>();
            this.TRReviewCommentItem_CreatedByUserID = new List<TRReviewCommentItem>();
            this.TRReviewCommentItem_ModifiedByUserID = new List<TRReviewCommentItem>();
            this.TRRTCHeader_CreatedByUserID = new List<TRRTCHeader>();
            this.TRRTCHeader_ModifiedByUserID = new List<TRRTCHeader>();
            this.TRRTCItem_CreatedByUserID = new List<TRRTCItem>();
            this.TRRTCItem_ModifiedByUserID = new List<TRRTCItem>();
            this.TRYear_CreatedByUserID = new List<TRYear>();
            this.TRYear_ModifiedByUserID = new List<TRYear>();
            // The two lists of User entities start empty like the rest. No link to the
            // User_CreatedByUserID or User_ModifiedByUserID references is set up here.
            this.User1 = new List<User>();
            this.User2 = new List<User>();
            this.UserGroup_CreatedByUserID = new List<UserGroup>();
            this.UserGroup_ModifiedByUserID = new List<UserGroup>();
            this.UserSetting_CreatedByUserID = new List<UserSetting>();
            this.UserSetting_ModifiedByUserID = new List<UserSetting>();
            this.UserSetting_UserID = new List<UserSetting>();
            this.UserUserGroup_CreatedByUserID = new List<UserUserGroup>();
            this.UserUserGroup_ModifiedByUserID = new List<UserUserGroup>();
            this.UserUserGroup_UserID = new List<UserUserGroup>();
            this.Workbook_CreatedByUserID = new List<Workbook>();
            this.Workbook_ModifiedByUserID = new List<Workbook>();
            this.WorksheetAttachment_CreatedByUserID = new List<WorksheetAttachment>();
            this.WorksheetAttachment_ModifiedByUserID = new List<WorksheetAttachment>();
            this.WorksheetMapping_CreatedByUserID = new List<WorksheetMapping>();
            // This is the last assignment. A collection property added to the class without a
            // matching line here would start as null, unlike all the others.
            this.WorksheetMapping_ModifiedByUserID = new List<WorksheetMapping>();
        }
    }
}
