/*
 * Entity for a currency row, carrying a short code, a name, a reporting flag, an active flag and
 * created/modified audit fields that point at users. Validation attributes mirror the column
 * limits, and TraceArguments marks each value for tracing. The constructor sets defaults and empty
 * navigation lists. Relationships to companies, ERHeader rows, groups and the two users are wired
 * in CurrencyConfiguration.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Framework.Model
{

  public class Currency
  {
    [Key]
    [Column(Order=1)]
    [Required]
    [Display(Name="Currency ID")]
    [TraceArguments]
    public int CurrencyID { get; set; }

    [MaxLength(3)]
    [StringLength(3)]
    [Required(AllowEmptyStrings=true)]
    [Display(Name="Currency code")]
    [TraceArguments]
    public string CurrencyCode { get; set; }

    [MaxLength(300)]
    [StringLength(300)]
    [Required(AllowEmptyStrings=true)]
    [Display(Name="Currency name")]
    [TraceArguments]
    public string CurrencyName { get; set; }

    [Required]
    [Display(Name="Is reporting currency")]
    [TraceArguments]
    public bool IsReportingCurrency { get; set; }

    [Required]
    [Display(Name="Created by user ID")]
    [TraceArguments]
    public int CreatedByUserID { get; set; }

    [Required]
    [Display(Name="Date created")]
    [TraceArguments]
    public DateTime DateCreated { get; set; }

    [Required]
    [Display(Name="Modified by user ID")]
    [TraceArguments]
    public int ModifiedByUserID { get; set; }

    [Required]
    [Display(Name="Date modified")]
    [TraceArguments]
    public DateTime DateModified { get; set; }

    [Required]
    [Display(Name="Active")]
    [TraceArguments]
    public bool Active { get; set; }


    public ICollection<CompanyCurrency> CompanyCurrency { get; set; }

    public ICollection<ControlledForeignCompanyCalculation> ControlledForeignCompanyCalculation { get; set; }

    /// <summary>
    /// Two separate ERHeader collections exist because a currency can be referenced either as
    /// destination or as origin, each through its own foreign key.
    /// </summary>
    public ICollection<ERHeader> ERHeader_DestinationCurrencyID { get; set; }

    public ICollection<ERHeader> ERHeader_OriginCurrencyID { get; set; }

    public ICollection<Group> Group { get; set; }
    
    public User CreatedByUser { get; set; }
    public User ModifiedByUser { get; set; }

    /// <summary>
    /// Defaults for a new record are non-reporting and active, with both timestamps set to local
    /// DateTime.Now at construction time, not at save time.
    /// </summary>
    public Currency()
    {
      IsReportingCurrency = false;
      DateCreated = DateTime.Now;
      DateModified = DateTime.Now;
      Active = true;

      // Navigation collections start as empty lists so callers can add to them without a null
      // check.
      ControlledForeignCompanyCalculation = new List<ControlledForeignCompanyCalculation>();
      CompanyCurrency = new List<CompanyCurrency>();
      ERHeader_DestinationCurrencyID = new List<ERHeader>();
      ERHeader_OriginCurrencyID = new List<ERHeader>();
      Group = new List<Group>();
    }//Currency
		
    [TraceMethod(traceLevel: TraceLevel.Information)]
    public override string ToString()
    {
      // Uses invariant culture so output does not vary by locale; for code "EUR", name "Euro" and
      // the reporting flag set, the result is "EUR: Euro (R)".
      return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}: {1}{2}", CurrencyCode, CurrencyName, (IsReportingCurrency) ? " (R)" : string.Empty);
    }//ToString

  }//Currency

}//RenveFen.Framework.Model
