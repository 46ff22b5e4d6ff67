/*
 * A Currency whose only difference is the element name "dc", passed through the protected Currency
 * constructor; its fields and ToString all come from Currency.
 */
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;

namespace RenveFen.Data
{
	/// ------------------------------------------------------------------------
	/// <summary>
	///     Contains details of a specific Destination Currency.
	/// </summary>
	/// ------------------------------------------------------------------------
	public class DestinationCurrency : Currency
	{
		public DestinationCurrency()
		: base("dc")
		{
		}

		private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(DestinationCurrency));
	}
}
