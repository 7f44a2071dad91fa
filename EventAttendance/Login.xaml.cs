/*
 * A WPF login page that checks the bound form through its view model, then checks the entered
 * credentials, stores the user name in a shared static field and opens either the main window or
 * the attendance window. Success and cancel both close the hosting modal. The page's Tag must hold
 * that ModalWithPage, or the cast gives null and the call throws.
 */
using EventAttendance.Pages;
using RenriNor.EventAttendanceDB;
using RenriNor.Enums;
using RenriNor.Model;
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace EventAttendance
{
    /// <summary>
    /// Interaction logic for Login.xaml
    /// </summary>
    public partial class Login : Page, INotifyPropertyChanged
    {

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the event only when a listener is attached.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        private DlgViewModel _ViewModel;

        public DlgViewModel VM
        {
            get
            {
                return _ViewModel;
            }
            set
            {
                _ViewModel = value;
                OnPropertyChanged("VM");
            }
        }

        public Login()
        {
            InitializeComponent();
            // Assigning through VM rather than the field raises the "VM" change notification.
            this.VM = new DlgViewModel(this);
            this.txtUserName.Focus();
        }
        private void btnSubmit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                 // The binding is validated before IsValid reads it, so the check reflects the
                 // current input.
                 this.VM.ValidateBinding(this.main_binding);
                if (VM.IsValid(this.main_binding))
                {
                    if(ApplicationSetup.IsValidUserLogin(txtUserName.Text,txtPassword.Password))
                    {
                        GlobalClass.UserName = txtUserName.Text;
                        // Unchecked opens the full main window. Checked opens only the attendance
                        // window.
                        if(chkAttendanceOnly.IsChecked.Value==false)
                        {
                            MainWindow _MainWindow = new MainWindow();
                            _MainWindow.Show();
                            (this.Tag as ModalWithPage).PageReturn(false);
                        }
                        else
                        {
                            MarkAttendanceWindow _MarkAttendanceWindow = new MarkAttendanceWindow();
                            _MarkAttendanceWindow.Show();
                            (this.Tag as ModalWithPage).PageReturn(false);
                           
                        }
                    }
                    else
                    {
                        // On rejected credentials an error message is shown and focus returns to
                        // the user name, leaving the page open.
                        ModalWithPage.ShowModalWithPage(new CustomMessageBox((int)enumMessageType.ErrorMsg, "Please provide valid login details."));
                        txtUserName.Focus();
                    }
                }
            }
            catch(Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Passes the same false as a successful login, so the host cannot tell the two apart by
        /// this value.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            (this.Tag as ModalWithPage).PageReturn(false);

        }
    }
}
