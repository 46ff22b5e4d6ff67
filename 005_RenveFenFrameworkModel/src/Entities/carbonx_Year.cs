/*
 * Describes one year with start and end dates, a description, a carbon tax rate, and allowance,
 * benchmark and intensity figures. Each year is tied to a data provider and linked to the
 * company-year and device-year-value rows that refer to it. It has no base class, so it carries no
 * audit stamps, and its Id key is declared last. The constructor sets the numeric figures, the
 * output choice and the collections so that a new year starts from known values.
 */
namespace RenveFen.Framework.Model.Entities
{
    using RenveFen.Data.DTO.CarbonX;
    using RenveFen.Framework.Model.Custom.CarbonX;

    public class carbonx_Year : IIdItem
    {
public carbonx_Year() {

// The five allowance, benchmark and intensity figures start at zero, as does CarbonTaxRate, which
// the constructor leaves at the decimal default.
this.TradeExposureAllowance = decimal.Zero;

this.Benchmark = decimal.Zero;

this.EmissionIntensity = decimal.Zero;

this.CarbonBudgetAllowance = decimal.Zero;

this.OffsetAllowance = decimal.Zero;

this.CarbonTaxOutputChoice = CalculationLabel.Default;

// Empty lists, so rows can be added to a new year without a null check.
this.carbonx_CompanyYear = new System.Collections.Generic.List<carbonx_CompanyYear>();
this.carbonx_DeviceYearValues = new System.Collections.Generic.List<carbonx_DeviceYearValues>();
}

/// <summary>
/// Nothing here requires StartDate to fall before EndDate; both are non-nullable and start at
/// DateTime.MinValue.
/// </summary>
[System.ComponentModel.DataAnnotations.Required()]
[System.ComponentModel.DataAnnotations.Display(Name="Start date")]
public System.DateTime StartDate {get;set;}




[System.ComponentModel.DataAnnotations.Required()]
[System.ComponentModel.DataAnnotations.Display(Name="End date")]
public System.DateTime EndDate {get;set;}




[System.ComponentModel.DataAnnotations.MaxLength(100)]
[System.ComponentModel.DataAnnotations.StringLength(100)]
[System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
[System.ComponentModel.DataAnnotations.Display(Name="Description")]
public string Description {get;set;}




[System.ComponentModel.DataAnnotations.Required()]
[System.ComponentModel.DataAnnotations.Display(Name="Carbon tax rate")]
public decimal CarbonTaxRate {get;set;}




[System.ComponentModel.DataAnnotations.Required()]
[System.ComponentModel.DataAnnotations.Display(Name="Data provider ID")]
public int DataProviderId {get;set;}




[System.ComponentModel.DataAnnotations.Required()]
[System.ComponentModel.DataAnnotations.Display(Name="Trade exposure allowance")]
public decimal TradeExposureAllowance {get;set;}




[System.ComponentModel.DataAnnotations.Required()]
[System.ComponentModel.DataAnnotations.Display(Name="Benchmark")]
public decimal Benchmark {get;set;}




[System.ComponentModel.DataAnnotations.Required()]
[System.ComponentModel.DataAnnotations.Display(Name="Emission intensity")]
public decimal EmissionIntensity {get;set;}




[System.ComponentModel.DataAnnotations.Required()]
[System.ComponentModel.DataAnnotations.Display(Name="Carbon budget allowance")]
public decimal CarbonBudgetAllowance {get;set;}




[System.ComponentModel.DataAnnotations.Required()]
[System.ComponentModel.DataAnnotations.Display(Name="Offset allowance")]
public decimal OffsetAllowance {get;set;}




[System.ComponentModel.DataAnnotations.Required()]
[System.ComponentModel.DataAnnotations.Display(Name="Carbon tax output choice")]
public CalculationLabel CarbonTaxOutputChoice {get;set;}




public System.Collections.Generic.ICollection<carbonx_CompanyYear> carbonx_CompanyYear {get;set;}




public System.Collections.Generic.ICollection<carbonx_DeviceYearValues> carbonx_DeviceYearValues {get;set;}




/// <summary>
/// Navigation for DataProviderId; it is null on a new instance until it is assigned or loaded.
/// </summary>
public carbonx_DataProvider carbonx_DataProvider {get;set;}




[System.ComponentModel.DataAnnotations.Key()]
[System.ComponentModel.DataAnnotations.Schema.Column(Order=1)]
[System.ComponentModel.DataAnnotations.Required()]
[System.ComponentModel.DataAnnotations.Display(Name="Id")]
public int Id {get;set;}

}
}
