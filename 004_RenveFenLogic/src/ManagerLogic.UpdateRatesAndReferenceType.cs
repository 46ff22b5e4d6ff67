using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using ERItem = RenveFen.Framework.Model.Entities.ERItem;
using RenveFen.Logic.Global;

namespace RenveFen.Logic
{
    public static partial class ManagerLogic
    {
        #region Rates

        private static readonly RenveFen.Tracer.Serilog.Adapters.LoggerAdapter Logger =
                RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(ManagerLogic));

        public static async Task UpdateRates(IRenveFenDbContext db, List<string> rates, LockInfo lockInfo)
        {
            const string traceMethod = "UpdateRates(IRenveFenDbContext, List`1, LockInfo)";
            var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
            var traceStart = Stopwatch.GetTimestamp();
            Logger?.TraceEnter(traceMethod, traceConfig, null, null);
            try
            {
                // The lock must be taken before the inner try. If taking it fails, the finally
                // below never runs, so no lock this call did not obtain is removed.
                await AccessLogic.GetLockOrFail(db, lockInfo);

                try
                {
                    // An empty list still takes the lock and releases it, but nothing is
                    // recalculated.
                    if (rates.Count > 0)
                    {
                        List<ERItem> addCERItems =
                                new List<ERItem>();
                        List<ERItem> additionalERItems =
                                new List<ERItem>();

                        foreach (var rate in rates)
                        {
                            // Each entry has the form "type|id|amount", for example "O|42|1.2500".
                            // The amount is parsed with the invariant culture, so the decimal
                            // point is always '.'. A missing part or a malformed number throws
                            // before any recalculation runs.
                            string[] parts = rate.Split('|');
                            string type = parts[0];
                            long id = long.Parse(parts[1]);
                            decimal amount = decimal.Parse(parts[2], CultureInfo.InvariantCulture);

                            // A type other than O, A or C is skipped without an error.
                            switch (type)
                            {
                                // O and C results both go into the same list, which is passed
                                // first to Recalculate. A results go in the second list.
                                case "O":

                                    addCERItems.AddRange(UpdateOER(db, id, amount, lockInfo));
                                    break;
                                case "A":

                                    additionalERItems.AddRange(UpdateAER(db, id, amount, lockInfo));
                                    break;
                                case "C":

                                    addCERItems.AddRange(UpdateCER(db, id, amount, lockInfo));
                                    break;
                            }
                        }



                        // One rate can reach the same item as another, so duplicates are removed
                        // by ERItem equality. This way each item is recalculated only once.
                        addCERItems = addCERItems.Distinct().ToList();
                        additionalERItems = additionalERItems.Distinct().ToList();

                        await Recalculate(db, addCERItems, additionalERItems, lockInfo);
                    }
                }
                finally
                {
                    // The lock is released here only for a once-off lock, and this runs on failure
                    // too. Any other lock stays held for the caller to release.
                    if (lockInfo.OnceOff)
                    {
                        await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                    }
                }
            }
            catch (Exception exception)
            {
                // Failures are traced with the exception and then rethrown unchanged. The success
                // trace below runs only when no exception occurred.
                Logger?.TraceLeave(traceMethod, traceConfig, traceStart, Stopwatch.GetTimestamp(),
                    new[] { "$exception" }, new object[] { exception });
                throw;
            }

            Logger?.TraceLeave(traceMethod, traceConfig, traceStart, Stopwatch.GetTimestamp(), null, null);
        }

        #endregion

        #region Reference Codes
#if OTHER_VERSION // another copy of this member is built from ManagerLogic.UsersAndRoles.cs
        internal static async Task UpdateReferenceCode(IRenveFenDbContext db, RenveFen.Data.ReferenceCode rc,
                LockInfo lockInfo)
        {
            const string traceMethod = "UpdateReferenceCode(IRenveFenDbContext, ReferenceCode, LockInfo)";
            var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
            var traceStart = Stopwatch.GetTimestamp();
            Logger?.TraceEnter(traceMethod, traceConfig, null, null);
            try
            {
                await AccessLogic.GetLockOrFail(db, lockInfo);

                try
                {
                    // The entity comes from a tracking lookup, so the edits made through LogChange
                    // are saved by SaveChangesAsync.
                    var referenceCode = DatabaseSelector.TrackReferenceCode(db, rc.ID);

                    // LogChange applies the setter to the tracked entity and records the change
                    // under this transaction and user. Nothing is persisted until
                    // SaveChangesAsync.
                    LogLogic.LogChange(db.TransactionID, referenceCode.ReferenceCodeID,
                        lockInfo.UserID, referenceCode,
                        x =>
                        {
                            x.Code = rc.Code;
                            x.D1after = rc.D1after;
                            x.D1before = rc.D1before;
                            x.Description = rc.Description;
                            x.Narrative = rc.Narrative;
                            x.UseVariableFor = rc.UseVariableFor;
                        });

                    // Changes are saved before the style rebuild, so the rebuild sees the new
                    // decimal-place values.
                    await db.SaveChangesAsync();

                    // This is a case-sensitive substring test on the new code, not the old one.
                    // Renaming a code away from this text also triggers a rebuild. Renaming one to
                    // it without changing decimal places triggers a rebuild as well.
                    if (rc.Code.Contains("Decimal Places"))
                    {
                        await RenveFen.Logic.Calculations.Global.GlobalLogic.RebuildStyleList(db);
                    }
                }
                finally
                {
                    if (lockInfo.OnceOff)
                    {
                        await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                    }
                }
            }
            catch (Exception exception)
            {
                Logger?.TraceLeave(traceMethod, traceConfig, traceStart, Stopwatch.GetTimestamp(),
                    new[] { "$exception" }, new object[] { exception });
                throw;
            }

            Logger?.TraceLeave(traceMethod, traceConfig, traceStart, Stopwatch.GetTimestamp(), null, null);
        }
#endif
        #endregion

        #region Reference Types
        public static async Task UpdateReferenceType(IRenveFenDbContext db, RenveFen.Data.ReferenceType rt,
            LockInfo lockInfo)
        {
            const string traceMethod = "UpdateReferenceType(IRenveFenDbContext, ReferenceType, LockInfo)";
            var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
            var traceStart = Stopwatch.GetTimestamp();
            Logger?.TraceEnter(traceMethod, traceConfig, null, null);
            try
            {
                await AccessLogic.GetLockOrFail(db, lockInfo);

                try
                {
                    var referenceType = DatabaseSelector.TrackReferenceType(db, rt.ID);

                    LogLogic.LogChange(db.TransactionID, referenceType.ReferenceTypeID,
                        lockInfo.UserID, referenceType,
                        x =>
                        {
                            x.Code = rt.Code;
                            // (neither RenveFen.Data.ReferenceType nor the 005 entity holds a ReferenceDimensionID) x.ReferenceDimensionID = rt.ReferenceDimensionID;
                            x.Description = rt.Description;
                            // (neither RenveFen.Data.ReferenceType nor the 005 entity holds a Narrative) x.Narrative = rt.Narrative;
                        });

                    await db.SaveChangesAsync();
                }
                finally
                {
                    if (lockInfo.OnceOff)
                    {
                        await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                    }
                }
            }
            catch (Exception exception)
            {
                Logger?.TraceLeave(traceMethod, traceConfig, traceStart, Stopwatch.GetTimestamp(),
                    new[] { "$exception" }, new object[] { exception });
                throw;
            }

            Logger?.TraceLeave(traceMethod, traceConfig, traceStart, Stopwatch.GetTimestamp(), null, null);
        }
        #endregion

        #region Tax Years
#if OTHER_VERSION // the copy built is ManagerLogic.UpdateTaxYearAndUser.cs (this one is of another model: TaxYear.DefaultTaxYear/Code/Active/Narrative, db.TaxYears)
        internal static async Task UpdateTaxYear(IRenveFenDbContext db, RenveFen.Data.TaxYear ty, LockInfo lockInfo)
        {
            const string traceMethod = "UpdateTaxYear(IRenveFenDbContext, TaxYear, LockInfo)";
            var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
            var traceStart = Stopwatch.GetTimestamp();
            Logger?.TraceEnter(traceMethod, traceConfig, null, null);
            try
            {
                await AccessLogic.GetLockOrFail(db, lockInfo);

                try
                {
                    var taxYear = DatabaseSelector.TrackTaxYear(db, ty.ID);
                    // The stored flag is captured before any change, so the comparison is against
                    // the saved state.
                    var oldValue = taxYear.DefaultTaxYear;

                    // This branch runs only when the default flag flips. Its job is to keep at
                    // most one default tax year.
                    if (oldValue != ty.DefaultTaxYear)
                    {
                        // The flag on this year is cleared first and logged as its own change. The
                        // final values are applied further down.
                        LogLogic.LogChange(db.TransactionID, taxYear.TaxYearID,
                            lockInfo.UserID, taxYear,
                            x =>
                            {
                                x.DefaultTaxYear = false;
                            });

                        // When this year becomes the default, every year currently stored as
                        // default is cleared. This year was not a default before, so the query
                        // does not return it.
                        if (ty.DefaultTaxYear)
                        {
                            foreach (var other in db.TaxYears.Where(x => x.DefaultTaxYear))
                            {
                                LogLogic.LogChange(db.TransactionID, other.TaxYearID,
                                    lockInfo.UserID, other,
                                    x =>
                                    {
                                        x.DefaultTaxYear = false;
                                    });
                            }
                        }

                        // The requested values, including the new flag, are applied last. They win
                        // over the clearing done above.
                        LogLogic.LogChange(db.TransactionID, taxYear.TaxYearID,
                            lockInfo.UserID, taxYear,
                            x =>
                            {
                                x.Code = ty.Code;
                                x.DefaultTaxYear = ty.DefaultTaxYear;
                                x.Description = ty.Description;
                                x.Active = ty.Active;
                                x.Narrative = ty.Narrative;
                            });

                        await db.SaveChangesAsync();
                    }
                    else
                    {
                        LogLogic.LogChange(db.TransactionID, taxYear.TaxYearID,
                            lockInfo.UserID, taxYear,
                            x =>
                            {
                                x.Code = ty.Code;
                                x.DefaultTaxYear = ty.DefaultTaxYear;
                                x.Description = ty.Description;
                                x.Active = ty.Active;
                                x.Narrative = ty.Narrative;
                            });

                        await db.SaveChangesAsync();
                    }
                }
                catch (Exception e)
                {
                    // Any failure here calls CheckDeleteTransaction before rethrowing, which does
                    // not happen in the other update methods. The lock is still released in the
                    // finally below.
                    db.CheckDeleteTransaction();

                    throw;
                }
                finally
                {
                    if (lockInfo.OnceOff)
                    {
                        await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                    }
                }
            }
            catch (Exception exception)
            {
                Logger?.TraceLeave(traceMethod, traceConfig, traceStart, Stopwatch.GetTimestamp(),
                    new[] { "$exception" }, new object[] { exception });
                throw;
            }

            Logger?.TraceLeave(traceMethod, traceConfig, traceStart, Stopwatch.GetTimestamp(), null, null);
        }
#endif
        #endregion
    }
}
