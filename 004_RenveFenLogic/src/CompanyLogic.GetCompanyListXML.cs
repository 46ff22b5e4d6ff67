/*
 * Builds an XML string of the companies a user can reach through their user groups. When a
 * reference company id is given, the list narrows to foreign companies whose tax year matches that
 * company's latest one. The database query is composed first and runs once. Each result is then
 * copied into a data-layer Company and added to a "cl" XML list.
 */
using AutoMapper;
using DevExpress.Data.Filtering;
using DevExpress.XtraEditors.Filtering;
using EnumsNET;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog.Debugging;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.Remoting.Messaging;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Xml.XPath;
using RenveFen.Data;
using RenveFen.Framework;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Security;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using TaxYear = RenveFen.Framework.Model.Entities.TaxYear;

namespace RenveFen.Logic
{
    public static partial class CompanyLogic
    {
		/// <returns>The XML list reference for Company.</returns>
		public static async Task<string> GetCompanyListXML(IRenveFenDbContext db, int toMatchLocalCompanyId, int currentUserID)
        {
            TaxYear latestTaxYear = null;
            // Only a positive id triggers the lookup; zero or negative skips the tax-year filter.
            // First() throws if the company has no tax year.
            if (toMatchLocalCompanyId > 0)
                latestTaxYear = db.TaxYear.Where(x => x.CompanyID == toMatchLocalCompanyId).OrderByDescending(x => x.StartDate).Take(1).First();

            // Distinct is needed because a user in several groups linked to the same company would
            // otherwise get that company once per group.
            IQueryable<Framework.Model.Entities.Company> companies = (from company in db.Company
                                     join companyUserGroup in db.CompanyUserGroup on company.CompanyID equals companyUserGroup.CompanyID
                                     join userGroup in db.UserGroup on companyUserGroup.UserGroupID equals userGroup.UserGroupID
                                     join userUserGroup in db.UserUserGroup on userGroup.UserGroupID equals userUserGroup.UserGroupID
                                     join user in db.User on userUserGroup.UserID equals user.UserID
                                     where user.UserID == currentUserID
                                     select company).Distinct();

            //if toMatchLocalCompanyId given, filter on companies that have the same year as that company

            if (latestTaxYear != null)
            {
                // Both start and end dates must match exactly. The IsForeign condition also drops
                // the reference company unless it is foreign.
                companies = from company in companies
                            join taxYear in db.TaxYear on company.CompanyID equals taxYear.CompanyID
                            where taxYear.StartDate == latestTaxYear.StartDate && taxYear.EndDate == latestTaxYear.EndDate && company.IsForeign
                            select company;
            }

            // Both filters are sent to the database together as one query at this point.
            List<Framework.Model.Entities.Company> companyList = await companies.ToListAsync();

            var xmlList = new XmlList("cl");
            foreach (var company in companyList)
            {
                var com = new RenveFen.Data.Company().CopyFrom(company);

                xmlList.Add(com);
            }

            // DisableFormatting writes the XML without indentation or line breaks.
            return xmlList.ToXML().ToString(SaveOptions.DisableFormatting);
        }
    }
}
