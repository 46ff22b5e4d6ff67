/*
 * Reports the database version as the highest VersionNumber in the Version rows, queried
 * asynchronously.
 */
using System.Data.Entity;
using System.Threading.Tasks;
using RenveFen.Framework.Model;

namespace RenveFen.Logic.Global
{
    public static class DbLogic
    {
        public static async Task<decimal> GetDatabaseVersion(IRenveFenDbContext db)
        {
            // An empty Version table makes MaxAsync throw instead of returning zero.
            return await db.Version.MaxAsync(x => x.VersionNumber);
        }
    }
}
