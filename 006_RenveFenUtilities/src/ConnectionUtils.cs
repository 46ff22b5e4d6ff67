/*
 * Provides HTTP access to the RenveFen server API. Each request path builds a
 * gzip/deflate-compressing HttpClient and points it at the api/ path of a given or configured
 * server URL. It also adds identity headers from an InstanceToken. The synchronous and
 * asynchronous Get/Post entry points run through a retry loop that counts failures and then asks
 * HandleConnectionException either to switch the saved connection to its fallback URL or to throw.
 * HandleRequestFailure turns non-success responses into exceptions, and two download helpers
 * stream a response to a file while reporting progress. The static methods and the
 * CurrentServerUrl property each run inside a tracer scope and log, then rethrow, any exception,
 * so one failure is logged once for each method it passes through.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Extensions.Compression.Client;
using System.Net.Http.Extensions.Compression.Core.Compressors;
using System.Net.Http.Extensions.Compression.Core.Interfaces;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities.Api;
using RenveFen.Utilities.Configuration;
using RenveFen.Utilities.Exceptions;
using RenveFen.Utilities.Extensions;
using RenveFen.Utilities.WaitOperations;
using Formatting = Newtonsoft.Json.Formatting;

namespace RenveFen.Utilities;

public static class ConnectionUtils
{
    #region Logger

    /// <summary>
    /// Shared logger for the static members: TraceIn opens a scope carrying a trace level of "3"
    /// plus the arguments, and TraceException records a failure just before it is rethrown.
    /// </summary>
    private static readonly LoggerAdapter ConnectionUtilsTracer = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(ConnectionUtils));
    #endregion
    /// <summary>
    /// Read from the user settings singleton on each access with nothing cached; SetupHttpClient
    /// uses it whenever no serverUrl is passed, so settings must be loaded before any such call.
    /// </summary>
    public static string CurrentServerUrl
    {
        get
        {
            using (ConnectionUtilsTracer.TraceIn(("traceLevel", "3")))
                try
                {
                    return RenveFenUserSettingsManager.Instance.CurrentSettings.CurrentServerUrl;
                }
                catch (Exception exception)
                {
                    ConnectionUtilsTracer.TraceException(exception);
                    throw;
                }
        }
    }
    private static readonly System.Text.RegularExpressions.Regex _EXCEPTION_REGEX = new System.Text.RegularExpressions.Regex("^System.[^\\.]*Exception$", System.Text.RegularExpressions.RegexOptions.Compiled | System.Text.RegularExpressions.RegexOptions.CultureInvariant);

    /// <summary>
    /// Used only by HandleRequestFailure for non-success bodies; parse errors are left to propagate
    /// to it so that it can decide how to report them.
    /// </summary>
    private static Exception DeserialiseException(string jsonObject)
    {
        using (ConnectionUtilsTracer.TraceIn(("traceLevel", "3"), (nameof(jsonObject), jsonObject)))
            try
            {
                return JsonConvert.DeserializeObject<Exception>(jsonObject, RenveFenApi.GetSharedStandardApiSerializerSettings());
            }
            catch (Exception exception)
            {
                ConnectionUtilsTracer.TraceException(exception);
                throw;
            }
    }

    /// <summary>
    /// Streams one URL to a file through a 64 KiB buffer and raises ProgressChanged as it goes.
    /// Construct it, subscribe, await StartDownload, then call Dispose to release the HttpClient
    /// that StartDownload creates. The download makes a single attempt with no retries.
    /// </summary>
    public class HttpClientDownloadWithProgress : IDisposable
    {
        private readonly string _downloadUrl;
        private readonly string _destinationFilePath;
        private readonly IWebProxy _proxy;
        private readonly InstanceToken _token;

        /// <summary>
        /// Created in StartDownload rather than the constructor, so an instance disposed before
        /// StartDownload has no client yet, which the null-conditional call in Dispose allows for.
        /// </summary>
        private HttpClient _httpClient;

        /// <summary>
        /// totalFileSize and progressPercentage are null when the response has no Content-Length;
        /// totalBytesDownloaded counts the bytes written to the file so far.
        /// </summary>
        public delegate void ProgressChangedHandler(long? totalFileSize, long totalBytesDownloaded, double? progressPercentage);

        public event ProgressChangedHandler ProgressChanged;

        public HttpClientDownloadWithProgress(string downloadUrl, string destinationFilePath, IWebProxy proxy, InstanceToken token)
        {
            _downloadUrl = downloadUrl;
            _destinationFilePath = destinationFilePath;
            _proxy = proxy;
            _token = token;
        }

        /// <summary>
        /// ResponseHeadersRead returns as soon as the headers arrive, so the body is streamed to
        /// disk instead of being buffered in memory. A relative _downloadUrl resolves against the
        /// api/ base address that SetupHttpClient sets; an absolute URL is used as is.
        /// </summary>
        public async Task StartDownload()
        {
            var client = new HttpClientHandler { Proxy = _proxy };
            _httpClient = new HttpClient(new ClientCompressionHandler(client,
                                                                    new ICompressor[] { new GZipCompressor(), new DeflateCompressor() }))
            { Timeout = TimeSpan.FromDays(1) };
            ConnectionUtils.SetupHttpClient(_httpClient, _token);

            using (var response = await _httpClient.GetAsync(_downloadUrl, HttpCompletionOption.ResponseHeadersRead))
                await DownloadFileFromHttpResponseMessage(response);
        }

        private async Task DownloadFileFromHttpResponseMessage(HttpResponseMessage response)
        {
            // A non-success status throws HttpRequestException here, before the destination path
            // is opened, so an existing file is not overwritten by a failed download.
            response.EnsureSuccessStatusCode();

            // Null when the server sends no Content-Length; every progress report then carries a
            // null percentage.
            var totalBytes = response.Content.Headers.ContentLength;

            using (var contentStream = await response.Content.ReadAsStreamAsync())
                await ProcessContentStream(totalBytes, contentStream);
        }

        /// <summary>
        /// readCount counts chunks, not bytes, so one 100-chunk progress interval covers at most
        /// 6,553,600 bytes (100 × 65536), and less when reads return short chunks. FileMode.Create
        /// truncates an existing file. The stream is opened for asynchronous I/O with no sharing
        /// until the loop ends.
        /// </summary>
        private async Task ProcessContentStream(long? totalDownloadSize, Stream contentStream)
        {
            var totalBytesRead = 0L;
            long readCount = 0;
            var buffer = new byte[65536];
            var isMoreToRead = true;

            using (var fileStream = new FileStream(_destinationFilePath, FileMode.Create, FileAccess.Write, FileShare.None, 65536, true))
            {
                do
                {
                    var bytesRead = await contentStream.ReadAsync(buffer, 0, buffer.Length);

                    // A zero-byte read marks the end of the stream. A final report is raised here,
                    // so subscribers see the full total even when the chunk count is not a
                    // multiple of 100.
                    if (bytesRead == 0)
                    {
                        isMoreToRead = false;
                        TriggerProgressChanged(totalDownloadSize, totalBytesRead);
                        continue;
                    }

                    await fileStream.WriteAsync(buffer, 0, bytesRead);

                    totalBytesRead += bytesRead;
                    readCount += 1;

                    // Example: a body read as 300 full chunks raises reports after chunks 100, 200
                    // and 300, plus one more at the end with the same total.
                    if (readCount % 100 == 0)
                        TriggerProgressChanged(totalDownloadSize, totalBytesRead);
                }
                while (isMoreToRead);
            }
        }

        /// <summary>
        /// Does nothing when there are no subscribers. The percentage is rounded to two decimals:
        /// 1,000 of 3,000 bytes gives 33.33.
        /// </summary>
        private void TriggerProgressChanged(long? totalDownloadSize, long totalBytesRead)
        {
            if (ProgressChanged == null)
                return;

            double? progressPercentage = null;
            if (totalDownloadSize.HasValue)
                progressPercentage = Math.Round((double)totalBytesRead / totalDownloadSize.Value * 100, 2);

            ProgressChanged(totalDownloadSize, totalBytesRead, progressPercentage);
        }

        /// <summary>
        /// Only the client needs releasing here, because the file and content streams are already
        /// closed by their using blocks.
        /// </summary>
        public void Dispose()
        {
            _httpClient?.Dispose();
        }

    }

    /// <summary>
    /// Marks the saved connection at ServerConnectionIndex as using its fallback URL and returns
    /// true. It returns false when the flag is already set or no fallback URL exists. Nothing in
    /// this class clears the flag, so once it is set, every later connection failure that reaches
    /// HandleConnectionException ends in a ServerException.
    /// </summary>
    private static bool SwitchToNextServer()
    {
        using (ConnectionUtilsTracer.TraceIn(("traceLevel", "3")))
            try
            {
                var savedConnection = RenveFenUserSettingsManager.Instance.CurrentSettings.ServerConnections[RenveFenUserSettingsManager.Instance.CurrentSettings.ServerConnectionIndex];

                if (savedConnection.UsingFallbackUrl)
                    return false;

                if (!String.IsNullOrEmpty(savedConnection.FallbackUrl))
                {
                    savedConnection.UsingFallbackUrl = true;
                    return true;
                }

                return false;
            }
            catch (Exception exception)
            {
                ConnectionUtilsTracer.TraceException(exception);
                throw;
            }
    }

    /// <summary>
    /// Only an inner exception whose type is exactly HttpRequestException counts; subclasses do
    /// not. Callers pass an already flattened exception, so inner exceptions from nested aggregates
    /// are searched too.
    /// </summary>
    private static bool FindConnectionException(AggregateException exception)
    {
        using (ConnectionUtilsTracer.TraceIn(("traceLevel", "3"), (nameof(exception), exception)))
            try
            {
                return exception.InnerExceptions.Any(x => x.GetType() == typeof(HttpRequestException));
            }
            catch (Exception exception1)
            {
                ConnectionUtilsTracer.TraceException(exception1);
                throw;
            }
    }

    /// <summary>
    /// Returns at once for any success status without reading the body. For 404 and 503 it runs the
    /// caller's callback first and then throws WebException. Because ServerCall and ServerCallAsync
    /// catch WebException as a connection failure, those two statuses are retried there instead of
    /// surfacing at once.
    /// </summary>
    private static void HandleRequestFailure(HttpResponseMessage result, Action unavailableAction, Action notFoundAction)
    {
        using (ConnectionUtilsTracer.TraceIn(("traceLevel", "3"), (nameof(result), result), (nameof(unavailableAction), unavailableAction), (nameof(notFoundAction), notFoundAction)))
            try
            {
                if (result.IsSuccessStatusCode)
                    return;

                switch (result.StatusCode)
                {
                    case HttpStatusCode.NotFound:
                        {
                            notFoundAction?.Invoke();

                            throw new WebException("Not Found", WebExceptionStatus.ProtocolError);
                        }
                    case HttpStatusCode.ServiceUnavailable:
                        {
                            unavailableAction?.Invoke();

                            throw new WebException("Service Unavailable", WebExceptionStatus.ProtocolError);
                        }
                }

                // For any other failure the body is expected to be a serialized exception. If it
                // is not valid JSON or not a serialized exception, the raw text and status code go
                // out as UnknownRequestException.
                var content = result.Content.ReadAsStringAsync().Result;

                Exception exception;
                try
                {
                    exception = DeserialiseException(content);
                }
                catch (Exception ex) when (ex is JsonReaderException || ex is System.Runtime.Serialization.SerializationException)
                {
                    throw new UnknownRequestException(content, (int)result.StatusCode);
                }

                // The deserialised object itself is thrown, not wrapped.
                throw exception;
            }
            catch (Exception exception)
            {
                ConnectionUtilsTracer.TraceException(exception);
                throw;
            }
    }

    /// <summary>
    /// Returns true only when a connection failure occurred, no override URL was given and
    /// SwitchToNextServer moved to the fallback; the caller then resets its retry count. Any other
    /// connection failure throws a ServerException naming the override URL (an empty line when it
    /// is null) and the current connection's fallback URL. A non-connection failure rethrows
    /// savedEx.
    /// </summary>
    private static bool HandleConnectionException(bool connectionException, Exception savedEx, string overrideServerUrl = null)
    {
        using (ConnectionUtilsTracer.TraceIn(("traceLevel", "3"), (nameof(connectionException), connectionException), (nameof(savedEx), savedEx), (nameof(overrideServerUrl), overrideServerUrl)))
            try
            {
                if (connectionException)
                {
                    if (overrideServerUrl == null && SwitchToNextServer())
                        return true;

                    throw new ServerException(
                            new StringBuilder()
                                .AppendLine("Unable to contact server(s):")
                                .AppendLine()
                                .AppendLine(overrideServerUrl)
                                .AppendLine(string.IsNullOrEmpty(RenveFenUserSettingsManager.Instance.CurrentSettings.CurrentServerConnection.FallbackUrl)
                                                ? "(No fallback server url)"
                                                : RenveFenUserSettingsManager.Instance.CurrentSettings.CurrentServerConnection.FallbackUrl)
                                .AppendLine()
                                .AppendLine("Attempted to contact all configured servers with no success.")
                                .AppendLine("Please check:")
                                .AppendLine("  - that you are connected to the network")
                                .AppendLine("  - that the RenveFen server is running")
                                .AppendLine("  - that the RenveFen server is not undergoing maintenance")
                            .ToString());
                }

                // Reached for failures that are not connection failures: the inner exception that
                // the caller captured from an AggregateException is rethrown unwrapped.
                throw savedEx;
            }
            catch (Exception exception)
            {
                ConnectionUtilsTracer.TraceException(exception);
                throw;
            }
    }

    /// <summary>
    /// Changes and returns the same client: it sets BaseAddress, the Accept and Accept-Encoding
    /// headers, the identity and wait-operation headers, and a ten-minute timeout. The headers are
    /// added rather than replaced, so calling this twice on one client would add them twice; every
    /// caller here passes a newly built client.
    /// </summary>
    public static HttpClient SetupHttpClient(HttpClient client, InstanceToken token, string serverUrl = null)
    {
        using (ConnectionUtilsTracer.TraceIn(("traceLevel", "3"), (nameof(client), client), (nameof(token), token), (nameof(serverUrl), serverUrl)))
            try
            {
                // Relative Uri resolution: for a base ending in "/", "api/" is appended after its
                // path, while for a base without the trailing slash the last path segment is
                // replaced by "api/".
                client.BaseAddress = new Uri(new Uri(serverUrl ?? CurrentServerUrl), "api/");
                client.DefaultRequestHeaders.AcceptEncoding.Add(new StringWithQualityHeaderValue("gzip"));
                client.DefaultRequestHeaders.AcceptEncoding.Add(new StringWithQualityHeaderValue("deflate"));
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                // The X-RenveFen identity headers are sent only for a token with a non-empty
                // InstanceID; SessionID and MachineName are passed as given.
                if (token.InstanceID != Guid.Empty)
                {
                    client.DefaultRequestHeaders.Add("X-RenveFen-InstanceID", token.InstanceID.ToString());
                    client.DefaultRequestHeaders.Add("X-RenveFen-UserID", token.CurrentUserID.ToString());
                    client.DefaultRequestHeaders.Add("X-RenveFen-SessionID", token.SessionID);
                    client.DefaultRequestHeaders.Add("X-RenveFen-MachineName", token.MachineName);
                    client.DefaultRequestHeaders.Add("X-RenveFen-DBVersion", token.DBVersion.ToString());
                }

                // The id is read once at setup, so the value in effect at that moment is sent with
                // every request made on this client.
                var waitOpId = WaitOperationUpdateChannel.GetWaitOperationId();

                if (waitOpId.HasValue)
                    client.DefaultRequestHeaders.Add("X-RenveFen-WaitOperationId", waitOpId.Value.ToString());

                // Assigned last, so it replaces any Timeout set on the client earlier; a caller
                // that needs a different value, as DownloadFileWithProgress does, must set it
                // after this call.
                client.Timeout = new TimeSpan(0, 10, 0);

                return client;
            }
            catch (Exception exception)
            {
                ConnectionUtilsTracer.TraceException(exception);
                throw;
            }
    }

    /// <summary>
    /// Builds a compressing client whose handler has Proxy set to null, then configures it for
    /// serverUrl or, when that is null, CurrentServerUrl. The caller owns the returned client and
    /// must dispose it.
    /// </summary>
    public static HttpClient BuildHttpClient(InstanceToken instanceToken, String serverUrl)
    {
        using (ConnectionUtilsTracer.TraceIn(("traceLevel", "3"), (nameof(instanceToken), instanceToken), (nameof(serverUrl), serverUrl)))
            try
            {
                var client = new HttpClientHandler { Proxy = null };
                return SetupHttpClient(new HttpClient(new ClientCompressionHandler(client,
                                                                                    new ICompressor[] { new GZipCompressor(), new DeflateCompressor() })),
                                        instanceToken, serverUrl);
            }
            catch (Exception exception)
            {
                ConnectionUtilsTracer.TraceException(exception);
                throw;
            }
    }

    /// <summary>
    /// Synchronous request with retries. data selects the verb: null sends a GET, and anything else
    /// is serialised with Json.NET and POSTed as application/json. Each attempt builds and disposes
    /// its own handler and client, so no connection state carries across retries or server
    /// switches. The result is the body read as T with HttpUtil's JSON formatter.
    /// </summary>
    private static T ServerCall<T>(string path, object data, InstanceToken token, IWebProxy proxy,
                                    Action okAction, Action unavailableAction, Action notFoundAction, string serverUrl = null)
    {
        using (ConnectionUtilsTracer.TraceIn(("traceLevel", "3"), (nameof(path), path), (nameof(data), data), (nameof(token), token), (nameof(proxy), proxy),
                            (nameof(okAction), okAction), (nameof(unavailableAction), unavailableAction), (nameof(notFoundAction), notFoundAction), (nameof(serverUrl), serverUrl)))
            try
            {
                // Counts failed attempts since the start or since the last switch to the fallback.
                // Failures at counts 0 to 3 retry, and the failure at 4 (the fifth attempt) may
                // switch servers. The count is then reset to 0 and raised to 1, so the fallback
                // gets four attempts (counts 1 to 4) before the next check throws. There is no
                // delay between attempts.
                var waitCount = 0;

                while (true)
                {
                    var connectionException = false;
                    Exception actualEx = null;

                    try
                    {
                        var httpClientHandler = new HttpClientHandler() { Proxy = proxy };

                        using (var client = new HttpClient(new ClientCompressionHandler(httpClientHandler,
                                                                                   new ICompressor[] { new GZipCompressor(), new DeflateCompressor() })))
                        {

                            ConnectionUtils.SetupHttpClient(client, token, serverUrl);

                            HttpResponseMessage result;
                            if (data != null)
                            {
                                var json = JsonConvert.SerializeObject(data);

                                using (var content = new StringContent(json))
                                {
                                    content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                                    // The request runs as a thread-pool task and the caller blocks
                                    // on Result, so completing the request does not need the
                                    // caller's synchronization context. Failures inside the task
                                    // arrive wrapped in AggregateException, which makes that catch
                                    // the main path for transport errors here.
                                    result = new TaskFactory(TaskScheduler.Default).StartNew(t => client.PostAsync(path, content).Result, TaskContinuationOptions.None).Result;
                                }
                            }
                            else
                                result = new TaskFactory(TaskScheduler.Default).StartNew(t => client.GetAsync(path).Result, TaskContinuationOptions.None).Result;

                            // This call runs outside the task, so its WebException for 404 or 503
                            // is caught directly below and counted as a connection failure.
                            // Exceptions of types not caught below leave the loop at once.
                            ConnectionUtils.HandleRequestFailure(result, unavailableAction, notFoundAction);

                            // Runs after the status check but before the body is read, so it fires
                            // even if reading the body fails afterwards.
                            okAction?.Invoke();

                            return result.Content.ReadAsAsync<T>(new List<System.Net.Http.Formatting.MediaTypeFormatter>() { HttpUtil.JsonFormatter() }).Result;
                        }
                    }
                    catch (TaskCanceledException)
                    {
                        connectionException = true;
                    }
                    catch (WebException)
                    {
                        connectionException = true;
                    }
                    catch (AggregateException ex)
                    {
                        // Flatten merges nested AggregateExceptions so that
                        // FindConnectionException sees the real inner exceptions. The first of
                        // them is kept, so a non-connection failure can be rethrown unwrapped by
                        // HandleConnectionException.
                        var ex2 = ex.Flatten();
                        connectionException = ConnectionUtils.FindConnectionException(ex2);
                        actualEx = ex2.InnerException;
                    }

                    // The first four connection failures (waitCount 0 to 3) retry straight away on
                    // the same server; any other failure goes straight to HandleConnectionException,
                    // which rethrows it. From the fifth on, each failure goes to
                    // HandleConnectionException, which either switches to the fallback and resets
                    // the count or throws.
                    if (waitCount > 3 || !connectionException)
                    {
                        if (ConnectionUtils.HandleConnectionException(connectionException, actualEx, serverUrl))
                            waitCount = 0;
                    }

                    connectionException = false;
                    waitCount++;
                }
            }
            catch (Exception exception)
            {
                ConnectionUtilsTracer.TraceException(exception);
                throw;
            }
    }

    /// <summary>
    /// Works like ServerCall but awaits the requests directly, so errors arrive unwrapped; a plain
    /// HttpRequestException is therefore caught on its own. The body is read with ReadAsAsync's
    /// default formatters, not HttpUtil's.
    /// </summary>
    private static async Task<T> ServerCallAsync<T>(string path, object data, InstanceToken token, IWebProxy proxy,
                                                    Action okAction, Action unavailableAction, Action notFoundAction, string serverUrl = null)
    {
        using (ConnectionUtilsTracer.TraceIn(("traceLevel", "3"), (nameof(path), path), (nameof(data), data), (nameof(token), token), (nameof(proxy), proxy),
                            (nameof(okAction), okAction), (nameof(unavailableAction), unavailableAction), (nameof(notFoundAction), notFoundAction), (nameof(serverUrl), serverUrl)))
            try
            {
                var waitCount = 0;

                while (true)
                {
                    var connectionException = false;
                    Exception actualEx = null;

                    try
                    {
                        var httpClientHandler = new HttpClientHandler() { Proxy = proxy };

                        using (var client = new HttpClient(new ClientCompressionHandler(httpClientHandler,
                                                                                    new ICompressor[] { new GZipCompressor(), new DeflateCompressor() })))
                        {
                            ConnectionUtils.SetupHttpClient(client, token, serverUrl);

                            HttpResponseMessage result;
                            if (data != null)
                            {
                                var json = JsonConvert.SerializeObject(data);

                                using (var content = new StringContent(json))
                                {
                                    content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                                    result = await client.PostAsync(path, content);
                                }
                            }
                            else
                                result = await client.GetAsync(path);

                            ConnectionUtils.HandleRequestFailure(result, unavailableAction, notFoundAction);

                            okAction?.Invoke();


                            return await result.Content.ReadAsAsync<T>();
                        }
                    }
                    catch (TaskCanceledException)
                    {
                        connectionException = true;
                    }
                    catch (WebException)
                    {
                        connectionException = true;
                    }
                    catch (HttpRequestException ex) when (ex.GetType() == typeof(HttpRequestException))
                    {
                        connectionException = true;
                    }
                    catch (AggregateException ex)
                    {
                        var ex2 = ex.Flatten();
                        connectionException = ConnectionUtils.FindConnectionException(ex2);
                        actualEx = ex2.InnerException;
                    }

                    // Only the count gates the check here: attempts at counts 0 to 3 retry
                    // whatever exception was caught. At count 4, HandleConnectionException
                    // switches servers, throws ServerException, or rethrows the saved
                    // non-connection exception.
                    if (waitCount > 3)
                    {
                        if (ConnectionUtils.HandleConnectionException(connectionException, actualEx, serverUrl))
                            waitCount = 0;
                    }

                    connectionException = false;
                    waitCount++;
                }
            }
            catch (Exception exception)
            {
                ConnectionUtilsTracer.TraceException(exception);
                throw;
            }
    }

    /// <summary>
    /// Sends a GET, since a null payload is passed, through the synchronous retry loop.
    /// </summary>
    public static T ServerGetCall<T>(string path, InstanceToken token, IWebProxy proxy,
                                    Action okAction, Action unavailableAction, Action notFoundAction, string serverUrl = null)
    {
        using (ConnectionUtilsTracer.TraceIn(("traceLevel", "3"), (nameof(path), path), (nameof(token), token), (nameof(proxy), proxy), (nameof(okAction), okAction),
                            (nameof(unavailableAction), unavailableAction), (nameof(notFoundAction), notFoundAction), (nameof(serverUrl), serverUrl)))
            try
            {
                return ServerCall<T>(path, null, token, proxy, okAction, unavailableAction, notFoundAction, serverUrl);
            }
            catch (Exception exception)
            {
                ConnectionUtilsTracer.TraceException(exception);
                throw;
            }
    }

    public static T ServerPostCall<T>(string path, object data, InstanceToken token, IWebProxy proxy,
                                        Action okAction, Action unavailableAction, Action notFoundAction, string serverUrl = null)
    {
        using (ConnectionUtilsTracer.TraceIn(("traceLevel", "3"), (nameof(path), path), (nameof(data), data), (nameof(token), token), (nameof(proxy), proxy),
                            (nameof(okAction), okAction), (nameof(unavailableAction), unavailableAction), (nameof(notFoundAction), notFoundAction), (nameof(serverUrl), serverUrl)))
            try
            {
                // Because ServerCall chooses GET only when data is null, replacing a null payload
                // with an empty string keeps the request a POST. The empty string is serialised as
                // the JSON literal "", which is two quote characters.
                return ServerCall<T>(path, data ?? String.Empty, token, proxy, okAction, unavailableAction, notFoundAction, serverUrl);
            }
            catch (Exception exception)
            {
                ConnectionUtilsTracer.TraceException(exception);
                throw;
            }
    }

    /// <summary>
    /// Not async itself: it returns the task from ServerCallAsync, so this trace scope and catch
    /// only cover starting the call. Failures during the request are logged inside ServerCallAsync
    /// and surface when the task is awaited.
    /// </summary>
    public static Task<T> ServerGetCallAsync<T>(string path, InstanceToken token, IWebProxy proxy,
                                                Action okAction, Action unavailableAction, Action notFoundAction, string serverUrl = null)
    {
        using (ConnectionUtilsTracer.TraceIn(("traceLevel", "3"), (nameof(path), path), (nameof(token), token), (nameof(proxy), proxy), (nameof(okAction), okAction),
                            (nameof(unavailableAction), unavailableAction), (nameof(notFoundAction), notFoundAction), (nameof(serverUrl), serverUrl)))
            try
            {
                return ServerCallAsync<T>(path, null, token, proxy, okAction, unavailableAction, notFoundAction, serverUrl);
            }
            catch (Exception exception)
            {
                ConnectionUtilsTracer.TraceException(exception);
                throw;
            }
    }

    /// <summary>
    /// Same shape as ServerGetCallAsync but POSTs, replacing a null payload with an empty string
    /// for the same reason as ServerPostCall.
    /// </summary>
    public static Task<T> ServerPostCallAsync<T>(string path, object data, InstanceToken token, IWebProxy proxy,
                                                    Action okAction, Action unavailableAction, Action notFoundAction, string serverUrl = null)
    {
        using (ConnectionUtilsTracer.TraceIn(("traceLevel", "3"), (nameof(path), path), (nameof(data), data), (nameof(token), token), (nameof(proxy), proxy),
                            (nameof(okAction), okAction), (nameof(unavailableAction), unavailableAction), (nameof(notFoundAction), notFoundAction), (nameof(serverUrl), serverUrl)))
            try
            {
                return ServerCallAsync<T>(path, data ?? String.Empty, token, proxy, okAction, unavailableAction, notFoundAction, serverUrl);
            }
            catch (Exception exception)
            {
                ConnectionUtilsTracer.TraceException(exception);
                throw;
            }
    }

    /// <summary>
    /// Makes a single attempt with no retry or fallback. The response returned by the DownloadAsync
    /// extension goes through HandleRequestFailure, so 404 and 503 run their callbacks and throw
    /// WebException straight to the caller. okAction runs only after that check passes.
    /// </summary>
    public static async Task ServerDownloadAsync(string path, Stream destination, IProgress<float> progressReporting, InstanceToken token, IWebProxy proxy,
                                                            Action okAction, Action unavailableAction, Action notFoundAction,
                                                            CancellationToken cancellationToken = default, string serverUrl = null)
    {
        using (ConnectionUtilsTracer.TraceIn(("traceLevel", "3"), (nameof(path), path), (nameof(destination), destination), (nameof(progressReporting), progressReporting),
                            (nameof(token), token), (nameof(proxy), proxy), (nameof(okAction), okAction), (nameof(unavailableAction), unavailableAction),
                            (nameof(notFoundAction), notFoundAction), (nameof(cancellationToken), cancellationToken), (nameof(serverUrl), serverUrl)))
            try
            {
                var httpClientHandler = new HttpClientHandler() { Proxy = proxy };

                using (var client = new HttpClient(new ClientCompressionHandler(httpClientHandler, new ICompressor[] { new GZipCompressor(), new DeflateCompressor() })))
                {
                    ConnectionUtils.SetupHttpClient(client, token, serverUrl);

                    ConnectionUtils.HandleRequestFailure(await client.DownloadAsync(path, destination, progressReporting, cancellationToken), unavailableAction, notFoundAction);

                    okAction?.Invoke();
                }
            }
            catch (Exception exception)
            {
                ConnectionUtilsTracer.TraceException(exception);
                throw;
            }
    }

    /// <summary>
    /// Divides by 1024 in whole numbers until the value is below 1024 or TB is reached, then
    /// formats with {0} as the number and {1} as the unit. Integer division truncates: 1536 gives 1
    /// KB, and 5,000,000 goes to 4882 and then to 4, giving 4 MB. Values of 1024 TB and above stay
    /// in TB, and negative values are shown in B.
    /// </summary>
    public static string FormatBytes(this Int64 len, string formatString)
    {
        using (ConnectionUtilsTracer.TraceIn(("traceLevel", "3"), (nameof(len), len), (nameof(formatString), formatString)))
            try
            {
                string[] sizes = { "B", "KB", "MB", "GB", "TB" };

                var order = 0;
                while (len >= 1024 && order < sizes.Length - 1)
                {
                    order++;
                    len /= 1024;
                }

                return String.Format(formatString, len, sizes[order]);
            }
            catch (Exception exception)
            {
                ConnectionUtilsTracer.TraceException(exception);
                throw;
            }
    }

    /// <summary>
    /// Downloads url to destinationPath with a 30-second timeout and no retries. The client is set
    /// up from the current server URL, so a relative url resolves under api/ and an absolute one is
    /// used as is. An unrounded percentage is reported after every chunk of up to 8 KiB.
    /// </summary>
    public static async Task DownloadFileWithProgress(string url, string destinationPath, IProgress<double> progress, IWebProxy proxy)
    {
        using (ConnectionUtilsTracer.TraceIn(("traceLevel", "3"), (nameof(url), url), (nameof(destinationPath), destinationPath), (nameof(progress), progress), (nameof(proxy), proxy)))
            try
            {
                var httpClientHandler = new HttpClientHandler() { Proxy = proxy };

                using (var client = new HttpClient(new ClientCompressionHandler(httpClientHandler,
                                                                                    new ICompressor[] { new GZipCompressor(), new DeflateCompressor() })))
                {
                    ConnectionUtils.SetupHttpClient(client, InstanceToken.Empty, null);
                    // Set after SetupHttpClient because that call assigns ten minutes.
                    client.Timeout = TimeSpan.FromSeconds(30);

                    using (var response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead))
                    {
                        response.EnsureSuccessStatusCode();

                        // -1 stands for an unknown length, and reporting is switched off in that
                        // case. Example: 4,096 of 8,192 bytes reports 50.
                        var totalBytes = response.Content.Headers.ContentLength ?? -1L;
                        var canReportProgress = totalBytes != -1;

                        long totalBytesRead = 0;

                        // File.Create truncates any existing file. It runs only after the status
                        // check, so a failed response leaves an existing file untouched.
                        using (var contentStream = await response.Content.ReadAsStreamAsync())
                        using (var fileStream = File.Create(destinationPath))
                        {
                            var buffer = new byte[8192];
                            var isMoreToRead = true;

                            do
                            {
                                var bytesRead = await contentStream.ReadAsync(buffer, 0, buffer.Length);

                                if (bytesRead == 0)
                                {
                                    isMoreToRead = false;
                                    continue;
                                }

                                await fileStream.WriteAsync(buffer, 0, bytesRead);

                                totalBytesRead += bytesRead;

                                if (canReportProgress)
                                    progress?.Report((double)totalBytesRead / totalBytes * 100);
                            } while (isMoreToRead);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                ConnectionUtilsTracer.TraceException(exception);
                throw;
            }
    }


}
