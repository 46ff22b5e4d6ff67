/*
 * Defines a validation failure as a kind of ServerException, so code that catches ServerException
 * also catches it; each constructor forwards to the matching base constructor.
 */
using System;
using System.Runtime.Serialization;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Utilities.Exceptions
{
    /// <summary>
    /// Represents an exception fired during a validation of a request
    /// </summary>
    [Serializable]
    public class ValidationException : ServerException
    {
        public ValidationException(string message) : base(message) { }

        public ValidationException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        /// <summary>
        /// Calls ServerException() implicitly, so the message becomes the generic server error
        /// text.
        /// </summary>
        public ValidationException() { }

        public ValidationException(Exception baseException) : base(baseException) { }

        public ValidationException(string message, Exception baseException) : base(message, baseException) { }

        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(ValidationException));
    }
}
