/*
 * Join record placing one company in one group by `GroupID` and `CompanyID`, with navigations to
 * both sides. The constructor stamps both timestamps with local time and marks the membership
 * active.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Diagnostics.CodeAnalysis;

using RenveFen.Utilities;

namespace RenveFen.Framework.Model.Entities;

public class CompanyGroup : ModifiedFieldsWithActiveBaseObject
{
    public CompanyGroup() {
      DateCreated = DateTime.Now;
      DateModified = DateTime.Now;
      Active = true;
       }
	[Key, Column (Order = 1)]
	[Required]
	[Display(Name = "Company group ID")]
	public int CompanyGroupID { get; set; }

	[Required]
	[Display(Name = "Group ID")]
	public int GroupID { get; set; }

	[Required]
	[Display(Name = "Company ID")]
	public int CompanyID { get; set; }

	public Company Company { get; set; }

	public Group Group { get; set; }
}
