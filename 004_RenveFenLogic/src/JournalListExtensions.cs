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
	}
}
