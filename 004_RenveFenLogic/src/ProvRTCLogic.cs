using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities;

using ProvRTCLineMode = RenveFen.Framework.Model.Entities.ProvRTCLineMode;
using ProvHeader = RenveFen.Framework.Model.Entities.ProvHeader;
using ProvRTCGlobalValue = RenveFen.Framework.Model.Entities.ProvRTCGlobalValue;
using ProvTaxYear = RenveFen.Framework.Model.Entities.ProvTaxYear;
using WorksheetMapping = RenveFen.Framework.Model.Entities.WorksheetMapping;

namespace RenveFen.Logic
{
    public static partial class ProvRTCLogic
    {
#if OTHER_VERSION // the copy chosen is ProvRTCLogic.TransitionalCreditUpdates.cs (listed out: waits on ProvCalculationLogic.CalculateProvRTC); this one runs through DatabaseUtils.PerformOperationAsync, which exists nowhere
        /// <summary>
        /// Every pasted cell targets the one active global value row. Changes are saved once, only
        /// after every cell has passed.
        /// </summary>
        public static async Task<bool> UpdateTransitionalCreditRefined(IRenveFenDbContext db, List<XmlDataGridMultiplePaste> cellValues, LockInfo lockInfo)
        {
            return await DatabaseUtils.PerformOperationAsync(db, async () =>
            {
                ProvRTCGlobalValue provRTCGlobalValue = await DatabaseSelector.GetActiveProvRTCGlobalValueAsync(db);

                foreach (XmlDataGridMultiplePaste cellValue in cellValues)
                {
                    // A null cell value is taken as "0". Non-numeric text throws FormatException.
                    // decimal.Parse uses the current culture, so the decimal separator depends on
                    // the thread culture.
                    if (!UpdateTransitionalCreditRefinedPassthrough(db, provRTCGlobalValue, decimal.Parse(cellValue.Value ?? "0"), lockInfo))
                        return false;
                }

                db.SaveChanges();

                return true;
            });
        }
#endif

        private static bool UpdateTransitionalCreditRefinedPassthrough(IRenveFenDbContext db, ProvRTCGlobalValue provRTCGlobalValue, decimal newValue, LockInfo lockInfo)
        {
            // CreatedByUserID of zero is treated as "no active global value row". The whole paste
            // is then aborted with false before SaveChanges, so none of the earlier cells in the
            // batch are saved.
            if (provRTCGlobalValue.CreatedByUserID == 0)
            {
                return false;
            }

            // Unchanged values are skipped, so no audit entry is written for them.
            if (newValue == provRTCGlobalValue.TransitionalCreditRefined)
            {
                return true;
            }

            // LogChange applies the setter and records the before and after values under this
            // transaction. Every cell in the paste writes to the same single field, so after
            // SaveChanges the last cell's value is the one kept.
            LogLogic.LogChange(db.TransactionID, provRTCGlobalValue.ProvRTCGlobalValueID, lockInfo.UserID, provRTCGlobalValue, s =>
            {
                s.TransitionalCreditRefined = newValue;
            });

            return true;
        }

#if OTHER_VERSION // the copy chosen is ProvRTCLogic.TransitionalCreditUpdates.cs (listed out: waits on ProvCalculationLogic.CalculateProvRTC); this one runs through DatabaseUtils.PerformOperationAsync, which exists nowhere
        public static async Task<bool> UpdateTransitionalCreditUnrefined(IRenveFenDbContext db, List<XmlDataGridMultiplePaste> cellValues, LockInfo lockInfo)
        {
            return await DatabaseUtils.PerformOperationAsync(db, async () =>
            {
                ProvRTCGlobalValue provRTCGlobalValue = await DatabaseSelector.GetActiveProvRTCGlobalValueAsync(db);

                foreach (XmlDataGridMultiplePaste cellValue in cellValues)
                {
                    if (!UpdateTransitionalCreditUnrefinedPassthrough(db, provRTCGlobalValue, decimal.Parse(cellValue.Value ?? "0"), lockInfo))
                        return false;
                }

                db.SaveChanges();

                return true;
            });
        }
#endif

        private static bool UpdateTransitionalCreditUnrefinedPassthrough(IRenveFenDbContext db, ProvRTCGlobalValue provRTCGlobalValue, decimal newValue, LockInfo lockInfo)
        {
            // Same guard as the refined variant: a global value row with no creator aborts the
            // batch without saving.
            if (provRTCGlobalValue.CreatedByUserID == 0)
            {
                return false;
            }

            if (newValue == provRTCGlobalValue.TransitionalCreditUnrefined)
            {
                return true;
            }

            LogLogic.LogChange(db.TransactionID, provRTCGlobalValue.ProvRTCGlobalValueID, lockInfo.UserID, provRTCGlobalValue, s =>
            {
                s.TransitionalCreditUnrefined = newValue;
            });

            return true;
        }

#if NOT_YET_COMPILING // written for another model: ProvRTCItem.PriorValue, PriorValue1, ManualInput and Yearly exist nowhere (ProvRTCLineMode.Mode stands as LineMode and ProvRTCItem.Value as CalculationValue in the model)
        internal static void UpdateRTCLineModePassthrough(IRenveFenDbContext db, ProvRTCLineMode provRTCLineMode,
            string lineMode, string calcGroupCode, int calcItemSequence, ProvHeader provHeader,
            ProvTaxYear provTaxYear, List<ProvRTCItem> provRTCItems, List<WorksheetMapping> worksheetMappings,
            LockInfo lockInfo)
        {
            // The mode change is logged before the items are touched, so the audit trail shows the
            // mode switch ahead of the value resets it causes.
            LogLogic.LogChange(db.TransactionID, provRTCLineMode.ProvRTCLineModeID, lockInfo.UserID, provRTCLineMode, s =>
            {
                s.Mode = lineMode;
            });

            List<ProvRTCItem> estimationFilteredProvRTCItems = EnumerableFilter.FilterItemsByEstimationType(provRTCItems,
                provRTCLineMode.ProvEstimationTypeID);

            // The names say days, but MonthDiff returns the span between the dates as MiscUtils
            // measures it. ratio is computed but never read below, and daysYtd of zero gives a
            // ratio of zero.
            int daysInYear = MiscUtils.MonthDiff(provTaxYear.StartDate, provTaxYear.EndDate);
            int daysYtd = MiscUtils.MonthDiff(provTaxYear.StartDate, provHeader.TaxPeriodEndDate.Value);
            int pastDaysYear = daysInYear - daysYtd;
            decimal ratio = daysYtd == 0 ? 0m : (decimal)(pastDaysYear * 1.0 / daysYtd);

            // A null CalculationItemID means the mode applies to the whole group row. Otherwise it
            // applies only to the matching item row within the group.
            if (provRTCLineMode.CalculationItemID == null)
            {
                var filteredProvRTCItems = EnumerableFilter.FilterGroupLevelRow(estimationFilteredProvRTCItems,
                    provRTCLineMode.CalculationGroupID);

                // Modes other than C, M and P change only the mode itself. Item values and
                // worksheet mappings are left as they are.
                switch (lineMode)
                {
                    case "C":
                        foreach (ProvRTCItem filteredProvRTCItem in filteredProvRTCItems)
                        {
                            // Only the first item of group RTC_K is skipped when reverting to
                            // calculated values; it keeps its current Value. Its worksheet mapping
                            // is still removed by the loop below.
                            if (calcGroupCode != "RTC_K" || calcItemSequence != 1)
                            {
                                ProvRTCItem trackedProvRTCItem = DatabaseSelector.TrackProvRTCItem(db, filteredProvRTCItem.ProvRTCItemID);
                                LogLogic.LogChange(db.TransactionID, trackedProvRTCItem.ProvRTCItemID, lockInfo.UserID, trackedProvRTCItem, s =>
                                {
                                    // Mode C restores PriorValue, while modes M and P restore
                                    // PriorValue1. ManualInput is re-derived from the sign of
                                    // Yearly, so a negative Yearly leaves the row flagged as
                                    // manual.
                                    s.Value = s.PriorValue;
                                    s.ManualInput = s.Yearly < 0;
                                });
                            }
                        }
                        foreach (ProvRTCItem filteredProvRTCItem in filteredProvRTCItems)
                        {
                            // FilterDetail appears to return a placeholder rather than null when
                            // nothing matches. CreatedByUserID of zero marks that placeholder, so
                            // only mappings that actually exist are removed.
                            WorksheetMapping wsMapping = EnumerableFilter.FilterDetail(worksheetMappings, "PRTC", string.Empty, filteredProvRTCItem.ProvRTCItemID);
                            if (wsMapping.CreatedByUserID != 0)
                            {
                                // The mapping is re-fetched as a tracked entity, because Remove
                                // needs one attached to this context. The element from the list
                                // passed in is not used for that.
                                WorksheetMapping trackedWsMapping = DatabaseSelector.TrackWorksheetMapping(db, wsMapping.WorksheetMappingID);
                                db.WorksheetMapping.Remove(trackedWsMapping);
                                LogLogic.LogDelete(db.TransactionID, trackedWsMapping, lockInfo.UserID);
                            }
                        }
                        break;
                    case "M":
                    case "P":
                        foreach (ProvRTCItem filteredProvRTCItem in filteredProvRTCItems)
                        {
                            ProvRTCItem trackedProvRTCItem = DatabaseSelector.TrackProvRTCItem(db, filteredProvRTCItem.ProvRTCItemID);
                            LogLogic.LogChange(db.TransactionID, trackedProvRTCItem.ProvRTCItemID, lockInfo.UserID, trackedProvRTCItem, s =>
                            {
                                s.Value = s.PriorValue1;
                                s.ManualInput = s.Yearly < 0;
                            });
                        }
                        foreach (ProvRTCItem filteredProvRTCItem in filteredProvRTCItems)
                        {
                            WorksheetMapping wsMapping = EnumerableFilter.FilterDetail(worksheetMappings, "PRTC", string.Empty, filteredProvRTCItem.ProvRTCItemID);
                            if (wsMapping.CreatedByUserID != 0)
                            {
                                WorksheetMapping trackedWsMapping = DatabaseSelector.TrackWorksheetMapping(db, wsMapping.WorksheetMappingID);
                                db.WorksheetMapping.Remove(trackedWsMapping);
                                LogLogic.LogDelete(db.TransactionID, trackedWsMapping, lockInfo.UserID);
                            }
                        }
                        break;
                }
            }
            else
            {
                var filteredProvRTCItems = EnumerableFilter.FilterItemLevelRow(estimationFilteredProvRTCItems,
                    provRTCLineMode.CalculationGroupID, provRTCLineMode.CalculationItemID);

                switch (lineMode)
                {
                    case "C":
                        foreach (ProvRTCItem filteredProvRTCItem in filteredProvRTCItems)
                        {
                            if (calcGroupCode != "RTC_K" || calcItemSequence != 1)
                            {
                                ProvRTCItem trackedProvRTCItem = DatabaseSelector.TrackProvRTCItem(db, filteredProvRTCItem.ProvRTCItemID);
                                LogLogic.LogChange(db.TransactionID, trackedProvRTCItem.ProvRTCItemID, lockInfo.UserID, trackedProvRTCItem, s =>
                                {
                                    s.Value = s.PriorValue;
                                    s.ManualInput = s.Yearly < 0;
                                });
                            }
                        }
                        foreach (ProvRTCItem filteredProvRTCItem in filteredProvRTCItems)
                        {
                            WorksheetMapping wsMapping = EnumerableFilter.FilterDetail(worksheetMappings, "PRTC", string.Empty, filteredProvRTCItem.ProvRTCItemID);
                            if (wsMapping.CreatedByUserID != 0)
                            {
                                WorksheetMapping trackedWsMapping = DatabaseSelector.TrackWorksheetMapping(db, wsMapping.WorksheetMappingID);
                                db.WorksheetMapping.Remove(trackedWsMapping);
                                LogLogic.LogDelete(db.TransactionID, trackedWsMapping, lockInfo.UserID);
                            }
                        }
                        break;
                    case "M":
                    case "P":
                        foreach (ProvRTCItem filteredProvRTCItem in filteredProvRTCItems)
                        {
                            ProvRTCItem trackedProvRTCItem = DatabaseSelector.TrackProvRTCItem(db, filteredProvRTCItem.ProvRTCItemID);
                            LogLogic.LogChange(db.TransactionID, trackedProvRTCItem.ProvRTCItemID, lockInfo.UserID, trackedProvRTCItem, s =>
                            {
                                s.Value = s.PriorValue1;
                                s.ManualInput = s.Yearly < 0;
                            });
                        }
                        foreach (ProvRTCItem filteredProvRTCItem in filteredProvRTCItems)
                        {
                            WorksheetMapping wsMapping = EnumerableFilter.FilterDetail(worksheetMappings, "PRTC", string.Empty, filteredProvRTCItem.ProvRTCItemID);
                            if (wsMapping.CreatedByUserID != 0)
                            {
                                WorksheetMapping trackedWsMapping = DatabaseSelector.TrackWorksheetMapping(db, wsMapping.WorksheetMappingID);
                                db.WorksheetMapping.Remove(trackedWsMapping);
                                LogLogic.LogDelete(db.TransactionID, trackedWsMapping, lockInfo.UserID);
                            }
                        }
                        break;
                }
            }
        }
#endif

#if OTHER_VERSION // the copy chosen is ProvRTCLogic.GetXMLAndUpdateCells.cs (listed out: its GetRTCXML waits on a CreateRTCXML returning the group and grid lists, built nowhere; its UpdateCellValue/UpdateLineMode on ProvCalculationLogic.CalculateProvRTC, whose fitting copy ProvCalculationLogic.CalculateProvRTC.cs waits on CalculateProvisional, and UpdateLineMode also on UpdateRTCLineModePassthrough here)
        /// <summary>
        /// lineMode carries the mode and group code as sent by the caller. The line-mode entity
        /// itself is re-fetched as tracked, so that LogChange edits an attached instance.
        /// </summary>
        public static async Task UpdateLineMode(IRenveFenDbContext db, int provHeaderID, RenveFen.Data.ProvRTCLineMode lineMode, LockInfo lockInfo)
        {
            await DatabaseUtils.PerformOperationAsync(db, async () =>
            {
                ProvHeader provHeader = await DatabaseSelector.GetProvHeaderAsync(db, provHeaderID);
                ProvTaxYear provTaxYear = await DatabaseSelector.GetProvTaxYearAsync(db, provHeader.ProvTaxYearID);
                List<ProvRTCItem> provRTCItems = await DatabaseSelector.GetProvRTCItemsAsync(db, provHeaderID);

                List<WorksheetMapping> worksheetMappings = await DatabaseSelector.GetProvWorksheetMappingsAsync(db, provHeaderID);

                ProvRTCLineMode provRTCLineMode = DatabaseSelector.TrackProvRTCLineMode(db, lineMode.ProvRTCLineModeID);

                UpdateRTCLineModePassthrough(db, provRTCLineMode, lineMode.Mode, lineMode.CalculationGroupCode,
                    lineMode.CalculationItemSequence, provHeader, provTaxYear, provRTCItems, worksheetMappings, lockInfo);

                // All value resets and mapping deletions from the passthrough are saved together
                // here.
                db.SaveChanges();

                return true;
            });
        }
#endif

        internal static void UpdateRTCCellValuePassthrough(IRenveFenDbContext db, ProvRTCItem provRTCItem, decimal value,
            LockInfo lockInfo)
        {
            LogLogic.LogChange(db.TransactionID, provRTCItem.ProvRTCItemID, lockInfo.UserID, provRTCItem, s =>
            {
                s.CalculationValue = value;
            });
        }

#if OTHER_VERSION // the copy chosen is ProvRTCLogic.GetXMLAndUpdateCells.cs (listed out: its GetRTCXML waits on a CreateRTCXML returning the group and grid lists, built nowhere; its UpdateCellValue/UpdateLineMode on ProvCalculationLogic.CalculateProvRTC, whose fitting copy ProvCalculationLogic.CalculateProvRTC.cs waits on CalculateProvisional, and UpdateLineMode also on UpdateRTCLineModePassthrough here)
        public static async Task UpdateCellValue(IRenveFenDbContext db, List<XmlDataGridMultiplePaste> cellValues, LockInfo lockInfo)
        {
            await DatabaseUtils.PerformOperationAsync(db, async () =>
            {
                foreach (XmlDataGridMultiplePaste cellValue in cellValues)
                {
                    // RowId and Value must both parse. A null Value throws here, unlike the
                    // transitional-credit paste, which treats null as zero.
                    ProvRTCItem provRTCItem = await DatabaseSelector.GetProvRTCItemAsync(db, int.Parse(cellValue.RowId));

                    UpdateRTCCellValuePassthrough(db, provRTCItem, decimal.Parse(cellValue.Value), lockInfo);

                    // move contents of worksheet mapping detailID when the row itemCode changes
                    if (await db.WorksheetMapping.AnyAsyncLinq(w => w.ProvHeaderID == provRTCItem.ProvHeaderID &&
                        w.FormCode == "PRTC" && w.Status == "PPBS" &&
                        w.DetailID == provRTCItem.ProvRTCItemID))
                    {
                        WorksheetMapping wsMapping = await DatabaseSelector.GetWorksheetMappingAsync(db,
                            provRTCItem.ProvHeaderID, "PRTC", string.Empty, provRTCItem.ProvRTCItemID);
                        // The mapping's DetailID equals this row's ID, so existingProvRTCItem is
                        // the same row again. Its ExpandCollapse state chooses the form of the new
                        // RowPath.
                        var existingProvRTCItem = await DatabaseSelector.GetProvRTCItemAsync(db, wsMapping.DetailID);
                        // The row is looked up again by header, item code and estimation type. A
                        // null result means no row matches, and the mapping is then dropped.
                        ProvRTCItem provRTCItem1 = await DatabaseSelector.GetRTCItemAsync(db,
                            provRTCItem.ProvHeaderID, provRTCItem.ItemCode, provRTCItem.EstimationTypeID);
                        if (provRTCItem1 == null) // remove wsmapping if row is no longer present
                        {
                            db.WorksheetMapping.Remove(wsMapping);
                            LogLogic.LogDelete(db.TransactionID, wsMapping, lockInfo.UserID);
                        }
                        else // change which row the wsmapping is attached to
                        {
                            LogLogic.LogChange(db.TransactionID, wsMapping.WorksheetMappingID, lockInfo.UserID, wsMapping, s =>
                            {
                                s.DetailID = provRTCItem1.ProvRTCItemID;
                                switch (existingProvRTCItem.ExpandCollapse)
                                {
                                    case "[-]":
                                        s.RowPath = provRTCItem1.ItemCode; break;
                                    case "[+]":
                                        s.RowPath = provRTCItem1.ItemCode + "(Collapsed)"; break;
                                    default:
                                        // Rows that are neither expanded nor collapsed use the
                                        // item code twice, separated by a comma, as their path.
                                        // For example, code RTC_B gives "RTC_B,RTC_B".
                                        s.RowPath = provRTCItem1.ItemCode + "," + provRTCItem1.ItemCode; break;
                                }
                                // DateTime.Now is read separately for each field, so the two
                                // timestamps may differ slightly.
                                s.UpdateDate = DateTime.Now;
                                s.UpdateDatetime = DateTime.Now;
                                s.UpdatedByUserID = lockInfo.UserID;
                                s.UpdateUser = lockInfo.UserID.ToString();
                            });
                        }
                    }
                }

                db.SaveChanges();

                return true;
            });
        }
#endif

#if NOT_YET_COMPILING // another program (its own grid layer and model): DatabaseUtils, GridLogic, PCTCConstants, RenveFenUtils, EntityExtensions, ProvFedAmend, ProvStateAllocProv, ProvProvince, ProvRTCRate, ProvHeaderLock, ProvHeader.Corporation/TY/UpLockIND, ProvRTCItem.ItemCode/ItemLabel/RowOrder/ReasonComment/Footnote..., GridResult.RTCXml/RTCResult/AmendNumber and six DatabaseSelector.Get*Async exist nowhere (about 40 names); ProvRTCLogic.GetXMLAndUpdateCells.cs's GetRTCXML wants a CreateRTCXML returning the group list and the grid, which no piece holds
        internal static async Task<GridResult> CreateRTCXML(IRenveFenDbContext db, int provHeaderID,
            PCTCDisplay displayType, LockInfo lockInfo, string[] roles)
        {
            return await DatabaseUtils.PerformOperationAsync(db, async () =>
            {
                GridResult rc = new GridResult();

                ProvHeader provHeader = await DatabaseSelector.GetProvHeaderAsync(db, provHeaderID);
                ProvTaxYear provTaxYear = await DatabaseSelector.GetProvTaxYearAsync(db, provHeader.ProvTaxYearID);
                ProvFedAmend latestFedAmend = await DatabaseSelector.GetLatestProvFedAmendAsync(db, provHeaderID);

                rc.LatestFedAmendID = latestFedAmend?.ProvFedAmendID;
                // The amendment label gets a trailing apostrophe unless the latest amendment's
                // status is final. With no amendment at all the label is "AMEND '".
                if (roles.Contains("FedAmendTeam"))
                    rc.AmendNumber = "AMEND " + latestFedAmend?.AmendmentNo + (latestFedAmend != null && string.Equals(latestFedAmend.Status, PctcConstants.PctcFedAmendStatus.Final) ? string.Empty : "'");

                if (displayType == PCTCDisplay.PCTCActual)
                    rc.DebugInfoEntity = await GridLogic.GetDebugInfoEntityAsync(db, provHeaderID, lockInfo, roles);

                List<ProvStateAllocProv> provStateAllocProvs = await DatabaseSelector.GetProvStateAllocProvsAsync(db, provHeaderID);

                (List<ProvRTCItem> provRTCItems,
                    List<ProvRTCGlobalValue> provRTCGlobalValues,
                    List<ProvRTCRate> provRTCRates,
                    List<ProvProvince> provProvinces,
                    List<ProvRTCLineMode> provRTCLineModes) = await DatabaseSelector.GetRTCLinesAsync(db, displayType, false, provHeader, provTaxYear);
                await DatabaseSelector.GetProvRTCItemsWithExtraDataAsync(db, displayType, provTaxYear, provHeader, provRTCItems, provProvinces, provRTCRates, provRTCGlobalValues);

                string labelTrimmed = "PCTC - " + EntityExtensions.EstimationTypeFiscalPeriod1(provHeader);
                string label = "PCTC - " + EntityExtensions.EstimationTypeFiscalPeriod(provHeader);
                string financialPeriod = EntityExtensions.EstimationTypeFiscalPeriod(provHeader);

                string lockUserName = null;
                string sourceInfo = null;
                bool? inUseLock = null;

                // With no lockInfo, the lock owner, source info and in-use flag all stay null in
                // the grid XML.
                if (lockInfo != null)
                {
                    ProvHeaderLock provHeaderLock = lockInfo?.ProvHeaderLock;

                    bool canLock = GridLogic.CanLock(lockInfo, roles);

                    if (!canLock)
                    {
                        // provHeaderLock is dereferenced without a null check, both here and
                        // below. A lockInfo without a ProvHeaderLock throws
                        // NullReferenceException.
                        lockUserName = GridLogic.GetLockOwnerName(db, provHeaderLock.UserID);
                    }

                    // "(IN USE)" takes priority over the upload-lock note. The note is shown only
                    // when UpLockIND is exactly "Y".
                    sourceInfo = $"{provHeader.Corporation.BN}-{provHeader.TY} {PCTCConstants.PRTCTitle} {displayType.EnumDescription()}" + (provHeaderLock.InUse ? " (IN USE)" : (string.Equals(provHeader.UpLockIND, "Y") ? " {Locked for Upload}" : ""));
                    // The grid is treated as in use by the caller only when the current lock is
                    // held by this same user.
                    inUseLock = provHeaderLock.InUse && provHeaderLock.UserID == lockInfo.UserID;
                }

                string getRTCXml()
                {
                    // generate a summary-level row for use with the revert dialog
                    ProvRTCGlobalValue provRTCGlobalValue = provRTCGlobalValues.FirstOrDefault();
                    // This is a synthetic row, never saved, with ID 0 and header 0. It is rendered
                    // through the revert display type, so the revert dialog shows one total line.
                    List<ProvRTCItem> revertProvRTCItems = new List<ProvRTCItem> {
                        new ProvRTCItem {
                            ProvRTCItemID = 0,
                            ProvHeaderID = 0,
                            CalculationGroupID = 1,
                            EstimationTypeID = provRTCGlobalValue?.EstimationTypeID ?? 0,
                            RowOrder = 0,
                            ItemCode = "RTC_A",
                            ItemLabel = PCTCConstants.PRTCSummaryLabel,
                            ItemLabelTrimmed = PCTCConstants.PRTCSummaryLabel,
                            PrintRow = 1,
                            Value = provRTCItems
                                .Where(a => RenveFenUtils.Prtc.Summary.ItemCodes.Contains(a.ItemCode))
                                .Sum(a => a.Value),
                            ReasonComment = RenveFenUtils.Prtc.Summary.ItemCodes
                                .Where(i => provRTCItems
                                    .Any(a => string.Equals(a.ItemCode, i) && a.Value != 0))
                                .Join(provRTCItems, i => i, p => p.ItemCode, (_, p) => p.ReasonComment)
                                .Where(c => !string.IsNullOrWhiteSpace(c))
                                .FirstOrDefault(),
                            Footnote = RenveFenUtils.Prtc.Summary.ItemCodes
                                .Where(i => provRTCItems
                                    .Any(a => string.Equals(a.ItemCode, i) && a.Value != 0))
                                .Join(provRTCItems, i => i, p => p.ItemCode, (_, p) => p.Footnote)
                                .Where(c => !string.IsNullOrWhiteSpace(c))
                                .FirstOrDefault(),
                            ExpandCollapse = "",
                            GroupCode = null,
                            ColumnList = "0",  // Revert dialog displays column selection
                        }
                    };

                    var xmlString = GridLogic.GenerateGridXml(labelTrimmed, rc.DebugInfoEntity?.MaxTraceSourceIndex ?? 0, sourceInfo,
                        label, GridLogic.GetGlobalValues(db, displayType, provHeader, provTaxYear),
                        inUseLock, lockUserName,
                        GetDataGridData(db, provHeader, provTaxYear, provStateAllocProvs, provRTCItems, provProvinces, provRTCRates, provRTCGlobalValues,
                            provRTCLineModes, displayType, roles),
                        GetDataGridData(db, provHeader, provTaxYear, provStateAllocProvs, revertProvRTCItems, provProvinces, provRTCRates, provRTCGlobalValues,
                            provRTCLineModes, PCTCDisplay.PCTCRevert, roles));

                    return xmlString;
                }

                rc.RTCXml = getRTCXml();
                // "0" tells the caller that the header has no RTC lines. The XML is still built in
                // that case.
                rc.RTCResult = provRTCItems.Count == 0 ? "0" : "1";

                return rc;
            });
        }
#endif

#if OTHER_VERSION // the copy chosen is ProvRTCLogic.GetXMLAndUpdateCells.cs (listed out: its GetRTCXML waits on a CreateRTCXML returning the group and grid lists, built nowhere; its UpdateCellValue/UpdateLineMode on ProvCalculationLogic.CalculateProvRTC, whose fitting copy ProvCalculationLogic.CalculateProvRTC.cs waits on CalculateProvisional, and UpdateLineMode also on UpdateRTCLineModePassthrough here)
        public static async Task<string> GetRTCXML(IRenveFenDbContext db, int provHeaderID, PCTCDisplay displayType,
            LockInfo lockInfo, string[] roles)
        {
            return await DatabaseUtils.PerformOperationAsync(db, async () =>
            {
                var rcResult = await ProvRTCLogic.CreateRTCXML(db, provHeaderID, displayType, lockInfo, roles);

                return rcResult?.RTCXml;
            });
        }
#endif
    }
}
