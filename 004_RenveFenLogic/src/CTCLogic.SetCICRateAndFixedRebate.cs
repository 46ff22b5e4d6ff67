using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Framework.Model;
using System.Diagnostics;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Data;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;
using CICRate = RenveFen.Framework.Model.Entities.CICRate;
using FixedRebate = RenveFen.Framework.Model.Entities.FixedRebate;

namespace RenveFen.Logic
{
    public static partial class CTCLogic
    {
        private static LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(CTCLogic));

        /// <summary>
        /// Sets the normal and gold-mining tax rates for one income category in the header's tax
        /// period, then recalculates the tax calculation and journal while holding the lock.
        /// </summary>
        public static async Task SetCICRate(IRenveFenDbContext db, int calcHeaderID, int cicID, decimal rate, decimal GoldminingRate, LockInfo lockInfo)
        {
            log.TraceEnter("SetCICRate(IRenveFenDbContext, Int32, Int32, Decimal, Decimal, LockInfo)", new[] { new Tuple<string, string>("traceLevel", "1") },
                new[] { "calcHeaderID", "cicID", "rate", "GoldminingRate" }, new object[] { calcHeaderID, cicID, rate, GoldminingRate });
            long startTimestamp = Stopwatch.GetTimestamp();
            try
            {
                // The lock is taken outside the inner try, so if acquiring it fails, the finally
                // block never runs and no screen lock is removed.
                await AccessLogic.GetLockOrFail(db, lockInfo);
                int taxPeriodID;
                try
                {
                    CalcHeader hdr = await DatabaseSelector.SelectCalcHeader(db, calcHeaderID);
                    taxPeriodID = hdr.TaxPeriodId;

                    // A stored rate with CreatedByUserID of zero is treated as no rate yet
                    // recorded for this category, so a new rate row is created instead of an
                    // existing one being edited.
                    CICRate ctcRate = EnumerableFilter.FilterByCompanyIncomeCategory(DatabaseSelector.SelectCICRatesByTaxPeriod(db, hdr.TaxPeriodId), cicID);
                    if (ctcRate.CreatedByUserID == 0)
                    {
                        CreateHelper.CreateCICRate(db, hdr.TaxPeriodId, cicID, rate, GoldminingRate, lockInfo, true);
                    }
                    else
                    {
                        // The rate row is tracked and logged only when either rate actually
                        // differs, so saving unchanged values writes no change record.
                        if (GoldminingRate != ctcRate.GoldMiningTaxRate || rate != ctcRate.TaxRate)
                        {
                            CICRate ctcRateData = DatabaseSelector.TrackCICRate(db, ctcRate.CICRateID);
                            LogLogic.LogChange(db.TransactionID, ctcRateData.CICRateID, lockInfo.UserID, ctcRateData, liq =>
                            {
                                liq.TaxRate = rate;
                                liq.GoldMiningTaxRate = GoldminingRate;
                            });
                        }
                    }

                    // The changed rate is saved first, as SetFixedRebate does, because the tax
                    // calculation runs in the database. The tax calculation runs before the
                    // journal, and the journal uses the tax period read from the header above.
                    await db.SaveChangesAsync();
                    await CalculationLogic.CalculateCTC(db, calcHeaderID, lockInfo);
                    await CalculationLogic.CalculateJournal(db, taxPeriodID, lockInfo);
                }
                finally
                {
                    // A once-off lock is released here even when the update or recalculation
                    // throws. Other locks stay held for the caller to release.
                    if (lockInfo.OnceOff)
                        await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
            catch (Exception ex)
            {
                // The exit trace records the exception, and the bare throw rethrows it with its
                // stack trace intact.
                log.TraceLeave("SetCICRate(IRenveFenDbContext, Int32, Int32, Decimal, Decimal, LockInfo)", new[] { new Tuple<string, string>("traceLevel", "1") },
                   startTimestamp, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { ex });
                throw;
            }
            log.TraceLeave("SetCICRate(IRenveFenDbContext, Int32, Int32, Decimal, Decimal, LockInfo)", new[] { new Tuple<string, string>("traceLevel", "1") },
               startTimestamp, Stopwatch.GetTimestamp(), null, null);
        }

        /// <summary>
        /// Records a fixed rebate percentage for one calculation item of a header, then
        /// recalculates the tax calculation and journal.
        /// </summary>
        public static async Task SetFixedRebate(IRenveFenDbContext db, int calcHeaderID, long calculationItemID,
           decimal percentage, LockInfo lockInfo)
        {
            log.TraceEnter("SetFixedRebate(IRenveFenDbContext, Int32, Int64, Decimal, LockInfo)", new[] { new Tuple<string, string>("traceLevel", "1") },
                new[] { "calcHeaderID", "calculationItemID", "percentage" }, new object[] { calcHeaderID, calculationItemID, percentage });
            long startTimestamp = Stopwatch.GetTimestamp();
            try
            {
                await AccessLogic.GetLockOrFail(db, lockInfo);
                try
                {
                    // A new rebate object is passed through the change logger, so its creation is
                    // recorded like any other edit.
                    FixedRebate fixedRebate = new FixedRebate();
                    db.FixedRebate.Add(fixedRebate);
                    LogLogic.LogChange(db.TransactionID, fixedRebate.FixedRebateID, lockInfo.UserID, fixedRebate, fxdRbt =>
                    {
                        fxdRbt.CalculationItemID = calculationItemID;
                        fxdRbt.CalcHeaderID = calcHeaderID;
                        fxdRbt.Percentage = percentage;
                    });

                    // The new rebate is saved before the header is reloaded and the recalculation
                    // runs.
                    await db.SaveChangesAsync();

                    CalcHeader calcHeader = await DatabaseSelector.SelectCalcHeader(db, calcHeaderID);

                    await CalculationLogic.CalculateCTC(db, calcHeaderID, lockInfo);
                    await CalculationLogic.CalculateJournal(db, calcHeader.TaxPeriodId, lockInfo);
                }
                finally
                {
                    if (lockInfo.OnceOff)
                        await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
            catch (Exception ex)
            {
                log.TraceLeave("SetFixedRebate(IRenveFenDbContext, Int32, Int64, Decimal, LockInfo)", new[] { new Tuple<string, string>("traceLevel", "1") },
                   startTimestamp, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { ex });
                throw;
            }
            log.TraceLeave("SetFixedRebate(IRenveFenDbContext, Int32, Int64, Decimal, LockInfo)", new[] { new Tuple<string, string>("traceLevel", "1") },
               startTimestamp, Stopwatch.GetTimestamp(), null, null);

            return;
        }

#if NOT_YET_COMPILING // written for another model: CalcDetailCategory/CalcDetailItem, CalcHeader.TaxPeriodEndDate/EstimatedMonthNr/StatusDate, TaxPeriodLogic, GoldLogic, CICL exist nowhere (no caller)
        /// <summary>
        /// Resets the estimated month and the detail items of each selected category, writing a
        /// change record for every group and item row.
        /// </summary>
        public static async Task UpdateDetailedCalculationInfo(IRenveFenDbContext db, int calcHeaderID, List<int> icList, LockInfo lockInfo)
        {
            log.TraceEnter("UpdateDetailedCalculationInfo(IRenveFenDbContext, Int32, List`1, LockInfo)", new[] { new Tuple<string, string>("traceLevel", "1") },
                new[] { "calcHeaderID", "icList" }, new object[] { calcHeaderID, icList });
            long startTimestamp = Stopwatch.GetTimestamp();
            try
            {
                CalcHeader calcHeader = await DatabaseSelector.SelectCalcHeader(db, calcHeaderID);
                TaxPeriod taxPeriod = await DatabaseSelector.SelectTaxPeriod(db, calcHeader.TaxPeriodId);


                // Groups and items are loaded into lists once, so they are not queried again for
                // every category.
                List<CalculationGroup> cgList = DatabaseSelector.SelectCalculationGroups(db).ToList();
                List<CalculationItem> cigList = DatabaseSelector.SelectCalculationItems(db).ToList();

                foreach (CompanyIncomeCategory cic in DatabaseSelector.SelectCompanyIncomeCategories(db))
                {
                    // Only categories listed in icList are refreshed. An empty list leaves every
                    // category untouched.
                    if (icList.Contains(cic.CompanyIncomeCategoryID))
                    {
                        DateTime statusDate = TaxPeriodLogic.GetStatusDate(calcHeader.TaxPeriodEndDate, cic.CompanyIncomeCategoryID, cic.CompanyRegTypeID);
                        int? estMonth = null;
                        if (calcHeader.EstimatedMonthNr.HasValue)
                            estMonth = calcHeader.EstimatedMonthNr.Value < 13 ? calcHeader.EstimatedMonthNr.Value : 12;

                        foreach (CalculationGroup cg in cgList)
                        {
                            CalcDetailCategory calcDetlCategory = DatabaseSelector.TrackCalcDetailCategory(db, calcHeaderID, cic.CompanyIncomeCategoryID, cg.CalculationGroupID);
                            LogLogic.LogChange(db.TransactionID, calcDetlCategory.CalcDetailCategoryID, lockInfo.UserID, calcDetlCategory, cdCat =>
                            {
                                cdCat.EstimatedMonthNr = estMonth;
                            });
                        }

                        foreach (CalculationItem ci in cigList)
                        {
                            // Only categories assessed per item take the header's status date. All
                            // others get DateTime.MinValue.
                            DateTime itemStatusDate = CICL.IsAssessmentPerItem(cic.CompanyIncomeCategoryID) ? calcHeader.StatusDate : DateTime.MinValue;

                            CalcDetailItem calcDetlItem = DatabaseSelector.TrackCalcDetailItem(db, calcHeaderID, cic.CompanyIncomeCategoryID, ci.CalculationItemID);
                            LogLogic.LogChange(db.TransactionID, calcDetlItem.CalcDetailItemID, lockInfo.UserID, calcDetlItem,
                                cdItem =>
                                {
                                    cdItem.StatusDate = itemStatusDate;
                                    // Previous and current amounts are set to the same freshly
                                    // calculated value, so right after a refresh there is no
                                    // difference between them.
                                    cdItem.PreviousSARAmount = cdItem.CurrentSARAmount = GoldLogic.CalculateCurrentSAR(db, taxPeriod, itemStatusDate, cic.CompanyIncomeCategoryID, null);
                                    cdItem.PreviousSAGAmount = cdItem.CurrentSAGAmount = GoldLogic.CalculateCurrentSAG(db, taxPeriod, itemStatusDate, cic.CompanyIncomeCategoryID, null);
                                }
                            );
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.TraceLeave("UpdateDetailedCalculationInfo(IRenveFenDbContext, Int32, List`1, LockInfo)", new[] { new Tuple<string, string>("traceLevel", "1") },
                   startTimestamp, Stopwatch.GetTimestamp(), new[] { "$exception" }, new object[] { ex });
                throw;
            }
            log.TraceLeave("UpdateDetailedCalculationInfo(IRenveFenDbContext, Int32, List`1, LockInfo)", new[] { new Tuple<string, string>("traceLevel", "1") },
               startTimestamp, Stopwatch.GetTimestamp(), null, null);
        }
#endif
    }
}
