/*
 * Stores a pair of rates for one company income category within one tax period, keyed by a long
 * CICRateID and linked through TaxPeriodID and CompanyIncomeCategoryID to their navigation
 * properties.
 */
namespace RenveFen.Framework.Model.Entities
{
    public class CICRate : ModifiedFieldsWithActiveBaseObject
    {
//Field: CICRate

public CICRate() {

this.DateCreated = System.DateTime.Now;

this.DateModified = System.DateTime.Now;

this.Active = true;

// Only GoldMiningTaxRate gets a non-zero default (34); TaxRate stays 0 until set, so a fresh row
// carries two different rates.
this.GoldMiningTaxRate = 34M;

}

//Field: CICRateID

[System.ComponentModel.DataAnnotations.Key()]
[System.ComponentModel.DataAnnotations.Schema.Column(Order=1)]
[System.ComponentModel.DataAnnotations.Required()]
[System.ComponentModel.DataAnnotations.Display(Name="Cicr ate ID")]
public long CICRateID {get;set;}




//Field: TaxPeriodID

[System.ComponentModel.DataAnnotations.Required()]
[System.ComponentModel.DataAnnotations.Display(Name="Tax period ID")]
public int TaxPeriodID {get;set;}




//Field: CompanyIncomeCategoryID

[System.ComponentModel.DataAnnotations.Required()]
[System.ComponentModel.DataAnnotations.Display(Name="Company income category ID")]
public int CompanyIncomeCategoryID {get;set;}




//Field: TaxRate

[System.ComponentModel.DataAnnotations.Required()]
[System.ComponentModel.DataAnnotations.Display(Name="Tax rate")]
public decimal TaxRate {get;set;}




//Field: GoldMiningTaxRate

[System.ComponentModel.DataAnnotations.Required()]
[System.ComponentModel.DataAnnotations.Display(Name="Gold mining tax rate")]
public decimal GoldMiningTaxRate {get;set;}




/// <summary>
/// Null on a new instance; CompanyIncomeCategoryID is what links it.
/// </summary>
public CompanyIncomeCategory CompanyIncomeCategory {get;set;}




public TaxPeriod TaxPeriod {get;set;}

}
}
