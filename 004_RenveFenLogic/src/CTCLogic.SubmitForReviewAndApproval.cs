using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Data;
using System.Xml.Serialization;
using System.Linq.Expressions;
using Z.EntityFramework.Plus;
using UnitsNet;
using System.Data.Entity;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RenveFen.Logic.Global;
using TaskHeader = RenveFen.Data.TaskHeader;
using TaskMessage = RenveFen.Data.TaskMessage;
using TaskMessageAttachment = RenveFen.Data.TaskMessageAttachment;
using RTCHeader = RenveFen.Framework.Model.Entities.RTCHeader;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;
using CompanyIncomeCategory = RenveFen.Framework.Model.Entities.CompanyIncomeCategory;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;

namespace RenveFen.Logic
{
    public static partial class CTCLogic
    {
#if NOT_YET_COMPILING // waits only on AddIncomeCategory (CTC.Logic.cs, listed out: IDConstants.CalcItem_RTC_Cost_Of_Royalty, the ID of the royalty template's cost-of-royalty item, exists nowhere and cannot be derived); DeleteIncomeCategory is called in the form of the built CTCLogic.DeleteIncomeCategory.cs copy (income category, header, item IDs, group IDs)
        /// <summary>
        /// Makes the header's income categories match icList exactly. Current categories missing
        /// from icList are deleted and new IDs are added at the period's tax rate. Example: current
        /// {1,2}, requested {2,3} deletes 1 and adds 3. An empty icList removes every category.
        /// </summary>
        public static async Task SetIncomeCategories(IRenveFenDbContext db, int calcHeaderID, List<int> icList, LockInfo lockInfo)
        {
            // The lock is acquired before the try, so a failed acquisition never reaches the
            // finally and never releases a lock held by someone else.
            await AccessLogic.GetLockOrFail(db, lockInfo);
            CalcHeader cHead = null;

            try
            {
                cHead = await DatabaseSelector.SelectCalcHeader(db, calcHeaderID);

                RTCHeader rHead = DatabaseSelector.SelectRTCHeaderByCalcHeader(db, calcHeaderID);

                TaxPeriod tp = await DatabaseSelector.SelectTaxPeriod(db, cHead.TaxPeriodId);
                List<CompanyIncomeCategory> currentICList = FetchHelper.SelectIncomeCategoriesByCalculation(db, calcHeaderID);
                List<CalculationGroup> cgList = FetchHelper.SelectCalculationGroupsCTCByHeader(db, calcHeaderID);
                List<CalculationItem> ciList = FetchHelper.SelectCalculationItemsCTCByHeader(db, calcHeaderID);

                List<int> add = new List<int>();

                List<CompanyIncomeCategory> removeIncomeCategoryList = new List<CompanyIncomeCategory>();

                // This is a deferred query over currentICList, read again on every Contains call
                // below; it is not a snapshot.
                var currentListIds = currentICList.Select(c => c.CompanyIncomeCategoryID);
                foreach (CompanyIncomeCategory c in currentICList)
                {
                    if (!icList.Contains(c.CompanyIncomeCategoryID))
                        removeIncomeCategoryList.Add(c);
                }

                foreach(int ic in icList)
                {
                    if (!currentListIds.Contains(ic))
                        add.Add(ic);
                }

                // income categories removed or added
                if (removeIncomeCategoryList.Count > 0 || add.Count > 0)
                {
                    // Removals run before additions, and both work on the same cgList and ciList
                    // that were loaded before any change.
                    foreach (CompanyIncomeCategory c in removeIncomeCategoryList)
                    {
                        await DeleteIncomeCategory(db, c.CompanyIncomeCategoryID, calcHeaderID, ciList.Select(ci => ci.CalculationItemID).ToList(), cgList.Select(cg => (long)cg.CalculationGroupID).ToList(), lockInfo);
                    }

                    foreach (int id in add)
                    {
                        await AddIncomeCategory(db, calcHeaderID, id, tp.TaxRate, cgList, ciList, lockInfo);
                    }

                    // The calculation is recalculated before the journal, which covers the whole
                    // tax period. Both are skipped when the requested list matches the current
                    // one, so an unchanged or duplicate request does nothing.
                    await CalculationLogic.CalculateCTC(db, calcHeaderID, lockInfo);
                    await CalculationLogic.CalculateJournal(db, cHead.TaxPeriodId, lockInfo);
                }
            }
            finally
            {
                // Releases the lock only when it was taken for this one call; a lock held across
                // several actions stays with its caller, even if the work above threw.
                if(lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }
#endif

        public static async Task<string> SubmitForReview(IRenveFenDbContext db, int calcHeaderID, TaskHeader task, TaskMessage msg, List<TaskMessageAttachment> attachments, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                var ch = await DatabaseSelector.SelectCalcHeader(db, calcHeaderID);

                CalculationState newState = DatabaseSelector.SelectCalculationStateByName(db, "Review Requested");

                // The state change goes through LogChange so that it is recorded against the user
                // and the transaction.
                LogLogic.LogChange<CalcHeader>(db.TransactionID, ch.Id, lockInfo.UserID, ch, (CalcHeader x) => {
                    x.CalculationStateId = newState.CalculationStateID;
                });
                // The state change is saved before any message is sent, as Reject does; without a
                // task or message nothing below saves it.
                await db.SaveChangesAsync();

                string ret = string.Empty;

                // A message with ResponseTo set is sent as a reply on the existing task, which
                // uses task.ID, so task must be non-null here. Otherwise a new task is created
                // only when both task and msg are given; if neither applies, only the state
                // changes and an empty string is returned.
                if (msg != null && msg.ResponseTo.HasValue)
                    ret = await MessageLogic.SendMessage(db, task.ID, msg, attachments, lockInfo);
                else if (task != null && msg != null)
                    ret = await MessageLogic.CreateTask(db, task, msg, attachments, lockInfo);

                return ret;
            }
            finally
            {
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }

        public static async Task<string> SubmitForApproval(IRenveFenDbContext db, int calcHeaderID, TaskHeader task, TaskMessage msg, List<TaskMessageAttachment> attachments, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                var ch = await DatabaseSelector.SelectCalcHeader(db, calcHeaderID);

                CalculationState newState = DatabaseSelector.SelectCalculationStateByName(db, "Approval Requested");

                LogLogic.LogChange<CalcHeader>(db.TransactionID, ch.Id, lockInfo.UserID, ch, (CalcHeader x) => {
                    x.CalculationStateId = newState.CalculationStateID;
                });
                // The state change is saved before any message is sent, as Reject does; without a
                // task or message nothing below saves it.
                await db.SaveChangesAsync();

                string ret = string.Empty;

                // Same routing as in SubmitForReview: reply when ResponseTo is set, new task
                // otherwise, or no message at all.
                if (msg != null && msg.ResponseTo.HasValue)
                    ret = await MessageLogic.SendMessage(db, task.ID, msg, attachments, lockInfo);
                else if (task != null && msg != null)
                    ret = await MessageLogic.CreateTask(db, task, msg, attachments, lockInfo);

                return ret;
            }
            finally
            {
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }
    }
}
