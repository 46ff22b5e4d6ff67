/*
 * Assigns a currency to a company as one entry in an ordered list, keyed by `Sequence`, with an
 * optional validity window, an optional spot rate and three change flags. The constructor clears
 * the flags and marks the entry implemented and active.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Diagnostics.CodeAnalysis;

using RenveFen.Utilities;

namespace RenveFen.Framework.Model.Entities;

public class CompanyCurrency : ModifiedFieldsWithActiveBaseObject
{
    /// <summary>
    /// `Sequence` is not set here and starts at 0. Callers that add several currencies must assign
    /// distinct sequences themselves.
    /// </summary>
    public CompanyCurrency() {
      ChangeLC = false;
      ChangeFC = false;
      ChangeHI = false;
      Implemented = true;
      DateCreated = DateTime.Now;
      DateModified = DateTime.Now;
      Active = true;
       }
	[Key, Column (Order = 1)]
	[Required]
	[Display(Name = "Company currency ID")]
	public int CompanyCurrencyID { get; set; }

	[Required]
	[Display(Name = "Company ID")]
	public int CompanyID { get; set; }

	[Required]
	[Display(Name = "Sequence")]
	public int Sequence { get; set; }

	[Required]
	[Display(Name = "Change lc")]
	public bool ChangeLC { get; set; }

	[Required]
	[Display(Name = "Change fc")]
	public bool ChangeFC { get; set; }

	[Required]
	[Display(Name = "Change hi")]
	public bool ChangeHI { get; set; }

	[Required]
	[Display(Name = "Currency ID")]
	public int CurrencyID { get; set; }

	/// <summary>
	/// Both bounds are nullable, so an open start or open end is allowed. Nothing here checks that
	/// start precedes end.
	/// </summary>
	[Display(Name = "Start date")]
	public DateTime? StartDate { get; set; }

	[Display(Name = "End date")]
	public DateTime? EndDate { get; set; }

	[Display(Name = "Spot rate")]
	public decimal? SpotRate { get; set; }

	[Required]
	[Display(Name = "Implemented")]
	public bool Implemented { get; set; }

	public Company Company { get; set; }

	public Currency Currency { get; set; }
}
