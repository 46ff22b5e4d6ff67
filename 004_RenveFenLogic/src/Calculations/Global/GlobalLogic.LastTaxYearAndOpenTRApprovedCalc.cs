/*
 * Answers questions about a company's tax-year timeline and moves a return's calculation back to
 * the "Needs Adjustments" state. Every method uses the same tracing frame: when _logger is
 * non-null it records entry with argument names and values, then records leave with start and end
 * timestamps and either the result or the exception. A caught exception is logged and rethrown
 * with throw;, so the original stack is kept. Two methods order a company's tax years by EndDate
 * descending: one compares the latest year with a given period, the other passes the previous
 * year's latest period to GetEditableState. OpenTRApprovedCalc must get the lock first, then
 * checks roles, writes a state-history row and updates the state. It releases a once-off lock even
 * when that work fails.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;

using ArrayIndex = System.Int32;

using DevExpress.XtraEditors;

using AutoMapper;

using RenveFen.Data;
using RenveFen.Data.Grid;

using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;

using RenveFen.Logic.Global;

using RenveFen.Utilities;
using RenveFen.Utilities.Exceptions;

using RenveFen.Framework;

using System.Diagnostics;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;
using TRYear = RenveFen.Framework.Model.Entities.TRYear;

namespace RenveFen.Logic.Calculations.Global
{
    public static partial class GlobalLogic
    {
        /// <summary>
        /// Shared by every method in the partial class; each trace call checks it for null, so a
        /// null logger only turns tracing off and never changes results.
        /// </summary>
        static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter _logger = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(GlobalLogic));

        internal static async Task<bool> IsItTheLastCompanyTAxYearAndIsItUsedUp(IRenveFenDbContext db, int taxPeriodId, int companyId)
        {
            #region tracing

            // Raw Stopwatch ticks are taken before any work so both the success and exception
            // TraceLeave calls can report duration from the same start.
            long startTimestamp = Stopwatch.GetTimestamp();
            string[] argNames = null;
            object[] argValues = null;
            if ((object)_logger != null)
            {
                argNames = new string[] { "taxPeriodId", "companyId" };
                argValues = new object[] { taxPeriodId, companyId };
                _logger.TraceEnter("IsItTheLastCompanyTAxYearAndIsItUsedUp(IRenveFenDbContext, Int32, Int32)", new Tuple<string,string>[] { new Tuple<string,string>("traceLevel","1") }, argNames, argValues);
            }
            // Holds the result outside the try so the success TraceLeave can log it before the
            // return.
            bool outlogicalExpression = false;
            try {

            #endregion

            var taxYears = DatabaseSelector.SelectTaxYearsByCompany(db, companyId);

            // Descending EndDate order puts the company's latest tax year first.
            var lastCompanyTaxYear = taxYears.OrderByDescending(x => x.EndDate).FirstOrDefault();
            // Null when no period has this id, which sends the method to the false branch.
            var currentYear = await db.TaxPeriod.FirstOrDefaultAsync(x => x.TaxPeriodID == taxPeriodId);
            // Only end dates are compared, not ids: a period ending on day D counts as last when
            // the latest tax year also ends on D; an earlier end gives false.
            if (currentYear != null && lastCompanyTaxYear.EndDate == currentYear.EndDate)
            {
                outlogicalExpression = true;
            }
            else
            {
                outlogicalExpression = false;
            }

            #region tracing
            } catch (System.Exception ex) {
                // The exception is logged under the "$exception" name and rethrown unchanged.
                if ((object)_logger != null) _logger.TraceLeave("IsItTheLastCompanyTAxYearAndIsItUsedUp(IRenveFenDbContext, Int32, Int32)", new Tuple<string,string>[] { new Tuple<string,string>("traceLevel","1") }, startTimestamp, Stopwatch.GetTimestamp(), new string[] { "$exception" }, new object[] { ex });
                throw;
            }
            if ((object)_logger != null) _logger.TraceLeave("IsItTheLastCompanyTAxYearAndIsItUsedUp(IRenveFenDbContext, Int32, Int32)", new Tuple<string,string>[] { new Tuple<string,string>("traceLevel","1") }, startTimestamp, Stopwatch.GetTimestamp(), new string[] { null }, new object[] { outlogicalExpression });
            #endregion

            return outlogicalExpression;
        }
        internal static async Task<CalculationEditableState> IsTheLastPeriodOfTheLastTaxYearEditable(IRenveFenDbContext db, int companyId, int userId)
        {
            #region tracing

            long startTimestamp = Stopwatch.GetTimestamp();
            string[] argNames = null;
            object[] argValues = null;
            if ((object)_logger != null)
            {
                argNames = new string[] { "companyId", "userId" };
                argValues = new object[] { companyId, userId };
                _logger.TraceEnter("IsTheLastPeriodOfTheLastTaxYearEditable(IRenveFenDbContext, Int32, Int32)", new Tuple<string,string>[] { new Tuple<string,string>("traceLevel","1") }, argNames, argValues);
            }
            CalculationEditableState outIsEditable = default(CalculationEditableState);
            try {

            #endregion

            // Skip(1) after descending order picks the second-latest tax year: for years A, B, C
            // ending in that order, the sequence is C, B, A and B is taken. With fewer than two
            // years the result is null.
            var previousTaxYear = db.TaxYear.Where(x => x.CompanyID == companyId).OrderByDescending(z => z.EndDate).Skip(1).FirstOrDefault();
            TaxPeriod lastPeriod = null;
            if (previousTaxYear != null)
            {
                // Within that year, the period with the latest EndDate is taken.
                lastPeriod = db.TaxPeriod.Where(x => x.TaxYearID == previousTaxYear.TaxYearID).OrderByDescending(z => z.EndDate).FirstOrDefault();
            }

            if (lastPeriod != null)
            {
                // Editability is decided by GetEditableState for that period and this user.
                outIsEditable = await GetEditableState(db, lastPeriod.TaxPeriodID, userId);
            }
            else
            {
                // Null tells callers that either no previous tax year exists or it has no periods,
                // so they must handle a null state.
                outIsEditable = null;
            }

            #region tracing
            } catch (System.Exception ex) {
                if ((object)_logger != null) _logger.TraceLeave("IsTheLastPeriodOfTheLastTaxYearEditable(IRenveFenDbContext, Int32, Int32)", new Tuple<string,string>[] { new Tuple<string,string>("traceLevel","1") }, startTimestamp, Stopwatch.GetTimestamp(), new string[] { "$exception" }, new object[] { ex });
                throw;
            }
            if ((object)_logger != null) _logger.TraceLeave("IsTheLastPeriodOfTheLastTaxYearEditable(IRenveFenDbContext, Int32, Int32)", new Tuple<string,string>[] { new Tuple<string,string>("traceLevel","1") }, startTimestamp, Stopwatch.GetTimestamp(), new string[] { null }, new object[] { outIsEditable });
            #endregion

            return outIsEditable;
        }

        /// <summary>
        /// TR 9.1
        /// </summary>
        internal static async Task OpenTRApprovedCalc(IRenveFenDbContext db, int taxRetrunID, LockInfo lockInfo)
        {
            #region tracing

            long startTimestamp = Stopwatch.GetTimestamp();
            string[] argNames = null;
            object[] argValues = null;
            if ((object)_logger != null)
            {
                argNames = new string[] { "taxRetrunID", "lockInfo" };
                argValues = new object[] { taxRetrunID, lockInfo };
                _logger.TraceEnter("OpenTRApprovedCalc(IRenveFenDbContext, Int32, LockInfo)", new Tuple<string,string>[] { new Tuple<string,string>("traceLevel","1") }, argNames, argValues);
            }
            try {

            #endregion

            // The lock is taken before the inner try, so if this fails no lock removal is
            // attempted and the exception goes straight to the trace handler.
            await AccessLogic.GetLockOrFail(db, lockInfo);

            // Failures are held here so the once-off lock removal below still runs before the
            // error is rethrown.
            Exception lastException = null;
            try
            {
                //check if the user has the rights to do this
                string[] userRoles = await AccessLogic.GetRolesForUser(db, lockInfo.UserID);

                // Users holding either role may proceed; anyone else gets a ValidationException,
                // which is caught and rethrown after lock cleanup.
                if (!userRoles.Contains("Approver") && !userRoles.Contains("Reviewer"))
                    throw new ValidationException("Only a reviewer may perform a rollback.");


                // State ids are looked up by name in the loaded list instead of being fixed
                // numbers.
                List<CalculationState> list = DatabaseSelector.SelectAllCalculationStates(db);
                list.FilterByName("Needs Adjustments");
                list.FilterByName("Locked");

                // If no TRYear has this id, nothing is written and the method finishes without
                // error.
                TRYear tr = db.TRYear.FirstOrDefault(x => x.TRYearID == taxRetrunID);
                if (tr != null)
                {
                    // The history row is built before the state is overwritten, so PreviousStateID
                    // still holds the old state.
                    db.CalculationStateHistory.Add(new CalculationStateHistory()
                    {
                        TRYearID = tr.TRYearID,
                        PreviousStateID = tr.CalculationStateID,
                        NewStateID = list.FilterByName("Needs Adjustments").CalculationStateID,
                        ChangedUserID = lockInfo.UserID,
                    });
                    tr.CalculationStateID = list.FilterByName("Needs Adjustments").CalculationStateID;

                    tr.ModifiedByUserID = lockInfo.UserID;
                    tr.DateModified = DateTime.Now;
                    // One SaveChangesAsync persists the history insert and the state update
                    // together.
                    await db.SaveChangesAsync();
                }
            }
            catch (Exception ex)
            {
                lastException = ex;
            }
            // Once-off locks are released whether or not the work succeeded; other locks stay
            // held.
            if (lockInfo.OnceOff)
                await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);

            // ExceptionDispatchInfo rethrows the held exception with its original stack trace
            // instead of starting a new one.
            if (lastException != null)
                ExceptionDispatchInfo.Capture(lastException).Throw();
            #region tracing
            } catch (System.Exception ex) {
                if ((object)_logger != null) _logger.TraceLeave("OpenTRApprovedCalc(IRenveFenDbContext, Int32, LockInfo)", new Tuple<string,string>[] { new Tuple<string,string>("traceLevel","1") }, startTimestamp, Stopwatch.GetTimestamp(), new string[] { "$exception" }, new object[] { ex });
                throw;
            }
            // The method has no result, so null name and value arrays are passed.
            if ((object)_logger != null) _logger.TraceLeave("OpenTRApprovedCalc(IRenveFenDbContext, Int32, LockInfo)", new Tuple<string,string>[] { new Tuple<string,string>("traceLevel","1") }, startTimestamp, Stopwatch.GetTimestamp(), (string[])null, (object[])null);
            #endregion
        }

        internal static async Task RebuildStyleList(IRenveFenDbContext db)
        {
            #region tracing

            long startTimestamp = Stopwatch.GetTimestamp();
            string[] argNames = null;
            object[] argValues = null;
            if ((object)_logger != null)
            {
                // argNames and argValues stay null, so no arguments are logged here.
                _logger.TraceEnter("RebuildStyleList(IRenveFenDbContext)", new Tuple<string,string>[] { new Tuple<string,string>("traceLevel","1") }, argNames, argValues);
            }
            try {

            #endregion

            // The existing list object is emptied before the field is replaced; code still holding
            // that old reference sees an empty list, and if CreateStyleList throws the field keeps
            // the emptied list.
            _globalStyleList.Clear();
            _globalStyleList = await CreateStyleList(db);

            #region tracing
            } catch (System.Exception ex) {
                if ((object)_logger != null) _logger.TraceLeave("RebuildStyleList(IRenveFenDbContext)", new Tuple<string,string>[] { new Tuple<string,string>("traceLevel","1") }, startTimestamp, Stopwatch.GetTimestamp(), new string[] { "$exception" }, new object[] { ex });
                throw;
            }
            if ((object)_logger != null) _logger.TraceLeave("RebuildStyleList(IRenveFenDbContext)", new Tuple<string,string>[] { new Tuple<string,string>("traceLevel","1") }, startTimestamp, Stopwatch.GetTimestamp(), (string[])null, (object[])null);
            #endregion
        }
    }
}
