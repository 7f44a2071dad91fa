/*
 * Maps eventSchedule rows, each one timed run of an event. clsEventSchedule extends them with
 * event details, selection state, a click handler and attendee counts for display.
 */
using Dapper.Contrib.Extensions;
using System;

namespace RenriNor.Model
{
    [Table("eventSchedule")]
    public class BaseEventSchedule : BaseDataModel
    {
        public int ID { get; set; }
        public int EventID { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
    }

    public class clsEventSchedule : BaseEventSchedule
    {
        public bool IsSelected { get; set; }

        public string EventName { get; set; }
        /// <summary>
        /// Shows only the 12-hour start time and the name, for example "09:30 AM: Orientation"; no
        /// date is included.
        /// </summary>
        public string EventNameWithDate { get { return StartTime.ToString("hh:mm tt") + ": " + EventName; } }
        public string EventDescription { get; set; }
        public string EventLocation { get; set; }
        public string EventOrganizer { get; set; }
        public string EventSpeaker { get; set; }

        public  EventHandler ClickHandler { get; set; }

        /// <summary>
        /// Both counts start at 0 and are assigned by callers; nothing here computes them.
        /// </summary>
        public int PresentAttendeesCount { get; set; } = 0;

        public int AllowedAttendeesCount { get; set; } = 0;

    }
}
