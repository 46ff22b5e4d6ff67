using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Xml.Linq;
using MoreLinq;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using RenveFen.Logic.Services;
using AutoMapper.QueryableExtensions;

namespace RenveFen.Logic
{
    /// <summary>
    ///     Provides methods for performing DISBS-related operations.
    /// </summary>
    public static partial class DISBSLogic
    {
        private static readonly LoggerAdapter Logger = LogManagerAdapter.GetLogger(typeof(DISBSLogic));

        #region Public Methods

#if OTHER_VERSION // the copy built is DISBSLogic.ItemsAndDeleteView.cs
        /// <summary>
        ///     Deletes a specified DISBS view and its associated data asynchronously.
        /// </summary>
        /// <param name="db">Database context.</param>
        /// <param name="viewId">The ID of the DISBS view to delete.</param>
        /// <param name="lockInfo">Information about any locks.</param>
        /// <exception cref="InvalidOperationException">Thrown when a view cannot be deleted.</exception>
        public static async Task DeleteView(IRenveFenDbContext db, int viewId, LockInfo lockInfo = null)
        {
            Logger.TraceEnter(db, viewId, lockInfo);
            try
            {
                // The view's items, calculation items, mappings and split mappings are loaded with
                // it, so the removals below act on tracked entities. SingleAsync throws when no
                // view has this ID.
                var view = await db.DISBSView
                    .Include(x => x.DISBSHeader)
                    .Include(x => x.DISBSItem.Select(y => y.CalculationGroup))
                        .Include(x => x.DISBSItem.Select(y => y.CalculationItem))
                        .Include(x => x.DISBSMapping)
                        .Include(x => x.DISBSSplitMappingItem)
                        .SingleAsync(x => x.DISBSViewID == viewId).ConfigureAwait(false);

                // Views are counted per header, not across all views. The last view under a header
                // can never be deleted, even if other headers still have views.
                if (db.DISBSView.Count(x => x.DISBSHeaderID == view.DISBSHeaderID) == 1)
                    throw new InvalidOperationException($"You cannot delete the only view.");

                // The view that drives the journals is rejected before anything is marked for
                // removal, so a refusal leaves the context untouched.
                if (view.UseForJournals)
                    throw new InvalidOperationException($"You cannot delete the view being used to drive the journals.");

                // Several items in the view can point at the same calculation item. Distinct stops
                // it being queued for removal more than once.
                var calculationItems = view.DISBSItem.Select(x => x.CalculationItem).Distinct().ToList();
                // Keep only calculation items that no other item uses. A count of 1 means the item
                // being deleted is the sole user, so the calculation item goes too. A shared
                // calculation item is kept. This count still includes this view's items, because
                // nothing has been removed from the context yet, so the filter must run before the
                // RemoveRange calls.
                calculationItems = calculationItems.Where(x => x.DISBSItem.Count <= 1).ToList();

                var mappings = view.DISBSMapping.ToList();

                // Mappings and split mappings are removed with the items and the view in one
                // SaveChangesAsync call. Either all of them are deleted or none are.
                db.DISBSMapping.RemoveRange(mappings);
                db.DISBSSplitMappingItem.RemoveRange(
                    view.DISBSSplitMappingItem.ToList());
                // The item collection is handed over as it stands. The list of calculation items
                // was already taken from it above.
                db.DISBSItem.RemoveRange(view.DISBSItem);
                db.CalculationItem.RemoveRange(calculationItems);
                db.DISBSView.Remove(view);

                // A failure here leaves the removals tracked but unsaved. The exception is logged
                // and rethrown to the caller.
                await db.SaveChangesAsync().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // Exceptions are traced and rethrown unchanged, so callers still see the
                // InvalidOperationException for the guarded cases.
                Logger.TraceLeave(ex);
                throw;
            }

            Logger.TraceLeave();
        }
#endif

        /// <summary>
        ///     Retrieves the XML representation of DISBS mappings for a given view asynchronously.
        /// </summary>
        /// <param name="db">Database context.</param>
        /// <param name="viewId">The ID of the DISBS view.</param>
        /// <param name="forPreviousYear">Specifies if the data is for the previous year.</param>
        /// <param name="lockInfo">Information about any locks.</param>
        /// <param name="roles">Roles allowed to access the data.</param>
        /// <returns>A string containing the XML representation of the DISBS mappings.</returns>
        public static async Task<string> GetDISBSMappingXML(IRenveFenDbContext db, int viewId,
            bool forPreviousYear, LockInfo lockInfo, params string[] roles)
        {
            Logger.TraceEnter(db, viewId, forPreviousYear, lockInfo, roles);
            try
            {
                (var xmlMapping, var xmlItems) = await CreateDISBSMappingXML(db, viewId, forPreviousYear,
                    lockInfo, roles).ConfigureAwait(false);

                // The mapping XML and the item XML are wrapped in one root list named "u". The
                // order of the two children follows the order they are added in.
                var xmlList = new XmlList("u");
                xmlList.Add(xmlMapping);
                xmlList.Add(xmlItems);
                // Formatting is turned off so the string carries no indentation or line breaks.
                var result = xmlList.ToXML().ToString(SaveOptions.DisableFormatting);

                Logger.TraceLeave(result);
                return result;
            }
            catch (Exception ex)
            {
                Logger.TraceLeave(ex);
                throw;
            }
        }

        /// <summary>
        ///     Asynchronously retrieves the XML representation of DISBS Split Mappings for a specified view.
        /// </summary>
        /// <param name="db">The database context to use for querying.</param>
        /// <param name="viewId">The ID of the DISBS view for which to retrieve the split mappings.</param>
        /// <param name="lockInfo">Information about any locks.</param>
        /// <param name="roles">Roles allowed to access the data.</param>
        /// <returns>A task that represents the asynchronous operation, containing the XML string representation of the DISBS Split Mappings.</returns>
        public static async Task<string> GetDISBSSplitMappingXML(IRenveFenDbContext db, int viewId,
            LockInfo lockInfo, params string[] roles)
        {
            Logger.TraceEnter(db, viewId, lockInfo, roles);

            try
            {
                (var xmlMapping, var xmlItems) =
                    await CreateDISBSSplitMappingXML(db, viewId, lockInfo, roles).ConfigureAwait(false);

                // This uses the same "u" wrapper and child order as the mapping XML, so both
                // results share one shape.
                var xmlList = new XmlList("u");
                xmlList.Add(xmlMapping);
                xmlList.Add(xmlItems);
                var result = xmlList.ToXML().ToString(SaveOptions.DisableFormatting);

                Logger.TraceLeave(result);
                return result;
            }
            catch (Exception e)
            {
                Logger.TraceLeave(e);
                throw;
            }
        }

        /// <summary>
        /// Retrieves the XML representation of a DISBS View.
        /// </summary>
        /// <param name="db">The database context.</param>
        /// <param name="serverVersionInfoService">The service to get server version info.</param>
        /// <param name="taxPeriodID">The tax period ID.</param>
        /// <param name="viewId">The view ID.</param>
        /// <param name="split">A boolean indicating whether to split the view.</param>
        /// <param name="curType">The currency type.</param>
        /// <param name="reportingCurrencyID">The reporting currency ID.</param>
        /// <param name="disbsType">The DISBS type.</param>
        /// <param name="lockInfo">The lock information.</param>
        /// <param name="roles">The roles.</param>
        /// <returns>A string containing the XML representation of the DISBS View.</returns>
        public static async Task<string> GetDISBSXML(IRenveFenDbContext db, IServerVersionInfoService serverVersionInfoService,
            int taxPeriodID, int viewId, bool split, CurrencyType curType, int? reportingCurrencyID, DISBSType disbsType,
            LockInfo lockInfo, params string[] roles)
        {
            Logger.TraceEnter(db, serverVersionInfoService, taxPeriodID, viewId, split, curType, reportingCurrencyID,
                disbsType, lockInfo, roles);
            try
            {
                (var xmlList, var grid) = await CreateDISBSXML(db, serverVersionInfoService, taxPeriodID, viewId, split,
                    curType, reportingCurrencyID, disbsType, lockInfo, roles).ConfigureAwait(false);

                // The view XML is added first and the grid second, under one "u" root.
                var xmlResult = new XmlList("u");
                xmlResult.Add(xmlList);
                xmlResult.Add(grid);
                var result = xmlResult.ToXML().ToString(SaveOptions.DisableFormatting);

                Logger.TraceLeave(result);
                return result;
            }
            catch (Exception e)
            {
                Logger.TraceLeave(e);
                throw;
            }
        }
        #endregion
    }
}
