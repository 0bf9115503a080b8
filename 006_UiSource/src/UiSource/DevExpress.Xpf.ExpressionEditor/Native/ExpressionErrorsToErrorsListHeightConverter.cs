/*
 * Sizes the errors list row of a grid. A null or empty error collection gives Auto height, and any
 * error gives a star height weighted by Stars, for example Stars = 2 gives 2*. A value that is not
 * an IEnumerable of ErrorInfo fails the cast. ProvideValue returns the converter itself so it can
 * be written inline in XAML, and converting back is not supported.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using DevExpress.DataAccess.Native.ExpressionEditor;
namespace DevExpress.Xpf.ExpressionEditor.Native {
	public class ExpressionErrorsToErrorsListHeightConverter : MarkupExtension, IValueConverter {
		public double Stars { get; set; }
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			if (value == null)
				return GridLength.Auto;
			IEnumerable<ExpressionEditorController.ErrorInfo> errors = (IEnumerable<ExpressionEditorController.ErrorInfo>)value;
			return errors.Any() ? new GridLength(Stars, GridUnitType.Star)  : GridLength.Auto;
		}
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			throw new NotSupportedException();
		}
		public override object ProvideValue(IServiceProvider serviceProvider) {
			return this;
		}
	}
}
