using System.Threading.Tasks;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Logic.Calculations.Global
{
    public static partial class GlobalLogic
    {
        /// <summary>
        /// The system's default (home) currency: the currency with ID 1, which the exchange-rate
        /// screens also show as the rand row. Null when no currency has ID 1.
        /// </summary>
        public static async Task<Currency> GetDefaultCurrency(IRenveFenDbContext db)
        {
            return await db.Currency.FindAsync(1);
        }
    }
}
