/*
 * Holds one exchange-rate item, tied to a header by ERHeaderID, over a start and end date, with
 * opening, average and closing rates each paired with a swap flag.
 */
using System;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;

namespace RenveFen.Data
{
	/// ------------------------------------------------------------------------
	/// <summary>
	///     Contains the item details of an Exchange Rate.
	/// </summary>
	/// ------------------------------------------------------------------------
	public class ERItem : XmlObject
	{
		public ERItem()
		: base("erItm")
		{
		}

		private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(ERItem));

		/// <summary>
		/// This ID is a long, while the other IDs in these types are int.
		/// </summary>
		public long ID;

		public int ERHeaderID;

		public DateTime StartDate;

		public DateTime EndDate;

		public bool SwapOpening;

		public decimal OpeningRate;

		public bool SwapAverage;

		public decimal AverageRate;

		public bool SwapClosing;

		public decimal ClosingRate;
	}
}
