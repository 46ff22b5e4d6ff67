/*
 * A Currency whose only difference is the element name "rc", passed through the protected
 * constructor; its fields and ToString come from Currency.
 */
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;

namespace RenveFen.Data
{
	/// ------------------------------------------------------------------------
	/// <summary>
	///     Contains details of a specific Reporting Currency.
	/// </summary>
	/// ------------------------------------------------------------------------
	public class ReportingCurrency : Currency
	{
		public ReportingCurrency()
		: base("rc")
		{
		}

		private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(ReportingCurrency));
	}
}
