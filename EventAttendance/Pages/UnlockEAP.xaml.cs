/*
 * Dialog page that shows whether the copy is licensed and, on Unlock, passes the trimmed key to
 * LicenseVerifier.Verify. An accepted key is written under the current user's registry and through
 * ApplicationSetup.updateSerialKey. Helper.CheckLicensKeyInRegistry is called only after both
 * writes, and the hosting ModalWithPage is then closed with true. Cancel closes it with false, and
 * nothing is written.
 */
using Microsoft.Win32;
using RenriNor.EventAttendanceDB;
using System.Windows;
using System.Windows.Controls;

namespace EventAttendance.Pages
{
    /// <summary>
    /// Interaction logic for UnlockEAP.xaml
    /// Takes a licence key and has the licence service verify it. Only a key the service accepts
    /// is stored (registry and user record) and unlocks the program; any other leaves it a trial.
    /// </summary>
    public partial class UnlockEAP : Page
    {
        private DlgViewModel _ViewModel;
        public DlgViewModel VM
        {
            get { return _ViewModel; }
            set { _ViewModel = value; }
        }

        public UnlockEAP()
        {
            InitializeComponent();
            VM = new DlgViewModel(this);
            VM.Title = "Unlock";
            // The status text is set once when the page opens and is not updated after a
            // successful unlock, because the dialog closes then.
            txtStatus.Text = Helper.IsLicenseKeyVerified ? "This copy is licensed."
                : "This is a trial version, limited to " + Helper.TrialAttendeeLimit + " attendees. Enter your licence key to unlock it.";
            txtLicenseKey.Focus();
        }

        private void btnUnlock_Click(object sender, RoutedEventArgs e)
        {
            string key = txtLicenseKey.Text.Trim();
            if (string.IsNullOrEmpty(key))
            {
                ModalWithPage.ShowModalWithPage(new CustomMessageBox(2, "Please enter the licence key."));
                return;
            }
            // A refused key returns before any write, so the registry and the stored serial key
            // keep their earlier values.
            if (!LicenseServer.LicenseVerifier.Verify(key))
            {
                ModalWithPage.ShowModalWithPage(new CustomMessageBox(2, "The licence key is not valid. The program stays in trial mode."));
                return;
            }

            // CreateSubKey opens the key if it exists and creates it if it does not. The using
            // block closes the handle before the other steps run.
            using (RegistryKey regKey = Registry.CurrentUser.CreateSubKey(Helper.LicenseRegistryKey))
            {
                regKey.SetValue(Helper.LicenseRegistryValue, key);
            }
            ApplicationSetup.updateSerialKey(key);
            // This is called after the registry write so that it sees the key just stored.
            Helper.CheckLicensKeyInRegistry();
            ModalWithPage.ShowModalWithPage(new CustomMessageBox(1, "The licence key has been verified. Thank you."));
            (this.Tag as ModalWithPage).PageReturn(true);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            (this.Tag as ModalWithPage).PageReturn(false);
        }
    }
}
