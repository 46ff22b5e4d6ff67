/*
 * Deletes one company currency, renumbers the company's remaining currencies and recalculates
 * forward from a date taken from the deleted row or, failing that, from another currency. The
 * delete runs under a lock that is taken before any read; a once-off lock is released in the
 * finally block, even when a step fails. Also builds compact XML of the user's accessible
 * companies whose chosen calc header has an accepted CT LOB header, and lists a company's calc
 * headers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities;
using CompanyCurrency = RenveFen.Framework.Model.Entities.CompanyCurrency;
using RenveFen.Data;
using System.Data.Entity;
using RenveFen.Logic.Global;
using System.Threading.Tasks;
using System.Runtime.ExceptionServices;
using System.Xml.Linq;

namespace RenveFen.Logic
{
    public static partial class CompanyLogic
    {
        public static async Task DeleteCompanyCurrency(IRenveFenDbContext db, int companyCurrencyID, LockInfo lockInfo)
        {

            // This call sits outside the try, so if getting the lock fails, the finally block
            // never runs and no lock is removed.
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                var thisCC = DatabaseSelector.TrackCompanyCurrency(db, companyCurrencyID);

                var theseCCs = await DatabaseSelector.SelectCompanyCurrenciesByCompany(db, thisCC.CompanyID);

                // Picks the recalculation date in this order: the deleted row's EndDate, then its
                // StartDate, then the highest-sequence other currency's EndDate or StartDate.
                // MIN_DATE stays only when no other currency exists.
                DateTime? recalculateFrom = RenveFen.Data.Company.MIN_DATE;
                if (thisCC.EndDate != null)
                {
                    recalculateFrom = thisCC.EndDate;
                }
                else if (thisCC.StartDate != null)
                {
                    recalculateFrom = thisCC.StartDate;
                }
                else
                {
                    var lastCompanyCurrency = theseCCs.Where(cc => cc.CompanyCurrencyID != companyCurrencyID).OrderByDescending(cc => cc.Sequence).FirstOrDefault();
                    if (lastCompanyCurrency != null)
                    {
                        if (lastCompanyCurrency.EndDate != null)
                        {
                            recalculateFrom = lastCompanyCurrency.EndDate;
                        }
                        else
                        {
                            recalculateFrom = (DateTime)lastCompanyCurrency.StartDate;
                        }
                    }
                }

                // A copy keeps the deleted row's ID and CompanyID for the renumbering and
                // recalculation after the save.
                CompanyCurrency removedCC = new CompanyCurrency().CopyValuesFrom(thisCC);

                db.CompanyCurrency.Remove(thisCC);

                LogLogic.LogDelete(db.TransactionID, thisCC, lockInfo.UserID);

                await db.SaveChangesAsync();

                // Remaining currencies are renumbered from 1 in the order the query returned them.
                // For example, with four rows and the second deleted, the other three get 1, 2 and
                // 3.
                int sequence = 1;
                foreach(var otherCC in theseCCs)
                {
                    if(otherCC.CompanyCurrencyID != removedCC.CompanyCurrencyID)
                    {
                        // Each change goes through a tracked entity and is logged under the same
                        // transaction as the delete.
                        otherCC.ProxyWithCopyBack(c => db.TrackCompanyCurrency(c.CompanyCurrencyID), c =>
                        {
                            c.Sequence = sequence;
                            LogLogic.LogChange(db.TransactionID, c.CompanyCurrencyID, lockInfo.UserID, c);
                        });

                        sequence++;
                    }
                }
                // The second save persists the renumbering, after the delete has already been
                // saved.
                await db.SaveChangesAsync();

                await _recalculateForward(db, removedCC.CompanyID, (DateTime)recalculateFrom, lockInfo);
            }
            finally
            {
                // Only once-off locks are released here; other locks stay with the caller.
                if (lockInfo.OnceOff)
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
        }

        public static async Task<string> GetApprovedCompanyListXML(IRenveFenDbContext db, int currentUserID)
        {
            var companies = await FetchHelper.SelectCompaniesAccessibleByUser(db, currentUserID);

            var taxPeriods = DatabaseSelector.SelectAllTaxPeriods(db);

            var calcHeaders = await DatabaseSelector.SelectAllCalcHeaders(db);

            var ctLobs = DatabaseSelector.SelectAllCTLOBHeaders(db);

            var list = new XmlList("cl");
            foreach (var company in companies)
            {
                // Newest tax period first, so the loop stops at the latest period that qualifies.
                var theseTaxPeriods = FetchHelper.SelectTaxPeriodsByCompany(db, company.CompanyID).OrderByDescending(p => p.StartDate);

                CalcHeader calcHeaderToUse = null;
                foreach (var thisPeriod in theseTaxPeriods)
                {
                    var thisCalcHeader = calcHeaders.FilterByTaxPeriod(thisPeriod.TaxPeriodID);
                    // A calc header qualifies only if it has a creator and its opening balances
                    // are entered.
                    if (thisCalcHeader.CreatedByUserID != 0 && thisCalcHeader.OpeningBalancesEntered)
                    {
                        calcHeaderToUse = thisCalcHeader;
                        break;
                    }
                }

                if (calcHeaderToUse != null && ctLobs.FilterByCompany(calcHeaderToUse.CompanyId).IsAccepted)
                {
                    var dataCompany = new RenveFen.Data.Company().CopyFrom(company);
                    // Missing dates are filled with MIN_DATE and DateTime.MaxValue, so every
                    // exported company carries both bounds.
                    if (!dataCompany.AcquisitionDate.HasValue) dataCompany.AcquisitionDate = RenveFen.Data.Company.MIN_DATE;
                    if (!dataCompany.DisposalDate.HasValue) dataCompany.DisposalDate = DateTime.MaxValue;

                    list.Add(dataCompany);
                }
            }

            // DisableFormatting writes the XML on one line, without indentation.
            return list.ToXML().ToString(SaveOptions.DisableFormatting);
        }

        public static async Task<List<CalcHeader>> GetCompaniesTaxCalcHeaders(IRenveFenDbContext db, int companyId)
        {
            // Returns every calc header for the company across all tax periods, or an empty list
            // if there are none.
            return await db.CalcHeader.Where(x => x.CompanyId == companyId).ToListAsync();
        }
    }
}
