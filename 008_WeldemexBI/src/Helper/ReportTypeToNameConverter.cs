/*
 * Turns a ReportType value, or a string that exactly matches one of its member names, into display
 * text for WPF bindings. Chart, Mesh and Report are looked up under application resource keys.
 * Plan and any other input come back as their ToString text, and null becomes an empty string.
 */
using Microsoft.Win32;
using Weldemex.BI.Data.Model;
using System;
using System.Linq;
using System.Windows;

namespace Weldemex.BI.Helper
{
    class ReportTypeToNameConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
                               System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                string reportName = value.ToString();
                // Used only to check, case-sensitively, whether a non-enum input spells a
                // ReportType member.
                var reportTypeNames = System.Enum.GetNames(typeof(ReportType)).ToList();
                // An exact type check, so a boxed ReportType goes here and a string goes to the
                // name branch.
                if (value.GetType() == typeof(ReportType))
                {
                    ReportType reportType = (ReportType)value;
                    switch (reportType)
                    {
                        case ReportType.Chart:
                            // FindResource throws if the key is missing from the application
                            // resources, so each mapped key must be defined there.
                            reportName = Application.Current.FindResource("reportTypeChart").ToString();
                            return reportName;
                        case ReportType.Mesh:
                            reportName = Application.Current.FindResource("reportTypeMesh").ToString();
                            return reportName;
                        case ReportType.Report:
                            reportName = Application.Current.FindResource("reportTypeReport").ToString();
                            return reportName;
                        case ReportType.Plan:
                            // Plan has no resource key, so its plain member name is shown.
                            return reportName;
                    }
                }
                else if (reportTypeNames.Contains(reportName))
                {
                    switch (reportName)
                    {
                        case "Chart":
                            reportName = Application.Current.FindResource("reportTypeChart").ToString();
                            return reportName;
                        case "Mesh":
                            reportName = Application.Current.FindResource("reportTypeMesh").ToString();
                            return reportName;
                        case "Report":
                            reportName = Application.Current.FindResource("reportTypeReport").ToString();
                            return reportName;
                        case "Plan":
                            return reportName;
                    }
                }
                // Reached for strings that are not member names, other types, and undefined enum
                // values, which ToString renders as digits.
                return reportName;
            }
            // A null binding source shows as empty text.
            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter,
                                   System.Globalization.CultureInfo culture)
        {
            if (targetType != typeof(bool))
                return null;
            return !(bool)value;
        }
    }
}
