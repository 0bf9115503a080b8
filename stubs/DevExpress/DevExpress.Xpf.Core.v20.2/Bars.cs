// Stand-in for DevExpress WPF Bars and Ribbon v20.2 (not served here): types and members the project uses; they do nothing.
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

namespace DevExpress.Xpf.Bars
{
    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    public class BarItem : FrameworkContentElement
    {
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(object), typeof(BarItem));
        public object Content { get => GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public bool IsVisible { get; set; } = true;
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(BarItem));
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get; set; }
        /// <summary>
        /// ItemClick is never raised in this stub, nor are CheckedChanged, Opened and Opening
        /// below, unlike DevExpress, where clicking, checking or opening raises them.
        /// </summary>
        public event ItemClickEventHandler ItemClick;
    }

    public class BarButtonItem : BarItem { }
    public class BarCheckItem : BarItem { public bool? IsChecked { get; set; } public event ItemClickEventHandler CheckedChanged; }
    public class BarSplitButtonItem : BarItem { public object PopupControl { get; set; } public bool ActAsDropDown { get; set; } }

    [ContentProperty("Items")]
    public class PopupMenu : FrameworkContentElement
    {
        public Collection<object> Items { get; } = new Collection<object>();
        public event EventHandler Opened;
        public event System.ComponentModel.CancelEventHandler Opening;
    }

    public class BarManager : ContentControl
    {
        public Collection<BarItem> Items { get; } = new Collection<BarItem>();
        public static readonly DependencyProperty DXContextMenuProperty = DependencyProperty.RegisterAttached("DXContextMenu", typeof(PopupMenu), typeof(BarManager));
        public static PopupMenu GetDXContextMenu(DependencyObject d) => (PopupMenu)d.GetValue(DXContextMenuProperty);
        public static void SetDXContextMenu(DependencyObject d, PopupMenu value) => d.SetValue(DXContextMenuProperty, value);
    }
}

namespace DevExpress.Xpf.Ribbon
{
    public enum RibbonStyle { Office2007, Office2010 }

    [ContentProperty("Categories")]
    public class RibbonControl : Control
    {
        public RibbonStyle RibbonStyle { get; set; }
        public Collection<RibbonPageCategoryBase> Categories { get; } = new Collection<RibbonPageCategoryBase>();
        public Collection<RibbonPageCategoryBase> ActualCategories => Categories;
        public bool ShowApplicationButton { get; set; }
        public bool ToolbarShowCustomizationButton { get; set; }
        public bool AllowCustomization { get; set; }
        public RibbonHeaderVisibility RibbonHeaderVisibility { get; set; }
        public RibbonQuickAccessToolbarShowMode ToolbarShowMode { get; set; }
        public RibbonTitleBarVisibility RibbonTitleBarVisibility { get; set; }
    }

    [ContentProperty("Pages")]
    public class RibbonPageCategoryBase : FrameworkContentElement
    {
        public Collection<RibbonPage> Pages { get; } = new Collection<RibbonPage>();
        public Collection<RibbonPage> ActualPages => Pages;
    }

    public class RibbonDefaultPageCategory : RibbonPageCategoryBase { }

    [ContentProperty("Groups")]
    public class RibbonPage : FrameworkContentElement
    {
        public object Caption { get; set; }
        public Collection<RibbonPageGroup> Groups { get; } = new Collection<RibbonPageGroup>();
    }

    [ContentProperty("Items")]
    public class RibbonPageGroup : FrameworkContentElement
    {
        public string Caption { get; set; }
        public bool IsVisible { get; set; } = true;
        public Collection<object> Items { get; } = new Collection<object>();
        public event EventHandler<RibbonCaptionButtonClickEventArgs> CaptionButtonClick;
    }
}
