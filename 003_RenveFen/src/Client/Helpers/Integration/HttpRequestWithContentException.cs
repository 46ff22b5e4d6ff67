/*
 * Carries the status code, reason phrase and body text of a failed HTTP exchange, together with
 * the HttpRequestException that reported it, so callers can see what the server sent back. Each
 * getter and the public constructor wrap their work in a TpLogger trace scope. Any exception
 * inside that scope is passed to TpLogger.TraceCaughtException and then rethrown with a bare
 * throw, which keeps its stack trace.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Runtime.Serialization;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Helpers.Integration {
    [Serializable]
    public class HttpRequestWithContentException : Exception
    {
        /// <summary>
        /// Static, so one logger is created when the type is initialised and all instances share
        /// it.
        /// </summary>
        static LoggerAdapter TpLogger = LogManagerAdapter.GetLogger(typeof(HttpRequestWithContentException));

        private readonly string content;
        private readonly HttpStatusCode statusCode;
        private readonly string reason;

        public string ContentAsString { get { using (TpLogger.TraceScopeMethod(3)) {try{{ return content; }}catch(System.Exception _l){TpLogger.TraceCaughtException(_l);throw;} } } }
        public HttpStatusCode StatusCode { get { using (TpLogger.TraceScopeMethod(3)) {try{{ return statusCode; }}catch(System.Exception _l){TpLogger.TraceCaughtException(_l);throw;} } } }
        public string ReasonPhrase { get { using (TpLogger.TraceScopeMethod(3)) {try{{ return reason; }}catch(System.Exception _l){TpLogger.TraceCaughtException(_l);throw;} } } }
        /// <summary>
        /// The as cast gives null instead of throwing when InnerException is missing or not an
        /// HttpRequestException.
        /// </summary>
        public HttpRequestException InnerHttpException { get { using (TpLogger.TraceScopeMethod(3)) {try{{ return InnerException as HttpRequestException; }}catch(System.Exception _l){TpLogger.TraceCaughtException(_l);throw;} } } }

        /// <summary>
        /// The message is always the same fixed text, so the request details can only be read from
        /// the three fields.
        /// </summary>
        public HttpRequestWithContentException(HttpStatusCode statusCode, string reasonPhrase, string content, HttpRequestException inner) : base("An exception occurred sending an HTTP request.", inner)
        {
            using (TpLogger.TraceScopeMethod()){try{{ this.statusCode = statusCode; this.reason = reasonPhrase; this.content = content; }}catch(System.Exception _l){TpLogger.TraceCaughtException(_l);throw;} }
        }

        /// <summary>
        /// Deserialization constructor for the [Serializable] type; it hands info and context to
        /// Exception's constructor.
        /// </summary>
        protected HttpRequestWithContentException(SerializationInfo info, StreamingContext context) : base(info, context) { using (TpLogger.TraceScopeMethod(3, info, context)) {try{{ }}catch(System.Exception _l){TpLogger.TraceCaughtException(_l);throw;} } }
    }
}
