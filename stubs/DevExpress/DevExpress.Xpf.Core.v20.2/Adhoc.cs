// Stand-in for DevExpress WPF v20.2 (not served here): Core, Bars, Ribbon, Docking, Grid and Editors types the ad-hoc analyses (011) use; they do nothing.
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Editors;

namespace DevExpress.Xpf.Core
{
    public class Theme
    {
        /// <summary>
        /// The name argument is ignored in this stub, and RegisterTheme below registers nothing,
        /// unlike DevExpress, where the theme takes that name and can be found by it once
        /// registered.
        /// </summary>
        public Theme(string name) { }
        public string AssemblyName { get; set; }
        public static void RegisterTheme(Theme theme) { }
    }
    public static class ThemeManager { public static Theme GetTheme(DependencyObject d) => null; }
    public class LoadingDecorator : ContentControl { public bool IsSplashScreenShown { get; set; } }
    public interface IColumnChooser { }
    public class ColumnChooserBase : Control { public object Caption { get; set; } }
    public class FloatingWindowContainer { public Window Window { get; set; } }

    public class DefaultColumnChooserState
    {
        public Size Size { get; set; }
        public Point Location { get; set; }
    }

    public enum DialogButtons { Ok, OkCancel }

    public class DXDialog : DXWindow
    {
        /// <summary>
        /// The buttons argument is ignored in this stub, unlike DevExpress, where DXDialog shows
        /// the chosen OK or OK/Cancel buttons.
        /// </summary>
        public DXDialog(string title, DialogButtons buttons) { Title = title; }
        public void SetSize(Size size) { Width = size.Width; Height = size.Height; }
    }

    public delegate void DialogClosedDelegate(bool? dialogResult);

    public class FloatingContainerParameters
    {
        public DialogClosedDelegate ClosedDelegate { get; set; }
        public string Title { get; set; }
        public bool ContainerFocusable { get; set; }
    }

    public static class FloatingContainer
    {
        /// <summary>
        /// Nothing is shown and the ClosedDelegate is never called in this stub, unlike DevExpress,
        /// which shows the content in a floating dialog and reports its result on close.
        /// </summary>
        public static void ShowDialogContent(FrameworkElement content, object owner, Size size, FloatingContainerParameters parameters) { }
    }
}

namespace DevExpress.Xpf.Core.Commands { internal static class NamespaceAnchor { } }
namespace DevExpress.Xpf.Printing.Native { internal static class NamespaceAnchor { } }
namespace DevExpress.Xpf.Docking.VisualElements { internal static class NamespaceAnchor { } }

namespace DevExpress.Xpf.Bars
{
    public class BarItemLinkSeparator : FrameworkContentElement { }
}

namespace DevExpress.Xpf.Ribbon
{
    public class RibbonCaptionButtonClickEventArgs : RoutedEventArgs { }
}

namespace DevExpress.Xpf.Docking
{
    public class TabbedGroup : LayoutGroup { }
}

namespace DevExpress.Xpf.Docking.Base
{
    public class ItemEventArgs : RoutedEventArgs { }
    public class DockItemClosedEventArgs : ItemEventArgs { }
}

namespace DevExpress.Xpf.Grid
{
    public enum GridMenuType { Column, RowCell, TotalSummary, GroupSummary }
    public enum GroupSummaryDisplayMode { Default, AlignByColumns }
    public class EditGridCellData { public object Value { get; set; } }

    public class UnboundExpressionEditorEventArgs : EventArgs
    {
        public bool Handled { get; set; }
        public DevExpress.Xpf.Editors.ExpressionEditor.ExpressionEditorMode ExpressionEditorMode { get; set; }
        public DevExpress.Xpf.Editors.ExpressionEditor.ExpressionEditorControl ExpressionEditorControl { get; set; }
    }
}

namespace DevExpress.Xpf.Editors.ExpressionEditor
{
    public enum ExpressionEditorMode { Standard, AutoComplete }
}

namespace DevExpress.Xpf.Editors
{
    public class EditValueChangedEventArgs : RoutedEventArgs
    {
        public object NewValue { get; set; }
    }
    public delegate void EditValueChangedEventHandler(object sender, EditValueChangedEventArgs e);
    public class EditValueChangingEventArgs : EditValueChangedEventArgs { }

    public class ButtonInfo : FrameworkContentElement
    {
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(ButtonInfo));
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object Content { get; set; }
    }

    public class ButtonEdit : TextEdit
    {
        public bool AllowDefaultButton { get; set; } = true;
        public Collection<ButtonInfo> Buttons { get; } = new Collection<ButtonInfo>();
    }
}

namespace DevExpress.Xpf.Editors.Settings
{
    public class CheckEditSettings : BaseEditSettings { public bool IsThreeState { get; set; } }

    public class TextEditSettings : BaseEditSettings
    {
        public string Mask { get; set; }
        public MaskType MaskType { get; set; }
        public bool MaskUseAsDisplayFormat { get; set; }
    }
}
