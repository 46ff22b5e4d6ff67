/*
 * Builds the data for a group's design grid. The async entry point loads the group, its currency,
 * companies, TRYear records and template groups, and builds one CompanyGroupTRCTCData per company.
 * It then runs the synchronous builder inside a measured wait operation that reports through a
 * channel. Last, it turns the builder's row series into a GridResult, using the same sort and
 * entity count. The builder takes its columns from the group's designer XML, collects one row
 * series per company or per company TRYear, and pads the first series with extra rows. A helper
 * reads a parent ID out of a row's Codification.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model;
using System.Data.Entity;
using RenveFen.Utilities;
using RenveFen.Utilities.WaitOperations;
using Z.EntityFramework.Extensions;
using System.Threading.Tasks;
using System.Data;
using RenveFen.Data.Grid;
using RenveFen.Data;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Tracer.Serilog;
using Currency = RenveFen.Framework.Model.Entities.Currency;
using Group = RenveFen.Framework.Model.Entities.Group;
using TRYear = RenveFen.Framework.Model.Entities.TRYear;
using TemplateGroup = RenveFen.Framework.Model.Entities.TemplateGroup;

namespace RenveFen.Logic
{
	public static partial class GroupLogic
	{
		/// <summary>
		/// Shared by every method of this partial class; the builder writes to it when it starts.
		/// </summary>
		private static LoggerAdapter Log = LogManagerAdapter.GetLogger(typeof(GroupLogic));

		/// <summary>
		/// Control passes through in order: load the entities, build the per-company data, run the
		/// builder under a wait channel, and convert the result. The sort and count built here are
		/// passed both to the builder and to the final conversion.
		/// </summary>
		public static async Task<GridResult> GetGroupDesingGridDataTask(IRenveFenDbContext db, int groupID, int currentUserID, int trYearID)
		{
			GridSort gridSort = new GridSort();
			// The grid is sorted ascending on the "Value" column, the first column the builder
			// adds.
			gridSort.Sorts = new List<GridSortItem>(new GridSortItem[] { new GridSortItem() { Column = "Value", Ascending = true } });
            int getEntityCount = 10;

			//necesitamos el grupo para conocer su moneda
			Group group = StaticGroupLogic.GetByIDes(db, groupID);
            // A group with no match for groupID makes this dereference fail, so groupID must
            // exist.
            Currency currency = StaticCurrencyLogic.GetByIDes(db, group.CurrencyID);

            List<Company> companies = await CompanyLogic.GetListTask(db, group.CompanyID);
            TRYear trYear = StaticTRYearLogic.GetByIDes(db, trYearID);

            List<TemplateGroup> templateGroups = await TemplateGroupLogic.GetListTask(db, group.TemplateGroupID);
			
			List<CompanyGroupTRCTCData> companyGroupTRCTCData = new List<CompanyGroupTRCTCData>(companies.Count);
			foreach (Company company in companies)
			{
				// Each company is awaited one after another, so the list keeps the same order as
				// companies.
				CompanyGroupTRCTCData cgtctcData = await GetCompanyGroupTRCTCData(company.CompanyID, group, trYear.TRYearID, templateGroups, db, currentUserID);
                companyGroupTRCTCData.Add(cgtctcData);
			}

            
            // The relation is loaded with Company included, because the next line reads
            // a.Company.CompanyID for each entry.
            await group.CompaniesRel.LoadTaskIfNotLoaded(db.Core, p => from a in p.Include(a => a.Company) select a);
            // The TRYear list covers every company related to the group, and may hold several
            // years for one company.
            List<TRYear> trYears = await TRYearLogic.GetListTask(db, group.CompaniesRel.Select(a => a.Company.CompanyID).ToList());
            

			WaitOperationUpdateChannel channel = await WaitOperationManager.NewChannelTask("Model.GroupLogic.GetGroupDesingGridDataTask", "Obteniendo lista de Datatable para designación de grupos");
			// The builder runs inside the measured task. Its channel is fetched again by Id, so
			// progress goes to the channel opened above.
			MeasuredWaitOperationTask measuredGridTask = new MeasuredWaitOperationTask(true,
					() => GetGroupDesingGridDataTaskTask(db, currentUserID, gridSort, getEntityCount, group.template_groupModel?.path_root_code, currency, group, companyGroupTRCTCData, trYears, trYear, templateGroups, WaitOperationManager.GetChannel(channel.Id))
			);
			await measuredGridTask.ExecuteTask();
			// The wait operation ends before the grid result is built; the channel object is still
			// passed on below.
			await WaitOperationManager.EndWaitOperationAsync(channel, measuredGridTask);

			// ValueSource holds the builder's tuple, and its row series become the grid rows.
			GridResult gridResult = await StaticGridLogic.GetGridResultFromDataRows(db, currentUserID, gridSort, getEntityCount, measuredGridTask.ValueSource, "Model.GroupLogic.GetGroupDesingGridDataTask", null, null, channel);

			return gridResult;
		}

		/// <summary>
		/// Returns the row series keyed by company, a null middle item, and the edit types found in
		/// the first columns, each mapped to false.
		/// </summary>
		public static Tuple<SortedDictionary<string, List<DataRow>>, DataRow, Dictionary<int, bool>> GetGroupDesingGridDataTaskTask(IRenveFenDbContext db, int currentUserID, GridSort gridSort, int getEntityCount, string accountsTreeCodeRootPath, Currency currency,
		                Group group, List<CompanyGroupTRCTCData> companiesGroupTRCTCData, List<TRYear> trYears, TRYear defaulttrYear, List<TemplateGroup> templateGroups, WaitOperationUpdateChannel channel)
		{
			Log.LogInformation("Series de datatable", null, null);
			string grouplabel = "Columns name";
			// The default label stays only when the group has no template model. An out argument
			// is always assigned by the called method, so once the call runs it replaces the
			// default.
			group.template_groupModel?.designer_xmlModel.TryGetString("./DataRow/@Text", out grouplabel);

            // The group's own designer XML is used only when it has a DataRow node; otherwise the
            // template's designer XML is used.
            XmlList designerXml = group.designer_xml.IsXmlWithNodeValue_Safe("DataRow") ? new XmlList(group.designer_xml) : new XmlList(group.template_groupModel?.designer_xml);

            XmlList valuesXml = group.values_xml.IsXmlWithNodeValue_Safe("DataRow") ? new XmlList(group.values_xml) : new XmlList(group.template_groupModel?.designer_xml);

			ColumnList columnList = new ColumnList();
			// When rows are grouped, this column joins its values with ", ".
			columnList.Add(new Column("Value", grouplabel, null, 200, true, true, true)
            { GroupAggInfo = new GroupAggInfo(RenveFen.Data.Grid.AggFunctionType.Concatenate, "Value", false) {Separador = ", " } });

			int trYearsMaxCount = 0;
			bool addDiferenciaFinal = false;
            //cantidad de las columnas de la columna 0
            int qty = 1;
            // Qty of column 0 sets how many numbered columns follow. An unparsable Qty gives 1,
            // and so does the "N" marker tested next.
            if(designerXml.TryGetString("./DataColumns[@Column = 0]/@Qty", out string qtyString))
            {
                qty = qtyString.TryParseInt32Safe(1);
            }

            //no agrega mas columnas
            bool notMoreColumns = designerXml.TryGetString("./DataColumns[@Column = 0]/@Qty", out string notMoreColumnsString) && notMoreColumnsString == "N";

            //codificacion de la columna de la columna 0
            string codification = null;
            // The Code of column 0 is given to every series builder and to the default padding
            // row.
            if (designerXml.TryGetString("./DataColumns[@Column = 0]/@Code", out string codificationString))
            {
                codification = codificationString;
            }

            // At most 24 numbered columns are added, whatever Qty says.
            for (int i = 0; i < Math.Min(qty, 24); i++)
            {
                // Column names begin at qty, not at zero. For example, qty 3 gives names "3", "4"
                // and "5" with headers "(1)" to "(3)". Width i comes from DataColumns i, or 70 if
                // it is missing.
                Column column = new Column(Convert.ToString(i + qty), grouplabel + " (" + (i + 1) + ")",
                    designerXml.TryGetSingle("./DataColumns[@Column=" + Convert.ToString(i) + "]/@Width", out float columnWitdh) ? columnWitdh : 70);
                column.CodeValuesDictionary = null; //Funciona desde la selección de la columna 0 (aqui fluye el valor).
                columnList.Add(column);
            }


            //NOTA:
            //Hay 2 formas de agrupar. Las designadas en tarea y las de RowFilterInGrid. Los datos se comportan diferentes
            //en lo referente a los Total DataRow en este caso. En las designadas en tarea, el total viene con el valor donde
            //viene contenido (o sea, valor antes del la diferencia), en las filterinrow, el caso es contrario

			Dictionary<int, bool> cellEditStates = new Dictionary<int, bool>();
            
			// Ordinal comparison keeps the key order stable. Add throws on a repeated key, so each
			// company and first sub-key pair must be unique.
			SortedDictionary<string, List<DataRow>> dataRowSeries = new SortedDictionary<string, List<DataRow>>(StringComparer.Ordinal);
			foreach (Company company in companiesGroupTRCTCData.Select(a => a.company).ToList())
			{
                // Company objects are matched by reference, so this finds the same entry the loop
                // took them from.
                CompanyGroupTRCTCData data = companiesGroupTRCTCData.First(a => a.company == company);
                // Each company needs at least one TRYear, or First throws.
                TRYear trYear = trYears.First(a => a.CompanyID == company.CompanyID);
                // With RowFilterInGrid, only one TRYear is read per company. Otherwise every
                // TRYear of the company is read, or the default year when the list is null.
                if(group.RowFilterInGrid)
                {
                    //si tuvieramos mas de 24 años las columnas y codificacion hay que agregarlas aqui...
                    SortedDictionary<string, List<DataRow>> sortedDataCompany = GetDataRowSeriesFromTrYear(db, currentUserID, out DataRow totalRowCompany, columnList, gridSort, accountsTreeCodeRootPath, currency, group, data, qty, codification, out EditType? firstColumEditType, trYear);
                    // Only non-null edit types are recorded, each mapped to false.
                    if (firstColumEditType != null)
                    {
                        // A repeated edit type keeps a single entry.
                        cellEditStates[(int)firstColumEditType] = false;
                        addDiferenciaFinal = firstColumEditType == EditType.TEXT;
                    }

                    // Here the longest list in the company's series sets the count. Max throws if
                    // the series is empty.
                    trYearsMaxCount = Math.Max(trYearsMaxCount, sortedDataCompany.Values.Max(a => a.Count));
                    // Only the first sub-series is kept. The key joins the ASCII forms of the name
                    // and sub-key with the company ID.
                    dataRowSeries.Add(DataTools.TextToAscii(company.Name + "_") + company.CompanyID + DataTools.TextToAscii(sortedDataCompany.First().Key), sortedDataCompany.First().Value);
                }
                else
                {
                    if (trYears != null)
                    {
                        // In this branch the count is the number of TRYear records the company
                        // has.
                        trYearsMaxCount = Math.Max(trYearsMaxCount, trYears.Count(a => a.CompanyID == company.CompanyID));
                        foreach (TRYear tryear in trYears.Where(a => a.CompanyID == company.CompanyID))
                        {
                            SortedDictionary<string, List<DataRow>> sortedDataCompany = GetDataRowSeriesFromTrYear(db, currentUserID, out DataRow totalRowCompany, columnList, gridSort, accountsTreeCodeRootPath, currency, group, data, qty, codification, out EditType? firstColumEditType, tryear);
                            if (firstColumEditType != null)
                            {
                                cellEditStates[(int)firstColumEditType] = false;
                                addDiferenciaFinal = firstColumEditType == EditType.TEXT;
                            }
                            // The key includes the company ID, so two companies with the same name
                            // and first sub-key stay apart.
                            dataRowSeries.Add(DataTools.TextToAscii(company.Name + "_") + company.CompanyID + DataTools.TextToAscii(sortedDataCompany.First().Key), sortedDataCompany.First().Value);
                        }
                    }
                    else if (defaulttrYear != null)
                    {
                        // A company read only with the default year counts as one year.
                        trYearsMaxCount = Math.Max(trYearsMaxCount, 1);
                        SortedDictionary<string, List<DataRow>> sortedDataCompany = GetDataRowSeriesFromTrYear(db, currentUserID, out DataRow totalRowCompany, columnList, gridSort, accountsTreeCodeRootPath, currency, group, data, qty, codification, out EditType? firstColumEditType, defaulttrYear);
                        if (firstColumEditType != null)
                        {
                            cellEditStates[(int)firstColumEditType] = false;
                            addDiferenciaFinal = firstColumEditType == EditType.TEXT;
                        }
                        dataRowSeries.Add(DataTools.TextToAscii(company.Name + "_") + company.CompanyID + DataTools.TextToAscii(sortedDataCompany.First().Key), sortedDataCompany.First().Value);
                    }

                    
                }
			}

            // The padding row is null if notMoreColumns is set and no row has the all-zero
            // codification.
            DataRow newDataRow = null;
            if (notMoreColumns)
            {
                // The loop keeps going after a match, so the last row with the all-zero code in
                // the first series wins.
                foreach(DataRow dataRow in dataRowSeries.First().Value)
                {
                    if(dataRow["Codification"] != null && Convert.ToString(dataRow["Codification"]) == "0000000")
                    {
                        newDataRow = dataRow;
                    }
                }
            }
            else
            {
                // Otherwise a fresh row is built from the columns and the column 0 codification.
                newDataRow = InitializeDataRowWithDefaultValues(columnList, codification);
            }

            // The start is the total row count of all series. The loop pads until that total
            // exceeds twice the max year count. For example, 3 rows with a max of 2 add rows at i
            // = 3 and 4, giving 5. If the total is already higher, nothing is added.
            for (int i = dataRowSeries.SelectMany(a => a.Value).Count(); i <= trYearsMaxCount * 2; i++)
            {
                List<DataRow> dataRowsCompany = dataRowSeries.First().Value;
                // Every padded entry points to the same DataRow, and all of them go into the first
                // series.
                dataRowsCompany.Add(newDataRow);
            }

			// The middle item is always null; callers get only the series and the edit states.
			return new Tuple<SortedDictionary<string, List<DataRow>>, DataRow, Dictionary<int, bool>>(dataRowSeries, null, cellEditStates);
		}

        /// <summary>
        /// Gives null when Codification is null, DBNull, not a string, empty, or all '0'. Otherwise
        /// it parses from the first digit 1–9 to the end. For example, "0001203" starts at index 3
        /// and gives 1203.
        /// </summary>
        public static int? GetParentIDFromDataRow(DataRow dataRow) => dataRow["Codification"] == null || dataRow["Codification"] == DBNull.Value || !(dataRow["Codification"] is string) || ((string)dataRow["Codification"]).Length <= 0 || ((string)dataRow["Codification"]).All(a => a == '0') ? null : (int?)int.Parse(dataRow["Codification"].Prop<string>()?.Substring(dataRow["Codification"].Prop<string>().IndexOfAny(new char[] { '1', '2', '3', '4', '5', '6', '7', '8', '9' }), dataRow["Codification"].Prop<string>().Length - dataRow["Codification"].Prop<string>().IndexOfAny(new char[] { '1', '2', '3', '4', '5', '6', '7', '8', '9' })));
    }
}
