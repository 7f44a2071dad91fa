/*
 * A WPF calendar that lists the event schedules of the shown month and opens an add/edit page in a
 * modal. Construction and each display-date change call refreshMonths, which finds the month's
 * first and last day and hands them to BindMonthViewEvents. BindMonthViewEvents queries the
 * schedules, refills the shared Appointments collection and gives each schedule _clickHandler.
 * Double-clicking a day, double-clicking a string-context element, or clicking a schedule opens
 * the modal and then reloads the matching month. EditCommand opens a new event that starts now.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using EventAttendance.HelperClasses;
using Microsoft.Windows.Controls;
using RenriNor;
using RenriNor.Model;
using System.ComponentModel;
using System.Windows.Input;

namespace EventAttendance.Controls
{
    public class MonthViewCalendar : Microsoft.Windows.Controls.Calendar, INotifyPropertyChanged
    {
        
        /// <summary>
        /// Backing store for Appointments; it has no default value, so Appointments stays null
        /// until the constructor assigns a collection.
        /// </summary>
        public static DependencyProperty ScheduledeEventsProperty = DependencyProperty.Register("clsEventSchedules", typeof(ObservableCollection<RenriNor.Model.clsEventSchedule>), typeof(Microsoft.Windows.Controls.Calendar));
        ICommand _clickCommand;
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        public ObservableCollection<RenriNor.Model.clsEventSchedule> Appointments { get { return (ObservableCollection<RenriNor.Model.clsEventSchedule>)GetValue(ScheduledeEventsProperty); } set { SetValue(ScheduledeEventsProperty, value); } }

        static MonthViewCalendar()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MonthViewCalendar), new FrameworkPropertyMetadata(typeof(MonthViewCalendar)));
        }

        bool _canExecute = true;
        public MonthViewCalendar()
        {
            // This must come before refreshMonths, because BindMonthViewEvents does nothing while
            // Appointments is null.
            this.SetValue(ScheduledeEventsProperty, new ObservableCollection<RenriNor.Model.clsEventSchedule>());
            refreshMonths(new DateTime(DateTime.Now.Year,DateTime.Now.Month,1));
            this.EditCommand = new CommandHandler(() => AddEventNow(), _canExecute);
            // Pointing DataContext at the control itself lets the template bind directly to
            // EditCommand and Appointments.
            this.DataContext = this;

        }
        public ICommand EditCommand
        {
            get
            {
                return _clickCommand;
            }
            set
            {
                _clickCommand = value;
                OnPropertyChanged("EditCommand");
            }
        }
        public void AddEventNow()
        {
            DateTime startDate = DateTime.Now;
            // New events get a fixed 30-minute span, the same length the double-click paths use.
            DateTime endDate = startDate.AddMinutes(30);
            clsEvent clsEvent = new clsEvent
            {
                StartDate = startDate,
                EndDate = endDate
            };

            ModalWithPage.ShowModalWithPage(new EventAttendance.Pages.EventAddEdit(clsEvent));
        }
        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);

            var element = e.OriginalSource as FrameworkElement;
            if (element.DataContext is DateTime)
            {
                var dt = (DateTime)element.DataContext;
                // Keeps the clicked day but takes the current clock time; a day clicked at 14:05
                // yields 14:05 to 14:35 on that day.
                dt = dt.Date + DateTime.Now.TimeOfDay;
                clsEvent clsEvent = new clsEvent
                {
                    StartDate = dt,
                    EndDate = dt.AddMinutes(30)
                };

                ModalWithPage.ShowModalWithPage(new EventAttendance.Pages.EventAddEdit(clsEvent));
                // Runs after the modal call returns, so the month that holds the new event is read
                // again.
                refreshMonths(new DateTime(dt.Year, dt.Month, 1));
            }

            // Clicks whose context is a string fall back to the selected date, or today when no
            // date is selected.
            if (element.DataContext is string)
            {

                DateTime dt = SelectedDate.GetValueOrDefault(DateTime.Today).Date + DateTime.Now.TimeOfDay;
                clsEvent clsEvent = new clsEvent
                {
                    StartDate = dt,
                    EndDate = dt.AddMinutes(30)
                };

                ModalWithPage.ShowModalWithPage(new EventAttendance.Pages.EventAddEdit(clsEvent));
                refreshMonths(new DateTime(dt.Year, dt.Month, 1));
            }
        }

        public void BindMonthViewEvents(DateTime startDate, DateTime endDateOfMonth)
        {
            if (this.Appointments != null)
            {

                var schedules = RenriNor.EventAttendanceDB.tblEventSchedule.getMonthwiseEventSchedule(startDate, endDateOfMonth);

                // The collection is emptied and refilled rather than replaced, so anything bound
                // to this instance keeps seeing the updates.
                this.Appointments.Clear();

                foreach (var item in schedules)
                {
                    // Attaching the handler here means a click on any listed schedule reaches
                    // _clickHandler.
                    item.ClickHandler = _clickHandler;
                    this.Appointments.Add(item);

                }
                OnPropertyChanged("Appointments");
            }
        }
        private void _clickHandler(object sender, EventArgs e)
        {
            var source = (e as MouseButtonEventArgs).OriginalSource as FrameworkElement;
            // Expects the clicked element's DataContext to be a clsEventSchedule; any other type
            // makes the cast throw.
            var element = (clsEventSchedule)source.DataContext;
            // Loads the full event by its ID so the edit page receives the event rather than the
            // schedule row.
            var clsEvent = RenriNor.EventAttendanceDB.tblEvent.getById(element.EventID);
            ModalWithPage.ShowModalWithPage(new EventAttendance.Pages.EventAddEdit(clsEvent));
            refreshMonths(new DateTime(element.StartTime.Year, element.StartTime.Month, 1));
        }

        protected override void OnDisplayDateChanged(Microsoft.Windows.Controls.CalendarDateChangedEventArgs e)
        {
            base.OnDisplayDateChanged(e);
            // AddedDate is reduced to the first of its month, so any day inside a month reloads
            // that whole month.
            refreshMonths(new DateTime(((DateTime)e.AddedDate).Year, ((DateTime)e.AddedDate).Month, 1));
        }

        private void refreshMonths(DateTime firstDayOfMonth)
        {
            // One month ahead minus one day gives the last day at midnight; a start on the 1st of
            // a 31-day month ends on the 31st.
            DateTime endDateOfMonth = firstDayOfMonth.AddMonths(1).AddDays(-1);
            this.BindMonthViewEvents(firstDayOfMonth, endDateOfMonth);
        }

        private void UIElement_OnMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var context = (sender as System.Windows.Controls.TextBlock).Tag;
        }
    }
}
