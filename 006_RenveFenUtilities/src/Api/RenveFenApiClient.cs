/*
 * Wraps an HttpClient for JSON API calls and file downloads. Every ServerCall overload ends in the
 * four-argument version. That version POSTs the data as JSON when it is not null, and otherwise
 * sends a GET. It turns each async HTTP call into a synchronous result through
 * TaskExtensions.GetResultViaSyncContext. A successful response is deserialized by
 * ReadObjectResponse, either from a buffered string or straight from the stream, as
 * ReadResponseAsString selects. A failed response is turned into an ApiException that carries the
 * status, the body text and the headers merged by GetAllHeaders. StartDownloadAsync streams a
 * response body into a file and reports FileDownloadProgressInfo as it goes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Serilog;
using TaskExtensions = RenveFen.Utilities.Extensions.TaskExtensions;

namespace RenveFen.Utilities.Api
{
  public sealed class RenveFenApiClient
  {
    private readonly JsonSerializerSettings _jsonSerializerSettings;

    /// <summary>
    /// Defaults to false, so ReadObjectResponse uses the streaming path unless ReadResponseAsString
    /// is set.
    /// </summary>
    private bool _readResponseAsString;

    private readonly HttpClient _httpClient;

    public RenveFenApiClient(HttpClient httpClient)
    {
      _httpClient = httpClient;
      // Fetched once here and used by ReadObjectResponse and by the parsing of error bodies in
      // ServerCall.
      _jsonSerializerSettings = RenveFenApi.GetSharedStandardApiSerializerSettings();
    }

    public JsonSerializerSettings JsonSerializerSettings => _jsonSerializerSettings;

    /// <summary>
    /// Returns default(T) for a null or unreadable stream instead of throwing. It uses a
    /// JsonSerializer with default settings, not the client's settings. Disposing the StreamReader
    /// also disposes the stream passed in.
    /// </summary>
    private static T DeserializeJsonFromStream<T>(Stream stream)
    {
      if (stream == null || stream.CanRead == false)
      {
        return default(T);
      }

      using (var streamReader = new StreamReader(stream))
      using (var jsonTextReader = new JsonTextReader(streamReader))
      {
        var jsonSerializer = new JsonSerializer();
        var searchResult = jsonSerializer.Deserialize<T>(jsonTextReader);
        return searchResult;
      }
    }

    /// <summary>
    /// The non-generic form of the method above, for a type known only at run time; it returns null
    /// for a null or unreadable stream.
    /// </summary>
    private static object DeserializeJsonFromStream(Type type, Stream stream)
    {
      if (stream == null || stream.CanRead == false)
      {
        return null;
      }

      using (var NJsonTextReader = new StreamReader(stream))
      using (var jsonTextReader = new JsonTextReader(NJsonTextReader))
      {
        var jsonSerializer = new JsonSerializer();
        var searchResult = jsonSerializer.Deserialize(jsonTextReader, type);
        return searchResult;
      }
    }

    /// <summary>
    /// Returns null when the stream is null; otherwise it reads to the end and disposes the stream.
    /// </summary>
    private static async Task<string> StreamToStringAsync(Stream stream)
    {
      string content = null;

      if (stream != null)
      {
        using (var sr = new StreamReader(stream))
        {
          content = await sr.ReadToEndAsync();
        }
      }

      return content;
    }

    public async Task StartDownloadAsync(
      string downloadUrl,
      string destinationFilePath,
      IProgress<FileDownloadProgressInfo> progress = null)
    {
      // Swapping in a handler here lets the loop call Report without null checks.
      if (progress is null)
      {
        // Create a no-op handler if no progress callback is provided
        progress = new Progress<FileDownloadProgressInfo>();
      }

      // ResponseHeadersRead completes once the headers arrive, so the body is streamed to disk
      // rather than buffered in memory. A non-success status throws before the file is created.
      using var response = await _httpClient
        .GetAsync(downloadUrl, HttpCompletionOption.ResponseHeadersRead);
      response.EnsureSuccessStatusCode();

      // This is null when the server sends no Content-Length, and that null becomes the progress
      // total, so ProgressPercentage is null too.
      var contentLength = response.Content.Headers.ContentLength;

      using var responseStream = await response.Content.ReadAsStreamAsync();
      var buffer = new byte[8192];
      long totalBytesRead = 0;
      long iterationCounter = 0;
      bool hasMoreToRead = true;

      // FileMode.Create truncates any existing file, and FileShare.None keeps others from opening
      // it while the download runs.
      using var fileStream = new FileStream(
        destinationFilePath, FileMode.Create, FileAccess.Write, FileShare.None, bufferSize: 8192, useAsync: true);

      do
      {
        var bytesRead = await responseStream.ReadAsync(buffer, 0, buffer.Length);
        // A zero-byte read marks the end of the stream. A final report is sent with the full
        // count, and continue then jumps to the while test, which is now false.
        if (bytesRead == 0)
        {
          hasMoreToRead = false;
          progress.Report(new FileDownloadProgressInfo(contentLength, totalBytesRead));
          continue;
        }

        await fileStream.WriteAsync(buffer, 0, bytesRead);
        totalBytesRead += bytesRead;
        iterationCounter++;

        // Reports once every 100 non-empty reads, which is every 819,200 bytes when each read
        // fills the 8192-byte buffer; shorter reads stretch that interval.
        if (iterationCounter % 100 == 0)
        {
          progress.Report(new FileDownloadProgressInfo(contentLength, totalBytesRead));
        }
      } while (hasMoreToRead);
    }

    public class FileDownloadProgressInfo
    {
      public FileDownloadProgressInfo(long? totalFileSize, long totalBytesDownloaded)
      {
        TotalFileSize = totalFileSize;
        TotalBytesDownloaded = totalBytesDownloaded;
      }

      public long? TotalFileSize { get; }
      public long TotalBytesDownloaded { get; }
      /// <summary>
      /// Rounded to two decimals, for example 409,600 of 1,000,000 bytes gives 40.96, and null when
      /// the total size is unknown.
      /// </summary>
      public double? ProgressPercentage
      {
        get
        {
          double? result = null;
          if (TotalFileSize.HasValue)
          {
            result = Math.Round(TotalBytesDownloaded / (double)TotalFileSize.Value * 100, 2);
          }

          return result;
        }
      }
    }

    public TReturn ServerCall<TReturn, TSend>(string path, TSend data) where TSend : class
    {
      return ServerCall<TReturn, TSend>(path, data, CancellationToken.None);
    }

    public TReturn ServerCall<TReturn>(string path)
    {
      return ServerCall<TReturn>(path, CancellationToken.None);
    }

    public TReturn ServerCall<TReturn>(string path, CancellationToken cancellationToken)
    {
      // Passing null data sends the four-argument overload down its GET branch.
      return ServerCall<TReturn, object>(path, null, cancellationToken);
    }

    public TReturn ServerCall<TReturn, TSend>(string path, TSend data, CancellationToken cancellationToken)
    {
      HttpResponseMessage response;
      // A non-null payload is POSTed as JSON; a null one turns the call into a GET with no body.
      if (data != null)
      {
        Log.Debug("Sending request to {0} with data {1}", path, data);
        response = TaskExtensions.GetResultViaSyncContext(() => _httpClient.PostAsJsonAsync(path, data, cancellationToken));
      }
      else
      {
        Log.Debug("Sending request to {0}", path);
        response = TaskExtensions.GetResultViaSyncContext(() => _httpClient.GetAsync(path, cancellationToken));
      }

      // Only the deserialized object is returned; the raw text kept by ReadObjectResponse is
      // dropped.
      if (response.IsSuccessStatusCode)
      {
        var normalResult = ReadObjectResponse<TReturn>(response, cancellationToken);
        return normalResult.Object;
      }

      // The error body is read as a string so it can be attached to the exception, and stays null
      // when the response has no content.
      var responseText = response.Content == null ? null : TaskExtensions.GetResultViaSyncContext(() =>
        response.Content.ReadAsStringAsync());
      var headers = GetAllHeaders(response);
      var status = (int)response.StatusCode;
      // 404, 502 and 503 get fixed messages and their bodies are not parsed; every other failure
      // status falls to default.
      switch (response.StatusCode)
      {
        case HttpStatusCode.NotFound:
          throw new ApiException($"{path} not found.", status, responseText, headers, null);
        case HttpStatusCode.BadGateway:
        case HttpStatusCode.ServiceUnavailable:
          throw new ApiException("Service not available", status, responseText, headers, null);
        default:
          if (responseText != null)
          {
            try
            {
              // The error body is read as a serialized Exception. If that fails with a
              // JsonException or SerializationException, the catches below swallow it and the
              // generic "not expected" ApiException is thrown instead.
              Exception exception = JsonConvert.DeserializeObject<Exception>(responseText, JsonSerializerSettings);
              throw new ApiException("An exception was returned by the server, with HTTP status code of (" + status + ").", status, responseText, headers, exception);
            }
            catch (JsonException)
            {
            }
            catch (System.Runtime.Serialization.SerializationException)
            {
            }
          }
          // Reached when the error body is null or could not be read as an Exception.
          throw new ApiException("The HTTP status code of the response was not expected (" + status + ").", status, responseText, headers, null);
      }
    }

    public bool ReadResponseAsString
    {
      get { return _readResponseAsString; }
      set { _readResponseAsString = value; }
    }

    /// <summary>
    /// Response headers go in first, and content headers such as Content-Type overwrite any entry
    /// with the same key.
    /// </summary>
    private static Dictionary<string, IEnumerable<string>> GetAllHeaders(HttpResponseMessage response)
    {
      var headers = response.Headers
        .ToDictionary(h => h.Key, h => h.Value);

      if (response.Content?.Headers != null)
      {
        foreach (var item in response.Content.Headers)
        {
          headers[item.Key] = item.Value;
        }
      }

      return headers;
    }

    private ObjectResponseResult<T> ReadObjectResponse<T>(
      HttpResponseMessage response,
      CancellationToken cancellationToken)
    {
      // A missing response or missing content yields default(T) with empty text rather than an
      // error, so a reference-type TReturn comes back as null.
      if (response?.Content == null)
      {
        return new ObjectResponseResult<T>(default(T), string.Empty);
      }

      // String mode buffers the whole body, so the raw text is kept in the result and in any
      // ApiException. Stream mode avoids that buffering, but its exception carries an empty
      // response text.
      if (ReadResponseAsString)
      {
        var responseData = TaskExtensions.GetResultViaSyncContext(() => response.Content.ReadAsStringAsync());
        try
        {
          var typedBody = JsonConvert.DeserializeObject<T>(responseData, JsonSerializerSettings);
          return new ObjectResponseResult<T>(typedBody, responseData);
        }
        catch (JsonException exception)
        {
          var message = "Could not deserialize the response body string as " + typeof(T).FullName + ".";
          throw new ApiException(message, (int)response.StatusCode, responseData, GetAllHeaders(response), exception);
        }
      }
      else
      {
        try
        {
          using var responseStream = TaskExtensions.GetResultViaSyncContext(() => response.Content.ReadAsStreamAsync());
          using var streamReader = new StreamReader(responseStream);
          using var jsonTextReader = new JsonTextReader(streamReader);
          // A fresh serializer is built from the shared settings on each call.
          var serializer = JsonSerializer.Create(JsonSerializerSettings);
          var typedBody = serializer.Deserialize<T>(jsonTextReader);
          return new ObjectResponseResult<T>(typedBody, string.Empty);
        }
        catch (JsonException exception)
        {
          var message = "Could not deserialize the response body stream as " + typeof(T).FullName + ".";
          throw new ApiException(message, (int)response.StatusCode, string.Empty, GetAllHeaders(response), exception);
        }
      }
    }

    /// <summary>
    /// Pairs the parsed object with the raw body text; Text is empty when the stream path was used.
    /// </summary>
    private struct ObjectResponseResult<T>
    {
      public T Object { get; }

      public string Text { get; }

      public ObjectResponseResult(T responseObject, string responseText)
      {
        Object = responseObject;
        Text = responseText;
      }
    }

    /// <summary>
    /// Exposes the wrapped client, whose configuration applies to every request this class makes.
    /// </summary>
    public HttpClient InnerHttpClient => _httpClient;
  }
}
