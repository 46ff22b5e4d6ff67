/*
 * Extension methods on IRenveFenDbContext load comments, review comments and documents that belong
 * to a TR year, filtered further by calculation type, group, item or ID. Methods named Select read
 * with AsNoTracking, so the entities they return are detached snapshots, and edits to them are not
 * saved by that context. Methods named Track load entities that the context change-tracks, so a
 * later SaveChanges on the same context persists edits to them. Single-entity lookups return a
 * new, empty entity instead of null when nothing matches. Each method rethrows any exception
 * unchanged.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model
{
    public static partial class DatabaseSelector
    {
        public static List<TRReviewComment> SelectTRReviewCommentsByTRYearAndCalcType(this IRenveFenDbContext db, int trYearID, int calculationTypeID)
        {
            try
            {
                // Filters on both year and calculation type in the database; no match gives an
                // empty list, not null.
                var entities = db.TRReviewComment.AsNoTracking().Where(x => x.TRYearID == trYearID && x.CalculationTypeID == calculationTypeID).ToList();
                return entities;
            }
            catch (Exception ex)
            {

                // A bare throw rethrows the original exception with its stack trace intact, so
                // callers see the real failure point.
                throw;
            }
        }
        public static TRReviewComment TrackTRReviewComment(this IRenveFenDbContext db, long trReviewCommentID)
        {
            try
            {
                // SingleOrDefault throws if more than one row shares the ID. The fallback entity
                // is not attached to the context, so it is only saved if the caller adds it.
                var entity = db.TRReviewComment.SingleOrDefault(x => x.TRReviewCommentID == trReviewCommentID) ?? new TRReviewComment();
                return entity;
            }
            catch (Exception ex)
            {

                throw;
            }
        }
        public static List<TRReviewComment> TrackTRReviewComments(this IRenveFenDbContext db, int trYearID)
        {
            try
            {
                // Tracked, unlike SelectTRComments-style reads, so callers can modify or remove
                // these rows and save through the same context.
                var entities = db.TRReviewComment.Where(x => x.TRYearID == trYearID).ToList();
                return entities;
            }
            catch (Exception ex)
            {

                throw;
            }
        }
        public static TRComment SelectTRCommentByYearAndCalculationGroup(this IRenveFenDbContext db, int trYearID, int calculationGroupID)
        {
            try
            {
                // Requiring a null CalculationItemID picks the group-level comment rather than one
                // tied to a specific item within the group.
                var entity = db.TRComment.AsNoTracking().SingleOrDefault(x => x.TRYearID == trYearID && x.CalculationGroupID == calculationGroupID && x.CalculationItemID == null) ?? new TRComment();
                return entity;
            }
            catch (Exception ex)
            {

                throw;
            }
        }
        public static TRComment SelectTRCommentByYearAndCalculationGroupItem(this IRenveFenDbContext db, int trYearID, int calculationGroupID, long? calculationItemID)
        {
            try
            {
                // By default, EF6 translates a comparison with a null calculationItemID into an IS
                // NULL check, so passing null matches the same group-level row as the method
                // above.
                var entity = db.TRComment.AsNoTracking().SingleOrDefault(x => x.TRYearID == trYearID && x.CalculationGroupID == calculationGroupID && x.CalculationItemID == calculationItemID) ?? new TRComment();
                return entity;
            }
            catch (Exception ex)
            {

                throw;
            }
        }
        public static List<TRComment> SelectTRComments(this IRenveFenDbContext db, int trYearID)
        {
            try
            {
                var entities = db.TRComment.AsNoTracking().Where(x => x.TRYearID == trYearID).ToList();
                return entities;
            }
            catch (Exception ex)
            {

                throw;
            }
        }
        public static List<TRComment> SelectTRCommentsByTRYearAndCalcType(this IRenveFenDbContext db, int trYearID, int calculationTypeID)
        {
            try
            {
                var entities = db.TRComment.AsNoTracking().Where(x => x.TRYearID == trYearID && x.CalculationTypeID == calculationTypeID).ToList();
                return entities;
            }
            catch (Exception ex)
            {

                throw;
            }
        }

        public static TRComment TrackTRComment(this IRenveFenDbContext db, long trCommentID)
        {
            try
            {
                // Same pattern as TrackTRReviewComment: a tracked entity if found, otherwise a
                // fresh unattached TRComment.
                var entity = db.TRComment.SingleOrDefault(x => x.TRCommentID == trCommentID) ?? new TRComment();
                return entity;
            }
            catch (Exception ex)
            {

                throw;
            }
        }
        public static List<TRComment> TrackTRComments(this IRenveFenDbContext db, int trYearID)
        {
            try
            {
                var entities = db.TRComment.Where(x => x.TRYearID == trYearID).ToList();
                return entities;
            }
            catch (Exception ex)
            {

                throw;
            }
        }

        public static async Task<TRDocument> SelectTRDocument(this IRenveFenDbContext db, long trDocumentID)
        {
            try
            {
                // The ?? applies to the awaited result, so the task never completes with null.
                var entity = await db.TRDocument.AsNoTracking().SingleOrDefaultAsync(x => x.TRDocumentID == trDocumentID) ?? new TRDocument();
                return entity;
            }
            catch (Exception ex)
            {

                throw;
            }
        }

        public static List<TRDocument> SelectTRDocuments(this IRenveFenDbContext db, int trYearID)
        {
            try
            {
                var entities = db.TRDocument.AsNoTracking().Where(x => x.TRYearID == trYearID).ToList();
                return entities;
            }
            catch (Exception ex)
            {

                throw;
            }
        }
    }
}
