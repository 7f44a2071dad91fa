// Stand-in for Microsoft.Windows.Controls.Calendar and CalendarDateChangedEventArgs (WPF
// Toolkit): WPF's own Calendar, whose display-date change (the shown month moving) is passed on to
// the toolkit's overridable OnDisplayDateChanged(CalendarDateChangedEventArgs).
using System;
using System.Windows;

namespace Microsoft.Windows.Controls
{
    public class Calendar : System.Windows.Controls.Calendar
    {
        protected sealed override void OnDisplayDateChanged(System.Windows.Controls.CalendarDateChangedEventArgs e)
        {
            base.OnDisplayDateChanged(e);
            OnDisplayDateChanged(new CalendarDateChangedEventArgs(e.RemovedDate, e.AddedDate));
        }

        protected virtual void OnDisplayDateChanged(CalendarDateChangedEventArgs e)
        {
        }
    }

    public class CalendarDateChangedEventArgs : RoutedEventArgs
    {
        public CalendarDateChangedEventArgs(DateTime? removedDate, DateTime? addedDate)
        {
            RemovedDate = removedDate;
            AddedDate = addedDate;
        }

        public DateTime? AddedDate { get; private set; }

        public DateTime? RemovedDate { get; private set; }
    }
}
