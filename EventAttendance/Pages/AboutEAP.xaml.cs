using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace EventAttendance.Pages
{
    /// <summary>
    /// Interaction logic for AboutEAP.xaml
    /// Shows the program's name, version, and whether it runs licensed or as a trial.
    /// </summary>
    public partial class AboutEAP : Page
    {
        private DlgViewModel _ViewModel;
        public DlgViewModel VM
        {
            get { return _ViewModel; }
            set { _ViewModel = value; }
        }

        public AboutEAP()
        {
            InitializeComponent();
            VM = new DlgViewModel(this);
            VM.Title = "About";
            txtVersion.Text = "Version " + Assembly.GetExecutingAssembly().GetName().Version;
            txtLicense.Text = Helper.IsLicenseKeyVerified ? "Licensed version"
                : "Trial version (up to " + Helper.TrialAttendeeLimit + " attendees)";
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            (this.Tag as ModalWithPage).PageReturn(true);
        }
    }
}
