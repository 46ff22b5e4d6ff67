/*
 * Accepts the royalty tax liability opening balance for a tax period. It takes a lock, then
 * records the last tax year of the opening-balance history on the company's opening-balance header
 * and saves it. Next it either continues the RTL through CalculationLogic or copies
 * opening-balance values into the period's RTL items. It finishes by recalculating the RTL and
 * then the journal, and it releases a once-off lock in every case.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;
using System.Collections.Generic;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using CalculationTemplate = RenveFen.Framework.Model.Entities.CalculationTemplate;
using TaxYear = RenveFen.Framework.Model.Entities.TaxYear;

namespace RenveFen.Logic
{
    public static partial class RTLLogic
    {
        //---------------------------
        // RTL

        /// <summary>
        /// Accept RTL OB
        /// </summary>
        /// <param name="db"></param>
        /// <param name="taxPeriodID"></param>
        /// <param name="lockInfo"></param>
        /// <returns></returns>
        public static async Task AcceptRTL(IRenveFenDbContext db, int taxPeriodID, LockInfo lockInfo)
        {
            // The lock is taken before the try block, so if this call fails the finally block does
            // not run and no screen lock is removed.
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                CalcHeader calcHeader = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, taxPeriodID);
                var rtlOBHeaderToUpdate = DatabaseSelector.TrackRTLOBHeaderByCompany(db, calcHeader.CompanyId);

                // Update OB
                List<TaxYear> taxYearsForRTLOBHistory = FetchHelper.SelectTaxYearsForRTLOBHistoryByRTLOBHeader(db, rtlOBHeaderToUpdate.RTLOBHeaderID);
                // The last entry in the order FetchHelper returns becomes the accepted year; an
                // empty history gives null here.
                TaxYear obRTLLastAcceptedYear = taxYearsForRTLOBHistory.LastOrDefault();

                // The header change goes through LogLogic.LogChange so it is logged. It is saved
                // at once, so it stays persisted even if a later step throws.
                LogLogic.LogChange(db.TransactionID, rtlOBHeaderToUpdate.RTLOBHeaderID, lockInfo.UserID, rtlOBHeaderToUpdate, o =>
                {
                    o.LastAcceptedTaxYearID = obRTLLastAcceptedYear.TaxYearID;
                });
                await db.SaveChangesAsync();

                RTLHeader rtlHeaderToUpdate = DatabaseSelector.SelectRTLHeaderByTaxPeriod(db, taxPeriodID);

                // A header whose CreatedByUserID is 0 goes to ContinueRTL with 0 as its third
                // argument. Any other header takes the copy branch below.
                if (rtlHeaderToUpdate.CreatedByUserID == 0)
                {
                    // Get OB
                    await CalculationLogic.ContinueRTL(db, taxPeriodID, 0, lockInfo);
                }
                else
                {
                    IEnumerable<RTLOBItem> rtlObItems = DatabaseSelector.SelectRTLOBItems(db, rtlOBHeaderToUpdate.RTLOBHeaderID);

                    IEnumerable<RTLItem> rtlItemsToUpdate = DatabaseSelector.TrackRTLItems(db, rtlHeaderToUpdate.RTLHeaderID);

                    IEnumerable<CalculationGroup> rtlObGroups = FetchHelper.SelectCalculationGroupsRTLByHeader(db, rtlHeaderToUpdate.RTLHeaderID);
                    IEnumerable<CalculationItem> rtlObCgItems = FetchHelper.SelectCalculationItemsRTLByRTLHeader(db, rtlHeaderToUpdate.RTLHeaderID);

                    // The template is looked up by this fixed name for the company. Its groups and
                    // the opening-balance items hold the IDs under which opening-balance values
                    // are stored.
                    CalculationTemplate rtlTemplate = DatabaseSelector.SelectCalculationTemplateByCompanyAndName(
                        db, calcHeader.CompanyId, "Royalty Tax Liability");
                    IEnumerable<CalculationGroup> rtlTemplateGroups = DatabaseSelector.SelectCalculationGroupsByTemplate(
                        db, rtlTemplate.CalculationTemplateID);
                    IEnumerable<CalculationItem> rtlTemplateCgItems = FetchHelper.SelectCalculationItemsRTLOBByRTLOBHeader(db,
                        rtlOBHeaderToUpdate.RTLOBHeaderID);

                    TaxJournalHeader journalHeader = DatabaseSelector.SelectTaxJournalHeaderByCalculation(db, calcHeader.Id);
                    FetchHelper.SelectCompanyJournalsByJournal(db, journalHeader.TaxJournalHeaderID);
                    string[] obJournalCodes = new string[] { "JN_20", "JN_21", "JN_22", "JN_23", "JN_24", "JN_26", "JN_27", "JN_25" };
                    // The listed journal codes are cleared on the calculation's journal header
                    // before any values are rewritten.
                    JournalLogic.ClearOBJournals(db, journalHeader, obJournalCodes);

                    // Every tracked RTL item is set to zero directly, without a log entry. An item
                    // that no copy below reaches therefore ends at zero.
                    foreach (RTLItem rtlItem in rtlItemsToUpdate)
                        rtlItem.Value = 0;

                    foreach (var rtlObGroup in rtlObGroups)
                    {
                        // Only taking OB group if it also exists in RTL template
                        CalculationGroup calcGroup = rtlTemplateGroups.FilterByCode(rtlObGroup.GroupCode);
                        var taxYearsToFilter = rtlItemsToUpdate.FilterHistoryRange();

                        var rtlObCgGroupItems = rtlObCgItems.FilterByGroup(rtlObGroup.CalculationGroupID).OrderBy(ci => ci.Sequence);

                        // A group with no calculation items is copied at group level, one item per
                        // tax year in the history range.
                        if (!rtlObCgGroupItems.Any())
                        {
                            foreach (int taxYear in taxYearsToFilter)
                            {
                                RTLItem rtlItemToUpdate = rtlItemsToUpdate.FilterByGroupAndTaxYear(rtlObGroup.CalculationGroupID, taxYear);
                                var obRTLItem = rtlObItems.FilterByGroupAndTaxYear(calcGroup.CalculationGroupID, taxYear);

                                // A value is copied only when both the target and the source have
                                // a nonzero CreatedByUserID. Otherwise the target keeps the zero
                                // set above.
                                if (rtlItemToUpdate.CreatedByUserID != 0 && obRTLItem.CreatedByUserID != 0)
                                    LogLogic.LogChange(db.TransactionID, rtlItemToUpdate.RTLItemID, lockInfo.UserID, rtlItemToUpdate, r =>
                                    {
                                        r.Value = obRTLItem.Value;
                                    });
                            }
                        }

                        var sortedRTLObCgItemsList = rtlTemplateCgItems.FilterByGroup(calcGroup.CalculationGroupID)
                            .OrderBy(ci => ci.Sequence).ToList();

                        foreach (var thisRTLGroupCalcItem in rtlObCgGroupItems)
                        {
                            // An RTL calculation item is paired with the template item that has
                            // the same FSCode and IsTotal. With no match the item is skipped, and
                            // with more than one match SingleOrDefault throws
                            // InvalidOperationException.
                            CalculationItem rtlTemplateCalcItem = sortedRTLObCgItemsList.SingleOrDefault(cgi =>
                                cgi.FSCode == thisRTLGroupCalcItem.FSCode && cgi.IsTotal == thisRTLGroupCalcItem.IsTotal);

                            // Find matching calcitem to map from OB to RTL
                            if (rtlTemplateCalcItem != null)
                            {
                                foreach (int taxYear in taxYearsToFilter)
                                {
                                    // The target is keyed by the RTL group and RTL item, and the
                                    // source by the template group and template item. For example,
                                    // an RTL item in group 12 takes its value from the item in the
                                    // matching template group that has the same FSCode and
                                    // IsTotal, for the same tax year.
                                    RTLItem rtlItemToUpdate = rtlItemsToUpdate.FilterByGroupTaxYearAndCalculationItem(rtlObGroup.CalculationGroupID, taxYear, thisRTLGroupCalcItem.CalculationItemID);
                                    var obRTLItem = rtlObItems.FilterByGroupTaxYearAndCalculationItem(calcGroup.CalculationGroupID, taxYear, rtlTemplateCalcItem.CalculationItemID);

                                    if (rtlItemToUpdate.CreatedByUserID != 0 && obRTLItem.CreatedByUserID != 0)
                                        LogLogic.LogChange(db.TransactionID, rtlItemToUpdate.RTLItemID, lockInfo.UserID, rtlItemToUpdate, r =>
                                        {
                                            r.Value = obRTLItem.Value;
                                        });
                                }
                            }
                        }
                    }

                    // A single save commits the resets, the copied values and their log entries.
                    await db.SaveChangesAsync();
                }

                // Both branches end here. The RTL is recalculated before the journal, which is
                // computed from the period's RTL.
                await CalculationLogic.CalculateRTL(db, taxPeriodID, lockInfo);
                await CalculationLogic.CalculateJournal(db, taxPeriodID, lockInfo);
            }
            finally
            {
                // Because this runs in finally, a once-off screen lock is removed even when an
                // earlier step throws.
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }
    }
}
