using System;

namespace RenveFen.Logic.Exceptions
{
    /// <summary>
    /// Thrown when a user asks for something their login does not allow, e.g. a traditional
    /// (user name and password) login for a user who may only use an external provider.
    /// </summary>
    public class NotAuthorizedException : Exception
    {
        public NotAuthorizedException(string message)
            : base(message)
        {
        }
    }
}
