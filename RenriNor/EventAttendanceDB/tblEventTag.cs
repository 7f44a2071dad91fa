/*
 * Stores and reads links between events and tags in the eventTag table, and each call opens its
 * own connection. insert goes through Dapper.Contrib, which takes the table and key from
 * clsEventTag and returns the new key. delete removes every link of one event and reports whether
 * any existed. getTagsByEventID returns an event's links as a list.
 */
using Dapper;
using Dapper.Contrib.Extensions;
using RenriNor.EventAttendanceDB;
using RenriNor.Model;
using System.Collections.Generic;
using System.Linq;

namespace RenriNor.EventAttendanceDB
{

    public class tblEventTag
    {
        private static string TBL_NAME = "eventTag";
        public static long insert(clsEventTag eventTag)
        {
            using (var conn = BaseDB.getDefaultConnection())
            {
                conn.Open();
                return conn.Insert<clsEventTag>(eventTag);

            }
        }

        public static bool delete(long eventId)
        {
            using (var conn = BaseDB.getDefaultConnection())
            {
                conn.Open();
                // The table name is written literally here rather than taken from TBL_NAME.
                return conn.Execute("DELETE FROM eventTag WHERE EventId = @Id;", new { Id = eventId }) > 0;
            }
        }

        public static List<clsEventTag> getTagsByEventID(long eventID)
        {

            var builder = new SqlBuilder();
            var template = builder.AddTemplate("SELECT * FROM " + TBL_NAME + " WHERE EventID = @Id", new { Id = eventID });

            using (var conn = BaseDB.getDefaultConnection())
            {
                conn.Open();
                return conn.Query<clsEventTag>(template.RawSql, template.Parameters).ToList();
            }
        }
       
    }
}
