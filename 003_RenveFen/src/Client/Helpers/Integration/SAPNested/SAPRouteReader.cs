/*
 * Builds a table of general-ledger balances from two JSON services. One POST returns a list of
 * accounts, then one POST per account returns its period balances, which are reduced to a single
 * row per account. GetData drives the whole flow: it resolves URLs, bodies, year and period
 * through the shared parameter registry, then fetches the account list. It then runs up to five
 * balance fetches at once and merges each row into one result table under a lock, sending progress
 * to the wait controller after each account. The nested classes at the end give the JSON shapes
 * that both responses are deserialised into.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using RenveFen.Client.Forms.Integration;
using RenveFen.Client.Helpers.Integration.Parameters;
using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities.WaitOperations;
using static RenveFen.Utilities.WaitOperations.WaitOperationManager;

namespace RenveFen.Client.Helpers.Integration.SAPNested
{
    public class SapNestedServiceReader
    {
        /// <summary>
        /// Parameters are resolved against the provider's data objects on each call in GetData, so
        /// their values are read when data is fetched, not when the reader is built.
        /// </summary>
        private readonly IntegrationSystemParameterRegistry _integrationSystemParameterRegistry = IntegrationSystemParameterRegistry.Instance;
        private readonly IntegrationHttpClient _accountListHttpClient;
        private readonly IntegrationHttpClient _getBalancesHttpClient;

        private readonly ParameterisedInputValue _companyCode;
        /// <summary>
        /// Year and period are resolved once per GetData call and reused for every account.
        /// </summary>
        private readonly ParameterisedInputValue _fiscalYear;
        private readonly ParameterisedInputValue _fiscalPeriod;

        private readonly AdvancedHttpRequestSettings _accountDetailsHttpRequestSettings;
        private readonly AdvancedHttpRequestSettings _periodBalancesHttpRequestSettings;

        private readonly IIntegrationDataObjectProvider _dataObjectProvider;

        /// <summary>
        /// Receives an indeterminate task while the account list loads, then measured tasks
        /// counting completed accounts.
        /// </summary>
        private readonly BlockingWaitOperationController _blockingWaitOperationController;

        public SapNestedServiceReader(
            ParameterisedInputValue companyCode,
            ParameterisedInputValue fiscalYear,
            ParameterisedInputValue fiscalPeriod,
            AdvancedHttpRequestSettings accountDetailsHttpRequestSettings,
            AdvancedHttpRequestSettings periodBalancesHttpRequestSettings,
            SystemAdminWebServiceSettingsDto accountListAdminSettings,
            SystemAdminWebServiceSettingsDto periodBalancesAdminSettings,
            IIntegrationDataObjectProvider dataObjectProvider,
            BlockingWaitOperationController blockingWaitOperationController)
        {
            _companyCode = companyCode;
            _fiscalYear = fiscalYear;
            _fiscalPeriod = fiscalPeriod;

            _accountDetailsHttpRequestSettings = accountDetailsHttpRequestSettings;
            _periodBalancesHttpRequestSettings = periodBalancesHttpRequestSettings;

            _dataObjectProvider = dataObjectProvider;

            _blockingWaitOperationController = blockingWaitOperationController;

            // Each client pairs its request settings with the matching admin settings; the
            // balances client is shared by all parallel per-account fetches.
            _accountListHttpClient = new IntegrationHttpClient(accountDetailsHttpRequestSettings, accountListAdminSettings, dataObjectProvider);
            _getBalancesHttpClient = new IntegrationHttpClient(periodBalancesHttpRequestSettings, periodBalancesAdminSettings, dataObjectProvider);
        }

        /// <summary>
        /// Builds the schema for both the result table and each per-account table, and columns
        /// without a type hold strings. Values are assigned by position, so this column order must
        /// match the ItemArray built in ThreadedBalanceFetch.
        /// </summary>
        private static DataTable InitialiseDataTable(string tableName)
        {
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
                    new DataColumn("Currency ISO")
                }
            };
        }

        /// <summary>
        /// Returns null when the account list deserialises to null, otherwise a table with at most
        /// one row per account. The call blocks until every fetch has ended.
        /// </summary>
        public DataTable GetData()
        {
            var result = InitialiseDataTable("SAPNestedDataReturn");

            _blockingWaitOperationController.UpdateOperation(new IndeterminateWaitOperationTask(null, "Fetching account list from SAP..."));
            // Blocking on Result here relies on the ConfigureAwait(false) calls in FetchAsync,
            // which keep their continuations off the caller's context.
            var accounts = FetchAsync<SAPNestedStructureClasses.AccountsList>(
                _accountListHttpClient,
                _integrationSystemParameterRegistry.ResolveParameters(_accountDetailsHttpRequestSettings.Url, true, _dataObjectProvider.DataObjects),
                _integrationSystemParameterRegistry.ResolveParameters(_accountDetailsHttpRequestSettings.Body, true, _dataObjectProvider.DataObjects)
            ).Result;

            var fiscalPeriod = _integrationSystemParameterRegistry.ResolveParameters(_fiscalPeriod, true, _dataObjectProvider.DataObjects);
            // The period is converted before the null check on accounts, so a non-numeric value
            // throws FormatException even when there is nothing to fetch.
            var numericFiscalPeriod = Convert.ToInt32(fiscalPeriod);
            var resolvedFiscalYear = _integrationSystemParameterRegistry.ResolveParameters(_fiscalYear, true, _dataObjectProvider.DataObjects);
            
            if (accounts == null) return null; // Nothing to do

            // These are shared by the parallel workers: the bag feeds the average and longest
            // figures, and the counter gives the completed count.
            var durations = new ConcurrentBag<TimeSpan>();
            var accountsCompleted = 0;
            var timer = Stopwatch.StartNew();
            // The loop runs on a pool thread and Wait blocks the caller until it ends. An
            // exception from any account stops the loop and surfaces from Wait wrapped in an
            // AggregateException.
            Task.Run(() =>
            {
                // At most five accounts are in flight at once, and each worker thread blocks on
                // Result while its request runs.
                Parallel.ForEach(accounts.account_list, new ParallelOptions { MaxDegreeOfParallelism = 5 }, (account, loopState) =>
                {
                    var balanceResult = ThreadedBalanceFetch(
                        _integrationSystemParameterRegistry.ResolveParameters(_periodBalancesHttpRequestSettings.Url, true, _dataObjectProvider.DataObjects),
                        account.comp_code, account.gl_Account,
                        resolvedFiscalYear, numericFiscalPeriod, "10"
                    ).Result;

                    // Data is null when the service returned no balance entries. Such accounts add
                    // no row but still count as completed.
                    if (balanceResult.Data != null)
                    {
                        // DataTable is not safe for concurrent writes, so merges are serialised by
                        // locking on the result table itself. Rows therefore end up in completion
                        // order, not account-list order.
                        lock (result)
                        {
                            result.Merge(balanceResult.Data);
                        }
                    }

                    var completed = Interlocked.Increment(ref accountsCompleted);
                    durations.Add(balanceResult.Duration);

                    // Reports are sent per account and show completed out of the total account
                    // count. The average is taken over ticks and rounded to even: durations of 100
                    // and 201 ticks average 150.5, which gives 150.
                    _blockingWaitOperationController.UpdateOperation(new MeasuredWaitOperationTask(
                        null,
                        $"Fetched balances for {account.gl_Account}\n" +
                        $"This request: {balanceResult.Duration}\n" +
                        $"Average Request: {TimeSpan.FromTicks((long)Math.Round(durations.Select(x => x.Ticks).Average()))}\n" +
                        $"Longest request: {durations.Max()}\n" +
                        $"Total duration: {timer.Elapsed}",
                        accounts.account_list.Count,
                        completed
                    ));
                });
            }).Wait();
           
            timer.Stop();
            return result;
        }

        /// <summary>
        /// Pairs a fetched table with its request time, so timing is reported even when no row came
        /// back.
        /// </summary>
        private struct BalanceFetchResult
        {
            public DataTable Data { get; }
            public TimeSpan Duration { get; }

            public BalanceFetchResult(DataTable data, TimeSpan duration)
            {
                Data = data;
                Duration = duration;
            }
        }

        /// <summary>
        /// Returns a one-row table summarising the account up to the chosen period, or null Data
        /// when the response has no balance entries.
        /// </summary>
        private async Task<BalanceFetchResult> ThreadedBalanceFetch(string url, string compCode, string glAccount, string fiscalYear, int fiscalPeriod, string currencyType)
        {
            var body = "{ \"COMPANYCODE\": \"" + compCode + "\", \"GLACCT\": \"" + glAccount + "\", \"FISCALYEAR\": \"" + fiscalYear + "\", \"CURRENCYTYPE\": \"" + currencyType + "\"}";

            // Timing covers sending, reading and deserialising; building the row is not included.
            var timer = Stopwatch.StartNew();
            var response = await FetchAsync<SAPNestedStructureClasses.gl_account_balances>(_getBalancesHttpClient, url, body);
            timer.Stop();

            // The carried-forward value comes from the response as a whole, not from any period
            // entry.
            var balance_carried_forward = response.balance_carried_forward;

            // Starts with zero sums and null text fields. If no entry falls at or before the
            // chosen period, the row keeps these defaults, including a null period.
            var accountsBalance = new SAPNestedStructureClasses.account_balance();
            foreach (var account_balances in response.account_balances)
            {
                // int.Parse throws on a period that is not a whole number, which fails this
                // account's fetch and with it the whole parallel loop.
                var parsedFiscalPeriod = int.Parse(account_balances.fis_period);
                // Periods up to the chosen one are included. Debits, credits and sales are summed
                // over every included period, while balance, period and currency come from the
                // last included entry in response order. Example: with a chosen period of 3 and
                // periods 1 to 12 returned, periods 1, 2 and 3 are summed and the row reports
                // period 3's balance.
                if (parsedFiscalPeriod <= fiscalPeriod)
                {
                    accountsBalance.balance = account_balances.balance;
                    accountsBalance.credit_per += account_balances.credit_per;
                    accountsBalance.debits_per += account_balances.debits_per;
                    accountsBalance.per_sales += account_balances.per_sales;
                    accountsBalance.fis_period = account_balances.fis_period;
                    accountsBalance.currency = account_balances.currency;
                    accountsBalance.currency_iso = account_balances.currency_iso;
                }
            }

            DataTable partialResult = null;
            if (response.account_balances.Count > 0)
            {
                partialResult = InitialiseDataTable("");
                var newRow = partialResult.NewRow();
                // Company code, account and year come from the first entry, whatever its period.
                newRow.ItemArray = new object[]
                {
                    response.account_balances[0].comp_code,
                    response.account_balances[0].gl_account, 
                    response.account_balances[0].fisc_year,
                    accountsBalance.fis_period,
                    balance_carried_forward,
                    accountsBalance.debits_per,
                    accountsBalance.credit_per,
                    accountsBalance.per_sales,
                    accountsBalance.balance,
                    accountsBalance.currency,
                    accountsBalance.currency_iso
                };
                partialResult.Rows.Add(newRow);
            }

            return new BalanceFetchResult(partialResult, timer.Elapsed);
        }

        /// <summary>
        /// Posts the body as UTF-8 string content and deserialises the returned text into T. An
        /// empty body or a JSON null gives a null result.
        /// </summary>
        private static async Task<T> FetchAsync<T>(IntegrationHttpClient httpClient, string url, string body)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, url)
            {
                Content = new StringContent(body, Encoding.UTF8)
            };

            // Callers block on Result, so continuations must resume on a pool thread; resuming on
            // a blocked UI context would deadlock.
            var response = await httpClient.SendAsync(request).ConfigureAwait(false);
            var responseString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            var deserializedObject = JsonConvert.DeserializeObject<T>(responseString);

            return deserializedObject;
        }
    }
    /// <summary>
    /// Newtonsoft maps JSON keys to these property names and falls back to case-insensitive
    /// matching when no exact match exists.
    /// </summary>
    public class SAPNestedStructureClasses
    {
        public class gl_account
        {
            public string comp_code { get; set; }
            public string gl_Account { get; set; }
            public string short_text { get; set; }
        }
        public class Return
        {
            public string type { get; set; }
            public string code { get; set; }
            public string message { get; set; }
            public string log_no { get; set; }
            public string log_msg_no { get; set; }
            public string message_v1 { get; set; }
            public string message_v2 { get; set; }
            public string message_v3 { get; set; }
            public string message_v4 { get; set; }
        }
        public class AccountsList
        {
            /// <summary>
            /// The @ prefix is needed because return is a C# keyword; the property binds to a
            /// return key.
            /// </summary>
            public Return @return { get; set; }
            /// <summary>
            /// GetData iterates this list in parallel and uses its Count as the progress total.
            /// </summary>
            public IList<gl_account> account_list { get; set; }
        }
        public class account_balance
        {
            public string comp_code { get; set; }
            public string gl_account { get; set; }
            public string fisc_year { get; set; }
            /// <summary>
            /// Held as text and parsed to an integer when entries are filtered by period.
            /// </summary>
            public string fis_period { get; set; }
            /// <summary>
            /// The amounts are decimal, so large balances and their sums keep their full precision
            /// before they are stored in double columns.
            /// </summary>
            public decimal debits_per { get; set; }
            public decimal credit_per { get; set; }
            public decimal per_sales { get; set; }
            public decimal balance { get; set; }
            public string currency { get; set; }
            public string currency_iso { get; set; }
        }
        public class gl_account_balances
        {
            /// <summary>
            /// Copied as it is into the Balance Carried Forward column.
            /// </summary>
            public decimal balance_carried_forward { get; set; }
            public Return @return { get; set; }
            /// <summary>
            /// An empty list makes ThreadedBalanceFetch return no row for that account.
            /// </summary>
            public IList<account_balance> account_balances { get; set; }
        }
    }
}
