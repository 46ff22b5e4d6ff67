using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model
{
    public static partial class FetchHelper
    {
        public static List<CTCItem> FetchCTDISBSItemsToMap(this IRenveFenDbContext db, int taxPeriodId)
        {
            var taxPeriodId2 = taxPeriodId;

            // Items are returned untracked, so edits to them are not saved unless they are
            // attached again. Only items that have a calculation item and no company income
            // category are kept. No ordering is applied.
            return db.CTCItem.AsNoTracking()
                .Join(db.CalcHeader.AsNoTracking(),
                    c => c.CalcHeaderID,
                    h => h.Id,
                    (c, h) => new { c, h })

                .Join(db.CalculationGroup.AsNoTracking(),
                    t => t.c.CalculationGroupID,
                    g => g.CalculationGroupID,
                    (t, g) => new { t.c, t.h, g })

                .Where(t => t.h.TaxPeriodId == taxPeriodId2
                    && t.g.GroupCode == "CTC_B"
                    && t.c.CalculationItemID != null
                    && t.c.CompanyIncomeCategoryID == null)

                .Select(t => t.c)
                .Distinct()
                .ToList();
        }

        /// <summary>
        /// The calculation's item-level DTC items (those with a calculation item), the rows the DTC
        /// mapping screen offers for mapping. Returned untracked; the caller orders them.
        /// </summary>
        public static List<DTCItem> FetchDTItemsToMap(this IRenveFenDbContext db, int calcHeaderId)
        {
            return db.DTCItem.AsNoTracking()
                .Where(d => d.CalcHeaderID == calcHeaderId && d.CalculationItemID != null)
                .ToList();
        }

        /// <summary>
        /// The item-level DTC items (those with a calculation item) of the tax period's calculation, the rows offered for
        /// mapping to DDT lines. Returned untracked.
        /// </summary>
        public static List<DTCItem> FetchDTDDTItemsToMap(this IRenveFenDbContext db, int taxPeriodID)
        {
            return db.DTCItem.AsNoTracking()
                .Where(d => d.CalcHeader.TaxPeriodId == taxPeriodID && d.CalculationItemID != null)
                .ToList();
        }

        /// <summary>
        /// The tax return year's item-level TRDTC items (those with a calculation item), offered for
        /// mapping like FetchDTItemsToMap. Returned untracked.
        /// </summary>
        public static List<TRDTCItem> FetchTRDTItemsToMap(this IRenveFenDbContext db, int trYearId)
        {
            return db.TRDTCItem.AsNoTracking()
                .Where(d => d.TRYearID == trYearId && d.CalculationItemID != null)
                .ToList();
        }

        /// <summary>
        /// Items come back tracked by the context, unlike the current-tax query.
        /// </summary>
        public static List<DDTItem> FetchDDTItemsToMap(this IRenveFenDbContext db, int ddtViewId)
        {
            var ddtViewId2 = ddtViewId;

            return db.DDTItem
                .Join(db.CalculationGroup,
                    d => d.CalculationGroupID,
                    g => g.CalculationGroupID,
                    (d, g) => new { d, g })

                .Join(db.CalculationItem,
                    t => t.d.CalculationItemID,
                    i => i.CalculationItemID,
                    (t, i) => new { t.d, t.g, i })

                .Where(t =>
                    t.d.DDTViewID == ddtViewId2 &&
                    (t.g.GroupCode == "DDT_B" || t.g.GroupCode == "DDT_C")
                )

                .Select(t => t.d)
                .Distinct()
                .OrderBy(d => d.CalculationItem.Sequence)
                .ToList();
        }

        /// <summary>
        /// This runs in memory over navigation properties. DISBSItem, CalculationGroup and
        /// CalculationItem must be loaded, or lazy loading must be able to reach the database. A
        /// null CalculationGroup or CalculationItem throws.
        /// </summary>
        public static List<DISBSItem> FilterDISBSItemsToMap(this DISBSView view)
        {
            return
                view.DISBSItem
                    .Where(x => x.CalculationGroup.GroupCode == "DISBS_F")
                    .OrderBy(x => x.CalculationItem.Sequence)
                    .ToList();
        }

#if OTHER_VERSION // other version of SelectDISBSGLRItemsToMap (its body is written for the other entity set); the copy built is the one in FetchHelper.DISBSGLRItemsToMap.cs
        /// <summary>
        /// When splitDeferredTaxMappings is false, every DDT_B/DDT_C item for the header is
        /// returned. When it is true, items whose calculation item is the IDT_CTDT_DEFREV
        /// deferred-revenue item are left out. An empty ID list then excludes nothing.
        /// </summary>
        public static async Task<Tuple<List<DISBSItem>, List<DDTItem>>> SelectDISBSGLRItemsToMap(
            this IRenveFenDbContext db,
            int calcHeaderID,
            bool splitDeferredTaxMappings)
        {
            // 1) Load the deferred-tax mapping IDs
            var deferredMappingIds =
                splitDeferredTaxMappings
                    ? (
                        await db.CalculationItem
                            .Join(db.CalculationGroup,
                                ci => ci.CalculationGroupID,
                                cg => cg.CalculationGroupID,
                                (ci, cg) => new { ci, cg })
                            .Where(x => x.cg.GroupCode == "DDT_B"
                                && x.ci.CalculationItemCode.Contains("DEFREV")
                                && x.ci.CalculationName.Contains("Current and Deferred Income Tax")
                                && x.ci.CalculationItemCode == "IDT_CTDT_DEFREV"
                            )
                            .Select(x => x.ci.CalculationItemID)
                            .ToListAsync().ConfigureAwait(false)
                    )
                    : new List<long>();

            // 2) Project DDTItem once from a DDT calc header
            var rawDDT =
                db.DDTHeader
                    .Where(h => h.CalcHeaderID == calcHeaderID)
                    .SelectMany(h => h.DDTView.DDTItem.Select(d => new { x = d, h }))
                    .Join(db.CalculationGroup,
                        x => x.x.CalculationGroupID,
                        g => g.CalculationGroupID,
                        (x, g) => new { x.x, x.h, g })
                    .Where(t => t.g.GroupCode == "DDT_B" || t.g.GroupCode == "DDT_C")
                    .Join(db.CalculationItem,
                        t => t.x.CalculationItemID,
                        i => i.CalculationItemID,
                        (t, i) => new
                        {
                            t.x,          // DDTItem
                            t.g,          // group
                            ci = i,       // calculation item
                            t.h,          // header
                            i.Sequence    // sequence
                        })
                    .OrderBy(t => t.Sequence)
                    .Distinct()
                ;

            // 3) Apply deferred/non-deferred split
            var filteredDDT = splitDeferredTaxMappings
                ? rawDDT.Where(t => !deferredMappingIds.Contains(t.ci.CalculationItemID))
                : rawDDT; // no filter if not splitting

            // The list of IDs becomes a SQL IN clause.
            var ddtItems = await
                filteredDDT
                    .Select(t => t.x)
                    .Distinct()
                    .OrderBy(x => x.CalculationItem.Sequence)
                    .ToListAsync()
                    .ConfigureAwait(false);

            // 4) DISBS path
            var disbsItems =
                await db.DISBSHeader
                    .Where(x => x.CalcHeaderID == calcHeaderID)
                    .SelectMany(x => x.DISBSView.DISBSItem.Select(d => new { x = d, cgg = d.CalculationGroup }))
                    .Where(x => x.cgg.GroupCode == "DISBS_F")
                    .Select(x => x.x)
                    .Distinct()
                    .ToListAsync()
                    .ConfigureAwait(false);

            // Item1 holds the DISBS_F disclosure items and Item2 holds the DDT items. Both are
            // empty, not null, when no header matches calcHeaderID.
            return Tuple.Create(disbsItems, ddtItems);
        }
#endif
    }
}
