/*
 * Detaches one calculation item of a CTC calculation by creating a new template-flagged
 * calculation item linked to it, then re-pointing that item's CTC items, comments, document items,
 * review comments and fixed rebates to the new item. The work runs under a lock taken first. Each
 * re-pointing goes through LogLogic.LogChange with the context's transaction ID. The result is the
 * new item's ID, or the given ID if the previous calculation already holds a matching user-0 link,
 * or -1 on any exception; a once-off lock is released on every path after the lock is taken.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper.Internal;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;


namespace RenveFen.Logic
{
	public static partial class CTCLogic
	{
		async private static Task<long> _detachCalculationItemWithNoDuplicate(IRenveFenDbContext db, int calcHeaderID, 
			long calculationItemID, LockInfo lockInfo)
		{
            // This runs before the try, so if it throws, neither the -1 path nor the lock release
            // in finally takes place.
            await AccessLogic.GetLockOrFail(db, lockInfo);
            CalculationItem newItem = null;
            try
            {
                // Starts as the input ID so the early return below hands back the original item
                // unchanged.
                long newCalcItemID = calculationItemID;
                CalcHeader calcHeader = await FetchHelper.SelectCalcHeaderPreviousByCalculation(db, calcHeaderID);

                var existingItem = FetchHelper.SelectCalculationItemsCTCByHeader(db, calcHeader.Id)
                    .FirstOrDefault(ci => ci.LinkedCalculationItemID == calculationItemID);
                // If the previous calculation's CTC items already contain one linked to this ID
                // and created by user 0, nothing is changed.
                if (existingItem != null && existingItem.CreatedByUserID == 0)
                {
                    return newCalcItemID;
                }


                // All related rows are loaded before any change and are filtered in memory by
                // calculationItemID further down; comments, document items and review comments are
                // scoped by tax period and CTC type rather than by header.
                CalculationType ctcType = DatabaseSelector.SelectCalculationTypeByCode(db, "CTC");
                CalcHeader currentCalcHeader = await DatabaseSelector.SelectCalcHeader(db, calcHeaderID);
                var allItemsForCurrentCalcIDFound = FetchHelper.SelectCalculationItemsCTCByHeader(db, calcHeaderID);
                var calcItem =
                    allItemsForCurrentCalcIDFound.FirstOrDefault(ci => ci.CalculationItemID == calculationItemID);

                var ctcItems = DatabaseSelector.SelectCTCItems(db, calcHeaderID);
                var calcComments = DatabaseSelector.SelectCalcCommentsByTaxPeriodAndCalcType(db, currentCalcHeader.TaxPeriodId, ctcType.CalculationTypeID);
                var calcDocItems = DatabaseSelector.SelectCalcDocumentItemsByTaxPeriodAndCalcType(db, currentCalcHeader.TaxPeriodId, ctcType.CalculationTypeID);
                var calcReviewComments = DatabaseSelector.SelectCalcReviewCommentsByTaxPeriodAndCalcType(db, currentCalcHeader.TaxPeriodId, ctcType.CalculationTypeID);
                var fixedRebates = DatabaseSelector.SelectFixedRebatesByCalculation(db, calcHeaderID);
                var prevLineModes = DatabaseSelector.SelectProvCTCLineModesByCalculationItem(db, calculationItemID);
                var prevCTCItems = DatabaseSelector.SelectProvCTCItemsByCalculationItem(db, calculationItemID);

                // Template lines are those in a group with no response and no rule, flagged
                // ForTemplate, ordered by Sequence, so the FirstOrDefault below picks the linked
                // one with the lowest sequence.
                var templateCalcItems = allItemsForCurrentCalcIDFound.Where(ci => ci.CalculationGroupID != null && 
                                          ci.Response == null && ci.RuleID == null && ci.ForTemplate)
                                      .OrderBy(ci => ci.Sequence);

                var existingCalcItemFromTempleteForCTC = templateCalcItems.FirstOrDefault(ci
                      => ci.LinkedCalculationItemID == calculationItemID);
                if (existingCalcItemFromTempleteForCTC != null)
                {
                    // The template line's link is cleared so that only the new item carries
                    // LinkedCalculationItemID equal to calculationItemID.
                    CalculationItem oldTempleteItem = DatabaseSelector.TrackCalculationItem(db, existingCalcItemFromTempleteForCTC.CalculationItemID);
                    // Log change of calc item
                    LogLogic.LogChange(db.TransactionID, existingCalcItemFromTempleteForCTC.CalculationItemID, lockInfo.UserID, oldTempleteItem, (x) =>
                    {
                        x.LinkedCalculationItemID = null;
                    });
                }

                // Create a new calculation item for CTC from the template item, or from the item
                // itself when no template line links to it
                var sourceCalcItem = existingCalcItemFromTempleteForCTC ?? calcItem;
                // The source is the template line if one links here, otherwise the item itself; if
                // neither is found, reading sourceCalcItem throws and the catch returns -1.
                newItem = db.CalculationItem.Create();
                newItem.CalculationGroupID = sourceCalcItem.CalculationGroupID;
                newItem.DisplayText = sourceCalcItem.DisplayText;
                newItem.LinkedCalculationItemID = calculationItemID;
                newItem.Sequence = sourceCalcItem.Sequence;
                newItem.ForTemplate = true;
                newItem.CreatedByUserID = lockInfo.UserID;
                newItem.DateCreated = DateTime.Now;
                newItem.ModifiedByUserID = lockInfo.UserID;
                newItem.DateModified = newItem.DateCreated;
                db.CalculationItem.Add(newItem);
                await db.SaveChangesAsync();

                newCalcItemID = newItem.CalculationItemID;
                // Each loop below moves rows from the old ID to newCalcItemID; the lambdas capture
                // newCalcItemID, which is already set by this point.
                foreach (CTCItem currCTCItem in ctcItems.Where(x => x.CalculationItemID == calculationItemID))
                {
                    var newCtcItem = DatabaseSelector.TrackCTCItem(db, currCTCItem.CTCItemID);

                    // Log change of CTCItem
                    LogLogic.LogChange(db.TransactionID, newCtcItem.CTCItemID, lockInfo.UserID, newCtcItem, (y) =>
                    {
                        y.CalculationItemID = newCalcItemID;
                    });
                }

                foreach (CalcComment item in calcComments.Where(x =>
                       x.CalculationItemId == calculationItemID))
                {
                    // Track the calc comment, we can update some fields
                    var currComment = DatabaseSelector.TrackCalcComment(db, item.Id);
                    // Log change of calc comment
                    LogLogic.LogChange(db.TransactionID, item.Id, lockInfo.UserID, currComment, (c) =>
                    {
                        // Besides being moved, a comment also takes the new item's display text.
                        c.DisplayText = newItem.DisplayText;
                        c.CalculationItemId = newCalcItemID;
                    });
                }

                foreach (var calcDocItem in calcDocItems.Where(x => x.CalcItemId == calculationItemID))
                {
                    // Track the calc doc item, we can update the fields
                    var currCalcItem = DatabaseSelector.TrackCalcDocumentItem(db, calcDocItem.Id);
                    LogLogic.LogChange(db.TransactionID, calcDocItem.Id, lockInfo.UserID, currCalcItem, (c) =>
                    {
                        c.CalcItemId = newCalcItemID;
                    });
                }

                foreach (var revComment in calcReviewComments.Where(x => x.CalculationItemID == calculationItemID))
                {
                    var currRevComment = DatabaseSelector.TrackCalcReviewComment(db, revComment.Id);
                    LogLogic.LogChange(db.TransactionID, revComment.Id, lockInfo.UserID, currRevComment, (c) =>
                    {
                        c.CalculationItemID = newCalcItemID;
                    });
                }

                foreach (var fixedRebate in fixedRebates.Where(x =>
                    x.CalculationItemID == calculationItemID))
                {
                    var currFixedRebate = DatabaseSelector.TrackFixedRebate(db, fixedRebate.FixedRebateID);
                    LogLogic.LogChange(db.TransactionID, fixedRebate.FixedRebateID, lockInfo.UserID, currFixedRebate, (c) =>
                    {
                        c.CalculationItemID = newCalcItemID;
                    });
                }

                // This single save commits the template unlink and all re-pointings together; a
                // failure here reaches the catch, which removes the new item again.
                await db.SaveChangesAsync();
                return newCalcItemID;
            }
            catch (Exception ex)
            {
                // Any failure returns -1; a new line saved earlier is removed again.
                Console.WriteLine(ex);
                if (newItem != null)
                {
                    db.CalculationItem.Remove(newItem);
                    await db.SaveChangesAsync();
                }
                return -1;
            }
            finally
            {
                // Runs after the early return, the normal return and the -1 path alike, so a
                // once-off lock never outlives this call once it has been taken.
                if (lockInfo.OnceOff)
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
       
		}
	}
}
