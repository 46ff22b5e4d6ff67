/*
 * Bundles the callbacks and settings a generic collection editor needs to load, create, save and
 * delete DtoBase records. The public methods forward to delegates supplied by a constructor, or
 * set through the protected setters by a derived class. GetDataAsync also refreshes the shared
 * Items list, so callers read Items only after a load. The lookup list and the same-target test
 * fall back to defaults when none are given.
 */
using DevExpress.XtraBars.Ribbon;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data.DTO.CarbonX;
using DeleteObjectResult = RenveFen.Data.DeleteObjectResult;

namespace RenveFen.Client.UserControls.Generic
{
    public class GenericCollectionEditorParameters
    {
        /// <summary>
        /// Protected so a derived class can assign its own ribbon callback after using the
        /// parameterless constructor.
        /// </summary>
        protected Func<RibbonBarManager, GenericActions, Action<DtoBase>> ribbonCustomisation;
        private readonly IEnumerable<GenericLookupInfo> lookups;

        /// <summary>
        /// Not readonly, because the protected getDataAsync, saveAllObjectsAsync and
        /// deleteObjectAsync setters replace these three delegates after construction.
        /// </summary>
        private Func<Task<IEnumerable<DtoBase>>> _getDataAsync;
        private readonly Func<DtoBase> _initNewObject;
        private Func<IEnumerable<DtoBase>, bool, Task<IEnumerable<DtoBase>>> _saveAllObjectsAsync;
        private Func<DtoBase, Task<DeleteObjectResult?>> _deleteObjectAsync;
        /// <summary>
        /// Holds either the caller's comparison or a default built in the constructor;
        /// HasSameTarget only invokes it.
        /// </summary>
        private readonly Func<GenericCollectionEditorParameters, bool> _hasSameTarget;
        private readonly ListMode _listMode;
        private readonly string _itemName;
        private bool _useDisplayColumns;
        private string _displayColumnsLabel;
        private readonly object _tag;
        private readonly string _windowTitle;

        public Func<RibbonBarManager, GenericActions, Action<DtoBase>> RibbonCustomisation
        {
            get
            {
                return this.ribbonCustomisation;
            }
        }

        public IEnumerable<GenericLookupInfo> Lookups
        {
            get
            {
                return this.lookups;
            }
        }

        public ListMode ListMode
        {
            get
            {
                return this._listMode;
            }
        }

        /// <summary>
        /// For the typed wrapper GenericCollectionEditorParameters&lt;TDto&gt;, whose constructor sets the untyped delegates
        /// below from its typed ones; two such parameter sets share a target when they are for the same record type.
        /// </summary>
        protected GenericCollectionEditorParameters()
        {
            this._listMode = ListMode.Editable;
            this.lookups = new List<GenericLookupInfo>();
            this._hasSameTarget = (GenericCollectionEditorParameters parameters) => parameters.GetType() == this.GetType();
        }

        /// <summary>
        /// These write-only setters let a derived class swap in untyped adapters of its typed
        /// delegates.
        /// </summary>
        protected Func<Task<IEnumerable<DtoBase>>> getDataAsync { set => this._getDataAsync = value; }
        protected Func<IEnumerable<DtoBase>, bool, Task<IEnumerable<DtoBase>>> saveAllObjectsAsync { set => this._saveAllObjectsAsync = value; }
        protected Func<DtoBase, Task<DeleteObjectResult?>> deleteObjectAsync { set => this._deleteObjectAsync = value; }

        /// <summary>
        /// This overload takes no item name, lookups, ribbon callback, save delegate or delete
        /// delegate, and leaves them unset. Only getDataAsync and initNewObject are required and
        /// throw ArgumentNullException when null.
        /// </summary>
        public GenericCollectionEditorParameters(
            Func<Task<IEnumerable<DtoBase>>> getDataAsync,
            Func<DtoBase> initNewObject,
            ListMode listMode = ListMode.Editable,
            Func<GenericCollectionEditorParameters, bool> hasSameTarget = null,
            object tag = null,
            string windowTitle = null)
        {
            this._listMode = listMode;
            this._tag = tag;
            this._windowTitle = windowTitle;

            this._getDataAsync = getDataAsync ?? throw new ArgumentNullException(nameof(getDataAsync));
            this._initNewObject = initNewObject ?? throw new ArgumentNullException(nameof(initNewObject));
            // The default calls InitNewObject on both parameter sets, which builds two fresh
            // objects per comparison. It matches when those objects have the same runtime type,
            // for example two editors whose factories both return the same DTO class.
            this._hasSameTarget = hasSameTarget ?? ((GenericCollectionEditorParameters parameters) =>
                this.InitNewObject().GetType() == parameters.InitNewObject().GetType());
        }

        /// <summary>
        /// All four data delegates are required. The null checks run before the lookup check, so a
        /// missing delegate is reported first.
        /// </summary>
        public GenericCollectionEditorParameters(
            string itemName,
            Func<Task<IEnumerable<DtoBase>>> getDataAsync,
            Func<DtoBase> initNewObject,
            Func<IEnumerable<DtoBase>, bool, Task<IEnumerable<DtoBase>>> saveAllObjectsAsync,
            Func<DtoBase, Task<DeleteObjectResult?>> deleteObjectAsync,
            ListMode listMode = ListMode.Editable,
            Func<GenericCollectionEditorParameters, bool> hasSameTarget = null,
            object tag = null,
            Func<RibbonBarManager, GenericActions, Action<DtoBase>> ribbonCustomisation = null,
            IEnumerable<GenericLookupInfo> lookups = null,
            string windowTitle = null)
        {
            this._itemName = itemName;
            this._listMode = listMode;
            this._tag = tag;
            this.ribbonCustomisation = ribbonCustomisation;
            this._windowTitle = windowTitle;
            // A null lookups argument becomes an empty list, so Lookups is never null after this
            // overload.
            this.lookups = lookups ?? new List<GenericLookupInfo>();

            this._hasSameTarget = hasSameTarget ?? ((GenericCollectionEditorParameters parameters) =>
                this.InitNewObject().GetType() == parameters.InitNewObject().GetType());
            this._getDataAsync = getDataAsync ?? throw new ArgumentNullException(nameof(getDataAsync));
            this._initNewObject = initNewObject ?? throw new ArgumentNullException(nameof(initNewObject));
            this._saveAllObjectsAsync = saveAllObjectsAsync ?? throw new ArgumentNullException(nameof(saveAllObjectsAsync));
            this._deleteObjectAsync = deleteObjectAsync ?? throw new ArgumentNullException(nameof(deleteObjectAsync));

            if (lookups != null)
            {
                // Flattens every lookup's FieldNames and groups equal names. For example, lookups
                // over {"A","B"} and {"B"} give group "B" with count 2, so construction fails.
                if (lookups.SelectMany(x => x.FieldNames).GroupBy(x => x).Any(x => x.Count() > 1))
                    throw new ArgumentException("There are multiple lookups referring to the same field.");
            }
        }

        public string ItemName
        {
            get
            {
                return this._itemName;
            }
        }

        /// <summary>
        /// Neither constructor sets UseDisplayColumns or DisplayColumnsLabel, so they start as
        /// false and null until a caller assigns them.
        /// </summary>
        public bool UseDisplayColumns
        {
            get
            {
                return this._useDisplayColumns;
            }
            set
            {
                this._useDisplayColumns = value;
            }
        }

        public string DisplayColumnsLabel
        {
            get
            {
                return this._displayColumnsLabel;
            }
            set
            {
                this._displayColumnsLabel = value;
            }
        }

        /// <summary>The rows the list holds: those last read by <see cref="GetDataAsync"/>.</summary>
        public IList<DtoBase> Items { get; } = new List<DtoBase>();

        /// <summary>
        /// Awaits the loader once and materialises the result so it is enumerated only once. A null
        /// result becomes an empty list. Items is cleared and refilled from the same rows that are
        /// returned.
        /// </summary>
        public async Task<IEnumerable<DtoBase>> GetDataAsync()
        {
            var rows = (await this._getDataAsync())?.ToList() ?? new List<DtoBase>();
            Items.Clear();
            foreach (var row in rows) Items.Add(row);
            return rows;
        }

        public DtoBase InitNewObject()
        {
            return this._initNewObject();
        }

        /// <summary>
        /// Wraps the single item in a one-element list and passes deleteMissingObjects as false, so
        /// no other records are removed. It returns the first saved object, and First throws
        /// InvalidOperationException if the delegate returns an empty sequence.
        /// </summary>
        public async Task<DtoBase> SaveObjectAsync(DtoBase item)
        {
            var savedItems = await this._saveAllObjectsAsync(new List<DtoBase> { item }, false);
            return savedItems.First();
        }

        /// <summary>
        /// Passes deleteMissingObjects through unchanged, so what the flag does depends on the
        /// supplied delegate.
        /// </summary>
        public async Task<IEnumerable<DtoBase>> SaveAllObjectsAsync(IEnumerable<DtoBase> items, bool deleteMissingObjects)
        {
            return await this._saveAllObjectsAsync(items, deleteMissingObjects);
        }

        /// <summary>
        /// A null result comes straight from the delegate and is returned as is.
        /// </summary>
        public async Task<DeleteObjectResult?> DeleteObject(DtoBase item)
        {
            return await this._deleteObjectAsync(item);
        }

        public bool HasSameTarget(GenericCollectionEditorParameters parameters)
        {
            return this._hasSameTarget(parameters);
        }

        /// <summary>
        /// Tag and WindowTitle are fixed at construction and can be null.
        /// </summary>
        public object Tag
        {
            get
            {
                return this._tag;
            }
        }
        public string WindowTitle
        {
            get
            {
                return this._windowTitle;
            }
        }
    }
}
