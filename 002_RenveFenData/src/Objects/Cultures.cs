/*
 * Holds two CultureInfo instances for the en-ZA and en-GB culture names, created once and exposed
 * read-only, so each property read returns the same object.
 */
using System.Globalization;
using Serilog;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data.Objects;

public static class Cultures
{
    private static readonly LoggerAdapter Log = LogManagerAdapter.GetLogger(typeof(Cultures));

    private static readonly CultureInfo _southAfricanCulture;
    private static readonly CultureInfo _englishCulture;

    public static CultureInfo SouthAfrican => _southAfricanCulture;
    public static CultureInfo English => _englishCulture;

    /// <summary>
    /// Runs once, before either property is first read, so both fields are always set when read.
    /// </summary>
    static Cultures()
    {
        _southAfricanCulture = new CultureInfo("en-ZA");
        _englishCulture = new CultureInfo("en-GB");
    }
}
