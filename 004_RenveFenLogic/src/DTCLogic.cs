using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic;
using RenveFen.Tracer;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;

namespace RenveFen.Logic
{
    public static partial class DTCLogic
    {
        internal static bool IsCalculationEditable(
            IRenveFenDbContext db,
            int calcHeaderID,
            string[] roles
        ) {
            // Returns true only for the first matching role and state pair below; any other
            // combination, including a role the calculation state does not match, falls through to
            // false.
            using (TraceBlock.Enter("IsCalculationEditable(IRenveFenDbContext, Int32, String[])", new[] { Tuple.Create("traceLevel", "2") }, "db", "calcHeaderID", "roles", db, calcHeaderID, roles))
            {
                try
                {
                    // All states are loaded once so each branch can look up a state ID by name
                    // without another query.
                    var calculationStates = DatabaseSelector.SelectAllCalculationStates(db);

                    // Company is included because the Reviewer and Approver branches read its
                    // per-company edit flags. Single throws if the calculation header does not
                    // exist, so an unknown ID is an error, not "not editable".
                    var calcHeader = db.CalcHeader.Include(x => x.Company).Single(
                        ch => ch.Id == calcHeaderID
                    );

                    // Either preparer role may edit only while the calculation is New or Needs
                    // Adjustments.
                    if (
                        (roles.Contains("Preparer") || roles.Contains("Preparer (Capture Only)"))
                        && (calcHeader.CalculationStateId == calculationStates.FilterByName("New").CalculationStateID
                            || calcHeader.CalculationStateId == calculationStates.FilterByName("Needs Adjustments").CalculationStateID)
                    ) {
                        return true;
                    }
                    else if (
                        roles.Contains("Reviewer")
                        && calcHeader.Company.ReviewerCalculationEditable
                        && calcHeader.CalculationStateId == calculationStates.FilterByName("Review Requested").CalculationStateID
                    ) {
                        return true;
                    }
                    else if (
                        roles.Contains("Approver")
                        && calcHeader.Company.ApproverCalculationEditable
                        && calcHeader.CalculationStateId == calculationStates.FilterByName("Approval Requested").CalculationStateID
                    ) {
                        return true;
                    }

                    return false;
                }
                catch (Exception __exception__)
                {
                    using (TraceBlock.Exception("$exception", __exception__))
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Temporary difference is the tax base minus the carrying amount. For example, tb 1000 and
        /// ca 800 give 200, and tb 800 and ca 1000 give -200; the sign is kept.
        /// </summary>
        public static decimal GetTD(decimal ca, decimal tb)
        {
            using (TraceBlock.Enter("GetTD(Decimal, Decimal)", new[] { Tuple.Create("traceLevel", "1") }, "ca", "tb", ca, tb))
            {
                try
                {
                    return tb - ca;
                }
                catch (Exception __exception__)
                {
                    using (TraceBlock.Exception("$exception", __exception__))
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Deferred tax from the raw balances, computed as the temporary difference times a
        /// percentage rate.
        /// </summary>
        public static decimal GetDT(decimal ca, decimal tb, decimal rate)
        {
            using (TraceBlock.Enter("GetDT(Decimal, Decimal, Decimal)", new[] { Tuple.Create("traceLevel", "1") }, "ca", "tb", "rate", ca, tb, rate))
            {
                try
                {
                    return GetDT(GetTD(ca, tb), rate);
                }
                catch (Exception __exception__)
                {
                    using (TraceBlock.Exception("$exception", __exception__))
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// The rate is a percentage, not a fraction. For example, td 200 at rate 25 gives 200 * 25
        /// / 100 = 50. A negative td gives a negative result.
        /// </summary>
        public static decimal GetDT(decimal td, decimal rate)
        {
            using (TraceBlock.Enter("GetDT(Decimal, Decimal)", new[] { Tuple.Create("traceLevel", "1") }, "td", "rate", td, rate))
            {
                try
                {
                    return td * rate / 100;
                }
                catch (Exception __exception__)
                {
                    using (TraceBlock.Exception("$exception", __exception__))
                    {
                        throw;
                    }
                }
            }
        }

        public static async Task<bool> IsMismatch(
            IRenveFenDbContext db,
            int calcHeaderID
        ) {
            using (await TraceBlock.EnterAsync("IsMismatch(IRenveFenDbContext, Int32)", new[] { Tuple.Create("traceLevel", "1") }, "db", "calcHeaderID", db, calcHeaderID))
            {
                try
                {
                    // Single throws if the header is missing, so a missing header is reported as
                    // an error rather than as not mismatched.
                    var calcHeader = db.CalcHeader.Single(
                        c => c.Id == calcHeaderID
                    );

                    // The result is true only when the header is currently in the Mismatch state.
                    return calcHeader.CalculationStateId == DatabaseSelector.SelectAllCalculationStates(db).FilterByName("Mismatch").CalculationStateID;
                }
                catch (Exception __exception__)
                {
                    using (TraceBlock.Exception("$exception", __exception__))
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Checks that every current-tax item fetched for DTC mapping has at least one deferred-tax
        /// mapping.
        /// </summary>
        public static bool AllMapped(IRenveFenDbContext db, int calcHeaderID, bool consolidation)
        {
            using (TraceBlock.Enter("AllMapped(IRenveFenDbContext, Int32, Boolean)", new[] { Tuple.Create("traceLevel", "1") }, "db", "calcHeaderID", "consolidation", db, calcHeaderID, consolidation))
            {
                try
                {
                    var ctcItems = FetchHelper.SelectCTCItemsForDTCMappingByCalcHeader(db, calcHeaderID);

                    // With nothing to map, the calculation counts as fully mapped.
                    if (0 == ctcItems.Count)
                    {
                        return true;
                    }

                    var mappedItems = DatabaseSelector.SelectDTCMappings(db, calcHeaderID);

                    // If there are items but no mappings, some item must be unmapped.
                    if (0 == mappedItems.Count)
                    {
                        return false;
                    }

                    // Each mapping removes at most one matching item, so duplicate current-tax
                    // items with the same ID each need their own mapping. Extra mappings for the
                    // same item, or mappings with no matching item, have no effect.
                    foreach (var mappedItem in mappedItems)
                    {
                        foreach (var ctcItem in ctcItems)
                        {
                            if (ctcItem.CTCItemID == mappedItem.CTCItemID)
                            {
                                // The list is changed while it is being enumerated. The break
                                // below leaves the inner loop at once, so that enumerator is never
                                // advanced after the change; the outer loop starts a new one.
                                ctcItems.Remove(ctcItem);

                                break;
                            }
                        }
                    }

                    // Any item left over had no mapping.
                    if (0 < ctcItems.Count)
                    {
                        return false;
                    }

                    return true;
                }
                catch (Exception __exception__)
                {
                    using (TraceBlock.Exception("$exception", __exception__))
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Sums the current-tax values of all items mapped to the given deferred-tax item.
        /// </summary>
        public static decimal GetMappedTotal(
            long p_DTCItemID,
            IEnumerable<DTCMapping> mappedItems,
            IEnumerable<CTCItem> ctItems,
            bool specialIncome
        ) {
            using (TraceBlock.Enter("GetMappedTotal(Int64, IEnumerable`1, IEnumerable`1, Boolean)", new[] { Tuple.Create("traceLevel", "1") }, "p_DTCItemID", "mappedItems", "ctItems", "specialIncome", p_DTCItemID, mappedItems, ctItems, specialIncome))
            {
                try
                {
                    var value = 0m;

                    foreach(var mapped in mappedItems.FilterByDTCItem(p_DTCItemID)){
                        var ctcItem = ctItems.FilterItem(mapped.CTCItemID);

                        // Items without a CalculationItemID always add their own value, whatever
                        // specialIncome is.
                        if (ctcItem.CalculationItemID == null)
                        {
                            value += ctcItem.CalculationValue;
                        }
                        else if (specialIncome)
                        {
                            value += ctItems.FilterItemLevelTotal(
                                ctcItem.CalculationGroupID,
                                ctcItem.CalculationItemID
                            );
                        }
                        else
                        {
                            value += ctcItem.CalculationValue;
                        }
                    }

                    return value;
                }
                catch (Exception __exception__)
                {
                    using (TraceBlock.Exception("$exception", __exception__))
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Same rules as GetMappedTotal, but using the foreign-currency values and level totals.
        /// </summary>
        private static decimal GetFCMappedTotal(
            long p_DTCItemID,
            IEnumerable<DTCMapping> mappedItems,
            IEnumerable<CTCItem> ctItems,
            bool specialIncome
        )
        {
            using (TraceBlock.Enter("GetFCMappedTotal(Int64, IEnumerable`1, IEnumerable`1, Boolean)", new[] { Tuple.Create("traceLevel", "2") }, "p_DTCItemID", "mappedItems", "ctItems", "specialIncome", p_DTCItemID, mappedItems, ctItems, specialIncome))
            {
                try
                {
                    var value = 0m;

                    foreach (var mapped in mappedItems.FilterByDTCItem(p_DTCItemID))
                    {
                        var ctcItem = ctItems.FilterItem(mapped.CTCItemID);

                        if (ctcItem.CalculationItemID == null)
                        {
                            value += ctcItem.FCCalculationValue;
                        }
                        else if (specialIncome)
                        {
                            value += ctItems.FilterItemLevelFCTotal(
                                ctcItem.CalculationGroupID,
                                ctcItem.CalculationItemID
                            );
                        }
                        else
                        {
                            value += ctcItem.FCCalculationValue;
                        }
                    }

                    return value;
                }
                catch (Exception __exception__)
                {
                    using (TraceBlock.Exception("$exception", __exception__))
                    {
                        throw;
                    }
                }
            }
        }

#if OTHER_VERSION // AddMapping: the copy built is DTCLogic.AddItemsAndMapping.cs; this one is written for another model (ViewModel, TaxGenericLogic, WorkflowHelper are declared nowhere)
        public static async Task AddMapping(
            IRenveFenDbContext db,
            int taxPeriodID,
            string itemType,
            long itemID,
            int row,
            LockInfo lockInfo
        ) {
            using (await TraceBlock.EnterAsync("AddMapping(IRenveFenDbContext, Int32, String, Int64, Int32, LockInfo)", new[] { Tuple.Create("traceLevel", "1") }, "db", "taxPeriodID", "itemType", "itemID", "row", "lockInfo", db, taxPeriodID, itemType, itemID, row, lockInfo))
            {
                try
                {
                    // Editing the total row of the CaTb grid remaps every mapping of the tax
                    // period in totals mode, not a single item.
                    if ("CaTb" == itemType && ViewModel.Constants.TOTAL_ROW_NUMBER == row)
                    {
                        await TaxGenericLogic.AddMapping(
                            db: db,
                            mappings: await DatabaseSelector.SelectMappingsAsync(
                                db: db, 
                                taxPeriodID: taxPeriodID
                            ),
                            totalsMode: true
                        );
                    }
                    else
                    {
                        // Any other row builds one mapping against the company class mapping of
                        // the period's calculation header. The header is found from the tax
                        // period, and SelectCompanyClassMappingIDWithInit is used to get the
                        // mapping ID.
                        await TaxGenericLogic.AddMapping(
                            db: db, 
                            mapping: await TaxGenericLogic.ConstructMapping(
                                db: db,
                                taxPeriodID: taxPeriodID,
                                ccMappingID: DatabaseSelector.SelectCompanyClassMappingIDWithInit(
                                    db: db,
                                    calcHeaderId: WorkflowHelper.SelectCalcHeaderID(
                                        db: db,
                                        taxPeriodID: taxPeriodID
                                    )
                                ),
                                itemType: itemType,
                                itemID: itemID,
                                row: row
                            )
                        );
                    }
                }
                catch (Exception __exception__)
                {
                    using (TraceBlock.Exception("$exception", __exception__))
                    {
                        throw;
                    }
                }
            }
        }

#endif

        internal static bool UpdateMappedItemValuePassthrough(
            IRenveFenDbContext db,
            CalcHeader header,
            DTCItem dtItem,
            List<ExcelMeta> metas,
            CalculationGroup calcGroup,
            int taxJournalHeaderID,
            int decimalPlaces,
            bool newJournallingMethod,
            string itemType,
            decimal value,
            LockInfo lockInfo
        )
        {
            using (TraceBlock.Enter("UpdateMappedItemValuePassthrough(IRenveFenDbContext, CalcHeader, DTCItem, List`1, CalculationGroup, Int32, Int32, Boolean, String, Decimal, LockInfo)", new[] { Tuple.Create("traceLevel", "2") }, "db", "header", "dtItem", "metas", "calcGroup", "taxJournalHeaderID", "decimalPlaces", "newJournallingMethod", "itemType", "value", "lockInfo", db, header, dtItem, metas, calcGroup, taxJournalHeaderID, decimalPlaces, newJournallingMethod, itemType, value, lockInfo))
            {
                try
                {
                    // Items with CreatedByUserID of 0 are not passed through, and false tells the
                    // caller nothing was updated.
                    if (dtItem.CreatedByUserID != 0)
                    {
                        // Only the second part of the decoded tag picks the branch below.
                        var tag = SelectHelper.DecodeTag(itemType).Item2;
                        // Deferred tax is taken from the stored closing values, before the new
                        // value is applied.
                        var dt = GetDT(dtItem.ClosingCA, dtItem.ClosingTB, dtItem.ClosingRate);
                        var sourceValue = "Deferred tax - standing journal";
                        var assetAccounts = "Deferred tax balance sheet";

                        var liabilityAccounts = dtItem.DefaultJournal;

                        // An item with no default journal posts to the income statement account.
                        if (string.IsNullOrEmpty(liabilityAccounts))
                        {
                            liabilityAccounts = "Deferred tax income statement";
                        }

                        switch (tag)
                        {
                            // A closing CA edit passes the new value as CA and keeps the stored
                            // TB.
                            case "CCA":
                                UpdateItemPassthrough(
                                    db,
                                    header.CompanyId,
                                    header.TaxPeriodId,
                                    dtItem,
                                    metas,
                                    false,
                                    dt,
                                    value,
                                    dtItem.ClosingTB,
                                    sourceValue,
                                    assetAccounts,
                                    liabilityAccounts,
                                    calcGroup,
                                    taxJournalHeaderID,
                                    decimalPlaces,
                                    newJournallingMethod,
                                    lockInfo
                                );

                                break;
                            // A closing TB edit keeps the stored CA and passes the new value as
                            // TB.
                            case "CTB":
                                UpdateItemPassthrough(
                                    db,
                                    header.CompanyId,
                                    header.TaxPeriodId,
                                    dtItem,
                                    metas,
                                    false,
                                    dt,
                                    dtItem.ClosingCA,
                                    value,
                                    sourceValue,
                                    assetAccounts,
                                    liabilityAccounts,
                                    calcGroup,
                                    taxJournalHeaderID,
                                    decimalPlaces,
                                    newJournallingMethod,
                                    lockInfo
                                );

                                break;
                            // The foreign-currency CA edit passes only the value. Deferred tax and
                            // TB are zero and the source and account names are empty, with the
                            // flag set to true.
                            case "FCCCA":
                                UpdateItemPassthrough(
                                    db,
                                    header.CompanyId,
                                    header.TaxPeriodId,
                                    dtItem,
                                    metas,
                                    true,
                                    0,
                                    value,
                                    0,
                                    string.Empty,
                                    string.Empty,
                                    string.Empty,
                                    calcGroup,
                                    taxJournalHeaderID,
                                    decimalPlaces,
                                    newJournallingMethod,
                                    lockInfo
                                );

                                break;
                        }

                        // Any other tag updates nothing but still returns true.
                        return true;
                    }

                    return false;
                }
                catch (Exception __exception__)
                {
                    using (TraceBlock.Exception("$exception", __exception__))
                    {
                        throw;
                    }
                }
            }
        }

#if OTHER_VERSION // IsAccepted and CanEditItem: the copies built are DTCLogic.GetChangeXml.cs, DTCLogic.AddOBItems.cs; these are written for another model (db.Workflow/MappedItem, XmlSchemaDataTypes are declared nowhere)
        public static async Task<bool> IsAccepted(
            IRenveFenDbContext db,
            int taxPeriodId
        ) {
            using (await TraceBlock.EnterAsync("IsAccepted(IRenveFenDbContext, Int32)", new[] { Tuple.Create("traceLevel", "1") }, "db", "taxPeriodId", db, taxPeriodId))
            {
                try
                {
                    // Single throws unless exactly one workflow exists for the period. The state
                    // is lower-cased before it is compared, so its casing in the database does not
                    // matter.
                    return db.Workflow.Single(
                        w => w.TaxPeriodId == taxPeriodId
                    ).LockAndViewState.ToLower() == XmlSchemaDataTypes.Constant.ACCEPTED;
                }
                catch (Exception __exception__)
                {
                    using (TraceBlock.Exception("$exception", __exception__))
                    {
                        throw;
                    }
                }
            }
        }

        internal static async Task<bool> CanEditItem(
            IRenveFenDbContext db,
            long currentItemID
        ) {
            using (await TraceBlock.EnterAsync("CanEditItem(IRenveFenDbContext, Int64)", new[] { Tuple.Create("traceLevel", "1") }, "db", "currentItemID", db, currentItemID))
            {
                try
                {
                    // An ID with no mapped item imposes no restriction, so it can be edited.
                    var currentItem = await db.MappedItem.FindAsync(currentItemID);

                    if (null == currentItem) { return true; }

                    var ctItem = db.CTCItem.Single(c => c.CTCItemID == currentItem.CTCItemId);

                    var dtItem = db.DTCItem.Single(d => d.DTCItemID == currentItem.DTCItemID);

                    // The header is reached through the group, then the company calculation, then
                    // the header chain of the current-tax item; each Single throws if a link is
                    // missing.
                    var calcHeader = db.CalcHeader.Single(
                        ch => ch.Id == db.CompanyCalc.Single(
                            c => c.Id == db.CalculationGroup.Single(
                                g => g.CalculationGroupID == ctItem.CalculationGroupID
                            ).CalculationID
                        ).CalcHeaderId
                    );

                    // Both tables are loaded in full and filtered in memory, because ToList runs
                    // before the where clause.
                    var mappedItems = (from i in db.MappedItem.AsNoTracking().ToList() where i.TaxPeriodID == calcHeader.TaxPeriodId && i.DTCItemID == dtItem.DTCItemID select i).ToList();

                    var ctItems = (from i in db.CTCItem.AsNoTracking().ToList() where i.TaxPeriodID == calcHeader.TaxPeriodId select i).ToList();

                    foreach (var mappedItem in mappedItems)
                    {
                        if (mappedItem.CTCItemID != currentItemID) { return false; }
                    }

                    // Both totals use specialIncome false, so every mapped item adds its own
                    // value.
                    decimal ca = DTCLogic.GetMappedTotal(dtItem.DTCItemID, mappedItems, ctItems, false);

                    var fc = DTCLogic.GetFCMappedTotal(dtItem.DTCItemID, mappedItems, ctItems, false);

                    // Math.Ceiling makes only totals in (-1, 0] count as zero. For example, 0.3
                    // rounds up to 1 and is not zero, while -0.7 rounds up to 0.
                    if (0 == Math.Ceiling(ca) && 0 == Math.Ceiling(fc)) { return true; }

                    foreach (var mappedItem in mappedItems)
                    {
                        if (
                            mappedItem.CTCItemID != currentItemID
                            && 0 == ctItems.Single(c => c.CTCItemID == mappedItem.CTCItemID).FCCalculationValue
                        ) { return false; }
                    }

                    // The difference between the total and the part of it scaled to this item's
                    // share of the foreign-currency total. For example, ca 1000, fc 500 and an
                    // item FC of 250 give |1000 - 2 * 250| = 500. With a zero foreign-currency
                    // total no part can be scaled, so the whole total is the difference.
                    decimal result = 0 == fc
                        ? Math.Ceiling(Math.Abs(ca))
                        : Math.Ceiling(Math.Abs(ca - ca / fc * ctItem.FCCalculationValue));

                    // A result of zero or less, or a zero from FitsInLongDecimal, allows the edit.
                    return 0 >= result || result.FitsInLongDecimal() == 0;
                }
                catch (Exception __exception__)
                {
                    using (TraceBlock.Exception("$exception", __exception__))
                    {
                        throw;
                    }
                }
            }
        }
#endif
    }
}
