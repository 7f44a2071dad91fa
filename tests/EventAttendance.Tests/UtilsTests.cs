/*
 * Pins the path layout under the per-user application-data folder and the badge sheet sizes for
 * each badge type, without using the database. Every expected path is built from the same root, so
 * renaming a folder under that root shows up as a failure here.
 */
using System;
using System.IO;
using EAPUtils;
using RenriNor.Model;
using Xunit;

namespace EventAttendance.Tests
{
    public class UtilsTests
    {
        [Fact]
        public void PathsLieUnderTheAppDataFolder()
        {
            string root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Utils.APPDATA_FOLDER);
            Assert.Equal(root, Utils.GetAppDataPath());
            Assert.Equal(Path.Combine(root, "DB", "EmployeeEvent.sqlite"), Utils.GetDBFilePath());
            Assert.Equal(Path.Combine(root, "AttendeeImages"), Utils.GetImagesFolder());
            Assert.Equal(Path.Combine(root, "PrintStickerResource", "PrintTemplate.rtf"), Utils.GetStickerFilePath("PrintTemplate.rtf"));
            Assert.Equal(Path.Combine(root, "Badges", "Visitor", "badge.xaml"), Utils.CombineWithBadgeFolder("Visitor", "badge.xaml"));
            // A rooted path is not kept inside the folder.
            Assert.Equal("/elsewhere", Utils.CombineAppDataPath("/elsewhere"));
        }

        [Fact]
        public void BadgeSizesFollowTheirType()
        {
            var sheet = BadgeUtils.getBadgeTypeDetails(enumBadgeType.Badge_2x3_3inx4in);
            // Sizes are in centimetres: 3 in is 7.62 and 4 in is 10.16, on a 27.94 by 21.59 sheet,
            // with six badges per sheet.
            Assert.Equal(new[] { 7.62, 10.16, 27.94, 21.59 }, new[] { sheet.badgeHeight, sheet.badgeWidth, sheet.pageHeight, sheet.pageWidth });
            Assert.Equal(6, sheet.badgePerRow * sheet.rowPerPage);

            var single = BadgeUtils.getBadgeTypeDetails(enumBadgeType.Badge_1x1_2125inx38125in);
            Assert.Equal(single.badgeWidth, single.pageWidth);
            // 2.125 in is 5.3975 cm; this single-badge type's page is exactly one badge wide and
            // one badge high.
            Assert.Equal(5.3975, single.pageHeight);
            Assert.Equal(1, single.badgePerRow * single.rowPerPage);

            // An undefined type gets zero badges per row but still has a page height of 27.94.
            var unknown = BadgeUtils.getBadgeTypeDetails((enumBadgeType)99);
            Assert.Equal(0, unknown.badgePerRow);
            Assert.Equal(27.94, unknown.pageHeight);
        }
    }
}
