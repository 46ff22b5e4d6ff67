using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Framework.Model
{
    public static partial class DatabaseSelector
    {
#if OTHER_VERSION // other version of logger; the copy built is the logger field in DatabaseSelector.AsyncCompanyAndCalcHeaderSelects.cs
        private static readonly LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(DatabaseSelector));
#endif

#if OTHER_VERSION // other version of SelectUser; the copy built is the extension method in DatabaseSelector.LocksAndUsers.cs
        /// <summary>
        /// Returns an empty User, not null, when no row matches; callers cannot tell "not found"
        /// from a real record except by its fields. SqlQuery throws if USER_SELECT yields more than
        /// one row.
        /// </summary>
        public static async Task<User> SelectUser(IRenveFenDbContext db, int userID)
        {
            logger.TraceEnter();
            var ret = await db.Database.SqlQuery<User>(USER_SELECT, userID).SingleOrDefaultAsync() ?? new User();    
            logger.TraceLeave(ret);
            return ret;
        }
#endif

        public static async Task<TaxPeriod> SelectTaxPeriod(IRenveFenDbContext db, int taxPeriodID)
        {
            logger.TraceEnter();

            // Unlike the other lookups this one has no AsNoTracking, so the returned period is
            // tracked by db and later SaveChanges on that context will persist edits to it.
            var ret = await db.TaxPeriod.SingleOrDefaultAsync(x => x.TaxPeriodID == taxPeriodID) ?? new TaxPeriod();

            logger.TraceLeave(ret);
            return ret;
        }

#if OTHER_VERSION // other version of SelectTRDocument; the copy built is the extension method in DatabaseSelector.TRCommentsAndReviewComments.cs
        public static async Task<TRDocument> SelectTRDocument(IRenveFenDbContext db, long trDocumentID)
        {
            logger.TraceEnter();

            var ret = await db.TRDocument.AsNoTracking().SingleOrDefaultAsync(x => x.TRDocumentID == trDocumentID) ?? new TRDocument();

            logger.TraceLeave(ret);
            return ret;
        }
#endif

#if OTHER_VERSION // other version of SelectTRDTCItems; the copy built is the extension method in DatabaseSelector.TRDTCItemsAndMappings.cs
        public static async Task<List<TRDTCItem>> SelectTRDTCItems(IRenveFenDbContext db, int trYearID)
        {
            logger.TraceEnter();

            // Returns an empty list, never null, when the year has no deferred tax items.
            var ret = await db.TRDTCItem.AsNoTracking().Where(x => x.TRYearID == trYearID).ToListAsync();

            logger.TraceLeave(ret);
            return ret;
        }
#endif

        public static async Task<ProvHeader> SelectProvHeader(this IRenveFenDbContext db, int provHeaderID)
        {
            logger.TraceEnter();

            var ret = await db.ProvHeader.AsNoTracking().SingleOrDefaultAsync(x => x.ProvHeaderID == provHeaderID) ?? new ProvHeader();

            logger.TraceLeave(ret);
            return ret;
        }

#if OTHER_VERSION // other version of SelectWorksheetAttachment; the copy built is the extension method in DatabaseSelector.CalcHeadersAndWorksheetAttachments.cs
        public static async Task<WorksheetAttachment> SelectWorksheetAttachment(IRenveFenDbContext db, long worksheetAttachmentID)
        {
            logger.TraceEnter();

            var ret = await db.WorksheetAttachment.AsNoTracking().SingleOrDefaultAsync(x => x.WorksheetAttachmentID == worksheetAttachmentID) ?? new WorksheetAttachment();

            logger.TraceLeave(ret);
            return ret;
        }
#endif

#if OTHER_VERSION // other version of SelectUserByUserName; the copy built is the extension method in DatabaseSelector.LocksAndUsers.cs
        public static async Task<User> SelectUserByUserName(IRenveFenDbContext db, string userName)
        {
            logger.TraceEnter();

            // Tracked like SelectTaxPeriod. A null userName matches no row under SQL equality, so
            // the result is an empty User. Duplicate user names make SingleOrDefaultAsync throw.
            var ret = await db.User.SingleOrDefaultAsync(x => x.UserName == userName) ?? new User();           

            logger.TraceLeave(ret);
            return ret;
        }
#endif
    }
}
