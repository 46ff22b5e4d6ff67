using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using MoreLinq;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;

namespace RenveFen.Framework.Model
{
    /// <summary>
    /// The database selector.
    /// </summary>
    public static partial class DatabaseSelector
    {
#if OTHER_VERSION // other version of SelectAllReferenceTypes; the copy built is the extension method in DatabaseSelector.ReferenceTypesAndCalculationGroups.cs
        /// <summary>
        /// Select all reference types.
        /// </summary>
        /// <param name="db">A db.</param>
        /// <returns>A List.</returns>
        public static async Task<List<ReferenceType>> SelectAllReferenceTypes(IRenveFenDbContext db)
        {
            // Code is the primary sort key, and Description orders entries that share a code.
            return await db.ReferenceType.OrderBy(x => x.Code).ThenBy(x => x.Description).ToListAsync();
        }
#endif

#if OTHER_VERSION // other version of SelectAllUsers; the copy built is the extension method in DatabaseSelector.LocksAndUsers.cs
        /// <summary>
        /// Select all users.
        /// </summary>
        /// <param name="db">A db.</param>
        /// <returns>A List.</returns>
        public static async Task<List<User>> SelectAllUsers(IRenveFenDbContext db)
        {
            // No ordering is applied, so the row order is whatever the database returns.
            return await db.User.ToListAsync();
        }
#endif

#if OTHER_VERSION // other version of SelectCalcDocument; the copy built is the extension method in DatabaseSelector.CalcReviewCommentsAndComments.cs
        /// <summary>
        /// Select calc document.
        /// </summary>
        /// <param name="db">A db.</param>
        /// <param name="taxCalculationDocumentID">Identifier for the tax calculation document.</param>
        /// <returns>A CalcDocument.</returns>
        public static async Task<CalcDocument> SelectCalcDocument(IRenveFenDbContext db, long taxCalculationDocumentID)
        {
            // AsNoTracking means changes to the returned document are not saved by this context. A
            // missing id yields a new CalcDocument, so callers cannot check for null to detect
            // absence.
            return await db.CalcDocument.AsNoTracking().SingleOrDefaultAsync(x => x.Id == taxCalculationDocumentID) ?? new CalcDocument();
        }
#endif

        /// <summary>
        /// Select calc header.
        /// </summary>
        /// <param name="db">A db.</param>
        /// <param name="calcHeaderId">Identifier for the calc header.</param>
        /// <returns>A CalcHeader.</returns>
        public static async Task<CalcHeader> SelectCalcHeader(this IRenveFenDbContext db, int calcHeaderId)
        {
            // This result is tracked, unlike SelectCalcDocument. A missing id yields a new,
            // unsaved CalcHeader rather than null.
            return await db.CalcHeader.SingleOrDefaultAsync(x => x.Id == calcHeaderId) ?? new CalcHeader();

        }

        /// <summary>
        /// Select calc header by RTC header.
        /// </summary>
        /// <param name="db">A db.</param>
        /// <param name="rtcHeaderID">Identifier for the RTC header.</param>
        /// <returns>A CalcHeader.</returns>
        public static async Task<CalcHeader> SelectCalcHeaderByRTCHeader(this IRenveFenDbContext db, int rtcHeaderID)
        {
            // The filter runs on RTCHeader and projects its linked CalcHeader. If no row matches,
            // or the matching row has no CalcHeader, an empty CalcHeader is returned; more than
            // one matching RTCHeader row throws.
            return await
                (db.RTCHeader.Where(x => x.RTCHeaderID == rtcHeaderID).Select(x => x.CalcHeader)).
                    SingleOrDefaultAsync() ?? new CalcHeader();
        }

#if OTHER_VERSION // other version of SelectCalcHeaderByTaxPeriod (needs an EnumHelper.CalculationTypes declared nowhere); the copy built is the extension method in DatabaseSelector.CalcHeadersAndWorksheetAttachments.cs
        /// <summary>
        /// Select calc header by tax period.
        /// </summary>
        /// <param name="db">A db.</param>
        /// <param name="taxPeriodID">Identifier for the tax period.</param>
        /// <returns>A CalcHeader.</returns>
        public static async Task<CalcHeader> SelectCalcHeaderByTaxPeriod(this IRenveFenDbContext db, int taxPeriodID)
        {
            // Only headers whose CalculationTypeId is the Calculation type match, so other header
            // types for the same tax period are skipped. SingleOrDefaultAsync throws if more than
            // one such header exists; with none it returns an empty CalcHeader with TaxPeriod left
            // unset.
            return await db.CalcHeader
                .Include(x => x.TaxPeriod)
                .SingleOrDefaultAsync(x => x.TaxPeriodId == taxPeriodID && x.CalculationTypeId==(int)EnumHelper.CalculationTypes.Calculation)
                   ?? new CalcHeader();
        }
#endif
    }
}
