using System;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Logic.Exceptions
{
    public class DuplicateValuesException : Exception
    {
        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(DuplicateValuesException));

        public DuplicateValuesException(string message)
            // Pass message to base class so when 'throw' is invoked
            // it can be caught as exception type 'Exception'
            // and message will not be empty for logging purposes
            : base(message)
        {
        }
    }

    public class NoLinkedAccountException : Exception
    {
        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(NoLinkedAccountException));

        /// <summary>
        /// The message is fixed, so every instance reports the same text whatever the caller
        /// passes.
        /// </summary>
        public override string Message => "No linked account found";

        public NoLinkedAccountException()
        {
        }
    }

    /// <summary>
    /// Only the parameterless base constructor is available, so the default Exception message is
    /// used.
    /// </summary>
    public class UserAlreadyLinkedException : Exception
    {
        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(UserAlreadyLinkedException));

        public UserAlreadyLinkedException(RenveFen.Data.Enumerations.AuthenticationProviders authenticationProvider)
        {
        }
    }
}
