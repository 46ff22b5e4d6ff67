/*
 * Entity for a header that ties a company to a tax period and owns the DDTView rows grouped under
 * it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RenveFen.Framework.Model.Entities
{
    
    public class DDTHeader : ModifiedFieldsWithActiveBaseObject
    {

        #region Constructors
        public DDTHeader()
        {
            // New headers start active with local-time stamps and an empty view list, so views can
            // be added without a null check.
            this.DateCreated = DateTime.Now;
            this.DateModified = DateTime.Now;
            this.Active = true;
            this.DDTView = new List<DDTView>();
			
        }
        #endregion

        #region Properties
        
        [Key]
        [Required]
		[Column(Order = 1)]
		[Display(Name = "Ddth eader ID")]
        public int DDTHeaderID { get; set; }
        
        [Required]
		[Display(Name = "Company ID")]
        public int CompanyID { get; set; }
        
        [Required]
		[Display(Name = "Tax period ID")]
        public int TaxPeriodID { get; set; }

        #endregion

        #region Relationship properties
        public ICollection<DDTView> DDTView { get; set; }
        public Company Company { get; set; }
        public TaxPeriod TaxPeriod { get; set; }
        #endregion


    }

}
