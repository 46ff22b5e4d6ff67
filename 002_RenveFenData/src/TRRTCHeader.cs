/*
 * Header record stored under the element name "trRTCHdr": an ID plus sixteen decimal fields. Eight
 * of them carry a New prefix and mirror the eight without it, and each group splits into Refined
 * and Unrefined values. The class holds data only, and every field is zero until set.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography;
using RenveFen.Tracer.Serilog.Extensions;
using Newtonsoft.Json;
using NJsonSchema;
using RenveFen.Utilities;
using RenveFen.Tracer.Serilog.Adapters;


namespace RenveFen.Data
{
	public class TRRTCHeader : XmlObject
	{
		public int ID;
		public decimal RoyaltyPctExclMinRefined;
		public decimal RoyaltyPctExclMinUnrefined;
		public decimal RoyaltyPctRefined;
		public decimal RoyaltyPctUnrefined;
		public decimal TransitionalCreditRefined;
		public decimal TransitionalCreditUnrefined;
		public decimal RoyaltyRefined;
		public decimal RoyaltyUnrefined;
		/// <summary>
		/// From here on, each field repeats a name from above with a New prefix and keeps the same
		/// order.
		/// </summary>
		public decimal NewRoyaltyPctExclMinRefined;
		public decimal NewRoyaltyPctExclMinUnrefined;
		public decimal NewRoyaltyPctRefined;
		public decimal NewRoyaltyPctUnrefined;
		public decimal NewTransitionalCreditRefined;
		public decimal NewTransitionalCreditUnrefined;
		public decimal NewRoyaltyRefined;
		public decimal NewRoyaltyUnrefined;

		public TRRTCHeader() : base("trRTCHdr")
		{
			using(ENTRACE.ENTER(_log, "TraceLevel={TraceLevel}","5", new Tuple<string, string>("traceLevel", "5")))
			{
				try
				{
				}
				catch (Exception ex)
				{
					_log.Error("$Exception={$Exception}", ex);
					throw;
				}
			}
		}
		private static LoggerAdapter _log = LogManagerAdapter.GetLogger(typeof(TRRTCHeader));
	}
}
