/*
 * Lists attendees 20 to a page, filtered by department, checked tags, active state and search
 * text, and opens dialogs to add, edit, upload images or deactivate all attendees. Each filter or
 * paging action first sets _pageNum and then calls loadAttendees, which counts the matches, keeps
 * the page number within the page count and reads that page. After the add dialog, the list
 * reloads only if the static IsDataModified flag was set. Edit always reloads, and a confirmed
 * deactivate-all also reloads.
 */
using RenriNor.EventAttendanceDB;
using RenriNor.Enums;
using RenriNor.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace EventAttendance.Pages
{
    /// <summary>
    /// Interaction logic for AttendeeList.xaml
    /// </summary>
    public partial class AttendeeList : Page, INotifyPropertyChanged
    {
        #region Class Members
        private const int PAGE_SIZE = 20;
        private PageViewModel _ViewModel;
        /// <summary>
        /// loadAttendees filters on the ids of the tags in this list whose IsChecked is set; the
        /// same objects are the items of lstTags.
        /// </summary>
        private List<clsTag> listTags;
        /// <summary>
        /// Starts at 1. loadAttendees lowers it to the page count, and it cannot go below 1 because
        /// btnPrev is disabled on the first page.
        /// </summary>
        private int _pageNum = 1;
        private int _pageCount = 1;

        public PageViewModel VM
        {
            get { return _ViewModel; }
            set
            {
                _ViewModel = value;
                OnPropertyChanged("VM");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region Properties
        /// <summary>
        /// Set by AttendeeAddEdit after a save; the list reloads when it is found set.
        /// </summary>
        public static bool IsDataModified { get; set; }
        #endregion

        #region Constructor
        public AttendeeList()
        {
            InitializeComponent();
            VM = new PageViewModel(this);
            VM.Title = this.Title;

            // Id 0 stands for all departments; get and count ignore non-positive ids.
            var listDepartment = tblDepartment.getAll().ToList();
            listDepartment.Insert(0, new clsDepartment { Id = 0, Name = "All Departments" });
            cmbDepartment.ItemsSource = listDepartment;
            cmbDepartment.SelectedIndex = 0;

            listTags = tblTag.getAll().ToList();
            lstTags.ItemsSource = listTags;

            IsDataModified = false;
            loadAttendees();
        }
        #endregion

        /// <summary>
        /// Loads the current page with the filters as they stand; the page number is kept within
        /// the page count.
        /// </summary>
        private void loadAttendees()
        {
            // Null when nothing is selected or the selected value is not an int.
            int? deptId = cmbDepartment.SelectedValue as int?;
            List<int> tags = listTags.Where(t => t.IsChecked).Select(t => t.Id).ToList();
            // IsChecked is a bool?, so an unset radio button counts as not active.
            bool isActive = rbActive.IsChecked == true;
            string filterValue = txtSearch.Text.Trim();

            // count and get take the same four filters, so the total agrees with the pages that
            // get can return.
            long total = tblAttendee.count(deptId, tags, isActive, filterValue);
            // Ceiling division: 45 attendees give (45 + 19) / 20 = 3 pages. With no attendees the
            // result is 0, which is raised to 1 so the label reads "Page 1 of 1".
            _pageCount = Math.Max(1, (int)((total + PAGE_SIZE - 1) / PAGE_SIZE));
            // When a narrower filter or a deactivation shrinks the result, the page number drops
            // to the last page instead of reading past the end.
            if (_pageNum > _pageCount)
                _pageNum = _pageCount;

            dgAttendees.ItemsSource = tblAttendee.get(deptId, tags, isActive, filterValue, _pageNum, PAGE_SIZE);
            txtPageInfo.Text = "Page " + _pageNum + " of " + _pageCount + " (" + total + " attendees)";
            // Disabling the buttons at either end keeps _pageNum between 1 and the page count on
            // the next Prev or Next click.
            btnPrev.IsEnabled = _pageNum > 1;
            btnNext.IsEnabled = _pageNum < _pageCount;
        }

        private void reloadIfModified()
        {
            if (IsDataModified)
            {
                // The flag is cleared before reloading, so one save causes one reload.
                IsDataModified = false;
                loadAttendees();
            }
        }

        #region Control Events
        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            // A new search shows its results from the first page.
            _pageNum = 1;
            loadAttendees();
        }

        private void btnPrev_Click(object sender, RoutedEventArgs e)
        {
            _pageNum--;
            loadAttendees();
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            _pageNum++;
            loadAttendees();
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            ModalWithPage.ShowModalWithPage(new AttendeeAddEdit());
            // Runs after the dialog call returns and reloads only if AttendeeAddEdit set the flag.
            reloadIfModified();
        }

        private void Edit_Click(object sender, RoutedEventArgs e)
        {
            // The hyperlink's DataContext is the row's attendee.
            var attendee = ((FrameworkContentElement)sender).DataContext as clsAttendee;
            // A sender whose DataContext is not an attendee is ignored.
            if (attendee == null)
                return;
            ModalWithPage.ShowModalWithPage(new AttendeeAddEdit(attendee));
            // The dialog's bindings write into the row's own attendee, so the list is read again
            // even after Cancel.
            IsDataModified = false;
            loadAttendees();
        }

        private void btnUploadImages_Click(object sender, RoutedEventArgs e)
        {
            ModalWithPage.ShowModalWithPage(new AttendeeUploadImages());
        }

        private void btnDeactivateAll_Click(object sender, RoutedEventArgs e)
        {
            ModalWithPage.ShowModalWithPage(new CustConfirmatioMsgBox("Do you want to deactivate all attendees?", ""));
            // The confirmation dialog leaves its answer in this shared static flag.
            if (Helper.IsConfirmMsgStatusYes)
            {
                // A false result is reported as there being no active attendees.
                if (tblAttendee.deleteAll())
                    ModalWithPage.ShowModalWithPage(new CustomMessageBox((int)enumMessageType.SuccessMsg, "All attendees deactivated successfully."));
                else
                    ModalWithPage.ShowModalWithPage(new CustomMessageBox((int)enumMessageType.WarningMsg, "There are no active attendees to deactivate."));
                // Setting the flag and then calling reloadIfModified reloads the list and clears
                // the flag, the same path the add dialog uses.
                IsDataModified = true;
                reloadIfModified();
            }
        }
        #endregion
    }
}
