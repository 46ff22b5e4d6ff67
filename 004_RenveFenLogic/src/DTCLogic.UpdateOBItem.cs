/*
 * Updates the opening-balance values of one item in a calculation, and the display text of a
 * calculation item, each under a lock. Both methods take the lock before their try block and, in
 * the finally block, remove it only when it is marked once-off. UpdateOBItem rounds the opening
 * amounts onto the item and derives foreign-currency values for its opening-balance record. It
 * then copies the amounts to items linked to it, saves, and reruns the DTC and journal
 * calculations. UpdateOBCalculationItem logs the new display text, repoints the first linked
 * item's calculation item, and saves.
 */
using AutoMapper;
using System;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;
using CompanyCurrency = RenveFen.Framework.Model.Entities.CompanyCurrency;
using ERItem = RenveFen.Framework.Model.Entities.ERItem;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;

namespace RenveFen.Logic
{
    public static partial class DTCLogic
    {
        #region UpdateOBItem

        public static async Task UpdateOBItem(IRenveFenDbContext db, int calcHeaderID, Boolean isFC, long itemID,
            decimal openingCA, decimal openingTB, decimal openingRate, LockInfo lockInfo)
        {
            // The lock is taken outside the try, so if acquiring it fails, the finally block never
            // runs and no screen lock removal is attempted.
            await AccessLogic.GetLockOrFail(db, lockInfo);
            try
            {
                // Amounts are rounded to decimalPlaces, while the rate uses
                // percentageDecimalPlaces.
                int decimalPlaces = await GlobalLogic.GetDecimalPlaces(db);
                int percentageDecimalPlaces = await GlobalLogic.GetPercentageDecimalPlaces(db);

                CalcHeader calcHeader = await DatabaseSelector.SelectCalcHeader(db, calcHeaderID);

                var itemList = await DatabaseSelector.SelectDTCItems(db, calcHeaderID);
                var item = itemList.FilterItem(itemID);

                TaxPeriod taxPeriod = await DatabaseSelector.SelectTaxPeriod(db, calcHeader.TaxPeriodId);

                var doc = DatabaseSelector.SelectDTCOpeningBalancesByTaxYear(db, taxPeriod.TaxYearID);
                // The opening-balance record is matched by the edited item's calculation group and
                // calculation item, not by the item's own ID.
                var item_ob = doc.FilterByCalculationGroupAndItem(item.CalculationGroupID, item.CalculationItemID);

                CompanyCurrency LC = FetchHelper.SelectLC(db, calcHeader.CompanyId, taxPeriod.EndDate);
                CompanyCurrency FC = FetchHelper.SelectFC(db, calcHeader.CompanyId, taxPeriod.EndDate);
                // The invert flag from this lookup is passed to every AtOpeningRate call below.
                ERItem exchangeRate = FetchHelper.FetchExchangeRate(db, taxPeriod.TaxPeriodID,
                    LC.CurrencyID, FC.CurrencyID, out Boolean invert);

                //Line 20 - LC OB, Line 25 - FC OB
                InitHelper.ProxyWithCopyBack(item, i => DatabaseSelector.TrackDTCItem(db, i.DTCItemID), i =>
                {
                    // isFC chooses which pair of amounts is written; the opening rate is set in
                    // both cases. Math.Round defaults to banker's rounding, so with 2 places
                    // 1234.5678 becomes 1234.57 and 2.345 becomes 2.34.
                    if (isFC)
                    {
                        i.FCOpeningCA = Math.Round(openingCA, decimalPlaces);
                        i.FCOpeningTB = Math.Round(openingTB, decimalPlaces);
                    }
                    else
                    {
                        i.OpeningCA = Math.Round(openingCA, decimalPlaces);
                        i.OpeningTB = Math.Round(openingTB, decimalPlaces);
                    }
                    i.OpeningRate = Math.Round(openingRate, percentageDecimalPlaces);
                });

                // A nonzero creator ID is the condition for writing the opening-balance record;
                // with zero, the record's foreign-currency values are left unchanged.
                if (item_ob.CreatedByUserID != 0)
                {
                    decimal fcOCAValue = item.FCOpeningCA;
                    decimal fcOTBValue = 0;

                    // A non-monetary item keeps its current FCOpeningCA, while other items have it
                    // converted from the local OpeningCA. OpeningTB is converted in both cases.
                    if (!item.IsNonMonetary)
                        fcOCAValue = exchangeRate.AtOpeningRate(item.OpeningCA, invert);
                    fcOTBValue = exchangeRate.AtOpeningRate(item.OpeningTB, invert);
                    InitHelper.ProxyWithCopyBack(item_ob, i => DatabaseSelector.TrackDTCOpeningBalance(db, i.DTCOpeningBalanceID), i =>
                    {
                        i.FCOpeningCA = fcOCAValue;
                        i.FCOpeningTB = fcOTBValue;
                    });
                }

                // UPDATE ALL LINKED TO ITEMS
                foreach (var linkedItem in itemList)
                {
                    // Only items whose link points at the edited item are touched; they receive
                    // its local CA and TB, not the foreign-currency amounts.
                    if (linkedItem.LinkedDTCItemID != null && linkedItem.LinkedDTCItemID == item.DTCItemID) //Because Opening will only update the linked item (e.g. Line 4.2 amount updates Line 16.2)
                    {
                        InitHelper.ProxyWithCopyBack(linkedItem, i => DatabaseSelector.TrackDTCItem(db, i.DTCItemID), i =>
                        {
                            i.OpeningCA = item.OpeningCA;
                            i.OpeningTB = item.OpeningTB;
                        });

                        // item_ob is reused here, so each linked item's own opening-balance record
                        // is looked up and updated under the same nonzero-creator rule.
                        item_ob = doc.FilterByCalculationGroupAndItem(linkedItem.CalculationGroupID, linkedItem.CalculationItemID);
                        if (item_ob.CreatedByUserID != 0)
                        {
                            InitHelper.ProxyWithCopyBack(item_ob, i => DatabaseSelector.TrackDTCOpeningBalance(db, i.DTCOpeningBalanceID), i =>
                            {
                                i.OpeningCA = linkedItem.OpeningCA;
                                i.OpeningTB = linkedItem.OpeningTB;
                            });
                        }
                    }
                }

                // Changes are saved before recalculation so that the calculations read the new
                // opening values.
                await db.SaveChangesAsync();

                // The DTC calculation runs before the journal calculation for the header's tax
                // period.
                await CalculationLogic.CalculateDTC(db, calcHeaderID, lockInfo);
                await CalculationLogic.CalculateJournal(db, calcHeader.TaxPeriodId, lockInfo);
            }
            finally
            {
                // Without OnceOff the lock is left in place for the caller to manage.
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }

        #endregion

        #region UpdateOBCalculationItem

        public static async Task UpdateOBCalculationItem(IRenveFenDbContext db, int calcHeaderID, long calculationItemID,
            long dtCalculationItemID,
            string displayText, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);
            try
            {
                var itemList = await DatabaseSelector.SelectDTCItems(db, calcHeaderID);

                var newCalcItem = DatabaseSelector.TrackCalculationItem(db, calculationItemID);
                // The display text is set through LogChange on the tracked calculation item, so
                // the change is applied alongside its log entry.
                LogLogic.LogChange(db.TransactionID, newCalcItem.CalculationItemID, lockInfo.UserID, newCalcItem,
                    c => c.DisplayText = displayText);

                foreach (var linkedItem in itemList)
                {
                    // Linked items are matched against dtCalculationItemID, which is compared with
                    // LinkedDTCItemID.
                    if (linkedItem.LinkedDTCItemID != null && linkedItem.LinkedDTCItemID == dtCalculationItemID) //Because Opening will only update the linked item (e.g. Line 4.2 amount updates Line 16.2)
                    {
                        var linkedCalcitem = DatabaseSelector.SelectCalculationItem(db, linkedItem.CalculationItemID);
                        // The group comes from the edited calculation item, so the linked item
                        // takes over that item's group as well as its ID and text.
                        var linkedCalculationGroup = DatabaseSelector.SelectCalculationGroup(db, newCalcItem.CalculationGroupID);

                        InitHelper.ProxyWithCopyBack(linkedCalcitem, l => db.CreateProxy(l), l =>
                        {
                            l.CalculationItemID = newCalcItem.CalculationItemID;
                            l.DisplayText = newCalcItem.DisplayText;
                            l.CalculationGroupID = newCalcItem.CalculationGroupID;
                            l.CalculationGroup = linkedCalculationGroup;
                        });
                        // Only the first matching linked item is updated.
                        break;
                    }
                }
                // Saving happens even when no linked item matched, so the display text change is
                // still persisted.
                await db.SaveChangesAsync();
            }
            finally
            {
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }

        #endregion
    }
}
