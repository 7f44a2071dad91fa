using RenriNor.EventAttendanceDB;
using RenriNor.Enums;
using RenriNor.Model;
using System.Windows;
using System.Windows.Controls;

namespace EventAttendance.Pages
{
    /// <summary>
    /// Interaction logic for PasswordSetup.xaml
    /// Creates the first user, or changes the user name and password of the existing one.
    /// </summary>
    public partial class PasswordSetup : Page
    {
        private DlgViewModel _ViewModel;
        public DlgViewModel VM
        {
            get { return _ViewModel; }
            set { _ViewModel = value; }
        }

        private clsUserInfo _userInfo;

        public PasswordSetup()
        {
            InitializeComponent();
            VM = new DlgViewModel(this);
            // The first record is the one user; the stored licence key in it is kept on update.
            _userInfo = ApplicationSetup.getFirstRecord();
            if (_userInfo == null)
            {
                _userInfo = new clsUserInfo();
                VM.Title = "Create User";
            }
            else
            {
                txtUserName.Text = _userInfo.UserName;
                VM.Title = "Change User Name and Password";
            }
            txtUserName.Focus();
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(txtUserName.Text) || string.IsNullOrEmpty(txtPassword.Password))
            {
                ModalWithPage.ShowModalWithPage(new CustomMessageBox((int)enumMessageType.ErrorMsg, "Please enter user name and password."));
                return;
            }
            // Stored as typed, as Login compares it.
            _userInfo.UserName = txtUserName.Text;
            _userInfo.Password = txtPassword.Password;
            _userInfo.ConfirmPassword = txtConfirmPassword.Password;
            if (_userInfo.Password != _userInfo.ConfirmPassword)
            {
                ModalWithPage.ShowModalWithPage(new CustomMessageBox((int)enumMessageType.ErrorMsg, "Password and Confirm Password do not match."));
                return;
            }

            if (_userInfo.ID > 0)
                ApplicationSetup.update(_userInfo);
            else
                ApplicationSetup.insert(_userInfo);
            // PasswordVerification checks the password against the signed-in user name.
            GlobalClass.UserName = _userInfo.UserName;
            ModalWithPage.ShowModalWithPage(new CustomMessageBox((int)enumMessageType.SuccessMsg, "User name and password saved successfully."));
            (this.Tag as ModalWithPage).PageReturn(true);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            (this.Tag as ModalWithPage).PageReturn(false);
        }
    }
}
