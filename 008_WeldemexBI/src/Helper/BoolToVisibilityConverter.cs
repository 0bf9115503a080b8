/*
 * Maps a bool to a Visibility with the sense inverted for WPF bindings. Because it is also a
 * MarkupExtension that returns itself, the converter can be written inline in XAML markup instead
 * of being declared as a resource.
 */
using Weldemex.BI.Framework;
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Weldemex.BI.Helper
{
    public class BoolToVisibilityInverseConverter : MarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // True gives Hidden rather than Collapsed, so the element keeps its layout space.
                // Any non-bool input, null included, yields null.
                if (value is bool valueAsBool)
                {
                    if (valueAsBool)
                        return Visibility.Hidden;
                    else
                        return Visibility.Visible;
                }
                return null;
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
