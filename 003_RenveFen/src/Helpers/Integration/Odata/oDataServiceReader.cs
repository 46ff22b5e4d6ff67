/*
 * Reads entries from an OData service and flattens them into a DataTable. The constructor fetches
 * the web service settings from the server, resolves integration parameters for the request URL,
 * picks the settings that match and builds an OData client over an IntegrationHttpClient. GetTable
 * queries the service's Results path, with the parenthesised key when one was given. It then
 * passes the entries to CreateTable, which uses the Repeat extension to copy parent values into
 * each row. GetRawData queries the bare service name without the key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using FormsControlsHelpers;
using SystemModel = RenveFen.Framework.Model;
using ODataClientSettings = Simple.OData.Client.ODataClientSettings;
using oDataClient = Simple.OData.Client.ODataClient;
using RenveFen.Forms.Integration;
using RenveFen.Helpers.Integration.Shared.SystemAdmin;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Helpers.Integration.Parameters;

namespace RenveFen.Helpers.Integration.Odata
{
    public class oDataServiceReader {

		private static LoggerAdapter _logger = LogManagerAdapter.GetLogger(typeof(oDataServiceReader));

        private readonly AdvancedHttpRequestSettings _httpRequestSettings;
        public AdvancedHttpRequestSettings HttpRequestSettings { get { using (_logger.TraceMethod(_logger.Params(new { traceLevel = "4" }))) { ; return _httpRequestSettings; } } }

        private readonly oDataClient _client;
        private readonly string _serviceName;
        private readonly string _parameterString;


		public oDataServiceReader(string baseUrl, string serviceName, string parameterString, AdvancedHttpRequestSettings httpRequestSettings,IIntegrationDataObjectProvider dataObjectProvider) {
            using (_logger.TraceMethod(_logger.Params(baseUrl ,serviceName,parameterString, httpRequestSettings, dataObjectProvider, new {traceLevel="4"}))) {

                    _httpRequestSettings = httpRequestSettings;
				_serviceName = serviceName;
				_parameterString = parameterString;
				var baseAddressUri = new Uri(baseUrl);
				var systemAdminWebServiceSettingsDtos=Utils.ServerGetCall<List<SystemModel.SystemAdminWebServiceSettings>>("SystemAdminWebServiceSettings/GetSystemAdminWebServiceSettings")
					.Select(c => c.CopyFrom()).ToList();
				// The URL's parameters are resolved with the data object provider, and that result
				// decides which server settings apply to this client.
				var resolvedIntegrationSystemParameterValues= IntegrationSystemParameterRegistry.Instance.ResolveParameters(HttpRequestSettings.Url,true,new object[] { dataObjectProvider });
				var systemAdminWebServiceRequestSettings= systemAdminWebServiceSettingsDtos.GetSystemAdminWebServiceSettingsForURL(resolvedIntegrationSystemParameterValues);
				var odataClientSettings = new ODataClientSettings(new IntegrationHttpClient(
					HttpRequestSettings, systemAdminWebServiceRequestSettings, dataObjectProvider
					), null, null)
				{
					BaseUri = baseAddressUri
				};
				_client = new oDataClient(odataClientSettings);
				// The constructor stores the parameters wrapped in parentheses, so the string is
				// appended straight after the service name as a key segment; empty stays empty.
				_parameterString = string.IsNullOrEmpty(parameterString) ? string.Empty : $"({parameterString})";
			}
        }

        public DataTable GetTable()
        {
            using (_logger.TraceMethod(_logger.Params(new { traceLevel = "4" })))
            { 
                try
                {
			        // Task.Run runs the async query on the thread pool, and .Result blocks the
			        // caller until the table is built. A non-empty key turns Orders/Results into
			        // Orders(5)/Results.
			        return Task.Run(async () => CreateTable(string.IsNullOrEmpty(_parameterString)
                    ? await _client.FindEntriesAsync($"{_serviceName}/Results")
                    : await _client.FindEntriesAsync($"{_serviceName}{_parameterString}/Results"))).Result;
                }
                catch (Exception exc)
                {
                    // Any failure is shown in a message box and the method returns null, so
                    // callers must check for null.
                    MessageBox.Show(exc.Message + "\n" + exc.InnerException.Message, "Error trying to retrieve data:", MessageBoxButtons.OK);
                    return null;
                }
			}
        }

        public async Task<IEnumerable<IDictionary<string, object>>> GetRawData() {
            using (_logger.TraceMethod(_logger.Params(new { traceLevel = "4" })))
            {
                ; 
					return await _client.FindEntriesAsync(_serviceName); 
			}
        }

        private static DataTable CreateTable(IEnumerable<IDictionary<string, object>> parents) {
            using (_logger.TraceMethod(_logger.Params(new { parents, traceLevel = "4" })))
            {
                ; 
					var table = new DataTable();
            // The first entry that holds a nested collection of entries decides the columns.
            // Without one, the first entry is used, and empty input gives an empty table.
            var parent = parents.FirstOrDefault(x => x.Values.OfType<IEnumerable<IDictionary<string, object>>>().Any());
            var properties = parent ?? parents.FirstOrDefault();
            if (properties == null)
                return table;
            // The columns are the chosen entry's keys, including the collection's own key, plus
            // the distinct keys of the entries in its first nested collection.
            var columns = properties.Select(x => x.Key)
                .Concat(parent == null ? Enumerable.Empty<string>() : parent.Values.OfType<IEnumerable<IDictionary<string, object>>>().First().SelectMany(x => x.Keys).Distinct())
                .Select(x => new DataColumn(x)).ToArray();
            table.Columns.AddRange(columns);
            foreach (var item in parents) {
                var children = item.Values.OfType<IEnumerable<IDictionary<string, object>>>().ToArray();
                // One row is made per nested collection, not per child entry, or a single row when
                // the entry has no collections.
                var count = children.Any() ? children.Length : 1;

                // Parent values are repeated so that each key holds count values, one per row, and
                // only the first child of each collection is taken. For example, {Id=1,
                // A=[{Q=5},{Q=7}], B=[{Q=9}]} gives count 2 and the rows Id=1,Q=5 and Id=1,Q=9.
                var itemValues = item.Repeat(count).ToLookup(x => x.Key, x => x.Value);
                var childrenValues = children.SelectMany(x => x.Take(1).SelectMany(r => r)).ToLookup(x => x.Key, x => x.Value);
                var values = itemValues.Concat(childrenValues).ToDictionary(x => x.Key, x => x.ToArray());
                // Empty rows are added first and their positions recorded, so the values can then
                // be filled in column by column.
                var rows = Enumerable.Range(0, count).Select(x => new { actualIndex = table.Rows.IndexOf(table.Rows.Add()), relativeIndex = x }).ToArray();
                foreach (var column in table.Columns.OfType<DataColumn>())
                    if (values.TryGetValue(column.ColumnName, out var columnValues))
                        foreach (var row in rows)
                            table.Rows[row.actualIndex][column] = columnValues[row.relativeIndex];
            }
            return table; 
			}
        }

    }
}
