/*
 * EF6 entity for a company's tax year, tied to Company by CompanyID. It holds start and end dates,
 * a payment count and a current-year flag, and owns its ProvTaxPeriod rows. ToString builds the
 * label shown in lists.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Collections.Generic;
using RenveFen.Tracer.Serilog.Adapters;
using System.Data.Entity;

namespace RenveFen.Framework.Model.Entities
{
  public class ProvTaxYear : ModifiedFieldsWithActiveBaseObject
  {
    [Key]
    [Column(Order = 1)]
    [Required] 
    [Display(Name = "Prov tax year ID")]
    public int ProvTaxYearID { get; set; }
    
		[Required] 
    [Display(Name = "Company ID")]
    public int CompanyID { get; set; }
    
		[Required(AllowEmptyStrings=true)] 
    [MaxLength(300)] 
    [StringLength(300)] 
    [Display(Name = "Description")]
    public String Description { get; set; }
    
		[Required] 
    [Display(Name = "Start date")]
    public DateTime StartDate { get; set; }
    
		[Required] 
    [Display(Name = "End date")]
    public DateTime EndDate { get; set; }
    
		[Required] 
    [Display(Name = "Number of payments")]
    public int NumberOfPayments { get; set; }
    
		[Required] 
    [Display(Name = "Use current year")]
    public Boolean UseCurrentYear { get; set; }
    
    
    
    public ProvTaxYear()
    {
      // New years start with zero payments and UseCurrentYear true. EF overwrites both with the
      // stored values when it loads a row.
      NumberOfPayments = 0;
      UseCurrentYear = true;
      
      DateCreated = DateTime.Now;
      DateModified = DateTime.Now;
      Active = true;
        // The list is created here rather than by a property initializer as in ProvHeader. Either
        // way, Add works on a new year.
        this.ProvTaxPeriod = new List<ProvTaxPeriod>();
    }
    
    /// <summary>
    /// Create a description for using in lists
    /// </summary>
    /// <returns>String to identify tax year</returns>
    public override string ToString()
    {
      // Joins Description and the start and end dates, each written as d-MMM-yyyy, into the
      // pattern "{Description}, {start} - {end}"; a null Description prints as empty. The
      // invariant culture governs only the outer format. The date ToString calls take no provider,
      // so month abbreviations follow the current culture.
      var description = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}, {1} - {2}", this.Description, this.StartDate.ToString("d-MMM-yyyy"),
        this.EndDate.ToString("d-MMM-yyyy"));
      return description;
    }
    
    public ICollection<ProvTaxPeriod> ProvTaxPeriod { get; set; }
    public Company Company { get; set; }
  }
}
