using Serilog;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities;
#if OTHER_VERSION // used only by AddMapping, whose copy built is ProvRTCLogic.AddMapping.cs
using XB = XLARB.Tool;
#endif
using RenveFen.Tracer.Serilog.Adapters;
using DevExpress.Spreadsheet;
using ProvRTCGlobalValue = RenveFen.Framework.Model.Entities.ProvRTCGlobalValue;

namespace RenveFen.Logic
{
    public static partial class ProvRTCLogic
    {
        private static readonly LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(ProvRTCLogic));

        #region Dumb Passthrough

#if OTHER_VERSION // the copy built is ProvRTCLogic.AddMapping.cs
        public static async Task AddMapping(IRenveFenDbContext db, int provHeaderID, string itemType, long itemID, int row, LockInfo lockInfo)
        {
            var mappedBuilder = new XmlList("cml");
            var globalValueItemBuilder = new XmlList("gvl");
            var calcGroupBuilder = new XmlList("gl");
            var calcItemBuilder = new XmlList("cicl");
            var whitelistBuilder = new XmlList("wcl");
            var wideMappableBuilder = new XmlList("wml");

            var provHeaderValues = db.ProvHeaderValues.AsNoTracking().Where(phv => phv.ProvHeaderID == provHeaderID).ToList();
            // Only header values marked UseInEstimate keep their IDs here; the full list above
            // still holds all of them.
            var provHeaderValuesIds = provHeaderValues.Where(phv => phv.UseInEstimate).Select(phv => phv.ProvHeaderValueID).ToList();
            // RTC groups sort ahead of Upstream ones only if RTC's task number is the lower one;
            // within each task, SortOrder decides.
            var calcGroupReports = db.CalculationGroupReports.AsNoTracking()
                .Where(cgr => cgr.RefTaskID == (int)Task.RTC || cgr.RefTaskID == (int)Task.Upstream)
                .Where(cgr => cgr.PCTCDisplay != PCTCDisplay.EBTTE)
                .OrderBy(cgr => cgr.RefTaskID).ThenBy(cgr => cgr.SortOrder)
                .ToList();
            var allCalculationGroupIDs = calcGroupReports.Select(cgr => cgr.CalculationGroupID).ToList();

            var allEstimationTypes = db.ProvEstimationTypes.AsNoTracking().Where(et => et.IsActive).OrderBy(et => et.SortOrder).ToList();
            var displayType = PCTCDisplay.P0003;
            // Newest first by ModifiedDate, so the label lookup works over the most recently
            // modified primary display-type lines of worksheet 41.
            var displayTypeTasks = db.ProvLines.AsNoTracking().Where(pl => pl.ProvHeaderID == provHeaderID).Where(pl => pl.ItemType == "PCTCDT").Where(pl => pl.IsPrimary == true).Where(pl => pl.WorksheetID == 41).OrderByDescending(pl => pl.ModifiedDate).ToList();

            if (displayTypeTasks.HasAny())
            {
                var startRow = 13;

                var displayTypeLabel = XB.GetLabelActualString(startRow, 1, displayTypeTasks);
                // If no label is found at row 13, column 1 of the newest primary PCTCDT line,
                // displayType keeps its P0003 default.
                if (displayTypeLabel.HasValue()) { displayType = MiscUtils.ParseAsEnum<PCTCDisplay>(displayTypeLabel); }
            }

            var estimationTypeSelections = new Dictionary<string, bool>();
            foreach (var et in allEstimationTypes)
            {
                var et_bool = MiscUtils.ParseAsEnum<PCTCDisplay>(et.Code);
                // An estimation type counts as selected only when every bit of its code's flag
                // value is set in displayType; a code with several bits needs all of them.
                estimationTypeSelections[et.Code] = (displayType & et_bool) == et_bool;
            }

            #region Dialogue Selection Options

            //company income category epmining flag check
            var allCICList = db.CompanyIncomeCategories.AsNoTracking().Where(cic => cic.CompanyID == lockInfo.CompanyID).Where(cic => cic.Year == lockInfo.Year).OrderBy(cic => cic.IncomeCategoryID).ToList();
            var hasMiningCompanyIncomeCategory = new Dictionary<RTCLogic.RTCIncomeType, bool>();
            // Only income types with at least one category that has mining income and a mine
            // number above zero get an entry; other types are absent, not false.
            foreach(var kvp in allCICList.GroupBy(k => k.IncomeCategory.RTCIncomeTypeID).ToDictionary(g => g.Key, g => g.ToList()).Where(kvp => kvp.Value.Any(ic => ic.HasMiningIncome && ic.MineNumber > 0)))
            {
                hasMiningCompanyIncomeCategory[kvp.Key] = true;
            }

            // SingleAsync throws if the locked company has no row or has more than one.
            var thisCompany = await db.Companies.AsNoTracking().SingleAsync(c => c.CompanyID == lockInfo.CompanyID);
            var thisCompanyGroups = db.Groups.AsNoTracking().Where(g => g.CompanyID == thisCompany.CompanyID).Include(g => g.Company).OrderBy(g => g.GroupClientID).ToList();

            // Groups and categories are copied into new entity instances before being added to the
            // XML lists, so the lists do not hold the rows returned by the query.
            thisCompanyGroups.ForEach(cg => calcGroupBuilder.Add(InitHelper.CopyFrom(new RenveFen.Data.Group(), cg)));
            allCICList.ForEach(cic => calcItemBuilder.Add(InitHelper.CopyFrom(new RenveFen.Data.CompanyIncomeCategory(), cic)));

            var RTC_Kgroup = db.CalculationGroups.Include(cg => cg.CalculationItems).FirstOrDefault(x => x.GroupCode == "RTC_K");
            // Each retry runs the same RTC_K query, so a missing group stays null after all three
            // attempts.
            if (RTC_Kgroup is not object)
            {
                RTC_Kgroup = db.CalculationGroups.Include(cg => cg.CalculationItems).FirstOrDefault(y => y.GroupCode == "RTC_K");
                if (RTC_Kgroup is not object)
                {
                    RTC_Kgroup = db.CalculationGroups.Include(cg => cg.CalculationItems).FirstOrDefault(y => y.GroupCode == "RTC_K");
                }
            }

            var wmList = db.WorksheetMappings.AsNoTracking().Where(wm => wm.WorksheetID == 11).OrderBy(wm => wm.Row).ToList();
            var mappingRows = new List<CellRange>();

            // mappingRows is created empty just above, so this loop never runs and
            // whitelistBuilder stays empty.
            mappingRows.ForEach(mr =>
            {
                if (!WorkbookUtils.IsSpecialRowEmpty(mr))
                {
                    whitelistBuilder.Add(new RenveFen.Data.WorksheetCell
                    {
                        ID = mr.TopRowIndex,
                        SheetLocation = Convert.ToString(mr[0, 0].Formula).Remove(0, 1),
                        LocationName = Convert.ToString(mr[0, 1].Value)
                    });
                }
            });
            wmList.ForEach(wm => wideMappableBuilder.Add(InitHelper.CopyFrom(new RenveFen.Data.WorksheetMapping(), wm)));

            var epTotal = new Dictionary<RTCLogic.RTCIncomeType, decimal>();

            Action<RTCLogic.RTCIncomeType> updateEpTotal = it =>{ epTotal[it] = 0; };

            // Only income types flagged true above get an epTotal entry, each starting at zero.
            foreach (var it in hasMiningCompanyIncomeCategory.Where(f => f.Value))
            {
                updateEpTotal(it.Key);
            }

            #endregion

            #region RTC
            var cilist = db.CalculationItems.Include(ci => ci.CalculationGroup).Where(ci => ci.CalculationGroup.GroupCode == ("RTC_K")).ToList();

            var rtcCalcGroup = db.CalculationGroups.Include(x => x.CalculationItems).FirstOrDefault(a => a.GroupCode == "RTC_K");

            var totalRoyaltyValues = new Dictionary<RTCLogic.RTCIncomeType, decimal>();

            #endregion
        }
#endif
        #endregion

        #region Enhanced Passthrough - RTC Item

        internal static bool UpdateMappedRTCItemValuePassthrough
            (IRenveFenDbContext db, ProvRTCItem item, decimal value, LockInfo lockInfo)
        {
            // A CreatedByUserID of zero skips the cell update and returns false; otherwise the
            // update runs and true is returned.
            if (item.CreatedByUserID == 0) { return false; }
            UpdateRTCCellValuePassthrough(db, item, value, lockInfo);

            return true;
        }

        internal static bool UpdateMappedTransitionalCreditRefinedPassthrough(IRenveFenDbContext db, ProvRTCGlobalValue provRTCGlobalValue, decimal value, LockInfo lockInfo)
        {
            // Same rule as the RTC item passthrough: a zero creator skips the refined credit
            // update and returns false.
            if (provRTCGlobalValue.CreatedByUserID == 0) { return false; }
            UpdateTransitionalCreditRefinedPassthrough(db, provRTCGlobalValue, value, lockInfo);

            return true;
        }

        internal static bool UpdateMappedTransitionalCreditUnrefinedPassthrough(IRenveFenDbContext db, ProvRTCGlobalValue provRTCGlobalValue, decimal value, LockInfo lockInfo)
        {
            // Same zero-creator rule for the unrefined credit update.
            if (provRTCGlobalValue.CreatedByUserID == 0) { return false; }
            UpdateTransitionalCreditUnrefinedPassthrough(db, provRTCGlobalValue, value, lockInfo);

            return true;
        }
        #endregion
    }
}
