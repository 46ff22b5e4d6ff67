using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model
{
	public static partial class FetchHelper
	{
		#region TAXYEARS

		/// <summary>
		/// this function provides the list of TaxYear where CTLOBHeader has a role
		/// return TaxYears in descending order (latest first)
		/// </summary>
		public static List<TaxYear> SelectTaxYearsForCTLOBHistoryByCTLOBHeader(this IRenveFenDbContext db, int itlobHeaderID)
		{
			// Ordering comes from the SQL text, so the newest-first promise holds only while that
			// query sorts descending.
			var results = db.Database.SqlQuery<TaxYear>(TAXYEARS_SELECT_CTLOB_HISTORY_BY_CTLOBHEADER, itlobHeaderID).ToList();
			return results;
		}

		/// <summary>
		/// this function provides the list of TaxYear where CTLHeader has a role
		/// return TaxYears in descending order (latest first)
		/// </summary>
		public static List<TaxYear> SelectTaxYearsForCTLHistoryByCTLHeader(this IRenveFenDbContext db, int itlHeaderID)
		{
			var results = db.Database.SqlQuery<TaxYear>(TAXYEARS_SELECT_CTL_HISTORY_BY_CTLHEADER, itlHeaderID).ToList();
			return results;
		}

		/// <summary>
		/// this function provides the list of TaxYear where RTLOBHeader has a role
		/// return TaxYears in descending order (latest first)
		/// </summary>
		public static List<TaxYear> SelectTaxYearsForRTLOBHistoryByRTLOBHeader(this IRenveFenDbContext db, int rtlobHeaderID)
		{
			var results = db.Database.SqlQuery<TaxYear>(TAXYEARS_SELECT_RTLOB_HISTORY_BY_RTLOBHEADER, rtlobHeaderID).ToList();
			return results;
		}

		/// <summary>
		/// this function provides the list of TaxYear where RTLHeader has a role
		/// return TaxYears in descending order (latest first)
		/// </summary>
		public static List<TaxYear> SelectTaxYearsForRTLHistoryByRTLHeader(this IRenveFenDbContext db, int rtlHeaderID)
		{
			var results = db.Database.SqlQuery<TaxYear>(TAXYEARS_SELECT_RTL_HISTORY_BY_RTLHEADER, rtlHeaderID).ToList();
			return results;
		}
		#endregion TAXYEARS

		#region Template Selectors

		/// <summary>
		/// Items come back ordered by group ID, then by sequence within each group; an unknown
		/// template yields an empty list.
		/// </summary>
		public static List<TemplateItem> SelectTemplateItemsByTemplate(this IRenveFenDbContext db, int templateID)
		{
			var results = db.TemplateItem.Where(ti => ti.TemplateGroup.TemplateID == templateID)
						.OrderBy(ti => ti.TemplateGroupID)
						.ThenBy(ti => ti.Sequence).ToList();
			return results;
		}

		#endregion Template Selectors

		#region TRCTC Selectors

		/// <summary>
		/// fetch items for DTC Mapping subworkspace
		/// </summary>
		/// <param name="trYearID"></param>
		public static List<TRCTCItem> SelectTRCTCItemsForDTCMappingByTaxReturn(this IRenveFenDbContext db, int trYearID)
        {
			// Single throws when no TRYear has this ID, so an unknown return fails here before any
			// items are read.
			var company = db.TRYear.Include(x => x.Company).Single(x => x.TRYearID == trYearID).Company;

			var companyIsDEGroup = db.Group.SingleOrDefault(x => x.DesignatedEntityCompanyID == company.CompanyID) != null;
			// True when the company is a member of any group that has a designated entity, even if
			// that entity is another company.
			var companyIsADEGroup = db.CompanyGroup.Join(db.Group, companyGroup => companyGroup.GroupID, group => group.GroupID, (cg, g) => new { CompanyGroup = cg, Group = g })
															.Any(x => x.CompanyGroup.CompanyID == company.CompanyID && x.Group.DesignatedEntityCompanyID != null);
			// Base items are always returned; the group queries below only append, so an item they
			// share may appear twice.
			var dtcItems = db.Database.SqlQuery<TRCTCItem>(TRCTCITEM_SELECT_CTDTC_TO_MAP_BY_TRYEAR, trYearID).ToList();

			if (companyIsDEGroup)
			{
				// A designated-entity company gets the "CTC_L" and "CTC_GroupCapexAdjustment"
				// groups through the CIC-only query; the division branch below is then skipped.
				dtcItems.AddRange(db.Database.SqlQuery<TRCTCItem>(TRCTCITEMS_SELECT_CTDTC_TO_MAP_BY_CALCHEADER_GROUP_Only_for_CICs,
					trYearID, "CTC_L").ToList());

				dtcItems.AddRange(db.Database.SqlQuery<TRCTCItem>(TRCTCITEMS_SELECT_CTDTC_TO_MAP_BY_CALCHEADER_GROUP_Only_for_CICs,
					trYearID, "CTC_GroupCapexAdjustment").ToList());
			}
			else if (!company.IsCompanyDivision(company.TRYear.Single(cty => cty.TRYearID == trYearID)) || companyIsADEGroup)
			{
				// Consolidation companies get no "CTC_L" income category items here.
				if (!company.IsForConsolidation)
				{
					var dtcIncomeCategoryItems = db.Database
						.SqlQuery<TRCTCItem>(TRCTCITEM_SELECT_CTDTC_TO_MAP_BY_TRYEAR_GROUP, trYearID, "CTC_L")
						.ToList();
					dtcItems.AddRange(dtcIncomeCategoryItems);
				}
			}

			// Any mining category on this return other than 'None' adds the "CTC_O" group items,
			// whichever company branch ran above.
			var isNonNoneMineTypes = db.Database.SqlQuery<CompanyIncomeCategory>(
				"SELECT DISTINCT cic.* " +
				"FROM" +
								"   dbo.tbl_CompanyIncomeCategory cic, " +
								"   dbo.tbl_TRCTCItem trcti, " +
								"   dbo.tbl_MineType mt " +
								"WHERE " +
								"   cic.CompanyIncomeCategoryID = trcti.CompanyIncomeCategoryID AND " +
								"   cic.MineTypeID = mt.MineTypeID AND " +
								"   mt.TypeName <> 'None' AND " +
								"   trcti.TRYearID = @p0", trYearID).ToList().Count() > 0;

			if (isNonNoneMineTypes)
			{
				var dtcOtherCategoryItems = db.Database
					.SqlQuery<TRCTCItem>(TRCTCITEM_SELECT_CTDTC_TO_MAP_BY_TRYEAR_GROUP, trYearID, "CTC_O")
					.ToList();
				dtcItems.AddRange(dtcOtherCategoryItems);
			}

			return dtcItems;
		}
		#endregion TRCTC Selectors

	}
}
