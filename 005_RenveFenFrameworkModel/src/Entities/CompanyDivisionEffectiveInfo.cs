/*
 * Records the date from which a company counts as a division.
 */
using System;
using System.ComponentModel.DataAnnotations;
using RenveFen.Utilities;

namespace RenveFen.Framework.Model.Entities;

public class CompanyDivisionEffectiveInfo
{
    public CompanyDivisionEffectiveInfo() {

    }

    [Required]
    [Display(Name = "Id")]
    public int Id { get; set; }
    [Required]
    [Display(Name = "Company ID")]
    public int CompanyId { get; set; }

    [Required]
    [Display(Name = "Division effective date")]
    public DateTime DivisionEffectiveDate { get; set; }

    public Company Company { get; set; }

    /// <summary>
    /// Returns true only when `companyId` matches `CompanyId` and `endDate` is strictly later than
    /// `DivisionEffectiveDate`. An end date equal to the effective date gives false, and so does
    /// any other company's id.
    /// </summary>
    public bool IsDivision(int companyId, DateTime endDate)
    {
        if (CompanyId == companyId)
            return endDate > DivisionEffectiveDate;
        return false;
    }
}
