using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Data;
using System.Threading.Tasks;
using RenveFen.Utilities;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Data.Helpers;
using RenveFen.Logic.Reporting;
using RenveFen.Tracer.Serilog.Adapters;
using Company = RenveFen.Framework.Model.Entities.Company;
using TRYear = RenveFen.Framework.Model.Entities.TRYear;
using TemplateGroup = RenveFen.Framework.Model.Entities.TemplateGroup;
using ColumnList = RenveFen.Data.Grid.ColumnList;

namespace RenveFen.Logic
{
    /// <summary>
    /// Class for Group methods.
    /// </summary>
    public static partial class GroupLogic
    {
#if NOT_YET_COMPILING // another program version: RenveFenReportBL, AlternativeBL, GenerateXML and CompanyGroupCBCData.StartDate/EndDate/GroupCBCXML exist nowhere; nothing built calls it
        private static async Task<CompanyGroupCBCData> GetCBCGroupDataForCompany(IRenveFenDbContext db, Company company, DateTime startDate, DateTime endDate)
        {
            // Get the combined displays from the query
            var (countryDictionary, gridModelHeader, combinedData) =
                await RenveFenReportBL.FetchCBCComputation(db, company.CompanyID, startDate, endDate, null, true);

            var allAlternatives =
                await new AlternativeBL(db).GetAlternativesWithDetails(company, TemplateType.CBCReport);

            var gridResults = RenveFenReportBL.GenerateCBCPreTable(db, combinedData, allAlternatives,
                new Dictionary<string, object> { { "ColumnList", gridModelHeader.ColumnList } });

            // The SortedList keeps rows ordered by key, and the XML is written in that order.
            var dictionary = new SortedList<int, RenveFen.Data.Grid.Row>();
            bool first = true;

            foreach (var desiredAlternative in allAlternatives)
            {
                if (first)
                {
                    first = false;
                }
                else
                {
                    // A blank row is added between alternatives but not before the first one. Its
                    // key is the current row count.
                    dictionary.Add(dictionary.Count, Row.Create(dictionary.Count, "",
                        null, null, null, null, "", null, null, "", null, null));
                }

                AddAndOffsetRows(dictionary, gridResults.ProcessAlternative(desiredAlternative,
                    new Dictionary<string, object> { { "ColumnList", gridModelHeader.ColumnList }, { "Header", gridResults.Header } }));
            }

            var groupCBCModel = new CompanyGroupCBCData
            {
                StartDate = startDate,
                EndDate = endDate,
                GroupCBCXML = GenerateXML.ToString(dictionary, RenveFenReportBL.CaculateCBCComputationGroupXMLFields(gridResults.Model))
            };
            return groupCBCModel;
        }
#endif

#if OTHER_VERSION // the copy built is GroupLogic.CreateCombinedTRRTCXML.cs (this one needs db.GetGroup/TRYears, GetTemplateGroupsForTRRTC and a GridResult.ProcessAlternative of another program)
        /// <summary>
        /// Create a combined TRR/TC table for all members of the group based on TR year.
        /// </summary>
        /// <param name="db"></param>
        /// <param name="groupID"></param>
        /// <param name="trYearID"></param>
        /// <param name="currentUserID"></param>
        /// <returns></returns>
        internal static async Task<GridResult> CreateCombinedTRRTCXML(IRenveFenDbContext db, int groupID, int trYearID, int currentUserID)
        {
            // Get the group from the database based on its ID, as well as what companies are part of it.
            var group = db.GetGroup(groupID);

            // Get the TR year from the database based on its ID.
            var trYear = db.TRYears.SingleOrDefault(x => x.TRYearID == trYearID);

            // Get the TemplateGroups that contain the TRRTC report.
            var templateGroupList = GetTemplateGroupsForTRRTC(db, trYear);

            // This query is not materialized, so it is re-evaluated over templateGroupList each
            // time it is enumerated.
            var templateGroupNames = templateGroupList.Select(tg => tg.GroupName);
            var templateGroupCodes = templateGroupList.Select(tg => tg.GroupCode).ToList();
            // The extra codes are added only to the code list, after the template group codes.
            // They have no matching names.
            templateGroupCodes.Add("TRRTC_Extra");
            templateGroupCodes.Add("RTC_Extra");

            // The TR year runs into the following calendar year. The start uses Year and the end
            // uses Year + 1. An invalid month and day pair throws ArgumentOutOfRangeException.
            var startDate = new DateTime((int)trYear.Year, trYear.StartMonth.MonthIndex, trYear.StartDay);
            var endDate = new DateTime((int)trYear.Year + 1, trYear.EndMonth.MonthIndex, trYear.EndDay);

            // Companies are processed one at a time in group order. Each task is blocked on with
            // .Result, and a failure surfaces as an AggregateException.
            var allSavedData = group.Companies.Select(c => GetTRRTCGroupDataForCompany(db, c, startDate, endDate).Result).ToList();

            var combinedData = (await CreateCombinedTRRTCTable(db, trYear, templateGroupList, allSavedData, currentUserID)).ProcessAlternative(null,
                new Dictionary<string, object> { { "templateGroupNames", templateGroupNames }, { "templateGroupCodes", templateGroupCodes } });

            // Columns are renamed from the template group names in list order.
            combinedData.RenameColumns(templateGroupList.Select(tg => tg.GroupName).ToList());
            return combinedData;
        }
#endif

#if OTHER_VERSION // the copy built is GroupLogic.CombinedXmlGetters.cs (this one needs XmlGenerationList, KeyIgnoreList, ReportGenerationForLogic of another program)
        /// <summary>
        /// Create and save the XML for the combined TRRTC table for all members of the group based on TR year.
        /// </summary>
        /// <param name="db"></param>
        /// <param name="groupID"></param>
        /// <param name="taxPeriodID"></param>
        /// <param name="currentUserID"></param>
        /// <returns></returns>
        public static async Task<string> GetCombinedTRRTCXML(IRenveFenDbContext db, int groupID, int taxPeriodID, int currentUserID)
        {
            // Every failure is logged and turned into a null return, including a tax period with
            // no TR year. Callers must handle null.
            try
            {
                // SingleOrDefault throws when more than one TR year has this tax period, and that
                // exception is also caught below.
                var trYear = db.TRYears.SingleOrDefault(x => x.TaxPeriodID == taxPeriodID);
                var result = await CreateCombinedTRRTCXML(db, groupID, trYear.TRYearID, currentUserID);

                // Only properties matching one of these predicates are written into the XML. Name
                // is kept only when its parent is a Column or a Section.
                var xmlFields = new XmlGenerationList {
                    x => x.Name == "Name" && x.First().Parent.GetType() == typeof(RenveFen.Data.Grid.Column),
                    x => x.Name == "Header" && x.First().Parent.GetType() == typeof(RenveFen.Data.Grid.Header),
                    x => x.Name == "ColumnRelatedData" && x.First().Parent.GetType() == typeof(RenveFen.Data.Grid.ColumnList),
                    x => x.Name == "Name" && x.First().Parent.GetType() == typeof(RenveFen.Logic.Reporting.Section),
                    x => x.Name == "MetaData" && x.First().Parent.GetType() == typeof(RenveFen.Logic.Reporting.MetaData),
                    x => x.Name == "Cells",
                    x => x.Name == "CellType",
                    x => x.Name == "StyleName",
                    x => x.Name == "RowIndex",
                    x => x.Name == "ValueCalculationTypeCode",
                    x => x.Name == "Tooltip",
                    x => x.Name == "Comments",
                    x => x.Name == "Label"
                };

                // KeyIgnores is a shared static list. Entries added here remain in effect for any
                // later XML generation, and every call adds them again.
                RenveFen.Data.Grid.KeyIgnores.AddRange(new KeyIgnoreList {
                x => x == null,
                x => x == "Association",
                x => x == "VolumeUnitID",
                x => x == "FormatType",
                x => x == "ImportDataKeyID",
                x => x == "CopyPasteCalculationTypeCode",
                x => x == "GridTableID",
                x => x == "ColumnID",
                x => x == "HeaderID",
                x => x == "ScenarioColor",
                x => x == "Column_ID",
                x => x == "CurrencyRateValue",
                x => x == "CurrencyOverrideRateValue"
            });

                // The root element is named GroupFilteredGrid, and the header and body come from
                // the combined grid.
                return ReportGenerationForLogic.FormatXML("GroupFilteredGrid", result.Header, result.Body, "", xmlFields, true);
            }
            catch (Exception ex)
            {
                rzf.Error("Group Tracker", string.Format("Error generating Group TRRTC XML. Group ID: {0} - TaxPeriod: {1}", groupID, taxPeriodID), ex);
                return null;
            }
        }
#endif

#if OTHER_VERSION // another copy of this member is built from GroupLogic.TRGroupDataForCompany.cs
        internal static async Task<CompanyGroupTRRTCData> GetTRRTCGroupDataForCompany(IRenveFenDbContext db, Company company, DateTime startDate, DateTime endDate)
        {
            // Get the combined displays from the query
            var (countryDictionary, gridModelHeader, combinedData) =
                await RenveFenReportBL.FetchCBCComputation(db, company.CompanyID, startDate, endDate, null, true);

            var allAlternatives =
                await new AlternativeBL(db).GetAlternativesWithDetails(company, TemplateType.TransferPricing);

            var gridResults = RenveFenReportBL.GenerateTRRTCPreTable(db, combinedData, allAlternatives,
                new Dictionary<string, object> { { "ColumnList", gridModelHeader.ColumnList } });

            var dictionary = new SortedList<int, RenveFen.Data.Grid.Row>();
            bool first = true;

            foreach (var desiredAlternative in allAlternatives)
            {
                if (first)
                {
                    first = false;
                }
                else
                {
                    // A blank row is added between alternatives but not before the first one. Its
                    // key is the current row count.
                    dictionary.Add(dictionary.Count, Row.Create(dictionary.Count, "",
                        null, null, null, null, "", null, null, "", null, null));
                }

                // NoCapex is passed so that ProcessSection can drop the capex groups for this
                // company.
                AddAndOffsetRows(dictionary, gridResults.ProcessAlternative(desiredAlternative,
                    new Dictionary<string, object> { { "ColumnList", gridModelHeader.ColumnList }, { "Header", gridResults.Header }, { "NoCapex", company.NoCapex } }));
            }

            var groupTRRTCModel = new CompanyGroupTRRTCData
            {
                StartDate = startDate,
                EndDate = endDate,
                GroupTRRTCXML = GenerateXML.ToString(dictionary,
                    RenveFenReportBL.CaculateTRRTCComputationGroupXMLFields(gridResults.Model))
            };
            return groupTRRTCModel;
        }
#endif

#if OTHER_VERSION // the copy built is GroupLogic.CreateCombinedTRRTCTable.cs (this one needs CombineDisplaysBL, CategoryQueryBL, TRRTCComputationHelper of another program)
        /// <summary>
        /// Create a combined TRRTC table for all members of the group based on TR year.
        /// </summary>
        /// <param name="db"></param>
        /// <param name="trYear">
        /// The TR Year to generate a combined TRRTC report for.
        /// </param>
        /// <param name="templateGroupList">
        /// The groups to add to the TRRTC report.
        /// </param>
        /// <param name="companyData">
        /// The data for each company for the TR Year chosen.
        /// </param>
        /// <param name="currentUserID"></param>
        /// <returns>
        /// A table of pretable rows that can be rendered in a grid.
        /// </returns>
        internal static async Task<CombinedTRRTC> CreateCombinedTRRTCTable(IRenveFenDbContext db,
            TRYear trYear, List<TemplateGroup> templateGroupList,
            List<CompanyGroupTRRTCData> companyData, int currentUserID)
        {
            // Create/update transactional scenario always
            var combinedDisplay = CombineDisplaysBL.CreateCBCPostCustomTemplateGroup(trYear.TaxPeriod, templateGroupList, companyData);
            // The models of all companies are merged into one model, and that merged model drives
            // the pre-table.
            var combinedModel = CombineDisplaysBL.CombineModels(companyData.Select(cd => cd.Model.AsEnumerable()).ToList());

            // The scenario must exist before SaveAll, which writes the combined display under its
            // ScenarioID.
            var transScenario = db.CreateTransactionalScenario(trYear.TaxPeriodID, TaxPeriodReportType.TPSG_TCRegular, currentUserID);
            new CategoryQueryBL(db).SaveAll(combinedDisplay, transScenario.ScenarioID, currentUserID, direct: true, cfd: false);
            // Changes are committed before the pre-table is read back from the transactional
            // scenario.
            db.SaveChanges();

            // Create the pre-table
            var preTable = RenveFenReportBL.GetTransScenarioPreTable(db, transScenario, combinedModel);

            // Need this for qualitative data in table
            TRRTCComputationHelper.InitParentChildDataForPreTable(db, preTable, combinedModel, transScenario.ScenarioID);

            return preTable;
        }
#endif

        /// <summary>
        /// Append the rows of the source after the last row of the destination, offsetting their indexes.
        /// </summary>
        /// <param name="destination"></param>
        /// <param name="source"></param>
        private static void AddAndOffsetRows(SortedList<int, RenveFen.Data.Grid.Row> destination, SortedList<int, RenveFen.Data.Grid.Row> source)
        {
            int rowIndex = 0;

            // With an empty destination the source keys are used unchanged, starting at 0.
            if (destination.Keys.Count > 0)
            {
                rowIndex = destination.Keys.Last() + 1;
            }

            foreach (var row in source)
            {
                // Source keys keep their relative gaps. With destination keys 0..4 and source keys
                // 0, 2 and 3, the rows land at 5, 7 and 8.
                int targetIndex = rowIndex + row.Key;
                var targetRow = row.Value;
                // The source Row objects are moved in and renumbered in place. Their RowIndex then
                // matches the new key, not the key in the source list.
                targetRow.RowIndex = targetIndex;
                // This uses the indexer, not Add, so a colliding key replaces the existing row
                // instead of throwing.
                destination[targetIndex] = targetRow;
            }
        }

        internal static SortedList<int, RenveFen.Data.Grid.Row> ProcessAlternative(Alternative alternative, Dictionary<string, object> otherData)
        {
            int rowIndex = 0;
            var dictionary = new SortedList<int, RenveFen.Data.Grid.Row>();

            bool first = true;
            foreach (var section in alternative.Sections)
            {
                if (first)
                {
                    first = false;
                }
                else
                {
                    // An empty row separates consecutive sections. No empty row goes before the
                    // first section.
                    dictionary[rowIndex++] = Row.Create(rowIndex, null,
                        null, null, null, null, null, null, null, null, null, null);
                }

                var result = ProcessSection(section, otherData);
                AddAndOffsetRows(dictionary, result);
                if (dictionary.Count > 0)
                {
                    // The next section starts right after the highest key so far, even when a
                    // section returned rows with gaps in its keys.
                    rowIndex = dictionary.Keys.Last() + 1;
                }
            }

            return dictionary;
        }

        internal static SortedList<int, RenveFen.Data.Grid.Row> ProcessSection(RenveFen.Logic.Reporting.Section section, Dictionary<string, object> otherData)
        {
            int rowIndex = 0;
            var dictionary = new SortedList<int, RenveFen.Data.Grid.Row>();
            var columnList = (ColumnList)otherData["ColumnList"];
            var cellList = new CellList();
            cellList.AddCell<string>(0, section.Name, StyleName.SectionHeader, columnList.Count, null, CellType.Text, null, true);
            // The first row of every section is a header whose single text cell spans all columns.
            dictionary[rowIndex++] = Row.Create(rowIndex, null, null, null, true, null, null, null, null, null, cellList, null);

            foreach (var child in section.Children)
            {
                var metaData = child.MetaData.Find<TemplateGroup>();
                var capexAllocRow = false;

                // Only the RTC_L and RTC_M template group codes count as capex allocation rows.
                if (metaData.GroupCode == "RTC_L" || metaData.GroupCode == "RTC_M")
                {
                    capexAllocRow = true;
                }
                // otherData is one shared dictionary, so this flag is overwritten for every child.
                // ProcessGroup sees only the value for the child it is handling.
                otherData["CapexAllocRow"] = capexAllocRow;

                // otherData must hold a "NoCapex" entry that is a bool. A missing key throws
                // KeyNotFoundException, and a null value throws on the cast. The TRRTC path
                // supplies it from company.NoCapex.
                bool noCapex = (bool)otherData["NoCapex"];

                // A child is skipped, with no spacer and no rows, when the company has NoCapex set
                // and the child is either an RTC_L/RTC_M group or the RTC_Group_Capex_Adjustment
                // group.
                if (!(noCapex&& capexAllocRow) && !(child.Code == "RTC_Group_Capex_Adjustment" && noCapex))
                {
                    // A blank spacer row goes before each group that is kept. After the group is
                    // appended, rowIndex is reset from the last key, so the next spacer lands
                    // after the group's rows.
                    dictionary[rowIndex++] = Row.Create(rowIndex++, null, null, null, null, null, null, null, null, null, null, null);
                    var result = ProcessGroup(child, otherData);
                    AddAndOffsetRows(dictionary, result);
                    if (dictionary.Count > 0)
                    {
                        rowIndex = dictionary.Keys.Last() + 1;
                    }
                }
            }

            return dictionary;
        }
    }
}
