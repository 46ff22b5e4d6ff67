/*
 * Provides max and min helpers for nullable numbers that return null whenever an operand is null
 * rather than ignoring it. Each helper is wrapped in a trace scope.
 */
using System;
using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Logic.Helpers;

public static class MathExtensions
{
    #region Members

    private static readonly LoggerAdapter _logger = LogManagerAdapter.GetLogger(typeof(MathExtensions));

    #endregion

    #region Methods

    public static decimal? Max(decimal? value1, decimal? value2)
    {
        using LogScope _ = _logger.TraceWithParams(value1, value2);

        try
        {
            // Any null operand gives null: Max(3m, null) is null, while Max(3m, 5m) is 5m.
            return value1.HasValue && value2.HasValue ? Math.Max(value1.Value, value2.Value) : null;
        }
        catch (Exception)
        {
            throw;
        }
    }

    public static decimal? Max(decimal value1, decimal? value2)
    {
        using LogScope _ = _logger.TraceWithParams(value1, value2);

        try
        {
            // The non-nullable first operand is always present, so only value2 decides whether the
            // result is null.
            return value2.HasValue ? Math.Max(value1, value2.Value) : null;
        }
        catch (Exception)
        {
            throw;
        }
    }

    public static decimal? Max(decimal? value1, decimal value2)
    {
        using LogScope _ = _logger.TraceWithParams(value1, value2);

        try
        {
            // Mirrors the overload above, with the nullable operand in first position.
            return value1.HasValue ? Math.Max(value1.Value, value2) : null;
        }
        catch (Exception)
        {
            throw;
        }
    }

    public static double? Min(double? value1, double? value2)
    {
        using LogScope _ = _logger.TraceWithParams(value1, value2);

        try
        {
            // Uses the same null rule for doubles. With two values, Math.Min applies, and it
            // returns NaN if either value is NaN.
            return value1.HasValue && value2.HasValue ? Math.Min(value1.Value, value2.Value) : null;
        }
        catch (Exception)
        {
            throw;
        }
    }

    #endregion
}
