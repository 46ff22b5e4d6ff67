// Stand-in for the FluentDateTime package: calendar helpers the RenveFen client calls. Beginnings are midnight of the
// first day; ends are the last tick of the period (callers take .Date when they want the plain last day).
using System;

namespace FluentDateTime
{
    public static class DateTimeExtensions
    {
        public static DateTime BeginningOfMonth(this DateTime date)
        {
            return new DateTime(date.Year, date.Month, 1, 0, 0, 0, date.Kind);
        }

        public static DateTime EndOfMonth(this DateTime date)
        {
            return date.BeginningOfMonth().AddMonths(1).AddTicks(-1);
        }

        public static DateTime BeginningOfYear(this DateTime date)
        {
            return new DateTime(date.Year, 1, 1, 0, 0, 0, date.Kind);
        }

        public static DateTime EndOfYear(this DateTime date)
        {
            return date.BeginningOfYear().AddYears(1).AddTicks(-1);
        }

        /// <summary>The same day and time one month later (clamped to the month's last day).</summary>
        public static DateTime NextMonth(this DateTime date)
        {
            return date.AddMonths(1);
        }

        /// <summary>The same day and time one month earlier (clamped to the month's last day).</summary>
        public static DateTime PreviousMonth(this DateTime date)
        {
            return date.AddMonths(-1);
        }
    }
}
