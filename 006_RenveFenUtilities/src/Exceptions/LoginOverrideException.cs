using System;
using System.Runtime.Serialization;

namespace RenveFen.Utilities.Exceptions
{
    /// <summary>
    /// Class LoginOverrideException.
    /// Implements the <see cref="RenveFen.Utilities.Exceptions.ServerException" />
    /// </summary>
    /// <seealso cref="RenveFen.Utilities.Exceptions.ServerException" />
    [Serializable]
    public class LoginOverrideException : ServerException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LoginOverrideException"/> class.
        /// </summary>
        public LoginOverrideException() : base("Your session was logged out by another user but now you have been logged in again.")
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LoginOverrideException"/> class.
        /// </summary>
        /// <param name="info">The information.</param>
        /// <param name="context">The context.</param>
        public LoginOverrideException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="LoginOverrideException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public LoginOverrideException(string message) : base(message) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="LoginOverrideException"/> class.
        /// </summary>
        /// <param name="baseException">The base exception.</param>
        public LoginOverrideException(Exception baseException) : base(baseException) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="LoginOverrideException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="baseException">The base exception.</param>
        public LoginOverrideException(string message, Exception baseException) : base(message, baseException) { }
    }
}
