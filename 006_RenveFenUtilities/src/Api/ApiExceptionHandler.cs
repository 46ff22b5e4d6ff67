/*
 * Wraps delegates as exception handlers that the generic and the non-generic handler interfaces
 * can both call. The two-type class pairs a function that turns an exception into a result with a
 * predicate that decides which exceptions it accepts. The one-type class adapts a plain action to
 * that shape, with an object result.
 */
using System;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Utilities.Api
{
    public class ApiExceptionHandler<TException> : ApiExceptionHandler<TException, object> where TException : Exception
    {
        public ApiExceptionHandler(Action<TException> exceptionHandler)
            : base(exception =>
            {
                exceptionHandler(exception);
                // The action yields nothing, so the handler's result is always null.
                return null;
            })
        {
        }
    }

    public class ApiExceptionHandler<TException, TResult> : IApiExceptionHandler<TException, TResult>, IApiExceptionHandler where TException : Exception
    {
        private readonly Func<TException, TResult> _exceptionHandler;
        private readonly Func<Exception, bool> _canHandlePredicate;

        public ApiExceptionHandler(Func<TException, TResult> exceptionHandler, Func<Exception, bool> canHandlePredicate = null)
        {
            _exceptionHandler = exceptionHandler;
            // Without a predicate, only an exact type match is accepted, so with TException =
            // IOException a FileNotFoundException is declined.
            _canHandlePredicate = canHandlePredicate ?? (exception => exception.GetType() == typeof(TException));
        }

        public TResult Handle(TException exception)
        {
            return _exceptionHandler(exception);
        }

        bool IApiExceptionHandler<TException, TResult>.CanHandle(TException exception)
        {
            return CanHandle(exception);
        }

        object IApiExceptionHandler.Handle(Exception exception)
        {
            // An exception that is not a TException makes this cast throw InvalidCastException.
            return Handle((TException)exception);
        }

        public bool CanHandle(Exception exception)
        {
            return _canHandlePredicate(exception);
        }
    }
}
