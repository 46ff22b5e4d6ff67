/*
 * Links one company to one business activity by their IDs, with audit fields and an active flag.
 * The constructor stamps both dates with local time and marks the link active.
 */
namespace RenveFen.Framework.Model
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    
    public class CompanyBusinessActivity
    {
[Key][Column(Order = 1)][Required][Display(Name = "Company business activity ID")]public int CompanyBusinessActivityID {get;set;}
[Required][Display(Name = "Company ID")]public int CompanyID {get;set;}
[Required][Display(Name = "Business activity ID")]public int BusinessActivityID {get;set;}
[Required][Display(Name = "Created by user ID")]public int CreatedByUserID {get;set;}
[Required][Display(Name = "Date created")]public System.DateTime DateCreated {get;set;}
[Required][Display(Name = "Modified by user ID")]public int ModifiedByUserID {get;set;}
[Required][Display(Name = "Date modified")]public System.DateTime DateModified {get;set;}
[Required][Display(Name = "Active")]public bool Active {get;set;}

/// <summary>
/// These references are not virtual, so they stay null until loaded, even when CompanyID or
/// BusinessActivityID is set.
/// </summary>
public BusinessActivity BusinessActivity {get; set;}
public Company Company {get; set;}
public User CreatedByUser {get; set;}
public User ModifiedByUser {get; set;}

public CompanyBusinessActivity()
{
    // The two DateTime.Now calls can differ by a few ticks. Set both dates explicitly if they must
    // match.
    this.DateCreated = DateTime.Now;
    this.DateModified = DateTime.Now;
    this.Active = true;
}
    }
}
