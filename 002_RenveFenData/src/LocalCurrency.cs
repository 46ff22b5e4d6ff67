/*
 * A Currency whose only difference is the element name "lc", passed through the protected
 * constructor; its fields and ToString come from Currency.
 */
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;

namespace RenveFen.Data
{
	/// ------------------------------------------------------------------------
	/// <summary>
	///     Contains details of a specific Local Currency.
	/// </summary>
	/// ------------------------------------------------------------------------
	public class LocalCurrency : Currency
	{
		public LocalCurrency()
		: base("lc")
		{
		}

		private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(LocalCurrency));
	}
}
