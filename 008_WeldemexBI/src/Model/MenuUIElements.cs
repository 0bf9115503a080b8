/*
 * Menu model and templating for a hamburger-style navigation menu. EllatroMenuItem holds one
 * entry, with change-notifying selection, expansion, level and caption plus plain id, ordering and
 * command fields. MenuTemplateSelector picks a separator, submenu or plain item template from a
 * resource dictionary. Two converters derive each item's width and indent from bound values.
 */
using DevExpress.Mvvm;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Weldemex.BI.Model
{
    /// <summary>
    /// Only IsSelected, Level, IsExpanded and NAZWA_WPF go through BindableBase's
    /// GetProperty/SetProperty and raise change notifications. The other properties are plain
    /// auto-properties, so bindings do not see later changes to them.
    /// </summary>
    public class EllatroMenuItem : BindableBase
    {
        public EllatroMenuItem()
        {
            // New items start at level 1, which the indent converter below maps to a zero margin.
            Level = 1;
        }


        public bool IsSelected
        {
            get { return GetProperty(() => IsSelected); }
            set { SetProperty(() => IsSelected, value); }
        }

        public int Level
        {
            get { return GetProperty(() => Level); }
            set { SetProperty(() => Level, value); }
        }

        public bool IsExpanded
        {
            get { return GetProperty(() => IsExpanded); }
            set { SetProperty(() => IsExpanded, value); }
        }

        public DevExpress.Mvvm.ICommand<object> Command { get; set; }

        public int ParentId { get; set; }

        public int Id { get; set; }

        public string NAZWA_WPF
        {
            get { return GetProperty(() => NAZWA_WPF); }
            set { SetProperty(() => NAZWA_WPF, value); }
        }

        public int? PARENT_WPF { get; set; }

        public int? POZYCJA_WPF { get; set; }

        public string PUBLIC_CALL { get; set; }

        public Visibility IconVisibility { get; set; }

        public object ICON { get; set; }

        public int DocumentId { get; set; }

        public int LP { get; set; }
    }

    class MenuTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Templates are looked up by key in this dictionary. It is either supplied by the caller
        /// or loaded from Common.xaml by the parameterless constructor.
        /// </summary>
        System.Windows.ResourceDictionary ResourceDictionary = null;
        public MenuTemplateSelector(System.Windows.ResourceDictionary resources)
        {
            ResourceDictionary = resources;
        }
        public MenuTemplateSelector()
        {
            ResourceDictionary = new System.Windows.ResourceDictionary();
            ResourceDictionary.Source = new System.Uri("/Weldemex.BI;component/Resources/Common.xaml", UriKind.RelativeOrAbsolute);
        }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Separators are checked first. A submenu whose Children is null or empty falls
            // through to the plain item template, so only submenus that have children use the
            // submenu template.
            if (item is EllatroMenuSeparator)
                return ResourceDictionary["SeparatorHamburgerMenuTemplate"] as DataTemplate;

            if (item is EllatroSubMenuItem && (item as EllatroSubMenuItem).Children?.Count > 0)
                return ResourceDictionary["HamburgerSubMenuTemplate"] as DataTemplate;

            // If a key is missing from the dictionary, the as-cast yields null for the chosen
            // template.
            return ResourceDictionary["HamburgerMenuTemplate"] as DataTemplate;
        }
    }

    class ItemMenuWidthConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Unlike the Helper converter of the same name, this one returns a double in both
            // branches: 20 stays 20, and 100 becomes 73.
            double v = (double)value;
            if (v > 27)
                return v - 27;
            else
                return v;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
    class ItemMenuWMarginConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The indent grows by 10 per level above the first, so level 3 gives a left margin of
            // 20; zero and negative levels get none.
            double val = (int)value;
            if (val > 0)
                return new Thickness((val - 1) * 10, 0, 0, 0);
            else
                return new Thickness(0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
