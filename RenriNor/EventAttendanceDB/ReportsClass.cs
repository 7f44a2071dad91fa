/*
 * Builds attendance reports from the database through Dapper: each static method writes its SQL
 * with SqlBuilder, opens its own connection from BaseDB.getDefaultConnection, runs the query and
 * maps the rows onto model objects. Multi-mapping methods cut each joined row into several objects
 * at the columns named ID, then copy event, schedule and attendance values onto the first object.
 * Some methods keep one object per ID in a dictionary, and others keep every row in a list. Date
 * bounds are sent as "yyyy-MM-dd HH:mm:ss" text and compared either as plain text or through
 * SQLite datetime(). The three classes at the end are flat result shapes that Dapper fills by
 * column name.
 */
using System.Collections.Generic;
using Dapper;
using RenriNor.Model;
using System.Linq;
using System;

namespace RenriNor.EventAttendanceDB
{
    /// <summary>
    /// Has only static methods and no fields, so calls share no state and can run in any order;
    /// each opens and disposes its own connection.
    /// </summary>
    public class ReportsClass
    {
        /// <summary>
        /// Returns one schedule per row of the given span, with its event's name, description,
        /// organizer, location and speaker copied onto it, and the number of distinct attendees
        /// checked in as PresentAttendeesCount.
        /// </summary>
        public static IEnumerable<clsEventSchedule> listAllEventSchedulesWithEvents(DateTime fromDate, DateTime toDate)
        {
            SqlBuilder sqlBuilder = new SqlBuilder();
            var joinEventsSchedulesBuilder = sqlBuilder.AddTemplate("Select DISTINCT es.*, COUNT(DISTINCT eat.AttendeeID) AS PresentAttendeesCount , e.*" +
                                                                     "FROM eventSchedule es " +
                                                                     "JOIN event e ON es.EventID = e.ID " +
                                                                     "LEFT JOIN eventAttendance eat ON es.ID = eat.EventScheduleID " +
                                                                     "/**where**/ " +
                                                                     "GROUP BY es.ID, e.ID " +
                                                                     "ORDER BY e.EventName ");

            // StartTime is compared with the bounds as text, and both ends are inclusive. A toDate
            // at midnight keeps only schedules starting by exactly that second of that day.
            sqlBuilder.Where("es.StartTime >= @FromDate AND es.StartTime <= @ToDate",
                new { FromDate = fromDate.ToString("yyyy-MM-dd HH:mm:ss"), ToDate = toDate.ToString("yyyy-MM-dd HH:mm:ss") });
            // Dapper buffers query results by default, so all rows are read before the using block
            // disposes the connection.
            using (var connection = BaseDB.getDefaultConnection())
            {
                connection.Open();

                // Keyed by schedule ID, so that a schedule seen on more than one row is stored
                // only once.
                var lookup = new Dictionary<long, clsEventSchedule>();

                // The type arguments must follow the column order, schedule columns first and then
                // event columns. PresentAttendeesCount comes before the event's ID column, so it
                // is mapped onto the schedule object.
                connection.Query<clsEventSchedule, clsEvent, clsEventSchedule>(
                    joinEventsSchedulesBuilder.RawSql,
                    (es, e) =>
                    {
                        clsEventSchedule existingEventSchedule;
                        // The first row for an ID copies the event fields and stores the schedule.
                        // Later rows with that ID return the stored instance unchanged.
                        if (!lookup.TryGetValue(es.ID, out existingEventSchedule))
                        {
                            es.EventDescription = e.Description;
                            es.EventName = e.EventName;
                            es.EventOrganizer = e.Organizer;
                            es.EventLocation = e.Location;
                            es.EventSpeaker = e.Speaker;
                           
                            lookup.Add(es.ID, existingEventSchedule = es);
                        }
                        return existingEventSchedule;

                    },
                    joinEventsSchedulesBuilder.Parameters,
                    splitOn: "ID,ID"
                );
                // The method returns the dictionary's values, not the sequence that Query returns,
                // which is discarded.
                return lookup.Values;
            }
        }
        /// <summary>
        /// Builds the same query, date filter and mapping as listAllEventSchedulesWithEvents. It
        /// returns schedules with their event details and present-attendee counts, not attendee
        /// records.
        /// </summary>
        public static IEnumerable<clsEventSchedule> listAllEventsWithAttendees(DateTime fromDate, DateTime toDate)
        {
            SqlBuilder sqlBuilder = new SqlBuilder();
            var joinEventsSchedulesBuilder = sqlBuilder.AddTemplate("Select DISTINCT es.*, COUNT(DISTINCT eat.AttendeeID) AS PresentAttendeesCount , e.*" +
                                                                     "FROM eventSchedule es " +
                                                                     "JOIN event e ON es.EventID = e.ID " +
                                                                     "LEFT JOIN eventAttendance eat ON es.ID = eat.EventScheduleID " +
                                                                     "/**where**/ " +
                                                                     "GROUP BY es.ID, e.ID " +
                                                                     "ORDER BY e.EventName ");

            sqlBuilder.Where("es.StartTime >= @FromDate AND es.StartTime <= @ToDate",
                new { FromDate = fromDate.ToString("yyyy-MM-dd HH:mm:ss"), ToDate = toDate.ToString("yyyy-MM-dd HH:mm:ss") });
            using (var connection = BaseDB.getDefaultConnection())
            {
                connection.Open();

                var lookup = new Dictionary<long, clsEventSchedule>();

                connection.Query<clsEventSchedule, clsEvent, clsEventSchedule>(
                    joinEventsSchedulesBuilder.RawSql,
                    (es, e) =>
                    {
                        clsEventSchedule existingEventSchedule;
                        if (!lookup.TryGetValue(es.ID, out existingEventSchedule))
                        {
                            es.EventDescription = e.Description;
                            es.EventName = e.EventName;
                            es.EventOrganizer = e.Organizer;
                            es.EventLocation = e.Location;
                            es.EventSpeaker = e.Speaker;
                           
                            lookup.Add(es.ID, existingEventSchedule = es);
                        }
                        return existingEventSchedule;

                    },
                    joinEventsSchedulesBuilder.Parameters,
                    splitOn: "ID,ID"
                );
                return lookup.Values;
            }
        }
        /// <summary>
        /// Returns attendees who checked in within the span, each carrying the event, schedule
        /// times and check-in and check-out times taken from one of their attendance rows.
        /// </summary>
        public static IEnumerable<clsEventAttendees> listAttendanceByTimePeriod(DateTime fromDate, DateTime toDate)
        {
            SqlBuilder sqlBuilder = new SqlBuilder();
            // The columns come in the order attendee, DepartmentName, schedule, attendance, event,
            // and the type arguments below follow that order. DepartmentName sits before the
            // schedule's ID column, so it lands on the attendee object. The LEFT JOIN to
            // department keeps attendees with no department, and their DepartmentName is null.
            var joinAttendeesEventsBuilder = sqlBuilder.AddTemplate("SELECT DISTINCT att.*,dept.Name AS [DepartmentName] , es.*, eat.*, e.* FROM eventattendance eat" +
                                                                     " INNER JOIN attendee att ON eat.AttendeeID = att.ID " +
                                                                     " INNER JOIN event e ON eat.EventID = e.ID " +
                                                                     " INNER JOIN eventSchedule es ON eat.EventScheduleID = es.ID " +
                                                                     " LEFT JOIN department dept ON att.DepartmentID = dept.ID " +
                                                                     " /**where**/ ");
            // datetime() turns both the stored TimeIn and the bound strings into the same layout
            // before comparing, and BETWEEN includes both ends.
            sqlBuilder.Where("datetime(eat.TimeIn) BETWEEN datetime(@FromDate) AND datetime(@ToDate)",
                new { FromDate = fromDate.ToString("yyyy-MM-dd HH:mm:ss"), ToDate = toDate.ToString("yyyy-MM-dd HH:mm:ss") });
            using (var connection = BaseDB.getDefaultConnection())
            {
                connection.Open();

                // Keyed by attendee ID, so each attendee is returned at most once.
                Dictionary<long, clsEventAttendees> lookup = new Dictionary<long, clsEventAttendees>();

                connection.Query<clsEventAttendees, clsEventSchedule, clsEventAttendance, clsEvent, clsEventAttendees>(
                    joinAttendeesEventsBuilder.RawSql,
                    (att, es, eat, e) =>
                    {
                        clsEventAttendees existingAttendee;
                        // Only the first row per attendee is copied. Later rows for the same
                        // attendee, such as a second check-in in the span, are dropped, so the
                        // event and times shown are those of the first row read.
                        if (!lookup.TryGetValue(att.ID, out existingAttendee))
                        {
                            att.EventID = e.ID;
                            att.EventName = e.EventName;
                            att.EventOrganizer = e.Organizer;
                            att.EventSpeaker = e.Speaker;
                            att.EventLocation = e.Location;
                            att.EventDescription = e.Description;
                            att.StartTime = es.StartTime;
                            att.EndTime = es.EndTime;
                            att.TimeIn = eat.TimeIn;
                            att.TimeOut = eat.TimeOut;
                            lookup.Add(att.ID, existingAttendee = att);
                        }

                        return existingAttendee;
                    },
                    splitOn: "ID,ID,ID",
                    param: joinAttendeesEventsBuilder.Parameters
                );
                return lookup.Values;
            }
        }
        /// <summary>
        /// Returns attendees with the name and description of an event, a schedule start time and
        /// check-in times, one entry per attendee.
        /// </summary>
        public static IEnumerable<clsEventAttendees> listAttendeesAndEvents(DateTime fromDate, DateTime toDate)
        {

            SqlBuilder sqlBuilder = new SqlBuilder();
            // The joins start from attendee. A schedule is joined only when it belongs to the
            // attendance row's event and is the schedule named on that attendance row.
            var joinAttendeesEventsBuilder = sqlBuilder.AddTemplate("SELECT DISTINCT att.*, e.*, es.*, eat.* FROM attendee att" +
                                                                    " LEFT OUTER JOIN eventAttendance eat ON att.ID = eat.AttendeeID" +
                                                                    " LEFT OUTER JOIN event e ON eat.EventID = e.ID" +
                                                                    " LEFT OUTER JOIN eventSchedule es ON e.ID = es.EventID AND es.ID = eat.EventScheduleID" +
                                                                    " /**where**/ ");

            // For an attendee with no attendance, es.StartTime is null, datetime(NULL) is null and
            // BETWEEN is not true. Such rows are filtered out, so only attendees with a schedule
            // starting in the span remain.
            sqlBuilder.Where("datetime(es.StartTime) BETWEEN datetime(@FromDate) AND datetime(@ToDate)",
                new { FromDate = fromDate.ToString("yyyy-MM-dd HH:mm:ss"), ToDate = toDate.ToString("yyyy-MM-dd HH:mm:ss") });
            using (var connection = BaseDB.getDefaultConnection())
            {
                connection.Open();

                Dictionary<long, clsEventAttendees> lookup = new Dictionary<long, clsEventAttendees>();

                connection.Query<clsEventAttendees, clsEvent, clsEventSchedule, clsEventAttendance, clsEventAttendees>(
                    joinAttendeesEventsBuilder.RawSql,
                    (att, e, es, eat) =>
                    {
                        clsEventAttendees existingAttendee;
                        // The first row per attendee wins, as in listAttendanceByTimePeriod. Fewer
                        // fields are copied here: no organizer, speaker, location or EndTime.
                        if (!lookup.TryGetValue(att.ID, out existingAttendee))
                        {
                            att.EventName = e.EventName;
                            att.EventDescription = e.Description;
                            att.StartTime = es.StartTime;
                            att.TimeIn = eat.TimeIn;
                            att.TimeOut = eat.TimeOut;
                            lookup.Add(att.ID, existingAttendee = att);
                        }

                        return existingAttendee;
                    },
                    splitOn: "ID,ID,ID",
                    param: joinAttendeesEventsBuilder.Parameters
                );
                return lookup.Values;
            }
        }
        /// <summary>
        /// Returns a list entry for each joined row that has an event, carrying the attendee, their
        /// department name and the event, schedule and attendance details.
        /// </summary>
        public static IEnumerable<clsEventAttendees> listAttendeesWithEvents(DateTime fromDate, DateTime toDate)
        {
            SqlBuilder sqlBuilder = new SqlBuilder();
            // The CASE expressions replace a missing schedule start or end with the current local
            // time, so StartTime and EndTime are never null. The schedule is joined by event ID
            // alone, so each attendance row is repeated once for every schedule of its event.
            var joinAttendeesEventsBuilder = sqlBuilder.AddTemplate("SELECT att.*, dept.Name AS [DepartmentName], e.*," +
                                                                     "es.ID, CASE WHEN es.StartTime IS NULL THEN datetime('now','localtime') ELSE es.StartTime END AS StartTime," +
                                                                     "CASE WHEN es.EndTime IS NULL THEN datetime('now','localtime') ELSE es.EndTime END AS EndTime, eat.* FROM attendee att" +
                                                                     " LEFT OUTER JOIN department dept ON att.DepartmentID = dept.ID" +
                                                                     " LEFT OUTER JOIN eventAttendance eat ON att.ID = eat.AttendeeID" +
                                                                     " LEFT OUTER JOIN event e ON eat.EventID = e.ID" +
                                                                     " LEFT OUTER JOIN eventSchedule es ON e.ID = es.EventID");

            using (var connection = BaseDB.getDefaultConnection())
            {
                connection.Open();

                // A list rather than a dictionary, so an attendee appears once for every row that
                // has an event.
                var lookup = new List<clsEventAttendees>();
               
                    connection.Query<clsEventAttendees, clsEvent, clsEventSchedule, clsEventAttendance, clsEventAttendees>(
                    joinAttendeesEventsBuilder.RawSql,
                (att, e, es, eat) =>
                    {                       
                           // Through the left joins, e is null for an attendee with no attendance.
                           // A new empty object is returned to Dapper in that case but is not
                           // added to the list, so such attendees are left out of the result.
                           if (e != null)
                           {
                                att.EventID = e.ID;
                                att.EventName = e.EventName;
                                att.EventOrganizer = e.Organizer;
                                att.EventSpeaker = e.Speaker;
                                att.EventLocation = e.Location;
                                att.EventDescription = e.Description;
                                att.StartTime = es.StartTime;
                                att.EndTime = es.EndTime;
                                att.TimeIn = eat.TimeIn;
                                att.TimeOut = eat.TimeOut;
                                lookup.Add(att);
                           }
                           else
                                att = new clsEventAttendees();
                           return att;
                    },
                    splitOn: "ID,ID,ID",
                    param: joinAttendeesEventsBuilder.Parameters
                    );
                return lookup;
            }
        }
        /// <summary>
        /// Returns one entry per attendance row whose schedule starts within the span, with
        /// attendee, event, schedule and check-in details.
        /// </summary>
        public static IEnumerable<clsEventAttendees> listEventsWithAttendees(DateTime fromDate, DateTime toDate)
        {
            SqlBuilder sqlBuilder = new SqlBuilder();
            // Inner joins keep only schedules that have an event, an attendance row and an
            // attendee, so every row here has all four parts.
            var joinAttendeesEventsBuilder = sqlBuilder.AddTemplate("SELECT att.*, e.*, es.*, eat.* FROM eventSchedule es" +
                                                                    " INNER JOIN event e ON es.EventID = e.ID" +
                                                                    " INNER JOIN eventAttendance eat ON es.ID = eat.EventScheduleID" +
                                                                    " INNER JOIN attendee att ON eat.AttendeeID = att.ID" +
                                                                    " /**where**/ ");

            sqlBuilder.Where("datetime(es.StartTime) BETWEEN datetime(@FromDate) AND datetime(@ToDate)",
                new { FromDate = fromDate.ToString("yyyy-MM-dd HH:mm:ss"), ToDate = toDate.ToString("yyyy-MM-dd HH:mm:ss") });
            using (var connection = BaseDB.getDefaultConnection())
            {
                connection.Open();

                // Every row is kept, so an attendee checked into three schedules in the span gives
                // three entries.
                var lookup = new List<clsEventAttendees>();

                connection.Query<clsEventAttendees, clsEvent, clsEventSchedule, clsEventAttendance, clsEventAttendees>(
                    joinAttendeesEventsBuilder.RawSql,
                    (att, e, es, eat) =>
                    {
                        if (e != null)
                        {
                            att.EventID = e.ID;
                            // EventScheduleID is filled here so that callers can tell apart
                            // entries for different schedules of the same event.
                            att.EventScheduleID = es.ID;
                            att.EventName = e.EventName;
                            att.EventOrganizer = e.Organizer;
                            att.EventSpeaker = e.Speaker;
                            att.EventLocation = e.Location;
                            att.EventDescription = e.Description;
                            att.StartTime = es.StartTime;
                            att.EndTime = es.EndTime;
                            att.TimeIn = eat.TimeIn;
                            att.TimeOut = eat.TimeOut;
                            lookup.Add(att);
                        }
                        else
                            att = new clsEventAttendees();
                        return att;
                    },
                    splitOn: "ID,ID,ID",
                    param: joinAttendeesEventsBuilder.Parameters
                    );
                return lookup;
            }
        }
        /// <summary>
        /// Lists attendees expected at a schedule in the span who have no attendance row for that
        /// schedule. The query is built from three branches, and UNION removes rows repeated
        /// between them.
        /// </summary>
        public static IEnumerable<clsEventAttendees> listEventsWithAbsentAttendees(DateTime fromDate, DateTime toDate)
        {
            var fromDateText = fromDate.ToString("yyyy-MM-dd HH:mm:ss");
            var toDateText = toDate.ToString("yyyy-MM-dd HH:mm:ss");
            SqlBuilder sqlBuilder = new SqlBuilder();
            // The first branch expects attendees whose department matches the event's department.
            // The second expects attendees who share a tag with the event. The third expects every
            // attendee, through the comma cross join, for events with no tags and no department.
            // COUNT(e.DepartmentID) counts only non-null values, so it is 0 when the event's
            // DepartmentID is null and 1 when it is set. Each branch keeps only rows where the
            // LEFT JOIN found no attendance (eat.ID IS NULL).
            var joinAttendeesEventsBuilder = sqlBuilder.AddTemplate(
                                                    @"SELECT DISTINCT atn.*, e.*, es.*, eat.* 
                                                    FROM eventSchedule es 
                                                    INNER JOIN event e ON e.Id = es.EventId 
                                                    INNER JOIN attendee atn on atn.DepartmentID = e.DepartmentID 
                                                    LEFT JOIN eventAttendance eat ON atn.ID = eat.AttendeeID AND eat.EventScheduleID = es.ID 
                                                    LEFT JOIN department d ON atn.DepartmentID = d.ID 
                                                    WHERE datetime(es.StartTime) BETWEEN datetime(@FromDate) AND datetime(@ToDate) 
                                                    AND eat.ID IS NULL
                                                    UNION 
                                                    SELECT DISTINCT atn.*, e.*, es.*, eat.* 
                                                    FROM eventSchedule es 
                                                    INNER JOIN event e ON e.Id = es.EventId 
                                                    INNER JOIN eventTag evt ON e.Id = evt.EventID 
                                                    INNER JOIN attendeeTag et ON evt.TagID = et.TagID 
                                                    INNER JOIN attendee atn ON et.AttendeeID = atn.ID 
                                                    LEFT JOIN eventAttendance eat ON atn.ID = eat.AttendeeID AND eat.EventScheduleID = es.ID 
                                                    LEFT JOIN department d ON atn.DepartmentID = d.ID 
                                                    WHERE datetime(es.StartTime) BETWEEN datetime(@FromDate) AND datetime(@ToDate) 
                                                    AND eat.ID IS NULL
                                                    UNION 
                                                    SELECT DISTINCT atn.*, evnt.*, es.*, eat.*
                                                    FROM attendee atn, eventSchedule es 
                                                    INNER JOIN event evnt ON es.EventID = evnt.ID 
                                                    LEFT JOIN eventAttendance eat ON atn.ID = eat.AttendeeID AND eat.EventScheduleID = es.ID 
                                                    LEFT JOIN department d ON atn.DepartmentID = d.ID  
                                                    WHERE (SELECT COUNT(et.ID) FROM  eventTag et WHERE et.EventID = es.EventID) = 0 
                                                    AND (SELECT COUNT(e.DepartmentID) FROM event e WHERE es.EventID = e.ID) = 0 
                                                    AND datetime(es.StartTime) BETWEEN datetime(@FromDate) AND datetime(@ToDate) 
                                                    AND eat.ID IS NULL  /**where**/ "
                                                    , new { FromDate = fromDateText, ToDate = toDateText });

            using (var connection = BaseDB.getDefaultConnection())
            {
                connection.Open();

                // One entry per returned row, so an attendee absent from two schedules appears
                // twice.
                var lookup = new List<clsEventAttendees>();

                connection.Query<clsEventAttendees, clsEvent, clsEventSchedule, clsEventAttendance, clsEventAttendees>(
                    joinAttendeesEventsBuilder.RawSql,
                    (att, e, es, eat) =>
                    {
                        // Every attendance column is null in these rows, so only event and
                        // schedule values are copied and TimeIn and TimeOut stay unset.
                        if (e != null)
                        {
                            att.EventID = e.ID;
                            att.EventScheduleID = es.ID;
                            att.EventName = e.EventName;
                            att.EventOrganizer = e.Organizer;
                            att.EventSpeaker = e.Speaker;
                            att.EventLocation = e.Location;
                            att.EventDescription = e.Description;
                            att.StartTime = es.StartTime;
                            att.EndTime = es.EndTime;
                            lookup.Add(att);
                        }
                        else
                            att = new clsEventAttendees();
                        return att;
                    },
                    splitOn: "ID,ID,ID",
                    param: joinAttendeesEventsBuilder.Parameters
                    );
                return lookup;
            }
        }
        /// <summary>
        /// Lists check-ins in the span together with the guests recorded in the span. Each host
        /// row's Comment gives the number of guests for that host, counted over all guest rows of
        /// the host without filtering by event or date.
        /// </summary>
        public static IEnumerable<clsGuestUsers> listGuestAttendance(DateTime fromDate, DateTime toDate)
        {
            // Guest rows take the host's ID as AttendeeId, IsGuest '1', TimeIn from the guest's
            // CreatedOn and TimeOut from the host's attendance. Sorting on AttendeeId and then
            // IsGuest puts a guest after its host when the times are equal. The sort key turns
            // "MM/DD/YYYY hh:mm:ss" into "YYYY" + "MM/DD" + " hh:mm:ss" through substr(TimeIn, 7,
            // 4), substr(TimeIn, 1, 5) and substr(TimeIn, 11).
            SqlBuilder sqlBuilder = new SqlBuilder();
            // TimeIn is month/day/year text, so the sort reads it year first to stay chronological
            // across a year end.
            var guestAttendanceBuilder = sqlBuilder.AddTemplate(@"WITH HostAttendee AS(
	                        SELECT a.ID as AttendeeId,a.FirstName, a.LastName, a.BadgeID, STRFTIME('%m/%d/%Y %H:%M:%S', ea.TimeIn) AS TimeIn,STRFTIME('%m/%d/%Y %H:%M:%S', ea.TimeOut) AS TimeOut, '0' AS IsGuest,
	                        (
	                        CASE WHEN (SELECT Count(*) FROM eventGuestAttendence ega WHERE ega.HostAttendeeID = a.ID) > 0
	                        THEN  '*** '|| (SELECT Count(*) FROM eventGuestAttendence ega where ega.HostAttendeeID = a.ID) || ' guest(s) on ' || date(ea.TimeIn)
	                        ELSE 'No guest'
	                        END
	                        ) AS Comment, evt.EventName
	                        FROM eventAttendance ea 
	                        INNER JOIN attendee a ON ea.AttendeeID == a.ID
	                        INNER JOIN event evt ON ea.EventId == evt.ID
	                        WHERE datetime(ea.TimeIn) BETWEEN datetime(@FromDate) AND datetime(@ToDate)
                        ),
                        GuestAttendee as (
	                        SELECT ega.HostAttendeeID as AttendeeId,('*** ' || ega.FirstName) as FirstName, ega.LastName, 'n/a' AS BadgeID, STRFTIME('%m/%d/%Y %H:%M:%S', ega.CreatedOn) AS TimeIn,STRFTIME('%m/%d/%Y %H:%M:%S', ea.TimeOut) AS TimeOut, '1' AS IsGuest,
	                        ('Guest of '|| a.FirstName || ' ' || a.LastName  || ' ('|| a.BadgeID ||') on ' || date(ea.TimeIn)) AS Comment, evt.EventName
	                        FROM eventGuestAttendence ega 
	                        INNER JOIN eventAttendance ea  ON ega.EventAttendenceId = ea.Id
	                        INNER JOIN attendee a ON ea.AttendeeID = a.ID
	                        INNER JOIN event evt ON ea.EventId == evt.ID
	                        WHERE datetime(ega.CreatedOn) BETWEEN datetime(@FromDate) AND datetime(@ToDate)
                        )
                        SELECT * FROM (SELECT DISTINCT * from HostAttendee
                        UNION SELECT DISTINCT * from GuestAttendee)
                        Order By substr(TimeIn, 7, 4) || substr(TimeIn, 1, 5) || substr(TimeIn, 11), AttendeeId, IsGuest ",
                        new { FromDate = fromDate.ToString("yyyy-MM-dd HH:mm:ss"), ToDate = toDate.ToString("yyyy-MM-dd HH:mm:ss") });

            using (var connection = BaseDB.getDefaultConnection())
            {
                connection.Open();
                // Columns are matched to clsGuestUsers by name. IsGuest arrives as the text '0' or
                // '1' and is converted to int, and EventName has no property to receive it.
                return connection.Query<clsGuestUsers>(
                    guestAttendanceBuilder.RawSql,
                    guestAttendanceBuilder.Parameters
                );
            }
        }

        /// <summary>
        /// Counts the distinct active attendees of one event, and how many of them have a numeric
        /// unique ID at or below BadgeId and above it. If any unique ID is not a number, ErrorMsg
        /// is set and an empty list is returned. ErrorMsg is left untouched on success.
        /// </summary>
        public static IEnumerable<clsTotalMemeberReport> listTotalMemberReport(int EventId, int BadgeId, ref string ErrorMsg)
        {

            SqlBuilder sqlBuilder = new SqlBuilder();
            // EmailAddress is the column used as the unique ID here. This first query only reads
            // the distinct values for the event, to check them before counting.
            var uniqueIdTestBuilder = sqlBuilder.AddTemplate(@"Select DISTINCT a.EmailAddress "+
                                                       "FROM eventAttendance ea JOIN event e on ea.EventId = e.ID "+
                                                       "JOIN attendee a on ea.AttendeeID = a.Id "+
                                                       "WHERE a.IsActive=1 AND ea.EventId = @EventId", new { EventId = EventId });

            using (var connection = BaseDB.getDefaultConnection())
            {
                connection.Open();

                var checkResult = connection.Query<string>(
                    uniqueIdTestBuilder.RawSql,uniqueIdTestBuilder.Parameters
                ).ToList();
                foreach (var r in checkResult)
                {
                    // A null or non-numeric value, for example "A12", fails long.TryParse. The
                    // first failure stops the check and returns before the counting query runs.
                    if (!long.TryParse(r, out var res))
                    {
                        ErrorMsg = "Only Numbers are allowed in Unique ID";
                       return new List<clsTotalMemeberReport>();
                    }

                }
               
            }

            // A fresh builder, so nothing from the check query is carried into the counting query.
            sqlBuilder = new SqlBuilder();
            // The query aggregates without GROUP BY, so it gives one row. With unique IDs "5",
            // "12" and "30" and BadgeId 12, the row has TotalMember 3, TotalMemberBefore 2 and
            // TotalMemberAfter 1.
            var totalOfTotalMemberBuilder = sqlBuilder.AddTemplate(@"SELECT count(DISTINCT ea.AttendeeID) as TotalMember, 
            (SELECT count(DISTINCT ea.AttendeeID) FROM eventAttendance ea JOIN attendee a on ea.AttendeeID = a.ID WHERE a.IsActive=1 AND ea.EventId = @EventId and CAST(a.EmailAddress as INTEGER) <=CAST(@BadgeId as INTEGER)) as TotalMemberBefore,"+
            "(SELECT count(DISTINCT ea.AttendeeID) FROM eventAttendance ea JOIN attendee a on ea.AttendeeID = a.ID WHERE a.IsActive=1 AND ea.EventId = @EventId and CAST(a.EmailAddress as INTEGER) > CAST(@BadgeId as INTEGER)) as TotalMemberAfter"+
            " FROM eventAttendance ea JOIN attendee a on ea.AttendeeID = a.ID WHERE a.IsActive=1 AND ea.EventId = @EventId", new { EventId = EventId, BadgeId = BadgeId });


            using (var connection = BaseDB.getDefaultConnection())
            {
                connection.Open();

                return connection.Query<clsTotalMemeberReport>(
                    totalOfTotalMemberBuilder.RawSql,
                    totalOfTotalMemberBuilder.Parameters
                );
            }
        }

        /// <summary>
        /// Returns one row per check-in in the span, with the attendee, event name, schedule times
        /// and check-in and check-out times.
        /// </summary>
        public static IEnumerable<clsAttendanceReport> listAttendanceReport(DateTime fromDate, DateTime toDate)
        {
            SqlBuilder sqlBuilder = new SqlBuilder();
            // The column aliases UniqueID, CheckIn and Checkout match property names on
            // clsAttendanceReport. TimeIn is compared with the bounds as plain text, which orders
            // like time only when values are stored in the same yyyy-MM-dd HH:mm:ss layout. Inner
            // joins drop check-ins that have no schedule, event or attendee.
            var attendanceReportBuilder = sqlBuilder.AddTemplate(@"SELECT FirstName,LastName, EmailAddress as UniqueID, Company, BadgeID, StartTime, EndTime, TimeIn as CheckIn, TimeOut as Checkout, EventName 
                                                    FROM eventAttendance ea
                                                    JOIN  attendee a on ea.AttendeeID = a.ID
                                                    JOIN event e on ea.EventId = e.Id
                                                    JOIN eventSchedule es on ea.EventScheduleID = es.ID
                                                    WHERE ea.TimeIn >= @FromDate AND ea.TimeIn <= @ToDate",
                                                    new { FromDate = fromDate.ToString("yyyy-MM-dd HH:mm:ss"), ToDate = toDate.ToString("yyyy-MM-dd HH:mm:ss") });

            using (var connection = BaseDB.getDefaultConnection())
            {
                connection.Open();

                // The result is buffered before the connection is disposed, so the caller can
                // enumerate it after the method returns.
                return connection.Query<clsAttendanceReport>(
                    attendanceReportBuilder.RawSql,
                    attendanceReportBuilder.Parameters
                );
            }
        }

    }

    /// <summary>
    /// Row shape of listGuestAttendance. A guest row carries its host's AttendeeId, so host and
    /// guests can be grouped by that value.
    /// </summary>
    public class clsGuestUsers
    {
        public int AttendeeId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string BadgeID { get; set; }
        public string TimeIn { get; set; }
        public string TimeOut { get; set; }
        /// <summary>
        /// Filled from the text '0' for a host and '1' for a guest.
        /// </summary>
        public int IsGuest { get; set; }
        public string Comment { get; set; }
    }
    /// <summary>
    /// Row shape of listTotalMemberReport. TotalMemberBefore and TotalMemberAfter split the
    /// attendees around the given BadgeId; an attendee is counted in the split only when its unique
    /// ID casts to an integer.
    /// </summary>
    public class clsTotalMemeberReport
    {
        public int TotalMember { get; set; }
        public int TotalMemberBefore { get; set; }
        public int TotalMemberAfter { get; set; }
    }
    /// <summary>
    /// Holds one check-in row of listAttendanceReport. All fields are text as read from the
    /// database.
    /// </summary>
    public class clsAttendanceReport
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        /// <summary>
        /// Filled from the attendee's EmailAddress column through the UniqueID alias in the query.
        /// </summary>
        public string UniqueID { get; set; }
        public string Company { get; set; }
        public string BadgeID { get; set; }
        public string StartTime { get; set; }
        public string EndTime { get; set; }
        public string CheckIn { get; set; }
        public string Checkout { get; set; }
        public string EventName { get; set; }
    }
}
