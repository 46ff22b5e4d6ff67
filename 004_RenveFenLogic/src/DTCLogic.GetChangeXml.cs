using Serilog.Events;
using System;
using System.Data.SqlClient;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Xml.Linq;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Data.Helpers;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;

namespace RenveFen.Logic
{
    /// <summary>
    /// Provides logic methods related to DTC.
    /// </summary>
    public static partial class DTCLogic
    {
        private static readonly LoggerAdapter _logger = LogManagerAdapter.GetLogger(typeof(DTCLogic));

        /// <summary>
        /// Gets the rate change XML data for the specified calculation header and item options.
        /// </summary>
        /// <param name="db">The database context.</param>
        /// <param name="calcHeaderID">The calculation header ID.</param>
        /// <param name="itemID">The item ID.</param>
        /// <param name="currentYear">Indicates whether the current year is being processed.</param>
        /// <param name="rate">The rate.</param>
        /// <param name="lockInfo">The lock information.</param>
        /// <param name="roles">The roles.</param>
        /// <returns>The rate change XML data.</returns>
        public static async Task<string> GetRateChangeXML(
            this IRenveFenDbContext db,
            int calcHeaderID,
            long itemID,
            bool currentYear,
            decimal rate,
            LockInfo lockInfo,
            params string[] roles
        )
        {
            // The trace scope wraps the try block, so it is disposed after the catch has logged
            // and rethrown, and failures are logged inside the traced call.
            using (_logger.TraceMethod(db, calcHeaderID, itemID, currentYear, rate, lockInfo, roles))
                try
                {
                    var (orgItems, modItems) =
                        await CreateRateChangeXML(db, calcHeaderID, itemID, currentYear, rate, lockInfo, roles);

                    // The original rows go in before the changed rows, so readers of the "u"
                    // element see the unchanged state first; both tuple parts come from the same
                    // call and describe the same item.
                    return
                        new XmlList("u")
                        {
                            orgItems,
                            modItems
                        }.ToXML().ToString(SaveOptions.DisableFormatting);
                }
                catch (Exception exception)
                {
                    // The exception is attached to the log event under the "$exception" property
                    // and then rethrown unchanged, so callers still see the original error and
                    // stack trace.
                    _logger.Error(exception, "$exception");
                    throw;
                }
        }

        /// <summary>
        /// Gets the split XML data for the specified calculation header and item options.
        /// </summary>
        /// <param name="db">The database context.</param>
        /// <param name="calcHeaderID">The calculation header ID.</param>
        /// <param name="itemID">The item ID.</param>
        /// <param name="items">The DTC info items.</param>
        /// <param name="linkedItems">The linked DTC info items.</param>
        /// <param name="lockInfo">The lock information.</param>
        /// <param name="roles">The roles.</param>
        /// <returns>The split XML data.</returns>
        public static async Task<string> GetSplitXML(
            this IRenveFenDbContext db,
            int calcHeaderID,
            long itemID,
            DTCInfo[] items,
            DTCInfo[] linkedItems,
            LockInfo lockInfo,
            params string[] roles
        )
        {
            using (_logger.TraceMethod(db, calcHeaderID, itemID, items, linkedItems, lockInfo, roles))
                try
                {
                    var (orgItems, modItems) =
                        await CreateSplitXML(db, calcHeaderID, itemID, items, linkedItems, lockInfo, roles);

                    // The output has the same shape as the rate change XML: one "u" element
                    // holding the original rows followed by the changed rows.
                    return
                        new XmlList("u")
                        {
                            orgItems,
                            modItems
                        }.ToXML().ToString(SaveOptions.DisableFormatting);
                }
                catch (Exception exception)
                {
                    _logger.Error(exception, "$exception");
                    throw;
                }
        }

        /// <summary>
        /// Gets the status change XML data for the specified calculation header and item options.
        /// </summary>
        /// <param name="db">The database context.</param>
        /// <param name="calcHeaderID">The calculation header ID.</param>
        /// <param name="itemID">The item ID.</param>
        /// <param name="openingCA">The opening CA amount.</param>
        /// <param name="openingTB">The opening TB amount.</param>
        /// <param name="rate">The rate.</param>
        /// <param name="lockInfo">The lock information.</param>
        /// <param name="roles">The roles.</param>
        /// <returns>The status change XML data.</returns>
        public static async Task<string> GetStatusChangeXML(
            this IRenveFenDbContext db,
            int calcHeaderID,
            long itemID,
            decimal openingCA,
            decimal openingTB,
            decimal rate,
            LockInfo lockInfo,
            params string[] roles
        )
        {
            using (_logger.TraceMethod(db, calcHeaderID, itemID, openingCA, openingTB, rate, lockInfo, roles))
                try
                {
                    // The opening CA and TB amounts and the rate are passed through as given; this
                    // method does no range or sign checks of its own.
                    var (orgItems, modItems) =
                            await CreateStatusChangeXML(db, calcHeaderID, itemID, openingCA, openingTB, rate, lockInfo, roles);

                    // The output has the same shape as the other change XMLs, with the original
                    // rows first and the changed rows second.
                    return
                        new XmlList("u")
                        {
                            orgItems,
                            modItems
                        }.ToXML().ToString(SaveOptions.DisableFormatting);
                }
                catch (Exception exception)
                {
                    _logger.Error(exception, "$exception");
                    throw;
                }
        }

        /// <summary>
        /// Returns whether opening balances were entered for the calculation header of the given
        /// tax period.
        /// </summary>
        private static async Task<bool> IsAccepted(
            this IRenveFenDbContext db,
            int taxPeriodId
        )
        {
            using (_logger.TraceMethod(db, taxPeriodId))
                try
                {
                    // The lookup is by tax period rather than by calculation header ID.
                    var calcHeader = await db.SelectCalcHeaderByTaxPeriod(taxPeriodId);
                    // No null check is made on the header, so a tax period without a calculation
                    // header fails here, and the catch block logs and rethrows.
                    return calcHeader.OpeningBalancesEntered;
                }
                catch (Exception exception)
                {
                    _logger.Error(exception, "$exception");
                    throw;
                }
        }
    }
}
