/*
 * Holds one currency's code, name, reporting flag, optional conversion rate and local-override
 * flag, and renders them as a short display label.
 */
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;

namespace RenveFen.Data
{
	/// ------------------------------------------------------------------------
	/// <summary>
	///     Contains details of a generic Currency, both those applicable to this
	///     installation of RenveFen and otherwise.
	/// </summary>
	/// ------------------------------------------------------------------------
	public class Currency : XmlObject
	{
		public Currency()
		: this("curr")
		{
		}

		private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(Currency));

		public int ID;

		public string Code;

		public string Name;

		public bool IsReportingCurrency;

		public decimal? ConvertRate;

		public bool HasLocalCurrencyOverride;

		/// <summary>
		/// Lets a subclass pass its own element name to XmlObject in place of the "curr" used by
		/// the public constructor.
		/// </summary>
		protected Currency(string xmlElementName)
		: base(xmlElementName)
		{
		}

		public override string ToString()
		{
			// With Code "EUR", Name "Euro" and IsReportingCurrency true this gives "EUR: Euro
			// (R)"; when the flag is false the suffix is empty.
			var result = string.Format("{0}: {1}{2}",
				Code,
				Name,
				(IsReportingCurrency ? " (R)" : string.Empty)
			);
			return result;
		}
	}
}
