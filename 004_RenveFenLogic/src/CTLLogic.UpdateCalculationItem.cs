/*
 * Applies pasted display text, tag and formula to calculation items, one pasted cell at a time,
 * under a screen lock that is released at the end when it is marked once-off. For each cell the
 * company's opening-balance header decides the path. In the accepted path, a clash of names within
 * the group skips the cell. Otherwise the CTL item is detached and the copy is renamed. In the
 * other path the item is renamed in place. In both paths the change is logged, linked comments are
 * renamed and the result is saved before the next cell.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using AutoMapper;
using Serilog;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Comments;

namespace RenveFen.Logic
{
    public static partial class CTLLogic
    {
        // ── CTLLogic.UpdateCalculationItem ────────────────────────────────────────
        //
        // Renames calculation items (display-text / tag / formula).
        //   • Opening balance accepted     → detach the CTL item via _detachCTLItem and
        //                                    rename the detached item.
        //   • Opening balance not accepted → rename the item in place.
        // Returns a list of display-text strings that already exist in the group.
        //
        async public static Task<List<string>> UpdateCalculationItem(IRenveFenDbContext db, List<XmlDataGridMultiplePaste> cellValues, LockInfo lockInfo)
        {
            // The lock is taken outside the try, so the finally release runs only after the lock
            // has been obtained.
            await AccessLogic.GetLockOrFail(db, lockInfo);
            try
            {
                // In the accepted path a cell adds at most one entry, because of the break. The
                // other path can add the same text once per matching item.
                var duplicates = new List<string>();

                foreach (var cell in cellValues)
                {
                    var calcHeader = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, cell.TaxPeriodID);
                    var calculationItem = DatabaseSelector.TrackCalculationItem(db, cell.CalculationItemID);
                    // The old display text and group are captured before detaching, because
                    // calculationItem is later replaced by the detached copy.
                    // RenameCommentItemName needs the values from before the rename.
                    var currentDisplayText = calculationItem.DisplayText;
                    var fromCalculationGroupID = calculationItem.CalculationGroupID;

                    CTLHeader ctlHeader = DatabaseSelector.SelectCTLHeaderByTaxPeriod(db, cell.TaxPeriodID);
                    CTLOBHeader ctlobHeader = DatabaseSelector.SelectCTLOBHeaderByCompany(db, calcHeader.CompanyId);
                    // The opening-balance header is looked up by the company on the calc header,
                    // so cells from different tax periods can take different paths.
                    if (ctlobHeader.IsAccepted == true)
                    {
                        var isUnique = true;
                        // The match is an exact, case-sensitive string equality against items of
                        // the same group under this tax period's CTL header.
                        foreach (var matchedItem in FetchHelper.SelectCalculationItemsCTLByCTLHeaderAndGroup(db, ctlHeader.CTLHeaderID, calculationItem.CalculationGroupID))
                        {
                            if (matchedItem.DisplayText == cell.CellDisplaytext)
                            {
                                duplicates.Add(cell.CellDisplaytext);
                                isUnique = false;
                                break;
                            }
                        }

                        // A clash skips the cell entirely, with no detach, rename, comment change
                        // or save, and the loop moves on to the next cell.
                        if (!isUnique)
                        {
                            continue;
                        }

                        // The item is re-tracked by the returned id, so the rename below changes
                        // the detached copy and not the item it was detached from.
                        var detachedItemID = await _detachCTLItem(db, ctlHeader.CTLHeaderID, cell.CalculationItemID, lockInfo);

                        calculationItem = DatabaseSelector.TrackCalculationItem(db, detachedItemID);

                        // LogChange receives the tracked entity together with the edit to apply,
                        // and the edit sets all three fields from the cell.
                        LogLogic.LogChange(db.TransactionID, calculationItem.CalculationItemID, lockInfo.UserID, calculationItem,
                        ci =>
                        {
                            ci.DisplayText = cell.CellDisplaytext;
                            ci.Tag = cell.CalculationTag;
                            ci.Formula = cell.CellFormula;
                        });
                        // Passing both the original id and the detached id lets the comments
                        // follow the item from the old id to the new one.
                        CommentsLogic.RenameCommentItemName(db, cell.TaxPeriodID, cell.CalculationItemID, detachedItemID, cell.CellDisplaytext, fromCalculationGroupID, currentDisplayText);
                        // Each cell is saved on its own, so cells already processed stay saved if
                        // a later cell throws.
                        await db.SaveChangesAsync();
                    }
                    else
                    {
                        // In this path a match is only recorded. The rename below still goes ahead
                        // for the cell.
                        foreach (var matchedItem in FetchHelper.SelectCalculationItemsCTLOBByCTLOBHeaderAndGroup(db, ctlobHeader.CTLOBHeaderID, calculationItem.CalculationGroupID))
                        {
                            if (matchedItem.DisplayText == cell.CellDisplaytext)
                            {
                                duplicates.Add(cell.CellDisplaytext);
                            }
                        }

                        LogLogic.LogChange(db.TransactionID, calculationItem.CalculationItemID, lockInfo.UserID, calculationItem,
                        ci =>
                        {
                            ci.DisplayText = cell.CellDisplaytext;
                            ci.Tag = cell.CalculationTag;
                            ci.Formula = cell.CellFormula;
                        });
                        // The item is not detached here, so the same item is passed as both the
                        // old id and the new id.
                        CommentsLogic.RenameCommentItemName(db, cell.TaxPeriodID, cell.CalculationItemID, calculationItem.CalculationItemID, cell.CellDisplaytext, fromCalculationGroupID, currentDisplayText);
                        await db.SaveChangesAsync();
                    }
                }

                return duplicates;
            }
            finally
            {
                // A once-off lock is released both on a normal return and when an exception leaves
                // the method.
                if (lockInfo.OnceOff)
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
        }
    }
}
