/*
 * Defines a calculation item that carries several calculation values, a ratio and a sequence under
 * a header and estimation type, with inherited audit and active fields. Through its interfaces it
 * exposes its own key as CalcItemId and its header ID as the calculation identifier. The
 * constructor stamps the audit dates and marks the item active, and leaves every decimal at 0.
 */
namespace RenveFen.Framework.Model.Entities;

using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RenveFen.Framework.Model.Infrastructure;

public class ProvCTCItem : ModifiedFieldsWithActiveBaseObject, ITemplateInfoProvider, ICalcItemWithIncomeCategory, ICalculationValueItem, ICalcItem
{
    public ProvCTCItem()
    {
        DateCreated = DateTime.Now;
        DateModified = DateTime.Now;
        Active = true;
    }

    /// <summary>
    /// Long primary key, which CalcItemId passes on unchanged.
    /// </summary>
    [Key]
    [Column(Order = 1)]
    [Required]
    [Display(Name = "Prov ctci tem ID")]
    public long ProvCTCItemID { get; set; }

    [Required]
    [Display(Name = "Prov header ID")]
    public int ProvHeaderID { get; set; }

    [Required]
    [Display(Name = "Prov estimation type ID")]
    public int ProvEstimationTypeID { get; set; }

    /// <summary>
    /// CompanyID is nullable, so an item need not belong to a company.
    /// </summary>
    [Display(Name = "Company ID")]
    public int? CompanyID { get; set; }

    [Required]
    [Display(Name = "Fcc alculation value")]
    public decimal FCCalculationValue { get; set; }

    [Required]
    [Display(Name = "Prov calculation value")]
    public decimal ProvCalculationValue { get; set; }

    [Required]
    [Display(Name = "Prov fcc alculation value")]
    public decimal ProvFCCalculationValue { get; set; }

    [Display(Name = "Summary level calculation in sum ID")]
    public long? SummaryLevelCalculationInSumID { get; set; }

    [Required]
    [Display(Name = "Calculation column ID")]
    public int CalculationColumnID { get; set; }

    /// <summary>
    /// CalculationItemSequence is a decimal, so an item can be placed between two others, for
    /// example 1.5 between 1 and 2.
    /// </summary>
    [Required]
    [Display(Name = "Calculation item sequence")]
    public decimal CalculationItemSequence { get; set; }

    [Display(Name = "Cic count")]
    public int? CICCount { get; set; }

    [Required]
    [Display(Name = "Ratio")]
    public decimal Ratio { get; set; }

    public Company Company { get; set; }
    public CompanyIncomeCategory CompanyIncomeCategory { get; set; }
    public ProvEstimationType ProvEstimationType { get; set; }
    public ProvHeader ProvHeader { get; set; }

    /// <summary>
    /// Read-only alias of ProvCTCItemID for code that works through the interfaces.
    /// </summary>
    public long CalcItemId => ProvCTCItemID;

    [Required]
    [Display(Name = "Calculation group ID")]
    public int CalculationGroupID { get; set; }

    [Display(Name = "Calculation item ID")]
    public long? CalculationItemID { get; set; }

    /// <summary>
    /// Explicit implementation, so CalculationIdentifierId is reachable only through an ICalcItem
    /// reference and returns ProvHeaderID.
    /// </summary>
    int ICalcItem.CalculationIdentifierId => ProvHeaderID;

    /// <summary>
    /// Nullable, so an item can exist without an income category.
    /// </summary>
    [Display(Name = "Company income category ID")]
    public int? CompanyIncomeCategoryID { get; set; }

    [Required]
    [Display(Name = "Calculation value")]
    public decimal CalculationValue { get; set; }

    public CalculationGroup CalculationGroup { get; set; }
    public CalculationItem CalculationItem { get; set; }
}
