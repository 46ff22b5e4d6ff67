/*
 * Applies grid edits to GLR items and journals: captured amounts, descriptions and free-text
 * additional data. The two multi-cell methods take the screen lock with AccessLogic.GetLockOrFail
 * before touching rows, then release a once-off lock in a finally block whether the work succeeds
 * or throws. Captured amounts are rounded to the configured decimal places and written only when
 * they differ, and the header is recalculated once after the loop. Description edits are checked
 * against other items under the same header, and the rejected texts are returned. The
 * additional-data methods write one field and save, with no lock.
 */
#region using

using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;

#endregion

namespace RenveFen.Logic.Calculations.Accrual.GLR
{
    public static partial class GeneralLedgerReconLogic
    {
        /// <summary>
        /// Shared by every method below; each one traces entry and leave, and on failure logs the
        /// exception before rethrowing it.
        /// </summary>
        static LoggerAdapter log = LogManagerAdapter.GetLogger(typeof (GeneralLedgerReconLogic));

        #region Capture passthrough

        #region UpdateGlrCapturedValue

        /// <summary>
        /// Update GLRItem Captured Value for the provided cells
        /// </summary>
        /// <param name="db"></param>
        /// <param name="cellValues"></param>
        /// <param name="lockInfo"></param>
        /// <returns>void</returns>
        public static async Task UpdateGLRCapturedValue(IRenveFenDbContext db, List<XmlDataGridMultiplePaste> cellValues, LockInfo lockInfo)
        {
            // Start timestamp that TraceLeave uses with the end timestamp to measure duration; the
            // null name and value arrays mean no arguments are traced.
            long traceStart = Stopwatch.GetTimestamp();
            string[] traceNames = null;
            object[] traceValues = null;
            log.TraceEnter("UpdateGLRCapturedValue(IRenveFenDbContext, List`1, LockInfo)", new [] { Tuple.Create("traceLevel", "1")}, traceNames, traceValues);
            try
            {
                // Starts as a blank item so it is never null after the loop; with an empty
                // cellValues list, the recalculation below gets this blank item's default
                // GLRHeaderID.
                GLRItem item = new GLRItem();

                // Taken before the inner try, so if getting the lock fails the finally block never
                // tries to remove a lock that was not obtained.
                await AccessLogic.GetLockOrFail(db, lockInfo);

                try
                {
                    foreach (XmlDataGridMultiplePaste cell in cellValues)
                    {
                        // The last item loaded also supplies the header for the single
                        // recalculation after the loop, so the cells are expected to share one
                        // header.
                        item = DatabaseSelector.TrackGLRItem(db, cell.CalculationItemID);

                        // Decimal places are read for each cell; with 2 places, a pasted 12.346
                        // becomes 12.35 before any comparison.
                        int decimals = await GlobalLogic.GetDecimalPlaces(db);
                        cell.CellValue = Math.Round(cell.CellValue, decimals);

                        // IsFC chooses whether the foreign-currency amount or the base captured
                        // amount is compared. Because comparison follows rounding, pasting 12.346
                        // over a stored 12.35 counts as unchanged and is skipped.
                        if ((cell.IsFC && item.FCCapturedAmount != cell.CellValue) || (!cell.IsFC && item.CapturedAmount != cell.CellValue))
                        {
                            // The header is needed only for its TaxPeriodID, which scopes the
                            // Excel metadata lookup.
                            GLRHeader cb = DatabaseSelector.SelectGLRHeader(db, item.GLRHeaderID);
                            // Metadata for the tax period ("TP") is narrowed to GLR rows and then
                            // to this item, and is passed to the passthrough with the new value.
                            List<ExcelMeta> em = DatabaseSelector.TrackExcelMetasByCalculationTypeAndID(db, "TP", cb.TaxPeriodID).FilterByItemType("GLR").FilterByItem(cell.CalculationItemID);

                            //Put new value in
                            UpdateGlrCapturedValuePassthrough(db, item, em, cell.IsFC, cell.CellValue, lockInfo);
                        }
                    }

                    // Runs once for all cells rather than per cell, and inside the try so a
                    // once-off lock is still removed if the calculation throws.
                    await CalculationLogic.CalculateGLR(db, item.GLRHeaderID, lockInfo);
                }
                finally
                {
                    // Only once-off locks are released here; other locks are left in place for the
                    // caller.
                    if (lockInfo.OnceOff)
                        await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }

                log.TraceLeave("UpdateGLRCapturedValue(IRenveFenDbContext, List`1, LockInfo)", new [] { Tuple.Create("traceLevel", "1")}, traceStart, Stopwatch.GetTimestamp(), null, null);
            }
            catch(Exception exception)
            {
                log.TraceLeave("UpdateGLRCapturedValue(IRenveFenDbContext, List`1, LockInfo)", new [] { Tuple.Create("traceLevel", "1")}, traceStart, Stopwatch.GetTimestamp(), new [] { "$exception" }, new object[]
                {
                exception
                });
                // A bare throw keeps the original stack trace after the failure is logged.
                throw;
            }
        }
        #endregion

        #region UpdateGLRDescription
        /// <summary>
        /// Update GLRItem Description for the provided cells
        /// </summary>
        /// <param name="db"></param>
        /// <param name="cellValues"></param>
        /// <param name="lockInfo"></param>
        /// <returns>the descriptions that already exist</returns>
        public static async Task<List<string>> UpdateGLRDescription(IRenveFenDbContext db, List<XmlDataGridMultiplePaste> cellValues, LockInfo lockInfo)
        {
            long traceStart = Stopwatch.GetTimestamp();
            string[] traceNames = null;
            object[] traceValues = null;
            log.TraceEnter("UpdateGLRDescription(IRenveFenDbContext, List`1, LockInfo)", new [] { Tuple.Create("traceLevel", "1")}, traceNames, traceValues);
            try
            {
                // Collects pasted texts that clash with another item's description; these cells
                // are not updated.
                List<string> errors = new List<string>();

                await AccessLogic.GetLockOrFail(db, lockInfo);

                try
                {
                    foreach (XmlDataGridMultiplePaste cell in cellValues)
                    {
                        bool found = false;

                        // The edited item is loaded to find its header, and it is the object that
                        // the change log later modifies.
                        GLRItem item = DatabaseSelector.TrackGLRItem(db, cell.CalculationItemID);
                        // Scans every item under the same header, so descriptions must be unique
                        // only within one header.
                        foreach (GLRItem row in DatabaseSelector.SelectGLRItems(db, item.GLRHeaderID))
                        {
                            // The item itself is skipped, and an empty text never clashes, so
                            // clearing a description is always allowed.
                            if (row.GLRItemID != cell.CalculationItemID && cell.CellDisplaytext != string.Empty)
                            {
                                // Example: A is "Rent" and B is "Fees"; pasting "Rent" onto B
                                // matches A, so "Rent" is returned and B keeps "Fees". The text is
                                // added once for each matching row.
                                if (row.Description == cell.CellDisplaytext)
                                {
                                    errors.Add(cell.CellDisplaytext);
                                    found = true;
                                }
                            }
                        }

                        if (!found)
                        {
                            // The change goes through the change log with the user from the lock.
                            LogLogic.LogChange<GLRItem>(db.TransactionID, item.GLRItemID, lockInfo.UserID, item, 
                            delegate(GLRItem a)
                            {
                                a.Description = cell.CellDisplaytext;
                            });

                            // Saved per cell, so earlier cells stay saved even if a later cell
                            // fails.
                            await db.SaveChangesAsync();
                        }
                    }

                    // Logged inside the inner try so the trace is written before the finally block
                    // releases the lock.
                    log.TraceLeave("UpdateGLRDescription(IRenveFenDbContext, List`1, LockInfo)", new [] { Tuple.Create("traceLevel", "1")}, traceStart, Stopwatch.GetTimestamp(), new [] { "$returnType" }, 
                    new object[]
                    {
                    errors
                    });
                    return errors;
                }
                finally
                {
                    if (lockInfo.OnceOff)
                        await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
            catch(Exception exception)
            {
                log.TraceLeave("UpdateGLRDescription(IRenveFenDbContext, List`1, LockInfo)", new [] { Tuple.Create("traceLevel", "1")}, traceStart, Stopwatch.GetTimestamp(), new [] { "$exception" }, new object[]
                {
                exception
                });
                throw;
            }
        }
        #endregion

        #region UpdateGLRItemAdditionalData
        /// <summary>
        /// Writes newData as given, without a lock or a change-log entry. SingleAsync throws when
        /// no row or more than one row matches itemId, and that exception is logged and rethrown.
        /// </summary>
        public static async Task UpdateGLRItemAdditionalData(IRenveFenDbContext db, long itemId, string newData)
        {
            long traceStart = Stopwatch.GetTimestamp();
            string[] traceNames = null;
            object[] traceValues = null;
            log.TraceEnter("UpdateGLRItemAdditionalData(IRenveFenDbContext, Int64, String)", new [] { Tuple.Create("traceLevel", "1")}, traceNames, traceValues);
            try
            {
                (await db.GLRItem.SingleAsync((GLRItem x) => x.GLRItemID == itemId)).AdditionalData = newData;
                await db.SaveChangesAsync();
                log.TraceLeave("UpdateGLRItemAdditionalData(IRenveFenDbContext, Int64, String)", new [] { Tuple.Create("traceLevel", "1")}, traceStart, Stopwatch.GetTimestamp(), null, null);
            }
            catch(Exception exception)
            {
                log.TraceLeave("UpdateGLRItemAdditionalData(IRenveFenDbContext, Int64, String)", new [] { Tuple.Create("traceLevel", "1")}, traceStart, Stopwatch.GetTimestamp(), new [] { "$exception" }, new object[]
                {
                exception
                });
                throw;
            }
        }
        #endregion

        #region UpdateGLRJournalAdditionalData
        public static async Task UpdateGLRJournalAdditionalData(IRenveFenDbContext db, long journalId, string newData, bool credit)
        {
            long traceStart = Stopwatch.GetTimestamp();
            string[] traceNames = null;
            object[] traceValues = null;
            log.TraceEnter("UpdateGLRJournalAdditionalData(IRenveFenDbContext, Int64, String, Boolean)", new [] { Tuple.Create("traceLevel", "1")}, traceNames, traceValues);
            try
            {
                // As with items, SingleAsync throws unless exactly one journal has this ID.
                GLRJournal journal = await db.GLRJournal.SingleAsync((GLRJournal x) => x.GLRJournalID == journalId);

                // The credit flag picks which side's additional data is replaced; the other side
                // is untouched.
                if (credit)
                    journal.AdditionalDataCredit = newData;
                else
                    journal.AdditionalDataDebit = newData;

                await db.SaveChangesAsync();
                log.TraceLeave("UpdateGLRJournalAdditionalData(IRenveFenDbContext, Int64, String, Boolean)", new [] { Tuple.Create("traceLevel", "1")}, traceStart, Stopwatch.GetTimestamp(), null, null);
            }
            catch(Exception exception)
            {
                log.TraceLeave("UpdateGLRJournalAdditionalData(IRenveFenDbContext, Int64, String, Boolean)", new [] { Tuple.Create("traceLevel", "1")}, traceStart, Stopwatch.GetTimestamp(), new [] { "$exception" }, new object[]
                {
                exception
                });
                throw;
            }
        }
        #endregion
        
        #endregion
    }
}
