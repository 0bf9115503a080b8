/*
 * Maps a ReportType value to a BitmapImage loaded from a pack URI in the Icons folder of the
 * Weldemex.BI.UserControls assembly, for use as an image source in bindings. A value of another
 * type, or a member not listed in the switch, gets the bare BitmapImage with no source.
 */
using Weldemex.BI.Data.Model;
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace Weldemex.BI.Data.Helper
{
    public class ReportTypeToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
           
            // Created before the type check so the fallback return at the end has an instance to
            // hand back; on that path BeginInit and EndInit are never called, so it carries no
            // image.
            BitmapImage img = new BitmapImage();
          
            // The exact type comparison means a boxed ReportType matches, while other enums or
            // plain integers fall through to the empty image.
            if (value.GetType() == typeof(ReportType))
            {

                ReportType rt = (ReportType)value;
                switch (rt)
                {
                    case ReportType.Chart:                       
                        // UriSource may only be set between BeginInit and EndInit; EndInit
                        // finishes initialization and starts loading from the pack URI.
                        img.BeginInit();
                        img.UriSource = new Uri("pack://application:,,,/Weldemex.BI.UserControls;component/Icons/chart_bar.png", UriKind.Absolute);
                        img.EndInit();
                        return img;

                    // Mesh and Report resolve to the same Analizy_32.png resource, so both show
                    // one icon.
                    case ReportType.Mesh:
                        img.BeginInit();
                        img.UriSource = new Uri("pack://application:,,,/Weldemex.BI.UserControls;component/Icons/Analizy_32.png", UriKind.Absolute);
                        img.EndInit();
                        return img;

                    case ReportType.Report:
                        img.BeginInit();
                        img.UriSource = new Uri("pack://application:,,,/Weldemex.BI.UserControls;component/Icons/Analizy_32.png", UriKind.Absolute);
                        img.EndInit();
                        return img;

                    case ReportType.Plan:
                        img.BeginInit();
                        img.UriSource = new Uri("pack://application:,,,/Weldemex.BI.UserControls;component/Icons/Planowanie_32.png", UriKind.Absolute);
                        img.EndInit();
                        return img;                    
                }                                            
            }
            return img;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (targetType != typeof(bool))
                return null;
            return !(bool)value;
        }
    }
}
