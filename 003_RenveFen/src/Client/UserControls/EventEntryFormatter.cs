/*
 * Renders a value as the Description text of the matching EventEntry enum member, which EnumsNET
 * parses from the value's string form; any format string is rejected.
 */
using EnumsNET;
using RenveFen.Framework.Model.Entities;

using System;


namespace RenveFen.Client.UserControls {
    public class EventEntryFormatter : IFormatProvider, ICustomFormatter {

        public string Format(string format, object arg, IFormatProvider formatProvider) {
            if (!string.IsNullOrWhiteSpace(format)) {
                throw new ArgumentException("This formatter does not accept format parameters.");
            }

            // The value is parsed from its string form, so an EventEntry itself or a string naming
            // a member can be passed.
            if (!Enums.TryParse(arg.ToString(), out ControlledForeignCompanyHistory.EventEntry entry)) {
                throw new ArgumentException("Value cannot be parsed as an ActionEntry.");
            }

            return entry.AsString(EnumFormat.Description);
        }

        public object GetFormat(Type formatType) {
            return this;
        }
    }
}
