/*
 * Holds nine string values as a plain mutable object; each public property reads and writes only
 * its own private backing field, with no validation, conversion or side effects, so any value
 * assigned, null included, is returned unchanged.
 */
using Serilog;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Forms.Integration.JournalPosting
{
    public class PPCSAPJournalPushingServiceResponse
    {
        /// <summary>
        /// Sets no fields, so every property reads null until its setter runs.
        /// </summary>
        public PPCSAPJournalPushingServiceResponse()
        {
        }

        #region Response Properties
        private string msgidValue;
        public string msgid
        {
            get { return this.msgidValue; }
            set { this.msgidValue = value; }
        }

        private string msgtyValue;
        public string msgty
        {
            get { return this.msgtyValue; }
            set { this.msgtyValue = value; }
        }

        private string msgnoValue;
        public string msgno
        {
            get { return this.msgnoValue; }
            set { this.msgnoValue = value; }
        }

        private string msgv1Value;
        /// <summary>
        /// msgv1 through msgv4 are separate slots, and setting one leaves the others untouched.
        /// </summary>
        public string msgv1
        {
            get { return this.msgv1Value; }
            set { this.msgv1Value = value; }
        }

        private string msgv2Value;
        public string msgv2
        {
            get { return this.msgv2Value; }
            set { this.msgv2Value = value; }
        }

        private string msgv3Value;
        public string msgv3
        {
            get { return this.msgv3Value; }
            set { this.msgv3Value = value; }
        }

        private string msgv4Value;
        public string msgv4
        {
            get { return this.msgv4Value; }
            set { this.msgv4Value = value; }
        }

        private string messageValue;
        public string message
        {
            get { return this.messageValue; }
            set { this.messageValue = value; }
        }

        /// <summary>
        /// recno is stored as a string like the rest, so a caller needing a number must parse it.
        /// </summary>
        private string recnoValue;
        public string recno
        {
            get { return this.recnoValue; }
            set { this.recnoValue = value; }
        }
        #endregion
    }
}
