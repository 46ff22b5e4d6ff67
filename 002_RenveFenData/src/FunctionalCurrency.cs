/*
 * A Currency whose only difference is the element name "fc", given to the protected Currency
 * constructor; its fields and ToString all come from Currency.
 */
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;

namespace RenveFen.Data
{
	/// ------------------------------------------------------------------------
	/// <summary>
	///     Contains details of a specific Functional Currency.
	/// </summary>
	/// ------------------------------------------------------------------------
	public class FunctionalCurrency : Currency
	{
		public FunctionalCurrency()
		: base("fc")
		{
		}

		private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(FunctionalCurrency));
	}
}
