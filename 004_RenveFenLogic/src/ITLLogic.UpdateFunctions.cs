using System.Linq;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Logic.Comments;
using RenveFen.Utilities;
using RenveFen.Utilities.Exceptions;

namespace RenveFen.Logic
{
    public static partial class CTLLogic // ITLLogic before the ITL->CTL rename: only _detachCTLItem is built from this file (its other members are OTHER_VERSION)
    {
#if OTHER_VERSION // ITL copy (before the ITL->CTL rename); the copy meant to build is CTLLogic.UpdateCalculationGroup.cs (the client sends cellValues)
        /// <summary>
        /// Updates the calc group.
        /// </summary>
        /// <param name="db">The database</param>
        /// <param name="taxPeriodID">The tax period identifier.</param>
        /// <param name="calculationGroupID">The calculation group identifier.</param>
        /// <param name="displayText">The display text.</param>
        /// <param name="lockInfo">The lock information.</param>
        public static void UpdateCalculationGroup(
            IRenveFenDbContext db,
            int taxPeriodID,
            int calculationGroupID,
            string displayText,
            LockInfo lockInfo)
        {
            // Taken before the try on purpose. If the lock can't be had, nothing is read or
            // changed and the finally block does not run.
            AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                // NOTE: Business Rule:
                // Group key has changed - items in the ITL in this years SSR may have been
                // created using a calculation group that has the same key but does not have the same DisplayText
                // Operation required is for ALL items in that same calculation group key but have the old
                // display text to be updated to the new display text, creating necessary calculation group
                // entries in this years SSR where necessary

                // Get the current CalcHeader for the selected Tax Period 
                var calcHeader = DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, taxPeriodID);
                var oBHeader = DatabaseSelector.SelectITLOBHeaderByCompany(db, calcHeader.CompanyID);

                // Get the ITLHeader for this ITL Calculation Group
                var itlHeader = DatabaseSelector.SelectITLHeaderByTaxPeriod(db, taxPeriodID);

                // NOTE: RENVEFEN-850 - Assess if an account is linked to an OB
                if (!oBHeader.IsAccepted)
                {
                    // While the opening-balance header is not accepted, the group is renamed in
                    // place on the opening-balance set. No clone is made and the comments keep the
                    // same group ID (old and new IDs passed are equal).
                    var calcGroup = EnumerableFilter.FilterItem(FetchHelper.SelectCalculationGroupsITLOBByITLOBHeader(db, oBHeader.ITLOBHeaderID), calculationGroupID);

                    calcGroup.ProxyWithCopyBack(
                        x => DatabaseSelector.TrackCalculationGroup(db, x.CalculationGroupID),
                        x => x.DisplayText = displayText);
                    db.SaveChanges();

                    CommentsLogic.RenameCommentItemGroup(db, calcHeader.TaxPeriodID, calcGroup.CalculationGroupID, calcGroup.CalculationGroupID, displayText);

                    // Returning here still runs the finally block, so a once-off lock is released.
                    return;
                }

                // Get the current Calculation Group
                var calcGroup2 = EnumerableFilter.FilterItem(FetchHelper.SelectCalculationGroupsITLByHeader(db, itlHeader.ITLHeaderID), calculationGroupID);

                // Get the existing calc groups for last years SSR (if none exist then can't update)
                var thisTaxPeriod = DatabaseSelector.SelectTaxPeriod(db, itlHeader.TaxPeriodID);
                // The previous period decides whether this group was user-created. Cloning depends
                // on that period's group, not this one.
                var lastTaxPeriod = FetchHelper.SelectTaxPeriodPreviousByTaxPeriod(db, thisTaxPeriod);
                var lastITLHeader = DatabaseSelector.SelectITLHeaderByTaxPeriod(db, lastTaxPeriod.TaxPeriodID);

                var lastYearCalcGroups = FetchHelper.SelectCalculationGroupsITLByHeader(db, lastITLHeader.ITLHeaderID);

                // Find last years calc group with the same code (key)
                var oldCalcGroup = EnumerableFilter.FilterByCode(lastYearCalcGroups, calcGroup2.GroupCode);

                // NOTE: If there is no log of the heading being created by a User, then it must still be in the DB and
                // therefore a Non My Business item (and must not be renamed)
                if (oldCalcGroup.CreatedByUserID != 0)
                {
                    // NOTE: Update items first then the calculation group - because modifying the calculation group will cause a rebind
                    // and all the grids will be recreated
                    var oriCalcGroupID = calculationGroupID;

                    // The original group keeps its text; only the clone carries the new text.

                    // Create the new calculation group as a clone of the original one, with the new text
                    var newCalcGroup = db.CalculationGroup.Create();
                    db.CalculationGroup.Add(newCalcGroup);
                    // The clone keeps the same GroupCode and header, so later key lookups by code
                    // find it. The original row stays as it was for earlier periods.
                    LogLogic.LogChange(db.TransactionID, newCalcGroup.CalculationGroupID, lockInfo.UserID, newCalcGroup, x =>
                    {
                        x.ITLHeaderID = calcGroup2.ITLHeaderID;
                        x.GroupCode = calcGroup2.GroupCode;
                        x.DisplayText = displayText;
                        x.CreatedByUserID = lockInfo.UserID;
                    });
                    // Saved at once, so the clone's ID read below is its stored one.
                    db.SaveChanges();

                    // Move all the calc items to the new cloned heading
                    var newCalcHeadingID = newCalcGroup.CalculationGroupID;

                    // RENVEFEN-1361 - Be Nice: Take into account duplicated instruction names in the database
                    foreach (var itemToUpdate in FetchHelper.SelectCalculationItemsITLByITLHeader(db, itlHeader.ITLHeaderID))
                    {
                        // Only rows pointing at the original group ID move to the clone.
                        // Calculation items, ITL items, journal lines and review comments are
                        // moved the same way, so none is left on the original group.
                        if (itemToUpdate.CalculationGroupID == oriCalcGroupID)
                        {
                            itemToUpdate.ProxyWithCopyBack(
                                x => DatabaseSelector.TrackCalculationItem(db, x.CalculationItemID),
                                x => x.CalculationGroupID = newCalcGroup.CalculationGroupID);
                        }
                    }

                    var itlItems = DatabaseSelector.SelectITLItems(db, itlHeader.ITLHeaderID);

                    // RENVEFEN-1361 - Be Nice: Take into account duplicated instruction names in the database
                    foreach (var itemToUpdate in itlItems.Where(i => i.CalculationGroupID == oriCalcGroupID))
                    {
                        itemToUpdate.ProxyWithCopyBack(
                            x => DatabaseSelector.TrackITLItem(db, x.ITLItemID),
                            x => x.CalculationGroupID = newCalcGroup.CalculationGroupID);
                    }

                    // Journal lines are selected by this period only, so journal lines of earlier
                    // periods keep the original group.
                    var taxJournalItems = FetchHelper.SelectTaxJournalItemsByTaxPeriod(db, thisTaxPeriod.TaxPeriodID);

                    foreach (var taxJournalItem in taxJournalItems)
                    {
                        if (taxJournalItem.CalculationGroupID == oriCalcGroupID)
                        {
                            taxJournalItem.ProxyWithCopyBack(
                                x => DatabaseSelector.TrackTaxJournalItem(db, x.TaxJournalItemID),
                                x => x.CalculationGroupID = newCalcGroup.CalculationGroupID);
                        }
                    }

                    // Save the (un)changed comment items before moving them.
                    var calculationType = DatabaseSelector.SelectCalculationTypeByCode(db, "ITL");
                    var commentItems = DatabaseSelector.SelectCalcReviewCommentsByTaxPeriodAndCalcType(db, thisTaxPeriod.TaxPeriodID, calculationType.CalculationTypeID);

                    foreach (var commentItem in commentItems)
                    {
                        if (commentItem.CalculationGroupID == oriCalcGroupID)
                        {
                            commentItem.ProxyWithCopyBack(
                                x => DatabaseSelector.TrackCalcReviewComment(db, x.CalcReviewCommentID),
                                x => x.CalculationGroupID = newCalcGroup.CalculationGroupID);
                        }
                    }

                    // So many saves for safety sake. We rename the comments before they are moved, so I've set it to save explicitly.
                    db.SaveChanges();

                    // Now move the comments over to the new heading
                    CommentsLogic.RenameCommentItemGroup(db, calcHeader.TaxPeriodID, calcGroup2.CalculationGroupID, newCalcHeadingID, newCalcGroup.DisplayText);

                    // Fetch the calculation group after the changes was saved, as the changes no longer go through this logic,
                    // so we want to be sure we can get the desired changes if this function is called multiple times.
                    calcGroup2 = DatabaseSelector.SelectCalculationGroup(db, newCalcHeadingID);

                }
                else
                {
                    // Perform the non-various and non-vanishing comment move on accounts that are not My Business accounts. 
                    CommentsLogic.RenameCommentItemGroup(
                        db,
                        calcHeader.TaxPeriodID,
                        calcGroup2.CalculationGroupID,
                        calcGroup2.CalculationGroupID,
                        displayText);
                }

                // In the clone branch, the clone already carries displayText, so this only
                // confirms it. In the other branch, this is the actual in-place rename.
                calcGroup2.ProxyWithCopyBack(
                    x => DatabaseSelector.TrackCalculationGroup(db, x.CalculationGroupID),
                    x => x.DisplayText = displayText);

                db.SaveChanges();
            }
            finally
            {
                // This runs even when a step above throws, so a once-off lock never outlives the
                // call. A failure inside GetLockOrFail happens before the try, so this removal is
                // skipped in that case.
                if (lockInfo.OnceOff)
                    LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }
#endif

        /// <summary>
        /// Detaches the ITL item.
        /// </summary>
        /// <param name="db">The database</param>
        /// <param name="itlHeaderID">The ITL header identifier.</param> 
        /// <param name="calculationItemID">The calculation item identifier.</param>
        /// <param name="lockInfo">The lock information.</param>
        /// <returns>The updated Calc Item ID, if it had been changed (generated).</returns>
        /// <exception cref="IRenveFenException"></exception>
        private static async System.Threading.Tasks.Task<long> _detachCTLItem(
            IRenveFenDbContext db,
            int itlHeaderID,
            long calculationItemID,
            LockInfo lockInfo)
        {
            // This takes the lock again although UpdateCalculationItem already holds it. With a
            // once-off lock, this method's finally removes it before the caller's remaining steps
            // and save.
            await AccessLogic.GetLockOrFail(db, lockInfo);

            // Defaults to the given ID, so a group that was not user-created returns the same item
            // ID, with no clone.
            var result = calculationItemID;

            try
            {
                // NOTE: Business Rule:
                // Item key has changed - item may not exist in past SSRs hence it's a new item
                // and must be cloned into any and all existing SSR and have the correct new key.

                var itlHeader = DatabaseSelector.SelectCTLHeader(db, itlHeaderID);

                var calculationItems = FetchHelper.SelectCalculationItemsCTLByCTLHeader(db, itlHeaderID);
                var calculationItem = EnumerableFilter.FilterItem(calculationItems, calculationItemID);

                // Get the existing calc groups for the earliest SSR (if none exist then can't update)
                var thisTaxPeriod = await DatabaseSelector.SelectTaxPeriod(db, itlHeader.TaxPeriodID);
                var lastTaxPeriod = FetchHelper.SelectTaxPeriodPreviousByTaxPeriod(db, thisTaxPeriod);
                var lastITLHeader = DatabaseSelector.SelectCTLHeaderByTaxPeriod(db, lastTaxPeriod.TaxPeriodID);

                var calcItemsFor1stYear = FetchHelper.SelectCalculationItemsCTLByCTLHeader(db, lastITLHeader.CTLHeaderID);
                var oldCalcItem = EnumerableFilter.FilterItem(calcItemsFor1stYear, calculationItemID);

                // Check to see if this is a non My Business Account
                // Do not create copies for Non My Busines Accounts
                if (oldCalcItem.CreatedByUserID != 0)
                {
                    // Every item of the group is cloned; the ITL items linked to each move to its
                    // clone, and only the period's ITL review comments move with them.
                    var itlItems = DatabaseSelector.SelectCTLItems(db, itlHeaderID);
                    result = CalculationLogic.DetachGroupItems(db, EnumerableFilter.FilterByGroup(calculationItems, calculationItem.CalculationGroupID),
                        calculationItemID, itlHeader.TaxPeriodID, "CTL", lockInfo,
                        (oldID, newID) =>
                        {
                            foreach (var item in itlItems.Where(i => i.CalculationItemID == oldID))
                            {
                                item.ProxyWithCopyBack(
                                    x => DatabaseSelector.TrackCTLItem(db, x.CTLItemID),
                                    x => x.CalculationItemID = newID);
                            }
                        },
                        moveCommentsAndDocuments: false);
                }
            }
            finally
            {
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }

            return result;
        }

#if OTHER_VERSION // ITL copy (before the ITL->CTL rename); the copy meant to build is CTLLogic.UpdateCalculationItem.cs (the client sends cellValues)
        /// <summary>
        /// Updates the ITL item.
        /// </summary>
        /// <param name="db">The database.</param>
        /// <param name="taxPeriodID">The tax period identifier.</param>
        /// <param name="calculationItemID">The calculation item identifier.</param>
        /// <param name="displayText">The display text.</param>
        /// <param name="lockInfo">The lock information.</param>
        public static void UpdateCalculationItem(
            IRenveFenDbContext db,
            int taxPeriodID,
            long calculationItemID,
            string displayText,
            LockInfo lockInfo)
        {
            AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                // Get the current CalcHeader for the selected Tax Period 
                var calcHeader = DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, taxPeriodID);

                // Get the current calculation item and calc groups
                var calcItem2 = DatabaseSelector.TrackCalculationItem(db, calculationItemID);
                // The old text and group are captured before any change, because
                // RenameCommentItemName needs them to find the existing comment thread.
                var cCDisplayText = calcItem2.DisplayText; // Used for threading comments
                var cCGroupID = calcItem2.CalculationGroupID;

                // Get the ITLHeader for this ITL Calculation Group
                var itlHeader = DatabaseSelector.SelectITLHeaderByTaxPeriod(db, taxPeriodID);

                // Get the company
                var thisOB = DatabaseSelector.SelectITLOBHeaderByCompany(db, calcHeader.CompanyID);

                // NOTE: RENVEFEN-850 - Assess if an account is linked to an OB
                if (thisOB.IsAccepted)
                {
                    // NOTE: SPoon feed them
                    foreach (var ci in FetchHelper.SelectCalculationItemsITLByITLHeaderAndGroup(db, itlHeader.ITLHeaderID, calcItem2.CalculationGroupID))
                    {
                        // This is an exact, case-sensitive comparison that includes the item
                        // itself. Renaming an item to its current text therefore fails too.
                        if (ci.DisplayText == displayText)
                        {
                            throw new ValidationException($"There is already an existing item in this group with the same description.");
                        }
                    }

                    // RENVEFEN-664
                    // Business rule on Item Key change - Detach
                    // Set new Calc Item ID in case it's generated and so that we can update the comments thread to use the new ID
                    var newCalculationItemID = _detachITLItem(db, itlHeader.ITLHeaderID, calculationItemID, lockInfo);

                    // Get the updated calculation item
                    calcItem2 = DatabaseSelector.TrackCalculationItem(db, newCalculationItemID);

                    // Update other parts of SSR
                    LogLogic.LogChange(db.TransactionID, calcItem2.CalculationItemID, lockInfo.UserID, calcItem2, x => x.DisplayText = displayText);

                    // Finalise the change to this calc item
                    CommentsLogic.RenameCommentItemName(db, taxPeriodID, calculationItemID, newCalculationItemID, displayText, cCGroupID, cCDisplayText);
                }
                else
                {
                    // NOTE: RENVEFEN-1361 - SPoon feed them, especially when they came here for Non-Backwards compatible instruction names.
                    foreach (var ci in FetchHelper.SelectCalculationItemsITLOBByITLOBHeaderAndGroup(db, thisOB.ITLOBHeaderID, calcItem2.CalculationGroupID))
                    {
                        // The uniqueness check here runs against the opening-balance items of the
                        // same group ID, not this period's ITL items.
                        if (ci.DisplayText == displayText)
                        {
                            throw new ValidationException($"There is already an existing item in this group with the same description.");
                        }
                    }

                    // The rename is in place with no clone, so the item keeps its ID.
                    LogLogic.LogChange(db.TransactionID, calcItem2.CalculationItemID, lockInfo.UserID, calcItem2, x => x.DisplayText = displayText);

                    // Finalise the change to this calc item
                    CommentsLogic.RenameCommentItemName(db, taxPeriodID, calculationItemID, calcItem2.CalculationItemID, displayText, cCGroupID, cCDisplayText);
                }

                // A single save commits the rename and the comment changes together.
                db.SaveChanges();
            }
            finally
            {
                if (lockInfo.OnceOff)
                    LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }
#endif
    }
}
