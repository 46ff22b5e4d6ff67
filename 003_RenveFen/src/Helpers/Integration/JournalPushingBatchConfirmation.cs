/*
 * Bundles a list of journal objects, a string-to-string map of extra view data and an optional
 * payload object into one holder whose only changeable part is the Push flag, which both
 * constructors set to true.
 */
using System.Collections.Generic;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Helpers.Integration
{
    public class JournalPushingBatchConfirmation
    {
        private readonly IReadOnlyList<JournalPushingConfirmationJournalObject> _journals;
        private readonly IReadOnlyDictionary<string, string> _additionalViewData;
        private readonly object _data;
        /// <summary>
        /// Backing field for Push; it is the only field that can change after construction, through
        /// the public setter, so callers may turn pushing off after creating the batch.
        /// </summary>
        private bool _push;

        /// <summary>
        /// Will set Pushing to true
        /// </summary>
        public JournalPushingBatchConfirmation(IReadOnlyList<JournalPushingConfirmationJournalObject> journals, IReadOnlyDictionary<string, string> additionalViewData)
            : this(journals, additionalViewData, null)
        {
        }


        public JournalPushingBatchConfirmation(IReadOnlyList<JournalPushingConfirmationJournalObject> journals, IReadOnlyDictionary<string, string> additionalViewData, object data)
        {
            // The list and dictionary references are stored as passed, with no null check, so a
            // null argument shows up later as a null property.
            this._journals = journals;
            this._additionalViewData = additionalViewData;
            this._data = data;

            Push = true;
        }

        public IReadOnlyList<JournalPushingConfirmationJournalObject> Journals
        {
            get
            {
                return _journals;
            }
        }

        public IReadOnlyDictionary<string, string> AdditionalViewData
        {
            get
            {
                return _additionalViewData;
            }
        }

        public object Data
        {
            get
            {
                return _data;
            }
        }

        public bool Push
        {
            get
            {
                return _push;
            }
            set
            {
                _push = value;
            }
        }
    }
}
