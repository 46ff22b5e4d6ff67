/*
 * Pushes values from a rendered tax-return workbook into the tax-return calculation tables for one
 * year, then recalculates. UpdateAllTRMappings takes the lock and picks which mappings to process:
 * only the changed and deleted rows when an alteration log is given, otherwise every mapping. For
 * each mapping it finds the matching row on the hidden mapping sheet, applies sign, percentage and
 * rounding, and passes the value to the handler for that table, queueing any mapping whose write
 * fails. After one save it runs the affected calculations in a fixed order and then the journal,
 * removes the failed mapping rows, and releases a once-off lock. IsCellRangeMatch pairs a mapping
 * with a sheet row by row index.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using DevExpress.Spreadsheet;
using RenveFen.Data;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations;
using RenveFen.Logic.Global;
using RenveFen.Utilities;
using static RenveFen.Data.SelectHelper;
using static RenveFen.Utilities.WorkbookUtils;
using WorksheetMapping = RenveFen.Framework.Model.Entities.WorksheetMapping;
using TRRTCHeader = RenveFen.Framework.Model.Entities.TRRTCHeader;

namespace RenveFen.Logic
{
    public static partial class WorkbookLogic
    {
        /// <summary>
        /// A null alteredMappings means a full rebuild of every tax-return mapping for trYearID.
        /// lockInfo supplies the user for reference removal and rendering, and its OnceOff flag
        /// decides whether the screen lock is released at the end.
        /// </summary>
        public static async Task UpdateAllTRMappings(IRenveFenDbContext db, int trYearID, LockInfo lockInfo, MappingAlterations alteredMappings = null)
        {
            // This runs before the try, so if the lock cannot be taken, the finally that releases
            // a once-off lock is never reached.
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                List<WorksheetMapping> worksheetMappings = new();
                List<WorksheetMapping> deleted = new();
                List<WorksheetMapping> altered = new();

                // Differential path: only remove the rows the alteration log says are
                // gone, and apply value changes only to the changed rows.
                if (alteredMappings is not null)
                {
                    // With nothing changed there is nothing to do; the finally still runs, so a
                    // once-off lock is still released.
                    if (alteredMappings.Deletions.Count == 0 && alteredMappings.ValueChanges.Count == 0)
                    {
                        return;
                    }

                    // Loads only the mappings whose WorksheetRow is in either list. A row named in
                    // both lists lands in both altered and deleted below.
                    worksheetMappings = db.WorksheetMapping
                        .Where(x => x.CalculationType == CALCULATION_TYPE_TAXRETURN
                                 && x.CalculationID == trYearID
                                 && (alteredMappings.ValueChanges.Contains(x.WorksheetRow)
                                     || alteredMappings.Deletions.Contains(x.WorksheetRow)))
                        .OrderBy(x => x.ItemType).ThenBy(x => x.ItemID)
                        .ToList();

                    altered = worksheetMappings.Where(x => alteredMappings.ValueChanges.Contains(x.WorksheetRow)).ToList();
                    deleted = worksheetMappings.Where(x => alteredMappings.Deletions.Contains(x.WorksheetRow)).ToList();

                    // Only the deleted mappings lose their references here; the altered ones are
                    // kept and rewritten in the loop.
                    await RemoveReferences(db, CALCULATION_TYPE_TAXRETURN, trYearID, lockInfo.UserID, deleted);
                }
                else
                {
                    // No change log: fall back to the full rebuild.
                    await RemoveReferences(db, CALCULATION_TYPE_TAXRETURN, trYearID, lockInfo.UserID);

                    worksheetMappings = db.WorksheetMapping
                        .Where(x => x.CalculationType == CALCULATION_TYPE_TAXRETURN && x.CalculationID == trYearID)
                        .OrderBy(x => x.ItemType).ThenBy(x => x.ItemID)
                        .ToList();
                    // In a full rebuild every mapping counts as altered.
                    altered = worksheetMappings;
                }

                // In the differential path this count includes deleted mappings. A deletions-only
                // log therefore still reaches the rendering step, but the loop sees an empty
                // altered list and no calculation runs.
                if (worksheetMappings.Count > 0)
                {
                    HashSet<string> calculationTypes = new();

                    // The same precision rounds every value and is also passed to the TRDTC
                    // handler.
                    var decimalPlaces = await Calculations.Global.GlobalLogic.GetDecimalPlaces(db);

                    var rendered = await Framework.Cache.WorkbookCacheHelper.GetRenderedWorkbookByCalculationTypeAndIdAsync(db, CALCULATION_TYPE_TAXRETURN, trYearID, lockInfo.UserID);

                    // This is a second lookup by calculation type and year, separate from the list
                    // loaded above; the whole update block runs only when it returns at least one
                    // row.
                    if (DatabaseSelector.SelectWorksheetMappingsByCalculationTypeAndID(db, CALCULATION_TYPE_TAXRETURN, trYearID).Count > 0)
                    {
                        // Only used rows whose special row is not empty can match. A mapping with
                        // no such row is skipped at the continue below and is never queued for
                        // removal.
                        List<CellRange> trData =
                            rendered.RenderedWorkbook.GetHiddenMappingWorksheet().GetUsedRows().Where(m => !m.IsSpecialRowEmpty()).ToList();

                        // Load once outside the loop instead of per-mapping
                        TRRTCHeader trrtcHeader = DatabaseSelector.TrackTRRTCHeaderByTRYear(db, trYearID);

                        // Collect mappings whose update failed for deferred removal
                        List<WorksheetMapping> deferredRemoval = new();
                        // Kept parallel to deferredRemoval: each failed mapping and its sheet row
                        // are always added together, in the same order.
                        List<CellRange> deferredMatches = new();

                        // Load entire tables once instead of querying per mapping row
                        List<TRCTCItem> allTRCTCItems = new();
                        // Each table is loaded lazily, at most once, and only when a mapping of
                        // that kind occurs.
                        bool trctcLoaded = false;
                        List<TRRTCItem> allTRRTCItems = new();
                        bool trrtcLoaded = false;
                        List<TRDTCItem> allTRDTCItems = new();
                        bool trdtcLoaded = false;

                        foreach (var wm in altered)
                        {
                            // This is a linear search of the sheet rows for the first one whose
                            // TopRowIndex equals the mapping's WorksheetRow.
                            CellRange match = trData.FirstOrDefault(m => IsCellRangeMatch(wm, m));
                            if (match is null) continue;

                            // Starts at zero, so an error or non-numeric cell is still written, as
                            // 0.
                            decimal normalisedValue = new();
                            if (!match[0, 0].Value.IsError && match[0, 0].Value.IsNumeric)
                            {
                                normalisedValue = Convert.ToDecimal(match[0, 0].Value.NumericValue);
                                if (wm.SignChange) normalisedValue = -1 * normalisedValue;
                                // Example: a cell value of 250 with SignChange set and Percentage
                                // 40 becomes -250, then -250 * 40 / 100 = -100.
                                if (wm.Percentage != 100) normalisedValue = normalisedValue * wm.Percentage / 100;
                            }

                            // This uses Math.Round's default midpoint-to-even rule, so 12.345
                            // rounded to 2 places gives 12.34.
                            normalisedValue = Math.Round(normalisedValue, decimalPlaces);

                            // Item1 picks the table branch, and Item2 is consulted only for
                            // TRRTCH. An Item1 matching no case is silently ignored.
                            var tuple = DecodeTag(wm.ItemType);
                            switch (tuple.Item1)
                            {
                                case "TRCTC":
                                    if (!trctcLoaded)
                                    {
                                        allTRCTCItems = DatabaseSelector.TrackTRCTCItems(db, trYearID);
                                        trctcLoaded = true;
                                    }

                                    // TRCTC and TRRTC are always marked together, so any item
                                    // change in either table leads to CalculateTRCTC below.
                                    calculationTypes.Add("TRCTC");
                                    calculationTypes.Add("TRRTC");

                                    var trctcItem = allTRCTCItems.FilterItem(wm.ItemID);
                                    // A false result means the value could not be applied; the
                                    // mapping and its row are queued and removed only after the
                                    // recalculations.
                                    if (!TRCTCLogic.UpdateMappedItemValuePassthrough(db, trctcItem, normalisedValue, lockInfo))
                                    {
                                        deferredRemoval.Add(wm);
                                        deferredMatches.Add(match);
                                    }
                                    break;
                                case "TRRTC":
                                    if (!trrtcLoaded)
                                    {
                                        // Uses the header loaded once before the loop; the TRRTCH
                                        // branch writes to that same tracked header.
                                        allTRRTCItems = DatabaseSelector.TrackTRRTCItems(db, trrtcHeader.TRRTCHeaderID);
                                        trrtcLoaded = true;
                                    }

                                    calculationTypes.Add("TRRTC");
                                    calculationTypes.Add("TRCTC");

                                    var trrtcItem = allTRRTCItems.FilterItem(wm.ItemID);
                                    if (!TRRTCLogic.UpdateMappedItemValuePassthrough(db, trrtcItem, normalisedValue, lockInfo))
                                    {
                                        deferredRemoval.Add(wm);
                                        deferredMatches.Add(match);
                                    }
                                    break;
                                case "TRRTCH":
                                    calculationTypes.Add("TRRTC");
                                    // An Item2 other than these two writes nothing, but TRRTC has
                                    // already been marked for recalculation.
                                    switch (tuple.Item2)
                                    {
                                        case "TRRTCH_TCR":
                                            if (!TRRTCLogic.UpdateMappedTransitionalCreditRefinedPassthrough(db, trrtcHeader, normalisedValue, lockInfo))
                                            {
                                                deferredRemoval.Add(wm);
                                                deferredMatches.Add(match);
                                            }
                                            break;
                                        case "TRRTCH_TCU":
                                            if (!TRRTCLogic.UpdateMappedTransitionalCreditUnrefinedPassthrough(db, trrtcHeader, normalisedValue, lockInfo))
                                            {
                                                deferredRemoval.Add(wm);
                                                deferredMatches.Add(match);
                                            }
                                            break;
                                    }
                                    break;
                                case "TRDTC":
                                    if (!trdtcLoaded)
                                    {
                                        allTRDTCItems = DatabaseSelector.TrackTRDTCItems(db, trYearID);
                                        trdtcLoaded = true;
                                    }

                                    calculationTypes.Add("TRDTC");
                                    var trdtcItem = allTRDTCItems.FilterItem(wm.ItemID);
                                    // Unlike the other handlers, this one also takes the precision
                                    // and the full ItemType.
                                    if (!TRDTCLogic.UpdateMappedItemValuePassthrough(db, trdtcItem, decimalPlaces, wm.ItemType, normalisedValue, lockInfo))
                                    {
                                        deferredRemoval.Add(wm);
                                        deferredMatches.Add(match);
                                    }

                                    break;
                            }
                        }

                        // Flush all changes made above at once.
                        await db.SaveChangesAsync();

                        // Because the TRCTC and TRRTC branches add both markers, CalculateTRRTC
                        // runs on its own only when TRRTC was marked solely by TRRTCH header
                        // mappings.
                        bool tractcCalculated = false;
                        // Run in fixed order: TRCTC, then TRRTC, then TRDTC last.
                        if (calculationTypes.Contains("TRCTC"))
                        {
                            tractcCalculated = true;
                            await TRCalculationLogic.CalculateTRCTC(db, trYearID, lockInfo);
                        }

                        if (calculationTypes.Contains("TRRTC") && !tractcCalculated)
                        {
                            await TRCalculationLogic.CalculateTRRTC(db, trYearID, lockInfo);
                        }

                        if (calculationTypes.Contains("TRDTC"))
                        {
                            await TRCalculationLogic.CalculateTRDTC(db, trYearID, lockInfo);
                            // The TRDTC journals are rebuilt only after the TRDTC calculation has
                            // run.
                            await TRCalculationLogic.CalculateAllTRDTJournals(db, trYearID, lockInfo);
                        }

                        // Recompute once after every mutating branch
                        if (calculationTypes.Contains("TRCTC") || calculationTypes.Contains("TRRTC") || calculationTypes.Contains("TRDTC"))
                        {
                            // Every branch of the switch adds at least one of these three types,
                            // so this runs whenever any mapping reached a branch.
                            await TRCalculationLogic.CalculateTRJournal(db, trYearID, lockInfo);
                        }

                        // Remove the mappings that could not be applied, as the last
                        // operation on the TR sheet.
                        if (deferredRemoval.Count > 0)
                        {
                            // Each matched row and its mapping are passed as parallel lists, in
                            // the order in which they failed.
                            await RemoveMappingRows(db, rendered, deferredMatches, deferredRemoval, lockInfo.UserID);
                        }
                    }
                }
            }
            finally
            {
                // A once-off lock is released even if an exception occurs in the try; any other
                // lock stays held for the caller.
                if (lockInfo.OnceOff)
                {
                    await Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
        }

        /// <summary>
        /// A used row of the hidden mapping sheet belongs to a mapping when its row index is the
        /// mapping's WorksheetRow (the row the mapping was written to; WorkbookLogic.RemoveMissingMappings.cs and WorkbookLogic.DeleteAttachmentsAndCells.cs
        /// pair them the same way).
        /// </summary>
        private static bool IsCellRangeMatch(WorksheetMapping wm, CellRange row) => row.TopRowIndex == wm.WorksheetRow;
    }
}
