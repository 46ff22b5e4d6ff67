/*
 * Reads an OData service into a flat DataTable, or returns its raw entries, through a client whose
 * HTTP calls use the supplied request settings and the matching server-side web service settings.
 * The constructor wires everything up once; GetTable then queries the results path and hands the
 * entries to CreateTable. CreateTable flattens expanded child collections by emitting one table
 * row per child collection. The Repeat extension lets a parent record's values be duplicated
 * across those rows.
 */
using Simple.OData.Client;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using RenveFen.Client.Forms.Integration;
using RenveFen.Client.Helpers.Integration.Parameters;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;
using static System.Net.Mime.MediaTypeNames;

namespace RenveFen.Client.Helpers.Integration.Odata
{
    public class oDataServiceReader
    {
        static LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(oDataServiceReader));

        public AdvancedHttpRequestSettings HttpRequestSettings
        {
            get
            {
                using (log.Enter())
                {
                    return _httpRequestSettings;
                }
            }
        }

        /// <summary>
        /// Read through the HttpRequestSettings property in the constructor, so it must be assigned
        /// before the settings lookup runs.
        /// </summary>
        private readonly AdvancedHttpRequestSettings _httpRequestSettings;
        private readonly Simple.OData.Client.ODataClient _client;
        private readonly String _serviceName;
        /// <summary>
        /// Holds either an empty string or the parameters already wrapped in parentheses, so it can
        /// be appended straight after the service name.
        /// </summary>
        private readonly String _parameterString;

        public oDataServiceReader(String baseUrl, String serviceName, String parameterString, AdvancedHttpRequestSettings httpRequestSettings, IIntegrationDataObjectProvider dataObjectProvider)
        {
            _httpRequestSettings = httpRequestSettings;
            _serviceName     = serviceName;
            _parameterString = parameterString;
            // Throws if baseUrl is not an absolute URI, before any server call is made.
            var url = new Uri(baseUrl);

            // Each fetched setting is copied, and one is picked by matching the request URL after
            // its parameters are resolved against the data object provider.
            var availableWebServices = Utils.ServerGetCall<List<SystemAdminWebServiceSettings>>("SystemAdminWebServiceSettings/GetSystemAdminWebServiceSettings").Select(c => c.CopyFrom()).ToList();

            var wsSettings = availableWebServices.GetSystemAdminWebServiceSettingsForURL(IntegrationSystemParameterRegistry.Instance.ResolveParameters(HttpRequestSettings.Url, true, dataObjectProvider));
            var settings = new ODataClientSettings(new IntegrationHttpClient(HttpRequestSettings, wsSettings, dataObjectProvider), null, null)
            {
                BaseUri = url,
            };

            _client = new ODataClient(settings);

            _parameterString = String.IsNullOrEmpty(_parameterString) ? String.Empty : "(" + _parameterString + ")";
        }

        public DataTable GetTable()
        {
            using (log.Enter())
            {
                try
                {
                    // The query runs on a thread-pool task so that blocking on Result does not
                    // wait on the caller's synchronization context. With parameters "a=1", the
                    // path becomes "Svc(a=1)/Results".
                    return Task.Run<DataTable>(async () =>
                    {
                        return _parameterString.Length == 0
                            ? CreateTable(await _client.FindEntriesAsync($"{_serviceName}/Results"))
                            : CreateTable(await _client.FindEntriesAsync($"{_serviceName}{_parameterString}/Results"));
                    }).Result;
                }
                catch (Exception ex)
                {
                    // Failures are shown to the user instead of being thrown, so callers must
                    // handle a null table.
                    MessageBox.Show(ex.Message + "\n" + ex.InnerException.Message, "Error trying to retrieve data:", MessageBoxButtons.OK);
                    return null;
                }
            }
        }

        public async Task<IEnumerable<IDictionary<string, object>>> GetRawData()
        {
            using (log.Enter())
            {
                // Queries the bare service name, without parameters or the Results segment.
                return await _client.FindEntriesAsync($"{_serviceName}");
            }
        }

        static DataTable CreateTable(IEnumerable<IDictionary<string, object>> parents)
        {
            using (log.Enter(parents))
            {
                var table = new DataTable();

                // Columns come from the first entry that has a nested collection of records,
                // falling back to the first entry. With no entries, an empty table with no columns
                // is returned.
                var expandable = parents.FirstOrDefault(x => x.Values.OfType<IEnumerable<IDictionary<string, object>>>().Any());
                var withRecords = expandable ?? parents.FirstOrDefault();
                if (withRecords == null)
                    return table;

                // Child columns are the distinct keys of the first nested collection of that
                // entry. A row's keys that are not columns are never written.
                var columns = withRecords.Select(x => x.Key).Concat(expandable == null ? Enumerable.Empty<string>() : expandable.Values.OfType<IEnumerable<IDictionary<string, object>>>().First().SelectMany(x => x.Keys).Distinct()).Select(x => new DataColumn(x)).ToArray();
                table.Columns.AddRange(columns);
                foreach (var row in parents)
                {
                    var number = row.Values.OfType<IEnumerable<IDictionary<string, object>>>().ToArray();
                    // Example: a row with two nested collections A and B yields two table rows.
                    // Its own values repeat on both, while a child key x gets A's first x in row 0
                    // and B's first x in row 1.
                    var repeats = number.Any() ? number.Length : 1;

                    var repeatLookup = row.Repeat(repeats).ToLookup(x => x.Key, x => x.Value);
                    // Only the first record of each nested collection is used.
                    var expandLookups = number.SelectMany(x => x.Take(1).SelectMany(r => r)).ToLookup(x => x.Key, x => x.Value);

                    var grandLookup = repeatLookup.Concat(expandLookups).ToDictionary(x => x.Key, x => x.ToArray());

                    // Adds the rows first and records each new row's table index beside its
                    // position within this entry.
                    var indices = Enumerable.Range(0, repeats).Select(x => new { actualIndex = x, relativeIndex = table.Rows.IndexOf(table.Rows.Add()) }).ToArray();

                    foreach (DataColumn col in table.Columns)
                    {
                        object[] values;
                        if (grandLookup.TryGetValue(col.ColumnName, out values))
                            foreach (var i in indices)
                                table.Rows[i.relativeIndex][col] = values[i.actualIndex];
                    }
                }

                return table;
            }
        }
    }

    public static class oDataUtility
    {
        static LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(oDataUtility));

        public static IEnumerable<T> Repeat<T>(this IEnumerable<T> source, int times)
        {
            using (log.Enter(source, times))
            {
                var src = source;
                src = src.ToArray();

                // The array is built once and the same array is yielded `times` times. A `times`
                // of zero yields nothing.
                return Enumerable.Range(0, times).SelectMany(x => src);
            }
        }
    }
}
