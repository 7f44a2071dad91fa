/*
 * Covers the attendance table and its guest rows: check-in and check-out through insert and
 * update, a batch of manual marks that both updates and inserts, deletion, guest counting and
 * listing, and the manual attendance query. Several calls go through the overloads that take a
 * connection string, and their results are checked against the default overloads, so both must
 * reach the same database. Schedules are built around DateTime.Now so they are current when the
 * test runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenriNor.EventAttendanceDB;
using RenriNor.Model;
using Xunit;

namespace EventAttendance.Tests
{
    public class AttendanceTests : IClassFixture<TestDatabase>
    {
        /// <summary>
        /// Connection string for the overloads that take one; what they write is read back through
        /// the default overloads and the other way round.
        /// </summary>
        private const string ConnStr = "Data Source=#DataDirectory#/DB/EmployeeEvent.sqlite";

        [Fact]
        public void CheckInThenCheckOut()
        {
            var schedule = TestDatabase.AddEventWithSchedule("Check-in", DateTime.Now.AddMinutes(-10), DateTime.Now.AddHours(1));
            var attendee = TestDatabase.AddAttendee("Chad", "In", "CI1");
            // No attendance row exists yet, so the attendee counts as not checked in.
            Assert.False(tblEventAttendance.IsAlreadyCheckedIn(schedule.ID, attendee.ID));

            var row = new clsEventAttendance { EventID = schedule.EventID, AttendeeID = (int)attendee.ID, EventScheduleID = schedule.ID, TimeIn = DateTime.Now };
            // insert returns the new ID and also sets row.ID, as the next assertion checks.
            long id = tblEventAttendance.insert(row);
            Assert.Equal(id, row.ID);
            Assert.True(tblEventAttendance.IsAlreadyCheckedIn(schedule.ID, attendee.ID));
            Assert.True(tblEventAttendance.isAnyAttendanceExistsForEvent(schedule.EventID));

            var found = tblEventAttendance.getByAttendeeAndEventScheduleID(schedule.ID, attendee.ID);
            // TimeOut stays null until a check-out is written.
            Assert.Null(found.TimeOut);
            found.TimeOut = DateTime.Now.AddMinutes(30);
            Assert.True(tblEventAttendance.update(ConnStr, found));
            Assert.NotNull(tblEventAttendance.getByAttendeeAndEventScheduleID(ConnStr, schedule.ID, attendee.ID).TimeOut);

            // A second check-in row is the one found from then on.
            long second = tblEventAttendance.insert(ConnStr, new clsEventAttendance { EventID = schedule.EventID, AttendeeID = (int)attendee.ID, EventScheduleID = schedule.ID, TimeIn = DateTime.Now });
            Assert.Equal(second, tblEventAttendance.getByAttendeeAndEventScheduleID(schedule.ID, attendee.ID).ID);
        }

        [Fact]
        public void ManualMarksInsertNewRowsUpdateOldOnesAndUndo()
        {
            var schedule = TestDatabase.AddEventWithSchedule("Manual", DateTime.Now.AddHours(-1), DateTime.Now.AddHours(1));
            var a = TestDatabase.AddAttendee("Man", "One", "MA1");
            var b = TestDatabase.AddAttendee("Man", "Two", "MA2");
            long existing = tblEventAttendance.insert(new clsEventAttendance { EventID = schedule.EventID, AttendeeID = (int)a.ID, EventScheduleID = schedule.ID, TimeIn = DateTime.Now.AddMinutes(-30) });
            // A whole hour with no seconds, so the exact comparison below does not depend on how
            // finely the stored time keeps fractions of a second.
            var outTime = DateTime.Now.Date.AddHours(23);

            // In one batch, a mark carrying an existing ID updates that row, here adding its
            // TimeOut, and a mark with no ID adds a new row, which the two lookups below confirm.
            tblEventAttendance.insert(new List<clsEventAttendance>
            {
                new clsEventAttendance { ID = (int)existing, EventID = schedule.EventID, AttendeeID = (int)a.ID, EventScheduleID = schedule.ID, TimeIn = DateTime.Now.AddMinutes(-30), TimeOut = outTime },
                new clsEventAttendance { EventID = schedule.EventID, AttendeeID = (int)b.ID, EventScheduleID = schedule.ID, TimeIn = DateTime.Now }
            });

            Assert.Equal(outTime, tblEventAttendance.getByAttendeeAndEventScheduleID(schedule.ID, a.ID).TimeOut);
            var marked = tblEventAttendance.getByAttendeeAndEventScheduleID(schedule.ID, b.ID);
            Assert.True(tblEventAttendance.delete(marked.ID));
            Assert.False(tblEventAttendance.IsAlreadyCheckedIn(schedule.ID, b.ID));
            // Deleting an ID that is already gone returns false.
            Assert.False(tblEventAttendance.delete(marked.ID));
        }

        [Fact]
        public void GuestsAreRecordedCountedAndListed()
        {
            var schedule = TestDatabase.AddEventWithSchedule("Guest night", DateTime.Now.AddMinutes(-10), DateTime.Now.AddHours(1));
            var host = TestDatabase.AddAttendee("Hosting", "Member", "GH1", email: "host@example.com");
            int attendance = (int)tblEventAttendance.insert(new clsEventAttendance { EventID = schedule.EventID, AttendeeID = (int)host.ID, EventScheduleID = schedule.ID, TimeIn = DateTime.Now });
            foreach (var name in new[] { "Gina", "Gus" })
                tblEventGuestAttendence.add(new clsEventGuestAttendence { HostAttendeeID = (int)host.ID, EventID = schedule.EventID, EventScheduleID = schedule.ID, EventAttendenceId = attendance, FirstName = name, LastName = "Guest", EmailAddress = name.ToLower() + "@example.com", CreatedOn = DateTime.Now });
            // This guest shares the host's attendance row but has another schedule ID and was
            // created a year back, so it must stay out of the guest list and out of both counts
            // below.
            tblEventGuestAttendence.add(ConnStr, new clsEventGuestAttendence { HostAttendeeID = (int)host.ID, EventID = schedule.EventID, EventScheduleID = schedule.ID + 1, EventAttendenceId = attendance, FirstName = "Earlier", CreatedOn = DateTime.Now.AddYears(-1) });

            // Gus was added after Gina and is listed first, so the list comes back newest first.
            Assert.Equal(new[] { "Gus", "Gina" }, tblEventGuestAttendence.GetGuestList(schedule.ID, host.ID).Select(g => g.FirstName));

            long year = 0, visit = 0;
            // getCounts writes the year and visit counts into the two ref variables, which start
            // at zero.
            tblEventGuestAttendence.getCounts(ConnStr, host.ID, schedule.EventID, schedule.ID, ref year, ref visit);
            Assert.Equal(2, year);
            Assert.Equal(2, visit);

            var guests = tblAttendee.getGuestAttendee(schedule.EventID, host.ID, attendance);
            // Three, not two: this lookup keys on event, host and attendance row, so the guest
            // from the other schedule is included too.
            Assert.Equal(3, guests.Count);
            Assert.All(guests, g => Assert.Equal("Hosting", g.HostFirstName));
            // Each guest row carries the host's first name and the host's badge ID, not values of
            // its own.
            Assert.All(guests, g => Assert.Equal("GH1", g.BadgeID));
            // Assert.Single with a filter fails unless exactly one row is named Gina; the ConnStr
            // overload must return the same guests.
            var guest = Assert.Single(tblAttendee.getGuestAttendee(ConnStr, schedule.EventID, host.ID, attendance), g => g.FirstName == "Gina");
            Assert.Equal("gina@example.com", guest.EmailAddress);
        }

        [Fact]
        public void ManualAttendanceListBindsItsSchedule()
        {
            var schedule = TestDatabase.AddEventWithSchedule("Listed", DateTime.Now.AddHours(-1), DateTime.Now.AddHours(1));
            TestDatabase.AddAttendee("Lisa", "Listed", "LS1");

            // Rows cannot be mapped into clsEventAttendees under Mono (its photo is a WPF image),
            // so this checks that the query runs: an unbound parameter fails in SQLite first.
            var ex = Record.Exception(() => tblAttendee.listAttendeeByEventSchedule(schedule.ID, "FirstName asc", 1, 10, 1, ""));
            // A null exception passes too; ex?.Message only supplies the failure text.
            Assert.False(ex is System.Data.SQLite.SQLiteException, ex?.Message);
        }
    }
}
