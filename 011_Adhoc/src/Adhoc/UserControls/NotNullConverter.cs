/*
 * Binding converter that turns any value into a boolean, true when the value is non-null and false
 * for null.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Weldemex.BI.Adhoc.UserControls
{
    public class NotNullConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
