/*
 * Formats decimal values as text using a format string that may name a culture after a '>'
 * separator, and checks such format strings by formatting a sample value. Both methods split the
 * format string the same way. The text before the first '>' is the .NET numeric format and the
 * next segment is the culture name. Without a '>' the invariant culture is used.
 */
using System;
using System.Collections.Generic;

using RenveFen.Tracer.Serilog.Adapters;

using System.Globalization;

using Tuple = System.Tuple;

namespace RenveFen.Client.Helpers.Integration.Parameters
{
    public class DecimalParameterTypeProcessingObject : ParameterTypeProcessingObject<decimal, string>
    {
        public override string ResolveParameter(decimal target, string formatString)
        {
            var formatStringWithoutCulture = formatString;
            var culture = CultureInfo.InvariantCulture;
            // For example, "N2>fr-FR" formats with "N2" under fr-FR, while "0.00" alone uses the
            // invariant culture; any segments after a second '>' are ignored.
            if (formatString.Contains(">"))
            {
                var components = formatString.Split(new [] { '>' });
                formatStringWithoutCulture = components[0];
                culture = CultureInfo.GetCultureInfo(components[1]);
            }

            return target.ToString(formatStringWithoutCulture, culture);
        }

        public override IEnumerable<string> ValidateFormatString(string formatString)
        {
            try {
                var formatStringWithoutCulture = formatString;
                var culture = CultureInfo.InvariantCulture;
                if (formatString.Contains(">")) {
                    var components = formatString.Split(new [] { '>' });
                    formatStringWithoutCulture = components[0];
                    culture = CultureInfo.GetCultureInfo(components[1]);
                }

                // The sample value is formatted only to trigger an exception for a bad format or
                // an unknown culture name, and the result is discarded.
                1234567.8912345m.ToString(formatStringWithoutCulture, culture);
                // Null means the format string is valid; any exception instead yields a
                // one-element list of error messages.
                return null;
            }
            catch {
                return new string[] { formatString + " is not a valid number format string." };
            }
        }

        protected override ParameterDisplayInfo InitialiseDisplayInfo()
        {
            return new ParameterDisplayInfo("Formatting...", "Decimal number formatting", null, ":0.00");
        }
    }
}
