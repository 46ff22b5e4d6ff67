using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using DevExpress.Spreadsheet;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;
using RenveFen.Utilities;
using TaskHeader = RenveFen.Data.TaskHeader;
using TaskMessage = RenveFen.Data.TaskMessage;
using TaskMessageAttachment = RenveFen.Data.TaskMessageAttachment;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;

namespace RenveFen.Logic
{
    public static partial class TRCTCLogic
    {
        /// <summary>
        /// Moves the year's calculation to "Approval Requested" and logs the change, then replies
        /// to a task or opens one. Returns the messaging result, or an empty string.
        /// </summary>
        public static async Task<string> SubmitForApproval(IRenveFenDbContext db, int trYearID, TaskHeader task, TaskMessage msg, List<TaskMessageAttachment> attachments, LockInfo lockInfo)
        {
            // The lock is taken before the try block. If it cannot be obtained, the finally block
            // never runs, so a lock held by someone else is not removed.
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                var screenItem = DatabaseSelector.TrackTRYear(db, trYearID);

                var newState = DatabaseSelector.SelectCalculationStateByName(db, "Approval Requested");

                LogLogic.LogChange(db.TransactionID, screenItem.TRYearID, lockInfo.UserID, screenItem, item => item.CalculationStateID = newState.CalculationStateID);

                // The new state is saved before any message is sent. If sending fails, the state
                // change stays saved.
                await db.SaveChangesAsync();

                var response = string.Empty;
                // A message with ResponseTo set is a reply on the existing task, identified by
                // task.ID. Without ResponseTo, a new task is opened only when both task and msg
                // are given. If neither applies, an empty string is returned.
                if (msg != null && msg.ResponseTo.HasValue)
                {
                    response = await MessageLogic.SendMessage(db, task.ID, msg, attachments, lockInfo);
                }
                else if (task != null && msg != null)
                {
                    response = await MessageLogic.CreateTask(db, task, msg, attachments, lockInfo);
                }
                return response;
            }
            finally
            {
                // A once-off lock is released even when an exception is thrown. Any other lock
                // stays with the caller.
                if (lockInfo.OnceOff)
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
        }

        /// <summary>
        /// Same flow as SubmitForApproval, with the state "Review Requested".
        /// </summary>
        public static async Task<string> SubmitForReview(IRenveFenDbContext db, int trYearID, TaskHeader task, TaskMessage msg, List<TaskMessageAttachment> attachments, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                var screenItem = DatabaseSelector.TrackTRYear(db, trYearID);

                var newState = DatabaseSelector.SelectCalculationStateByName(db, "Review Requested");

                LogLogic.LogChange(db.TransactionID, screenItem.TRYearID, lockInfo.UserID, screenItem, item => item.CalculationStateID = newState.CalculationStateID);

                await db.SaveChangesAsync();

                var response = string.Empty;
                if (msg != null && msg.ResponseTo.HasValue)
                {
                    response = await MessageLogic.SendMessage(db, task.ID, msg, attachments, lockInfo);
                }
                else if (task != null && msg != null)
                {
                    response = await MessageLogic.CreateTask(db, task, msg, attachments, lockInfo);
                }
                return response;
            }
            finally
            {
                if (lockInfo.OnceOff)
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
        }

        /// <summary>
        /// Copies the pasted comments onto each referenced calculation group and logs each change.
        /// </summary>
        public static async Task UpdateCalculationGroup(IRenveFenDbContext db, List<XmlDataGridMultiplePaste> cellValues, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                foreach (var cell in cellValues)
                {
                    var screenItem = DatabaseSelector.TrackCalculationGroup(db, (int)cell.GroupCalculationID);

                    LogLogic.LogChange(db.TransactionID, screenItem.CalculationGroupID, lockInfo.UserID, screenItem, item => item.CalculationGroupRemarks = cell.Comments);

                    // Changes are saved once per cell, so cells handled before a failure stay
                    // saved.
                    await db.SaveChangesAsync();
                }
            }
            finally
            {
                if (lockInfo.OnceOff)
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
        }

#if NOT_YET_COMPILING // another model: CalculationGroup.Comments and XmlDataGridMultiplePaste.Comments/SourceEntity/SourceEntityID/Disregard/Amount/AddTo/Deemed/Fringe..., DatabaseSelector.SelectCalculationItemBySource exist nowhere
        /// <summary>
        /// For each pasted row, Disregard true makes sure a calculation item exists for the source
        /// entity. Disregard false removes any existing item. Only newly added items are logged.
        /// </summary>
        public static async Task<List<string>> UpdateEntryCalculationItems(IRenveFenDbContext db, List<XmlDataGridMultiplePaste> cellValues, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            var validationMessages = new List<string>();
            try
            {
                var deleted = new List<CalculationItem>();
                var updated = new List<CalculationItem>();
                foreach (var cell in cellValues)
                {
                    int? entityID = null;
                    // Equals is exact and case-sensitive. The two Contains checks match "benefit"
                    // or "financial" anywhere in the name, in any case. The Contains branch for
                    // "benefit" skips the exact name "Fringe Benefit - Disregard", which has its
                    // own branch below. If no branch matches,
                    // entityID stays null.
                    if (cell.SourceEntity.Equals("Assess Other"))
                    {
                        entityID = cell.AssessOtherChargedID;
                    }
                    else if (cell.SourceEntity.Equals("Employee Pay"))
                    {
                        entityID = cell.EmployeePayID;
                    }
                    else if (cell.SourceEntity.ToLower().Contains("benefit") && !cell.SourceEntity.Equals("Fringe Benefit - Disregard"))
                    {
                        entityID = cell.EmployeeBenefitsID;
                    }
                    else if (cell.SourceEntity.Equals("Other Income Statement"))
                    {
                        entityID = cell.OtherIncomeStatementID;
                    }
                    else if (cell.SourceEntity.Equals("Traveling Calculation"))
                    {
                        entityID = cell.TravellingCalculationID;
                    }
                    else if (cell.SourceEntity.ToLower().Contains("financial"))
                    {
                        entityID = cell.FinancialStatementID;
                    }
                    else if (cell.SourceEntity.Equals("Other Material Items"))
                    {
                        entityID = cell.OtherMaterialItemID;
                    }
                    else if (cell.SourceEntity.Equals("Fringe Benefit - Disregard"))
                    {
                        entityID = cell.FringeBenefitDisregardID;
                    }

                    // The numeric SourceEntityID is read as a DatabaseEntities member name.
                    var entityType = ((DatabaseEntities)cell.SourceEntityID).ToString();

                    if (cell.Disregard.GetValueOrDefault())
                    {
                        // The item is looked up by year, source type and source row, so there is
                        // at most one item per source row.
                        var screenItem = DatabaseSelector.SelectCalculationItemBySource(db, cell.TRYearID, (int)cell.SourceEntityID, (int)entityID);
                        if (screenItem == null)
                        {
                            screenItem = new CalculationItem
                            {
                                CalculationGroupID = cell.GroupCalculationID,
                                TRYear = cell.TRYear,
                                GroupCalculationID = cell.GroupCalculationID,
                                ItemCalculationID = cell.ItemCalculationID,
                                AddTo = cell.AddTo,
                                Amount = cell.Amount,
                                Comments = cell.Comments,
                                Deduction = cell.Deduction,
                                Deemed = cell.Deemed,
                                Disregard = cell.Disregard,
                                Fringe = cell.Fringe,
                                OtherCompound = cell.OtherCompound,
                                SourceEntity = cell.SourceEntity,
                                SourceEntityID = (int)cell.SourceEntityID,
                                EntityID = (int)entityID,
                                Sequence = cell.Sequence,
                                State = EntityState.Added,
                                TransactionID = db.TransactionID
                            };
                            db.CalculationItem.Add(screenItem);
                            updated.Add(screenItem);
                        }
                        else
                        {
                            // When the item already exists, the stored values are copied back onto
                            // the pasted cell, replacing what was pasted. The stored row itself is
                            // left unchanged.
                            cell.AddTo = screenItem.AddTo;
                            cell.Amount = screenItem.Amount;
                            cell.Comments = screenItem.Comments;
                            cell.Deduction = screenItem.Deduction;
                            cell.Deemed = screenItem.Deemed;
                            cell.Disregard = screenItem.Disregard;
                            cell.Fringe = screenItem.Fringe;
                            cell.OtherCompound = screenItem.OtherCompound;
                        }
                    }
                    else
                    {
                        var screenItem = DatabaseSelector.SelectCalculationItemBySource(db, cell.TRYearID, (int)cell.SourceEntityID, (int)entityID);
                        if (screenItem != null)
                        {
                            db.CalculationItem.Remove(screenItem);
                            deleted.Add(screenItem);
                        }
                    }
                }

                // The first save assigns keys to the added items. That must happen before the log
                // entries below can reference CalculationItemID.
                await db.SaveChangesAsync();

                foreach (var items in updated)
                {
                    LogLogic.LogChange(db.TransactionID, items.CalculationItemID, lockInfo.UserID, items);
                }

                // This second save persists the log entries written for the added items.
                await db.SaveChangesAsync();
            }
            finally
            {
                if (lockInfo.OnceOff)
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
            return validationMessages;
        }
#endif
    }
}
