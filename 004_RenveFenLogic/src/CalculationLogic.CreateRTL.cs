/*
 * Builds an opening-balance header for a tax period from the company's "Royalty Tax Liability"
 * calculation template, creating one zero-valued entry per group, calculation item and tax year.
 * CreateRTL first loads the period's calculation and CTL headers, picks the tax years, creates the
 * header and then walks each template group, rebuilding the RTL_C group's items from the tax years
 * before its entries are made. Changes are saved after each RTL_C rebuild and once at the end.
 * Each call is traced on entry and on exit, with its elapsed time and its result or exception.
 */
using DevExpress.Data.Filtering;
using DevExpress.Spreadsheet;
using MoreLinq.Extensions;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Security.Policy;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities;

namespace RenveFen.Logic
{
	public static partial class CalculationLogic
	{
		private readonly static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter createRtlLogger = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(RenveFen.Logic.CalculationLogic));

		public static async System.Threading.Tasks.Task<RenveFen.Framework.Model.Entities.RTLOBHeader> CreateRTL(RenveFen.Framework.Model.IRenveFenDbContext db, System.Int32 taxPeriodID, RenveFen.Data.LockInfo lockInfo)
		{
			const string __tptup0 = "traceLevel",
			__tptup1 = "1";
			const string __tptmn = "CreateRTL(IRenveFenDbContext, Int32, LockInfo)";

			var __tptup = new System.Tuple<string, string>[1] { System.Tuple.Create<string, string>(__tptup0, __tptup1) };
			var __tpparn = new string[3] { "db", "taxPeriodID", "lockInfo" };
			var __tpparv = new object[3] { db, taxPeriodID, lockInfo };
			// The timestamp is taken before the entry trace, so the time given to both TraceLeave
			// calls covers the whole call, including a failed one.
			long __tpstart = System.Diagnostics.Stopwatch.GetTimestamp();
			createRtlLogger.TraceEnter(__tptmn, __tptup, __tpparn, __tpparv);

			RenveFen.Framework.Model.Entities.RTLOBHeader __tpres;
			try
			{
				RenveFen.Framework.Model.Entities.CalcHeader calculation = await RenveFen.Framework.Model.DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, taxPeriodID);
				RenveFen.Framework.Model.Entities.CTLHeader legacy = RenveFen.Framework.Model.DatabaseSelector.SelectCTLHeaderByTaxPeriod(db, taxPeriodID);

				RenveFen.Framework.Model.Entities.CalculationTemplate rt = RenveFen.Framework.Model.DatabaseSelector.SelectCalculationTemplateByCompanyAndName(db, calculation.CompanyId, "Royalty Tax Liability");

				List<RenveFen.Framework.Model.Entities.CalculationGroup> rtGroupings = RenveFen.Framework.Model.DatabaseSelector.SelectCalculationGroupsByTemplate(db, rt.CalculationTemplateID);
				List<RenveFen.Framework.Model.Entities.CalculationItem> rtItems = RenveFen.Framework.Model.FetchHelper.SelectCalculationItemsByTemplate(db, rt.CalculationTemplateID);

				List<RenveFen.Framework.Model.Entities.TaxYear> taxyearids;

				// A CTL header with CreatedByUserID 0 takes its tax years from the company's CTLOB
				// history; any other takes them from its own CTL history.
				if (legacy.CreatedByUserID == 0)
				{
					RenveFen.Framework.Model.Entities.CTLOBHeader ctlob = RenveFen.Framework.Model.DatabaseSelector.SelectCTLOBHeaderByCompany(db, calculation.CompanyId);
					taxyearids = RenveFen.Framework.Model.FetchHelper.SelectTaxYearsForCTLOBHistoryByCTLOBHeader(db, ctlob.CTLOBHeaderID);
				}
				else
				{
					// Skip(1) drops the first year of the CTL history, so a history of 5 years
					// yields 4.
					taxyearids = RenveFen.Framework.Model.FetchHelper.SelectTaxYearsForCTLHistoryByCTLHeader(db, legacy.CTLHeaderID).Skip(1).ToList();
				}

				RenveFen.Framework.Model.Entities.RTLOBHeader headerToMultiExport = CreateHelper.CreateRTLOBHeader(db, calculation.CompanyId, false, null, lockInfo, true);

				foreach (RenveFen.Framework.Model.Entities.CalculationGroup calculationGrouping in rtGroupings)
				{
					List<RenveFen.Framework.Model.Entities.CalculationItem> calculationItems = RenveFen.Framework.Model.EnumerableFilter.FilterForTemplateByGroup(rtItems, calculationGrouping.CalculationGroupID);

					// RTL_C ignores the template's stored items and gets one new item per tax year
					// except the last, described by that year and numbered from 1; with 4 tax
					// years it gets 3 items. With 1 tax year it gets none, and with 0 the loop
					// bound is -1 and the loop does not run.
					if (calculationGrouping.GroupCode == "RTL_C")
					{
						calculationItems = new List<RenveFen.Framework.Model.Entities.CalculationItem>();

						for (int i = 0; i < taxyearids.Count - 1; i++)
						{
							RenveFen.Framework.Model.Entities.TaxYear taxyear = taxyearids[i];

							RenveFen.Framework.Model.Entities.CalculationItem calculationItem = CreateHelper.CreateCalculationItem(db, calculationGrouping.CalculationGroupID, null, taxyear.Description, i + 1, true, taxyear.TaxYearID, lockInfo, false);

							calculationItems.Add(calculationItem);
						}

						// The new RTL_C items are persisted here, before their CalculationItemID
						// is read to create entries below.
						await db.SaveChangesAsync();
					}

					// A group with no items still gets one entry per tax year, with a null item;
					// this includes an RTL_C group built from a single tax year.
					if (calculationItems.Count == 0)
					{
						for (int i2 = 0; i2 < taxyearids.Count; i2++)
						{
							RenveFen.Framework.Model.Entities.TaxYear taxyear2 = taxyearids[i2];

							CreateHelper.CreateRTLOBItem(db, headerToMultiExport.RTLOBHeaderID, calculationGrouping.CalculationGroupID, null, taxyear2.TaxYearID, 0.0m, lockInfo, false);
						}
					}
					else
					{
						// Otherwise every item is paired with every tax year, so 3 items over 4
						// years give 12 entries, each starting at 0.
						foreach (RenveFen.Framework.Model.Entities.CalculationItem calculationItem2 in calculationItems)
						{
							for (int k = 0; k < taxyearids.Count; k++)
							{
								RenveFen.Framework.Model.Entities.TaxYear taxyear3 = taxyearids[k];

								CreateHelper.CreateRTLOBItem(db, headerToMultiExport.RTLOBHeaderID, calculationGrouping.CalculationGroupID, calculationItem2.CalculationItemID, taxyear3.TaxYearID, 0.0m, lockInfo, false);
							}
						}
					}
				}

				// A single save persists every entry created in the group loop.
				await db.SaveChangesAsync();

				__tpres = headerToMultiExport;
			}
			catch (System.Exception __tpex)
			{
				// On failure the exception is traced under the name "$exception" and then rethrown
				// unchanged.
				var __tpv0 = new string[1] { "$exception" };
				var __tpv1 = new object[1] { __tpex };
				createRtlLogger.TraceLeave(__tptmn, __tptup, __tpstart, System.Diagnostics.Stopwatch.GetTimestamp(), __tpv0, __tpv1);
				throw;
			}
			// On success the result is traced under a null name.
			var __tpz0 = new string[1] { null };
			var __tpz1 = new object[1] { __tpres };
			createRtlLogger.TraceLeave(__tptmn, __tptup, __tpstart, System.Diagnostics.Stopwatch.GetTimestamp(), __tpz0, __tpz1);
			return __tpres;
		}
	}
}
