/*
 * Renames calculation groups pasted from a data grid, one cell at a time, while holding a screen
 * lock. For each cell it loads the period's calc header, the company's RTLOB header and the
 * period's RTL header, and the RTLOB header's IsAccepted flag picks the path. When accepted, the
 * group under the current RTL header is renamed. If the previous period's RTL header holds a group
 * with the same GroupCode, a new group is created first, and the old group's items, RTL items, tax
 * journal items and RTL review comments are passed through InitHelper.ProxyWithCopyBack with the
 * new ID. Otherwise the RTLOB header's group is renamed directly.
 */
using RenveFen.Data;
using RenveFen.Framework;
using AutoMapper;
using System.Collections.Generic;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using System;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Logic.Comments;
using RenveFen.Logic.Global;
using RenveFen.Utilities;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;

namespace RenveFen.Logic
{
    public static partial class RTLLogic
    {
        public static async Task UpdateCalculationGroup(IRenveFenDbContext db,
            List<XmlDataGridMultiplePaste> cellValues, LockInfo lockInfo)
        {
            // The lock is taken before the try, so if this call throws, the finally block is never
            // reached and no lock is removed.
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                // SaveChangesAsync runs for each cell, so if a later cell throws, the changes for
                // earlier cells are already saved.
                foreach (var cell in cellValues)
                {
                    CalcHeader calcHeader = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, cell.TaxPeriodID);
                    RTLOBHeader RTLOBHeader = DatabaseSelector.SelectRTLOBHeaderByCompany(db, calcHeader.CompanyId);
                    RTLHeader lastRTLHeader = DatabaseSelector.SelectRTLHeaderByTaxPeriod(db, cell.TaxPeriodID);
                    // When accepted, the code edits the groups of the current RTL header; when not
                    // accepted, it edits the groups of the RTLOB header.
                    Boolean hasOob = RTLOBHeader.IsAccepted;

                    if (hasOob)
                    {

                        //Update calculation Item

                        var calcGroups = FetchHelper.SelectCalculationGroupsRTLByHeader(db, lastRTLHeader.RTLHeaderID);
                        // The group is found by the pasted cell's group ID among the groups of the
                        // period's latest RTL header.
                        var calcGroup = calcGroups.FilterItem((int)cell.GroupCalculationID);
                        var ps1tp = await DatabaseSelector.SelectTaxPeriod(db, cell.TaxPeriodID);
                        var tpre = FetchHelper.SelectTaxPeriodPreviousByTaxPeriod(db, ps1tp);
                        RTLHeader RTLHeaderPrevious = DatabaseSelector.SelectRTLHeaderByTaxPeriod(db, tpre.TaxPeriodID);
                        var calcGroupsPrevious = FetchHelper.SelectCalculationGroupsRTLByHeader(db, RTLHeaderPrevious.RTLHeaderID);
                        // The previous period's group is matched by GroupCode, and a nonzero
                        // CreatedByUserID on the result is the test that a match was found.
                        var exist = calcGroupsPrevious.FilterByCode(calcGroup.GroupCode);
                        // Create new Calculation Group, if the previous period already holds it
                        if (exist.CreatedByUserID != 0)
                        {
                            //get Old ID
                            int i = (int)cell.GroupCalculationID;
                            // The old ID is kept for the comment rename, while i is later replaced
                            // by the new group's ID.
                            int calcGroupIDOld = (int)cell.GroupCalculationID;
                            InitHelper.ProxyWithCopyBack<CalculationGroup>(calcGroup, cg => db.CalculationGroup.Create(), cg =>
                            {

                            });
                            var newCalcGroup = db.CalculationGroup.Create();
                            db.CalculationGroup.Add(newCalcGroup);
                            // Every listed field is copied from the old group, including
                            // RTLHeaderID and the page and item numbers, so the new group sits
                            // under the same header at the same position.
                            LogLogic.LogChange(db.TransactionID, newCalcGroup.CalculationGroupID, lockInfo.UserID, newCalcGroup, c =>
                            {
                                c.DisplayText = calcGroup.DisplayText;
                                c.CalculationGroupRemarks = calcGroup.CalculationGroupRemarks;
                                c.CalculationGroupStatus = calcGroup.CalculationGroupStatus;
                                c.CreationLocked = calcGroup.CreationLocked;
                                c.DeletionLocked = calcGroup.DeletionLocked;
                                c.GroupCode = calcGroup.GroupCode;
                                c.ItemNumber = calcGroup.ItemNumber;
                                c.PageNumber = calcGroup.PageNumber;
                                c.PageSubNumber = calcGroup.PageSubNumber;
                                c.ParentCalculationGroupID = calcGroup.ParentCalculationGroupID;
                                c.ParentItemNumber = calcGroup.ParentItemNumber;
                                c.ParentPageNumber = calcGroup.ParentPageNumber;
                                c.RTLHeaderID = calcGroup.RTLHeaderID;
                            });
                            // This save happens before newCalcGroup.CalculationGroupID is read
                            // into i and into the item lambdas below.
                            await db.SaveChangesAsync();

                            i = newCalcGroup.CalculationGroupID;
                            var itemsOld = FetchHelper.SelectCalculationItemsRTLByRTLHeader(db, lastRTLHeader.RTLHeaderID);
                            // Only the calculation items of the current RTL header that belong to
                            // the old group get the new group's ID.
                            foreach (var item in itemsOld)
                            {
                                if (item.CalculationGroupID == (int)cell.GroupCalculationID)
                                {
                                    CalculationItem ciOld = item;
                                    InitHelper.ProxyWithCopyBack<CalculationItem>(ciOld, ci => db.CalculationItem.Create(), ci =>
                                    {
                                        ci.CalculationGroupID = newCalcGroup.CalculationGroupID;
                                    });
                                }
                            }
                            // RTL items are filtered with Where before the loop, while the other
                            // collections are filtered inside their loops; both select rows of the
                            // old group.
                            var itemsOldRtl = DatabaseSelector.SelectRTLItems(db, lastRTLHeader.RTLHeaderID).Where(s => s.CalculationGroupID == (int)cell.GroupCalculationID);
                            foreach (var item in itemsOldRtl)
                            {
                                RTLItem RTLItem = item;
                                InitHelper.ProxyWithCopyBack<RTLItem>(RTLItem, ri => db.RTLItem.Create(), ri =>
                                {
                                    ri.CalculationGroupID = newCalcGroup.CalculationGroupID;
                                });
                            }

                            // Tax journal items are fetched by tax period, not by RTL header, and
                            // then narrowed to the old group.
                            var itemsJournol = FetchHelper.SelectTaxJournalItemsByTaxPeriod(db, cell.TaxPeriodID);
                            foreach (var item in itemsJournol)
                            {
                                if (item.CalculationGroupID == (int)cell.GroupCalculationID)
                                {
                                    TaxJournalItem tjOld = item;
                                    InitHelper.ProxyWithCopyBack<TaxJournalItem>(tjOld, tj => db.TaxJournalItem.Create(), tj =>
                                    {
                                        tj.CalculationGroupID = newCalcGroup.CalculationGroupID;
                                    });
                                }
                            }

                            //Update Calcreview item

                            var calctypeRTL = DatabaseSelector.SelectCalculationTypeByCode(db, "RTL");
                            // Only review comments for this period under the calculation type with
                            // code RTL are moved to the new group.
                            var alcreview = DatabaseSelector.SelectCalcReviewCommentsByTaxPeriodAndCalcType(db, cell.TaxPeriodID,calctypeRTL.CalculationTypeID);
                            foreach (var item in alcreview)
                            {
                                if (item.CalculationGroupID == (int)cell.GroupCalculationID)
                                {
                                    CalcReviewComment crOld = item;
                                    InitHelper.ProxyWithCopyBack<CalcReviewComment>(crOld, tj => db.CalcReviewComment.Create(), tj =>
                                    {
                                        tj.CalculationGroupID = newCalcGroup.CalculationGroupID;
                                    });
                                }
                            }
                            // One save commits the changed items, RTL items, journal items and
                            // review comments together.
                            await db.SaveChangesAsync();
                            // calcGroup is reloaded by the new ID, so the rename below applies to
                            // the new group and not to the old one.
                            calcGroup = DatabaseSelector.SelectCalculationGroup(db, i);
                            // Comment items are moved from the old group ID to the new one and
                            // given the pasted text.
                            CommentsLogic.RenameCommentItemGroup(db, cell.TaxPeriodID, calcGroupIDOld , i, cell.CellDisplaytext);
                        }
                        // Both accepted cases reach this line; when no match was found, the
                        // existing group is renamed in place.
                        CalculationGroup calcGroupNew = calcGroup;
                        InitHelper.ProxyWithCopyBack<CalculationGroup>(calcGroupNew, cg => db.CalculationGroup.Create(), cg =>
                        {
                            cg.DisplayText = cell.CellDisplaytext;
                        });

                        await db.SaveChangesAsync();

                    }
                    else
                    {
                        // Without an accepted RTLOB, the group is looked up among the RTLOB
                        // header's groups instead.
                        var obCalcGroups = FetchHelper.SelectCalculationGroupsRTLOBByRTLOBHeader(db, RTLOBHeader.RTLOBHeaderID);
                        var calcGroup = obCalcGroups.FilterItem((int)cell.GroupCalculationID);
                        CalculationGroup RTLOBCalcGroup = calcGroup;
                        InitHelper.ProxyWithCopyBack<CalculationGroup>(RTLOBCalcGroup, cg => db.CalculationGroup.Create(), cg =>
                        {
                            cg.DisplayText = cell.CellDisplaytext;
                        });
                        await db.SaveChangesAsync();
                        // The old and new IDs passed here are the same, because no group was
                        // created and only the display text changes.
                        CommentsLogic.RenameCommentItemGroup(db, cell.TaxPeriodID, calcGroup.CalculationGroupID  , calcGroup.CalculationGroupID  , cell.CellDisplaytext);
                    }
                }
            }
            finally
            {
                // Only once-off locks are released here; other locks stay held after the method
                // returns, whether it succeeded or threw.
                if (lockInfo.OnceOff == true)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }
    }
}
