using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Tracer.Serilog;
using RenveFen.Utilities;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Framework.Cache;

using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using TaxYear = RenveFen.Framework.Model.Entities.TaxYear;
namespace RenveFen.Logic
{
    public static partial class CalculationLogic
    {
        #region check for stale calculations 
        /// <summary>
        /// Check the RTL tax year list to see if any year have been created since the last calculation.
        /// </summary>
        /// <param name="db"> database connection. </param>
        /// <param name="taxPeriodID"> taxperiod being checked. </param>
        /// <param name="taxYearID"> taxyear being checked. </param>
        /// <param name="rtlCalcGroups"> all groups for RTL to help insert.</param>
        public static async Task CheckRTLTaxYearListAsync(IRenveFenDbContext db, int taxPeriodID, int taxYearID, List<CalculationGroup> rtlCalcGroups, LockInfo lockInfo)
        {
            var decimalPlaces = await GlobalLogic.GetDecimalPlaces(db);

            RTLHeader rtlHeader = DatabaseSelector.SelectRTLHeaderByTaxPeriod(db, taxPeriodID);

            List<RTLItem> rtlItems = DatabaseSelector.SelectRTLItems(db, rtlHeader.RTLHeaderID);

            var rtlCalcItems = FetchHelper.SelectCalculationItemsRTLByRTLHeader(db, rtlHeader.RTLHeaderID);

            var ty = from t in DatabaseSelector.SelectTaxYearsByCompany(db, rtlHeader.CompanyID)
                     orderby t.EndDate descending
                     select t;

            List<TaxYear> allTaxYears = ty.ToList();

            // The query is sorted by EndDate, newest first, so this loop drops every year newer
            // than taxYearID. It stops at that year, leaving it and all older years. If taxYearID
            // is not found, every year is dropped and nothing is inserted.
            foreach(var taxYear in ty)
            {
                if (taxYear.TaxYearID == taxYearID)
                {
                    break;
                }

                allTaxYears.RemoveAll(
                    ta => ta.TaxYearID == taxYear.TaxYearID
                    );
            }

            //Maintain history when there are more records in the trial balance history than in the RTL history.
            TaxYear oldestTaxYear =
                (from ty1 in FetchHelper.SelectTaxYearsForRTLHistoryByRTLHeader(db, rtlHeader.RTLHeaderID)
                 orderby ty1.StartDate
                 select ty1).FirstOrDefault();

            //delete any already existing years
            allTaxYears.RemoveAll(ty1 => ty1.TaxYearID == oldestTaxYear?.TaxYearID);

            //If we have no existing RTLs, no need to check for already existing RTLs
            List<int> rtlTaxYearIDs = rtlItems.FilterHistoryRange();
            
            
            // Years already covered by the stored RTL history are not created again.
            foreach (var existingTaxYearID in rtlTaxYearIDs)
            {
                allTaxYears.RemoveAll(ty1 => ty1.TaxYearID == existingTaxYearID);
                
            }

            foreach(var validYear in allTaxYears)
            {
                //check if any rtl items exist for the tax year and skip the year if found.

                if (rtlCalcItems.SingleOrDefault(rtlci => (rtlci.CalculationItemID == -1) && (rtlci.TaxYearID == validYear.TaxYearID)) != null)
                {
                    // An item with CalculationItemID -1 for this year means the year's line
                    // already exists, so the year is skipped. SingleOrDefault throws if more than
                    // one such item is found.
                    continue;
                }

                List<int> newTaxYearIDsNotPersisted = rtlItems.FilterHistoryRange();
                // The new year goes first, ahead of the years already in the history range, so the
                // RTL_C line below gets one item for each of those years.
                newTaxYearIDsNotPersisted.Insert(0, validYear.TaxYearID);

                //insert into rtlitems table:
                foreach (var rtlCalculationGroup in rtlCalcGroups)
                {
                    // This is 0 unless an RTL_A opening balance is carried over from last year.
                    decimal lastYearValue = new decimal();

                    //find last year's clear decimal place value if it exists, or set it to 0.
                    if (rtlCalculationGroup.GroupCode == "RTL_A")
                    {
                        var lastTaxYear = ty.FirstOrDefault(t => t.EndDate < validYear.EndDate);
                        var lastYearValueRTLitem = lastTaxYear == null ? null : rtlItems.FilterByGroupAndTaxYear(rtlCalculationGroup.CalculationGroupID, lastTaxYear.TaxYearID);
                        // A CreatedByUserID of 0 is taken to mean no prior item was found, so
                        // lastYearValue stays 0.
                        if (lastYearValueRTLitem != null && lastYearValueRTLitem.CreatedByUserID != 0)
                        {
                            lastYearValue = lastYearValueRTLitem.Value;
                            lastYearValueRTLitem.ProxyWithCopyBack(itl => { itl.Value = 0; return DatabaseSelector.TrackRTLItem(db, itl.RTLItemID); }, itl => itl.Value = lastYearValueRTLitem.Value);
                        }
                    }

                    // Math.Round uses banker's rounding by default. With 2 decimal places, 12.345
                    // becomes 12.34 and 12.355 becomes 12.36.
                    RTLItem newRtlItem = CreateHelper.CreateRTLItem(db, rtlHeader.RTLHeaderID, rtlCalculationGroup.CalculationGroupID, null, validYear.TaxYearID, Math.Round(lastYearValue, decimalPlaces), lockInfo, true);
                    rtlItems.Add(newRtlItem);
                    var calcItems = from itci in rtlCalcItems.FilterByGroup(rtlCalculationGroup.CalculationGroupID)
                                    orderby itci.Sequence
                                    select itci;

                    //for each regular item create one, with value 0 for the next year
                    if (calcItems.Any())
                    {
                        foreach (var item in calcItems)
                        {
                            CreateHelper.CreateRTLItem(db, rtlHeader.RTLHeaderID, rtlCalculationGroup.CalculationGroupID, item.CalculationItemID, validYear.TaxYearID, 0, lockInfo, false);
                            rtlItems.Add(newRtlItem);
                        }

                        // The group's regular items are saved together, after all of them are
                        // created (the first item above was saved on its own).
                        await db.SaveChangesAsync();
                    }


                    if (rtlCalculationGroup.GroupCode == "RTL_C")
                    {
                        //create calculation item and RTL item and for every tax year before.
                        var calcItem = CreateHelper.CreateCalculationItem(db, rtlCalculationGroup.CalculationGroupID, null, validYear.Description, -1, true, validYear.TaxYearID, lockInfo, true);
                        // The new calculation item changes the group's item order, so the group is
                        // resequenced straight after it is added.
                        ModifyHelper.SequenceCalculationItemsInGroupForTemplate(db, rtlCalculationGroup.CalculationGroupID);

                        // Refetched so that the -1 check for the next valid year sees the
                        // calculation item just created for this year.
                        rtlCalcItems = FetchHelper.SelectCalculationItemsRTLByRTLHeader(db, rtlHeader.RTLHeaderID);

                        // One zero-valued item is created per year, e.g. new year 7 plus history
                        // years 5 and 6 gives three items.
                        foreach (var newTaxYearID in newTaxYearIDsNotPersisted)
                        {
                            CreateHelper.CreateRTLItem(db, rtlHeader.RTLHeaderID, rtlCalculationGroup.CalculationGroupID, calcItem.CalculationItemID, newTaxYearID, 0, lockInfo, false);
                            rtlItems.Add(newRtlItem);

                        }

                        // This save is separate so the RTL_C calculation item and its per-year
                        // items are stored before the next group.
                        await db.SaveChangesAsync();
                    }
                    newRtlItem = null;
                }
            }
        }
        #endregion
    }
}
