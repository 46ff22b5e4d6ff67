using System.Collections.Generic;

namespace RenveFen.Data.DTO
{
    /// <summary>
    /// Every property has a private setter and no constructor or method here assigns one, so
    /// instances are read-only to callers and must be populated inside this class or by
    /// reflection-based deserialization.
    /// </summary>
    public class AuditData
    {
        /// <summary>
        /// The schema that owns the affected table.
        /// </summary>
        public string Schema { get; private set; }
        /// <summary>
        /// The name of the affected table
        /// </summary>
        public string Table { get; private set; }
        /// <summary>
        /// The affected action (type change)
        /// </summary>
        public string Action { get; private set; }
        /// <summary>
        /// The primary key of the affected row
        /// </summary>
        public IReadOnlyDictionary<string, object> PrimaryKeyValues { get; private set; }
        /// <summary>
        /// The changed audited columns
        /// </summary>
        public IReadOnlyList<AuditDataChange> Changes { get; private set; }
        /// <summary>
        /// All the row's columns values
        /// </summary>
        public IReadOnlyDictionary<string, object> ColumnValues { get; private set; }
        /// <summary>
        /// Whether the audit is valid or not
        /// </summary>
        public bool Valid { get; private set; }
    }
}
