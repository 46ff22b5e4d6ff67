using AutoMapper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;
using RenveFen.Logic.Comments;
using System.IO;
using Newtonsoft.Json;
using RenveFen.Data;
using DevExpress.Spreadsheet.Export.Xlsx;
using Z.EntityFramework.Plus;
using RenveFen.Utilities.Extensions;
using MoreLinq;
using Application = System.Windows.Forms.Application;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Logic
{
    public static partial class RTCLogic
    {
#if OTHER_VERSION // the same field is built from RTCLogic.AddMapping.cs
        private static LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(RTCLogic));
#endif

        public static async Task UpdateCalculationGroup(
            IRenveFenDbContext db,
            List<XmlDataGridMultiplePaste> cellValues,
            LockInfo lockInfo)
        {
            using (log.TraceMethodInfo(("traceLevel", "1")))
            {
                await AccessLogic.GetLockOrFail(db, lockInfo);

                try
                {
                    foreach (var cell in cellValues)
                    {
                        // Every cell looks up the RTC calculation type and both periods' headers
                        // again. A multi-cell paste across different tax periods is therefore
                        // handled per cell.
                        var calculationType = DatabaseSelector.SelectCalculationTypeByCode(db, "RTC");

                        var calcGroup = DatabaseSelector.TrackCalculationGroup(db, (int)cell.GroupCalculationID);

                        var taxPeriod = await DatabaseSelector.SelectTaxPeriod(db, cell.TaxPeriodID);
                        var rtcHeader = DatabaseSelector.SelectRTCHeaderByTaxPeriod(db, cell.TaxPeriodID);

                        var calcItems = FetchHelper.SelectCalculationItemsRTCByHeader(db, rtcHeader.RTCHeaderID);

                        // We need to fetch previous - we can't get from the list of documents because the documents may have been copied over.
                        var taxPeriodPrevious = FetchHelper.SelectTaxPeriodPreviousByTaxPeriod(db, taxPeriod);
                        var rtcHeaderPrevious = DatabaseSelector.SelectRTCHeaderByTaxPeriod(db, taxPeriodPrevious.TaxPeriodID);

                        // Looks up by the current cell's group ID in the prior period's groups.
                        // This relies on a carried-over group keeping its ID.
                        var calcGroupPrevious = FetchHelper.SelectCalculationGroupsRTCByHeader(db, rtcHeaderPrevious.RTCHeaderID).FilterItem((int)cell.GroupCalculationID);

                        int calcGroupIdAssigned = (int)cell.GroupCalculationID;

                        // A nonzero CreatedByUserID on the prior period's group with the same ID
                        // marks it as carried over. Renaming it in place would also change the
                        // prior period's label, so a new group is created and this period's rows
                        // move to it before the rename.
                        if (calcGroupPrevious.CreatedByUserID != 0)
                        {
                            // CalculationLogic.SplitGroupFromPrevious clears CreatedByUserID on the
                            // tracked group through the change log, so the clear is recorded for
                            // this transaction. The new group takes the old group's values (its
                            // template, code and text, which the model requires) and is written with
                            // CreatedByUserID 0 (the SystemID 48 of the other version has no column in
                            // the model), so a later paste onto it skips this branch. Every row still
                            // pointing at the old group ID (items, the RTC items moved here, comments,
                            // documents and review comments) is moved to the new group, so they stay
                            // together under one group, and all is saved.
                            calcGroup = await CalculationLogic.SplitGroupFromPrevious(db, calcGroup, cell.GroupCalculationID, calcItems, cell.TaxPeriodID, calculationType.CalculationTypeID, lockInfo, groupId =>
                            {
                                foreach (var item in DatabaseSelector.TrackRTCItems(db, rtcHeader.RTCHeaderID))
                                {
                                    if (item.CalculationGroupID == cell.GroupCalculationID)
                                        LogLogic.LogChange(db.TransactionID, item.RTCItemID, lockInfo.UserID, item,
                                            (i) => { i.CalculationGroupID = groupId; });
                                }
                            });

                            // From here calcGroup is the new group, so the rename below applies to
                            // it and not to the carried-over one.
                            calcGroupIdAssigned = calcGroup.CalculationGroupID;
                        }

                        LogLogic.LogChange(db.TransactionID, calcGroup.CalculationGroupID, lockInfo.UserID, calcGroup, (s) => { s.DisplayText = cell.CellDisplaytext; });
                        // Saved per cell, so on a failure later in the loop the cells already
                        // handled stay renamed.
                        await db.SaveChangesAsync();

                        // When no replacement was made, the old and new group IDs passed here are
                        // equal.
                        CommentsLogic.RenameCommentItemGroup(db, cell.TaxPeriodID, (int)cell.GroupCalculationID, calcGroupIdAssigned, cell.CellDisplaytext);
                    }
                }
                finally
                {
                    if (lockInfo.OnceOff)
                    {
                        // Remove lockInfo as this is once off
                        await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                    }
                }
            }
        }

#if NOT_YET_COMPILING // AuditLogic, NonCopyLockLogic and Globalization.ValidationConstants (another program's audit, lock and message layers) exist nowhere; no client route calls it
        /// <summary>
        /// Runs before the paste to warn about carried-over groups. It returns both warning
        /// messages once, however many cells match, and returns an empty list when none do.
        /// </summary>
        public static async Task<List<string>> CalculationGroupPasteCheck(
           IRenveFenDbContext db,
           List<XmlDataGridMultiplePaste> cellValues,
           LockInfo lockInfo)
        {
            using (log.TraceMethodInfo(("traceLevel", "1")))
            {
                try
                {
                    List<string> errMsgList = new List<string>();
                    bool isSystemCreated = false;

                    await AccessLogic.GetLockOrFail(db, lockInfo);

                    string[] checkCopiedCalcGroup =
                        {
                            Globalization.ValidationConstants.ERROR_CALCGROUPSAVEFAIL1,
                            Globalization.ValidationConstants.ERROR_CALCGROUPSAVEFAIL2
                        };

                    foreach (var cell in cellValues)
                    {
                        var taxPeriod = await DatabaseSelector.SelectTaxPeriod(db, cell.TaxPeriodID);
                        var rtcHeader = DatabaseSelector.SelectRTCHeaderByTaxPeriod(db, cell.TaxPeriodID);

                        // We need to fetch previous - we can't get from the list of documents because the documents may have been copied over.
                        var taxPeriodPrevious = FetchHelper.SelectTaxPeriodPreviousByTaxPeriod(db, taxPeriod);
                        var rtcHeaderPrevious = DatabaseSelector.SelectRTCHeaderByTaxPeriod(db, taxPeriodPrevious.TaxPeriodID);

                        var calcGroupPrevious = FetchHelper.SelectCalculationGroupsRTCByHeader(db, rtcHeaderPrevious.RTCHeaderID).FilterItem((int)cell.GroupCalculationID);

                        if (calcGroupPrevious.CreatedByUserID != 0)
                        {
                            // The flag keeps the two messages from being added again for each
                            // further carried-over cell.
                            if (!isSystemCreated)
                            {
                                isSystemCreated = true;
                                errMsgList.AddRange(checkCopiedCalcGroup);
                            }
                        }
                    }

                    // Only the first cell's tax period is recorded. An empty cellValues throws
                    // here, is caught below and yields null.
                    string strAuditMessage = $"Calculation Copy Paste check, taxperiod:{cellValues[0].TaxPeriodID}, errMsgList.Count = {errMsgList.Count}";
                    AuditLogic.AddUserAudit(strAuditMessage, lockInfo.UserID);

                    return errMsgList;
                }
                catch (Exception ex)
                {
                    log.Error($"[{nameof(CalculationGroupPasteCheck)}] $exception", ex);

                    return null;
                }
                finally
                {
                    // This uses NonCopyLockLogic, while UpdateCalculationGroup releases its lock
                    // through LockLogic.
                    if (lockInfo.OnceOff)
                    {
                        // Remove lockInfo as this is once off
                        await NonCopyLockLogic.RemoveScreenLock(db, lockInfo);
                    }
                }
            }
        }
#endif
    }
}
