/*
 * Holds one reference row giving an NCV value and unit for a fuel. The row is valid from an
 * effective date and is distinguished by calculation label, stationary-or-mobile use and tier,
 * with optional density and lower and upper limits. It implements IReferenceTableItem<NCVTier> and
 * exposes TierEquals, which supplies a comparison of two tiers as an expression tree.
 */
namespace RenveFen.Framework.Model.Entities
{
    using System;
    using System.Linq.Expressions;
    using RenveFen.Data.DTO.CarbonX;
    using RenveFen.Framework.Model.Custom.CarbonX;
    using RenveFen.Tracer.Serilog;
    using RenveFen.Tracer.Serilog.Adapters;

    public class carbonx_ReferenceTableNCV : IReferenceTableItem<NCVTier>
    {
        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(carbonx_ReferenceTableNCV));

public carbonx_ReferenceTableNCV() {

// New rows default to Stationary; CalculationLabel and Tier are left at their type's default.
this.StationaryOrMobile = StationaryOrMobile.Stationary;

}

[System.ComponentModel.DataAnnotations.Required()]
[System.ComponentModel.DataAnnotations.Display(Name="Ncv")]
public decimal NCV {get;set;}




[System.ComponentModel.DataAnnotations.MaxLength(50)]
[System.ComponentModel.DataAnnotations.StringLength(50)]
[System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
[System.ComponentModel.DataAnnotations.Display(Name="Unit")]
public string Unit {get;set;}




[System.ComponentModel.DataAnnotations.Display(Name="Density")]
public decimal? Density {get;set;}




[System.ComponentModel.DataAnnotations.MaxLength(50)]
[System.ComponentModel.DataAnnotations.StringLength(50)]
[System.ComponentModel.DataAnnotations.Display(Name="Density unit")]
public string DensityUnit {get;set;}




/// <summary>
/// Both limits are nullable, and the class does not compare one with the other.
/// </summary>
[System.ComponentModel.DataAnnotations.Display(Name="Lower limit")]
public decimal? LowerLimit {get;set;}




[System.ComponentModel.DataAnnotations.Display(Name="Upper limit")]
public decimal? UpperLimit {get;set;}




[System.ComponentModel.DataAnnotations.Key()]
[System.ComponentModel.DataAnnotations.Schema.Column(Order=1)]
[System.ComponentModel.DataAnnotations.Required()]
[System.ComponentModel.DataAnnotations.Display(Name="Id")]
public int Id {get;set;}




[System.ComponentModel.DataAnnotations.MaxLength(100)]
[System.ComponentModel.DataAnnotations.StringLength(100)]
[System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
[System.ComponentModel.DataAnnotations.Display(Name="Fuel")]
public string Fuel {get;set;}




[System.ComponentModel.DataAnnotations.Required()]
[System.ComponentModel.DataAnnotations.Display(Name="Effective date")]
public System.DateTime EffectiveDate {get;set;}




[System.ComponentModel.DataAnnotations.Required()]
[System.ComponentModel.DataAnnotations.Display(Name="Calculation label")]
public CalculationLabel CalculationLabel {get;set;}




[System.ComponentModel.DataAnnotations.Required()]
[System.ComponentModel.DataAnnotations.Display(Name="Stationary or mobile")]
public StationaryOrMobile StationaryOrMobile {get;set;}




[System.ComponentModel.DataAnnotations.Required()]
[System.ComponentModel.DataAnnotations.Display(Name="Tier")]
public NCVTier Tier {get;set;}



/// <summary>
/// Returns the expression (l, r) =&gt; l == r, built fresh on each call inside logger.Trace, whose
/// result is handed back. As an Expression rather than a compiled delegate, it can be placed into a
/// LINQ query and translated by a query provider; to run it in memory, a caller must Compile it
/// first.
/// </summary>
public System.Linq.Expressions.Expression<Func<NCVTier, NCVTier, bool>> TierEquals(NCVTier left, NCVTier right) => logger.Trace(() => (Expression<Func<NCVTier, NCVTier, bool>>)((l, r) => l == r));

}
}
