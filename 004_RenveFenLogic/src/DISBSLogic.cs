using AutoMapper;
using DevExpress.Office.Utils;
using DevExpress.Spreadsheet;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Security;
using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using CalculationType = RenveFen.Framework.Model.Entities.CalculationType;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;
using TaxYear = RenveFen.Framework.Model.Entities.TaxYear;

namespace RenveFen.Logic
{
    public static partial class DISBSLogic
    {
        internal static bool IsCalculationEditable(IRenveFenDbContext db, int taxPeriodID,
            string[] roles)
        {
            const string methodName = "IsCalculationEditable(IRenveFenDbContext, Int32, String[])";
            Tuple<string, string>[] traceConfig = { Tuple.Create("traceLevel", "2") };
            string[] paramNames = { "db", "taxPeriodID", "roles" };
            object[] paramValues = { db, taxPeriodID, roles };
            long startTicks = 0;
            if (DISBSLogicTracer.ShouldTrace(methodName, traceConfig, paramNames, paramValues))
            {
                DISBSLogicTracer.TraceEnter(methodName, traceConfig, paramNames, paramValues);
                startTicks = Stopwatch.GetTimestamp();
            }

            bool result;
            try
            {
                // The parameter is copied into a local before the LINQ lambdas capture it.
                int taxPeriodID1 = taxPeriodID;
                // The state IDs are looked up by name, not hard-coded. A state that is renamed in
                // the data will change which branches can ever match.
                List<CalculationState> allCalculationStates
                    = DatabaseSelector.SelectAllCalculationStates(db);

                // Single throws when the period has no Normal calculation header or has more than
                // one. That exception is traced and rethrown, so callers never get false in that
                // case.
                CalcHeader calcHeader = db
                    .CalcHeader
                    .Include(x => x.Company)
                    .Single(ch => ch.TaxPeriodId == taxPeriodID1
                    && ch.CalculationTypeId == (int)CalculationTypes.CTC);

                // Editing depends on the role together with the state of the Normal calculation.
                // Preparers, including capture-only preparers, may edit only while the state is
                // "New" or "Needs Adjustments". Reviewers and approvers may edit only in their own
                // requested state, and only when the company's flag allows it. A user who holds
                // several roles gets true if any one branch matches.
                if ((roles.Contains("Preparer")
                    || roles.Contains("Preparer (Capture Only)"))
                    && (calcHeader.CalculationStateId == allCalculationStates
                        .FilterByName("New").CalculationStateID
                        || calcHeader.CalculationStateId == allCalculationStates
                        .FilterByName("Needs Adjustments").CalculationStateID))
                {
                    result = true;
                }
                else if (roles.Contains("Reviewer") && calcHeader.Company.ReviewerCalculationEditable
                    && calcHeader.CalculationStateId == allCalculationStates
                    .FilterByName("Review Requested").CalculationStateID)
                {
                    result = true;
                }
                else if (roles.Contains("Approver") && calcHeader.Company.ApproverCalculationEditable
                    && calcHeader.CalculationStateId == allCalculationStates
                    .FilterByName("Approval Requested").CalculationStateID)
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
            }
            catch (Exception ex)
            {
                string[] exceptionNames = { "$exception" };
                object[] exceptionValues = { ex };
                if (DISBSLogicTracer.ShouldTrace(methodName, traceConfig, exceptionNames, exceptionValues))
                {
                    DISBSLogicTracer.TraceLeave(methodName, traceConfig, startTicks, Stopwatch.GetTimestamp(),
                        exceptionNames, exceptionValues);
                }
                throw;
            }

            string[] resultNames = { null };
            object[] resultValues = { result };
            if (DISBSLogicTracer.ShouldTrace(methodName, traceConfig, resultNames, resultValues))
            {
                DISBSLogicTracer.TraceLeave(methodName, traceConfig, startTicks, Stopwatch.GetTimestamp(),
                    resultNames, resultValues);
            }
            return result;
        }

        public static bool AllMapped(IRenveFenDbContext db, int taxPeriodID,
            int disbsHeaderID, bool forPreviousYear)
        {
            const string methodName = "AllMapped(IRenveFenDbContext, Int32, Int32, Boolean)";
            Tuple<string, string>[] traceConfig = { Tuple.Create("traceLevel", "1") };
            string[] paramNames = { "db", "taxPeriodID", "disbsHeaderID", "forPreviousYear" };
            object[] paramValues = { db, taxPeriodID, disbsHeaderID, forPreviousYear };
            long startTicks = 0;
            if (DISBSLogicTracer.ShouldTrace(methodName, traceConfig, paramNames, paramValues))
            {
                DISBSLogicTracer.TraceEnter(methodName, traceConfig, paramNames, paramValues);
                startTicks = Stopwatch.GetTimestamp();
            }

            bool result;
            try
            {
                int taxPeriodID1 = taxPeriodID;
                int disbsHeaderID1 = disbsHeaderID;

                //If looking at mapping for the previous year, we need to get the taxPeriodID 
                //from the previous year
                if (forPreviousYear)
                {
                    TaxPeriod prevTP = db.TaxPeriod.Single(x => x.TaxPeriodID == taxPeriodID1);
                    TaxYear prevTY = DatabaseSelector.SelectTaxYearPreviousByTaxYear(db, prevTP.TaxYearID);
                    TaxPeriod prevYearLastTP = DatabaseSelector
                        .SelectTaxPeriodLastForTaxYear(db, prevTY.TaxYearID);
                    taxPeriodID1 = prevYearLastTP.TaxPeriodID;
                }

                //Get all items to map for the taxPeriodID
                List<CTCItem> ctcItemsToMap = FetchHelper.FetchCTDISBSItemsToMap(db, taxPeriodID1);
                // If there is nothing to map, the result counts as fully mapped, even when the
                // header has no mappings at all.
                if (ctcItemsToMap.Count == 0)
                {
                    result = true;
                }
                else
                {
                    //Get all the DISBSMappings currently for the disbsHeaderID selected
                    List<DISBSMapping> ctdDISBSMappings
                        = db.DISBSView
                        .Where(x => x.DISBSHeaderID == disbsHeaderID1).SelectMany(x => x.DISBSMapping)
                        .ToList();

                    // If there are items but no mappings, the result is false without running the
                    // comparison loop.
                    if (ctdDISBSMappings.Count == 0)
                    {
                        result = false;
                    }
                    else
                    {
                        // In the current year, items are matched on CTCItemID. When
                        // forPreviousYear is set, they are matched on PreviousCTCItemID instead.
                        Func<CTCItem, DISBSMapping, bool> compareFunc
                            = (ctcItem, disbsMapping) => ctcItem.CTCItemID == disbsMapping.CTCItemID;
                        if (forPreviousYear)
                        {
                            compareFunc = (ctcItem, disbsMapping)
                                => ctcItem.CTCItemID == disbsMapping.PreviousCTCItemID;
                        }
                        // Each mapping removes at most one item, the first one it matches, and
                        // then breaks. The break is needed because the list is modified during the
                        // inner foreach, and going on with that enumeration would throw. If two
                        // items share an ID, each one needs its own mapping to count as mapped.
                        foreach (DISBSMapping disbsMapping in ctdDISBSMappings)
                        {
                            foreach (CTCItem ctcItem in ctcItemsToMap)
                            {
                                if (compareFunc(ctcItem, disbsMapping))
                                {
                                    ctcItemsToMap.Remove(ctcItem);
                                    break;
                                }
                            }
                        }
                        // The result is true only when every item found a mapping. Extra mappings
                        // that match no item are ignored.
                        if (ctcItemsToMap.Count > 0)
                        {
                            result = false;
                        }
                        else
                        {
                            result = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                string[] exceptionNames = { "$exception" };
                object[] exceptionValues = { ex };
                if (DISBSLogicTracer.ShouldTrace(methodName, traceConfig, exceptionNames, exceptionValues))
                {
                    DISBSLogicTracer.TraceLeave(methodName, traceConfig, startTicks, Stopwatch.GetTimestamp(),
                        exceptionNames, exceptionValues);
                }
                throw;
            }

            string[] resultNames = { null };
            object[] resultValues = { result };
            if (DISBSLogicTracer.ShouldTrace(methodName, traceConfig, resultNames, resultValues))
            {
                DISBSLogicTracer.TraceLeave(methodName, traceConfig, startTicks, Stopwatch.GetTimestamp(),
                    resultNames, resultValues);
            }
            return result;
        }

#if OTHER_VERSION // the copy built is DISBSLogic.MapItems.cs; this one is written for another model (DISBSHelper, CalculationApprovalDto.Message/MessageID, CalcHeader.AntilaTaxPeriodId, CTONonConformingResultsLogic exist nowhere)
        public async static Task<CalculationApprovalDto> IsMismatch(IRenveFenDbContext db,
            int taxPeriodID, LockInfo lockInfo)
        {
            LoggerAdapter logger = DISBSLogicTracer
                .WithTraceInfo(new
                {
                    db,
                    taxPeriodID,
                    lockInfo
                }, new
                {
                    TraceLevel = TraceLevelConstants.LOGIC
                });

            logger.TraceEnter();
            try
            {
                int taxPeriodID1 = taxPeriodID;
                // Only a Normal calculation with a linked filed period qualifies. When there is no
                // such header, Single throws, so the null check on AntilaTaxPeriodId below can
                // never be true.
                CalcHeader calcHeader = db.CalcHeader
                    .Include(x => x.TaxPeriod)
                    .Single(x
                        => x.TaxPeriodId == taxPeriodID1
                        && x.CalculationTypeId == (int)CalculationType.Normal
                        && x.AntilaTaxPeriodId != null
                    );
                int dbTaxPeriodId = calcHeader.TaxPeriodId;
                // This reads CalculationType, which is not in the Include. Whether it loads here
                // depends on how the context is set up.
                string calcHeaderType = calcHeader.CalculationType.Type;
                bool disbsCreditTOUsed = calcHeader.TaxPeriod.DISBSCreditTOUsed;

                // A calculation in state ID 1 is never reported as a mismatch. Every "Not
                // Mismatch" result uses MessageID -1, and a mismatch uses 1.
                if (calcHeader.AntilaTaxPeriodId == null
                    || calcHeader.CalculationStateId == 1)
                {
                    return new CalculationApprovalDto()
                    {
                        Message = "Not Mismatch",
                        MessageID = -1
                    };
                }

                // This uses the returned header's ID without a null check, so a period with no
                // schedule header throws here.
                DISBSHeader tpDISBSHeader = await DISBSHelper.GetLatestTPDISBSHeader(db, taxPeriodID1);

                Calculate calculation = new Calculate();
                int tpAntilaTPId = (int)calcHeader.AntilaTaxPeriodId;
                CalculationResults calculationResults = await calculation.GetCalculationResults(db, taxPeriodID1,
                    tpAntilaTPId, calcHeaderType, false);

                // A mismatch is reported only when the current period's latest schedule differs
                // from the calculation results AND the previous year's latest schedule differs
                // from them too. A match with either one returns "Not Mismatch".
                bool hasMismatch = DISBSHelper.HasMismatch(db, tpDISBSHeader.DISBSHeaderID, calculationResults);

                if (!hasMismatch)
                {
                    return new CalculationApprovalDto()
                    {
                        Message = "Not Mismatch",
                        MessageID = -1
                    };
                }

                DISBSHeader prevYearDISBSHeader = await DISBSHelper.GetLatestPreviousYearDTS(db, taxPeriodID1);
                // If there is no previous-year schedule, the result is "Not Mismatch" even when
                // the current schedule differs.
                if (prevYearDISBSHeader == null)
                {
                    return new CalculationApprovalDto()
                    {
                        Message = "Not Mismatch",
                        MessageID = -1
                    };
                }
                bool hasPrvMismatch = DISBSHelper.HasMismatch(db, prevYearDISBSHeader.DISBSHeaderID, calculationResults);

                if (!hasPrvMismatch)
                {
                    return new CalculationApprovalDto()
                    {
                        Message = "Not Mismatch",
                        MessageID = -1
                    };
                }

                return new CalculationApprovalDto()
                {
                    Message = "Mismatch",
                    MessageID = 1
                };
            }
            catch (Exception ex)
            {
                logger.TraceException(ex);
                throw;
            }
        }
#endif

#if OTHER_VERSION // the copy built is DISBSLogic.AddMappingAndSplitItem.cs; this one is written for another model (DISBSHelper, DISBSMapping.TaxPeriodID exist nowhere)
        public static async Task AddMapping(IRenveFenDbContext db, int taxPeriodID,
            string itemType, long itemID, int row, LockInfo lockInfo)
        {
            LoggerAdapter logger = DISBSLogicTracer
                .WithTraceInfo(new
                {
                    db,
                    taxPeriodID,
                    itemType,
                    itemID,
                    row,
                    lockInfo
                }, new
                {
                    TraceLevel = TraceLevelConstants.LOGIC
                });
            logger.TraceEnter();
            try
            {
                DISBSHeader disbsHeader = await DISBSHelper.GetLatestTPDISBSHeader(db, taxPeriodID);
                // The target row is looked up among all schedules of the latest header, and the
                // first item with that row number is used.
                DISBSItem dItem = disbsHeader.DISBSSchedule
                    .SelectMany(x => x.DISBSItems)
                    .FirstOrDefault(x => x.Row == row);
                if (dItem == null)
                {
                    throw new InvalidOperationException("Non-existent row.");
                }
                CTCItem ctcItem;
                if (itemType == "ctd")
                {
                    CTDInput ctdInput = FetchHelper.FetchCTDInputByID(db, itemID);
                    // The linked item is the single computation item on the input's schedules
                    // whose RefTable names that input's table. If there are none, or more than
                    // one, Single throws.
                    ctcItem = ctdInput.CTCSchedule.SelectMany(x => x.CTCItems)
                        .Single(x => x.RefTable == "ctd_input");
                }
                else if (itemType == "cto")
                {
                    CTOInput ctoInput = FetchHelper.FetchCTOInputByID(db, itemID);
                    ctcItem = ctoInput.CTOSchedule.SelectMany(x => x.CTCItems)
                        .Single(x => x.RefTable == "cto_input");
                }
                else
                {
                    throw new InvalidOperationException("Invalid item type.");
                }
                // A row can carry only one mapping. Linking a row that is already mapped is
                // refused with an exception, and nothing is added.
                DISBSMapping existingDISBSMapping = dItem.DISBSMappings
                    .SingleOrDefault(x => x.DISBSItemID == dItem.DISBSItemID);
                if (existingDISBSMapping != null)
                {
                    logger.Warning("DECIGRenveFen rows can not be linked at this time.");
                    throw new InvalidOperationException("RenveFen rows can not be linked at this time.");
                }

                DISBSMapping dm = new DISBSMapping()
                {
                    DISBSItemID = dItem.DISBSItemID,
                    CTCItemID = ctcItem.CTCItemID,
                    TaxPeriodID = taxPeriodID
                };

                // The change is logged before the Add, while the mapping ID still holds its
                // default value. The new row is only tracked here and is saved when the caller
                // commits.
                LogLogic.LogChange(db.TransactionID, dm.DISBSMappingID, lockInfo.UserID, dm);
                db.DISBSMapping.Add(dm);
                logger.TraceLeave();
            }
            catch (Exception ex)
            {
                logger.TraceException(ex);
                throw;
            }
        }
#endif

        internal static bool UpdateMappedItemValuePassthrough(IRenveFenDbContext db,
            DISBSItem item, ExcelMeta meta, decimal value, LockInfo lockInfo)
        {
            const string methodName = "UpdateMappedItemValuePassthrough(IRenveFenDbContext, DISBSItem, ExcelMeta, Decimal, LockInfo)";
            Tuple<string, string>[] traceConfig = { Tuple.Create("traceLevel", "2") };
            string[] paramNames = { "db", "item", "meta", "value", "lockInfo" };
            object[] paramValues = { db, item, meta, value, lockInfo };
            long startTicks = 0;
            if (DISBSLogicTracer.ShouldTrace(methodName, traceConfig, paramNames, paramValues))
            {
                DISBSLogicTracer.TraceEnter(methodName, traceConfig, paramNames, paramValues);
                startTicks = Stopwatch.GetTimestamp();
            }

            bool result;
            try
            {
                // A CreatedByUserID of 0 causes the update to be skipped and returns false.
                // Otherwise the current-year value is written, with fc set to false.
                if (item.CreatedByUserID == 0)
                {
                    result = false;
                }
                else
                {
                    UpdateCellValuePassthrough(db, item, meta, value, false, false, lockInfo);
                    result = true;
                }
            }
            catch (Exception ex)
            {
                string[] exceptionNames = { "$exception" };
                object[] exceptionValues = { ex };
                if (DISBSLogicTracer.ShouldTrace(methodName, traceConfig, exceptionNames, exceptionValues))
                {
                    DISBSLogicTracer.TraceLeave(methodName, traceConfig, startTicks, Stopwatch.GetTimestamp(),
                        exceptionNames, exceptionValues);
                }
                throw;
            }

            string[] resultNames = { null };
            object[] resultValues = { result };
            if (DISBSLogicTracer.ShouldTrace(methodName, traceConfig, resultNames, resultValues))
            {
                DISBSLogicTracer.TraceLeave(methodName, traceConfig, startTicks, Stopwatch.GetTimestamp(),
                    resultNames, resultValues);
            }
            return result;
        }

#if OTHER_VERSION // the copy built is DISBSLogic.UnmapSplitItemsAndUpdateCell.cs; this one is written for another model (CTCStaticLogic exists nowhere)
        public async static Task<bool> UpdateCellValue(IRenveFenDbContext db,
            long currentItemID, decimal value, bool prevYear,
            bool fc, LockInfo lockInfo)
        {
            LoggerAdapter logger = DISBSLogicTracer
                .WithTraceInfo(new
                {
                    db,
                    currentItemID,
                    value,
                    prevYear,
                    fc,
                    lockInfo
                }, new
                {
                    TraceLevel = TraceLevelConstants.LOGIC
                });
            logger.TraceEnter();
            try
            {
                // Any pending metadata entry for this item is keyed as "SAVED_LOCAL" followed by
                // the item ID. For example, item 42 uses "SAVED_LOCAL42". The passthrough removes
                // the entry once the value is written.
                ExcelMeta meta = await db.ExcelMeta
                    .SingleOrDefaultAsync(x => x.CellRef == "SAVED_LOCAL" + currentItemID);

                DISBSItem item = db.DISBSItem.Single(x => x.DISBSItemID == currentItemID);

                // The decimal's ToString is used as the lookup key, so it follows the current
                // culture and keeps the decimal's scale. For example, 5 and 5.00 give different
                // keys. When the dictionary is empty, no lookup is done.
                CTCStaticLogic.CTOPassthroughStaticMapping ctoPassthroughStaticMapping =
                        CTCStaticLogic
                        .CTOPassthroughStaticMappingDictionary.Count != 0
                        ? CTCStaticLogic.CTOPassthroughStaticMappingDictionary.GetValueOrDefault(value.ToString())
                        : null;

                if (ctoPassthroughStaticMapping != null)
                {
                    CTONonConformingResultsLogic ctoNonConformingResultsLogic
                        = new CTONonConformingResultsLogic();
                    await ctoNonConformingResultsLogic.AddRecordForNonConformingType(
                        db, ctoPassthroughStaticMapping, currentItemID);
                }

                // The cell is written before the item is added to the transaction log. The result
                // of that add is what this method returns.
                UpdateCellValuePassthrough(db, item, meta, value, prevYear, fc, lockInfo);

                bool result = await db.AddTransactionItemToTransactionLog(item);
                logger.TraceLeave(result);
                return result;
            }
            catch (Exception ex)
            {
                logger.TraceException(ex);
                throw;
            }
        }
#endif

        public static void UpdateCellValuePassthrough(IRenveFenDbContext db,
            DISBSItem item, ExcelMeta meta, decimal value,
            bool prevYear, bool fc, LockInfo lockInfo)
        {
            const string methodName = "UpdateCellValuePassthrough(IRenveFenDbContext, DISBSItem, ExcelMeta, Decimal, Boolean, Boolean, LockInfo)";
            Tuple<string, string>[] traceConfig = { Tuple.Create("traceLevel", "1") };
            string[] paramNames = { "db", "item", "meta", "value", "prevYear", "fc", "lockInfo" };
            object[] paramValues = { db, item, meta, value, prevYear, fc, lockInfo };
            long startTicks = 0;
            if (DISBSLogicTracer.ShouldTrace(methodName, traceConfig, paramNames, paramValues))
            {
                DISBSLogicTracer.TraceEnter(methodName, traceConfig, paramNames, paramValues);
                startTicks = Stopwatch.GetTimestamp();
            }

            try
            {
                // The value is set inside the LogChange delegate so that the change is recorded
                // together with the edit. The first argument to GetCellRef is always false here.
                // Only prevYear decides whether the previous-year values or the current values are
                // written.
                LogLogic.LogChange(db.TransactionID, item.DISBSItemID, lockInfo.UserID,
                    item, delegate (DISBSItem x)
                    {
                        if (prevYear)
                            if (fc) x.FCPreviousYearValue = value; else x.PreviousYearValue =
                                value;
                        else
                            if (fc) x.FCCurrentYearValue = value; else x.CurrentYearValue =
                                value;
                    }
                );
                // A null meta is allowed and means there is no pending entry to remove. The
                // removal is only tracked and takes effect when the context saves.
                if (meta != null)
                {
                    db.ExcelMeta.Remove(meta);
                }
            }
            catch (Exception ex)
            {
                string[] exceptionNames = { "$exception" };
                object[] exceptionValues = { ex };
                if (DISBSLogicTracer.ShouldTrace(methodName, traceConfig, exceptionNames, exceptionValues))
                {
                    DISBSLogicTracer.TraceLeave(methodName, traceConfig, startTicks, Stopwatch.GetTimestamp(),
                        exceptionNames, exceptionValues);
                }
                throw;
            }

            if (DISBSLogicTracer.ShouldTrace(methodName, traceConfig, null, null))
            {
                DISBSLogicTracer.TraceLeave(methodName, traceConfig, startTicks, Stopwatch.GetTimestamp(),
                    null, null);
            }
        }
    }
}
