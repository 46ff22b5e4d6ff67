/*
 * Lets an awaited API call recover from failures: when the call throws an ApiException that wraps
 * an inner exception, the first supplied handler that accepts that inner exception produces the
 * returned result. Otherwise the original exception is rethrown with its stack trace intact. The
 * class also carries a typed Result next to the base status, response and headers.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Utilities.Api
{
    public class ApiException<TResult> : ApiException
    {
        public TResult Result { get; private set; }

        public ApiException(string message, int statusCode, string response, System.Collections.Generic.IReadOnlyDictionary<string, System.Collections.Generic.IEnumerable<string>> headers, TResult result, Exception innerException)
            : base(message, statusCode, response, headers, innerException)
        {
            Result = result;
        }

        public static async Task<TResult> TryWithExceptionHandlers<TException>(Func<Task<TResult>> apiCall, params IApiExceptionHandler<TException, TResult>[] exceptionHandlers) where TException : Exception
        {
            try
            {
                return await apiCall();
            }
            catch (ApiException exception)
            {
                // Handlers only ever see the wrapped inner exception, so an ApiException with no
                // inner exception is rethrown unchanged.
                var handleableException = exception.InnerException;
                if (handleableException == null)
                    throw;

                // Handlers are tried in array order and the first match wins; the non-generic
                // interface lets CanHandle take a plain Exception.
                var handler = exceptionHandlers.FirstOrDefault(x => ((IApiExceptionHandler)x).CanHandle(handleableException));
                if (handler != null)
                {
                    return handler.Handle(handleableException as TException);
                }
                else
                {
                    throw;
                }
            }
        }
    }
}
