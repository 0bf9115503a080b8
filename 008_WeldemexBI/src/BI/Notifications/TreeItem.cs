/*
 * Bindable tree node with a text value, an id, a parent id, an optional image and child nodes; a
 * node with a negative id counts as a grouping node.
 */
using DevExpress.Mvvm;
using System.Collections.ObjectModel;
using System.Windows.Media.Imaging;

namespace Weldemex.BI.Notifications
{
    public class TreeItem : BindableBase
    {
        /// <summary>
        /// A public field rather than a bindable property, so assigning a new collection raises no
        /// change notification.
        /// </summary>
        public ObservableCollection<TreeItem> Children;

        public string Value
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public int Id
        {
            get { return GetValue<int>(); }
            set { SetValue(value); }
        }

        public int Parent
        {
            get { return GetValue<int>(); }
            set { SetValue(value); }
        }

        public BitmapImage Image
        {
            get { return GetValue<BitmapImage>(); }
            set { SetValue(value); }
        }

        public bool IsGroupingNode
        {
            get { return Id < 0; }
        }

        public TreeItem()
        {
        }
    }
}
