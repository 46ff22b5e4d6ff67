/*
 * Adds user-defined items to a DDT view, moves the journal role between views under one DDT
 * header, and passes calculation approval through unchanged. AddItem takes a lock first, rejects a
 * duplicate description within the same group and view, then writes a calculation item and its
 * linked DDT item in one save. A once-off lock is released afterwards, even when the save fails.
 * ChangeDDTViewUsedForJournals removes the journal flag and GL mappings from the header's other
 * views, flags the chosen view, saves, then recalculates the GLR for the header's company and tax
 * period.
 */
#region

using System;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;
using RenveFen.Utilities;
using RenveFen.Utilities.Exceptions;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;

#endregion

namespace RenveFen.Logic
{
    public static partial class DDTLogic
    {
        /// <summary>
        /// TAXPAC-269
        /// </summary>
        public static async Task<CalculationApprovalDto> AllMapped(
            IRenveFenDbContext db,
            int taxPeriodID)
        {
            // Delegates entirely to DDTCalculationApproval for the tax period and returns its
            // result as is.
            CalculationApprovalDto result = await DDTCalculationApproval(
                db,
                taxPeriodID);

            return result;
        }

        public static async Task AddItem(
            IRenveFenDbContext db,
            int calculationGroupId,
            int viewId,
            string itemTitle,
            LockInfo lockInfo)
        {
            // This runs outside the try block, so if taking the lock throws, the finally block is
            // not reached and no once-off lock is removed.
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                //BUG-13130 Adding a check for existing DDTItems
                if (db.DDTItem.Where(x => x.CalculationGroupID == calculationGroupId && x.DDTViewID == viewId)
                        .Select(x => x.CalculationItem).Distinct().ToList().Select(x => x.DisplayText)
                        .Contains(itemTitle))
                {
                    // Contains runs in memory on the display texts with the default string
                    // comparison, so "Cash" and "cash" are not treated as duplicates.
                    throw new ValidationException("There is already an existing item"
                        + " in this group with the same description.");
                }

                // create a new "fresh" calculation item
                CalculationItem calItem = db.CalculationItem.Create();
                calItem.CalculationGroupID = calculationGroupId;
                calItem.DisplayText = itemTitle;
                // Every item added here gets the same sequence 999999, so several added items tie
                // on this value.
                calItem.Sequence = 999999;
                //BUG-12820 - None standard items should have this set to true
                calItem.ForTemplate = true;
                calItem.CreatedByUserID = lockInfo.UserID;
                calItem.DateCreated = DateTime.Now;
                calItem.ModifiedByUserID = lockInfo.UserID;
                // Copies DateCreated rather than reading the clock again, so both timestamps are
                // identical.
                calItem.DateModified = calItem.DateCreated;

                db.CalculationItem.Add(calItem);

                DDTItem ddtItem = db.DDTItem.Create();
                ddtItem.CalculationGroupID = calculationGroupId;
                // The new item has no key until SaveChangesAsync runs, so it is linked through the
                // navigation property and the save fills in the key.
                ddtItem.CalculationItem = calItem;
                // Current year starts at zero, while the previous year stays null to mark that no
                // prior value exists.
                ddtItem.CurrentYearValue = 0;
                ddtItem.PreviousYearValue = null;
                ddtItem.CreatedByUserID = lockInfo.UserID;
                ddtItem.DateCreated = DateTime.Now;
                ddtItem.ModifiedByUserID = lockInfo.UserID;
                ddtItem.DateModified = ddtItem.DateCreated;
                ddtItem.DDTViewID = viewId;

                db.DDTItem.Add(ddtItem);

                // A single save writes both rows, so the DDT item and its calculation item are
                // stored together.
                await db.SaveChangesAsync();
            }
            finally
            {
                // Only once-off locks are released here; other locks stay with the caller.
                if (lockInfo.OnceOff)
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
        }

        /// <summary>
        /// Single throws unless exactly one view has this id.
        /// </summary>
        private static async Task ChangeDDTViewUsedForJournals(
            IRenveFenDbContext db,
            int newJournalViewId,
            LockInfo lockInfo)
        {
            //Find the new journal DDTView together with its DDTHeader
            DDTView ddtView = db.DDTView
                .Include(x => x.DDTHeader)
                .Single(x => x.DDTViewID == newJournalViewId);

            //Find DDTViews in the same DDTHeader that is flagged UseForJournals = true
            foreach (
                DDTView view in db.DDTView
                    .Where(x => x.DDTHeaderID == ddtView.DDTHeaderID && x.UseForJournals == true)
                    .ToList())
            {
                // If the target view was already flagged, it is cleared here and its mappings
                // removed too, then it is flagged again below.
                view.UseForJournals = false;

                //Find and remove GLRMappings related to the view
                db.GLRMapping.RemoveRange(
                    db.GLRMapping
                        .Where(x => x.DDTItem.DDTViewID == view.DDTViewID)
                        .ToList());
            }

            ddtView.UseForJournals = true;
            // Saved before the recalculation so it works on the updated flag and mappings.
            await db.SaveChangesAsync();

            GLRHeader glrHeader = DatabaseSelector.SelectGLRHeaderByCompanyTaxPeriod(
                db,
                ddtView.DDTHeader.CompanyID,
                ddtView.DDTHeader.TaxPeriodID);

            await CalculationLogic.CalculateGLR(db, glrHeader.GLRHeaderID, lockInfo);
        }
    }
}
