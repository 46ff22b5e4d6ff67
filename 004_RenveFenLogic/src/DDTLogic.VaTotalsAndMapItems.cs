/*
 * Computes deferred-tax totals for a company's DDT view in a tax period, and maps DTC items onto a
 * DDT item. GetDDT_VA_Totals only reads: it follows DTC item links and the view's mappings to DDT
 * items, then sums their opening and closing values. MapItems takes a lock, adds one mapping per
 * DTC item and has CalculationLogic recalculate the period. It releases a once-off lock before any
 * error is rethrown.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Exceptions;
using RenveFen.Logic.Global;
using RenveFen.Utilities;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Logic
{
    public static partial class DDTLogic
    {
        static LoggerAdapter LogAdapter = LogManagerAdapter.GetLogger(typeof(DDTLogic));
        /// <summary>
        /// Returns (opening, movement, closing). Item1 sums the counted opening balances, Item3
        /// sums closing deferred tax from GetDT, and Item2 is Item3 minus Item1. For example,
        /// openings of 100 and a closing of 150 give (100, 50, 150).
        /// </summary>
        public static async Task<Tuple<decimal, decimal, decimal>> GetDDT_VA_Totals(IRenveFenDbContext db, int taxPeriodId)
        {
            LogAdapter.TraceEnter();
            try
            {
                var calcHeader = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, taxPeriodId);
                var dtcItems = await DatabaseSelector.SelectDTCItems(db, calcHeader.Id);
                var thisDDT = DatabaseSelector.SelectDDTHeaderByCompanyTaxPeriod(db, calcHeader.CompanyId, taxPeriodId);
                // Single throws unless exactly one view belongs to this DDT header.
                var thisDDTView = db.DDTView.Where(x => x.DDTHeaderID == thisDDT.DDTHeaderID).ToList().Single(x => x.DDTHeaderID == thisDDT.DDTHeaderID);
                var ddtItems = db.DDTItem.Where(x => x.DDTViewID == thisDDTView.DDTViewID).ToList();
                var ddtMappings = db.DDTMapping.Where(x => x.DDTViewID == thisDDTView.DDTViewID).ToList();
                var taxPeriod = await DatabaseSelector.SelectTaxPeriod(db, taxPeriodId);
                var taxYear = DatabaseSelector.SelectTaxYear(db, taxPeriod.TaxYearID);
                var openings = DatabaseSelector.SelectDTCOpeningBalancesByTaxYear(db, taxYear.TaxYearID);
                List<DDTItem> linkedDDTItems = new List<DDTItem>();
                // For each DTC item with a link, takes the DDT item from the first mapping that
                // points at the linked item. The break skips any later mapping for that same
                // linked item.
                foreach (var dtcItem in dtcItems)
                {
                    if (dtcItem.LinkedDTCItemID != null)
                    {
                        foreach (var ddtMapping in ddtMappings)
                        {
                            if (ddtMapping.DTCItemID == dtcItem.LinkedDTCItemID)
                            {
                                linkedDDTItems.Add(ddtItems.FilterItem(ddtMapping.DDTItemID));
                                break;
                            }
                        }
                    }
                }
                decimal va = 0;
                decimal op = 0;
                decimal cls = 0;
                // Without this, an item reached from several DTC items would be summed more than
                // once.
                linkedDDTItems = linkedDDTItems.Distinct().ToList();
                foreach (var ddtItem in linkedDDTItems.Distinct())
                {
                    decimal thisva = 0;
                    decimal thiscls = 0;
                    foreach (var ddtMapping in ddtMappings.FilterByDDTItem(ddtItem.DDTItemID).Where(x => x.DTCItemID != null))
                    {
                        var dtcItem = dtcItems.FilterItem(ddtMapping.DTCItemID.Value);
                        // The closing item is the first DTC item whose link points back at the
                        // mapped item. If there is none, this mapping adds nothing.
                        foreach (var dtcClosingItem in dtcItems)
                        {
                            if (dtcClosingItem.LinkedDTCItemID == dtcItem.DTCItemID)
                            {
                                var opening = openings.FilterByCalculationGroupAndItem(dtcClosingItem.CalculationGroupID, dtcClosingItem.CalculationItemID);
                                // An opening with a CreatedByUserID of zero is left out of the
                                // opening sum, but its closing value still counts.
                                if (opening.CreatedByUserID != 0)
                                {
                                    thisva += opening.OpeningDT;
                                }

                                thiscls += DTCLogic.GetDT(dtcClosingItem.ClosingCA, dtcClosingItem.ClosingTB, dtcClosingItem.ClosingRate);
                                break;
                            }
                        }
                    }
                    // The names cross over here. thisva is the opening part and thisop is the
                    // movement, so op gathers openings and va gathers movements.
                    var thisop = thiscls - thisva;
                    op += thisva;
                    cls += thiscls;
                    va += thisop;
                }
                var returnValue = new Tuple<decimal, decimal, decimal>(op, va, cls);
                LogAdapter.TraceLeave(returnValue);
                return returnValue;
            }
            catch (Exception exception)
            {
                LogAdapter.TraceError(exception);
                throw;
            }
        }

        /// <summary>
        /// Maps every entry of dtItems to ddtItemID in the view, then recalculates the DDT for the
        /// view's tax period.
        /// </summary>
        public static async Task MapItems(IRenveFenDbContext db, int viewId, bool forPreviousYear, long ddtItemID, List<DTCInfo> dtItems, LockInfo lockInfo)
        {
            LogAdapter.TraceEnter();
            try
            {
                // If this throws, nothing is mapped and the lock is not removed below.
                await AccessLogic.GetLockOrFail(db, lockInfo);
                // Holds any failure from mapping or recalculation so that a once-off screen lock
                // is released first.
                Exception exception = null;
                try
                {
                    var ddtView = db.DDTView.Include(x => x.DDTHeader).Single(x => x.DDTViewID == viewId);
                    foreach (var dt in dtItems)
                    {
                        DDTLogic.AddDDTMappingPassthrough(db, viewId, ddtItemID, dt.ID, forPreviousYear, lockInfo);
                    }
                    await CalculationLogic.CalculateDDT(db, ddtView.DDTHeader.TaxPeriodID, lockInfo);
                }
                catch (Exception e)
                {
                    exception = e;
                }
                if (lockInfo.OnceOff)
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
                if (exception != null)
                {
                    // Rethrows with the original stack trace kept, so the outer catch logs the
                    // real failure point.
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }

                LogAdapter.TraceLeave();
            }
            catch (Exception exception)
            {
                LogAdapter.TraceError(exception);
                throw;
            }
        }
    }
}
