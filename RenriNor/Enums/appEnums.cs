/*
 * Declares four enums with fixed integer values for recurrence patterns, message types, days of
 * the week and report types; only the report types carry Description attributes holding their
 * display text.
 */
namespace RenriNor.Enums
{
    /// <summary>
    /// Values start at 1 here and in the message and report enums, so a zero value matches no named
    /// member.
    /// </summary>
    public enum enumRecurrencePattern
    {
        Daily = 1,
        Weekly = 2,
        Monthly = 3,
        Yearly = 4
    }

    public enum enumMessageType
    {
        SuccessMsg = 1,
        ErrorMsg = 2,
        WarningMsg = 3
    }

    /// <summary>
    /// Numbering runs Sunday 0 to Saturday 6, the same as System.DayOfWeek, so casting between the
    /// two keeps the day.
    /// </summary>
    public enum enumDayOfWeek
    {
        Sunday = 0,
        Monday = 1,
        Tuesday = 2,
        Wednesday = 3,
        Thursday = 4,
        Friday = 5,
        Saturday = 6
    }

    public enum enumReportType
    {
        [System.ComponentModel.Description("All Event Report")]
        AllEvents = 1,
        [System.ComponentModel.Description("Events With Attendees")]
        EventsWithAttendees = 2,
        [System.ComponentModel.Description("Attendance By Period")]
        AttendanceByPeriod = 3,
        [System.ComponentModel.Description("Attendees And Events")]
        AttendeesAndEvents = 4,
        [System.ComponentModel.Description("Attendees With Events")]
        AttendeesWithEvents = 5
    }
}
