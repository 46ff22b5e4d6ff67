
/*
 * Immutable models for pushing journals in batches: a journal to send, the batch result that comes
 * back, and a batch confirmation carrying view data. Every property except Push is set only
 * through a constructor, and no argument is checked for null or range.
 */
using System.Collections.Generic;


namespace RenveFen.Client.Helpers.Integration
{
    #region Models

    /// <summary>
    /// One journal entry: a single amount posted to a credit account and a debit account, with a
    /// separate JSON string for each side.
    /// </summary>
    public class Journal
    {
        public Journal(decimal amount, AccountDetails creditAccountDetails, AccountDetails debitAccountDetails, string additionalJsonDataCredit, string additionalJsonDataDebit)
        {
            Amount = amount;
            CreditAccountDetails = creditAccountDetails;
            DebitAccountDetails = debitAccountDetails;
            AdditionalJsonDataCredit = additionalJsonDataCredit;
            AdditionalJsonDataDebit = additionalJsonDataDebit;
        }

        public decimal Amount { get; }

        public AccountDetails CreditAccountDetails { get; }

        public AccountDetails DebitAccountDetails { get; }

        public string AdditionalJsonDataCredit { get; }

        public string AdditionalJsonDataDebit { get; }
    }

    /// <summary>
    /// The outcome of a pushed batch: per-journal results plus one overall result text, success
    /// flag and extra data.
    /// </summary>
    public class JournalPushingBatchResult
    {
        public JournalPushingBatchResult(IReadOnlyList<JounalPushingResultJournalObject> journals, string result, bool isSuccessful, string additionalData)
        {
            Journals = journals;
            Result = result;
            IsSuccessful = isSuccessful;
            AdditionalData = additionalData;
        }

        public IReadOnlyList<JounalPushingResultJournalObject> Journals { get; }

        public string Result { get; }

        public bool IsSuccessful { get; }

        public string AdditionalData { get; }
    }

    public class JournalPushingBatchConfirmation
    {
        /// <summary>
        /// Chains to the three-argument constructor, so Data is null.
        /// </summary>
        public JournalPushingBatchConfirmation(IReadOnlyList<JournalPushingConfirmationJournalObject> journals, IReadOnlyDictionary<string, string> additionalViewData) : this(journals, additionalViewData, null)
        {
        }

        public JournalPushingBatchConfirmation(IReadOnlyList<JournalPushingConfirmationJournalObject> journals, IReadOnlyDictionary<string, string> additionalViewData, object data)
        {
            Journals = journals;
            AdditionalViewData = additionalViewData;
            Data = data;
            // Push starts true on every instance and is the only settable property, so callers can
            // clear it after construction.
            Push = true;
        }

        public IReadOnlyList<JournalPushingConfirmationJournalObject> Journals { get; }

        public IReadOnlyDictionary<string, string> AdditionalViewData { get; }

        public object Data { get; }

        public bool Push { get; set; }
    }

    #endregion
}
