/*
 * Writes labelled rows of decimal values into a DevExpress worksheet for the calculation output.
 * SheetRowState holds the sheet, a map from column key to column index, and the current row, and
 * is passed by ref so each write advances the shared row. Each row puts its label in column 0, its
 * values in their mapped columns and their sum in the "Total" column; rows flagged as totals are
 * bolded and shaded.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using DevExpress.Spreadsheet;
using RenveFen.Framework.Model.Entities;
using Company = RenveFen.Framework.Model.Entities.Company;
using CompanyIncomeCategory = RenveFen.Framework.Model.Entities.CompanyIncomeCategory;

namespace RenveFen.Logic;

public static partial class CalculationLogic
{
    /// <summary>
    /// lineIndex is the last row written, so each writer increments it before writing.
    /// </summary>
    private struct SheetRowState
    {
        public Worksheet sheet;
        public Dictionary<string, int> columnList;
        public int lineIndex;
    }

    /// <summary>
    /// Joins company name and category description with a newline, giving a two-line caption.
    /// </summary>
    internal static string GetCompanyCategoryCaption(
        Company company,
        CompanyIncomeCategory cic)
    {
        return company.CompanyName + "\n" + cic.CategoryDescription;
    }

	private static void WriteRowValues(
		Dictionary<string, decimal> values,
		bool total, ref SheetRowState state)
	{
		foreach (KeyValuePair<string, decimal> kvp in values)
		{
			// Keys with no mapped column are skipped, but the caller's sum still counts them.
			if (state.columnList.ContainsKey(kvp.Key))
			{
				int colIndex = state.columnList[kvp.Key];

				state.sheet.Cells[state.lineIndex, colIndex].Value = kvp.Value;

				if (total)
				{
					state.sheet.Cells[state.lineIndex, colIndex].Font.Bold = true;
					state.sheet.Cells[state.lineIndex, colIndex].FillColor = Color.LightGreen;
				}
			}
		}
	}


	private static void WriteRow(
		string item,
		Dictionary<string, decimal> values,
		bool total, ref SheetRowState state)
	{
		// The row index advances first, so the new row never overwrites the previous one.
		state.lineIndex++;
		state.sheet.Cells[state.lineIndex, 0].Value = item;
		if (total)
			state.sheet.Cells[state.lineIndex, 0].Font.Bold = true;
		WriteRowValues(values, total, ref state);
		// The sum covers every value, mapped or not: for {"A":2,"B":3} with only "A" mapped, A's
		// cell shows 2 and Total shows 5. "Total" must be in columnList or the lookup throws.
		state.sheet.Cells[state.lineIndex, state.columnList["Total"]].Value = values.Sum(kvp => kvp.Value);
		if (total)
			state.sheet.Cells[state.lineIndex, state.columnList["Total"]].FillColor = Color.LightSeaGreen;
	}

	private static void WriteRowValues(
		Dictionary<int, decimal> values,
		bool total, ref SheetRowState state)
	{
		foreach (KeyValuePair<int, decimal> kvp in values)
		{
			// Integer keys are matched against the column map by their string form.
			if (state.columnList.ContainsKey(kvp.Key.ToString()))
			{
				int colIndex = state.columnList[kvp.Key.ToString()];

				state.sheet.Cells[state.lineIndex, colIndex].Value = kvp.Value;

				if (total)
				{
					state.sheet.Cells[state.lineIndex, colIndex].Font.Bold = true;
					state.sheet.Cells[state.lineIndex, colIndex].FillColor = Color.LightGreen;
				}
			}
		}
	}

	private static void WriteRow(string item,
		Dictionary<int, decimal> values,
		bool total, ref SheetRowState state)
	{
		state.lineIndex++;
		state.sheet.Cells[state.lineIndex, 0].Value = item;
		if (total)
			state.sheet.Cells[state.lineIndex, 0].Font.Bold = true;
		WriteRowValues(values, total, ref state);
		state.sheet.Cells[state.lineIndex, state.columnList["Total"]].Value = values.Sum(kvp => kvp.Value);
		if (total)
			state.sheet.Cells[state.lineIndex, state.columnList["Total"]].FillColor = Color.LightSeaGreen;
	}

	private static void WriteValueRow(string item, decimal value,
		bool total, ref SheetRowState state)
	{
		state.lineIndex++;
		state.sheet.Cells[state.lineIndex, 0].Value = item;
		// A single value always goes in column 1, ignoring columnList.
		state.sheet.Cells[state.lineIndex, 1].Value = value;
		if (total)
		{
			state.sheet.Cells[state.lineIndex, 0].Font.Bold = true;
			state.sheet.Cells[state.lineIndex, 1].Font.Bold = true;
			state.sheet.Cells[state.lineIndex, 1].FillColor = Color.LightSeaGreen;
		}
	}
}
