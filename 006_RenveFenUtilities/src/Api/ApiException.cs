using RenveFen.Tracer.Serilog.Adapters;
namespace RenveFen.Utilities.Api
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// The API exception.
    /// </summary>
    public class ApiException : Exception
    {
        private static LoggerAdapter _logger = LogManagerAdapter.GetLogger(typeof(ApiException));

        /// <summary>
        /// Gets or sets the status code.
        /// </summary>
        public int StatusCode { get; private set; }

        /// <summary>
        /// Gets or sets the response data.
        /// </summary>
        public string Response { get; private set; }

        /// <summary>
        /// Gets or sets the http response headers.
        /// </summary>
        public IReadOnlyDictionary<string, IEnumerable<string>> Headers { get; private set; }

        public ApiException(string message, int statusCode, string response, IReadOnlyDictionary<string, IEnumerable<string>> headers, Exception innerException)
            : base(message, innerException)
        {
            StatusCode = statusCode;
            Response = response;
            Headers = headers;
        }

        public override string ToString()
        {
            // Response comes first so the HTTP body is read before the stack trace; a null
            // Response adds nothing between the header and the trace.
            return "HTTP Response: \n\n" + Response + "\n\n" + base.ToString();
        }

        /// <summary>
        /// Only builds the configuration; apiCall is not run until DoIt is called on the result.
        /// </summary>
        public static ExceptionHandlingConfiguration<T> TryWithExceptionHandlers<T>(Func<T> apiCall)
        {
            return new ExceptionHandlingConfiguration<T>(apiCall);
        }
    }
}
