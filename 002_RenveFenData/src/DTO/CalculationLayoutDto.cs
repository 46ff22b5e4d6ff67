/*
 * Carries a calculation layout's id, name and sequence number, fixed at construction and exposed
 * only through read-only properties.
 */
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data.DTO
{
	public class CalculationLayoutDto
	{
		#region Fields
		private static LoggerAdapter _logger = LogManagerAdapter.GetLogger(typeof(CalculationLayoutDto));
		private readonly long _id;
		private readonly string _name;
		private readonly int _sequence;
		#endregion

		#region Constructor
		public CalculationLayoutDto(long id, string name, int sequence)
		{
			_id = id;
			// The name is stored as given, so a null name passes through unchecked.
			_name = name;
			_sequence = sequence;
		}
		#endregion

		#region Properties
		public long Id
		{
			get
			{
				return _id;
			}
		}

		public string Name
		{
			get
			{
				return _name;
			}
		}

		public int Sequence
		{
			get
			{
				return _sequence;
			}
		}
		#endregion
	}
}
