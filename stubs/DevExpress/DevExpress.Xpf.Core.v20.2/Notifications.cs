// Stand-in for DevExpress WPF v20.2 (not served here): the MVVM behaviours and converters the notifications module's XAML uses.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using DevExpress.Mvvm.UI.Interactivity;

namespace DevExpress.Mvvm.UI
{
    public class EventToCommand : Behavior
    {
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(EventToCommand));
        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register("CommandParameter", typeof(object), typeof(EventToCommand));
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        /// <summary>
        /// No handler is attached to the event named here, so Command never executes, unlike
        /// DevExpress, which invokes it when that event fires.
        /// </summary>
        public string EventName { get; set; }
    }

    public class BooleanNegationConverter : MarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !(value as bool? ?? false);
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => !(value as bool? ?? false);
        public override object ProvideValue(IServiceProvider serviceProvider) => this;
    }
}

namespace DevExpress.Xpf.Grid
{
    public class CustomColumnDisplayTextEventArgs : EventArgs
    {
        public ColumnBase Column { get; set; }
        public object Value { get; set; }
        public string DisplayText { get; set; }
    }
}
