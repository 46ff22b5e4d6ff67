/*
 * Defines a serializable server exception. Constructors given no message fall back to a fixed
 * generic server error text, and the others pass the caller's message and inner exception straight
 * to Exception.
 */
using System;
using System.Runtime.Serialization;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Utilities.Exceptions
{
    /// <summary>
    /// Represents a server exception 
    /// </summary>
    [Serializable]
    public class ServerException : Exception
    {
        public ServerException() : base("An error has occurred on the server") { }

        public ServerException(string message) : base(message) { }

        public ServerException(Exception baseException) : base("An error has occurred on the server", baseException) { }

        public ServerException(string message, Exception baseException) : base(message, baseException) { }

        /// <summary>
        /// Rebuilds the exception from serialized data, as the Serializable attribute expects.
        /// </summary>
        public ServerException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(ServerException));
    }
}
