/*
 * Three value converters for menu visuals. One looks up a string key in an icon resource
 * dictionary loaded from the assembly. The other two derive a menu item's width and left indent
 * from bound numbers. None of them converts back.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Weldemex.BI.Helper
{

    public class IconConverter : IValueConverter
    {
        public IconConverter()
        {
            // Setting Source loads the dictionary, so each instance reads the icon file at
            // construction, and a missing or malformed resource file fails here rather than on the
            // first lookup.
            ResourceDictionary = new System.Windows.ResourceDictionary();
            ResourceDictionary.Source = new Uri("/Weldemex.BI;component/Resources/FeatherIconsDictionary.xaml", UriKind.RelativeOrAbsolute);
        }
        public ResourceDictionary ResourceDictionary { get; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string key = (value as string);
            // A string key absent from the dictionary yields the indexer's result for a missing
            // key, while null, empty or non-string values pass through as they are.
            if (key != null && key != string.Empty)
                return ResourceDictionary[key];
            else
                return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    internal class ItemMenuWidthConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The unboxing cast needs a boxed double. Widths above 27 shrink by 27, so 200 becomes
            // 173, and smaller widths are returned unchanged.
            double v = (double)value;
            if (v > 27)
                return v - 27;
            else
                return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    internal class ItemMenuWMarginConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed int. Level 1 gets no indent and each further level adds 7,
            // so level 3 gives a left margin of 14; zero and negative levels get none.
            double val = (int)value;
            if (val >= 1)
                return new Thickness((val - 1) * 7, 0, 0, 0);
            else
                return new Thickness(0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
