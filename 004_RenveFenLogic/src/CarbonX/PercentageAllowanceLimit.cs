namespace RenveFen.Logic.CarbonX;

using RenveFen.Tracer.Serilog.Adapters;

/// <summary>
/// Represents a percentage allowance limit.
/// </summary>
/// <param name="name">The name.</param>
/// <param name="percentage">The percentage.</param>
public class PercentageAllowanceLimit(string name, double percentage) : AllowanceLimitItem(name)
{
    private static readonly LoggerAdapter Logger = LogManagerAdapter.GetLogger(typeof(PercentageAllowanceLimit));

    /// <summary>
    /// The limit percentage is stored unchecked, so negative or very large values pass through.
    /// Nothing here fixes its scale either.
    /// </summary>
    private readonly double percentage = percentage;

    /// <summary>
    /// Gets the percentage.
    /// </summary>
    /// <value>
    /// The percentage.
    /// </value>
    public double Percentage => percentage;
} // PercentageAllowanceLimit class
