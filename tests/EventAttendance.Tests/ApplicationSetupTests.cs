/*
 * Exercises the single login record and the calls that clear the data. The first test inserts a
 * user, checks logins, renames it through update and checks again; the reset tests fill several
 * tables, make one sweeping call, then check each table through its own query. Each class takes a
 * TestDatabase fixture, which xUnit creates once per class and shares among that class's tests, so
 * tests in one class see each other's rows.
 */
using System;
using System.Linq;
using RenriNor.EventAttendanceDB;
using RenriNor.Model;
using Xunit;

namespace EventAttendance.Tests
{
    public class ApplicationSetupTests : IClassFixture<TestDatabase>
    {
        [Fact]
        public void FirstUserIsCreatedThenChangedAndLogsIn()
        {
            // Passes only if the fixture's database starts with no user record.
            Assert.False(ApplicationSetup.isAnyKeyExist());
            var user = new clsUserInfo { UserName = "admin", Password = "secret" };
            // insert both returns the new row's ID and writes it back into user.ID, which the next
            // two checks rely on.
            long id = ApplicationSetup.insert(user);
            Assert.True(id > 0);
            Assert.Equal(id, user.ID);
            Assert.True(ApplicationSetup.isAnyKeyExist());
            Assert.True(ApplicationSetup.IsValidUserLogin("admin", "secret"));
            // A right name with a wrong password and a wrong name with a right password must both
            // fail.
            Assert.False(ApplicationSetup.IsValidUserLogin("admin", "wrong"));
            Assert.False(ApplicationSetup.IsValidUserLogin("other", "secret"));

            var first = ApplicationSetup.getFirstRecord();
            first.UserName = "owner";
            first.Password = "changed";
            Assert.True(ApplicationSetup.update(first));
            Assert.True(ApplicationSetup.IsValidUserLogin("owner", "changed"));
            // The old credentials failing shows that update rewrote the existing record rather
            // than adding a second one.
            Assert.False(ApplicationSetup.IsValidUserLogin("admin", "secret"));
            // The ConnStr overload reaches the same file through #DataDirectory#.
            Assert.True(ApplicationSetup.IsValidUserLogin("Data Source=#DataDirectory#/DB/EmployeeEvent.sqlite", "owner", "changed"));
        }
    }

    /// <summary>
    /// The calls that wipe or deactivate everything, each on a database of its own.
    /// </summary>
    public class ResetTests : IClassFixture<TestDatabase>
    {
        [Fact]
        public void ResetDeletesAllDataButKeepsTheUser()
        {
            ApplicationSetup.insert(new clsUserInfo { UserName = "admin", Password = "pw" });
            tblDepartment.insert(new clsDepartment { Name = "Sales" });
            tblTag.insert(new clsTag { Name = "VIP", Active = 1 });
            var attendee = TestDatabase.AddAttendee("Ann", "Lee", "B1");
            tblAttendeeTag.insertAttendeeTag(new clsAttendeeTag { AttendeeID = attendee.ID, TagID = 1 });
            var schedule = TestDatabase.AddEventWithSchedule("Gala", DateTime.Now, DateTime.Now.AddHours(1));
            tblEventAttendance.insert(new clsEventAttendance { EventID = schedule.EventID, AttendeeID = (int)attendee.ID, EventScheduleID = schedule.ID, TimeIn = DateTime.Now });

            // Each check below reads a table that held a row before this call.
            Assert.True(ApplicationSetup.resetAllApplicationData());

            Assert.Equal(0, tblAttendee.countOfExistingAllAttendees());
            Assert.Equal(0, tblDepartment.count());
            Assert.Equal(0, tblTag.count());
            Assert.Empty(tblEvent.getAllEvents());
            Assert.Null(tblEventSchedule.getById(schedule.ID));
            Assert.False(tblEventAttendance.isAnyAttendanceExistsForEvent(schedule.EventID));
            Assert.Empty(tblAttendeeTag.getByAttendeeId(attendee.ID));
            // The login record survives the reset, so the stored user still logs in.
            Assert.True(ApplicationSetup.IsValidUserLogin("admin", "pw"));
        }

        [Fact]
        public void DeactivateAllKeepsRowsAndReportsWhetherAnyChanged()
        {
            TestDatabase.AddAttendee("Deac", "One", "DA1", "S-1");
            TestDatabase.AddAttendee("Deac", "Two", "DA2", "S-2");

            // deleteAll deactivates rather than deletes: the active count drops to zero while the
            // search with the active flag false still finds both rows, page size 0 returning every
            // match.
            Assert.True(tblAttendee.deleteAll());
            Assert.Equal(0, tblAttendee.countOfExistingAllAttendees());
            Assert.Equal(2, tblAttendee.get(null, null, false, "Deac", 1, 0).Count());
            // With no active rows left there is nothing to change, so a second call returns false.
            Assert.False(tblAttendee.deleteAll());
            // An attendee ID held only by inactive rows may be given again.
            Assert.False(tblAttendee.checkIfAttendeeIDExists("S-1", 0));
            Assert.False(tblAttendee.checkIfBadgeIDExists("DA1", 0));
            // IsBadgeExist, unlike checkIfBadgeIDExists, still counts the inactive row's badge.
            Assert.True(tblAttendee.IsBadgeExist("DA1"));
        }
    }
}
