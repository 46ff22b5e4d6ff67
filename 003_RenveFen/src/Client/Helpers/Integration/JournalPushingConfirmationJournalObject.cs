/*
 * Bundles a DoubleLegJournalObject with string view data and an untyped data object. These are the
 * same three inputs that JounalPushingResultJournalObject holds, but without a result or a success
 * flag. The fields are set once in the constructor and read through traced getters that log and
 * rethrow any exception.
 */
using System.Collections.Generic;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Helpers.Integration {

    public class JournalPushingConfirmationJournalObject
    {
        private static LoggerAdapter TpLogger = LogManagerAdapter.GetLogger(typeof(JournalPushingConfirmationJournalObject));

        private readonly DoubleLegJournalObject journalObject;
        private readonly IReadOnlyDictionary<string, string> additionalViewData;
        private readonly object data;

        /// <summary>
        /// No argument is checked, so a null journal, view data or data object is stored and later
        /// returned unchanged.
        /// </summary>
        public JournalPushingConfirmationJournalObject(DoubleLegJournalObject journalObject, IReadOnlyDictionary<string, string> additionalViewData, object data)
        {
            this.journalObject = journalObject; this.additionalViewData = additionalViewData; this.data = data;
        }

        public DoubleLegJournalObject JournalObject { get { using (TpLogger.TraceScopeMethod(3)) {try{{ return journalObject; }}catch(System.Exception _l){TpLogger.TraceCaughtException(_l);throw;} } } }
        public IReadOnlyDictionary<string, string> AdditionalViewData { get { using (TpLogger.TraceScopeMethod(3)) {try{{ return additionalViewData; }}catch(System.Exception _l){TpLogger.TraceCaughtException(_l);throw;} } } }
        public object Data { get { using (TpLogger.TraceScopeMethod(3)) {try{{ return data; }}catch(System.Exception _l){TpLogger.TraceCaughtException(_l);throw;} } } }
    }
}
