/*
 * Extension methods on IRenveFenDbContext that query history rows, fixed rebates and review
 * comments through Entity Framework. Select methods use AsNoTracking, so the context does not
 * watch their results for changes; Track methods leave results attached, so edits persist on the
 * caller's SaveChanges. Single-row lookups return a new, unattached entity when nothing matches,
 * and list lookups return an empty list.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog;

namespace RenveFen.Framework.Model
{
	public static partial class DatabaseSelector
	{
		#region TRDTCHistory

		public static TRDTCHistory TrackTRDTCHistory(this IRenveFenDbContext db, long dtHistoryID)
		{
			// SingleOrDefault throws if more than one row shares this ID; when no row matches it
			// yields null, which the next line replaces.
			var trhistory = db.TRDTCHistory.SingleOrDefault(x => x.TRDTCHistoryID == dtHistoryID);

			return trhistory ?? new TRDTCHistory();
		}

		public static List<TRDTCHistory> TrackTRDTCHistoryByDTCItem(this IRenveFenDbContext db, long trDTCItemID)
		{
			// Ordering by Sequence gives callers the history in step order; without it the
			// database may return rows in any order.
			var trreorders = db.TRDTCHistory.Where(x => x.TRDTCItemID == trDTCItemID).OrderBy(x => x.Sequence);

			return trreorders.ToList();
		}
		#endregion

		#region TRFixedRebate
		public static TRFixedRebate SelectTRFixedRebate(this IRenveFenDbContext db, int trFixedRebateID)
		{
			var trfr = db.TRFixedRebate.AsNoTracking().SingleOrDefault(x => x.TRFixedRebateID == trFixedRebateID);

			return trfr ?? new TRFixedRebate();
		}

		public static List<TRFixedRebate> SelectTRFixedRebatesByYear(this IRenveFenDbContext db, int trYearID)
		{
			
			// No ordering is applied, so the list comes back in whatever order the database
			// returns.
			var trfrs = db.TRFixedRebate.AsNoTracking().Where(x => x.TRYearID == trYearID);

			return trfrs.ToList();
		}
		public static TRFixedRebate TrackTRFixedRebate(this IRenveFenDbContext db, int trFixedRebateID)
		{
			var trfr = db.TRFixedRebate.SingleOrDefault(x => x.TRFixedRebateID == trFixedRebateID);

			return trfr ?? new TRFixedRebate();
		}

		public static List<TRFixedRebate> TrackTRFixedRebatesByYear(this IRenveFenDbContext db, int trYearID)
		{
			var trfrs = db.TRFixedRebate.Where(x => x.TRYearID == trYearID);

			return trfrs.ToList();
		}
		#endregion

		#region FixedRebate
		public static FixedRebate SelectFixedRebate(this IRenveFenDbContext db, int fixedRebateID)
		{
			// Callers cannot test for null here and must inspect the returned entity to tell a
			// missing row apart.
			var FixedRebate = db.FixedRebate.AsNoTracking().SingleOrDefault(x => x.FixedRebateID == fixedRebateID);

			return FixedRebate ?? new FixedRebate();
		}

		public static List<FixedRebate> SelectFixedRebatesByCalculation(this IRenveFenDbContext db, int calcHeaderID)
		{
			var FixedRebates = db.FixedRebate.AsNoTracking().Where(x => x.CalcHeaderID == calcHeaderID);

			return FixedRebates.ToList();
		}
		public static FixedRebate TrackFixedRebate(this IRenveFenDbContext db, int fixedRebateID)
		{
			var FixedRebate = db.FixedRebate.SingleOrDefault(x => x.FixedRebateID == fixedRebateID);

			return FixedRebate ?? new FixedRebate();
		}
		#endregion
		#region TRReviewComment

		public static List<TRReviewComment> SelectAllTRReviewComments(this IRenveFenDbContext db)
		{			
			// Loads every review comment into memory with no filter.
			return db.TRReviewComment.AsNoTracking().ToList();			
		}
		public static List<TRReviewComment> SelectTRReviewComments(this IRenveFenDbContext db, int trYearID)
		{

			var trfrs = db.TRReviewComment.AsNoTracking().Where(x => x.TRYearID == trYearID);

			return trfrs.ToList();
		}
		#endregion
	}
}
