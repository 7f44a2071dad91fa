// Stand-in for MaterialDesignThemes.Wpf.TimePicker (Material Design in XAML Toolkit): an editable
// WPF ComboBox listing the times of day every half hour. Text is the time shown (as typed or
// picked); SelectedTime (bindable both ways) is that time on SelectedTime's own date (today when
// it has none).
using System;
using System.Windows;
using System.Windows.Controls;

namespace MaterialDesignThemes.Wpf
{
    public class TimePicker : ComboBox
    {
        public static readonly DependencyProperty SelectedTimeProperty = DependencyProperty.Register("SelectedTime", typeof(DateTime?), typeof(TimePicker),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((TimePicker)d).ShowTime()));

        static TimePicker()
        {
            TextProperty.OverrideMetadata(typeof(TimePicker), new FrameworkPropertyMetadata((d, e) => ((TimePicker)d).ReadText()));
        }

        public TimePicker()
        {
            IsEditable = true;
            for (int minutes = 0; minutes < 24 * 60; minutes += 30)
                Items.Add(DateTime.Today.AddMinutes(minutes).ToShortTimeString());
        }

        public DateTime? SelectedTime
        {
            get { return (DateTime?)GetValue(SelectedTimeProperty); }
            set { SetValue(SelectedTimeProperty, value); }
        }

        private void ReadText()
        {
            DateTime time;
            if (DateTime.TryParse(Text, out time))
            {
                DateTime value = (SelectedTime ?? DateTime.Today).Date + time.TimeOfDay;
                if (SelectedTime != value)
                    SelectedTime = value;
            }
        }

        // Leaves the text alone while it already reads as SelectedTime's time, so typing is not disturbed.
        private void ShowTime()
        {
            DateTime time;
            if (SelectedTime.HasValue && DateTime.TryParse(Text, out time) && time.TimeOfDay == SelectedTime.Value.TimeOfDay)
                return;
            Text = SelectedTime.HasValue ? SelectedTime.Value.ToShortTimeString() : "";
        }
    }
}
