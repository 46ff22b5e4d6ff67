/*
 * Builds new entity rows and registers each with the caller's database context. Every public
 * Create method follows the same sequence: trace entry, get an instance from DbSet.Create, add it
 * to the context, and pass the field assignments to LogLogic.LogChange as a callback together with
 * the entity and a key read from it. It then calls SaveChanges only when save is true, traces
 * exit, and returns the entity. TraceCreateEnter's return value is the start time that the
 * matching TraceCreateLeave call receives. A failure is traced under the name "$exception" and
 * then rethrown. No state is kept between calls; the trace configuration is rebuilt on every enter
 * and leave.
 */
using System;
using System.Diagnostics;
using System.Data.Entity;
using RenveFen.Data;
using RenveFen.Framework;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Logic
{
    internal static partial class CreateHelper
    {
        /// <summary>
        /// Returns a new one-element array on each call, so no caller shares or mutates another's
        /// configuration; the single pair is what CreateHelperTracer receives as config.
        /// </summary>
        private static Tuple<string, string>[] CreateTraceConfig()
        {
            return new[] { Tuple.Create("traceLevel", "1") };
        }

        /// <summary>
        /// The names and values arrays are parallel: names[i] labels values[i], so callers must
        /// keep both lists in the same order and of the same length. Returns 0 when
        /// CreateHelperTracer.ShouldTrace declines, otherwise a Stopwatch timestamp.
        /// </summary>
        private static long TraceCreateEnter(string method, string[] names, object[] values)
        {
            var config = CreateTraceConfig();
            if (!CreateHelperTracer.ShouldTrace(method, config, names, values))
            {
                return 0;
            }

            // Entry is traced before the timestamp is read, so time spent writing the entry trace
            // is not counted in the elapsed time passed on to TraceLeave.
            CreateHelperTracer.TraceEnter(method, config, names, values);
            return Stopwatch.GetTimestamp();
        }

        /// <summary>
        /// Wraps the single exit name and value into one-element arrays. ShouldTrace is asked again
        /// with these exit arrays rather than the entry ones, so the decision is made per call and
        /// is not carried over from TraceCreateEnter.
        /// </summary>
        private static void TraceCreateLeave(string method, long start, string name, object value)
        {
            var names = new[] { name };
            var values = new[] { value };
            var config = CreateTraceConfig();
            if (CreateHelperTracer.ShouldTrace(method, config, names, values))
            {
                // Start and end are raw Stopwatch ticks; elapsed time is end minus start, in units
                // of Stopwatch.Frequency ticks per second.
                CreateHelperTracer.TraceLeave(method, config, start, Stopwatch.GetTimestamp(), names, values);
            }
        }

        /// <summary>
        /// Creates a DISBSMapping from a view ID and two item IDs. With save false the row stays
        /// pending in the context until the caller saves it. lockInfo is dereferenced for UserID,
        /// so it must not be null.
        /// </summary>
        public static DISBSMapping CreateDISBSMapping(IRenveFenDbContext db,
            int disbsViewId,
            long ctcItemID,
            long disbsItemID,
            LockInfo lockInfo,
            bool save = false)
        {
            // The signature text is written out by hand rather than derived, so it has to be
            // edited whenever a parameter is added, removed or retyped, or the trace output will
            // describe the wrong overload.
            const string traceMethod = "CreateDISBSMapping(IRenveFenDbContext, Int32, Int64, Int64, LockInfo, Boolean)";
            // Every parameter, including the context itself and save, is handed to the tracer in
            // declaration order.
            long traceStart = TraceCreateEnter(traceMethod,
                new[] { nameof(db), nameof(disbsViewId), nameof(ctcItemID), nameof(disbsItemID), nameof(lockInfo), nameof(save) },
                new object[] { db, disbsViewId, ctcItemID, disbsItemID, lockInfo, save });

            // Declared outside the try so the success trace after the try block can report the
            // created entity.
            DISBSMapping result;
            try
            {
                // DbSet.Create only builds the instance (a proxy where proxies are enabled), so it
                // is added to the context here; with save true it is also saved before it is returned.
                var newDISBSMapping = db.DISBSMapping.Create();
                db.DISBSMapping.Add(newDISBSMapping);

                // The entity is already added before LogChange runs. The key passed is whatever
                // the new instance holds at this point, before any SaveChanges in this method.
                LogLogic.LogChange(
                    db.TransactionID,
                    newDISBSMapping.DISBSMappingID,
                    lockInfo.UserID,
                    newDISBSMapping,
                    x =>
                    {
                        // These assignments reach the entity only through the callback given to
                        // LogChange; nothing outside it sets these fields.
                        x.DISBSViewID = disbsViewId;
                        x.CTCItemID = ctcItemID;
                        x.DISBSItemID = disbsItemID;
                    });

                // SaveChanges saves every pending change in the context, not just this row. With
                // save false the entity remains in the Added state, and the caller must save later
                // or the row is never written.
                if (save) db.SaveChanges();
                result = newDISBSMapping;
            }
            catch (Exception ex)
            {
                // The exception object is traced as the exit value under "$exception", which marks
                // a failed call.
                TraceCreateLeave(traceMethod, traceStart, "$exception", ex);
                // A bare throw rethrows with the original stack trace intact, so callers see the
                // real failure point.
                throw;
            }

            // A null name marks a normal return, with the created entity as the traced value.
            TraceCreateLeave(traceMethod, traceStart, null, result);
            return result;
        }

        /// <summary>
        /// Creates a DISBSSplitMappingItem for a view, with a description and a sequence number.
        /// Neither value is checked, so null, empty or duplicate input is passed through unchanged.
        /// </summary>
        public static DISBSSplitMappingItem CreateDISBSSplitMappingItem(IRenveFenDbContext db,
            int disbsViewId,
            string description,
            int sequence,
            LockInfo lockInfo,
            bool save = false)
        {
            const string traceMethod = "CreateDISBSSplitMappingItem(IRenveFenDbContext, Int32, String, Int32, LockInfo, Boolean)";
            long traceStart = TraceCreateEnter(traceMethod,
                new[] { nameof(db), nameof(disbsViewId), nameof(description), nameof(sequence), nameof(lockInfo), nameof(save) },
                new object[] { db, disbsViewId, description, sequence, lockInfo, save });

            DISBSSplitMappingItem result;
            try
            {
                // Same create-then-add order as the other methods: the instance is tracked by the
                // context before its fields are set in the LogChange callback.
                var newDISBSSplitMappingItem = db.DISBSSplitMappingItem.Create();
                db.DISBSSplitMappingItem.Add(newDISBSSplitMappingItem);

                LogLogic.LogChange(
                    db.TransactionID,
                    newDISBSSplitMappingItem.DISBSSplitMappingItemID,
                    lockInfo.UserID,
                    newDISBSSplitMappingItem,
                    x =>
                    {
                        x.DISBSViewID = disbsViewId;
                        x.Description = description;
                        x.Sequence = sequence;
                    });

                // Only saves when requested; otherwise several creations can be batched into one
                // later SaveChanges on the same context.
                if (save) db.SaveChanges();
                result = newDISBSSplitMappingItem;
            }
            catch (Exception ex)
            {
                TraceCreateLeave(traceMethod, traceStart, "$exception", ex);
                throw;
            }

            TraceCreateLeave(traceMethod, traceStart, null, result);
            return result;
        }

        /// <summary>
        /// Creates a DISBSSplitMapping that links a view, a split mapping item and a company income
        /// category by their int IDs. No check is made here that those IDs exist.
        /// </summary>
        public static DISBSSplitMapping CreateDISBSSplitMapping(IRenveFenDbContext db,
            int disbsViewId,
            int disbsSplitMappingItemID,
            int companyIncomeCategoryID,
            LockInfo lockInfo,
            bool save = false)
        {
            // Parameter type names follow CLR naming (Int32, Int64, Boolean) and must match the
            // real signature in order.
            const string traceMethod = "CreateDISBSSplitMapping(IRenveFenDbContext, Int32, Int32, Int32, LockInfo, Boolean)";
            long traceStart = TraceCreateEnter(traceMethod,
                new[] { nameof(db), nameof(disbsViewId), nameof(disbsSplitMappingItemID), nameof(companyIncomeCategoryID), nameof(lockInfo), nameof(save) },
                new object[] { db, disbsViewId, disbsSplitMappingItemID, companyIncomeCategoryID, lockInfo, save });

            DISBSSplitMapping result;
            try
            {
                // Instance from DbSet.Create, then Add, matching the pattern of the other methods.
                var newDISBSSplitMapping = db.DISBSSplitMapping.Create();
                db.DISBSSplitMapping.Add(newDISBSSplitMapping);

                LogLogic.LogChange(
                    db.TransactionID,
                    newDISBSSplitMapping.DISBSSplitMappingID,
                    lockInfo.UserID,
                    newDISBSSplitMapping,
                    x =>
                    {
                        x.DISBSViewID = disbsViewId;
                        x.DISBSSplitMappingItemID = disbsSplitMappingItemID;
                        x.CompanyIncomeCategoryID = companyIncomeCategoryID;
                    });

                // As elsewhere, SaveChanges covers every pending change in the context, including
                // rows added earlier by other Create calls.
                if (save) db.SaveChanges();
                result = newDISBSSplitMapping;
            }
            catch (Exception ex)
            {
                TraceCreateLeave(traceMethod, traceStart, "$exception", ex);
                throw;
            }

            TraceCreateLeave(traceMethod, traceStart, null, result);
            return result;
        }

        /// <summary>
        /// Creates a DTCOpeningBalance for a tax year and calculation group. The calculation item
        /// is optional, and the four amounts plus the rate are stored exactly as given.
        /// </summary>
        public static DTCOpeningBalance CreateDTCOpeningBalance(
            IRenveFenDbContext db,
            int taxYearID,
            int calculationGroupID,
            Nullable<long> calculationItemID,
            decimal openingCA,
            decimal fcOpeningCA,
            decimal openingTB,
            decimal fcOpeningTB,
            decimal openingRate,
            bool isNonMonetary,
            LockInfo lockInfo,
            bool save = false)
        {
            // Nullable`1 is the CLR name for Nullable<T>, so the trace text does not show which
            // underlying type the nullable parameter carries.
            const string traceMethod = "CreateDTCOpeningBalance(IRenveFenDbContext, Int32, Int32, Nullable`1, Decimal, Decimal, Decimal, Decimal, Decimal, Boolean, LockInfo, Boolean)";
            // Twelve names and twelve values; adding a parameter means adding it to both lists at
            // the same position.
            long traceStart = TraceCreateEnter(traceMethod,
                new[]
                {
                    nameof(db), nameof(taxYearID), nameof(calculationGroupID), nameof(calculationItemID),
                    nameof(openingCA), nameof(fcOpeningCA), nameof(openingTB), nameof(fcOpeningTB),
                    nameof(openingRate), nameof(isNonMonetary), nameof(lockInfo), nameof(save)
                },
                new object[]
                {
                    db, taxYearID, calculationGroupID, calculationItemID,
                    openingCA, fcOpeningCA, openingTB, fcOpeningTB,
                    openingRate, isNonMonetary, lockInfo, save
                });

            DTCOpeningBalance result;
            try
            {
                var newDTCOpeningBalance = db.DTCOpeningBalance.Create();
                db.DTCOpeningBalance.Add(newDTCOpeningBalance);

                LogLogic.LogChange(
                    db.TransactionID,
                    newDTCOpeningBalance.DTCOpeningBalanceID,
                    lockInfo.UserID,
                    newDTCOpeningBalance,
                    x =>
                    {
                        x.TaxYearID = taxYearID;
                        x.CalculationGroupID = calculationGroupID;
                        // A null calculationItemID is assigned as null; no default is substituted.
                        x.CalculationItemID = calculationItemID;
                        x.OpeningCA = openingCA;
                        x.FCOpeningCA = fcOpeningCA;
                        x.OpeningTB = openingTB;
                        x.FCOpeningTB = fcOpeningTB;
                        // The rate is copied as supplied and is not derived from the amounts
                        // above.
                        x.OpeningRate = openingRate;
                        x.IsNonMonetary = isNonMonetary;
                    });

                // With save true any database error surfaces here and is traced and rethrown by
                // the catch below.
                if (save) db.SaveChanges();
                result = newDTCOpeningBalance;
            }
            catch (Exception ex)
            {
                TraceCreateLeave(traceMethod, traceStart, "$exception", ex);
                throw;
            }

            TraceCreateLeave(traceMethod, traceStart, null, result);
            return result;
        }

        /// <summary>
        /// Creates a DTCItem from 27 values passed positionally. Many adjacent parameters are
        /// decimals, so a caller that swaps two amounts will not get a compile error.
        /// </summary>
        public static DTCItem CreateDTCItem(IRenveFenDbContext db,
            int calcHeaderID,
            int calculationGroupID,
            Nullable<long> calculationItemID,
            Nullable<long> linkedDTCItemID,
            decimal closingCA,
            decimal closingTB,
            decimal closingRate,
            decimal openingCA,
            decimal openingTB,
            decimal openingRate,
            decimal originalClosingCA,
            decimal originalClosingTB,
            decimal originalClosingRate,
            decimal originalOpeningCA,
            decimal originalOpeningTB,
            decimal originalOpeningRate,
            string defaultJournal,
            bool isNonMonetary,
            decimal fcClosingCA,
            decimal fcClosingTB,
            decimal fcOpeningCA,
            decimal fcOpeningTB,
            decimal originalFCClosingCA,
            decimal originalFCClosingTB,
            decimal originalFCOpeningCA,
            decimal originalFCOpeningTB,
            LockInfo lockInfo,
            bool save = false)
        {
            // This text lists all 29 parameter types in order; it must be kept aligned by hand
            // with the parameter list above.
            const string traceMethod = "CreateDTCItem(IRenveFenDbContext, Int32, Int32, Nullable`1, Nullable`1, Decimal, Decimal, Decimal, Decimal, Decimal, Decimal, Decimal, Decimal, Decimal, Decimal, Decimal, Decimal, String, Boolean, Decimal, Decimal, Decimal, Decimal, Decimal, Decimal, Decimal, Decimal, LockInfo, Boolean)";
            // The names and values lists follow the declaration order, including the split between
            // the plain and FC groups.
            long traceStart = TraceCreateEnter(traceMethod,
                new[]
                {
                    nameof(db), nameof(calcHeaderID), nameof(calculationGroupID), nameof(calculationItemID),
                    nameof(linkedDTCItemID), nameof(closingCA), nameof(closingTB), nameof(closingRate),
                    nameof(openingCA), nameof(openingTB), nameof(openingRate), nameof(originalClosingCA),
                    nameof(originalClosingTB), nameof(originalClosingRate), nameof(originalOpeningCA),
                    nameof(originalOpeningTB), nameof(originalOpeningRate), nameof(defaultJournal),
                    nameof(isNonMonetary), nameof(fcClosingCA), nameof(fcClosingTB), nameof(fcOpeningCA),
                    nameof(fcOpeningTB), nameof(originalFCClosingCA), nameof(originalFCClosingTB),
                    nameof(originalFCOpeningCA), nameof(originalFCOpeningTB), nameof(lockInfo), nameof(save)
                },
                new object[]
                {
                    db, calcHeaderID, calculationGroupID, calculationItemID,
                    linkedDTCItemID, closingCA, closingTB, closingRate,
                    openingCA, openingTB, openingRate, originalClosingCA,
                    originalClosingTB, originalClosingRate, originalOpeningCA,
                    originalOpeningTB, originalOpeningRate, defaultJournal,
                    isNonMonetary, fcClosingCA, fcClosingTB, fcOpeningCA,
                    fcOpeningTB, originalFCClosingCA, originalFCClosingTB,
                    originalFCOpeningCA, originalFCOpeningTB, lockInfo, save
                });

            DTCItem result;
            try
            {
                // Same tracked-before-populated order as the other methods.
                var newDTCItem = db.DTCItem.Create();
                db.DTCItem.Add(newDTCItem);

                LogLogic.LogChange(
                    db.TransactionID,
                    newDTCItem.DTCItemID,
                    lockInfo.UserID,
                    newDTCItem,
                    x =>
                    {
                        x.CalcHeaderID = calcHeaderID;
                        x.CalculationGroupID = calculationGroupID;
                        x.CalculationItemID = calculationItemID;
                        // linkedDTCItemID may be null, leaving the item without a link.
                        x.LinkedDTCItemID = linkedDTCItemID;
                        x.ClosingCA = closingCA;
                        x.ClosingTB = closingTB;
                        x.ClosingRate = closingRate;
                        x.OpeningCA = openingCA;
                        x.OpeningTB = openingTB;
                        x.OpeningRate = openingRate;
                        x.OriginalClosingCA = originalClosingCA;
                        x.OriginalClosingTB = originalClosingTB;
                        x.OriginalClosingRate = originalClosingRate;
                        x.OriginalOpeningCA = originalOpeningCA;
                        x.OriginalOpeningTB = originalOpeningTB;
                        x.OriginalOpeningRate = originalOpeningRate;
                        // defaultJournal is stored as given, including null or empty.
                        x.DefaultJournal = defaultJournal;
                        x.IsNonMonetary = isNonMonetary;
                        x.FCClosingCA = fcClosingCA;
                        x.FCClosingTB = fcClosingTB;
                        x.FCOpeningCA = fcOpeningCA;
                        x.FCOpeningTB = fcOpeningTB;
                        x.OriginalFCClosingCA = originalFCClosingCA;
                        x.OriginalFCClosingTB = originalFCClosingTB;
                        x.OriginalFCOpeningCA = originalFCOpeningCA;
                        x.OriginalFCOpeningTB = originalFCOpeningTB;
                    });

                // Everything set in the callback is written only if save is true or a later
                // SaveChanges runs on this context.
                if (save) db.SaveChanges();
                result = newDTCItem;
            }
            catch (Exception ex)
            {
                TraceCreateLeave(traceMethod, traceStart, "$exception", ex);
                throw;
            }

            TraceCreateLeave(traceMethod, traceStart, null, result);
            return result;
        }

        /// <summary>
        /// Creates a DTCMapping that ties a DTC item to a CTC item under a calc header.
        /// </summary>
        public static DTCMapping CreateDTCMapping(IRenveFenDbContext db,
            int calcHeaderID,
            long dtcItemID,
            long ctcItemID,
            LockInfo lockInfo,
            bool save = false)
        {
            const string traceMethod = "CreateDTCMapping(IRenveFenDbContext, Int32, Int64, Int64, LockInfo, Boolean)";
            long traceStart = TraceCreateEnter(traceMethod,
                new[] { nameof(db), nameof(calcHeaderID), nameof(dtcItemID), nameof(ctcItemID), nameof(lockInfo), nameof(save) },
                new object[] { db, calcHeaderID, dtcItemID, ctcItemID, lockInfo, save });

            DTCMapping result;
            try
            {
                // Instance from DbSet.Create, then Add, as in the other methods.
                var newDTCMapping = db.DTCMapping.Create();
                db.DTCMapping.Add(newDTCMapping);

                LogLogic.LogChange(
                    db.TransactionID,
                    newDTCMapping.DTCItemID,
                    lockInfo.UserID,
                    newDTCMapping,
                    x =>
                    {
                        x.CalcHeaderID = calcHeaderID;
                        x.DTCItemID = dtcItemID;
                        x.CTCItemID = ctcItemID;
                    });

                // Optional save, as in the other methods; the entity is returned in either case.
                if (save) db.SaveChanges();
                result = newDTCMapping;
            }
            catch (Exception ex)
            {
                TraceCreateLeave(traceMethod, traceStart, "$exception", ex);
                throw;
            }

            TraceCreateLeave(traceMethod, traceStart, null, result);
            return result;
        }

        /// <summary>
        /// Creates a GLRHeader for a company and tax period. No check is made here for an existing
        /// header with the same pair, so repeated calls add repeated rows.
        /// </summary>
        public static GLRHeader CreateGLRHeader(IRenveFenDbContext db,
            int companyID,
            int taxPeriodID,
            LockInfo lockInfo,
            bool save = false)
        {
            const string traceMethod = "CreateGLRHeader(IRenveFenDbContext, Int32, Int32, LockInfo, Boolean)";
            long traceStart = TraceCreateEnter(traceMethod,
                new[] { nameof(db), nameof(companyID), nameof(taxPeriodID), nameof(lockInfo), nameof(save) },
                new object[] { db, companyID, taxPeriodID, lockInfo, save });

            GLRHeader result;
            try
            {
                // Created and added before LogChange, like every other Create method here.
                var newGLRHeader = db.GLRHeader.Create();
                db.GLRHeader.Add(newGLRHeader);

                LogLogic.LogChange(
                    db.TransactionID,
                    newGLRHeader.GLRHeaderID,
                    lockInfo.UserID,
                    newGLRHeader,
                    x =>
                    {
                        x.CompanyID = companyID;
                        x.TaxPeriodID = taxPeriodID;
                    });

                // SaveChanges runs only when save is true; otherwise the header stays pending in
                // the context.
                if (save) db.SaveChanges();
                result = newGLRHeader;
            }
            catch (Exception ex)
            {
                TraceCreateLeave(traceMethod, traceStart, "$exception", ex);
                throw;
            }

            // The success trace runs only after the try block completes; the failure path has
            // already been traced and rethrown.
            TraceCreateLeave(traceMethod, traceStart, null, result);
            return result;
        }
    }
}
