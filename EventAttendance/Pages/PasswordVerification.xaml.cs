/*
 * Asks for a password and checks it with ApplicationSetup against GlobalClass.UserName. When the
 * check passes, it resets all application data and reports the outcome in a message box. A wrong
 * password shows an error and leaves the page open for another try. Both a finished reset attempt
 * and Cancel return control to the ModalWithPage held in the page's Tag.
 */
using EventAttendance.Properties;
using RenriNor.EventAttendanceDB;
using RenriNor.Enums;
using RenriNor.Model;
using System;
using System.Windows;
using System.Windows.Controls;

namespace EventAttendance.Pages
{
    /// <summary>
    /// Interaction logic for PasswordVerification.xaml
    /// </summary>
    public partial class PasswordVerification : Page
    {
        public PasswordVerification()
        {
            InitializeComponent();
        }
        private void btnSubmit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                bool isAdminLogin = ApplicationSetup.IsValidUserLogin(GlobalClass.UserName, txtPassword.Password);
                if (isAdminLogin)
                {
                    bool result = ApplicationSetup.resetAllApplicationData();
                    // The page returns whether or not the reset succeeded; only the message shown
                    // differs.
                    if (result)
                    {
                        ModalWithPage.ShowModalWithPage(new CustomMessageBox((int)enumMessageType.SuccessMsg, "Your application database has been reset."));
                    }
                    else
                    {
                        ModalWithPage.ShowModalWithPage(new CustomMessageBox((int)enumMessageType.ErrorMsg, "Your application database has not been reset, please try again."));
                    }

                    (this.Tag as ModalWithPage).PageReturn(true);
                }
                else
                {
                    ModalWithPage.ShowModalWithPage(new CustomMessageBox((int)enumMessageType.ErrorMsg, "Please enter valid password."));
                }
            }
            catch (Exception)
            {

                // Exceptions from the login check or the reset reach the caller unchanged.
                throw;
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            (this.Tag as ModalWithPage).PageReturn(true);
        }


    }
}
