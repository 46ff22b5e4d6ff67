/*
 * Builds a combined current tax liability report for one group and tax period, and returns it as
 * an XML data list plus a printable grid. For each company the user can access in the group, it
 * loads CTL data up to the period end date and sends a progress update. It keeps three header
 * lists aligned by index with the company list, padding them with nulls where a company has no tax
 * years. The tax years found across all companies become the report columns. Template groups are
 * summed into a DataTable of group rows and per-item rows, which are then turned into styled grid
 * cells followed by a grand totals row.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data;
using System.Data.Entity;
using System.Globalization;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Security.Cryptography;
using System.Threading.Tasks;
using DevExpress.XtraSplashScreen;
using EnumsNET;
using MoreLinq;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.Grid;
using RenveFen.Data.Helpers;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Utilities;
using RenveFen.Utilities.WaitOperations;
using Z.EntityFramework.Plus;
using static RenveFen.Framework.Model.FetchHelper;
using static RenveFen.Utilities.WaitOperations.WaitOperationUpdateChannel;
using CellType = RenveFen.Data.CellType;
using Column = RenveFen.Data.Grid.Column;

namespace RenveFen.Logic
{
   public static partial class GroupLogic
   {
      #region Combined Calculation Reports

      /// <summary>
      /// The work runs in three phases: load per-company data, sum it into the DataTable, then
      /// render grid rows from the DataTable while building the grand totals.
      /// </summary>
      public static async Task<GridResult> CreateCombinedCTLXML(IRenveFenDbContext db, int groupID, int taxPeriodID, int currentUserID)
      {
         var group = DatabaseSelector.SelectGroup(db, groupID);

         // The order of this list fixes the index i used later by ctlDatas and by the three header
         // lists, so all of them are filled in one loop over it.
         var companies = await FetchHelper.SelectCompaniesAccessibleByGroupAndUser(db, groupID, currentUserID);

         var taxPeriod = await DatabaseSelector.SelectTaxPeriod(db, taxPeriodID);
         // The template's groups decide which report sections exist; each template GroupCode is
         // looked up in every company's most recent CTL calculation groups.
         var template = DatabaseSelector.SelectTemplateByName(db, "Current Tax Liability");
         var templateItems = DatabaseSelector.SelectTemplateGroupsByTemplate(db, template.TemplateID);

         var ctlDatas = new List<CompanyGroupCTLData>();
         var companiesWithoutData = new Dictionary<int, bool>();
         var calcHeaders = new List<CalcHeader>();
         var ctlHeaders = new List<CTLHeader>();
         var ctlOBHeaders = new List<CTLOBHeader>();
         var groupCBCAvailable = false;

         IEnumerable<int> taxYearIDs = new List<int>();

         var updateChannel = GetWaitOperationUpdateChannel();
         var measuredTask = CreateMeasuredTask("Combined ITL Progress:", companies.Count);
         var progress = 0;

         foreach (var company in companies)
         {
            // The update is sent before progress is incremented, so the first company is reported
            // at 0 and the last at companies.Count - 1.
            await updateChannel.SendUpdateAsync(measuredTask.UpdateTask("Processing: " + company.CompanyName, progress));
            progress++;

            // Loads from the earliest company date to the period end, so every historical tax year
            // up to the period can appear as a column.
            var ctlData = await GetCTLGroupDataForCompany(db, company, RenveFen.Data.Company.MIN_DATE, taxPeriod.EndDate);
            ctlDatas.Add(ctlData);

            if (ctlData.TaxYears.Count > 0)
            {
               // Union removes duplicates, so a tax year ID used by several companies yields only
               // one column.
               taxYearIDs = taxYearIDs.Union(ctlData.MostRecentCTLItems.FilterHistoryRange());
               companiesWithoutData[company.CompanyID] = false;
            }
            else
            {
               companiesWithoutData[company.CompanyID] = true;
            }

            if (ctlData.CBCs.Count > 0)
               groupCBCAvailable = true;

            // A company without tax years gets null headers rather than its calculation data.
            if (companiesWithoutData[company.CompanyID])
            {
               // Null placeholders keep calcHeaders, ctlHeaders and ctlOBHeaders the same length
               // as companies, so position i always matches companies[i] in the XML lists.
               calcHeaders.Add(null);
               ctlHeaders.Add(null);
               ctlOBHeaders.Add(null);
            }
            else
            {
               calcHeaders.Add(ctlData.MostRecentCalculation);
               ctlHeaders.Add(ctlData.MostRecentCTL);
               ctlOBHeaders.Add(ctlData.CTLOB);
            }
         }

         // Ordering by descending end date puts the newest tax year in the first year column and
         // the oldest in the last.
         var taxYears = DatabaseSelector.SelectAllTaxYears(db).Where(ty => taxYearIDs.Contains(ty.TaxYearID)).OrderByDescending(ty => ty.EndDate).ToList();
         var taxYearDescriptions = taxYears.Select(ty => ty.Description).Distinct();

         // Because of the descending order, the last entry is the tax year with the earliest end
         // date; with no tax years a blank TaxYear is used so lastTaxYear itself is never null.
         var lastTaxYear = taxYears.LastOrDefault();
         if (lastTaxYear == null)
            lastTaxYear = new RenveFen.Framework.Model.Entities.TaxYear();

         var lastTaxYearDescription = lastTaxYear.Description;

         var calcType = new RenveFen.Data.CalcType
         {
            Value = "Group_Combined_CTL",
            NumberFormat = await GlobalLogic.CreateNumberFormat(db),
            PercentageFormat = await GlobalLogic.CreatePercentageFormat(db),
            ExchangeRateFormat = await GlobalLogic.CreateExchangeRateFormat(db)
         };

         var calcOptions = new GeneralCalcOptions
         {
            Title = string.Format("Combined CTL [{0} - Ending: {1:d MMM yyyy}]", group.GroupName, taxPeriod.EndDate),
            GroupCBCAvailable = groupCBCAvailable
         };

         var taxPeriodsDataXml = new XmlList("dl");
         taxPeriodsDataXml.Add(new StartDate() { Value = taxPeriod.StartDate });
         taxPeriodsDataXml.Add(new EndDate() { Value = taxPeriod.EndDate });

         var groupData = InitHelper.CopyFrom(new RenveFen.Data.Group(), group);

         var taxPeriodData = InitHelper.CopyFrom(new RenveFen.Data.TaxPeriod(), taxPeriod);

         var companyDataList = new XmlList("col");
         foreach (var company in companies)
            companyDataList.Add(InitHelper.CopyFrom(new RenveFen.Data.Company(), company));

         var currentCalcDataXml = new XmlList("ccl");
         foreach (var calcHeader in calcHeaders)
         {
            if (calcHeader == null)
               currentCalcDataXml.Add(new RenveFen.Data.CurrentCalculation());
            else
               currentCalcDataXml.Add(InitHelper.CopyFrom(new RenveFen.Data.CurrentCalculation(), calcHeader));
         }

         #region Income Tax Liability Report

         // Generate the XML

         var ctlDataXml = new XmlList("itll");

         for (var i = 0; i < ctlHeaders.Count; i++)
         {
            var ctlHeader = ctlHeaders[i];
            var ctlOBHeader = ctlOBHeaders[i];
            if (ctlHeader == null)
               ctlDataXml.Add(new RenveFen.Data.CTL());
            else
               ctlDataXml.Add(InitHelper.CopyFrom(new RenveFen.Data.CTL(), ctlHeader, ctlOBHeader));
         }

         // Holds one grand total per column. Only "Total" exists here; the tax-year keys are added
         // in the column loop, which must run before the group rows are rendered.
         var totals = new SortedList<string, decimal>(taxYears.Count) {{ "Total", 0 }};

         var dataTable = new DataTable { Locale = CultureInfo.InvariantCulture };
         dataTable.Columns.Add("Item", typeof(String));
         dataTable.Columns.Add("Total", typeof(Decimal));
         foreach (string taxYear in taxYearDescriptions)
            dataTable.Columns.Add(taxYear, typeof(Decimal));

         // A SortedList keyed by group code, so sections are rendered in sorted code order rather
         // than template order, and a repeated group code replaces the earlier section.
         var dataRowGroups = new SortedList<string, List<DataRow>>();

         foreach (var templateItem in templateItems)
         {
            var dataRows = new List<DataRow>();
            dataRowGroups[templateItem.GroupCode] = dataRows;

            // Each section starts with its group row, set to zero in Total and every year so the
            // additions below start from zero.
            var groupRow = dataTable.NewRow();
            groupRow["Item"] = templateItem.DisplayText;
            groupRow["Total"] = 0;

            foreach (string taxYear in taxYearDescriptions)
               groupRow[taxYear] = 0;

            dataRows.Add(groupRow);

            var companyDataRows = new List<DataRow>();

            for (int i = 0; i < companies.Count; i++)
            {
               // ctlDatas[i] belongs to companies[i] because both lists were filled in the same
               // company loop.
               var ctlData = ctlDatas[i];

               var calcGroup = ctlData.MostRecentCTLCalcGroups.FilterByCode(templateItem.GroupCode);

               var calcItems = ctlData.MostRecentCTLCalcItems.FilterByGroup(calcGroup.CalculationGroupID).OrderBy(ci => ci.Sequence);

               // A group with no calculation items adds its values straight into the group row. A
               // group with items produces per-item rows instead, and these reach the group row
               // only for CTL_H.
               if (!calcItems.Any())
               {
                  foreach (var taxYear in taxYears)
                  {
                     var ctlItem = ctlData.MostRecentCTLItems.FilterByGroupAndTaxYear(calcGroup.CalculationGroupID, taxYear.TaxYearID);
                     // For CTL_A every year's value goes into the earliest tax year's column. For
                     // example, 100 in one year and 50 in another both land in that one column as
                     // 150, and Total also rises by 150.
                     if (calcGroup.GroupCode == "CTL_A")
                     {
                        var currentTotal = groupRow.GetCellValueOrDefault<decimal>(lastTaxYearDescription);
                        groupRow[lastTaxYearDescription] = currentTotal + ctlItem.Value;
                     }
                     else
                     {
                        var currentTotal = groupRow.GetCellValueOrDefault<decimal>(taxYear.Description);
                        groupRow[taxYear.Description] = currentTotal + ctlItem.Value;
                     }

                     // DBNull.ToString() returns an empty string, so an unset Total is read as 0.
                     decimal rowTotal = string.IsNullOrEmpty(groupRow["Total"].ToString()) ? 0 : (decimal)groupRow["Total"];
                     rowTotal += ctlItem.Value;
                     groupRow["Total"] = rowTotal;
                  }
               }
               else
               {
                  // The first pass creates one row per distinct display text. Because rows are
                  // matched by text, the same item text from several companies shares one row and
                  // their values add up.
                  foreach (var calcItem in calcItems)
                  {
                     var companyDataRow = companyDataRows.Find(row => row["Item"].ToString() == calcItem.DisplayText);
                     if (companyDataRow == null)
                     {
                        companyDataRow = dataTable.NewRow();
                        companyDataRow["Item"] = calcItem.DisplayText;
                        companyDataRows.Add(companyDataRow);
                     }
                  }

                  // The second pass adds each company's value for every tax year into the matching
                  // row and into that row's Total.
                  foreach (var calcItem in calcItems)
                  {
                     var companyDataRow = companyDataRows.Find(row => row["Item"].ToString() == calcItem.DisplayText);

                     foreach (var taxYear in taxYears)
                     {
                        var ctlItem = ctlData.MostRecentCTLItems.FilterByGroupTaxYearAndCalculationItem(calcGroup.CalculationGroupID, taxYear.TaxYearID, calcItem.CalculationItemID);
                        var currentTotal = companyDataRow.GetCellValueOrDefault<decimal>(taxYear.Description);
                        companyDataRow[taxYear.Description] = currentTotal + ctlItem.Value;

                        var currentTotal2 = companyDataRow.GetCellValueOrDefault<decimal>("Total");
                        currentTotal2 += ctlItem.Value;
                        companyDataRow["Total"] = currentTotal2;
                     }
                  }
               }
            }

            // Only CTL_H rolls its item rows up into the group row. In other groups that have
            // items, the group row holds only what companies without items added.
            if (templateItem.GroupCode == "CTL_H")
            {
               foreach (var companyDataRow in companyDataRows)
               {
                  groupRow["Total"] = (decimal)groupRow["Total"] + (decimal)companyDataRow["Total"];

                  foreach (string taxYear in taxYearDescriptions)
                     groupRow[taxYear] = (decimal)groupRow[taxYear] + (decimal)companyDataRow[taxYear];
               }
            }

            // The section list is the group row followed by the item rows; the rendering loop
            // relies on this order.
            dataRows.AddRange(companyDataRows);
         }

         #endregion

         // Create the grid columns

         var columns = new ColumnList();
         // Grid column indexes follow the DataTable layout: Item at 0, Total at 1, then one column
         // per tax-year description, newest first.
         var colIndex = 0;

         columns.AddColumn<string>(colIndex++, "Item", 200, 0, 50, 10, null, null, null, null, true, true, System.Windows.Forms.DataGridViewColumnSortMode.NotSortable)
                .AddColumn<decimal>(colIndex++, "Total", 70, 0, 50, 10, null, null, null, null, true, null, System.Windows.Forms.DataGridViewColumnSortMode.NotSortable);
         foreach (string taxYear in taxYearDescriptions)
         {
            columns.AddColumn<decimal>(colIndex++, taxYear, 70, 0, 50, 10, null, null, null, null, true, null, System.Windows.Forms.DataGridViewColumnSortMode.NotSortable);
            // This adds the totals key for the year; the rendering loop below adds to
            // totals[taxYear] and depends on the key existing.
            totals[taxYear] = 0;
         }

         var rows = new RowList();
         var cells = new CellList();
         var ri = 0;

         #region Grid Header Rows

         // Banner Header Row
         cells = new CellList();
         // The banner cell spans columns.Count columns, so it covers the full width of the grid.
         cells.AddCell<string>(columns.ColumnIndex("Item"), "Combined Current Tax Liability [" + group.GroupName + " - Ending: " + taxPeriod.EndDate.ToString("d MMM yyyy") + "]", StyleName.done, columns.Count);
         rows.AddRow(ri++, null, true, true, true, null, null, null, null, null, cells);

         // TaxYear Header Row
         cells = new CellList();
         cells.AddCell<string>(columns.ColumnIndex("Total"), "Total", StyleName.HText);
         foreach (string taxYear in taxYearDescriptions)
            cells.AddCell<string>(columns.ColumnIndex(taxYear), taxYear + "\nDr / (Cr)", StyleName.HText);
         rows.AddRow(ri++, null, true, true, true, null, null, null, null, null, cells);

         #endregion

         #region Group Data Rows

         // Sections come out in the SortedList's key order, and each is preceded by an empty
         // spacer row.
         foreach (var dataRowGroup in dataRowGroups)
         {
            var groupTemplate = dataRowGroup.Value;

            // Add empty row starter
            rows.AddRow(ri++);

            // Create and sum the rows
            var groupRow = groupTemplate.FirstOrDefault();
            if (groupRow != null)
            {
               cells = new CellList();
               cells.AddCell(columns.ColumnIndex("Item"), groupRow["Item"].ToString(), StyleName.anInterest, null, null, CellType.Text);
            }

            // This is always true here, because every section holds at least its group row.
            if (groupTemplate.Count > 0)
            {
               // CTL_C shows only its label. Its amounts are neither placed in cells nor added to
               // the grand totals.
               if (dataRowGroup.Key != "CTL_C")
               {
                  cells.AddCell(columns.ColumnIndex("Total"), groupRow["Total"], StyleName.ptl_done, null, null, CellType.Number);
                  // The group rows of all other sections count towards the grand totals.
                  totals["Total"] += (decimal)groupRow["Total"];

                  foreach (var taxYear in taxYearDescriptions)
                  {
                     var item = groupRow[taxYear];
                     totals[taxYear] += (decimal)item;

                     if (dataRowGroup.Key == "CTL_A")
                     {
                        // CTL_A amounts sit only in the earliest-year column, so only that cell is
                        // shown. Its other year columns still feed the totals, but they are zero
                        // there.
                        if (taxYear == lastTaxYearDescription)
                           cells.AddCell(columns.ColumnIndex(taxYear), item, StyleName.AmotDone, null, null, CellType.Number);
                     }
                     else if (dataRowGroup.Key == "CTL_B")
                     {
                        var taxYearStyle = StyleName.AmotDone;
                        // A positive CTL_B amount gets the Luckystrike style; zero and negative
                        // amounts get AmotDone.
                        if ((decimal)item > 0)
                           taxYearStyle = StyleName.Luckystrike;

                        cells.AddCell(columns.ColumnIndex(taxYear), item, taxYearStyle, null, null, CellType.Number);
                     }
                     else if (dataRowGroup.Key == "CTL_H")
                        cells.AddCell(columns.ColumnIndex(taxYear), item, StyleName.ptl_done, null, null, CellType.Number);
                     else
                        cells.AddCell(columns.ColumnIndex(taxYear), item, StyleName.AmotDone, null, null, CellType.Number);
                  }
               }
               rows.AddRow(ri++, null, true, null, true, null, null, null, null, null, cells);
            }

            if (groupTemplate.Count > 1)
            {
               // Item rows come after the group row and show each item's values in the Debit
               // style.
               foreach (var dataRow in groupTemplate.Skip(1))
               {
                  cells = new CellList();
                  cells.AddCell(columns.ColumnIndex("Item"), dataRow["Item"], null, null, null, CellType.ConnectorCell);
                  cells.AddCell(columns.ColumnIndex("Total"), dataRow["Total"], StyleName.ptl_done, null, null, CellType.Number);

                  // CTL_H's item rows are already included in its group row, so adding them again
                  // would double-count them. Item rows of other sections are counted alongside
                  // their group row.
                  if (dataRowGroup.Key != "CTL_H")
                     totals["Total"] += (decimal)dataRow["Total"];

                  foreach (var taxYear in taxYearDescriptions)
                  {
                     var item = dataRow[taxYear];

                     cells.AddCell(columns.ColumnIndex(taxYear), item, StyleName.Debit, null, null, CellType.Number);

                     if (dataRowGroup.Key != "CTL_H")
                        totals[taxYear] += (decimal)item;
                  }

                  rows.AddRow(ri++, null, true, null, true, null, null, null, null, null, cells);
               }
            }
         }

         #endregion

         #region Totals row

         // A blank spacer row separates the sections from the grand totals row.
         rows.AddRow(ri++);

         cells = new CellList();
         cells.AddCell(columns.ColumnIndex("Item"), "Total", StyleName.anInterest, null, null, CellType.Text);
         cells.AddCell(columns.ColumnIndex("Total"), totals["Total"], StyleName.TaxTotal, null, null, CellType.Number);
         // When there are no tax years, only the Total cell is written.
         if (taxYears.Count > 0)
         {
            foreach (var taxYear in taxYearDescriptions)
               cells.AddCell(columns.ColumnIndex(taxYear), totals[taxYear], StyleName.TaxTotal, null, null, CellType.Number);
         }

         rows.AddRow(ri++, null, true, null, true, null, null, null, null, null, cells);

         #endregion

         columns.Sort();
         rows.Sort();

         // Two heading rows match the banner and the tax-year header rows, and one heading column
         // matches Item.
         var printData = new PrintData
         {
            Landscape = true,
            HeadingColumns = 1,
            HeadingRows = 2
         };

         var globalStyleList = await GlobalLogic.GetGlobalStyleList(db);

         // The root list "d" gathers the calc type, options, period dates, group, tax period and
         // the three company-aligned lists col, ccl and itll.
         var xml = new XmlList("d");
         xml.Add(calcType);
         xml.Add(calcOptions);
         xml.Add(taxPeriodsDataXml);
         xml.Add(groupData);
         xml.Add(taxPeriodData);
         xml.Add(companyDataList);
         xml.Add(currentCalcDataXml);
         xml.Add(ctlDataXml);

         var grid = new RenveFen.Data.Grid.Grid
         {
            PrintData = printData,
            Styles = globalStyleList,
            Columns = columns,
            Rows = rows
         };

         // The XML and the grid are returned together for the caller to use.
         return new GridResult(xml, grid);
      }

      #endregion Combined CTL
   }
}
