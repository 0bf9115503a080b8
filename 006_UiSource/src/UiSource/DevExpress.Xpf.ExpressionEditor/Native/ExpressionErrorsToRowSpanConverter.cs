/*
 * Turns an error collection into a grid row span: 1 when it holds any error, and 2 when it is null
 * or empty. Other value types fail the cast. Converting back throws, and ProvideValue returns the
 * converter itself for inline XAML use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using System.Windows.Markup;
using DevExpress.DataAccess.Native.ExpressionEditor;
namespace DevExpress.Xpf.ExpressionEditor.Native {
	public class ExpressionErrorsToRowSpanConverter : MarkupExtension, IValueConverter {
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			if(value == null)
				return 2;
			IEnumerable<ExpressionEditorController.ErrorInfo> errors = (IEnumerable<ExpressionEditorController.ErrorInfo>)value;
			return errors.Any() ? 1 : 2;
		}
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			throw new NotSupportedException();
		}
		public override object ProvideValue(IServiceProvider serviceProvider) {
			return this;
		}
	}
}
