/*
 * Hosts the application's main window, where the frame frameMainPages shows one page at a time and
 * menu items and buttons either replace that page or open another page modally through
 * ModalWithPage.ShowModalWithPage. Sidebar list items go through NavigateAndClear and record the
 * shown page in CurPage, and they compare against it so the page already shown is not rebuilt.
 * Navigation history is kept empty: frame_Navigated drops the frame's back entry, and ClearHistory
 * empties the journal before each NavigateAndClear. Many handlers set the shared
 * GlobalClass.StopRFIDThread flag before changing the view. The window also exposes bindable state
 * through INotifyPropertyChanged, drives the custom title-bar buttons and can copy the database
 * file elsewhere.
 */
using EventAttendance.Pages;
using RenriNor.Enums;
using RenriNor.Model;
using MaterialDesignThemes.Wpf;
using Microsoft.Win32;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using EAPUtils;
using System.Configuration;

namespace EventAttendance
{
    /// <summary>
    /// MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the given name so bindings re-read that property; when
        /// nothing is subscribed, the null check makes the call a no-op.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// Read-only and derived on each get from Helper.IsLicenseKeyVerified, so it has no backing
        /// field and never raises PropertyChanged by itself; code that changes the license state
        /// must call OnPropertyChanged("IsTrialVersion") for bound controls to update.
        /// </summary>
        public bool IsTrialVersion
        {
            get
            {
                return (!Helper.IsLicenseKeyVerified);
            }
        }

        private System.ComponentModel.ICollectionView _dataGridCollection;

        /// <summary>
        /// Setting a new view raises PropertyChanged, so controls bound to DataGridCollection
        /// switch to the new view; changes made inside the current view are not announced by this
        /// setter.
        /// </summary>
        public System.ComponentModel.ICollectionView DataGridCollection
        {
            get { return _dataGridCollection; }
            set
            {
                _dataGridCollection = value;
                OnPropertyChanged("DataGridCollection");
            }
        }

        public ObservableCollection<FileInfo> Files { get; set; }
        /// <summary>
        /// Starts as Events because the constructor's first navigation shows EventCalenderViewList;
        /// if that first page changes, this default must change with it, or the sidebar guard would
        /// skip or repeat a navigation.
        /// </summary>
        public csGlobal.MainPages CurPage { get; set; } = csGlobal.MainPages.Events;
        RenriNor.Model.clsEventSchedule appointments = new RenriNor.Model.clsEventSchedule();
        public MainWindow()
        {
            

            InitializeComponent();
            // Registers this window as Application.Current.MainWindow, so code elsewhere that
            // reaches the main window through the Application object gets this instance.
            Application.Current.MainWindow = this;
            Uri iconUri = new Uri("pack://application:,,,/icon_256.ico", UriKind.RelativeOrAbsolute);
            this.Icon = BitmapFrame.Create(iconUri);
            // The registry check runs before IsTrialVersion is announced, so the notification that
            // follows reports the license state the check has just loaded.
            Helper.CheckLicensKeyInRegistry();
            this.OnPropertyChanged("IsTrialVersion");
            WindowResizer wr = new WindowResizer(this);
            // Uses NavigateAndClear even for the first page, so the frame starts with an empty
            // journal.
            NavigateAndClear(new EventCalenderViewList());
         
        }
          
        /// <summary>
        /// Despite its name, this handler only opens the tag list as a modal page; each click
        /// creates a new TagList instance.
        /// </summary>
        private void cmdAddOrSave(object sender, RoutedEventArgs e)
        {
            ModalWithPage.ShowModalWithPage(new TagList());
        }
        private void cmdAddDepartment(object sender, RoutedEventArgs e)
        {
            ModalWithPage.ShowModalWithPage(new DepartmentList());
        }
        private void btnAddAttendee_Click(object sender, RoutedEventArgs e)
        {
            ModalWithPage.ShowModalWithPage(new AttendeeList());
        }
         
        private void btnAddEvent_Click(object sender, RoutedEventArgs e)
        {
            ModalWithPage.ShowModalWithPage(new EventAddEdit());
        }

        private void btnEventList_Click(object sender, RoutedEventArgs e)
        {
            ModalWithPage.ShowModalWithPage(new EventCalenderViewList());
        }

        private void btnMarkAttendance_Click(object sender, RoutedEventArgs e)
        {
            
            ModalWithPage.ShowModalWithPage(new MarkAttendance());
        }
        private void btnManualAttendance_Click(object sender, RoutedEventArgs e)
        {
            ModalWithPage.ShowModalWithPage(new ManualAttendance());
        }

        /// <summary>
        /// Sets the shared StopRFIDThread flag before showing the upload page modally; the flag is
        /// left set here, and nothing in this window clears it.
        /// </summary>
        private void btnUploadAttendees_Click(object sender, RoutedEventArgs e)
        {
            GlobalClass.StopRFIDThread = true;
            ModalWithPage.ShowModalWithPage(new AttendeeUpload());
        }

        private void btnReportListAllEvents_Click(object sender, RoutedEventArgs e)
        {
            GlobalClass.StopRFIDThread = true;
            ModalWithPage.ShowModalWithPage(new ReportsPage());
        }

        private void btnUnlock_Click(object sender, RoutedEventArgs e)
        {
            GlobalClass.StopRFIDThread = true;
            ModalWithPage.ShowModalWithPage(new UnlockEAP());
        }

        #region Menu Events
        private void menuAttendees_Click(object sender, RoutedEventArgs e)
        {
            GlobalClass.StopRFIDThread = true;
            ModalWithPage.ShowModalWithPage(new AttendeeAddEdit());
        }

        private void menuEvents_Click(object sender, RoutedEventArgs e)
        {
            GlobalClass.StopRFIDThread = true;
            ModalWithPage.ShowModalWithPage(new EventAddEdit());
        }

        private void menuUploadAttendees_Click(object sender, RoutedEventArgs e)
        {
            GlobalClass.StopRFIDThread = true;
            ModalWithPage.ShowModalWithPage(new AttendeeUpload());
        }

        private void menuMarkAttendance_Click(object sender, RoutedEventArgs e)
        {
            ModalWithPage.ShowModalWithPage(new MarkAttendance());
        }

        /// <summary>
        /// Unlike the sidebar item for the same page, this handler does not compare against
        /// CurPage, so it always builds a fresh ManualAttendance page, replacing the one shown and
        /// any state it held.
        /// </summary>
        private void menuManualAttendance_Click(object sender, RoutedEventArgs e)
        {
            GlobalClass.StopRFIDThread = true;
            this.NavigateAndClear(new ManualAttendance());
            CurPage = csGlobal.MainPages.ManualAttendance;
        }

        private void menuChangePassword_Click(object sender, RoutedEventArgs e)
        {
            GlobalClass.StopRFIDThread = true;
            ModalWithPage.ShowModalWithPage(new PasswordSetup());
        }

        private void menuExit_Click(object sender, RoutedEventArgs e)
        {
            GlobalClass.StopRFIDThread = true;
            this.Close();
        }
        /// <summary>
        /// The open and close buttons swap visibility; Hidden rather than Collapsed keeps each
        /// button's layout space, so the two can share one spot without the layout shifting.
        /// </summary>
        private void btnOpenMenu_Click(object sender, RoutedEventArgs e)
        {
            btnCloseMenu.Visibility = Visibility.Visible;
            btnOpenMenu.Visibility = Visibility.Hidden;

        }

        private void btnCloseMenu_Click(object sender, RoutedEventArgs e)
        {
            btnCloseMenu.Visibility = Visibility.Hidden;
            btnOpenMenu.Visibility = Visibility.Visible;
        }

        private void menuAllEvents_Click(object sender, RoutedEventArgs e)
        {
            GlobalClass.StopRFIDThread = true;
            ModalWithPage.ShowModalWithPage(new ReportsPage());
        }

        private void menuAllEventsWithAttendees_Click(object sender, RoutedEventArgs e)
        {
            GlobalClass.StopRFIDThread = true;
            ModalWithPage.ShowModalWithPage(new ReportsPage());
        }

        private void menuAllAttendeesWithEvents_Click(object sender, RoutedEventArgs e)
        {
            GlobalClass.StopRFIDThread = true;
            ModalWithPage.ShowModalWithPage(new ReportsPage());
        }

        private void menuUpgradeKey_Click(object sender, RoutedEventArgs e)
        {
            GlobalClass.StopRFIDThread = true;
            ModalWithPage.ShowModalWithPage(new UnlockEAP());
        }

        /// <summary>
        /// Each sidebar handler follows one pattern: it navigates only when CurPage differs, then
        /// records the new page. For example, with CurPage at Events, a click here shows
        /// AttendeeList and sets Attendees, and a second click does nothing, which keeps the page's
        /// state. CurPage is set after navigating, so if NavigateAndClear throws, the old value
        /// remains.
        /// </summary>
        private void listItemAttendees_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (CurPage != csGlobal.MainPages.Attendees)
            {
                NavigateAndClear(new AttendeeList());
                CurPage = csGlobal.MainPages.Attendees;
            }
        }

        private void listItemManualAttendance_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (CurPage != csGlobal.MainPages.ManualAttendance)
            {
                NavigateAndClear(new ManualAttendance());
                 CurPage = csGlobal.MainPages.ManualAttendance;
            }
        }

        private void listItemMarkAttendance_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (CurPage != csGlobal.MainPages.MarkAttendance)
            {
                NavigateAndClear(new MarkAttendance());
                CurPage = csGlobal.MainPages.MarkAttendance;
            }
        }

        private void ListViewItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (CurPage != csGlobal.MainPages.Events)
            {
                NavigateAndClear(new EventCalenderViewList());
                CurPage = csGlobal.MainPages.Events;
            }
        }

        private void listItemManageDepartment_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (CurPage != csGlobal.MainPages.Departments)
            {
                NavigateAndClear(new DepartmentList());
                CurPage = csGlobal.MainPages.Departments;
            }
        }

        private void listItemReports_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (CurPage != csGlobal.MainPages.Reports)
            {
                NavigateAndClear(new ReportsPage());
                CurPage = csGlobal.MainPages.Reports;
            }
        }

        private void listItemManageTag_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (CurPage != csGlobal.MainPages.Tags)
            {
                NavigateAndClear(new TagList());
                CurPage = csGlobal.MainPages.Tags;
            }
        }

        /// <summary>
        /// Copies the database file to a path the user picks in a save dialog; nothing happens when
        /// the dialog is cancelled.
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                GlobalClass.StopRFIDThread = true;
                Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
                dlg.FileName = "EmployeeEvent"; // Default file name
                dlg.DefaultExt = ".sqlite"; // Default file extension
                dlg.Filter = "Database (.sqlite)|*.SQLITE"; // Filter files by extension
                // ShowDialog returns a nullable bool, so the comparison with true treats both
                // false and null as a cancel.
                Nullable<bool> result = dlg.ShowDialog();
                if (result == true)
                {
                    try
                    {
                        // File.Copy is called without overwrite, so an existing target throws; the
                        // catch below handles that case.
                        File.Copy(Utils.GetDBFilePath(), dlg.FileName);
                        ModalWithPage.ShowModalWithPage(new CustomMessageBox((int)enumMessageType.ErrorMsg, "The Database file has copied successfully to your selected location."));
                    }
                    catch (Exception ex)
                    {
                        // When the target already exists (ERROR_FILE_EXISTS, whatever the display
                        // language), the file is deleted and the copy is repeated. Any other copy
                        // error is rethrown.
                        if (ex.HResult == unchecked((int)0x80070050))
                        {
                            File.Delete(dlg.FileName);
                            File.Copy(Utils.GetDBFilePath(), dlg.FileName);
                            ModalWithPage.ShowModalWithPage(new CustomMessageBox((int)enumMessageType.ErrorMsg, "The Database file has copied successfully to your selected location."));
                        }
                        else
                            throw ex;
                    }
                }


            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Unlike the sidebar Events item, this button does not check CurPage, so it always
        /// rebuilds the calendar page even when it is already shown.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            GlobalClass.StopRFIDThread = true;
            NavigateAndClear(new EventCalenderViewList());
            CurPage = csGlobal.MainPages.Events;
        }
        private void btnNameBadgeWindow_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// This handler only asks for confirmation and then opens PasswordVerification modally; no
        /// data is removed in this method. Choosing No closes the prompt and changes nothing.
        /// </summary>
        private void menuItemResetAppData_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                GlobalClass.StopRFIDThread = true;
                MessageBoxResult dialogResult = MessageBox.Show("Are you sure, you want to reset all data?", "Delete Confirmation", System.Windows.MessageBoxButton.YesNo);
                if (dialogResult == MessageBoxResult.Yes)
                {
                    ModalWithPage.ShowModalWithPage(new PasswordVerification());
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion

        private void menuAboutUs_Click(object sender, RoutedEventArgs e)
        {
            ModalWithPage.ShowModalWithPage(new AboutEAP());
        }

        /// <summary>
        /// The address comes from the PurchaseLink key in the application's config file, so it can
        /// be changed without rebuilding, and it is handed to Process.Start as read.
        /// </summary>
        private void menuHelpPurchase_Click(object sender, RoutedEventArgs e)
        {
            string purchaseLink = ConfigurationManager.AppSettings["PurchaseLink"];
            Process.Start(purchaseLink);
        }
        private void menuHelpEAPHomePage_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("http://www.vendor.example/");
        }
        #region Name Badges
        private void listItemNameBadges_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (CurPage != csGlobal.MainPages.NameBadges)
            {
                NavigateAndClear(new BadgesWindow());
                CurPage = csGlobal.MainPages.NameBadges;
            }
        }

        #endregion

        #region Window Events
        /// <summary>
        /// The sender is an element inside the window's control template, so its TemplatedParent is
        /// the window that owns that template; this works for any window using the template, and
        /// the cast fails if the element is used anywhere else.
        /// </summary>
        private void CloseClick(object sender, RoutedEventArgs e)
        {
            GlobalClass.StopRFIDThread = true;
            Window win = (Window)((FrameworkElement)sender).TemplatedParent;
            win.Close();
        }

        /// <summary>
        /// Toggles between the two states: Normal becomes Maximized, while Maximized and Minimized
        /// both become Normal.
        /// </summary>
        private void MaximizeRestoreClick(object sender, RoutedEventArgs e)
        {
            Window win = (Window)((FrameworkElement)sender).TemplatedParent;
            if (win.WindowState == WindowState.Normal)
            {

                win.WindowState = WindowState.Maximized;

            }
            else
            {
                win.WindowState = WindowState.Normal;
            }
        }

        private void MinimizeClick(object sender, RoutedEventArgs e)
        {
            Window win = (Window)((FrameworkElement)sender).TemplatedParent;
            win.WindowState = WindowState.Minimized;
        }
        #endregion

        /// <summary>
        /// Drops the back entry after each navigation of the frame, which is the page just left, so
        /// the back stack stays empty between NavigateAndClear calls.
        /// </summary>
        private void frame_Navigated(object sender, NavigationEventArgs e)
        {
            frameMainPages.NavigationService.RemoveBackEntry();
        }

        /// <summary>
        /// Returns at once when the journal has neither back nor forward entries, so a frame with
        /// empty history skips the cleanup navigation.
        /// </summary>
        public void ClearHistory()
        {
            if (!frameMainPages.CanGoBack && !frameMainPages.CanGoForward)
                return;

            // Remove all back entries - starting at a brutal RemoveBackEntry()
            // call from MainPage - to get a clean reset after the first run of this page
            // see: http://www.wpftutorial.net/NavigationService.html#removebackentry
            JournalEntry entry = frameMainPages.RemoveBackEntry();
            // RemoveBackEntry returns null once the back stack is empty, which ends the loop.
            while (entry != null)
            {
                entry = frameMainPages.RemoveBackEntry();
            }

            // Remove the entire journal - including your prior start page
            // as well as the one that was used to cleanup the initial run.
            frameMainPages.Navigate(new PageFunction<string>
            {
                RemoveFromJournal = true,
            });
        }

        /// <summary>
        /// Accepts any content the frame can show, whether a Page or another object. The journal
        /// cleanup is issued before the navigation to obj, so obj is the one the frame ends up
        /// showing.
        /// </summary>
        public void NavigateAndClear(Object obj)
        {
            ClearHistory();
            frameMainPages.Navigate(obj);
        }
    }
}
