/*
 * Adds a tax year to a company's royalty tax liability opening-balance schedule, ending the day
 * before the last year in its history list starts. It does this only while that opening balance is
 * unaccepted and the company's first RTL header has a zero CreatedByUserID. It takes the lock,
 * finds or creates the new year, then walks the "Royalty Tax Liability" template's groups, adding
 * rows for that year. It then recalculates the RTL and the journal for the tax period, and
 * releases the lock in a finally block when it is once-off.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Migrations;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using LockInfo = RenveFen.Data.LockInfo;

namespace RenveFen.Logic {
    public static partial class RTLLogic {
        public static async Task AddTaxYear(IRenveFenDbContext db, int taxPeriodID, LockInfo lockInfo) {
            CalcHeader header = await db.SelectCalcHeaderByTaxPeriod(taxPeriodID);
            RTLOBHeader rtlobh = db.SelectRTLOBHeaderByCompany(header.CompanyId);
            // When either condition fails, the method returns without locking or changing
            // anything.
            if (!rtlobh.IsAccepted && db.SelectFirstRTLHeaderByCompany(header.CompanyId).CreatedByUserID == 0) {
                // This runs before the try, so if getting the lock fails, the finally block that
                // releases a once-off lock never runs.
                await AccessLogic.GetLockOrFail(db, lockInfo);

                try {
                    // Add new items to every RTL calculation item consisting of 0's
                    RTLHeader rtlh = db.SelectRTLHeaderByTaxPeriod(taxPeriodID);
                    List<RTLOBItem> rtlobitems = db.SelectRTLOBItems(rtlobh.RTLOBHeaderID);
                    List<TaxYear> rtlty = db.SelectTaxYearsForRTLOBHistoryByRTLOBHeader(rtlobh.RTLOBHeaderID);
                    CalculationTemplate rtlTemplate = db.SelectCalculationTemplateByCompanyAndName(header.CompanyId, "Royalty Tax Liability");
                    List<CalculationGroup> groups = db.SelectCalculationGroupsByTemplate(rtlTemplate.CalculationTemplateID);
                    List<CalculationItem> calcitems = db.SelectCalculationItemsRTLOBByRTLOBHeader(rtlobh.RTLOBHeaderID);
                    // The new year is built from the last entry in the list as returned, before
                    // the list is re-sorted. An empty history means nothing is added or
                    // recalculated.
                    TaxYear lty = rtlty.LastOrDefault();
                    if (lty != null) {
                        // Create new TaxYear if not existant
                        DateTime endDate = lty.StartDate.AddDays(-1);
                        // If lty starts on 1 March of year N, the new year runs from 1 March of
                        // year N-1 to the last day of February of year N.
                        DateTime startDate = lty.StartDate.AddYears(-1);
                        // An existing company tax year with exactly that end date is reused, so
                        // repeated calls do not create duplicate years.
                        TaxYear newYear = db.SelectTaxYearsByCompany(header.CompanyId).FirstOrDefault(ty => ty.EndDate == endDate)
                            ?? CreateHelper.CreateTaxYear(db, header.CompanyId, endDate.Year.ToString(), startDate, endDate, lty.TaxRate, true, lockInfo, true);
                        rtlty.Add(newYear);
                        // Sort by year
                        rtlty = rtlty
                            .OrderByDescending(ty => ty.EndDate)
                            .ToList();

                        foreach (CalculationGroup group in groups) {
                            decimal lastRoundedValue = 0;

                            if (group.GroupCode == "RTL_A") {
                                // For RTL_A, the earlier year's total is carried forward as the
                                // new year's total. It is rounded to the configured decimal
                                // places, but only when its CreatedByUserID is non-zero; otherwise
                                // the carried value stays 0.
                                RTLOBItem previousTotal = rtlobitems.FilterByGroupAndTaxYear(group.CalculationGroupID, lty.TaxYearID);

                                if (previousTotal.CreatedByUserID != 0) {
                                    int decimalPlaces = await GlobalLogic.GetDecimalPlaces(db);
                                    lastRoundedValue = Math.Round(previousTotal.Value, decimalPlaces);

                                    // AddOrUpdate upserts the entity by key, writing the previous
                                    // total back through the proxy.
                                    InitHelper.ProxyWithCopyBack(previousTotal, rtl => rtl, rtl => db.RTLOBItem.AddOrUpdate(rtl));
                                }

                                previousTotal = null;
                            }

                            var groupCalcItems = calcitems
                                .FilterByGroup(group.CalculationGroupID)
                                .OrderBy(ci => ci.Sequence);

                            // A group with items gets a zero row per item for the new year. A
                            // group without items gets one total row, except RTL_C and RTL_H,
                            // which get none.
                            if (groupCalcItems.Any()) {
                                // Create 0 values for the new TaxYear on sub items
                                foreach (CalculationItem ci in groupCalcItems) {
                                    // Call helper for each current item
                                    CreateHelper.CreateRTLOBItem(db, rtlobh.RTLOBHeaderID, group.CalculationGroupID, ci.CalculationItemID,
                                        newYear.TaxYearID, 0,
                                        lockInfo, false);
                                }
                                await db.SaveChangesAsync();
                            } else if (group.GroupCode != "RTL_C" && group.GroupCode != "RTL_H") {
                                // Create total
                                CreateHelper.CreateRTLOBItem(db, rtlobh.RTLOBHeaderID, group.CalculationGroupID, null,
                                    newYear.TaxYearID, lastRoundedValue,
                                    lockInfo, true);
                            }

                            if (group.GroupCode == "RTL_C") {
                                string description = string.Empty;
                                // tyPrev is the year exactly one year before the new year. When
                                // there is none, the description falls back to the new year's end
                                // year plus one.
                                TaxYear tyPrev = rtlty.Where(ty => ty.StartDate == newYear.StartDate.AddYears(-1) && ty.EndDate == newYear.EndDate.AddYears(-1)).LastOrDefault();
                                if (tyPrev != null) {
                                    description = tyPrev.Description;
                                } else {
                                    description = (newYear.EndDate.Year + 1).ToString();
                                }
                                // The new item is created with sequence 999999 before the group is
                                // resequenced.
                                CalculationItem taxYearCI = CreateHelper.CreateCalculationItem(db, group.CalculationGroupID, null, description, 999999, true, tyPrev?.TaxYearID,
                                    lockInfo, true);
                                ModifyHelper.SequenceCalculationItemsInGroupForTemplate(db, group.CalculationGroupID);
                                // Every year in the sorted list, the new year included, gets a
                                // zero row for the new item.
                                foreach (TaxYear ty in rtlty) {
                                    CreateHelper.CreateRTLOBItem(db, rtlobh.RTLOBHeaderID, group.CalculationGroupID, taxYearCI.CalculationItemID,
                                        ty.TaxYearID, 0,
                                        lockInfo, false);
                                }
                                await db.SaveChangesAsync();
                                // Adding the item keeps calcitems in step with the database for
                                // any later filtering.
                                calcitems.Add(taxYearCI);
                            }
                        }
                        // The RTL calculation runs before the journal, so the journal is built
                        // from the recalculated RTL values.
                        await CalculationLogic.CalculateRTL(db, taxPeriodID, lockInfo);
                        await CalculationLogic.CalculateJournal(db, taxPeriodID, lockInfo);
                    }
                } finally {
                    if (lockInfo.OnceOff) {
                        await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                    }
                }
            }
        }
    }
}
