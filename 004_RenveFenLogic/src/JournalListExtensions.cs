namespace RenveFen.Logic
{
	using System.Collections.Generic;
	using RenveFen.Framework.Model.Entities;
	using RenveFen.Tracer.Serilog.Adapters;

	/// <summary>
	/// Extensions for working with Journal types in a collection.
	/// </summary>

public static class JournalListExtensions
	{
		private static readonly LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(JournalListExtensions));

		/// <summary>
		/// Filtering is delegated to JournalService.FilterJournalsByCode, so the matching rules
		/// live there, not here.
		/// </summary>
		public static List<TaxJournalItem> FilterByJournalCode(this List<TaxJournalItem> taxJournalItems, JournalCodeSpecifier journalCode)
		{
			using var _ = log.TraceScope(taxJournalItems, journalCode);

			var results = JournalService.FilterJournalsByCode(taxJournalItems, journalCode);

			// Traces the result before returning it; the scope is disposed when the method exits.
			using var __ = log.TraceReturn(results);

			return results;
		}

		/// <summary>
		/// The items matching any of the given journal codes (each matched as in JournalService.FilterJournalsByCode),
		/// in the order of the list.
		/// </summary>
		public static List<TaxJournalItem> FilterByJournalCodes(this List<TaxJournalItem> taxJournalItems, params JournalCodeSpecifier[] journalCodes)
		{
			var results = new List<TaxJournalItem>();
			if (taxJournalItems == null) return results;
			foreach (var item in taxJournalItems)
			{
				foreach (var journalCode in journalCodes)
				{
					if (JournalService.FilterJournalsByCode(new[] { item }, journalCode).Count > 0)
					{
						results.Add(item);
						break;
					}
				}
			}
			return results;
		}
	}
}
