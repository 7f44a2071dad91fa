/*
 * Reads and writes attendee tag rows through Dapper on a SQLite connection from
 * BaseDB.getDefaultConnection, opening a fresh connection for each call and disposing it on
 * return. Insert maps the tag object with Dapper.Contrib, while the deletes and the lookup run SQL
 * against the attendeeTag table filtered by AttendeeID.
 */
using RenriNor.Model;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using Dapper;
using Dapper.Contrib.Extensions;

namespace RenriNor.EventAttendanceDB
{
    public class tblAttendeeTag
    {

        public static long insertAttendeeTag(clsAttendeeTag attendeeTag)
        {
            try
            {
                using (SQLiteConnection cnn = BaseDB.getDefaultConnection())
                {
                    cnn.Open();
                    // Returns the key Dapper.Contrib reports for the new row; the catch below
                    // rethrows unchanged, so callers get the original exception and stack.
                    return cnn.Insert<clsAttendeeTag>(attendeeTag);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public static bool delete(long attendeeId)
        {
            using (SQLiteConnection cnn = BaseDB.getDefaultConnection())
            {
                cnn.Open();
                // Removes every tag of the attendee; true if at least one row went, false if the
                // attendee had none.
                return cnn.Execute("DELETE FROM attendeeTag WHERE AttendeeID = @Id;", new { Id = attendeeId }) > 0;
            }
        }


         public static IEnumerable<clsAttendeeTag> getByAttendeeId(long attendeeId)
        {
            try
            {
                var builder = new SqlBuilder();
                var selector = builder.AddTemplate("SELECT e.* FROM attendeeTag e /**where**/ ");
                builder.Where("e.AttendeeID = @AttendeeID", new { AttendeeID = attendeeId });
                using (SQLiteConnection cnn = BaseDB.getDefaultConnection())
                {
                    cnn.Open();
                    // Dapper buffers Query results by default, so the rows are read before the
                    // using block disposes the connection.
                    return cnn.Query<clsAttendeeTag>(selector.RawSql, selector.Parameters);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        
        public static bool deleteAll()
        {
            using (SQLiteConnection cnn = BaseDB.getDefaultConnection())
            {
                cnn.Open();
                // Clears the whole table; returns false when it was already empty.
                return cnn.Execute("DELETE FROM attendeeTag") > 0;
            }
        }



    }
}
