/*
 * Formats DateTime parameters as strings, checking a format string by trial formatting.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using RenveFen.Tracer.Serilog.Attributes;

namespace RenveFen.Helpers.Integration.Parameters
{
	[TraceRoot]
	public class DateTimeParameterTypeProcessingObject : ParameterTypeProcessingObject<DateTime, string>
	{
		public override IEnumerable<string> ValidateFormatString(string formatString)
		{
			try
			{
				// Any exception from formatting the current time marks the format invalid; a null
				// return means no errors.
				var _ = DateTime.Now.ToString(formatString, CultureInfo.InvariantCulture);

				return null;
			}
			catch
			{
				return new[] { formatString + " is not a valid date format string." };
			}
		}

		public override string ResolveParameter(DateTime target, string formatString)
		{
			// Formats with the current culture, unlike the invariant culture used in validation.
			return target.ToString(formatString);
		}

		protected override ParameterDisplayInfo InitialiseDisplayInfo()
		{
			return new ParameterDisplayInfo("Formatting...", "Date/Time formatting", null, ":dd/MM/yyyy");
		}
	}
}
