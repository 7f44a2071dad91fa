using log4net;
using Microsoft.Win32;
using RenriNor.EventAttendanceDB;
using System.Runtime.CompilerServices;
using System.Text;

namespace EventAttendance
{
    /// <summary>
    /// Shared helpers: logging, hex strings, the confirmation answer and the licence/trial state.
    /// Nothing here but ShowAttendeeLimitMessage touches WPF, so the licence and trial checks
    /// also run where WPF cannot load.
    /// </summary>
    public static class Helper
    {
        /// <summary>
        /// Number of active attendees a trial (no verified licence key) may hold.
        /// </summary>
        public const int TrialAttendeeLimit = 25;
        /// <summary>
        /// Registry key (under HKEY_CURRENT_USER) and value holding the licence key.
        /// </summary>
        public const string LicenseRegistryKey = @"Software\" + EAPUtils.Utils.APPDATA_FOLDER;
        public const string LicenseRegistryValue = "UserKey";

        private static readonly ILog log = LogManager.GetLogger(typeof(Helper));

        /// <summary>
        /// The answer of the last CustConfirmatioMsgBox.
        /// </summary>
        public static bool IsConfirmMsgStatusYes { get; set; }
        /// <summary>
        /// True only once a stored licence key has been accepted by the licence service.
        /// </summary>
        public static bool IsLicenseKeyVerified { get; private set; }

        public static void AddLog(string className, string method, string message)
        {
            log.Error(className + "." + method + ": " + message);
        }

        /// <summary>
        /// Lower-case hex of the bytes, two digits each.
        /// </summary>
        public static string ByteArrayToString(byte[] ba)
        {
            StringBuilder hex = new StringBuilder(ba.Length * 2);
            foreach (byte b in ba)
                hex.AppendFormat("{0:x2}", b);
            return hex.ToString();
        }

        /// <summary>
        /// Reads the licence key stored in the registry and has the licence service verify it.
        /// A missing key, or one the service refuses, leaves the program a trial.
        /// </summary>
        public static void CheckLicensKeyInRegistry()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(LicenseRegistryKey))
            {
                string userKey = key == null ? null : key.GetValue(LicenseRegistryValue) as string;
                IsLicenseKeyVerified = !string.IsNullOrEmpty(userKey) && LicenseServer.LicenseVerifier.Verify(userKey);
            }
        }

        /// <summary>
        /// True when the program is a trial and already holds TrialAttendeeLimit active attendees,
        /// so no more may be added. showMessage tells the user so when the limit is reached.
        /// </summary>
        public static bool CheckIfAttendeeLimitExceeded(bool showMessage)
        {
            if (IsLicenseKeyVerified)
                return false;
            bool exceeded = tblAttendee.countOfExistingAllAttendees() >= TrialAttendeeLimit;
            if (exceeded && showMessage)
                ShowAttendeeLimitMessage();
            return exceeded;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ShowAttendeeLimitMessage()
        {
            ModalWithPage.ShowModalWithPage(new Pages.CustomMessageBox((int)eMessageBoxType.Warning,
                "The trial version allows up to " + TrialAttendeeLimit + " attendees. Please purchase a licence key to add more."));
        }
    }
}
