/*
 * Holds one leg of a journal entry: an amount, the account's name and number, and whether the leg
 * is a debit. All values are fixed at construction and read back through getters that run in a
 * trace scope.
 */
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Helpers.Integration {

    public class JournalLeg
    {
        private static LoggerAdapter TpLogger = LogManagerAdapter.GetLogger(typeof(JournalLeg));

        /// <summary>
        /// Stored as given, with no sign or range check, so a zero or negative amount is kept
        /// unchanged.
        /// </summary>
        private readonly decimal amount;
        private readonly string accountName;
        /// <summary>
        /// One flag gives the side of the leg; false is the only other value, and there is no
        /// separate credit field.
        /// </summary>
        private readonly bool debit;
        private readonly string accountNumber;

        public JournalLeg(decimal amount, string accountName, bool debit, string accountNumber)
        {
            this.amount = amount; this.accountName = accountName; this.debit = debit;  this.accountNumber = accountNumber;
        }

        public decimal Amount               { get { using (TpLogger.TraceScopeMethod(3)) {try{{ return amount;        }}catch(System.Exception _l){TpLogger.TraceCaughtException(_l);throw;} } } }
        public string AccountName           { get { using (TpLogger.TraceScopeMethod(3)) {try{{ return accountName;   }}catch(System.Exception _l){TpLogger.TraceCaughtException(_l);throw;} } } }
        public bool Debit                   { get { using (TpLogger.TraceScopeMethod(3)) {try{{ return debit;         }}catch(System.Exception _l){TpLogger.TraceCaughtException(_l);throw;} } } }
        public string AccountNumber         { get { using (TpLogger.TraceScopeMethod(3)) {try{{ return accountNumber; }}catch(System.Exception _l){TpLogger.TraceCaughtException(_l);throw;} } } }
    }
}
