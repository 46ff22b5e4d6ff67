using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Tracer.Serilog.Extensions;
using TaskMessage = RenveFen.Data.TaskMessage;
using TaskMessageAttachment = RenveFen.Data.TaskMessageAttachment;
using LockInfo = RenveFen.Data.LockInfo;
using TaskHeader = RenveFen.Framework.Model.Entities.TaskHeader;
using System.Linq.Expressions;
using RenveFen.Logic.Extensions;
using RenveFen.Logic.Global;

namespace RenveFen.Logic
{
    public static partial class ProvHeaderLogic
    {
        /// <summary>
        /// Sets the header to the "Needs Adjustments" state, unless it is already "Approved", and
        /// tells each task sender that it was rejected.
        /// </summary>
        public static async Task Reject(IRenveFenDbContext db, int provHeaderID, Guid taskHeaderID, TaskMessage msg, List<TaskMessageAttachment> attachments, LockInfo lockInfo)
        {
            LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(ProvHeaderLogic));
            // The trace scope gets a one-entry dictionary, "traceLevel" mapped to the string "1",
            // and closes when the using block ends.
            using (log.TraceOnEnterOnLeave(MethodBase.GetCurrentMethod(), new List<Tuple<string, string>> { Tuple.Create("traceLevel", "1") }
                                                                           .ToDictionary(kvp => kvp.Item1, kvp => (object)$"{kvp.Item2}")))
            {
                // This sits outside the try, so if getting the lock fails, the finally block does
                // not run and no screen lock is removed.
                await AccessLogic.GetLockOrFail(db, lockInfo);
                try
                {
                    // Single throws if no header, or more than one, has this ID. The Approved
                    // check runs before any state is changed or saved.
                    if (db.ProvHeader.Include(x => x.CalculationState).Single(ch => ch.ProvHeaderID == provHeaderID).CalculationState.StateName == "Approved")
                        throw new InvalidOperationException("Cannot Reject an Approved calculation.");
                    var provHeader = DatabaseSelector.TrackProvHeader(db, provHeaderID);
                    var calcStates = DatabaseSelector.SelectAllCalculationStates(db);
                    var rejectedState = calcStates.FilterByName("Needs Adjustments");

                    // The new state ID is applied only inside the callback passed to LogChange, on
                    // the tracked header.
                    LogLogic.LogChange(db.TransactionID, provHeader.ProvHeaderID, lockInfo.UserID, provHeader,
                        changed =>
                        {
                            changed.CalculationStateID = rejectedState.CalculationStateID;
                        });

                    // The state change is saved before any message goes out, so it stays saved
                    // even if a later SendMessage call fails.
                    await db.SaveChangesAsync();

                    var user = db.User.FilterItem(lockInfo.UserID);
                    var tasks = DatabaseSelector.SelectTaskHeadersProvSubmittedForReviewByProvHeader(db, provHeaderID);
                    foreach (TaskHeader task in tasks)
                    {
                        // A task with no sender has no one to reply to, so it gets no message at
                        // all.
                        if (task.SenderID == null)
                            continue;

                        if (task.TaskHeaderID == taskHeaderID && msg != null)
                        {
                            await MessageLogic.SendMessage(db, task.TaskHeaderID, msg, attachments, lockInfo);
                            continue;
                        }

                        //  Reply to the initial message in the task.
                        var initialMsg = DatabaseSelector.SelectTaskMessagesByTaskHeader(db, task.TaskHeaderID).Where(m => !m.ResponseTo.HasValue).FirstOrDefault();
                        // The reply goes back to the task's sender and answers the task's first
                        // message. If the task has no message without ResponseTo, the reply
                        // answers none.
                        TaskMessage replyMsg = new TaskMessage
                        {
                            RecipientID = task.SenderID.Value,
                            ResponseTo = initialMsg?.TaskMessageID,
                            IsAutoGenerated = true,
                            Subject = $"{task.AssociatedCalculation} - Needs Adjustments",
                            Text = $"Rejected by {user.FirstName} {user.LastName}",
                        };

                        // Auto replies carry no attachments.
                        await MessageLogic.SendMessage(db, task.TaskHeaderID, replyMsg, null, lockInfo);
                    }
                }
                finally
                {
                    // When OnceOff is false, the lock is left in place for the caller to keep or
                    // release.
                    if (lockInfo.OnceOff)
                        await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
        }

        /// <summary>
        /// Sets the header to the "Reviewed" state and tells each task sender it was reviewed.
        /// Unlike Reject, there is no check on the current state.
        /// </summary>
        public static async Task Reviewed(IRenveFenDbContext db, int provHeaderID, Guid taskHeaderID, TaskMessage msg, List<TaskMessageAttachment> attachments, LockInfo lockInfo)
        {
            LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(ProvHeaderLogic));
            using (log.TraceOnEnterOnLeave(MethodBase.GetCurrentMethod(), new List<Tuple<string, string>> { Tuple.Create("traceLevel", "1") }
                                                                           .ToDictionary(kvp => kvp.Item1, kvp => (object)$"{kvp.Item2}")))
            {
                await AccessLogic.GetLockOrFail(db, lockInfo);
                try
                {
                    var provHeader = DatabaseSelector.TrackProvHeader(db, provHeaderID);
                    var calcStates = DatabaseSelector.SelectAllCalculationStates(db);
                    // The variable approvedState holds the state named "Reviewed".
                    var approvedState = calcStates.FilterByName("Reviewed");

                    LogLogic.LogChange(db.TransactionID, provHeader.ProvHeaderID, lockInfo.UserID, provHeader,
                        changed =>
                        {
                            changed.CalculationStateID = approvedState.CalculationStateID;
                        });

                    await db.SaveChangesAsync();

                    var user = db.User.FilterItem(lockInfo.UserID);
                    var tasks = DatabaseSelector.SelectTaskHeadersProvSubmittedForReviewByProvHeader(db, provHeaderID);
                    foreach (TaskHeader task in tasks)
                    {
                        if (task.SenderID == null)
                            continue;

                        if (task.TaskHeaderID == taskHeaderID && msg != null)
                        {
                            await MessageLogic.SendMessage(db, task.TaskHeaderID, msg, attachments, lockInfo);

                            // Only the matching task with a caller message is marked done. Tasks
                            // that get the auto reply stay open, and if msg is null no task is
                            // marked done.
                            await MessageLogic.MarkTaskAsDone(db, taskHeaderID, lockInfo);
                            continue;
                        }

                        //  Reply to the initial message in the task.
                        var initialMsg = DatabaseSelector.SelectTaskMessagesByTaskHeader(db, task.TaskHeaderID).Where(m => !m.ResponseTo.HasValue).FirstOrDefault();
                        // The subject is the task's AssociatedCalculation followed by " -
                        // Reviewed". If AssociatedCalculation is "Q3", the subject becomes "Q3 -
                        // Reviewed".
                        TaskMessage replyMsg = new TaskMessage
                        {
                            RecipientID = task.SenderID.Value,
                            ResponseTo = initialMsg?.TaskMessageID,
                            IsAutoGenerated = true,
                            Subject = $"{task.AssociatedCalculation} - Reviewed",
                            Text = $"Reviewed by {user.FirstName} {user.LastName}",
                        };

                        await MessageLogic.SendMessage(db, task.TaskHeaderID, replyMsg, null, lockInfo);
                    }
                }
                finally
                {
                    // Runs after success or after an exception from the try block, so a once-off
                    // lock does not outlive the call.
                    if (lockInfo.OnceOff)
                        await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
        }
    }
}
