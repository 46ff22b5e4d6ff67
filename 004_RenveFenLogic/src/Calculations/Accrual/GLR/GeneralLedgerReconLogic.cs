using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Migrations;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities;

namespace RenveFen.Logic.Calculations.Accrual.GLR
{
    public static partial class GeneralLedgerReconLogic
    {
        /// <summary>
        /// Decides whether the given roles may edit the calculation in its current workflow state.
        /// Each role is checked separately and the first match returns true; a user holding several
        /// roles gets edit rights if any one of them qualifies.
        /// </summary>
        internal static bool IsCalculationEditable(IRenveFenDbContext db, int calcHeaderId, string[] roles)
        {
            const string traceMethod = "IsCalculationEditable(IRenveFenDbContext, Int32, String[])";
            var traceLevel = new[] { Tuple.Create("traceLevel", "2") };
            var traceNames = new[] { "db", "calcHeaderId", "roles" };
            var traceValues = new object[] { db, calcHeaderId, roles };
            var resultNames = new string[] { null };
            long stopWatch = 0;
            // The stopwatch is only started when the enter trace is written, so on this path
            // TraceLeave can receive a start of zero when entry was not traced but exit is.
            if (GeneralLedgerReconLogicTracer.ShouldTrace(traceMethod, traceLevel, traceNames, traceValues))
            {
                GeneralLedgerReconLogicTracer.TraceEnter(traceMethod, traceLevel, traceNames, traceValues);
                stopWatch = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                int paramCalcHeaderId = calcHeaderId;
                var states = db.SelectAllCalculationStates();
                // Single throws when no header has this id, so an unknown calculation surfaces as
                // an exception rather than as false.
                var header = db.CalcHeader.Include(x => x.Company).Single(ch => ch.Id == paramCalcHeaderId);

                // preparers are allowed to edit in New or Needs Adjustments
                if ((roles.Contains("Preparer") || roles.Contains("Preparer (Capture Only)"))
                    && (header.CalculationStateId == states.FilterByName("New").CalculationStateID || header.CalculationStateId == states.FilterByName("Needs Adjustments").CalculationStateID))
                {
                    var result = new object[] { true };
                    if (GeneralLedgerReconLogicTracer.ShouldTrace(traceMethod, traceLevel, resultNames, result))
                        GeneralLedgerReconLogicTracer.TraceLeave(traceMethod, traceLevel, stopWatch, System.Diagnostics.Stopwatch.GetTimestamp(), resultNames, result); return true;
                }
                // reviewers are allowed to edit if the company is reviewer calc editable and the calc was just sent for review
                if (roles.Contains("Reviewer")
                    && (header.Company.ReviewerCalculationEditable && header.CalculationStateId == states.FilterByName("Review Requested").CalculationStateID))
                {
                    var result = new object[] { true };
                    if (GeneralLedgerReconLogicTracer.ShouldTrace(traceMethod, traceLevel, resultNames, result))
                        GeneralLedgerReconLogicTracer.TraceLeave(traceMethod, traceLevel, stopWatch, System.Diagnostics.Stopwatch.GetTimestamp(), resultNames, result); return true;
                }
                // approvers are allowed to edit if the company is approver calc editable and the calc was just sent for approval
                if (roles.Contains("Approver")
                    && (header.Company.ApproverCalculationEditable && header.CalculationStateId == states.FilterByName("Approval Requested").CalculationStateID))
                {
                    var result = new object[] { true };
                    if (GeneralLedgerReconLogicTracer.ShouldTrace(traceMethod, traceLevel, resultNames, result))
                        GeneralLedgerReconLogicTracer.TraceLeave(traceMethod, traceLevel, stopWatch, System.Diagnostics.Stopwatch.GetTimestamp(), resultNames, result); return true;
                }

                // No role matched its allowed state, including the case of an empty roles array.
                var falseResult = new object[] { false };
                if (GeneralLedgerReconLogicTracer.ShouldTrace(traceMethod, traceLevel, resultNames, falseResult))
                    GeneralLedgerReconLogicTracer.TraceLeave(traceMethod, traceLevel, stopWatch, System.Diagnostics.Stopwatch.GetTimestamp(), resultNames, falseResult); return false;
            }
            catch (Exception ex)
            {
                var exNames = new[] { "$exception" };
                var exValues = new object[] { ex };
                if (GeneralLedgerReconLogicTracer.ShouldTrace(traceMethod, traceLevel, exNames, exValues))
                    GeneralLedgerReconLogicTracer.TraceLeave(traceMethod, traceLevel, stopWatch, System.Diagnostics.Stopwatch.GetTimestamp(), exNames, exValues); throw;
            }
        }


#if OTHER_VERSION // the copy built is GeneralLedgerReconLogic.AddMapping.cs; this one is written for another model (LookupLogic, LockInfo.Empty, GLRItem.GLRAmount exist nowhere)
        public static async Task<bool> AllMapped(IRenveFenDbContext db, int calcHeaderId, int glrHeaderId)
        {
            const string traceMethod = "AllMapped(IRenveFenDbContext, Int32, Int32)";
            var traceLevel = new[] { Tuple.Create("traceLevel", "1") };
            var traceNames = new[] { "db", "calcHeaderId", "glrHeaderId" };
            var traceValues = new object[] { db, calcHeaderId, glrHeaderId };
            long stopWatch = System.Diagnostics.Stopwatch.GetTimestamp();
            if (GeneralLedgerReconLogicTracer.ShouldTrace(traceMethod, traceLevel, traceNames, traceValues))
                GeneralLedgerReconLogicTracer.TraceEnter(traceMethod, traceLevel, traceNames, traceValues);
            try
            {
                // AllMapped counts every GLRAmount under the header's items and compares it with
                // the mapped count for the accrual's tax period; true only when the two counts are
                // equal, so a header with no amounts and no mappings also reports true.
                var ap = await db.SelectForAccrualPeriod(calcHeaderId, LookupLogic.EntryMethod);
                // This counts amounts, not items: an item with three GLRAmount rows adds three to
                // the total that the mapped count must match.
                var total = db.GLRItem.Where(x => x.GLRHeaderID == glrHeaderId).SelectMany(x => x.GLRAmount).Count();
                var mapped = await db.SelectMappedForEntryMethod(ap.TaxPeriodID, LookupLogic.EntryMethod, true, LockInfo.Empty, false);
                var resultNames = new string[] { null };
                var result = new object[] { total == mapped.Count };
                if (GeneralLedgerReconLogicTracer.ShouldTrace(traceMethod, traceLevel, resultNames, result))
                    GeneralLedgerReconLogicTracer.TraceLeave(traceMethod, traceLevel, stopWatch, System.Diagnostics.Stopwatch.GetTimestamp(), resultNames, result); return total == mapped.Count;
            }
            catch (Exception ex)
            {
                var exNames = new[] { "$exception" };
                var exValues = new object[] { ex };
                if (GeneralLedgerReconLogicTracer.ShouldTrace(traceMethod, traceLevel, exNames, exValues))
                    GeneralLedgerReconLogicTracer.TraceLeave(traceMethod, traceLevel, stopWatch, System.Diagnostics.Stopwatch.GetTimestamp(), exNames, exValues); throw;
            }
        }
#endif

#if OTHER_VERSION // the copy built is GeneralLedgerReconLogic.AddMapping.cs; this one is written for another model (PreModifiedFieldsBaseObject, ExcelMeta.Subtype, db.SelectMappedForEntryMethod exist nowhere)
        public static async Task AddMapping(IRenveFenDbContext db, int taxPeriodId, string itemType, long itemId, int row, LockInfo lockInfo) =>
            await Task.Run(() =>
            {
                const string traceMethod = "AddMapping(IRenveFenDbContext, Int32, String, Int64, Int32, LockInfo)";
                var traceLevel = new[] { Tuple.Create("traceLevel", "1") };
                var traceNames = new[] { "db", "taxPeriodId", "itemType", "itemId", "row", "lockInfo" };
                var traceValues = new object[] { db, taxPeriodId, itemType, itemId, row, lockInfo };
                long stopWatch = System.Diagnostics.Stopwatch.GetTimestamp();
                if (GeneralLedgerReconLogicTracer.ShouldTrace(traceMethod, traceLevel, traceNames, traceValues))
                    GeneralLedgerReconLogicTracer.TraceEnter(traceMethod, traceLevel, traceNames, traceValues);
                try
                {
                    // The shared GLR data for the tax period is copied into this context before
                    // any lookups so that the queries below read from it.
                    var sd = db.SelectSharedData(taxPeriodId, "GLR");
                    sd.CopyTo(db);

                    // An empty or null item type skips the mapping but still saves, so pending
                    // changes already in the context are written either way.
                    if (itemType.HasValue())
                    {
                        int column;
                        // The tag splits into entity type, subtype and column; subtypes "FO" and
                        // "O" read original amounts, every other subtype reads captured amounts.
                        SelectHelper.DecodeTag(itemType, out string entityType, out string subType, out column);
                        string value;
                        if (subType == "FO" || subType == "O")
                            value = db.GLROriginal().FilterByProcessingId(itemId).Select(x => x.GLROriginalAmount).FilterByColumn(column).AsEnumerable().Sum(x => x.Nullable()).ToString();
                        else
                            value = db.GLRCaptured().FilterByProcessingId(itemId).Select(x => x.GLRCapturedAmount).FilterByColumn(column).AsEnumerable().Sum(x => x.Nullable()).ToString();

                        var excelMeta = db.ExcelMeta.SingleOrDefault(x => x.ItemType == entityType && x.Subtype == subType && x.ItemID == itemId);
                        // No mapping exists yet for this entity type, subtype and item id, so a
                        // new ExcelMeta row is created at the given row and column.
                        if (excelMeta == null)
                        {
                            // When the summed text does not parse as a decimal, everything from
                            // the first '.' onward is dropped; IndexOf returns -1 when there is no
                            // '.', and Substring then throws.
                            var casted = value.Nullable<decimal>();
                            if (casted == null)
                                value = value.Substring(0, value.IndexOf('.'));
                            db.ExcelMeta.Add(new ExcelMeta(excelMeta, db.TransactionID, lockInfo.UserID, entityType, subType, itemId, row, column, value));
                        }
                        else
                        {
                            // An existing mapping keeps its column and only takes the new value
                            // and row; the modified fields are stamped before the upsert.
                            excelMeta.Value = value;
                            excelMeta.Row = row;
                            PreModifiedFieldsBaseObject(excelMeta, lockInfo.UserID);
                            db.ExcelMeta.AddOrUpdate(excelMeta);
                        }
                    }
                    db.SaveChanges();
                    if (GeneralLedgerReconLogicTracer.ShouldTrace(traceMethod, traceLevel, null, null))
                        GeneralLedgerReconLogicTracer.TraceLeave(traceMethod, traceLevel, stopWatch, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
                }
                catch (Exception ex)
                {
                    var exNames = new[] { "$exception" };
                    var exValues = new object[] { ex };
                    if (GeneralLedgerReconLogicTracer.ShouldTrace(traceMethod, traceLevel, exNames, exValues))
                        GeneralLedgerReconLogicTracer.TraceLeave(traceMethod, traceLevel, stopWatch, System.Diagnostics.Stopwatch.GetTimestamp(), exNames, exValues); throw;
                }
            });
#endif

#if OTHER_VERSION // the copy built is GeneralLedgerReconLogic.SwapJournalAndUnmap.cs; this one is written for another model (GLRItem.DeferredSplitType/Credit/GLRType exist nowhere)
        /// <summary>
        /// Switches items of the header between the split deferred-tax layout and the combined one.
        /// Items with CreatedByUserID of zero are never changed.
        /// </summary>
        public static async Task SetSplitDeferredTaxMappings(IRenveFenDbContext db, int glrHeaderId, bool newValue, LockInfo lockInfo) =>
            await Task.Run(() =>
                {
                    const string traceMethod = "SetSplitDeferredTaxMappings(IRenveFenDbContext, Int32, Boolean, LockInfo)";
                    var traceLevel = new[] { Tuple.Create("traceLevel", "1") };
                    var traceNames = new[] { "db", "glrHeaderId", "newValue", "lockInfo" };
                    var traceValues = new object[] { db, glrHeaderId, newValue, lockInfo };
                    long stopWatch = System.Diagnostics.Stopwatch.GetTimestamp();
                    if (GeneralLedgerReconLogicTracer.ShouldTrace(traceMethod, traceLevel, traceNames, traceValues))
                        GeneralLedgerReconLogicTracer.TraceEnter(traceMethod, traceLevel, traceNames, traceValues);
                    try
                    {
                        // GLRAmount is loaded eagerly because each item's amounts are changed in
                        // the loop before the one save below.
                        var glrItems = db.GLRItem.Include("GLRAmount").Where(x => x.GLRHeaderID == glrHeaderId);

                        foreach (var item in glrItems)
                        {
                            if (item.CreatedByUserID == 0)
                                continue;

                            // Items still tagged "LiabilityDeferred" or "AssetDeferred" only
                            // change when splitting is turned on; the tag then sets GLRType, every
                            // amount is flagged for the liability calculation, and the tag is
                            // cleared so a second run leaves the item alone.
                            if (item.ExtraData == "LiabilityDeferred" || item.ExtraData == "AssetDeferred")
                            {
                                if (newValue)
                                {
                                    item.GLRType = item.ExtraData == "LiabilityDeferred" ? "Liability" : "Asset";
                                    item.DeferredTypeSplit = RenveFen.Framework.Model.Entities.GLRItem.DeferredSplitType.Temporary;
                                    foreach (var amount in item.GLRAmount)
                                    {
                                        amount.ForTaxLiabilityCalc = true;
                                    }
                                    item.ExtraData = null;
                                }
                            }
                            else
                            {
                                // All other items only change when splitting is turned off: a
                                // Credit of "Expense" makes the item a Liability, any other value
                                // an Asset, and every amount loses the liability flag.
                                if (!newValue)
                                {
                                    item.GLRType = item.Credit == "Expense" ? "Liability" : "Asset";
                                    item.DeferredTypeSplit = null;
                                    foreach (var amount in item.GLRAmount)
                                    {
                                        amount.ForTaxLiabilityCalc = false;
                                    }
                                }
                            }

                        }

                        db.SaveChanges();

                        if (GeneralLedgerReconLogicTracer.ShouldTrace(traceMethod, traceLevel, null, null))
                            GeneralLedgerReconLogicTracer.TraceLeave(traceMethod, traceLevel, stopWatch, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
                    }
                    catch (Exception ex)
                    {
                        var exNames = new[] { "$exception" };
                        var exValues = new object[] { ex };
                        if (GeneralLedgerReconLogicTracer.ShouldTrace(traceMethod, traceLevel, exNames, exValues))
                            GeneralLedgerReconLogicTracer.TraceLeave(traceMethod, traceLevel, stopWatch, System.Diagnostics.Stopwatch.GetTimestamp(), exNames, exValues); throw;
                    }
                });
#endif

        /// <summary>
        /// Routes a mapped cell value to the original or captured updater by the decoded tag.
        /// Returns false and changes nothing for items with CreatedByUserID of zero; an
        /// unrecognised tag changes nothing yet still returns true.
        /// </summary>
        internal static bool UpdateMappedItemValuePassthrough(IRenveFenDbContext db, GLRItem item, List<ExcelMeta> metas, string itemType, decimal value, LockInfo lockInfo)
        {
            const string traceMethod = "UpdateMappedItemValuePassthrough(IRenveFenDbContext, GLRItem, List`1, String, Decimal, LockInfo)";
            var traceLevel = new[] { Tuple.Create("traceLevel", "2") };
            var traceNames = new[] { "db", "item", "metas", "itemType", "value", "lockInfo" };
            var traceValues = new object[] { db, item, metas, itemType, value, lockInfo };
            var resultNames = new string[] { null };
            long stopWatch = 0;
            if (GeneralLedgerReconLogicTracer.ShouldTrace(traceMethod, traceLevel, traceNames, traceValues))
            {
                GeneralLedgerReconLogicTracer.TraceEnter(traceMethod, traceLevel, traceNames, traceValues);
                stopWatch = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                if (item.CreatedByUserID == 0)
                {
                    var falseResult = new object[] { false };
                    if (GeneralLedgerReconLogicTracer.ShouldTrace(traceMethod, traceLevel, resultNames, falseResult))
                        GeneralLedgerReconLogicTracer.TraceLeave(traceMethod, traceLevel, stopWatch, System.Diagnostics.Stopwatch.GetTimestamp(), resultNames, falseResult); return false;
                }

                // "FO" and "FT" write the functional-currency amount; "O" and "T" write the plain
                // amount and also remove the matching ExcelMeta mapping.
                switch (SelectHelper.DecodeTag(itemType).Item2)
                {
                    case "FO":
                        UpdateGLROriginalValuePassthrough(db, item, metas, true, value, lockInfo);
                        break;
                    case "FT":
                        UpdateGlrCapturedValuePassthrough(db, item, metas, true, value, lockInfo);
                        break;
                    case "O":
                        UpdateGLROriginalValuePassthrough(db, item, metas, false, value, lockInfo);
                        break;
                    case "T":
                        UpdateGlrCapturedValuePassthrough(db, item, metas, false, value, lockInfo);
                        break;
                }

                var trueResult = new object[] { true };
                if (GeneralLedgerReconLogicTracer.ShouldTrace(traceMethod, traceLevel, resultNames, trueResult))
                    GeneralLedgerReconLogicTracer.TraceLeave(traceMethod, traceLevel, stopWatch, System.Diagnostics.Stopwatch.GetTimestamp(), resultNames, trueResult); return true;
            }
            catch (Exception ex)
            {
                var exNames = new[] { "$exception" };
                var exValues = new object[] { ex };
                if (GeneralLedgerReconLogicTracer.ShouldTrace(traceMethod, traceLevel, exNames, exValues))
                    GeneralLedgerReconLogicTracer.TraceLeave(traceMethod, traceLevel, stopWatch, System.Diagnostics.Stopwatch.GetTimestamp(), exNames, exValues); throw;
            }
        }

#if OTHER_VERSION // the copy built is GeneralLedgerReconLogic.JournalValueUpdates.cs; this one is written for another XmlDataGridMultiplePaste (RowId/Type/Value)
        public static async Task UpdateGLROriginalValue(IRenveFenDbContext db, List<XmlDataGridMultiplePaste> cellValues, LockInfo lockInfo) =>
            await Task.Run(() =>
            {
                const string traceMethod = "UpdateGLROriginalValue(IRenveFenDbContext, List`1, LockInfo)";
                var traceLevel = new[] { Tuple.Create("traceLevel", "1") };
                var traceNames = new[] { "db", "cellValues", "lockInfo" };
                var traceValues = new object[] { db, cellValues, lockInfo };
                long stopWatch = System.Diagnostics.Stopwatch.GetTimestamp();
                if (GeneralLedgerReconLogicTracer.ShouldTrace(traceMethod, traceLevel, traceNames, traceValues))
                    GeneralLedgerReconLogicTracer.TraceEnter(traceMethod, traceLevel, traceNames, traceValues);
                try
                {
                    // Only the first pasted cell is applied; the rest of the list is ignored. An
                    // empty list makes First throw.
                    var item = cellValues.First();
                    long itemId;
                    // A RowId that does not parse leaves itemId at zero, and the Single lookup
                    // below then fails unless an item with id zero exists.
                    Int64.TryParse(item.RowId, out itemId);
                    GLRItem oldItem = db.GLRItem.Single(x => x.GLRItemID == itemId);
                    GLRItem newItem = db.GLRItem.Single(x => x.GLRItemID == itemId);

                    // Types other than "FO" and "O" make no change. A value that does not parse as
                    // a decimal is stored as the decimal default.
                    if (item.Type == "FO")
                        UpdateGLROriginalValuePassthrough(db, newItem, db.ExcelMeta.ToList(), true, item.Value.Nullable<decimal>().Default(), lockInfo);
                    else if (item.Type == "O")
                        UpdateGLROriginalValuePassthrough(db, newItem, db.ExcelMeta.ToList(), false, item.Value.Nullable<decimal>().Default(), lockInfo);

                    if (GeneralLedgerReconLogicTracer.ShouldTrace(traceMethod, traceLevel, null, null))
                        GeneralLedgerReconLogicTracer.TraceLeave(traceMethod, traceLevel, stopWatch, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
                }
                catch (Exception ex)
                {
                    var exNames = new[] { "$exception" };
                    var exValues = new object[] { ex };
                    if (GeneralLedgerReconLogicTracer.ShouldTrace(traceMethod, traceLevel, exNames, exValues))
                        GeneralLedgerReconLogicTracer.TraceLeave(traceMethod, traceLevel, stopWatch, System.Diagnostics.Stopwatch.GetTimestamp(), exNames, exValues); throw;
                }
            });
#endif

        /// <summary>
        /// Writes an original amount through LogChange so that the edit is recorded against the
        /// item, then saves.
        /// </summary>
        public static void UpdateGLROriginalValuePassthrough(IRenveFenDbContext db, GLRItem item, List<ExcelMeta> metas, bool isFC, decimal amount, LockInfo lockInfo)
        {
            const string traceMethod = "UpdateGLROriginalValuePassthrough(IRenveFenDbContext, GLRItem, List`1, Boolean, Decimal, LockInfo)";
            var traceLevel = new[] { Tuple.Create("traceLevel", "1") };
            var traceNames = new[] { "db", "item", "metas", "isFC", "amount", "lockInfo" };
            var traceValues = new object[] { db, item, metas, isFC, amount, lockInfo };
            long stopWatch = 0;
            if (GeneralLedgerReconLogicTracer.ShouldTrace(traceMethod, traceLevel, traceNames, traceValues))
            {
                GeneralLedgerReconLogicTracer.TraceEnter(traceMethod, traceLevel, traceNames, traceValues);
                stopWatch = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                // log the changes
                LogLogic.LogChange(db.TransactionID, item.GLRItemID, lockInfo.UserID, item, ogi =>
                {
                    if (isFC)
                        ogi.FCOriginalAmount = amount;
                    else
                        ogi.OriginalAmount = amount;
                    ogi.ModifiedByUserID = lockInfo.UserID;
                    ogi.DateModified = DateTime.Now;
                });

                // delete the excelmeta
                if (!isFC)
                {
                    var meta = metas.FilterByItemTypeSubtypeAndID("GLR", "O", item.GLRItemID);
                    if (meta != null)
                        db.ExcelMeta.Remove(meta);
                }
                db.SaveChanges();
            }
            catch (Exception ex)
            {
                var exNames = new[] { "$exception" };
                var exValues = new object[] { ex };
                if (GeneralLedgerReconLogicTracer.ShouldTrace(traceMethod, traceLevel, exNames, exValues))
                    GeneralLedgerReconLogicTracer.TraceLeave(traceMethod, traceLevel, stopWatch, System.Diagnostics.Stopwatch.GetTimestamp(), exNames, exValues); throw;
            }
            // The leave trace is written after the try block, so it runs only when no exception
            // was thrown.
            if (GeneralLedgerReconLogicTracer.ShouldTrace(traceMethod, traceLevel, null, null))
                GeneralLedgerReconLogicTracer.TraceLeave(traceMethod, traceLevel, stopWatch, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
        }

#if OTHER_VERSION // the copy built is GeneralLedgerReconLogic.DescriptionAndDataUpdates.cs; this one reads XmlDataGridMultiplePaste.RowId/Type
        public static async Task UpdateGLRCapturedValue(IRenveFenDbContext db, List<XmlDataGridMultiplePaste> cellValues, LockInfo lockInfo) =>
            await Task.Run(() =>
            {
                const string traceMethod = "UpdateGLRCapturedValue(IRenveFenDbContext, List`1, LockInfo)";
                var traceLevel = new[] { Tuple.Create("traceLevel", "1") };
                var traceNames = new[] { "db", "cellValues", "lockInfo" };
                var traceValues = new object[] { db, cellValues, lockInfo };
                long stopWatch = System.Diagnostics.Stopwatch.GetTimestamp();
                if (GeneralLedgerReconLogicTracer.ShouldTrace(traceMethod, traceLevel, traceNames, traceValues))
                    GeneralLedgerReconLogicTracer.TraceEnter(traceMethod, traceLevel, traceNames, traceValues);
                try
                {
                    // As with original values, only the first pasted cell counts and an unparsable
                    // RowId becomes id zero.
                    var item = cellValues.First();
                    long itemId;
                    Int64.TryParse(item.RowId, out itemId);
                    var oldItem = db.GLRItem.Single(x => x.GLRItemID == itemId);
                    var newItem = db.GLRItem.Single(x => x.GLRItemID == itemId);

                    var metas = db.ExcelMeta.ToList();
                    // "FT" writes the functional-currency captured amount and "T" the plain one;
                    // other types make no change.
                    if (item.Type == "FT")
                        UpdateGlrCapturedValuePassthrough(db, newItem, metas, true, item.Value.Nullable<decimal>().Default(), lockInfo);
                    else if (item.Type == "T")
                        UpdateGlrCapturedValuePassthrough(db, newItem, metas, false, item.Value.Nullable<decimal>().Default(), lockInfo);

                    if (GeneralLedgerReconLogicTracer.ShouldTrace(traceMethod, traceLevel, null, null))
                        GeneralLedgerReconLogicTracer.TraceLeave(traceMethod, traceLevel, stopWatch, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
                }
                catch (Exception ex)
                {
                    var exNames = new[] { "$exception" };
                    var exValues = new object[] { ex };
                    if (GeneralLedgerReconLogicTracer.ShouldTrace(traceMethod, traceLevel, exNames, exValues))
                        GeneralLedgerReconLogicTracer.TraceLeave(traceMethod, traceLevel, stopWatch, System.Diagnostics.Stopwatch.GetTimestamp(), exNames, exValues); throw;
                }
            });
#endif

        /// <summary>
        /// Sets a captured amount directly on the item, without LogChange, stamps the modifier and
        /// time, and saves.
        /// </summary>
        static void UpdateGlrCapturedValuePassthrough(IRenveFenDbContext db, GLRItem item, List<ExcelMeta> metas, bool isFunctionalCurrency, decimal amount, LockInfo lockInfo)
        {
            const string traceMethod = "UpdateGlrCapturedValuePassthrough(IRenveFenDbContext, GLRItem, List`1, Boolean, Decimal, LockInfo)";
            var traceLevel = new[] { Tuple.Create("traceLevel", "2") };
            var traceNames = new[] { "db", "item", "metas", "isFunctionalCurrency", "amount", "lockInfo" };
            var traceValues = new object[] { db, item, metas, isFunctionalCurrency, amount, lockInfo };
            long stopWatch = 0;
            if (GeneralLedgerReconLogicTracer.ShouldTrace(traceMethod, traceLevel, traceNames, traceValues))
            {
                GeneralLedgerReconLogicTracer.TraceEnter(traceMethod, traceLevel, traceNames, traceValues);
                stopWatch = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {
                if (isFunctionalCurrency)
                    item.FCCapturedAmount = amount;
                else
                    item.CapturedAmount = amount;
                item.ModifiedByUserID = lockInfo.UserID;
                item.DateModified = DateTime.Now;

                // delete the excelmeta
                if (!isFunctionalCurrency)
                {
                    var meta = metas.FilterByItemTypeSubtypeAndID("GLR", "T", item.GLRItemID);
                    if (meta != null)
                        db.ExcelMeta.Remove(meta);
                }
                db.SaveChanges();
            }
            catch (Exception ex)
            {
                var exNames = new[] { "$exception" };
                var exValues = new object[] { ex };
                if (GeneralLedgerReconLogicTracer.ShouldTrace(traceMethod, traceLevel, exNames, exValues))
                    GeneralLedgerReconLogicTracer.TraceLeave(traceMethod, traceLevel, stopWatch, System.Diagnostics.Stopwatch.GetTimestamp(), exNames, exValues); throw;
            }
            if (GeneralLedgerReconLogicTracer.ShouldTrace(traceMethod, traceLevel, null, null))
                GeneralLedgerReconLogicTracer.TraceLeave(traceMethod, traceLevel, stopWatch, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
        }


#if OTHER_VERSION // the copy built is GeneralLedgerReconLogic.QuickAccessAndAccountNumber.cs; this one reads GLRItem.GLRNumber and AccountingValidation
        /// <summary>
        /// Stores the pasted account number and returns the validation messages. The number is
        /// saved even when messages are returned, so callers must show the list rather than expect
        /// a rejected value.
        /// </summary>
        public static async Task<List<string>> UpdateGlrAccountNumber(IRenveFenDbContext db, List<XmlDataGridMultiplePaste> cellValues, LockInfo lockInfo) =>
            await Task.Run(() =>
            {
                const string traceMethod = "UpdateGlrAccountNumber(IRenveFenDbContext, List`1, LockInfo)";
                var traceLevel = new[] { Tuple.Create("traceLevel", "1") };
                var traceNames = new[] { "db", "cellValues", "lockInfo" };
                var traceValues = new object[] { db, cellValues, lockInfo };
                long stopWatch = System.Diagnostics.Stopwatch.GetTimestamp();
                if (GeneralLedgerReconLogicTracer.ShouldTrace(traceMethod, traceLevel, traceNames, traceValues))
                    GeneralLedgerReconLogicTracer.TraceEnter(traceMethod, traceLevel, traceNames, traceValues);
                try
                {
                    var results = new List<string>();
                    var item = cellValues.First();
                    long itemId;
                    Int64.TryParse(item.RowId, out itemId);
                    GLRItem oldItem = db.GLRItem.Single(x => x.GLRItemID == itemId);
                    GLRItem newItem = db.GLRItem.Single(x => x.GLRItemID == itemId);

                    if (item.Type == "GLR")
                    {
                        // AccountNumVeto decides validity; the message names the reserved leading
                        // digits that the check is about.
                        var valueIsValid = AccountingValidation.AccountNumVeto(item.Value);
                        if (!valueIsValid)
                            results.Add($"Account Number {item.Value} is not valid because the first two digits 80, 81, 85, 86, or 90 are reserved for Fixed Assets and Payroll information.");

                        // The digit read is the third from the end of the value. Example: for
                        // "12345" it is '3'. A non-digit gives null, and a value shorter than
                        // three characters makes the index throw.
                        var thirdChar = valueIsValid ? (char.IsDigit(item.Value[item.Value.Length - 3]) ? (int?)int.Parse(item.Value[item.Value.Length - 3].ToString()) : null) : null;
                        // The check runs only when IsLiability is set and the number passed the
                        // veto. A liability account must have 2 in that position and a
                        // non-liability account must not; for "11200" a liability passes and a
                        // non-liability gets the message.
                        if (newItem.IsLiability != null && valueIsValid && (((bool)(newItem.IsLiability) && thirdChar != 2) || (!(bool)(newItem.IsLiability) && thirdChar == 2)))
                            results.Add($"Account Number {item.Value} is not valid because the third digit is reserved for {(newItem.IsLiability == true ? "Non-Liability Accounts" : "Liability Accounts")}");

                        newItem.GLRNumber = item.Value;
                        db.GLRItem.AddOrUpdate(newItem);
                    }
                    db.SaveChanges();
                    var resultNames = new string[] { null };
                    var resultValues = new object[] { results };
                    if (GeneralLedgerReconLogicTracer.ShouldTrace(traceMethod, traceLevel, resultNames, resultValues))
                        GeneralLedgerReconLogicTracer.TraceLeave(traceMethod, traceLevel, stopWatch, System.Diagnostics.Stopwatch.GetTimestamp(), resultNames, resultValues); return results;
                }
                catch (Exception ex)
                {
                    var exNames = new[] { "$exception" };
                    var exValues = new object[] { ex };
                    if (GeneralLedgerReconLogicTracer.ShouldTrace(traceMethod, traceLevel, exNames, exValues))
                        GeneralLedgerReconLogicTracer.TraceLeave(traceMethod, traceLevel, stopWatch, System.Diagnostics.Stopwatch.GetTimestamp(), exNames, exValues); throw;
                }
            });
#endif

#if OTHER_VERSION // the copy built is GeneralLedgerReconLogic.DescriptionAndDataUpdates.cs; this one reads GLRItem.GLRDescription and AccountingValidation
        /// <summary>
        /// Stores the pasted description and returns any validation message; as with account
        /// numbers, the value is saved even when it fails AccountNameVeto.
        /// </summary>
        public static async Task<List<string>> UpdateGLRDescription(IRenveFenDbContext db, List<XmlDataGridMultiplePaste> cellValues, LockInfo lockInfo) =>
            await Task.Run(() =>
            {
                const string traceMethod = "UpdateGLRDescription(IRenveFenDbContext, List`1, LockInfo)";
                var traceLevel = new[] { Tuple.Create("traceLevel", "1") };
                var traceNames = new[] { "db", "cellValues", "lockInfo" };
                var traceValues = new object[] { db, cellValues, lockInfo };
                long stopWatch = System.Diagnostics.Stopwatch.GetTimestamp();
                if (GeneralLedgerReconLogicTracer.ShouldTrace(traceMethod, traceLevel, traceNames, traceValues))
                    GeneralLedgerReconLogicTracer.TraceEnter(traceMethod, traceLevel, traceNames, traceValues);
                try
                {
                    var results = new List<string>();
                    var item = cellValues.First();
                    long itemId;
                    Int64.TryParse(item.RowId, out itemId);
                    GLRItem oldItem = db.GLRItem.Single(x => x.GLRItemID == itemId);
                    GLRItem newItem = db.GLRItem.Single(x => x.GLRItemID == itemId);

                    if (item.Type == "GLR")
                    {
                        var valueIsValid = AccountingValidation.AccountNameVeto(item.Value);
                        if (!valueIsValid)
                            results.Add($"Account Description {item.Value} is not valid because the words BONUS, PAYROLL, SALARIES, WAGES are reserved for Payroll information.");

                        newItem.GLRDescription = item.Value;
                        db.GLRItem.AddOrUpdate(newItem);
                    }
                    db.SaveChanges();
                    var resultNames = new string[] { null };
                    var resultValues = new object[] { results };
                    if (GeneralLedgerReconLogicTracer.ShouldTrace(traceMethod, traceLevel, resultNames, resultValues))
                        GeneralLedgerReconLogicTracer.TraceLeave(traceMethod, traceLevel, stopWatch, System.Diagnostics.Stopwatch.GetTimestamp(), resultNames, resultValues); return results;
                }
                catch (Exception ex)
                {
                    var exNames = new[] { "$exception" };
                    var exValues = new object[] { ex };
                    if (GeneralLedgerReconLogicTracer.ShouldTrace(traceMethod, traceLevel, exNames, exValues))
                        GeneralLedgerReconLogicTracer.TraceLeave(traceMethod, traceLevel, stopWatch, System.Diagnostics.Stopwatch.GetTimestamp(), exNames, exValues); throw;
                }
            });
#endif

#if OTHER_VERSION // the copy built is GeneralLedgerReconLogic.AddJournalAndItem.cs
        /// <summary>
        /// Creates a journal on one account, using the same item for credit and debit with zero
        /// amounts. Single makes the call fail when the item id is unknown, before anything is
        /// added.
        /// </summary>
        public static async Task AddGLRJournal(IRenveFenDbContext db, int glrHeaderID, long glrItemID, LockInfo lockInfo) =>
            await Task.Run(() =>
            {
                const string traceMethod = "AddGLRJournal(IRenveFenDbContext, Int32, Int64, LockInfo)";
                var traceLevel = new[] { Tuple.Create("traceLevel", "1") };
                var traceNames = new[] { "db", "glrHeaderID", "glrItemID", "lockInfo" };
                var traceValues = new object[] { db, glrHeaderID, glrItemID, lockInfo };
                long stopWatch = System.Diagnostics.Stopwatch.GetTimestamp();
                if (GeneralLedgerReconLogicTracer.ShouldTrace(traceMethod, traceLevel, traceNames, traceValues))
                    GeneralLedgerReconLogicTracer.TraceEnter(traceMethod, traceLevel, traceNames, traceValues);
                try
                {
                    var account = db.GLRItem.Single(x => x.GLRItemID == glrItemID);
                    var journal = new GLRJournal();
                    journal.GLRHeaderID = glrHeaderID;
                    journal.CreditGLRItemID = glrItemID;
                    journal.DebitGLRItemID = glrItemID;
                    journal.AmountCaptured = (decimal)0;
                    journal.AmountOriginal = (decimal)0;
                    journal.CreatedByUserID = lockInfo.UserID;
                    DateTime time;
                    // Turning the current time into text and back drops the fractional seconds the
                    // format leaves out, so DateCreated is stored to the second under the current
                    // culture.
                    DateTime.TryParse(DateTime.Now.ToString(), out time);
                    journal.DateCreated = (DateTime)time;
                    db.GLRJournal.Add(journal);
                    db.SaveChanges();
                    if (GeneralLedgerReconLogicTracer.ShouldTrace(traceMethod, traceLevel, null, null))
                        GeneralLedgerReconLogicTracer.TraceLeave(traceMethod, traceLevel, stopWatch, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
                }
                catch (Exception ex)
                {
                    var exNames = new[] { "$exception" };
                    var exValues = new object[] { ex };
                    if (GeneralLedgerReconLogicTracer.ShouldTrace(traceMethod, traceLevel, exNames, exValues))
                        GeneralLedgerReconLogicTracer.TraceLeave(traceMethod, traceLevel, stopWatch, System.Diagnostics.Stopwatch.GetTimestamp(), exNames, exValues); throw;
                }
            });
#endif

#if OTHER_VERSION // the copy built is GeneralLedgerReconLogic.AddJournalAndItem.cs
        /// <summary>
        /// Creates a journal between two accounts with zero amounts. The item ids are not looked up
        /// here, so only the database constraints guard them.
        /// </summary>
        public static async Task AddGLRJournal2(IRenveFenDbContext db, int glrHeaderID, long creditGLRItemID, long debitGLRItemID, LockInfo lockInfo) =>
            await Task.Run(() =>
            {
                const string traceMethod = "AddGLRJournal2(IRenveFenDbContext, Int32, Int64, Int64, LockInfo)";
                var traceLevel = new[] { Tuple.Create("traceLevel", "1") };
                var traceNames = new[] { "db", "glrHeaderID", "creditGLRItemID", "debitGLRItemID", "lockInfo" };
                var traceValues = new object[] { db, glrHeaderID, creditGLRItemID, debitGLRItemID, lockInfo };
                long stopWatch = System.Diagnostics.Stopwatch.GetTimestamp();
                if (GeneralLedgerReconLogicTracer.ShouldTrace(traceMethod, traceLevel, traceNames, traceValues))
                    GeneralLedgerReconLogicTracer.TraceEnter(traceMethod, traceLevel, traceNames, traceValues);
                try
                {
                    var journal = new GLRJournal();
                    journal.GLRHeaderID = glrHeaderID;
                    journal.AmountCaptured = 0;
                    journal.AmountOriginal = 0;
                    journal.CreatedByUserID = lockInfo.UserID;
                    journal.CreditGLRItemID = creditGLRItemID;
                    journal.DebitGLRItemID = debitGLRItemID;
                    DateTime time;
                    DateTime.TryParse(DateTime.Now.ToString(), out time);
                    journal.DateCreated = (DateTime)time;

                    db.GLRJournal.Add(journal);
                    db.SaveChanges();
                    if (GeneralLedgerReconLogicTracer.ShouldTrace(traceMethod, traceLevel, null, null))
                        GeneralLedgerReconLogicTracer.TraceLeave(traceMethod, traceLevel, stopWatch, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
                }
                catch (Exception ex)
                {
                    var exNames = new[] { "$exception" };
                    var exValues = new object[] { ex };
                    if (GeneralLedgerReconLogicTracer.ShouldTrace(traceMethod, traceLevel, exNames, exValues))
                        GeneralLedgerReconLogicTracer.TraceLeave(traceMethod, traceLevel, stopWatch, System.Diagnostics.Stopwatch.GetTimestamp(), exNames, exValues); throw;
                }
            });
#endif

#if OTHER_VERSION // the copy built is GeneralLedgerReconLogic.GetXmlAndDelete.cs; this one needs PreModifiedFieldsBaseObject, which exists nowhere
        public static async Task DeleteGLRJournal(IRenveFenDbContext db, long glrJournalID, LockInfo lockInfo) =>
            await Task.Run(() =>
            {
                const string traceMethod = "DeleteGLRJournal(IRenveFenDbContext, Int64, LockInfo)";
                var traceLevel = new[] { Tuple.Create("traceLevel", "1") };
                var traceNames = new[] { "db", "glrJournalID", "lockInfo" };
                var traceValues = new object[] { db, glrJournalID, lockInfo };
                long stopWatch = System.Diagnostics.Stopwatch.GetTimestamp();
                if (GeneralLedgerReconLogicTracer.ShouldTrace(traceMethod, traceLevel, traceNames, traceValues))
                    GeneralLedgerReconLogicTracer.TraceEnter(traceMethod, traceLevel, traceNames, traceValues);
                try
                {
                    // The modified fields are stamped on the journal right before it is removed,
                    // within the same save.
                    var journal = db.GLRJournal.Single(x => x.GLRJournalID == glrJournalID);
                    PreModifiedFieldsBaseObject(journal, lockInfo.UserID);
                    db.GLRJournal.Remove(journal);
                    db.SaveChanges();
                    if (GeneralLedgerReconLogicTracer.ShouldTrace(traceMethod, traceLevel, null, null))
                        GeneralLedgerReconLogicTracer.TraceLeave(traceMethod, traceLevel, stopWatch, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
                }
                catch (Exception ex)
                {
                    var exNames = new[] { "$exception" };
                    var exValues = new object[] { ex };
                    if (GeneralLedgerReconLogicTracer.ShouldTrace(traceMethod, traceLevel, exNames, exValues))
                        GeneralLedgerReconLogicTracer.TraceLeave(traceMethod, traceLevel, stopWatch, System.Diagnostics.Stopwatch.GetTimestamp(), exNames, exValues); throw;
                }
            });
#endif

#if OTHER_VERSION // the copy built is GeneralLedgerReconLogic.DescriptionAndDataUpdates.cs; this one reads GLRItem.ExtraData
        public static async Task UpdateGLRItemAdditionalData(IRenveFenDbContext db, long itemId, string newData) =>
            await Task.Run(() =>
            {
                const string traceMethod = "UpdateGLRItemAdditionalData(IRenveFenDbContext, Int64, String)";
                var traceLevel = new[] { Tuple.Create("traceLevel", "1") };
                var traceNames = new[] { "db", "itemId", "newData" };
                var traceValues = new object[] { db, itemId, newData };
                long stopWatch = System.Diagnostics.Stopwatch.GetTimestamp();
                if (GeneralLedgerReconLogicTracer.ShouldTrace(traceMethod, traceLevel, traceNames, traceValues))
                    GeneralLedgerReconLogicTracer.TraceEnter(traceMethod, traceLevel, traceNames, traceValues);
                try
                {
                    // ExtraData holds the deferred tag that SetSplitDeferredTaxMappings reads, so
                    // writing it here changes how that method treats the item.
                    var item = db.GLRItem.Single(x => x.GLRItemID == itemId);
                    item.ExtraData = newData;

                    db.SaveChanges();
                    if (GeneralLedgerReconLogicTracer.ShouldTrace(traceMethod, traceLevel, null, null))
                        GeneralLedgerReconLogicTracer.TraceLeave(traceMethod, traceLevel, stopWatch, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
                }
                catch (Exception ex)
                {
                    var exNames = new[] { "$exception" };
                    var exValues = new object[] { ex };
                    if (GeneralLedgerReconLogicTracer.ShouldTrace(traceMethod, traceLevel, exNames, exValues))
                        GeneralLedgerReconLogicTracer.TraceLeave(traceMethod, traceLevel, stopWatch, System.Diagnostics.Stopwatch.GetTimestamp(), exNames, exValues); throw;
                }
            });
#endif

#if OTHER_VERSION // the copy built is GeneralLedgerReconLogic.DescriptionAndDataUpdates.cs; this one reads GLRJournal.DebitExtraData/CreditExtraData
        public static async Task UpdateGLRJournalAdditionalData(IRenveFenDbContext db, long journalId, string newData, bool credit) =>
            await Task.Run(() =>
            {
                const string traceMethod = "UpdateGLRJournalAdditionalData(IRenveFenDbContext, Int64, String, Boolean)";
                var traceLevel = new[] { Tuple.Create("traceLevel", "1") };
                var traceNames = new[] { "db", "journalId", "newData", "credit" };
                var traceValues = new object[] { db, journalId, newData, credit };
                long stopWatch = System.Diagnostics.Stopwatch.GetTimestamp();
                if (GeneralLedgerReconLogicTracer.ShouldTrace(traceMethod, traceLevel, traceNames, traceValues))
                    GeneralLedgerReconLogicTracer.TraceEnter(traceMethod, traceLevel, traceNames, traceValues);
                try
                {
                    var journal = db.GLRJournal.Single(x => x.GLRJournalID == journalId);
                    // The credit flag chooses which side of the journal gets the extra data; the
                    // other side stays as it was.
                    if (credit)
                        journal.CreditExtraData = newData;
                    else
                        journal.DebitExtraData = newData;

                    db.SaveChanges();
                    if (GeneralLedgerReconLogicTracer.ShouldTrace(traceMethod, traceLevel, null, null))
                        GeneralLedgerReconLogicTracer.TraceLeave(traceMethod, traceLevel, stopWatch, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
                }
                catch (Exception ex)
                {
                    var exNames = new[] { "$exception" };
                    var exValues = new object[] { ex };
                    if (GeneralLedgerReconLogicTracer.ShouldTrace(traceMethod, traceLevel, exNames, exValues))
                        GeneralLedgerReconLogicTracer.TraceLeave(traceMethod, traceLevel, stopWatch, System.Diagnostics.Stopwatch.GetTimestamp(), exNames, exValues); throw;
                }
            });
#endif

#if OTHER_VERSION // the copy built is GeneralLedgerReconLogic.JournalValueUpdates.cs; this one is written for another XmlDataGridMultiplePaste (RowId/Type/Value)
        public static async Task UpdateGLRJournalValue(IRenveFenDbContext db, List<XmlDataGridMultiplePaste> cellValues, LockInfo lockInfo) =>
            await Task.Run(() =>
            {
                const string traceMethod = "UpdateGLRJournalValue(IRenveFenDbContext, List`1, LockInfo)";
                var traceLevel = new[] { Tuple.Create("traceLevel", "1") };
                var traceNames = new[] { "db", "cellValues", "lockInfo" };
                var traceValues = new object[] { db, cellValues, lockInfo };
                long stopWatch = System.Diagnostics.Stopwatch.GetTimestamp();
                if (GeneralLedgerReconLogicTracer.ShouldTrace(traceMethod, traceLevel, traceNames, traceValues))
                    GeneralLedgerReconLogicTracer.TraceEnter(traceMethod, traceLevel, traceNames, traceValues);
                try
                {
                    var item = cellValues.First();
                    // The journal is found by comparing its id as text with RowId, so the RowId
                    // must match that text form exactly.
                    var journal = db.GLRJournal.Single(x => x.GLRJournalID.ToString() == item.RowId);

                    // "CA" sets the captured amount and "OA" the original one; other types make no
                    // change, and a value that does not parse is stored as the decimal default.
                    if (item.Type == "CA")
                        journal.AmountCaptured = item.Value.Nullable<decimal>().Default();
                    else if (item.Type == "OA")
                        journal.AmountOriginal = item.Value.Nullable<decimal>().Default();

                    db.SaveChanges();
                    if (GeneralLedgerReconLogicTracer.ShouldTrace(traceMethod, traceLevel, null, null))
                        GeneralLedgerReconLogicTracer.TraceLeave(traceMethod, traceLevel, stopWatch, System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
                }
                catch (Exception ex)
                {
                    var exNames = new[] { "$exception" };
                    var exValues = new object[] { ex };
                    if (GeneralLedgerReconLogicTracer.ShouldTrace(traceMethod, traceLevel, exNames, exValues))
                        GeneralLedgerReconLogicTracer.TraceLeave(traceMethod, traceLevel, stopWatch, System.Diagnostics.Stopwatch.GetTimestamp(), exNames, exValues); throw;
                }
            });
#endif
    }
}
