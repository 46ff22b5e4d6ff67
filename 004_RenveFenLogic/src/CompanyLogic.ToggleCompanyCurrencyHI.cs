/*
 * Adds a new currency-history row for a company by copying the spot rate and currency of the most
 * recent local-currency (LC) or foreign-currency (FC) change. It first checks the effective date
 * against the most recent non-HI row, then saves and recalculates forward from that date. All of
 * this runs under a lock taken first. A once-off lock is released even when the work fails, and
 * any failure is rethrown afterwards.
 */
using System;
using System.Collections.Generic;

using System.Linq;
using System.Runtime.ExceptionServices;

using RenveFen.Data;

using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using RenveFen.Utilities.Exceptions;
using CompanyCurrency = RenveFen.Framework.Model.Entities.CompanyCurrency;
using Company = RenveFen.Framework.Model.Entities.Company;

namespace RenveFen.Logic {
    public static partial class CompanyLogic {
        public static async System.Threading.Tasks.Task ToggleCompanyCurrencyHI(IRenveFenDbContext db, int companyID, bool changeLocal, DateTime effectiveDate, LockInfo lockInfo) {
            // The lock is taken outside the try, so if it fails nothing below runs and the
            // lock-release step is skipped too.
            await AccessLogic.GetLockOrFail(db, lockInfo);

            // Holds any failure so that the once-off lock can be released before the exception is
            // rethrown.
            Exception eToThrow = null;

            try {
                List<CompanyCurrency> companyCurrencies = await DatabaseSelector.SelectCompanyCurrenciesByCompany(db, companyID);
                
               
                // With no history, lastSequence stays 0 and the new row gets sequence 1; with
                // sequences 3 and 5 the new row gets 6.
                int lastSequence = 0;
                if (companyCurrencies.Count > 0) {
                    
                    lastSequence = companyCurrencies.Max(cc => cc.Sequence);

                }
                
                CompanyCurrency lastCC = null;

                // Picks the row to copy from: the LC-change row with the highest Sequence when
                // changeLocal is true, otherwise the highest FC-change row.
                if (changeLocal) {
                    lastCC = companyCurrencies.Where(cc => cc.ChangeLC).OrderBy(cc => cc.Sequence).LastOrDefault(); ;
                } else {
                    lastCC = companyCurrencies.Where(cc => cc.ChangeFC).OrderBy(cc => cc.Sequence).LastOrDefault();
                }
                
                CompanyCurrency lastHI = companyCurrencies.Where(cc => cc.ChangeHI).OrderBy(cc => cc.Sequence).LastOrDefault();

                CompanyCurrency lastHIConnected = companyCurrencies.Where(cc => !cc.ChangeHI).OrderBy(cc => cc.Sequence).LastOrDefault();

                if (lastHIConnected != null) {

                    // The comparison date falls back from StartDate to EndDate to MIN_DATE; a row
                    // with only an EndDate is checked against that EndDate.
                    DateTime date = RenveFen.Data.Company.MIN_DATE;
                    if (lastHIConnected.StartDate != null) {
                        date = lastHIConnected.StartDate.Value;
                    } else if (lastHIConnected.EndDate != null) {
                        date = lastHIConnected.EndDate.Value;
                    }

                    if (effectiveDate < date) {
                        throw new ValidationException("The effective date cannot be before the last currency event for this currency.");
                    }
                }

                CompanyCurrency newCompanyCurrency = db.CompanyCurrency.Create();
                db.CompanyCurrency.Add(newCompanyCurrency);
                LogLogic.LogChange(db.TransactionID, newCompanyCurrency.CompanyCurrencyID, lockInfo.UserID, newCompanyCurrency, c => {
                    c.Sequence = lastSequence + 1;
                    c.CompanyID = companyID;

                    if (changeLocal) {
                        c.ChangeLC = true;
                        c.ChangeFC = false;

                        // A throw here leaves the callback and is caught below, so
                        // SaveChangesAsync and the recalculation never run.
                        if (lastCC == null) {
                            throw new ValidationException("Unable to toggle LC/HI Currency as the function currency is not defined, because this company has no currency history.");
                        }

                        c.SpotRate = lastCC.SpotRate;
                        c.SpotRate = lastCC.SpotRate;

                        c.CurrencyID = lastCC.CurrencyID; ;
                    } else {
                        c.ChangeLC = false;
                        c.ChangeFC = true;

                        if (lastCC == null) {
                            throw new ValidationException("Unable to toggle LC/FC Currency as the local currency is not defined, because this company has no currency history.");
                        }

                        c.SpotRate = lastCC.SpotRate;
                        c.SpotRate = lastCC.SpotRate;

                        c.CurrencyID = lastCC.CurrencyID; ;
                    }

                    c.ChangeHI = lastHI == null ? false : !lastHI.ChangeHI;
                });
                // Recalculation from effectiveDate runs only after the save succeeds.
                await db.SaveChangesAsync();

                await CompanyLogic._recalculateForward(db, companyID, effectiveDate, lockInfo);
            } catch (Exception e) { eToThrow = e; }

            // Once-off locks are removed whether the work succeeded or failed.
            if (lockInfo.OnceOff) {
                await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }

            // Rethrowing through ExceptionDispatchInfo keeps the original stack trace.
            if (eToThrow != null) { ExceptionDispatchInfo.Capture(eToThrow).Throw(); }
        }
    }
}
