/*
 * Describes one transaction record: its type and subtype, job group, input and output tax periods,
 * the user who started it, its status, retry and scheduling times and reporting currencies.
 * Virtual navigation properties tie it to its single approval record and to tax period entities.
 */
namespace RenveFen
{
    using System;
    using RenveFen.Data;

    public partial class Transaction
    {
        public long TransactionID { get; set; }
        public string TransactionType { get; set; }
        public string TransactionSubType { get; set; }
        public string JobGroup { get; set; }
        public int InputPeriodID { get; set; }
        public int OutputPeriodID { get; set; }
        public System.DateTime TransactionDateTime { get; set; }
        public string UserID { get; set; }
        public string UserGroup { get; set; }
        public string UserStatus { get; set; }
        public string TransactionStatus { get; set; }
        public string EncryptionKey { get; set; }
        public string Remarks { get; set; }
        /// <summary>
        /// Nullable, so a transaction that has never been retried can carry null here and in
        /// LastRetry rather than a zero or default value.
        /// </summary>
        public Nullable<int> RetryCount { get; set; }
        public Nullable<System.DateTime> LastRetry { get; set; }
        public Nullable<System.DateTime> ScheduleTime { get; set; }
        public string ReportingCurrencyFrom { get; set; }
        public string ReportingCurrencyTo { get; set; }
        public System.DateTime LastUpdated { get; set; }
        public Nullable<System.Guid> Guid { get; set; }

        /// <summary>
        /// Navigation to the approval record, which carries the matching TransactionID and a
        /// Transaction navigation back to this entity.
        /// </summary>
        public virtual CalculationApproval CalculationApproval { get; set; }
        public virtual TaxPeriod TaxPeriod { get; set; }
        public virtual TaxPeriod TaxPeriod1 { get; set; }
    }
}
