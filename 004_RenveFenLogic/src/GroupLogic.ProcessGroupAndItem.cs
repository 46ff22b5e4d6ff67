using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Serilog;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Reporting;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using Company = RenveFen.Framework.Model.Entities.Company;
using Group = RenveFen.Logic.Reporting.Group;
using TemplateGroup = RenveFen.Framework.Model.Entities.TemplateGroup;
using ColumnList = RenveFen.Data.Grid.ColumnList;
using CompanyIncomeCategory = RenveFen.Framework.Model.Entities.CompanyIncomeCategory;
using RTCIncomeType = RenveFen.Logic.RTCLogic.RTCIncomeType;

namespace RenveFen.Logic;

public static partial class GroupLogic
{
#if OTHER_VERSION // the logger built is GroupLogic.LoggerField.cs's
    static LoggerAdapter logger = null;
#endif

    internal static SortedList<int, Row> ProcessGroup(Group sectionGroup, Dictionary<string, object> otherData)
    {
        var result = new SortedList<int, Row>();

        // Groups have 0 or 1 Company and 0 or 1 RTCIncomeType
        var templateGroup = sectionGroup.MetaData.Find<TemplateGroup>();

        var columnGroups = sectionGroup.Parent.ColumnGroups;

        var decimalPlaces = (int)otherData["DecimalPlaces"];
        var capexAllocRow = (bool)otherData["CapexAllocRow"];
        var isMiningGroup = ((string[])otherData["MiningGroups"]).Contains(templateGroup.GroupCode);

        var dictShowCapex = (Dictionary<RTCIncomeType, Dictionary<int, bool>>)otherData["ShowCapex"];

        var columnList = (ColumnList)otherData["ColumnList"];

        var rowIndex = 0;

        // Groups E, J, K and the two breakdown groups get no header row. Their rows start at key 0
        // with the first item.
        if (templateGroup.GroupCode != "RTC_E" && templateGroup.GroupCode != "RTC_J" && templateGroup.GroupCode != "RTC_K"
            && templateGroup.GroupCode != "RTC_Group_Capex_Adjustment_Breakdown" && templateGroup.GroupCode != "RTC_Group_Royalty_Adjustment_Breakdown")
        {
            // Add Header Row for this group (unless Group E, J or K)
            var cells0 = new CellList();

            Data.Helpers.CreateHelper.AddCell(cells0, columnList.ColumnIndex("Item"), (object)sectionGroup.Name, StyleName.StNormalBoldHeader, tagType: CellType.Text);

            Item sectionItem = null;

            if (templateGroup.GroupCode == "RTC_H" || templateGroup.GroupCode == "RTC_Group_Capex_Adjustment")
            {
                // Get the "Capex allocations" header row in Group K
                sectionItem = sectionGroup.Parent.Parent.GetSection("RTC_K").GetChild("RTC_K").GetChild(5);
            }

            var doColumn = templateGroup.GroupCode == "RTC_A" || templateGroup.GroupCode == "RTC_G" || templateGroup.GroupCode == "RTC_H";

            foreach (var columnGroup in columnGroups)
            {
                var incomeType = columnGroup.MetaData.Find<RTCIncomeType>();

                foreach (var column in columnGroup.Columns)
                {
                    var value = sectionGroup[column].GetValue<decimal>();

                    // Column metadata of -1 marks a total column. Any other value is treated as a
                    // per-company entity column.
                    if (column.MetaData.Find<int>() == -1)
                    {
                        var styleName = StyleName.StStdBoldGreenHeader;

                        if (templateGroup.GroupCode == "RTC_H" || templateGroup.GroupCode == "RTC_Group_Capex_Adjustment")
                        {
                            // The highlight check is skipped on Difference parts because a
                            // difference column has no matching Group K allocation to compare
                            // against.
                            if (columnGroup.MetaData.Find<TRPart>() != TRPart.Difference)
                            {
                                var capexAdjGroup = sectionGroup.Parent.Children.SingleOrDefault(x => x.MetaData.Find<TemplateGroup>().GroupCode == "RTC_Group_Capex_Adjustment");
                                var groupH = sectionGroup.Parent.Children.SingleOrDefault(x => x.MetaData.Find<TemplateGroup>().GroupCode == "RTC_H");

                                var capexAdj = capexAdjGroup?[column].GetValue<decimal>();
                                var hValue = groupH?[column].GetValue<decimal>();

                                // If either group is missing, total is null and the comparison
                                // below uses 0. A non-zero K value is then flagged as a mismatch.
                                decimal? total = (capexAdj.HasValue && hValue.HasValue ? capexAdj.GetValueOrDefault() + hValue.GetValueOrDefault() : null);

                                // sectionItem is only assigned for RTC_H and
                                // RTC_Group_Capex_Adjustment, which is the same condition that
                                // guards this block, so it is non-null here. The GetChild path
                                // must resolve, or this throws.
                                var K = Math.Round(sectionItem[column].GetValue<decimal>(), decimalPlaces);
                                // Both sides are rounded to the report's decimal places before
                                // comparing, so differences below that precision are not
                                // highlighted. For example, with 2 places, 10.004 and 10.001 both
                                // become 10.00.
                                var targetValue = Math.Round(total.GetValueOrDefault(), decimalPlaces);

                                if (K != targetValue)
                                {
                                    // Highlight if there is a mismatch
                                    styleName = StyleName.StGreenTotal;
                                }
                            }
                        }

                        Data.Helpers.CreateHelper.AddCell(cells0, columnList.ColumnIndex(column.Code), value, styleName, tagType: CellType.Float);
                    }
                    else
                    {
                        var company = columnGroup.MetaData.Find<Company>();
                        var companyID = (int?)otherData["DesignatedEntityCompanyId"];

                        // A company id that is not in the ShowCapex table for this income type is
                        // shown. When capexAllocRow is false, short-circuiting skips the lookup
                        // entirely.
                        if (capexAllocRow == false || !dictShowCapex[incomeType].TryGetValue(company.CompanyID, out var showCapex) || showCapex)
                        {
                            var miningIncomeCategory = column.MetaData.Find<CompanyIncomeCategory>();

                            var styleName = doColumn ? StyleName.StStdNumericNoBorder : StyleName.StStdBoldNumeric;

                            // In mining groups, entity columns without mining income or with
                            // MineNumber 0 get no cell at all, so that spot stays empty rather
                            // than showing zero.
                            if (isMiningGroup)
                            {
                                if (miningIncomeCategory.HasMiningIncome == true && miningIncomeCategory.MineNumber > 0)
                                {
                                    if (templateGroup.GroupCode == "RTC_H" && columnGroup.MetaData.Find<TRPart>() != TRPart.Difference)
                                    {
                                        var capexAdjGroup = sectionGroup.Parent.Children.SingleOrDefault(x => x.MetaData.Find<TemplateGroup>().GroupCode == "RTC_Group_Capex_Adjustment");
                                        var groupH = sectionGroup.Parent.Children.SingleOrDefault(x => x.MetaData.Find<TemplateGroup>().GroupCode == "RTC_H");

                                        var K = groupH?[column].GetValue<decimal>() ?? decimal.Zero;

                                        // Only members other than the designated entity get their
                                        // capex adjustment added. The designated entity is
                                        // compared against its RTC_H value alone, and when no
                                        // designated id is set, no member gets the adjustment.
                                        if (companyID is not null && company.CompanyID != companyID)
                                        {
                                            var targetColumnName = miningIncomeCategory.IncomeCategoryIdentifier;
                                            // The capex adjustment is read from the column whose
                                            // Code equals the income category identifier. It is
                                            // looked up three levels up, so it can sit in a
                                            // different column group. SingleOrDefault throws if
                                            // two columns share the code.
                                            var targetColumn = column.Parent.Parent.Parent.Columns.SingleOrDefault(x => x.Code == targetColumnName);

                                            var capEx = capexAdjGroup?[targetColumn].GetValue<decimal>() ?? decimal.Zero;
                                            K = K + capEx;
                                        }

                                        var rowH = Math.Round(sectionItem[column].GetValue<decimal>(), decimalPlaces);
                                        var targetValue = Math.Round(K, decimalPlaces);

                                        if (rowH != targetValue)
                                        {
                                            // Highlight if there is a mismatch
                                            styleName = StyleName.StYellowInputCell;
                                        }

                                        Data.Helpers.CreateHelper.AddCell(cells0, columnList.ColumnIndex(column.Code), (object)value, styleName, tagType: CellType.Float);
                                    }
                                    else
                                    {
                                        Data.Helpers.CreateHelper.AddCell(cells0, columnList.ColumnIndex(column.Code), (object)value, styleName, tagType: CellType.Float);
                                    }
                                }
                            }
                            else
                            {
                                Data.Helpers.CreateHelper.AddCell(cells0, columnList.ColumnIndex(column.Code), (object)value, styleName, tagType: CellType.Float);
                            }
                        }
                    }
                }
            }

            // The prefix increment makes the header the key-0 entry with row number 1.
            // AddAndOffsetRows then shifts each item's rows so they follow it.
            result[rowIndex] = new Row { RowIndex = ++rowIndex, Cells = cells0, ShowAsGroup = true };
        }

        // Text and Data Rows
        var i = 0;
        foreach (var sectionItem in sectionGroup.Children)
        {
            i++;
            // ProcessItem reads this 1-based position from otherData, so it must be set before
            // each call.
            otherData["ItemIndex"] = i;

            // In RTC_J this item is skipped, but it still uses up an ItemIndex value. The items
            // after it keep their original positions, which the index-based styling in ProcessItem
            // depends on.
            if (templateGroup.GroupCode == "RTC_J" && sectionItem.MetaData.Find<string>() == "Add company royalty adjustment")
            {
                // Don't populate
            }
            else
            {
                var itemResult = ProcessItem(sectionItem, otherData);

                AddAndOffsetRows(result, itemResult);

                if (result.Count > 0)
                {
                    // Resets rowIndex to one past the highest key after each item, e.g. keys 0..3
                    // give 4. Nothing later in this method reads rowIndex.
                    rowIndex = result.Keys.Last() + 1;
                }
            }
        }

        return result;
    }

    internal static SortedList<int, Row> ProcessItem(Item sectionItem, Dictionary<string, object> otherData)
    {
        // Parent Group has 0 or 1 Company and 0 or 1 RTCIncomeType
        var templateGroup = sectionItem.Parent.MetaData.Find<TemplateGroup>();
        var itemCode = sectionItem.MetaData.Find<string>();
        var itemIndex = (int)otherData["ItemIndex"];

        var columnGroups = sectionItem.Parent.Parent.ColumnGroups;

        var columnList = (ColumnList)otherData["ColumnList"];

        var rowIndex = 0;

        var capexAllocRow = (bool)otherData["CapexAllocRow"];
        var dictShowCapex = (Dictionary<RTCIncomeType, Dictionary<int, bool>>)otherData["ShowCapex"];

        var isMiningGroup = ((string[])otherData["MiningGroups"]).Contains(templateGroup.GroupCode);

        var result = new SortedList<int, Row>();

        // The first four items of Group E always use the plain bold numeric style, overriding any
        // style chosen earlier.
        bool dontShade = templateGroup.GroupCode == "RTC_E" && itemIndex < 5;

        // Add Data Row
        var cells1 = new CellList();

        // This starts as null so the Item text cell gets the default style, except for the three
        // RTC_J heading items. It is then reused for the numeric cells.
        var styleName = (StyleName?)null;

        if (templateGroup.GroupCode == "RTC_J")
        {
            if (itemCode == "Gross sales @ royalty percentage"
                || itemCode == "Royalty expense"
                || itemCode == "Royalty net expense")
            {
                styleName = StyleName.StNormalBoldHeader;
            }
        }

        Data.Helpers.CreateHelper.AddCell(cells1, columnList.ColumnIndex("Item"), (object)itemCode, styleName);

        foreach (var columnGroup in columnGroups)
        {
            var incomeType = columnGroup.MetaData.Find<RTCIncomeType>();

            foreach (var column in columnGroup.Columns)
            {
                var value = sectionItem[column];

                if (column.MetaData.Find<int>() == -1)
                {
                    // Total column
                    styleName = StyleName.StStdBoldNumeric;

                    if (templateGroup.GroupCode == "RTC_E")
                    {
                       styleName = StyleName.StBlackTotal;
                    }
                    else if (templateGroup.GroupCode == "RTC_J")
                    {
                        if (itemIndex is 1 or 2 or 3)
                        {
                            styleName = StyleName.StBlackTitle;
                        }
                        else if (itemIndex is 4 or 7 or 9)
                        {
                            styleName = StyleName.StStdBoldNumeric;

                            var trPart = columnGroup.MetaData.Find<TRPart>();

                            // This branch is only reached for items 4, 7 and 9, so itemIndex == 8
                            // is never true here and the negative-value highlight is never
                            // applied.
                            if (itemIndex == 8 && trPart != TRPart.Difference && value.GetValue<decimal>() < decimal.Zero)
                            {
                                // Negative values Row 8 for Royalty Net Payable are highlighted as a warning
                                styleName = StyleName.StGreenTotal;
                            }
                        }
                        else
                        {
                            // All other items are black styled
                            styleName = StyleName.StBlackTotal;
                        }
                    }
                    else if (templateGroup.GroupCode == "RTC_K" && itemIndex == 7)
                    {
                        styleName = StyleName.StStdBoldGreenHeader;

                    }

                    // Applied last so that it overrides every group-specific total style chosen
                    // above.
                    if (dontShade)
                    {
                        styleName = StyleName.StStdBoldNumeric;
                    }

                    Data.Helpers.CreateHelper.AddCell(cells1, columnList.ColumnIndex(column.Code), value.GetValue<decimal>(), styleName, tagType: CellType.Float);
                }
                else
                {
                    // Entity column
                    var company = columnGroup.MetaData.Find<Company>();

                    if (capexAllocRow == false || !dictShowCapex[incomeType].TryGetValue(company.CompanyID, out var showCapex) || showCapex)
                    {
                        // In RTC_J, entity cells for items 1, 2, 3 and 5 are left out, so those
                        // rows carry only total-column values.
                        if (templateGroup.GroupCode != "RTC_J" || itemIndex is not (1 or 2 or 3 or 5))
                        {
                            var miningIncomeCategory = column.MetaData.Find<CompanyIncomeCategory>();

                            styleName = StyleName.StStdNumericNoBorder;

                            // A null stored value means the company has no income of this type.
                            // GetValue<decimal> still writes a number, but with the footnote
                            // style.
                            if (value.Value is null)
                            {
                                // Apply footnote style if there is no income of this type
                                styleName = StyleName.StFootNoteNormal;
                            }

                            if (templateGroup.GroupCode == "RTC_K")
                            {
                                if (itemIndex == 5 || itemIndex == 7)
                                {
                                    styleName = StyleName.StStdBoldNumeric;
                                }
                                else if (itemIndex == 6)
                                {
                                    styleName = StyleName.StBlackTotal;
                                }
                            }

                            if (dontShade)
                            {
                                styleName = StyleName.StStdBoldNumeric;
                            }

                            // In mining groups only add the value for mining entities
                            var hasMining = miningIncomeCategory.HasMiningIncome; 
                            if (isMiningGroup)
                            {
                                if (hasMining == true && miningIncomeCategory.MineNumber > 0)
                                {
                                    Data.Helpers.CreateHelper.AddCell(cells1, columnList.ColumnIndex(column.Code), (object)value.GetValue<decimal>(), styleName, tagType: CellType.Float);
                                }
                            }
                            else
                            {
                                Data.Helpers.CreateHelper.AddCell(cells1, columnList.ColumnIndex(column.Code), (object)value.GetValue<decimal>(), styleName, tagType: CellType.Float);
                            }
                        }
                    }
                }
            }
        }

        // Both sides use rowIndex++, so the key is 0 and the row is created with 1; rowIndex ends
        // at 2 but is not read again. The result always holds exactly one row.
        result[rowIndex++] = new Row { RowIndex = rowIndex++, Cells = cells1, ShowAsGroup = true };

        return result;
    }

#if NOT_YET_COMPILING // another program version: Reports.Nhria.Logic.CreateTemplateXmlResult, db.CompanyGroups/Companies/CompanyTaxPeriods/TemplateXmlColumns, CompanyTaxPeriod.CompanyConsolidations, ConsStatusType and the CealValues of CompanyGroupRTCData exist nowhere; the copy written for this model is GroupLogic.CreateCombinedRTCXML.cs (listed out)
    internal static async Task<GridResult> CreateCombinedRTCXML(IRenveFenDbContext db, int groupID, int taxPeriodID, int currentUserID)
    {
        // A group's data comes from many companies; we need to merge the data from many companies into a single row
        Dictionary<string, object> otherData = new();

        // Create Tables at the end
        var tableData = new Dictionary<string, object>();

        // Dictionary already should contains the Calc Headers, as well as for each Income Type, the N amounts needed for calc

        var currentGroup = await db.CompanyGroups.AsNoTracking()
            .Include(x => x.Parent)
            .Include(x => x.Parent.Parent)
            .Include(x => x.Parent.Parent.Parent)
            .Include(x => x.Parent.Parent.Parent.Parent)
            .FirstAsync(x => x.CompanyGroupID == groupID);

        // Each FirstAsync throws if no record matches, so a missing group, company or company tax
        // period fails the whole report.
        var currentCompany = await db.Companies.AsNoTracking()
            .FirstAsync(x => x.CompanyID == currentGroup.CompanyID);

        var consCompanyTaxPeriod = await db.CompanyTaxPeriods.AsNoTracking()
            .Include(x => x.Company)
            .Include(x => x.CompanyConsolidations.Select(c => c.SubsidiaryCompany))
            .FirstAsync(x => x.TaxPeriodID == taxPeriodID && x.CompanyID == currentCompany.CompanyID);

        var startDate = await db.TaxPeriodStartDate(taxPeriodID);
        var endDate = await db.TaxPeriodEndDate(taxPeriodID);


        // Always use the current company, can't change to the thin cap entity

        var designatedEntityRTCData = await GetRTCGroupDataForCompany(db, currentCompany, startDate, endDate);

        var companyRTCData = new List<CompanyGroupRTCData>();

        // The Designated Entity is always the consolidated/DTC entity and we should include it in the towns
        // On the EOL form an entity is not included in towns if it's being included under the consolidated entity

        // Loop over all of the consolidation members and get the RTC data for them to include in the towns
        foreach (var cc in consCompanyTaxPeriod.CompanyConsolidations)
        {
            // Members marked Removed are left out of the combined figures. Every other status is
            // included.
            if (cc.Status != ConsStatusType.Removed)
            {
                // The main company has already been added above for the towns
                var calc = await GetRTCGroupDataForCompany(db, cc.SubsidiaryCompany, startDate, endDate);
                companyRTCData.Add(calc);
            }
        }


        // Template column set 6 must exist, or FirstAsync throws.
        var columnList = await db.TemplateXmlColumns.AsNoTracking()
            .FirstAsync(x => x.TemplateXmlColumnsID == 6);

        var templateXmlResult = await Reports.Nhria.Logic.CreateTemplateXmlResult(db, "Group Details", taxPeriodID, currentUserID, columnList,
            customSetup: sg =>
            {
                sg.GroupCode = "RTC_K";

                // Only these group codes apply the mining-entity column filter in ProcessGroup and
                // ProcessItem.
                otherData["MiningGroups"] = new string[] { "RTC_C", "RTC_D", "RTC_E", "RTC_H", "RTC_Group_Capex_Adjustment" };
                otherData["DesignatedEntityCompanyId"] = designatedEntityRTCData.CompanyID;
                otherData["TaxPeriodID"] = taxPeriodID;
                // True means entity columns are shown only where ShowCapex allows. The table below
                // holds only the designated entity, so any other company id is shown by
                // ProcessGroup and ProcessItem.
                otherData["CapexAllocRow"] = true;

                // First, build up a table of if the value should be shown, depending on the type of section
                Dictionary<RTCIncomeType, Dictionary<int, bool>> dictShowCapex = new()
                {
                    {
                        RTCIncomeType.TotalIncome, new()
                        {
                            { designatedEntityRTCData.CompanyID, true }
                        }
                    },
                    {
                        RTCIncomeType.MiningIncome, new()
                        {
                            { designatedEntityRTCData.CompanyID, true }
                        }
                    },
                    {
                        RTCIncomeType.OtherIncome, new()
                        {
                            { designatedEntityRTCData.CompanyID, false }
                        }
                    }
                };

                otherData["ShowCapex"] = dictShowCapex;
            },
            rowSetup: (grp, item, result, ctr, sectionItem) =>
            {
                // Generate the calculators needed for each income type and each company
                result.RowData["CealValues"] = designatedEntityRTCData.CealValues.Where(x => x.Key.Field<int>("TaxPeriodID") == taxPeriodID).ToDictionary(x => x.Key, x => x.Value);
                result.RowData["DesignatedEntityRTCData"] = designatedEntityRTCData;
                result.RowData["CompanyRTCData"] = companyRTCData;
                result.RowData["CurrentUserID"] = currentUserID;
                result.RowData["CurrentCompanyID"] = currentCompany.CompanyID;
                // Prefers the unconsolidated calculation header and falls back to the consolidated
                // one. It is null if neither exists.
                result.RowData["LastCalculationHeader"] = designatedEntityRTCData.Unconsolidated?.Header ?? designatedEntityRTCData.Consolidated?.Header;
                result.RowData["TableData"] = tableData;
                // Templates and OtherData point to the same dictionary, so a change made through
                // one key is seen through the other.
                result.RowData["Templates"] = otherData;
                result.RowData["OtherData"] = otherData;

                return Task.CompletedTask;
            },
            groupSetup: (section, sectionGroup, item, result, ctr, sg) =>
            {
                // Generate the calculators needed for each income type and each company
                result.RowData["CompanyGroup"] = currentGroup;
                result.RowData["CealValues"] = designatedEntityRTCData.CealValues.Where(x => x.Key.Field<int>("TaxPeriodID") == taxPeriodID).ToDictionary(x => x.Key, x => x.Value);
                result.RowData["DesignatedEntityRTCData"] = designatedEntityRTCData;
                result.RowData["CompanyRTCData"] = companyRTCData;
                result.RowData["CurrentUserID"] = currentUserID;
                result.RowData["CurrentCompanyID"] = currentCompany.CompanyID;
                result.RowData["LastCalculationHeader"] = designatedEntityRTCData.Unconsolidated?.Header ?? designatedEntityRTCData.Consolidated?.Header;
                result.RowData["TableData"] = tableData;
                result.RowData["Templates"] = otherData;
                result.RowData["OtherData"] = otherData;

                return Task.CompletedTask;
            }
        );

        return templateXmlResult;
    }
#endif

#if NOT_YET_COMPILING // waits on the CreateCombinedRTCXML above; it returns JSON, while the client parses the XML "u" wrapper of the GroupLogic.CombinedXmlGetters.cs copy
    public async static Task<string> GetCombinedRTCXML(IRenveFenDbContext db, int groupID, int taxPeriodID, int currentUserID)
    {
        var gridResult = await CreateCombinedRTCXML(db, groupID, taxPeriodID, currentUserID);

        // The grid result is serialised with default Newtonsoft settings, so its public members
        // decide the JSON shape.
        var jsonResult = JsonConvert.SerializeObject(gridResult);

        return jsonResult;

    }
#endif

#if NOT_YET_COMPILING // another program version: CompanyGroupRTCData(int) and RefreshDataAsync exist nowhere (this model fills CompanyGroupRTCData in GroupLogic.GetRTCGroupDataForCompanyV2.cs, GetRTCGroupDataForCompanyV2)
    internal static async Task<CompanyGroupRTCData> GetRTCGroupDataForCompany(IRenveFenDbContext db, Company company, DateTime startDate, DateTime endDate, int? overrideLastCalcHeaderId = null)
    {
        var groupData = new CompanyGroupRTCData(company.CompanyID);

        // overrideLastCalcHeaderId is passed through as given; null lets RefreshDataAsync choose
        // the calculation header.
        await groupData.RefreshDataAsync(db, startDate, endDate, overrideLastCalcHeaderId);

        return groupData;
    }
#endif
}
