/*
 * Describes a lookup source for a generic editor: the field names it serves, which members supply
 * key, value and display text, and an optional map of display columns. The loader delegate runs on
 * the first GetLookupDataAsync call, and its copied result is returned on every later call. A
 * generic subclass lets field names be given as typed property expressions. ItemSavedEventArgs
 * carries a saved DTO to event handlers.
 */
using MoreLinq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using RenveFen.Data.DTO.CarbonX;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;

namespace RenveFen.Client.UserControls.Generic
{
    public class GenericLookupInfo
    {
        /// <summary>
        /// Null until the first successful load. After that it holds the copied result, so an empty
        /// result is also cached and the loader is not called again.
        /// </summary>
        private IEnumerable<object> _lookupCollection;
        private readonly Func<Task<IEnumerable<object>>> _lookupFunc;
        private readonly string _keyMember;
        private readonly string _valueMember;
        private readonly string _displayMember;
        private readonly IReadOnlyDictionary<string, string> _displayColumns;
        private readonly IEnumerable<string> _fieldNames;

        public string KeyMember => _keyMember;

        public string ValueMember => _valueMember;

        public string DisplayMember => _displayMember;

        public IReadOnlyDictionary<string, string> DisplayColumns => 
            _displayColumns;

        /// <summary>
        /// Turns each property expression into its property name, using the GetPropertyInfo
        /// extension. The names are materialized into a list once before the string overload runs.
        /// </summary>
        public GenericLookupInfo(
            IEnumerable<Expression<Func<DtoBase, object>>> fieldNames,
            Func<Task<IEnumerable<object>>> lookupFunc, string displayMember = "Name", string valueMember = "Id", string keyMember = "Id", IDictionary<string, string> displayColumns = null) :
        this(
                fieldNames.Select(x => x.GetPropertyInfo().Name).ToList(),
                lookupFunc,
                displayMember,
                valueMember,
                keyMember,
                displayColumns ) { }

        public GenericLookupInfo(
            IEnumerable<string> fieldNames,
            Func<Task<IEnumerable<object>>> lookupFunc, 
            string displayMember = "Name", string valueMember = "Id", string keyMember = "Id", IDictionary<string, string> displayColumns = null)
        {
            _fieldNames = fieldNames;
            _lookupFunc = lookupFunc;

            _displayMember = displayMember;
            _valueMember = valueMember;
            _keyMember = keyMember;

            // A null map becomes an empty one. ReadOnlyDictionary wraps rather than copies, so
            // later changes to the caller's dictionary still show through DisplayColumns.
            _displayColumns = new ReadOnlyDictionary<string, string>(displayColumns ?? new Dictionary<string, string>());
        }

        public IEnumerable<string> FieldNames => _fieldNames;

        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(GenericLookupInfo));

        public async Task<IEnumerable<object>> GetLookupDataAsync()
        {
            // A cached empty list is non-null, so it also short-circuits here.
            if (_lookupCollection != null)
            {
                return _lookupCollection;
            }
             


            // Copies the loader's result into a List so a lazy query is not re-run from the cache.
            // If the loader returns null, the List constructor throws and the cache stays null, so
            // the next call tries again.
            _lookupCollection = new List<object>(
                    await _lookupFunc.Invoke()
                );

            return _lookupCollection;
        }
    }

    public class GenericLookupInfo<TDto> : GenericLookupInfo
        where TDto : DtoBase
    {
        public GenericLookupInfo(IEnumerable<Expression<Func<TDto, object>>> fieldNames,
            Func<Task<IEnumerable<object>>> lookupFunc,
            string displayMember = "Name",
            string valueMember = "Id",
            string keyMember = "Id",
            IDictionary<string, string> displayColumns = null) :
            base(fieldNames.Select(x => x.GetPropertyInfo().Name),
                lookupFunc,
                displayMember,
                valueMember,
                keyMember,
                displayColumns)
        { }
    }

    /// <summary>
    /// Passes the DTO that was just saved to handlers of a save event.
    /// </summary>
    public class ItemSavedEventArgs : EventArgs
    {
        public ItemSavedEventArgs(DtoBase targetItem)
        {
            TargetItem = targetItem;
        }

        public DtoBase TargetItem { get; }

        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(ItemSavedEventArgs));
    }
}
