/*
 * Defines four count-limited licence features as static instances of a display-name enumeration.
 * Each instance pairs a licence key with two delegates over a database context: one returns how
 * many items are in use, and the other lists their names. The user features read membership users
 * who hold a product role and filter them by their other roles. The entity features hand off to
 * the context's own queries. GetFromLicence reads the matching limit from a licence, and
 * DoesRoleCountForLicence applies the same role rule to an in-memory role list.
 */
using Standard.Licensing;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using RenveFen.Tracer.Common.Interfaces;
using License = Standard.Licensing.License;
using static RenveFen.Framework.Model.DatabaseSelector;

namespace RenveFen.Logic.Licencing
{
    /// <summary>
    /// This enum describes the licenced features that have a count.
    /// </summary>
    public class LicencedFeatureBasedOnCount : EnumerationWithDisplayName
    {
        /// <summary>
        /// These are assigned once in the static constructor, which runs before any of them is
        /// first read.
        /// </summary>
        public static LicencedFeatureBasedOnCount RenveFenUsers;
        public static LicencedFeatureBasedOnCount CarbonXUsers;

        public static LicencedFeatureBasedOnCount RenveFenEntities;
        public static LicencedFeatureBasedOnCount CarbonXEntities;

        /// <summary>
        /// Both delegates take the context at call time, so every call runs its query again;
        /// nothing is cached.
        /// </summary>
        private readonly Func<IRenveFenDbContext, int> getCount;
        private readonly Func<IRenveFenDbContext, IEnumerable<string>> getCountInformation;

        /// <summary>
        /// This is the key looked up in the licence's product features. For the user features it
        /// differs from the display name ("RenveFen Users" against "RenveFen User").
        /// </summary>
        private readonly string productFeatureName;

        static ILogger logger = LogManagerAdapter.GetLogger(typeof(LicencedFeatureBasedOnCount));

        /// <summary>
        /// Both lists are lowered once here so they compare directly with LoweredRoleName values
        /// and with the lowered roles used below.
        /// </summary>
        private static readonly IReadOnlyCollection<string> NonLicenceCountRoles = new List<string> { "External Reviewer", "System Administrator", "Super Administrator", "User Administrator" }.Select(x => x.ToLowerInvariant()).ToList();
        private static readonly IReadOnlyCollection<string> LicenceCountRoles = new List<string> { "RenveFen User", "CarbonX User" }.Select(x => x.ToLowerInvariant()).ToList();

        /// <summary>
        /// The static field initializers, including logger and both role lists, run before this
        /// body. The constructor's trace call and the user delegates rely on them.
        /// </summary>
        static LicencedFeatureBasedOnCount()
        {
            RenveFenUsers = new LicencedFeatureBasedOnCount(1,
                                                           "RenveFen User",
                                                           "RenveFen Users",
                                                           db => dbUserCountExludingNonLicenceRoles(db, "RenveFen User"),
                                                           db => dbUsersExludingNonLicenceRoles(db, "RenveFen User"));

            CarbonXUsers = new LicencedFeatureBasedOnCount(2,
                                                           "CarbonX User",
                                                           "CarbonX Users",
                                                           db => dbUserCountExludingNonLicenceRoles(db, "CarbonX User"),
                                                           db => dbUsersExludingNonLicenceRoles(db, "CarbonX User"));

            RenveFenEntities = new LicencedFeatureBasedOnCount(3,
                                                              "RenveFen Entities",
                                                              "RenveFen Entities",
                                                              db => db.GetRenvefenUsedlicenceCountForEntities(),
                                                              db => db.GetRenveFenLicencedEntites());
            CarbonXEntities = new LicencedFeatureBasedOnCount(4,
                                                              "CarbonX Entities",
                                                              "CarbonX Entities",
                                                              db => db.GetCarbonXUsedlicenceCountForEntities(),
                                                              db => db.GetCarbonXLicencedEntities());
        }

        /// <summary>
        /// The count comes from materializing the full name list, so it always matches what the
        /// information delegate lists.
        /// </summary>
        private static int dbUserCountExludingNonLicenceRoles(IRenveFenDbContext db, string roleName)
        {
            using (logger.TraceMethodLevel2(db, roleName))
            {
                return dbUsersExludingNonLicenceRoles(db, roleName).Count();
            }
        }

        private static IEnumerable<string> dbUsersExludingNonLicenceRoles(IRenveFenDbContext db, string roleName)
        {
            using (logger.TraceMethodLevel2(db, roleName))
            {
                // The name is lowered before the query because it is matched against
                // LoweredRoleName, not the display-cased name.
                roleName = roleName.ToLowerInvariant();

                // ToList loads the matching users and their roles into memory, and the role
                // filtering below runs there. AsNoTracking keeps these read-only rows out of the
                // context's change tracking.
                var users = db.aspnet_Users.Include(x => x.aspnet_Roles)
                                           .Where(x => x.aspnet_Roles.Any(y => y.LoweredRoleName == roleName))
                                           .AsNoTracking()
                                           .ToList();

                // This holds one name per matching user, since each user row is visited once.
                var result = new List<string>();
                foreach (var user in users)
                {
                    var userRoles = user.aspnet_Roles.Select(x => x.LoweredRoleName).ToList();

                    // CarbonX users are always counted, whatever other roles they hold; only the
                    // RenveFen count needs a further role beyond the product roles.
                    if (roleName == ("CarbonX User").ToLowerInvariant() && userRoles.Contains(("CarbonX User").ToLowerInvariant()))
                    {
                        result.Add(user.UserName);
                        continue;
                    }

                    // Drop administrative and reviewer roles, then both product roles; what is
                    // left decides the RenveFen count. A user holding only "RenveFen User" and
                    // "System Administrator" ends with no roles and is not counted.
                    userRoles = userRoles.Except(NonLicenceCountRoles).ToList();
                    userRoles = userRoles.Except(LicenceCountRoles).ToList();

                    if (userRoles.Any())
                    {
                        result.Add(user.UserName);
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Checks whether or not a role is one that counts for the licence.
        /// E.g. some roles such as Super Administrator should be ignored when looking at the number of users.
        /// </summary>
        /// <param name="userRoles"></param>
        /// <param name="role"></param>
        /// <returns></returns>
        public static bool DoesRoleCountForLicence(IEnumerable<string> userRoles, string role)
        {
            // This is the in-memory counterpart of the user filter above, and case is ignored on
            // both inputs. For roles ["RenveFen User", "Editor"] and role "RenveFen User", the
            // product-role check passes and the role is not CarbonX. Removing both lists leaves
            // ["editor"], so the result is true. With role "Editor", it returns false at the first
            // check.
            using (logger.TraceMethodLevel1(userRoles, role))
            {
                role = role.ToLowerInvariant();

                var allUserRoles = userRoles.Select(x => x.ToLowerInvariant()).ToList();
                if (LicenceCountRoles.Contains(role) == false)
                {
                    return false;
                }

                if (role == "CarbonX User".ToLowerInvariant())
                {
                    return true;
                }

                // Except also drops duplicate entries, which has no effect on the result since
                // only Any is tested.
                var licenceCountableRoles = (allUserRoles.Except(LicenceCountRoles)).Except(NonLicenceCountRoles);

                return licenceCountableRoles.Any();
            }
        }

        /// <summary>
        /// The constructor is private, so the four static instances are the only values. Value and
        /// displayName go to the enumeration base.
        /// </summary>
        private LicencedFeatureBasedOnCount(int value, string displayName, string productFeatureName, Func<IRenveFenDbContext, int> getCount, Func<IRenveFenDbContext, IEnumerable<string>> getCountInformation) : base(value, displayName)
        {
            using (logger.TraceMethodLevel3(value, displayName, productFeatureName, getCount, getCountInformation))
            {
                this.productFeatureName = productFeatureName;
                this.getCount = getCount;
                this.getCountInformation = getCountInformation;
            }
        }

        /// <summary>
        /// This function returns the count on how many of this feature is used.
        /// </summary>
        public Func<IRenveFenDbContext, int> GetUsedCount
        {
            get
            {
                // This returns the delegate itself; the caller supplies a context and invokes it
                // to get the number.
                using (logger.TraceMethodLevel3(memberName: $"get_GetUsedCount"))
                {
                    return getCount;
                }
            }
        }

        /// <summary>
        /// This function returns the names of the items that make up the used count of this feature.
        /// </summary>
        public Func<IRenveFenDbContext, IEnumerable<string>> GetCountInformation
        {
            get
            {
                using (logger.TraceMethodLevel3(memberName: $"get_GetCountInformation"))
                {
                    return getCountInformation;
                }
            }
        }

        public string ProductFeatureName
        {
            get
            {
                using (logger.TraceMethodLevel3(memberName: $"get_ProductFeatureName"))
                {
                    return productFeatureName;
                }
            }
        }

        public int GetFromLicence(License licence)
        {
            using (logger.TraceMethodLevel1(licence))
            {
                // The feature value is stored as text and must parse as an integer, or int.Parse
                // throws; there is no fallback limit.
                return int.Parse(licence.ProductFeatures.Get(ProductFeatureName));
            }
        }
    }
}
