/*
 * Two converters drive the text and layout of the notification editor from a NotificationType
 * value. One turns the type into a display name read as a resource from Main.Current, so the text
 * comes from resources rather than the enum name. The other is a multi-value converter: given a
 * section name as its parameter, it decides from the first bound value whether that section is
 * shown. The sections are the weekday list, the calendar, and the monthly or weekly settings.
 */
using Weldemex.BI.Data.Model;
using System;
using System.Windows;
using System.Windows.Data;

namespace Weldemex.BI.Helper
{
    internal class NotificationTypeToNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The exact type check rejects null and any other type, including a boxed integer of
            // the same numeric value; all of these fall through to the empty string.
            if (value != null && value.GetType() == typeof(NotificationType))
            {
                NotificationType val = (NotificationType)value;
                switch (val)
                {
                    // Each name is read by key from Main.Current and turned into a string with
                    // ToString.
                    case NotificationType.DailyRepeat:
                        return Main.Current.FindResource("notificationDailyRepeat").ToString();
                    case NotificationType.Once:
                        return Main.Current.FindResource("notificationOnce").ToString();
                    case NotificationType.MonthlyRepeat:
                        return Main.Current.FindResource("notificationMonthlyRepeat").ToString();
                    case NotificationType.WeeklyRepeat:
                        return Main.Current.FindResource("notificationWeeklyRepeat").ToString();
                    default:
                        // Enum values outside the four handled cases get an empty name.
                        return "";
                }

            }
            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // ConvertBack ignores the notification type entirely. For a Boolean target it negates
            // the incoming value; for any other target it returns null.
            if (targetType != typeof(Boolean))
                return null;

            return !(bool)value;
        }
    }

    internal class NotificationWeekdayConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only values[0] is read, and any further bound values are ignored. Both values[0] and
            // parameter must be non-null, since every branch calls a method on them. WeekDaysList
            // is shown for daily and weekly repeats.
            if (values[0].GetType() == typeof(NotificationType) && parameter.ToString() == "WeekDaysList")
            {
                NotificationType val = (NotificationType)values[0];
                switch (val)
                {
                    case NotificationType.DailyRepeat:
                        return Visibility.Visible;
                    case NotificationType.WeeklyRepeat:
                        return Visibility.Visible;
                    case NotificationType.MonthlyRepeat:
                        return Visibility.Collapsed;
                    case NotificationType.Once:
                        return Visibility.Collapsed;
                }
            }
            else if (values[0].GetType() == typeof(NotificationType) && parameter.ToString() == "Calendar")
            {
                // The calendar is shown only for one-off notifications.
                NotificationType val = (NotificationType)values[0];
                switch (val)
                {
                    case NotificationType.DailyRepeat:
                        return Visibility.Collapsed;
                    case NotificationType.WeeklyRepeat:
                        return Visibility.Collapsed;
                    case NotificationType.MonthlyRepeat:
                        return Visibility.Collapsed;
                    case NotificationType.Once:
                        return Visibility.Visible;
                }
            }
            else if (values[0].GetType() == typeof(NotificationType) && parameter.ToString() == "Monthly")
            {
                // The monthly section is shown only for monthly repeats.
                NotificationType val = (NotificationType)values[0];
                switch (val)
                {
                    case NotificationType.DailyRepeat:
                        return Visibility.Collapsed;
                    case NotificationType.WeeklyRepeat:
                        return Visibility.Collapsed;
                    case NotificationType.MonthlyRepeat:
                        return Visibility.Visible;
                    case NotificationType.Once:
                        return Visibility.Collapsed;
                }
            }
            else if (values[0].GetType() == typeof(NotificationType) && parameter.ToString() == "Weekly")
            {
                // The weekly section is shown only for weekly repeats, whereas WeekDaysList also
                // covers daily ones.
                NotificationType val = (NotificationType)values[0];
                switch (val)
                {
                    case NotificationType.DailyRepeat:
                        return Visibility.Collapsed;
                    case NotificationType.WeeklyRepeat:
                        return Visibility.Visible;
                    case NotificationType.MonthlyRepeat:
                        return Visibility.Collapsed;
                    case NotificationType.Once:
                        return Visibility.Collapsed;
                }
            }

            // Anything not matched above collapses the element: an unknown parameter, a first
            // value that is not a NotificationType, or an enum value missing from a switch.
            return Visibility.Collapsed;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

}
