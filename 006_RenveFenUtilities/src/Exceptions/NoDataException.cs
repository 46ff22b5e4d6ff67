/*
 * Defines a serializable ServerException for calculations without data; constructors forward to
 * matching base constructors.
 */
using System;
using System.Runtime.Serialization;

namespace RenveFen.Utilities.Exceptions
{
    [Serializable]
    public class NoDataException : ServerException
    {
        public NoDataException() : base("There is no data available to display the calculation") { }

        public NoDataException(string message) : base(message) { }

        /// <summary>
        /// Pairs the inner exception with the parameterless constructor's default message instead
        /// of passing it alone to the base.
        /// </summary>
        public NoDataException(Exception baseException) : base("There is no data available to display the calculation", baseException) { }

        public NoDataException(string message, Exception baseException) : base(message, baseException) { }

        public NoDataException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
