/*
 * Holds application-wide state as static properties that every caller reads and writes directly.
 * This state covers the current user, printer choice, feature switches, actual start and end
 * times, a captured Bitmap and a pager index.
 */
using Dapper;
using RenriNor.EventAttendanceDB;
using System;

namespace RenriNor.Model
{
    public static class GlobalClass
    {
        /// <summary>
        /// Set once when the class is first used and not refreshed afterwards.
        /// </summary>
        public static System.DateTime CurrentMonthDate { get; set; } = DateTime.Now;
        public static bool IsMonthChanged { get; set; } = false;
        public static string UserName { get; set; } = "";
        public static string PrinterName { get; set; } = "";
        /// <summary>
        /// Printing and the RFID reader are both off until code sets these flags.
        /// </summary>
        public static bool AllowPrint { get; set; } = false; 
        public static bool AllowRFIDReader { get; set; } = false;
        public static DateTime ActualStartTime { get; set; }
        public static DateTime ActualEndTime { get; set; }


         public static System.Drawing.Bitmap CurrentCapturedImage { get; set; }
         public static int oldGridPagerIndex { get; set; }
         public static bool StopRFIDThread { get; set; } = false;




    } 
}
