/*
 * Turns a size into the column chooser's default state: always 700 by 500, placed at the top. The
 * left edge sits 750 to the left of the given size and is clamped at zero. For example, 1000 gives
 * x 250 and 600 gives x 0; NaN falls back to x 500.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Bars;
using System.Windows;
using DevExpress.XtraPrinting.Preview;
using DevExpress.Xpf.Printing.Native;
using DevExpress.Xpf.Core.Commands;

namespace Weldemex.BI.Adhoc.UserControls {
    public class SizeToStateConverter : IValueConverter {
        public object Convert(object values, Type targetType, object parameter, CultureInfo culture) {
            // Unboxing cast, so the bound value must be a boxed double or the cast throws.
            double size = (double)values;
            if (!double.IsNaN(size)) {
                double left = size - 750;
                if (left < 0) left = 0;
                return new DefaultColumnChooserState { Size = new Size(700, 500), Location = new Point(left, 0) };
            } else return new DefaultColumnChooserState { Size = new Size(700, 500), Location = new Point(500, 0) }; ;
        }
        /// <summary>
        /// The converter only works one way; converting back always throws.
        /// </summary>
        public object ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture) {
            throw new NotImplementedException();
        }
    }
}
