/*
 * Turns a bound ICommand into whether it can run now, passing the binding's converter parameter to
 * CanExecute. As a MarkupExtension returning itself, it can be used inline in XAML.
 */
using Weldemex.BI.Framework;
using System;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;

namespace Weldemex.BI.Helper
{
    public class CanExecuteToBoolConverter : MarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {

                if (value is ICommand command)
                {
                    if (command.CanExecute(parameter))
                        return true;
                    else
                        return false;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
            // Values that are not commands, null included, and a command whose CanExecute threw
            // (after the error is logged) are all returned unchanged.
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
