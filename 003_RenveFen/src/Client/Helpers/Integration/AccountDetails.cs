using System;
using System.Diagnostics.CodeAnalysis;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Helpers.Integration
{
    /// <summary>
    /// When Accounts are fetched and discussed amongst the Integration Systems process code logic,
    /// this is how RenveFen represents them
    /// </summary>
    [SuppressMessage(
        "StyleCop.CSharp.OrderingRules",
        "SA1202:Elements must be ordered by access",
        Justification = "Keep grouping of relevant responses together"
    )]
    public class AccountDetails : IComparable
    {
        /// <summary>
        /// Shared by all instances; every property read opens a trace scope, so reads inside loops
        /// or sorts add trace entries.
        /// </summary>
        private static LoggerAdapter _log = LogManagerAdapter.GetLogger(typeof(AccountDetails));

        private readonly string _accountName;
        private readonly string _accountNumber;
        private readonly long _glrItemId;
        private readonly string _additionalJsonData;

        /// <summary>Initializes a new instance of the <see cref="AccountDetails" /> class.</summary>
        /// <param name="glrItemId">The GLR item id.</param>
        /// <param name="accountName">Name of the account. (Entity/MatCode/etc.)</param>
        /// <param name="accountNumber">Numerical Account Code (Works with account name)</param>
        /// <param name="additionalJsonData">Additional JSON data supplied by the integration system.</param>
        public AccountDetails(long glrItemId, string accountName, string accountNumber, string additionalJsonData)
        {
            _glrItemId = glrItemId;
            _accountName = accountName;
            _accountNumber = accountNumber;
            _additionalJsonData = additionalJsonData;
        }

        /// <summary>Gets the name of the account.</summary>
        /// <value>The name of the account.</value>
        public string AccountName
        {
            get
            {
                // The trace scope is disposed when the getter returns, so the trace covers only
                // this read.
                using (_log.TraceScope())
                {
                    return _accountName;
                }
            }
        }

        /// <summary>Gets the account number.</summary>
        /// <value>The account number.</value>
        public string AccountNumber
        {
            get
            {
                using (_log.TraceScope())
                {
                    return _accountNumber;
                }
            }
        }

        /// <summary>Gets the GLR item id.</summary>
        /// <value>The GLR item id.</value>
        public long GLRItemId
        {
            get
            {
                using (_log.TraceScope())
                {
                    return _glrItemId;
                }
            }
        }

        /// <summary>Gets any additional JSON data for the integration system itself.</summary>
        /// <value>The additional json data.</value>
        public string AdditionalJsonData
        {
            get
            {
                using (_log.TraceScope())
                {
                    return _additionalJsonData;
                }
            }
        }

        /// <inheritdoc />
        public int CompareTo(object obj)
        {
            using (_log.TraceScope())
            {
                // A null argument sorts before every account, as IComparable requires; returning 1
                // keeps that order.
                if (obj == null)
                    return 1;

                // Ordering compares the ToString text, so accounts sort by number first and then
                // by name, using the current culture's string comparison. Numbers compare as text,
                // so "10 - X" sorts before "9 - X". Any object whose ToString matches compares as
                // equal, even if it is not an AccountDetails.
                return ToString().CompareTo(obj.ToString());
            }
        }

        /// <inheritdoc />
        public override string ToString()
        {
            using (_log.TraceScope())
            {
                // A null number or name becomes empty text here, so such an account still formats
                // and sorts, e.g. " - Entity".
                return AccountNumber + " - " + AccountName;
            }
        }
    }
}
