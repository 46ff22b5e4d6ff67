/*
 * Bundles three caller-supplied delegates and exposes them read-only, so generic UI code can get
 * the selected DTO, reload data asynchronously and check for unsaved changes through one object.
 */
#nullable enable

using System;
using System.Threading.Tasks;

using RenveFen.Data.DTO.CarbonX;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.UserControls.Generic
{
    public class GenericActions
    {
        private readonly Func<DtoBase?> getSelectedObject;
        private readonly Func<Task<bool>> reloadDataAsync;
        private readonly Func<bool> getIsDirty;

        public GenericActions(
            Func<DtoBase?> getSelectedObject,
            Func<Task<bool>> reloadDataAsync,
            Func<bool> getIsDirty)
        {
            this.getSelectedObject = getSelectedObject;
            this.reloadDataAsync = reloadDataAsync;
            this.getIsDirty = getIsDirty;
        }

        /// <summary>
        /// Returns the delegate itself rather than its result, so each call yields the current
        /// selection, not a snapshot.
        /// </summary>
        public Func<DtoBase?> GetSelectedObject { get => getSelectedObject; }

        public Func<Task<bool>> ReloadDataAsync { get => reloadDataAsync; }

        public Func<bool> GetIsDirty { get => getIsDirty; }

        /// <summary>
        /// One logger per type, shared by all instances.
        /// </summary>
        private static LoggerAdapter log =
            LogManagerAdapter.GetLogger(typeof(GenericActions));
    }
}
