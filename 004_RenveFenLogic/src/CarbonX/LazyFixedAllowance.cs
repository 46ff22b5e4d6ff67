/*
 * An allowance whose fixed amount is computed by the supplied selector on the first read of Amount
 * and reused on later reads.
 */
using System;
using RenveFen.Data.DTO.CarbonX;
using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Logic.CarbonX;

public class LazyFixedAllowance : AllowanceItem
{
    private readonly Lazy<double> _amountInitialiser;
    private static readonly LoggerAdapter _log = LogManagerAdapter.GetLogger(typeof(LazyFixedAllowance));

    public double Amount
    {
        get
        {
            using var _ = _log.LogTraceScope(3);
            return _amountInitialiser.Value;
        }
    }

    public LazyFixedAllowance(string name, Func<double> amountSelector) : base(name)
    {
        using var _ = _log.LogTraceScope(3, nameof(name), name, nameof(amountSelector), amountSelector);
        // A default Lazy runs the selector at most once, even across threads, and caches any
        // exception it throws.
        _amountInitialiser = new Lazy<double>(amountSelector);
    }
}
