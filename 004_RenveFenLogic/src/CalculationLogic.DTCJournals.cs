using System;
using System.Diagnostics;
using System.Linq;
using System.Data.Entity;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using CompanyJournal = RenveFen.Framework.Model.Entities.CompanyJournal;

namespace RenveFen.Logic
{
    public static partial class CalculationLogic
    {
        /// <summary>
        /// Only emits enter and leave traces. No journal work is done here.
        /// </summary>
        public static async Task CalculateDTCJournal(IRenveFenDbContext db, long dtCalculationItemId, LockInfo lockInfo)
        {
            const string methodName = "CalculateDTCJournal(IRenveFenDbContext, Int64, LockInfo)";
            Tuple<string, string>[] traceParameters = { Tuple.Create("traceLevel", "2") };
            string[] parameterNames = { "db", "dtCalculationItemId", "lockInfo" };
            object[] parameterValues = { db, dtCalculationItemId, lockInfo };
            long startTimestamp = Stopwatch.GetTimestamp();

            if (CalculationLogicTracer.ShouldTrace(methodName, traceParameters, parameterNames, parameterValues))
                CalculationLogicTracer.TraceEnter(methodName, traceParameters, parameterNames, parameterValues);

            if (CalculationLogicTracer.ShouldTrace(methodName, traceParameters, null, null))
                CalculationLogicTracer.TraceLeave(methodName, traceParameters, startTimestamp, Stopwatch.GetTimestamp(), null, null);
        }

        public static async Task CalculateAllDTCJournals(IRenveFenDbContext db, int calcHeaderId, LockInfo lockInfo)
        {
            const string methodName = "CalculateAllDTCJournals(IRenveFenDbContext, Int32, LockInfo)";
            Tuple<string, string>[] traceParameters = { Tuple.Create("traceLevel", "2") };
            string[] parameterNames = { "db", "calcHeaderId", "lockInfo" };
            object[] parameterValues = { db, calcHeaderId, lockInfo };
            long startTimestamp = Stopwatch.GetTimestamp();

            if (CalculationLogicTracer.ShouldTrace(methodName, traceParameters, parameterNames, parameterValues))
                CalculationLogicTracer.TraceEnter(methodName, traceParameters, parameterNames, parameterValues);

            if (CalculationLogicTracer.ShouldTrace(methodName, traceParameters, null, null))
                CalculationLogicTracer.TraceLeave(methodName, traceParameters, startTimestamp, Stopwatch.GetTimestamp(), null, null);
        }

#if OTHER_VERSION // CalculateJournal: the copy built is CalculationLogic.CalculateJournal.cs (this one only traces)
        public static async Task CalculateJournal(IRenveFenDbContext db, int taxPeriodId, LockInfo lockInfo)
        {
            const string methodName = "CalculateJournal(IRenveFenDbContext, Int32, LockInfo)";
            Tuple<string, string>[] traceParameters = { Tuple.Create("traceLevel", "2") };
            string[] parameterNames = { "db", "taxPeriodId", "lockInfo" };
            object[] parameterValues = { db, taxPeriodId, lockInfo };
            long startTimestamp = Stopwatch.GetTimestamp();

            if (CalculationLogicTracer.ShouldTrace(methodName, traceParameters, parameterNames, parameterValues))
                CalculationLogicTracer.TraceEnter(methodName, traceParameters, parameterNames, parameterValues);

            if (CalculationLogicTracer.ShouldTrace(methodName, traceParameters, null, null))
                CalculationLogicTracer.TraceLeave(methodName, traceParameters, startTimestamp, Stopwatch.GetTimestamp(), null, null);
        }
#endif


        /// <summary>
        /// Finds or creates the year-to-date journal line for journalCode under the journal header
        /// of calcHeaderId, then sets its period and year-to-date debit and credit amounts.
        /// currentPeriodValue is taken as the cumulative year-to-date figure and
        /// previousPeriodValue as the cumulative figure before this period.
        /// </summary>
        private static void CalculateYearToDateJournal(IRenveFenDbContext db, string journalCode, int companyId, int taxPeriodId, int calcHeaderId, decimal currentPeriodValue, decimal previousPeriodValue, LockInfo lockInfo)
        {
            const string methodName = "CalculateYearToDateJournal(IRenveFenDbContext, String, Int32, Int32, Int32, Decimal, Decimal, LockInfo)";
            CompanyJournal currentTaxCompanyJournal;
            TaxJournalHeader taxJournalHeaderForCurrentTaxCalculationHeader;
            TaxJournalItem ytdTaxJournalItem;
            bool journalItemIsNew;
            string[] parameterNames =
            {
                "db",
                "journalCode",
                "companyId",
                "taxPeriodId",
                "calcHeaderId",
                "currentPeriodValue",
                "previousPeriodValue",
                "lockInfo"
            };
            object[] parameterValues =
            {
                db,
                journalCode,
                companyId,
                taxPeriodId,
                calcHeaderId,
                currentPeriodValue,
                previousPeriodValue,
                lockInfo
            };
            Tuple<string, string>[] traceParameters = { Tuple.Create("traceLevel", "2") };
            // The timestamp stays 0 unless the entry is traced, so the leave traces only get real
            // timings when tracing was on at entry.
            long startTimestamp = 0;
            if (CalculationLogicTracer.ShouldTrace(methodName, traceParameters, parameterNames, parameterValues))
            {
                CalculationLogicTracer.TraceEnter(methodName, traceParameters, parameterNames, parameterValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }
            try
            {
                // Single throws if there is no journal with this code for the company, or if there
                // is more than one. The exception reaches the catch below and is rethrown.
                currentTaxCompanyJournal = ((IQueryable<CompanyJournal>)db.CompanyJournal).Single(x => x.CompanyID == companyId && x.Code == journalCode);
                // The items and their company journals are loaded together with the header, so the
                // search for an existing line below runs in memory over that header's items.
                // Single fails unless exactly one header belongs to the calculation header.
                taxJournalHeaderForCurrentTaxCalculationHeader = ((IQueryable<TaxJournalHeader>)db.TaxJournalHeader).Include(x => x.TaxJournalItem.Select(y => y.CompanyJournal)).Single(x => x.CalcHeader.Id == calcHeaderId);
                journalItemIsNew = false;
                // An existing line is matched only by company journal. The tax period is set on
                // new lines but is not used in this match.
                ytdTaxJournalItem = taxJournalHeaderForCurrentTaxCalculationHeader.TaxJournalItem.FirstOrDefault(x => x.CompanyJournalID == currentTaxCompanyJournal.Id);
                if (ytdTaxJournalItem == null)
                {
                    journalItemIsNew = true;
                    ytdTaxJournalItem = new TaxJournalItem()
                    {
                        CompanyJournalID = currentTaxCompanyJournal.Id
                      ,
                        TaxJournalHeaderID = taxJournalHeaderForCurrentTaxCalculationHeader.TaxJournalHeaderID
                      ,
                        TaxPeriodID = new int?(taxPeriodId)
                      ,
                        CreatedByUserID = lockInfo.UserID
                      ,
                        DateCreated = System.DateTime.Now
                      ,
                        ModifiedByUserID = lockInfo.UserID
                      ,
                        DateModified = System.DateTime.Now
                    };
                    taxJournalHeaderForCurrentTaxCalculationHeader.TaxJournalItem.Add(ytdTaxJournalItem);
                }
                decimal yearToDateValue = currentPeriodValue;
                // The period movement is the change in the cumulative total, e.g. a year to date
                // of 1500 after 1200 gives a period value of 300, and 1200 after 1500 gives -300.
                decimal periodValue = yearToDateValue - previousPeriodValue;
                // The line is skipped only when nothing moves, the line already exists and it is
                // already zero. An existing non-zero line is still updated so that it can be
                // cleared back to zero.
                if (yearToDateValue != 0M || periodValue != 0M || journalItemIsNew || !ytdTaxJournalItem.IsZero())
                {
                    TaxJournalItem by = ytdTaxJournalItem;
                    decimal? newYearToDateDR = new decimal?(yearToDateValue);
                    decimal? newYearToDateCR = new decimal?(yearToDateValue);
                    // The four empty arguments leave the remaining compared values unset. The
                    // fields are written only when this returns true, so the modified user and
                    // time change only when JournalItemChange reports a change.
                    if (JournalItemChange(by, new decimal?(periodValue), new decimal?(periodValue), newYearToDateDR, newYearToDateCR, new decimal?(), new decimal?(), new decimal?(), new decimal?()))
                    {
                        ytdTaxJournalItem.YearToDateDRValue = yearToDateValue;
                        // Debit and credit are both set to the same value, both for year to date
                        // and for the period.
                        ytdTaxJournalItem.YearToDateCRValue = ytdTaxJournalItem.YearToDateDRValue;
                        ytdTaxJournalItem.DRValue = periodValue;
                        ytdTaxJournalItem.CRValue = ytdTaxJournalItem.DRValue;
                        ((ModifiedFieldsBaseObject)ytdTaxJournalItem).ModifiedByUserID = lockInfo.UserID;
                        ((ModifiedFieldsBaseObject)ytdTaxJournalItem).DateModified = System.DateTime.Now;
                    }
                }
                // This runs even when no field was set, so a new line added to the header
                // collection above is still saved when JournalItemChange returns false.
                db.SaveChanges();
            }
            catch (System.Exception ex)
            {
                // The exception is traced on leave and then rethrown unchanged, so callers see the
                // original failure and stack.
                parameterNames = new[] { "$exception" };
                parameterValues = new object[] { ex };
                traceParameters = new[] { Tuple.Create("traceLevel", "2") };
                if (CalculationLogicTracer.ShouldTrace(methodName, traceParameters, parameterNames, parameterValues))
                    CalculationLogicTracer.TraceLeave(methodName, traceParameters, startTimestamp, Stopwatch.GetTimestamp(), parameterNames, parameterValues);
                throw;
            }
            traceParameters = new[] { Tuple.Create("traceLevel", "2") };
            if (CalculationLogicTracer.ShouldTrace(methodName, traceParameters, null, null))
                CalculationLogicTracer.TraceLeave(methodName, traceParameters, startTimestamp, Stopwatch.GetTimestamp(), null, null);
        }
    }
}
