/*
 * Manages record locks held in the database's Lock set, keyed by calculation type and item, so
 * that one user at a time can edit an item from one or more screens. LockRecord takes or refreshes
 * a lock and adds the calling screen to a pipe-separated ScreenReferences string. RemoveScreenLock
 * takes that screen back out and deletes the lock once no screen remains. FetchLock, GetLockInfo
 * and GetLockExpiry read a lock and report its owner and its expiry, which is LockTime plus 15
 * minutes; LockRecord uses the same 15 minutes to decide when another user's lock may be taken
 * over, so these figures must change together.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using RenveFen.Framework.Model;
using RenveFen.Data;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using RenveFen.Utilities.Exceptions;

namespace RenveFen.Logic
{
    public static class LockLogic
    {

        /// <summary>
        /// Shared by every method; each asks ShouldTrace before building TraceEnter or TraceLeave
        /// entries, so when tracing is off the cost is only that check.
        /// </summary>
        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(LockLogic));

        /// <summary>
        /// Returns (true, lock) when the caller now holds the lock, whether refreshed, taken over
        /// after expiry or newly created, and (false, otherLock) when another user holds a lock
        /// under 15 minutes old, in which case nothing is saved. A LockInfo whose LockID no longer
        /// exists throws LockOverrideException instead, so the caller reloads.
        /// </summary>
        public static Tuple<bool, Framework.Model.Entities.Lock> LockRecord(IRenveFenDbContext db, LockInfo lockInfo)
        {
            const string traceMethod = "LockRecord(IRenveFenDbContext, LockInfo)";
            // Stays 0 when tracing was off on entry; TraceLeave still receives it.
            long traceStart = 0;

            if (logger.ShouldTrace( traceMethod, new [] { new Tuple<string, string>( "traceLevel", "1" ) }, new [] { "db", "lockInfo" }, new object[] { db, lockInfo } ))
            {
                logger.TraceEnter( traceMethod, new [] { new Tuple<string, string>( "traceLevel", "1" ) }, new [] { "db", "lockInfo" }, new object[] { db, lockInfo } );
                traceStart = Stopwatch.GetTimestamp();
            }

            Tuple<bool, Framework.Model.Entities.Lock> result;
            try
            {
                Framework.Model.Entities.Lock overideLock = null;
                Framework.Model.Entities.Lock @lock = null;
                // A non-empty LockID means the caller believes it already holds a lock, so that
                // lock vanishing is reported as an override rather than a new lock being taken
                // quietly.
                if (lockInfo.LockID != Guid.Empty)
                {
                    @lock = DatabaseSelector.TrackLock(db, lockInfo.LockID);

                    if (@lock == null)
                    {
                        // The caller's lock is gone; whatever lock now covers the same calculation
                        // type and item shows who replaced it, and its absence means the lock was
                        // simply removed.
                        @lock = DatabaseSelector.TrackLockByCalculationTypeAndItem(db, lockInfo.CalculationType, lockInfo.ItemID);

                        if (@lock == null)
                        {
                            logger.LogInformation(traceMethod, "Override - LockID: " + lockInfo.LockID.ToString("D") + " - Lock removed");

                            throw new LockOverrideException("Your lock was removed. All data has been re-loaded.");
                        }
                        else
                        {
                            var lockedUser = DatabaseSelector.SelectUser(db, @lock.CreatedByUserID).FirstAndLastName();

                            logger.LogInformation(traceMethod, "Override - LockID: " + lockInfo.LockID.ToString("D") + " - " + lockedUser);

                            throw new LockOverrideException(string.Format("{0} has changed data for the company that you have been working on. All data has been re-loaded.", lockedUser));
                        }
                    }
                }
                else
                {
                    @lock = DatabaseSelector.TrackLockByCalculationTypeAndItem(db, lockInfo.CalculationType, lockInfo.ItemID);
                }

                if (@lock != null)
                {
                    // Same user: the existing lock is refreshed, not re-created, whichever screen
                    // asks.
                    if (@lock.CreatedByUserID == lockInfo.UserID)
                    {
                        // ScreenReferences holds screen names joined by '|'. Example: "A|B" plus
                        // screen "C" becomes "A|B|C", and a screen already listed is not added
                        // again. An empty string splits to one empty entry, so it reaches the
                        // IsNullOrEmpty branch and takes the screen alone, with no leading pipe.
                        if (!@lock.ScreenReferences.Split('|').ToList().Contains(lockInfo.Screen))
                        {
                            if (string.IsNullOrEmpty(@lock.ScreenReferences))
                            {
                                @lock.ScreenReferences = lockInfo.Screen;
                            }
                            else
                            {
                                @lock.ScreenReferences = string.Format("{0}|{1}", @lock.ScreenReferences, lockInfo.Screen);
                            }
                        }
                        // Resetting LockTime restarts the 15-minute window that other users' calls
                        // measure against.
                        @lock.LockTime = DateTime.Now;
                        db.SaveChanges();

                        // OnceOffCallCount is kept on the passed LockInfo; RemoveScreenLock
                        // decrements the same property and releases the screen only when it
                        // reaches zero, so calls must be paired.
                        if (lockInfo.OnceOff)
                            lockInfo.OnceOffCallCount += 1;

                        // The lock is read again by ID through SelectLock, and that result, not
                        // the entity just changed, is returned.
                        overideLock = DatabaseSelector.SelectLock(db, @lock.LockID);
                    
                        result = Tuple.Create(true, overideLock);
                    }
                    else
                    {
                        var lockExpires = DateTime.Now;
                        // Age of another user's lock since its last refresh; both sides are
                        // DateTime.Now values, as LockTime is written with DateTime.Now.
                        TimeSpan timeDifference = lockExpires.Subtract( @lock.LockTime );

                        // Example: refreshed at 09:50 and checked at 10:04 gives 14 minutes, so
                        // the caller is refused; at 10:05 it is exactly 15 and the lock is taken
                        // over.
                        if (timeDifference.TotalMinutes >= 15)
                        {
                            // The expired lock is deleted and its replacement added in the same
                            // SaveChanges, so the old owner's screen list is dropped and only the
                            // caller's screen is recorded.
                            db.Lock.Remove(@lock);

                            @lock = db.Lock.Create();
                            @lock.CalculationType = lockInfo.CalculationType;
                            @lock.ItemID = lockInfo.ItemID;
                            @lock.InstanceID = lockInfo.InstanceID;
                            @lock.ScreenReferences = lockInfo.Screen;
                            @lock.LockTime = DateTime.Now;
                            @lock.CreatedByUserID = lockInfo.UserID;
                            @lock.ModifiedByUserID = lockInfo.UserID;
                            db.Lock.Add(@lock);
                            db.SaveChanges();

                            if (lockInfo.OnceOff)
                                lockInfo.OnceOffCallCount += 1;

                            overideLock = DatabaseSelector.SelectLock(db, @lock.LockID);
                        
                            result = Tuple.Create(true, overideLock);
                        }
                        else
                        {
                            // Another user's live lock is returned unchanged so the caller can
                            // show who holds it, for example through GetLockInfo.
                            result = Tuple.Create(false, @lock);
                        }
                    }
                }
                else
                {
                    // No lock covers the item, so a new one owned by the caller is created.
                    @lock = db.Lock.Create();
                    @lock.CalculationType = lockInfo.CalculationType;
                    @lock.ItemID = lockInfo.ItemID;
                    @lock.InstanceID = lockInfo.InstanceID;
                    @lock.ScreenReferences = lockInfo.Screen;
                    @lock.LockTime = DateTime.Now;
                    @lock.CreatedByUserID = lockInfo.UserID;
                    @lock.ModifiedByUserID = lockInfo.UserID;
                    db.Lock.Add(@lock);
                    db.SaveChanges();

                    if (lockInfo.OnceOff)
                        lockInfo.OnceOffCallCount += 1;

                    overideLock = DatabaseSelector.SelectLock(db, @lock.LockID);
                
                    result = Tuple.Create(true, overideLock);
                }
            }
            catch (Exception exception)
            {
                // Traces the failure, then throw; rethrows with the original stack trace, so a
                // LockOverrideException reaches the caller as it was raised.
                if (logger.ShouldTrace( traceMethod, new [] { new Tuple<string, string>( "traceLevel", "1" ) }, new [] { "$exception" }, new object[] { exception } ))
                    logger.TraceLeave( traceMethod, new [] { new Tuple<string, string>( "traceLevel", "1" ) }, traceStart, Stopwatch.GetTimestamp(), new [] { "$exception" }, new object[] { exception } );

                throw;
            }


            if (logger.ShouldTrace( traceMethod, new [] { new Tuple<string, string>( "traceLevel", "1" ) }, new string[] { null }, new object[] { result } ))
                logger.TraceLeave( traceMethod, new [] { new Tuple<string, string>( "traceLevel", "1" ) }, traceStart, Stopwatch.GetTimestamp(), new string[] { null }, new object[] { result } );
            return result;
        }

        /// <summary>
        /// Looks the lock up by LockID first; a CreatedByUserID of 0 counts as no match and the
        /// lookup falls back to calculation type and item. Never returns null: with no lock found
        /// it returns a freshly constructed Lock, so callers test its fields rather than null.
        /// </summary>
        public static Framework.Model.Entities.Lock FetchLock(IRenveFenDbContext db, LockInfo lockInfo)
        {
            const string traceMethod = "FetchLock(IRenveFenDbContext, LockInfo)";
            long traceStart = 0;

            if (logger.ShouldTrace( traceMethod, new [] { new Tuple<string, string>( "traceLevel", "1" ) }, new [] { "db", "lockInfo" }, new object[] { db, lockInfo } ))
            {
                logger.TraceEnter( traceMethod, new [] { new Tuple<string, string>( "traceLevel", "1" ) }, new [] { "db", "lockInfo" }, new object[] { db, lockInfo } );
                traceStart = Stopwatch.GetTimestamp();
            }

            Framework.Model.Entities.Lock result;
            try
            {
                var @lock = DatabaseSelector.SelectLock(db, lockInfo.LockID);

                if (@lock.CreatedByUserID == 0)
                    @lock = DatabaseSelector.SelectLockByCalculationTypeAndItem(db, lockInfo.CalculationType, lockInfo.ItemID);

                result = @lock ?? new Framework.Model.Entities.Lock();
            }
            catch (Exception exception)
            {
                if (logger.ShouldTrace( traceMethod, new [] { new Tuple<string, string>( "traceLevel", "1" ) }, new [] { "$exception" }, new object[] { exception } ))
                    logger.TraceLeave( traceMethod, new [] { new Tuple<string, string>( "traceLevel", "1" ) }, traceStart, Stopwatch.GetTimestamp(), new [] { "$exception" }, new object[] { exception } );

                throw;
            }


            if (logger.ShouldTrace( traceMethod, new [] { new Tuple<string, string>( "traceLevel", "1" ) }, new string[] { null }, new object[] { result } ))
                logger.TraceLeave( traceMethod, new [] { new Tuple<string, string>( "traceLevel", "1" ) }, traceStart, Stopwatch.GetTimestamp(), new string[] { null }, new object[] { result } );
            return result;
        }

        /// <summary>
        /// Builds the text shown to a user blocked by another user's lock. Example: an owner named
        /// First Last with LockTime 09:50 gives "Locked by First Last (INSTANCEID)  (Expires: ...
        /// 10:05)", with the instance ID upper-cased and the date written as d-MMM-yyyy HH:mm.
        /// </summary>
        public static string GetLockInfo(IRenveFenDbContext db, Framework.Model.Entities.Lock lockInfo)
        {
            const string traceMethod = "GetLockInfo(IRenveFenDbContext, Lock)";
            long traceStart = 0;

            if (logger.ShouldTrace( traceMethod, new [] { new Tuple<string, string>( "traceLevel", "1" ) }, new [] { "db", "lockInfo" }, new object[] { db, lockInfo } ))
            {
                logger.TraceEnter( traceMethod, new [] { new Tuple<string, string>( "traceLevel", "1" ) }, new [] { "db", "lockInfo" }, new object[] { db, lockInfo } );
                traceStart = Stopwatch.GetTimestamp();
            }

            string result;
            try
            {
                // A null lock yields an empty string; this early return traces its own leave
                // because it skips the trace at the end of the method.
                if (lockInfo == null)
                {
                    result = string.Empty;

                    if (logger.ShouldTrace( traceMethod, new [] { new Tuple<string, string>( "traceLevel", "1" ) }, new string[] { null }, new object[] { result } ))
                        logger.TraceLeave( traceMethod, new [] { new Tuple<string, string>( "traceLevel", "1" ) }, traceStart, Stopwatch.GetTimestamp(), new string[] { null }, new object[] { result } );
                    return result;
                }

                var user = DatabaseSelector.SelectUser(db, lockInfo.CreatedByUserID);

                // Expiry is LockTime plus 15 minutes, the takeover threshold in LockRecord, and it
                // stays in LockTime's own time, unlike GetLockExpiry.
                result = string.Format("Locked by {0} {1} ({2})  (Expires: {3})", user.FirstName, user.LastName, lockInfo.InstanceID.ToString().ToUpperInvariant(), lockInfo.LockTime.AddMinutes(15).ToString("d-MMM-yyyy HH:mm"));
            }
            catch (Exception exception)
            {
                if (logger.ShouldTrace( traceMethod, new [] { new Tuple<string, string>( "traceLevel", "1" ) }, new [] { "$exception" }, new object[] { exception } ))
                    logger.TraceLeave( traceMethod, new [] { new Tuple<string, string>( "traceLevel", "1" ) }, traceStart, Stopwatch.GetTimestamp(), new [] { "$exception" }, new object[] { exception } );

                throw;
            }


            if (logger.ShouldTrace( traceMethod, new [] { new Tuple<string, string>( "traceLevel", "1" ) }, new string[] { null }, new object[] { result } ))
                logger.TraceLeave( traceMethod, new [] { new Tuple<string, string>( "traceLevel", "1" ) }, traceStart, Stopwatch.GetTimestamp(), new string[] { null }, new object[] { result } );
            return result;
        }


        /// <summary>
        /// Returns the UTC moment at which the lock expires.
        /// </summary>
        public static DateTime GetLockExpiry(Framework.Model.Entities.Lock lockInfo)
        {
            const string traceMethod = "GetLockExpiry(Lock)";
            long traceStart = 0;

            if (logger.ShouldTrace( traceMethod, new [] { new Tuple<string, string>( "traceLevel", "1" ) }, new [] { "lockInfo" }, new object[] { lockInfo } ))
            {
                logger.TraceEnter( traceMethod, new [] { new Tuple<string, string>( "traceLevel", "1" ) }, new [] { "lockInfo" }, new object[] { lockInfo } );
                traceStart = Stopwatch.GetTimestamp();
            }

            DateTime result;
            try
            {
                var expiresUtc = lockInfo.LockTime;
                // ToUniversalTime treats a LockTime of Local or Unspecified kind as local time;
                // LockRecord writes it with DateTime.Now, so this turns that local time into UTC
                // before the 15 minutes are added.
                expiresUtc = expiresUtc.ToUniversalTime();
                result = expiresUtc.AddMinutes(15);
            }
            catch (Exception exception)
            {
                if (logger.ShouldTrace( traceMethod, new [] { new Tuple<string, string>( "traceLevel", "1" ) }, new [] { "$exception" }, new object[] { exception } ))
                    logger.TraceLeave( traceMethod, new [] { new Tuple<string, string>( "traceLevel", "1" ) }, traceStart, Stopwatch.GetTimestamp(), new [] { "$exception" }, new object[] { exception } );

                throw;
            }


            if (logger.ShouldTrace( traceMethod, new [] { new Tuple<string, string>( "traceLevel", "1" ) }, new string[] { null }, new object[] { result } ))
                logger.TraceLeave( traceMethod, new [] { new Tuple<string, string>( "traceLevel", "1" ) }, traceStart, Stopwatch.GetTimestamp(), new string[] { null }, new object[] { result } );
            return result;
        }

        /// <summary>
        /// Undoes LockRecord for one screen: drops that screen from ScreenReferences and deletes
        /// the lock once no screen remains. It matches the lock by InstanceID, not by user, and
        /// does nothing when no lock exists, the lock's CreatedByUserID is 0, or the screen is not
        /// listed.
        /// </summary>
        public static void RemoveScreenLock(IRenveFenDbContext db, LockInfo lockInfo)
        {
            const string traceMethod = "RemoveScreenLock(IRenveFenDbContext, LockInfo)";
            long traceStart = 0;

            if (logger.ShouldTrace( traceMethod, new [] { new Tuple<string, string>( "traceLevel", "1" ) }, new [] { "db", "lockInfo" }, new object[] { db, lockInfo } ))
            {
                logger.TraceEnter( traceMethod, new [] { new Tuple<string, string>( "traceLevel", "1" ) }, new [] { "db", "lockInfo" }, new object[] { db, lockInfo } );
                traceStart = Stopwatch.GetTimestamp();
            }

            try
            {
                var @lock = DatabaseSelector.TrackLockByCalculationTypeAndItem(db, lockInfo.CalculationType, lockInfo.ItemID);
                
                if (@lock != null && @lock.CreatedByUserID != 0)
                {
                    var screenReferences = @lock.ScreenReferences.Split('|').ToList();

                    if (@lock.InstanceID == lockInfo.InstanceID && screenReferences.Contains(lockInfo.Screen))
                    {

                        // Each once-off LockRecord call added one to the count, and the screen is
                        // released only when it falls to 0 or below. Example: two LockRecord calls
                        // give 2; the first removal leaves 1 and keeps the screen, the second
                        // reaches 0 and removes it.
                        if (lockInfo.OnceOff)
                            lockInfo.OnceOffCallCount -= 1;

                        if (!lockInfo.OnceOff || lockInfo.OnceOffCallCount <= 0)
                        {
                            // Copied to a local for the RemoveAll lambda, which removes every copy
                            // of the screen, not just the first.
                            var scrn = lockInfo.Screen;


                            screenReferences.RemoveAll(s => s == scrn);




                            if (screenReferences.Count > 0)
                            {
                                // Rejoins the remaining screens: each is written as "|name" and
                                // the leading pipe is then removed, so ["A","C"] becomes "|A|C"
                                // and then "A|C".
                                @lock.ScreenReferences = StringBuilderMethods.AppendSequence(new StringBuilder(), screenReferences, (sb2, screen) => sb2.AppendFormat("|{0}", screen)).Remove(0, 1).ToString();
                            }
                            else
                            {
                                // With the last screen gone the lock row is deleted, freeing the
                                // item for other users at once rather than after 15 minutes.
                                db.Lock.Remove(@lock);
                            }


                        }


                        // Runs whenever the screen matched, even when a once-off count above zero
                        // left the lock unchanged.
                        db.SaveChanges();



                    }
                }
            }
            catch (Exception exception)
            {
                if (logger.ShouldTrace( traceMethod, new [] { new Tuple<string, string>( "traceLevel", "1" ) }, new [] { "$exception" }, new object[] { exception } ))
                    logger.TraceLeave( traceMethod, new [] { new Tuple<string, string>( "traceLevel", "1" ) }, traceStart, Stopwatch.GetTimestamp(), new [] { "$exception" }, new object[] { exception } );

                throw;
            }


            // The method returns nothing, so its leave is traced with null names and values.
            if (logger.ShouldTrace( traceMethod, new [] { new Tuple<string, string>( "traceLevel", "1" ) }, (string[])null, (object[])null ))
                logger.TraceLeave( traceMethod, new [] { new Tuple<string, string>( "traceLevel", "1" ) }, traceStart, Stopwatch.GetTimestamp(), (string[])null, (object[])null );
        }

    }
}
