/*
 * Updates a ProvHeader's estimated tax payable, or moves it into the "Approval Requested" or
 * "Review Requested" calculation state, while holding a screen lock. Each method acquires the lock
 * through AccessLogic, loads the header through DatabaseSelector, applies the change through
 * LogLogic.LogChange so it is recorded against the transaction and user, and then saves. The two
 * submit methods can then send a reply message or create a task. A lock flagged OnceOff is
 * released in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Data.Entity;

using RenveFen.Data;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Framework.Model;
using EnumsNET;
using TaskHeader = RenveFen.Data.TaskHeader;
using TaskMessage = RenveFen.Data.TaskMessage;
using TaskMessageAttachment = RenveFen.Data.TaskMessageAttachment;
namespace RenveFen.Logic
{
    public static partial class ProvHeaderLogic
    {
        public static async Task UpdateEstimatedTaxPayable(IRenveFenDbContext db, int provHeaderID, Decimal estimatedTaxPayable, LockInfo lockInfo)
        {
            // The lock request sits inside the try, so a OnceOff lock is also removed when
            // GetLockOrFail throws.
            using (Logger.TraceMethod(methodParams: new[] { Tuple.Create("traceLevel", "1") }))
                try
                {
                    // Get Lock Information
                    await AccessLogic.GetLockOrFail(db, lockInfo);

                    var provHeader = DatabaseSelector.TrackProvHeader(db, provHeaderID);
                    // The new value reaches the header only through this lambda, so LogChange can
                    // record it under db.TransactionID and lockInfo.UserID before the save.
                    LogLogic.LogChange(
                        db.TransactionID,
                        provHeader.ProvHeaderID,
                        lockInfo.UserID,
                        provHeader,
                        p => p.EstimatedTaxPayable = estimatedTaxPayable);
                    // Nothing is written until this save; if it throws, the finally block still
                    // runs.
                    await db.SaveChangesAsync();
                }
                finally
                {
                    // Remove lock if applicable
                    if (lockInfo.OnceOff)
                        await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
        }

        public static async Task<string> SubmitForApproval(IRenveFenDbContext db, int provHeaderID, TaskHeader task, TaskMessage msg, List<TaskMessageAttachment> attachments, LockInfo lockInfo)
        {
            // Unlike UpdateEstimatedTaxPayable, the lock is taken before the try, so if it cannot
            // be obtained, no lock removal is attempted.
            using (Logger.TraceMethod(methodParams: new[] { Tuple.Create("traceLevel", "1") }))
            {
                // Get Lock Information
                await AccessLogic.GetLockOrFail(db, lockInfo);

                try
                {
                    var provHeader = DatabaseSelector.TrackProvHeader(db, provHeaderID);
                    var transactionStates = DatabaseSelector.SelectAllCalculationStates(db);
                    // The state is looked up by its name text, so this string must match a
                    // calculation state's stored name exactly.
                    var pendingState = transactionStates.FilterByName("Approval Requested");
                    LogLogic.LogChange(
                        db.TransactionID,
                        provHeader.ProvHeaderID,
                        lockInfo.UserID,
                        provHeader,
                        p => p.CalculationStateID = pendingState.CalculationStateID);
                    // The state change is saved before any messaging, so if SendMessage or
                    // CreateTask fails, the header stays in the requested state.
                    await db.SaveChangesAsync();

                    string result = string.Empty;
                    // A msg with ResponseTo set is sent through SendMessage with task.ID.
                    // Otherwise, when both task and msg are given, CreateTask starts a new task.
                    // With a null msg, no message is sent and result stays empty.
                    if (msg != null && msg.ResponseTo != null)
                        result = await MessageLogic.SendMessage(db, task.ID, msg, attachments, lockInfo);
                    else if (task != null && msg != null)
                        result = await MessageLogic.CreateTask(db, task, msg, attachments, lockInfo);

                    // Returns the messaging call's string, or an empty string when neither branch
                    // ran.
                    return result;
                }
                finally
                {
                    // Remove lock if applicable
                    if (lockInfo.OnceOff)
                        await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
        }

        public static async Task<string> SubmitForReview(IRenveFenDbContext db, int provHeaderID, TaskHeader task, TaskMessage msg, List<TaskMessageAttachment> attachments, LockInfo lockInfo)
        {
            // This follows the same lock, save and message sequence as SubmitForApproval. Only the
            // state name differs.
            using (Logger.TraceMethod(methodParams: new[] { Tuple.Create("traceLevel", "1") }))
            {
                // Get Lock Information
                await AccessLogic.GetLockOrFail(db, lockInfo);

                try
                {
                    var provHeader = DatabaseSelector.TrackProvHeader(db, provHeaderID);
                    var transactionStates = DatabaseSelector.SelectAllCalculationStates(db);
                    var pendingState = transactionStates.FilterByName("Review Requested");
                    LogLogic.LogChange(
                        db.TransactionID,
                        provHeader.ProvHeaderID,
                        lockInfo.UserID,
                        provHeader,
                        p => p.CalculationStateID = pendingState.CalculationStateID);
                    await db.SaveChangesAsync();

                    string result = string.Empty;
                    // This uses the same reply-or-new-task choice as SubmitForApproval, so an
                    // empty string comes back when msg is null.
                    if (msg != null && msg.ResponseTo != null)
                        result = await MessageLogic.SendMessage(db, task.ID, msg, attachments, lockInfo);
                    else if (task != null && msg != null)
                        result = await MessageLogic.CreateTask(db, task, msg, attachments, lockInfo);

                    return result;
                }
                finally
                {
                    // Remove lock if applicable
                    if (lockInfo.OnceOff)
                        await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
        }
    }
}
