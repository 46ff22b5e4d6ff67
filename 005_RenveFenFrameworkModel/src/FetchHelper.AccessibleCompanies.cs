using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.SqlServer;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities;
using Company = RenveFen.Framework.Model.Entities.Company;
using CBC = RenveFen.Framework.Model.Entities.CBC;

namespace RenveFen.Framework.Model
{
	public static partial class FetchHelper
	{
		#region Selects

		public static List<Entities.CalculationItem> SelectCalculationItemsRTLByRTLHeader(this IRenveFenDbContext db, int rtlHeaderID)
        {
			// The join can produce a calculation item once per RTLItem that references it, so
			// Distinct collapses the repeats.
			return (from ci in db.CalculationItem
					join rtli in db.RTLItem on ci.CalculationItemID equals rtli.CalculationItemID
					where rtli.RTLHeaderID == rtlHeaderID && rtli.CalculationItemID != null
					select ci).Distinct().OrderBy(ci => ci.CalculationGroupID).ThenBy(ci => ci.Sequence).ToList();
		}

		public static List<Entities.CalculationItem> SelectCalculationItemsRTLByRTLHeaderAndGroup(this IRenveFenDbContext db, int rtlHeaderID, int calculationGroupID)
		{
			return (from ci in db.CalculationItem
					join rtli in db.RTLItem on ci.CalculationItemID equals rtli.CalculationItemID
					where rtli.RTLHeaderID == rtlHeaderID && rtli.CalculationGroupID == calculationGroupID && rtli.CalculationItemID != null
					select ci).Distinct().OrderBy(ci => ci.Sequence).ToList();
		}

		public static int SelectCalculationItemsCountOverAllDISBS(this IRenveFenDbContext db, long calculationItemID)
		{
			return db.DISBSItem.Count(di => di.CalculationItemID == calculationItemID);
		}

#if OTHER_VERSION // other version of SelectCBCsByCompanyAndDateRange (its body is written for the other entity set); the copy built is the one in FetchHelper.CBCsAndCTLBalances.cs
		public static async Task<List<CBC>> SelectCBCsByCompanyAndDateRange(this IRenveFenDbContext db, int companyID, DateTime startDate, DateTime endDate)
		{
			// Year and period are compared as a pair. For a range from 2022-03 to 2023-02, 2022/03
			// and 2023/02 match, but 2022/02 and 2023/03 do not. CbcPeriod is compared against
			// calendar months.
			return (await db.CBC.Where(cbc => cbc.CreatedByUserID > 0 && cbc.CompanyID == companyID && cbc.CbcYear >= startDate.Year &&
															(cbc.CbcPeriod >= startDate.Month || cbc.CbcYear > startDate.Year) &&
															cbc.CbcYear <= endDate.Year && (cbc.CbcPeriod <= endDate.Month || cbc.CbcYear < endDate.Year))
													  .Include(cbc => cbc.CbcDetails)
													  .ToListAsync()).OrderBy(cbc => cbc.CbcYear).ThenBy(cbc => cbc.CbcPeriod).ToList();
		}
#endif

		public static async Task<List<Company>> SelectCompaniesAccessibleByUser(this IRenveFenDbContext db, int userID)
		{
			return await db.Company.SqlQuery("EXEC dbo.sc_Company_SelectAccessible_User @p0", userID).ToListAsync();
		}

		private static List<Company> _SortGroupCompanies(IRenveFenDbContext db, int groupID, List<Company> companies)
		{
			List<Company> sortedCompanies = null;

			byte sortTypeID = DatabaseSelector.SelectGroup(db, groupID).SortMode;
			// The group's stored byte is parsed by its numeric text. Any value that does not match
			// a named case sorts alphabetically, the same as Alphabetical.
			GroupSortMode sortMode = MiscUtils.ParseAsEnum<GroupSortMode>(sortTypeID.ToString());

			switch (sortMode)
			{
				case GroupSortMode.Company:
					sortedCompanies = companies.OrderBy(c => c.CompanyReference).ToList();
					break;
				case GroupSortMode.UserDefined:
					List<GroupCompanyOrder> groupCompanyOrders = DatabaseSelector.SelectGroupCompanyOrdersByGroup(db, groupID);
					sortedCompanies = new List<Company>();
					foreach (GroupCompanyOrder groupCompanyOrder in groupCompanyOrders)
					{
						Company company = companies.FilterItem(groupCompanyOrder.CompanyID);
						// A stored order entry whose company has CreatedByUserID 0 is dropped from
						// the result; it is still removed below, so it is not appended among the
						// leftovers either.
						if (company.CreatedByUserID != 0)
						{
							sortedCompanies.Add(company);
						}
						companies.Remove(company);
					}
					foreach (Company company in companies)
					{
						sortedCompanies.Add(company);
					}					
					break;
				case GroupSortMode.Alphabetical:
				default:
					// Companies with a false IsForConsolidation come before those with true, and
					// each part is ordered by name.
					sortedCompanies = companies.OrderBy(c => c.IsForConsolidation).ThenBy(c => c.CompanyName).ToList();
					break;
			}

			return sortedCompanies;
		}

		public static async Task<List<Company>> SelectCompaniesAccessibleByGroupAndUser(this IRenveFenDbContext db, int groupID, int userID)
		{
			// The sort reads the group settings with the same context once the stored procedure's
			// rows have loaded.
			return _SortGroupCompanies(db, groupID, await db.Company.SqlQuery("EXEC dbo.sc_Company_SelectAccessible_GroupAndUser @p0, @p1", groupID, userID).ToListAsync());
		}

		public static async Task<List<Company>> SelectCompaniesAccessibleByGroupDateRangeAndUser(this IRenveFenDbContext db, int groupID, DateTime startDate, DateTime endDate, int userID)
		{
			return _SortGroupCompanies(db, groupID, await db.Company.SqlQuery("EXEC dbo.sc_Company_SelectAccessible_GroupDateRangeAndUser @p0, @p1, @p2, @p3", groupID, startDate, endDate, userID).ToListAsync());
		}

		public static async Task<List<Company>> SelectCompanyDivisionsAccessibleByUser(this IRenveFenDbContext db, int companyID, int userID)
		{
			return await db.Company.SqlQuery("EXEC dbo.sc_CompanyDivision_SelectAccessible_CompanyAndUser @p0, @p1", companyID, userID).ToListAsync();
		}

		public static List<Company> SelectCompaniesByGroup(this IRenveFenDbContext db, int groupId)
		{
			return db.Database.SqlQuery<Company>(COMPANIES_SELECT_BY_GROUP, groupId).ToList();
		}

		#endregion
	}
}
