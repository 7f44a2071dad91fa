/*
 * Lets attendance be marked by hand in two paged lists. The first holds event schedules filtered
 * by date range and event name. The second holds the picked schedule's attendees, filtered by
 * sign-in state and last name. In each list an action sets its page number, and its load method
 * then counts the rows, keeps the page within range and reads it. Picking a schedule stores it in
 * _selectedSchedule and reloads the attendees. Marking present inserts attendance records for
 * checked rows and undo deletes one; both then reload the two lists.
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
    /// Interaction logic for ManualAttendance.xaml
    /// </summary>
    public partial class ManualAttendance : Page, INotifyPropertyChanged
    {
        #region Class Members
        /// <summary>
        /// Page size shared by the schedule list and the attendee list.
        /// </summary>
        private const int PAGE_SIZE = 20;
        private PageViewModel _ViewModel;
        /// <summary>
        /// The schedule whose attendees are listed; null until one is picked.
        /// </summary>
        private clsEventSchedule _selectedSchedule;
        /// <summary>
        /// Rows of the attendee page on display. btnMarkPresent_Click reads IsChecked from these
        /// objects, so only rows checked on the current page are recorded. The list is replaced on
        /// every load, so checks do not survive paging or a reload.
        /// </summary>
        private List<clsEventAttendees> _listAttendees = new List<clsEventAttendees>();
        /// <summary>
        /// Page numbers start at 1, are lowered to the page count by the load methods and cannot go
        /// below 1 because the Prev buttons are disabled on the first page.
        /// </summary>
        private int _schedulePageNum = 1;
        private int _schedulePageCount = 1;
        private int _attendeePageNum = 1;
        private int _attendeePageCount = 1;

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

        #region Constructor
        public ManualAttendance()
        {
            InitializeComponent();
            VM = new PageViewModel(this);
            VM.Title = this.Title;

            // Opens on today's schedules, all attendees.
            dtpFromDate.SelectedDate = DateTime.Today;
            dtpToDate.SelectedDate = DateTime.Today;
            // The schedules load before rbAll is checked; at that point no schedule is picked, so
            // the attendee grid starts empty.
            loadSchedules();
            // Checking it runs rbFilter_Checked, which loads the (still empty) attendee list.
            rbAll.IsChecked = true;
        }
        #endregion

        /// <summary>
        /// Loads the current page of schedules starting within the dates (the whole of the last
        /// day) whose event name contains the search text. The picked schedule stays selected
        /// when it is on the page.
        /// </summary>
        private void loadSchedules()
        {
            // A cleared date picker falls back to today, and .Date drops any time of day.
            DateTime fromDate = (dtpFromDate.SelectedDate ?? DateTime.Today).Date;
            // A To date of day D becomes D at 23:59:59.
            DateTime toDate = (dtpToDate.SelectedDate ?? DateTime.Today).Date.AddDays(1).AddSeconds(-1);
            string filterValue = txtEventSearch.Text.Trim();

            long total = tblEventSchedule.count(fromDate, toDate, filterValue, _schedulePageNum, PAGE_SIZE);
            // Ceiling division, as for attendees: 41 schedules give (41 + 19) / 20 = 3 pages, and
            // none gives 1.
            _schedulePageCount = Math.Max(1, (int)((total + PAGE_SIZE - 1) / PAGE_SIZE));
            if (_schedulePageNum > _schedulePageCount)
                _schedulePageNum = _schedulePageCount;

            List<clsEventSchedule> listSchedules = tblEventSchedule.listEventSchedules(fromDate, toDate, filterValue, _schedulePageNum, PAGE_SIZE).ToList();
            dgSchedules.ItemsSource = listSchedules;
            // The pick is matched by ID rather than by reference. If it is not on this page,
            // FirstOrDefault gives null and the selection is cleared.
            if (_selectedSchedule != null)
                dgSchedules.SelectedItem = listSchedules.FirstOrDefault(s => s.ID == _selectedSchedule.ID);
            txtSchedulePageInfo.Text = "Page " + _schedulePageNum + " of " + _schedulePageCount + " (" + total + " schedules)";
            btnSchedulePrev.IsEnabled = _schedulePageNum > 1;
            btnScheduleNext.IsEnabled = _schedulePageNum < _schedulePageCount;
        }

        /// <summary>
        /// Loads the current page of the picked schedule's attendees: all (1), signed in (2) or not
        /// signed in (3), whose last name contains the search text.
        /// </summary>
        private void loadAttendees()
        {
            // A fresh list on each load drops the checks of the previous page.
            _listAttendees = new List<clsEventAttendees>();
            // With no schedule picked, the grid is emptied, the page label is blanked and both
            // buttons are disabled.
            if (_selectedSchedule == null)
            {
                dgAttendees.ItemsSource = _listAttendees;
                txtAttendeePageInfo.Text = "";
                btnAttendeePrev.IsEnabled = false;
                btnAttendeeNext.IsEnabled = false;
                return;
            }

            // Signed in gives 2 and not signed in gives 3. rbAll, or no button checked, gives 1.
            int filterType = rbSignedIn.IsChecked == true ? 2 : (rbNotSignedIn.IsChecked == true ? 3 : 1);
            string lastName = txtLastName.Text.Trim();

            // count and list take the same schedule, sort, filter and last name, so the total
            // agrees with the pages.
            long total = tblAttendee.countListAttendeeByEventSchedule(_selectedSchedule.ID, "FirstName asc", filterType, lastName);
            _attendeePageCount = Math.Max(1, (int)((total + PAGE_SIZE - 1) / PAGE_SIZE));
            if (_attendeePageNum > _attendeePageCount)
                _attendeePageNum = _attendeePageCount;

            _listAttendees = tblAttendee.listAttendeeByEventSchedule(_selectedSchedule.ID, "FirstName asc", _attendeePageNum, PAGE_SIZE, filterType, lastName).ToList();
            foreach (clsEventAttendees attendee in _listAttendees)
            {
                // A row with an attendance record is signed in; its StartTime is then the time in.
                attendee.IsPresent = attendee.EventAttendanceID.HasValue;
                // Rows that are not signed in show no time in.
                attendee.TimeIn = attendee.IsPresent ? attendee.StartTime : (DateTime?)null;
            }
            dgAttendees.ItemsSource = _listAttendees;
            txtAttendeePageInfo.Text = "Page " + _attendeePageNum + " of " + _attendeePageCount + " (" + total + " attendees)";
            btnAttendeePrev.IsEnabled = _attendeePageNum > 1;
            btnAttendeeNext.IsEnabled = _attendeePageNum < _attendeePageCount;
        }

        #region Control Events
        private void btnSearchSchedules_Click(object sender, RoutedEventArgs e)
        {
            _schedulePageNum = 1;
            loadSchedules();
        }

        private void btnSchedulePrev_Click(object sender, RoutedEventArgs e)
        {
            _schedulePageNum--;
            loadSchedules();
        }

        private void btnScheduleNext_Click(object sender, RoutedEventArgs e)
        {
            _schedulePageNum++;
            loadSchedules();
        }

        private void dgSchedules_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var schedule = dgSchedules.SelectedItem as clsEventSchedule;
            // A reload of the list that no longer holds the picked schedule keeps it; one that
            // selects it again only takes the new row.
            if (schedule == null)
                return;
            bool isSameSchedule = _selectedSchedule != null && _selectedSchedule.ID == schedule.ID;
            // The reference is updated even for the same schedule, so it points at the row object
            // from the latest reload.
            _selectedSchedule = schedule;
            if (isSameSchedule)
                return;

            // "g" is the short date and time pattern of the current culture.
            txtSelectedSchedule.Text = schedule.EventName + " - " + schedule.StartTime.ToString("g");
            _attendeePageNum = 1;
            loadAttendees();
        }

        private void rbFilter_Checked(object sender, RoutedEventArgs e)
        {
            // A change of sign-in filter starts from the first page.
            _attendeePageNum = 1;
            loadAttendees();
        }

        private void btnSearchAttendees_Click(object sender, RoutedEventArgs e)
        {
            // A new last-name search starts from the first page.
            _attendeePageNum = 1;
            loadAttendees();
        }

        private void btnAttendeePrev_Click(object sender, RoutedEventArgs e)
        {
            _attendeePageNum--;
            loadAttendees();
        }

        private void btnAttendeeNext_Click(object sender, RoutedEventArgs e)
        {
            _attendeePageNum++;
            loadAttendees();
        }

        /// <summary>
        /// Records the checked attendees that are not signed in as present now, in one batch.
        /// </summary>
        private void btnMarkPresent_Click(object sender, RoutedEventArgs e)
        {
            // A schedule must be picked, since each record takes its event and schedule ids from
            // it.
            if (_selectedSchedule == null)
            {
                ModalWithPage.ShowModalWithPage(new CustomMessageBox((int)enumMessageType.ErrorMsg, "Please select an event schedule."));
                return;
            }

            List<clsEventAttendance> listAttendance = new List<clsEventAttendance>();
            // Rows already signed in are skipped, so this button does not record them again.
            foreach (clsEventAttendees attendee in _listAttendees.Where(a => a.IsChecked && !a.IsPresent))
            {
                listAttendance.Add(new clsEventAttendance
                {
                    EventID = _selectedSchedule.EventID,
                    AttendeeID = (int)attendee.ID,
                    EventScheduleID = _selectedSchedule.ID,
                    TimeIn = DateTime.Now,
                    TimeOut = null
                });
            }

            // This case covers both nothing checked and only signed-in rows checked.
            if (listAttendance.Count == 0)
            {
                ModalWithPage.ShowModalWithPage(new CustomMessageBox((int)enumMessageType.ErrorMsg, "Please select attendees to mark present."));
                return;
            }

            // The success message is shown after the insert with the number of records built.
            tblEventAttendance.insert(listAttendance);
            ModalWithPage.ShowModalWithPage(new CustomMessageBox((int)enumMessageType.SuccessMsg, listAttendance.Count + " attendee(s) marked present."));
            // Both lists are read again so that the new records show as signed in. The attendee
            // page number is kept, but the checks are cleared.
            loadSchedules();
            loadAttendees();
        }

        /// <summary>
        /// Removes the row's attendance record.
        /// </summary>
        private void lnkUndo_Click(object sender, RoutedEventArgs e)
        {
            // The hyperlink's DataContext is the row's attendee.
            var attendee = ((FrameworkContentElement)sender).DataContext as clsEventAttendees;
            // A row without an attendance record has nothing to undo.
            if (attendee == null || !attendee.EventAttendanceID.HasValue)
                return;

            tblEventAttendance.delete(attendee.EventAttendanceID.Value);
            // Both lists are read again after the delete so the row shows as not signed in.
            loadSchedules();
            loadAttendees();
        }
        #endregion
    }
}
