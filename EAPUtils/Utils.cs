/*
 * Builds every storage path the application uses under the current user's application-data folder,
 * each a fixed subfolder name joined to it. Every getter recomputes from GetAppDataPath on each
 * call, so nothing is cached and no directory is created here.
 */
using System;
using System.IO;

namespace EAPUtils
{
    public class Utils
    {
        public const string APPDATA_FOLDER = "Event-Attendance Pro";
        public static string GetDBFolder()
        {
            return Path.Combine(GetAppDataPath(), "DB");
        }
        public static string GetDBFilePath()
        {
            // The SQLite file sits inside GetDBFolder, so any change to that folder moves the
            // database file with it.
            return Path.Combine(GetDBFolder(), "EmployeeEvent.sqlite");
        }
        public static string GetImagesFolder()
        {
            return Path.Combine(GetAppDataPath(), "AttendeeImages");
        }
		private static string GetStickerFileFolder()
        {
            return Path.Combine(GetAppDataPath(), "PrintStickerResource");
        }
        /// <summary>
        /// Same rule as CombineAppDataPath: a rooted FileName replaces the sticker folder entirely.
        /// </summary>
        public static string GetStickerFilePath(string FileName)
        {
            return Path.Combine(GetStickerFileFolder(), FileName);
        }
        public static string GetTempImagesFolder()
        {
            return Path.Combine(GetAppDataPath(), "TempImages");
        }
        public static string CombineAppDataPath(string path)
        {
            // Path.Combine returns a rooted argument unchanged, so "C:\x" yields "C:\x" rather
            // than a subpath of the data folder.
            return Path.Combine(GetAppDataPath(), path);
        }
        public static string GetBadgeFolder()
        {
            return Path.Combine(GetAppDataPath(), "Badges");
        }
        public static string CombineWithBadgeFolder(string badgeName)
        {
            return Path.Combine(GetBadgeFolder(), badgeName);
        }
        public static string CombineWithBadgeFolder(string badgeName, string file)
        {
            // Nested Combine gives Badges\badgeName\file; an empty badgeName is skipped, giving
            // Badges\file.
            return Path.Combine(Path.Combine(GetBadgeFolder(), badgeName), file);
        }
        public static string GetAppDataPath()
        {
            // Changing APPDATA_FOLDER relocates the database, images, stickers and badges
            // together.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), APPDATA_FOLDER);
        }
    }
}
