using System;
using System.Collections.Concurrent;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using RenveFen.Forms.Integration;
using RenveFen.Forms.WaitOperationManager;
using RenveFen.Helpers.Integration.HTTP;
using RenveFen.Helpers.Integration.Logging;
using RenveFen.Helpers.Integration.Parameters;
using RenveFen.Utilities;
using static RenveFen.Helpers.Integration.Systems.SAPNested.SAPNestedStructureClasses;

namespace RenveFen.Helpers.Integration.SAPNested
{
    /// <summary>
    /// A service for retrieving data from the SAP Nested Connector
    /// </summary>
    public class SapNestedServiceReader
    {
        /// <summary>
        /// HTTP client used to fetch account list from SAP Nested Connector. Read-only.
        /// </summary>
        private readonly IntegrationHttpClient _accountListHttpClient;

        /// <summary>
        /// HTTP client used to fetch balances from SAP Nested Connector on account-level from SAP Nested Connector.  Read-only.
        /// </summary>
        private readonly IntegrationHttpClient _getBalancesHttpClient;

        /// <summary>
        /// Parameters uses to fetch data.
        /// </summary>
        private readonly ParameterisedInputValue
            _companyCode,
            _fiscalYear,
            _fiscalPeriod;

        /// <summary>
        /// The settings used to query account list from SAP Nested Connector.  Read-only.
        /// </summary>
        private readonly AdvancedHttpRequestSettings _accountDetailsHttpRequestSettings;

        /// <summary>
        /// The settings used to query balances from SAP Nested Connector on account-level from SAP Nested Connector.  Read-only.
        /// </summary>
        private readonly AdvancedHttpRequestSettings _periodBalancesHttpRequestSettings;

        /// <summary>
        /// Source of object parameters. Read-only
        /// </summary>
        private readonly IIntegrationDataObjectProvider _dataObjectProvider;

        /// <summary>
        /// A singleton class which is used to block the user from interacting with the application while our request is working.
        /// </summary>
        private readonly BlockingWaitOperationController _blockingWaitOperationController;

        /// <summary>
        /// The integration system parameter registry. Read-only.
        /// </summary>
        private readonly IntegrationSystemParameterRegistry _integrationSystemParameterRegistry;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="companyCode">Company code to query</param>
        /// <param name="fiscalYear">Financial year to query</param>
        /// <param name="fiscalPeriod">Financial period to query</param>
        /// <param name="accountDetailsHttpRequestSettings">HTTP Request settings to use when fetching the account list from SAP Nested Connector</param>
        /// <param name="periodBalancesHttpRequestSettings">HTTP Request settings to use when fetching account balances from SAP Nested Connector</param>
        /// <param name="accountListAdminSettings">Admin security settings to use when fetching account list from Nested DataObjectProvider</param>
        /// <param name="periodBalancesAdminSettings">Admin security settings to use when fetching balances fromSAP Nested Connector</param>
        /// <param name="dataObjectProvider">Where parameters come from</param>
        /// <param name="blockingWaitOperationController">Singleton object used to control the display of the applications "busy" circle</param>
        public SapNestedServiceReader(ParameterisedInputValue companyCode, ParameterisedInputValue fiscalYear, ParameterisedInputValue fiscalPeriod, AdvancedHttpRequestSettings accountDetailsHttpRequestSettings, AdvancedHttpRequestSettings periodBalancesHttpRequestSettings, SystemAdminWebServiceSettingsDto accountListAdminSettings, SystemAdminWebServiceSettingsDto periodBalancesAdminSettings, IIntegrationDataObjectProvider dataObjectProvider, BlockingWaitOperationController blockingWaitOperationController)
        {
            // Initialise the Integration System Parameter Registry
            _integrationSystemParameterRegistry = IntegrationSystemParameterRegistry.Instance;

            // Copy local values...
            // Parameters
            _companyCode = companyCode;
            _fiscalYear = fiscalYear;
            _fiscalPeriod = fiscalPeriod;
            _accountDetailsHttpRequestSettings = accountDetailsHttpRequestSettings;
            _periodBalancesHttpRequestSettings = periodBalancesHttpRequestSettings;
            _dataObjectProvider = dataObjectProvider;
            _blockingWaitOperationController = blockingWaitOperationController;

            // Generate the HTTP client to use for fetching the account list
            _accountListHttpClient = new IntegrationHttpClient(accountDetailsHttpRequestSettings, accountListAdminSettings, dataObjectProvider);

            // Generate the HTTP client to use for fetching account balances
            _getBalancesHttpClient = new IntegrationHttpClient(periodBalancesHttpRequestSettings, periodBalancesAdminSettings, dataObjectProvider);
        }

        /// <summary>
        /// Initialises the output data table
        /// </summary>
        /// <param name="tableName">Name to give the table</param>
        /// <returns>Initialised data table</returns>
        private static DataTable InitialiseDataTable(string tableName)
        {
            // Columns without a type are strings. The balance columns hold doubles, and the decimal
            // and other values from the connector are converted into them when a row is filled.
            return new DataTable(tableName)
            {
                Columns =
                {
                    new DataColumn("Company Code"),
                    new DataColumn("GL Account"),
                    new DataColumn("Financial Year"),
                    new DataColumn("Financial Period"),
                    new DataColumn("Balance Carried Forward", typeof(double)),
                    new DataColumn("Debits", typeof(double)),
                    new DataColumn("Credits", typeof(double)),
                    new DataColumn("Sales", typeof(double)),
                    new DataColumn("Balance", typeof(double)),
                    new DataColumn("Currency"),
                    new DataColumn("Currency ISO"),
                }
            };
        }

        /// <summary>
        /// Given a URL and HTTP "post" body, retrieves JSON data in the expected format and returns the accumulated balances for the account
        /// </summary>
        /// <param name="url">Fully qualified URL</param>
        /// <param name="compCode">Company code to return data for</param>
        /// <param name="glAccount">General Ledger account name to return balances for</param>
        /// <param name="fiscalYear">Financial year to return balances for</param>
        /// <param name="fiscalPeriod">Financial period to retrieve balances for</param>
        /// <param name="currencyType">Currency type to request</param>
        /// <returns>Result containing the returned data and the duration of the request</returns>
        private async Task<BalanceFetchResult> ThreadedBalanceFetch(string url, string compCode, string glAccount, string fiscalYear, int fiscalPeriod, string currencyType)
        {
            // Generate post body
            string body = "{ \"COMPANYCODE\": \"" + compCode + "\", \"GLACCT\": \"" + glAccount + "\", \"FISCALYEAR\": \"" + fiscalYear + "\", \"CURRENCYTYPE\": \"" + currencyType + "\"}";

            // Fetch the balances
            Stopwatch durationTimer = Stopwatch.StartNew();
            // The timer covers only the HTTP round trip and JSON parsing, so the reported duration
            // leaves out the accumulation below.
            gl_account_balances glAccountBalances = await FetchAsync<gl_account_balances>(_getBalancesHttpClient, url, body);
            durationTimer.Stop();

            // Cache the opening balance
            decimal dblBalanceCarriedForward = glAccountBalances.balance_carried_forward;

            // Loop through the period balances in this data set and accumulate them until we reach the fiscal year or period required
            account_balance classAccount = new account_balance();

            // Cycle through return entries
            foreach (account_balance accountBalance in glAccountBalances.account_balances)
            {
                // Only use balances up to the period we need
                int dataPeriod = int.Parse(accountBalance.fis_period);
                // A period passes when it is at or before the requested one. Example: requesting
                // period 3 sums periods 1, 2 and 3, so debits, credits and sales cover those three
                // entries.
                if (dataPeriod <= fiscalPeriod)
                {
                    // Only get stuff for the period we need
                    classAccount.balance = accountBalance.balance;
                    // Debits, credits and sales add up across every period that passes the filter,
                    // while balance, period and currency are overwritten. The row therefore keeps
                    // the last passing entry in response order, not the highest period.
                    classAccount.credit_per += accountBalance.credit_per;
                    classAccount.debits_per += accountBalance.debits_per;
                    classAccount.per_sales += accountBalance.per_sales;

                    // Copy over other random info
                    classAccount.fis_period = accountBalance.fis_period;
                    classAccount.currency = accountBalance.currency;
                    classAccount.currency_iso = accountBalance.currency_iso;
                }
            }

            // Stays null when the connector returns no period entries, and the caller then merges
            // nothing for this account. If entries exist but none pass the period filter, a row is
            // still built with zero totals and empty period and currency.
            DataTable dataResult = null;
            if (glAccountBalances.account_balances.Count > 0)
            {
                dataResult = InitialiseDataTable("");
                DataRow newRow = dataResult.NewRow();
                // Company code, account and year come from the first returned entry, not from the
                // passed-in arguments. The value order must match the column order in
                // InitialiseDataTable.
                newRow.ItemArray = new object[] { glAccountBalances.account_balances[0].comp_code, glAccountBalances.account_balances[0].gl_account,glAccountBalances.account_balances[0].fisc_year, classAccount.fis_period, dblBalanceCarriedForward, classAccount.debits_per, classAccount.credit_per, classAccount.per_sales, classAccount.balance, classAccount.currency, classAccount.currency_iso };
                dataResult.Rows.Add(newRow);
            }
            

            return new BalanceFetchResult(dataResult, durationTimer.Elapsed);
        }

        /// <summary>
        /// Fetches data from SAP Nested Connector asynchronously, to be await-ed.
        /// </summary>
        /// <typeparam name="T">Type of data to return</typeparam>
        /// <param name="httpClient">HTTP client to use</param>
        /// <param name="url">URL to query</param>
        /// <param name="body">Body to query with</param>
        /// <returns>Requested data of type T.</returns>
        private static async Task<T> FetchAsync<T>(IntegrationHttpClient httpClient, string url, string body)
        {
            // Create an HTTP query
            HttpRequestMessage httpRequestMessage = new HttpRequestMessage(HttpMethod.Post, url) { Content = new StringContent(body, Encoding.UTF8) };

            // Fetch the response for this query and get the (unicode) text into a string
            HttpResponseMessage response = await httpClient.SendAsync(httpRequestMessage).ConfigureAwait(false);
            // The body is parsed whatever the HTTP status code, so an error response reaches
            // JsonConvert as if it were data.
            string responseContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            // Convert the result to the required type and return it
            return JsonConvert.DeserializeObject<T>(responseContent);
        }

        /// <summary>
        /// Retrieves a ledger from SAP Nested Connector
        /// </summary>
        public DataTable GetData()
        {
            // Set up a blocking wait operation
            IndeterminateWaitOperationTask waitOperation = new IndeterminateWaitOperationTask(null, "Fetching account list from SAP...");
            // The wait indicator is shown before any network call, so the user is blocked for the
            // account-list fetch as well.
            _blockingWaitOperationController.UpdateOperation(waitOperation);


            // Initialise the return value
            DataTable result = InitialiseDataTable("SAPNestedDataReturn");

            // Resolve the parameterised values of this query
            AccountsList accounts = FetchAsync<AccountsList>(_accountListHttpClient, _integrationSystemParameterRegistry.ResolveParameters(_accountDetailsHttpRequestSettings.Url, true, _dataObjectProvider.DataObjects), _integrationSystemParameterRegistry.ResolveParameters(_accountDetailsHttpRequestSettings.Body, true,_dataObjectProvider.DataObjects)).Result;

            // Resolve the fiscal period and year so it doesn't need to be fetched by parallel threads later on
            string resolvedFiscalPeriod = _integrationSystemParameterRegistry.ResolveParameters(_fiscalPeriod, true, _dataObjectProvider.DataObjects);
            // Throws a FormatException if the resolved period is not an integer, before any
            // balance is requested.
            int numericFiscalPeriod = Convert.ToInt32(resolvedFiscalPeriod);
            string resolvedFiscalYear = _integrationSystemParameterRegistry.ResolveParameters(_fiscalYear, true, _dataObjectProvider.DataObjects);

            // A null list, for example from an empty or "null" JSON response, makes the method
            // return null rather than an empty table.
            if (accounts != null)
            {
                ConcurrentBag<TimeSpan> durations = new ConcurrentBag<TimeSpan>();
                int accountsCompleted = 0;
                Stopwatch timer = Stopwatch.StartNew();
                // Cycle through all GL account items to retrieve the balance for that ledger
                Task.Run(() => Parallel.ForEach(accounts.account_list, new ParallelOptions { MaxDegreeOfParallelism = 5 }, (account, loopState) =>
                  {
                      // Retrieve the balances for each and record them
                      BalanceFetchResult r = ThreadedBalanceFetch(_integrationSystemParameterRegistry.ResolveParameters(_periodBalancesHttpRequestSettings.Url, true, _dataObjectProvider.DataObjects), account.comp_code, account.gl_Account, resolvedFiscalYear, numericFiscalPeriod, "10").Result;

                      // Merge the data sets if we have results
                      if (r.Data != null)
                      {
                          // DataTable is not thread-safe, so every Merge into the shared result is
                          // serialised on the table itself.
                          lock (result)
                          {
                              // Merge appends the one-row table from each fetch. Rows arrive in
                              // completion order, not account-list order.
                              result.Merge(r.Data);
                          }
                      }

                      // The count goes up whether or not the account produced a row, so progress
                      // reaches the list count even when some accounts return no data.
                      int completed = Interlocked.Increment(ref accountsCompleted);

                      durations.Add(r.Duration);

                      // The average and longest duration are read from the bag while other threads
                      // may still be adding to it, so they cover the requests finished so far.
                      // Every worker posts an update, so the last message shown depends on which
                      // account finished last.
                      _blockingWaitOperationController.UpdateOperation(new MeasuredWaitOperationTask(null, $"Fetched balances for {account.gl_Account}\nThis request: {r.Duration}\nAverage Request: {TimeSpan.FromTicks((long) Math.Round(durations.Select(x => x.Ticks).Average()))}\nLongest request: {durations.Max()}\nTotal duration: {timer.Elapsed}", accounts.account_list.Count, completed));
                  })).Wait();
                timer.Stop();
                return result;
            }
            return null;
        }

        /// <summary>
        /// Pairs one account's single-row table, or null, with the time its request took, so the
        /// caller can merge rows and report timing together.
        /// </summary>
        private struct BalanceFetchResult
        {
            public BalanceFetchResult(DataTable data, TimeSpan duration)
            {
                Data = data;
                Duration = duration;
            }

            public System.Data.DataTable Data { get; }

            public TimeSpan Duration { get; }
        }
    }
}
