/*
 * Checks the report queries in ReportsClass against attendance rows built in the fixture's
 * database. Each test places its event on its own day, offset from Day by 0, 40, 80 or 120 days,
 * so the date-range reports see only that test's rows even though the class shares one database.
 * CheckIn links an attendee to one schedule with a one-hour stay. Each report is then asked for a
 * one-day range or for one event ID.
 */
using System;
using System.Linq;
using RenriNor.EventAttendanceDB;
using RenriNor.Model;
using Xunit;

namespace EventAttendance.Tests
{
    public class ReportsTests : IClassFixture<TestDatabase>
    {
        /// <summary>
        /// This is the base day for the reports; tests offset from it so their date ranges don't
        /// overlap.
        /// </summary>
        private static readonly DateTime Day = new DateTime(2026, 5, 20, 9, 0, 0);

        private static int CheckIn(clsEventSchedule schedule, clsAttendee attendee, DateTime timeIn)
        {
            // insert returns the attendance row's ID; the guest test passes it on as the guest's
            // EventAttendenceId.
            return (int)tblEventAttendance.insert(new clsEventAttendance { EventID = schedule.EventID, AttendeeID = (int)attendee.ID, EventScheduleID = schedule.ID, TimeIn = timeIn, TimeOut = timeIn.AddHours(1) });
        }

        [Fact]
        public void AllEventsReportCountsPresentAttendeesInRange()
        {
            var inRange = TestDatabase.AddEventWithSchedule("Report A", Day, Day.AddHours(2));
            // A second event two months later lies outside the one-day range and must not appear.
            TestDatabase.AddEventWithSchedule("Report B", Day.AddMonths(2), Day.AddMonths(2).AddHours(2));
            var a = TestDatabase.AddAttendee("Rep", "One", "R1");
            CheckIn(inRange, a, Day);
            // Two check-ins by the same attendee still count as one present attendee.
            CheckIn(inRange, a, Day.AddMinutes(5));

            var rows = ReportsClass.listAllEventSchedulesWithEvents(Day.Date, Day.Date.AddDays(1)).ToList();
            var row = Assert.Single(rows);
            Assert.Equal("Report A", row.EventName);
            Assert.Equal(1, row.PresentAttendeesCount);
            Assert.Single(ReportsClass.listAllEventsWithAttendees(Day.Date, Day.Date.AddDays(1)));
        }

        [Fact]
        public void MemberAndGuestReportListsHostsThenTheirGuests()
        {
            var day = Day.AddDays(40);
            var schedule = TestDatabase.AddEventWithSchedule("Guest report", day, day.AddHours(2));
            var host = TestDatabase.AddAttendee("Hanna", "Host", "HG1");
            int attendance = CheckIn(schedule, host, day);
            // The guest is tied to the host's attendance row and schedule and is created one
            // minute after the check-in.
            tblEventGuestAttendence.add(new clsEventGuestAttendence { HostAttendeeID = (int)host.ID, EventID = schedule.EventID, EventScheduleID = schedule.ID, EventAttendenceId = attendance, FirstName = "Gwen", LastName = "Visitor", CreatedOn = day.AddMinutes(1) });

            var rows = ReportsClass.listGuestAttendance(day.Date, day.Date.AddDays(1)).ToList();
            // The report lists the host's row followed by one row per guest, so 1 host and 1 guest
            // give 2 rows.
            Assert.Equal(2, rows.Count);
            Assert.Equal(0, rows[0].IsGuest);
            // The host row has IsGuest 0, and its comment opens with the guest count.
            Assert.StartsWith("*** 1 guest(s) on", rows[0].Comment);
            Assert.Equal(1, rows[1].IsGuest);
            // A guest row's first name is prefixed with '*** ', and its comment names the host
            // with the badge ID and the day.
            Assert.Equal("*** Gwen", rows[1].FirstName);
            Assert.Equal("Guest of Hanna Host (HG1) on " + day.ToString("yyyy-MM-dd"), rows[1].Comment);
        }

        [Fact]
        public void TotalMemberReportSplitsAtTheUniqueIdAndNeedsNumbers()
        {
            var day = Day.AddDays(80);
            var schedule = TestDatabase.AddEventWithSchedule("Totals", day, day.AddHours(2));
            // Each attendee's email doubles as the unique ID the report splits on: 100, 200 and
            // 300.
            foreach (var unique in new[] { "100", "200", "300" })
                CheckIn(schedule, TestDatabase.AddAttendee("Tot", unique, "T" + unique, email: unique), day);

            string error = null;
            // With split value 200, both 100 and 200 count as before and 300 counts as after, so
            // the totals are 3, 2 and 1.
            var total = ReportsClass.listTotalMemberReport(schedule.EventID, 200, ref error).Single();
            Assert.Null(error);
            Assert.Equal(3, total.TotalMember);
            Assert.Equal(2, total.TotalMemberBefore);
            Assert.Equal(1, total.TotalMemberAfter);

            // One attendee with a non-numeric email makes the report return nothing and set the
            // error text through the ref parameter.
            CheckIn(schedule, TestDatabase.AddAttendee("Tot", "Text", "TX", email: "x@example.com"), day);
            Assert.Empty(ReportsClass.listTotalMemberReport(schedule.EventID, 200, ref error));
            Assert.Equal("Only Numbers are allowed in Unique ID", error);
        }

        [Fact]
        public void AttendanceReportHasOneRowPerCheckIn()
        {
            var day = Day.AddDays(120);
            var schedule = TestDatabase.AddEventWithSchedule("Attendance report", day, day.AddHours(2));
            CheckIn(schedule, TestDatabase.AddAttendee("Ada", "Report", "AR1", email: "ada@example.com"), day.AddMinutes(3));

            // One check-in yields one row, with UniqueID taken from the email and CheckIn as text
            // that parses back to the check-in time.
            var row = Assert.Single(ReportsClass.listAttendanceReport(day.Date, day.Date.AddDays(1)));
            Assert.Equal("ada@example.com", row.UniqueID);
            Assert.Equal("Attendance report", row.EventName);
            Assert.Equal(day.AddMinutes(3), DateTime.Parse(row.CheckIn));
        }
    }
}
