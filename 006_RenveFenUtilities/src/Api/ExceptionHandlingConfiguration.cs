/*
 * Runs an API call and lets registered handlers turn an ApiException's inner exception into a
 * result. Handlers are added fluently through Handle before DoIt runs the call. If no handler
 * accepts the inner exception, or there is none, the original ApiException is rethrown with its
 * stack trace kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Utilities.Api
{
    public class ExceptionHandlingConfiguration<TResult>
    {
        private static LoggerAdapter _logger = LogManagerAdapter.GetLogger(typeof(ExceptionHandlingConfiguration<TResult>));
        private readonly Func<TResult> _apiCall;
        /// <summary>
        /// Adding the same handler instance twice keeps one entry; enumeration order of the set
        /// decides which matching handler wins.
        /// </summary>
        private readonly HashSet<IApiExceptionHandler> _handlers;

        public ExceptionHandlingConfiguration(Func<TResult> apiCall)
        {
            _handlers = new HashSet<IApiExceptionHandler>();
            _apiCall = apiCall;
        }

        public ExceptionHandlingConfiguration<TResult> Handle<TException>(IApiExceptionHandler<TException, TResult> handler)
            where TException : Exception
        {
            if (handler == null) { throw new ArgumentNullException(nameof(handler)); }

            _handlers.Add(handler);

            return this;
        }

        public TResult DoIt()
        {
            try
            {
                return _apiCall();
            }
            catch (ApiException apiException)
            {
                // Captured before handler lookup so a rethrow keeps the original stack trace.
                var capture = ExceptionDispatchInfo.Capture(apiException);

                var handleableException = apiException.InnerException;
                if (handleableException == null)
                {
                    capture.Throw();
                }

                var handler = _handlers.FirstOrDefault(
                    x => x.CanHandle(handleableException));
                if (handler != null)
                {
                    return (TResult)handler.Handle(handleableException);
                }

                capture.Throw();
                // Never reached because Throw always throws, but the method still needs a return
                // on this path.
                return default(TResult);
            }
        }
    }
}
