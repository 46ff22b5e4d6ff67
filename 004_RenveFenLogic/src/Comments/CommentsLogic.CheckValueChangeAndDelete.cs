using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities.Comments;

namespace RenveFen.Logic.Comments
{
    public static partial class CommentsLogic
    {
        #region Check value change

        /// <summary>
        /// If the item value of a validated comment has changed, invalidate all of its check list items.
        /// Nothing is done while the calculation is in review.
        /// </summary>
        /// <param name="filterTemplateType">Calculation type of the comments to check; empty checks all of them</param>
        public async static Task CheckValueChange(IRenveFenDbContext db, int taxPeriodId, string filterTemplateType)
        {
            // #550 - Check if the current calc type is first time calc or review calc
            // If it's review calc then do nothing
            var currentStateId = filterTemplateType.StartsWith("TR")
                ? db.TRYear.Single(x => x.TRYearID == taxPeriodId).CalculationStateID
                : filterTemplateType.StartsWith("Prov")
                    ? db.ProvTaxPeriod.Single(x => x.ProvTaxPeriodID == taxPeriodId).ProvHeader.FirstOrDefault()?.CalculationStateID ??
                      0
                    : (db.CalcHeader.Single(x => x.TaxPeriodId == taxPeriodId && x.CalculationType.CalculationTypeID == (int)CalculationTypes.CTC)).CalculationStateId;

            // Review: 4,5,6
            if (new[] { 4, 5, 6 }.Contains(currentStateId)) return;

            // #1387 - Swapping workbook if on the same take
            if (filterTemplateType.Contains("Workbook")) filterTemplateType = "Workbook";

            // Comments of every calculation type for the period are loaded; the type filter is
            // applied per item inside the loop.
            var workbookComments = db.CommentStoreItems.Where(x => x.TaxPeriodID == taxPeriodId);

            var dbModified = false;
            foreach (var commentStoreItem in workbookComments)
            {
                // An empty filter skips this test, so comments of all calculation types are
                // checked.
                if (filterTemplateType.Length > 0 &&
                    commentStoreItem.CalculationType != filterTemplateType)
                    continue;

                // A WorkflowLog holding the JSON literal null gives a null list here, and the
                // Count test then throws.
                if (string.IsNullOrEmpty(commentStoreItem.WorkflowLog)) continue;
                var workflowSummary = JsonConvert.DeserializeObject<List<CommentItemDto.CheckListItemDef>>(commentStoreItem.WorkflowLog);
                if (workflowSummary.Count <= 0) continue;
                // A list with no validated entry has nothing to reset, so the value lookup below
                // is skipped.
                if (!workflowSummary.Any(x => x.Validated)) continue; // never validated anyway

                var newItemValue = commentStoreItem.ItemValue;
                // The stored value is compared with the value read back for the same comment; any
                // difference, including null against text, counts as a change.
                var oldItemValue = await GetCommentItemValue(db, commentStoreItem);
                if (newItemValue != oldItemValue)
                {
                    // Every entry is reset, not only those tied to the changed value, so the whole
                    // checklist must be completed again.
                    foreach (var check in workflowSummary)
                        check.Validated = false;
                    var newWorkflow = JsonConvert.SerializeObject(workflowSummary);
                    commentStoreItem.WorkflowLog = newWorkflow;
                    dbModified = true;
                }
            }

            // Saving once after the loop writes all reset checklists together and avoids a round
            // trip when nothing changed.
            if (dbModified)
                await db.SaveChangesAsync();
        }
        #endregion

        #region Delete

        public static async Task<bool> DeleteComment(IRenveFenDbContext db, int commentId)
        {
            // A missing id is not an error; the caller gets false instead.
            var comment = await db.CommentStoreItems.FirstOrDefaultAsync(x => x.ID == commentId);
            if (comment != null)
            {
                db.CommentStoreItems.Remove(comment);
                await db.SaveChangesAsync();

                return true;
            }

            return false;
        }

        /// <summary>
        /// Delete only comments associated with workbook
        /// </summary>
        public static async Task<bool> DeleteCommentsFromWorkbook(IRenveFenDbContext db, int taxPeriodID, bool SaveTransaction = false)
        {
            var comments = await db.CommentStoreItems.Where(
                x => x.TaxPeriodID == taxPeriodID && x.CalculationType == "Workbook").ToListAsync();

            // ToListAsync never returns null, so this branch always runs and the method returns
            // true even when no comment matched.
            if (comments != null)
            {
                db.CommentStoreItems.RemoveRange(comments);
                // With SaveTransaction false the removals stay pending in the context until the
                // caller saves.
                if (SaveTransaction)
                    await db.SaveChangesAsync();

                return true;
            }

            return false;
        }

#if OTHER_VERSION // another copy of this member is built from Comments/CommentsLogic.GetCommentItemValue.cs
        /// <summary>
        /// Delete comments from worksheet
        /// </summary>
        public static async Task<bool> DeleteCommentsFromWorksheet(IRenveFenDbContext db, int taxPeriodID,
            string worksheetName)
        {
            var comments = db.CommentStoreItems.Where(
                x => x.TaxPeriodID == taxPeriodID && x.WorksheetName == worksheetName).ToList();

            // As above, an empty list still returns true.
            if (comments != null)
            {
                db.CommentStoreItems.RemoveRange(comments);
                await db.SaveChangesAsync();

                return true;
            }

            return false;
        }
#endif

        #endregion
    }
}
