/*
 * Attaches a short text to a field or enum member and registers an EnumsNET custom format that
 * returns that text. The static constructor registers the format once, and AbbreviationEnumFormat
 * hands the resulting EnumFormat to callers for use in EnumsNET formatting calls.
 */
using System;
using EnumsNET;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data.DTO.CarbonX;

/// <summary>
/// Short symbol representation of a field or file code (used to denote in Excel cells).
/// </summary>
public class AbbreviationAttribute : Attribute
{
    #region Private Fields

    private readonly string _abbreviation;
    private static readonly EnumFormat _abbreviationEnumFormatter;
    private static LoggerAdapter _logger = LogManagerAdapter.GetLogger(typeof(AbbreviationAttribute));

    #endregion

    #region Static Constructor

    static AbbreviationAttribute()
    {
        // The lambda runs per enum member when formatting with this format; for a member without
        // AbbreviationAttribute, Get returns null and the ?. operator yields null instead of
        // throwing.
        _abbreviationEnumFormatter = Enums.RegisterCustomEnumFormat(
            member => member.Attributes.Get<AbbreviationAttribute>()?.Abbreviation);
    }

    #endregion

    #region Constructors

    public AbbreviationAttribute(string abbreviation)
    {
        using var _ = _logger.EnterWithParams(abbreviation);

        _abbreviation = abbreviation;
    }

    #endregion

    #region Public Properties

    public string Abbreviation
    {
        get { using var _ = _logger.EnterGetter(); return _abbreviation; }
    }

    /// <summary>
    /// Reading this property triggers the static constructor if it has not yet run, so the returned
    /// format is always already registered.
    /// </summary>
    public static EnumFormat AbbreviationEnumFormat

    {
        get { using var _ = _logger.EnterGetter(); return _abbreviationEnumFormatter; }
    }

    #endregion
}
