using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using RenveFen.Data.DTO.CFC;
using RenveFen.Tracer;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.UserControls.Calculations;

/// <summary>
/// Provides functionality to identify disabled dates for a date editor based on specific use cases,
/// including prevention of duplicate actions on the same date as existing events.
/// </summary>
/// <remarks>
/// This class is typically used in scenarios that require prevention of user actions
/// on dates which are not allowed to be modified, such as when creating or editing
/// records with date-based business rules.
/// </remarks>
public class CfcDisabledDateProvider(
    IEnumerable<ControlledForeignCompanyHistoryEntry> historyEntries,
    DateTime? existingDate = null) : ICalendarDisabledDateProvider
{
    private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(CfcDisabledDateProvider));

    /// <summary>
    /// Determines whether a specified date is disabled for a date editor based on specific rules.
    /// </summary>
    /// <param name="date">The date to check for being disabled.</param>
    /// <param name="view">The calendar view type that determines how dates are displayed.</param>
    /// <returns>True if the specified date is disabled; otherwise, false.</returns>
    public bool IsDisabledDate(DateTime date, DateEditCalendarViewType view)
    {
        using (logger.Track(level: 1, date, view))
        {
            try
            {
                // The date already stored on the record being edited stays selectable even if a
                // history entry falls on it, so an edit can keep its own date.
                if (existingDate.HasValue &&
                    existingDate.Value.Date == date.Date)
                    return false;

                // Only the calendar day counts and times of day are ignored. An empty history
                // disables no date, and the sequence is enumerated again on every call.
                return historyEntries.Any(x => x.ActionDate.Date == date.Date);
            }
            catch (Exception exception)
            {
                logger.LogException(exception, level: 1);
                throw;
            }
        }
    }
}
