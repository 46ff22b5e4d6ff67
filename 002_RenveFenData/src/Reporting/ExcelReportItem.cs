/*
 * Wraps one reflected property with the reporting attributes read from it once in the constructor:
 * a row and column offset, an Editable setting and an optional value converter. Later reads go
 * through the cached fields and never repeat the reflection lookups.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using DevExpress.Spreadsheet;
using Serilog;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data.Reporting;

public class ExcelReportItem
{
    private static readonly LoggerAdapter Log = LogManagerAdapter.GetLogger(typeof(ExcelReportItem));

    private readonly PropertyInfo _property;
    private readonly OffsetPositionAttribute? _offsetPosition;
    private readonly EditableAttribute? _editable;
    private readonly ReportingTypeConverter? _typeConverter;

    public ExcelReportItem(PropertyInfo property)
    {
        _property = property;

        _offsetPosition = property.GetCustomAttribute<OffsetPositionAttribute>();
        _editable = property.GetCustomAttribute<EditableAttribute>();

        // When this attribute is present, a converter is created from its TypeConverter type. The
        // `as` cast leaves the field null if that type is not a ReportingTypeConverter.
        var typeConverterAttribute = property.GetCustomAttribute<ReportingTypeConverterAttribute>();
        if (typeConverterAttribute != null)
        {
            _typeConverter = Activator.CreateInstance(typeConverterAttribute.TypeConverter) as ReportingTypeConverter;
        }
    }

    public PropertyInfo Property => _property;
    /// <summary>
    /// Typed as non-null, but it returns null when the property has no OffsetPositionAttribute, so
    /// check HasPosition before using it.
    /// </summary>
    public OffsetPositionAttribute OffsetPosition => _offsetPosition!;
    public EditableAttribute? Editable => _editable;
    public ReportingTypeConverter? TypeConverter => _typeConverter;

    /// <summary>
    /// True only when the property carries an OffsetPositionAttribute.
    /// </summary>
    public bool HasPosition => OffsetPosition != null;
}
