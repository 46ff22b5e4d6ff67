/*
 * Defines a data-annotated calculation header entity that links one company, tax period,
 * calculation type and calculation state, carries audit fields, and owns many child collections.
 * The constructor makes a new header active, stamps both dates with local time, marks opening
 * balances as not entered, and sets all thirteen child collections to empty lists, so children can
 * be added before saving without null checks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
namespace RenveFen.Framework.Model
{
	/// <summary>
	/// A wrapper entity for the CalcHeader entity
	/// Any business logic should be placed here
	/// Lazy loading of all navigation properties has been disabled do prevent unauthorised object access
	/// To load particular entity relationships eager load the required property with the Include keyword after initial retieval from the DbContext
	/// </summary>
    public class CalcHeader
    {
        /// <summary>
        /// Column order 1 places this key first when a composite key ordering is needed; as an int
        /// it is the type other entities use for their CalcHeaderId.
        /// </summary>
        [Key][Column(Order = 1)][Required][Display(Name = "Calc header ID")]
        public int CalcHeaderID { get; set; }

        [Required][Display(Name = "Calculation type ID")]
        public int CalculationTypeID { get; set; }

        [Required][Display(Name = "Company ID")]
        public int CompanyID { get; set; }

        [Required][Display(Name = "Tax period ID")]
        public int TaxPeriodID { get; set; }

        [Required][Display(Name = "Calculation state ID")]
        public int CalculationStateID { get; set; }

        /// <summary>
        /// Required can never fail on a non-nullable bool, so this flag is always present and
        /// defaults to false.
        /// </summary>
        [Required][Display(Name = "Opening balances entered")]
        public bool OpeningBalancesEntered { get; set; }

        [Required][Display(Name = "Created by user ID")]
        public int CreatedByUserID { get; set; }

        [Required][Display(Name = "Date created")]
        public DateTime DateCreated { get; set; }

        [Required][Display(Name = "Modified by user ID")]
        public int ModifiedByUserID { get; set; }

        [Required][Display(Name = "Date modified")]
        public DateTime DateModified { get; set; }

        [Required][Display(Name = "Active")]
        public bool Active { get; set; }

        public ICollection<CalcComment> CalcComment { get; set; }

        public ICollection<CalcDocument> CalcDocument { get; set; }

        public ICollection<CalcReviewComment> CalcReviewComment { get; set; }

        public ICollection<CalculationStateHistory> CalculationStateHistory { get; set; }

        /// <summary>
        /// Two collections of the same child type exist here, so each needs its own foreign key
        /// mapping on the child; the property suffixes name the key each one follows.
        /// </summary>
        public ICollection<ControlledForeignCompanyCalculation> ControlledForeignCompanyCalculation_CalculationCalcHeaderId {
            get;
            set;
        }

        public ICollection<ControlledForeignCompanyCalculation> ControlledForeignCompanyCalculation_CtcCalcHeaderId {
            get;
            set;
        }

        public ICollection<CTCItem> CTCItem { get; set; }

        public ICollection<DTCItem> DTCItem { get; set; }

        public ICollection<DTCMapping> DTCMapping { get; set; }

        public ICollection<DTFCA> DTFCA { get; set; }

        public ICollection<FixedRebate> FixedRebate { get; set; }

        public ICollection<RTCHeader> RTCHeader { get; set; }

        public ICollection<TaxJournalHeader> TaxJournalHeader { get; set; }

        /// <summary>
        /// These references are not set by the constructor and stay null until loaded with Include.
        /// </summary>
        public CalculationState CalculationState { get; set; }

        public CalculationType CalculationType { get; set; }

        public Company Company { get; set; }

        public TaxPeriod TaxPeriod { get; set; }

        /// <summary>
        /// CreatedByUser and ModifiedByUser both point to User, paired with CreatedByUserID and
        /// ModifiedByUserID respectively.
        /// </summary>
        public User CreatedByUser { get; set; }

        public User ModifiedByUser { get; set; }

        public CalcHeader()
        {
            this.OpeningBalancesEntered = false;
            // DateTime.Now is read twice, so DateCreated and DateModified can differ by a few
            // ticks; both are local time, not UTC.
            this.DateCreated = DateTime.Now;
            this.DateModified = DateTime.Now;
            this.Active = true;
            // Initializing collections avoids null references when adding children to a header
            // that was never loaded from the context.
            this.ControlledForeignCompanyCalculation_CalculationCalcHeaderId =
                new List<ControlledForeignCompanyCalculation>();
            this.ControlledForeignCompanyCalculation_CtcCalcHeaderId = new List<ControlledForeignCompanyCalculation>();
            this.CalcComment = new List<CalcComment>();
            this.CalcDocument = new List<CalcDocument>();
            this.CalcReviewComment = new List<CalcReviewComment>();
            this.CalculationStateHistory = new List<CalculationStateHistory>();
            this.CTCItem = new List<CTCItem>();
            this.DTCItem = new List<DTCItem>();
            this.DTCMapping = new List<DTCMapping>();
            this.DTFCA = new List<DTFCA>();
            this.FixedRebate = new List<FixedRebate>();
            this.RTCHeader = new List<RTCHeader>();
            this.TaxJournalHeader = new List<TaxJournalHeader>();
        }
    }
}
