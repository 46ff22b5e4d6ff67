/*
 * Renames a calculation item for one DISBS view. If the item is shared by other DISBSItem rows, it
 * first moves that view onto a new copy so the other rows keep the old text. RenameCalculationItem
 * takes the lock, rejects a duplicate name, reads the tax period and calls
 * DetachCalculationItemIfRequired before editing. Nothing here saves; the caller's save runs the
 * queued comment rename.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Comments;
using RenveFen.Utilities.Exceptions;
using RenveFen.Tracer.Serilog.Adapters;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;


namespace RenveFen.Logic.Calculations.Migrations
{
    public class GeneralCalculationUpdateLogic
    {
        private static readonly LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(GeneralCalculationUpdateLogic));

        /// <summary>
        /// Throws if the lock can't be taken or the new text already exists. Only changes tracked
        /// entities, so the rename is persisted by a later save on db.
        /// </summary>
        public static async Task RenameCalculationItem(IRenveFenDbContext db, int viewId, CalculationItem calculationItem, string newDisplayText, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            // Looks only at items of the same group in this view, skipping DISBS_E groups. Exact
            // text equality counts as a clash.
            if (db.DISBSItem.Where(x => x.CalculationGroupID == calculationItem.CalculationGroupID && x.DISBSViewID == viewId && x.CalculationGroup.GroupCode != "DISBS_E").Select(x => x.CalculationItem).Distinct().Any(x => x.DisplayText == newDisplayText))
            {
                throw new ValidationException("There is already an existing item in this group with the same description.");
            }

            // Read before the detach step, which may swap calculationItem for a new entity with a
            // different Id.
            long oldCalculationItemId = calculationItem.Id;
            var oldDisplayText = calculationItem.DisplayText;

            //will get TaxPeriodID
            int taxPeriodId = db.DISBSView.Join(db.DISBSHeader,
                view => view.DISBSHeaderID,
                header => header.DISBSHeaderID,
                (view, header) => new { view, header })
                .Where(x => x.view.DISBSViewID == viewId)
                .Select(x => x.header.TaxPeriodID).First();

            // From here calculationItem may be the new copy, so the edits below change only this
            // view's item.
            calculationItem = DetachCalculationItemIfRequired(db, viewId, calculationItem, lockInfo);
            calculationItem.DisplayText = newDisplayText;
            calculationItem.ModifiedByUserID = lockInfo.UserID;
            calculationItem.DateModified = DateTime.Now;

            //update comments
            //Each time we change the name of calc item, we must updated related comment CommentSubject
            db.AddPostSaveAction(() =>
            {
                // The lambda reads calculationItem when it runs, after the save. If the item was
                // detached, that is the new entity with its saved Id, while oldCalculationItemId
                // keeps the original.
                CommentsLogic.RenameCommentItemName(db, taxPeriodId, oldCalculationItemId, calculationItem.Id, newDisplayText, calculationItem.CalculationGroupID, oldDisplayText);
            });
        }
        private static CalculationItem DetachCalculationItemIfRequired(IRenveFenDbContext db, int viewId, CalculationItem calculationItem, LockInfo lockInfo)
        {
            // With zero or one referencing DISBSItem rows, no other view shares the item, so it is
            // renamed in place.
            if (db.DISBSItem.Count(x => x.CalculationItemID == calculationItem.Id) <= 1) return calculationItem;

            calculationItem.ForTemplate = false;
            // Single throws unless exactly one DISBSItem links this item to this view.
            var disbsItem = db.DISBSItem.Include(x => x.DISBSView.DISBSHeader.TaxPeriod).Single(x => x.CalculationItemID == calculationItem.Id && x.DISBSViewID == viewId);
            var newCalculationItem = db.CalculationItem.Create();
            newCalculationItem.CalculationGroupID = calculationItem.CalculationGroupID;
            newCalculationItem.DisplayText = calculationItem.DisplayText;
            newCalculationItem.LinkedCalculationItemID = calculationItem.LinkedCalculationItemID;
            newCalculationItem.Sequence = calculationItem.Sequence;
            newCalculationItem.ForTemplate = true;
            newCalculationItem.CreatedByUserID = lockInfo.UserID;
            newCalculationItem.DateCreated = System.DateTime.Now;
            newCalculationItem.ModifiedByUserID = lockInfo.UserID;
            newCalculationItem.DateModified = newCalculationItem.DateCreated;
            db.CalculationItem.Add(newCalculationItem);
            // Repoints only this view's row. For example, with three rows sharing the item, the
            // other two keep the original.
            disbsItem.CalculationItem = newCalculationItem;

            //CALC_REVIEW_COMMENT: move comment to newCalculationItem
            foreach (var commentItem in db.CalcReviewComment.Where(x => x.CalculationItemID == (long)calculationItem.Id && x.TaxPeriodId == disbsItem.DISBSView.DISBSHeader.TaxPeriodID).ToList())
            {
                commentItem.CalculationItem = newCalculationItem;
                // Set to 0 to match the new item's unsaved key, which the reassigned navigation
                // property supplies.
                commentItem.CalculationItemID = 0;
            }

            return newCalculationItem;
        }
    }
}
