/*
 * A XAML value converter that can also be used directly as a markup extension; it maps true to a
 * silver brush and false to a black one.
 */
using DevExpress.DataAccess.Native.Web;
using DevExpress.Mvvm;
using Weldemex.BI.Data;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

namespace Weldemex.BI.Data
{
    public class IntoToColorConverter : MarkupExtension,IValueConverter
    {
        public object Convert(
        object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed bool; the cast throws for null or for any other type.
            if ((bool)value)
                return System.Windows.Media.Brushes.Silver;
            else
                return System.Windows.Media.Brushes.Black;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returning the instance itself lets XAML use the converter inline without declaring it as
        /// a resource.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
