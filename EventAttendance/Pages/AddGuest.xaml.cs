/*
 * Collects the names and email addresses of a host attendee's guests in a grid and inserts each
 * complete row as a guest-attendance record for one event schedule. The constructor takes the
 * guest list, the schedule and the host's ids; Save_Click checks the rows with ValidateGuests,
 * then inserts each row that has both names and has not yet been inserted. The page closes itself
 * through the ModalWithPage stored in its Tag, after a successful save or on Cancel. Problems are
 * shown in a CustomMessageBox modal.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SQLite;
using System.Windows;
using System.Windows.Controls;
using RenriNor.Enums;
using RenriNor.Model;
using WebEye.Controls.Wpf;
using log4net;
using System.Linq;
using RenriNor;
using System.ComponentModel;
using System.Windows.Data;
using System.Text;
using RenriNor.EventAttendanceDB;

namespace EventAttendance.Pages
{
    /// <summary>
    /// Interaction logic for AddGuest.xaml
    /// </summary>
    public partial class AddGuest: Page
    {
        private ICollectionView _dataGridCollection = null;
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Wraps the caller's guest list as the collection view for the grid, and raises
        /// PropertyChanged when it is replaced.
        /// </summary>
        public ICollectionView DataGridCollection
        {
            get { return _dataGridCollection; }
            set
            {
                _dataGridCollection = value;
                OnPropertyChanged("DataGridCollection");
            }
        }

        /// <summary>
        /// The three ids below are set once by the constructor and copied onto every inserted guest
        /// row.
        /// </summary>
        public int HostAttendeeId { get; set; }
        public clsEventSchedule eventSchedule { get; set; }
        public int EventAttendanceId { get; set; }
        // Rows already inserted, so a Save after a failed one does not insert them again.
        private HashSet<GuestModel> _savedGuests = new HashSet<GuestModel>();

        /// <summary>
        /// The guestModels list itself is not copied, so rows edited in the grid are the caller's
        /// own GuestModel objects.
        /// </summary>
        public AddGuest(List<GuestModel> guestModels, clsEventSchedule objEvent, int AttendeeId, int eventAttendenceId)
        {
            InitializeComponent();
            // The allowed count comes straight from app settings and only appears in the header
            // text; nothing here limits the number of rows to it.
            lblHeader.Text = "You are allowed to have " + ConfigurationManager.AppSettings["AllowedGuestCount"] + " guest(s). Please enter their details.";
            // GetDefaultView returns the shared default view for this list, so every view of the
            // same list sees the same sorting and current item.
            this.DataGridCollection = CollectionViewSource.GetDefaultView(guestModels);
            this.gridGuestList.Visibility = Visibility.Visible;
            this.HostAttendeeId = AttendeeId;
            eventSchedule = objEvent;
            EventAttendanceId = eventAttendenceId;
        }

        
        /// <summary>
        /// Nothing is inserted unless every row passes validation; the page closes only after every
        /// insert has succeeded.
        /// </summary>
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // An empty string means every row has either both names or neither.
                string notification = ValidateGuests();
                if (string.IsNullOrEmpty(notification))
                {
                    foreach (GuestModel model in gridGuestList.Items)
                    {                        
                        // Rows with both names empty are skipped without an error. GuestModel does
                        // not override Equals or GetHashCode, so the saved-set check matches the
                        // same row object, not equal names.
                        if (!string.IsNullOrEmpty(model.FirstName) && !string.IsNullOrEmpty(model.LastName) && !_savedGuests.Contains(model))
                        {                          
                            clsEventGuestAttendence eventGuest = new clsEventGuestAttendence();
                            eventGuest.HostAttendeeID = HostAttendeeId;                                
                            eventGuest.EventID = eventSchedule.EventID;
                            eventGuest.EventScheduleID = eventSchedule.ID;
                            eventGuest.EventAttendenceId = EventAttendanceId;
                            eventGuest.FirstName = model.FirstName;
                            eventGuest.LastName = model.LastName;
                            eventGuest.EmailAddress = model.EmailAddress;
                            // The timestamp is local machine time, taken separately for each
                            // guest.
                            eventGuest.CreatedOn = DateTime.Now;
                            // Each guest is inserted on its own. If an insert throws, earlier
                            // guests stay saved and the page stays open showing the generic
                            // message; Save again inserts only the rest.
                            tblEventGuestAttendence.add(eventGuest);
                            // A row is recorded only after its insert returns, so a row whose
                            // insert throws is tried again on the next Save.
                            _savedGuests.Add(model);
                        }
                    }
                    (this.Tag as ModalWithPage).PageReturn(false);
                }
                else
                {
                    ModalWithPage.ShowModalWithPage(new CustomMessageBox((int)enumMessageType.ErrorMsg, notification));
                }
            }
            catch (Exception)
            {
                // Any exception, from validation, an insert or closing the page, ends here with
                // one generic message and leaves the page open.
                ModalWithPage.ShowModalWithPage(new CustomMessageBox((int)enumMessageType.ErrorMsg, "Something went wrong"));
            }
        }

        /// <summary>
        /// Returns one message line for each row that has only one of the two names, or an empty
        /// string if no row does.
        /// </summary>
        private string ValidateGuests()
        {
            StringBuilder strNotification = new StringBuilder();
            foreach (GuestModel model in gridGuestList.Items)
            {
                
                string fName = model.FirstName;
                string lName = model.LastName;
                // For example, first name "Ann" with an empty last name adds the Last Name line;
                // two such rows add the same line twice.
                if (!string.IsNullOrEmpty(fName) && string.IsNullOrEmpty(lName))
                {
                    strNotification.Append("Last Name is a required field. Please enter a value." + Environment.NewLine);
                }
                if (string.IsNullOrEmpty(fName) && !string.IsNullOrEmpty(lName))
                {
                    strNotification.Append("First Name is a required field. Please enter a value. " + Environment.NewLine);
                }
            }
            return strNotification.ToString();
        }

        /// <summary>
        /// Closes the page without saving; guests inserted by an earlier partly failed Save stay in
        /// the database.
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            (this.Tag as ModalWithPage).PageReturn(false);
        }
    }
}
