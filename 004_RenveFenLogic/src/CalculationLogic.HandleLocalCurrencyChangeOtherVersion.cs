/*
 * Reacts to a change of a company's local currency for one tax period. It first tries for a lock,
 * then loads the calculation header, the tax period and the company's currencies. If a local
 * currency exists, it loads the period's dependent calculation, ledger, journal and disclosure
 * records and passes each one to LogLogic.LogChange. It then applies CompanyCurrency.Initialize to
 * that currency, saves, and runs four recalculations in a fixed order. The finally block releases
 * the lock only when this call acquired it and the lock is flagged once-off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model;
using System.Data.Entity;
using RenveFen.Logic.Global;
using Serilog;
using System.Data;
using RenveFen.Utilities;
using RenveFen.Data;
using RenveFen.Tracer;
using RenveFen.Framework.Model;
using System.Threading.Tasks;
using RenveFen.Utilities.Extensions;

namespace RenveFen.Logic
{
    public static partial class CalculationLogic
    {
        public static async Task HandleLocalCurrencyChange(IRenveFenDbContext db, int taxPeriodID, LockInfo lockInfo)
        {
            // The returned flag records whether this call obtained the lock; the finally block
            // checks it, so a lock held by someone else is never removed here.
            var (lockAcquired, screenLock) = await AccessLogic.TryGetLock(db, lockInfo);
            try
            {
                CalcHeader header = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, taxPeriodID);
                TaxPeriod taxPeriod = await DatabaseSelector.SelectTaxPeriod(db, taxPeriodID);
                List<CompanyCurrency> currencies = await DatabaseSelector.SelectCompanyCurrenciesByCompany(db, header.CompanyId);
                // Only the first currency flagged as local is used; if none is flagged, lcc is
                // null and the method does nothing further.
                CompanyCurrency lcc = currencies.FirstOrDefault(cc => cc.IsLocalCurrency);
                if (lcc != null)
                {
                    TaxYear taxYear = DatabaseSelector.SelectTaxYear(db, taxPeriod.TaxYearID);

                    List<CTCItem> ctcs = DatabaseSelector.TrackCTCItems(db, header.Id);
                    RTCHeader rtcHeader = DatabaseSelector.TrackRTCHeaderByCalcHeader(db, header.Id);
                    List<RTCItem> rtcs = DatabaseSelector.TrackRTCItems(db, rtcHeader.RTCHeaderID);
                    List<DTCItem> dtcs = DatabaseSelector.TrackDTCItems(db, header.Id);

                    DTFCA dtfca = DatabaseSelector.TrackDTFCAByCalculation(db, header.Id);
                    // The return value is not kept; the call is made only for its effect on db.
                    FetchHelper.TrackDTCHistoryByCalculation(db, header.Id);

                    CTLHeader ctlHeader = DatabaseSelector.SelectCTLHeaderByTaxPeriod(db, taxPeriodID);
                    List<CTLItem> ctls = DatabaseSelector.TrackCTLItems(db, ctlHeader.CTLHeaderID);

                    RTLHeader rtlHeader = DatabaseSelector.SelectRTLHeaderByTaxPeriod(db, taxPeriodID);
                    List<RTLItem> rtls = DatabaseSelector.TrackRTLItems(db, rtlHeader.RTLHeaderID);

                    GLRHeader glrHeader = DatabaseSelector.SelectGLRHeaderByCompanyTaxPeriod(db, header.CompanyId, taxPeriodID);
                    List<GLRItem> glrs = DatabaseSelector.TrackGLRItems(db, glrHeader.GLRHeaderID);
                    List<GLRJournal> glrj = DatabaseSelector.TrackGLRJournals(db, glrHeader.GLRHeaderID);

                    DISBSHeader disbs = DatabaseSelector.SelectDISBSHeaderByCompanyTaxPeriod(db, header.CompanyId, taxPeriodID);
                    // Items are matched through their view's header ID rather than a direct header
                    // key, so all items under this company's disclosure header are loaded.
                    var disbsItems = db.DISBSItem.Where(x => x.DISBSView.DISBSHeaderID == disbs.DISBSHeaderID).ToList();

                    DDTHeader ddt = DatabaseSelector.SelectDDTHeaderByCompanyTaxPeriod(db, header.CompanyId, taxPeriodID);
                    var ddts = db.DDTItem.Where(x => x.DDTView.DDTHeaderID == ddt.DDTHeaderID).ToList();

                    TaxJournalHeader tjh = DatabaseSelector.SelectTaxJournalHeaderByCalculation(db, header.Id);
                    List<TaxJournalItem> tjs = DatabaseSelector.TrackTaxJournalItems(db, tjh.TaxJournalHeaderID);

                    // These logging calls all run before the currency update and the save, so each
                    // entity is passed in the state it was loaded in. The header-level records
                    // rtcHeader and dtfca are logged once each, and every list is logged item by
                    // item.
                    foreach (CTCItem ctc in ctcs) LogLogic.LogChange(db.TransactionID, ctc.CTCItemID, lockInfo.UserID, ctc, LogChange);
                    LogLogic.LogChange(db.TransactionID, rtcHeader.RTCHeaderID, lockInfo.UserID, rtcHeader, LogChange);
                    foreach (RTCItem rtc in rtcs) LogLogic.LogChange(db.TransactionID, rtc.RTCItemID, lockInfo.UserID, rtc, LogChange);
                    foreach (DTCItem dtc in dtcs) LogLogic.LogChange(db.TransactionID, dtc.DTCItemID, lockInfo.UserID, dtc, LogChange);
                    LogLogic.LogChange(db.TransactionID, dtfca.DTFCAID, lockInfo.UserID, dtfca, LogChange);
                    foreach (CTLItem ctl in ctls) LogLogic.LogChange(db.TransactionID, ctl.CTLItemID, lockInfo.UserID, ctl, LogChange);
                    foreach (RTLItem rtl in rtls) LogLogic.LogChange(db.TransactionID, rtl.RTLItemID, lockInfo.UserID, rtl, LogChange);
                    foreach (GLRItem glr in glrs) LogLogic.LogChange(db.TransactionID, glr.GLRItemID, lockInfo.UserID, glr, LogChange);
                    foreach (GLRJournal glrjj in glrj) LogLogic.LogChange(db.TransactionID, glrjj.GLRJournalID, lockInfo.UserID, glrjj, LogChange);
                    foreach (DISBSItem disbsItem in disbsItems) LogLogic.LogChange(db.TransactionID, disbsItem.DISBSItemID, lockInfo.UserID, disbsItem, LogChange);
                    foreach (DDTItem ddtItem in ddts) LogLogic.LogChange(db.TransactionID, ddtItem.DDTItemID, lockInfo.UserID, ddtItem, LogChange);
                    foreach (TaxJournalItem tj in tjs) LogLogic.LogChange(db.TransactionID, tj.TaxJournalItemID, lockInfo.UserID, tj, LogChange);

                    // The local currency record is passed to CompanyCurrency.Initialize through
                    // InitHelper.ProxyWithCopyBack, with CloningLogic.LogClone also supplied.
                    InitHelper.ProxyWithCopyBack(lcc, CompanyCurrency.Initialize, Global.CloningLogic.LogClone);
                    
                    // Saving here writes the currency update and any tracked changes before the
                    // recalculations run on the same context.
                    await db.SaveChangesAsync();

                    // The order is CTC, then every DTC journal, then DTC, then the period journal;
                    // the last call takes the tax period ID, while the others take the calculation
                    // header ID.
                    await CalculateCTC(db, header.Id, lockInfo);
                    await CalculateAllDTCJournals(db, header.Id, lockInfo);
                    await CalculateDTC(db, header.Id, lockInfo);
                    await CalculateJournal(db, taxPeriodID, lockInfo);
                }
                else
                {
                    // With no local currency nothing is changed or saved, but the finally block
                    // still runs.
                    return;
                }
            }
            finally
            {
                // This runs on success, on the early return and on an exception; a lock that is
                // not once-off stays in place after the call.
                if (lockAcquired && lockInfo.OnceOff) await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }
    }
}
