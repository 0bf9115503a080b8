// Stand-in for DevExpress WPF Editors v20.2 (not served here): editors built on the WPF controls they resemble, with the members the project uses.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace DevExpress.Xpf.Editors
{
    // BaseEdit is a class in DevExpress; here the editors, built on the WPF controls, share it as an interface.
    public interface BaseEdit { object EditValue { get; set; } object Tag { get; set; } }

    public class TextEdit : TextBox, BaseEdit
    {
        /// <summary>
        /// EditValue is not tied to Text here and masks are ignored, unlike DevExpress TextEdit,
        /// which keeps them in step.
        /// </summary>
        public object EditValue { get => GetValue(EditValueProperty); set => SetValue(EditValueProperty, value); }
        public MaskType MaskType { get; set; }
        public string Mask { get; set; }
        public bool MaskIgnoreBlank { get; set; }
        public string NullText { get; set; }
        public static readonly DependencyProperty EditValueProperty = DependencyProperty.Register("EditValue", typeof(object), typeof(TextEdit));
        public static readonly DependencyProperty IsPrintingModeProperty = DependencyProperty.Register("IsPrintingMode", typeof(bool), typeof(TextEdit));
    }

    public class CheckEdit : CheckBox, BaseEdit
    {
        public object EditValue { get => IsChecked; set => IsChecked = (bool?)value; }
    }

    public class ComboBoxEdit : ComboBox
    {
        public string DisplayMember { get => DisplayMemberPath; set => DisplayMemberPath = value; }
        public bool IsTextEditable { get => IsEditable; set => IsEditable = value; }
        public string ValueMember { get => SelectedValuePath; set => SelectedValuePath = value; }
        /// <summary>
        /// EditValue is not tied to the selection here and EditValueChanged is never raised, unlike
        /// DevExpress, where selecting an item sets it.
        /// </summary>
        public object EditValue { get => GetValue(EditValueProperty); set => SetValue(EditValueProperty, value); }
        public static readonly DependencyProperty EditValueProperty = DependencyProperty.Register("EditValue", typeof(object), typeof(ComboBoxEdit));
        public event EditValueChangedEventHandler EditValueChanged;
    }

    public class ToggleSwitch : ToggleButton { }
    public class SearchControl : Control { }

    public class CustomComboBoxItem
    {
        public object DisplayValue { get; set; }
        public object EditValue { get; set; }
    }

    public interface ICalculatorViewOwner { }

    public class Calculator : Control, ICalculatorViewOwner
    {
        public object View { get; } = new CalculatorStandardView();
    }

    public class CalculatorStandardView
    {
        public enum ButtonType { ButtonC }
        public decimal DisplayValue { get; set; }
        public string DisplayText { get; set; }
        public int LastOperationButtonID { get; set; }
        public void ProcessButtonClick(ButtonType button) { }
    }
}

namespace DevExpress.Xpf.Editors.Settings
{
    public class BaseEditSettings : DependencyObject { }

    public class ButtonEditSettings : BaseEditSettings
    {
        public event RoutedEventHandler DefaultButtonClick;
    }
}
