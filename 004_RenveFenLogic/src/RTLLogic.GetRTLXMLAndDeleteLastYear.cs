/*
 * Builds the RTL/OB screen XML, deletes a company's last-year RTL/OB data and reports whether a
 * calculation counts as accepted, all from the calculation header of a tax period. GetRTLXML picks
 * one of two builders depending on whether the company's RTL/OB header is accepted. DeleteLastYear
 * runs only for an unaccepted header whose first RTL header has a zero CreatedByUserID. It takes a
 * lock, removes tracked rows with a single save, then recalculates the RTL and the journal. It
 * releases a once-off lock before rethrowing any failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;

namespace RenveFen.Logic
{
    /// <summary>
    /// RTL (or OB) functions.
    /// </summary>
    public static partial class RTLLogic
    {
        /// <summary>
        /// Builds the RTL/OB screen XML for the tax period.
        /// </summary>
        /// <param name="db"></param>
        /// <param name="taxPeriodID"></param>
        /// <param name="lockInfo"></param>
        /// <param name="roles"></param>
        /// <returns></returns>
        public static async Task<string> GetRTLXML(this IRenveFenDbContext db, int taxPeriodID, LockInfo lockInfo, params string[] roles)
        {
            CalcHeader calcHeader = await db.SelectCalcHeaderByTaxPeriod(taxPeriodID);
            XmlList leftContainer;
            Grid rightContainer;

            // An accepted header uses the RTL builder and an unaccepted one uses the RTL/OB
            // builder; both return a left XmlList and a right Grid.
            if (db.SelectRTLOBHeaderByCompany(calcHeader.CompanyId).IsAccepted)
            {
                (leftContainer, rightContainer) = await CreateRTLXML(db, taxPeriodID, lockInfo, roles);
            }
            else
            {
                (leftContainer, rightContainer) = await CreateRTLOBXML(db, taxPeriodID, lockInfo, roles);
            }

            // The collection initializer adds the left container first, so it comes before the
            // grid under the "u" root.
            XmlList xml = new XmlList("u") { leftContainer, rightContainer };

            // DisableFormatting writes the XML without indentation or added whitespace.
            return xml.ToXML().ToString(System.Xml.Linq.SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// Removes the last years' data, and recalculates the calculations.
        /// </summary>
        /// <param name="db"></param>
        /// <param name="taxPeriodID"></param>
        /// <param name="lockInfo"></param>
        /// <returns></returns>
        public static async Task DeleteLastYear(this IRenveFenDbContext db, int taxPeriodID, LockInfo lockInfo)
        {
            CalcHeader calcHeader = await db.SelectCalcHeaderByTaxPeriod(taxPeriodID);
            var rtlHeader = db.SelectRTLOBHeaderByCompany(calcHeader.CompanyId);
            // An accepted header exits before any lock is taken, so nothing is deleted or
            // recalculated.
            if (rtlHeader.IsAccepted)
            {
                return;
            }

            if (db.SelectFirstRTLHeaderByCompany(calcHeader.CompanyId).CreatedByUserID != 0)
            {
                return;
            }

            // The lock is taken outside the try block, so a failure here skips both the deletion
            // and the lock release below.
            await AccessLogic.GetLockOrFail(db, lockInfo);

            // The exception is held rather than thrown so that the once-off lock release below
            // runs first.
            Exception ex = null;

            try
            {
                var rtlDetails = db.SelectRTLOBItems(rtlHeader.RTLOBHeaderID);
                var taxYears = db.SelectTaxYearsForRTLOBHistoryByRTLOBHeader(rtlHeader.RTLOBHeaderID);
                var rtlGroups = db.SelectCalculationGroupsRTLOBByRTLOBHeader(rtlHeader.RTLOBHeaderID);
                var calcItems = db.SelectCalculationItemsRTLOBByRTLOBHeader(rtlHeader.RTLOBHeaderID);

                // The last tax year is whichever comes last in the order the query returns, not a
                // sorted order.
                var lastTaxYear = taxYears.LastOrDefault();
                CalculationItem removeITPCalcItem = null;

                //Delete the details
                foreach (CalculationGroup calcGroup in rtlGroups)
                {
                    var items = calcItems.FilterByGroup(calcGroup.CalculationGroupID).OrderBy(ci => ci.Sequence);

                    if (items.Any())
                    {
                        foreach (var item in items)
                        {
                            // The earliest non-display-only tax year by StartDate. If several
                            // items match it, removeITPCalcItem ends up as the last one in
                            // Sequence order.
                            var firstTY = taxYears.Where(ty => !ty.DisplayOnly).OrderBy(ty => ty.StartDate).FirstOrDefault();

                            if (firstTY != null && item.TaxYearID != null && item.TaxYearID == firstTY.TaxYearID)
                            {
                                removeITPCalcItem = item;
                            }

                            // Looks up the detail row for this group, the last tax year and this
                            // calculation item.
                            var rtlDetail = rtlDetails.FilterByGroupTaxYearAndCalculationItem(calcGroup.CalculationGroupID, lastTaxYear.TaxYearID, item.CalculationItemID);

                            // Only rows with a non-zero CreatedByUserID are deleted. Each deleted
                            // row is also dropped from the local list so the later steps no longer
                            // see it.
                            if (rtlDetail.CreatedByUserID != 0)
                            {
                                var rt = db.TrackRTLOBItem(rtlDetail.RTLOBItemID);

                                db.RTLOBItem.Remove(rt);
                                LogLogic.LogDelete(db.TransactionID, rt, lockInfo.UserID);
                                rtlDetails.Remove(rtlDetail);
                            }
                        }

                        // Groups that have calculation items skip the group-level row handling
                        // below.
                        continue;
                    }

                    // Groups without items are handled through a single row per group and tax
                    // year.
                    var genericItem = rtlDetails.FilterByGroupAndTaxYear(calcGroup.CalculationGroupID, lastTaxYear.TaxYearID);

                    if (genericItem.CreatedByUserID != 0)
                    {
                        var rt = db.TrackRTLOBItem(genericItem.RTLOBItemID);

                        db.RTLOBItem.Remove(rt);
                        LogLogic.LogDelete(db.TransactionID, rt, lockInfo.UserID);
                        rtlDetails.Remove(genericItem);
                    }
                }

                //Delete the layer2tax selection
                if (removeITPCalcItem != null)
                {
                    // Matches are gathered first so that rtlDetails is not changed while the
                    // foreach below is enumerating it.
                    var l2Rtls = new List<RTLOBItem>();

                    foreach (var item in rtlDetails)
                    {
                        // Matches every remaining row for the item, across all groups and tax
                        // years.
                        if (item.CalculationItemID == removeITPCalcItem.CalculationItemID)
                        {
                            l2Rtls.Add(item);
                        }
                    }

                    foreach (var l2Rtl in l2Rtls)
                    {
                        var rt = db.TrackRTLOBItem(l2Rtl.RTLOBItemID);

                        db.RTLOBItem.Remove(rt);
                        LogLogic.LogDelete(db.TransactionID, rt, lockInfo.UserID);
                        rtlDetails.Remove(l2Rtl);
                    }

                    // The calculation item itself is removed after its detail rows.
                    var ci = db.TrackCalculationItem(removeITPCalcItem.CalculationItemID);

                    db.CalculationItem.Remove(ci);
                    LogLogic.LogDelete(db.TransactionID, ci, lockInfo.UserID);
                }

                // All removals are saved in one call, before recalculation, so the calculations
                // read the reduced data.
                await db.SaveChangesAsync();

                //Recalculate
                await CalculationLogic.CalculateRTL(db, taxPeriodID, lockInfo);
                // The journal is recalculated after the RTL.
                await CalculationLogic.CalculateJournal(db, taxPeriodID, lockInfo);
            }
            catch (Exception ex2)
            {
                ex = ex2;
            }

            // A once-off lock is released whether the work succeeded or failed.
            if (lockInfo.OnceOff)
            {
                await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }

            if (ex != null)
            {
                // Rethrowing through ExceptionDispatchInfo keeps the original stack trace.
                ExceptionDispatchInfo.Capture(ex).Throw();
            }
        }

        /// <summary>
        /// This method will determine if a calculation is accepted for RTL/OB/DT.
        /// If the royalty setting is set to yes, and the RTL/OB is not accepted, it will return false, otherwise, true.
        /// </summary>
        /// <param name="db"></param>
        /// <param name="taxPeriodID"></param>
        /// <returns></returns>
        public static async Task<bool> IsAccepted(this IRenveFenDbContext db, int taxPeriodID)
        {
            CalcHeader calcHeader = await db.SelectCalcHeaderByTaxPeriod(taxPeriodID);
            var royaltyValid = await ManagerLogic.IsRoyaltyValid(db, calcHeader.DateCreated);

            var cics = db.SelectIncomeCategoriesByCalculation(calcHeader.Id);
            // Any category with IsRefined set counts, whether its value is true or false.
            var hasRefinedIncomeCategory = cics.Any(cic => cic.IsRefined != null);
            // Royalty applies only if the company uses it and royalty is valid for the
            // calculation's creation date.
            var useRoyalty = (await db.SelectCompany(calcHeader.CompanyId)).UseRoyalty && royaltyValid;

            if (useRoyalty && hasRefinedIncomeCategory)
            {
                var rtlOB = db.SelectRTLOBHeaderByCompany(calcHeader.CompanyId);

                // A header with a zero CreatedByUserID is treated as accepted.
                if (rtlOB.CreatedByUserID == 0)
                {
                    return true;
                }

                return rtlOB.IsAccepted;
            }

            // When royalty does not apply or no category is refined, the calculation always counts
            // as accepted.
            return true;
        }
    }
}
