/*
 * Implements three currency swap operations on ER headers and items, each run under a lock that
 * comes from AccessLogic.GetLockOrFail and, for once-off locks, is removed in a finally block even
 * when the work throws. The base swap resets a header's processed state and rebuilds the
 * rate-bearing items through InitHelper.FillER. The closing and opening swaps rebuild the chosen
 * item and its date-adjacent neighbours through FillFrom, save, then pass the collected items to
 * ManagerLogic.Recalculate. Within each method the order is fixed: take the lock, log the changes,
 * save, and recalculate where it applies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DevExpress.Spreadsheet;
using EnumsNET;
using MoreLinq;
using Newtonsoft.Json;
using NJsonSchema;
using Serilog;
using RenveFen.Data;
using RenveFen.Framework;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;
using UnitsNet;
using UnitsNet.Units;
using Z.EntityFramework.Plus;
using ERHeader = RenveFen.Framework.Model.Entities.ERHeader;
using ERItem = RenveFen.Framework.Model.Entities.ERItem;

namespace RenveFen.Logic
{
    public static partial class ManagerLogic
    {
        #region section ----------------- Swap methods ------------
        /// <summary>
        /// Works on the whole header, so every item under erHeaderID is a candidate, unlike the two
        /// item-level swaps below.
        /// </summary>
        public static async Task SwapBaseCurrencies(IRenveFenDbContext db, int erHeaderID, LockInfo lockInfo)
        {
            // Taken before the try, so a failed lock attempt never reaches the finally and never
            // removes a lock this call does not hold.
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                var erHeader = await DatabaseSelector.TrackERHeader(db, erHeaderID);

                var items = DatabaseSelector.SelectERItems(db, erHeaderID);

                // Hands LogChange the tracked header, the transaction and the user, plus a
                // delegate that clears IsProcessed and sets BaseCurrencyRateSetID to 0, so the
                // header must be processed again afterwards.
                LogLogic.LogChange<ERHeader>(db.TransactionID, erHeader.ERHeaderID, lockInfo.UserID, erHeader, delegate (ERHeader eh)
                {                
                    eh.IsProcessed = false;
                    eh.BaseCurrencyRateSetID = 0;
                });

                foreach (var item in items)
                {
                    // Items whose three rates are all zero are skipped; an item with OpeningRate
                    // 0, AverageRate 0 and ClosingRate 1.2 still goes through FillER with the tax
                    // authority's currency code and the header's base currency code.
                    if(item.OpeningRate != decimal.Zero || item.AverageRate != decimal.Zero || item.ClosingRate != decimal.Zero)
                        InitHelper.ProxyWithCopyBack(item, p => InitHelper.FillER(p, erHeader.Company.TaxAuthority.CurrencyCode , erHeader.BaseCurrencyCode), delegate(ERItem proxy)
                    {
                        // The callback zeroes all three rates on the proxy.
                        proxy.OpeningRate = proxy.AverageRate = proxy.ClosingRate = decimal.Zero;
                       
                    });
                }

                // Saved once after the loop, so the header change and all item changes go in a
                // single SaveChangesAsync call.
                await db.SaveChangesAsync();
            }
            finally
            {
                // Only once-off locks are released here; any other lock stays with the caller.
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }

        /// <summary>
        /// Moves closing FX for one item: its log entry clears DateMetaSetID and AmountMetaSetID,
        /// and items sharing its end date or starting on priorDay are rebuilt.
        /// </summary>
        public static async Task SwapClosingCurrencies(IRenveFenDbContext db, long erItemID, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);
            try
            {
            // Loaded as a tracked item, so the log delegate's edits can be stored by the
            // SaveChangesAsync call below.
            var thisItem = DatabaseSelector.TrackERItem(db, erItemID);
            var items = DatabaseSelector.SelectERItems(db, thisItem.ERHeaderID);
            var itemList = new List<ERItem>();
            LogLogic.LogChange<ERItem>(db.TransactionID, thisItem.ERItemID, lockInfo.UserID, thisItem, delegate (ERItem ei)
            {
                ei.DateMetaSetID = 0;
                ei.AmountMetaSetID = 0;
            });

            // The chosen item is always recalculated, even if no other item matches.
            itemList.Add(thisItem);

            // Holds the day after thisItem's end date, so an item ending on day N gives priorDay
            // N+1 and picks up items that start on day N+1.
            var priorDay = thisItem.EndDate.AddDays(1);

            foreach (var item in items)
            {
                //Swap FX for this item
                //pull any other table with this end date
                //push FX from that table forward 1 day            

                if (item.EndDate == thisItem.EndDate)
                {
                    ERItem dbItem = null;
                    // Calls FillFrom with the header's currency and base currency and the item's
                    // closing, average and opening rates; dbItem is passed by ref and the value it
                    // holds afterwards is what gets queued for recalculation.
                    InitHelper.ProxyWithCopyBack(item, p => p.
                            FillFrom(item.ERHeader.CurrencyCode, item.ERHeader.BaseCurrencyCode, item.ClosingRate,
                            item.AverageRate, item.OpeningRate, p.StartDate, p.EndDate,
                            ref dbItem), delegate (ERItem proxy)
                    {
                        // Clears the three rate set IDs in the logged change for each rebuilt
                        // item.
                        LogLogic.LogChange<ERItem>(db.TransactionID, proxy.ERItemID, lockInfo.UserID, proxy, delegate (ERItem ei)
                        {
                            ei.OpeningRateSetID = 0;
                            ei.AverageRateSetID = 0;
                            ei.ClosingRateSetID = 0;
                        });
                    });

                    itemList.Add(dbItem);
                }
                // Not an else branch, so one item that meets both conditions is filled and added
                // twice; the Distinct below removes the duplicate entries.
                if (item.StartDate == priorDay)
                {
                    ERItem dbItem2 = null;

                    InitHelper.ProxyWithCopyBack(item, p => p.
                            FillFrom(item.ERHeader.CurrencyCode, item.ERHeader.BaseCurrencyCode, item.ClosingRate,
                            item.AverageRate, item.OpeningRate, p.StartDate, p.EndDate,
                            ref dbItem2), delegate (ERItem proxy)
                    {
                        LogLogic.LogChange<ERItem>(db.TransactionID, proxy.ERItemID, lockInfo.UserID, proxy, delegate (ERItem ei)
                        {
                            ei.OpeningRateSetID = 0;
                            ei.AverageRateSetID = 0;
                            ei.ClosingRateSetID = 0;
                        });
                    });
                    itemList.Add(dbItem2);
                }
            }

            // The save comes before Recalculate, so the recalculation runs on the stored changes.
            await db.SaveChangesAsync();

            // Duplicates arise because thisItem, which shares its own end date, can be added both
            // directly and from the loop.
            itemList = itemList.Distinct().ToList();

            // The second argument is always an empty list in these swaps.
            await ManagerLogic.Recalculate(db, itemList, new List<ERItem>(), lockInfo);
            }
            finally
            {
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }

        /// <summary>
        /// Mirror of the closing swap that looks backwards: items sharing thisItem's start date,
        /// and items ending on the day before it, are rebuilt.
        /// </summary>
        public static async Task SwapOpeningCurrencies(IRenveFenDbContext db, long erItemID, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                var thisItem = DatabaseSelector.TrackERItem(db, erItemID);

                var items = DatabaseSelector.SelectERItems(db, thisItem.ERHeaderID);
                var itemList = new List<ERItem>();
                LogLogic.LogChange<ERItem>(db.TransactionID, thisItem.ERItemID, lockInfo.UserID, thisItem, delegate (ERItem ei)
                {
                    ei.DateMetaSetID = 0;
                    ei.AmountMetaSetID = 0;
                });

                itemList.Add(thisItem);

                // For a start on day N this gives day N-1, the end date of the item just before
                // it.
                var priorDay = thisItem.StartDate.AddDays(-1);

                foreach (var item in items)
                {
                    //Swap FX for this item
                    //pull any other table with this start date
                    //push FX from that table back 1 day
                        

                        if(item.StartDate == thisItem.StartDate)
                        {
                            // Same FillFrom call as in the closing swap, run for items that share
                            // thisItem's start date.
                            ERItem dbItem = null;
                            InitHelper.ProxyWithCopyBack(item, p => p.
                                FillFrom(item.ERHeader.CurrencyCode , item.ERHeader.BaseCurrencyCode , item.ClosingRate,
                                item.AverageRate, item.OpeningRate, p.StartDate, p.EndDate, 
                                ref dbItem ), delegate(ERItem proxy)
                            {
                                LogLogic.LogChange<ERItem>(db.TransactionID, proxy.ERItemID, lockInfo.UserID, proxy, delegate (ERItem ei)
                                {
                                    ei.OpeningRateSetID = 0;
                                    ei.AverageRateSetID = 0;
                                    ei.ClosingRateSetID = 0;
                                });
                            });

                            itemList.Add(dbItem);
                        }                   
                        // Also not an else branch, so an item can be added by both checks and is
                        // then deduplicated.
                        if (item.EndDate == priorDay)
                        {
                            ERItem dbItem2 = null;

                            InitHelper.ProxyWithCopyBack(item, p => p. FillFrom(item.ERHeader.CurrencyCode, item.ERHeader.BaseCurrencyCode, item.ClosingRate,
                                item.AverageRate, item.OpeningRate, p.StartDate, p.EndDate, ref dbItem2), delegate(ERItem proxy)
                            {
                                LogLogic.LogChange<ERItem>(db.TransactionID, proxy.ERItemID, lockInfo.UserID, proxy, delegate (ERItem ei)
                                {
                                    ei.OpeningRateSetID = 0;
                                    ei.AverageRateSetID = 0;
                                    ei.ClosingRateSetID = 0;
                                });
                            });
                            
                            itemList.Add(dbItem2);
                        }                                    
                }

                // All logged and filled changes are stored before the deduplicated list is
                // recalculated.
                await db.SaveChangesAsync();

                itemList = itemList.Distinct().ToList();

                await ManagerLogic.Recalculate(db, itemList, new List<ERItem>(), lockInfo);
            }
            finally
            {
                // Runs even when a fill, save or recalculation throws, so a once-off lock does not
                // stay behind.
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }
        #endregion
    }
}
