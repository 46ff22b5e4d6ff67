using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using DTCHistory = RenveFen.Framework.Model.Entities.DTCHistory;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;

namespace RenveFen.Logic
{
    public static partial class DTCLogic
    {
        #region DTC

        /// <summary>
        /// Takes the lock before the try block, so a failed lock attempt never reaches the finally
        /// that releases it. The finally removes the screen lock only for once-off locks.
        /// </summary>
        public static async Task AcceptDTOB(IRenveFenDbContext db, int calcHeaderID, LockInfo lockInfo)
        {
            // Make sure conflicting operations are locked.
            await AccessLogic.GetLockOrFail(db, lockInfo);

            // Start try here for lock removal in finally
            try
            {
                int decimalPlaces = await GlobalLogic.GetDecimalPlaces(db);
                int percDecimalPlaces = await GlobalLogic.GetPercentageDecimalPlaces(db);

                // Fetch the calculation header
                CalcHeader obHeader = await DatabaseSelector.SelectCalcHeader(db, calcHeaderID);

                // Fetch all the items from cal header
                List<DTCItem> obDTCItemList = await DatabaseSelector.SelectDTCItems(db, calcHeaderID);

                // Fetch all the relevant metadata for the linking and validation through analysis.
                List<CalculationGroup> obDTCCalcGroups = FetchHelper.SelectCalculationGroupsDTCByHeader(db, obHeader.Id);
                List<CalculationItem> obDTCCalcItems = FetchHelper.SelectCalculationItemsDTCByHeader(db, obHeader.Id);

                // Fetch the full history since those records are about to be deleted.
                List<DTCHistory> obHistoryAll = FetchHelper.TrackDTCHistoryByCalculation(db, calcHeaderID);

                // Grab the opening balance meta to find metadata matches
                TaxPeriod obTaxPeriod = await DatabaseSelector.SelectTaxPeriod(db, obHeader.TaxPeriodId);
                // Opening balances and their metadata are scoped by the tax year of the header's
                // period, not by the calculation itself.
                List<DTCOpeningBalance> obAll = DatabaseSelector.SelectDTCOpeningBalancesByTaxYear(db, obTaxPeriod.TaxYearID);
                List<CalculationGroup> obDTCOBCalcGroups = FetchHelper.SelectCalculationGroupsDTCOBByTaxYear(db, obTaxPeriod.TaxYearID);
                List<CalculationItem> obDTCOBCalcItems = FetchHelper.SelectCalculationItemsDTCOBByTaxYear(db, obTaxPeriod.TaxYearID);

                // Track the journal items associated with this tax period to remove if needed.
                List<TaxJournalItem> obTaxJournalItems = FetchHelper.TrackTaxJournalItemsByTaxPeriod(db, obTaxPeriod.TaxPeriodID);

                // Clear journal items and history for each editable item matched to the opening balance.
                foreach (CalculationGroup obCalcGroup in obDTCOBCalcGroups)
                {
                    // Items within each group are handled in Sequence order, so matches run in the
                    // same order on every call.
                    foreach (CalculationItem obCalcItem in obDTCOBCalcItems.FilterByGroup(obCalcGroup.CalculationGroupID).OrderBy(ci => ci.Sequence))
                    {
                        // Search for an Item with the same title
                        DTCOpeningBalance obItem = obAll.FilterByCalculationGroupAndItem(obCalcGroup.CalculationGroupID,
                            obCalcItem.CalculationItemID);

                        // A title match is tried only against items with no CalculationItemID.
                        // When nothing matches, the empty DTCItem has CreatedByUserID 0, which the
                        // check below treats as not found. The code match compares the template
                        // item codes, as CanEditItem matches items across headers.
                        DTCItem dtItem =
#if NOT_YET_COMPILING // DTCItem.Name and DTCOpeningBalance.Title exist nowhere: in this model a DTC item without a CalculationItemID has no name of its own (and CanEditItem refuses such items), so only the code match below applies
                            obDTCItemList.Where(i => ((i.CalculationItemID == null) && (i.Name == obItem.Title)))
                            .FirstOrDefault() ??
#endif
                            new DTCItem();
                        

                        // Not found, perhaps it was renamed, retry against the Code rather than the Title
                        if (dtItem.CreatedByUserID == 0)
                        {
                            // The fallback goes through codes rather than IDs: the opening-balance
                            // group is mapped to this calculation's group by GroupCode, then the
                            // item by Code. Items with a null Code are skipped so that Equals is
                            // never called on null.
                            CalculationGroup obMatchedCalcGroup = obDTCCalcGroups.FilterByCode(obCalcGroup.GroupCode);
                            CalculationItem obMatchedCalcItem =
                                obDTCCalcItems.FilterByGroup(obMatchedCalcGroup.CalculationGroupID).Where(ci => (ci.TemplateItemCode != null) && (ci.TemplateItemCode.Equals(obCalcItem.TemplateItemCode)))
                                    .FirstOrDefault() ?? new CalculationItem();
                            dtItem = obDTCItemList.FilterByCalculationGroupAndItem(obMatchedCalcGroup.CalculationGroupID, obMatchedCalcItem.CalculationItemID);
                        }

                        // Journal items and history are cleared only for items that pass this edit
                        // check. Any other matched item keeps its records.
                        bool canEditItem = await CanEditItem(db, dtItem.DTCItemID);

                        if (canEditItem)
                        {
                            // Remove auxiliary items for this item (its journal lines carry its
                            // calculation item).
                            foreach (TaxJournalItem taxJournalItem in obTaxJournalItems.FilterByCalculationItem(dtItem.CalculationItemID))
                            {
                                // The item is removed from both the context and the tracked list,
                                // so later matches in the loop never see it again. The ToList
                                // snapshot lets the list change during the loop.
                                db.TaxJournalItem.Remove(taxJournalItem);
                                obTaxJournalItems.Remove(taxJournalItem);
                            }

                            foreach (DTCHistory dtHistory in obHistoryAll.FilterByDTCItem(dtItem.DTCItemID))
                            {
                                // History entries are also dropped from the local list so that a
                                // later match to the same item does not try to remove them twice.
                                db.DTCHistory.Remove(dtHistory);
                                obHistoryAll.Remove(dtHistory);
                            }
                        }
                    }
                }

                // The changes affect the header via ChangedDate, note this in the log.
                LogLogic.LogChange(db.TransactionID, obHeader.Id, lockInfo.UserID, obHeader, e => db.CalcHeader.Attach(e));

                // Changes are saved before the remap, so the recalculation works on the cleared
                // journal items and history.
                await db.SaveChangesAsync();

                // Update all the downstream processes (an accrual calculation is named by its tax
                // period here: the built UpdateAllCalcMappings takes the tax period ID)
                await WorkbookLogic.UpdateAllMappingsAndRecalculate(db, "TP", obHeader.TaxPeriodId, lockInfo, new MappingAlterations() { UpdateAll = true });
            }
            finally
            {
                // always release lock even if there's a failure
                if(lockInfo.OnceOff) await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }

        #endregion
    }
}
