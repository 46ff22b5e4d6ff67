/*
 * Holds one task sent to a recipient and keyed by a Guid, with an optional sender, optional links
 * to a company, a header and a calculation, and its due, created and completed dates.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using RenveFen.Utilities;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data
{
    public class TaskHeader : XmlObject
    {
        public Guid ID;
        public string TaskType;
        public int? SenderID;
        public string SenderName;
        public int RecipientID;
        public string RecipientName;
        public int? AssociatedCompanyID;
        public int? AssociatedHeaderID;
        public string AssociatedCalculation;
        public DateTime? DueDate;
        /// <summary>
        /// IsDone and DateCompleted are set separately, and nothing here ties one to the other.
        /// </summary>
        public bool IsDone;
        public DateTime? DateCompleted;
        public DateTime DateCreated;

        static readonly LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(TaskHeader));
        public TaskHeader() : base("tskHdr")
        {
        }
    }
}
