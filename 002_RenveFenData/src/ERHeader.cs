using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;

namespace RenveFen.Data
{
	/// ------------------------------------------------------------------------
	/// <summary>
	///     Contains details of the header of an Exchange Rate.
	/// </summary>
	/// ------------------------------------------------------------------------
	public class ERHeader : XmlObject
	{
		/// <summary>
		/// Pairs an origin and a destination currency by identifier; dated rate items refer to this
		/// header.
		/// </summary>
		public ERHeader()
		: base("erHdr")
		{
		}

		private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(ERHeader));

		public int ID;

		public int OriginCurrencyID;

		public int DestinationCurrencyID;
	}
}
