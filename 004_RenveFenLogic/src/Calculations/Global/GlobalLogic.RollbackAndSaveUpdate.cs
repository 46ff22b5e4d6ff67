/*
 * Rolls back a company's calculation for a tax period, stores the single application update
 * record, and saves encrypted e-mail server settings, all through the shared database context. The
 * rollback and e-mail methods follow the same sequence: take the lock with
 * AccessLogic.GetLockOrFail, do the work inside an inner try that only records an exception,
 * release a once-off screen lock, then rethrow the recorded exception with its original stack.
 * Each public method wraps its body in trace enter and leave calls on the shared Log, and logs
 * then rethrows any exception.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Accrual.CFC;
using RenveFen.Logic.Global;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using RenveFen.Utilities.Communications;
using RenveFen.Utilities.Exceptions;
using EmailServerInfo = RenveFen.Utilities.Communications.EmailServerInfo;

namespace RenveFen.Logic.Calculations.Global
{
    public static partial class GlobalLogic
    {
        /// <summary>
        /// Used by the three methods below for trace enter, leave and exception records.
        /// </summary>
        private static readonly LoggerAdapter Log = LogManagerAdapter.GetLogger(typeof(GlobalLogic));

        public static async Task RollbackCalculation(IRenveFenDbContext db, int companyId, int taxPeriodId, LockInfo lockInfo)
        {
            Log.TraceEnter(new TraceTag { Name = "traceLevel", Value = "1" });
            try
            {
                // Runs before the inner try, so a failure to get the lock goes straight to the
                // outer catch and skips the screen-lock release below.
                await AccessLogic.GetLockOrFail(db, lockInfo);
                // Holds the failure from the inner block so the once-off lock can be released
                // before the failure is rethrown.
                Exception innerException = null;
                try
                {
                    var roles = await AccessLogic.GetRolesForUser(db, lockInfo.UserID);
                    // Users with either the Approver or the Reviewer role pass; anyone else gets a
                    // ValidationException, which still reaches the lock release below.
                    if (!roles.Contains("Approver") && !roles.Contains("Reviewer"))
                    {
                        throw new ValidationException("Only a reviewer may perform a rollback.");
                    }

                    var calculationStates = DatabaseSelector.SelectAllCalculationStates(db);
                    var rejectedState = calculationStates.FilterByName("Needs Adjustments");
                    var lockedState = calculationStates.FilterByName("Locked");

                    RenveFen.Framework.Model.Entities.TaxPeriod taxPeriod;
                    // A positive id selects that period directly; zero or a negative id, including
                    // the -1 checked below, falls back to the first tax period FetchHelper returns
                    // for the company.
                    if (taxPeriodId > 0)
                    {
                        taxPeriod = await DatabaseSelector.SelectTaxPeriod(db, taxPeriodId);
                    }
                    else
                    {
                        taxPeriod = FetchHelper.SelectTaxPeriodFirstByCompany(db, companyId);
                    }
                    var header = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, taxPeriod.TaxPeriodID);
                    // Periods are listed by the header's company with the newest end date first,
                    // so the loop below walks back from the most recent earlier period.
                    var taxPeriods = FetchHelper.SelectTaxPeriodsByCompany(db, header.CompanyId)
                        .OrderByDescending(tp => tp.EndDate)
                        .ToList();
                    // Deferred query that keeps only periods ending strictly before the
                    // rolled-back one and is evaluated when the loop runs.
                    var remainingTaxPeriods = taxPeriods.Where(x => x.EndDate < taxPeriod.EndDate);
                    var companyCurrencies = await DatabaseSelector.SelectCompanyCurrenciesByCompany(db, companyId);
                    // Only currency rows flagged ChangeLC that also have a start date take part in
                    // the matching below.
                    var companyCurrency = companyCurrencies.Where(cci => cci.ChangeLC && cci.StartDate.HasValue).ToList();

                    // The header is attached to the context and its change logged under the
                    // current transaction, with both actions passed to ProxyWithCopyBack as
                    // callbacks.
                    InitHelper.ProxyWithCopyBack(header, x => db.CalcHeader.Attach(x), x => LogLogic.LogChange(db.TransactionID, x.Id, lockInfo.UserID, x));

                    CfcOperations.RollbackIfNeeded(db, header.Id, lockInfo);

                    // SingleOrDefault throws if two qualifying currency rows share this period's
                    // end date, and that exception lands in the inner catch.
                    var matchingCompanyCurrency = companyCurrency.SingleOrDefault(x => x.EndDate == taxPeriod.EndDate); // CompanyCurrency holds its period end as EndDate (no TaxPeriod link in the model)

                    if (matchingCompanyCurrency != null)
                    {
                        InitHelper.ProxyWithCopyBack(matchingCompanyCurrency, x => db.CompanyCurrency.Attach(x), x => LogLogic.LogChange(db.TransactionID, x.CompanyCurrencyID, lockInfo.UserID, x));
                    }

                    // With -1 the company's tracked CTLOB header is logged and removed in the same
                    // transaction.
                    if (taxPeriodId == -1)
                    {
                        var ctlob = DatabaseSelector.TrackCTLOBHeaderByCompany(db, header.CompanyId);
                        LogLogic.LogChange(db.TransactionID, ctlob.CTLOBHeaderID, lockInfo.UserID, ctlob, x => db.CTLOBHeader.Remove(x));
                    }

                    // The same -1 case also logs and removes the company's tracked RTLOB header.
                    if (taxPeriodId == -1)
                    {
                        var rtlob = DatabaseSelector.TrackRTLOBHeaderByCompany(db, header.CompanyId);
                        LogLogic.LogChange(db.TransactionID, rtlob.RTLOBHeaderID, lockInfo.UserID, rtlob, x => db.RTLOBHeader.Remove(x));
                    }

                    foreach (var remainingTaxPeriod in remainingTaxPeriods)
                    {
                        var remainingHeader = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, remainingTaxPeriod.TaxPeriodID);
                        LogLogic.LogChange(db.TransactionID, remainingHeader.Id, lockInfo.UserID, remainingHeader, x => db.CalcHeader.Attach(x));

                        // A currency row belonging to the next period starts the day after this
                        // one ends: a period ending on day D matches a row whose start date is D
                        // plus one day.
                        var ec = companyCurrency.SingleOrDefault(e => e.StartDate == remainingTaxPeriod.EndDate.AddDays(1));

                        if (ec != null)
                        {
                            InitHelper.ProxyWithCopyBack(ec, x => db.CompanyCurrency.Attach(x), x => LogLogic.LogChange(db.TransactionID, x.CompanyCurrencyID, lockInfo.UserID, x));
                        }
                    }

                    // All attaches, removals and logged changes are committed together in this
                    // single save.
                    await db.SaveChangesAsync();
                }
                catch (Exception e)
                {
                    innerException = e;
                }
                // Once-off locks are released whether or not the work above succeeded.
                if (lockInfo.OnceOff)
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
                if (innerException != null)
                {
                    // Rethrows the recorded exception with its stack trace intact, so the outer
                    // catch logs it and passes it on.
                    ExceptionDispatchInfo.Capture(innerException).Throw();
                }
            }
            catch (Exception ex)
            {
                Log.TraceException(ex);
                throw;
            }
            // Reached only on success; a failed call leaves through the outer catch without a
            // leave record.
            Log.TraceLeave(new TraceTag { Name = "traceLevel", Value = "1" });
        }

        public static async Task SaveUpdate(IRenveFenDbContext db, string version, string desc, string filename, string[] file)
        {
            Log.TraceEnter(new TraceTag { Name = "traceLevel", Value = "1" });
            try
            {
                // Only one update row is kept: if none exists, one is created with id 1 and the
                // current local time; otherwise the existing row is overwritten.
                var update = DatabaseSelector.SelectUpdate(db);

                if (update == null)
                {
                    update = new Update { UpdateID = 1, DateCreated = DateTime.Now };
                    db.Update.Add(update);
                }
    
                update.Version = version;
                update.Description = desc;
                update.FileName = filename;
                // The file arrives as an array of strings and is combined by FileUtils.JoinFile
                // before it is stored.
                update.UpdateFile = FileUtils.JoinFile(file);

                await db.SaveChangesAsync();
            }
            catch (Exception ex)
            {
                Log.TraceException(ex);
                throw;
            }
            Log.TraceLeave(new TraceTag { Name = "traceLevel", Value = "1" });
        }

        public static async Task<bool> SetEmailServerInformation(IRenveFenDbContext db, EmailServerInfo emailServerInfo, LockInfo lockInfo)
        {
            Log.TraceEnter(new TraceTag { Name = "traceLevel", Value = "1" });
            try
            {
                await AccessLogic.GetLockOrFail(db, lockInfo);
                Exception innerException = null;
                bool success = true;
                try
                {
                    // The settings live in the reference code row whose Code is "E-mail Server";
                    // SingleOrDefault throws if more than one such row exists.
                    var rc = db.ReferenceCode.SingleOrDefault(x => x.Code == "E-mail Server");
                    if (rc == null)
                    {
                        rc = new RenveFen.Framework.Model.Entities.ReferenceCode();
                    }
                    // When the user name is non-empty the text is a comma followed by the name,
                    // otherwise it stays an empty string.
                    var val = new System.Text.StringBuilder()
                        .AppendWhen(() => (!string.IsNullOrEmpty(emailServerInfo.UserName)), (sb) => sb.Append("," + (emailServerInfo.UserName ?? "")))
                        .ToString();

                    // The value is encrypted before it is written to the row.
                    var encryptedValue = RenveFen.Framework.Security.Encryption.Encrypt(val);

                    rc.Value = encryptedValue;

                    await db.SaveChangesAsync();
                    // The in-memory EmailServer is replaced only after the save succeeds, so a
                    // failed save leaves it unchanged.
                    EmailServer = emailServerInfo;
                    success = true;
                }
                catch (Exception e)
                {
                    innerException = e;
                }
                if (lockInfo.OnceOff)
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
                if (innerException != null)
                {
                    ExceptionDispatchInfo.Capture(innerException).Throw();
                }
                Log.TraceLeave(new TraceTag { Name = "traceLevel", Value = "1" });
                return success;
            }
            catch (Exception ex)
            {
                Log.TraceException(ex);
                throw;
            }
        }
    }
}
