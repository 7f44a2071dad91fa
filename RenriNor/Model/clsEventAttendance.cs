/*
 * Maps eventAttendance rows, which link an attendee to one schedule of an event with a check-in
 * time and an optional check-out time. clsEventAttendance adds no members.
 */
using Dapper.Contrib.Extensions;
using System;

namespace RenriNor.Model
{
    [Table("eventAttendance")]
    public class BaseEventAttendance : BaseDataModel
    {
        public int ID { get; set; }

        public int EventID { get; set; }

        public int AttendeeID { get; set; }

        public int EventScheduleID { get; set; }

        public DateTime TimeIn { get; set; }

        /// <summary>
        /// Nullable, so a row can exist with only TimeIn set.
        /// </summary>
        public DateTime? TimeOut { get; set; }
    }

    public class clsEventAttendance : BaseEventAttendance
    { }
}
