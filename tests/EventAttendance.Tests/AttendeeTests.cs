/*
 * Checks the attendee table: adding, updating and finding by several keys, filtered and paged
 * search against its count, the uniqueness checks, the badge lookup's tolerance of case and a
 * leading zero, generated badge IDs, and the attendee's tag rows. The lookups below show that
 * TestDatabase.AddAttendee takes first name, last name, badge ID, attendee ID and e-mail in that
 * order, with department and active flag as named arguments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenriNor.EventAttendanceDB;
using RenriNor.Model;
using Xunit;

namespace EventAttendance.Tests
{
    public class AttendeeTests : IClassFixture<TestDatabase>
    {
        [Fact]
        public void AttendeeIsAddedUpdatedAndFoundById()
        {
            var attendee = TestDatabase.AddAttendee("Mia", "Khan", "MK01", "EMP-7", "mia@example.com");
            Assert.True(attendee.ID > 0);

            attendee.Company = "Globex";
            // UploadErrorMsg has no column, yet update must still succeed with it set.
            attendee.UploadErrorMsg = "not a column";
            Assert.True(tblAttendee.update(attendee));

            // The second argument of getAttendeeById picks the key: 1 matches the badge ID, 2 the
            // attendee ID and 3 the row ID given as text.
            Assert.Equal("Globex", tblAttendee.getAttendeeById("MK01", 1).Company);
            Assert.Equal(attendee.ID, tblAttendee.getAttendeeById("EMP-7", 2).ID);
            Assert.Equal(attendee.ID, tblAttendee.getAttendeeByUniqueId("mia@example.com").ID);
            Assert.Equal("Mia", tblAttendee.getAttendeeById("Data Source=#DataDirectory#/DB/EmployeeEvent.sqlite", attendee.ID.ToString(), 3).FirstName);
        }

        [Fact]
        public void SearchFiltersAndPagesAgreeWithCount()
        {
            // Five active Pager attendees: 1 to 3 in the department, 2 and 4 with the tag, 2 also
            // with a second tag ID; Pager6 is inactive.
            int dept = (int)tblDepartment.insert(new clsDepartment { Name = "Paging" });
            int tag = (int)tblTag.insert(new clsTag { Name = "Paged", Active = 1 });
            for (int i = 1; i <= 5; i++)
            {
                var a = TestDatabase.AddAttendee("Pager" + i, "Zed", "PG" + i, departmentId: i <= 3 ? dept : (int?)null);
                if (i % 2 == 0)
                    tblAttendeeTag.insertAttendeeTag(new clsAttendeeTag { AttendeeID = a.ID, TagID = tag });
                if (i == 2)
                    tblAttendeeTag.insertAttendeeTag(new clsAttendeeTag { AttendeeID = a.ID, TagID = tag + 1 });
            }
            TestDatabase.AddAttendee("Pager6", "Zed", "PG6", isActive: false);

            // The lower-case search still finds all five, so matching ignores case, and the true
            // flag leaves out the inactive Pager6.
            Assert.Equal(5, tblAttendee.count(null, null, true, "pager"));
            // Pages are numbered from 1: with two a page, page 1 holds Pager1 and Pager2 and page
            // 3 only Pager5.
            var page1 = tblAttendee.get(null, null, true, "pager", 1, 2).ToList();
            var page3 = tblAttendee.get(null, null, true, "pager", 3, 2).ToList();
            Assert.Equal(new[] { "Pager1", "Pager2" }, page1.Select(a => a.FirstName));
            Assert.Equal(new[] { "Pager5" }, page3.Select(a => a.FirstName));
            Assert.Equal("Paging", page1[0].DepartmentName);
            // A page holds attendees, not tag rows, and each attendee carries all its tags.
            Assert.Equal(2, page1[1].AttendeeTags.Count);

            Assert.Equal(3, tblAttendee.count(dept, null, true, "pager"));
            // Page size 0 returns every match, here the three department members.
            Assert.Equal(3, tblAttendee.get(dept, null, true, "pager", 1, 0).Count());
            // Pager2 has two tag rows but counts once, giving 2.
            Assert.Equal(2, tblAttendee.count(null, new List<int> { tag }, true, "pager"));
            Assert.Equal(new[] { "Pager2", "Pager4" }, tblAttendee.get(null, new List<int> { tag }, true, null, 1, 0).Select(a => a.FirstName));
            // Search also matches the badge ID, and with the flag false the inactive Pager6 is
            // found.
            Assert.Equal(1, tblAttendee.count(null, null, false, "PG6"));
        }

        [Fact]
        public void UniquenessChecksSkipOwnRowAndInactiveOnes()
        {
            var own = TestDatabase.AddAttendee("Uni", "Que", "UQ1", "A-100", "uq@example.com");
            TestDatabase.AddAttendee("Old", "Timer", "UQ2", "A-200", "old@example.com", isActive: false);

            Assert.True(tblAttendee.checkIfEmailExists("uq@example.com", 0));
            // The second argument is the caller's own row ID, whose match is ignored; 0 excludes
            // no row.
            Assert.False(tblAttendee.checkIfEmailExists("uq@example.com", own.ID));
            // Inactive attendees still hold their e-mail, but not their attendee or badge ID.
            Assert.True(tblAttendee.checkIfEmailExists("old@example.com", 0));
            Assert.True(tblAttendee.checkIfAttendeeIDExists("A-100", 0));
            Assert.False(tblAttendee.checkIfAttendeeIDExists("A-100", own.ID));
            Assert.False(tblAttendee.checkIfAttendeeIDExists("A-200", 0));
            Assert.True(tblAttendee.checkIfBadgeIDExists("UQ1", 0));
            Assert.False(tblAttendee.checkIfBadgeIDExists("UQ1", own.ID));
            Assert.False(tblAttendee.checkIfBadgeIDExists("UQ2", 0));
        }

        [Fact]
        public void BadgeLookupDropsOneLeadingZeroAndIgnoresCase()
        {
            var stored = TestDatabase.AddAttendee("Zero", "Lead", "0AB12", "SEC-9");
            var plain = TestDatabase.AddAttendee("No", "Zero", "CD34");

            // Both sides drop one leading zero before a case-insensitive compare: ab12 finds 0AB12
            // and 0cd34 finds CD34, while 000AB12 still keeps two zeros and finds nothing.
            Assert.Equal(stored.ID, tblAttendee.getByBadgeIDSecondaryID("ab12").ID);
            Assert.Equal(stored.ID, tblAttendee.getByBadgeIDSecondaryID("0AB12").ID);
            Assert.Equal(plain.ID, tblAttendee.getByBadgeIDSecondaryID("0cd34").ID);
            // The same call also matches the secondary ID, again ignoring case.
            Assert.Equal(stored.ID, tblAttendee.getByBadgeIDSecondaryID("sec-9").ID);
            Assert.Null(tblAttendee.getByBadgeIDSecondaryID("000AB12"));

            // IsBadgeIDExist uses the tolerant match; IsBadgeExist does not drop the zero, so AB12
            // is not found by it.
            Assert.True(tblAttendee.IsBadgeIDExist("AB12"));
            Assert.False(tblAttendee.IsBadgeExist("AB12"));
        }

        [Fact]
        public void GeneratedBadgeIdsUseTheAllowedSymbolsAndAreFree()
        {
            // Only the length, the alphabet and that no attendee holds the ID yet are checked; the
            // alphabet has no 0 or 1.
            var id = tblAttendee.GenerateNewBadgeID(8);
            Assert.Equal(8, id.Length);
            Assert.All(id, ch => Assert.Contains(ch, "ABCDEFGHIJKLMNOPQRSTUVWXYZ23456789"));
            Assert.False(tblAttendee.IsBadgeExist(id));
        }

        [Fact]
        public void AttendeeTagsAreReplacedPerAttendee()
        {
            var a = TestDatabase.AddAttendee("Tag", "Holder", "TH1");
            tblAttendeeTag.insertAttendeeTag(new clsAttendeeTag { AttendeeID = a.ID, TagID = 3 });
            tblAttendeeTag.insertAttendeeTag(new clsAttendeeTag { AttendeeID = a.ID, TagID = 4 });
            // Tag IDs 3 and 4 are written directly; OrderBy keeps the check independent of the
            // order rows come back in.
            Assert.Equal(new[] { 3, 4 }, tblAttendeeTag.getByAttendeeId(a.ID).Select(t => t.TagID).OrderBy(t => t));

            Assert.True(tblAttendeeTag.delete(a.ID));
            Assert.Empty(tblAttendeeTag.getByAttendeeId(a.ID));
            // delete removes every tag row of the attendee and returns false when there were none.
            Assert.False(tblAttendeeTag.delete(a.ID));
        }
    }
}
