using MoreLinq;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using System.Web.Security;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities.Exceptions;

namespace RenveFen.Logic
{
    public static partial class ManagerLogic
    {
        private static LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(ManagerLogic));

        #region Currency

        public static async Task UpdateCurrency(IRenveFenDbContext db, Data.Currency currency, LockInfo lockInfo)
        {
            const int traceLevel = 1;
            log.TraceEnter(System.Reflection.MethodBase.GetCurrentMethod(), new System.Collections.Generic.Dictionary<string, string> {
                            {"traceLevel", traceLevel.ToString()},
                        });

            // The lock is acquired before the try block, so a failure to get it throws right away
            // and the release code below never runs.
            await AccessLogic.GetLockOrFail(db, lockInfo);
            Exception exception = null;
            try
            {
                var currentCurrency = DatabaseSelector.TrackCurrency(db, currency.ID);
                // LogChange applies the changes to the tracked entity and records them against the
                // transaction and user, so changes made outside it would not be logged.
                LogLogic.LogChange(db.TransactionID, currentCurrency.CurrencyID, lockInfo.UserID, currentCurrency, c => { c.ConvertRate = currency.ConvertRate; c.HasLocalCurrencyOverride = currency.HasLocalCurrencyOverride; });
                await db.SaveChangesAsync();
            }
            catch (Exception ex)
            {
                exception = ex;
            }
            // The one-off lock is released whether or not the update failed, so a failed save
            // still frees the screen. The error is then rethrown with its original stack trace.
            if (lockInfo.OnceOff)
                await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            if (exception != null)
                ExceptionDispatchInfo.Capture(exception).Throw();

            log.TraceLeave(System.Reflection.MethodBase.GetCurrentMethod(), new System.Collections.Generic.Dictionary<string, string> {
                            {"traceLevel", traceLevel.ToString()},
                        });
        }
        #endregion

        #region Session
        #endregion

        #region ER Item


#if OTHER_VERSION // another copy of this member is built from ManagerLogic.cs
        public static async Task UpdateERItem(IRenveFenDbContext db, long erItemID, decimal oValue, decimal aValue, decimal cValue, LockInfo lockInfo)
        {
            const int traceLevel = 1;
            log.TraceEnter(System.Reflection.MethodBase.GetCurrentMethod(), new System.Collections.Generic.Dictionary<string, string> {
                            {"traceLevel", traceLevel.ToString()},
                        });

            await AccessLogic.GetLockOrFail(db, lockInfo);
            Exception exception = null;
            try
            {
                var modifiedErs = new List<ERItem>();
                var recalculateOns = new List<ERItem>();
                // The A value update returns the items to recalculate on, while the O and C
                // updates return the items they modified; Recalculate takes the two lists
                // separately.
                modifiedErs.AddRange(ManagerLogic.UpdateOER(db, erItemID, oValue, lockInfo));
                recalculateOns.AddRange(ManagerLogic.UpdateAER(db, erItemID, aValue, lockInfo));
                modifiedErs.AddRange(ManagerLogic.UpdateCER(db, erItemID, cValue, lockInfo));
                // Each of the three updaters may return the same item more than once, and O and C
                // can return the same one, so duplicates are dropped before recalculation to avoid
                // processing an item twice.
                modifiedErs = modifiedErs.Distinct().ToList();
                recalculateOns = recalculateOns.Distinct().ToList();
                await ManagerLogic.Recalculate(db, modifiedErs, recalculateOns, lockInfo);
            }
            catch (Exception ex)
            {
                exception = ex;
            }
            if (lockInfo.OnceOff)
                await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            if (exception != null)
                ExceptionDispatchInfo.Capture(exception).Throw();

            log.TraceLeave(System.Reflection.MethodBase.GetCurrentMethod(), new System.Collections.Generic.Dictionary<string, string> {
                            {"traceLevel", traceLevel.ToString()},
                        });
        }
#endif

        #endregion

        #region Income Category


        public static async Task UpdateIncomeCategory(IRenveFenDbContext db, Data.IncomeCategory ic, LockInfo lockInfo)
        {
            const int traceLevel = 1;
            log.TraceEnter(System.Reflection.MethodBase.GetCurrentMethod(), new System.Collections.Generic.Dictionary<string, string> {
                            {"traceLevel", traceLevel.ToString()},
                        });

            await AccessLogic.GetLockOrFail(db, lockInfo);
            Exception exception = null;

            try
            {
                var existingIncomeCategory = DatabaseSelector.TrackIncomeCategory(db, ic.ID);
                // The duplicate check runs before any company row is touched, so a rejected rename
                // leaves every company unchanged. It matches on code and description, so the same
                // description under another code is allowed.
                if (DatabaseSelector.SelectIncomeCategoriesByCode(db, ic.Code).Any(o => o.CategoryDescription == ic.Description)) throw new ValidationException("You cannot have two income categories with the same description");
                var companies = await DatabaseSelector.SelectAllCompanies(db);
                for (int i = 0; i < companies.Count; i++)
                {
                    var company = companies[i];
                    var categories = DatabaseSelector.SelectCompanyIncomeCategoriesByCompany(db, company.CompanyID);
                    bool hasCategory = false;
                    bool hasCategoryAlready = false;
                    int companyIncomeCategoryID = 0;

                    foreach (var category in categories)
                    {
                        // A single pass over the company's categories records both facts. If
                        // several rows match the old pair, only the last one's ID is kept.
                        if (category.CategoryCode == existingIncomeCategory.CategoryCode && category.CategoryDescription == existingIncomeCategory.CategoryDescription)
                        {
                            hasCategory = true;
                            companyIncomeCategoryID = category.CompanyIncomeCategoryID;
                        }
                        else if (category.CategoryCode == ic.Code && category.CategoryDescription == ic.Description)
                        {
                            hasCategoryAlready = true;
                        }
                    }

                    // A company is renamed only when it holds the old code and description and
                    // does not already hold the new pair. Renaming it anyway would give that
                    // company two identical categories. A company holding neither pair is left
                    // alone.
                    if (hasCategory && !hasCategoryAlready)
                    {
                        var companyIncomeCategory = DatabaseSelector.TrackCompanyIncomeCategory(db, companyIncomeCategoryID);
                        LogLogic.LogChange(db.TransactionID, companyIncomeCategory.CompanyIncomeCategoryID, lockInfo.UserID, companyIncomeCategory, c => { c.CategoryCode = ic.Code; c.CategoryDescription = ic.Description; });
                    }
                }
                // Only the description is copied onto the master category, while company rows also
                // take the new code. All tracked changes are saved together in one call, so a
                // failure keeps the whole rename from being saved.
                LogLogic.LogChange(db.TransactionID, existingIncomeCategory.IncomeCategoryID, lockInfo.UserID, existingIncomeCategory, e => { e.CategoryDescription = ic.Description; });
                await db.SaveChangesAsync();
            }
            catch (Exception ex)
            {
                exception = ex;
            }
            if (lockInfo.OnceOff)
                await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            if (exception != null)
                ExceptionDispatchInfo.Capture(exception).Throw();

            log.TraceLeave(System.Reflection.MethodBase.GetCurrentMethod(), new System.Collections.Generic.Dictionary<string, string> {
                            {"traceLevel", traceLevel.ToString()},
				        });
        }
        #endregion

        #region User

        public static async Task UpdateEmailAddress(IRenveFenDbContext db, string userName, string emailAddress, LockInfo lockInfo)
        {
            const int traceLevel = 2;
            log.TraceEnter(System.Reflection.MethodBase.GetCurrentMethod(), new System.Collections.Generic.Dictionary<string, string> {
                            {"traceLevel", traceLevel.ToString()},
                        });

            await AccessLogic.GetLockOrFail(db, lockInfo);
            Exception exception = null;

            try
            {
                // Connection pools are cleared before and after the membership tables are changed
                // directly.
                System.Data.SqlClient.SqlConnection.ClearAllPools();
                // A null address is stored as an empty string, so ToLower below always has a value
                // to work on.
                if (emailAddress == null)
                    emailAddress = string.Empty;

                //Get the user record
                var membershipUserRecord = db.aspnet_Users.FirstOrDefault(au => au.UserName == userName);
                // An unknown user name is not an error; the method just returns with nothing
                // changed.
                if (membershipUserRecord != null)
                {
                    //Get the membership record holding the email address
                    var membershipRecord = db.aspnet_Membership.FirstOrDefault(m => m.UserId == membershipUserRecord.UserId);
                    LogLogic.LogChange(db.TransactionID, membershipRecord.UserId.ToString(), lockInfo.UserID, membershipRecord, m => { m.Email = emailAddress; m.LoweredEmail = emailAddress.ToLower(); m.aspnet_Users.LastActivityDate = System.DateTime.Now; });
                    await db.SaveChangesAsync();
                    System.Data.SqlClient.SqlConnection.ClearAllPools();
                }
            }
            catch (Exception ex)
            {
                exception = ex;
            }
            if (lockInfo.OnceOff)
                await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            if (exception != null)
                ExceptionDispatchInfo.Capture(exception).Throw();

            log.TraceLeave(System.Reflection.MethodBase.GetCurrentMethod(), new System.Collections.Generic.Dictionary<string, string> {
                            {"traceLevel", traceLevel.ToString()},
                        });
        }
        #endregion

    }
}
