/*
 * Lets a user create, edit or delete an event on a WPF page, and turns its recurrence settings
 * into stored schedule rows. The constructors pick a blank event or a given one. resetDataContext
 * then binds the event and fills the department, tag, early-attendance and recurrence-pattern
 * lists from the database. Save validates the form, rebuilds the event's start and end from the
 * picker and time texts, and writes the event and its tags. It then calls
 * AddOrUpdateEventSchedule, which reads the same recurrence controls to produce daily, weekly,
 * monthly, yearly or one-per-day schedules, so the controls and the event object must agree at
 * that moment. The page hands control back through the ModalWithPage held in its Tag, and sets
 * EventCalenderViewList.IsDataModified on add, delete and cancel.
 */
using EventAttendance.Pages;
using EventAttendanceDB = RenriNor.EventAttendanceDB;
using RenriNor.Enums;
using RenriNor.Model;
using MaterialDesignThemes.Wpf;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media.Animation;

namespace EventAttendance.Pages
{
    /// <summary>
    /// Interaction logic for EventAddEdit.xaml
    /// </summary>
    public partial class EventAddEdit : Page, INotifyPropertyChanged
    {
        public enum enumState { New = 1, Edit = 2, View = 3 }

        enumState _State = enumState.New;
        public enumState State
        {
            get { return _State; }
            set
            {
                // Raises change notices for the three derived flags rather than for State itself,
                // so bindings on IsEdit, IsNew and IsView re-read their values.
                _State = value;
                OnPropertyChanged("IsEdit");
                OnPropertyChanged("IsNew");
                OnPropertyChanged("IsView");
            }
        }

        public bool IsEdit { get { return State == enumState.Edit; } }
        public bool IsNew { get { return State == enumState.New; } }
        public bool IsView { get { return State == enumState.View; } }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Notifies WPF bindings of a changed property; does nothing when no handler is attached.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The event being edited, which is also the DataContext of main_binding; btnSave_Click
        /// writes into this same object before saving it, and after a successful save a new empty
        /// clsEvent replaces it.
        /// </summary>
        RenriNor.Model.clsEvent _event;
        private DlgViewModel _ViewModel;
        private ICollectionView _ChildrenCollection;
        
        /// <summary>
        /// Fixed early-attendance choices in minutes, rebuilt each time resetDataContext runs.
        /// </summary>
        List<int> listEarlyAttendence;
        List<clsRecurrencePattern> listRecurringPattern;
        List<clsDepartment> listDepartment;
        /// <summary>
        /// Tag items shown in cmb_Tags; getSelectedTagsByEventID sets IsChecked on these same
        /// objects, so resetDataContext must have loaded them first.
        /// </summary>
        List<clsTag> listTags;
        /// <summary>
        /// Validation helper used by btnSave_Click; setting it notifies bindings.
        /// </summary>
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
        /// <summary>
        /// Indexed by WeekOfMonthIndex, whose results run from 0 to 4.
        /// </summary>
        public string[] weekString = new string[] { "First", "Second", "Third", "Fourth", "Fifth", "Sixth" };
        public EventAddEdit()
        {
            InitializeComponent();
            VM = new DlgViewModel(this);
            // A new event starts today at midnight and ends 30 minutes later, with the end-by date
            // also set to today.
            _event = new clsEvent { StartDate = DateTime.Now.Date, EndDate = DateTime.Now.Date.AddMinutes(30), EndByDate = DateTime.Now.Date };
            initUI();
            // Selects the 0-minute entry of the early-attendance list that initUI has just filled.
            cmb_EarlyAttendance.SelectedValue = 0;
        }


        public EventAddEdit(clsEvent eventObject)
        {
            InitializeComponent();
            VM = new DlgViewModel(this);
            _event = eventObject;
            // Only the weekly pattern (days of week) stores DaysOfWeek.
            if (eventObject.IsRecurringEvent && eventObject.RecurrencePatternID==(int)enumRecurrencePattern.Weekly)// Days of week
                BindSelectedWeekDays(eventObject.DaysOfWeek);
            initUI();
            
            // Must follow initUI, because listTags is only loaded by resetDataContext; each tag
            // row stored for the event marks the matching item as checked.
            getSelectedTagsByEventID(eventObject.ID);
            // An ID above zero means the event already exists, which is also how btnSave_Click
            // chooses update over add.
            if(eventObject.ID>0)
            {
                btnSave.Content = "Update Event";
            }
            else
            {
                btnSave.Content = "Create Event";
            }
        }

        public ICollectionView ChildrenCollection
        {
            get { return _ChildrenCollection; }
            set { _ChildrenCollection = value; OnPropertyChanged("ChildrenCollection"); }
        }

        private void initUI()
        {
            resetDataContext();
            this.txtEventName.Focus();
        }

        private void resetDataContext()
        {
            // Clearing the DataContext first makes every binding re-read, even when _event is the
            // same object as before.
            main_binding.DataContext = null;
            main_binding.DataContext = _event;
            
            listDepartment = EventAttendanceDB.tblDepartment.getAll().ToList<clsDepartment>();
            cmb_Department.ItemsSource = listDepartment;

            listTags = EventAttendanceDB.tblTag.getAll().ToList<clsTag>();
            cmb_Tags.ItemsSource = listTags;

            // Minutes before the event; 0 is the value the new-event constructor selects.
            listEarlyAttendence = new List<int>();
            listEarlyAttendence.Add(0);
            listEarlyAttendence.Add(15);
            listEarlyAttendence.Add(30);
            listEarlyAttendence.Add(45);
            listEarlyAttendence.Add(60);
            cmb_EarlyAttendance.ItemsSource = listEarlyAttendence;

            listRecurringPattern = EventAttendanceDB.tblEvent.getAllRecurringPattern().ToList<clsRecurrencePattern>();
            cmb_RecurrencePattern.ItemsSource = listRecurringPattern;
            
        }

        /// <summary>
        /// Marks IsChecked on each loaded tag whose Id matches a tag row for the event; the inner
        /// break stops at the first match, and an ID with no rows leaves every tag as it was
        /// loaded.
        /// </summary>
        public void getSelectedTagsByEventID(long eventID)
        {
            List<clsEventTag> list = EventAttendanceDB.tblEventTag.getTagsByEventID(eventID);
            foreach(clsEventTag tag in list)
            {
                foreach(clsTag tagItem in listTags)
                {
                    if(tag.TagId== tagItem.Id)
                    {
                        tagItem.IsChecked = true;
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Saves the form in stages, and any stage can stop with an error box: binding validation,
        /// the end-by checks for recurring events, the start/end order, and at least one weekday
        /// for the weekly pattern. Only after all of them pass does it write the event, replace its
        /// tags, generate schedules and close the page.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //Validation
                VM.ValidateBinding(main_binding1);
                if (VM.IsValid(main_binding1) == true)
                {
                    // Snapshot of the tags selected in the combo; only these are written, and on
                    // update they replace every earlier tag row.
                    List<clsTag> _listSelectedTags = new List<clsTag>();
                    foreach (clsTag tag in cmb_Tags.SelectedItems)
                    {
                        _listSelectedTags.Add(tag);
                    }
                    var obj = _event;
                    // An event that ends by date needs a date that is not before the start; with
                    // IsEndAfterOccurrences set, both checks are skipped.
                    if (_event.IsRecurringEvent)
                    {
                        if ((!_event.IsEndAfterOccurrences && _event.EndByDate == null) )
                        {
                            ModalWithPage.ShowModalWithPage(new CustomMessageBox((int)enumMessageType.ErrorMsg, "End By Date should not empty."));
                            return;
                        }
                        if ((!_event.IsEndAfterOccurrences && _event.EndByDate < _event.StartDate))
                        {
                            ModalWithPage.ShowModalWithPage(new CustomMessageBox((int)enumMessageType.ErrorMsg, "End By Date should not be less than Start Date."));
                            return;
                        }
                    }
                    // Rebuilds start and end from the picker and time texts through
                    // Convert.ToDateTime. An all-day event runs from midnight to 11:59 PM on the
                    // chosen dates.
                    obj.StartDate = Convert.ToDateTime(dtpStartDate.Text + " " + (chkAllDayEvent.IsChecked.Value ? "12:00:00 AM" : tmpStartTime.Text));
                    obj.EndDate = Convert.ToDateTime(dtpEndDate.Text + " " + (chkAllDayEvent.IsChecked.Value ? "11:59:00 PM" : tmpEndTime.Text));
                    // For a recurring event that ends by date, EndDate becomes the end-by date
                    // with the end time, so the check below compares the start with the end of the
                    // whole series, not of one occurrence.
                    if (obj.IsRecurringEvent == true && rdoEndAfterOcurrences.IsChecked == false)
                        obj.EndDate = Convert.ToDateTime(dtpEndByDate.Text + " " + (chkAllDayEvent.IsChecked.Value ? "11:59:00 PM" : tmpEndTime.Text));
                    obj.Status = "Active";


                    // An equal start and end is rejected too.
                    if (obj.StartDate>=obj.EndDate)
                    {
                        ModalWithPage.ShowModalWithPage(new CustomMessageBox((int)enumMessageType.ErrorMsg, "Start Time must be less than End Time."));
                        return;
                    }


                    List<int> weekDaysList = new List<int>();
                    // The weekly pattern stores the selected weekdays as a comma list in
                    // DaysOfWeek, the format BindSelectedWeekDays reads back. Example: Monday and
                    // Wednesday build 1,3, and the Remove call drops the trailing comma to leave
                    // 1,3.
                    if (obj.RecurrencePatternID == (int)enumRecurrencePattern.Weekly)
                    {
                        weekDaysList = getSelectedWeekDaysList();
                        if (weekDaysList.Count == 0)
                        {
                            ModalWithPage.ShowModalWithPage(new CustomMessageBox((int)enumMessageType.ErrorMsg, "Please select at least one day of the week."));
                            return;
                        }
                        obj.DaysOfWeek = "";
                        foreach (int i in weekDaysList)
                        {
                            obj.DaysOfWeek = obj.DaysOfWeek + i.ToString() + ",";
                        }
                        obj.DaysOfWeek = obj.DaysOfWeek.Remove(obj.DaysOfWeek.Length - 1);
                    }
                    // For an existing event, the update is refused when a count-limited series
                    // would end at or below the number of schedules that count as unchangeable.
                    if(obj.ID>0)
                    {
                        int countOfCompletedSchedules = EventAttendanceDB.tblEventSchedule.countOfEventScheduleWhichCanNotBeChanged(obj.ID);
                        // Example: with 4 such schedules, 5 occurrences passes, while 4 or 3 shows
                        // the message below; events that end by date, or have
                        // IsEndAfterOccurrences false, always pass.
                        if ((obj.IsEndAfterOccurrences && countOfCompletedSchedules < obj.EndAfterOccurrences) || obj.IsEndAfterOccurrences == false)
                        {
                            if (EventAttendanceDB.tblEvent.update(obj) == true)
                            {
                                //tagUpdation
                                EventAttendanceDB.tblEventTag.delete(obj.ID);
                                // Tag rows were deleted above and are re-inserted from the
                                // snapshot, not compared with the old set.
                                foreach (clsTag tag in _listSelectedTags)
                                {
                                    clsEventTag _obj = new clsEventTag();
                                    _obj.EventId = obj.ID;
                                    _obj.TagId = tag.Id;
                                    EventAttendanceDB.tblEventTag.insert(_obj);
                                }
                                //ScheduleUpdate
                                AddOrUpdateEventSchedule(obj, obj.StartDate, obj.EndDate, true);
                                // For a count-limited series, the stored EndDate becomes the end
                                // of the last generated schedule, since the form gives no series
                                // end date for it.
                                if (obj.IsRecurringEvent && obj.IsEndAfterOccurrences)
                                {
                                    clsEventSchedule _objEventSchedule = EventAttendanceDB.tblEventSchedule.getLastScheduleByEventId(obj.ID);
                                    obj.EndDate = _objEventSchedule.EndTime;
                                }
                                // This second update runs on every successful edit and stores
                                // either that EndDate or the one built from the form.
                                EventAttendanceDB.tblEvent.update(obj);
                                ModalWithPage.ShowModalWithPage(new CustomMessageBox((int)enumMessageType.SuccessMsg, "Event Updated successfully."));
                                // Resets the page's event before handing control back; the update
                                // path passes false to PageReturn and the add path passes true.
                                _event = new clsEvent();
                                (this.Tag as ModalWithPage).PageReturn(false);
                            }
                            else
                                ModalWithPage.ShowModalWithPage(new CustomMessageBox((int)enumMessageType.ErrorMsg, "Some error occurred while Updating Tag."));
                        }
                        else
                        {
                            string strEventCountMessage = "Already " + countOfCompletedSchedules.ToString() + " no of event schedules has been completed, so please select occurences more than " + countOfCompletedSchedules.ToString() + ".";
                            ModalWithPage.ShowModalWithPage(new CustomMessageBox((int)enumMessageType.ErrorMsg, strEventCountMessage));
                        }
                    }
                    else
                    {
                        // add returns the new ID, and a value of zero or less is treated as
                        // failure.
                        long id = EventAttendanceDB.tblEvent.add(obj);
                        if (id > 0)
                        {
                            //tagInsertion
                            foreach (clsTag tag in _listSelectedTags)
                            {
                                clsEventTag _obj = new clsEventTag();
                                _obj.EventId = id;
                                _obj.TagId = tag.Id;
                                EventAttendanceDB.tblEventTag.insert(_obj);
                            }
                            //ScheduleInsert
                            AddOrUpdateEventSchedule(obj, obj.StartDate, obj.EndDate, false);
                            // Same EndDate step as on update, but the event is saved again only
                            // when the series is count-limited.
                            if (obj.IsRecurringEvent && obj.IsEndAfterOccurrences)
                            {
                                clsEventSchedule _objEventSchedule = EventAttendanceDB.tblEventSchedule.getLastScheduleByEventId(obj.ID);
                                obj.EndDate = _objEventSchedule.EndTime;
                                EventAttendanceDB.tblEvent.update(obj);
                            }
                            // Tells the calendar list to reload its data.
                            EventCalenderViewList.IsDataModified = true;
                            ModalWithPage.ShowModalWithPage(new CustomMessageBox((int)enumMessageType.SuccessMsg, "Event Added successfully."));
                            _event = new clsEvent();

                            (this.Tag as ModalWithPage).PageReturn(true);
                        }
                        else
                            ModalWithPage.ShowModalWithPage(new CustomMessageBox((int)enumMessageType.ErrorMsg, "Some error occurred while Adding Tag."));
                    }

                    
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns the same 0-based week index as WeekOfMonthIndex.
        /// </summary>
        private int WeekOfMonth(DateTime startDatetime)
        {
            return WeekOfMonthIndex(startDatetime);
        }

        /// <summary>
        /// Writes schedule rows for the event between startDatetime and endDatetime. On edit it
        /// first deletes schedules that start in the future and moves the end of the running one,
        /// then creates only the occurrences still missing. The series type comes from
        /// objEvent.RecurrencePatternID, but whether the event recurs, and whether it ends by count
        /// or by date, are read from chkRecurringEvent and rdoEndAfterOcurrences. Each branch
        /// builds a list and inserts it in one call.
        /// </summary>
        private void AddOrUpdateEventSchedule(clsEvent objEvent, DateTime startDatetime, DateTime endDatetime, bool isEdit)
        {
            try
            {
                if (isEdit == true)
                {
                    EventAttendanceDB.tblEventSchedule.deleteSchedulesStartingInFuture(objEvent.ID);
                    EventAttendanceDB.tblEventSchedule.updateEndTimeForOngoingSchedule(objEvent.ID, endDatetime);
                }
                // Occurrences still to create: EndAfterOccurrences minus the schedules already
                // stored. Example: 10 occurrences with 4 left after the deletes gives 6 new rows.
                // Used only when the series ends after a count.
                int countOfCreatedSchedule = EventAttendanceDB.tblEventSchedule.count(objEvent.ID);
                int scheduleRestCountToCreate = objEvent.EndAfterOccurrences - countOfCreatedSchedule;
                List<clsEventSchedule> objEventScheduleList = new List<clsEventSchedule>();
                if (chkRecurringEvent.IsChecked.Value == true)
                {
                    // The end-by date takes the start's time of day, so an occurrence that starts
                    // on the end-by date at the usual time still falls inside.
                    DateTime? EndByDate = null;
                    if (rdoEndAfterOcurrences.IsChecked.Value == false)
                        EndByDate = (objEvent.EndByDate + objEvent.StartDate.TimeOfDay);
                    //DailyDaysUpdateValue
                    if (objEvent.RecurrencePatternID == (int)enumRecurrencePattern.Daily)//Days
                    {
                        // Daily: occurrence i starts i*RepeateAfter days after the start. Example:
                        // start 1 March 10:00, every 2 days, 3 left to create, gives 1, 3 and 5
                        // March. The loop ends only through the break below, and on edit past
                        // dates are skipped without counting.
                        for (int i = 0; ; i++)
                        {
                            DateTime ScheduleStartDatetime = startDatetime.AddDays(i * objEvent.RepeateAfter);
                            if ((rdoEndAfterOcurrences.IsChecked.Value && objEventScheduleList.Count >= scheduleRestCountToCreate) || rdoEndAfterOcurrences.IsChecked.Value == false && ScheduleStartDatetime > EndByDate)
                            {
                                break;
                            }
                            if (isEdit == true && ScheduleStartDatetime < DateTime.Now)
                                continue;
                            // Each occurrence ends on its own date, at the time of day of
                            // endDatetime.
                            objEventScheduleList.Add(new clsEventSchedule { EventID = objEvent.ID, StartTime = ScheduleStartDatetime, EndTime = (ScheduleStartDatetime.Date + endDatetime.TimeOfDay) });// end time
                        }
                        //Insert
                        EventAttendanceDB.tblEventSchedule.insert(objEventScheduleList);
                    }
                    //WeekDaysUpdateValue
                    else if (objEvent.RecurrencePatternID == (int)enumRecurrencePattern.Weekly)//Days of week
                    {
                        // Weekly: first places one occurrence per selected weekday in a base week,
                        // then repeats that block RepeateAfter weeks at a time.
                        List<int> weekDaysArray = getSelectedWeekDaysList();
                        DateTime currentDayTime = (DateTime.Now.Date + startDatetime.TimeOfDay);
                        // The base is the Sunday of the start's week, or of the current week on
                        // edit, at the start's time of day; this works because the weekday values
                        // 0–6 match DayOfWeek, with Sunday as 0.
                        DateTime ScheduleStartDatetime = (isEdit ? currentDayTime.AddDays(-(int)currentDayTime.DayOfWeek) : startDatetime.AddDays(-(int)startDatetime.DayOfWeek));
                        for (int i = 0; i < weekDaysArray.Count; i++)
                        {
                            // Stops the first pass when i reaches the remaining count or, when
                            // ending by date, once the latest added start is past the end-by date.
                            if ((rdoEndAfterOcurrences.IsChecked.Value && scheduleRestCountToCreate <= i) || (rdoEndAfterOcurrences.IsChecked.Value == false && objEventScheduleList.Count > 0 && objEventScheduleList[objEventScheduleList.Count - 1].StartTime.Date > EndByDate.Value.Date))
                            {
                                break;
                            }
                            // A weekday that falls before the start in the base week moves one
                            // repeat interval later. Example: a start on Wednesday at 10:00 with
                            // Monday, Wednesday and Friday selected, repeating every week: Monday
                            // moves to the next week, Wednesday and Friday stay, and sorting gives
                            // Wednesday, Friday, Monday.
                            DateTime day = ScheduleStartDatetime.AddDays(weekDaysArray[i]) < startDatetime ? ScheduleStartDatetime.AddDays(weekDaysArray[i]).AddDays(7 * objEvent.RepeateAfter) : ScheduleStartDatetime.AddDays(weekDaysArray[i]);
                            DateTime day2 = day;
                            // On edit, a date that has already passed moves one further interval.
                            if (isEdit == true && day2 < DateTime.Now)
                                day2 = day2.AddDays(7 * objEvent.RepeateAfter);
                            // Dates beyond the end-by date are left out of the first pass.
                            if (rdoEndAfterOcurrences.IsChecked.Value == false && (day2 > EndByDate))
                                continue;

                            objEventScheduleList.Add(new clsEventSchedule { EventID = objEvent.ID, StartTime = day2, EndTime = (day2.Date + endDatetime.TimeOfDay) });// end time

                            // Sorting after each add keeps the list in start order, and the copy
                            // loops below rely on that when they take the last entries as the
                            // block to repeat.
                            objEventScheduleList = objEventScheduleList.OrderBy(x => x.StartTime).ToList();


                        }
                        // Count-limited: copies the last block forward by 7*RepeateAfter days
                        // until the list holds scheduleRestCountToCreate entries.
                        if (rdoEndAfterOcurrences.IsChecked.Value == true)
                        {
                            for (int i = objEventScheduleList.Count; i <= scheduleRestCountToCreate; i = i + weekDaysArray.Count)
                            {
                                // The index Count - (x + j) walks the last block from oldest to
                                // newest: each add raises Count and j by one while x falls by one,
                                // so the index moves up by one. Example with 3 weekdays and 3
                                // entries: indexes 0, 1, 2. Continuing the Wednesday example with
                                // 5 occurrences gives Wednesday, Friday, Monday, then the next
                                // Wednesday and Friday.
                                for (int j = 0, x = weekDaysArray.Count; x > 0; x--)
                                {
                                    if (objEventScheduleList.Count < scheduleRestCountToCreate)
                                    {
                                        objEventScheduleList.Add(new clsEventSchedule { EventID = objEvent.ID, StartTime = objEventScheduleList[objEventScheduleList.Count - (x + j)].StartTime.AddDays(7 * objEvent.RepeateAfter), EndTime = objEventScheduleList[objEventScheduleList.Count - (x + j)].EndTime.AddDays(7 * objEvent.RepeateAfter) });
                                        j++;
                                    }
                                    else
                                        break;
                                }
                            }
                        }
                        else
                        {
                            // End by date: copies the block forward until a copy would pass the
                            // end-by date; that sets dt past the end-by date and ends the while
                            // loop.
                            DateTime dt = isEdit ? DateTime.Now.Date : startDatetime;
                            while (dt <= EndByDate)
                            {
                                // Leaves when the first pass produced fewer entries than there are
                                // selected weekdays, since no full block exists to copy.
                                if (weekDaysArray.Count > objEventScheduleList.Count)
                                    break;
                                for (int j = 0, x = weekDaysArray.Count; x > 0; x--)
                                {
                                    if (objEventScheduleList[objEventScheduleList.Count - (x + j)].StartTime.AddDays(7 * objEvent.RepeateAfter) > EndByDate)
                                    {
                                        dt = objEventScheduleList[objEventScheduleList.Count - (x + j)].StartTime.AddDays(7 * objEvent.RepeateAfter);
                                        break;
                                    }

                                    objEventScheduleList.Add(new clsEventSchedule { EventID = objEvent.ID, StartTime = objEventScheduleList[objEventScheduleList.Count - (x + j)].StartTime.AddDays(7 * objEvent.RepeateAfter), EndTime = objEventScheduleList[objEventScheduleList.Count - (x + j)].EndTime.AddDays(7 * objEvent.RepeateAfter) });
                                    j++;
                                    // dt follows the latest added start, so the outer loop keeps
                                    // going while that start is on or before the end-by date.
                                    dt = objEventScheduleList[objEventScheduleList.Count - 1].StartTime;


                                }
                            }
                        }
                        //Insert
                        EventAttendanceDB.tblEventSchedule.insert(objEventScheduleList);
                    }
                    //MonthUpdaateValues
                    else if (objEvent.RecurrencePatternID == (int)enumRecurrencePattern.Monthly)//Every
                    {
                        // Monthly: week and weekDay from the start date feed the nth-weekday mode.
                        // In on-date mode each occurrence is just the start plus i*RepeateAfter
                        // months, and AddMonths clamps it to the month's last day, so a start on
                        // the 31st lands on the 30th, 28th or 29th in shorter months.
                        int week = WeekOfMonthIndex(startDatetime);
                        int weekDay = (int)startDatetime.DayOfWeek;
                        for (int i = 0; ; i++)
                        {
                            DateTime day = startDatetime.AddMonths(i * objEvent.RepeateAfter);
                            int month = day.Month;
                            int year = day.Year;

                            // Handles the "nth weekday" case. It starts from the 1st of the month,
                            // moves forward to the first day matching the start's weekday, then
                            // adds week weeks. Example: start on the 15th, a Monday, gives week 2
                            // (the third Monday). In a month whose 1st is a Wednesday, the first
                            // Monday is the 6th, then 6 + 14 = 20th.
                            if (objEvent.IsOnDateOfEachMonth == false)//jump formula for second monday in september
                            {
                                day = new DateTime(day.Year, day.Month, 1);
                                month = day.Month;
                                year = day.Year;
                                if (weekDay > (int)day.DayOfWeek)
                                {
                                    day = day.AddDays(weekDay - (int)day.DayOfWeek);
                                }
                                else if (weekDay < (int)day.DayOfWeek)
                                {
                                    day = day.AddDays(7 - (int)day.DayOfWeek + weekDay);
                                }

                                if (week > 0)
                                {
                                    day = day.AddDays(7 * week);
                                }
                            }
                            // A jump that spills into the next month or year means that month has
                            // no nth weekday, so the month is skipped. Example: week 4 (a start on
                            // the 29th–31st) skips every month that has only four of that weekday.
                            // The year test catches December spilling into January, where the
                            // month number drops.
                            if (day.Year > year)
                                continue;
                            if (day.Month > month)
                                continue;
                            // Same stop rule as the daily branch: the remaining count is reached,
                            // or the date is past the end-by date.
                            if ((rdoEndAfterOcurrences.IsChecked.Value && objEventScheduleList.Count >= scheduleRestCountToCreate) || rdoEndAfterOcurrences.IsChecked.Value == false && day > EndByDate)
                            {
                                break;
                            }
                            if (isEdit == true && day < DateTime.Now)
                                continue;
                            // The occurrence keeps the start and end times of day of the original
                            // event.
                            objEventScheduleList.Add(new clsEventSchedule { EventID = objEvent.ID, StartTime = (new DateTime(day.Year, day.Month, day.Day) + startDatetime.TimeOfDay), EndTime = (new DateTime(day.Year, day.Month, day.Day) + endDatetime.TimeOfDay) });
                        }
                        //Insert
                        EventAttendanceDB.tblEventSchedule.insert(objEventScheduleList);
                    }
                    //YearUpdateValues
                    else
                    {
                        // Yearly: occurrence i is the start plus i*RepeateAfter years.
                        for (int i = 0; ; i++)
                        {
                            DateTime day = startDatetime.AddYears(i * objEvent.RepeateAfter);
                            // Years where the start's day does not exist in that month are
                            // skipped. Example: a 29 February start yields only leap years.
                            if (!IsDateValid(day.Year, day.Month, startDatetime.Day))
                                continue;
                            if ((rdoEndAfterOcurrences.IsChecked.Value && objEventScheduleList.Count >= scheduleRestCountToCreate) || rdoEndAfterOcurrences.IsChecked.Value == false && day > EndByDate)
                            {
                                break;
                            }
                            if (isEdit == true && day < DateTime.Now)
                                continue;
                            // Built from the start's day number, which IsDateValid has checked
                            // fits the month, and from the time of day of the shifted date.
                            objEventScheduleList.Add(new clsEventSchedule { EventID = objEvent.ID, StartTime = (new DateTime(day.Year, day.Month, startDatetime.Day) + day.TimeOfDay), EndTime = (new DateTime(day.Year, day.Month, startDatetime.Day) + endDatetime.TimeOfDay) });
                        }
                        //Insert
                        EventAttendanceDB.tblEventSchedule.insert(objEventScheduleList);
                    }
                }
                else
                {
                    //Daily Oneday Event
                    for (DateTime i = startDatetime; i <= endDatetime; i = i.AddDays(1))
                    {
                        // Non-recurring: one schedule per calendar day from start to end, each
                        // running from that day's start time to the end's time of day. Example: 1
                        // March 09:00 to 3 March 17:00 gives three schedules, 09:00–17:00 on each
                        // day. On edit, days at or before now are skipped.
                        if (isEdit == true && i <= DateTime.Now)
                            continue;
                        objEventScheduleList.Add(new clsEventSchedule { EventID = objEvent.ID, StartTime = i, EndTime = (i.Date + endDatetime.TimeOfDay) });
                    }
                    //Insert
                    EventAttendanceDB.tblEventSchedule.insert(objEventScheduleList);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }


        /// <summary>
        /// True when the day number exists in that month, with DateTime.DaysInMonth handling leap
        /// years. Example: day 29 of February in a non-leap year gives false.
        /// </summary>
        public bool IsDateValid(int year, int month, int day)
        {
            return day <= DateTime.DaysInMonth(year, month);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel tells the calendar list that nothing changed and closes the page.
            EventCalenderViewList.IsDataModified = false;
            (this.Tag as ModalWithPage).PageReturn(false);
        }

        /// <summary>
        /// Refuses to delete an event that has any attendance. Otherwise it removes the event's tag
        /// rows, then its schedules, then the event itself, and flags the calendar for reload.
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            var obj = _event;
            if (obj != null)
            {
                if (EventAttendanceDB.tblEventAttendance.isAnyAttendanceExistsForEvent(obj.ID) == true)
                {
                    ModalWithPage.ShowModalWithPage(new CustomMessageBox((int)enumMessageType.ErrorMsg, "Can't delete because there exists some attendance for this event."));
                }
                else
                {
                    EventAttendanceDB.tblEventTag.delete(obj.ID);
                    EventAttendanceDB.tblEventSchedule.delete(obj.ID);
                    EventAttendanceDB.tblEvent.delete(obj.ID);
                    EventCalenderViewList.IsDataModified = true;
                    ModalWithPage.ShowModalWithPage(new CustomMessageBox((int)enumMessageType.SuccessMsg, "Event deleted successfully."));
                    (this.Tag as ModalWithPage).PageReturn(true);
                }
            }
        }

        /// <summary>
        /// Checks the weekday boxes named in a comma list such as 1,3,5, the format btnSave_Click
        /// writes, with 0 for Sunday up to 6 for Saturday. Unknown tokens are ignored, and boxes
        /// that are not named are left as they are, not cleared.
        /// </summary>
        public void BindSelectedWeekDays(string strWeekDays)
        {
            if (!string.IsNullOrEmpty(strWeekDays))
            {
                string[] strArray = strWeekDays.Split(',');
                foreach (string str in strArray)
                {
                    switch (str)
                    {
                        case "0":
                            chkSunday.IsChecked = true;
                            break;
                        case "1":
                            chkMonday.IsChecked = true;
                            break;
                        case "2":
                            chkTuesday.IsChecked = true;
                            break;
                        case "3":
                            chkWednesday.IsChecked = true;
                            break;
                        case "4":
                            chkThursday.IsChecked = true;
                            break;
                        case "5":
                            chkFriday.IsChecked = true;
                            break;
                        case "6":
                            chkSaturday.IsChecked = true;
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        private void rdoEndAfterOcurrences_Checked(object sender, RoutedEventArgs e)
        {
            // The null check covers the handler running before txtEndAfterOcurrences exists; this
            // handler only enables or disables the count box, while rdoEndByDate_Checked sets both
            // controls.
            if (txtEndAfterOcurrences != null)
                txtEndAfterOcurrences.IsEnabled = rdoEndAfterOcurrences.IsChecked.Value;
        }

        private void rdoEndByDate_Checked(object sender, RoutedEventArgs e)
        {
            dtpEndByDate.IsEnabled = rdoEndByDate.IsChecked.Value;
            txtEndAfterOcurrences.IsEnabled = !(rdoEndByDate.IsChecked.Value);
        }

        /// <summary>
        /// Shows the weekday panel only for the weekly pattern and the month-type panel only for
        /// monthly, refreshes both monthly option labels from the start date, and sets the unit
        /// shown after the repeat box. Example: a start on the 15th that is a Monday gives the
        /// labels On 15 of each month and On every Third Monday.
        /// </summary>
        private void cmb_RecurrencePattern_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int id = ((clsRecurrencePattern)cmb_RecurrencePattern.SelectedItem).ID;
            stkPanelWeekDays.Visibility = (id == (int)enumRecurrencePattern.Weekly) ? Visibility.Visible : Visibility.Collapsed;
            stkPanelWeekDays.IsEnabled = id == (int)enumRecurrencePattern.Weekly;
            stkPanelMonthRecuuringType.Visibility = (id == (int)enumRecurrencePattern.Monthly) ? Visibility.Visible : Visibility.Collapsed;
            DateTime date = Convert.ToDateTime(dtpStartDate.Text);
            int week = WeekOfMonthIndex(date);
            rdoOnDateOfEachMonth.Content = "On " + Convert.ToDateTime(dtpStartDate.Text).Day.ToString() + " of each month";
            rdoOEveryCurrentDay.Content = "On every " + weekString[week] + " " + Convert.ToDateTime(dtpStartDate.Text).DayOfWeek.ToString();
            if (id == (int)enumRecurrencePattern.Daily)//Day
                txtRepeateAfterText.Text = "Day(s)";
            else if (id == (int)enumRecurrencePattern.Weekly)//Week
                txtRepeateAfterText.Text = "Weeks(s)";
            else if (id == (int)enumRecurrencePattern.Monthly)//Month
                txtRepeateAfterText.Text = "Month(s)";
            else //Year
                txtRepeateAfterText.Text = "Year(s)";
        }
        /// <summary>
        /// The 0-based week of the month in which the day falls. Days 1–7 give 0, 8–14 give 1,
        /// 15–21 give 2, 29–31 give 4. The result indexes weekString and drives the monthly
        /// weekday jump.
        /// </summary>
        public static int WeekOfMonthIndex(DateTime dt)
        {
            return (dt.Day - 1) / 7;
        }

        /// <summary>
        /// Keeps the monthly option labels in step with the start date; any exception while reading
        /// the date text is swallowed, and the labels keep their last text.
        /// </summary>
        private void dtpStartDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                DateTime date = Convert.ToDateTime(dtpStartDate.Text);
                int week = WeekOfMonthIndex(date);
                rdoOEveryCurrentDay.Content = "On every " + weekString[week] + " " + Convert.ToDateTime(dtpStartDate.Text).DayOfWeek.ToString();
                rdoOnDateOfEachMonth.Content = "On " + Convert.ToDateTime(dtpStartDate.Text).Day.ToString() + " of each month";
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Collects the checked weekdays in ascending order, 0 for Sunday to 6 for Saturday,
        /// matching DayOfWeek numbering; an empty list means none are checked, which btnSave_Click
        /// rejects for the weekly pattern.
        /// </summary>
        public List<int> getSelectedWeekDaysList()
        {
            List<int> weekDaysArray = new List<int>();
            if (chkSunday.IsChecked.Value == true) weekDaysArray.Add(0);
            if (chkMonday.IsChecked.Value == true) weekDaysArray.Add(1);
            if (chkTuesday.IsChecked.Value == true) weekDaysArray.Add(2);
            if (chkWednesday.IsChecked.Value == true) weekDaysArray.Add(3);
            if (chkThursday.IsChecked.Value == true) weekDaysArray.Add(4);
            if (chkFriday.IsChecked.Value == true) weekDaysArray.Add(5);
            if (chkSaturday.IsChecked.Value == true) weekDaysArray.Add(6);
            return weekDaysArray;
        }

        private void chkRecurringEvent_Checked(object sender, RoutedEventArgs e)
        {
            // A recurring event's end comes from the end-by date or the occurrence count, so the
            // end date picker is disabled while the event is recurring; the checked and unchecked
            // handlers apply the same rule.
            dtpEndDate.IsEnabled = (chkRecurringEvent.IsChecked == true ? false : true); 
        }

        private void chkRecurringEvent_Unchecked(object sender, RoutedEventArgs e)
        {
            dtpEndDate.IsEnabled = (chkRecurringEvent.IsChecked == true ? false : true);
        }
    }
}
