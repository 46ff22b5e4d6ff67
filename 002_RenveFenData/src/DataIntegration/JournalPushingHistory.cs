/*
 * Holds one record of a journal push: when and by whom it ran, the data and settings sent, the
 * response and whether it succeeded. Each property reads or writes its own backing field with no
 * validation, so callers can fill it in any order. ToString condenses date, user and outcome into
 * one line.
 */
using System;
using RenveFen.Data;
using RenveFen.Tracer.Serilog.Attributes;
using RenveFen.Tracer.Serilog.Adapters;


namespace RenveFen.Data.DataIntegration
{
    public class JournalPushingHistory
    {
        private int id;
        /// <summary>
        /// Left unset, this stays DateTime.MinValue, which ToString prints as 0001/01/01 00:00:00.
        /// </summary>
        private DateTime pushedDate;
        private string pushedBy;
        private string pushedData;
        private string responseData;
        private string pushedSettings;
        private int journalPushingDefinitionID;
        /// <summary>
        /// Defaults to false, so a record never marked successful reads as Failed in ToString.
        /// </summary>
        private bool pushedSuccessfully;

        [TraceLevel(TraceLevel.Verbose)]
        public int ID
        {
            get { return id; }
            set { id = value; }
        }
        [TraceLevel(TraceLevel.Verbose)]
        public DateTime PushedDate
        {
            get { return pushedDate; }
            set { pushedDate = value; }
        }
        [TraceLevel(TraceLevel.Verbose)]
        public string PushedBy
        {
            get { return pushedBy; }
            set { pushedBy = value; }
        }
        [TraceLevel(TraceLevel.Verbose)]
        public string PushedData
        {
            get { return pushedData; }
            set { pushedData = value; }
        }
        [TraceLevel(TraceLevel.Verbose)]
        public string ResponseData
        {
            get { return responseData; }
            set { responseData = value; }
        }
        [TraceLevel(TraceLevel.Verbose)]
        public string PushedSettings
        {
            get { return pushedSettings; }
            set { pushedSettings = value; }
        }
        [TraceLevel(TraceLevel.Verbose)]
        public int JournalPushingDefinitionID
        {
            get { return journalPushingDefinitionID; }
            set { journalPushingDefinitionID = value; }
        }
        [TraceLevel(TraceLevel.Verbose)]
        public bool PushedSuccessfully
        {
            get { return pushedSuccessfully; }
            set { pushedSuccessfully = value; }
        }
       
        [TraceLevel(TraceLevel.Verbose)]
        public override string ToString()
        {
            // The slashes in the format follow the current culture's date separator, and a null
            // PushedBy prints as nothing after By:.
            return string.Format("{0:yyyy/MM/dd HH:mm:ss} By:{1} {2}", PushedDate, PushedBy, PushedSuccessfully ? "Succeeded" : "Failed");
        }
    }
}
