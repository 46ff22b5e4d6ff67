/*
 * Holds the object a generic editor is working on, together with the delegates that create, save
 * and delete it, and raises TargetObjectChanged when the target reference is replaced. Each
 * constructor keeps a clone of the target as a snapshot so that edits can be undone with
 * ResetTargetObjectToBeforeEdit. Saving leaves the target alone and returns a callback that
 * installs the saved object and takes a new snapshot. Lookups are copied into a read-only list,
 * which is empty when none are given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;    
using RenveFen.Data.DTO.CarbonX;
using DeleteObjectResult = RenveFen.Data.DeleteObjectResult;

namespace RenveFen.Client.UserControls.Generic {

	public class GenericEditorParameters {

		public event EventHandler TargetObjectChanged;

		private readonly Func<DtoBase> _initNewObject;
		private readonly Func<DtoBase, Task<DtoBase>> _saveObjectAsync;
		private readonly Func<DtoBase, Task<DeleteObjectResult?>> _deleteObject;
		private DtoBase _targetObject;
		/// <summary>
		/// Snapshot used for reset; it is only read through Clone, so edits to the live target
		/// never reach it.
		/// </summary>
		private DtoBase TargetObjectBeforeEdit;
        public DtoBase TargetObject {
			get {
                return _targetObject;
            }
			private set {
				// Only a different reference raises the event, so a save delegate that returns the
				// same instance it was given changes nothing visible.
				if (!ReferenceEquals(value, _targetObject)) {
                    _targetObject = value;
                    OnRaiseTargetObjectChanged();
                }
			}
        }
        private readonly IReadOnlyList<GenericLookupInfo> _lookups;

		public GenericEditorParameters(DtoBase targetObject, GenericCollectionEditorParameters collectionEditorParameters) {
            _initNewObject = collectionEditorParameters.InitNewObject;
            _saveObjectAsync = collectionEditorParameters.SaveObjectAsync;
            _deleteObject = collectionEditorParameters.DeleteObject;
			// No handler can be attached yet, so this first assignment raises nothing observable.
			TargetObject = targetObject ?? throw new ArgumentNullException(nameof(targetObject));
            TargetObjectBeforeEdit = (DtoBase)TargetObject.Clone();
            // Copying with ToList means later changes to the source sequence do not show through.
            _lookups = collectionEditorParameters.Lookups?.ToList().AsReadOnly() 
                ?? new List<GenericLookupInfo>().AsReadOnly();

        }
        public GenericEditorParameters(DtoBase targetObject, Func<DtoBase> initNewObject, Func<DtoBase, Task<DtoBase>> saveObjectAsync, 
            Func<DtoBase, Task<DeleteObjectResult?>> deleteObject, IEnumerable<GenericLookupInfo> lookups = null) {
			TargetObject = targetObject ?? throw new ArgumentNullException(nameof(targetObject));
            TargetObjectBeforeEdit = (DtoBase)TargetObject.Clone();
            _initNewObject = initNewObject ?? throw new ArgumentNullException(nameof(initNewObject));
            _saveObjectAsync = saveObjectAsync ?? throw new ArgumentNullException(nameof(saveObjectAsync));
            _deleteObject = deleteObject ?? throw new ArgumentNullException(nameof(deleteObject));
            _lookups = lookups?.ToList().AsReadOnly() ?? new List<GenericLookupInfo>().AsReadOnly();
        }
		public IReadOnlyList<GenericLookupInfo> Lookups {
            get {
                return _lookups;
            }
        }
		public void InitNewObject() {
			// The snapshot is left as it was, so a reset after this goes back to the previous
			// object's state.
			TargetObject = _initNewObject();
        }
        // 保存过程可能是异步的（为了保存到数据库），所以 await 后把任务返回的结果（savedObject）连同一个委托返回，
		// 该委托交由调用者在更新各控件状态时调用，以把 savedObject 设为目标对象。
        public async Task<(DtoBase savedObject, Action SetTarget)> SaveObjectAsync(DtoBase targetObject) {
			var savedObject = await _saveObjectAsync(targetObject);

            return (savedObject, () => SetTarget(savedObject));
        }
        void SetTarget(DtoBase savedObject){
			TargetObject = savedObject;
            // Re-snapshotting after the save makes a later reset return to the saved state.
            TargetObjectBeforeEdit = (DtoBase)TargetObject.Clone();
        }
        public void ResetTargetObjectToBeforeEdit() {
            // A fresh clone always differs by reference, so the event always fires and the
            // snapshot stays reusable.
            TargetObject = (DtoBase)TargetObjectBeforeEdit.Clone();
        }
		public async Task<DeleteObjectResult?> DeleteObjectAsync() {
            // The target is still set after deletion.
            return await _deleteObject(TargetObject);
        }
        protected virtual void OnRaiseTargetObjectChanged() {
			TargetObjectChanged?.Invoke(this, EventArgs.Empty);
		}
		private bool _confirmDeletions;
		public bool ConfirmDeletions {
            get {
                return _confirmDeletions;
            }
			set {
                _confirmDeletions = value;
			}
        }
    }
}
