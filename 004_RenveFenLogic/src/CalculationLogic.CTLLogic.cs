/*
 * Accepts a company's current tax liability opening balance for one tax period, under a lock that
 * is released at the end only when it is once-off. Each opening-balance item value is first passed
 * through the period's opening exchange rate and saved. If the period belongs to the company's
 * latest calculation and its CTL header has been opened, the CTL tax years are trimmed to the
 * opening-balance years and the CTL_C rows are rebuilt. The opening-balance journals are then
 * cleared, every liability value is zeroed and opening balances are copied in by group, tax year
 * and calculation item. If the header has not been opened, ContinueCTL runs instead, and
 * CalculateCTL and CalculateJournal then always run in that order.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Runtime.CompilerServices;

using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using MoreLinq;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using CompanyCurrency = RenveFen.Framework.Model.Entities.CompanyCurrency;
using TaxYear = RenveFen.Framework.Model.Entities.TaxYear;

#endregion

namespace RenveFen.Logic
{
	public static partial class CTLLogic
	{
        public async static Task AcceptCTL(IRenveFenDbContext db, int taxPeriodID, LockInfo lockInfo)
        {
            // The lock is taken before the try block, so if it cannot be obtained the finally
            // block never runs and no lock is removed.
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                // Resolves the calculation header for the period; its CompanyId scopes every later
                // lookup, including the opening-balance header and currencies.
                var calc = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, taxPeriodID);

                var ctlQB = DatabaseSelector.TrackCTLOBHeaderByCompany(db, calc.CompanyId);
                var items = DatabaseSelector.TrackCTLOBItems(db, ctlQB.CTLOBHeaderID); 

                var taxPeriod = await DatabaseSelector.SelectTaxPeriod(db, taxPeriodID);
                // These are the tax years present in the opening-balance history, and they decide
                // which years the current liability may keep.
                IEnumerable<TaxYear> ctlobYears = FetchHelper.SelectTaxYearsForCTLOBHistoryByCTLOBHeader(db, ctlQB.CTLOBHeaderID);
                var ctlobLastAcceptedYear = ctlobYears.LastOrDefault();

                // Local and foreign currencies are both resolved as of the period's end date, and
                // the exchange rate between them is fetched for this period.
                CompanyCurrency calcLC = FetchHelper.SelectLC(db, calc.CompanyId, taxPeriod.EndDate);
                CompanyCurrency calcFC = FetchHelper.SelectFC(db, calc.CompanyId, taxPeriod.EndDate);
                var er = await GlobalLogic.FetchExchangeRate(db, taxPeriodID, calcLC.CurrencyID, calcFC.CurrencyID);

                foreach (var ctlItem in items)
                {
                    // Each item's value is replaced by the result of AtOpeningRate, and the new
                    // value is set through the lambda passed to LogChange with the transaction and
                    // user rather than assigned directly.
                    var value = er.AtOpeningRate(ctlItem.Value);
                    LogLogic.LogChange<CTLOBItem>(db.TransactionID, ctlItem.CTLOBItemID, lockInfo.UserID, ctlItem,
                        qi => qi.Value = value);
                }

                // The empty lambda changes no field, but it still passes the header through
                // LogChange under the same transaction and user.
                LogLogic.LogChange<CTLOBHeader>(db.TransactionID, ctlQB.CTLOBHeaderID, lockInfo.UserID, ctlQB, qbh => { });

                // The converted opening-balance values are saved before any current-liability data
                // is read or changed.
                await db.SaveChangesAsync();

                var ct = DatabaseSelector.SelectCTLHeaderByTaxPeriod(db, taxPeriodID);

                //If current time equals last calculation's business date, backup current data into historical data and clear data.
                var currentCalc = await DatabaseSelector.SelectCalcHeaderFirstByCompany(db, calc.CompanyId);
                // Only the company's latest calculation period may have its current liability
                // rebuilt; older periods skip to the calculations at the end.
                if (currentCalc.TaxPeriodId == taxPeriodID) //if this is the latest in time for the company
                {
                    // A CreatedByUserID of zero marks a CTL header that was never opened, and that
                    // case is handled by ContinueCTL further down.
                    if (ct.CreatedByUserID != 0) //if this CL had been opened up for calculation
                    {
                        //Archive current CL to history 
                        var tldlgroups = FetchHelper.SelectCalculationGroupsCTLByHeader(db, ct.CTLHeaderID);
                        var systemCalculationTemplate = DatabaseSelector.SelectCalculationTemplateByCompanyAndName(db, calc.CompanyId, "Current Tax Liability"); //no template, global one
                        var systemcalculationGroups = DatabaseSelector.SelectCalculationGroupsByTemplate(db, systemCalculationTemplate.CalculationTemplateID);

                        var currentLiability = DatabaseSelector.TrackCTLItems(db, ct.CTLHeaderID);

                        // FilterHistoryRange yields tax year IDs, which are matched below against
                        // TaxYearID in the opening-balance years.
                        var currentLiabilityYears = currentLiability.FilterHistoryRange();
                        var CTLCalcItems = FetchHelper.SelectCalculationItemsCTLByCTLHeader(db, ct.CTLHeaderID);

                        List<TaxYear> currentTaxYears = new List<TaxYear>();

                        foreach (var CTLExistingYear in currentLiabilityYears)
                        {
                            //delete out historical years no longer in CTLOB years
                            if (ctlobYears.FirstOrDefault(x => x.TaxYearID == CTLExistingYear) == null)      //to be deleted
                            {
                                //Delete CTL Item and TaxYear and Calcitem for that TaxYear 
                                var txyear = db.TaxYear.FirstOrDefault(x => x.TaxYearID == CTLExistingYear);
                                // The flag limits the save to loop passes that actually removed
                                // something.
                                var deleteIt = false;
                                foreach (var ctl_item in currentLiability.Where(x => x.TaxYearID == CTLExistingYear))
                                {
                                    db.CTLItem.Remove(ctl_item);
                                    deleteIt = true;
                                }
                                // Calculation items are matched to the year through the header's
                                // CTL calculation items and then loaded by ID before removal.
                                foreach (var ctl_item in CTLCalcItems)
                                {
                                    if (ctl_item.TaxYearID == CTLExistingYear)
                                    {
                                        var calcitem = db.CalculationItem.FirstOrDefault(x => x.CalculationItemID == ctl_item.CalculationItemID);
                                        if (calcitem != null)
                                        {
                                            db.CalculationItem.Remove(calcitem);
                                            deleteIt = true;
                                        }
                                    }
                                }
                                // Unless it is the period's own tax year, the TaxYear row itself
                                // is deleted, along with every CTLItem and CalculationItem in the
                                // database that carries that year, not only this header's.
                                if (txyear != null && txyear.TaxYearID != taxPeriod.TaxYearID)
                                {
                                    foreach (var ctlItem in db.CTLItem.Where(x => x.TaxYearID == txyear.TaxYearID))
                                        db.CTLItem.Remove(ctlItem);
                                    foreach (var calcitem in db.CalculationItem.Where(x => x.TaxYearID == txyear.TaxYearID))
                                    {
                                        db.CalculationItem.Remove(calcitem);
                                    }
                                    db.TaxYear.Remove(txyear);
                                    deleteIt = true;
                                }
                                if (deleteIt)
                                    await db.SaveChangesAsync();
                            }
                        }

                        //re-read remaining historical years out
                        currentLiability = DatabaseSelector.TrackCTLItems(db, ct.CTLHeaderID);
                        currentLiabilityYears = currentLiability.FilterHistoryRange();
                        CTLCalcItems = FetchHelper.SelectCalculationItemsCTLByCTLHeader(db, ct.CTLHeaderID);

                        // CTL_C is looked up in the system template's groups; if it is missing,
                        // the rebuild below is skipped but zeroing and copying still run.
                        var CTL_CGroup = systemcalculationGroups.FirstOrDefault(x => x.GroupCode == "CTL_C");

                        if (CTL_CGroup != null)
                        {

                            // Collects the TaxYear entities for the surviving years; years that
                            // get an opening-balance row below are removed from this list.
                            foreach (var taxYear in currentLiabilityYears)
                            {
                                var thisTaxYear = db.TaxYear.FirstOrDefault(x => x.TaxYearID == taxYear);
                                if (thisTaxYear != null)
                                {
                                    currentTaxYears.Add(thisTaxYear);
                                }
                            }

                            //Clear the existing LiabilityCalc_CurrentRate calculationItems
                            //Only delete on this Calc template
                            db.CTLItem.RemoveRange(db.CTLItem.Where(x => x.CTLHeaderID == ct.CTLHeaderID && x.CalculationGroupID == CTL_CGroup.CalculationGroupID).ToArray());
                            // The removal is saved before new rows are added, so old and new CTL_C
                            // rows never exist side by side.
                            await db.SaveChangesAsync();

                            // Each CTL_C opening-balance row becomes a new CTL item under this
                            // header with the same group, calculation item, value and tax year.
                            var obLiabilityItems = db.CTLOBItem.Where(x => x.CTLOBHeaderID == ctlQB.CTLOBHeaderID && x.CalculationGroupID == CTL_CGroup.CalculationGroupID).ToList();
                            foreach (var obcell in obLiabilityItems)
                            {
                                var ctlItem = new CTLItem();
                                ctlItem.CreatedByUserID = lockInfo.UserID;
                                ctlItem.ModifiedByUserID = lockInfo.UserID;
                                ctlItem.DateCreated = DateTime.Now;
                                ctlItem.DateModified = DateTime.Now;
                                ctlItem.CTLHeaderID = ct.CTLHeaderID;
                                ctlItem.CalculationGroupID = obcell.CalculationGroupID;
                                ctlItem.CalculationItemID = obcell.CalculationItemID;
                                ctlItem.Value = obcell.Value;
                                ctlItem.TaxYearID = obcell.TaxYearID;

                                var year = currentTaxYears.FirstOrDefault(x => x.TaxYearID == obcell.TaxYearID);
                                // Example: if the remaining years are A and B and only A has a
                                // CTL_C opening-balance row, B stays in the list and gets a
                                // zero-valued row next.
                                if (year != null) currentTaxYears.Remove(year);
                                db.CTLItem.Add(ctlItem);
                            }


                            //Add CTL item for years without an opening balance
                            foreach (var year in currentTaxYears)
                            {
                                var calcitem = CTLCalcItems.FirstOrDefault(x => x.TaxYearID == year.TaxYearID); //not group specific!!
                                if (calcitem == null)
                                {
                                    calcitem = new CalculationItem();
                                    calcitem.CreatedByUserID = lockInfo.UserID;
                                    calcitem.ModifiedByUserID = lockInfo.UserID;
                                    calcitem.DateCreated = DateTime.Now;
                                    calcitem.DateModified = DateTime.Now;
                                    calcitem.DisplayText = year.Description;
                                    // A Sequence of 9999 sorts the generated item after lower
                                    // sequences when groups are ordered by Sequence later.
                                    calcitem.Sequence = 9999;
                                    calcitem.CalculationGroupID = CTL_CGroup.CalculationGroupID;
                                    calcitem.TaxYearID = year.TaxYearID;
                                    db.CalculationItem.Add(calcitem);
                                    // Saving before the CTL item is built gives the new
                                    // calculation item its CalculationItemID, which the CTL item
                                    // below copies.
                                    await db.SaveChangesAsync();

                                    // Adding the new item to CTLCalcItems lets another year in
                                    // this loop find and reuse it.
                                    CTLCalcItems.Add(calcitem);
                                }
                                if (calcitem != null)
                                {
                                    var ctlItem = new CTLItem();
                                    ctlItem.CreatedByUserID = lockInfo.UserID;
                                    ctlItem.ModifiedByUserID = lockInfo.UserID;
                                    ctlItem.DateCreated = DateTime.Now;
                                    ctlItem.DateModified = DateTime.Now;
                                    ctlItem.CTLHeaderID = ct.CTLHeaderID;
                                    ctlItem.CalculationGroupID = calcitem.CalculationGroupID;
                                    ctlItem.CalculationItemID = calcitem.CalculationItemID;
                                    ctlItem.Value = 0;
                                    ctlItem.TaxYearID = year.TaxYearID;
                                    db.CTLItem.Add(ctlItem);
                                    await db.SaveChangesAsync();
                                }
                            }

                            await db.SaveChangesAsync();
                        }

                        //re-read the current liability without duplicates
                        currentLiability = DatabaseSelector.TrackCTLItems(db, ct.CTLHeaderID);
                        var distinctLiability = new List<CTLItem>();
                        foreach (var liabilityItem in currentLiability)
                        {
                            if (!distinctLiability.Contains(liabilityItem))
                                distinctLiability.Add(liabilityItem);
                        }
                        currentLiability = distinctLiability;
                        CTLCalcItems = FetchHelper.SelectCalculationItemsCTLByCTLHeader(db, ct.CTLHeaderID);
                        currentLiabilityYears = currentLiability.FilterHistoryRange();
                        // Opening-balance calculation items are keyed to system group IDs, while
                        // CTLCalcItems belong to this CTL header's own groups.
                        var CTLOBCalcItems = FetchHelper.SelectCalculationItemsCTLOBByCTLOBHeader(db, ctlQB.CTLOBHeaderID);

                        //Clear the opening balance journals
                        var journalHeader = DatabaseSelector.SelectTaxJournalHeaderByCalculation(db, calc.Id);
                        // The listed journal codes are passed to ClearOBJournals for this
                        // calculation's journal header.
                        var obJournalCodes = new string[] { "JN_05", "JN_06", "JN_07", "JN_08", "JN_09", "JN_10", "JN_12", "JN_13", "JN_14" };
                        JournalLogic.ClearOBJournals(db, journalHeader, obJournalCodes);

                        foreach (var liabilityItem in currentLiability)
                        {
                            // Every liability value is reset first, so any group, year or
                            // calculation item that finds no opening balance below ends at zero.
                            liabilityItem.Value = 0;
                            liabilityItem.FCValue = 0;
                        }

                        //Copy the opening balances into the current liability
                        foreach (var ctlGroup in tldlgroups)
                        {
                            // The CTL group is paired with the system group of the same GroupCode,
                            // because opening-balance items are stored under system group IDs.
                            var systemGroup = EnumerableFilter.FilterByCode(systemcalculationGroups, ctlGroup.GroupCode);
                            var ctlGroupCalcItems = EnumerableFilter.FilterByGroup(CTLCalcItems, ctlGroup.CalculationGroupID).OrderBy(ci => ci.Sequence);

                            // Groups without calculation items are matched by group and tax year
                            // alone; groups with items are matched per item further down.
                            if (!ctlGroupCalcItems.Any())
                            {
                                foreach (var taxYearID in currentLiabilityYears)
                                {
                                    var liabilityItem = EnumerableFilter.FilterByGroupAndTaxYear(currentLiability, ctlGroup.CalculationGroupID, taxYearID);
                                    var obCTLItem = EnumerableFilter.FilterByGroupAndTaxYear(items, systemGroup.CalculationGroupID, taxYearID);
                                    var obCTLItems = EnumerableFilter.FilterAllByGroupTaxYearAndCalculationItem(items, systemGroup.CalculationGroupID, taxYearID, obCTLItem.CalculationItemID);
                                    // When several opening-balance rows share the group, year and
                                    // calculation item, one fresh item summing their Value and
                                    // FCValue stands in for them, and the first row's
                                    // CreatedByUserID is copied so the check below still passes.
                                    if (obCTLItems.Count > 1)
                                    {
                                        obCTLItem = new CTLOBItem() { CreatedByUserID = obCTLItem.CreatedByUserID };
                                        foreach (var obItem in obCTLItems)
                                        {
                                            obCTLItem.Value += obItem.Value;
                                            obCTLItem.FCValue += obItem.FCValue;
                                        }
                                    }
                                    // A CreatedByUserID of zero on either side marks an entry that
                                    // is not a real row, and no value is copied then.
                                    if (liabilityItem.CreatedByUserID != 0 && obCTLItem.CreatedByUserID != 0)
                                    {
                                        LogLogic.LogChange<CTLItem>(db.TransactionID, liabilityItem.CTLItemID, lockInfo.UserID, liabilityItem,
                                            li => { li.Value = obCTLItem.Value; li.FCValue = obCTLItem.FCValue; });
                                    }
                                }
                            }

                            var obGroupCalcItems = EnumerableFilter.FilterByGroup(CTLOBCalcItems, systemGroup.CalculationGroupID).OrderBy(ci => ci.Sequence).ToList();
                            foreach (var thisCTLGroupCalcItem in ctlGroupCalcItems)
                            {
                                // Calculation items are paired across the CTL and opening-balance
                                // groups by DisplayText; SingleOrDefault throws if two
                                // opening-balance items in the group share that text.
                                var obCalcItem = obGroupCalcItems.SingleOrDefault(x => x.DisplayText == thisCTLGroupCalcItem.DisplayText);
                                if (obCalcItem != null)
                                {
                                    foreach (var taxYearID in currentLiabilityYears)
                                    {
                                        var liabilityItem = EnumerableFilter.FilterByGroupTaxYearAndCalculationItem(currentLiability, ctlGroup.CalculationGroupID, taxYearID, thisCTLGroupCalcItem.CalculationItemID);
                                        var obCTLItem = EnumerableFilter.FilterFirstByGroupTaxYearAndCalculationItem(items, systemGroup.CalculationGroupID, taxYearID, obCalcItem.CalculationItemID);
                                        var obCTLItems = EnumerableFilter.FilterAllByGroupTaxYearAndCalculationItem(items, systemGroup.CalculationGroupID, taxYearID, obCalcItem.CalculationItemID);
                                        // Same summing of repeated opening-balance rows as for
                                        // groups without calculation items, here scoped to the
                                        // matched calculation item.
                                        if (obCTLItems.Count > 1)
                                        {
                                            obCTLItem = new CTLOBItem() { CreatedByUserID = obCTLItem.CreatedByUserID };
                                            foreach (var obItem in obCTLItems)
                                            {
                                                obCTLItem.Value += obItem.Value;
                                                obCTLItem.FCValue += obItem.FCValue;
                                            }
                                        }
                                        if (liabilityItem.CreatedByUserID != 0 && obCTLItem.CreatedByUserID != 0)
                                        {
                                            LogLogic.LogChange<CTLItem>(db.TransactionID, liabilityItem.CTLItemID, lockInfo.UserID, liabilityItem,
                                                li => { li.Value = obCTLItem.Value; li.FCValue = obCTLItem.FCValue; });
                                        }
                                    }
                                }
                            }
                        }

                        // One save commits the zeroed values and every copied opening balance.
                        await db.SaveChangesAsync();
                    }
                }

                if (currentCalc.TaxPeriodId == taxPeriodID) //if this is the latest in time for the company
                { 
                    // An unopened CTL header for the latest period is continued from scratch with
                    // 0 as the second argument, instead of being rebuilt above.
                    if (ct.CreatedByUserID == 0) //if this CL has not been opened up for calculation yet
                    {
                        await CalculationLogic.ContinueCTL(db, taxPeriodID, 0, lockInfo);

                    }
                }
                // CTL results are recalculated before the journal, and both run whether or not
                // this is the latest period.
                await CalculationLogic.CalculateCTL(db, taxPeriodID, lockInfo);

                await CalculationLogic.CalculateJournal(db, taxPeriodID, lockInfo);

            }
            finally
            {
                // Only a once-off lock is released here; any other lock is left for its holder to
                // remove.
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }

    }

}
