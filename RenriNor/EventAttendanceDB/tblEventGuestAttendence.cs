/*
 * Records guests brought by a host attendee to an event schedule and reports how often a host
 * brings guests. add writes a row through the BaseEventGuestAttendence mapping, getCounts fills
 * two ref counters from COUNT queries on one connection, and GetGuestList returns a host's guests
 * for a schedule, highest ID first. Methods without a connection string use the default connection
 * from BaseDB.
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
    public class tblEventGuestAttendence
    {
        #region Fields

        private static string TBL_NAME = "eventGuestAttendence";

        #endregion


        #region Static Methods

        public static long add(clsEventGuestAttendence eventGuestAttendence)
        {
            using (SQLiteConnection cnn = BaseDB.getDefaultConnection())
            {
                cnn.Open();
                // Returns the new row's key; columns come from BaseEventGuestAttendence, not the
                // derived type.
                return cnn.Insert<BaseEventGuestAttendence>(eventGuestAttendence);
            }
        }

        public static long add(string ConnStr, clsEventGuestAttendence eventGuestAttendence)
        {
            using (SQLiteConnection cnn = BaseDB.getDefaultConnection(ConnStr))
            {
                cnn.Open();
                return cnn.Insert<BaseEventGuestAttendence>(eventGuestAttendence);
            }
        }

        #region Test

        /// <summary>
        /// Writes its results into the ref arguments instead of returning them: TotalMemberYear
        /// counts the host's guest rows created in the current calendar year, TotalMemberVisit only
        /// those for this event and schedule created today. The same param object feeds both
        /// queries, and the first ignores EventId and EventScheduleID.
        /// </summary>
        public static void getCounts(String ConnStr, long hostAttendeeID, long eventId, long eventSchId, ref long TotalMemberYear, ref long TotalMemberVisit)
        {
            try
            {
                var builder = new SqlBuilder();
                var param = new
                {
                    HostAttendeeID = hostAttendeeID,
                    EventId = eventId,
                    EventScheduleID = eventSchId
                };
                // strftime with no time value uses the current moment, in UTC, so the year of
                // CreatedOn is compared with the current year.
                var strQuery = string.Format("SELECT COUNT(*) FROM {0} WHERE HostAttendeeID = @HostAttendeeID and strftime('%Y',CreatedOn) = strftime('%Y')", TBL_NAME);
                var selector = builder.AddTemplate(strQuery);
                using (SQLiteConnection cnn = BaseDB.getDefaultConnection(ConnStr))
                {
                    cnn.Open();
                    TotalMemberYear = cnn.ExecuteScalar<long>(selector.RawSql, param);

                    // Both sides are formatted as YYYY-MM-DD strings, so only rows whose CreatedOn
                    // falls on the current day match, on top of the host, event and schedule
                    // filters.
                    strQuery = string.Format("SELECT COUNT(*) FROM {0} WHERE HostAttendeeID = @HostAttendeeID  and EventId = @EventId and EventScheduleID = @EventScheduleID and strftime('%Y-%m-%d')=strftime('%Y-%m-%d',CreatedOn)", TBL_NAME);
                    selector = builder.AddTemplate(strQuery);
                    TotalMemberVisit = cnn.ExecuteScalar<long>(selector.RawSql, param);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public static List<clsEventGuestAttendence> GetGuestList(int eventScheduleID, long attendeeID)
        {
            try
            {
                var builder = new SqlBuilder();
                var param = new
                {
                    EventScheduleID = eventScheduleID,
                    AttendeeID = attendeeID
                };
                var strQuery = string.Format("SELECT * FROM {0} WHERE EventScheduleID = @EventScheduleID AND HostAttendeeID = @AttendeeID ORDER BY ID DESC", TBL_NAME);
                var selector = builder.AddTemplate(strQuery, param);
                using (SQLiteConnection cnn = BaseDB.getDefaultConnection())
                {
                    cnn.Open();
                    // Returns an empty list, not null, when the host has no guests for the
                    // schedule.
                    return cnn.Query<clsEventGuestAttendence>(selector.RawSql, selector.Parameters).ToList();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        #endregion


        #endregion
    }
}
