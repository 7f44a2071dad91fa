using System.Windows;
using System.Windows.Input;
using RenriNor.Model;

namespace EventAttendance.Controls
{
    /// <summary>
    /// Set on the element that shows a schedule in MonthViewCalendar's day template (Themes/Generic.xaml):
    /// releasing the left mouse button on it calls the schedule's ClickHandler with the mouse event,
    /// the element being the event's OriginalSource and the schedule its DataContext.
    /// </summary>
    public static class ScheduleClick
    {
        public static readonly DependencyProperty EnabledProperty = DependencyProperty.RegisterAttached("Enabled", typeof(bool), typeof(ScheduleClick), new PropertyMetadata(false, OnEnabledChanged));

        public static bool GetEnabled(DependencyObject obj)
        {
            return (bool)obj.GetValue(EnabledProperty);
        }

        public static void SetEnabled(DependencyObject obj, bool value)
        {
            obj.SetValue(EnabledProperty, value);
        }

        private static void OnEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UIElement element = d as UIElement;
            if (element == null)
                return;
            if ((bool)e.NewValue)
                element.MouseLeftButtonUp += Schedule_MouseLeftButtonUp;
            else
                element.MouseLeftButtonUp -= Schedule_MouseLeftButtonUp;
        }

        // Button up rather than down: the calendar takes the mouse on button down (and selects the
        // day); the edit dialog opened here would otherwise leave that capture behind.
        private static void Schedule_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            clsEventSchedule schedule = ((FrameworkElement)sender).DataContext as clsEventSchedule;
            if (schedule != null && schedule.ClickHandler != null)
                schedule.ClickHandler(sender, e);
        }
    }
}
