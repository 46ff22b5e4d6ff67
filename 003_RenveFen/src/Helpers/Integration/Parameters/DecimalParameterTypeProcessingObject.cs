using System;
using System.Collections.Generic;
using System.Globalization;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Helpers.Integration.Parameters
{
    //-----------------------------------------------------------------------------
    // DecimalParameterTypeProcessingObject Object
    //-----------------------------------------------------------------------------
    /// <summary>
    /// Represents a decimal specific parameter type processing object.
    /// </summary>
    public class DecimalParameterTypeProcessingObject : ParameterTypeProcessingObject<decimal, string>
    {
        //-------------------------------------------------------------------
        // Global static variable(s)
        //-------------------------------------------------------------------

        private static LoggerAdapter _s_logWriter = LogManagerAdapter.GetLogger(typeof(DecimalParameterTypeProcessingObject));

        //-------------------------------------------------------------------
        // Instance function(s)
        //-------------------------------------------------------------------

        /// <summary>
        /// Resolves decimal parameters from the specified target using the specified format string.
        /// <para>The C#/RenveFen format string is used for resolution.</para>
        /// <para>Has the format:</para>
        /// <para>FormatSpecifier[Precision][&gt;CultureInfoIdentifier]</para>
        /// <para>i.e.: F2&gt;en-GB</para>
        /// <para>Defaults to using invariant culture format; for more information on format specifiers and 
        /// culture identifiers: see https://docs.microsoft.com/en-us/dotnet/classic/system.globalization.culturetypes?view=netframework-4.8
        /// </para>
        /// </summary>
        /// <param name="target">The target.</param>
        /// <param name="formatString">The format string.</param>
        /// <returns>
        /// The resolved parameter string.
        /// </returns>
        public override string ResolveParameter(decimal target, string formatString)
        {
            // Without a '>' the whole string is the .NET format specifier and the value is
            // formatted with the invariant culture, e.g. 1234.5m with "F2" gives "1234.50".
            var processedFormatString = formatString;
            var cultureInfo = CultureInfo.InvariantCulture;

            // The format string must not be null, since Contains would throw before any parsing
            // happens.
            if (formatString.Contains(">"))
            {
                // Attempt to extract the culture info portion of the format string.
                var formatStringParts = formatString.Split('>');

                // Only the first two parts of the split are used, so in "F2>en-GB>x" the trailing
                // ">x" is ignored. "F2>" gives an empty culture name, which GetCultureInfo
                // resolves to the invariant culture.
                processedFormatString = formatStringParts[0];

                // Attempt to set the culture info.
                cultureInfo = CultureInfo.GetCultureInfo(formatStringParts[1]);
            }

            // At this point we should have the processed format string and the culture info
            // setup. We now go and use this information to try and format the decimal value.
            return target.ToString(processedFormatString, cultureInfo);
        }

        /// <summary>
        /// Validates the specified format string.
        /// <para>The C#/RenveFen format string is used for validation.</para>
        /// <para>Defaults to using invariant culture format; for more information on format specifiers and 
        /// culture identifiers: see https://docs.microsoft.com/en-us/dotnet/classic/system.globalization.culturetypes?view=netframework-4.8
        /// </para>
        /// </summary>
        /// <param name="formatString">The format string.</param>
        /// <returns>
        /// A list of format string validation errors.
        /// </returns>
        public override IEnumerable<string> ValidateFormatString(string formatString)
        {
            // This repeats the parsing in ResolveParameter so that a string accepted here formats
            // the same way there. Keep the two methods in step when either one changes.
            try
            {
                var processedFormatString = formatString;
                var cultureInfo = CultureInfo.InvariantCulture;

                // A null format string throws here and is caught below, so it is reported as an
                // invalid format rather than thrown to the caller.
                if (formatString.Contains(">"))
                {
                    // Attempt to extract the culture info portion of the format string.
                    var formatStringParts = formatString.Split('>');

                    processedFormatString = formatStringParts[0];

                    // Attempt to set the culture info.
                    cultureInfo = CultureInfo.GetCultureInfo(formatStringParts[1]);
                }

                // At this point we should have the processed format string and the culture info
                // setup. We now go and use this information to try and format a decimal value.
                (1234567.8912345m).ToString(processedFormatString, cultureInfo);

                // Success returns null rather than an empty list, so callers must check for null
                // before enumerating the result.
                return null;
            }
            catch
            {
                // Every failure is turned into this one message: an unknown culture name, a bad
                // specifier and null input all look the same to the caller.
                return new[]{$"{formatString} is not a valid number format string."};
            }
        }

        /// <summary>
        /// The last argument ":0.00" is shown as the example format for this parameter type.
        /// </summary>
        protected override ParameterDisplayInfo InitialiseDisplayInfo()
        {
            return new ParameterDisplayInfo(
                "Formatting...",
                "Decimal number formatting",
                null,
                ":0.00");
        }
    } //Cls
} //NSpc
