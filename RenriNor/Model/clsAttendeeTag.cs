/*
 * Maps the attendeeTag link table, which pairs an attendee ID with a tag ID.
 */
using Dapper.Contrib.Extensions;

namespace RenriNor.Model
{
    [Table("attendeeTag")]
    public class clsAttendeeTag
    {
        public long AttendeeID { get; set; }
        public int TagID { get; set; }
    }
}
