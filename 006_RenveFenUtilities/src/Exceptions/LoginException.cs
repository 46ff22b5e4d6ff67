/*
 * Signals a login failure as a ServerException. Each constructor forwards its arguments to the
 * matching ServerException constructor and then opens an empty MethodLogger scope on the class's
 * static logger, passing the same arguments.
 */
using System;
using System.Runtime.Serialization;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Utilities.Exceptions
{
    [Serializable]
    public class LoginException : ServerException
    {
        #region [ Static Fields ]

        private static LoggerAdapter _logger = LogManagerAdapter.GetLogger(typeof(LoginException));

        #endregion

        #region [ Constructor(s) ]

        /// <summary>
        /// Unlike LockOverrideException, the parameterless form supplies no text, so the message is
        /// whatever ServerException's parameterless constructor leaves.
        /// </summary>
        public LoginException() : base()
        {
            using (new MethodLogger(_logger))
            {

            }
        }

        public LoginException(string message) : base(message)
        {
            using (new MethodLogger(_logger, message))
            {
                
            }
        }

        public LoginException(Exception baseException) : base(baseException)
        {
            using (new MethodLogger(_logger, baseException))
            {
                
            }
        }

        public LoginException(string message, Exception baseException) : base(message, baseException)
        {
            using (new MethodLogger(_logger, message, baseException))
            {
               
            }
        }

        #endregion

        #region [ Serializable Constructor ]

        /// <summary>
        /// No fields are added, so the base serialization state fully restores the exception.
        /// </summary>
        public LoginException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            using (new MethodLogger(_logger, info, context))
            {

            }
        }

        #endregion
    }
}
