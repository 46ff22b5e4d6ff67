/*
 * Gives one DDT view its own copy of a calculation item that other DDT items also use, and sums
 * DDT item values for a calculation group. The detach method loads the view, copies the shared
 * item, points this view's DDT item at the copy, moves the review comments for the header's tax
 * period to the copy, then saves. Each total method queries active DDT items directly and returns
 * 0 when the group ID is 0 or no rows match.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities;
using RenveFen.Tracer.Serilog;

namespace RenveFen.Logic
{
	 public static partial class DDTLogic
{
        /// <summary>
        /// Returns the ID the view should use: the original ID when at most one DDT item references
        /// it, otherwise the copy's ID after saving.
        /// </summary>
        private static long DetachCalculationItem(IRenveFenDbContext db, int viewId, long calculationItemId, LockInfo lockInfo)
        {
            var ddtView = db.DDTView
                .Include(x => x.DDTHeader)
                .Include(x => x.DDTItem.Select(y => y.CalculationItem))
                .Include(x => x.DDTItem.Select(y => y.CalculationGroup))
                .Single(x => x.DDTViewID == viewId);

            // With zero or one referencing DDT items, nothing is copied and no changes are saved.
            if (db.DDTItem.Count(x => x.CalculationItemID == calculationItemId) <= 1)
                return calculationItemId;

            var calculationItem =
                db.CalculationItem.Single(x => x.CalculationItemID == calculationItemId);

            // The original loses ForTemplate while the copy below gets it, so the flag moves to
            // the item this view now owns.
            calculationItem.ForTemplate = false;

            // Single throws if this view has no DDT item for the item, or has more than one.
            var dDTItem = db.DDTItem.Single(x => x.CalculationItemID == calculationItemId && x.DDTViewID == viewId);

            var newCalculationItem = db.CalculationItem.Create();

            newCalculationItem.CalculationGroupID = calculationItem.CalculationGroupID;
            newCalculationItem.DisplayText = calculationItem.DisplayText;
            newCalculationItem.LinkedCalculationItemID = calculationItem.LinkedCalculationItemID;
            newCalculationItem.Sequence = calculationItem.Sequence;
            newCalculationItem.ForTemplate = true;

            newCalculationItem.CreatedByUserID = lockInfo.UserID;
            newCalculationItem.DateCreated = DateTime.Now;

            newCalculationItem.ModifiedByUserID = lockInfo.UserID;
            newCalculationItem.DateModified = newCalculationItem.DateCreated;

            db.CalculationItem.Add(newCalculationItem);

            dDTItem.CalculationItem = newCalculationItem;

            // Only comments for the header's tax period move to the copy; comments from other
            // periods stay on the original item.
            var comments = db.CalcReviewComment.Where(x => x.CalculationItemID == calculationItemId && x.TaxPeriodId == ddtView.DDTHeader.TaxPeriodID).ToList();

            foreach (var comment in comments)
            {
                comment.CalculationItem = newCalculationItem;
                comment.CalculationItemID = 0;
            }

            db.SaveChanges();

            // The copy's generated ID is read here, after SaveChanges has run.
            return newCalculationItem.CalculationItemID;
        }

        /// <summary>
        /// A group ID of 0 returns 0 without querying; an item ID of 0 sums every active item in
        /// the group instead of just one.
        /// </summary>
        public static decimal GetDDTGroupTotalCurrentYear(IRenveFenDbContext db, int ddtCalculationGroupID, long ddtCalcItemID)
        {
            if (ddtCalculationGroupID == 0)
                return default(decimal);
            else
            {
                // The cast to decimal? makes Sum yield null when no rows match, and the ?? turns
                // that into 0.
                if (ddtCalcItemID == 0)
                    return db.DDTItem.Where(x => x.CalculationGroupID == ddtCalculationGroupID && x.Active == true).Sum(x => (decimal?)x.CurrentYearValue) ?? 0;
                else
                    return db.DDTItem.Where(x => x.CalculationGroupID == ddtCalculationGroupID && x.CalculationItemID == ddtCalcItemID && x.Active == true).Sum(x => (decimal?)x.CurrentYearValue) ?? 0;
            }
        }

        /// <summary>
        /// Uses the same filtering as GetDDTGroupTotalCurrentYear, but sums FCCurrentYearValue.
        /// </summary>
        public static decimal GetDDTGroupTotalCurrentYearFC(IRenveFenDbContext db, int ddtCalculationGroupID, long ddtCalcItemID)
        {
            if (ddtCalculationGroupID == 0)
                return default(decimal);
            else
            {
                if (ddtCalcItemID == 0)
                    return db.DDTItem.Where(x => x.CalculationGroupID == ddtCalculationGroupID && x.Active == true).Sum(x => (decimal?)x.FCCurrentYearValue) ?? 0;
                else
                    return db.DDTItem.Where(x => x.CalculationGroupID == ddtCalculationGroupID && x.CalculationItemID == ddtCalcItemID && x.Active == true).Sum(x => (decimal?)x.FCCurrentYearValue) ?? 0;
            }
        }

        public static decimal GetDDTGroupTotalPrevYear(IRenveFenDbContext db, int ddtCalculationGroupID, long ddtCalcItemID)
        {
            if (ddtCalculationGroupID == 0)
                return default(decimal);
            else
            {
                // A null PreviousYearValue counts as 0 per row, so values 5, null and 3 sum to 8.
                if (ddtCalcItemID == 0)
                    return db.DDTItem.Where(x => x.CalculationGroupID == ddtCalculationGroupID && x.Active == true).Sum(x => (decimal?)(x.PreviousYearValue ?? 0)) ?? 0; 
                else
                    return db.DDTItem.Where(x => x.CalculationGroupID == ddtCalculationGroupID && x.CalculationItemID == ddtCalcItemID && x.Active == true).Sum(x => (decimal?)(x.PreviousYearValue ?? 0)) ?? 0;
            }
        }
    }
}
