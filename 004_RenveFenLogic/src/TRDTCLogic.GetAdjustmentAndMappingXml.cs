using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using RenveFen.Tracer.Serilog;
using RenveFen.Utilities;
using Z.EntityFramework.Plus;

namespace RenveFen.Logic
{
    public static partial class TRDTCLogic
    {
#if NOT_YET_COMPILING // another model (9 errors): TRDTCItem.AdjustmentType (the CS mark)/HistoricalDebit/HistoricalCredit/OpeningDTCTo/CarryForwardCrJournalExportID/SubCarryForwardCrJournalExportID and TRDTCItem.Clear() (the linked item's reset) exist nowhere; the history part (CTA rows dropped and renumbered, CTS rows added, as in the built DTC DoStatusChange of DTCLogic.DoStatusChange.cs) compiles, but without those members the openings would be zeroed with no status mark. The route TRDTC/DoStatusChange waits (this copy is private too; its TRDTCLogic.ItemOperationsOtherVersion.cs copy is another model)
        /// <summary>
        /// Internal: Does the status change. Expects a lock.
        /// </summary>
        /// <param name="db">database.</param>
        /// <param name="trYearID">Identifier for the tr year.</param>
        /// <param name="itemID">Identifier for the tr dtc item.</param>
        /// <param name="openingCA">Opening CA.</param>
        /// <param name="openingTB">Opening TB.</param>
        /// <param name="rate">rate.</param>
        /// <param name="dtDRJournal">Not used.</param>
        /// <param name="dtCRJournal">FC DT CR Journal No.</param>
        /// <param name="scDRJournal">Not used.</param>
        /// <param name="scCRJournal">LC CS CR Journal No.</param>
        /// <param name="lockInfo">lock information.</param>
        private static async Task DoStatusChange(IRenveFenDbContext db, int trYearID, long itemID, decimal openingCA, decimal openingTB, decimal rate, string dtDRJournal, string dtCRJournal, string scDRJournal, string scCRJournal, LockInfo lockInfo)
        {
            // The lock is taken before the try, so a failed acquisition never reaches the finally
            // and never removes a screen lock it does not hold.
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                var decimalPlaces = await GlobalLogic.GetDecimalPlaces(db);
                var percentageDecimalPlaces = await GlobalLogic.GetPercentageDecimalPlaces(db);

                DatabaseSelector.SelectTRYear(db, trYearID);
                var dtcItem = DatabaseSelector.TrackTRDTCItem(db, itemID);

                var trdtcItems = await DatabaseSelector.SelectTRDTCItems(db, trYearID);

                DatabaseSelector.SelectCalculationGroup(db, dtcItem.CalculationGroupID);

                // The linked item is the one whose LinkedTRDTCItemID points at this item; only the
                // first match is used.
                TRDTCItem linkedTRDTCItem = null;
                foreach (var trdtcItem in trdtcItems)
                    if (trdtcItem.LinkedTRDTCItemID == dtcItem.TRDTCItemID)
                    {
                        linkedTRDTCItem = trdtcItem;
                        break;
                    }

                var ctas = new List<TRDTCHistory>();
                // Every CTA history row of the item is deleted before renumbering, so repeating
                // the status change does not stack earlier adjustments.
                var dtcHistories = DatabaseSelector.SelectTRDTCHistoryByDTCItem(db, dtcItem.TRDTCItemID);
                foreach (var history in dtcHistories)
                    if (history.Operation == "CTA")
                        ctas.Add(history);
                foreach (var history in ctas)
                {
                    var trackHistory = DatabaseSelector.TrackTRDTCHistory(db, history.TRDTCHistoryID);
                    db.TRDTCHistory.Remove(trackHistory);
                    LogLogic.LogDelete(db.TransactionID, trackHistory, lockInfo.UserID);
                }

                // History is re-read as tracked entities after the deletes so sequence changes are
                // saved; gaps left by removed rows are closed, e.g. sequences 1, 3, 4 become 1, 2,
                // 3.
                await db.SaveChangesAsync();
                dtcHistories = DatabaseSelector.TrackTRDTCHistoryByDTCItem(db, dtcItem.TRDTCItemID);
                for (var i = 0; i < dtcHistories.Count; i++)
                {
                    var history = dtcHistories[i];
                    if (history.Sequence != i + 1)
                        LogLogic.LogChange(db.TransactionID, history.TRDTCHistoryID, lockInfo.UserID, history, entity =>
                        {
                            // The lambda reads i while the loop is still on the same pass, so each
                            // row gets its own position.
                            entity.Sequence = i + 1;
                        });
                }

                // Deletes and renumbering are saved first, so the new operation's sequence follows
                // a gap-free history of Count rows.
                await db.SaveChangesAsync();

                var sequence = dtcHistories.Count + 1;
                var td = DTCLogic.GetTD(dtcItem.OpeningCA, dtcItem.OpeningTB);
                // The CTS row pairs the item's current TD with the TD of the opening values passed
                // in.
                var tdCS = DTCLogic.GetTD(openingCA, openingTB);
                AddDTOperation(db, dtcItem.TRDTCItemID, sequence, "CTS", scCRJournal, td, tdCS, dtcItem.OpeningRate, rate, lockInfo);

                if (linkedTRDTCItem != null)
                {
                    dtcHistories = DatabaseSelector.SelectTRDTCHistoryByDTCItem(db, linkedTRDTCItem.TRDTCItemID);
                    sequence = dtcHistories.Count + 1;
                    td = DTCLogic.GetTD(linkedTRDTCItem.OpeningCA, linkedTRDTCItem.OpeningTB);

                    // The linked item gets the same TD on both sides of its CTS row, so only its
                    // rate changes.
                    AddDTOperation(db, linkedTRDTCItem.TRDTCItemID, sequence, "CTS", scCRJournal, td, td, linkedTRDTCItem.OpeningRate, rate, lockInfo);
                }


                // The opening balances are zeroed after both CTS rows are added, because those
                // rows are built from the old OpeningCA, OpeningTB and OpeningRate.
                LogLogic.LogChange(db.TransactionID, dtcItem.TRDTCItemID, lockInfo.UserID, dtcItem, entity =>
                {
                    entity.AdjustmentType = entity.AdjustmentType.Retyped(DTCOBAdjustType.CS);
                    entity.HistoricalDebit = 0;
                    entity.HistoricalCredit = 0;
                    entity.OpeningCA = 0;
                    entity.OpeningTB = 0;
                    entity.OpeningRate = 0;
                    entity.OpeningDTCTo = trdtcItems.Where(x => x.LinkedTRDTCItemID == entity.TRDTCItemID).FirstOrDefault()?.TRDTCItemID ?? null;
                    // An existing carry-forward journal is kept; dtCRJournal is used only when
                    // none is set.
                    entity.CarryForwardCrJournalExportID = entity.CarryForwardCrJournalExportID ?? dtCRJournal;
                    entity.SubCarryForwardCrJournalExportID = scCRJournal;
                });


                if (linkedTRDTCItem != null)
                {
                    // The linked item is cleared through a tracked copy, and the changes are
                    // copied back onto the loaded instance.
                    InitHelper.ProxyWithCopyBack(linkedTRDTCItem, x => DatabaseSelector.TrackTRDTCItem(db, x.TRDTCItemID), entity =>
                    {
                        entity.Clear();
                    });
                }

                await db.SaveChangesAsync();


                // The recalculations run after the save so they read the updated items and
                // history, with the year first, then the item journal, then the year journal.
                await TRCalculationLogic.CalculateTRDTC(db, trYearID, lockInfo);
                await TRCalculationLogic.CalculateTRDTJournal(db, itemID, lockInfo);
                await TRCalculationLogic.CalculateTRJournal(db, trYearID, lockInfo);

            }
            finally
            {
                // Only a once-off lock is released here; a longer-held screen lock stays with the
                // caller.
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }

#endif

        public static async Task<string> GetAdjustmentXML(IRenveFenDbContext db, int trYearID, long itemID, bool inFC, DTCOBAdjustType adjustmentType, decimal openingCA, decimal openingTB, LockInfo lockInfo, params string[] roles)
        {
            var (gridFilterItems, grid) = await CreateAdjustmentXML(db, trYearID, itemID, inFC, adjustmentType, openingCA, openingTB, lockInfo, roles);

            // All three XML getters wrap the filter items and grid in one "u" element and return
            // it unformatted.
            var result = new XmlList("u");

            result.Add(gridFilterItems);
            result.Add(grid);

            return result.ToXML().ToString(SaveOptions.DisableFormatting);
        }

        public static async Task<string> GetDTCMappingXML(IRenveFenDbContext db, int trYearID, LockInfo lockInfo, params string[] roles)
        {
            var (gridFilterItems, grid) = await CreateDTCMappingXML(db, trYearID, lockInfo, roles);

            var result = new XmlList("u");

            result.Add(gridFilterItems);
            result.Add(grid);

            return result.ToXML().ToString(SaveOptions.DisableFormatting);
        }

#if NOT_YET_COMPILING // CreateSpecialLossesWorksheetXML exists nowhere
        public static async Task<string> GetSpecialLossesWorksheetXML(IRenveFenDbContext db, int trYearID, bool showFC, LockInfo lockInfo, params string[] roles)
        {
            var (gridFilterItems, grid) = await CreateSpecialLossesWorksheetXML(db, trYearID, showFC, lockInfo, roles);

            var result = new XmlList("u");

            result.Add(gridFilterItems);
            result.Add(grid);

            return result.ToXML().ToString(SaveOptions.DisableFormatting);
        }
#endif
    }
}
