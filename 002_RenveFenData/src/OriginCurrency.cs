/*
 * A Currency whose only difference is the element name "oc", passed through the protected
 * constructor; its fields and ToString come from Currency.
 */
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;

namespace RenveFen.Data
{
	/// ------------------------------------------------------------------------
	/// <summary>
	///     Contains details of a specific Origin Currency.
	/// </summary>
	/// ------------------------------------------------------------------------
	public class OriginCurrency : Currency
	{
		public OriginCurrency()
		: base("oc")
		{
		}

		private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(OriginCurrency));
	}
}
