/*
 * Formats DateTime parameters as strings using a caller-supplied format string. It checks a format
 * string by applying it to the current time.
 */
namespace RenveFen.Client.Helpers.Integration.Parameters
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;

    public class DateTimeParameterTypeProcessingObject : ParameterTypeProcessingObject<DateTime, string>
    {
        public override IEnumerable<string> ValidateFormatString(string formatString)
        {
            try
            {
                // The result is discarded; only whether formatting throws matters. Returning null
                // means no errors. Resolution uses the current culture, not the invariant one.
                DateTime.Now.ToString(formatString, System.Globalization.CultureInfo.InvariantCulture);

                return null;
            }
            catch
            {
                return new [] { formatString + " is not a valid date format string." };
            }
        }

        public override string ResolveParameter(DateTime target, string formatString)
        {
            return target.ToString(formatString);
        }

        protected override ParameterDisplayInfo InitialiseDisplayInfo()
        {
            return new ParameterDisplayInfo("Formatting...", "Date/Time formatting", textToInsert:":dd/MM/yyyy");
        }
    }
}
