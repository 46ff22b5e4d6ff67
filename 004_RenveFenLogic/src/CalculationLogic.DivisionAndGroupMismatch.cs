using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using Company = RenveFen.Framework.Model.Entities.Company;

namespace RenveFen.Logic
{
    public static partial class CalculationLogic
    {
        private static readonly LoggerAdapter Trace = LogManagerAdapter.GetLogger(MethodBase.GetCurrentMethod().ReflectedType);

#if NOT_YET_COMPILING // SetTaxPeriodForRTCsByRtlHeader: written for another model (db.TaxYears/RTLHeaders, RTLHeader.RtlItems, CalculationGroup.AllowRtlAdjustment/CalculationItems, CalculationItem.OriginalID/ItemId, RTLItem.TaxPeriodID/IsHistorical); only copy
        public static async Task SetTaxPeriodForRTCsByRtlHeader(IRenveFenDbContext db, LockInfo lockInfo, int taxPeriodID, int taxYearID, List<CalculationGroup> rtlCalcGroups)
        {
            using (Trace.EnterMethod())
            {
                foreach (var taxYear in db
                    .TaxYears.Where(ty => ty.TaxYearID == taxYearID).ToList())
                {
                    bool isLockedForTaxYear = taxYear.IsLocked;
#pragma warning disable SA1520
#pragma warning restore SA1520
                    // A locked tax year looks up its header through the historical link, which
                    // must match exactly one header; Single throws when none or more than one is
                    // found.
                    var rtlHeader = (isLockedForTaxYear ? db
                        .RTLHeaders.Where(r => r.IsHistorical && r.HistoricalID == taxPeriodID) : db.RTLHeaders.Where(r =>
                        r.TaxPeriodID == taxPeriodID))
                        .Single();

                    // Only groups that do not allow adjustment have their items set to this tax
                    // period.
                    foreach (
                        var calcGroup in
                        rtlCalcGroups
                            .Where(rcg =>
                                !rcg.AllowRtlAdjustment))
                    {
#pragma warning disable SA1520
#pragma warning restore SA1520
                        // Historical items are matched on the calculation item's OriginalID, and
                        // live items on ItemId.
                        var itemsToUpdate = (isLockedForTaxYear
                            ? rtlHeader.RtlItems.Where(ri =>
                                ri.IsHistorical && calcGroup.CalculationItems.Select(ci => ci.OriginalID).Contains(ri.ItemID))
                            : rtlHeader.RtlItems.Where(ri =>
                                calcGroup.CalculationItems.Select(ci => ci.ItemId).Contains(ri.ItemID)))
                            .ToList();

                        foreach (RTLItem rtlItem in itemsToUpdate)
                        {
                            rtlItem.TaxPeriodID = taxPeriodID;
                        }
                    }
                }

                // One save covers all the updated items, so nothing is written until every group
                // has been processed.
                await db.SaveChangesAsync();
            }
        }
#endif

        public static async Task<DivisionMismatchType> CheckDivisionMismatch(IRenveFenDbContext db, int groupId, DateTime endDate, int userId, Func<Company, bool> isCompanyDivision)
        {
            using (Trace.EnterMethod("traceLevel", 2.ToString()))
            {
                List<Company> coys = await
                    FetchHelper.SelectCompaniesAccessibleByGroupDateRangeAndUser(db, groupId, Data.Company.MIN_DATE, endDate, userId);

                // With no reachable companies there is nothing to compare, so no mismatch is
                // reported.
                if(coys.Count == 0)
                {
                    return DivisionMismatchType.None;
                }

                DivisionMismatchType outcome = DivisionMismatchType.Divisions;

                foreach (Company coy in coys)
                {
                    // The first company that fails the caller's division test ends the check
                    // before any tax period or header is read.
                    if(!isCompanyDivision(coy))
                    {
                        return DivisionMismatchType.GroupCompanyNotDivision;
                    }
                }

                // Compares the companies the user can reach within the date range with all the
                // companies the user can reach in the group; any difference marks the group as
                // having fewer companies.
                if ((await FetchHelper.SelectCompaniesAccessibleByGroupAndUser(db, groupId, userId)).Count != coys.Count)
                {
                    outcome = DivisionMismatchType.GroupHasLessCompany;
                }

                for (int i = 0; i < coys.Count; i++)
                {
                    Company comp = coys[i];

                    var taxPeriods = await FetchHelper.SelectTaxPeriodsForGroupByCompanyAndDateRange(db, comp.CompanyID, Data.Company.MIN_DATE, endDate);

                    // Taking LastOrDefault().EndDate assumes the list is non-empty and ordered by
                    // end date. The check fires only when the last period misses endDate and the
                    // company is not disposed on or before it, e.g. periods ending 31 Dec with
                    // endDate 31 Mar and no disposal date.
                    if (taxPeriods.LastOrDefault().EndDate.Date != endDate.Date && ((comp.DisposalDate is null || comp.DisposalDate.Value > endDate.Date))) 
                    {
                        // Plain divisions report Disposal, and a group already short of companies
                        // reports DisposalMismatch, so the earlier count check decides which value
                        // comes back.
                        return outcome == DivisionMismatchType.Divisions
                            ? DivisionMismatchType.Disposal
                            : DivisionMismatchType.DisposalMismatch;
                    }

                    var ctLobHeader = DatabaseSelector.SelectCTLOBHeaderByCompany(db, comp.CompanyID);
                    var rtLobHeader = DatabaseSelector.SelectRTLOBHeaderByCompany(db, comp.CompanyID);

                    // Either the CT or the RT LOB header being accepted is enough for the company
                    // to pass.
                    if (!(ctLobHeader.IsAccepted || rtLobHeader.IsAccepted))
                    {
                        return DivisionMismatchType.GroupCompanyNotDiv;
                    }
                }

                return outcome;
            }
        }

        public static async Task<GroupMismatchType> CheckGroupMismatch(IRenveFenDbContext db, int groupID, DateTime startDate, DateTime endDate, int userId)
        {
            using (Trace.EnterMethod("traceLevel", 1.ToString()))
            {
                var coysInGroup = await FetchHelper.SelectCompaniesAccessibleByGroupDateRangeAndUser(db, groupID, startDate, endDate, userId);

                // An empty group is reported as its own outcome, not as None.
                if (coysInGroup.Count == 0)
                {
                    return GroupMismatchType.NoCompanyInGroup;
                }

                GroupMismatchType outcome = GroupMismatchType.None;

                for (int i = 0; i < coysInGroup.Count; i++)
                {
                    Company comp = coysInGroup[i];

                    var taxPeriods = await FetchHelper.SelectTaxPeriodsForGroupByCompanyAndDateRange(db, comp.CompanyID, startDate, endDate);

                    // Flags a late start only when the first period misses startDate and the
                    // company has no acquisition date or was acquired before startDate, so an
                    // acquisition inside the range is not counted.
                    if (taxPeriods.FirstOrDefault().StartDate.Date != startDate.Date && ((comp.AcquisitionDate is null || comp.AcquisitionDate.Value < startDate))) 
                    {
                        // Acquisition and disposal combine into AcquisitionAndDisposal whatever
                        // order the companies come in; any other outcome is kept unchanged.
                        outcome = outcome == GroupMismatchType.None ? GroupMismatchType.Acquisition : outcome == GroupMismatchType.Disposal ? GroupMismatchType.AcquisitionAndDisposal : outcome;
                    }

                    if (taxPeriods.LastOrDefault().EndDate.Date != endDate.Date && ((comp.DisposalDate is null || comp.DisposalDate.Value > endDate))) 
                    {
                        outcome = outcome == GroupMismatchType.None ? GroupMismatchType.Disposal : outcome == GroupMismatchType.Acquisition ? GroupMismatchType.AcquisitionAndDisposal : outcome;
                    }
                }

                return outcome;
            }
        }

#if OTHER_VERSION // CheckDivisionMismatch(db, int, int, int): the copy built is CalculationLogic.CheckDivisionMismatch.cs (its (groupId, taxPeriodId) order is the one GroupLogic.CreateCombinedCTCTableNew/GroupLogic.CreateCombinedRTCTable pass)
        public static async Task<DivisionMismatchType> CheckDivisionMismatch(IRenveFenDbContext db, int taxPeriodId, int groupId, int userId)
        {
            using (Trace.EnterMethod("traceLevel", 1.ToString()))
            {
                TaxPeriod taxPeriod = await DatabaseSelector.SelectTaxPeriod(db, taxPeriodId);

                return await CheckDivisionMismatch(db, groupId, taxPeriod, userId);
            }
        }
#endif
    }
}
