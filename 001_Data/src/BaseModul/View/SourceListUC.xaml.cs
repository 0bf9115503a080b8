/*
 * Code-behind for a WPF user control that sets which context-menu items are enabled from the
 * selected data source's author and the user's rights.
 */
namespace Weldemex.BI.Data
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for SourceListUC.xaml
    /// </summary>
    public partial class SourceListUC : UserControl
    {
        public SourceListUC()
        {
            InitializeComponent();
        }

        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            try
            {
                var menu = sender as ContextMenu;
                var vm = this.DataContext as SourceListViewModel;
                var item = vm.SelectedDataSource;
                // With no selection, the items keep whatever enabled state they already had.
                if (item == null)
                    return;

                foreach (var element in menu.Items)
                {
                    var mi = element as MenuItem;
                    if (mi != null)
                    {

                        // The expression reduces to this: the item is enabled when its Tag is "W",
                        // when DataPermissionService.Users holds the source's AuthorId, or when
                        // the user is an admin. Non-MenuItem entries are left as they are.
                        mi.IsEnabled = !(mi.Tag?.ToString() != "W" && !Service.DataPermissionService.Users.Contains(item.AuthorId)) || Service.PermissionService.IsAdmin();
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures, such as a DataContext that is not a SourceListViewModel, are logged
                // and swallowed, so the menu still opens.
                Weldemex.BI.Framework.Log.Error(ex);
            }
        }
        
    }
}
