namespace RenveFen.Logic
{
    using EnumsNET;
    using MoreLinq;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Entity;
    using System.Data.SqlClient;
    using System.Drawing.Drawing2D;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Threading.Tasks;
    using RenveFen.Data;
    using RenveFen.Framework.Model;
    using RenveFen.Framework.Model.Entities;
    using RenveFen.Tracer.Serilog.Adapters;

    public static partial class CTCLogic
    {
        /// <summary>
        /// A calculation-edit state check that can be called with only an injected context, instead of creating a new one.
        /// </summary>
        internal static bool IsCalculationEditable(IRenveFenDbContext db, int calcHeaderID, string[] roles)
        {
            bool returnable = false;

            try
            {
                int _calcHeaderID = calcHeaderID;

                List<CalculationState> allCalcStates = DatabaseSelector.SelectAllCalculationStates(
                    db);

                CalcHeader selectedCalcHeader = db.CalcHeader.Include(x => x.Company).Single(
                    ch => ch.Id == _calcHeaderID);

                // Preparer roles are checked first, so a user who is also Reviewer or Approver
                // gets only the preparer rule.
                if (roles.Contains("Preparer") || roles.Contains("Preparer (Capture Only)"))
                {
                    // Preparers may edit only in the New or Needs Adjustments states.
                    if (selectedCalcHeader.CalculationStateId
                        == allCalcStates.FilterByName("New").CalculationStateID
                        || selectedCalcHeader.CalculationStateId
                        == allCalcStates.FilterByName("Needs Adjustments").CalculationStateID)
                    {
                        returnable = true;
                    }
                    else
                    {
                        returnable = false;
                    }
                }
                else if (roles.Contains("Reviewer") && selectedCalcHeader.Company.ReviewerCalculationEditable)
                {
                    if (selectedCalcHeader.CalculationStateId
                        == allCalcStates.FilterByName("Review Requested").CalculationStateID)
                    {
                        returnable = true;
                    }
                    else
                    {
                        returnable = false;
                    }
                }
                else if (roles.Contains("Approver") && selectedCalcHeader.Company.ApproverCalculationEditable)
                {
                    if (selectedCalcHeader.CalculationStateId
                        == allCalcStates.FilterByName("Approval Requested").CalculationStateID)
                    {
                        returnable = true;
                    }
                    else
                    {
                        returnable = false;
                    }
                }
                else
                {
                    returnable = false;
                }

                return returnable;
            }
            catch(Exception ex)
            {
                throw;
            }
        }

#if OTHER_VERSION // the copy built is CTCLogic.CTXmlAndEditableState.cs
        /// <summary>
        /// Same edit rules as IsCalculationEditable, plus flags for the Approved, Printing, Closed
        /// and Review Requested states, which hold whatever the role.
        /// </summary>
        internal static async Task<CalculationEditableState> GetCalculationEditableState(IRenveFenDbContext db, int calcHeaderID, string[] roles)
        {
            CalculationEditableState returnable = new CalculationEditableState();

            try
            {

                List<CalculationState> allCalcStates = DatabaseSelector.SelectAllCalculationStates(
                    db);

                CalcHeader selectedCalcHeader = await db.CalcHeader.Include(
                    x => x.Company).SingleAsync(
                    ch => ch.Id == calcHeaderID);

                if (roles.Contains("Preparer") || roles.Contains("Preparer (Capture Only)"))
                {
                    if (selectedCalcHeader.CalculationStateId
                        == allCalcStates.FilterByName("New").CalculationStateID
                        || selectedCalcHeader.CalculationStateId
                        == allCalcStates.FilterByName("Needs Adjustments").CalculationStateID)
                    {
                        returnable.IsEditable = true;
                    }
                    else
                    {
                        returnable.IsEditable = false;
                    }
                }
                else if (roles.Contains("Reviewer") && selectedCalcHeader.Company.ReviewerCalculationEditable)
                {
                    if (selectedCalcHeader.CalculationStateId
                        == allCalcStates.FilterByName("Review Requested").CalculationStateID)
                    {
                        returnable.IsEditable = true;
                    }
                    else
                    {
                        returnable.IsEditable = false;
                    }
                }
                else if (roles.Contains("Approver") && selectedCalcHeader.Company.ApproverCalculationEditable)
                {
                    if (selectedCalcHeader.CalculationStateId
                        == allCalcStates.FilterByName("Approval Requested").CalculationStateID)
                    {
                        returnable.IsEditable = true;
                    }
                    else
                    {
                        returnable.IsEditable = false;
                    }
                }
                else
                {
                    returnable.IsEditable = false;
                }

                // These flags compare against named states, so at most one of them is true for a
                // header.
                returnable.IsApproved = selectedCalcHeader.CalculationStateId
                    == allCalcStates.FilterByName("Approved").CalculationStateID;

                returnable.IsPrinting = selectedCalcHeader.CalculationStateId
                    == allCalcStates.FilterByName("Printing").CalculationStateID;

                returnable.IsClosed
                    = selectedCalcHeader.CalculationStateId == allCalcStates
                        .FilterByName("Closed").CalculationStateID;

                returnable.IsReviewRequested
                    = selectedCalcHeader.CalculationStateId == allCalcStates
                        .FilterByName("Review Requested").CalculationStateID;

                return returnable;
            }
            catch(Exception ex)
            {
                throw;
            }
        }
#endif

#if NOT_YET_COMPILING // written for another model (RenveFenUtilities.RunLongRunningCode, CalculationsBaseLogic exist nowhere); its other copy is in CTCLogic.CanApprove.cs (listed out)
        public static async Task<List<CalculationApprovalDto>> CanApprove(IRenveFenDbContext db, int calcHeaderID, string targetStateName, LockInfo lockInfo)
        {
            var returnable = new List<CalculationApprovalDto>();

            try
            {
                // The start state is the one whose header list contains this header; First throws
                // when none matches, so the null-conditional never applies.
                var startCalculationState = DatabaseSelector.SelectAllCalculationStates(db)
                        .First(x => x.CalcHeaders.Contains(db.CalcHeader.Single(ch => ch.Id == calcHeaderID)))?.CalculationStateName;

                var targetCalculationState = DatabaseSelector.SelectAllCalculationStates(db).First(x => x.CalculationStateName == targetStateName)?.CalculationStateName;

                // AllowedTransitions is a comma-separated list of state names; an empty or null
                // list means no transition is attempted and an empty list is returned.
                var allowedTransitions = DatabaseSelector.SelectAllCalculationStates(db).First(x => x.CalcHeaders.Contains(db.CalcHeader.Single(ch => ch.Id == calcHeaderID)))?.AllowedTransitions;

                if (!allowedTransitions.IsNullOrEmptyNullSafe())
                {
                    var multiStates = DatabaseSelector.SelectAllCalculationStates(db).First(x => x.CalcHeaders.Contains(db.CalcHeader.Single(ch => ch.Id == calcHeaderID))).AllowedTransitions?.Split(',');

                    // True when the items in group 25003, other than item 25004, sum to zero for
                    // this header; this lets the request proceed even if the target is not listed.
                    var requiredCorporateGroupTotal = (await db.CTCItem.Where(x => x.CalculationGroupID == 25003 && x.CalculationItemID != 25004 && x.CalcHeaderID == calcHeaderID).SumAsync(x => x.CalculationValue)) == 0;

                    // The target must match a listed name exactly, as Split keeps any surrounding
                    // spaces.
                    var request = multiStates.Contains(targetStateName) || requiredCorporateGroupTotal;

                    if (request)
                    {
                        var approvalDetails = await RenveFenUtilities.RunLongRunningCode(
                            db,
                            "CanApprove",
                            new object[] { calcHeaderID, startCalculationState, targetCalculationState },
                            lockInfo);

                        // The job's result array holds the validation outcome at index 1.
                        var approverValidation = (CanApproveDetails)approvalDetails[1];

                        // Any validation errors are returned to the caller and the state is left
                        // unchanged.
                        if (approverValidation.ErrorDetails.Any())
                        {
                            returnable = approverValidation.ErrorDetails;
                        }
                        else
                        {
                            // The state change runs only when validation passes; its task is
                            // awaited here.
                            await new CalculationsBaseLogic(db).UpdateCalculationState(
                                calcHeaderID,
                                targetCalculationState,
                                lockInfo);
                        }
                    }
                }

                return returnable;
            }
            catch (Exception ex)
            {
                throw;
            }
        }
#endif

#if OTHER_VERSION // the copy built is CTCLogic.CTXmlAndEditableState.cs
        public static async Task<bool> HasMismatch(IRenveFenDbContext db, int taxPeriodId)
        {
            using(var context = new RenveFenDbContext(db.Member))
            {
                // Looks at the single company-0 sub header for the period; values beyond ±0.02
                // count as a mismatch, so 0.02 itself is tolerated. Throws if there is not exactly
                // one such sub header.
                return await context.CTCSubHeader.SingleAsync(c => c.TaxPeriod.ID == taxPeriodId && c.CompanyID == 0)
                    .ContinueWith(c => c.Result.CTCItems.Any(x => Math.Abs(x.CalculationValue) > 0.02m));
            }
        }
#endif

        internal static decimal GetMappedTotal(
            IEnumerable<DTCMapping> mappedItems,
            IEnumerable<CTCItem> ctItems, int icCount,
            long dtcItemId)
        {
            decimal returnable = 0;

            try
            {
                // Sums every mapped item for the given DTC item; with no mappings the total is 0.
                foreach (DTCMapping dtcMapping in mappedItems.FilterByDTCItem(dtcItemId))
                {
                    CTCItem ctItem = ctItems.FilterItem(
                        dtcMapping.CTCItemID);

                    // Items with no calculation item link contribute their own value.
                    if (ctItem.CalculationItemID == null)
                    {
                        returnable += ctItem.CalculationValue;
                    }
                    else
                    {
                        if (icCount > 0)
                        {
                            // With one or more IC entries a linked item contributes its item-level
                            // total across the group instead of its own value.
                            returnable += ctItems.FilterItemLevelTotal(
                                ctItem.CalculationGroupID,
                                ctItem.CalculationItemID);
                        }
                        else
                        {
                            returnable += ctItem.CalculationValue;
                        }
                    }
                }

                return returnable;
            }
            catch(Exception ex)
            {
                throw;
            }
        }

#if OTHER_VERSION // the copy built is CTCLogic.ChangeTaxRateAndCreateXml.cs (this one runs through RenveFenUtilities.RunLongRunningCode, which exists nowhere)
        public static async Task ChangeTaxRate(IRenveFenDbContext db,
            int taxPeriodId, decimal rate, LockInfo lockInfo)
        {
            await RenveFenUtilities.RunLongRunningCode(db, "ChangeTaxRate", new object[] {
                 taxPeriodId,
                 rate
            }, lockInfo);
        }
#endif

#if OTHER_VERSION // the copy built is CTCLogic.AddItemsAndMapping.cs (this one runs through RenveFenUtilities.RunLongRunningCode, which exists nowhere)
        public static async Task AddMapping(IRenveFenDbContext db,
            int taxPeriodId, string itemType, long itemId, int row, LockInfo lockInfo)
        {
            await RenveFenUtilities.RunLongRunningCode(db, "AddMapping", new object[] {
                taxPeriodId,
                itemType,
                itemId,
                row
            }, lockInfo);
        }
#endif

        internal static bool UpdateMappedItemValuePassthrough(IRenveFenDbContext db,
            CTCItem item, ExcelMeta meta, decimal value, LockInfo lockInfo)
        {
            bool returnable = false;

            try
            {
                // Items with creator ID 0 are left untouched and report false.
                if (item.CreatedByUserID == 0)
                {
                    return returnable;
                }

                UpdateCellValuePassthrough(db, item, meta, value, lockInfo);

                returnable = true;
            }
            catch (Exception ex)
            {
                throw;
            }

            return returnable;
        }

#if OTHER_VERSION // the copy built is CTCLogic.SetCICRateAndFixedRebate.cs (this one runs through RenveFenUtilities.RunLongRunningCode, which exists nowhere)
        public static async Task SetFixedRebate(IRenveFenDbContext db,
           int calcHeaderID, long calculationItemID, decimal percentage, LockInfo lockInfo)
        {
            await RenveFenUtilities.RunLongRunningCode(db, "SetFixedRebate", new object[] {
                calcHeaderID,
                calculationItemID,
                percentage
            }, lockInfo);
        }
#endif

#if OTHER_VERSION // the copy built is CTCLogic.UpdateFixedRebatePercentage.cs (this one runs through RenveFenUtilities.RunLongRunningCode, which exists nowhere)
        public static async Task UpdateFixedRebatePercentage(IRenveFenDbContext db,
            int fixedRebateID, decimal percentage, LockInfo lockInfo)
        {
            await RenveFenUtilities.RunLongRunningCode(db, "UpdateFixedRebatePercentage", new object[] {
                fixedRebateID,
                percentage
            }, lockInfo);
        }
#endif

#if OTHER_VERSION // the copy built is CTCLogic.ChangeTaxRateAndCreateXml.cs (this one runs through RenveFenUtilities.RunLongRunningCode, which exists nowhere)
        public static async Task ClearFixedRebate(IRenveFenDbContext db,
            int fixedRebateID, LockInfo lockInfo)
        {
            await RenveFenUtilities.RunLongRunningCode(db, "ClearFixedRebate", new object[] {
                fixedRebateID
            }, lockInfo);
        }
#endif

#if OTHER_VERSION // the copy built is CTCLogic.UpdateCellValue.cs (this one runs through RenveFenUtilities.RunLongRunningCode, which exists nowhere)
        public static async Task<bool> UpdateCellValue(IRenveFenDbContext db,
            List<XmlDataGridMultiplePaste> cellValues, LockInfo lockInfo)
        {
            // The job's result array carries the success flag at index 1.
            return (bool)(await RenveFenUtilities.RunLongRunningCode(db, "UpdateCellValue", new object[] {
                cellValues
            }, lockInfo))[1];
        }
#endif

#if OTHER_VERSION // the copy built is CTCLogic.UpdateListOfCellValues.cs (this one runs through RenveFenUtilities.RunLongRunningCode, which exists nowhere)
        public static async Task<List<string>> UpdateListOfCellValues(IRenveFenDbContext db,
            List<XmlDataGridMultiplePaste> cellValues, LockInfo lockInfo)
        {
            // The job's result array carries the message list at index 1.
            return (List<string>)(await RenveFenUtilities.RunLongRunningCode(db, "UpdateListOfCellValues", new object[] {
                cellValues
            }, lockInfo))[1];
        }
#endif

        /// <summary>
        /// A passthrough to update a cell that can be called with an instance of IRenveFenDbContext,
        /// instead of having to create a new context.
        /// </summary>
        private static void UpdateCellValuePassthrough(IRenveFenDbContext db, CTCItem item,
            ExcelMeta meta, decimal newValue, LockInfo lockInfo)
        {
            try
            {
                // Only a changed value is logged and written, so equal values add no change entry
                // and keep the sheet range.
                if (newValue != item.CalculationValue)
                {
                    LogLogic.LogChange(db.TransactionID, item.CTCItemID,
                        lockInfo.UserID, item, obj =>
                        {
                            obj.CalculationValue = newValue;
                        });

                    // A changed value drops the attached sheet range.
                    if(meta != null)
                    {
                        db.ExcelMeta.Remove(meta);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

#if OTHER_VERSION // the copy built is the next one in this file (this one runs through RenveFenUtilities.RunLongRunningCode, which exists nowhere)
        public static async Task UpdateCalculationGroup(IRenveFenDbContext db,
            List<XmlDataGridMultiplePaste> cellValues, LockInfo lockInfo)
        {
            await RenveFenUtilities.RunLongRunningCode(db, "UpdateCalculationGroup", new object[] {
                cellValues
            }, lockInfo);
        }
#endif

        /// <summary>
        /// Renames the pasted CTC group (cell.GroupID) of the calculation cell.CalcHeaderID. When the
        /// previous calculation also holds that group, this calculation's items, CTC items,
        /// comments, documents and review comments first move to a new group, so the previous
        /// calculation keeps its name. These are the steps of the CTCLogic.UpdateCalculationGroupOtherVersion.cs copy (listed out:
        /// another program's proxy/log layer, whose changes are hidden in InitHelper proxies and
        /// LogLogic.WriteToChangeLog), with each change written as the RTC screen writes the same
        /// step (RTCLogic.UpdateCalculationGroup, RTCLogic.UpdateCalculationGroup.cs); the move to the new group is
        /// CalculationLogic.SplitGroupFromPrevious, which both use. The provisional line modes and
        /// items that the CTCLogic.UpdateCalculationGroupOtherVersion.cs copy also moves are left where they are: the RTC sibling
        /// has no such step, and no provisional CTC piece is built.
        /// </summary>
        public static async Task UpdateCalculationGroup(IRenveFenDbContext db,
            List<XmlDataGridMultiplePaste> cellValues, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                foreach (var cell in cellValues)
                {
                    var calcGroup = DatabaseSelector.TrackCalculationGroup(db, cell.GroupID);

                    var calculation = await DatabaseSelector.SelectCalcHeader(db, cell.CalcHeaderID);
                    var previousCalculation = await FetchHelper.SelectCalcHeaderPreviousByCalculation(db, cell.CalcHeaderID);

                    var calcGroupPrevious = FetchHelper.SelectCalculationGroupsCTCByHeader(db, previousCalculation.Id).FilterItem(cell.GroupID);

                    int oldGroupId = cell.GroupID;
                    int newGroupId = cell.GroupID;

                    if (calcGroupPrevious.CreatedByUserID != 0)
                    {
                        var calculationType = DatabaseSelector.SelectCalculationTypeByCode(db, "CTC");
                        var items = FetchHelper.SelectCalculationItemsCTCByHeader(db, cell.CalcHeaderID);
                        calcGroup = await CalculationLogic.SplitGroupFromPrevious(db, calcGroup, cell.GroupID, items, calculation.TaxPeriodId, calculationType.CalculationTypeID, lockInfo, groupId =>
                        {
                            foreach (var ctcItem in DatabaseSelector.TrackCTCItems(db, cell.CalcHeaderID))
                            {
                                if (ctcItem.CalculationGroupID == cell.GroupID)
                                    LogLogic.LogChange(db.TransactionID, ctcItem.CTCItemID, lockInfo.UserID, ctcItem, i => { i.CalculationGroupID = groupId; });
                            }
                        });
                        newGroupId = calcGroup.CalculationGroupID;
                    }

                    LogLogic.LogChange(db.TransactionID, calcGroup.CalculationGroupID, lockInfo.UserID, calcGroup, s => { s.DisplayText = cell.CellDisplaytext; });

                    await db.SaveChangesAsync();

                    Comments.CommentsLogic.RenameCommentItemGroup(db, calculation.TaxPeriodId, oldGroupId, newGroupId, cell.CellDisplaytext);
                }
            }
            finally
            {
                if (lockInfo.OnceOff)
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
        }

#if OTHER_VERSION // the copy built is CTCLogic.DeleteItems.cs; this one is written for another model (RenveFenUtilities, ClientGroup exist nowhere); another copy is in CTCLogic.DetachCalculationItemOtherVersion.cs (listed out)
        private static async Task<long> _detachCalculationItem(IRenveFenDbContext db,
            int calcHeaderID, long calculationItemID, LockInfo lockInfo)
        {
            long returnable = 0;

            try
            {
                int _calcHeaderID = calcHeaderID;
                long _calculationItemID = calculationItemID;
                LockInfo _lockInfo = lockInfo;

                // The query yields three ints as rows in this order: group ID, row start, row end;
                // indexes 0, 1 and 2 below rely on that order.
                int[] groupIDAndRowStartAndEndID = await db.Database.SqlQuery<int>(
                    "SELECT v.ColumnValue FROM CalculationItem " +
                    "CROSS APPLY (VALUES (0, CalculationGroupID), (1, RowStart), (2, RowEnd)) AS v(Position, ColumnValue) " +
                    "WHERE CalculationItemID = @CalculationItemID ORDER BY v.Position",
                    new SqlParameter("@CalculationItemID", _calculationItemID)).ToArrayAsync();

                // Picks an existing sheet range lying inside the item's row span; SingleOrDefault
                // throws if more than one range matches.
                ExcelMeta meta = db.ExcelMeta.SingleOrDefault(
                    e => e.CalcHeaderID == _calcHeaderID
                    && e.CalculationGroupID == groupIDAndRowStartAndEndID[0]
                    && e.RowStart >= groupIDAndRowStartAndEndID[1]
                    && e.RowEnd <= groupIDAndRowStartAndEndID[2]);

                // When a range already exists it is only removed, and returnable stays 0, so the
                // rebuild below still runs.
                if (meta != null)
                {
                    db.ExcelMeta.Remove(meta);

                    await db.SaveChangesAsync();
                }
                else if (await db.CTCItem.AnyAsync(
                    i => i.CalcHeaderID == _calcHeaderID
                    && i.CalculationGroupID == groupIDAndRowStartAndEndID[0]
                    && i.CalculationItemID == _calculationItemID))
                {
                    // A non-zero result here skips the rebuild below and is returned as is; only
                    // item 25231 gives a non-zero result.
                    returnable = await _detachCalculationItemWithNoDuplicate(
                        db, _calcHeaderID, _calculationItemID, _lockInfo);
                }

                if (returnable == 0)
                {
                    CTCItem[] ctItems = await db.CTCItem.Where(
                        i => i.CalcHeaderID == _calcHeaderID
                        && i.CalculationGroupID == groupIDAndRowStartAndEndID[0]
                        && i.CalculationItemID == _calculationItemID).ToArrayAsync();

                    if (ctItems.Any())
                    {
                        int rowStart = 0;
                        DTCRowRate[] dtcRowRates = null;

                        // Row rates are gathered only when some mapping points at one of these
                        // items, so mapped totals can be refreshed after each detach.
                        if (await db.DTCMapping.AnyAsync(
                            d => d.CalcHeaderID == _calcHeaderID
                            && d.CTCItem.CalculationGroupID == groupIDAndRowStartAndEndID[0]
                            && d.CTCItem.CalculationItemID == _calculationItemID))
                        {
                            dtcRowRates = new DTCRowRate[ctItems.Length];
                        }

                        // Each pass clears the item link, saves, then refreshes its mapping; the
                        // save must come first so the refresh sees the detached row.
                        for (int i = 0; i < ctItems.Length; i++)
                        {
                            returnable = ctItems[i].CalcItemId;

                            if (dtcRowRates != null)
                            {
                                dtcRowRates[i]
                                    = ctItems[i].CalcHeader.DTCRowRates.Single(
                                        d => d.CompanyID == ctItems[i].CompanyID);
                            }

                            // Tracks the lowest row among the detached items; for rows 12, 10, 11
                            // rowStart ends as 10.
                            if (i == 0)
                            {
                                rowStart = ctItems[0].Row;
                            }
                            else if (ctItems[i].Row < rowStart)
                            {
                                rowStart = ctItems[i].Row;
                            }

                            ctItems[i].CalculationItemID = null;
                            ctItems[i].Description = null;

                            await db.SaveChangesAsync();

                            if (dtcRowRates != null)
                            {
                                await new DTCLogic(db).UpdateMappedItems(dtcRowRates[i], _lockInfo, 0);
                            }
                        }

                        meta = new ExcelMeta();
                        meta.CalcHeaderID = _calcHeaderID;
                        meta.CalculationGroupID = groupIDAndRowStartAndEndID[0];
                        meta.RowStart = rowStart;
                        // The range spans one row per detached item from the lowest row; with
                        // rowStart 10 and 3 items, RowEnd is 12.
                        meta.RowEnd = rowStart + ctItems.Length - 1;

                        db.ExcelMeta.Add(meta);

                        await db.SaveChangesAsync();
                    }
                    else
                    {
                        // With no items in the item's own group, a company on the corporate layout
                        // falls back to the CorporateAddition group, recording only the first
                        // item's row.
                        if (db.CalcHeader.Single(ch => ch.Id == _calcHeaderID).UseCorporate)
                        {
                            ctItems = await db.CTCItem.Where(
                            i => i.CalcHeaderID == _calcHeaderID
                            && i.CalculationGroupID == RenveFenUtilities.GetEnum<ClientGroup>("CorporateAddition").ID
                            && i.CalculationItemID == _calculationItemID).ToArrayAsync();

                            if (ctItems.Any())
                            {
                                meta = new ExcelMeta();
                                meta.CalcHeaderID = _calcHeaderID;
                                meta.CalculationGroupID = RenveFenUtilities.GetEnum<ClientGroup>("CorporateAddition").ID;
                                meta.RowStart = ctItems[0].Row;
                                meta.RowEnd = ctItems[0].Row;

                                db.ExcelMeta.Add(meta);

                                await db.SaveChangesAsync();
                            }
                        }
                    }

                    await RenveFenUtilities.RunLongRunningCode(_calcHeaderID);

                    // Whatever path ran, the rebuild branch always returns 0.
                    returnable = 0;
                }

                return returnable;
            }
            catch(Exception ex)
            {
                throw;
            }
        }
#endif

        private static async Task<long> _detachCalculationItemWithNoDuplicate(IRenveFenDbContext db,
            int calcHeaderID, long calculationItemID, LockInfo lockInfo)
        {
            long returnable = 0;

            try
            {
                int _calcHeaderID = calcHeaderID;
                long _calculationItemID = calculationItemID;
                LockInfo _lockInfo = lockInfo;

                // Besides the requested item, a request for 25199 also takes items linked to
                // 25355, and one for 25242 takes those linked to 25462.
                CTCItem[] ctItems = await db.CTCItem.Where(
                i => i.CalcHeaderID == _calcHeaderID
                && (i.CalculationItemID == _calculationItemID
                || (i.CalculationItem.CalculationItemID == 25355
                && _calculationItemID == 25199)
                || (i.CalculationItem.CalculationItemID == 25462
                && _calculationItemID == 25242))).ToArrayAsync();

                DTCMapping[] dtcMappings = null;

                if (ctItems.Any())
                {
                    dtcMappings = await db.DTCMapping.Where(
                        d => d.CalcHeaderID == _calcHeaderID
                        && (d.CTCItem.CalculationItemID == _calculationItemID
                        || (d.CTCItem.CalculationItem.CalculationItemID == 25355
                        && _calculationItemID == 25199)
                        || (d.CTCItem.CalculationItem.CalculationItemID == 25462
                        && _calculationItemID == 25242))).ToArrayAsync();
                }

                // All mappings are removed up front (they are loaded only when there are items),
                // so they are saved together with the first item.
                if (dtcMappings != null)
                {
                    foreach (DTCMapping dtcMapping in dtcMappings)
                    {
                        db.DTCMapping.Remove(dtcMapping);
                    }
                }

                for (int i = 0; i < ctItems.Length; i++)
                {
                    db.CTCItem.Remove(ctItems[i]);
                    await db.SaveChangesAsync();
                }

                if (_calculationItemID == 25231)
                {
                    returnable = 25231;
                }

                return returnable;
            }
            catch(Exception ex)
            {
                throw;
            }
        }

#if OTHER_VERSION // the copy built is CTCLogic.UpdateCellValue.cs (this one runs through RenveFenUtilities.RunLongRunningCode, which exists nowhere)
        /// <summary>
        /// A passthrough to update a new calculation's item, as well as its corresponding
        /// values in the database, that can be called with an instance of
        /// IRenveFenDbContext, instead of having to create a new context.
        /// </summary>
        public static async Task<List<string>> UpdateCalculationItem(IRenveFenDbContext db,
            List<XmlDataGridMultiplePaste> cellValues, LockInfo lockInfo)
        {
            return (List<string>)(await RenveFenUtilities.RunLongRunningCode(db, "UpdateCalculationItem", new object[] {
                cellValues
            }, lockInfo))[1];
        }
#endif
    }
}
