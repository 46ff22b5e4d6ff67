using RenveFen.Data;
using System;
using RenveFen.Framework.Model;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Framework.Model.Entities;
using System.Web.UI.WebControls;
using System.Web.UI;
using RenveFen.Logic.Comments;
using RenveFen.Logic.Global;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;

namespace RenveFen.Logic
{
    public static partial class CTCLogic
    {
        public async static Task<List<string>> UpdateCalculationItem(IRenveFenDbContext db, List<XmlDataGridMultiplePaste> cellValues, LockInfo lockInfo)
        {
            /* Setup a lock and check a user has read/write rights.  All
             * tax code updates will be atomic. */
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                List<string> displayCTCNames = new List<string>();
                int recalcCTC = 0;
                var ctcCalcItem = new CalculationItem();
                bool trackCreate = false;
                bool mod = true;

                /* Retrieve XmlDataGridMultiplePaste "ref CalcHeaderID" */
                foreach (var cell in cellValues)
                {
                    // Only the header of the last cell is kept for the recalculation after the
                    // loop.
                    recalcCTC = cell.CalcHeaderID;
                    mod = true;

                    var calcHeader = await DatabaseSelector.SelectCalcHeader(db, cell.CalcHeaderID);

                    var calculationItems = FetchHelper.SelectCalculationItemsCTCByHeader(db, cell.CalcHeaderID);

                    // The pasted cell's TemplateCalculationID picks the source item, and its group
                    // limits which sibling names count as a match.
                    ctcCalcItem = EnumerableFilter.FilterItem(calculationItems, cell.TemplateCalculationID);

                    var ctcName = ctcCalcItem.DisplayText;
                    var ctcGroup = ctcCalcItem.CalculationGroupID;
                    var calculationItemByGroup = EnumerableFilter.FilterByGroup(calculationItems, ctcCalcItem.CalculationGroupID);

                    /* Retrieve the matching CalculationItem linked to the XmlDataGridMultiplePaste object
                     * The source "TemplateCalculationID" will match by group the destination new CellDisplayText*/
                    foreach (var ci in calculationItemByGroup)
                    {
                        /* If the source CELL already matches the CalculationItem,
                         * no object to duplicate, move on... */
                        if (ci.DisplayText == cell.CellDisplaytext)
                        {
                            displayCTCNames.Add(cell.CellDisplaytext);
                            mod = false;   // stop the duplicating
                            break;
                        }
                    }

                    if (mod == true)
                    {
                        /* If the CalculationItem doesn't exist in the collection, 
                         * then it's a new Disb name. */
                        var tempNewCtcCalcItem = await _detachCalculationItemWithNoDuplicate(db, cell.CalcHeaderID, cell.TemplateCalculationID, lockInfo);

                        // The detached item is kept before tracking so the comment rename below
                        // can still refer to it by its detached value.
                        var temp_id = tempNewCtcCalcItem;
                        ctcCalcItem = DatabaseSelector.TrackCalculationItem(db, tempNewCtcCalcItem);

                        LogLogic.LogChange(db.TransactionID, ctcCalcItem.CalculationItemID, lockInfo.UserID, ctcCalcItem,
                            (item) =>
                            {
                                item.CalculationGroupID = cell.GroupID;
                                item.DisplayText = cell.CellDisplaytext;
                                item.LinkedCalculationItemID = null;
                            }
                            );
                        // The old name and group are read before the item changes, so comments can
                        // be moved from the old name to the new one.
                        CommentsLogic.RenameCommentItemName(db, calcHeader.TaxPeriodId, cell.TemplateCalculationID, temp_id, cell.CellDisplaytext, ctcGroup, ctcName);
                        await db.SaveChangesAsync();
                        trackCreate = true;
                        // Clears the old name once it has been used, so it cannot carry over to
                        // the next cell.
                        ctcName = null;
                    }
                }

                // Disbursements are recalculated once after the loop and only when at least one
                // new item was created; if every paste matched an existing name, nothing is
                // recalculated.
                if (trackCreate)
                {
                    var calcHeader = await DatabaseSelector.SelectCalcHeader(db, recalcCTC);
                    // Only the item from the last pasted cell decides the group check, so a paste
                    // mixing groups recalculates disbursements only when that last item's group is
                    // "CTC_M".
                    if (DatabaseSelector.SelectCalculationGroup(db, ctcCalcItem.CalculationGroupID).GroupCode == "CTC_M")
                        await CalculationLogic.CalculateDisbs(db, calcHeader.TaxPeriodId, lockInfo);
                }

                return displayCTCNames;
            }
            finally
            {
                /* Finally, remove the lock */
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }

        /* Updated UpdateCellValue
         * Added addditional passthrough from UpdateCellValue so that we can log a "change" object
         * between a new CellXmlData and new base attributes (Unique names) */

        public async static Task<bool> UpdateCellValue(IRenveFenDbContext db, List<XmlDataGridMultiplePaste> cellValues, LockInfo lockInfo)
        {
            /* Setup a lock and check a user has read/write rights.  All
             * tax code updates will be atomic. */
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                var calcHeader = new CalcHeader();

                bool retVal = false;

                foreach (var cell in cellValues)
                {
                    var calculationItem = DatabaseSelector.TrackCTCItem(db, cell.CalculationItemID);

                    // A zero CreatedByUserID stops the whole batch and returns false. Cells saved
                    // earlier in the loop stay committed, and the totals and journal are not
                    // recalculated.
                    if (calculationItem.CreatedByUserID == 0)
                        return false;

                    /* Grabs the CalcItem, grab the newly modified CalcHeader */
                    calcHeader = await DatabaseSelector.SelectCalcHeader(db, calculationItem.CalcHeaderID);

                    /* We need to retrieve the CalcHeader and TaxPeriodID so that
                     * the passthrough can send the recalc messages DONT delete this */
                    var excelMeta = EnumerableFilter.FilterByItemTypeSubtypeAndID(DatabaseSelector.TrackExcelMetasByCalculationTypeAndID(db, "TP", calcHeader.TaxPeriodId), "CTC", string.Empty, cell.CalculationItemID);


                    UpdateCellValuePassthrough(db, calculationItem, excelMeta, cell.CellValue, lockInfo);

                    /* Commit a single destination CTC item data */
                    await db.SaveChangesAsync();
                }

                /* Calculate the CTC totals */
                await CalculationLogic.CalculateCTC(db, calcHeader.Id, lockInfo);
                /* Recalculate the journal, as a CTC has changed */
                await CalculationLogic.CalculateJournal(db, calcHeader.TaxPeriodId, lockInfo);
                retVal = true;

                return retVal;
            }
            finally
            {
                /* Finally, remove the lock */
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }

#if NOT_YET_COMPILING // needs CalculationLogic.CalculateFixedRebate, which is built nowhere
        public async static Task AddFixedRebate(IRenveFenDbContext db, decimal percentage, int fixedRebateID, LockInfo lockInfo)
        {
            /* Setup a lock and check a user has read/write rights.  All
             * tax code updates will be atomic. */
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                var fixedRebate = DatabaseSelector.TrackFixedRebate(db, fixedRebateID);
                var calcHeader = await DatabaseSelector.SelectCalcHeader(db, fixedRebate.CalcHeaderID);
                // A whole-number percentage is stored as a fraction, so 15 becomes 0.15.
                fixedRebate.Percentage = percentage / 100;
                // The logged change applies the same division, so the log and the stored value
                // agree.
                LogLogic.LogChange(db.TransactionID, fixedRebate.FixedRebateID, lockInfo.UserID, fixedRebate,
                                   (item) =>
                                   {
                                       item.Percentage = percentage / 100;
                                   }
                 );
                // This method has no SaveChangesAsync of its own, so the new percentage is written
                // only if the rebate calculation or a later save commits the tracked change.
                await CalculationLogic.CalculateFixedRebate(db, calcHeader.TaxPeriodId, lockInfo);

            }
            finally
            {
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }
#endif
    }
}
