/*
 * Counts calendar-month steps between two dates from year and month alone.
 */
using System;

namespace RenveFen.Data
{
    public static class DateDifferenceCalculator
    {
        public static int CalculateMonthsDifference(DateTime startDate, DateTime endDate)
        {
            // Equal dates pass this check and give 0.
            if (startDate > endDate)
            {
                throw new ArgumentException("Start date cannot be after the end date.");
            }

            // Days are ignored: Jan 31 to Feb 1 gives 1, but Jan 1 to Jan 31 gives 0.
            int yearsDifference = endDate.Year - startDate.Year;
            int monthsDifference = endDate.Month - startDate.Month;

            // Calculate the total months difference
            int totalMonths = yearsDifference * 12 + monthsDifference;

            return totalMonths;
        }
    }
}
