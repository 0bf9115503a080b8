/*
 * User control that hosts a DevExpress hamburger menu and fills it from HamburgerMenuViewModel
 * once loaded. On load it finds the menu's built-in toggle button by type name, hides it, and
 * copies its Path glyph into HamburgerIcon. It then makes itself the data context for
 * HamburgerIcon and its notifying Version and ServerApp properties. Later view-state changes
 * switch the control's width and the toggle button's visibility between compact and expanded mode.
 */
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Core.Native;
using DevExpress.Xpf.WindowsUI;
using DevExpress.Xpf.WindowsUI.Internal;
using Weldemex.BI.Framework;
using Weldemex.BI.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Weldemex.BI.View
{
    /// <summary>
    /// Логика взаимодействия для HamburgerMenu2.xaml
    /// </summary>
    public partial class HamburgerMenu2 : UserControl, INotifyPropertyChanged
    {
        private string version;
        private string serverApp;

        public string Version
        {
            get
            {
                return version;
            }
            set
            {
                version = value;
                RaisePropertyChanged("Version");
            }
        }

        public string ServerApp
        {
            get
            {
                return serverApp;
            }
            set
            {
                serverApp = value;
                RaisePropertyChanged("ServerApp");
            }
        }

        /// <summary>
        /// Built in the constructor from the hamburger control and this control's resources; its
        /// InitMenu supplies the menu items at load.
        /// </summary>
        public HamburgerMenuViewModel ViewModel;
        public object HamburgerIcon { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;
        public void RaisePropertyChanged(string property)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
        }

        public Dictionary<string, string> icons = new Dictionary<string, string>();

        public HamburgerMenu2()
        {
            InitializeComponent();
            ViewModel = new HamburgerMenuViewModel(hamburger, this.Resources);
            // The template selector gets the inner grid's resources, while the view model above
            // gets the control's own.
            hamburger.ItemTemplateSelector = new MenuTemplateSelector(grid.Resources);
            try
            {
                Loaded += MenuWPF_Loaded;
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        

        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
        }

      

        private void MenuWPF_Loaded(object sender, RoutedEventArgs e)
        {
            // The visual-tree searches below run at Loaded because the menu's template parts are
            // not in the tree before the template is applied.
            hamburger.ItemsSource = ViewModel.InitMenu();

            var control = "HamburgerMenuToggleStateButton";
            // Kept in the field r so hamburger_ViewStateChanged can show or hide the same button
            // later.
            r = hamburger.VisualChildren().FirstOrDefault(x => x.GetType().Name == control);
            (r as Control).Visibility = Visibility.Collapsed;

            var b = (r as Control).VisualChildren().FirstOrDefault(x => x.GetType().Name == "Path");
            // A copy is kept rather than the original, since a WPF element can have only one
            // visual parent.
            Shape s = ShapeCloneProperties(b as Path);

            HamburgerIcon = s;
            // HamburgerIcon raises no change notice, so DataContext is set only after it is
            // filled, and bindings read the current value.
            DataContext = this;

            var d = hamburger.VisualChildren().FirstOrDefault(x => x.GetType().Name == "HamburgerMenuBottomBarSeparator") as HamburgerMenuBottomBarSeparator;
            var dr = d.VisualChildren().FirstOrDefault(x => x.GetType().Name == "Rectangle") as Rectangle;
            dr.Fill = new BrushConverter().ConvertFromString("#575D6C") as Brush;
        }

        /// <summary>
        /// Builds a new shape of the same concrete type as source, then copies each public property
        /// that is both readable and writable; shape types outside the five listed throw
        /// ArgumentException.
        /// </summary>
        private Shape ShapeCloneProperties(Shape source)
        {
            Shape target = null;
            switch (source.GetType().Name)
            {
                case "Ellipse":
                    target = new Ellipse();
                    break;
                case "Line":
                    target = new Line();
                    break;
                case "Path":
                    target = new Path();
                    break;
                case "Polygon":
                    target = new Polygon();
                    break;
                case "Polyline":
                    target = new Polyline();
                    break;
                default:
                    throw new ArgumentException("Invalid shape");
            }
            PropertyInfo[] sourceProperties = source.GetType().GetProperties();

            foreach (PropertyInfo propertyInfo in sourceProperties)
            {
                if (propertyInfo.CanWrite && propertyInfo.CanRead)
                {
                    propertyInfo.SetValue(target, propertyInfo.GetValue(source, null), null);
                }
            }
            return target;
        }

        /// <summary>
        /// Holds the toggle button found at load; it is null until Loaded has run, which is why the
        /// view-state handler checks it.
        /// </summary>
        object r;
        private void hamburger_ViewStateChanged(object sender, HamburgerMenuViewStateChangedEventArgs e)
        {
            // Compact mode shrinks the control to the menu's compact width and shows the toggle
            // button; expanded mode hides it and uses a fixed width of 230.
            if (hamburger.IsCompact)
            {
                Width = hamburger.CompactWidth;
                if (r != null) (r as Control).Visibility = Visibility.Visible;

            }
            else
            {
                if (r != null) (r as Control).Visibility = Visibility.Collapsed;
                Width = 230;
            }
        }

       
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Puts the menu into its Minimal view state.
            hamburger.ViewState = HamburgerMenuViewState.Minimal;
        }

      
    }
}
