using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Utilities.Exceptions;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using Trace = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter;
using BusinessActivity = RenveFen.Framework.Model.Entities.BusinessActivity;
using Currency = RenveFen.Framework.Model.Entities.Currency;

namespace RenveFen.Logic
{
    public static partial class CompanyLogic
    {
        private static readonly Tracer.Serilog.Adapters.LoggerAdapter Trc = Trace.GetLogger(typeof(CompanyLogic));

        public static async Task<bool> IsFunctionalCurrencyHyperInflationary(IRenveFenDbContext db, int companyID, DateTime periodStartDate)
        {
            using (Trc.TraceMethod(new Tuple<string, string>("traceLevel", "2")))
            {
                // ReSharper disable once PossibleLinqMultipleIteration
                var companyCurrencies = (await DatabaseSelector.SelectCompanyCurrenciesByCompany(db, companyID)).Where(c => c.StartDate <= periodStartDate).OrderByDescending(cc => cc.Sequence).ToList();
                // Picks the latest currency row flagged as a functional-currency change on or
                // before the date; with none, the threshold below falls back to sequence 0, so
                // every hyperinflation row qualifies.
                var lastCC = companyCurrencies.Where(cc => cc.ChangeFC).FirstOrDefault();
                var startHI = companyCurrencies.Where(ccur => ccur.ChangeHI && ccur.Sequence >= (lastCC?.Sequence ?? 0)).OrderByDescending(ccur => ccur.Sequence).FirstOrDefault();
                if (startHI == null)
                    return false;
                // ReSharper disable once ReplaceWithSingleAssignment.True
                return companyCurrencies.Where(ccur => ccur.Sequence > startHI.Sequence).OrderBy(ccur => ccur.Sequence).FirstOrDefault() == null;
            }
        }

        public static async Task ReCalculateCompany(IRenveFenDbContext db, int companyID, LockInfo lockInfo)
        {
            using (Trc.TraceMethod(new Tuple<string, string>("traceLevel", "1")))
            {
                // Roles are checked before the lock is taken, so a refused caller never acquires
                // or has to release a lock.
                var userRoles = await AccessLogic.GetRolesForUser(db, lockInfo.UserID);
                if (!userRoles.Contains("System Administrator") && !userRoles.Contains("Super Administrator"))
                    throw new ServerException("Only a system administrator can initiate a re-calculation of a company.");

                await AccessLogic.GetLockOrFail(db, lockInfo);

                // Any failure is held here rather than thrown at once, so a once-off lock is still
                // released before the caller sees the error.
                Exception exception = null;

                try
                {
                    // Starting at the company minimum date makes the forward recalculation cover
                    // the company's whole history.
                    await _recalculateForward(db, companyID, RenveFen.Data.Company.MIN_DATE, lockInfo);
                }
                catch (Exception e)
                {
                    exception = e;
                }

                if (lockInfo.OnceOff)
                {
                    await Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }

                if (exception != null)
                    ExceptionDispatchInfo.Capture(exception).Throw();
            }
        }

        public static async Task SetBusinessActivities(IRenveFenDbContext db, int companyID, List<BusinessActivity> businessActivities, LockInfo lockInfo)
        {
            using (Trc.TraceMethod(new Tuple<string, string>("traceLevel", "1")))
            {
                await AccessLogic.GetLockOrFail(db, lockInfo);
                Exception exception = null;

                try
                {
                    // Existing links are all removed and the new list inserted, so an empty list
                    // leaves the company with no business activities.
                    var currentCBAs = DatabaseSelector.SelectCompanyBusinessActivitiesByCompany(db, companyID).ToList();

                    if (currentCBAs.Count > 0)
                    {
                        foreach (var cba in currentCBAs)
                        {
                            // Each row is fetched again as a tracked entity before Remove, and the
                            // deletion is logged against the current transaction.
                            var cba_ = DatabaseSelector.TrackCompanyBusinessActivity(db, cba.CompanyBusinessActivityID);
                            db.CompanyBusinessActivity.Remove(cba_);
                            LogLogic.LogDelete(db.TransactionID, cba_, lockInfo.UserID);
                        }

                        // Deletions are saved before any inserts, so old and new links for the
                        // company never coexist in one save.
                        await db.SaveChangesAsync();
                    }

                    if (businessActivities.Count > 0)
                    {
                        foreach (var ba in businessActivities)
                        {
                            var cba = db.CompanyBusinessActivity.Create();
                            db.CompanyBusinessActivity.Add(cba);
                            // Fields are set inside LogChange so the values assigned are recorded
                            // in the change log for this user.
                            LogLogic.LogChange(db.TransactionID, cba.CompanyBusinessActivityID, lockInfo.UserID, cba, c =>
                            {
                                c.BusinessActivityID = ba.BusinessActivityId;
                                c.CompanyID = companyID;
                            });
                        }

                        await db.SaveChangesAsync();
                    }
                }
                catch (Exception e)
                {
                    exception = e;
                }

                if (lockInfo.OnceOff)
                {
                    await Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }

                if (exception != null)
                    ExceptionDispatchInfo.Capture(exception).Throw();
            }
        }

#if OTHER_VERSION // cannot compile as it stands: another program version (ReportLogic, _HyperCalc, DatabaseSelector.IsFunctionalCurrencyHyperInflationary, CompanyCurrency.CurrencyID_Local, Currency(a,b) declared nowhere); no other copy
        public static async Task ChangeStartDate(IRenveFenDbContext db, LockInfo lockInfo, DateTime effectiveDate, int companyID, bool changeLocal)
        {
            using (Trc.TraceMethod(new Tuple<string, string>("traceLevel", "1")))
            {
                await AccessLogic.GetLockOrFail(db, lockInfo);
                Exception exception = null;

                try
                {
                    // This is the latest currency row already in effect at the new date. First
                    // throws if none is; that error is held like any other and rethrown after the
                    // lock is released.
                    var cc = (await DatabaseSelector.SelectCompanyCurrenciesByCompany(db, companyID)).OrderByDescending(c => c.Sequence).First(c => effectiveDate >= c.StartDate);

                    // When the functional currency is being changed, the existing local currency
                    // is tested. Otherwise the functional currency is checked as of the new date.
                    bool hyperinflate = !changeLocal ? ReportLogic.IsHyperInflationary(new Currency(db, cc.CurrencyID_Local))
                        : DatabaseSelector.IsFunctionalCurrencyHyperInflationary(db, companyID, effectiveDate);

                    if (hyperinflate)
                    {
                        await _HyperCalc(db, lockInfo, companyID, effectiveDate, changeLocal);
                    }
                    else
                    {
                        // ChangeFC marks the row as a functional-currency change exactly when the
                        // local currency is not the one being changed.
                        LogLogic.LogChange(db.TransactionID, cc, lockInfo.UserID, c => { c.StartDate = effectiveDate; c.ChangeFC = !changeLocal; });
                        // Recalculation runs forward from the new date, so periods before it are
                        // left as they are.
                        await _recalculateForward(db, companyID, effectiveDate, lockInfo);
                    }
                }
                catch (Exception e)
                {
                    exception = e;
                }

                if (lockInfo.OnceOff)
                {
                    await Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }

                if (exception != null)
                    ExceptionDispatchInfo.Capture(exception).Throw();
            }
        }
#endif
    }
}
