/*
 * Extension methods on IRenveFenDbContext that read calc document items, CBC notes, CBCs and CIC
 * rates by ID, tax year or tax period. Each method opens a DatabaseSelectorTracer scope at
 * boundary level, logging its arguments, and returns from inside that scope, so the trace covers
 * the query's execution. The "Select" methods use AsNoTracking, so their results are detached and
 * the context will not save edits made to them. The "Track" methods leave entities attached for
 * change tracking. Single-entity lookups return a new empty entity instead of null when no row
 * matches.
 */
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;
using RenveFen.Tracer;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using ent = RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model
{
    public static partial class DatabaseSelector
    {
        # region calc_document_item queries

        /// <summary>
        /// Results stay attached to the context. calculationItemID is nullable; under EF6's default
        /// null semantics, passing null matches rows whose CalculationItemID is null.
        /// </summary>
        public static List<ent::CalcDocumentItem> TrackCalcDocumentItemsByTaxPeriodAndCalculationGroupItem(this IRenveFenDbContext db, int taxPeriodID, int calculationGroupID, long? calculationItemID)
        {
            using (DatabaseSelectorTracer.Enter(new { db, taxPeriodID, calculationGroupID, calculationItemID }, traceLevel: TraceLevel.BOUNDARY))
            {
                // ToList runs the query before the using block disposes the trace scope, so the
                // logged call includes the database round trip.
                return db
                    .CalcDocumentItem
                    .Where(x => x.TaxPeriodId == taxPeriodID
                    && x.CalculationGroupID == calculationGroupID
                    && x.CalculationItemID == calculationItemID)
                    .ToList();
            }
        }

        # endregion calc_document_item queries

        # region cbc_note queries

        public static ent::CBCNote SelectCBCNote(this IRenveFenDbContext db, int cbcNoteID)
        {
            using (DatabaseSelectorTracer.Enter(new { db, cbcNoteID }, traceLevel: TraceLevel.BOUNDARY))
            {
                // If no note has this ID, the caller gets a new CBCNote with default field values,
                // never null. A missing note must be detected by checking its fields, for example
                // an ID of 0.
                return db
                    .CBCNote
                    .AsNoTracking()
                    .SingleOrDefault(x => x.CBCNoteID == cbcNoteID)
                    ?? new ent::CBCNote();
            }
        }

        public static ent::CBCNote SelectCBCNoteByTaxYear(this IRenveFenDbContext db, int taxYearID)
        {
            using (DatabaseSelectorTracer.Enter(new { db, taxYearID }, traceLevel: TraceLevel.BOUNDARY))
            {
                // SingleOrDefault throws InvalidOperationException if two notes share the same
                // TaxYearID, so each tax year may have at most one note.
                return db
                    .CBCNote
                    .AsNoTracking()
                    .SingleOrDefault(x => x.TaxYearID == taxYearID)
                    ?? new ent::CBCNote();
            }
        }

        public static ent::CBCNote TrackCBCNote(this IRenveFenDbContext db, int cbcID)
        {
            using (DatabaseSelectorTracer.Enter(new { db, cbcID }, traceLevel: TraceLevel.BOUNDARY))
            {
                // The empty CBCNote returned on a miss is never attached to or added to the
                // context. Saving changes will not insert it unless the caller adds it.
                return db
                    .CBCNote
                    .SingleOrDefault(x => x.CBCNoteID == cbcID)
                    ?? new ent::CBCNote();
            }
        }

        public static ent::CBCNote TrackCBCNoteByTaxYear(this IRenveFenDbContext db, int taxYearID)
        {
            using (DatabaseSelectorTracer.Enter(new { db, taxYearID }, traceLevel: TraceLevel.BOUNDARY))
            {
                // This is the tracked counterpart of SelectCBCNoteByTaxYear: the same
                // single-per-year rule and the same empty-entity fallback apply.
                return db
                    .CBCNote
                    .SingleOrDefault(x => x.TaxYearID == taxYearID)
                    ?? new ent::CBCNote();
            }
        }

        # endregion cbc_note queries

        # region cbc queries

        public static ent::CBC SelectCBC(this IRenveFenDbContext db, int cbcID)
        {
            using (DatabaseSelectorTracer.Enter(new { db, cbcID }, traceLevel: TraceLevel.BOUNDARY))
            {
                return db
                    .CBC
                    .AsNoTracking()
                    .SingleOrDefault(x => x.CBCID == cbcID)
                    ?? new ent::CBC();
            }
        }

        public static ent::CBC SelectCBCByTaxPeriod(this IRenveFenDbContext db, int taxPeriodID)
        {
            using (DatabaseSelectorTracer.Enter(new { db, taxPeriodID }, traceLevel: TraceLevel.BOUNDARY))
            {
                // At most one CBC may exist per tax period; a duplicate makes SingleOrDefault
                // throw instead of picking one.
                return db
                    .CBC
                    .AsNoTracking()
                    .SingleOrDefault(x => x.TaxPeriodID == taxPeriodID)
                    ?? new ent::CBC();
            }
        }

        public static ent::CBC TrackCBC(this IRenveFenDbContext db, int cbcID)
        {
            using (DatabaseSelectorTracer.Enter(new { db, cbcID }, traceLevel: TraceLevel.BOUNDARY))
            {
                // The returned CBC is tracked, so its changes are persisted on the next save of
                // this context. The exception is the detached empty fallback.
                return db
                    .CBC
                    .SingleOrDefault(x => x.CBCID == cbcID)
                    ?? new ent::CBC();
            }
        }

        public static ent::CBC TrackCBCByTaxPeriod(this IRenveFenDbContext db, int taxPeriodID)
        {
            using (DatabaseSelectorTracer.Enter(new { db, taxPeriodID }, traceLevel: TraceLevel.BOUNDARY))
            {
                // This combines the per-period uniqueness rule with tracking. A miss still yields
                // an unattached new CBC.
                return db
                    .CBC
                    .SingleOrDefault(x => x.TaxPeriodID == taxPeriodID)
                    ?? new ent::CBC();
            }
        }

        # endregion cbc queries
        
        # region cic_rate queries

        public static ent::CICRate SelectCICRate(this IRenveFenDbContext db, long cicRateID)
        {
            using (DatabaseSelectorTracer.Enter(new { db, cicRateID }, traceLevel: TraceLevel.BOUNDARY))
            {
                // The CIC rate ID is a long, unlike the int IDs used above. A miss returns an
                // empty CICRate.
                return db
                    .CICRate
                    .AsNoTracking()
                    .SingleOrDefault(x => x.CICRateID == cicRateID)
                    ?? new ent::CICRate();
            }
        }

        public static List<ent::CICRate> SelectCICRatesByTaxPeriod(this IRenveFenDbContext db, int taxPeriodID)
        {
            using (DatabaseSelectorTracer.Enter(new { db, taxPeriodID }, traceLevel: TraceLevel.BOUNDARY))
            {
                // Returns an empty list, not null, when the period has no rates. The rates come
                // back in no guaranteed order, and all of them are detached.
                return db
                    .CICRate
                    .AsNoTracking()
                    .Where(x => x.TaxPeriodID == taxPeriodID)
                    .ToList();
            }
        }

        # endregion cic_rate queries
    }
}
