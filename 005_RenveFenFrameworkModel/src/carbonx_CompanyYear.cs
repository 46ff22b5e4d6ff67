/*
 * Links one company to one year as a row of its own, with both foreign-key ids, navigation
 * properties to the Year and Company rows, and a collection of periods tied to this pairing.
 */
#pragma warning disable

using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Custom.CarbonX;

namespace RenveFen.Framework.Model
{
    public class carbonx_CompanyYear  : IIdItem
    {
        /// <summary>
        /// id (Primary key)
        /// </summary>
        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Id")]
        public int Id { get; set; } // id (Primary key)

        /// <summary>
        /// Required on a non-nullable int never fails validation because the value can't be null;
        /// an unset YearId stays 0 and is caught, if at all, by the foreign key.
        /// </summary>
        [Required]
        [Display(Name = "Year ID")]
        public int YearId { get; set; } // YearId

        [Required]
        [Display(Name = "Company ID")]
        public int CompanyId { get; set; } // CompanyId
        
        public ICollection<RenveFen.Framework.Model.carbonx_Period> carbonx_Period { get; set; } // Many to many mapping
        	// Foreign keys
        public RenveFen.Framework.Model.carbonx_Year carbonx_Year { get; set; } // FK_CompanyYear_Year
        public RenveFen.Framework.Model.Company Company { get; set; } // FK_CompanyYear_Company
        public carbonx_CompanyYear()
        {
            // Starting with an empty list lets code add periods to a new object without a null
            // check.
            this.carbonx_Period = new System.Collections.Generic.List<RenveFen.Framework.Model.carbonx_Period>();
        }
    }
}
#pragma warning restore 1591
