using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Threading.Tasks;
using RenveFen.Data.DTO.CarbonX;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;

namespace RenveFen.UserControls.Generic
{
	/// <summary>
	/// Describes one lookup drop-down: which fields use it, which members to bind, and how to load
	/// its rows.
	/// </summary>
	public class GenericLookupInfo
	{
		private static LoggerAdapter LOGG = LogManagerAdapter.GetLogger(typeof(GenericLookupInfo));
		public string KeyMember { get { using var traceScope = LOGG.DebugTrace(); return _keyMember; } }
		public string ValueMember { get { using var traceScope = LOGG.DebugTrace(); return _valueMember; } }
		public string DisplayMember { get { using var traceScope = LOGG.DebugTrace(); return _displayMember; } }
		public IEnumerable<string> FieldNames { get { using var traceScope = LOGG.DebugTrace(); return _fieldNames; } }
		public IReadOnlyDictionary<string, string> DisplayColumns { get { using var traceScope = LOGG.DebugTrace(); return _displayColumns; } }

		private IEnumerable<object> _lookupCollection;
		private readonly Func<Task<IEnumerable<object>>> _lookupFunc;
		private readonly string _keyMember;
		private readonly string _valueMember;
		private readonly string _displayMember;
		private readonly IReadOnlyDictionary<string, string> _displayColumns;
		private readonly IEnumerable<string> _fieldNames;


		/// <summary>
		/// Constructor for accessing the data used for a look-up property
		/// </summary>
		/// <param name="fieldNames">The properties for which we need look-up data, e.g. "CountryId", "BusinessUnitId", etc.</param>
		/// <param name="lookupFunc">How to obtain the lookup data, e.g. "MyDataAccess.Countries.AsEnumerable()"</param>
		/// <param name="displayMember">the property in the DTO/BO used to display the data in the row when it is selected, eg "Name"</param>
		/// <param name="valueMember">actualy the Id, or Guid (replaces the id when the row is selected)</param>
		/// <param name="keyMember">the property to find for this row (may be the same as the value member)</param>
		/// <param name="displayColumns">This is a dictionary of column names and titles. Normally you will only need to tell the control which columns it should display.
		///		If you need to show something more, then you should include that in this call.
		///	</param>
		public GenericLookupInfo(
			IEnumerable<string> fieldNames,
			Func<Task<IEnumerable<object>>> lookupFunc,
			string displayMember = nameof(DtoBase.Name),
			string valueMember = nameof(DtoBase.Id),
			string keyMember = nameof(DtoBase.Id),
			IDictionary<string, string> displayColumns = null)
		{
			using var traceScope = LOGG.DebugTrace(new { fieldNames, lookupFunc, displayMember, valueMember, keyMember, displayColumns });
			try
			{
				_fieldNames = fieldNames;
				_lookupFunc = lookupFunc;
				_displayMember = displayMember;
				_valueMember = valueMember;
				_keyMember = keyMember;
				// A null displayColumns becomes an empty read-only dictionary, so DisplayColumns
				// is never null; the wrapper is not a copy, so later changes to the caller's
				// dictionary show through.
				_displayColumns = new ReadOnlyDictionary<string, string>(displayColumns ?? new Dictionary<string, string>());
			}
			catch (Exception e)
			{
				throw;
			}
		}

		/// <summary>
		/// Retrieves all of the lookup data we need, e.g. Countries, Base Periods, Plants, Institutes, etc.
		/// </summary>
		public async Task<IEnumerable<object>> GetLookupDataAsync()
		{
			using var traceScope = LOGG.DebugTrace();
			try
			{
				// The list is loaded on the first call and reused after that. If the loader
				// throws, nothing is cached and the next call tries again. Two calls overlapping
				// before the first load finishes can each run the loader.
				var lookup = _lookupCollection ?? (_lookupCollection = new List<object>(await _lookupFunc()));
				return lookup;
			}
			catch (Exception e)
			{
				throw;
			}
		}
	}
}
