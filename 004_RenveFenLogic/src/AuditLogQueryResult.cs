namespace RenveFen.Logic
{
    #region NameSpaces


    using System;

    #endregion

    /// <summary>
    /// Represents a result from a query.
    /// </summary>
    public class AuditLogQueryResult
    {
        #region Properties

        /// <summary>
        /// Gets or sets an Audit identifier.
        /// </summary>
        public Guid AuditId { get; private set; }

        /// <summary>
        /// Gets or sets a transaction identifier.
        /// </summary>
        public string TransactionId { get; private set; }

        /// <summary>
        /// Gets or sets the type of audited entity.
        /// </summary>
        public string EntityType { get; private set; }

        /// <summary>
        /// Gets or sets audit data.
        /// </summary>
        public string AuditData { get; private set; }

        /// <summary>
        /// Gets or sets the creation date.
        /// </summary>
        public DateTime AuditDate { get; private set; }

        /// <summary>
        /// Gets or sets the raw user data.
        /// </summary>
        public string UserData { get; private set; }

        /// <summary>
        /// Gets or sets the table PK.
        /// </summary>
        public string TablePK { get; private set; }

        /// <summary>
        /// Gets or sets the resolved user data.
        /// </summary>
        public string ResolvedUserData { get; private set; }

        /// <summary>
        /// Gets or sets the description of the audit log entry.
        /// </summary>
        public string Description { get; private set; }
        #endregion
    }
}
