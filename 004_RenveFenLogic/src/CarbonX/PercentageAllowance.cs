namespace RenveFen.Logic.CarbonX;

using RenveFen.Tracer.Serilog.Adapters;

/// <summary>
/// Represents a percentage allowance item.
/// </summary>
/// <param name="name">The name.</param>
/// <param name="percentage">The percentage.</param>
public class PercentageAllowance(string name, double percentage) : AllowanceItem(name)
{
    private static readonly LoggerAdapter Logger = LogManagerAdapter.GetLogger(typeof(PercentageAllowance));

    /// <summary>
    /// The percentage is kept exactly as given, with no range check. Nothing here fixes whether it
    /// is a 0–100 value or a fraction.
    /// </summary>
    private readonly double percentage = percentage;

    /// <summary>
    /// Gets the percentage.
    /// </summary>
    /// <value>
    /// The percentage.
    /// </value>
    public double Percentage => percentage;
} // PercentageAllowance class
