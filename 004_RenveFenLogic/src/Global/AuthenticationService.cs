/*
 * Manages a user's links to external sign-in providers and which providers the system accepts.
 * Each user has at most one UserExternalAuthentication row per provider. The row's
 * AuthenticationKey is null until the user completes a sign-in, and its
 * AlternativeAuthenticationKey is a pre-assigned identifier used to match that first sign-in.
 * SupportedAuthentication rows, keyed by the provider enum value, hold each provider's Active
 * flag. Before a provider is deactivated, the code checks that some user administrator can still
 * log in. Every method takes the caller's database context, wraps its body in Aop entry and exit
 * logging, and rethrows any exception after logging it.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.DirectoryServices;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data.DTO;
using RenveFen.Data.Enumerations;
using RenveFen.Data.Extensions;
using RenveFen.Framework;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Extensions;
using RenveFen.Logic.Exceptions;
using RenveFen.Tracer.Serilog.Adapters;
using SupportedAuthentication = RenveFen.Data.DTO.SupportedAuthentication;
using UserExternalAuthentication = RenveFen.Framework.Model.Entities.UserExternalAuthentication;

namespace RenveFen.Logic.Global
{
    /// <summary>
    /// Holds no instance state, so the shared Instance and any other instance behave the same; all
    /// data comes from the IRenveFenDbContext passed to each call.
    /// </summary>
    public class AuthenticationService : IAuthenticationService
    {
        /// <summary>
        /// Lazy&lt;T&gt; with the default constructor is thread-safe, so concurrent first calls to
        /// Instance still build exactly one object.
        /// </summary>
        private static readonly Lazy<AuthenticationService> lazy =
            new Lazy<AuthenticationService>(() => new AuthenticationService());

        /// <summary>
        /// Returns the lazily created shared instance, logging the access and any exception raised
        /// while creating it.
        /// </summary>
        public static AuthenticationService Instance
        {
            get
            {
                Aop.LogEnter();
                try
                {
                    var rv = lazy.Value;
                    Aop.LogLeave(returnValue: rv);
                    return rv;
                }
                catch (Exception exception)
                {
                    Aop.LogLeave(exception: exception);
                    throw;
                }
            }
        }

        /// <summary>
        /// Every value of AuthenticationProviders, built once when the type is initialised;
        /// GetUnAllowedAuthenticationProvidersForUser hands this list out as is.
        /// </summary>
        private static List<AuthenticationProviders> _allAuthProviders =
            Enum.GetValues(typeof(AuthenticationProviders)).Cast<AuthenticationProviders>().ToList();

        /// <summary>
        /// Pre-assigns or completes a user's link to one provider and returns whether
        /// SaveChangesAsync wrote any row. It throws if the provider is not active or if the
        /// existing row already has an AuthenticationKey. SingleOrDefault also throws if the user
        /// somehow has two rows for the provider.
        /// </summary>
        public async Task<bool> CreateOrAddUserExternalAuthenticationOnce(IRenveFenDbContext db, int userId, AuthenticationProviders authenticationProvider, string key, string alternativeAuthKey)
        {
            Aop.LogEnter(db, userId, authenticationProvider, key, alternativeAuthKey);
            try
            {
                // With no alternative key there is nothing to match a later sign-in against, so
                // the call does nothing and reports success without touching the database.
                if (string.IsNullOrWhiteSpace(alternativeAuthKey))
                {
                    Aop.LogLeave(returnValue: true);
                    return true;
                }

                // check if the authentication provider is allowed
                if (!await db.SupportedAuthentication.AnyAsync(x => (int)x.Id == (int)authenticationProvider && x.Active))
                    throw new Exception($"{authenticationProvider} is currently not an allowed authentication method");

                // check if the user already has an external authentication for this provider
                var oneExt = db.UserExternalAuthentication.SingleOrDefault(x => x.UserId == userId && (int)x.AuthenticationProvider == (int)authenticationProvider);
                // A non-null AuthenticationKey means the user has already signed in with this
                // provider, so the existing link is never overwritten.
                if (null != oneExt && null != oneExt.AuthenticationKey)
                    throw new UserAlreadyLinkedException(authenticationProvider);

                // A row with a null key is a pending pre-assignment: both keys are replaced and
                // saved here. Unlike the new-row branch, a blank key is stored as given rather
                // than turned into null.
                if (null != oneExt)
                {
                    oneExt.AuthenticationKey = key;
                    oneExt.AlternativeAuthenticationKey = alternativeAuthKey;
                    var rv = await db.SaveChangesAsync() > 0;
                    Aop.LogLeave(returnValue: rv);
                    return rv;
                }
                else
                {
                    // create the specific external authentication for the user
                    db.UserExternalAuthentication.Add(new UserExternalAuthentication
                    {
                        UserId = userId,
                        AuthenticationProvider = authenticationProvider,
                        AuthenticationKey = string.IsNullOrWhiteSpace(key) ? null : key,
                        AlternativeAuthenticationKey = alternativeAuthKey
                    });
                }
                // Saves the newly added row. A blank key is stored as null, so the row counts as
                // not yet linked everywhere else in this class.
                var rv2 = await db.SaveChangesAsync() > 0;
                Aop.LogLeave(returnValue: rv2);
                return rv2;
            }
            catch (Exception exception)
            {
                Aop.LogLeave(exception: exception);
                throw;
            }
        }

        /// <summary>
        /// Resolves a signing-in user to a UserId and returns -1 when nothing matches. It first
        /// looks for an exact provider key. It then tries the alternative key as given, then in the
        /// converted DOMAIN\account form. A match found through an alternative key then has its
        /// keys written, which links the account.
        /// </summary>
        public async Task<int> GetUserIdByExternalAuthentication(IRenveFenDbContext db, AuthenticationProviders authenticationProvider, string key, string alternativeKey)
        {
            Aop.LogEnter(db, authenticationProvider, key, alternativeKey);
            try
            {
                // A provider key that is already stored wins outright, and no keys are rewritten
                // in that case.
                var userId = (await db.UserExternalAuthentication.SingleOrDefaultAsync(
                        x => x.AuthenticationProvider == authenticationProvider && x.AuthenticationKey == key))?.UserId;
                if (!(userId is null))
                {
                    var rv1 = (int) userId;
                    Aop.LogLeave(returnValue: rv1);
                    return rv1;
                }

                // This runs as a synchronous query, unlike the first lookup. It matches a row that
                // was pre-assigned by an administrator through the alternative key.
                userId = db.UserExternalAuthentication.SingleOrDefault(
                        x => x.AuthenticationProvider == authenticationProvider &&
                             x.AlternativeAuthenticationKey == alternativeKey)?.UserId;

                // A value without a backslash is treated as a user principal name and converted to
                // DOMAIN\account, so a pre-assignment stored in that form still matches. The
                // lookup is skipped when the conversion yields an empty string.
                if (userId is null && !alternativeKey.Contains("\\"))
                {
                    var windows2000AccountName = GetWindows2000AccountName(alternativeKey);
                    if (!string.IsNullOrWhiteSpace(windows2000AccountName))
                        userId = db.UserExternalAuthentication.SingleOrDefault(
                                x => x.AuthenticationProvider == authenticationProvider &&
                                     x.AlternativeAuthenticationKey == windows2000AccountName)
                            ?.UserId;
                }
                // Completes the link by storing both keys on the matched row.
                // UpdateUserAuthenticationKeysOnce throws if that row already has an
                // AuthenticationKey, and the exception propagates to the caller.
                if (!(userId is null))
                {
                    UpdateUserAuthenticationKeysOnce(db, (int) userId, authenticationProvider, key, alternativeKey);
                }

                // -1 is the "no user" value for callers.
                var rv = userId ?? -1;
                Aop.LogLeave(returnValue: rv);
                return rv;
            }
            catch (Exception exception)
            {
                Aop.LogLeave(exception: exception);
                throw;
            }
        }

        /// <summary>
        /// Converts a user principal name to DOMAIN\sAMAccountName by querying the directory of the
        /// machine's DNS domain. It returns an empty string when that domain is unknown, when no
        /// user matches, or on any exception.
        /// </summary>
        private string GetWindows2000AccountName(string userPrincipalName)
        {
            Aop.LogEnter(userPrincipalName);
            try
            {
                string rv;
                try
                {
                    rv = string.Empty;
                    // USERDNSDOMAIN is set only for sessions on a domain-joined Windows machine;
                    // without it no directory lookup is attempted.
                    var str = Environment.GetEnvironmentVariable("USERDNSDOMAIN");
                    if (!string.IsNullOrWhiteSpace(str))
                    {
                        // Escapes the characters that are special in LDAP search filters
                        // (backslash first, so the escapes it adds are not escaped again). Input
                        // containing parentheses or asterisks therefore cannot change the filter's
                        // structure. A null name becomes an empty string.
                        var escapedPrincipalName = (userPrincipalName ?? string.Empty)
                            .Replace("\\", "\\5c").Replace("*", "\\2a").Replace("(", "\\28")
                            .Replace(")", "\\29").Replace("\0", "\\00");
                        // Both the entry and the searcher hold directory resources, so both are
                        // disposed by the using blocks even when FindOne throws.
                        using (var root = new DirectoryEntry("LDAP://" + str))
                        {
                            using (var searcher = new DirectorySearcher(root))
                            {
                                searcher.Filter = "(&(objectClass=user)(objectCategory=person)(userPrincipalName=" +
                                                  escapedPrincipalName + "))";
                                searcher.PropertiesToLoad.Add("sAMAccountName");
                                var sr = searcher.FindOne();
                                if (sr != null && sr.Properties.Contains("sAMAccountName"))
                                {
                                    rv = string.Format("{0}\\{1}", str.Split('.')[0], sr.Properties["sAMAccountName"][0]);
                                }
                            }
                        }
                    }
                }
                catch
                {
                    // Any directory or network failure is swallowed, so callers just see "no
                    // conversion" and fall back to returning -1.
                    rv = string.Empty;
                }
                Aop.LogLeave(returnValue: rv);
                return rv;
            }
            catch (Exception exception)
            {
                Aop.LogLeave(exception: exception);
                throw;
            }
        }

        /// <summary>
        /// Completes a pending link. It finds the user's row for the provider whose
        /// AuthenticationKey is still null, stores both keys, and saves synchronously. It throws
        /// when no such pending row exists, which includes the case where the provider is already
        /// linked.
        /// </summary>
        public bool UpdateUserAuthenticationKeysOnce(IRenveFenDbContext db, int userId,
            AuthenticationProviders authenticationProvider, string key, string alternativeKey)
        {
            Aop.LogEnter(db, userId, authenticationProvider, key, alternativeKey);
            try
            {
                // The filter on a null AuthenticationKey means that an already linked row is never
                // overwritten by this method.
                var existingUserAuth = db.UserExternalAuthentication.SingleOrDefault(x =>
                    x.UserId == userId && (int) x.AuthenticationProvider == (int) authenticationProvider &&
                    x.AuthenticationKey == null);
                if (existingUserAuth == null)
                    throw new Exception($"User already has {authenticationProvider} linked");
                existingUserAuth.AuthenticationKey = key;
                existingUserAuth.AlternativeAuthenticationKey = alternativeKey;
                var rv = db.SaveChanges() > 0;
                Aop.LogLeave(returnValue: rv);
                return rv;
            }
            catch (Exception exception)
            {
                Aop.LogLeave(exception: exception);
                throw;
            }
        }

        /// <summary>
        /// Applies an administrator's list of pre-assigned alternative keys for one user, one
        /// provider per entry. A missing row is created through
        /// CreateOrAddUserExternalAuthenticationOnce. A blank key deletes the existing row, even
        /// when that row is already linked. Otherwise the alternative key is updated only while the
        /// row is still unlinked.
        /// </summary>
        public async Task<bool> SetUserAlternativeAuthenticationKeys(IRenveFenDbContext db,
            UserAlternativeAuthenticationKeys alternativeKeysForUser)
        {
            Aop.LogEnter(db, alternativeKeysForUser);
            try
            {
                // Entries for inactive providers make CreateOrAddUserExternalAuthenticationOnce
                // throw, which aborts the rest of the loop.
                foreach (var alternativeAuthenticationKey in alternativeKeysForUser.AlternativeAuthenticationKeys)
                {
                    var userExt = db.UserExternalAuthentication.SingleOrDefault(x =>
                        x.UserId == alternativeKeysForUser.UserId &&
                        (int) x.AuthenticationProvider == (int) alternativeAuthenticationKey.AuthenticationProvider);
                    // The create call saves at once, and because it uses the same context, that
                    // save also commits any removals or updates queued by earlier entries. The
                    // final save may then find nothing left and return false even though rows
                    // changed.
                    if (userExt is null)
                    {
                        // create new user ext
                        await CreateOrAddUserExternalAuthenticationOnce(db, alternativeKeysForUser.UserId,
                            alternativeAuthenticationKey.AuthenticationProvider, "",
                            alternativeAuthenticationKey.AlternativeKey);
                    }
                    else
                    {
                        // user is already linked, delete or update alternative
                        if (string.IsNullOrWhiteSpace(alternativeAuthenticationKey.AlternativeKey))
                            db.UserExternalAuthentication.Remove(userExt);
                        else
                        {
                            // update alternative, but only if user has not assigned themselves already
                            if (userExt.AuthenticationKey is null)
                                userExt.AlternativeAuthenticationKey = alternativeAuthenticationKey.AlternativeKey;
                        }
                    }
                }

                              // Commits the removals and updates made by entries that did not go
                              // through the create call.
                              var rv = await db.SaveChangesAsync() > 0;
                Aop.LogLeave(returnValue: rv);
                return rv;
            }
            catch (Exception exception)
            {
                Aop.LogLeave(exception: exception);
                throw;
            }
        }
        /// <summary>
        /// Maps each of the user's provider rows to a status keyed by provider. AccountLinked is
        /// true only when an AuthenticationKey is present. Dictionary.Add throws if the user has
        /// two rows for the same provider.
        /// </summary>
        public Dictionary<AuthenticationProviders, UserAuthenticationStatus> GetUserAuthenticationStatuses(IRenveFenDbContext db, int userId)
        {
            Aop.LogEnter(db, userId);
            try
            {
                var rv = new Dictionary<AuthenticationProviders, UserAuthenticationStatus>();
                var userExtAuth = db.UserExternalAuthentication.Where(x => x.UserId == userId).ToList();
                foreach (var userExt in userExtAuth)
                {
                    // Providers the user has no row for are simply absent from the dictionary, and
                    // are not listed as unlinked.
                    rv.Add(userExt.AuthenticationProvider, new UserAuthenticationStatus
                    {
                        AuthenticationProvider = userExt.AuthenticationProvider,
                        AlternativeAuthenticationKey = userExt.AlternativeAuthenticationKey,
                        AccountLinked = !string.IsNullOrWhiteSpace(userExt.AuthenticationKey)
                    });
                }

                Aop.LogLeave(returnValue: rv);
                return rv;
            }
            catch (Exception exception)
            {
                Aop.LogLeave(exception: exception);
                throw;
            }
        }
        
        /// <summary>
        /// Returns one status per UserExternalAuthentication row for all users, using the same
        /// linked rule as GetUserAuthenticationStatuses and also carrying the UserId.
        /// </summary>
        public async Task<List<UserAuthenticationStatus>> GetAllUserAuthenticationStatuses(IRenveFenDbContext db)
        {
            Aop.LogEnter(db);
            try
            {
                var rv = new List<UserAuthenticationStatus>();
                // A null DbSet, as a test context might supply, yields an empty result instead of
                // an exception.
                var userExtAuth = (null == db.UserExternalAuthentication)
                    ? new List<UserExternalAuthentication>() 
                    : await db.UserExternalAuthentication.ToListAsync();
                foreach (var userExt in userExtAuth)
                {
                    rv.Add(new UserAuthenticationStatus
                    {
                        UserId = userExt.UserId,
                        AuthenticationProvider = userExt.AuthenticationProvider,
                        AlternativeAuthenticationKey = userExt.AlternativeAuthenticationKey,
                        AccountLinked = !string.IsNullOrWhiteSpace(userExt.AuthenticationKey)
                    });
                }

                Aop.LogLeave(returnValue: rv);
                return rv;
            }
            catch (Exception exception)
            {
                Aop.LogLeave(exception: exception);
                throw;
            }
        }

        /// <summary>
        /// Deletes the user's row for the provider only when its stored AuthenticationKey equals
        /// the given key. A pending row can therefore be targeted by passing a null key.
        /// </summary>
        public bool RemoveUserExternalAuthentication(IRenveFenDbContext db, int userId,
            AuthenticationProviders authenticationProvider,
            string key)
        {
            Aop.LogEnter(db, userId, authenticationProvider, key);
            try
            {
                var userExt = db.UserExternalAuthentication.SingleOrDefault(x =>
                    x.UserId == userId && (int) x.AuthenticationProvider == (int) authenticationProvider &&
                    x.AuthenticationKey == key);
                // With no matching row nothing is queued, and the save below normally returns
                // false.
                if (userExt != null)
                    db.UserExternalAuthentication.Remove(userExt);
                // SaveChanges also commits anything else pending in the caller's context, which
                // can make the result true even when no row matched.
                var rv = db.SaveChanges() > 0;
                Aop.LogLeave(returnValue: rv);
                return rv;
            }
            catch (Exception exception)
            {
                Aop.LogLeave(exception: exception);
                throw;
            }
        }

        /// <summary>
        /// Maps the DTO to its entity and inserts it. The result says whether the insert was
        /// written.
        /// </summary>
        public bool CreateSupportedAuthentication(IRenveFenDbContext db, SupportedAuthentication supportedAuthentication)
        {
            Aop.LogEnter(db, supportedAuthentication);
            try
            {
                db.SupportedAuthentication.Add(supportedAuthentication.MapToDBObj());
                var rv = db.SaveChanges() > 0;
                Aop.LogLeave(returnValue: rv);
                return rv;
            }
            catch (Exception exception)
            {
                Aop.LogLeave(exception: exception);
                throw;
            }
        }

        /// <summary>
        /// Loads every SupportedAuthentication row, active or not, and maps the whole list to DTOs.
        /// </summary>
        public List<SupportedAuthentication> GetAllSupportedAuthentication(IRenveFenDbContext db)
        {
            Aop.LogEnter(db);
            try
            {
                var rv = db.SupportedAuthentication.ToList().MapToDto();
                Aop.LogLeave(returnValue: rv);
                return rv;
            }
            catch (Exception exception)
            {
                Aop.LogLeave(exception: exception);
                throw;
            }
        }

        // GetSupportedAuthenticationByAuthenticationProvider
        public SupportedAuthentication GetSupportedAuthenticationByAuthenticationProvider(IRenveFenDbContext db,
            AuthenticationProviders authenticationProvider)
        {
            Aop.LogEnter(db, authenticationProvider);
            try
            {
                // The SupportedAuthentication Id is the provider enum value itself, so the lookup
                // compares the two as integers.
                var rv = db.SupportedAuthentication.SingleOrDefault(x => (int)x.Id == (int)authenticationProvider).MapToDto();
                Aop.LogLeave(returnValue: rv);
                return rv;
            }
            catch (Exception exception)
            {
                Aop.LogLeave(exception: exception);
                throw;
            }
        }

        /// <summary>
        /// Returns the providers whose SupportedAuthentication row is active. Several other methods
        /// here use this as the set of providers that anyone can log in with.
        /// </summary>
        public async Task<List<AuthenticationProviders>> GetActiveAuthenticationProviders(IRenveFenDbContext db)
        {
            Aop.LogEnter(db);
            try
            {
                // Id is already typed as AuthenticationProviders, so no conversion is needed to
                // build the result list.
                var rv = await db.SupportedAuthentication.Where(x => x.Active).Select(x => x.Id).ToListAsync();
                Aop.LogLeave(returnValue: rv);
                return rv;
            }
            catch (Exception exception)
            {
                Aop.LogLeave(exception: exception);
                throw;
            }
        }

        /// <summary>
        /// Returns the DTO for one provider, and only if that provider exists and is active.
        /// </summary>
        public async Task<SupportedAuthentication> GetActiveAuthenticationProvider(IRenveFenDbContext db,
            AuthenticationProviders authenticationProvider)
        {
            Aop.LogEnter(db, authenticationProvider);
            try
            {
                // The null-coalescing throw turns "missing or inactive" into an exception before
                // MapToDto, so callers never receive null.
                var rv = (await db.SupportedAuthentication.SingleOrDefaultAsync(x => x.Active && (int)x.Id == (int)authenticationProvider)
                          ?? throw new Exception($"No active Authentication Provider found for: {authenticationProvider}")).MapToDto();
                Aop.LogLeave(returnValue: rv);
                return rv;
            }
            catch (Exception exception)
            {
                Aop.LogLeave(exception: exception);
                throw;
            }
        }

        /// <summary>
        /// Returns the Ids of all configured providers, whether active or not.
        /// </summary>
        public async Task<List<AuthenticationProviders>> GetAllAuthenticationProvider(IRenveFenDbContext db)
        {
            Aop.LogEnter(db);
            try
            {
                var list = await db.SupportedAuthentication.ToListAsync();
                // An empty table is reported as an error rather than returned as an empty list.
                if(list.Count == 0 )
                    throw new Exception("No Supported Authentiucation Provider found");
                
                var rv = list.Select(x => x.Id).ToList();
                Aop.LogLeave(returnValue: rv);
                return rv;
            }
            catch (Exception exception)
            {
                Aop.LogLeave(exception: exception);
                throw;
            }
        }

        /// <summary>
        /// Lists the providers that a user's AllowedAuthentication flags do not permit. For
        /// example, flags holding only Microsoft give [RenveFen].
        /// </summary>
        public async Task<List<AuthenticationProviders>> GetUnAllowedAuthenticationProvidersForUser(IRenveFenDbContext db,
            int userId)
        {
            Aop.LogEnter(db, userId);
            try
            {
                var user = await db.User.SingleOrDefaultAsync(x => x.UserID == userId);
                // An unknown user, or one with no flags set, is barred from every provider.
                if (null == user || (int) user.AllowedAuthentication == 0)
                {
                    // This is the shared static list itself, not a copy, so a caller that modifies
                    // it changes the result of later calls.
                    var rv1 = _allAuthProviders;
                    Aop.LogLeave(returnValue: rv1);
                    return rv1;
                }
                var list = new List<AuthenticationProviders>();
                // The flag names and the provider names differ: the Renvefen flag guards the
                // RenveFen provider, and the Microsoft flag guards EntraID.
                if (!user.AllowedAuthentication.HasFlag(AuthenticationProviderFlags.Renvefen))
                    list.Add(AuthenticationProviders.RenveFen);
                // no Google provider in RenveFen.Data.Enumerations (002): restore when it has one
                // if (!user.AllowedAuthentication.HasFlag(AuthenticationProviderFlags.Google))
                //     list.Add(AuthenticationProviders.Google);
                if (!user.AllowedAuthentication.HasFlag(AuthenticationProviderFlags.Microsoft))
                    list.Add(AuthenticationProviders.EntraID);
                var rv2 = list;
                Aop.LogLeave(returnValue: rv2);
                return rv2;
            }
            catch (Exception exception)
            {
                Aop.LogLeave(exception: exception);
                throw;
            }
        }

        /// <summary>
        /// Pairs every configured provider with its Active flag and throws when none are
        /// configured.
        /// </summary>
        public async Task<List<AuthenticationProviderActiveStatus>> GetAllAuthenticationProvidersAndActiveStatus(IRenveFenDbContext db)
        {
            Aop.LogEnter(db);
            try
            {
                var list = await db.SupportedAuthentication.ToListAsync();
                if(list.Count == 0)
                    throw new Exception("No Supported Authentiucation Provider found");
                
                var rv = list.Select(x => new AuthenticationProviderActiveStatus{AuthenticationProvider = x.Id, Active = x.Active}).ToList();
                Aop.LogLeave(returnValue: rv);
                return rv;
            }
            catch (Exception exception)
            {
                Aop.LogLeave(exception: exception);
                throw;
            }
        }

        /// <summary>
        /// Sets Active on the listed providers. It returns false when nothing changed, for example
        /// when all of them were already active or none of them exist.
        /// </summary>
        public async Task<bool> ActivateAuthenticationProviders(IRenveFenDbContext db,
            List<AuthenticationProviders> authenticationProviders)
        {
            Aop.LogEnter(db, authenticationProviders);
            try
            {
                // Only inactive rows are loaded, and the list Contains is translated by Entity
                // Framework into a SQL IN filter. Unknown providers in the input are therefore
                // ignored silently.
                var list = await db.SupportedAuthentication
                    .Where(x => authenticationProviders.Contains(x.Id) && !x.Active).ToListAsync();
                list.ForEach(x =>
                {
                    x.Active = true;
                });
                var rv = await db.SaveChangesAsync() > 0;
                Aop.LogLeave(returnValue: rv);
                return rv;
            }
            catch (Exception exception)
            {
                Aop.LogLeave(exception: exception);
                throw;
            }
        }

        /// <summary>
        /// Activates a single provider by wrapping it in a one-element list for
        /// ActivateAuthenticationProviders.
        /// </summary>
        public async Task<bool> ActivateAuthenticationProvider(IRenveFenDbContext db,
            AuthenticationProviders authenticationProvider)
        {
            Aop.LogEnter(db, authenticationProvider);
            try
            {
                var rv = await this.ActivateAuthenticationProviders(db, new List<AuthenticationProviders> {authenticationProvider});
                Aop.LogLeave(returnValue: rv);
                return rv;
            }
            catch (Exception exception)
            {
                Aop.LogLeave(exception: exception);
                throw;
            }
        }

        /// <summary>
        /// Decides whether a user's provider flags and roles may be saved without locking out every
        /// user administrator. It is true when either condition holds. The first is that the edited
        /// user will itself be a User Administrator, with a RenveFen User or CarbonX User role,
        /// whose new flags include an active provider. The second is that another qualifying
        /// administrator already has an active provider allowed.
        /// </summary>
        public async Task<bool> CanUserAuthFlagBeChanged(IRenveFenDbContext db,
            UserAuthenticationFlagsAndRoles userAuthenticationFlagsAndRoles)
        {
            Aop.LogEnter(db, userAuthenticationFlagsAndRoles);
            try
            {
                // These are the administrators who also hold a RenveFen or CarbonX user role and
                // are not Super Administrators. See GetUserIdsOfUserAdminsExcludingSuperAdmin.
                var userAdminUserIds = this.GetUserIdsOfUserAdminsExcludingSuperAdmin(db);

                var activeProviders = await this.GetActiveAuthenticationProviders(db);
                var allActiveAuthProviderFlag = activeProviders.ToFlag();

                // A nonzero bitwise AND means at least one allowed provider is also active. The
                // second condition excludes the edited user, because that user's stored flags are
                // about to be replaced.
                var rv = (
                                userAuthenticationFlagsAndRoles.NewUserRoles.Any(x => x == "User Administrator") &&
                                (userAuthenticationFlagsAndRoles.NewUserRoles.Any(x => x == "RenveFen User") ||
                                 userAuthenticationFlagsAndRoles.NewUserRoles.Any(x => x == "CarbonX User")) &&
                                ((userAuthenticationFlagsAndRoles.NewAuthenticationProviderFlags &
                                  allActiveAuthProviderFlag) != 0)
                            )
                            ||
                            db.User.Any(x =>
                                x.UserID != userAuthenticationFlagsAndRoles.UserId && userAdminUserIds.Contains(x.UserID) &&
                                ((x.AllowedAuthentication & allActiveAuthProviderFlag) != 0))
                    ;
                Aop.LogLeave(returnValue: rv);
                return rv;
            }
            catch (Exception exception)
            {
                Aop.LogLeave(exception: exception);
                throw;
            }
        }

        /// <summary>
        /// Returns the UserIDs of users who hold User Administrator and also RenveFen User or
        /// CarbonX User, excluding anyone with Super Administrator. The role lookups yield user
        /// names, which are resolved to IDs at the end.
        /// </summary>
        private List<int> GetUserIdsOfUserAdminsExcludingSuperAdmin(IRenveFenDbContext db)
        {
            Aop.LogEnter(db);
            try
            {
                // Each role query is materialised to a list so that the set operations below run
                // in memory.
                var userAdminUserNames = DatabaseSelector.GetUserWithRole(db, "User Administrator").ToList();
                var renveFenUsers = DatabaseSelector.GetUserWithRole(db, "RenveFen User").ToList();
                var carbonXUsers = DatabaseSelector.GetUserWithRole(db, "CarbonX User").ToList();
                var userAdminsExcludingSuperAdmin = DatabaseSelector.GetUserWithRole(db, "Super Administrator").ToList();
                // The list named userAdminsExcludingSuperAdmin holds the Super Administrator names
                // and is subtracted here. For example, admins {a,b,c}, RenveFen users {a,b},
                // CarbonX users {c} and super administrators {b} give {a,c} after the Intersect
                // below.
                var renveFenOrCarbonXUserExcludingSuperAdmins =
                    renveFenUsers.Union(carbonXUsers).Except(userAdminsExcludingSuperAdmin).ToList();

                userAdminUserNames =
                    userAdminUserNames.Intersect(renveFenOrCarbonXUserExcludingSuperAdmins).ToList();

                // Contains on the in-memory name list becomes a SQL IN filter on UserName.
                var rv = db.User
                    .Where(x => userAdminUserNames.Contains(x.UserName))
                    .Select(x => x.UserID)
                    .ToList();
                Aop.LogLeave(returnValue: rv);
                return rv;
            }
            catch (Exception exception)
            {
                Aop.LogLeave(exception: exception);
                throw;
            }
        }

        /// <summary>
        /// Deactivates the listed providers after two guards. First, at least one provider must
        /// stay active. Second, some qualifying user administrator must still be able to log in.
        /// Either guard throws before anything changes. The result says whether any row was
        /// written.
        /// </summary>
        public async Task<bool> DeactivateAuthenticationProviders(IRenveFenDbContext db,
            List<AuthenticationProviders> authenticationProvidersToDeactivate)
        {
            Aop.LogEnter(db, authenticationProvidersToDeactivate);
            try
            {
                var activePackageProviders = await this.GetActiveAuthenticationProviders(db);

                // Providers in the input that are not currently active have no effect on what
                // remains.
                var activeProvidersRemainingAfterDeactivation =
                    activePackageProviders.Except(authenticationProvidersToDeactivate).ToList();

                // The flag form of the remaining providers is compared with users'
                // AllowedAuthentication bits below.
                var activeProvidersFlagsRemaining = activeProvidersRemainingAfterDeactivation.ToFlag();

                // prevent deactivating of Auth Providers if there is nothing remaining to log in with
                if (activeProvidersRemainingAfterDeactivation.Count == 0)
                    throw new Exception(
                        $"Unable to deactivate all Authentication Providers as no User Admin will be able to log in");

                // Administrators without a user role and Super Administrators do not count towards
                // the lockout guard.
                var userAdminUserIds = this.GetUserIdsOfUserAdminsExcludingSuperAdmin(db);

                // prevent deactivating of Auth Providers unless a user admin will still be able to log in
                var onlyRenveFenRemaining = activeProvidersRemainingAfterDeactivation.Count == 1 &&
                                           activeProvidersRemainingAfterDeactivation[0] == AuthenticationProviders.RenveFen;
                // An administrator still counts if they have a linked row for a provider that
                // remains. When only RenveFen remains, any linked row of theirs is enough. They
                // also count if their allowed flags include a provider that remains. For example,
                // with [RenveFen, EntraID] active, deactivating EntraID leaves only RenveFen.
                if (!(db.UserExternalAuthentication.Any(x =>
                          x.AuthenticationKey != null &&
                          userAdminUserIds.Contains(x.UserId) &&
                          (
                              activeProvidersRemainingAfterDeactivation.Contains(x.AuthenticationProvider) ||
                              onlyRenveFenRemaining
                          ))
                      ||
                      db.User.Any(x =>
                          userAdminUserIds.Contains(x.UserID) && ((x.AllowedAuthentication & activeProvidersFlagsRemaining) != 0))))
                        throw new Exception(
                            $"Unable to deactivate {String.Join(" and ", authenticationProvidersToDeactivate)} as no User Admin will be able to log in");

                // The lookup for each provider runs only after both guards pass. A provider with
                // no SupportedAuthentication row throws before the save, so none of the
                // deactivations in the call are committed.
                foreach (var authenticationProvider in authenticationProvidersToDeactivate)
                {
                    // The lookup compares the Id with the provider enum as integers, in the same
                    // way as the other SupportedAuthentication lookups.
                    var supportedAuthenticationEntry =
                        db.SupportedAuthentication.SingleOrDefault(x => (int) x.Id == (int) authenticationProvider) ??
                        throw new Exception(
                            $"{authenticationProvider} was not found in list of supported authentication providers");

                    // Rows that are already inactive are left untouched, so a call that only names
                    // inactive providers returns false.
                    if (supportedAuthenticationEntry.Active)
                        supportedAuthenticationEntry.Active = false;
                }

                // All deactivations are committed in one SaveChangesAsync call.
                var rv = await db.SaveChangesAsync() > 0;
                Aop.LogLeave(returnValue: rv);
                return rv;
            }
            catch (Exception exception)
            {
                Aop.LogLeave(exception: exception);
                throw;
            }
        }

        /// <summary>
        /// Deactivates a single provider through DeactivateAuthenticationProviders, so the same
        /// lockout guards apply.
        /// </summary>
        public async Task<bool> DeactivateAuthenticationProvider(IRenveFenDbContext db, AuthenticationProviders authenticationProvider)
        {
            Aop.LogEnter(db, authenticationProvider);
            try
            {
                var rv = await this.DeactivateAuthenticationProviders(db, new List<AuthenticationProviders> {authenticationProvider});
                Aop.LogLeave(returnValue: rv);
                return rv;
            }
            catch (Exception exception)
            {
                Aop.LogLeave(exception: exception);
                throw;
            }
        }

        /// <summary>
        /// Deletes the provider's SupportedAuthentication row, matched only by the Id of the mapped
        /// DTO. Other fields of the DTO are ignored, and a missing row gives a save with normally
        /// nothing to write.
        /// </summary>
        public bool RemoveSupportedAuthentication(IRenveFenDbContext db, SupportedAuthentication supportedAuthentication)
        {
            Aop.LogEnter(db, supportedAuthentication);
            try
            {
                // The DTO is mapped first so that its Id has the same type as the stored rows.
                var dbObj = supportedAuthentication.MapToDBObj();
                var supportedAuthenticationEntry =
                    db.SupportedAuthentication.SingleOrDefault(x => (int) x.Id == (int) dbObj.Id);
                if (supportedAuthenticationEntry != null)
                    db.SupportedAuthentication.Remove(supportedAuthenticationEntry);
                var rv = db.SaveChanges() > 0;
                Aop.LogLeave(returnValue: rv);
                return rv;
            }
            catch (Exception exception)
            {
                Aop.LogLeave(exception: exception);
                throw;
            }
        }

        /// <summary>
        /// Returns the providers that are both currently active and linked for the user. A linked
        /// provider is one whose row has a non-null AuthenticationKey. Pending pre-assignments and
        /// inactive providers are therefore left out.
        /// </summary>
        public async Task<List<AuthenticationProviders>> GetAllLinkedActiveAuthenticationProvidersForUser(IRenveFenDbContext db, int userId)
        {
            Aop.LogEnter(db, userId);
            try
            {
                var activeOptAuthProviders = await GetActiveAuthenticationProviders(db);
                var linkedOptAuthProvidersForUser = db
                    .UserExternalAuthentication
                    .Where(x => x.UserId == userId && x.AuthenticationKey!=null)
                    .Select(x => x.AuthenticationProvider)
                    .ToList();

                // Intersect also removes duplicates, and it keeps the order of the active-provider
                // list.
                var rv = activeOptAuthProviders.Intersect(linkedOptAuthProvidersForUser).ToList();
                
                Aop.LogLeave(returnValue: rv);
                return rv;
            }
            catch (Exception exception)
            {
                Aop.LogLeave(exception: exception);
                throw;
            }
        }
    }
}
