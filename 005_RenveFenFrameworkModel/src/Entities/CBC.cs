/*
 * Holds one set of decimal and integer figures tied to a tax period through TaxPeriodID and the
 * TaxPeriod navigation property, as an entity whose DataAnnotations attributes drive both mapping
 * and validation. CBCID is the key (Key with Column Order 1). The three LineMode strings are
 * capped at one character by MaxLength and StringLength, while Required(AllowEmptyStrings = true)
 * lets them be empty but not null. The monetary figures are non-nullable decimals and
 * NumberOfEmployees is a non-nullable int, so Required on them cannot fail and a new instance
 * reports 0 until set. Audit stamps and the Active flag come from
 * ModifiedFieldsWithActiveBaseObject and are filled in by the constructor.
 */
namespace RenveFen.Framework.Model.Entities
{
    public class CBC : ModifiedFieldsWithActiveBaseObject
    {
//Field: CBC

public CBC() {

// New rows start locked: AllowEdit is false until something sets it, while Active is switched on
// below.
this.AllowEdit = false;

// Both stamps take local time from DateTime.Now, not UTC, at the moment the object is constructed.
this.DateCreated = System.DateTime.Now;

this.DateModified = System.DateTime.Now;

this.Active = true;

}

//Field: CBCID

[System.ComponentModel.DataAnnotations.Key()]
[System.ComponentModel.DataAnnotations.Schema.Column(Order=1)]
[System.ComponentModel.DataAnnotations.Required()]
[System.ComponentModel.DataAnnotations.Display(Name="Cbcid")]
public int CBCID {get;set;}




//Field: TaxPeriodID

[System.ComponentModel.DataAnnotations.Required()]
[System.ComponentModel.DataAnnotations.Display(Name="Tax period ID")]
public int TaxPeriodID {get;set;}




//Field: AllowEdit

[System.ComponentModel.DataAnnotations.Required()]
[System.ComponentModel.DataAnnotations.Display(Name="Allow edit")]
public bool AllowEdit {get;set;}




//Field: UnrelatedParty

[System.ComponentModel.DataAnnotations.Required()]
[System.ComponentModel.DataAnnotations.Display(Name="Unrelated party")]
public decimal UnrelatedParty {get;set;}




//Field: RelatedParty

[System.ComponentModel.DataAnnotations.Required()]
[System.ComponentModel.DataAnnotations.Display(Name="Related party")]
public decimal RelatedParty {get;set;}




//Field: ProfitBeforeTax

[System.ComponentModel.DataAnnotations.Required()]
[System.ComponentModel.DataAnnotations.Display(Name="Profit before tax")]
public decimal ProfitBeforeTax {get;set;}




//Field: IncomeTaxPaid

[System.ComponentModel.DataAnnotations.Required()]
[System.ComponentModel.DataAnnotations.Display(Name="Income tax paid")]
public decimal IncomeTaxPaid {get;set;}




//Field: IncomeTaxAccrued

[System.ComponentModel.DataAnnotations.Required()]
[System.ComponentModel.DataAnnotations.Display(Name="Income tax accrued")]
public decimal IncomeTaxAccrued {get;set;}




//Field: StatedCapital

[System.ComponentModel.DataAnnotations.Required()]
[System.ComponentModel.DataAnnotations.Display(Name="Stated capital")]
public decimal StatedCapital {get;set;}




//Field: AccumulatedEarnings

[System.ComponentModel.DataAnnotations.Required()]
[System.ComponentModel.DataAnnotations.Display(Name="Accumulated earnings")]
public decimal AccumulatedEarnings {get;set;}




//Field: NumberOfEmployees

[System.ComponentModel.DataAnnotations.Required()]
[System.ComponentModel.DataAnnotations.Display(Name="Number of employees")]
public int NumberOfEmployees {get;set;}




//Field: TangibleAssets

[System.ComponentModel.DataAnnotations.Required()]
[System.ComponentModel.DataAnnotations.Display(Name="Tangible assets")]
public decimal TangibleAssets {get;set;}




//Field: ProfitBeforeTaxLineMode

[System.ComponentModel.DataAnnotations.MaxLength(1)]
[System.ComponentModel.DataAnnotations.StringLength(1)]
[System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
[System.ComponentModel.DataAnnotations.Display(Name="Profit before tax line mode")]
public string ProfitBeforeTaxLineMode {get;set;}




//Field: IncomeTaxPaidLineMode

[System.ComponentModel.DataAnnotations.MaxLength(1)]
[System.ComponentModel.DataAnnotations.StringLength(1)]
[System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
[System.ComponentModel.DataAnnotations.Display(Name="Income tax paid line mode")]
public string IncomeTaxPaidLineMode {get;set;}




//Field: IncomeTaxAccruedLineMode

[System.ComponentModel.DataAnnotations.MaxLength(1)]
[System.ComponentModel.DataAnnotations.StringLength(1)]
[System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
[System.ComponentModel.DataAnnotations.Display(Name="Income tax accrued line mode")]
public string IncomeTaxAccruedLineMode {get;set;}




/// <summary>
/// Navigation to the period that TaxPeriodID links to; it is null on a new instance until it is
/// assigned or loaded.
/// </summary>
public TaxPeriod TaxPeriod {get;set;}

}
}
