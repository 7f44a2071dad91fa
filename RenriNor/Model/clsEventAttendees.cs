/*
 * Combines an attendee, one event schedule and its attendance into a single flat object. It
 * inherits the attendee fields and photo handling from clsAttendee.
 */
using System;

namespace RenriNor.Model
{
    public class clsEventAttendees : clsAttendee
    {
        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }

        public int EventID { get; set; }

        /// <summary>
        /// EventAttendanceID, TimeIn and TimeOut are nullable, so the same shape also covers an
        /// attendee with no attendance row.
        /// </summary>
        public int? EventAttendanceID { get; set; }

        public int EventScheduleID { get; set; }

        // Event details
        public string EventName { get; set; }

        public string EventDescription { get; set; }

        public string EventOrganizer { get; set; }

        public string EventLocation { get; set; }

        public string EventSpeaker { get; set; }

        /// <summary>
        /// IsChecked and IsPresent are independent settable flags; neither is derived from TimeIn
        /// or TimeOut.
        /// </summary>
        public bool IsChecked { get; set; }
        public bool IsPresent { get; set; }
        public DateTime? TimeIn { get; set; }
        public DateTime? TimeOut { get; set; }

    }
}
