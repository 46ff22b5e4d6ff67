/*
 * Keeps two snapshots per workbook ID of the first-column values in a mappings worksheet's used
 * range, then compares them row by row. Call StoreInitialMappings before StoreCurrentMappings for
 * the same ID. GetMappingAlterations then sorts each row index into additions, deletions or value
 * changes. Both snapshots sit in static dictionaries shared by every caller, and storing again for
 * an ID replaces that ID's earlier list.
 */
using System.Collections.Generic;
using DevExpress.Spreadsheet;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data
{
	public static class WorkBookMappingSnapShot
	{
		/// <summary>
		/// A cell whose text equals this marker counts as an empty row.
		/// </summary>
		private const string EMPTY_CELL_TEXT_VALUE = "EMPTY";
		private static readonly Dictionary<int, List<CellValue>> _initialMappings = new Dictionary<int, List<CellValue>>();
		private static readonly Dictionary<int, List<CellValue>> _currentMappings = new Dictionary<int, List<CellValue>>();

		private static void StoreMappings(this Dictionary<int, List<CellValue>> mappingStorage, int workbookId,
			List<CellValue> mappings)
		{
			mappingStorage[workbookId] = mappings;
		}

		public static MappingAlterations GetMappingAlterations(int workbookId)
		{
			var mappingAlterations = new MappingAlterations();
			if (!_initialMappings.TryGetValue(workbookId, out var initialMapping) ||
			    !_currentMappings.TryGetValue(workbookId, out var currentMapping))
			{
				// If either snapshot is missing for the ID, a new MappingAlterations is returned
				// with no indexes added.
				return mappingAlterations;
			}

			// Iterates over the longer list; a row missing from one snapshot counts as empty there.
			for (int i = 0; i < System.Math.Max(initialMapping.Count, currentMapping.Count); i++)
			{
				var isInitialEmpty = i >= initialMapping.Count || initialMapping[i].TextValue == EMPTY_CELL_TEXT_VALUE;
				var isCurrentEmpty = i >= currentMapping.Count || currentMapping[i].TextValue == EMPTY_CELL_TEXT_VALUE;

				if (isInitialEmpty && !isCurrentEmpty)
				{
					mappingAlterations.Additions.Add(i);
				}
				else if (!isInitialEmpty && isCurrentEmpty)
				{
					mappingAlterations.Deletions.Add(i);
				}
				else if (i < initialMapping.Count && i < currentMapping.Count &&
				         initialMapping[i].NumericValue != currentMapping[i].NumericValue)
				{
					mappingAlterations.ValueChanges.Add(i);
				}
			}

			return mappingAlterations;
		}

		public static void StoreInitialMappings(int workbookId, Worksheet mappingsWorksheet)
		{
			StoreMappings(_initialMappings, workbookId, GetMappings(mappingsWorksheet));
		}

		public static void StoreCurrentMappings(int workbookId, Worksheet mappingsWorksheet)
		{
			StoreMappings(_currentMappings, workbookId, GetMappings(mappingsWorksheet));
		}

		private static List<CellValue> GetMappings(Worksheet mappingsWorksheet)
		{
			// A null sheet gives an empty list, so every row in the other snapshot counts as empty
			// on this side.
			if (mappingsWorksheet == null) return new List<CellValue>();

			var mappings = new List<CellValue>();
			var usedRange = mappingsWorksheet.GetUsedRange();
			for (int i = 0; i < usedRange.RowCount; i++)
			{
				try
				{
					// Only column 0 is read, and indexes count from the top of the used range, not
					// from the top of the sheet.
					mappings.Add(usedRange[i, 0].Value);
				}
				catch
				{
					// A failed read still fills the slot with an error value, which keeps later
					// row indexes aligned between snapshots.
					mappings.Add(CellValue.ErrorValueNotAvailable);
				}
			}

			return mappings;
		}

	}
}
