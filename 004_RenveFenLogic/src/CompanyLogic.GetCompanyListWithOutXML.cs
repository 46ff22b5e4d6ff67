/*
 * Returns the companies the current user reaches through user-group membership, sorted by company
 * name and copied into Data.Company objects. When a local company ID is given, the list is further
 * narrowed to foreign companies that have a tax year with the same start and end dates as that
 * company's latest tax year.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Data.Entity;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities;
using RenveFen.Framework.Model;
using RenveFen.Data;
using TaxYear = RenveFen.Framework.Model.Entities.TaxYear;

namespace RenveFen.Logic
{
    /// <summary>
    /// Contains common business logic functions for companies.
    /// </summary>
    public static partial class CompanyLogic
    {
        /// <summary>
        /// Gets the company list with out xml.
        /// </summary>
        /// <param name="db">The database.</param>
        /// <param name="toMatchLocalCompanyId">To match local company identifier.</param>
        /// <param name="currentUserID">The current user identifier.</param>
        /// <returns></returns>
        public async static Task<List<Data.Company>> GetCompanyListWithOutXML(IRenveFenDbContext db, int toMatchLocalCompanyId, int currentUserID = 0)
        {
            List<RenveFen.Data.Company> companies = new List<RenveFen.Data.Company>();

            TaxYear latestTaxYear = null;
            // Zero or a negative ID skips the tax-year match. A positive ID must have at least one
            // tax year, because First throws on an empty result.
            if (toMatchLocalCompanyId > 0)
            {
                //to limit returned fiscal year end dates to the latest fiscal year
                latestTaxYear = (from x in db.TaxYear
                                 where x.CompanyID == toMatchLocalCompanyId
                                 orderby x.StartDate descending
                                 select x).Take(1).First();
            }

            // Walks company, company-user-group, user group, user-user-group and user. Distinct
            // keeps a company once even when several of the user's groups grant it.
            var users = (from company in db.Company
                         join companyUserGroup in db.CompanyUserGroup on company.CompanyID equals companyUserGroup.CompanyID
                         join userGroup in db.UserGroup on companyUserGroup.UserGroupID equals userGroup.UserGroupID
                         join userUserGroup in db.UserUserGroup on userGroup.UserGroupID equals userUserGroup.UserGroupID
                         join user in db.User on userUserGroup.UserID equals user.UserID
                         where user.UserID == currentUserID
                         select company).Distinct();

            if(latestTaxYear != null)
            {
                // Joins on TaxYear and keeps only companies flagged IsForeign that have a period
                // with exactly the same StartDate and EndDate as the latest tax year.
                users = from x in users
                        join taxYear in db.TaxYear on x.CompanyID equals taxYear.CompanyID
                        where taxYear.StartDate == latestTaxYear.StartDate
                        && taxYear.EndDate == latestTaxYear.EndDate
                        && x.IsForeign
                        select x;
            }

            // The composed query runs against the database only here, with ordering by CompanyName
            // applied server-side.
            List<RenveFen.Framework.Model.Entities.Company> companyEntities = await users.OrderBy(t => t.CompanyName).ToListAsync();

            foreach(RenveFen.Framework.Model.Entities.Company t in companyEntities)
            {
                RenveFen.Data.Company company1 = new Data.Company();
                // The value returned by CopyFrom is what gets added to the result list.
                Data.Company item = InitHelper.CopyFrom(company1, t);
                companies.Add(item);
            }

            return companies;
        }
    }
}
