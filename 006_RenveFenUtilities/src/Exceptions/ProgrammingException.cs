using System;

namespace RenveFen.Utilities.Exceptions
{
    /// <summary>
    /// Represents an exception fired when the data handed to a server routine breaks an assumption of the code itself
    /// </summary>
    [Serializable]
    public class ProgrammingException : Exception
    {
        public ProgrammingException(string message) : base(message) { }
    }
}
