/*
 * Holds one tax year's record with its date range and tax rate, and tracks its payment workflow: a
 * delay reason, expected and approved payment dates, and the user at each stage from creation
 * through review to approval. ToString shows its Description.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using RenveFen.Utilities;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data
{
    public class TRYear : XmlObject
    {
        public int ID;
        public string StateName;
        public string Description;
        public DateTime StartDate;
        public DateTime EndDate;
        public decimal TaxRate;
        public int OpenReviewComments;
        /// <summary>
        /// DelayReasonID and the DelayReason object are separate fields, and nothing here keeps
        /// them in step.
        /// </summary>
        public int DelayReasonID;
        public DelayReason DelayReason;
        public DateTime? ExpectedPaymentDate;
        public DateTime? ApprovedPaymentDate;
        public string StateRollbackByName;
        public bool InProgress;
        public string CreatingUser;
        public string ReviewRequestedUser;
        public string ReviewedUser;
        public string ApprovalRequestedUser;
        public string ApprovalUser;

        static readonly LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(TRYear));
        public TRYear() : base("trYr")
        {
        }

        public override string ToString()
        {
            

            return Description;
        }
    }
}
