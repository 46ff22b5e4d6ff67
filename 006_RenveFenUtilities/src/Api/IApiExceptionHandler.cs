using System;

namespace RenveFen.Utilities.Api
{
    /// <summary>
    /// Turns the cause of a failed API call into a result, when it accepts that cause.
    /// </summary>
    public interface IApiExceptionHandler
    {
        bool CanHandle(Exception exception);

        object Handle(Exception exception);
    }

    /// <summary>
    /// Typed handler for causes of type TException, giving a TResult.
    /// </summary>
    public interface IApiExceptionHandler<TException, TResult> : IApiExceptionHandler where TException : Exception
    {
        bool CanHandle(TException exception);

        TResult Handle(TException exception);
    }
}
