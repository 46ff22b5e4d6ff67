using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Diagnostics;

using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;

using MoreLinq;
using RenveFen.Utilities;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Logic
{
    public static partial class DTCLogic
    {
        /// <summary>
        /// Flips the DebitCredit sign of one DTC item, logs the change, and recalculates the item
        /// journal, the header's DTC and the period journal.
        /// </summary>
        public static async Task SwapNonMonetary (
            IRenveFenDbContext db
            ,long itemID
            ,LockInfo lockInfo
            )
        {
            var logger = LogManagerAdapter.GetLogger ( typeof(DTCLogic) );
            var startTicks = Stopwatch.GetTimestamp();
            logger.TraceEnter (
                "SwapNonMonetary(IRenveFenDbContext, Int64, LockInfo)"
                ,new []{Tuple.Create("traceLevel","1")}
                ,new []{"db","itemID","lockInfo"}
                ,new object[]{db,itemID,lockInfo}
                );
            try
            {
                // The lock is taken before any read, so the item cannot change between being read
                // and being saved; if it cannot be got, the outer catch traces the failure and no
                // lock is released.
                await AccessLogic.GetLockOrFail (db, lockInfo);
                try
                {
                    var dtcItem = DatabaseSelector.TrackDTCItem ( db, itemID );

                    // The log entry is written before SaveChangesAsync so it goes out in the same
                    // save, under the same TransactionID, as the sign change it records.
                    LogLogic.LogChange<DTCItem>(
                        db.TransactionID
                        ,dtcItem.DTCItemID
                        ,lockInfo.UserID
                        ,dtcItem
                        ,(modified) => { modified.IsNonMonetary = !dtcItem.IsNonMonetary; }
                    );

                    // The sign change must be saved before the recalculations run, since they read
                    // the stored item and would otherwise use the old DebitCredit.
                    await db.SaveChangesAsync();

                    var calcHeader = await DatabaseSelector.SelectCalcHeader(db, dtcItem.CalcHeaderID);

                    // Order matters: the item's journal is rebuilt first, then the header's DTC
                    // totals, then the period journal that sums them.
                    await CalculationLogic.CalculateDTCJournal (
                        db
                        ,itemID
                        ,lockInfo
                        );

                    await CalculationLogic.CalculateDTC (
                        db
                        ,dtcItem.CalcHeaderID
                        ,lockInfo
                        );

                    await CalculationLogic.CalculateJournal (
                        db
                        ,calcHeader.TaxPeriodId
                        ,lockInfo
                        );
                }
                catch ( Exception exception )
                {
                    // A OnceOff lock is released on failure too, so a failed swap leaves no screen
                    // lock behind; the exception is then rethrown unchanged.
                    if ( lockInfo.OnceOff )
                    {
                        await LockLogic.RemoveScreenLock ( db, lockInfo );
                    }
                    throw;
                }
                // A lock that is not OnceOff stays held after success; releasing it is left to the
                // caller.
                if ( lockInfo.OnceOff )
                {
                    await LockLogic.RemoveScreenLock ( db, lockInfo );
                }
            }
            catch (Exception exception)
            {
                // The exception is traced with the elapsed ticks and rethrown, so callers still
                // see the original failure.
                logger.TraceLeave (
                    "SwapNonMonetary(IRenveFenDbContext, Int64, LockInfo)"
                    ,new []{Tuple.Create("traceLevel","1")}
                    ,startTicks
                    ,Stopwatch.GetTimestamp()
                    ,new []{"$exception"}
                    ,new object[]{exception}
                    );
                throw;
            }
            logger.TraceLeave (
                "SwapNonMonetary(IRenveFenDbContext, Int64, LockInfo)"
                ,new []{Tuple.Create("traceLevel","1")}
                ,startTicks
                ,Stopwatch.GetTimestamp()
                ,null
                ,null
                );
        }

        /// <summary>
        /// Like SwapNonMonetary, but also flips the non-monetary flag of the item's matching
        /// opening balance for the tax year.
        /// </summary>
        public static async Task SwapOBNonMonetary(
            IRenveFenDbContext db
            ,long itemID
            ,LockInfo lockInfo
        )
        {
            var logger = LogManagerAdapter.GetLogger ( typeof(DTCLogic) );
            var startTicks = Stopwatch.GetTimestamp();
            logger.TraceEnter (
                "SwapOBNonMonetary(IRenveFenDbContext, Int64, LockInfo)"
                ,new []{Tuple.Create("traceLevel","1")}
                ,new []{"db","itemID","lockInfo"}
                ,new object[]{db,itemID,lockInfo}
                );
            try
            {
                await AccessLogic.GetLockOrFail (db, lockInfo);
                try
                {
                    var dtcItem = DatabaseSelector.TrackDTCItem ( db, itemID );

                    var calcHeader = await DatabaseSelector.SelectCalcHeader(db, dtcItem.CalcHeaderID);

                    var taxPeriod = await DatabaseSelector.SelectTaxPeriod ( db, calcHeader.TaxPeriodId );

                    // The opening balance is looked up by tax year, calculation group and item, so
                    // the item's header and period are read first to get the tax year.
                    var openingBalance = DatabaseSelector
                        .TrackDTCOpeningBalancesByTaxYear(db, taxPeriod.TaxYearID)
                        .FilterByCalculationGroupAndItem(dtcItem.CalculationGroupID, dtcItem.CalculationItemID);

                    LogLogic.LogChange<DTCItem>(
                        db.TransactionID
                        ,dtcItem.DTCItemID
                        ,lockInfo.UserID
                        ,dtcItem
                        ,(modified) => { modified.IsNonMonetary = !dtcItem.IsNonMonetary; }
                        );

                    // Only an opening balance with a nonzero CreatedByUserID is flipped and
                    // logged; otherwise only the item's flag changes.
                    if (openingBalance.CreatedByUserID != 0)
                        openingBalance.ProxyWithCopyBack(
                            (clone) =>
                            {
                                // The non-monetary flag of the opening balance is flipped as the
                                // item's is (the other model negated CrDr and its signed amount;
                                // this model keeps the flag on DTCOpeningBalance, which
                                // ToggleDTCItemNonMonetary in DTCLogic.CalculationItemMaintenance.cs flips too).
                                clone.IsNonMonetary = !openingBalance.IsNonMonetary;
#if NOT_YET_COMPILING // DTCOpeningBalance.OpeningBalance (a single signed amount) exists nowhere; this model's OpeningCA/OpeningTB carry no Cr/Dr sign to keep in step with the flag
                                clone.OpeningBalance = openingBalance.OpeningBalance*-1;
#endif
                                return clone;
                            }
                            ,(modified) =>
                            {
                                // The change is logged against the tracked openingBalance, and the
                                // clone's values are copied onto it, so the log and the saved
                                // entity carry the same values.
                                LogLogic.LogChange<DTCOpeningBalance>(
                                    db.TransactionID
                                    ,modified.DTCOpeningBalanceID
                                    ,lockInfo.UserID
                                    ,openingBalance
                                    ,(original) =>
                                    {
                                        original.IsNonMonetary = modified.IsNonMonetary;
#if NOT_YET_COMPILING // DTCOpeningBalance.OpeningBalance (a single signed amount) exists nowhere; this model's OpeningCA/OpeningTB carry no Cr/Dr sign to keep in step with the flag
                                        original.OpeningBalance = modified.OpeningBalance;
#endif
                                    }
                                );

                            }
                        );

                    // One save commits the item flip, the opening balance flip and both log
                    // entries together.
                    await db.SaveChangesAsync();

                    // As in SwapNonMonetary, the item journal is rebuilt first, then the header DTC
                    // and the period journal.
                    await CalculationLogic.CalculateDTCJournal (
                        db
                        ,itemID
                        ,lockInfo
                        );

                    await CalculationLogic.CalculateDTC (
                        db
                        ,dtcItem.CalcHeaderID
                        ,lockInfo
                        );

                    await CalculationLogic.CalculateJournal (
                        db
                        ,calcHeader.TaxPeriodId
                        ,lockInfo
                        );
                }
                catch ( Exception exception )
                {
                    if ( lockInfo.OnceOff )
                    {
                        await LockLogic.RemoveScreenLock ( db, lockInfo );
                    }
                    throw;
                }
                if ( lockInfo.OnceOff )
                {
                    await LockLogic.RemoveScreenLock ( db, lockInfo );
                }
            }
            catch (Exception exception)
            {
                logger.TraceLeave (
                    "SwapOBNonMonetary(IRenveFenDbContext, Int64, LockInfo)"
                    ,new []{Tuple.Create("traceLevel","1")}
                    ,startTicks
                    ,Stopwatch.GetTimestamp()
                    ,new []{"$exception"}
                    ,new object[]{exception}
                    );
                throw;
            }
            logger.TraceLeave (
                "SwapOBNonMonetary(IRenveFenDbContext, Int64, LockInfo)"
                ,new []{Tuple.Create("traceLevel","1")}
                ,startTicks
                ,Stopwatch.GetTimestamp()
                ,null
                ,null
                );
        }

        /// <summary>
        /// Deletes the given DTC mappings by ID, logging each deletion.
        /// </summary>
        public static async Task UnmapItems (
            IRenveFenDbContext db
            ,List<MapInfo> mapItems
            ,LockInfo lockInfo
            )
        {
        var logger = LogManagerAdapter.GetLogger ( typeof(DTCLogic) );
        var startTicks = Stopwatch.GetTimestamp();
        logger.TraceEnter (
            "UnmapItems(IRenveFenDbContext, List`1, LockInfo)"
            ,new []{Tuple.Create("traceLevel","1")}
            ,new []{"db","mapItems","lockInfo"}
            ,new object[]{db,mapItems,lockInfo}
            );
        try
        {
            await AccessLogic.GetLockOrFail (db, lockInfo);
            try
            {
                // Each mapping is removed and logged in turn; nothing is written until the single
                // save after the loop, so a failure part way through saves none of them. An empty
                // list saves nothing but still takes and releases the lock.
                foreach (var mapItem in mapItems)
                {
                    var dtcMap = DatabaseSelector.TrackDTCMapping (db, mapItem.ID);
                    db.DTCMapping.Remove (dtcMap);
                    LogLogic.LogDelete<DTCMapping>(
                        db.TransactionID
                        ,dtcMap
                        ,lockInfo.UserID
                        )
                        ;
                }
                // No recalculation follows unmapping.
                await db.SaveChangesAsync();
            }
            catch ( Exception exception )
            {
                if ( lockInfo.OnceOff )
                {
                    await LockLogic.RemoveScreenLock ( db, lockInfo );
                }
                throw;
            }
            if ( lockInfo.OnceOff )
            {
                await LockLogic.RemoveScreenLock ( db, lockInfo );
            }
        }
        catch (Exception exception)
        {
            logger.TraceLeave (
                "UnmapItems(IRenveFenDbContext, List`1, LockInfo)"
                ,new []{Tuple.Create("traceLevel","1")}
                ,startTicks
                ,Stopwatch.GetTimestamp()
                ,new []{"$exception"}
                ,new object[]{exception}
                );
            throw;
        }
        logger.TraceLeave (
            "UnmapItems(IRenveFenDbContext, List`1, LockInfo)"
            ,new []{Tuple.Create("traceLevel","1")}
            ,startTicks
            ,Stopwatch.GetTimestamp()
            ,null
            ,null
            );
    
        }
    }
}
