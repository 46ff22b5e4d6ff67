using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model
{
    /// <summary>
    /// Provides a set of static methods for fetching data with the input database contexts
    /// </summary>
    public static partial class FetchHelper
    {
        #region Fields

        /// <summary>
        /// Values the selects compare against: CurrentTaxPeriodId is the tax period the host works in
        /// (it sets it); SelectGroupsAccessibleByUser checks each access row's tax period window against it.
        /// </summary>
        public static class Constants
        {
            public static class TaxPeriod
            {
                public static int CurrentTaxPeriodId { get; set; }
            }
        }

        #endregion

        #region Methods

        #region Private

        #endregion

        #region Public



        /// <summary>
        /// Select historical DTCItems and their corresponding data provider in DTCHistory table
        /// </summary>
        /// <param name="db">Extended database context</param>
        /// <param name="calcHeaderID">Calculation ID</param>
        /// <returns>List of DTCHistory and their corresponding data provider in DTCHistory table</returns>
        public static List<DTCHistory> SelectDTCHistoryByCalculation(this IRenveFenDbContext db, int calcHeaderID)
        {
            // AsNoTracking keeps the returned rows out of the change tracker, so edits to them are
            // not saved by SaveChanges; use TrackDTCHistoryByCalculation when they must be.
            // Ordering by item then Sequence keeps each item's history contiguous and in sequence
            // order.
            return (from dth in db.DTCHistory.AsNoTracking()
                    join dti in db.DTCItem.AsNoTracking() on dth.DTCItemID equals dti.DTCItemID
                    where dti.CalcHeaderID == calcHeaderID
                    orderby dth.DTCItemID, dth.Sequence
                    select dth).ToList();
        }

        /// <summary>
        /// Select historical DTCItems and their corresponding data provider in DTCHistory table
        /// </summary>
        /// <param name="db">Extended database context</param>
        /// <param name="calcHeaderID">Calculation ID</param>
        /// <returns>List of DTCHistory and their corresponding data provider in DTCHistory table</returns>
        public static List<DTCHistory> TrackDTCHistoryByCalculation(this IRenveFenDbContext db, int calcHeaderID)
        {
            // Same query as SelectDTCHistoryByCalculation but tracked, so changes to the returned
            // rows are picked up by SaveChanges on this context.
            return (from dth in db.DTCHistory
                    join dti in db.DTCItem on dth.DTCItemID equals dti.DTCItemID
                    where dti.CalcHeaderID == calcHeaderID
                    orderby dth.DTCItemID, dth.Sequence
                    select dth).ToList();
        }

        /// <summary>
        /// Select a list of existing DTCItems for an input company item
        /// </summary>
        /// <param name="db">Extended database context</param>
        /// <param name="companyID">Company id</param>
        /// <returns>List of existing DTCItems for an input company item</returns>
        public static List<DTCItem> FetchDTCItemsByCompany(this IRenveFenDbContext db, int companyID)
        {
            // Distinct guards against an item appearing more than once from the join; a company
            // with no calculations yields an empty list.
            return (from dtci in db.DTCItem.AsNoTracking()
                    join tch in db.CalcHeader.AsNoTracking() on dtci.CalcHeaderID equals tch.Id
                    where tch.CompanyId == companyID
                    select dtci).Distinct().ToList();
        }

        #region Group

        public static async Task<List<Group>> SelectGroupsAccessibleByUser(this IRenveFenDbContext db, int userID)
        {
            // A user reaches a company through an access row that either has no end period and
            // began at or before the current tax period, or ends at or after it; && binds tighter
            // than ||, so the begin check applies only to open-ended rows. Grouping by Group and
            // taking each key returns every reachable group once, even when the user reaches
            // several of its companies.
            return await db.Company.Where(c =>
                    c.UserCompanyAccess.Any(
                        f => f.UserId == userID && (!f.EndTaxPeriodId.HasValue && f.BeginTaxPeriodId <= Constants.TaxPeriod.CurrentTaxPeriodId || f.EndTaxPeriodId >= Constants.TaxPeriod.CurrentTaxPeriodId)))
                .SelectMany(q => q.CompanyGroup).GroupBy(q => q.Group).Select(m => m.Key).ToListAsync();
        }
#if OTHER_VERSION // other version of SelectGroupsByCompany (its body is written for the other entity set); the copy built is the one in FetchHelper.GroupsByCompanyAndUser.cs
        /// <summary>
        /// Select a list of associated groups and company items to an input company id
        /// </summary>
        /// <param name="db">Extended database context</param>
        /// <param name="companyId">Company id</param>
        /// <returns>List of associated groups and company items to an input company id</returns>
        public static async Task<List<Group>> SelectGroupsByCompany(this IRenveFenDbContext db, int companyId)
        {
            // A company belongs to one group, so this returns at most one group; an unknown
            // company id gives an empty list.
            return await db.Company.Where(c => c.Id == companyId)
                .GroupBy(q => q.Group).Select(m => m.Key).ToListAsync();
        }
#endif
#if OTHER_VERSION // other version of SelectGroupsByUserInUserGroup (its body is written for the other entity set); the copy built is the one in FetchHelper.GroupsByCompanyAndUser.cs
        /// <summary>
        /// Select the names of the groups an input user is approved in
        /// </summary>
        /// <param name="db">Extended database context</param>
        /// <param name="userID">User id</param>
        /// <returns>List of the names of the groups the input user is approved in</returns>
        public static async Task<List<string>> SelectGroupsByUserInUserGroup(this IRenveFenDbContext db, int userID)
        {
            // The null check on Group drops approved memberships whose group is missing, so no
            // null name is returned.
            var query = db.UserGroup
                .Where(ug => ug.UserId == userID && ug.Status == UserGroup.UserGroupStatus.Approved && ug.Group != null)
                .Select(ug => ug.Group.Name);

            return await query.ToListAsync();
        }
#endif

#if OTHER_VERSION // other version of SelectGroupsWithOnlyDivisionsByCompany (its body is written for the other entity set); the copy built is the one in FetchHelper.TaxPayerAndDivisionGroups.cs
        /// <summary>
        /// Select a list of associated groups and company items to an input company id
        /// </summary>
        /// <param name="db">Extended database context</param>
        /// <param name="companyID">Company id</param>
        /// <returns>List of associated groups and company items to an input company id</returns>
        [Obsolete]
        public static async Task<List<Group>> SelectGroupsWithOnlyDivisionsByCompany(this IRenveFenDbContext db, int companyID, DateTime dateTime) 
        {
            // Grouping by group id and taking the first company's Group yields each group once.
            // The dateTime argument is not used by the query.
            return await db.Company.Where(c => c.Id == companyID)
                .GroupBy(q => q.Group.Id).Select(m => m.FirstOrDefault().Group).ToListAsync();
        }
#endif

#if OTHER_VERSION // other version of SelectGroupsWithOnlyDivisionsByCompany (its body is written for the other entity set); the copy built is the one in FetchHelper.TaxPayerAndDivisionGroups.cs
        /// <summary>
        /// The taxPeriod argument is not used; the result is the same as the other overloads.
        /// </summary>
        public static async Task<List<Group>> SelectGroupsWithOnlyDivisionsByCompany(this IRenveFenDbContext db, int companyID, TaxPeriod taxPeriod)
        {
            return await db.Company.Where(c => c.Id == companyID)
                .GroupBy(q => q.Group.Id).Select(m => m.FirstOrDefault().Group).ToListAsync();
        }
#endif
#if OTHER_VERSION // other version of SelectGroupsWithOnlyDivisionsByCompany (its body is written for the other entity set); the copy built is the one in FetchHelper.TaxPayerAndDivisionGroups.cs
        public static async Task<List<Group>> SelectGroupsWithOnlyDivisionsByCompany(this IRenveFenDbContext db, int companyID, TRYear trYear)
        {
            return await db.Company.Where(c => c.Id == companyID)
                .GroupBy(q => q.Group.Id).Select(m => m.FirstOrDefault().Group).ToListAsync();
        }
#endif
#if OTHER_VERSION // other version of SelectGroupsWithOnlyDivisionsByCompany (its body is written for the other entity set); the copy built is the one in FetchHelper.TaxPayerAndDivisionGroups.cs
        public static async Task<List<Group>> SelectGroupsWithOnlyDivisionsByCompany(this IRenveFenDbContext db, int companyID, ProvTaxYear provTaxYear)
        {
            return await db.Company.Where(c => c.Id == companyID)
                .GroupBy(q => q.Group.Id).Select(m => m.FirstOrDefault().Group).ToListAsync();
        }
#endif
        #endregion

        #region Private
#if OTHER_VERSION // other version of GertOrderedDivisionGroups (its body is written for the other entity set); the copy built is the one in FetchHelper.TaxPeriodAndYearFetches.cs
        /// <summary>
        /// Private method to filter database to give the list of ordered(ascending) groups with their Division companies
        /// </summary>
        /// <param name="db">Extended database context</param>
        /// <param name="companyID">Input Company to filter through the List of companies associated with the group</param>
        /// <returns>List of ordered(ascending) groups with their Division companies</returns>
        private static async Task<List<Group>> GertOrderedDivisionGroups(IRenveFenDbContext db, int companyID, Func<RenveFen.Framework.Model.Entities.Company, bool> predicate)
        {
            // The filter and grouping run in the database; the predicate is a compiled delegate,
            // not an expression, so it can only be applied in memory after ToListAsync. Each
            // returned group has its Companies list replaced by the filtered one, which changes
            // the group object itself.
            return (await db.Company
                .Where(c => c.Id == companyID)
                .GroupBy(t => t.Group.Id)
            .Select(m => m.FirstOrDefault().Group)
            .ToListAsync())
            .Select(g =>
            {
                // Reading Companies here can trigger a lazy load per group if the navigation was
                // not loaded with the query.
                List<Company> companies = g.Companies;
                companies = companies.Where(predicate).ToList();
                g.Companies = companies.Where(predicate).ToList();
                return g;
            }).ToList();
        }
#endif
        #endregion

        #endregion

        #endregion
    }
}
