/*
 * Links a company to a carbon year under its own int Id and holds a list of carbon periods that
 * the constructor starts empty; YearId and CompanyId are the keys behind the carbonx_Year and
 * Company references.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RenveFen.Framework.Model.Custom.CarbonX;

namespace RenveFen.Framework.Model.Entities
{
    public class carbonx_CompanyYear : IIdItem
    {
        public carbonx_CompanyYear()
        {

            //Initialize empty object variables
            this.carbonx_Period = new List<carbonx_Period>();
        }

        [Required(AllowEmptyStrings = false)][Display(Name = "Year ID")]
        public int YearId { get; set; }

        [Key]
        [Column(Order = 1)]
        [Required(AllowEmptyStrings = false)][Display(Name = "Id")]
        public int Id { get; set; }

        [Required(AllowEmptyStrings = false)][Display(Name = "Company ID")]
        public int CompanyId { get; set; }


        public ICollection<carbonx_Period> carbonx_Period { get; set; }

        public carbonx_Year carbonx_Year { get; set; }

        public Company Company { get; set; }
    }
}
