/*
 * Works out the year-to-date tax journal for one tax period from CTC calculation items. It first
 * looks for the uncategorised "Profit or (loss)" row in the recognised-income group. If that group
 * has no items for the period, it falls back to the CTC_N group with a null item id. It then loads
 * that row for this period and the period before it in the same tax year, and passes both values,
 * newest first, to CalculateYearToDateJournal under group JN_01.
 */
using System;
using System.Data.Entity;
using System.Linq;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Logic
{
    public static partial class CalculationLogic
    {
        public static void CalculateCurrentTaxJournal(IRenveFenDbContext db, int taxPeriodId, LockInfo lockInfo)
        {
            string groupCode = "JN_01";

            string targetGroupCode = "CTC_N";
            Int64? targetCalculationItemId = default(Int64?);
            var ctcItems = db.CTCItem
                .Include(x => x.CalculationGroup)
                .Include(x => x.CalculationItem)
                .Where(x => x.CalcHeader.TaxPeriod.TaxPeriodID == taxPeriodId && x.CalcHeader.CalculationTypeId == (int)CalculationTypes.CTC && x.CalculationGroup.GroupCode == "CTC_Income_Recognised")
                .ToList();
            if (ctcItems.Any())
            {
                targetGroupCode = "CTC_Income_Recognised";
                // SingleOrDefault throws if more than one uncategorised "Profit or (loss)" row
                // exists, and yields null if there is none.
                targetCalculationItemId = ctcItems.SingleOrDefault(x => x.CalculationItem?.DisplayText == "Profit or (loss)" && x.CompanyIncomeCategoryID == null)?.CalculationItemID;
            }

            // The nested query keeps only headers whose period is one of the two latest, by start
            // date, in the tax year of taxPeriodId and no later than it.
            var ctcHistoryItems = db.CTCItem
                .Include(x => x.CalcHeader.TaxPeriod)
                .Where(x => x.CalculationGroup.GroupCode == targetGroupCode
                && x.CalculationItemID == targetCalculationItemId
                && x.CompanyIncomeCategoryID == null
                && db.CalcHeader
                    .Where(calcHeader => db.TaxPeriod
                        .Where(taxPeriod => taxPeriod.TaxYearID == db.TaxPeriod.FirstOrDefault(y => y.TaxPeriodID == taxPeriodId).TaxYearID
                            && taxPeriod.TaxPeriodID <= taxPeriodId)
                        .OrderByDescending(taxPeriod => taxPeriod.StartDate)
                        .Take(2)
                        .Select(taxPeriod => taxPeriod.TaxPeriodID)
                        .Contains(calcHeader.TaxPeriodId))
                    .Select(y => y.Id)
                    .Contains(x.CalcHeaderID))
                .ToList();

            var ctcHistory = ctcHistoryItems
                .OrderByDescending(x => x.CalcHeader.TaxPeriod.StartDate)
                .ToList();

            // Index 0 is the newest period; this throws if no row matched.
            var ytdItem = ctcHistory[0];
            // For the first period of a year, the previous value becomes 0 below.
            var lastPeriodYtdItem = ctcHistory.Count > 1 ? ctcHistory[1] : null;

            CalculateYearToDateJournal(db, groupCode,
                ytdItem.CalcHeader.CompanyId,
                ytdItem.CalcHeader.TaxPeriodId,
                ytdItem.CalcHeaderID,
                ytdItem.CalculationValue,
                lastPeriodYtdItem?.CalculationValue ?? 0m,
                lockInfo);
        }
    }
}
