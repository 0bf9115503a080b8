/*
 * Turns a string into a bool for bindings, giving true only for exactly "Tak" and false for any
 * other value.
 */
using System;
using System.Windows.Data;

namespace Weldemex.BI.UserControls
{
    public class MyConv : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The string == operator compares ordinally and case-sensitively, so "tak" gives
            // false.
            if ((string)value == "Tak")
            {
                return true;
            }
            else
                return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
