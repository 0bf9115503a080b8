/*
 * Converts a ReportType value or its name into a Polish display label for WPF bindings. Null
 * becomes an empty string, and any other value falls back to its ToString text.
 */
using Weldemex.BI.Data.Model;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Weldemex.BI.Data.Helper
{
    public class ReportTypeToNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                var ret = value.ToString();
                // Used only in the string branch, to check that the text exactly matches an enum
                // name.
                List<string> values = Enum.GetNames(typeof(ReportType)).ToList();

                // Takes the enum branch only when the value is exactly a ReportType. Boxed numbers
                // or strings go to the name branch.
                if (value.GetType() == typeof(ReportType))
                {
                    var rep = (ReportType)value;
                    switch (rep)
                    {
                        case ReportType.Chart:
                            ret = "Wykres";
                            break;
                        case ReportType.Mesh:
                            ret = "Tabela";
                            break;
                        case ReportType.Report:
                            ret = "Raport";
                            break;
                        // Plan keeps its ToString text, as does any enum member not listed here.
                        case ReportType.Plan:
                            break;
                    }
                }
                else
                {
                    // The match is case-sensitive: "Mesh" becomes "Tabela", but "mesh" is returned
                    // unchanged.
                    if (values.Contains(ret))
                    {
                        switch (ret)
                        {

                            case "Chart":
                                ret = "Wykres";
                                break;
                            case "Mesh":
                                ret = "Tabela";
                                break;
                            case "Report":
                                ret = "Raport";
                                break;
                            case "Plan":
                                break;
                        }
                    }
                }


                return ret;
            }

            return "";
        }

        /// <summary>
        /// Does not turn labels back into ReportType. For a bool target it casts the value to bool,
        /// which throws if the value is not a bool, and returns its negation; for any other target
        /// it returns null.
        /// </summary>
        public object ConvertBack(object value, Type targetType,
           object parameter, CultureInfo culture)
        {
            if (targetType != typeof(bool))
                return null;
            return !(bool)value;
        }
    }
}
