/*
 * WPF binding converters: one turns a bound value into a member of the enum type passed as the
 * converter parameter and turns it back into its number, and the other narrows a bound schedule
 * collection to the events that start on a bound date.
 */
using RenriNor.Model;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows.Data;

namespace EventAttendance.Converters
{
    public class EnumConverter : IValueConverter
    {
        /// <summary>
        /// Parses the value's text as a name or number of the enum type in parameter; without a
        /// Type parameter it returns null, and a null value throws on ToString.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Enum myEnum = null;
            if (parameter is Type)
            {
                myEnum = (Enum)Enum.Parse((Type)parameter, value.ToString());
            }
            return myEnum;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int myEnum = 0;
            if (parameter is Type)
            {
                // The parsed member is unboxed to int, so the enum's underlying type must be int;
                // without a Type parameter the result is 0.
                myEnum = (int)Enum.Parse((Type)parameter, value.ToString());
            }
            return myEnum;
        }
    }

    [ValueConversion(typeof(ObservableCollection<clsEventSchedule>), typeof(ObservableCollection<clsEventSchedule>))]
    public class EventsConverter : IMultiValueConverter
    {

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // values[0] must be the schedule collection and values[1] the date; because the test
            // is against StartTime.Date, only a date with no time of day can match.
            DateTime startDate = (DateTime)values[1];// Date as Selected by the user

            ObservableCollection<clsEventSchedule> returnValue = new ObservableCollection<clsEventSchedule>();

            foreach (clsEventSchedule curEvent in (ObservableCollection<clsEventSchedule>)values[0])
            {
                // select only events that belong to the same day
                if (curEvent.StartTime.Date == startDate)
                {
                    returnValue.Add(curEvent);
                }
            }
            return returnValue;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
