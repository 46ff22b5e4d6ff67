using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;
using RenveFen.Framework.Model.Entities;
using System.Data.SqlClient;
using System.Data;
using System.Threading.Tasks;
using MoreLinq.Extensions;

namespace RenveFen.Framework.Model
{
    public static partial class DatabaseSelector
    {
        /// <summary>
        /// Select Company by CompanyId from IRenveFenDbContext
        /// </summary>
        public static Company TrackCompany(this IRenveFenDbContext db, int companyID)
        {
            try
            {
                // SingleOrDefault throws if more than one company has this id; when none matches,
                // a new Company with default field values is returned, so callers never get null.
                return db.Company.SingleOrDefault(x => x.CompanyID == companyID) ?? new Company();
            }
            catch (Exception ex)
            {
                // A bare throw keeps the original stack trace.
                throw;
            }
        }

        public static List<CompanyCurrency> SelectAllCompanyCurrencies(this IRenveFenDbContext db)
        {
            try
            {
                return db.CompanyCurrency.ToList();
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public static CompanyCurrency SelectCompanyCurrency(this IRenveFenDbContext db, int companyCurrencyID)
        {
            try
            {
                // A missing id gives an empty CompanyCurrency rather than null.
                return db.CompanyCurrency.SingleOrDefault(x => x.CompanyCurrencyID == companyCurrencyID) ?? new CompanyCurrency();
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public static async Task<List<CompanyCurrency>> SelectCompanyCurrenciesByCompany(this IRenveFenDbContext db, int companyID)
        {
            try
            {
                // Awaiting inside the try makes query failures surface here rather than later at
                // the caller's await.
                return await db.CompanyCurrency.Where(x => x.CompanyID == companyID).ToListAsync();
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public static CompanyCurrency TrackCompanyCurrency(this IRenveFenDbContext db, int companyCurrencyID)
        {
            try
            {
                return db.CompanyCurrency.SingleOrDefault(x => x.CompanyCurrencyID == companyCurrencyID) ?? new CompanyCurrency();
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public static List<CompanyGroup> SelectCompanyGroupsByCompany(this IRenveFenDbContext db, int companyID)
        {
            try
            {
                // An unknown company id yields an empty list, not null.
                return db.CompanyGroup.Where(x => x.CompanyID == companyID).ToList();
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public static async Task<List<CompanyGroup>> SelectAllCompanyGroups(this IRenveFenDbContext db)
        {
            try
            {
                return await db.CompanyGroup.ToListAsync();
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public static CompanyGroup TrackCompanyGroup(this IRenveFenDbContext db, int companyGroupID)
        {
            try
            {
                return db.CompanyGroup.SingleOrDefault(x => x.CompanyGroupID == companyGroupID) ?? new CompanyGroup();
            }
            catch (Exception ex)
            {
                throw;
            }
        }


        public static List<Group> SelectAllGroups(this IRenveFenDbContext db)
        {
            try
            {
                // Sorted by name for display; SelectAllGroupsRelated returns links in no set
                // order.
                return db.Group.OrderBy(x => x.GroupName).ToList();
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public static List<CompanyGroup> SelectAllGroupsRelated(this IRenveFenDbContext db)
        {
            try
            {
                return db.CompanyGroup.ToList();
            }
            catch (Exception ex)
            {
                throw;
            }
        }

#if OTHER_VERSION // other version of SelectAllGroupsExceptCBC (its body is written for the other entity set); the copy built is the one in DatabaseSelector.AsyncSelectAllLookups.cs
        public static async Task<List<Group>> SelectAllGroupsExceptCBC(this IRenveFenDbContext db)
        {
            List<Group> iObjResult;
            try
            {
                // Keeps only visible, non-system groups outside country-by-country reporting; rows
                // sharing a GroupTypeID come back in no guaranteed order.
                iObjResult = await db.Group
                    .Where(x => x.IsCBCGroup == false && x.IsSystem == false && x.IsVisible == true)
                    .OrderBy(x => x.GroupTypeID).ToListAsync();

                return iObjResult;
            }
            catch (Exception ex)
            {
                throw;
            }
        }
#endif

        public static Group SelectGroup(this IRenveFenDbContext db, int groupID)
        {
            try
            {
                return db.Group.SingleOrDefault(x => x.GroupID == groupID) ?? new Group();
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public static Group SelectGroupByGroupName(this IRenveFenDbContext db, string groupName)
        {
            try
            {
                // The name match must be unique; duplicate group names make this throw instead of
                // picking one.
                return db.Group.SingleOrDefault(x => x.GroupName == groupName) ?? new Group();
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public static Group SelectGroupForCBC(this IRenveFenDbContext db)
        {
            try
            {
                // Expects at most one group flagged as the CBC group; two or more flagged rows
                // make SingleOrDefault throw, and none gives an empty Group.
                return db.Group.SingleOrDefault(x => x.IsCBCGroup == true) ?? new Group();
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
