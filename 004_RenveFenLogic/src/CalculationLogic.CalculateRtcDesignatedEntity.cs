/*
 * Recalculates the RTC for a group's designated entity in one tax period. It loads the period's
 * RTC header and calculation, finds the calculating company's taxpayer group, and requires that
 * company to be the group's designated entity. For each company in the group it finds the RTC
 * header whose tax period ends on the same date. It then builds a combined group report, reads a
 * per-column flag from it, and passes these results, with factories, report callbacks and a cache,
 * to DoDesignatedEntityRtcCalc.
 */
using DevExpress.XtraEditors;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using System.Windows.Forms;
using RenveFen.Data;
using Standard.Licensing;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Custom;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Reporting;
using RenveFen.Logic.Services;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Logic
{
	public static partial class CalculationLogic
	{
		public static async Task CalculateRtcDesignatedEntity(IRenveFenDbContext db, int taxPeriodId, LockInfo lockInfo)
		{
			var rtcHeader = DatabaseSelector.TrackRTCHeaderByTaxPeriod(db, taxPeriodId);

			//rtcHeader may not exist if no calculation has been run
			// do not attempt to calculate
			if (rtcHeader.CreatedByUserID == 0)
			{
				return;
			}

			var calculation = await DatabaseSelector.SelectCalcHeader(db, rtcHeader.CalcHeaderID);

			var thisCompany = db.Company.Include(company => company.CompanyGroup.Select(x => x.Group)).Single(
				x => x.CompanyID == calculation.CompanyId);
			
			// Single throws if the company belongs to no taxpayer group or to more than one.
			var groupId = thisCompany.CompanyGroup.Single(x => x.Group.IsTaxPayer).GroupID;

			var targetGroup = db.Group.Include(x => x.CompanyGroup.Select(y => y.Company)).Single(x => x.GroupID == groupId);

			var companies = targetGroup.CompanyGroup.Select(x => x.Company).ToList();

			var thisTaxPeriod = await DatabaseSelector.SelectTaxPeriod(db, calculation.TaxPeriodId);

			// A company that is not the designated entity gets an exception rather than the silent
			// return used for a missing header.
			if (targetGroup.DesignatedEntityCompanyID != thisCompany.CompanyID)
			{
				throw new InvalidOperationException("This division is not the designated entity.");
			}

			var companyIncomeCategoryCache = new CompanyIncomeCategoryCache(db);

			var targetIncomeCategories = FetchHelper.SelectIncomeCategoriesByRTCHeader(db, rtcHeader.RTCHeaderID);

			List<RTCHeader> matchingTaxPeriodRtcHeaders = new List<RTCHeader>();

			List<string> noMatchingCompanies = new List<string>();

			foreach (var company in companies)
			{
				//find company's tax period

				var taxPeriod = db.TaxPeriod.SingleOrDefault(x => x.TaxYear.CompanyID == company.CompanyID && x.EndDate == thisTaxPeriod.EndDate);

				// Companies without a period ending on the same EndDate are collected instead of
				// failing at once, so the error below names all of them.
				if (taxPeriod == null)
				{
					noMatchingCompanies.Add(company.CompanyName);

					continue;
				}

				// Single throws if the matched period has no RTC header or has several.
				var matchingRtcHeader = db.RTCHeader.Include(x => x.CalcHeader).Single(x => x.CalcHeader.TaxPeriodId == taxPeriod.TaxPeriodID);

				matchingTaxPeriodRtcHeaders.Add(matchingRtcHeader);
			}

			if (noMatchingCompanies.Any())
			{
				throw new InvalidOperationException("No matching tax period for company/companies " + string.Join(", ", noMatchingCompanies));
			}

			// The combined report covers every company in the group, the same companies used
			// for header matching.
			var reportResult = await GetCombinedRtc(db, lockInfo, thisTaxPeriod, companies);

			// Only the first alternative of the combined report is read.
			var altEntry = reportResult.Report.Alternatives.First();

			var alternative = altEntry.Value;

			var rtcKGroup = alternative.GetSection("RTC_K").GetChild("RTC_K");
			
			// Each column's value for this child at index 5 becomes that column's royalty
			// adjustment flag below.
			var rtcKCapexUtilisedCalcItem = rtcKGroup.GetChild(5);

			Reporting.Group rtcGroupJ = alternative.GetSection("RTC_J").GetChild("RTC_J");

			var rtcJGrossSalesCalcItem = rtcGroupJ.GetChild(3);

			CalcItem updatedRtcJGrossSalesCalcItem = null;
			
			ColumnGroupList columnGroupList = rtcKGroup.ColumnGroups;
			
			var workingColumns = columnGroupList.Columns.Where(x => x.Type == ColumnGroupListType.Figures).ToList();

			List<Column> updatedWorkingColumns = null;

			// Builds one entry per Figures column, in column order. A null export value stays
			// null, and a non-bool value throws InvalidCastException.
			var royaltyAdjustmentColumns = workingColumns.Select(x => new RoyaltyAdjustmentCalcData
			{
				RoyaltyAdjustmentApplicable = (bool?)x.GetExportValue(rtcKCapexUtilisedCalcItem)
			}).ToList();
			
			// The income factory gets every matched group header. The two report callbacks are
			// bound to the combined report's user and name.
			await DoDesignatedEntityRtcCalc(db, rtcHeader.RTCHeaderID, royaltyAdjustmentColumns,
				tuple => new PreviousYearIncomeData(tuple.Item1, "SALE_VALUE", tuple.Item2, db, matchingTaxPeriodRtcHeaders),
				tuple => new ResidentialCapexStartData(tuple.Item1, "CAPEX_ALLOW_FR", tuple.Item2, db),
				() => UpdateReport(db, reportResult.ReportUserId, reportResult.ReportName), () => VerifyPriceSensitiveWorkingValues(db, reportResult.ReportUserId, reportResult.ReportName), new CalcItemCache<RTCItem>(db), taxPeriodId);
		}
	}
}
