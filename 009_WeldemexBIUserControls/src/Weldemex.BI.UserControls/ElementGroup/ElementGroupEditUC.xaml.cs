/*
 * User control around a tree named treeGroup. It offers a bindable CustomItemSource dependency
 * property and two menu handlers: MenuItemRozwin_Click expands every node and MenuItemZwin_Click
 * collapses every node.
 */
using DevExpress.Data.Filtering;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Grid.TreeList;
using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace Weldemex.BI.UserControls
{
    /// <summary>
    /// Interaction logic for ElementGroupEditUC.xaml
    /// </summary>
    public partial class ElementGroupEditUC : UserControl
    {
        /// <summary>
        /// Registered without metadata, so the default is null and no change callback runs in
        /// code-behind.
        /// </summary>
        public static readonly DependencyProperty CustomItemSourceProperty = DependencyProperty.Register("CustomItemSource", typeof(IEnumerable), typeof(ElementGroupEditUC));

        public IEnumerable CustomItemSource
        {
            get { return (IEnumerable)GetValue(CustomItemSourceProperty); }
            set { SetValue(CustomItemSourceProperty, value); }
        }

        public ElementGroupEditUC() 
        {
            InitializeComponent();                
        }


        /// <summary>
        /// Expands the whole tree at once, not only the selected branch.
        /// </summary>
        private void MenuItemRozwin_Click(object sender, RoutedEventArgs e)
        {
            treeGroup.ExpandAllNodes();
        }

        private void MenuItemZwin_Click(object sender, RoutedEventArgs e)
        {
            treeGroup.CollapseAllNodes();
        }
    }
}
