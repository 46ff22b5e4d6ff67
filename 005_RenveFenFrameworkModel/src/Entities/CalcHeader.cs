/*
 * Models the header of one calculation for a company, tax period and calculation type, with its
 * current state and whether opening balances have been entered. It links to state history,
 * controlled foreign company calculations, CTC items and tax journal headers. Its constructor
 * starts each of those collections empty.
 */
namespace RenveFen.Framework.Model.Entities
{
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    
    public class CalcHeader : ModifiedFieldsWithActiveBaseObject
    {
        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Calc header ID")]
        public int Id { get; set; }
    
        [Required]
        [Display(Name = "Calculation type ID")]
        public int CalculationTypeId { get; set; }
    
        [Required]
        [Display(Name = "Company ID")]
        public int CompanyId { get; set; }
    
        [Required]
        [Display(Name = "Tax period ID")]
        public int TaxPeriodId { get; set; }
    
        [Required]
        [Display(Name = "Calculation state ID")]
        public int CalculationStateId { get; set; }
    
        [Required]
        [Display(Name = "Opening balances entered")]
        public bool OpeningBalancesEntered { get; set; }
        public CalculationState CalculationState { get; set; }
        public ICollection<CalculationStateHistory> CalculationStateHistory { get; set; }
        /// <summary>
        /// These are two collections of the same entity type, so that type refers to a header in
        /// two separate ways; the name suffix tells the two links apart.
        /// </summary>
        public ICollection<ControlledForeignCompanyCalculation> ControlledForeignCompanyCalculation_CalculationCalcHeaderId { get; set; }
    
        public ICollection<ControlledForeignCompanyCalculation> ControlledForeignCompanyCalculation_CtcCalcHeaderId { get; set; }
        public CalculationType CalculationType { get; set; }
        public Company Company { get; set; }
        public ICollection<CTCItem> CTCItem { get; set; }
        public TaxPeriod TaxPeriod { get; set; }
        public ICollection<TaxJournalHeader> TaxJournalHeader { get; set; }

        /// <summary>
        /// Only the collection navigations are created here; single references such as Company or
        /// TaxPeriod start null until they are set.
        /// </summary>
        public CalcHeader()
        {
            this.CalculationStateHistory = new List<CalculationStateHistory>();
            this.ControlledForeignCompanyCalculation_CalculationCalcHeaderId = new List<ControlledForeignCompanyCalculation>();
            this.ControlledForeignCompanyCalculation_CtcCalcHeaderId = new List<ControlledForeignCompanyCalculation>();
            this.CTCItem = new List<CTCItem>();
            this.TaxJournalHeader = new List<TaxJournalHeader>();
        }
    }
}
