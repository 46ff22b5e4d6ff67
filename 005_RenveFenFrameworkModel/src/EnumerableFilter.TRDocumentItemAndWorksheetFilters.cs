/*
 * Extension methods that narrow collections of document items, calc headers, merged report rows,
 * worksheet mappings and companies by one or two key values. The list filters turn the matches
 * into a new list, which is empty when nothing matches. The single-item filters return a newly
 * built default object instead of null when nothing matches, so callers must check its key to tell
 * a miss from a real entry.
 */
using System.Collections.Generic;
using System.Linq;
using RenveFen.Data;
using RenveFen.Framework.Model.Entities;
using MergedReport = RenveFen.Framework.Model.Entities.MergedReport;
using WorksheetMapping = RenveFen.Framework.Model.Entities.WorksheetMapping;
using Company = RenveFen.Framework.Model.Entities.Company;

namespace RenveFen.Framework.Model
{
	public static partial class EnumerableFilter
	{
		public static List<TRDocumentItem> FilterByCalculationType(this IEnumerable<TRDocumentItem> items, int calculationTypeID)
		{
			// Distinct compares items with TRDocumentItem's default equality, so an item listed
			// twice in the input appears once in the result.
			List<TRDocumentItem> results = items.Where(i => i.CalculationTypeID == calculationTypeID).Distinct().ToList();
			return results;
		}

		public static List<TRDocumentItem> FilterByDocument(this IEnumerable<TRDocumentItem> items, long calcDocumentID)
		{
			List<TRDocumentItem> results = items.Where(i => i.TRDocumentID == calcDocumentID).Distinct().ToList();
			return results;
		}

		public static List<TRDocumentItem> FilterByCalculationGroup(this IEnumerable<TRDocumentItem> items, int calculationGroupID)
		{
			List<TRDocumentItem> results = items.Where(i => i.CalculationGroupID == calculationGroupID).Distinct().ToList();
			return results;
		}
		public static List<TRDocumentItem> FilterByCalculationItem(this IEnumerable<TRDocumentItem> items, int calculationGroupID, long? calculationItemID)
		{
			// An item is kept only when both its group and its item ID equal the arguments.
			List<TRDocumentItem> results = items.Where(i => i.CalculationGroupID == calculationGroupID && i.CalculationItemID == calculationItemID).Distinct().ToList();
			return results;
		}

		public static CalcHeader FilterItem(this IEnumerable<CalcHeader> items, int calcHeaderID)
		{
			// SingleOrDefault throws if more than one header with this Id is left after Distinct,
			// and gives null for no match, which becomes an empty CalcHeader.
			CalcHeader results = items.Where(i => i.Id == calcHeaderID).Distinct().SingleOrDefault() ?? new CalcHeader();
			return results;
		}

        public static CalcHeader FilterByTaxPeriod(this IEnumerable<CalcHeader> items, int taxPeriodID)
        {
            // Two distinct headers for the same tax period make SingleOrDefault throw.
            CalcHeader results = items.Where(i => i.TaxPeriodId == taxPeriodID).Distinct().SingleOrDefault() ?? new CalcHeader();
            return results;
        }
        /// <summary>
        /// Filter the list by row.
        /// </summary>
        /// <param name="items">The MergedReport items to filter.</param>
        /// <param name="worksheetRow">The row to filter by.</param>
        /// <returns>MergedReport datarow.</returns>
        public static MergedReport FilterByRow(this IEnumerable<MergedReport> items, int worksheetRow)
		{
			// Unlike the WorksheetMapping overload, FirstOrDefault takes the first row in input
			// order when several share a row number, and does not throw.
			MergedReport result = items.Where(i => i.WorksheetRow == worksheetRow).FirstOrDefault() ?? new MergedReport();
			return result;
		}
		public static List<WorksheetMapping> FilterByType(this IEnumerable<WorksheetMapping> items, string itemType)
		{
			// The colon is appended so "A" matches "A:x" but not "AB:x"; StartsWith here is
			// case-sensitive and uses the current culture.
			var typeTag = itemType + ":";
			var results = items.Where(i => i.ItemType.StartsWith(typeTag)).ToList();
			return results;
		}

		public static WorksheetMapping FilterByRow(this IEnumerable<WorksheetMapping> items, int row)
		{
			// Two mappings on the same row make SingleOrDefault throw.
			var results = items.Where(i => i.WorksheetRow == row).SingleOrDefault() ?? new WorksheetMapping();
			return results;
		}
		public static WorksheetMapping FilterDetail(this IEnumerable<WorksheetMapping> items, string type, string qualifier, long itemID)
		{
			var searchTag = SelectHelper.CreateTag(type, qualifier);
			// ItemType must equal the tag built by SelectHelper.CreateTag exactly, and more than
			// one match throws.
			WorksheetMapping results = items.Where(r => r.ItemID == itemID && r.ItemType == searchTag).SingleOrDefault() ?? new WorksheetMapping();
			return results;
		}
		public static Company FilterItem(this IEnumerable<Company> items, int companyID)
		{
			// There is no Distinct here, so the same company listed twice also throws.
			Company results = items.Where(i => i.CompanyID == companyID).SingleOrDefault() ?? new Company();
			return results;
		}
	}
}
