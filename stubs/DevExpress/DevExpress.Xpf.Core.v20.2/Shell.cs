// Stand-in for DevExpress WPF v20.2 (not served here): the tab control, editors, hamburger menu and tree helpers that the
// desktop's main window, splash and sign-in windows use; they do nothing beyond the WPF controls they are built on.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Core
{
    public class DXTabControl : TabControl { }
    public class DXTabItem : TabItem { }
    public static class ApplicationThemeHelper { public static string ApplicationThemeName { get; set; } }
}

namespace DevExpress.Xpf.Core.Native
{
    public static class TreeHelperExtensions
    {
        public static IEnumerable<DependencyObject> VisualChildren(this DependencyObject root) => Enumerable.Empty<DependencyObject>();
    }
}

namespace DevExpress.Xpf.Editors
{
    public class ButtonClose : Button { }
    public class PasswordBoxEdit : TextEdit { }
    public class ProgressBarEdit : System.Windows.Controls.ProgressBar { }
}

namespace DevExpress.Xpf.WindowsUI
{
    public enum HamburgerMenuViewState { Minimal, Mini, Expanded, ExpandedPopup }
    public enum HamburgerMenuItemPlacement { Main, Bottom }

    public class HamburgerMenuViewStateChangedEventArgs : EventArgs { }

    public class HamburgerMenu : ItemsControl
    {
        public HamburgerMenuViewState ViewState { get; set; }
        public bool IsCompact => ViewState == HamburgerMenuViewState.Mini || ViewState == HamburgerMenuViewState.Minimal;
        public double CompactWidth { get; set; } = 48;
        public event EventHandler<HamburgerMenuViewStateChangedEventArgs> ViewStateChanged;
    }
}

namespace DevExpress.Xpf.WindowsUI.Internal
{
    public class HamburgerMenuBottomBarSeparator : Control { }
}
