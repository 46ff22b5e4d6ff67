/*
 * Describes one period with a description, start and end dates, a calculation state Id and a
 * company year Id, plus links to its inputs, calculation state and company year. Only the input
 * collection is initialized, to an empty list. StartDate and EndDate start at DateTime.MinValue,
 * and nothing here checks that the end falls after the start.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RenveFen.Framework.Model.Entities
{
    public class carbonx_Period : RenveFen.Framework.Model.Custom.CarbonX.IIdItem
    {
        public carbonx_Period()
        {
            this.carbonx_PeriodInput = new List<carbonx_PeriodInput>();
        
        }

        [MaxLength(100)]
        [StringLength(100)]
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Description")]
        public string Description { get; set; }
    
        [Required]
        [Display(Name = "Start date")]
        public System.DateTime StartDate { get; set; }
    
        [Required]
        [Display(Name = "End date")]
        public System.DateTime EndDate { get; set; }
    
        [Required]
        [Display(Name = "Calculation state ID")]
        public int CalculationStateId { get; set; }
    
        /// <summary>
        /// Both Id fields validate even when left at 0, because Required cannot fail on an int.
        /// </summary>
        [Required]
        [Display(Name = "Company year ID")]
        public int CompanyYearId { get; set; }
    
        public ICollection<carbonx_PeriodInput> carbonx_PeriodInput { get; set; }
    
        public CalculationState CalculationState { get; set; }
    
        public carbonx_CompanyYear carbonx_CompanyYear { get; set; }
        
        /// <summary>
        /// Primary Key
        /// </summary>
         [Key]
         [Column(Order = 1)]
         [Required]
         [Display(Name = "Id")]
         public int Id { get; set; }
         

    }
}
