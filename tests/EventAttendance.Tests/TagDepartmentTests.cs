/*
 * Round-trips tags and departments through their tables. insert writes the new ID back onto the
 * object and update changes the name. The duplicate checks compare names case-insensitively and
 * exclude the row whose ID is passed. A tag set to inactive no longer counts as a duplicate.
 */
using System.Linq;
using RenriNor.EventAttendanceDB;
using RenriNor.Model;
using Xunit;

namespace EventAttendance.Tests
{
    public class TagDepartmentTests : IClassFixture<TestDatabase>
    {
        [Fact]
        public void TagIsAddedEditedAndDeactivated()
        {
            var tag = new clsTag { Name = "Speaker", Description = "Talks", Active = 1 };
            long id = tblTag.insert(tag);
            Assert.Equal(id, tag.Id);
            Assert.Contains(tblTag.get(), t => t.Id == id && t.Name == "Speaker");

            // A duplicate is another active tag of the same name, in any case.
            Assert.True(tblTag.IsTagExist("SPEAKER", 0));
            // Passing the tag's own ID excludes it, so editing a tag doesn't flag the tag itself.
            Assert.False(tblTag.IsTagExist("Speaker", tag.Id));

            tag.Name = "Keynote";
            Assert.True(tblTag.update(tag));
            Assert.Equal("Keynote", tblTag.getAll().Single(t => t.Id == id).Name);

            tag.Active = 0;
            Assert.True(tblTag.update(tag));
            // After Active is set to 0, the name no longer counts as taken.
            Assert.False(tblTag.IsTagExist("Keynote", 0));
        }

        [Fact]
        public void DepartmentIsAddedEditedAndDuplicatesFound()
        {
            // The count is read first because departments from other tests in the class may
            // already exist.
            long before = tblDepartment.count();
            var dept = new clsDepartment { Name = "Finance", Description = "Money" };
            long id = tblDepartment.insert(dept);
            Assert.Equal(id, dept.Id);
            Assert.Equal(before + 1, tblDepartment.count());

            Assert.True(tblDepartment.IsDepartmentExist("finance", 0));
            Assert.False(tblDepartment.IsDepartmentExist("Finance", dept.Id));

            dept.Name = "Accounts";
            Assert.True(tblDepartment.update(dept));
            Assert.Equal("Accounts", tblDepartment.getAll().Single(d => d.Id == id).Name);
            // Updating an ID that has no row returns false rather than throwing.
            Assert.False(tblDepartment.update(new clsDepartment { Id = 9999, Name = "Nowhere" }));
        }
    }
}
