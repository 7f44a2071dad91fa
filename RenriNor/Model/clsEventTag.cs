/*
 * Maps the eventTag link table, which pairs an event ID with a tag ID.
 */
using Dapper.Contrib.Extensions;

namespace RenriNor.Model
{
    [Table("eventTag")]
    public class clsEventTag
    {
        public long EventId { get; set; }

        public int TagId { get; set; }
    }
}
