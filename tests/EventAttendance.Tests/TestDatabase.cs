/*
 * Gives each test class an empty data folder and a SQLite file built from Schema.sql, plus helpers
 * that insert attendees and events through the program's own table classes. The constructor
 * deletes and recreates the folder, points the DataDirectory domain setting at it, then runs the
 * schema. Dispose clears pooled connections before deleting the folder again. Parallel test runs
 * are switched off for the assembly, because every class uses the same folder path and the
 * process-wide DataDirectory setting.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SQLite;
using System.IO;
using Dapper;
using RenriNor.EventAttendanceDB;
using RenriNor.Model;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EventAttendance.Tests
{
    /// <summary>
    /// A fresh database for one test class: the DefaultFolderPath folder, emptied and made
    /// DataDirectory, holding DB/EmployeeEvent.sqlite created from the schema that ships with RenriNor.
    /// </summary>
    public class TestDatabase : IDisposable
    {
        /// <summary>
        /// The path comes from DefaultFolderPath in the test configuration and is made absolute, so
        /// every fixture instance reuses the same folder.
        /// </summary>
        public string Folder { get; } = Path.GetFullPath(ConfigurationManager.AppSettings["DefaultFolderPath"]);

        public TestDatabase()
        {
            // Deleting first removes any database left behind by an earlier run or class.
            if (Directory.Exists(Folder))
                Directory.Delete(Folder, true);
            Directory.CreateDirectory(Path.Combine(Folder, "DB"));
            // This is set before any test runs, so code that resolves the database through the
            // DataDirectory setting reaches this folder.
            AppDomain.CurrentDomain.SetData("DataDirectory", Folder);
            using (var conn = new SQLiteConnection("Data Source=" + Path.Combine(Folder, "DB", "EmployeeEvent.sqlite")))
            {
                conn.Open();
                // Schema.sql is read from the test output folder and run as one batch.
                conn.Execute(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Schema.sql")));
            }
        }

        public static clsAttendee AddAttendee(string firstName, string lastName, string badgeId, string attendeeId = null,
            string email = null, int? departmentId = null, bool isActive = true)
        {
            var attendee = new clsAttendee
            {
                FirstName = firstName, LastName = lastName, Company = "Acme", BadgeID = badgeId, AttendeeID = attendeeId,
                EmailAddress = email, DepartmentID = departmentId, IsActive = isActive, CreatedOn = DateTime.Now
            };
            // Callers read the attendee's ID from the returned object after add.
            tblAttendee.add(attendee);
            return attendee;
        }

        /// <summary>
        /// An active event with one schedule from start to end; returns the schedule.
        /// </summary>
        public static clsEventSchedule AddEventWithSchedule(string name, DateTime start, DateTime end, int? departmentId = null, int? loginTime = null)
        {
            var ev = new clsEvent { EventName = name, Status = "Active", StartDate = start, EndDate = end, DepartmentID = departmentId, LoginTime = loginTime, RecurrencePatternID = 1 };
            tblEvent.add(ev);
            tblEventSchedule.insert(new List<clsEventSchedule> { new clsEventSchedule { EventID = ev.ID, StartTime = start, EndTime = end } });
            // The schedule is read back to get its database ID; with one schedule per event, the
            // last one is the only one.
            return tblEventSchedule.getLastScheduleByEventId(ev.ID);
        }

        public void Dispose()
        {
            // Pooled connections can keep the file open, so they are cleared before the delete; an
            // IOException is swallowed so that cleanup can't fail the run.
            SQLiteConnection.ClearAllPools();
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }
}
