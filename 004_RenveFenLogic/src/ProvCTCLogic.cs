using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;

using RenveFen.Utilities;
using RenveFen.Data;
using RenveFen.Data.Objects;
using RenveFen.Tracer.Serilog.Adapters;
using System.Data.Entity;
using System.Threading.Tasks;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using ProvHeader = RenveFen.Framework.Model.Entities.ProvHeader;
using ProvTaxYear = RenveFen.Framework.Model.Entities.ProvTaxYear;
using WorksheetMapping = RenveFen.Framework.Model.Entities.WorksheetMapping;


namespace RenveFen.Logic
{
    public static partial class ProvCTCLogic
    {
        #region Mapping
        /// <summary>
        /// Replaces or creates a worksheet row mapping for a ProvHeader. For "PCTC", existing
        /// mappings on the row are logged and removed before the new mapping is added, and nothing
        /// is added when none existed. For "I" and "L", the mapping is added only when the CoaItem
        /// or Location is found. Any other itemType only saves.
        /// </summary>
        public static async Task AddMapping(IRenveFenDbContext db, int provHeaderID, string itemType, long itemID, int row, LockInfo lockInfo)
        {
            LoggerAdapter logger = ProvCTCLogic.zac;
            Tuple<string, string>[] fields = new Tuple<string, string>[1];
            fields[0] = Tuple.Create<string, string>("traceLevel", "2");
            string[] projectionNames = new string[6]
            {
        "db",
        "provHeaderID",
        "itemType",
        "itemID",
        "row",
        "lockInfo"
            };
            object[] objArray = new object[6] { db, provHeaderID, itemType, itemID, row, lockInfo };
            long startTimestamp = 0;
            // The timestamp is taken only when tracing is on, so startTimestamp stays 0 otherwise.
            if (logger.ShouldTrace("AddMapping(IRenveFenDbContext, Int32, String, Int64, Int32, LockInfo)", fields, projectionNames, objArray))
            {
                logger.TraceEnter("AddMapping(IRenveFenDbContext, Int32, String, Int64, Int32, LockInfo)", fields, projectionNames, objArray);
                startTimestamp = Stopwatch.GetTimestamp();
            }
            try
            {
                if (itemType == "PCTC")
                {
                    List<WorksheetMapping> worksheetMappingList = await DatabaseSelector.SelectWorksheetMappingAsync(db, itemType, string.Empty, row);
                    if (worksheetMappingList.Count > 0)
                    {
                        // The audit entry is written before RemoveRange, while the entities are
                        // still populated.
                        LogLogic.LogDeleteRange<WorksheetMapping>(db.TransactionID, worksheetMappingList.Select(i => (long)i.WorksheetMappingID).ToList(), lockInfo.UserID, worksheetMappingList);
                        db.WorksheetMapping.RemoveRange(worksheetMappingList);
                        WorksheetMapping entity = new WorksheetMapping();
                        entity.CreatedByUserID = lockInfo.UserID;
                        entity.CreatedWorkstation = lockInfo.Station;
                        entity.CreatedWorkstationIP = lockInfo.StationIP;
                        entity.CtcItemID = new int?((int)itemID);
                        entity.CoaID = new long?();
                        entity.LocationID = new long?();
                        entity.CalculationType = typeof(ProvHeader).Name;
                        entity.CalculationID = provHeaderID;
                        entity.Row = row;
                        entity.ModifiedByUserID = lockInfo.UserID;
                        entity.ModifiedWorkstation = lockInfo.Station;
                        entity.ModifiedWorkstationIP = lockInfo.StationIP;
                        db.WorksheetMapping.Add(entity);
                        LogLogic.LogAdd<WorksheetMapping>(db.TransactionID, entity, lockInfo.UserID);
                    }
                }
                else if (itemType == "I")
                {
                    CoaItem coaItem = await DatabaseSelector.SelectCoaItemAsync(db, itemID);
                    if (coaItem != null)
                    {
                        WorksheetMapping entity = new WorksheetMapping();
                        entity.CreatedByUserID = lockInfo.UserID;
                        entity.CreatedWorkstation = lockInfo.Station;
                        entity.CreatedWorkstationIP = lockInfo.StationIP;
                        entity.CtcItemID = new int?();
                        entity.CoaID = new long?(itemID);
                        entity.LocationID = new long?();
                        entity.CalculationType = typeof(ProvHeader).Name;
                        entity.CalculationID = provHeaderID;
                        entity.Row = row;
                        entity.ModifiedByUserID = lockInfo.UserID;
                        entity.ModifiedWorkstation = lockInfo.Station;
                        entity.ModifiedWorkstationIP = lockInfo.StationIP;
                        db.WorksheetMapping.Add(entity);
                        LogLogic.LogAdd<WorksheetMapping>(db.TransactionID, entity, lockInfo.UserID);
                    }
                }
                else if (itemType == "L")
                {
                    Location location = await DatabaseSelector.SelectLocationAsync(db, itemID);
                    if (location != null)
                    {
                        WorksheetMapping entity = new WorksheetMapping();
                        entity.CreatedByUserID = lockInfo.UserID;
                        entity.CreatedWorkstation = lockInfo.Station;
                        entity.CreatedWorkstationIP = lockInfo.StationIP;
                        entity.CtcItemID = new int?();
                        entity.CoaID = new long?();
                        entity.LocationID = new long?(itemID);
                        entity.CalculationType = typeof(ProvHeader).Name;
                        entity.CalculationID = provHeaderID;
                        entity.Row = row;
                        entity.ModifiedByUserID = lockInfo.UserID;
                        entity.ModifiedWorkstation = lockInfo.Station;
                        entity.ModifiedWorkstationIP = lockInfo.StationIP;
                        db.WorksheetMapping.Add(entity);
                        LogLogic.LogAdd<WorksheetMapping>(db.TransactionID, entity, lockInfo.UserID);
                    }
                }
                await db.SaveChangesAsync();
            }
            catch (Exception ex)
            {
                logger.TraceLeave("AddMapping(IRenveFenDbContext, Int32, String, Int64, Int32, LockInfo)", fields, startTimestamp, Stopwatch.GetTimestamp(), new string[1]
                {
                  "$exception"
                }, new object[1] { ex });
                // A bare throw keeps the original stack trace after the exit is traced.
                throw;
            }
        }
        #endregion

        /// <summary>
        /// Applies a line-mode change to the estimation-type items of a group, or of a single item,
        /// without saving. Flagged items are changed through audited LogChange calls, and their
        /// PCTC mappings are removed in a second pass.
        /// </summary>
        internal static void UpdateCTCLineModePassthrough(IRenveFenDbContext db, RenveFen.Framework.Model.Entities.ProvCTCLineMode provCTCLineMode, string lineMode, string calcGroupCode, int calcItemSequence, ProvHeader provHeader, ProvTaxYear provTaxYear, List<ProvCTCItem> provCTCItems, List<WorksheetMapping> worksheetMappings, LockInfo lockInfo)
        {
            LoggerAdapter logger = ProvCTCLogic.zac;
            Tuple<string, string>[] fields1 = new Tuple<string, string>[1];
            fields1[0] = Tuple.Create<string, string>("traceLevel", "2");
            string[] projectionNames1 = new string[10]
            {
        "db",
        "provCTCLineMode",
        "lineMode",
        "calcGroupCode",
        "calcItemSequence",
        "provHeader",
        "provTaxYear",
        "provCTCItems",
        "worksheetMappings",
        "lockInfo"
            };
            object[] objArray1 = new object[10] { db, provCTCLineMode, lineMode, calcGroupCode, calcItemSequence, provHeader, provTaxYear, provCTCItems, worksheetMappings, lockInfo };
            long startTimestamp = 0;
            if (logger.ShouldTrace("UpdateCTCLineModePassthrough(IRenveFenDbContext, ProvCTCLineMode, String, String, Int32, ProvHeader, ProvTaxYear, List`1, List`1, LockInfo)", fields1, projectionNames1, objArray1))
            {
                logger.TraceEnter("UpdateCTCLineModePassthrough(IRenveFenDbContext, ProvCTCLineMode, String, String, Int32, ProvHeader, ProvTaxYear, List`1, List`1, LockInfo)", fields1, projectionNames1, objArray1);
                startTimestamp = Stopwatch.GetTimestamp();
            }
            try
            {
                // lineMode, lockInfo and ratio are held on this object because the delegates
                // passed to LogChange read them.
                ProvCTCLogic.brr closure = new ProvCTCLogic.brr();
                closure.lineMode = lineMode;
                closure.lockInfo = lockInfo;
                LogLogic.LogChange<RenveFen.Framework.Model.Entities.ProvCTCLineMode>(db.TransactionID, provCTCLineMode.ProvCTCLineModeID, closure.lockInfo.UserID, provCTCLineMode, new Action<RenveFen.Framework.Model.Entities.ProvCTCLineMode>(closure.zbq));
                List<ProvCTCItem> estimationItems = EnumerableFilter.FilterItemsByEstimationType(provCTCItems, provCTCLineMode.ProvEstimationTypeID);
                int totalMonths = MiscUtils.MonthDiff(provTaxYear.StartDate, provTaxYear.EndDate);
                int elapsedMonths = MiscUtils.MonthDiff(provTaxYear.StartDate, provHeader.TaxPeriodEndDate.Value);
                int remainingMonths = totalMonths - elapsedMonths;
                // Computed in double, then cast to decimal: 12 total months with 3 elapsed gives 9
                // / 3 = 3. If elapsedMonths is 0, the double division gives infinity or NaN, and
                // the decimal cast throws OverflowException.
                closure.ratio = (decimal)(remainingMonths * 1.0 / elapsedMonths);
                // With no CalculationItemID the change applies to the group-level rows, and
                // otherwise only to that item's rows.
                if (!provCTCLineMode.CalculationItemID.HasValue)
                {
                    List<ProvCTCItem> groupItems = EnumerableFilter.FilterGroupLevelRow(estimationItems, provCTCLineMode.CalculationGroupID);
                    if (closure.lineMode == "C")
                    {
                        foreach (ProvCTCItem provCTCItem in groupItems)
                        {
                            // Rows in group CTC_P with item sequence 1, and all rows in group
                            // CTC_I, keep their values in calculated mode. Their mappings are
                            // still removed in the next loop.
                            if (!(calcGroupCode == "CTC_P") || calcItemSequence != 1)
                            {
                                if (!(calcGroupCode == "CTC_I"))
                                {
                                    ProvCTCItem trackedItem = DatabaseSelector.TrackProvCTCItem(db, provCTCItem.ProvCTCItemID);
                                    LogLogic.LogChange<ProvCTCItem>(db.TransactionID, trackedItem.ProvCTCItemID, closure.lockInfo.UserID, trackedItem, new Action<ProvCTCItem>(closure.zbr));
                                }
                            }
                        }
                        foreach (ProvCTCItem provCTCItem in groupItems)
                        {
                            WorksheetMapping worksheetMapping = EnumerableFilter.FilterDetail(worksheetMappings, "PCTC", string.Empty, provCTCItem.ProvCTCItemID);
                            // A mapping is removed only when its CreatedByUserID is non-zero. This
                            // also covers the case where FilterDetail matched nothing.
                            if (worksheetMapping.CreatedByUserID != 0)
                            {
                                // The mapping is re-fetched by ID so that the instance passed to
                                // Remove is the one the context tracks.
                                WorksheetMapping trackedMapping = DatabaseSelector.TrackWorksheetMapping(db, worksheetMapping.WorksheetMappingID);
                                db.WorksheetMapping.Remove(trackedMapping);
                                LogLogic.LogDelete<WorksheetMapping>(db.TransactionID, trackedMapping, closure.lockInfo.UserID);
                            }
                        }
                    }
                    else if (closure.lineMode == "M" || closure.lineMode == "P")
                    {
                        foreach (ProvCTCItem provCTCItem in groupItems)
                        {
                            ProvCTCItem trackedItem = DatabaseSelector.TrackProvCTCItem(db, provCTCItem.ProvCTCItemID);
                            LogLogic.LogChange<ProvCTCItem>(db.TransactionID, trackedItem.ProvCTCItemID, closure.lockInfo.UserID, trackedItem, new Action<ProvCTCItem>(closure.zbs));
                        }
                        foreach (ProvCTCItem provCTCItem in groupItems)
                        {
                            WorksheetMapping worksheetMapping = EnumerableFilter.FilterDetail(worksheetMappings, "PCTC", string.Empty, provCTCItem.ProvCTCItemID);
                            if (worksheetMapping.CreatedByUserID != 0)
                            {
                                WorksheetMapping trackedMapping = DatabaseSelector.TrackWorksheetMapping(db, worksheetMapping.WorksheetMappingID);
                                db.WorksheetMapping.Remove(trackedMapping);
                                LogLogic.LogDelete<WorksheetMapping>(db.TransactionID, trackedMapping, closure.lockInfo.UserID);
                            }
                        }
                    }
                }
                else
                {
                    List<ProvCTCItem> itemRows = EnumerableFilter.FilterItemLevelRow(estimationItems, provCTCLineMode.CalculationGroupID, provCTCLineMode.CalculationItemID);
                    if (closure.lineMode == "C")
                    {
                        foreach (ProvCTCItem provCTCItem in itemRows)
                        {
                            if (!(calcGroupCode == "CTC_P") || calcItemSequence != 1)
                            {
                                if (!(calcGroupCode == "CTC_I"))
                                {
                                    ProvCTCItem trackedItem = DatabaseSelector.TrackProvCTCItem(db, provCTCItem.ProvCTCItemID);
                                    LogLogic.LogChange<ProvCTCItem>(db.TransactionID, trackedItem.ProvCTCItemID, closure.lockInfo.UserID, trackedItem, new Action<ProvCTCItem>(closure.zbt));
                                }
                            }
                        }
                        foreach (ProvCTCItem ctcItem in itemRows)
                        {
                            WorksheetMapping worksheetMapping = EnumerableFilter.FilterDetail(worksheetMappings, "PCTC", string.Empty, ctcItem.ProvCTCItemID);
                            if (worksheetMapping.CreatedByUserID != 0)
                            {
                                WorksheetMapping trackedMapping = DatabaseSelector.TrackWorksheetMapping(db, worksheetMapping.WorksheetMappingID);
                                db.WorksheetMapping.Remove(trackedMapping);
                                LogLogic.LogDelete<WorksheetMapping>(db.TransactionID, trackedMapping, closure.lockInfo.UserID);
                            }
                        }
                    }
                    else if (closure.lineMode == "M" || closure.lineMode == "P")
                    {
                        foreach (ProvCTCItem ctcItem in itemRows)
                        {
                            ProvCTCItem trackedItem = DatabaseSelector.TrackProvCTCItem(db, ctcItem.ProvCTCItemID);
                            LogLogic.LogChange<ProvCTCItem>(db.TransactionID, trackedItem.ProvCTCItemID, closure.lockInfo.UserID, trackedItem, new Action<ProvCTCItem>(closure.zbu));
                        }
                        foreach (ProvCTCItem ctcItem in itemRows)
                        {
                            WorksheetMapping worksheetMapping = EnumerableFilter.FilterDetail(worksheetMappings, "PCTC", string.Empty, ctcItem.ProvCTCItemID);
                            if (worksheetMapping.CreatedByUserID != 0)
                            {
                                WorksheetMapping trackedMapping = DatabaseSelector.TrackWorksheetMapping(db, worksheetMapping.WorksheetMappingID);
                                db.WorksheetMapping.Remove(trackedMapping);
                                LogLogic.LogDelete<WorksheetMapping>(db.TransactionID, trackedMapping, closure.lockInfo.UserID);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                string[] exceptionNames = new string[1] { "$exception" };
                object[] exceptionValues = new object[1] { ex };
                if (logger.ShouldTrace("UpdateCTCLineModePassthrough(IRenveFenDbContext, ProvCTCLineMode, String, String, Int32, ProvHeader, ProvTaxYear, List`1, List`1, LockInfo)", fields1, exceptionNames, exceptionValues))
                {
                    logger.TraceLeave("UpdateCTCLineModePassthrough(IRenveFenDbContext, ProvCTCLineMode, String, String, Int32, ProvHeader, ProvTaxYear, List`1, List`1, LockInfo)", fields1, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            if (logger.ShouldTrace("UpdateCTCLineModePassthrough(IRenveFenDbContext, ProvCTCLineMode, String, String, Int32, ProvHeader, ProvTaxYear, List`1, List`1, LockInfo)", fields1, (string[])null, (object[])null))
            {
                logger.TraceLeave("UpdateCTCLineModePassthrough(IRenveFenDbContext, ProvCTCLineMode, String, String, Int32, ProvHeader, ProvTaxYear, List`1, List`1, LockInfo)", fields1, startTimestamp, Stopwatch.GetTimestamp(), (string[])null, (object[])null);
            }
        }

#if OTHER_VERSION // the copy chosen is ProvCTCLogic.GetXMLAndUpdateCells.cs (listed out: waits on CreateCTCXML and ProvCalculationLogic.CalculateProvisional)
        /// <summary>
        /// Loads everything needed and runs the passthrough, then applies the per-mode rules below.
        /// It saves once and then clears assessable-loss mappings, which saves again.
        /// </summary>
        public static async Task UpdateLineMode(IRenveFenDbContext db, int provHeaderID, RenveFen.Data.ProvCTCLineMode lineMode, LockInfo lockInfo)
        {

            LoggerAdapter logger = ProvCTCLogic.zac;
            Tuple<string, string>[] fields = new Tuple<string, string>[1];
            fields[0] = Tuple.Create<string, string>("traceLevel", "2");
            string[] projectionNames = new string[4]
            {
        "db",
        "provHeaderID",
        "lineMode",
        "lockInfo"
            };
            object[] objArray = new object[4] { db, provHeaderID, lineMode, lockInfo };
            long startTimestamp = 0;
            if (logger.ShouldTrace("UpdateLineMode(IRenveFenDbContext, Int32, ProvCTCLineMode, LockInfo)", fields, projectionNames, objArray))
            {
                logger.TraceEnter("UpdateLineMode(IRenveFenDbContext, Int32, ProvCTCLineMode, LockInfo)", fields, projectionNames, objArray);
                startTimestamp = Stopwatch.GetTimestamp();
            }
            try
            {
                List<ProvCTCItem> provCtcItems = await DatabaseSelector.SelectProvCTCItemsForProvHeaderAsync(db, provHeaderID);
                List<WorksheetMapping> worksheetMappingList = await DatabaseSelector.SelectWorksheetMappingsByCalculationTypeAndIDAsync(db, "PH", provHeaderID);
                ProvHeader provHeader = await DatabaseSelector.SelectProvHeaderAsync(db, provHeaderID);
                ProvTaxYear provTaxYear = await DatabaseSelector.SelectProvTaxYearAsync(db, provHeader.ProvTaxYearID);
                RenveFen.Framework.Model.Entities.ProvCTCLineMode provCTCLineMode = await DatabaseSelector.SelectProvCTCLineModeAsync(db, lineMode.ProvCTCLineModeID);
                CalculationGroup calcGroup = await DatabaseSelector.SelectCalculationGroupAsync(db, provCTCLineMode.CalculationGroupID);
                // A null GroupCode is treated as "", so it matches none of the group checks.
                string calcGroupCode = calcGroup.GroupCode ?? "";
                // A missing CalculationItemID is looked up as ID 0, and a missing Sequence counts
                // as 0.
                CalculationItem calcItem = await DatabaseSelector.SelectCalculationItemAsync(db, provCTCLineMode.CalculationItemID ?? 0L);
                int calcItemSequence = calcItem.Sequence.HasValue ? calcItem.Sequence.Value : 0;
                // The passthrough matches modes "C", "M" and "P", while the switch below matches
                // "C", "MC" and "PC". A value reaches only the branches whose codes it matches.
                UpdateCTCLineModePassthrough(db, provCTCLineMode, lineMode.LineMode, calcGroupCode, calcItemSequence, provHeader, provTaxYear, provCtcItems, worksheetMappingList, lockInfo);
                switch (lineMode.LineMode)
                {
                    case "C":
                        {
                            // Items are re-read after the passthrough so that this pass works on
                            // the current rows.
                            List<ProvCTCItem> headerItems = await DatabaseSelector.SelectProvCTCItemsForProvHeaderAsync(db, provHeaderID);
                            List<ProvCTCItem> source = EnumerableFilter.FilterItemLevelRow(headerItems, provCTCLineMode.CalculationGroupID, provCTCLineMode.CalculationItemID);
                            // For CTC_I, neither the values nor the mappings are touched in this
                            // pass.
                            if (calcGroupCode == "CTC_I")
                                break;
                            foreach (ProvCTCItem cellItem in source)
                            {
                                if (!(calcGroupCode == "CTC_P") || calcItemSequence != 1)
                                {
                                    ProvCTCItem trackedItem = DatabaseSelector.TrackProvCTCItem(db, cellItem.ProvCTCItemID);
                                    LogLogic.LogChange<ProvCTCItem>(db.TransactionID, trackedItem.ProvCTCItemID, lockInfo.UserID, trackedItem, x => ApplyCalculatedLineMode(x, lockInfo));
                                }
                            }
                            foreach (ProvCTCItem cellItem in source)
                            {
                                WorksheetMapping worksheetMapping = EnumerableFilter.FilterDetail(worksheetMappingList, "PCTC", string.Empty, cellItem.ProvCTCItemID);
                                if (worksheetMapping.CreatedByUserID != 0)
                                {
                                    WorksheetMapping entity = DatabaseSelector.TrackWorksheetMapping(db, worksheetMapping.WorksheetMappingID);
                                    db.WorksheetMapping.Remove(entity);
                                    LogLogic.LogDelete<WorksheetMapping>(db.TransactionID, entity, lockInfo.UserID);
                                }
                            }
                            break;
                        }
                    // Manual mode changes values only and leaves mappings in place.
                    case "MC":
                        {
                            List<ProvCTCItem> headerItems = await DatabaseSelector.SelectProvCTCItemsForProvHeaderAsync(db, provHeaderID);
                            foreach (ProvCTCItem cellItem in EnumerableFilter.FilterItemLevelRow(headerItems, provCTCLineMode.CalculationGroupID, provCTCLineMode.CalculationItemID))
                            {
                                ProvCTCItem trackedItem = DatabaseSelector.TrackProvCTCItem(db, cellItem.ProvCTCItemID);
                                LogLogic.LogChange<ProvCTCItem>(db.TransactionID, trackedItem.ProvCTCItemID, lockInfo.UserID, trackedItem, x => ApplyManualLineMode(x, lockInfo));
                            }
                            break;
                        }
                    case "PC":
                        {
                            List<ProvCTCItem> headerItems = await DatabaseSelector.SelectProvCTCItemsForProvHeaderAsync(db, provHeaderID);
                            foreach (ProvCTCItem cellItem in EnumerableFilter.FilterItemLevelRow(headerItems, provCTCLineMode.CalculationGroupID, provCTCLineMode.CalculationItemID))
                            {
                                ProvCTCItem trackedItem = DatabaseSelector.TrackProvCTCItem(db, cellItem.ProvCTCItemID);
                                LogLogic.LogChange<ProvCTCItem>(db.TransactionID, trackedItem.ProvCTCItemID, lockInfo.UserID, trackedItem, x => ApplyProportionalLineMode(x, lockInfo));
                            }
                            foreach (ProvCTCItem cellItem in EnumerableFilter.FilterItemLevelRow(headerItems, provCTCLineMode.CalculationGroupID, provCTCLineMode.CalculationItemID))
                            {
                                WorksheetMapping worksheetMapping = EnumerableFilter.FilterDetail(worksheetMappingList, "PCTC", string.Empty, cellItem.ProvCTCItemID);
                                if (worksheetMapping.CreatedByUserID != 0)
                                {
                                    WorksheetMapping entity = DatabaseSelector.TrackWorksheetMapping(db, worksheetMapping.WorksheetMappingID);
                                    db.WorksheetMapping.Remove(entity);
                                    LogLogic.LogDelete<WorksheetMapping>(db.TransactionID, entity, lockInfo.UserID);
                                }
                            }
                            break;
                        }
                }
                // Must be saved before the cleanup, because the cleanup reloads its data and saves
                // separately.
                await db.SaveChangesAsync();
                CleanAssessableLossMappings(db, provHeaderID);
            }
            catch (Exception ex)
            {
                logger.TraceLeave("UpdateLineMode(IRenveFenDbContext, Int32, ProvCTCLineMode, LockInfo)", fields, startTimestamp, Stopwatch.GetTimestamp(), new string[1]
                {
            "$exception"
                }, new object[1] { ex });
                throw;
            }
        }
#endif

        /// <summary>
        /// Applies one value to an item through an audited LogChange call without saving. The
        /// caller saves.
        /// </summary>
        internal static void UpdateCTCCellValuePassthrough(IRenveFenDbContext db, ProvCTCItem provCTCItem, Decimal value, LockInfo lockInfo)
        {

            LoggerAdapter logger = ProvCTCLogic.zac;
            Tuple<string, string>[] fields = new Tuple<string, string>[1];
            fields[0] = Tuple.Create<string, string>("traceLevel", "2");
            string[] projectionNames = new string[4]
            {
        "db",
        "provCTCItem",
        "value",
        "lockInfo"
            };
            object[] objArray = new object[4] { db, provCTCItem, value, lockInfo };
            long startTimestamp = 0;
            if (logger.ShouldTrace("UpdateCTCCellValuePassthrough(IRenveFenDbContext, ProvCTCItem, Decimal, LockInfo)", fields, projectionNames, objArray))
            {
                logger.TraceEnter("UpdateCTCCellValuePassthrough(IRenveFenDbContext, ProvCTCItem, Decimal, LockInfo)", fields, projectionNames, objArray);
                startTimestamp = Stopwatch.GetTimestamp();
            }
            try
            {
                ProvCTCLogic.brs closure = new ProvCTCLogic.brs();
                closure.value = value;
                closure.lockInfo = lockInfo;
                LogLogic.LogChange<ProvCTCItem>(db.TransactionID, provCTCItem.ProvCTCItemID, closure.lockInfo.UserID, provCTCItem, new Action<ProvCTCItem>(closure.zbv));
            }
            catch (Exception ex)
            {
                string[] exceptionNames = new string[1] { "$exception" };
                object[] exceptionValues = new object[1] { ex };
                if (logger.ShouldTrace("UpdateCTCCellValuePassthrough(IRenveFenDbContext, ProvCTCItem, Decimal, LockInfo)", fields, exceptionNames, exceptionValues))
                {
                    logger.TraceLeave("UpdateCTCCellValuePassthrough(IRenveFenDbContext, ProvCTCItem, Decimal, LockInfo)", fields, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            if (logger.ShouldTrace("UpdateCTCCellValuePassthrough(IRenveFenDbContext, ProvCTCItem, Decimal, LockInfo)", fields, (string[])null, (object[])null))
            {
                logger.TraceLeave("UpdateCTCCellValuePassthrough(IRenveFenDbContext, ProvCTCItem, Decimal, LockInfo)", fields, startTimestamp, Stopwatch.GetTimestamp(), (string[])null, (object[])null);
            }
        }

#if OTHER_VERSION // the copy chosen is ProvCTCLogic.GetXMLAndUpdateCells.cs (listed out: waits on CreateCTCXML and ProvCalculationLogic.CalculateProvisional)
        public static async Task UpdateCellValue(IRenveFenDbContext db, List<XmlDataGridMultiplePaste> cellValues, LockInfo lockInfo)
        {

            LoggerAdapter logger = ProvCTCLogic.zac;
            Tuple<string, string>[] fields = new Tuple<string, string>[1];
            fields[0] = Tuple.Create<string, string>("traceLevel", "2");
            string[] projectionNames = new string[3]
            {
        "db",
        "cellValues",
        "lockInfo"
            };
            object[] objArray = new object[3]
            {
        db,
        cellValues,
        lockInfo
            };
            long startTimestamp = 0;
            if (logger.ShouldTrace("UpdateCellValue(IRenveFenDbContext, List`1, LockInfo)", fields, projectionNames, objArray))
            {
                logger.TraceEnter("UpdateCellValue(IRenveFenDbContext, List`1, LockInfo)", fields, projectionNames, objArray);
                startTimestamp = Stopwatch.GetTimestamp();
            }
            try
            {
                // The first row's PivotSource decides the path for the whole batch. A null source
                // counts as "", and an empty list throws here. Any other source value changes
                // nothing.
                string pivotSource = cellValues[0].PivotSource ?? "";
                if (pivotSource == "AssessableLoss" || pivotSource == "InterestRestrictionExpenseLoss" || pivotSource.StartsWith("LimitedLoss"))
                {
                    // MasterID is taken from the first row and used as the ProvHeader ID for every
                    // row in the batch.
                    int masterId = cellValues[0].MasterID;
                    List<long> calculationItemIdList = cellValues.Select(x => x.CalculationItemID).ToList();
                    List<ProvCTCItem> ctcItemList = await DatabaseSelector.SelectProvCTCItemsForProvHeaderAsync(db, masterId);
                    ProvTaxYear provTaxYear = await DatabaseSelector.SelectProvTaxYearByProvHeaderAsync(db, masterId);
                    List<int> provReturnItemIds = await DatabaseSelector.SelectProvReturnItemIdsForProvHeaderAsync(db, masterId);
                    List<ReturnProvCompare> returnProvCompareList = await DatabaseSelector.SelectReturnProvCompareHavingProvReturnItemIdAsync(db, provReturnItemIds);
                    // Only items of estimation type 2 whose CalculationItemID appears in the paste
                    // are updated.
                    List<ProvCTCItem> ctcItemsToUpdate = EnumerableFilter.FilterByCalculationItemIds(EnumerableFilter.FilterItemsByEstimationType(ctcItemList, 2L), calculationItemIdList);
                    int totalMonths = MiscUtils.MonthDiff(provTaxYear.StartDate, provTaxYear.EndDate);
                    int pastedMonths = 0;
                    if (ctcItemsToUpdate != null)
                    {
                        foreach (ProvCTCItem provCTCItem in ctcItemsToUpdate)
                        {
                            // Each pasted row adds its month number plus one, and a row with no
                            // month adds 1. Rows for March and April give (3+1)+(4+1) = 9. This
                            // value is reassigned for each item, never accumulated across items.
                            pastedMonths = cellValues.Where(x => x.CalculationItemID == provCTCItem.CalculationItemID).Sum(x => (!x.Month.HasValue ? 0 : x.Month.Value.Month) + 1);
                            List<ReturnProvCompare> itemComparisons = EnumerableFilter.FilterByProvCTCItem(returnProvCompareList, new long[1] { provCTCItem.ProvCTCItemID });
                            Decimal previousValue;
                            // When an item has no return comparisons, previousValue is taken as 1,
                            // so the apportionment is just the share of months left.
                            if (itemComparisons.Count == 0)
                                previousValue = 1M;
                            else
                                previousValue = itemComparisons.Sum(x => x.PreviousValue) / itemComparisons.Count;
                            // With previousValue 1, totalMonths 12 and pastedMonths 3, this is 1 *
                            // 9 / 12 = 0.75. Line 507 stores it as 75. A totalMonths of 0 throws
                            // DivideByZeroException.
                            Decimal apportionment = previousValue * (totalMonths - pastedMonths) / totalMonths;
                            foreach (XmlDataGridMultiplePaste cellValue in cellValues)
                            {
                                if (cellValue.CalculationItemID == provCTCItem.CalculationItemID)
                                {
                                    ProvCTCItem trackedItem = DatabaseSelector.TrackProvCTCItem(db, provCTCItem.ProvCTCItemID);
                                    Action<ProvCTCItem> action = x =>
                                    {
                                        Decimal previousItemValue = x.ItemValue;
                                        x.ItemValue = cellValue.Value;
                                        // Only the change from the old ItemValue is added to the
                                        // loss column, so the loss total moves by the delta and
                                        // not by the new value. Pasting 150 over 100 adds 50.
                                        Decimal difference = x.ItemValue - previousItemValue;

                                        if (cellValue.IsAssessableLoss)
                                            x.AssessableLoss += difference;
                                        else
                                            x.InterestRestrictedExpenseLoss += difference;

                                        // Dates is only touched when the value really changed. A
                                        // zero-delta paste never reads Month.Value, so a row
                                        // without a month is harmless only in that case.
                                        if (Math.Abs(difference) > 0.0m)
                                        {
                                            if (x.Dates == null)
                                                x.Dates = string.Join(", ", cellValue.Month.Value.ToShortDateString());
                                            else
                                                x.Dates = string.Join(", ", x.Dates.Split(',').Select(d => d.Trim()).Union(new string[1]
                                                {
                            cellValue.Month.Value.ToShortDateString()
                                                }));
                                        }
                                    };

                                    LogLogic.LogChange<ProvCTCItem>(db.TransactionID, trackedItem.ProvCTCItemID, lockInfo.UserID, trackedItem, action);
                                    // Only the first paste row matching this item's
                                    // CalculationItemID is applied. Later rows for the same item
                                    // still count in pastedMonths but set no value.
                                    break;
                                }
                            }
                            // Set on the item from ctcItemList, not on trackedItem, and outside
                            // LogChange, so this assignment is not part of the audit-logged
                            // change.
                            provCTCItem.Apportionment = apportionment * 100M;
                        }
                    }
                    // Bulk save from Z.EntityFramework.Extensions, honouring the caller's
                    // cancellation token. The branch at line 514 uses plain SaveChangesAsync
                    // instead.
                    await db.BulkSaveChangesAsync(cancellationToken: lockInfo.CancellationToken);
                }
                else if (pivotSource == "")
                {
                    int sortOrder = 0;
                    ActivityLog createdActivityLog = null;
                    List<ActivityLogEntry> createdActivityLogEntries = new List<ActivityLogEntry>();
                    Dictionary<long, long?> entityIdsByActivityIds = new Dictionary<long, long?>();
                    List<CoaItem> coaItemsToCreate = new List<CoaItem>();
                    List<WorksheetMapping> wMappingsToCreate = new List<WorksheetMapping>();

                    if (cellValues.First().FilterText == "advanced")
                    {
                        // Advanced paste requires both AccountingMethod and CoaCodeName, and it
                        // also stores Line on the item and on the mapping. The other path at line
                        // 591 requires only AccountingMethod and sets no line.
                        foreach (XmlDataGridMultiplePaste cellValue in cellValues.Where(i => !string.IsNullOrEmpty(i.AccountingMethod) && !string.IsNullOrEmpty(i.CoaCodeName)))
                        {
                            ++sortOrder;
                            // Items are matched by Code within the same ProvHeader. An existing
                            // item is reused and not modified, and only a missing one is created.
                            CoaItem coaItem = (await db.CoaItem.Where(x => x.Code == cellValue.CoaCode && x.ProvHeaderID == cellValue.MasterID).ToListAsync(lockInfo.CancellationToken)).FirstOrDefault();
                            bool flag = coaItem == null;

                            // Pasted Line is one-based and stored zero-based, so 5 becomes 4.
                            // Decimal.ToInt32 truncates toward zero, so 5.9 also becomes 4.
                            int line = Decimal.ToInt32(cellValue.Line) - 1;
                            if (flag)
                            {
                                coaItem = new CoaItem();
                                CoaItem entity1 = coaItem;
                                AuditableBaseObject entity2 = entity1;
                                IModifiedFieldsBaseObject createdObject = null;
                                entity1.CreatedByUserID = lockInfo.UserID;
                                entity1.CreatedWorkstation = lockInfo.Station;
                                entity1.CreatedWorkstationIP = lockInfo.StationIP;
                                entity1.ModifiedByUserID = lockInfo.UserID;
                                entity1.ModifiedWorkstation = lockInfo.Station;
                                entity1.ModifiedWorkstationIP = lockInfo.StationIP;
                                entity1.CreatedActivityLogID = createdActivityLog == null ? new long?() : new long?((long)createdActivityLog.ActivityLogID);
                                entity1.ProvHeaderID = cellValue.MasterID;
                                // sortOrder counts every filtered row, including ones that reuse
                                // an existing item. New items therefore get Sequence values from
                                // that running count, which can have gaps.
                                entity1.Sequence = new int?(sortOrder - 1);
                                entity1.Code = cellValue.CoaCode;
                                entity1.Name = cellValue.CoaCodeDesc;
                                entity1.CoaCategoryID = CoaCategory.SanitizedId(cellValue.CoaCategoryID);
                                entity1.CoaClassID = CoaClass.SanitizedId(cellValue.CoaClassID);
                                entity1.CoaTypeID = EnumLogic.SanitizedId<CoaType>(cellValue.CoaTypeID);
                                entity1.CoaGroupID = CoaGroup.SanitizedId(cellValue.CoaGroupID);
                                entity1.AccountMappingTypeID = AccountMappingType.SanitizedId(cellValue.AccountMappingTypeID);
                                entity1.Line = line;
                                entity1.CreatedByUserID = lockInfo.UserID;
                                entity1.CreatedWorkstation = lockInfo.Station;
                                entity1.CreatedWorkstationIP = lockInfo.StationIP;
                                entity1.ModifiedByUserID = lockInfo.UserID;
                                entity1.ModifiedWorkstation = lockInfo.Station;
                                entity1.ModifiedWorkstationIP = lockInfo.StationIP;
                                // Overwrites the user IDs set just above, so created items always
                                // record user 1 as creator and modifier.
                                entity1.CreatedByUserID = 1;
                                entity1.ModifiedByUserID = 1;
                                new AsyncLogic().LogDataCreate(db, coaItem, entity2, createdActivityLogEntries, out createdObject);
                                // The map is keyed by ActivityLogID. A second entry with the same
                                // key throws ArgumentException.
                                if (createdObject != null)
                                    entityIdsByActivityIds.Add(coaItem.ActivityLogID, createdObject.MasterObjectID);
                                coaItemsToCreate.Add(coaItem);
                            }
                            // Only rows with CoaTypeID 2 get a worksheet mapping. Other rows only
                            // ensure the CoaItem exists.
                            if (!cellValue.CoaTypeID.Equals(2L))
                                continue;
                            else
                            {
                                WorksheetMapping entity = new WorksheetMapping();
                                entity.CreatedByUserID = lockInfo.UserID;
                                entity.CreatedWorkstation = lockInfo.Station;
                                entity.CreatedWorkstationIP = lockInfo.StationIP;
                                // CtcItemID 0, not null, is stored for mappings made from a paste.
                                // The AddMapping path stores null instead.
                                entity.CtcItemID = new int?(0);
                                CoaItem coaItem1 = coaItem;
                                entity.CoaID = coaItem1 == null ? new long?() : new long?((long)coaItem1.CoaItemID);
                                entity.LocationID = new long?();
                                entity.CalculationType = "PH";
                                entity.CalculationID = cellValue.MasterID;
                                entity.Row = cellValue.Sequence;
                                entity.Lines = line.ToString();
                                entity.ModifiedByUserID = lockInfo.UserID;
                                entity.ModifiedWorkstation = lockInfo.Station;
                                entity.ModifiedWorkstationIP = lockInfo.StationIP;
                                wMappingsToCreate.Add(entity);
                            }
                        }
                    }
                    else
                    {
                        foreach (XmlDataGridMultiplePaste cellValue in cellValues.Where(i => !string.IsNullOrEmpty(i.AccountingMethod)))
                        {
                            ++sortOrder;
                            CoaItem coaItem = (await db.CoaItem.Where(x => x.Code == cellValue.CoaCode && x.ProvHeaderID == cellValue.MasterID).ToListAsync(lockInfo.CancellationToken)).FirstOrDefault();
                            if (coaItem == null)
                            {
                                coaItem = new CoaItem();
                                CoaItem entity1 = coaItem;
                                AuditableBaseObject entity2 = entity1;
                                IModifiedFieldsBaseObject createdObject = null;
                                entity1.CreatedByUserID = lockInfo.UserID;
                                entity1.CreatedWorkstation = lockInfo.Station;
                                entity1.CreatedWorkstationIP = lockInfo.StationIP;
                                entity1.ModifiedByUserID = lockInfo.UserID;
                                entity1.ModifiedWorkstation = lockInfo.Station;
                                entity1.ModifiedWorkstationIP = lockInfo.StationIP;
                                entity1.CreatedActivityLogID = createdActivityLog == null ? new long?() : new long?((long)createdActivityLog.ActivityLogID);
                                entity1.ProvHeaderID = cellValue.MasterID;
                                entity1.Sequence = new int?(sortOrder - 1);
                                entity1.Code = cellValue.CoaCode;
                                entity1.Name = cellValue.CoaCodeDesc;
                                entity1.CoaCategoryID = CoaCategory.SanitizedId(cellValue.CoaCategoryID);
                                entity1.CoaClassID = CoaClass.SanitizedId(cellValue.CoaClassID);
                                entity1.CoaTypeID = EnumLogic.SanitizedId<CoaType>(cellValue.CoaTypeID);
                                entity1.CoaGroupID = CoaGroup.SanitizedId(cellValue.CoaGroupID);
                                entity1.AccountMappingTypeID = AccountMappingType.SanitizedId(cellValue.AccountMappingTypeID);
                                entity1.CreatedByUserID = 1;
                                entity1.ModifiedByUserID = 1;
                                new AsyncLogic().LogDataCreate(db, coaItem, entity2, createdActivityLogEntries, out createdObject);
                                if (createdObject != null)
                                    entityIdsByActivityIds.Add(coaItem.ActivityLogID, createdObject.MasterObjectID);
                                coaItemsToCreate.Add(coaItem);
                            }
                            if (cellValue.CoaTypeID.Equals(2L))
                            {
                                WorksheetMapping entity = new WorksheetMapping();
                                entity.CreatedByUserID = lockInfo.UserID;
                                entity.CreatedWorkstation = lockInfo.Station;
                                entity.CreatedWorkstationIP = lockInfo.StationIP;
                                entity.CtcItemID = new int?(0);
                                CoaItem coaItem1 = coaItem;
                                entity.CoaID = coaItem1 == null ? new long?() : new long?((long)coaItem1.CoaItemID);
                                entity.LocationID = new long?();
                                entity.CalculationType = "PH";
                                entity.CalculationID = cellValue.MasterID;
                                entity.Row = cellValue.Sequence;
                                entity.ModifiedByUserID = lockInfo.UserID;
                                entity.ModifiedWorkstation = lockInfo.Station;
                                entity.ModifiedWorkstationIP = lockInfo.StationIP;
                                wMappingsToCreate.Add(entity);
                            }
                        }
                    }

                    // The creations are logged before the items are added to the context and
                    // saved, so the log entries are prepared while the items are still unsaved.
                    await new AsyncLogic().LogDataCreates(db, coaItemsToCreate, createdActivityLog, createdActivityLogEntries, entityIdsByActivityIds, false);
                    db.CoaItem.AddRange(coaItemsToCreate);
                    db.WorksheetMapping.AddRange(wMappingsToCreate);
                    // A single save commits the new items and their mappings together.
                    await db.SaveChangesAsync();
                }
            }
            catch (Exception ex)
            {
                logger.TraceLeave("UpdateCellValue(IRenveFenDbContext, List`1, LockInfo)", fields, startTimestamp, Stopwatch.GetTimestamp(), new string[1]
                {
            "$exception"
                }, new object[1] { ex });
                throw;
            }
        }
#endif

        /// <summary>
        /// Removes every PH mapping tied to an item in group CTC_I. Found mappings are also dropped
        /// from wmList, so the caller's list matches the database. It saves only when something was
        /// removed and then returns Refresh, otherwise None. When there is no CTC_I group, nothing
        /// changes.
        /// </summary>
        public static MetaMessage CleanAssessableLossMappings(IRenveFenDbContext db, List<CalculationGroup> calcGroupList, List<CalculationItem> calcItemList, List<ProvCTCItem> ctcItemList, List<WorksheetMapping> wmList)
        {
            LoggerAdapter logger = ProvCTCLogic.zac;
            Tuple<string, string>[] fields = new Tuple<string, string>[1];
            fields[0] = Tuple.Create<string, string>("traceLevel", "1");
            string[] projectionNames = new string[5]
            {
        "db",
        "calcGroupList",
        "calcItemList",
        "ctcItemList",
        "wmList"
            };
            object[] objArray = new object[5] { db, calcGroupList, calcItemList, ctcItemList, wmList };
            long startTimestamp = 0;
            if (logger.ShouldTrace("CleanAssessableLossMappings(IRenveFenDbContext, List`1, List`1, List`1, List`1)", fields, projectionNames, objArray))
            {
                logger.TraceEnter("CleanAssessableLossMappings(IRenveFenDbContext, List`1, List`1, List`1, List`1)", fields, projectionNames, objArray);
                startTimestamp = Stopwatch.GetTimestamp();
            }
            MetaMessage result;
            try
            {
                MetaMessage metaMessage = new MetaMessage() { Message = MetaMessage.Messages.None };
                CalculationGroup assessableLossGroupItem = calcGroupList.FirstOrDefault(x => x.GroupCode == "CTC_I");
                bool changes = false;
                if (assessableLossGroupItem != null)
                {
                    List<ProvCTCItem> assessableLossItems = ctcItemList.Where(d => d.CalculationGroupID == assessableLossGroupItem.CalculationGroupID).ToList();
                    foreach (ProvCTCItem cellItem in assessableLossItems)
                    {
                        ProvCTCLogic.bru cellItemClosure = new ProvCTCLogic.bru();
                        cellItemClosure.cellItem = cellItem;
                        WorksheetMapping assessableLossMappingItem = wmList.FirstOrDefault(new Func<WorksheetMapping, bool>(cellItemClosure.zbx));
                        if (assessableLossMappingItem != null)
                        {
                            // The mapping is re-read from the context so that a tracked instance
                            // is removed. Mappings already gone from the database are skipped.
                            WorksheetMapping worksheetMapping = db.WorksheetMapping.FirstOrDefault(x => x.WorksheetMappingID == assessableLossMappingItem.WorksheetMappingID);

                            if (worksheetMapping != null)
                            {
                                changes = true;
                                db.WorksheetMapping.Remove(worksheetMapping);
                                wmList.Remove(assessableLossMappingItem);
                            }
                        }
                    }
                    if (changes)
                    {
                        db.SaveChanges();
                        metaMessage.Message = MetaMessage.Messages.Refresh;
                    }
                }
                result = metaMessage;
            }
            catch (Exception ex)
            {
                string[] exceptionNames = new string[1] { "$exception" };
                object[] exceptionValues = new object[1] { ex };
                if (logger.ShouldTrace("CleanAssessableLossMappings(IRenveFenDbContext, List`1, List`1, List`1, List`1)", fields, exceptionNames, exceptionValues))
                {
                    logger.TraceLeave("CleanAssessableLossMappings(IRenveFenDbContext, List`1, List`1, List`1, List`1)", fields, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            string[] resultNames = new string[1] { null };
            object[] resultValues = new object[1] { result };
            if (logger.ShouldTrace("CleanAssessableLossMappings(IRenveFenDbContext, List`1, List`1, List`1, List`1)", fields, resultNames, resultValues))
            {
                logger.TraceLeave("CleanAssessableLossMappings(IRenveFenDbContext, List`1, List`1, List`1, List`1)", fields, startTimestamp, Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            return result;
        }

        /// <summary>
        /// Loads the groups, items, CTC items and PH mappings for the header and delegates to the
        /// overload above.
        /// </summary>
        public static MetaMessage CleanAssessableLossMappings(IRenveFenDbContext db, int provHeaderID)
        {
            LoggerAdapter logger = ProvCTCLogic.zac;
            Tuple<string, string>[] fields = new Tuple<string, string>[1];
            fields[0] = Tuple.Create<string, string>("traceLevel", "1");
            string[] projectionNames = new string[2]
            {
        "db",
        "provHeaderID"
            };
            object[] objArray = new object[2] { db, provHeaderID };
            long startTimestamp = 0;
            if (logger.ShouldTrace("CleanAssessableLossMappings(IRenveFenDbContext, Int32)", fields, projectionNames, objArray))
            {
                logger.TraceEnter("CleanAssessableLossMappings(IRenveFenDbContext, Int32)", fields, projectionNames, objArray);
                startTimestamp = Stopwatch.GetTimestamp();
            }
            MetaMessage metaMessage;
            try
            {
                List<CalculationGroup> calcGroupList = FetchHelper.SelectCalculationGroupsProvCTCByHeader(db, provHeaderID);
                List<CalculationItem> calcItemList = FetchHelper.SelectCalculationItemsProvCTCByHeader(db, provHeaderID);
                List<ProvCTCItem> ctcItemList = DatabaseSelector.SelectProvCTCItemsForProvHeader(db, provHeaderID);
                List<WorksheetMapping> wmList = DatabaseSelector.SelectWorksheetMappingsByCalculationTypeAndID(db, "PH", provHeaderID);
                metaMessage = CleanAssessableLossMappings(db, calcGroupList, calcItemList, ctcItemList, wmList);
            }
            catch (Exception ex)
            {
                string[] exceptionNames = new string[1] { "$exception" };
                object[] exceptionValues = new object[1] { ex };
                if (logger.ShouldTrace("CleanAssessableLossMappings(IRenveFenDbContext, Int32)", fields, exceptionNames, exceptionValues))
                {
                    logger.TraceLeave("CleanAssessableLossMappings(IRenveFenDbContext, Int32)", fields, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            string[] resultNames = new string[1] { null };
            object[] resultValues = new object[1] { metaMessage };
            if (logger.ShouldTrace("CleanAssessableLossMappings(IRenveFenDbContext, Int32)", fields, resultNames, resultValues))
            {
                logger.TraceLeave("CleanAssessableLossMappings(IRenveFenDbContext, Int32)", fields, startTimestamp, Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            return metaMessage;
        }
    }
}
