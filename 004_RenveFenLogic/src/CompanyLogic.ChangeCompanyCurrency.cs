using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities.Comments;
using RenveFen.Utilities.WaitOperations;
using User = RenveFen.Framework.Model.Entities.User;
using CompanyCurrency = RenveFen.Framework.Model.Entities.CompanyCurrency;
using RenveFen.Utilities.Exceptions;

namespace RenveFen.Logic {
    
    /// <summary>
    /// Class providing core logic methods for various system functionality.
    /// </summary>
    public static partial class CompanyLogic {
        #region Change Local Currency
        /// <summary>
        /// Records a local or foreign currency change for a company, effective from effectiveDate,
        /// and recalculates tax periods from that date. The spot rate is stored only for local
        /// changes; foreign changes store null.
        /// </summary>
        public static async Task ChangeCompanyCurrency(IRenveFenDbContext db, Int32 companyId, Boolean changeLocal, int currencyID, DateTime effectiveDate, decimal spotRate, LockInfo lockInfo ) {
            // Step 1 Verify the lock 
            await AccessLogic.GetLockOrFail(db, lockInfo);

            // The lock is verified before this try, so a failed lock check never reaches the
            // finally that removes a once-off lock.
            try {
                List<CompanyCurrency> results = await db.SelectCompanyCurrenciesByCompany(companyId);

                // With no existing currency rows the new record gets sequence 1.
                int maxSequenceNumber = 0;
                if (results.Count > 0) {
                    maxSequenceNumber = results.Max((cc => cc.Sequence));
                }

                //  Validation logic - begin
                if (changeLocal) {
                    // If this is a local currency change, check that no tax period contains the effective date
                    if (db.SelectTaxPeriodsByCompany(companyId).Where(p => p.StartDate <= effectiveDate && p.EndDate >= effectiveDate).Any()) {
                        // Only a tax period that contains the effective date blocks the change.
                        throw new RenveFen.Utilities.Exceptions.ValidationException("The local currency cannot be changed within an existing tax period.");
                    }

                    // Check that the previous local currency change has been implemented before allowing a new change
                    CompanyCurrency lastCompanyCcyChange = results.Where((cc => cc.ChangeLC)).LastOrDefault();
                    // If the company has no earlier local currency change, LastOrDefault returns
                    // null and this check passes.
                    if (lastCompanyCcyChange != null && lastCompanyCcyChange.Implemented == false) {
                        throw new RenveFen.Utilities.Exceptions.ValidationException("The previous local currency change must be implemented before a new change can be made.");
                    }
                }
                // Validation logic - end

                CreateHelper.CreateCompanyCurrency(db, companyId, maxSequenceNumber + 1, changeLocal, !changeLocal, false, currencyID, effectiveDate, null,
                    changeLocal ? spotRate : (decimal?)null, !changeLocal, lockInfo, true);

                // Step 6 Recalculate all tax periods of the company
                await _recalculateForward(db, companyId, effectiveDate, lockInfo);
            }
            finally {
                // Step 7 Conditionally remove the lock from the screen
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }
        #endregion

        #region Set Initial Currency
        /// <summary>
        /// Sets the currency on the initial record, the one with no start or end date, and
        /// recalculates every tax period from Company.MIN_DATE.
        /// </summary>
        public static async Task ChangeInitialCompanyCurrency(
             IRenveFenDbContext db,
             Int32 companyID,
             Boolean changeLocal,
             int currencyID,
            LockInfo lockInfo) {
            // The role check runs only for local currency and happens before the lock is taken, so
            // a rejected user never touches the lock.
            if (changeLocal) {
                // Step 0 Admin check
                string[] userRoles = await AccessLogic.GetRolesForUser(db, lockInfo.UserID);
                if (!(userRoles.Contains("System Administrator") || userRoles.Contains("Super Administrator"))) {
                    throw new RenveFen.Utilities.Exceptions.ServerException("Only a system administrator can change the initial local currency.");

                }
            }

            // Step 1 Verify the lock 
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try {


                List<CompanyCurrency> results = await db.SelectCompanyCurrenciesByCompany(companyID);

                CompanyCurrency targetLocalCurrency = null;

                // Only the first matching undated row is updated; if several match, the others
                // stay unchanged.
                if (changeLocal) {
                    targetLocalCurrency = results.Where((cc => cc.StartDate == null && cc.EndDate == null)).Where((cc => cc.ChangeLC)).FirstOrDefault();
                } else {
                    targetLocalCurrency = results.Where((cc => cc.StartDate == null && cc.EndDate == null)).Where((cc => cc.ChangeFC)).FirstOrDefault();

                }
                InitHelper.ProxyWithCopyBack(targetLocalCurrency, InitHelper.CreateProxyCompanyCurrency, (ccy) => {
                    ccy.CurrencyID = currencyID;
                });

                // Saving before recalculation lets the forward pass read the new currency.
                await db.SaveChangesAsync();


                await _recalculateForward(
                    db,
                    companyID,
                    Data.Company.MIN_DATE,
                    lockInfo);
            }
            finally {
                // Step 7 Conditionally remove the lock from the screen
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }
        #endregion
    }
}
