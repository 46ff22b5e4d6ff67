/*
 * Applies pasted grid edits and a fixed-rebate percentage change to calculation data, each under a
 * screen lock taken by AccessLogic.GetLockOrFail. A once-off lock is released in a finally block,
 * so it is freed on success, early return or exception. Display-text pastes are written through a
 * field-limited AutoMapper map and logged via LogLogic.LogChange. Value edits and rebate changes
 * are saved first, then CalculateTRCTC and CalculateTRJournal rerun for the affected year, in that
 * order.
 */
using AutoMapper;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using RenveFen.Tracer.Serilog;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;

namespace RenveFen.Logic
{
    public static partial class TRCTCLogic
    {
        /// <summary>
        /// The mapper that copies a pasted grid cell onto the calculation item it names: only the
        /// pasted display text is written (as CTCLogic.UpdateCalculationItem sets DisplayText).
        /// </summary>
        private static class AutoMapperFactory
        {
            /// <summary>
            /// ForAllOtherMembers ignores every other member, so mapping onto a tracked entity
            /// leaves its keys, group and values untouched.
            /// </summary>
            private static readonly IMapper dbUpdate = new MapperConfiguration(cfg =>
                cfg.CreateMap<XmlDataGridMultiplePaste, CalculationItem>()
                   .ForMember(d => d.DisplayText, o => o.MapFrom(c => c.CellDisplaytext))
                   .ForAllOtherMembers(o => o.Ignore())).CreateMapper();

            /// <summary>
            /// The mapper is built once in the static initializer and the same instance is returned
            /// on every call.
            /// </summary>
            internal static IMapper DBUpdate() => dbUpdate;
        }

        public static async Task<List<string>> UpdateCalculationItem(IRenveFenDbContext db, List<XmlDataGridMultiplePaste> cellValues, LockInfo lockInfo)
        {
            // The lock is taken before the try, so if it fails the finally block does not run and
            // no lock is removed.
            await AccessLogic.GetLockOrFail(db, lockInfo);
            var listOfNames = new List<string>();
            bool allEmptyCells = true;

            try
            {
                foreach (var cell in cellValues)
                {
                    // For each cell, all calculation items of the cell's tax year are fetched,
                    // then narrowed to the items in the target item's group.
                    var CS = FetchHelper.SelectCalculationItemsCTCByTaxReturn(db, cell.TaxYearID);
                    var calItem = EnumerableFilter.FilterItem(CS, cell.CalculationItemID);
                    var calItemByGroup = EnumerableFilter.FilterByGroup(CS, calItem.CalculationGroupID);

                    foreach (var calItemName in calItemByGroup)
                    {
                        // The pasted text counts as used when it exactly equals (case-sensitive)
                        // the display text of any item in that group; each match adds the text to
                        // the result once.
                        if (calItemName.DisplayText == cell.CellDisplaytext)
                        {
                            listOfNames.Add(cell.CellDisplaytext);
                            allEmptyCells = false; // Set flag to false if a used name is found
                        }
                    }

                    if (allEmptyCells) // Only proceed if allEmptyCells is true
                    {
                        var calcItem = DatabaseSelector.TrackCalculationItem(db, cell.CalculationItemID);
                        // The change is passed as a lambda, so LogLogic.LogChange applies the
                        // mapping to the tracked entity itself.
                        LogLogic.LogChange(db.TransactionID, calcItem.CalculationItemID, lockInfo.UserID, calcItem,
                            x =>
                            {
                                AutoMapperFactory.DBUpdate().Map(cell, x);
                            });

                        await db.SaveChangesAsync();
                        CS.Clear();
                        calItem = new CalculationItem();
                        calItemByGroup.Clear();
                        CS = null;
                        calItemByGroup = null;
                    }
                }

                // Returns the pasted names that matched existing display texts in their group; an
                // empty list means no match was found.
                return listOfNames;
            }
            finally
            {
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }      

        public static async Task<bool> UpdateCellValue(IRenveFenDbContext db, List<XmlDataGridMultiplePaste> cellValues, LockInfo lockInfo)
        {
            var TRTC = new TRCTCItem();
            await AccessLogic.GetLockOrFail(db, lockInfo);
            try
            {
                foreach (var cell in cellValues)
                {
                    TRTC = DatabaseSelector.TrackTRCTCItem(db, cell.CalculationItemID); // Get the actual value for TRTC
                    // Stops at the first item with CreatedByUserID of zero and returns false;
                    // cells saved before it stay saved, and no recalculation runs.
                    if (TRTC.CreatedByUserID == 0)//only execute fixed values
                    {
                        return false;
                    }

                    int decimalPlaces = await GlobalLogic.GetDecimalPlaces(db);  // Get the decimal places for rounding
                    // Math.Round rounds midpoints to even by default, so with 2 places 0.125
                    // becomes 0.12.
                    cell.CellValue = Math.Round(cell.CellValue, decimalPlaces);// Round the cell value to the configured decimal places

                    UpdateCellValuePassthrough(db, TRTC, cell.CellValue, lockInfo);

                    // Each cell is saved on its own before the next cell is read.
                    await db.SaveChangesAsync();
                }

                // Recalculation runs once after the loop, using the year of the last item
                // processed.
                await TRCalculationLogic.CalculateTRCTC(db, TRTC.TRYearID, lockInfo);
                await TRCalculationLogic.CalculateTRJournal(db, TRTC.TRYearID, lockInfo);
                return true;
            }
            finally
            {
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }

        public static async Task UpdateFixedRebatePercentage(IRenveFenDbContext db, int trFixedRebateID, decimal percentage, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);
            try
            {
                var trFixedRebate = DatabaseSelector.TrackTRFixedRebate(db, trFixedRebateID);
                LogLogic.LogChange(db.TransactionID, trFixedRebate.TRFixedRebateID, lockInfo.UserID, trFixedRebate,
                    x =>
                    {
                        x.Percentage = percentage;
                    });

                // The percentage is saved before the recalculations for that rebate's year run.
                await db.SaveChangesAsync();
                await TRCalculationLogic.CalculateTRCTC(db, trFixedRebate.TRYearID, lockInfo);
                await TRCalculationLogic.CalculateTRJournal(db, trFixedRebate.TRYearID, lockInfo);
            }
            finally
            {
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }


    }
}
