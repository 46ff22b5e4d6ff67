/*
 * Holds the DTO a generic editor is working on, the init, save and delete callbacks that act on
 * it, and a snapshot used to roll edits back. Both constructors clone the target into that
 * snapshot. InitNewObject, the action returned by SaveObjectAsync and
 * ResetTargetObjectToBeforeEdit all replace the target through the private setter, which raises
 * TargetObjectChanged. Only the action from a save also refreshes the snapshot.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using RenveFen.Data.DTO.CarbonX;

namespace RenveFen.UserControls.Generic
{
    public class GenericEditorParameters
    {
        #region SETTERS
        private DtoBase _targetObject;
        public DtoBase TargetObject
        {
            get
            {
                return _targetObject;
            }
            private set
            {
                // The event fires only when != reports a different value, so assigning the current
                // object again stays silent.
                if (value != _targetObject)
                {
                    _targetObject = value;
                    OnRaiseTargetObjectChanged();
                }
            }
        }

        public event EventHandler TargetObjectChanged;

        protected virtual void OnRaiseTargetObjectChanged()
        {
            TargetObjectChanged?.Invoke(this, EventArgs.Empty);
        }

        private DtoBase TargetObjectBeforeEdit;
        private readonly IReadOnlyList<GenericLookupInfo> _lookups;
        #endregion

        public GenericEditorParameters(
            DtoBase targetObject,
            GenericCollectionEditorParameters collectionEditorParameters)
        {
            // These delegates are bound to the collectionEditorParameters instance, so every later
            // init, save or delete call runs on that object.
            _initNewObject = new Func<DtoBase>(collectionEditorParameters.InitNewObject);
            _saveObjectAsync = new Func<DtoBase, Task<DtoBase>>(collectionEditorParameters.SaveObjectAsync);
            _deleteObject = new Func<DtoBase, Task<DeleteObjectResult?>>(collectionEditorParameters.DeleteObject);

            TargetObject = targetObject ?? throw new ArgumentNullException(nameof(targetObject));
            // The snapshot comes from Clone instead of being stored by reference, so
            // ResetTargetObjectToBeforeEdit has a separate object to restore from.
            TargetObjectBeforeEdit = (DtoBase)TargetObject.Clone();

            // Copying into a new list means later changes to the caller's collection do not show
            // through Lookups; a null collection gives an empty list.
            _lookups = collectionEditorParameters.Lookups == null
                    ? new List<GenericLookupInfo>().AsReadOnly()
                    : new List<GenericLookupInfo>(collectionEditorParameters.Lookups).AsReadOnly();
        }

        private readonly Func<DtoBase> _initNewObject;
        private readonly Func<DtoBase, Task<DtoBase>> _saveObjectAsync;
        private readonly Func<DtoBase, Task<DeleteObjectResult?>> _deleteObject;

        public GenericEditorParameters(
            DtoBase targetObject,
            Func<DtoBase> initNewObject,
            Func<DtoBase, Task<DtoBase>> saveObjectAsync,
            Func<DtoBase, Task<DeleteObjectResult?>> deleteObject,
            IEnumerable<GenericLookupInfo> lookups = null)
        {
            TargetObject = targetObject ?? throw new ArgumentNullException(nameof(targetObject));
            TargetObjectBeforeEdit = (DtoBase)TargetObject.Clone();

            _initNewObject = initNewObject ?? throw new ArgumentNullException(nameof(initNewObject));
            _saveObjectAsync = saveObjectAsync ?? throw new ArgumentNullException(nameof(saveObjectAsync));
            _deleteObject = deleteObject ?? throw new ArgumentNullException(nameof(deleteObject));

            _lookups = lookups == null ? new List<GenericLookupInfo>().AsReadOnly() : new List<GenericLookupInfo>(lookups).AsReadOnly();
        }

        private bool _confirmDeletions;

        public bool ConfirmDeletions { get => _confirmDeletions; set => _confirmDeletions = value; }

        public void InitNewObject()
        {
            // The snapshot is left as it was, so a reset after this returns to the object held
            // before the new one.
            TargetObject = _initNewObject.Invoke();
        }

        public async Task<(DtoBase savedObject, Action resetTarget)> SaveObjectAsync(DtoBase targetObject)
        {
            DtoBase savedObject = await _saveObjectAsync.Invoke(targetObject);

            // Saving does not touch TargetObject; the caller invokes the returned action to adopt
            // the saved object and take a fresh snapshot of it.
            return (savedObject, () => SetTarget(savedObject));
        }

        private void SetTarget(DtoBase savedObject)
        {
            TargetObject = savedObject;
            TargetObjectBeforeEdit = (DtoBase)TargetObject.Clone();
        }

        public void ResetTargetObjectToBeforeEdit()
        {
            // Cloning again keeps the snapshot separate, so the reset can be repeated after
            // further edits.
            TargetObject = (DtoBase)TargetObjectBeforeEdit.Clone();
        }

        public async Task<DeleteObjectResult?> DeleteObjectAsync()
        {
            // Deletes the current target, not the snapshot, and leaves TargetObject unchanged
            // afterwards.
            return await _deleteObject.Invoke(TargetObject);
        }

        public IReadOnlyList<GenericLookupInfo> Lookups => _lookups;
    }
}
