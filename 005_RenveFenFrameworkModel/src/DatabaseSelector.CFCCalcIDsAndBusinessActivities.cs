/*
 * Asynchronous Entity Framework lookups: one returns the calculation header IDs linked to a CTC
 * header, the other loads all business activity rows.
 */
namespace RenveFen.Framework.Model
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.Linq;
    using System.Threading.Tasks;

    using RenveFen.Framework.Cache;
    using RenveFen.Framework.Model.Entities;
    using RenveFen.Utilities.Configuration;

    public static partial class DatabaseSelector
    {
        public static async Task<System.Collections.Generic.List<int>> GetCFCCalcIDsByCTCHeaderID(this IRenveFenDbContext db, int CTCHeaderID)
        {
            // Filtering runs in the database, and IDs are not deduplicated; an unmatched header ID
            // gives an empty list rather than null.
            var result = await (from x in db.ControlledForeignCompanyCalculation
                                where x.CtcCalcHeaderId == CTCHeaderID
                                select x.CalculationCalcHeaderId).ToListAsync();
            return result;
        }

        private static async Task<System.Collections.Generic.List<BusinessActivity>> DetermineBusinessActivities(IRenveFenDbContext db)
        {
            // With no filter, every call loads the whole table into memory.
            var result = await (from x in db.BusinessActivity select x).ToListAsync();
            return result;
        }
    }
}
