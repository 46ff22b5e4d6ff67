using System;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using System.Xml.Linq;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using CBC = RenveFen.Framework.Model.Entities.CBC;

namespace RenveFen.Logic
{
    public static partial class CBCLogic
    {
        private static readonly LoggerAdapter Logger = LogManagerAdapter.GetLogger(typeof(CBCLogic));

        /// <summary>
        /// Builds the CBC grid for one company and tax period and returns it as a single XML
        /// string.
        /// </summary>
        public static async Task<string> GetCBCXML(
            this IRenveFenDbContext db,
            int companyID,
            int taxPeriodID,
            LockInfo lockInfo,
            string[] roles
        )
        {
            using (Logger.TraceMethodEnterLeave(ToStringHelper.GetCurrentMethodName()))
            {
                var (columnHeaders, mainGridContent) = await CBCLogic.CreateCBCXML(
                    db,
                    companyID,
                    taxPeriodID,
                    lockInfo,
                    roles
                );

                // The root element "u" holds the column headers first and the grid content second.
                var u = new XmlList("u");
                u.Add(columnHeaders);
                u.Add(mainGridContent);

                // DisableFormatting writes the XML without indentation or line breaks.
                var xmlStr = u.ToXML().ToString(SaveOptions.DisableFormatting);

                return xmlStr;
            }
        }

        /// <summary>
        /// Stores a new accumulated-earnings figure on the CBC for the tax period, under the
        /// caller's screen lock.
        /// </summary>
        public static async Task UpdateAccumulatedEarnings(
            this IRenveFenDbContext db,
            int taxPeriodID,
            decimal accumulatedEarnings,
            LockInfo lockInfo
        )
        {
            using (Logger.TraceMethodEnterLeave(ToStringHelper.GetCurrentMethodName()))
            {
                // Taken outside the try, so a failure to get the lock is thrown straight away and
                // never reaches the lock removal below.
                await AccessLogic.GetLockOrFail(db, lockInfo);

                Exception exception = null;

                try
                {
                    var CBC = DatabaseSelector.TrackCBCByTaxPeriod(db, taxPeriodID);

                    var decimalPlaces = await RenveFen.Logic.Calculations.Global.GlobalLogic.GetDecimalPlaces(db);

                    // The new value is set through LogLogic.LogChange so the change is recorded
                    // under the current transaction and user.
                    LogLogic.LogChange(
                        db.TransactionID,
                        CBC.CBCID,
                        lockInfo.UserID,
                        CBC,
                        x => x.AccumulatedEarnings = accumulatedEarnings
                    );

                    await db.SaveChangesAsync();
                }
                catch (Exception ex)
                {
                    exception = ex; // Capture the exception to be able to re-throw it later on
                }
                // This has to come before the rethrow below, otherwise a failed update would leave
                // the once-off screen lock in place.
                if (lockInfo.OnceOff) // Required to make sure the lock removed if an exception occurs
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
                if (exception != null)
                {
                    ExceptionDispatchInfo.Capture(exception).Throw(); // Re-throw exception with same stack trace as original exception
                }
            }
        }

#if OTHER_VERSION // the copy built is CBCLogic.cs (it sets AllowEdit and the *LineMode strings the model has); this one is written for another model (CBC.IncomeTaxPaidOverwritten/IncomeTaxAccruedOverwritten/ProfitBeforeTaxOverwritten exist nowhere)
        /// <summary>
        /// Sets or clears one manual-override flag on the CBC. In line mode "C" it also removes
        /// user-created worksheet mappings for that figure and recalculates the CBC.
        /// </summary>
        public static async Task UpdateAllowEdit(
            this IRenveFenDbContext db,
            int taxPeriodId,
            bool allowEdit,
            string CellLineMode,
            string CellChangedType,
            LockInfo lockInfo
        )
        {
            using (Logger.TraceMethodEnterLeave(ToStringHelper.GetCurrentMethodName()))
            {
                // Taken outside the try, so a failure to get the lock is thrown straight away and
                // never reaches the lock removal below.
                await AccessLogic.GetLockOrFail(db, lockInfo);

                Exception exception = null;

                try
                {
                    var CBC = DatabaseSelector.TrackCBCByTaxPeriod(db, taxPeriodId);
                    // At most one of the remove flags is set per call, matching the single
                    // override flag that changes.
                    Action<CBC> propertyToUpdate = null;
                    bool pull = false;
                    bool removeITP = false;
                    bool removeITA = false;
                    bool removePBT = false;

                    switch (CellChangedType)
                    {
                        case "CBCIncomeTaxPaid":
                            propertyToUpdate = x => x.IncomeTaxPaidOverwritten = allowEdit;
                            removeITP = true;
                            break;

                        case "CBCIncomeTaxAccrued":
                            propertyToUpdate = x => x.IncomeTaxAccruedOverwritten = allowEdit;
                            removeITA = true;
                            break;

                        case "CBCProfitBeforeTax":
                            propertyToUpdate = x => x.ProfitBeforeTaxOverwritten = allowEdit;
                            removePBT = true;
                            break;
                    }

                    // Mappings are removed and the CBC recalculated only when the line mode is
                    // "C"; in any other mode only the override flag is saved.
                    if (CellLineMode == "C")
                    {
                        pull = true;
                    }

                    // An unrecognised CellChangedType leaves everything unchanged, but the
                    // once-off lock is still released below.
                    if (propertyToUpdate != null)
                    {
                        // The assignment goes through LogLogic.LogChange instead of being made
                        // directly, so the change is recorded under the current transaction and
                        // user.
                        LogLogic.LogChange(db.TransactionID, CBC.CBCID, lockInfo.UserID, CBC, x => propertyToUpdate(x));

                        // The flag is saved before any mapping is touched, so if a later step
                        // throws, the flag change has already been written.
                        await db.SaveChangesAsync();

                        if (pull)
                        {
                            var worksheetMappings = db.SelectWorksheetMappingsByCalculationTypeAndID(
                                "TP",
                                CBC.TaxPeriodID
                            );

                            var cbcMappings = worksheetMappings.FilterByType("CBC");

                            if (removePBT)
                            {
                                var mapping = cbcMappings.FilterDetail("CBC", "PBT", CBC.CBCID);

                                // Only mappings with a non-zero CreatedByUserID are deleted;
                                // mappings whose CreatedByUserID is 0 are kept for the
                                // recalculation.
                                if (mapping.CreatedByUserID != 0)
                                {
                                    var worksheetMapping = db.TrackWorksheetMapping(mapping.WorksheetMappingID);

                                    db.WorksheetMapping.Remove(worksheetMapping);

                                    LogLogic.LogDelete(db.TransactionID, worksheetMapping, lockInfo.UserID);
                                }
                            }

                            if (removeITP)
                            {
                                var mapping = cbcMappings.FilterDetail("CBC", "ITP", CBC.CBCID);

                                if (mapping.CreatedByUserID != 0)
                                {
                                    var worksheetMapping = db.TrackWorksheetMapping(mapping.WorksheetMappingID);

                                    db.WorksheetMapping.Remove(worksheetMapping);

                                    LogLogic.LogDelete(db.TransactionID, worksheetMapping, lockInfo.UserID);
                                }
                            }

                            if (removeITA)
                            {
                                var mapping = cbcMappings.FilterDetail("CBC", "ITA", CBC.CBCID);

                                if (mapping.CreatedByUserID != 0)
                                {
                                    var worksheetMapping = db.TrackWorksheetMapping(mapping.WorksheetMappingID);

                                    db.WorksheetMapping.Remove(worksheetMapping);

                                    LogLogic.LogDelete(db.TransactionID, worksheetMapping, lockInfo.UserID);
                                }
                            }

                            // The deletions are saved before CalculateCBC runs, so the
                            // recalculation works on the mappings that remain.
                            await db.SaveChangesAsync();

                            await CalculationLogic.CalculateCBC(db, CBC.CBCID, lockInfo);
                        }
                    }
                }
                catch (Exception ex)
                {
                    exception = ex; // Capture the exception to be able to re-throw it later on
                }
                // Runs on both success and failure, before any rethrow, so a once-off lock never
                // outlives the call.
                if (lockInfo.OnceOff) // Required to make sure the lock removed if an exception occurs
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
                if (exception != null)
                {
                    ExceptionDispatchInfo.Capture(exception).Throw(); // Re-throw exception with same stack trace as original exception
                }
            }
        }
#endif

        /// <summary>
        /// Replaces the text of a single CBC note, under the caller's screen lock.
        /// </summary>
        public static async Task UpdateCBCNote(
            this IRenveFenDbContext db,
            int cbcNoteID,
            string note,
            LockInfo lockInfo
        )
        {
            using (Logger.TraceMethodEnterLeave(ToStringHelper.GetCurrentMethodName()))
            {
                // Taken outside the try, so a failure to get the lock is thrown straight away and
                // never reaches the lock removal below.
                await AccessLogic.GetLockOrFail(db, lockInfo);

                Exception exception = null;

                try
                {
                    var cbcNote = DatabaseSelector.TrackCBCNote(db, cbcNoteID);

                    // The new note is set through LogLogic.LogChange so the change is recorded
                    // under the current transaction and user.
                    LogLogic.LogChange(db.TransactionID, cbcNote.CBCNoteID, lockInfo.UserID, cbcNote, x => x.Note = note);

                    await db.SaveChangesAsync();
                }
                catch (Exception ex)
                {
                    exception = ex; // Capture the exception to be able to re-throw it later on
                }

                // Runs on both success and failure, before any rethrow, so a once-off lock never
                // outlives the call.
                if (lockInfo.OnceOff)
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }

                if (exception != null)
                {
                    ExceptionDispatchInfo.Capture(exception).Throw(); // Re-throw exception with same stack trace as original exception
                }
            }
        }
    }
}
