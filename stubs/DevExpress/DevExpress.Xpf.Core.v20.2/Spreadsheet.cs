// Stand-in for DevExpress WPF v20.2 (not served here): the Bars, Ribbon, Office UI, Docking, LayoutControl and Editors types
// the spreadsheet module (002) uses; they do nothing.
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Docking;

namespace DevExpress.Xpf.Bars
{
    public class BarItemLink : FrameworkContentElement { public string BarItemName { get; set; } }
    public class BarButtonItemLink : BarItemLink { }
    public class BarCheckItemLink : BarItemLink { }
    public class BarEditItemLink : BarItemLink { }
    public class BarListItemLink : BarItemLink { }
    public class BarSplitButtonItemLink : BarItemLink { }
    public class BarSplitButtonEditItemLink : BarItemLink { }
    public class BarStaticItemLink : BarItemLink { }
    public class BarSubItemLink : BarItemLink { }

    public class BarItemSeparator : BarItem { }
    public class BarEditItem : BarItem { }
    public class BarSplitButtonEditItem : BarEditItem { }
    public class BarListItem : BarItem { }

    public class BarStaticItem : BarItem
    {
        public bool ShowBorder { get; set; }
        public double Width { get; set; }
        public DataTemplate ContentTemplate { get; set; }
    }

    // Items holds items and links, as DevExpress' own.
    [ContentProperty("Items")]
    public class BarSubItem : BarItem { public Collection<object> Items { get; } = new Collection<object>(); }

    [ContentProperty("Items")]
    public class GalleryItemGroup : FrameworkContentElement { public Collection<GalleryItem> Items { get; } = new Collection<GalleryItem>(); }
    public class GalleryItem : BarItem { }

    [ContentProperty("Groups")]
    public class Gallery : FrameworkContentElement { public Collection<GalleryItemGroup> Groups { get; } = new Collection<GalleryItemGroup>(); }
    public class GalleryDropDownPopupMenu : PopupMenu { public Gallery Gallery { get; set; } }
}

namespace DevExpress.Xpf.Ribbon
{
    [ContentProperty("ItemLinks")]
    public class BarButtonGroup : BarItem { public Collection<BarItemLink> ItemLinks { get; } = new Collection<BarItemLink>(); }
    public class BarButtonGroupLink : BarItemLink { }
    public class RibbonGalleryBarItem : BarItem { }
    public class RibbonGalleryBarItemLink : BarItemLink { }
    public class RibbonPageCategory : RibbonPageCategoryBase { public string Caption { get; set; } }

    /// <summary>
    /// In this stub the items are only kept in the two collections and nothing draws them.
    /// DevExpress' status bar shows its left and right items.
    /// </summary>
    public class RibbonStatusBarControl : Control
    {
        public Collection<BarItem> LeftItems { get; } = new Collection<BarItem>();
        public Collection<BarItem> RightItems { get; } = new Collection<BarItem>();
    }
}

namespace DevExpress.Xpf.Office.UI
{
    public class BarButtonColorEditItem : BarEditItem { }
    public class BarSplitButtonColorEditItem : BarSplitButtonEditItem { }
}

namespace DevExpress.Xpf.Docking.Base
{
    public delegate void SelectedItemChangedEventHandler(object sender, SelectedItemChangedEventArgs e);

    public class SelectedItemChangedEventArgs : EventArgs
    {
        public BaseLayoutItem Item { get; set; }
        public BaseLayoutItem OldItem { get; set; }
    }
}

namespace DevExpress.Xpf.LayoutControl
{
    public class LayoutGroup : StackPanel { }
    public class LayoutControl : LayoutGroup { }

    public class LayoutItem : ContentControl
    {
        public object Label { get; set; }
        public bool AddColonToLabel { get; set; }
    }
}

namespace DevExpress.Xpf.Editors
{
    /// <summary>
    /// The stub has only these four mask kinds. DevExpress' own MaskType has more, such as Simple
    /// and Regular.
    /// </summary>
    public enum MaskType { None, RegEx, Numeric, DateTime }

    public class DateEdit : TextEdit { public bool AllowNullInput { get; set; } }
}
