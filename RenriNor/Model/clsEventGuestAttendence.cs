/*
 * Maps eventGuestAttendence rows, each recording a guest brought by a host attendee to an event
 * schedule and tied to an attendance row. The derived class adds no members.
 */
using Dapper.Contrib.Extensions;
using System;

namespace RenriNor.Model
{
    [Table("eventGuestAttendence")]
    public class BaseEventGuestAttendence : BaseDataModel
    {
        public long ID { get; set; }
        public int HostAttendeeID { get; set; }
        public int EventID { get; set; }
        public int EventScheduleID { get; set; }
        public int EventAttendenceId { get; set; }
        /// <summary>
        /// The guest's name and email are stored on this row itself rather than as an attendee
        /// record.
        /// </summary>
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string EmailAddress { get; set; }
        public DateTime CreatedOn { get; set; }
    }

    public class clsEventGuestAttendence : BaseEventGuestAttendence
    {}
}
