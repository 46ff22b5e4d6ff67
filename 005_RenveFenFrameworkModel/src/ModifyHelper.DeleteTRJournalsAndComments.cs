/*
 * Extension methods on IRenveFenDbContext that build a query of rows to remove and pass it, with
 * its DbSet, to the RemoveRange or RemoveRangeAndCount helpers. One method selects journal items
 * whose amounts are all zero. The other four select one table's rows for a company, found by
 * joining each row's TRYearID to TRYear and matching its CompanyID.
 */
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Infrastructure;
using System.Linq;

using System.Data.Entity;
using System.ComponentModel.DataAnnotations;



using Microsoft.Extensions.Caching.Memory;

using RenveFen.Data;
using RenveFen.Framework.Model;

using RenveFen.Utilities;
using System.Data.Entity.Infrastructure.Annotations;

namespace RenveFen.Framework.Model
{
    public static partial class ModifyHelper
    {
        public static int DeleteTRJournalItemsWhichAreZero(this IRenveFenDbContext db)
        {
            // A row qualifies only if all eight amount columns are zero: the plain and FC-prefixed
            // debit, credit and year-to-date values. An item with DRValue 0 but YearToDateDRValue
            // 5 is kept. The returned number is whatever RemoveRangeAndCount reports.
            int result = RemoveRangeAndCount(db, db.TRJournalItem.Where(t => t.DRValue == 0 && t.CRValue == 0 && t.YearToDateDRValue == 0 && t.YearToDateCRValue == 0 && t.FCDRValue == 0 && t.FCCRValue == 0 && t.FCYearToDateDRValue == 0 && t.FCYearToDateCRValue == 0), db.TRJournalItem);
            return result;
        }

        public static void DeleteTRJournalItemsByCompany(this IRenveFenDbContext db, int companyId)
        {
            // Items hold no company of their own, so the inner join through TRYear supplies
            // CompanyID. An item whose TRYearID matches no TRYear row is never selected, and the
            // CTC-item and comment methods below behave the same way.
            RemoveRange(db, db.TRJournalItem.Join(db.TRYear, trji => trji.TRYearID, txry => txry.TRYearID,
                                  (trji, txry) => new { trji, txry })
                            .Where(p => p.txry.CompanyID == companyId)
                            .Select(p => p.trji),
                            db.TRJournalItem);
        }

        public static void DeleteTRCTCItemsByCompany(this IRenveFenDbContext db, int companyId)
        {
            RemoveRange(db, db.TRCTCItem.Join(db.TRYear, trcti => trcti.TRYearID, txry => txry.TRYearID,
                              (trcti, txry) => new { trcti, txry })
                        .Where(p => p.txry.CompanyID == companyId)
                        .Select(p => p.trcti),
                        db.TRCTCItem);
        }

        public static void DeleteTRReviewCommentsByCompany(this IRenveFenDbContext db, int companyId)
        {
            RemoveRange(db, db.TRReviewComment.Join(db.TRYear, trrc => trrc.TRYearID, txry => txry.TRYearID,
                 (trrc, txry) => new { trrc, txry })
           .Where(p => p.txry.CompanyID == companyId)
           .Select(p => p.trrc),
           db.TRReviewComment);
        }

        public static void DeleteTRCommentsByCompany(this IRenveFenDbContext db, int companyId)
        {
            RemoveRange(db, db.TRComment.Join(db.TRYear, trc => trc.TRYearID, txry => txry.TRYearID,
                 (trc, txry) => new { trc, txry })
           .Where(p => p.txry.CompanyID == companyId)
           .Select(p => p.trc),
           db.TRComment);
        }
    }
}
