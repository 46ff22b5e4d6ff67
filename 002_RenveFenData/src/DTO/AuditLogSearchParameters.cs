/*
 * Holds a fixed set of audit log search filters: an optional start and end date, entity names,
 * user ids and primary key values. All fields are readonly and set only in the constructor, which
 * replaces null collections with empty ones, so the properties never return null collections.
 */
using System;
using System.Collections.Generic;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data.DTO
{
	public class AuditLogSearchParameters
	{
		#region Fields
		private static LoggerAdapter _logger = LogManagerAdapter.GetLogger(typeof(AuditLogSearchParameters));
		private readonly DateTime? _startDate;
		private readonly DateTime? _endDate;
		private readonly IEnumerable<string> _includeEntities;
		private readonly IEnumerable<int> _includeUsers;
		/// <summary>
		/// The dictionary passed in is kept as given, without copying; keys are strings and values
		/// are untyped objects.
		/// </summary>
		private readonly IReadOnlyDictionary<string, object> _primaryKeyValues;
		#endregion

		#region Constructor
		public AuditLogSearchParameters(
			DateTime? startDate, 
			DateTime? endDate, 
			IEnumerable<string> includeEntities,
			IEnumerable<int> includeUsers,
			IReadOnlyDictionary<string, object> primaryKeyValues)
		{
			_startDate = startDate;
			_endDate = endDate;
			// A null argument becomes an empty collection, so passing null for includeEntities
			// gives an empty list that callers can enumerate without a null check.
			_includeEntities = includeEntities ?? new List<string>();
			_includeUsers = includeUsers ?? new List<int>();
			_primaryKeyValues = primaryKeyValues ?? new Dictionary<string, object>();
		}
		#endregion

		#region Properties
		public DateTime? StartDate
		{
			get
			{
				return _startDate;
			}
		}

		public DateTime? EndDate
		{
			get
			{
				return _endDate;
			}
		}

		public IEnumerable<string> IncludeEntities
		{
			get
			{
				return _includeEntities;
			}
		}

		public IEnumerable<int> IncludeUsers
		{
			get
			{
				return _includeUsers;
			}
		}

		public IReadOnlyDictionary<string, object> PrimaryKeyValues
		{
			get
			{
				return _primaryKeyValues;
			}
		}
		#endregion
	}
}
