/*
 * Applies pasted grid cells to calculation item descriptions, TRRTC item values and TRRTC header
 * refined credits, each under a screen lock. The lock is taken before any change and, when
 * once-off, released in a finally block. Each method walks the pasted cells in order and saves
 * after every cell, so cells handled before a failure stay saved. The two value methods round each
 * value to the configured decimal places, pass it to a passthrough routine, then rerun the TRRTC
 * and journal calculations for the affected tax-return year.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using RenveFen.Tracer;
using RenveFen.Utilities;
using RenveFen.Utilities.Exceptions;

namespace RenveFen.Logic
{
    public static partial class TRRTCLogic
    {
        public static async Task UpdateCalculationItem(IRenveFenDbContext db, List<XmlDataGridMultiplePaste> cellValues, LockInfo lockInfo)
        {
            // The lock is taken outside the try, so if this throws, the finally block does not try
            // to remove a lock.
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                foreach (var cell in cellValues)
                {
                    var calculationItems = FetchHelper.SelectCalculationItemsCTCByTaxReturn(db, cell.TaxYearID);

                    var ctcModuleItem = calculationItems.FilterItem(cell.CalculationItemID);

                    foreach (var ctcItem in calculationItems.FilterByGroup(ctcModuleItem.CalculationGroupID))
                    {
                        // Exact, case-sensitive string comparison against the other items in the
                        // edited item's group.
                        if (ctcItem.DisplayText == cell.CellDisplaytext)
                            throw new ValidationException(
                                "There is already an existing item in this group with the same description.");
                    }

                    // Update the database
                    var calculationItem = DatabaseSelector.TrackCalculationItem(db, cell.CalculationItemID);
                    // The callback keeps the group and sequence at the tracked record's current
                    // values and sets only the display text.
                    LogLogic.LogChange(db.TransactionID, calculationItem.CalculationItemID, lockInfo.UserID, calculationItem, (newRecordValues) =>
                    {
                        newRecordValues.CalculationGroupID = calculationItem.CalculationGroupID;
                        newRecordValues.Sequence = calculationItem.Sequence;
                        newRecordValues.DisplayText = cell.CellDisplaytext;
                    });

                    // Saving per cell means a later duplicate leaves earlier cells already saved.
                    await db.SaveChangesAsync();

                }
            }
            finally
            {
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }

        public static async Task<bool> UpdateCellValue(IRenveFenDbContext db, List<XmlDataGridMultiplePaste> cellValues, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);
            var trrtcItem = new TRRTCItem();
            // With an empty cell list this default header ID is what gets selected for
            // recalculation.
            var trrtcHeaderID = trrtcItem.TRRTCHeaderID;

            try
            {
                foreach (var cell in cellValues)
                {
                    trrtcItem = DatabaseSelector.TrackTRRTCItem(db, cell.CalculationItemID);
                    // A zero creator ID is treated as no matching item; returning here skips the
                    // recalculation for cells already saved.
                    if (trrtcItem.CreatedByUserID == 0) // not matching the expected values, stop without success
                        return false;

                    var digits = await GlobalLogic.GetDecimalPlaces(db);
                    // For example, 12.3456 with two decimal places becomes 12.35.
                    cell.CellValue = Math.Round(cell.CellValue, digits);

                    UpdateCellValuePassthrough(db, trrtcItem, cell.CellValue, lockInfo);
                    // Only the header of the last processed cell is recalculated after the loop.
                    trrtcHeaderID = trrtcItem.TRRTCHeaderID;

                    await db.SaveChangesAsync();

                    trrtcItem = new TRRTCItem();
                }

                // Recalculation runs once after all cells, not per cell.
                var trrtcHeader = DatabaseSelector.SelectTRRTCHeader(db, trrtcHeaderID);
                await TRCalculationLogic.CalculateTRRTC(db, trrtcHeader.TRYearID, lockInfo);
                await TRCalculationLogic.CalculateTRJournal(db, trrtcHeader.TRYearID, lockInfo);
                return true;
            }
            finally
            {
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }

        public static async Task<bool> UpdateTransitionalCreditRefined(IRenveFenDbContext db, List<XmlDataGridMultiplePaste> cellValues, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);
            // Stays 0 for an empty list; otherwise holds the last cell's year, which is the only
            // year recalculated.
            int tryearid = 0;
            try
            {
                foreach (var cell in cellValues)
                {
                    tryearid = cell.TaxYearID;
                    var trrtcHeader = DatabaseSelector.TrackTRRTCHeaderByTRYear(db, cell.TaxYearID);
                    if(trrtcHeader.CreatedByUserID == 0) // not matching the expected values, stop without success
                        return false;

                    var digits = await GlobalLogic.GetDecimalPlaces(db);
                    cell.CellValue = Math.Round(cell.CellValue, digits);

                    // A false result stops the batch before saving this cell's change and before
                    // recalculation.
                    if (UpdateTransitionalCreditRefinedPassthrough(db, trrtcHeader, cell.CellValue, lockInfo) == false)
                    {
                        return false;
                    }

                    await db.SaveChangesAsync();
                }

                await TRCalculationLogic.CalculateTRRTC(db, tryearid, lockInfo);
                await TRCalculationLogic.CalculateTRJournal(db, tryearid, lockInfo);
                return true;
            }
            finally
            {
                // Runs on success, on a false return and on exceptions, so a once-off lock is
                // always released after it was taken.
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }
    }
}
