/*
 * Records an approval or a rejection of a tax return year by adding a message and its attachments
 * to a task thread and changing the year's status flags, and it creates, changes and deletes fixed
 * rebate rows for a calculation item. Approve and Reject follow the same order: load or create the
 * TaskHeader, add a TaskMessage, add one attachment row per input file under the new message's ID,
 * update the TRYear, then save once. The rebate methods and CleanAssessableLossMappings work on
 * calculation rows and worksheet mappings. Every method logs through the shared logger em;
 * Approve, Reject and GetAssessableLossLimitationBreakdown wrap failures in AppException, and the
 * others rethrow the original exception.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Xml.Linq;
using DevExpress.Spreadsheet;
using Newtonsoft.Json;
using Serilog;
using RenveFen.Data;
using RenveFen.Data.Extensions;
using RenveFen.Data.Helpers;
using RenveFen.Data.Objects;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;
using TaskMessage = RenveFen.Framework.Model.Entities.TaskMessage;
using TaskMessageAttachment = RenveFen.Framework.Model.Entities.TaskMessageAttachment;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using Workbook = RenveFen.Framework.Model.Entities.Workbook;
using WorksheetMapping = RenveFen.Framework.Model.Entities.WorksheetMapping;

namespace RenveFen.Logic
{
    public static partial class TRCTCLogic
    {
        /// <summary>
        /// Shared by every method in this part of the partial class. Each trace call sits behind
        /// ShouldTrace, so its arguments are only evaluated when tracing is on.
        /// </summary>
        static LoggerAdapter em = LogManagerAdapter.GetLogger(typeof(TRCTCLogic));
        /// <summary>
        /// Reopens a return for further work. The year is unlocked and its rejection flags and
        /// decision dates are cleared, but an earlier rejection is kept in
        /// HasPreviouslyBeenRejected.
        /// </summary>
        public static async Task Approve(IRenveFenDbContext db, int trYearID, Guid taskHeaderID, RenveFen.Data.TaskMessage msg, List<RenveFen.Data.TaskMessageAttachment> attachments, LockInfo lockInfo)
        {
            if (em.ShouldTrace()) em.TraceEnter(db, trYearID, taskHeaderID, msg, attachments, lockInfo);
            try
            {
                // One timestamp is reused for the thread update, the year's DateModified and the
                // task code close date, so all the changes carry the same time.
                var nw = DateTime.Now;

                TaskHeader th;
                // An empty Guid means there is no thread yet, so a new ConfidentialLetter header
                // is created. When an ID is given, FirstAsync throws if no header matches, and
                // that surfaces as an AppException.
                if (!taskHeaderID.IsEmpty())
                {
                    th = await db.TaskHeader.FirstAsync(x => x.TaskHeaderID == taskHeaderID);
                }
                else
                {
                    // Add new TaskHeader
                    th = new TaskHeader()
                    {
                        TaskHeaderID = Guid.NewGuid(),
                        TaskMessage = new List<TaskMessage>(),
                        TRYearID = trYearID,
                        SenderID = lockInfo.UserID,
                        Subject = msg.Subject,
                        Mode = TaskHeaderMode.ConfidentialLetter,
                        CreatedByUserID = lockInfo.UserID,
                        ModifiedByUserID = lockInfo.UserID,
                    };

                    // The new header is only tracked here. It is inserted with everything else by
                    // the single SaveChangesAsync at the end.
                    db.TaskHeader.Add(th);
                }

                // Add new TaskMessage
                var tmId = Guid.NewGuid();
                // The ID is generated before saving so that the attachment rows below can refer to
                // the message directly. ContentText is split on '|', empty pieces are dropped and
                // the rest are joined with newlines, so "A||B|" becomes two lines, "A" and "B".
                // msg.ContentText must not be null or Split throws.
                var tm = new TaskMessage
                {
                    TaskMessageID = tmId,
                    TaskHeaderID = th.TaskHeaderID,
                    Subject = msg.Subject,
                    EmailSubject = msg.Subject,
                    ContentText = string.Join(Environment.NewLine, msg.ContentText.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries).Select(x => $"{x}")),
                    ContentHTML = msg.ContentHTML,
                    ServeBySender = lockInfo.UserID,
                    ServeByTaxPayer = 17268,
                    ServeByPayDex = 98,
                    ServeByContactPerson = lockInfo.UserID,
                    ServeByContactPersonEmail = msg.ServeByContactPersonEmail,
                    AuthenticationRequired = false,
                    CreatedByUserID = lockInfo.UserID,
                    ModifiedByUserID = lockInfo.UserID,
                };
                th.TaskMessage.Add(tm);

                th.DateLastUpdateTask = nw;

                // Add attachment
                foreach (var attachment in attachments)
                {
                    // Only the last path segment is kept for the display name and the file name,
                    // so "C:\docs\letter.pdf" gives "letter.pdf"; the full path stays in FilePath.
                    // An empty attachments list adds no rows.
                    var fileName = Path.GetFileName(attachment.FilePath);

                    var a = new TaskMessageAttachment
                    {
                        TaskMessageID = tmId,
                        AttachedByPayDex = 98,
                        DisplayName = fileName,
                        FileName = fileName,
                        FilePath = attachment.FilePath,
                        FileStorageID = null,
                        CreatedByUserID = lockInfo.UserID,
                        ModifiedByUserID = lockInfo.UserID,
                    };

                    // Each attachment is linked to the message by tmId rather than through a
                    // navigation property.
                    db.TaskMessageAttachment.Add(a);
                }

                // Update TR information
                var t = await db.TRYear.FirstAsync(x => x.TRYearID == trYearID);
                // Approve and Reject both leave the status at CTCInProcess. The two outcomes
                // differ in the flags and dates set below.
                t.TRStatusID = TRStatusEnum.CTCInProcess;
                // Unlocking lets the return be edited again.
                t.IsLocked = false;
                // This line must run before IsRejected is cleared on the next line, or the earlier
                // rejection would be lost. A null or false IsRejected leaves
                // HasPreviouslyBeenRejected as it was.
                if (t.IsRejected == true) t.HasPreviouslyBeenRejected = true;
                t.IsRejected = false;                
                t.IsRejectedRDO = false;                
                // Both decision dates are cleared, so an approval leaves no decision date on the
                // year.
                t.DateApprovedOrRejectedOrCancelled = null;
                t.DateRejected = null;
                t.IsApprovedOrForReconsideration = false;
                t.ModifiedByUserID = lockInfo.UserID;
                t.DateModified = nw;

                // Update TR Task Code for authorized representative of company
                db.TaskCode.Single(x => x.TaskHeader.TRYearID == trYearID && x.Mode == TaskModeType.TrackAuthorityToRepresentFT)
                    .TaskHeader.TaskCompleteOrCancelDate = nw;

                // Before this save, the synchronous Single query on TaskCode throws unless exactly
                // one TrackAuthorityToRepresentFT code exists for the year. Its header is closed
                // with the same timestamp. This one save commits the header, the message, the
                // attachments, the year and the task code change together.
                await db.SaveChangesAsync();
            }
            catch (Exception ex)
            {
                if (em.ShouldTrace()) em.TraceError(ex);
                em.Error("Approve", -1, "", "", ex);
                // The original exception is logged first and then wrapped, so callers only see
                // AppException.
                throw new AppException(ex);
            }
            // Reached only on success, because the catch block always throws.
            if (em.ShouldTrace()) em.TraceLeave();
        }

        /// <summary>
        /// Mirrors Approve with these differences: ContentText is not copied onto the message, no
        /// task code is closed, and the year is locked and marked rejected instead of reopened.
        /// </summary>
        public static async Task Reject(IRenveFenDbContext db, int trYearID, Guid taskHeaderID, RenveFen.Data.TaskMessage msg, List<RenveFen.Data.TaskMessageAttachment> attachments, LockInfo lockInfo)
        {
            if (em.ShouldTrace()) em.TraceEnter(db, trYearID, taskHeaderID, msg, attachments, lockInfo);
            try
            {
                var nw = DateTime.Now;

                TaskHeader th;
                if (!taskHeaderID.IsEmpty())
                {
                    th = await db.TaskHeader.FirstAsync(x => x.TaskHeaderID == taskHeaderID);
                }
                else
                {
                    // Add new TaskHeader
                    th = new TaskHeader()
                    {
                        TaskHeaderID = Guid.NewGuid(),
                        TaskMessage = new List<TaskMessage>(),
                        TRYearID = trYearID,
                        SenderID = lockInfo.UserID,
                        Subject = msg.Subject,
                        Mode = TaskHeaderMode.ConfidentialLetter,
                        CreatedByUserID = lockInfo.UserID,
                        ModifiedByUserID = lockInfo.UserID,
                    };

                    db.TaskHeader.Add(th);
                }

                // Add new TaskMessage
                var tmId = Guid.NewGuid();
                // Only ContentHTML carries the body here. Unlike Approve, no ContentText is built
                // from the '|'-separated text.
                var tm = new TaskMessage
                {
                    TaskMessageID = tmId,
                    TaskHeaderID = th.TaskHeaderID,
                    Subject = msg.Subject,
                    EmailSubject = msg.Subject,
                    ContentHTML = msg.ContentHTML,
                    ServeBySender = lockInfo.UserID,
                    ServeByTaxPayer = 17268,
                    ServeByPayDex = 98,
                    ServeByContactPerson = lockInfo.UserID,
                    ServeByContactPersonEmail = msg.ServeByContactPersonEmail,
                    AuthenticationRequired = false,
                    CreatedByUserID = lockInfo.UserID,
                    ModifiedByUserID = lockInfo.UserID,
                };
                th.TaskMessage.Add(tm);

                th.DateLastUpdateTask = nw;

                // Add attachment
                foreach (var item in attachments)
                {
                    var fileName = Path.GetFileName(item.FilePath);

                    var a = new TaskMessageAttachment
                    {
                        TaskMessageID = tmId,
                        AttachedByPayDex = 98,
                        DisplayName = fileName,
                        FileName = fileName,
                        FilePath = item.FilePath,
                        FileStorageID = null,
                        CreatedByUserID = lockInfo.UserID,
                        ModifiedByUserID = lockInfo.UserID,
                    };

                    db.TaskMessageAttachment.Add(a);
                }

                // Update TR information
                var t = await db.TRYear.FirstAsync(x => x.TRYearID == trYearID);
                // The status is the same as in Approve; only the flags and dates below tell the
                // two outcomes apart.
                t.TRStatusID = TRStatusEnum.CTCInProcess;
                // A rejected return is flagged and locked. The decision and rejection dates are
                // set to the rejection time.
                t.IsRejected = true;
                // Locking blocks further edits until an Approve unlocks the year again.
                t.IsLocked = true;
                t.DateApprovedOrRejectedOrCancelled = nw;
                t.DateRejected = nw;

                t.ModifiedByUserID = lockInfo.UserID;
                t.DateModified = nw;

                // A single save commits the header, the message, the attachments and the year. If
                // it fails, none of them is stored.
                await db.SaveChangesAsync();
            }
            catch (Exception ex)
            {
                if (em.ShouldTrace()) em.TraceError(ex);
                em.Error("Reject", -1, "", "", ex);
                throw new AppException(ex);
            }
            if (em.ShouldTrace()) em.TraceLeave();
        }

        /// <summary>
        /// Builds a fresh workbook with default options and fills it through
        /// LoadAssessableLossLimitationWorkBook. The db, year and lock arguments are only passed to
        /// the trace call.
        /// </summary>
        public static async Task<Workbook> GetAssessableLossLimitationBreakdown(IRenveFenDbContext db, int taxReturnYearId, LockInfo lockInfo)
        {
            if (em.ShouldTrace()) em.TraceEnter(db, taxReturnYearId, lockInfo);
            try
            {
                var wb = new Workbook();
                var o = new WorkbookOptions();
                LoadAssessableLossLimitationWorkBook(wb, o);

                return wb;
            }
            catch (Exception ex)
            {
                if (em.ShouldTrace()) em.TraceError(ex);
                em.Error("GetAssessableLossLimitationBreakdown", -1, "", "", ex);
                throw new AppException(ex);
            }
        }

        /// <summary>
        /// Returns the tax return year that owns a calculation item. FirstAsync throws if no item
        /// has that ID, and the bare throw keeps the original stack trace.
        /// </summary>
        public static async Task<int> GetTaxYearIDFromItemID(IRenveFenDbContext db, int ctcItemID)
        {
            if (em.ShouldTrace()) em.TraceEnter(db, ctcItemID);
            try
            {
                var ci = await db.CalculationItem.FirstAsync(x => x.CalculationItemID == ctcItemID);
                return (int)ci.TRYearID;
            }
            catch (Exception ex)
            {
                if (em.ShouldTrace()) em.TraceError(ex);
                em.Error("GetTaxYearIDFromItemID", -1, "", "", ex);
                throw;
            }
        }

        /// <summary>
        /// Creates one TRFixedRebate row for each residual-formula relation whose PopulatedByID is
        /// the given item. The item must also be a rate A template item of this year; otherwise
        /// nothing matches and no row is added. All relations and items are loaded into memory
        /// first, because the factory receives the full lists. Nothing here looks for existing
        /// rebate rows, so calling this again adds more rows.
        /// </summary>
        public static async Task SetFixedRebate(IRenveFenDbContext db, int trYearID, long calculationItemID, decimal percentage, LockInfo lockInfo)
        {
            if (em.ShouldTrace()) em.TraceEnter(db, trYearID, calculationItemID, percentage, lockInfo);
            try
            {
                var calcRelation = db.CalculationRelation.Where(x => x.CalculationRelationClassificationID == CalculationRelationClassificationEnum.ResidualFormula).ToList();
                var calcItems = db.CalculationItem.FilterTemplate().FilterRate((int)RateEnum.A).Where(x => x.TRYearID == trYearID).ToList();
                var assessableToCompute = calcRelation.Where(x => calcItems.Any(y => y.CalculationItemID == x.PopulatedByID && y.CalculationItemID == calculationItemID)).ToList();
                foreach (var item in assessableToCompute)
                {
                    var trFixedRebate = FixedRebateRateFactory.CreateFixedRebate(calcRelation, calcItems, db, lockInfo, 0, trYearID, item, percentage);

                    db.TRFixedRebate.Add(trFixedRebate);
                    // Each row is saved as soon as it is built, so rows made before a failure stay
                    // stored.
                    db.SaveChanges();
                }

                // The work above is synchronous; this await only gives the async method something
                // to await.
                await Task.CompletedTask;
            }
            catch (Exception ex)
            {
                if (em.ShouldTrace()) em.TraceError(ex);
                em.Error("SetFixedRebate", -1, "", "", ex);
                throw;
            }
            if (em.ShouldTrace()) em.TraceLeave();
        }

        public static async Task UpdateFixedRebatePercentage(IRenveFenDbContext db, int trFixedRebateID, decimal percentage, LockInfo lockInfo)
        {
            if (em.ShouldTrace()) em.TraceEnter(db, trFixedRebateID, percentage, lockInfo);
            try
            {
                // Single throws if no row has this ID, or if more than one does.
                var o = db.TRFixedRebate.Single(x => x.TRFixedRebateID == trFixedRebateID);
                o.Percentage = percentage;
                // The percentage is a whole-number percent, so 12.5 means 12.5%. Math.Round on
                // decimal rounds halves to even: 12.5% of 1,000 gives 125, 12.5% of 1,004 gives
                // 125.5, which becomes 126, and 12.5% of 996 gives 124.5, which becomes 124.
                o.Amount = Math.Round(percentage * o.ComputedAmount / 100);
                o.ModifiedByUserID = lockInfo.UserID;
                o.DateModified = DateTime.Now;

                await db.SaveChangesAsync();
            }
            catch (Exception ex)
            {
                if (em.ShouldTrace()) em.TraceError(ex);
                em.Error("UpdateFixedRebatePercentage", -1, "", "", ex);
                throw;
            }
            if (em.ShouldTrace()) em.TraceLeave();
        }

        public static async Task ClearFixedRebate(IRenveFenDbContext db, int trFixedRebateID, LockInfo lockInfo)
        {
            if (em.ShouldTrace()) em.TraceEnter(db, trFixedRebateID, lockInfo);
            try
            {
                // Single throws when the row is missing, so clearing the same rebate twice fails
                // the second time.
                var o = db.TRFixedRebate.Single(x => x.TRFixedRebateID == trFixedRebateID);
                db.TRFixedRebate.Remove(o);
                await db.SaveChangesAsync();
            }
            catch (Exception ex)
            {
                if (em.ShouldTrace()) em.TraceError(ex);
                em.Error("ClearFixedRebate", -1, "", "", ex);
                throw;
            }
            if (em.ShouldTrace()) em.TraceLeave();
        }

        /// <summary>
        /// Deletes the worksheet mappings that belong to the items of the "CTC_I" group. It returns
        /// Done only if at least one mapping was removed; if the group is absent or nothing
        /// matched, it returns UnableToSave.
        /// </summary>
        internal static MetaMessage CleanAssessableLossMappings(IRenveFenDbContext db, List<CalculationGroup> calcGroupList, List<CalculationItem> calcItemList, List<TRCTCItem> ctcItemList, List<WorksheetMapping> wmList)
        {
            if (em.ShouldTrace()) em.TraceEnter(db, calcGroupList, calcItemList, ctcItemList, wmList);
            try
            {
                var assessableLossGroupItem = calcGroupList.FirstOrDefault(x => x.GroupCode == "CTC_I");
                var retVal = new MetaMessage()
                {
                    Message = MetaMessage.Messages.UnableToSave
                };

                var dirty = false;
                if (assessableLossGroupItem != null)
                {
                    // The ToList snapshot fixes the set of items before the loop starts. Each item
                    // needs its CalculationGroup and CalculationItem loaded for the match below.
                    foreach (var cellItem in ctcItemList.Where(x => x.GroupID == assessableLossGroupItem.GroupID).ToList())
                    {
                        // A mapping matches on group code plus item sequence, and only the first
                        // match is taken.
                        var assessableLossMappingItem = wmList.FirstOrDefault(x => x.CalculationGroupCode == cellItem.CalculationGroup.GroupCode && x.CalculationItemSequence == cellItem.CalculationItem.Sequence);
                        if (assessableLossMappingItem != null)
                        {
                            // The in-memory mapping is checked against the database. A mapping
                            // that no longer exists there is left in wmList and does not set
                            // dirty.
                            var dbAssessableLossMappingItem = db.WorksheetMapping.FirstOrDefault(x => x.WorksheetMappingID == assessableLossMappingItem.WorksheetMappingID);
                            if (dbAssessableLossMappingItem != null)
                            {
                                dirty = true;
                                db.WorksheetMapping.Remove(dbAssessableLossMappingItem);
                                // Removing the mapping from the caller's list keeps that list the
                                // same as the database. It also means that a second item with the
                                // same code and sequence finds the next mapping instead of the one
                                // already deleted.
                                wmList.Remove(assessableLossMappingItem);
                            }
                        }
                    }

                    if (dirty)
                    {
                        // All removals are saved together, and only when something changed.
                        db.SaveChanges();
                        retVal.Message = MetaMessage.Messages.Done;
                    }
                }

                return retVal;
            }
            catch (Exception ex)
            {
                if (em.ShouldTrace()) em.TraceError(ex);
                em.Error("CleanAssessableLossMappings", -1, "", "", ex);
                throw;
            }
        }
    }
}
