using System;
using System.Runtime.Serialization;

namespace RenveFen.Utilities.Exceptions
{
    /// <summary>
    /// Unlike its siblings, the parameterless constructor supplies no message of its own, so any
    /// text comes from the base class's parameterless constructor. Every other constructor only
    /// forwards to the base; the serialization constructor must stay so the [Serializable] type can
    /// be deserialized. Callers wanting wording specific to the password problem should use the
    /// string constructors.
    /// </summary>
    [Serializable]
    public class PasswordException : ServerException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PasswordException"/> class.
        /// </summary>
        public PasswordException() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="PasswordException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public PasswordException(string message) : base(message) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="PasswordException"/> class.
        /// </summary>
        /// <param name="info">The information.</param>
        /// <param name="context">The context.</param>
        public PasswordException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="PasswordException"/> class.
        /// </summary>
        /// <param name="baseException">The base exception.</param>
        public PasswordException(Exception baseException) : base(baseException) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="PasswordException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="baseException">The base exception.</param>
        public PasswordException(string message, Exception baseException) : base(message, baseException) { }
    }
}
