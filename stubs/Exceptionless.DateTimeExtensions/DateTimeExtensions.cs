// Stand-in for the Exceptionless.DateTimeExtensions package: the calendar boundary helpers the callers use.
// The callers compare period ends with these values and clamp them against plain dates (for example
// "start.AddYears(1).AddDays(-1).Date" in the client's bulk calculation dialog), so a boundary is a date
// at midnight, keeping the DateTime's Kind.
using System;

namespace Exceptionless.DateTimeExtensions
{
    public static class DateTimeExtensions
    {
        /// <summary>The first day of the date's month.</summary>
        public static DateTime StartOfMonth(this DateTime date)
        {
            return new DateTime(date.Year, date.Month, 1, 0, 0, 0, date.Kind);
        }

        /// <summary>The last day of the date's month.</summary>
        public static DateTime EndOfMonth(this DateTime date)
        {
            return new DateTime(date.Year, date.Month, DateTime.DaysInMonth(date.Year, date.Month), 0, 0, 0, date.Kind);
        }

        /// <summary>1 January of the date's year.</summary>
        public static DateTime StartOfYear(this DateTime date)
        {
            return new DateTime(date.Year, 1, 1, 0, 0, 0, date.Kind);
        }

        /// <summary>31 December of the date's year.</summary>
        public static DateTime EndOfYear(this DateTime date)
        {
            return new DateTime(date.Year, 12, 31, 0, 0, 0, date.Kind);
        }
    }
}
