/*
 * Controls how a JSON property shows in a property grid: a short label is displayed in place of
 * the raw data.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Tracer.Serilog.Extensions;

namespace RenveFen.Helpers.PropertyEditor
{
	public class JsonDataTypeConverter : TypeConverter
	{
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			// Null, empty or whitespace-only values show "(empty)"; any other value shows the same
			// placeholder, whatever destinationType asks for.
			return string.IsNullOrWhiteSpace(value?.ToString()) ? "(empty)" : "(additional data - open to view)";
		}
	}
}
