/*
 * Join record linking one company to one business activity by their IDs, with a navigation
 * property for each side. The constructor stamps both timestamps with local time and marks the
 * link active, so a new row starts visible.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Diagnostics.CodeAnalysis;

using RenveFen.Utilities;

namespace RenveFen.Framework.Model.Entities;

public class CompanyBusinessActivity : ModifiedFieldsWithActiveBaseObject
{
    public CompanyBusinessActivity() {
      DateCreated = DateTime.Now;
      DateModified = DateTime.Now;
      Active = true;
       }
	[Key, Column (Order = 1)]
	[Required]
	[Display(Name = "Company business activity ID")]
	public int CompanyBusinessActivityID { get; set; }

	[Required]
	[Display(Name = "Company ID")]
	public int CompanyID { get; set; }

	[Required]
	[Display(Name = "Business activity ID")]
	public int BusinessActivityID { get; set; }

	public BusinessActivity BusinessActivity { get; set; }

	public Company Company { get; set; }
}
