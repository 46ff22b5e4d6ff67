using MoreLinq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Logic.Global;
using RenveFen.Utilities;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using System.Linq.Expressions;
using System.Xml.Linq;
using Z.EntityFramework.Plus;
using static RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter;
using RenveFen.Logic.Calculations.Global;
using TRRTCHeader = RenveFen.Framework.Model.Entities.TRRTCHeader;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CompanyIncomeCategory = RenveFen.Framework.Model.Entities.CompanyIncomeCategory;

namespace RenveFen.Logic
{
    public static partial class TRRTCLogic
    {
#if NOT_YET_COMPILING // another model: TRRTCHeader.EngagementID/IsReadyForCalculation, db.SaveAsync, TaxReturnLogic.XmlTaxIT124, XmlFunctions exist nowhere
        public async static Task InitializeTRRTCData(IRenveFenDbContext db, int trYear, string engagementID)
        {
            TRRTCHeader trrtc = DatabaseSelector.SelectTRRTCHeaderByTRYear(db, trYear);

            trrtc.EngagementID = engagementID;
            // Marks the schedule so calculation may run on it; the header for the year is assumed
            // to exist.
            trrtc.IsReadyForCalculation = true;
            await db.SaveAsync();
        }
#endif

        public async static Task<string> GetRTCXML(IRenveFenDbContext db, int trYearID, LockInfo lockInfo, string[] roles)
        {
            var (taxReturn, data) = await CreateRTCXML(db, trYearID, lockInfo, roles);

            // The tax return goes first and the grid second under the root element "u".
            XmlList result = new XmlList("u");
            result.Add(taxReturn);
            result.Add(data);

            return result.ToXML().ToString(SaveOptions.DisableFormatting);
        }

        public async static Task DeleteItems(IRenveFenDbContext db, int trYearID, List<long> calculationItemIDs, LockInfo lockInfo)
        {
            // The lock must be held before any change; if it cannot be obtained nothing is read or
            // deleted.
            await AccessLogic.GetLockOrFail(db, lockInfo);
            try
            {
                var trrtcHeader = DatabaseSelector.SelectTRRTCHeaderByTRYear(db, trYearID);

                var trrtcItems = DatabaseSelector
                    .TrackTRRTCItems(db, trrtcHeader.TRRTCHeaderID)
                    .Where(x => calculationItemIDs.Contains((long)x.CalculationItemID))
                    .ToList();

                var worksheetMappings = DatabaseSelector
                    .TrackWorksheetMappingsByCalculationTypeAndID(db, "TR", trYearID)
                    .FilterByType("TRRTC");

                foreach (var id in calculationItemIDs)
                {
                    var calculationItem = DatabaseSelector.TrackCalculationItem(db, id);
                    var calculationGroup = DatabaseSelector.SelectCalculationGroup(db, calculationItem.CalculationGroupID);

                    foreach (var item in trrtcItems.Where(x => x.CalculationItemID == id).ToList())
                    {
                        var mapping = worksheetMappings.FilterDetail("TRRTCC", string.Empty, item.TRRTCItemID);

                        // Mappings created by user 0 are kept; only mappings with a non-zero
                        // creator are removed along with the item.
                        if (mapping.CreatedByUserID != 0)
                        {
                            db.WorksheetMapping.Remove(mapping);
                            LogLogic.LogDelete(db.TransactionID, mapping, lockInfo.UserID);
                        }

                        db.TRRTCItem.Remove(item);
                        LogLogic.LogDelete(db.TransactionID, item, lockInfo.UserID);
                    }

                    db.CalculationItem.Remove(calculationItem);
                    LogLogic.LogDelete(db.TransactionID, calculationItem, lockInfo.UserID);
                    // Changes are saved per calculation item so that the re-sequencing query below
                    // no longer sees the deleted item.
                    await db.SaveChangesAsync();

                    // Only the group of the item just deleted is re-sequenced; the group ID is
                    // captured before removal because the item is gone by this point.
                    var calculationItems = FetchHelper.SelectCalculationItemsTRRTCByHeader(db, trrtcHeader.TRRTCHeaderID)
                        .FilterByGroup(calculationGroup.CalculationGroupID);
                    ModifyHelper.SequenceCalculationItems(db, calculationItems);
                }

                // The schedule is recalculated before the journal, which is computed after it, and
                // both run once after all deletions rather than per item.
                await TRCalculationLogic.CalculateTRRTC(db, trYearID, lockInfo);
                await TRCalculationLogic.CalculateTRJournal(db, trYearID, lockInfo);
            }
            finally
            {
                // A once-off lock is released even when deletion or recalculation throws; other
                // locks stay with the caller.
                if (lockInfo.OnceOff) await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }

#if OTHER_VERSION // the copy built is TRRTCLogic.CreateRTCXML.cs (this one reads TRRTCHeader.EngagementID, TaxReturnLogic.XmlTaxIT124, XmlFunctions, which exist nowhere)
        // Return tuple, item1 for taxReturn and item2 for data. 
        private async static Task<(XmlList taxReturn, Grid data)> CreateRTCXML(IRenveFenDbContext db, int trYearID, LockInfo lockInfo, string[] roles)
        {
            var decimalPlace = await GlobalLogic.GetDecimalPlaces(db);

            var trrtc = DatabaseSelector.SelectTRRTCHeaderByTRYear(db, trYearID);

            var taxReturn = TaxReturnLogic.XmlTaxIT124(db, trrtc);
            var data = XmlFunctions.CreateGridXmlOutput("N", "CalculationItem", trYearID, 0, lockInfo, roles);

            return (taxReturn, data);
        }
#endif

        /// <summary>
        /// Returns true as soon as any royalty split key has totals that differ after rounding;
        /// companies without royalty use always return false.
        /// </summary>
        public static async Task<bool> HasMismatch(IRenveFenDbContext db, long trYearId)
        {
            var decimalPlace = await GlobalLogic.GetDecimalPlaces(db);

            var trYear = DatabaseSelector.SelectTRYear(db, (int)trYearId);

            var company = await DatabaseSelector.SelectCompany(db, trYear.CompanyID);

            if (!company.UseRoyalty)
                return false;

            var cicByIncomeCats = RTCLogic.GetRoyaltyCICSplit(FetchHelper.SelectIncomeCategoriesByTaxReturn(db, (int)trYearId));

            var groupCodes = new List<string>() { "RTC_H", "RTC_K" };

            // Only items in the RTC_H and RTC_K groups are loaded, once, with their group and
            // calculation item, so the per-key sums run in memory.
            var incomeRTCItems = db.TRRTCItem
                                    .Include(x => x.CalculationGroup)
                                    .Include(x => x.CalculationItem)
                                    .Where(x =>
                                            x.TRRTCHeader.TRYearID == trYearId
                                            && groupCodes.Contains(x.CalculationGroup.GroupCode))
                                    .ToList();

            foreach (var key in cicByIncomeCats.Keys)
            {
                var cats = cicByIncomeCats[key];

                var companyIncomeCategoryIds = cats
                                                .Select(x => x.CompanyIncomeCategoryID)
                                                .Distinct()
                                                .ToList();

                // Items linked to one of this key's company income categories are summed and
                // rounded to the configured decimal places, so differences below that precision do
                // not count as a mismatch.
                var sumCICCount = Math.Round(incomeRTCItems
                            .Where(x => x.CompanyIncomeCategoryID != null
                                        && companyIncomeCategoryIds.Contains((int)x.CompanyIncomeCategoryID))
                            .Sum(x => x.NewCalculationValue), decimalPlace);

                // The comparison total is taken from all items with no income category, so every
                // key is checked against the same figure. For example, with 2 decimal places,
                // 10.004 and 10.001 both round to 10.00 and match.
                var sumRatio = Math.Round(incomeRTCItems
                                .Where(x => x.CompanyIncomeCategoryID == null)
                                .Sum(x => x.NewCalculationValue), decimalPlace);

                if (sumCICCount != sumRatio)
                    return true;
            }

            return false;
        }
    }
}
