/*
 * Builds the combined royalty tax calculation for a group and tax-return year, and returns XML
 * metadata together with a formatted grid. It loads the group, the companies the user can access
 * and the year, then fetches each company's data while sending progress through the wait-operation
 * channel. CreateCombinedTRRTCTable supplies the "CTRRTC" alternative, and the column groups of
 * its first section drive both the column layout and the frozen header rows. ProcessAlternative
 * returns the body rows, which are shifted below the header rows before the columns and rows are
 * sorted and packed into a Grid.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.Grid;
using RenveFen.Data.Helpers;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Reporting;
using RenveFen.Utilities;
using RenveFen.Utilities.WaitOperations;
using CompanyIncomeCategory = RenveFen.Framework.Model.Entities.CompanyIncomeCategory;
using ColumnList = RenveFen.Data.Grid.ColumnList;

namespace RenveFen.Logic
{
	public static partial class GroupLogic
	{
		public static async Task<GridResult> CreateCombinedTRRTCXML(IRenveFenDbContext db, int groupID, int trYearID, int currentUserID)
		{
			var decimalPlaces = await GlobalLogic.GetPercentageDecimalPlaces(db);
			var percentageFormat = await GlobalLogic.CreatePercentageFormat(db);

			var group = DatabaseSelector.SelectGroup(db, groupID);
			var groupCompanies = await FetchHelper.SelectCompaniesAccessibleByGroupAndUser(db, groupID, currentUserID);
			var trYear = DatabaseSelector.SelectTRYear(db, trYearID);

			// The groups of this template are passed to CreateCombinedTRRTCTable, which builds the
			// combined table.
			var template = DatabaseSelector.SelectTemplateByName(db, "Royalty Current Tax Calculation");
			var templateGroups = DatabaseSelector.SelectTemplateGroupsByTemplate(db, template.TemplateID);

			List<CompanyGroupTRRTCData> data = new List<CompanyGroupTRRTCData>();
			var combinedCBCAvailable = false;
			// Keyed by CompanyID; an entry is true when that company's header has CreatedByUserID
			// zero.
			var trrtcOriginalUpdateInGroupHeader = new Dictionary<int, bool>();
			var trrtcHeaders = new List<RenveFen.Framework.Model.Entities.TRRTCHeader>();

			WaitOperationUpdateChannel channel = WaitOperationUpdateChannel.GetWaitOperationUpdateChannel();
			// The task is sized to the company count, so the loop index reports progress against
			// it.
			var task = WaitOperationUpdateChannel.CreateMeasuredTask("Combined TR-CTC Progress:", groupCompanies.Count);

			await channel.SendUpdateAsync(task);

			for (int idx = 0; idx < groupCompanies.Count; idx++)
			{
				var company = groupCompanies[idx];

				// The update goes out before the company is processed, so the first company shows
				// as step 0.
				await channel.SendUpdateAsync(task.UpdateTask($"Processing: {company.CompanyName}", idx));

				var c = await GetTRRTCGroupDataForCompany(db, company, trYear.StartDate, trYear.EndDate);
				data.Add(c);

				// c.TRRTC must not be null here, because its CreatedByUserID is read to classify
				// the header.
				trrtcOriginalUpdateInGroupHeader[company.CompanyID] = c.TRRTC.CreatedByUserID == 0;

				// One entry is added per company in groupCompanies order, so trrtcHeaders lines up
				// with the companies list built later.
				trrtcHeaders.Add(trrtcOriginalUpdateInGroupHeader[company.CompanyID] ? null : c.TRRTC); // null means original/none
			}

			// Every part and income-type pair used below must have a column group, or the First
			// and Last lookups in the income-type header row throw.
			var incomeTypes = GetUsedIncomeTypes(data);

			var calcType = new CalcType()
			{
				Value = "Group_Combined_TR_RTC",
				NumberFormat = await GlobalLogic.CreateNumberFormat(db),
				PercentageFormat = await GlobalLogic.CreatePercentageFormat(db),
				ExchangeRateFormat = await GlobalLogic.CreateExchangeRateFormat(db)
			};

			var options = new GeneralCalcOptions()
			{
				Title = $"TR - Comb. RTC - [{group.GroupName} - Ending: {trYear.EndDate.ToString("d MMM yyyy")}]",
				GroupCBCAvailable = combinedCBCAvailable
			};

			var dateList = new XmlList("dl")
			{
				new StartDate() { Value = trYear.StartDate },
				new EndDate() { Value = trYear.EndDate }
			};

			var groupData = InitHelper.CopyFrom(new RenveFen.Data.Group(), group);
			var trYearData = InitHelper.CopyFrom(new RenveFen.Data.TRYear(), trYear);

			var companies = new XmlList("col");
			foreach (var groupCompany in groupCompanies)
				companies.Add(InitHelper.CopyFrom(new RenveFen.Data.Company(), groupCompany));

			var trrtcData = new XmlList("trrtcl");
			foreach (var trrtcHeader in trrtcHeaders)
			{
				// An empty TRRTCHeader keeps the slot, so the XML header list stays index-aligned
				// with the company list.
				if (trrtcHeader == null)
					trrtcData.Add(new RenveFen.Data.TRRTCHeader()); // flag for original (no update in database)
				else
					trrtcData.Add(InitHelper.CopyFrom(new RenveFen.Data.TRRTCHeader(), trrtcHeader));
			}

			var combined = await CreateCombinedTRRTCTable(db, trYear, data, templateGroups, currentUserID);

			var altCTC = combined.Report.Alternatives["CTRRTC"];
			var showCapex = combined.ShowCapex;

			var parts = MiscUtils.GetEnumEnumerable<TRPart>().ToList();

			var row_params = new Dictionary<string, object>()
			{
				["ShowCapex"] = showCapex,
				["DecimalPlaces"] = await GlobalLogic.GetDecimalPlaces(db),
				["DesignatedEntityCompanyId"] = group.DesignatedEntityCompanyID
			};

			// Only the first section's column groups define the columns and the header rows.
			var clist = altCTC.Sections.First().ColumnGroups;

			var ColumnList = new ColumnList();

			int columnIndex = 0;

			ColumnList.AddColumn<string>(columnIndex++, "Item", 200, RenveFen.Data.Grid.Column.ColumnTypes.Normal, 50, 10, sortMode: DataGridViewColumnSortMode.NotSortable);

			// Tracking starts from the first group, so no spacer is placed before the first data
			// column.
			var current_tr_part = clist.First().MetaData.Find<TRPart>();
			var current_rtc_income_type = clist.First().MetaData.Find<RTCLogic.RTCIncomeType>();

			foreach (var cg in clist)
			{
				var cg_tr_part = cg.MetaData.Find<TRPart>();

				// A 35-wide spacer goes in when the part changes, and the income type is reset so
				// no extra 25-wide spacer follows. For example, groups (A,X), (A,Y), (B,X) give
				// Item, the A/X columns, a 25 spacer, the A/Y columns, a 35 spacer, then the B/X
				// columns.
				if (cg_tr_part != current_tr_part)
				{
					ColumnList.AddColumn<string>(columnIndex++, string.Format("{0}::Spacer", cg_tr_part), 35, RenveFen.Data.Grid.Column.ColumnTypes.Spacer, 35, 35, null, "blank", sortMode: DataGridViewColumnSortMode.NotSortable);
					current_tr_part = cg_tr_part;
					current_rtc_income_type = cg.MetaData.Find<RTCLogic.RTCIncomeType>();
				}
				else
				{
					var cg_tr_income_type = cg.MetaData.Find<RTCLogic.RTCIncomeType>();
					if (cg_tr_income_type != current_rtc_income_type)
					{
						ColumnList.AddColumn<string>(columnIndex++, string.Format("{0}::{1}::Spacer", cg_tr_part, cg_tr_income_type), 25, RenveFen.Data.Grid.Column.ColumnTypes.Spacer, 25, 25, null, "blank", sortMode: DataGridViewColumnSortMode.NotSortable);
						current_rtc_income_type = cg_tr_income_type;
					}
				}

				foreach (var c in cg.Columns)
				{
					// Int metadata of -1 marks a total column, which carries no company or year
					// children.
					if (c.MetaData.Find<int>() == -1)
						ColumnList.AddColumn<decimal>(columnIndex++, c.Code, 70, RenveFen.Data.Grid.Column.ColumnTypes.Normal, 50, 10, sortMode: DataGridViewColumnSortMode.NotSortable);
					else
					{
						var company = cg.MetaData.Find<RenveFen.Framework.Model.Entities.Company>();
						var trYearOfCategory = cg.MetaData.Find<RenveFen.Framework.Model.Entities.TRYear>();

						var companyData = InitHelper.CopyFrom(new RenveFen.Data.Company(), company);
						var trYearOfCategoryData = InitHelper.CopyFrom(new RenveFen.Data.TRYear(), trYearOfCategory);

						var localValues = new XmlList("d")
						{
							companyData,
							trYearOfCategoryData,
						};

						ColumnList.AddColumn<decimal>(columnIndex++, c.Code, 70, RenveFen.Data.Grid.Column.ColumnTypes.Normal, 50, 10, sortMode: DataGridViewColumnSortMode.NotSortable, children: new IXmlGenerator[] { localValues });
					}
				}
			}

			// Stored so that ProcessAlternative can resolve column codes to indexes.
			row_params["ColumnList"] = ColumnList;

			var RowList = new RowList();

			int row = 0;

			var CellList = new CellList();

			// ColumnList.Count includes the spacers, so the title spans the whole grid width.
			CellList.AddCell<string>(ColumnList.ColumnIndex("Item"), $"Tax Return - Combined Royalty Tax Calculation [{group.GroupName} - Ending: {trYear.EndDate.ToString("d MMM yyyy")}]", StyleName.TRTitle, spanColumns: ColumnList.Count);

			RowList.AddRow(row++, frozen: true, autoResize: true, cells: CellList);

			CellList = new CellList();

			foreach (var part in parts)
			{
				// The span runs from the part's first column to its last, spacers included. A
				// first index of 1 and a last index of 8 give a span of 8.
				var first = clist.First(z => z.MetaData.Find<TRPart>() == part).Columns.First();
				var last = clist.Last(z => z.MetaData.Find<TRPart>() == part).Columns.Last();

				CellList.AddCell<string>(ColumnList.ColumnIndex(first.Code), part.ToString().Replace('_', ' '), StyleName.TRHeading2, spanColumns: ColumnList.ColumnIndex(last.Code) - ColumnList.ColumnIndex(first.Code) + 1);
			}

			RowList.AddRow(row++, frozen: true, autoResize: true, cells: CellList);

			CellList = new CellList();

			foreach (var part in parts)
			{
				foreach (var incomeType in incomeTypes)
				{
					// Income types are found within each part, so each part gets its own set of
					// income-type headings.
					var first = clist.First(z => z.MetaData.Find<TRPart>() == part && z.MetaData.Find<RTCLogic.RTCIncomeType>() == incomeType).Columns.First();
					var last = clist.Last(z => z.MetaData.Find<TRPart>() == part && z.MetaData.Find<RTCLogic.RTCIncomeType>() == incomeType).Columns.Last();

					CellList.AddCell<string>(ColumnList.ColumnIndex(first.Code), incomeType.ToString(), StyleName.TRText, spanColumns: ColumnList.ColumnIndex(last.Code) - ColumnList.ColumnIndex(first.Code) + 1);
				}
			}

			RowList.AddRow(row++, frozen: true, autoResize: true, cells: CellList);

			CellList = new CellList();

			foreach (var cg in clist)
			{
				var o = cg.MetaData.Find<RTCLogic.RTCIncomeType>();

				foreach (var c in cg.Columns)
				{
					// Total columns are labelled only "Total"; the lines below use company and
					// category metadata.
					if (c.MetaData.Find<int>() == -1)
						CellList.AddCell<string>(ColumnList.ColumnIndex(c.Code), "Total", StyleName.TRText);
					else
					{
						var company = cg.MetaData.Find<RenveFen.Framework.Model.Entities.Company>();
						var cic = c.MetaData.Find<CompanyIncomeCategory>();

						// Shown only when not 100, with up to ten decimals, so 62.5 prints as
						// "62.5".
						var inclusion = company.InclusionPercentage != 100m ? "\n" + company.InclusionPercentage.ToString("0.##########") : string.Empty;

						var mine = string.Empty;

						// The mine line needs both mining income and a positive mine number.
						if (cic.HasMiningIncome && cic.MineNumber > 0)
						{
							if (cic.IsNewMine)
								mine = $"\nMine {cic.MineNumber} (New)";
							else
								mine = $"\nMine {cic.MineNumber}";
						}

						var description = company.CompanyName + "\n" + cic.CategoryDescription + mine + "\nDr / (Cr)" + inclusion;

						CellList.AddCell<string>(ColumnList.ColumnIndex(c.Code), description, StyleName.TRText);
					}
				}
			}

			RowList.AddRow(row++, frozen: true, autoResize: true, cells: CellList);

			CellList = new CellList();

			foreach (var cg in clist)
			{
				var o = cg.MetaData.Find<RTCLogic.RTCIncomeType>();

				foreach (var c in cg.Columns)
				{
					// Total columns get no date cell, so this row leaves those cells empty.
					if (c.MetaData.Find<int>() < 0)
						continue;
					else
					{
						var company = cg.MetaData.Find<RenveFen.Framework.Model.Entities.Company>();
						var cic = c.MetaData.Find<CompanyIncomeCategory>();
						var trYearOfCategory = cg.MetaData.Find<RenveFen.Framework.Model.Entities.TRYear>();

						var month = StyleName.TRText;
						// A category year ending on a different date from the selected year is
						// shown in the reference style.
						if (trYearOfCategory.EndDate.Date != trYear.EndDate.Date)
							month = StyleName.TRReference;

						CellList.AddCell<string>(ColumnList.ColumnIndex(c.Code), trYearOfCategory.EndDate.ToString("dd-MMM-yyyy"), month);
					}
				}
			}

			RowList.AddRow(row++, frozen: true, autoResize: true, cells: CellList);

			// This is true when every flag is false, and also when showCapex is empty.
			var noCapex = showCapex.All(c => c.Value.All(cv => !cv.Value));

			row_params["NoCapex"] = noCapex;
			row_params["MiningGroups"] = new string[] { "RTC_H", "RTC_K", "RTC_L", "RTC_M" };

			var options_row = ProcessAlternative(altCTC, row_params);

			foreach (var row_pair in options_row)
			{
				// ProcessAlternative keys are offsets from the first body row. Five header rows
				// have been added, so row is 5 and offset 0 lands at index 5.
				int row_index = row + row_pair.Key;
				Row row_data = row_pair.Value;

				row_data.RowIndex = row_index;

				RowList.Add(row_data);
			}

			// all rows are added

			ColumnList.Sort();
			// Sorting puts rows in index order, whatever order the dictionary handed them out.
			RowList.Sort();

			// For printing, one heading column (Item) and two heading rows are repeated on a
			// landscape page.
			PrintData print_data = new PrintData()
			{
				HeadingColumns = 1,
				HeadingRows = 2,
				Landscape = true
			};

			var styles = await GlobalLogic.GetGlobalStyleList(db);

			// The XML holds the calculation metadata, and the grid holds the laid-out cells.
			var xml = new XmlList("d")
			{
				calcType,
				options,
				dateList,
				groupData,
				trYearData,
				companies,
				trrtcData
			};

			var grid = new Grid()
			{
				PrintData = print_data,
				Styles = styles,

				Columns = ColumnList,
				Rows = RowList
			};

			return new GridResult(xml, grid);
		}
	}
}
