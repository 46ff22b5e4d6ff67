/*
 * Marks an element with a starting cell and a repeat direction, and exposes both values read-only.
 */
using System;
using Serilog;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data.Reporting;

public class RepeatingElementAttribute : Attribute
{
    private static readonly LoggerAdapter Log = LogManagerAdapter.GetLogger(typeof(RepeatingElementAttribute));

    private readonly RepeatDirection _repeatDirection;
    private readonly string _cell;
    public RepeatDirection RepeatDirection => _repeatDirection;
    public string StartingCell => _cell;

    /// <summary>
    /// The cell string is neither parsed nor checked here, so a null or malformed address is stored
    /// as it is.
    /// </summary>
    public RepeatingElementAttribute(string cell, RepeatDirection repeatDirection)
    {
        _repeatDirection = repeatDirection;
        _cell = cell;
    }
}
