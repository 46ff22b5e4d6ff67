/*
 * Signals a lock override as a ServerException. Each constructor hands its arguments to the
 * matching ServerException constructor, then opens a MethodLogger scope on the class's static
 * logger with the same arguments; the scopes have no body. The parameterless form supplies a fixed
 * message for the user.
 */
using System;
using System.Runtime.Serialization;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Utilities.Exceptions
{
    [Serializable]
    public class LockOverrideException : ServerException
    {
        #region [ Static Fields ]

        private static LoggerAdapter _logger = LogManagerAdapter.GetLogger(typeof(LockOverrideException));

        #endregion

        #region [ Constructor(s) ]

        /// <summary>
        /// The embedded \n splits this default text over two lines.
        /// </summary>
        public LockOverrideException() : base("Another user has changed data for the company that you have been working on.\nAll data has been re-loaded.")
        {
            using (new MethodLogger(_logger))
            {

            }
        }

        public LockOverrideException(string message) : base(message)
        {
            using (new MethodLogger(_logger, message))
            {

            }
        }

        public LockOverrideException(Exception baseException) : base(baseException)
        {
            using (new MethodLogger(_logger, baseException))
            {

            }
        }

        public LockOverrideException(string message, Exception baseException) : base(message, baseException)
        {
            using (new MethodLogger(_logger, message, baseException))
            {

            }
        }

        #endregion

        #region [ Serializable Constructor ]

        /// <summary>
        /// This constructor is public and adds no fields, so deserialization restores only the base
        /// exception's state.
        /// </summary>
        public LockOverrideException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            using (new MethodLogger(_logger, info, context))
            {

            }
        }

        #endregion
    }
}
