/*
 * Reads and writes the eventSchedule table through Dapper, and each method opens its own
 * connection from BaseDB and disposes it on return. The list queries join event, split each row
 * into a clsEventSchedule part and a clsEvent part, and copy the event's name, description and
 * location onto the schedule. A dictionary keyed on schedule ID keeps one object per schedule, and
 * its values are returned. Time filters compare stored text timestamps with SQLite date functions,
 * either against the local clock or against caller dates formatted as yyyy-MM-dd or yyyy-MM-dd
 * HH:mm:ss. The paged count uses the same window and name filter as listEventSchedules, so it
 * gives that list's total.
 */
using Dapper;
using Dapper.Contrib.Extensions;
using RenriNor.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RenriNor.EventAttendanceDB
{

    public class tblEventSchedule
    {
        /// <summary>
        /// Most methods splice this name into their SQL, but the join queries write eventSchedule
        /// out in full, so renaming the table means changing both.
        /// </summary>
        private static string TBL_NAME = "eventSchedule";

        /// <summary>
        /// Dapper runs the insert once for each list item, all inside one transaction, so the rows
        /// become visible together at Commit. If any row throws, Commit is not reached and none of
        /// the rows is committed. An empty list commits an empty transaction.
        /// </summary>
        public static void insert(List<clsEventSchedule> eventSchedule)
        {
            try
            {
                using (var conn = EventAttendanceDB.BaseDB.getDefaultConnection())
                {
                    conn.Open();
                    var transaction = conn.BeginTransaction();
                    conn.Execute(@"insert into " + TBL_NAME + "(EventID, StartTime, EndTime) values(@EventID, @StartTime, @EndTime)", eventSchedule, transaction: transaction);
                    transaction.Commit();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Sets the new EndTime only on schedules of the event whose StartTime..EndTime range holds
        /// the current local time, with both ends inclusive under BETWEEN. Finished and future
        /// schedules are left alone. If no schedule is running, zero rows change and no error is
        /// raised.
        /// </summary>
        public static void updateEndTimeForOngoingSchedule(long eventId, DateTime endDt)
        {
            try
            {
                using (var conn = EventAttendanceDB.BaseDB.getDefaultConnection())
                {
                    conn.Open();
                    // datetime('now','localtime') yields yyyy-MM-dd HH:mm:ss text, and BETWEEN
                    // compares it with the stored values as strings, so stored times must use that
                    // layout to order correctly.
                    conn.Execute("update " + tblEventSchedule.TBL_NAME + " set EndTime = @EndTime where EventID = @EventID AND datetime('now','localtime') BETWEEN StartTime AND EndTime", new { EventID = eventId , EndTime = endDt});
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Deletes every schedule of the event. Returns true when at least one row went, and false
        /// when the event had none.
        /// </summary>
        public static bool delete(long eventId)
        {
            using (var conn = BaseDB.getDefaultConnection())
            {
                conn.Open();
                return conn.Execute("DELETE FROM " + tblEventSchedule.TBL_NAME + " WHERE EventID = @Id", new { Id = eventId }) > 0;
            }
        }


        /// <summary>
        /// Deletes only schedules that start strictly after the current local time, so past and
        /// running schedules stay. Wrapping StartTime in datetime() normalises the stored text
        /// before the comparison.
        /// </summary>
        public static bool deleteSchedulesStartingInFuture(long eventId)
        {
            using (var conn = BaseDB.getDefaultConnection())
            {
                conn.Open();
                return conn.Execute("DELETE FROM " + tblEventSchedule.TBL_NAME + " WHERE EventID = @Id AND datetime(StartTime)> datetime('now','localtime')", new { Id = eventId }) > 0;
            }
        }

        /// <summary>
        /// Returns schedules of Active events whose start falls on the calendar day of date. The
        /// yyyy-MM-dd format drops the time of date, and date() drops the time of StartTime. A
        /// schedule running past midnight is listed only on its start day, because EndTime is not
        /// checked.
        /// </summary>
        public static IEnumerable<clsEventSchedule> getDailyEventSchedule(DateTime date)
        {
            var builder = new SqlBuilder();
            var dateFormatted = date.ToString("yyyy-MM-dd");
            

            var template = builder.AddTemplate($"Select es.*, e.* " +
                                                "FROM eventSchedule es JOIN event e ON es.EventID = e.ID " +
                                                "/**where**/ ");

            builder.Where($"e.Status = 'Active'");
            builder.Where("date(es.StartTime) = '" + dateFormatted + "'");

            using (var conn = BaseDB.getDefaultConnection())
            {
                conn.Open();
                var lookup = new Dictionary<long, clsEventSchedule>();
                // splitOn names the ID column where Dapper starts filling clsEvent, which sits
                // after the es.* columns. The Query result itself is ignored, because the lambda
                // already fills the lookup.
                conn.Query<clsEventSchedule, clsEvent, clsEventSchedule>(template.RawSql,
                    (es, e) =>
                    {
                        clsEventSchedule existingEventSchedule;

                        // A schedule ID already in the lookup is returned as is, so its event
                        // fields come from the first joined row seen for it.
                        if (!lookup.TryGetValue(es.ID, out existingEventSchedule))
                        {
                            // When Dapper yields no event object, the schedule is still kept, with
                            // its event fields left unset.
                            if (e != null)
                            {
                                es.EventName = e.EventName;
                                es.EventDescription = e.Description;
                                es.EventLocation = e.Location;
                            }

                            lookup.Add(es.ID, existingEventSchedule = es);
                        }

                        return existingEventSchedule;
                    }, template.Parameters, splitOn: "ID,ID");

                // Query buffers by default, so every row is mapped before the connection is
                // disposed and the values stay usable afterwards.
                return lookup.Values;
            }
        }

        /// <summary>
        /// Keeps schedules whose start day is on or after startDate and whose end day is on or
        /// before endDate, so a schedule crossing either boundary is left out. Unlike the daily
        /// query, it does not filter on event Status.
        /// </summary>
        public static IEnumerable<clsEventSchedule> getMonthwiseEventSchedule(DateTime startDate, DateTime endDate)
        {
            var builder = new SqlBuilder();
            var startDateFormatted = startDate.ToString("yyyy-MM-dd");
            var endDateFormatted = endDate.ToString("yyyy-MM-dd");

            var template = builder.AddTemplate($"Select Distinct es.*, e.* " +
                                                "FROM eventSchedule es JOIN event e ON es.EventID = e.ID " +
                                                "/**where**/ ");

            builder.Where("date(es.StartTime) >= '" + startDateFormatted + "' AND date(es.EndTime) <= '" + endDateFormatted + "'");
            


            using (var conn = BaseDB.getDefaultConnection())
            {
                conn.Open();
                var lookup = new Dictionary<long, clsEventSchedule>();
                conn.Query<clsEventSchedule, clsEvent, clsEventSchedule>(template.RawSql,
                    (es, e) =>
                    {
                        clsEventSchedule existingEventSchedule;

                        if (!lookup.TryGetValue(es.ID, out existingEventSchedule))
                        {
                            if (e != null)
                            {
                                es.EventName = e.EventName;
                                es.EventDescription = e.Description;
                                es.EventLocation = e.Location;
                            }

                            lookup.Add(es.ID, existingEventSchedule = es);
                        }

                        return existingEventSchedule;
                    }, template.Parameters, splitOn: "ID,ID");

                return lookup.Values;
            }
        }





        /// <summary>
        /// Lists schedules whose StartTime lies within fromDate..toDate, with both ends inclusive
        /// to the second. It can be narrowed to event names containing filterValue, and it is
        /// ordered by event name and paged. The two computed count columns sit before e.*, so they
        /// fall into the schedule part of the split.
        /// </summary>
        public static IEnumerable<clsEventSchedule> listEventSchedules(DateTime fromDate, DateTime toDate, string filterValue, int pageNum, int pageSize)
        {
            var builder = new SqlBuilder();

            // AllowedAttendeesCount adds the event department's attendees, plus tagged attendees
            // outside that department, plus every attendee when the event has neither.
            // PresentAttendeesCount counts distinct attendees recorded for this schedule. A
            // pageSize of 0 drops LIMIT and OFFSET; otherwise OFFSET is added from page 2, e.g.
            // pageNum 3 with pageSize 20 skips 40 rows.
            var template = builder.AddTemplate($@"Select DISTINCT es.*, COUNT(DISTINCT eat.AttendeeID) AS PresentAttendeesCount, ((SELECT COUNT (Distinct a.ID) FROM attendee a WHERE a.DepartmentID = e.DepartmentID) +(SELECT COUNT(DISTINCT at.AttendeeID) FROM attendeeTag at INNER JOIN eventTag et ON et.TagID = at.TagID WHERE et.EventID = es.EventID AND at.AttendeeID NOT IN(SELECT a.ID FROM attendee a WHERE a.DepartmentID = e.DepartmentID)) + (SELECT COUNT(att.ID) FROM attendee att WHERE(SELECT COUNT(DISTINCT at.AttendeeID) FROM attendeeTag at INNER JOIN eventTag et ON et.TagID = at.TagID WHERE et.EventID = es.EventID) = 0 AND (SELECT COUNT(Distinct a.ID) FROM attendee a WHERE a.DepartmentID = e.DepartmentID) = 0)) AS AllowedAttendeesCount, e.*
                                                FROM eventSchedule es JOIN event e ON es.EventID = e.ID
                                                LEFT JOIN eventAttendance eat ON es.ID = eat.EventScheduleID     
                                                /**where**/
                                                GROUP BY es.ID, e.ID
                                                ORDER BY e.EventName {(pageSize == 0 ? string.Empty : "LIMIT @take ")}{(pageNum - 1 <= 0 || pageSize == 0 ? string.Empty : "OFFSET @skip ")}"
                                                , new
                                                {
                                                    take = pageSize,
                                                    skip = (pageNum - 1) * pageSize
                                                });

            // The bounds are compared with the stored StartTime text as strings, which holds only
            // if stored values use the same yyyy-MM-dd HH:mm:ss layout.
            builder.Where("es.StartTime >= '" + fromDate.ToString("yyyy-MM-dd HH:mm:ss") + "' AND es.StartTime <= '" + toDate.ToString("yyyy-MM-dd HH:mm:ss") + "'");

            if (!string.IsNullOrWhiteSpace(filterValue))
            {
                // The filter is bound as a parameter and wrapped in %, so LIKE matches the text
                // anywhere in the name, ignoring case for ASCII letters in SQLite. A null or
                // whitespace filterValue adds no condition.
                builder.Where("e.EventName LIKE @filterValue", new { filterValue = "%" + filterValue + "%" });

            }


            using (var conn = BaseDB.getDefaultConnection())
            {
                conn.Open();
                var lookup = new Dictionary<long, clsEventSchedule>();
                // GROUP BY es.ID, e.ID already gives one row per schedule, so here the lookup
                // mainly copies the event fields and keeps the ORDER BY sequence.
                conn.Query<clsEventSchedule, clsEvent, clsEventSchedule>(template.RawSql,
                    (es, e) =>
                    {
                        clsEventSchedule existingEventSchedule;

                        if (!lookup.TryGetValue(es.ID, out existingEventSchedule))
                        {
                            if (e != null)
                            {
                                es.EventName = e.EventName;
                                es.EventDescription = e.Description;
                                es.EventLocation = e.Location;
                            }

                            lookup.Add(es.ID, existingEventSchedule = es);
                        }

                        return existingEventSchedule;
                    }, template.Parameters, splitOn: "ID,ID");

                return lookup.Values;
            }
        }

        /// <summary>
        /// Counts distinct schedules under the same time window and name filter as
        /// listEventSchedules, without the attendance join or LIMIT, so it gives the unpaged total.
        /// </summary>
        public static long count(DateTime fromDate, DateTime toDate, string filterValue, int pageNum, int pageSize)
        {
            var builder = new SqlBuilder();

            var template = builder.AddTemplate($"SELECT COUNT(DISTINCT es.ID) FROM eventSchedule es JOIN event e ON es.EventID = e.ID /**where**/ ");

            builder.Where("es.StartTime >= '" + fromDate.ToString("yyyy-MM-dd HH:mm:ss") + "' AND es.StartTime <= '" + toDate.ToString("yyyy-MM-dd HH:mm:ss") + "'");

            if (!string.IsNullOrWhiteSpace(filterValue))
            {
                builder.Where("e.EventName LIKE @filterValue", new { filterValue = "%" + filterValue + "%" });
            }

            using (var conn = BaseDB.getDefaultConnection())
            {
                conn.Open();
                return conn.ExecuteScalar<long>(template.RawSql, template.Parameters);
            }
        }

        /// <summary>
        /// Returns schedules of Active events that the attendee can attend at the moment date. A
        /// schedule opens LoginTime minutes before StartTime, or at StartTime when LoginTime is
        /// null, and stays open through EndTime. Example: StartTime 09:00 with LoginTime 15 opens
        /// at 08:45, so a date of 08:50 matches.
        /// </summary>
        public static IEnumerable<clsEventSchedule> getOnGoingEventSchedule(DateTime date, int attendeeID)
        {
            var builder = new SqlBuilder();

            var template = builder.AddTemplate("Select Distinct es.*, e.* " +
                                                "FROM eventSchedule es JOIN event e ON es.EventID = e.ID " +
                                                "LEFT JOIN eventTag et ON e.ID = et.EventID " +
                                                "LEFT JOIN attendee atn ON atn.DepartmentID = e.DepartmentID AND atn.ID = " + attendeeID +
                                                " LEFT JOIN attendeeTag atnTag ON atnTag.TagID = et.TagID AND atnTag.AttendeeID = " + attendeeID + " " +
                                                "/**where**/ ");

            builder.Where($"e.Status = 'Active'");
            // The concatenation builds an SQLite modifier such as '-15 minutes', which datetime()
            // subtracts from StartTime. ifnull makes it '-0 minutes' when LoginTime is null.
            builder.Where("datetime(es.StartTime, '-'|| ifnull(e.LoginTime, 0) ||' minutes') <= '" + date.ToString("yyyy-MM-dd HH:mm:ss") + "' AND datetime(es.EndTime) >= '" + date.ToString("yyyy-MM-dd HH:mm:ss") + "'");
            // The schedule is admitted when the event has no department, when the attendee join
            // matched the event's department, or when the attendee holds one of the event's tags
            // through the attendeeTag join.
            builder.Where("(e.DepartmentID IS NULL OR e.DepartmentID = atn.DepartmentID OR et.TagID = NULL OR et.TagID = atnTag.TagID)");
            
            using (var conn = BaseDB.getDefaultConnection())
            {
                conn.Open();
                var lookup = new Dictionary<long, clsEventSchedule>();
                conn.Query<clsEventSchedule, clsEvent, clsEventSchedule>(template.RawSql,
                    (es, e) =>
                    {
                        clsEventSchedule existingEventSchedule;

                        if (!lookup.TryGetValue(es.ID, out existingEventSchedule))
                        {
                            if (e != null)
                            {
                                // Unlike the other list queries, this one also sets EventID from
                                // the event part.
                                es.EventID = e.ID;
                                es.EventName = e.EventName;
                                es.EventDescription = e.Description;
                                es.EventLocation = e.Location;
                            }

                            lookup.Add(es.ID, existingEventSchedule = es);
                        }

                        return existingEventSchedule;
                    }, template.Parameters, splitOn: "ID,ID");

                return lookup.Values;
            }
        }

        /// <summary>
        /// Same query and mapping as the overload above, but the connection comes from BaseDB using
        /// the supplied ConnString.
        /// </summary>
        public static IEnumerable<clsEventSchedule> getOnGoingEventSchedule(string ConnString, DateTime date, int attendeeID)
        {
            var builder = new SqlBuilder();

            var template = builder.AddTemplate("Select Distinct es.*, e.* " +
                                                "FROM eventSchedule es JOIN event e ON es.EventID = e.ID " +
                                                "LEFT JOIN eventTag et ON e.ID = et.EventID " +
                                                "LEFT JOIN attendee atn ON atn.DepartmentID = e.DepartmentID AND atn.ID = " + attendeeID +
                                                " LEFT JOIN attendeeTag atnTag ON atnTag.TagID = et.TagID AND atnTag.AttendeeID = " + attendeeID + " " +
                                                "/**where**/ ");

            builder.Where($"e.Status = 'Active'");
            builder.Where("datetime(es.StartTime, '-'|| ifnull(e.LoginTime, 0) ||' minutes') <= '" + date.ToString("yyyy-MM-dd HH:mm:ss") + "' AND datetime(es.EndTime) >= '" + date.ToString("yyyy-MM-dd HH:mm:ss") + "'");
            builder.Where("(e.DepartmentID IS NULL OR e.DepartmentID = atn.DepartmentID OR et.TagID = NULL OR et.TagID = atnTag.TagID)");

            using (var conn = BaseDB.getDefaultConnection(ConnString))
            {
                conn.Open();
                var lookup = new Dictionary<long, clsEventSchedule>();
                conn.Query<clsEventSchedule, clsEvent, clsEventSchedule>(template.RawSql,
                    (es, e) =>
                    {
                        clsEventSchedule existingEventSchedule;

                        if (!lookup.TryGetValue(es.ID, out existingEventSchedule))
                        {
                            if (e != null)
                            {
                                es.EventID = e.ID;
                                es.EventName = e.EventName;
                                es.EventDescription = e.Description;
                                es.EventLocation = e.Location;
                            }

                            lookup.Add(es.ID, existingEventSchedule = es);
                        }

                        return existingEventSchedule;
                    }, template.Parameters, splitOn: "ID,ID");

                return lookup.Values;
            }
        }

        /// <summary>
        /// Counts all schedules of the event, past and future alike, and returns 0 when there are
        /// none.
        /// </summary>
        public static int count(int eventId)
        {
            using (var conn = BaseDB.getDefaultConnection())
            {
                conn.Open();
                return conn.ExecuteScalar<int>("SELECT COUNT(*) FROM " + TBL_NAME + " WHERE EventID = @EventId", new { EventId = eventId });
            }
        }

        /// <summary>
        /// Counts schedules that started strictly before the current local time. One starting this
        /// very second is not counted, whereas isAnyEventSchedulePassed counts it because it uses
        /// &lt;=.
        /// </summary>
        public static int countOfEventScheduleWhichCanNotBeChanged(int eventId)
        {
            using (var conn = BaseDB.getDefaultConnection())
            {
                conn.Open();
                return conn.ExecuteScalar<int>("SELECT COUNT(*) FROM " + TBL_NAME + " WHERE EventID = @EventId AND datetime(StartTime)< datetime('now','localtime')", new { EventId = eventId });
            }
        }

        /// <summary>
        /// Returns the bare schedule row without event fields, or null when no row has that ID.
        /// </summary>
        public static clsEventSchedule getById(int eventScheduleId)
        {
            var builder = new SqlBuilder();
            var template = builder.AddTemplate("SELECT * FROM " + TBL_NAME + " WHERE ID = @Id", new { Id = eventScheduleId });

            using (var conn = BaseDB.getDefaultConnection())
            {
                conn.Open();
                return conn.Query<clsEventSchedule>(template.RawSql,
                    template.Parameters).FirstOrDefault();
            }
        }

        /// <summary>
        /// Orders the event's schedules by EndTime descending, as stored text, and takes the first.
        /// Returns null when the event has no schedules.
        /// </summary>
        public static clsEventSchedule getLastScheduleByEventId(int eventID)
        {
            var builder = new SqlBuilder();
            var template = builder.AddTemplate("SELECT * FROM " + TBL_NAME + " WHERE EventID = @Id " +" ORDER BY EndTime DESC ", new { Id = eventID });

            using (var conn = BaseDB.getDefaultConnection())
            {
                conn.Open();
                return conn.Query<clsEventSchedule>(template.RawSql,
                    template.Parameters).FirstOrDefault();
            }
        }
        /// <summary>
        /// True when at least one schedule of the event has started by the local clock.
        /// </summary>
        public static bool isAnyEventSchedulePassed(int eventID)
        {
            using (var conn = BaseDB.getDefaultConnection())
            {
                conn.Open();
                // The current time comes from the application's DateTime.Now, bound as a
                // parameter, rather than from SQLite's 'now'.
                return conn.ExecuteScalar<long>("SELECT COUNT(*) FROM " + TBL_NAME + " WHERE EventID = @EventID AND datetime(StartTime) <= datetime(@CurrentDateTime)", new { EventID = eventID , CurrentDateTime = DateTime.Now}) > 0;
            }
        }
    }
}
