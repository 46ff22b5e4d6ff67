using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Framework;
using RenveFen.Framework.Model;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model.Entities;
using RenveFen.Data;
using RenveFen.Logic.Global;
using RenveFen.Logic.Calculations;
using RenveFen.Logic.Calculations.Accrual.GLR;
using RenveFen.Utilities;
using static RenveFen.Tracer.Serilog.Tracer;
using ProvEstimationType = RenveFen.Framework.Model.Entities.ProvEstimationType;



namespace RenveFen.Logic
{
    public static partial class WorkbookLogic
    {
        /// <summary>
        /// Writes one mapped figure from the calculation's hidden mapping sheet into its target
        /// item, then lets that item's own logic recalculate what depends on it. The lock is taken
        /// before anything is read, and a one-off lock is always released, even when a step throws.
        /// </summary>
        public static async Task UpdateMapping(IRenveFenDbContext db, long mappingID, LockInfo lockInfo)
        {
            List<XmlDataGridMultiplePaste> XDGList = new List<XmlDataGridMultiplePaste>();


            await AccessLogic.GetLockOrFail(db, lockInfo);


            try
            {
                var mapping = RenveFen.Framework.Model.DatabaseSelector.SelectWorksheetMapping(db, mappingID);

                await RemoveReferences(db, mapping.CalculationType, mapping.CalculationID, lockInfo.UserID, null);

                int decimalPlaces = await Calculations.Global.GlobalLogic.GetDecimalPlaces(db);

                var wb = await Framework.Cache.WorkbookCacheHelper.GetRenderedWorkbookByCalculationTypeAndIdAsync(db, mapping.CalculationType, mapping.CalculationID, lockInfo.UserID);

                // The mapping row is found by its first cell holding the item type wrapped in
                // braces, e.g. "{ABC_X}". If no used, non-empty row matches, FirstOrDefault
                // returns null and the indexer throws, so an unmapped item type fails here before
                // any item is touched.
                var mappedValue = WorkbookUtils.GetHiddenMappingWorksheet(wb.RenderedWorkbook).GetUsedRows().ToList().Where(x => WorkbookUtils.IsSpecialRowEmpty(x) == false).FirstOrDefault(r => r[0, 0].Value == DevExpress.Spreadsheet.CellValue.FromText($"{{{mapping.ItemType}}}"))[0, 0].Value;

                decimal newMappingValue = 0;

                // An empty, error or text cell leaves the value at zero, so the target item is
                // still written, and is cleared rather than skipped.
                if (mappedValue != null && mappedValue.IsError == false && mappedValue.IsNumeric)
                {
                    newMappingValue = (decimal)mappedValue.NumericValue;

                    if (mapping.SignChange == true)
                    {
                        newMappingValue = -1 * newMappingValue;
                    }

                    // Percentage is applied after the sign change. Example: 1,234.567 with sign
                    // change and 40% gives -493.8268, which rounds to -493.83 at two decimal
                    // places.
                    if (mapping.Percentage != 100)
                    {
                        newMappingValue = newMappingValue * mapping.Percentage / 100;
                    }

                    // Rounding comes last, so the percentage works on the unrounded figure and
                    // only the stored result follows the configured decimal places.
                    newMappingValue = Math.Round(newMappingValue, decimalPlaces);
                }

                var tagCode = mapping.ItemType.DecodeTag();

                // Only accrual mappings carry a tax period as their calculation ID. For every
                // other calculation type the period stays 0, and the header and journal lookups
                // below run with 0.
                int taxPeriodID = 0;
                if (mapping.CalculationType == CALCULATION_TYPE_ACCRUAL)
                {
                    taxPeriodID = mapping.CalculationID;
                }
                var calcHeader = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, taxPeriodID);
                var taxJnl = DatabaseSelector.SelectTaxJournalHeaderByCalculation(db, calcHeader.Id);
                // Whether the newer journal method applies depends on when the calculation header
                // was created, not on the current date.
                bool isNewJnlMethodValid = await ManagerLogic.IsNewJnlMethodValid(db, calcHeader.DateCreated);

                var provEstimationType = new ProvEstimationType();
                // Split tokens are only read in the PRTCGV branch, where the third token holds the
                // estimation type code. A tag with fewer than three underscore-separated parts
                // would throw there.
                var itemDetailsTokens = tagCode.Item2.Split('_');
                // The tag prefix decides which item logic receives the value. An unknown prefix
                // falls to default and writes nothing, but the references removed above stay
                // removed.
                switch (tagCode.Item1)
                {
                    case "CTC":
                        {

                            XDGList = new List<XmlDataGridMultiplePaste>(){
                                    new XmlDataGridMultiplePaste() {
                                        CalculationItemID = mapping.ItemID,
                                        CellValue = newMappingValue
                                    }
                        };
                            await CTCLogic.UpdateCellValue(db, XDGList, lockInfo);

                            XDGList.Clear();
                            break;
                        }
                    case "CFC":
                        {

                            // This branch uses the CTCItem table with mapping.ItemID. It writes
                            // the value straight to the entity and saves it, with no
                            // recalculation, and a missing item is silently ignored.
                            var ctcItem = db.CTCItem.FirstOrDefault(x => x.CTCItemID == mapping.ItemID);
                            if (ctcItem != null)
                            {
                                ctcItem.CalculationValue = newMappingValue;
                                await db.SaveChangesAsync();
                            }
                            break;
                        }
                    case "RTC":
                        {

                            XDGList = new List<XmlDataGridMultiplePaste>(){
                                    new XmlDataGridMultiplePaste() {
                                        CalculationItemID = mapping.ItemID,
                                        CellValue = newMappingValue
                                    }
                        };
                            await RTCLogic.UpdateCellValue(db, XDGList, lockInfo);

                            XDGList.Clear();
                            break;
                        }
                    case "RTCH":
                        {
                            switch (tagCode.Item2)
                            {
                                case "RTCH_TCU":
                                    {
                                        // The header-level transitional credit rows are keyed by
                                        // tax period, not by item ID.
                                        XDGList = new List<XmlDataGridMultiplePaste>(){
                                    new XmlDataGridMultiplePaste() {
                                        TaxPeriodID = taxPeriodID,
                                        CellValue = newMappingValue
                                    }
                        };
                                        await RTCLogic.UpdateTransitionalCreditUnrefined(db, XDGList, lockInfo);

                                        XDGList.Clear();
                                        break;
                                    }
                                case "RTCH_TCR":
                                    {
                                        XDGList = new List<XmlDataGridMultiplePaste>(){
                                    new XmlDataGridMultiplePaste() {
                                        TaxPeriodID = taxPeriodID,
                                        CellValue = newMappingValue
                                    }
                        };
                                        await RTCLogic.UpdateTransitionalCreditRefined(db, XDGList, lockInfo);

                                        XDGList.Clear();
                                        break;
                                    }
                                default: break;
                            }
                            break;
                        }
                    case "DTC":
                        {
                            var dtcItem = DatabaseSelector.TrackDTCItem(db, mapping.ItemID);
                            // The Excel meta lines are loaded tracked and filtered to this single
                            // DTC item, so the passthrough below can change them within the same
                            // context before the save.
                            var excelMetaLines = db.TrackExcelMetasByCalculationTypeAndID(mapping.CalculationType, mapping.CalculationID).FilterByItemType("DTC").FilterByItem(mapping.ItemID).ToList();
                            var calcGroup = DatabaseSelector.SelectCalculationGroup(db, dtcItem.CalculationGroupID);

                            // The passthrough only stages changes. SaveChangesAsync must run
                            // before the recalculations, or they would read the old value from the
                            // database.
                            DTCLogic.UpdateMappedItemValuePassthrough(db, calcHeader, dtcItem, excelMetaLines, calcGroup, taxJnl.TaxJournalHeaderID, decimalPlaces, isNewJnlMethodValid, mapping.ItemType, newMappingValue, lockInfo);
                            await db.SaveChangesAsync();

                            // Order matters here: the item's own journal first, then the DTC
                            // totals for the whole header, then the period journal that is built
                            // from those totals.
                            await CalculationLogic.CalculateDTCJournal(db, mapping.ItemID, lockInfo);
                            await CalculationLogic.CalculateDTC(db, calcHeader.Id, lockInfo);
                            await CalculationLogic.CalculateJournal(db, taxPeriodID, lockInfo);
                            break;
                        }
                    case "CTL":
                        {
                            // The journal name fields are passed as empty strings. This call only
                            // supplies a value, not journal details.
                            XDGList = new List<XmlDataGridMultiplePaste>(){
                                    new XmlDataGridMultiplePaste() {
                                        CalculationItemID = mapping.ItemID,
                                        CellValue = newMappingValue,
                                        TaxPeriodID = taxPeriodID,
                                        JournalName = string.Empty,
                                        DRJournal = string.Empty,
                                        CRJournal = string.Empty
                                    }
                        };
                            await CTLLogic.UpdateCellValue(db, XDGList, lockInfo);

                            XDGList.Clear();
                            break;
                        }
                    case "RTL":
                        {
                            XDGList = new List<XmlDataGridMultiplePaste>(){
                                    new XmlDataGridMultiplePaste() {
                                        CalculationItemID = mapping.ItemID,
                                        CellValue = newMappingValue,
                                        TaxPeriodID = taxPeriodID,
                                        JournalName = string.Empty,
                                        DRJournal = string.Empty,
                                        CRJournal = string.Empty
                                    }
                        };
                            await RTLLogic.UpdateCellValue(db, XDGList, lockInfo);

                            XDGList.Clear();
                            break;
                        }
                    case "DISBS":
                        {
                            // The two false flags are passed exactly as shown. Their meaning is
                            // defined by DISBSLogic.
                            await DISBSLogic.UpdateCellValue(db, mapping.ItemID, newMappingValue, false, false, lockInfo);
                            break;
                        }
                    case "GLR":
                        {
                            var glrItem = DatabaseSelector.TrackGLRItem(db, mapping.ItemID);
                            var excelMetaLines = db.TrackExcelMetasByCalculationTypeAndID(mapping.CalculationType, mapping.CalculationID).FilterByItemType("GLR").FilterByItem(mapping.ItemID).ToList();

                            // The change is staged, saved, and then the GLR header is
                            // recalculated, so the header totals reflect the saved item.
                            GeneralLedgerReconLogic.UpdateMappedItemValuePassthrough(db, glrItem, excelMetaLines, mapping.ItemType, newMappingValue, lockInfo);
                            await db.SaveChangesAsync();

                            await CalculationLogic.CalculateGLR(db, glrItem.GLRHeaderID, lockInfo);

                            break;
                        }
                    case "CBC":
                        {
                            await CBCLogic.UpdateMappedItemValue(db, taxPeriodID, mapping.ItemType, newMappingValue, lockInfo);
                            break;
                        }
                    case CALCULATION_TYPE_PROVISIONAL:
                        {
                            // Only the estimated tax payable line of a provisional header is
                            // mappable. Any other provisional tag does nothing.
                            if (tagCode.Item2 == "PH_ETP")
                            {
                                // For this branch the mapping's ItemID is the provisional header
                                // ID, narrowed to int.
                                await ProvHeaderLogic.UpdateEstimatedTaxPayable(db, (int)mapping.ItemID, newMappingValue, lockInfo);
                            }
                            break;
                        }
#if NOT_YET_COMPILING // ProvCTCLogic.UpdateCellValue (ProvCTCLogic.GetXMLAndUpdateCells.cs) needs ProvCalculationLogic.CalculateProvisional, ProvRTCLogic.UpdateCellValue/UpdateTransitionalCredit(Un)Refined (ProvRTCLogic.GetXMLAndUpdateCells.cs/ProvRTCLogic.TransitionalCreditUpdates.cs) need ProvCalculationLogic.CalculateProvRTC: both built nowhere
                    case "PCTC":
                        {
                            XDGList = new List<XmlDataGridMultiplePaste>(){
                                    new XmlDataGridMultiplePaste() {
                                        CalculationItemID = mapping.ItemID,
                                        CellValue = newMappingValue
                                    }
                        };
                            await ProvCTCLogic.UpdateCellValue(db, XDGList, lockInfo);

                            XDGList.Clear();
                            break;
                        }
                    case "PRTC":
                        {
                            XDGList = new List<XmlDataGridMultiplePaste>(){
                                    new XmlDataGridMultiplePaste() {
                                        CalculationItemID = mapping.ItemID,
                                        CellValue = newMappingValue
                                    }
                        };
                            await ProvRTCLogic.UpdateCellValue(db, XDGList, lockInfo);

                            XDGList.Clear();
                            break;
                        }
                    case "PRTCGV":
                        {
                            switch (tagCode.Item2)
                            {
                                case "PRTCGV_TCU_AA":
                                case "PRTCGV_TCU_APB":
                                case "PRTCGV_TCU_BO":
                                    {
                                        // The estimation type comes from the tag suffix (AA, APB
                                        // or BO) and is looked up among those belonging to this
                                        // provisional header.
                                        provEstimationType = FetchHelper.SelectProvEstimationTypesForProvHeader(db, (int)mapping.ItemID).FilterByCode(itemDetailsTokens[2]);

                                        // The list holds an RTCSpecific so the provisional header
                                        // and estimation type can travel in the base paste type.
                                        // Unlike the other branches, this list is not cleared
                                        // afterwards.
                                        XDGList = new List<XmlDataGridMultiplePaste>(){
                                    new RTCSpecific() {
                                        ProvHeaderID = (int)mapping.ItemID,
                                        ProvEstimationTypeID = provEstimationType.ProvEstimationTypeID,
                                        CellValue = newMappingValue
                                    }
                        };
                                        await ProvRTCLogic.UpdateTransitionalCreditUnrefined(db, XDGList, lockInfo);

                                        break;
                                    }
                                case "PRTCGV_TCR_AA":
                                case "PRTCGV_TCR_APB":
                                case "PRTCGV_TCR_BO":
                                    {
                                        provEstimationType = FetchHelper.SelectProvEstimationTypesForProvHeader(db, (int)mapping.ItemID).FilterByCode(itemDetailsTokens[2]);

                                        XDGList = new List<XmlDataGridMultiplePaste>(){
                                    new RTCSpecific() {
                                        ProvHeaderID = (int)mapping.ItemID,
                                        ProvEstimationTypeID = provEstimationType.ProvEstimationTypeID,
                                        CellValue = newMappingValue
                                    }
                        };
                                        await ProvRTCLogic.UpdateTransitionalCreditRefined(db, XDGList, lockInfo);

                                        break;
                                    }
                                default: break;
                            }
                            break;
                        }
#endif

                    case "TRCTC":
                        {
                            XDGList = new List<XmlDataGridMultiplePaste>(){
                                    new XmlDataGridMultiplePaste() {
                                        CalculationItemID = (int)mapping.ItemID,
                                        CellValue = newMappingValue
                                    }
                        };
                            await TRCTCLogic.UpdateCellValue(db, XDGList, lockInfo);

                            XDGList.Clear();
                            break;
                        }
                    case "TRRTC":
                        {
                            XDGList = new List<XmlDataGridMultiplePaste>(){
                                    new XmlDataGridMultiplePaste() {
                                        CalculationItemID = (int)mapping.ItemID,
                                        CellValue = newMappingValue
                                    }
                        };
                            await TRRTCLogic.UpdateCellValue(db, XDGList, lockInfo);

                            XDGList.Clear();
                            break;
                        }
                    case "TRRTCH":
                        {
                            // A TR RTC header mapping is written against the header's tax year, so
                            // the header is read first to get TRYearID.
                            var trRTCHeader = DatabaseSelector.SelectTRRTCHeader(db, (int)mapping.ItemID);

                            switch (tagCode.Item2)
                            {
                                case "TRRTCH_TCU":
                                    {
                                        XDGList = new List<XmlDataGridMultiplePaste>(){
                                    new XmlDataGridMultiplePaste() {
                                        TaxYearID = trRTCHeader.TRYearID,
                                        CellValue = newMappingValue
                                    }
                        };
                                        await TRRTCLogic.UpdateTransitionalCreditUnrefined(db, XDGList, lockInfo);

                                        XDGList.Clear();
                                        break;
                                    }
                                case "TRRTCH_TCR":
                                    {
                                        XDGList = new List<XmlDataGridMultiplePaste>(){
                                    new XmlDataGridMultiplePaste() {
                                        TaxYearID = trRTCHeader.TRYearID,
                                        CellValue = newMappingValue
                                    }
                        };
                                        await TRRTCLogic.UpdateTransitionalCreditRefined(db, XDGList, lockInfo);

                                        XDGList.Clear();
                                        break;
                                    }
                                default: break;
                            }
                            break;
                        }

                    case "TRDTC":
                        {
                            var TRDTCItem = DatabaseSelector.TrackTRDTCItem(db, mapping.ItemID);

                            // The decimal places are passed through so the item logic can round
                            // any values it derives. The save must come before the recalculations.
                            TRDTCLogic.UpdateMappedItemValuePassthrough(db, TRDTCItem, decimalPlaces, mapping.ItemType, newMappingValue, lockInfo);
                            await db.SaveChangesAsync();

                            // Same order as DTC: the item journal, then the year's DTC totals,
                            // then the year journal that uses them.
                            await TRCalculationLogic.CalculateTRDTJournal(db, mapping.ItemID, lockInfo);

                            await TRCalculationLogic.CalculateTRDTC(db, TRDTCItem.TRYearID, lockInfo);
                            await TRCalculationLogic.CalculateTRJournal(db, TRDTCItem.TRYearID, lockInfo);

                            break;
                        }
                    default: break;
                }
            }
            finally
            {
                // A one-off lock exists only for this update, so it is removed here whether the
                // update succeeded or failed. Other locks are left for the caller to release.
                if (lockInfo.OnceOff)
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
        }
    }
}
