/*
 * Exercises the event and schedule tables against the fixture's fresh SQLite file. It covers an
 * event's add, update and delete round trip, the stored recurrence patterns compared with
 * enumRecurrencePattern, and the listing, counting, paging and trimming of schedules. It also
 * checks which schedules count as ongoing for a given attendee. Each test builds rows through
 * TestDatabase helpers and the table classes, then reads them back through other query methods, so
 * one method's write is checked by another's read. The class shares one database, so assertions
 * pick out their own rows by ID or by a distinctive name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenriNor.Enums;
using RenriNor.EventAttendanceDB;
using RenriNor.Model;
using Xunit;

namespace EventAttendance.Tests
{
    public class EventScheduleTests : IClassFixture<TestDatabase>
    {
        [Fact]
        public void EventIsAddedUpdatedAndDeletedThroughBaseEvent()
        {
            // IsEndByDate and AllowGuest are set here so the later read can show that update,
            // which changes only Location and EndByDate, keeps them.
            var ev = new clsEvent { EventName = "Board", Status = "Active", StartDate = new DateTime(2026, 3, 1, 9, 0, 0), EndDate = new DateTime(2026, 3, 1, 10, 0, 0), IsEndByDate = true, AllowGuest = true };
            // add returns the new row's ID and also writes it back onto the object, which update,
            // getById and delete then rely on.
            long id = tblEvent.add(ev);
            Assert.Equal(id, ev.ID);

            ev.Location = "Room 4";
            ev.EndByDate = new DateTime(2026, 6, 1);
            Assert.True(tblEvent.update(ev));
            var stored = tblEvent.getById(ev.ID);
            Assert.Equal("Room 4", stored.Location);
            Assert.Equal(new DateTime(2026, 6, 1), stored.EndByDate);
            Assert.True(stored.AllowGuest);
            // RepeateAfter is never assigned on ev, yet it reads back as 1; the test pins that
            // default.
            Assert.Equal(1, stored.RepeateAfter);

            // delete reports whether a row went away: true the first time, then false once getById
            // returns null for the ID.
            Assert.True(tblEvent.delete(ev.ID));
            Assert.Null(tblEvent.getById(ev.ID));
            Assert.False(tblEvent.delete(ev.ID));
        }

        [Fact]
        public void RecurrencePatternsMatchTheEnum()
        {
            // The pattern table must hold exactly one row per enum member, with the member's
            // numeric value as ID and its name as text, so an added or renamed member without a
            // matching row fails here.
            var patterns = tblEvent.getAllRecurringPattern().ToDictionary(p => p.ID, p => p.RecurrencePattern);
            Assert.Equal(Enum.GetValues(typeof(enumRecurrencePattern)).Cast<enumRecurrencePattern>().ToDictionary(p => (int)p, p => p.ToString()), patterns);
        }

        [Fact]
        public void SchedulesAreListedCountedAndTrimmed()
        {
            // Both times fall at 10:00, two days back and three days ahead, so one schedule has
            // passed and two lie ahead whatever time of day the test runs.
            var past = DateTime.Now.AddDays(-2).Date.AddHours(10);
            var future = DateTime.Now.AddDays(3).Date.AddHours(10);
            // The helper creates the event with one past schedule and returns that schedule:
            // first.EventID is the event and first.ID is the schedule.
            var first = TestDatabase.AddEventWithSchedule("Weekly sync", past, past.AddHours(1));
            tblEventSchedule.insert(new List<clsEventSchedule>
            {
                new clsEventSchedule { EventID = first.EventID, StartTime = future, EndTime = future.AddHours(1) },
                new clsEventSchedule { EventID = first.EventID, StartTime = future.AddDays(7), EndTime = future.AddDays(7).AddHours(1) }
            });

            Assert.Equal(3, tblEventSchedule.count(first.EventID));
            // getLastScheduleByEventId returns the week-later schedule, which is both the last
            // inserted and the latest start.
            Assert.Equal(future.AddDays(7), tblEventSchedule.getLastScheduleByEventId(first.EventID).StartTime);
            // Only the past schedule counts as unchangeable, and it alone makes
            // isAnyEventSchedulePassed true.
            Assert.Equal(1, tblEventSchedule.countOfEventScheduleWhichCanNotBeChanged(first.EventID));
            Assert.True(tblEventSchedule.isAnyEventSchedulePassed(first.EventID));

            // A one-day window on the future date must yield this event's schedule exactly once;
            // Single fails if the month view repeats it.
            var month = tblEventSchedule.getMonthwiseEventSchedule(future.Date, future.Date.AddDays(1)).Single(s => s.EventID == first.EventID);
            Assert.Equal("Weekly sync", month.EventName);
            // EventNameWithDate puts the start time in 12-hour form, with AM or PM, before the
            // event name.
            Assert.Equal("10:00 AM: Weekly sync", month.EventNameWithDate);
            // A DateTime with a time of day still finds the schedule on that day.
            Assert.Contains(tblEventSchedule.getDailyEventSchedule(past), s => s.ID == first.ID);

            // Lowercase 'weekly' matches 'Weekly sync'. With the last two arguments 1 and 2, the
            // listing returns 2 rows while count with the same arguments reports all 3, so those
            // arguments limit the page but not the total.
            var listed = tblEventSchedule.listEventSchedules(past.Date, future.AddDays(8), "weekly", 1, 2).ToList();
            Assert.Equal(2, listed.Count);
            Assert.Equal(3, tblEventSchedule.count(past.Date, future.AddDays(8), "weekly", 1, 2));
            Assert.Equal(0, tblEventSchedule.count(past.Date, future.AddDays(8), "no such", 1, 0));

            // Both future schedules are removed and the past one is kept, so the count drops from
            // 3 to 1.
            Assert.True(tblEventSchedule.deleteSchedulesStartingInFuture(first.EventID));
            Assert.Equal(1, tblEventSchedule.count(first.EventID));
            // An event ID with no schedules reports no passed schedule rather than throwing.
            Assert.False(tblEventSchedule.isAnyEventSchedulePassed(-1));
        }

        [Fact]
        public void OngoingSchedulesFollowDepartmentTagsAndLoginTime()
        {
            // One captured now is passed to every query, so all schedules are judged against the
            // same instant.
            var now = DateTime.Now;
            int dept = (int)tblDepartment.insert(new clsDepartment { Name = "Ongoing dept" });
            int tag = (int)tblTag.insert(new clsTag { Name = "Ongoing tag", Active = 1 });
            var member = TestDatabase.AddAttendee("In", "Dept", "OG1", departmentId: dept);
            var tagged = TestDatabase.AddAttendee("Has", "Tag", "OG2");
            var outsider = TestDatabase.AddAttendee("No", "Match", "OG3");
            tblAttendeeTag.insertAttendeeTag(new clsAttendeeTag { AttendeeID = tagged.ID, TagID = tag });

            // This event is running now and is limited to department dept, so of the three
            // attendees only member sees it.
            var forDept = TestDatabase.AddEventWithSchedule("Dept meeting", now.AddMinutes(-5), now.AddHours(1), dept);
            // dept + 1000 is a department no attendee belongs to, so this event reaches the tagged
            // attendee only through the event tag added next.
            var forTag = TestDatabase.AddEventWithSchedule("Tag meeting", now.AddMinutes(-5), now.AddHours(1), dept + 1000);
            tblEventTag.insert(new clsEventTag { EventId = forTag.EventID, TagId = tag });
            // It starts in 10 minutes with a 15-minute login time, so check-in is already open,
            // and with no department or tag it is offered to all three attendees.
            var open = TestDatabase.AddEventWithSchedule("Town hall", now.AddMinutes(10), now.AddHours(1), loginTime: 15);
            // It starts in 20 minutes, outside the 15-minute login window, so no one sees it yet.
            var notYet = TestDatabase.AddEventWithSchedule("Later", now.AddMinutes(20), now.AddHours(1), loginTime: 15);

            Func<clsAttendee, IEnumerable<int>> ongoing = a => tblEventSchedule.getOnGoingEventSchedule(now, (int)a.ID).Select(s => s.ID);
            // Results are sorted because the query's order isn't asserted; IDs rise with
            // insertion, so forDept comes before open.
            Assert.Equal(new[] { forDept.ID, open.ID }, ongoing(member).OrderBy(i => i));
            Assert.Equal(new[] { forTag.ID, open.ID }, ongoing(tagged).OrderBy(i => i));
            Assert.Equal(new[] { open.ID }, ongoing(outsider));
            Assert.DoesNotContain(notYet.ID, ongoing(outsider));
            // The overload that takes a connection string to the same file the fixture created
            // must return the same schedule with its event ID.
            Assert.Equal(forTag.EventID, tblEventSchedule.getOnGoingEventSchedule("Data Source=#DataDirectory#/DB/EmployeeEvent.sqlite", now, (int)tagged.ID).Single(s => s.ID == forTag.ID).EventID);
            Assert.Single(tblEventTag.getTagsByEventID(forTag.EventID));
        }
    }
}
