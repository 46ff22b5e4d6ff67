/*
 * Builds an address table for the grid by making two passes over its rows. The first pass
 * registers column groups and column headers. A header counts as a guard when its numeric tag
 * matches an income category ID, and that category also supplies its mine flags. The second pass
 * carries the current section, group and titles from row to row and registers every other tagged
 * cell with that context. After both passes, the table's columns are married.
 */
using System.Collections.Generic;
using System.Linq;
using DevExpress.Utils;
using RenveFen.Data;
using RenveFen.Utilities;
using System.Text;
using Encoding = System.Text.Encoding;

namespace RenveFen.Data.Grid
{
	public class GridAddressMatrix
	{
		public string WindowName = "";
		public string TemplateType = "";
		public Grid RenveFenGrid;
		public GridAddressMatrixAddressTable addressTable;
		
		/// <summary>
		/// RenveFenGrid must be assigned before calling, and each call replaces any earlier table.
		/// All columns are registered before any cell is added.
		/// </summary>
		public void BuildAddressTableTP()
		{
			addressTable = new GridAddressMatrixAddressTable();
			List <CompanyIncomeCategory> categoryList = new List <CompanyIncomeCategory> ();
			// If IncomeCategories is not an XmlList, the category list stays empty and no header
			// can become a guard.
			XmlList incomeCategories = RenveFenGrid.IncomeCategories as XmlList;
			if (incomeCategories != null)
			{
                foreach (CompanyIncomeCategory ICC in incomeCategories)
                {
                    categoryList.Add(ICC);
                }
            }
			// A row with an empty Section inherits the last non-empty section seen above it.
			string localSection = "";
			foreach (Row row in RenveFenGrid.Rows)
			{
				if (row.Section != null && row.Section.Length > 0) localSection = row.Section;
				if (row.Cells != null)
				{
					foreach (Cell cell in row.Cells)
					{
						//if statements to determine column information gathering
						// Input column group
						if (cell.TagType == "ColumnGroup")
						{
							string columnGroupName = cell.TagValue.ToString();
							addressTable.AddColumnGroup(cell.Value, columnGroupName, cell.ColumnIndex, row.RowIndex, cell.SpanColumns.GetValueOrDefault(0));
						}
						// Input column header
						if (cell.TagType == "ColumnHeader")
						{
							int columnKeyFetch = -1;
							CompanyIncomeCategory guardInfo = null;
							if (cell.TagValue != null)
							{
								// A non-numeric tag makes int.Parse throw, and nothing here
								// catches it. A negative tag such as "-1" skips the category
								// lookup, so the header is not a guard.
								columnKeyFetch = int.Parse(cell.TagValue.ToString());
								if (columnKeyFetch >= 0)
								{
									guardInfo = categoryList.FirstOrDefault(x => x.ID == columnKeyFetch);
								}
							}
							bool isMineEnabled = false;
							bool isMineGoldEnabled = false;
							bool isGuard = false;
							if (guardInfo != null)
							{
								isGuard = true;
								// Mine flags are only set for guards, and gold requires a mine.
								// For example, MineNumber 0 with MineType Gold leaves both flags
								// false.
								isMineEnabled = guardInfo.MineNumber > 0;
								if (isMineEnabled)
								{
									isMineGoldEnabled = guardInfo.MineType == MineTypeEnum.Gold;
								}
							}
								Serilog.Log.Verbose("Add Column:" + cell.Value);
							addressTable.AddColumnAddress(cell.TagValue?.ToString(), cell.Value?.ToString(), cell.Value?.ToString(), row.RowIndex, cell.ColumnIndex, isGuard, isMineEnabled, isMineGoldEnabled, localSection);
						}
					}
				}
			}
			// Group and title persist across rows until a GroupTitle cell, an item override or a
			// blank first cell changes them.
			string lastGroup = "";
			string lastTitle = "";
			foreach (Row row in RenveFenGrid.Rows)
			{
				if (row.Section != null && row.Section.Length > 0) localSection = row.Section;
				string rowTitle = "";
				if (row.Cells != null)
				{
					int groupTag = -1;
					if (row.CalculationItem != null)
					{
						groupTag = int.Parse(row.CalculationItem.ToString());
					}
					if (row.Cells.Count > 0)
					{
						Cell groupCell = row.Cells[0];
						//First cell only in each row must be the TagType of  Group Title
						if (groupCell.TagType == "GroupTitle")
						{
							lastTitle = groupCell.Value;
							lastGroup = groupCell.TagValue?.ToString() ?? "";
						}
						//First cell is item title then its the row title
						if (groupCell.TagType == "ItemTitle" || groupCell.TagType == "GLRAccountNumber")
						{
							rowTitle = groupCell.Value;
							// A non-empty OverrideGroup sets both group and title to the same
							// value for this row and the rows that follow.
							if (groupCell.OverrideGroup.Length > 0)
							{
								lastTitle = groupCell.OverrideGroup;
								lastGroup = groupCell.OverrideGroup;
							}

						}

						//Capture last column ITEM title value used with input columns such as PP2 Line17 where Class giving estimates is first column
						if (WindowName == "ProvSummary")
						{
							if (    groupCell.TagType == "PH_APB"  
								 || groupCell.TagType == "PH_AA"
								 || groupCell.TagType == "PH_BF"
								 || groupCell.TagType == "PH_ETP"
								 || groupCell.TagType == "PH_APB_R"
								 || groupCell.TagType == "PH_AA_R"
								 || groupCell.TagType == "PH_BF_R" )
							{
                                    rowTitle = groupCell.TagType;
							}
							else if( groupCell.Value == "Estimated tax payable")
							{
								rowTitle = "Estimated tax payable";
							}
						}

						// A first cell with an empty tag and an empty value ends the current
						// group, so later rows get no group or title until one is set again.
						if (groupCell.TagType == "" && groupCell.Value == "")
						{
							lastGroup = "";
							lastTitle = "";
						}
						//For each cell except column headers add the coordinate reference R,C,Wi,Gr,CFi,LGr
						foreach (Cell cell in row.Cells)
						{
							try
							{
								// Headers and groups were registered in the first pass, and cells
								// with a null tag type are not addressed.
								if (cell.TagType != "ColumnHeader" && cell.TagType != "ColumnGroup" && cell.TagType != null)
								{
									// A failing cell is logged and skipped, so the rest of the row
									// is still added.
									try
									{
										addressTable.AddCellAddress(cell, cell.TagValue?.ToString(), lastGroup, lastTitle, rowTitle, cell.TagType, row.RowIndex, localSection);
									}
									catch
									{
										Serilog.Log.Verbose("Cell Address Creation Error:c,r: " + cell.ColumnIndex.ToString() + ":" + row.RowIndex.ToString());
									}
								}
							}
							catch { }
						}
					}
				}
			}
			//Make cross references for adjusted sections. Assume RenveFenGrid window was loaded first
			addressTable.MarryColumns();
		}
	}// end of class
}// end of namespace
