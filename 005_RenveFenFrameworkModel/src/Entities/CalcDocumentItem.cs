/*
 * Holds one row of a calculation document: its owning document, tax period, calculation type,
 * position by Sequence, and the calculation group and optional calculation item it points at. It
 * has no logic of its own beyond data annotations.
 */
namespace RenveFen.Framework.Model.Entities
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using RenveFen.Framework.Model.Infrastructure;
    
    public class CalcDocumentItem : ModifiedFieldsWithActiveBaseObject, ITemplateInfoProvider
    {
        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Calc document item ID")]
        public long Id { get; set; }
    
        [Required]
        [Display(Name = "Tax period ID")]
        public int TaxPeriodId { get; set; }
    
        [Required]
        [Display(Name = "Calculation type ID")]
        public int CalculationTypeId { get; set; }
    
        [Required]
        [Display(Name = "Sequence")]
        public int Sequence { get; set; }
    
        /// <summary>
        /// Typed long to match CalcDocument.Id, the key it refers to.
        /// </summary>
        [Required]
        [Display(Name = "Calc document ID")]
        public long CalcDocumentId { get; set; }
        public CalcDocument CalcDocument { get; set; }
        public CalculationType CalculationType { get; set; }
        [Required]
        [Display(Name = "Calculation group ID")]
        public int CalculationGroupID { get; set; }
    
        /// <summary>
        /// Nullable, so a row may point at a group without naming an item in it.
        /// </summary>
        [Display(Name = "Calculation item ID")]
        public Nullable<long> CalculationItemID { get; set; }
        public CalculationGroup CalculationGroup { get; set; }
        public CalculationItem CalculationItem { get; set; }
    }
}
