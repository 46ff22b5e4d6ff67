/*
 * Deletes the most recent year from a company's opening-balance CTL data, and renders the CTL or
 * opening-balance CTL view as an XML string. DeleteLastYear runs only while the opening balance is
 * not accepted and the given tax period is the company's first-returned calc header. It holds a
 * lock while it removes user-created opening-balance items for the last tax year, the calculation
 * item tied to the earliest prior tax year and, when the RTL opening balance is also unaccepted,
 * the tax year itself. It then saves and recalculates the CTL and the journal. GetCTLXML picks its
 * builder from the same acceptance flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Framework;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;
using RenveFen.Logic.Services;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using TaxYear = RenveFen.Framework.Model.Entities.TaxYear;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;

namespace RenveFen.Logic
{
    public static partial class CTLLogic
    {
        /// <summary>
        /// Shared by both methods of this partial class for level-1 trace profiling.
        /// </summary>
        static LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(CTLLogic));

        public static async Task DeleteLastYear(IRenveFenDbContext db, int taxPeriodID, LockInfo lockInfo)
        {
            using (log.TraceProfile(traceLevel: 1))
            {
                CalcHeader calcHeader = await db.SelectCalcHeaderByTaxPeriod(taxPeriodID);
                CTLOBHeader cTLOBHeader = db.SelectCTLOBHeaderByCompany(calcHeader.CompanyId);

                // Once the opening balance is accepted, nothing is deleted and no lock is taken.
                if (cTLOBHeader.IsAccepted)
                    return;

                CalcHeader latestCalcHeader = await db.SelectCalcHeaderFirstByCompany(calcHeader.CompanyId);

                CTLHeader cTLHeader = db.SelectCTLHeaderByTaxPeriod(taxPeriodID);
                // Deletion goes ahead only for the company's first-returned calc header, and only
                // when the CTL header has a CreatedByUserID of zero.
                if (latestCalcHeader.TaxPeriodId == taxPeriodID && cTLHeader.CreatedByUserID == 0)
                {
                    // The lock is taken before the try, so if GetLockOrFail throws, the finally
                    // block does not run.
                    await AccessLogic.GetLockOrFail(db, lockInfo);
                    try
                    {
                        List<CTLOBItem> cTLOBItems = db.SelectCTLOBItems(cTLOBHeader.CTLOBHeaderID);
                        List<TaxYear> taxYearsCTLOB = db.SelectTaxYearsForCTLOBHistoryByCTLOBHeader(cTLOBHeader.CTLOBHeaderID);
                        List<CalculationGroup> groupsCTLOB = db.SelectCalculationGroupsCTLOBByCTLOBHeader(cTLOBHeader.CTLOBHeaderID);
                        List<CalculationItem> calculationItemsCTLOB = db.SelectCalculationItemsCTLOBByCTLOBHeader(cTLOBHeader.CTLOBHeaderID);

                        // This is the last year in the order the query returns it, not necessarily
                        // the latest start date; every deletion below is keyed to it.
                        TaxYear lastTaxYear = taxYearsCTLOB.LastOrDefault();
                        CalculationItem deleteCalculationItem = null;

                        foreach (CalculationGroup group in groupsCTLOB)
                        {
                            IOrderedEnumerable<CalculationItem> calcItemsOfGroup = calculationItemsCTLOB.FilterByGroup(group.CalculationGroupID).OrderBy(ci => ci.Sequence);

                            if (calcItemsOfGroup.Any())
                            {
                                foreach (CalculationItem calculationItem in calcItemsOfGroup)
                                {
                                    // The result does not depend on the loop item. For tax years
                                    // T1 and T2 that start before the period and T3 that does not,
                                    // this picks T1, the earliest start. A later matching item in
                                    // a later group replaces an earlier match.
                                    TaxYear taxYear = taxYearsCTLOB.Where(ty => ty.StartDate < calcHeader.TaxPeriod.StartDate).OrderBy(ty => ty.StartDate).FirstOrDefault();
                                    if (taxYear is not null && calculationItem.TaxYearID == taxYear.TaxYearID)
                                        deleteCalculationItem = calculationItem;

                                    foreach (CTLOBItem cTLOBItem in cTLOBItems.FilterAllByGroupTaxYearAndCalculationItem(group.CalculationGroupID, lastTaxYear.TaxYearID, calculationItem.CalculationItemID))
                                    {
                                        // Items with a CreatedByUserID of zero are kept; only
                                        // items with a nonzero creator are deleted.
                                        if (cTLOBItem.CreatedByUserID == 0)
                                            continue;

                                        CTLOBItem deleteCTLOBItem = db.TrackCTLOBItem(cTLOBItem.CTLOBItemID);
                                        db.CTLOBItem.Remove(deleteCTLOBItem);
                                        LogLogic.LogDelete(db.TransactionID, deleteCTLOBItem, lockInfo.UserID);
                                        // The local list is pruned too, so the calculation-item
                                        // sweep below does not try to remove this item again.
                                        cTLOBItems.Remove(cTLOBItem);
                                    }
                                }

                                // Groups with calculation items are done here; the single-item
                                // lookup below is only for groups without any.
                                continue;
                            }

                            CTLOBItem cTLOBItem2 = cTLOBItems.FilterByGroupAndTaxYear(group.CalculationGroupID, lastTaxYear.TaxYearID);

                            if (cTLOBItem2.CreatedByUserID == 0)
                                continue;

                            CTLOBItem deleteCTLOBItem2 = db.TrackCTLOBItem(cTLOBItem2.CTLOBItemID);
                            db.CTLOBItem.Remove(deleteCTLOBItem2);
                            LogLogic.LogDelete(db.TransactionID, deleteCTLOBItem2, lockInfo.UserID);
                            cTLOBItems.Remove(cTLOBItem2);
                        }

                        if (deleteCalculationItem is not null)
                        {
                            // Matches are copied into a separate list first, so cTLOBItems is not
                            // changed while it is being enumerated.
                            List<CTLOBItem> cTLOBItemsOfCalculationItem = new();
                            foreach (var cTLOBItem in cTLOBItems)
                            {
                                if (cTLOBItem.CalculationItemID == deleteCalculationItem.CalculationItemID)
                                    cTLOBItemsOfCalculationItem.Add(cTLOBItem);
                            }

                            foreach (var cTLOBItem in cTLOBItemsOfCalculationItem)
                            {
                                CTLOBItem deleteCTLOBItem = db.TrackCTLOBItem(cTLOBItem.CTLOBItemID);
                                db.CTLOBItem.Remove(deleteCTLOBItem);
                                LogLogic.LogDelete(db.TransactionID, deleteCTLOBItem, lockInfo.UserID);
                                cTLOBItems.Remove(cTLOBItem);
                            }

                            // The calculation item is removed only after the opening-balance items
                            // that reference it are removed.
                            CalculationItem deleteCalcItem = db.TrackCalculationItem(deleteCalculationItem.CalculationItemID);
                            db.CalculationItem.Remove(deleteCalcItem);
                            LogLogic.LogDelete(db.TransactionID, deleteCalcItem, lockInfo.UserID);
                        }

                        RTLOBHeader rTLOBHeader = db.SelectRTLOBHeaderByCompany(calcHeader.CompanyId);
                        if (!rTLOBHeader.IsAccepted)
                        {
                            List<RTLOBItem> rTLOBItems = db.SelectRTLOBItems(rTLOBHeader.RTLOBHeaderID);
                            // RTL's own last-year deletion is called only when RTL has items for
                            // this year, and it runs before the tax year is removed.
                            if (rTLOBItems.Any(rti => rti.TaxYearID == lastTaxYear.TaxYearID))
                                await RTLLogic.DeleteLastYear(db, taxPeriodID, lockInfo);

                            // The tax year is removed only while the RTL opening balance is
                            // unaccepted; otherwise it is kept.
                            TaxYear taxYearRTLOB = db.TrackTaxYear(lastTaxYear.TaxYearID);
                            db.TaxYear.Remove(taxYearRTLOB);
                            LogLogic.LogDelete(db.TransactionID, taxYearRTLOB, lockInfo.UserID);
                        }

                        // All removals are saved in one call before the CTL and then the journal
                        // are recalculated.
                        await db.SaveChangesAsync();

                        await CalculationLogic.CalculateCTL(db, taxPeriodID, lockInfo);
                        await CalculationLogic.CalculateJournal(db, taxPeriodID, lockInfo);
                    }
                    finally
                    {
                        // The screen lock is released only for one-off locks; other locks stay
                        // held after the method returns.
                        if (lockInfo.OnceOff)
                            await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                    }
                }
            }
        }

        public static async Task<string> GetCTLXML(IRenveFenDbContext db, IServerVersionInfoService serverVersionInfoService, int taxPeriodID, bool showFC, LockInfo lockInfo, params string[] roles)
        {
            using (log.TraceProfile(traceLevel: 1))
            {
                CalcHeader calcHeader = await db.SelectCalcHeaderByTaxPeriod(taxPeriodID);
                XmlList xml;
                Grid grid;
                // An accepted opening balance selects the full CTL builder, which also takes
                // showFC. Otherwise the opening-balance builder is used, and showFC is ignored.
                if (db.SelectCTLOBHeaderByCompany(calcHeader.CompanyId).IsAccepted)
                    (xml, grid) = await CreateCTLXML(db, serverVersionInfoService, taxPeriodID, showFC, lockInfo, roles);
                else
                    (xml, grid) = await CreateCTLOBXML(db, serverVersionInfoService, taxPeriodID, lockInfo, roles);

                // The body and the grid are wrapped under one root named "u", body first. The
                // result is serialized without indentation.
                XmlList xmllist = new XmlList("u");
                xmllist.Add(xml);
                xmllist.Add(grid);

                return xmllist.ToXML().ToString(SaveOptions.DisableFormatting);
            }
        }
    }
}
