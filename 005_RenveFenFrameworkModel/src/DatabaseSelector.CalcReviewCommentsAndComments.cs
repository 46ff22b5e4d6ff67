/*
 * Extension methods on IRenveFenDbContext that read calculation review comments, calculation
 * comments and calculation documents, filtered by tax period, calculation type, group, item or
 * header. Each query runs at once and returns a materialized list or a single entity. The Select
 * methods read with AsNoTracking, so edits to their results are not saved by the context; the
 * Track methods keep results tracked so they can be changed and saved. Single-entity lookups
 * return a new empty instance when nothing matches, never null.
 */
using Serilog;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Framework.Model.Entities;

using RenveFen.Utilities.Extensions;

using Z.EntityFramework.Plus;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Framework.Model
{
    public static partial class DatabaseSelector
    {
        public static List<CalcReviewComment> SelectCalcReviewComments(this IRenveFenDbContext db, int taxPeriodID)
        {
            return db.CalcReviewComment.Where(x => x.TaxPeriodId == taxPeriodID).ToList();
        }

        public static List<CalcReviewComment> SelectCalcReviewCommentsByTaxPeriodAndCalcType(this IRenveFenDbContext db, int taxPeriodID, int calculationTypeID)
        {
            return db.CalcReviewComment.Where(x => x.TaxPeriodId == taxPeriodID && x.CalculationTypeId == calculationTypeID).ToList();
        }

        /// <summary>
        /// Filters on the nullable calcHeaderId as well, so one tax period and type can hold
        /// separate comment sets per header.
        /// </summary>
        public static List<CalcReviewComment> SelectCalcReviewCommentsByTaxPeriodCalcTypeAndCalcHeader(this IRenveFenDbContext db, int taxPeriodID, int calculationTypeID, int? calcHeaderId)
        {
            return db.CalcReviewComment
                        .Where(x => x.TaxPeriodId == taxPeriodID && x.CalculationTypeId == calculationTypeID && x.CalcHeaderId == calcHeaderId)
                        .ToList();
        }

        /// <summary>
        /// Tracked, so the caller can edit and save the result; when no row matches, an unattached
        /// new instance comes back instead of null.
        /// </summary>
        public static CalcReviewComment TrackCalcReviewComment(this IRenveFenDbContext db, long calcReviewCommentID)
        {
            return db.CalcReviewComment.SingleOrDefault(x => x.Id == calcReviewCommentID) ?? new CalcReviewComment();
        }

        public static CalcComment SelectCalcCommentByTaxPeriodAndCalculationGroup(this IRenveFenDbContext db, int taxPeriodID, int calculationGroupID)
        {
            // Requiring a null CalculationItemID picks the group-level comment and leaves out
            // item-level ones; SingleOrDefault throws if more than one such row exists.
            return db.CalcComment.AsNoTracking().SingleOrDefault(x => x.TaxPeriodId == taxPeriodID && x.CalculationGroupID == calculationGroupID && x.CalculationItemID == null) ?? new CalcComment();
        }

        public static CalcComment SelectCalcCommentByTaxPeriodAndCalculationGroupItem(this IRenveFenDbContext db, int taxPeriodID, int calculationGroupID, long? calculationItemID)
        {
            return db.CalcComment.AsNoTracking().SingleOrDefault(x => x.TaxPeriodId == taxPeriodID && x.CalculationGroupID == calculationGroupID && x.CalculationItemID == calculationItemID) ?? new CalcComment();
        }

        /// <summary>
        /// Get all comments associated with a specific tax period id.
        /// </summary>
        public static List<CalcComment> SelectCalcComments(this IRenveFenDbContext db, int taxPeriodID)
        {
            return db.CalcComment.AsNoTracking().Where(x => x.TaxPeriodId == taxPeriodID).ToList();
        }

        /// <summary>
        /// Get all comments associated with a specific tax period and calculation type ids.
        /// </summary>
        public static List<CalcComment> SelectCalcCommentsByTaxPeriodAndCalcType(this IRenveFenDbContext db, int taxPeriodID, int calculationTypeID)
        {
            return db.CalcComment.AsNoTracking().Where(x => x.TaxPeriodId == taxPeriodID && x.CalculationTypeId == calculationTypeID).ToList();
        }

        /// <summary>
        /// Tracked lookup by key, falling back to a new empty CalcComment when the id is not found.
        /// </summary>
        public static CalcComment TrackCalcComment(this IRenveFenDbContext db, long taxCalculationCommentID)
        {
            return db.CalcComment.SingleOrDefault(x => x.Id == taxCalculationCommentID) ?? new CalcComment();
        }

        public static async Task<CalcDocument> SelectCalcDocument(this IRenveFenDbContext db, long taxCalculationDocumentID)
        {
            // Awaited query without tracking; a missing id yields an empty CalcDocument rather
            // than null.
            return await db.CalcDocument.AsNoTracking().SingleOrDefaultAsync(x => x.Id == taxCalculationDocumentID) ?? new CalcDocument();
        }
    }
}
