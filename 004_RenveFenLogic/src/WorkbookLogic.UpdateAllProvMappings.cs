/*
 * Pushes values from a provisional calculation's rendered workbook into the records they are
 * mapped to, then reruns whatever calculations those records feed. A screen lock is taken first,
 * and the mappings to process are picked: either the rows named in a set of alterations or, with
 * no alterations, every mapping of the header after a reference refresh. For each mapping, the
 * value in its hidden mapping sheet row is sign-adjusted, scaled and rounded. It is then routed by
 * the mapping's decoded item type to a header column, RTC global value, CTC item or RTC item.
 * After one save, at most one recalculation runs, mappings whose targets have a zero
 * CreatedByUserID are removed, and a once-off lock is released in the finally block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using DevExpress.Spreadsheet;
using Newtonsoft.Json;
using RenveFen.Data;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using RenveFen.Utilities;
using RenveFen.Utilities.Extensions;
using DXCellRange = DevExpress.Spreadsheet.CellRange;
using ProvEstimationType = RenveFen.Framework.Model.Entities.ProvEstimationType;
using ProvRTCGlobalValue = RenveFen.Framework.Model.Entities.ProvRTCGlobalValue;
using WorksheetMapping = RenveFen.Framework.Model.Entities.WorksheetMapping;
using ProvHeaderCol = RenveFen.Framework.Model.Entities.ProvHeaderCol;

namespace RenveFen.Logic
{
    public static partial class WorkbookLogic
    {
        /// <summary>
        /// Passing null for alteredMappings triggers a full refresh of every mapping for the
        /// header; a non-null set limits work to the listed worksheet rows, and a set with no
        /// deletions and no value changes does nothing.
        /// </summary>
        public static async Task UpdateAllProvMappings( IRenveFenDbContext db, int provHeaderID, LockInfo lockInfo, MappingAlterations alteredMappings )
        {
            // The lock is taken outside the try, so if acquiring it fails the finally block does
            // not run and no screen lock is removed.
            await AccessLogic.GetLockOrFail( db, lockInfo );

            try
            {
                // For a full refresh, deletions stays empty and valueChanges becomes the same list
                // as allReferences.
                List<WorksheetMapping> allReferences = new List<WorksheetMapping>();
                List<WorksheetMapping> valueChanges = new List<WorksheetMapping>();
                List<WorksheetMapping> deletions = new List<WorksheetMapping>();

                if ( alteredMappings != null )
                {
                    // Returning here still runs the finally block, so a once-off lock is released
                    // even when nothing changed.
                    if ( alteredMappings.Deletions.Count == 0 && alteredMappings.ValueChanges.Count == 0 )
                        return;

                    // Both changed and deleted rows are loaded in one query and then split in
                    // memory; the ItemType then ItemID ordering fixes the order in which targets
                    // are updated below.
                    allReferences = db.WorksheetMapping
                                      .Where( x => x.CalculationType == CALCULATION_TYPE_PROVISIONAL &&
                                                   x.CalculationID == provHeaderID &&
                                                   ( alteredMappings.ValueChanges.Contains( x.WorksheetRow ) ||
                                                     alteredMappings.Deletions.Contains( x.WorksheetRow ) ) )
                                      .OrderBy( x => x.ItemType ).ThenBy( x => x.ItemID )
                                      .ToList();

                    valueChanges = allReferences.Where( x => alteredMappings.ValueChanges.Contains( x.WorksheetRow ) ).ToList();
                    deletions = allReferences.Where( x => alteredMappings.Deletions.Contains( x.WorksheetRow ) ).ToList();

                    // Deleted mappings are removed before any values are applied, so their rows
                    // never feed an update or a recalculation.
                    await RemoveReferences( db, CALCULATION_TYPE_PROVISIONAL, provHeaderID, lockInfo.UserID, deletions ); // Remove deleted references before we calc
                }
                else
                {
                    // With no alteration list, RemoveReferences is given null rather than a list,
                    // and the mapping set is reloaded only afterwards so the loop sees what
                    // remains.
                    await RemoveReferences( db, CALCULATION_TYPE_PROVISIONAL, provHeaderID, lockInfo.UserID, null );

                    // Update available mappings list, which are used to know what needs to be calculated
                    allReferences = db.WorksheetMapping
                                      .Where( x => x.CalculationType == CALCULATION_TYPE_PROVISIONAL &&
                                                   x.CalculationID == provHeaderID )
                                      .OrderBy( x => x.ItemType ).ThenBy( x => x.ItemID )
                                      .ToList();
                    valueChanges = allReferences;
                }

                // This list comes from the query before the workbook is loaded; the next check
                // asks DatabaseSelector again after loading and stops if that returns no mappings.
                if ( allReferences.Count == 0 )
                    return;

                HashSet<string> calcTypesToRecalc = new HashSet<string>();
                int decimalPlaces = await GlobalLogic.GetDecimalPlaces( db );

                RenderedWorkbookContainer renderedWorkbook = await WorkbookCacheHelper.GetRenderedWorkbookByCalculationTypeAndIdAsync( db, CALCULATION_TYPE_PROVISIONAL, provHeaderID, lockInfo.UserID );

                if ( DatabaseSelector.SelectWorksheetMappingsByCalculationTypeAndID( db, CALCULATION_TYPE_PROVISIONAL, provHeaderID ).Count == 0 )
                    return;

                Worksheet hiddenMappingsSheet = WorkbookUtils.GetHiddenMappingWorksheet( renderedWorkbook.RenderedWorkbook );
                // Only rows that pass IsSpecialRowEmpty as non-empty are candidates for matching a
                // mapping.
                List<DevExpress.Spreadsheet.CellRange> usedRows = WorkbookUtils.GetUsedRows( hiddenMappingsSheet ).Where( m => !WorkbookUtils.IsSpecialRowEmpty( m ) ).ToList();

                List<WorksheetMapping> rowsToRemove = new List<WorksheetMapping>();
                List<DevExpress.Spreadsheet.CellRange> rowRangesToRemove = new List<DevExpress.Spreadsheet.CellRange>();

                List<ProvHeaderCol> provHeaderCols = DatabaseSelector.SelectProvHeaderColsForProvHeader( db, provHeaderID );
                List<ProvEstimationType> provEstimationTypes = FetchHelper.SelectProvEstimationTypesForProvHeader( db, provHeaderID );
                List<ProvRTCGlobalValue> globalValues = DatabaseSelector.TrackProvRTCGlobalValuesForProvHeader( db, provHeaderID );

                // These are placeholders that each matching case overwrites with the looked-up
                // record.
                ProvEstimationType estimationType = new ProvEstimationType();
                ProvRTCGlobalValue globalValue = new ProvRTCGlobalValue();

                foreach ( WorksheetMapping wm in valueChanges )
                {
                    // The row number stored in the hidden sheet is zero-based, while WorksheetRow
                    // is one-based, so a stored 4 matches a mapping on WorksheetRow 5; mappings
                    // without a matching row are skipped.
                    DXCellRange usedRow = usedRows.FirstOrDefault( m => m[0, (int) WorkbookUtils.HiddenMappingCol.RowNumber].Value.ToInt() + 1 == wm.WorksheetRow );
                    if ( usedRow == null )
                        continue;

                    double val = 0;
                    // Column 0 holds the mapped value; an error or non-numeric cell leaves val at
                    // 0, so the target is still written, with zero.
                    if ( usedRow[0, 0].Value.IsError == false && usedRow[0, 0].Value.IsNumeric )
                    {
                        val = usedRow[0, 0].Value.NumericValue;

                        // The sign flip happens before the percentage scaling, and scaling is
                        // skipped when Percentage is exactly 100.
                        if ( wm.SignChange )
                            val = -1 * val;

                        if ( wm.Percentage != 100 )
                            val *= (double) ( wm.Percentage / 100 );
                    }

                    // Rounding uses the configured decimal places, for example 1234.5678 with 2
                    // places becomes 1234.57.
                    decimal calcedVal = Math.Round( (decimal) val, decimalPlaces );

                    // Item1 of the decoded tag chooses the calculation family and Item2 is the
                    // linking type, whose underscore-separated parts name the estimation type:
                    // "PH_APB" gives tags[1] = "APB", and "PRTCGV_TCR_AA" gives tags[2] = "AA".
                    Tuple<string, string> tag = SelectHelper.DecodeTag( wm.ItemType );
                    string linkingType = tag.Item2;
                    string[] tags = linkingType.Split( new[] { '_' } );

                    switch ( tag.Item1 )
                    {
                        case CALCULATION_TYPE_PROVISIONAL:
                            // A CTC recalculation is flagged for any provisional-header mapping,
                            // even when the linking type matches none of the cases below.
                            calcTypesToRecalc.Add( "CTC" );

                            switch ( linkingType )
                            {
                                // The estimated tax payable goes straight to the header through an
                                // awaited update rather than through a header column.
                                case "PH_ETP":
                                    await ProvHeaderLogic.UpdateEstimatedTaxPayable( db, provHeaderID, calcedVal, lockInfo );
                                    break;

                                case "PH_APB":
                                case "PH_AA":
                                case "PH_BF":
                                    ProvHeaderCol provHeaderColH = EnumerableFilter.FilterItem( provHeaderCols, ( int ) wm.ItemID );
                                    estimationType = EnumerableFilter.FilterByCode( provEstimationTypes, tags[1] );

                                    // A column whose CreatedByUserID is 0 is not updated; instead
                                    // its mapping and sheet row are queued for removal after the
                                    // recalculation.
                                    if (provHeaderColH.CreatedByUserID != 0)
                                    {
                                        await ProvHeaderLogic.UpdateProvHeaderColValue( db, provHeaderColH.ProvHeaderColID, calcedVal, "", lockInfo );
                                    } else
                                    {
                                        rowsToRemove.Add( wm );
                                        rowRangesToRemove.Add( usedRow );
                                    }

                                    break;

                                case "PH_AA_R":
                                case "PH_BF_R":
                                case "PH_APB_R":
                                    ProvHeaderCol provHeaderColR = EnumerableFilter.FilterItem( provHeaderCols, ( int ) wm.ItemID );
                                    estimationType = EnumerableFilter.FilterByCode( provEstimationTypes, tags[1] );

                                    if (provHeaderColR.CreatedByUserID != 0)
                                    {
                                        // The royalty variants differ from the cases above only in
                                        // passing "Royalty Tax" instead of an empty string to the
                                        // column update.
                                        await ProvHeaderLogic.UpdateProvHeaderColValue( db, provHeaderColR.ProvHeaderColID, calcedVal, "Royalty Tax", lockInfo );
                                    } else
                                    {
                                        rowsToRemove.Add( wm );
                                        rowRangesToRemove.Add( usedRow );
                                    }

                                    break;
                            }

                            break;

                        case "PRTCGV":
                            calcTypesToRecalc.Add( "RTC" );
                            linkingType.Substring( 10 );

                            switch ( linkingType )
                            {
                                case "PRTCGV_TCR_AA":
                                case "PRTCGV_TCR_APB":
                                    // For global-value links the estimation type code is the third
                                    // part of the linking type, and the global value is found
                                    // through that type's ID.
                                    estimationType = EnumerableFilter.FilterByCode( provEstimationTypes, tags[2] );
                                    globalValue = EnumerableFilter.FilterByProvEstimationType( globalValues, estimationType.ProvEstimationTypeID );

                                    if (globalValue.CreatedByUserID != 0)
                                    {
                                        // This passthrough call is not awaited; its changes are
                                        // persisted by the single SaveChangesAsync after the loop.
                                        ProvRTCLogic.UpdateMappedTransitionalCreditRefinedPassthrough( db, globalValue, calcedVal, lockInfo );
                                    }
                                    else
                                    {
                                        rowsToRemove.Add( wm );
                                        rowRangesToRemove.Add( usedRow );
                                    }
                                    break;

                                case "PRTCGV_TCU_AA":
                                case "PRTCGV_TCU_APB":
                                    estimationType = EnumerableFilter.FilterByCode( provEstimationTypes, tags[2] );
                                    globalValue = EnumerableFilter.FilterByProvEstimationType( globalValues, estimationType.ProvEstimationTypeID );

                                    if (globalValue.CreatedByUserID != 0)
                                    {
                                        ProvRTCLogic.UpdateMappedTransitionalCreditUnrefinedPassthrough( db, globalValue, calcedVal, lockInfo );
                                    }
                                    else
                                    {
                                        rowsToRemove.Add( wm );
                                        rowRangesToRemove.Add( usedRow );
                                    }
                                    break;
                            }

                            break;

                        case "PCTC":
                            calcTypesToRecalc.Add( "CTC" );
                            // CTC and RTC items are loaded one at a time by ItemID through
                            // tracking selects, so the passthrough updates below are saved with
                            // the batch.
                            ProvCTCItem ctcItem = DatabaseSelector.TrackProvCTCItem( db, wm.ItemID );
                            if (ctcItem.CreatedByUserID != 0)
                            {
                                ProvCTCLogic.UpdateCTCCellValuePassthrough( db, ctcItem, calcedVal, lockInfo );
                            }
                            else
                            {
                                rowsToRemove.Add( wm );
                                rowRangesToRemove.Add( usedRow );
                            }
                            break;

                        case "PRTC":
                            calcTypesToRecalc.Add( "RTC" );
                            ProvRTCItem rtcItem = DatabaseSelector.TrackProvRTCItem( db, wm.ItemID );

                            if (rtcItem.CreatedByUserID != 0)
                            {
                                ProvRTCLogic.UpdateRTCCellValuePassthrough( db, rtcItem, calcedVal, lockInfo );
                            }
                            else
                            {
                                rowsToRemove.Add( wm );
                                rowRangesToRemove.Add( usedRow );
                            }
                            break;
                    }
                }

                // One save persists every change made in the loop before any recalculation reads
                // the data.
                await db.SaveChangesAsync();

                // Do calcs if need be
                bool calcedProvisional = false;
                if ( calcTypesToRecalc.Contains( "CTC" ) )
                {
                    calcedProvisional = true;
                    // The CTC flag runs the full provisional calculation.
                    await ProvCalculationLogic.CalculateProvisional( db, provHeaderID, lockInfo, false );
                }

                // The RTC calculation runs only when the provisional one did not, so a batch
                // needing both runs just CalculateProvisional.
                if ( calcTypesToRecalc.Contains( "RTC" ) && !calcedProvisional )
                    await ProvCalculationLogic.CalculateProvRTC( db, provHeaderID, lockInfo, false );

                if (rowsToRemove.Count > 0)
                {
                    // Rows whose targets had a zero CreatedByUserID are removed only after values
                    // are saved and recalculated, passing the sheet ranges and mappings together.
                    await RemoveMappingRows(db, renderedWorkbook, rowRangesToRemove, rowsToRemove, lockInfo.UserID);
                }

                //Clear out large objects
                allReferences = null;
                valueChanges = null;
                calcTypesToRecalc = null;
                renderedWorkbook = null;
                usedRows = null;
                rowsToRemove = null;
                rowRangesToRemove = null;
                provHeaderCols = null;
                provEstimationTypes = null;
                globalValues = null;
            }
            finally
            {
                // Only once-off locks are released here, on success, early return or exception;
                // other locks stay held by the caller.
                if (lockInfo.OnceOff)
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock( db, lockInfo );
                }
            }
        }
    }
}
