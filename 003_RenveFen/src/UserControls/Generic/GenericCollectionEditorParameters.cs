/*
 * Bundles the callbacks and settings a generic collection editor needs: loading items, creating a
 * new item, saving, deleting, and optional ribbon customisation, lookups, tag and window title.
 * The short constructor stores only the load and create callbacks, so saving and deleting need an
 * instance built with the long one. Each public method just invokes or awaits its stored delegate.
 * HasSameTarget compares two parameter sets, by default through the runtime type of a freshly
 * created object from each.
 */
using RenveFen.Data.DTO.CarbonX;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DevExpress.XtraBars.Ribbon;

namespace RenveFen.UserControls.Generic
{
    public class GenericCollectionEditorParameters
    {
        #region Fields

        /// <summary>
        /// Given the ribbon manager and actions, returns a per-item action; stays null unless the
        /// long constructor receives one.
        /// </summary>
        private readonly Func<RibbonBarManager, GenericActions, System.Action<DtoBase>> _ribbonCustomisation;
        private readonly IEnumerable<GenericLookupInfo> _lookups;
        private readonly Func<Task<IEnumerable<DtoBase>>> _getDataAsync;
        private readonly Func<DtoBase> _initNewObject;
        private readonly Func<IEnumerable<DtoBase>, bool, Task<IEnumerable<DtoBase>>> _saveAllObjectsAsync;
        private readonly Func<DtoBase, Task<DeleteObjectResult?>> _deleteObjectAsync;
        /// <summary>
        /// Decides whether another parameter set edits the same kind of data.
        /// </summary>
        private readonly Func<GenericCollectionEditorParameters, bool> _hasSameTarget;
        private readonly ListMode _listMode;
        private readonly string _itemName;
        /// <summary>
        /// Unlike the readonly fields, these two are set after construction through their
        /// properties.
        /// </summary>
        private bool _useDisplayColumns;
        private string _displayColumnsLabel;
        private readonly object _tag;
        private readonly string _windowTitle;

        #endregion

        #region Properties

        public Func<RibbonBarManager, GenericActions, System.Action<DtoBase>> RibbonCustomisation => _ribbonCustomisation;
        public IEnumerable<GenericLookupInfo> Lookups => _lookups;
        public ListMode ListMode => _listMode;

        #endregion

        #region Constructors

        public GenericCollectionEditorParameters(
            Func<Task<IEnumerable<DtoBase>>> getDataAsync,
            Func<DtoBase> initNewObject,
            ListMode listMode = ListMode.Editable,
            Func<GenericCollectionEditorParameters, bool> hasSameTarget = null,
            object? tag = null,
            string? windowTitle = null)
        {
            _listMode = listMode;
            _tag = tag;
            _windowTitle = windowTitle;
            _getDataAsync = getDataAsync ?? throw new ArgumentNullException(nameof(getDataAsync));
            _initNewObject = initNewObject ?? throw new ArgumentNullException(nameof(initNewObject));
            // The default calls both factories on every comparison. For example, two instances
            // whose factories return the same DTO subclass match even when their loaders or tags
            // differ.
            _hasSameTarget = hasSameTarget ?? (parameters => InitNewObject().GetType() == parameters.InitNewObject().GetType());
        }

        public GenericCollectionEditorParameters(
            string itemName,
            Func<Task<IEnumerable<DtoBase>>> getDataAsync,
            Func<DtoBase> initNewObject,
            Func<IEnumerable<DtoBase>, bool, Task<IEnumerable<DtoBase>>> saveAllObjectsAsync,
            Func<DtoBase, Task<DeleteObjectResult?>> deleteObjectAsync,
            ListMode listMode = ListMode.Editable,
            Func<GenericCollectionEditorParameters, bool> hasSameTarget = null,
            object? tag = null,
            Func<RibbonBarManager, GenericActions, System.Action<DtoBase>> ribbonCustomisation = null,
            IEnumerable<GenericLookupInfo> lookups = null,
            string? windowTitle = null)
        {
            _itemName = itemName;
            _listMode = listMode;
            _tag = tag;
            _ribbonCustomisation = ribbonCustomisation;
            _windowTitle = windowTitle;
            // Substitutes an empty list so Lookups is not null here. The short constructor leaves
            // it null.
            _lookups = lookups ?? new List<GenericLookupInfo>();
            _hasSameTarget = hasSameTarget ?? (parameters => InitNewObject().GetType() == parameters.InitNewObject()!.GetType());
            _getDataAsync = getDataAsync ?? throw new ArgumentNullException(nameof(getDataAsync));
            _initNewObject = initNewObject ?? throw new ArgumentNullException(nameof(initNewObject));
            _saveAllObjectsAsync = saveAllObjectsAsync ?? throw new ArgumentNullException(nameof(saveAllObjectsAsync));
            _deleteObjectAsync = deleteObjectAsync ?? throw new ArgumentNullException(nameof(deleteObjectAsync));
            // Uses the raw argument, not the field, so the check is skipped when no lookups were
            // given.
            if (lookups is not null)
            {
                // Flattens every field name across all lookups and throws if any name repeats. For
                // example, lookups with fields {"X","Y"} and {"Y"} fail, and so does one lookup
                // listing "Y" twice.
                if (lookups.SelectMany(x => x.FieldNames).GroupBy(x => x).Any(x => x.Count() > 1))
                    throw new ArgumentException("There are multiple lookups referring to the same field.");
            }
        }

        public string ItemName => _itemName;

        public bool UseDisplayColumns
        {
            get => _useDisplayColumns;
            set => _useDisplayColumns = value;
        }

        public string DisplayColumnsLabel
        {
            get => _displayColumnsLabel;
            set => _displayColumnsLabel = value;
        }

        #endregion

        #region Methods

        public async Task<IEnumerable<DtoBase>> GetDataAsync()
        {
            return await _getDataAsync();
        }

        public DtoBase InitNewObject()
        {
            return _initNewObject();
        }

        public async Task<DtoBase> SaveObjectAsync(DtoBase item)
        {
            // Wraps the item in a one-element list, passes false for deleteMissingObjects, and
            // returns the first result. First throws InvalidOperationException if the delegate
            // returns an empty sequence.
            return (await _saveAllObjectsAsync(new List<DtoBase> { item }, false)).First();
        }

        public async Task<IEnumerable<DtoBase>> SaveAllObjectsAsync(IEnumerable<DtoBase> items, bool deleteMissingObjects)
        {
            return await _saveAllObjectsAsync(items, deleteMissingObjects);
        }

        public async Task<DeleteObjectResult?> DeleteObject(DtoBase item)
        {
            return await _deleteObjectAsync(item);
        }

        public bool HasSameTarget(GenericCollectionEditorParameters parameters)
        {
            // Delegates to either the caller's comparer or the type-based default set in the
            // constructor.
            return _hasSameTarget(parameters);
        }

        public object Tag => _tag;
        public string WindowTitle => _windowTitle;

        #endregion
    }
}
