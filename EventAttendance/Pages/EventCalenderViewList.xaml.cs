using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace EventAttendance.Pages
{
    /// <summary>
    /// Interaction logic for EventCalenderViewList.xaml
    /// </summary>
    public partial class EventCalenderViewList : Page, INotifyPropertyChanged
    {
        #region Class Members
        private PageViewModel _ViewModel;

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
        /// Set by EventAddEdit when an event is added or deleted, cleared on cancel; the calendar
        /// reloads its month when it is found set.
        /// </summary>
        public static bool IsDataModified { get; set; }
        #endregion

        #region Constructor
        public EventCalenderViewList()
        {
            InitializeComponent();
            VM = new PageViewModel(this);
            VM.Title = this.Title;
            // The calendar loads the current month itself.
            IsDataModified = false;
        }
        #endregion

        /// <summary>
        /// Reloads the schedules of the month on display, from its first to its last day.
        /// </summary>
        private void reloadIfModified()
        {
            if (IsDataModified)
            {
                IsDataModified = false;
                DateTime firstDayOfMonth = new DateTime(calEvents.DisplayDate.Year, calEvents.DisplayDate.Month, 1);
                calEvents.BindMonthViewEvents(firstDayOfMonth, firstDayOfMonth.AddMonths(1).AddDays(-1));
            }
        }

        #region Control Events
        private void btnAddEvent_Click(object sender, RoutedEventArgs e)
        {
            ModalWithPage.ShowModalWithPage(new EventAddEdit());
            reloadIfModified();
        }
        #endregion
    }
}
