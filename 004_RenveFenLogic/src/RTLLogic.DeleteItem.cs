/*
 * Deletes one calculation item from a tax period's RTL data while holding the caller's lock, by
 * one of two paths chosen from the company's RTL OB header. If that header is accepted, it
 * detaches the item from the period's RTL worksheet, then for each tax year removes the matching
 * RTL item and its worksheet mapping, then removes the calculation item and saves once. Otherwise,
 * if the company's first RTL header has a CreatedByUserID of zero, it removes the matching RTL OB
 * items and the calculation item instead. Both delete paths then recalculate RTL and then the
 * journal, and a once-off lock is released in the finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;
using System.Threading.Tasks;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Data;
using RenveFen.Logic.Global;
using RenveFen.Data.Extensions;
using RenveFen.Utilities;

namespace RenveFen.Logic
{
    public static partial class RTLLogic
    {
        public static async Task DeleteItem(IRenveFenDbContext db, int taxPeriodID, long calculationItemID, LockInfo lockInfo)
        {
            // The lock is taken before the try, so a failure here skips the finally block and
            // never reaches RemoveScreenLock.
            await AccessLogic.GetLockOrFail(db, lockInfo);

            // Get the OBT RTL Header.
            //
            // !!! NOTE !!!
            //
            // I am assuming that an OBT RTL Header will either
            // a) Not exist at all, or
            // b) Exist and be empty
            //
            try
            {
                // The calculation header supplies the CompanyId that both header lookups below
                // depend on.
                var calcHeader = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, taxPeriodID);
                var obtRTLOBHeader = DatabaseSelector.SelectRTLOBHeaderByCompany(db, calcHeader.CompanyId);

                if (obtRTLOBHeader.IsAccepted)
                {
                    // We are modifying a RTL Worksheet
                    var rtlHeader = DatabaseSelector.SelectRTLHeaderByTaxPeriod(db, taxPeriodID);
                    // The id returned by _detachRTLItem, not the calculationItemID argument, is
                    // what locates the calculation item on the RTL worksheet in the next step.
                    var rtlItemID = await RTLLogic._detachRTLItem(db, rtlHeader.RTLHeaderID, calculationItemID, lockInfo);

                    var calculationItem = EnumerableFilter.FilterItem(FetchHelper.SelectCalculationItemsRTLByRTLHeader(db, rtlHeader.RTLHeaderID), rtlItemID);

                    var rtlItems = DatabaseSelector.TrackRTLItems(db, rtlHeader.RTLHeaderID);
                    var taxYearList = FetchHelper.SelectTaxYearsForRTLHistoryByRTLHeader(db, rtlHeader.RTLHeaderID);
                    var calculationGroups = FetchHelper.SelectCalculationGroupsRTLByHeader(db, rtlHeader.RTLHeaderID);
                    var calculationGroup = EnumerableFilter.FilterByCode(calculationGroups, "RTL_H");
                    // Mappings are loaded for the tax period (type "TP") and narrowed to "RTL", so
                    // only this period's RTL worksheet mappings are candidates for removal.
                    var worksheetMappings = EnumerableFilter.FilterByType(DatabaseSelector.TrackWorksheetMappingsByCalculationTypeAndID(db, "TP", taxPeriodID), "RTL");

                    foreach (var taxYear in taxYearList)
                    {
                        var rtlItem = EnumerableFilter.FilterByGroupTaxYearAndCalculationItem(rtlItems, calculationItem.CalculationGroupID, taxYear.TaxYearID, calculationItem.CalculationItemID);
                        // A match with CreatedByUserID of zero is skipped, so tax years without a
                        // stored item for this group and calculation item delete nothing.
                        if (rtlItem.CreatedByUserID != 0)
                        {
                            // The mapping is looked up by the RTL item's id and removed before the
                            // item it points at, and only if its own CreatedByUserID is non-zero.
                            var worksheetMapping = EnumerableFilter.FilterDetail(worksheetMappings, "RTL", string.Empty, rtlItem.RTLItemID);
                            if (worksheetMapping.CreatedByUserID != 0)
                            {
                                db.WorksheetMapping.Remove(worksheetMapping);
                                LogLogic.LogDelete(db.TransactionID, worksheetMapping, lockInfo.UserID);
                                // Dropping it from the local list keeps later tax-year iterations
                                // from matching an entity already marked for removal.
                                worksheetMappings.Remove(worksheetMapping);
                            }
                            db.RTLItem.Remove(rtlItem);
                            LogLogic.LogDelete(db.TransactionID, rtlItem, lockInfo.UserID);

                            // Removing the item from the local list as well keeps later filters
                            // over rtlItems from returning it again.
                            rtlItems.Remove(rtlItem);
                        }
                    }

                    // The item is fetched again through the tracking selector so that Remove and
                    // LogDelete receive that tracked instance, not the one from the filtered list.
                    var trackCalculationItem = DatabaseSelector.TrackCalculationItem(db, calculationItem.CalculationItemID);
                    db.CalculationItem.Remove(trackCalculationItem);
                    LogLogic.LogDelete(db.TransactionID, trackCalculationItem, lockInfo.UserID);

                    // Now we save this lot
                    await db.SaveChangesAsync();

                }
                else if (DatabaseSelector.SelectFirstRTLHeaderByCompany(db, calcHeader.CompanyId).CreatedByUserID == 0)
                {
                    // Fetch calcitem from RTLOB worksheet
                    var calculationItem = EnumerableFilter.FilterItem(FetchHelper.SelectCalculationItemsRTLOBByRTLOBHeader(db, obtRTLOBHeader.RTLOBHeaderID), calculationItemID);
                    var obtRTLItems = DatabaseSelector.TrackRTLOBItems(db, obtRTLOBHeader.RTLOBHeaderID);
                    var taxYearList = FetchHelper.SelectTaxYearsForRTLOBHistoryByRTLOBHeader(db, obtRTLOBHeader.RTLOBHeaderID);
                    var calcTemplateRTL = DatabaseSelector.SelectCalculationTemplateByCompanyAndName(db, calcHeader.CompanyId, "Royalty Tax Liability");
                    var calcGroupsRTLOB = EnumerableFilter.FilterByCode(DatabaseSelector.SelectCalculationGroupsByTemplate(db, calcTemplateRTL.CalculationTemplateID), "RTL_H");

                    foreach (var taxYear in taxYearList)
                    {
                        // The group id comes from the calculation item itself, and each tax year
                        // of the RTL OB history is checked for a matching item.
                        var obtRTLItem = EnumerableFilter.FilterByGroupTaxYearAndCalculationItem(obtRTLItems, calculationItem.CalculationGroupID, taxYear.TaxYearID, calculationItem.CalculationItemID);

                        // As on the RTL path, a zero CreatedByUserID means no item is deleted for
                        // that tax year.
                        if (obtRTLItem.CreatedByUserID != 0)
                        {
                            db.RTLOBItem.Remove(obtRTLItem);
                            LogLogic.LogDelete(db.TransactionID, obtRTLItem, lockInfo.UserID);

                            obtRTLItems.Remove(obtRTLItem);
                        }
                    }

                    var trackCalculationItem = DatabaseSelector.TrackCalculationItem(db, calculationItem.CalculationItemID);
                    db.CalculationItem.Remove(trackCalculationItem);
                    LogLogic.LogDelete(db.TransactionID, trackCalculationItem, lockInfo.UserID);

                    // Now we save this lot
                    await db.SaveChangesAsync();
                }
                else
                {
                    // Neither condition holds, so nothing is deleted, saved or recalculated,
                    // though the finally block still runs.
                    return;
                }

                // Recalculate the tax period
                await CalculationLogic.CalculateRTL(db, taxPeriodID, lockInfo);
                // The journal is calculated after RTL, so it is built from the freshly
                // recalculated RTL figures.
                await CalculationLogic.CalculateJournal(db, taxPeriodID, lockInfo);

            }
            finally
            {
                // Only a once-off lock is released here; any other lock is left for the caller to
                // hold.
                if (lockInfo.OnceOff)
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
        }
    }
}
