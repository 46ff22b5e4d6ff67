/*
 * Adds a workbook mapping for a TR year row, and approves a TR year and then answers its open
 * review or approval tasks. Both methods take the lock through AccessLogic.GetLockOrFail before
 * any work. Both release a once-off screen lock in a finally block, so the lock is dropped even
 * when a step throws. Both trace entry and exit, and log any exception before rethrowing it.
 * Approve first saves the new state and approval time, then walks the submitted tasks, sending a
 * message on each and marking it done.
 */
using System.Threading.Tasks;
using RenveFen.Framework.Model;
using RenveFen.Data;
using RenveFen.Framework.Model.Entities;
using System.Linq;
using System.Collections.Generic;
using RenveFen.Logic.Global;
using RenveFen.Utilities;
using RenveFen.Framework.Cache;
using Serilog;
using System;
using System.Data.Entity;
using System.Data.Entity.Validation;
using System.Windows.Forms;
using System.ServiceModel;
using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Calculations;
using RenveFen.Tracer;
using TaskMessage = RenveFen.Data.TaskMessage;
using TaskMessageAttachment = RenveFen.Data.TaskMessageAttachment;

namespace RenveFen.Logic
{
    public static partial class TRCTCLogic
    {
        private static LoggerAdapter Logger = LogManagerAdapter.GetLogger(typeof(TRCTCLogic));

        /// <summary>
        /// Reads the user's rendered TR workbook to get the row's mapping info from the hidden
        /// mapping worksheet, then adds the mapping and updates it through WorkbookLogic.
        /// </summary>
        public static async Task AddMapping(IRenveFenDbContext db, int trYearID, string itemType, long itemID, int row, LockInfo lockInfo)
        {
            Logger.TraceEnter("traceLevel", "1");

            try
            {
                // Taken before the inner try, so a failure to get the lock skips the finally block
                // and never removes a lock that was not taken.
                await AccessLogic.GetLockOrFail(db, lockInfo);
                try
                {
                    var decimals = await GlobalLogic.GetDecimalPlaces(db);
                    var container = await WorkbookCacheHelper.GetRenderedWorkbookByCalculationTypeAndIdAsync(db, "TR", trYearID, lockInfo.UserID);
                    decimal rate = Convert.ToDecimal(WorkbookUtils.GetMappingInfo(WorkbookUtils.GetUsedRows(WorkbookUtils.GetHiddenMappingWorksheet(container.RenderedWorkbook)), row).Item3);
                    Math.Round(rate, decimals);
                    var mappingID = WorkbookLogic.AddMappingPassthrough(db, "TR", trYearID, itemType, itemID, row, lockInfo);
                    // UpdateMapping needs the ID returned by the add call, so these two calls must
                    // run in this order.
                    await WorkbookLogic.UpdateMapping(db, mappingID, lockInfo);
                }
                finally
                {
                    if (lockInfo.OnceOff)
                        await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
            catch (Exception exception)
            {
                Logger.TraceLeave("traceLevel", "1", exception: exception);
                throw;
            }

            Logger.TraceLeave("traceLevel", "1");
        }

        public static async Task Approve(IRenveFenDbContext db, int trYearID, Guid taskHeaderID, TaskMessage msg, List<TaskMessageAttachment> attachments, LockInfo lockInfo)
        {
            Logger.TraceEnter("traceLevel", "1");

            try
            {
                await AccessLogic.GetLockOrFail(db, lockInfo);
                try
                {
                    // Single throws when no TR year has this ID; the exception reaches the outer
                    // catch, which logs it and rethrows.
                    var trYear = db.TRYear.Include(x => x.Company).Single(tryear => tryear.TRYearID == trYearID);

                    var stateList = DatabaseSelector.SelectAllCalculationStates(db);
                    var state = stateList.Where(b => b.CalculationStateID == trYear.CalculationStateID).FirstOrDefault();

                    // Approval goes ahead only when the check against the current state name
                    // returns a positive value; otherwise the method returns without changing
                    // anything.
                    if (LogLogic.CheckState("Approved", state.StateName, true) > 0)
                    {
                        var approvedState = EnumerableFilter.FilterByName(stateList, "Approved");

                        LogLogic.LogChange(db.TransactionID, trYear.TRYearID, lockInfo.UserID, trYear, x =>
                        {
                            x.CalculationStateID = approvedState.CalculationStateID; // the model keeps the state by ID only (no StateName/StateID on TRYear)
                            x.DateApproved = DateTime.Now;
                        });

                        // Saved before any message is sent, so the approval stays stored even if a
                        // later send throws.
                        await db.SaveChangesAsync();
                    }
                    else
                    {
                        // The finally block still runs on this return, but the closing trace call
                        // after the try is not reached.
                        return;
                    }

                    var sender = EnumerableFilter.FilterItem(db.User, lockInfo.UserID);

                    var taskHeaders = DatabaseSelector.SelectTaskHeadersSubmittedForReviewOrApprovalByCalculation(db, trYearID);

                    foreach (var task in taskHeaders)
                    {
                        // Tasks with no sender have nobody to reply to and are skipped.
                        if (!task.SenderID.HasValue)
                            continue;

                        if (msg != null)
                            msg.IsRead = true;

                        if (task.TaskHeaderID != taskHeaderID || msg == null)
                        {
                            // The first message with no ResponseTo is the one the reply answers.
                            var latestMessage = DatabaseSelector.SelectTaskMessagesByTaskHeader(db, task.TaskHeaderID).Where(m => m.ResponseTo == null).FirstOrDefault();
                            var replyMsg = new TaskMessage
                            {
                                RecipientID = task.SenderID.Value,
                                ResponseTo = latestMessage.TaskMessageID,
                                IsRead = true,
                                IsAutoGenerated = true,
                                Subject = $"{task.AssociatedCalculation} - Approved",
                                Text = $"Approved by {sender.FirstName} {sender.LastName}"
                            };

                            await MessageLogic.SendMessage(db, task.TaskHeaderID, replyMsg, null, lockInfo);
                        }
                        else
                        {
                            await MessageLogic.SendMessage(db, task.TaskHeaderID, msg, attachments, lockInfo);
                        }

                        // Each task that reaches this line is marked done after its message is
                        // sent.
                        await MessageLogic.MarkTaskAsDone(db, task.TaskHeaderID, lockInfo);
                    }
                }
                finally
                {
                    if (lockInfo.OnceOff)
                        await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
            catch (Exception exception)
            {
                Logger.TraceLeave("traceLevel", "1", exception: exception);
                throw;
            }

            Logger.TraceLeave("traceLevel", "1");
        }
    }
}
