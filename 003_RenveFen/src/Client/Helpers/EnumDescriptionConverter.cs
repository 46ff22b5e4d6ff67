/*
 * Converts enum values to and from the text of their Description attribute, using EnumsNET to look
 * up and parse descriptions for the enum type given at construction.
 */
using EnumsNET;
using System;
using System.ComponentModel;
using System.Globalization;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Helpers
{
    public class EnumDescriptionConverter : EnumConverter
    {
        private static LoggerAdapter _logger = LogManagerAdapter.GetLogger(typeof(EnumDescriptionConverter));

        private readonly Type _enumType;

        public EnumDescriptionConverter(Type type)
            : base(type)
        {
            this._enumType = type;
        }

        /// <summary>
        /// Only string is accepted as a target, so any other conversion is reported as unsupported.
        /// </summary>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destType)
        {
            return destType == typeof(string);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, Object value, Type destType)
        {
            // A null value passes through as null instead of being formatted.
            return value == null ? null : Enums.AsString(this._enumType, value, EnumFormat.Description);
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type srcType)
        {
            return srcType == typeof(string);
        }

        public override Object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, Object value)
        {
            // Matching is case-sensitive because ignoreCase is false, so the text must equal a
            // description exactly.
            return value == null ? null : Enums.Parse(this._enumType, value.ToString(), false, EnumFormat.Description);
        }
    }
}
