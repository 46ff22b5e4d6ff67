/*
 * Builds a Grid that lists missing spot and average exchange rates, with a zero input cell for
 * each rate a user must fill in. Each rate arrives as a pipe-delimited string, read here as start
 * date, an unread field, method code, end date, from-currency code and to-currency code. Each
 * currency pair arrives as "A|B". Columns are laid out first from the currency pairs, then rows
 * are appended in order: a title, the spot section grouped by date, a blank separator, and the
 * average section. For every rate the database is queried for both currencies, the exchange-rate
 * header joining them, and the item for its date range, whose ID is attached to the input cell.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Data.Helpers;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities;

namespace RenveFen.Logic.Calculations.Global
{
    /// <summary>
    /// Logic interface methods that are common globally
    /// </summary>
    public static partial class GlobalLogic
    {
		/// <summary>
		/// Returns null when both rate lists are empty. Column names for each spot rate are rebuilt
		/// from that rate's own currency codes, so they only match the columns made from currencies
		/// when the same pair appears there.
		/// </summary>
		public static async Task<Grid> CreateMissingExchangeRateXml(IRenveFenDbContext db, List<string> ocRates, List<string> aveRates, List<string> currencies)
		{
			Grid grid = null;
			if (0 == ocRates.Count && 0 == aveRates.Count){
				// Return
				return null;
			}

			// Define Columns
			ColumnList columns = new ColumnList();
			int colCounter = 0;

			#region Define Columns

			// The Heading column is created first, at index 0, which the average rows rely on when
			// they write to fixed indices 0 to 4.
			columns.AddColumn<string>(colCounter++, "Heading", 100, Column.ColumnTypes.Text, 100, 100, null, null);

			if (0 < currencies.Count)
			{
				for (int c = 0; c < currencies.Count; c++)
				{
					string[] split = currencies[c].Split('|');
					// Sorting the two codes makes the column names independent of direction:
					// "USD|EUR" and "EUR|USD" both yield OCEUR|USD, OCEUR|USDRate and
					// OCEUR|USDCur.
					var sorted = new List<string> { split[0], split[1] }.OrderBy(s => s).ToArray();
					var concat = string.Concat(sorted[0], "|", sorted[1]);

					string columnName = string.Concat("OC", concat);
					columns.AddColumn<string>(colCounter++, columnName, 100, Column.ColumnTypes.Text, 100, 100, null, null);

					columnName = string.Concat("OC", concat, "Rate");
					columns.AddColumn<decimal>(colCounter++, columnName, 100, Column.ColumnTypes.Text, 100, 100, null, null);

					columnName = string.Concat("OC", concat, "Cur");
					columns.AddColumn<string>(colCounter++, columnName, 100, Column.ColumnTypes.Text, 100, 100, null, null);
				}
			}

			// The average rows write to indices 0 to 4, so at least five columns are needed; with
			// one pair there are already four and only Col4 is added, and with no pairs Col1 to
			// Col4 are added.
			if ((0 < aveRates.Count) && (5 > columns.Count)){
				while (5 > columns.Count){
					string columnName = string.Format("Col{0}", columns.Count);
					columns.AddColumn<string>(colCounter++, columnName, 100, Column.ColumnTypes.Text, 100, 100, null, null);
				}
			}
			#endregion

			// Insert Rows
			RowList rows = new RowList();
			int rowIndex = 0;
			CellList cells = new CellList();

			#region Missing Exchange Rate Heading
			//Heading Row
			cells.AddCell<string>(columns.ColumnIndex("Heading"), "Missing Exchange Rates", (StyleName?)StyleName.Heading3, columns.Count);
			// The title cell above is given columns.Count as its last argument, the width of the
			// finished column list.
			rows.AddRow(rowIndex++, null, true, true, true, null, null, null, null, null, cells);
			#endregion

			#region OC Missing Rates

			if (0 < ocRates.Count){
				// OC Rates
				cells = new CellList();
				cells.AddCell<string>(columns.ColumnIndex("Heading"), "Spot Rates", (StyleName?)StyleName.Heading4, null);
				rows.AddRow(rowIndex++, null, true, true, true, null, null, null, null, null, cells);

				cells = new CellList();
				cells.AddCell<string>(columns.ColumnIndex("Heading"), "Date", (StyleName?)StyleName.Heading4, null);

				// Each pair's header label goes in its Rate column in sorted order, such as
				// "EUR/USD"; newCurrencies collects the sorted pair keys used later to find pairs
				// with no rate on a given date.
				var newCurrencies = new List<string>();
				foreach (var currency in currencies){
					var split = currency.Split('|');
					split = split.OrderBy(s => s).ToArray();

					if (0 < ocRates.Count){
						string columnName = string.Concat("OC", split[0], "|", split[1], "Rate");
						cells.AddCell<string>(columns.ColumnIndex(columnName), string.Concat(split[0], "/", split[1]), (StyleName?)StyleName.Heading4, null);
					}

					newCurrencies.Add(string.Concat(split[0], "|", split[1]));
				}

				rows.AddRow(rowIndex++, null, true, true, true, null, null, null, null, null, cells);

				// One row per distinct date string, in the order dates first appear in ocRates, so
				// several rates on the same date share a row.
				var newDates = ocRates.Select(oc => oc.Split('|')[0]).Distinct();

				foreach (var ot in newDates)
				{
					var date = ot;
					cells = new CellList();
					var fillDate = DateTime.Parse(date);
					cells.AddCell(columns.ColumnIndex("Heading"), fillDate.ToString("d-MMM-yyyy"), (StyleName?)StyleName.PrimaryText, null);

					// A fresh copy per row, so pairs removed while filling one date are still
					// present for the next.
					var currList = new List<string>(newCurrencies);
					// Only entries whose first field is this date are placed in this row.
					var possibleExchangeRates = ocRates.Where(d => d.Split('|')[0] == date);
					foreach (var ocSplit in possibleExchangeRates)
					{
						var split = ocSplit.Split('|');
						var method = split[2];
						var medFromCurr = split[4];
						var fromCurrency = DatabaseSelector.SelectCurrencyByCurrencyCode(db, medFromCurr);
						var medToCurr = split[5];
						var toCurrency = DatabaseSelector.SelectCurrencyByCurrencyCode(db, medToCurr);

						// For method "C" the two dates are swapped before the lookup, so the item
						// is searched with field 3 as start and field 0 as end.
						var startDate = DateTime.Parse(split[0]);
						var endDate = DateTime.Parse(split[3]);

						// If method is Closing, we will have the dates reversed.
						if ("C" == split[2]){
							var temp = startDate;
							startDate = endDate;
							endDate = temp;
						}

						// The header is looked up with the codes in their given from/to order, not
						// sorted, so direction matters here even though the column names ignore
						// it.
						var firstExchangeRateHeader = await DatabaseSelector.SelectERHeaderByCurrencies(db, fromCurrency.CurrencyID, toCurrency.CurrencyID);
						var firstExchangeRateItem = DatabaseSelector.SelectERItemByHeaderStartDateEndDate(db, firstExchangeRateHeader.ERHeaderID, startDate, endDate);

						var arr = new List<string> { medFromCurr, medToCurr }.OrderBy(i => i).ToArray();

						var currencyString = string.Concat(arr[0], "|", arr[1]);

						// Currency Rate Covers both the From and To Currencies.

						var columnNameCurr = string.Concat("OC", currencyString);

						// The pair's first column shows OER for method O and CER for method C; any
						// other code leaves that cell out and also leaves the input cell type
						// null.
						if ("O" == method)
							cells.AddCell(columns.ColumnIndex(columnNameCurr), "OER", (StyleName?)StyleName.PrimaryText, null);
						else if ("C" == method)
							cells.AddCell(columns.ColumnIndex(columnNameCurr), "CER", (StyleName?)StyleName.PrimaryText, null);

						// Single Rates Below Here
						columnNameCurr = string.Concat("OC", currencyString, "Rate");
						CellType? cellType = null;
						if ("O" == method)
							cellType = RenveFen.Data.CellType.PercentageEditor;
						else if("C" == method)
							cellType = RenveFen.Data.CellType.CurrencyEditor;

						// The input starts at 0 and carries the matched item's ERItemID; method O
						// gets a percentage editor and method C a currency editor.
						cells.AddCell(columns.ColumnIndex(columnNameCurr), 0, (StyleName?)StyleName.Input, null, null, cellType, firstExchangeRateItem.ERItemID, false);

						columnNameCurr = string.Concat("OC", currencyString, "Cur");
						// Unlike the column name, this label keeps the original from/to order,
						// such as "USD/EUR" placed in column OCEUR|USDCur.
						cells.AddCell(columns.ColumnIndex(columnNameCurr), string.Concat(medFromCurr, "/", medToCurr), (StyleName?)StyleName.PrimaryText, null);

						// Drops the pair from this row's remaining list so it is not marked N/A
						// below.
						currList.Remove(currencyString);
						method = null;
						medFromCurr = null;
						medToCurr = null;
					}

					// Now go through currency list to fill in the blanks.
					foreach (var currency in currList)
					{
						var arr = new List<string> { currency.Split('|')[0], currency.Split('|')[1] }.OrderBy(i => i).ToArray();
						var currencyString = string.Concat(arr[0], "|", arr[1]);
						var columnNameCurr = string.Concat("OC", currencyString, "Rate");
						// Every pair still in the list had no rate on this date, so its Rate cell
						// shows a disabled "N/A".
						cells.AddCell<string>(columns.ColumnIndex(columnNameCurr), "N/A", (StyleName?)StyleName.DisabledText);
					}

					rows.AddRow(rowIndex++, null, true, null, true, null, null, null, null, null, cells);
				}

				newCurrencies = null;
			}

			if (0 < ocRates.Count && 0 < aveRates.Count)
			{
				// A row with no cells separates the two sections, and only when both are present.
				rows.AddRow(rowIndex++, null, true, null, null, null, null, null, null, null, null);
			}

			#endregion

			#region Average Missing Rates

			if (0 < aveRates.Count)
			{
				// This extra increment leaves one row index unused before the Average Rates
				// heading.
				rowIndex++;
				cells = new CellList();
				cells.AddCell<string>(columns.ColumnIndex("Heading"), "Average Rates", (StyleName?)StyleName.Heading4, null);
				rows.AddRow(rowIndex++, null, true, true, true, null, null, null, null, null, cells);

				cells = new CellList();
				cells.AddCell<string>(columns.ColumnIndex("Heading"), "Start Date", (StyleName?)StyleName.Heading4, null);
				// End Date sits at fixed index 2 to line up with each row's end-date cell below,
				// while index 1 holds "to".
				cells.AddCell<string>(2, "End Date", (StyleName?)StyleName.Heading4, null);

				rows.AddRow(rowIndex++, null, true, true, true, null, null, null, null, null, cells);

				foreach (var aver in aveRates)
				{
					var rateParts = aver.Split('|');
					var medFromCurr = rateParts[4];
					var fromCurrency = DatabaseSelector.SelectCurrencyByCurrencyCode(db, medFromCurr);
					var medToCurr = rateParts[5];
					var toCurrency = DatabaseSelector.SelectCurrencyByCurrencyCode(db, medToCurr);

					// Average rates use fields 0 and 3 as start and end without the swap applied
					// to closing spot rates, and field 2 is not read.
					var startDate = DateTime.Parse(rateParts[0]);
					var endDate = DateTime.Parse(rateParts[3]);

					var firstExchangeRateHeader = await DatabaseSelector.SelectERHeaderByCurrencies(db, fromCurrency.CurrencyID, toCurrency.CurrencyID);
					var firstExchangeRateItem = DatabaseSelector.SelectERItemByHeaderStartDateEndDate(db, firstExchangeRateHeader.ERHeaderID, startDate, endDate);

					cells = new CellList();
					cells.AddCell<string>(0, startDate.ToString("d-MMM-yyyy"), (StyleName?)StyleName.PrimaryText, null);

					cells.AddCell<string>(1, "to", (StyleName?)StyleName.PrimaryText, null);

					cells.AddCell<string>(2, endDate.ToString("d-MMM-yyyy"), (StyleName?)StyleName.PrimaryText, null);

					// A numeric editor starting at 0 sits at index 3, tagged with the matched
					// item's ERItemID, and is followed by the original-order pair label at index
					// 4.
					cells.AddCell<decimal>(3, 0, (StyleName?)StyleName.Input, null, null, CellType.NumericEditor, firstExchangeRateItem.ERItemID, false);
					cells.AddCell<string>(4, string.Concat(medFromCurr, "/", medToCurr), (StyleName?)StyleName.PrimaryText, null);
					rows.AddRow(rowIndex++, null, true, null, true, null, null, null, null, null, cells);
				}
			}
			#endregion

			// Set Page Settings
			PrintData print = new PrintData();

			// Styles are loaded only after all rows are built, and are set on the grid together
			// with a newly constructed PrintData.
			var styles = await GlobalLogic.GetGlobalStyleList(db);

			grid = new Grid()
			{
				PrintData = print,
				Styles = styles,
				Columns = columns,
				Rows = rows
			};

			// Return
			return grid;
		}
    }
}
