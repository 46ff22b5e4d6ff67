/*
 * Builds XML strings describing a company and lists the companies a user can reach through user
 * groups. The two XML methods assemble in-memory node trees and serialise them unformatted. The
 * currency XML wraps two nodes built by CreateCompanyCurrencyXML in one list. The tax-period XML
 * nests data copied from four chained lookups.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities;
using Company = RenveFen.Framework.Model.Entities.Company;

namespace RenveFen.Logic
{
	public static partial class CompanyLogic
	{
		
		#region First Methods

		public static async Task<string> GetCompanyCurrencyXML(IRenveFenDbContext db, int companyID)
		{
			// Both nodes become children of the list in this order, so they appear in the XML in
			// this order.
			var (transaction, grid) = await CreateCompanyCurrencyXML(db, companyID);
			XmlList xmlList;
			xmlList = new XmlList("u")
			{
				transaction,
				grid,
			};
			return xmlList.ToXML().ToString(System.Xml.Linq.SaveOptions.DisableFormatting);
		}

		/// <summary>
		/// Builds the XML of the specified company, holding the tax year and the tax period of the company's last calculation.
		/// </summary>
		/// <param name="db">The current DBContext.</param>
		/// <param name="companyID">The specified company ID.</param>
		/// <returns>The XML as an unformatted string.</returns>
		public static async Task<string> GetCompanyLastTaxPeriodXML(IRenveFenDbContext db, int companyID)
		{
			// Each lookup takes its key from the previous result.
			Company company = await DatabaseSelector.SelectCompany(db, companyID);
			var calcHeader = await DatabaseSelector.SelectCalcHeaderLastByCompany(db, companyID);
			TaxPeriod lastTaxPeriod = await DatabaseSelector.SelectTaxPeriod(db, calcHeader.TaxPeriodId);
			TaxYear taxYear = DatabaseSelector.SelectTaxYear(db, lastTaxPeriod.TaxYearID);

			RenveFen.Data.TaxPeriod lastTaxPeriodDTO = InitHelper.CopyFrom(new RenveFen.Data.TaxPeriod(), lastTaxPeriod);
			RenveFen.Data.TaxYear taxYearDTO = InitHelper.CopyFrom(new RenveFen.Data.TaxYear(), taxYear);

			// Nesting yields Company containing TaxYear containing the single last TaxPeriod.
			taxYearDTO.Children.Add(lastTaxPeriodDTO);

			RenveFen.Data.Company xmlDataWrapper = InitHelper.CopyFrom(new RenveFen.Data.Company(), company);
			xmlDataWrapper.Children.Add(taxYearDTO);

			return xmlDataWrapper.ToXML().ToString(System.Xml.Linq.SaveOptions.DisableFormatting);
		}

		#endregion

		#region User Methods
		
		public static async Task<List<Company>> GetCompanyListAvailableToUser(IRenveFenDbContext db, int UserID)
		{
			List<Company> returnVal = new List<Company>();
			// The user's group links are loaded first, then each group's company links are queried
			// one group at a time.
			var user_groups = await db.UserUserGroup.Where(x => x.UserID == UserID).ToListAsync();
			foreach (var grp in user_groups) {
				var linked_companies = db.CompanyUserGroup.Where(x => x.UserGroupID == grp.UserGroupID).ToList();
				foreach (var company in linked_companies) {
					// A company linked to two of the user's groups is added twice, and First
					// throws if no Company row matches the link.
					returnVal.Add(db.Company.First(x => x.CompanyID == company.CompanyID));
				}
			}
			return returnVal;
		}

		#endregion
	}
}
