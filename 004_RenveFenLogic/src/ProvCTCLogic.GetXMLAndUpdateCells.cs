using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;
using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using ProvHeader = RenveFen.Framework.Model.Entities.ProvHeader;
using ProvTaxPeriod = RenveFen.Framework.Model.Entities.ProvTaxPeriod;
using ProvTaxYear = RenveFen.Framework.Model.Entities.ProvTaxYear;

namespace RenveFen.Logic
{
    public static partial class ProvCTCLogic
    {
#if OTHER_VERSION // the same logger is declared in ProvCTCLogic.CreateCTCXML.cs
        private static readonly LoggerAdapter Logger = LogManagerAdapter.GetLogger(typeof(ProvCTCLogic));
#endif

        /// <summary>
        /// Retrieves the provisional CTC XML data for the specified provisional header and display type.
        /// </summary>
        /// <param name="db">The database context used to access provisional CTC data.</param>
        /// <param name="provHeaderID">The identifier of the provisional header for which to retrieve CTC data.</param>
        /// <param name="displayType">The display type indicating how the CTC data should be presented.</param>
        /// <param name="lockInfo">Information about any lock held on the provisional header data.</param>
        /// <param name="roles">An array of role identifiers that determine access permissions for the CTC data.</param>
        /// <returns>A task that represents the asynchronous operation. The task result contains the provisional CTC data in XML format.</returns>
        public static async Task<string> GetCTCXML(IRenveFenDbContext db, int provHeaderID, PCTCDisplay displayType, LockInfo lockInfo, string[] roles)
        {
            using (Logger.TraceEnterLeave(("traceLevel", "1")))
            {
                (var data, var grid) = await CreateCTCXML(db, provHeaderID, displayType, lockInfo, roles);

                // The data and grid go under a single "u" element, data first, so the screen gets
                // both in one string.
                XmlList xml = new XmlList("u");
                xml.Add(data);
                xml.Add(grid);

                // Formatting is turned off, so the XML comes back as one line with no added
                // whitespace.
                return xml.ToXML().ToString(SaveOptions.DisableFormatting);
            }
        }
        /// <summary>
        /// Updates the values of multiple cells in the specified data grid and applies related calculations.
        /// </summary>
        /// <remarks>This method asynchronously updates each cell specified in <paramref
        /// name="cellValues"/> and saves the changes to the database. After updating the cell values, it triggers a
        /// recalculation for the affected data. If <paramref name="lockInfo"/> specifies a one-time lock, the lock is
        /// removed after updates are complete.</remarks>
        /// <param name="db">The database context used to access and persist tax position and calculation data.</param>
        /// <param name="cellValues">A list of cell update operations to apply to the data grid. Each item specifies the cell to update and its
        /// new value. Cannot be null.</param>
        /// <param name="lockInfo">Information about the lock state for the data being updated. Determines whether the lock is removed after
        /// updates.</param>
        /// <returns>A task that represents the asynchronous update operation.</returns>
        public static async Task UpdateCellValue(IRenveFenDbContext db, List<XmlDataGridMultiplePaste> cellValues, LockInfo lockInfo)
        {
            using (Logger.TraceEnterLeave(("traceLevel", "1")))
            {
                // The lock is checked before any change, so nothing is written unless it succeeds.
                await AccessLogic.GetLockOrFail(db, lockInfo);

                // The item is kept outside the loop because the recalculation after the loop uses
                // the header of the last cell processed.
                ProvCTCItem item = new ProvCTCItem();
                try
                {
                    foreach (XmlDataGridMultiplePaste cell in cellValues)
                    {
                        item = DatabaseSelector.TrackProvCTCItem(db, cell.CalculationItemID);
                        UpdateCTCCellValuePassthrough(db, item, cell.CellValue, lockInfo);
                        // Each cell is saved on its own, so if a later cell fails, the cells
                        // before it stay saved and the recalculation is skipped.
                        await db.SaveChangesAsync();
                    }
                    // If cellValues is empty, item is still the new blank ProvCTCItem, so the
                    // recalculation runs with its default ProvHeaderID.
                    await ProvCalculationLogic.CalculateProvisional(db, item.ProvHeaderID, lockInfo, false);
                }
                finally
                {
                    // A once-off lock is released even when an update or the recalculation throws.
                    // A failure inside GetLockOrFail happens before this try, so the release does
                    // not run then.
                    if (lockInfo.OnceOff) await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
        }

        /// <summary>
        /// Updates the line mode for a provisional CTC item, recalculates provisional tax amounts, and persists changes
        /// to the database.
        /// </summary>
        /// <param name="db">The database context used to retrieve and update provisional tax data. Cannot be null.</param>
        /// <param name="lineMode">The line mode information to apply, including identifiers for the provisional header, estimation type,
        /// calculation group, calculation item, and the new line mode value. Cannot be null.</param>
        /// <param name="provHeaderID">The identifier of the provisional header associated with the tax calculation.</param>
        /// <param name="lockInfo">An object containing information about the lock state and once-off locking requirements for the operation.
        /// Used to manage concurrency and determine if a screen lock should be removed after completion.</param>
        /// <returns>A task that represents the asynchronous update operation.</returns>
        public static async Task UpdateLineMode(IRenveFenDbContext db, int provHeaderID, RenveFen.Data.ProvCTCLineMode lineMode, LockInfo lockInfo)
        {
            using (Logger.TraceEnterLeave(("traceLevel", "1")))
            {
                // The lock is confirmed before any row is read or created.
                await AccessLogic.GetLockOrFail(db, lockInfo);

                try
                {
                    RenveFen.Framework.Model.Entities.ProvCTCLineMode item = DatabaseSelector.TrackProvCTCLineMode(db, lineMode.ID);
                    // A CreatedByUserID of zero is taken to mean no stored line mode row exists
                    // yet. A new row is created for this header, estimation type, group and item
                    // with the requested mode.
                    if (item.CreatedByUserID == 0)
                    {
                        item = CreateHelper.CreateProvCTCLineMode(db, provHeaderID, lineMode.EstimationTypeID, lineMode.CalculationGroupID, lineMode.CalculationItemID, lineMode.LineMode, lockInfo, true);
                    }
                    CalculationGroup group = DatabaseSelector.SelectCalculationGroup(db, item.CalculationGroupID);
                    CalculationItem calcItem = DatabaseSelector.SelectCalculationItem(db, item.CalculationItemID);
                    // The line mode change is passed the header's full item list because it can
                    // affect items other than the one whose mode changed.
                    var allItems = DatabaseSelector.SelectProvCTCItemsForProvHeader(db, item.ProvHeaderID);

                    ProvHeader provHeader = await DatabaseSelector.SelectProvHeader(db, item.ProvHeaderID);
                    ProvTaxPeriod provTaxPeriod = DatabaseSelector.SelectProvTaxPeriod(db, provHeader.ProvTaxPeriodID);
                    ProvTaxYear taxYearItem = DatabaseSelector.SelectProvTaxYear(db, provTaxPeriod.ProvTaxYearID);
                    // Only "PCTC" mappings under the "PH" calculation type for this header are
                    // passed on, and they are tracked so the pass-through can change them before
                    // the save.
                    var worksheetMappings = DatabaseSelector.TrackWorksheetMappingsByCalculationTypeAndID(db, "PH", item.ProvHeaderID).FilterByType("PCTC").ToList();
                    UpdateCTCLineModePassthrough(db, item, lineMode.LineMode, group.GroupCode, calcItem.Sequence, provHeader, taxYearItem, allItems, worksheetMappings, lockInfo);
                    // The line mode change is saved before the recalculation, so the calculation
                    // reads the new mode from the database.
                    await db.SaveChangesAsync();
                    await ProvCalculationLogic.CalculateProvisional(db, item.ProvHeaderID, lockInfo, false);
                }
                finally
                {
                    // As with cell updates, a once-off screen lock is released whether or not the
                    // change and recalculation succeed.
                    if (lockInfo.OnceOff) await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
        }
    }
}
