using System;
using System.Diagnostics;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;
using RenveFen.Tracer.Serilog.Adapters;
using static RenveFen.Logic.LogLogic;

namespace RenveFen.Logic
{
    public static partial class CalculationLogic
    {
#if OTHER_VERSION // the Logger field built is the one in CalculationLogic.LoggerField.cs
        private static readonly LoggerAdapter Logger = LogManagerAdapter.GetLogger(typeof(CalculationLogic));
#endif

#if OTHER_VERSION // the copy built is CalculationLogic.GoldMiningAndRTL.cs; this one (UpdateExchangeRates) is written for another model (ERHeader.AverageRate/ClosingRate/ClosingSpot/SpotRate, ERItem.SwapOpening)
        public static async Task UpdateExchangeRates(IRenveFenDbContext db, DateTime startDate, DateTime endDate, LockInfo lockInfo)
        {
            const string traceSignature = "UpdateExchangeRates(IRenveFenDbContext, DateTime, DateTime, LockInfo)";
            Logger.TraceEnter(traceSignature, new[] { Tuple.Create("traceLevel", "2") },
                new[] { "db", "startDate", "endDate", "lockInfo" },
                new object[] { db, startDate, endDate, lockInfo });
            long startTimestamp = Stopwatch.GetTimestamp();

            try
            {
                // The day before the period; an item ending on this date supplies its closing rate
                // as this period's opening rate.
                DateTime baseDate = startDate.AddDays(-1);
                // The day after the period; an item starting on this date supplies its opening
                // rate as this period's closing rate.
                DateTime nextDate = endDate.AddDays(1);
                foreach (var curr in await DatabaseSelector.SelectAllCurrencies(db))
                {
                    foreach (var erh in await DatabaseSelector.SelectERHeadersByCurrency(db, curr.CurrencyID))
                    {
                        // Collects opening and closing values from neighbouring items. Fields no
                        // neighbour sets stay null and fall back to the header below.
                        ERItem existingRate = new ERItem();
                        bool rateExists = false;
                        // Items are checked in the order the selector returns them. When several
                        // neighbours match, the last one overwrites earlier values.
                        foreach (var existingItem in DatabaseSelector.SelectERItems(db, erh.ERHeaderID))
                        {
                            // An item that exactly covers the period already exists, so nothing is
                            // created for this header.
                            if (existingItem.StartDate == startDate && existingItem.EndDate == endDate)
                            {
                                rateExists = true;
                                break;
                            }
                            else if (existingItem.StartDate == startDate)
                            {
                                existingRate.OpeningRate = existingItem.OpeningRate;
                                existingRate.SwapOpening = existingItem.SwapOpening;
                            }
                            else if (existingItem.StartDate == nextDate)
                            {
                                existingRate.ClosingRate = existingItem.OpeningRate;
                                existingRate.SwapClosing = existingItem.SwapOpening;
                            }
                            else if (existingItem.EndDate == endDate)
                            {
                                existingRate.ClosingRate = existingItem.ClosingRate;
                                existingRate.SwapClosing = existingItem.SwapClosing;
                            }
                            else if (existingItem.EndDate == baseDate)
                            {
                                existingRate.OpeningRate = existingItem.ClosingRate;
                                existingRate.SwapOpening = existingItem.SwapClosing;
                            }
                        }

                        // Exactly one item is created per header that has no exact match, so
                        // existing items are never overwritten.
                        if (!rateExists)
                        {
                            ERItem item = db.ERItem.Create();
                            LogChange(db.TransactionID, item.ERItemID, lockInfo.UserID, item, i =>
                                            {
                                                i.ERHeaderID = erh.ERHeaderID;
                                                i.StartDate = startDate;
                                                i.EndDate = endDate;
                                                // Fallback order: neighbouring item, then the header
                                                // rate, then zero. Opening falls back to the
                                                // header's average rate, not to an opening rate.
                                                i.OpeningRate = existingRate.OpeningRate ?? erh.AverageRate ?? 0;
                                                i.ClosingRate = existingRate.ClosingRate ?? erh.ClosingRate ?? 0;
                                                // The swap values have no header fallback and may
                                                // stay null.
                                                i.SwapOpening = existingRate.SwapOpening;
                                                i.SwapClosing = existingRate.SwapClosing;
                                                // Simple mean of the two resolved rates. For
                                                // example, opening 1.10 and closing 1.20 give 1.15.
                                                // If both fell back to zero, the average is zero.
                                                i.AverageRate = (i.OpeningRate + i.ClosingRate) / 2;
                                                i.ClosingSpot = erh.ClosingSpot;
                                                i.SpotRate = erh.SpotRate;
                                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.TraceLeave(traceSignature, new[] { Tuple.Create("traceLevel", "2") }, startTimestamp, Stopwatch.GetTimestamp(),
                    new[] { "$exception" }, new object[] { ex });
                throw;
            }

            Logger.TraceLeave(traceSignature, new[] { Tuple.Create("traceLevel", "2") }, startTimestamp, Stopwatch.GetTimestamp(), null, null);
        }
#endif

        public static async Task UpdateGeneralComment(IRenveFenDbContext db, long commentID, string comment, LockInfo lockInfo)
        {
            const string traceSignature = "UpdateGeneralComment(IRenveFenDbContext, Int64, String, LockInfo)";
            Logger.TraceEnter(traceSignature, new[] { Tuple.Create("traceLevel", "1") },
                new[] { "db", "commentID", "comment", "lockInfo" },
                new object[] { db, commentID, comment, lockInfo });
            long startTimestamp = Stopwatch.GetTimestamp();

            try
            {
                // Runs outside the inner try. If the lock cannot be obtained, the method fails
                // before any change, and the once-off lock release below is skipped.
                await AccessLogic.GetLockOrFail(db, lockInfo);

                Exception exception = null;

                // A failure is held back rather than thrown, so that a once-off lock is still
                // released on both success and failure.
                try
                {
                    var originalComment = DatabaseSelector.TrackCalcComment(db, commentID);
                    LogLogic.LogChange(db.TransactionID, originalComment.Id, lockInfo.UserID, originalComment, c =>
                    {
                        c.Comment = comment;
                    });

                    await db.SaveChangesAsync();
                }
                catch (Exception e)
                {
                    exception = e;
                }

                // Once-off locks last for this single update only.
                if (lockInfo.OnceOff)
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }

                if (exception != null)
                {
                    // Rethrows the held failure with its original stack trace after the lock is
                    // released. A failure in RemoveScreenLock itself would surface instead of this
                    // one.
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }

            }
            catch (Exception ex)
            {
                Logger.TraceLeave(traceSignature, new[] { Tuple.Create("traceLevel", "1") }, startTimestamp, Stopwatch.GetTimestamp(),
                    new[] { "$exception" }, new object[] { ex });
                throw;
            }

            Logger.TraceLeave(traceSignature, new[] { Tuple.Create("traceLevel", "1") }, startTimestamp, Stopwatch.GetTimestamp(), null, null);
        }

        public static async Task UpdateReviewComment(IRenveFenDbContext db, long calcReviewCommentItemID, string comment, LockInfo lockInfo)
        {
            const string traceSignature = "UpdateReviewComment(IRenveFenDbContext, Int64, String, LockInfo)";
            Logger.TraceEnter(traceSignature, new[] { Tuple.Create("traceLevel", "1") },
                new[] { "db", "calcReviewCommentItemID", "comment", "lockInfo" },
                new object[] { db, calcReviewCommentItemID, comment, lockInfo });
            long startTimestamp = Stopwatch.GetTimestamp();

            try
            {
                // Runs outside the inner try. If the lock cannot be obtained, the method fails
                // before any change, and the once-off lock release below is skipped.
                await AccessLogic.GetLockOrFail(db, lockInfo);

                Exception exception = null;

                // A failure is held back rather than thrown, so that a once-off lock is still
                // released on both success and failure.
                try
                {
                    var originalComment = DatabaseSelector.TrackCalcReviewCommentItem(db, calcReviewCommentItemID);
                    LogLogic.LogChange(db.TransactionID, originalComment.Id, lockInfo.UserID, originalComment, c =>
                    {
                        c.Comment = comment;
                    });

                    await db.SaveChangesAsync();
                }
                catch (Exception e)
                {
                    exception = e;
                }

                // Once-off locks last for this single update only.
                if (lockInfo.OnceOff)
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }

                if (exception != null)
                {
                    // Rethrows the held failure with its original stack trace after the lock is
                    // released. A failure in RemoveScreenLock itself would surface instead of this
                    // one.
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }

            }
            catch (Exception ex)
            {
                Logger.TraceLeave(traceSignature, new[] { Tuple.Create("traceLevel", "1") }, startTimestamp, Stopwatch.GetTimestamp(),
                    new[] { "$exception" }, new object[] { ex });
                throw;
            }

            Logger.TraceLeave(traceSignature, new[] { Tuple.Create("traceLevel", "1") }, startTimestamp, Stopwatch.GetTimestamp(), null, null);
        }

    }
}
