using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data.DTO
{
    /// <summary>
    /// Immutable audit log entry for a database history record.
    /// Captures before/after state changes for tracking database modifications.
    /// </summary>
    public class AuditLogEntry
    {
        readonly Guid auditEntryId;
        readonly string entityType;
        readonly string rawAuditData;
        readonly string transactionId;
        /// <summary>
        /// This is the one field that is not readonly, because ParseAuditData assigns it through
        /// the private setter after the constructor has set the other fields. It stays null
        /// whenever the raw data is an integer code.
        /// </summary>
        AuditData auditData;
        readonly DateTime eventDate;
        readonly string tablePrimaryKey;
        readonly string userData;
        readonly IReadOnlyDictionary<string, string> resolvedData;
        readonly string description;

        /// <summary>
        /// One logger is shared by all instances.
        /// </summary>
        static LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(AuditLogEntry));

        /// <summary>
        /// Constructs an immutable AuditLogEntry from database history data.
        /// Optionally populates audit data if the rawAuditData is not a numeric constant.
        /// </summary>
        /// <param name="auditEntryId">Unique identifier for this audit entry</param>
        /// <param name="transactionId">Transaction identifier for grouping related changes</param>
        /// <param name="entityType">Entity type of the affected item</param>
        /// <param name="rawAuditData">Raw JSON audit data or descriptive constant</param>
        /// <param name="eventDate">Date the change was logged</param>
        /// <param name="tablePrimaryKey">Primary key of the affected item (if applicable)</param>
        /// <param name="userData">User data associated with the change</param>
        /// <param name="resolvedData">Resolved property names and descriptions for form navigation</param>
        /// <param name="description">Optional custom audit description for displaying instead of default</param>
        public AuditLogEntry(Guid auditEntryId, string transactionId, string entityType, string rawAuditData, DateTime eventDate, string tablePrimaryKey, string userData, Dictionary<string, string> resolvedData, string description)
        {
            // This only receives the parsed number for the integer check, and the value is
            // discarded.
            int parsedNumber = 0;

            this.auditEntryId = auditEntryId;
            this.entityType = entityType;
            this.rawAuditData = rawAuditData;
            this.eventDate = eventDate;
            this.tablePrimaryKey = tablePrimaryKey;
            this.userData = userData;
            // The caller's dictionary is stored by reference, not copied. The read-only interface
            // only stops changes through this class, so later changes by the caller will still
            // show in ResolvedData.
            this.resolvedData = resolvedData;

            // A null transaction id becomes an empty string, so TransactionId is never null and
            // can be grouped or compared without a null check.
            this.transactionId = transactionId ?? string.Empty;

            this.description = description;

            // Early exit if rawAuditData is just a number (constant)
            if (int.TryParse(rawAuditData, out parsedNumber))
                return;

            // Parsing runs only when rawAuditData is not a plain integer such as "42". For integer
            // codes the entry keeps AuditData null, so callers must check for null before using
            // it.
            ParseAuditData();
        }

        /// <summary>
        /// Gets the unique identifier for this audit entry.
        /// </summary>
        public Guid AuditEntryId { get { return auditEntryId; } }

        /// <summary>
        /// Gets the entity type of the affected item.
        /// </summary>
        public string EntityType { get { return entityType; } }

        /// <summary>
        /// Gets the raw audit data as a JSON string or constant.
        /// </summary>
        public string RawAuditData { get { return rawAuditData; } }

        /// <summary>
        /// Gets the transaction identifier for grouping related changes (never null).
        /// Empty string if no transaction was specified.
        /// </summary>
        public string TransactionId { get { return transactionId; } }

        /// <summary>
        /// Gets the deserialized audit data object.
        /// </summary>
        [JsonIgnore]
        public AuditData AuditData { get { return auditData; } private set { auditData = value; } }

        /// <summary>
        /// Gets the date the change was logged.
        /// </summary>
        public DateTime EventDate { get { return eventDate; } }

        /// <summary>
        /// Gets the primary key of the affected item (if applicable).
        /// </summary>
        public string TablePrimaryKey { get { return tablePrimaryKey; } }

        /// <summary>
        /// Gets the user data associated with the change.
        /// </summary>
        public string UserData { get { return userData; } }

        /// <summary>
        /// Gets the resolved property names and descriptions for form navigation.
        /// </summary>
        public IReadOnlyDictionary<string, string> ResolvedData { get { return resolvedData; } }

        /// <summary>
        /// Gets the optional custom audit description for displaying instead of default.
        /// </summary>
        public string Description { get { return description; } }

        /// <summary>
        /// Deserializes the rawAuditData JSON into an AuditData object.
        /// </summary>
        void ParseAuditData()
        {
            // Any exception from deserialization, such as malformed JSON, is not caught here and
            // escapes the constructor, so no entry is created. The custom contract resolver
            // decides how the JSON maps onto AuditData.
            this.AuditData = JsonConvert.DeserializeObject<AuditData>(RawAuditData, 
                new JsonSerializerSettings() { ContractResolver = new AuditDataContractResolver() });
        }
    }
}
