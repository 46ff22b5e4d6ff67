using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using System.Web;
using System.Xml.Linq;
using Serilog;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;

namespace RenveFen.Logic
{
    public static partial class RTCLogic
    {
        private static LoggerAdapter Trace => LogManagerAdapter.GetLogger(typeof(RTCLogic));

        public static async Task<string> GetRTCXML(IRenveFenDbContext db, int taxPeriodID, LockInfo lockInfo, params string[] roles)
        {
            using (Trace.TraceMethod(1))
            {
                (var rtcRows, var rtcGrid) = await CreateRTCXML(db, taxPeriodID, lockInfo, roles);
                // The rows element precedes the grid element inside the "u" root.
                var list = new XmlList("u")
                {
                    rtcRows,
                    rtcGrid
                };
                // The XML is returned without indentation or line breaks.
                return list.ToXML().ToString(SaveOptions.DisableFormatting);
            }
        }

#if NOT_YET_COMPILING // another program version: CalcHeader.CalcHeaderID/Period/CalculationType, CalcSaveType exist nowhere; only copy, called by nothing
        public static async Task<bool> IsRTCRebuildRequired(IRenveFenDbContext db, long taxPeriodId)
        {
            using (Trace.TraceMethod(1))
            {
                try
                {
                    // Only the newest RTC calculation header for the period is looked at; its
                    // absence means the view has never been calculated and must be rebuilt.
                    var version = await Task.Run(() => db.CalcHeader.OrderByDescending(x => x.CalcHeaderID).FirstOrDefault(x => x.Period.TaxPeriodID == taxPeriodId && x.CalculationType == CalcSaveType.RTC));
                    return version == null;
                }
                catch (Exception ex)
                {
                    throw Trace.Error(ex);
                }
            }
        }
#endif

        public static async Task DeleteItems(IRenveFenDbContext db, int taxPeriodID, List<long> calculationItemIDs, LockInfo lockInfo)
        {
            using (Trace.TraceMethod(1))
            {
                // The lock is taken before the try, so a failure here propagates directly and the
                // finally does not release a once-off lock.
                await AccessLogic.GetLockOrFail(db, lockInfo);
                ExceptionDispatchInfo capturedException = null;
                try
                {
                    var rtcHeader = db.SelectRTCHeaderByTaxPeriod(taxPeriodID);
                    // The model's RTC items have no WIP flag, so none is held back from removal.
                    var rtcItems = db.TrackRTCItems(rtcHeader.RTCHeaderID).ToList();

                    var matches = db.TrackWorksheetMappingsByCalculationTypeAndID("TP", taxPeriodID).FilterByType("RTC");

                    foreach (var calculationItemID in calculationItemIDs)
                    {
                        var detachedItemID = await _detachCalculationItem(db, rtcHeader.RTCHeaderID, calculationItemID, lockInfo);

                        // Fetch the Calculation Item
                        var calcItem = db.TrackCalculationItem(detachedItemID);

                        // Fetch the Calculation Group
                        var calcGroup = db.SelectCalculationGroup(calcItem.CalculationGroupID);

                        foreach (var rtcItem in rtcItems.Where(rtc => rtc.CalculationItemID == detachedItemID).ToList())
                        {
                            var match = matches.FilterDetail("RTC", string.Empty, rtcItem.RTCItemID);

                            // A mapping is removed only when CreatedByUserID is non-zero;
                            // otherwise only the RTC item itself is deleted.
                            if (match.CreatedByUserID != 0)
                            {
                                db.WorksheetMapping.Remove(match);
                                LogLogic.LogDelete(db.TransactionID, match, lockInfo.UserID);
                            }

                            db.RTCItem.Remove(rtcItem);
                            LogLogic.LogDelete(db.TransactionID, rtcItem, lockInfo.UserID);
                        }

                        // Remove the Calculation Item
                        db.CalculationItem.Remove(calcItem);
                        LogLogic.LogDelete(db.TransactionID, calcItem, lockInfo.UserID);
                        // Changes are saved per calculation item, so the resequencing query below
                        // reads the group without the deleted item. A failure on a later item
                        // leaves earlier deletions saved.
                        await db.SaveChangesAsync();
                        var types = db.SelectCalculationItemsRTCByHeader(rtcHeader.RTCHeaderID).FilterByGroup(calcGroup.CalculationGroupID);

                        // Sequence the remaining Calculation Items
                        db.SequenceCalculationItems(types);

                        // The group is re-read for each calculation item; clearing it keeps one
                        // iteration's group from being used in the next.
                        calcGroup = null;
                    }

                    // Recalculation runs once after all deletions, RTC before the journal.
                    await CalculationLogic.CalculateRTC(db, taxPeriodID, lockInfo);
                    await CalculationLogic.CalculateJournal(db, taxPeriodID, lockInfo);
                }

                catch (Exception e)
                {
                    // The exception is captured rather than rethrown so the once-off lock is
                    // released first; Throw below then rethrows it with its original stack trace.
                    capturedException = ExceptionDispatchInfo.Capture(e);
                }

                finally
                {
                    // Only once-off locks are released here; any other lock stays held by the
                    // caller after the delete.
                    if (lockInfo.OnceOff)
                    {
                        await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                    }
                }

                capturedException?.Throw();
            }
        }

#if NOT_YET_COMPILING // another program version: db.ReleaseHeader, ReleaseSource exist nowhere; only copy, called by nothing
        public static async Task<(bool isValidRelease, string errorMessage)> CheckReleaseForRTCProcess(IRenveFenDbContext db, long taxPeriodId)
        {
            using (Trace.TraceMethod(1))
            {
                try
                {
                    // A period with no auto release at all is rejected before the latest release
                    // is examined.
                    var hasRelease = await Task.Run(() => db.ReleaseHeader.Any(a => a.TaxPeriodID == taxPeriodId && a.ReleaseSource == ReleaseSource.AutoRelease.ToString()));
                    if (!hasRelease)
                        return (false, "No Release Version Found for the Tax Period");

                    var latestReleaseVersion = await Task.Run(() => db.ReleaseHeader.OrderByDescending(o => o.ReleaseHeaderID).FirstOrDefault(x => x.TaxPeriodID == taxPeriodId));
                    // The latest release by ID decides validity; an earlier auto release does not
                    // help when the newest one is manual.
                    if (latestReleaseVersion == null || latestReleaseVersion.ReleaseSource == ReleaseSource.ManualRelease.TrimmedToString())
                    {
                        var errorMessage = "No Release Version Found for tax period";
                        // The message is made specific only when a latest release exists and is
                        // manual.
                        if (latestReleaseVersion?.ReleaseSource == ReleaseSource.ManualRelease.TrimmedToString())
                        {
                            errorMessage = "The latest release is not a system calculated Release. Please revert all changes made to the release or recalculate.";
                        }

                        return (false, errorMessage);
                    }

                    return (true, string.Empty);
                }
                catch (Exception ex)
                {
                    throw Trace.Error(ex);
                }
            }
        }
#endif


    }
}
