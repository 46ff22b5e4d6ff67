/*
 * Adds DTC calculation items to a calc header and maps a row of a workbook's hidden mapping
 * worksheet onto a DTC item. Both methods follow the same pattern: take a lock with
 * AccessLogic.GetLockOrFail, do the work inside a try, save the changes, hold on to any exception,
 * remove a once-off screen lock in finally, and then rethrow the held exception. AddItems either
 * copies one linked DTC item or creates itemCount unlinked items with unique titles. AddMapping
 * reads a rounded value from the rendered workbook, records the mapping, updates the item's value,
 * saves, and then runs three calculations in a fixed order.
 */
using System;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using RenveFen.Logic.Calculations;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using RenveFen.Utilities;
using RenveFen.Utilities.Extensions;
using static RenveFen.Utilities.WorkbookUtils;

namespace RenveFen.Logic
{
    public static partial class DTCLogic
    {
        #region Methods

        /// <summary>
        /// Adds a calculation item to a given DTC calc header based on the values of a selected DTC item.
        /// </summary>
        /// <param name="db"></param>
        /// <param name="calculationGroupID"></param>
        /// <param name="calcHeaderID"></param>
        /// <param name="linkedItemID"></param>
        /// <param name="itemTitle"></param>
        /// <param name="newRate"></param>
        /// <param name="itemCount"></param>
        /// <param name="lockInfo"></param>
        public static async Task AddItems(IRenveFenDbContext db, int calculationGroupID, int calcHeaderID, long? linkedItemID, string itemTitle, decimal newRate, int itemCount, LockInfo lockInfo)
        {
            // The lock is taken before the try, so if this call throws, the finally block never
            // runs and no screen lock is removed.
            await AccessLogic.GetLockOrFail(db, lockInfo);
            // Any exception is kept here and only rethrown after the finally block has awaited the
            // lock removal.
            Object exception = null;

            try
            {
                // Percentage decimal places are used because the values rounded here are rates.
                var decimalPlaces = await GlobalLogic.GetPercentageDecimalPlaces(db);
                long? newLinkedCalcItemID = null;
                long? newLinkedItemID = null;
                string newItemDescription = string.Empty;
                decimal newItemOpeningRate = 0;
                decimal newItemClosingRate = 0;

                // With a linked item, exactly one item is created, and itemTitle, newRate and
                // itemCount are ignored.
                if (linkedItemID != null)
                {
                    DTCItem linkedItem = DatabaseSelector.SelectDTCItem(db, (long)linkedItemID);
                    CalculationItem linkedCalcItem = DatabaseSelector.SelectCalculationItem(db, linkedItem.CalculationItemID);

                    //Populate the variables:
                    newLinkedCalcItemID = linkedCalcItem.CalculationItemID;
                    newLinkedItemID = linkedItem.DTCItemID;
                    CalculationGroup calcGroup = DatabaseSelector.SelectCalculationGroup(db, calculationGroupID);
                    // For example, a linked item "Plant" in group "Deferred" gives the description
                    // "Plant - Deferred".
                    newItemDescription = $"{linkedCalcItem.DisplayText} - {calcGroup.DisplayText}";
                    // For example, an opening rate of 12.34567 with 2 decimal places rounds to
                    // 12.35.
                    newItemOpeningRate = Math.Round(linkedItem.OpeningRate, decimalPlaces);
                    newItemClosingRate = Math.Round(linkedItem.ClosingRate, decimalPlaces);

                    //Add a calc item:
                    CalculationItem newItem = db.CalculationItem.Create();
                    db.CalculationItem.Add(newItem);
                    // The new item's properties are set inside the lambda passed to LogChange,
                    // together with the transaction ID and user ID.
                    LogLogic.LogChange(db.TransactionID, newItem.CalculationItemID, lockInfo.UserID, newItem, x =>
                    {
                        x.CalculationGroupID = calculationGroupID;
                        x.DisplayText = newItemDescription;
                        x.LinkedCalculationItemID = newLinkedCalcItemID;
                    });
                    // The items in the group are resequenced after each add, so the new item gets
                    // a position.
                    ModifyHelper.SequenceCalculationItemsInGroupForTemplate(db, calculationGroupID);
                    DTCItem newDTCItem = db.DTCItem.Create();
                    db.DTCItem.Add(newDTCItem);
                    LogLogic.LogChange(db.TransactionID, newDTCItem.DTCItemID, lockInfo.UserID, newDTCItem, x =>
                    {
                        // This ties the DTC item to the calculation item that was just created.
                        x.CalculationItemID = newItem.CalculationItemID;
                        x.CalculationGroupID = calculationGroupID;
                        x.CalcHeaderID = calcHeaderID;
                        x.LinkedDTCItemID = newLinkedItemID;
                        x.OpeningRate = newItemOpeningRate;
                        x.ClosingRate = newItemClosingRate;
                    });
                }
                else
                {
                    // An unlinked item uses newRate for both the opening and the closing rate.
                    newItemDescription = itemTitle;
                    newItemOpeningRate = Math.Round(newRate, decimalPlaces);
                    newItemClosingRate = Math.Round(newRate, decimalPlaces);
                    // If itemCount is zero or negative, nothing is created, but SaveChanges still
                    // runs.
                    for (int i = 0; i < itemCount; i++)
                    {
                        // The items already in this group under the header are fetched again on
                        // each pass, and the candidate title is checked against them.
                        var currentItems = EnumerableFilter.FilterByGroup(FetchHelper.SelectCalculationItemsDTCByHeader(db, calcHeaderID), calculationGroupID);
                        var count = 1;
                        // This searches for the first free title: count 1 uses the bare title and
                        // later counts append the number with no separator. For example, with
                        // "Cost" and "Cost2" taken, the result is "Cost3".
                        while (true)
                        {
                            if (count == 1)
                            {
                                newItemDescription = itemTitle;
                            }
                            else
                            {
                                newItemDescription = $"{itemTitle}{count}";
                            }
                            if (!currentItems.Any(x => x.DisplayText == newItemDescription))
                            {
                                break;
                            }

                            count++;
                        }

                        CalculationItem newItem = db.CalculationItem.Create();
                        db.CalculationItem.Add(newItem);
                        LogLogic.LogChange(db.TransactionID, newItem.CalculationItemID, lockInfo.UserID, newItem, x =>
                        {
                            x.CalculationGroupID = calculationGroupID;
                            x.DisplayText = newItemDescription;
                            // newLinkedCalcItemID is still null in this branch, so the item has no
                            // link.
                            x.LinkedCalculationItemID = newLinkedCalcItemID;
                        });
                        ModifyHelper.SequenceCalculationItemsInGroupForTemplate(db, calculationGroupID);
                        DTCItem newDTCItem = db.DTCItem.Create();
                        db.DTCItem.Add(newDTCItem);
                        LogLogic.LogChange(db.TransactionID, newDTCItem.DTCItemID, lockInfo.UserID, newDTCItem, x =>
                        {
                            x.CalculationItemID = newItem.CalculationItemID;
                            x.CalculationGroupID = calculationGroupID;
                            x.CalcHeaderID = calcHeaderID;
                            // newLinkedItemID is also null here, so the DTC item is not linked.
                            x.LinkedDTCItemID = newLinkedItemID;
                            x.OpeningRate = newItemOpeningRate;
                            x.ClosingRate = newItemClosingRate;
                        });
                    }
                }

                // A single save commits every entity added in either branch.
                await db.SaveChangesAsync();
            }
            catch (Exception ex)
            {
                exception = ex;
            }
            finally
            {
                // The screen lock is removed only for once-off locks, whether the work succeeded
                // or failed.
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }

            // ExceptionDispatchInfo rethrows the held exception with its original stack trace
            // intact.
            if (exception is Exception ex2)
                ExceptionDispatchInfo.Capture(ex2).Throw();
        }

        /// <summary>
        /// Adds an item mapping for passthrough mapped items and calculates the journal.
        /// </summary>
        /// <param name="db"></param>
        /// <param name="taxPeriodID"></param>
        /// <param name="itemType"></param>
        /// <param name="itemID"></param>
        /// <param name="row"></param>
        /// <param name="lockInfo"></param>
        /// <returns></returns>
        public static async Task AddMapping(IRenveFenDbContext db, int taxPeriodID, string itemType, long itemID, int row, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);
            Object exception = null;

            try
            {
                // General decimal places are used here, not percentage places, because the mapped
                // value is an amount and not a rate.
                var decimalPlaces = await GlobalLogic.GetDecimalPlaces(db);
                var calcHeader = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, taxPeriodID);
                var taxJournalHeader = DatabaseSelector.SelectTaxJournalHeaderByCalculation(db, calcHeader.Id);
                var item = DatabaseSelector.TrackDTCItem(db, itemID);
                // The Excel metas are narrowed to calculation type "TP" and this tax period, then
                // to item type "DTC", then to this item ID.
                var excel = EnumerableFilter.FilterByItem(EnumerableFilter.FilterByItemType(DatabaseSelector.TrackExcelMetasByCalculationTypeAndID(db, "TP", taxPeriodID), "DTC"), itemID);
                var group = DatabaseSelector.SelectCalculationGroup(db, item.CalculationGroupID);
                var isNewJnlMethodValid = await ManagerLogic.IsNewJnlMethodValid(db, calcHeader.DateCreated);
                // The rendered workbook is fetched for "TP", this tax period and the locking user,
                // and its hidden mapping worksheet supplies the mapped values.
                var workbookContainer = await Framework.Cache.WorkbookCacheHelper.GetRenderedWorkbookByCalculationTypeAndIdAsync(db, "TP", taxPeriodID, lockInfo.UserID);
                var renderedWorkbook = workbookContainer.RenderedWorkbook;
                var hiddenMappingWorksheet = WorkbookUtils.GetHiddenMappingWorksheet(renderedWorkbook);
                var usedRows = WorkbookUtils.GetUsedRows(hiddenMappingWorksheet);
                // Item3 of the mapping info for the given row is the value to map; if it cannot
                // convert to decimal, the exception is held and rethrown after the finally block.
                var mappingInfo = WorkbookUtils.GetMappingInfo(usedRows, row);
                var value = Convert.ToDecimal(mappingInfo.Item3);
                // For example, 1234.5678 with 2 decimal places rounds to 1234.57.
                value = Math.Round(value, decimalPlaces);

                //Add calc item mapping:
                WorkbookLogic.AddMappingPassthrough(db, "TP", taxPeriodID, itemType, itemID, row, lockInfo);

                //Update itemvalue:
                UpdateMappedItemValuePassthrough(db, calcHeader, item, excel, group, taxJournalHeader.TaxJournalHeaderID, decimalPlaces, isNewJnlMethodValid, itemType, value, lockInfo);

                // The changes are saved before the calculations, which then run in order: the DTC
                // journal for this item, then the DTC for the calc header, then the journal for
                // the tax period.
                await db.SaveChangesAsync();
                await CalculationLogic.CalculateDTCJournal(db, itemID, lockInfo);
                await CalculationLogic.CalculateDTC(db, calcHeader.Id, lockInfo);
                await CalculationLogic.CalculateJournal(db, taxPeriodID, lockInfo);
            }
            catch (Exception ex)
            {
                exception = ex;
            }
            finally
            {
                // As in AddItems, a once-off lock is released here whether the mapping succeeded
                // or not.
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }

            if (exception is Exception ex2)
                ExceptionDispatchInfo.Capture(ex2).Throw();
        }

        #endregion Methods
    }
}
