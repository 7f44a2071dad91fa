/*
 * Covers two program classes that work without the UI: the trial attendee limit in Helper and the
 * badge store in csGlobal, each run against the fixture's fresh database and folder. The trial
 * test first stores a license value in the current user's registry to show that a stored value
 * alone doesn't lift the limit, then fills the attendee table up to the limit. The badge test
 * saves details for two badges into their folders and reads them back by name and as a list.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using RenriNor.Model;
using Xunit;

namespace EventAttendance.Tests
{
    /// <summary>
    /// The program's classes that load without WPF: the trial limit and the badge store.
    /// </summary>
    public class TrialLimitTests : IClassFixture<TestDatabase>
    {
        [Fact]
        public void TrialBlocksTheAttendeePastTheLimitEvenWithAStoredKey()
        {
            // The key is removed in finally so it doesn't outlive the test even if the assert
            // fails.
            using (var key = Registry.CurrentUser.CreateSubKey(Helper.LicenseRegistryKey))
                key.SetValue(Helper.LicenseRegistryValue, "ANY-KEY-0000");
            try
            {
                Helper.CheckLicensKeyInRegistry();
                Assert.False(Helper.IsLicenseKeyVerified);
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(Helper.LicenseRegistryKey);
            }

            // With limit L, this gives L-1 active attendees plus one inactive one and the limit is
            // not yet exceeded; one more active attendee then makes CheckIfAttendeeLimitExceeded
            // return true.
            TestDatabase.AddAttendee("Gone", "Inactive", "TL0", isActive: false);
            for (int i = 1; i < Helper.TrialAttendeeLimit; i++)
                TestDatabase.AddAttendee("Trial", i.ToString(), "TL" + i);
            Assert.False(Helper.CheckIfAttendeeLimitExceeded(false));

            TestDatabase.AddAttendee("Trial", "Last", "TL-last");
            Assert.True(Helper.CheckIfAttendeeLimitExceeded(false));
        }
    }

    public class BadgeStoreTests : IClassFixture<TestDatabase>
    {
        [Fact]
        public void BadgeDetailsRoundTripAndListNewestFirst()
        {
            // The freshly emptied folder holds no badges yet.
            Assert.Empty(csGlobal.getBadgeList());
            var older = new clsBadge { name = "Visitor", lastModified = new DateTime(2026, 1, 2, 3, 4, 5), type = enumBadgeType.Badge_2x3_3inx4in };
            var newer = new clsBadge { name = "Staff", lastModified = new DateTime(2026, 2, 1), type = enumBadgeType.Badge_1x1_4inx6in };
            foreach (var badge in new[] { older, newer })
            {
                // Each badge's folder is created under the badge root before its details are saved
                // there.
                Directory.CreateDirectory(csGlobal.CombineWithBadgeFolder(badge.name));
                csGlobal.saveBadgeDetails(badge);
            }

            Assert.True(csGlobal.badgeWithSameNameExists("Visitor"));
            Assert.False(csGlobal.badgeWithSameNameExists("Guest"));
            var read = csGlobal.readBadgeDetails("Visitor");
            // Name, modification time to the second, and type must all survive the save and the
            // read.
            Assert.Equal(new object[] { older.name, older.lastModified, older.type }, new object[] { read.name, read.lastModified, read.type });
            // Staff, modified later, is expected before Visitor; these two names also sort
            // alphabetically in that order.
            Assert.Equal(new[] { "Staff", "Visitor" }, csGlobal.getBadgeList().Select(b => b.name));
        }
    }
}
