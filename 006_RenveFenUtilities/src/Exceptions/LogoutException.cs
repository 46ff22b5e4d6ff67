/*
 * Defines a serializable ServerException for a logged-out session, with each constructor passing
 * its arguments straight to the matching base constructor.
 */
using System;
using System.Runtime.Serialization;

namespace RenveFen.Utilities.Exceptions
{
    [Serializable]
    public class LogoutException : ServerException
    {
        public LogoutException() : base("You have been logged out of the system. Please try to log in again.")
        {
        }

        public LogoutException(string message) : base(message)
        {
        }

        /// <summary>
        /// Rebuilds an instance from serialized data by deferring to the base class.
        /// </summary>
        public LogoutException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        public LogoutException(Exception baseException) : base(baseException) { }

        public LogoutException(string message, Exception baseException) : base(message, baseException) { }
    }
}
