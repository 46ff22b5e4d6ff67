/*
 * Marks a property with a row offset and a column offset, which ExcelReportItem reads to learn
 * whether the property has a position.
 */
using System;
using Serilog;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data.Reporting;

public class OffsetPositionAttribute : Attribute
{
    private static readonly LoggerAdapter Log = LogManagerAdapter.GetLogger(typeof(OffsetPositionAttribute));
    private readonly int _columnOffset;
    private readonly int _rowOffset;

    /// <summary>
    /// The row offset comes first and the column offset second. Both values are stored exactly as
    /// given, including negatives.
    /// </summary>
    public OffsetPositionAttribute(int rowOffset, int columnOffset)
    {
        _rowOffset = rowOffset;
        _columnOffset = columnOffset;
    }

    public int RowOffset => _rowOffset;
    public int ColumnOffset => _columnOffset;
}
