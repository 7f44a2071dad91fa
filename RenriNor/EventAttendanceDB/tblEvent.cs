/*
 * Event persistence over SQLite via Dapper: add and update write a clsEvent through the BaseEvent
 * mapping, delete removes by ID, and the getters read events and recurrence patterns. Each call
 * takes its own connection from BaseDB.getDefaultConnection and disposes it before returning. The
 * getById overload with a connection string reaches a database other than the default one.
 */
using Dapper;
using Dapper.Contrib.Extensions;
using RenriNor.Model;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;

namespace RenriNor.EventAttendanceDB
{
    public class tblEvent
    {
        private static string TBL_NAME = "event";

        #region Static Methods

        public static long add(clsEvent objEvent)
        {
            using (SQLiteConnection cnn = BaseDB.getDefaultConnection())
            {
                cnn.Open();
                // Typing the call as BaseEvent makes Dapper.Contrib take table and columns from
                // BaseEvent, so members only clsEvent declares are not written. Returns the new
                // row's key.
                return cnn.Insert<BaseEvent>(objEvent);
            }
        }

        public static bool update(clsEvent objEvent)
        {
            using (SQLiteConnection cnn = BaseDB.getDefaultConnection())
            {
                cnn.Open();
                // Same BaseEvent mapping as add; true only when the row with that key was updated.
                return cnn.Update<BaseEvent>(objEvent);
            }
        }

        public static bool delete(long eventId)
        {
            using (SQLiteConnection cnn = BaseDB.getDefaultConnection())
            {
                cnn.Open();
                // Returns false when no event has that ID.
                return cnn.Execute("DELETE FROM event WHERE ID = @Id;", new { Id = eventId }) > 0;
            }
        }
        
        public static IEnumerable<clsRecurrencePattern> getAllRecurringPattern()
        {
            var builder = new SqlBuilder();
            var selector = builder.AddTemplate("SELECT * FROM recurrencePattern");
            using (SQLiteConnection cnn = BaseDB.getDefaultConnection())
            {
                // Dapper opens the closed connection itself and buffers the rows before the
                // connection is disposed.
                return cnn.Query<clsRecurrencePattern>(selector.RawSql, selector.Parameters);
            }
        }

        public static clsEvent getById(int id)
        {
            var builder = new SqlBuilder();
            var selector = builder.AddTemplate("SELECT * FROM " + TBL_NAME + " WHERE ID = @Id", new { Id = id });
            using (SQLiteConnection cnn = BaseDB.getDefaultConnection())
            {
                cnn.Open();
                // FirstOrDefault gives null when no event has the ID.
                return cnn.Query<clsEvent>(selector.RawSql, selector.Parameters).FirstOrDefault();
            }
        }

        #region test

        public static clsEvent getById(string ConnString, int id)
        {
            var builder = new SqlBuilder();
            var selector = builder.AddTemplate("SELECT * FROM " + TBL_NAME + " WHERE ID = @Id", new { Id = id });
            // Same lookup as the other overload, but the connection comes from the given
            // connection string.
            using (SQLiteConnection cnn = BaseDB.getDefaultConnection(ConnString))
            {
                cnn.Open();
                return cnn.Query<clsEvent>(selector.RawSql, selector.Parameters).FirstOrDefault();
            }
        }

        #endregion


        #endregion


        #region Public Methods

        public static IEnumerable<clsEvent> getAllEvents()
        {
            var builder = new SqlBuilder();
            var selector = builder.AddTemplate("SELECT * FROM event");
            using (SQLiteConnection cnn = BaseDB.getDefaultConnection())
            {
                // Reads every event without a filter; empty when the table has none.
                return cnn.Query<clsEvent>(selector.RawSql, selector.Parameters);
            }
        }
        #endregion
    }
}
