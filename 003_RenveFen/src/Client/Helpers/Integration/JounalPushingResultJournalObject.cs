/*
 * Holds an immutable record of one attempt to push a DoubleLegJournalObject. The record keeps the
 * journal, a result string, a success flag, extra string key/value view data and an untyped data
 * object. The constructor only stores its arguments, with no null checks and no tracing. Each
 * getter returns the stored value inside a TpLogger trace scope and logs, then rethrows, anything
 * thrown there.
 */
using System.Collections.Generic;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Helpers.Integration {

    public class JounalPushingResultJournalObject
    {
        static LoggerAdapter TpLogger = LogManagerAdapter.GetLogger(typeof(JounalPushingResultJournalObject));

        private readonly DoubleLegJournalObject journalObject;
        private readonly string result;
        private readonly bool isSuccessful;
        /// <summary>
        /// Stores the reference the caller passed in, so the read-only dictionary is not copied.
        /// </summary>
        private readonly IReadOnlyDictionary<string, string> additionalViewData;
        private readonly object data;

        /// <summary>
        /// The parameters come in a different order from the fields: result and isSuccessful come
        /// last, after data.
        /// </summary>
        public JounalPushingResultJournalObject(DoubleLegJournalObject journalObject, IReadOnlyDictionary<string, string> additionalViewData, object data, string result, bool isSuccessful)
        {
            this.journalObject = journalObject;
            this.additionalViewData = additionalViewData;
            this.data = data;
            this.result = result;
            this.isSuccessful = isSuccessful;
        }

        public DoubleLegJournalObject JournalObject { get { using (TpLogger.TraceScopeMethod(3)) {try{{ return journalObject; }}catch(System.Exception _l){TpLogger.TraceCaughtException(_l);throw;} } } }
        public string Result { get { using (TpLogger.TraceScopeMethod(3)) {try{{ return result; }}catch(System.Exception _l){TpLogger.TraceCaughtException(_l);throw;} } } } 
        public bool IsSuccessful { get { using (TpLogger.TraceScopeMethod(3)) {try{{ return isSuccessful; }}catch(System.Exception _l){TpLogger.TraceCaughtException(_l);throw;} } } }
        public IReadOnlyDictionary<string, string> AdditionalViewData { get { using (TpLogger.TraceScopeMethod(3)) {try{{ return additionalViewData; }}catch(System.Exception _l){TpLogger.TraceCaughtException(_l);throw;} } } }
        public object Data { get { using (TpLogger.TraceScopeMethod(3)) {try{{ return data; }}catch(System.Exception _l){TpLogger.TraceCaughtException(_l);throw;} } } }
    }
}
