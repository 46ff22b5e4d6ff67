using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RenveFen.Framework.Model.Entities
{
    /// <summary>
    /// Access row giving one user a company from a begin tax period, up to an end tax period when
    /// one is set (no end period: the access stays open). Read by FetchHelper.SelectGroupsAccessibleByUser.
    /// </summary>
    public class UserCompanyAccess
    {
        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "User company access ID")]
        public int UserCompanyAccessId { get; set; }

        [Required]
        [Display(Name = "Company ID")]
        public int CompanyId { get; set; }

        [Required]
        [Display(Name = "User ID")]
        public int UserId { get; set; }

        [Required]
        [Display(Name = "Begin tax period ID")]
        public int BeginTaxPeriodId { get; set; }

        [Display(Name = "End tax period ID")]
        public int? EndTaxPeriodId { get; set; }

        public Company Company { get; set; }
    }
}
