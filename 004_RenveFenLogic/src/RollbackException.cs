using System;

namespace RenveFen.Logic
{
    /// <summary>
    /// Thrown when a unit of work failed and its transaction was rolled back; carries the failure
    /// (and any rollback failure, as an AggregateException) as the inner exception.
    /// </summary>
    public class RollbackException : Exception
    {
        public RollbackException(Exception innerException, string transactionID)
            : base($"The transaction {transactionID} was rolled back: {innerException?.Message}", innerException)
        {
            TransactionID = transactionID;
        }

        public RollbackException(Exception innerException, string transactionID, int userID)
            : this(innerException, transactionID)
        {
            UserID = userID;
        }

        public string TransactionID { get; }

        /// <summary>The user whose work was rolled back, when known.</summary>
        public int? UserID { get; }
    }
}
