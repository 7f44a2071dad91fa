/*
 * Stores check-in and check-out records for attendees at event schedules in the eventAttendance
 * table. Single inserts and updates go through Dapper.Contrib with the BaseEventAttendance
 * mapping, the list insert writes new and changed rows in one transaction with plain SQL, and the
 * query methods count or fetch rows by schedule, attendee or event. Overloads taking a connection
 * string do the same work against that database instead of the default one. Every method opens and
 * disposes its own connection.
 */
using Dapper;
using Dapper.Contrib.Extensions;
using RenriNor.Model;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;

namespace RenriNor.EventAttendanceDB
{
    public class tblEventAttendance
    {
        #region Fields

        /// <summary>
        /// Table name concatenated into the hand-written SQL; the Dapper.Contrib calls take theirs
        /// from BaseEventAttendance.
        /// </summary>
        private static string TBL_NAME = "eventAttendance";

        #endregion


        #region Static Methods

        public static long insert(clsEventAttendance eventAttendance)
        {
            using (SQLiteConnection cnn = BaseDB.getDefaultConnection())
            {
                cnn.Open();
                // Passing the record as BaseEventAttendance means only that type's properties are
                // mapped; returns the new row's key.
                return cnn.Insert<BaseEventAttendance>(eventAttendance);
            }
        }

        public static long insert(string ConnStr, clsEventAttendance eventAttendance)
        {
            using (SQLiteConnection cnn = BaseDB.getDefaultConnection(ConnStr))
            {
                cnn.Open();
                return cnn.Insert<BaseEventAttendance>(eventAttendance);
            }
        }
        

        /// <summary>
        /// Saves a mixed list: items with ID 0 become new rows, items with ID above 0 have only
        /// TimeIn and TimeOut rewritten, and items with a negative ID match neither filter and are
        /// skipped. For three items with IDs 0, 0 and 7, the insert runs twice and the update once.
        /// </summary>
        public static void insert(List<clsEventAttendance> eventAttendance)
        {
            try
            {
                using (SQLiteConnection conn = BaseDB.getDefaultConnection())
                {
                    conn.Open();
                    // Both statements share this transaction, so the inserts and updates land
                    // together; if either throws, Commit is never reached and the uncommitted work
                    // is dropped when the connection is disposed.
                    var transaction = conn.BeginTransaction();
                    //new insert
                    conn.Execute("insert into " + TBL_NAME + "(EventID, AttendeeID, TimeIn, TimeOut, EventScheduleID) values(@EventID, @AttendeeID, @TimeIn, @TimeOut, @EventScheduleID)", eventAttendance.Where(x => x.ID == 0).ToList(), transaction);
                    // update existing one
                    conn.Execute("update " + TBL_NAME + " SET TimeIn = @TimeIn, TimeOut = @TimeOut WHERE ID = @ID ", eventAttendance.Where(x => x.ID > 0).ToList(), transaction);
                    // Dapper runs each statement once per list element, so an empty filtered list
                    // runs nothing.
                    transaction.Commit();
                }

            }
            catch (Exception)
            {
                throw;
            }
        }

        public static bool delete(long Id)
        {
            using (SQLiteConnection cnn = BaseDB.getDefaultConnection())
            {
                cnn.Open();
                // Removes one record by its ID; false when no row had it.
                return cnn.Execute("DELETE FROM " + TBL_NAME + " WHERE ID = @Id ", new { Id }) > 0;
            }
        }

        public static bool update(clsEventAttendance eventAttendance)
        {
            using (SQLiteConnection cnn = BaseDB.getDefaultConnection())
            {
                cnn.Open();
                // True when the row with the BaseEventAttendance key was updated.
                return cnn.Update<BaseEventAttendance>(eventAttendance);
            }
        }

        public static bool update(string ConnStr, clsEventAttendance eventAttendance)
        {
            using (SQLiteConnection cnn = BaseDB.getDefaultConnection(ConnStr))
            {
                cnn.Open();
                return cnn.Update<BaseEventAttendance>(eventAttendance);
            }
        }

        public static bool IsAlreadyCheckedIn(int eventScheduleID, long attendeeID)
        {
            using (SQLiteConnection cnn = BaseDB.getDefaultConnection())
            {
                cnn.Open();
                var strQuery = "SELECT COUNT(*) FROM " + TBL_NAME + " eat WHERE eat.EventScheduleID = @EventScheduleID AND eat.AttendeeID = @AttendeeID";
                var param = new
                {
                    EventScheduleID = eventScheduleID,
                    AttendeeID = attendeeID
                };
                // True when any record exists for this attendee on this schedule; all matching
                // rows are counted regardless of their TimeIn or TimeOut.
                return cnn.ExecuteScalar<long>(strQuery, param) > 0;
            }
        }

        public static clsEventAttendance getByAttendeeAndEventScheduleID(int eventScheduleID, long attendeeID)
        {
            try
            {
                var builder = new SqlBuilder();
                var param = new
                {
                    EventScheduleID = eventScheduleID,
                    AttendeeID = attendeeID
                };
                // ORDER BY ID DESC with FirstOrDefault below picks the record with the highest ID
                // if the attendee has several for the schedule, and null if there are none.
                var selector = builder.AddTemplate("SELECT * FROM " + TBL_NAME + " WHERE EventScheduleID = @EventScheduleID AND AttendeeID = @AttendeeID ORDER BY ID DESC", param);
                using (SQLiteConnection cnn = BaseDB.getDefaultConnection())
                {
                    cnn.Open();
                    return cnn.Query<clsEventAttendance>(selector.RawSql, selector.Parameters).FirstOrDefault();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public static clsEventAttendance getByAttendeeAndEventScheduleID(String ConnStr, int eventScheduleID, long attendeeID)
        {
            try
            {
                var builder = new SqlBuilder();
                var param = new
                {
                    EventScheduleID = eventScheduleID,
                    AttendeeID = attendeeID
                };
                var selector = builder.AddTemplate("SELECT * FROM " + TBL_NAME + " WHERE EventScheduleID = @EventScheduleID AND AttendeeID = @AttendeeID ORDER BY ID DESC", param);
                using (SQLiteConnection cnn = BaseDB.getDefaultConnection(ConnStr))
                {
                    cnn.Open();
                    // Same as the overload above, but on the database named by the connection
                    // string.
                    return cnn.Query<clsEventAttendance>(selector.RawSql, selector.Parameters).FirstOrDefault();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public static bool isAnyAttendanceExistsForEvent(int eventID)
        {
            var param = new
            {
                EventID = eventID
            };
            using (SQLiteConnection cnn = BaseDB.getDefaultConnection())
            {
                cnn.Open();
                var strQuery = "SELECT COUNT(*) FROM " + TBL_NAME + " WHERE EventID = @EventID";
                // True when any attendance row has this EventID.
                return cnn.ExecuteScalar<long>(strQuery, param) > 0;
            }
        }
        #endregion
    }
}
