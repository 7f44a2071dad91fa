/*
 * Marks event attendance from a badge ID that is typed in, read from a USB proximity card reader,
 * or picked from a name search. Each path ends in MarkEventAttendance, which looks up the
 * attendee's ongoing event schedules and passes one of them to AddOrUpdateEventAttendance. That
 * method checks the attendee in, checks them out or rejects a repeat check-in, then may print a
 * receipt and guest badges. A background polling thread shares lastReadCardID and the global
 * StopRFIDThread flag with the UI. It hands each read card to the UI thread by filling the badge
 * box and raising the Enter button's click.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Data;
using EventAttendanceDB = RenriNor.EventAttendanceDB;
using RenriNor.Enums;
using RenriNor.Model;
using System.Windows.Threading;
using System.Configuration;
using System.Drawing.Printing;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using System.IO;
using System.Text;

namespace EventAttendance.Pages
{
    /// <summary>
    /// Interaction logic for MarkAttendance.xaml
    /// </summary>
    /// 

    public partial class MarkAttendance : Page, INotifyPropertyChanged
    {
        /// <summary>
        /// Numbered from 1, so the default value 0 of an enumState matches none of the named
        /// members.
        /// </summary>
        public enum enumState
        {
            New = 1,
            Edit = 2,
            View = 3
        };

        /// <summary>
        /// Set once in initUI from the default view of _eventAttendance and raised through
        /// ChildrenCollection so bindings can refresh.
        /// </summary>
        private ICollectionView _ChildrenCollection;
        /// <summary>
        /// Holds the name-search results shown in gridAttendeeList. clearAll sets it to null to
        /// empty the grid.
        /// </summary>
        private ICollectionView _dataGridCollection;
        /// <summary>
        /// The parameterless constructor creates an empty record here, and the other constructor
        /// uses the one it is given.
        /// </summary>
        private clsEventAttendance _eventAttendance;
        private List<clsEventSchedule> _eventSchedule;
        /// <summary>
        /// Device-type code given to SetDevTypeSrch in Connect, so the reader library searches USB
        /// devices.
        /// </summary>
        public const short PRXDEVTYP_USB = 0;
        /// <summary>
        /// Runs MonitorAttendance. It is started only from initUI, and only after Connect returns
        /// 1.
        /// </summary>
        private Thread _thAttendance;
        PageViewModel _ViewModel;
        /// <summary>
        /// Clears the form 3 seconds after a first check-in. The Tick handler disables it, so each
        /// Start gives one tick.
        /// </summary>
        DispatcherTimer dispatcherTimer;
        private enumState _State = enumState.New;
        /// <summary>
        /// The attendee bound to main_binding. Badge lookups replace it, and clearAll swaps in a
        /// new empty instance.
        /// </summary>
        clsAttendee _attendee;
        /// <summary>
        /// Written by the polling thread and read inside the Dispatcher.Invoke lambda that copies
        /// it into txtBadgeID.
        /// </summary>
        public string lastReadCardID = "";

        /// <summary>
        /// The setter raises change notices for the three derived flags, not for State itself, so
        /// bindings on IsEdit, IsNew and IsView refresh.
        /// </summary>
        public enumState State
        {
            get { return _State; }
            set
            {
                _State = value;
                OnPropertyChanged("IsEdit");
                OnPropertyChanged("IsNew");
                OnPropertyChanged("IsView");
            }
        }

        public bool IsEdit
        {
            get { return State == enumState.Edit; }
        }
        public bool IsNew
        {
            get { return State == enumState.New; }
        }
        public bool IsView
        {
            get { return State == enumState.View; }
        }

        // data modified
        /**
         * Gets or sets the data modified.
         *
         * @returns The data modified.
         */

        public static bool IsDataModified { get; set; }

        /// <summary>
        /// Raising the notice lets WPF bindings pick up a newly assigned view.
        /// </summary>
        public ICollectionView ChildrenCollection
        {
            get { return _ChildrenCollection; }
            set
            {
                _ChildrenCollection = value;
                OnPropertyChanged("ChildrenCollection");
            }
        }

        /// <summary>
        /// Public static members that MarkEventAttendance reads right after it shows
        /// EventOngoingList for several ongoing schedules.
        /// </summary>
        public static clsEventSchedule SelectedOngoingEventSchedule { get; set; }
        public static bool IsEvtScheduleSelectedForMark { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;

        /**
         * Executes the 'property changed' action
         *
         * @param   propertyName    Name of the property.
         */

        public void OnPropertyChanged(string propertyName)
        {
            // Raising is skipped when no handler is attached.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public ICollectionView DataGridCollection
        {
            get
            {
                return _dataGridCollection;
            }
            set
            {
                _dataGridCollection = value;
                OnPropertyChanged("DataGridCollection");
            }
        }

        /// <summary>
        /// Returns the result of usbConnect, where 1 means connected, and initUI tests for exactly
        /// that value. On success it calls SetActDev for each device index from 0 up to GetDevCnt()
        /// - 1, in order.
        /// </summary>
        public int Connect()
        {
            pcproxlib.setLibPath();
            pcproxlib.SetDevTypeSrch(PRXDEVTYP_USB);
            int res = pcproxlib.usbConnect();

            if (res == 1)
            {
                int nDevice = pcproxlib.GetDevCnt();
                for (short i = 0; i < nDevice; i++)
                {
                    pcproxlib.SetActDev(i);
                }
            }

            return res;
        }

        /// <summary>
        /// Each call creates and starts a new thread running MonitorAttendance.
        /// </summary>
        public void InitiateThread()
        {
            _thAttendance = new Thread(new ThreadStart(MonitorAttendance));
            _thAttendance.Start();
        }

        /// <summary>
        /// Polls every reader until GlobalClass.StopRFIDThread turns true or an exception ends the
        /// loop.
        /// </summary>
        public void MonitorAttendance()
        {
            try
            {
                // The device count is read once, before the loop, so the loop polls only devices
                // present at that point.
                int nDevices = pcproxlib.GetDevCnt();

                while (!GlobalClass.StopRFIDThread)
                {
                    bool ret;
                    short iDevices = 0;
                    for (; iDevices < nDevices; iDevices++)
                    {
                        // Selects device iDevices before reading from it. The result stored in ret
                        // is not checked afterwards.
                        ret = pcproxlib.SetActDev(iDevices) > 0;

                        // Fresh unmanaged buffer for each poll. Both the read and the no-read
                        // branches free it.
                        IntPtr cardId_ptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(128);

                        byte[] card_Id = new byte[32];


                        // A return of 0 means no card is present. That takes the else branch,
                        // which waits 250 ms before the next device.
                        Int32 load_length = pcproxlib.GetActiveID32(cardId_ptr, 32);

                        if (load_length != 0)
                        {
                            // Rounds the returned length up to whole bytes, with a minimum of 8.
                            // For example, 26 gives (26+7)/8 = 4, which is raised to 8, and 70
                            // gives 77/8 = 9.
                            int index = (load_length + 7) / 8;
                            if (index < 8)
                            {
                                index = 8;
                            }

                            System.Runtime.InteropServices.Marshal.Copy(cardId_ptr, card_Id, 0, 32);
                            System.Runtime.InteropServices.Marshal.FreeHGlobal(cardId_ptr);
                            string sID = "";
                            for (int i = 0; i < index; i++)
                            {
                                // Each byte is prepended, so the last byte comes first and every
                                // byte ends in a space. If bytes 0 and 1 are 0x12 and 0x34 and the
                                // rest are zero, the string is "00 00 00 00 00 00 34 12 ".
                                string textHex = string.Format("{0:X2} ", card_Id[i]);
                                sID = textHex + sID;
                            }

                            if (!string.IsNullOrEmpty(sID))
                            {
                                lastReadCardID = sID;
                                // Invoke blocks until the UI thread has filled the badge box and
                                // run the Enter click handler. The whole check-in, including any
                                // modal dialogs, finishes before this thread goes on.
                                Dispatcher.Invoke(new Action(() =>
                                {
                                    txtBadgeID.Text = lastReadCardID;
                                    btnEnter.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                                }));
                                // Waits 1550 ms after each successful read before polling the next
                                // device. A card still held on the reader is then picked up again
                                // only after this pause.
                                Thread.Sleep(1550);
                            }
                        }
                        else
                        {
                            System.Runtime.InteropServices.Marshal.FreeHGlobal(cardId_ptr);
                            Thread.Sleep(250);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the polling loop for this page; it is logged and shown.
                Helper.AddLog("MarkAttendance", "MonitorAttendance", ex.Message);
                // The message box is shown through the Dispatcher because this code runs on the
                // polling thread.
                Dispatcher.Invoke(new Action(() => ModalWithPage.ShowModalWithPage(new CustomMessageBox((int)enumMessageType.ErrorMsg, "The RFID reader stopped reading cards: " + ex.Message))));
            }
        }

        /// <summary>
        /// Splits the text into two-character chunks and turns each into a char from its hex value.
        /// For example, "4142" becomes "AB". With odd-length input the last chunk is a single
        /// digit.
        /// </summary>
        private string HexStringToString(string hexString)
        {
            //split by 2 chars
            string[] hexValuesSplit = Regex.Split(hexString, "(?<=\\G..)(?!$)");
            // Convert hex to int Then to char
            IEnumerable<char> strconv =
                hexValuesSplit.Select(hex => (char)Convert.ToByte(hex, 16));

            // Convert char to string and Return
            return String.Join(string.Empty, strconv);
        }

        public PageViewModel VM
        {
            get { return _ViewModel; }
            set
            {
                _ViewModel = value;
                OnPropertyChanged("VM");
            }
        }

        /// <summary>
        /// Builds the view model before initUI, and initUI creates the timer, binds the empty
        /// attendee and may start the reader thread.
        /// </summary>
        public MarkAttendance()
        {
            _eventSchedule = new List<clsEventSchedule>();

            InitializeComponent();
            
            VM = new PageViewModel(this);
            VM.Title = this.Title;

            _attendee = new clsAttendee();
            _eventAttendance = new clsEventAttendance();

            initUI();
        }

        // constructor; takes an event attendance
        /**
        ** MarkAttendance
        **
        ** @brief   Constructor; Takes an event attendance.
        **
        ** @param   oEventAttendance    The event attendance.
        */

        public MarkAttendance(clsEventAttendance oEventAttendance)
        {
            // Sets _attendee before initUI so that resetDataContext binds a non-null attendee.
            InitializeComponent();
            _attendee = new clsAttendee();
            _eventAttendance = oEventAttendance;
            _State = this.State;
            initUI();
        }

        /**
         * Initialises the user interface
         */
        private void initUI()
        {
            // The 3-second timer is created here but started only by AddOrUpdateEventAttendance
            // after a first check-in.
            dispatcherTimer = new DispatcherTimer();
            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);            
            dispatcherTimer.Interval = new TimeSpan(0, 0, 3);
            
            resetDataContext();
            ChildrenCollection = CollectionViewSource.GetDefaultView(_eventAttendance);
            txtBadgeID.Focus();

            // The shared flag is cleared before any thread starts, so that MonitorAttendance's
            // loop runs.
            GlobalClass.StopRFIDThread = false;
            if (GlobalClass.AllowRFIDReader)
            {
                try
                {
                    pcproxlib.setLibPath();
                    // Connect and the thread start happen only when GlobalClass.AllowRFIDReader is
                    // set. Without them, badges can still be typed or found by name.
                    int connected = Connect();

                    if (connected == 1)
                    {
                        InitiateThread();
                    }
                    else
                    {
                        MessageBox.Show("No device connected");
                    }

                }
                catch (Exception ex)
                {
                    // A failure while loading or connecting the reader is only logged, and the
                    // page still works for manual entry.
                    Helper.AddLog("MarkAttendance", "initUI", ex.Message);
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the invoke required.
        /// </summary>
        /// <value>
        /// The invoke required.
        /// </value>
        [System.ComponentModel.Browsable(false)]
        public bool InvokeRequired { get; }

        /// <summary>
        /// Has no body in either branch. InvokeRequired has only a getter and is never assigned, so
        /// it stays false.
        /// </summary>
        public void objAttendanceManager_CardSwiped(string badgeID, EventArgs e)
        {
            if (this.InvokeRequired)
            {
            }
            else
            {
            }
        }

        /// <summary>
        /// In the event of dispatcher tick, clears all
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">          Event information.</param>
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            // Runs clearAll and then disables the timer, so the form is cleared once per
            // dispatcherTimer.Start().
            clearAll();
            dispatcherTimer.IsEnabled = false;
        }

        // refreshes the datacontext
        /**
        ** resetDataContext
        **
        ** @brief   Resets the data context.
        */

        private void resetDataContext()
        {
            // Setting null first forces WPF to rebind. Assigning the same object that is already
            // the DataContext would not refresh the bindings.
            main_binding.DataContext = null;
            main_binding.DataContext = _attendee;
        }

        // clear form click event
        /**
        ** btnReset_Click
        **
        ** @brief   Button reset click.
        **
        ** @param   sender  Source of the event.
        ** @param   e       Routed event information.
        */

        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            clearAll();
        }

        // badge entry click event; marks attendance for the entered badge
        /**
        ** btnEnter_Click
        **
        ** @brief   Button enter click.
        **
        ** @param   sender  Source of the event.
        ** @param   e       Routed event information.
        */

        private void btnEnter_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The polling thread also ends up here, by raising this button's click after
                // filling the badge box.
                if (!string.IsNullOrEmpty(txtBadgeID.Text))
                {
                    // A null result, meaning no matching badge or secondary ID, is handled in
                    // MarkEventAttendance as an invalid badge.
                    _attendee = EventAttendanceDB.tblAttendee.getByBadgeIDSecondaryID(txtBadgeID.Text);
                    MarkEventAttendance(_attendee);
                }
                else
                {
                    ModalWithPage.ShowModalWithPage(new CustomMessageBox((int)eMessageBoxType.Warning, "Please enter Badge Id"));
                    txtBadgeID.Focus();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Does the same lookup and marking as btnEnter_Click, without the empty-text check.
        /// </summary>
        private void ShowAttendanceResult(string badgeId)
        {
            _attendee = EventAttendanceDB.tblAttendee.getByBadgeIDSecondaryID(badgeId);
            MarkEventAttendance(_attendee);
        }

        private void MarkEventAttendance(clsAttendee attendeeObj)
        {
            if (attendeeObj != null)
            {
                _attendee = attendeeObj;
                // The ongoing schedules are fetched for the current time and for this attendee's
                // ID, so the result depends on both.
                List<clsEventSchedule> tmpListSchedule = EventAttendanceDB.tblEventSchedule.getOnGoingEventSchedule(DateTime.Now, (int)attendeeObj.ID).ToList();


                if (tmpListSchedule.Count == 0)
                {
                    ModalWithPage.ShowModalWithPage(new CustomMessageBox((int)eMessageBoxType.Warning, "There are no events active right now.", true));
                    clearAll();
                }
                else
                {
                    // Loaded from the first schedule, but used only when exactly one schedule is
                    // ongoing.
                    clsEvent oEvent = EventAttendanceDB.tblEvent.getById(tmpListSchedule[0].EventID);

                    if (tmpListSchedule.Count == 1) //Only one ongoing event
                    {
                        AddOrUpdateEventAttendance(tmpListSchedule[0], oEvent, attendeeObj);   
                    }
                    else   //Multiple ongoing events
                    {
                        // After the list dialog, the choice is read from the static
                        // IsEvtScheduleSelectedForMark and SelectedOngoingEventSchedule. If the
                        // flag is false, nothing is marked.
                        ModalWithPage.ShowModalWithPage(new EventOngoingList(tmpListSchedule));
                        if (IsEvtScheduleSelectedForMark)
                        {
                            clsEvent selectedEvent = EventAttendanceDB.tblEvent.getById(SelectedOngoingEventSchedule.EventID);
                            AddOrUpdateEventAttendance(SelectedOngoingEventSchedule, selectedEvent, _attendee);
                        }
                    }
                }
            }
            else
            {
                // A null attendee comes from a failed badge lookup or from lnkMarkAttendee_Click
                // when no row is selected.
                ModalWithPage.ShowModalWithPage(new CustomMessageBox((int)eMessageBoxType.Warning, "Invalid Badge ID entered!", true));
                clearAll();
                txtBadgeID.Text = "";
                txtBadgeID.Focus();
            }
        }

        // Processes an add or update event attendance
        /**
        ** AddOrUpdateEventAttendance
        **
        ** @brief   Adds or update event attendance.
        **
        ** @param   eventSchedule   The event schedule.
        ** @param   oEvent          The event.
        ** @param   attendee        The attendee.
        */

        public void AddOrUpdateEventAttendance(clsEventSchedule eventSchedule, clsEvent oEvent, clsAttendee attendee)
        {
            try
            {
                // At most one existing record is checked, found by schedule ID and attendee ID.
                // Whether and how it was closed picks one of four outcomes: check in, reject,
                // check out or check in again.
                clsEventAttendance ExistingEventAttendance = EventAttendanceDB.tblEventAttendance.getByAttendeeAndEventScheduleID(eventSchedule.ID, attendee.ID);

                if (ExistingEventAttendance == null)
                {
                    // A first check-in for this schedule. InsertEventAttendance may open the guest
                    // dialog before the success message appears.
                    long eventAttendanceId = InsertEventAttendance(eventSchedule, (int)attendee.ID, oEvent.AllowGuest);

                    ModalWithPage.ShowModalWithPage(new CustomMessageBox((int)eMessageBoxType.length, "Attendance captured successfully!", true));

                    if (oEvent.PrintReceipt)
                    {
                        // The email address fills the template's UniqueID placeholder, and
                        // AttendeeID fills both EmployeeID and SecondaryID.
                        PrintText(
                           oEvent.EventName,
                           attendee.FirstName + " " + attendee.LastName,
                           attendee.BadgeID,
                           attendee.AttendeeID,
                           eventAttendanceId,
                           eventSchedule.ID,
                           attendee.ID,
                           attendee.EmailAddress,
                           attendee.AttendeeID);
                    }

                    PrintGuestBadges(oEvent.ID, attendee.ID, eventAttendanceId);

                    main_binding.DataContext = attendee;

                    // Only this first-check-in branch starts the timer that clears the form 3
                    // seconds later.
                    dispatcherTimer.Start();
                }
                else
                {
                    // Without checkout, any existing record for the schedule blocks a second scan.
                    if (oEvent.AllowCheckout == false)
                    {
                        ModalWithPage.ShowModalWithPage(new CustomMessageBox((int)eMessageBoxType.length, "Attendee already checked in.", true));
                        clearAll();
                    }
                    else
                    {
                        // An open record (TimeOut null) is closed by stamping the current time, so
                        // the second scan counts as a checkout.
                        if(ExistingEventAttendance.TimeOut == null)
                        {
                            ExistingEventAttendance.TimeOut = DateTime.Now;
                            EventAttendanceDB.tblEventAttendance.update(ExistingEventAttendance);

                            ModalWithPage.ShowModalWithPage(new CustomMessageBox((int)eMessageBoxType.length, "Attendee has been checked-out successfully.", true));                            
                        }
                        else
                        {
                            // The previous record is already closed, so a third scan starts a new
                            // record, as a fresh check-in.
                            long eventAttendanceId = InsertEventAttendance(eventSchedule, (int)attendee.ID, oEvent.AllowGuest);

                            ModalWithPage.ShowModalWithPage(new CustomMessageBox((int)eMessageBoxType.length, "Attendance captured successfully!", true));

                            if (oEvent.PrintReceipt)
                            {
                                PrintText(
                                   oEvent.EventName,
                                   attendee.FirstName + " " + attendee.LastName,
                                   attendee.BadgeID,
                                   attendee.AttendeeID,
                                   eventAttendanceId,
                                   eventSchedule.ID,
                                   attendee.ID,
                                   attendee.EmailAddress,
                                   attendee.AttendeeID);
                            }

                            PrintGuestBadges(oEvent.ID, attendee.ID, eventAttendanceId);
                        }

                        main_binding.DataContext = attendee;
                    }
                }

                // Every branch that returns normally ends with an empty badge box holding focus,
                // ready for the next scan or entry.
                txtBadgeID.Text = "";
                txtBadgeID.Focus();

                if (Popup_OnGoingEvents.IsOpen) Popup_OnGoingEvents.IsOpen = false;
            }

            catch (Exception)
            {
                throw;
            }
        }

        // Inserts an event attendance record and offers to add guests
        /**
        ** InsertEventAttendance
        **
        ** @brief   Insert event attendance.
        **
        ** @param   objEvent        The event schedule.
        ** @param   attendeeID      Identifier for the attendee.
        ** @param   AllowGuest      Whether guests are allowed for the event.
        */

        public static long InsertEventAttendance(clsEventSchedule objEvent, int attendeeID, bool AllowGuest)
        {
            // The new record starts open: TimeIn is now and TimeOut is null, which
            // AddOrUpdateEventAttendance later reads as not yet checked out.
            clsEventAttendance oEventAttendance = new clsEventAttendance();
            oEventAttendance.EventID = objEvent.EventID;
            oEventAttendance.AttendeeID = attendeeID;
            oEventAttendance.EventScheduleID = objEvent.ID;
            oEventAttendance.TimeIn = DateTime.Now;
            oEventAttendance.TimeOut = null;
            long Id = EventAttendanceDB.tblEventAttendance.insert(oEventAttendance);

            // Convert.ToInt32 returns 0 for a missing setting, which turns guest entry off. A
            // non-numeric value throws.
            int AllowedGuestCount = Convert.ToInt32(ConfigurationManager.AppSettings["AllowedGuestCount"]);

            if (AllowGuest && AllowedGuestCount > 0)
            {
                List<GuestModel> GuestList = new List<GuestModel>();
                // Builds blank guest rows numbered from 1. For example, a count of 3 gives rows
                // with Id 1, 2 and 3, all with empty names and email.
                for (int i = 1; i <= AllowedGuestCount; i++)
                {
                    GuestList.Add(new GuestModel() { Id = i, FirstName = "", LastName = "", EmailAddress = "" });
                }

                // The new attendance ID is cast to int for AddGuest, so it must fit in an int.
                ModalWithPage.ShowModalWithPage(new AddGuest(GuestList, objEvent, attendeeID, (int)Id));
            }

            return Id;
        }

        // mark event attendance from popup
        /**
        ** btnMark_Click
        **
        ** @brief   Button mark click.
        **
        ** @param   sender  Source of the event.
        ** @param   e       Routed event information.
        */

        private void btnMark_Click(object sender, RoutedEventArgs e)
        {
            // The default instance stays in place when no item is selected, and its EventID then
            // fails the > 0 check below.
            clsEventSchedule oEventSchedule = new clsEventSchedule();

            // Every item in the list's ItemsSource must be a clsEventSchedule, or the foreach cast
            // throws. The first selected item wins.
            foreach (clsEventSchedule item in rdo_lstOngoingEvents.ItemsSource)
            {
                if (item.IsSelected == true)
                {
                    oEventSchedule = item;
                    break;
                }
            }

            if (oEventSchedule != null && oEventSchedule.EventID > 0)
            {
                clsEvent oEvent = EventAttendanceDB.tblEvent.getById(oEventSchedule.EventID);
                AddOrUpdateEventAttendance(oEventSchedule, oEvent, _attendee);
            }
            else
                ModalWithPage.ShowModalWithPage(new CustomMessageBox((int)eMessageBoxType.Warning, "Please select event to register."));
            
        }

        // name search click event
        /**
        ** btnSearch_Click
        **
        ** @brief   Button search click.
        **
        ** @param   sender  Source of the event.
        ** @param   e       Routed event information.
        */

        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            // The warning appears only when both name boxes are empty. The non-short-circuit &
            // still evaluates both checks.
            if (string.IsNullOrEmpty(txtFirstName.Text) & string.IsNullOrEmpty(txtLastName.Text))
                ModalWithPage.ShowModalWithPage(new CustomMessageBox((int)eMessageBoxType.Warning, "Please enter First Name or Last Name to search."));
            else
            {
                DataGridCollection = CollectionViewSource.GetDefaultView(EventAttendanceDB.tblAttendee.getByNameSearch(txtFirstName.Text, txtLastName.Text));
                // The grid is only made visible here. A search with no results leaves it as it
                // was, and clearAll collapses it.
                if (gridAttendeeList.Items.Count > 0)
                    gridAttendeeList.Visibility = Visibility.Visible;
            }            
        }

        /**
        ** lnkMarkAttendee_Click
        **
        ** @brief   Link mark attendee click.
        **
        ** @param   sender  Source of the event.
        ** @param   e       Routed event information.
        */

        private void lnkMarkAttendee_Click(object sender, RoutedEventArgs e)
        {
            // The selected row is cast to clsAttendee. With no selection this passes null, which
            // shows the invalid-badge warning.
            MarkEventAttendance((clsAttendee)gridAttendeeList.SelectedItem);
        }
        /**
        ** btnClear_Click
        **
        ** @brief   Button clear click.
        **
        ** @param   sender  Source of the event.
        ** @param   e       Routed event information.
        */

        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            clearAll();
        }

        /// <summary>
        /// Shared reset for the Reset, Clear and timer paths and for the failure branches of
        /// marking. A fresh empty attendee rebinds the form.
        /// </summary>
        public void clearAll()
        {
            DataGridCollection = null;
            txtBadgeID.Text = "";
            txtBadgeID.Focus();
            txtFirstName.Text = "";
            txtLastName.Text = "";
            _attendee = new clsAttendee();
            main_binding.DataContext = _attendee;
            gridAttendeeList.Visibility = Visibility.Collapsed;
        }

        /**
        ** Button_Click
        **
        ** @brief   Button button click.
        **
        ** @param   sender  Source of the event.
        ** @param   e       Routed event information.
        */

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // In a ModalWithPage the page returns; in MarkAttendanceWindow (attendance-only mode)
            // that window closes; in MainWindow's frame there is nothing to close.
            if (Tag is ModalWithPage)
                (Tag as ModalWithPage).PageReturn(false);   // closes the page
            else if (Window.GetWindow(this) is MarkAttendanceWindow)
                Window.GetWindow(this).Close();
        }

        /**
        ** btnCancel_Click
        **
        ** @brief   Button cancel click.
        **
        ** @param   sender  Source of the event.
        ** @param   e       Routed event information.
        */

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Popup_OnGoingEvents.IsOpen = false;
        }

        // print the text on rich edit box and print to selected printer 
        public void PrintText(string eventName, string attendeeName, string badgeId, string attendeeId, long eventAttendanceId, int eventScheduleID, long attendeeID, string UniqueID, string SecondaryID)
        {
            try
            {
                // The control is created on every call, but it is loaded and used only when
                // printing is enabled and a printer name is set.
                RichTextBoxPrintCtrl rtb = new RichTextBoxPrintCtrl();

                string PrinterName = GlobalClass.PrinterName;
                if (GlobalClass.AllowPrint && !string.IsNullOrEmpty(PrinterName))
                {
                    // The auth number is the last six characters of the hashed badge ID plus
                    // today's date. The same badge on the same day always gives the same code.
                    string md5 = MD5CalcString(badgeId + DateTime.Now.ToString("yyyy-MM-dd"));
                    md5 = md5.Substring((md5.Length - 6), 6);
                    PrintWriter myPrintDocument = new PrintWriter();

                    string file = EAPUtils.Utils.GetStickerFilePath("PrintTemplate.rtf");
                    if (File.Exists(file))
                    {
                        using (StreamReader sr = File.OpenText(file))
                        {
                            string template = sr.ReadToEnd();
                            // Plain text replacement, applied in this order. Every occurrence of a
                            // placeholder word anywhere in the template is replaced, including
                            // words brought in by earlier replacements.
                            string receipt = template.Replace("EventName", eventName);
                            receipt = receipt.Replace("EmployeeName", attendeeName);
                            receipt = receipt.Replace("BadgeID", badgeId);
                            receipt = receipt.Replace("EmployeeID", attendeeId);
                            receipt = receipt.Replace("PrintDate", DateTime.Now.ToString("MM/dd/yyyy"));
                            receipt = receipt.Replace("AuthNo", md5);
                            receipt = receipt.Replace("UniqueID", UniqueID);
                            receipt = receipt.Replace("SecondaryID", SecondaryID);

                            var byteArray = Encoding.ASCII.GetBytes(receipt);
                            using (var stream = new MemoryStream(byteArray))
                            {
                                // The filled-in text is loaded as RTF from its ASCII bytes. It
                                // then goes to PrintWriter through RichText, followed by Close.
                                rtb.LoadFile(stream, System.Windows.Forms.RichTextBoxStreamType.RichText);
                            }
                        }

                        myPrintDocument.RichText = rtb;
                        myPrintDocument.Close();
                    }
                    else
                    {
                        ModalWithPage.ShowModalWithPage(new CustomMessageBox((int)eMessageBoxType.Warning, file + " does not exist", true));
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.AddLog("MarkAttendance", "PrintText", ex.Message);
                // The failure is logged and then rethrown to the caller,
                // AddOrUpdateEventAttendance, which rethrows it too.
                throw;
            }
        }

        /// <summary>
        /// Print Guest Badges.
        /// </summary>
        /// <param name="EventId">Identifier of the event.</param>
        /// <param name="AttendeeId">Identifier of the attendee who brought the guests.</param>
        /// <param name="eventAttendanceId">Identifier of the event attendance.</param>
        public void PrintGuestBadges(long EventId,long AttendeeId, long eventAttendanceId)
        {
            // Names the badge layout used for guests. When it is missing or empty, guest badges
            // are skipped without any message.
            string PrintGuestBadge = ConfigurationManager.AppSettings["PrintGuestBadge"];
            if(!string.IsNullOrEmpty(PrintGuestBadge))
            {
                List<clsBadge> badges = csGlobal.getBadgeList();
                // The first badge whose name equals the setting exactly is used.
                clsBadge badge = badges.FirstOrDefault(b => b.name == PrintGuestBadge);

                if (badge != null)
                {
                    List<clsAttendee> GuestAttendee = EventAttendanceDB.tblAttendee.getGuestAttendee(EventId, AttendeeId, eventAttendanceId);
                    PrintHelper.PrintHelper printHelper = new PrintHelper.PrintHelper(badge, GuestAttendee);
                    // Prints the guests stored for this event, host and attendance record, with no
                    // print dialog, to the printer named by the BadgePrinterName setting.
                    printHelper.printDoc(IsShowDialog: false, PrinterName: ConfigurationManager.AppSettings["BadgePrinterName"]);
                }
                else
                {
                    ModalWithPage.ShowModalWithPage(new CustomMessageBox((int)eMessageBoxType.Warning, "Guest Badge is not set up. Please create a Guest Badge."));
                }
            }
        }

        /// <summary>
        /// IsInstanceOfType is false for null, so a null o always throws ArgumentException.
        /// InvalidCastException is thrown only when o fits type but not T.
        /// </summary>
        private static T DirectCast<T>(object o, Type type) where T : class
        {
            if (!type.IsInstanceOfType(o))
            {
                throw new ArgumentException();
            }

            T typed = o as T;
            if ((typed == null) && (o != null))
            {
                throw new InvalidCastException();
            }

            return typed;
        }

        /// <summary>
        /// Hashes the UTF-8 bytes of the input into a 16-byte MD5 digest and formats it with
        /// Helper.ByteArrayToString. PrintText keeps the last six characters of the result.
        /// </summary>
        public string MD5CalcString(string strData)
        {
            MD5CryptoServiceProvider md5Provider = new MD5CryptoServiceProvider();
            byte[] dataBytes = null;
            byte[] md5RetByte = null;

            dataBytes = Encoding.UTF8.GetBytes(strData);
            md5RetByte = md5Provider.ComputeHash(dataBytes);
            return Helper.ByteArrayToString(md5RetByte);
        }
    }
}
