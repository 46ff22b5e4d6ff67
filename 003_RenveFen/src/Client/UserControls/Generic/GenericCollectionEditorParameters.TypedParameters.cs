/*
 * Adapts the untyped collection-editor parameters to one DTO type. Callers pass in and get back
 * TDto, while every delegate handed to the base works on DtoBase. Results going out are cast to
 * TDto, and items coming in are cast back, so an element of another type throws
 * InvalidCastException where the cast runs.
 */
namespace RenveFen.Client.UserControls.Generic
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using DevExpress.XtraBars.Ribbon;
    using RenveFen.Data.DTO.CarbonX;
    using DeleteObjectResult = RenveFen.Data.DeleteObjectResult;

    public class GenericCollectionEditorParameters<TDto>
        : GenericCollectionEditorParameters
        where TDto : DtoBase
    {
        public async Task<IEnumerable<TDto>> GetDataAsync()
        {
            // Cast is deferred, so an element that is not a TDto throws only when the caller
            // enumerates the result, not here.
            IEnumerable<TDto> items = (await base.GetDataAsync()).Cast<TDto>();
            return items;
        }

        public async Task<TDto> SaveObjectAsync(TDto item)
        {
            // A direct cast: a null result passes through, and a result of another type throws at
            // once.
            TDto savedItem = (TDto)(await base.SaveObjectAsync(item));
            return savedItem;
        }

        public async Task<DeleteObjectResult?> DeleteObject(TDto item)
        {
            return await base.DeleteObject(item);
        }

        /// <summary>
        /// Typed list parameters: a description (the item name), how to read the list, make a new row, save the list (with
        /// whether rows missing from it are deleted) and delete a row; the list mode, a same-target test and a context key
        /// (the tag) and lookups as the base takes them.
        /// </summary>
        public GenericCollectionEditorParameters(
            string description,
            Func<Task<IEnumerable<TDto>>> getCollection,
            Func<TDto> addNew,
            Func<IEnumerable<TDto>, bool, Task<IEnumerable<TDto>>> save,
            Func<TDto, Task<DeleteObjectResult?>> delete,
            ListMode listMode = ListMode.Editable,
            Func<GenericCollectionEditorParameters, bool> save2 = null,
            object contextKey = null,
            IEnumerable<GenericLookupInfo> lookups = null)
            : base(description,
                async () => (await getCollection()).Cast<DtoBase>(),
                () => addNew(),
                async (items, deleteMissingItems) => (await save(items.Cast<TDto>(), deleteMissingItems)).Cast<DtoBase>(),
                dto => delete((TDto)dto),
                listMode, save2, contextKey, null, lookups)
        {
        }

        /// <summary>
        /// Sets the base's delegate fields directly rather than through the base constructor, so
        /// description, list mode and lookups keep whatever the base's parameterless constructor
        /// gives them.
        /// </summary>
        public GenericCollectionEditorParameters(
            Func<Task<IEnumerable<TDto>>> getDataAsync,
            Func<IEnumerable<TDto>, bool, Task<IEnumerable<TDto>>> saveAllObjectsAsync,
            Func<TDto, Task<DeleteObjectResult?>> deleteObjectAsync,
            Func<RibbonBarManager, GenericActions, Action<TDto>?>? ribbonCustomisation = null)
        {
            this.getDataAsync = async () => await getDataAsync();
            // Items from the base are cast lazily, so the wrapped delegate meets a wrong-typed
            // item only when it enumerates.
            this.saveAllObjectsAsync = async (items, deleteMissingItems)
                => await saveAllObjectsAsync(items.Cast<TDto>(), deleteMissingItems);
            this.deleteObjectAsync = async (dto) => await deleteObjectAsync((TDto)dto);
            this.ribbonCustomisation = (manager, genericActions) =>
            {
                var value = ribbonCustomisation?.Invoke(manager, genericActions);
                // A null action stays null instead of becoming a wrapper. Otherwise the DtoBase
                // argument is cast to TDto before the call.
                return value != null ? (dto) => value((TDto)dto) : null;
            };
        }
    }
}
