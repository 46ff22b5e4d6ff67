/*
 * Extends a company's CTL opening-balance schedule by one tax year, either after its latest year
 * (forward) or before its earliest (backward). Guards run before the lock is taken. Under the
 * lock, the new year is found or created and opening-balance rows are filled in for every
 * calculation group of the company's "Current Tax Liability" template. Backward adds then
 * recalculate the CTL and journal for the period. A progress task reports each stage, and the
 * finally block releases a once-off lock and clears that task on every exit after locking.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using System.Data.Entity;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using System.Data;
using System.Data.Entity.Migrations;
using System.Timers;
using System.DirectoryServices.AccountManagement;

using RenveFen.Logic.Calculations;
using RenveFen.Logic.Global;
using RenveFen.Utilities;
using DevExpress.Spreadsheet;
using RenveFen.Utilities.WaitOperations;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using TaxYear = RenveFen.Framework.Model.Entities.TaxYear;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;

namespace RenveFen.Logic
{
    public static partial class CTLLogic
    {
        /// <summary>
        /// Adds one tax year to the company's liability opening-balance schedule. Returns false
        /// before locking when a guard fails, and true once the year is added; an error while
        /// adding it is passed on to the caller.
        /// </summary>
        public static async Task<bool> AddTaxYear(IRenveFenDbContext db, bool forward, int taxPeriodID, LockInfo lockInfo)
        {
            var waitOperationChannel = WaitOperationUpdateChannel.GetWaitOperationUpdateChannel();
            // Stays null until progress reporting starts, so the finally block clears a task only
            // if one was created.
            MeasuredWaitOperationTask aTask = null;

            var calcHeader = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, taxPeriodID);
            var obCTL = DatabaseSelector.SelectCTLOBHeaderByCompany(db, calcHeader.CompanyId);

            // A backward add is refused once the opening-balance header is accepted; forward adds
            // skip this check.
            if (!forward && obCTL.IsAccepted)
                return false;

            var firstCalcHeader = await DatabaseSelector.SelectCalcHeaderFirstByCompany(db, calcHeader.CompanyId);
            var ctlheader = DatabaseSelector.SelectCTLHeaderByTaxPeriod(db, taxPeriodID);

            // A backward add also requires the period to be the company's first calculation header
            // and its CTL header to have a CreatedByUserID of 0.
            if (!forward && (firstCalcHeader.TaxPeriodId != taxPeriodID || ctlheader.CreatedByUserID != 0))
                return false;

            // The guards above return before locking; from here on, every exit, including the
            // early false returns inside the try, passes through the finally block.
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                try
                {
                    var ctlobitems = DatabaseSelector.SelectCTLOBItems(db, obCTL.CTLOBHeaderID);

                    // The code treats First() of this list as the latest year and LastOrDefault()
                    // as the earliest, so an empty history ends the call with false.
                    var taxYears = FetchHelper.SelectTaxYearsForCTLOBHistoryByCTLOBHeader(db, obCTL.CTLOBHeaderID);
                    var lastYear = taxYears.LastOrDefault();
                    if (lastYear == null)
                        return false;

                    // This is the company's tax year with the latest start date; First() throws if
                    // the company has none.
                    var newTaxYear = db.TaxYear.Where(x => x.CompanyID == calcHeader.CompanyId).OrderByDescending(x => x.StartDate).First();

                    // Check if max date year exists
                    if (forward && newTaxYear.EndDate.Year - 1 == taxYears.First().EndDate.Year)
                        return false;

                    DateTime endDate;
                    // Forward: start is the day after the latest end and end is one year after it;
                    // backward: end is the day before the earliest start and start is one year
                    // before it.
                    endDate = forward ? taxYears.First().EndDate.AddYears(1) : lastYear.StartDate.AddDays(-1);

                    var startDate = forward ? taxYears.First().EndDate.AddDays(1) : lastYear.StartDate.AddYears(-1);

                    int counter = 0;

                    // Declared with four steps; the updates below report steps 1, 2 and 4.
                    aTask = WaitOperationUpdateChannel.CreateMeasuredTask("Adding CTL Tax Year " + endDate.Year.ToString(), 4);
                    await waitOperationChannel.SendUpdateAsync(aTask);
                
                    var calcTemplate = DatabaseSelector.SelectCalculationTemplateByCompanyAndName(db, calcHeader.CompanyId, "Current Tax Liability");
                    IEnumerable<CalculationGroup> groups = DatabaseSelector.SelectCalculationGroupsByTemplate(db, calcTemplate.CalculationTemplateID);


                    var calcItemCTLOBs = FetchHelper.SelectCalculationItemsCTLOBByCTLOBHeader(db, obCTL.CTLOBHeaderID);
                    var calcItems = FetchHelper.SelectCalculationItemsByTemplate(db, calcTemplate.CalculationTemplateID);

                    await waitOperationChannel.SendUpdateAsync(aTask.UpdateTask("Creating year", 1));
                    List<TaxYear> years = DatabaseSelector.SelectTaxYearsByCompany(db, calcHeader.CompanyId).ToList();

                    // An existing company year with the computed start date is reused. Otherwise
                    // one is created with the tax rate of the adjacent year, together with an
                    // empty CTL_A row that is added to the in-memory list as well as the context
                    // and then saved.
                    TaxYear taxYear = years.FirstOrDefault(x => x.StartDate == startDate);
                    if (taxYear == null)
                    {
                        taxYear = CreateHelper.CreateTaxYear(db, calcHeader.CompanyId, endDate.Year.ToString(), startDate, endDate, forward ? taxYears.First().TaxRate : lastYear.TaxRate, true, lockInfo, true);
                        var calcGroup = groups.FirstOrDefault(x => x.GroupCode == "CTL_A");
                        CTLOBItem newCTLOBItem = new CTLOBItem()
                        {
                            CTLOBHeaderID = obCTL.CTLOBHeaderID,
                            TaxYearID = taxYear.TaxYearID,
                            CalculationGroupID = calcGroup.CalculationGroupID,
                            CreatedByUserID = lockInfo.UserID,
                            ModifiedByUserID = lockInfo.UserID,
                            DateCreated = DateTime.Now,
                            DateModified = DateTime.Now
                        };
                        db.CTLOBItem.Add(newCTLOBItem);
                        ctlobitems.Add(newCTLOBItem);
                        await db.SaveChangesAsync();
                    }

                    taxYears.Add(taxYear);

                    // Re-sorting by descending end date puts the new year in place, so First()
                    // stays the latest year and Last() the earliest, which the CTL_C branch relies
                    // on.
                    taxYears = taxYears.OrderByDescending(ty => ty.EndDate).ToList();

                    
                    await waitOperationChannel.SendUpdateAsync(aTask.UpdateTask("Adding calculation groups...", 2));
                    foreach (var calcGroup in groups)
                    {
                        // Items of this group from the schedule, in Sequence order; the CTL_C
                        // branch rebuilds this list whenever it adds an item.
                        List<CalculationItem> ciForCalcGroups = (calcItemCTLOBs.FilterByGroup(calcGroup.CalculationGroupID)).OrderBy(ci => ci.Sequence).ToList();

                        // Reset per group; only the CTL_A branch assigns it, and that branch
                        // continues, so every other group sees 0.
                        decimal prior = 0;

                        // We can guarantee there is only one item for these groups per year because of the dialogs
                        if (calcGroup.GroupCode == "CTL_A")
                        {
                            // CTL_A holds a single row per year. The new year's row takes the
                            // value of the earliest year before this call, rounded to the
                            // configured decimal places, and only when that row was user-created.
                            CTLOBItem CTLItem = ctlobitems.FilterByGroupAndTaxYear(calcGroup.CalculationGroupID, lastYear.TaxYearID);
                            if (CTLItem.CreatedByUserID != 0)
                            {
                                var decimalPlaces = await RenveFen.Logic.Calculations.Global.GlobalLogic.GetDecimalPlaces(db);
                                prior = Math.Round(CTLItem.Value, decimalPlaces);
                                InitHelper.ProxyWithCopyBack(CTLItem, x => x, x => db.CTLOBItem.AddOrUpdate(x));
                                ctlobitems.FilterByGroupAndTaxYear(calcGroup.CalculationGroupID, taxYear.TaxYearID).Value = prior;
                            }
                            CTLItem = null;
                            continue;
                        }
                        // These items must be setup for each year
                        foreach (TaxYear taxYear2 in taxYears)
                        {
                            // Groups other than CTL_C and CTL_H get one group-level row per year,
                            // with no item id. Existence is checked against the in-memory list,
                            // and SingleOrDefault throws if more than one row matches.
                            if (calcGroup.GroupCode != "CTL_C" && calcGroup.GroupCode != "CTL_H" && ctlobitems.SingleOrDefault(x => x.CTLOBHeaderID == obCTL.CTLOBHeaderID && x.TaxYearID == taxYear2.TaxYearID && x.CalculationGroupID == calcGroup.CalculationGroupID) == null)
                            {
                                // The value passed is the prior variable, which is always 0 in
                                // this path.
                                CreateHelper.CreateCTLOBItem(db, obCTL.CTLOBHeaderID, calcGroup.CalculationGroupID, new long?(), taxYear2.TaxYearID, prior, 0M, lockInfo, true);
                            }

                            if (calcGroup.GroupCode == "CTL_C")
                            {
                                // Sent on every year of the CTL_C pass, so step 4 may be reported
                                // several times.
                                await waitOperationChannel.SendUpdateAsync(aTask.UpdateTask("Adding prior year adjustment items", 4));
                                string description = taxYear2.EndDate.Year.ToString();
                                // Prior-year adjustment items are matched by display text equal to
                                // the year's end-year number; SingleOrDefault throws if two items
                                // share it.
                                CalculationItem priorYearItem = calcItems.SingleOrDefault(x => x.DisplayText == description);
                                // The earliest year (last in descending order) never gets an
                                // adjustment item.
                                if (priorYearItem == null && taxYear2 != taxYears.Last())
                                {
                                    // Created with sequence 999999 so that it sorts after existing
                                    // items, then the group is resequenced.
                                    priorYearItem = CreateHelper.CreateCalculationItem(db, calcGroup.CalculationGroupID, new long?(), description, 999999, true, taxYear2?.TaxYearID, lockInfo, true);
                                    ModifyHelper.SequenceCalculationItemsInGroupForTemplate(db, calcGroup.CalculationGroupID);
                                    calcItemCTLOBs.Add(priorYearItem);
                                    calcItems.Add(priorYearItem);
                                    ciForCalcGroups = (calcItemCTLOBs.FilterByGroup(calcGroup.CalculationGroupID)).OrderBy(ci => ci.Sequence).ToList();
                                }
                                else if (priorYearItem != null && taxYear2 != taxYears.Last())
                                {
                                    // An item found in the template may not yet be in either list;
                                    // adding it to both makes the rebuilt list below include it.
                                    if (!calcItemCTLOBs.Contains(priorYearItem))
                                        calcItemCTLOBs.Add(priorYearItem);
                                    if (!calcItems.Contains(priorYearItem))
                                        calcItems.Add(priorYearItem);
                                    ciForCalcGroups = (calcItemCTLOBs.FilterByGroup(calcGroup.CalculationGroupID)).OrderBy(ci => ci.Sequence).ToList();
                                }
                            }

                            foreach (var calcItem in ciForCalcGroups)
                            {
                                // Unlike the group-level check above, per-item rows are checked
                                // against the database, so rows created earlier in this call are
                                // found.
                                if (db.CTLOBItem.FirstOrDefault(x => x.CTLOBHeaderID == obCTL.CTLOBHeaderID && x.TaxYearID == taxYear2.TaxYearID && x.CalculationItemID == calcItem.CalculationItemID && x.CalculationGroupID == calcGroup.CalculationGroupID) == null)
                                {
                                    if (calcGroup.GroupCode == "CTL_C")
                                    {
                                        counter++;
                                        // Logs a running count of CTL_C rows created across all
                                        // years.
                                        Console.WriteLine("Creating OBItem [" + counter.ToString("000") + "] year Column: " + taxYear2.Description + ", Row: " + calcItem.DisplayText);
                                    }
                                    // New per-item rows start with zero values.
                                    CreateHelper.CreateCTLOBItem(db, obCTL.CTLOBHeaderID, calcGroup.CalculationGroupID, new long?(calcItem.CalculationItemID), taxYear2.TaxYearID, 0M, 0M, lockInfo, true);
                                }
                            }
                        }
                    }

                    // Only backward adds recalculate. The progress task is made the ambient parent
                    // so the two calculations nest under it, then the ambient parent is stepped
                    // back up.
                    if (!forward)
                    {
                        WaitOperationUpdateChannel.SetAmbientParentTask(aTask);
                        await CalculationLogic.CalculateCTL(db, taxPeriodID, lockInfo);
                        await CalculationLogic.CalculateJournal(db, taxPeriodID, lockInfo);
                        WaitOperationUpdateChannel.StepUpAmbientParentTask();
                    }
                }
                catch (Exception e)
                {
                    // The error is logged and rethrown, so the caller sees the failure rather than
                    // a false result.
                    Console.WriteLine(e.ToString());
                    throw;
                }
                return true;
            }
            finally
            {
                // Releases a once-off screen lock on every path out of the try, including early
                // returns and errors.
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);

                if (aTask != null)
                    await waitOperationChannel.ClearTaskAsync(aTask);
            }
        }
    }
}
