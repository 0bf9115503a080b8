// Stand-in for DevExpress WPF v20.2 (not served here): Core, Bars, Printing and MVVM UI types the project uses; they do nothing.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Core
{
    public class DXWindow : Window
    {
        protected virtual void OnClose() { }
        public string WindowSizing { get; set; }
    }
    public class SimpleButton : Button { }
}

namespace DevExpress.Xpf.Core.Native
{
    public static class LayoutHelper
    {
        /// <summary>
        /// Both helpers always return null in this stub, unlike DevExpress, which searches the
        /// element tree for the named element or the parent of the given type.
        /// </summary>
        public static FrameworkElement FindElementByName(FrameworkElement root, string name) => null;
        public static T FindParentObject<T>(DependencyObject child) where T : class => null;
    }
}

namespace DevExpress.Xpf.Bars
{
    public class ItemClickEventArgs : RoutedEventArgs { public BarItem Item { get; set; } }
}

namespace DevExpress.Xpf.Printing
{
    public class LinkBase { }

    public class DocumentPreviewControl : Control
    {
        public object DocumentSource { get; set; }
        public void Print() { }
    }
}

namespace DevExpress.Mvvm.UI.Interactivity
{
    public abstract class Behavior : DependencyObject { }
    public class BehaviorCollection : Collection<Behavior> { }

    public static class Interaction
    {
        public static readonly DependencyProperty BehaviorsProperty = DependencyProperty.RegisterAttached("Behaviors", typeof(BehaviorCollection), typeof(Interaction));

        public static BehaviorCollection GetBehaviors(DependencyObject d)
        {
            var behaviors = (BehaviorCollection)d.GetValue(BehaviorsProperty);
            if (behaviors == null)
                d.SetValue(BehaviorsProperty, behaviors = new BehaviorCollection());
            return behaviors;
        }
    }
}
