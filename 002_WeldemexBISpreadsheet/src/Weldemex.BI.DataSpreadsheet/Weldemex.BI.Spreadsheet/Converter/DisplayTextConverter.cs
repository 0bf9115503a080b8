/*
 * Formats numbers for display in WPF bindings: Convert turns doubles, and strings that parse as
 * double but not as int, into text with space-separated digit groups and two decimals, and
 * ConvertBack parses text back only when the target is double.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using DevExpress.Data;
using DevExpress.Mvvm;
using Weldemex.BI.Data;
using Weldemex.BI.Framework;

namespace Weldemex.BI.Spreadsheet.Converter
{
    public class DisplayTextConverter : MarkupExtension, IValueConverter
    {
        private static DisplayTextConverter _instance;

        public DisplayTextConverter() { }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Every markup use of the extension gets one shared instance, created on first use.
            return _instance ?? (_instance = new DisplayTextConverter());
        }

        public object Convert(
            object value
            , Type targetType
            , object parameter
            , CultureInfo culture)
        {
            if (value is double)
                return ((double)value).ToString("### ### ### ### ### ### ### ### ### ##0.00").Trim();
            else if (value is int)
            {
                return value;
            }
            else if (value is string)
            {
                int intValue = 0;
                double dblValue = 0;

                // Integer strings fall through unchanged, so "42" stays "42" rather than "42.00".
                if (int.TryParse((string)value, out intValue))
                {
                }
                else if (double.TryParse((string)value, out dblValue))
                {
                    return dblValue.ToString("### ### ### ### ### ### ### ### ### ##0.00").Trim(); ;
                }
            }
            return value;
        }

        public object ConvertBack(
            object value,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            double dblValue = 0;
            if (targetType == typeof(double))
                if (double.TryParse(value.ToString(), out dblValue))
                    return dblValue;

            return value;
        }


    }
}
