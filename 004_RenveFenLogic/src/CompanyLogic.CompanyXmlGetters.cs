/*
 * Builds company data for a user or user group, either as unformatted XML strings or as a nested
 * in-memory selection object. GetGroupCompanyListXML and GetLinkCompanyXML load company entities,
 * copy each into a Data.Company with InitHelper.CopyFrom, collect them in an XmlList named "cl"
 * and serialize it. GetCompanyXML instead combines the company list and grid returned by
 * CreateCompanyXML under a "u" list. GetCompanyTaxPeriodSelectionData runs three queries, for
 * companies, then tax years, then periods, and nests the results company, year, period in memory.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Xml.Linq;

using MoreLinq;

using RenveFen.Data;
using RenveFen.Data.DTO;
using RenveFen.Data.Grid;
using RenveFen.Data.Reporting;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;

using Company = RenveFen.Framework.Model.Entities.Company;
using TaxYear = RenveFen.Framework.Model.Entities.TaxYear;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;
using CompanyUserGroup = RenveFen.Framework.Model.Entities.CompanyUserGroup;

namespace RenveFen.Logic
{
    public static partial class CompanyLogic
    {

        /// <summary>
        /// Shared trace level for the Trace attribute on every method below, so changing it changes
        /// all of them.
        /// </summary>
        private const string D2000 = "1";

        [Trace(TraceLevel = D2000)]
        public static async Task<string> GetCompanyXML(IRenveFenDbContext db, int currentUserID)
        {
            (XmlList companyListXML, Grid grid) = await CreateCompanyXML(db, currentUserID);

            // The company list is added before the grid, which fixes the order of the two children
            // in the output.
            var xmlList = new XmlList("u");
            xmlList.Add(companyListXML);
            xmlList.Add(grid);

            // DisableFormatting writes the XML on one line without indentation whitespace.
            return xmlList.ToXML().ToString(SaveOptions.DisableFormatting);
        }

        [Trace(TraceLevel = D2000)]
        public static async Task<string> GetGroupCompanyListXML(IRenveFenDbContext db, int groupID, int currentUserID)
        {
            List<Company> companies = await FetchHelper.SelectCompaniesAccessibleByGroupAndUser(db, groupID, currentUserID);

            var xmlList = new XmlList("cl");

            for (int i = 0; i < companies.Count; i++)
            {
                Company company = companies[i];
                var totalCompany = InitHelper.CopyFrom(new Data.Company(), company);
                xmlList.Add(totalCompany);
            }

            return xmlList.ToXML().ToString(SaveOptions.DisableFormatting);
        }

      [Trace(TraceLevel = D2000)]
      public static async Task<string> GetLinkCompanyXML(IRenveFenDbContext db, int userGroupID)
      {
         // The result lists companies not yet linked to the group: with companies 1, 2 and 3 and a
         // link to 2, only 1 and 3 are returned.
         var companies = await DatabaseSelector.SelectAllCompanies(db);

         List<CompanyUserGroup> linkedCompanies = DatabaseSelector.SelectCompanyUserGroupsByUserGroup(db, userGroupID);
         // A duplicate link row removes nothing the second time, and a link to an unknown company
         // is ignored.
         foreach (var linkedCompany in linkedCompanies)
            companies.RemoveAll(c=> c.CompanyID == linkedCompany.CompanyID);

         var xmlList = new XmlList("cl");

         for (int i = 0; i < companies.Count; i++)
         {
            Framework.Model.Entities.Company company = companies[i];
            var totalCompany = InitHelper.CopyFrom(new Data.Company(), company);
            xmlList.Add(totalCompany);
         }

         return xmlList.ToXML().ToString(SaveOptions.DisableFormatting);
      }

      [Trace(TraceLevel = D2000)]
        public static async Task<CompanyTaxPeriodSelectionData> GetCompanyTaxPeriodSelectionData(IRenveFenDbContext db, int currentUserID)
        {
            // Sorting by name here sets the order of result.Companies, since the loop below
            // follows this list.
            List<Company> companies = (await FetchHelper.SelectCompaniesAccessibleByUser(db, currentUserID)).OrderBy(company => company.CompanyName).ToList();
            var companyIds = companies.Select(company => company.CompanyID).ToList();

            // The Any subquery drops tax years that have no periods, so such years never appear.
            // Years are ordered newest end date first, with start date breaking ties.
            List<TaxYear> taxYears = db.TaxYear.Where(taxYear => companyIds.Contains(taxYear.CompanyID) && db.TaxPeriod.Any(taxPeriod => taxPeriod.TaxYearID == taxYear.TaxYearID)).OrderByDescending(taxYear => taxYear.EndDate).ThenByDescending(taxYear => taxYear.StartDate).ToList();
            var taxYearIds = taxYears.Select(taxYear => taxYear.TaxYearID).ToList();

            // All periods for the selected years come back in one query and are grouped in memory
            // below, keeping the newest-first order.
            List<TaxPeriod> taxPeriods = db.TaxPeriod.Where(taxPeriod => taxYearIds.Contains(taxPeriod.TaxYearID)).OrderByDescending(taxPeriod => taxPeriod.EndDate).ThenByDescending(taxPeriod => taxPeriod.StartDate).ToList();

            var result = new CompanyTaxPeriodSelectionData();
            foreach(Company company in companies)
            {
                var totalCompany = new CompanyTaxPeriodSelectionCompany()
                {
                    Company = InitHelper.CopyFrom(new Data.Company(), company)
                };

                // Where keeps the query order, so each company's years stay newest first. The list
                // is rescanned for every company.
                foreach(TaxYear taxYear in taxYears.Where(taxYear => taxYear.CompanyID == company.CompanyID))
                {
                    var totalTaxYear = new CompanyTaxPeriodSelectionTaxYear()
                    {
                        TaxYear = InitHelper.CopyFrom(new Data.TaxYear(), taxYear)
                    };

                    // Each year receives only its own periods, in the same newest-first order.
                    foreach(TaxPeriod taxPeriod in taxPeriods.Where(taxPeriod => taxPeriod.TaxYearID == taxYear.TaxYearID))
                        totalTaxYear.TaxPeriods.Add(InitHelper.CopyFrom(new Data.TaxPeriod(), taxPeriod));

                    totalCompany.FinancialYears.Add(totalTaxYear);
                }

                result.Companies.Add(totalCompany);
            }

            return result;
        }
    }
}
