/*
 * Builds royalty accrual journals for a tax period. It loads calculation items of group RTC_J at
 * sequence 3 that belong to the requested period or the one before it in the same tax year. These
 * are split into refined and unrefined categories, and each category's totals for the two periods
 * are passed to CalculateYearToDateJournal. CalculationLogicTracer reports entry, exit and any
 * exception, with timing.
 */
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using System;
using System.Linq;
using System.Data.Entity;
using System.Diagnostics;
using System.IO;

namespace RenveFen.Logic
{
    public static partial class CalculationLogic
    {
		public static void CalculateRoyaltyTaxJournals(IRenveFenDbContext db, int taxPeriodId, LockInfo lockInfo)
		{
			const string traceMethodName = "CalculateRoyaltyTaxJournals(IRenveFenDbContext, Int32, LockInfo)";
			var parameterNames = new[] { "db", "taxPeriodId", "lockInfo" };
			var parameterValues = new object[] { db, taxPeriodId, lockInfo };
			var traceConfiguration = new[] { Tuple.Create("traceLevel", "1") };
			long startTimestamp = 0;
			// startTimestamp stays 0 unless tracing is enabled at entry, and the later leave calls
			// pass that value through.
			if (CalculationLogicTracer.ShouldTrace(traceMethodName, traceConfiguration, parameterNames, parameterValues))
			{
				CalculationLogicTracer.TraceEnter(traceMethodName, traceConfiguration, parameterNames, parameterValues);
				startTimestamp = Stopwatch.GetTimestamp();
			}
			try
			{
				// The nested subquery keeps tax periods of the same tax year whose ID is no
				// greater than taxPeriodId, orders them by StartDate descending and takes two, so
				// items come from at most two periods. After loading, items whose category has a
				// null IsRefined are dropped, and the rest are grouped by IsRefined being true or
				// false.
				var groupedRoyaltyItems = db.RTCItem
					.Include(x => x.CompanyIncomeCategory)
					.Include(x => x.RTCHeader.CalcHeader.TaxPeriod)
					.Where(x => x.CalculationGroup.GroupCode == "RTC_J" && x.CalculationItem.Sequence == 3 &&
					db.RTCHeader.Where(rtcHeader => db.CalcHeader.Where(calcHeader =>
						db.TaxPeriod
						  .Where(taxPeriod => taxPeriod.TaxYearID == db.TaxPeriod.FirstOrDefault(y => y.TaxPeriodID == taxPeriodId).TaxYearID && taxPeriod.TaxPeriodID <= taxPeriodId)
						  .OrderByDescending(taxPeriod => taxPeriod.StartDate).Take(2)
						  .Select(taxPeriod => taxPeriod.TaxPeriodID).Contains(calcHeader.TaxPeriodId))
						.Select(y => y.Id).Contains(rtcHeader.CalcHeaderID))
					.Select(rtcHeader => rtcHeader.RTCHeaderID).Contains(x.RTCHeaderID))
					.ToList()
					.Where(x => x.CompanyIncomeCategory.IsRefined != null)
					.OrderByDescending(x => x.RTCHeader.CalcHeader.TaxPeriod.StartDate)
					.GroupBy(x => x.CompanyIncomeCategory.IsRefined == true)
					.ToList();

				// There are at most two groups, and each one produces its own journal.
				foreach (var group in groupedRoyaltyItems)
				{
					var journalCode = JournalService.RoyaltyRefinedAccrualJournalCode;
					if (!group.Key)
                    {
						journalCode = JournalService.RoyaltyUnrefinedAccrualJournalCode;
					}
					
					// Period groups keep the descending start-date order, so index 0 is the current period
					// and index 1 the previous one.
					var royaltyItems = group.GroupBy(x => x.RTCHeader.CalcHeader.TaxPeriodId).ToList();
					// The first period group supplies company, period and calc header. For
					// example, sums of 500 now and 300 before pass 500 and 300, and with a single
					// period the previous total is 0.
					var firstRecord = royaltyItems[0].First();
					var secondRecord = royaltyItems.Count > 1 ? royaltyItems[1] : null;

					CalculateYearToDateJournal(db, journalCode, firstRecord.RTCHeader.CalcHeader.CompanyId, firstRecord.RTCHeader.CalcHeader.TaxPeriodId, firstRecord.RTCHeader.CalcHeaderID, royaltyItems[0].Sum(x => x.CalculationValue), secondRecord?.Sum(x => x.CalculationValue) ?? 0, lockInfo);

				}

			}
			catch (Exception exception)
			{
				var exceptionNames = new[] { "$exception" };
				var exceptionValues = new object[] { exception };
				if (CalculationLogicTracer.ShouldTrace(traceMethodName, traceConfiguration, exceptionNames, exceptionValues))
				{
					CalculationLogicTracer.TraceLeave(traceMethodName, traceConfiguration, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
				}
				// Rethrowing keeps the original exception and stack trace.
				throw;
			}
			if (CalculationLogicTracer.ShouldTrace(traceMethodName, traceConfiguration, null, null))
			{
				CalculationLogicTracer.TraceLeave(traceMethodName, traceConfiguration, startTimestamp, Stopwatch.GetTimestamp(), null, null);
			}
		}
	}
}
