/*
 * Models events and their recurrence settings. BaseEvent maps the event table with schedule,
 * recurrence and option columns. clsEvent adds schedule times and an end-by flag. Two small
 * classes hold recurrence pattern and recurring type rows, but only clsRecurrencePattern carries a
 * table attribute.
 */
using Dapper.Contrib.Extensions;
using System;

namespace RenriNor.Model
{
    [Table("event")]
    public class BaseEvent : BaseDataModel
    {
        /// <summary>
        /// Starts at 1 rather than 0 for new instances; a loaded value replaces it.
        /// </summary>
        public int RepeateAfter { get; set; } = 1;

        public int ID { get; set; }

        public string EventName { get; set; }
        public string Description { get; set; }
        public string Location { get; set; }
        public string Organizer { get; set; }
        public string Speaker { get; set; }
        public string Status { get; set; }
        public DateTime StartDate { get; set; } 
        public DateTime EndDate { get; set; }
        /// <summary>
        /// EndByDate, RecurringTypeID, LoginTime and DepartmentID are nullable and can hold null,
        /// while the other ints default to 0.
        /// </summary>
        public DateTime? EndByDate { get; set; }
        public bool IsClosed { get; set; }
        public bool IsAllDayEvent { get; set; }
        public bool AllowCheckout { get; set; }
        public bool IsRecurringEvent { get; set; }
        public bool IsEndAfterOccurrences { get; set; }
        public int RecurrencePatternID { get; set; }
        public int? RecurringTypeID { get; set; }
        public int EndAfterOccurrences { get; set; }
        public int? LoginTime { get; set; }
        public int? DepartmentID { get; set; }
        public bool IsOnDateOfEachMonth { get; set; }
        public string DaysOfWeek { get; set; }

        public bool AllowGuest { get; set; }

        public bool PrintReceipt { get; set; }
    }
    public class clsEvent: BaseEvent
    {
        /// <summary>
        /// These properties are declared only on clsEvent, which carries no table attribute of its
        /// own.
        /// </summary>
        public bool IsEndByDate { get; set; }
        public DateTime? ScheduleStartTime { get; set; }
        public DateTime? ScheduleEndTime { get; set; }
        private clsEventTag eventTag = new clsEventTag();

    }
    /// <summary>
    /// Maps recurrencePattern rows, each an ID and its text.
    /// </summary>
    [Table("recurrencePattern")]
    public class clsRecurrencePattern
    {
        public int ID { get; set; }
        public string RecurrencePattern { get; set; }
    }
    /// <summary>
    /// Unlike clsRecurrencePattern, this class has no table attribute.
    /// </summary>
    public class clsRecurringType
    {
        public int ID { get; set; }
        public string RecurringType { get; set; }
    }
}
