/*
 * Creates and arranges the template-only "ghost" calculation items and groups, and the CTCItem
 * cells that belong to them. InitGhostItem and InitGhostGroup add a new active row with
 * ForTemplate set and save it straight away, so the database-generated key is on the returned
 * entity. The two cell builders use that key to produce unsaved cells for a CalcHeader: one cell
 * with no income category, then one cell per category id. MoveOldLossesToGhostLosses copies values
 * into such cells by category, and the shift methods raise sequence numbers to open a gap for new
 * rows.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;

namespace RenveFen.Logic
{
    public static partial class CalculationLogic
    {
        #region InitGhostItem

        /// <summary>
        /// Sets both created and modified dates from the local clock and returns the tracked
        /// entity, whose CalculationItemID is filled once SaveChanges completes.
        /// </summary>
        private static CalculationItem InitGhostItem(IRenveFenDbContext db, LockInfo lockInfo, int taxYearId, int calculationGroupId, int sequence, string displayText)
        {
            var newItem = new CalculationItem
            {
                CalculationGroupID = calculationGroupId,
                DisplayText = displayText,
                Active = true,
                Sequence = sequence,
                ForTemplate = true,
                TaxYearID = taxYearId,
                CreatedByUserID = lockInfo.UserID,
                ModifiedByUserID = lockInfo.UserID,
                DateCreated = DateTime.Now,
                DateModified = DateTime.Now
            };
            db.CalculationItem.Add(newItem);
            // SaveChanges commits every pending change on the context, not only this item.
            db.SaveChanges();

            return newItem;
        }

        #endregion InitGhostItem

        #region InitGhostGroup

        /// <summary>
        /// Unlike InitGhostItem, this sets no TaxYearID and no dates, and it enables AllowChildren
        /// and AllowSpecialIncome.
        /// </summary>
        private static CalculationGroup InitGhostGroup(IRenveFenDbContext db,
            LockInfo lockInfo,
            int templateId, int sequence, string groupCode, string displayText)
        {
            var newItem = new CalculationGroup
            {
                Sequence = sequence,
                GroupCode = groupCode,
                Active = true,
                CalculationTemplateID = templateId,
                DisplayText = displayText,
                AllowChildren = true,
                AllowSpecialIncome = true,
                ForTemplate = true,
                CreatedByUserID = lockInfo.UserID,
                ModifiedByUserID = lockInfo.UserID
            };
            db.CalculationGroup.Add(newItem);
            db.SaveChanges();

            return newItem;
        }

        #endregion

        #region AddNewCellToGhostItem

        /// <summary>
        /// Returns 1 + n cells and adds none of them to the context, so the caller has to persist
        /// them. For example, ids [3, 7] give three cells with category null, 3 and 7. A repeated
        /// id gives a repeated cell. The target item's key is read, so the item needs to be saved
        /// first, as InitGhostItem does.
        /// </summary>
        private static List<CTCItem> AddGhostItemIncomeCategoryCells(CalcHeader calcHeader, CalculationItem targetGhostItem,
            List<int> companyIncomeCategoryIds,
            LockInfo lockInfo)
        {
            var cells = new List<CTCItem>();
            var ctcItem = new CTCItem
            {
                CalcHeaderID = calcHeader.Id,
                CalculationGroupID = targetGhostItem.CalculationGroupID,
                CalculationItemID = targetGhostItem.CalculationItemID,
                CompanyIncomeCategoryID = null,
                CreatedByUserID = lockInfo.UserID,
                ModifiedByUserID = lockInfo.UserID
            };

            cells.Add(ctcItem);

            // Write out a cell for each Ghost Item Income Category
            cells.AddRange(companyIncomeCategoryIds.Select(x => new CTCItem
            {
                CalcHeaderID = calcHeader.Id,
                CalculationGroupID = targetGhostItem.CalculationGroupID,
                CalculationItemID = targetGhostItem.CalculationItemID,
                CompanyIncomeCategoryID = x,
                CreatedByUserID = lockInfo.UserID,
                ModifiedByUserID = lockInfo.UserID
            }));

            return cells;
        }

        /// <summary>
        /// Same shape as AddGhostItemIncomeCategoryCells, but CalculationItemID is null, so the
        /// cells are tied to the group rather than to an item.
        /// </summary>
        private static List<CTCItem> AddGhostItemIncomeCategoryCellsGroupHeader(CalcHeader calcHeader, CalculationItem targetGhostItem,
            List<int> companyIncomeCategoryIds,
            LockInfo lockInfo)
        {
            var cells = new List<CTCItem>();
            var ctcItem = new CTCItem
            {
                CalcHeaderID = calcHeader.Id,
                CalculationGroupID = targetGhostItem.CalculationGroupID,
                CalculationItemID = null,
                CompanyIncomeCategoryID = null,
                CreatedByUserID = lockInfo.UserID,
                ModifiedByUserID = lockInfo.UserID
            };

            cells.Add(ctcItem);
            cells.AddRange(companyIncomeCategoryIds.Select(x => new CTCItem
            {
                CalcHeaderID = calcHeader.Id,
                CalculationGroupID = targetGhostItem.CalculationGroupID,
                CalculationItemID = null,
                CompanyIncomeCategoryID = x,
                CreatedByUserID = lockInfo.UserID,
                ModifiedByUserID = lockInfo.UserID
            }));

            return cells;
        }

        #endregion AddNewCellToGhostItem

        #region Move OldLosses To GhostLosses

        /// <summary>
        /// Cells are matched on CompanyIncomeCategoryID alone, and a null category matches the
        /// null-category cell. If two ghost cells share a category, only the first one receives
        /// values. If two old cells share a category, the later one overwrites the earlier.
        /// </summary>
        private static void MoveOldLossesToGhostLosses(IReadOnlyCollection<CTCItem> ghostCells, List<CTCItem> oldCells)
        {
            foreach (var cell in oldCells)
            {
                var item = ghostCells.FirstOrDefault(x =>
                    x.CompanyIncomeCategoryID == cell.CompanyIncomeCategoryID);

                if (item != null)
                {
                    item.CalculationValue = cell.CalculationValue;
                    item.FCCalculationValue = cell.FCCalculationValue;
                }
                else
                {
                    // An unmatched old cell is only logged at verbose level, and its values are
                    // dropped.
                    Serilog.Log.Verbose("Roll Forward: Move Assessable Losses Brought Forward, Missed Cell CatID: " +
                                        cell.CompanyIncomeCategoryID);
                }
            }
        }
        #endregion Move OldLosses To GhostLosses

        #region Shift Sequence Numbers

        private static void ShiftItemSequenceNumbers(IRenveFenDbContext db, IEnumerable<CalculationItem> items, int fromSequence, int shiftAmount)
        {
            // A shifted item stays at or above fromSequence. For example, sequences 1, 2, 3 with
            // fromSequence 2 and shiftAmount 1 become 1, 3, 4, which leaves 2 free.
            foreach (var item in items.Where(x => x.Sequence >= fromSequence))
            {
                item.Sequence += shiftAmount;
                // The value is also written to the context's own instance of the row, found with
                // First, which throws if the row is absent. It is then saved once per item.
                db.CalculationItem.First(x => x.CalculationItemID == item.CalculationItemID).Sequence =
                    item.Sequence;

                // must save to not get an Optimistic concurrency issue with referenced tables
                db.SaveChanges();
            }
        }

        /// <summary>
        /// Only the in-memory objects are changed. Nothing is saved here, so the change reaches the
        /// database only if these groups are tracked by a context the caller saves.
        /// </summary>
        private static void ShiftGroupSequenceNumbers(IEnumerable<CalculationGroup> groups, int fromSequence, int shiftAmount)
        {
            foreach (var item in groups.Where(x => x.Sequence >= fromSequence))
            {
                item.Sequence += shiftAmount;
            }
        }
        #endregion Shift Sequence Numbers
    }
}
