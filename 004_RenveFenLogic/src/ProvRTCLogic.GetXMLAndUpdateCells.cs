/*
 * Serves the RTC screen of a provisional header: it builds the screen's XML and writes pasted cell
 * values, line modes and global values back to the database. The two update methods first take the
 * screen lock, save each change and rerun CalculateProvRTC for the header. Their finally blocks
 * release a once-off lock even when a step throws. Pasting global values saves each changed value,
 * copies it to other periods and queues a calculation job.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Security;
using RenveFen.Logic.Comments;
using RenveFen.Logic.Global;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;

namespace RenveFen.Logic
{
    public static partial class ProvRTCLogic
    {
        /// <summary>
        /// Shared by every method here; calls that open _log.Action run inside a trace scope at
        /// level 1.
        /// </summary>
        private static LoggerAdapter _log = LogManagerAdapter.GetLogger(typeof(ProvRTCLogic));

        public static async Task<string> GetRTCXML(IRenveFenDbContext db, int provHeaderID, PCTCDisplay displayType, LockInfo lockInfo, params string[] roles)
        {
            using (_log.Action(traceLevel: 1))
            {
                var (groupsXML, gridlistXML) = await CreateRTCXML(db, provHeaderID, displayType, lockInfo, roles);

                // The groups part goes first and the grid list second, both under one root named
                // u, and the result is written as a single unformatted string.
                XmlList xmlList = new XmlList("u");

                xmlList.Add(groupsXML);
                xmlList.Add(gridlistXML);

                var XMLString = xmlList.ToXML().ToString(System.Xml.Linq.SaveOptions.DisableFormatting);
                return XMLString;
            }
        }

        public static async Task UpdateCellValue(IRenveFenDbContext db, List<XmlDataGridMultiplePaste> cellValues, LockInfo lockInfo)
        {
            using (_log.Action(traceLevel: 1))
            {
                // The try below is entered only after this succeeds, so a failed lock attempt
                // never reaches the once-off release.
                await AccessLogic.GetLockOrFail(db, lockInfo);

                var rtcItem = new ProvRTCItem();
                try
                {
                    foreach (var cellValue in cellValues)
                    {
                        var calItemID = cellValue.CalculationItemID; //ID to be used to select the ProvRTCItem
                        // The CalculationItemID of each pasted cell selects the tracked item.
                        rtcItem = DatabaseSelector.TrackProvRTCItem(db, calItemID);

                        UpdateRTCCellValuePassthrough(db, rtcItem, cellValue.CellValue, lockInfo);

                       // Each cell is saved on its own, so a failure part way through leaves the
                       // earlier cells stored.
                       await db.SaveChangesAsync();
                    }

                    // Recalculation runs once after the loop, for the header of the last item
                    // processed; the comment check uses that header's tax period.
                    await ProvCalculationLogic.CalculateProvRTC(db, rtcItem.ProvHeaderID, lockInfo);

                    await CommentsLogic.CheckValueChange(db, rtcItem.ProvHeader.ProvTaxPeriodID, "ProvRTC");
                }
                finally
                {
                    // Runs on success and on failure, so a once-off lock is not left behind.
                    if (lockInfo.OnceOff)
                    {
                       await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                    }
                }
            }
        }

        public static async Task UpdateLineMode(IRenveFenDbContext db, int provHeaderID, RenveFen.Data.ProvRTCLineMode lineMode, LockInfo lockInfo)
        {
            using (_log.Action(traceLevel: 1))
            {
                await AccessLogic.GetLockOrFail(db, lockInfo);

                try
                {
                    var provLineMode = DatabaseSelector.TrackProvRTCLineMode(db, lineMode.ID);
                    // A CreatedByUserID of 0 means no stored line mode exists yet, so one is
                    // created from the incoming values. suppressLock is set because the lock is
                    // already held.
                    if (provLineMode.CreatedByUserID == 0)
                        provLineMode = CreateHelper.CreateProvRTCLineMode(db, provHeaderID, lineMode.EstimationTypeID, lineMode.CalculationGroupID, lineMode.CalculationItemID, lineMode.LineMode, lockInfo: lockInfo, suppressLock: true);

                    var pctcGroup = DatabaseSelector.SelectCalculationGroup(db, provLineMode.CalculationGroupID);
                    var pctcItem = DatabaseSelector.SelectCalculationItem(db, provLineMode.CalculationItemID);

                    var rtcItems = DatabaseSelector.SelectProvRTCItemsForProvHeader(db, provHeaderID);

                    var provHeader = await DatabaseSelector.SelectProvHeader(db, provHeaderID);
                    var provTaxPeriod = DatabaseSelector.SelectProvTaxPeriod(db, provHeader.ProvTaxPeriodID);
                    var provTaxYear = DatabaseSelector.SelectProvTaxYear(db, provTaxPeriod.ProvTaxYearID);

                    // Only PH worksheet mappings for this header, narrowed to type PRTC, are
                    // passed on.
                    var mappings = DatabaseSelector.TrackWorksheetMappingsByCalculationTypeAndID(db, "PH", provHeader.ProvHeaderID).FilterByType("PRTC").ToList();

                    UpdateRTCLineModePassthrough(db, provLineMode, lineMode.LineMode, pctcGroup.GroupCode, pctcItem.Sequence, provHeader, provTaxYear, rtcItems, mappings, lockInfo);

                   await db.SaveChangesAsync();

                    await ProvCalculationLogic.CalculateProvRTC(db, provHeaderID, lockInfo);
                }
                finally
                {
                    if (lockInfo.OnceOff)
                    {
                        await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                    }
                }
            }
        }

        public static async Task<bool> PasteMultipleCells(IRenveFenDbContext db, List<XmlDataGridMultiplePaste> cellValues, LockInfo lockInfo)
        {
            // No lock is taken or released here; lockInfo only goes to the period copy and the
            // error log.
            try
            {
                foreach (var cell in cellValues)
                {
                    // The cell's CalculationItemID is used as the ProvRTCGlobalValueID;
                    // SingleOrDefault throws if two rows share it.
                    var provGlobal = db.ProvRTCGlobalValues.SingleOrDefault(i => i.ProvRTCGlobalValueID == cell.CalculationItemID);
                    var provGlobalOld = provGlobal.Clone();

                    var newValue = cell.CellValue.ToNullableDecimal();

                    // This is a nullable decimal comparison: null against null is unchanged and
                    // skipped, while null against 5 is changed.
                    var changed = provGlobal.Value != newValue;

                    if (!changed)
                        continue;

                    provGlobal.Value = newValue;
                    await UpdateRTCGlobalLogic.CopyToMultiplePeriods(db, provGlobal, lockInfo);

                    db.CreateChange(provGlobal, provGlobal.CreatedByUserID, provGlobal.CreateDate, ActionType.Created);

                    await db.SaveChangesAsync();

                    // The continuation runs on the caller's synchronization context and discards
                    // the handler's task, so the await waits for the job to be created, not for
                    // the handler to finish.
                    await CreateHelper.CreateProvCalculationJob(db, provGlobal.ProvRTCGlobalValueID, JobType.ProvRTCGlobalValue).ContinueWith(t =>
                    {
                        var job = t.Result;
                        _ = ProvCalculationLogic.OnProvCalculationJobAdded(job).ConfigureAwait(false);
                    }, TaskScheduler.FromCurrentSynchronizationContext());

                }

                return true;
            }
            catch (Exception ex)
            {
                // The lockInfo and the method name are attached to the logged exception, which is
                // then thrown.
                throw ex.LogDetailedException(new { lockInfo }, nameof(ProvRTCLogic) + "." + System.Reflection.MethodInfo.GetCurrentMethod().Name);
            }
        }
    }
}
